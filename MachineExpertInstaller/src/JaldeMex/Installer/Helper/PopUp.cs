/*
 * Shows modal message pop-ups for warnings, errors, information and custom titles. Each entry
 * point passes its title and button option to GetResponse. GetResponse fills the popup and message
 * view models from the SimpleIoc container on the UI thread and opens the dialog through
 * WindowPoPUpService. The button the user picks is returned to the caller, so these calls wait
 * until the dialog is answered.
 */
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Utilities;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.ViewModels;
using JaldeMex.Installer.WindowPopUp;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace JaldeMex.Installer.Helper
{
    internal static class PopUp
    {
        /// <summary>
        /// Shows a modal pop-up titled with the localized warning text and returns the button the
        /// user chose; Yes and No by default, since the warnings without an option ask for a confirmation.
        /// </summary>
        internal static MessageBoxResult Warning(string message, MessageBoxOption messageBoxOption = MessageBoxOption.YesNo)
        {
            return GetResponse(message, SharedStrings.Warning, messageBoxOption);
        }

        internal static MessageBoxResult Error(string message, MessageBoxOption messageBoxOption = MessageBoxOption.Ok)
        {
            return GetResponse(message, SharedStrings.Error, messageBoxOption);
        }

        internal static MessageBoxResult Info(string message, MessageBoxOption messageBoxOption = MessageBoxOption.Ok)
        {
            return GetResponse(message, SharedStrings.Info, messageBoxOption);
        }

        public static MessageBoxResult Custom(string message, string title, MessageBoxOption messageBoxOption = MessageBoxOption.Ok)
        {
            return GetResponse(message, title, messageBoxOption);
        }

        private static MessageBoxResult GetResponse(string message, string title, MessageBoxOption messageBoxOption)
        {
            // Ok is only the fallback; Dispatcher.Invoke runs the delegate synchronously, so the
            // dialog's answer is written back before the return below.
            MessageBoxResult result = MessageBoxResult.Ok;

            // Marshals to the UI thread so these helpers can be called from background work; on
            // the UI thread itself the delegate runs directly.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var popupViewModel = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
                dynamic messageViewModel = SimpleIoc.Default.GetInstance<MessageViewModel>();
                messageViewModel.Message = message;
                popupViewModel.DialogTitle = title;
                // The message and title are set before UpdateState hands the message view model to
                // the popup.
                popupViewModel.UpdateState(messageViewModel);

                // Buttons are chosen from the option last, just before the dialog opens.
                popupViewModel.UpdateView(messageBoxOption);

                result = WindowPoPUpService.Service.OpenDialog<PopupWindowViewModel>(popupViewModel);
            });

            return result;
        }
    }
}
