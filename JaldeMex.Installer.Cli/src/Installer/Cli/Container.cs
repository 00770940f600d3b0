/*
 * Builds the Autofac registrations for the command line installer: the facade, the command handler
 * and the engine services, each shared once per lifetime scope. Every engine service is also
 * exposed as IBaseService, so resolving a collection of IBaseService yields all eleven. The
 * builder is returned unbuilt, so the caller must call Build before resolving anything.
 */
using Autofac;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.DiskSpace;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.LocalOfferCode;
using JaldeMex.Installer.Engine.OfflineMedium;
using JaldeMex.Installer.Engine.OnlineHelp;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.RequiredComponents;

namespace JaldeMex.Installer.Cli
{
  /// <summary>
  /// Container to register all the services.
  /// </summary>
  internal static class Container
  {
    /// <summary>
    /// Registers the services.
    /// </summary>
    /// <returns>
    /// Registered services.
    /// </returns>
    public static ContainerBuilder RegisterServices()
    {
      ContainerBuilder containerBuilder = new ContainerBuilder();

      // Both are registered as their own type only, so they are resolved by concrete class.
      containerBuilder.RegisterType<Facade>().AsSelf().InstancePerLifetimeScope();
      containerBuilder.RegisterType<CommandHandler>().AsSelf().InstancePerLifetimeScope();

      // Services added with As and no AsSelf resolve only through the listed interfaces; asking
      // for the concrete class, such as DownloadService, fails.
      containerBuilder.RegisterType<DownloadService>().As<IDownloadService>().As<IBaseService>().InstancePerLifetimeScope();
      // As<DatabaseService>() registers the concrete type, the same effect AsSelf gives.
      containerBuilder.RegisterType<DatabaseService>().As<DatabaseService>().As<IBaseService>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<ProductHandler>().As<IProductHandler>().As<IBaseService>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<ProductService>().As<IProductService>().As<IBaseService>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<ComponentService>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<LocalOfferCodeService>().As<ILocalOfferCodeService>().As<IBaseService>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<RequiredComponentService>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<DiskSpaceService>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<BasicComponentHandler>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();
      containerBuilder.RegisterType<OfflineMediumService>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();
      // Because Autofac's last registration wins, resolving a single IBaseService returns this
      // OnlineHelpService.
      containerBuilder.RegisterType<OnlineHelpService>().As<IOnlineHelpService>().As<IBaseService>().InstancePerLifetimeScope();

      return containerBuilder;
    }
  }
}
