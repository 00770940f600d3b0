/*
 * Tracks which components of an installer product are to be installed or uninstalled as the user
 * selects or clears them. The public methods first resolve a product. They then set the IsInstall,
 * IsUninstall and IsDependency flags on its ComponentInfo entries, and the marking helpers call
 * ResetActions on a component before flagging it again. Components that share a Name are versions
 * of one component, and unless their InstallMode is IgnoreVersion the installation path keeps one
 * of them, picked by the user or by highest version. Selecting a component also selects its
 * required components, its container and, recursively, its contained components. Dependency flags
 * are recomputed by scanning the requirement lists of every active component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Manifest;
using ValviliaPackage = JaldeMex.Installer.Manifest.ValviliaPackage;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    /// Keeps the product of the latest entry call in _product, so the private helpers that read it
    /// work on whatever product was passed last.
    /// </summary>
    public class ComponentSelectionHandler
    {
        /// <summary>
        /// Set by both UpdateComponentStatus overloads and by
        /// AutoSelectInstalledComponentsDependencies; read by
        /// IsComponentWithSpecifiedLabelInstalled and GetAllComponentsWithSpecifiedName instead of
        /// a product parameter.
        /// </summary>
        private InstallerProductConfiguration _product;
        /// <summary>
        /// Supplies the AvailableProducts lookup by label and the IsPrerequisite test; each method
        /// that finds a product by label reads it.
        /// </summary>
        private readonly IProductHandler _productHandler;

        /// <summary>
        /// Leaves _productHandler unset; of the public methods only the two UpdateComponentStatus
        /// overloads never read it.
        /// </summary>
        public ComponentSelectionHandler()
        {
        }

        public ComponentSelectionHandler(IProductHandler productHandler)
        {
            _productHandler = productHandler;
        }

        /// <summary>
        /// The component is found by label with First, so an unknown label throws
        /// InvalidOperationException; isSelected picks the install or the uninstall path.
        /// </summary>
        public void UpdateComponentStatus(InstallerProductConfiguration product,
             string selectedComponentLabel, string requiredComponentLabel, bool isSelected, bool useLatestVersionComponents)
        {
            // Must be stored before the helpers run, because they read _product rather than the
            // parameter.
            _product = product;
            var selectedComponent =
                _product.Components.First(c => c.Label == selectedComponentLabel);

            if (isSelected)
            {
                UpdateComponentStatusForInstallation(selectedComponent, useLatestVersionComponents);
            }
            else
            {
                UpdateComponentStatusForUninstallation(selectedComponent);
            }
        }

        /// <summary>
        /// Already installed: when not taking latest versions, every version of the name is reset
        /// (or only this one for IgnoreVersion), which drops any pending switch and keeps the
        /// installed copy; with latest versions nothing changes. Not installed: single-instance
        /// components with no installed or pending sibling are simply marked; otherwise either the
        /// highest version wins or the chosen one replaces its installed siblings.
        /// </summary>
        private void UpdateComponentStatusForInstallation(ComponentInfo selectedComponent, bool useLatestVersionComponents)
        {
            // Only the IsInstalled flag of the exact label is checked; pending actions and other
            // versions of the name do not count.
            if (IsComponentWithSpecifiedLabelInstalled(selectedComponent.Label))
            {
                // Example: an installed Default-mode component chosen with
                // useLatestVersionComponents false resets all its versions, so a newer sibling
                // that was marked IsInstall loses that flag.
                if (selectedComponent.InstallMode != ValviliaPackage.InstallMode.IgnoreVersion && !useLatestVersionComponents)
                {
                    ResetActionsOfAllComponentsWithSpecifiedName(selectedComponent.Name);
                }
                else if (!useLatestVersionComponents)
                {
                    selectedComponent.ResetActions();
                }
            }
            else
            {
                if (CanOnlyOneComponentInstanceBeInstalled(selectedComponent))
                {
                    if (GetAllInstalledOrMarkedForInstallationComponentsWithSpecifiedName(_product, selectedComponent.Name).Count == 0)
                    {
                        MarkComponentForInstallationIfItIsNotInstalled(selectedComponent);
                    }
                    else
                    {
                        if (useLatestVersionComponents)
                        {
                            // With latest versions the chosen label can lose: whichever version of
                            // the name compares highest is the one marked, even if it is not
                            // selectedComponent.
                            MarkForInstallationComponentWithLatestVersion(selectedComponent.Name);
                        }
                        else
                        {
                            MarkSelectedComponentForInstallation(selectedComponent);
                        }
                    }
                }
                else
                {
                    MarkComponentForInstallationIfItIsNotInstalled(selectedComponent);
                }
            }
        }


        /// <summary>
        /// Unless versions may coexist, all versions of the name are reset first so a pending
        /// install of a sibling is dropped; a selected component that is not installed then ends
        /// with no action at all.
        /// </summary>
        private void UpdateComponentStatusForUninstallation(ComponentInfo selectedComponent)
        {
            if (selectedComponent.InstallMode != ValviliaPackage.InstallMode.IgnoreVersion)
            {
                ResetActionsOfAllComponentsWithSpecifiedName(selectedComponent.Name);
            }

            MarkComponentForUninstallationIfItIsInstalled(selectedComponent);
        }

        private void ResetActionsOfAllComponentsWithSpecifiedName(string componentName)
        {
            var allComponentsWithSpecifiedName = GetAllComponentsWithSpecifiedName(componentName);

            foreach (var component in allComponentsWithSpecifiedName)
            {
                component.ResetActions();
            }
        }

        /// <summary>
        /// Leaves the chosen version as the only one kept: it is marked for install if missing, and
        /// every other version, compared by reference, is marked for uninstall if installed or
        /// otherwise just reset.
        /// </summary>
        private void MarkSelectedComponentForInstallation(ComponentInfo selectedComponent)
        {
            MarkComponentForInstallationIfItIsNotInstalled(selectedComponent);

            var allComponentsWithSpecifiedName = GetAllComponentsWithSpecifiedName(selectedComponent.Name);

            foreach (var component in allComponentsWithSpecifiedName)
            {
                if (component != selectedComponent)
                {
                    MarkComponentForUninstallationIfItIsInstalled(component);
                }
            }
        }
        
        /// <summary>
        /// Walks the versions in product order, keeping the best so far. Example: A 1.0 installed,
        /// B 2.0, C 1.5: A is kept, B beats A so A is marked uninstall and B install, C loses to B
        /// and is reset. The first entry is the starting point whatever its install state.
        /// </summary>
        private void MarkForInstallationComponentWithLatestVersion(string componentName)
        {
            var allComponentsWithSpecifiedName = GetAllComponentsWithSpecifiedName(componentName);
            if (allComponentsWithSpecifiedName.Count == 0)
            {
                return;
            }

            var installedComponent = allComponentsWithSpecifiedName[0];
            MarkComponentForInstallationIfItIsNotInstalled(installedComponent);

            for (var i = 1; i < allComponentsWithSpecifiedName.Count; i++)
            {
                if (IsSelectedComponentVersionGreaterThanInstalledComponent(allComponentsWithSpecifiedName[i], installedComponent))
                {
                    MarkComponentForUninstallationIfItIsInstalled(installedComponent);
                    MarkComponentForInstallationIfItIsNotInstalled(allComponentsWithSpecifiedName[i]);
                    installedComponent = allComponentsWithSpecifiedName[i];
                }
                else
                {
                    MarkComponentForUninstallationIfItIsInstalled(allComponentsWithSpecifiedName[i]);
                }
            }
        }

        /// <summary>
        /// The reset clears a pending uninstall first, so an installed component ends with no
        /// action, that is, it stays as it is.
        /// </summary>
        private void MarkComponentForInstallationIfItIsNotInstalled(ComponentInfo component)
        {
            component.ResetActions();

            if (!component.IsInstalled)
            {
                component.IsInstall = true;
            }
        }

        /// <summary>
        /// The reset clears a pending install first, so a component that is not installed ends with
        /// no action.
        /// </summary>
        private void MarkComponentForUninstallationIfItIsInstalled(ComponentInfo component)
        {
            component.ResetActions();

            if (component.IsInstalled)
            {
                component.IsUninstall = true;
            }
        }

        /// <summary>
        /// Default and AllowDowngrade allow one installed version per name, IgnoreVersion lets
        /// versions coexist, and any other mode throws with the component's label.
        /// </summary>
        private bool CanOnlyOneComponentInstanceBeInstalled(ComponentInfo component)
        {
            switch (component.InstallMode)
            {
                case ValviliaPackage.InstallMode.AllowDowngrade: return true;

                case ValviliaPackage.InstallMode.Default: return true;

                case ValviliaPackage.InstallMode.IgnoreVersion: return false;

                default:
                    throw new InvalidOperationException("Not supported InstallMode value for component: " + component.Label);
            }
        }
        /// <summary>
        /// Unlike GetAllInstalledOrMarkedForInstallationComponents, an installed component already
        /// marked IsUninstall still counts here.
        /// </summary>
        private List<ComponentInfo> GetAllInstalledOrMarkedForInstallationComponentsWithSpecifiedName(InstallerProductConfiguration product,
            string componentName)
        {
            return product.Components.Where(c => (c.IsInstalled || c.IsInstall) && c.Name == componentName).ToList();
        }

        /// <summary>
        /// A null label list returns without touching _product; labels are applied in order, so a
        /// later label with the same name can override flags set for an earlier one.
        /// </summary>
        public void UpdateComponentStatus(InstallerProductConfiguration product, IEnumerable<string> selectedComponentLabels,
             bool isSelected, bool useLatestVersionComponents)
        {
            if (selectedComponentLabels == null)
            {
                return;
            }

            _product = product;

            foreach (var selectedComponentLabel in selectedComponentLabels)
            {
                var selectedComponent =
                    _product.Components.First(c => c.Label == selectedComponentLabel);

                if (isSelected)
                {
                    UpdateComponentStatusForInstallation(selectedComponent, useLatestVersionComponents);
                }
                else
                {
                    UpdateComponentStatusForUninstallation(selectedComponent);
                }
            }
        }

        /// <summary>
        /// Same result as an Any test: true when at least one installed component carries this
        /// exact label.
        /// </summary>
        private bool IsComponentWithSpecifiedLabelInstalled(string componentLabel)
        {
            if (_product.Components.Count(x => x.IsInstalled && x.Label == componentLabel) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every version with the name, whatever its flags, in product order.
        /// </summary>
        private List<ComponentInfo> GetAllComponentsWithSpecifiedName(string componentName)
        {
            return _product.Components.Where(c => c.Name == componentName).ToList();
        }

        /// <summary>
        /// Returns true when selectedComponent should replace installedComponent. MsiVersionString
        /// values are compared as System.Version and, when equal, Build decides; if the candidate
        /// has no MsiVersionString only Build is compared. Example: 2.1.0 beats 2.0.5; equal 2.0
        /// versions with builds 10 and 9 give true. Version("2.0.0") counts as greater than
        /// Version("2.0"), since a missing part is -1. Null or malformed strings make the Version
        /// constructor throw out of this method.
        /// </summary>
        private static bool IsSelectedComponentVersionGreaterThanInstalledComponent(ComponentInfo selectedComponent,
                                                                                    ComponentInfo installedComponent)
        {
            try
            {
                // These named external components at these exact MsiVersionString values count as
                // older than any candidate, whatever its version.
                if (installedComponent.Name == "ControllerAssistant" && installedComponent.MsiVersionString == "431.16.15301.0" && installedComponent.IsExternalComponent ||
                    installedComponent.Name == "NetmanageServer" && installedComponent.MsiVersionString == "431.16.15905.0" && installedComponent.IsExternalComponent)
                {
                    return true;
                }
            }
            catch
            {
            }

            // When the candidate has no MsiVersionString, the installed component's
            // MsiVersionString is never read.
            if (selectedComponent.MsiVersionString != null)
            {
                if (new Version(selectedComponent.MsiVersionString) == new Version(installedComponent.MsiVersionString))
                {
                    return new Version(selectedComponent.Build) > new Version(installedComponent.Build);
                }
                return new Version(selectedComponent.MsiVersionString) > new Version(installedComponent.MsiVersionString);
            }
            return new Version(selectedComponent.Build) > new Version(installedComponent.Build);
        }

        /// <summary>
        /// An unknown product label throws from First, while an unknown component label returns
        /// silently. Order: mark the component, select its requirements, make sure an add-on's
        /// container is selected, recurse into contained components, then recompute its own
        /// IsDependency flag.
        /// </summary>
        public void SelectComponent(string productLabel, string componentLabel, bool useLatestVersionComponents)
        {
            var product = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel));

            if (product.Components.Count(c => c.Label == componentLabel) == 0)
            {
                return;
            }
            var selectedComponent = product.Components.First(c => c.Label == componentLabel);

            UpdateComponentStatus(product, selectedComponent.Label, selectedComponent.Label, true, useLatestVersionComponents);
            SelectDependencies(product, selectedComponent, useLatestVersionComponents);

            // An add-on that is not itself a container takes the first component whose
            // ContainedComponents lists its label as container; that container is selected with
            // latest versions off unless it is already marked IsInstall.
            if (selectedComponent.IsAddOn && !selectedComponent.IsContainerValvilia &&
                product.Components.Count(x => x.ContainedComponents != null && x.ContainedComponents.Select(y => y.Label).Contains(selectedComponent.Label)) > 0)
            {
                var containerComponent = product.Components.First(x => x.ContainedComponents != null && x.ContainedComponents.Select(y => y.Label).Contains(selectedComponent.Label));
                if (!containerComponent.IsInstall)
                {
                    UpdateComponentStatus(product, containerComponent.Label, containerComponent.Label, true, false);
                }
            }

            if (selectedComponent.ContainedComponents != null)
            {
                foreach (var component in selectedComponent.ContainedComponents)
                {
                    // Each contained component runs the full SelectComponent, so nested containers
                    // and their requirements are selected too.
                    SelectComponent(productLabel, component.Label, useLatestVersionComponents);
                }
            }

            // A directly chosen component that no other active component needs ends with
            // IsDependency false.
            if (selectedComponent.IsInstalled || selectedComponent.IsInstall)
            {
                selectedComponent.IsDependency = IsRequiredComponentRequiredByOtherComponents(productLabel, selectedComponent);
            }
            else
            {
                selectedComponent.IsDependency = false;
            }
        }

        private void SelectDependencies(InstallerProductConfiguration product, ComponentInfo selectedComponent, bool useLatestVersionComponents)
        {
            // If any RequiresValviliaAny alternative is already present, that alternative is only
            // re-flagged and nothing else is installed. The RequiredComponents list is skipped in
            // that case too.
            if (IsRequiredValviliaAnyComponentForSpecifiedComponentSelected(product, selectedComponent))
            {
                // This uses the same test as the check above, so it returns the first matching
                // alternative rather than null.
                var requiredComponent = GetSelectedRequiredValviliaAnyComponentForSpecifiedComponent(product, selectedComponent);
                requiredComponent.IsDependency = IsRequiredComponentRequiredByOtherComponents(product.Label, requiredComponent);
            }
            else
            {
                // A component marked for uninstall does not pull in its required components.
                if (!selectedComponent.IsUninstall)
                {
                    foreach (var requiredComponent in selectedComponent.RequiredComponents)
                    {
                        // Matches by Name, so any active version of the required component is
                        // enough and the listed label is not installed.
                        if (IsComponentSelected(product, requiredComponent.Name))
                        {
                            // Takes the first version, in product order, that is installed or
                            // marked for install.
                            var requiredSelectedComponent = GetAllInstalledOrMarkedForInstallationComponentsWithSpecifiedName(product,
                                requiredComponent.Name).First();
                            requiredSelectedComponent.IsDependency = IsRequiredComponentRequiredByOtherComponents(product.Label,
                                                                                                                  requiredSelectedComponent);
                        }
                        else
                        {
                            // Marks the listed label with the usual version rules, which also
                            // resets _product to product; the required component's own
                            // requirements are not followed from here.
                            UpdateComponentStatus(product, requiredComponent.Label, selectedComponent.Label, true, useLatestVersionComponents);

                            var requiredComponentInProduct = product.Components.First(c => c.Label == requiredComponent.Label);
                            requiredComponentInProduct.IsDependency = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the component for the first RequiresValviliaAny alternative, in list order, that
        /// has an active version. It returns the first component of that name in product order,
        /// which need not be the active version, or null when none matches.
        /// </summary>
        private ComponentInfo GetSelectedRequiredValviliaAnyComponentForSpecifiedComponent(InstallerProductConfiguration product,
                                                                                       ComponentInfo component)
        {
            foreach (var requiredValviliaAnyComponent in component.Requirements.RequiresValviliaAny)
            {
                if (product.Components.Count(c => c.Name == requiredValviliaAnyComponent.Name) > 0
                    && GetAllInstalledOrMarkedForInstallationComponents(product.Label).Count(c => c.Name == requiredValviliaAnyComponent.Name) > 0)
                {
                    return product.Components.First(c => c.Name == requiredValviliaAnyComponent.Name);
                }
            }

            return null;
        }

        /// <summary>
        /// A null Requirements gives false; otherwise true as soon as one RequiresValviliaAny name
        /// has an active version in the product.
        /// </summary>
        private bool IsRequiredValviliaAnyComponentForSpecifiedComponentSelected(InstallerProductConfiguration product, ComponentInfo selectedComponent)
        {
            if (selectedComponent.Requirements == null)
            {
                return false;
            }

            foreach (var requiredValviliaAnyComponent in selectedComponent.Requirements.RequiresValviliaAny)
            {
                if (product.Components.Count(c => c.Name == requiredValviliaAnyComponent.Name) > 0
                    && GetAllInstalledOrMarkedForInstallationComponents(product.Label).Count(c => c.Name == requiredValviliaAnyComponent.Name) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A name counts as selected when some version is marked for install or installed, and is
        /// not marked for uninstall.
        /// </summary>
        private bool IsComponentSelected(InstallerProductConfiguration product, string componentName)
        {
            if (product.Components.Count(c => c.Name == componentName && (c.IsInstall || c.IsInstalled) && !c.IsUninstall) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when some other active component needs requiredComponent through
        /// RequiresValviliaAll, or through RequiresValviliaAny with no other selected alternative.
        /// Components whose own RequiredComponents list contains the checked component's label are
        /// skipped.
        /// </summary>
        private bool IsRequiredComponentRequiredByOtherComponents(string productLabel, ComponentInfo requiredComponent)
        {
            // The product is looked up again through _productHandler, not taken from _product, and
            // the component itself is skipped by label.
            var allInstalledOrMarkedForInstallationComponents = GetAllInstalledOrMarkedForInstallationComponents(productLabel);

            foreach (var component in allInstalledOrMarkedForInstallationComponents)
            {
                if (component.Label != requiredComponent.Label)
                {
                    // Because requiredComponent is passed as the list owner, a component is
                    // skipped when its label appears in requiredComponent's own
                    // RequiredComponents.
                    if (!IsComponentInTheListOfRequiredComponentsForSelectedComponent(requiredComponent,
                                                                                      component))
                    {
                        if (IsRequiredComponentInComponentsRequiredValviliaAnyList(productLabel, requiredComponent, component) ||
                            IsRequiredComponentInComponentsRequiredValviliaAllList(requiredComponent, component))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Active means marked for install, or installed and not marked for uninstall; an unknown
        /// product label throws from First.
        /// </summary>
        private List<ComponentInfo> GetAllInstalledOrMarkedForInstallationComponents(string productLabel)
        {
            return _productHandler.AvailableProducts
                                .First(x => x.Label.Equals(productLabel))
                                .Components.Where(x => x.IsInstall || (x.IsInstalled && !x.IsUninstall))
                                .Select(c => c).ToList();
        }

        /// <summary>
        /// True when component.Label appears among selectedComponent.RequiredComponents; an empty
        /// list gives false.
        /// </summary>
        private bool IsComponentInTheListOfRequiredComponentsForSelectedComponent(ComponentInfo selectedComponent, ComponentInfo component)
        {
            if (selectedComponent.RequiredComponents.All(x => x.Label != component.Label))
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Matches by Name, so any version counts, and a component marked for uninstall never
        /// requires anything; a null Requirements or list gives false.
        /// </summary>
        private bool IsRequiredComponentInComponentsRequiredValviliaAllList(IComponentInfo requiredComponent,
                                                                        ComponentInfo component)
        {
            var isRequiredComponentFound = false;

            if (component.Requirements?.RequiresValviliaAll == null)
            {
                return false;
            }
            
            foreach (var requiredValviliaAllComponent in component.Requirements.RequiresValviliaAll)
            {
                if (requiredValviliaAllComponent.Name == requiredComponent.Name && !component.IsUninstall)
                {
                    isRequiredComponentFound = true;
                    break;
                }
            }

            return isRequiredComponentFound;
        }

        /// <summary>
        /// Returns true only when component lists requiredComponent's name in RequiresValviliaAny and
        /// no other listed alternative is currently selected. If Requirements is null, the later
        /// Count access throws after the flag is set.
        /// </summary>
        private bool IsRequiredComponentInComponentsRequiredValviliaAnyList(string productLabel,
                                                                        IComponentInfo requiredComponent,
                                                                        ComponentInfo component)
        {
            var product = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel));
            var isRequired = false;
            var isOtherRequiredTypeIncluded = false;
            // A component whose RequiresValviliaAny does not name requiredComponent is treated as
            // having another choice, so the result is false.
            if (component.Requirements == null ||
                component.Requirements.RequiresValviliaAny.Count(c => c.Name == requiredComponent.Name) == 0)
            {
                isOtherRequiredTypeIncluded = true;
            }
            else
            {
                // Only alternatives with other names are checked. Example: for RequiresValviliaAny
                // {X, Y}, checking X gives false when Y is active and true when it is not.
                foreach (var c in component.Requirements.RequiresValviliaAny)
                {
                    if (c.Name != requiredComponent.Name)
                    {
                        if (IsComponentSelected(product, c.Name))
                        {
                            isOtherRequiredTypeIncluded = true;
                            break;
                        }
                    }
                }
            }
            if (isOtherRequiredTypeIncluded == false && component.Requirements.RequiresValviliaAny.Count != 0)
            {
                isRequired = true;
            }

            return isRequired;
        }
        

        /// <summary>
        /// The active components are collected once before the loop, so components selected by
        /// SelectDependencies during the loop do not get their own requirements selected in this
        /// pass; latest versions are always preferred.
        /// </summary>
        public void AutoSelectInstalledComponentsDependencies(string productLabel)
        {

            _product = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel));
                                                                    
            var selectedComponents = GetAllInstalledOrMarkedForInstallationComponents(productLabel);
            
            foreach (var selectedComponent in selectedComponents)
            {
                // The flags are read again at each step because earlier iterations may have marked
                // this component for uninstall through a version switch.
                if (!selectedComponent.IsUninstall)
                {
                    SelectDependencies(_productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel)), selectedComponent, true);
                }
            }

            AutoSelectPrerequisites(productLabel);
        }

        /// <summary>
        /// Every component the handler reports as prerequisite goes through the full
        /// SelectComponent, requirements and contained components included.
        /// </summary>
        private void AutoSelectPrerequisites(string productLabel)
        {
            var product = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel));

            foreach (var component in product.Components)
            {
                if (_productHandler.IsPrerequisite(component))
                {
                    SelectComponent(productLabel, component.Label, true);
                }
            }
        }

        /// <summary>
        /// Prerequisites, and installed components that are not selectable, are left as they are.
        /// The other required components are not unselected; only their IsDependency flags are
        /// recomputed.
        /// </summary>
        public void UnselectComponent(string productLabel, string componentLabel)
        {
            var productToUpdate = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel));
            var componentToChange = productToUpdate.Components.First(c => c.Label == componentLabel);

            if (componentToChange.IsPrerequisite || 
                (!componentToChange.IsSelectable && componentToChange.IsInstalled))
            {
                return;
            }

            UpdateComponentStatus(productToUpdate, componentToChange.Label, componentToChange.Label, false, false);

            componentToChange.IsDependency = false;
            foreach (var requiredComponent in componentToChange.RequiredComponents)
            {
                requiredComponent.IsDependency = IsRequiredComponentRequiredByOtherComponents(productLabel, requiredComponent);
            }
        }

        public void CleanUpSelection(string productLabel)
        {
            // A null or unknown product label leaves everything unchanged.
            if (productLabel == null || _productHandler.AvailableProducts.Count(x => x.Label.Equals(productLabel)) <= 0) return;

            var selectedComponents = _productHandler.AvailableProducts.First(x => x.Label.Equals(productLabel)).Components;

            // Every component is reset before any flag check, so that the IsInstall tests, here and
            // in the dependency check, read the cleared state.
            foreach (var component in selectedComponents)
            {
                component.ResetActions();
            }

            // IsDependency is then recomputed for components that are installed or still marked
            // for install, and cleared for the rest.
            foreach (var component in selectedComponents)
            {
                if (component.IsInstalled || component.IsInstall)
                {
                    component.IsDependency = IsRequiredComponentRequiredByOtherComponents(productLabel, component);
                }
                else
                {
                    component.IsDependency = false;
                }
            }
        }
    }
}
