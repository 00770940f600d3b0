/*
 * Three install states; an unset value reads as Installed, ordinal zero.
 */
namespace JaldeMex.Utilities
{
    public enum InstallationStatus
    {
        Installed,
        PartiallyInstalled,
        NotInstalled
    }
}
