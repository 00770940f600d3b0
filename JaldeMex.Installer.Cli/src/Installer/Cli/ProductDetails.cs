using JaldeMex.Installer.Cli.Options;

namespace JaldeMex.Installer.Cli
{
  /// <summary>
  /// Class to hold the product details.
  /// </summary>
  internal class ProductDetails : IUninstallDetails
  {
    /// <summary>
    /// Gets or sets product source.
    /// </summary>
    public string Source { get; set; }

    /// <summary>
    /// Gets or sets product name.
    /// </summary>
    public string ProductName { get; set; }

    /// <summary>
    /// Gets or sets product id.
    /// </summary>
    public string ProductId { get; set; }

    /// <summary>
    /// Gets or sets product version.
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Gets or sets product build.
    /// </summary>
    public string Build { get; set; }
  }
}
