using System;

namespace JaldeMex.Installer.UiData
{
    /// <summary>
    /// Event arguments raised when the installer language changes.
    /// </summary>
    public class LanguageEventArgs : EventArgs
    {
    }
}
