namespace JaldeMex.BrandIdentity.AboutBox
{
    /// <summary>
    /// The licence part of an about box; an about box without one (null) shows no licence section.
    /// </summary>
    public class LicenseInfo
    {
    }
}
