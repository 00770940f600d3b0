/*
 * Empty abstract base for the language-selection state, built on StateBase.
 */
namespace JaldeMex.Installer.Engine.StateMachine
{
    public abstract class SelectLanguageStateBase : StateBase
    {
    }
}
