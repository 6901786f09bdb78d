using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ELDENIA.ADK.UI.Dialogs;
using System.IO;
using System.Xml;
using System.Text;
using System.Security;
using ELDENIA.ADK.UI.Services;
using ELDENIA.Arena.UI.Controls;

namespace ELDENIA.Arena.UI.ToolWindows.Visualization
{
	/// <summary>
	/// Combo entry that opens a folder browser and keeps a persisted list of recently chosen
	/// folders as its children.
	/// </summary>
	public class ThumbnailsBrowseFolderItem : ThumbnailsNavigationItem, IThumbnailsNavigationParentList
	{
		// Constants/Data members ------------------------------------------------------------
		private const string BROWSE_LABEL = "   (Browse folder...)";
		private ComboBox m_combo = null;  // The combobox displaying the navigation tree.
		private ThumbnailsDirectoryRecentItemsList m_RecentList = null;  // The most recently selected projects and datastore folders.
		private FolderBrowserDialogEx m_browser = null;

		// Constructor -----------------------------------------------------------------------
		public ThumbnailsBrowseFolderItem(ComboBox comboControl, int recentListCapacity)
		{
			m_combo = comboControl;
			m_RecentList = new ThumbnailsDirectoryRecentItemsList(recentListCapacity);
			m_browser = FolderBrowserDialogEx.GetInstance("ThumbnailsBrowseFolderItem_Dialog");
			m_browser.InitialDirectoryUserPreferencesKey = "Environment/Settings/DefaultDocumentsLocation";
		}

		// ThumbnailsNavigationItem ----------------------------------------------------------
		protected override string ID
		{
			get
			{
				return BROWSE_LABEL;
			}
		}

		public override string ToString() { return BROWSE_LABEL; }

		/// <summary>
		/// Returns false when the dialog is cancelled; otherwise the chosen folder is recorded in
		/// the recent list and navigation is delegated to the new folder item.
		/// </summary>
		public override bool Navigate(ref bool sourceListUpdated, out string selectedItemText, out ThumbInfo[] thumbs)
		{
			bool navigationStatus = false;
			thumbs = null;
			selectedItemText = null;
			sourceListUpdated = false;

            // Prompt the user to select a location.
			if (m_browser.ShowDialog() == DialogResult.OK)
			{
				// Set before the child navigates, so the child sees the source list as already
				// updated.
				sourceListUpdated = true;
				navigationStatus = AddChild(m_browser.SelectedPath).Navigate(ref sourceListUpdated, out selectedItemText, out thumbs);
			}

			return navigationStatus;
		}

		// ThumbnailsBrowseFolderItem --------------------------------------------------------
		public ThumbnailsNavigationItem AddChild(string folderPath)
		{
			ThumbnailsNavigationItem child = new ThumbnailsDirectoryPathItem(this, folderPath);
			m_RecentList.Add(folderPath);

			return child;
		}

		/// <summary>
		/// Recent folders that throw while building an item are skipped, so the result can be
		/// shorter than the stored list.
		/// </summary>
		public override ThumbnailsNavigationItem[] GetChildren()
		{
			string[] folderPaths = m_RecentList.ToArray();
			if (folderPaths != null)
			{
				List<ThumbnailsDirectoryPathItem> pathItems = new List<ThumbnailsDirectoryPathItem>();
				foreach (string folderPath in folderPaths)
				{
					try 
					{
						pathItems.Add(new ThumbnailsDirectoryPathItem(this, folderPath));
					}
					catch { }
				}

				return pathItems.ToArray();
			}

			return null;
		}

		// IThumbnailsNavigationParentList interface -------------------------------------------
		public void UpdateParentList(string selectedItem)
		{
			m_RecentList.Add(selectedItem);
		}

		// ThumbnailsDirectoryRecentItemsList ------------------------------------------------
		/// <summary>
		/// Implements functionality for recently used **Directories** comboboxes.
		/// </summary>
		private class ThumbnailsDirectoryRecentItemsList
		{
			// Constants/Data members --------------------------------------------------------
			private const string ID = "ThumbnailsDirectoryRecentItemsList";
			private const string XML_ITEM_TAG = "item";

