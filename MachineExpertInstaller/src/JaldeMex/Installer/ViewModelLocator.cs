/*
 * Sets up the shared SimpleIoc container behind the common service locator, registers the
 * installer's engine services and view models in it, and exposes view models as static properties.
 * Each property resolves the container's single cached instance, creating it on first read, so the
 * constructor must run before any property is read. For shutdown, CleanUpViewModels calls Cleanup
 * on the view models from RegisterViewModels. CleanUpServices cleans up the main and pop-up view
 * models, then unregisters the engine services, disposing most of them first. Every cleanup step
 * first checks that an instance already exists, so teardown never builds an object only to discard
 * it.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Product;
using JaldeMex.Installer.Engine.Database;
using JaldeMex.Installer.Engine.Download;
using JaldeMex.Installer.Engine.Facade;
using JaldeMex.Installer.Engine.DiskSpace;
using JaldeMex.Installer.Engine.LocalOfferCode;
using JaldeMex.Installer.Engine.OfflineMedium;
using JaldeMex.Installer.Engine.OnlineHelp;
using JaldeMex.Installer.Engine.RequiredComponents;
using JaldeMex.Installer.ViewModels;
using System.Linq;

namespace JaldeMex.Installer
{
    /// <summary>
    /// All members except the constructor are static, so the registrations live in
    /// SimpleIoc.Default rather than in this object, and a second construction runs the same
    /// registrations against the same container again.
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // Points ServiceLocator.Current at SimpleIoc.Default; every static property below
            // resolves through ServiceLocator.Current, which has no provider until this line has
            // run.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // In the designer only the view models from RegisterViewModels are registered; the
            // engine services and the main and pop-up view models are registered only at run time.
            if (!GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic)
            {
                // Register without a second argument is lazy: SimpleIoc builds each type on its
                // first GetInstance, resolving constructor parameters from these registrations,
                // and then keeps returning that instance. So the order of these lines does not
                // matter as long as nothing is resolved before they all run.
                SimpleIoc.Default.Register<IProductHandler, ProductHandler>();
                SimpleIoc.Default.Register<IProductService, ProductService>();
                SimpleIoc.Default.Register<DatabaseService, DatabaseService>();
                SimpleIoc.Default.Register<ComponentService>();
                SimpleIoc.Default.Register<IDownloadService, DownloadService>();

                SimpleIoc.Default.Register<ILocalOfferCodeService, LocalOfferCodeService>();
                SimpleIoc.Default.Register<RequiredComponentService>();
                SimpleIoc.Default.Register<DiskSpaceService>();
                SimpleIoc.Default.Register<BasicComponentHandler>();
                SimpleIoc.Default.Register<OfflineMediumService>();
                // The true argument makes SimpleIoc construct OnlineHelpService here, inside the
                // locator's constructor, so any constructor dependencies it has must already be
                // among the registrations above.
                SimpleIoc.Default.Register<IOnlineHelpService, OnlineHelpService>(true);
                SimpleIoc.Default.Register<Facade>();

                RegisterPopUpViewModels();
            }

            // Runs in both design and run mode.
            RegisterViewModels();
        }

        /// <summary>
        /// Registers the main view model along with the pop-up view models; their cleanup is in
        /// CleanUpPopUpViewModels, not CleanUpViewModels.
        /// </summary>
        private static void RegisterPopUpViewModels()
        {
            SimpleIoc.Default.Register<MessageViewModel>();
            SimpleIoc.Default.Register<PopupWindowViewModel>();
            SimpleIoc.Default.Register<HelpMenuViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// SimpleIoc keeps one default instance per registered type, so each property below returns
        /// the same object until its type is unregistered.
        /// </summary>
        public static void RegisterViewModels()
        {
            SimpleIoc.Default.Register<LandingViewModel>();
            SimpleIoc.Default.Register<SelectLanguageViewModel>();
            SimpleIoc.Default.Register<FeatureSelectionViewModel>();
            SimpleIoc.Default.Register<CreateOfflineMediumViewModel>();
            SimpleIoc.Default.Register<EulaViewModel>();
            SimpleIoc.Default.Register<ProgressViewModel>();
            SimpleIoc.Default.Register<LocViewModel>();
            SimpleIoc.Default.Register<InstallationFinishedViewModel>();
            SimpleIoc.Default.Register<AddOnViewModel>();
            SimpleIoc.Default.Register<RecoveryComponentViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
            SimpleIoc.Default.Register<InstallNewSoftwareViewModel>();
            SimpleIoc.Default.Register<ModifyInstalledSoftwareViewModel>();
        }

        /// <summary>
        /// Each property resolves through ServiceLocator.Current and returns the shared instance,
        /// constructing it on first read. MessageViewModel is exposed as InfoPopUp, and
        /// PopupWindowViewModel has no property.
        /// </summary>
        public static MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();
        
        public static LandingViewModel Landing => ServiceLocator.Current.GetInstance<LandingViewModel>();

        public static SelectLanguageViewModel SelectLanguage => ServiceLocator.Current.GetInstance<SelectLanguageViewModel>();

        public static HelpMenuViewModel HelpMenu => ServiceLocator.Current.GetInstance<HelpMenuViewModel>();
        
        public static FeatureSelectionViewModel FeatureSelection => ServiceLocator.Current.GetInstance<FeatureSelectionViewModel>();
        
        public static CreateOfflineMediumViewModel CreateOfflineMedium => ServiceLocator.Current.GetInstance<CreateOfflineMediumViewModel>();

        public static EulaViewModel Eula => ServiceLocator.Current.GetInstance<EulaViewModel>();
        
        public static InstallationFinishedViewModel InstallationFinished => ServiceLocator.Current.GetInstance<InstallationFinishedViewModel>();

        public static ProgressViewModel Progress => ServiceLocator.Current.GetInstance<ProgressViewModel>();
        
        public static MessageViewModel InfoPopUp => ServiceLocator.Current.GetInstance<MessageViewModel>();
        
        public static LocViewModel Loc => ServiceLocator.Current.GetInstance<LocViewModel>();
        
        public static AddOnViewModel AddOn => ServiceLocator.Current.GetInstance<AddOnViewModel>();

        public static RecoveryComponentViewModel RecoveryComponents => ServiceLocator.Current.GetInstance<RecoveryComponentViewModel>();

        public static SettingsViewModel Settings => ServiceLocator.Current.GetInstance<SettingsViewModel>();
        
        public static InstallNewSoftwareViewModel InstallNewSoftware => ServiceLocator.Current.GetInstance<InstallNewSoftwareViewModel>();
        
        public static ModifyInstalledSoftwareViewModel ModifyInstalledSoftware => ServiceLocator.Current.GetInstance<ModifyInstalledSoftwareViewModel>();
        
        /// <summary>
        /// Calls Cleanup on each view model that RegisterViewModels registers, but only if the
        /// container already holds a created instance. Reading the property first would otherwise
        /// build a fresh object just to clean it up. Nothing is unregistered, so a later property
        /// read returns the same cleaned-up object.
        /// </summary>
        internal static  void CleanUpViewModels()
        {
            // IsRegistered keeps the property read from failing for an unregistered type;
            // GetAllCreatedInstances(...).Any() is true only once the property or another
            // resolution has built the instance.
            if (SimpleIoc.Default.IsRegistered<LandingViewModel>() && SimpleIoc.Default.GetAllCreatedInstances(typeof(LandingViewModel)).Any())
            {
                Landing.Cleanup();
            }

            if (SimpleIoc.Default.IsRegistered<SelectLanguageViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(SelectLanguageViewModel)).Any())
            {
                SelectLanguage.Cleanup();
            }

            if (SimpleIoc.Default.IsRegistered<FeatureSelectionViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(FeatureSelectionViewModel)).Any())
            {
                FeatureSelection.Cleanup();
            }
            
            if (SimpleIoc.Default.IsRegistered<EulaViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(EulaViewModel)).Any())
            {
                Eula.Cleanup();
            }
            
            if (SimpleIoc.Default.IsRegistered<ProgressViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(ProgressViewModel)).Any())
            {
                Progress.Cleanup();
            }
            
            if (SimpleIoc.Default.IsRegistered<LocViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(LocViewModel)).Any())
            {
                Loc.Cleanup();
            }
            
            if (SimpleIoc.Default.IsRegistered<InstallationFinishedViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(InstallationFinishedViewModel)).Any())
            {
                InstallationFinished.Cleanup();
            }

            if (SimpleIoc.Default.IsRegistered<AddOnViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(AddOnViewModel)).Any())
            {
                AddOn.Cleanup();
            }

            if (SimpleIoc.Default.IsRegistered<RecoveryComponentViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(RecoveryComponentViewModel)).Any())
            {
                RecoveryComponents.Cleanup();
            }

            if (SimpleIoc.Default.IsRegistered<CreateOfflineMediumViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(CreateOfflineMediumViewModel)).Any())
            {
                CreateOfflineMedium.Cleanup();
            }
            
            if (SimpleIoc.Default.IsRegistered<SettingsViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(SettingsViewModel)).Any())
            {
                Settings.Cleanup();
            }

            if (SimpleIoc.Default.IsRegistered<InstallNewSoftwareViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(InstallNewSoftwareViewModel)).Any())
            {
                InstallNewSoftware.Cleanup();
            }

            if (SimpleIoc.Default.IsRegistered<ModifyInstalledSoftwareViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(ModifyInstalledSoftwareViewModel)).Any())
            {
                ModifyInstalledSoftware.Cleanup();
            }
        }
        
        /// <summary>
        /// Cleans up the main and pop-up view models first, while the services they may hold are
        /// still registered and undisposed, and only then tears down the services.
        /// </summary>
        public static void CleanUpServices()
        {
            CleanUpPopUpViewModels();
            DisposeServices();
        }
        
        /// <summary>
        /// For each service with a created instance, calls Dispose where this code does so and then
        /// unregisters the type, which removes it and its cached instance from the container.
        /// IProductService and DatabaseService are only unregistered.
        /// </summary>
        private static void DisposeServices()
        {
            if (SimpleIoc.Default.IsRegistered<IProductHandler>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(IProductHandler)).Any())
            {
                // Dispose goes through the resolved instance before Unregister, because after
                // unregistering the container no longer hands that instance out.
                SimpleIoc.Default.GetInstance<IProductHandler>().Dispose();
                SimpleIoc.Default.Unregister<IProductHandler>();
            }
            
            if (SimpleIoc.Default.IsRegistered<IProductService>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(IProductService)).Any())
            {
                SimpleIoc.Default.Unregister<IProductService>();
            }
            
            if (SimpleIoc.Default.IsRegistered<DatabaseService>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(DatabaseService)).Any())
            {
                SimpleIoc.Default.Unregister<DatabaseService>();
            }
            
            if (SimpleIoc.Default.IsRegistered<ComponentService>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(ComponentService)).Any())
            {
                SimpleIoc.Default.GetInstance<ComponentService>().Dispose();
                SimpleIoc.Default.Unregister<ComponentService>();
            }
            
            if (SimpleIoc.Default.IsRegistered<ILocalOfferCodeService>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(LocalOfferCodeService)).Any())
            {
                SimpleIoc.Default.GetInstance<ILocalOfferCodeService>().Dispose();
                SimpleIoc.Default.Unregister<ILocalOfferCodeService>();
            }
            
            if (SimpleIoc.Default.IsRegistered<RequiredComponentService>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(RequiredComponentService)).Any())
            {
                SimpleIoc.Default.GetInstance<RequiredComponentService>().Dispose();
                SimpleIoc.Default.Unregister<RequiredComponentService>();
            }
            
            if (SimpleIoc.Default.IsRegistered<DiskSpaceService>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(DiskSpaceService)).Any())
            {
                SimpleIoc.Default.GetInstance<DiskSpaceService>().Dispose();
                SimpleIoc.Default.Unregister<DiskSpaceService>();
            }
            
            if (SimpleIoc.Default.IsRegistered<BasicComponentHandler>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(BasicComponentHandler)).Any())
            {
                SimpleIoc.Default.GetInstance<BasicComponentHandler>().Dispose();
                SimpleIoc.Default.Unregister<BasicComponentHandler>();
            }
            
            if (SimpleIoc.Default.IsRegistered<OfflineMediumService>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(OfflineMediumService)).Any())
            {
                SimpleIoc.Default.GetInstance<OfflineMediumService>().Dispose();
                SimpleIoc.Default.Unregister<OfflineMediumService>();
            }
            
            if (SimpleIoc.Default.IsRegistered<OnlineHelpService>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(OnlineHelpService)).Any())
            {
                SimpleIoc.Default.GetInstance<OnlineHelpService>().Dispose();
                SimpleIoc.Default.Unregister<OnlineHelpService>();
            }
        }

        /// <summary>
        /// Uses the same created-instance test as CleanUpViewModels, but resolves directly through
        /// SimpleIoc.Default; none of these view models is unregistered.
        /// </summary>
        private static void CleanUpPopUpViewModels()
        {
            if (SimpleIoc.Default.IsRegistered<MessageViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(MessageViewModel)).Any())
            {
                SimpleIoc.Default.GetInstance<MessageViewModel>().Cleanup();
            }
            
            if (SimpleIoc.Default.IsRegistered<PopupWindowViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(PopupWindowViewModel)).Any())
            {
                SimpleIoc.Default.GetInstance<PopupWindowViewModel>().Cleanup();
            }
            
            if (SimpleIoc.Default.IsRegistered<HelpMenuViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(HelpMenuViewModel)).Any())
            {
                SimpleIoc.Default.GetInstance<HelpMenuViewModel>().Cleanup();
            }
            
            if (SimpleIoc.Default.IsRegistered<MainViewModel>() &&
                SimpleIoc.Default.GetAllCreatedInstances(typeof(MainViewModel)).Any())
            {
                SimpleIoc.Default.GetInstance<MainViewModel>().Cleanup();
            }
        }
    }
}
