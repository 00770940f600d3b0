namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// SettingsView
    /// </summary>
    public partial class SettingsView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Builds the view from XAML. Without this call, it renders empty.
        /// </summary>
        public SettingsView() {
            InitializeComponent();
        }
    }
}
