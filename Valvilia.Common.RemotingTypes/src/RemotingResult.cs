/*
 * Holds the outcome of one repository action together with the device and display name it
 * concerns. The exception constructor always records Failed, so a stored exception and a Failed
 * outcome go together.
 */
using System;

namespace Valvilia.Common.RemotingTypes
{
    [Serializable]
    public class RemotingResult : IRemotingResult
    {
        /// <summary>
        /// Empty strings rather than null, so callers can read DeviceID and DisplayName without a
        /// null check; Exception stays null here.
        /// </summary>
        public RemotingResult()
        {
            RepositoryActionResult = RepositoryActionResult.None;
            DeviceID = "";
            DisplayName = "";
        }

        /// <summary>
        /// Stores the values exactly as given, so null names or a Failed outcome without an
        /// exception are possible through this path.
        /// </summary>
        public RemotingResult(RepositoryActionResult repositoryActionResult, string deviceID, string displayName)
        {
            RepositoryActionResult = repositoryActionResult;
            DeviceID = deviceID;
            DisplayName = displayName;
        }

        /// <summary>
        /// Forces the outcome to Failed whatever the exception is, including a null exception
        /// argument.
        /// </summary>
        public RemotingResult(Exception exception, string deviceID, string displayName)
        {
            RepositoryActionResult = RepositoryActionResult.Failed;
            DeviceID = deviceID;
            DisplayName = displayName;
            Exception = exception;
        }

        public RepositoryActionResult RepositoryActionResult { get; set; }

        public string DeviceID { get; set; }

        public string DisplayName { get; set; }

        public Exception Exception { get; set; }
    }
}
