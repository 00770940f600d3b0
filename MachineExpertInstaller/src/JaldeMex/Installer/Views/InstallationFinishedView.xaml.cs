namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// InstallationFinishedView
    /// </summary>
    public partial class InstallationFinishedView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Builds the view from XAML. Without this call, it renders empty.
        /// </summary>
        public InstallationFinishedView() {
            InitializeComponent();
        }
    }
}
