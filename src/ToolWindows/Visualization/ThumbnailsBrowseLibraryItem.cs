using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.Security;
using ELDENIA.ADK.UI.Services;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.DataStore.Engine;
using ELDENIA.Arena.UI.Controls;
using ELDENIA.Arena.UI.Dialogs.Visualization;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.UI.ToolWindows.Visualization
{
	/// <summary>
	/// Combo entry that opens the library browser and keeps a persisted list of recently chosen
	/// library IDs.
	/// </summary>
	public class ThumbnailsBrowseLibraryItem : ThumbnailsNavigationItem, IThumbnailsNavigationParentList
	{
		// Constants/Data members ------------------------------------------------------------
		private const string BROWSE_LABEL = "   (Browse library...)";

		private ComboBox m_combo = null;  // The combobox displaying the navigation tree.
		private ThumbnailsLibraryRecentItemsList m_RecentList = null;  // The most recently selected projects and datastore folders.

		// Constructor -----------------------------------------------------------------------
		public ThumbnailsBrowseLibraryItem(ComboBox comboControl, int recentListCapacity)
		{
			m_combo = comboControl;
			m_RecentList = new ThumbnailsLibraryRecentItemsList(recentListCapacity);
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
		/// Returns false when the dialog is cancelled; an OK with an empty selection still returns
		/// true with no thumbnails.
		/// </summary>
		public override bool Navigate(ref bool sourceListUpdated, out string selectedItemText, out ThumbInfo[] thumbs)
		{
			bool navigationStatus = false;
			thumbs = null;
			selectedItemText = null;
			sourceListUpdated = false;

			LibraryBrowserDialog dialog = new LibraryBrowserDialog();
			try
			{
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					string libID = dialog.SelectedLibrary;
					if (!string.IsNullOrEmpty(libID))
					{
						// Set before the child navigates, so the child does not add the same ID to
						// the recent list again.
						sourceListUpdated = true;
						ThumbnailsNavigationItem child = new ThumbnailsLibraryClassItem(this, libID);
						// Relies on the combo items' equality with the new child; when it already
						// lists the child the recent list is left unchanged here, though the
						// child's own Navigate may still add it if sourceListUpdated is false.
						if (!m_combo.Items.Contains(child))
						{
							// Child is not already in the combobox, so it must be added
							// to the parent list.
							m_RecentList.Add(libID);
						}

						m_combo.Text = child.ToString();
						navigationStatus = child.Navigate(ref sourceListUpdated, out selectedItemText, out thumbs);
					}
					else
					{
						navigationStatus = true;
					}
				}
			}
			finally
			{
				// Disposed in finally so the dialog is released even if navigation throws.
				dialog.Dispose();
			}

			return navigationStatus;
		}

		/// <summary>
		/// Null IDs and IDs whose item construction throws are skipped.
		/// </summary>
		public override ThumbnailsNavigationItem[] GetChildren()
		{
			string[] libIDs = m_RecentList.ToArray();
			if (libIDs != null)
			{
				List<ThumbnailsLibraryClassItem> libraryItems = new List<ThumbnailsLibraryClassItem>();
				foreach (string libID in libIDs)
				{
					try 
					{
                        if (libID != null)
                            libraryItems.Add(new ThumbnailsLibraryClassItem(this, libID));
					}
					catch { }
				}

				return libraryItems.ToArray();
			}

			return null;
		}

		// IThumbnailsNavigationParentList interface -------------------------------------------
		public void UpdateParentList(string selectedItemID)
		{
			m_RecentList.Add(selectedItemID);
		}

		// ThumbnailsLibraryRecentItemsList ------------------------------------------------
		/// <summary>
		/// Implements functionality for recently used **Libraries** comboboxes.
		/// </summary>
		private class ThumbnailsLibraryRecentItemsList
		{
			// Constants ---------------------------------------------------------------------
			private const char LIST_SEPARATOR = '|';
			private const string ID = "ThumbnailsLibraryRecentItemsList";
			private const string XML_ITEM_TAG = "item";

			// Data Members ------------------------------------------------------------------
			private ELDENIA.Arena3D.Design.Visualization m_visualization = null;
			private List<string> m_items = new List<string>();  // Holds the items in reverse order of use.
			private int m_capacity = 0;

			// Constructor -------------------------------------------------------------------
			public ThumbnailsLibraryRecentItemsList(int depth)
			{
				m_capacity = depth;
				m_visualization = (ELDENIA.Arena3D.Design.Visualization)((DataAccessPort)CDataAccessServiceProvider.Instance.DocumentPort).DocumentRoot.Data;
				Deserialize();
			}

			// ThumbnailsLibraryRecentItemsList Methods --------------------------------------
			public string[] ToArray()
			{
				if (m_items == null)
					return null;

				return m_items.ToArray();
			}

			/// <summary>
			/// Comparison here is exact and case-sensitive, unlike the folder list.
			/// </summary>
			public void Add(string itemID)
			{
				if (m_items.Contains(itemID))
				{
					int indexToRemove = m_items.IndexOf(itemID);
					m_items.RemoveAt(indexToRemove);
				}

				m_items.Insert(0, itemID);  // Most recent at the beginning of list.
				// With a capacity of 0 the item just inserted is removed again, so the list stays
				// empty.
				if (m_items.Count > m_capacity)
				{
					// Remove last item so that list does not exceed the designated
					// capacity.
					m_items.RemoveAt(m_items.Count-1);
				}

				// Store list to disk.
				Serialize();
			}

			/// <summary>
			/// Reads at most m_capacity stored IDs in stored order; unlike folders, nothing is
			/// checked for existence.
			/// </summary>
			private void Deserialize()
			{
				XmlNode root = LocalSettingsServiceProvider.Instance.GetLocalSettings("Visualization", ID);
				m_items.Clear();
				if (root != null)
				{
					// Retrieve and store datastore paths into m_items.
					XmlNodeList nodeList = root.SelectNodes(XML_ITEM_TAG);
					int nodesToRead = m_capacity;
					foreach (XmlNode node in nodeList)
					{
						string itemText = null;
						try
						{
							itemText = node.InnerText;
							if (nodesToRead-- > 0)
							{
								// Currently recently used query strings are
								// returned from most recent to oldest.
								m_items.Add(itemText);
							}
						}
						catch { }
					}
				}
			}

			private void Serialize()
			{
				// Create the storage string to persist the items.
				StringBuilder libLocationsStorage = new StringBuilder();
				foreach (string itemText in m_items)
				{
					// Escaped so IDs containing XML characters round-trip through the settings.
					libLocationsStorage.Append(String.Format(@"<{0}>{1}</{0}>", XML_ITEM_TAG, SecurityElement.Escape(itemText)));
				}

				// Store the string.
				LocalSettingsServiceProvider.Instance.SetLocalSettingsXml("Visualization", ID, libLocationsStorage.ToString());
			}
		}
	}
}
