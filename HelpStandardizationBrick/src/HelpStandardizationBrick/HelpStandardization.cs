using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;

namespace HelpStandardizationBrick
{
    /// <summary>
    /// Entry point of the help brick: its configuration, the addresses of help content, and the
    /// management of the local (offline) help, which it hands on to HelpManagementBL. The last
    /// instance created is the one the brick's own classes work with (Instance). Local help lies
    /// under BaseFileUri as Product/ProductVersion/language/book; the sitemap and the book zips are
    /// read from BaseWebUri, or from OfflineHelpSourcePath when OfflineHelpManagement is set.
    /// </summary>
    public class HelpStandardization : IHelpConfiguration, IHelpConnect, IHelpManagement
    {
        private const string StartPage = "index.htm";
        private const string LandingPages = "LandingPages";
        private const string CompressedSize = "CompressedSize";

        private Uri _baseWebUri;
        private Uri _baseFileUri;
        private Uri _offlineHelpSourcePath;
        private Uri _offlineHelpDestinationPath;

        internal readonly HelpManagementBL _helpManagement;

        /// <summary>
        /// The instance the brick works with: the one created last.
        /// </summary>
        public static HelpStandardization Instance { get; private set; }

        /// <param name="baseFileUri">Folder of the local help.</param>
        /// <param name="product">Product name, the first folder level of the help.</param>
        /// <param name="productVersion">Help version, the second folder level, e.g. "V2.1".</param>
        public HelpStandardization(Uri baseFileUri, string product, string productVersion)
        {
            BaseFileUri = baseFileUri;
            Product = product;
            ProductVersion = productVersion;
            HelpLanguage = "en";
            Instance = this;
            _helpManagement = new HelpManagementBL();
        }

        #region IHelpConfiguration

        public bool OnlineMode { get; set; }

        public bool Fallback2Local { get; set; }

        public bool Fallback2Online { get; set; }

        public string HelpLanguage { get; set; }

        public string Product { get; set; }

        public string ProductVersion { get; set; }

        /// <summary>
        /// Always ends with a slash, for appending document locations.
        /// </summary>
        public Uri BaseWebUri
        {
            get => _baseWebUri;
            set => _baseWebUri = WithTrailingSlash(value);
        }

        /// <summary>
        /// Always ends with a slash, for appending document locations.
        /// </summary>
        public Uri BaseFileUri
        {
            get => _baseFileUri;
            set => _baseFileUri = WithTrailingSlash(value);
        }

        public NetworkCredential NetworkCredentials { get; set; }

        /// <summary>
        /// The settings are managed in the help management window.
        /// </summary>
        public void ConfigDialogShow()
        {
            ShowHelpStandardizationManagementWindow();
        }

        private static Uri WithTrailingSlash(Uri uri)
        {
            if (uri == null || uri.OriginalString.EndsWith("/") || uri.OriginalString.EndsWith("\\"))
            {
                return uri;
            }
            return new Uri(uri.OriginalString + "/");
        }

        #endregion IHelpConfiguration

        #region IHelpConnect

        public void DisplayUrl(Uri url)
        {
            Process.Start(url.ToString());
        }

        public void DisplayHelpBook(string helpBook)
        {
            DisplayUrl(GetHelpBookUrl(helpBook));
        }

        public void DisplayLandingPage()
        {
            DisplayUrl(GetLandingPageUrl());
        }

        public void DisplayHelpBookTopic(string helpBook, string helpTopicId)
        {
            DisplayUrl(GetHelpBookTopicUrl(helpBook, helpTopicId));
        }

        public void DisplayHelpBookIndex(string helpIndex)
        {
            DisplayUrl(GetHelpBookIndexUrl(helpIndex));
        }

        public void DisplayHelpBookIndex(string helpBook, string helpIndex)
        {
            DisplayUrl(GetHelpBookIndexUrl(helpBook, helpIndex));
        }

        public void DisplayVirtualLandingPage(string vLpPath)
        {
            DisplayUrl(GetVirtualLandingPageUrl(vLpPath));
        }

