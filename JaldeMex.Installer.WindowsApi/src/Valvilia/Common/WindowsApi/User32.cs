namespace JaldeMex.Installer.WindowsApi.WindowsApi
{
    /// <summary>
    /// The message box values of user32 that Windows Installer puts in the low bytes of a message
    /// type and expects back from an external UI handler.
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// The IDOK... answers. MessageBoxOk is another name for Ok.
        /// </summary>
        public enum MessageBoxResult
        {
            None = 0,
            Ok = 1,
            Cancel = 2,
            Abort = 3,
            Retry = 4,
            Ignore = 5,
            Yes = 6,
            No = 7,
            Close = 8,
            Help = 9,
            TryAgain = 10,
            Continue = 11,
            MessageBoxOk = Ok,
        }

        /// <summary>
        /// The button sets, the low four bits of the flags.
        /// </summary>
        public enum MessageBoxOptions : uint
        {
            MB_OK = 0x0,
            MB_OKCANCEL = 0x1,
            MB_ABORTRETRYIGNORE = 0x2,
            MB_YESNOCANCEL = 0x3,
            MB_YESNO = 0x4,
            MB_RETRYCANCEL = 0x5,
            MB_CANCELTRYCONTINUE = 0x6,
        }

        /// <summary>
        /// The MB_* flags of a message (type, icon and default button bits), made from the low
        /// three bytes of an installer message type.
        /// </summary>
        public struct MessageBoxFlags
        {
            private const uint TypeMask = 0x0000000F;
            private const uint DefaultButtonMask = 0x00000F00;
            private const uint DefaultButton2 = 0x00000100;

            private readonly uint _value;

            private MessageBoxFlags(uint value)
            {
                _value = value;
            }

            public static explicit operator MessageBoxFlags(uint value)
            {
                return new MessageBoxFlags(value);
            }

            private MessageBoxOptions Type => (MessageBoxOptions)(_value & TypeMask);

            public bool Ok => Type == MessageBoxOptions.MB_OK;
            public bool OkCancel => Type == MessageBoxOptions.MB_OKCANCEL;
            public bool AbortRetryIgnore => Type == MessageBoxOptions.MB_ABORTRETRYIGNORE;
            public bool YesNoCancel => Type == MessageBoxOptions.MB_YESNOCANCEL;
            public bool YesNo => Type == MessageBoxOptions.MB_YESNO;
            public bool RetryCancel => Type == MessageBoxOptions.MB_RETRYCANCEL;
            public bool CancelTryContinue => Type == MessageBoxOptions.MB_CANCELTRYCONTINUE;

            /// <summary>
            /// MB_DEFBUTTON1 is 0, so it holds whenever no other default button is set.
            /// </summary>
            public bool DefButton1 => (_value & DefaultButtonMask) == 0;
            public bool DefButton2 => (_value & DefaultButtonMask) == DefaultButton2;
        }
    }
}
