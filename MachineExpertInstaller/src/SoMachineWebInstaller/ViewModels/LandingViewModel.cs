/*
 * Drives the installer's landing screen through two commands: one starts a fresh install and one
 * customizes an existing installation. Each sets the product handler's installation type on a
 * background task and then switches the shared StateService.State to the InstallProductsViewModel
 * instance resolved from SimpleIoc. The install path first refreshes the product list from the
 * service's default location, with IsBusy raised around that work. The customize path goes ahead
 * only when at least one available product is already installed; otherwise it shows a warning
 * popup.
 */
using System;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Logging;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Product;
using SoMachineWebInstaller.Helper;
using PopUp = SoMachineWebInstaller.Helper.PopUp;

namespace SoMachineWebInstaller.ViewModels
{
    public class LandingViewModel : StateViewModel
    {
        private readonly IProductHandler _productHandler;
        private bool _isBusy;
        private readonly IProductService _productService;


        public LandingViewModel(IProductHandler productHandler, IProductService productService)
        {
            _productService = productService;
                _productHandler = productHandler;
            NavigateToInstallCommand = new RelayCommand(NavigateToInstall);
            NavigateToCustomizeCommand = new RelayCommand(NavigateToCustomize);
            // Clears the inherited ShowNavigationView flag for this state.
            ShowNavigationView = false;
        }

        public RelayCommand NavigateToInstallCommand { get; set; }
        public RelayCommand NavigateToCustomizeCommand { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        #region Private Methods

        /// <summary>
        /// Navigate to install
        /// </summary>
        private void NavigateToInstall()
        {
            // IsBusy stays true until the background task has swapped the state, so the view can
            // show progress during the product list refresh.
            IsBusy = true;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                _productHandler.InstallationType = JaldeMex.Utilities.InstallationType.Install;
                try
                {
                    _productService.UpdateProductList(_productService.DefaultPathUri.LocalPath);
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                }

                StateService.State = SimpleIoc.Default.GetInstance<InstallProductsViewModel>();
                IsBusy = false;
            });
        }

        /// <summary>
        /// Navigate to customize
        /// </summary>
        private void NavigateToCustomize()
        {

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // The warning below is reached both when no products are available and when none
                // of them reports IsInstalled, e.g. 3 products with 0 installed gives the warning.
                if (_productHandler.AvailableProducts.Products.Count > 0)
                {
                    if (_productHandler.AvailableProducts.Products.Count(product => product.Value.IsInstalled) != 0)
                    {
                        _productHandler.InstallationType = JaldeMex.Utilities.InstallationType.Customize;
                        StateService.State = SimpleIoc.Default.GetInstance<InstallProductsViewModel>();
                        return;
                    }
                }

                WarningMessage();
            });
        }

        private void WarningMessage()
        {
            PopUp.Warning(Translations.LandingStrings.CustomizationIsNotPossible, MessageBoxOption.OK, PopUpType.MessageBox);
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Clean up view model
        /// </summary>
        public override void Cleanup()
        {
            // Removes only this type's SimpleIoc registration; base Cleanup is not called here.
            SimpleIoc.Default.Unregister<LandingViewModel>();
        }

        protected override void NavigateNext()
        {
            // Landing moves on only through its two commands, so a generic next step throws.
            throw new InvalidOperationException();
        }

        #endregion
    }
}
