/*
 * Event data describing progress through a sequence of installer actions: the component name, the
 * current action's index, the total number of actions, the action kind and its status. All of them
 * are fixed at construction and read-only afterwards.
 */
using JaldeMex.Installer.Utilities;
using System;

namespace JaldeMex.Installer.Engine.Facade
{
    public class ActionInformationEventArgs : EventArgs
    {
        public ActionInformationEventArgs(string componentName, int currentActionIndex, int actionsCount,
            InstallerAction currentAction, InstallerStatusDto currentStatus)
        {
            ComponentName = componentName;
            CurrentActionIndex = currentActionIndex;
            ActionsCount = actionsCount;
            CurrentAction = currentAction;
            CurrentStatus = currentStatus;
        }

        public InstallerAction CurrentAction { get; }

        public InstallerStatusDto CurrentStatus { get; }

        public int ActionsCount { get; }

        public int CurrentActionIndex { get; }

        public string ComponentName { get; }
    }
}
