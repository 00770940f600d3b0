using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Message box event arguments: the answer given by the subscriber.
    /// </summary>
    public partial class MessageBoxEventArgs
    {
        private MessageBoxResult _messageBoxResult = MessageBoxResult.None;

        /// <summary>
        /// Raised when the subscriber has set the answer, so that the waiting engine goes on.
        /// </summary>
        public event EventHandler MessageBoxResultEventHandler;

        /// <summary>
        /// Gets or sets the answer chosen for the message box; setting it signals the result handler.
        /// </summary>
        public MessageBoxResult MessageBoxResult
        {
            get { return _messageBoxResult; }
            set
            {
                _messageBoxResult = value;
                MessageBoxResultEventHandler?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
