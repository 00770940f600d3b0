/*
 * Holds a required item's name with minimum and maximum Version values.
 */
using System;

namespace JaldeMex.Installer.Engine.DTOs
{
    public class RequiresEntryDTO
    {
        public string Name { get; set; }

        public Version MinVersion { get; set; }

        public Version MaxVersion { get; set; }
    }
}
