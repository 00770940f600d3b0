/*
 * Imports package archives into a local repository and the installer database, then installs or
 * uninstalls their items for a chosen product through a repository-service client. ImportPackage
 * reads and checks the archive's manifest, records it in DatabaseService, copies the archive into
 * the repository folder as <label>.package and copies any Html documentation out. InstallPackage
 * and UninstallPackage read that record back, start the repository service for the product and
 * pass the first component's items to CDSPackageInstaller. CDSPackageInstaller needs
 * StartupCDSPackageHandler before installing or uninstalling and ShutdownCDSPackageHandler
 * afterwards. Installed items are recorded under keys of the form itemId@versionDirectory, and
 * uninstallation uses these records to decide whether files are removed or only references are
 * dropped.
 */
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.Extractor;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Manifest.CDSPackage;
using JaldeMex.Installer.Manifest.PackageCompatibility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JaldeMex.Installer.Data;
using JaldeMex.Installer.Data.Structures;
using Ionic.Zip;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Logging;
using JaldeMex.RepositoryService.Client;
using Valvilia.Common.RemotingTypes;
using PackageComponentItem = JaldeMex.Installer.Manifest.CDSPackage.PackageComponentItem;

namespace JaldeMex.Installer.Engine.CDSPackage
{
    /// <summary>
    /// Handling class for cds package component.
    /// </summary>
    public class CDSPackageHandler
    {
        private readonly DatabaseService _databaseService;

        /// <summary>
        /// One installer is shared by every install and uninstall call on this handler; its
        /// repository client is created and disposed around each call.
        /// </summary>
        private readonly CDSPackageInstaller _cdsPackageInstaller;
        private readonly ComponentService _componentService;
        private readonly IProductHandler _productHandler;

        /// <summary>
        /// CDSPackage handler constructor.
        /// </summary>
        /// <param name="componentService">Component service.</param>
        /// <param name="databaseService">Database service.</param>
        /// <param name="productHandler">The product handler.</param>
        public CDSPackageHandler(ComponentService componentService, DatabaseService databaseService, IProductHandler productHandler)
        {
            _componentService = componentService;
            _databaseService = databaseService;
            _productHandler = productHandler;
            // The installer gets the same ComponentService, so its per-item progress events reach
            // the same subscribers as this handler's start and completed events.
            _cdsPackageInstaller = new CDSPackageInstaller(_componentService);
        }

        /// <summary>
        /// Check in the database if a CDSPackage is already imported for a certain product.
        /// </summary>
        /// <param name="cdsPackageLabel">CDSPackage label.</param>
        /// <param name="productLabel">Product label.</param>
        /// <returns>True if CDSPackage is already imported, false if not.</returns>
        public bool IsCDSPackageForProductImported(string cdsPackageLabel, string productLabel)
        {
            return _databaseService.IsCDSPackageForProductImported(cdsPackageLabel, productLabel);
        }

        /// <summary>
        /// Check in the database if a CDSPackage is already installed for a certain product.
        /// </summary>
        /// <param name="cdsPackageLabel">CDSPackage label.</param>
        /// <param name="productLabel">Product label.</param>
        /// <returns>True if CDSPackage is already installed, false if not.</returns>
        public bool IsCDSPackageForProductInstalled(string cdsPackageLabel, string productLabel)
        {
            return _databaseService.IsCDSPackageForProductInstalled(cdsPackageLabel, productLabel);
        }

        /// <summary>
        /// Get a CDSPackage manifest from the database.
        /// </summary>
        /// <param name="cdsPackageLabel">CDSPackage label.</param>
        /// <param name="productLabel">Product label.</param>
        /// <returns>CDSPackage.</returns>
        public CDSPackageManifest GetCDSPackageManifest(string cdsPackageLabel, string productLabel)
        {
            return _databaseService.GetCDSPackage(cdsPackageLabel, productLabel);
        }

        /// <summary>
        /// Get a list of all imported CDSPackages for a certain product.
        /// </summary>
        /// <param name="productLabel">Product label.</param>
        /// <returns>List of all imported CDSPackages.</returns>
        public List<CDSPackageManifest> GetAllCDSPackagesForProduct(string productLabel)
        {
            return _databaseService.GetAllCDSPackagesForProduct(productLabel);
        }

