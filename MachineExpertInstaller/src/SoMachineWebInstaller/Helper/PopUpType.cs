namespace SoMachineWebInstaller.Helper
{
    /// <summary>
    /// popup type
    /// </summary>
    enum PopUpType
    {
        /// <summary>
        /// Each value names one kind of pop-up that can be shown.
        /// </summary>
        MessageBox,
        RequiredComponents

    }
}
