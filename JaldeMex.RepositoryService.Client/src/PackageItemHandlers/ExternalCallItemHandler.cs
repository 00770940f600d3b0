namespace JaldeMex.RepositoryService.Client.PackageItemHandlers
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;

    using global::JaldeMex.Installer.Manifest.CDSPackage;

    using Valvilia.Common.RemotingTypes;

    /// <summary>
    /// Runs the program that a package names for its installation or uninstallation and waits for
    /// it. The exit code is looked up in the call's Exit list: a listed code marked as error, or
    /// an unlisted code other than 0, fails the item with the listed message.
    /// </summary>
    internal sealed class ExternalCallItemHandler : IPackageItemHandler
    {
        private readonly PackageComponentItemsExternalCall item;

        private readonly TargetConfiguration targetConfiguration;

        public ExternalCallItemHandler(PackageComponentItemsExternalCall item, TargetConfiguration targetConfiguration)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item), "item is null.");
            }

            if (targetConfiguration == null)
            {
                throw new ArgumentNullException(nameof(targetConfiguration), "targetConfiguration is null.");
            }

            this.item = item;
            this.targetConfiguration = targetConfiguration;
        }

        /// <summary>
        /// The program is run from the unpacked package when it is found there.
        /// </summary>
        public RemotingResult Install(string tempDirPath, Package package)
        {
            return this.Run(this.item.Install, tempDirPath, package);
        }

        /// <summary>
        /// The program is run from the Logic Builder folder when it is found there.
        /// </summary>
        public RemotingResult Uninstall(Package package)
        {
            return this.Run(this.item.Uninstall, this.targetConfiguration.GetLogicBuilderPath(), package);
        }

        private RemotingResult Run(ExternalCall call, string baseDirectoryPath, Package package)
        {
            if (call == null)
            {
                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }

            try
            {
                string fileName = package.ResolveTargetDirectoryReference(call.FileName);
                string localFileName = Path.Combine(baseDirectoryPath, fileName);
                var startInfo = new ProcessStartInfo(File.Exists(localFileName) ? localFileName : fileName, package.ResolveTargetDirectoryReference(call.Arguments) ?? string.Empty)
                {
                    UseShellExecute = false,
                    CreateNoWindow = call.CreateNoWindow2,
                    WorkingDirectory = baseDirectoryPath
                };
                foreach (ExternalCallEnvironmentVariable variable in call.EnvironmentVariable ?? new ExternalCallEnvironmentVariable[0])
                {
                    startInfo.EnvironmentVariables[variable.Name] = variable.Value;
                }

                int exitCode;
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                }

                ExternalCallExit exit = (call.Exit ?? new ExternalCallExit[0]).FirstOrDefault(e => e.Code == exitCode.ToString());
                if ((exit != null && exit.IsError2) || (exit == null && exitCode != 0))
                {
                    string message = exit != null && !string.IsNullOrEmpty(exit.Message)
                        ? package.ResolveStringReference(exit.Message)
                        : string.Format("{0} exited with code {1}.", fileName, exitCode);
                    return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = new Exception(message) };
                }

                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }
    }
}
