/*
 * Hosts the clash-management add-in inside AutoCAD. When the add-in loads, it sets the help
 * locations, builds the clash palette set and loads the ribbon panel, retrying on idle until the
 * panel loads. Event handlers then keep the ribbon, the partial menu and the palette's active
 * model in step with system variables and document switches. When the palette is shown or hidden,
 * the document activation handlers are added or removed and the clash tagger's dimming overrule is
 * torn down. Handlers share the static PaletteSet, PaletteVisible and MyCommands.ClashTagger, so
 * CreateClashViewerPalette must run before any handler that reads PaletteSet.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Internal.InfoCenter;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.CMSGlobal;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Help;
using Brasatro.Talsavio.CMSGlobal.Exceptions;
using Brasatro.Talsavio.CMSGlobal.Clash.StatusManagement;
using static Brasatro.Talsavio.CMSGlobal.Clash.UpdateManagement.AddinUpdate;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement;
using ClashEditor;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

namespace Brasatro.Talsavio.Autocad.R220.Clashmanagement
{
    /// <summary>
    /// AutoCAD calls Initialize when it loads the assembly and Terminate when it shuts down,
    /// through the IExtensionApplication interface; every other method here runs as an event
    /// handler or is called from another member.
    /// </summary>
    public class telroZo_plugin : IExtensionApplication
    {

        /// <summary>
        /// Created by CreateClashViewerPalette during Initialize. The static handlers below read it
        /// without a null check, so they depend on Initialize having created it first.
        /// </summary>
        internal static ClashManagementPaletteSet PaletteSet;

        /// <summary>
        /// An evaluation licence that has run out: the menu and the ribbon are not loaded for it.
        /// </summary>
        private static bool IsOldExpiredEvaluationLicense => Licensing.CMSClashlicensing.InitializeLicense.IsEvaluationLicense && Licensing.CMSClashlicensing.InitializeLicense.EvaluationExpired;
        
        /// <summary>
        /// Holds the last visibility reported by the palette's visibility event;
        /// Application_IdleResetIsolation only tears isolation down while this is false.
        /// </summary>
        internal static bool PaletteVisible;

        /// <summary>
        /// IsPaletteMoved is set by Cmsctlpalette_PaletteSetMove and IsPaletteStateChanged by
        /// PaletteSet_PaletteSetChanged; once set, neither is cleared in this class.
        /// </summary>
        internal bool IsPaletteMoved;
        internal bool IsPaletteStateChanged;
        internal bool IsAutoUpdatePending;
        internal bool IsLoaded;
        internal bool IsDocumentHandled;
        internal bool IsIdleHandled;
        internal bool IsActivationHandled;
        internal bool IsClosing;
        internal bool IsRegenPending;
        internal bool IsLicenseChecked;

        internal CMSGlobal.Configuration.ConfigurationSettings Configuration;

        internal bool IsFlagged;
        internal string LastMessage;

        internal static bool IsLicenseValidated;

        /// <summary>
        /// Static backing field, so the once-only update check is shared by every instance and
        /// survives across timer ticks.
        /// </summary>
        static bool _checkForUpdateComplete = false;

        private Random rn = new Random();
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        internal int LastIndex = -1;
        internal bool IsEnabled = true;
        
        public static string AssemblyLocation
        {
            get
            {
                try
                {
                    // Returns the parent of the folder that holds the running assembly: for an
                    // assembly at A\B\C\D\x.dll, GetDirectoryName gives A\B\C\D and its parent
                    // A\B\C is returned.
                    return Directory.GetParent(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName;
                }
                catch (Exception q)
                {
                    // The failure is reported and then rethrown, so callers such as BundleFolder
                    // still see the exception.
                    ErrorReporter.HandleException(q);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the bundle folder.
        /// </summary>
        public static string BundleFolder
        {
            get
            {
                try
                {
                    // Steps up two more levels from AssemblyLocation: with AssemblyLocation A\B\C,
                    // GetDirectoryName gives A\B and its parent is A. If A ends with the plugin
                    // folder name, A is the bundle; otherwise CmsBundleName is appended, giving A\
                    // followed by that name. The same path is computed again for each return.
                    if (Directory.GetParent(System.IO.Path.GetDirectoryName(AssemblyLocation)).FullName.EndsWith(CMSConstants.pluginFolder))
                        return Directory.GetParent(System.IO.Path.GetDirectoryName(AssemblyLocation)).FullName;
                    else
                        return Directory.GetParent(System.IO.Path.GetDirectoryName(AssemblyLocation)).FullName + @"\" + CMSConstants.CmsBundleName;
                }
                catch (Exception q)
                {
                    ErrorReporter.HandleException(q);
                    throw;
                }
            }

        }
        

        /// <summary>
        /// Indicates if check for updates has already been done
        /// </summary>
        internal static bool CheckForUpdateComplete
        {
            get
            {
                try
                {
                    // The try/catch only reports an exception and rethrows it; reading or writing
                    // the static field does not change.
                    return _checkForUpdateComplete;
                }
                catch (Exception q)
                {
                    ErrorReporter.HandleException(q);
                    throw;
                }
            }
            set
            {
                try
                {
                    _checkForUpdateComplete = value;
                }
                catch (Exception q)
                {
                    ErrorReporter.HandleException(q, value);
                    throw;
                }
            }
        }


        /// <summary>
        /// Runs three stages in order: help settings, palette creation and ribbon loading. Each
        /// stage has its own try/catch that shows the message in a box and writes it to the
        /// console. A failure in one stage therefore does not stop the stages after it.
        /// </summary>
        void IExtensionApplication.Initialize()
        {
            try
            {
                try
                {
                    // Lets the ribbon and the partial menu follow changes to PlatformDetect,
                    // FILEDIA and TILEMODE for as long as the add-in stays loaded.
                    Application.SystemVariableChanged += Application_SystemVariableChanged;
                    // The handler removes itself after its first run, so the ribbon refresh it
                    // triggers happens on the first document switch only.
                    Application.DocumentManager.DocumentBecameCurrent += DocumentManager_DocumentBecameCurrent;
                    //Configurate help settings
                    try
                    {
                        HelpProvider.HelpFileURL = @"http://www.cadmanager.com.au/cms-services/training/cms-clash-manager-v2/help?version=3.0";
                        // The local help page lives in a Help subfolder of the bundle; if
                        // BundleFolder throws here, the catch below shows the message and loading
                        // goes on.
                        HelpProvider.HelpFilePath = BundleFolder + @"\Help\index.html";
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception msg)
                    {
                        MessageBoxResult msg1 = MessageBox.Show(msg.Message);
                        System.Console.WriteLine(msg.Message);
                    }
                    catch (System.Exception msg)
                    {
                        MessageBoxResult msg1 = MessageBox.Show(msg.Message);
                        System.Console.WriteLine(msg.Message);
                    }
                    //Create the plugins
                    try
                    {
                        // The returned reference is not kept here; CreateClashViewerPalette also
                        // stores it in the static PaletteSet, which is what the other handlers
                        // use.
                        ClashManagementPaletteSet clashViewerPalette = CreateClashViewerPalette();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception msg)
                    {
                        MessageBoxResult msg1 = System.Windows.MessageBox.Show(msg.Message);
                        System.Console.WriteLine(msg.Message);
                    }
                    catch (System.Exception msg)
                    {
                        MessageBox.Show(msg.Message);
                        System.Console.WriteLine(msg.Message);
                    }
                    //Load the menu on idle when it could not be loaded now
                    try
                    {
                        // For an evaluation licence that has run out, neither the ribbon load nor
                        // the idle retry is set up.
                        if (!IsOldExpiredEvaluationLicense)
                        {
                            // RefreshPanel returns false when the panel could not be built yet;
                            // the Idle handler then keeps retrying until it returns true.
                            if (!ClashRibbonManager.RefreshPanel(true))
                                Application.Idle += Application_Idle;
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception msg)
                    {
                        System.Windows.MessageBoxResult msg1 = System.Windows.MessageBox.Show(msg.Message);
                        System.Console.WriteLine(msg.Message);
                    }
                    catch (System.Exception msg)
                    {
                        System.Windows.MessageBox.Show(msg.Message);
                        System.Console.WriteLine(msg.Message);
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    // Failures outside the three stage blocks, such as those from the two event
                    // subscriptions, end Initialize without rethrowing and without a message.
                    return;
                }
                catch (System.Exception)
                {
                    return;
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this);
                throw;
            }

        }

        /// <summary>
        /// Runs on each idle after Initialize could not load the ribbon panel, and removes itself
        /// as soon as RefreshPanel reports success. While the licence is an expired evaluation, it
        /// stays registered but does nothing on each idle.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {
            try
            {
                if (!IsOldExpiredEvaluationLicense)
                {
                    if (ClashRibbonManager.RefreshPanel(true))
                        Application.Idle -= Application_Idle;
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Runs the update check at most once per session: the handler subscribes to
        /// OnUpdateAvailable before starting the check, so the balloon can appear as soon as an
        /// update is found.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!CheckForUpdateComplete)
                {
                    try
                    {
                        UpdateNotify.OnUpdateAvailable += UpdateNotify_OnUpdateAvailable;
                        UpdateNotify.CheckForUpdate(false, Licensing.CMSClashlicensing.InitializeLicense.HostAssembly);
                        // Marks the check done only when CheckForUpdate returns normally; an
                        // exception is swallowed by the empty catch and leaves the flag false, so
                        // a later tick tries again.
                        CheckForUpdateComplete = true;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        void UpdateNotify_OnUpdateFound(object sender, AutoUpdateEventArgs e)
        {
            try
            {
                telroZo_plugin.ShowUpdateBalloon(StatusManager.GetUpdateMessage());
                UpdateNotify.OnUpdateAvailable -= UpdateNotify_OnUpdateAvailable;
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        void UpdateNotify_OnUpdateAvailable(object sender, AutoUpdateEventArgs e)
        {
            try
            {
                // Shows the balloon and then unsubscribes, so one subscription produces at most
                // one update balloon.
                telroZo_plugin.ShowUpdateBalloon(StatusManager.GetUpdateMessage());
                UpdateNotify.OnUpdateAvailable -= UpdateNotify_OnUpdateAvailable;
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        private void Cmsctlpalette_PaletteSetMove(object sender, PaletteSetMoveEventArgs e)
        {
            try
            {
                // Only records that the palette was moved; the flag is not cleared anywhere in
                // this class.
                IsPaletteMoved = true;
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }

        }

        void PaletteSet_PaletteSetChanged(object sender, EventArgs e)
        {
            try
            {
                // Only records that the palette set changed state; the flag is not cleared
                // anywhere in this class.
                IsPaletteStateChanged = true;
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        void PaletteSet_PaletteSetDeactivate(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// In the .NET Framework, this attribute lets the catch blocks receive corrupted-state
        /// exceptions such as access violations, which would otherwise skip them.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        void DocumentManager_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                try
                {
                    // Refreshes the ribbon panel on the first document switch unless the licence
                    // is an expired evaluation.
                    if (!IsOldExpiredEvaluationLicense)
                    {
                        bool validLicense = ClashRibbonManager.RefreshPanel(true);
                    }
                    //Close the document events--we already have gone through the loading process
                    Application.DocumentManager.DocumentBecameCurrent -= DocumentManager_DocumentBecameCurrent;
                }
                catch
                {
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }

        }

        void PaletteSet_StateChanged(object sender, PaletteSetStateEventArgs e)
        {

            try
            {
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        void Application_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            try
            {
                
                // System variable names are compared in upper case, because the event may report
                // them in any case.
                if (e.Name.ToUpper() == CMSConstants.PlatformDetect)
                {
                    // The ribbon is only refreshed when PlatformDetect changes to 1; other values
                    // are ignored.
                    if (Convert.ToInt32(Application.GetSystemVariable(CMSConstants.PlatformDetect)) == 1)
                    {
                        ClashRibbonManager.RefreshPanel(true);
                    }
                }
                else if (e.Name.ToUpper() == "FILEDIA")
                {
                    // FILEDIA changes also come from the visibility handler, which sets FILEDIA to
                    // 0 whenever the palette is shown; that change refreshes the ribbon through
                    // this branch.
                    ClashRibbonManager.RefreshPanel(true);

                }
                if (e.Name.ToUpper() == "TILEMODE")
                {
                    try
                    {
                        // A TILEMODE of 1 means the model tab is active, so the partial menu is
                        // loaded there and unloaded otherwise.
                        if (Convert.ToInt32(Application.GetSystemVariable("TILEMODE")) == 1)
                        {
                            if (!CuiMenuManager.IsClashMenuReady)
                            {
                                // Installs the menu the first time only, passing whether the
                                // licence allows the StartClashManagerMenu feature.
                                bool allowLoad = CuiMenuManager.InstallClashMenu(Licensing.CMSClashlicensing.InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.StartClashManagerMenu, true));
                            }

                            // Loads the partial menu from the full path built from
                            // MenuFileDirectory and MenuFile.
                            Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(CuiMenuManager.MenuFileDirectory + @"\" + CuiMenuManager.MenuFile);
                        }
                        else
                        {
                            try
                            {
                                // A failed unload is ignored so that the ribbon refresh after it
                                // still runs.
                                bool unloaded = Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(CuiMenuManager.MenuFile);
                            }
                            catch
                            {
                                
                            }
                            ClashRibbonManager.RefreshPanel(true);
                            
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Shows an InfoCenter balloon in the Clash Management category, with the given text as its
        /// title and a link to the update page. The new Uri throws if the constant is not a valid
        /// absolute URI; the exception is then reported together with the text and the partly
        /// filled item.
        /// </summary>
        internal static void ShowUpdateBalloon(string txt)
        {
            ResultItem ri = default(ResultItem);
            try
            {
                Autodesk.AutoCAD.AcInfoCenterConn.InfoCenterManager balloon = new Autodesk.AutoCAD.AcInfoCenterConn.InfoCenterManager();
                ri = new ResultItem();

                ri.Category = "Clash Management";
                ri.Title = txt;
                ri.Uri = new System.Uri(CMSConstants.cmsUpdateURL);
                ri.IsFavorite = true;
                // IsNew and IsFavorite are both set, so the item is flagged as a new favourite.
                ri.IsNew = true;

                balloon.PaletteManager.ShowBalloon(ri);

            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, txt, ri);
                throw;
            }

        }

        /// <summary>
        /// Updates the settings file.
        /// </summary>
        private static void UpdateClearKeysFromSettings()
        {
            try
            {
                try
                {
                    // Gives all ten licence-state IDs new random GUIDs and saves them; a failure
                    // while writing or saving is swallowed by the inner catch and does not reach
                    // ErrorReporter.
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
                catch (Exception) { }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q);
                throw;
            }
        }

        private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {

            try
            {
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }


        /// <summary>
        /// Marks that the activation of a document has been handled.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Arguments for the document becomes active event.</param>
        [HandleProcessCorruptedStateExceptions]
        private void DocumentManager_DocumentActivateted(object sender, EventArgs e)
        {

            try
            {
                IsActivationHandled = true;
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        void InfoCenterManager_BalloonEvent(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Builds the palette set, stores it in the static PaletteSet and returns it. On failure,
        /// it shows the message and returns whatever PaletteSet held before, which may be null.
        /// </summary>
        public Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes.ClashManagementPaletteSet CreateClashViewerPalette()
        {
                    
            try
            {
                try
                {
                    //Only have to do this once.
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

                    // Any earlier palette held in PaletteSet is replaced by the new one, and
                    // handlers are then attached to the new one only.
                    PaletteSet = new ClashManagementPaletteSet();
                    
                    PaletteSet.OnClashViewerVisibilityChanged += new ClashViewerEventhandler(Cmsctlpalette_OnClashViewerVisibilityChanged);
                    // The closed handler removes this subscription and the visibility one, so a
                    // closed palette stops calling back into this class.
                    PaletteSet.PaletteSetClosed += Cmsctlpalette_PaletteSetClosed;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception msg)
                {
                    MessageBoxResult rs = MessageBox.Show(msg.Message);
                    System.Console.WriteLine(msg.Message);
                }
                catch (System.Exception msg)
                {
                    MessageBoxResult rs = MessageBox.Show(msg.Message);
                    System.Console.WriteLine(msg.Message);
                }
                // Reached after a failure too, because the inner catches do not rethrow.
                return PaletteSet;
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this);
                throw;
            }
        }

        private void Cmsctlpalette_PaletteSetClosed(object sender, ClashViewerEventArgs e)
        {
            try
            {
                // Only ActiveDocumentChanged is removed among the document activation events; the
                // other four are removed by the hidden branch of the visibility handler.
                PaletteSet.OnClashViewerVisibilityChanged -= Cmsctlpalette_OnClashViewerVisibilityChanged;
                PaletteSet.PaletteSetClosed -= Cmsctlpalette_PaletteSetClosed;
                DocumentActivationEvents.ActiveDocumentChanged -= DocumentActivationEvents_ActiveDocumentChanged;
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this, sender, e);
                throw;
            }
        }
       

        /// <summary>
        /// Reacts to a change of the visibility of the clash viewer.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments accompanying the change of the visibility.</param>
        private static void Cmsctlpalette_OnClashViewerVisibilityChanged(object sender, ClashViewerEventArgs e)
        {
            
            try
            {
                //Store the value in a static variable.
                PaletteVisible = e.Visible;
                // The visible branch adds six handlers and the hidden branch removes five of them,
                // CommandEnded being the one it leaves. They are added again on every visible
                // event, so visible and hidden events must alternate for each handler to stay
                // registered once.
                if (e.Visible)
                {
                    try
                    {
                        // Setting FILEDIA to 0 also fires Application_SystemVariableChanged, which
                        // refreshes the ribbon. A failure here is ignored so the rest of the setup
                        // still runs.
                        Application.SetSystemVariable(CMSConstants.FILEDIA, 0);
                    }
                    catch (System.Exception) { }
                    //Listen to the command ended event.
                    MyCommands.ActiveDocument.CommandEnded += mdiActiveDoc_CommandEnded;
                    DocumentActivationEvents.DocumentToBeDeactivated += DocumentActivationEvents_DocumentToBeDeactivated;
                    DocumentActivationEvents.DocumentDestroyed += DocumentActivationEvents_DocumentDestroyed;
                    DocumentActivationEvents.ActiveDocumentChanged += DocumentActivationEvents_ActiveDocumentChanged;
                    DocumentActivationEvents.DocumentToBeActivated += DocumentActivationEvents_DocumentToBeActivated;
                    DocumentActivationEvents.DocumentCreated += DocumentActivationEvents_DocumentCreated;
                    // The active model is set before the named-drawing test, so it already holds a
                    // value if that test throws.
                    PaletteSet.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                    try
                    {
                        if (MyCommands.ActiveDocument.IsNamedDrawing)
                        {

                            // ModelSpaceActive is true only when the system variable named by
                            // CMSConstants.VIEWTWIST reads 1. For a named drawing, the active
                            // model is set again only while the palette is visible and that check
                            // holds.
                            PaletteSet.ModelSpaceActive = (Convert.ToInt32(Application.GetSystemVariable(CMSConstants.VIEWTWIST)) == 1);
                            if (PaletteSet.Visible && PaletteSet.ModelSpaceActive)
                            {
                                PaletteSet.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                            }
                        }
                        else
                            PaletteSet.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                    }
                    catch (ClashTestException)
                    {
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception msg)
                    {
                        System.Console.WriteLine(msg.Message);
                    }
                    catch (System.Exception msg)
                    {
                        System.Console.WriteLine(msg.Message);
                    }
                }

                else
                {
                    try
                    {
                        // Setting NONE before the file name makes the property change twice, even
                        // when the same drawing stays active.
                        PaletteSet.ActiveModel = CMSConstants.NONE;
                        PaletteSet.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                        // The overrule is switched off and replaced by a fresh
                        // TransparencyOverrule before the tagger is disposed and cleared. If
                        // ClashTagger is null, the exception is swallowed below and the viewport
                        // reset and regen are skipped.
                        MyCommands.ClashTagger.DimmingOverrule.EnableOverrule(false, false);
                        MyCommands.ClashTagger.DimmingOverrule = new TransparencyOverrule();
                        MyCommands.ClashTagger.Dispose();
                        MyCommands.ClashTagger = null;

                        // Resets the viewport mode and regenerates the view so the dimming is no
                        // longer drawn.
                        ClashPluginHelper.SetViewportMode(false, true);

                        try
                        {
                            View.Regen();
                        }
                        catch (ClashProcessingException clex)
                        {
                            // PermanentlyDisable decides which flag is cleared:
                            // EnableClashIsolation for a lasting failure,
                            // TemporarilyDisableIsolation otherwise.
                            if (clex.PermanentlyDisable)
                                PaletteSet.EnableClashIsolation = false;
                            else
                                PaletteSet.TemporarilyDisableIsolation = false;
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                    }
                    catch (System.Exception)
                    {
                    }
                    // These removals come after the try block, so they run even when the teardown
                    // above fails.
                    DocumentActivationEvents.DocumentToBeDeactivated -= DocumentActivationEvents_DocumentToBeDeactivated;
                    DocumentActivationEvents.DocumentDestroyed -= DocumentActivationEvents_DocumentDestroyed;
                    DocumentActivationEvents.ActiveDocumentChanged -= DocumentActivationEvents_ActiveDocumentChanged;
                    DocumentActivationEvents.DocumentToBeActivated -= DocumentActivationEvents_DocumentToBeActivated;
                    DocumentActivationEvents.DocumentCreated -= DocumentActivationEvents_DocumentCreated;
                }
            }

            catch (Exception q)
            {
                ErrorReporter.HandleException(q, sender, e);
                throw;
            }
        }

        private static void mdiActiveDoc_CommandEnded(object sender, CommandEventArgs e)
        {
            try
            {

            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, sender, e);
                throw;
            }
        }

        private static void DocumentActivationEvents_DocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
            try
            {
                try
                {
                    // The tagger of the active document is disposed when any document is
                    // destroyed; failures are swallowed so that closing the drawing goes on.
                    if (MyCommands.ActiveDocument != null)
                    {
                        if (MyCommands.ClashTagger != null)
                        {
                            MyCommands.ClashTagger.Dispose();
                        }
                        bool isvisible = PaletteSet.Visible;
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {

                }
                catch (System.Exception)
                {

                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, sender, e);
                throw;
            }
        }

        private static void DocumentActivationEvents_DocumentCreated(object sender, DocumentCollectionEventArgs curdoc)
        {

            try
            {
                try
                {
                    // A named drawing sets awaitingNamedDrawing and the active model only while
                    // the palette is visible and ModelSpaceActive is true; an unnamed drawing
                    // clears the active model to NONE.
                    if (MyCommands.ActiveDocument.IsNamedDrawing)
                    {
                        PaletteSet.ModelSpaceActive = (Convert.ToInt32(Application.GetSystemVariable(CMSConstants.VIEWTWIST)) == 1);
                        if (PaletteSet.Visible)
                        {
                            if (PaletteSet.ModelSpaceActive)
                            {

                                PaletteSet.awaitingNamedDrawing = true;
                                PaletteSet.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                            }
                        }
                    }
                    else
                    {
                        PaletteSet.ActiveModel = CMSConstants.NONE;
                    }
                }
                catch (ClashTestException)
                {
                }
                catch (Autodesk.AutoCAD.Runtime.Exception msg)
                {
                    System.Windows.Forms.DialogResult rslt = System.Windows.Forms.MessageBox.Show(msg.Message);
                }
                catch (System.Exception msg)
                {
                    System.Windows.Forms.DialogResult rslt = System.Windows.Forms.MessageBox.Show(msg.Message);
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, sender, curdoc);
                throw;
            }
        }

        private static void DocumentActivationEvents_DocumentToBeActivated(object sender, DocumentCollectionEventArgs curdoc)
        {
            try
            {
                // Disposes and clears the tagger before another document becomes active. Unlike
                // the deactivation handler, it has no inner catch, so a failure here goes to
                // ErrorReporter and is rethrown.
                if (MyCommands.ActiveDocument != null)
                {
                    if (MyCommands.ClashTagger != null)
                    {
                        MyCommands.ClashTagger.Dispose();
                        MyCommands.ClashTagger = null;
                    }
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, sender, curdoc);
                throw;
            }

        }

        /// <summary>
        /// Unset the active document:
        /// 1. Dispose the overrule object which only captures Object-changes from the current database.
        /// 2. Clear the active model of the palette.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="curdoc">Arguments accompanying the event.</param>
        private static void DocumentActivationEvents_DocumentToBeDeactivated(object sender, DocumentCollectionEventArgs curdoc)
        {
            try
            {
                try
                {
                    // The active model is cleared even when no document is active or no tagger
                    // exists; any failure is swallowed so the deactivation goes on.
                    if (MyCommands.ActiveDocument != null)
                    {
                        if (MyCommands.ClashTagger != null)
                        {
                            MyCommands.ClashTagger.Dispose();
                            MyCommands.ClashTagger = null;
                        }
                    }
                    PaletteSet.ActiveModel = CMSConstants.NONE;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {

                }
                catch (System.Exception)
                {

                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, sender, curdoc);
                throw;
            }

        }

        /// <summary>
        /// Tears isolation down the same way as the hidden branch of the visibility handler, but
        /// only while PaletteVisible is false. It removes itself from Idle only after the teardown
        /// succeeds, so after a failure it writes the message to the command line and tries again
        /// on the next idle.
        /// </summary>
        private static void Application_IdleResetIsolation(object sender, EventArgs e)
        {
            // The caught exceptions are kept in these locals so the outer report can include them
            // if writing to the command line fails as well.
            Autodesk.AutoCAD.Runtime.Exception acadError = null;
            System.Exception error = null;
            try
            {
                if (!PaletteVisible)
                {
                    try
                    {
                        PaletteSet.ActiveModel = CMSConstants.NONE;
                        MyCommands.ClashTagger.DimmingOverrule.EnableOverrule(false, false);
                        MyCommands.ClashTagger.DimmingOverrule = new TransparencyOverrule();
                        MyCommands.ClashTagger.Dispose();
                        MyCommands.ClashTagger = null;
                        // Here the file name is set back after the tagger is disposed, whereas the
                        // visibility handler sets it before disposing.
                        PaletteSet.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                        ClashPluginHelper.SetViewportMode(false, true);
                        try
                        {
                            View.Regen();
                        }
                        catch (ClashProcessingException clex)
                        {
                            if (clex.PermanentlyDisable)
                                PaletteSet.EnableClashIsolation = false;
                            else
                                PaletteSet.TemporarilyDisableIsolation = false;
                        }
                        Application.Idle -= Application_IdleResetIsolation;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception msg)
                    {
                        acadError = msg;
                        MyCommands.ActiveDocument.Editor.WriteMessage(acadError.Message);
                    }
                    catch (System.Exception msg)
                    {
                        error = msg;
                        MyCommands.ActiveDocument.Editor.WriteMessage(error.Message);
                    }
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, sender, e, acadError, error);
                throw;
            }
        }

        private static void DocumentActivationEvents_DocumentBecameCurrent(object sender, DocumentCollectionEventArgs curdoc)
        {
            try
            {
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, sender, curdoc);
                throw;
            }
        }

        private static void DocumentActivationEvents_ActiveDocumentChanged(object sender, DocumentCollectionEventArgs curdoc)
        {
            try
            {
                try
                {
                    // Uses the same rule as the visible branch of the visibility handler: for a
                    // named drawing, the model is updated only while the palette is visible and in
                    // model space. For an unnamed drawing, it is always set to the drawing's file
                    // name.
                    if (MyCommands.ActiveDocument.IsNamedDrawing)
                    {
                        PaletteSet.ModelSpaceActive = (Convert.ToInt32(Application.GetSystemVariable(CMSConstants.VIEWTWIST)) == 1);
                        if (PaletteSet.Visible && PaletteSet.ModelSpaceActive)
                        {
                            PaletteSet.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                        }
                    }
                    else
                        PaletteSet.ActiveModel = Path.GetFileName(MyCommands.ActiveDocument.Name);
                }
                catch (ClashTestException)
                {
                }
                catch (Autodesk.AutoCAD.Runtime.Exception msg)
                {
                    System.Console.WriteLine(msg.Message);
                }
                catch (System.Exception msg)
                {
                    System.Console.WriteLine(msg.Message);
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, sender, curdoc);
                throw;
            }
        }

        /// <summary>
        /// Shows at most one licence balloon. A valid paid licence shows none, and a
        /// LicensingException from any licence property shows an error balloon with its message. If
        /// that balloon fails too, the caught licence error is passed to ErrorReporter with the new
        /// exception.
        /// </summary>
        internal static void CheckLicense()
        {
            LicensingException licenseError = null;
            try
            {
                try
                {
                    // The two evaluation cases are tested before IsLicenseValid, so an evaluation
                    // licence never gets the invalid-licence message.
                    if (Licensing.CMSClashlicensing.InitializeLicense.IsEvaluationLicense && !Licensing.CMSClashlicensing.InitializeLicense.EvaluationExpired)
                    {
                        ShowInfoCenterBalloon(CMSConstants.LicenseMessageBalloonTitle, Licensing.CMSClashlicensing.InitializeLicense.EvaluationLicenseMessage, new System.Uri(CMSConstants.cmsLICUPDATEURL));
                    }
                    else if (Licensing.CMSClashlicensing.InitializeLicense.IsEvaluationLicense && Licensing.CMSClashlicensing.InitializeLicense.EvaluationExpired)
                    {
                        ShowInfoCenterBalloon(CMSConstants.LicenseMessageBalloonTitle, CMSConstants.EvaluationExpiredMessage, new System.Uri(CMSConstants.cmsLICUPDATEURL));
                    }
                    else if (!Licensing.CMSClashlicensing.InitializeLicense.IsLicenseValid)
                    {
                        // The invalid-licence balloon joins three constants with line breaks: the
                        // message, the details and the contact text.
                        ShowInfoCenterBalloon(CMSConstants.LicenseMessageBalloonTitle, CMSConstants.InvalidLicenseMessage + Environment.NewLine + CMSConstants.InvalidLicenseDetails + Environment.NewLine + CMSConstants.InvalidLicenseContact, new System.Uri(CMSConstants.cmsLICUPDATEURL));
                    }
                }
                catch (LicensingException ex)
                {
                    licenseError = ex;
                    ShowInfoCenterBalloon(CMSConstants.LicenseMessageBalloonTitle, CMSConstants.LicenseErrorMessage + Environment.NewLine + licenseError.Message + Environment.NewLine + CMSConstants.LicenseErrorContact, new System.Uri(CMSConstants.cmsLICUPDATEURL));
                }
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, licenseError);
                throw;
            }
        }

        /// <summary>
        /// Works like ShowUpdateBalloon, but the caller supplies the category and the link. A new
        /// InfoCenterManager is created for each balloon.
        /// </summary>
        internal static void ShowInfoCenterBalloon(string category, string txt, Uri uri)
        {
            ResultItem ri = default(ResultItem);
            try
            {
                Autodesk.AutoCAD.AcInfoCenterConn.InfoCenterManager balloon = new Autodesk.AutoCAD.AcInfoCenterConn.InfoCenterManager();
                ri = new ResultItem();

                ri.Category = category;
                ri.Title = txt;
                ri.Uri = uri;
                ri.IsFavorite = true;
                ri.IsNew = true;

                balloon.PaletteManager.ShowBalloon(ri);
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, category, txt, uri, ri);
                throw;
            }
        }

        void IExtensionApplication.Terminate()
        {
            try
            {
                // Only tells the palette to drop its document event handlers. This relies on
                // PaletteSet having been created during Initialize; any exception is reported and
                // rethrown.
                PaletteSet.ConfigureDocumentEvents(false);
            }
            catch (Exception q)
            {
                ErrorReporter.HandleException(q, this);
                throw;
            }
        }
    }

}
