/*
 * Drives the product and version selection page of an installer wizard. It loads a product list
 * from a chosen source (the online default path, a local folder picked with a file dialog, or a
 * drive), fills the product and version lists, works out which product is already installed, and
 * on Next either installs, customizes, adds on or uninstalls by switching the wizard state.
 * Property setters raise change notifications, and the change handler reacts by property name on
 * background tasks. Any change to a bound collection goes through the application dispatcher. The
 * two installation types split the flow: ProductFile picks a source from the source list, while
 * Installation works on an installed product through the installed-product source list. A
 * one-second timer keeps the wait label and busy state in step with server reachability.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Logging;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.Installer.Engine;
using JaldeMex.Utilities;
using SoMachineWebInstaller.Translations;
using SoMachineWebInstaller.WindowPopUp;
using SoMachineWebInstaller.Helper;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxResult = JaldeMex.Installer.Engine.Component.MessageBoxResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
namespace SoMachineWebInstaller.ViewModels
{
  public class InstallProductsViewModel : StateViewModel
  {
    #region Fields

    /// <summary>
    /// Root folder for per-product-label repositories, built by appending a label, e.g.
    /// WorkingDirectory + "Label" gives "...\WebInstaller\Label" because the constant already ends
    /// in a separator; a SelectedVersions subfolder holds cached copies by label.
    /// </summary>
    private const string WorkingDirectory = "C:\\ProgramData\\JaldeMex\\WebInstaller\\";

    private readonly DatabaseBaseService _databaseService;

    private readonly IDownloadService _downloadManagerService;

    private readonly IProductHandler _productHandler;

    private readonly IProductService _productService;

    private readonly DrivesDetector _drivesDetector;

    private RelayCommand<object> _action;

    private RelayCommand _openReleaseNotes;

    private bool _isBusy;

    private bool _showSourceList;

    /// <summary>
    /// Created in UserControlLoaded with a one-second interval; each tick calls UpdateUiVisibilty.
    /// It is stopped by Cleanup, NavigateBack and NavigateNext, and restarted by UpdateView.
    /// </summary>
    private DispatcherTimer _statusTimer;

    /// <summary>
    /// When true, choosing a Download installed-product source skips the file dialog and shows the
    /// product's recorded installation path instead. UpdateInstalledProductSource sets it from the
    /// product's source mode, the dialog branch sets it after running, and ChangeInstallationPath
    /// or any non-Download choice clears it.
    /// </summary>
    private bool _updateSourceModeInSlient;

    /// <summary>
    /// Plain field, so no change notification; holds the command parameter text. The code compares
    /// it with "AddOn", "Customize Product" and "Uninstall Product", and NavigateNext treats null
    /// the same as "Customize Product".
    /// </summary>
    public string SelectedAction;

    private ObservableCollection<IVersion> _versionList;

    private ObservableCollection<IProduct> _productList;

    private ObservableCollection<Source> _sourceList;

    private ObservableCollection<Source> _installedProductSourceList;

    /// <summary>
    /// Registered with BindingOperations.EnableCollectionSynchronization for the installed-product
    /// source list, so the WPF binding system locks on this object when it reads that collection.
    /// </summary>
    private readonly object _lock = new object();

    private bool _showOfflineMediumSelectedPath;

    private bool _isDifferentBuildInstalled;

    private bool _isCustomInstallation;

    private bool _showInstalledProductSourceList;

    private bool _isInstalledVersionSelected;

    private bool _disableCustomActions;

    private Source _selectedSource;

    private Source _installedProductSource;

    private RelayCommand _selectPath;

    private RelayCommand _customization;

    private RelayCommand _modifyExistedSoftware;

    private IProduct _selectedProduct;

    private IVersion _selectedVersion;

    /// <summary>
    /// Installed product record picked by CheckIfAlreadyProductIsInstalled; ModifyInstalledSoftware
    /// passes its Label on.
    /// </summary>
    private InstallerProductConfigurationDTO _installedProducInfo;

    private string _offlineMediumSourcePathType;

    private string _offlineMediumSourcePath;

    private RelayCommand _downloadHelpCommand;

    /// <summary>
    /// True only when another installed version of the selected product was found; the setter
    /// raises a notification on every assignment, even when the value is unchanged.
    /// </summary>
    public bool IsDifferentBuildInstalled
    {
      get
      {
        return this._isDifferentBuildInstalled;
      }
      set
      {
        this._isDifferentBuildInstalled = value;
        this.RaisePropertyChanged("IsDifferentBuildInstalled");
      }
    }

    #endregion Fields

    /// <summary>
    /// Unregistering from SimpleIoc means the next GetInstance builds a fresh view model. The timer
    /// exists here because the constructor creates it through UserControlLoaded.
    /// </summary>
    public override void Cleanup()
    {
      SimpleIoc.Default.Unregister<InstallProductsViewModel>();
      this._statusTimer.Stop();
      base.PropertyChanged -= InstallProductsViewModel_PropertyChanged;
    }

    #region Properties

    /// <summary>
    /// Built on first access; ActionChanged stores the parameter's ToString as SelectedAction.
    /// </summary>
    public RelayCommand<object> CustomActionChanged
    {
      get
      {
        return this._action
                   ?? (this._action = new RelayCommand<object>(
                                        ActionChanged, false));
      }
      set
      {
        this._action = value;
      }
    }

    public RelayCommand OpenReleaseNotes
    {
      get
      {
        return this._openReleaseNotes
                   ?? (this._openReleaseNotes = new RelayCommand(ReleaseNotes, false));
      }
      set
      {
        this._openReleaseNotes = value;
      }
    }

    private void ReleaseNotes()
    {
      var path = this._productService.SelectedVersion != null
                 && this._productService.SelectedVersion.Version
                 < new Version("1.1.0.0")
                   ? Path.Combine(
                     Path.GetDirectoryName(
                       Assembly.GetCallingAssembly().Location),
                     "Release Documents",
                     "ReleaseNotes")
                   : this._productService.GetReleaseNotesPath();
      
      // A missing folder does nothing and shows no message.
      if (Directory.Exists(path))
      {
        // UseShellExecute lets the shell open the folder instead of trying to run it as a program.
        var proc = new Process
                     {
                       StartInfo = { FileName = path, UseShellExecute = true }
                     };
        proc.Start();
      }
    }

    public bool ShowInstalledProductSourceList
    {
      get
      {
        return this._showInstalledProductSourceList;
      }
      set
      {
        this._showInstalledProductSourceList = value;
        this.RaisePropertyChanged("ShowInstalledProductSourceList");
      }
    }

    public ObservableCollection<Source> SourceList
    {
      get
      {
        return this._sourceList;
      }
      set
      {
        this._sourceList = value;
        this.RaisePropertyChanged("SourceList");
      }
    }

    public ObservableCollection<Source> InstalledProductSourceList
    {
      get
      {
        return this._installedProductSourceList;
      }
      set
      {
        this._installedProductSourceList = value;
        this.RaisePropertyChanged("InstalledProductSourceList");
      }
    }

    public ObservableCollection<IProduct> ProductList
    {
      get
      {
        return this._productList;
      }
      set
      {
        this._productList = value;
        this.RaisePropertyChanged("ProductList");
      }
    }

    public ObservableCollection<IVersion> VersionList
    {
      get
      {
        return this._versionList;
      }
      set
      {
        this._versionList = value;
        this.RaisePropertyChanged("VersionList");
      }
    }

    public bool ShowOfflineMediumSelectedPath
    {
      get
      {
        return this._showOfflineMediumSelectedPath;
      }
      set
      {
        this._showOfflineMediumSelectedPath = value;
        this.RaisePropertyChanged("ShowOfflineMediumSelectedPath");
      }
    }

    public bool ShowSourceList
    {
      get
      {
        return this._showSourceList;
      }
      set
      {
        this._showSourceList = value;
        this.RaisePropertyChanged("ShowSourceList");
      }
    }

    public bool IsBusy
    {
      get
      {
        return this._isBusy;
      }
      set
      {
        // Raises a notification only on an actual change, so repeated true assignments during
        // loading stay quiet.
        if (this._isBusy == value)
        {
          return;
        }
        this._isBusy = value;
        this.RaisePropertyChanged("IsBusy");
      }
    }

    public bool IsInstalledVersionSelected
    {
      get
      {
        return this._isInstalledVersionSelected;
      }
      set
      {
        this._isInstalledVersionSelected = value;
        this.RaisePropertyChanged("IsInstalledVersionSelected");
      }
    }

    public bool IsCustomInstallation
    {
      get
      {
        return this._isCustomInstallation;
      }
      set
      {
        this._isCustomInstallation = value;
        this.RaisePropertyChanged("IsCustomInstallation");
      }
    }

    public bool DisableCustomActions
    {
      get
      {
        return this._disableCustomActions;
      }
      set
      {
        this._disableCustomActions = value;
        this.RaisePropertyChanged("DisableCustomActions");
      }
    }

    public string OfflineMediumSourcePathType
    {
      get
      {
        return this._offlineMediumSourcePathType;
      }
      set
      {
        this._offlineMediumSourcePathType = value;
        this.RaisePropertyChanged("OfflineMediumSourcePathType");
      }
    }

    public RelayCommand SelectLocalSourcePath
    {
      get
      {
        return this._selectPath
               ?? (this._selectPath = new RelayCommand(ChangeInstallationPath, false));
      }
      set
      {
        this._selectPath = value;
      }
    }

    public Source SelectedSource
    {
      get
      {
        return this._selectedSource;
      }
      set
      {
        // Ignores null or nameless sources and the same instance. A new but equal Source still
        // passes, which ChangeInstallationPath relies on to rerun the folder dialog.
        if (value?.Name == null)
        {
          return;
        }
        if (ReferenceEquals(this._selectedSource, value))
        {
          return;
        }
        this._selectedSource = value;
        RaisePropertyChanged("SelectedSource");
      }
    }

    public Source InstalledProductSource
    {
      get
      {
        return this._installedProductSource;
      }
      set
      {
        if (value == null)
        {
          return;
        }

        // Changes are ignored until an action is chosen and for the uninstall action. So the
        // First() assignment in SelectedVersionPropertyChanged has no effect while no action is
        // selected; with "AddOn" it is taken.
        if (this.SelectedAction == null || this.SelectedAction != null && this.SelectedAction == "Uninstall Product")
        {
          return;
        }

        if (ReferenceEquals(this._installedProductSource, value))
        {
          return;
        }

        this._installedProductSource = value;
        this.RaisePropertyChanged("InstalledProductSource");
      }
    }

    public string OfflineMediumSourcePath
    {
      get
      {
        return this._offlineMediumSourcePath;
      }
      set
      {
        if (this._offlineMediumSourcePath == value)
        {
          return;
        }
        this._offlineMediumSourcePath = value;
        this.RaisePropertyChanged("OfflineMediumSourcePath");
      }
    }

    public IProduct SelectedProduct
    {
      get
      {
        return this._selectedProduct;
      }
      set
      {
        // Rejects null and Id-less products, so FirstOrDefault returning null leaves the previous
        // selection in place.
        if (value == null || value.Id == null)
        {
          return;
        }
        if (ReferenceEquals(this._selectedProduct, value))
        {
          return;
        }
        this._selectedProduct = value;
        RaisePropertyChanged("SelectedProduct");
      }
    }

    public IVersion SelectedVersion
    {
      get
      {
        return this._selectedVersion;
      }
      set
      {
        // Same guard as SelectedProduct: a null or Id-less version keeps the previous selection.
        if (value == null || value.Id == null)
        {
          return;
        }
        if (ReferenceEquals(this._selectedVersion, value))
        {
          return;
        }
        this._selectedVersion = value;
        this.RaisePropertyChanged("SelectedVersion");
      }
    }

    public InstallerProductConfigurationDTO InstalledProductInfo
    {
      get
      {
        return this._installedProducInfo;
      }
      set
      {
        // A null assignment keeps the earlier record, so the value can outlive a change of
        // product.
        if (value == null)
        {
          return;
        }
        if (ReferenceEquals(this._installedProducInfo, value))
        {
          return;
        }
        this._installedProducInfo = value;
        this.RaisePropertyChanged("InstalledProductInfo");
      }
    }

    #endregion Properties

    /// <summary>
    ///   Initializes a new instance of the InstallProductsViewModel class.
    /// </summary>
    public InstallProductsViewModel(
      IProductService productService,
      DatabaseBaseService databaseService,
      IProductHandler productHandler,
      IDownloadService downloadManagerService)
    {
      this._productService = productService;
      this._databaseService = databaseService;
      this._productHandler = productHandler;
      this._downloadManagerService = downloadManagerService;
      this._drivesDetector = new DrivesDetector();
      this.ShowNavigationView = true;
      // A reachable server shows "updating product list"; otherwise "trying to connect", which the
      // timer refreshes every second.
      this.WaitLabelStatus = this._downloadManagerService.GetServerResponse()
                              ? SharedStrings.UpdatingProductList
                              : SharedStrings.TryToConnectCloudServer;
      // UserControlLoaded is async void, so the constructor returns at its first await while the
      // background load goes on.
      UserControlLoaded();
    }

    #region Methods

    private void UpdateSourceList()
    {
      Application.Current.Dispatcher.Invoke(
        delegate
          {
            this.SourceList =
              new ObservableCollection<Source>(this._productService.SourceList);

            if (
              this._productService.InstallationType
              == InstallationType.Installation)
            {
              UpdateInstallProductSourceList(
                this._productHandler.AvailableProducts.Products.ElementAt(0).Key);
            }
            else
            {
              this.SelectedSource = 
                this.SourceList.First();
            }
          });
    }

    private string SourceTypeConverter(string path)
    {
      // Maps an installation path to a source display name: the default online path gives the
      // Cloud name, a path found in the source list (full-path compare) gives the path itself, and
      // anything else gives the Download name. E.g. "D:\" present in the list stays "D:\"; an
      // unlisted "E:\Media" becomes "Download".
      var sourcesUris = this._productService.SourceList;

      // The default-path comparison ignores case, but the source-list match uses plain == on full
      // paths, which is case-sensitive.
      if (!string.Equals(
        Path.GetFullPath(path),
        Path.GetFullPath(this._productService.DefaultPathUri.LocalPath),
        StringComparison.CurrentCultureIgnoreCase))
      {
        return sourcesUris.Count(x => Path.GetFullPath(x.Name) == Path.GetFullPath(path))
               == 0
                 ? SourceMode.Download.ToString()
                 : path;
      }
      return SourceMode.Cloud.ToString();
    }

    private void InstallProductsViewModel_PropertyChanged(
      object sender,
      System.ComponentModel.PropertyChangedEventArgs e)
    {
      // The work runs on a thread-pool task and the returned task is not awaited, so the setter
      // that raised the event returns at once. Each property name is checked on its own.
      Task.Factory.StartNew(async () =>
      {
        // Custom installation ignores SelectedSource, because its sources come from
        // InstalledProductSource.
        if (e.PropertyName.Equals("SelectedSource") && !this.IsCustomInstallation)
          {
            await SelectedSourcePropertyChanged();
          }

          if (e.PropertyName.Equals("InstalledProductSource"))
          {
            InstalledProductSourcePropertyChanged();
          }

          if (e.PropertyName.Equals("SelectedProduct"))
          {
            // In Installation mode, when the service's selected version label differs from this
            // view model's selected version, the per-label working folder is reloaded before the
            // version list is rebuilt.
            if (this._productService.InstallationType
                == InstallationType.Installation
                && this._productService.SelectedProduct != null)
            {
              if (this._productService.SelectedVersion.ProductLabel
                  != this.SelectedVersion?.ProductLabel
                  && this.SelectedVersion != null)
              {
                await UpdateInstalledComponentsView(
                  this.SelectedVersion.ProductLabel);
              }
            }

            UpdateVersionList();
          }

          if (e.PropertyName.Equals("SelectedVersion"))
          {
            SelectedVersionPropertyChanged();
          }
      });
    }

    /// <summary>
    /// Cloud reloads from the default path; Download runs the folder dialog and counts as valid
    /// only for a valid product folder; any other mode loads from the drive and counts as valid.
    /// Cloud leaves isValidProduct false, because UpdateService already rebuilds the product list
    /// for non-Installation types.
    /// </summary>
    private async Task SelectedSourcePropertyChanged()
    {
      var isValidProduct = false;

      // Cleared later by DisableStatus through UpdateView, or by UpdateService on a download
      // error.
      this.IsBusy = true;

      if (this.SelectedSource.SourceModeType != SourceMode.Cloud)
      {
        EnableStatus(false);

        if (this.SelectedSource.SourceModeType == SourceMode.Download)
        {
          isValidProduct = await UpdateProductService_LocalFolder();
        }
        else
        {
          await UpdateProductService_Drive();
          isValidProduct = true;
        }
      }
      else
      {
        await UpdateProductService_Online();
      }

      if (isValidProduct)
      {
        UpdateProductList();
      }
    }
    
    private void InstalledProductSourcePropertyChanged()
    {
      // With no product selected, the product list is rebuilt instead.
      if (SelectedProduct?.Id != null)
      {
        if (this.InstalledProductSource.SourceModeType == SourceMode.Download)
        {
          if (!this._updateSourceModeInSlient)
          {
            // The dialog must run on the UI thread. The offline path row is shown even when the
            // dialog is cancelled.
            Application.Current.Dispatcher.Invoke(
              delegate
              {
                OpenDialog(out var dlg, out var result);

                this.ShowOfflineMediumSelectedPath = true;

                if (result != DialogResult.OK)
                {
                  return;
                }

                // The chosen ProductList.sepl's folder must contain "<product
                // id>\<specification>". If that file is missing, nothing more happens and the path
                // stays as it was.
                if (File.Exists(
                  Path.Combine(
                    Directory.GetParent(dlg.FileName).FullName,
                    this.SelectedProduct.Id,
                    this.SelectedVersion.ProductSpecification)))
                {
                  // Besides the specification file, every component it lists must be present;
                  // otherwise a warning is shown and the selection returns to the product's
                  // recorded source.
                  if (Utility.IsDestinationPathContainsAllComponents(
                    this.SelectedVersion.ProductSpecification,
                    Directory.GetParent(dlg.FileName).FullName,
                    this.SelectedProduct.Id))
                  {
                    // The label passes through Select and ends at Change once the path is set.
                    this.OfflineMediumSourcePathType =
                      InstallProductStrings.SelectSourcePath;
                    this.OfflineMediumSourcePath = Directory.GetParent(dlg.FileName).FullName;

                    this.OfflineMediumSourcePathType =
                      InstallProductStrings.ChangeSourcePath;
                  }
                  else
                  {
                    PopUp.Warning(
                      InstallProductStrings.WarningMessageForOfflineMedium,
                      MessageBoxOption.ok,
                      PopUpType.MessageBox);

                    UpdateInstalledProductSource();
                  }
                }
              });
            // Set after the dialog, so a later Download selection uses the recorded path until
            // ChangeInstallationPath clears the flag.
            this._updateSourceModeInSlient = true;
          }
          else
          {
            this.ShowOfflineMediumSelectedPath = true;

            this.OfflineMediumSourcePathType =
              InstallProductStrings.SelectSourcePath;

            // Silent mode reads the installation path of the product stored under the selected
            // version's label.
            this.OfflineMediumSourcePath = this._productHandler.AvailableProducts
              .Products[this.SelectedVersion.ProductLabel].InstallationPath;
          }
        }
        else
        {
          // Any non-Download source ends silent mode and hides the offline path row.
          this._updateSourceModeInSlient = false;
          this.ShowOfflineMediumSelectedPath = false;
        }
      }
      else
      {
        UpdateProductList();
      }
    }

    private void SelectedVersionPropertyChanged()
    {
      if (this._productService.InstallationType == InstallationType.Installation)
      {
        // StartNew with an async lambda yields a Task<Task>; Unwrap gives the inner task, so Wait
        // blocks until UpdateService has finished rather than only until its first await.
        Task.Factory.StartNew(async () =>
        {
          await UpdateService(Path.Combine(
            WorkingDirectory,
            this.SelectedVersion.ProductLabel));
        }).Unwrap().Wait();

        // If the specification files are still unavailable, the view is reset and version handling
        // stops here.
        if (!IsBasicProductSpecificationFilesExistsOrNot())
        {
          UpdateView();
          return;
        }
      }

      this.EnableNextBtn = false;

      if (this.SelectedVersion?.Name != null)
      {
         StateViewModel.StateService.MainWindowTitle = 
           SharedStrings.SoMachineTitle;
       }

      this.IsBusy = true;

      if (this.SelectedProduct?.Id != null)
      {
        if (this.SelectedVersion?.Name != null)
        {
          // Only an installed version in ProductFile mode marks the installed version as selected.
          if (this.SelectedVersion != null && this.SelectedVersion.IsInstalled
              && this._productService.InstallationType
              == InstallationType.ProductFile)
          {
            this.IsInstalledVersionSelected = true;
          }
          else
          {
            this.IsInstalledVersionSelected = false;
          }

          // On failure IsMinRequirementFullFilled has already reset the view and re-enabled Next.
          if (!IsMinRequirementFullFilled())
          {
            return;
          }

          // The service is built for this product and version before the Next state and
          // installed-source list are worked out.
          this._productService.CreateService(this.SelectedProduct, this.SelectedVersion);

          UpdateNextBtnVisibilty();

          if (this._productService.InstallationType == InstallationType.Installation)
          {
            UpdateInstalledProductSourceList();

            // AddInstalledProductSources adds the recorded installation path first and drives are
            // appended after it, so First() is that recorded source.
            this.InstalledProductSource = this.InstalledProductSourceList.First();
          }

          CheckIfAlreadyProductIsInstalled();
        }
      }

      UpdateView();
    }

    /// <summary>
    /// Asks the product handler whether the installed base meets the version's minimum installed
    /// version. On failure it shows an error, resets the view and re-enables Next. It runs both on
    /// version selection and in NavigateNext.
    /// </summary>
    private bool IsMinRequirementFullFilled()
    {
      if (this._productHandler.IsProductMinRequirementFullFilled(
        this.SelectedVersion.MeiMinimumInstalledVersion))
      {
        return true;
      }

      PopUp.Error(
        InstallProductStrings.MEINotSupportedError,
        MessageBoxOption.ok,
        PopUpType.MessageBox);
      UpdateView();
      this.EnableNextBtn = true;
      return false;
    }

    private bool IsComputerArchitectureSuitable()
    {
      // Installed versions skip the architecture check.
      if (this.SelectedVersion.IsInstalled)
      {
        return true;
      }

      // The component list is checked against whether the OS is 64-bit; a mismatch asks the user,
      // and "yes" continues anyway.
      if (this._productHandler.IsComputerArchitectureSuitable(
        this._productService.ProductComponentList.ComponentList,
        Environment.Is64BitOperatingSystem))
      {
        return true;
      }

      bool isCpmpatible;

      if (PopUp.Warning(
            InstallProductStrings.ComputerArchitectureNotSuitableWarning,
            MessageBoxOption.yesNo,
            PopUpType.MessageBox) == MessageBoxResult.yes)
      {
        isCpmpatible = true;
      }
      else
      {
        isCpmpatible = false;
      }

      // Reached only on the warning path: the view is reset and Next re-enabled whatever the
      // answer.
      UpdateView();
      this.EnableNextBtn = true;
      return isCpmpatible;
    }

    private void UpdateNextBtnVisibilty()
    {
      // ProductFile enables Next only for a version that is not yet installed; Installation
      // enables it once an action is chosen. Other types leave Next unchanged.
      switch (this._productService.InstallationType)
      {
        case InstallationType.ProductFile:
          this.EnableNextBtn = !this.SelectedVersion.IsInstalled;
          break;
        case InstallationType.Installation:
          if (this.SelectedAction == null)
          {
            this.EnableNextBtn = false;
            return;
          }

          this.EnableNextBtn = true;
          break;
      }
    }

    private bool IsBasicProductSpecificationFilesExistsOrNot()
    {
      // Ten 5 ms sleeps block the calling thread for about 50 ms before the file system is read;
      // through ActionChanged that thread is the UI thread.
      for (var i = 0; i < 10; ++i)
      {
        System.Threading.Thread.Sleep(5);
      }

      var localRespository = this._productService.LocalRepositoryPathUri.LocalPath;

      if (this.SelectedVersion != null)
      {
        // The repository needs its folder, a ProductList.sepl, and "<product id>\<specification>";
        // when all three exist the method returns true without downloading.
        if (!Directory.Exists(localRespository)
            || !File.Exists(
              $"{localRespository}\\ProductList.sepl") || !File
              .Exists(
                $"{localRespository}\\{this.SelectedProduct.Id}\\{this.SelectedVersion.ProductSpecification}"))
        {
          var message = InstallProductStrings.SpecificationFilesNotAvailable;

          if (this._downloadManagerService.GetServerResponse())
          {
            // A version that the server does not have ends the check with false and no message.
            var validSelectedVersion = IsSelectedVersionExistOnServer();

            if (!validSelectedVersion)
            {
              return false;
            }

            this.IsBusy = true;

            // Cached copy of this version, kept under the SelectedVersions subfolder by label.
            var sourcePath = WorkingDirectory + "\\SelectedVersions\\"
                             + this.SelectedVersion.ProductLabel;

            if (Directory.Exists(sourcePath))
            {
              if (Directory.Exists(
                WorkingDirectory + this.SelectedVersion.ProductLabel))
              {
                // The per-label working folder is deleted recursively before the cache is copied
                // into the local repository path; this branch returns without reloading any lists.
                Directory.Delete(
                  WorkingDirectory + this.SelectedVersion.ProductLabel,
                  true);
              }

              Utility.CopyFilesRecursively(sourcePath, localRespository);
              
              return true;
            }

            // CreateService runs first. Its continuation then replaces the per-label folder with
            // the cached copy when that copy exists. Wait() blocks until both parts finish,
            // including the async continuation, and surfaces its exceptions.
            Task.Factory.StartNew(() =>
            {
              this._productService.CreateService(
                this.SelectedProduct,
                this.SelectedVersion);
            }).ContinueWith(async result =>
            {
              if (Directory.Exists(sourcePath))
              {
                if (Directory.Exists(
                  WorkingDirectory + this.SelectedVersion.ProductLabel))
                {
                  Directory.Delete(
                    WorkingDirectory + this.SelectedVersion.ProductLabel,
                    true);
                }

                Utility.CopyFilesRecursively(sourcePath, localRespository);
              }

              // The per-label folder is reloaded and the service built again so they match what
              // was just copied.
              await UpdateInstalledComponentsView(
                this.SelectedVersion.ProductLabel);

              this._productService.CreateService(
                this.SelectedProduct,
                this.SelectedVersion);

              this.IsBusy = false;
            }).Unwrap().Wait();
          }
          else
          {
            // With no server and no local files, the user gets an error and the wizard returns to
            // the landing state.
            PopUp.Error(
              message,
              MessageBoxOption.ok,
              PopUpType.MessageBox);

            StateViewModel.StateService.SwitchState<LandingViewModel>();
            this.IsBusy = false;

            return false;
          }
        }
      }
      else
      {
        // A null selected version counts as missing files.
        return false;
      }

      return true;
    }

    /// <summary>
    /// Installed versions only: each drive holding "&lt;id&gt;\&lt;specification&gt;" with all its
    /// components, and not already listed (full-path compare), is added as a DriveFolder source.
    /// The dispatcher keeps the bound collection change on the UI thread.
    /// </summary>
    private void UpdateInstalledProductSourceList()
    {
      Application.Current.Dispatcher.Invoke(
        delegate
        {
          if (!this.SelectedVersion.IsInstalled)
          {
            return;
          }
          foreach (var drive in Utility.GetDrives())
          {
            if (File.Exists(
                  $"{drive}\\{this.SelectedProduct.Id}\\{this.SelectedVersion.ProductSpecification}")
                && Utility.IsDestinationPathContainsAllComponents(
                  this.SelectedVersion.ProductSpecification,
                  drive,
                  this.SelectedProduct.Id) && this.InstalledProductSourceList.Count(
                  x => Path.GetFullPath(x.Name) == Path.GetFullPath(drive))
                == 0)
            {
              this.InstalledProductSourceList.Add(new Source(drive, SourceMode.DriveFolder));
            }
          }
        });
    }

    private async Task UpdateInstalledComponentsView(string productLabel)
    {
      // Shows status and hides the offline path, then reloads from WorkingDirectory +
      // productLabel.
      EnableStatus(false);

      this.ShowOfflineMediumSelectedPath = false;

      await
        UpdateOfflineMedium(
          WorkingDirectory + productLabel);
    }

    /// <summary>
    /// Clears the wait label and busy flag, sets DisableCustomActions, and restarts the status
    /// timer.
    /// </summary>
    private void UpdateView()
    {
      DisableStatus();
      this.DisableCustomActions = true;
      this._statusTimer.Start();
    }

    private void AddInstalledProductSources(string productLabel)
    {
      // The installed record is looked up by label before the list is rebuilt.
      var selectedProduct = this._productHandler.AvailableProducts.Products[productLabel];
      
      Application.Current.Dispatcher.Invoke(
        delegate
        {
          this.InstalledProductSourceList.Clear();

          // The list is rebuilt as: the recorded installation path (named by SourceTypeConverter),
          // then a browse entry if no Download entry exists yet, then "Online" if no Cloud entry
          // exists. E.g. a recorded path with Download mode gives two entries: that path and
          // "Online".
          this.InstalledProductSourceList.Add(
                    new Source(
                      SourceTypeConverter(selectedProduct.InstallationPath),
                      this._productService.GetProductSourceMode(
                        selectedProduct.InstallationPath)));

          if (this.InstalledProductSourceList.Count(x => x.SourceModeType == SourceMode.Download) == 0)
          {
            this.InstalledProductSourceList.Add(
              new Source(InstallProductStrings.BrowseFromLocalOrNetworkFolder,
                SourceMode.Download));
          }

          if (this.InstalledProductSourceList.Count(x => x.SourceModeType == SourceMode.Cloud) == 0)
          {
            this.InstalledProductSourceList.Add(new Source("Online", SourceMode.Cloud));
          }
        });
    }

    private void UpdateProductList()
    {
      // Custom installation keeps its own product list, so nothing is rebuilt here.
      if (!this.IsCustomInstallation)
      {
        Application.Current.Dispatcher.Invoke(
          delegate
            {
              // The old collection is emptied before being replaced, so views still bound to it
              // see it cleared.
              this.ProductList?.Clear();

              this.ProductList =
                new ObservableCollection<IProduct>(
                  this._productService.AvailableProducts);

              if (this.ProductList.Count > 0)
              {
                EnableStatus(false);
                // Selecting the first product raises SelectedProduct, and the change handler then
                // builds the version list.
                this.SelectedProduct = this.ProductList.First();
              }
              else
              {
                ResetProductAndVersionList();
              }
            });
      }
    }

    private void ResetProductAndVersionList()
    {
      // Clears path, both lists and Next. The product is replaced with an empty product object,
      // which the setter rejects if its Id is null.
      Application.Current.Dispatcher.Invoke(
        delegate
          {
            this.OfflineMediumSourcePath = string.Empty;
            this.ProductList = new ObservableCollection<IProduct>();
            this.VersionList = new ObservableCollection<IVersion>();
            this.SelectedProduct = new SapProduct();
            this.EnableNextBtn = false;
          });
    }

    /// <summary>
    /// The path is shown first, then the service is reloaded; the label switches to Change only
    /// after the reload finishes.
    /// </summary>
    private async Task UpdateOfflineMedium(string localRepoistoryPath)
    {
      this.OfflineMediumSourcePath = localRepoistoryPath;
      await UpdateService(localRepoistoryPath);
      this.OfflineMediumSourcePathType =
        InstallProductStrings.ChangeSourcePath;
    }

    private void WarningMessage()
    {
      // The path is cleared before the warning, so the field is already empty behind the popup.
      this.OfflineMediumSourcePath = string.Empty;
      PopUp.Warning(
        InstallProductStrings.WarningMessageForOfflineMedium,
        MessageBoxOption.ok,
        PopUpType.MessageBox);
    }

    #endregion Methods

    /// <summary>
    /// Only in Cloud mode and only when the specification file is missing locally: the label is set
    /// and the local repository reloaded.
    /// </summary>
    public async Task OnlineRefresh()
    {
      if (this._productService.SourceMode == SourceMode.Cloud
          && !VerifyProductSpecificationFileExistsOrNot())
      {
        UpdateLabel();
        await UpdateService(this._productService.LocalRepositoryPathUri.LocalPath);
      }
    }

    public void UpdateUiVisibilty()
    {
      // The first condition also requires a server response, so the check passes only when the
      // server answers and both product Name and version Id are set; a local specification file
      // alone is not enough. Otherwise the connecting status is shown on every tick.
      if (this.SelectedSource?.SourceModeType == SourceMode.Cloud
          || this.InstalledProductSource?.SourceModeType == SourceMode.Cloud)
      {
        if ((this._downloadManagerService.GetServerResponse()
             || VerifyProductSpecificationFileExistsOrNot())
            && (this._downloadManagerService.GetServerResponse()
                && (this.SelectedProduct?.Name != null && this.SelectedVersion?.Id != null)))
        {
          return;
        }

        EnableStatus(true);
        return;
      }

      // Outside cloud mode, a missing product or version shows the updating status.
      if (this.SelectedProduct?.Name == null || this.SelectedVersion?.Id == null)
      {
        EnableStatus(false);
      }
    }

    private void DisableStatus()
    {
      this.WaitLabelStatus = string.Empty;

      this.IsBusy = false;
    }

    private void EnableStatus(bool updateInternetConnectionStatus)
    {
      // Busy and Next changes apply only to ProductFile; the label follows the flag in every mode.
      if (this._productService.InstallationType == InstallationType.ProductFile)
      {
        this.IsBusy = true;
      }

      this.WaitLabelStatus = updateInternetConnectionStatus
                               ? SharedStrings.TryToConnectCloudServer
                               : SharedStrings.UpdatingProductList;

      if (this._productService.InstallationType == InstallationType.ProductFile)
      {
        this.EnableNextBtn = false;
      }
    }

    public void ChangeInstallationPath()
    {
      // A new Source each time passes the setter's reference check, so the dialog flow runs again.
      // In Installation mode silent mode is cleared first so the dialog opens, although the setter
      // still ignores the change when no action is chosen or the action is uninstall.
      if (this._productService.InstallationType == InstallationType.ProductFile)
      {
        this.SelectedSource =
          new Source(InstallProductStrings.BrowseFromLocalOrNetworkFolder, SourceMode.Download);
      }
      else
      {
        this._updateSourceModeInSlient = false;

        this.InstalledProductSource = new Source(
          InstallProductStrings.BrowseFromLocalOrNetworkFolder,
          SourceMode.Download);
      }
    }

    public void UpdateVersionList()
    {
      // Re-enables the custom action choices before the versions are rebuilt.
      this.DisableCustomActions = false;

      Application.Current.Dispatcher.Invoke(
        delegate
          {
            // Products without an Id are ignored, such as the empty product set by
            // ResetProductAndVersionList when it gets through.
            if (this.SelectedProduct.Id == null)
            {
              return;
            }
            this.VersionList?.Clear();

            this.VersionList =
              new ObservableCollection<IVersion>(
                this._productService.GetVersionList(this.SelectedProduct));

            if (this.VersionList.Count > 0)
            {
              EnableStatus(false);
              // The first version is selected, which triggers SelectedVersionPropertyChanged
              // through the change handler.
              this.SelectedVersion = this.VersionList.First();

              CheckIfAlreadyProductIsInstalled();
            }
            else
            {
              // With no versions, an empty version object is assigned and the installed-build flag
              // cleared.
              this.SelectedVersion = new SapVersion();
              this.IsDifferentBuildInstalled = false;
            }
          });
    }

    private void CheckIfAlreadyProductIsInstalled()
    {
      Application.Current.Dispatcher.Invoke(
        delegate
          {
            // If the selected version is itself installed, or there are no records, the flag ends
            // false.
            this.IsDifferentBuildInstalled = this.SelectedVersion.IsInstalled;

            if (this.IsDifferentBuildInstalled || this._productHandler.AvailableProducts.Products.Count == 0)
            {
              this.IsDifferentBuildInstalled = false;
              return;
            }

            foreach (var installedProduct in this._productHandler.AvailableProducts.Products)
            {
              // Looks for the first installed record of the same product whose version appears in
              // VersionList. Its info becomes the record whose version string equals the selected
              // version's Version.ToString(), or else the found record. E.g. selected 2.1 not
              // installed and installed 2.0 listed gives flag true and the 2.0 record.
              if (installedProduct.Value.IsInstalled
                  && this.SelectedProduct.Id == installedProduct.Value.Id
                  && this.VersionList.Any(x => x.Version ==
                    new Version(installedProduct.Value.Version)))
              {

                this.InstalledProductInfo =
                  this._productHandler.AvailableProducts.Products.Where(
                  x => x.Value.Version.Equals(this.SelectedVersion.Version.ToString())).Count() > 0
                    ?
                        this._productHandler.AvailableProducts.Products.First(
                      x => x.Value.Version.Equals(this.SelectedVersion.Version.ToString())).Value
                    :
                        installedProduct.Value;

                this.IsDifferentBuildInstalled = true;

                break;
              }
            }

            // No record for this product at all forces the flag back to false.
            if (this._productHandler.AvailableProducts.Products.Count(
                  x => x.Value.Id == this.SelectedProduct.Id) == 0)
            {
              this.IsDifferentBuildInstalled = false;
            }
          });
    }

    private async void UserControlLoaded()
    {
      // Resets flags, starts the status timer, disables Next and sets source-list visibility
      // before any background work.
      this.IsDifferentBuildInstalled = false;
      this.IsBusy = true;
      this._statusTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
      this._statusTimer.Tick += StatusTimerTick;
      this._statusTimer.Start();
      this.EnableNextBtn = false;
      EnableSourceList();
      await Task.Factory.StartNew(async () =>
      {
        if (this.IsCustomInstallation)
        {
          // The first record's label is the product this page customizes when no other label is
          // known.
          var productLabel = this._productHandler.AvailableProducts.Products.ElementAt(0).Key;
          if (this._productService.InstallationType == InstallationType.ProductFile)
          {
            await UpdateService(Path.Combine(
            WorkingDirectory,
            productLabel));
          }
          else
          {
            await UpdateService(Path.Combine(
            WorkingDirectory,
            productLabel));
          }
          this.ShowInstalledProductSourceList = false;
          
          this.ProductList =
                  new ObservableCollection<IProduct>(
                   this._productService.AvailableProducts);

          // If the label's basic info has no Name, the first product is used; a name with no match
          // gives null, which the setter ignores.
          this.SelectedProduct = this._productHandler.GetBasicProductInfo(productLabel).Name == null ?
                                  this.ProductList.First() :
                                  this.ProductList.FirstOrDefault(p => p.Name == this._productHandler.GetBasicProductInfo(productLabel).Name);

          this.VersionList = 
                  new ObservableCollection<IVersion>(
                   this._productService.GetVersionList(this.SelectedProduct));



          // Products with no versions are collected first, then removed on the UI thread.
          var noVersionProducts = new ObservableCollection<IProduct>();

          foreach (var p in this.ProductList)
          {
            if (new ObservableCollection<IVersion>(this._productService.GetVersionList(p)).Count == 0)
            {
                noVersionProducts.Add(p);
            }
          }

          Application.Current.Dispatcher.Invoke(
            delegate
            {
              foreach (var p in noVersionProducts)
              {
                this.ProductList.Remove(p);
              }
            });

          // The first Installed or Partial version ends the loop. A version whose ProductLabel
          // equals productLabel wins if one exists, installed or not; otherwise that first
          // installed version is used. With none, SelectedVersion is left unchanged.
          foreach (var v in this.VersionList)
          {
            if (v.Status == InstallationStatus.Installed || v.Status == InstallationStatus.Partial)
            {
              if (productLabel != null)
              {
                if (this.VersionList.Count(x => x.ProductLabel.Equals(productLabel))
                    > 0)
                {
                  this.SelectedVersion =
                    this.VersionList.First(x => x.ProductLabel.Equals(productLabel));
                  break;
                }
              }

              this.SelectedVersion = v;
              break;
            }
          }
          this.DisableCustomActions = true;
          this.InstalledProductSourceList = new ObservableCollection<Source>();
          // The new collection is registered with the lock so bindings can read it while it is
          // filled.
          BindingOperations.EnableCollectionSynchronization(
                    this._installedProductSourceList, this._lock);
          if (this.SelectedProduct != null)
          {
            // A missing label on the selected version falls back to the first record's key.
            UpdateInstallProductSourceList(
        this.SelectedVersion.ProductLabel ?? this._productHandler.AvailableProducts.Products.ElementAt(0).Key);
          }
        }

        this.ShowOfflineMediumSelectedPath = false;
      });
    }

    /// <summary>
    /// IsCustomInstallation mirrors whether the product handler is in Installation mode. The source
    /// list is only switched on here, never off.
    /// </summary>
    private void EnableSourceList()
    {
      this.IsInstalledVersionSelected = false;
      this.IsDifferentBuildInstalled = false;

      this.IsCustomInstallation =
        this._productHandler.InstallationType == InstallationType.Installation;

      if (this._productHandler.InstallationType == InstallationType.ProductFile)
      {
        this.ShowSourceList = true;
      }
    }

    protected override void NavigateBack()
    {
      // The timer must stop before leaving, or its ticks keep changing this page's status.
      this._statusTimer.Stop();
      base.NavigateBack();
    }

    private void StatusTimerTick(object sender, EventArgs e)
    {
      UpdateUiVisibilty();
    }

    private void ActionChanged(object commandParameter)
    {
      // A null parameter keeps the previous action.
      if (commandParameter != null)
      {
        this.SelectedAction = commandParameter.ToString();
      }

      if (this.SelectedAction == "AddOn"
          || this.SelectedAction == "Customize Product")
      {
        // AddOn and customize need the specification files. If they cannot be found or fetched,
        // Next stays disabled.
        if (!IsBasicProductSpecificationFilesExistsOrNot())
        {
          this.EnableNextBtn = false;
          return;
        }

        this.ShowInstalledProductSourceList = true;
      }
      else
      {
        this.ShowInstalledProductSourceList = false;
      }

      this.EnableNextBtn = true;
      // With no source yet, or an online one, the product's recorded source is selected again.
      if (this.InstalledProductSource == null || this.InstalledProductSource.SourceModeType == SourceMode.Cloud)
      {
        UpdateInstalledProductSource();
      }
    }

    private void UpdateInstalledProductSource()
    {
      // The record under the selected version's label supplies the installation path.
      var selectedProduct = this._productHandler.AvailableProducts.Products[this.SelectedVersion.ProductLabel];

      var model = new Source(
        SourceTypeConverter(selectedProduct.InstallationPath),
        this._productService.GetProductSourceMode(selectedProduct.InstallationPath));

      // A Download-mode record turns silent mode on, so selecting it shows the recorded path
      // without a dialog.
      this._updateSourceModeInSlient =
        this._productService.GetProductSourceMode(selectedProduct.InstallationPath)
        == SourceMode.Download;

      // Only an entry with the same display name is selected, raising the change handler; without
      // a match nothing changes.
      if (this.InstalledProductSourceList.Count(x => x.Name == model.Name) > 0)
      {
        this.InstalledProductSource = this.InstalledProductSourceList.First(x => x.Name == model.Name);
      }
    }

    protected override void NavigateNext()
    {
      // Both checks run on the calling thread before the busy state is set and may show popups.
      if (!IsMinRequirementFullFilled())
      {
        return;
      }

      if (!IsComputerArchitectureSuitable())
      {
        return;
      }

      this._statusTimer.Stop();
      this.IsBusy = true;
      this.EnableNextBtn = false;

      Task.Factory.StartNew(() =>
        {
          // Null or customize: Cloud with ProductFile checks the database, Cloud with Installation
          // goes to language selection; other sources in ProductFile need the local specification
          // file before the database check, and otherwise go to language selection.
          if (this.SelectedAction == null || this.SelectedAction == "Customize Product")
          {
            if (this.SelectedProduct == null || this.SelectedVersion == null)
            {
              // Returning here skips the IsBusy reset at the end of the task.
              return;
            }

            switch (this._productService.SourceMode)
            {
              case SourceMode.Cloud:
                if (this._productService.InstallationType == InstallationType.ProductFile)
                {
                  VerifyDatabaseProductInfo();
                }
                else
                {
                  SwitchToLanguageVm();
                }

                break;
              default:
                switch (this._productService.InstallationType)
                {
                  case InstallationType.ProductFile:
                    if (!VerifyProductSpecificationFileExistsOrNot())
                    {
                      PopUp.Info(
                        InstallProductStrings.VersionNotAvailable,
                        MessageBoxOption.ok,
                        PopUpType.MessageBox);
                    }
                    else
                    {
                      VerifyDatabaseProductInfo();
                    }

                    break;
                  default:
                    SwitchToLanguageVm();
                    break;
                }
                break;
            }
          }
          else if (this.SelectedAction == "Uninstall Product")
          {
            UninstallProduct(this.SelectedVersion.ProductLabel);
          }
          else if (this.SelectedAction == "AddOn")
          {
            // AddOn sets the repository from the installed source and moves to the add-on state
            // only when the components check passes.
            UpdateLocalRepositoryPath();

              if (IsRepositoryPathContainRequiredComponents())
            {
                StateViewModel.StateService.State = SimpleIoc.Default.GetInstance<AddOnViewModel>();
            }
            else
            {
              this.IsBusy = false;
              this.EnableNextBtn = true;
            }
          }

          // Runs after every branch, including those that already switched state.
          this.IsBusy = false;
        });
    }

    private bool IsRepositoryPathContainRequiredComponents()
    {
      var localRepositoryPath =
        this._productService.LocalRepositoryPathUri.LocalPath;
      // Two cases depend on whether "<id>\<specification>" exists in the local repository.
      if (this.SelectedVersion.ProductSpecification != null
          && File.Exists(Path.Combine(
            localRepositoryPath,
            this.SelectedProduct.Id,
            this.SelectedVersion.ProductSpecification)))
      {
        // With the file present and an online source, the version must exist on the server;
        // otherwise the user chooses between continuing and another medium.
        if (this.InstalledProductSource?.SourceModeType == SourceMode.Cloud)
        {
          if (!IsSelectedVersionExistOnServer())
          {
            return GetResponse(
              InstallProductStrings.VersionDoesnotExistOnServer);
          }

          // Only AddOn reconfigures the service for AddOn from the default path; any other action
          // returns true without rebuilding it.
          if (this.SelectedAction == "AddOn")
          {
            this._productService.UpdateServiceBasicRequirements(
              this._productService.DefaultPathUri.LocalPath, InstallationType.AddOn);
            this._productService.CreateService(
              this.SelectedProduct,
              this.SelectedVersion);

            this.WaitLabelStatus = string.Empty;
          }

          return true;
        }

        // A non-online source needs all components or the user's choice to continue.
        return GetLocalRespositoryComponentsStatus(
          localRepositoryPath);
      }

      // With no local file and an online source, the service is switched to AddOn mode whatever
      // the action, then built.
      if (this.InstalledProductSource?.SourceModeType == SourceMode.Cloud)
      {
        if (!IsSelectedVersionExistOnServer())
        {
          return GetResponse(
            InstallProductStrings.VersionDoesnotExistOnServer);
        }

          this._productService.UpdateServiceBasicRequirements(
            this._productService.DefaultPathUri.LocalPath, InstallationType.AddOn);
        this._productService.CreateService(
          this.SelectedProduct,
          this.SelectedVersion);

        return true;
      }

      return GetResponse(
        InstallProductStrings.FolderDoesNotExist);
    }

    public bool IsSelectedVersionExistOnServer()
    {
      // Without a specification, the answer is false. Otherwise the server is asked for
      // "<id>\<specification>" resolved against its base URI.
      return this.SelectedVersion.ProductSpecification != null
             && this._downloadManagerService.GetServerResponse(
               new Uri(
                 this._downloadManagerService.GetServerUri(),
                 Path.Combine(this.SelectedProduct.Id, this.SelectedVersion.ProductSpecification)));
    }

    private bool GetLocalRespositoryComponentsStatus(string localRepositoryPath)
    {
      // All components present, or the user's Continue choice, counts as success.
      return Utility.IsDestinationPathContainsAllComponents(
               this.SelectedVersion.ProductSpecification,
               localRepositoryPath,
               this.SelectedProduct.Id)
             || GetResponse();
    }

    private static bool GetResponse(string changeMessage = null)
    {
      // Modal popup whose Continue button returns true and whose other-medium button returns
      // false. Dispatcher.Invoke is synchronous, so response is set before the method returns.
      // FolderDoesNotExist is the default message.
      var message = changeMessage ?? InstallProductStrings.FolderDoesNotExist;

      var response = false;

      Application.Current.Dispatcher.Invoke(
        delegate
          {
            var popup = SimpleIoc.Default.GetInstance<PopupWindowViewModel>();
            var msg = SimpleIoc.Default.GetInstance<MessageViewModel>();
            msg.Message = message;
            popup.UpdateState(msg);

            popup.OkBtnName = SharedStrings.Continue;
            popup.CancelBtnName = InstallProductStrings.SelectOtherMedium;

            popup.UpdateView(MessageBoxOption.yesNo);
            popup.DialogTitle = SharedStrings.Warning;

            response = WindowPoPUpService.Service.OpenDialog(popup) == MessageBoxResult.yes;
          });

      return response;
    }

    private void UninstallProduct(string productLabel)
    {
      // On confirmation the wizard shows the progress state, then uninstalls on the current
      // background thread. Failures are logged and reported; declining re-enables Next.
      if (
        PopUp.Warning(
          InstallProductStrings.UninstallCompleteProduct,
          MessageBoxOption.yesNo,
          PopUpType.MessageBox)
        == MessageBoxResult.yes)
      {
        StateViewModel.StateService.State = SimpleIoc.Default.GetInstance<ProgressViewModel>();

        try
        {
          this._productHandler.UninstallProduct(productLabel);
        }
        catch (Exception uninstallationFail)
        {
          UpdateLog.Error(uninstallationFail.ToString());
          PopUp.Error(
            InstallProductStrings.UninstallationFailed,
            MessageBoxOption.close,
            PopUpType.MessageBox);
        }
      }
      else
      {
        this.EnableNextBtn = true;
      }
    }

    private bool VerifyProductSpecificationFileExistsOrNot()
    {
      var localPath = this._productService.LocalRepositoryPathUri.LocalPath;

      // The specification, product Id, repository folder and a valid product folder are all
      // required before the file itself is checked.
      if (this.SelectedVersion?.ProductSpecification != null
          && this.SelectedProduct?.Id != null
          && Directory.Exists(localPath)
          && Utility.IsValidJaldeMexProduct(localPath))
      {
        return File.Exists(
          Path.Combine(
            localPath,
            this.SelectedProduct.Id,
            this.SelectedVersion.ProductSpecification));
      }
      
      return false;
    }

    private void SwitchToLanguageVm()
    {
      // standalone -> SelectLanguageVM
      if (this._productService.InstallationType == InstallationType.ProductFile)
      {
        StateViewModel.StateService.State = SimpleIoc.Default.GetInstance<SelectLanguageViewModel>();
        return;
      }

      UpdateLocalRepositoryPath();

      if (IsRepositoryPathContainRequiredComponents())
      {
        StateViewModel.StateService.State = SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>();
      }
      else
      {
        this.IsBusy = false;
        this.EnableNextBtn = true;
      }
    }

    private void UpdateLocalRepositoryPath()
    {
      // Online uses the default path, Download uses the chosen offline path, and any other source
      // uses its name, which for drives is the drive path.
      if (this.InstalledProductSource.SourceModeType == SourceMode.Cloud)
      {
        this._productService.UpdateLocalRepositoryPath(
          this._productService.DefaultPathUri.LocalPath);
      }
      else if (this.InstalledProductSource.SourceModeType == SourceMode.Download)
      {
        this._productService.UpdateLocalRepositoryPath(
          this.OfflineMediumSourcePath);
      }
      else
      {
        this._productService.UpdateLocalRepositoryPath(
          this.InstalledProductSource.Name);
      }
    }

    private void VerifyDatabaseProductInfo()
    {
      // A stale uninstalled record may be deleted first. The returned info describes the product
      // named by the selected specification.
      var newProduct = RemoveUnInstalledProductFromDb();

      // If the new label is already recorded, the wizard goes straight to language selection.
      if (!this._productHandler.AvailableProducts.Products.ContainsKey(
        ProductHandler.CreateProductLabel(this.SelectedVersion.ProductSpecification)))
      {
        foreach (var product in this._productHandler.AvailableProducts.Products)
        {
          int installedBuild;

          // condition to start update
          var installedMajorText = product.Value.Build.Split('.')[0];

          if (!int.TryParse(product.Value.Build.Split('.')[1], out installedBuild))
          {
            installedBuild = -1;
          }

          if (!int.TryParse(installedMajorText, out var installedMajor))
          {
            installedMajor = -1;
          }

          int newBuild;
          var newMajorText = newProduct.Build.Split('.')[0];

          if (!int.TryParse(newProduct.Build.Split('.')[1], out newBuild))
          {
            newBuild = -1;
          }

          if (!int.TryParse(newMajorText, out var newMajor))
          {
            newMajor = -1;
          }

          // Any build below 18.10, such as 17.12, passes this check.
          if (installedMajor < 18 || installedMajor == 18 && installedBuild <= 9)
          {
            // The new build qualifies from 18.10 on, e.g. "18.12" and "19.0" pass, "18.9" does
            // not. Installed "18.5" with new "18.12" asks to upgrade.
            if (newMajor == 18 && newBuild > 9 || newMajor > 18)
            {

              var status = GetUpgradeConfirmationResponse(
                newProduct,
                product.Value);

              // Only a yes answer uninstalls the old product and ends the method; a no carries on
              // with the checks below.
              if (status.HasValue && status.Value)
              {
                StateViewModel.StateService.State = SimpleIoc.Default.GetInstance<ProgressViewModel>();

                try
                {
                  this._productHandler.UninstallProduct(
                    product.Value.Label, true);
                  return;
                }
                catch (Exception uninstallationFail)
                {
                  UpdateLog.Error(uninstallationFail.ToString());
                  PopUp.Error(
                    InstallProductStrings.UninstallationFailed,
                    MessageBoxOption.close,
                    PopUpType.MessageBox);
                  return;
                }
              }
            }
          }

          // A record with the same Id and version: an installed one asks first, and "yes" only
          // writes the database without changing state, while "no" re-enables Next. An uninstalled
          // one is written and the wizard moves on.
          if (product.Value.Id == newProduct.Id
              && product.Value.Version == newProduct.Version)
          {
            if (product.Value.IsInstalled)
            {
              var status = GetUpgradeConfirmationResponse(
                newProduct,
                product.Value);

              if (status.HasValue && status.Value)
              {
                this.InsertIntoDb();
              }
              else
              {
                this.EnableNextBtn = true;
              }

              break;
            }

            this.InsertIntoDb();
            this.SwitchToLanguageVm();
          }
        }

        // With no record of this Id and version, the product is written and the wizard moves on.
        if (this._productHandler.AvailableProducts.Products.Values.Count(
              x => x.Id == newProduct.Id && x.Version == newProduct.Version) == 0)
        {
          this.InsertIntoDb();
          this.SwitchToLanguageVm();
        }
      }
      else
      {
        this.SwitchToLanguageVm();
      }
    }

    private void InsertIntoDb()
    {
      // Product info is recorded from the local repository first, then the specification files
      // under the same label.
      this._productHandler.InsertProductInfoIntoDb(
        this._productService.LocalRepositoryPathUri.LocalPath,
        this._productService.SelectedVersion.ProductLabel);
      this._databaseService.InsertProductSpecificationFiles(
        this._productService.SelectedVersion.ProductLabel);
    }

    private IInstallerProductConfiguration RemoveUnInstalledProductFromDb()
    {
      // The label comes from the selected version's specification.
      var newProduct =
        this._productHandler.GetBasicProductInfo(
          ProductHandler.CreateProductLabel(this.SelectedVersion.ProductSpecification));

      if (this._productHandler.AvailableProducts.Products.Count != 0)
      {
        // With no record of the same Id, nothing is deleted.
        if (this._productHandler.AvailableProducts.Products.Values.Count(
              x => x.Id == newProduct.Id) == 0)
        {
          return newProduct;
        }

        var installedProduct =
          this._productHandler.AvailableProducts.Products.Values.First(
            x => x.Id == newProduct.Id);

        if (!installedProduct.IsInstalled)
        {
          // An uninstalled record is deleted when its version differs, or when the version matches
          // but the build differs. E.g. record 2.0 build 18.5 against selected 2.0 build 18.6 is
          // deleted.
          if ((new Version(installedProduct.Version)
               != this.SelectedVersion.Version) || (new Version(installedProduct.Version)
                                                   == this.SelectedVersion.Version
                                                   && new Version(installedProduct.Build)
                                                   != new Version(this.SelectedVersion.Build)))
          {
            this._databaseService.DeleteProduct(
              installedProduct.Label);
          }
        }
      }

      return newProduct;
    }

    public void UpdateLabel()
    {
      this.WaitLabelStatus = SharedStrings.UpdatingProductList;
    }

    public void UpdateOfflineSourceModeLabels()
    {
      this.WaitLabelStatus = string.Empty;
    }

    public void EnableOfflineSourceModelLabels()
    {
      this.WaitLabelStatus = SharedStrings.TryToConnectCloudServer;
    }

    #region Global Methods

    /// <summary>
    /// Builds a yes/no question about the installed product and returns true only for yes, so the
    /// result is never null. The Upgrade or Downgrade word is chosen only when the Ids match;
    /// otherwise it stays empty.
    /// </summary>
    public bool? GetUpgradeConfirmationResponse(IInstallerProductConfiguration newProduct,
      InstallerProductConfigurationDTO oldProduct)
    {
      var version = string.Empty;

      if (oldProduct.Id == newProduct.Id)
      {
        // condition to start update
        var installedMajorText = oldProduct.Build.Split('.')[0];

        if (!int.TryParse(oldProduct.Build.Split('.')[1], out var installedBuild))
        {
          installedBuild = -1;
        }

        if (!int.TryParse(installedMajorText, out var installedMajor))
        {
          installedMajor = -1;
        }

        int newBuild;
        var newMajorText = newProduct.Build.Split('.')[0];

        if (!int.TryParse(newProduct.Build.Split('.')[1], out newBuild))
        {
          newBuild = -1;
        }

        if (!int.TryParse(newMajorText, out var newMajor))
        {
          newMajor = -1;
        }

        // Unlike the check in VerifyDatabaseProductInfo, this requires build ≤ 9 for every major
        // up to 18. Installed "17.12" fails here and falls through to the version comparison.
        if (installedMajor <= 18 && installedBuild <= 9
            && (newMajor == 18 && newBuild > 9 || newMajor > 18))
        {
          version = InstallProductStrings.Upgrade;
        }
        else if ((new Version(oldProduct.Version)
             < new Version(newProduct.Version)) || oldProduct.Version == newProduct.Version && new Version(oldProduct.Build)
             <= new Version(newProduct.Build))
        {
          version = InstallProductStrings.Upgrade;
        }
        else
        {
          version = InstallProductStrings.Downgrade;
        }
      }

      // The text reads "<WouldYouLlikeTo> <word> <TheInstalledProduct> Name(Version_Build) ? ".
      return
        PopUp.Warning(
           InstallProductStrings.WouldYouLlikeTo + " " + version + " " + 
           InstallProductStrings.TheInstalledProduct + " "
             + oldProduct.Name
             + "("
             + oldProduct.Version
             + "_"
             + oldProduct.Build
             + ") ? ",
          MessageBoxOption.yesNo,
          PopUpType
            .MessageBox) == MessageBoxResult.yes;
    }

    #endregion
    public RelayCommand DownloadOnlineHelp
    {
      get
      {
        // The help view model is resolved from the container when the command is first built, and
        // the command calls its OpenHelpManagement.
        return this._downloadHelpCommand
          ?? (this._downloadHelpCommand = new RelayCommand(
            SimpleIoc.Default.GetInstance<HelpMenuViewModel>().OpenHelpManagement
            ,
            false));
      }

      set
      {
        this._downloadHelpCommand = value;
      }
    }

    private async Task UpdateProductService_Online()
    {
      // Hides and clears the offline path before reloading from the default online path.
      this.ShowOfflineMediumSelectedPath = false;
      this.OfflineMediumSourcePathType =
        InstallProductStrings.SelectSourcePath;
      this.OfflineMediumSourcePath = string.Empty;

      await UpdateService(this._productService.DefaultPathUri.LocalPath);
    }

    private async Task UpdateProductService_Drive()
    {
      // Drive sources reload straight from the drive name as the repository path.
      EnableStatus(false);

      this.ShowOfflineMediumSelectedPath = false;

      await UpdateOfflineMedium(this.SelectedSource.Name);
    }

    private async Task<bool> UpdateProductService_LocalFolder()
    {
      var isValidProduct = false;

      this.ShowOfflineMediumSelectedPath = true;
      this.OfflineMediumSourcePathType =
        InstallProductStrings.SelectSourcePath;

      // The dialog runs on the UI thread. Invoke returns the async delegate's task, and awaiting
      // it means isValidProduct is read only after the reload inside has finished.
      await Application.Current.Dispatcher.Invoke(
        async delegate
          {
            OpenDialog(out var dlg, out var result);

            switch (result)
            {
              case DialogResult.OK:
                // The repository is the folder that holds the chosen ProductList.sepl.
                if (Utility.IsValidJaldeMexProduct(
                  Directory.GetParent(dlg.FileName).FullName))
                {
                  // The splash screen is created before the reload and shown once it completes.
                  var splashScreen = new SplashScreen(
                    "Resources/Machine_Expert_Installer-PreSplashScreen.png");

                  isValidProduct = true;

                  var filePath = Directory.GetParent(dlg.FileName).FullName;
                  await UpdateOfflineMedium(filePath);

                 splashScreen.Show(autoClose: true);
                }
                else
                {
                  // An invalid folder clears the status, warns, and empties both lists.
                  DisableStatus();

                  isValidProduct = false;
                  WarningMessage();
                  ResetProductAndVersionList();
                }
                break;
              // A cancelled dialog empties the lists without a warning.
              default:
                DisableStatus();
                ResetProductAndVersionList();
                break;
            }
          });

      return isValidProduct;
    }

    private static void OpenDialog(out OpenFileDialog dlg, out DialogResult result)
    {
      // The filter only accepts files named ProductList.sepl; callers use the folder that contains
      // the chosen file.
      dlg = 
        new OpenFileDialog
        {
          DefaultExt = ".sepl",
          Filter = "Sepl files|ProductList.sepl"
        };

      result = dlg.ShowDialog();
    }

    public RelayCommand CustomizePage
    {
      get
      {
        return this._customization
          ?? (this._customization = new RelayCommand(SwitchToCustomizePage, false));
      }

      set
      {
        this._customization = value;
      }
    }

    public RelayCommand ExistedSoftware
    {
      get
      {
        return this._modifyExistedSoftware
                   ?? (this._modifyExistedSoftware = new RelayCommand(ModifyInstalledSoftware, false));
      }

      set
      {
        this._modifyExistedSoftware = value;
      }
    }

    private async void ModifyInstalledSoftware()
    {
      // Customizes the installed product that CheckIfAlreadyProductIsInstalled recorded.
      await SelectInstalledProduct(this.InstalledProductInfo.Label);
    }

    private void UpdateInstallProductSourceList(string productLabel)
    {
      // Hides the general source list before the installed-product sources are rebuilt.
      this.ShowSourceList = false;
      
      AddInstalledProductSources(productLabel);
    }

    private async void SwitchToCustomizePage()
    {
      // Customizes the product behind the currently selected version's label.
      await SelectInstalledProduct(this.SelectedVersion.ProductLabel);
    }

    private async Task SelectInstalledProduct(string productLabel)
    {
      this.IsBusy = true;

      // Switches the handler to Installation before EnableSourceList, so IsCustomInstallation
      // becomes true and ChangeVisualization builds the custom view.
      this._productHandler.InstallationType = InstallationType.Installation;
      this.ShowSourceList = false;
      EnableSourceList();

      await ChangeVisualization(productLabel);

      // If both view model and service have a product, the busy state is left to later steps;
      // otherwise it is cleared and Next disabled.
      if (this._productService.SelectedProduct != null && this.SelectedProduct != null)
      {
        return;
      }

      this.IsBusy = false;
      this.EnableNextBtn = false;
    }

    private async Task ChangeVisualization(string productLabel)
    {
      // Repeats the custom loading step of UserControlLoaded on the UI thread, so products without
      // versions are removed directly.
      await Application.Current.Dispatcher.Invoke(
        async delegate
          {
            if (this.IsCustomInstallation)
            {
              // A null label falls back to the first record's key.
              productLabel = productLabel ?? this._productHandler.AvailableProducts.Products.ElementAt(0).Key;
              if (this._productService.InstallationType == InstallationType.ProductFile)
              {
                await UpdateService(Path.Combine(
                    WorkingDirectory,
                    productLabel));
              }
              else
              {
                await UpdateService(Path.Combine(
                WorkingDirectory,
                productLabel));
              }

              // Hides source list for product specific upgrade
              this.ShowInstalledProductSourceList = false;
              
              this.ProductList =
                new ObservableCollection<IProduct>(
                  this._productService.AvailableProducts);

              // If the label's basic info has no Name, the first product is used; an unmatched
              // name yields null, which the setter ignores.
              this.SelectedProduct = this._productHandler.GetBasicProductInfo(productLabel).Name == null ?
                                      this.ProductList.First() :
                                      this.ProductList.FirstOrDefault(p => p.Name == this._productHandler.GetBasicProductInfo(productLabel).Name);

              this.VersionList = 
                new ObservableCollection<IVersion>(
                  this._productService.GetVersionList(this.SelectedProduct));

              var noVersionProducts = new ObservableCollection<IProduct>();

              foreach (var p in this.ProductList)
              {
                if (new ObservableCollection<IVersion>(this._productService.GetVersionList(p)).Count == 0)
                {
                    noVersionProducts.Add(p);
                }
              }

              foreach (var p in noVersionProducts)
              {
                this.ProductList.Remove(p);
              }

              // The first Installed or Partial version ends the loop, preferring a version whose
              // label equals productLabel.
              foreach (var v in this.VersionList)
              {
                if (v.Status == InstallationStatus.Installed
                    || v.Status == InstallationStatus.Partial)
                {
                  if (productLabel != null)
                  {
                    if (this.VersionList.Count(x => x.ProductLabel.Equals(productLabel))
                        > 0)
                    {
                      this.SelectedVersion =
                        this.VersionList.First(x => x.ProductLabel.Equals(productLabel));
                      break;
                    }
                  }

                  this.SelectedVersion = v;
                  break;
                }
              }
              this.DisableCustomActions = true;

              this.InstalledProductSourceList = new ObservableCollection<Source>();
              // The new collection is registered with the lock so bindings can read it while
              // sources are added.
              BindingOperations.EnableCollectionSynchronization(
                        this._installedProductSourceList, this._lock);
               if (this.SelectedProduct != null)
               {
                   UpdateInstallProductSourceList(
             this.SelectedVersion.ProductLabel ?? this._productHandler.AvailableProducts.Products.ElementAt(0).Key);
               }
            }
            this.ShowOfflineMediumSelectedPath = false;
          });
    }

    private async Task UpdateService(string localRepositoryPath)
    {
      // The reload runs on a thread-pool task. Only DownloadServiceException is caught: it is
      // logged and reported, the busy state and label are cleared, and the list is not rebuilt.
      // Other exceptions end up in the awaited task.
      await Task.Factory.StartNew(
        () =>
          {
            try
            {
              this._productService.UpdateProductList(localRepositoryPath);
            }
            catch (DownloadServiceException downloadServiceException)
            {
              UpdateLog.Error(
                downloadServiceException.Message + "\n"
                + downloadServiceException.StackTrace);
              PopUp.Error(
                InstallProductStrings
                  .UnableToGetProductSpecificationFromServer,
                MessageBoxOption.ok,
                PopUpType
                  .MessageBox);

              this.IsBusy = false;
              this.WaitLabelStatus = string.Empty;
              return;
            }

            // In Installation mode the caller fills the lists itself, so only other types rebuild
            // the product list here.
            if (this._productService.InstallationType != InstallationType.Installation)
            {
              UpdateProductList();
            }
          });
    }

  }
}
