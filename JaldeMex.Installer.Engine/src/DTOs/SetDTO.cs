/*
 * Describes one set: per-language name, description and short description, a visibility string,
 * the names of its components and the ComponentInfo list it requires, its InstallationStatus, and
 * flags for license, install and uninstall.
 */
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Utilities;
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.DTOs
{
    public class SetDTO
    {
        public IReadOnlyCollection<ElementWithLangDTO> Name { get; set; }

        public IReadOnlyCollection<ElementWithLangDTO> Description { get; set; }

        public string Visibility { get; set; }

        public IReadOnlyCollection<ElementWithLangDTO> ShortDescription { get; set; }

        public IReadOnlyCollection<ComponentNameDTO> ComponentNameList { get; set; }

        public List<ComponentInfo> RequiredComponentList { get; set; }

        public InstallationStatus InstallationStatus { get; set; }

        public bool IsComponentsRequiredSP1 { get; set; }

        public bool IsLicenseSet { get; set; }

        public bool IsInstall { get; set; }

        public bool Uninstall { get; set; }
    }
}
