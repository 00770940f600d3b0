/*
 * Drives an add-on selection screen. It builds a two-level tree of add-on packages and their child
 * components, lets the user mark packages for install or uninstall, and hands the chosen package
 * labels to the component service. Loading runs through the ControlLoaded command into
 * UserControlLoaded on a background task. That path calls CreateTreeView and then
 * UpdateTreeViewStatus, which needs the nodes that CreateTreeView has just built. Selection
 * changes flow through UpdateSelection into UpdateNextBtnStatusNew, which updates the Next button,
 * the required space and the status label. Every step reads and replaces the shared
 * AddOnTreeNodesNew collection, and most steps index the product dictionary by
 * SelectedVersion.ProductLabel, so they need a selected version.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Logging;
using JaldeMex.BrandIdentity.Controls;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Product;
using SoMachineWebInstaller.Helper;
using SoMachineWebInstaller.Models;
using SoMachineWebInstaller.Translations;
using Path = System.IO.Path;

namespace SoMachineWebInstaller.ViewModels
{
    public class AddOnViewModel : StateViewModel
    {
        private ObservableCollection<TreeListViewModel> _addOnTreeNodesNew;
        /// <summary>
        /// Guard for NewComponentSelectionChanged, so a call that arrives while UpdateSelection is
        /// still running does not start a second pass.
        /// </summary>
        private bool _isUpdating;
        private ObservableCollection<TreeListViewModel> _selectedNodeNew;
        private bool _isBusy;
        private bool _isDeleteBtnEnable;
        private readonly DatabaseBaseService _databaseService;
        private readonly ComponentService _componentService;
        private readonly IProductHandler _productHandler;
        private readonly IProductService _productService;
        private bool _enableImportFromFile;
        /// <summary>
        /// Net space in units of 1024³ of the source size, as summed by CalculateRequiredSpace; it
        /// goes negative when uninstalls outweigh installs.
        /// </summary>
        private double _selectedValviliaRequiredSpace;
        /// <summary>
        /// An empty string means there is no external file to import when the control loads;
        /// UpdateExternalComponentPath sets it.
        /// </summary>
        private string _externalComponentPath = string.Empty;

        private RelayCommand<object> _selectionChanged;
        private RelayCommand<object> _deleteFile;
        private RelayCommand<object> _userControlLoaded;
        private RelayCommand<object> _loadContainerValviliaFromFile;
        
        public AddOnViewModel(IProductService productService, IProductHandler productHandler, ComponentService componentService, DatabaseBaseService databaseService)
        {
            ShowNavigationView = true;
            _databaseService = databaseService;
            _productHandler = productHandler;
            _componentService = componentService;
            _productService = productService;
            NextBtnContent = SharedStrings.StartInstallationOrUninstallation;
        }

        /// <summary>
        /// Runs on a background task, so the property setters below raise their change
        /// notifications from that thread.
        /// </summary>
        private void UserControlLoaded(object obj)
        {
            Task.Factory.StartNew(() =>
            {
                SelectedNodeNew = new ObservableCollection<TreeListViewModel>();
                IsBusy = true;
                IsDeleteBtnEnable = false;
                // With a product already selected, the tree is built from the existing data and
                // nothing is imported.
                if (_productService.SelectedProduct != null)
                {
                    CreateTreeView();
                    UpdateTreeViewStatus();
                    IsBusy = false;
                    ChangeEnableStatus(true);
                    return;
                }
                if (_externalComponentPath != string.Empty)
                {
                    // A path set on load is imported with the minimum product requirement check
                    // switched on.
                    var resposne = ImportExternalComponent(_externalComponentPath, true);
                    resposne.ContinueWith(output =>
                    {
                        // If no version label is selected once the import has finished, the screen
                        // falls back to the landing state.
                        if (_productService.SelectedVersion?.ProductLabel != null)
                        {

                            // ImportExternalComponent already rebuilds the tree when it succeeds,
                            // so the tree is rebuilt here only after a failed import.
                            if (!resposne.Result.Response)
                            {
                                CreateTreeView();
                                UpdateTreeViewStatus();
                            }

                        }
                        else
                        {
                            StateService.SwitchState<LandingViewModel>();
                        }
                        IsBusy = false;
                        ChangeEnableStatus(true);
                    });
                }
                else
                {
                    // Without a product or a path there is nothing to show, so only the busy state
                    // is released.
                    IsBusy = false;
                    ChangeEnableStatus(true);
                }
            }
            );
        }

        public ObservableCollection<TreeListViewModel> AddOnTreeNodesNew
        {
            get { return _addOnTreeNodesNew; }
            set
            {
                    _addOnTreeNodesNew = value;
                    RaisePropertyChanged("AddOnTreeNodesNew");
            }
        }

        private void CreateTreeView()
        {
            var addOnTreeNodes = new List<TreeListViewModel>();
            // Parents stored in the database for the selected product are listed first, followed
            // by those carried in the selected package.
            var parentAddonFromDb = _databaseService.GetParentAddons(_productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel]);
            var parentAddonFromSelectedPackage = _productService.AddOnComponentList;

            foreach (var parentAddon in parentAddonFromDb)
            {
                var node = CreateTreeNode(parentAddon);
                // Because database entries are added first, a label found in both sources keeps
                // the database node, and the package entry is skipped.
                if (IsTreeNodeExisting(node.Label, addOnTreeNodes)) continue;
                addOnTreeNodes.Add(node);
                // Children are built only after the parent is added, because CreateChildTreeNodes
                // finds the parent in this list by label with First, which throws when nothing
                // matches.
                addOnTreeNodes.Last().Children = CreateChildTreeNodes(addOnTreeNodes.Last().Label, _databaseService.GetChildContainerComponents(addOnTreeNodes.Last().Label), addOnTreeNodes);
            }

            foreach (var parentAddon in parentAddonFromSelectedPackage)
            {
                var node = CreateTreeNode(parentAddon);
                if (IsTreeNodeExisting(node.Label, addOnTreeNodes)) continue;
                addOnTreeNodes.Add(node);
                addOnTreeNodes.Last().Children = CreateChildTreeNodes(addOnTreeNodes.Last().Label, parentAddon.AddOnComponentList, addOnTreeNodes);
            }

            // A single assignment at the end publishes the complete tree in one change
            // notification.
            AddOnTreeNodesNew = new ObservableCollection<TreeListViewModel>(addOnTreeNodes);
        }

        /// <summary>
        /// The label is the Valvilia file name without its extension, so pkg.valvilia gives pkg.
        /// The manifest size is divided by 1024 three times, so 536870912 becomes 0.5.
        /// </summary>
        private TreeListViewModel CreateTreeNode(AddOnDTO component)
        {
            return new TreeListViewModel(component.ContainerComponent.Manifest.Name, component.ContainerComponent.Manifest?.XmlVersion, component.ContainerComponent.Manifest?.XmlBuild,
                Path.GetFileNameWithoutExtension(component.ContainerComponent.Manifest.ValviliaFile.File), component.ContainerComponent.Manifest?.Description.DefaultValue,
                component.ContainerComponent.Manifest?.Requirements, Convert.ToDouble(component.ContainerComponent.Manifest?.ValviliaFile.Size) / 1024 / 1024 / 1024, new List<TreeListViewModel>(), new TreeListViewModel());
        }

        /// <summary>
        /// The label is taken as stored, and the float literals keep the size fractional, so
        /// 268435456 gives 0.25 and not 0.
        /// </summary>
        private TreeListViewModel CreateTreeNode(ComponentDTO component)
        {
            return new TreeListViewModel(component.Name, component.Manifest?.XmlVersion, component.Manifest?.XmlBuild, component.Label,
                component.Manifest?.Description.DefaultValue, component.Manifest?.Requirements, component.UncompressedSize / 1024f / 1024f / 1024f, new List<TreeListViewModel>(), new TreeListViewModel());
        }

        /// <summary>
        /// A null or empty label is never reported as a duplicate, so every unlabelled node is
        /// added.
        /// </summary>
        private bool IsTreeNodeExisting(string componentLabel, List<TreeListViewModel> addOnTreeNodes)
        {
            if (string.IsNullOrEmpty(componentLabel))
            {
                return false;
            }

            if (addOnTreeNodes.Count(x => x.Label == componentLabel) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each child gets the parent node, found by its label, as its parent reference; an empty
        /// collection gives an empty list.
        /// </summary>
        private List<TreeListViewModel> CreateChildTreeNodes(string componentLabel, IReadOnlyCollection<ComponentDTO> childComponents, List<TreeListViewModel> addOnTreeNodes)
        {
            var childTreeViewNodes = new List<TreeListViewModel>();
            if (childComponents.Count > 0)
            {
                foreach (var childComponent in childComponents)
                {
                    childTreeViewNodes.Add(new TreeListViewModel(childComponent.Manifest?.Name, childComponent.Manifest?.XmlVersion, childComponent.Manifest?.XmlBuild, childComponent.Label,
                     childComponent.Manifest?.Description.DefaultValue, childComponent.Manifest?.Requirements, childComponent.UncompressedSize / 1024f / 1024f / 1024f, new List<TreeListViewModel>(), addOnTreeNodes.First(x => x.Label == componentLabel)));
                }
            }
            return childTreeViewNodes;
        }

        /// <summary>
        /// Same as the ComponentDTO overload, but the data comes from package manifests, and the
        /// label and size come from the Valvilia file entry.
        /// </summary>
        private List<TreeListViewModel> CreateChildTreeNodes(string componentLabel, IReadOnlyCollection<ComponentManifestDTO> childComponents, List<TreeListViewModel> addOnTreeNodes)
        {
            var childTreeViewNodes = new List<TreeListViewModel>();
            if (childComponents.Count > 0)
            {
                foreach (var childComponent in childComponents)
                {
                    childTreeViewNodes.Add(new TreeListViewModel(childComponent.Name, childComponent.XmlVersion, childComponent.XmlBuild, Path.GetFileNameWithoutExtension(childComponent.ValviliaFile.File),
                     childComponent.Description.DefaultValue, childComponent.Requirements, Convert.ToDouble(childComponent.ValviliaFile.Size) / 1024 / 1024 / 1024, new List<TreeListViewModel>(), addOnTreeNodes.First(x => x.Label == componentLabel)));
                }
            }
            return childTreeViewNodes;
        }

        private void NewComponentSelectionChanged(object obj)
        {
            // A clicked list node replaces the selection with a single-element collection, and the
            // delete button is then checked against it.
            if (obj is ListNode listNode)
            {
                SelectedNodeNew = new ObservableCollection<TreeListViewModel>() { (TreeListViewModel)listNode.AssociatedNode };
                ChangeDeleteBtnVisibility();
            }

            // UpdateSelection runs even when the argument is not a ListNode, so any selection
            // event recomputes the child flags.
            if (!_isUpdating)
            {
                _isUpdating = true;
                UpdateSelection();
                _isUpdating = false;
            }
        }

        public ObservableCollection<TreeListViewModel> SelectedNodeNew
        {
            get { return _selectedNodeNew; }
            set
            {

                _selectedNodeNew = value;
                RaisePropertyChanged("SelectedNodeNew");
            }
        }

        /// <summary>
        /// Derives each child's IsSelected, Install and Uninstall flags from its parent. Parents
        /// marked for install pass on all three flags. Parents marked for uninstall pass them on
        /// only to installed children that no other package still needs. In every other case the
        /// child's flags are cleared.
        /// </summary>
        private void UpdateSelection()
        {
            var addOnTreeViewNodes = AddOnTreeNodesNew;

            foreach (var parentAddOnTreeNode in addOnTreeViewNodes)
            {
                foreach (TreeListViewModel childTreeNode in parentAddOnTreeNode.Children)
                {
                    var isSelected = false;
                    var install = false;
                    var uninstall = false;

                    if (parentAddOnTreeNode.Install)
                    {
                        isSelected = parentAddOnTreeNode.IsSelected;
                        install = parentAddOnTreeNode.Install;
                        uninstall = parentAddOnTreeNode.Uninstall;
                    }
                    else if (parentAddOnTreeNode.Uninstall && childTreeNode.IsInstalled)
                    {
                        install = parentAddOnTreeNode.Install;

                        // This lists the other packages that also contain this component, leaving
                        // out the parent's own label.
                        var otherPackages = _componentService.GetPackagesWhichContainsComponent(childTreeNode.Label, childTreeNode.ComponentName)
                                .Where(x => x != parentAddOnTreeNode.Label).ToList();

                        if (otherPackages.Count == 0)
                        {
                            isSelected = parentAddOnTreeNode.IsSelected;
                            uninstall = parentAddOnTreeNode.Uninstall;
                        }
                        else
                        {
                            var uninstalledPackages = 0;
                            foreach (var otherPackageLabel in otherPackages)
                            {
                                // An other package counts as released when its tree node is not
                                // installed, or is installed but marked for uninstall. A label
                                // with no node in the tree is not counted, so it blocks the
                                // uninstall.
                                if (addOnTreeViewNodes.Count(x => x.Label == otherPackageLabel && (!x.IsInstalled || (x.IsInstalled && x.Uninstall))) > 0)
                                {
                                    uninstalledPackages++;
                                }
                            }

                            // Example: component C sits in P and also in Q, and Q is installed but
                            // not marked for uninstall. The count is then 0 of 1, so C keeps all
                            // three flags false.
                            if (uninstalledPackages == otherPackages.Count)
                            {
                                isSelected = parentAddOnTreeNode.IsSelected;
                                uninstall = parentAddOnTreeNode.Uninstall;
                            }
                        }
                    }

                    childTreeNode.IsSelected = isSelected;
                    childTreeNode.Install = install;
                    childTreeNode.Uninstall = uninstall;
                }
            }

            // The same instance is assigned back to raise a change notification, so the bindings
            // refresh the changed child flags.
            AddOnTreeNodesNew = addOnTreeViewNodes;
            UpdateNextBtnStatusNew();
        }

        /// <summary>
        /// Copies the installed state from the selected product's component list onto the tree
        /// nodes, and copies each parent's Install and Uninstall flags onto its children.
        /// </summary>
        private void UpdateTreeViewStatus()
        {
            foreach (var parentAddOnTreeNode in AddOnTreeNodesNew)
            {
                // A parent with no matching component in the product keeps whatever IsInstalled
                // value it already had.
                if (_productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components.Count(x => x.Label == parentAddOnTreeNode.Label) > 0)
                {
                    parentAddOnTreeNode.IsInstalled = _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components
                        .First(x => x.Label == parentAddOnTreeNode.Label).IsInstalled;
                }

                if (!parentAddOnTreeNode.Children.Any())
                {
                    continue;
                }

                foreach (var item in parentAddOnTreeNode.Children)
                {
                    var childTreeNode = (TreeListViewModel)item;
                    // A child is only ever set to installed here and is never reset to false, so a
                    // stale true survives a rebuild that reuses the node.
                    if (_productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components
                            .Count(x => x.Label == childTreeNode.Label) > 0
                        && _productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel].Components
                            .First(x => x.Label == childTreeNode.Label).IsInstalled)
                    {
                        childTreeNode.IsInstalled = true;
                    }

                    childTreeNode.Install = parentAddOnTreeNode.Install;
                    childTreeNode.Uninstall = parentAddOnTreeNode.Uninstall;
                }
            }
        }

        /// <summary>
        /// Only parent nodes are counted. With two parents marked install and one marked uninstall,
        /// the label ends in "2 / 1".
        /// </summary>
        private void UpdateNextBtnStatusNew()
        {
            var addOnTreeNodes = AddOnTreeNodesNew;

            var installedAddOns = 0;
            var uninstalledAddOns = 0;
            foreach (var addOnComponent in addOnTreeNodes)
            {
                if (addOnComponent.Install)
                {
                    installedAddOns++;
                }

                if (addOnComponent.Uninstall)
                {
                    uninstalledAddOns++;
                }
            }

            // Both branches set the same space and label text; they differ only in whether Next is
            // enabled.
            if (installedAddOns > 0 || uninstalledAddOns > 0)
            {
                EnableNextBtn = true;
                SelectedSecosRequiredSpace = CalculateRequiredSpace();
                WaitLabelStatus = AddOnStrings.NumberSelectedAddOns + " " + installedAddOns + " / " + uninstalledAddOns;
            }
            else
            {

                EnableNextBtn = false;
                SelectedSecosRequiredSpace = CalculateRequiredSpace();
                WaitLabelStatus = AddOnStrings.NumberSelectedAddOns + " " + installedAddOns + " / " + uninstalledAddOns;
            }
        }

        /// <summary>
        /// Installs add to the total and uninstalls subtract from it, counting parent nodes only.
        /// Installing 1.5 and uninstalling 0.5 gives 1.0.
        /// </summary>
        public double CalculateRequiredSpace()
        {
            double requiredSpace = 0;
            foreach (var treeNode in AddOnTreeNodesNew)
            {
                if (treeNode.Install)
                    requiredSpace = requiredSpace + treeNode.RequiredSpace;
                if (treeNode.Uninstall)
                    requiredSpace = requiredSpace - treeNode.RequiredSpace;
            }

            return requiredSpace;
        }

        /// <summary>
        /// Delete is offered only for a selected node that is not installed and whose label is
        /// among the database parent add-ons. Children and package-only add-ons therefore cannot be
        /// deleted.
        /// </summary>
        private void ChangeDeleteBtnVisibility()
        {
            IsDeleteBtnEnable = false;
            if (SelectedNodeNew == null || SelectedNodeNew[0] == null || SelectedNodeNew[0].IsInstalled)
            {
                return;
            }

            if (_databaseService.GetParentAddons(_productHandler.AvailableProducts.Products[_productService.SelectedVersion.ProductLabel]).Count(x => x.Label == SelectedNodeNew[0].Label) == 0)
            {
                return;
            }

            IsDeleteBtnEnable = true;
        }

        private void DeleteAddOnNew(object obj)
        {
            // This repeats the installed check from ChangeDeleteBtnVisibility, but not the
            // database membership check.
            if (SelectedNodeNew == null || SelectedNodeNew[0] == null || SelectedNodeNew[0].IsInstalled)
            {
                return;
            }

            _componentService.DeleteAddOn(_productService.SelectedVersion.ProductLabel, SelectedNodeNew[0].Label);
            PopUp.Info(AddOnStrings.AddonFileDeleted, MessageBoxOption.Ok, PopUpType.MessageBox);

            // After the deletion the tree is rebuilt and the installed state reapplied, in the
            // same order as on load.
            CreateTreeView();
            UpdateTreeViewStatus();
            IsDeleteBtnEnable = false;
        }

        public double SelectedSecosRequiredSpace
        {
            get { return _selectedValviliaRequiredSpace; }
            set
            {
                _selectedValviliaRequiredSpace = value;
                RaisePropertyChanged("SelectedSecosRequiredSpace");
            }
        }

        public bool EnableImportFromFileOption
        {
            get { return _enableImportFromFile; }
            set
            {
                _enableImportFromFile = value;
                RaisePropertyChanged("EnableImportFromFileOption");
            }
        }

        /// <summary>
        /// Recomputed on each read as the free space of the C drive, in the string form that
        /// Utility returns.
        /// </summary>
        public string AvailableFreeSpace
        {
            get { return Utility.GetTotalFreeSpace("C:\\"); }
        }

        public bool IsDeleteBtnEnable
        {
            get { return _isDeleteBtnEnable; }
            set
            {
                _isDeleteBtnEnable = value;
                RaisePropertyChanged("IsDeleteBtnEnable");
            }
        }

        /// <summary>
        /// Runs the service import on a background task. It shows the service's message when the
        /// import fails and rebuilds the tree when it succeeds. The result is returned so callers
        /// can chain work after it with ContinueWith.
        /// </summary>
        private Task<Result> ImportExternalComponent(string path, bool checkIfMinProductReqFullFilledOrNot)
        {
            return Task<Result>.Factory.StartNew(() =>
            {
                var resposne = _componentService.ImportExternalComponent(path, checkIfMinProductReqFullFilledOrNot);
                if (!resposne.Response)
                {
                    PopUp.Info(resposne.Output, MessageBoxOption.Ok, PopUpType.MessageBox);
                }
                else
                {
                    CreateTreeView();
                    UpdateTreeViewStatus();
                }
                return resposne;
            });
        }

        public RelayCommand<object> SelectionChanged
        {
            // The command is created on first read and cached; the setter can replace it.
            get { return _selectionChanged ?? (_selectionChanged = new RelayCommand<object>(NewComponentSelectionChanged, false)); }
            set { _selectionChanged = value; }
        }

        public RelayCommand<object> DeleteFile
        {
            get { return _deleteFile ?? (_deleteFile = new RelayCommand<object>(DeleteAddOnNew, false)); }
            set { _deleteFile = value; }
        }

        /// <summary>
        /// Setting the flag also switches the Back and import options through ChangeEnableStatus,
        /// and that call always leaves Next disabled.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set 
            {
                _isBusy = value;
                if (_isBusy)
                {
                    ChangeEnableStatus(false);
                }
                else
                {
                    ChangeEnableStatus(true);
                }
                RaisePropertyChanged("IsBusy"); }
        }

        public RelayCommand<object> ControlLoaded
        {
            get { return _userControlLoaded ?? (_userControlLoaded = new RelayCommand<object>(UserControlLoaded, false)); }
            set { _userControlLoaded = value; }
        }

        protected override void NavigateNext()
        {
            // Next is disabled before the work starts and is not enabled again in this method.
            base.EnableNextBtn = false;
            var installableAddOns = new List<string>();
            var uninstallableAddOns = new List<string>();
            
            // Only parent labels are collected; child flags are not passed on from here.
            foreach (var addOnComponent in AddOnTreeNodesNew)
            {
                if (addOnComponent.Install)
                {
                    installableAddOns.Add(addOnComponent.Label);
                }

                if (addOnComponent.Uninstall)
                {
                    uninstallableAddOns.Add(addOnComponent.Label);
                }
            }

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The add-on work runs on a background task. Only failures are handled here:
                    // they are logged, shown to the user and followed by a switch to the recovery
                    // state.
                    _componentService.ExecuteAddOns(installableAddOns, uninstallableAddOns);
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.ToString());
                    PopUp.Error(SharedStrings.InstallationWasNotSuccessful + " " + ex.Message, MessageBoxOption.Ok, PopUpType.MessageBox);
                    StateService.SwitchState<RecoveryComponentViewModel>();
                }
            });
        }

        /// <summary>
        /// Removes this type's registration from the SimpleIoc default container and clears the
        /// service's selection for the current label, which may be null.
        /// </summary>
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<AddOnViewModel>();
            _componentService.CleanUpSelection(_productService.SelectedVersion?.ProductLabel);
        }

        /// <summary>
        /// Next is always disabled here whatever the status; only UpdateNextBtnStatusNew turns it
        /// back on.
        /// </summary>
        private void ChangeEnableStatus(bool status)
        {
            EnableBackBtn = status;
            EnableNextBtn = false;
            EnableImportFromFileOption = status;
        }

        /// <summary>
        /// Opens a file dialog for .valvilia files and imports the chosen file with the requirement
        /// check switched off. The busy state is cleared once the import finishes, or straight away
        /// if the dialog is cancelled.
        /// </summary>
        private void FromFile(object obj)
        {
            IsBusy = true;
            var openFileDialog = new OpenFileDialog { DefaultExt = ".valvilia", Filter = "VALVILIA files|*.valvilia" };

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                ImportExternalComponent(openFileDialog.FileName, false).ContinueWith(output =>
                {
                    IsBusy = false;
                });
            }
            else
            {
                IsBusy = false;
            }
        }

        public RelayCommand<object> LoadContainerValviliaFromFile
        {
            get { return _loadContainerValviliaFromFile ?? (_loadContainerValviliaFromFile = new RelayCommand<object>(FromFile, false)); }
            set { _loadContainerValviliaFromFile = value; }
        }

        /// <summary>
        /// The path takes effect only if it is set before the ControlLoaded command runs, because
        /// the import happens there.
        /// </summary>
        public void UpdateExternalComponentPath(string externalComponentPath)
        {
            _externalComponentPath = externalComponentPath;
        }
    }
}
