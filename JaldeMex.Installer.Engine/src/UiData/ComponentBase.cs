namespace JaldeMex.Installer.UiData
{
    /// <summary>
    /// Base class of the component services that the user interface talks to; the events
    /// themselves live in ComponentService.
    /// </summary>
    public abstract class ComponentBase
    {
    }
}
