/*
 * Settable data holder implementing IUninstallDetails with product name, id, version, build and a
 * source string.
 */
using JaldeMex.WebInstaller.Cli.Options;

namespace JaldeMex.WebInstaller.Cli
{
	class ProductDetails : IUninstallDetails
	{
		public string Source { get; set; }

		public string ProductName { get; set; }
		public string ProductId { get; set; }
		public string Version { get; set; }
		public string Build { get; set; }

	}
}