        public Uri GetLandingPageUrl()
        {
            return GetHelpUrl(StartPage);
        }

        public Uri GetVirtualLandingPageUrl(string vLpPath)
        {
            return GetHelpUrl(LandingPages + "/" + HelpLanguage + "/" + vLpPath.Replace('\\', '/').Trim('/') + "/" + StartPage);
        }

        /// <summary>
        /// A null or empty book gives the landing page (the product default).
        /// </summary>
        public Uri GetHelpBookUrl(string helpBook)
        {
            return string.IsNullOrEmpty(helpBook)
                ? GetLandingPageUrl()
                : GetHelpUrl(HelpLanguage + "/" + helpBook + "/" + StartPage);
        }

        public Uri GetHelpBookTopicUrl(string helpBook, string helpTopicId)
        {
            return new Uri(GetHelpBookUrl(helpBook) + "?rhmapid=" + Uri.EscapeDataString(helpTopicId));
        }

        public Uri GetHelpBookIndexUrl(string helpBook, string helpIndex)
        {
            return new Uri(GetHelpBookUrl(helpBook) + "?rhindex=" + Uri.EscapeDataString(helpIndex));
        }

        public Uri GetHelpBookIndexUrl(string helpIndex)
        {
            return GetHelpBookIndexUrl(null, helpIndex);
        }

        /// <summary>
        /// Online mode uses the web help. Otherwise the local help is used; when the page is not
        /// on disk and Fallback2Online is set, the web help is used instead.
        /// </summary>
        private Uri GetHelpUrl(string pagePath)
        {
            var relativePage = new Uri("./" + Product + "/" + ProductVersion + "/" + pagePath, UriKind.Relative);
            var webUrl = BaseWebUri != null ? new Uri(BaseWebUri, relativePage) : null;
            if (OnlineMode && webUrl != null)
            {
                return webUrl;
            }

            var localUrl = new Uri(BaseFileUri, relativePage);
            if (!File.Exists(localUrl.LocalPath) && Fallback2Online && webUrl != null)
            {
                return webUrl;
            }
            return localUrl;
        }

        #endregion IHelpConnect

        #region IHelpManagement

        public bool OfflineHelpManagement { get; set; }

        /// <summary>
        /// Folder or web address of the help source; ends with a slash like BaseWebUri, so the
        /// product folder is appended to it.
        /// </summary>
        public Uri OfflineHelpSourcePath
        {
            get => _offlineHelpSourcePath;
            set => _offlineHelpSourcePath = WithTrailingSlash(value);
        }

        /// <summary>
        /// Folder an offline help is created in; ends with a slash like BaseFileUri.
        /// </summary>
        public Uri OfflineHelpDestinationPath
        {
            get => _offlineHelpDestinationPath;
            set => _offlineHelpDestinationPath = WithTrailingSlash(value);
        }

        public bool CheckForSignatureFiles { get; set; }

        public void ShowHelpStandardizationManagementWindow()
        {
            _helpManagement.OpenHelpManagement();
        }

        public void InstallAllAvailableHelp()
        {
            _helpManagement.InstallLanguageHelp(null);
        }

        public void InstallLanguageSpecificHelp(List<string> languageList)
        {
            _helpManagement.InstallLanguageHelp(languageList);
        }

        public void InstallHelpBooks(string language, List<string> helpBookList)
        {
            _helpManagement.InstallHelpBooks(new List<string> { language }, helpBookList);
        }

        /// <summary>
        /// Downloads the books, unextracted, and the sitemap into OfflineHelpDestinationPath.
        /// </summary>
        public void CreateFullOfflineHelp()
        {
            _helpManagement.InstallLanguageHelp(null, true);
        }

        public void CreateLanguageSpecificOfflineHelp(List<string> languageList)
        {
            _helpManagement.InstallLanguageHelp(languageList, true);
        }

        public void DeleteLocalHelp()
        {
            _helpManagement.DeleteLocalHelp();
        }

