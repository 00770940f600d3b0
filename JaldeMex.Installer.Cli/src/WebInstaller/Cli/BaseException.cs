/*
 * Exception carrying a message, which Program catches and prints to the console.
 */
using System;

namespace JaldeMex.WebInstaller.Cli
{
	[Serializable]
	public class BaseException : Exception
	{
		public BaseException( string message ) : base( message )
		{
		}
	}
}
