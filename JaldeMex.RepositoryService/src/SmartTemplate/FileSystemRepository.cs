using System.IO;

namespace JaldeMex.SmartTemplate.Installation.FileRepository
{
	/// <summary>
	/// A smart template repository is a folder that holds each object as
	/// &lt;repository&gt;/&lt;FileType&gt;/&lt;Vendor&gt;/&lt;Title&gt;/&lt;Version&gt;/&lt;file&gt;.
	/// </summary>
	public static class FileSystemRepository
	{
		public static string GetInstallationDirectory(UninstallArguments arguments)
		{
			return Path.Combine(arguments.RepositoryPath, arguments.FileType, arguments.Vendor, arguments.Title, arguments.Version.ToString());
		}
	}
}