        /// <summary>
        /// Add new CDSPackage in the list of available CDSPackages
        /// </summary>
        /// <param name="packagePath">Package file path.</param>
        /// <param name="productName">Product name.</param>
        /// <param name="productVersion">Product version.</param>
        /// <param name="productLabel">Product label.</param>
        /// <returns></returns>
        public CDSPackageManifest ImportPackage(string packagePath, string productName, Version productVersion, string productLabel)
        {
            // The source file can be anywhere; only its copy in the repository folder is used by
            // later installs.
            var packageFileInfo = new FileInfo(packagePath);
            if (packageFileInfo.Exists)
            {
                //Read the package manifest to get its information like the label, and check if the current product version supports it.
                var package = ReadPackageManifest(packageFileInfo);

                // Runs before anything is written, so an incompatible package leaves no database
                // record and no repository copy.
                CheckPackageCompatibilityWithProduct(productName, productVersion, productLabel, package);

                // The label is the manifest's neutral name and version joined by an underscore,
                // e.g. NameNeutral "Foo" and Version "1.2.3" give "Foo_1.2.3", stored as
                // Foo_1.2.3.package in the repository folder.
                var packageLabel = $"{package.General.NameNeutral}_{package.General.Version}";
                var currentPackagePath = Path.Combine(SpecialFolders.CDSPackageRepositoryPath.FullName, packageLabel + ".package");

                // A repository file that is already recorded for this product stops the import; a
                // file with no matching database record is deleted and replaced below.
                if (File.Exists(currentPackagePath) && _databaseService.IsCDSPackageForProductImported(packageLabel, productLabel))
                {
                    throw new Exception(Properties.Resources.CoDeSysPackageNotImportedOrSourcePathNotValid + Properties.Resources.Package + package.General.NameNeutral + " " + package.General.Version + Properties.Resources.Path + currentPackagePath);
                }

                if (File.Exists(currentPackagePath))
                {
                    File.Delete(currentPackagePath);
                }

                // Validation runs before the database record is written, so a manifest that fails
                // Validate is not recorded.
                var licenseRequired = ValidatePackageAndCheckForLicense(packageFileInfo, package);

                // The record keeps the uncompressed archive size reported by ZipHandler, the label
                // and the licence flag, which may be null.
                var cdsPackageManifest = new CDSPackageManifest(package, ZipHandler.GetUncompressedSize(packageFileInfo.FullName), packageLabel, licenseRequired);
                _databaseService.AddCDSPackage(cdsPackageManifest, productLabel);

                // Creates the repository folder if it is missing, so the copy on the next line has
                // a target on a first import.
                SpecialFolders.CDSPackageRepositoryPath.Create();
                packageFileInfo.CopyTo(currentPackagePath, true);

                // Only clears the temporary location; the directory is created when EULA files are
                // extracted into it.
                SetUpTemporaryDirectory(packageFileInfo, out var temporaryPath, out var temporaryDirectory);

                //Check package EULA
                CheckReleaseInformationAndEula(packagePath, packageLabel, temporaryPath, temporaryDirectory);

                return cdsPackageManifest;
            }

            // A missing source file throws before the manifest is read, and the message carries
            // the full path.
            throw new FileNotFoundException(Properties.Resources.SpecifiedCoDeSysPackageDoesNotExists + packageFileInfo.FullName);
        }

        /// <summary>
        /// Remove the specified package label from all persisted products.
        /// </summary>
        /// <param name="cdsPackageLabel">CDSPackage label that will be removed from the persisted products.</param>
        /// <param name="productLabel">Product label that will be managed.</param>
        public void RemovePackage(string cdsPackageLabel, string productLabel)
        {
            // Only the database record is removed; the archive in the repository folder stays. A
            // label not imported for this product is ignored.
            if (_databaseService.IsCDSPackageForProductImported(cdsPackageLabel, productLabel))
            {
                _databaseService.RemoveCDSPackage(cdsPackageLabel, productLabel);
            }
        }