        public void DeleteLanguageSpecificLocalHelp(List<string> languageList)
        {
            _helpManagement.DeleteLocalHelp(languageList);
        }

        public void DeleteLocalHelpBooks(string language, List<string> helpBookList)
        {
            _helpManagement.DeleteLocalHelp(language, helpBookList);
        }

        public List<string> GetAvailableHelpLanguages()
        {
            return _helpManagement.GetListOfHelpLanguages();
        }

        public List<string> GetAvailableHelpBooks(string language)
        {
            return _helpManagement.GetListOfHelpBooks(language);
        }

        public List<HelpLanguageInstallState> GetInfoAboutInstalledHelp()
        {
            return _helpManagement.GetInfoAboutInstalledHelp();
        }

        public double GetExpectedHelpSize()
        {
            return _helpManagement.GetExpectedHelpSize();
        }

        public double GetExpectedHelpSize(List<string> languageList)
        {
            return languageList.Sum(language => _helpManagement.GetExpectedHelpSize(language));
        }

        public double GetExpectedHelpSize(string language, List<string> helpBookList)
        {
            return _helpManagement.GetExpectedHelpSize(language, helpBookList);
        }

        public double GetCompressedHelpSize()
        {
            return GetCompressedHelpSize(null, null);
        }

        public double GetCompressedHelpSize(List<string> languageList)
        {
            return languageList.Sum(language => GetCompressedHelpSize(language, null));
        }

        /// <summary>
        /// Sums the CompressedSize (the zip size) that the sitemap gives per book, with the same
        /// selection as GetExpectedHelpSize: all books, the books of a language, or the listed
        /// books of a language. A book without it counts as 0.
        /// </summary>
        public double GetCompressedHelpSize(string language, List<string> helpBookList)
        {
            _helpManagement.EnsurePrerequisitesFulfilled();
            double size = 0;
            foreach (var helpBook in _helpManagement.SiteMap.BookXElements.Values)
            {
                var relativePath = helpBook.Descendants("RelativePath").First().Value;
                if (!string.IsNullOrEmpty(language) && !relativePath.Contains("\\" + language + "\\"))
                {
                    continue;
                }
                if (helpBookList != null && !helpBookList.Contains(helpBook.Attribute("name")?.Value))
                {
                    continue;
                }
                size += Convert.ToDouble(helpBook.Descendants(CompressedSize).FirstOrDefault()?.Value ?? "0");
            }
            return size;
        }

        public void StopProgressAsap()
        {
            _helpManagement.StopProgressAsap();
        }

        public event EventHandler<HelpProgressEventArgs> HelpProgressingEventHandler;

        public event EventHandler<HelpProgressFinishedEventArgs> HelpProgressFinishedEventHandler;

        #endregion IHelpManagement

        #region Progress

        private readonly HelpProgressFinishedEventArgs _progressFinishedEventArgs = new HelpProgressFinishedEventArgs();

        /// <summary>
        /// State of the running installation or deletion, sent with every progress event.
        /// </summary>
        internal HelpProgressEventArgs ProgressEventArgs { get; private set; } = new HelpProgressEventArgs();

        /// <summary>
        /// Starts a new run: fresh progress state (returned for the caller to fill in) and no
        /// exception from an earlier run.
        /// </summary>
        internal HelpProgressEventArgs ProgressEventHandlerReset()
        {
            ProgressEventArgs = new HelpProgressEventArgs();
            _progressFinishedEventArgs.ExceptionCaughtDuringHelpProgressing = null;
            return ProgressEventArgs;
        }

        private void OnHelpProgressing()
        {
            HelpProgressingEventHandler?.Invoke(this, ProgressEventArgs);
        }

        internal void ProgressType(string progressType)
        {
            ProgressEventArgs.ProgressType = progressType;
            OnHelpProgressing();
        }

        internal void ProgressInPercentChanged(double progressInPercent)
        {
            ProgressEventArgs.ProgressInPercent = progressInPercent;
            OnHelpProgressing();
        }

