namespace ELDENIA.Arena.UI.Controls {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Shows thumbnails in rows that wrap to the width, with vertical scrolling. Each item is a
	/// square picture of ThumbWidth pixels (a frame until its image arrives) with its name below.
	/// Click selects, hovering shows the item's tooltip, dragging starts a ThumbInfo drag.
	/// The scroll bar is an own child control, so the layout width is the same under .NET and Mono.
	/// </summary>
	public class TeThumbnailsCtrl : UserControl {

		const int PADDING = 4;		// inside a cell, around picture and name
		const int SPACING = 6;		// between cells and at the edges
		const int DEFAULT_THUMB_WIDTH = 100;

		class ThumbItem {
			public ThumbInfo Info;
			public Image Image;
			public Rectangle Bounds;	// cell in content coordinates (not scrolled)
		}

		List<ThumbItem> m_items = new List<ThumbItem>();
		int m_thumbWidth = DEFAULT_THUMB_WIDTH;
		bool m_performUpdateOnResize = true;
		int m_selectedIndex = -1;
		int m_hoverIndex = -1;
		int m_dragIndex = -1;
		Rectangle m_dragBox = Rectangle.Empty;
		ToolTip m_toolTip;
		VScrollBar m_vScroll;
		StringFormat m_nameFormat;

		/// <summary>
		/// Raised only when the items must be reloaded (a thumb size change), never on repaint;
		/// hides Control.Invalidated.
		/// </summary>
		public new event InvalidateEventHandler Invalidated;

		public TeThumbnailsCtrl() {
			this.SetStyle( ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor, true );
			m_toolTip = new ToolTip();
			m_toolTip.ShowAlways = true;
			m_nameFormat = new StringFormat( StringFormatFlags.NoWrap );
			m_nameFormat.Alignment = StringAlignment.Center;
			m_nameFormat.Trimming = StringTrimming.None;
			m_vScroll = new VScrollBar();
			m_vScroll.Dock = DockStyle.Right;
			m_vScroll.Visible = false;
			m_vScroll.ValueChanged += new EventHandler( this.vScroll_ValueChanged );
			this.Controls.Add( m_vScroll );
		}

		protected override void Dispose(bool disposing) {
			if( disposing ) {
				DisposeImages();
				m_items.Clear();
				if( m_toolTip != null ) {
					m_toolTip.Dispose();
					m_toolTip = null;
				}
				if( m_nameFormat != null ) {
					m_nameFormat.Dispose();
					m_nameFormat = null;
				}
				m_vScroll.ValueChanged -= new EventHandler( this.vScroll_ValueChanged );
			}
			base.Dispose( disposing );
		}

		#region Public Members

		/// <summary>
		/// Side of the square picture in pixels. A new value re-lays out the items and raises
		/// Invalidated so the owner reloads them at the new size.
		/// </summary>
		[DefaultValue(DEFAULT_THUMB_WIDTH)]
		public int ThumbWidth {
			get { return m_thumbWidth; }
			set {
				if( value < 1 ) {
					throw new ArgumentOutOfRangeException( "value", value, "ThumbWidth must be positive." );
				}
				if( value != m_thumbWidth ) {
					m_thumbWidth = value;
					LayoutItems();
					InvalidateEventHandler handler = this.Invalidated;
					if( handler != null ) {
						handler( this, new InvalidateEventArgs(this.ClientRectangle) );
					}
				}
			}
		}

		/// <summary>
		/// When true a resize re-lays out the items; when false a resize does nothing. Setting it
		/// back to true lays out for the current size.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool PerformUpdateOnResize {
			get { return m_performUpdateOnResize; }
			set {
				if( value != m_performUpdateOnResize ) {
					m_performUpdateOnResize = value;
					if( value ) {
						LayoutItems();
					}
				}
			}
		}

		/// <summary>Removes all items and disposes their images.</summary>
		public void ClearAllItems() {
			DisposeImages();
			m_items.Clear();
			m_selectedIndex = -1;
			m_dragIndex = -1;
			SetHoverIndex( -1 );
			m_vScroll.Value = 0;
			LayoutItems();
		}