        /// <summary>
        /// Install items included in a CDSPackage.
        /// </summary>
        /// <param name="cdsPackageLabel">CDSPackage label.</param>
        /// <param name="productName">Product name.</param>
        /// <param name="productVersion">Product version.</param>
        /// <param name="productLabel">Product label.</param>
        /// <param name="supportedLanguageCodes"></param>
        /// <returns>Returns true after InstallPackage finished executing without exceptions.</returns>
        public bool InstallPackage(string cdsPackageLabel, string productName, Version productVersion, string productLabel, List<string> supportedLanguageCodes)
        {
            // The manifest comes from the database record written by ImportPackage, not from the
            // archive.
            var cdsPackageManifest = GetCDSPackageManifest(cdsPackageLabel, productLabel);

            // Extraction runs before the try block, so an unreadable archive throws before the
            // repository client is started.
            var cdsPackageContentInTempDirectory = ExtractCDSPackageFromPackageRepositoryToTempDirectory(cdsPackageManifest.PackageLabel);
            try
            {
                // The product is matched by label; Find returns null when no available product has
                // that label.
                _componentService.InstallUninstallHandler.StartRepositoryService(_productHandler.AvailableProducts.Find(p => p.Label == productLabel));
                _cdsPackageInstaller.StartupCDSPackageHandler();

                var softwareTargetConfiguration = new TargetConfiguration(productName, productVersion, supportedLanguageCodes);
                softwareTargetConfiguration.CustomInstallationFolderName = GetCustomInstallationFolderName(_productHandler.AvailableProducts.Find(p => p.Name == productName && p.Version == productVersion.ToString()));

                // Only the first component's items are installed; First throws
                // InvalidOperationException if the manifest has no components.
                _cdsPackageInstaller.InstallInstallationItems(cdsPackageContentInTempDirectory, cdsPackageManifest.Manifest.Components.First().Items, softwareTargetConfiguration, cdsPackageManifest.PackageLabel, productLabel, cdsPackageManifest.Manifest, _databaseService);
            }
            finally
            {
                // Runs on success and on failure, so the repository client is always disposed; an
                // installation exception still reaches the caller.
                _cdsPackageInstaller.ShutdownCDSPackageHandler();
            }

            // Reaching this line means no exception was thrown; failures are reported by
            // exceptions, not by a false result.
            return true;
        }

        /// <summary>
        /// Install all CDSPackages for a given product configuration.
        /// </summary>
        /// <param name="cdsPackageLabel">Label of a CDSPackage.</param>
        /// <param name="productConfiguration">Product configuration.</param>
        /// <exception cref="System.Exception">Thrown exception(s), can be retrieved by the GetInstallationExceptions() method of this class.</exception>
        public void InstallPackageForSelectedProduct(string cdsPackageLabel, InstallerProductConfiguration productConfiguration)
        {
            _componentService.RaiseExecutionStartedEvent();
            // If InstallPackage throws, the exception propagates and ExecutionCompleted is not
            // raised for this run.
            InstallPackage(cdsPackageLabel, productConfiguration.Name, new Version(productConfiguration.Version), productConfiguration.Label, productConfiguration.AvailableLanguages.Keys.ToList());
            _componentService.RaiseExecutionCompletedEvent(this);
        }

        /// <summary>
        /// Request CDSPackage uninstallation.
        /// </summary>
        /// <param name="packageLabel">CDSPackage label.</param>
        /// <param name="productName">Product name.</param>
        /// <param name="productVersion">Product version.</param>
        /// <param name="productLabel">Product label.</param>
        /// <param name="supportedLanguageCodes"></param>
        /// <returns>Returns true once executed without exceptions.</returns>
        public bool UninstallPackage(string packageLabel, string productName, Version productVersion, string productLabel,
            List<string> supportedLanguageCodes)
        {
            // The lookup is outside the try, so a failure here propagates instead of producing a
            // false result.
            var cdsPackageManifest = _databaseService.GetCDSPackage(packageLabel, productLabel);
            try
            {
                _componentService.InstallUninstallHandler.StartRepositoryService(_productHandler.AvailableProducts.Find(p => p.Label == productLabel));
                _cdsPackageInstaller.StartupCDSPackageHandler();

                var softwareTargetConfiguration = new TargetConfiguration(productName, productVersion, supportedLanguageCodes);
                softwareTargetConfiguration.CustomInstallationFolderName = GetCustomInstallationFolderName(_productHandler.AvailableProducts.Find(p => p.Name == productName && p.Version == productVersion.ToString()));

                _cdsPackageInstaller.UnInstallInstallationItems(cdsPackageManifest.Manifest.Components.First().Items, softwareTargetConfiguration, cdsPackageManifest.PackageLabel, productLabel, cdsPackageManifest.Manifest, _databaseService);

                return true;
            }
            catch (Exception)
            {
                // Any uninstallation exception is swallowed here and turned into false; nothing is
                // logged at this level.
                return false;
            }
            finally
            {
                _cdsPackageInstaller.ShutdownCDSPackageHandler();
            }
        }

