using System;
using System.IO;

namespace JaldeMex.SmartTemplate.Installation
{
	/// <summary>
	/// Identifies a smart template file by its name "Vendor_Title_Version.FileType", e.g.
	/// "Sample Vendor_Conveyor_1.0.0.0.stmodule"; a path is read by its file name. ToString gives
	/// the file name back, so a display name made from it identifies the same object.
	/// </summary>
	public sealed class FileObjectIdentification
	{
		public FileObjectIdentification(string filePathOrName)
		{
			string fileName = Path.GetFileName(filePathOrName ?? string.Empty);
			string[] parts = Path.GetFileNameWithoutExtension(fileName).Split('_');
			FileType = Path.GetExtension(fileName).TrimStart('.');
			if (parts.Length < 3 || FileType.Length == 0)
			{
				throw new FormatException("\"" + fileName + "\" is not a smart template file name of the form Vendor_Title_Version.FileType.");
			}
			Vendor = parts[0];
			Title = string.Join("_", parts, 1, parts.Length - 2);
			Version = new Version(parts[parts.Length - 1]);
		}

		public string FileType { get; private set; }

		public string Vendor { get; private set; }

		public string Title { get; private set; }

		public Version Version { get; private set; }

		public override string ToString()
		{
			return string.Format("{0}_{1}_{2}.{3}", Vendor, Title, Version, FileType);
		}
	}
}
