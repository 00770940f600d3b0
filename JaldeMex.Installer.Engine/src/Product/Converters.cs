using System.IO;

namespace JaldeMex.Installer.Engine.Product
{
    /// <summary>
    /// Converts between a product specification file name and the product label: the label is the file name
    /// without its extension, "productId-version-build" (e.g. "SampleSuite-2.1.0-2.1.0.105.xml" is labelled "SampleSuite-2.1.0-2.1.0.105").
    /// </summary>
    public static class Converters
    {
        /// <summary>
        /// Creates the product label from the product specification file name.
        /// </summary>
        /// <param name="productSpecification">The product specification file, as the product version list names it.</param>
        /// <returns>The product label.</returns>
        public static string CreateProductLabel(string productSpecification)
        {
            return Path.GetFileNameWithoutExtension(productSpecification);
        }

        /// <summary>
        /// Gets the product id, the first part of the product label.
        /// </summary>
        /// <param name="productLabel">The product label.</param>
        /// <returns>The product id.</returns>
        public static string GetProductId(string productLabel)
        {
            return productLabel.Split('-')[0];
        }
    }
}
