namespace SoMachineWebInstaller.ViewModels
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Ioc;
    using JaldeMex.Installer.Engine.Product;
    using System.Linq;
    using System.Reflection;
    using JaldeMex.Installer.Engine.DTOs;
    using JaldeMex.Installer.Engine.MsiSeviceHandler;
    using JaldeMex.Installer.Engine.Component;

    public class InstallationFinishedViewModel : StateViewModel
    {
        #region Private Instance Members

        /// <summary>
        /// Instance of the LB installed or not
        /// </summary>
        private bool _isLbInstalled;

        /// <summary>
        /// Flag to disable the Start up button
        /// </summary>
        private bool _disableStartUpBtn;

        /// <summary>
        /// Mvvm Relaycommand to open Release notes
        /// </summary>
        private RelayCommand _openReleaseNotes;

        /// <summary>
        /// Mvvm Relaycommand to launch the software
        /// </summary>
        private RelayCommand _launchSoftware;

        /// <summary>
        /// Mvvm Relaycommand to load the user control
        /// </summary>
        private RelayCommand _userControlLoaded;

        /// <summary>
        /// Instance to Product Downloader interface.
        /// </summary>
        private readonly IProductService _productService;

        /// <summary>
        /// Instance to product handler
        /// </summary>
        private readonly IProductHandler _productHandler;

        /// <summary>
        /// To store the Launch software path
        /// </summary>
        private string _installationPath = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the InstallationFinishedViewModel class.
        /// </summary>
        /// <param name="productHandler">instance of the product handler</param>
        public InstallationFinishedViewModel(IProductHandler productHandler, IProductService productService)
        {
            _productService = productService;
            _productHandler = productHandler;
            // On the finished page, only the cancel button is used, and it is relabelled as "back
            // to start".
            this.EnableBackBtn = false;
            this.EnableNextBtn = false;
            this.ShowNavigationView = true;
            this.CancelBtnContent = Translations.InstallationFinishedStrings.BackToStart;
            Product = ProductHandler.GetProductName(_productService.SelectedVersion.ProductLabel);
            var build = _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Build;
            Version = _productService.SelectedVersion.Version + " (" + build + ")";
        }
        #endregion

        #region Public Command

        /// <summary>
        ///  MVvm UserControl relaycommand to load the control
        /// </summary>
        public RelayCommand ControlLoaded { get => _userControlLoaded ?? (_userControlLoaded = new RelayCommand(UserControlLoaded)); set => _userControlLoaded = value; }   

        /// <summary>
        /// Gets or sets a value indicating whether the software is installed
        /// </summary>
        public bool IsSoftwateInstalled
        {
            get
            {
                return _isLbInstalled;
            }

            set
            {
                _isLbInstalled = value;
                RaisePropertyChanged("IsSoftwateInstalled");
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether  to disable the start up button
        /// </summary>
        public bool DisableStartUpBtn
        {
            get
            {
                return _disableStartUpBtn;
            }

            set
            {
                _disableStartUpBtn = value;
                RaisePropertyChanged(() => this.DisableStartUpBtn);
            }
        }

        /// <summary>
        /// Gets or sets the product name
        /// </summary>
        public string Product { get; set; }

        /// <summary>
        /// Gets or sets the product version and build
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the MvvmLignt RelayCommand for the open release notes
        /// </summary>
        public RelayCommand OpenReleaseNotes { get => _openReleaseNotes ?? (_openReleaseNotes = new RelayCommand(ReleaseNotes)); set => _openReleaseNotes = value; }

        /// <summary>
        /// Gets or sets the MvvmLignt RelayCommand for the Starup
        /// </summary>
        public RelayCommand LaunchSoftware { get => _launchSoftware ?? (_launchSoftware = new RelayCommand(Software)); set => _launchSoftware = value; }

        /// <summary>
        /// Unregisters this view model from the IoC container
        /// </summary>
        public override void Cleanup()
        {
            // Removing the registration makes the container build a new instance the next time
            // this page is reached.
            SimpleIoc.Default.Unregister<InstallationFinishedViewModel>();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// To get the Typical installation path from installed component
        /// </summary>
        private void GetInstalledPath(string upgradeCode)
        {
            // The executable is expected at the MSI install location of the component, plus the
            // product's custom install folder, plus "LogicBuilder.exe".
            string installationPath = Path.Combine(MsiHandlerUtilityMethods.GetInstallationLocation(upgradeCode), _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].CustomInstallFolder, "LogicBuilder.exe");
            // The path is kept only if the file exists. Otherwise it is reset to empty, which
            // UserControlLoaded reads as "not installed".
            _installationPath = File.Exists(installationPath) ? installationPath : string.Empty;
        }
        #endregion

        #region Private Methods.

        /// <summary>
        /// To Load and Enable the cancel button 
        /// </summary>
        private void UserControlLoaded()
        {
            this.EnableCancelBtn = true;
            // The component search runs off the UI thread, so the page can show while it runs.
            // IsSoftwateInstalled is only updated once the search is done.
            Task.Factory.StartNew(() =>
            {
                // find the installed LogicBuilder component to get its upgrade code
                var installedLBComponents = _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components.Where(component => component.IsInstalled).Select(installedComponent => installedComponent).ToList().FindAll(x => x.Manifest.Name == "LogicBuilder");
                // Only the first installed LogicBuilder component is used. If none is installed,
                // the path stays empty and the launch option stays unavailable.
                if (installedLBComponents.Count > 0)
                {
                    this.GetInstalledPath(installedLBComponents[0].Manifest.UpgradeCode);
                }

                // An empty path means LogicBuilder.exe was not found, so the launch action is not
                // offered.
                this.IsSoftwateInstalled = (_installationPath != string.Empty);
            });
        }

        /// <summary>
        /// To Launch the Software
        /// </summary>
        private void Software()
        {

            IsSoftwateInstalled = true;
            this.EnableCancelBtn = false;
            // The user is told the installer will close before the software starts.
            Helper.PopUp.Info(Translations.InstallationFinishedStrings.ApplicationAutoCloseMessage, MessageBoxOption.OK, Helper.PopUpType.MessageBox);
            // Wait blocks the UI thread until Process.Start returns, so the shutdown below happens
            // only after the launch call has finished.
            Task.Factory.StartNew(() =>
            {
                Process.Start(_installationPath);
                
            }).Wait();
            this.EnableCancelBtn = true;
            // The installer exits with code 0 once the software has been launched.
            Application.Current.Shutdown(0);
        }

        /// <summary>
        /// To open the release notes handler
        /// </summary>
        private void ReleaseNotes()
        {
            string contentPath;
            if (_productService.SelectedVersion.Version < new Version("1.1.0.0"))
            {
                contentPath = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), "Release Documents", "ReleaseNotesHandler");

            }
            else
            {
              contentPath = _productService.GetReleaseNotesPath();
            }
            // If the folder is missing, nothing is opened and no message is shown.
            if (Directory.Exists(contentPath))
            {
                // UseShellExecute hands the folder path to the shell, so it opens in the default
                // folder viewer rather than being run as a program.
                Process webdocProcess = new Process
                {
                    StartInfo =
                    {
                        FileName = contentPath,
                        UseShellExecute = true
                    }
                };
                webdocProcess.Start();
            }
        }
        #endregion
    }
}
