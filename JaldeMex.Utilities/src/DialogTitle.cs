/*
 * Seven dialog title kinds, numbered zero through six by default.
 */
namespace JaldeMex.Utilities
{
    public enum DialogTitle
    {
        Warning,
        Info,
        Error,
        LocInfo,
        Installation,
        Uninstallation,
        Extraction
    }
}
