using System;
using System.Collections.Generic;
using JaldeMex.RepositoryService.Client.PackageItemHandlers;

namespace JaldeMex.RepositoryService.Client
{
  public class PlugInHandler
  {
    private string logicBuilderCommonPath;

    /// <summary>
    /// Static registry holding one handler per common path, so locks and version caches are shared
    /// by all callers for the same path. Access to the Dictionary is synchronised by locking on it.
    /// </summary>
    private static Dictionary<string, PlugInHandler> plugInHandlers = new Dictionary<string, PlugInHandler>();

    public static PlugInHandler GetPlugInHandler(string logicBuilderCommonPath)
    {
      PlugInHandler plugInHandler;
      lock (plugInHandlers)
      {
        if (!plugInHandlers.TryGetValue(logicBuilderCommonPath, out plugInHandler))
        {
          plugInHandler = new PlugInHandler(logicBuilderCommonPath);
          plugInHandlers.Add(logicBuilderCommonPath, plugInHandler);
        }
      }
      return plugInHandler;
    }

    public static void ClearPlugInVersionCaches()
    {
      lock (plugInHandlers)
      {
        foreach (var item in plugInHandlers)
        {
          item.Value.ClearPlugInVersionCache();
        }
      }
    }

    private PlugInHandler(string logicBuilderCommonPath)
    {
      this.logicBuilderCommonPath = logicBuilderCommonPath;
    }

    /// <summary>
    /// Loads the PlugIn type in a temporary AppDomain rooted at the common path and unloads it on
    /// dispose, so its assemblies do not stay loaded in this domain.
    /// </summary>
    public void ResetPlugInCache()
    {
      lock (this)
      {

        using (AppDomainContext domainContext = new AppDomainContext(logicBuilderCommonPath))
        {
          PlugIn plugIn = domainContext.CreateInstanceProxy<PlugIn>(domainContext.BasePath);
          plugIn.ResetPlugInCache();
        }
      }
    }

    /// <summary>
    /// Stays null until first requested; ClearPlugInVersionCache sets it back to null so that the
    /// next call reloads it.
    /// </summary>
    private Dictionary<Guid, Version[]> plugInVersionCache;

    public Dictionary<Guid, Version[]> GetAllPlugInVersions()
    {
      lock (this)
      {  // bad idea to lock a full method, in case several calls are made in order to retrieve all plugin versions!!!
        if (plugInVersionCache == null)
        {

          using (AppDomainContext domainContext = new AppDomainContext(logicBuilderCommonPath))
          {
            PlugIn plugIn = domainContext.CreateInstanceProxy<PlugIn>(domainContext.BasePath);
            plugInVersionCache = plugIn.GetAllPlugInVersions();
          }

        }
        return plugInVersionCache;

      }
    }

    public Version[] GetPlugInVersions(Guid plugInGuid)
    {
      lock (this)
      {
        // Makes sure the cache is filled. The lock can be re-entered on the same thread, so
        // calling the locked method here does not deadlock.
        GetAllPlugInVersions();
        Version[] ret = null;
        // Returns null when the GUID is unknown.
        plugInVersionCache.TryGetValue(plugInGuid, out ret);
        return ret;
      }
    }

    public void ClearPlugInVersionCache()
    {
      lock (this)
      {
        plugInVersionCache = null;
      }
    }

  }
}
