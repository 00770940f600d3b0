namespace JaldeMex.RepositoryService.Client.PackageItemHandlers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Works on the plug-ins of one Logic Builder installation, given by its "Common" folder; it
    /// runs inside an <see cref="AppDomainContext"/>, so the plug-in assemblies it inspects are
    /// unloaded with that domain. Plug-ins are the assemblies in the "PlugIns" folder beside
    /// "Common", identified by their Guid attribute and assembly version.
    /// </summary>
    internal sealed class PlugIn : MarshalByRefObject
    {
        /// <summary>
        /// The platform's plug-in cache in the "Common" folder; it is built again from the
        /// "PlugIns" folder when it is missing.
        /// </summary>
        private const string PlugInCacheFileName = "PlugInCache.xml";

        private readonly string commonPath;

        public PlugIn(string commonPath)
        {
            this.commonPath = commonPath;
        }

        /// <summary>
        /// Deletes the platform's plug-in cache, so that the platform finds installed and removed
        /// plug-ins at its next start.
        /// </summary>
        public void ResetPlugInCache()
        {
            string cacheFilePath = Path.Combine(this.commonPath, PlugInCacheFileName);
            if (File.Exists(cacheFilePath))
            {
                File.Delete(cacheFilePath);
            }
        }

        /// <summary>
        /// Every installed version of every plug-in; assemblies without a Guid attribute are no
        /// plug-ins and are left out.
        /// </summary>
        public Dictionary<Guid, Version[]> GetAllPlugInVersions()
        {
            var versions = new Dictionary<Guid, List<Version>>();
            string plugInsPath = Path.Combine(Path.GetDirectoryName(this.commonPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)), "PlugIns");
            if (Directory.Exists(plugInsPath))
            {
                foreach (string assemblyPath in Directory.EnumerateFiles(plugInsPath, "*.dll", SearchOption.AllDirectories))
                {
                    Assembly assembly = Assembly.ReflectionOnlyLoadFrom(assemblyPath);
                    CustomAttributeData guidAttribute = assembly.GetCustomAttributesData().FirstOrDefault(a => a.AttributeType.FullName == typeof(GuidAttribute).FullName);
                    if (guidAttribute == null)
                    {
                        continue;
                    }

                    var guid = new Guid((string)guidAttribute.ConstructorArguments[0].Value);
                    if (!versions.ContainsKey(guid))
                    {
                        versions.Add(guid, new List<Version>());
                    }

                    versions[guid].Add(assembly.GetName().Version);
                }
            }

            return versions.ToDictionary(entry => entry.Key, entry => entry.Value.ToArray());
        }
    }
}
