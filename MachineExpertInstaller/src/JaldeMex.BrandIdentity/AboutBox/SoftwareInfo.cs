using System;

namespace JaldeMex.BrandIdentity.AboutBox
{
    /// <summary>
    /// What an about box tells of the software: name, version, images, description and copyright.
    /// </summary>
    public class SoftwareInfo
    {
        public SoftwareInfo(string name, string version, Uri logoUri, CopyrightInfo copyright)
        {
            Name = name;
            Version = version;
            LogoUri = logoUri;
            Copyright = copyright;
        }

        public string Name { get; }

        public string Version { get; }

        public CopyrightInfo Copyright { get; }

        public Uri LogoUri { get; set; }

        public Uri ProductImageUri { get; set; }

        public string Description { get; set; }
    }
}
