using System;
using System.Collections.Generic;
using System.IO;

namespace JaldeMex.Installer.Utilities
{
    /// <summary>
    /// Values here are const, so C# copies them into every assembly that uses them; changing one
    /// means rebuilding those assemblies too.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// JaldeMex Installer License
        /// </summary>
        public const string License="license";
        /// <summary>
        /// Product List
        /// </summary>
        public const string ProductList = "ProductList";
        /// <summary>
        /// List of available AddONs
        /// </summary>
        public const string AddOnList = "AddOnList";
        
        /// <summary>
        /// Plain key with no extension, unlike the file-name constants below.
        /// </summary>
        public const string Product = "Product";
        /// <summary>
        /// Product Version
        /// </summary>
        public const string Version = "Version";
        /// <summary>
        /// Product Version List
        /// </summary>
        public const string ProductVersionName = "ProductVersionList.xml";

       
        /// <summary>
        /// Joined with XmlFileExtension this gives "ProductVersionList.xml", the same text as
        /// ProductVersionName; the two must change together.
        /// </summary>
        public const string ProductVersionList = "ProductVersionList";

        /// <summary>
        /// Includes the leading dot, so append it directly to a base name.
        /// </summary>
        public const string XmlFileExtension = ".xml";
        /// <summary>
        /// Product Installation Version
        /// </summary>
        public const string VersionString = "VersionString";
        /// <summary>
        /// Installation Location
        /// </summary>
        public const string InstallationLocation = "InstallLocation";
        /// <summary>
        /// Product List
        /// </summary>
        public const string ProductListName = "ProductList.sepl";
        /// <summary>
        /// Web Installer Data Path
        /// </summary>
        public const string WebInstallerDataPath = @"C:\ProgramData\JaldeMex\WebInstaller\";//Folder Location for Program Data From Custom Action
        public const string SelectedProductsRepository = WebInstallerDataPath + @"\SelectedVersions";
        /// <summary>
        /// File Extension for Component File
        /// </summary>
        public const string ComponentFileExtension=".valvilia";
        /// <summary>
        /// Default language for the Installation
        /// </summary>
        public const string InstallerDefaultLanguage = "en";
    }
}
