/*
 * Holds one ordered list of ClassPathElementDto entries forming a path.
 */
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.Facade
{
    public class ClassPathDto
    {
        public List<ClassPathElementDto> ClassPathElement { get; set; }
    }
}
