using JaldeMex.Installer.Engine.Component;

namespace JaldeMex.Installer.Engine.Facade
{
    /// <summary>
    /// Component status.
    /// </summary>
    public enum InstallerStatusDto
    {
        /// <summary>
        /// Component is paused.
        /// </summary>
        Paused,
        /// <summary>
        /// Component is cancelled.
        /// </summary>
        Canceled,
        /// <summary>
        /// Component is running.
        /// </summary>
        Running,
        /// <summary>
        /// Component is completed.
        /// </summary>
        Completed,
        // The programs' name for the running state.
        Executing = Running,
        Started = Running,
        Pause = Paused,
    }
}
