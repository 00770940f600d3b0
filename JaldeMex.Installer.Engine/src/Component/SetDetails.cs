/*
 * Plain settable record of a named item's install, uninstall, installed and license flags, with no
 * logic.
 */
namespace JaldeMex.Installer.Engine.Component
{
	public class SetDetails
	{
		public string Name
		{
			get;
			set;
		}

		public bool IsUninstall
		{
			get;
			set;
		}

		public bool IsInstall
		{
			get;
			set;
		}

		public bool IsInstalled
		{
			get;
			set;
		}

		public bool IsLicenseSet
		{
			get;
			set;
		}
	}
}
