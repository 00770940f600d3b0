namespace JaldeMex.Installer.Engine.MsiSeviceHandler
{
    /// <summary>
    /// Msi progress service event type.
    /// </summary>
    public enum MsiProgressEventType
    {
        /// <summary>
        /// Msi progress message.
        /// </summary>
        InstallerMessage = 0,
        /// <summary>
        /// Msi progress warning.
        /// </summary>
        InstallerWarning = 1,
        /// <summary>
        /// Msi progress error.
        /// </summary>
        InstallerError = 2,
        // The desktop installer's names for the same kinds.
        Message = InstallerMessage,
        Warning = InstallerWarning,
        Error = InstallerError,
    }
}
