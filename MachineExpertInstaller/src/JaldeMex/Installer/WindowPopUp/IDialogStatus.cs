using System;

namespace JaldeMex.Installer.WindowPopUp
{
    /// <summary>
    /// Intrerface for dialog status
    /// </summary>
    public interface IDialogStatus
    {
        /// <summary>
        /// The event and its argument type share the name DialogStatus.
        /// </summary>
        event EventHandler<DialogStatus> DialogStatus;
    }
}
