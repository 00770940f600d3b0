/*
 * Unpacks component archives with an ExtractorService that the handler creates itself. The target
 * is either the product's default install folder, under the component's label, or a temporary
 * folder under the all-users temp path. The temporary route then copies the archive, and any
 * .valvilia files found inside it, into the global repository, and copies release information into
 * documentation folders. It returns the temporary folder's path for the caller to remove.
 * SubscribeEvents and UnsubscribeEvents attach and detach the component service's handler on the
 * extractor's start event.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Extractor;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Environment;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    ///     Handles extraction requests.
    /// </summary>
    public class ExtractionHandler
    {
        /// <summary>
        /// Owned by this handler: it is built in the constructor, not injected, so the handler is
        /// the only place its events can be wired.
        /// </summary>
        private readonly ExtractorService _extractor;
        private readonly ComponentService _componentService;
        private readonly IProductService _productService;

        public ExtractionHandler(ComponentService componentService, IProductService productService)
        {
            _extractor = new ExtractorService();
            _componentService = componentService;
            _productService = productService;
        }

        /// <summary>
        /// To subscribe the events of the extraction service class
        /// </summary>
        public void SubscribeEvents()
        {
            // Each call adds the handler again, so calling this twice without UnsubscribeEvents
            // raises the component service's start handler twice per extraction.
            _extractor.ExtractionStartEvent += _componentService.ExtractionStartEvent;
        }

        /// <summary>
        /// To unsubscribe the events of the extraction service class
        /// </summary>
        public void UnsubscribeEvents()
        {
            _extractor.ExtractionStartEvent -= _componentService.ExtractionStartEvent;
        }

        public string ExtractContainerValvilia(string componentPath)
        {
            var componentFileInfo = new FileInfo(componentPath);
            // Example: C:\In\Foo.valvilia gives <temp>\ESMEI\Foo.valvilia, keeping the extension
            // in the folder name. Any folder left from an earlier run is removed first so old
            // files are not mixed in.
            var temporaryPath = Path.Combine(SpecialFolders.TempPathAllUsers.FullName, "ESMEI", componentFileInfo.Name);
            Utility.DeleteDirectory(temporaryPath);

            _extractor.UnpackZip(componentPath, temporaryPath);

            // Both copies read from the unpacked folder, so they must run after UnpackZip.
            ExtractChildSecosToGlobalRepository(componentPath, temporaryPath);
            ExtractReleaseNotes(componentPath, temporaryPath);

            // directory needs to classed in the calling method
            return temporaryPath;
        }

        public void StartExtraction(int componentIndex)
        {
            // The index must be valid for InstallableComponents. The archive unpacks into <default
            // product path>\<component Label>.
            var componentFilePath = _componentService.InstallableComponents[componentIndex].ComponentFileResponse.Path;
            _extractor.UnpackZip(componentFilePath, Path.Combine(_productService.DefaultPathUri.LocalPath,
                _componentService.InstallableComponents[componentIndex].Label));
        }

        public void StartExtraction(ComponentInfo component)
        {
            var componentFilePath = component.ComponentFileResponse.Path;
            _extractor.UnpackZip(componentFilePath, Path.Combine(_productService.DefaultPathUri.LocalPath,
                component.Label));
        }

        /// <summary>
        /// Uses the same temporary folder scheme as ExtractContainerValvilia but leaves the global
        /// repository untouched and writes release notes to the caller's destinationPath.
        /// </summary>
        public string ExtractAddOnReleaseNote(string componentPath, string destinationPath)
        {
            var componentFileInfo = new FileInfo(componentPath);
            var temporaryPath = Path.Combine(SpecialFolders.TempPathAllUsers.FullName, "ESMEI", componentFileInfo.Name);
            Utility.DeleteDirectory(temporaryPath);

            _extractor.UnpackZip(componentPath, temporaryPath);

            ExtractAddOnReleaseNotesToOfflinePath(componentPath, temporaryPath, destinationPath);

            // directory needs to be classed in the calling method
            return temporaryPath;
        }

        /// <summary>
        /// If the unpacked folder holds .valvilia files, each one is copied to the global
        /// repository only when no file of that name exists there. The archive itself is then
        /// copied the same way, under the last segment of temporaryPath, which is the archive's
        /// file name. Otherwise the archive is treated as a single valvilia and copied over any
        /// existing file.
        /// </summary>
        private static void ExtractChildSecosToGlobalRepository(string componentPath, string temporaryPath)
        {
            var files = Directory.GetFiles(temporaryPath, "*.valvilia", SearchOption.AllDirectories);

            if (files.Any())
            {
                foreach (var file in files)
                {
                    if (file != null)
                    {
                        var copyTargetPath = Path.Combine(SpecialFolders.GlobalRepositoryPath.FullName,
                            Path.GetFileName(file));
                        if (!File.Exists(copyTargetPath))
                        {
                            File.Copy(file, copyTargetPath);
                        }
                    }
                }

                if (!File.Exists(Path.Combine(SpecialFolders.GlobalRepositoryPath.FullName, Path.GetFileName(temporaryPath))))
                {
                    File.Copy(componentPath, Path.Combine(SpecialFolders.GlobalRepositoryPath.FullName, Path.GetFileName(temporaryPath)));
                }
            }
            else // not a container but a valvilia
            {
                var valviliaFile = new FileInfo(componentPath);
                var globalRepositoryFile = Path.Combine(SpecialFolders.GlobalRepositoryPath.FullName, valviliaFile.Name);
                valviliaFile.CopyTo(globalRepositoryFile, true);
            }
        }

        /// <summary>
        /// The zip is only inspected for entries; files are copied from the unpacked temporary
        /// folder. With no ReleaseInformation/ entries nothing is copied. If selecting entries
        /// throws, the exception is ignored and copying goes ahead.
        /// </summary>
        private static void ExtractReleaseNotes(string componentPath, string temporaryPath)
        {
            var baseName = Path.GetFileNameWithoutExtension(componentPath);
            using (var zip = ZipFile.Read(componentPath))
            {
                try { if (zip.SelectEntries("ReleaseInformation/*").Count <= 0) { return; } }
                catch (Exception) { }

                if (baseName != null)
                {
                    var destinationPath = Path.Combine(SpecialFolders.ReleaseDocumentationAddOnPath.FullName, baseName);
                    var destinationDirInfo = new DirectoryInfo(destinationPath);
                    // The target folder is named after the archive without its extension, e.g. Foo
                    // for Foo.valvilia. It is wiped and recreated so notes from an earlier copy do
                    // not remain.
                    Utility.DeleteDirectory(destinationPath);
                    destinationDirInfo.Create();
                    var sourcePath = Path.Combine(temporaryPath, "ReleaseInformation");

                    // The folder tree is rebuilt first so every file copy below has an existing
                    // target directory. Paths are mapped by replacing the source prefix with the
                    // destination.
                    foreach (var dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                        Directory.CreateDirectory(dirPath.Replace(sourcePath, destinationDirInfo.FullName));

                    foreach (var file in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
                    {
                        File.Copy(file, file.Replace(sourcePath, destinationDirInfo.FullName), true);
                        // The attribute reset applies to the temporary source file, not to the
                        // copy just made.
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ExtractReleaseNotes, the destination comes from the caller and there is no
        /// pre-built folder tree.
        /// </summary>
        private static void ExtractAddOnReleaseNotesToOfflinePath(string componentPath, string temporaryPath, string destinationPath)
        {
            var baseName = Path.GetFileNameWithoutExtension(componentPath);
            using (var zip = ZipFile.Read(componentPath))
            {
                try { if (zip.SelectEntries("ReleaseInformation/*").Count <= 0) { return; } }
                catch (Exception) { }
                if (baseName != null)
                {
                    //Release note of AddOn should be added one level up in offline package structure instead of within /ReleaseNotes folder of main product
                    var addonReleaseNoteDestinationPath = destinationPath;
                    var destinationDirInfo = new DirectoryInfo(addonReleaseNoteDestinationPath);
                    Utility.DeleteDirectory(addonReleaseNoteDestinationPath);
                    destinationDirInfo.Create();
                    var sourcePath = Path.Combine(temporaryPath, "ReleaseInformation");

                    foreach (var file in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
                    {
                        // Example: ...\ReleaseInformation\ReleaseNotes\en\a.pdf becomes
                        // <destination>\en\a.pdf. A file outside ReleaseNotes is unchanged by this
                        // Replace, so the fallback maps it to <destination>\<path relative to
                        // ReleaseInformation>.
                        var targetFile = file.Replace(Path.Combine(sourcePath, "ReleaseNotes"), destinationDirInfo.FullName);
                        if (targetFile == file)
                        {
                            targetFile = file.Replace(sourcePath, destinationDirInfo.FullName);
                        }
                        // The directory is created per file because no tree was mirrored
                        // beforehand.
                        Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
                        File.Copy(file, targetFile, true);
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                }
            }
        }
    }
}
