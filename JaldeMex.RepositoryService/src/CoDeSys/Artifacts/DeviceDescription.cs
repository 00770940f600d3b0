using System;
using Valvilia.Common.RemotingTypes;

namespace JaldeMex.RepositoryService.CoDeSys.Artifacts
{
	/// <summary>
	/// A device description in a device repository of CODESYS, identified by its device ID.
	/// </summary>
	public class DeviceDescription
	{
		/// <summary>
		/// The device repository of CODESYS.
		/// </summary>
		private static _3S.CoDeSys.DeviceObject.IDeviceRepository deviceRepository;

		public string FilePath { get; set; }

		public string ID { get; set; }

		public string DisplayName { get; set; }

		public string TargetRepositoryPath { get; set; }

		public bool IsInstalled { get; set; }

		private _3S.CoDeSys.DeviceObject.IDeviceRepository DeviceRepository
		{
			get
			{
				if (deviceRepository == null)
				{
					deviceRepository = _3S.CoDeSys.Core.Components.ComponentManager.Singleton.InstanceFactory.GetSystemInstance<_3S.CoDeSys.DeviceObject.IDeviceRepository>();
				}

				return deviceRepository;
			}
		}

		/// <summary>
		/// Installs the description from FilePath and sets ID and DisplayName from it.
		/// </summary>
		public void Install()
		{
			var device = this.DeviceRepository.ImportDevice(this.TargetRepositoryPath, this.FilePath);
			this.ID = device.DeviceId;
			this.DisplayName = device.DisplayName;
		}

		/// <summary>
		/// Removes the description with ID; throws ItemNotFoundException when it is not installed.
		/// </summary>
		public void Uninstall()
		{
			var device = this.DeviceRepository.GetDevice(this.TargetRepositoryPath, this.ID);
			if (device == null)
			{
				throw new ItemNotFoundException();
			}

			this.DeviceRepository.RemoveDevice(this.TargetRepositoryPath, device);
		}

		public void DetermineIsInstalled()
		{
			this.IsInstalled = this.DeviceRepository.GetDevice(this.TargetRepositoryPath, this.ID) != null;
		}
	}
}
