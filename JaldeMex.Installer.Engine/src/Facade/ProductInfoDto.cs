/*
 * Plain, fully settable implementation of IProduct that carries product identity and display text
 * through the facade.
 */
using JaldeMex.Installer.Engine.Product;

namespace JaldeMex.Installer.Engine.Facade
{
    public class ProductInfoDto : IProduct
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }
}
