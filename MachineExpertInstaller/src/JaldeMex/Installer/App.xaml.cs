/*
 * Runs a single-instance WPF installer. Main takes a named mutex, and only the process that gets
 * it goes on: it shows the splash screen, starts the log, sets the culture from the registry,
 * registers the popup dialog service, resolves the main view model and sends it the command-line
 * arguments through the messenger, then runs the application. Any exception is logged along with
 * its whole inner-exception chain. Cleanup of product specification files, view models and
 * services runs in a finally block on every path once the mutex is held.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using CommonServiceLocator;
using Microsoft.Win32;
using JaldeMex.Installer.Engine;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.ViewModels;
using JaldeMex.Installer.Windows;
using JaldeMex.Installer.WindowPopUp;


namespace JaldeMex.Installer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Name of the mutex shared by all running copies; a second process finds it held and exits
        /// without showing anything.
        /// </summary>
        private const string UniqueId = "Machine_Expert_Installer_FDB75AD6-089B-4BE3-B338-0175C3FD681C";
        private static readonly SplashScreen SplashScreen = new SplashScreen("Resources/Machine_Expert_Installer-PreSplashScreen.png");

        public static void BasicHandler()
        {
            // Turns off hardware-accelerated rendering for the whole process.
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            // The splash closes itself once the application has loaded; topMost keeps it above
            // other windows until then.
            SplashScreen.Show(autoClose: true, topMost: true);
            // The log file must exist before the first entry is written.
            UpdateLog.CreateLogFile();
            UpdateLog.Info("Application started");
        }

        private static void SetApplicationCulture()
        {
            try
            {
                int pcLanguageID = -1;
                // Reads the 32-bit registry view; if the key is missing, English is used.
                RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("Software\\JaldeMex\\Machine Expert Installer");
                if (key == null)
                {
                    pcLanguageID = (int)Language.SCMLanguage.English; // Set default language as English
                }
                else
                {
                    // The stored value is parsed as a culture identifier; a missing or non-numeric
                    // value throws and lands in the catch, which falls back to English.
                    pcLanguageID = Convert.ToInt32(key.GetValue("SCM_Language").ToString());
                }
                
                // Sets the resource culture for this thread and the default culture for threads
                // created afterwards.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(pcLanguageID);
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo(pcLanguageID);
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo((int)Language.SCMLanguage.English);
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo((int)Language.SCMLanguage.English);
            }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            using (Mutex mutex = new Mutex(false, UniqueId))
            {
                // A zero timeout means the call does not wait: if another instance holds the
                // mutex, Main returns at once.
                if (mutex.WaitOne(0, false))
                {
                    try
                    {
                        BasicHandler();
                        SetApplicationCulture();
                        App applicationObj = new App();
                        applicationObj.InitializeComponent();
                        var mainWindow = new MainWindow();
                        DialogService dialogService = new DialogService();
                        dialogService.Register<PopupWindowViewModel, PopupWindow>();
                        JaldeMex.Installer.WindowPopUp.WindowPoPUpService.Service = dialogService;

                        // The view model is resolved before the message is sent, so a recipient it
                        // registered can receive the arguments.
                        var mainViewModel = SimpleIoc.Default.GetInstance<MainViewModel>();
                        NotificationMessage<string[]> msg = new NotificationMessage<string[]>(args, "Arguments");

                        Messenger.Default.Send(msg);
                        
                        mainWindow.DataContext = mainViewModel;
                        // Any code that uses DispatcherHelper should call DispatcherHelper.Initialize 
                        // prior to calling any other methods, or else the methods will silently fail, 
                        // because without initializing, the helper doesn't know which thread is the UI thread.
                        DispatcherHelper.Initialize();
                        applicationObj.MainWindow = mainWindow;
                        // If the view model has already asked to close, the window is never shown;
                        // the finally block still runs cleanup.
                        if (mainViewModel.MainWindowClosing)
                        {
                            return;
                        }

                        applicationObj.MainWindow.Visibility = Visibility.Visible;
                        // Blocks until the application shuts down.
                        applicationObj.Run();
                    }catch (Exception ex)
                    {
                        UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                        // Logs each nested cause, so wrapped startup errors are not lost.
                        while(ex.InnerException != null)
                        {
                            ex = ex.InnerException;
                            UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                        }
                    }
                    finally
                    {
                        // Runs after a normal exit, an early return or a logged exception.
                        Utility.DeleteBasicProductSpecificationFiles();
                        ViewModelLocator.CleanUpViewModels();
                        ViewModelLocator.CleanUpServices();
                    }
                }
            }
        }
        /// <summary>
        /// Run raises this on the UI thread, so the helper is bound to that thread.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Any code that uses DispatcherHelper should call DispatcherHelper.Initialize 
            // prior to calling any other methods, or else the methods will silently fail, 
            // because without initializing, the helper doesn't know which thread is the UI thread.
            DispatcherHelper.Initialize();

            base.OnStartup(e);
        }
    }
}
