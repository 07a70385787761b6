/*
 * Opens a write stream for a named file in a fixed folder, creating the file or truncating an
 * existing one. IO, access and security failures are wrapped in MS2FileCreationException, whose
 * message carries the full path. Callers therefore need to handle only that one type.
 */
using MsmsImportExport;
using SequestSqtMsmsImportExport.Properties;
using System;
using System.Globalization;
using System.IO;
using System.Security;

namespace SequestSqtMsmsImportExport
{
	/// <summary>
	/// Creates each export file in one folder, overwriting a file of the same name.
	/// </summary>
	public sealed class WriteToFolderStreamCreator : IExportStreamCreator
	{
		private readonly DirectoryInfo folder;

		public WriteToFolderStreamCreator(DirectoryInfo folder)
		{
			this.folder = folder;
		}

		public Stream CreateExportStream(string fileName)
		{
			string path = Path.Combine(this.folder.FullName, fileName);
			try
			{
				// FileShare.Read lets others read the file while it is written. A missing folder
				// throws DirectoryNotFoundException, which is an IOException, so it is wrapped
				// too.
				return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
			}
			catch (IOException ioException)
			{
				throw WriteToFolderStreamCreator.CouldNotCreate(path, ioException);
			}
			catch (UnauthorizedAccessException unauthorizedAccessException)
			{
				throw WriteToFolderStreamCreator.CouldNotCreate(path, unauthorizedAccessException);
			}
			catch (SecurityException securityException)
			{
				throw WriteToFolderStreamCreator.CouldNotCreate(path, securityException);
			}
		}

		private static MS2FileCreationException CouldNotCreate(string path, Exception exception)
		{
			return new MS2FileCreationException(string.Format(CultureInfo.CurrentCulture, Resources.CouldNotCreateFile, new object[] { path }), exception);
		}
	}
}
