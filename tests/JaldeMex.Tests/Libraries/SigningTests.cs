using System.Diagnostics;
using System.IO;
using System.Xml;
using JaldeMex.Installer.Cryptography;
using Xunit;

namespace JaldeMex.Tests.Libraries
{
    public class SigningTests
    {
        private static string SampleSuite()
        {
            string root = Path.GetDirectoryName(typeof(SigningTests).Assembly.Location);
            while (!File.Exists(Path.Combine(root, "JaldeMex.sln")))
            {
                root = Path.GetDirectoryName(root);
            }

            string server = Path.Combine(root, "stubs", "server");
            using (Process make = Process.Start(new ProcessStartInfo("sh", Path.Combine(server, "make.sh")) { UseShellExecute = false }))
            {
                make.WaitForExit();
                Assert.Equal(0, make.ExitCode);
            }

            return Path.Combine(server, "SampleSuite");
        }

        [Fact]
        public void SpecificationVerifiesWithItsVersionListKeyAndAnAlteredCopyIsRefused()
        {
            string folder = SampleSuite();
            var versionList = new XmlDocument();
            versionList.Load(Path.Combine(folder, "ProductVersionList.xml"));
            string publicKey = versionList.SelectSingleNode("//Version[@id='2.1.0']/PublicKey").InnerText;
            string specification = Path.Combine(folder, "SampleSuite-2.1.0-2.1.0.105.xml");

            Assert.True(Signing.ValidateXmlSignatureOfXmlFile(specification, publicKey));

            string altered = File.ReadAllText(specification).Replace("<MsiVersionString>1.1.0<", "<MsiVersionString>9.9.9<");
            Assert.False(Signing.ValidateXmlSignatureOfXmlString(altered, publicKey));
        }

        [Fact]
        public void ComponentChecksumMatchesTheSpecificationWithoutRegardToCase()
        {
            string folder = SampleSuite();
            var specification = new XmlDocument();
            specification.Load(Path.Combine(folder, "SampleSuite-2.1.0-2.1.0.105.xml"));
            string sha256 = specification.SelectSingleNode("//ValviliaPackage[ValviliaFile/@file='Components/SampleRuntime_1.1.0.0_105.valvilia']/Sha256").InnerText;
            string component = Path.Combine(folder, "Components", "SampleRuntime_1.1.0.0_105.valvilia");

            Assert.True(Signing.ValidateComponentChecksum(component, sha256.ToUpperInvariant()));
            Assert.False(Signing.ValidateComponentChecksum(Path.Combine(folder, "ProductVersionList.xml"), sha256));
        }
    }
}
