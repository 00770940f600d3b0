using System;

namespace JaldeMex.Installer.Environment
{
    /// <summary>
    /// Upgrade codes of the installer's own packages: the installer itself and its repository service.
    /// </summary>
    public static class SpecialGuids
    {
        public static readonly Guid MeiUpgradeCodeGuid = new Guid("6A1E2B3C-4D5E-4F60-8172-93A4B5C6D7E8");

        public static readonly Guid RepoServiceUpgradeCodeGuid = new Guid("7B2F3C4D-5E6F-4071-8283-A4B5C6D7E8F9");
    }
}
