/*
 * ElementWithFile subtype with an explicit empty constructor and no members of its own.
 */
using System.CodeDom.Compiler;

namespace JaldeMex.Installer.Manifest.AddOn
{
    public class AddOnSpecificationFile : ElementWithFile
    {    
        public AddOnSpecificationFile()
        {
        }
    }
}
