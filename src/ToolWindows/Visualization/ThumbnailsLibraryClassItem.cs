/*
 * Represents one library as a navigation entry, keyed by a '|'-separated ID whose third part is
 * the display name. Navigating it returns a single library-folder thumbnail and, unless the caller
 * already updated the source list, passes the ID to its parent list so it becomes the most recent
 * entry.
 */
using System;
using System.Windows.Forms;
using ELDENIA.DataStore.Engine;
using ELDENIA.Arena.UI.Controls;
using ELDENIA.Arena.UI.Services.Visualization;
using ELDENIA.ADK.UI.Services;

namespace ELDENIA.Arena.UI.ToolWindows.Visualization
{
	public class ThumbnailsLibraryClassItem : ThumbnailsNavigationItem
	{
		// Constants/Data members ------------------------------------------------------------
		private string m_lib = null;
		private IThumbnailsNavigationParentList m_parent = null;

		// Constructor -----------------------------------------------------------------------
		public ThumbnailsLibraryClassItem(IThumbnailsNavigationParentList parent, string lib)
		{
			m_parent = parent;
			m_lib = lib;
		}

		// ThumbnailsNavigationItem ----------------------------------------------------------
		protected override string ID
		{
			get
			{
				return m_lib;
			}
		}

		public override string ToString()
		{
			if (m_lib != null)
			{
				// For an ID such as "a|b|Stone" the label is "Stone"; parts beyond the third are
				// ignored here.
				string[] libIDParts = m_lib.Split('|');
				if (libIDParts != null && libIDParts.Length >= 3)
					return libIDParts[2];
			}
			return string.Empty;  // Need to return an empty string, otherwise an exception gets thrown on thumbnail sort.
		}

		public override bool Navigate(ref bool sourceListUpdated, out string selectedItemText, out ThumbInfo[] thumbs)
		{
			thumbs = null;
			selectedItemText = string.Empty;
			string[] libIDParts = m_lib.Split('|');
			// Unlike ToString, exactly three parts are required; any other ID yields no
			// thumbnails, an empty selected text and still returns true.
			if (libIDParts != null && libIDParts.Length == 3)
			{
				selectedItemText = libIDParts[2];

				// The browse item sets this flag before calling in, so the parent list is not
				// updated twice.
				if (!sourceListUpdated)
				{
					sourceListUpdated = true;
					m_parent.UpdateParentList(m_lib);
				}

				thumbs = new ThumbInfo[1];
				thumbs[0] = new ThumbInfo(m_lib, m_lib, ThumbInfo._LIBRARYFOLDER, null);
			}

			return true;
		}
	}
}
