using _3S.CoDeSys.Core.Components;
using Evberen.Edesign.ModuleRepository.ModuleDescription;
using Evberen.Edesign.RuleInterfaces;

namespace Evberen.Edesign.ModuleRepository 
{
    /// <summary>
    /// Stellt die Interfaces des Moduls ModuleRepository zur Verfügung  
    /// </summary>
    public static class ModuleRepositoryInstances
    {
        /// <summary>
        /// Cached instance, filled lazily on the first read of ModuleRepository and reused for
        /// every later read.
        /// </summary>
        private static IModuleRepository moduleRepository = null;
        
        /// <summary>
        /// Stellt die Schnittstelle zur Verfügung, um auf die entsprechenden Methoden zuzugreifen
        /// </summary>
        public static IModuleRepository ModuleRepository 
        {
            get
            {
                // No lock here, so concurrent first reads may both resolve the system instance;
                // the cast throws if the registered instance lacks IModuleRepository.
                if (moduleRepository == null)
                {
                    moduleRepository = (IModuleRepository)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IModuleRepository).FullName);
                }
                return moduleRepository;
            }
        }

    }
}
