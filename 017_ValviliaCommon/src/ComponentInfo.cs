using Manifest.ValviliaPackage;
using JaldeMex.Utilities;

namespace Valvilia.Common
{
    /// <summary>
    /// Describes one component package: its parsed manifest, total unpacked size and flags used
    /// when choosing what to install.
    /// </summary>
    public class ComponentInfo : IComponentInfo
    {
        public ValviliaPackage Manifest { get; set; }
        public long UncompressedSize { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public bool IsAddOn { get; set; }
        public bool IsExternalComponent { get; set; }
        public bool IsDotNetSp1Required { get; set; }
        public bool IsContainerValvilia { get; set; }
        public string CorrespondingProductLabel { get; set; }
    }
}
