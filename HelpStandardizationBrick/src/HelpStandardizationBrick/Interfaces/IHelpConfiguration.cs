using System;
using System.Net;

namespace HelpStandardizationBrick.Interfaces
{
	public interface IHelpConfiguration
	{
		/// <summary>
		/// Mode and fallback flags chosen between web and local help.
		/// </summary>
		bool OnlineMode { get; set; }
		bool Fallback2Local { get; set; }
		bool Fallback2Online { get; set; }
		string HelpLanguage { get; set; }
		string Product { get; set; }
		string ProductVersion { get; set; }
		/// <summary>
		/// Will always end with a slash! For appending of specific document locations
		/// </summary>
		Uri BaseWebUri { get; set; }
		/// <summary>
		/// Will always end with a slash! For appending of specific document locations
		/// </summary>
		Uri BaseFileUri { get; set; }
		/// <summary>
		/// Credentials that go with the web help location.
		/// </summary>
		NetworkCredential NetworkCredentials { get; set; }

		/// <summary>
		/// Show the configuration dialog for the non-casual help administrator to configure
		/// has been defined, then use this folder for local help. If the folder defined does not equal the offline configured, then ask to download the package or cancel, if downloading a package, reinitialize.
		/// show the Configuration dialog for the end user
		/// </summary>
		void ConfigDialogShow();
	}
}
