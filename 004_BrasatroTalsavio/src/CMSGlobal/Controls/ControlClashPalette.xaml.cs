/*
 * Builds the clash palette's interface in code rather than markup, and shows or hides the progress
 * item in its status bar. InitializeComponent runs only once, guarded by isComponentLoaded. It
 * creates a toolbar, a status bar of filter radio buttons, a clash list, viewport size fields and
 * a property grid. Each filter button is tagged with a FilterStatus and paired with a count bound
 * to SelectedClashTest. Every binding is resolved against the DataContext, and most controls are
 * wired to handlers of this class.
 */
namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;

    using AppSupport;

    using Brasatro.Talsavio.CMSGlobal.ClashReports;
    using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;
    /// <summary>
    /// Interaction logic for ControlClashViewer.xaml
    /// </summary>
    public partial class ClashPaletteGui : System.Windows.Controls.UserControl, INotifyPropertyChanged, IPaletteSet
    {
        #region "Layout"
        /// <summary>
        /// Builds the palette layout and connects its events.
        /// </summary>
        public void InitializeComponent()
        {
            if (isComponentLoaded)
            {
                return;
            }
            isComponentLoaded = true;

            OwnerPalette = this;
            OwnerPalette.Loaded += ctlClashViewer_Loaded;
            OwnerPalette.Unloaded += ctlClashViewer_Unloaded;
            OwnerPalette.IsVisibleChanged += ctlClashViewer_IsVisibleChanged;
            OwnerPalette.DataContextChanged += ClashPaletteGui_DataContextChanged;

            HelpCommandBinding = new CommandBinding(ApplicationCommands.Help);
            HelpCommandBinding.Executed += cmdHelp_Executed;
            HelpCommandBinding.CanExecute += cmdHelp_CanExecute;
            CommandBindings.Add(HelpCommandBinding);

            DockPanel rootPanel = new DockPanel();

            // Tool bar
            StackPanel toolPanel = new StackPanel { Orientation = Orientation.Horizontal };
            DockPanel.SetDock(toolPanel, Dock.Top);

            ClashTestComboBox = new ComboBox { DisplayMemberPath = "ClashTestName", SelectedValuePath = "ClashTestName" };
            ClashTestComboBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DisciplineClashTests"));
            ClashTestComboBox.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedClashTest") { Mode = BindingMode.TwoWay });
            ClashTestComboBox.SelectionChanged += cbClashTest_SelectionChanged;
            toolPanel.Children.Add(ClashTestComboBox);

            Button reloadButton = new Button();
            reloadButton.Click += btReloadButton_Click;
            toolPanel.Children.Add(reloadButton);

            PinToggleButton = new ToggleButton();
            toolPanel.Children.Add(PinToggleButton);

            FilterToggleButton = new ToggleButton();
            toolPanel.Children.Add(FilterToggleButton);

            GroupToggleButton = new ToggleButton();
            toolPanel.Children.Add(GroupToggleButton);

            LoadConfigurationButton = new Button();
            LoadConfigurationButton.Click += btLoadConfiguration_Click;
            toolPanel.Children.Add(LoadConfigurationButton);

            Button purgeButton = new Button();
            purgeButton.Click += btPurgeClashes_Click;
            toolPanel.Children.Add(purgeButton);

            Button resetViewButton = new Button();
            resetViewButton.Click += btResetView_Click;
            toolPanel.Children.Add(resetViewButton);

            rootPanel.Children.Add(toolPanel);

            // Status bar
            MainStatusBar = new StatusBar();
            DockPanel.SetDock(MainStatusBar, Dock.Bottom);

            StatusItem = new StatusBarItem();
            StatusItem.IsVisibleChanged += sbiSummary_IsVisibleChanged;

            StackPanel filterPanel = new StackPanel { Orientation = Orientation.Horizontal };

            FilterLabel = new TextBlock();
            filterPanel.Children.Add(FilterLabel);

            AllClashesRadio = new RadioButton { Tag = FilterStatus.None };
            AllClashesRadio.Checked += rbFilterClashes_Checked;
            filterPanel.Children.Add(AllClashesRadio);
            AllClashesCountText = new TextBlock();
            AllClashesCountText.SetBinding(TextBlock.TextProperty, new Binding("SelectedClashTest.ClashCount"));
            filterPanel.Children.Add(AllClashesCountText);

            ActiveRadio = new RadioButton { Tag = FilterStatus.Active };
            ActiveRadio.Checked += rbFilterClashes_Checked;
            filterPanel.Children.Add(ActiveRadio);
            ActiveCountText = new TextBlock();
            ActiveCountText.SetBinding(TextBlock.TextProperty, new Binding("SelectedClashTest.ActiveCount"));
            filterPanel.Children.Add(ActiveCountText);

            NewRadio = new RadioButton { Tag = FilterStatus.New };
            NewRadio.Checked += rbFilterClashes_Checked;
            filterPanel.Children.Add(NewRadio);
            NewCountText = new TextBlock();
            NewCountText.SetBinding(TextBlock.TextProperty, new Binding("SelectedClashTest.NewCount"));
            filterPanel.Children.Add(NewCountText);

            ReviewedRadio = new RadioButton { Tag = FilterStatus.Reviewed };
            ReviewedRadio.Checked += rbFilterClashes_Checked;
            filterPanel.Children.Add(ReviewedRadio);
            ReviewedCountText = new TextBlock();
            ReviewedCountText.SetBinding(TextBlock.TextProperty, new Binding("SelectedClashTest.ReviewedCount"));
            filterPanel.Children.Add(ReviewedCountText);

            ApprovedRadio = new RadioButton { Tag = FilterStatus.Approved };
            ApprovedRadio.Checked += rbFilterClashes_Checked;
            filterPanel.Children.Add(ApprovedRadio);
            ApprovedCountText = new TextBlock();
            ApprovedCountText.SetBinding(TextBlock.TextProperty, new Binding("SelectedClashTest.ApprovedCount"));
            filterPanel.Children.Add(ApprovedCountText);

            ResolvedRadio = new RadioButton { Tag = FilterStatus.Resolved };
            ResolvedRadio.Checked += rbFilterClashes_Checked;
            filterPanel.Children.Add(ResolvedRadio);

            StatusItem.Content = filterPanel;
            MainStatusBar.Items.Add(StatusItem);

            ProgressStatusBarItem = new StatusBarItem();
            ProgressStatusBarItem.IsVisibleChanged += sbiProgressBar_IsVisibleChanged;
            ProgressBar = new System.Windows.Controls.ProgressBar();
            ProgressStatusBarItem.Content = ProgressBar;
            MainStatusBar.Items.Add(ProgressStatusBarItem);

            rootPanel.Children.Add(MainStatusBar);

            // Clash list, settings and properties
            Grid contentGrid = new Grid();
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            ClashListView = new ListView();
            ClashListView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ClashesList"));
            ClashListView.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedClash") { Mode = BindingMode.TwoWay });
            ClashListView.GotFocus += tvClashTreeView_GotFocus;
            ClashListView.LostFocus += tvClashTreeView_LostFocus;

            FrameworkElementFactory clashLabel = new FrameworkElementFactory(typeof(Label));
            clashLabel.SetBinding(Label.ContentProperty, new Binding());
            clashLabel.AddHandler(UIElement.MouseEnterEvent, new MouseEventHandler(MouseOverClash_Event));
            clashLabel.AddHandler(UIElement.MouseLeaveEvent, new MouseEventHandler(MouseLeaveClash_Event));
            ClashListView.ItemTemplate = new DataTemplate { VisualTree = clashLabel };

            Grid.SetRow(ClashListView, 0);
            contentGrid.Children.Add(ClashListView);

            SettingsGroupBox = new GroupBox();
            StackPanel settingsPanel = new StackPanel();

            ViewportWidthUpDown = new Xceed.Wpf.Toolkit.DecimalUpDown();
            ViewportWidthUpDown.ValueChanged += iudViewportWidth_ValueChanged;
            settingsPanel.Children.Add(ViewportWidthUpDown);

            ViewportHeightUpDown = new Xceed.Wpf.Toolkit.DecimalUpDown();
            ViewportHeightUpDown.ValueChanged += iudViewportHeight_ValueChanged;
            settingsPanel.Children.Add(ViewportHeightUpDown);

            SettingsGroupBox.Content = settingsPanel;
            Grid.SetRow(SettingsGroupBox, 1);
            contentGrid.Children.Add(SettingsGroupBox);

            MainTabControl = new TabControl();
            ClashTabItem = new TabItem();

            propertyGrid = new Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid();
            propertyGrid.SetBinding(Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid.SelectedObjectProperty, new Binding("SelectedClash"));
            propertyGrid.PropertyValueChanged += pgClashProperties_PropertyValueChanged;
            propertyGrid.SelectedPropertyItemChanged += pgClashProperties_SelectedPropertyItemChanged;
            propertyGrid.ClearPropertyItem += pgClashProperties_ClearPropertyItem;

            ClashTabItem.Content = propertyGrid;
            MainTabControl.Items.Add(ClashTabItem);
            Grid.SetRow(MainTabControl, 2);
            contentGrid.Children.Add(MainTabControl);

            rootPanel.Children.Add(contentGrid);

            Content = rootPanel;
        }
        #endregion
        #region "StatusBar"
        /// <summary>
        /// Notifies listeners about the localized text.
        /// </summary>
        private void ApplyLocalizedText()
        {
            // Raises PropertyChanged on this control with the text fetched from StringTable, so
            // the name sent with the event comes from the string table rather than a literal.
            RaisePropertyChanged(this, StringTable.GetText(10343));
        }

        private void HideProgressItemOne()
        {
            // Collapsed, not Hidden, removes the progress item from layout so the summary item can
            // take its space; the change also fires sbiProgressBar_IsVisibleChanged.
            ProgressStatusBarItem.Visibility = Visibility.Collapsed;
        }

        private void HideProgressItemTwo()
        {
            ProgressStatusBarItem.Visibility = Visibility.Collapsed;
        }

        private void HideProgressItemThree()
        {
            ProgressStatusBarItem.Visibility = Visibility.Collapsed;
        }

        private void ShowProgressItemOne()
        {
            ProgressStatusBarItem.Visibility = Visibility.Visible;
        }

        private void HideProgressItemFour()
        {
            ProgressStatusBarItem.Visibility = Visibility.Collapsed;
        }

        // Reset the progress bar to its start.
        private void ResetProgressBar()
        {
            ProgressBar.Value = 0d;
        }

        private void ApplyLocalizedTextTwo()
        {
            RaisePropertyChanged(this, StringTable.GetText(10343));
        }

        private void HideProgressItemFive()
        {
            ProgressStatusBarItem.Visibility = Visibility.Collapsed;
        }

        private void HideProgressItemSix()
        {
            ProgressStatusBarItem.Visibility = Visibility.Collapsed;
        }

        private void HideProgressItemSeven()
        {
            ProgressStatusBarItem.Visibility = Visibility.Collapsed;
        }

        private void HideProgressItemEight()
        {
            ProgressStatusBarItem.Visibility = Visibility.Collapsed;
        }

        private void ShowProgressItemTwo()
        {
            ProgressStatusBarItem.Visibility = Visibility.Visible;
        }

        private void ApplyLocalizedTextThree()
        {
            RaisePropertyChanged(this, StringTable.GetText(10343));
        }
        #endregion
    }
}
