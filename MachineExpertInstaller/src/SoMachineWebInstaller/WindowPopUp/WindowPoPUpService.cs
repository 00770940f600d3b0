namespace SoMachineWebInstaller.WindowPopUp
{
    /// <summary>
    /// WindowPoPUpService is the static class which provides the Static service.
    /// </summary>
    public static class WindowPoPUpService
    {
        /// <summary>
        /// Gets or sets an instance of <see cref="DialogService"/> class.
        /// Instance for providing Window Dialog Service.
        /// </summary>
        public static DialogService Service { get; set; }
    }
}
