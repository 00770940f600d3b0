/*
 * State machine for the command line tool that starts in the given initial state and adds nothing
 * to StateMachineBase.
 */
using JaldeMex.Installer.Engine.StateMachine;

namespace JaldeMex.WebInstaller.Cli.State
{
	class CliInstaller : StateMachineBase
	{
		public CliInstaller( StateBase initialState ) : base( initialState )
		{
		}
	}
}
