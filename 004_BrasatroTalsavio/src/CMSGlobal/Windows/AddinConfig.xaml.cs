namespace Brasatro.Talsavio.CMSGlobal.Windows
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Brasatro.Talsavio.CMSGlobal.Help;
    using Brasatro.Talsavio.CMSGlobal.Interface.Plugins;

    /// <summary>
    /// Interaction logic for AddinConfig.xaml
    /// </summary>
    public partial class AddinConfig : Window, INotifyPropertyChanged
    {
        
        /// <summary>
        /// The view model built in each constructor gets the list instance assigned at that time.
        /// Later assignments to this property are not passed on to it.
        /// </summary>
        public ClashPluginObjects InstalledPlugins { get; set; }

        internal bool EnableApply { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AddinConfig()
        {
            // This constructor does not set a data context for the plugin view, and
            // InstalledPlugins stays null.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bShowConfigTemplate"></param>
        public AddinConfig( bool bShowConfigTemplate = true)
        {
            InitializeComponent();

            if (!bShowConfigTemplate)
            {
                // Select the Plugins tab before collapsing the template tab so that the hidden tab
                // is not left as the selected one.
                clashConfigTabs.SelectedIndex = 1;
                ((TabItem)clashConfigTabs.Items[0]).Visibility = Visibility.Collapsed;
            }

            // No plugin folder is given, so the plugin view gets an empty list.
            InstalledPlugins = new ClashPluginObjects();

            // set the data context
            clashPluginConfigView.DataContext = new Controls.ViewModels.ClashPluginViewModel(
                                               InstalledPlugins);

        }

        /// <summary>
        /// Constructor 2
        /// </summary>
        /// <param name="sPluginFolder"></param>
        /// <param name="_InstalledPlugins"></param>
        /// <param name="bShowConfigTemplate"></param>
        public AddinConfig(string sPluginFolder, ClashPluginObjects _InstalledPlugins, 
                           bool bShowConfigTemplate = true)
        {
            InitializeComponent();

            if (!bShowConfigTemplate)
            {
                clashConfigTabs.SelectedIndex = 1;
                ((TabItem)clashConfigTabs.Items[0]).Visibility = Visibility.Collapsed;
            }

            InstalledPlugins = _InstalledPlugins;

            // A null list from the caller means none is installed yet; one is created for
            // sPluginFolder, filled from any saved file, and saved.
            if (InstalledPlugins == null)
            {
                InstalledPlugins = new ClashPluginObjects
                {
                    PluginFolder = sPluginFolder
                };
                InstalledPlugins.Load(false);
                InstalledPlugins.Save(false);
            }

            // make sure that the latest saved file has been loaded
            InstalledPlugins.Load(false);

            // set the data context
            clashPluginConfigView.DataContext = new Controls.ViewModels.ClashPluginViewModel(
                                               InstalledPlugins);
        }

        /// <summary>
        /// Constructor 3
        /// </summary>
        /// <param name="sPluginFolder"></param>
        /// <param name="bShowConfigTemplate"></param>
        public AddinConfig(string sPluginFolder, bool bShowConfigTemplate = true)
        {
            InitializeComponent();

            if (!bShowConfigTemplate)
            {
                clashConfigTabs.SelectedIndex = 1;
                ((TabItem)clashConfigTabs.Items[0]).Visibility = Visibility.Collapsed;
            }

            // InstalledPlugins has not been assigned yet in this constructor, so this branch
            // always runs: a new list is created for the given folder, filled from any saved
            // file, and saved on every construction.
            if (InstalledPlugins == null)
            {
                InstalledPlugins = new ClashPluginObjects
                {
                    PluginFolder = sPluginFolder
                };
                InstalledPlugins.Load(false);
                InstalledPlugins.Save(false);
            }

            // make sure that the latest saved file has been loaded
            InstalledPlugins.Load(false);

            // set the data context
            clashPluginConfigView.DataContext = new Controls.ViewModels.ClashPluginViewModel(
                                               InstalledPlugins);
        }


        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Notifies listeners that a property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region CommandBindings

        /// <summary>
        /// Check if a command can execute
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmdHelp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void cmdHelp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The sender is cast to a Windows Forms Control. If that cast or the help URL call
                // throws, the catch falls back to the local help file with no owner window.
                System.Windows.Forms.Help.ShowHelp(
                    (System.Windows.Forms.Control)sender
                    , HelpProvider.HelpFileURL
                    , System.Windows.Forms.HelpNavigator.TableOfContents);
            }
            catch
            {
                // A failure here is not caught and propagates to the command caller.
                System.Windows.Forms.Help.ShowHelp(null, HelpProvider.HelpFilePath);
            }

        }
        #endregion CommandBindings


        #region Event Handlers and Delegates

        private void tcClashConfig_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged is a routed event and also bubbles up from selectors inside the
                // tab content. Checking the source keeps those from changing the Apply state.
                if (e.Source is TabControl)
                {
                    // the Apply Button is only enabled beyond the first two tabs
                    applyButton.IsEnabled = clashConfigTabs.SelectedIndex > 1;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Apply Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btApply_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (applyButton.IsEnabled)
            {
                // Enter activates Apply while it is enabled. Otherwise, it activates Close.
                applyButton.IsDefault = true;
            }
            else
            {
                closeButton.IsDefault = true;
            }
        }

        /// <summary>
        /// Close Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // just close the window. No data has been changed
            this.Close();
        }

        /// <summary>
        /// Apply Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion Event Handlers and Delegates
    }
}
