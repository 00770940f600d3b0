using JaldeMex.Installer.Engine.Component;
using System;

namespace JaldeMex.Installer.WindowPopUp
{
    /// <summary>
    /// class For Dialog Status
    /// </summary>
    public class DialogStatus : EventArgs
    {
        /// <summary>
        /// Constructor of DialogStatus
        /// </summary>
        public DialogStatus(MessageBoxResult dialogResult)
        {
            DialogResult = dialogResult;
        }

        #region Properties

        /// <summary>
        /// The button the user pressed, passed to the waiting dialog.
        /// </summary>
        public MessageBoxResult DialogResult { get; }

        #endregion
    }
}
