/*
 * Installs and uninstalls package components. Device descriptions and libraries become
 * InstallationItem objects and go to BaseValviliaHandler, while every other component goes to a
 * handler from ItemHandlerFactory. When that handler is a PlugInItemHandler, the target's common
 * path is remembered. Dispose first lets BaseValviliaHandler delete its queued cache files, then
 * resets the plug-in cache once per remembered path, so callers should dispose only after all
 * components are processed.
 */
using JaldeMex.Installer.Manifest.CDSPackage;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.RepositoryService.Client.InstallationItemHandlers;
using JaldeMex.RepositoryService.Client.PackageItemHandlers;
using Valvilia.Common.RemotingTypes;
using System.Collections.Generic;

namespace JaldeMex.RepositoryService.Client
{
  /// <summary>
  /// This class is should be used within LB Update. It installs/uninstalls the CDS-Package components.
  /// Do not directly use outside the FrameworkPackage.
  /// </summary>
  public class CDSPackageHandler : System.IDisposable
  {
    private readonly BaseValviliaHandler m_baseValviliaHandler;
    private readonly ItemHandlerFactory m_itemHandlerFactory;
    /// <summary>
    /// Distinct common paths whose plug-in cache must be reset at Dispose; the Contains checks keep
    /// duplicates out.
    /// </summary>
    private readonly List<string> m_resetPlugInCacheList = new List<string>();

    public CDSPackageHandler()
    {
      m_baseValviliaHandler = new BaseValviliaHandler();
      m_itemHandlerFactory = new ItemHandlerFactory();
    }

    /// <summary>
    /// Returns null for any component that is neither a device description nor a library, and that
    /// null sends InstallItem and UninstallItem to the package item handlers.
    /// </summary>
    private InstallationItem mapPackageComponentToInstallationItem(PackageComponentItem component)
    {
      InstallationItem valviliaItem = null;
      if (component is PackageComponentItemsDeviceDescription)
      {
        PackageComponentItemsDeviceDescription packageItem = (PackageComponentItemsDeviceDescription)component;
        valviliaItem = new InstallationItem
        {
          ArtifactType = ArtifactType.DeviceDescription,
          DisplayName = packageItem.TypeName,
          UniqueId = packageItem.UniqueId,
          LocalPath = packageItem.Path
        };
      }
      else if (component is PackageComponentItemsLibrary)
      {
        PackageComponentItemsLibrary packageItem = (PackageComponentItemsLibrary)component;
        valviliaItem = new InstallationItem
        {
          ArtifactType = ArtifactType.Library,
          DisplayName = packageItem.TypeName,
          UniqueId = packageItem.UniqueId,
          LocalPath = packageItem.Path
        };
      }
      return valviliaItem;
    }

    public RemotingResult InstallItem(string unpackedPackageDirectoryPath, TargetConfiguration targetConfiguration,
      PackageComponentItem itemToInstall, Package package)
    {
      RemotingResult ret = new RemotingResult(RepositoryActionResult.Success, string.Empty, string.Empty);
      InstallationItem valviliaItem = mapPackageComponentToInstallationItem(itemToInstall);
      if (valviliaItem != null)
      {
        // A null manifest is passed because package components carry no Valvilia manifest.
        ret = m_baseValviliaHandler.InstallItem(unpackedPackageDirectoryPath, targetConfiguration, valviliaItem, null);
        // Writes the mapped item's UniqueId back onto the component once the install has run;
        // UninstallItem does not do this.
        itemToInstall.UniqueId = valviliaItem.UniqueId;
      }
      else
      {
        IPackageItemHandler packageHandler = m_itemHandlerFactory.CreateHandler(itemToInstall, targetConfiguration);
        if (packageHandler is PlugInItemHandler)
        {
          // Two components for the same target add the path only once, so its cache is reset once
          // in Dispose.
          if (!m_resetPlugInCacheList.Contains(targetConfiguration.GetLogicBuilderCommonPath()))
            m_resetPlugInCacheList.Add(targetConfiguration.GetLogicBuilderCommonPath());
        }
        ret = packageHandler.Install(unpackedPackageDirectoryPath, package);
      }

      return ret;
    }

    public RemotingResult UninstallItem(TargetConfiguration targetConfiguration,
        PackageComponentItem itemToUninstall, Package package)
    {
      RemotingResult ret = null;
      InstallationItem valviliaItem = mapPackageComponentToInstallationItem(itemToUninstall);
      if (valviliaItem != null)
      {
        // This route also queues the item's cache files for deletion when BaseValviliaHandler is
        // disposed.
        ret = m_baseValviliaHandler.UninstallItem(targetConfiguration, valviliaItem);
      }
      else
      {

        IPackageItemHandler packageHandler = m_itemHandlerFactory.CreateHandler(itemToUninstall, targetConfiguration);
        if (packageHandler is PlugInItemHandler)
        {
          if (!m_resetPlugInCacheList.Contains(targetConfiguration.GetLogicBuilderCommonPath()))
            m_resetPlugInCacheList.Add(targetConfiguration.GetLogicBuilderCommonPath());
        }
        ret = packageHandler.Uninstall(package);
      }

      return ret;
    }

    public void Dispose()
    {
      if (m_baseValviliaHandler != null)
        m_baseValviliaHandler.Dispose();

      foreach (string logicBuilderCommonPath in m_resetPlugInCacheList)
      {
        // Each reset goes through the shared PlugInHandler for that path, which locks on itself
        // while creating a PlugIn proxy through AppDomainContext.
        PlugInHandler.GetPlugInHandler(logicBuilderCommonPath).ResetPlugInCache();
      }
    }
  }
}
