/*
 * Enumerates named directories and drives; SystemDir is the zero value, so unset fields default to
 * it, and XmlSerializer writes member names.
 */
using System.Xml.Serialization;

namespace JaldeMex.Installer.Manifest.ValviliaPackage
{
    public enum DiscSpaceLocationType
    {
        SystemDir,
        InstallDir,
        ComAppDir,
        ComUserDir,
        ProgramFilesDir,
        InstallationDrive,
        InstallationDriveX86,
        InstallationDriveX64,
        PoweSuiteDataDrive,
        ModelsLibraryDrive,
        OnlineHelp,
        AdditionalComponentsDrive
    }
}
