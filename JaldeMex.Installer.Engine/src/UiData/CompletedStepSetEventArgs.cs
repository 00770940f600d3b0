using System;

namespace JaldeMex.Installer.UiData
{
    /// <summary>
    /// Event arguments raised when the completed installer step is set.
    /// </summary>
    public class CompletedStepSetEventArgs : EventArgs
    {
    }
}
