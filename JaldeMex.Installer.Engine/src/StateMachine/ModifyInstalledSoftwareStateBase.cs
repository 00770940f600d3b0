/*
 * Empty abstract base for the modify-installation state; it adds nothing to StateBase.
 */
namespace JaldeMex.Installer.Engine.StateMachine
{
    public abstract class ModifyInstalledSoftwareStateBase : StateBase
    {
    }
}
