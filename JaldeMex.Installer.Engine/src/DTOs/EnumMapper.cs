using Valvilia.Common;
using Manifest.ValviliaPackage;

namespace JaldeMex.Installer.Engine.DTOs
{
    /// <summary>
    /// Selection mode
    /// </summary>
    public enum SelectionModeDTO
    {
        /// <summary>
        /// Selectable component
        /// </summary>
        Selectable,

        /// <summary>
        /// Dependent component
        /// </summary>
        Dependency,

        /// <summary>
        /// Reverse dependent component
        /// </summary>
        ReverseDependency
    }

    /// <summary>
    /// Installation mode(based on disc space)
    /// </summary>
    public enum InstallModeDTO
    {
        /// <summary>
        /// Different versions of the same product can be installed on the same system (at same time).
        /// </summary>
        Unlimited,

        /// <summary>
        /// Only one single version of a product with identical ProductCode can be installed on the same system 
        /// </summary>
        UniqueVersion,

        /// <summary>
        /// No other installation is allowed at same system (e.g. SEMPackage)
        /// </summary>
        UniqueSystem
    }

    /// <summary>
    /// Language id
    /// </summary>
    public enum LanguageIdDTO
    {
        /// <summary>
        /// English
        /// </summary>
        en,

        /// <summary>
        /// German
        /// </summary>
        de,

        /// <summary>
        /// Italian
        /// </summary>
        it,

        /// <summary>
        /// Spanish
        /// </summary>
        es,

        /// <summary>
        /// French
        /// </summary>
        fr,

        /// <summary>
        /// Japanese
        /// </summary>
        ja
    }

    /// <summary>
    /// Product location
    /// </summary>
    public enum DiscSpaceLocationTypeDTO
    {
        /// <summary>
        /// Windows system Dir
        /// </summary>
        SystemDir,

        /// <summary>
        /// Installation directory
        /// </summary>
        InstallDir,

        /// <summary>
        /// Common application data
        /// </summary>
        ComAppDir,

        /// <summary>
        /// Common User data
        /// </summary>
        ComUserDir,

        /// <summary>
        /// Program files dir
        /// </summary>
        ProgramFilesDir
    }
}
