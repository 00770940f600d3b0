/*
 * A top-level WPF window whose code only loads its XAML-defined content.
 */
namespace JaldeMex.Installer.Windows {
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window {
        
        public MainWindow() {
            InitializeComponent();
        }
    }
}
