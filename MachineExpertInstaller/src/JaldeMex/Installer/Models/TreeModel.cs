using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using JaldeMex.BrandIdentity.Controls;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.ViewModels;

namespace JaldeMex.Installer.Models
{
    /// <summary>
    /// One node of the component tree on the feature selection page: a component, or a header or
    /// dummy node that only groups its SubOrdinates. A check by the user runs the page's
    /// ComponentSelection; ChangeSelection sets the check without it.
    /// </summary>
    public class TreeModel : ViewModelBase, ITreeListViewModel
    {
        private readonly FeatureSelectionViewModel _featureSelectionViewModel;
        private bool _isSelected;
        private bool _isInstall;
        private bool _isUninstall;
        private bool _isDependency;
        private Visibility _visibility = Visibility.Visible;

        public TreeModel(TreeModel parent, FeatureSelectionViewModel featureSelectionViewModel)
        {
            Parent = parent;
            _featureSelectionViewModel = featureSelectionViewModel;
            SubOrdinates = new ObservableCollection<TreeModel>();
        }

        public ObservableCollection<TreeModel> SubOrdinates { get; }

        public IEnumerable<ITreeListViewModel> Children => SubOrdinates;

        public ITreeListViewModel Parent { get; set; }

        public string Name { get; set; }

        public string ComponentLabel { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public string Build { get; set; }

        public string Type { get; set; }

        public string LocalOfferCode { get; set; }

        public bool IsDummyNode { get; set; }

        public bool ComponentsCategory { get; set; }

        public bool IsInstalled { get; set; }

        public bool IsSelectable { get; set; }

        public double RequiredSpace { get; set; }

        public InstallModeDto InstallMode { get; set; }

        public List<RequiresEntryDTO> ProductRequirements { get; set; }

        public List<RequiresEntryDTO> ValviliaRequirements { get; set; }

        /// <summary>
        /// Set by the user's check box: the page selects or unselects the component in the facade
        /// and refreshes the whole tree.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
                _featureSelectionViewModel?.ComponentSelection.Execute(this);
            }
        }

        /// <summary>
        /// Shows the selection the facade holds, without selecting anything again.
        /// </summary>
        public bool ChangeSelection
        {
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsInstall
        {
            get => _isInstall;
            set
            {
                _isInstall = value;
                RaisePropertyChanged(nameof(IsInstall));
            }
        }

        public bool IsUninstall
        {
            get => _isUninstall;
            set
            {
                _isUninstall = value;
                RaisePropertyChanged(nameof(IsUninstall));
            }
        }

        public bool IsDependency
        {
            get => _isDependency;
            set
            {
                _isDependency = value;
                RaisePropertyChanged(nameof(IsDependency));
            }
        }

        public Visibility Visibility
        {
            get => _visibility;
            set
            {
                _visibility = value;
                RaisePropertyChanged(nameof(Visibility));
            }
        }
    }
}
