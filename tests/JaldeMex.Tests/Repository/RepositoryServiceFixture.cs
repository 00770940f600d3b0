using System;
using System.Collections.Generic;
using System.IO;
using JaldeMex.Installer.Environment;
using JaldeMex.RepositoryService.Client;
using Xunit;

namespace JaldeMex.Tests.Repository
{
    /// <summary>
    /// Starts the repository service (JaldeMex.RepositoryService's build output) the way the engine does, through
    /// RepositoryServiceHandler.StartUp, and shuts it down after the collection. Every run works in
    /// a version folder of its own below the special folders, removed afterwards.
    /// </summary>
    public sealed class RepositoryServiceFixture : IDisposable
    {
        public RepositoryServiceFixture()
        {
            RepoRoot = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(RepoRoot, "JaldeMex.RepositoryService")))
            {
                RepoRoot = Path.GetDirectoryName(RepoRoot.TrimEnd(Path.DirectorySeparatorChar));
            }
            TargetConfiguration = new TargetConfiguration("Repository Tests", new Version(1, 0, 0, 0), new List<string> { "en" })
            {
                CustomInstallationFolderName = "V" + Guid.NewGuid().ToString("N")
            };
            WorkPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(WorkPath);

            RepositoryServiceHandler.StartUp(Path.Combine(RepoRoot, "JaldeMex.RepositoryService", "bin", "Debug"), "Repository Tests", new Version(1, 0, 0, 0));
            Assert.True(RepositoryServiceHandler.WaitForRepositoryServiceIsPresent(60000));
        }

        public string RepoRoot { get; }

        public string WorkPath { get; }

        public TargetConfiguration TargetConfiguration { get; }

        public void Dispose()
        {
            RepositoryServiceHandler.ShutDown();
            string version = TargetConfiguration.GetVersionDirectoryName();
            foreach (var path in new[] { WorkPath, Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, version),
                Path.Combine(SpecialFolders.DocumentsPathAllUsers.FullName, "Repository Tests"), Path.Combine(SpecialFolders.SoMachineInstallationPath.FullName, version),
                Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "FirmwareRepository", "Repository Tests") })
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
        }
    }

    [CollectionDefinition("RepositoryService")]
    public sealed class RepositoryServiceCollection : ICollectionFixture<RepositoryServiceFixture>
    {
    }
}
