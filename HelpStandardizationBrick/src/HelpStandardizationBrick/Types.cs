/*
 * Declares the public contracts around help. One covers configuration: online or local mode,
 * fallbacks, language, product, version, base web and file URIs, and credentials. Another lists
 * calls that display help content or return its URL, in matching pairs for landing pages, virtual
 * landing pages, books, topics and indexes. A third manages offline help: it installs, creates or
 * deletes help for everything, for a language list, or for one language's book list, and reports
 * expected and compressed sizes for the same three scopes. Progress is reported through two
 * events, and StopProgressAsap is available to callers.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace HelpStandardizationBrick
{
    public interface IHelpConfiguration
    {
        bool OnlineMode { get; set; }
        bool Fallback2Local { get; set; }
        bool Fallback2Online { get; set; }
        string HelpLanguage { get; set; }
        string Product { get; set; }
        string ProductVersion { get; set; }
        Uri BaseWebUri { get; set; }
        Uri BaseFileUri { get; set; }
        // ReSharper disable once InconsistentNaming
        NetworkCredential NetworkCredentials { get; set; }


        void ConfigDialogShow();
    }

    public interface IHelpConnect
    {
        void DisplayUrl(Uri url);

        void DisplayHelpBook(string helpBook);

        void DisplayLandingPage();

        void DisplayHelpBookTopic(string helpBook, string helpTopicId);

        void DisplayHelpBookIndex(string helpIndex);

        /// <summary>
        /// Overload that also names the book, paired with GetHelpBookIndexUrl(string, string).
        /// </summary>
        void DisplayHelpBookIndex(string helpBook, string helpIndex);

        void DisplayVirtualLandingPage(string vLpPath);

        Uri GetLandingPageUrl();

        Uri GetVirtualLandingPageUrl(string vLpPath);

        Uri GetHelpBookUrl(string helpBook);

        Uri GetHelpBookTopicUrl(string helpBook, string helpTopicId);

        Uri GetHelpBookIndexUrl(string helpBook, string helpIndex);

        Uri GetHelpBookIndexUrl(string helpIndex);
    }

    public interface IHelpManagement
    {
        bool OfflineHelpManagement { get; set; }

        Uri OfflineHelpSourcePath { get; set; }

        Uri OfflineHelpDestinationPath { get; set; }

        bool CheckForSignatureFiles { get; set; }

        void ShowHelpStandardizationManagementWindow();


        void InstallAllAvailableHelp();

        void InstallLanguageSpecificHelp(List<string> languageList);

        void InstallHelpBooks(string language, List<string> helpBookList);



        void CreateFullOfflineHelp();

        void CreateLanguageSpecificOfflineHelp(List<string> languageList);



        void DeleteLocalHelp();

        void DeleteLanguageSpecificLocalHelp(List<string> languageList);

        void DeleteLocalHelpBooks(string language, List<string> helpBookList);



        List<string> GetAvailableHelpLanguages();

        List<string> GetAvailableHelpBooks(string language);

        List<HelpLanguageInstallState> GetInfoAboutInstalledHelp();



        double GetExpectedHelpSize();

        double GetExpectedHelpSize(List<string> languageList);

        double GetExpectedHelpSize(string language, List<string> helpBookList);



        double GetCompressedHelpSize();

        double GetCompressedHelpSize(List<string> languageList);

        double GetCompressedHelpSize(string language, List<string> helpBookList);


        void StopProgressAsap();


        /// <summary>
        /// Running and finished progress are reported through separate events with their own
        /// argument types.
        /// </summary>
        event EventHandler<HelpProgressEventArgs> HelpProgressingEventHandler;

        event EventHandler<HelpProgressFinishedEventArgs> HelpProgressFinishedEventHandler;
    }
}
