/*
 * Declares the Windows Installer functions in msi.dll for platform invoke, with the constants,
 * enums, callback delegates and error-text table their arguments and results use. To read a
 * package, a caller opens it with MsiOpenPackageEx, queries MSI_PROPERTY names through
 * MsiGetProperty on the returned handle, and releases that handle with MsiCloseHandle. Installed
 * products are found by upgrade code with MsiEnumRelatedProducts and then read through
 * MsiGetProductInfo using ProductInfoProperties names. Installs and removals go through
 * MsiInstallProduct or MsiConfigureProduct, while messages reach managed code through delegates
 * registered with MsiSetExternalUI or MsiSetExternalUIRecord, filtered by INSTALLOGMODE bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace JaldeMex.Installer.WindowsApi.WindowsApi
{
    /// <summary>
    /// Holds every declaration as a nested member, so callers reach them as Msi.NativeMethods,
    /// Msi.MSI_ERROR and so on; it has no instance state.
    /// </summary>
    public static class Msi
    {
        /// <summary>
        /// Names of entries in a package's Property table, passed as szName to MsiGetProperty on a
        /// handle from MsiOpenPackageEx. They are static readonly rather than const, so they cannot
        /// appear in switch case labels or attribute arguments.
        /// </summary>
        public static class MSI_PROPERTY
        {
            public static readonly string PRODUCT_VERSION = "ProductVersion";
            public static readonly string PRODUCT_NAME = "ProductName";
            public static readonly string PRODUCT_CODE = "ProductCode";
            public static readonly string UPGRADE_CODE = "UpgradeCode";
        }

        /// <summary>
        /// Each extern calls straight into the installer library with no managed wrapper, so
        /// callers check the returned code themselves and size every StringBuilder before the call.
        /// Declarations naming "Msi" and those naming "msi.dll" load the same library, because the
        /// runtime appends the .dll extension when it searches.
        /// </summary>
        public static class NativeMethods
        {
            /// <summary>
            /// Equal to int.MinValue; MsiRecordGetInteger returns it when a field is null or not an
            /// integer, so compare against it before using the number.
            /// </summary>
            public const int MSI_NULL_INTEGER = -2147483648;

            /// <summary>
            /// Installs a handler that receives each message as a record handle instead of
            /// formatted text. dwMessageFilter picks which message types reach it, and the previous
            /// handler comes back through ppuiPrevHandler so it can be restored later. The delegate
            /// must stay referenced from managed code while it is registered, because the garbage
            /// collector cannot see the native pointer and could otherwise collect the delegate
            /// while the installer still calls it.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiSetExternalUIRecord")]
            public static extern MSI_ERROR MsiSetExternalUIRecord(
                        InstallUiHandlerRecord puiHandler,
                        INSTALLOGMODE dwMessageFilter,
                        IntPtr pvContext,
                        out InstallUiHandlerRecord ppuiPrevHandler);

            /// <summary>
            /// Text-based counterpart of MsiSetExternalUIRecord; it returns the previously
            /// installed handler directly instead of through an out parameter. The same lifetime
            /// rule applies: keep the passed delegate in a field until the previous handler has
            /// been set back.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiSetExternalUI")]
            public static extern InstallUIHandler MsiSetExternalUI(
                        InstallUIHandler handler,
                        INSTALLOGMODE messageFilter,
                        IntPtr context);

            /// <summary>
            /// Sets the installer's own dialog level for later installs in this process and returns
            /// the level in force before. Passing IntPtr.Zero for phWnd leaves the owner window
            /// unchanged.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiSetInternalUI")]
            public static extern INSTALLUILEVEL MsiSetInternalUI(
                        INSTALLUILEVEL dwUILevel,
                        IntPtr phWnd);

            /// <summary>
            /// Reads one property of an installed or advertised product, named by its product code
            /// GUID string, into valueBuf. On entry len is the buffer capacity in characters. If
            /// the value does not fit, the call returns ERROR_MORE_DATA (234) and sets len to the
            /// needed length without the terminating null, so the caller grows the buffer to len +
            /// 1 and calls again. For example, a 20-character value with len 10 returns 234 and len
            /// 20, then succeeds with capacity 21.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiGetProductInfo", CharSet = CharSet.Unicode)]
            public static extern int MsiGetProductInfo(
                        string product,
                        string property,
                        [Out] StringBuilder valueBuf,
                        ref int len);

            /// <summary>
            /// Enumerates products sharing an upgrade code. Call with iIndex 0, 1, 2 and so on,
            /// each success filling sbProductCode, until the result is ERROR_NO_MORE_ITEMS (259).
            /// The buffer must hold a braced GUID plus its terminator, 39 characters. The result is
            /// a raw uint, so compare it against a cast MSI_ERROR value.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiEnumRelatedProducts", CharSet = CharSet.Unicode)]
            public static extern uint MsiEnumRelatedProducts(
                       string strUpgradeCode,
                       uint reserved,
                       uint iIndex,
                       [Out] StringBuilder sbProductCode);

            /// <summary>
            /// Walks all products known to the installer by raising iProductIndex from 0, with the
            /// same end code and 39-character buffer as MsiEnumRelatedProducts. SetLastError makes
            /// the runtime keep the thread's last Win32 error for Marshal.GetLastWin32Error; the
            /// return value already carries the result code.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiEnumProducts", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int MsiEnumProducts(
                        int iProductIndex, 
                        StringBuilder lpProductBuf);

            /// <summary>
            /// Reads a property from the session or package handle that MsiOpenPackageEx filled in.
            /// pchValueBuf follows the MsiGetProductInfo rule: it is the capacity on entry, and on
            /// ERROR_MORE_DATA it becomes the needed length without the null.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiGetProperty", CharSet = CharSet.Unicode)]
            public static extern int MsiGetProperty(
                        int hInstall, 
                        string szName,
                        [Out] StringBuilder szValueBuf,
                        ref int pchValueBuf);

            /// <summary>
            /// Expands the template in field 0 of hRecord into szResultBuf, substituting the other
            /// fields. With hInstall set to IntPtr.Zero it formats without a session, so only
            /// record fields are substituted and properties are not. pcchResultBuf follows the same
            /// capacity-in, needed-length-out rule.
            /// </summary>
            [DllImport("Msi", EntryPoint="MsiFormatRecord", CharSet=CharSet.Unicode)]
            public static extern MSI_ERROR MsiFormatRecord(
                            IntPtr hInstall, 
                            IntPtr hRecord, 
                            StringBuilder szResultBuf, 
                            ref uint pcchResultBuf);

            /// <summary>
            /// Copies field iField of a record, such as one handed to an InstallUiHandlerRecord
            /// callback, as text. Field 0 holds the template and data fields start at 1. Buffer
            /// sizing is as in MsiFormatRecord.
            /// </summary>
            [DllImport("Msi", EntryPoint = "MsiRecordGetString", CharSet = CharSet.Unicode)]
            public static extern MSI_ERROR MsiRecordGetString(
                            IntPtr hRecord, 
                            uint iField, 
                            StringBuilder szValueBuf, 
                            ref uint pcchValueBuf);

            /// <summary>
            /// Returns the field as an integer, or MSI_NULL_INTEGER when it is null or not numeric;
            /// there is no separate error code to check.
            /// </summary>
            [DllImport("Msi", EntryPoint = "MsiRecordGetInteger")]
            public static extern int MsiRecordGetInteger(  
                            IntPtr hRecord, 
                            uint iField ); 

            /// <summary>
            /// Returns the highest data field index. Fields run from 1 to this count inclusive,
            /// with field 0 outside the count, so a count of 3 means reading indexes 1, 2 and 3.
            /// </summary>
            [DllImport("Msi", EntryPoint = "MsiRecordGetFieldCount")]
            public static extern uint MsiRecordGetFieldCount(  
                            IntPtr hRecord 
           ); 

            /// <summary>
            /// Opens a package file and writes a handle into hProduct, which MsiGetProperty then
            /// reads from; the handle stays open until passed to MsiCloseHandle.
            /// MSIOPENPACKAGEFLAGS_IGNOREMACHINESTATE opens it without regard to the machine's
            /// current install state.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiOpenPackageEx", CharSet = CharSet.Unicode)]
            public static extern uint MsiOpenPackageEx(
                            string szDatabasePath, 
                            MSIOPENPACKAGEFLAGS dwOptions, 
                            ref int hProduct);

            /// <summary>
            /// Installs, or for an installed product reconfigures, the package at szPackagePath.
            /// szCommandLine carries space-separated PROPERTY=value pairs such as REMOVE=ALL. The
            /// user interface is whatever MsiSetInternalUI and any external handler set earlier, so
            /// those calls must come first.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiInstallProduct", CharSet = CharSet.Unicode)]
            public static extern uint MsiInstallProduct(
                            string szPackagePath, 
                            string szCommandLine);

            /// <summary>
            /// Changes the installed state of a product named by its product code;
            /// INSTALLLEVEL_DEFAULT with INSTALLSTATE_ABSENT removes it.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiConfigureProduct", CharSet = CharSet.Unicode)]
            public static extern uint MsiConfigureProduct(
                            string product, 
                            INSTALLLEVEL iInstallLevel, 
                            INSTALLSTATE eInstallState);

            /// <summary>
            /// Works like MsiConfigureProduct but also applies property settings from
            /// szCommandLine, in the PROPERTY=value form MsiInstallProduct takes.
            /// </summary>
            [DllImport("msi.dll", EntryPoint = "MsiConfigureProductEx", CharSet = CharSet.Unicode)]
            public static extern uint MsiConfigureProductEx(
                            string product, 
                            INSTALLLEVEL iInstallLevel, 
                            INSTALLSTATE eInstallState, 
                            string szCommandLine);

            /// <summary>
            /// Releases an installer handle, including the one from MsiOpenPackageEx; it takes int,
            /// matching how that handle is declared there.
            /// </summary>
            [DllImport("msi.dll", ExactSpelling = true, EntryPoint = "MsiCloseHandle", CharSet = CharSet.Unicode)]
            public static extern uint MsiCloseHandle(int hAny);

            #region Error codes
            /// <summary>
            /// Maps a result code to text for display or logging; the first four entries hold only
            /// the constant's name. For a code without an entry, such as
            /// ERROR_SUCCESS_REBOOT_REQUIRED (3010) or a number outside the enum, the indexer
            /// throws KeyNotFoundException, so use TryGetValue and fall back to the number. Results
            /// declared as uint or int must be cast to MSI_ERROR first.
            /// </summary>
            public static Dictionary<MSI_ERROR, string> MsiErrorText = new Dictionary<MSI_ERROR, string>() {
                { MSI_ERROR.ERROR_SUCCESS, "ERROR_SUCCESS" },
                { MSI_ERROR.ERROR_MORE_DATA, "ERROR_MORE_DATA" },
                { MSI_ERROR.ERROR_NO_MORE_ITEMS, "ERROR_NO_MORE_ITEMS" },
                { MSI_ERROR.ERROR_INVALID_PARAMETER, "ERROR_INVALID_PARAMETER" },
                { MSI_ERROR.ERROR_ALREADY_INITIALIZED, "The installer is already initialized" },
                { MSI_ERROR.ERROR_INSTALL_SERVICE_FAILURE, "The Windows Installer Service could not be accessed. This can occur if the Windows Installer is not correctly installed. Contact your support personnel for assistance." },
                { MSI_ERROR.ERROR_INSTALL_USEREXIT, "User cancel installation." },
                { MSI_ERROR.ERROR_INSTALL_FAILURE, "Fatal error during installation." },
                { MSI_ERROR.ERROR_INSTALL_SUSPEND, "Installation suspended, incomplete." },
                { MSI_ERROR.ERROR_UNKNOWN_PRODUCT, "This action is only valid for products that are currently installed." },
                { MSI_ERROR.ERROR_UNKNOWN_FEATURE, "Feature ID not registered." },
                { MSI_ERROR.ERROR_UNKNOWN_COMPONENT, "Component ID not registered." },
                { MSI_ERROR.ERROR_UNKNOWN_PROPERTY, "Unknown property." },
                { MSI_ERROR.ERROR_INVALID_HANDLE_STATE, "Handle is in an invalid state." },
                { MSI_ERROR.ERROR_BAD_CONFIGURATION, "The configuration data for this product is corrupt.  Contact your support personnel." },
                { MSI_ERROR.ERROR_INDEX_ABSENT, "Component qualifier not present." },
                { MSI_ERROR.ERROR_INSTALL_SOURCE_ABSENT, "The installation source for this product is not available.  Verify that the source exists and that you can access it." },
                { MSI_ERROR.ERROR_INSTALL_PACKAGE_VERSION, "This installation package cannot be installed by the Windows Installer service.  You must install a Windows service pack that contains a newer version of the Windows Installer service." },
                { MSI_ERROR.ERROR_PRODUCT_UNINSTALLED, "Product is uninstalled." },
                { MSI_ERROR.ERROR_BAD_QUERY_SYNTAX, "SQL query syntax invalid or unsupported." },
                { MSI_ERROR.ERROR_INVALID_FIELD, "Record field does not exist." },
                { MSI_ERROR.ERROR_INSTALL_ALREADY_RUNNING, "Another program is being installed. Please wait until that installation is complete, and then try installing this software again." },
                { MSI_ERROR.ERROR_INSTALL_PACKAGE_OPEN_FAILED, "This installation package could not be opened.  Verify that the package exists and that you can access it, or contact the application vendor to verify that this is a valid Windows Installer package." },
                { MSI_ERROR.ERROR_INSTALL_PACKAGE_INVALID, "This installation package could not be opened.  Contact the application vendor to verify that this is a valid Windows Installer package." },
                { MSI_ERROR.ERROR_INSTALL_UI_FAILURE, "There was an error starting the Windows Installer service user interface.  Contact your support personnel." },
                { MSI_ERROR.ERROR_INSTALL_LOG_FAILURE, "Error opening installation log file.  Verify that the specified log file location exists and is writable." },
                { MSI_ERROR.ERROR_INSTALL_LANGUAGE_UNSUPPORTED, "This language of this installation package is not supported by your system." },
                { MSI_ERROR.ERROR_INSTALL_TRANSFORM_FAILURE, "Error applying transforms.  Verify that the specified transform paths are valid." },
                { MSI_ERROR.ERROR_INSTALL_PACKAGE_REJECTED, "The system administrator has set policies to prevent this installation." },
                { MSI_ERROR.ERROR_FUNCTION_NOT_CALLED, "Function could not be executed." },
                { MSI_ERROR.ERROR_FUNCTION_FAILED, "Function failed during execution." },
                { MSI_ERROR.ERROR_INVALID_TABLE, "Invalid or unknown table specified." },
                { MSI_ERROR.ERROR_DATATYPE_MISMATCH, "Data supplied is of wrong type." },
                { MSI_ERROR.ERROR_UNSUPPORTED_TYPE, "Data of this type is not supported." },
                { MSI_ERROR.ERROR_CREATE_FAILED, "The Windows Installer service failed to start.  Contact your support personnel." },
                { MSI_ERROR.ERROR_INSTALL_TEMP_UNWRITABLE, "The Temp folder is on a drive that is full or is inaccessible. Free up space on the drive or verify that you have write permission on the Temp folder." },
                { MSI_ERROR.ERROR_INSTALL_PLATFORM_UNSUPPORTED, "This installation package is not supported by this processor type. Contact your product vendor." },
                { MSI_ERROR.ERROR_INSTALL_NOTUSED, "Component not used on this machine" },
                { MSI_ERROR.ERROR_PATCH_PACKAGE_OPEN_FAILED, "This patch package could not be opened.  Verify that the patch package exists and that you can access it, or contact the application vendor to verify that this is a valid Windows Installer patch package." },
                { MSI_ERROR.ERROR_PATCH_PACKAGE_INVALID, "This patch package could not be opened.  Contact the application vendor to verify that this is a valid Windows Installer patch package." },
                { MSI_ERROR.ERROR_PATCH_PACKAGE_UNSUPPORTED, "This patch package cannot be processed by the Windows Installer service.  You must install a Windows service pack that contains a newer version of the Windows Installer service." },
                { MSI_ERROR.ERROR_PRODUCT_VERSION, "Another version of this product is already installed.  Installation of this version cannot continue.  To configure or remove the existing version of this product, use Add/Remove Programs on the Control Panel." },
                { MSI_ERROR.ERROR_INVALID_COMMAND_LINE, "Invalid command line argument.  Consult the Windows Installer SDK for detailed command line help." },
                { MSI_ERROR.ERROR_INSTALL_REMOTE_DISALLOWED, "Only administrators have permission to add, remove, or configure server software during a Terminal services remote session. If you want to install or configure software on the server, contact your network administrator." },
                { MSI_ERROR.ERROR_SUCCESS_REBOOT_INITIATED, "The requested operation completed successfully.  The system will be restarted so the changes can take effect." },
                { MSI_ERROR.ERROR_PATCH_TARGET_NOT_FOUND, "The upgrade patch cannot be installed by the Windows Installer service because the program to be upgraded may be missing, or the upgrade patch may update a different version of the program. Verify that the program to be upgraded exists on your computer and that you have the correct upgrade patch." },
                { MSI_ERROR.ERROR_PATCH_PACKAGE_REJECTED, "The patch package is not permitted by software restriction policy." },
                { MSI_ERROR.ERROR_INSTALL_TRANSFORM_REJECTED, "One or more customizations are not permitted by software restriction policy." },
                { MSI_ERROR.ERROR_INSTALL_REMOTE_PROHIBITED, "The Windows Installer does not permit installation from a Remote Desktop Connection." },
                { MSI_ERROR.ERROR_PATCH_REMOVAL_UNSUPPORTED, "Uninstallation of the patch package is not supported." },
                { MSI_ERROR.ERROR_UNKNOWN_PATCH, "The patch is not applied to this product." },
                { MSI_ERROR.ERROR_PATCH_NO_SEQUENCE, "No valid sequence could be found for the set of patches." },
                { MSI_ERROR.ERROR_PATCH_REMOVAL_DISALLOWED, "Patch removal was disallowed by policy." },
                { MSI_ERROR.ERROR_INVALID_PATCH_XML, "The XML patch data is invalid." },
                { MSI_ERROR.ERROR_PATCH_MANAGED_ADVERTISED_PRODUCT, "Windows Installer does not permit patching of managed advertised products. At least one feature of the product must be installed before applying the patch." },
                { MSI_ERROR.ERROR_INSTALL_SERVICE_SAFEBOOT, "The Windows Installer service is not accessible in Safe Mode. Please try again when your computer is not in Safe Mode or you can use System Restore to return your machine to a previous good state." },
                { MSI_ERROR.ERROR_ROLLBACK_DISABLED, "Multi-package transaction cannot be run when rollback is disabled." }
            };
            #endregion
        }

        /// <summary>
        /// Message types passed to UI handlers, each in the top byte, so value &gt;&gt; 24 gives a
        /// small index: 0x0A000000 &gt;&gt; 24 = 10 for progress. A handler's MessageType also
        /// carries button and icon bits in the lower bytes, so mask it with 0xFF000000 before
        /// comparing with these members.
        /// </summary>
        public enum INSTALLMESSAGE
        {
            /// <summary>
            /// FATALEXIT is 0, so it cannot be tested as a bit; compare the masked type for
            /// equality instead.
            /// </summary>
            INSTALLMESSAGE_FATALEXIT = 0x00000000, //0L,
            INSTALLMESSAGE_ERROR = 0x01000000,//0x01000000L,
            INSTALLMESSAGE_WARNING = 0x02000000, //0x02000000L,
            INSTALLMESSAGE_USER = 0x03000000,//0x03000000L,
            INSTALLMESSAGE_INFO = 0x04000000,//0x04000000L,
            INSTALLMESSAGE_FILESINUSE = 0x05000000,//0x05000000L,
            INSTALLMESSAGE_RESOLVESOURCE = 0x06000000,//0x06000000L,
            INSTALLMESSAGE_OUTOFDISKSPACE = 0x07000000,//0x07000000L,
            INSTALLMESSAGE_ACTIONSTART = 0x08000000,//0x08000000L,
            INSTALLMESSAGE_ACTIONDATA = 0x09000000,//0x09000000L,
            INSTALLMESSAGE_PROGRESS = 0x0A000000,//0x0A000000L,
            INSTALLMESSAGE_COMMONDATA = 0x0B000000,//0x0B000000L,
            INSTALLMESSAGE_INITIALIZE = 0x0C000000,//0x0C000000L,
            INSTALLMESSAGE_TERMINATE = 0x0D000000,//0x0D000000L,
            INSTALLMESSAGE_SHOWDIALOG = 0x0E000000,//0x0E000000L,
            INSTALLMESSAGE_PERFORMANCE = 0x0F000000,//0x0F000000L,
            /// <summary>
            /// Values jump from index 15 to 25 (0x19); a cast of types 16 to 24 yields an unnamed
            /// enum value.
            /// </summary>
            INSTALLMESSAGE_RMFILESINUSE = 0x19000000,//0x19000000L,
            INSTALLMESSAGE_INSTALLSTART = 0x1A000000,//0x1A000000L,
            INSTALLMESSAGE_INSTALLEND = 0x1B000000,//0x1B000000L,
            // The names the installer engine uses for the same values.
            FatalExit = INSTALLMESSAGE_FATALEXIT, Error = INSTALLMESSAGE_ERROR, Warning = INSTALLMESSAGE_WARNING,
            /// <summary>
            /// Each alias here and on the line above equals its INSTALLMESSAGE_ member, so
            /// Enum.ToString may print either name for one value, with no defined rule for which.
            /// </summary>
            User = INSTALLMESSAGE_USER, Info = INSTALLMESSAGE_INFO, FilesInUse = INSTALLMESSAGE_FILESINUSE,
            ResolveSource = INSTALLMESSAGE_RESOLVESOURCE, OutOfDiskSpace = INSTALLMESSAGE_OUTOFDISKSPACE,
            ActionStart = INSTALLMESSAGE_ACTIONSTART, ActionData = INSTALLMESSAGE_ACTIONDATA, Progress = INSTALLMESSAGE_PROGRESS,
            CommonData = INSTALLMESSAGE_COMMONDATA, Initialize = INSTALLMESSAGE_INITIALIZE, Terminate = INSTALLMESSAGE_TERMINATE,
            ShowDialog = INSTALLMESSAGE_SHOWDIALOG, RmFilesInUse = INSTALLMESSAGE_RMFILESINUSE,
        }

        /// <summary>
        /// Filter bits for the external UI functions. Each member is 1 shifted left by the top-byte
        /// index of an INSTALLMESSAGE type, and a handler receives a type only when its bit is set.
        /// ERROR becomes 1 &lt;&lt; 1 = 2 and INSTALLEND 1 &lt;&lt; 27 = 0x08000000; combine them
        /// with |.
        /// </summary>
        [Flags]
        public enum INSTALLOGMODE
        {
            /// <summary>
            /// FATALEXIT has index 0, so its bit is 1 &lt;&lt; 0 = 1, not 0, and it can be selected
            /// like any other type.
            /// </summary>
            INSTALLOGMODE_FATALEXIT = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_FATALEXIT >> 24)), //0
            INSTALLOGMODE_ERROR = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_ERROR >> 24)),//1
            INSTALLOGMODE_WARNING = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_WARNING >> 24)), //2
            INSTALLOGMODE_USER = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_USER >> 24)),//3
            INSTALLOGMODE_INFO = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_INFO >> 24)),//4
            INSTALLOGMODE_RESOLVESOURCE = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_RESOLVESOURCE >> 24)),//6
            INSTALLOGMODE_OUTOFDISKSPACE = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_OUTOFDISKSPACE >> 24)),//7
            INSTALLOGMODE_ACTIONSTART = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_ACTIONSTART >> 24)),//8
            INSTALLOGMODE_ACTIONDATA = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_ACTIONDATA >> 24)),//9
            INSTALLOGMODE_COMMONDATA = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_COMMONDATA >> 24)),//11
            /// <summary>
            /// PROPERTYDUMP reuses the progress index 10, and VERBOSE, EXTRADEBUG and
            /// LOGONLYONERROR reuse 12 to 14, matching INITIALIZE, TERMINATE and SHOWDIALOG below.
            /// Setting PROPERTYDUMP therefore also selects progress messages, both being 0x400.
            /// </summary>
            INSTALLOGMODE_PROPERTYDUMP = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_PROGRESS >> 24)), //10
            INSTALLOGMODE_VERBOSE = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_INITIALIZE >> 24)),//12
            INSTALLOGMODE_EXTRADEBUG = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_TERMINATE >> 24)), //13
            INSTALLOGMODE_LOGONLYONERROR = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_SHOWDIALOG >> 24)), //14
            INSTALLOGMODE_LOGPERFORMANCE = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_PERFORMANCE >> 24)),//15
            INSTALLOGMODE_PROGRESS = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_PROGRESS >> 24)), //10
            INSTALLOGMODE_INITIALIZE = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_INITIALIZE >> 24)),//12
            INSTALLOGMODE_TERMINATE = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_TERMINATE >> 24)), //13
            INSTALLOGMODE_SHOWDIALOG = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_SHOWDIALOG >> 24)), //14
            /// <summary>
            /// FILESINUSE (index 5) stands apart from the ordered list but still gets bit 1
            /// &lt;&lt; 5 = 0x20.
            /// </summary>
            INSTALLOGMODE_FILESINUSE = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_FILESINUSE >> 24)),
            INSTALLOGMODE_RMFILESINUSE = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_RMFILESINUSE >> 24)),
            INSTALLOGMODE_INSTALLSTART = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_INSTALLSTART >> 24)),
            /// <summary>
            /// The highest index used is 27, so every bit fits in a positive int.
            /// </summary>
            INSTALLOGMODE_INSTALLEND = (1 << ((int)INSTALLMESSAGE.INSTALLMESSAGE_INSTALLEND >> 24)),
        }

        /// <summary>
        /// Feature and product states. The negative members are outcomes that queries report, such
        /// as a bad argument or missing source. ABSENT removes a product when passed to
        /// MsiConfigureProduct or MsiConfigureProductEx.
        /// </summary>
        public enum INSTALLSTATE : int
        {
            INSTALLSTATE_NOTUSED = -7,
            INSTALLSTATE_BADCONFIG = -6,
            INSTALLSTATE_INCOMPLETE = -5,
            INSTALLSTATE_SOURCEABSENT = -4,
            INSTALLSTATE_MOREDATA = -3,
            INSTALLSTATE_INVALIDARG = -2,
            INSTALLSTATE_UNKNOWN = -1,
            INSTALLSTATE_BROKEN = 0,
            INSTALLSTATE_ADVERTISED = 1,
            INSTALLSTATE_ABSENT = 2,
            INSTALLSTATE_LOCAL = 3,
            INSTALLSTATE_SOURCE = 4,
            INSTALLSTATE_DEFAULT = 5,
            Absent = INSTALLSTATE_ABSENT, // the installer engine's name
        }

        /// <summary>
        /// Levels 0 to 5 occupy the low bits, and the hex members are modifiers joined to one level
        /// with |, even without [Flags]: BASIC | PROGRESSONLY is 3 | 0x40 = 0x43. NOCHANGE (0)
        /// tells MsiSetInternalUI to keep the current level.
        /// </summary>
        public enum INSTALLUILEVEL : int
        {
            INSTALLUILEVEL_NOCHANGE = 0,
            INSTALLUILEVEL_DEFAULT = 1,
            INSTALLUILEVEL_NONE = 2,
            INSTALLUILEVEL_BASIC = 3,
            INSTALLUILEVEL_REDUCED = 4,
            INSTALLUILEVEL_FULL = 5,
            INSTALLUILEVEL_ENDDIALOG = 0x0080,
            INSTALLUILEVEL_PROGRESSONLY = 0x0040,
            INSTALLUILEVEL_HIDECANCEL = 0x0020,
            INSTALLUILEVEL_SOURCERESONLY = 0x0100,
            INSTALLUILEVEL_UACONLY = 0x0200,
            Reduced = INSTALLUILEVEL_REDUCED, // the installer engine's name
        }

        /// <summary>
        /// Feature install level for MsiConfigureProduct. DEFAULT (0) installs the authored default
        /// features, MINIMUM (1) installs only required ones, and MAXIMUM (0xFFFF, 65535) installs
        /// every feature. The SOURCERESONLY member copies its value, 0x100, from INSTALLUILEVEL.
        /// </summary>
        public enum INSTALLLEVEL : int
        {
            INSTALLLEVEL_DEFAULT = 0,
            INSTALLLEVEL_MINIMUM = 1,
            INSTALLLEVEL_MAXIMUM = 0xFFFF,
            INSTALLUILEVEL_SOURCERESONLY = (int)INSTALLUILEVEL.INSTALLUILEVEL_SOURCERESONLY,
            Maximum = INSTALLLEVEL_MAXIMUM, // the installer engine's name
        }

        /// <summary>
        /// Reinstall options as single bits, joined with | into one mask: FILEOLDERVERSION |
        /// MACHINEDATA | USERDATA | SHORTCUT is 0x4 | 0x80 | 0x100 | 0x200 = 0x384.
        /// </summary>
        [Flags]
        public enum REINSTALLMODE : int
        {
            REINSTALLMODE_REPAIR = (1 << 0),
            REINSTALLMODE_FILEMISSING = (1 << 1),
            REINSTALLMODE_FILEOLDERVERSION = (1 << 2),
            REINSTALLMODE_FILEEQUALVERSION = (1 << 3),
            REINSTALLMODE_FILEEXACT = (1 << 4),
            REINSTALLMODE_FILEVERIFY = (1 << 5),
            REINSTALLMODE_FILEREPLACE = (1 << 6),
            REINSTALLMODE_MACHINEDATA = (1 << 7),
            REINSTALLMODE_USERDATA = (1 << 8),
            REINSTALLMODE_SHORTCUT = (1 << 9),
            REINSTALLMODE_PACKAGE = (1 << 10),
        }

        /// <summary>
        /// The only named option for MsiOpenPackageEx; a cast 0 requests a normal open.
        /// </summary>
        public enum MSIOPENPACKAGEFLAGS : int
        {
            MSIOPENPACKAGEFLAGS_IGNOREMACHINESTATE = 0x1
        }

        /// <summary>
        /// Text callback for MsiSetExternalUI. MessageType carries an INSTALLMESSAGE type in its
        /// top byte plus flag bits, and Message is the formatted text. Returning 0 leaves the
        /// message to the installer's own UI, while a dialog result such as IDCANCEL (2) is handed
        /// back to the engine.
        /// </summary>
        public delegate int InstallUIHandler(IntPtr Context, uint MessageType, string Message);
        /// <summary>
        /// Record callback for MsiSetExternalUIRecord. hRecord is read during the call with
        /// MsiRecordGetFieldCount, MsiRecordGetString and MsiRecordGetInteger, and return values
        /// follow InstallUIHandler.
        /// </summary>
        public delegate int InstallUiHandlerRecord(IntPtr pvContext, uint iMessageType, IntPtr hRecord);


        /// <summary>
        /// Win32 result codes from the installer. ERROR_SUCCESS, ERROR_SUCCESS_REBOOT_INITIATED
        /// (1641) and ERROR_SUCCESS_REBOOT_REQUIRED (3010) all mean the operation succeeded, so a
        /// success check must accept all three, not only 0.
        /// </summary>
        public enum MSI_ERROR : uint
        {
            ERROR_SUCCESS = 0,
            ERROR_INVALID_PARAMETER = 87,
            /// <summary>
            /// On this code, the string-returning functions have written the needed length back; it
            /// signals a retry with a larger buffer, not a failure.
            /// </summary>
            ERROR_MORE_DATA = 234,
            /// <summary>
            /// Ends MsiEnumRelatedProducts and MsiEnumProducts enumerations; no higher index will
            /// succeed.
            /// </summary>
            ERROR_NO_MORE_ITEMS = 259,
            ERROR_ALREADY_INITIALIZED = 1247,
            ERROR_INSTALL_SERVICE_FAILURE = 1601,
            /// <summary>
            /// An install cancelled from the UI, including by a handler returning IDCANCEL, ends
            /// with 1602 rather than the generic 1603.
            /// </summary>
            ERROR_INSTALL_USEREXIT = 1602,
            ERROR_INSTALL_FAILURE = 1603,
            ERROR_INSTALL_SUSPEND = 1604,
            ERROR_UNKNOWN_PRODUCT = 1605,
            ERROR_UNKNOWN_FEATURE = 1606,
            ERROR_UNKNOWN_COMPONENT = 1607,
            ERROR_UNKNOWN_PROPERTY = 1608,
            ERROR_INVALID_HANDLE_STATE = 1609,
            ERROR_BAD_CONFIGURATION = 1610,
            ERROR_INDEX_ABSENT = 1611,
            ERROR_INSTALL_SOURCE_ABSENT = 1612,
            ERROR_INSTALL_PACKAGE_VERSION = 1613,
            ERROR_PRODUCT_UNINSTALLED = 1614,
            ERROR_BAD_QUERY_SYNTAX = 1615,
            ERROR_INVALID_FIELD = 1616,
            /// <summary>
            /// Another installation is running; the same call can be retried once it ends.
            /// </summary>
            ERROR_INSTALL_ALREADY_RUNNING = 1618,
            ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619,
            ERROR_INSTALL_PACKAGE_INVALID = 1620,
            ERROR_INSTALL_UI_FAILURE = 1621,
            ERROR_INSTALL_LOG_FAILURE = 1622,
            ERROR_INSTALL_LANGUAGE_UNSUPPORTED = 1623,
            ERROR_INSTALL_TRANSFORM_FAILURE = 1624,
            ERROR_INSTALL_PACKAGE_REJECTED = 1625,
            ERROR_FUNCTION_NOT_CALLED = 1626,
            ERROR_FUNCTION_FAILED = 1627,
            ERROR_INVALID_TABLE = 1628,
            ERROR_DATATYPE_MISMATCH = 1629,
            ERROR_UNSUPPORTED_TYPE = 1630,
            ERROR_CREATE_FAILED = 1631,
            ERROR_INSTALL_TEMP_UNWRITABLE = 1632,
            ERROR_INSTALL_PLATFORM_UNSUPPORTED = 1633,
            ERROR_INSTALL_NOTUSED = 1634,
            ERROR_PATCH_PACKAGE_OPEN_FAILED = 1635,
            ERROR_PATCH_PACKAGE_INVALID = 1636,
            ERROR_PATCH_PACKAGE_UNSUPPORTED = 1637,
            ERROR_PRODUCT_VERSION = 1638,
            ERROR_INVALID_COMMAND_LINE = 1639,
            ERROR_INSTALL_REMOTE_DISALLOWED = 1640,
            ERROR_SUCCESS_REBOOT_INITIATED = 1641,
            ERROR_PATCH_TARGET_NOT_FOUND = 1642,
            ERROR_PATCH_PACKAGE_REJECTED = 1643,
            ERROR_INSTALL_TRANSFORM_REJECTED = 1644,
            ERROR_INSTALL_REMOTE_PROHIBITED = 1645,
            ERROR_PATCH_REMOVAL_UNSUPPORTED = 1646,
            ERROR_UNKNOWN_PATCH = 1647,
            ERROR_PATCH_NO_SEQUENCE = 1648,
            ERROR_PATCH_REMOVAL_DISALLOWED = 1649,
            ERROR_INVALID_PATCH_XML = 1650,
            ERROR_PATCH_MANAGED_ADVERTISED_PRODUCT = 1651,
            ERROR_INSTALL_SERVICE_SAFEBOOT = 1652,
            ERROR_ROLLBACK_DISABLED = 1653,
            ERROR_SUCCESS_REBOOT_REQUIRED = 3010,
            // The names the installer engine uses for the same values.
            SuccessCompletion = ERROR_SUCCESS, ErrorSuccess = ERROR_SUCCESS, MoreData = ERROR_MORE_DATA,
            /// <summary>
            /// SuccessCompletion and ErrorSuccess both equal 0 alongside ERROR_SUCCESS, so a
            /// printed result may show any of the three names; compare codes by value, not by name.
            /// </summary>
            FunctionFailed = ERROR_FUNCTION_FAILED, ErrorSuccessRebootRequired = ERROR_SUCCESS_REBOOT_REQUIRED
        }

        // Summary:
        //     https://msdn.microsoft.com/en-us/library/aa370130(v=vs.85).aspx
        public static class ProductInfoProperties
        {
            /// <summary>
            /// Names for the property argument of MsiGetProductInfo. Unlike MSI_PROPERTY they are
            /// const, so they can be used in switch labels.
            /// </summary>
            public const string INSTALLPROPERTY_PACKAGENAME = "PackageName";
            public const string INSTALLPROPERTY_TRANSFORMS = "Transforms";
            public const string INSTALLPROPERTY_LANGUAGE = "Language";
            public const string INSTALLPROPERTY_PRODUCTNAME = "ProductName";
            public const string INSTALLPROPERTY_ASSIGNMENTTYPE = "AssignmentType";
            public const string INSTALLPROPERTY_INSTANCETYPE = "InstanceType";
            public const string INSTALLPROPERTY_AUTHORIZED_LUA_APP = "AuthorizedLUAApp";
            public const string INSTALLPROPERTY_PACKAGECODE = "PackageCode";
            public const string INSTALLPROPERTY_VERSION = "Version";
            public const string INSTALLPROPERTY_PRODUCTICON = "ProductIcon";
            public const string INSTALLPROPERTY_INSTALLEDPRODUCTNAME = "InstalledProductName";
            public const string INSTALLPROPERTY_VERSIONSTRING = "VersionString";
            public const string INSTALLPROPERTY_HELPLINK = "HelpLink";
            public const string INSTALLPROPERTY_HELPTELEPHONE = "HelpTelephone";
            public const string INSTALLPROPERTY_INSTALLLOCATION = "InstallLocation";
            public const string INSTALLPROPERTY_INSTALLSOURCE = "InstallSource";
            public const string INSTALLPROPERTY_INSTALLDATE = "InstallDate";
            public const string INSTALLPROPERTY_PUBLISHER = "Publisher";
            public const string INSTALLPROPERTY_LOCALPACKAGE = "LocalPackage";
            public const string INSTALLPROPERTY_URLINFOABOUT = "URLInfoAbout";
            public const string INSTALLPROPERTY_URLUPDATEINFO = "URLUpdateInfo";
            public const string INSTALLPROPERTY_VERSIONMINOR = "VersionMinor";
            public const string INSTALLPROPERTY_VERSIONMAJOR = "VersionMajor";
            public const string INSTALLPROPERTY_PRODUCTID = "ProductID";
            public const string INSTALLPROPERTY_REGCOMPANY = "RegCompany";
            public const string INSTALLPROPERTY_REGOWNER = "RegOwner";
            public const string INSTALLPROPERTY_INSTALLEDLANGUAGE = "InstalledLanguage";
            public const string INSTALLPROPERTY_UNINSTALLABLE = "Uninstallable";
            /// <summary>
            /// PRODUCTSTATE and PATCHSTATE hold the same string "State", so the value alone cannot
            /// tell them apart; the meaning depends on whether a product or a patch was queried.
            /// </summary>
            public const string INSTALLPROPERTY_PRODUCTSTATE = "State";
            public const string INSTALLPROPERTY_PATCHSTATE = "State";
            public const string INSTALLPROPERTY_PATCHTYPE = "PatchType";
            public const string INSTALLPROPERTY_LUAENABLED = "LUAEnabled";
            public const string INSTALLPROPERTY_DISPLAYNAME = "DisplayName";
            public const string INSTALLPROPERTY_MOREINFOURL = "MoreInfoURL";
            public const string INSTALLPROPERTY_INSTALLFOLDER = "INSTALLDIR";
            public const string INSTALLPROPERTY_LASTUSEDSOURCE = "LastUsedSource";
            public const string INSTALLPROPERTY_LASTUSEDTYPE = "LastUsedType";
            public const string INSTALLPROPERTY_MEDIAPACKAGEPATH = "MediaPackagePath";
            public const string INSTALLPROPERTY_DISKPROMPT = "DiskPrompt";
        }
    }
}
