using System;

namespace HelpStandardizationBrick
{
    /// <summary>
    /// State of the help book that is being downloaded, extracted or deleted.
    /// </summary>
    public class HelpBookStatus
    {
        public string NameOfHelpBook { get; set; }

        public int DownloadProgressOfHelpBook { get; set; }

        public bool SuccessfullyDownloaded { get; set; }

        public bool SuccessfullyProgressed { get; set; }

        public Exception ExceptionCaughtDuringProgressing { get; set; }

        public string DestinationPath { get; set; }

        public Uri DownloadUri { get; set; }
    }
}
