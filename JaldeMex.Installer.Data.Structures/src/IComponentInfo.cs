/*
 * Declares the contract for one installable component as read-write properties: identity, version
 * and install codes, an Int64 size, an install mode, several flags, a file response object and a
 * list of language-tagged release-note files. ResetActions is the only method; the interface holds
 * no logic, so all behaviour comes from implementers.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ValviliaPackage;

namespace JaldeMex.Installer.Data.Structures
{
    public interface IComponentInfo
    {
        String Name { get; set; }
        String Label { get; set; }
        String Version { get; set; }
        String Build { get; set; }
        String ProductCode { get; set; }
        String UpgradeCode { get; set; }
        String MsiVersionString { get; set; }
        /// <summary>
        /// Int64 lets the size go past Int32's limit of about 2 GB.
        /// </summary>
        Int64 UncompressedSize { get; set; }
        String LocalOfferId { get; set; }
        InstallMode InstallMode { get; set; }
        Boolean IsRebootRequired { get; set; }
        Boolean IsAddOn { get; set; }
        Boolean IsExternalComponent { get; set; }
        Boolean IsContainerValvilia { get; set; }
        String CorrespondingProductLabel { get; set; }
        bool IsLocalOfferCodeUnlocked { get; set; }
        /// <summary>
        /// IsUninstall, IsInstall and IsInstalled are independent booleans; the interface sets no
        /// rule linking them.
        /// </summary>
        bool IsUninstall { get; set; }
        bool IsInstall { get; set; }
        bool IsInstalled { get; set; }
        bool IsDependency { get; set; }
        ComponentFileResponse ComponentFileResponse { get; set; }
        void ResetActions();

        String Architecture { get; set; }
        Boolean IsPrerequisite { get; set; }
        Boolean IsDotNet35Required { get; set; }
        bool SkipComponentOnFullUninstallation { get; set; }
        List<ElementFileWithLang> ListAddOnReleaseNote { get; set; }


    }
}
