/*
 * Builds thumbnails for the current document's library resources of one type, meshes or textures.
 * The label from ToString also serves as the ID and the selected item text. Navigate reads the
 * library from the open visualization document and keeps only resources that are not application
 * resources, match the type and loaded without error. Each kept resource gets a numbered tooltip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELDENIA.Arena.UI.Controls;
using ELDENIA.Arena.UI.Services.Visualization;
using ELDENIA.ADK.UI.Services;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.UI.ToolWindows.Visualization
{
	public class ThumbnailsProjectResourceFolderItem : ThumbnailsNavigationItem
	{
		// Constants/Data members ------------------------------------------------------------
		private const string TOOLTIP_FORMATTER = "[{0}]\r\n{1}\r\n{2} frames";

		public const string MESHES = "Meshes";
		public const string TEXTURES = "Textures";

		private ResourceType m_libraryPathType = ResourceType.Mesh;  // Sample: Meshes

		// Constructor -----------------------------------------------------------------------
		public ThumbnailsProjectResourceFolderItem(ResourceType libraryPathType)
		{
			m_libraryPathType = libraryPathType;
		}

		// ThumbnailsNavigationItem ----------------------------------------------------------
		protected override string ID
		{
			get
			{
				return ToString();
			}
		}

		public override string ToString()
		{
			switch (m_libraryPathType)
			{
				case ResourceType.Mesh:
					return MESHES;
				case ResourceType.Texture:
					return TEXTURES;
				default:
					// Any other resource type gets this label, which then also becomes the ID and
					// the selected text.
					return "ThumbnailsProjectResourceFolderItem: invalid item";
			}
		}

		public override bool Navigate(ref bool sourceListUpdated, out string selectedItemText, out ThumbInfo[] thumbs)
		{
			thumbs = null;
			// This item has no recent-items parent, so it never reports the source list as
			// updated.
			sourceListUpdated = false;
			selectedItemText = ToString();

            // Instantiate the singleton.
            GraphicResourceProvider provider = GraphicResourceProvider.Instance;

			// Create the thumbnails.
			List<ThumbInfo> tempThumbs = new List<ThumbInfo>();

			ELDENIA.Arena3D.Design.Visualization docVisualization = (ELDENIA.Arena3D.Design.Visualization)((DataAccessPort)CDataAccessServiceProvider.Instance.DocumentPort).DocumentRoot.Data;
			Library library = docVisualization.Library;

			// Create string used for the tooltip.
			string toolTip;
			// The counter advances only for kept resources, so the second kept resource named Rock
			// with 4 frames gets the tooltip "[2]", "Rock", "4 frames" on three lines.
			int i = 1;
			// With no graphic resources at all, thumbs stays null; with resources but none
			// matching, it becomes an empty array. True is returned in both cases.
			if (library.GraphicResources.Count > 0)
			{
				foreach (ResourceFile resFile in library.GraphicResources)
				{
					if (!resFile.IsApplicationResource && m_libraryPathType == resFile.Type && !resFile.ExistLoadError)
					{
						toolTip = string.Format(TOOLTIP_FORMATTER, i++, resFile.Name, resFile.NumberOfFrames);
						tempThumbs.Add(new ThumbInfo(resFile.Name, resFile.ID, ThumbInfo._RESOURCE, toolTip));
					}
				}

				// Add the thumb infos to the out thumbs parameter.
				thumbs = tempThumbs.ToArray();
			}

			return true;
		}
	}
}
