/*
 * Base for a license state that tracks whether the license is accepted.
 */
namespace JaldeMex.Installer.Engine.StateMachine
{
    public abstract class DisplayEULAStateBase : StateBase
    {
        protected bool IsLicenseAccepted { get; set; }
    }
}
