/*
 * Acts as the external UI callback for Windows Installer. Each record message is split into a
 * message type and message-box flags, formatted into text and appended to a running log string.
 * For the types that may need an answer, the message passes through MsiProgressEvents to
 * MsiProgressEvent subscribers, whose reply goes back to the installer as a message-box result.
 * The constructor wires the typed handlers, SetDefaultPropertyValues arms a one-time reset that
 * the next callback performs, and Dispose unhooks the handlers.
 */
using System;
using System.Linq;
using System.Text;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.WindowsApi;
using static JaldeMex.Installer.WindowsApi.WindowsApi.Msi;
using static JaldeMex.Installer.WindowsApi.WindowsApi.User32;
using MsiError = JaldeMex.Installer.WindowsApi.WindowsApi.Msi.MSI_ERROR;
using InstallMessage = JaldeMex.Installer.WindowsApi.WindowsApi.Msi.INSTALLMESSAGE;
using InstallUiLevel = JaldeMex.Installer.WindowsApi.WindowsApi.Msi.INSTALLUILEVEL;

namespace JaldeMex.Installer.Engine.MsiSeviceHandler
{
    using Environment = System.Environment;

    // ReSharper disable once InconsistentNaming
    internal class MsiSetExternalUi : IDisposable
    {
        /// <summary>
        /// The first message logged.
        /// </summary>
        private bool _firstTime;

        /// <summary>
        /// Raised once per arming, from the first callback after SetDefaultPropertyValues.
        /// </summary>
        public event EventHandler<MsiEventArgs> MsiInstallerProgressStartEvent;

        private readonly MsiProgressEvents _progressEvents;

        /// <summary>
        /// Running text of the formatted messages. Each appended entry is preceded by a newline, so
        /// a non-empty log begins with one. The log is cleared on the first callback after arming,
        /// and Progress messages are never added to it.
        /// </summary>
        public string TempMsiLogMessages = string.Empty;

        private void RaiseInstallProgressValueChanged(object sender, MsiEventArgs installerEventArgs)
        {
            MsiInstallerProgressStartEvent?.Invoke(sender, installerEventArgs);
        }

        /// <summary>
        /// Wraps one message in MsiInstallerEventArgs, which computes a default answer from the
        /// flags, routes it through Installer, and converts whatever answer the handlers left into
        /// the Windows API result. Any exception, whether from the args, a handler or the
        /// conversion, answers OK instead of reaching the native caller.
        /// </summary>
        private MessageBoxResult InvokeInstallerMessage(IntPtr context, InstallMessage messageType,
            MessageBoxFlags userInterfaceFlags, string message)
        {
            try
            {
                var installerEventArgs =
                    new MsiInstallerEventArgs(context, messageType, userInterfaceFlags, message);

                Installer(installerEventArgs);
                return Component.MessageBoxConverter.GetWindowsApiResult(installerEventArgs.MessageBoxResult);
            }
            catch
            {
                return MessageBoxResult.MessageBoxOk;
            }
        }

        /// <summary>
        /// Picks the typed event for the message type. The subscribed handler forwards it to
        /// MsiProgressEvent and writes the reply into e.MessageBoxResult. Types without a case
        /// raise nothing, and the Info handler is empty, so for those the default derived from the
        /// flags is returned.
        /// </summary>
        public Component.MessageBoxResult Installer(MsiInstallerEventArgs e)
        {
            switch (e.MessageType)
            {
                case InstallMessage.FatalExit:
                    _progressEvents.RaiseInstallerMessageFatalExitEvent(this, e);
                    break;

                case InstallMessage.Error:
                    _progressEvents.RaiseInstallerMessageErrorEvent(this, e);
                    break;

                case InstallMessage.User:
                    _progressEvents.RaiseInstallerMessageUserEvent(this, e);
                    break;

                case InstallMessage.Info:
                    _progressEvents.RaiseInstallerMessageInfoEvent(this, e);
                    break;

                case InstallMessage.Warning:
                    _progressEvents.RaiseInstallerMessageWarningEvent(this, e);
                    break;

                case InstallMessage.FilesInUse:
                    _progressEvents.RaiseInstallerMessageFileIsInUseEvent(this, e);
                    break;

                case InstallMessage.RmFilesInUse:
                    _progressEvents.RaiseInstallerMessageRestartManagerActionEvent(this, e);
                    break;

                case InstallMessage.OutOfDiskSpace:
                    _progressEvents.RaiseInstallerMessageOutOfDiskSpaceEvent(this, e);
                    break;
            }

            return e.MessageBoxResult;
        }

