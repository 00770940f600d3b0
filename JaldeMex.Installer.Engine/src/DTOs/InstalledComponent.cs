using System.Collections.Generic;

namespace JaldeMex.Installer.Data
{
    /// <summary>
    /// Database record of one installed item of a basic component: the components that brought it
    /// (sources) and the products it was installed for (targets). The item is removed only when
    /// its last source and target are gone.
    /// </summary>
    public class InstalledComponent
    {
        public string UniqueId { get; set; }

        public string SourceItem { get; set; }

        public List<string> SourceComponents { get; set; } = new List<string>();

        public List<string> TargetProducts { get; set; } = new List<string>();
    }
}
