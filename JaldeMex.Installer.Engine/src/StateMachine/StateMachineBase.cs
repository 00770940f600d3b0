/*
 * Tracks the current state, starting from a required non-null initial state. ChangeState rejects
 * null with ArgumentNullException and switches only when the new state's Guard is absent or
 * returns true. Otherwise the current state stays and nothing signals the refusal.
 */
using System;

namespace JaldeMex.Installer.Engine.StateMachine
{
    public abstract class StateMachineBase
    {
        protected StateMachineBase(StateBase initialState)
        {
            if (initialState == null)
            {
                throw new ArgumentNullException("initialState");
            }

            this.CurrentState = initialState;
        }

        public StateBase CurrentState { get; private set; }


        public void ChangeState(StateBase newState)
        {
            if (newState == null)
            {
                throw new ArgumentNullException("newState");
            }

            if (newState.Guard == null || newState.Guard())
            {
                this.CurrentState = newState;
            }
        }
    }
}
