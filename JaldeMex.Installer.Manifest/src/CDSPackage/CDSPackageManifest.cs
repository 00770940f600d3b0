namespace JaldeMex.Installer.Manifest.CDSPackage
{
    /// <summary>
    /// An imported CDS package: its manifest, the label it is kept under in the package repository,
    /// its uncompressed size and whether its plug-in needs a licence (null when unknown).
    /// </summary>
    public class CDSPackageManifest
    {
        public CDSPackageManifest()
        {
        }

        public CDSPackageManifest(Package manifest, long uncompressedSize, string packageLabel, bool? licenseRequired)
        {
            Manifest = manifest;
            UncompressedSize = uncompressedSize;
            PackageLabel = packageLabel;
            LicenseRequired = licenseRequired;
        }

        public Package Manifest { get; set; }

        public long UncompressedSize { get; set; }

        public string PackageLabel { get; set; }

        public bool? LicenseRequired { get; set; }
    }
}
