/*
 * Event data carrying one read-only flag telling whether an action finished successfully.
 */
using System;

namespace JaldeMex.Installer.Engine.Facade
{
    public class ActionCompletedEventArgs : EventArgs
    {
        public ActionCompletedEventArgs(bool isActionSuccessfully)
        {
            IsActionSuccessfully = isActionSuccessfully;
        }

        public bool IsActionSuccessfully { get; }
    }
}
