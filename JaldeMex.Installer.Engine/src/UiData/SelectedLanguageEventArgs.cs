using System;

namespace JaldeMex.Installer.UiData
{
    /// <summary>
    /// Event arguments raised when the selected language changes.
    /// </summary>
    public class SelectedLanguageEventArgs : EventArgs
    {
    }
}