		/// <summary>Adds one item per thumb, in the given order, each without a picture yet.</summary>
		public void CreateItems(ThumbInfo[] thumbs) {
			if( thumbs == null ) {
				return;
			}
			foreach( ThumbInfo ti in thumbs ) {
				if( ti != null ) {
					ThumbItem item = new ThumbItem();
					item.Info = ti;
					m_items.Add( item );
				}
			}
			LayoutItems();
		}

		/// <summary>
		/// Sets the picture of the items whose FileID matches; the control then owns the image and
		/// disposes it when replaced or cleared. Unknown IDs are ignored.
		/// </summary>
		public void UpdateItem(string fileID, Image img) {
			if( fileID == null ) {
				return;
			}
			Point offset = this.ScrollOffset;
			foreach( ThumbItem item in m_items ) {
				if( string.Equals(item.Info.FileID, fileID, StringComparison.Ordinal) ) {
					if( item.Image != null && item.Image != img ) {
						item.Image.Dispose();
					}
					item.Image = img;
					Rectangle r = item.Bounds;
					r.Offset( offset );
					Invalidate( r );
				}
			}
		}

		#endregion

		#region Layout / Painting

		protected override void OnResize(EventArgs e) {
			base.OnResize( e );
			if( m_performUpdateOnResize ) {
				LayoutItems();
			}
		}

		Size CellSize {
			get { return new Size( m_thumbWidth + 2 * PADDING, m_thumbWidth + 3 * PADDING + this.Font.Height ); }
		}

		// Client offset of the content (scrolled up by the scroll bar value).
		Point ScrollOffset {
			get { return new Point( 0, m_vScroll.Visible ? -m_vScroll.Value : 0 ); }
		}

		// Rows wrap to the client width (at least one column). When the rows are taller than the
		// client area the scroll bar is shown and the rows are wrapped again to the narrower width.
		void LayoutItems() {
			Size client = this.ClientSize;
			int height = ArrangeItems( client.Width );
			bool scroll = height > client.Height;
			if( scroll ) {
				height = ArrangeItems( client.Width - m_vScroll.Width );
				// The value is kept inside the new range before the range changes.
				int largeChange = Math.Max( 1, client.Height );
				int value = Math.Min( m_vScroll.Value, Math.Max(0, height - largeChange) );
				m_vScroll.Value = value;
				m_vScroll.Minimum = 0;
				m_vScroll.Maximum = Math.Max( 0, height - 1 );
				m_vScroll.LargeChange = largeChange;
				m_vScroll.SmallChange = Math.Max( 1, this.CellSize.Height / 4 );
				m_vScroll.Value = Math.Min( value, MaxScrollValue );
			} else {
				m_vScroll.Value = 0;
			}
			m_vScroll.Visible = scroll;
			Invalidate();
		}

		// Places the items for the given width and returns the content height.
		int ArrangeItems(int width) {
			Size cell = this.CellSize;
			int columns = Math.Max( 1, (width - SPACING) / (cell.Width + SPACING) );
			for( int i = 0; i < m_items.Count; i++ ) {
				int x = SPACING + (i % columns) * (cell.Width + SPACING);
				int y = SPACING + (i / columns) * (cell.Height + SPACING);
				m_items[i].Bounds = new Rectangle( x, y, cell.Width, cell.Height );
			}
			int rows = (m_items.Count + columns - 1) / columns;
			return (rows > 0) ? SPACING + rows * (cell.Height + SPACING) : 0;
		}

		int MaxScrollValue {
			get { return Math.Max( 0, m_vScroll.Maximum - m_vScroll.LargeChange + 1 ); }
		}

