/*
 * Acts as the AutoCAD extension application that the assembly attribute registers, so AutoCAD
 * calls Initialize when it loads the assembly and Terminate when it unloads it. Initialize hooks
 * system-variable and document events, sets the help locations, builds the clash palette and adds
 * the ribbon panel, retrying on Idle if that fails. The palette's visibility event then attaches
 * or detaches a set of static document handlers. Those handlers keep the palette's ActiveModel in
 * step with the active drawing and dispose MyCommands.ClashTagger when documents switch. Static
 * ClashPalette and PaletteVisible are the state these static handlers share, and licence and
 * update notices appear as InfoCenter balloons.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using App = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.AcInfoCenterConn;
using Autodesk.Internal.InfoCenter;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using static Brasatro.Talsavio.CMSGlobal.Clash.UpdateManagement.AddinUpdate;
using Brasatro.Talsavio.CMSGlobal.Exceptions;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Help;
using HelpProvider = Brasatro.Talsavio.CMSGlobal.Help.HelpProvider;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties;
using ClashEditor;

using Exception = System.Exception;
using MessageBox = System.Windows.MessageBox;

[assembly: ExtensionApplication(typeof(Brasatro.Talsavio.Autocad.R200.Clashmanagement.solteFen_plugin))]
// ReSharper disable once CheckNamespace
namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement
{
    public class solteFen_plugin : IExtensionApplication
    {
        // The numbers -------------------------------------------

        #region "		 Public property AssemblyLocation"

        //------------------------------------Public property AssemblyLocation-----------------------------------------
        /// <summary>
        ///  Gets the parent directory of the folder holding the executing assembly
        /// </summary>
        public static string AssemblyLocation
        {
            // Computes two levels above the assembly file: GetDirectoryName drops the file name
            // and GetParent goes up one folder. For example, X\Bundle\Contents\Win\plugin.dll
            // gives X\Bundle\Contents\Win and then X\Bundle\Contents.
            get
            {
                try
                {
                    // Directory.GetParent returns null for a root directory, so an assembly loaded
                    // straight from a drive root makes .FullName throw a NullReferenceException,
                    // which is logged and rethrown.
                    return Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName;

                }
                catch (Exception ex)
                {
                    // Every member follows this pattern: log through ExceptionLogger, then a bare
                    // throw, which rethrows the same exception with its original stack trace, so
                    // callers still see the failure.
                    ExceptionLogger.ExceptionHandling(ex);
                    throw;
                }
            }
        }
        #endregion

        #region "		 Public property BundleFolder"

        //------------------------------------Public property BundleFolder-----------------------------------------
        /// <summary>
        ///  Gets the plugin bundle directory
        /// </summary>
        public static string BundleFolder
        {
            // Climbs two more levels from AssemblyLocation. Path.GetDirectoryName drops the last
            // segment and GetParent drops one more. AssemblyLocation X\Bundle\Contents gives X and
            // then the parent of X.
            get
            {
                try
                {

                    // If that folder's name already ends with the plugin-extension constant, it is
                    // the bundle and is returned unchanged. Otherwise the constant is appended
                    // after a backslash. The path is built twice, once here and once in the chosen
                    // branch.
                    if (Directory.GetParent(Path.GetDirectoryName(AssemblyLocation)).FullName.EndsWith(StringConstants.AutocadPluginExtension))
                    {
                        return Directory.GetParent(Path.GetDirectoryName(AssemblyLocation)).FullName;
                    }
                    else
                    {
                        // No existence check is made on the joined path, so callers get a string
                        // whether or not that folder is there.
                        return Directory.GetParent(Path.GetDirectoryName(AssemblyLocation)).FullName + @"\" + StringConstants.AutocadPluginExtension;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.ExceptionHandling(ex);
                    throw;
                }
            }
        }

        #endregion

        #region "		 Internal variable ClashPalette"

        //------------------------------------Internal variable ClashPalette-----------------------------------------
        // ReSharper disable once InconsistentNaming
        internal static ClashManagementPaletteSet ClashPalette;

        #endregion

        #region "		 Private instance fields random, timer, SelectedIndex, AutoRefreshEnabled"

        //------------------------------------Private instance fields random, timer, SelectedIndex, AutoRefreshEnabled-----------------------------------------
        private Random random = new Random();

        /// <summary>
        /// Given the using directives, Timer here resolves to System.Windows.Forms.Timer. It is
        /// created with the instance but is neither started nor given a Tick handler in this class.
        /// </summary>
        private Timer timer = new Timer();

        /// <summary>
        /// Starts at -1, a value below any zero-based index.
        /// </summary>
        internal int SelectedIndex = -1;

        /// <summary>
        /// Starts enabled. Nothing in this class reads or changes it.
        /// </summary>
        internal bool AutoRefreshEnabled = true;

        #endregion


        // The letters -------------------------------------------

        #region " Internal static flag IsShuttingDown"
        // ReSharper disable once InconsistentNaming
        static internal bool IsShuttingDown;
        #endregion
        #region " Internal static flag PaletteVisible"
        // ReSharper disable once InconsistentNaming
        static internal bool PaletteVisible;


        #endregion
        #region " Internal instance flags"
        // ReSharper disable EmptyNamespace, RedundantNameQualifier, InconsistentNaming
        internal bool PaletteMoved;
        /// <summary>
        /// Set to true by SourcePaletteSetMoved. Nothing in this class sets it back to false.
        /// </summary>
        internal bool PaletteRefreshed;
        internal bool DocumentChangePending;

        internal bool ClashTestRunning;

        internal bool IsIsolationActive;
        internal bool IsMenuLoaded;
        /// <summary>
        /// Set to true by PauseTimerTick. Nothing in this class clears it.
        /// </summary>
        internal bool ModelReady;
        internal bool IsTransparencyApplied;
        internal bool IsLicenseChecked;
        internal bool IsHelpLoaded;
        /// <summary>
        /// Left at null by this class. Code that reads it must not assume it has been assigned.
        /// </summary>
        internal ConfigurationSettings Configuration;
        internal bool IsUpdateAvailable;

        // ReSharper restore InconsistentNaming
        #endregion

        // The Strings -------------------------------------------

        #region "		 Local instance string LastDocumentName"

        // ReSharper disable once InconsistentNaming
        internal string LastDocumentName;

        #endregion

        // The Booleans -------------------------------------------

        #region "		 Local instance Boolean CheckForUpdateComplete"

        /// <summary>
        /// Defines if we have already checked for common updates
        /// </summary>
        private static bool checkForUpdateComplete;

        /// <summary>
        /// Gets or sets a value indicating whether [check for update complete].
        /// </summary>
        /// <value><c>true</c> if [check for update complete]; otherwise, <c>false</c>.</value>
        internal static bool CheckForUpdateComplete
        {
            // Static, so the once-only guard that CheckUpdate applies through this property holds
            // across all instances of the plugin for the AutoCAD session.
            get
            {
                try
                {
                    return checkForUpdateComplete;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.ExceptionHandling(ex);
                    throw;
                }
            }
            set
            {
                try
                {
                    checkForUpdateComplete = value;
                }
                catch (Exception ex)
                {
                    // The attempted value goes to the logger along with the exception.
                    ExceptionLogger.ExceptionHandling(ex, value);
                    throw;
                }
            }
        }

        #endregion

        // The Subroutines -------------------------------------------

        #region "		 Public instance Subroutine Initialize"

        //------------------------------------Public instance Subroutine Initialize-----------------------------------------
        /// <summary>
        /// Initializes the plugin.
        /// </summary>
        void IExtensionApplication.Initialize()
        {
            // Subscribes to the events first, then sets help, then builds the palette, then adds
            // the ribbon. Each step has its own catch that shows a message box and moves on, so a
            // failed step does not stop the ones after it.
            try
            {
                try
                {

                    // OnSystemVariableChanged stays attached for the session. It drives the ribbon
                    // refresh and the loading or unloading of the partial CUI menu.
                    App.SystemVariableChanged += OnSystemVariableChanged;
                    // OnDocumentBecameCurrent removes itself on its first successful run, so it
                    // acts as a one-time extra chance to add the ribbon panel.
                    App.DocumentManager.DocumentBecameCurrent += OnDocumentBecameCurrent;

                    //' Register the Main help file for a command.
                    try
                    {
                        // Sets an online help location and a local copy under the bundle folder.
                        // If BundleFolder throws, HelpFileURL is already set and the error goes to
                        // the message-box catch below.
                        HelpProvider.HelpFileURL = @"http://help.brasatro.com/ad/ClashManagement/index.html";
                        // The forward slashes are appended to a backslash path. Windows file APIs
                        // accept both separators.
                        HelpProvider.HelpFilePath = BundleFolder + @"/Resources/ClashManagement/index.html";

                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        var dialogResult = MessageBox.Show(ex.Message);
                        Console.WriteLine(ex.Message);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        Console.WriteLine(ex.Message);
                    }

                    try
                    {
                        // CreateClashViewerPalette also assigns ClashPalette itself. If
                        // construction fails inside it, it returns whatever ClashPalette already
                        // held, which is null on first load.
                        ClashPalette = CreateClashViewerPalette();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        var dialogResult = MessageBox.Show(ex.Message);
                        Console.WriteLine(ex.Message);
                    }
                    catch (Exception ex)
                    {
                        var dialogResult = MessageBox.Show(ex.Message);
                        Console.WriteLine(ex.Message);
                    }

                    // If the panel cannot be refreshed now, retry while AutoCAD is idle
                    try
                    {
                        // Short-circuit evaluation means RefreshPanel is called only when the
                        // panel is not yet added. Only a false return from that call hooks the
                        // Idle retry; an exception skips it.
                        if (!ClashRibbonManager.IsPanelAdded && !ClashRibbonManager.RefreshPanel(true))
                        {
                            App.Idle += OnIdleRefreshPanel;
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                        Console.WriteLine(ex.Message);
                    }
                    catch (Exception ex)
                    {
                        var dialogResult = MessageBox.Show(ex.Message);
                        Console.WriteLine(ex.Message);
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this);
                throw;
            }
        }

        /// <summary>
        /// Runs on every AutoCAD Idle tick until RefreshPanel reports success, then detaches
        /// itself. If the panel gets added another way, such as by OnDocumentBecameCurrent, this
        /// handler stays attached but skips the refresh.
        /// </summary>
        private void OnIdleRefreshPanel(object sender, EventArgs e)
        {
            try
            {
                if (!ClashRibbonManager.IsPanelAdded)
                {
                    if (ClashRibbonManager.RefreshPanel(true))
                    {
                        // Once the panel has been refreshed stop retrying
                        App.Idle -= OnIdleRefreshPanel;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }

        #endregion

        #region "		 Private instance Subroutine CheckUpdate"

        //------------------------------------Private instance Subroutine CheckUpdate-----------------------------------------
        /// <summary>
        /// Checks for update.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void CheckUpdate(object sender, EventArgs e)
        {
            // The static CheckForUpdateComplete guard lets the check run once per session. The
            // flag is set only after CheckForUpdate returns normally, so a failed attempt, which
            // the empty catch swallows, leaves the check open for a later call.
            try
            {
                if (!CheckForUpdateComplete)
                {
                    try
                    {
                        // Subscribes before CheckForUpdate is called, so a notification raised
                        // during the call still reaches OnUpdateAvailable.
                        UpdateNotify.OnUpdateAvailable += OnUpdateAvailable;
                        UpdateNotify.CheckForUpdate(false, InitializeLicense.HostAssembly);
                        CheckForUpdateComplete = true;
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Shows a balloon with its own text and then detaches OnUpdateAvailable from UpdateNotify.
        /// It does not detach itself, because this class never attaches it.
        /// </summary>
        private void OnUpdateDetected(object sender, AutoUpdateEventArgs e)
        {
            try
            {
                ShowUpdateBalloon("A new version of Talsavio Clash is available");
                UpdateNotify.OnUpdateAvailable -= OnUpdateAvailable;
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Acts once: after showing the balloon it removes itself from UpdateNotify. Later
        /// notifications in the session show nothing unless CheckUpdate subscribes it again, which
        /// it does only while CheckForUpdateComplete is false.
        /// </summary>
        private void OnUpdateAvailable(object sender, AutoUpdateEventArgs e)
        {
            try
            {
                ShowUpdateBalloon("New version of Talsavio Clash has been detected");
                UpdateNotify.OnUpdateAvailable -= OnUpdateAvailable;


            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }


        #endregion

        #region "		 Private instance Subroutine PaletteSetMoved"

        //------------------------------------Private instance Subroutine PaletteSetMoved-----------------------------------------
        /// <summary>
        /// Palette set moved.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void PaletteSetMoved(object sender, PaletteSetMoveEventArgs e)
        {
            // Only records that the palette set moved, by setting PaletteMoved. Nothing in this
            // class clears the flag.
            try
            {
                PaletteMoved = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }
        #endregion

        #region "		 Private instance Subroutine SourcePaletteSetMoved"

        private void SourcePaletteSetMoved(object sender, EventArgs e)
        {
            try
            {
                // Sets PaletteRefreshed, not PaletteMoved, when this handler fires.
                PaletteRefreshed = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }
        #endregion

        #region "		 Private instance Subroutine TargetPaletteSetMoved"

        private void TargetPaletteSetMoved(object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }

        #endregion

        #region Private instance Subroutine AttributeEditorPaletteSetMoved

        private void AttributeEditorPaletteSetMoved(object sender, System.EventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }
        #endregion

        #region "		 Private instance subroutine OnDocumentBecameCurrent"

        /// <summary>
        /// Documents the became current.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        [HandleProcessCorruptedStateExceptions]
        private void OnDocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            // HandleProcessCorruptedStateExceptions lets this method's catch blocks receive
            // corrupted-state exceptions, such as access violations, that the .NET Framework
            // otherwise does not deliver to managed catch blocks.
            try
            {

                // This autoCAD event is only supposed to be available the first time.
                try
                {
                    // Unsubscribes after the refresh attempt whatever RefreshPanel returns. If
                    // RefreshPanel throws, the unsubscribe line is skipped and the empty catch
                    // swallows the error, so the handler runs again the next time a document
                    // becomes current.
                    if (!ClashRibbonManager.IsPanelAdded)
                    {
                        ClashRibbonManager.RefreshPanel(true);
                    }
                    App.DocumentManager.DocumentBecameCurrent -= OnDocumentBecameCurrent;
                }
                catch
                {
                    // ignored
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }

        #endregion

        #region "		 Private instance subroutine PaletteSetStateChanged"

        private void PaletteSetStateChanged(object sender, PaletteSetStateEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }

        #endregion

        #region "		 Private instance Subroutine OnSystemVariableChanged"

        //------------------------------------Private instance Subroutine OnSystemVariableChanged-----------------------------------------
        /// <summary>
        /// When specific system variables are changed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs" /> instance containing the event data.</param>
        private void OnSystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            // The first test reads the variable's new value through GetSystemVariable instead of
            // the event arguments. The CMSENABLED test runs after the switch as a separate if.
            try
            {

                // Case labels must be compile-time constants. Because the name is upper-cased
                // first, a change matches a case only if the StringConstants value is written in
                // upper case.
                switch (e.Name.ToUpper())
                {
                    case StringConstants.AttivaVariable:
                        // For the first variable the ribbon is refreshed only when its new value
                        // converts to 1. Any other value, such as 0 or 2, does nothing.
                        if (System.Convert.ToInt32(App.GetSystemVariable(StringConstants.AttivaVariable)) == 1)
                        {
                            ClashRibbonManager.RefreshPanel(true);
                        }

                        break;
                    case StringConstants.StartupVar:
                        // For the startup variable the ribbon is refreshed on any change, whatever
                        // the value.
                        ClashRibbonManager.RefreshPanel(true);
                        break;
                }
                if (e.Name.ToUpper() == @"CMSENABLED")
                {
                    try
                    {
                        // The ?? "0" treats a null return, for example when the variable is not
                        // defined, as disabled. A value that cannot convert to an integer throws,
                        // and the empty catch below swallows it.
                        if (System.Convert.ToInt32(App.GetSystemVariable(@"CMSENABLED") ?? @"0") == 1)
                        {
                            if (!CuiMenuManager.IsClashMenuReady)
                            {
                                // Installs the menu only once per session, while IsClashMenuReady
                                // is false. The feature check's result is passed to the install,
                                // so licensing decides what the installed menu gets.
                                CuiMenuManager.InstallClashMenu(InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.TalsavioClashAnaltyicsUI, true));
                            }
                            // The menu is loaded from the file the install writes, by its full path
                            // under MenuFileDirectory, but unloaded by its file name alone. MenuFile
                            // must therefore be the name AutoCAD registered the partial menu under.
                            App.LoadPartialMenu(CuiMenuManager.MenuFileDirectory + ResourceStrings.GetString(5174) + CuiMenuManager.MenuFile);
                        }
                        else
                        {
                            try
                            {
                                // Unloading a partial menu that is not loaded throws. That error
                                // is ignored, so the ribbon refresh below still runs on the
                                // disable path.
                                App.UnloadPartialMenu(CuiMenuManager.MenuFile);
                            }
                            catch
                            {
                                // ignored
                            }

                            ClashRibbonManager.RefreshPanel(true);
                        }
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }

        #endregion

        #region "		 Public instance Subroutine ShowUpdateBalloon"

        //------------------------------------Public instance Subroutine ShowUpdateBalloon-----------------------------------------
        /// <summary>
        /// Shows an update notification balloon.
        /// </summary>
        internal static void ShowUpdateBalloon(string args)
        {
            // Declared outside the try so that the logger gets the item as far as it was built
            // when a step failed.
            ResultItem item = null;
            try
            {
                // Builds an InfoCenter ResultItem in the system-message category with a fixed
                // link, marks it new and favourite, and shows it as a balloon. It is static so
                // static handlers and other classes can call it without an instance.
                var infoCenterManager = new InfoCenterManager();
                item = new ResultItem();
                item.Category = StringConstants.SystemMessage;
                item.Title = args;
                item.Uri = new Uri(@"http://brasatro.com/plugin-ad/");
                item.IsFavorite = true;
                item.IsNew = true;
                infoCenterManager.PaletteManager.ShowBalloon(item);
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, args, item);
                throw;
            }
        }

        #endregion

        #region "		 Public instance Subroutine RegisterSettings"
        /// <summary>
        /// Registers the settings.
        /// </summary>
        static private void RegisterSettings()
        {
            // Each call replaces all ten ID settings with fresh GUIDs and saves them. The inner
            // bare catch swallows any failure, so a failing Save leaves the new values in memory
            // but not on disk, and the outer catch never sees it.
            try
            {
                try
                {

                    Settings.Default.IDBIM = Guid.NewGuid();
                    Settings.Default.IDEnterprise = Guid.NewGuid();
                    Settings.Default.IDEvalExpired = Guid.NewGuid();
                    Settings.Default.IDEvalValid = Guid.NewGuid();
                    Settings.Default.IDFloating = Guid.NewGuid();
                    Settings.Default.IDLicenceError = Guid.NewGuid();
                    Settings.Default.IDLicenseInvalid = Guid.NewGuid();
                    Settings.Default.IDProfessional = Guid.NewGuid();
                    Settings.Default.IDStandard = Guid.NewGuid();
                    Settings.Default.IDViewer = Guid.NewGuid();
                    Settings.Default.Save();
                }
                catch
                {
                    // ignored
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex);
                throw;
            }
        }

        #endregion

        #region "		 Private instance Subroutine RetrieveSettings"

        //------------------------------------Private instance Subroutine RetrieveSettings-----------------------------------------
        /// <summary>
        /// Retrieves the settings.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void RetrieveSettings(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }

        #endregion

        #region " Private instance subroutine PauseTimerTick "

        /// <summary>
        /// Pauses the timer tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        [HandleProcessCorruptedStateExceptions]
        private void PauseTimerTick(object sender, EventArgs e)
        {
            // Its only effect is to set ModelReady to true. The attribute lets its catch block
            // receive corrupted-state exceptions.
            try
            {
                ModelReady = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }
        #endregion

        #region "		 Public Function CreateClashViewerPalette "

        //------------------------------------Public Function CreateClashViewerPalette -----------------------------------------
        /// <summary>
        /// Creates the clash viewer palette.
        /// </summary>
        /// <returns>ClashManagementPaletteSet.</returns>
        public ClashManagementPaletteSet CreateClashViewerPalette()
        {
            try
            {
                try
                {
                    // The ten IDs are regenerated and saved only when IDLicenseInvalid equals
                    // Guid.Empty. Otherwise the stored IDs are kept from session to session.
                    if (Settings.Default.IDLicenseInvalid == Guid.Empty)
                    {
                        Settings.Default.IDBIM = Guid.NewGuid();
                        Settings.Default.IDEnterprise = Guid.NewGuid();
                        Settings.Default.IDEvalExpired = Guid.NewGuid();
                        Settings.Default.IDEvalValid = Guid.NewGuid();
                        Settings.Default.IDFloating = Guid.NewGuid();
                        Settings.Default.IDLicenceError = Guid.NewGuid();
                        Settings.Default.IDLicenseInvalid = Guid.NewGuid();
                        Settings.Default.IDProfessional = Guid.NewGuid();
                        Settings.Default.IDStandard = Guid.NewGuid();
                        Settings.Default.IDViewer = Guid.NewGuid();
                        Settings.Default.Save();
                    }
                    // A new palette set is created on each call. The visibility handler attached
                    // here is what wires and unwires the document events, and OnPaletteSetClosed
                    // undoes both subscriptions.
                    ClashPalette = new ClashManagementPaletteSet();
                    ClashPalette.OnClashViewerVisibilityChanged += ClashViewerVisibilityChanged;

                    ClashPalette.PaletteSetClosed += OnPaletteSetClosed;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    var dialogResult = MessageBox.Show(ex.Message);
                    Console.WriteLine(ex.Message);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    Console.WriteLine(ex.Message);
                }

                // Returned even after a caught failure, so the caller may get a palette that was
                // never given its handlers, or null.
                return ClashPalette;
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this);
                throw;
            }
        }

        /// <summary>
        /// Detaches the visibility handler, itself and ActiveDocumentChanged. The other four
        /// document handlers that ClashViewerVisibilityChanged attaches are not removed here; only
        /// the hidden branch of that method removes them.
        /// </summary>
        private void OnPaletteSetClosed(object sender, ClashViewerEventArgs e)
        {
            try
            {
                ClashPalette.OnClashViewerVisibilityChanged -= ClashViewerVisibilityChanged;

                ClashPalette.PaletteSetClosed -= OnPaletteSetClosed;

                DocumentActivationEvents.ActiveDocumentChanged -= OnActiveDocumentChanged;
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this, sender, e);
                throw;
            }
        }
        #endregion

        #region "		 Private instance subroutine ClashViewerVisibilityChanged"

        //------------------------------------Private instance subroutine ClashViewerVisibilityChanged-----------------------------------------
        /// <summary>
        /// Handles the visibility change of the clash viewer palette.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ClashViewerEventArgs"/> instance containing the event data.</param>
        private static void ClashViewerVisibilityChanged(object sender, ClashViewerEventArgs e)
        {
            // PaletteVisible is written first because OnIdleResetIsolation reads it to decide
            // whether to reset isolation.
            try
            {
                PaletteVisible = e.Visible;

                if (e.Visible)
                {
                    try
                    {
                        // Setting the startup variable to 0 once the palette is shown goes through
                        // OnSystemVariableChanged, which refreshes the ribbon on any change to the
                        // startup variable, if that constant names the same variable. Any failure
                        // here is ignored.
                        App.SetSystemVariable(StringConstants.CMSRibbonLoadOnStartup, 0);
                    }
                    catch
                    {
                        // Ignored
                    }

                    // CommandEnded is attached to whatever document is active at this moment,
                    // while the five handlers below are attached to the collection-wide
                    // DocumentActivationEvents.
                    MyCommands.ActiveDocument.CommandEnded += OnCommandEnded;
                    DocumentActivationEvents.DocumentToBeDeactivated += OnDocumentToBeDeactivated;
                    DocumentActivationEvents.DocumentDestroyed += OnDocumentDestroyed;
                    DocumentActivationEvents.ActiveDocumentChanged += OnActiveDocumentChanged;

                    DocumentActivationEvents.DocumentToBeActivated += OnDocumentToBeActivated;
                    DocumentActivationEvents.DocumentCreated += OnDocumentCreated;

                    // This first assignment sits outside the inner try, so a failure reading the
                    // active document goes to the outer catch and is rethrown.
                    ClashPalette.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                    try
                    {
                        if (MyCommands.ActiveDocument.IsNamedDrawing)
                        {
                            // TILEMODE is 1 when the Model tab is active. For a drawing that has
                            // been saved under a name, ActiveModel is not assigned again when the
                            // palette is hidden or a layout tab is active. Unnamed drawings skip
                            // this check.
                            ClashPalette.ModelSpaceActive = System.Convert.ToInt32(App.GetSystemVariable(StringConstants.TilemodeVariable)) == 1;
                            if (!ClashPalette.Visible || !ClashPalette.ModelSpaceActive)
                            {
                                return;
                            }
                        }

                        ClashPalette.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                    }
                    catch (ClashTestException)
                    {
                        // ignored
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        // Assigning the placeholder first means the real file name that follows is
                        // a change of value, unless the file name equals the placeholder.
                        ClashPalette.ActiveModel = StringConstants.PlaceHolderClashModel;
                        ClashPalette.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                        // The overrule is disabled and replaced before the tagger is disposed and
                        // cleared. If ClashTagger is already null, this line throws, the catches
                        // below ignore it, and the viewport reset and regen are skipped.
                        MyCommands.ClashTagger.DimmingOverrule.EnableOverrule(false, false);

                        // Reset the transparency for the single Model
                        MyCommands.ClashTagger.DimmingOverrule = new TransparencyOverrule();
                        MyCommands.ClashTagger.Dispose();
                        MyCommands.ClashTagger = null;
                        // Runs only after the tagger has been cleared, so no tagger from this
                        // document is left for the regen.
                        ClashPluginHelper.SetViewportMode(false, true);
                        try
                        {
                            Interface.View.Regen();
                        }
                        catch (ClashProcessingException ex)
                        {
                            // PermanentlyDisable picks which palette setting is set to false:
                            // EnableClashIsolation when it is true, TemporarilyDisableIsolation
                            // when it is false.
                            if (ex.PermanentlyDisable)
                            {
                                ClashPalette.EnableClashIsolation = false;
                            }
                            else
                            {
                                ClashPalette.TemporarilyDisableIsolation = false;
                            }
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                        // ignored
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Placed after the cleanup's try so that these five handlers are detached even
                    // when the cleanup failed and its error was ignored.
                    DocumentActivationEvents.DocumentToBeDeactivated -= OnDocumentToBeDeactivated;
                    DocumentActivationEvents.DocumentDestroyed -= OnDocumentDestroyed;
                    DocumentActivationEvents.ActiveDocumentChanged -= OnActiveDocumentChanged;

                    DocumentActivationEvents.DocumentToBeActivated -= OnDocumentToBeActivated;
                    DocumentActivationEvents.DocumentCreated -= OnDocumentCreated;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, sender, e);
                throw;
            }
        }
        #endregion

        #region "		 Private instance subroutine OnCommandEnded"

        //------------------------------------Private instance subroutine OnCommandEnded-----------------------------------------
        /// <summary>
        /// Handles the CommandEnded event of the active document.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CommandEventArgs"/> instance containing the event data.</param>
        private static void OnCommandEnded(object sender, CommandEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, sender, e);
                throw;
            }
        }
        #endregion

        #region "		 Private instance subroutine OnDocumentDestroyed "

        //------------------------------------Private instance subroutine OnDocumentDestroyed -----------------------------------------
        /// <summary>
        /// Handles the DocumentDestroyed event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DocumentDestroyedEventArgs" /> instance containing the event data.</param>
        private static void OnDocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            // Any failure, including ClashPalette being null when Visible is read, is caught and
            // ignored here, so closing a drawing is never interrupted.
            try
            {
                try
                {
                    if (MyCommands.ActiveDocument != null)
                    {
                        // The null-conditional call skips disposal when no tagger exists. The
                        // field is not set to null here, unlike the activation handlers.
                        MyCommands.ClashTagger?.Dispose();
                        var flag = ClashPalette.Visible;
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, sender, e);
                throw;
            }
        }

        #endregion

        #region " Private instance subroutine OnDocumentCreated "

        //------------------------------------Private instance subroutine OnDocumentCreated -----------------------------------------
        /// <summary>
        /// Handles the DocumentCreated event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private static void OnDocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                try
                {
                    // TILEMODE 1 marks the Model tab. A new drawing saved under a name updates the
                    // palette only when the palette is visible and model space is active. An
                    // unnamed drawing always gets the placeholder model name instead.
                    if (MyCommands.ActiveDocument.IsNamedDrawing)
                    {
                        ClashPalette.ModelSpaceActive = System.Convert.ToInt32(App.GetSystemVariable(StringConstants.TilemodeVariable)) == 1;
                        if (!ClashPalette.Visible || !ClashPalette.ModelSpaceActive)
                        {
                            return;
                        }
                        // The flag is set before ActiveModel is assigned, so it is already true
                        // when the ActiveModel setter runs.
                        ClashPalette.awaitingNamedDrawing = true;
                        ClashPalette.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                    }
                    else
                    {
                        ClashPalette.ActiveModel = StringConstants.PlaceHolderClashModel;
                    }
                }
                catch (ClashTestException)
                {
                    // ignored
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    // Errors here surface through a Windows Forms MessageBox, named in full
                    // because the MessageBox alias at the top of the file points to the WPF one.
                    DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                catch (Exception ex)
                {
                    DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, sender, e);
                throw;
            }
        }

        #endregion

        #region " Private instance subroutine OnDocumentToBeActivated "

        //------------------------------------Private instance subroutine OnDocumentToBeActivated -----------------------------------------
        /// <summary>
        /// Handles the DocumentToBeActivated event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private static void OnDocumentToBeActivated(object sender, DocumentCollectionEventArgs e)
        {
            // Disposes and clears the tagger before the next document becomes active, so the
            // incoming document starts with no tagger. There is no local catch, so a Dispose
            // failure is logged and rethrown.
            try
            {
                if (MyCommands.ActiveDocument != null)
                {
                    if (MyCommands.ClashTagger != null)
                    {
                        MyCommands.ClashTagger.Dispose();
                        MyCommands.ClashTagger = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, sender, e);
                throw;
            }
        }

        #endregion

        #region "		 Private instance subroutine OnDocumentToBeDeactivated "

        //------------------------------------Private instance subroutine OnDocumentToBeDeactivated -----------------------------------------
        /// <summary>
        /// Handles the DocumentToBeDeactivated event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private static void OnDocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
        {
            // Clears the tagger whenever an active document exists. It then shows the placeholder
            // model name even when there is no active document, and any error in either step is
            // ignored.
            try
            {
                try
                {
                    if (MyCommands.ActiveDocument != null)
                    {
                        MyCommands.ClashTagger?.Dispose();
                        MyCommands.ClashTagger = null;
                    }
                    ClashPalette.ActiveModel = StringConstants.PlaceHolderClashModel;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    // ignored
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, sender, e);
                throw;
            }
        }

        #endregion

        #region "		 Private instance subroutine OnIdleResetIsolation"
        /// <summary>
        /// Resets the isolation and transparency on idle while the palette is hidden.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>

        private static void OnIdleResetIsolation(object sender, EventArgs e)
        {
            // These keep the exceptions caught below so that the outer logger can receive them if
            // reporting them to the command line itself fails.
            Autodesk.AutoCAD.Runtime.Exception ex1 = null;
            Exception ex2 = null;
            try
            {
                // Acts only while the palette is hidden. While it is visible, each Idle tick does
                // nothing and the handler stays attached.
                if (!PaletteVisible)
                {
                    try
                    {
                        ClashPalette.ActiveModel = StringConstants.PlaceHolderClashModel;
                        // Same teardown as the hidden branch of ClashViewerVisibilityChanged,
                        // except that here the real model name is restored after the tagger is
                        // disposed rather than before.
                        MyCommands.ClashTagger.DimmingOverrule.EnableOverrule(false, false);

                        // Reset the transparency for the single Model
                        MyCommands.ClashTagger.DimmingOverrule = new TransparencyOverrule();
                        MyCommands.ClashTagger.Dispose();
                        MyCommands.ClashTagger = null;
                        ClashPalette.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                        ClashPluginHelper.SetViewportMode(false, true);
                        try
                        {
                            Interface.View.Regen();
                        }
                        catch (ClashProcessingException ex)
                        {
                            if (ex.PermanentlyDisable)
                            {
                                ClashPalette.EnableClashIsolation = false;
                            }
                            else
                            {
                                ClashPalette.TemporarilyDisableIsolation = false;
                            }


                        }
                        // The handler detaches itself only when the whole reset succeeds. Any
                        // earlier exception skips this line, so the reset is tried again on the
                        // next Idle tick.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= OnIdleResetIsolation;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        ex1 = ex;
                        // Errors are written to the active document's command line rather than
                        // rethrown. If there is no active document, this line throws and the outer
                        // catch logs and rethrows.
                        MyCommands.ActiveDocument.Editor.WriteMessage(ex1.Message);
                    }
                    catch (Exception ex)
                    {
                        ex2 = ex;
                        MyCommands.ActiveDocument.Editor.WriteMessage(ex2.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, sender, e, ex1, ex2);
                throw;
            }
        }
        #endregion

        #region "		 Private instance subroutine OnDocumentActivated "
        /// <summary>
        /// Handles a document activation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private static void OnDocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, sender, e);
                throw;
            }
        }
        #endregion

        #region "		 Private instance subroutine OnActiveDocumentChanged "
        /// <summary>
        /// Handles the ActiveDocumentChanged event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>

        private static void OnActiveDocumentChanged(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                try
                {
                    // Same gate as the visibility handler. A drawing saved under a name updates
                    // ActiveModel only when the palette is visible and TILEMODE is 1, while an
                    // unnamed drawing always updates it.
                    if (MyCommands.ActiveDocument.IsNamedDrawing)
                    {
                        ClashPalette.ModelSpaceActive = System.Convert.ToInt32(App.GetSystemVariable(StringConstants.TilemodeVariable)) == 1;
                        if (!ClashPalette.Visible || !ClashPalette.ModelSpaceActive)
                        {
                            return;
                        }
                    }
                    ClashPalette.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                }
                catch (ClashTestException)
                {
                    // ignored
                }
                catch (Autodesk.AutoCAD.Runtime.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, sender, e);
                throw;
            }
        }

        #endregion

        //------------------------------------Public instance subroutine CheckLicenseStatus-----------------------------------------
        /// <summary>
        /// Checks the license.
        /// </summary>
        internal static void CheckLicenseStatus()
        {
            // Kept outside the try so that if showing the error balloon fails, the logger still
            // receives the original licensing error.
            LicensingException licensingException = null;
            try
            {
                try
                {

                    // The checks run in order and at most one balloon is shown. A current
                    // evaluation licence gets the evaluation message, an expired one gets the
                    // expiry text, and a non-evaluation licence that is not valid gets the
                    // not-licensed text. A valid full licence shows nothing.
                    if (InitializeLicense.IsEvaluationLicense)
                    {
                        if (!InitializeLicense.EvaluationExpired)
                        {
                            ShowLicenseBalloon("No License Manager", InitializeLicense.EvaluationLicenseMessage, new Uri(@"http://www.brasatro.com/"));
                            return;
                        }
                    }
                    // IsEvaluationLicense is read a second time instead of using else. The first
                    // branch returned, so this is reached only when the evaluation has expired or
                    // it is not an evaluation licence.
                    if (InitializeLicense.IsEvaluationLicense)
                    {
                        if (InitializeLicense.EvaluationExpired)
                        {
                            ShowLicenseBalloon("No License Manager", "Your Evaluation license has expired." + " " + "You need to obtain a standard license to use this product", new Uri(@"http://www.brasatro.com/"));
                            return;
                        }
                    }
                    if (!InitializeLicense.IsLicenseValid)
                    {
                        ShowLicenseBalloon("No License Manager", "The product is not licensed" + Environment.NewLine + "You need to obtain a standard license to use this product", new Uri(@"http://www.brasatro.com/"));
                    }
                }
                catch (LicensingException ex)
                {
                    // A LicensingException from any of the property reads above becomes a balloon
                    // carrying its message and is not rethrown. Other exception types go to the
                    // outer catch and are logged and rethrown.
                    licensingException = ex;
                    ShowLicenseBalloon("No License Manager", "Sistem could not validate the license on our server." + Environment.NewLine + ex.Message + Environment.NewLine + "If you changed the PC specs use the activation utility on Brasatro website", new Uri(@"http://www.brasatro.com/"));
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, licensingException);
                throw;
            }
        }

        //------------------------------------Public instance subroutine ShowLicenseBalloon-----------------------------------------
        /// <summary>
        /// Shows a license notification balloon.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="args">The args.</param>
        /// <param name="uri">The URI.</param>
        internal static void ShowLicenseBalloon(string category, string args, Uri uri)
        {
            ResultItem item = null;
            try
            {
                // Works like ShowUpdateBalloon except that the caller supplies the category and
                // the link instead of fixed values.
                var infoCenterManager = new InfoCenterManager();
                item = new ResultItem();
                // ReSharper disable once StringLiteralTypo
                item.Category = category;
                item.Title = args;
                item.Uri = uri;
                item.IsFavorite = true;
                item.IsNew = true;
                infoCenterManager.PaletteManager.ShowBalloon(item);
            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, category, args, uri, item);
                throw;
            }
        }

        //------------------------------------Private instance Subroutine Terminate-----------------------------------------
        /// <summary>
        /// Terminates the plugin.
        /// </summary>
        void IExtensionApplication.Terminate()
        {
            try
            {
                // Only the palette's document events are switched off here. The application-level
                // handlers attached in Initialize are not removed, and a null ClashPalette makes
                // this line throw, which is logged and rethrown.
                ClashPalette.ConfigureDocumentEvents(false);

            }
            catch (Exception ex)
            {
                ExceptionLogger.ExceptionHandling(ex, this);
                throw;
            }
        }
    }
}
