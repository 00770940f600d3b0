/*
 * Installation machine base; StateMachineBase rejects a null initial state.
 */
namespace JaldeMex.Installer.Engine.StateMachine
{
    public abstract class InstallationStateBase : StateMachineBase
    {
        protected InstallationStateBase(StateBase initialState) : base(initialState)
        {
            
        }
    }
}
