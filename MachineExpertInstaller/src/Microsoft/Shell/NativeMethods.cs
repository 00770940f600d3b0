/*
 * Turns a raw command-line string into a managed string array using the Windows shell's own
 * splitting rules, then frees the native array. It also declares the delegate shape for
 * window-message handlers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.ComponentModel;
using System.Windows.Interop;

namespace Microsoft.Shell
{
    [SuppressUnmanagedCodeSecurityAttribute]
    internal static class NativeMethods
    {
        #region Win32

        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        private static extern IntPtr _CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] String cmdLine, out Int32 numArgs);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr _LocalFree(IntPtr hMem);

        public static string[] CommandLineToArgvW(String cmdLine)
        {
            IntPtr argv = IntPtr.Zero;
            try
            {
                Int32 numArgs = 0;

                // The shell call allocates one block holding an array of numArgs pointers to
                // Unicode strings; a zero pointer means no array was produced, so an exception is
                // thrown.
                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                var result = new string[numArgs];

                for (int i = 0; i < numArgs; i++)
                {
                    // Each element is read at offset i times the pointer size, so on a 64-bit
                    // process the third argument's pointer sits at byte 16.
                    IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }

                return result;
            }
            finally
            {
                // The finally block frees the native array on both the success and the exception
                // path.
                _LocalFree(argv);
            }
        }

        #endregion

        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}
