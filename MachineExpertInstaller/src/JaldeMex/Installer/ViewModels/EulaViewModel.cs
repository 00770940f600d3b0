/*
 * Shows the license text for the current installation step and starts that installation once the
 * license is accepted. On load it reads a language id from the registry, falling back to English,
 * and climbs to the neutral culture. For a CDS package it loads the package's HTML license and
 * converts it to RTF through the clipboard; otherwise it loads the bundled RTF license, falling
 * back to the English file. Next either installs the CDS package and sets the AddOnViewModel's
 * wait handle, or fetches the advertisement and executes the components, switching state on
 * failure. Cancel and Back also set that handle.
 */
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Translations;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using JaldeMex.Installer.Helper;

namespace JaldeMex.Installer.ViewModels
{
    /// <summary>
    /// This class contains Properties that the EulaUserControl can data bind to.
    /// </summary>
    public class EulaViewModel : StateViewModel
    {
        /// <summary>
        /// License text as RTF markup in both load branches, bound by the view.
        /// </summary>
        private string _conditions;
        private RelayCommand _viewLoaded;
        private bool _acceptedLicense;
        private readonly Engine.Facade.Facade _facade;
        private bool _isBusy;


        /// <summary>
        /// IsCDSPackage defaults to false. Callers set it and CDSPackageLabel before the view
        /// loads, because UserControlLoaded reads both.
        /// </summary>
        public EulaViewModel(Engine.Facade.Facade facade)
        {
            _facade = facade;
            IsCDSPackage = false;
        }

        /// <summary>
        /// This command method is called when the view for this viewModel is loaded.
        /// </summary>
        public RelayCommand ViewLoaded
        {
            get => _viewLoaded ?? (_viewLoaded = new RelayCommand(UserControlLoaded, false));
            set => _viewLoaded = value;
        }

        public bool IsCDSPackage { get; set; }
        public string CDSPackageLabel { get; set; }

