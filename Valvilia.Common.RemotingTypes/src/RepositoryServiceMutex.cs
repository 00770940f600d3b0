/*
 * Holds the name of a machine-wide mutex for the service; the Global\ prefix puts it in the
 * Windows global kernel namespace.
 */
namespace Valvilia.Common.RemotingTypes
{
    public static class RepositoryServiceMutex
    {
        public static string Name => @"Global\JaldeMex.RepositoryService.Service.2EEC9210-41AF-4CA9-8F53-53E25FFc81A9";
    }
}
