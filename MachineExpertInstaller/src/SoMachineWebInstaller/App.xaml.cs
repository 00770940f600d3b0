/*
 * Entry point of the installer. It lets only one copy run, through a named mutex and then a
 * single-instance registration. It then shows the splash screen, starts the log and sets the
 * culture from the registry, builds the main window, registers the popup dialog service and passes
 * the command-line arguments to the main view model through the messenger before running the WPF
 * app. A finally block runs cleanup on every exit path, including the early returns.
 */
using Microsoft.Shell;
using Logging;
using JaldeMex.Installer.Engine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace SoMachineWebInstaller
{
    public partial class App : ISingleInstanceApp
    {
        /// <summary>
        /// The same name keys both the system-wide mutex and the single-instance registration, so
        /// every launch of the installer contends for it.
        /// </summary>
        private const string UniqueId = "Machine_Expert_Installer_FDB75AD6-089B-4BE3-B338-0175C3FD681C";

        // Monitors the splah screen
        static readonly SplashScreen SplashScreen = new SplashScreen("Resources/Machine_Expert_Installer-PreSplashScreen.png");

        /// <summary>
        /// Signals to the existing instance that a launch attempt is being made. 
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // A second launch's arguments are ignored here; the running instance only acknowledges
            // the attempt.
            return true;
        }

        /// <summary>
        /// Sets the render mode, shows the splash screen and starts the log.
        /// </summary>
        public static void BasicHandler()
        {
            //When the application start, disable hardware acceleration
            RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

            // Display the splah screen while the application loads
            SplashScreen.Show(true, true);
            // The log file is created before the first entry is written, so later failures in Main
            // can be recorded.
            Utility.CreateLogFile();
            UpdateLog.Info("Application started");
            
        }
        private static void SetApplicationCulture()
        {
            try
            {
                int cultureID;

                // The 32-bit registry view is read, so on 64-bit Windows the key is looked up in
                // the WOW6432Node branch.
                var key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey("Software\\Zallanex Electric\\Machine Expert Installer");
                if (key != null)
                {
                    // If the value is missing or not numeric, this throws, and the catch below
                    // falls back to English.
                    cultureID = Convert.ToInt32(key.GetValue("SCM_Language").ToString());
                }
                else // Language has not been set yet. For example the first execution                
                {
                    // LCID 9 is neutral English.
                    cultureID = 9; // default language EN
                }

                // The UI culture is set for this thread, and the formatting culture is set as the
                // default for threads created afterwards.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureID);
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(cultureID);
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(9);
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(9);
            }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // Ensure that only a single instance of the application will run on the system
           
            using (var mutex = new Mutex(false, UniqueId))
            {
                // A zero timeout means no waiting: if another process holds the mutex, Main ends
                // at once without showing anything.
                if (mutex.WaitOne(0, false))
                {
                    try
                    {
                        //Single instance check
                        if (!SingleInstance<App>.InitializeAsFirstInstance(UniqueId))
                        {
                            // The early return still runs the finally block's cleanup.
                            return;
                        }
                        // Splash, log and culture come before any window or view model is created.
                        BasicHandler();

                        SetApplicationCulture();

                        // Initialise application
                        var app = new App();
                        app.InitializeComponent();
                        var mainWindow = new Windows.MainWindow();

                        //Register popup service
                        var dialogService = new WindowPopUp.DialogService();
                        // Maps the popup view model to its window type, so the service can open
                        // that window for that view model.
                        dialogService.Register<ViewModels.PopupWindowViewModel, Windows.PopupWindow>();
                        WindowPopUp.WindowPoPUpService.Service = dialogService;

                        //Get instance of MainViewModel
                        var mainViewModel = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ViewModels.MainViewModel>();

                        //Send arguments to MainViewModel by MVVMLight messaging service
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage<string[]>(args, "Arguments"));

                        mainWindow.DataContext = mainViewModel;
                        // Captures the dispatcher of the calling UI thread; OnStartup initializes
                        // it again.
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();

                        // Starts the application
                        app.MainWindow = mainWindow;

                        // If the view model already flags the window as closing, the app exits
                        // before the window is shown or the message loop starts.
                        if (mainViewModel.MainWindowClosing)
                        {
                            return;
                        }
                        app.MainWindow.Visibility = Visibility.Visible;
                        // Blocks until the application shuts down.
                        app.Run();
                    }
                    catch (Exception e)
                    {
                        UpdateLog.Error(e.Message + "\n" + e.StackTrace);

                       
                        // Walks the whole inner-exception chain so that every nested cause is
                        // logged, not only the outer wrapper.
                        while (e.InnerException != null)
                        {
                            e = e.InnerException;
                            UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                        }                        
                    }
                    finally
                    {
                        // Runs on normal exit, on error and on the early returns above.
                        Utility.DeleteBasicProductSpecificationFiles();
                        SingleInstance<App>.Cleanup();
                        ViewModelLocator.CleanUpViewModels();
                        ViewModelLocator.CleanUpServices();                                                                             
                    }
                }
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Re-initializes the dispatcher helper on the UI thread once the application starts.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
            base.OnStartup(e);
        }
    }
}
