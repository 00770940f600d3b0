/*
 * A WPF user control whose code only builds its XAML-defined content when it is constructed.
 */
namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// RecoveryComponent
    /// </summary>
    public partial class RecoveryComponent : System.Windows.Controls.UserControl {
        
        public RecoveryComponent() {
            InitializeComponent();
        }
    }
}
