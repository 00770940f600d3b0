/*
 * Holds one requirement: a RequiresTypeDTO plus two entry collections, which RequirementsDTO
 * flattens and filters by that type.
 */
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.DTOs
{
    public class RequirementDTO
    {
        public RequiresTypeDTO RequiresType { get; set; }

        public IReadOnlyCollection<RequiresEntryDTO> RequiresProduct { get; set; }

        public IReadOnlyCollection<RequiresEntryDTO> RequiresValvilia { get; set; }
    }
}
