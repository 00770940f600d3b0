using System;

namespace JaldeMex.Installer.Utilities
{
    /// <summary>
    /// Display texts for the actions; callers compare against these exact strings, so changing
    /// spelling or case changes matching.
    /// </summary>
    public class CustomActions
    {
        /// <summary>
        /// Customize Product Custom Action
        /// </summary>
        public const string CustomizeProduct="Customize Product";
        /// <summary>
        /// Uninstall Product Custom Action
        /// </summary>
        public const string UninstallProduct="Uninstall Product";         
        /// <summary>
        ///AddOn Custom Action
        /// </summary>
        public const string AddOnOrPatch="AddOn";
    }
}
