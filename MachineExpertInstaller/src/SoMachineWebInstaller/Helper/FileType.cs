namespace SoMachineWebInstaller.Helper
{
    using JaldeMex.Installer.Engine.Component;
    using SoMachineWebInstaller.Translations;
    using SoMachineWebInstaller.ViewModels;
    using SoMachineWebInstaller.WindowPopUp;
    using System.Windows;
    using GalaSoft.MvvmLight.Ioc;
    using JaldeMex.Utilities;
    using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

    /// <summary>
    /// class that helps to show the pop up
    /// </summary>
    internal static class PopUp
    {
        #region internal methods
        /// <summary>
        /// method that shows confirmation pop up
        /// </summary>
        /// <param name="message">pop up message</param>
        /// <param name="messageBoxOption">confirmation box option</param>
        /// <param name="popUpType">pop up type</param>
        internal static MessageBoxResult Warning(string message, MessageBoxOption messageBoxOption = MessageBoxOption.Ok, PopUpType popUpType = PopUpType.MessageBox)
        {
            // Goes through the same dispatcher call as the other helpers, so it is safe to call
            // from a background installer thread and blocks until the user closes the dialog.
            return GetResposne(message, SharedStrings.Warning, messageBoxOption, popUpType);
        }

        /// <summary>
        /// method that shows confirmation pop up
        /// </summary>
        /// <param name="message">pop up message</param>
        /// <param name="messageBoxOption">confirmation box option</param>
        /// <param name="popUpType">pop up type</param>
        internal static MessageBoxResult Error(string message, MessageBoxOption messageBoxOption = MessageBoxOption.Ok, PopUpType popUpType = PopUpType.MessageBox)
        {
            return GetResposne(message, SharedStrings.Error, messageBoxOption, popUpType);
        }
        /// <summary>
        /// method that shows confirmation pop up
        /// </summary>
        /// <param name="popUpType">pop up type</param>
        /// <param name="message">pop up message</param>
        /// <param name="messageBoxOption">confirmation box option</param>
        internal static MessageBoxResult Info(string message, MessageBoxOption messageBoxOption = MessageBoxOption.Ok, PopUpType popUpType = PopUpType.MessageBox)
        {
            return GetResposne(message, SharedStrings.Info, messageBoxOption, popUpType);
        }

        /// <summary>
        /// method that shows conformation pop up
        /// </summary>
        /// <param name="popUpType">pop up type</param>
        /// <param name="message">pop up message</param>
        /// <param name="title">title to be shown on the pop up</param>
        /// <param name="messageBoxOption">confirmation box option</param>
        /// <returns>value that defines state of confirmtion box OK or Cancel</returns>
        public static MessageBoxResult Custom(string message, string title, MessageBoxOption messageBoxOption = MessageBoxOption.Ok, PopUpType popUpType = PopUpType.MessageBox)
        {
            return GetResposne(message, title, messageBoxOption, popUpType);
        }
        #endregion client methods
        #region private methods

        /// <summary>
        /// method that handling the response form OK and cancel of confirmation pop
        /// </summary>
        /// <param name="popUpType">pop up type</param>
        /// <param name="message">pop up message</param>
        /// <param name="title">title to be shown on the pop up</param>
        /// <param name="messageBoxOption">confirmation box option</param>
        private static MessageBoxResult GetResposne(string message, string title, MessageBoxOption messageBoxOption, PopUpType popUpType)
        {
            // Stays at the enum default if the dialog never assigns a result, so callers must
            // treat that default as "no choice".
            var message_Box_Result = default(MessageBoxResult);

            // Invoke is synchronous: the calling thread waits here, which is what lets the result
            // captured in the lambda be returned below.
            Application.Current.Dispatcher.Invoke(() =>
            {

                // Resolved from the container each time; SimpleIoc hands back the same registered
                // instance, so the title and state set below replace whatever an earlier dialog
                // left there.
                var popUpViewModel = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();

                // Declared dynamic because the two view models share no shown base type, so
                // UpdateState is bound at run time and a wrong member name fails only when the
                // dialog opens.
                dynamic genetricViewModel;

                // Only the message box view model receives the text; for any other pop up type the
                // message argument is ignored.
                if (popUpType == PopUpType.MessageBox)
                {
                    genetricViewModel = SimpleIoc.Default.GetInstance<MessageViewModel>();
                    genetricViewModel.Message = message;
                }
                else
                {
                    genetricViewModel = SimpleIoc.Default.GetInstance<RequiredComponentViewModel>();
                }
                popUpViewModel.DialogTitle = title;
                // Content must be set before UpdateView applies the button option and before the
                // dialog opens, or the window shows stale content.
                popUpViewModel.UpdateState(genetricViewModel);
                popUpViewModel.UpdateView(messageBoxOption);
                // Opening the dialog modally here keeps the UI thread inside this lambda until the
                // user answers.
                message_Box_Result = WindowPoPUpService.Service.OpenDialog(popUpViewModel);
            });

            return message_Box_Result;
        }
        #endregion private methods
    }

    /// <summary>
    /// class that convert enum to string
    /// </summary>
    internal class TypeConverter
    {
        /// <summary>
        /// method that convert Process type  enum to string type
        /// </summary>
        /// <param name="installationType">enum type process </param>
        /// <returns>process string</returns>
        public static string GetProcessType(InstallationType installationType)
        {
            switch (installationType)
            {
                case InstallationType.AddOnsPatch:
                    return SharedStrings.AddOnsPatches;
                case InstallationType.FreshInstall:
                    return SharedStrings.NewInstallation;
                case InstallationType.OfflineMedium:
                    return SharedStrings.OfflineMedium;
                case InstallationType.ModifyExisting:
                    return SharedStrings.ModifySoftware;
                default:
                    // Any unlisted installation type yields an empty label rather than an
                    // exception.
                    return string.Empty;
            }
        }
    }
}
