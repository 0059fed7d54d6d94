namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
    using Brasatro.Talsavio.CMSGlobal.Events;
    using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;

    /// <summary>
    /// The configuration editor palette: edits the configuration of its ConfigurationDefaultViewModel, which
    /// saves each edit. It tells its host of each edit, of another configuration file, and of being shown or hidden.
    /// </summary>
    public partial class ConfigurationEditor : UserControl, IPaletteSet
    {
        private bool darkThemeEnabled;
        private string fileName;

        public event ClashConfigEventHandler OnConfigurationFileNameChanged;
        public event ClashConfigEventHandler OnClashConfigurationChanged;
        public event ControlEventHandler OnVisibilityChanged;

        public ConfigurationEditor()
        {
            InitializeComponent();
        }

        public string FileName
        {
            get { return (DataContext as ConfigurationDefaultViewModel)?.FileName; }
        }

        public string ActiveModelName { get; set; }

        public bool UseDarkTheme
        {
            get { return darkThemeEnabled; }
            set
            {
                darkThemeEnabled = value;
                Resources = new ResourceDictionary { Source = new Uri(value ? "/cmsgClashLibrary;component/Resources/ClashPaletteGui.xaml" : "/cmsgClashLibrary;component/ClashGui/ClashPaletteGui.xaml", UriKind.Relative) };
                SetResourceReference(StyleProperty, "CMSGlobalDataGrid");
            }
        }

        public object PaletteSet { get; set; }

        public string PaletteName
        {
            get { return "ConfigurationEditor"; }
        }

        public void Close()
        {
            if (PaletteSet != null)
            {
                ((dynamic)PaletteSet).Visible = false;
            }
        }

        public void ClosePaletteSet()
        {
            if (PaletteSet != null)
            {
                ((dynamic)PaletteSet).Tag = false;
            }
        }

        private void ConfigurationEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is ConfigurationDefaultViewModel oldModel)
            {
                oldModel.PropertyChanged -= Configuration_PropertyChanged;
            }
            if (e.NewValue is ConfigurationDefaultViewModel newModel)
            {
                newModel.PropertyChanged += Configuration_PropertyChanged;
                Configuration_PropertyChanged(newModel, new PropertyChangedEventArgs(null));
            }
        }

        /// <summary>
        /// An edit of the configuration; a file opened or another view model gives another file name.
        /// </summary>
        private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var args = new ClashConfigEventArgs { ConfigurationFile = FileName };
            if (fileName != args.ConfigurationFile)
            {
                fileName = args.ConfigurationFile;
                OnConfigurationFileNameChanged?.Invoke(this, args);
            }
            if (e.PropertyName != null)
            {
                OnClashConfigurationChanged?.Invoke(this, args);
            }
        }

        /// <summary>
        /// Opens a configuration file; the view model's reload tells the host of the file.
        /// </summary>
        private void OpenConfiguration_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ConfigurationDefaultViewModel)?.OpenSaveConfiguration(true);
        }

        /// <summary>
        /// Saves the configuration as a file, which then keeps its edits, and tells the host of another file.
        /// </summary>
        private void SaveConfigurationAs_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ConfigurationDefaultViewModel)?.OpenSaveConfiguration(false);
            if (FileName != fileName)
            {
                Configuration_PropertyChanged(DataContext, new PropertyChangedEventArgs(nameof(FileName)));
            }
        }

        private void ConfigurationEditor_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnVisibilityChanged?.Invoke(this, new ControlEventArgs { IsVisible = IsVisible });
        }
    }
}
