/*
 * Holds one node of a tree of help entries, either a folder or a help book, shown in a tree list
 * view and updated as downloads and extractions run. Each property except Parent raises
 * PropertyChanged with its own name on every set, even when the value is the same. The constructor
 * links a new node into its parent's child collection. Children, enumeration and Clone all work on
 * that same collection. Clone copies a whole subtree and points every copied child's Parent at its
 * copied parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows;
using System.ComponentModel;
using JaldeMex.BrandIdentity.Controls;

namespace HelpStandardizationBrick
{
        /// <summary>
        /// Acts as a tree node through Children and Parent. Enumerating it with foreach yields only
        /// its direct children, not deeper descendants.
        /// </summary>
        public class HelpStructItem : INotifyPropertyChanged, ITreeListViewModel, IEnumerable, ICloneable
        {
            /// <summary>
            /// A new item is a Folder until HelpItemType is set, because the field starts at the
            /// first member.
            /// </summary>
            public enum ItemType
            {
                Folder,
                HelpBook
            }
            private bool _spinnerVisibility;
            private bool _progressOngoingVisibility;
            private bool _downloadOngoingVisibility;
            private bool _extractOngoingVisibility;
            private string _description;
            #region private fields
            private string _exceptionText;
            private ItemType _helpItemType;
            private ObservableCollection<HelpStructItem> _helpStructItemChilds;
            private string _id;
            /// <summary>
            /// Nullable, so it can hold three states. It starts as null, not false.
            /// </summary>
            private bool? _isChecked;
            private bool _isDownloaded;
            private bool _isUpdateAvailable;

            private string _name;
            private int _progressbarValue;
            /// <summary>
            /// The three buttons and the progress bar start Collapsed (an unset field reads as
            /// Collapsed) and the checkbox starts enabled, so a new entry shows none of those
            /// controls until they are set. The visibility fields are typed object so that the
            /// command line, which builds these items under Mono without WPF, never loads the WPF
            /// Visibility type; only the window's getters and setters touch it.
            /// </summary>
            private object _cancelButtonVisibility;
            private bool _enableCheckbox = true;
            private object _errorButtonVisibility;
            private object _pauseButtonVisibility;
            private object _progressbarVisibility;
            /// <summary>
            /// Starts as default(DateTime) until a value is assigned.
            /// </summary>
            private DateTime _published;
            private string _relativePath;
            private long _size;

            #endregion

            /// <summary>
            /// The parent may be null for a root item. A non-null parent gets this item added to
            /// whatever collection its HelpStructItemChilds holds at this moment, so constructing
            /// an item is enough to attach it.
            /// </summary>
            public HelpStructItem(HelpStructItem parent)
            {
                // The child list is created before the item joins the parent's collection. Code
                // that reacts to the parent's collection change therefore never sees a null child
                // list.
                HelpStructItemChilds = new ObservableCollection<HelpStructItem>();
                Parent = parent;
                parent?.HelpStructItemChilds.Add(this);
            }

            public ItemType HelpItemType
            {
                get { return _helpItemType; }
                set
                {
                    _helpItemType = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HelpItemType"));
                }
            }

            public string ExceptionText
            {
                get { return _exceptionText; }
                set
                {
                    _exceptionText = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ExceptionText"));
                }
            }

            public int ProgressbarValue
            {
                get { return _progressbarValue; }
                set
                {
                    _progressbarValue = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressbarValue"));
                }
            }

            public bool EnableCheckbox
            {
                get { return _enableCheckbox; }
                set
                {
                    _enableCheckbox = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnableCheckbox"));
                }
            }

            public Visibility PauseButtonVisibility
            {
                // An unset field falls back to Collapsed. The cast unboxes the stored Visibility.
                get { return (Visibility)(_pauseButtonVisibility ?? Visibility.Collapsed); }
                set
                {
                    _pauseButtonVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PauseButtonVisibility"));
                }
            }

            public bool SpinnerVisibility
            {
                get { return _spinnerVisibility; }
                set
                {
                    _spinnerVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SpinnerVisibility"));
                }
            }

            /// <summary>
            /// A download or deletion of this item is running. A bool, like SpinnerVisibility.
            /// </summary>
            public bool ProgressOngoingVisibility
            {
                get { return _progressOngoingVisibility; }
                set
                {
                    _progressOngoingVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressOngoingVisibility"));
                }
            }

            /// <summary>
            /// The running step is the download. A bool, like SpinnerVisibility.
            /// </summary>
            public bool DownloadOngoingVisibility
            {
                get { return _downloadOngoingVisibility; }
                set
                {
                    _downloadOngoingVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DownloadOngoingVisibility"));
                }
            }

            /// <summary>
            /// The running step is the extraction or deletion. A bool, like SpinnerVisibility.
            /// </summary>
            public bool ExtractOngoingVisibility
            {
                get { return _extractOngoingVisibility; }
                set
                {
                    _extractOngoingVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ExtractOngoingVisibility"));
                }
            }

            public Visibility CancelButtonVisibility
            {
                get { return (Visibility)(_cancelButtonVisibility ?? Visibility.Collapsed); }
                set
                {
                    _cancelButtonVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CancelButtonVisibility"));
                }
            }

            public Visibility ErrorButtonVisibility
            {
                get { return (Visibility)(_errorButtonVisibility ?? Visibility.Collapsed); }
                set
                {
                    _errorButtonVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ErrorButtonVisibility"));
                }
            }

            public Visibility ProgressbarVisibility
            {
                get { return (Visibility)(_progressbarVisibility ?? Visibility.Collapsed); }
                set
                {
                    _progressbarVisibility = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ProgressbarVisibility"));
                }
            }

            public string Name
            {
                get { return _name; }
                set
                {
                    _name = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
                }
            }

            public string Description
            {
                get { return _description; }
                set
                {
                    _description = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Description"));
                }
            }

            public string RelativePath
            {
                get { return _relativePath; }
                set
                {
                    _relativePath = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RelativePath"));
                }
            }

            public string Id
            {
                get { return _id; }
                set
                {
                    _id = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Id"));
                }
            }

            public DateTime Published
            {
                get { return _published; }
                set
                {
                    _published = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Published"));
                }
            }

            public long Size
            {
                get { return _size; }
                set
                {
                    _size = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Size"));
                }
            }

            public bool IsUpdateAvailable
            {
                get { return _isUpdateAvailable; }
                set
                {
                    _isUpdateAvailable = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsUpdateAvailable"));
                }
            }

            public bool IsDownloaded
            {
                get { return _isDownloaded; }
                set
                {
                    _isDownloaded = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsDownloaded"));
                }
            }

            public bool? IsChecked
            {
                get { return _isChecked; }
                set
                {
                    _isChecked = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
                }
            }

            /// <summary>
            /// Replacing the collection does not change the Parent of any item in the old or the
            /// new collection. Only the constructor and Clone set Parent.
            /// </summary>
            public ObservableCollection<HelpStructItem> HelpStructItemChilds
            {
                get { return _helpStructItemChilds; }
                set
                {
                    _helpStructItemChilds = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HelpStructItemChilds"));
                }
            }

            /// <summary>
            /// Makes a deep copy of this node and all of its descendants. For example, cloning a
            /// folder that holds two books gives a new folder with two new books, whose Parent is
            /// the new folder. The top clone keeps the original's Parent but is not added to that
            /// parent's collection.
            /// </summary>
            public object Clone()
            {
                // MemberwiseClone copies every field shallowly, so the clone at first shares the
                // original's child collection.
                var clone = (HelpStructItem)MemberwiseClone();
                // Gives the clone its own list before any children are added. Without this, each
                // Add in the loop would go into the original's collection.
                clone.HelpStructItemChilds = new ObservableCollection<HelpStructItem>();
                foreach (var helpStructItemChild in HelpStructItemChilds)
                {
                    // The recursive call copies the child's whole subtree in the same way.
                    var childClone = (HelpStructItem)helpStructItemChild.Clone();
                    // The child's memberwise copy still points at the original parent, so it is
                    // repointed here.
                    childClone.Parent = clone;
                    clone.HelpStructItemChilds.Add(childClone);
                }
                return clone;
            }

            /// <summary>
            /// This is the non-generic enumerator, so items come out as object. It walks the same
            /// collection that Children returns.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return Children.GetEnumerator();
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Keeps Children out of designer serialization. The blank line does not matter; the
            /// attribute still applies to the property below.
            /// </summary>
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]

            public IEnumerable<ITreeListViewModel> Children
            {
                get
                {
                    // Returns the live ObservableCollection, which covariance lets pass as
                    // IEnumerable<ITreeListViewModel>. No copy is made, so later additions show
                    // through.
                    return HelpStructItemChilds;
                }
            }
            /// <summary>
            /// Changing Parent raises no PropertyChanged. It is typed as the interface, so any
            /// ITreeListViewModel can be assigned here.
            /// </summary>
            public ITreeListViewModel Parent { get; set; }        
    }

}
