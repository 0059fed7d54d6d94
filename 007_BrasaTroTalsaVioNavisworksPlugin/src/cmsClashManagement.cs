/*
 * Hooks an add-in into Navisworks through two command-handler plugins: one only routes help
 * requests, and the other builds ribbon tabs and keeps clash-review data in step with the open
 * model. The second plugin works through host events that it attaches in IsSelfEnabled. Idle ticks
 * build the tabs and start one update check, the end of a loading progress run shows license
 * notices and loads clash settings, and document changes rebuild the list of tests to update.
 * Static fields hold the controls, settings and test list that all these handlers share. License
 * and update messages appear as Information Center balloons.
 */
using Autodesk.Windows;
using System;
using System.Windows;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Internal.InfoCenter;
using static Brasatro.Talsavio.CMSGlobal.Clash.UpdateManagement.AddinUpdate;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Controls;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Ribbon;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Commands;

namespace BrasaTro.TalsaVio.Navisworks.Plugins
{
    /// <summary>
    /// Interaction logic for jalnolixClashTools.xaml
    /// </summary>
    public partial class ClashManagement : RibbonControl
    {
    }
}
namespace Brasatro.Talsavio.Navisworks.Plugins.Help
{
    /// <summary>
    /// cmsClashManagement Help Events
    /// </summary>
    [Plugin("Brasatro.Talsavio.Navisworks.Plugins.Help.HelpEvents","JALNOLIX", SupportsIsSelfEnabled = true
    , Options = PluginOptions.None)]
    public class HelpEvents : CommandHandlerPlugin
    {
        public HelpEvents()
        {

        }
        #region PlugIn Events
        /// <summary>
        /// Method Called Upon Unloading plugin
        /// </summary>
        protected override void OnUnloading()
        {
            base.OnUnloading();
        }
        /// <summary>
        /// Called Upon Loading Plugin
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
        /// <summary>
        /// Called when plugin status is applied
        /// </summary>
        /// <returns>true if available</returns>
        protected override bool IsSelfEnabled()
        {
            // Defers to the base plugin's enabled state, unlike the ribbon plugin below, which
            // always reports enabled.
            return base.IsSelfEnabled();
        }
        /// <summary>
        /// Show Command Help
        /// </summary>
        /// <param name="name">Button Name</param>
        /// <returns>true if successful</returns>
        public override bool TryShowCommandHelp(string name)
        {
            // The topic comes from a static property on jalnolixClashRibbon, not from name, so
            // every button shows whatever topic that property holds. An empty or null topic falls
            // back to the host's default help.
            if (!string.IsNullOrEmpty(jalnolixClashRibbon.ButtonHelpTopic))
            {
                CMSGlobal.Help.HelpProvider.ShowHelpTopic(jalnolixClashRibbon.ButtonHelpTopic);
                return true;
            }
            return base.TryShowCommandHelp(name);
        }
        /// <summary>
        /// Executes Command
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parameters"></param>
        /// <returns>0 if successful</returns>
        public override int ExecuteCommand(string name, params string[] parameters)
        {
            // Returns 0 for every command name without acting on it; the only behaviour of this
            // plugin is the help routing above.
            return 0;
        }
        #endregion
    }
}
namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement
{
    /// <summary>
    /// cmsNWRibbon
    /// </summary>
    [Plugin("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.cmsNWRibbon","JALNOLIX", SupportsIsSelfEnabled = true
    , Options = PluginOptions.AddToAllDocumentActionsUI)]
    public class cmsNWRibbon : CommandHandlerPlugin
    {
        #region Static Variables
        /// <summary>
        /// Shared review-pane control. It is created in the constructor and built again after a
        /// model load if it is still null. Its DataContext is replaced whenever the test list is
        /// rebuilt.
        /// </summary>
        internal static ReviewClashUpdates ReviewClash;
        /// <summary>
        /// Configuration editor, built lazily after a model load while the configure pane is
        /// visible. Its FileName is copied into ModelClashSettings on idle ticks.
        /// </summary>
        internal static CMSGlobal.Controls.ConfigurationEditor ReviewConfig;
        public static bool? bUseOnlineHelp;
        /// <summary>
        /// Per-model clash settings. They are built in the constructor and reloaded for each named
        /// document before its tests are queried.
        /// </summary>
        public static Configuration.ClashSettings ModelClashSettings;
        /// <summary>
        /// Configuration shown by the configure pane. It is set to null for an unnamed file, in
        /// which case the editor gets a default view model.
        /// </summary>
        public static CMSGlobal.Configuration.ConfigurationSettings ClashConfiguration;
        #endregion

        #region Dynamic Variables
        /// <summary>
        /// Set once the add-ins tab has been built, so later idle ticks skip the build. This
        /// matters because IsSelfEnabled can attach the Idle handler again.
        /// </summary>
        internal bool HasAddinRibbon { get; set; }
        /// <summary>
        /// Same guard for the tools tab.
        /// </summary>
        internal bool HasToolsTab { get; set; }

        /// <summary>
        /// Clash Result updates required
        /// </summary>
        public static CMSGlobal.ClashReports.ClashResultReviewObjects TestsToUpdate { get; set; }

        /// <summary>
        /// Checks if Clash update File is loaded
        /// </summary>
        internal static bool CheckForUpdateComplete { get; set; }
        #endregion

        #region Static Properties
        /// <summary>
        /// Is the user running the limited free version
        /// </summary>
        internal static bool IsFreeEdition => InitializeLicense.IsLicenseValid && InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.cmsNWCMSReports, false);

        /// <summary>
        /// AssemblyLocation
        /// </summary>
        public static string AssemblyLocation => System.IO.Directory.GetParent(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)).FullName;

        /// <summary>
        /// BundleFolder
        /// </summary>
        public static string BundleFolder => System.IO.Directory.GetParent(System.IO.Path.GetDirectoryName(AssemblyLocation)).FullName.EndsWith(".bundle") ? System.IO.Directory.GetParent(System.IO.Path.GetDirectoryName(AssemblyLocation)).FullName : System.IO.Directory.GetParent(System.IO.Path.GetDirectoryName(AssemblyLocation)).FullName + "\\cmsClashManagementSuite.bundle";

        /// <summary>
        /// Check for Refresh of Model Settings
        /// </summary>
        public static bool RefreshRequired { get; set; }
        #endregion

        #region Dynamic Properties
        /// <summary>
        /// CurrentFileName
        /// </summary>
        internal static string CurrentFileName => Autodesk.Navisworks.Api.Application.ActiveDocument == null ? string.Empty : Autodesk.Navisworks.Api.Application.ActiveDocument.FileName;
        
        #endregion

        #region Load Events + Constructor
        /// <summary>
        /// Load Plugin
        /// </summary>
        /// <returns></returns>
        protected override bool IsSelfEnabled()
        {
            // These handlers are registered whenever the host asks whether the command is enabled,
            // each detached first so that it stays subscribed once. The method always reports enabled.
            Autodesk.Navisworks.Api.Application.Idle -= new EventHandler<EventArgs>(cmsNWRibbon_Idle);
            Autodesk.Navisworks.Api.Application.Idle += new EventHandler<EventArgs>(cmsNWRibbon_Idle);
            // cmsChkUpd_Idle stays attached for the whole session and runs on every idle tick.
            // cmsNWRibbon_Idle removes itself once the tabs are built.
            Autodesk.Navisworks.Api.Application.Idle -= new EventHandler<EventArgs>(cmsChkUpd_Idle);
            Autodesk.Navisworks.Api.Application.Idle += new EventHandler<EventArgs>(cmsChkUpd_Idle);
            Autodesk.Navisworks.Api.Application.ActiveDocumentChanged -= new EventHandler<EventArgs>(cmsNWRibbon_ActiveDocumentChanged);
            Autodesk.Navisworks.Api.Application.ActiveDocumentChanged += new EventHandler<EventArgs>(cmsNWRibbon_ActiveDocumentChanged);
            // ProgressBeginning is how a finished model load reaches cmsNWRibbon_ProgressEnded,
            // where all per-model work starts.
            Autodesk.Navisworks.Api.Application.ProgressBeginning -= new EventHandler<ProgressBeginningEventArgs>(cmsNWRibbon_ProgressBeginning);
            Autodesk.Navisworks.Api.Application.ProgressBeginning += new EventHandler<ProgressBeginningEventArgs>(cmsNWRibbon_ProgressBeginning);
            try
            {

                // Both help locations are set on every enable query. A failure here is written to
                // the console and does not change the true result.
                CMSGlobal.Help.HelpProvider.HelpFileURL = "http://docs.vendor.example/help/cmsNWClashManagement/V300/index.htm";
                // BundleFolder is two levels above AssemblyLocation, which is itself the parent of
                // the assembly folder. For an assembly in a\b\c\d, AssemblyLocation is a\b\c and
                // the candidate is a. The candidate is used if it ends with .bundle; otherwise the
                // fixed bundle folder name is appended to it.
                CMSGlobal.Help.HelpProvider.HelpFilePath = BundleFolder + "\\Documentation\\cmsNWClashManagement.chm";
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return true;
        }
        #endregion
        #region License Reminder
        /// <summary>
        /// License Reminder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LicenseReminder_Idle(object sender, EventArgs e)
        {
            try
            {
                // Reloads license state right before the checks below read it.
                InitializeLicense.Load();
                // The checks run in this order: evaluation still running, evaluation expired,
                // license invalid. A valid non-evaluation license matches none of them and shows
                // no balloon.
                if (InitializeLicense.IsEvaluationLicense && !InitializeLicense.EvaluationExpired)
                {
                    //Show Evaluation remaining days
                    DisplayLicenseNotification(InitializeLicense.EvaluationLicenseMessage);

                }
                else if (InitializeLicense.IsEvaluationLicense && InitializeLicense.EvaluationExpired)
                {
                    //Expired
                    DisplayLicenseNotification("Evaluation has expired" + Environment.NewLine + "Registration is required to restore full functionality." + Environment.NewLine + "Thank you.");
                }
                else if (!InitializeLicense.IsLicenseValid)
                {
                    //Invalid
                    DisplayLicenseNotification("License is invalid." + Environment.NewLine + "Registration is required to restore full functionality." + Environment.NewLine + "Thank you.");
                }

            }
            catch (LicensingException lex)
            {
                // Only LicensingException is turned into a balloon. Any other exception leaves
                // this method and is swallowed by the call site in cmsNWRibbon_ProgressEnded.
                DisplayLicenseNotification("Licensng error occured." + Environment.NewLine + lex.Message + Environment.NewLine + "Please contact support@vendor.example");
            }

        }
        #endregion
        /// <summary>
        /// cmsChecK for Update  after all has loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmsChkUpd_Idle(object sender, EventArgs e)
        {
            // Runs on every idle tick. A file name containing untitled in any letter case counts
            // as unnamed, as does an empty name. With the review pane open, an unnamed file clears
            // the test list and the pane's data, so no earlier model's tests remain shown.
            if (Autodesk.Navisworks.Api.Application.Gui.GetDockPanePluginVisibility("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Review.JALNOLIX"))
            {
                if (CurrentFileName.ToLower().Contains("untitled") || string.IsNullOrEmpty(CurrentFileName))
                {
                    TestsToUpdate = null;
                    if (ReviewClash != null) ReviewClash.DataContext = null;
                }
            }
            // Same clearing for the configure pane, the shared configuration and the editor's
            // data.
            if (Autodesk.Navisworks.Api.Application.Gui.GetDockPanePluginVisibility("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Configure.JALNOLIX"))
            {
                if (CurrentFileName.ToLower().Contains("untitled") || string.IsNullOrEmpty(CurrentFileName))
                {
                    ClashConfiguration = null;
                    if (ReviewConfig != null) ReviewConfig.DataContext = null;
                }
            }
            try
            {
                // Copies a newly chosen configuration file into the model settings and saves them
                // only when the name differs, so idle ticks do not save repeatedly. Any exception
                // here is ignored, and the next tick tries again.
                if (!string.IsNullOrEmpty(ReviewConfig.FileName) && ReviewConfig.FileName != ModelClashSettings.ConfigurationFile)
                {
                    ModelClashSettings.ConfigurationFile = ReviewConfig.FileName;
                    ModelClashSettings.Save();
                }
            }
            catch { ;}

            //Updates
            #region Update
            //Check for update
            if (!CheckForUpdateComplete)
            {
                try
                {
                    // Only the update-available answer is attached here. Each notification handler
                    // detaches both answers after showing its balloon.
                    UpdateNotify.OnUpdateAvailable += UpdateNotify_OnUpdateAvailable;
                    UpdateNotify.CheckForUpdate(false, InitializeLicense.HostAssembly);
                    // Set whether or not the check succeeds, so the static flag limits the check
                    // to one start per session.
                    CheckForUpdateComplete = true;
                }
                catch
                {
                    //Ignore this, but do not check again on every idle tick.
                    CheckForUpdateComplete = true;
                }
            }
            #endregion



        }
        /// <summary>
        /// SoftwareUpToDate in here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void UpdateNotify_OnSoftwareUpToDate(object sender, AutoUpdateEventArgs e)
        {
            // Shows the up-to-date balloon, then detaches both handlers, so later raises of either
            // event show nothing unless they are attached again.
            DisplayUpdateNotification("Software Up to Date");
            UpdateNotify.OnUpdateAvailable -= UpdateNotify_OnUpdateAvailable;
            UpdateNotify.OnSoftwareUpToDate -= UpdateNotify_OnSoftwareUpToDate;
        }
        /// <summary>
        /// Update Available in here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal static void UpdateNotify_OnUpdateAvailable(object sender, AutoUpdateEventArgs e)
        {
            // Detaches both answers, so one check shows one notification.
            DisplayUpdateNotification("Update Available");
            UpdateNotify.OnUpdateAvailable -= UpdateNotify_OnUpdateAvailable;
            UpdateNotify.OnSoftwareUpToDate -= UpdateNotify_OnSoftwareUpToDate;
        }
        #region Events

        /// <summary>
        /// Progress Bar for Initial Load in Here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmsNWRibbon_ProgressBeginning(object sender, ProgressBeginningEventArgs e)
        {
            // ToLower makes the match case-insensitive, so any progress run whose title begins
            // with loading qualifies. The end handler attached here removes itself when it runs,
            // which gives one post-load pass per load.
            if (e.Title.ToLower().StartsWith("loading"))
            {
                Autodesk.Navisworks.Api.Application.ProgressEnded += new EventHandler<ProgressEndedEventArgs>(cmsNWRibbon_ProgressEnded);
                // License state is loaded while the model is still loading, ahead of the reminder
                // shown when the run ends.
                InitializeLicense.Load();

            }
        }
        /// <summary>
        /// After Progress Bar Ref
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmsNWRibbon_ProgressEnded(object sender, ProgressEndedEventArgs e)
        {
            try
            {
                //Unsubscribe to progress ended
                Autodesk.Navisworks.Api.Application.ProgressEnded -= new EventHandler<ProgressEndedEventArgs>(cmsNWRibbon_ProgressEnded);
                //Licensing

                try
                {
                    // The reminder ignores its event args, so null is passed. Any failure is
                    // swallowed so the settings load below still runs.
                    LicenseReminder_Idle(sender, null);
                }
                catch
                {

                }
                // An unnamed document or no document stops here, so settings and tests are loaded
                // only for saved models.
                if (Autodesk.Navisworks.Api.Application.ActiveDocument == null ||
                    CurrentFileName.ToLower().Contains("untitled") ||
                    string.IsNullOrEmpty(CurrentFileName))
                {
                    return;
                }
                {

                    ModelClashSettings.Load();
                    NWClashReportsConfig.ConfigureClashManagement();
                    CMSGlobal.ClashReports.ClashResultReviewObjects clashReviewObjects;
                    // The query's result is negated into bHasTestsToUpdate, which gates both the
                    // update loop and the startup review palette. The list it fills is stored in
                    // TestsToUpdate either way.
                    bool bHasTestsToUpdate = !NWClashReports.ClashTestsToUpdate(out clashReviewObjects);
                    TestsToUpdate = clashReviewObjects;
                    if (!CurrentFileName.ToLower().Contains("untitled") && !string.IsNullOrEmpty(CurrentFileName))
                    {
                        // With AutoApprove set, results are updated here automatically. Otherwise
                        // the review palette may be opened at startup instead.
                        if (Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.AutoApprove)
                        {
                            // Attached before BeginProgress so the run started below is seen. Its
                            // title lowercases to a string starting with updating clash, which
                            // makes the handler attach the end handlers.
                            Autodesk.Navisworks.Api.Application.ProgressBeginning += new EventHandler<ProgressBeginningEventArgs>(updatingClashes_ProgressBeginning);

                            if (bHasTestsToUpdate)
                            {
                                try
                                {
                                    // The progress object is kept in a static on NWClashReports
                                    // and gets the current test's name in the loop. A failure to
                                    // begin it is only logged.
                                    NWClashReports.UpdateClashReportProgress = Autodesk.Navisworks.Api.Application.BeginProgress("Updating Clash Results...");
                                }
                                catch (Exception ex)
                                {
                                    System.Console.WriteLine(ex.Message);
                                }
                                // A test is processed only while IsUpdateComplete is true.
                                // Otherwise i is decremented, so the same index is tried again on
                                // the next pass.
                                for (int i = 0; i < TestsToUpdate.Count; i++)
                                {
                                    if (NWClashReports.IsUpdateComplete)
                                    {
                                        CMSGlobal.ClashReports.ClashResultReviewObject crro = TestsToUpdate[i];
                                        //Update working file name
                                        try
                                        {
                                            // The fraction reported after each test is its index
                                            // over the count. With 4 tests, the values are 0,
                                            // 0.25, 0.5 and 0.75.
                                            NWClashReports.UpdateClashReportProgress.WorkingFileName = crro.ClashTestName;
                                            NWClashReports.UpdateClashResults(crro);

                                            // After each test, IsUpdateComplete becomes false
                                            // while that test's results are still busy, which
                                            // holds the loop at the next index until the flag
                                            // reads true.
                                            NWClashReports.IsUpdateComplete = !crro.ClashResults.IsBusy;
                                            //Update Progress
                                            NWClashReports.UpdateClashReportProgress.Update(i * 1.0 / TestsToUpdate.Count);
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failing test is logged and skipped; continue moves
                                            // on without the i-- retry.
                                            System.Console.WriteLine(ex.Message);
                                        }
                                        continue;
                                    }
                                    i--;

                                }//For each test
                                try
                                {
                                    // Ending the progress run is the event that
                                    // updateClash_ProgressEnded waits for to rebuild the review
                                    // data.
                                    NWClashReports.UpdateClashReportProgress.EndSubOperation();
                                    Autodesk.Navisworks.Api.Application.EndProgress();
                                }
                                catch (Exception ex)
                                {
                                    System.Console.WriteLine(ex.Message);
                                }
                                // Removed only on this path, after the run has begun and ended.
                                Autodesk.Navisworks.Api.Application.ProgressBeginning -= new EventHandler<ProgressBeginningEventArgs>(updatingClashes_ProgressBeginning);
                            }//Has tests to update

                        }
                        else if (!Autodesk.Navisworks.Api.Application.Gui.GetDockPanePluginVisibility("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Review.JALNOLIX") && Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties.Settings.Default.ReviewCommentsAtStartup && bHasTestsToUpdate)
                        {
                            // Opens the review palette at startup only when it is closed, the
                            // startup setting asks for it and tests need updating.
                            cmsClashMgtCommandHandler._ShowReviewPalette();

                        }


                        if (Autodesk.Navisworks.Api.Application.Gui.GetDockPanePluginVisibility("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Configure.JALNOLIX"))
                        {
                            // The editor is built once, and its file-name event is wired only at
                            // that moment, so it is never subscribed twice.
                            if (ReviewConfig == null)
                            {
                                ReviewConfig = new CMSGlobal.Controls.ConfigurationEditor();
                                ReviewConfig.OnConfigurationFileNameChanged += ReviewConfig_OnConfigurationFileNameChanged;
                            }
                            // The old view model is dropped before the new one is built. A null
                            // ClashConfiguration yields a default configuration view model.
                            ReviewConfig.DataContext = null;
                            if (ClashConfiguration != null)
                            {
                                ReviewConfig.DataContext = new CMSGlobal.Controls.ViewModels.ConfigurationDefaultViewModel(ClashConfiguration);
                            }
                            else
                            {
                                ReviewConfig.DataContext = new CMSGlobal.Controls.ViewModels.ConfigurationDefaultViewModel();
                            }

                        }


                        if (Autodesk.Navisworks.Api.Application.Gui.GetDockPanePluginVisibility("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Review.JALNOLIX"))
                        {
                            // Built again here when the constructor's attempt left it null.
                            if (ReviewClash == null)
                            {
                                ReviewClash = new ReviewClashUpdates();
                            }

                            // Removed first, so each model load leaves one subscription of each.
                            ReviewClash.OnReviewPaneVisibilityChanged -= new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnReviewPaneVisibilityChanged);
                            ReviewClash.OnReviewPaneVisibilityOff -= new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnReviewPaneVisibilityOff);
                            ReviewClash.OnReviewPaneVisibilityOn -= new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnReviewPaneVisibilityOn);
                            ReviewClash.OnUpdateModelRequested -= new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnUpdateModelRequested);
                            ReviewClash.OnReviewPaneVisibilityChanged += new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnReviewPaneVisibilityChanged);
                            ReviewClash.OnReviewPaneVisibilityOff += new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnReviewPaneVisibilityOff);
                            ReviewClash.OnReviewPaneVisibilityOn += new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnReviewPaneVisibilityOn);
                            ReviewClash.OnUpdateModelRequested += new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnUpdateModelRequested);
                            // Cleared first, so the free edition, or a view model build that
                            // throws, leaves the pane empty rather than showing the previous
                            // model's tests. That exception is ignored.
                            ReviewClash.DataContext = null;
                            try
                            {
                                if (!cmsNWRibbon.IsFreeEdition)
                                    ReviewClash.DataContext = new CMSGlobal.Controls.ViewModels.ClashResultsUpdatedViewModel(TestsToUpdate);
                            }
                            catch (Exception)
                            {
                            }
                        }

                    }//End Review clash
                }
            }
            catch (Exception ex)
            {
                // Any failure in the post-load pass is logged, and the rest of the pass is
                // skipped.
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Attached when the editor is created but does nothing. The idle handler picks up the new
        /// name from FileName instead.
        /// </summary>
        private void ReviewConfig_OnConfigurationFileNameChanged(object sender, CMSGlobal.Events.ClashConfigEventArgs e)
        {
        }

        internal static void ReviewClash_OnReviewPaneVisibilityOn(object sender, CMSGlobal.Events.ReportViewerEventArgs e)
        {
            // Subscribed when the pane is shown and removed when it is hidden, so model update
            // requests are handled only while the pane is visible. Removed first, so it is never subscribed twice.
            ReviewClash.OnUpdateModelRequested -= new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnUpdateModelRequested);
            ReviewClash.OnUpdateModelRequested += new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnUpdateModelRequested);

        }

        /// <summary>
        /// Forwards one test name and result from the review pane to the model update.
        /// </summary>
        private static void ReviewClash_OnUpdateModelRequested(object sender, CMSGlobal.Events.ReportViewerEventArgs e)
        {
            NWClashReports.UpdateClashResults(e.ClashTestName, e.ClashResult);
        }

        private void ReviewClash_OnReviewPaneVisibilityOff(object sender, CMSGlobal.Events.ReportViewerEventArgs e)
        {
            ReviewClash.OnUpdateModelRequested -= new CMSGlobal.Events.ReportViewerEventhandler(ReviewClash_OnUpdateModelRequested);
        }

        private void ReviewClash_OnReviewPaneVisibilityChanged(object sender, CMSGlobal.Events.ReportViewerEventArgs e)
        {

        }

        private void updatingClashes_ProgressBeginning(object sender, ProgressBeginningEventArgs e)
        {
            // Matches the title of the run begun in the post-load loop. Each matching run attaches
            // four handlers, and all of them are removed in updateClash_ProgressEnded.
            if (e.Title.ToLower().StartsWith("updating clash"))
            {
                Autodesk.Navisworks.Api.Application.ProgressEnded += new EventHandler<ProgressEndedEventArgs>(updateClash_ProgressEnded);
                Autodesk.Navisworks.Api.Application.ProgressUpdating += new EventHandler<ProgressUpdatingEventArgs>(updateClash_ProgressUpdating);
                Autodesk.Navisworks.Api.Application.ProgressSubOperationBegan += new EventHandler<ProgressSubOperationBeganEventArgs>(updateClashResult_ProgressSubOperationBegan);
                Autodesk.Navisworks.Api.Application.ProgressSubOperationEnded += new EventHandler<ProgressSubOperationEndedEventArgs>(updateClashResult_ProgressSubOperationEnded);
            }
        }

        private void updateClashResult_ProgressSubOperationEnded(object sender, ProgressSubOperationEndedEventArgs e)
        {

        }

        private void updateClashResult_ProgressSubOperationBegan(object sender, ProgressSubOperationBeganEventArgs e)
        {

        }

        private void updateClash_ProgressUpdating(object sender, ProgressUpdatingEventArgs e)
        {

        }

        private void updateClash_ProgressEnded(object sender, ProgressEndedEventArgs e)
        {
            // Nothing is refreshed, and the four handlers stay attached, unless IsUpdateComplete
            // is true when the run ends.
            if (NWClashReports.IsUpdateComplete)
            {
                CMSGlobal.ClashReports.ClashResultReviewObjects clashReviewObjects;
                // The return value is ignored here; only the list it fills is used.
                NWClashReports.ClashTestsToUpdate(out clashReviewObjects);


                TestsToUpdate = clashReviewObjects;
                // Cleared before rebinding, so the free edition sees an empty pane.
                ReviewClash.DataContext = null;
                if (!IsFreeEdition)
                    ReviewClash.DataContext = new CMSGlobal.Controls.ViewModels.ClashResultsUpdatedViewModel(TestsToUpdate);
                // Detaching all four here means the next matching run attaches each of them again
                // exactly once.
                Autodesk.Navisworks.Api.Application.ProgressEnded -= new EventHandler<ProgressEndedEventArgs>(updateClash_ProgressEnded);
                Autodesk.Navisworks.Api.Application.ProgressUpdating -= new EventHandler<ProgressUpdatingEventArgs>(updateClash_ProgressUpdating);
                Autodesk.Navisworks.Api.Application.ProgressSubOperationBegan -= new EventHandler<ProgressSubOperationBeganEventArgs>(updateClashResult_ProgressSubOperationBegan);
                Autodesk.Navisworks.Api.Application.ProgressSubOperationEnded -= new EventHandler<ProgressSubOperationEndedEventArgs>(updateClashResult_ProgressSubOperationEnded);

            }
        }

        private void cmsNWRibbon_MainDocumentChanged(object sender, EventArgs e)
        {
            
            // Returns early while the host GUI does not exist.
            if (Autodesk.Navisworks.Api.Application.Gui == null) return;
            // With the review pane open, an unnamed file clears the test list before the pane is
            // activated.
            if (Autodesk.Navisworks.Api.Application.Gui.GetDockPanePluginVisibility("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Review.JALNOLIX"))
            {
                if (CurrentFileName.ToLower().Contains("untitled") || string.IsNullOrEmpty(CurrentFileName))
                {
                    TestsToUpdate = null;
                }
                cmsClashMgtCommandHandler.dppReview.ActivatePane();
            }

            // This check is negated: the configure pane is activated when it is not visible, and
            // the configuration is cleared first for an unnamed file.
            if (!Autodesk.Navisworks.Api.Application.Gui.GetDockPanePluginVisibility("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Configure.JALNOLIX"))
            {
                if (CurrentFileName.ToLower().Contains("untitled") || string.IsNullOrEmpty(CurrentFileName))
                {
                    ClashConfiguration = null;
                }
                cmsClashMgtCommandHandler.dppConfigure.ActivatePane();
            }
        }


        private void cmsNWRibbon_DocumentAdded(object sender, DocumentEventArgs e)
        {

        }
        /// <summary>
        /// cmsNWRibbon_ActiveDocumentChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmsNWRibbon_ActiveDocumentChanged(object sender, EventArgs e)
        {
            if (Autodesk.Navisworks.Api.Application.Gui == null)
                return;
            try
            {
                // Removing before adding keeps one FileSaved subscription per document. The
                // finally block attaches it even when the removal throws.
                Autodesk.Navisworks.Api.Application.ActiveDocument.FileSaved -= new EventHandler<FileSaveEventArgs>(ActiveDocument_FileSaved);
            }
            catch
            {

            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.FileSaved += new EventHandler<FileSaveEventArgs>(ActiveDocument_FileSaved);
            }
            
            // With the review pane open, the list is reset and rebuilt only for a named file, then
            // pushed to the pane with Refresh, so an unnamed file passes null.
            if (Autodesk.Navisworks.Api.Application.Gui.GetDockPanePluginVisibility("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Review.JALNOLIX"))
            {
                TestsToUpdate = null;

                if (!CurrentFileName.ToLower().Contains("untitled") && !string.IsNullOrEmpty(CurrentFileName))
                {
                    {

                        ModelClashSettings.Load();
                        NWClashReportsConfig.ConfigureClashManagement();
                        CMSGlobal.ClashReports.ClashResultReviewObjects clashReviewObjects;
                        NWClashReports.ClashTestsToUpdate(out clashReviewObjects);
                        TestsToUpdate = clashReviewObjects;

                    }



                }
                ReviewClash.Refresh(TestsToUpdate);
            }


            // Clears the configuration for an unnamed file only while the configure pane is
            // hidden.
            if (!Autodesk.Navisworks.Api.Application.Gui.GetDockPanePluginVisibility("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Configure.JALNOLIX"))
            {
                if (CurrentFileName.ToLower().Contains("untitled") || string.IsNullOrEmpty(CurrentFileName))
                {
                    ClashConfiguration = null;
                }


            }
        }

        private void ActiveDocument_FileSaved(object sender, FileSaveEventArgs e)
        {

        }

        private void cmsNWRibbon_Idle(object sender, EventArgs e)
        {
            try
            {
                // Each tab build is repeated on later ticks until it reports success; a tab
                // already built is not built again.
                if (!HasAddinRibbon)
                    HasAddinRibbon = jalnolixClashAddinRibbon.BuildCmsAddinsTab();
                if (!HasToolsTab)
                    HasToolsTab = jalnolixClashRibbon.BuildCmsToolsTab();
                // Removed only when no exception was thrown. IsSelfEnabled may add the handler
                // back, which is why the flags above guard the builds.
                Autodesk.Navisworks.Api.Application.Idle -= new EventHandler<EventArgs>(cmsNWRibbon_Idle);

            }
            catch (Exception ex)
            {
                // On failure, the handler stays attached and retries on the next idle tick. The
                // log path is TEMP with the name appended directly: a TEMP of C:\T gives
                // C:\T_cmsNWRibbon_Idle. Each failure overwrites the previous message.
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(System.Environment.GetEnvironmentVariable("TEMP") + "_cmsNWRibbon_Idle"))
                {
                    writer.WriteLine(ex.Message);
                }
            }

        }
        private void cmsNWRibbon_GUICreated(object sender, EventArgs e)
        {

        }
        protected override void OnLoaded()
        {
            try
            {

                // Exceptions from the base load are swallowed, so plugin loading goes on.
                base.OnLoaded();

            }
            catch
            {

            }

        }

        Random _rndLicNot = new Random();

        /// <summary>
        /// cmsNWRibbon
        /// </summary>
        public cmsNWRibbon()
        {
            // Each object is built in its own try, so one failure is reported in a message box and
            // the rest are still created. The fields are static, so every new instance replaces
            // them for all handlers.
            try
            {
                ModelClashSettings = new Configuration.ClashSettings();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                System.Console.WriteLine(ex.Message);
            }
            try
            {

                ClashConfiguration = new CMSGlobal.Configuration.ConfigurationSettings();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                System.Console.WriteLine(ex.Message);
            }
            try
            {
                ReviewClash = new ReviewClashUpdates();

            }
            catch (Exception ex)
            {
                cmsClashMgtCommandHandler.prReview = null;
                MessageBox.Show(ex.Message);
                System.Console.WriteLine(ex.Message);
            }
            try
            {
                // Both palette plugins are looked up by id and stored on the command handler for
                // later use.
                cmsClashMgtCommandHandler.prConfigure = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Configure.JALNOLIX");
                cmsClashMgtCommandHandler.prReview = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Palettes.Review.JALNOLIX");

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                System.Console.WriteLine(ex.Message);
            }

        }
        void ComponentManager_UIElementActivated(object sender, UIElementActivatedEventArgs e)
        {

        }
        void Tab_Activated(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Executes Command
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parameters"></param>
        /// <returns>0 if successful</returns>
        public override int ExecuteCommand(string name, params string[] parameters)
        {
            // Returns 0 for every name; no command is dispatched here.
            return 0;
        }

        /// <summary>
        /// Show Command Help
        /// </summary>
        /// <param name="name">Button Name</param>
        /// <returns>true if successful</returns>
        public override bool TryShowCommandHelp(string name)
        {
            // Same help routing as HelpEvents: a stored topic takes precedence over the button
            // name.
            if (!string.IsNullOrEmpty(jalnolixClashRibbon.ButtonHelpTopic))
            {
                CMSGlobal.Help.HelpProvider.ShowHelpTopic(jalnolixClashRibbon.ButtonHelpTopic);
                return true;
            }
            return base.TryShowCommandHelp(name);
        }
        #endregion
        #region Static Methods
        #endregion
        #region Dynamic Methods
        public static void DisplayLicenseNotification(string sMessage)
        {
            // Builds an Information Center result item and shows it as a balloon. IsNew and
            // IsFavorite are set on every notice.
            ResultItem licValid = new ResultItem();


            licValid.Category = "cms Clash Management Suite License Notification";
            licValid.Title = sMessage;  // Fill the info text box at the bottom of the Information Center
            licValid.Uri = new System.Uri(@"http://www.vendor.example/frames/cmsClashManagement.html");       // Sets the URI of the notification
            licValid.IsFavorite = true;
            licValid.IsNew = true;
            ComponentManager.InfoCenterPaletteManager.ShowBalloon(licValid);
        }

        public static void DisplayUpdateNotification(string sMessage)
        {
            // Same balloon layout as the license notice, with its own category and link.
            ResultItem licValid = new ResultItem();


            licValid.Category = "cms Clash Management Suite Update Notification";
            licValid.Title = sMessage;  // Fill the info text box at the bottom of the Information Center
            licValid.Uri = new System.Uri(@"http://www.vendor.example/ReleaseNotes/cmsGLTLClashV10.html");       // Sets the URI of the notification
            licValid.IsFavorite = true;
            licValid.IsNew = true;
            ComponentManager.InfoCenterPaletteManager.ShowBalloon(licValid);
        }

        #endregion

    }



}
