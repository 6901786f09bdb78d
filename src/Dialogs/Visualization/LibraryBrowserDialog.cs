/*
 * Lets the user pick a .vlb library file and one of its folders, and returns the choice as a
 * single string. Browse asks for a file and passes it to OpenLibrary, which refills the folder
 * list, stores the path and selects the first folder. OK is enabled only while a folder is
 * selected, so SelectedLibrary is only null after Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ELDENIA.ADK.UI;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.UI.Dialogs.Visualization
{
	/// <summary>
	/// Picks a library file (.vlb) and one of its folders. SelectedLibrary is then
	/// "library path|folder ID|folder name".
	/// </summary>
	public class LibraryBrowserDialog : Form
	{
		private readonly TextBox txtPath = new TextBox { Dock = DockStyle.Fill, ReadOnly = true };
		private readonly Button btnBrowse = new Button { Text = "Browse...", Dock = DockStyle.Right };
		private readonly ListBox lstFolders = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };
		/// <summary>
		/// OK starts disabled; only the list's SelectedIndexChanged handler turns it on.
		/// </summary>
		private readonly Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };
		private readonly Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

		public LibraryBrowserDialog()
		{
			Text = "Browse Library";
			Size = new Size(420, 360);
			StartPosition = FormStartPosition.CenterParent;
			Panel top = new Panel { Dock = DockStyle.Top, Height = 26 };
			top.Controls.Add(txtPath);
			top.Controls.Add(btnBrowse);
			FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
			bottom.Controls.Add(btnCancel);
			bottom.Controls.Add(btnOK);
			// The Fill list is added before the Top and Bottom panels, because WinForms docks the
			// last added control first, so the list takes only the space the panels leave.
			Controls.Add(lstFolders);
			Controls.Add(top);
			Controls.Add(bottom);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			btnBrowse.Click += (s, e) => Browse();
			lstFolders.SelectedIndexChanged += (s, e) => btnOK.Enabled = lstFolders.SelectedItem != null;
			// A double-click closes with OK only when a folder is selected, the same rule that
			// enables the OK button.
			lstFolders.DoubleClick += (s, e) => { if (lstFolders.SelectedItem != null) { DialogResult = DialogResult.OK; } };
		}

		public string SelectedLibrary
		{
			get
			{
				LibraryFolder folder = lstFolders.SelectedItem as LibraryFolder;
				// Built from the current text box and list, for example "lib.vlb", ID 7 and name
				// "Misc" give "lib.vlb|7|Misc".
				return folder == null ? null : txtPath.Text + "|" + folder.ID + "|" + folder.Name;
			}
		}

		private void Browse()
		{
			using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Libraries (*.vlb)|*.vlb" })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
					OpenLibrary(dialog.FileName);
			}
		}

		/// <summary>Lists the folders of the library file.</summary>
		public void OpenLibrary(string path)
		{
			try
			{
				// The list is cleared before loading, so after a failed load it stays empty while
				// the text box still shows the previous path.
				lstFolders.Items.Clear();
				using (LibraryDocument doc = LibraryDocument.LoadDocument(path, true))
				{
					foreach (LibraryFolder folder in doc.Folders)
						lstFolders.Items.Add(folder);
				}
				txtPath.Text = path;
				if (lstFolders.Items.Count > 0)
					lstFolders.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				// A load error is reported to the user and not rethrown, so the dialog stays open.
				CReports.ReportError(ex);
			}
		}
	}
}
