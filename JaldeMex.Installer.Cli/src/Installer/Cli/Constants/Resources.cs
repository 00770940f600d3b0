namespace JaldeMex.Installer.Utilities.Constants
{
    /// <summary>
    /// Help texts of the switches that the option interfaces declare. Attribute arguments must be
    /// constants, so these are const strings, worded as the option classes word the same switches.
    /// </summary>
    internal static class Resources
    {
        public const string sourceParameterOfflineHelp = "Change preselected installation source (example 1 USB: E:\\ProductList.sepl example 2: C:\\ExampleFolder\\ProductList.sepl)";

        public const string productIdParameterHelp = "Id of the product, list of Ids is available by commands Get-AvailableProducts and Get-InstalledProductList";

        public const string versionParameterHelp = "Version of the product, list of versions is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 1.0.0.0)";

        public const string buildParameterHelp = "Build of the version, list of builds is available by commands Get-AvailableVersions and Get-InstalledProductList (example : 18.11.15.01)";

        public const string installAddOnParameterHelp = "AddOns to install (example: LogicBuilder_1.0.0.0_12.4.5.8;Core_1.2.3.1_1.2.8.7;Vijeo_1.0.0.0_98.1.5.3)";

        public const string uninstallAddOnsVerbParameterHelp = "AddOns to uninstall (example: LogicBuilder_5.0.0.0_12.4.5.8;Core_5.2.3.1_1.2.8.7;Vijeo_5.0.0.0_98.1.5.3)";

        public const string componentsParameterHelp = "Names of components to install (example: LogicBuilder_1.0.0.0_12.4.5.8;Core_1.2.3.1_1.2.8.7;Vijeo_1.0.0.0_98.1.5.3)";

        public const string uninstallComponentVerbParameterHelp = "Components to uninstall (example: LogicBuilder;Core;Vijeo)";

        public const string installationLanguageHelp = "Languages which should be installed, by default all available languages are installed (example: en;fr;de;ch)";

        public const string ignoreParameterHelp = "Ignore wrong checksum or signature issue of components and continue installation. Using this option could be a security issue and is only recommended if installation package was received from trusted source.";

        public const string ignorePendingActionsParameterHelp = "Ignore and delete Pending Actions of former executions.";

        public const string installationPathMachineExpertApplication = "Set the applications installation path (example: \"C:\\NewApplicationPath\") ";

        public const string installationDriveAdditionalComponents = "Set the installation drive for additional components (example: \"D:\\\") ";
    }
}
