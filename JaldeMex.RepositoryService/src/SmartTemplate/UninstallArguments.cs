using System;

namespace JaldeMex.SmartTemplate.Installation
{
	/// <summary>
	/// Names an installed smart template object in a repository.
	/// </summary>
	public sealed class UninstallArguments
	{
		public UninstallArguments(string fileType, string repositoryPath, string vendor, string title, Version version)
		{
			FileType = fileType;
			RepositoryPath = repositoryPath;
			Vendor = vendor;
			Title = title;
			Version = version;
		}

		public string FileType { get; private set; }

		public string RepositoryPath { get; private set; }

		public string Vendor { get; private set; }

		public string Title { get; private set; }

		public Version Version { get; private set; }
	}
}
