using JaldeMex.Installer.Environment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ProductComponentList;

namespace JaldeMex.Installer.Engine
{
    /// <summary>
    /// Stateless helpers shared across the installer engine.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// This method gives only the drives holding a valid product 
        /// (having exactly one SEPL file in the root directory).
        /// </summary>
        /// <returns>List of names of the available drives holding a product</returns>
        public static IEnumerable<string> GetDrives()
        {
            // Only removable, optical and fixed drives are probed; network and RAM drives are
            // skipped, so a product on a mapped share is never listed.
            return DriveInfo.GetDrives()
                .Where(drive =>
                    drive.DriveType == DriveType.Removable ||
                    drive.DriveType == DriveType.CDRom ||
                    drive.DriveType == DriveType.Fixed)
                .Where(drive => IsValidJaldeMexProduct(drive.Name)).Select(drive => drive.Name).ToList();
        }

        /// <summary>
        /// Checks if all components of product specification file are in 
        /// the destination path along with the product specification file
        /// </summary>
        /// <param name="productSpecificationFileName"> file name of product specification full path</param>
        /// <param name="destinationPath"> Importing/destination path</param>
        /// <param name="productId"> product id</param>
        /// <returns></returns>
        public static bool IsDestinationPathContainsAllComponents(string productSpecificationFileName, string destinationPath, string productId)
        {
            // Any null or empty argument counts as an incomplete copy instead of throwing.
            if (string.IsNullOrEmpty(productSpecificationFileName) || string.IsNullOrEmpty(destinationPath) ||
                string.IsNullOrEmpty(productId))
            {
                return false;
            }
            // Check that we find the product specification and the same product option as on source
            if (!File.Exists(Path.Combine(destinationPath, productId, productSpecificationFileName)))
            {
                return false;
            }

            // Get all file path from product specificaion
            var productComponentList = GenericSerializer<ProductComponentList>.ReadManifestFromFile(Path.Combine(destinationPath, productId, productSpecificationFileName), typeof(ProductComponentList));
            // The spec file name may carry a relative folder, and the components are looked up
            // beside it.
            string productSpecFileDirectory = Path.GetDirectoryName(productSpecificationFileName);

            // Check that all the files are in the destination folder
            return productComponentList.ComponentList.All(component =>
                File.Exists(Path.Combine(destinationPath, productId, productSpecFileDirectory, component.ValviliaFile.File)));
        }

