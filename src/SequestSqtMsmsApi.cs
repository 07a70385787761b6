using MsmsImportExport;
using Nonlinear.Extensibility;
using Nonlinear.Lcms.Search;
using Nonlinear.Rothbury.Core;
using SequestSqtMsmsImportExport.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Forms;
namespace SequestSqtMsmsImportExport
{
	/// <summary>
	/// Entry points exported through MEF to the host application. One builds an .ms2 exporter after
	/// the user picks a target folder. The other lets the user choose .sqt files and turns their
	/// hits into dictionaries. The import's "MsmsExportMethod" metadata matches the exporter's
	/// "SequestMs2Export" identifier.
	/// </summary>
	public static class SequestSqtMsmsApi
	{
		[Export("Nonlinear.Rothbury.Lcms.MsmsExportMethod2")]
		[ExportMetadata("Identifier", "SequestMs2Export")]
		public static IExtensibilityDataWriter CreateExporter()
		{
			string prompt = "Choose folder for .ms2 files.\r\nNOTE .ms2 files within the selected folder may be overwritten.";
			BrowserForFolderService browserForFolderService = new BrowserForFolderService(null);
			// A cancelled folder dialog aborts with InvalidOperationException rather than
			// returning null.
			if (!browserForFolderService.ShowDialog(prompt, null, false, null))
			{
				throw new InvalidOperationException("Export was canceled.");
			}
			// Each run's file is created through a stream creator bound to the chosen folder.
			return new SequestMS2Writer(new WriteToFolderStreamCreator(new DirectoryInfo(browserForFolderService.SelectedFolder.FullName)));
		}

		[Export("Nonlinear.Rothbury.Lcms.ProteinIdImportMethod2")]
		[ExportMetadata("Title", "SEQUEST (.sqt and .ms2)")]
		[ExportMetadata("MsmsExportMethod", "SequestMs2Export")]
		[ExportMetadata("Identifier", "SequestSqtImport")]
		public static IEnumerable<IDictionary<string, object>> ImportExtensibilityFormatHits()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog()
			{
				Filter = Resources.SqtFileFilter,
				Multiselect = true,
				SupportMultiDottedExtensions = true,
				Title = Resources.ImportSearchResults
			};
			// Cancelling the file dialog returns null, not an empty sequence.
			if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return null;
			}
			return SequestSqtMsmsApi.Import(openFileDialog.FileNames);
		}

		/// <summary>
		/// All files are read inside the try, so security, I/O and access errors are rethrown as
		/// InvalidOperationException with the same message. Parse errors from SqtReader are already
		/// InvalidOperationException and pass through unchanged. The final projection is lazy, so
		/// ToExportFormat runs later as the caller enumerates, outside this try.
		/// </summary>
		private static IEnumerable<IDictionary<string, object>> Import(IEnumerable<string> files)
		{
			try
			{
				List<PeptideSearchHit> peptideSearchHits = new List<PeptideSearchHit>();
				foreach (string file in files)
				{
					using (Stream stream = new FileInfo(file).Open(FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						using (SqtReader sqtReader = new SqtReader(file, stream))
						{
							// AddRange enumerates the lazy ReadHits iterator while the stream is
							// still open. Deferring enumeration would read from a disposed reader.
							peptideSearchHits.AddRange(sqtReader.ReadHits());
						}
					}
				}
				return from h in peptideSearchHits select h.ToExportFormat();
			}
			catch (SecurityException securityException)
			{
				throw new InvalidOperationException(securityException.Message, securityException);
			}
			catch (IOException ioException)
			{
				throw new InvalidOperationException(ioException.Message, ioException);
			}
			catch (UnauthorizedAccessException unauthorizedAccessException)
			{
				throw new InvalidOperationException(unauthorizedAccessException.Message, unauthorizedAccessException);
			}
		}
	}
}
