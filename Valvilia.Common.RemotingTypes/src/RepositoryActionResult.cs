namespace Valvilia.Common.RemotingTypes
{
    /// <summary>
    /// Outcome of one repository action, as the service and its callers name it.
    /// </summary>
    public enum RepositoryActionResult
    {
        None,
        OK,
        Success,
        Failed,
        FailedWithWarning,
        Error,
        FileNotFound,
        MissingPath,
        Skipped,
        NotRemovedButIgnored,
        WarningStartupOnlyAfterReboot,
        ACTION_SUCCEEDED,
        ACTION_SUCCEEDED_NO_ACTION_NEEDED,
        ACTION_FAILED_FILE_NOT_FOUND,
        ACTION_FAILED_NEWER_FILE_EXISTS
    }
}
