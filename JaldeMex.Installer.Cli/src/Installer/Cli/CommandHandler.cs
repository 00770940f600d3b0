/*
 * Turns parsed command-line options into calls on one Facade instance and reports progress and
 * results on the console. The constructor attaches handlers to the facade's events, and Dispose
 * disposes the facade and then detaches them. Most install-type commands run RetryPendingActions
 * first. They then call PrepareInstallation, which validates the source, loads the product list,
 * resolves product, version and build, and creates the service. Uninstall-type commands call
 * PrepareUninstallation instead, which looks up an installed label and loads the product list
 * stored for it. The command then selects components or sets and executes them. The
 * _ignoreWrongChecksumOrSignature flag is set by a command and read back by the checksum event
 * handler while that command runs, and most failures are logged, printed through ErrorMessage, and
 * end the process with exit code -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using JaldeMex.Installer.Cli.Options;
using JaldeMex.Installer.Cli.Properties;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.MsiSeviceHandler;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Manifest.CDSPackage;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Cli
{
    using Environment = System.Environment;

    /// <summary>
    /// Every command changes state inside the one facade it holds: the loaded product list, the
    /// created service, the installation type and the selections. A command therefore relies on
    /// what its own prepare step just set, and commands on one instance are meant to run one after
    /// another.
    /// </summary>
    internal class CommandHandler : ICommandHandler, IDisposable
    {
        /// <summary>
        /// Owned by this handler: Dispose disposes it, so it must not be shared with code that
        /// outlives the handler.
        /// </summary>
        private readonly Facade _facade;
        /// <summary>
        /// Copied from the command options at the start of each install-type command and handed
        /// back to the facade whenever it raises WrongChecksumOrSignatureEvent. It is never reset,
        /// so a later command on the same instance that does not assign it keeps the earlier value.
        /// </summary>
        private bool _ignoreWrongChecksumOrSignature;

        public CommandHandler(Facade facade)
        {
            _facade = facade;
            // Subscribing here means events raised during any command, including pending-action
            // retries, are printed or answered; Dispose detaches the same handlers.
            SubscribeComponentServiceEvents();
        }

        private void Facade_ProductUninstallationCompletedEvent(object sender, ActionCompletedEventArgs e)
        {
            // A failed uninstall prints nothing here; the command method's catch block reports
            // errors.
            if (e.IsActionSuccessfully)
            {
                Console.WriteLine("Product uninstalled completely");
            }
        }

        private void Facade_DowngradeProcessCompletedEvent(object sender, ActionCompletedEventArgs e)
        {
            UpdateProductInstallationStatus(e);
        }

        private void Facade_UpgradeCompletedEvent(object sender, ActionCompletedEventArgs e)
        {
            UpdateProductInstallationStatus(e);
        }

        /// <summary>
        /// Shared by the upgrade and downgrade completion events, so both report success or the
        /// retry hint with the same wording.
        /// </summary>
        private void UpdateProductInstallationStatus(ActionCompletedEventArgs e)
        {
            if (e.IsActionSuccessfully)
            {
                Console.WriteLine(Resources.ProductSuccessfullyUpdated);
                return;
            }

            Console.WriteLine("Product was not successfully updated. Retry the pending actions");
        }

        private void Facade_OfflineMediumCreationCompletedEvent(object sender, ActionCompletedEventArgs e)
        {
            // Only a successful creation is announced; failures surface through the exception
            // handling in CreateOfflineMedium.
            if (!e.IsActionSuccessfully)
            {
                return;
            }

            Console.WriteLine(Resources.OfflineMediumCreationCompleted);
        }

        private void Facade_UninstallationStartedEvent(object sender, EventArgs e)
        {
            Console.WriteLine(Resources.UninstallationProcessStarted);
        }

        private void Facade_UninstallActionStartEvent(object sender, ActionInformationEventArgs e)
        {
            // Only the Executing status produces output; any other status of the same action is
            // ignored.
            if (e.CurrentStatus == InstallerStatusDto.Executing)
            {
                // Output is the long time string, the formatted resource text, then the step
                // counter, e.g. index 3 of 10 actions gives "(step 3/10)".
                Console.WriteLine($@"{DateTime.Now.ToLongTimeString()}{string.Format(Resources.Uninstalling_Component, e.ComponentName)} (step {e.CurrentActionIndex}/{e.ActionsCount})");
            }
        }

        private void Facade_InstallationStartedEvent(object sender, EventArgs e)
        {
            Console.WriteLine(Resources.InstallationProcessStarted);
        }

        private void Facade_InstallActionStartEvent(object sender, ActionInformationEventArgs e)
        {
            // Non-executing statuses return before the switch, so the switch below only ever sees
            // actions that are starting.
            if (e.CurrentStatus != InstallerStatusDto.Executing)
            {
                return;
            }

            // Extraction and Install print a line; Uninstall and Download print nothing here
            // because the UninstallActionStartEvent and DownloadActionStartEvent handlers print
            // those steps.
            switch (e.CurrentAction)
            {
                case InstallerAction.Extraction:
                    Console.WriteLine($@"{DateTime.Now.ToLongTimeString()}{string.Format(Resources.Extracting_Component, e.ComponentName)} (step {e.CurrentActionIndex}/{e.ActionsCount})");
                    break;
                case InstallerAction.Install:
                    Console.WriteLine($@"{DateTime.Now.ToLongTimeString()}{string.Format(Resources.Installing_Component, e.ComponentName)} (step {e.CurrentActionIndex}/{e.ActionsCount})");
                    break;
                case InstallerAction.Uninstall:
                    break;
                case InstallerAction.Download:
                    break;
                default:
                    // Any other action value throws out of the handler and therefore back into the
                    // facade code that raised the event.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Facade_OfflineMediumCreationStartedEvent(object sender, EventArgs e)
        {
            Console.WriteLine(Environment.NewLine + Resources.OfflineMediumCreationStarted + Environment.NewLine);
        }

        private void Facade_DownloadActionStartEvent(object sender, ActionInformationEventArgs e)
        {
            if (e.CurrentStatus == InstallerStatusDto.Executing)
            {
                Console.WriteLine($@"{DateTime.Now.ToLongTimeString()} Downloading component: {e.ComponentName} (step {e.CurrentActionIndex}/{e.ActionsCount})");
            }
        }

        private void Facade_RebootRequiredComponentEvent(object sender, EventArgs e)
        {
            Console.WriteLine(Resources.RestartRequired);
        }

        private void Facade_WrongChecksumOrSignatureEvent(object sender, WrongChecksumOrSignatureEventArgs e)
        {
            // No prompt is shown: the answer comes from the command option and is passed back to
            // the facade by writing it into the event arguments.
            e.IsSignatureIgnoredByUser = _ignoreWrongChecksumOrSignature;
        }

        /// <summary>
        /// Starts at -1 so that a first reported progress of 0 or more is printed.
        /// </summary>
        private int _oldHelpProgress = -1;

        public void Facade_HelpProgressEvent(object sender, ProgressEventArgs e)
        {
            try
            {
                // Prints only when progress rises, e.g. reports 10, 10, 12 print 10 and 12.
                // Because the field is never reset, a later run restarting at 0 stays silent until
                // it passes the highest value already shown.
                if (_oldHelpProgress >= e.Progress)
                {
                    return;
                }
                Console.WriteLine($@"{DateTime.Now.ToLongTimeString()} Help Progress: {e.Progress}");
                _oldHelpProgress = e.Progress;
            }
            catch (Exception exception)
            {
                // Any exception while reporting is logged and swallowed, so a console problem
                // cannot abort the help download that raised the event.
                UpdateLog.Error(exception.Message + Environment.NewLine + exception.StackTrace);
            }
        }

        private void SubscribeComponentServiceEvents()
        {
            // Fourteen handlers are attached here; UnSubscribeComponentServiceEvents must detach
            // the same set to keep the facade from holding references to this instance.
            _facade.MsiInstallerProgressEvent += Facade_MsiInstallerProgressEvent;
            _facade.DownloadActionStartEvent += Facade_DownloadActionStartEvent;
            _facade.InstallActionStartEvent += Facade_InstallActionStartEvent;
            _facade.InstallationStartedEvent += Facade_InstallationStartedEvent;
            _facade.UninstallActionStartEvent += Facade_UninstallActionStartEvent;
            _facade.UninstallationStartedEvent += Facade_UninstallationStartedEvent;
            _facade.OfflineMediumCreationStartedEvent += Facade_OfflineMediumCreationStartedEvent;
            _facade.OfflineMediumCreationCompletedEvent += Facade_OfflineMediumCreationCompletedEvent;
            _facade.RebootRequiredComponentEvent += Facade_RebootRequiredComponentEvent;
            _facade.UpgradeCompletedEvent += Facade_UpgradeCompletedEvent;
            _facade.DowngradeProcessCompletedEvent += Facade_DowngradeProcessCompletedEvent;
            _facade.ProductUninstallationCompletedEvent += Facade_ProductUninstallationCompletedEvent;
            _facade.WrongChecksumOrSignatureEvent += Facade_WrongChecksumOrSignatureEvent;
            _facade.HelpProgressEvent += Facade_HelpProgressEvent;
        }

        private void Facade_MsiInstallerProgressEvent(object sender, MsiProgressEventArgs e)
        {
            // MSI prompts are answered automatically with the facade's default result for the
            // given option, so installation needs no interactive input.
            e.Result = _facade.GetDefaultMessageBoxResult(e.Option);
        }

        private void UnSubscribeComponentServiceEvents()
        {
            // Mirrors SubscribeComponentServiceEvents handler for handler; a handler added there
            // must also be removed here.
            _facade.DownloadActionStartEvent -= Facade_DownloadActionStartEvent;
            _facade.MsiInstallerProgressEvent -= Facade_MsiInstallerProgressEvent;
            _facade.InstallActionStartEvent -= Facade_InstallActionStartEvent;
            _facade.InstallationStartedEvent -= Facade_InstallationStartedEvent;
            _facade.UninstallActionStartEvent -= Facade_UninstallActionStartEvent;
            _facade.UninstallationStartedEvent -= Facade_UninstallationStartedEvent;
            _facade.OfflineMediumCreationStartedEvent -= Facade_OfflineMediumCreationStartedEvent;
            _facade.OfflineMediumCreationCompletedEvent -= Facade_OfflineMediumCreationCompletedEvent;
            _facade.RebootRequiredComponentEvent -= Facade_RebootRequiredComponentEvent;
            _facade.UpgradeCompletedEvent -= Facade_UpgradeCompletedEvent;
            _facade.DowngradeProcessCompletedEvent -= Facade_DowngradeProcessCompletedEvent;
            _facade.ProductUninstallationCompletedEvent -= Facade_ProductUninstallationCompletedEvent;
            _facade.WrongChecksumOrSignatureEvent -= Facade_WrongChecksumOrSignatureEvent;
            _facade.HelpProgressEvent -= Facade_HelpProgressEvent;
        }

        public List<string> GetSourceList()
        {
            // Plain pass-through; no source is validated or loaded first.
            return _facade.GetSourceList();
        }

        /// <summary>
        /// Failures are reported on the console and turned into an empty list, so callers see an
        /// empty result rather than an exception.
        /// </summary>
        public List<ProductInfoDto> GetProducts(AvailableProducts availableProductsOptions)
        {
            try
            {
                // Returns null for an invalid source, but as shown IsLocalRepositoryValid throws
                // instead, and that lands in the catch, which reports it and returns an empty list.
                return IsLocalRepositoryValid(availableProductsOptions.Source) ? _facade.GetAvailableProducts() : null;
            }
            catch(Exception exception)
            {
                // ErrorMessage prints a BaseException message alone and prefixes any other error
                // with the given resource text.
                ErrorMessage(exception, Resources.UnableToGetVersionInformation);
                return new List<ProductInfoDto>();
            }
        }

        /// <summary>
        /// Tries the source-based route first. If that throws, it falls back to the product list
        /// stored for the installed version, so components can still be listed for an installed
        /// product whose source is gone.
        /// </summary>
        public List<ComponentInfoDto> GetAvailableComponents(AvailableComponents availableComponentsOptions)
        {
            try
            {
                // getCommand true skips the database insertion and the installed-build matching in
                // GetVersion, so this only loads data and creates the service.
                PrepareInstallation(availableComponentsOptions, getCommand: true);
                return _facade.GetAvailableComponents();
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                try
                {
                    var productDetails = new ProductDetails
                    {
                        ProductId = availableComponentsOptions.ProductId,
                        Version = availableComponentsOptions.Version,
                        Build = availableComponentsOptions.Build
                    };

                    // PrepareUninstallation uses only ProductId and Version, so the Build copied
                    // above plays no part here; it throws if that version is not installed.
                    PrepareUninstallation(productDetails);

                    return _facade.GetAvailableComponents();
                }
                catch (Exception installerException)
                {
                    UpdateLog.Error(installerException.Message + "\n" + installerException.StackTrace);
                    // Both failures are logged; the user gets one combined not-found message with
                    // possible reasons.
                    throw new BaseException(Resources.Components_NotFound + Resources.PossibleReasons);
                }
            }
        }

        /// <summary>
        /// Uses no source at all: it always reads the stored list of an installed version and lets
        /// the not-installed BaseException propagate to the caller, since nothing here catches it.
        /// </summary>
        public List<SetInfoDto> GetAvailableSets(VersionInfoDto versionInfo)
        {
            var productDetails = new ProductDetails
            {
                ProductId = versionInfo.Id,
                Version = versionInfo.Version,
                Build = versionInfo.Build
            };
            PrepareUninstallation(productDetails);

            return _facade.GetAvailableSets();
        }

        public IReadOnlyCollection<VersionInfoDto> GetVersions(AvailableVersions availableVersionsOptions)
        {
            try
            {
                if (!IsLocalRepositoryValid(availableVersionsOptions.Source))
                {
                    return null;
                }

                // GetProduct throws a BaseException for a null or unknown product id, which the
                // catch below prints before returning an empty list.
                var selectedProduct = GetProduct(availableVersionsOptions.ProductId);
                return selectedProduct != null ? _facade.GetAvailableVersions(selectedProduct.Id) : null;
            }
            catch(Exception exception)
            {
                // Same reporting as GetProducts: the message is printed and an empty list stands
                // in for the error.
                ErrorMessage(exception, Resources.UnableToGetVersionInformation);
                return new List<VersionInfoDto>();
            }
        }

        public List<SetInfoDto> GetAvailableSets(AvailableSets availableSetsOptions)
        {
            try
            {
                PrepareInstallation(availableSetsOptions, getCommand: true);
                return _facade.GetAvailableSets();
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                try
                {
                    var productDetails = new ProductDetails
                    {
                        ProductId = availableSetsOptions.ProductId,
                        Version = availableSetsOptions.Version,
                        Build = availableSetsOptions.Build
                    };

                    PrepareUninstallation(productDetails);

                    return _facade.GetAvailableSets();
                }
                catch (Exception installerException)
                {
                    UpdateLog.Error(installerException.Message + "\n" + installerException.StackTrace);
                    throw new BaseException(Resources.Sets_NotFound + Resources.PossibleReasons);
                }
            }
        }

        public async Task<bool> CreateOfflineMedium(OfflineMediumCreator offlineMediumCreatorOptions)
        {
            try
            {
                // With no destination given, the folder sits next to the Personal folder, e.g. a
                // Documents folder under a profile folder gives that profile folder, then
                // Downloads, then OfflineMedium.
                if (string.IsNullOrEmpty(offlineMediumCreatorOptions.DestinationPath))
                {
                    offlineMediumCreatorOptions.DestinationPath = Path.Combine(Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.Personal)),"Downloads", "OfflineMedium");
                }

                // Sets the medium creation mode before PrepareInstallation and before the
                // help-file flag, so both later steps see this mode already selected.
                _facade.SetCreateOfflineMediumType();
                // With getCommand true, nothing is written to the installed-product database and
                // the newest matching build from the source is chosen, so the medium reflects the
                // source listing.
                PrepareInstallation(offlineMediumCreatorOptions, getCommand: true);
                _facade.SetIncludeHelpFilesOfflineMediumCreation(offlineMediumCreatorOptions.IncludeHelpFiles);
                return await _facade.CreateOfflineMedium(offlineMediumCreatorOptions.DestinationPath, true);
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.OfflineMedium_Creation_Error);
                // On any error the process ends with -1, so an exception is never turned into a
                // false result.
                Environment.Exit(-1);
            }

            return true;
        }

        public void InstallFullProduct(InstallProduct installProductOptions)
        {
            try
            {
                // Set before RetryPendingActions so that checksum events raised while pending
                // actions are retried already get the user's choice.
                _ignoreWrongChecksumOrSignature = installProductOptions.IgnoreWrongChecksumOrSignatures;
                // False means pending actions failed and were not ignored; the process then ends
                // with -1 without touching the product.
                if (RetryPendingActions(installProductOptions.IgnorePendingActions))
                {
                    // For a version not yet installed, these languages are recorded with it; an
                    // empty or missing list falls back to every language the version offers.
                    var productLabel = PrepareInstallation(installProductOptions, installProductOptions.Languages);
                    // SetInstallationPaths looks the label up among installed versions with First,
                    // so it needs the label from PrepareInstallation; if no installed entry
                    // carries it, the exception lands in the catch below.
                    SetInstallationPaths(installProductOptions.InstallationPathApplication, installProductOptions.InstallationPathOlh, installProductOptions.InstallationDriveAdditionalComponents, productLabel);
                    var selectedVersion = _facade.GetSelectedVersion();
                    // Help languages are passed before InstallFullProduct starts so the run can
                    // use them.
                    _facade.SetSelectedHelpLanguagesForInstallation(installProductOptions.OfflineHelpLanguages);
                    Console.WriteLine(string.Format(Resources.Selected, selectedVersion.Name + Resources.Whitespace + selectedVersion.Version + Resources.Whitespace + selectedVersion.Build));
                    _facade.InstallFullProduct(productLabel);
                    Console.WriteLine(Resources.InstalllationCompleted);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.Product_Installation_Error);
                Environment.Exit(-1);
            }
        }

        public void UnInstallFullProduct(UnInstallProduct unInstallProductOptions)
        {
            try
            {
                if (RetryPendingActions(unInstallProductOptions.IgnorePendingActions))
                {
                    // PrepareUninstallation requires the version to be installed and returns its
                    // label, which identifies what to remove.
                    var productLabel = PrepareUninstallation(unInstallProductOptions);
                    var selectedVersion = _facade.GetSelectedVersion();
                    Console.WriteLine(string.Format(Resources.Selected, selectedVersion.Name + Resources.Whitespace + selectedVersion.Version + Resources.Whitespace + selectedVersion.Build));
                    // RemoveSharedComponents is passed through to the facade, which decides what
                    // counts as shared.
                    _facade.UninstallProduct(productLabel, unInstallProductOptions.RemoveSharedComponents);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.Product_Uninstallation_Error);
                Environment.Exit(-1);
            }
        }

        public void InstallLatestComponents(IInstallableComponents installLatestComponentsOptions, SortTypeDto sortType)
        {
            try
            {
                _ignoreWrongChecksumOrSignature = installLatestComponentsOptions.IgnoreWrongChecksumOrSignatures;
                // There is no else branch here: if pending actions fail, the method returns
                // normally and the process is not ended with -1.
                if (RetryPendingActions(installLatestComponentsOptions.IgnorePendingActions))
                {
                    // Duplicates are dropped before anything is prepared, e.g. components "A",
                    // "B", "A" become "A", "B".
                    var selectedComponents = installLatestComponentsOptions.Components.Distinct().ToList();
                    var productLabel = PrepareInstallation(installLatestComponentsOptions, installLatestComponentsOptions.Languages);
                    SetInstallationPaths(installLatestComponentsOptions.InstallationPathApplication, installLatestComponentsOptions.InstallationPathOlh, installLatestComponentsOptions.InstallationDriveAdditionalComponents, productLabel);
                    _facade.SetSelectedHelpLanguagesForInstallation(installLatestComponentsOptions.OfflineHelpLanguages);
                    var selectedVersion = _facade.GetSelectedVersion();
                    Console.WriteLine(string.Format(Resources.Selected, selectedVersion.Name + Resources.Whitespace + selectedVersion.Version + Resources.Whitespace + selectedVersion.Build));
                    _facade.InstallLatestComponents(productLabel, selectedComponents, sortType);
                    Console.WriteLine(Resources.InstalllationCompleted);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.Installation_Error);
                Environment.Exit(-1);
            }
        }
        public void UnInstallComponents(IUnInstallComponents unInstallComponents, SortTypeDto sortType)
        {
            try
            {
                if (RetryPendingActions(unInstallComponents.IgnorePendingActions))
                {
                    // Same duplicate removal as for installation; order of first appearance is
                    // kept.
                    var selectedComponents = unInstallComponents.Components.Distinct().ToList();
                    var productLabel = PrepareUninstallation(unInstallComponents);
                    var selectedVersion = _facade.GetSelectedVersion();
                    Console.WriteLine(string.Format(Resources.Selected, selectedVersion.Name + Resources.Whitespace + selectedVersion.Version + Resources.Whitespace + selectedVersion.Build));
                    _facade.UninstallComponents(productLabel, selectedComponents, sortType);
                    Console.WriteLine(Resources.UninstallationCompleted);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.Uninstallation_Error);
                Environment.Exit(-1);
            }
        }

        public void InstallSets(InstallSets installSetsOptions)
        {
            try
            {
                _ignoreWrongChecksumOrSignature = installSetsOptions.IgnoreWrongChecksumOrSignatures;
                if (RetryPendingActions(installSetsOptions.IgnorePendingActions))
                {
                    var productLabel = PrepareInstallation(installSetsOptions, installSetsOptions.Languages);
                    SetInstallationPaths(installSetsOptions.InstallationPathApplication, installSetsOptions.InstallationPathOlh, installSetsOptions.InstallationDriveAdditionalComponents, productLabel);
                    // Sets are selected only after paths are set and the service exists; install
                    // true routes each name to SelectSetForInstallation.
                    SelectSets(installSetsOptions.Sets.ToList(), true);
                    var selectedVersion = _facade.GetSelectedVersion();
                    _facade.SetSelectedHelpLanguagesForInstallation(installSetsOptions.OfflineHelpLanguages);
                    Console.WriteLine(string.Format(Resources.Selected, selectedVersion.Name + Resources.Whitespace + selectedVersion.Version + Resources.Whitespace + selectedVersion.Build));
                    // Executes whatever the set selection marked; no product label is passed here.
                    _facade.ExecuteComponents();
                    Console.WriteLine(Resources.InstalllationCompleted);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.Installation_sets_error);
                Environment.Exit(-1);
            }
        }

        public void UnInstallSets(UnInstallSets unInstallSetsOptions)
        {
            try
            {
                if (RetryPendingActions(unInstallSetsOptions.IgnorePendingActions))
                {
                    // The returned label is not needed: set names are resolved against the product
                    // list this call loads for the installed version.
                    PrepareUninstallation(unInstallSetsOptions);
                    SelectSets(unInstallSetsOptions.Sets.ToList(), false);
                    var selectedVersion = _facade.GetSelectedVersion();
                    Console.WriteLine(string.Format(Resources.Selected, selectedVersion.Name + Resources.Whitespace + selectedVersion.Version + Resources.Whitespace + selectedVersion.Build));
                    _facade.ExecuteComponents();
                    Console.WriteLine(Resources.UninstallationCompleted);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.Uninstalltion_Sets_Error);
                Environment.Exit(-1);
            }
        }

        public void ActivateLocalOfferCode(LocalOfferCode localOfferCodeOptions)
        {
            try
            {
                // The code is checked first; an invalid one raises a BaseException whose message
                // ErrorMessage prints on its own.
                if (_facade.ValidateLocalOfferCode(localOfferCodeOptions.Code))
                {
                    // Works on the installed product only, so an offer code cannot be applied to a
                    // version that is not installed.
                    var productLabel = PrepareUninstallation(localOfferCodeOptions);
                    var unlockedComponents = _facade.AddLocalOfferCode(productLabel, localOfferCodeOptions.Code);
                    // An empty result is treated as an error, which prints the message and ends
                    // the process with -1.
                    if (unlockedComponents.Count > 0)
                    {
                        Console.WriteLine($@"{Resources.FollowingComponentsWereUnlocked}{string.Join(", ", unlockedComponents.Select(x => x.Name))}");
                    }
                    else
                    {
                        throw new BaseException("No component was unlocked or the components were already unlocked.");
                    }
                }
                else
                {
                    throw new BaseException(Resources.NotValidLoc);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, "Error occured: ");
                Environment.Exit(-1);
            }
        }

        public void UpdateProduct(UpdateProduct updateProductOptions)
        {
            try
            {
                _ignoreWrongChecksumOrSignature = updateProductOptions.IgnoreWrongChecksumOrSignatures;
                if (RetryPendingActions(updateProductOptions.IgnorePendingActions))
                {
                    // An empty language list and updateVersion true make GetVersion demand a build
                    // newer than the installed one and keep PrepareInstallation on the
                    // custom-installation branch.
                    var productLabel = PrepareInstallation(updateProductOptions, new List<string>(), true);
                    Console.WriteLine(Resources.ProductUpdateProcessStarted);
                    var selectedVersion = _facade.GetSelectedVersion();
                    Console.WriteLine(string.Format(Resources.Selected, selectedVersion.Name + Resources.Whitespace + selectedVersion.Version + Resources.Whitespace + selectedVersion.Build));
                    // Only records the new product info in the database; no components are
                    // executed by this command.
                    _facade.InsertProductInfoIntoDb(productLabel);
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.Error_Occured_While_UpdatingProduct);
                Environment.Exit(-1);
            }
        }

        public void InstallAddOn(InstallAddOn installAddOnOptions)
        {
            try
            {
                _ignoreWrongChecksumOrSignature = installAddOnOptions.IgnoreWrongChecksumOrSignatures;
                if (RetryPendingActions(installAddOnOptions.IgnorePendingActions))
                {
                    // Prepared against the installed version's stored product list, so the add-on
                    // needs that version to be installed but no source.
                    PrepareUninstallation(installAddOnOptions);
                    // A non-empty result is an error text from the import; it is printed and the
                    // process ends with -1.
                    var result = _facade.ImportExternalComponent(installAddOnOptions.ComponentPath, true);
                    if (!string.IsNullOrEmpty(result))
                    {
                        Console.WriteLine(result);
                        Environment.Exit(-1);
                    }

                    // The component name is the file name without extension, e.g. a path ending in
                    // MyAddOn.zip selects "MyAddOn".
                    var selectedComponents = new List<string> { Path.GetFileNameWithoutExtension(installAddOnOptions.ComponentPath) };
                    var selectedVersion = _facade.GetSelectedVersion();
                    Console.WriteLine(string.Format(Resources.Selected, selectedVersion.Name + Resources.Whitespace + selectedVersion.Version + Resources.Whitespace + selectedVersion.Build));
                    foreach (var component in selectedComponents)
                    {
                        _facade.SelectComponent(selectedVersion.Label, component, false);
                    }

                    _facade.ExecuteComponents();
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, string.Format(Resources.AddOn_InstallationError, installAddOnOptions.ComponentPath));
                Environment.Exit(-1);
            }

            // Reached only when nothing above ended the process.
            Console.WriteLine(Resources.AddOnInstallationCompleted);
        }

        public void InstallAddOns(IInstallAddOns installLatestAddOns, SortTypeDto sortType)
        {
            try
            {
                _ignoreWrongChecksumOrSignature = installLatestAddOns.IgnoreWrongChecksumOrSignatures;
                if (RetryPendingActions(installLatestAddOns.IgnorePendingActions))
                {
                    // Called with default arguments, so a version not yet installed is recorded
                    // with all its available languages before the add-ons are added.
                    PrepareInstallation(installLatestAddOns);
                    var componentLabels = new List<string>();

                    foreach (var addOnName in installLatestAddOns.AddOns)
                    {
                        // Each name is resolved to a component label using the sort type, and all
                        // labels are collected before any selection is made.
                        var addOnLabel = _facade.GetAddOnLabel(addOnName, sortType);
                        componentLabels.Add(addOnLabel);
                    }

                    var selectedVersion = _facade.GetSelectedVersion();
                    Console.WriteLine(string.Format(Resources.Selected, selectedVersion.Name + Resources.Whitespace + selectedVersion.Version + Resources.Whitespace + selectedVersion.Build));
                    foreach (var component in componentLabels)
                    {
                        _facade.SelectComponent(selectedVersion.Label, component, false);
                    }
                    _facade.ExecuteComponents();
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception exception)
            {
                // The error text lists every requested add-on name, joined with commas.
                ErrorMessage(exception, string.Format(Resources.AddOn_InstallationError, string.Join(", ", installLatestAddOns.AddOns)));
                Environment.Exit(-1);
            }
            Console.WriteLine(Resources.AddOnInstallationCompleted);
        }

        public List<ComponentInfoDto> GetAvailableAddOns(IProductDetails availableAddOns)
        {
            try
            {
                // getCommand true only loads data and creates the service; nothing is recorded as
                // installed.
                PrepareInstallation(availableAddOns, getCommand: true);
                return _facade.GetAvailableAddOns();

            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.AddOn_InstallationError);
                // The process ends here, so callers never receive a result from a failed lookup.
                Environment.Exit(-1);
            }

            return null;
        }

        public void UnInstallAddOns(IUnInstallAddOns unInstallAddOns, SortTypeDto sortType)
        {
            try
            {
                if (RetryPendingActions(unInstallAddOns.IgnorePendingActions))
                {
                    PrepareUninstallation(unInstallAddOns);

                    // The label of the selected version identifies which product each unselected
                    // add-on belongs to.
                    var selectedVersion = _facade.GetSelectedVersion();
                    foreach (var addOnName in unInstallAddOns.AddOns)
                    {
                        var addOnLabel = _facade.GetAddOnLabel(addOnName, sortType);
                        // Unselecting marks the add-on for removal when ExecuteComponents runs
                        // below.
                        _facade.UnselectComponent(selectedVersion.Label, addOnLabel);
                    }
                    _facade.ExecuteComponents();
                }
                else
                {
                    Environment.Exit(-1);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.ErrorOccuredWhileUninstallingAddOn);
                Environment.Exit(-1);
            }

            Console.WriteLine(Resources.AddOnUninstallationCompleted);

        }

        public void ImportCDSPackage(ImportCDSPackage importCDSPackageOptions)
        {
            try
            {
                _ignoreWrongChecksumOrSignature = importCDSPackageOptions.IgnoreWrongChecksumOrSignatures;
                // Loads the product list stored for the installed version;
                // GetInstalledProductLabel throws a BaseException if that version is not
                // installed.
                _facade.UpdateProductList(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", GetInstalledProductLabel(importCDSPackageOptions.ProductId, importCDSPackageOptions.Version)));
                var productInfo = GetProduct(importCDSPackageOptions.ProductId);
                // The version string is parsed as a System.Version, e.g. "2.1" works while text
                // without a dot throws and lands in the catch.
                _facade.ImportCDSPackage(importCDSPackageOptions.CDSPackagePath, productInfo.Name, new Version(importCDSPackageOptions.Version), GetInstalledProductLabel(importCDSPackageOptions.ProductId, importCDSPackageOptions.Version));
            }
            catch(Exception exception)
            {
                ErrorMessage(exception, Resources.CDSPackageImportError);
                Environment.Exit(-1);
            }

            Console.WriteLine(Resources.CDSPackageImportCompleted);
        }

        public void RemoveCDSPackage(RemoveCDSPackage removeCDSPackageOptions)
        {
            try
            {
                // Needs only the installed label; no product list is loaded before removal.
                _facade.RemoveCDSPackage(removeCDSPackageOptions.CDSPackageLabel, GetInstalledProductLabel(removeCDSPackageOptions.ProductId, removeCDSPackageOptions.Version));
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.CDSPackageRemoveError);
                Environment.Exit(-1);
            }

            Console.WriteLine(Resources.CDSPackageRemoveCompleted);
        }

        public List<CDSPackageManifest> GetAvailableCDSPackages(AvailableCDSPackages availableCDSPackages)
        {
            try
            {
                _facade.UpdateProductList(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", GetInstalledProductLabel(availableCDSPackages.ProductId, availableCDSPackages.Version)));
                // The result is discarded: the call is made so that an unknown product id fails
                // with a BaseException before the packages are read.
                GetProduct(availableCDSPackages.ProductId);
                return _facade.GetAllCDSPackagesForProduct(GetInstalledProductLabel(availableCDSPackages.ProductId, availableCDSPackages.Version));

            }
            catch (Exception exception)
            {
                // Only logs, with no console message, and then ends the process with -1.
                UpdateLog.Error(exception.Message + Environment.NewLine + exception.StackTrace);
                Environment.Exit(-1);
            }

            return null;
        }

        public void InstallCDSPackage(InstallCDSPackage installCDSPackageOptions)
        {
            try
            {
                _ignoreWrongChecksumOrSignature = installCDSPackageOptions.IgnoreWrongChecksumOrSignatures;
                _facade.UpdateProductList(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", GetInstalledProductLabel(installCDSPackageOptions.ProductId, installCDSPackageOptions.Version)));
                var productInfo = GetProduct(installCDSPackageOptions.ProductId);
                // With no languages given, the installed version's language keys are used.
                var listOfLanguages = GetListOfLanguagesForCDSPackageInstallation(installCDSPackageOptions.Languages, productInfo.Id, installCDSPackageOptions.Version);
                // Product name and parsed version come from the lookups above; the label is
                // computed again with the same arguments and so gives the same value.
                _facade.InstallCDSPackage(installCDSPackageOptions.CDSPackageLabel, productInfo.Name, new Version(installCDSPackageOptions.Version), GetInstalledProductLabel(installCDSPackageOptions.ProductId, installCDSPackageOptions.Version), listOfLanguages);
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.CDSPackageInstallError);
                Environment.Exit(-1);
            }

            Console.WriteLine(Resources.CDSPackageInstallationCompleted);
        }

        public void UnInstallCDSPackage(UnInstallCDSPackage unInstallCDSPackageOptions)
        {
            try
            {
                _facade.UpdateProductList(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", GetInstalledProductLabel(unInstallCDSPackageOptions.ProductId, unInstallCDSPackageOptions.Version)));
                var productInfo = GetProduct(unInstallCDSPackageOptions.ProductId);
                var listOfLanguages = GetListOfLanguagesForCDSPackageInstallation(unInstallCDSPackageOptions.Languages, productInfo.Id, unInstallCDSPackageOptions.Version);
                // Language handling is the same as for installation, so an uninstall without
                // languages covers every language key of the installed version.
                _facade.UninstallCDSPackage(unInstallCDSPackageOptions.CDSPackageLabel, productInfo.Name, new Version(unInstallCDSPackageOptions.Version), GetInstalledProductLabel(unInstallCDSPackageOptions.ProductId, unInstallCDSPackageOptions.Version), listOfLanguages);
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.CDSPackageUnInstallError);
                Environment.Exit(-1);
            }

            Console.WriteLine(Resources.CDSPackageUnInstallationCompleted);
        }

        public void ImportAndInstallCDSPackage(ImportAndInstallCDSPackage importAndInstallCDSPackageOptions)
        {
            try
            {
                _ignoreWrongChecksumOrSignature = importAndInstallCDSPackageOptions.IgnoreWrongChecksumOrSignatures;
                _facade.UpdateProductList(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", GetInstalledProductLabel(importAndInstallCDSPackageOptions.ProductId, importAndInstallCDSPackageOptions.Version)));
                var productInfo = GetProduct(importAndInstallCDSPackageOptions.ProductId);
                var listOfLanguages = GetListOfLanguagesForCDSPackageInstallation(importAndInstallCDSPackageOptions.Languages, productInfo.Id, importAndInstallCDSPackageOptions.Version);
                // Import and installation run in one facade call; any failure ends the process
                // before either completion line is printed.
                _facade.ImportAndInstallCDSPackage(importAndInstallCDSPackageOptions.CDSPackagePath, productInfo.Name, new Version(importAndInstallCDSPackageOptions.Version), GetInstalledProductLabel(importAndInstallCDSPackageOptions.ProductId, importAndInstallCDSPackageOptions.Version), listOfLanguages);
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.CDSPackageInstallError);
                Environment.Exit(-1);
            }

            Console.WriteLine(Resources.CDSPackageImportCompleted);
            Console.WriteLine(Resources.CDSPackageInstallationCompleted);
        }

        public void CollectLogFiles(CollectLogFiles collectLogFilesOptions)
        {
            try
            {
                // The zip path is passed unchanged; the facade collects, zips and saves the logs.
                _facade.CollectZipAndSaveLogFiles(collectLogFilesOptions.ZipFilePath);
            }
            catch (Exception exception)
            {
                ErrorMessage(exception, Resources.CollectLogFilesError);
                Environment.Exit(-1);
            }

            Console.WriteLine(Resources.CollectLogFilesCompleted);
        }

        /// <summary>
        /// Returns true when the command may continue and false when pending actions failed and the
        /// caller should stop.
        /// </summary>
        private bool RetryPendingActions(bool ignorePendingActions)
        {
            try
            {
                if (ignorePendingActions)
                {
                    // Ignoring means discarding the stored pending actions, not running them.
                    _facade.ClearPendingActions();
                    Console.WriteLine(Resources.IgnoredPendingActions);
                    return true;
                }

                Console.WriteLine(Resources.CheckingPendingActions);
                // An empty pending list lets the command continue at once.
                if (_facade.GetPendingActions().Count == 0)
                {
                    Console.WriteLine(Resources.PendingActionsNotExsited);
                    return true;
                }

                Console.WriteLine(Resources.ExecutingPendingActions);
                _facade.ExecutePendingActions();
                Console.WriteLine(Resources.PendingActionExecutionCompleted);
                return true;
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + Environment.NewLine + exception.StackTrace);

                // Matches the inner exception's exact type, so subclasses do not count. An inner
                // DirectoryNotFoundException or WebException clears the pending actions and lets
                // the command continue.
                if (exception.InnerException != null && (exception.InnerException.GetType() == typeof(DirectoryNotFoundException) || exception.InnerException.GetType() == typeof(WebException)))
                {
                    _facade.ClearPendingActions();
                    return true;
                }

                Console.WriteLine(Resources.PendingActionsFailed + exception.Message);
                Console.WriteLine(Resources.ProcessCanNotContinue);
                // Any other failure stops the caller, which then ends the process with -1.
                return false;
            }
        }

        /// <summary>
        /// Order matters: the source is validated and the product list loaded, then product and
        /// version are resolved, then the service is created, and only then is the installation
        /// type chosen. getCommand is for read-only queries and updateVersion for product updates;
        /// with either set, nothing is recorded.
        /// </summary>
        public string PrepareInstallation(IProductDetails product, IEnumerable<string> languages = null, bool updateVersion = false, bool getCommand = false)
        {
            var productDetails = GetProductDetails(product);

            // A null source is rejected before IsLocalRepositoryValid. That method loads the
            // product list as a side effect, and GetProduct and GetVersion below depend on that
            // list.
            if (productDetails.Source == null || !IsLocalRepositoryValid(productDetails.Source))
            {
                throw new BaseException("Specified source is not valid.");
            }

            var selectedProduct = GetProduct(productDetails.ProductId);
            var selectedVersion = GetVersion(selectedProduct, productDetails.Version, productDetails.Build, updateVersion, getCommand);
            // The service is created from the resolved version's label and id before the installed
            // check, so later facade calls have a service on every path.
            _facade.CreateService(selectedVersion.Label, selectedVersion.Id);
            // A first installation is one where no installed entry has both this Version and this
            // product Id, with updateVersion and getCommand false. For example, installing 2.0
            // while only 1.0 is installed takes this branch.
            if (_facade.GetInstalledVersions().Count(x => x.Version.Equals(selectedVersion.Version) && x.Id.Equals(selectedProduct.Id)) == 0 && !updateVersion && !getCommand)
            {
                if (languages == null || !languages.Any())
                {
                    // Falls back to the language values of the selected version when the caller
                    // gives none.
                    languages = selectedVersion.AvailableLanguages.Values;
                }

                // Duplicate languages are removed; InsertIntoDb refuses when the installed MEI
                // version is below the version's minimum.
                InsertIntoDb(languages.Distinct().ToList(), selectedVersion.MeiMinimumInstalledVersion);
                _facade.SetCompleteInstallationType();
            }
            else
            {
                // Installed versions, updates and queries all run as a custom installation.
                _facade.SetCustomInstallationType();
            }
            return selectedVersion.Label;
        }

        public string PrepareUninstallation(IUninstallDetails product)
        {
            _facade.SetCustomInstallationType();
            // Throws a BaseException before any facade state is changed further when the version
            // is not installed.
            var productLabel = GetInstalledProductLabel(product.ProductId, product.Version);
            // The product list is reloaded from a fixed per-label folder under the shared settings
            // folder, not from the chosen source. This lets uninstall and query commands work without
            // the original repository.
            _facade.UpdateProductList(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", productLabel));
            // Unlike PrepareInstallation, the service uses the product id from the options,
            // because no version object is resolved here.
            _facade.CreateService(productLabel, product.ProductId);
            return productLabel;
        }

        private ProductInfoDto GetProduct(string productId)
        {
            try
            {
                // The list is read before the null check, so a null id and an unknown id both end
                // in the same BaseException below.
                var availableProducts = _facade.GetAvailableProducts();
                if (productId == null)
                {
                    throw new ArgumentException();
                }

                // First throws when no product has this exact, case-sensitive id, and the catch
                // turns that into a user-facing message.
                return availableProducts.First(availableProduct => availableProduct.Id == productId);
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + Environment.NewLine + exception.StackTrace);
                throw new BaseException("Specified product is not available at selected source.");
            }
        }

        private VersionInfoDto GetVersion(ProductInfoDto selectedProduct, string versionNumber, string buildNumber, bool updateVersion, bool getCommand)
        {
            try
            {
                // Missing version or build numbers are filled with the newest values found in this
                // list.
                var availableVersions = _facade.GetAvailableVersions(selectedProduct.Id);

                if (versionNumber == null)
                {
                    // Sorting as System.Version orders numerically, e.g. "1.10" comes after "1.9",
                    // which plain string sorting would not do.
                    versionNumber = availableVersions.OrderBy(x => new Version(x.Version)).ToList().Last().Version;
                }

                if (buildNumber == null)
                {
                    // The newest build is chosen only among entries of the chosen version.
                    buildNumber = availableVersions.Where(x=>x.Version.Equals(versionNumber)).ToList().OrderBy(x => new Version(x.Build)).ToList().Last().Build;
                }

                var installedVersions = _facade.GetInstalledVersions();

                // When installing a version that is already installed, the requested build is
                // ignored and the available entry with the installed build is returned. Builds
                // compare as System.Version, so "1.02" equals "1.2".
                if (installedVersions.Count(x => x.Version.Equals(versionNumber) && x.Id.Equals(selectedProduct.Id)) > 0 && !updateVersion && !getCommand)
                {
                    var installedVersion = installedVersions.First(x => x.Version.Equals(versionNumber) && x.Id.Equals(selectedProduct.Id));
                    return availableVersions.First(x => x.Version.Equals(versionNumber) && new Version(x.Build).Equals(new Version(installedVersion.Build)));
                }

                // For an update of an installed version, the requested or newest build must be
                // strictly newer than the installed build.
                if (installedVersions.Count(x => x.Version.Equals(versionNumber) && x.Id.Equals(selectedProduct.Id)) > 0 & updateVersion && !getCommand)
                {
                    var versionToBeInstalled = availableVersions.First(x => x.Version.Equals(versionNumber) && x.Build.Equals(buildNumber));
                    var installedVersion = installedVersions.First(x => x.Version.Equals(versionNumber) && x.Id.Equals(selectedProduct.Id));
                    // E.g. installed build 1.0.9 and available 1.0.12 continue, while equal builds
                    // print a message and end the process with -1.
                    if (new Version(versionToBeInstalled.Build) <= new Version(installedVersion.Build))
                    {
                        Console.WriteLine(Resources.NoNewerBuildIsAvailable);
                        Environment.Exit(-1);
                    }

                    return versionToBeInstalled;
                }

                // Every other case needs an exact string match on both version and build; no match
                // throws and becomes the BaseException below.
                return availableVersions.First(x => x.Version.Equals(versionNumber) && x.Build.Equals(buildNumber));
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + Environment.NewLine + exception.StackTrace);
                throw new BaseException("Specified version or build is not available at selected source.");
            }
        }
        private string GetInstalledProductLabel(string productId, string versionNumber)
        {
            try
            {
                // Last picks the final matching entry when several installed entries share version
                // and product id.
                return _facade.GetInstalledVersions().Last(x => x.Version.Equals(versionNumber) && x.Id.Equals(productId)).Label;
            }
            catch
            {
                // Any failure, including no match, becomes the same not-installed message.
                throw new BaseException("Specified version is not installed.");
            }
        }




        private void SelectSets(List<string> setNames, bool install)
        {
            // The flag picks between install and uninstall selection; names are passed one at a
            // time in the given order.
            if (install)
            {
                foreach (var setName in setNames)
                {
                    _facade.SelectSetForInstallation(setName);
                }
            }
            else
            {
                foreach (var setName in setNames)
                {
                    _facade.SelectSetForUninstallation(setName);
                }
            }
        }


        private void ErrorMessage(Exception e, string externalMessage)
        {
            // Every error is logged with its stack trace before anything is printed.
            UpdateLog.Error(e.Message + Environment.NewLine + e.StackTrace);

            // Exact type check: a BaseException carries a user-facing message and is printed
            // alone, while subclasses and all other exceptions get the context prefix.
            if (e.GetType() == typeof(BaseException))
            {
                Console.WriteLine(e.Message);
                return;
            }

            Console.WriteLine(externalMessage + Environment.NewLine + Resources.Error + e.Message);
        }

        private void InsertIntoDb(List<string> languages, string meiMinimumInstalledVersion)
        {
            // The database insertion only happens when the installed MEI version meets the
            // selected version's minimum.
            if (_facade.IsProductMinRequirementFullFilled(meiMinimumInstalledVersion))
            {
                _facade.InsertIntoDb(languages);
                return;
            }

            // The message shows the current MEI version and the required minimum so the user can
            // see the gap.
            throw new BaseException(string.Format(Resources.MEINotSupportedError, Facade.GetMeiVersion(), meiMinimumInstalledVersion));
        }

        private bool IsLocalRepositoryValid(string sourcePath)
        {
            // The literal source string "Online" selects the remote server. Any other value must
            // be the path of an existing file, and its folder becomes the repository.
            if (sourcePath == Options.SourceMode.Online.ToString())
            {
                // The server must answer before anything else happens on the online path.
                if (!_facade.GetServerResponse())
                {
                    throw new BaseException(Resources.Bad_ServerReponse);
                }

                // The online listing is read from the facade's local repository path, taken as a
                // Uri's LocalPath.
                _facade.UpdateProductList(_facade.GetLocalRepositoryPath().LocalPath);
            }
            else if (File.Exists(sourcePath))
            {
                // The folder containing the given file becomes the repository the product list is
                // read from.
                _facade.UpdateProductList(Path.GetDirectoryName(sourcePath));
            }
            else
            {
                throw new BaseException(Resources.LocalRepositoryPathNotValid + sourcePath);
            }

            // Only true is ever returned; every failure path throws a BaseException instead.
            return true;
        }

        private ProductDetails GetProductDetails(IProductDetails installProductOptions)
        {
            // Copies the four fields PrepareInstallation uses into a fresh ProductDetails.
            return new ProductDetails
            {
                ProductId = installProductOptions.ProductId,
                Source = installProductOptions.Source,
                Version = installProductOptions.Version,
                Build = installProductOptions.Build
            };
        }

        private void SetInstallationPaths(string installationPathApplication, string installationPathOlh, string installationDriveAdditionalComponents, string productLabel)
        {
            // The product counts as 64-bit when any component of the installed entry with this
            // label has Architecture exactly "x64", compared case-sensitively.
            var is64Bit = _facade.GetInstalledVersions().First(x => x.Label.Equals(productLabel)).Components.Count(x => x.Architecture != null && x.Architecture.Equals("x64")) > 0;

            // The single application path goes to either the x64 or the x86 install directory,
            // never both; an empty value leaves the facade's default in place.
            if (is64Bit && !string.IsNullOrEmpty(installationPathApplication))
            {
                _facade.UpdateInstallDirX64(installationPathApplication);
            }
            else if (!is64Bit && !string.IsNullOrEmpty(installationPathApplication))
            {
                _facade.UpdateInstallDirX86(installationPathApplication);
            }

            // Each path option is applied only when given, so empty strings keep the current
            // setting.
            if (!string.IsNullOrEmpty(installationPathOlh))
            {
                _facade.UpdateHelpDownloadPath(installationPathOlh);
            }

            if (!string.IsNullOrEmpty(installationDriveAdditionalComponents))
            {
                _facade.UpdateInstallationDriveAdditionalComponents(installationDriveAdditionalComponents);
            }
        }

        private List<string> GetListOfLanguagesForCDSPackageInstallation(IEnumerable<string> specifiedLanguages, string productId, string productVersion)
        {
            var languagesForCDSPackageInstallation = new List<string>();

            // Without languages, the keys of the installed version's AvailableLanguages are used,
            // whereas PrepareInstallation falls back to that map's values.
            if (specifiedLanguages == null || specifiedLanguages.Count() == 0)
            {
                languagesForCDSPackageInstallation = _facade.GetInstalledVersions()
                    .First(x => x.Version.Equals(productVersion) && x.Id.Equals(productId)).AvailableLanguages.Keys.ToList();
            }
            else
            {
                languagesForCDSPackageInstallation = specifiedLanguages.ToList();
            }

            return languagesForCDSPackageInstallation;
        }

        public void Dispose()
        {
            // The facade is disposed before its handlers are detached.
            _facade.Dispose();
            UnSubscribeComponentServiceEvents();
        }

        public List<VersionInfoDto> GetInstalledVersions()
        {
            // Plain pass-through of the facade's installed-version list.
            return _facade.GetInstalledVersions();
        }
    }
}
