using System;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement
{
    /// <summary>
    /// Names of the system variables, folders and placeholders the plug-in reads. System variable names are upper-case:
    /// OnSystemVariableChanged switches on the upper-cased name.
    /// </summary>
    internal static class StringConstants
    {
        public const string AutocadPluginExtension = ".bundle";
        public const string AttivaVariable = "CMSACTIVATE";
        public const string StartupVar = "CMSSTARTUP";
        public const string CMSRibbonLoadOnStartup = "CMSRIBBONLOADONSTARTUP";
        public const string TilemodeVariable = "TILEMODE";
        public const string SystemMessage = "";
        public const string PlaceHolderClashModel = "NONE";
    }

    /// <summary>
    /// Keys of the drawing records the palette keeps (the same names ClashPluginHelper reads).
    /// </summary>
    internal static class cmsResources
    {
        public const string SEL_CLASHRESULT_SYSVAR = "SelectedClashResultIndex";
        public const string SEL_CLASHORDER_SYSVAR = "SelectedClashTestIndex";
        public const string USERCONFIG_SYSVAR = "Configuration";
        public const string ViewerDynamicBlocksFix = "Talsavio Clash Viewer";
        public const string StandardDynamicBlocksFix = "Talsavio Clash Management";
    }

    /// <summary>
    /// The glyph state record: written by ApplyIsolationSetting, read by CMSA_TLCL_SHOWGLYPHS and the palette.
    /// </summary>
    internal static class SettingsKeys
    {
        public const string EnableClickAndDrag = "USERR1";
    }

    internal static class Constants
    {
        public const string TEMP = "TEMP";
        public const string CMDDIA = "CMDDIA";
    }
}

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Localization
{
    internal static class Resources
    {
        /// <summary>The command that shows the palette set.</summary>
        public const string PaletteSet = "CMSA_TLCL_SHOW";
    }
}

namespace Brasatro.Talsavio.CMSGlobal.Utilities
{
    internal static class SystemVariables
    {
        /// <summary>The folder the add-in's runtime files go under when the common application data has none.</summary>
        public static string RuntimeFiles => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    }
}

namespace Brasatro.Talsavio.CMSGlobal.Clash.Utilities.Messages
{
    /// <summary>
    /// The command line and balloon texts of the commands. Only the format strings carry a value (their slot), the
    /// state words stand as the 1/0 the records hold, and the new-version title is the one solteFen_plugin shows.
    /// </summary>
    internal static class Strings
    {
        public const string ClashSettings = "";
        public const string MsgNoPluginAvailable = "";
        public const string MsgNoFeaturePluginSettings = "";
        public const string MsgIsolationMsg = "{0}";
        public const string MsgAutoLoadXrefs = "{0}";
        public const string MsgEnabled = "1";
        public const string MsgDisabled = "0";
        public const string MsgNewClashReportsVersion = "";
        public const string MsgNewerClashReportsVersion = "New version of Talsavio Clash has been detected";
    }
}

namespace cms.BNM
{
    internal static class CMS
    {
        /// <summary>Drawing record of the xref auto-load setting (0/1).</summary>
        public const string _CMS_AutoLoadXrefs = "CMS_AutoLoadXrefs";
    }
}

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface
{
    internal static class CameraHandler
    {
        /// <summary>The entity type the hover tooltip keeps (a DxfCode.Start filter): block references.</summary>
        public const string AerialLayerName = "INSERT";
    }
}
