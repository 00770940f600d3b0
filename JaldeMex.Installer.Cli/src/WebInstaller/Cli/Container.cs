/*
 * Builds the Autofac registrations for the command line tool: the CommandHandler plus the engine
 * services, each shared within a lifetime scope. Every service except CommandHandler is also
 * registered as IBaseService, so a request for all IBaseService implementations returns them
 * together. Program builds the container from this builder and resolves CommandHandler from it,
 * and Autofac supplies that handler's constructor dependencies from these registrations.
 */
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.LocalOfferCode;
using JaldeMex.Installer.Engine.OfflineMedium;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.RequiredComponents;
using Autofac;

namespace JaldeMex.WebInstaller.Cli
{
	static class Container
	{
		public static ContainerBuilder RegisterServices()
		{
			var builder = new ContainerBuilder();
			builder.RegisterType<CommandHandler>().AsSelf().InstancePerLifetimeScope();
			builder.RegisterType<DownloadService>().As<IDownloadService>().As<IBaseService>().InstancePerLifetimeScope();
			// DatabaseService is exposed as the DatabaseBaseService class rather than an
			// interface, so consumers must request that base type.
			builder.RegisterType<DatabaseService>().As<DatabaseBaseService>().As<IBaseService>().InstancePerLifetimeScope();
			builder.RegisterType<ProductHandler>().As<IProductHandler>().As<IBaseService>().InstancePerLifetimeScope();
			builder.RegisterType<ProductService>().As<IProductService>().As<IBaseService>().InstancePerLifetimeScope();
			// AsSelf means this service resolves only by its concrete type, plus the IBaseService
			// collection.
			builder.RegisterType<ComponentService>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();
			builder.RegisterType<LocalOfferCodeService>().As<ILocalOfferCodeService>().As<IBaseService>().InstancePerLifetimeScope();
			builder.RegisterType<RequiredComponentService>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();
			builder.RegisterType<DiskSpaceService>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();
			builder.RegisterType<BasicComponentHandler>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();
			builder.RegisterType<OfflineMediumService>().AsSelf().As<IBaseService>().InstancePerLifetimeScope();

			// The builder is returned unbuilt, so the caller can add registrations before calling
			// Build.
			return builder;
		}
	}
}
