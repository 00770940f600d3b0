/*
 * Downloads, extracts, counts and deletes locally installed help books, using an XML sitemap that
 * lists the books per language. Most entry points first call EnsurePrerequisitesFulfilled, which
 * copies settings into the shared DownloadChannel, creates the folder layout and reloads SiteMap;
 * every later step reads SiteMap, so that call has to come first. Installation runs
 * InstallHelpBooks, then DownloadHelp (a blocking poll), then ExtractHelp on a pool thread, then
 * ExtractOfHelpBookFinished, and waits until no extraction is listed before merging index and
 * search files. Progress is not returned to callers: every field is pushed into
 * HelpStandardization.Instance, and the shared _stopProgressAsap flag lets StopProgressAsap end
 * the install and delete loops early.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using HelpStandardizationBrick.BL;
using HelpStandardizationBrick.SiteMapHelpers;
using JaldeMex.DownloadBrick;
using Path = System.IO.Path;

namespace HelpStandardizationBrick
{
    internal class HelpManagementBL
    {
        #region Properties

        /// <summary>
        /// Names of books whose extraction has started and not yet finished; InstallHelpBooks polls
        /// it until it is empty. Entries are bare book names, so the same book in two languages
        /// adds two equal entries, and each Remove takes out only one of them.
        /// </summary>
        private List<string> _extractingHelpOngoing = new List<string>();
        // Extractions finish on pool threads; every access to the list above goes through this lock.
        private readonly object _extractingHelpOngoingLock = new object();
        // Held as object: the command line loads this class under Mono, which has no WPF to load the window type from.
        private static object _hms;
        /// <summary>
        /// Static, so every instance shares one window; OpenHelpManagement either reuses it or
        /// replaces it.
        /// </summary>
        internal static HelpManagementWindowView Hms { get => (HelpManagementWindowView)_hms; set => _hms = value; }

        /// <summary>
        /// Replaced on every EnsurePrerequisitesFulfilled call; it is null when both sitemap
        /// attempts hit an exception.
        /// </summary>
        internal SiteMapManager SiteMap;
        /// <summary>
        /// One channel serves the sitemap and every book, so downloads run one after another;
        /// callers poll IsBusy before starting the next download.
        /// </summary>
        private readonly DownloadChannel _dc;
        /// <summary>
        /// Set by StopProgressAsap and read between books or languages; once set, the remaining
        /// items are skipped and the finished flag is reported as false.
        /// </summary>
        private bool _stopProgressAsap;

        /// <summary>
        /// Name of the folder under the temp path that caches the downloaded sitemap.
        /// </summary>
        private const string SiteMapManagement = "SiteMapManagement";
        private const string HelpBrickSiteMapFileName = "HelpBrick-sitemap.xml";

        /// <summary>
        /// Appended to a book's RelativePath to form the path of its archive, both on the server
        /// and on disk.
        /// </summary>
        private const string Zip = ".zip";
        /// <summary>
        /// Progress type strings passed to HelpStandardization.ProgressType so the UI can tell
        /// install, delete and stop apart.
        /// </summary>
        private const string Install = "Installation";
        private const string Deletion = "Deletion";
        private const string Stopped = "Stopped";
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Handlers are attached once and stay attached, so the sitemap download also raises
        /// DcOnProgressEvent and DcOnFinishedEvent and updates the shared progress status.
        /// </summary>
        internal HelpManagementBL()
        {
            _dc = new DownloadChannel();
            _dc.FinishedEvent += DcOnFinishedEvent;
            _dc.ProgressEvent += DcOnProgressEvent;
        }
        #endregion Constructor

        #region Methods

        #region Methods for HelpDownloading
        /// <summary>
        /// Cancels the running download, raises the flag the loops check, publishes a reset
        /// progress state of type Stopped, and then rebuilds the merged index and search files for
        /// whatever help is on disk.
        /// </summary>
        internal void StopProgressAsap()
        {
            _dc.StopDownloadAsap();
            _stopProgressAsap = true;
            var progressEventArgs = HelpStandardization.Instance.ProgressEventHandlerReset();
            progressEventArgs.ProgressType = Stopped;
            UpdateHelpEvent(progressEventArgs);
            MergeIndexAndSearchFiles();
        }
        /// <summary>
        /// Copies signature checking, credentials and the existing-file mode into the channel;
        /// GetHelpBrickSiteMap changes two of these for its own download and then puts them back.
        /// </summary>
        internal void RefreshSettingsOfDownloadChannel()
        {
            _dc.MustCheckSignatureAfterDownload = HelpStandardization.Instance.CheckForSignatureFiles;
            _dc.NetworkCredentialToUse = HelpStandardization.Instance.NetworkCredentials;
            _dc.HowToReactOnExistingFile = ReactOnExistingFileMode.ReuseExistingFileOrOverwrite;
        }
        /// <summary>
        /// Returns a new SiteMapManager once the sitemap download has ended, or null when an
        /// exception is thrown. A failed download that throws nothing still returns a manager.
        /// </summary>
        internal SiteMapManager GetHelpBrickSiteMap()
        {
            SiteMapManager helpStructForAllLanguages = null;

            var sourceSubDir = HelpStandardization.Instance.OfflineHelpManagement
                ? new Uri(HelpStandardization.Instance.OfflineHelpSourcePath,
                    new Uri("./" + HelpStandardization.Instance.Product + "/" +
                            HelpStandardization.Instance.ProductVersion + "/", UriKind.Relative))
                : new Uri(HelpStandardization.Instance.BaseWebUri,
                    new Uri("./" + HelpStandardization.Instance.Product + "/" +
                            HelpStandardization.Instance.ProductVersion + "/", UriKind.Relative));

            // The string form of sourceSubDir ends in a slash, because the relative part ended in
            // one, so the file name is appended as a path segment.
            var sourcePath = new Uri(sourceSubDir + HelpBrickSiteMapFileName);

            var destinationSubDir = Path.GetTempPath();
            // The target is the temp cache folder <temp>P/1.0/SiteMapManagement that
            // VerifyLocalHelpPath creates. ModifyAndCopySiteMap later reads HelpBrick-sitemap.xml
            // from this folder.
            var destinationPath = new Uri(destinationSubDir + HelpStandardization.Instance.Product + "/" + HelpStandardization.Instance.ProductVersion + "/" + SiteMapManagement);

            //prepare check for signature files and set to overwrite
            bool originalMustCheckSignatureAfterDownload = _dc.MustCheckSignatureAfterDownload;
            ReactOnExistingFileMode originalReactOnExistingFile = _dc.HowToReactOnExistingFile;

            try
            {
                // The sitemap is fetched without a signature check and always overwrites the
                // cached copy, so each call gets a fresh file and never reuses a stale one.
                _dc.MustCheckSignatureAfterDownload = false;
                _dc.HowToReactOnExistingFile = ReactOnExistingFileMode.Overwrite;
                // Adds TLS 1.2 to the process-wide allowed protocols and leaves the others
                // enabled; this affects every ServicePointManager connection in the process.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                _dc.StartDownload(sourcePath, destinationPath.LocalPath);
                // Blocks the calling thread, checking every 10 ms, until the channel is idle or
                // the file is ready.
                while (_dc.IsBusy && !_dc.IsLocalFileReadyToUse)
                {
                    Thread.Sleep(10);
                }

                // The original settings are restored here on success and again in the catch block,
                // because the try has no finally.
                _dc.MustCheckSignatureAfterDownload = originalMustCheckSignatureAfterDownload;
                _dc.HowToReactOnExistingFile = originalReactOnExistingFile;

                helpStructForAllLanguages = new SiteMapManager();
            }
            catch (Exception ex)
            {
                HelpBrickLogger.Error("Failed to copy/download HelpBrick SiteMap. Exception: " + ex);

                _dc.MustCheckSignatureAfterDownload = originalMustCheckSignatureAfterDownload;
                _dc.HowToReactOnExistingFile = originalReactOnExistingFile;
            }

            return helpStructForAllLanguages;
        }
        /// <summary>
        /// Ensures BaseFileUri/Product/, BaseFileUri/Product/ProductVersion/ and the temp sitemap
        /// cache folder exist, then deletes every *.zip and *.zip.partial file below the version
        /// folder.
        /// </summary>
        internal void VerifyLocalHelpPath()
        {
            try
            {
                var downloadFileSubDir = new Uri($"{HelpStandardization.Instance.BaseFileUri}/{HelpStandardization.Instance.Product}/");
                if (!Directory.Exists(downloadFileSubDir.LocalPath))
                {
                    Directory.CreateDirectory(downloadFileSubDir.LocalPath);
                    Logger.Info("Directory " + downloadFileSubDir.LocalPath + " was created.");
                }

                var versionSubDir = new Uri($"{HelpStandardization.Instance.BaseFileUri}/{HelpStandardization.Instance.Product}/{HelpStandardization.Instance.ProductVersion}/");
                if (!Directory.Exists(versionSubDir.LocalPath))
                {
                    Directory.CreateDirectory(versionSubDir.LocalPath);
                    Logger.Info("Directory " + versionSubDir.LocalPath + " was created.");
                }

                var tempPath = Path.GetTempPath();
                var cacheSubDir = new Uri(tempPath + HelpStandardization.Instance.Product + "/" + HelpStandardization.Instance.ProductVersion + "/" + SiteMapManagement);
                if (!Directory.Exists(cacheSubDir.LocalPath))
                {
                    Directory.CreateDirectory(cacheSubDir.LocalPath);
                    Logger.Info("Directory " + cacheSubDir.LocalPath + " was created.");
                }

                //Delete unused files if there are still any
                try
                {
                    // This runs inside every EnsurePrerequisitesFulfilled call. A call made while
                    // an installation is running would therefore also delete archives that are
                    // still waiting to be extracted.
                    var downloadedZips = Directory.GetFiles(versionSubDir.LocalPath, "*.zip", SearchOption.AllDirectories);
                    var partialFiles = Directory.GetFiles(versionSubDir.LocalPath, "*.zip.partial", SearchOption.AllDirectories);

                    foreach (var file in downloadedZips)
                    {
                        File.Delete(file);
                    }
                    foreach (var file in partialFiles)
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception e)
                {
                    // Failed cleanup is only logged at Info level and does not stop the folder
                    // setup; failed folder creation is logged as Error by the outer catch.
                    HelpBrickLogger.Info("Failed to delete not needed files: " + e);
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Failed to create folder structure for Help. Exception: " + e);
            }
        }
        /// <summary>
        /// Must run before anything reads SiteMap. Each call downloads the sitemap again, and a
        /// null result from the first attempt triggers one retry.
        /// </summary>
        internal void EnsurePrerequisitesFulfilled()
        {
            RefreshSettingsOfDownloadChannel();
            VerifyLocalHelpPath();
            //Retry if failed first time.
            SiteMap = GetHelpBrickSiteMap() ?? GetHelpBrickSiteMap();
        }
        /// <summary>
        /// Writes the cached sitemap to OfflineHelpDestinationPath/Product/ProductVersion/. When a
        /// language list is given, it first removes every Language element whose first attribute
        /// value is not in the list; a null list keeps all languages.
        /// </summary>
        private void ModifyAndCopySiteMap(List<string> languageList)
        {
            var subFolder = new Uri(HelpStandardization.Instance.Product + "/" + HelpStandardization.Instance.ProductVersion + "/", UriKind.Relative);
            var destination = new Uri(HelpStandardization.Instance.OfflineHelpDestinationPath, subFolder);

            var tempPath = Path.GetTempPath();
            // Points at the file GetHelpBrickSiteMap placed in the temp cache folder.
            var cacheSubDir = new Uri(tempPath + HelpStandardization.Instance.Product + "/" + HelpStandardization.Instance.ProductVersion + "/" + SiteMapManagement+"/"+HelpBrickSiteMapFileName);

            try
            {
                // If the cached file is missing or invalid, Load throws and the catch below only
                // logs it, so no offline sitemap is written.
                var sitemap=XDocument.Load(cacheSubDir.LocalPath);
                if (languageList != null)
                {
                    //Remove all Help books which are not in the languageList.
                    sitemap.Descendants()
                        .Where(e => e.Name == "Language")
                        .Where(v => !languageList.Contains(v.FirstAttribute.Value)).Remove();
                }
                Directory.CreateDirectory(destination.LocalPath);
                sitemap.Save(Path.Combine(destination.LocalPath, HelpBrickSiteMapFileName));
            }
            catch (Exception e)
            {
                HelpBrickLogger.Error("Error during ModifyAndCopySiteMap(). Following Exception caught:  " + e);
            }
        }
        #endregion Methods for HelpDownloading

        #region GetMethods
        /// <summary>
        /// Returns the name attribute of each book, in sitemap order. With a language, only books
        /// whose RelativePath contains \language\ are kept; for example, a RelativePath of
        /// 1.0\de\BookA matches "de". A book without a name adds null.
        /// </summary>
        internal List<string> GetListOfHelpBooks(string language = null)
        {
            EnsurePrerequisitesFulfilled();

            var listOfHelpBooks = new List<string>();

            foreach (var helpBook in SiteMap.BookXElements)
            {
                // First() throws when a book has no RelativePath child, and this method does not
                // catch it.
                var relativePath = helpBook.Value.Descendants("RelativePath").First().Value;
                if (String.IsNullOrEmpty(language))
                {
                    listOfHelpBooks.Add(helpBook.Value.Attribute("name")?.Value);
                    continue;
                }

                if (relativePath.Contains("\\" + language + "\\"))
                {
                    listOfHelpBooks.Add(helpBook.Value.Attribute("name")?.Value);
                }
            }

            return listOfHelpBooks;
        }
        /// <summary>
        /// Builds one entry per sitemap language, holding its tri-state install status and the
        /// names of its downloaded books.
        /// </summary>
        internal List<HelpLanguageInstallState> GetInfoAboutInstalledHelp()
        {
            EnsurePrerequisitesFulfilled();

            var helpInfoList = new List<HelpLanguageInstallState>();

            foreach (var languageColl in SiteMap.LanguageStructItems)
            {
                var info = new HelpLanguageInstallState
                {
                    Language = languageColl.Language,
                    InstallationStatus = GetHelpLanguageInstallationStatus(languageColl.HelpStruct),
                    InstalledHelpBooks = GetListOfInstalledHelpBooks(languageColl.HelpStruct)
                };

                helpInfoList.Add(info);
            }

            return helpInfoList;
        }

        /// <summary>
        /// Walks the help tree depth first, descending into the children of every item, and for
        /// each downloaded HelpBook adds the last backslash segment of its RelativePath.
        /// </summary>
        private List<string> GetListOfInstalledHelpBooks(ObservableCollection<HelpStructItem> helpStruct)
        {
            var listOfHelpBooks = new List<string>();

            void AddHelpBooksToList(HelpStructItem childHelpStructItem)
            {
                if (childHelpStructItem.HelpItemType == HelpStructItem.ItemType.HelpBook && childHelpStructItem.IsDownloaded)
                {
                    var helpBookName = childHelpStructItem.RelativePath.Split('\\').Last();
                    listOfHelpBooks.Add(helpBookName);
                }

                foreach (var childHelpItem in childHelpStructItem.HelpStructItemChilds)
                {
                    AddHelpBooksToList(childHelpItem);
                }
            }

            foreach (var helpStructItem in helpStruct)
            {
                AddHelpBooksToList(helpStructItem);
            }

            return listOfHelpBooks;
        }
        /// <summary>
        /// Counts downloaded and missing books across the tree. The result is true when all books
        /// are downloaded and null when some are; for example, 3 downloaded and 1 missing gives
        /// null.
        /// </summary>
        private bool? GetHelpLanguageInstallationStatus(ObservableCollection<HelpStructItem> helpStruct)
        {
            bool? status = false;

            int falseCount = 0, trueCount = 0;

            void CheckInstallStatus(HelpStructItem childHelpStructItem)
            {
                if (childHelpStructItem.HelpItemType == HelpStructItem.ItemType.HelpBook && childHelpStructItem.IsDownloaded)
                {
                    trueCount += 1;
                }
                if (childHelpStructItem.HelpItemType == HelpStructItem.ItemType.HelpBook && !childHelpStructItem.IsDownloaded)
                {
                    falseCount += 1;
                }
                foreach (var childHelpItem in childHelpStructItem.HelpStructItemChilds)
                {
                    CheckInstallStatus(childHelpItem);
                }
            }

            foreach (var helpStructItem in helpStruct)
            {
                CheckInstallStatus(helpStructItem);
            }

            // With no books at all, both counts are 0, none of the three cases match, and the
            // initial false is returned.
            if (falseCount > 0 && trueCount > 0)
            {
                status = null;
            }

            if (falseCount == 0 && trueCount > 0)
            {
                status = true;
            }

            if (falseCount > 0 && trueCount == 0)
            {
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Lists languages in sitemap order. Errors raised while reading are only logged, so a
        /// partial or empty list can come back; EnsurePrerequisitesFulfilled runs outside the try.
        /// </summary>
        internal List<string> GetListOfHelpLanguages()
        {
            EnsurePrerequisitesFulfilled();

            var listOfLanguages = new List<string>();

            try
            {
                foreach (var lang in SiteMap.LanguageStructItems)
                {
                    listOfLanguages.Add(lang.Language);
                }
            }
            catch (Exception ex)
            {
                HelpBrickLogger.Error("Error while trying to get languages from help brick-sitemap.xml. Exception: " + ex);
            }

            return listOfLanguages;
        }
        /// <summary>
        /// Adds up FolderSize for the selected books, always skipping PdfHelpFile books. With no
        /// arguments, every book counts. With only a language, books under \language\ count. With
        /// both, books under \language\ whose name is in the list count. For sizes 10, 20 and a PDF
        /// of 5, no arguments gives 30.
        /// </summary>
        internal double GetExpectedHelpSize(string language = null, List<string> helpBookList = null)
        {
            EnsurePrerequisitesFulfilled();

            double folderSize = 0;

            foreach (var helpBook in SiteMap.BookXElements)
            {
                var name = helpBook.Value.Attribute("name")?.Value;

                var relativePath = helpBook.Value.Descendants("RelativePath").First().Value;
                var size = Convert.ToDouble(helpBook.Value.Descendants("FolderSize").First().Value);
                var bookType = helpBook.Value.Attribute("type")?.Value;

                if (bookType != null && bookType.Equals("PdfHelpFile")) continue;
                //All books are selected to be downloaded (single click on install all help or generate offline help)
                if (String.IsNullOrEmpty(language) && helpBookList == null)
                {
                    folderSize += size;
                    continue;
                }
                //All helpbooks of a particular language are selected (single click on language)
                if (!string.IsNullOrEmpty(language) && helpBookList == null)
                {
                    if (relativePath.Contains("\\" + language + "\\"))
                    {
                        folderSize += size;
                        continue;
                    }
                }

                //Selected helpbook of a particular language are selected (only helpBooks of selected language(s) will be displayed --> no need to check language)
                if (!string.IsNullOrEmpty(language) && helpBookList != null &&  relativePath.Contains("\\" + language + "\\") && helpBookList.Contains(name))
                {
                    folderSize += size;
                    continue;
                }
            }

            return folderSize;
        }
        #endregion GetMethods

        #region HelpManagement
        /// <summary>
        /// A visible window is only activated. A hidden window is replaced by a new one at the same
        /// Top and Left, bound to this instance; the new one is shown before the old one is closed.
        /// The first window is created without setting DataContext here.
        /// </summary>
        internal void OpenHelpManagement()
        {
            try
            {
                if (Hms != null)
                {
                    if (Hms.IsVisible)
                    {
                        Hms.Activate();
                    }
                    else
                    {
                        //Get top and left parameter of open Help Management and open a new one at this location
                        var top = Hms.Top;
                        var left = Hms.Left;

                        //keep old one open until new one is created and then close old one
                        var helpManagementWindow = Hms;

                        Hms = new HelpManagementWindowView
                        {
                            DataContext = this,
                            Top = top,
                            Left = left
                        };
                        Hms.Show();
                        helpManagementWindow.Close();
                    }
                }
                else
                {
                    Hms = new HelpManagementWindowView();
                    Hms.Show();
                }
            }
            catch (Exception e)
            {
                HelpBrickLogger.Fatal("Failed to open the HelpManagementWindow: Following Exception was raised : " + e);
            }
        }

        /// <summary>
        /// Removes the whole BaseFileUri/Product folder, including every version, then merges index
        /// and search files. Unlike the other overloads, it neither resets nor reads
        /// _stopProgressAsap, and it reports success whenever nothing throws.
        /// </summary>
        internal void DeleteLocalHelp()
        {
            try
            {
                var progressEventArgs = HelpStandardization.Instance.ProgressEventHandlerReset();
                progressEventArgs.ProgressType = Deletion;
                progressEventArgs.ProgressInPercent = 0;
                UpdateHelpEvent(progressEventArgs);

                var downloadFileSubDir = new Uri($"{HelpStandardization.Instance.BaseFileUri}/{HelpStandardization.Instance.Product}/");
                if (Directory.Exists(downloadFileSubDir.LocalPath))
                {
                    Directory.Delete(downloadFileSubDir.LocalPath, true);
                }

                progressEventArgs.ProgressInPercent = 100;
                UpdateHelpEvent(progressEventArgs);

                MergeIndexAndSearchFiles();
                HelpStandardization.Instance.HelpProgressingFinishedSuccessfullyChanged(true);
            }
            catch (Exception ex)
            {
                HelpStandardization.Instance.HelpProgressingFinishedSuccessfullyChanged(false);
                HelpStandardization.Instance.ExceptionCaughtDuringHelpProgressingChanged(ex);
            }
        }
        /// <summary>
        /// Deletes the folders ProductVersion/&lt;language&gt;/ and
        /// ProductVersion/LandingPages/&lt;language&gt; for each listed language. A null list
        /// throws, which the catch below reports as a failed run.
        /// </summary>
        internal void DeleteLocalHelp(List<string> languageList)
        {
            try
            {
                _stopProgressAsap = false;

                var progressEventArgs = HelpStandardization.Instance.ProgressEventHandlerReset();
                progressEventArgs.ProgressType = Deletion;
                progressEventArgs.ProgressInPercent = 0;
                UpdateHelpEvent(progressEventArgs);
 
                var downloadFileSubDir = new Uri($"{HelpStandardization.Instance.BaseFileUri}/{HelpStandardization.Instance.Product}/{HelpStandardization.Instance.ProductVersion}");
                for (var languageIndex = 0; languageIndex < languageList.Count; languageIndex++)
                {
                    // After a stop request, the loop still runs to the end but skips every
                    // remaining language; the final flag then reports false.
                    if (!_stopProgressAsap)
                    {
                        var language = languageList[languageIndex];
                        // Percentage of languages done: with 3 languages, the steps are 33.33,
                        // 66.67 and 100.
                        progressEventArgs.ProgressInPercent = Math.Round(100.00 / languageList.Count * (languageIndex + 1), 2);
                        progressEventArgs.CurrentHelpLanguage = language;
                        UpdateHelpEvent(progressEventArgs);
                        var localLanguageFolder = new Uri($"{downloadFileSubDir}/{language}/");
                        var localLandingPagesFolder = new Uri($"{downloadFileSubDir}/LandingPages/{language}");

                        if (Directory.Exists(localLanguageFolder.LocalPath))
                        {
                            Directory.Delete(localLanguageFolder.LocalPath, true);
                        }
                        if (Directory.Exists(localLandingPagesFolder.LocalPath))
                        {
                            Directory.Delete(localLandingPagesFolder.LocalPath, true);
                        }
                    }
                }

                MergeIndexAndSearchFiles();

                HelpStandardization.Instance.HelpProgressingFinishedSuccessfullyChanged(!_stopProgressAsap);
            }
            catch (Exception ex)
            {
                HelpStandardization.Instance.HelpProgressingFinishedSuccessfullyChanged(false);
                HelpStandardization.Instance.ExceptionCaughtDuringHelpProgressingChanged(ex);
            }
        }

        /// <summary>
        /// Deletes single books of one language, each from its folder under
        /// ProductVersion/&lt;language&gt;/ and under LandingPages. TotalHelpBookCount and
        /// CurrentHelpBookNumber drive the published percentage, so 4 books give 25, 50, 75 and
        /// 100.
        /// </summary>
        internal void DeleteLocalHelp(string language, List<string> helpBookList)
        {
            try
            {
                _stopProgressAsap = false;

                var progressEventArgs = HelpStandardization.Instance.ProgressEventHandlerReset();
                progressEventArgs.ProgressType = Deletion;
                progressEventArgs.ProgressInPercent = 0;
                progressEventArgs.TotalHelpBookCount = helpBookList.Count;
                UpdateHelpEvent(progressEventArgs);

                var langFilesSubDir = new Uri($"{HelpStandardization.Instance.BaseFileUri}/{HelpStandardization.Instance.Product}/{HelpStandardization.Instance.ProductVersion}/{language}");
                var landingPageFilesSubDir = new Uri($"{HelpStandardization.Instance.BaseFileUri}/{HelpStandardization.Instance.Product}/{HelpStandardization.Instance.ProductVersion}/LandingPages/{language}");

                for (var i = 0; i < helpBookList.Count; i++)
                {
                    if (!_stopProgressAsap)
                    {
                        var name = helpBookList[i];

                        progressEventArgs.CurrentHelpLanguage = language;
                        progressEventArgs.ProgressedHelpBookStatus.NameOfHelpBook = name;
                        progressEventArgs.ProgressedHelpBookStatus.SuccessfullyProgressed = false;
                        progressEventArgs.CurrentHelpBookNumber = i + 1;
                        progressEventArgs.ProgressedHelpBookStatus.NameOfHelpBook = name;

                        // Each book is published twice: first as not yet progressed, then with
                        // either success or the caught exception.
                        UpdateHelpEvent(progressEventArgs);

                        //Delete HelpBookInCollectionFolder
                        var localHelpBook = new Uri($"{langFilesSubDir}/{name}/");
                        //Delete LandingPageFolder
                        var localLandingPage = new Uri($"{landingPageFilesSubDir}/{name}/");
                        // A failure on one book is recorded in the shared status and does not stop
                        // the loop.
                        try
                        {
                            if (Directory.Exists(localHelpBook.LocalPath))
                            {
                                Directory.Delete(localHelpBook.LocalPath, true);
                            }
                            //Directory doesn't exist --> check for pdf with that name&& delete it
                            else if (File.Exists(localHelpBook.LocalPath.TrimEnd(Path.DirectorySeparatorChar) + ".pdf"))
                            {
                                File.Delete(localHelpBook.LocalPath.TrimEnd(Path.DirectorySeparatorChar) + ".pdf");
                            }

                            if (Directory.Exists(localLandingPage.LocalPath))
                            {
                                Directory.Delete(localLandingPage.LocalPath, true);
                            }

                            progressEventArgs.ProgressedHelpBookStatus.SuccessfullyProgressed = true;
                            UpdateHelpEvent(progressEventArgs);
                        }
                        catch (Exception ex)
                        {
                            progressEventArgs.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing = ex;
                            UpdateHelpEvent(progressEventArgs);
                        }
                    }
                }
                MergeIndexAndSearchFiles();
                HelpStandardization.Instance.HelpProgressingFinishedSuccessfullyChanged(!_stopProgressAsap);
            }
            catch (Exception ex)
            {
                HelpStandardization.Instance.HelpProgressingFinishedSuccessfullyChanged(false);
                HelpStandardization.Instance.ExceptionCaughtDuringHelpProgressingChanged(ex);
            }
        }
        #endregion HelpManagement
        
        #region ProgressingAndUpdating
        /// <summary>
        /// Publishes the current download as 0 to 100 percent, rounded; for example, 512 of 2048
        /// bytes gives 25. The success flag stays false until DcOnFinishedEvent.
        /// </summary>
        private void DcOnProgressEvent(object sender, EventArgs e)
        {
            var dc = sender as DownloadChannel;
            if (dc != null)
            {
                var progressInPercent = Math.Round(Convert.ToDouble(dc.DownloadedFileSizeInBytes) / Convert.ToDouble(dc.TotalFileSizeInBytes) * 100);

                HelpStandardization.Instance.ProgressedHelpBookStatusDestinationPathChanged(dc.DestinationFilePath);
                HelpStandardization.Instance.ProgressedHelpBookStatusDownloadUriChanged(dc.DownloadUri);
                HelpStandardization.Instance.ProgressedHelpBookStatusSuccessfullyDownloadedChanged(false);
                HelpStandardization.Instance.ProgressedHelpBookStatusDownloadProgressOfHelpBookChanged(Convert.ToInt32(progressInPercent));
            }
        }
        /// <summary>
        /// Publishes whether the channel's file is ready and the exception from its last download,
        /// which is null on success.
        /// </summary>
        private void DcOnFinishedEvent(object sender, EventArgs e)
        {
            var dc = sender as DownloadChannel;
            if (dc != null)
            {
                HelpStandardization.Instance.ProgressedHelpBookStatusSuccessfullyDownloadedChanged(dc.IsLocalFileReadyToUse);
                HelpStandardization.Instance.ProgressedHelpBookStatusExceptionCaughtDuringDownloadChanged(dc.ExceptionCaughtDuringLastDownload);
            }
        }

        /// <summary>
        /// Runs after a book's extraction, possibly on a pool thread, or directly when extraction
        /// is skipped. It does nothing after a stop request. It compares the finished book with the
        /// one the shared progress args now show: if the installer has already moved on, both
        /// statuses are published; otherwise the current book is marked as progressed.
        /// </summary>
        private void ExtractOfHelpBookFinished(HelpBookStatus helpBookStatus)
        {
            if (!_stopProgressAsap)
            {
                var currentHelpBook = new HelpBookStatus
                {
                    NameOfHelpBook = HelpStandardization.Instance.ProgressEventArgs.ProgressedHelpBookStatus.NameOfHelpBook,
                    DownloadProgressOfHelpBook = HelpStandardization.Instance.ProgressEventArgs.ProgressedHelpBookStatus.DownloadProgressOfHelpBook,
                    SuccessfullyDownloaded = HelpStandardization.Instance.ProgressEventArgs.ProgressedHelpBookStatus.SuccessfullyDownloaded,
                    SuccessfullyProgressed = HelpStandardization.Instance.ProgressEventArgs.ProgressedHelpBookStatus.SuccessfullyProgressed,
                    ExceptionCaughtDuringProgressing = HelpStandardization.Instance.ProgressEventArgs.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing
                };

                if (helpBookStatus.NameOfHelpBook != currentHelpBook.NameOfHelpBook)
                {
                    HelpStandardization.Instance.HelpBookStatusChanged(helpBookStatus);
                    HelpStandardization.Instance.HelpBookStatusChanged(currentHelpBook);
                }
                else
                {
                    HelpStandardization.Instance.ProgressedHelpBookStatusSuccessfullyProgressedChanged(true);
                }
            }
        }

        /// <summary>
        /// Pushes every field of args into HelpStandardization. The percentage is computed from the
        /// book counters: 100 / TotalHelpBookCount * CurrentHelpBookNumber, rounded to 2 places.
        /// For example, 3 books at book 2 gives 66.67, and a total of 0 gives 0.
        /// </summary>
        private void UpdateHelpEvent(HelpProgressEventArgs args)
        {
            double progressInPercent = 0;
            if (args.TotalHelpBookCount != 0)
            {
                progressInPercent = Math.Round(100.00 / args.TotalHelpBookCount * args.CurrentHelpBookNumber, 2);
            }

            HelpStandardization.Instance.ProgressedHelpBookStatusDestinationPathChanged(args.ProgressedHelpBookStatus.DestinationPath);
            HelpStandardization.Instance.ProgressedHelpBookStatusDownloadProgressOfHelpBookChanged(args.ProgressedHelpBookStatus.DownloadProgressOfHelpBook);
            HelpStandardization.Instance.ProgressedHelpBookStatusDownloadUriChanged(args.ProgressedHelpBookStatus.DownloadUri);
            // The progressing exception is published through the download-exception setter.
            HelpStandardization.Instance.ProgressedHelpBookStatusExceptionCaughtDuringDownloadChanged(args.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing);
            HelpStandardization.Instance.ProgressedHelpBookStatusSuccessfullyProgressedChanged(args.ProgressedHelpBookStatus.SuccessfullyProgressed);
            HelpStandardization.Instance.ProgressedHelpBookStatusSuccessfullyDownloadedChanged(args.ProgressedHelpBookStatus.SuccessfullyDownloaded);
            HelpStandardization.Instance.ProgressedHelpBookStatusNameChanged(args.ProgressedHelpBookStatus.NameOfHelpBook);
            HelpStandardization.Instance.ProgressType(args.ProgressType);
            HelpStandardization.Instance.ProgressInPercentChanged(progressInPercent);
            HelpStandardization.Instance.TotalHelpBookCountChanged(args.TotalHelpBookCount);
            HelpStandardization.Instance.CurrentHelpLanguageChanged(args.CurrentHelpLanguage);
            HelpStandardization.Instance.CurrentHelpBookNumberChanged(args.CurrentHelpBookNumber);
        }
        #endregion ProgressingAndUpdating

        #region InstallHelp

        /// <summary>
        /// Installs whole languages. Any exception escaping InstallHelpBooks is reported as a
        /// failed run; calling InstallHelpBooks directly has no such wrapper.
        /// </summary>
        internal void InstallLanguageHelp(List<string> languageList, bool createOfflineHelp = false)
        {
            try
            {
                InstallHelpBooks(languageList, null, createOfflineHelp);
            }
            catch (Exception ex)
            {
                HelpStandardization.Instance.HelpProgressingFinishedSuccessfullyChanged(false);
                HelpStandardization.Instance.ExceptionCaughtDuringHelpProgressingChanged(ex);
            }
        }
        /// <summary>
        /// Goes through every sitemap book and picks books by mode: a null languageList installs
        /// all books and ignores helpBookList; languages alone install those languages; both
        /// install the listed books of those languages. Picked books are downloaded one at a time
        /// and, unless offline help is created, extracted in the background. The method then waits
        /// for extraction, merges, and reports the result.
        /// </summary>
        internal void InstallHelpBooks(List<string> languageList = null, List<string> helpBookList = null, bool createOfflineHelp = false)
        {
            _stopProgressAsap = false;
            EnsurePrerequisitesFulfilled();

            // The offline sitemap is written before any book is copied, using the cached sitemap.
            if (createOfflineHelp) //Copy&Modify Sitemap before creating Help&SiteMap Folder if Pdf is not available (GetExpectedHelpSize)
            {
                ModifyAndCopySiteMap(languageList);
            }

            HelpStandardization.Instance.ProgressEventHandlerReset();

            HelpStandardization.Instance.ProgressType(Install);
            // One-based number of the current book; it advances after every ProcessHelpBook call,
            // including books skipped as already installed.
            var numberOfProcessedHelpBookItem = 1;
            //count helpbooks in all selected languages
            var helpBooksInAllSelectedLanguages = 0;
            if (languageList != null)
            {
                foreach (var language in languageList)
                {
                    // Each GetListOfHelpBooks call runs EnsurePrerequisitesFulfilled again, so
                    // SiteMap is reloaded once per language before the loop below reads it.
                    helpBooksInAllSelectedLanguages += GetListOfHelpBooks(language).Count;
                }
            }
            // Key is name_language, so a book reached twice for the same language (for example,
            // through a duplicate language in the list) is downloaded only once.
            ObservableCollection<string> alreadyAppearedHelpBooks = new ObservableCollection<string>();

            foreach (var helpBook in SiteMap.BookXElements)
            {
                try
                {
                    var name = helpBook.Value.Attribute("name")?.Value;
                    // A RelativePath of 1.0\de\BookA with Product P gives P\1.0\de\BookA.zip, used
                    // both as the server path and, without its file name, as the local folder.
                    var relativeHelpBookPath = HelpStandardization.Instance.Product + "\\" + helpBook.Value.Descendants("RelativePath").First().Value + Zip;
                    var isHelpAlreadyInstalled = helpBook.Value.Descendants("HelpBookVisibility").First().Value;
                    // The marker test searches the whole XML text of the book, so any element,
                    // attribute or text containing that name forces a download, as does offline
                    // creation.
                    if (helpBook.Value.ToString().Contains("HelpBookNewestReferenceNumber") | createOfflineHelp)
                    {
                        isHelpAlreadyInstalled = "false";
                    }
                    // Index 2 of P\1.0\de\BookA.zip is "de", so the language must be the second
                    // segment of RelativePath.
                    var currentLanguage = relativeHelpBookPath.Split('\\')[2];

                    //Remove \\HelpBook_WebLibrary_26_03_17_14_19.zip
                    var localFilePath = new Uri(relativeHelpBookPath.Substring(0, relativeHelpBookPath.LastIndexOf('\\')), UriKind.Relative);
                    var destinationPath = new Uri(HelpStandardization.Instance.BaseFileUri, localFilePath);
                    // Offline creation sends books to OfflineHelpDestinationPath only when that
                    // path is set; otherwise they go to BaseFileUri.
                    if (createOfflineHelp && HelpStandardization.Instance.OfflineHelpDestinationPath != null)
                    {
                        destinationPath = new Uri(HelpStandardization.Instance.OfflineHelpDestinationPath, localFilePath);
                    }

                    //Install all Help
                    if (languageList == null && !_stopProgressAsap)
                    {
                        // In install-all mode, the total is every sitemap book, PDFs included.
                        HelpStandardization.Instance.TotalHelpBookCountChanged(SiteMap.BookXElements.Count);
                        ProcessHelpBook();
                    }

                    //Only Install languages, which are included in languageList
                    if (languageList != null && helpBookList == null && !_stopProgressAsap) //Install only languages
                    {
                        //TotalHelpBookCount isn't equal to the HelpBookCount of selected helpbooks in the helpBookCollection
                        HelpStandardization.Instance.TotalHelpBookCountChanged(helpBooksInAllSelectedLanguages);
                        // A book is processed once for each selected language found in its path.
                        foreach (var language in languageList)
                        {
                            //Check if language is in helpbook path to install only help of the language, not from all languages
                            if (relativeHelpBookPath.Contains("\\" + language + "\\"))
                            {
                                ProcessHelpBook();
                            }
                        }
                    }
                    //Only install helpbooks
                    if (languageList != null && helpBookList != null && !_stopProgressAsap) //Install only helpbooks, which are in the helpbooklist
                    {
                        // The total is the length of the name list, even when a name occurs in
                        // several selected languages and is processed for each one.
                        HelpStandardization.Instance.TotalHelpBookCountChanged(helpBookList.Count);
                        foreach (var language in languageList)
                        {
                            //Check if language is in helpbook path (because all helpbooks are in a list) & contained in Helpbooklist (which is needed because not all helpbooks are concerned, but only single helpbooks)
                            if (relativeHelpBookPath.Contains("\\" + language + "\\") && helpBookList.Contains(name))
                            {
                                ProcessHelpBook();
                            }
                        }
                    }
                    // Local function that reads this iteration's name, language, paths and install
                    // flag, plus the shared counter and dedupe list.
                    void ProcessHelpBook()
                    {
                        HelpStandardization.Instance.CurrentHelpLanguageChanged(currentLanguage);
                        HelpStandardization.Instance.CurrentHelpBookNumberChanged(numberOfProcessedHelpBookItem);
                        HelpStandardization.Instance.ProgressedHelpBookStatusNameChanged(name);

                        //Download&Extract Help
                        if (isHelpAlreadyInstalled.Equals("false") && !alreadyAppearedHelpBooks.Contains(name + "_" + currentLanguage))
                        {
                            //Status Of progressed HelpBook
                            var currentHelpBookStatus = new HelpBookStatus()
                            {
                                NameOfHelpBook = name,
                                DownloadProgressOfHelpBook = 100,
                                SuccessfullyDownloaded = true,
                                SuccessfullyProgressed = false,
                                ExceptionCaughtDuringProgressing = null
                            };

                            //Download Help
                            if (DownloadHelp(relativeHelpBookPath, destinationPath) && !createOfflineHelp)
                            {
                                //Only Extract help books if offlineHelp isn't created
                                //Called directly: ExtractHelp registers the book in _extractingHelpOngoing before its first await, so the wait below sees it.
                                var extraction = ExtractHelp(Path.Combine(destinationPath.LocalPath, name + Zip),
                                    currentHelpBookStatus, ExtractOfHelpBookFinished);
                            }
                            else //Download failed or offline help is created
                            {
                                // The failed-download and offline case reports synchronously with
                                // the preset status, which marks the book as downloaded.
                                ExtractOfHelpBookFinished(currentHelpBookStatus);
                            }
                        }
                        // Recorded even when the book was skipped, so later matches for the same
                        // name and language are skipped as well.
                        alreadyAppearedHelpBooks.Add(name + "_" + currentLanguage);
                        numberOfProcessedHelpBookItem++;
                        //Update UI
                        UpdateHelpEvent(HelpStandardization.Instance.ProgressEventArgs);
                    }
                }
                catch (Exception ex)
                {
                    HelpBrickLogger.Info("Go trough the list of all HelpBook Elements. Exception: " + ex);
                }
            }

            //Wait till extracting is done
            while (ExtractionOngoing())
            {
                if (_stopProgressAsap)
                {
                    // On stop, the list is replaced with an empty one so the wait ends on the next
                    // check. Extractions still running go on in the background; their later Remove
                    // calls find nothing to remove.
                    _extractingHelpOngoing = new List<string>();
                }
                Thread.Sleep(1000);
                HelpBrickLogger.Info("Wait for extraction to finish");
            }

            // Offline creation leaves the local index and search files untouched.
            if (!createOfflineHelp)
            {
                MergeIndexAndSearchFiles();
            }
            // Only a stop request makes this false; failed downloads or extractions of single
            // books do not.
            HelpStandardization.Instance.HelpProgressingFinishedSuccessfullyChanged(!_stopProgressAsap);
        }

        /// <summary>
        /// True while any book is registered as extracting; it reads under the same lock the
        /// extraction threads use.
        /// </summary>
        private bool ExtractionOngoing()
        {
            lock (_extractingHelpOngoingLock) return _extractingHelpOngoing.Any();
        }

        /// <summary>
        /// Takes the help structure of the language equal to HelpStandardization.HelpLanguage; if
        /// several match, the last one wins, and if none match, the collection stays empty. It
        /// merges that structure's local search data and saves the local sitemap. Only that one
        /// language is merged.
        /// </summary>
        private void MergeIndexAndSearchFiles()
        {
            var helpStruct = new ObservableCollection<HelpStructItem>();
            foreach (var languageCollection in SiteMap.LanguageStructItems)
            {
                if (languageCollection.Language.Equals(HelpStandardization.Instance.HelpLanguage))
                {
                    helpStruct = languageCollection.HelpStruct;
                }
            }

            if (helpStruct != null)
            {
                new MergeLocalSearch().MergeHelpForHelpStruct(helpStruct);
                SiteMap.SaveLocalSiteMap();
            }
        }

        /// <summary>
        /// Downloads one book archive into the destination folder, from OfflineHelpSourcePath or
        /// BaseWebUri. It blocks, checking every 10 ms, until the channel is idle, and returns true
        /// only when the file is ready and no exception was recorded.
        /// </summary>
        private bool DownloadHelp(string relativeHelpBookPath, Uri destinationPath)
        {
            var helpBookSource = HelpStandardization.Instance.OfflineHelpManagement ? 
                new Uri(HelpStandardization.Instance.OfflineHelpSourcePath, new Uri(relativeHelpBookPath, UriKind.Relative)) : 
                new Uri(HelpStandardization.Instance.BaseWebUri, new Uri(relativeHelpBookPath, UriKind.Relative));

            var isDownloaded = false;
            HelpStandardization.Instance.ProgressedHelpBookStatusSuccessfullyDownloadedChanged(false);

            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            _dc.StartDownload(helpBookSource, destinationPath.LocalPath);
            while (_dc.IsBusy)
            {
                Thread.Sleep(10);
            }
            if (_dc.IsLocalFileReadyToUse && _dc.ExceptionCaughtDuringLastDownload == null)
            {
                isDownloaded = true;
                HelpStandardization.Instance.ProgressedHelpBookStatusSuccessfullyDownloadedChanged(true);
            }

            return isDownloaded;
        }
        /// <summary>
        /// Registers the book, extracts the archive on a pool thread and deletes the archive
        /// afterwards; SuccessfullyProgressed becomes true only if that delete succeeds. Because of
        /// ConfigureAwait(false), the deregistration and the callback run on a pool thread. Both
        /// happen after success, after a failed extraction, and after a failed delete.
        /// </summary>
        internal async Task ExtractHelp(string zipPath, HelpBookStatus helpBookStatus, Action<HelpBookStatus> callback)
        {
            string zipRoot;
            Uri destinationPath;

            try
            {
                lock (_extractingHelpOngoingLock) _extractingHelpOngoing.Add(helpBookStatus.NameOfHelpBook);

                // Entries are joined directly onto BaseFileUri/Product, so each entry's full name
                // has to carry the version, language and book part of the path.
                var subFolder = new Uri(HelpStandardization.Instance.Product, UriKind.Relative);
                destinationPath = new Uri(HelpStandardization.Instance.BaseFileUri, subFolder);

                zipRoot = string.Empty;

                await Task.Run(() => ExtractZip(zipPath, helpBookStatus, zipRoot, destinationPath)).ConfigureAwait(false);

                try
                {
                    File.Delete(zipPath);
                    helpBookStatus.SuccessfullyProgressed = true;
                }
                catch (Exception  e)
                {
                    HelpBrickLogger.Error("Deletion of zip failed after extraction. Exception: "+ e);
                    helpBookStatus.ExceptionCaughtDuringProgressing = e;
                    lock (_extractingHelpOngoingLock) _extractingHelpOngoing.Remove(helpBookStatus.NameOfHelpBook);
                }
                
            }
            catch (Exception ex)
            {
                helpBookStatus.ExceptionCaughtDuringProgressing = ex;
                lock (_extractingHelpOngoingLock) _extractingHelpOngoing.Remove(helpBookStatus.NameOfHelpBook);
            }
            lock (_extractingHelpOngoingLock) _extractingHelpOngoing.Remove(helpBookStatus.NameOfHelpBook);
            callback(helpBookStatus);
        }

        /// <summary>
        /// Extracts each entry to destination/&lt;entry name&gt; and creates its folder under
        /// zipRoot. An error on one entry is logged, stored in the status and deregisters the book,
        /// while the remaining entries are still attempted.
        /// </summary>
        private void ExtractZip(string zipPath, HelpBookStatus helpBookStatus, string zipRoot, Uri destinationPath)
        {
            using (var archive = ZipFile.OpenRead(zipPath))
            {
                foreach (var entry in archive.Entries)
                {
                    try
                    {
                        // zipRoot becomes the third parent of the archive path: for
                        // .../P/1.0/de/BookA.zip, that is .../P. The created folders then line up
                        // with the extraction target when the archive sits three levels below it.
                        var info = new DirectoryInfo(zipPath);
                        if (info.Parent?.Parent?.Parent != null)
                        {
                            zipRoot = info.Parent.Parent.Parent.FullName;
                        }
                        var dirName = Path.GetDirectoryName(entry.FullName);
                        var entryPath = Path.Combine(zipRoot, dirName);
                        var entryFilePath = Path.Combine(destinationPath.LocalPath, entry.FullName);

                        // An entry such as ..\x.txt resolves above either base and is refused; the
                        // exception is caught below, so only that entry is skipped.
                        if (!IsInsideFolder(zipRoot, entryPath) || !IsInsideFolder(destinationPath.LocalPath, entryFilePath))
                        {
                            throw new IOException("Zip entry lies outside the destination folder: " + entry.FullName);
                        }

                        if (!Directory.Exists(entryPath))
                        {
                            Directory.CreateDirectory(entryPath);
                        }

                        // Entries with zero compressed length, such as folder entries, only get
                        // their folder; existing files are overwritten.
                        if (entry.CompressedLength > 0)
                        {
                            entry.ExtractToFile(entryFilePath, true);
                        }
                    }
                    catch (Exception e)
                    {
                        HelpBrickLogger.Error("Exception occurred while trying to extract zip. Exception: " + e);
                        helpBookStatus.ExceptionCaughtDuringProgressing = e;
                        lock (_extractingHelpOngoingLock) _extractingHelpOngoing.Remove(helpBookStatus.NameOfHelpBook);
                    }
                }
            }
        }

        /// <summary>
        /// Both paths are made absolute and given one trailing separator before a case-insensitive
        /// prefix test. The separator keeps C:\a\Pages from counting as inside C:\a\P, a path equal
        /// to the base counts as inside, and an empty argument stands for the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd(separators) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        #endregion InstallHelp
        #endregion Methods
    }
}
