/*
 * Holds the name of a machine-wide mutex for the program; the Global\ prefix makes it visible
 * across sessions.
 */
namespace Valvilia.Common.RemotingTypes
{
    public static class RepositoryServiceProgramMutex
    {
        public static string Name => @"Global\JaldeMex.RepositoryService.Program.2EEC9210-41AF-4CA9-8F53-53E25FFc81A9";
    }
}
