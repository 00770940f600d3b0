/*
 * Opens a modal window for a view model. Register maps a view-model type to a window type, and
 * OpenDialog builds that window and binds the view model to it. The window stays open until the
 * view model raises DialogStatus, whose result is copied to the window before the window is
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;

namespace JaldeMex.Installer.WindowPopUp
{
    public class DialogService
    {
        #region Properties

        public IDictionary<Type, Type> Mappings { get; set; }

        #endregion

        #region Constructor

        public DialogService()
        {
            Mappings = new Dictionary<Type, Type>();
        }

        #endregion

        #region Methods

        public void Register<TViewModel, TView>()
            where TView : IDialog
            where TViewModel : IDialogStatus
        {
            if (!Mappings.ContainsKey(typeof(TViewModel)))
            {
                Mappings.Add(typeof(TViewModel), typeof(TView));
            }
        }

        public MessageBoxResult OpenDialog<TViewModel>(TViewModel viewModel) where TViewModel : IDialogStatus
        {
            // The lookup uses the generic argument, not the runtime type, so a missing mapping
            // throws KeyNotFoundException; each call creates a new window.
            var view = Mappings[typeof(TViewModel)];
            IDialog dialog = (IDialog)Activator.CreateInstance(view);

            EventHandler<DialogStatus> handler = null;
            handler = (s, e) =>
            {
                viewModel.DialogStatus -= handler;
                dialog.Result = e.DialogResult;
                dialog.DialogResult = true;
            };
            viewModel.DialogStatus += handler;
            dialog.DataContext = viewModel;

            dialog.Owner = Application.Current.MainWindow;
            // Without a main window nothing is shown, and the new window's default Result is
            // returned.
            if (dialog.Owner != null)
            {
                dialog.Owner.Background = new SolidColorBrush(Color.FromRgb(239, 239, 246));
                if (dialog.Owner != null) dialog.Owner.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dialog.ShowDialog();
                dialog.Owner.Background = new SolidColorBrush(Colors.White);
            }
            // Covers a window closed without DialogStatus being raised; removing an absent handler
            // does nothing.
            viewModel.DialogStatus -= handler;
            return dialog.Result;
        }

        #endregion
    }
}
