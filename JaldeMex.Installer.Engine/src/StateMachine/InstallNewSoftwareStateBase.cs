/*
 * Empty abstract base for the new-install state; it adds nothing to StateBase.
 */
namespace JaldeMex.Installer.Engine.StateMachine
{
    public abstract class InstallNewSoftwareStateBase : StateBase
    {
    }
}