        private void UserControlLoaded()
        {
            ShowNavigationView = true;
            // Next stays disabled until the user accepts, because the AcceptedLicense setter
            // drives EnableNextBtn.
            EnableNextBtn = false;
            AcceptedLicense = false;
            NextBtnContent = SharedStrings.StartInstallation;
            try
            {
                int languageId;
                // Reads the 32-bit view of HKLM. A missing key or an empty value falls back to
                // English.
                RegistryKey zallanexReg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"Software\JaldeMex\Machine Expert Installer");
                if (zallanexReg != null)
                    languageId = !string.IsNullOrEmpty(zallanexReg.GetValue("SCM_Language")?.ToString()) ? Convert.ToInt32(zallanexReg.GetValue("SCM_Language").ToString()) : (int)Language.SCMLanguage.English;
                else
                    languageId = (int)Language.SCMLanguage.English;

                // The number is treated as a Windows culture identifier, and an unknown id throws
                // CultureNotFoundException.
                var licenseCulture = new System.Globalization.CultureInfo(languageId);

                // Climbs until the parent is the invariant culture with an empty name, e.g. de-DE
                // becomes de, so file names use the neutral code.
                while (!string.IsNullOrEmpty(licenseCulture.Parent.Name))
                {
                    licenseCulture = licenseCulture.Parent;
                }
                if (IsCDSPackage)
                {
                    var directoryInfo = new DirectoryInfo(Path.Combine(_facade.ExtractCDSPackageFromPackageRepositoryToTempDirectory(CDSPackageLabel), "Html"));
                    // For culture de the pattern is "*_de.*"; only the first matching file is
                    // read.
                    var searchPattern = "*_" + licenseCulture.Name + ".*";
                    var fileInfo = directoryInfo.GetFiles(searchPattern);
                    if (fileInfo.Length == 0)
                        throw new Exception(EulaStrings.NoEulaAvailableForCoDeSysPackage + CDSPackageLabel + " " + licenseCulture.Name);

                    string filecontent;
                    using (var reader = new StreamReader(new FileStream(fileInfo[0].FullName, FileMode.Open, FileAccess.Read), Encoding.UTF8))
                    {
                        filecontent = reader.ReadToEnd();
                    }

                    // transcode html to rtf
                    var htmlcontrol = new System.Windows.Forms.WebBrowser();
                    htmlcontrol.Navigate("about:blank");
                    htmlcontrol.Document.Write(filecontent);
                    htmlcontrol.Document.ExecCommand("SelectAll",false, null);
                    htmlcontrol.Document.ExecCommand("Copy",false, null);
                    var rtfcontrol = new System.Windows.Forms.RichTextBox();
                    rtfcontrol.SelectAll();
                    rtfcontrol.Paste();
                    Conditions = rtfcontrol.Rtf;
                    return;
                }

                // Looks for EULA.<culture>.rtf, e.g. EULA.de.rtf, beside the calling assembly and
                // falls back to EULA.EN.rtf when it is missing.
                var eulaFilePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location), "Release Documents", "EULA", "EULA." + licenseCulture.Name + ".rtf");
                if (!File.Exists(eulaFilePath))
                {
                    eulaFilePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location), "Release Documents", "EULA", "EULA.EN.rtf");
                }
                string content;
                using (var reader = new StreamReader(new FileStream(eulaFilePath, FileMode.Open, FileAccess.Read), Encoding.UTF8))
                {
                    content = reader.ReadToEnd();
                }

                Conditions = content;
            }
            catch (Exception exception)
            {
                // Failures are only logged; Conditions keeps its previous value and Next stays
                // disabled.
                UpdateLog.Error(exception.Message + "\n" + exception.StackTrace);
            }
        }

        public bool AcceptedLicense
        {
            get { return _acceptedLicense; }
            set
            {
                _acceptedLicense = value;
                // Ticking or unticking acceptance directly enables or disables Next.
                EnableNextBtn = _acceptedLicense;
                RaisePropertyChanged();
            }
        }

        public string Conditions
        {
            get { return _conditions; }
            set
            {
                _conditions = value;
                RaisePropertyChanged();
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// This method is invoked when [OnNextButtonClickCommand] was invoked.
        /// </summary>
        protected override void NavigateNext()
        {
            EnableNextBtn = false;
            IsBusy = true;

            // Runs on a pool thread. Without acceptance nothing is installed and the buttons are
            // simply restored.
            System.Threading.Tasks.Task.Factory.StartNew(async () =>
            {
                if (AcceptedLicense)
                {
                    if (IsCDSPackage)
                    {
                        try
                        {
                            _facade.InstallCDSPackageForSelectedProduct(CDSPackageLabel);
                            // Setting the handle releases AddOnViewModel's wait after a successful
                            // install; on failure it is set after switching back to the AddOn
                            // state.
                            SimpleIoc.Default.GetInstance<AddOnViewModel>().CDSPackageEulaWaitHandle.Set();
                        }
                        catch (Exception e)
                        {
                            UpdateLog.Error(e.ToString());
                            PopUp.Error(SharedStrings.InstallationWasNotSuccessful +" "+ e.Message, Engine.Component.MessageBoxOption.Ok);
                            StateService.SwitchState<AddOnViewModel>();
                            SimpleIoc.Default.GetInstance<AddOnViewModel>().CDSPackageEulaWaitHandle.Set();
                        }
                    }
                    else
                    {
                        try
                        {
                            // The advertisement is fetched before the components execute, and a
                            // failure in either switches to the recovery state.
                            await _facade.DownloadOrCopyAdvertisement();
                            _facade.ExecuteComponents();
                        }
                        catch (Exception e)
                        {
                            UpdateLog.Error(e.ToString());
                            PopUp.Error(SharedStrings.InstallationWasNotSuccessful +" "+ e.Message, Engine.Component.MessageBoxOption.Ok);
                            StateService.SwitchState<RecoveryComponentViewModel>();
                        }
                    }
                }
                // Runs after both branches, including after a state switch.
                EnableNextBtn = true;
                IsBusy = false;
            });
        }

        /// <summary>
        /// This method is invoked when [OnCancelButtonClickCommand] was invoked.
        /// </summary>
        protected override void NavigateCancel()
        {
            // Sets the handle before leaving, so the AddOn page's wait is released on cancel just
            // as on back.
            SimpleIoc.Default.GetInstance<AddOnViewModel>().CDSPackageEulaWaitHandle.Set();
            base.NavigateCancel();
        }

        protected override void NavigateBack()
        {
            SimpleIoc.Default.GetInstance<AddOnViewModel>().CDSPackageEulaWaitHandle.Set();
            base.NavigateBack();
        }

        /// <summary>
        /// From ViewModelStateBase, override to implement own dispose.
        /// </summary>
        public override void Cleanup()
        {
            // Unregister ViewModel
            SimpleIoc.Default.Unregister<EulaViewModel>();
        }
    }
}
