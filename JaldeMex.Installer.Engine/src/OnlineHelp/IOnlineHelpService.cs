using HelpStandardizationBrick;
using System;
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine.OnlineHelp
{
    /// <summary>
    /// This is the Interface for the OnlineHelpService.
    /// </summary>
    public interface IOnlineHelpService
    {
        /// <summary>
        /// Event is fired when the <see cref="HelpProgressEvent"/> occurs in the HelpStandardization. 
        /// When this event is fired, the UI listens to it and update the HelpProgress.xaml to provide the progress. 
        /// </summary>
        event EventHandler<HelpProgressEventArgs> HelpProgressEvent;

        /// <summary>
        /// This method is used to obtain the language information from the help brick, based upon the brick brand along with integrator or user installation.
        /// </summary>
        /// <returns>List of available languages</returns>
        List<string> GetAvailableLanguages();

        /// <summary>
        /// This methods is used to store the user selected languages for help files installation
        /// </summary>
        List<string> SelectedLanguagesForInstallation { get; set; }

        /// <summary>
        /// This methods is used to store the user selected languages for help files un-installation
        /// </summary>
        List<string> SelectedLanguagesForUninstallation { get; set; }

        /// <summary>
        /// This method is used to obtain the installed help languages, based upon the brick brand along with integrator or user installation.
        /// </summary>
        /// <param name="helpInstallationPath">path to help files location</param>
        /// <returns>List of installed languages</returns>
        List<string> GetInstalledHelpLanguages(string helpInstallationPath);

        /// <summary>
        /// This method updates the download path of the help files wherever it is used. 
        /// </summary>
        /// <param name="newPath">path to help direcrtory location</param>
        /// <param name="productLabel">To generate a different help folder path for a different product</param>
        void UpdateHelpDownloadPath(string newPath, string productLabel);

        /// <summary>
        /// This method is used to Create a HelpStandardization Instance and Returns the Instance.
        /// </summary>
        /// <returns> HelpStandardization Instance </returns>
        HelpStandardization GetHelpStandardizationInstance();

        /// <summary>
        /// This method is used to Install the languages provided as List
        /// </summary>
        /// <param name="languages">Languages provided in List</param>
        void InstallLanguageSpecificHelp(List<string> languages);

        /// <summary>
        /// This method is used to uninstall the languages provided as List
        /// </summary>
        /// <param name="languages">Languages provided in List</param>
        void DeleteHelpFiles(List<string> languages);

        /// <summary>
        /// This method is used when the English language cannot be installed/uninstalled in helpDownload process due to error in dll brick.
        /// The only way to install/uninstall is to use LocalizationLibrary in the Engine Cross.
        /// </summary>
        /// <returns>True if all goes well</returns>
        bool UpdateRegistryKey(string productLabel, bool delete = false);

        /// <summary>
        /// Downloads the complete help available to the path specified by user.
        /// </summary>
        /// <param name="pathOfflineMedium">Path to the output folder for offline medium</param>
        void DownloadCompleteHelpToOfflineMedium(string pathOfflineMedium);

        /// <summary>
        /// Returns the complete help size.
        /// </summary>
        /// <returns>Help size</returns>
        double GetHelpSizeForOfflineMedium();

        /// <summary>
        /// Returns the specific lnaguage help size.
        /// </summary>
        /// <returns>Help size</returns>
        double GetHelpSize(List<string> languages);

        /// <summary>
        /// Cancels any ongoing action for help
        /// </summary>
        void CancelHelpAction();

        /// <summary>
        /// Gets the help installation Download path, based upon the brick brand along with integrator or user installation.
        /// </summary>
        /// <param name="productLabel"></param>
        /// <returns>Path to the help files</returns>
        string GetHelpDownloadPath(string productLabel);

        /// <summary>
        ///This Property is used to check whether the help files should be included in IMC
        /// </summary>
        bool IncludeHelpFilesOfflineMediumCreation { get; set; }
        
        /// <summary>
        ///This Property is used to check whether the help installation is running for later use
        /// </summary>
        bool IsHelpInstallationRunning { get; set; }
    }
}
