using System;
using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    ///     ActionEvent Arguments for passing install/download states.
    /// </summary>
    public class InstallerActionEventArgs : EventArgs
    {
        public InstallerActionEventArgs(string componentName, int currentActionIndex, int actionsCount,
            InstallerAction currentAction, InstallerStatus currentStatus)
        {
            ComponentName = componentName;
            CurrentActionIndex = currentActionIndex;
            ActionsCount = actionsCount;
            CurrentAction = currentAction;
            CurrentStatus = currentStatus;
        }

        public InstallerAction CurrentAction { get; }

        public InstallerStatus CurrentStatus { get; }

        public int ActionsCount { get; }

        public int CurrentActionIndex { get; }

        public string ComponentName { get; }
    }
}
