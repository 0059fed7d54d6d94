/*
 * Code-behind of the Plugins tab. Its button asks the tab's DataContext to read the plug-ins, so
 * the DataContext must be a ClashPluginViewModel: the cast fails for any other type.
 */
namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;

    /// <summary>
    /// The add-in configuration window's Plugins tab.
    /// </summary>
    public partial class ClashPluginConfig : UserControl
    {
        public ClashPluginConfig()
        {
            InitializeComponent();
        }

        private void btReadPlugins_Click(object sender, RoutedEventArgs e)
        {
            ((ClashPluginViewModel)DataContext).ReadPlugins();
        }
    }
}
