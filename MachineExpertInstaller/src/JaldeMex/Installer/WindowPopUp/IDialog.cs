using JaldeMex.Installer.Engine.Component;
using System.Windows;

namespace JaldeMex.Installer.WindowPopUp
{
    /// <summary>
    /// Interface for dialog
    /// </summary>
    public interface IDialog
    {
        /// <summary>
        /// DataContext
        /// </summary>
        object DataContext { get; set; }
        /// <summary>
        /// This is the installer engine's MessageBoxResult, not the WPF type with the same name, so
        /// it is fully qualified.
        /// </summary>
        JaldeMex.Installer.Engine.Component.MessageBoxResult Result { get; set; }
        bool? DialogResult { get; set; }
        Window Owner { get; set; }

        /// <summary>
        /// close
        /// </summary>
        void Close();
        /// <summary>
        /// Show dialog
        /// </summary>
        /// <returns> bool</returns>
        bool? ShowDialog();
    }
}
