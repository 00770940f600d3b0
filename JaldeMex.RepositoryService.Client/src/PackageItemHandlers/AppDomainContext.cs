namespace JaldeMex.RepositoryService.Client.PackageItemHandlers
{
    using System;
    using System.Reflection;

    /// <summary>
    /// A temporary AppDomain rooted at a base path. Objects created in it are used through
    /// proxies; disposing unloads the domain together with every assembly loaded into it.
    /// </summary>
    internal sealed class AppDomainContext : IDisposable
    {
        private AppDomain domain;

        public AppDomainContext(string basePath)
        {
            this.BasePath = basePath;
            var setup = new AppDomainSetup { ApplicationBase = basePath };
            this.domain = AppDomain.CreateDomain("AppDomainContext " + basePath, null, setup);
        }

        public string BasePath { get; private set; }

        /// <summary>
        /// Creates an instance of T in the domain with the given constructor arguments. T must
        /// derive from MarshalByRefObject, so that only a proxy comes back.
        /// </summary>
        public T CreateInstanceProxy<T>(params object[] args) where T : MarshalByRefObject
        {
            return (T)this.domain.CreateInstanceFromAndUnwrap(typeof(T).Assembly.Location, typeof(T).FullName, false, BindingFlags.Public | BindingFlags.Instance, null, args, null, null);
        }

        public void Dispose()
        {
            if (this.domain != null)
            {
                AppDomain.Unload(this.domain);
                this.domain = null;
            }
        }
    }
}