		void vScroll_ValueChanged(object sender, EventArgs e) {
			SetHoverIndex( -1 );
			Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			base.OnMouseWheel( e );
			if( m_vScroll.Visible ) {
				int value = m_vScroll.Value - e.Delta / 120 * 3 * m_vScroll.SmallChange;
				m_vScroll.Value = Math.Max( 0, Math.Min(MaxScrollValue, value) );
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint( e );
			Point offset = this.ScrollOffset;
			for( int i = 0; i < m_items.Count; i++ ) {
				Rectangle r = m_items[i].Bounds;
				r.Offset( offset );
				if( r.IntersectsWith(e.ClipRectangle) ) {
					DrawItem( e.Graphics, m_items[i], r, i == m_selectedIndex );
				}
			}
		}

		void DrawItem(Graphics g, ThumbItem item, Rectangle cell, bool selected) {
			if( selected ) {
				using( Brush b = new SolidBrush(SystemColors.Highlight) ) {
					g.FillRectangle( b, cell );
				}
			}
			Rectangle pic = new Rectangle( cell.X + PADDING, cell.Y + PADDING, m_thumbWidth, m_thumbWidth );
			if( item.Image != null ) {
				// Fitted into the square, keeping the aspect ratio.
				Size size = item.Image.Size;
				float scale = Math.Min( (float)pic.Width / Math.Max(1, size.Width), (float)pic.Height / Math.Max(1, size.Height) );
				int w = Math.Max( 1, (int)(size.Width * scale) );
				int h = Math.Max( 1, (int)(size.Height * scale) );
				g.DrawImage( item.Image, new Rectangle(pic.X + (pic.Width - w) / 2, pic.Y + (pic.Height - h) / 2, w, h) );
			} else {
				using( Pen p = new Pen(SystemColors.ControlDark) ) {
					g.DrawRectangle( p, pic.X, pic.Y, pic.Width - 1, pic.Height - 1 );
				}
			}
			// One line, centred, cut with an ellipsis when longer than the cell.
			RectangleF text = new RectangleF( cell.X + 1, pic.Bottom + PADDING, cell.Width - 2, this.Font.Height + PADDING );
			using( Brush b = new SolidBrush(selected ? SystemColors.HighlightText : this.ForeColor) ) {
				g.DrawString( FitText(g, item.Info.Name, text.Width), this.Font, b, text, m_nameFormat );
			}
		}

		// The text shortened with "..." to fit the width; done here because Mono ignores the
		// trimming of centred single-line text.
		string FitText(Graphics g, string text, float width) {
			const string ELLIPSIS = "...";
			if( string.IsNullOrEmpty(text) || g.MeasureString(text, this.Font).Width <= width ) {
				return text;
			}
			int low = 0, high = text.Length - 1;
			while( low < high ) {
				int mid = (low + high + 1) / 2;
				if( g.MeasureString(text.Substring(0, mid) + ELLIPSIS, this.Font).Width <= width ) {
					low = mid;
				} else {
					high = mid - 1;
				}
			}
			return text.Substring( 0, low ) + ELLIPSIS;
		}

		#endregion

		#region Mouse

		// Index of the item under a client point, or -1.
		int HitTest(Point pt) {
			Point offset = this.ScrollOffset;
			pt.Offset( -offset.X, -offset.Y );
			for( int i = 0; i < m_items.Count; i++ ) {
				if( m_items[i].Bounds.Contains(pt) ) {
					return i;
				}
			}
			return -1;
		}

		void SetHoverIndex(int index) {
			if( index != m_hoverIndex ) {
				m_hoverIndex = index;
				if( m_toolTip != null ) {
					string text = (index >= 0) ? m_items[index].Info.ToolTip : null;
					m_toolTip.SetToolTip( this, text );
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown( e );
			Focus();
			int index = HitTest( e.Location );
			if( index != m_selectedIndex ) {
				m_selectedIndex = index;
				Invalidate();
			}
			if( e.Button == MouseButtons.Left && index >= 0 ) {
				m_dragIndex = index;
				Size dragSize = SystemInformation.DragSize;
				m_dragBox = new Rectangle( new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize );
			} else {
				m_dragIndex = -1;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove( e );
			if( m_dragIndex >= 0 && (e.Button & MouseButtons.Left) != 0 ) {
				if( !m_dragBox.Contains(e.Location) ) {
					ThumbInfo ti = m_items[m_dragIndex].Info;
					m_dragIndex = -1;
					SetHoverIndex( -1 );
					DoDragDrop( new DataObject(Thumbnails.DATA_FORMAT, ti.ToXml()), DragDropEffects.Copy );
				}
				return;
			}
			SetHoverIndex( HitTest(e.Location) );
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp( e );
			m_dragIndex = -1;
		}

		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave( e );
			SetHoverIndex( -1 );
		}

		#endregion

		void DisposeImages() {
			foreach( ThumbItem item in m_items ) {
				if( item.Image != null ) {
					item.Image.Dispose();
					item.Image = null;
				}
			}
		}
	}
}
