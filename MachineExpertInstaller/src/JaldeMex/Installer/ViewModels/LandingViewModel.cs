/*
 * Landing page with two ways forward. The install command switches the engine to complete
 * installation and refreshes the product list from the local repository path on a background task.
 * It then opens the install page even when that refresh failed, because the error is only logged.
 * The customize command opens the modify page only when at least one listed product reports
 * IsInstalled, and otherwise shows a warning and stays. NavigateNext throws, so leaving goes
 * through these commands.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.Facade;
using System;
using System.Linq;
using System.Threading.Tasks;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.Translations;

namespace JaldeMex.Installer.ViewModels
{
    public class LandingViewModel : StateViewModel
    {
        private readonly Engine.Facade.Facade _facade;

        private bool _isBusy;

        public LandingViewModel(Engine.Facade.Facade facade)
        {
            _facade = facade;
            NavigateToInstallCommand = new RelayCommand(NavigateToInstall);
            NavigateToCustomizeCommand = new RelayCommand(NavigateToCustomize);
            // Hides the shared navigation view; the install page shows it again when it loads.
            ShowNavigationView = false;
        }

        public RelayCommand NavigateToInstallCommand { get; set; }
        public RelayCommand NavigateToCustomizeCommand { get; set; }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        private void NavigateToInstall()
        {
            // IsBusy is cleared only after the state has switched to the install page.
            IsBusy = true;
            Task.Factory.StartNew(() =>
            {
                _facade.SetCompleteInstallationType();
                try
                {
                    _facade.UpdateProductList(_facade.GetLocalRepositoryPath().LocalPath);
                }
                catch (Exception e)
                {
                    JaldeMex.Installer.Logging.UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                }
                StateService.State = SimpleIoc.Default.GetInstance<InstallNewSoftwareViewModel>();
                IsBusy = false;
            });
        }

        private void NavigateToCustomize()
        {
            Task.Factory.StartNew(() =>
            {
                var installedProducts = _facade.GetInstalledVersions();

                // An empty list and a list with no installed product both fall through to the
                // warning.
                if (installedProducts.Count > 0)
                {
                    if ((from product in installedProducts where product.IsInstalled select product).Count() != 0)
                    {
                        _facade.SetCustomInstallationType();
                        StateService.State = SimpleIoc.Default.GetInstance<ModifyInstalledSoftwareViewModel>();
                        return;
                    }
                }
                WarningMessage();
            });
        }

        private void WarningMessage()
        {
            PopUp.Warning(LandingStrings.CustomizationIsNotPossible, Engine.Component.MessageBoxOption.Ok);
        }

        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<LandingViewModel>();
        }

        protected override void NavigateNext()
        {
            throw new InvalidOperationException();
        }
    }
}
