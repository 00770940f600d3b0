namespace JaldeMex.RepositoryService.Client.OnlineHelpInstallation
{
    /// <summary>
    /// Fixed path segments and file names for online help items; local paths are compared against
    /// these without regard to case.
    /// </summary>
    internal static class FSNames
    {
        /// <summary>
        /// Name of the absolute start online help directory.
        /// </summary>
        internal const string ONLINEHELP = "OnlineHelp";

        /// <summary>
        /// Placeholder for revision independent location.
        /// </summary>
        internal const string ALL = "ALL";

        /// <summary>
        /// Placeholder for revision dependent location.
        /// </summary>
        internal const string VERSION = "VERSION";

        /// <summary>
        /// Name of the artifacts revision file.
        /// </summary>
        internal const string ARTIFACTS_XML = "artifacts.xml";
    }
}
