namespace JaldeMex.Installer.Data.ConfigurationItems
{
    /// <summary>
    /// Base class of the configuration items (such as a controller section).
    /// </summary>
    public abstract class BaseItem
    {
    }
}
