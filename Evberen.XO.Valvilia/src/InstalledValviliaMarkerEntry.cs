/*
 * Holds one installed-package record: a required package identification plus an optional
 * installing tool name and tool version. All three are fixed at construction and exposed
 * read-only.
 */
using System;

namespace Evberen.XO.Valvilia
{
    // represents an entry in the InstalledComponents.xml file
    public class InstalledValviliaMarkerEntry
    {
        private ValviliaIdentification identification;
        /// <summary>
        /// This is null when no installer is recorded, and then installedByVersion is null as well.
        /// </summary>
        private string installedByTool; // optional e.g. "SoMM"
        private Version installedByVersion; // optional

        // use either both components or none at all
        public InstalledValviliaMarkerEntry(ValviliaIdentification identification, string installedByTool, Version installedByVersion)
        {
            if (identification == null)
            {
                throw new ArgumentNullException("identification", "must not be null");
            }

            // The XOR is true when exactly one of the two is null, so a tool without a version, or
            // a version without a tool, is rejected; both null is accepted.
            if ((installedByTool == null) ^ (installedByVersion == null))
            {
                throw new ArgumentNullException("installedByTool, installedByVersion - " + "must either both be null or both be not null");
            }

            this.identification = identification;
            this.installedByTool = installedByTool;
            this.installedByVersion = installedByVersion;
        }

        public ValviliaIdentification Identification
        {
            get { return identification; }
        }

        public string InstalledByTool
        {
            get { return installedByTool; }
        }

        public Version InstalledByVersion
        {
            get { return installedByVersion; }
        }
    } // end of class InstalledValviliaMarkerEntry
}
