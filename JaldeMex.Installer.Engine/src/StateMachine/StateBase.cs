/*
 * A state moves a machine into itself. Next, Back and Reset all call Switch, which returns false
 * when a Guard exists and refuses; otherwise it calls ChangeState and returns true. ChangeState
 * tests the Guard again, so a guard with side effects runs twice. EntryAction and ExitAction are
 * never invoked by this class.
 */
using System;

namespace JaldeMex.Installer.Engine.StateMachine
{
    public abstract class StateBase
    {
        protected Action EntryAction;
        protected Action ExitAction;
        
        public Func<bool> Guard;
        
        public string Name { get; protected set; }

        public virtual bool Next(StateMachineBase machine)
        {
            return Switch(machine);
        }
        
        protected virtual bool Switch(StateMachineBase machine)
        {
            if(this.Guard != null && !this.Guard())
            {
                return false;
            }

            machine.ChangeState(this);
            return true;
        }

        protected virtual bool Back(StateMachineBase machine)
        {
            return Switch(machine);
        }

        protected virtual bool Reset(StateMachineBase machine)
        {
            return Switch(machine);
        }        
    }
}
