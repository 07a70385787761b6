/*
 * Line sink the MS2 writer keeps per run: write, flush, close.
 */
namespace SequestSqtMsmsImportExport
{
	internal interface ISequestMs2LineWriter
	{
		void WriteLine(string line);

		void Close();

		void Flush();
	}
}
