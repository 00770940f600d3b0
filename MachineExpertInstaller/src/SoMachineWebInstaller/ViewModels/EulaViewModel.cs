/*
 * Shows the license text and gates the step that starts installation. The constructor reads a
 * language id from the 32-bit registry view of the local machine and reduces its culture to a
 * neutral name. It then loads the matching RTF file from Release Documents\EULA beside the calling
 * assembly, falling back to the EN file. Accepting enables Next, and NavigateNext then runs the
 * components for the selected version's label on a background task.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Logging;
using Microsoft.Win32;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Engine.Product;
using SoMachineWebInstaller.Helper;
using SoMachineWebInstaller.Properties;

namespace SoMachineWebInstaller.ViewModels
{
    public class EulaViewModel : StateViewModel
    {
        private string _conditions;
        private readonly IProductService _productService;
        private bool _acceptedLicense;
        private readonly ComponentService _componentService;

        #region "Properties"

        /// <summary>
        /// Starts true, which matches Next being disabled in the constructor.
        /// </summary>
        private bool _notAcceptedLicense = true;


        public EulaViewModel(IProductService productService, ComponentService componentService)
        {
            _componentService = componentService;
            _productService = productService;
            ShowNavigationView = true;
            EnableNextBtn = false;
            NextBtnContent = Translations.SharedStrings.StartInstallation;
            try
            {
                int languageId;
                var registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"Software\Zallanex Electric\Machine Expert Installer");
                if (registryKey != null)
                {
                    // An absent or empty value falls back to id 9. A non-numeric value or an
                    // unknown culture id throws, the catch below logs it, and Conditions stays
                    // null.
                    if (!String.IsNullOrEmpty(registryKey.GetValue("SCM_Language")?.ToString()))
                    {
                        languageId = Convert.ToInt32(registryKey.GetValue("SCM_Language").ToString());
                    }
                    else
                        languageId = 9;
                }
                else
                    languageId = 9;

                var ci = new CultureInfo(languageId);

                // The Parent of a neutral culture is the invariant culture, whose Name is empty,
                // so the loop stops at the neutral culture. For example, fr-FR ends at fr, giving
                // EULA.fr.rtf.
                while (!String.IsNullOrEmpty(ci.Parent.Name))
                {
                    ci = ci.Parent;
                }

                var eulaPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) + $@"\Release Documents\EULA\EULA.{ci.Name}.rtf";

                if (!File.Exists(eulaPath))
                {
                    eulaPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) + @"\Release Documents\EULA\EULA.EN.rtf";
                }

                using (StreamReader reader = new StreamReader(new FileStream(eulaPath, FileMode.Open, FileAccess.Read), Encoding.UTF8))
                {
                    Conditions = reader.ReadToEnd();
                }
            }
            catch (Exception exception)
            {
                UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
            }
        }

        /// <summary>
        /// Acceptence of License
        /// </summary>
        public bool AcceptedLicense
        {
            get => _acceptedLicense;
            // Setting true enables Next. Setting false does not disable it; only
            // NotAcceptedLicense does.
            set
            {
                if (value)
                {
                    EnableNextBtn = true;
                }
                _acceptedLicense = value;
                RaisePropertyChanged("AcceptedLicense");
            }
        }

        /// <summary>
        /// Declination of License
        /// </summary>
        public bool NotAcceptedLicense
        {
            get => _notAcceptedLicense;
            set
            {
                if (value)
                {
                    EnableNextBtn = false;
                }

                _notAcceptedLicense = value;
                RaisePropertyChanged("NotAcceptedLicense");
            }
        }

        /// <summary>
        ///     Conditions of the license agreement
        /// </summary>
        public string Conditions
        {
            get => _conditions;
            set
            {
                _conditions = value;
                RaisePropertyChanged("Conditions");
            }
        }
        #endregion

        /// <summary>
        /// Next is disabled before the task starts, so a second click cannot start a second run.
        /// Components run only when the license is accepted. On failure, the error is logged and
        /// shown, and the state switches to RecoveryComponentViewModel. Next is re-enabled
        /// afterwards whether or not the run failed.
        /// </summary>
        protected override void NavigateNext()
        {
            EnableNextBtn = false;
            Task.Factory.StartNew(() =>
            {
                    if (AcceptedLicense)
                    {
                        try
                        {
                            _componentService.ExecuteComponents(_productService.SelectedVersion.ProductLabel, false);
                        }
                        catch (Exception exception)
                        {
                            UpdateLog.Error(exception.ToString());
                            PopUp.Error(Translations.SharedStrings.InstallationWasNotSuccessful + " " + exception.Message, MessageBoxOption.Ok, PopUpType.MessageBox);
                            StateService.SwitchState<RecoveryComponentViewModel>();
                        }
                    }

                    EnableNextBtn = true;
                
            });
        }

        /// <summary>
        /// Only removes the SimpleIoc registration; no handlers are detached here.
        /// </summary>
        public override void Cleanup()
        {
            SimpleIoc.Default.Unregister<EulaViewModel>();
        }
    }
}