        /// <summary>
        /// Selected CDSPackages for uninstall from a  given product configuration.
        /// </summary>
        /// <param name="cdsPackagesToUninstall">List of CDSPackages labels.</param>
        /// <param name="productConfiguration">Product configuration.</param>
        public void UninstallPackagesFromSelectedProduct(IReadOnlyCollection<string> cdsPackagesToUninstall, InstallerProductConfiguration productConfiguration)
        {
            _componentService.RaiseExecutionStartedEvent();
            foreach (var item in cdsPackagesToUninstall)
            {
                // The result is not checked, so a failed uninstall of one label does not stop the
                // remaining labels.
                UninstallPackage(item, productConfiguration.Name, new Version(productConfiguration.Version), productConfiguration.Label, productConfiguration.AvailableLanguages.Keys.ToList());
            }
            _componentService.RaiseExecutionCompletedEvent(this);
        }

        /// <summary>
        /// Takes the part of ProductSpecification before the first slash, e.g. "Foo/Bar" gives
        /// "Foo" and "Foo" with no slash gives "Foo"; a null configuration gives null.
        /// </summary>
        private string GetCustomInstallationFolderName(InstallerProductConfiguration productConfiguration)
        {
            var parts = productConfiguration?.ProductSpecification.Split('/');
            return parts?[0];
        }

        /// <summary>
        /// Import a CDS package and install it for the given product configuration.
        /// </summary>
        /// <param name="packagePath">CDSPackage file path.</param>
        /// <param name="productName">Product name.</param>
        /// <param name="productVersion">Product version.</param>
        /// <param name="productLabel">Product label.</param>
        /// <param name="supportedLanguageCodes"></param>
        /// <returns>Returns true if product package is installed, false otherwise.</returns>
        public bool ImportAndInstallPackage(string packagePath, string productName, Version productVersion,
            string productLabel, List<string> supportedLanguageCodes)
        {
            // An import failure throws, so no installation is attempted for a package that was not
            // imported.
            var cdsPackageManifest = ImportPackage(packagePath, productName, productVersion, productLabel);

            return InstallPackage(cdsPackageManifest.PackageLabel, productName, productVersion, productLabel, supportedLanguageCodes);
        }

        /// <summary>
        /// Extract cds package into a directory named after the package file under the temp directory for all users.
        /// </summary>
        /// <param name="cdsPackageLabel">Package label</param>
        /// <returns>Returns cds package files extraction directory.</returns>
        public string ExtractCDSPackageFromPackageRepositoryToTempDirectory(string cdsPackageLabel)
        {
            var cdsPackageFilePath = Path.Combine(SpecialFolders.CDSPackageRepositoryPath.FullName, cdsPackageLabel + ".package");
            // The target folder is named after the archive file, e.g. Foo_1.2.3.package under the
            // all-users temp directory.
            var extractionDirectory = Path.Combine(SpecialFolders.TempPathAllUsers.FullName, new FileInfo(cdsPackageFilePath).Name);
            var directoryInfo = new DirectoryInfo(extractionDirectory);
            // Clears leftovers from an earlier extraction; any deletion error is ignored and
            // extraction goes ahead into the existing folder.
            try
            {
                directoryInfo.SafeDelete(true);
            }
            catch { }

            using (ZipFile zip = ZipFile.Read(cdsPackageFilePath))
            {
                zip.SelectEntries("*");
                // With a null archive folder, entries from every folder in the archive are
                // extracted, keeping their relative paths under the extraction directory.
                zip.ExtractSelectedEntries("*", null, extractionDirectory);
            }

            // The extracted folder is left in place; callers only read from it.
            return extractionDirectory;
        }

        /// <summary>
        /// The temporary path uses the source file's own name, which may differ from the package
        /// label, e.g. C:\dl\foo.package gives &lt;temp&gt;\foo.package.
        /// </summary>
        private void SetUpTemporaryDirectory(FileInfo packageFileInfo, out string temporaryPath, out DirectoryInfo temporaryDirectory)
        {
            temporaryPath = Path.Combine(SpecialFolders.TempPathAllUsers.FullName, packageFileInfo.Name);
            temporaryDirectory = new DirectoryInfo(temporaryPath);
            try
            {
                temporaryDirectory.SafeDelete(true);
            }
            catch { }
        }

