/*
 * Checks XML digital signatures and SHA-256 file checksums. VerifyXmlDocument is the core check
 * and reports failure by throwing SignatureException. The two ValidateXmlSignatureOf methods load
 * the XML, import a public key given as XML, and turn that exception into false. When no key is
 * passed, verification falls back to a built-in RSA key, decoded once from Base32 and kept in a
 * static field for later calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace JaldeMex.Installer.Cryptography
{
    [Serializable]
    public class SignatureException : Exception
    {
        public SignatureException()
        {
        }

        public SignatureException(string message)
            : base(message)
        {
        }

        public SignatureException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected SignatureException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {

        }

    }
    public static class Signing
    {
        /// <summary>
        /// Base32-encoded CSP key blob that serves as the default verification key; it is decoded
        /// only when first needed.
        /// </summary>
        private static string m_rsa;

        /// <summary>
        /// Default key built from m_rsa on first use and reused afterwards.
        /// </summary>
        private static RSACryptoServiceProvider m_rsacsp;

        static Signing()
        {
            m_rsa = "<RSA_KEY_BLOB>";
        }

        /// <summary>
        /// Requires three things: a dsig:Signature element as a direct child of the root, a
        /// reference with an empty URI (meaning the signature covers the whole document), and a
        /// signature that checks out against key. If key is null, the built-in key is used instead.
        /// Each failed requirement throws SignatureException with its own message.
        /// </summary>
        public static void VerifyXmlDocument(XmlDocument xmlDocument, RSA key = null)
        {
            if (xmlDocument == null)
                throw new ArgumentNullException("xmlDocument");

            SignedXml signedXml = new SignedXml(xmlDocument);

            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
            xmlNamespaceManager.AddNamespace("dsig", "http://www.w3.org/2000/09/xmldsig#");

            XmlNode signatureNode = xmlDocument.DocumentElement.SelectSingleNode("dsig:Signature", xmlNamespaceManager);
            if (signatureNode != null)
            {
                // Builds the default key only when it will actually be used and has not been built
                // yet.
                if (key == null && m_rsacsp == null)
                {
                    m_rsacsp = new RSACryptoServiceProvider();
                    m_rsacsp.ImportCspBlob(Base32.FromBase32String(m_rsa));
                }
                signedXml.LoadXml((XmlElement)signatureNode);
                bool coversDocument = false;
                // One reference with an empty Uri is enough; other references may also be present.
                foreach (Reference reference in signedXml.SignedInfo.References)
                {
                    if (reference.Uri == "")
                        coversDocument = true;
                }
                if (!coversDocument)
                {
                    throw new SignatureException("Signature does not reference the whole document.");
                }
                if (signedXml.CheckSignature(key ?? m_rsacsp) == false)
                {
                    throw new SignatureException("Signature check failed.");
                }
            }
            else
            {
                throw new SignatureException("Signature element is missing in document.");
            }
        }

        public static bool ValidateXmlSignatureOfXmlString(string xml, string publicKey)
        {
            // Whitespace is kept because the signature digest covers the exact text, so dropping
            // it would make valid signatures fail.
            XmlDocument xmlDocument = new XmlDocument { PreserveWhitespace = true };
            xmlDocument.LoadXml(xml);
            return ValidateXmlSignature(xmlDocument, publicKey);
        }

        public static bool ValidateXmlSignatureOfXmlFile(string filePath, string publicKey)
        {
            XmlDocument xmlDocument = new XmlDocument { PreserveWhitespace = true };
            xmlDocument.Load(filePath);
            return ValidateXmlSignature(xmlDocument, publicKey);
        }

        /// <summary>
        /// Imports publicKey from its XML form and returns false only for SignatureException. XML,
        /// key-format and cryptographic errors still propagate. The provider is disposed
        /// afterwards, since VerifyXmlDocument does not keep the key passed to it.
        /// </summary>
        private static bool ValidateXmlSignature(XmlDocument xmlDocument, string publicKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                try
                {
                    VerifyXmlDocument(xmlDocument, rsa);
                    return true;
                }
                catch (SignatureException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the file's SHA-256 as 64 lower-case hex characters, with the dashes from
        /// BitConverter removed.
        /// </summary>
        public static string GetComponentChecksum(string path)
        {
            using (SHA256 sha256 = SHA256.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// The comparison ignores case, so an upper-case expected checksum still matches.
        /// </summary>
        public static bool ValidateComponentChecksum(string path, string checksum)
        {
            return string.Equals(GetComponentChecksum(path), checksum, StringComparison.OrdinalIgnoreCase);
        }
    }

}
