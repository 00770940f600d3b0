using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Helper;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Translations;

namespace JaldeMex.Installer.ViewModels
{
    /// <summary>
    /// Wizard page for the add-ons of the selected product version: an add-on file handed in on
    /// the command line (or picked with the import button) is imported and selected; the user
    /// checks add-ons to install and unchecks installed ones to uninstall, and Next executes the
    /// selection. A CDS package file goes through the licence page instead, which sets
    /// CDSPackageEulaWaitHandle when it is done with the package.
    /// </summary>
    public class AddOnViewModel : StateViewModel
    {
        private const string CDSPackageExtension = ".package";
        private readonly Facade _facade;
        private string _externalComponentPath = string.Empty;
        private ObservableCollection<AddOnEntry> _addOns;
        private bool _isBusy;
        private RelayCommand _viewLoaded;
        private RelayCommand _importFromFile;
        private RelayCommand<object> _addOnSelectionChanged;

        public AddOnViewModel(Facade facade)
        {
            _facade = facade;
            ShowNavigationView = true;
            NextBtnContent = SharedStrings.StartInstallationOrUninstallation;
        }

        /// <summary>
        /// Set by the licence page once a CDS package licence was accepted (and the package
        /// installed) or left.
        /// </summary>
        public AutoResetEvent CDSPackageEulaWaitHandle { get; } = new AutoResetEvent(false);

        public ObservableCollection<AddOnEntry> AddOns
        {
            get => _addOns;
            set
            {
                _addOns = value;
                RaisePropertyChanged(nameof(AddOns));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                EnableBackBtn = !value;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public RelayCommand ViewLoaded
        {
            get => _viewLoaded ?? (_viewLoaded = new RelayCommand(UserControlLoaded));
            set => _viewLoaded = value;
        }

        public RelayCommand ImportFromFile
        {
            get => _importFromFile ?? (_importFromFile = new RelayCommand(SelectFileAndImport));
            set => _importFromFile = value;
        }

        public RelayCommand<object> AddOnSelectionChanged
        {
            get => _addOnSelectionChanged ?? (_addOnSelectionChanged = new RelayCommand<object>(ChangeAddOnSelection));
            set => _addOnSelectionChanged = value;
        }

        /// <summary>
        /// Must be called before the page loads; the file is imported when it loads.
        /// </summary>
        public void UpdateExternalComponentPath(string externalComponentPath)
        {
            _externalComponentPath = externalComponentPath;
        }

        private void UserControlLoaded()
        {
            ShowNavigationView = true;
            EnableNextBtn = false;
            var path = _externalComponentPath;
            _externalComponentPath = string.Empty;
            Task.Factory.StartNew(() => Import(path));
        }

        private void SelectFileAndImport()
        {
            var path = string.Empty;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var openFileDialog = new OpenFileDialog { Filter = "VALVILIA files|*.valvilia|CDS packages|*.package" };
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    path = openFileDialog.FileName;
                }
            });

            if (!string.IsNullOrEmpty(path))
            {
                Task.Factory.StartNew(() => Import(path));
            }
        }

        /// <summary>
        /// With no path only the list is refreshed. An add-on is selected by its file name without
        /// extension once imported; a failed import shows the facade's message.
        /// </summary>
        private void Import(string path)
        {
            IsBusy = true;
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    if (string.Equals(Path.GetExtension(path), CDSPackageExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        ImportAndInstallCDSPackage(path);
                    }
                    else
                    {
                        var result = _facade.ImportExternalComponent(path, true);
                        if (!string.IsNullOrEmpty(result))
                        {
                            PopUp.Info(result);
                        }
                        else
                        {
                            _facade.SelectComponent(_facade.GetSelectedVersion().Label, Path.GetFileNameWithoutExtension(path), false);
                        }
                    }
                }

                // Without a selected product there is nothing to list.
                if (_facade.GetSelectedVersion() == null)
                {
                    StateService.SwitchState<LandingViewModel>();
                    return;
                }

                UpdateAddOns();
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.ToString());
                PopUp.Error(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The package is imported for the selected product, then its licence is shown; this waits
        /// until the licence page has installed the package or was left, and comes back here.
        /// </summary>
        private void ImportAndInstallCDSPackage(string path)
        {
            var selectedVersion = _facade.GetSelectedVersion();
            _facade.ImportCDSPackage(path, selectedVersion.Name, new Version(selectedVersion.Version), selectedVersion.Label);

            var eulaViewModel = SimpleIoc.Default.GetInstance<EulaViewModel>();
            eulaViewModel.IsCDSPackage = true;
            eulaViewModel.CDSPackageLabel = Path.GetFileNameWithoutExtension(path);
            CDSPackageEulaWaitHandle.Reset();
            StateService.State = eulaViewModel;
            CDSPackageEulaWaitHandle.WaitOne();
            StateService.State = this;
        }

        private void UpdateAddOns()
        {
            AddOns = new ObservableCollection<AddOnEntry>(_facade.GetAvailableComponents().Where(component => component.IsAddOn).Select(addOn => new AddOnEntry(addOn)));
            EnableNextBtn = _facade.IsExecutionPossible();
        }

        /// <summary>
        /// A checked add-on is selected for installation (or kept), an unchecked one unselected
        /// (uninstalled when it is installed).
        /// </summary>
        private void ChangeAddOnSelection(object parameter)
        {
            if (!(parameter is AddOnEntry addOn))
            {
                return;
            }

            var label = _facade.GetSelectedVersion().Label;
            if (addOn.IsChecked)
            {
                _facade.SelectComponent(label, addOn.Component.Label, false);
            }
            else
            {
                _facade.UnselectComponent(label, addOn.Component.Label);
            }

            EnableNextBtn = _facade.IsExecutionPossible();
        }

        protected override void NavigateNext()
        {
            EnableNextBtn = false;
            IsBusy = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    _facade.ExecuteComponents();
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.ToString());
                    PopUp.Error(SharedStrings.InstallationWasNotSuccessful + " " + ex.Message);
                    StateService.SwitchState<RecoveryComponentViewModel>();
                }

                IsBusy = false;
            });
        }

        protected override void NavigateCancel()
        {
            _facade.CleanUpSelection();
            base.NavigateCancel();
        }

        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<AddOnViewModel>();
        }
    }

    /// <summary>
    /// One add-on row; checked means the add-on is to be present after execution.
    /// </summary>
    public class AddOnEntry : ViewModelBase
    {
        public AddOnEntry(ComponentInfoDto component)
        {
            Component = component;
            IsChecked = (component.IsInstalled || component.IsInstall) && !component.IsUninstall;
        }

        public ComponentInfoDto Component { get; }

        public bool IsChecked { get; set; }
    }
}
