using System.Collections.Generic;

namespace JaldeMex.RepositoryService
{
	/// <summary>
	/// Implement this interface if your application is used in a single-instance fashion.
	/// When your application is started again, this method will be called.
	/// </summary>
	public interface ISingleInstanceApp
	{
		/// <summary>
		/// Signals the external command line args.
		/// </summary>
		/// <param name="args">The args.</param>
		/// <returns></returns>
		bool SignalExternalCommandLineArgs(IList<string> args);
	}
}
