/*
 * A list of ClassPathDto paths that picks the element to display.
 */
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.Facade
{
    public class ClassPathListDto : List<ClassPathDto>
    {
        public ClassPathElementDto GetDisplayClassPathElement()
        {
            // Takes the last element of the last path. An empty outer list gives null, but an
            // empty or null inner list in that last path throws.
            if (this.Count > 0)
            {
                List<ClassPathElementDto> classPathElementList = this[this.Count - 1].ClassPathElement;
                return classPathElementList[classPathElementList.Count - 1];
            }

            return null;
        }
    }
}
