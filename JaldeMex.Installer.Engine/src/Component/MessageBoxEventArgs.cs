using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Message box event arguments.
    /// </summary>
    public partial class MessageBoxEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor that takes the initialisation parameters.
        /// </summary>
        /// <param name="messageText">Message text.</param>
        /// <param name="caption">Dialog caption.</param>
        /// <param name="option">Message box option.</param>
        public MessageBoxEventArgs(string messageText, string caption, MessageBoxOption option)
        {
            // Subscribers show the message and set MessageBoxResult; ComponentService blocks until
            // the result handler signals it.
            MessageText = messageText;
            Caption = caption;
            Option = option;
        }

        /// <summary>
        /// Gets message text.
        /// </summary>
        public string MessageText { get; }

        /// <summary>
        /// Gets dialog caption.
        /// </summary>
        public string Caption { get; }

        /// <summary>
        /// Gets message box option.
        /// </summary>
        public MessageBoxOption Option { get; }
    }
}
