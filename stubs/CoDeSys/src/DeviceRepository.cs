// Stand-in for the automation platform's device repository (_3S.CoDeSys.DeviceObject): a repository folder
// holds installed device descriptions as <root>/<Type>/<Id>/<Version>/<file>, with an index file
// "devicecache.xml" in the root that is built again when missing. A device is identified by
// "Type/Id/Version" from the description's DeviceIdentification; its display name is
// "Name, Version (Vendor)" from DeviceInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.DeviceObject
{
	public interface IDeviceDescription
	{
		string DeviceId { get; }

		string DisplayName { get; }
	}

	public interface IDeviceRepository
	{
		IDeviceDescription ImportDevice(string repositoryFolder, string filePath);

		/// <summary>
		/// Null when the repository holds no device of that id.
		/// </summary>
		IDeviceDescription GetDevice(string repositoryFolder, string deviceId);

		void RemoveDevice(string repositoryFolder, IDeviceDescription device);
	}

	[TypeGuid("{8DA0A5A6-43E9-4E54-9C3D-5F0E1B0B7D21}", SystemInstance = true)]
	public sealed class DeviceRepository : IDeviceRepository
	{
		private const string CacheFileName = "devicecache.xml";

		public IDeviceDescription ImportDevice(string repositoryFolder, string filePath)
		{
			Device device = Device.Read(filePath);
			string folder = Path.Combine(repositoryFolder, device.Type, device.Id, device.Version);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
			Directory.CreateDirectory(folder);
			File.Copy(filePath, Path.Combine(folder, Path.GetFileName(filePath)));
			WriteCache(repositoryFolder);
			return device;
		}

		public IDeviceDescription GetDevice(string repositoryFolder, string deviceId)
		{
			return ReadCache(repositoryFolder).FirstOrDefault(device => string.Equals(device.DeviceId, deviceId, StringComparison.OrdinalIgnoreCase));
		}

		public void RemoveDevice(string repositoryFolder, IDeviceDescription device)
		{
			var installed = (Device)GetDevice(repositoryFolder, device.DeviceId);
			if (installed == null)
			{
				return;
			}
			Directory.Delete(Path.Combine(repositoryFolder, installed.Type, installed.Id, installed.Version), true);
			foreach (string folder in new[] { Path.Combine(repositoryFolder, installed.Type, installed.Id), Path.Combine(repositoryFolder, installed.Type) })
			{
				if (Directory.GetFileSystemEntries(folder).Length == 0)
				{
					Directory.Delete(folder);
				}
			}
			WriteCache(repositoryFolder);
		}

		private static List<Device> ReadCache(string repositoryFolder)
		{
			string cacheFilePath = Path.Combine(repositoryFolder, CacheFileName);
			if (!File.Exists(cacheFilePath))
			{
				return WriteCache(repositoryFolder);
			}
			return XElement.Load(cacheFilePath).Elements("Device").Select(e => new Device(
				(string)e.Attribute("Type"), (string)e.Attribute("Id"), (string)e.Attribute("Version"), (string)e.Attribute("Name"), (string)e.Attribute("Vendor"))).ToList();
		}

		private static List<Device> WriteCache(string repositoryFolder)
		{
			if (!Directory.Exists(repositoryFolder))
			{
				return new List<Device>();
			}
			List<Device> devices = Directory.GetFiles(repositoryFolder, "*.xml", SearchOption.AllDirectories)
				.Where(file => !string.Equals(Path.GetFileName(file), CacheFileName, StringComparison.OrdinalIgnoreCase))
				.Select(Device.Read)
				.ToList();
			new XElement("DeviceCache", devices.Select(d => new XElement("Device",
				new XAttribute("Type", d.Type), new XAttribute("Id", d.Id), new XAttribute("Version", d.Version), new XAttribute("Name", d.Name), new XAttribute("Vendor", d.Vendor))))
				.Save(Path.Combine(repositoryFolder, CacheFileName));
			return devices;
		}

		private sealed class Device : IDeviceDescription
		{
			public Device(string type, string id, string version, string name, string vendor)
			{
				Type = type;
				Id = id;
				Version = version;
				Name = name;
				Vendor = vendor;
			}

			public string Type { get; private set; }

			public string Id { get; private set; }

			public string Version { get; private set; }

			public string Name { get; private set; }

			public string Vendor { get; private set; }

			public string DeviceId
			{
				get { return Type + "/" + Id + "/" + Version; }
			}

			public string DisplayName
			{
				get { return string.Format("{0}, {1} ({2})", Name, Version, Vendor); }
			}

			public static Device Read(string filePath)
			{
				XElement root = XElement.Load(filePath);
				if (root.Name.LocalName != "DeviceDescription")
				{
					throw new InvalidDataException(filePath + " is not a device description.");
				}
				Func<string, string, string> value = (parent, child) =>
				{
					XElement element = root.Descendants().Where(e => e.Name.LocalName == parent).Elements().FirstOrDefault(e => e.Name.LocalName == child);
					if (element == null)
					{
						throw new InvalidDataException(filePath + " has no " + parent + "/" + child + ".");
					}
					return element.Value.Trim();
				};
				return new Device(value("DeviceIdentification", "Type"), value("DeviceIdentification", "Id"), value("DeviceIdentification", "Version"),
					value("DeviceInfo", "Name"), value("DeviceInfo", "Vendor"));
			}
		}
	}
}
