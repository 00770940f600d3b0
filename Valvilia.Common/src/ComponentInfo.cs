/*
 * Holds the installer's data for one component package: what its manifest describes, plus the
 * install state and planned actions that other code sets later. ReadManifestFromString parses the
 * text through ValviliaPackage and keeps the raw text in Manifest, so that
 * ConvertManifestToXmlDocument can later load it again as XML. FromPackage copies the parsed
 * package's values onto a new instance and calls itself for each contained package, building a
 * tree of components. Size, install state, dependencies and the unpack folder are not filled by
 * parsing, so they keep their defaults until a caller sets them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ValviliaPackage;

namespace JaldeMex.Installer.Data.Structures
{
    public class ComponentInfo : IComponentInfo
    {
        /// <summary>
        /// Starting with an empty list lets callers loop over ContainedComponents without a null
        /// check; RequiredComponents and ListAddOnReleaseNote get no list and stay null until
        /// assigned.
        /// </summary>
        public ComponentInfo()
        {
            ContainedComponents = new List<ComponentInfo>();
        }

        /// <summary>
        /// The manifest text as the package holds it, signature included.
        /// </summary>
        public string Manifest { get; set; }
        /// <summary>
        /// FromPackage does not set this, so it stays 0 unless a caller assigns it.
        /// </summary>
        public long UncompressedSize { get; set; }
        public string Name { get; set; }
        public TranslatableElement NameWithTranslations { get; set; }
        /// <summary>
        /// FromPackage sets this to the package file name without its folder or extension, for
        /// example "pkgs/Editor.package" gives "Editor"; it is null when the package names no file.
        /// </summary>
        public string Label { get; set; }
        public bool IsAddOn { get; set; }
        public bool IsExternalComponent { get; set; }
        public bool IsDotNetSp1Required { get; set; }
        /// <summary>
        /// Set by FromPackage only when the package lists at least one contained component; a null
        /// or empty list gives false.
        /// </summary>
        public bool IsContainerValvilia { get; set; }
        public string CorrespondingProductLabel { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }
        public string ProductCode { get; set; }
        public string UpgradeCode { get; set; }
        public string PackageCode { get; set; }
        public string MsiVersionString { get; set; }
        public string InstallerParameter { get; set; }
        public string LocalOfferId { get; set; }
        public InstallMode InstallMode { get; set; }
        public bool IsSelectable { get; set; }
        public bool IsRebootRequired { get; set; }
        public bool IsLocalOfferCodeUnlocked { get; set; }
        /// <summary>
        /// IsUninstall and IsInstall hold the planned action for this component, and ResetActions
        /// clears both together.
        /// </summary>
        public bool IsUninstall { get; set; }
        public bool IsInstall { get; set; }
        public bool IsInstalled { get; set; }
        public bool IsDependency { get; set; }
        public ComponentFileResponse ComponentFileResponse { get; set; }
        public string Architecture { get; set; }
        public bool IsPrerequisite { get; set; }
        public bool IsDotNet35Required { get; set; }
        public bool SkipComponentOnFullUninstallation { get; set; }
        public List<ElementFileWithLang> ListAddOnReleaseNote { get; set; }
        public Requirements Requirements { get; set; }
        public Description Description { get; set; }
        public ClassPathes ClassPathes { get; set; }
        public Translations Translations { get; set; }
        public InstallationItems InstallationItems { get; set; }
        public DiscSpaces RequiredDiscSpace { get; set; }
        public DiscSpaceLocationType InstallationLocationType { get; set; }
        /// <summary>
        /// The package file, relative to the product specification.
        /// </summary>
        public string ValviliaFile { get; set; }
        /// <summary>
        /// The checksum of the package file that the product specification gives.
        /// </summary>
        public string Sha256 { get; set; }
        /// <summary>
        /// The components a container package holds.
        /// </summary>
        public List<ComponentInfo> ContainedComponents { get; set; }
        /// <summary>
        /// The components this one depends on, worked out from its requirements.
        /// </summary>
        public List<ComponentInfo> RequiredComponents { get; set; }
        /// <summary>
        /// The folder the package was unpacked to for installation.
        /// </summary>
        public string UnpackedDirectoryPath { get; set; }

        /// <summary>
        /// Clears only the two planned-action flags; IsInstalled and the other state flags keep
        /// their values.
        /// </summary>
        public void ResetActions()
        {
            IsInstall = false;
            IsUninstall = false;
        }

        /// <summary>
        /// Reads a component from the text of its package manifest; the text is kept in Manifest.
        /// </summary>
        public static ComponentInfo ReadManifestFromString(string manifest)
        {
            // Parsing happens before anything is stored, so if the text cannot be read no
            // component is returned.
            var component = FromPackage(ValviliaPackage.ReadManifestFromString(manifest));
            // Only the top-level component gets the text; the contained components that
            // FromPackage builds keep Manifest null.
            component.Manifest = manifest;
            return component;
        }

        /// <summary>
        /// The component's manifest as an XML document, loaded from the text it was read from;
        /// null for a component that was not read from a manifest text.
        /// </summary>
        public static XmlDocument ConvertManifestToXmlDocument(ComponentInfo component)
        {
            // Components built only through FromPackage, such as those in a container, have no
            // text and reach this branch.
            if (component.Manifest == null)
            {
                return null;
            }

            var document = new XmlDocument();
            // The text is parsed again on every call and each call returns a new document;
            // malformed text makes LoadXml throw an XmlException.
            document.LoadXml(component.Manifest);
            return document;
        }

        /// <summary>
        /// Copies the parsed values one to one, then builds each contained package through this
        /// same method, so a nested container becomes a nested tree of ComponentInfo.
        /// </summary>
        private static ComponentInfo FromPackage(ValviliaPackage package)
        {
            // The object initializer runs after the constructor, so the ContainedComponents list
            // set there is replaced by the one built here.
            return new ComponentInfo
            {
                Name = package.Name,
                NameWithTranslations = package.NameWithTranslations,
                Version = package.XmlVersion,
                Build = package.XmlBuild,
                ProductCode = package.ProductCode,
                UpgradeCode = package.UpgradeCode,
                PackageCode = package.PackageCode,
                MsiVersionString = package.MsiVersionString,
                InstallerParameter = package.InstallerParameter,
                LocalOfferId = package.LocalOfferId,
                InstallMode = package.InstallMode,
                IsSelectable = package.IsSelectable,
                Architecture = package.Architecture,
                IsPrerequisite = package.IsPrerequisite,
                Requirements = package.Requirements,
                Description = package.Description,
                ClassPathes = package.ClassPathes,
                Translations = package.Translations,
                InstallationItems = package.InstallationItems,
                RequiredDiscSpace = package.RequiredDiscSpace,
                InstallationLocationType = package.InstallationLocationType,
                ValviliaFile = package.ValviliaFile?.File,
                Label = package.ValviliaFile != null ? System.IO.Path.GetFileNameWithoutExtension(package.ValviliaFile.File) : null,
                Sha256 = package.Sha256,
                IsContainerValvilia = package.ContainedComponents != null && package.ContainedComponents.Count > 0,
                ContainedComponents = package.ContainedComponents != null
                    ? package.ContainedComponents.Select(FromPackage).ToList()
                    : new List<ComponentInfo>()
            };
        }
    }
}