        /// <summary>
        /// Deletion of WebInstaller folder in C:/ProgramData ,if it is there 
        ///  even after a fresh instance of web installer based product is launched.
        /// </summary>
        public static void DeleteBasicProductSpecificationFiles()
        {
            // Every exception is swallowed, so a partly deleted folder tree is possible and is not
            // reported.
            try
            {
                // If WebInstaller folder is not available then there is no need
                // to perform cleanup
                if (!Directory.Exists(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller")))
                {
                    return;
                }
                // Delete Baseproduct respective components if it is existing.
                foreach (var directory in Directory.GetDirectories(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller")))
                {
                    // The Sesu and Advertisement folders are kept and every other subfolder is
                    // removed; the match is an exact, case-sensitive string compare.
                    if (!directory.Equals(Path.Combine(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller"), "Sesu")) &&
                        !directory.Equals(Path.Combine(SpecialFolders.SoMachineSharedSettingsPath.FullName, "WebInstaller", "Advertisement")))
                    {
                        Directory.Delete(directory, true);
                    }
                }
            }
            catch
            {
                // For the safe acutils we are catching all exceptions because right now there not known exceptions.
            }
        }

        /// <summary>
        /// Converts bytes into gigabytes
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns> returns gigabytes </returns>
        public static double ConvertBytesToGigabytes(long bytes)
        {
            // The first two divisions run in float, so large sizes lose precision; for example
            // 1073741824 bytes gives 1.0.
            return (bytes / 1024f) / 1024f / 1024d;
        }

        /// <summary>
        /// Method checks if the file at the given path is a valid JaldeMex product 
        /// i.e. number of product specification files for the given path is exactly 1
        /// </summary>
        /// <param name="path">The path to check against.</param>
        /// <returns>
        /// true, if the valid JaldeMex product
        /// false, otherwise
        ///</returns>
        public static bool IsValidJaldeMexProduct(string path)
        {
            
            // Drive roots such as "D:\" that are not ready fail this check, so empty optical
            // drives are skipped.
            if (!Directory.Exists(path))
            {
                return false;
            }
            var directoryInfo = new DirectoryInfo(path);
            // Only the top folder is searched; zero or two or more .sepl files both mean the path
            // holds no valid product.
            return directoryInfo.GetFiles("*.sepl").Length == 1;
        }
        /// <summary>
        /// Method copies all the files recursively from sourceFolder to destinationFolder.
        /// </summary>
        /// <param name="sourceFolder">The folder contatining the files to be copied.</param>
        /// <param name="destinationFolder">The destination folder for the files to be copied.</param>
        public static void CopyFilesRecursively(string sourceFolder, string destinationFolder)
        {
            // Failures are only logged, so the caller cannot tell a partial copy from a full one.
            try
            {
                if(Directory.Exists(destinationFolder) == false)
                {
                        Directory.CreateDirectory(destinationFolder);
                }

                if (Directory.Exists(sourceFolder))
                {
                    foreach (string file in Directory.GetFiles(sourceFolder))
                    {
                        // Existing files at the destination are overwritten.
                        File.Copy(file, Path.Combine(destinationFolder, Path.GetFileName(file)), true);
                    }

                    foreach (string directory in Directory.GetDirectories(sourceFolder))
                    {
                        if (directory != null)
                        {
                            CopyFilesRecursively(directory, Path.Combine(destinationFolder, Path.GetFileName(directory)));
                        }
                    }
                }
            }
            catch(Exception e)
            {
               UpdateLog.Info(e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Deletes directory
        /// </summary>
        /// <param name="directoryPath"></param>
        public static void DeleteDirectory(string directoryPath)
        {
            // This is logged before the existence check, so the entry also appears for paths that
            // are missing.
            UpdateLog.Info("Deleting the directory path " + directoryPath);
            var directoryInfo = new DirectoryInfo(directoryPath);
            if (!directoryInfo.Exists)
            {
                return;
            }

            // sometimes there are few hidden exceptions for the delete operation will introduce here check to make sure to check if direcotry doesn't exists 
            try
            {
                // Delete errors are swallowed, and the closing log line reports deletion even when
                // it failed.
                Directory.Delete(directoryPath, true);
            }
            catch
            {
                //for the time being we are catching all expections because there are no known exceptions which need to be handled.
            }
            directoryInfo.Refresh();
            UpdateLog.Info("Deleted the directory path " + directoryPath);
        }

        /// <summary>
        /// Lookup order is the default thread culture name, such as "de-DE", then "en", then the
        /// first entry; First throws on an empty collection.
        /// </summary>
        public static string GetTranslationForCurrentlySelectedLanguage(IReadOnlyCollection<ElementWithLangDTO> availableTranslations)
        {

            // The comparison is exact, so "de" does not match a default culture of "de-DE".
            var foundTranslation =
                availableTranslations.FirstOrDefault(element => element.Language == System.Globalization
                    .CultureInfo.DefaultThreadCurrentCulture?.Name);
            if (foundTranslation == null)
            {
                // english as fallback if the selected language is not found
                foundTranslation = availableTranslations.FirstOrDefault(element =>
                                       element.Language == "en") ??
                                   availableTranslations.First(); // if english isn't found either, take the first one instead
            }

            return foundTranslation.Text;
        }

        /// <summary>
        /// Same lookup order as the overload above, applied to manifest elements.
        /// </summary>
        public static string GetTranslationForCurrentlySelectedLanguage(IReadOnlyCollection<ElementWithLang> availableTranslations)
        {

            var foundTranslation =
                availableTranslations.FirstOrDefault(element => element.Language == System.Globalization
                    .CultureInfo.DefaultThreadCurrentCulture?.Name);
            if (foundTranslation is null)
            {
                // english as fallback if the selected language is not found
                foundTranslation = availableTranslations.FirstOrDefault(element =>
                                       element.Language == "en") ??
                                   availableTranslations.First(); // if english isn't found either, take the first one instead
            }

            return foundTranslation.Text;
        }

        /// <summary>
        /// Returns null when neither the culture name nor "en" is present; unlike the list
        /// overloads, it has no first-entry fallback.
        /// </summary>
        public static string GetTranslationForCurrentlySelectedLanguageFromDictionaryWithTranslations(Dictionary<string, string> dictionaryWithTranslations)
        {

            var language = System.Globalization.CultureInfo.DefaultThreadCurrentCulture?.Name;
            if (language != null && dictionaryWithTranslations.ContainsKey(language))
            {
                return dictionaryWithTranslations[language];
            }

            return dictionaryWithTranslations.ContainsKey("en") ? dictionaryWithTranslations["en"] : null;
        }

        /// <summary>
        /// Try to get the translated component name from imported product. If not we use the component name by default.
        /// </summary>
        /// <param name="component">component info</param>
        /// <returns>Translated component name</returns>
        public static string GetTranslatedComponentNameForCurrentlySelectedLanguage(Data.Structures.ComponentInfo component)
        {
            // We use by default the component name on neutral
            string componentName = component.Name;

            // If the translation field for the component name is set and not empty
            // it means we are using an new generation installer (the field was added to get the full translation of the component name)
            if (!(component.NameWithTranslations is null) && component.NameWithTranslations.Count() > 0)
            {
                // A null or empty translation list keeps the neutral Name.
                componentName = GetTranslationForCurrentlySelectedLanguage(component.NameWithTranslations);
            }

            // If it's an older version, we return the component name from manifest. Otherwise return the translation for component name according to selected culture
            return componentName;
        }
    }
}
