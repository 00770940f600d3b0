using System;

namespace Evberen.XO.Valvilia
{
    /// <summary>
    ///     Describes a "single artifact" which is related to the described Valvilia package.
    /// </summary>
    /// <example>
    ///     &lt;SingleArtifact description="Experts add-in for X-Tool(2012)" artifactPath="Content/X-Tool-Experts.msi" type="NCX-SetUp" version="1.0.0.0"&gt;
    /// </example>
    public class ValviliaMetaInformationArtifactDescription
    {
        /// <summary>
        ///     Creates a new description.
        /// </summary>
        /// <param name="type">
        ///     Optional. Type string. Examples: "SoMoveed-Installer", "NCX-SetUp", ...
        /// </param>
        /// <param name="artifactPath">
        ///     Optional. The Path that works within this valvilia package for this described artifact like "Content/OperationStudio-SetUp.msi"
        /// </param>
        /// <param name="version">
        ///     Optional. Version.
        /// </param>
        /// <param name="description">
        ///     Optional.
        /// </param>
        public ValviliaMetaInformationArtifactDescription(string type, string artifactPath, Version version, string description)
        {
            // All four values are stored as given, null included; ReadArtifactDescriptions passes
            // null for every attribute missing from a SingleArtifact element, so callers must
            // expect nulls here.
            Type = type;
            ArtifactPath = artifactPath;
            Version = version;
            Description = description;
        }

        /// <summary>
        ///     The described type of this artifact like "NCX-SetUp" or "SoMoveed-Installer" or ...
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
        ///     The path of this artifact within the valvilia file like "Content/OperationStudio-SetUp.msi".
        /// </summary>
        public string ArtifactPath { get; private set; }

        /// <summary>
        ///     Returns the version of this artifact description.
        /// </summary>
        public Version Version { get; private set; }

        /// <summary>
        ///     Returns the description string.
        /// </summary>
        public string Description { get; private set; }
    }
}
