/*
 * A WPF user control with no logic of its own; the constructor only loads its paired XAML layout.
 */
namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// CreateOfflineInstallationView
    /// </summary>
    public partial class CreateOfflineInstallationView : System.Windows.Controls.UserControl {
        
        public CreateOfflineInstallationView() {
            InitializeComponent();
        }
    }
}
