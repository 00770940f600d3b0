namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// MessageView
    /// </summary>
    public partial class MessageView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Builds the view from XAML. Without this call, it renders empty.
        /// </summary>
        public MessageView() {
            InitializeComponent();
        }
    }
}
