/*
 * Immutable result of a disk space check: whether installation can proceed, plus the space needed
 * per drive name and per space type.
 */
using System.Collections.Generic;

namespace JaldeMex.Installer.Engine
{
    public class RequiredSpaceResponse
    {
        /// <summary>
        /// The dictionaries are stored by reference, so later changes made by the caller show
        /// through the properties.
        /// </summary>
        public RequiredSpaceResponse(bool isInstallationPossible, Dictionary<string, long> requiredDiskSpacePerDrive, Dictionary<DiscSpaceType, long> requiredDiskSpacePerType)
        {
            IsInstallationPossible = isInstallationPossible;
            RequiredDiskSpacePerDrive = requiredDiskSpacePerDrive;
            RequiredDiskSpacePerType = requiredDiskSpacePerType;
        }

        public bool IsInstallationPossible { get; }

        public Dictionary<string, long> RequiredDiskSpacePerDrive { get; }

        public Dictionary<DiscSpaceType, long> RequiredDiskSpacePerType { get; }
    }
}
