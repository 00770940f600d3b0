/*
 * Holds the fixed names of the IPC server and client channels and the object URI used with them;
 * RepositoryServiceStartUpChannel mirrors these with Program and Service swapped.
 */
namespace Valvilia.Common.RemotingTypes
{
    public static class RepositoryServiceChannel
    {
        public static string Server => "JaldeMex.RepositoryService.Service.IpcChannel.Server.2EEC9210-41AF-4CA9-8F53-53E25FFc81A9";
        public static string Client => "JaldeMex.RepositoryService.Service.IpcChannel.Client.2EEC9210-41AF-4CA9-8F53-53E25FFc81A9";
        public static string Uri => "RepositoryService.Program.rem";
    }
}
