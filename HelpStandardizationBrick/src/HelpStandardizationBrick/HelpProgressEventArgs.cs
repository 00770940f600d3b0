using System;

namespace HelpStandardizationBrick
{
    /// <summary>
    /// Progress of an installation or deletion run: which language and book is processed, and how
    /// far the run is.
    /// </summary>
    public class HelpProgressEventArgs : EventArgs
    {
        public string ProgressType { get; set; }

        public double ProgressInPercent { get; set; }

        public string CurrentHelpLanguage { get; set; }

        public int TotalHelpBookCount { get; set; }

        public int CurrentHelpBookNumber { get; set; }

        public HelpBookStatus ProgressedHelpBookStatus { get; set; } = new HelpBookStatus();
    }
}
