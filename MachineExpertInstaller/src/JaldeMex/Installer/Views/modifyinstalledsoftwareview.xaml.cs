/*
 * A WPF user control with no code beyond loading its XAML.
 */
namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// ModifyInstalledSoftwareView
    /// </summary>
    public partial class ModifyInstalledSoftwareView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// InitializeComponent must run before any XAML-declared content can be used.
        /// </summary>
        public ModifyInstalledSoftwareView() {
            InitializeComponent();
        }
    }
}
