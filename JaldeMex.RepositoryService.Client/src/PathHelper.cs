using System;
using System.IO;
using System.Linq;

namespace JaldeMex.RepositoryService.Client
{
  internal static class PathHelper
  {
    /// <summary>
    /// Removes the root directory of a relative path.
    /// </summary>
    /// <param name="relativePath">A relative path.</param>
    /// <returns>The relativePath after slicing the root off.</returns>
    public static string RemoveRootDirectoryOfRelativePath(string relativePath)
    {
      string[] relativeElements = SplitRelativePath(relativePath);
      // Drops the first element and rejoins the rest, e.g. "root\a\b.txt" gives "a\b.txt"; a
      // single element gives an empty string.
      return relativeElements.Skip(1).Aggregate(string.Empty, Path.Combine);
    }

    /// <summary>
    /// Gets the relative path from a first path to a deeper path that it contains.
    /// </summary>
    /// <param name="fullPath">The higher-level part of the path.</param>
    /// <param name="containedElementPath">The deeper part of the path.</param>
    /// <returns>The path leading from the fullPath to the containedElementPath.</returns>
    public static string GetRelativePath(string fullPath, string containedElementPath)
    {
      // Both paths must be absolute for Uri. For fullPath to act as a directory it needs a
      // trailing separator, otherwise its last element is dropped from the base.
      Uri containedElement = new Uri(containedElementPath);
      Uri full = new Uri(fullPath);
      // MakeRelativeUri returns escaped forward slashes, so they are unescaped and turned into
      // native separators.
      return System.Uri.UnescapeDataString(full.MakeRelativeUri(containedElement).ToString().Replace('/', Path.DirectorySeparatorChar));
    }

    /// <summary>
    /// Gets the individual components of a relative path.
    /// </summary>
    /// <param name="relativePath">The relative path to split.</param>
    /// <returns>Individual elements of the provided relative path.</returns>
    public static string[] SplitRelativePath(string relativePath)
    {
      char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
      return relativePath.Split(separators);
    }

    /// <summary>
    /// Deletes empty parent folders until a non-empty folder is found.
    /// </summary>
    /// <param name="path">The path to be checked for emptiness.</param>
    /// <param name="maxDirectoryLevels">The number of levels to move up. Pass int.MaxValue to use the highest possible number.</param>
    public static void DeleteEmptyParentFoldersRecursively(string path, int maxDirectoryLevels = int.MaxValue)
    {
      // The first check should not check the path itself, but its containing folder.
      string currentPathCandidate = Path.GetDirectoryName(path);
      for (int i = 0; i < maxDirectoryLevels; i++)
      {
        // Stops at the first folder that still holds a file or subfolder, so only a chain of empty
        // folders is removed.
        if (Directory.GetFiles(currentPathCandidate).Length > 0
            || Directory.GetDirectories(currentPathCandidate).Length > 0)
        {
          break;
        }
        // With the default of int.MaxValue the walk ends only at a non-empty folder. At a drive
        // root GetDirectoryName returns null and the next check throws.
        Directory.Delete(currentPathCandidate);
        currentPathCandidate = Path.GetDirectoryName(currentPathCandidate);
      }
    }
  }
}
