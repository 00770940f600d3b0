using System;

namespace JaldeMex.Installer.Data.Structures
{
    /// <summary>
    /// Where a component's file was found or downloaded to, or why it could not be had.
    /// </summary>
    public class ComponentFileResponse
    {
        public ComponentFileResponse(bool isFileExisted, string path, Exception exception)
        {
            IsFileExisted = isFileExisted;
            Path = path;
            Exception = exception;
        }

        public bool IsFileExisted { get; }

        public string Path { get; }

        public Exception Exception { get; }
    }
}
