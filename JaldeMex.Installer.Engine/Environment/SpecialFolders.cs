using System;
using System.IO;
using SpecialFolder = System.Environment.SpecialFolder;

namespace JaldeMex.Installer.Environment
{
    /// <summary>
    /// The folders the installer, its repository service and their handlers read and write. Each comes
    /// from System.Environment.GetFolderPath. Where the system has no such folder, or on Unix, where Mono
    /// maps the machine-wide folders to read-only system places or to nothing, a folder of that name under
    /// the user's local data folder stands in, so a run with its own HOME/XDG folders keeps to its own tree.
    /// </summary>
    public static class SpecialFolders
    {
        private const string Vendor = "JaldeMex";

        private static string Root(SpecialFolder folder)
        {
            string path = System.Environment.GetFolderPath(folder);
            return path.Length == 0 || System.Environment.OSVersion.Platform == PlatformID.Unix
                ? Path.Combine(System.Environment.GetFolderPath(SpecialFolder.LocalApplicationData), folder.ToString())
                : path;
        }

        public static DirectoryInfo ApplicationDataPathAllUsers => new DirectoryInfo(Root(SpecialFolder.CommonApplicationData));

        public static DirectoryInfo ApplicationDataPathCurrentUser => new DirectoryInfo(Root(SpecialFolder.ApplicationData));

        public static DirectoryInfo DocumentsPathAllUsers => new DirectoryInfo(Root(SpecialFolder.CommonDocuments));

        public static DirectoryInfo ProgramFilesPath => new DirectoryInfo(Root(SpecialFolder.ProgramFiles));

        public static DirectoryInfo SystemPath => new DirectoryInfo(Root(SpecialFolder.System));

        public static DirectoryInfo TempPathAllUsers => new DirectoryInfo(Path.Combine(ApplicationDataPathAllUsers.FullName, Vendor, "Temp"));

        public static DirectoryInfo SoMachineInstallationPath => new DirectoryInfo(Path.Combine(ProgramFilesPath.FullName, Vendor));

        public static DirectoryInfo EcoStruxureMachineExpertInstallationPath => SoMachineInstallationPath;

        public static DirectoryInfo SoMachineSharedSettingsPath => new DirectoryInfo(Path.Combine(ApplicationDataPathAllUsers.FullName, Vendor));

        public static DirectoryInfo SoMachineUserSettingsPath => new DirectoryInfo(Path.Combine(ApplicationDataPathCurrentUser.FullName, Vendor));

        /// <summary>
        /// Made on first use: the handlers copy components into it as it stands (the installer's own setup lays it down on Windows).
        /// </summary>
        public static DirectoryInfo GlobalRepositoryPath => Directory.CreateDirectory(Path.Combine(SoMachineSharedSettingsPath.FullName, "Installer", "GlobalRepository"));

        public static DirectoryInfo CDSPackageRepositoryPath => new DirectoryInfo(Path.Combine(SoMachineSharedSettingsPath.FullName, "Installer", "CDSPackages"));

        public static DirectoryInfo ReleaseDocumentationPath => new DirectoryInfo(Path.Combine(DocumentsPathAllUsers.FullName, Vendor, "Release Documentation"));

        public static DirectoryInfo ReleaseDocumentationAddOnPath => new DirectoryInfo(Path.Combine(ReleaseDocumentationPath.FullName, "AddOns"));

        public static DirectoryInfo ReleaseDocumentationCDSPackagePath => new DirectoryInfo(Path.Combine(ReleaseDocumentationPath.FullName, "CDSPackages"));
    }
}
