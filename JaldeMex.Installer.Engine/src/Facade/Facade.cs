using HelpStandardizationBrick;
using Ionic.Zip;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.DiskSpace;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.LocalOfferCode;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Engine.OfflineMedium;
using JaldeMex.Installer.Engine.OnlineHelp;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.SourceHandler;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Manifest.CDSPackage;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace JaldeMex.Installer.Engine.Facade
{
    /// <summary>
    /// The one entry to the engine for the programs (command line and desktop installer): it hands each call on
    /// to the engine's services and handlers, and passes their events on in the programs' terms.
    /// </summary>
    public class Facade : IDisposable
    {
        private readonly ComponentService _componentService;
        private readonly IProductService _productService;
        private readonly IProductHandler _productHandler;
        private readonly DatabaseService _databaseService;
        private readonly ILocalOfferCodeService _localOfferCodeService;
        private readonly IDownloadService _downloadService;
        private readonly DiskSpaceService _diskSpaceService;
        private readonly OfflineMediumService _offlineMediumService;
        private readonly IOnlineHelpService _onlineHelpService;
        private readonly AdvertisementHandler _advertisementHandler;

        public Facade(ComponentService componentService, IProductService productService, IProductHandler productHandler,
            DatabaseService databaseService, ILocalOfferCodeService localOfferCodeService, IDownloadService downloadService,
            DiskSpaceService diskSpaceService, OfflineMediumService offlineMediumService, IOnlineHelpService onlineHelpService)
        {
            _componentService = componentService;
            _productService = productService;
            _productHandler = productHandler;
            _databaseService = databaseService;
            _localOfferCodeService = localOfferCodeService;
            _downloadService = downloadService;
            _diskSpaceService = diskSpaceService;
            _offlineMediumService = offlineMediumService;
            _onlineHelpService = onlineHelpService;
            _advertisementHandler = new AdvertisementHandler(downloadService);
            SubscribeEvents();
        }

        #region Events

        public event EventHandler<MsiProgressEventArgs> MsiInstallerProgressEvent;

        public event EventHandler<InstallerProgressEventArgs> InstallerProgressEvent;

        public event EventHandler<DownloadProgressEventArgs> DownloadManagerProgressEvent;

        public event EventHandler<ActionInformationEventArgs> DownloadActionStartEvent;

        public event EventHandler<ActionInformationEventArgs> InstallActionStartEvent;

        public event EventHandler<ActionInformationEventArgs> UninstallActionStartEvent;

        public event EventHandler<EventArgs> InstallationStartedEvent;

        public event EventHandler<ActionCompletedEventArgs> InstallationCompletedEvent;

        public event EventHandler<EventArgs> UninstallationStartedEvent;

        public event EventHandler<ActionCompletedEventArgs> UninstallationCompletedEvent;

        public event EventHandler<EventArgs> ExecutionStartedEvent;

        public event EventHandler<EventArgs> ExecutionCompletedEvent;

        public event EventHandler<EventArgs> OfflineMediumCreationStartedEvent;

        public event EventHandler<ActionCompletedEventArgs> OfflineMediumCreationCompletedEvent;

        public event EventHandler<EventArgs> RebootRequiredComponentEvent;

        public event EventHandler<EventArgs> UpgradeProcessStartedEvent;

        public event EventHandler<ActionCompletedEventArgs> UpgradeCompletedEvent;

        public event EventHandler<EventArgs> DowngradeProcessStartedEvent;

        public event EventHandler<ActionCompletedEventArgs> DowngradeProcessCompletedEvent;

        public event EventHandler<ActionCompletedEventArgs> ProductUninstallationCompletedEvent;

        public event EventHandler<ActionCompletedEventArgs> PendingActionsCompletedEvent;

        public event EventHandler<EventArgs> PendingComponentStartDownloadConfirmationEvent;

        public event EventHandler<WrongChecksumOrSignatureEventArgs> WrongChecksumOrSignatureEvent;

        public event EventHandler<ProgressEventArgs> HelpProgressEvent;

        #endregion

        #region Catalogue

        /// <summary>
        /// The version of the installer itself, as Windows Installer records it; empty when it isn't installed.
        /// </summary>
        public static string GetMeiVersion() => MsiHandlerUtilityMethods.GetMeiInstalledVersion();

        public List<string> GetSourceList() => _productService.SourceList.Select(source => source.Name).ToList();

        public List<Source> GetSourceListTypeSource() => _productService.SourceList.ToList();

        public bool GetServerResponse() => _downloadService.GetServerResponse();

        public bool GetServerResponse(string relativePath) =>
            _downloadService.GetServerUri() != null && _downloadService.GetServerResponse(new Uri(_downloadService.GetServerUri(), relativePath));

        public Uri GetLocalRepositoryPath() => _productService.LocalRepositoryPathUri;

        public Uri GetDefaultPath() => _productService.DefaultPathUri;

        public SourceMode GetSourceMode() => _productService.SourceMode;

        public SourceMode GetProductSourceMode(string localRepositoryPath) => _productService.GetProductSourceMode(localRepositoryPath);

        public InstallationType GetInstallationType() => _productService.InstallationType;

        public void UpdateProductList(string localRepositoryPath) => _productService.UpdateProductList(localRepositoryPath);

        public void CreateService(string productLabel, string productId)
        {
            try
            {
                _productService.CreateService(productLabel, productId);
            }
            catch (Cryptography.SignatureException exception)
            {
                throw new SignatureOrChecksumException(exception.Message, exception);
            }
        }

        public List<ProductInfoDto> GetAvailableProducts() =>
            _productService.AvailableProducts.Select(product => new ProductInfoDto
            {
                Id = product.Id,
                Name = product.Name,
                DisplayName = Utility.GetTranslationForCurrentlySelectedLanguage(product.NameWithTranslations) ?? product.Name,
                Description = product.Description
            }).ToList();

        public List<VersionInfoDto> GetAvailableVersions(string productId) =>
            _productService.GetVersionList(productId).Select(ToVersionInfoDto).ToList();

        public List<VersionInfoDto> GetInstalledVersions() => _productHandler.AvailableProducts.Select(ToVersionInfoDto).ToList();

        public VersionInfoDto GetSelectedVersion() =>
            _productService.SelectedVersion == null ? null : ToVersionInfoDto(GetSelectedConfiguration());

        public ProductInfoDto GetSelectedProduct()
        {
            var product = _productService.SelectedProduct;
            return product == null ? null : new ProductInfoDto { Id = product.Id, Name = product.Name, DisplayName = product.Name, Description = product.Description };
        }

        /// <summary>
        /// The components of the selected version: the stored ones once the product is in the database, else the
        /// ones its specification lists.
        /// </summary>
        public List<ComponentInfoDto> GetAvailableComponents() => GetSelectedComponents().Select(ToComponentInfoDto).ToList();

        public List<ComponentInfoDto> GetAvailableAddOns()
        {
            var addOns = GetSelectedComponents().Where(component => component.IsAddOn).ToList();
            return (addOns.Count > 0 ? addOns : _productService.AddOnComponentList.ToList()).Select(ToComponentInfoDto).ToList();
        }

        public List<SetInfoDto> GetAvailableSets()
        {
            var components = GetSelectedComponents();
            return _productService.ProductComponentList.Sets.Select(set =>
            {
                var setComponents = components.Where(c => set.ComponentNameList?.Any(n => n.Name == c.Name) == true).ToList();
                int installed = setComponents.Count(c => c.IsInstalled);
                return new SetInfoDto
                {
                    Name = Utility.GetTranslationForCurrentlySelectedLanguage(set.Name),
                    Description = Utility.GetTranslationForCurrentlySelectedLanguage(set.Description),
                    ShortDescription = set.ShortDescription == null ? null : Utility.GetTranslationForCurrentlySelectedLanguage(set.ShortDescription),
                    Visibility = set.Visibility == null,
                    IsLicenseSet = set.IsLicenseSet,
                    ComponentNameList = set.ComponentNameList?.Select(n => n.Name).ToList() ?? new List<string>(),
                    RequiredComponentList = setComponents.Select(ToComponentInfoDto).ToList(),
                    InstallationStatus = installed == 0 ? InstallationStatus.NotInstalled
                        : installed == setComponents.Count ? InstallationStatus.Installed : InstallationStatus.PartiallyInstalled,
                    Installed = setComponents.Count > 0 && installed == setComponents.Count,
                    IsInstall = setComponents.Count > 0 && setComponents.All(c => (c.IsInstalled || c.IsInstall) && !c.IsUninstall),
                    IsUnInstall = setComponents.Any(c => c.IsUninstall)
                };
            }).ToList();
        }

        public string GetAddOnLabel(string addOnName, SortTypeDto sortType)
        {
            var addOns = GetSelectedComponents().Where(c => c.IsAddOn).ToList();
            var addOn = sortType == SortTypeDto.Name
                ? addOns.Where(c => c.Name == addOnName).OrderByDescending(c => c.Version).ThenByDescending(c => c.Build).FirstOrDefault()
                : addOns.FirstOrDefault(c => c.Label == addOnName);
            if (addOn == null)
            {
                throw new ComponentServiceException(string.Format(Properties.Resources.FollowingComponentDoesNotExist, addOnName));
            }

            return addOn.Label;
        }

        public string GetReleaseNotesPath() => _productService.GetReleaseNotesPath();

        public bool IsProductMinRequirementFullFilled(string requiredProductVersion) =>
            _productHandler.IsProductMinRequirementFullFilled(requiredProductVersion);

        public IReadOnlyCollection<string> GetAvailableDrives() => _diskSpaceService.GetAvailableDrives();

        public RequiredSpaceResponse GetRequiredSpace() => _componentService.GetRequiredSpace();

        #endregion

        #region Product setup

        public void SetCompleteInstallationType() => SetInstallationType(InstallationType.CompleteInstallation);

        public void SetCustomInstallationType() => SetInstallationType(InstallationType.CustomInstallation);

        public void SetCreateOfflineMediumType() => SetInstallationType(InstallationType.CreateOfflineMedium);

        /// <summary>
        /// Stores the selected version in the database as the product to install, with the languages to install.
        /// </summary>
        public void InsertIntoDb(List<string> languages)
        {
            var label = _productService.SelectedVersion.Label;
            _productHandler.StoreProductMetaData(_productService.LocalRepositoryPathUri.LocalPath, label);
            _productHandler.UpdateInstallLanguageList(label, languages);
        }

        /// <summary>
        /// Updates the installed product to the selected version.
        /// </summary>
        public void InsertProductInfoIntoDb(string productLabel) =>
            _productHandler.InsertProductInfoIntoDb(_productService.LocalRepositoryPathUri.LocalPath, productLabel);

        public void UpdateInstallLanguageList(List<string> languages) =>
            _productHandler.UpdateInstallLanguageList(_productService.SelectedVersion.Label, languages);

        public void UpdateInstallDirX64(string path) => _productHandler.UpdateInstallDirX64(path, _productService.SelectedVersion.Label);

        public void UpdateInstallDirX86(string path) => _productHandler.UpdateInstallDirX86(path, _productService.SelectedVersion.Label);

        public void UpdateHelpDownloadPath(string path) => _onlineHelpService.UpdateHelpDownloadPath(path, _productService.SelectedVersion.Label);

        public string GetHelpDownloadPath() => _onlineHelpService.GetHelpDownloadPath(_productService.SelectedVersion.Label);

        public void UpdateInstallationDriveAdditionalComponents(string drive) =>
            _productHandler.UpdateInstallationDriveAdditionalComponents(drive, _productService.SelectedVersion.Label, DriveInfo.GetDrives());

        public void UpdateProductComponentsStatus() => _productHandler.UpdateProductComponentsStatus();

        public bool IsComputerArchitectureSuitable() =>
            _productHandler.IsComputerArchitectureSuitable(GetSelectedComponents(), System.Environment.Is64BitOperatingSystem);

        #endregion

        #region Selection and execution

        public void SelectComponent(string productLabel, string componentLabel, bool useLatestVersionComponents) =>
            _componentService.SelectComponent(productLabel, componentLabel, useLatestVersionComponents);

        public void UnselectComponent(string productLabel, string componentLabel) => _componentService.UnselectComponent(productLabel, componentLabel);

        public void CleanUpSelection() => _componentService.CleanUpSelection(_productService.SelectedVersion?.Label);

        public void AutoSelectInstalledComponentsDependencies(string productLabel) => _componentService.AutoSelectInstalledComponentsDependencies(productLabel);

        public void SelectSetForInstallation(string setName) => ForEachSetComponent(setName, (label, component) =>
        {
            if (!component.IsInstalled)
            {
                _componentService.SelectComponent(label, component.Label, true);
            }
        });

        public void SelectSetForUninstallation(string setName) => ForEachSetComponent(setName, (label, component) =>
        {
            if (component.IsInstalled)
            {
                _componentService.UnselectComponent(label, component.Label);
            }
        });

        public void UnselectSet(string setName) => ForEachSetComponent(setName, (label, component) =>
        {
            if (!component.IsInstalled)
            {
                _componentService.UnselectComponent(label, component.Label);
            }
        });

        public List<string> CheckArchitectureOfSelectedComponents(string productLabel) => _componentService.CheckArchitectureOfSelectedComponents(productLabel);

        public List<ComponentInfoDto> GetSelectedComponentsWhichNeedDotNet35(string productLabel) =>
            _componentService.GetSelectedComponentsWhichNeedDotNet35(productLabel).Select(ToComponentInfoDto).ToList();

        public void InstallFullProduct(string productLabel) => _componentService.InstallUninstallHandler.InstallFullProduct(productLabel);

        public void InstallLatestComponents(string productLabel, IEnumerable<string> components, SortTypeDto sortType = SortTypeDto.Label) =>
            _componentService.InstallUninstallHandler.InstallLatestComponents(productLabel, components, (SortType)sortType);

        public void UninstallComponents(string productLabel, IEnumerable<string> components, SortTypeDto sortType = SortTypeDto.Label) =>
            _componentService.InstallUninstallHandler.UninstallComponents(productLabel, components, (SortType)sortType);

        public void ExecuteComponents() => _componentService.InstallUninstallHandler.ExecuteComponents(_productService.SelectedVersion.Label);

        /// <summary>
        /// Uninstalls the product, its installed help languages with it.
        /// </summary>
        public void UninstallProduct(string productLabel, bool removeSharedComponents)
        {
            if (GetSelectedConfiguration().OnlineHelpAvailable)
            {
                SetSelectedHelpLanguagesForUninstallation(GetInstalledHelpLanguages());
            }

            _productHandler.UninstallProduct(productLabel, removeSharedComponents);
        }

        public List<string> IsSharedComponentSelectedForUninstallation(string productLabel) =>
            _productHandler.IsSharedComponentSelectedForUninstallation(productLabel);

        /// <summary>
        /// Whether the selection of the selected version holds anything to install or uninstall: components, help
        /// languages to remove, or help languages to install that are not installed yet.
        /// </summary>
        public bool IsExecutionPossible() => GetSelectedComponents().Any(c => c.IsInstall || c.IsUninstall) ||
            _onlineHelpService.SelectedLanguagesForUninstallation?.Count > 0 ||
            _onlineHelpService.SelectedLanguagesForInstallation?.Except(GetInstalledHelpLanguages()).Any() == true;

        /// <summary>
        /// Names a component selected for installation of which another version is installed, so installing it
        /// updates that one; empty when there is none.
        /// </summary>
        public string IsVijeoUpdated(string productLabel)
        {
            var components = _productHandler.AvailableProducts.FirstOrDefault(p => p.Label == productLabel)?.Components ?? new List<ComponentInfo>();
            return components.FirstOrDefault(c => c.IsInstall && components.Any(i => i.IsInstalled && i.Name == c.Name && i.Label != c.Label))?.Label;
        }

        public void UpdateDefaultLanguage(string languageKey) => GetSelectedConfiguration().DefaultLanguage = languageKey;

        public void PauseCurrentAction()
        {
            _componentService.PauseExecution();
            _downloadService.Pause();
        }

        public void ResumeCurrentAction()
        {
            _componentService.ResumeExecution();
            _downloadService.Resume();
        }

        public void CancelInstallerAction()
        {
            _componentService.CancelExecution();
            _downloadService.CancelCurrentProcess();
            _onlineHelpService.CancelHelpAction();
        }

        public void CancelCurrentDownloadProcess() => _downloadService.CancelCurrentProcess();

        public void StopDownloadChannel() => _downloadService.Pause();

        public void ResumeDownloadChannel() => _downloadService.Resume();

        public void ResetCancellationStatus() => _componentService.ResetCancellation();

        /// <summary>
        /// Answers an installer message box without asking anyone: OK, Yes or Retry where offered, else Ignore or
        /// Cancel.
        /// </summary>
        public MessageBoxResult GetDefaultMessageBoxResult(MessageBoxOption option)
        {
            switch (option)
            {
                case MessageBoxOption.YesNo:
                case MessageBoxOption.YesNoCancel:
                    return MessageBoxResult.Yes;
                case MessageBoxOption.AbortRetryIgnore:
                    return MessageBoxResult.Ignore;
                case MessageBoxOption.CancelTryContinue:
                    return MessageBoxResult.Continue;
                case MessageBoxOption.RetryCancel:
                    return MessageBoxResult.Cancel;
                case MessageBoxOption.None:
                    return MessageBoxResult.None;
                default:
                    return MessageBoxResult.Ok;
            }
        }

        #endregion

        #region Pending actions

        public IReadOnlyCollection<ComponentPendingAction> GetPendingActions() => _componentService.GetPendingComponentList();

        public void ClearPendingActions() => _componentService.ClearPendingActions();

        public void ExecutePendingActions() => _componentService.ExecutePendingActions();

        #endregion

        #region Add-ons and offer codes

        /// <summary>
        /// Imports an add-on file into the global repository; answers the reason when it can't be, else nothing.
        /// </summary>
        public string ImportExternalComponent(string componentPath, bool checkIfMinProductRequirementFullFilledOrNot)
        {
            var result = _componentService.AddOnHandler.ImportExternalComponent(componentPath, checkIfMinProductRequirementFullFilledOrNot);
            return result.Response ? string.Empty : result.Output?.ToString();
        }

        public bool ValidateLocalOfferCode(string code) => _localOfferCodeService.ValidateLocalOfferCode(code);

        public bool IsLocalOfferIdUnlocked(string localOfferId) => _localOfferCodeService.IsLocalOfferIdUnlocked(localOfferId);

        public IEnumerable<string> GetLocalOfferCodes() => _databaseService.GetLocalOfferCodes();

        /// <summary>
        /// Stores the code and answers the components of the product that it unlocks.
        /// </summary>
        public List<ComponentInfoDto> AddLocalOfferCode(string productLabel, string code)
        {
            _databaseService.AddLocalOfferCode(code);
            var unlocked = new List<ComponentInfo>();
            foreach (var component in _productHandler.AvailableProducts.First(p => p.Label == productLabel).Components
                         .Where(c => c.LocalOfferId != null && !c.IsLocalOfferCodeUnlocked))
            {
                component.IsLocalOfferCodeUnlocked = _localOfferCodeService.IsLocalOfferIdUnlocked(component.LocalOfferId);
                if (component.IsLocalOfferCodeUnlocked)
                {
                    unlocked.Add(component);
                }
            }

            return unlocked.Select(ToComponentInfoDto).ToList();
        }

        #endregion

        #region CDS packages

        public CDSPackageManifest ImportCDSPackage(string packagePath, string productName, Version productVersion, string productLabel) =>
            _componentService.CDSPackageHandler.ImportPackage(packagePath, productName, productVersion, productLabel);

        public void RemoveCDSPackage(string cdsPackageLabel, string productLabel) =>
            _componentService.CDSPackageHandler.RemovePackage(cdsPackageLabel, productLabel);

        public List<CDSPackageManifest> GetAllCDSPackagesForProduct(string productLabel) =>
            _componentService.CDSPackageHandler.GetAllCDSPackagesForProduct(productLabel);

        public bool InstallCDSPackage(string cdsPackageLabel, string productName, Version productVersion, string productLabel, List<string> languages) =>
            _componentService.CDSPackageHandler.InstallPackage(cdsPackageLabel, productName, productVersion, productLabel, languages);

        public bool UninstallCDSPackage(string cdsPackageLabel, string productName, Version productVersion, string productLabel, List<string> languages) =>
            _componentService.CDSPackageHandler.UninstallPackage(cdsPackageLabel, productName, productVersion, productLabel, languages);

        public bool ImportAndInstallCDSPackage(string packagePath, string productName, Version productVersion, string productLabel, List<string> languages) =>
            _componentService.CDSPackageHandler.ImportAndInstallPackage(packagePath, productName, productVersion, productLabel, languages);

        public void InstallCDSPackageForSelectedProduct(string cdsPackageLabel) =>
            _componentService.CDSPackageHandler.InstallPackageForSelectedProduct(cdsPackageLabel, GetSelectedConfiguration());

        public string ExtractCDSPackageFromPackageRepositoryToTempDirectory(string cdsPackageLabel) =>
            _componentService.CDSPackageHandler.ExtractCDSPackageFromPackageRepositoryToTempDirectory(cdsPackageLabel);

        #endregion

        #region Offline medium, help and logs

        public void SetIncludeHelpFilesOfflineMediumCreation(bool includeHelpFiles) =>
            _onlineHelpService.IncludeHelpFilesOfflineMediumCreation = includeHelpFiles;

        public Task<bool> CreateOfflineMedium(string destinationPath, bool includeInstallerSetup = false) =>
            _offlineMediumService.CreateOfflineMedium(destinationPath, includeInstallerSetup);

        /// <summary>
        /// The download size of the selected version's components that the folder doesn't hold yet.
        /// </summary>
        public long GetComponentsRequiredSpace(string destinationPath)
        {
            var version = _productService.SelectedVersion;
            string folder = Path.Combine(destinationPath, version.Id, Path.GetDirectoryName(version.ProductSpecification));
            return _diskSpaceService.GetRequiredSpaceForSecos(_productService.ProductComponentList.ComponentList
                .Where(c => !File.Exists(Path.Combine(folder, c.ValviliaFile ?? string.Empty))).ToList(), SourceMode.Online);
        }

        /// <summary>
        /// Makes the folder; when it already holds the selected version's specification from an earlier download,
        /// asks through PendingComponentStartDownloadConfirmationEvent, whose handler goes on with the medium.
        /// </summary>
        public Task UpdateDestinationPath(string destinationPath) => Task.Run(() =>
        {
            Directory.CreateDirectory(destinationPath);
            var version = _productService.SelectedVersion;
            if (version != null && File.Exists(Path.Combine(destinationPath, version.Id, version.ProductSpecification)))
            {
                PendingComponentStartDownloadConfirmationEvent?.Invoke(this, EventArgs.Empty);
            }
        });

        public bool IsProductSpecificationFilesExists()
        {
            var version = _productService.SelectedVersion;
            return version != null && File.Exists(Path.Combine(_productService.LocalRepositoryPathUri.LocalPath, version.Id, version.ProductSpecification));
        }

        /// <summary>
        /// Brings the selected version's advertisement into its local folder: from the server when the catalogue
        /// is read online, else from the source folder.
        /// </summary>
        public Task DownloadOrCopyAdvertisement()
        {
            var version = _productService.SelectedVersion;
            string localPath = _advertisementHandler.GetAdvertisementDataPath(version.Id);
            return Task.Run(() => _productService.SourceMode == SourceMode.Online
                ? _advertisementHandler.DownloadAdvertisement(version.AdvertisementHtml, version.AdvertisementFile, version.Id, localPath)
                : _advertisementHandler.CopyAdvertisement(version.AdvertisementHtml, version.AdvertisementFile, version.Id,
                    _productService.LocalRepositoryPathUri.LocalPath, localPath));
        }

        public string GetAdvertisementVersionSpecificDataPath() =>
            _advertisementHandler.GetAdvertisementVersionSpecificDataPath(_productService.SelectedVersion.Id, _productService.SelectedVersion.AdvertisementHtml);

        public void SetSelectedHelpLanguagesForInstallation(IEnumerable<string> languages) =>
            _onlineHelpService.SelectedLanguagesForInstallation = languages?.ToList();

        public void SetSelectedHelpLanguagesForUninstallation(IEnumerable<string> languages) =>
            _onlineHelpService.SelectedLanguagesForUninstallation = languages?.ToList();

        public List<string> GetAvailableHelpLanguages() => _onlineHelpService.GetAvailableLanguages();

        public List<string> GetInstalledHelpLanguages() => _onlineHelpService.GetInstalledHelpLanguages(GetHelpDownloadPath());

        public HelpStandardization GetHelpStandardizationInstance() => _onlineHelpService.GetHelpStandardizationInstance();

        /// <summary>
        /// Zips the installer's log files (its own log and the Windows Installer logs) into the given file.
        /// </summary>
        public void CollectZipAndSaveLogFiles(string zipFilePath)
        {
            using (var zip = new ZipFile())
            {
                string logFile = UpdateLog.GetMachineExpertLogFilePath();
                if (File.Exists(logFile))
                {
                    zip.AddFile(logFile, string.Empty);
                }

                string msiLogDirectory = UpdateLog.GetMsiInstallerDirectoryPath();
                if (Directory.Exists(msiLogDirectory))
                {
                    foreach (var msiLog in Directory.GetFiles(msiLogDirectory, "*.log"))
                    {
                        zip.AddFile(msiLog, "Msi");
                    }
                }

                zip.Save(zipFilePath);
            }
        }

        #endregion

        public void Dispose()
        {
            UnsubscribeEvents();
            _componentService.Dispose();
        }

        private void SetInstallationType(InstallationType installationType)
        {
            _productService.UpdateServiceBasicRequirements(_productService.LocalRepositoryPathUri.LocalPath, installationType);
            _productHandler.InstallationType = installationType;
        }

        private InstallerProductConfiguration GetSelectedConfiguration() =>
            _productHandler.AvailableProducts.FirstOrDefault(p => p.Label == _productService.SelectedVersion.Label) ?? _productService.SelectedVersion;

        private List<ComponentInfo> GetSelectedComponents()
        {
            var stored = _productHandler.AvailableProducts.FirstOrDefault(p => p.Label == _productService.SelectedVersion?.Label);
            return stored?.Components ?? _productService.ProductComponentList.ComponentList;
        }

        private void ForEachSetComponent(string setName, Action<string, ComponentInfo> action)
        {
            var label = _productService.SelectedVersion.Label;
            var set = _productService.ProductComponentList.Sets.First(s => Utility.GetTranslationForCurrentlySelectedLanguage(s.Name) == setName);
            foreach (var name in set.ComponentNameList)
            {
                var component = GetSelectedComponents().Where(c => c.Name == name.Name)
                    .OrderByDescending(c => c.Version).ThenByDescending(c => c.Build).FirstOrDefault();
                if (component != null)
                {
                    action(label, component);
                }
            }
        }

        private VersionInfoDto ToVersionInfoDto(InstallerProductConfiguration version) => new VersionInfoDto
        {
            Id = version.Id,
            Build = version.Build,
            Version = version.Version,
            Name = version.Name,
            DisplayName = version.Name,
            InstallationStatus = version.IsInstalled ? _productHandler.GetProductInstallationStatus(version.Label) : InstallationStatus.NotInstalled,
            ProductSpecification = version.ProductSpecification,
            AddOnList = version.AddOnList,
            IsInstalled = version.IsInstalled,
            MeiMinimumInstalledVersion = version.MeiMinimumInstalledVersion,
            Label = version.Label,
            ReleaseInformation = version.ReleaseInformation,
            DocumentationPath = version.DocumentationPath,
            Components = version.Components?.Select(ToComponentInfoDto).ToList() ?? new List<ComponentInfoDto>(),
            InstallationPath = version.InstallationPath,
            InstallDirX86 = version.InstallDirX86,
            InstallDirX64 = version.InstallDirX64,
            IsInstallDirSelectable = version.IsInstallDirSelectable,
            IsOptionalComponentsDriveSelectable = version.IsOptionalComponentsDriveSelectable,
            AvailableLanguages = version.AvailableLanguages,
            OnlineHelpAvailable = version.OnlineHelpAvailable,
            IsHelpDownloadPathSelectable = version.IsHelpDownloadPathSelectable,
            AreCDSPackagesSupported = version.AreCDSPackagesSupported,
            CDSStoreServer = version.CDSStoreServer,
            HasAdvertisement = version.HasAdvertisement
        };

        private static ComponentInfoDto ToComponentInfoDto(ComponentInfo component) => new ComponentInfoDto
        {
            Name = component.Name,
            DisplayName = Utility.GetTranslatedComponentNameForCurrentlySelectedLanguage(component),
            Label = component.Label,
            Version = component.Version,
            Build = component.Build,
            UpgradeCode = component.UpgradeCode,
            Architecture = component.Architecture,
            LocalOfferId = component.LocalOfferId,
            IsLocalOfferCodeUnlocked = component.IsLocalOfferCodeUnlocked,
            IsAddOn = component.IsAddOn,
            IsExternalComponent = component.IsExternalComponent,
            IsContainerValvilia = component.IsContainerValvilia,
            IsPrerequisite = component.IsPrerequisite,
            IsDependency = component.IsDependency,
            IsSelectable = component.IsSelectable,
            IsInstalled = component.IsInstalled,
            IsInstall = component.IsInstall,
            IsUninstall = component.IsUninstall,
            CorrespondingProductLabel = component.CorrespondingProductLabel,
            UncompressedSize = component.UncompressedSize,
            Description = component.Description?.DefaultValue,
            InstallMode = (InstallModeDto)component.InstallMode,
            Requirements = ToRequirementsDto(component.Requirements),
            Translations = component.Translations == null ? null : new TranslationsDTO
            {
                Translation = component.Translations.Translation.Select(t => new TranslationDTO { Key = t.Key, Translations = t.Translations }).ToList()
            },
            ClassPathes = ToClassPathListDto(component.ClassPathes)
        };

        private static RequirementsDTO ToRequirementsDto(Requirements requirements)
        {
            var requirementsDto = new RequirementsDTO();
            requirementsDto.AddRange((requirements ?? new Requirements()).Select(requires => new RequirementDTO
            {
                RequiresType = (RequiresTypeDTO)requires.RequiresType,
                RequiresProduct = ToRequiresEntryDtos(requires.RequiresProduct),
                RequiresValvilia = ToRequiresEntryDtos(requires.RequiresValvilia)
            }));
            return requirementsDto;
        }

        private static List<RequiresEntryDTO> ToRequiresEntryDtos(List<RequiresEntry> entries) =>
            entries?.Select(e => new RequiresEntryDTO { Name = e.Name, MinVersion = e.MinVersion, MaxVersion = e.MaxVersion }).ToList() ?? new List<RequiresEntryDTO>();

        private static ClassPathListDto ToClassPathListDto(ClassPathes classPathes)
        {
            var classPathListDto = new ClassPathListDto();
            classPathListDto.AddRange((classPathes ?? new ClassPathes()).Select(classPath => new ClassPathDto
            {
                ClassPathElement = classPath.ClassPathElement.Select(e => new ClassPathElementDto { Translation = e.Translation, Weight = e.Weight }).ToList()
            }));
            return classPathListDto;
        }

        private void SubscribeEvents()
        {
            _componentService.MsiProgressChanged += ComponentService_MsiProgressChanged;
            _componentService.InstallerProgressChanged += ComponentService_InstallerProgressChanged;
            _componentService.DownloadProgressChanged += ComponentService_DownloadProgressChanged;
            _componentService.DownloadActionStarted += ComponentService_DownloadActionStarted;
            _componentService.InstallActionStarted += ComponentService_InstallActionStarted;
            _componentService.UninstallActionStarted += ComponentService_UninstallActionStarted;
            _componentService.InstallationStartedEvent += ComponentService_InstallationStarted;
            _componentService.InstallationCompletedEvent += ComponentService_InstallationCompleted;
            _componentService.UninstallationStartedEvent += ComponentService_UninstallationStarted;
            _componentService.UninstallationCompletedEvent += ComponentService_UninstallationCompleted;
            _componentService.ExecutionStarted += ComponentService_ExecutionStarted;
            _componentService.ExecutionCompleted += ComponentService_ExecutionCompleted;
            _componentService.RebootRequiredComponent += ComponentService_RebootRequiredComponent;
            _componentService.WrongChecksumOrSignature += ComponentService_WrongChecksumOrSignature;
            _componentService.PendingActionsCompletedEvent += ComponentService_PendingActionsCompleted;
            _productHandler.UpgradeProcessStartedEvent += ProductHandler_UpgradeProcessStarted;
            _productHandler.UpgradeCompletedEvent += ProductHandler_UpgradeCompleted;
            _productHandler.DowngradeProcessStartedEvent += ProductHandler_DowngradeProcessStarted;
            _productHandler.DowngradeProcessCompletedEvent += ProductHandler_DowngradeProcessCompleted;
            _productHandler.ProductUninstallationCompletedEvent += ProductHandler_ProductUninstallationCompleted;
            _offlineMediumService.OfflineMediumCreationStarted += OfflineMediumService_CreationStarted;
            _offlineMediumService.OfflineMediumCreationCompleted += OfflineMediumService_CreationCompleted;
            _onlineHelpService.HelpProgressEvent += OnlineHelpService_HelpProgressEvent;
        }

        private void UnsubscribeEvents()
        {
            _componentService.MsiProgressChanged -= ComponentService_MsiProgressChanged;
            _componentService.InstallerProgressChanged -= ComponentService_InstallerProgressChanged;
            _componentService.DownloadProgressChanged -= ComponentService_DownloadProgressChanged;
            _componentService.DownloadActionStarted -= ComponentService_DownloadActionStarted;
            _componentService.InstallActionStarted -= ComponentService_InstallActionStarted;
            _componentService.UninstallActionStarted -= ComponentService_UninstallActionStarted;
            _componentService.InstallationStartedEvent -= ComponentService_InstallationStarted;
            _componentService.InstallationCompletedEvent -= ComponentService_InstallationCompleted;
            _componentService.UninstallationStartedEvent -= ComponentService_UninstallationStarted;
            _componentService.UninstallationCompletedEvent -= ComponentService_UninstallationCompleted;
            _componentService.ExecutionStarted -= ComponentService_ExecutionStarted;
            _componentService.ExecutionCompleted -= ComponentService_ExecutionCompleted;
            _componentService.RebootRequiredComponent -= ComponentService_RebootRequiredComponent;
            _componentService.WrongChecksumOrSignature -= ComponentService_WrongChecksumOrSignature;
            _componentService.PendingActionsCompletedEvent -= ComponentService_PendingActionsCompleted;
            _productHandler.UpgradeProcessStartedEvent -= ProductHandler_UpgradeProcessStarted;
            _productHandler.UpgradeCompletedEvent -= ProductHandler_UpgradeCompleted;
            _productHandler.DowngradeProcessStartedEvent -= ProductHandler_DowngradeProcessStarted;
            _productHandler.DowngradeProcessCompletedEvent -= ProductHandler_DowngradeProcessCompleted;
            _productHandler.ProductUninstallationCompletedEvent -= ProductHandler_ProductUninstallationCompleted;
            _offlineMediumService.OfflineMediumCreationStarted -= OfflineMediumService_CreationStarted;
            _offlineMediumService.OfflineMediumCreationCompleted -= OfflineMediumService_CreationCompleted;
            _onlineHelpService.HelpProgressEvent -= OnlineHelpService_HelpProgressEvent;
        }

        /// <summary>
        /// The programs name the running state "executing".
        /// </summary>
        private static ActionInformationEventArgs ToActionInformation(InstallerActionEventArgs e) =>
            new ActionInformationEventArgs(e.ComponentName, e.CurrentActionIndex, e.ActionsCount, e.CurrentAction,
                e.CurrentStatus == InstallerStatus.Running ? InstallerStatusDto.Executing : (InstallerStatusDto)e.CurrentStatus);

        private void ComponentService_MsiProgressChanged(object sender, MsiProgressEventArgs e) => MsiInstallerProgressEvent?.Invoke(this, e);

        private void ComponentService_InstallerProgressChanged(object sender, InstallerProgressEventArgs e) => InstallerProgressEvent?.Invoke(this, e);

        private void ComponentService_DownloadProgressChanged(object sender, DownloadProgressEventArgs e) => DownloadManagerProgressEvent?.Invoke(this, e);

        private void ComponentService_DownloadActionStarted(object sender, InstallerActionEventArgs e) => DownloadActionStartEvent?.Invoke(this, ToActionInformation(e));

        private void ComponentService_InstallActionStarted(object sender, InstallerActionEventArgs e) => InstallActionStartEvent?.Invoke(this, ToActionInformation(e));

        private void ComponentService_UninstallActionStarted(object sender, InstallerActionEventArgs e) => UninstallActionStartEvent?.Invoke(this, ToActionInformation(e));

        private void ComponentService_InstallationStarted(object sender, InstallationStartEventArgs e) => InstallationStartedEvent?.Invoke(this, e);

        private void ComponentService_InstallationCompleted(object sender, InstallerActionCompletedEventArgs e) =>
            InstallationCompletedEvent?.Invoke(this, new ActionCompletedEventArgs(!e.CompletedWithErrors));

        private void ComponentService_UninstallationStarted(object sender, UninstallationStartEventArgs e) => UninstallationStartedEvent?.Invoke(this, e);

        private void ComponentService_UninstallationCompleted(object sender, InstallerActionCompletedEventArgs e) =>
            UninstallationCompletedEvent?.Invoke(this, new ActionCompletedEventArgs(!e.CompletedWithErrors));

        private void ComponentService_ExecutionStarted(object sender, EventArgs e) => ExecutionStartedEvent?.Invoke(this, e);

        private void ComponentService_ExecutionCompleted(object sender, EventArgs e) => ExecutionCompletedEvent?.Invoke(this, e);

        private void ComponentService_RebootRequiredComponent(object sender, RebootRequiredEventArgs e) => RebootRequiredComponentEvent?.Invoke(this, e);

        private void ComponentService_WrongChecksumOrSignature(object sender, WrongChecksumOrSignatureEventArgs e) => WrongChecksumOrSignatureEvent?.Invoke(this, e);

        private void ComponentService_PendingActionsCompleted(object sender, ProcessCompletedEventArgs e) =>
            PendingActionsCompletedEvent?.Invoke(this, new ActionCompletedEventArgs(e.IsProcessCompleted));

        private void ProductHandler_UpgradeProcessStarted(object sender, UpgradeProcessStartedEventArgs e) => UpgradeProcessStartedEvent?.Invoke(this, e);

        private void ProductHandler_UpgradeCompleted(object sender, UpdateProductEventArgs e) =>
            UpgradeCompletedEvent?.Invoke(this, new ActionCompletedEventArgs(e.IsActionSucceed));

        private void ProductHandler_DowngradeProcessStarted(object sender, DowngradeProcessStartedEventArgs e) => DowngradeProcessStartedEvent?.Invoke(this, e);

        private void ProductHandler_DowngradeProcessCompleted(object sender, UpdateProductEventArgs e) =>
            DowngradeProcessCompletedEvent?.Invoke(this, new ActionCompletedEventArgs(e.IsActionSucceed));

        private void ProductHandler_ProductUninstallationCompleted(object sender, ProductUninstallationCompletedEventArgs e) =>
            ProductUninstallationCompletedEvent?.Invoke(this, new ActionCompletedEventArgs(e.IsUninstallationCompleted));

        private void OfflineMediumService_CreationStarted(object sender, EventArgs e) => OfflineMediumCreationStartedEvent?.Invoke(this, e);

        private void OfflineMediumService_CreationCompleted(object sender, ActionCompletedEventArgs e) => OfflineMediumCreationCompletedEvent?.Invoke(this, e);

        private void OnlineHelpService_HelpProgressEvent(object sender, HelpProgressEventArgs e) =>
            HelpProgressEvent?.Invoke(this, new ProgressEventArgs((int)e.ProgressInPercent, e.ProgressInPercent >= 100));
    }
}
