using System.IO;

namespace SequestSqtMsmsImportExport
{
	/// <summary>
	/// Writes the .ms2 lines of one run to its file.
	/// </summary>
	internal class SequestMs2LineWriter : ISequestMs2LineWriter
	{
		private readonly StreamWriter writer;

		public SequestMs2LineWriter(StreamWriter writer)
		{
			this.writer = writer;
		}

		public void WriteLine(string line)
		{
			this.writer.WriteLine(line);
		}

		public void Close()
		{
			this.writer.Close();
		}

		public void Flush()
		{
			this.writer.Flush();
		}
	}
}
