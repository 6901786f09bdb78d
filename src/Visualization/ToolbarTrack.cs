/*
 * Binds a slider to the visualization document's TimeUnitsPerFrame on an exponential scale. Moving
 * the slider writes the converted speed into the document, marks the document dirty and announces
 * the change. In the other direction, the control listens for that change coming from elsewhere
 * and moves the slider through RefreshRunSpeed, which sets a flag so the new value is not written
 * back. The subscription made in the constructor is removed in Dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using TeWinControls;
using ELDENIA.Arena.UI.Visualization.Properties;
using System.Windows.Forms.VisualStyles;
using ELDENIA.ADK.UI.Services;
using ELDENIA.ADK.UI.States;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.Commands;
using ELDENIA.Arena.Logic;

namespace ELDENIA.Arena.UI.Visualization
{
	internal class ToolbarTrack : TrackBarEx
	{
		#region Constants

    #region Property Constants

    /// <summary>
    /// Property name sent in ObjectModified states and also used to filter received ones.
    /// </summary>
    private const string RunSpeedProperty = "SimulationSpeedFactor";

    #endregion

		#endregion

		#region Constructor

		public ToolbarTrack()
		{
			if (Application.RenderWithVisualStyles)
			{
				m_renderer = new VisualStyleRenderer(VisualStyleElement.ExplorerBar.NormalGroupBackground.Normal);
			}

			m_ssp = CStateServiceProvider.Instance;

			// Must be assigned before the RefreshRunSpeed call at the end of the constructor,
			// which reads it.
			m_rootData = ((DataAccessPort)CDataAccessServiceProvider.Instance.DocumentPort).DocumentRoot as BCVisualization;
			
			this.Size = this.MinimumSize = new System.Drawing.Size(120, 19);
			this.Minimum = 0;
			// 53 is the track that TrackToSpeed clamps to 100 and SpeedToTrack maps 100 back to.
			this.Maximum = 53;
			
			this.LargeChange = 5;
			this.TickFrequency = 1;
			this.ShowTicks = false;
			this.ThumbWidth = 7;

      this.DoubleBuffered = true;

			this.SliderAreaColor1 = Color.FromArgb(214, 225, 245);
			this.SliderAreaColor2 = Color.FromArgb(42, 90, 182);

      this.ShowItemToolTips = true;
			this.ToolTipTextNeeded += new Telerik.WinControls.ToolTipTextNeededEventHandler(this.ToolbarTrack_ToolTipTextNeeded);

			//add the handler for ObjectModified that will update the speed
			m_ssp.SubscribeState(ObjectModifiedStateChange, typeof(DataAccess_ObjectModified));

			// Initialize the run speed value
			this.RefreshRunSpeed();
		}

		#endregion

		#region OnDispose

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_ssp.UnsubscribeState(this.ObjectModifiedStateChange, typeof(DataAccess_ObjectModified));
			}
			base.Dispose(disposing);
		}

		#endregion

		public override void OnValueChanged(EventArgs e)
		{
			base.OnValueChanged(e);
			// A value set by RefreshRunSpeed only shows the document's speed.
			if (m_refreshing)
				return;

			// Dirty is raised before ObjectModified, and both come after the new speed is written.
			m_rootData.Data.TimeUnitsPerFrame = TrackToSpeed(this.Value);

			// Generate DataAccess_Dirty(true) state
			m_ssp.SetState(new DataAccess_Dirty(true));

			// Generate DataAccess_ObjectModified state
			DataAccess_ObjectModified newState = new DataAccess_ObjectModified(m_rootData, ModificationType.Edit);
			newState.ChangedProperty = RunSpeedProperty;
			newState.IgnoreSender(this);			// making sure the track won't handle that state to avoid updating it's value
			m_ssp.SetState(newState);
		}

		public void RefreshRunSpeed()
		{
			// Setting Value raises OnValueChanged; the flag makes that call return early.
			m_refreshing = true;
			this.Value = SpeedToTrack(m_rootData.Data.TimeUnitsPerFrame);
			m_refreshing = false;
		}

		/// <summary>
		/// Shifts the track by 20 and multiplies 0.00001 by 1.25 per step; e.g. track 0 gives
		/// 0.00001 × 1.25^20 ≈ 0.00087, and track 53 gives about 119, clamped to 100.
		/// </summary>
		protected double TrackToSpeed(int track)
		{
			track += 20;

			double speed = 0.00001d;
			if (track > 0)
				speed *= Math.Pow(1.25d, track);
			return Math.Min(speed, 100);    // max of full frame rate.
		}

		protected int SpeedToTrack(double speed)
		{
			// Inverse of TrackToSpeed, rounded to the nearest step; 100 would give 72, i.e. track
			// 52, so it is forced to 73, which maps back to 53.
			int track = (int)((Math.Log(speed / .00001d) / Math.Log(1.25d)) + .5d);
			if (speed == 100)
				track = 73;
			track -= 20;
			return track;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (!DrawParentBackground(e.Graphics, e.ClipRectangle))
			{
				base.OnPaintBackground(e);
			}
		}

		/// <summary>
		/// With visual styles, the parent's background is painted behind the track and true is
		/// returned; otherwise the caller uses default painting.
		/// </summary>
		protected bool DrawParentBackground(Graphics g, Rectangle rect)
		{
			if (m_renderer != null)
			{
				m_renderer.DrawParentBackground(g, rect, this.Parent);
				return true;
			}
			return false;
		}

		private void ToolbarTrack_ToolTipTextNeeded(object sender, Telerik.WinControls.ToolTipTextNeededEventArgs e)
		{
			e.ToolTipText = CServiceManager.Instance.ApplicationResourceReader.GetString("", "ToolbarTrack.ToolTipText");
		}

    #region Event Handlers

    private void ObjectModifiedStateChange(StateBase state)
    {
      if (state is DataAccess_ObjectModified)
      {
        DataAccess_ObjectModified args = (DataAccess_ObjectModified)state;
        // Changes to other properties or objects leave the slider alone.
        if (args.Value is BCVisualization && args.ChangedProperty == RunSpeedProperty)
        {
          this.RefreshRunSpeed();
        }
      }
    }

    #endregion

		private VisualStyleRenderer m_renderer;
    private CStateServiceProvider m_ssp;
		private BCVisualization m_rootData;
		private bool m_refreshing;
	}
}
