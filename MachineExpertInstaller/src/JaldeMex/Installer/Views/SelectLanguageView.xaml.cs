namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// SelectLanguageView
    /// </summary>
    public partial class SelectLanguageView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Builds the view from XAML. Without this call, it renders empty.
        /// </summary>
        public SelectLanguageView() {
            InitializeComponent();
        }
    }
}
