using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Evberen.XO.Valvilia
{
    /// <summary>
    ///     An opened valvilia file, which can be used to access the contained "artifacts", which are
    ///     the zip entries of the provided "valvilia file".
    /// </summary>
    public class OpenValviliaFile : IDisposable
    {
        /// <summary>
        ///     Creates a new instance.
        /// </summary>
        /// <param name="filePath">
        ///     path to a valvilia file
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     if <paramref name="filePath" /> is null
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     if <paramref name="filePath" /> does not exist or is not valid
        /// </exception>
        public OpenValviliaFile(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath - must not be null");
            }

            // The existence check comes first so that a missing file and a corrupt file raise
            // different messages.
            if (!File.Exists(filePath))
            {
                throw new ArgumentOutOfRangeException("filePath - file doesn't exist");
            }

            try
            {
                zipFile = new ZipFile(filePath);
            }
            catch (Exception e)
            {
                // Any failure while opening the zip is wrapped, so callers only have to handle
                // ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException("filePath - file is not a valid zip file", e);
            }

            InitArtifacts();
        }

        /// <summary>
        ///     Returns a list of all of the entries "inside the valvilia package". These entries are the "artifacts".
        /// </summary>
        public IList<ValviliaArtifact> Artifacts
        {
            get { return artifacts; }
        }

        /// <summary>
        ///     Indicates whether an artifact with a certain path is part of the zip file.
        /// </summary>
        /// <param name="artifactPath">
        ///     name of an artifact, e.g. 'META-INF/manifest.xml' but not 'META-INF\manifest.xml'
        /// </param>
        public bool ContainsArtifact(string artifactPath)
        {
            // Lookups ignore case because the keys are stored upper-cased. Separators are not
            // normalised, so paths must use '/'.
            return artifactsByPath.ContainsKey(artifactPath.ToUpperInvariant());
        }

        /// <summary>
        ///     Returns the requested artifact.
        /// </summary>
        /// <param name="artifactPath">
        ///     name of an artifact, e.g. 'META-INF/manifest.xml' but not 'META-INF\manifest.xml'
        /// </param>
        public ValviliaArtifact GetArtifact(string artifactPath)
        {
            // Throws KeyNotFoundException when the path is absent; check ContainsArtifact first.
            return artifactsByPath[artifactPath.ToUpperInvariant()];
        }

        public void Dispose()
        {
            if (zipFile != null)
            {
                zipFile.Close();
            }
        }

        private void InitArtifacts()
        {
            artifacts = new List<ValviliaArtifact>();
            artifactsByPath = new Dictionary<string, ValviliaArtifact>();

            foreach (ZipEntry entry in zipFile)
            {
                var artifact = new ValviliaArtifact(zipFile, entry);
                artifacts.Add(artifact);
                // Two zip entries whose paths differ only in case collide here, and Add throws, so
                // such an archive cannot be opened.
                artifactsByPath.Add(artifact.ArtifactPath.ToUpperInvariant(), artifact);
            }
        }

        private ZipFile zipFile;
        private List<ValviliaArtifact> artifacts;
        private Dictionary<string, ValviliaArtifact> artifactsByPath;
    } // end of class OpenValviliaFile
}
