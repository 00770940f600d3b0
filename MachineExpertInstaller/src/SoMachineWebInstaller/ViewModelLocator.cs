/*
 * Wires the installer's engine services and view models into the MVVM Light SimpleIoc default
 * container, and exposes each view model through a static property that resolves it via
 * CommonServiceLocator. The constructor must run first, because it points ServiceLocator at
 * SimpleIoc.Default and registers the types. Those types are then built lazily on first property
 * access and reused afterwards. Teardown is split in two: CleanUpViewModels handles the page view
 * models, and CleanUpServices handles the popup view models and then the engine services. Every
 * teardown step first checks that its type is registered and already has a created instance, so
 * cleanup never builds an object only to discard it.
 */
using System.Linq;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.LocalOfferCode;
using JaldeMex.Installer.Engine.OfflineMedium;
using JaldeMex.Installer.Engine.OnlineHelp;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.RequiredComponents;
using SoMachineWebInstaller.ViewModels;

namespace SoMachineWebInstaller
{
    /// <summary>
    /// ViewModel Locator for using View Model first
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Registers everything the static properties below depend on, so it has to run before any
        /// of them is read.
        /// </summary>
        public ViewModelLocator()
        {
            // Until this call ServiceLocator.Current has no provider, and every getter in this
            // class resolves through it.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // In the designer only the page view models are registered. The engine services and
            // popup view models are skipped, so resolving one of those types in design mode finds
            // no registration.
            if (!ViewModelBase.IsInDesignModeStatic)
            {
                // Interface-to-class mappings let consumers ask for the abstraction. SimpleIoc
                // builds ProductHandler on the first request and hands back that same instance
                // afterwards.
                SimpleIoc.Default.Register<IProductHandler, ProductHandler>();
                SimpleIoc.Default.Register<IProductService, ProductService>();
                // The abstract base type is the registration key, so lookups and the teardown in
                // DisposeServices must use DatabaseBaseService rather than DatabaseService.
                SimpleIoc.Default.Register<DatabaseBaseService, DatabaseService>();
                SimpleIoc.Default.Register<ComponentService>();
                SimpleIoc.Default.Register<IDownloadService, DownloadService>();
                SimpleIoc.Default.Register<ILocalOfferCodeService, LocalOfferCodeService>();
                SimpleIoc.Default.Register<RequiredComponentService>();
                SimpleIoc.Default.Register<DiskSpaceService>();
                SimpleIoc.Default.Register<BasicComponentHandler>();
                SimpleIoc.Default.Register<OfflineMediumService>();
                // Passing true makes SimpleIoc construct OnlineHelpService during registration
                // instead of on first request, so its constructor runs here, before any view model
                // is registered.
                SimpleIoc.Default.Register<OnlineHelpService>(true);
                // Popup view models are registered only outside design mode, together with the
                // services they are built from.
                RegisterPopUpViewModels();
            }
            // Page view models are registered in both modes, which lets the designer resolve them.
            RegisterViewModels();
        }

