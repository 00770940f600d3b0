/*
 * ElementWithFile subtype that adds no members; AddOn uses it for its AddOnVersionList element.
 */
namespace JaldeMex.Installer.Manifest.AddOn
{
    public class AddOnVersionListElement : ElementWithFile
    {    
    }
}
