/*
 * Four source kinds; an unset value is BrowseFromLocalOrNetworkFolder, not None.
 */
namespace JaldeMex.Utilities
{
    public enum SourceMode
    {
        BrowseFromLocalOrNetworkFolder,
        Online,
        Drive,
        None
    }
}
