using System.Collections.ObjectModel;

namespace HelpStandardizationBrick.SiteMapHelpers
{
    /// <summary>
    /// Carries the state of a changed item over to its counterpart in another copy of the help
    /// structure (the displayed search clone and the stored tree).
    /// </summary>
    internal static class ApplyChangesInHelpStruct
    {
        /// <summary>
        /// Items are matched by relative path and type; every match at any depth gets the changed
        /// item's check, download and progress state. The item itself is left alone.
        /// </summary>
        internal static void FindOriginalItemAndApplyChanges(HelpStructItem changedItem, ObservableCollection<HelpStructItem> helpStruct)
        {
            if (changedItem == null || helpStruct == null)
            {
                return;
            }

            foreach (var item in helpStruct)
            {
                if (!ReferenceEquals(item, changedItem)
                    && item.HelpItemType == changedItem.HelpItemType
                    && item.RelativePath == changedItem.RelativePath)
                {
                    item.IsChecked = changedItem.IsChecked;
                    item.IsDownloaded = changedItem.IsDownloaded;
                    item.IsUpdateAvailable = changedItem.IsUpdateAvailable;
                    item.EnableCheckbox = changedItem.EnableCheckbox;
                    item.ProgressbarValue = changedItem.ProgressbarValue;
                    item.ExceptionText = changedItem.ExceptionText;
                    item.SpinnerVisibility = changedItem.SpinnerVisibility;
                    item.ProgressOngoingVisibility = changedItem.ProgressOngoingVisibility;
                    item.DownloadOngoingVisibility = changedItem.DownloadOngoingVisibility;
                    item.ExtractOngoingVisibility = changedItem.ExtractOngoingVisibility;
                    item.ProgressbarVisibility = changedItem.ProgressbarVisibility;
                    item.ErrorButtonVisibility = changedItem.ErrorButtonVisibility;
                    item.CancelButtonVisibility = changedItem.CancelButtonVisibility;
                    item.PauseButtonVisibility = changedItem.PauseButtonVisibility;
                }

                FindOriginalItemAndApplyChanges(changedItem, item.HelpStructItemChilds);
            }
        }
    }
}
