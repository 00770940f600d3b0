/*
 * A WPF user control whose content and behaviour come entirely from its paired XAML markup.
 */
namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// EulaDisplay
    /// </summary>
    public partial class EulaDisplay : System.Windows.Controls.UserControl {
        
        public EulaDisplay() {
            InitializeComponent();
        }
    }
}
