using System;
using System.IO;
using System.Xml;

namespace Evberen.XO.Valvilia
{
    /// <summary>
    ///     ValviliaFile makes it possible to read (meta-)information from a provided file.
    ///     Example:
    ///     ValviliaFile valviliaFile = new ValviliaFile(@"c:\OperationStudio.valvilia");
    ///     ValviliaMetaInformation metaInformation = valviliaFile.MetaInformation;
    ///     The info is read and parsed when creating a <see cref="ValviliaFile" />-instance; the file is closed again
    ///     afterwards. The <see cref="ValviliaMetaInformation" /> stays available without keeping the file open.
    /// </summary>
    public class ValviliaFile
    {
        /// <summary>
        ///     Creates a new instance, reads all ValviliaFile meta information.
        /// </summary>
        public ValviliaFile(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath - must not be null");
            }

            if (!File.Exists(filePath))
            {
                throw new ArgumentOutOfRangeException("filePath - file doesn't exist");
            }

            this.filePath = filePath;

            // The manifest is read and parsed right away, so a constructed ValviliaFile always has
            // valid MetaInformation; any problem is raised as an exception from the constructor.
            XmlDocument manifestXmlDocument = ReadManifestXmlDocumentFromValvilia();
            metaInformation = new ValviliaMetaInformation(manifestXmlDocument);
        }

        /// <summary>
        ///     Return the <see cref="ValviliaMetaInformation" /> that was read from file.
        /// </summary>
        public ValviliaMetaInformation MetaInformation
        {
            get { return metaInformation; }
        }

        /// <summary>
        ///     Returns the path to the valvilia file on the filesystem.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
        }

        /// <summary>
        ///     This method opens the <see cref="ValviliaFile" />. The returned object can be used to
        ///     unpack the whole <see cref="ValviliaFile" />.
        /// </summary>
        public OpenValviliaFile Open()
        {
            return new OpenValviliaFile(filePath);
        }

        public bool HasSamePackageIdentification(ValviliaFile other)
        {
            if (other == null)
            {
                return false;
            }
            // Uses the value equality of ValviliaIdentification, comparing name, vendor, version and
            // category. The file path plays no part.
            return metaInformation.Identification == other.metaInformation.Identification;
        }

        private XmlDocument ReadManifestXmlDocumentFromValvilia()
        {
            XmlDocument manifestXmlDocument;

            // The archive is closed again before the constructor returns; later access goes
            // through Open().
            using (OpenValviliaFile openValviliaFile = new OpenValviliaFile(filePath))
            {
                if (!openValviliaFile.ContainsArtifact(MANIFEST_FILE_NAME))
                {
                    throw new ArgumentOutOfRangeException("filePath - no manifest found in file");
                }

                ValviliaArtifact manifestArtifact = openValviliaFile.GetArtifact(MANIFEST_FILE_NAME);
                using (Stream contentStream = manifestArtifact.GetContentStream())
                {
                    manifestXmlDocument = new XmlDocument();
                    // External entities in the manifest are not resolved.
                    manifestXmlDocument.XmlResolver = null;
                    try
                    {
                        manifestXmlDocument.Load(contentStream);
                    }
                    catch (Exception e)
                    {
                        // A parse error is wrapped so that every manifest failure surfaces as
                        // ArgumentOutOfRangeException, the same as a missing manifest.
                        throw new ArgumentOutOfRangeException("filePath - manifest is not a valid xml", e);
                    }
                }
            }

            return manifestXmlDocument;
        }

        // constant definitions
        private const string MANIFEST_FILE_NAME = "META-INF/manifest.xml";

        private ValviliaMetaInformation metaInformation;
        private string filePath;
    } // end of class ValviliaFile
}
