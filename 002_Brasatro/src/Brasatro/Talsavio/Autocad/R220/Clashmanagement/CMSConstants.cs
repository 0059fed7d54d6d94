/*
 * Gives R220 code its own names for constants whose values come from the R200 StringConstants, so
 * any change there carries over here. It also holds the licence balloon texts as literals.
 */
namespace Brasatro.Talsavio.Autocad.R220.Clashmanagement
{
    /// <summary>
    /// The R220 names of the plug-in's constants: the system variables and placeholders are solteFen_plugin's
    /// (StringConstants), the addresses and licence texts the ones solteFen_plugin shows.
    /// </summary>
    internal static class CMSConstants
    {
        /// <summary>
        /// Both bundle names carry the plug-in extension ".bundle", so they are equal.
        /// </summary>
        public const string pluginFolder = R200.Clashmanagement.StringConstants.AutocadPluginExtension;
        public const string CmsBundleName = R200.Clashmanagement.StringConstants.AutocadPluginExtension;
        /// <summary>
        /// These names differ from the variables they hold: PlatformDetect holds the activation
        /// variable, FILEDIA the ribbon-on-startup variable and VIEWTWIST the tile-mode variable.
        /// </summary>
        public const string PlatformDetect = R200.Clashmanagement.StringConstants.AttivaVariable;
        public const string FILEDIA = R200.Clashmanagement.StringConstants.CMSRibbonLoadOnStartup;
        public const string VIEWTWIST = R200.Clashmanagement.StringConstants.TilemodeVariable;
        /// <summary>
        /// The same placeholder model name that the palette makes its first active model.
        /// </summary>
        public const string NONE = R200.Clashmanagement.StringConstants.PlaceHolderClashModel;
        public const string cmsUpdateURL = @"http://brasatro.com/plugin-ad/";
        public const string cmsLICUPDATEURL = @"http://www.brasatro.com/";
        public const string LicenseMessageBalloonTitle = "No License Manager";
        public const string EvaluationExpiredMessage = "Your Evaluation license has expired. You need to obtain a standard license to use this product";
        public const string InvalidLicenseMessage = "The product is not licensed";
        public const string InvalidLicenseDetails = "You need to obtain a standard license to use this product";
        /// <summary>
        /// This is an alias of cmsLICUPDATEURL, so changing that constant changes this contact too.
        /// </summary>
        public const string InvalidLicenseContact = cmsLICUPDATEURL;
        public const string LicenseErrorMessage = "Sistem could not validate the license on our server.";
        public const string LicenseErrorContact = "If you changed the PC specs use the activation utility on Brasatro website";
    }
}
