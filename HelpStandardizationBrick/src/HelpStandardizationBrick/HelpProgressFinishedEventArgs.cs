using System;

namespace HelpStandardizationBrick
{
    /// <summary>
    /// End of an installation or deletion run.
    /// </summary>
    public class HelpProgressFinishedEventArgs : EventArgs
    {
        public bool HelpProgressingFinishedSuccessfully { get; set; }

        public Exception ExceptionCaughtDuringHelpProgressing { get; set; }
    }
}
