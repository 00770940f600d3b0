/*
 * Builds, from a selection of components, an ordered list of the components to install together
 * with the components they require, picked from a list of available ones. GetDependencies walks
 * the selection. For each selected component found by label among the available ones,
 * IdentifyComponentDependencies recursively collects the labels of required components into a
 * shared scratch list, and AddComponentDependencies turns that list into result entries. The two
 * instance lists carry state between these calls and are cleared at the end of every
 * GetDependencies call, also when it throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Installer.Data.Structures;
using RequiresType = JaldeMex.Installer.Manifest.ValviliaPackage.RequiresType;
using JaldeMex.Installer.Logging;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    ///     Handles the component dependencies check.
    /// </summary>
    public class ComponentDependencyExtractor : List<ComponentInfo>
    {
        /// <summary>
        /// Labels of the dependency chain of the component currently being resolved. Entries are
        /// inserted at the front so deeper dependencies precede the components needing them, and
        /// the list is emptied after each selected component is added.
        /// </summary>
        private readonly List<string> _labelsOfIdentifiedDependenciesForOneComponent;
        /// <summary>
        /// Names of every component already put into the result; a requirement whose name is listed
        /// here is not resolved again, whatever MinVersion it asks for.
        /// </summary>
        private readonly List<string> _namesOfIdentifiedDependencies;

        /// <summary>
        ///     Constructor.
        /// </summary>
        public ComponentDependencyExtractor()
        {
            _namesOfIdentifiedDependencies = new List<string>();
            _labelsOfIdentifiedDependenciesForOneComponent = new List<string>();
        }
        
        /// <summary>
        ///     Returns a list of dependencies for the given list of components. 
        /// </summary>
        /// <param name="availableComponents"></param>
        /// <param name="selectedComponents"></param>
        /// <returns></returns>
        public List<ComponentInfo> GetDependencies(List<ComponentInfo> availableComponents, List<ComponentInfo> selectedComponents)
        {
            var dependencies = new List<ComponentInfo>();
            // A null selection gives an empty result.
            if (selectedComponents == null)
            {
                return dependencies;
            }

            try
            {
                foreach (ComponentInfo componentDto in selectedComponents)
                {
                    if (componentDto == null)
                    {
                        UpdateLog.Error("Component DTO is null. Unable to add dependencies for the component");
                        continue;
                    }

                    // Trace: A requires B and B requires C, all available. Identification leaves
                    // the scratch list as [C, B], adding appends A, and the result receives C, B,
                    // A in that order.
                    if (ComponentExistsInListOfAvailableComponents(availableComponents, componentDto))
                    {
                        IdentifyComponentDependencies(availableComponents, componentDto);
                        AddComponentDependencies(availableComponents, dependencies, componentDto);
                    }
                    else
                    {
                        // A component whose label is not among the available ones cannot be
                        // resolved, so it is added as-is and its requirements are not examined.
                        AddDependency(dependencies, componentDto);
                    }
                }
            }
            catch (Exception)
            {
                // State is reset before rethrowing so a failed call leaves no labels or names
                // behind for the next call on this instance.
                ClearVerifiedComponents();

                throw;
            }
         
            ClearVerifiedComponents();

            return dependencies;
        }

        /// <summary>
        ///     Identifyies the dependencies of the given component.
        /// </summary>
        /// <param name="availableComponents"></param>
        /// <param name="component"></param>
        private void IdentifyComponentDependencies(ICollection<ComponentInfo> availableComponents, ComponentInfo component)
        {
            if (!ComponentRequiresOtherComponents(component))
            {
                return;
            }

            foreach (var requiredComponent in component.Requirements.RequiresValvilia)
            {
                // Candidates are matched by Name, whereas the selected component itself was
                // matched by Label.
                var components = availableComponents
                    .Where(componentDto => componentDto.Name == requiredComponent.Name)
                    .Select(c => c)
                    .ToList();

                if (components.Count == 0)
                {
                    continue;
                }

                // Ascending version order makes the first acceptable candidate the lowest version
                // that still meets MinVersion. Version and Build must parse as System.Version, or
                // the FormatException propagates out of GetDependencies.
                var sortedComponents = SortComponentsAscendingByVersionAndDescendingByBuild(components);

                // Add-on components are never chosen to satisfy a requirement.
                var examinedComponentNotAddOnType = sortedComponents.Where(x => !x.IsAddOn)
                    .ToList();

                foreach (var currentComponentNotAddOnType in examinedComponentNotAddOnType)
                {
                    // Example: candidates 1.0, 2.0 and 3.0 with MinVersion 2.0 skip 1.0 and take
                    // 2.0. If the required name is already in the result, every candidate is
                    // skipped.
                    if (new System.Version(currentComponentNotAddOnType.Version) < requiredComponent.MinVersion ||
                        _namesOfIdentifiedDependencies.Contains(requiredComponent.Name))
                    {
                        continue;
                    }

                    // A label already in the chain means this candidate was reached before, so
                    // stopping here keeps cyclic requirements from recursing endlessly.
                    if (_labelsOfIdentifiedDependenciesForOneComponent.Contains(currentComponentNotAddOnType.Label))
                    {
                        break;
                    }

                    // At most one candidate is taken per requirement, and its own requirements are
                    // resolved before moving to the next requirement.
                    _labelsOfIdentifiedDependenciesForOneComponent.Insert(0, currentComponentNotAddOnType.Label);
                    IdentifyComponentDependencies(availableComponents, currentComponentNotAddOnType);

                    break;
                }

                // When the requirement entry at index 1 has RequiresType any, the loop stops after
                // the first required component.
                if (component.Requirements[1].RequiresType == RequiresType.any)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// To determine whether component is available in list of available components or not.
        /// </summary>
        /// <param name="availableComponents">List of available components</param>
        /// <param name="component">Target component to determine</param>
        /// <returns></returns>
        private bool ComponentExistsInListOfAvailableComponents(ICollection<ComponentInfo> availableComponents,
            ComponentInfo component)
        {
            // Presence is decided by Label alone.
            if (availableComponents.FirstOrDefault(valviliaPackage => valviliaPackage.Label == component.Label) == null)
            {
                return false;
            }

            return true;
        }

        private void ClearVerifiedComponents()
        {
            _namesOfIdentifiedDependencies.Clear();
            _labelsOfIdentifiedDependenciesForOneComponent.Clear();
        }

        /// <summary>
        ///     Adds the given component dto to the list of dependencies.
        /// </summary>
        /// <param name="dependencies"></param>
        /// <param name="componentDto"></param>
        private void AddDependency(IList<ComponentInfo> dependencies, ComponentInfo componentDto)
        {
            _namesOfIdentifiedDependencies.Add(componentDto.Name);
            dependencies.Add(componentDto);
        }

        /// <summary>
        /// To add given component dependency to the list of components
        /// </summary>
        /// <param name="availableComponents">List of available component</param>
        /// <param name="dependencies">List of components</param>
        /// <param name="component">Component to be added to the list</param>
        private void AddComponentDependencies(ICollection<ComponentInfo> availableComponents,
            List<ComponentInfo> dependencies, ComponentInfo component)
        {
            // The selected component goes last, after its dependencies; it may already be listed
            // when a requirement cycle led back to it.
            if (!_labelsOfIdentifiedDependenciesForOneComponent.Contains(component.Label))
            {
                _labelsOfIdentifiedDependenciesForOneComponent.Add(component.Label);
            }
            foreach (string label in _labelsOfIdentifiedDependenciesForOneComponent)
            {
                // Labels already in the result are skipped, so a dependency shared by several
                // selected components appears once. Every label here came from
                // availableComponents, so First finds a match.
                if (dependencies.Count(x => x.Label == label) == 0)
                {
                    AddDependency(dependencies, availableComponents.First(x => x.Label == label));
                }
            }
            // Emptying the list lets the next selected component start a fresh chain.
            _labelsOfIdentifiedDependenciesForOneComponent.Clear();
        }

        /// <summary>
        /// To determine whether is a component requires other components or not
        /// </summary>
        /// <param name="component">Component to be determined</param>
        /// <returns></returns>
        private bool ComponentRequiresOtherComponents(ComponentInfo component)
        {
            // Only the RequiresValvilia list is consulted; null or empty means the component has
            // no component requirements.
            if (component.Requirements.RequiresValvilia != null && component.Requirements.RequiresValvilia.Count > 0)
            {
                return true;
            }

            return false;
        }

        private List<ComponentInfo> SortComponentsAscendingByVersionAndDescendingByBuild(List<ComponentInfo> components)
        {
            // Ties on Version put the higher Build first, then order by Name; for example 2.0
            // build 5 comes before 2.0 build 3.
            return components.OrderBy(p => new System.Version(p.Version))
                   .ThenByDescending(p => new System.Version(p.Build))
                   .ThenBy(p => p.Name)
                   .ToList();
        }
    }
}
