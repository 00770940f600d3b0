/*
 * A WPF user control whose only code loads its layout from the paired XAML.
 */
namespace JaldeMex.Installer.Views.LOC {
    
    /// <summary>
    /// LocView
    /// </summary>
    public partial class LocView : System.Windows.Controls.UserControl {
        
        public LocView() {
            InitializeComponent();
        }
    }
}
