// Stand-in for the TrackbarEx control of the outside ComCtrlsNet library: a small working
// two-thumb range trackbar written from its callers (PreviewImageControl).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComCtrlsNet
{
	public enum TrackbarSelection { None, Value1, Value2 }

	public enum TrackbarStyle { Normal, RangeBar }

	public struct TrackbarRange
	{
		public TrackbarRange(int value1, int value2)
		{
			Value1 = value1;
			Value2 = value2;
		}

		public int Value1 { get; }
		public int Value2 { get; }
	}

	public class ValueEventArgs : EventArgs
	{
		public ValueEventArgs(TrackbarRange range)
		{
			Range = range;
		}

		public TrackbarRange Range { get; }
	}

	public class TrackbarEx : Control
	{
		private const int ThumbWidth = 9;
		private const int Pad = 4;

		private int m_min, m_max = 10, m_value1, m_value2;
		private int m_smallChange = 1, m_largeChange = 5, m_tickFrequency = 1, m_trackLineWidth = 2;
		private TrackbarSelection m_selection;
		private TrackbarStyle m_style = TrackbarStyle.RangeBar;
		private TickStyle m_tickStyle = TickStyle.None;
		private Color m_rangeBarColor = Color.RoyalBlue, m_tickColor = Color.Black, m_trackLineColor = Color.Gray;
		private bool m_dragging;
		private ToolTip m_tip;

		public TrackbarEx()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			TabStop = true;
		}

		public event EventHandler SelectionChanged;
		public event Action<object, ValueEventArgs> ValueChanged;

		public int Minimum
		{
			get { return m_min; }
			set
			{
				m_min = value;
				if (m_max < m_min) m_max = m_min;
				SetValues(m_value1, m_value2, false);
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
				SetValues(m_value1, m_value2, false);
				Invalidate();
			}
		}

		public int Value1
		{
			get { return m_value1; }
			set { SetValues(value, m_value2); }
		}

		public int Value2
		{
			get { return m_value2; }
			set { SetValues(m_value1, value); }
		}

		public int SmallChange
		{
			get { return m_smallChange; }
			set { m_smallChange = value; }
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

		public TickStyle TickStyle
		{
			get { return m_tickStyle; }
			set { m_tickStyle = value; Invalidate(); }
		}

		public int TrackLineWidth
		{
			get { return m_trackLineWidth; }
			set { m_trackLineWidth = Math.Max(1, value); Invalidate(); }
		}

		public Color RangeBarColor
		{
			get { return m_rangeBarColor; }
			set { m_rangeBarColor = value; Invalidate(); }
		}

		public Color TickColor
		{
			get { return m_tickColor; }
			set { m_tickColor = value; Invalidate(); }
		}

		public Color TrackLineColor
		{
			get { return m_trackLineColor; }
			set { m_trackLineColor = value; Invalidate(); }
		}

		public TrackbarStyle Style
		{
			get { return m_style; }
			set { m_style = value; Invalidate(); }
		}

		// Only the horizontal layout is drawn; the property is kept for the callers.
		public Orientation Orientation { get; set; } = Orientation.Horizontal;

		// Shows the moved thumb's value in a tooltip while dragging.
		public bool ShowValueTooltip { get; set; }

		public TrackbarSelection Selection
		{
			get { return m_selection; }
			set
			{
				if (m_selection == value) return;
				m_selection = value;
				Invalidate();
				SelectionChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private int Clamp(int v)
		{
			return Math.Max(m_min, Math.Min(m_max, v));
		}

		// A range change clamps the values silently (as a WinForms TrackBar does); only value changes report.
		private void SetValues(int v1, int v2, bool notify = true)
		{
			v1 = Clamp(v1);
			v2 = Clamp(v2);
			if (v1 == m_value1 && v2 == m_value2) return;
			m_value1 = v1;
			m_value2 = v2;
			Invalidate();
			if (notify) ValueChanged?.Invoke(this, new ValueEventArgs(new TrackbarRange(v1, v2)));
		}

		private void MoveSelected(int v)
		{
			if (m_selection == TrackbarSelection.Value1) Value1 = v;
			else if (m_selection == TrackbarSelection.Value2) Value2 = v;
		}

		private int SelectedValue
		{
			get { return m_selection == TrackbarSelection.Value2 ? m_value2 : m_value1; }
		}

		private int TrackLeft { get { return Pad + ThumbWidth / 2; } }
		private int TrackRight { get { return Math.Max(TrackLeft, Width - Pad - ThumbWidth / 2 - 1); } }

		private int ValueToX(int v)
		{
			if (m_max == m_min) return TrackLeft;
			return TrackLeft + (int)Math.Round((double)(v - m_min) * (TrackRight - TrackLeft) / (m_max - m_min));
		}

		private int XToValue(int x)
		{
			if (TrackRight == TrackLeft) return m_min;
			return Clamp(m_min + (int)Math.Round((double)(x - TrackLeft) * (m_max - m_min) / (TrackRight - TrackLeft)));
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
			if (m_selection == TrackbarSelection.None) return;
			switch (e.KeyCode)
			{
				case Keys.Left:
				case Keys.Down:
					MoveSelected(SelectedValue - m_smallChange); break;
				case Keys.Right:
				case Keys.Up:
					MoveSelected(SelectedValue + m_smallChange); break;
				case Keys.PageDown:
					MoveSelected(SelectedValue - m_largeChange); break;
				case Keys.PageUp:
					MoveSelected(SelectedValue + m_largeChange); break;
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

			// The nearer thumb is taken; on a tie the selected one, else the side of the click.
			int d1 = Math.Abs(e.X - ValueToX(m_value1));
			int d2 = Math.Abs(e.X - ValueToX(m_value2));
			TrackbarSelection pick;
			if (d1 < d2) pick = TrackbarSelection.Value1;
			else if (d2 < d1) pick = TrackbarSelection.Value2;
			else if (m_selection != TrackbarSelection.None) pick = m_selection;
			else pick = e.X < ValueToX(m_value1) ? TrackbarSelection.Value1 : TrackbarSelection.Value2;
			Selection = pick;

			if (Math.Min(d1, d2) > ThumbWidth / 2)
				MoveSelected(XToValue(e.X));
			m_dragging = true;
			ShowTip();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!m_dragging || (e.Button & MouseButtons.Left) == 0) return;
			int old = SelectedValue;
			MoveSelected(XToValue(e.X));
			if (SelectedValue != old) ShowTip();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			m_dragging = false;
			if (m_tip != null) m_tip.Hide(this);
		}

		private void ShowTip()
		{
			if (!ShowValueTooltip || !IsHandleCreated) return;
			if (m_tip == null) m_tip = new ToolTip();
			m_tip.Show(SelectedValue.ToString(), this, ValueToX(SelectedValue), Height);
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
			int x1 = ValueToX(m_value1), x2 = ValueToX(m_value2);

			using (Pen pen = new Pen(Enabled ? m_trackLineColor : SystemColors.GrayText, m_trackLineWidth))
				g.DrawLine(pen, TrackLeft, cy, TrackRight, cy);

			if (m_style == TrackbarStyle.RangeBar)
			{
				int h = m_trackLineWidth + 4;
				using (Brush b = new SolidBrush(Enabled ? m_rangeBarColor : SystemColors.ControlDark))
					g.FillRectangle(b, Math.Min(x1, x2), cy - h / 2, Math.Abs(x2 - x1) + 1, h);
			}

			if (m_tickStyle != TickStyle.None && m_tickFrequency > 0)
			{
				using (Pen pen = new Pen(m_tickColor))
				{
					for (long v = m_min; v <= m_max; v += m_tickFrequency)
					{
						int x = ValueToX((int)v);
						if (m_tickStyle != TickStyle.BottomRight) g.DrawLine(pen, x, 0, x, 2);
						if (m_tickStyle != TickStyle.TopLeft) g.DrawLine(pen, x, Height - 3, x, Height - 1);
					}
				}
			}

			int th = Math.Max(6, Math.Min(Height - 2 * Pad, 18));
			DrawThumb(g, x1, cy - th / 2, th, m_selection == TrackbarSelection.Value1);
			DrawThumb(g, x2, cy - th / 2, th, m_selection == TrackbarSelection.Value2);
		}

		private void DrawThumb(Graphics g, int x, int top, int height, bool selected)
		{
			Rectangle r = new Rectangle(x - ThumbWidth / 2, top, ThumbWidth - 1, height - 1);
			Color fill = !Enabled ? SystemColors.Control : selected ? SystemColors.Highlight : SystemColors.ControlLight;
			using (Brush b = new SolidBrush(fill))
				g.FillRectangle(b, r);
			g.DrawRectangle(Enabled ? SystemPens.ControlDarkDark : SystemPens.ControlDark, r);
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
