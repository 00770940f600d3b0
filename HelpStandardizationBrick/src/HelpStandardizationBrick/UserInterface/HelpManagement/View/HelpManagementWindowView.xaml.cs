using System.Windows;

namespace HelpStandardizationBrick
{
    /// <summary>
    /// The help management window; it shows a HelpManagementViewModel.
    /// </summary>
    internal partial class HelpManagementWindowView : Window
    {
        public HelpManagementWindowView()
        {
            InitializeComponent();
            DataContext = new HelpManagementViewModel();
        }
    }
}
