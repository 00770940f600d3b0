// Stand-in for the vendor's signing of repository documents: signs the sample repository's XML
// documents (product specifications, component manifests) with the sample key, as an enveloped
// XML-DSig signature that SignedXml.CheckSignature(RSA) verifies. Sample data only.
//   SampleSign.exe keygen <key.xml>            writes a new RSA key (private, RSA.ToXmlString(true))
//   SampleSign.exe public <key.xml>            prints the public half (RSA.ToXmlString(false))
//   SampleSign.exe sign <key.xml> <file>...    signs each file in place (an old signature is replaced)
//   SampleSign.exe verify <key.xml> <file>...  checks each file's signature, exit code 1 if one fails
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

static class SampleSign
{
	static int Main(string[] args)
	{
		var rsa = new RSACryptoServiceProvider(2048);
		if (args[0] == "keygen")
		{
			File.WriteAllText(args[1], rsa.ToXmlString(true));
			return 0;
		}
		rsa.FromXmlString(File.ReadAllText(args[1]));
		if (args[0] == "public")
		{
			Console.WriteLine(rsa.ToXmlString(false));
			return 0;
		}
		int failed = 0;
		for (int i = 2; i < args.Length; i++)
		{
			var document = new XmlDocument { PreserveWhitespace = true };
			document.Load(args[i]);
			var namespaces = new XmlNamespaceManager(document.NameTable);
			namespaces.AddNamespace("dsig", SignedXml.XmlDsigNamespaceUrl);
			var old = document.DocumentElement.SelectSingleNode("dsig:Signature", namespaces);
			if (args[0] == "sign")
			{
				if (old != null)
					document.DocumentElement.RemoveChild(old);
				var signedXml = new SignedXml(document) { SigningKey = rsa };
				signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
				var reference = new Reference("") { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
				reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
				signedXml.AddReference(reference);
				signedXml.ComputeSignature();
				document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
				using (var writer = new XmlTextWriter(args[i], new UTF8Encoding(false)))
					document.Save(writer);
			}
			else
			{
				var signedXml = new SignedXml(document);
				bool ok = old != null;
				if (ok)
				{
					signedXml.LoadXml((XmlElement)old);
					ok = signedXml.CheckSignature(rsa);
				}
				Console.WriteLine((ok ? "valid   " : "INVALID ") + args[i]);
				if (!ok)
					failed++;
			}
		}
		return failed == 0 ? 0 : 1;
	}
}
