/*
 * Hands reboot-required event subscribers the components needing a reboot. The constructor stores
 * the given collection reference as is and exposes it read-only.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Installer.Data.Structures;

namespace JaldeMex.Installer.Engine.Component
{
    /// <summary>
    ///     Event arguments for install reboot required event.
    /// </summary>
    public class RebootRequiredEventArgs : EventArgs
    {
        public RebootRequiredEventArgs(IReadOnlyCollection<IComponentInfo> rebootRequiredComponents)
        {
            RebootRequiredComponents = rebootRequiredComponents;
        }

        public IReadOnlyCollection<IComponentInfo> RebootRequiredComponents { get; }
    }
}
