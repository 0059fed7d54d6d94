/*
 * Registers the clash-management add-in's AutoCAD commands and implements the
 * extension-application entry points AutoCAD calls on load and shutdown. Most commands pass work
 * to shared static helpers and to the plugin's palette. Several commands read a toggle from
 * per-drawing named object storage, or from a static flag, and apply the opposite value. The about
 * and register commands fill in the licensing window's text, attach a handler that renews the
 * stored settings identifiers when the registration window closes, show the window modally, then
 * disable registration events. Terminate disposes the palette and drops the reference to it.
 */
using System.Windows.Controls;
using Brasatro.Talsavio.CMSGlobal.Utilities;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using Brasatro.Talsavio.Licensing.Licensevalidation.Events;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using static Brasatro.Talsavio.CMSGlobal.Clash.UpdateManagement.AddinUpdate;
using Brasatro.Talsavio.CMSGlobal.DirectoryUtilities;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Help;
using Brasatro.Talsavio.CMSGlobal.Interface;
using System.Runtime.ExceptionServices;
using Brasatro.Talsavio.CMSGlobal.Clash.Utilities.Messages;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins;
using CMSClashlicensing = Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Autodesk.AutoCAD.Windows;
using System;
using ClashEditor;
using C = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings;
using UiResources = Brasatro.Talsavio.CMSGlobal.Properties.Resources;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement
{
    /// <summary>
    /// Command methods are instance members, so the constructor has run before any of them
    /// executes, and the static ExecutingAssembly it sets is available to the about command.
    /// </summary>
    public class MyCommands : IExtensionApplication
    {
        // Global Variables
        static internal System.Reflection.Assembly ExecutingAssembly;
        public MyCommands()
        {
            // The static field is overwritten with the same assembly each time an instance is
            // created. The about command reads its file-version attribute.
            ExecutingAssembly =  System.Reflection.Assembly.GetExecutingAssembly();
        }

        internal static Autodesk.AutoCAD.ApplicationServices.Document ActiveDocument
        {
            // Evaluated on every access rather than cached, so callers such as MeasurementScale
            // always see whichever drawing is active at that moment.
            get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; }
        }  
        #region Properties
        static private System.Reflection.Assembly m_Assy;
        internal static System.Reflection.Assembly Assy
        {
            get { return m_Assy; }
            set { m_Assy = value; }
        }
        private static bool _IsDocumentCreated = false;
        internal static bool IsDocumentCreated
        {
            get { return _IsDocumentCreated; }
            set { _IsDocumentCreated = value; }
        }
        // ---------------- //
        // AutoCAD Document //
        // ---------------- //

        internal static TagClashes ClashTagger;
        /// <summary>
        /// A null value means help availability has not been queried yet. After the first read of
        /// OnlineHelpAvailable, the stored result is reused for the rest of the session, even if
        /// availability changes later.
        /// </summary>
        internal static bool? OnlineHelpCache;
        //# --- Online help is available ---
        internal static bool OnlineHelpAvailable
        {
            get
            {
                if (OnlineHelpCache == null)
                    OnlineHelpCache = Brasatro.Talsavio.CMSGlobal.Help.HelpProvider.OnlineHelpAvailable;
                return OnlineHelpCache.Value;
            }
        }
        internal static double MeasurementScale
        {
            get
            {
                // Metric drawings keep a factor of 1.0. English (imperial) drawings get 1/25.4 ≈
                // 0.03937, so a millimetre length multiplied by this scale comes out in inches:
                // 254 × (1/25.4) = 10.
                double _DimScale = 1.0000;

                //# --- Check the document's measurement units ---
                var measurement = ActiveDocument.Database.Measurement;

                //# --- if the measurement units is US unit set the dimscale ---
                if (measurement == MeasurementValue.English)
                    _DimScale = 1.0 / 25.4;

                return _DimScale;
            }
        }
        #endregion

        #region Viewer Commands
        /// <summary>
        /// Registered with the Session flag, so the command runs in the application context rather
        /// than inside one document's command context. HandleProcessCorruptedStateExceptions lets
        /// the catch blocks below also receive corrupted-state exceptions such as access
        /// violations.
        /// </summary>
        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_SHOW", "CMSA_TLCL_SHOW", CommandFlags.Session, null, "cmsACClashManagement.chm", "SHOW_CLASH_PALETTE")]
        [HandleProcessCorruptedStateExceptions]
        public void command_ShowClashViewerPalette()
        {
            try
            {
                solteFen_plugin.ClashPalette.ShowPalette();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // The AutoCAD runtime exception derives from System.Exception, so its catch clause
                // has to come before the general one. Both write the message and stack trace to
                // the active document's command line.
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
            }
            catch (System.Exception J)
            {
                Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(J.Message + Environment.NewLine + J.StackTrace + Environment.NewLine);
            }
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_RESTOREVIEW", "CMSA_TLCL_RESTOREVIEW", CommandFlags.Modal, null, "cmsACClashManagement.chm", "RESTORE_VIEW")]
        [HandleProcessCorruptedStateExceptions]
        public void command_ResetView()
        {
            ClashPluginHelper.ResetClashViews();
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_SHOWGLYPHS", "CMSA_TLCL_SHOWGLYPHS", CommandFlags.Modal, null, "cmsACClashManagement.chm", "TOGGLE_GLYPHS")]
        public void command_ShowGlyphs()
        {
            // When no record is stored, glyphs are treated as shown. Otherwise the stored value is
            // converted to a boolean. The storage is read twice.
            var GlyphsOn = false;
            //# --- Check the current clashes view hide/show glyphs status ---
            GlyphsOn = NamedObjectStorage.GetRecord("USERR1") == null ? true : Convert.ToBoolean(NamedObjectStorage.GetRecord("USERR1"));
            // Passes the negated state so the command toggles. Example: with no stored record,
            // GlyphsOn is true and false is applied.
            solteFen_plugin.ClashPalette.ApplyIsolationSetting(!GlyphsOn, false);
        }

        // The menu's single-viewport, new-configuration and export-configuration items.
        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_SINGLEVIEWPORT", "CMSA_TLCL_SINGLEVIEWPORT", CommandFlags.Modal, null, "cmsACClashManagement.chm", "Menus")]
        public void command_SingleViewport()
        {
            // A missing record falls back to 0, and Convert.ToBoolean(0) is false. The negation
            // therefore makes the first use in a drawing pass true to SetViewportMode.
            ClashPluginHelper.SetViewportMode(!Convert.ToBoolean(NamedObjectStorage.GetRecord("SingleViewport") ?? 0), false);
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_NEWCONFIG", "CMSA_TLCL_NEWCONFIG", CommandFlags.Modal, null, "cmsACClashManagement.chm", "Menus")]
        public void command_NewConfiguration()
        {
            new CMSGlobal.Controls.ViewModels.ConfigurationDefaultViewModel().OpenSaveConfiguration(false);
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_EXPORTCONFIG", "CMSA_TLCL_EXPORTCONFIG", CommandFlags.Modal, null, "cmsACClashManagement.chm", "Menus")]
        public void command_ExportConfiguration()
        {
            ClashPluginHelper.ExportConfigurationFile();
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_CHECKUPDATE", "CMSA_TLCL_CHECKUPDATE", CommandFlags.Modal, null, "cmsACClashManagement.chm", "CHECK_FOR_UPDATE")]
        [HandleProcessCorruptedStateExceptions]
        public void command_cmsaClashReports_CheckUpdate()
        {
            // Both handlers are attached on every run. Whichever event fires first detaches both,
            // so each check shows a single balloon and repeated checks do not pile up
            // subscriptions.
            UpdateNotify.OnUpdateAvailable += OnAutoUpdateUpdateAvailable;
            UpdateNotify.OnSoftwareUpToDate += OnAutoUpdateSoftwareUpToDate;
            try
            {
                // Any exception thrown by the update check is swallowed by the empty catch, so
                // nothing is reported to the user.
                UpdateNotify.CheckForUpdate(true, CMSClashlicensing.InitializeLicense.HostAssembly);
            }
            catch
            { }
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_PURGE", "CMSA_TLCL_PURGE", CommandFlags.Modal, null, "cmsACClashManagement.chm", "PURGE_CLASHES")]
        [HandleProcessCorruptedStateExceptions]
        public void command_PurgeClashes()
        {
            try
            {
                var doSummary = false;
                var Editor = Application.DocumentManager.MdiActiveDocument.Editor;
                var KeyOptions = new PromptKeywordOptions("\nRemove Clash Summary Table? [Yes/No]");

                KeyOptions.Keywords.Add("Yes");
                KeyOptions.Keywords.Add("No");
                KeyOptions.AppendKeywordsToMessage = true;
                // AllowNone lets the user press Enter without choosing a keyword. In that case
                // doSummary stays false.
                KeyOptions.AllowNone = true;
                KeyOptions.Keywords.Default = "No";

                var KResult = Editor.GetKeywords(KeyOptions);

                // Cancelling ends the command before ReloadXrefState is reached, so nothing is
                // reloaded.
                if (KResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel)
                    return;
                // Only a Keyword status whose text starts with "y", compared case-insensitively,
                // sets doSummary. Example: "Yes" becomes "yes", which gives true. Any other
                // non-cancel status leaves it false.
                if (KResult.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel)
                    if (KResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword)
                        doSummary = KResult.StringResult.ToLower().StartsWith("y");
                ClashPluginHelper.ReloadXrefState(doSummary);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                // Errors here go only to the process console, not to the AutoCAD command line.
                System.Console.WriteLine(ex.Message);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region Add-In Buttons

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_ABOUT", "CMSA_TLCL_ABOUT", CommandFlags.Modal, null, "cmsACClashManagement.chm", "MENUS")]
        [HandleProcessCorruptedStateExceptions]
        public void command_cmsaClashReports_ShowAbout()
        {
            CMSClashlicensing.InitializeLicense.Load();
            // The message format is filled with an empty string and ": " is then removed. Example:
            // if the format were "Licensed to: {0}", the caption would become "Licensed to".
            CMSClashlicensing.InitializeLicense.Caption = string.Format(CMSClashlicensing.InitializeLicense.LicenseMessageFormat, string.Empty).Replace(": ", string.Empty);
            CMSClashlicensing.InitializeLicense.Copyright = "© 2007-" + DateTime.Now.Year + " zensatix.com";
            CMSClashlicensing.InitializeLicense.EndUserAgreement = UiResources.ELUA;
            CMSClashlicensing.InitializeLicense.Image = UiResources.Application;
            CMSClashlicensing.InitializeLicense.WindowTitle = "Clash Management Add-in for Autodesk® Architecture Engineering & Construction";

            // Indexing with [0] requires the executing assembly to carry an AssemblyFileVersion
            // attribute. An empty version string falls back to the literal shown on the next line.
            var AssemblyVersion = (System.Reflection.AssemblyFileVersionAttribute)ExecutingAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false)[0];
            CMSClashlicensing.InitializeLicense.Version = !string.IsNullOrEmpty(AssemblyVersion.Version) ? AssemblyVersion.Version : "1.0.0.0";

            // The handler is attached before the modal window opens. ShowModalWindow blocks until
            // that window closes, so DisableRegistrationEvents runs only afterwards.
            CMSClashlicensing.InitializeLicense.OnRegistrationWindowClosed += InitializeLicenseOnOnRegistrationWindowClosed;
            var DlgOk = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(CMSClashlicensing.InitializeLicense.ShowAboutWindow(UiResources.Application));
            CMSClashlicensing.InitializeLicense.DisableRegistrationEvents();
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_HELP", "CMSA_TLCL_HELP", CommandFlags.Modal, null, "cmsACClashManagement.chm", "Menus")]
        [HandleProcessCorruptedStateExceptions]
        public void command_cmsaClashReports_ShowHelp()
        {
            Brasatro.Talsavio.CMSGlobal.Help.HelpProvider.ShowHelpTableOfContents();
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_REG", "CMSA_TLCL_REG", CommandFlags.Modal, null, "cmsACClashManagement.chm", "Menus")]
        [HandleProcessCorruptedStateExceptions]
        public void command_cmsaClashReports_Register()
        {
            try
            {
                // Uses the same licensing-window setup as the about command but opens the
                // registration window. Because the whole sequence sits in an empty catch, a
                // failure at any step ends the command silently.
                CMSClashlicensing.InitializeLicense.Load();
                CMSClashlicensing.InitializeLicense.Caption = string.Format(CMSClashlicensing.InitializeLicense.LicenseMessageFormat, string.Empty).Replace(": ", string.Empty);
                CMSClashlicensing.InitializeLicense.Copyright = "© 2007-" + DateTime.Now.Year + " zensatix.com";
                CMSClashlicensing.InitializeLicense.EndUserAgreement = UiResources.ELUA;
                CMSClashlicensing.InitializeLicense.Image = UiResources.Application;
                CMSClashlicensing.InitializeLicense.WindowTitle = "Clash Management Add-in for Autodesk® Architecture Engineering & Construction";

                CMSClashlicensing.InitializeLicense.OnRegistrationWindowClosed += InitializeLicenseOnOnRegistrationWindowClosed;

                var DlgOk = Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(CMSClashlicensing.InitializeLicense.ShowRegisterWindow(false));
                CMSClashlicensing.InitializeLicense.DisableRegistrationEvents();
            }
            catch
            {
            }
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_RESETPALETTE", "CMSA_TLCL_RESETPALETTE", CommandFlags.Modal, null, "cmsACClashManagement.chm", "Menus")]
        [HandleProcessCorruptedStateExceptions]
        public void command_cmsaClashReports_ResetPalette()
        {
            try
            {
                // All ten ID settings get freshly generated Guids before Save is called, so every
                // identifier changes each time this runs. The method also runs from the
                // registration-window-closed handler.
                C.Default.IDBIM = Guid.NewGuid();
                C.Default.IDEnterprise = Guid.NewGuid();
                C.Default.IDEvalExpired = Guid.NewGuid();
                C.Default.IDEvalValid = Guid.NewGuid();
                C.Default.IDFloating = Guid.NewGuid();
                C.Default.IDLicenceError = Guid.NewGuid();
                C.Default.IDLicenseInvalid = Guid.NewGuid();
                C.Default.IDProfessional = Guid.NewGuid();
                C.Default.IDStandard = Guid.NewGuid();
                C.Default.IDViewer = Guid.NewGuid();
                C.Default.Save();
            }
            catch
            {
            }
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_LOADCONFIG", "CMSA_TLCL_LOADCONFIG", CommandFlags.Modal, null, "cmsACClashManagement.chm", "OPEN_CLASH_CONFIG")]
        [HandleProcessCorruptedStateExceptions]
        public void command_cmsaClashReports_LoadConfig()
        {
            ClashPluginHelper.ShowConfigurationFileDialog(true);
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_SETTINGS", "CMSA_TLCL_SETTINGS", CommandFlags.Modal, null, "cmsACClashManagement.chm", "Menus")]
        [HandleProcessCorruptedStateExceptions]
        public void command_cmsaClashReports_ConfigureAddin()
        {
            try
            {
                // The feature check gates the whole command. If it fails, the user gets a balloon
                // with a licensing link. If the plugin folder is missing or contains no .dll
                // files, the user gets the no-plugin balloon instead.
                if (CMSClashlicensing.InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.AdvancedConfigWindow, true))
                {
                    if (System.IO.Directory.Exists(solteFen_plugin.BundleFolder + "/Plugins"))
                    {
                        // GetFiles searches only the top level of the Plugins folder, not its
                        // subfolders.
                        if (System.IO.Directory.GetFiles(solteFen_plugin.BundleFolder + "/Plugins", "*.dll").Length > 0)
                        {
                            // Configure the plugins
                            if (string.IsNullOrEmpty(Brasatro.Talsavio.CMSGlobal.Interface.Plugins.PluginManagement<Brasatro.Talsavio.CMSGlobal.Interface.Plugins.ClashPluginObject>.SupportFolder))
                            {
                                // ' Set the path for the plugin folder
                                var SupportPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Brasatro\";
                                // When the common application data folder has no Brasatro
                                // subfolder, the runtime files location is used instead.
                                if (!System.IO.Directory.Exists(SupportPath))
                                    SupportPath = new CMSGlobal.DirectoryUtilities.Directory(@"Clash/Brasatro", SystemVariables.RuntimeFiles, string.Empty, true).ToString();
                                // ' Retrieve the active plugins
                                PluginManagement<ClashPluginObject>.SupportFolder = SupportPath;
                                // A new collection replaces any earlier one. Its plugin folder is
                                // assigned before Load, so loading reads from the bundle's Plugins
                                // directory.
                                Autocad.R200.Clashmanagement.UI.Palettes.ClashManagementPaletteSet.InstalledPlugins = new ClashPluginObjects();
                                Autocad.R200.Clashmanagement.UI.Palettes.ClashManagementPaletteSet.InstalledPlugins.PluginFolder = solteFen_plugin.BundleFolder + "/Plugins";
                                Autocad.R200.Clashmanagement.UI.Palettes.ClashManagementPaletteSet.InstalledPlugins.Load(false);
                            }
                            // Show the dialog
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes.ClashManagementPaletteSet._ShowAddinConfigWindow();
                        }
                        else
                            solteFen_plugin.ShowLicenseBalloon(Strings.ClashSettings, Strings.MsgNoPluginAvailable, null);
                    }
                    else
                        solteFen_plugin.ShowLicenseBalloon(Strings.ClashSettings, Strings.MsgNoPluginAvailable, null);
                }
                else
                    solteFen_plugin.ShowLicenseBalloon(Strings.ClashSettings, Strings.MsgNoFeaturePluginSettings, new Uri("https://www.zensatix.com/blog/the-several-zensatix-clash-management-licensing-models-for-cad-projects-and-building-information-modeling-bim-projects/"));
            }
            catch
            {
                // Any exception in this command, including one thrown by the licence check itself,
                // produces the same no-feature message on the command line.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(Strings.MsgNoFeaturePluginSettings);
            }
        }

        /// <summary>
        /// The negated isolation state is passed to HighlightClashOverruleEnable first, then the
        /// flag is flipped and the new state is reported. ClashTagger is not assigned in this class
        /// and must be set before this command runs. Example: with isolation off, the overrule call
        /// receives true, the flag becomes true, and the message shows the enabled text.
        /// </summary>
        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_ISOLATION ", "CMSA_TLCL_ISOLATION ", CommandFlags.Modal, null, "cmsACClashManagement.chm", "Disable_Isolation")]
        [HandleProcessCorruptedStateExceptions]
        public void command_cmsaClashReports_Isolation()
        {
            // The message text is used as a format string whose placeholder receives the enabled
            // or disabled wording chosen below.
            var _Msg = Strings.MsgIsolationMsg + Environment.NewLine;
            ClashTagger.HighlightClashOverruleEnable(!ClashTagger.EnableClashIsolation);
            ClashTagger.EnableClashIsolation = !ClashTagger.EnableClashIsolation;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(string.Format(_Msg, ClashTagger.EnableClashIsolation ? Strings.MsgEnabled : Strings.MsgDisabled));
        }

        [CommandMethod("CMSA_TOOLS", "CMSA_TLCL_XREFAUTOLOAD", "CMSA_TLCL_XREFAUTOLOAD", CommandFlags.Modal, null, "cmsACClashManagement.chm", "Autoload_Xrefs")]
        [HandleProcessCorruptedStateExceptions]
        public void command_cmsaClashReports_xrefAutoLoad()
        {
            var _Msg = Strings.MsgAutoLoadXrefs + Environment.NewLine;
            // Flips the shared auto-load flag, then reports the value it now holds.
            Xrefs.AutoLoadXrefs = !Xrefs.AutoLoadXrefs;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(string.Format(_Msg, Xrefs.AutoLoadXrefs ? Strings.MsgEnabled : Strings.MsgDisabled));
        }
        private void InitializeLicenseOnOnRegistrationWindowClosed(object sender, RegistrationWindowEventArgs e)
        {
            // Closing the registration window renews the stored ID settings by reusing the
            // reset-palette command body.
            command_cmsaClashReports_ResetPalette();
        }
        private void OnAutoUpdateSoftwareUpToDate(object sender, AutoUpdateEventArgs e)
        {
            // Shows the up-to-date balloon, then detaches both update handlers so the other event
            // cannot also show a balloon for the same check.
            solteFen_plugin.ShowUpdateBalloon(Strings.MsgNewClashReportsVersion);
            //# --- Detach event update ---
            UpdateNotify.OnUpdateAvailable -= OnAutoUpdateUpdateAvailable;
            UpdateNotify.OnSoftwareUpToDate -= OnAutoUpdateSoftwareUpToDate;
        }

        private void OnAutoUpdateUpdateAvailable(object sender, AutoUpdateEventArgs e)
        {
            // Mirrors the up-to-date handler but shows the newer-version balloon. It detaches both
            // handlers for the same reason.
            solteFen_plugin.ShowUpdateBalloon(Strings.MsgNewerClashReportsVersion);
            //# --- Detach event update ---
            UpdateNotify.OnUpdateAvailable -= OnAutoUpdateUpdateAvailable;
            UpdateNotify.OnSoftwareUpToDate -= OnAutoUpdateSoftwareUpToDate;
        }
        #endregion

        /// <summary>
        /// Nothing is set up on load. The palette, plugins and help state are prepared lazily by
        /// the commands and properties above.
        /// </summary>
        public void Initialize()
        {
        }

        public void Terminate()
        {
            // AutoCAD calls Terminate when the extension is unloaded at shutdown, and here it
            // simply forwards to Dispose.
            Dispose();
        }

        public void Dispose()
        {
            // After the palette is disposed, its contents are cleared and the static reference is
            // set to null. Code that reaches ClashPalette after this point finds no palette.
            solteFen_plugin.ClashPalette.Dispose();
            solteFen_plugin.ClashPalette.Clear();
            solteFen_plugin.ClashPalette = null;
        }
    }
}
