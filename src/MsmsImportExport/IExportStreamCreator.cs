using System.IO;

namespace MsmsImportExport
{
	/// <summary>
	/// Opens the stream that an exporter writes one named file to.
	/// </summary>
	public interface IExportStreamCreator
	{
		Stream CreateExportStream(string fileName);
	}
}
