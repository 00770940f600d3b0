using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace SoMachineWebInstaller.WindowPopUp
{
    /// <summary>
    /// Provides information about the Dialog Status.
    /// </summary>
    public class DialogStatus : EventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DialogStatus(MessageBoxResult dialogResult)
        {
            DialogResult = dialogResult;
        }

        /// <summary>
        /// Gets the Dialog Result.
        /// </summary>
        public MessageBoxResult DialogResult { get; }
    }

    /// <summary>
    /// DialogService class represents the Dialog Service.
    /// </summary>
    public class DialogService
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DialogService()
        {
            // Maps each view model type to the dialog window type that OpenDialog creates for it.
            Mappings = new Dictionary<Type, Type>();
        }

        /// <summary>
        /// Gets or sets the mappings from view model types to view types.
        /// </summary>
        public IDictionary<Type, Type> Mappings { get; set; }

        /// <summary>
        /// Registers the Dialog Service.
        /// </summary>
        /// <typeparam name="TViewModel">Represents the View Model Data Type.</typeparam>
        /// <typeparam name="TView">Represents the View Data Type.</typeparam>
        public void Register<TViewModel, TView>()
            where TViewModel : IDialogStatus
            where TView : IDialog
        {
            // The first registration for a view model type wins; later ones are ignored silently.
            if (!Mappings.ContainsKey(typeof(TViewModel)))
            {
                Mappings.Add(typeof(TViewModel), typeof(TView));
            }
        }

        /// <summary>
        /// Opens the Dialog.
        /// </summary>
        /// <typeparam name="TViewModel">Represents the View Model.</typeparam>
        /// <param name="viewModel">Represents the View Model.</param>
        /// <returns>Returns <see cref="MessageBoxResult"/> data.</returns>
        public MessageBoxResult OpenDialog<TViewModel>(TViewModel viewModel)
            where TViewModel : IDialogStatus
        {
            // Throws KeyNotFoundException if TViewModel was never registered. The lookup uses the
            // compile-time type argument, not the runtime type of viewModel.
            var type = Mappings[typeof(TViewModel)];
            IDialog dialog = (IDialog)Activator.CreateInstance(type);

            // Declared before it is assigned so the lambda can unsubscribe itself. Setting
            // DialogResult closes the modal window, and Result carries the view model's answer
            // back to the caller.
            EventHandler<DialogStatus> handler = null;
            handler = (sender, e) =>
            {
                viewModel.DialogStatus -= handler;
                dialog.Result = e.DialogResult;
                dialog.DialogResult = true;
            };
            viewModel.DialogStatus += handler;

            dialog.DataContext = viewModel;
            // With no main window the dialog is never shown, and the default value of Result is
            // returned.
            dialog.Owner = Application.Current.MainWindow;

            if (dialog.Owner != null)
            {
                // Tints the owner window while the modal dialog is open and sets it to white once
                // the dialog closes.
                dialog.Owner.Background = new SolidColorBrush(Color.FromRgb(239, 239, 246));
                if (dialog.Owner != null)
                {
                    dialog.Owner.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                dialog.ShowDialog();
                dialog.Owner.Background = new SolidColorBrush(Colors.White);
            }

            // Unsubscribes again in case the dialog closed without the view model raising
            // DialogStatus. This keeps a reused view model from holding a handler for a closed
            // window.
            viewModel.DialogStatus -= handler;
            
            return dialog.Result;
        }
    }
}