        private Package ReadPackageManifest(FileInfo packageFileInfo)
        {
            try
            {
                // The manifest is the package.manifest entry of the archive, read as text in the
                // system default encoding.
                return Package.ReadManifestFromString(ZipHandler.GetSingleFile(packageFileInfo, "package.manifest", System.Text.Encoding.Default));
            }
            catch (Exception ex)
            {
                // Any read or parse failure is wrapped with the archive's path and the original
                // exception as inner exception.
                throw new Exception(Properties.Resources.ErrorParsingManifestOfPackage + packageFileInfo.FullName, ex);
            }
        }

        private void CheckPackageCompatibilityWithProduct(string productName, Version productVersion, string productLabel, Package package)
        {
            var selectedProduct = _productHandler.AvailableProducts.Find(p => p.Label == productLabel);
            // The compatibility rules come from the product found by label; an unknown label
            // passes null to PackageCompatibility.
            var packageCompatibility = new PackageCompatibility(selectedProduct?.CodesysPackages);

            if (!packageCompatibility.IsPackageCompatible(package, productName, productVersion))
            {
                throw new Exception(Properties.Resources.CoDeSysPackageIsNotCompatible + package.General.NameNeutral + " " + package.General.Version);
            }
        }

        /// <summary>
        /// Returns true or false from the licensing check of the first plug-in item, or null when
        /// there is no plug-in item or it could not be read.
        /// </summary>
        private bool? ValidatePackageAndCheckForLicense(FileInfo packageFileInfo, Package package)
        {
            package.Validate();

            // Null means unknown and is kept in the manifest record as it is.
            bool? licenseRequired = null;
            // Validate runs outside this try, so validation errors propagate while errors from the
            // licence check are only logged.
            try
            {
                // Only the first component and its first plug-in item are inspected.
                var plugInComponent = package.Components.First().Items.InstallableItems.OfType<PackageComponentItemsPlugIn>().FirstOrDefault();
                if (plugInComponent != null)
                {
                    // The plug-in's assembly is read straight from the archive at the path given
                    // in the manifest, without extracting it to disk.
                    using (var fileStream = ZipHandler.GetSingleFileStream(packageFileInfo, plugInComponent.Path, System.Text.Encoding.Default))
                    {
                        // CDSPackageLicensing decides from the assembly's custom attributes and
                        // assembly references.
                        licenseRequired = CDSPackageLicensing.PlugInRequiresLicense(fileStream);
                    }
                }
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + System.Environment.NewLine + e.StackTrace);
            }

            return licenseRequired;
        }

