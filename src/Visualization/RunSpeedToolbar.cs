using System.Windows.Forms;

namespace ELDENIA.Arena.UI.Visualization
{
	/// <summary>Lets the host put the run-speed track into its toolbar.</summary>
	public static class RunSpeedToolbar
	{
		public static ToolStripItem CreateTrackItem()
		{
			return new ToolStripControlHost(new ToolbarTrack());
		}
	}
}
