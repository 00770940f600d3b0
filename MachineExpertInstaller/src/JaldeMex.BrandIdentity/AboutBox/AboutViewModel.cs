namespace JaldeMex.BrandIdentity.AboutBox
{
    /// <summary>
    /// The data an AboutDialog shows.
    /// </summary>
    public class AboutViewModel
    {
        public AboutViewModel(SoftwareInfo softwareInfo)
        {
            SoftwareInfo = softwareInfo;
        }

        public SoftwareInfo SoftwareInfo { get; set; }

        public LicenseInfo LicenseInfo { get; set; }
    }
}