        /// <summary>
        /// Copies everything under the archive's Html folder into the release documentation folder
        /// as &lt;label&gt;\EULA, going through the temporary directory.
        /// </summary>
        private void CheckReleaseInformationAndEula(string packagePath, string packageLabel,
            string temporaryPath, DirectoryInfo temporaryDirectory)
        {
            using (ZipFile archive = ZipFile.Read(packagePath))
            {
                // Archives without an Html folder are skipped entirely, and then nothing is
                // created or deleted.
                if (archive.SelectEntries("Html" + "/*")
                        .Count > 0)
                {
                    DirectoryInfo destination = new DirectoryInfo(Path.Combine(SpecialFolders.ReleaseDocumentationCDSPackagePath.FullName, packageLabel, "EULA"));
                    // Earlier documentation for the same label is removed first, so files dropped
                    // from a newer archive do not stay behind.
                    if (destination.Exists)
                    {
                        try
                        {
                            destination.SafeDelete(true);
                        }
                        catch { }
                        // DirectoryInfo caches its state, so Refresh updates it after the
                        // deletion.
                        destination.Refresh();
                    }

                    destination.Create();

                    // Extraction keeps the Html prefix, so the files end up under
                    // <temporaryPath>\Html.
                    archive.ExtractSelectedEntries("Html" + "/*", null, temporaryPath);
                    var eulaFilesPath = Path.Combine(temporaryPath, "Html");

                    // Recreates the folder tree by swapping the Html prefix for the destination,
                    // e.g. <temp>\Html\img becomes <destination>\img.
                    foreach (string directoryPath in Directory.GetDirectories(eulaFilesPath, "*", SearchOption.AllDirectories))
                    {
                        // Every directory, including empty ones, is created before files are
                        // copied into it.
                        Directory.CreateDirectory(directoryPath.Replace(eulaFilesPath, destination.FullName));
                    }

                    foreach (string filePath in Directory.GetFiles(eulaFilesPath, "*.*", SearchOption.AllDirectories))
                    {
                        // Existing files at the destination are overwritten.
                        File.Copy(filePath, filePath.Replace(eulaFilesPath, destination.FullName), true);
                        // Resets the attributes of the temporary copy, not of the destination
                        // file, so the temporary directory can be deleted below even if the
                        // archive held read-only files.
                        File.SetAttributes(filePath, FileAttributes.Normal);
                    }

                    try
                    {
                        // The temporary directory is removed once the copy is done; errors are
                        // ignored, so documentation already copied is kept.
                        temporaryDirectory.SafeDelete(true);
                    }
                    catch { }
                }
            }
        }
    }


    /// <summary>
    /// CDSPackage component installer class.
    /// </summary>
    public class CDSPackageInstaller
    {
        /// <summary>
        /// Null until StartupCDSPackageHandler; install and uninstall call through it without a
        /// null check, so startup must come first.
        /// </summary>
        private RepositoryService.Client.CDSPackageHandler m_cdsPackageHandler;
        private readonly ComponentService _componentService;

        /// <summary>
        /// CDSPackage installer constructor.
        /// </summary>
        /// <param name="componentService">Component service.</param>
        public CDSPackageInstaller(ComponentService componentService)
        {
            _componentService = componentService;
        }
        /// <summary>
        /// Start new CDS package handler.
        /// </summary>
        public void StartupCDSPackageHandler()
        {
            m_cdsPackageHandler = new RepositoryService.Client.CDSPackageHandler();
        }

        /// <summary>
        /// End current CDS package handler.
        /// </summary>
        public void ShutdownCDSPackageHandler()
        {
            if (m_cdsPackageHandler != null)
            {
                try
                {
                    // Disposal errors are ignored so that shutdown in a finally block does not
                    // hide the original exception.
                    m_cdsPackageHandler.Dispose();
                }
                catch (Exception)
                {
                }
                // Clearing the field makes a second shutdown call do nothing.
                m_cdsPackageHandler = null;
            }
        }

        private string BuildUniqueDatabaseKey(TargetConfiguration targetConfiguration, PackageComponentItem item)
        {
            // Joins the item id and the version directory name with "@", e.g. id "abc" and version
            // directory "V1" give "abc@V1"; uninstall relies on this format for its suffix match
            // and for splitting the id back out.
            return string.Join("@", new string[] { item.UniqueId, targetConfiguration.GetVersionDirectoryName() });
        }

        /// <summary>
        /// Install items included in a CDSPackage.
        /// </summary>
        /// <param name="dataPath">CDSPackage data path.</param>
        /// <param name="installationItems">List of items to install.</param>
        /// <param name="softwareTargetConfiguration">Target configuration.</param>
        /// <param name="packageLabel">Package label.</param>
        /// <param name="productLabel">Product label.</param>
        /// <param name="package">CDSPackage.</param>
        /// <param name="databaseService">Database service.</param>
        public void InstallInstallationItems(string dataPath, Manifest.CDSPackage.PackageComponentItems installationItems, TargetConfiguration softwareTargetConfiguration, string packageLabel, string productLabel, Package package, DatabaseService databaseService)
        {
            try
            {
                // The work runs as a task and Wait blocks the caller until it ends; an exception
                // inside surfaces as an AggregateException, unwrapped in the catch below.
                Task.Factory.StartNew(() =>
                {
                    Valvilia.Common.RemotingTypes.RemotingResult remotingResult = null;

                    int actionCounter = 0;
                    // Items are counted once for the progress totals; the counter below is
                    // 1-based, so events report 1 of N up to N of N.
                    var totalActionCounter = installationItems.InstallableItems.Count();
                    _componentService.InstallationStarted(this, new InstallationStartEventArgs(manageStatusManually: true, totalnumberOfItems: installationItems.InstallableItems.Count()));
                    foreach (var item in installationItems.InstallableItems)
                    {
                        actionCounter++;
                        _componentService.RaiseInstallActionStartEvent(this, new InstallerActionEventArgs(item.Name, actionCounter, totalActionCounter, Utilities.InstallerAction.Install, InstallerStatus.Running));
                        try
                        {
                            // The whole extracted folder, the target configuration and the full
                            // manifest go to the repository client for each item.
                            remotingResult = m_cdsPackageHandler.InstallItem(dataPath, softwareTargetConfiguration, item, package);
                            // Only results other than Error, MissingPath and
                            // WarningStartupOnlyAfterReboot are recorded as installed; only
                            // recorded items are found again by UnInstallInstallationItems.
                            if (remotingResult.RepositoryActionResult != RepositoryActionResult.Error && remotingResult.RepositoryActionResult != RepositoryActionResult.MissingPath && remotingResult.RepositoryActionResult != RepositoryActionResult.WarningStartupOnlyAfterReboot)
                            {
                                var uniqueDatabaseKey = BuildUniqueDatabaseKey(softwareTargetConfiguration, item);

                                // The record links the key to the package label, the product label
                                // and the item name, which uninstall matches against the manifest
                                // item name.
                                databaseService.AddInstalledBasicItem(uniqueDatabaseKey, packageLabel, productLabel, item.Name);
                            }
                            else
                            {
                                // An Error result without an exception, or a
                                // WarningStartupOnlyAfterReboot result, is neither recorded nor
                                // thrown, and the loop goes on to the next item.
                                if (remotingResult.RepositoryActionResult == RepositoryActionResult.Error && remotingResult.Exception != null)
                                {
                                    throw remotingResult.Exception;
                                }

                                if (remotingResult.RepositoryActionResult == RepositoryActionResult.MissingPath)
                                {
                                    // A missing path always stops the installation, with a generic
                                    // message when the client returned no exception.
                                    throw remotingResult.Exception ?? new Exception(Properties.Resources.FileNotFoundInCoDeSysPackage);
                                }
                            }
                        }
                        catch (FileNotFoundException ex)
                        {
                            // FileNotFoundException and DirectoryNotFoundException derive from
                            // IOException, so these clauses must come before the IOException
                            // clause to be wrapped with the item id and type.
                            UpdateLog.Error(ex.Message + System.Environment.NewLine + ex.StackTrace);
                            throw new Exception(Properties.Resources.FailureInstallingItem + item.UniqueId + " (" + item.TypeName + ")", ex);
                        }
                        catch (DirectoryNotFoundException ex)
                        {
                            UpdateLog.Error(ex.Message + System.Environment.NewLine + ex.StackTrace);
                            throw new Exception(Properties.Resources.FailureInstallingItem + item.UniqueId + " (" + item.TypeName + ")", ex);
                        }
                        catch (IOException ex)
                        {
                            // Other IOExceptions are logged and rethrown without wrapping, keeping
                            // their own type.
                            UpdateLog.Error(ex.Message + System.Environment.NewLine + ex.StackTrace);
                            throw;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure, including exceptions thrown from the remoting
                            // result above, is wrapped with the item id and type.
                            UpdateLog.Error(ex.Message + System.Environment.NewLine + ex.StackTrace);
                            throw new Exception(Properties.Resources.FailureInstallingItem + item.UniqueId + " (" + item.TypeName + ")", ex);
                        }
                    }

                    // Raised only after the loop has run for every item; an exception ends the
                    // task before this point, so no completed event is raised then.
                    _componentService.InstallationCompleted(this, new InstallerActionCompletedEventArgs(manageStatusManually: true, completedWithErrors: totalActionCounter != actionCounter));
                }).Wait();
            }
            catch (Exception e)
            {
                // For an AggregateException from Wait, the first line logs the item failure and
                // the second the wrapper.
                UpdateLog.Error(e.InnerException?.Message + System.Environment.NewLine + e.InnerException?.StackTrace);
                UpdateLog.Error(e.Message + System.Environment.NewLine + e.StackTrace);
                // Rethrows the unwrapped failure, so callers see the exception thrown inside the
                // task rather than the AggregateException.
                throw e.InnerException ?? e;
            }
        }

        /// <summary>
        /// Uninstall items included in a CDSPackage.
        /// </summary>
        /// <param name="installationItems">List of items to uninstall.</param>
        /// <param name="softwareTargetConfiguration">Target configuration.</param>
        /// <param name="packageLabel">Package label.</param>
        /// <param name="productLabel">Product label.</param>
        /// <param name="package">CDSPackage.</param>
        /// <param name="databaseService">Database service.</param>
        public void UnInstallInstallationItems(Manifest.CDSPackage.PackageComponentItems installationItems, TargetConfiguration softwareTargetConfiguration, string packageLabel, string productLabel, Package package, DatabaseService databaseService)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // All database items recorded for this package label are loaded once, across
                    // every product, and filtered per manifest item below.
                    var packageComponents = databaseService.GetInstalledBasicComponentItems(packageLabel).ToList();

                    int actionCounter = 0;
                    var totalActionCounter = installationItems.InstallableItems.Count();
                    _componentService.UninstallationStarted(this,
                        new UninstallationStartEventArgs(manageStatusManually: true));
                    // Database keys end with the version directory name, see
                    // BuildUniqueDatabaseKey, so the suffix test limits matches to this product
                    // version.
                    var productVersion = softwareTargetConfiguration.GetVersionDirectoryName();
                    // Items are handled last to first, the reverse of the order
                    // InstallInstallationItems uses.
                    foreach (var installationItem in installationItems.InstallableItems.Reverse())
                    {
                        actionCounter++;
                        _componentService.RaiseUninstallActionStartEvent(this,
                            new InstallerActionEventArgs(installationItem.Name, actionCounter, totalActionCounter,
                                Utilities.InstallerAction.Uninstall, InstallerStatus.Running));

                        // Manifest items with no matching database record, such as items not
                        // recorded during installation, are skipped without calling the repository
                        // client.
                        if (packageComponents.Count(item =>
                        item.SourceItem.Equals(installationItem.Name, StringComparison.OrdinalIgnoreCase)
                        && item.UniqueId.EndsWith(productVersion, StringComparison.OrdinalIgnoreCase)) > 0)
                        {
                            var dataSelection = packageComponents.Where(item =>
                                item.SourceItem.Equals(installationItem.Name, StringComparison.OrdinalIgnoreCase)
                                && item.UniqueId.EndsWith(productVersion, StringComparison.OrdinalIgnoreCase))
                                .ToList();

                            var currentPackageComponent = dataSelection.FirstOrDefault();
                            string currentPackageComponentUniqueId = null;

                            if (currentPackageComponent != null)
                            {
                                // This is the full database key, e.g. "abc@V1", not the bare item
                                // id.
                                currentPackageComponentUniqueId = currentPackageComponent.UniqueId;
                            }

                            // A shared item, matched more than once or used by several packages,
                            // is never removed from disk; only this package is dropped as a
                            // source, e.g. sources [PkgA, PkgB] leave [PkgB].
                            if ((dataSelection.Count > 1 || (dataSelection.Count == 1 && dataSelection[0].SourceComponents.Count > 1)))
                            {
                                databaseService.RemoveBasicComponentItemSource(currentPackageComponentUniqueId, packageLabel);

                                // Only the first match's targets are checked; this product is
                                // dropped as a target only when others remain.
                                if (dataSelection[0].TargetProducts.Count > 1)
                                {
                                    databaseService.RemoveBasicComponentItemTarget(currentPackageComponentUniqueId, productLabel);
                                }
                            }
                            else
                            {
                                // One package but several products: only this product is dropped
                                // as a target, e.g. targets [Prod1, Prod2] leave [Prod2] and the
                                // files stay.
                                if (dataSelection.Count == 1 && dataSelection[0].TargetProducts.Count > 1)
                                {
                                    databaseService.RemoveBasicComponentItemTarget(currentPackageComponentUniqueId, productLabel);
                                }
                                else
                                {
                                    // One record, one package and one product means nothing else
                                    // uses the item, so it is really uninstalled.
                                    if (dataSelection.Count == 1 && dataSelection[0].SourceComponents.Count == 1)
                                    {
                                        // Restores the bare item id from the key, e.g. "abc@V1"
                                        // gives "abc"; this changes the manifest item object in
                                        // memory.
                                        installationItem.UniqueId = currentPackageComponentUniqueId.Split('@')[0];
                                        m_cdsPackageHandler.UninstallItem(softwareTargetConfiguration, installationItem, package);

                                        // Database references are removed only after UninstallItem
                                        // returns, so a failing uninstall keeps the record.
                                        databaseService.RemoveBasicComponentItemTarget(currentPackageComponentUniqueId, productLabel);
                                        databaseService.RemoveBasicComponentItemSource(currentPackageComponentUniqueId, packageLabel);
                                    }
                                }
                            }
                        }
                    }

                    // Reached only after the loop has processed every item; an exception skips
                    // this event.
                    _componentService.UninstallationCompleted(this, new InstallerActionCompletedEventArgs(manageStatusManually: true, completedWithErrors: totalActionCounter != actionCounter));
                }).Wait();
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.InnerException?.Message + System.Environment.NewLine + e.InnerException?.StackTrace);
                UpdateLog.Error(e.Message + System.Environment.NewLine + e.StackTrace);
                // Unwraps as in InstallInstallationItems; UninstallPackage then catches the
                // exception and returns false.
                throw e.InnerException ?? e;
            }
        }
    }
}
