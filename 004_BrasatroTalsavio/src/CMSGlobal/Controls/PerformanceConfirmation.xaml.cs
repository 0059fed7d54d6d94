namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    using System.Windows;

    /// <summary>
    /// Asks whether to go on highlighting clash objects when highlighting is slow.
    /// </summary>
    public partial class PerformanceConfirmation : Window
    {
        public PerformanceConfirmation()
        {
            InitializeComponent();
        }

        private void btYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
