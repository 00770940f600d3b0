/*
 * An empty WPF user control backed by XAML markup.
 */
namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// InstallNewSoftwareView
    /// </summary>
    public partial class InstallNewSoftwareView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Named child elements from the XAML stay null until InitializeComponent has run.
        /// </summary>
        public InstallNewSoftwareView() {
            InitializeComponent();
        }
    }
}
