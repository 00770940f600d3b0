/*
 * Declares two enums, InstallMode and SelectionMode; each defaults to its first member, Unlimited
 * or Selectable, when unset.
 */
namespace JaldeMex.Installer.Manifest.ValviliaPackage
{
    public enum InstallMode
    {
        Unlimited,
        UniqueVersion,
        UniqueSystem,
        Default,
        AllowDowngrade,
        IgnoreVersion,
        Shared,
        DefaultInstall,
        Uninstall
    }

    public enum SelectionMode
    {
        Selectable,
        Dependency,
        ReverseDependency
    }
}
