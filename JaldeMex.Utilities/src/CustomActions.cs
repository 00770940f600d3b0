/*
 * Three fixed strings naming custom actions; AddOnOrPatch holds just "AddOn".
 */
namespace JaldeMex.Utilities
{
    public class CustomActions
    {
        public const string CustomizeProduct = "Customize Product";
        public const string UninstallProduct = "Uninstall Product";
        public const string AddOnOrPatch = "AddOn";
    }
}