        internal void TotalHelpBookCountChanged(int totalHelpBookCount)
        {
            ProgressEventArgs.TotalHelpBookCount = totalHelpBookCount;
            OnHelpProgressing();
        }

        internal void CurrentHelpLanguageChanged(string currentHelpLanguage)
        {
            ProgressEventArgs.CurrentHelpLanguage = currentHelpLanguage;
            OnHelpProgressing();
        }

        internal void CurrentHelpBookNumberChanged(int currentHelpBookNumber)
        {
            ProgressEventArgs.CurrentHelpBookNumber = currentHelpBookNumber;
            OnHelpProgressing();
        }

        /// <summary>
        /// Reports the status of a book other than the current one (e.g. an extraction that
        /// finished later), without changing the run's current book.
        /// </summary>
        internal void HelpBookStatusChanged(HelpBookStatus helpBookStatus)
        {
            HelpProgressingEventHandler?.Invoke(this, new HelpProgressEventArgs
            {
                ProgressType = ProgressEventArgs.ProgressType,
                ProgressInPercent = ProgressEventArgs.ProgressInPercent,
                CurrentHelpLanguage = ProgressEventArgs.CurrentHelpLanguage,
                TotalHelpBookCount = ProgressEventArgs.TotalHelpBookCount,
                CurrentHelpBookNumber = ProgressEventArgs.CurrentHelpBookNumber,
                ProgressedHelpBookStatus = helpBookStatus
            });
        }

        internal void ProgressedHelpBookStatusNameChanged(string name)
        {
            ProgressEventArgs.ProgressedHelpBookStatus.NameOfHelpBook = name;
            OnHelpProgressing();
        }

        internal void ProgressedHelpBookStatusDestinationPathChanged(string destinationPath)
        {
            ProgressEventArgs.ProgressedHelpBookStatus.DestinationPath = destinationPath;
            OnHelpProgressing();
        }

        internal void ProgressedHelpBookStatusDownloadUriChanged(Uri downloadUri)
        {
            ProgressEventArgs.ProgressedHelpBookStatus.DownloadUri = downloadUri;
            OnHelpProgressing();
        }

        internal void ProgressedHelpBookStatusDownloadProgressOfHelpBookChanged(int downloadProgress)
        {
            ProgressEventArgs.ProgressedHelpBookStatus.DownloadProgressOfHelpBook = downloadProgress;
            OnHelpProgressing();
        }

        internal void ProgressedHelpBookStatusSuccessfullyDownloadedChanged(bool successfullyDownloaded)
        {
            ProgressEventArgs.ProgressedHelpBookStatus.SuccessfullyDownloaded = successfullyDownloaded;
            OnHelpProgressing();
        }

        internal void ProgressedHelpBookStatusSuccessfullyProgressedChanged(bool successfullyProgressed)
        {
            ProgressEventArgs.ProgressedHelpBookStatus.SuccessfullyProgressed = successfullyProgressed;
            OnHelpProgressing();
        }

        internal void ProgressedHelpBookStatusExceptionCaughtDuringDownloadChanged(Exception exception)
        {
            ProgressEventArgs.ProgressedHelpBookStatus.ExceptionCaughtDuringProgressing = exception;
            OnHelpProgressing();
        }

        internal void HelpProgressingFinishedSuccessfullyChanged(bool finishedSuccessfully)
        {
            _progressFinishedEventArgs.HelpProgressingFinishedSuccessfully = finishedSuccessfully;
            HelpProgressFinishedEventHandler?.Invoke(this, _progressFinishedEventArgs);
        }

        /// <summary>
        /// Follows the finished event of a failed run: the event is sent again with the exception.
        /// </summary>
        internal void ExceptionCaughtDuringHelpProgressingChanged(Exception exception)
        {
            _progressFinishedEventArgs.ExceptionCaughtDuringHelpProgressing = exception;
            HelpProgressFinishedEventHandler?.Invoke(this, _progressFinishedEventArgs);
        }

        #endregion Progress
    }
}
