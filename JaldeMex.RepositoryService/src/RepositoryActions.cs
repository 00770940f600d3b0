namespace JaldeMex.RepositoryService
{
	/// <summary>
	/// Defines a enum of possible actions which the repository service can handle.
	/// </summary>
	internal enum RepositoryActions
	{
		/// <summary>
		/// Used messages from command line to unzip files to the 3S_LibraryManage folder on the system drive
		/// NodeType=3 NodeName=testfile01 TargetPath="" |  LibType=LMC  |  LibName=LMC61512_Device_Library_201606_v01.zip  |  PublicKey="E3B3C1012472854ACB49FCBF7597A165CF7CCE3E8A3A78F4405B05A986732659501E500D3AE94D1FF5BE767A86751A8671396328C95E2E12C99A4BD6983D397A4AAD8F7D120AC340E62CFAE5ECB7F9541017B4A3FBE273647BDAED055CE6A23D3A8C0ABB136B44E30DB1C45BFBAE11A6CE1CD274CADC7784DDABF0B7402BC023544F80BD6F76044B039DF1FC196B894662EB32C82C75683325DD360042BA64983E0004CF00BB37D7959383B89A674DCE3049A71A4864D94E30F69F712880988902E3AB32F3486C53CB468B35DA92CF4D0C3DCBED57118AE3FD69449B3999749804719E1211C338EBFACF5C657AC36D1AB39E5143503C2F4F551EC8F81CC911"
		/// </summary>
		InstallLibrary,

		/// <summary>
		/// Used messages from command line to unzip files to the 3S_LibraryManage folder on the system drive
		/// NodeType=11 NodeName=testDeviceDescription01 TargetPath="" |  LibType=DEF  |  LibName=LEXIUM32x_DeviceDescription_V06_20_000.zip  |  PublicKey="E3B3C1012472854ACB49FCBF7597A165CF7CCE3E8A3A78F4405B05A986732659501E500D3AE94D1FF5BE767A86751A8671396328C95E2E12C99A4BD6983D397A4AAD8F7D120AC340E62CFAE5ECB7F9541017B4A3FBE273647BDAED055CE6A23D3A8C0ABB136B44E30DB1C45BFBAE11A6CE1CD274CADC7784DDABF0B7402BC023544F80BD6F76044B039DF1FC196B894662EB32C82C75683325DD360042BA64983E0004CF00BB37D7959383B89A674DCE3049A71A4864D94E30F69F712880988902E3AB32F3486C53CB468B35DA92CF4D0C3DCBED57118AE3FD69449B3999749804719E1211C338EBFACF5C657AC36D1AB39E5143503C2F4F551EC8F81CC911"
		/// </summary>
		UnInstallLibrary,

		/// <summary>
		/// Used messages from command line to unzip files to the 3S_LibraryManage folder on the system drive
		/// NodeType=3 NodeName=testfile01 TargetPath="" |  LibType=LMC  |  LibName=LMC61512_Device_Library_201606_v01.zip  |  PublicKey="E3B3C1012472854ACB49FCBF7597A165CF7CCE3E8A3A78F4405B05A986732659501E500D3AE94D1FF5BE767A86751A8671396328C95E2E12C99A4BD6983D397A4AAD8F7D120AC340E62CFAE5ECB7F9541017B4A3FBE273647BDAED055CE6A23D3A8C0ABB136B44E30DB1C45BFBAE11A6CE1CD274CADC7784DDABF0B7402BC023544F80BD6F76044B039DF1FC196B894662EB32C82C75683325DD360042BA64983E0004CF00BB37D7959383B89A674DCE3049A71A4864D94E30F69F712880988902E3AB32F3486C53CB468B35DA92CF4D0C3DCBED57118AE3FD69449B3999749804719E1211C338EBFACF5C657AC36D1AB39E5143503C2F4F551EC8F81CC911"
		/// </summary>
		InstallDeviceDescription,

		/// <summary>
		/// Used messages from command line to unzip files to the 3S_LibraryManage folder on the system drive
		/// NodeType=3 NodeName=testfile01 TargetPath="" |  LibType=LMC  |  LibName=LMC61512_Device_Library_201606_v01.zip  |  PublicKey="E3B3C1012472854ACB49FCBF7597A165CF7CCE3E8A3A78F4405B05A986732659501E500D3AE94D1FF5BE767A86751A8671396328C95E2E12C99A4BD6983D397A4AAD8F7D120AC340E62CFAE5ECB7F9541017B4A3FBE273647BDAED055CE6A23D3A8C0ABB136B44E30DB1C45BFBAE11A6CE1CD274CADC7784DDABF0B7402BC023544F80BD6F76044B039DF1FC196B894662EB32C82C75683325DD360042BA64983E0004CF00BB37D7959383B89A674DCE3049A71A4864D94E30F69F712880988902E3AB32F3486C53CB468B35DA92CF4D0C3DCBED57118AE3FD69449B3999749804719E1211C338EBFACF5C657AC36D1AB39E5143503C2F4F551EC8F81CC911"
		/// </summary>
		UnInstallDeviceDescription,

		/// <summary>
		/// Terminate this service
		/// </summary>
		Terminate,

		/// <summary>
		/// Handshake with deployment tool to determine that it can update itself now
		/// </summary>
		RepositoryActionFinished,

		/// <summary>
		/// Dummy call to determine responsiveness and service running status after a system restart
		/// </summary>
		Pulse,

		/// <summary>
		/// ASSEMBLY::Install(path=&lt;path&gt;)
		/// ASSEMBLY::Install(path=lib::FDCRM::RuleAssembly::ISA88ControlModule::ISA88ControlModule_2.3.0.dll)
		/// </summary>
		InstallEdesignRuleAssembly,

		/// <summary>
		/// ASSEMBLY::Uninstall(name=&lt;name&gt;, version=&lt;version&gt;)
		/// ASSEMBLY::Uninstall(name=ISA88ControlModule, version=2.3.0)
		/// </summary>
		UninstallEdesignRuleAssembly,

		/// <summary>
		/// MODULE::Install(path=&lt;path&gt;)
		/// MODULE::Install(path=lib::FDCRM::RuleAssembly::ISA88ControlModule::ISA88ControlModule_2.3.0.dll)
		/// </summary>
		InstallEdesignModuleDescription,

		/// <summary>
		/// MODULE::Uninstall(name=&lt;name&gt;, version=&lt;version&gt;)
		/// MODULE::Uninstall(name=ISA88ControlModule, version=2.3.0)
		/// </summary>
		UninstallEdesignModuleDescription,

		/// <summary>
		/// PLUGIN::Install(type=&lt;TYPE&gt;, configuration=&lt;CONFIGURATION&gt;, path=&lt;path&gt;)
		/// PLUGIN::Install(type={4C492198-D630-42CE-B08E-DD952E2AC1FF}, configuration=Native, path=lib::FDCRM::PlcDevice::vendorplugins\ASyncMonitor.dll)
		/// </summary>
		InstallPlugIn,

		/// <summary>
		/// PLUGIN::Uninstall(type=&lt;TYPE&gt;, configuration=&lt;CONFIGURATION&gt;, path=&lt;path&gt;)
		/// PLUGIN::Uninstall(type={4C492198-D630-42CE-B08E-DD952E2AC1FF}, configuration=Native, path=lib::FDCRM::PlcDevice::vendorplugins\ASyncMonitor.dll)
		/// </summary>
		UninstallPlugIn,

		/// <summary>
		/// PLUGIN::ResetCache(type=&lt;TYPE&gt;, configuration=&lt;CONFIGURATION&gt;, path=&lt;path&gt;)
		/// PLUGIN::ResetCache(type={4C492198-D630-42CE-B08E-DD952E2AC1FF}, configuration=Native)
		/// Reinstall the name plugin with the corresponding configuration.
		/// Because ResetCache is not available in older versions of IPlugInManager 
		/// we delete all cache files.
		/// </summary>
		ResetPlugInCache,

		InstallSmartTemplatePlugin,
		InstallSmartTemplateCommon,
		InstallSmartTemplateModule,

		UninstallSmartTemplatePlugin,
		UninstallSmartTemplateCommon,
		UninstallSmartTemplateModule,
	}
}
