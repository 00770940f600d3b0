/*
 * EULA display state for the command line tool, with an entry action that is an empty lambda.
 */
using JaldeMex.Installer.Engine.StateMachine;

namespace JaldeMex.WebInstaller.Cli.State
{
	class DisplayEULAState : DisplayEULAStateBase
	{
		public DisplayEULAState()
		{
			EntryAction = () =>
			{
			};
		}
	}
}
