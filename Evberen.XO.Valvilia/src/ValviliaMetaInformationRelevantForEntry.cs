/*
 * Describes one tool name with optional lower and upper version bounds, and decides whether a
 * given tool name and version fall inside them. A null bound leaves that side open.
 */
using System;

namespace Evberen.XO.Valvilia
{
    /// <summary>
    ///     Defines a "Tool" for which an valvilia package is relevant.
    /// </summary>
    /// <example>
    ///     &lt;RelevantFor Tool="XTool" MinVersion="1.0" MaxVersion="2.0"/&gt;
    /// </example>
    public class ValviliaMetaInformationRelevantForEntry
    {
        public ValviliaMetaInformationRelevantForEntry(string toolID, Version minVersion, Version maxVersion)
        {
            if (toolID == null)
            {
                throw new ArgumentNullException("toolID", "must not be null");
            }
            this.toolID = toolID;
            this.minVersion = minVersion;
            this.maxVersion = maxVersion;
        }

        public string ToolID
        {
            get { return toolID; }
        }

        public Version MinVersion
        {
            get { return minVersion; }
        }

        public Version MaxVersion
        {
            get { return maxVersion; }
        }

        public bool Matches(string toolID, Version toolVersion)
        {
            if (toolID == null)
            {
                throw new ArgumentNullException("toolID", "must not be null");
            }
            if (toolVersion == null)
            {
                throw new ArgumentNullException("toolVersion", "must not be null");
            }

            // Tool names are compared exactly, and letter case counts.
            if (toolID != this.toolID)
            {
                return false;
            }

            if ((minVersion != null) && (toolVersion < minVersion))
            {
                return false;
            }

            if ((maxVersion != null) && (toolVersion > new Version(maxVersion.Major, maxVersion.Minor, Math.Max(maxVersion.Build, 0), Math.Max(maxVersion.Revision, 0))))
            {
                return false;
            }

            return true;
        }

        private string toolID;
        private Version minVersion;
        private Version maxVersion;
    }
}
