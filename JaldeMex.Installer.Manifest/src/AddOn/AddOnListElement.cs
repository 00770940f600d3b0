/*
 * Marker subclass of ElementWithFile that adds no members; only its type name differs.
 */
namespace JaldeMex.Installer.Manifest.AddOn
{
    public class AddOnListElement : ElementWithFile
    {    
    }
}
