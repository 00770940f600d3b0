/*
 * Builds a category tree of installer components as an XML document, then turns that XML into
 * TreeModel nodes for the customization view. The constructor resets Helper\ValviliaTree.xml
 * beside the entry assembly to an empty "treeview" root. CreateXmlTreeView walks each component's
 * class path, adding header elements for intermediate levels and weighted component elements at
 * the leaf, and rewrites the file after each insertion. Components whose leaf cannot be placed yet
 * are collected and retried in another pass. GetTreeNodes then reads the root returned by
 * CreateXmlTreeView, recursively converts elements to TreeModel objects, groups same-named
 * siblings under dummy nodes and registers each component label once in the view model's
 * AvailableTreeNodes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using GalaSoft.MvvmLight.Ioc;
using Logging;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Utilities;
using SoMachineWebInstaller.Models;

namespace SoMachineWebInstaller.Helper
{
    public class XmlTreeViewCreator
    {
        /// <summary>
        /// Working document shared by every insertion method; Save writes all of it to disk after
        /// each change.
        /// </summary>
        private readonly XmlDocument _xmlDocument;
        /// <summary>
        /// The "treeview" element that every XPath here starts from; stays null if the entry
        /// assembly directory cannot be resolved.
        /// </summary>
        private readonly XmlNode _rootNodes;
        /// <summary>
        /// Components that AddChildXmlToParentXmlNode could not place; recreated at the start of
        /// each CreateXmlTreeView pass.
        /// </summary>
        private List<ComponentDTO> _unAddedComponents;
        /// <summary>
        /// Full product component list, used for lookups by Name, Manifest.Name and Label,
        /// including components not passed to CreateXmlTreeView.
        /// </summary>
        private readonly ICollection<ComponentDTO> _components;

        /// <summary>
        /// Load must find and parse the file or it throws, but its content is then discarded by
        /// RemoveAll, so every instance starts from an empty tree.
        /// </summary>
        public XmlTreeViewCreator(InstallerProductConfigurationDTO product)
        {
            _components = product.Components;
            _xmlDocument = new XmlDocument();
            var executionPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // Returning here leaves _rootNodes null and the file untouched.
            if (executionPath == null) return;
            _xmlDocument.Load(Path.Combine(executionPath, "Helper\\ValviliaTree.xml"));
            _xmlDocument.RemoveAll();
            _rootNodes = _xmlDocument.CreateElement("treeview");
            _xmlDocument.AppendChild(_rootNodes);
            // Overwrites the file on disk with the bare root.
            Save();
        }

        /// <summary>
        /// Declaration order is the display order GetTreeNodes gives to category nodes; each member
        /// is a category Name with its whitespace removed.
        /// </summary>
        private enum ComponentHeaders
        {
            SoMachineComponents,
            AuxiliaryTools,
            Controllers,
            Devices,
            ApplicationLibrariesandTemplates,
            Repository,
            Prerequisites,
            MachineExpertComponents,
            Tools,
            PLCs,
            DrivesandDevices,
            Safety,
            LibrariesandTemplates

        }
        /// <summary>
        /// Places each component's class path levels under the root: level i goes under the path
        /// built from levels 0..i-1. Returns the shared root, so repeated calls accumulate into one
        /// tree.
        /// </summary>
        public XmlNode CreateXmlTreeView(ICollection<ComponentDTO> components, bool isAddOn)
        {
            _unAddedComponents = new List<ComponentDTO>();
            foreach (var component in components)
            {
                // External components are not placed here; VerifyExternalComponents adds them next
                // to the component with the same Name.
                if(component.Label.Contains("_external_component_"))
                continue;
                try
                {
                    foreach (var classPath in component.Manifest.ClassPathes)
                    {
                        for (var i = 0; i < classPath.ClassPathElement.Count; i++)
                        {
                            // Add-ons process only their last class path element, and the xpath
                            // below puts that leaf directly under the root.
                            if (isAddOn && (!isAddOn || i != classPath.ClassPathElement.Count - 1)) continue;
                            var classPathElementWeight = classPath.ClassPathElement[i].Weight;
                            // Translation i must exist for element i; if ElementAt throws, the
                            // catch below logs it and the rest of that component is skipped.
                            var transalation = component.Manifest.Translations.Translation.ElementAt(i).Translations
                                .FirstOrDefault(lan => lan.Key == "en").Value;
                            // The leaf level always shows the component's own Name rather than its
                            // translation.
                            if (transalation == null || i == classPath.ClassPathElement.Count - 1)
                                transalation = component.Name;
                            // For a non add-on at level 2 with English names "Tools" and "Motion &
                            // Drive", this yields "treeview/Tools/MotionDrive".
                            var xpath = isAddOn
                                ? "treeview"
                                : GetNodePath(classPath.ClassPathElement.Count, component.Manifest, i)
                                    .TrimEnd('/');
                            if (xpath == "") continue;
                            var parentNode = _xmlDocument.SelectSingleNode(xpath);
                            // Element names keep only ASCII letters and digits, so "Motion &
                            // Drive" is looked up as "MotionDrive".
                            var childNode =
                                _xmlDocument.SelectSingleNode(xpath + "/" + Regex.Replace(transalation, "[^0-9A-Za-z]", ""));
                            if (parentNode != null && childNode == null)
                            {
                                AddNode(transalation, component, parentNode, classPathElementWeight, i);
                            }
                            else if (parentNode != null && childNode != null)
                            {
                                // An existing intermediate level is reused; at the leaf a second
                                // same-named element is added when the existing one belongs to a
                                // different Label or has none.
                                if ((i == 0 && classPath.ClassPathElement.Count == 1 || i == classPath.ClassPathElement.Count - 1) &&
                                    (childNode.Attributes["Label"]?.Value != component.Label ||
                                     childNode.Attributes["Label"] == null))
                                {
                                    AddNode(transalation, component, parentNode, classPathElementWeight, i);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                }
            }

            // Components that could not be placed on this pass are retried through a recursive
            // pass with isAddOn false. That pass resets _unAddedComponents before it runs, so the
            // loop ends once a pass adds nothing new. A retry pass that leaves as many components
            // unplaced as it was given does not retry again.
            if (_unAddedComponents.Count > 0 &&
                (isAddOn || _unAddedComponents.Distinct().Count() < components.Distinct().Count()))
            {
                CreateXmlTreeView(_unAddedComponents, false);
            }

            return _rootNodes;
        }
        /// <summary>
        /// Prefers a product component with the same Label whose Manifest.Name equals the
        /// translation; otherwise level 0 becomes a header and deeper levels go through
        /// AddChildXmlToParentXmlNode with the given component.
        /// </summary>
        private void AddNode(string traslation, ComponentDTO component, XmlNode parentNode, int classPathElementWeight, int classPathElement)
        {
            var hits = 0;

            var element = _xmlDocument.CreateElement(Regex.Replace(traslation, "[^0-9A-Za-z]", ""));
            // The break means at most one match is used; hits only records whether one was found.
            foreach (var c1 in _components.Where(c1 => c1.Label == component.Label && c1.Manifest.Name == traslation))
            {
                hits++;
                AddChildXmlToParentXmlNode(parentNode, c1, classPathElementWeight, traslation, element);
                break;
            }
            if (hits != 0) return;

            if (classPathElement == 0)
                AddDummyNode(traslation, parentNode, element);
            else
                AddChildXmlToParentXmlNode(parentNode, component, classPathElementWeight, traslation, element);
        }
        /// <summary>
        /// Header nodes carry no Label or Weight, which is how GetSingleNode and the weight scan
        /// recognise them.
        /// </summary>
        private void AddDummyNode(string traslations, XmlNode parentNode, XmlElement element)
        {
            element.SetAttribute("UniqueName", Regex.Replace(traslations, "[^0-9A-Za-z]", ""));
            element.SetAttribute("Name", traslations);
            element.SetAttribute("Type", NodeType.Header.ToString());
            // Inserting as first child keeps headers ahead of the component elements in the
            // parent.
            parentNode.InsertBefore(element, parentNode.FirstChild);
            Save();
        }
        /// <summary>
        /// Runs only for components with an UpgradeCode; every external component sharing the Name
        /// is attached to the same parent with the same weight.
        /// </summary>
        private void VerifyExternalComponents(ComponentDTO component, string traslations, XmlNode pNode, int weight)
        {
            try
            {
                if (component.Manifest.UpgradeCode == null)
                return;

                foreach (var c in _components.Where(c => c.Name == component.Name).Select(c => c).ToList())
                {
                    if (c.Label.Contains("_external_component_"))
                        AddExternalComponents(c, traslations, pNode, weight);
                }
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
            }
        }
        /// <summary>
        /// External components get Type ExternalComponent, which keeps GetSingleNode from
        /// collapsing them when a LocalOfferId is set.
        /// </summary>
        private void AddExternalComponents(IComponentInfo component, string traslations, XmlNode pNode, int weight)
        {
            var element = _xmlDocument.CreateElement(Regex.Replace(traslations, "[^0-9A-Za-z]", ""));
            element.SetAttribute("UniqueName", Regex.Replace(traslations, "[^0-9A-Za-z]", ""));
            element.SetAttribute("Name", traslations);
            element.SetAttribute("Label", component.Label);
            element.SetAttribute("Weight", weight.ToString());
            element.SetAttribute("Type", NodeType.ExternalComponent.ToString());

            var addElement = false;
            // The flag is set when a child with identical OuterXml (same name and attributes)
            // already exists, so repeated calls do not duplicate the element.
            foreach (XmlNode node in pNode.ChildNodes)
            {
                if (node.OuterXml != element.OuterXml) continue;
                addElement = true;
                break;
            }

            if (!addElement)
                pNode.InsertAfter(element, pNode.FirstChild);

            Save();
        }
        /// <summary>
        /// Four outcomes: header when no component has this Name; a weighted component element when
        /// the component itself has this Name; header when no manifest has this name either;
        /// otherwise the component is queued for the retry pass.
        /// </summary>
        private void AddChildXmlToParentXmlNode(XmlNode pNode, ComponentDTO component, int classPathElementWeight,
            string traslations, XmlElement element)
        {
            try
            {
                if (_components.Count(x => x.Name == traslations) == 0)
                {
                    AddDummyNode(traslations, pNode, element);
                }
                else if (component.Name == traslations)
                {
                    element.SetAttribute("UniqueName", Regex.Replace(traslations, "[^0-9A-Za-z]", ""));
                    element.SetAttribute("Name", traslations);
                    element.SetAttribute("Label", component.Label);
                    element.SetAttribute("Type", NodeType.ProductComponent.ToString());
                    element.SetAttribute("Weight", classPathElementWeight.ToString());
                    XmlNode insertNode = null;
                    // Skips non-element nodes and headers, then stops at the first child whose
                    // Weight is missing or lower. With sibling weights 30 and 10, weight 20 stops
                    // at 10 and is inserted before it, giving 30, 20, 10.
                    foreach (XmlNode node in pNode.ChildNodes)
                    {
                        if (node.Attributes == null) continue;
                        if (node.Attributes["Type"].Value == NodeType.Header.ToString()) continue;
                        if (node.Attributes["Weight"]?.Value != null && !(classPathElementWeight >
                                                                          Convert.ToInt32(
                                                                              node.Attributes["Weight"].Value)))
                            continue;
                        insertNode = node;
                        break;
                    }
                    pNode.InsertBefore(element, insertNode ?? pNode.FirstChild);
                    Save();
                    // Runs after the component element is in place so its external components land
                    // beside it.
                    VerifyExternalComponents(component,traslations,pNode,classPathElementWeight);
                }
                else if (_components.Count(x =>  x.Manifest.Name == traslations) == 0)
                {
                    AddDummyNode(traslations, pNode, element);
                }
                else
                {
                    // Some manifest has this name but this component is not it yet; the recursive
                    // pass in CreateXmlTreeView retries it.
                    _unAddedComponents.Add(component);
                }
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
            }
        }
        /// <summary>
        /// Saves to the same path the constructor loads, so the file always mirrors the current
        /// tree.
        /// </summary>
        private void Save()
        {
            _xmlDocument.Save(Path.Combine(
                Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ??
                throw new InvalidOperationException("Assembly location not found"), "Helper\\ValviliaTree.xml"));
        }
        /// <summary>
        /// Concatenates the sanitized English names of levels 0..level-1 after "treeview/", falling
        /// back to the manifest Name. At level 0 the result is "treeview/", which the caller trims
        /// to the root path.
        /// </summary>
        private static string GetNodePath(int count, ComponentManifestDTO packages, int level)
        {
            var parentPath = "treeview/";
            for (var i = 0; i < level; i++)
            {
                var name = packages.Translations.Translation.ElementAt(i).Translations.FirstOrDefault(lan => lan.Key == "en").Value ??
                           packages.Name;
                if (i == (count - 1))
                {
                    parentPath += Regex.Replace(name, "[^0-9A-Za-z]", "");
                }
                else
                {
                    parentPath = parentPath + Regex.Replace(name, "[^0-9A-Za-z]", "") + "/";
                }
            }
            return parentPath;
        }
        /// <summary>
        /// Recursively mirrors the XML children of node into parentNode.SubOrdinates. Several
        /// siblings with the same UniqueName are grouped under one dummy TreeModel named by their
        /// Name attribute; single siblings are added directly.
        /// </summary>
        public void AddXmlChildNodesToParentNode(XmlNode node, TreeModel parentNode)
        {
            if (!node.HasChildNodes) return;


            foreach (XmlNode childNode in node.ChildNodes)
            {
                // A relative XPath on the element name counts the same-named children of node, so
                // more than one means duplicates from the leaf rule in CreateXmlTreeView.
                if (node.SelectNodes(childNode.Attributes["UniqueName"].Value).Count > 1)
                {
                    try
                    {
                        var dummy = GetDummyNode(childNode, parentNode);

                        // The first duplicate creates the dummy group; later duplicates reuse it
                        // and are inserted at its front.
                        if (parentNode.SubOrdinates.Count(x => x.Name == childNode.Attributes["Name"].Value) == 0)
                        {
                            parentNode.SubOrdinates.Add(dummy);
                            var child = GetSingleNode(childNode);
                            if (child != null) dummy.SubOrdinates.Add(child);
                        }
                        else
                        {
                            dummy = parentNode.SubOrdinates.FirstOrDefault(x =>
                                x.Name == childNode.Attributes["Name"].Value);
                            var child = GetSingleNode(childNode);
                            if (child != null) dummy?.SubOrdinates.Insert(0, child);
                        }

                        if (!childNode.HasChildNodes) continue;
                        for (var item = 0; item < childNode.ChildNodes.Count; item++)
                        {
                            // Returns dummy itself when this grandchild has no same-named
                            // siblings, so the identity test below tells the two cases apart.
                            var nestedDummy = GetChildDummyNodeIfExists(childNode, dummy, item);

                            if (dummy == nestedDummy)
                            {
                                var c = GetSingleNode(childNode.ChildNodes.Item(item));
                                if (c != null) nestedDummy?.SubOrdinates.Add(c);
                            }

                            // Recurses from the grandchild's first child into the first member of
                            // the nested group.
                            if (childNode.ChildNodes.Item(item).HasChildNodes && nestedDummy != null)
                                AddXmlChildNodesToParentNode(childNode.ChildNodes.Item(item).ChildNodes.Item(0),
                                    nestedDummy.SubOrdinates.ElementAt(0));
                        }
                    }
                    catch (Exception exception)
                    {
                        UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                    }
                }
                else
                {
                    try
                    {
                        // GetSingleNode may return null, so the newest subordinate is not always
                        // this child's node.
                        var child = GetSingleNode(childNode);
                        if (child != null) parentNode.SubOrdinates.Add(child);
                        if (!childNode.HasChildNodes) continue;
                        for (var item = 0; item < childNode.ChildNodes.Count; item++)
                        {
                            // An empty SubOrdinates makes the index negative; the resulting
                            // exception is logged by the catch below.
                            var nestedDummy = GetChildDummyNodeIfExists(childNode,
                                parentNode.SubOrdinates[parentNode.SubOrdinates.Count - 1], item);

                            if (parentNode.SubOrdinates[parentNode.SubOrdinates.Count - 1] == nestedDummy)
                            {
                                child = GetSingleNode(childNode.ChildNodes.Item(item));
                                if (child != null) parentNode.SubOrdinates[parentNode.SubOrdinates.Count - 1].SubOrdinates.Add(child);
                            }

                            // Recurses into the node just added when there is no group, otherwise
                            // into the group's first member.
                            if (childNode.ChildNodes.Item(item).HasChildNodes)
                                AddXmlChildNodesToParentNode(childNode.ChildNodes.Item(item),
                                    parentNode.SubOrdinates[parentNode.SubOrdinates.Count - 1] == nestedDummy
                                        ? nestedDummy.SubOrdinates.Last()
                                        : nestedDummy.SubOrdinates.ElementAt(0));
                        }
                    }
                    catch (Exception exception)
                    {
                        UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
                    }
                }
            }
        }
        /// <summary>
        /// Same grouping rule as AddXmlChildNodesToParentNode, applied to one grandchild: returns
        /// parentNode unchanged when its UniqueName occurs at most once, otherwise the dummy group
        /// that now holds it.
        /// </summary>
        private TreeModel GetChildDummyNodeIfExists(XmlNode childNode, TreeModel parentNode, int item)
        {
            var dummy = parentNode;

            if (childNode.SelectNodes(childNode.ChildNodes[item].Attributes["UniqueName"].Value).Count <= 1) return dummy;
            dummy = GetDummyNode(childNode.ChildNodes[item], parentNode);
            if (parentNode.SubOrdinates.Count(x => x.Name == childNode.ChildNodes[item].Attributes["Name"].Value) == 0)
            {
                parentNode.SubOrdinates.Add(dummy);
                var child = GetSingleNode(childNode.ChildNodes[item]);
                if (child != null) dummy.SubOrdinates.Add(child);
            }
            else
            {
                dummy = parentNode.SubOrdinates.FirstOrDefault(x =>
                    x.Name == childNode.ChildNodes[item].Attributes["Name"].Value);
                var child = GetSingleNode(childNode.ChildNodes[item]);
                if (child != null) dummy?.SubOrdinates.Insert(0, child);
            }

            return dummy;
        }
        /// <summary>
        /// Returns null for nodes without attributes; the view model comes from the default
        /// SimpleIoc container.
        /// </summary>
        private static TreeModel GetDummyNode(XmlNode child, TreeModel parent)
        {
            TreeModel node = null;
            if (child.Attributes != null)
                node = new TreeModel(parent, SimpleIoc.Default.GetInstance<ViewModels.CustomizationViewModel>())
                {
                    Name = child.Attributes["Name"].Value,
                    IsDummyNode = true
                };
            return node;
        }
        /// <summary>
        /// Returns a header TreeModel for unlabelled Header elements and null for other unlabelled
        /// ones. Labelled ones become component nodes filled from the matching component.
        /// </summary>
        private TreeModel GetSingleNode(XmlNode child)
        {
            if (child.Attributes == null)
                return null;

            if (child.Attributes["Label"] == null)
            {
                if (child.Attributes["Type"].Value == NodeType.Header.ToString())
                {
                    return new TreeModel(null, SimpleIoc.Default.GetInstance<ViewModels.CustomizationViewModel>())
                    {
                        Name = child.Attributes["Name"].Value,
                        IsDummyNode = true
                    };
                }
            }

            if (child.Attributes["Label"] == null) return null;
            
            // First throws when no component has this Label; callers' catch blocks log it.
            var component = _components.First(x => x.Label == child.Attributes["Label"].Value);


            var node = new TreeModel(null, SimpleIoc.Default.GetInstance<ViewModels.CustomizationViewModel>())
            {
                Name = component.Name,
                ComponentLabel = child.Attributes["Label"].Value
            };

            UpdatePropertyValues(node, component);

            // Components with a local offer id stay hidden unless shown through an
            // ExternalComponent element.
            if (component.Manifest.LocalOfferId != null)
            {
                if (child.Attributes["Type"].Value != NodeType.ExternalComponent.ToString())
                {
                    node.Visibilty = Visibility.Collapsed;
                }
            }

            // Only the first XML occurrence of a label is kept; later ones return null so each
            // component appears once in the tree.
            if (SimpleIoc.Default.GetInstance<ViewModels.CustomizationViewModel>().AvailableTreeNodes.ContainsKey(node.ComponentLabel) == false)
                SimpleIoc.Default.GetInstance<ViewModels.CustomizationViewModel>().AvailableTreeNodes.Add(node.ComponentLabel, node);
            else
                return null;
            return node;
        }
        /// <summary>
        /// Non-header root children become top-level component nodes; header children become
        /// category nodes filled recursively. Categories are then reordered to ComponentHeaders
        /// order.
        /// </summary>
        public ObservableCollection<TreeModel> GetTreeNodes(XmlNode xmlRootNodes)
        {
            var nodes = new ObservableCollection<TreeModel>();
            var count = 0;
            try
            {
                foreach (XmlNode xmlNodes in xmlRootNodes)
                {
                    if (xmlNodes.Attributes == null)
                        continue;

                    if (xmlNodes.Attributes["Type"].Value != NodeType.Header.ToString())
                    {
                        var node = GetSingleNode(xmlNodes);
                        node.ComponentsCategory = false;
                        // Inserting at index 0 keeps plain components ahead of the categories, in
                        // reverse XML order.
                        nodes.Insert(0, node);
                    }
                    else
                    {
                        var parentNode = new TreeModel(null, SimpleIoc.Default.GetInstance<ViewModels.CustomizationViewModel>())
                        {
                            Name = xmlNodes.Attributes["Name"].Value,
                            ComponentsCategory = true,
                            IsDummyNode = true
                        };
                        nodes.Add(parentNode);
                        AddXmlChildNodesToParentNode(xmlNodes, parentNode);
                    }
                }

            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
            }


            var d = nodes;
            count = nodes.Count(x => !x.ComponentsCategory);
            // Reordering happens only when the category count equals the number of
            // ComponentHeaders members, 13; otherwise the XML order is kept.
            if (nodes.Where(x => x.ComponentsCategory).Select(y => y).ToList()
                    .Count != Enum.GetNames(typeof(ComponentHeaders)).Length)
                return d;
            foreach (var node in nodes.Where(x => x.ComponentsCategory).Select(y => y).ToList())
            {
                // Every category name without whitespace must match a member, or Enum.Parse throws
                // out of this method. With 2 plain nodes, "Auxiliary Tools" parses to index 1 and
                // lands at position 3.
                var index = (int) Enum.Parse(typeof(ComponentHeaders),
                    Regex.Replace(node.Name, "\\s+", ""));
                // d is the same collection as nodes; the snapshot list keeps every category while
                // slots are overwritten.
                d[count + index] = node;

            }

            return d;
        }
        /// <summary>
        /// Copies display data from the component manifest onto the tree node.
        /// </summary>
        private void UpdatePropertyValues(TreeModel treeModel, ComponentDTO componentDto)
        {
            // Requires at least one requirement entry. Index 0 is the product requirement type and
            // index 1, if present, is the Valvilia one.
            var requiredTypeProduct = componentDto.Manifest.Requirements[0].RequiresType.ToString();
            var requiredTypeValvilia = string.Empty;
            if (componentDto.Manifest.Requirements.Count > 1)
                requiredTypeValvilia = componentDto.Manifest.Requirements[1].RequiresType.ToString();

            treeModel.Description = componentDto.Manifest.Description.DefaultValue;
            treeModel.Version = componentDto.Manifest.XmlVersion;
            treeModel.Build = componentDto.Manifest.XmlBuild;
            treeModel.ProductRequirements = componentDto.Manifest.Requirements.RequiresProduct.ToList();
            treeModel.IsInstalled = componentDto.IsInstalled;
            treeModel.IsSelectable = componentDto.Manifest.SelectionMode == SelectionModeDTO.OPTIONAL;
            treeModel.LocalOfferCode = componentDto.Manifest.LocalOfferId;
            treeModel.Manifest = componentDto.Manifest;

            // Installed components start selected; others keep the node's existing selection.
            if (componentDto.IsInstalled) treeModel.ChangeSelection = componentDto.IsInstalled;
            // A corresponding product label is shown as the product name plus "V" and the second
            // dash-separated part, so "abc-2.0-x" gives "V2.0"; the label needs at least one dash.
            treeModel.Type = componentDto.IsExternalComponent
                ? "External Component"
                : componentDto.IsAddOn
                    ? "AddOn/Patch"
                    : !string.IsNullOrEmpty(componentDto.CorrespondingProductLabel)
                        ? ProductHandler.GetProductName(componentDto.CorrespondingProductLabel) + " V" +
                          componentDto.CorrespondingProductLabel.Split('-')[1]
                        : "Current Product";
            treeModel.InstallMode = componentDto.Manifest.InstallMode;
            treeModel.ValviliaRequirements = componentDto.Manifest.Requirements.RequiresValvilia.ToList();
            treeModel.ValviliaRequiredType = requiredTypeValvilia != string.Empty ? "Secos - Required " + requiredTypeValvilia:"Secos";
            treeModel.ProductRequiredType = requiredTypeProduct!=""? "Products - Required " + requiredTypeProduct:"Products";
            // Bytes are shown in GiB: 1,610,612,736 bytes gives 1.5. Both cultures use a point as
            // the decimal separator, so the value survives the round trip.
            treeModel.RequiredSpace = double.Parse((componentDto.UncompressedSize / 1024f / 1024f / 1024f).ToString(CultureInfo.InvariantCulture), CultureInfo.CreateSpecificCulture("en-GB"));
        }
        /// <summary>
        /// Member names are written to and compared against the Type attribute as strings.
        /// </summary>
        public enum NodeType
        {
            DummyNode,
            ProductComponent,
            AddOn,
            Header,
            ExternalComponent
        }
    }
}
