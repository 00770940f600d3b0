/*
 * A WPF user control with no code except the XAML load in its constructor.
 */
namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// ProgressView
    /// </summary>
    public partial class ProgressView : System.Windows.Controls.UserControl {
        
        public ProgressView() {
            InitializeComponent();
        }
    }
}
