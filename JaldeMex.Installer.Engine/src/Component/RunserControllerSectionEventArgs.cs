using JaldeMex.Installer.Data.ConfigurationItems;
using System;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Installer Remove controller section event arguments.
    /// </summary>
    public class RunserControllerSectionEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor that takes the initialisation parameters.
        /// </summary>
        /// <param name="controllerSectionItem">The controller section that was removed.</param>
        public RunserControllerSectionEventArgs(BaseItem controllerSectionItem)
        {
            // Holds the removed controller section item for listeners.
            this.ControllerSectionItem = controllerSectionItem;
        }

        /// <summary>
        /// Gets the controller section that was removed.
        /// </summary>
        public BaseItem ControllerSectionItem { get; }
    }
}
