/*
 * Carries to event subscribers the current installer action and status, the component name, and
 * the step's position as an index within ActionsCount.
 */
using System;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    ///     ActionEvent Arguments for passing install/download states.
    /// </summary>
    public partial class InstallerActionEventArgs : EventArgs
    {
        public InstallerAction CurrentAction { get; }

        public InstallerStatus CurrentStatus { get; }

        public int ActionsCount { get; }

        public int CurrentActionIndex { get; }

        public string ComponentName { get; }
    }
}
