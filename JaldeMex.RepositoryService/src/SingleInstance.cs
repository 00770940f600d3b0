using System.Threading;

namespace JaldeMex.RepositoryService
{
	/// <summary>
	/// Lets only the first process of an application run: it holds a named mutex until Cleanup.
	/// </summary>
	/// <typeparam name="TApplication">The application, which implements ISingleInstanceApp.</typeparam>
	public static class SingleInstance<TApplication> where TApplication : ISingleInstanceApp
	{
		private static Mutex singleInstanceMutex;

		/// <summary>
		/// Returns false when another process already holds the mutex of that name.
		/// </summary>
		public static bool InitializeAsFirstInstance(string uniqueName)
		{
			bool firstInstance;
			singleInstanceMutex = new Mutex(true, uniqueName, out firstInstance);
			return firstInstance;
		}

		public static void Cleanup()
		{
			if (singleInstanceMutex != null)
			{
				singleInstanceMutex.Close();
				singleInstanceMutex = null;
			}
		}
	}
}
