namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Xml;

    using global::JaldeMex.Installer.Environment;
    using global::JaldeMex.Installer.Manifest.ValviliaPackage;

    using OnlineHelpInstallation;

    using Valvilia.Common.RemotingTypes;

    /// <summary>
    /// This class implements the <see cref="IInstallationItemHandler"/> interface to enable installation of
    /// 'onlineHelpFile' items.
    /// </summary>
    internal sealed class OnlineHelpFileItemHandler : IInstallationItemHandler
    {
        /// <summary>
        /// The <see cref="targetConfiguration"/>.
        /// </summary>
        private readonly TargetConfiguration targetConfiguration;

        /// <summary>
        /// This representing relative path with version segment.
        /// </summary>
        private readonly string versionDirNameFromItem;

        /// <summary>
        /// The language code from item local path. It also part of relative destination path.
        /// </summary>
        private readonly string languageDirNameFromItem;

        /// <summary>
        /// The artifact file name.
        /// </summary>
        private readonly string artifactFileNameFromItem;

        /// <summary>
        /// Specifies whether the item handler is relevant for the current <see cref="targetConfiguration"/> or
        /// not.
        /// </summary>
        private readonly bool isItemRelevantForTargetConfiguration;

        /// <summary>
        /// The destination directory for relative path from the item languate identification.
        /// </summary>
        private readonly string absTargetDirectoryPath;

        /// <summary>
        /// Absolute path to existing artifacts.xml file of corresponding installation path.
        /// </summary>
        private readonly string targetArtifactsXmlFilePath;

        /// <summary>
        /// Target artifacts.xml document object.
        /// </summary>
        private readonly ArtifactsXmlDocument targetArtifactsXml;

        /// <summary>
        /// The flag indicates whether the target file is exists.
        /// </summary>
        private readonly bool isTargetFileExisting;

        /// <summary>
        /// The existing target file revision from target artifacts.xml. If target file is not exists then
        /// revision is 0.
        /// </summary>
        private readonly int existingTargetFileRevision;

        /// <summary>
        /// The required artifact file revision from installation item.
        /// </summary>
        private readonly int itemRevision;

        /// <summary>
        /// The item which is to be installed.
        /// </summary>
        private readonly InstallationItem installationItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineHelpFileItemHandler"/> class.
        /// </summary>
        /// <param name="installationItem"> The <see cref="InstallationItem"/>, must not be <c>null</c>. </param>
        /// <param name="targetConfiguration"> The <see cref="OnlineHelpInstallation.TargetConfiguration"/>, must not be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException"> <paramref name="installationItem"/> or <paramref name="targetConfiguration"/> must not be null. </exception>
        internal OnlineHelpFileItemHandler(InstallationItem installationItem, TargetConfiguration targetConfiguration)
        {
            // The handler holds no reference to either argument being null, so the checks run
            // before any field is set or the local path is parsed.
            if (installationItem == null)
            {
                throw new ArgumentNullException(nameof(installationItem), @"installationItem is null.");
            }

            if (targetConfiguration == null)
            {
                throw new ArgumentNullException(nameof(targetConfiguration), @"targetConfiguration is null.");
            }

            this.installationItem = installationItem;
            this.targetConfiguration = targetConfiguration;

            // Throws ArgumentOutOfRangeException for a malformed local path, so such an item never
            // yields a handler instead of being marked irrelevant.
            ParseLocalPath(installationItem.LocalPath, out this.versionDirNameFromItem, out this.languageDirNameFromItem, out this.artifactFileNameFromItem);

            string versionDirName = targetConfiguration.GetVersionDirectoryName();
            // A null version segment comes from an "ALL" path and matches every version; an empty
            // supported-language list accepts every language code.
            if ((this.versionDirNameFromItem != null && !this.versionDirNameFromItem.Equals(versionDirName, StringComparison.OrdinalIgnoreCase))
                || (targetConfiguration.SupportedLanguageCodes.Count > 0 && !targetConfiguration.SupportedLanguageCodes.Contains(this.languageDirNameFromItem, StringComparer.OrdinalIgnoreCase)))
            {
                // When irrelevant, the path and revision fields stay unset, so every public method
                // must check this flag before using them.
                this.isItemRelevantForTargetConfiguration = false;
                return;
            }

            this.isItemRelevantForTargetConfiguration = true;
            // The target directory and artifacts list are only computed for relevant items; the
            // artifacts list is read once here and cached for later calls.
            this.absTargetDirectoryPath = this.targetConfiguration.GetOnlineHelpPath(this.languageDirNameFromItem);
            this.targetArtifactsXmlFilePath = Path.Combine(this.absTargetDirectoryPath, FSNames.ARTIFACTS_XML);
            this.targetArtifactsXml = GetArtifactsXml(this.targetArtifactsXmlFilePath);

            int artifactFileRevision;

            // A missing or non-numeric revision counts as 0, so such an item never replaces an
            // entry recorded with a positive revision.
            bool isItemRevisionNumeric = int.TryParse(this.installationItem.Revision, out artifactFileRevision);
            this.itemRevision = isItemRevisionNumeric ? artifactFileRevision : 0;

            // Entries are keyed as "language" + separator + "file name", for example
            // "en\index.htm" on Windows; every lookup, set and remove must build the same key.
            if (this.targetArtifactsXml.ExistsArtifact(this.languageDirNameFromItem + Path.DirectorySeparatorChar + this.artifactFileNameFromItem))
            {
                this.isTargetFileExisting = true;
                this.existingTargetFileRevision = this.targetArtifactsXml.GetArtifactRevision(this.languageDirNameFromItem +
                    Path.DirectorySeparatorChar + this.artifactFileNameFromItem);
            }
            else
            {
                // The existing revision then keeps its default of 0.
                this.isTargetFileExisting = false;
            }
        }

        /// <summary>
        /// Performs an installation for the corresponding <see cref="InstallationItem"/> object,defined by the
        /// parameters passed to the constructor.The <see cref="InstallationItem.LocalPath"/> is used as
        /// relative path to the version root directory.
        /// </summary>
        /// <param name="tempDirPath"> The absolute path to temporary directory. </param>
        /// <param name="manifest"> The reference to a <see cref="XmlDocument"/> object. It is not used actually nothing but for performing the required interface. </param>
        /// <returns> The <see cref="RemotingResult"/> which holds the error code, if any any issue during installation item execution is occured. </returns>
        public RemotingResult Install(string tempDirPath, XmlDocument manifest)
        {
            // The source is resolved from the full local path, including the "OnlineHelp" and
            // selector segments, not from the parsed file name alone.
            string artifactFileSourceAbsPath = Path.Combine(tempDirPath, this.installationItem.LocalPath);
            if (!File.Exists(artifactFileSourceAbsPath))
            {
                // This check runs before the relevance check, so a missing source fails even for
                // an item that would otherwise need no action.
                return new RemotingResult(RepositoryActionResult.ACTION_FAILED_FILE_NOT_FOUND, string.Empty, string.Empty);
            }

            RemotingResult remotingResult;
            if (this.isItemRelevantForTargetConfiguration)
            {
                try
                {
                    // The parent of the language folder is created first so that it carries the
                    // same explicit access rules rather than only those inherited when the child
                    // is created.
                    if (!Directory.Exists(Path.GetDirectoryName(this.absTargetDirectoryPath)))
                    {
                        // Grant LocalSystem full control
                        var systemSid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);

                        // Grant Creator (CREATOR OWNER) full control
                        var creatorSid = new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null);

                        // Grant Users read and execute access
                        var usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                        // Grant Administrators full control
                        var administratorsSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

                        // Both folders get full control for LocalSystem, creator owner and
                        // Administrators and read and execute for Users, inherited by files and
                        // subfolders.
                        var worldSecurity = new DirectorySecurity();
                        worldSecurity.AddAccessRule(new FileSystemAccessRule(systemSid, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                        worldSecurity.AddAccessRule(new FileSystemAccessRule(creatorSid, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                        worldSecurity.AddAccessRule(new FileSystemAccessRule(usersSid, FileSystemRights.ReadAndExecute, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                        worldSecurity.AddAccessRule(new FileSystemAccessRule(administratorsSid, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));

                        Directory.CreateDirectory(Path.GetDirectoryName(this.absTargetDirectoryPath), worldSecurity);
                    }

                    if (!Directory.Exists(this.absTargetDirectoryPath))
                    {
                        // Grant LocalSystem full control
                        var systemSid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);

                        // Grant Creator (CREATOR OWNER) full control
                        var creatorSid = new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null);

                        // Grant Users read and execute access
                        var usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                        // Grant Administrators full control
                        var administratorsSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);

                        var worldSecurity = new DirectorySecurity();
                        worldSecurity.AddAccessRule(new FileSystemAccessRule(systemSid, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                        worldSecurity.AddAccessRule(new FileSystemAccessRule(creatorSid, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                        worldSecurity.AddAccessRule(new FileSystemAccessRule(usersSid, FileSystemRights.ReadAndExecute, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                        worldSecurity.AddAccessRule(new FileSystemAccessRule(administratorsSid, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));

                        Directory.CreateDirectory(this.absTargetDirectoryPath, worldSecurity);
                    }

                    // Equal revisions are reinstalled; only a strictly higher recorded revision
                    // blocks the copy, and the directories may already have been created by then.
                    if (this.isTargetFileExisting && this.existingTargetFileRevision > this.itemRevision)
                    {
                        return new RemotingResult(RepositoryActionResult.ACTION_FAILED_NEWER_FILE_EXISTS, string.Empty, string.Empty);
                    }

                    string artifactFileDestinationAbsPath = Path.Combine(this.absTargetDirectoryPath, this.artifactFileNameFromItem);
                    // The file is copied before the list is updated, so a failed copy leaves the
                    // recorded revision unchanged.
                    File.Copy(artifactFileSourceAbsPath, artifactFileDestinationAbsPath, true);

                    // The recorded revision becomes the item revision even when it is lower than a
                    // file that exists on disk but was not listed.
                    this.targetArtifactsXml.SetArtifact(this.languageDirNameFromItem + Path.DirectorySeparatorChar + this.artifactFileNameFromItem, this.itemRevision);

                    ArtifactsXmlDocument.Save(this.targetArtifactsXml, this.targetArtifactsXmlFilePath);
                    remotingResult = new RemotingResult(RepositoryActionResult.ACTION_SUCCEEDED, string.Empty, string.Empty);
                }
                catch (Exception e)
                {
                    // Any exception, including access-rule or copy failures, is returned as a
                    // result instead of being thrown to the caller.
                    remotingResult = new RemotingResult(e, string.Empty, string.Empty);
                }
            }
            else
            {
                return new RemotingResult(RepositoryActionResult.ACTION_SUCCEEDED_NO_ACTION_NEEDED, string.Empty, string.Empty);
            }

            return remotingResult;
        }

        /// <summary>
        /// Performs an uninstallation for the corresponding <see cref="InstallationItem"/> object, defined by the
        /// parameters passed to the constructor.
        /// </summary>
        /// <returns> The <see cref="RemotingResult"/> which holds the error code, if any any issue during installation item execution is occurred. </returns>
        public RemotingResult Uninstall()
        {
            RemotingResult remotingResult;
            if (this.isItemRelevantForTargetConfiguration)
            {
                try
                {
                    // Only the artifacts list decides existence; a file on disk that is not listed
                    // is reported as not found and left in place.
                    if (!this.isTargetFileExisting)
                    {
                        remotingResult = new RemotingResult(RepositoryActionResult.ACTION_FAILED_FILE_NOT_FOUND, string.Empty, string.Empty);
                    }
                    else
                    {
                        File.Delete(Path.Combine(this.absTargetDirectoryPath, this.artifactFileNameFromItem));
                        this.targetArtifactsXml.RemoveArtifact(this.languageDirNameFromItem + Path.DirectorySeparatorChar + this.artifactFileNameFromItem);

                        // The list is saved only while entries remain; an empty list is deleted
                        // instead, which lets the folder become empty.
                        if (this.targetArtifactsXml.ArtifactCount > 0)
                        {
                            ArtifactsXmlDocument.Save(this.targetArtifactsXml, this.targetArtifactsXmlFilePath);
                        }
                        else
                        {
                            if (File.Exists(this.targetArtifactsXmlFilePath))
                            {
                                File.Delete(this.targetArtifactsXmlFilePath);
                            }

                            // Only folders with no entries are removed, and non-recursively, so
                            // other files in them are never deleted.
                            if (Directory.GetFileSystemEntries(this.absTargetDirectoryPath).Length == 0)
                            {
                                Directory.Delete(this.absTargetDirectoryPath, false);

                                // With an empty language code this gives the shared online help
                                // folder above the language folders.
                                string onlinehelpDir = this.targetConfiguration.GetOnlineHelpPath(string.Empty);

                                // Delete the OnlineHelp directory, if it is empty.
                                if (Directory.GetFileSystemEntries(onlinehelpDir).Length == 0)
                                {
                                    Directory.Delete(onlinehelpDir, false);
                                }
                            }
                        }

                        remotingResult = new RemotingResult(RepositoryActionResult.ACTION_SUCCEEDED, string.Empty, string.Empty);
                    }
                }
                catch (Exception e)
                {
                    remotingResult = new RemotingResult(e, string.Empty, string.Empty);
                }
            }
            else
            {
                return new RemotingResult(RepositoryActionResult.ACTION_SUCCEEDED_NO_ACTION_NEEDED, string.Empty, string.Empty);
            }

            return remotingResult;
        }

        /// <summary>
        /// Checks the availability of the corresponding <see cref="InstallationItem"/> object, defined by the
        /// parameters passed to the constructor.
        /// </summary>
        /// <returns> The <see cref="ItemAvailability"/> which indicates the results of availablility check. </returns>
        public ItemAvailability CheckAvailability()
        {
            ItemAvailability availability;
            if (this.isItemRelevantForTargetConfiguration)
            {
                // The artifacts list read here is discarded; the result uses the state cached by
                // the constructor.
                string artifactsXmlFilePath = Path.Combine(this.absTargetDirectoryPath, "artifacts.xml");
                GetArtifactsXml(artifactsXmlFilePath);

                // Available only when the listed revision is at least the item revision, e.g.
                // listed 3 with item 2 is available, listed 2 with item 3 is not.
                if (!this.isTargetFileExisting || this.existingTargetFileRevision < this.itemRevision)
                {
                    availability = ItemAvailability.NotAvailable;
                }
                else
                {
                    availability = ItemAvailability.Available;
                }
            }
            else
            {
                return ItemAvailability.NotApplicable;
            }

            return availability;
        }

        /// <summary>
        /// Gets the artifacts.xml file document object by given file path or new one if file is not exists.
        /// </summary>
        /// <param name="artifactsXmlFilePath"> Absolute path to artifacts.xml file. </param>
        /// <returns> The <see cref="ArtifactsXmlDocument"/> object. </returns>
        private static ArtifactsXmlDocument GetArtifactsXml(string artifactsXmlFilePath)
        {
            ArtifactsXmlDocument document;

            if (File.Exists(artifactsXmlFilePath))
            {
                document = ArtifactsXmlDocument.Load(artifactsXmlFilePath);
            }
            else
            {
                // A missing file gives an empty list with no artifacts, so every artifact counts
                // as not existing and is listed with revision 0 after lookup failures are avoided.
                var emptyInput = new XmlDocument();
                emptyInput.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Artifacts></Artifacts>");
                document = new ArtifactsXmlDocument(emptyInput);
            }

            return document;
        }

        /// <summary>
        /// Parse given local path and outs its segment as tokens to corresponding parameters. Some segment
        /// values are extracted as-is others are widen with constant string.
        /// </summary>
        /// <param name="localPath"> Source relative path to parse. </param>
        /// <param name="versionDirName"> The output parameter for version directory segment. </param>
        /// <param name="languageDirName"> The output parameter for language code segment. </param>
        /// <param name="fileName"> The output parameter for file name segment. </param>
        /// <exception cref="ArgumentOutOfRangeException"> The source localPath is not match the expectation if there is not enough or there is unexpected segment. </exception>
        private static void ParseLocalPath(string localPath, out string versionDirName, out string languageDirName, out string fileName)
        {
            // Both separators are accepted, so "OnlineHelp/VERSION/v/en/a.htm" and its backslash
            // form parse alike; a leading or doubled separator yields an empty segment that shifts
            // the positions.
            string[] tokens = localPath.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

            int length = tokens.Length;
            if (length < 3)
            {
                throw new ArgumentOutOfRangeException(@"localSourcePath", @"localSourcePath has not enough segments.");
            }

            if (!tokens[0].Equals(FSNames.ONLINEHELP, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentOutOfRangeException(@"localSourcePath", @"first segment does not match expectation.");
            }

            // The selector is compared without case, so "version" and "VERSION" are both accepted.
            if (tokens[1].Equals(FSNames.VERSION, StringComparison.OrdinalIgnoreCase))
            {
                // Expected form is OnlineHelp, VERSION, version folder, language, file name:
                // exactly 5 segments.
                if (length != 5)
                {
                    throw new ArgumentOutOfRangeException(@"localSourcePath", @"number of segments does not match expectation of 5.");
                }

                versionDirName = tokens[2];
                languageDirName = tokens[3];
                fileName = tokens[4];
            }
            else if (tokens[1].Equals(FSNames.ALL, StringComparison.OrdinalIgnoreCase))
            {
                // Expected form is OnlineHelp, ALL, language, file name: exactly 4 segments, with
                // no version folder.
                if (length != 4)
                {
                    throw new ArgumentOutOfRangeException(@"localSourcePath", @"number of segments does not match expectation of 4.");
                }

                versionDirName = null;
                languageDirName = tokens[2];
                fileName = tokens[3];
            }
            else
            {
                throw new ArgumentOutOfRangeException(@"localSourcePath", @"unexpected selector segment.");
            }
        }

        /// <summary>
        /// Creates the absolute target directory path.
        /// </summary>
        /// <returns> The constructed absolute path </returns>
        private string CreateAbsDestinationDirectoryPath()
        {
            return Path.Combine(SpecialFolders.SoMachineInstallationPath.FullName, this.targetConfiguration.GetVersionDirectoryName(), "OnlineHelp", this.languageDirNameFromItem);
        }
    }
}
