/*
 * Defines the exception raised when installing one or more artefacts fails, which can optionally
 * carry the name of the file involved alongside the usual message and inner exception.
 */
using System;

namespace Evberen.Edesign.ModuleRepository.ValviliaInstallation
{
	/// <summary>
	/// This exception is thrown when installing an Artefact or Artefacts fails
	/// </summary>
	[Serializable]
	public class ArtefactInstallationFailedException : Exception
	{
		/// <summary>
		/// Set only by the constructors that take a fileName; with the other constructors it stays
		/// null.
		/// </summary>
		public string FileName { get; private set; }
		public ArtefactInstallationFailedException() { }

		public ArtefactInstallationFailedException(string message) : base(message) { }

		public ArtefactInstallationFailedException(string message, Exception innerException) : base(message, innerException) { }

		/// <summary>
		/// Lets the serialization runtime rebuild the base exception state from stored data.
		/// </summary>
		protected ArtefactInstallationFailedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
		
		public ArtefactInstallationFailedException(string message, string fileName) : base(message)
		{
			FileName = fileName;
		}

		public ArtefactInstallationFailedException(string message, string fileName, Exception innerException) : base(message, innerException)
		{
			FileName = fileName;
		}
	}
}
