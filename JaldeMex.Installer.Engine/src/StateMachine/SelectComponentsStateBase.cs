/*
 * Empty abstract base for the component-selection state, built on StateBase.
 */
namespace JaldeMex.Installer.Engine.StateMachine
{
    public abstract class SelectComponentsStateBase : StateBase
    {
    }
}
