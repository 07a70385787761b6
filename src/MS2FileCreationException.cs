using System;

namespace SequestSqtMsmsImportExport
{
	/// <summary>
	/// Thrown when the .ms2 file of a run can't be created.
	/// </summary>
	public class MS2FileCreationException : Exception
	{
		public MS2FileCreationException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
