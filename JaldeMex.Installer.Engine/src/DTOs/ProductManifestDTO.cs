/*
 * Groups a list of ComponentInfo entries with a list of SetDTO sets.
 */
using JaldeMex.Installer.Data.Structures;
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.DTOs
{
    public class ProductManifestDTO
    {
        public List<ComponentInfo> ComponentList { get; set; }

        public List<SetDTO> Sets { get; set; }
    }
}
