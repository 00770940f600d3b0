using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace Evberen.XO.Valvilia
{
    public class ValviliaRepository : IEnumerable<ValviliaFile>
    {
        public delegate void InitProgressCallback(int totalCount, int currentElement);

        /// <summary>
        /// Only a suggested location; nothing in this class reads it as a fallback when the
        /// registry value is missing.
        /// </summary>
        public static readonly string DEFAULT_REPOSITORY_DEFAULT_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine(@"SoMachine Motion", @"Component Repository"));

        // this is the name of the registry root key's name under "HKEY_LOCAL_MACHINE"
        private const string KEY_VENDOR = @"SOFTWARE\Zallanex Electric";
        private const string VALUE_REPOSITORY_PATH = @"PacDrive3 Component Repository";

        // maximum number of candidate file names tried for files with the same base name
        private const int FILES_WITH_SAME_BASENAME_MAX_NUMBER = 99;

        private string repositoryPath;
        private List<ValviliaFile> valviliaFiles;
        private InitProgressCallback progressCallback;

        /// <summary>
        ///     Specifies the default location of the repository. The value is stored in the windows registry so it can be
        ///     accessed from any local application. The registry value is "PacDrive3 Component Repository" under the key
        ///     "SOFTWARE\Zallanex Electric". If the value is not set, null is returned. This can be set to any string value.
        ///     The Create routine in this class will not modify the registry setting in any case. The PAC3 Installer will set
        ///     the registry value for all client applications. The client applications will not modify this value.
        /// </summary>
        public static string DefaultRepositoryPath
        {
            get
            {
                // The opened key is never disposed; a value of a type other than string gives
                // null.
                RegistryKey vendorKey = Registry.LocalMachine.OpenSubKey(KEY_VENDOR);
                if (vendorKey == null)
                {
                    return null;
                }

                return vendorKey.GetValue(VALUE_REPOSITORY_PATH) as string;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value - must not be null");
                }

                // Writing under HKEY_LOCAL_MACHINE usually needs administrator rights; without
                // them this throws.
                RegistryKey vendorKey = Registry.LocalMachine.CreateSubKey(KEY_VENDOR);
                vendorKey.SetValue(VALUE_REPOSITORY_PATH, value, RegistryValueKind.String);
            }
        }

        /// <summary>
        ///     Uses the default repository path, specified in the registry. This constructor can throw exceptions if reading the
        ///     registry fails.
        /// </summary>
        /// <param name="progressCallback">Optional callback delegate which can be specified to be call whenever a new file is initialized.</param>
        public ValviliaRepository(InitProgressCallback progressCallback)
        {
            string path = ValviliaRepository.DefaultRepositoryPath;
            if (path == null)
            {
                throw new InvalidOperationException("default repository path not defined (missing registry value?)");
            }

            Init(path, progressCallback);
        }

        /// <summary>
        ///     Creates a new repository.
        /// </summary>
        /// <param name="repositoryPath">path to the repository folder</param>
        /// <param name="progressCallback">Optional, can be defined for the initiatial read operation.</param>
        /// <exception cref="ArgumentNullException">if <paramref name="repositoryPath" /> is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">if <paramref name="repositoryPath" /> doesn't point to a valid directory</exception>
        public ValviliaRepository(string repositoryPath, InitProgressCallback progressCallback)
        {
            Init(repositoryPath, progressCallback);
        }

        private void Init(string repositoryPath, InitProgressCallback progressCallback)
        {
            if (repositoryPath == null)
            {
                throw new ArgumentNullException("repositoryPath", "must not be null");
            }

            if (!Directory.Exists(repositoryPath))
            {
                throw new ArgumentOutOfRangeException("repositoryPath", "directory does not exist in file system");
            }

            this.repositoryPath = repositoryPath;
            this.progressCallback = progressCallback;
            this.valviliaFiles = new List<ValviliaFile>();

            // Every file in all subfolders is tried, whatever its extension; anything that is not
            // a valid valvilia package is skipped.
            string[] files = Directory.GetFiles(this.repositoryPath, "*", SearchOption.AllDirectories);
            int totalCount = files.Length;
            for (int i = 0; i < totalCount; i++)
            {
                string file = files[i];
                // The callback reports the zero-based index before each file is read, so the last
                // report is (n, n-1) and n itself is never reported.
                DoInitProgressCallback(totalCount, i);
                try
                {
                    ValviliaFile valviliaFile = new ValviliaFile(file);
                    this.valviliaFiles.Add(valviliaFile);
                }
                catch
                {
                    // this is intended to just do nothing, continue initializing and skip potentially invalid repository files silently
                    continue;
                }
            }
        }

        private void DoInitProgressCallback(int totalCount, int currentElement)
        {
            if (progressCallback != null)
            {
                progressCallback(totalCount, currentElement);
            }
        }

        public string RepositoryPath
        {
            get { return repositoryPath; }
        }

        /// <summary>
        ///     Checks if a <see cref="ValviliaFile" /> with the same identification (name, version, vendor and category) as the
        ///     defined <paramref name="valviliaFile" /> is available in the repository.
        /// </summary>
        public bool IsValviliaWithSameIdInRepository(ValviliaFile valviliaFile)
        {
            if (valviliaFile == null)
            {
                throw new ArgumentNullException("valviliaPackage", "must not be null");
            }

            // Identity comparison only; a repository file with a different path but an equal
            // identification counts as present.
            return valviliaFiles.Exists(valviliaFile.HasSamePackageIdentification);
        }

        public bool IsValviliaFileInRepositoryDirectory(ValviliaFile valviliaFile)
        {
            if (valviliaFile == null)
            {
                throw new ArgumentNullException("valviliaPackage - must not be null");
            }

            string normalizedRepositoryPath = Path.GetFullPath(repositoryPath);
            string normalizedFilePath = Path.GetFullPath(valviliaFile.FilePath);

            // Plain prefix test without a trailing separator, so a sibling folder such as "Repo2"
            // also counts as inside "Repo".
            return normalizedFilePath.StartsWith(normalizedRepositoryPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///     Returns the element from the current repository for this specific <see cref="ValviliaIdentification" />.
        /// </summary>
        public ValviliaFile this[ValviliaIdentification identification]
        {
            // Returns null when no package matches; if duplicates were scanned from disk, the
            // first one found is returned.
            get { return valviliaFiles.Find(delegate(ValviliaFile file) { return (file.MetaInformation.Identification == identification); }); }
        }

        /// <summary>
        ///     Adds a <see cref="ValviliaFile" /> to the repository by copying the specified valvilia package to the repository's file
        ///     system structure.
        /// </summary>
        public ValviliaFile AddValviliaToRepository(ValviliaFile valviliaFile)
        {
            if (valviliaFile == null)
            {
                throw new ArgumentNullException("valviliaPackage");
            }

            // Installing an identical identification twice is refused; the existing package has to
            // be removed first.
            if (IsValviliaWithSameIdInRepository(valviliaFile))
            {
                throw new InvalidOperationException("identical package already installed - uninstall first");
            }

            string categoryDir = Path.Combine(repositoryPath, valviliaFile.MetaInformation.Category);

            string fullRepositoryPath = Path.GetFullPath(repositoryPath);
            if (!fullRepositoryPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullRepositoryPath += Path.DirectorySeparatorChar;
            }
            // The category comes from the manifest, so values such as "..\x" or rooted paths are
            // refused before any folder is created.
            if (!Path.GetFullPath(categoryDir).StartsWith(fullRepositoryPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("package category does not denote a folder inside the repository");
            }

            Directory.CreateDirectory(categoryDir);
            string copiedFilePath = CopyFileToTargetDirectoryModifyNameIfNeeded(valviliaFile.FilePath, categoryDir);

            // The copy is read again so the returned ValviliaFile points at the repository path, not
            // at the source.
            ValviliaFile valviliaPackageAfterCopying = new ValviliaFile(copiedFilePath);
            valviliaFiles.Add(valviliaPackageAfterCopying);
            return valviliaPackageAfterCopying;
        }

        private string CopyFileToTargetDirectoryModifyNameIfNeeded(string sourceFilePath, string targetDirectoryPath)
        {
            // e.g. sourceFileBaseName == "CommunicationManager"; sourceFileExtension == ".valvilia";
            string sourceFileBaseName = Path.GetFileNameWithoutExtension(sourceFilePath);
            string sourceFileExtension = Path.GetExtension(sourceFilePath);

            string targetFilePath = null;
            // Candidates are tried from Name.valvilia through Name_98.valvilia, 99 in all; if every one
            // fails, an IOException is thrown.
            for (int i = 0; i < FILES_WITH_SAME_BASENAME_MAX_NUMBER; ++i)
            {
                // first candidate has no suffix, the following ones get "_1", "_2", ...
                string baseNameSuffix = (i == 0) ? String.Empty : String.Format("_{0}", i);

                string targetFileName = sourceFileBaseName + baseNameSuffix + sourceFileExtension;
                targetFilePath = Path.Combine(targetDirectoryPath, targetFileName);

                if (File.Exists(targetFilePath))
                {
                    continue;
                }

                try
                {
                    // File.Copy does not overwrite, so a file created between the existence check
                    // and the copy raises IOException, and the next suffix is tried.
                    File.Copy(sourceFilePath, targetFilePath);
                    // this call removes the readonly flags if set, normal setting is required for repo editing and programmatic access
                    File.SetAttributes(targetFilePath, FileAttributes.Normal);
                    return targetFilePath;
                }
                catch (IOException)
                {
                    // there might be an issue with a combination like "target\a_0.txt", "target\a_1.txt"...
                    // in this case the await another iteration is required for producing another valid candidate filename
                    continue;
                }
            }

            throw new IOException("coldn't copy file to target directory.");
        }

        /// <summary>
        ///     Removes the <see cref="ValviliaFile" />'s valvilia package from the repository. If there are referenced other files, they
        ///     will be preserved, even the directory structure "inside" these files will not be removed, because we do not know
        ///     structure of the file system structure.
        /// </summary>
        public void RemoveValviliaFromRepository(ValviliaFile valviliaFile)
        {
            if (valviliaFile == null)
            {
                throw new ArgumentNullException("valviliaPackage");
            }

            ValviliaFile existingValviliaPackage = valviliaFiles.Find(valviliaFile.HasSamePackageIdentification);
            if (existingValviliaPackage == null)
            {
                // we decided to throw no exception in this specific "not found" case
                return;
            }
            // The in-memory list is updated before deletion, so if the delete fails the package is
            // no longer listed but its file is still on disk.
            valviliaFiles.Remove(existingValviliaPackage);
            // read only attribute may cause error on delete
            File.SetAttributes(existingValviliaPackage.FilePath, FileAttributes.Normal);
            File.Delete(existingValviliaPackage.FilePath);
        }

        public IEnumerator<ValviliaFile> GetEnumerator()
        {
            // Enumerates the live list; adding or removing packages during enumeration makes the
            // enumerator throw.
            return this.valviliaFiles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.valviliaFiles.GetEnumerator();
        }
    } // end of class ValviliaRepository
}
