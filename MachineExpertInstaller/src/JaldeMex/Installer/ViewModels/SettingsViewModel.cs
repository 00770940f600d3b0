/*
 * Runs the settings page that chooses the installer's display language. On load it collects the
 * cultures whose folders beside the entry assembly contain the installer's satellite resource
 * assembly. It then reads the stored language identifier from the 32-bit view of the local machine
 * registry, falling back to English, and prefers the parent culture when that culture is in the
 * list. Apply writes the identifier back, sets the thread cultures and leaves the page through the
 * cancel path. Registry read and write failures are logged and not rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Win32;
using JaldeMex.Installer.Translations;
using UpdateLog = JaldeMex.Installer.Logging.UpdateLog;

namespace JaldeMex.Installer.ViewModels
{
    public class SettingsViewModel : StateViewModel
    {
        private ObservableCollection<CultureInfo> _languages;
        private CultureInfo _language;
        private RelayCommand _viewLoaded;
        public RelayCommand ViewLoaded
        {
            get
            {
                return _viewLoaded
                       ?? (_viewLoaded = new RelayCommand(
                           UserControlLoaded));
            }
            set => _viewLoaded = value;
        }
        private void UserControlLoaded()
        {
            GetSupportedLanguages();
            // The next button is relabelled because NavigateNext saves the settings rather than
            // advancing.
            NextBtnContent = SettingsStrings.Apply;
            ShowNavigationView = true;
            // Must run after GetSupportedLanguages, because the parent check reads Languages.
            GetCurrentLanguage();
        }

        private void GetCurrentLanguage()
        {
            try
            {
                int langKey;
                // The 32-bit registry view makes a 64-bit process read the same key that 32-bit
                // code uses. OpenSubKey returns null when the key is missing, which the
                // null-conditional check handles.
                var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"Software\JaldeMex\Machine Expert Installer");
                if (key?.GetValue("SCM_Language") != null)
                {
                    // The value is stored as an LCID string.
                    langKey = Convert.ToInt32(key.GetValue("SCM_Language").ToString());
                }
                else
                {
                    // With no key or no value, the code falls back to English.
                    langKey = (int)ViewModels.Language.SCMLanguage.English;
                }
                // An unsupported identifier makes the CultureInfo constructor throw; the catch
                // below logs it and Language keeps its previous value.
                Language = new CultureInfo(langKey);
                // For example, a stored de-DE identifier becomes the neutral "de" culture when a
                // "de" folder was found.
                if (Languages.Count(x => x.LCID == Language.Parent.LCID) > 0)
                    Language = new CultureInfo(langKey).Parent;
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                //handle for reg read fails
            }

        }

        public ObservableCollection<CultureInfo> Languages
        {
            get => _languages;
            set
            {
                _languages = value; 
                RaisePropertyChanged(() => Languages);
            }
        }

        public CultureInfo Language
        {
            get => _language;
            set
            {
                _language = value;
                RaisePropertyChanged(()=>Language);
            }
        }
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<SettingsViewModel>();
        }
        public void GetSupportedLanguages()
        {
            Languages = new ObservableCollection<CultureInfo>();

            // Only the direct subfolders of the executable's directory are scanned.
            foreach (var folder in Directory.GetDirectories(Directory.GetParent(Assembly.GetEntryAssembly().Location).ToString()))
            {
                try
                {
                    // A folder whose name is not a culture name makes GetCultureInfo throw, and
                    // the empty catch skips that folder.
                    CultureInfo culture = CultureInfo.GetCultureInfo(new DirectoryInfo(folder).Name);
                    // A culture counts only if the satellite assembly sits directly in its folder.
                    if (Directory.GetFiles(folder, "MachineExpertInstaller.resources.dll", SearchOption.TopDirectoryOnly).Length > 0)
                        Languages.Add(culture);
                }
                catch
                {
                }
            }
        }

        protected override void NavigateNext()
        {
            try
            {
                // CreateSubKey opens the key for writing and creates it if it is missing; a
                // failure, such as having no write access to the local machine hive, is logged
                // below.
                using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).CreateSubKey(@"Software\JaldeMex\Machine Expert Installer", true))
                {
                    // Stored as a decimal string, which matches the Convert.ToInt32 parse in
                    // GetCurrentLanguage.
                    key.SetValue("SCM_Language", Language.LCID.ToString());
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                //Handled for Registry write fails
            }
            // The cultures are applied even if the registry write failed. The UI culture changes
            // only on the current thread, while DefaultThreadCurrentCulture sets the formatting
            // culture for threads that have not set their own.
            System.Threading.Thread.CurrentThread.CurrentUICulture = Language;
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = Language;            
            // Leaves the settings page through the cancel path instead of moving to another step.
            NavigateCancel();
        }
    }
}
