/*
 * Holds a component name fixed at construction and a writable flag, false by default, that
 * handlers can set to answer back.
 */
using System;

namespace JaldeMex.Installer.Engine.Component
{
    public class WrongChecksumOrSignatureEventArgs : EventArgs
    {
        public WrongChecksumOrSignatureEventArgs(String componentName)
        {
            this.ComponentName = componentName;
        }

        public String ComponentName { get; }
        public Boolean IsSignatureIgnoredByUser { get; set; }
    }
}
