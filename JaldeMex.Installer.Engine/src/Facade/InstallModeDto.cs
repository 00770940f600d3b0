namespace JaldeMex.Installer.Engine.Facade
{
    /// <summary>
    /// Installation mode.
    /// </summary>
    public enum InstallModeDto
    {
        /// <summary>
        /// Unlimited installations.
        /// </summary>
        Unlimited = 0,
        /// <summary>
        /// One time per product version.
        /// </summary>
        UniqueVersion = 1,
        /// <summary>
        /// One time per product.
        /// </summary>
        UniqueSystem = 2
    }
}
