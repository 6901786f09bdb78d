/*
 * Saves a preview control's navigation panel width into a layout as a string item keyed by the
 * control's name, and reads it back to restore the width.
 */
using System;
using System.Windows.Forms;

using ELDENIA.ADK.UI.Layouts;
using ELDENIA.ADK.UI;


namespace ELDENIA.Arena.UI.Editors.Visualization
{
	public class PreviewControlLayout : ControlLayout
	{
		public PreviewControlLayout(PreviewImageControl ctrl) : base(ctrl) {}

		public override void StoreLayout(Layout layout)
		{
			PreviewImageControl ctrl = (PreviewImageControl)m_control;
			LayoutItem item = new LayoutItem(m_control.Name,ctrl.NavigationPanelWidth.ToString());
			layout.AddLayoutItem(item);
		}

		public override void RestoreLayout(Layout layout)
		{
			LayoutItem item = layout[m_control.Name];
			// When no item matches the name, the current width is left unchanged.
			if (item != null) 
			{
				PreviewImageControl ctrl = (PreviewImageControl)m_control;
				ctrl.NavigationPanelWidth = Convert.ToInt32(item.Value);
			}
		}
	}
}
