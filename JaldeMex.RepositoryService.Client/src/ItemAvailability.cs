namespace JaldeMex.RepositoryService.Client
{
    /// <summary>
    ///     Represents the possible availability states of a package item.
    /// </summary>
    public enum ItemAvailability
    {
        /// <summary>
        ///     Indicates that an installation item is available.
        /// </summary>
        Available,

        /// <summary>
        ///     Indicates that an installation item is not available.
        /// </summary>
        NotAvailable,

        /// <summary>
        ///     Indicates that an installation item is not applicable for the target configuration.
        /// </summary>
        NotApplicable
    }
}
