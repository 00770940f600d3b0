using System;

namespace JaldeMex.Installer.Utilities
{
    /// <summary>
    /// Plain settable record; every property may be null until assigned.
    /// </summary>
    public class ComponentPendingAction
    {
        /// <summary>
        /// ComponentPendingAction Name 
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// ComponentPendingAction Label
        /// </summary>
        public string ProductLabel { get; set; }
        /// <summary>
        /// ComponentPendingAction Valvilia
        /// </summary>
        public string ValviliaLabel { get; set; }
        /// <summary>
        /// Valvilia Name
        /// </summary>
        public string ValviliaName { get; set; }
        /// <summary>
        /// Source Path
        /// </summary>
        public string SourcePath { get; set; }
        /// <summary>
        /// Setup  Action
        /// </summary>
        public string Action { get; set; }
    }
}
