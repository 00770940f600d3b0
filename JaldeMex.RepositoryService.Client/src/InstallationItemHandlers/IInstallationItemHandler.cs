/*
 * Contract for handlers that install, uninstall and report the availability of one installation
 * item.
 */
namespace JaldeMex.RepositoryService.Client.InstallationItemHandlers
{
    using System.Xml;

    using Valvilia.Common.RemotingTypes;

    public interface IInstallationItemHandler
    {
        /// <summary>
        /// Callers may omit manifest, which then defaults to null.
        /// </summary>
        RemotingResult Install(string tempDirPath, XmlDocument manifest = null);
        RemotingResult Uninstall();
        ItemAvailability CheckAvailability();
    }
}