        // this function is a message callback for MSI that asks user to Abort, Ignore, or Retry when installation fails.
        private int InstallUiHandlerRecord(IntPtr context, uint iMessageType, IntPtr hRecord)
        {
            // On the first callback after arming, this drops the internal UI to Reduced, empties
            // the log and signals that progress has started. Later callbacks skip this block until
            // SetDefaultPropertyValues is called again.
            if (_firstTime)
            {
                NativeMethods.MsiSetInternalUI(InstallUiLevel.Reduced, IntPtr.Zero);
                TempMsiLogMessages = string.Empty;
                _firstTime = false;
                RaiseInstallProgressValueChanged(this, new MsiEventArgs(50, false));
            }

            // The top byte of iMessageType is the message type and the low 24 bits are message-box
            // flags. For example, 0x01000014 splits into 0x01000000 and 0x14.
            var messageType = (InstallMessage) (iMessageType & 0xff000000);
            var flags = (MessageBoxFlags) (iMessageType & 0x00ffffff);

            var message = string.Empty;

            var messageBuffer = new StringBuilder();
            var cchBuf = (uint) messageBuffer.Capacity;

            // The first call uses the builder's default capacity. Text that does not fit returns
            // MoreData, with cchBuf set to the length needed.
            var result = NativeMethods.MsiFormatRecord(context, hRecord, messageBuffer, ref cchBuf);

            // According char buffer size
            if (result == MsiError.MoreData)
            {
                // The reported length excludes the terminating null, so one is added before
                // resizing the buffer and formatting again.
                cchBuf++;
                messageBuffer.Length = (int) cchBuf;
                result = NativeMethods.MsiFormatRecord(context, hRecord, messageBuffer, ref cchBuf);
            }

            // If formatting still fails, the message is logged and forwarded with empty text.
            if (result == 0)
            {
                message = messageBuffer.ToString();
            }

            // Error, fatal exit, info, warning, files-in-use and out-of-disk-space messages go to
            // subscribers. User, action and status messages are only logged and answered OK, and
            // Progress is answered without logging. Resolve-source and unknown types return 0,
            // which tells the installer the handler did not act on them.
            switch (messageType)
            {
                case InstallMessage.FatalExit:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) InvokeInstallerMessage(context, messageType, flags, message);
                case InstallMessage.Error:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) InvokeInstallerMessage(context, messageType, flags, message);
                case InstallMessage.User:
                    // Answered OK here without raising the User event, so this callback never
                    // reaches that subscriber.
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) MessageBoxResult.MessageBoxOk;
                case InstallMessage.Info:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) InvokeInstallerMessage(context, messageType, flags, message);
                case InstallMessage.Warning:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) InvokeInstallerMessage(context, messageType, flags, message);
                case InstallMessage.FilesInUse:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    // Builds the prompt as the message, a blank line, then one line for each
                    // record field that reads successfully.
                    var msg = message + Environment.NewLine + Environment.NewLine;
                    var numFields = NativeMethods.MsiRecordGetFieldCount(hRecord);
                    for (var i = 1; i < numFields; ++i)
                    {
                        // A field that fails to read is skipped and the exception is logged, so
                        // one bad field does not abort the prompt.
                        try
                        {
                            var sb = new StringBuilder();
                            var fieldBufferSize = (uint) sb.Capacity;
                            var retVal = NativeMethods.MsiRecordGetString(hRecord, (uint) i, sb, ref fieldBufferSize);

                            if (retVal == MsiError.MoreData)
                            {
                                // Same null-terminator allowance as for MsiFormatRecord above.
                                fieldBufferSize++;
                                sb.Length = (int) fieldBufferSize;
                                retVal = NativeMethods.MsiRecordGetString(hRecord, (uint) i, sb, ref fieldBufferSize);
                            }

                            if (retVal == 0)
                            {
                                msg += sb + Environment.NewLine;
                            }
                        }
                        catch (Exception ex)
                        {
                            UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                        }
                    }

                    if (msg.EndsWith(":"))
                        return (int) MessageBoxResult.MessageBoxOk;
                    return (int) InvokeInstallerMessage(context, messageType, flags, msg);

                case InstallMessage.RmFilesInUse:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    var msgString = message + Environment.NewLine + Environment.NewLine;
                    var fieldsCount = NativeMethods.MsiRecordGetFieldCount(hRecord);
                    var processes = new System.Collections.Generic.List<System.Diagnostics.Process>();
                    // Each field is parsed as a process id. Ids that fail to parse, or that name
                    // no running process, are logged and skipped.
                    for (var i = 1; i < fieldsCount; ++i)
                    {
                        var fieldBuffer = new StringBuilder();
                        var fieldBufferSize = (uint) fieldBuffer.Capacity;
                        var retVal = NativeMethods.MsiRecordGetString(hRecord, (uint) i, fieldBuffer, ref fieldBufferSize);

                        if (retVal == MsiError.MoreData)
                        {
                            fieldBufferSize++;
                            fieldBuffer.Length = (int) fieldBufferSize;
                            retVal = NativeMethods.MsiRecordGetString(hRecord, (uint) i, fieldBuffer, ref fieldBufferSize);
                        }

                        if (retVal == 0)
                        {
                            try
                            {
                                var process =
                                    System.Diagnostics.Process.GetProcessById(
                                        int.Parse(fieldBuffer.ToString()));

                                // continue skips to the next field before the name is appended, so
                                // a repeated process id adds nothing to the prompt.
                                if (processes.Any(check => check.Id == process.Id))
                                    continue;

                                processes.Add(process);
                                msgString += process.ProcessName + Environment.NewLine;
                            }
                            catch (Exception ex)
                            {
                                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                            }
                        }
                    }

                    // If no field resolved to a running process there is nothing to ask, so OK is
                    // answered without raising the event.
                    if (processes.Count == 0)
                        return (int) MessageBoxResult.MessageBoxOk;
                    return (int) InvokeInstallerMessage(context, messageType, flags, msgString);

                case InstallMessage.OutOfDiskSpace:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) InvokeInstallerMessage(context, messageType, flags, message);

                case InstallMessage.ResolveSource:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return 0;

                case InstallMessage.ActionStart:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) MessageBoxResult.MessageBoxOk;

                case InstallMessage.ActionData:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message + messageType;
                    return (int) MessageBoxResult.MessageBoxOk;

                case InstallMessage.Progress:
                    return (int) MessageBoxResult.MessageBoxOk;

                case InstallMessage.CommonData:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) MessageBoxResult.MessageBoxOk;

                case InstallMessage.Initialize:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) MessageBoxResult.MessageBoxOk;

                case InstallMessage.Terminate:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) MessageBoxResult.MessageBoxOk;

                case InstallMessage.ShowDialog:
                    TempMsiLogMessages = TempMsiLogMessages + Environment.NewLine + message;
                    return (int) MessageBoxResult.MessageBoxOk;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Exposes the private callback as a delegate instance that lives as long as this object,
        /// for callers to hand on.
        /// </summary>
        public InstallUiHandlerRecord InstallUiHandlerRecordProperty { get; set; }

        /// <summary>
        /// Creates the delegate and the event hub and subscribes the handlers, so messages route as
        /// soon as the object exists. _firstTime starts false, so the reset does not run until
        /// SetDefaultPropertyValues is called.
        /// </summary>
        public MsiSetExternalUi()
        {
            InstallUiHandlerRecordProperty = InstallUiHandlerRecord;
            _progressEvents = new MsiProgressEvents();
            SubscribeInstallProgressEventHandlers();
        }

        /// <summary>
        /// This is the final outward event. Its args carry the text, a category and the button
        /// options, and the subscriber's Result becomes the installer's answer.
        /// </summary>
        internal event EventHandler<MsiProgressEventArgs> MsiProgressEvent;

        private void SubscribeInstallProgressEventHandlers()
        {
            _progressEvents.InstallerMessageFatalExitEvent += ProgressEvents_InstallerMessageFatalExitEvent;
            _progressEvents.InstallerMessageErrorEvent += ProgressEvents_InstallerMessageErrorEvent;
            _progressEvents.InstallerMessageUserEvent += ProgressEvents_InstallerMessageUserEvent;
            _progressEvents.InstallerMessageInfoEvent += ProgressEvents_InstallerMessageInfoEvent;
            _progressEvents.InstallerMessageWarningEvent += ProgressEvents_InstallerMessageWarningEvent;
            _progressEvents.InstallerMessageFileIsInUseEvent += ProgressEvents_InstallerMessageFileIsInUseEvent;
            _progressEvents.InstallerMessageRestartManagerActionEvent +=
                ProgressEventsInstallerMessageRestartManagerActionEvent;
            _progressEvents.InstallerMessageOutOfDiskSpaceEvent += ProgressEvents_InstallerMessageOutOfDiskSpaceEvent;
        }

        private void UnSubscribeInstallProgressEventHandlers()
        {
            _progressEvents.InstallerMessageFatalExitEvent -= ProgressEvents_InstallerMessageFatalExitEvent;
            _progressEvents.InstallerMessageErrorEvent -= ProgressEvents_InstallerMessageErrorEvent;
            _progressEvents.InstallerMessageUserEvent -= ProgressEvents_InstallerMessageUserEvent;
            _progressEvents.InstallerMessageInfoEvent -= ProgressEvents_InstallerMessageInfoEvent;
            _progressEvents.InstallerMessageWarningEvent -= ProgressEvents_InstallerMessageWarningEvent;
            _progressEvents.InstallerMessageFileIsInUseEvent -= ProgressEvents_InstallerMessageFileIsInUseEvent;
            _progressEvents.InstallerMessageRestartManagerActionEvent -=
                ProgressEventsInstallerMessageRestartManagerActionEvent;
            _progressEvents.InstallerMessageOutOfDiskSpaceEvent -= ProgressEvents_InstallerMessageOutOfDiskSpaceEvent;
        }

        /// <summary>
        /// Out-of-disk, restart-manager, files-in-use and user messages all go out as
        /// InstallerMessage. Warnings go out as InstallerWarning, and errors and fatal exits as
        /// InstallerError.
        /// </summary>
        private void ProgressEvents_InstallerMessageOutOfDiskSpaceEvent(object sender, MsiInstallerEventArgs e)
        {
            e.MessageBoxResult = RaiseMsiProgressEvent(this,
                new MsiProgressEventArgs(e.Message, MsiProgressEventType.InstallerMessage, e.MessageBoxOption));
        }

        /// <summary>
        /// Returns e.Result after invoking subscribers. With none attached, it returns whatever
        /// value MsiProgressEventArgs starts with.
        /// </summary>
        public Component.MessageBoxResult RaiseMsiProgressEvent(object sender, MsiProgressEventArgs e)
        {
            MsiProgressEvent?.Invoke(sender, e);
            return e.Result;
        }

        private void ProgressEventsInstallerMessageRestartManagerActionEvent(object sender, MsiInstallerEventArgs e)
        {
            e.MessageBoxResult = RaiseMsiProgressEvent(this,
                new MsiProgressEventArgs(e.Message, MsiProgressEventType.InstallerMessage, e.MessageBoxOption));
        }

        private void ProgressEvents_InstallerMessageFileIsInUseEvent(object sender, MsiInstallerEventArgs e)
        {
            e.MessageBoxResult = RaiseMsiProgressEvent(this,
                new MsiProgressEventArgs(e.Message, MsiProgressEventType.InstallerMessage, e.MessageBoxOption));
        }

        private void ProgressEvents_InstallerMessageWarningEvent(object sender, MsiInstallerEventArgs e)
        {
            e.MessageBoxResult = RaiseMsiProgressEvent(this,
                new MsiProgressEventArgs(e.Message, MsiProgressEventType.InstallerWarning, e.MessageBoxOption));
        }

        /// <summary>
        /// Info messages get no outward event, so the default answer derived from the flags stands.
        /// </summary>
        private static void ProgressEvents_InstallerMessageInfoEvent(object sender, MsiInstallerEventArgs e)
        {
        }

        private void ProgressEvents_InstallerMessageUserEvent(object sender, MsiInstallerEventArgs e)
        {
            e.MessageBoxResult = RaiseMsiProgressEvent(this,
                new MsiProgressEventArgs(e.Message, MsiProgressEventType.InstallerMessage, e.MessageBoxOption));
        }

        private void ProgressEvents_InstallerMessageErrorEvent(object sender, MsiInstallerEventArgs e)
        {
            e.MessageBoxResult = RaiseMsiProgressEvent(this,
                new MsiProgressEventArgs(e.Message, MsiProgressEventType.InstallerError, e.MessageBoxOption));
        }

        private void ProgressEvents_InstallerMessageFatalExitEvent(object sender, MsiInstallerEventArgs e)
        {
            e.MessageBoxResult = RaiseMsiProgressEvent(this,
                new MsiProgressEventArgs(e.Message, MsiProgressEventType.InstallerError, e.MessageBoxOption));
        }

        /// <summary>
        /// Call this before each install so the next callback performs the one-time reset.
        /// </summary>
        public void SetDefaultPropertyValues()
        {
            _firstTime = true;
        }

        /// <summary>
        /// Detaches the eight handlers from _progressEvents. Subscribers of MsiProgressEvent and
        /// MsiInstallerProgressStartEvent stay attached.
        /// </summary>
        public void Dispose()
        {
            UnSubscribeInstallProgressEventHandlers();
        }
    }
}
