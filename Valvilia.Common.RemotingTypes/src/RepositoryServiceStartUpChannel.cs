/*
 * Holds the startup IPC channel names and URI; these mirror RepositoryServiceChannel with the
 * Program and Service parts swapped.
 */
namespace Valvilia.Common.RemotingTypes
{
    public static class RepositoryServiceStartUpChannel
    {
        public static string Server => "JaldeMex.RepositoryService.Program.IpcChannel.Server.2EEC9210-41AF-4CA9-8F53-53E25FFc81A9";
        public static string Client => "JaldeMex.RepositoryService.Program.IpcChannel.Client.2EEC9210-41AF-4CA9-8F53-53E25FFc81A9";
        public static string Uri => "RepositoryService.Service.rem";
    }
}
