/*
 * Holds the source, product id, version and build shared by install and update verbs.
 */
namespace JaldeMex.WebInstaller.Cli.Options
{
    public interface IProductDetails
    {
        string Source { get; set; }

        string ProductId { get; set; }

        string Version { get; set; }

        string Build { get; set; }
    }
}
