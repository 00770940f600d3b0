using System;

namespace JaldeMex.Installer.Cli
{
  /// <summary>
  /// Base exception of the command line installer.
  /// </summary>
  [Serializable()]
  public class BaseException : Exception
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="message">
    /// Exception message.
    /// </param>
    public BaseException(string message)
        : base(message)
    {
    }
  }
}
