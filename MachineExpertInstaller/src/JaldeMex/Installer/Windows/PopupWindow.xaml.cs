/*
 * Window that implements IDialog by forwarding DataContext, DialogResult, Owner, Close and
 * ShowDialog to the WPF Window. Result holds the chosen answer for DialogService to read after the
 * modal window closes.
 */
using System.Windows;
using JaldeMex.Installer.WindowPopUp;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace JaldeMex.Installer.Windows
{
    public partial class PopupWindow : Window, IDialog
    {
        public PopupWindow()
        {
            InitializeComponent();
        }

        public MessageBoxResult Result { get; set; }
        object IDialog.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }
        bool? IDialog.DialogResult
        {
            get => DialogResult;
            set => DialogResult = value;
        }
        Window IDialog.Owner
        {
            get => Owner;
            set => Owner = value;
        }
        void IDialog.Close() => Close();
        bool? IDialog.ShowDialog() => ShowDialog();
    }
}