        /// <summary>
        /// MainViewModel is registered in this group, so it is torn down with the popups in
        /// CleanUpPopUpViewModels rather than in CleanUpViewModels.
        /// </summary>
        private static void RegisterPopUpViewModels()
        {
            SimpleIoc.Default.Register<MessageViewModel>();
            SimpleIoc.Default.Register<PopupWindowViewModel>();
            SimpleIoc.Default.Register<RequiredComponentViewModel>();
            SimpleIoc.Default.Register<HelpMenuViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// Registration only records how to build each type; no instance exists until a property
        /// below or another consumer requests it.
        /// </summary>
        public static void RegisterViewModels()
        {
            SimpleIoc.Default.Register<LandingViewModel>();
            SimpleIoc.Default.Register<InstallProductsViewModel>();
            SimpleIoc.Default.Register<SelectLanguageViewModel>();
            SimpleIoc.Default.Register<FeatureSelectionViewModel>();
            SimpleIoc.Default.Register<CreateOfflineMediumViewModel>();
            SimpleIoc.Default.Register<EulaViewModel>();
            SimpleIoc.Default.Register<ProgressViewModel>();
            SimpleIoc.Default.Register<CustomizationViewModel>();
            SimpleIoc.Default.Register<LocViewModel>();
            SimpleIoc.Default.Register<InstallationFinishedViewModel>();
            SimpleIoc.Default.Register<AddOnViewModel>();
            SimpleIoc.Default.Register<RecoveryComponentViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
        }

        /// <summary>
        /// Each getter returns the container's single default instance. The first call creates it
        /// and fills its constructor dependencies from the container, and later calls return the
        /// same object.
        /// </summary>
        public static MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static LandingViewModel Landing
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LandingViewModel>();
            }
        }

        /// <summary>
        /// The property name differs from the type it resolves; callers use SelectProduct to reach
        /// InstallProductsViewModel.
        /// </summary>
        public static InstallProductsViewModel SelectProduct
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InstallProductsViewModel>();
            }
        }

        public static SelectLanguageViewModel SelectLanguage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SelectLanguageViewModel>();
            }
        }

        /// <summary>
        /// HelpMenuViewModel is registered only outside design mode, in RegisterPopUpViewModels.
        /// </summary>
        public static HelpMenuViewModel HelpMenu
        {
            get
            {
                return ServiceLocator.Current.GetInstance<HelpMenuViewModel>();
            }
        }

        public static FeatureSelectionViewModel FeatureSelection
        {
            get
            {
                return ServiceLocator.Current.GetInstance<FeatureSelectionViewModel>();
            }
        }

        public static CreateOfflineMediumViewModel CreateOfflineMedium
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CreateOfflineMediumViewModel>();
            }
        }

        public static EulaViewModel Eula
        {
            get
            {
                return ServiceLocator.Current.GetInstance<EulaViewModel>();
            }
        }
        /// <summary>
        /// This resolves a popup view model, so it depends on the non-design-mode registration in
        /// the constructor.
        /// </summary>
        public static RequiredComponentViewModel RequiredComponents
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RequiredComponentViewModel>();
            }
        }

        public static InstallationFinishedViewModel InstallationFinished
        {
            get
            {
                return ServiceLocator.Current.GetInstance<InstallationFinishedViewModel>();
            }
        }

        public static ProgressViewModel Progress
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ProgressViewModel>();
            }
        }

        public static CustomizationViewModel Customization
        {
            get
            {
                return ServiceLocator.Current.GetInstance<CustomizationViewModel>();
            }
        }

        /// <summary>
        /// The instance returned here is the same MessageViewModel that CleanUpPopUpViewModels
        /// later cleans up.
        /// </summary>
        public static MessageViewModel InfoPopUp
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MessageViewModel>();
            }
        }

        public static LocViewModel Loc
        {
            get
            {
                return ServiceLocator.Current.GetInstance<LocViewModel>();
            }
        }

        public static AddOnViewModel AddOn
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AddOnViewModel>();
            }
        }

        public static RecoveryComponentViewModel RecoveryComponents
        {
            get
            {
                return ServiceLocator.Current.GetInstance<RecoveryComponentViewModel>();
            }
        }

        public static SettingsViewModel Settings
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SettingsViewModel>();
            }
        }

        /// <summary>
        /// Calls Cleanup on each page view model that has actually been created. Instances stay
        /// registered and cached, so a later getter call returns the same cleaned-up object.
        /// </summary>
        internal static void CleanUpViewModels()
        {
            // The created-instance check matters because the getter would otherwise construct a
            // new view model. For example, if the user never reached the landing page,
            // GetAllCreatedInstances returns nothing, Any() is false, and Landing is never
            // touched.
            if (SimpleIoc.Default.IsRegistered<LandingViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(LandingViewModel)).Any())
            {
                Landing.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<InstallProductsViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(InstallProductsViewModel)).Any())
            {
                SelectProduct.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<SelectLanguageViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(SelectLanguageViewModel)).Any())
            {
                SelectLanguage.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<FeatureSelectionViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(FeatureSelectionViewModel)).Any())
            {
                FeatureSelection.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<EulaViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(EulaViewModel)).Any())
            {
                Eula.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<ProgressViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(ProgressViewModel)).Any())
            {
                Progress.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<CustomizationViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(CustomizationViewModel)).Any())
            {
                Customization.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<LocViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(LocViewModel)).Any())
            {
                Loc.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<InstallationFinishedViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(InstallationFinishedViewModel)).Any())
            {
                InstallationFinished.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<AddOnViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(AddOnViewModel)).Any())
            {
                AddOn.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<RecoveryComponentViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(RecoveryComponentViewModel)).Any())
            {
                RecoveryComponents.Cleanup();
            }
            // Each check uses the same guard, so the order of these blocks does not depend on
            // which view models were created.
            if (SimpleIoc.Default.IsRegistered<CreateOfflineMediumViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(CreateOfflineMediumViewModel)).Any())
            {
                CreateOfflineMedium.Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<SettingsViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(SettingsViewModel)).Any())
            {
                Settings.Cleanup();
            }
        }

        /// <summary>
        /// Popup view models are cleaned up first, so their Cleanup runs while the services they
        /// were built from are still registered and not yet disposed.
        /// </summary>
        public static void CleanUpServices()
        {
            CleanUpPopUpViewModels();
            DisposeServices();
        }

        /// <summary>
        /// For each service that was actually created, this gets the cached instance, disposes it
        /// where a Dispose call is present, and then removes the registration. Services that were
        /// never requested are left registered and untouched.
        /// </summary>
        private static void DisposeServices()
        {
            if (SimpleIoc.Default.IsRegistered<IProductHandler>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(IProductHandler)).Any())
            {
                // Dispose has to come before Unregister, because once the type is unregistered
                // GetInstance can no longer hand back the cached instance.
                SimpleIoc.Default.GetInstance<IProductHandler>().Dispose();
                SimpleIoc.Default.Unregister<IProductHandler>();
            }
            // This block and the next only remove the registration and make no Dispose call.
            if (SimpleIoc.Default.IsRegistered<IProductService>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(IProductService)).Any())
            {
                SimpleIoc.Default.Unregister<IProductService>();
            }
            if (SimpleIoc.Default.IsRegistered<DatabaseBaseService>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(DatabaseBaseService)).Any())
            {
                SimpleIoc.Default.Unregister<DatabaseBaseService>();
            }
            if (SimpleIoc.Default.IsRegistered<ComponentService>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(ComponentService)).Any())
            {
                SimpleIoc.Default.GetInstance<ComponentService>().Dispose();
                SimpleIoc.Default.Unregister<ComponentService>();
            }
            if (SimpleIoc.Default.IsRegistered<ILocalOfferCodeService>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(ILocalOfferCodeService)).Any())
            {
                SimpleIoc.Default.GetInstance<ILocalOfferCodeService>().Dispose();
                SimpleIoc.Default.Unregister<ILocalOfferCodeService>();
            }
            if (SimpleIoc.Default.IsRegistered<RequiredComponentService>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(RequiredComponentService)).Any())
            {
                SimpleIoc.Default.GetInstance<RequiredComponentService>().Dispose();
                SimpleIoc.Default.Unregister<RequiredComponentService>();
            }
            if (SimpleIoc.Default.IsRegistered<DiskSpaceService>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(DiskSpaceService)).Any())
            {
                SimpleIoc.Default.GetInstance<DiskSpaceService>().Dispose();
                SimpleIoc.Default.Unregister<DiskSpaceService>();
            }
            if (SimpleIoc.Default.IsRegistered<BasicComponentHandler>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(BasicComponentHandler)).Any())
            {
                SimpleIoc.Default.GetInstance<BasicComponentHandler>().Dispose();
                SimpleIoc.Default.Unregister<BasicComponentHandler>();
            }
            if (SimpleIoc.Default.IsRegistered<OfflineMediumService>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(OfflineMediumService)).Any())
            {
                SimpleIoc.Default.GetInstance<OfflineMediumService>().Dispose();
                SimpleIoc.Default.Unregister<OfflineMediumService>();
            }
            // OnlineHelpService was created at registration time, so its created-instance check
            // passes whenever it is still registered.
            if (SimpleIoc.Default.IsRegistered<OnlineHelpService>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(OnlineHelpService)).Any())
            {
                SimpleIoc.Default.GetInstance<OnlineHelpService>().Dispose();
                SimpleIoc.Default.Unregister<OnlineHelpService>();
            }
        }
        /// <summary>
        /// The popup view models are cleaned up but not unregistered, so they remain cached in the
        /// container.
        /// </summary>
        private static void CleanUpPopUpViewModels()
        {
            if (SimpleIoc.Default.IsRegistered<MessageViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(MessageViewModel)).Any())
            {
                SimpleIoc.Default.GetInstance<MessageViewModel>().Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<PopupWindowViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(PopupWindowViewModel)).Any())
            {
                SimpleIoc.Default.GetInstance<PopupWindowViewModel>().Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<RequiredComponentViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(RequiredComponentViewModel)).Any())
            {
                SimpleIoc.Default.GetInstance<RequiredComponentViewModel>().Cleanup();
            }
            if (SimpleIoc.Default.IsRegistered<HelpMenuViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(HelpMenuViewModel)).Any())
            {
                SimpleIoc.Default.GetInstance<HelpMenuViewModel>().Cleanup();
            }

            // MainViewModel is cleaned up last, after the popup view models resolved beside it.
            if (SimpleIoc.Default.IsRegistered<MainViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(MainViewModel)).Any())
            {
                SimpleIoc.Default.GetInstance<MainViewModel>().Cleanup();
            }
        }
    }
}
