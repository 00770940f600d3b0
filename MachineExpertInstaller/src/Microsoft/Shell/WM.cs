namespace Microsoft.Shell
{
    /// <summary>
    /// Windows message identifiers, as passed to a NativeMethods.MessageHandler.
    /// </summary>
    public enum WM
    {
    }
}
