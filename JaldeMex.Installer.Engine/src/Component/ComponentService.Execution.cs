using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.CDSPackage;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.DiskSpace;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Engine.OnlineHelp;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.RequiredComponents;
using JaldeMex.Installer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// The part of the component service that holds the current selection and execution state, creates the
    /// handlers that do the work and hands the calls on to them.
    /// </summary>
    public partial class ComponentService : IBaseService
    {
        private readonly ManualResetEvent _resumeEvent = new ManualResetEvent(true);
        private readonly IProductHandler _productHandler;
        private readonly IProductService _productService;
        private readonly DiskSpaceService _diskSpaceService;
        private string productName;
        private string cdsPackageName;

        public ComponentService(IProductHandler productHandler, IProductService productService, DatabaseService databaseService,
            IDownloadService downloadService, BasicComponentHandler basicComponentHandler, IOnlineHelpService onlineHelpService,
            DiskSpaceService diskSpaceService)
        {
            _productHandler = productHandler;
            _productService = productService;
            _diskSpaceService = diskSpaceService;
            AddOnHandler = new AddOnHandler(this, productHandler, productService, databaseService, downloadService);
            InstallUninstallHandler = new InstallUninstallHandler(this, productHandler, productService, databaseService,
                basicComponentHandler, onlineHelpService, AddOnHandler);
            DownloadHandler = new DownloadHandler(this, downloadService, productHandler, productService);
            ExtractionHandler = new ExtractionHandler(this, productService);
            PendingActionsHandler = new PendingActionsHandler(this, databaseService, productHandler, productService, downloadService);
            ComponentSelectionHandler = new ComponentSelectionHandler(productHandler);
            CDSPackageHandler = new CDSPackageHandler(this, databaseService, productHandler);
            InstallUninstallHandler.SubscribeEvents();
            DownloadHandler.SubscribeEvents();
            ExtractionHandler.SubscribeEvents();
            productHandler.ProductUninstallationStartEvent += ProductHandler_ProductUninstallationStartEvent;
            productHandler.DowngradeComponentsUninstallStartEvent += ProductHandler_DowngradeComponentsUninstallStartEvent;
            productHandler.UpgradeComponentsInstallationStartEvent += ProductHandler_UpgradeComponentsInstallationStartEvent;
        }

        public InstallUninstallHandler InstallUninstallHandler { get; }

        public DownloadHandler DownloadHandler { get; }

        public ExtractionHandler ExtractionHandler { get; }

        public PendingActionsHandler PendingActionsHandler { get; }

        public AddOnHandler AddOnHandler { get; }

        public ComponentSelectionHandler ComponentSelectionHandler { get; }

        public CDSPackageHandler CDSPackageHandler { get; }

        public List<ComponentInfo> InstallableComponents { get; set; } = new List<ComponentInfo>();

        public List<ComponentInfo> UnInstallableComponents { get; set; } = new List<ComponentInfo>();

        public bool IsCancelAction { get; private set; }

        public bool RetryInstallation { get; set; }

        public int RetryInstallationCount { get; set; }

        public event EventHandler<InstallerActionEventArgs> DownloadActionStarted;

        public event EventHandler<InstallationStartEventArgs> InstallationStartedEvent;

        public event EventHandler<InstallerActionCompletedEventArgs> InstallationCompletedEvent;

        public event EventHandler<UninstallationStartEventArgs> UninstallationStartedEvent;

        public event EventHandler<InstallerActionCompletedEventArgs> UninstallationCompletedEvent;

        public event EventHandler<WrongChecksumOrSignatureEventArgs> WrongChecksumOrSignature;

        public event EventHandler<RebootRequiredEventArgs> RebootRequiredComponent;

        public event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;

        public event EventHandler<InstallerProgressEventArgs> InstallerProgressChanged;

        public event EventHandler<MsiProgressEventArgs> MsiProgressChanged;

        public event EventHandler<ProcessCompletedEventArgs> PendingActionsCompletedEvent;

        public void PauseExecution() => _resumeEvent.Reset();

        public void ResumeExecution() => _resumeEvent.Set();

        public void CancelExecution()
        {
            IsCancelAction = true;
            _resumeEvent.Set();
            CancelExecutionRequired?.Invoke(this, EventArgs.Empty);
        }

        public void ResetCancellation()
        {
            IsCancelAction = false;
            DownloadHandler.ResetCancellationStatus();
        }

        /// <summary>
        /// Waits while the execution is paused, then tells whether it was cancelled.
        /// </summary>
        public bool IsActionCancelled()
        {
            _resumeEvent.WaitOne();
            return IsCancelAction;
        }

        public void RaiseInstallAction(int index, InstallerAction action, InstallerStatus status) =>
            InstallActionStarted?.Invoke(this, CreateActionEventArgs(InstallableComponents, index, action, status));

        public void RaiseDownloadAction(int index, InstallerAction action, InstallerStatus status) =>
            DownloadActionStarted?.Invoke(this, CreateActionEventArgs(InstallableComponents, index, action, status));

        public void RaiseInstallActionStartEvent(object sender, InstallerActionEventArgs e) => InstallActionStarted?.Invoke(sender, e);

        public void RaiseUninstallActionStartEvent(object sender, InstallerActionEventArgs e) => UninstallActionStarted?.Invoke(sender, e);

        public void RaiseRebootRequiredComponentEvent(object sender, RebootRequiredEventArgs e) => RebootRequiredComponent?.Invoke(sender, e);

        public void RaiseDownloadProgressStartEvent(object sender, DownloadProgressEventArgs e) => DownloadProgressChanged?.Invoke(sender, e);

        public void ExtractionStartEvent(object sender, InstallerProgressEventArgs e) => InstallerProgressChanged?.Invoke(sender, e);

        public void MsiInstallerProgressStartEvent(object sender, InstallerProgressEventArgs e) => InstallerProgressChanged?.Invoke(sender, e);

        public void BasicComponentHandler_InstallerProgressStartEvent(object sender, InstallerProgressEventArgs e) => InstallerProgressChanged?.Invoke(sender, e);

        public void InstallComponentHandler_MsiProgressEvent(object sender, MsiProgressEventArgs e) => MsiProgressChanged?.Invoke(sender, e);

        public void InstallationStarted(object sender, InstallationStartEventArgs e) => InstallationStartedEvent?.Invoke(sender, e);

        public void InstallationCompleted(object sender, InstallerActionCompletedEventArgs e) => InstallationCompletedEvent?.Invoke(sender, e);

        public void UninstallationStarted(object sender, UninstallationStartEventArgs e) => UninstallationStartedEvent?.Invoke(sender, e);

        public void UninstallationCompleted(object sender, InstallerActionCompletedEventArgs e) => UninstallationCompletedEvent?.Invoke(sender, e);

        /// <summary>
        /// Asks whether a component whose checksum or signature is wrong may be used all the same; without
        /// an answer it may not.
        /// </summary>
        public bool RaiseWrongChecksumOrSignatureEvent(object sender, WrongChecksumOrSignatureEventArgs e)
        {
            WrongChecksumOrSignature?.Invoke(sender, e);
            return e.IsSignatureIgnoredByUser;
        }

        public void StartExtraction(int componentIndex) => ExtractionHandler.StartExtraction(componentIndex);

        public void StartExtraction(ComponentInfo component) => ExtractionHandler.StartExtraction(component);

        public string ExtractContainerValvilia(string componentPath) => ExtractionHandler.ExtractContainerValvilia(componentPath);

        public Task<bool> StartDownload(string selectedProductLabel) => DownloadHandler.StartDownload(selectedProductLabel);

        public void SelectComponent(string productLabel, string componentLabel, bool useLatestVersionComponents) =>
            ComponentSelectionHandler.SelectComponent(productLabel, componentLabel, useLatestVersionComponents);

        public void UnselectComponent(string productLabel, string componentLabel) =>
            ComponentSelectionHandler.UnselectComponent(productLabel, componentLabel);

        public void CleanUpSelection(string productLabel) => ComponentSelectionHandler.CleanUpSelection(productLabel);

        public void AutoSelectInstalledComponentsDependencies(string productLabel) =>
            ComponentSelectionHandler.AutoSelectInstalledComponentsDependencies(productLabel);

        public List<ComponentInfo> GetInstallableComponents(string productLabel) =>
            GetProductComponents(productLabel).Where(c => c.IsInstall).ToList();

        public List<ComponentInfo> GetUnInstallableComponents(string productLabel) =>
            GetProductComponents(productLabel).Where(c => c.IsUninstall).ToList();

        public void InstallComponents(string productLabel, ProductInstallerActionType installerActionType) =>
            InstallUninstallHandler.InstallComponents(productLabel, installerActionType);

        public void UninstallComponents(string productLabel, ProductInstallerActionType installerActionType) =>
            InstallUninstallHandler.UninstallComponents(productLabel, installerActionType);

        public void ClearInstallComponents() => InstallableComponents = new List<ComponentInfo>();

        public void ClearUnInstallComponents() => UnInstallableComponents = new List<ComponentInfo>();

        public void AddPendingActions(string productLabel) => PendingActionsHandler.AddPendingActions(productLabel);

        public void ClearPendingActions() => PendingActionsHandler.ClearPendingActions();

        public IReadOnlyCollection<ComponentPendingAction> GetPendingComponentList() => PendingActionsHandler.GetPendingComponentList();

        /// <summary>
        /// Retries the stored pending actions: the uninstalls of the product they were recorded for, then its installs.
        /// </summary>
        public void ExecutePendingActions() => ExecutePendingActions(GetPendingComponentList().ToList());

        /// <summary>
        /// Retries these pending actions: the uninstalls of the product they were recorded for, then its installs;
        /// PendingActionsCompletedEvent tells whether none is left.
        /// </summary>
        public void ExecutePendingActions(List<ComponentPendingAction> pendingActions)
        {
            if (pendingActions.Count == 0)
            {
                return;
            }

            bool isCompleted = false;
            try
            {
                // The actions are retried against the source they were recorded with.
                _productService.UpdateProductList(pendingActions.First().SourcePath);
                var uninstallActions = PendingActionsHandler.GetUninstallPendingActions(pendingActions);
                var installActions = PendingActionsHandler.GetInstallPendingActions(pendingActions);
                string uninstallLabel = uninstallActions.FirstOrDefault()?.ProductLabel ?? installActions.First().ProductLabel;
                string installLabel = installActions.FirstOrDefault()?.ProductLabel ?? uninstallLabel;
                string installProductId = _productHandler.AvailableProducts.FirstOrDefault(p => p.Label == installLabel)?.Id;
                PendingActionsHandler.ExecutePendingActions(uninstallActions, uninstallLabel, installLabel, installProductId);
                isCompleted = GetPendingComponentList().Count == 0;
            }
            finally
            {
                PendingActionsCompletedEvent?.Invoke(this, new ProcessCompletedEventArgs(isCompleted));
            }
        }

        /// <summary>
        /// Names the selected components that this machine's architecture can't run.
        /// </summary>
        public List<string> CheckArchitectureOfSelectedComponents(string productLabel) =>
            GetInstallableComponents(productLabel)
                .Where(c => !_productHandler.IsComputerArchitectureSuitable(new List<ComponentInfo> { c }, System.Environment.Is64BitOperatingSystem))
                .Select(c => c.Name).ToList();

        public List<ComponentInfo> GetSelectedComponentsWhichNeedDotNet35(string productLabel) =>
            GetInstallableComponents(productLabel)
                .Where(c => c.IsDotNet35Required && !RequiredComponentService.IsDotNetVersionInstalled("3.5")).ToList();

        public RequiredSpaceResponse GetRequiredSpace()
        {
            var selectedVersion = _productService.SelectedVersion;
            return _diskSpaceService.GetRequiredSpaceResponse(selectedVersion, GetInstallableComponents(selectedVersion.Label),
                GetUnInstallableComponents(selectedVersion.Label), _productService.SourceMode);
        }

        public void Dispose()
        {
            _productHandler.ProductUninstallationStartEvent -= ProductHandler_ProductUninstallationStartEvent;
            _productHandler.DowngradeComponentsUninstallStartEvent -= ProductHandler_DowngradeComponentsUninstallStartEvent;
            _productHandler.UpgradeComponentsInstallationStartEvent -= ProductHandler_UpgradeComponentsInstallationStartEvent;
            InstallUninstallHandler.UnsubscribeEvents();
            DownloadHandler.UnsubscribeEvents();
            ExtractionHandler.UnsubscribeEvents();
            InstallUninstallHandler.Dispose();
            DownloadHandler.Dispose();
        }

        /// <summary>
        /// The product handler asks for a whole product's components to be uninstalled.
        /// </summary>
        private void ProductHandler_ProductUninstallationStartEvent(object sender, UninstallProductEventArgs e) =>
            e.IsUninstallCompleted = Uninstall(e.ProductLabel, e.UninstallProducts, ProductInstallerActionType.ModifyingExistedProduct);

        /// <summary>
        /// The product handler asks for the old version's components to be uninstalled before an update.
        /// </summary>
        private void ProductHandler_DowngradeComponentsUninstallStartEvent(object sender, UninstallDowngradeComponentsEventArgs e) =>
            e.IsUninstallCompleted = Uninstall(e.ProductLabel, e.UninstallProducts, ProductInstallerActionType.ReplacingExistedProduct);

        /// <summary>
        /// The product handler asks for the new version's components to be installed after an update.
        /// </summary>
        private void ProductHandler_UpgradeComponentsInstallationStartEvent(object sender, InstallUpgradeComponentsEventArgs e)
        {
            foreach (var label in e.InstallableComponentsLabels)
            {
                SelectComponent(e.ProductLabel, label, true);
            }

            InstallableComponents = GetInstallableComponents(e.ProductLabel);
            InstallComponents(e.ProductLabel, ProductInstallerActionType.ReplacingExistedProduct);
            e.IsInstallCompleted = InstallableComponents.All(c => c.IsInstalled);
            CleanUpSelection(e.ProductLabel);
        }

        private bool Uninstall(string productLabel, List<ComponentInfo> components, ProductInstallerActionType actionType)
        {
            UnInstallableComponents = components;
            UninstallComponents(productLabel, actionType);
            return components.All(c => !c.IsInstalled);
        }

        private void MessageBoxResultEventHandler(object sender, EventArgs e) => _messageBoxEvent.Set();

        private IEnumerable<ComponentInfo> GetProductComponents(string productLabel) =>
            _productHandler.AvailableProducts.FirstOrDefault(p => p.Label == productLabel)?.Components ?? new List<ComponentInfo>();

        private static InstallerActionEventArgs CreateActionEventArgs(List<ComponentInfo> components, int index, InstallerAction action,
            InstallerStatus status) =>
            new InstallerActionEventArgs(Utility.GetTranslatedComponentNameForCurrentlySelectedLanguage(components[index]), index + 1,
                components.Count, action, status);
    }
}
