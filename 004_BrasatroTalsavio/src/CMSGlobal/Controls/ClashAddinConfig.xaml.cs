namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// The add-in configuration window's Configuration Template tab, over the configuration templates.
    /// </summary>
    public partial class ClashAddinConfig : UserControl
    {
        public ClashAddinConfig()
        {
            InitializeComponent();
            DataContext = new ViewModels.ConfigurationDefaultsViewModel();
        }
    }
}
