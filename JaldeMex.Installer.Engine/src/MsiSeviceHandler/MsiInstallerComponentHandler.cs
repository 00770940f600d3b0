/*
 * Installs and removes Windows Installer packages for one component at a time and reports their
 * progress. Install builds a property string from the component, the product configuration and
 * fixed defaults, runs the package through MsiHandler, and then deletes the unpacked folder.
 * Install and uninstall both reset the shared MsiSetExternalUi and attach a start handler to it.
 * On success or reboot-required they detach that handler and raise a final 100% completed event;
 * any other result writes the collected MSI log messages. External UI messages are relayed
 * unchanged through MsiProgressEvent, and disposing releases the external UI object.
 */
using System;
using JaldeMex.Installer.Engine.Component;
using JaldeMex.Installer.Logging;
using JaldeMex.Installer.Manifest.ValviliaPackage;
using JaldeMex.Installer.WindowsApi;
using JaldeMex.Installer.WindowsApi.WindowsApi;
using static JaldeMex.Installer.WindowsApi.WindowsApi.Msi;
using MsiError = JaldeMex.Installer.WindowsApi.WindowsApi.Msi.MSI_ERROR;
using InstallLevel = JaldeMex.Installer.WindowsApi.WindowsApi.Msi.INSTALLLEVEL;
using InstallState = JaldeMex.Installer.WindowsApi.WindowsApi.Msi.INSTALLSTATE;
using JaldeMex.Installer.Data.Structures;
using JaldeMex.Installer.Utilities;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Diagnostics;
using System.Globalization;
using JaldeMex.Installer.Environment;

namespace JaldeMex.Installer.Engine.MsiSeviceHandler
{
    using Environment = System.Environment;

    class MsiInstallerComponentHandler : IDisposable
    {
        /// <summary>
        /// Shared by every install and uninstall this instance runs; SetDefaultPropertyValues
        /// resets its state at the start of each run.
        /// </summary>
        private MsiSetExternalUi _msiSetExternalUi;
        private bool _disposed;

        public MsiInstallerComponentHandler()
        {
            // The external UI exists from construction, so progress relaying works before the
            // first install.
            InitializeMsiSetUi();
        }

        private void InitializeMsiSetUi()
        {
            _msiSetExternalUi = new MsiSetExternalUi();

            _msiSetExternalUi.MsiProgressEvent += _msiSetExternalUi_MsiProgressEvent;
        }

