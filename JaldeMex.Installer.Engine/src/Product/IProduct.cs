namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// This is the Interface for the Product
    /// </summary>
    public interface IProduct
    {
        /// <summary>
        /// This property holds the Id of the product.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// This property holds the Name of the product.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// This property holds the Description of the product.
        /// </summary>
        string Description { get; set; }
    }
}
