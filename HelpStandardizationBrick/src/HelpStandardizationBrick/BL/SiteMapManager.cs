/*
 * Merges a server help site map, staged as XML under the temp folder, into the local copy kept in
 * the product's help version folder, then saves it both as XML and as a JavaScript string file.
 * The constructor drives everything: it locates both files, seeds the local file from the server
 * one when it is missing, and runs the comparison. The comparison walks root, product, version and
 * language, then nested Folder and HelpBook elements. Each level matches a server element to a
 * local sibling by attribute, deep-copies it in when missing, and fills a HelpStructItem tree
 * whose language roots are collected in LanguageStructItems. Local book elements are indexed in
 * BookXElements, so later visibility and reference-number edits land in the tree that
 * SaveLocalSiteMap writes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using HelpStandardizationBrick.SiteMapHelpers;
using Logger = JaldeMex.DownloadBrick.Logger;

namespace HelpStandardizationBrick.BL
{
    internal class SiteMapManager
    {
        private const string HelpBrickSiteMapFileName = "HelpBrick-sitemap.xml";
        private const string SiteMapManagement        = "SiteMapManagement";
        private const string XEleRoot                 = "HelpBrickStructureFile";
        private const string XEleLanguage             = "Language";
        private const string XEleStructureInfo        = "StructureInfo";
        private const string XEleFolder               = "Folder";
        private const string XEleHelpBook             = "HelpBook";
        private const string XEleVisibility           = "HelpBookVisibility";
        private const string XEleTitle                = "Title";
        private const string XEleHelpBookDownloadPath = "RelativePath";
        private const string XEleHelpBookFolderSize   = "FolderSize";
        private const string XEleHelpBookReferenceNumber = "HelpBookReferenceNumber";
        private const string XEleHelpBookNewestReferenceNumber = "HelpBookNewestReferenceNumber";
        private const string XEleVersion              = "Version";
        private const string XAttrValue               = "value";
        private const string XEleProduct              = "HelpProduct";
        private const string XAttrId                  = "id";
        private const string XAttrInstalled           = "installed";
        /// <summary>
        /// Written through bool.ToString, so the installed attribute reads "True".
        /// </summary>
        private const bool   Installed                = true;
        private const string XEleProductTitle         = "Product";
        private const string XEleShortDescription     = "ShortDescription";

        /// <summary>
        /// Folder for this product and version, ending in a slash so file names can be appended
        /// directly; built in the constructor from BaseFileUri.
        /// </summary>
        private readonly Uri    _localHelpVersionPath;
        /// <summary>
        /// Merged local map; stays null when no server map is staged or the comparison fails, and
        /// then SaveLocalSiteMap only logs instead of writing.
        /// </summary>
        private readonly XDocument _localSiteMap;
        /// <summary>
        /// One entry per processed Language element, holding that language's top-level folders and
        /// books, with its value attribute as the language label.
        /// </summary>
        internal ObservableCollection<LanguageCollectionOfHelpStructs> LanguageStructItems = new ObservableCollection<LanguageCollectionOfHelpStructs>();
        /// <summary>
        /// Local HelpBook elements keyed by their id attribute, filled during the merge and used by
        /// UpdateBookReferenceNumber and SetBookVisibility.
        /// </summary>
        internal readonly Dictionary<string, XElement> BookXElements;

        internal SiteMapManager()
        {
            try
            {
                _localHelpVersionPath = new Uri(HelpStandardization.Instance.BaseFileUri, new Uri(
                        "./" + HelpStandardization.Instance.Product + "/" + HelpStandardization.Instance.ProductVersion
                        + "/", UriKind.Relative));
                var tempPath = Path.GetTempPath();
                // The server map is expected at
                // <temp>/<product>/<version>/SiteMapManagement/HelpBrick-sitemap.xml.
                var sourceSiteMapPath = new Uri(tempPath + HelpStandardization.Instance.Product + "/" +
                    HelpStandardization.Instance.ProductVersion + "/" + SiteMapManagement + "/" +
                    HelpBrickSiteMapFileName);
                var targetSiteMapPath = new Uri(_localHelpVersionPath.ToString() + HelpBrickSiteMapFileName);

                BookXElements = new Dictionary<string, XElement>();
                // Without a staged server map nothing is loaded or saved, and _localSiteMap stays
                // null.
                if (File.Exists(sourceSiteMapPath.LocalPath))
                {
                    var serverSiteMap = GetSiteMapAsXDocument(sourceSiteMapPath.LocalPath);
                    // First run: the local file is seeded with the server copy, so the comparison
                    // below starts from identical content.
                    if (!File.Exists(targetSiteMapPath.LocalPath) && File.Exists(sourceSiteMapPath.LocalPath))
                    {
                        try
                        {
                            File.Copy(sourceSiteMapPath.LocalPath, targetSiteMapPath.LocalPath, true);
                        }
                        catch (Exception e)
                        {
                            HelpBrickLogger.Error("Exception copying of site map. Exception: " + e);
                        }
                    }

                    // If the local file cannot be parsed, GetSiteMapAsXDocument deletes it and
                    // returns null; the comparison then rebuilds the local map from the server
                    // children.
                    if (File.Exists(targetSiteMapPath.LocalPath))
                    {
                        _localSiteMap = GetSiteMapAsXDocument(targetSiteMapPath.LocalPath);
                        _localSiteMap = CompareServerSiteMapToLocalSiteMap(serverSiteMap, _localSiteMap);
                    }
                    else
                    {
                        // The copy failed, so the server document is compared with itself; it is
                        // edited in place and becomes the local map.
                        _localSiteMap = CompareServerSiteMapToLocalSiteMap(serverSiteMap, serverSiteMap);
                    }
                    // Runs even when the comparison returned null, in which case SaveLocalSiteMap
                    // only logs an error.
                    SaveLocalSiteMap();
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Exception during site map initialization. Exception: " + e);
            }
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be parsed; both cases are logged as
        /// fatal.
        /// </summary>
        private XDocument GetSiteMapAsXDocument(string siteMapPath)
        {
            XDocument map = null;
            // Normalizes the path once, so the existence check, the load and the delete all use
            // the same absolute path.
            siteMapPath = Path.GetFullPath(siteMapPath);
            if (File.Exists(siteMapPath))
            {
                try
                {
                    map = XDocument.Load(siteMapPath);
                }
                catch (Exception e)
                {
                    Logger.Fatal("Source SiteMap cold not be read. Exception: " + e);
                    try
                    {
                        // is created again next time. we delete it to reduce riske of failing. 
                        File.Delete(siteMapPath);
                    }
                    catch (Exception e2)
                    {
                        HelpBrickLogger.Error("Trying to delete corrupted site Map file also failed with exception: " + e2);
                    }
                }
            }
            else
            {
                Logger.Fatal("Source SiteMap was not found. Map is null.");
            }
            return map;
        }

        /// <summary>
        /// Returns the merged local map, or null when the server map has no root, its root is not
        /// HelpBrickStructureFile, or any step throws. The local document passed in is modified in
        /// place unless it is replaced below.
        /// </summary>
        public XDocument CompareServerSiteMapToLocalSiteMap(XDocument serverMap, XDocument localMap)
        {
            XDocument returnMap = null;
            try
            {
                bool performComparison = true;
                if (serverMap?.Root == null)
                {
                    HelpBrickLogger.Error("server site map doesn't contain a root element");
                    performComparison = false;
                }
                else if (!serverMap.Root.Name.LocalName.Equals(XEleRoot))
                {
                    HelpBrickLogger.Error("server site map root name doesn't match with expected root name");
                    performComparison = false;
                }

                if (performComparison)
                {
                    // A missing or foreign local root is replaced by a new root holding deep
                    // copies of all server children. The walk that follows then finds every server
                    // element already present locally.
                    if (localMap?.Root == null || !localMap.Root.Name.LocalName.Equals(XEleRoot))
                    {
                        Logger.Warn("local site map doesn't have root or root name doesn't match with expected root name, copying server map");
                        localMap = new XDocument((new [] {new XElement(XEleRoot)}));
                        foreach (var serverMapChild in serverMap.Root.Elements())
                        {
                            AddContentAsChild(serverMapChild, localMap.Root);
                        }
                    }

                    ProcessRootLevel(serverMap.Root, localMap.Root);
                    returnMap = localMap;
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Error during the comparison of site maps. Exception: " + e);
            }

            return returnMap;
        }

        /// <summary>
        /// The XElement copy constructor makes a deep copy, so later edits to the local tree leave
        /// the server document untouched unless both are the same document. The copy is returned so
        /// callers keep working on the element that now sits inside parent.
        /// </summary>
        private static XElement AddContentAsChild(XElement content, XElement parent)
        {
            var element = new XElement(content); // ok since we save the file afterwards
            parent.Add(element);
            return element;
        }

        /// <summary>
        /// Each server Language is matched to a local child by its value attribute, mapped, and has
        /// its StructureInfo merged. The resulting language item is then appended to
        /// LanguageStructItems.
        /// </summary>
        private void ProcessVersionLevel(XElement serverVersion, XElement localVersion, HelpStructItem parent)
        {
            foreach (var versionElementChild in serverVersion.Elements())
            {
                if (versionElementChild.Name.LocalName.Equals(XEleLanguage))
                {
                    var languageStructItem = new HelpStructItem(parent);
                    // Every local child is considered, not only Language elements, and the first
                    // one with the same value attribute is taken; two missing attributes also
                    // count as a match.
                    var localLanguageEle = localVersion.Elements().Where(x => x.Attribute(XAttrValue)?.Value ==
                        versionElementChild.Attribute(XAttrValue)?.Value);
                    XElement localLanguage;
                    if (!localLanguageEle.Any())
                    {
                        localLanguage = AddContentAsChild(versionElementChild, localVersion);
                    }
                    else
                        localLanguage = localLanguageEle.First();

                    TryMapLanguagePropertiesToStructItemProperty(localLanguage, languageStructItem);

                    var serverStructureInfo = versionElementChild.Element(XEleStructureInfo);
                    // Returns from the whole method, so Language elements after this one are not
                    // processed and this one is not added to LanguageStructItems.
                    if (serverStructureInfo == null)
                    {
                        Logger.Warn("server sitemap doesn't have a structureInfo element");
                        return;
                    }

                    var localStructureInfo = localLanguage.Element(XEleStructureInfo);
                    if (localStructureInfo == null)
                        localStructureInfo = AddContentAsChild(serverStructureInfo, localLanguage);
                    ProcessStructureLevel(serverStructureInfo, localStructureInfo, languageStructItem);
                    LanguageStructItems.Add(new LanguageCollectionOfHelpStructs {HelpStruct = languageStructItem.HelpStructItemChilds, Language = languageStructItem.Description});
                }
                else
                {
                    // Each non-Language child is passed as the version element, so the parent's
                    // Name and Description are read from that child's own Product and
                    // ShortDescription sub-elements.
                    TryMapVersionPropertiesToStructItemProperty(versionElementChild, parent); // no need for further comparison
                }
            }
        }

        private static void TryMapLanguagePropertiesToStructItemProperty(XElement languageElement, HelpStructItem languageStructItem)
        {
            // The id attribute becomes Name and the value attribute becomes Description;
            // Description is later used as the language label.
            languageStructItem.Name = languageElement.Attribute(XAttrId)?.Value;
            languageStructItem.Description = languageElement.Attribute(XAttrValue)?.Value;
        }

        /// <summary>
        /// Recursively merges Folder and HelpBook children; elements with any other name are
        /// ignored.
        /// </summary>
        private void ProcessStructureLevel(XElement serverStructureParentElement, XElement localStructureParentElement, HelpStructItem parent)
        {
            // ToList takes a snapshot because ProcessHelpBookElement removes and re-adds elements.
            // When the server and local documents are the same, a lazy enumeration would walk a
            // collection that changes under it.
            foreach (var serverStructureElement in serverStructureParentElement.Elements().ToList())
            {   // the folder and HelpBook elements 
                switch (serverStructureElement.Name.LocalName)
                {
                    case XEleFolder:
                        ProcessFolderElement(serverStructureElement, localStructureParentElement, parent);
                        break;
                    case XEleHelpBook:
                        ProcessHelpBookElement(serverStructureElement, localStructureParentElement, parent);
                        break;
                }
            }
        }

        /// <summary>
        /// A downloaded book keeps its local element, becomes visible and is checked for updates.
        /// Any other book is replaced by a fresh server copy and marked invisible, so only
        /// downloaded books keep local content.
        /// </summary>
        private void ProcessHelpBookElement(XElement serverStructureElement, XElement localStructureParentElement, HelpStructItem parent)
        {
            
            HelpStructItem bookStructItem = new HelpStructItem(parent);
            var localHelpBookE = localStructureParentElement.Elements().Where(x => x.Attribute(XAttrId)?.Value ==
                serverStructureElement.Attribute(XAttrId)?.Value);
            XElement localHelpBook;

            // A book missing locally gets a copy added, which the download check below then judges
            // like any other book.
            if (!localHelpBookE.Any()) 
            {
                localHelpBook = AddContentAsChild(serverStructureElement, localStructureParentElement);
            }
            else
            {
                localHelpBook = localHelpBookE.First();
            }

            if (IsLocallyDownloaded(localHelpBook))
            {
                SetVisibility(localHelpBook, true);
                CompareBookReferenceNumbers(serverStructureElement, localHelpBook, bookStructItem);
            }
            else
            {
                // The replacement is appended at the end of the parent, so sibling order can
                // change.
                localHelpBook.Remove();
                localHelpBook = AddContentAsChild(serverStructureElement, localStructureParentElement);
                SetVisibility(localHelpBook, false);
            }
            // Registered after any replacement, so the dictionary holds the element that is
            // actually in the local tree.
            RegisterBookInDictionary(localHelpBook);
            TryMapBookPropertiesToStructItem(localHelpBook, bookStructItem);
        }

        /// <summary>
        /// Books without an id are skipped. A second book whose id is already present makes
        /// Dictionary.Add throw, which ends the walk through the catch in ProcessRootLevel.
        /// </summary>
        private void RegisterBookInDictionary(XElement localHelpBook)
        {
            if (localHelpBook.Attribute(XAttrId)?.Value != null)
            {
                BookXElements.Add(localHelpBook.Attribute(XAttrId).Value, localHelpBook);
            }
        }

        /// <summary>
        /// Matches a folder by id and copies it in when missing. Its properties are mapped from the
        /// local element, then the walk recurses with the server folder and the local folder as the
        /// new parents.
        /// </summary>
        private void ProcessFolderElement(XElement serverStructureElement, XElement localStructureParentElement, HelpStructItem parent)
        {
            var folderStructItem = new HelpStructItem(parent);

            var localFolderElement = localStructureParentElement.Elements().Where(x => x.Attribute(XAttrId)?.Value ==
                serverStructureElement.Attribute(XAttrId)?.Value);

            XElement localFolder;

            if (!localFolderElement.Any())
            {
                localFolder = AddContentAsChild(serverStructureElement, localStructureParentElement);
            }
            else
            {
                localFolder = localFolderElement.First();
            }

            TryMapFolderElementPropertiesToStructItemProperty(localFolder, folderStructItem);
            ProcessStructureLevel(serverStructureElement, localFolder, folderStructItem);
        }

        /// <summary>
        /// Writes "true" or "false"; a book without a HelpBookVisibility element is left unchanged
        /// and is later mapped as not downloaded.
        /// </summary>
        private static void SetVisibility(XElement localHelpbook, bool visible)
        {
            if (localHelpbook?.Element(XEleVisibility) != null)
            {
                localHelpbook.Element(XEleVisibility).Value = visible.ToString().ToLowerInvariant();
            }
        }

        private static void TryMapFolderElementPropertiesToStructItemProperty(XElement folderElement, HelpStructItem structItem)
        {
            structItem.Name = folderElement.Element(XEleTitle)?.Value;
            structItem.Description = folderElement.Element(XEleShortDescription)?.Value;
            // Folders are never preselected and never flagged for updates.
            structItem.HelpItemType = HelpStructItem.ItemType.Folder;
            structItem.IsChecked = false;
            structItem.IsUpdateAvailable = false;

            var relativePath = folderElement.Element(XEleHelpBookDownloadPath)?.Value;
            structItem.RelativePath = RemoveVersionFromPath(relativePath);
        }

        /// <summary>
        /// Reads from the local element, so IsDownloaded reflects the visibility just written by
        /// ProcessHelpBookElement.
        /// </summary>
        private static void TryMapBookPropertiesToStructItem(XElement localHelpbookElement, HelpStructItem bookStructItem)
        {
            bookStructItem.Name = localHelpbookElement.Element(XEleTitle)?.Value;
            bookStructItem.Description = localHelpbookElement.Element(XEleShortDescription)?.Value;
            var relativePath = localHelpbookElement.Element(XEleHelpBookDownloadPath)?.Value;
            bookStructItem.RelativePath = RemoveVersionFromPath(relativePath);
            // A missing visibility element counts as false; otherwise the text must be true or
            // false, in any letter case, for bool.Parse.
            bookStructItem.IsDownloaded = bool.Parse(localHelpbookElement.Element(XEleVisibility)?.Value ?? "false");
            bookStructItem.IsChecked = bookStructItem.IsDownloaded;
            bookStructItem.HelpItemType = HelpStructItem.ItemType.HelpBook;
            // Convert.ToInt64 returns 0 for a null string, so a missing size element gives size 0.
            bookStructItem.Size = Convert.ToInt64(localHelpbookElement.Element(XEleHelpBookFolderSize)?.Value);
            bookStructItem.Id = localHelpbookElement.Attribute(XAttrId)?.Value;
        }

        /// <summary>
        /// Drops everything before the first backslash and keeps the backslash itself:
        /// "v2\Books\Intro" becomes "\Books\Intro". Null or empty input gives an empty string.
        /// </summary>
        private static string RemoveVersionFromPath(string relativePath)
        {
            string returnString = "";
            if (!string.IsNullOrEmpty(relativePath))
            {
                int indexOfFirstBackslash = relativePath.IndexOf('\\');
                returnString = relativePath.Substring(indexOfFirstBackslash);
            }
            return returnString;
        }

        /// <summary>
        /// Compare help book reference numbers
        /// </summary>
        /// <param name="serverHelpBook">server help book sitemap element</param>
        /// <param name="localHelpBook">local help book sitemap element</param>
        /// <param name="bookStructItem">HelpStructItem sitemap item</param>
        private void CompareBookReferenceNumbers(XElement serverHelpBook, XElement localHelpBook, HelpStructItem bookStructItem)
        {
            // This is a culture-invariant text comparison, not a numeric one: with server "0042"
            // and local "0041" the result is positive and an update is flagged. A null string
            // sorts below any string, so a server number with no local counterpart also counts as
            // newer.
            int result = string.Compare(serverHelpBook.Element(XEleHelpBookReferenceNumber)?.Value, localHelpBook.Element(XEleHelpBookReferenceNumber)?.Value, StringComparison.InvariantCulture);
            bookStructItem.IsUpdateAvailable = result > 0;
            if(bookStructItem.IsUpdateAvailable)
            {
                // Reached only when result is positive, which requires the server element to
                // exist. The newer number is stored beside the current one until
                // UpdateBookReferenceNumber promotes it.
                if (localHelpBook.Element(XEleHelpBookNewestReferenceNumber) == null)
                {
                    var element = new XElement(XEleHelpBookNewestReferenceNumber) {Value = serverHelpBook.Element(XEleHelpBookReferenceNumber).Value};
                    localHelpBook.Add(element);
                }
                else
                {
                    localHelpBook.Element(XEleHelpBookNewestReferenceNumber).Value = serverHelpBook.Element(XEleHelpBookReferenceNumber).Value;
                }
            }
        }

        /// <summary>
        /// A book counts as downloaded when either a folder exists at its relative path under the
        /// local version folder, or a file at that path with ".pdf" appended.
        /// </summary>
        private bool IsLocallyDownloaded(XElement localHelpBook)
        {
            // Prefixing "." marks the stripped path as relative, so it is resolved against
            // _localHelpVersionPath.
            var relativeBookUri = new Uri("." + RemoveVersionFromPath(localHelpBook.Element(XEleHelpBookDownloadPath)?.Value),
                         UriKind.Relative);
            var bookUri = new Uri(_localHelpVersionPath, relativeBookUri);
            var folderLocation = bookUri.LocalPath;
            var pdfLocation = folderLocation + ".pdf";
            return Directory.Exists(folderLocation) || File.Exists(pdfLocation);
        }

        /// <summary>
        /// Writes one JavaScript statement to HelpBrick-sitemap.js beside the XML file. It assigns
        /// the whole XML text, without declaration or indentation, to se_helpBrickConfigXmlStr.
        /// </summary>
        private void TransformXmlSiteMapToJsSiteMap(XDocument localSiteMap)
        {
            var jsSiteMapPath = Path.Combine(_localHelpVersionPath.LocalPath, "HelpBrick-sitemap.js");
            string text;

            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream();

                var xw = XmlWriter.Create(ms, new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    Encoding = Encoding.UTF8,
                    Indent = false,
                    NewLineOnAttributes = false
                });

                using (var sr = new StreamReader(ms, Encoding.UTF8))
                {
                    localSiteMap.Save(xw);
                    xw.Flush();

                    // Rewinds the stream so the reader sees everything the writer produced.
                    ms.Position = 0;
                    text = sr.ReadToEnd();
                }
            }
            finally
            {
                ms?.Dispose();
            }

            // Backslashes are escaped before quotes so that the backslashes added for quotes are
            // not doubled: a"b\c becomes a\"b\\c.
            text = text.Replace("\\", "\\\\");
            text = text.Replace("\"", "\\\"");
            // A raw line break would end the JavaScript string literal, so line breaks are
            // removed.
            text = text.Replace(Environment.NewLine, string.Empty);

            string sitemapScript = "var se_helpBrickConfigXmlStr = \"" + text + "\";";

            // Overwrites any previous script file.
            using (var sw = new StreamWriter(jsSiteMapPath, false, Encoding.UTF8))
            {
                sw.Write(sitemapScript);
                sw.Flush();
            }
        }

        /// <summary>
        /// Promotes the stored newest reference number to the current one in memory, so the next
        /// comparison no longer reports an update; SaveLocalSiteMap must be called to persist the
        /// change. The book needs a HelpBookNewestReferenceNumber element, which
        /// CompareBookReferenceNumbers adds only after finding a newer server number. Unknown or
        /// empty ids are ignored.
        /// </summary>
        public void UpdateBookReferenceNumber(string helpBookId)
        {
            if (!string.IsNullOrEmpty(helpBookId) && BookXElements.ContainsKey(helpBookId))
            {
                BookXElements.TryGetValue(helpBookId,out var helpBook);
                helpBook.Element(XEleHelpBookReferenceNumber).Value = helpBook.Element(XEleHelpBookNewestReferenceNumber).Value;
            }
        }

        /// <summary>
        /// Changes the visibility of an indexed book in memory only; unknown or empty ids are
        /// ignored, and SaveLocalSiteMap persists the change.
        /// </summary>
        public void SetBookVisibility(string helpBookId, bool visible)
        {
            if (!string.IsNullOrEmpty(helpBookId) && BookXElements.ContainsKey(helpBookId))
            {
                BookXElements.TryGetValue(helpBookId, out var helpBook);
                helpBook.Element(XEleVisibility).Value = visible.ToString().ToLowerInvariant();
            }
        }

        /// <summary>
        /// Failures are logged, not thrown, so callers cannot tell whether the files were written.
        /// </summary>
        public void SaveLocalSiteMap()
        {
            try
            {
                if (_localSiteMap != null)
                {
                    // _localHelpVersionPath ends in a slash, so plain concatenation forms the file
                    // path.
                    _localSiteMap.Save(_localHelpVersionPath.LocalPath + HelpBrickSiteMapFileName);
                    TransformXmlSiteMapToJsSiteMap(_localSiteMap);
                }
                else
                {
                    HelpBrickLogger.Error("Local Site Map not set, perform a comparison first");
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Failed to save local SiteMap. Exception: " + e);
            }
        }

        /// <summary>
        /// Merges each Version child, matching a local version only when both the value and id
        /// attributes agree; other product children are ignored.
        /// </summary>
        private void ProcessProductLevel(XElement serverProduct, XElement localProduct, HelpStructItem parent)
        {
            foreach (var productElementChild in serverProduct.Elements())
            {
                if (productElementChild.Name.LocalName.Equals(XEleVersion))
                {
                    var versionStructItem = new HelpStructItem(parent);

                    var localVersionEle = localProduct.Elements().Where(x => x.Attribute(XAttrValue)?.Value ==
                        productElementChild.Attribute(XAttrValue)?.Value).Where(x => x.Attribute(XAttrId)?.Value ==
                        productElementChild.Attribute(XAttrId)?.Value);

                    XElement localVersion;
                    if (!localVersionEle.Any())
                    {
                        localVersion = AddContentAsChild(productElementChild, localProduct);
                    }
                    else
                    {
                        localVersion = localVersionEle.First();
                    }

                    // Version item properties come from the server element, unlike product, folder
                    // and book items, which read the local one.
                    TryMapVersionPropertiesToStructItemProperty(productElementChild, versionStructItem);
                    ProcessVersionLevel(productElementChild, localVersion, versionStructItem);
                }
            }
        }

        private static void TryMapVersionPropertiesToStructItemProperty(XElement versionElementChild, HelpStructItem versionStructItem)
        {
            versionStructItem.Name = versionElementChild.Element(XEleProductTitle)?.Value;
            versionStructItem.Description = versionElementChild.Element(XEleShortDescription)?.Value;
        }

        /// <summary>
        /// Marks the local map as installed, then merges the single expected HelpProduct child.
        /// </summary>
        private void ProcessRootLevel(XElement serverRoot, XElement localRoot)
        {
            try
            {
                // mark installed in sitemap
                if (localRoot.Attribute(XAttrInstalled) != null)
                {
                    localRoot.Attribute(XAttrInstalled).Value = Installed.ToString();
                }
                else
                {
                    localRoot.Add(new XAttribute(XAttrInstalled, Installed.ToString()));
                }

                // Any child count other than one, including an empty root, is logged, and the
                // struct items are left empty.
                if (serverRoot.Elements().Count() != 1)
                {
                    HelpBrickLogger.Error(
                        "More than one element was found under the root folder ('HelpBrickStructureFile') in the sitemap");
                }
                else
                {
                    foreach (var serverProduct in serverRoot.Elements())
                    {
                        if (serverProduct.Name.LocalName.Equals(XEleProduct))
                        {
                            // Product items are the tree roots, so they have no parent.
                            var productStructItem = new HelpStructItem(null);

                            // Products are matched by id attribute; with no match, a deep copy of
                            // the server product is appended.
                            var localProductEle = localRoot.Elements()
                                .Where(x => x.Attribute(XAttrId)?.Value == serverProduct.Attribute(XAttrId)?.Value);
                            XElement localProduct;

                            if (localProductEle.Any())
                            {
                                localProduct = localProductEle.First();
                            }
                            else
                            {
                                localProduct = AddContentAsChild(serverProduct, localRoot);
                            }

                            TryMapProductPropertiesToStructItemProperty(localProduct, productStructItem);
                            ProcessProductLevel(serverProduct, localProduct, productStructItem);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Exception during processing of Site map Root level. Exception: " + e);
            }
        }

        private void TryMapProductPropertiesToStructItemProperty(XElement productElement, HelpStructItem productStructItem)
        {
            productStructItem.Name = productElement.Element(XEleProductTitle)?.Value;
            productStructItem.Description = productElement.Element(XEleShortDescription)?.Value;
        }
    }
}
