/*
 * Contract for a component's uncompressed size, name, label and four flags, each readable and
 * settable by implementers.
 */
namespace JaldeMex.Utilities
{
    public interface IComponentInfo
    {
        long UncompressedSize { get; set; }

        string Name { get; set; }

        string Label { get; set; }

        bool IsAddOn { get; set; }

        bool IsExternalComponent { get; set; }

        bool IsDotNetSp1Required { get; set; }

        bool IsContainerValvilia { get; set; }
    }
}
