using JaldeMex.Installer.Data;
using JaldeMex.Installer.Data.ConfigurationItems;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.UiData;
using JaldeMex.Installer.Utilities;
using JaldeMex.RepositoryService.Client;
using System;
using System.Collections.Generic;
using System.Threading;

namespace JaldeMex.Installer.Engine.Component
{
    //All events were moved to ComponentService. Since Engine and UI are not in the
    //same process the events could not be interchangeable between thoose objects.
    /// <summary>
    /// Class where component events and methods for controling execution and user decisions are stored.
    /// </summary>
    public partial class ComponentService : ComponentBase
    {
        /// <summary>
        /// Starts signalled so that no wait blocks before the first message box request.
        /// </summary>
        private readonly ManualResetEvent _messageBoxEvent = new ManualResetEvent(true);

        #region Methods

        /// <summary>
        /// Data received event method.
        /// </summary>
        /// <param name="data">Data received.</param>
        public void RaiseDataReceivedEvent<T>(object sender, DataReceivedEventArgs<T> data)
        {
            DataReceived?.Invoke(sender, data);
        }

        /// <summary>
        /// Raise execution completed event.
        /// </summary>
        public void RaiseExecutionCompletedEvent(object sender)
        {
            ExecutionCompleted?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Raise execution started event.
        /// </summary>
        public void RaiseExecutionStartedEvent()
        {
            // Raised before the log process name is set.
            ExecutionStarted?.Invoke(this, EventArgs.Empty);

            var processName = "";

            if (productName != null)
            {
                processName += " / " + productName;
            }

            if (cdsPackageName != null)
            {
                processName += " / " + cdsPackageName;
            }

            if (!string.IsNullOrEmpty(processName))
            {
                // Produces "product / package" from the fields that are set; TrimStart removes the
                // leading " / ".
                UpdateLog.SetProcess(processName.TrimStart(new[] { ' ', '/', ' ' }));
            }
        }

        /// <summary>
        /// Raises message box event.
        /// </summary>
        /// <param name="message">Text to be displayed.</param>
        /// <param name="caption">Caption to be displayed.</param>
        /// <param name="option">Message box option.</param>
        /// <returns>Message result.</returns>
        public MessageBoxResult MessageBoxEvent(string message, string caption, MessageBoxOption option)
        {
            if (MessageBoxRequired != null)
            {
                var messageBoxEventArgs = new MessageBoxEventArgs(message, caption, option);

                // Reset before raising, so WaitOne blocks until the result handler signals the
                // answer.
                _messageBoxEvent.Reset();
                messageBoxEventArgs.MessageBoxResultEventHandler += MessageBoxResultEventHandler;

                MessageBoxRequired?.Invoke(this, messageBoxEventArgs);

                // Blocks the calling thread with no timeout; if no handler ever answers, the
                // engine waits forever.
                _messageBoxEvent.WaitOne();
                // Set again so the event is back in its signalled state for the next request.
                _messageBoxEvent.Set();

                return messageBoxEventArgs.MessageBoxResult;
            }

            // With no subscriber, None is returned at once without blocking.
            return MessageBoxResult.None;
        }

        /// <summary>
        /// Process exceptions handling.
        /// </summary>
        /// <param name="exceptions">Enumeration of exceptions that need to be processed.</param>
        public void OnExceptionOccurred(IEnumerable<Exception> exceptions)
        {
            ExceptionOccurred?.Invoke(this, new InstallerExceptionEventArgs(exceptions));
        }

        #endregion

        #region Events

        #region Component Events

        /// <summary>
        /// BackupAndRestoreService component options control.
        /// </summary>
        public event EventHandler<EventArgs> BackupAndRestoreServiceSettingsRequired;

        /// <summary>
        /// Exception occured event.
        /// </summary>
        public event EventHandler<InstallerExceptionEventArgs> ExceptionOccurred;

        /// <summary>
        /// Execution completed event.
        /// </summary>
        public event EventHandler<EventArgs> ExecutionCompleted;

        /// <summary>
        /// Execution started event.
        /// </summary>
        public event EventHandler<EventArgs> ExecutionStarted;

        #endregion

        #region Installation Events

        /// <summary>
        /// Single iten Installation started event.
        /// </summary>
        public event EventHandler<InstallerActionEventArgs> InstallActionStarted;

        #endregion

        #region Uninstallation Event

        /// <summary>
        /// Single item Uninstallation started event.
        /// </summary>
        public event EventHandler<InstallerActionEventArgs> UninstallActionStarted;

        #endregion
        
        #region GUI Integration

        /// <summary>
        /// Cancel execution required event.
        /// </summary>
        public event EventHandler CancelExecutionRequired;

        /// <summary>
        /// Completed step required event.
        /// </summary>
        public event EventHandler<CompletedStepSetEventArgs> CompletedStepRequired;

        /// <summary>
        /// Current step required event.
        /// </summary>
        public event EventHandler<CurrentStepSetEventArgs> CurrentStepRequired;

        /// <summary>
        /// Language changed event.
        /// </summary>
        public event EventHandler<LanguageEventArgs> LanguageChanged;

        /// <summary>
        /// Selected language changed event.
        /// </summary>
        public event EventHandler<SelectedLanguageEventArgs> SelectedLanguageChanged;

        #endregion

        #region Other

        /// <summary>
        /// Data received event.
        /// </summary>
        public event EventHandler<EventArgs> DataReceived;

        /// <summary>
        /// Message box required event.
        /// </summary>
        public event EventHandler<MessageBoxEventArgs> MessageBoxRequired;

        #endregion

        #endregion
    }
}
