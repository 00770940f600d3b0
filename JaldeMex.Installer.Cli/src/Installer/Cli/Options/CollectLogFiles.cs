namespace JaldeMex.Installer.Cli.Options
{
    using CommandLine;

    /// <summary>
    /// Collect log files option
    /// </summary>
    [Verb("CollectLogFiles", HelpText = "Collects and zips Machine Expert Installer and MSI Installer log files")]
    public class CollectLogFiles
    {
        /// <summary>
        /// Gets or sets the zip file path.
        /// </summary>
        /// <value>
        /// The zip file path.
        /// </value>
        [Option("zipFilePath", Required = true, HelpText = "Path to the zip file which will be created and which contains Machine Expert Installer log files (example: C:\\TEMP\\MachineExpertLogFiles.zip)")]
        public string ZipFilePath { get; set; }
    }
}
