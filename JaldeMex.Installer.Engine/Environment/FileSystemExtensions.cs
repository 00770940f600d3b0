using System.IO;

namespace JaldeMex.Installer.Environment
{
    /// <summary>
    /// Deletes files and folders that installed packages may have left read-only.
    /// </summary>
    public static class FileSystemExtensions
    {
        /// <summary>
        /// Clears the read-only attribute of the file and deletes it.
        /// </summary>
        public static void ReadOnlyDelete(this FileInfo fileInfo)
        {
            fileInfo.Refresh();
            if (!fileInfo.Exists)
            {
                return;
            }

            if (fileInfo.IsReadOnly)
            {
                fileInfo.IsReadOnly = false;
            }

            fileInfo.Delete();
        }

        /// <summary>
        /// Deletes the folder if it exists, clearing the read-only attribute of its files and folders first.
        /// </summary>
        /// <param name="directoryInfo">The folder.</param>
        /// <param name="recursive">Whether the files and folders inside are deleted too.</param>
        public static void SafeDelete(this DirectoryInfo directoryInfo, bool recursive)
        {
            directoryInfo.Refresh();
            if (!directoryInfo.Exists)
            {
                return;
            }

            if (recursive)
            {
                foreach (var file in directoryInfo.GetFiles("*", SearchOption.AllDirectories))
                {
                    file.Attributes = FileAttributes.Normal;
                }

                foreach (var directory in directoryInfo.GetDirectories("*", SearchOption.AllDirectories))
                {
                    directory.Attributes = FileAttributes.Directory;
                }
            }

            directoryInfo.Attributes = FileAttributes.Directory;
            directoryInfo.Delete(recursive);
        }
    }
}
