namespace JaldeMex.Installer.Views {
    
    /// <summary>
    /// FeatureSelectionView
    /// </summary>
    public partial class FeatureSelectionView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Builds the view from XAML. Without this call, it renders empty.
        /// </summary>
        public FeatureSelectionView() {
            InitializeComponent();
        }
    }
}
