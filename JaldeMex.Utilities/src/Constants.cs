namespace JaldeMex.Utilities
{
    public class Constants
    {
        #region Constants for Installation Xml's
        /// <summary>
        /// Uppercase extension, so comparing it with file names on disk needs a case-insensitive
        /// match.
        /// </summary>
        public const string ImageExtension = ".PNG";
        public const string License = "license";
        public const string ProductList = "ProductList";
        public const string AddOnList = "AddOnList";
        public const string Product = "Product";
        public const string Version = "Version";
        public const string ProductVersionName = "ProductVersionList.xml";
        public const string ProductVersionList = "ProductVersionList";
        public const string XmlFileExtension = ".xml";
        public const string VersionString = "VersionString";
        public const string InstallationLocation = "InstallLocation";
        /// <summary>
        /// The product list file uses the ".sepl" extension rather than XmlFileExtension.
        /// </summary>
        public const string ProductListName = "ProductList.sepl";

        // WebInstallerDataPath: The JaldeMex\WebInstaller folder under common application data directory, e.g. 'C:\ProgramData'
        public const string WebInstallerDataPath = @"C:\ProgramData\JaldeMex\WebInstaller\";

        //SelectedProductsRepository: Full directory path of SelectedVersions folder under WebInstallerDataPath
        public const string SelectedProductsRepository = @"C:\ProgramData\JaldeMex\WebInstaller\\SelectedVersions";

        //The extension for all the named component files
        public const string ComponentFileExtension = ".valvilia";

        //The class path of DTM library for obtaining the version of the application
        public const string DtmClassPath = "classpath_dtm";

        //The class path of SOsafe library for obtaining the version of the application
        public const string SoSafeClassPath = "classpath_tools_safety";

        //The default Esme version number to fetch the version from xml of EsmeSetup.
        public const string EsmeVersionNumber = "1.0.0.0_";

        //The default installer language
        public const string InstallerDefaultLanguage = "en";
        #endregion
    }
}
