// Stand-in for the TrackBarEx control of the outside TeWinControls library: a small working
// single-value slider written from its callers (ToolbarTrack derives from it).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Telerik.WinControls;

namespace TeWinControls
{
	public class TrackBarEx : Control
	{
		private int m_min, m_max = 10, m_value;
		private int m_smallChange = 1, m_largeChange = 5, m_tickFrequency = 1, m_thumbWidth = 7;
		private bool m_showTicks = true, m_showItemToolTips, m_dragging;
		private Color m_sliderAreaColor1 = Color.White, m_sliderAreaColor2 = Color.Gray;
		private ToolTip m_tip;
		private string m_tipText;

		public TrackBarEx()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw
				| ControlStyles.Selectable, true);
			TabStop = true;
		}

		public event ToolTipTextNeededEventHandler ToolTipTextNeeded;
		public event EventHandler ValueChanged;

		/// <summary>Set by the program: the slider moves without OnValueChanged, which only user moves raise.</summary>
		public int Value
		{
			get { return m_value; }
			set { SetValue(value, false); }
		}

		private void SetValue(int value, bool byUser)
		{
			int v = Math.Max(m_min, Math.Min(m_max, value));
			if (v == m_value) return;
			m_value = v;
			Invalidate();
			if (byUser)
				OnValueChanged(EventArgs.Empty);
		}

		public int Minimum
		{
			get { return m_min; }
			set
			{
				m_min = value;
				if (m_max < m_min) m_max = m_min;
				Value = m_value;
				Invalidate();
			}
		}

		public int Maximum
		{
			get { return m_max; }
			set
			{
				m_max = value;
				if (m_min > m_max) m_min = m_max;
				Value = m_value;
				Invalidate();
			}
		}

		public int LargeChange
		{
			get { return m_largeChange; }
			set { m_largeChange = value; }
		}

		public int TickFrequency
		{
			get { return m_tickFrequency; }
			set { m_tickFrequency = value; Invalidate(); }
		}

		public bool ShowTicks
		{
			get { return m_showTicks; }
			set { m_showTicks = value; Invalidate(); }
		}

		public int ThumbWidth
		{
			get { return m_thumbWidth; }
			set { m_thumbWidth = Math.Max(3, value); Invalidate(); }
		}

		public Color SliderAreaColor1
		{
			get { return m_sliderAreaColor1; }
			set { m_sliderAreaColor1 = value; Invalidate(); }
		}

		public Color SliderAreaColor2
		{
			get { return m_sliderAreaColor2; }
			set { m_sliderAreaColor2 = value; Invalidate(); }
		}

		// When set, ToolTipTextNeeded is raised as the mouse moves over the slider and the text shown.
		public bool ShowItemToolTips
		{
			get { return m_showItemToolTips; }
			set
			{
				m_showItemToolTips = value;
				if (!value && m_tip != null)
				{
					m_tip.SetToolTip(this, null);
					m_tipText = null;
				}
			}
		}

		public virtual void OnValueChanged(EventArgs e)
		{
			ValueChanged?.Invoke(this, e);
		}

		private int TrackLeft { get { return m_thumbWidth / 2 + 1; } }
		private int TrackRight { get { return Math.Max(TrackLeft, Width - m_thumbWidth / 2 - 2); } }

		private int ValueToX(int v)
		{
			if (m_max == m_min) return TrackLeft;
			return TrackLeft + (int)Math.Round((double)(v - m_min) * (TrackRight - TrackLeft) / (m_max - m_min));
		}

		private int XToValue(int x)
		{
			if (TrackRight == TrackLeft) return m_min;
			return m_min + (int)Math.Round((double)(x - TrackLeft) * (m_max - m_min) / (TrackRight - TrackLeft));
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			switch (e.KeyCode)
			{
				case Keys.Left:
				case Keys.Down:
					SetValue(m_value - m_smallChange, true); break;
				case Keys.Right:
				case Keys.Up:
					SetValue(m_value + m_smallChange, true); break;
				case Keys.PageDown:
					SetValue(m_value - m_largeChange, true); break;
				case Keys.PageUp:
					SetValue(m_value + m_largeChange, true); break;
				case Keys.Home:
					SetValue(m_min, true); break;
				case Keys.End:
					SetValue(m_max, true); break;
				default:
					return;
			}
			e.Handled = true;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left) return;
			Focus();
			m_dragging = true;
			Invalidate();
			SetValue(XToValue(e.X), true);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (m_dragging && (e.Button & MouseButtons.Left) != 0)
				SetValue(XToValue(e.X), true);
			UpdateToolTip();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			m_dragging = false;
			Invalidate();
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			UpdateToolTip();
		}

		private void UpdateToolTip()
		{
			if (!m_showItemToolTips) return;
			ToolTipTextNeededEventArgs args = new ToolTipTextNeededEventArgs();
			ToolTipTextNeeded?.Invoke(this, args);
			string text = string.IsNullOrEmpty(args.ToolTipText) ? null : args.ToolTipText;
			if (text == m_tipText) return;
			m_tipText = text;
			if (m_tip == null) m_tip = new ToolTip();
			m_tip.SetToolTip(this, text);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			int cy = Height / 2;

			// Slider area: a thin gradient bar from SliderAreaColor1 (left) to SliderAreaColor2 (right).
			Rectangle area = new Rectangle(TrackLeft, cy - 2, Math.Max(1, TrackRight - TrackLeft), 4);
			Color c1 = Enabled ? m_sliderAreaColor1 : SystemColors.ControlLight;
			Color c2 = Enabled ? m_sliderAreaColor2 : SystemColors.ControlDark;
			using (Brush b = new LinearGradientBrush(new Rectangle(area.X - 1, area.Y, area.Width + 2, area.Height), c1, c2, LinearGradientMode.Horizontal))
				g.FillRectangle(b, area);
			g.DrawRectangle(SystemPens.ControlDark, area);

			if (m_showTicks && m_tickFrequency > 0)
			{
				for (long v = m_min; v <= m_max; v += m_tickFrequency)
				{
					int x = ValueToX((int)v);
					g.DrawLine(SystemPens.ControlDark, x, Height - 3, x, Height - 1);
				}
			}

			int th = Math.Max(6, Height - 4);
			Rectangle thumb = new Rectangle(ValueToX(m_value) - m_thumbWidth / 2, cy - th / 2, m_thumbWidth - 1, th - 1);
			using (Brush b = new SolidBrush(!Enabled ? SystemColors.Control : m_dragging ? SystemColors.Highlight : SystemColors.ControlLightLight))
				g.FillRectangle(b, thumb);
			g.DrawRectangle(Enabled ? SystemPens.ControlDarkDark : SystemPens.ControlDark, thumb);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_tip != null)
			{
				m_tip.Dispose();
				m_tip = null;
			}
			base.Dispose(disposing);
		}
	}
}
