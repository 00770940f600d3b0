using System.Windows;

namespace JaldeMex.BrandIdentity.AboutBox
{
    /// <summary>
    /// A modal about box showing an AboutViewModel.
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        public void SetModel(AboutViewModel model)
        {
            DataContext = model;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
