/*
 * Lets the user choose the installer UI language. The choices are the folders beside the entry
 * assembly whose names are valid cultures and which contain
 * `MachineExpertInstaller.resources.dll`. The current choice is read from a value in the 32-bit
 * HKLM registry view. Applying stores the chosen LCID in that value, switches the thread and
 * default cultures, and then leaves the page through `NavigateCancel`.
 */
#region Usings
using GalaSoft.MvvmLight.Ioc;
using Logging;
using Microsoft.Win32;
using SoMachineWebInstaller.Translations;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
#endregion

namespace SoMachineWebInstaller.ViewModels
{
    public class SettingsViewModel : StateViewModel
    {
        #region Private Variables

        private ObservableCollection<CultureInfo> _languages;

        private CultureInfo _language;

        #endregion

        #region Constructor

        public SettingsViewModel()
        {
            // Must run before `GetCurrentLanguage`, which looks up the stored culture's parent in
            // `Languages`.
            GetSupportedLanguages();
            NextBtnContent = SettingsStrings.Apply;
            ShowNavigationView = true;
            GetCurrentLanguage();
        }

        /// <summary>
        /// The value is read from the 32-bit HKLM view, the same view that NavigateNext writes.
        /// Without the key or its value, LCID 9 is used. Other read errors are only
        /// logged.
        /// </summary>
        private void GetCurrentLanguage()
        {
            try
            {
                int groupPolicyLanguage;
                RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).
                    OpenSubKey("Software\\Zallanex Electric\\Machine Expert Installer");

                if (reg != null)
                {
                    // `NavigateNext` stores the LCID as a string, so the value is converted back.
                    // A non-numeric value throws, the exception is caught below, and `Language` is
                    // left unchanged.
                    groupPolicyLanguage = Convert.ToInt32(reg.GetValue("SCM_Language", 9).ToString());
                }
                else
                {
                    groupPolicyLanguage = 9;
                }

                Language = new CultureInfo(groupPolicyLanguage);

                // According to the actual logic, the child is saved in the registry,
                // where the combobox contains the parent. For this reason, we need to
                // convert it otherwise it won't be found.
                bool isPartOfPage = Languages.Count(x => x.LCID == Language.Parent.LCID) > 0;

                // For example, if the stored culture's parent is in the list, the parent is
                // selected. If it is not, the stored specific culture is kept even though the list
                // does not contain it.
                if (isPartOfPage)
                {
                    Language = new CultureInfo(groupPolicyLanguage).Parent;
                }
            }
            catch(Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
            }
        }

        #endregion

        #region Properties

        public ObservableCollection<CultureInfo> Languages
        {
            get => _languages;
            set
            {
                _languages = value;
                RaisePropertyChanged("Languages");
            }
        }

        public CultureInfo Language
        {
            get => _language;
            set
            {
                _language = value;
                RaisePropertyChanged("Language");
            }
        }

        #endregion

        #region Public Methods

        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<SettingsViewModel>();
        }

        /// <summary>
        /// Only top-level subfolders are checked, and a culture is added only when its folder
        /// directly contains the resources assembly. Folders whose names are not cultures throw and
        /// are skipped.
        /// </summary>
        public void GetSupportedLanguages()
        {
            Languages = new ObservableCollection<CultureInfo>();

            var rootFolder = Directory.GetParent(Assembly.GetEntryAssembly().Location).ToString();
            string[] dirs = Directory.GetDirectories(rootFolder);

            foreach (string currentPath in dirs)
            {
                try
                {
                    CultureInfo cultures = CultureInfo.GetCultureInfo(new DirectoryInfo(currentPath).Name);
                    if (Directory.GetFiles(currentPath, "MachineExpertInstaller.resources.dll", SearchOption.TopDirectoryOnly).Length != 0)
                    {
                        Languages.Add(cultures);
                    }
                }
                catch
                {
                    //Directory is not a proper culture path. Go to the next one.
                }
            }
        }

        #endregion

        #region Protected Methods

        protected override void NavigateNext()
        {
            try
            {
                RegistryKey parentKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                // `CreateSubKey` opens the key for writing and creates it if missing. The LCID is
                // written as a string, which `GetCurrentLanguage` parses back.
                using (RegistryKey sk1 = parentKey.CreateSubKey("Software\\Zallanex Electric\\Machine Expert Installer", true))
                {
                    sk1.SetValue("SCM_Language", Language.LCID.ToString());
                }
            }
            catch (Exception e)
            {
                UpdateLog.Error(e.Message + "\n" + e.StackTrace);
            }

            // Applied even when the registry write failed, so the choice lasts only for this run.
            // `CurrentUICulture` affects this thread only, while `DefaultThreadCurrentCulture`
            // applies to threads that have not set their own culture.
            Thread.CurrentThread.CurrentUICulture = Language;
            CultureInfo.DefaultThreadCurrentCulture = Language;
            
            // Leaves the page through the cancel path once the language is applied.
            NavigateCancel();
        }

        #endregion
    }
}