        /// <summary>
        /// Re-raises with the original sender, so subscribers see the external UI object as the
        /// source.
        /// </summary>
        private void _msiSetExternalUi_MsiProgressEvent(object sender, MsiProgressEventArgs e)
        {
            MsiProgressEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Built fresh on each access, always holding the same four shortcut properties set to "1";
        /// Install reads it twice per package.
        /// </summary>
        private InstallParameters InstallerParameters
        {
            get
            {
                InstallParameters returnValue = new InstallParameters();
                returnValue.Add("INSTALLSHORTCUT_DESKTOP", "1");
                returnValue.Add("INSTALLSHORTCUT_STARTMENU", "1");
                returnValue.Add("INSTALLSHORTCUT_STARTMENU_EN", "1");
                returnValue.Add("INSTALLSHORTCUT_QUICKLAUNCH", "1");

                return returnValue;
            }
        }

        #region Events

        /// <summary>
        /// Carries percentage progress tagged as Install or UnInstall, plus whether the action has
        /// completed.
        /// </summary>
        internal event EventHandler<InstallerProgressEventArgs> MsiInstallerProgressStartEvent;
        internal event EventHandler<MsiProgressEventArgs> MsiProgressEvent;

        #endregion

        #region MsiInstaller methods

        /// <summary>
        /// Installs msi
        /// </summary>
        /// <returns>The MSI result code.</returns>
        public MsiError Install(InstallerProductConfiguration configuration, ComponentInfo componentDto)
        {
            try
            {
                // Packages come from the "installer" subfolder of the unpacked component. The loop
                // returns after the first .msi, so only one package is installed, and a folder
                // with no .msi yields FunctionFailed.
                var dirInfo = new DirectoryInfo(Path.Combine(componentDto.UnpackedDirectoryPath, "installer"));
                var files = dirInfo.GetFiles("*.msi");

                foreach (var file in files)
                {
                    var installerParameters = componentDto.InstallerParameter ?? "";

                    if (InstallerParameters != null) installerParameters += InstallerParameters.ToString();

                    var setLanguages = "";
                    var space = " ";

                    // InstalledLanguages is a semicolon list of tags, and its first tag becomes
                    // the default language, written back into the configuration. Each tag is
                    // looked up in AvailableLanguages, where a missing tag makes First throw and
                    // the install fail as MsiInstallerException. Example: "de;en" sets
                    // DefaultLanguage to "de" and appends the values for de and en.
                    if (!string.IsNullOrEmpty(configuration.InstalledLanguages))
                    {
                        configuration.DefaultLanguage = configuration.InstalledLanguages.Split(new[] { ';' },
                            StringSplitOptions.RemoveEmptyEntries).First();
                        foreach (var tag in configuration.InstalledLanguages.Split(new[] { ';' },
                            StringSplitOptions.RemoveEmptyEntries))
                            setLanguages += space + configuration.AvailableLanguages.First(x => x.Key.Equals(tag)).Value;
                    }
                    else
                    {
                        // With no installed languages, the first available language becomes the
                        // default and every available language value is appended.
                        configuration.DefaultLanguage = configuration.AvailableLanguages.First().Key;
                        foreach (var language in configuration.AvailableLanguages)
                            setLanguages += space + language.Value;
                    }

                    setLanguages = setLanguages + space + "DEFAULTLANGUAGE=\"" + configuration.DefaultLanguage + "\"";

                    installerParameters = installerParameters + " " + setLanguages;

                    // INSTALLDIR is appended only when the component's own parameters do not
                    // already set it; x64 components get InstallDirX64 and all others
                    // InstallDirX86.
                    if (string.IsNullOrEmpty(componentDto.InstallerParameter) || !componentDto.InstallerParameter.Contains("INSTALLDIR"))
                    {
                        if (componentDto.Architecture != null && string.Equals(componentDto.Architecture, "x64"))
                            installerParameters = installerParameters + " INSTALLDIR=\"" + configuration.InstallDirX64 +
                                                  "\"";
                        else
                            installerParameters = installerParameters + " INSTALLDIR=\"" + configuration.InstallDirX86 +
                                                  "\"";
                    }

                    installerParameters = installerParameters + " CUSTOMINSTALLATIONFOLDER=\"" + configuration.CustomInstallFolder + "\"";

                    // A transform is chosen by parsing each .mst file name as a numeric culture
                    // identifier and matching its two-letter ISO language to the default language,
                    // ignoring case. Names that fail to parse are logged and skipped, and only the
                    // file name of a match is passed on.
                    var mstfilePath = string.Empty;
                    if (file.Directory != null)
                        foreach (var mst in file.Directory.GetFiles("*.mst"))
                            try
                            {
                                if (!string.Equals(
                                    new CultureInfo(int.Parse(Path.GetFileNameWithoutExtension(mst.FullName)))
                                        .TwoLetterISOLanguageName, configuration.DefaultLanguage,
                                    StringComparison.CurrentCultureIgnoreCase)) continue;

                                mstfilePath = Path.GetFileName(mst.FullName);
                                break;
                            }
                            catch (Exception transformEx)
                            {
                                UpdateLog.Error(transformEx.Message + "\n" + transformEx.StackTrace);
                            }
                    
                    if (!string.IsNullOrEmpty(mstfilePath))
                        installerParameters = installerParameters + " TRANSFORMS=\"" + mstfilePath + "\"";

                    // Standard Windows Installer properties turn off rollback, enable fast-install
                    // mode and suppress reboots, so a needed restart shows only in the result
                    // code.
                    installerParameters = installerParameters + " DISABLEROLLBACK=\"1\" MSIFASTINSTALL=\"1\"";
                    installerParameters = installerParameters + " REBOOT=\"ReallySuppress\"";

#pragma warning disable S1854, S1481, S1905, S1764, S4487
                    // On 64-bit Windows, ProgramW6432 names the native Program Files folder even
                    // from a 32-bit process; SpecialFolders supplies a fallback if the variable is
                    // missing.
                    var is64BitSystem = Environment.Is64BitOperatingSystem;
                    var pfVariableName = is64BitSystem ? "ProgramW6432" : "ProgramFiles";
                    var pfFolder = Environment.GetEnvironmentVariable(pfVariableName) ?? SpecialFolders.ProgramFilesPath.FullName;
#pragma warning restore S1854, S1481, S1905, S1764, S4487
                    // Placeholders left in the parameter string are replaced with concrete paths
                    // before the package runs.
                    installerParameters = installerParameters.Replace("[ProgramFilesFolder]",  Path.Combine(configuration.InstallationDriveAdditionalComponents ?? Path.GetPathRoot(SpecialFolders.SystemPath.FullName), pfFolder));
                    installerParameters = installerParameters.Replace("%ProgramFiles%", Path.Combine(configuration.InstallationDriveAdditionalComponents ?? Path.GetPathRoot(SpecialFolders.SystemPath.FullName), pfFolder));
                    installerParameters = installerParameters.Replace("%ALLUSERSPROFILE%", Environment.GetEnvironmentVariable("ALLUSERSPROFILE"));
                    installerParameters = installerParameters.Replace("%OnlineHelpDownloadPath%", configuration.OnlineHelpDownloadPath);
                    UpdateLog.Info("install parameter: " + installerParameters);

                    var returnValue = InstallMsi(file.FullName, installerParameters);

                    // The unpacked folder is deleted after the run, whatever the result.
                    Utility.DeleteDirectory(componentDto.UnpackedDirectoryPath);

                    // Success and reboot-required both count as success; only then is the start
                    // handler detached and the final completed event raised directly.
                    if (returnValue == MsiError.SuccessCompletion || returnValue == MsiError.ErrorSuccessRebootRequired)
                    {
                        _msiSetExternalUi.MsiInstallerProgressStartEvent -=
                            RaiseInstallProcessStartedEvent;
                        RaiseInstallProcessStartedEvent(this, new MsiEventArgs(100, true));
                    }
                    else
                        UpdateLog.WriteMsiLog(_msiSetExternalUi.TempMsiLogMessages, componentDto.Label);
                    return returnValue;
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                // Any exception, including a failed language lookup, is logged and rethrown
                // wrapped with FunctionFailed.
                throw new MsiInstallerException(MsiError.FunctionFailed, ex);
            }

            return MsiError.FunctionFailed;
        }

        public MsiError Uninstall(IComponentInfo component, string installerParameters)
        {
            return UnInstallMsi(component, installerParameters);
        }

        /// <summary>
        /// Resets the external UI state and attaches the install-tagged handler before the run, so
        /// progress reported during it is forwarded as Install.
        /// </summary>
        private MsiError InstallMsi(string msiFileName, string installerParameters)
        {
            _msiSetExternalUi.SetDefaultPropertyValues();
            _msiSetExternalUi.MsiInstallerProgressStartEvent += RaiseInstallProcessStartedEvent;
            return MsiHandler.InstallMsi(msiFileName, installerParameters, _msiSetExternalUi.InstallUiHandlerRecordProperty);
        }        

        private void RaiseInstallProcessStartedEvent(object sender, MsiEventArgs e)
        {
            MsiInstallerProgressStartEvent?.Invoke(sender, new InstallerProgressEventArgs(e.Progress, Utilities.InstallerAction.Install, e.IsActionCompleted));
        }

        #endregion MsiInstaller methods

        #region private methods        

        /// <summary>
        /// Follows the same flow as install but tags progress as UnInstall. A specific USB service
        /// is stopped first, and older versions of the component matched by name are removed
        /// through msiexec instead of MsiHandler.
        /// </summary>
        internal MsiError UnInstallMsi(IComponentInfo component, string installParameters = null)
        {
            _msiSetExternalUi.SetDefaultPropertyValues();
            _msiSetExternalUi.MsiInstallerProgressStartEvent += RaiseUninstallProcessStartedEvent;

            var returnValue = MsiError.FunctionFailed;
            StopMorphoSmartUsbService(component);
            // The version check parses MsiVersionString outside the try below, and only when the
            // name matches, so a malformed version throws to the caller.
            if (IsMotionSizerComponent(component))
            {
                try
                {
                    // UnInstallMotionSizer rethrows its exceptions; here they are logged and
                    // turned into FunctionFailed.
                    returnValue = UnInstallMotionSizer(component.ProductCode);
                }
                catch (Exception ex)
                {
                    UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                    return MsiError.FunctionFailed;
                }
            }
            else
                returnValue = MsiHandler.UnInstallMsi(component.ProductCode, InstallLevel.Maximum, InstallState.Absent, _msiSetExternalUi.InstallUiHandlerRecordProperty, installParameters);

            if (returnValue == MsiError.SuccessCompletion || returnValue == MsiError.ErrorSuccessRebootRequired)
            {
                _msiSetExternalUi.MsiInstallerProgressStartEvent -= RaiseUninstallProcessStartedEvent;
                RaiseUninstallProcessStartedEvent(this, new MsiEventArgs(100, true));
            }
            else
                UpdateLog.WriteMsiLog(_msiSetExternalUi.TempMsiLogMessages, component.Label);

            return returnValue;
        }

        private void StopMorphoSmartUsbService(IComponentInfo component)
        {
            try
            {
                // Acts only for one exact pair of upgrade and product codes. It stops the named
                // service, waits up to 30 seconds for it to stop, then kills any leftover
                // processes by name; every error, including a wait timeout, is logged and
                // swallowed so the uninstall still goes ahead.
                if (component.UpgradeCode.Equals("{87CD873C-94B2-43F9-B22E-9290C99B2CCF}") &&
                    component.ProductCode.Equals("{C667C132-A673-4FB9-A55A-1A9A596A6CFE}"))
                {
                    ServiceController serviceController = new ServiceController("MSO_SpUsb_Service");
                    UpdateLog.Info("Stopping: " + serviceController.ServiceName);
                    serviceController.Stop();
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    foreach (var process in Process.GetProcessesByName("Serv_SpUsb"))
                    {
                        UpdateLog.Info("Killing: " + process.ProcessName);
                        process.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
            }
        }

        private bool IsMotionSizerComponent(IComponentInfo component)
        {
            return component.Name == "Motion Sizer" && IsOlderVersionMotionSizerComponent(component);
        }

        private bool IsOlderVersionMotionSizerComponent(IComponentInfo component)
        {
            // Example: "4.2.1" gives major 4 and true, while "5.0" gives false; a null or
            // malformed string throws.
            var msiVersion = new System.Version(component.MsiVersionString);
            if (msiVersion.Major <= 4)
            {
                return true;
            }
            return false;
        }

        private MsiError UnInstallMotionSizer(string productCode)
        {
            try
            {
                Guid parsedProductCode;
                // Checking that the code parses as a GUID keeps other text out of the msiexec
                // arguments; the "B" format writes it back in braces.
                if (!Guid.TryParse(productCode, out parsedProductCode))
                {
                    UpdateLog.Error("Invalid product code: " + productCode);
                    return MsiError.FunctionFailed;
                }

                Process unInstallMotionSizer = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                unInstallMotionSizer.StartInfo = startInfo;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardError = true;
                startInfo.FileName = "msiexec.exe";
                // /x uninstalls the given product and /qb shows only a basic progress UI.
                const string argument = "/x {0} /qb";
                startInfo.Arguments = string.Format(argument, parsedProductCode.ToString("B"));
                unInstallMotionSizer.Start();
                // Blocks until msiexec exits.
                unInstallMotionSizer.WaitForExit();

                // msiexec exits with the Windows Installer error code of the uninstall.
                return (MsiError)unInstallMotionSizer.ExitCode;
            }
            catch (Exception ex)
            {
                UpdateLog.Error(ex.Message + "\n" + ex.StackTrace);
                throw;
            }
        }

        private void RaiseUninstallProcessStartedEvent(object sender, MsiEventArgs e)
        {
            MsiInstallerProgressStartEvent?.Invoke(sender, new InstallerProgressEventArgs(e.Progress, Utilities.InstallerAction.UnInstall, e.IsActionCompleted));
        }

        private void ReleaseUnmanagedResources()
        {
        }

        /// <summary>
        /// Releases the external UI once; the _disposed flag turns repeated calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            ReleaseUnmanagedResources();
            if (disposing && !_disposed)
            {

                _msiSetExternalUi?.Dispose();

                _disposed = true;
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        #endregion
    }
}
