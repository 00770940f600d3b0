namespace JaldeMex.Installer.Manifest.ValviliaPackage
{
    /// <summary>
    /// Selection mode states whether a package is picked directly or pulled in through
    /// dependencies.
    /// </summary>
    public enum InstallMode
    {
        Unlimited,
        UniqueVersion,
        UniqueSystem
    }

    public enum SelectionMode
    {
        Selectable,
        Dependency,
        ReverseDependency
    }
}
