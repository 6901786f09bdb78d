// Stand-in for the tooltip text types of the outside Telerik.WinControls library: a small working
// replacement written from its callers (TeWinControls.TrackBarEx raises the event).
using System;

namespace Telerik.WinControls
{
	public delegate void ToolTipTextNeededEventHandler(object sender, ToolTipTextNeededEventArgs e);

	public class ToolTipTextNeededEventArgs : EventArgs
	{
		public string ToolTipText { get; set; }
	}
}
