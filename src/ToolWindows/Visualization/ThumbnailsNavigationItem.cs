using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using ELDENIA.ADK.UI;
using System.Windows.Forms;
using ELDENIA.Arena.UI.Services.Visualization;
using ELDENIA.ADK.UI.Services;
using System.IO;
using ELDENIA.Arena.UI.Controls;
using ELDENIA.Arena3D.Design;

using res = ELDENIA.Arena.UI.Visualization.Properties.Resources;

namespace ELDENIA.Arena.UI.ToolWindows.Visualization
{
	/// <summary>
	/// base class for the navigation items
	/// </summary>
	public abstract class ThumbnailsNavigationItem
	{
		/// <summary>
		/// function called when the user navigates,
		/// should return true for a complete update of the Thumbnails List
		/// </summary>
		/// <param name="sourceListUpdated">if false, source list is supposed to be updated</param>
		public abstract bool Navigate(ref bool sourceListUpdated, out string selectedItemText, out ThumbInfo[] thumbs);

		protected abstract string ID { get; }
		
		/// <summary>
		/// gets the list of navigation items which can be listed as children,
		/// for example drives list
		/// </summary>
		public virtual ThumbnailsNavigationItem[] GetChildren() { return null; }

		/// <summary>
		/// IDs are compared case-insensitively, and a plain string is accepted as well, so an item
		/// can be matched directly against a path.
		/// </summary>
		public override bool Equals(object obj)
		{
			string myId = this.ID;
			if (obj is string)
				return string.Compare(myId, (string)obj, true) == 0;
			else
				return (obj is ThumbnailsNavigationItem) && (string.Compare(myId, ((ThumbnailsNavigationItem)obj).ID, true) == 0);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
	}

	/// <summary>
	/// a system path item
	/// </summary>
	public class ThumbnailsDirectoryPathItem : ThumbnailsNavigationItem
	{
		private const string TOOLTIP_FORMATTER = "[{0}]\r\n{1}\r\n{2} bytes\r\n{3}";

		private string m_path;
		private IThumbnailsNavigationParentList m_parent;

		public ThumbnailsDirectoryPathItem(IThumbnailsNavigationParentList parent, string path) 
		{
			m_parent = parent;
			m_path = path;
		}
		protected override string ID { get { return m_path; } }
		public override string ToString()
		{
			return m_path;
		}

		/// <summary>
		/// For an existing folder, this refreshes the parent list if needed, lists supported files
		/// and returns true. For a missing path it resets sourceListUpdated, reports a warning and
		/// returns false with thumbs null.
		/// </summary>
		public override bool Navigate(ref bool sourceListUpdated, out string selectedItemText, out ThumbInfo[] thumbs)
		{
			bool shouldUpdateList = false;
			thumbs = null;
			selectedItemText = m_path;

			DirectoryInfo di = new DirectoryInfo(m_path);
			if (di.Exists)
			{
				// path is a folder display: source folders and preview files
				// update folders structure if source is invalid
				if (sourceListUpdated == false)
				{
					// The flag is set here, so later calls in the same pass skip rebuilding the
					// parent list.
					m_parent.UpdateParentList(m_path);
					sourceListUpdated = true;
				}

				List<ThumbInfo> thumbList = new List<ThumbInfo>();
				
				// add previews
				FileInfo[] filesInfo = di.GetFiles();
				// A folder with no files leaves thumbs null. A folder with only unsupported files
				// gives an empty array.
				if (filesInfo != null && filesInfo.Length > 0)
				{
					PreviewInfo prevInfo;
					string tooltip;
					int imageIndex = 1;
					GraphicResourceProvider provider = GraphicResourceProvider.Instance;

					foreach (FileInfo fi in filesInfo)
					{
						// Extension includes the leading dot and is lowercased, so only list
						// entries in that form match.
						string ext = fi.Extension.ToLower();						
						// The index counts every file, including skipped ones, so tooltip numbers
						// can have gaps: after "a.txt", "b.png" shows [2].
						tooltip = string.Format(TOOLTIP_FORMATTER, imageIndex++, fi.FullName, fi.Length, fi.CreationTime);
						
						if (GraphicResourceProvider.MESH_EXTENSIONS_SUPPORTED.Any<string>(s => ext == s))
						{
							prevInfo = provider.GetPreviewInfo(fi.FullName, CameraViewType.Free, PreviewImageSizeType.Medium, Vector.Empty, Vector.Empty, SnapshotAction.GetAllInfo);
							// Mesh files are listed only when the preview info reports a positive
							// size.
							if (prevInfo.Size != null && prevInfo.Size > 0.0)
							{
								thumbList.Add(new ThumbInfo(fi.Name, fi.FullName, ThumbInfo._PROJECT, tooltip));
							}
						}
						else if (GraphicResourceProvider.BITMAP_EXTENSIONS_SUPPORTED.Any<string>(s => ext == s))
						{
							thumbList.Add(new ThumbInfo(fi.Name, fi.FullName, ThumbInfo._PROJECT, tooltip));
						}
					}
					thumbs = thumbList.ToArray();
				}
				shouldUpdateList = true;
			}
			else
			{
				// not a valid path, clear sources list
				sourceListUpdated = false;
				CReports.ReportInfo("Invalid source folder path", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			return shouldUpdateList;				
		}
	}
}
