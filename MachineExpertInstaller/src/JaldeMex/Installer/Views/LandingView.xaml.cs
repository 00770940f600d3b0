namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// LandingView
    /// </summary>
    public partial class LandingView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Builds the view from XAML. Without this call, it renders empty.
        /// </summary>
        public LandingView() {
            InitializeComponent();
        }
    }
}
