namespace JaldeMex.Installer.Engine.Facade
{
    /// <summary>
    /// Types of sorting for products.
    /// </summary>
    public enum SortTypeDto
    {
        /// <summary>
        /// Name.
        /// </summary>
        Name,
        /// <summary>
        /// Label.
        /// </summary>
        Label
    }
}
