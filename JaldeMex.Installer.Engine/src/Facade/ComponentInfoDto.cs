using JaldeMex.Installer.Engine.DTOs;

namespace JaldeMex.Installer.Engine.Facade
{
    /// <summary>
    /// Describes one component of a product version (or an add-on) for display and selection.
    /// </summary>
    public class ComponentInfoDto
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Label { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }
        public string UpgradeCode { get; set; }
        public string Architecture { get; set; }
        public string LocalOfferId { get; set; }
        public bool IsLocalOfferCodeUnlocked { get; set; }
        public bool IsAddOn { get; set; }
        public bool IsExternalComponent { get; set; }
        public bool IsContainerValvilia { get; set; }
        public bool IsPrerequisite { get; set; }
        public bool IsDependency { get; set; }
        public bool IsSelectable { get; set; }
        public bool IsInstalled { get; set; }
        public bool IsInstall { get; set; }
        public bool IsUninstall { get; set; }
        public string CorrespondingProductLabel { get; set; }
        public string CorrespondingProductName { get; set; }
        public InstallModeDto InstallMode { get; set; }
        public long UncompressedSize { get; set; }
        public RequirementsDTO Requirements { get; set; }
        public TranslationsDTO Translations { get; set; }
        public ClassPathListDto ClassPathes { get; set; }
    }
}
