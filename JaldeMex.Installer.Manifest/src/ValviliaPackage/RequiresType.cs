/*
 * Members are lowercase; unknown is the zero value and the default for unset fields.
 */
namespace JaldeMex.Installer.Manifest.ValviliaPackage
{
    public enum RequiresType
    {
        unknown,
        any,
        all
    }
}
