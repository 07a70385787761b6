// Stand-in for the host application's API: its folder prompt, shown with Windows Forms.
using System.IO;
using System.Windows.Forms;

namespace Nonlinear.Rothbury.Core
{
	/// <summary>
	/// Asks the user for a folder.
	/// </summary>
	public class BrowserForFolderService
	{
		private readonly IWin32Window owner;

		public BrowserForFolderService(IWin32Window owner)
		{
			this.owner = owner;
		}

		public DirectoryInfo SelectedFolder { get; private set; }

		/// <summary>
		/// Returns true when the user chose a folder and pressed OK.
		/// </summary>
		public bool ShowDialog(string description, DirectoryInfo startFolder, bool showNewFolderButton, IWin32Window owner)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.Description = description;
				dialog.ShowNewFolderButton = showNewFolderButton;
				if (startFolder != null)
				{
					dialog.SelectedPath = startFolder.FullName;
				}
				if (dialog.ShowDialog(owner ?? this.owner) != DialogResult.OK)
				{
					return false;
				}
				this.SelectedFolder = new DirectoryInfo(dialog.SelectedPath);
				return true;
			}
		}
	}
}
