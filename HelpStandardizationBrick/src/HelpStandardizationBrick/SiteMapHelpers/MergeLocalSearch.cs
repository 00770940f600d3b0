using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using se.combined.webhelp.search.filesystem.compression;

namespace HelpStandardizationBrick.SiteMapHelpers
{
    /// <summary>
    /// Bundles the search and keyword-index data of the help books of one language that are on
    /// disk into one search file and one index file in the language folder, so the local help
    /// searches across all installed books.
    /// </summary>
    internal class MergeLocalSearch
    {
        /// <summary>Search data of one book, in its folder.</summary>
        internal const string SearchDataFileName = "search.json";
        /// <summary>Keyword-index data of one book, in its folder.</summary>
        internal const string IndexDataFileName = "index.json";
        /// <summary>Merged search data of a language, in the language folder.</summary>
        internal const string MergedSearchFileName = "HelpBrick-search.js";
        /// <summary>Merged keyword index of a language, in the language folder.</summary>
        internal const string MergedIndexFileName = "HelpBrick-index.js";

        /// <summary>
        /// A book counts as installed when its folder (or a PDF of the same name) is on disk, as in
        /// the sitemap merge; its visibility in the local sitemap is set to match. With no book of
        /// the language on disk the merged files are removed, so a deleted language folder is not
        /// created again.
        /// </summary>
        internal void MergeHelpForHelpStruct(ObservableCollection<HelpStructItem> helpStruct)
        {
            var versionFolder = new Uri(HelpStandardization.Instance.BaseFileUri, new Uri(
                "./" + HelpStandardization.Instance.Product + "/" + HelpStandardization.Instance.ProductVersion + "/", UriKind.Relative)).LocalPath;
            var languageFolder = Path.Combine(versionFolder, HelpStandardization.Instance.HelpLanguage);

            var searchFiles = new List<string>();
            var indexFiles = new List<string>();
            var booksOnDisk = 0;

            void CollectBooks(HelpStructItem item)
            {
                if (item.HelpItemType == HelpStructItem.ItemType.HelpBook && !string.IsNullOrEmpty(item.RelativePath))
                {
                    var bookFolder = Path.Combine(versionFolder, item.RelativePath.TrimStart('\\').Replace('\\', Path.DirectorySeparatorChar));
                    var onDisk = Directory.Exists(bookFolder) || File.Exists(bookFolder + ".pdf");
                    item.IsDownloaded = onDisk;
                    HelpStandardization.Instance._helpManagement.SiteMap?.SetBookVisibility(item.Id, onDisk);
                    if (onDisk)
                    {
                        booksOnDisk++;
                        AddIfExists(searchFiles, Path.Combine(bookFolder, SearchDataFileName));
                        AddIfExists(indexFiles, Path.Combine(bookFolder, IndexDataFileName));
                    }
                }

                foreach (var child in item.HelpStructItemChilds)
                {
                    CollectBooks(child);
                }
            }

            foreach (var item in helpStruct)
            {
                CollectBooks(item);
            }

            var mergedSearchFile = Path.Combine(languageFolder, MergedSearchFileName);
            var mergedIndexFile = Path.Combine(languageFolder, MergedIndexFileName);
            try
            {
                if (booksOnDisk == 0)
                {
                    if (File.Exists(mergedSearchFile)) File.Delete(mergedSearchFile);
                    if (File.Exists(mergedIndexFile)) File.Delete(mergedIndexFile);
                    return;
                }

                new SearchCompressor().Bundle(searchFiles, mergedSearchFile);
                new IndexGroupCompressor().Bundle(indexFiles, mergedIndexFile);
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Failed to merge the search and index files of the local help. Exception: " + e);
            }
        }

        private static void AddIfExists(List<string> files, string file)
        {
            if (File.Exists(file))
            {
                files.Add(file);
            }
        }
    }
}
