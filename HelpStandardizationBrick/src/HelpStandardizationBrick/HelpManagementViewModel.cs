/*
 * Shows a tree of help books and folders for each language, lets the user tick them, and then
 * installs, updates or deletes them through HelpStandardization.Instance. HelpStructCollection
 * holds the per-language trees and is loaded on a background task. HelpStruct is the tree on
 * screen, normally a clone, so each change is written to both trees by
 * ApplyChangesInHelpStructAndOriginalList. Checkbox commands push a folder's value down to its
 * children, then recompute folder states upward and refresh the size total and the select-all box.
 * Apply changes builds lists of book names and runs them on worker tasks, and progress events
 * update the matching items until the finished event re-enables the controls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using HelpStandardizationBrick.SiteMapHelpers;
using JaldeMex.BrandIdentity.Common.Commands;
using Task = System.Threading.Tasks.Task;

namespace HelpStandardizationBrick
{
    /// <summary>
    /// Exposes commands and change-notifying properties for the help management view. Its
    /// constructor starts loading on a background task and subscribes to the progress events of the
    /// shared HelpStandardization instance.
    /// </summary>
    internal class HelpManagementViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing value of SelectAll. Null stands for a mixed selection and is never pushed down
        /// to the items, because SelectAllHelpItems returns early on null.
        /// </summary>
        private bool? _selectAll;
        private ICommand _onAddCheckBoxChanged;
        private ICommand _onUpdateCheckBoxChanged;
        private ICommand _onUpdateCommand;
        private ICommand _onHelpBookDoubleClick;
        private ObservableCollection<HelpStructItem> _helpStruct;
        private ObservableCollection<string> _helpLanguages;
        private string _searchText;
        private string _selectedLanguage;
        /// <summary>
        /// Free space on the help drive, divided by 1024 twice like the item sizes summed into
        /// EstimatedDownloadSize.
        /// </summary>
        private long _currentFreeDiskSpace;
        private long _estimatedDownloadSize;
        /// <summary>
        /// Language code used when the current help language is not in HelpLanguages, or when
        /// reading it throws.
        /// </summary>
        private const string English = "en";
        private Visibility _noHelpBooksVisibility;
        private Visibility _helpManagementGridVisibility;
        private Visibility _spinnerGridVisibility;
        /// <summary>
        /// Compared with HelpProgressEventArgs.ProgressType to tell install, deletion and stop
        /// events apart.
        /// </summary>
        private const string Install = "Installation";
        private const string Deletion = "Deletion";
        private const string Stopped = "Stopped";
        /// <summary>
        /// Set by CancelChangesClick and reset by ApplyChanges. The waiting loop in ApplyChanges
        /// and the delayed task in CancelChangesClick both read it from other threads.
        /// </summary>
        private bool _progressWasCanceled;
        /// <summary>
        /// True while a deletion started by ApplyChanges runs. ApplyChanges waits on it, and it is
        /// cleared by HelpProgressFinishedEventHandler or by a cancel seen in the waiting loop.
        /// </summary>
        private bool _deletionOngoing;
        /// <summary>
        /// Items of the displayed tree touched by the current apply run, collected by
        /// ApplyChangesClick. Progress events find their target items here by book name. The field
        /// is static, so every instance of this view model shares it.
        /// </summary>
        private static ObservableCollection<HelpStructItem> _progressedHelpStructItems;
        private ICommand _onApplyChangesCommand;
        private ICommand _onCancelChangesCommand;
        private bool _enableApplyChanges;
        private bool _enableCancel;
        private bool _enableLanguageChange;

        #region Propertys

        /// <summary>
        /// Setting the property first pushes the value to every non-downloaded item, then
        /// recomputes the size, and only then stores the value. While SelectAllHelpItems runs, the
        /// getter still returns the old value. Setting null changes no item, but it still
        /// recomputes the size and raises the notification.
        /// </summary>
        public bool? SelectAll
        {
            get => _selectAll;
            set
            {
                SelectAllHelpItems(value);
                EstimatedDownloadSizeChanged();
                _selectAll = value;
                OnPropertyChanged("SelectAll");
            }
        }

        /// <summary>
        /// Items that are already downloaded keep their IsChecked, so select all neither marks an
        /// installed book for deletion nor unmarks it. Afterwards the folder boxes are recomputed
        /// from the leaves, because downloaded children can keep a state that differs from value.
        /// </summary>
        private void SelectAllHelpItems(bool? value)
        {
            if (value == null) return;

            void ApplyChangesToHelpItems(HelpStructItem helpStructItem)
            {
                if (!helpStructItem.IsDownloaded)
                {
                    helpStructItem.IsChecked = value;
                    ApplyChangesInHelpStructAndOriginalList(helpStructItem);
                }

                foreach (var structItem in helpStructItem.HelpStructItemChilds)
                {
                    if (!structItem.IsDownloaded)
                    {
                        structItem.IsChecked = value;
                        ApplyChangesInHelpStructAndOriginalList(structItem);
                    }

                    ApplyChangesToHelpItems(structItem);
                }

            }

            foreach (var helpStructItem in HelpStruct)
            {
                ApplyChangesToHelpItems(helpStructItem);
            }

            SetCorrectStatusFolderCheckboxes();
        }

        /// <summary>
        /// Derives SelectAll from the top-level items only; deeper items count through their
        /// folder's recomputed state. Each assignment goes through the SelectAll setter, so a
        /// change here also rewrites every non-downloaded item. Example: top-level states true,
        /// true, false give countTrue 2 and countNull 0, so neither branch matches and SelectAll is
        /// set to null unless it already is.
        /// </summary>
        private void UpdateSelectAllCheckbox()
        {
            var countTrue = 0;
            var countNull = 0;

            foreach (var helpStructItem in HelpStruct)
            {
                if (helpStructItem.IsChecked == true)
                {
                    countTrue++;
                }

                if (helpStructItem.IsChecked == null)
                {
                    countNull++;
                }
            }

            // An empty HelpStruct also matches here, because countTrue and Count are both 0.
            if (countTrue == HelpStruct.Count)
            {
                if (SelectAll != true)
                {
                    SelectAll = true;
                    return;
                }
            }

            // Reached only when the previous branch did not return. No checked and no partly
            // checked top-level item means false.
            if (countTrue == 0 && countNull == 0)
            {
                if (SelectAll != false)
                {
                    SelectAll = false;
                    return;
                }
            }

            // Every remaining case ends here, including a partial selection.
            if (SelectAll != null)
                SelectAll = null;
        }

        /// <summary>
        /// Descends while a level still contains a folder. At the first item whose children hold no
        /// folder, it climbs back up through UpdateParentHelpItems, so each ancestor folder is
        /// recomputed from its children. A folder reached by several such paths is recomputed once
        /// per path, nearest ancestors first.
        /// </summary>
        private void SetCorrectStatusFolderCheckboxes()
        {
            // This part ensures that every helpStructItem has the state of the lowest item.
            void SetCorrectStatusFromBottomToTop(HelpStructItem helpStructItem)
            {
                // An item with a folder among its children is only passed through. An item whose
                // children are all books, or which has no children, starts the upward pass.
                if (helpStructItem.HelpStructItemChilds.Any(x => x.HelpItemType == HelpStructItem.ItemType.Folder))
                {
                    foreach (var structItem in helpStructItem.HelpStructItemChilds)
                    {
                        SetCorrectStatusFromBottomToTop(structItem);
                    }
                }
                else 
                {
                    UpdateParentHelpItems(helpStructItem);
                }
            }

            foreach (var helpStructItem in HelpStruct)
            {
                SetCorrectStatusFromBottomToTop(helpStructItem);
            }
        }

        /// <summary>
        /// Recomputes the given item if it is a folder, then each ancestor in turn. The climb stops
        /// at the first Parent that is not a HelpStructItem or has a null Name. A book only starts
        /// the climb; its own state is not changed here. An exception is logged and ends the climb
        /// at that point.
        /// </summary>
        private void UpdateParentHelpItems(HelpStructItem helpStructItem)
        {
            try
            {
                if (helpStructItem.HelpItemType == HelpStructItem.ItemType.Folder)
                {
                    SetCorrectStatus(helpStructItem);
                }

                if (helpStructItem.Parent is HelpStructItem parent && parent.Name != null)
                {
                    UpdateParentHelpItems(parent);
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Error while trying to check parent Help Item, because children was checked. Exception: " + e);
            }
        }

        /// <summary>
        /// The four checks run in order, and a later match overwrites an earlier one. Example:
        /// children (downloaded, checked) and (not downloaded, unchecked) skip checks one and two.
        /// They match the third, since one child is not unchecked, one of two is downloaded and one
        /// of two is checked, so the folder becomes partly checked and not downloaded. A folder
        /// with no children passes every All check and ends unchecked and not downloaded after the
        /// fourth.
        /// </summary>
        private void SetCorrectStatus(HelpStructItem helpItem)
        {
            // If all children are downloaded set folder to downloaded and checked
            if (helpItem.HelpStructItemChilds.All(x => x.IsDownloaded))
            {
                helpItem.IsChecked = true;
                helpItem.IsDownloaded = true;
            }

            // If all children are checked and not all are downloaded set folder to checked and not downloaded
            if (helpItem.HelpStructItemChilds.All(x => x.IsChecked == true))
            {
                if (!helpItem.HelpStructItemChilds.All(x => x.IsDownloaded))
                {
                    helpItem.IsChecked = true;
                    helpItem.IsDownloaded = false;
                }
            }

            // If at least one child is checked set folder to partly checked
            if (helpItem.HelpStructItemChilds.Any(x => x.IsChecked != false))
            {
                // Partly checked is set only while some child is not downloaded and some child is
                // not checked. If all children are downloaded, or all are checked, the earlier
                // result stays.
                if (helpItem.HelpStructItemChilds.Count(x => x.IsDownloaded) != helpItem.HelpStructItemChilds.Count)
                {
                    if (helpItem.HelpStructItemChilds.Count(x => x.IsChecked == true) != helpItem.HelpStructItemChilds.Count)
                    {
                        helpItem.IsChecked = null;
                        helpItem.IsDownloaded = false;
                    }
                }
            }

            // If no children are downloaded and checked set folder to not downloaded and not checked
            if (helpItem.HelpStructItemChilds.All(x => x.IsChecked == false && !x.IsDownloaded))
            {
                helpItem.IsChecked = false;
                helpItem.IsDownloaded = false;
            }

            ApplyChangesInHelpStructAndOriginalList(helpItem);
        }

        /// <summary>
        /// Created on first read and cached in the field, so every read returns the same command
        /// instance.
        /// </summary>
        public ICommand OnAddCheckBoxChanged =>
            _onAddCheckBoxChanged ?? (_onAddCheckBoxChanged = new RelayCommand(AddCheckBoxChanged));

        /// <summary>
        /// obj is the clicked item. Its current IsChecked is read as the new value and is never
        /// toggled here. A folder pushes that value to its non-downloaded descendants, then is
        /// recomputed together with its ancestors. If a folder set to unchecked comes back partly
        /// checked because downloaded children stay checked, it is switched to checked and the pass
        /// repeats. Example: a folder with a downloaded checked book and a missing unchecked book,
        /// set to false, recomputes to null; it is then set to true and the missing book becomes
        /// checked.
        /// </summary>
        private void AddCheckBoxChanged(object obj)
        {
            void ApplyChanges(HelpStructItem structItem)
            {
                AddCheckBoxChangedForHelpFolders(structItem);
                UpdateParentHelpItems(structItem);
            }

            if (obj is HelpStructItem helpStructItem)
            {
                if (helpStructItem.HelpItemType == HelpStructItem.ItemType.Folder)
                {
                    var prevStatus = helpStructItem.IsChecked;
                    ApplyChanges(helpStructItem);
                    if (prevStatus == false && helpStructItem.IsChecked == null)
                    {
                        helpStructItem.IsChecked = true;
                        ApplyChanges(helpStructItem);
                    }
                }
                else
                {
                    AddCheckBoxChangedForHelpBooks(helpStructItem);
                }

                EstimatedDownloadSizeChanged();
            }

            // Runs even when obj is not an item, so the select-all box is derived again on every
            // call.
            UpdateSelectAllCheckbox();
        }

        /// <summary>
        /// Sums the size of every book in the displayed tree that is not downloaded and is checked
        /// or partly checked. Folders add nothing themselves, but their children are visited.
        /// Downloaded books marked for update are not counted. Each size is divided by 1024 twice
        /// with integer division before it is added, so each book truncates on its own. Example:
        /// books of 3,500,000 and 800,000 give 3 + 0 = 3.
        /// </summary>
        private void EstimatedDownloadSizeChanged()
        {
            var estimatedHelpSize = 0L;

            void AddChildDownloadSize(ObservableCollection<HelpStructItem> helpStructItemChildren)
            {
                foreach (var structItem in helpStructItemChildren)
                {
                    if (structItem.HelpItemType != HelpStructItem.ItemType.Folder)
                    {
                        if (structItem.IsDownloaded == false
                            && (structItem.IsChecked == true || structItem.IsChecked == null))
                        {
                            estimatedHelpSize = estimatedHelpSize + structItem.Size / 1024 / 1024;
                        }
                    }

                    AddChildDownloadSize(structItem.HelpStructItemChilds);
                }
            }

            foreach (var helpStructItem in HelpStruct)
            {
                if (helpStructItem.HelpItemType != HelpStructItem.ItemType.Folder)
                {
                    if (helpStructItem.IsDownloaded == false
                        && (helpStructItem.IsChecked == true || helpStructItem.IsChecked == null))
                    {
                        estimatedHelpSize = estimatedHelpSize + helpStructItem.Size / 1024 / 1024;
                    }
                }

                AddChildDownloadSize(helpStructItem.HelpStructItemChilds);
            }

            EstimatedDownloadSize = estimatedHelpSize;
        }

        /// <summary>
        /// A partly checked folder is treated as unchecked. The folder is written back, then its
        /// value is copied to each non-downloaded child before recursing into that child.
        /// Downloaded children and everything below them are left untouched. The size is recomputed
        /// at every level of the recursion. An exception is logged and ends the pass for that
        /// branch.
        /// </summary>
        private void AddCheckBoxChangedForHelpFolders(HelpStructItem helpStructItem)
        {
            try
            {
                if (helpStructItem.IsChecked == null)
                {
                    helpStructItem.IsChecked = false;
                }

                ApplyChangesInHelpStructAndOriginalList(helpStructItem);

                if (helpStructItem.HelpStructItemChilds.Count > 0)
                {
                    foreach (var childHelpStructItem in helpStructItem.HelpStructItemChilds)
                    {
                        if (!childHelpStructItem.IsDownloaded)
                        {
                            childHelpStructItem.IsChecked = helpStructItem.IsChecked;
                            ApplyChangesInHelpStructAndOriginalList(childHelpStructItem);
                            AddCheckBoxChangedForHelpFolders(childHelpStructItem);
                        }
                    }
                }

                EstimatedDownloadSizeChanged();
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Error while trying to update Help Folder check box. Exception: " + e);
            }
        }

        /// <summary>
        /// A book clicked into the partly checked state is treated as unchecked. The book is then
        /// written back and its parent folders are recomputed.
        /// </summary>
        private void AddCheckBoxChangedForHelpBooks(HelpStructItem helpStructItem)
        {
            try
            {
                if (helpStructItem.IsChecked == null)
                {
                    helpStructItem.IsChecked = false;
                }

                ApplyChangesInHelpStructAndOriginalList(helpStructItem);

                UpdateParentHelpItems(helpStructItem);
                EstimatedDownloadSizeChanged();
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Error while trying to update Help Folder check box. Exception: " + e);
            }
        }

        public ICommand OnUpdateCheckBoxChanged =>
            _onUpdateCheckBoxChanged ?? (_onUpdateCheckBoxChanged = new RelayCommand(UpdateCheckBoxChanged));

        /// <summary>
        /// Unlike AddCheckBoxChanged, a folder copies its value, null included, to all descendants,
        /// downloaded ones too. No folder state and no select-all box is recomputed afterwards. For
        /// a book only the size is recomputed.
        /// </summary>
        private void UpdateCheckBoxChanged(object obj)
        {
            void ApplyToAllChildren(HelpStructItem helpStructItem)
            {
                ApplyChangesInHelpStructAndOriginalList(helpStructItem);

                foreach (var structItem in helpStructItem.HelpStructItemChilds)
                {
                    structItem.IsChecked = helpStructItem.IsChecked;
                    ApplyChangesInHelpStructAndOriginalList(structItem);
                    ApplyToAllChildren(structItem);
                }
            }
            
            if (obj is HelpStructItem helpStructItem)
            {
                if (helpStructItem.HelpItemType == HelpStructItem.ItemType.Folder)
                {
                    ApplyToAllChildren(helpStructItem);
                }

                EstimatedDownloadSizeChanged();
            }
        }

        public ICommand OnUpdateCommand =>
            _onUpdateCommand ?? (_onUpdateCommand = new RelayCommand(UpdateButtonClick));

        /// <summary>
        /// Marks the item as partly checked and reuses UpdateCheckBoxChanged, so for a folder every
        /// descendant becomes null. ApplyChangesClick later queues downloaded books with null for a
        /// new download.
        /// </summary>
        private void UpdateButtonClick(object button)
        {
            try
            {
                if (button is HelpStructItem helpItem)
                {
                    helpItem.IsChecked = null;
                }

                UpdateCheckBoxChanged(button);
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Error while trying to update helpBook. Exception: " + e);
            }
        }

        public ICommand OnHelpBookDoubleClick =>
            _onHelpBookDoubleClick ?? (_onHelpBookDoubleClick = new RelayCommand(HelpBookDoubleClick));

        /// <summary>
        /// DisplayCorrespondingOnlineHelp catches its own exceptions, so an error while showing the
        /// book does not skip resetting OnlineMode to false.
        /// </summary>
        private void HelpBookDoubleClick(object button)
        {
            // If Epiplex is in view only offline mode (Inventor API) it will be set to online mode. Then after the help book has been loaded it will be put to offline mode again
            // otherwise it will not be clear that help is shown in offline mode.
            if (!HelpStandardization.Instance.OnlineMode)
            {
                HelpStandardization.Instance.OnlineMode = true;
                DisplayCorrespondingOnlineHelp(button);
                HelpStandardization.Instance.OnlineMode = false;
            }
            else
            {
                DisplayCorrespondingOnlineHelp(button);
            }
        }

        /// <summary>
        /// Splits RelativePath at backslashes. If any segment contains LandingPages, a virtual
        /// landing page is opened, built from segment 3 onward with a backslash after each part.
        /// Otherwise segment 2 is taken as the book name. Example: a\b\LandingPages\x\y gives x\y\,
        /// while a\b\book\c gives book. A book path with fewer than three segments throws on the
        /// index, and the error is logged.
        /// </summary>
        private static void DisplayCorrespondingOnlineHelp(object button)
        {
            try
            {
                if (button is HelpStructItem helpBook && helpBook.RelativePath != null)
                {
                    var relativePathParts = helpBook.RelativePath.Split('\\');

                    var isLandingPage = false;

                    // Check if the help book is a landing page
                    foreach (var relativePart in relativePathParts)
                    {
                        if (relativePart.Contains("LandingPages")) isLandingPage = true;
                    }

                    if (isLandingPage)
                    {
                        var virtualLandingPageURI = string.Empty;

                        // The saved URI in help structure contains of baseURI + language + offlinedata + virtualLadningPage + URI
                        // If more foldernames are in Front of the language there is a problem parsing this.
                        for (var i = 3; i < relativePathParts.Length; i++)
                        {
                            virtualLandingPageURI = virtualLandingPageURI + relativePathParts[i] + @"\";
                        }

                        HelpStandardization.Instance.DisplayVirtualLandingPage(virtualLandingPageURI);
                    }
                    else
                    {
                        HelpStandardization.Instance.DisplayHelpBook(relativePathParts[2]);
                    }
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Failed to resolve HelpBook URI: " + e);
            }
        }

        /// <summary>
        /// The spinner is shown at once while the trees load on a thread-pool task. The progress
        /// handlers are attached right after the task starts, so they can be attached before
        /// loading finishes.
        /// </summary>
        internal HelpManagementViewModel()
        {
            SpinnerView();

            Task.Run((InitializeHelpManagement));

            HelpStandardization.Instance.HelpProgressingEventHandler += HelpProgressingEventHandler;
            HelpStandardization.Instance.HelpProgressFinishedEventHandler += HelpProgressFinishedEventHandler;
        }

        /// <summary>
        /// The tree the view shows. After a language switch and after each search it is a clone of
        /// the selected language's tree, not the tree itself.
        /// </summary>
        public ObservableCollection<HelpStructItem> HelpStruct
        {
            get => _helpStruct;
            set
            {
                _helpStruct = value;
                OnPropertyChanged("HelpStruct");
            }
        }

        public ObservableCollection<string> HelpLanguages
        {
            get => _helpLanguages;
            set
            {
                _helpLanguages = value;
                OnPropertyChanged("HelpLanguages");
            }
        }

        /// <summary>
        /// The search runs before the field is stored. It rebuilds HelpStruct from a fresh clone of
        /// the original tree, so only changes mirrored into the original survive.
        /// </summary>
        public string SearchText
        {
            // ReSharper disable once UnusedMember.Global
            get => _searchText;
            set
            {
                SearchTextChanged(value);
                _searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// The field is stored first, because LanguageSwitchHelpStruct and GetOriginalHelpStruct
        /// read SelectedLanguage. The switch clears pending selections through SelectAll = false.
        /// Clearing SearchText then replaces HelpStruct with a clone of the new language's tree.
        /// </summary>
        public string SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                _selectedLanguage = value;
                LanguageSwitchHelpStruct(value);
                EstimatedDownloadSizeChanged();
                SearchText = string.Empty;
                OnPropertyChanged("SelectedLanguage");
            }
        }

        /// <summary>
        /// Refreshed after initialization and after each finished progress run.
        /// </summary>
        public long CurrentFreeDiskSpace
        {
            get => _currentFreeDiskSpace;
            set
            {
                _currentFreeDiskSpace = value;
                OnPropertyChanged("CurrentFreeDiskSpace");
            }
        }

        public long EstimatedDownloadSize
        {
            get => _estimatedDownloadSize;
            set
            {
                _estimatedDownloadSize = value;
                OnPropertyChanged("EstimatedDownloadSize");
            }
        }

        #endregion

        /// <summary>
        /// Returns the selected language's tree itself, not a copy, so changes to its items change
        /// HelpStructCollection. With no matching language an empty new collection is returned;
        /// with several matches the last one wins. Enumerating HelpStructCollection throws until
        /// InitializeHelpManagement has set it.
        /// </summary>
        public ObservableCollection<HelpStructItem> GetOriginalHelpStruct()
        {
            var originalStruct = new ObservableCollection<HelpStructItem>();

            foreach (var languageCollection in HelpStructCollection)
            {
                if (languageCollection.Language.Equals(SelectedLanguage))
                {
                    originalStruct = languageCollection.HelpStruct;
                }
            }

            return originalStruct;
        }

        /// <summary>
        /// A null or empty search shows the whole cloned tree; otherwise
        /// SearchLogic.SearchHelpStruct works on the clone. If anything throws, the original tree
        /// itself is shown. Later edits then act on it directly, and both writes in
        /// ApplyChangesInHelpStructAndOriginalList reach the same tree.
        /// </summary>
        private void SearchTextChanged(string searchText)
        {
            try
            {
                var coloredHelpStruct = new ObservableCollection<HelpStructItem>();

                // Make a copy of the original struct by cloning it. Otherwise the orginal struct can be changed, which should only happen in the button events for download, update and delete.
                foreach (var originalItem in GetOriginalHelpStruct())
                {
                    coloredHelpStruct.Add((HelpStructItem)originalItem.Clone());
                }

                if (!string.IsNullOrEmpty(searchText))
                {
                    SearchLogic.SearchHelpStruct(searchText, coloredHelpStruct);
                }

                HelpStruct = coloredHelpStruct;
            }
            catch (Exception)
            {
                HelpStruct = GetOriginalHelpStruct();
            }
        }

        /// <summary>
        /// Also sets the language on HelpStandardization.Instance. HelpStruct briefly becomes the
        /// language's original tree, so SelectAll = false here unchecks the non-downloaded items of
        /// the original. A language missing from HelpStructCollection leaves an empty tree and
        /// shows the no-books view.
        /// </summary>
        private void LanguageSwitchHelpStruct(string language)
        {
            try
            {
                HelpStandardization.Instance.HelpLanguage = language;
                HelpStruct = new ObservableCollection<HelpStructItem>();

                foreach (var languageCollection in HelpStructCollection)
                {
                    if (languageCollection.Language.Equals(language))
                    {
                        HelpStruct = languageCollection.HelpStruct;
                        SelectAll = false;
                    }
                }

                if (HelpStruct.Count == 0)
                {
                    NoHelpBookAvailableView();
                }
                else
                {
                    HelpBookAvailableView();
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Error while trying to load Help structure of language\"" + language + "\"");
                HelpBrickLogger.Error("Exception: " + e);
            }
        }

        /// <summary>
        /// Setting SelectedLanguage starts the full switch, the search reset and the size
        /// recomputation.
        /// </summary>
        private void SetHelpLanguage()
        {
            try
            {
                SelectedLanguage = HelpLanguages.Contains(HelpStandardization.Instance.HelpLanguage) ? HelpStandardization.Instance.HelpLanguage : English;
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Language could not be set therefore default language English was selected. Exception: " + e);
                SelectedLanguage = English;
            }
        }

        public ObservableCollection<LanguageCollectionOfHelpStructs> HelpStructCollection { get; set; }

        /// <summary>
        /// Runs on a thread-pool thread, so the property notifications raised here come from that
        /// thread. Empty folders are pruned before a language is selected, so the first displayed
        /// clone already lacks them. Controls are enabled only after SetHelpLanguage, because
        /// EnableAllCheckboxes walks the HelpStruct it produced.
        /// </summary>
        private void InitializeHelpManagement()
        {
            try
            {
                // One tree per language. These are the originals from which every displayed clone
                // is taken.
                HelpStructCollection = HelpStandardization.Instance._helpManagement.GetHelpBrickSiteMap().LanguageStructItems;

                RemoveEmptyFolderFromHelpStructCollection(HelpStructCollection);

                HelpLanguages = new ObservableCollection<string>(HelpStandardization.Instance._helpManagement.GetListOfHelpLanguages());
                SetHelpLanguage();

                EnableApplyChanges = true;
                EnableAllCheckboxes(true);
                EnableCancel = false;
                EnableLanguageChange = true;

                var driveInfo = new DriveInfo(HelpStandardization.Instance.BaseFileUri.LocalPath);
                // AvailableFreeSpace is in bytes. Dividing by 1024 twice keeps whole MiB, so
                // 10,737,418,240 bytes gives 10240.
                CurrentFreeDiskSpace = driveInfo.AvailableFreeSpace / 1024 / 1024;
            }
            catch (Exception e)
            {
                HelpBrickLogger.Info("Error while trying to initialize helpManagement " + e);
                // On failure, initialization is retried on a new task, with no delay or limit,
                // until it succeeds.
                Task.Run(InitializeHelpManagement);
            }
        }

        /// <summary>
        /// Only folders below the top-level items are removed; a top-level item always stays.
        /// </summary>
        private void RemoveEmptyFolderFromHelpStructCollection(ObservableCollection<LanguageCollectionOfHelpStructs> helpStructCollection)
        {
            foreach (var languageCollection in helpStructCollection)
            {
                foreach (var helpStruct in languageCollection.HelpStruct)
                {
                    FindAndRemoveEmptyFoldersFromHelpStruct(helpStruct, helpStruct);
                }
            }
        }

        /// <summary>
        /// Scans one item's children from the last index down, so RemoveAt does not shift items
        /// still to be checked. Any removal restarts at the root, because a parent may have become
        /// empty. With no removal, it descends into the children that have children. Example: root
        /// &gt; A &gt; B, with B an empty folder. The root level removes nothing, A's level removes
        /// B, the restart from root removes A, and the next restart finds no children and stops.
        /// </summary>
        private void FindAndRemoveEmptyFoldersFromHelpStruct(HelpStructItem helpStruct, HelpStructItem rootHelpStruct)
        {
            try
            {
                if (helpStruct.HelpStructItemChilds.Any())
                {
                    var changesMade = false;

                    // Remove all empty folders this level if they exist
                    for (var i = helpStruct.HelpStructItemChilds.Count - 1; i > -1; i--)
                    {
                        if (!helpStruct.HelpStructItemChilds[i].HelpStructItemChilds.Any()
                            && helpStruct.HelpStructItemChilds[i].HelpItemType == HelpStructItem.ItemType.Folder)
                        {
                            helpStruct.HelpStructItemChilds.RemoveAt(i);

                            changesMade = true;
                        }
                    }

                    // If a folder is deleted, begin a new loop to clean all remaining empty folders
                    if (changesMade)
                    {
                        FindAndRemoveEmptyFoldersFromHelpStruct(rootHelpStruct, rootHelpStruct);
                    }
                    // Otherwise continue to next level in help structure
                    else
                    {
                        try
                        {
                            for (var i = helpStruct.HelpStructItemChilds.Count - 1; i > -1; i--)
                            {
                                if (helpStruct.HelpStructItemChilds[i].HelpStructItemChilds.Any())
                                {
                                    FindAndRemoveEmptyFoldersFromHelpStruct(helpStruct.HelpStructItemChilds[i], rootHelpStruct);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            HelpBrickLogger.Error("Error while trying to remove empty folders from help struct " + e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Error while trying to remove empty folders from help struct " + e);
            }
        }

        /// <summary>
        /// HelpStruct is usually a clone, so without the second write a new search or language
        /// switch would drop the change.
        /// </summary>
        private void ApplyChangesInHelpStructAndOriginalList(HelpStructItem helpStructItem)
        {
            ApplyChangesInHelpStruct.FindOriginalItemAndApplyChanges(helpStructItem, HelpStruct);
            ApplyChangesInHelpStruct.FindOriginalItemAndApplyChanges(helpStructItem, GetOriginalHelpStruct());
        }

        #region Responsive views

        /// <summary>
        /// Each of the three views shows exactly one of the spinner, the no-books message and the
        /// tree grid.
        /// </summary>
        private void SpinnerView()
        {
            HelpManagementGridVisibility = Visibility.Collapsed;
            SpinnerGridVisibility = Visibility.Visible;
            NoHelpBooksVisibility = Visibility.Collapsed;
        }

        private void NoHelpBookAvailableView()
        {
            HelpManagementGridVisibility = Visibility.Collapsed;
            SpinnerGridVisibility = Visibility.Collapsed;
            NoHelpBooksVisibility = Visibility.Visible;
        }

        private void HelpBookAvailableView()
        {
            HelpManagementGridVisibility = Visibility.Visible;
            SpinnerGridVisibility = Visibility.Collapsed;
            NoHelpBooksVisibility = Visibility.Collapsed;
        }

        public Visibility NoHelpBooksVisibility
        {
            get => _noHelpBooksVisibility;
            set
            {
                _noHelpBooksVisibility = value;
                OnPropertyChanged("NoHelpBooksVisibility");
            }
        }

        public Visibility HelpManagementGridVisibility
        {
            get => _helpManagementGridVisibility;
            set
            {
                _helpManagementGridVisibility = value;
                OnPropertyChanged("HelpManagementGridVisibility");
            }
        }

        public Visibility SpinnerGridVisibility
        {
            get => _spinnerGridVisibility;
            set
            {
                _spinnerGridVisibility = value;
                OnPropertyChanged("SpinnerGridVisibility");
            }
        }

        #endregion

        #region ApplyChangesClick

        #region EventHandlers

        /// <summary>
        /// Restores the idle control state and clears _deletionOngoing, which lets the waiting loop
        /// in ApplyChanges go on to the download step. sender and e are not read, so
        /// CancelChangesClick can call this with nulls. Free space, folder states and the size are
        /// then refreshed, and all progress indicators are cleared.
        /// </summary>
        private void HelpProgressFinishedEventHandler(object sender, HelpProgressFinishedEventArgs e)
        {
            try
            {
                EnableApplyChanges = true;
                EnableAllCheckboxes(true);
                EnableLanguageChange = true;
                EnableCancel = false;

                _deletionOngoing = false;

                var driveInfo = new DriveInfo(HelpStandardization.Instance.BaseFileUri.LocalPath);
                CurrentFreeDiskSpace = driveInfo.AvailableFreeSpace / 1024 / 1024;

                SetCorrectStatusFolderCheckboxes();
                EstimatedDownloadSizeChanged();
                ProgressStopped();
            }
            catch (Exception exception)
            {
                HelpBrickLogger.Info("Exception in 'HelpProgressFinishedEventHandler', exception thrown: " + exception);
            }
        }

        /// <summary>
        /// Matches the event to items by the last backslash segment of their RelativePath, so every
        /// copy of the same book in the tree is updated. Before the first apply run
        /// _progressedHelpStructItems is null and no item matches. A Stopped event clears the
        /// indicators only after a cancel was requested.
        /// </summary>
        private void HelpProgressingEventHandler(object sender, HelpProgressEventArgs e)
        {
            try
            {
                var nameOfProgressedHelpBook = e.ProgressedHelpBookStatus.NameOfHelpBook;

                var progressedHelpItemStructs = new List<HelpStructItem>();

                if (_progressedHelpStructItems != null)
                {
                    foreach (var helpStructItem in _progressedHelpStructItems)
                    {
                        if (helpStructItem.RelativePath.Split('\\').Last().Equals(nameOfProgressedHelpBook))
                        {
                            progressedHelpItemStructs.Add(helpStructItem);
                        }
                    }
                }

                // Install and deletion events without a book name change nothing.
                if (e.ProgressType == Install && e.ProgressedHelpBookStatus.NameOfHelpBook != null)
                {
                    UpdateTreeViewDuringDownload(e, progressedHelpItemStructs);
                }

                if (e.ProgressType == Deletion && e.ProgressedHelpBookStatus.NameOfHelpBook != null)
                {
                    UpdateTreeViewDuringDeletion(e, progressedHelpItemStructs);
                }

                if (e.ProgressType == Stopped && _progressWasCanceled)
                {
                    ProgressStopped();
                }
            }
            catch (Exception exception)
            {
                HelpBrickLogger.Info("Exception in 'HelpProgressingEventHandler', exception thrown: " + exception);
            }
        }

        /// <summary>
        /// A deletion that is not done and has no error shows the extract indicator. Success marks
        /// the book not downloaded, unchecked and without an update, then recomputes the folders.
        /// An exception shows the error button and keeps the book downloaded and unchecked, so the
        /// next apply queues it for deletion again.
        /// </summary>
        private void UpdateTreeViewDuringDeletion(HelpProgressEventArgs e, IEnumerable<HelpStructItem> listOfHelpStructItems)
        {
            foreach (var helpStructItem in listOfHelpStructItems)
            {
                if (!e.ProgressedHelpBookStatus.SuccessfullyProgressed
                    && e.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing == null)
                {
                    helpStructItem.ProgressOngoingVisibility = true;
                    helpStructItem.ExtractOngoingVisibility = true;
                    helpStructItem.DownloadOngoingVisibility = false;
                    helpStructItem.ProgressbarVisibility = Visibility.Collapsed;
                    helpStructItem.ErrorButtonVisibility = Visibility.Collapsed;

                    ApplyChangesInHelpStructAndOriginalList(helpStructItem);
                }

                if (e.ProgressedHelpBookStatus.SuccessfullyProgressed
                    && e.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing == null)
                {
                    helpStructItem.ProgressOngoingVisibility = false;
                    helpStructItem.ExtractOngoingVisibility = false;
                    helpStructItem.DownloadOngoingVisibility = false;
                    helpStructItem.ProgressbarVisibility = Visibility.Collapsed;
                    helpStructItem.ErrorButtonVisibility = Visibility.Collapsed;
                    helpStructItem.IsDownloaded = false;
                    helpStructItem.IsChecked = false;
                    helpStructItem.IsUpdateAvailable = false;

                    ApplyChangesInHelpStructAndOriginalList(helpStructItem);

                    SetCorrectStatusFolderCheckboxes();
                }

                if (e.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing != null)
                {
                    helpStructItem.ProgressOngoingVisibility = false;
                    helpStructItem.ExtractOngoingVisibility = false;
                    helpStructItem.DownloadOngoingVisibility = false;
                    helpStructItem.ErrorButtonVisibility = Visibility.Visible;
                    helpStructItem.ProgressbarVisibility = Visibility.Collapsed;
                    helpStructItem.IsDownloaded = true;
                    helpStructItem.IsChecked = false;
                    helpStructItem.ExceptionText = e.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing.Message;

                    ApplyChangesInHelpStructAndOriginalList(helpStructItem);

                    SetCorrectStatusFolderCheckboxes();
                }
            }
        }

        /// <summary>
        /// Clears the progress bar and the busy flags on every item of the displayed tree and
        /// mirrors each item into the original. Checkbox, download and error states are left as
        /// they are.
        /// </summary>
        private void ProgressStopped()
        {
            void UpdateChildren(ObservableCollection<HelpStructItem> helpStructItemChildren)
            {
                foreach (var structItem in helpStructItemChildren)
                {
                    structItem.ProgressbarVisibility = Visibility.Collapsed;
                    structItem.ProgressOngoingVisibility = false;
                    structItem.ExtractOngoingVisibility = false;
                    structItem.DownloadOngoingVisibility = false;

                    ApplyChangesInHelpStructAndOriginalList(structItem);
                    UpdateChildren(structItem.HelpStructItemChilds);
                }
            }

            foreach (var helpStructItem in HelpStruct)
            {
                helpStructItem.ProgressbarVisibility = Visibility.Collapsed;
                helpStructItem.ProgressOngoingVisibility = false;
                helpStructItem.ExtractOngoingVisibility = false;
                helpStructItem.DownloadOngoingVisibility = false;

                ApplyChangesInHelpStructAndOriginalList(helpStructItem);
                UpdateChildren(helpStructItem.HelpStructItemChilds);
            }
        }

        /// <summary>
        /// Stages follow SuccessfullyDownloaded and SuccessfullyProgressed. While downloading, the
        /// bar shows DownloadProgressOfHelpBook; after the download but before processing, the
        /// extract indicator shows; when both are done, the book is marked installed with no
        /// update. The exception check runs last and on its own, so it overrides. An event with
        /// SuccessfullyDownloaded false and an exception first shows the bar, then the error
        /// button, and leaves the book checked and not downloaded.
        /// </summary>
        private void UpdateTreeViewDuringDownload(HelpProgressEventArgs e, IEnumerable<HelpStructItem> listOfHelpStructItems)
        {
            foreach (var helpStructItem in listOfHelpStructItems)
            {
                if (!e.ProgressedHelpBookStatus.SuccessfullyDownloaded)
                {
                    helpStructItem.ProgressOngoingVisibility = true;
                    helpStructItem.DownloadOngoingVisibility = true;
                    helpStructItem.ExtractOngoingVisibility = false;
                    helpStructItem.ProgressbarVisibility = Visibility.Visible;
                    helpStructItem.ErrorButtonVisibility = Visibility.Collapsed;
                    helpStructItem.IsDownloaded = false;
                    helpStructItem.ProgressbarValue = e.ProgressedHelpBookStatus.DownloadProgressOfHelpBook;

                    ApplyChangesInHelpStructAndOriginalList(helpStructItem);
                }

                if (e.ProgressedHelpBookStatus.SuccessfullyDownloaded
                    && !e.ProgressedHelpBookStatus.SuccessfullyProgressed)
                {
                    helpStructItem.ProgressOngoingVisibility = true;
                    helpStructItem.DownloadOngoingVisibility = false;
                    helpStructItem.ExtractOngoingVisibility = true;
                    helpStructItem.ProgressbarVisibility = Visibility.Collapsed;
                    helpStructItem.ErrorButtonVisibility = Visibility.Collapsed;
                    helpStructItem.IsDownloaded = true;
                    helpStructItem.IsChecked = true;

                    ApplyChangesInHelpStructAndOriginalList(helpStructItem);
                }

                if (e.ProgressedHelpBookStatus.SuccessfullyDownloaded
                    && e.ProgressedHelpBookStatus.SuccessfullyProgressed)
                {
                    helpStructItem.ProgressOngoingVisibility = false;
                    helpStructItem.DownloadOngoingVisibility = false;
                    helpStructItem.ExtractOngoingVisibility = false;
                    helpStructItem.ProgressbarVisibility = Visibility.Collapsed;
                    helpStructItem.ErrorButtonVisibility = Visibility.Collapsed;
                    helpStructItem.IsDownloaded = true;
                    helpStructItem.IsChecked = true;
                    helpStructItem.IsUpdateAvailable = false;

                    ApplyChangesInHelpStructAndOriginalList(helpStructItem);

                    SetCorrectStatusFolderCheckboxes();
                }

                if (e.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing != null)
                {
                    helpStructItem.ProgressOngoingVisibility = false;
                    helpStructItem.DownloadOngoingVisibility = false;
                    helpStructItem.ExtractOngoingVisibility = false;
                    helpStructItem.ErrorButtonVisibility = Visibility.Visible;
                    helpStructItem.ProgressbarVisibility = Visibility.Collapsed;
                    helpStructItem.IsDownloaded = false;
                    helpStructItem.IsChecked = true;
                    helpStructItem.ExceptionText = e.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing.Message;

                    ApplyChangesInHelpStructAndOriginalList(helpStructItem);

                    SetCorrectStatusFolderCheckboxes();
                }
            }
        }
        #endregion

        public ICommand OnApplyChangesCommand =>
            _onApplyChangesCommand ?? (_onApplyChangesCommand = new RelayCommand(ApplyChangesClick));
        

        /// <summary>
        /// Builds lists of book names from the displayed tree, then hands them to ApplyChanges on a
        /// thread-pool task. A book that is not downloaded and checked is downloaded. A downloaded
        /// book that is partly checked, which marks an update, is downloaded again. A downloaded
        /// book that is unchecked is deleted. Folders are only traversed. Names are the last
        /// backslash segment of RelativePath and are stored once, so a book under two folders is
        /// processed once.
        /// </summary>
        private void ApplyChangesClick(object button)
        {
            var listOfHelpBooksToDownload = new List<string>();
            var listOfHelpBooksToDelete = new List<string>();

            // Replaced before the lists are built, so progress events from this run match only the
            // items collected now.
            _progressedHelpStructItems = new ObservableCollection<HelpStructItem>();

            // Creates a list of all helpBooks, that should be downloaded or deleted
            void CreateListOfHelpBooks(HelpStructItem helpStructItem)
            {
                var currentHelpBookOrFolderName = helpStructItem.RelativePath.Split('\\').Last();

                if (!helpStructItem.IsDownloaded)
                {
                    if (helpStructItem.IsChecked == true
                        && helpStructItem.HelpItemType == HelpStructItem.ItemType.HelpBook
                        && !listOfHelpBooksToDownload.Contains(currentHelpBookOrFolderName))
                    {
                        listOfHelpBooksToDownload.Add(currentHelpBookOrFolderName);
                    }
                }

                if (helpStructItem.IsDownloaded
                    && helpStructItem.IsChecked == null
                    && helpStructItem.HelpItemType == HelpStructItem.ItemType.HelpBook
                    && !listOfHelpBooksToDownload.Contains(currentHelpBookOrFolderName))
                {
                    listOfHelpBooksToDownload.Add(currentHelpBookOrFolderName);
                }


                if (helpStructItem.IsDownloaded 
                    && helpStructItem.IsChecked == false
                    && helpStructItem.HelpItemType == HelpStructItem.ItemType.HelpBook
                    && !listOfHelpBooksToDelete.Contains(currentHelpBookOrFolderName))
                {
                    listOfHelpBooksToDelete.Add(currentHelpBookOrFolderName);
                }

                foreach (var childHelpStructItem in helpStructItem.HelpStructItemChilds)
                {
                    CreateListOfHelpBooks(childHelpStructItem);
                }
            }

            // Creates a list of all helpBooks and folders, that contain helpBooks, that should be downloaded or deleted
            void CreateListOfHelpBooksAndFoldersForTreeViewUpdate(HelpStructItem helpStructItem)
            {
                var currentHelpBookOrFolderName = helpStructItem.RelativePath.Split('\\').Last();
                if (listOfHelpBooksToDelete.Contains(currentHelpBookOrFolderName) || listOfHelpBooksToDownload.Contains(currentHelpBookOrFolderName))
                {
                    _progressedHelpStructItems.Add(helpStructItem);
                }

                if (helpStructItem.HelpStructItemChilds.Any())
                {
                    foreach (var childHelpStructItem in helpStructItem.HelpStructItemChilds)
                    {
                        // Also collects the folder itself when its Name is in either list; this
                        // check runs once per child.
                        if (listOfHelpBooksToDelete.Contains(helpStructItem.Name) || listOfHelpBooksToDownload.Contains(helpStructItem.Name))
                        {
                            _progressedHelpStructItems.Add(helpStructItem);
                        }

                        CreateListOfHelpBooksAndFoldersForTreeViewUpdate(childHelpStructItem);
                    }
                }
            }

            foreach (var helpStructItem in HelpStruct)
            {
                CreateListOfHelpBooks(helpStructItem);
            }

            foreach (var helpStructItem in HelpStruct)
            {
                CreateListOfHelpBooksAndFoldersForTreeViewUpdate(helpStructItem);
            }

            // Run as a task so the waiting in ApplyChanges does not block the caller.
            Task.Run(() => ApplyChanges(listOfHelpBooksToDelete, listOfHelpBooksToDownload));
        }

        /// <summary>
        /// Disables the controls and runs deletions before downloads. Deletion starts on its own
        /// task, while this thread loops without sleeping until _deletionOngoing is cleared by the
        /// finished handler or a cancel. The cancel state from that phase is kept in
        /// canceledDuringDeletion before the flag is reset, so a cancel during deletion also skips
        /// the downloads. When there is nothing to download,
        /// HelpProgressingFinishedSuccessfullyChanged(true) is called instead.
        /// </summary>
        private void ApplyChanges(List<string> listOfHelpBooksToDelete, List<string> listOfHelpBooksToDownload)
        {
            _progressWasCanceled = false;
            EnableLanguageChange = false;
            EnableCancel = true;
            EnableApplyChanges = false;
            EnableAllCheckboxes(false);

            if (listOfHelpBooksToDelete.Any())
            {
                _deletionOngoing = true;

                Task.Run(() => HelpStandardization.Instance.DeleteLocalHelpBooks(SelectedLanguage, listOfHelpBooksToDelete));

                while (_deletionOngoing)
                {
                    if (_progressWasCanceled)
                    {
                        _deletionOngoing = false;
                    }
                }
            }

            var canceledDuringDeletion = _progressWasCanceled;
            _progressWasCanceled = false;
            EnableLanguageChange = false;
            EnableCancel = true;
            EnableApplyChanges = false;
            EnableAllCheckboxes(false);

            // _progressWasCanceled was just reset, so a cancel counts here only if it arrived
            // after that reset.
            if (listOfHelpBooksToDownload.Any() &&  !canceledDuringDeletion && !_progressWasCanceled)
            {
                HelpStandardization.Instance.InstallHelpBooks(SelectedLanguage, listOfHelpBooksToDownload);
            }
            else
            {
                HelpStandardization.Instance.HelpProgressingFinishedSuccessfullyChanged(true);
            }
        }

        public ICommand OnCancelChangesCommand =>
            _onCancelChangesCommand ?? (_onCancelChangesCommand = new RelayCommand(CancelChangesClick));

        /// <summary>
        /// Asks HelpStandardization to stop and sets the flag that ApplyChanges reads. After 5000
        /// ms, if no new apply run has reset the flag, the finished handler runs directly, so the
        /// controls come back even without a finished event.
        /// </summary>
        private void CancelChangesClick(object button)
        {
            HelpStandardization.Instance.StopProgressAsap();
            _progressWasCanceled = true;

            Task.Run(() =>
            {
                Thread.Sleep(5000);
                if (_progressWasCanceled) HelpProgressFinishedEventHandler(null, null);
            });
        }

        /// <summary>
        /// Sets EnableCheckbox on every item of the displayed tree only, recursing through all
        /// levels.
        /// </summary>
        private void EnableAllCheckboxes(bool value)
        {
            void EnableAllChildCheckBoxes(ObservableCollection<HelpStructItem> helpStructItemChildren)
            {
                foreach (var structItem in helpStructItemChildren)
                {
                    structItem.EnableCheckbox = value;

                    EnableAllChildCheckBoxes(structItem.HelpStructItemChilds);
                }
            }

            foreach (var helpStructItem in HelpStruct)
            {
                helpStructItem.EnableCheckbox = value;
                EnableAllChildCheckBoxes(helpStructItem.HelpStructItemChilds);
            }
        }

        /// <summary>
        /// Set together by InitializeHelpManagement, ApplyChanges and
        /// HelpProgressFinishedEventHandler. Apply and language change are enabled while idle;
        /// cancel is enabled only while a run is active.
        /// </summary>
        public bool EnableApplyChanges
        {
            get => _enableApplyChanges;
            set
            {
                _enableApplyChanges = value;
                OnPropertyChanged("EnableApplyChanges");
            }
        }

        public bool EnableCancel
        {
            get => _enableCancel;
            set
            {
                _enableCancel = value;
                OnPropertyChanged("EnableCancel");
            }
        }

        public bool EnableLanguageChange
        {
            get => _enableLanguageChange;
            set
            {
                _enableLanguageChange = value;
                OnPropertyChanged("EnableLanguageChange");
            }
        }
        #endregion
    }
}
