/*
 * Builds an XML tree of a product's components from their class paths, saves it to
 * Helper/ValviliaTree.xml beside the entry assembly, and turns it into TreeModel nodes for feature
 * selection. The constructor resets that file to an empty treeview root. CreateXmlTreeView then
 * adds header elements for category levels and weight-ordered elements for components, retrying
 * once those it had to defer. GetTreeNodes and AddXmlChildNodesToParentNode convert the returned
 * root, grouping same-named sibling elements under dummy nodes and filling component nodes from
 * the matching ComponentInfoDto. Each component label becomes at most one node, tracked in the
 * shared FeatureSelectionViewModel's AvailableTreeNodes.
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
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.DTOs;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Models;
using JaldeMex.Installer.Translations;
using JaldeMex.Installer.ViewModels;
using GalaSoft.MvvmLight.Ioc;

namespace JaldeMex.Installer.Helper
{
    public class XmlTreeViewCreator
    {
        /// <summary>
        /// In-memory tree that every Save writes over the file.
        /// </summary>
        private readonly XmlDocument _xmlDocument;
        /// <summary>
        /// The treeview root element returned by CreateXmlTreeView; it stays null when the
        /// constructor stops early because no directory could be derived for the entry assembly.
        /// </summary>
        private readonly XmlNode _rootNodes;
        /// <summary>
        /// Components deferred during the current CreateXmlTreeView pass because another component
        /// owns the name being placed; a new list is created at the start of every call, including
        /// the retry.
        /// </summary>
        private List<ComponentInfoDto> _unAddedComponents;
        /// <summary>
        /// The whole product's component list, used for lookups by name and label; it can differ
        /// from the list passed to CreateXmlTreeView, as in the retry with deferred components.
        /// </summary>
        private readonly ICollection<ComponentInfoDto> _components;

        public XmlTreeViewCreator(VersionInfoDto product)
        {
            this._components = product.Components;
            _xmlDocument = new XmlDocument();
            // If no directory can be derived, the constructor stops here, leaving _rootNodes null
            // and writing no file.
            var strExeFilePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            if (strExeFilePath == null)
                return;

            // Load needs the file to exist and parse as XML; RemoveAll then discards what was
            // loaded, so the document, and after Save the file, hold only an empty treeview
            // element.
            _xmlDocument.Load(Path.Combine(strExeFilePath, "Helper", "ValviliaTree.xml"));
            _xmlDocument.RemoveAll();
            _rootNodes = _xmlDocument.CreateElement("treeview");
            _xmlDocument.AppendChild(_rootNodes);
            Save();
        }

        /// <summary>
        /// For ordinary components every class path level is visited, creating a header or
        /// component element where one is missing; add-ons use only the last level, placed directly
        /// under the root. Deferred components get one retry as ordinary components with
        /// avoidRecursiveCall set, any still left are logged, and the document is saved before the
        /// root is returned.
        /// </summary>
        public XmlNode CreateXmlTreeView(ICollection<ComponentInfoDto> components, bool isAddOn,
            bool avoidRecursiveCall)
        {
            _unAddedComponents = new List<ComponentInfoDto>();
            foreach (var component in components)
            {
                if (component.IsExternalComponent)
                    continue;

                try
                {
                    foreach (var componentWrapper in component.ClassPathes)
                    {
                        for (int classPathElement = 0;
                            classPathElement < componentWrapper.ClassPathElement.Count;
                            classPathElement++)
                        {
                            // Add-ons skip every level but the last, so they land directly under
                            // treeview with no category headers.
                            if (!isAddOn || (isAddOn && classPathElement == componentWrapper.ClassPathElement.Count - 1))
                            {
                                var classPathElementWeight = componentWrapper.ClassPathElement[classPathElement].Weight;
                                // Intermediate levels use the current-language text of the
                                // translation at the same index; the last level, and any level
                                // without a translation, use the component Name, so the leaf
                                // element is named after the component.
                                var translation = component.Translations == null
                                    ? null
                                    : Utility.GetTranslationForCurrentlySelectedLanguageFromDictionaryWithTranslations(
                                        component.Translations.Translation.ElementAt(classPathElement).Translations);

                                if (translation == null ||
                                    classPathElement == componentWrapper.ClassPathElement.Count - 1)
                                    translation = component.Name;

                                // Example: a component named Motion Lib with two class path
                                // elements and translation Libraries for the first gives, at index
                                // 0, path treeview and new node treeview/Libraries, and at index
                                // 1, path treeview/Libraries and new node
                                // treeview/Libraries/MotionLib.
                                var nodePath = isAddOn
                                    ? "treeview"
                                    : GetNodePath(componentWrapper.ClassPathElement.Count, component, classPathElement)
                                        .TrimEnd('/');

                                if (nodePath == "")
                                    continue;

                                var parentNode = _xmlDocument.SelectSingleNode(nodePath);
                                var newNode = _xmlDocument.SelectSingleNode(string.Concat(nodePath, "/",
                                    Regex.Replace(translation, "[^0-9A-Za-z]", "")));

                                // New element under an existing parent: AddNode decides whether it
                                // becomes a header, a component element or a deferral.
                                if (parentNode != null && newNode == null)
                                {
                                    AddNode(translation, component, parentNode, classPathElementWeight,
                                        classPathElement);
                                    continue;
                                }

                                // The element name already exists. Only at the last level, and
                                // only when its Label differs from this component's, is another
                                // element with the same name added, which later becomes a group of
                                // same-named siblings; existing category levels are reused as they
                                // are.
                                if (parentNode != null && newNode != null)
                                {
                                    if (classPathElement == 0 && componentWrapper.ClassPathElement.Count == 1 ||
                                        classPathElement == componentWrapper.ClassPathElement.Count - 1)
                                    {
                                        if (newNode.Attributes["Label"]?.Value != component.Label ||
                                            newNode.Attributes["Label"] == null)
                                        {
                                            AddNode(translation, component, parentNode,
                                                classPathElementWeight, classPathElement);
                                        }
                                    }

                                    continue;
                                }

                                // The parent is missing because an earlier level of this path was
                                // not created (for example it was deferred or threw), so nothing
                                // is added at this level.
                                continue;
                            }
                                
                            continue;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception anywhere in one component, such as a translation list shorter
                    // than the class path, is logged and the loop moves on to the next component,
                    // leaving any levels already added in place.
                    UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    continue;
                }
            }

            // The retry runs after every other component has been placed, so paths and names
            // created later in the pass exist by then; it is treated as ordinary, not as add-on,
            // and cannot recurse again.
            if (_unAddedComponents.Count > 0 && !avoidRecursiveCall)
            {
                CreateXmlTreeView(_unAddedComponents, false, true);
            }

            // Here _unAddedComponents holds what the last pass deferred, the retry's if one ran;
            // those components stay out of the tree and are only logged.
            if (_unAddedComponents?.Count > 0)
            {
                UpdateLog.Error("Could not create tree view for following components: " +
                                string.Join(" ", from x in _unAddedComponents select (x.Name)));
            }

            Save();
            return _rootNodes;
        }

        /// <summary>
        /// Looks in the whole component list for the first component with this component's Label
        /// and a Name equal to the element text, and places that one. With no match, a top-level
        /// element becomes a header and a deeper one goes through AddChildXmlToParentXmlNode with
        /// the component itself.
        /// </summary>
        private void AddNode(string translation, ComponentInfoDto component, XmlNode parentNode,
            int classPathElementWeight,
            int classPathElement)
        {
            var count = 0;
            // The element is named by the text stripped to ASCII letters and digits; text that
            // strips to an empty name or to one starting with a digit is rejected by
            // CreateElement, and the caller's catch logs it.
            var element = _xmlDocument.CreateElement(Regex.Replace(translation, "[^0-9A-Za-z]", ""));

            foreach (var item in _components)
            {
                if (item.Label == component.Label && item.Name == translation)
                {
                    count++;
                    AddChildXmlToParentXmlNode(parentNode, item, classPathElementWeight, translation,
                        element);
                    break;
                }
            }

            if (count != 0)
                return;
            
            if (classPathElement == 0)
            {
                AddDummyNode(translation, parentNode, element);
                return;
            }

            AddChildXmlToParentXmlNode(parentNode, component, classPathElementWeight, translation, element);
        }

        /// <summary>
        /// Headers carry no Label or Weight and are inserted as the parent's first child, so a
        /// later header goes ahead of an earlier one.
        /// </summary>
        private void AddDummyNode(string translation, XmlNode parentNode, XmlElement element)
        {
            element.SetAttribute("UniqueName", Regex.Replace(translation, "[^0-9A-Za-z]", ""));
            element.SetAttribute("Name", translation);
            element.SetAttribute("Type", NodeType.Header.ToString());
            parentNode.InsertBefore(element, parentNode.FirstChild);
        }

        /// <summary>
        /// Once a component element with an upgrade code has been placed, every external component
        /// sharing its Name is added as a sibling with the same element name, text and weight, each
        /// keeping its own Label; errors are logged rather than passed on.
        /// </summary>
        private void VerifyExternalComponents(ComponentInfoDto component, string translation, XmlNode parentNode,
            int weight)
        {
            try
            {
                if (component.UpgradeCode == null)
                    return;

                var externalComponentDtos = _components.Where(x => x.Name == component.Name)
                    .ToList();

                foreach (var externalComponent in from externalComponent in externalComponentDtos
                                                  where externalComponent.IsExternalComponent
                                                  select externalComponent)
                {
                    AddExternalComponents(externalComponent, translation, parentNode, weight);
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// A new element counts as present when a child's OuterXml is identical, which needs the
        /// same element name, the same attributes in the same order and no content. Otherwise it is
        /// inserted right after the parent's first child, and the file is rewritten after each
        /// call.
        /// </summary>
        private void AddExternalComponents(ComponentInfoDto component, string translation, XmlNode parentNode, int weight)
        {
            var element = _xmlDocument.CreateElement(Regex.Replace(translation, "[^0-9A-Za-z]", ""));
            element.SetAttribute("UniqueName", Regex.Replace(translation, "[^0-9A-Za-z]", ""));
            element.SetAttribute("Name", translation);
            element.SetAttribute("Label", component.Label);
            element.SetAttribute("Weight", weight.ToString());
            element.SetAttribute("Type", NodeType.ExternalComponent.ToString());
            var exist = false;

            foreach (XmlNode item in parentNode.ChildNodes)
            {
                if (item.OuterXml == element.OuterXml)
                {
                    exist = true;
                    break;
                }
            }

            if (!exist)
                parentNode.InsertAfter(element, parentNode.FirstChild);

            Save();
        }

        /// <summary>
        /// Chooses by name across the whole component list: text that names no component becomes a
        /// header, text equal to this component's Name becomes a ProductComponent element, and text
        /// naming some other component defers this component.
        /// </summary>
        private void AddChildXmlToParentXmlNode(XmlNode parentNode, ComponentInfoDto component, int classPathElementWeight,
            string translation, XmlElement element)
        {
            try
            {
                if (_components.Count(x => x.Name == translation) == 0)
                    AddDummyNode(translation, parentNode, element);
                else if (component.Name == translation)
                {
                    element.SetAttribute("UniqueName", Regex.Replace(translation, "[^0-9A-Za-z]", ""));
                    element.SetAttribute("Name", translation);
                    element.SetAttribute("Label", component.Label);
                    element.SetAttribute("Type", NodeType.ProductComponent.ToString());
                    element.SetAttribute("Weight", classPathElementWeight.ToString());
                    XmlNode last = null;

                    // Non-header siblings are kept in descending Weight: the new element goes
                    // before the first non-header child with no Weight or a smaller one, so equal
                    // weights keep insertion order. With 50 and 30 present, 40 lands between them
                    // and 60 before 50; 10 finds no such child and is inserted as the parent's
                    // first child.
                    foreach (XmlNode child in parentNode.ChildNodes)
                    {
                        if (child.Attributes == null || child.Attributes["Type"].Value ==
                            NodeType.Header.ToString()) continue;

                        if (child.Attributes["Weight"]?.Value == null ||
                            classPathElementWeight > Convert.ToInt32(child.Attributes["Weight"].Value))
                        {
                            last = child;
                            break;
                        }
                    }

                    parentNode.InsertBefore(element, last ?? parentNode.FirstChild);
                    // External components with the same Name are added next, reusing this
                    // element's text and weight.
                    VerifyExternalComponents(component, translation, parentNode, classPathElementWeight);
                }

                else if (_components.Count(x => x.Name == translation) == 0)
                    AddDummyNode(translation, parentNode, element);
                else
                {
                    // Another component owns this name; this one is deferred to
                    // CreateXmlTreeView's retry, which runs after the rest have been placed.
                    _unAddedComponents.Add(component);
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Writes the whole document over Helper/ValviliaTree.xml beside the entry assembly,
        /// throwing InvalidOperationException if that directory cannot be determined.
        /// </summary>
        private void Save()
        {
            _xmlDocument.Save(Path.Combine(
                Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) ??
                throw new InvalidOperationException("Assembly location not found"),
                "Helper", "ValviliaTree.xml"));
        }

        /// <summary>
        /// Builds the XPath of the parent for class path index level by joining, under treeview/,
        /// the stripped current-language text of each earlier level, or the Name when a level has
        /// no translation, with a trailing slash the caller trims. Level 0 gives treeview/, and
        /// level 2 with texts Libraries and Motion gives treeview/Libraries/Motion/. For any level
        /// above 0, component.Translations must be non-null, or this throws and CreateXmlTreeView
        /// logs and skips the rest of that component.
        /// </summary>
        private string GetNodePath(int count, ComponentInfoDto component, int level)
        {
            var result = "treeview/";
            for (int i = 0; i < level; i++)
            {
                var translation = Utility.GetTranslationForCurrentlySelectedLanguageFromDictionaryWithTranslations(
                                      component.Translations.Translation.ElementAt(i).Translations) ??
                                  component.Name;
                if (i == count - 1)
                    result += Regex.Replace(translation, "[^0-9A-Za-z]", "");
                else
                    result = result + (Regex.Replace(translation, "[^0-9A-Za-z]", "")) + "/";
            }

            return result;
        }

        /// <summary>
        /// Converts the element children of node into subordinates of parentNode two levels at a
        /// time: each child becomes a TreeModel and its children are added beneath it. Where a
        /// grandchild has children of its own, the method recurses on that grandchild's first
        /// child. Errors are logged per child, so the remaining children are still converted.
        /// </summary>
        public void AddXmlChildNodesToParentNode(XmlNode node, TreeModel parentNode)
        {
            if (!node.HasChildNodes) return;

            foreach (XmlNode childNode in node.ChildNodes)
            {
                // The relative XPath selects node's children with this element name. When more
                // than one exists, for example a component and an external component sharing a
                // name, the child goes inside a dummy TreeModel named after its Name text rather
                // than directly under parentNode.
                if (node.SelectNodes(childNode.Attributes["UniqueName"].Value).Count > 1)
                {
                    try
                    {
                        var dummyNode = GetDummyNode(childNode, parentNode);
                        // The first of the duplicates creates the dummy and appends its node;
                        // later ones find that dummy by Name and put their node at its front. A
                        // dummy from GetDummyNode that is not used is dropped.
                        if (parentNode.SubOrdinates.Count(x => x.Name == childNode.Attributes["Name"].Value) == 0)
                        {
                            parentNode.SubOrdinates.Add(dummyNode);
                            var childTreeNode = GetSingleNode(childNode);

                            if (childTreeNode != null)
                                dummyNode.SubOrdinates.Add(childTreeNode);
                        }
                        else
                        {
                            dummyNode =
                                parentNode.SubOrdinates.FirstOrDefault(x =>
                                    x.Name == childNode.Attributes["Name"].Value);

                            var childTreeNode = GetSingleNode(childNode);

                            if (childTreeNode != null)
                                dummyNode?.SubOrdinates.Insert(0, childTreeNode);
                        }

                        if (!childNode.HasChildNodes) continue;

                        for (var i = 0; i < childNode.ChildNodes.Count; i++)
                        {
                            var grandchildParent = GetChildDummyNodeIfExists(childNode, dummyNode, i);

                            // GetChildDummyNodeIfExists returns the same object only when the
                            // grandchild is not duplicated; otherwise it has already placed the
                            // grandchild's node inside a nested dummy.
                            if (dummyNode == grandchildParent)
                            {
                                var grandchildTreeNode = GetSingleNode(childNode.ChildNodes.Item(i));

                                if (grandchildTreeNode != null)
                                    grandchildParent?.SubOrdinates.Add(grandchildTreeNode);
                            }

                            if (!childNode.ChildNodes.Item(i).HasChildNodes)
                                continue;

                            // The recursion receives the grandchild's first child, so it converts
                            // that element's children, attaching them under the first subordinate
                            // of grandchildParent.
                            if (grandchildParent != null)
                                AddXmlChildNodesToParentNode(childNode.ChildNodes.Item(i).ChildNodes.Item(0),
                                    grandchildParent.SubOrdinates
                                        .ElementAt(0));
                        }
                    }
                    catch (Exception ex)
                    {
                        UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    }

                    continue;
                }

                try
                {
                    // Non-duplicated child: its node is appended, and the last subordinate,
                    // normally that new node, becomes the parent for its children. When
                    // GetSingleNode returns null for a label already registered, the children
                    // attach to whatever subordinate was last; if there is none, the index throws
                    // and is logged.
                    var childTreeNode = GetSingleNode(childNode);

                    if (childTreeNode != null)
                        parentNode.SubOrdinates.Add(childTreeNode);

                    if (!childNode.HasChildNodes)
                        continue;

                    for (var i = 0; i < childNode.ChildNodes.Count; i++)
                    {
                        var grandchildParent = GetChildDummyNodeIfExists(childNode, parentNode.SubOrdinates[parentNode.SubOrdinates.Count - 1],
                            i);
                        if (parentNode.SubOrdinates[parentNode.SubOrdinates.Count - 1] == grandchildParent)
                        {
                            var grandchildTreeNode = GetSingleNode(childNode.ChildNodes.Item(i));

                            if (grandchildTreeNode != null)
                                parentNode.SubOrdinates[parentNode.SubOrdinates.Count - 1].SubOrdinates.Add(grandchildTreeNode);
                        }

                        if (childNode.ChildNodes.Item(i).HasChildNodes)
                        {
                            AddXmlChildNodesToParentNode(childNode.ChildNodes.Item(i).ChildNodes.Item(0),
                                (grandchildParent.SubOrdinates)
                                .ElementAt(0));
                        }
                    }
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns parentNode unchanged when the child at childIndex has a unique element name
        /// among childNode's children. Otherwise it returns a dummy under parentNode named after
        /// that child's Name text, creating and appending it or reusing the existing one. In that
        /// case the child's node has already been placed inside it, at the end of a new dummy or at
        /// the front of an existing one.
        /// </summary>
        private TreeModel GetChildDummyNodeIfExists(XmlNode childNode, TreeModel parentNode, int childIndex)
        {
            var dummyNode = parentNode;

            if (childNode.SelectNodes(childNode.ChildNodes[childIndex].Attributes["UniqueName"].Value).Count <= 1)
                return dummyNode;

            dummyNode = GetDummyNode(childNode.ChildNodes[childIndex], parentNode);
            if (parentNode.SubOrdinates.Count(x => x.Name == childNode.ChildNodes[childIndex].Attributes["Name"].Value) ==
                0)
            {
                parentNode.SubOrdinates.Add(dummyNode);
                var node = GetSingleNode(childNode.ChildNodes[childIndex]);

                if (node != null)
                    dummyNode.SubOrdinates.Add(node);
            }
            else
            {
                dummyNode =
                    parentNode.SubOrdinates.FirstOrDefault(x =>
                        x.Name == childNode.ChildNodes[childIndex].Attributes["Name"].Value);

                var node = GetSingleNode(childNode.ChildNodes[childIndex]);

                if (node != null)
                    dummyNode?.SubOrdinates.Insert(0, node);
            }

            return dummyNode;
        }

        /// <summary>
        /// Creates a grouping TreeModel with the given parent and the element's Name text, marked
        /// IsDummyNode and using the FeatureSelectionViewModel from the SimpleIoc container;
        /// returns null for a node without attributes.
        /// </summary>
        private static TreeModel GetDummyNode(XmlNode child, TreeModel parent)
        {
            TreeModel viewModel = null;
            if (child.Attributes != null)
                viewModel = new TreeModel(parent, SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>())
                { Name = child.Attributes["Name"].Value, IsDummyNode = true };

            return viewModel;
        }

        /// <summary>
        /// A Header without Label becomes a dummy node with its Name text, a labelled element
        /// becomes a component node built from the first component with that Label, and anything
        /// else gives null. Component nodes are registered in AvailableTreeNodes by label, and an
        /// already registered label yields null, so each label appears at most once in the tree.
        /// </summary>
        private TreeModel GetSingleNode(XmlNode child)
        {
            if (child.Attributes == null)
                return null;

            if (child.Attributes["Label"] == null)
            {
                if (child.Attributes["Type"].Value == NodeType.Header.ToString())
                {
                    return new TreeModel(null, SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>())
                    { Name = child.Attributes["Name"].Value, IsDummyNode = true };
                }
            }

            if (child.Attributes["Label"] != null)
            {
                // First throws if no component carries this Label; the callers' catch blocks log
                // it.
                var c = _components.First(x => x.Label == child.Attributes["Label"].Value);
                var viewModel = new TreeModel(null, SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>())
                {
                    Name = c.Name,
                    ComponentLabel = child.Attributes["Label"].Value
                };

                UpdatePropertyValues(viewModel, c);

                // A component with a local offer id starts Collapsed unless the element is an
                // external component.
                if (c.LocalOfferId != null && child.Attributes["Type"].Value != NodeType.ExternalComponent.ToString())
                    viewModel.Visibility = Visibility.Collapsed;
                if (!SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>().AvailableTreeNodes.ContainsKey(viewModel.ComponentLabel))
                    SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>().AvailableTreeNodes.Add(viewModel.ComponentLabel, viewModel);
                else
                    return null;

                return viewModel;
            }

            return null;
        }

        /// <summary>
        /// A header becomes a category node appended at the end and filled from its XML subtree,
        /// while a component element becomes a top-level node inserted at the front, so top-level
        /// components appear in reverse XML order ahead of all categories. An exception, including
        /// one from GetSingleNode returning null for an already registered label, ends the loop,
        /// and the nodes built so far are returned.
        /// </summary>
        public ObservableCollection<TreeModel> GetTreeNodes(XmlNode xmlRootNodes)
        {
            var treeNodeModels = new ObservableCollection<TreeModel>();

            try
            {
                foreach (XmlNode child in xmlRootNodes)
                {
                    if (child.Attributes != null)
                        if (child.Attributes["Type"].Value != NodeType.Header.ToString())
                        {
                            var treeModel = GetSingleNode(child);

                            treeModel.ComponentsCategory = false;

                            treeNodeModels.Insert(0, treeModel);
                        }

                        else
                        {
                            var tree = new TreeModel(null, SimpleIoc.Default.GetInstance<FeatureSelectionViewModel>())
                                {Name = child.Attributes["Name"].Value, ComponentsCategory = true, IsDummyNode = true};

                            treeNodeModels.Add(tree);

                            AddXmlChildNodesToParentNode(child, tree);

                        }
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
            }

            return treeNodeModels;
        }

        /// <summary>
        /// Copies display data from the component onto the node; ChangeSelection is set to true for
        /// installed components and otherwise left as it is.
        /// </summary>
        private void UpdatePropertyValues(TreeModel treeModel, ComponentInfoDto componentInfoDto)
        {
            treeModel.Description = componentInfoDto.Description;
            treeModel.Name = componentInfoDto.DisplayName;
            treeModel.Version = componentInfoDto.Version;
            treeModel.Build = componentInfoDto.Build;
            treeModel.ProductRequirements = componentInfoDto.Requirements.RequiresProduct.ToList();
            treeModel.IsInstalled = componentInfoDto.IsInstalled;
            treeModel.IsSelectable = componentInfoDto.IsSelectable;
            treeModel.LocalOfferCode = componentInfoDto.LocalOfferId;

            if (componentInfoDto.IsInstalled)
                treeModel.ChangeSelection = componentInfoDto.IsInstalled;

            // Precedence is external, then add-on, then a corresponding product, shown as its name
            // plus V and the second '-'-separated part of its label (label X-3.1 gives V3.1), and
            // otherwise the current product. A corresponding product label with no '-' throws
            // IndexOutOfRangeException.
            treeModel.Type = componentInfoDto.IsExternalComponent
                ? FeatureSelectionStrings.ExternalComponent
                : componentInfoDto.IsAddOn
                    ? FeatureSelectionStrings.AddOnOrPatch
                    : !string.IsNullOrEmpty(componentInfoDto.CorrespondingProductLabel)
                        ? componentInfoDto.CorrespondingProductName + " V" +
                          componentInfoDto.CorrespondingProductLabel.Split(new[] { '-' })[1]
                        : FeatureSelectionStrings.CurrentProduct;

            treeModel.InstallMode = componentInfoDto.InstallMode;

            treeModel.ValviliaRequirements = componentInfoDto.Requirements.RequiresValvilia.ToList();

            // UncompressedSize is divided by 1024 three times, so 1,610,612,736 gives 1.5. The
            // float passes through its invariant text and is parsed with en-GB, which uses the
            // same decimal point, so the double receives the float's short decimal form rather
            // than its widened binary value.
            treeModel.RequiredSpace =
                double.Parse(
                    (componentInfoDto.UncompressedSize / 1024f / 1024f / 1024f)
                    .ToString(CultureInfo.InvariantCulture), CultureInfo.CreateSpecificCulture("en-GB"));
        }

        /// <summary>
        /// Written to the Type attribute by name and compared as strings, so the numeric values
        /// never appear in the XML.
        /// </summary>
        public enum NodeType
        {
            DummyNode = 0,
            ProductComponent = 1,
            AddOn = 2,
            Header = 3,
            ExternalComponent = 4,
        }
    }
}
