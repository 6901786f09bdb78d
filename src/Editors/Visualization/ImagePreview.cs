/*
 * Defines the data carriers passed between preview editors and their hosts. ImagePreviewInfo
 * bundles one preview entry's identifier, two-level name, file, picture and name lists. The other
 * classes are event payloads for item selection, two-part name selection, drag-and-drop, frame
 * ranges and object insertion. Every value is set once in a constructor and only read afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;


using ELDENIA.Arena.UI.Services.Visualization;

using res = ELDENIA.Arena.UI.Visualization.Properties.Resources;

namespace ELDENIA.Arena.UI.Editors.Visualization
{
	public class ImagePreviewInfo
	{
		public string ID { get; private set; }
		public string NameL1 { get; private set; }
		public string NameL2 { get; private set; }
		public string File { get; private set; }
		public Image Picture { get; private set; }
		public string[] NamesList1 { get; private set; }
		public string[] NamesList2 { get; private set; }

		public ImagePreviewInfo(string id, string nameL1, string nameL2, string file, Image picture, string[] namesList1, string[] namesList2)
		{
			ID = id;
			NameL1 = nameL1;
			NameL2 = nameL2;
			File = file;
			Picture = picture;
			NamesList1 = namesList1;
			NamesList2 = namesList2;
		}

		/// <summary>
		/// Returns NameL1 alone when NameL2 is null or empty, otherwise both names on two lines;
		/// e.g. "Tower" and "North" give "Tower\r\nNorth".
		/// </summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(NameL2))
				return NameL1;
			else
				return string.Format("{0}\r\n{1}", NameL1, NameL2);
		}
	}

	public class ItemSelectedArgs : EventArgs
	{
		public ItemSelectedArgs(string item) { Item = item; }
		public string Item { get; private set; }
	}

	public class SegmentedNameSelectedArgs : EventArgs
	{
		public SegmentedNameSelectedArgs(string nameL1, string nameL2)
		{
			ItemL1 = nameL1;
			ItemL2 = nameL2;
		}
		public string ItemL1 { get; private set; }
		public string ItemL2 { get; private set; }
	}

	/// <summary>
	/// Pairs the WinForms drag data with the dragged item's identifier; unlike the other payloads
	/// it does not derive from EventArgs.
	/// </summary>
	public class DragItemArgs
	{
		public const string ID_APPLY_TO_ALL = "A";

		public DragEventArgs DragArgs { get; private set; }
		public string Item { get; private set; }
		public DragItemArgs(string item, DragEventArgs dragArgs)
		{
			DragArgs = dragArgs;
			Item = item;
		}

		/// <summary>
		/// Case-sensitive comparison with ID_APPLY_TO_ALL; a null Item compares as less than any
		/// string, so it yields false.
		/// </summary>
		public bool ApplyToAll { get { return string.Compare(Item, ID_APPLY_TO_ALL) == 0; } }
	}

	public class FrameEventArgs: EventArgs
	{
		readonly int m_startFrame;
		readonly int m_endFrame;

		/// <summary>
		/// Stores the range as given, with no check that startFrame is not after endFrame.
		/// </summary>
		public FrameEventArgs(int startFrame, int endFrame)
		{
			m_startFrame = startFrame;
			m_endFrame = endFrame;
		}
		public int StartFrame { get { return m_startFrame; } }
		public int EndFrame { get { return m_endFrame; } }
	}

	public class InsertObjectArgs: EventArgs
	{
		readonly string m_objectType;
		readonly bool m_isMultiInsertApplied;

		public InsertObjectArgs(string objectType, bool isMultiInsertApplied)
		{
			m_objectType = objectType;
			m_isMultiInsertApplied = isMultiInsertApplied;
		}

		public string ObjectType { get { return m_objectType; } }
		public bool IsMultiInsertApplied { get { return m_isMultiInsertApplied; } }
	}
}
