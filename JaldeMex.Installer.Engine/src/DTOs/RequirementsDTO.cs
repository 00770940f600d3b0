/*
 * A list of RequirementDTO items that exposes flattened views of their entries. Each property
 * builds a new list on every read by walking the items in order and appending their entry
 * collections, so each read returns a separate list. RequiresProduct and RequiresValvilia take
 * every item, while RequiresValviliaAll and RequiresValviliaAny keep only items whose RequiresType
 * is all or any. Each item's collections must be non-null, since Any() is called on them.
 */
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Installer.Engine.DTOs
{
    public class RequirementsDTO : List<RequirementDTO>
    {
        public IReadOnlyCollection<RequiresEntryDTO> RequiresProduct
        {
            get
            {
                List<RequiresEntryDTO> requiresProductList = new List<RequiresEntryDTO>();
                foreach (RequirementDTO requirement in this)
                {
                    // Any() throws on a null collection, so a requirement with no product entries
                    // must carry an empty collection, not null.
                    if (requirement.RequiresProduct.Any())
                    {
                        requiresProductList.AddRange(requirement.RequiresProduct);
                    }
                }

                // On an empty list the result is an empty list, never null.
                return requiresProductList;
            }
        }

        public IReadOnlyCollection<RequiresEntryDTO> RequiresValvilia
        {
            get
            {
                List<RequiresEntryDTO> requiresValviliaList = new List<RequiresEntryDTO>();
                foreach (RequirementDTO requirement in this)
                {
                    if (requirement.RequiresValvilia.Any())
                    {
                        requiresValviliaList.AddRange(requirement.RequiresValvilia);
                    }
                }

                return requiresValviliaList;
            }
        }

        /// <summary>
        /// Example: items [all: A, B] and [any: C] give A, B here and C from RequiresValviliaAny,
        /// while RequiresValvilia gives A, B, C.
        /// </summary>
        public IReadOnlyCollection<RequiresEntryDTO> RequiresValviliaAll
        {
            get
            {
                List<RequiresEntryDTO> requiresValviliaList = new List<RequiresEntryDTO>();
                foreach (RequirementDTO requirement in this)
                {
                    // Only requirements of type all contribute; entries of type any are collected
                    // separately by RequiresValviliaAny.
                    if (requirement.RequiresValvilia.Any() && requirement.RequiresType == RequiresTypeDTO.all)
                    {
                        requiresValviliaList.AddRange(requirement.RequiresValvilia);
                    }
                }

                return requiresValviliaList;
            }
        }

        public IReadOnlyCollection<RequiresEntryDTO> RequiresValviliaAny
        {
            get
            {
                List<RequiresEntryDTO> requiresValviliaList = new List<RequiresEntryDTO>();
                foreach (RequirementDTO requirement in this)
                {
                    if (requirement.RequiresValvilia.Any() && requirement.RequiresType == RequiresTypeDTO.any)
                    {
                        requiresValviliaList.AddRange(requirement.RequiresValvilia);
                    }
                }

                return requiresValviliaList;
            }
        }
    }
}
