using System.Collections.Generic;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ValviliaPackage;

namespace JaldeMex.Installer.Data.Structures
{
    /// <summary>
    /// Describes one component package: its parsed manifest, total unpacked size and flags used
    /// when choosing what to install.
    /// </summary>
    public class ComponentInfo : IComponentInfo
    {
        public ValviliaPackage Manifest { get; set; }
        public long UncompressedSize { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public bool IsAddOn { get; set; }
        public bool IsExternalComponent { get; set; }
        public bool IsDotNetSp1Required { get; set; }
        public bool IsContainerValvilia { get; set; }
        public string CorrespondingProductLabel { get; set; }
        public string Version { get; set; }
        public string Build { get; set; }
        public string ProductCode { get; set; }
        public string UpgradeCode { get; set; }
        public string MsiVersionString { get; set; }
        public string LocalOfferId { get; set; }
        public InstallMode InstallMode { get; set; }
        public bool IsRebootRequired { get; set; }
        public bool IsLocalOfferCodeUnlocked { get; set; }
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

        public void ResetActions()
        {
            IsInstall = false;
            IsUninstall = false;
        }
    }
}
