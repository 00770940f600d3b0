/*
 * Code-behind for a progress overlay user control that, after loading its markup, relays each
 * change of its width to five named child elements.
 */
using System.Windows.Controls;

namespace SoMachineWebInstaller.Controls
{
    /// <summary>
    /// Interaction logic for InProgressOverlay.xaml
    /// </summary>
    public partial class InProgressOverlay : UserControl
    {
        public InProgressOverlay()
        {
            InitializeComponent();
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(InProgressOverlay_SizeChanged);
        }

        void InProgressOverlay_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Only width changes are relayed; a change of height alone leaves the children
            // untouched. Each child receives the overlay's sender and the same event arguments.
            if (e.WidthChanged == true)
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
