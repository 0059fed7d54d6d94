/*
 * Handles two ribbon button IDs that show the review and configuration dock panes in Navisworks.
 * For each button, CanExecute sets the help link, copies its pane's visibility into the toggle's
 * checked state, and enables the button only when the current file name is set and not untitled.
 * Execute reads the button ID and calls the matching Show method. That method reloads the license
 * and may show a message and return; otherwise it loads the dock pane plugin if needed and flips
 * the pane's visibility. The static fields share the plugin records and the cached panes across
 * every call.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Autodesk.Windows;
using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.DockPanes;
using Brasatro.Talsavio.CMSGlobal.Help;
using HelpProvider = Brasatro.Talsavio.CMSGlobal.Help.HelpProvider;

namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Commands
{
    internal class cmsClashMgtCommandHandler : ICommand
    {
        #region Class Members
        /// <summary>
        /// Plugin records for the two panes; they are read but not assigned here, so they must be
        /// set before the buttons are used.
        /// </summary>
        public static PluginRecord prReview;
        public static PluginRecord prConfigure;
        /// <summary>
        /// Panes taken from the records' LoadedPlugin the first time it is non-null, then reused
        /// for every later visibility check and toggle.
        /// </summary>
        public static DockPanePlugin dppReview;
        public static DockPanePlugin dppConfigure;
        #endregion

        #region ICommand Members
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Expects a RibbonToggleButton; any other parameter makes this cast throw.
            RibbonToggleButton btn = (RibbonToggleButton)parameter;
            // Uses the online URL when online help is available and the local help file otherwise;
            // the topic names below switch in the same way.
            btn.HelpSource = new Uri(HelpProvider.OnlineHelpAvailable ? HelpProvider.HelpFileURL : HelpProvider.HelpFilePath);

            switch (btn.Id)
            {
                case "ID_CMSA_TLCL_REVIEW":
                    // The free edition disables the review button before its checked state or help
                    // topic is set.
                    if (cmsNWRibbon.IsFreeEdition)
                        return false;

                    try 
                    {
                        if (dppReview == null)
                        {
                            // Finds the pane lazily; an unset record or an unloaded plugin ends in
                            // the catch or the null check and leaves the toggle unchecked.
                            dppReview = prReview.LoadedPlugin as DockPanePlugin;
                        }
                        btn.IsChecked = dppReview != null ? dppReview.Visible : false;
                    } 
                    catch 
                    {
                        btn.IsChecked = false;
                    }
                    btn.HelpTopic = HelpProvider.OnlineHelpAvailable ? "review_changes.htm" : "Review_Changes";
                    break;
                case "ID_CMSA_TLCL_CONFIG":
                    try 
                    {
                        if (dppConfigure == null)
                        {
                            dppConfigure = prConfigure.LoadedPlugin as DockPanePlugin;
                        }
                        btn.IsChecked = dppConfigure != null ? dppConfigure.Visible : false;
                    } 
                    catch 
                    {
                        btn.IsChecked = false;
                    }
                    btn.HelpTopic = HelpProvider.OnlineHelpAvailable ? "mergedProjects/cmsSOLROLIAClashConfig/navisworks_configuration.htm" : "NAVISWORKS_CONFIGURATION";
                    break;
                default:
                    break;
            }
            
            // Enables a button only for a named model: an empty name returns false, and so does a
            // name that contains Untitled in any letter case.
            return (!String.IsNullOrEmpty(cmsNWRibbon.CurrentFileName)) && (!cmsNWRibbon.CurrentFileName.ToLower().Contains("untitled"));
        }

        public void Execute(object parameter)
        {
            try
            { 
                string strButtonID = string.Empty;
                // Tries a toggle-button cast first and falls back to a plain RibbonButton, so
                // either control type can run this command; any other type throws into the outer
                // catch, which ignores it.
                try
                {
                    RibbonToggleButton btn = (RibbonToggleButton)parameter;
                    strButtonID = btn.Id;
                }
                catch
                {
                    RibbonButton btn1 = (RibbonButton)parameter;
                    strButtonID = btn1.Id;
                }
                // Unknown IDs reach the default case and do nothing.
                switch (strButtonID)
                {
                    case "ID_CMSA_TLCL_REVIEW":
                        _ShowReviewPalette();
                        break;
                    case "ID_CMSA_TLCL_CONFIG":
                        ShowConfigPalette();
                        break;
                    default:
                        break;
                }
            }
            catch
            { 
            }
        }
        #endregion
        
        public static void LoadConfiguration()
        {
            // Opens the dialog at the path kept in application settings and saves a new choice
            // only on OK, so cancelling leaves the setting unchanged.
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.FileName = Settings.Default.ConfigurationFile;
            openFileDialog1.Title = "Select Configuration File";
            openFileDialog1.Filter = @"Clash Configuration Files (*.cvc)|*.cvc|All Files (*.*)|*.*";
            openFileDialog1.FilterIndex = 0;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                Settings.Default.ConfigurationFile = openFileDialog1.FileName;
                Settings.Default.Save();
            }
        }

        public static void ShowConfigPalette()
        {
            // Reloads the license on every call so the checks below see its current state.
            InitializeLicense.Load();
            if (InitializeLicense.IsLicenseValid && InitializeLicense.IsEvaluationLicense)
            {
                // A Yes answer opens the website through the shell and ends the method without
                // touching the pane.
                if (InitializeLicense.EvaluationExpired)
                {
                    try
                    {
                        if (System.Windows.MessageBox.Show("Evaluation has expired." + Environment.NewLine + "Please Register to restore functionality." + Environment.NewLine + "Clash Management Suite is Disabled." + Environment.NewLine +
                           "Visit Website?", "Clash Management Suite", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Process proc = new Process();
                            proc.StartInfo.UseShellExecute = true;
                            proc.StartInfo.FileName = "http://www.vendor.example/frames/clashmanagement.html";
                            proc.Start();
                            return;
                        }
                    }
                    catch { }
                }
            }
            else if (InitializeLicense.IsLicenseValid && InitializeLicense.IsFloatingLicense)
            {
                // The test is strictly greater: with a maximum of 5 activations, a count of 6
                // shows the prompt and a count of 5 does not.
                if (InitializeLicense.CurrentActivationCount > InitializeLicense.MaxActivations)
                {
                    try
                    {
                        if (System.Windows.MessageBox.Show("All licenses are in Use" + Environment.NewLine + "Please contact your Software License Administrator." +
                                        Environment.NewLine + "Clash Management Suite functionality will be restored when a license becomes available." + Environment.NewLine +
                                        "Visit Website?", "Clash Management Suite", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Process proc = new Process();
                            proc.StartInfo.UseShellExecute = true;
                            proc.StartInfo.FileName = "http://www.vendor.example/frames/clashmanagement.html";
                            proc.Start();
                            return;
                        }
                    }
                    catch { }
                }

            }
            else if (!InitializeLicense.IsLicenseValid)
            {
                // An invalid license reports its status and returns before any pane work.
                System.Windows.MessageBox.Show("Licensing error " + InitializeLicense.Status + Environment.NewLine + "Please contact register@vendor.example" + Environment.NewLine +
                                    "Clash Management Suite functionality will be restored when a license becomes available.", "Clash Management Suite", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Creates the editor only once and reuses it on later calls; only its DataContext is
            // replaced each time.
            if (cmsNWRibbon.ReviewConfig == null)
            {
                cmsNWRibbon.ReviewConfig = new ConfigurationEditor();
            }

            // Runs before ClashConfiguration is tested, so the choice of view model reflects
            // whatever state this call leaves; with no configuration, a default view model is
            // used.
            NWClashReportsConfig.ConfigureClashManagement();
            if (cmsNWRibbon.ClashConfiguration != null)
            {
                cmsNWRibbon.ReviewConfig.DataContext = new ConfigurationDefaultViewModel(cmsNWRibbon.ClashConfiguration);
            }
            else
            {
                cmsNWRibbon.ReviewConfig.DataContext = new ConfigurationDefaultViewModel();
            }

            // Loads the plugin only for an enabled dock pane record that has not loaded yet; in
            // every other case the existing LoadedPlugin is kept.
            if (prConfigure != null && prConfigure is DockPanePluginRecord && prConfigure.IsEnabled)
            {
                if (prConfigure.LoadedPlugin == null)
                {
                    prConfigure.LoadPlugin();
                }
            }

            if (dppConfigure == null)
            {
                dppConfigure = prConfigure.LoadedPlugin as DockPanePlugin;
            }

            // Toggles, so each click alternately shows and hides the pane.
            dppConfigure.Visible = !dppConfigure.Visible;
        }
        public static void _ShowReviewPalette()
        {
            InitializeLicense.Load();
            // Here an expired evaluation returns whatever the user answers, and a floating license
            // over its count shows an OK-only message, unlike the configuration path.
            if (InitializeLicense.IsLicenseValid && InitializeLicense.IsEvaluationLicense)
            {
                try
                {
                    if (InitializeLicense.EvaluationExpired)
                    {
                        if (System.Windows.MessageBox.Show("Evaluation has expired." + Environment.NewLine + "Please Register to restore functionality." + Environment.NewLine + "Clash Management Suite is Disabled." + Environment.NewLine +
                           "Visit Website?", "Clash Management Suite", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Process.Start("http://www.vendor.example/frames/clashmanagement.html");
                        }

                        return;
                    }
                }
                catch { }
            }
            else if (InitializeLicense.IsLicenseValid && InitializeLicense.IsFloatingLicense)
            {
                try
                {
                    if (InitializeLicense.CurrentActivationCount > InitializeLicense.MaxActivations)
                    {
                        System.Windows.MessageBox.Show("All licenses are in Use" + Environment.NewLine + "Please contact your Software License Administrator." +
                                        Environment.NewLine + "Clash Management Suite functionality will be restored when a license becomes available.", "Clash Management Suite", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
                catch { }
            }
            else if (!InitializeLicense.IsLicenseValid)
            {
                // An invalid license offers the website and returns whatever the answer.
                if (System.Windows.MessageBox.Show("Licensing error " + InitializeLicense.Status + Environment.NewLine + "Please contact register@vendor.example" + Environment.NewLine +
                                    "Clash Management Suite functionality will be restored when a license becomes available." + Environment.NewLine +
                                    "Visit Website?", "Clash Management Suite", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Process.Start("http://www.vendor.example/frames/clashmanagement.html");
                }

                return;
            }

            ClashResultReviewObjects Crro;
            // Collects the tests to update on every call, before the feature check, so
            // cmsNWRibbon.TestsToUpdate is refreshed even when the click hides the pane.
            NWClashReports.ClashTestsToUpdate(out Crro);
            cmsNWRibbon.TestsToUpdate = Crro;

            try
            {
                // Without the review feature the pane can only be hidden; with it, the button toggles it.
                if (!InitializeLicense.CheckIfFeatureIsValid(Licensing.Licensevalidation.ApplicationFeatures.FEATURE_REVIEW_CHANGES, false))
                {
                    if (prReview != null && prReview is DockPanePluginRecord && prReview.IsEnabled)
                    {
                        // The plugin is never loaded in this branch, so a pane that was never
                        // loaded stays unloaded and nothing changes.
                        if (prReview.LoadedPlugin != null)
                        {
                            if (dppReview == null)
                            {
                                dppReview = prReview.LoadedPlugin as DockPanePlugin;                                
                            }
                            dppReview.Visible = false;
                        }
                    }
                }
                else
                {
                    if (prReview != null && prReview is DockPanePluginRecord && prReview.IsEnabled)
                    {
                        // With the feature, the plugin is loaded on first use and the pane is then
                        // cached and flipped, as the configuration path does.
                        if (prReview.LoadedPlugin == null)
                        {
                            prReview.LoadPlugin();
                        }
                    }

                    if (dppReview == null)
                    {
                        dppReview = prReview.LoadedPlugin as DockPanePlugin;
                    }

                    dppReview.Visible = !dppReview.Visible;
                }
            }
            catch (Exception exc)
            {
                // Errors from loading or toggling are written to the console, and the click has no
                // further effect.
                Console.WriteLine(exc.Message);
            }

        }

    }
}
