using System;

namespace JaldeMex.Installer.UiData
{
    /// <summary>
    /// Event arguments raised when the current installer step is set.
    /// </summary>
    public class CurrentStepSetEventArgs : EventArgs
    {
    }
}