			private LocalSettingsServiceProvider m_lssp = null;  // Used to retrieve and store application settings.
			private List<DirectoryInfo> m_items = new List<DirectoryInfo>();  // Holds the items in reverse order of use.
			private int m_capacity = 0;

			// Constructor -------------------------------------------------------------------
			public ThumbnailsDirectoryRecentItemsList(int depth)
			{
				m_capacity = depth;
				m_lssp = LocalSettingsServiceProvider.Instance;
				Deserialize();
			}

			// ThumbnailsDirectoryRecentItemsList Methods ------------------------------------
			public string[] ToArray()
			{
				if (m_items == null)
					return null;

				string[] dirList = new string[m_items.Count];
				for (int i = 0; i < m_items.Count; i++)
				{
					dirList[i] = m_items[i].FullName;
				}

				return dirList;
			}

			/// <summary>
			/// Moves the path to the front, trims the list to capacity and saves it; any failure,
			/// such as an invalid path, is silently ignored and leaves the list as it was before
			/// the failing step.
			/// </summary>
			public void Add(string dirPath)
			{
				try 
				{
					DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
					if (IsDirectoryContained(dirInfo.FullName))
					{
						// Found with the same case-insensitive comparison as IsDirectoryContained,
						// so a path differing only in case is moved to the front rather than
						// duplicated.
						int indexToRemove = m_items.FindIndex(item => String.Compare(item.FullName, dirInfo.FullName, true) == 0);
						m_items.RemoveAt(indexToRemove);
					}

					// Add directory item.
					m_items.Insert(0, dirInfo);  // Most recent at the beginning of list.
					// With a capacity of 0 the item just inserted is removed again, so the list
					// stays empty.
					if (m_items.Count > m_capacity)
					{
						// Remove last item so that list does not exceed the designated
						// capacity.
						m_items.RemoveAt(m_items.Count-1);
					}

					// Store list to disk.
					Serialize();
				}
				catch { }
			}

			private bool IsDirectoryContained(string directoryPath)
			{
				foreach (DirectoryInfo dirInfo in m_items)
				{
					if (String.Compare(dirInfo.FullName, directoryPath, true) == 0)
						return true;
				}

				return false;
			}

			/// <summary>
			/// Keeps only stored folders that still exist, at most m_capacity of them, in stored
			/// order; entries past the capacity are counted out only once they exist.
			/// </summary>
			private void Deserialize()
			{
				XmlNode root = m_lssp.GetLocalSettings("Visualization", ID);
				m_items.Clear();
				if (root != null)
				{
					// Retrieve and store directory paths into m_items.
					// Need to ensure that stored paths exist.
					XmlNodeList nodeList = root.SelectNodes(XML_ITEM_TAG);
					int nodesToRead = m_capacity;
					foreach (XmlNode node in nodeList)
					{
						string itemText = null;
						DirectoryInfo itemLocator = null;
						try
						{
							itemText = node.InnerText;
							itemLocator = new DirectoryInfo(itemText);
							if (itemLocator.Exists)
							{
								// The stored folder exists.
								if (nodesToRead-- > 0)
								{
									// Currently recently used query strings are
									// returned from most recent to oldest.
									m_items.Add(itemLocator);
								}
							}
						}
						catch { }
					}

				}
			}

			/// <summary>
			/// Paths are escaped so characters such as &lt; or &amp; in a folder name stay valid
			/// XML; writes the whole list each time, replacing earlier settings.
			/// </summary>
			private void Serialize()
			{
				// Create the storage string to persist the items.
				StringBuilder dirLocationsStorage = new StringBuilder();
				foreach (DirectoryInfo dirInfo in m_items)
				{
					dirLocationsStorage.Append(String.Format(@"<{0}>{1}</{0}>", XML_ITEM_TAG, SecurityElement.Escape(dirInfo.FullName)));
				}

				// Store the string.
				m_lssp.SetLocalSettingsXml("Visualization", ID, dirLocationsStorage.ToString());
			}
		}
	}
}
