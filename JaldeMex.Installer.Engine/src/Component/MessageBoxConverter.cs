/*
 * Translates between the engine's message-box option and result enums and the User32 ones, and
 * picks a default answer for each option set. The types line up as a chain: GetWindowsApiOptions
 * reduces a set of flags to one User32 option, GetMessageOptions maps that option to the engine's
 * option, GetDefaultMessageBoxResult chooses the answer for it, and GetWindowsApiResult maps that
 * answer back to a User32 result. Each step falls back to a fixed value (Ok, MB_OK or None) for
 * input it does not list.
 */
using JaldeMex.Installer.WindowsApi.WindowsApi;

namespace JaldeMex.Installer.Engine.Component
{
    public static class MessageBoxConverter
    {
        /// <summary>
        /// Maps each named engine result to the User32 result of the same name; anything not listed
        /// becomes User32 None.
        /// </summary>
        internal static User32.MessageBoxResult GetWindowsApiResult(MessageBoxResult messageBox)
        {
            switch (messageBox)
            {
                case MessageBoxResult.Ok:
                    return User32.MessageBoxResult.Ok;

                case MessageBoxResult.Yes:
                    return User32.MessageBoxResult.Yes;

                case MessageBoxResult.Cancel:
                    return User32.MessageBoxResult.Cancel;

                case MessageBoxResult.Abort:
                    return User32.MessageBoxResult.Abort;

                case MessageBoxResult.Retry:
                    return User32.MessageBoxResult.Retry;

                case MessageBoxResult.Ignore:
                    return User32.MessageBoxResult.Ignore;

                case MessageBoxResult.No:
                    return User32.MessageBoxResult.No;

                case MessageBoxResult.Close:
                    return User32.MessageBoxResult.Close;

                case MessageBoxResult.Help:
                    return User32.MessageBoxResult.Help;

                case MessageBoxResult.TryAgain:
                    return User32.MessageBoxResult.TryAgain;

                case MessageBoxResult.Continue:
                    return User32.MessageBoxResult.Continue;

                default:
                    return User32.MessageBoxResult.None;
            }
        }

        /// <summary>
        /// Gives the answer assumed for a box when no user choice is taken. Most sets use their
        /// first button (YesNoCancel gives Yes, AbortRetryIgnore gives Abort), but RetryCancel and
        /// CancelTryContinue give Cancel. None and unlisted options give Ok.
        /// </summary>
        public static MessageBoxResult GetDefaultMessageBoxResult(MessageBoxOption messageBoxOption)
        {
            switch (messageBoxOption)
            {
                case MessageBoxOption.Ok:
                    return MessageBoxResult.Ok;

                // A box with no explicit buttons is treated like a plain Ok box.
                case MessageBoxOption.None:
                    return MessageBoxResult.Ok;

                case MessageBoxOption.YesNo:
                    return MessageBoxResult.Yes;

                case MessageBoxOption.OkCancel:
                    return MessageBoxResult.Ok;

                case MessageBoxOption.RetryCancel:
                    return MessageBoxResult.Cancel;

                case MessageBoxOption.YesNoCancel:
                    return MessageBoxResult.Yes;

                case MessageBoxOption.CancelTryContinue:
                    return MessageBoxResult.Cancel;

                case MessageBoxOption.AbortRetryIgnore:
                    return MessageBoxResult.Abort;

                default:
                    return MessageBoxResult.Ok;
            }
        }

        /// <summary>
        /// Maps the seven User32 button sets listed here to the matching engine option; any other
        /// User32 value is read as Ok.
        /// </summary>
        internal static MessageBoxOption GetMessageOptions(User32.MessageBoxOptions installerEngineMessageBoxOptions)
        {
            switch (installerEngineMessageBoxOptions)
            {
                case User32.MessageBoxOptions.MB_OK:
                    return MessageBoxOption.Ok;

                case User32.MessageBoxOptions.MB_YESNO:
                    return MessageBoxOption.YesNo;

                case User32.MessageBoxOptions.MB_OKCANCEL:
                    return MessageBoxOption.OkCancel;

                case User32.MessageBoxOptions.MB_RETRYCANCEL:
                    return MessageBoxOption.RetryCancel;

                case User32.MessageBoxOptions.MB_YESNOCANCEL:
                    return MessageBoxOption.YesNoCancel;

                case User32.MessageBoxOptions.MB_CANCELTRYCONTINUE:
                    return MessageBoxOption.CancelTryContinue;

                case User32.MessageBoxOptions.MB_ABORTRETRYIGNORE:
                    return MessageBoxOption.AbortRetryIgnore;

                default:
                    return MessageBoxOption.Ok;

            }
        }

        /// <summary>
        /// Picks the first flag that is set, in a fixed priority order: AbortRetryIgnore,
        /// CancelTryContinue, OkCancel, RetryCancel, YesNo, YesNoCancel. If both YesNo and
        /// YesNoCancel are set, the result is MB_YESNO. If no flag is set, the result is MB_OK.
        /// </summary>
        internal static User32.MessageBoxOptions GetWindowsApiOptions(User32.MessageBoxFlags messageBoxFlags)
        {
            User32.MessageBoxOptions messageBoxOptions;

            if (messageBoxFlags.AbortRetryIgnore)
            {
                messageBoxOptions = User32.MessageBoxOptions.MB_ABORTRETRYIGNORE;
            }
            else if (messageBoxFlags.CancelTryContinue)
            {
                messageBoxOptions = User32.MessageBoxOptions.MB_CANCELTRYCONTINUE;
            }
            else if (messageBoxFlags.OkCancel)
            {
                messageBoxOptions = User32.MessageBoxOptions.MB_OKCANCEL;
            }
            else if (messageBoxFlags.RetryCancel)
            {
                messageBoxOptions = User32.MessageBoxOptions.MB_RETRYCANCEL;
            }
            else if (messageBoxFlags.YesNo)
            {
                messageBoxOptions = User32.MessageBoxOptions.MB_YESNO;
            }
            else if (messageBoxFlags.YesNoCancel)
            {
                messageBoxOptions = User32.MessageBoxOptions.MB_YESNOCANCEL;
            }
            else
            {
                messageBoxOptions = User32.MessageBoxOptions.MB_OK;
            }
            return messageBoxOptions;
        }
    }
}
