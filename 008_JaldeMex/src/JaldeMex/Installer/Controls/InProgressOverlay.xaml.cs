using System.Windows.Controls;

namespace JaldeMex.Installer.Controls
{
    /// <summary>
    /// Interaction logic for InProgressOverlay.xaml
    /// </summary>
    public partial class InProgressOverlay : UserControl
    {
        public InProgressOverlay()
        {
            InitializeComponent();
            this.SizeChanged += InProgressOverlay_SizeChanged;
        }
        void InProgressOverlay_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Only width changes are forwarded; height-only resizes are ignored. All five
            // LoadingRectangle bars receive the same sender and arguments.
            if (e.WidthChanged)
            {
                H.SizeChange(sender, e);
                A.SizeChange(sender, e);
                C.SizeChange(sender, e);
                K.SizeChange(sender, e);
                Y.SizeChange(sender, e);
            }
        }
    }
}
