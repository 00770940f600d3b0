// Stand-in for the automation platform's component manager (_3S.CoDeSys.Core.Components): plug-in cache,
// profiles, the engine start and the factory of plug-in types and system instances.
// A plug-in is an assembly with a Guid attribute in the platform's folder (the host's application folder)
// or in "PlugIns" beside it; its types carry TypeGuid. The plug-in cache is kept in PlugInCache.xml in the
// platform's folder and built again when that file is missing. Only plug-ins that the active profile
// constrains are loaded; of each, the newest version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace _3S.CoDeSys.Core.Components
{
	public delegate void InitializePlugInCacheCallback(string plugInDll, int currentPlugIn, int totalPlugIns);

	public delegate void CreateSystemInstancesCallback(PlugInName pluginName, Guid typeGuid, int currentType, int totalTypes);

	/// <summary>
	/// Marks a plug-in type. A system instance is created once when the engine starts.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class TypeGuidAttribute : Attribute
	{
		public TypeGuidAttribute(string guid)
		{
			Guid = new Guid(guid);
		}

		public Guid Guid { get; private set; }

		public bool SystemInstance { get; set; }
	}

	public sealed class PlugInName
	{
		public PlugInName(Guid guid, Version version, string filePath)
		{
			Guid = guid;
			Version = version;
			FilePath = filePath;
		}

		public Guid Guid { get; private set; }

		public Version Version { get; private set; }

		public string FilePath { get; private set; }

		public override string ToString()
		{
			return string.Format("{0} {1}", Guid.ToString("B"), Version);
		}
	}

	public abstract class VersionConstraint
	{
		public abstract PlugInName Select(IEnumerable<PlugInName> versions);
	}

	public sealed class NewestVersionConstraint : VersionConstraint
	{
		public override PlugInName Select(IEnumerable<PlugInName> versions)
		{
			return versions.OrderByDescending(plugIn => plugIn.Version).FirstOrDefault();
		}
	}

	public sealed class Profile
	{
		private readonly Dictionary<Guid, VersionConstraint> versionConstraints = new Dictionary<Guid, VersionConstraint>();

		public IDictionary<Guid, VersionConstraint> VersionConstraints
		{
			get { return versionConstraints; }
		}

		public void SetVersionConstraint(Guid plugInGuid, VersionConstraint constraint)
		{
			versionConstraints[plugInGuid] = constraint;
		}
	}

	/// <summary>
	/// Profiles are files "name.profile" in the profile folder.
	/// </summary>
	public sealed class ProfileList
	{
		private readonly string folder;

		internal ProfileList(string folder)
		{
			this.folder = folder;
		}

		public void SaveProfile(string profileName, Profile profile)
		{
			Directory.CreateDirectory(folder);
			new XElement("Profile", new XAttribute("Name", profileName),
				profile.VersionConstraints.Select(c => new XElement("VersionConstraint", new XAttribute("PlugIn", c.Key.ToString("B")), c.Value.GetType().Name)))
				.Save(Path.Combine(folder, profileName + ".profile"));
		}
	}

	public sealed class PlugInCache
	{
		internal const string FileName = "PlugInCache.xml";

		private readonly List<PlugInName> plugIns;

		internal PlugInCache(string platformFolder, InitializePlugInCacheCallback callback)
		{
			string cacheFilePath = Path.Combine(platformFolder, FileName);
			if (File.Exists(cacheFilePath))
			{
				plugIns = XElement.Load(cacheFilePath).Elements("PlugIn")
					.Select(e => new PlugInName(new Guid((string)e.Attribute("Guid")), new Version((string)e.Attribute("Version")), (string)e.Attribute("Path")))
					.ToList();
				return;
			}

			plugIns = new List<PlugInName>();
			string[] candidates = new[] { platformFolder, Path.Combine(Path.GetDirectoryName(platformFolder.TrimEnd(Path.DirectorySeparatorChar)), "PlugIns") }
				.Where(Directory.Exists)
				.SelectMany(folder => Directory.GetFiles(folder, "*.dll", SearchOption.AllDirectories))
				.ToArray();
			for (int i = 0; i < candidates.Length; i++)
			{
				callback?.Invoke(candidates[i], i + 1, candidates.Length);
				Assembly assembly;
				try
				{
					assembly = Assembly.LoadFrom(candidates[i]);
				}
				catch (BadImageFormatException)
				{
					continue;
				}
				GuidAttribute guid = assembly.GetCustomAttribute<GuidAttribute>();
				if (guid != null)
				{
					plugIns.Add(new PlugInName(new Guid(guid.Value), assembly.GetName().Version, candidates[i]));
				}
			}
			new XElement("PlugInCache", plugIns.Select(p => new XElement("PlugIn",
				new XAttribute("Guid", p.Guid.ToString("B")), new XAttribute("Version", p.Version), new XAttribute("Path", p.FilePath))))
				.Save(cacheFilePath);
		}

		public Guid[] GetPlugIns()
		{
			return plugIns.Select(p => p.Guid).Distinct().ToArray();
		}

		internal IEnumerable<PlugInName> GetVersions(Guid plugInGuid)
		{
			return plugIns.Where(p => p.Guid == plugInGuid);
		}
	}

	public sealed class InstanceFactory
	{
		private readonly List<object> systemInstances = new List<object>();

		internal List<object> SystemInstances
		{
			get { return systemInstances; }
		}

		public T GetSystemInstance<T>()
		{
			return (T)systemInstances.FirstOrDefault(instance => instance is T);
		}

		public object GetSystemInstance(string interfaceFullName)
		{
			return systemInstances.FirstOrDefault(instance => instance.GetType().GetInterfaces().Any(i => i.FullName == interfaceFullName));
		}
	}

	public abstract class ComponentManager5
	{
		public abstract T CreateInstance<T>(Guid typeGuid);
	}

	public sealed class ComponentManager : ComponentManager5
	{
		private static readonly ComponentManager singleton = new ComponentManager();

		private readonly List<Type> loadedTypes = new List<Type>();

		private ComponentManager()
		{
			InstanceFactory = new InstanceFactory();
		}

		public static ComponentManager Singleton
		{
			get { return singleton; }
		}

		public PlugInCache PlugInCache { get; private set; }

		public ProfileList ProfileList { get; private set; }

		public InstanceFactory InstanceFactory { get; private set; }

		public string ActiveProfileName { get; set; }

		public Profile ActiveProfile { get; private set; }

		/// <summary>
		/// Reads (or builds) the plug-in cache of the platform in the host's folder; profiles are
		/// kept in the given folder.
		/// </summary>
		public void Initialize(string profileFolder, InitializePlugInCacheCallback callback)
		{
			PlugInCache = new PlugInCache(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar), callback);
			ProfileList = new ProfileList(profileFolder);
		}

		public void SetActiveProfile(string profileName, Profile profile)
		{
			ActiveProfileName = profileName;
			ActiveProfile = profile;
		}

		/// <summary>
		/// Loads the plug-ins that the active profile constrains and creates the system instances.
		/// </summary>
		public IEngine StartEngine(IMessageService messageService, CreateSystemInstancesCallback callback)
		{
			loadedTypes.Clear();
			InstanceFactory.SystemInstances.Clear();
			var systemTypes = new List<Tuple<PlugInName, Type>>();
			foreach (KeyValuePair<Guid, VersionConstraint> constraint in ActiveProfile.VersionConstraints)
			{
				PlugInName plugIn = constraint.Value.Select(PlugInCache.GetVersions(constraint.Key));
				if (plugIn == null)
				{
					continue;
				}
				foreach (Type type in Assembly.LoadFrom(plugIn.FilePath).GetTypes().Where(t => t.GetCustomAttribute<TypeGuidAttribute>() != null))
				{
					loadedTypes.Add(type);
					if (type.GetCustomAttribute<TypeGuidAttribute>().SystemInstance)
					{
						systemTypes.Add(Tuple.Create(plugIn, type));
					}
				}
			}
			for (int i = 0; i < systemTypes.Count; i++)
			{
				callback?.Invoke(systemTypes[i].Item1, systemTypes[i].Item2.GetCustomAttribute<TypeGuidAttribute>().Guid, i + 1, systemTypes.Count);
				InstanceFactory.SystemInstances.Add(Activator.CreateInstance(systemTypes[i].Item2));
			}
			return new Engine(messageService, InstanceFactory);
		}

		public override T CreateInstance<T>(Guid typeGuid)
		{
			Type type = loadedTypes.FirstOrDefault(t => t.GetCustomAttribute<TypeGuidAttribute>().Guid == typeGuid);
			if (type == null)
			{
				throw new ArgumentException("No loaded plug-in has the type " + typeGuid.ToString("B"), "typeGuid");
			}
			return (T)Activator.CreateInstance(type);
		}

		private sealed class Engine : IEngine
		{
			private readonly InstanceFactory instanceFactory;

			public Engine(IMessageService messageService, InstanceFactory instanceFactory)
			{
				MessageService = messageService;
				this.instanceFactory = instanceFactory;
			}

			public IMessageService MessageService { get; private set; }

			public void Shutdown()
			{
				foreach (IDisposable instance in instanceFactory.SystemInstances.OfType<IDisposable>())
				{
					instance.Dispose();
				}
				instanceFactory.SystemInstances.Clear();
			}
		}
	}
}
