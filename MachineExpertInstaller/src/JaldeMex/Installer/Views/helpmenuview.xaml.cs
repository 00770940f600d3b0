/*
 * A WPF user control with no code of its own; its visual tree is built from the matching XAML.
 */
namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// HelpMenuView
    /// </summary>
    public partial class HelpMenuView : System.Windows.Controls.UserControl {
        
        public HelpMenuView() {
            InitializeComponent();
        }
    }
}
