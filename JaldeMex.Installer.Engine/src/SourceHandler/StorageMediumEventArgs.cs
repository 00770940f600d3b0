/*
 * Event data telling StorageMediumChanged handlers whether a medium was inserted, removed, or
 * neither.
 */
using System;

namespace JaldeMex.Installer.Engine.SourceHandler
{
    public class StorageMediumEventArgs : EventArgs
    {
        public StorageMediumEventArgs(StorageMediumEvent mediumEvent)
        {
            MediumEvent = mediumEvent;
        }

        public StorageMediumEvent MediumEvent { get; }

        public enum StorageMediumEvent
        {
            /// <summary>
            /// Used for WMI events other than creation or deletion.
            /// </summary>
            None,
            Removed,
            Inserted
        }
    }
}
