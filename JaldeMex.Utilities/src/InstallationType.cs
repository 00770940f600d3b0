/*
 * Four installation modes; an unset value reads as CompleteInstallation.
 */
namespace JaldeMex.Utilities
{
    public enum InstallationType
    {
        CompleteInstallation,
        CustomInstallation,
        CreateOfflineMedium,
        AddOnInstallOrUpdate
    }
}
