namespace JaldeMex.RepositoryService.Client.PackageItemHandlers
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using global::JaldeMex.Installer.Manifest.CDSPackage;

    using Valvilia.Common.RemotingTypes;

    /// <summary>
    /// Adds a menu or toolbar command of a package to the command configuration in the Logic
    /// Builder "Settings" folder, and takes it out again. Each entry keeps the item's type name
    /// and command.
    /// </summary>
    internal sealed class CommandItemHandler : IPackageItemHandler
    {
        private const string CommandConfigurationFileName = "Commands.xml";

        private readonly PackageComponentItemsCommand item;

        private readonly TargetConfiguration targetConfiguration;

        public CommandItemHandler(PackageComponentItemsCommand item, TargetConfiguration targetConfiguration)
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
        /// A command that is already configured is left as it is.
        /// </summary>
        public RemotingResult Install(string tempDirPath, Package package)
        {
            try
            {
                XDocument configuration = this.LoadConfiguration();
                if (this.FindEntry(configuration) == null)
                {
                    configuration.Root.Add(new XElement("Command", new XAttribute("Type", this.item.TypeName), this.item.Command));
                    configuration.Save(this.GetConfigurationFilePath());
                }

                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }

        /// <summary>
        /// A command that is not configured answers NotRemovedButIgnored.
        /// </summary>
        public RemotingResult Uninstall(Package package)
        {
            try
            {
                XDocument configuration = this.LoadConfiguration();
                XElement entry = this.FindEntry(configuration);
                if (entry == null)
                {
                    return new RemotingResult(RepositoryActionResult.NotRemovedButIgnored, string.Empty, this.item.Name);
                }

                entry.Remove();
                configuration.Save(this.GetConfigurationFilePath());
                return new RemotingResult(RepositoryActionResult.Success, string.Empty, this.item.Name);
            }
            catch (Exception e)
            {
                return new RemotingResult(RepositoryActionResult.Error, string.Empty, this.item.Name) { Exception = e };
            }
        }

        private XElement FindEntry(XDocument configuration)
        {
            return configuration.Root.Elements("Command").FirstOrDefault(
                element => (string)element.Attribute("Type") == this.item.TypeName && element.Value == this.item.Command);
        }

        private XDocument LoadConfiguration()
        {
            string path = this.GetConfigurationFilePath();
            if (File.Exists(path))
            {
                return XDocument.Load(path);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new XDocument(new XElement("Commands"));
        }

        private string GetConfigurationFilePath()
        {
            return Path.Combine(this.targetConfiguration.GetLogicBuilderSettingsPath(), CommandConfigurationFileName);
        }
    }
}
