using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Translations;
using System;
using System.IO;
using GalaSoftCommand = GalaSoft.MvvmLight.Command;

namespace JaldeMex.Installer.ViewModels
{
    /// <summary>
    /// Class to instantiate properties and methods of InstallationFinished page
    /// </summary>
    public class InstallationFinishedViewModel : StateViewModel
    {
        private GalaSoftCommand.RelayCommand _openReleaseNotes, _finishInstallation, _userControlLoaded;
        private readonly Facade _facade;
        public InstallationFinishedViewModel(Facade facade)
        {
            _facade = facade;
            // Back and Next are disabled; the Cancel button, labelled "back to start", is the only
            // way to navigate.
            EnableBackBtn = false;
            EnableNextBtn = false;
            ShowNavigationView = true;
            CancelBtnContent = InstallationFinishedStrings.BackToStart;
            // GetSelectedVersion must not be null here, or construction throws. Version text reads
            // as the version followed by the build in parentheses.
            Product = _facade.GetSelectedVersion().Name;
            var build = _facade.GetSelectedVersion().Build;
            Version = _facade.GetSelectedVersion().Version + " (" + build + ")";
        }

        public GalaSoftCommand.RelayCommand ControlLoaded
        {
            get => _userControlLoaded ?? (_userControlLoaded = new GalaSoftCommand.RelayCommand(UserControlLoaded));
            set => _userControlLoaded = value;
        }

        /// <summary>
        /// Event method when the user control finishes loading.
        /// </summary>
        private void UserControlLoaded()
        {
            // Cancel is enabled only after the view has loaded, not in the constructor.
            EnableCancelBtn = true;
        }

        /// <summary>
        /// Gets or sets the name of product.
        /// </summary>
        public string Product { get; set; }

        /// <summary>
        /// Gets or sets the version of product.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the command to open the Release Notes command.
        /// </summary>
        public GalaSoftCommand.RelayCommand OpenReleaseNotes
        {
            get => _openReleaseNotes ?? (_openReleaseNotes = new GalaSoftCommand.RelayCommand(ReleaseNotes));
            set => _openReleaseNotes = value;
        }

        /// <summary>
        /// Gets or sets the command to finish the installation.
        /// </summary>
        public GalaSoftCommand.RelayCommand FinishInstallation
        {
            get => _finishInstallation ?? (_finishInstallation = new GalaSoftCommand.RelayCommand(CloseSoftware));
            set => _finishInstallation = value;
        }

        /// <summary>
        /// Closes the software.
        /// </summary>
        private void CloseSoftware()
        {
            // Exit code 0 reports a normal finish to whatever started the installer.
            System.Windows.Application.Current.Shutdown(0);
        }

        /// <summary>
        /// Method to open the release notes document.
        /// </summary>
        private void ReleaseNotes()
        {
            var relNotesPath = _facade.GetReleaseNotesPath();
            // Check if folder exists to not open all html
            if (!Directory.Exists(relNotesPath))
                return;
            // UseShellExecute opens the folder with the shell's default handler instead of running
            // it as an executable.
            var proc = new System.Diagnostics.Process()
            {
                StartInfo = new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = relNotesPath,
                    UseShellExecute = true,
                },
            };
            proc.Start();
        }

        /// <summary>
        /// Cleaning process
        /// </summary>
        public override void Cleanup()
        {
            // Unregistering makes the next request build a new instance, which reads the product
            // and version again.
            SimpleIoc.Default.Unregister<InstallationFinishedViewModel>();
        }
    }
}
