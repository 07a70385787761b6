/*
 * Line writer that discards every line; Close and Flush do nothing.
 */
namespace SequestSqtMsmsImportExport
{
	internal class FailedFileMs2LineWriter : ISequestMs2LineWriter
	{
		public void WriteLine(string line)
		{
		}

		public void Close()
		{
		}

		public void Flush()
		{
		}
	}
}
