using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Evberen.XO.Valvilia;
using ICSharpCode.SharpZipLib.Zip;
using JaldeMex.Installer.Cryptography;
using JaldeMex.Installer.Manifest;
using JaldeMex.Installer.Manifest.ProductList;
using Xunit;

namespace JaldeMex.Tests.Libraries
{
    public class LibraryTests
    {
        [Fact]
        public void ProductListIsReadByTheManifestSerializer()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<ProductList><Product id=\"P1\"><Name lang=\"en\">One</Name>" +
                "<ProductVersionList file=\"P1/ProductVersionList.xml\" /></Product><Product id=\"P2\" /></ProductList>");

            ProductManifest manifest = GenericSerializer<ProductManifest>.ReadManifestFromFile(path, typeof(ProductManifest));

            Assert.Equal(new[] { "P1", "P2" }, manifest.ProductList.ConvertAll(p => p.Id));
            Assert.Equal("P1/ProductVersionList.xml", manifest.ProductList[0].ProductVersionList.File);
            Assert.Equal("One", manifest.ProductList[0].Name[0].Text);
        }

        [Fact]
        public void SignedDocumentVerifiesWithItsKeyAndFailsWhenAltered()
        {
            var key = new RSACryptoServiceProvider(2048);
            var document = new XmlDocument();
            document.LoadXml("<Spec><Version>1.0</Version></Spec>");
            var signedXml = new SignedXml(document) { SigningKey = key };
            var reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));

            Signing.VerifyXmlDocument(document, key);

            document.DocumentElement["Version"].InnerText = "2.0";
            Assert.Throws<SignatureException>(() => Signing.VerifyXmlDocument(document, key));
        }

        [Fact]
        public void ValviliaFileManifestIsRead()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".valvilia");
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                zip.PutNextEntry(new ZipEntry("META-INF/manifest.xml"));
                byte[] manifest = Encoding.UTF8.GetBytes("<ValviliaPackage><Name>Lib</Name><Version>v1.2.0</Version>" +
                    "<Vendor>JaldeMex</Vendor><Category>Library</Category><Description>d</Description>" +
                    "<IsProgrammingSystemRelevant>true</IsProgrammingSystemRelevant></ValviliaPackage>");
                zip.Write(manifest, 0, manifest.Length);
            }

            var file = new ValviliaFile(path);
            using (OpenValviliaFile open = file.Open())
            {
                Assert.True(open.ContainsArtifact("meta-inf/manifest.xml"));
            }

            Assert.Equal("Lib", file.MetaInformation.Name);
            Assert.Equal(new System.Version(1, 2, 0), file.MetaInformation.Version);
        }

        [Fact]
        public void OfferCodesAreRefused()
        {
            // The keys are redacted: every code is refused, by a false answer or by the cipher failing.
            bool accepted;
            try
            {
                accepted = UserFunctions.ValidateCode("ABCDEFGHIJKLMNOP");
            }
            catch (CryptographicException)
            {
                accepted = false;
            }

            Assert.False(accepted);
        }
    }
}
