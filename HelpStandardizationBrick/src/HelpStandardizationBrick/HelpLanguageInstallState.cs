using System.Collections.Generic;

namespace HelpStandardizationBrick
{
    /// <summary>
    /// Install state of one help language: true when all its books are on disk, null when some
    /// are, false when none are.
    /// </summary>
    public class HelpLanguageInstallState
    {
        public string Language { get; set; }

        public bool? InstallationStatus { get; set; }

        public List<string> InstalledHelpBooks { get; set; }
    }
}
