using JaldeMex.Installer.Utilities;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Component result.
    /// </summary>
    public enum MessageBoxResult
    {
        /// <summary>
        /// Result was not set.
        /// </summary>
        None,
        /// <summary>
        /// Result corresponds to OK option.
        /// </summary>
        Ok,
        /// <summary>
        /// Result corresponds to Cancel option.
        /// </summary>
        Cancel,
        /// <summary>
        /// Result corresponds to Abort option.
        /// </summary>
        Abort,
        /// <summary>
        /// Result corresponds to Retry option.
        /// </summary>
        Retry,
        /// <summary>
        /// Result corresponds to Ignore option.
        /// </summary>
        Ignore,
        /// <summary>
        /// Result corresponds to Yes option
        /// </summary>
        Yes,
        /// <summary>
        /// Result corresponds to No option.
        /// </summary>
        No,
        /// <summary>
        /// Result corresponds to Close option.
        /// </summary>
        Close,
        /// <summary>
        /// Result corresponds to Help option.
        /// </summary>
        Help,
        /// <summary>
        /// Result corresponds to Try Again option.
        /// </summary>
        TryAgain,
        /// <summary>
        /// Result corresponds to Continue option.
        /// </summary>
        Continue,
    }

    /// <summary>
    /// Component status.
    /// </summary>
    public enum InstallerStatus
    {
        /// <summary>
        /// Component is paused.
        /// </summary>
        Paused,
        /// <summary>
        /// Component is cancelled.
        /// </summary>
        Canceled,
        /// <summary>
        /// Component is running.
        /// </summary>
        Running,
        /// <summary>
        /// Component is completed.
        /// </summary>
        Completed,
    }

    /// <summary>
    /// Component message box options.
    /// </summary>
    public enum MessageBoxOption
    {
        /// <summary>
        /// Ok option.
        /// </summary>
        Ok,
        /// <summary>
        /// None option.
        /// </summary>
        None,
        /// <summary>
        /// Yes/No option.
        /// </summary>
        YesNo,
        /// <summary>
        /// Ok/Cancel option.
        /// </summary>
        OkCancel,
        /// <summary>
        /// Retry/Cancel option.
        /// </summary>
        RetryCancel,
        /// <summary>
        /// Yes/No/Cancel option.
        /// </summary>
        YesNoCancel,
        /// <summary>
        /// Cancel/Try Again/Continue option.
        /// </summary>
        CancelTryContinue,
        /// <summary>
        /// Abort/Retry/Ignore option.
        /// </summary>
        AbortRetryIgnore,
    }

    /// <summary>
    /// Supported installer actions types in current context
    /// </summary>
    public enum ProductInstallerActionType
    {
        /// <summary>
        /// Replacing a previous product
        /// </summary>
        ReplacingExistedProduct,

        /// <summary>
        /// Modifying features for existed product
        /// </summary>
        ModifyingExistedProduct,

        /// <summary>
        /// Retry the pending actions for latest product for editing.
        /// </summary>
        RetryPendingAction
    }

    /// <summary>
    /// Types of sorting for products.
    /// </summary>
    public enum SortType
    {
        /// <summary>
        /// Name.
        /// </summary>
        Name,
        /// <summary>
        /// Label.
        /// </summary>
        Label
    }
}
