namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// AddOnView
    /// </summary>
    public partial class AddOnView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Builds the view from XAML. Without this call, it renders empty.
        /// </summary>
        public AddOnView() {
            InitializeComponent();
        }
    }
}
