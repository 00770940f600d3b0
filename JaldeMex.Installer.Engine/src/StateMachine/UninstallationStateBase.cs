/*
 * Empty abstract class; unlike the other state bases, it derives only from object.
 */
namespace JaldeMex.Installer.Engine.StateMachine
{
    public abstract class UninstallationStateBase
    {
    }
}
