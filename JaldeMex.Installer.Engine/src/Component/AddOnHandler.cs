using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using JaldeMex.Installer.Cryptography;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.Extractor;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.Properties;
using JaldeMex.Installer.Environment;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Component
{
    public class AddOnHandler
    {
        #region fields
        /// <summary>
        /// The component service
        /// </summary>
        private readonly ComponentService _componentService;

        /// <summary>
        /// The product handler
        /// </summary>
        private readonly IProductHandler _productHandler;

        /// <summary>
        /// The product service
        /// </summary>
        private readonly IProductService _productService;

        /// <summary>
        /// The database service
        /// </summary>
        private readonly DatabaseService _databaseService;

        /// <summary>
        /// The download manager
        /// </summary>
        private readonly IDownloadService _downloadManager;

        #endregion fields

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AddOnHandler" /> class.
        /// </summary>
        /// <param name="componentService">The component service.</param>
        /// <param name="productHandler">The product handler.</param>
        /// <param name="productService">The product service.</param>
        /// <param name="databaseService">The database service.</param>
        /// <param name="downloadManager">The download manager.</param>
        public AddOnHandler(ComponentService componentService, IProductHandler productHandler,
            IProductService productService, DatabaseService databaseService, IDownloadService downloadManager)
        {
            this._componentService = componentService;
            this._productHandler = productHandler;
            this._productService = productService;
            this._databaseService = databaseService;
            this._downloadManager = downloadManager;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddOnHandler" /> class.
        /// </summary>
        /// <param name="downloadManagerService">The download manager service.</param>
        public AddOnHandler(IDownloadService downloadManagerService)
        {
            this._downloadManager = downloadManagerService;
        }
        #endregion public constructor
        
        #region public methods
        /// <summary>
        /// Imports the external component.
        /// </summary>
        /// <param name="componentPath">The component path.</param>
        /// <param name="checkIfMinProductRequirementFullFilledOrNot">if set to 
        /// <c>true</c> [check if minimum product requirement full filled or not].
        /// </param>
        /// <returns></returns>
        public Result ImportExternalComponent(string componentPath, bool checkIfMinProductRequirementFullFilledOrNot)
        {
            FileInfo importedFile = new FileInfo(componentPath);
            string valviliaRepositoryPath = Path.Combine(SpecialFolders.GlobalRepositoryPath.FullName, importedFile.Name);
            // If the file doesn't exist log an error and return a failed result
            if (!importedFile.Exists)
            {
                UpdateLog.Error(string.Format(Resources.ImportedFileNotFound, componentPath));
                return new Result(false, string.Format(Resources.ImportedFileNotFound, importedFile.Name));
            }

            ComponentInfo component = this.GetManifest(componentPath);
            bool isValidProductVersion = false;
            string messageResult = string.Empty;
            string productLabel = string.Empty;
            if (checkIfMinProductRequirementFullFilledOrNot)
            {
                Result result = this._productHandler.IsMinimumRequirementFullFilled(component);
                isValidProductVersion = result.Response;
                if (isValidProductVersion)
                {
                    InstallerProductConfiguration installedProduct =
                        (InstallerProductConfiguration) result.Output;
                    productLabel = installedProduct.Label;
                    this._productService.UpdateServiceBasicRequirements(
                        Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", productLabel),
                        InstallationType.CustomEdition);
                    this._productService.CreateService(productLabel, installedProduct.Id);
                    this._productService.UpdateLocalRepositoryPath(installedProduct.InstallationPath);
                }
                else
                {
                    string requiredProduct = component.Requirements.RequiresProduct[0].Name;
                    messageResult = string.Format(Resources.NoSuitableVersionInstalled, requiredProduct +
                                    " V" + component.Requirements.RequiresProduct[0].MinVersion);
                }
            }
            else
            {
                if (this._productHandler.IsSelectedProductValidForImportedComponent(this._productService.SelectedVersion.Label, component))
                {
                    productLabel = this._productService.SelectedVersion.Label;
                    isValidProductVersion = true;
                }
                else
                {
                    messageResult = Resources.SelectedProductNotSuitableForImportOfComponent;
                }
            }

            // check the signature of component
            if (!Signing.ValidateXmlSignatureOfXmlString(component.Manifest,
                this._productService.SelectedVersion.PublicKey))
            {
                // wrong signature and install should not be continued
                if (!this._componentService.RaiseWrongChecksumOrSignatureEvent(this,new WrongChecksumOrSignatureEventArgs(component.Name)))
                {
                    return new Result(false, string.Format(Resources.SignatureOfCmponentNotCorrect, component.Name));
                }
                else
                {
                    UpdateLog.Info("User ignored wrong signature of component " + component.Label);
                }
            }

            if (isValidProductVersion)
            {
                if (this._productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel)).Components.Count(x => x.Label == component.Label) > 0)
                {
                    return new Result(false, string.Format(Resources.ComponentIsAlreadyImported, component.Label));
                }
                this.DeleteFile(valviliaRepositoryPath);
                importedFile.CopyTo(valviliaRepositoryPath, true);
                this._databaseService.AddProductComponent(this._databaseService.AddOnDatabaseText, component);
                foreach (var childComponent in component.ContainedComponents)
                {
                    // When component is already part of any product then closed contained components. 
                    // It means that contained components are already part of product.
                    if (this._productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel)).Components.Count(x => x.Label == childComponent.Label) == 0)
                    {
                        this._databaseService.AddChildContainerComponent(childComponent, component.Label);
                    }
                }
            }
            else
            {
                return new Result(false, messageResult);
            }
            this._productHandler.UpdateAddOnComponentList(this._productService.SelectedVersion.Label);
            this._productHandler.UpdateProductComponentsStatus();
            return new Result(true, string.Empty);
        }

        /// <summary>
        /// Gets the name of the packages which contains component.
        /// </summary>
        /// <param name="componentLabel">The component Label.</param>
        /// <param name="componentName">The Name of the component.</param>
        /// <returns></returns>
        public List<string> GetPackagesWhichContainsComponent(string componentLabel, string componentName)
        {
            List<string> packageNames = new List<string>();

            if (this._productHandler.AvailableProducts.First(x => x.Label.Equals(this._productService.SelectedVersion.Label)).Components.Count(x => x.Name == componentName && !x.IsAddOn) > 0)
            {
                foreach(var componentInAddOn in this._productHandler.AvailableProducts.First(x => x.Label.Equals(this._productService.SelectedVersion.Label)).Components.Where(x => x.Name == componentName && !x.IsAddOn).ToList())
                {
                    if (componentInAddOn.InstallMode == InstallMode.DefaultInstall || componentInAddOn.InstallMode == InstallMode.Uninstall)
                    {
                        packageNames.Add(this._productService.SelectedVersion.Label);
                    }
                }
            }

            foreach (var containerValvilia in this._databaseService.GetParentAddOns(this._productHandler.AvailableProducts.First(x => x.Label.Equals(this._productService.SelectedVersion.Label))))
            {
                ComponentInfo subContainerValvilia = this._productHandler.AvailableProducts.First(x => x.Label.Equals(this._productService.SelectedVersion.Label)).Components.First(x => x.Label == containerValvilia.Label);
                // Check if SubContainerValvilia is installed
                if (subContainerValvilia.IsInstalled)
                {
                    // check for component
                    if (
                        this._databaseService.GetChildContainerComponents(containerValvilia.Label).Count(x => x.Label == componentLabel) >
                        0)
                    {
                        packageNames.Add(subContainerValvilia.Label);
                    }
                }
            }
            return packageNames;
        }

        /// <summary>
        /// Determines whether [is add on deletion possible] [the specified product label].
        /// </summary>
        /// <param name="productLabel">The product label.</param>
        /// <param name="componentLabel">The component label.</param>
        /// <returns></returns>
        public bool IsAddOnDeletionPossible(string productLabel, string componentLabel)
        {
            try
            {
                // Fetch Associated Product components
                List<ComponentInfo> productComponents =
                    this._productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel))
                        .Components;
                // if no components exist return false
                if (productComponents.Count(x => x.Label.Equals(componentLabel)) == 0)
                {
                    return false;
                }
                // Get the selected components
                var selectedComponent = productComponents.First(x => x.Label.Equals(componentLabel));
                // if selcted components are installed or installing, return false
                if (selectedComponent.IsInstalled || selectedComponent.IsInstall)
                {
                    return false;
                }
                // iterate the contained sub components of selected components and get all of them
                // if any sub components are not available return false
                // if sub components are installed of installing return false
                foreach (var selectedComponentContainedComponent in selectedComponent.ContainedComponents)
                {
                    // if component not found return false.
                    if (productComponents.Count(x => x.Label.Equals(selectedComponentContainedComponent.Label)) == 0)
                    {
                        return false;
                    }
                    var containedComponent = productComponents.First(x => x.Label.Equals(selectedComponentContainedComponent.Label));
                    // if sub components are installed or installing return false.
                    if (containedComponent.IsInstalled || containedComponent.IsInstall)
                    {
                        return false;
                    }
                }
                // else return true.
                return true;
            }
            catch (Exception e)
            {
                
                UpdateLog.Error(e.Message+ System.Environment.NewLine + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Deletes the add on.
        /// </summary>
        /// <param name="productLabel">The product label.</param>
        /// <param name="addOnLabel">The add on label.</param>
        public void DeleteAddOn(string productLabel, string addOnLabel)
        {
            try
            {
                // Fetch the selected product
                InstallerProductConfiguration selectedProduct =
                    this._productHandler.AvailableProducts.First(
                        x => x.Label.Equals(this._productService.SelectedVersion.Label));
                IEnumerable<string> list = this._databaseService.DeleteAddOn(addOnLabel);
                if (list != null)
                {
                    this.DeleteSecosFromGlobalRepository(list);    
                    // Delete release document for AddOn from Local Drive.
                    this.DeleteReleaseDocumentationForAddOns(addOnLabel);
                    // Remove associated components which are part of add on from selected products's components
                    foreach (string deletedAddOn in list)
                    {
                        if (selectedProduct.Components.Count(c => c.Label == deletedAddOn) != 0)
                        {
                            ComponentInfo selectedComponent = selectedProduct.Components.First(c => c.Label == deletedAddOn);
                            selectedProduct.Components.Remove(selectedComponent);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message +"\n"+ e.StackTrace);
                throw new ComponentServiceException(Resources.UnableToDeleteAddOnfile,e);
            }
        }

        #endregion public methods

        #region private methods
        /// <summary>
        /// Gets the manifest.
        /// </summary>
        /// <param name="valviliaPath">The valvilia path.</param>
        /// <returns></returns>
        private ComponentInfo GetManifest(string valviliaPath)
        {
            ComponentInfo componentInfo = ComponentInfo.ReadManifestFromString(ZipHandler.GetManifest(new FileInfo(valviliaPath)));
            componentInfo.Label = Path.GetFileNameWithoutExtension(valviliaPath);
            componentInfo.ValviliaFile = Path.GetFileName(valviliaPath);
            return componentInfo;
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="valviliaRepositoryPath">The valvilia repository path.</param>
        private void DeleteFile(string valviliaRepositoryPath)
        {
            try
            {
                if (File.Exists(valviliaRepositoryPath))
                {
                    new FileInfo(valviliaRepositoryPath).ReadOnlyDelete();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the secos from global repository.
        /// </summary>
        /// <param name="list">The labels of the secos to delete.</param>
        private void DeleteSecosFromGlobalRepository(IEnumerable<string> list)
        {
            string directoryPath = SpecialFolders.GlobalRepositoryPath.FullName;
            foreach (var valvilia in list)
            {
                string valviliaPath = Path.Combine(directoryPath, valvilia + ".valvilia");
                if (File.Exists(valviliaPath))
                {
                    this.DeleteFile(valviliaPath);
                }
            }
        }

        /// <summary>
        /// Deletes the release documentation for add ons.
        /// </summary>
        /// <param name="valviliaLabel">The valvilia label.</param>
        private void DeleteReleaseDocumentationForAddOns(string valviliaLabel)
        {
            string directory = Path.Combine(SpecialFolders.ReleaseDocumentationPath.FullName,
                        this._databaseService.AddOnDatabaseText, valviliaLabel);
            if (Directory.Exists(directory))
            {
                // List all files available recursively
                foreach (string file in Directory.EnumerateFiles(directory, "*.*", SearchOption.AllDirectories))
                    // delete all files available in the directory.
                    this.DeleteFile(file);
                // After release documents deleted delete local add-on folder
                Utility.DeleteDirectory(directory);
            }
        }

        /// <summary>
        /// Gets the add on release note offline path.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <param name="productName">Name of the product.</param>
        /// <param name="addOnName">Name of the add on.</param>
        /// <returns></returns>
        public string GetAddOnReleaseNoteOfflinePath(Version version, string productName, string addOnName)
        {
            if (version == null || string.IsNullOrEmpty(productName))
            {
                return string.Empty;
            }
            string versionString = @"V" + version.Major + "." + version.Minor;
            string releaseNoteOfflinePath = Path.Combine(SpecialFolders.DocumentsPathAllUsers.FullName, productName, versionString, "Documents", "AddOn", addOnName, "ReleaseNotes");
            //Check if directory exist, otherwise create new directory
            if (!Directory.Exists(releaseNoteOfflinePath))
            {
                Directory.CreateDirectory(releaseNoteOfflinePath);
            }

            return releaseNoteOfflinePath;
        }

        /// <summary>
        /// Downloads the add on release notes.
        /// </summary>
        /// <param name="addOnLabel">The add on label</param>
        /// <returns></returns>
        public bool DownloadAddOnReleaseNotes(string addOnLabel)
        {
            bool result = true;
            try
            {
                if (this._productService.AddOnComponentList.Count(x => x.Label == addOnLabel) == 0)
                {
                    return false;
                }
                ComponentInfo addOnComponent =
                    this._productService.AddOnComponentList.First(x => x.Label == addOnLabel);
                string localLocation = GetAddOnReleaseNoteOfflinePath(new Version(this._productService.SelectedVersion.Version), this._productService.SelectedProduct.Name, addOnLabel);
                if (string.IsNullOrEmpty(addOnLabel))
                {
                    return false;
                }
                Uri serverLocation = this._downloadManager.GetServerUri();
                foreach (ElementFileWithLang releaseNote in addOnComponent.ListAddOnReleaseNote)
                {
                    Uri releaseNoteUri = new Uri(serverLocation, Path.Combine(this._productService.SelectedProduct.Id, releaseNote.File));
                    if (this._downloadManager.GetServerResponse(releaseNoteUri))
                    {
                        this._downloadManager.StartDownload(releaseNoteUri, new Uri(localLocation + Path.DirectorySeparatorChar), null);
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                return false;
            }
            return result;
        }
        #endregion private methods
    }
}
