using System;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Installer action event arguments.
    /// </summary>
    public partial class InstallerActionEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor that takes the initialization parameters.
        /// </summary>
        /// <param name="name">Component that is being installed.</param>
        /// <param name="actionCounter">Current action count.</param>
        /// <param name="totalActionCounter">Total count of current action.</param>
        /// <param name="action">Installer action.</param>
        /// <param name="status">Component status.</param>
        public InstallerActionEventArgs(string name, int actionCounter, int totalActionCounter, InstallerAction action, InstallerStatus status)
        {
            // Counter and total give the progress as a fraction, for example 3 of 10 items; the
            // uninstall loop counts items in reverse order.
            Name = name;
            ActionCounter = actionCounter;
            TotalActionCounter = totalActionCounter;
            Action = action;
            Status = status;
            ComponentName = name;
            CurrentActionIndex = actionCounter;
            ActionsCount = totalActionCounter;
            CurrentAction = action;
            CurrentStatus = status;
        }

        /// <summary>
        /// Gets component that is being processed.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets current action count.
        /// </summary>
        public int ActionCounter { get; }

        /// <summary>
        /// Gets total count of current action.
        /// </summary>
        public int TotalActionCounter { get; }

        /// <summary>
        /// Gets installer action.
        /// </summary>
        public InstallerAction Action { get; }

        /// <summary>
        /// Gets component status.
        /// </summary>
        public InstallerStatus Status { get; }
    }
}
