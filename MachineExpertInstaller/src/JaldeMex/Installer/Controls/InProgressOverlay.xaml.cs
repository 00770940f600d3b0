/*
 * Code-behind for an overlay control that subscribes to its own SizeChanged event and, only when
 * the width changes, passes the same sender and event arguments to the SizeChange method of each
 * of its five bars, Bar1 to Bar5.
 */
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
            if (e.WidthChanged)
            {
                Bar1.SizeChange(sender, e);
                Bar2.SizeChange(sender, e);
                Bar3.SizeChange(sender, e);
                Bar4.SizeChange(sender, e);
                Bar5.SizeChange(sender, e);
            }
        }
    }
}
