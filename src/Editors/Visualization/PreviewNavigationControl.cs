/*
 * Shows a single arrow button that fills the control and raises Navigate when clicked. The arrow
 * bitmap follows Direction and the enabled state, switching between a normal and a gray version.
 * An optional background picture with a caption can sit behind the arrow. Drag events on the
 * button are passed on to the control's own DragOver and DragDrop, so hosts subscribe to the
 * control rather than the inner button.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using ELDENIA.Arena.UI.Services.Visualization;

using res = ELDENIA.Arena.UI.Visualization.Properties.Resources;
using System.ComponentModel.Design.Serialization;

namespace ELDENIA.Arena.UI.Editors.Visualization
{
	public sealed class PreviewNavigationControl : UserControl
	{
		/// <summary>
		/// Positions of the arrow bitmaps in imgList, matching the key names assigned in
		/// InitializeComponent.
		/// </summary>
		const int RB_ARROW_INDEX = 3;	// right button
		const int RG_ARROW_INDEX = 0;	// right gray
		const int LB_ARROW_INDEX = 1;	// left button
		const int LG_ARROW_INDEX = 2;	// left gray

		private PNC_NavivationDirection m_Direction;

		private Image m_DefaultNavigationImage;

		private IContainer components;
		private ImageList imgList;
		private Button buttonNav;

		public event EventHandler Navigate;

		#region Constructors

		public PreviewNavigationControl()
		{
			// InitializeComponent must run first because the Direction setter reads and changes
			// buttonNav.
			InitializeComponent();
			Direction = PNC_NavivationDirection.Left;
		}

		public PreviewNavigationControl(PNC_NavivationDirection direction)
		{
			InitializeComponent();
			Direction = direction;
		}

		#endregion

		#region Local Methods

		/// <summary>
		/// Directions other than Left and Right leave the current image untouched.
		/// </summary>
		private void UpdateArrowImage()
		{
			switch (m_Direction)
			{
				case PNC_NavivationDirection.Left:
					buttonNav.Image = buttonNav.Enabled ? res.arrow_lb70 : res.arrow_lg70;
					break;
				case PNC_NavivationDirection.Right:
					buttonNav.Image = buttonNav.Enabled ? res.arrow_rb70 : res.arrow_rg70;
					break;
			}
		}

		private void OnNavigate()
		{
			if (Navigate != null)
				Navigate(this, EventArgs.Empty);
		}

		#endregion

		#region Public methods

		public PNC_NavivationDirection Direction
		{
			get
			{
				return m_Direction;
			}
			set
			{
				m_Direction = value;
				UpdateArrowImage();
			}
		}

		public bool EnabledNavigation
		{
			get
			{
				return buttonNav.Enabled;
			}
			set
			{
				// Disabling also clears the picture and caption; enabling does not restore them,
				// so callers must set them again.
				if (!value)
				{
					buttonNav.BackgroundImage = null;
					buttonNav.Text = null;
				}


				buttonNav.Enabled = value;
				// Drops are accepted only while navigation is enabled.
				buttonNav.AllowDrop = value;
				UpdateArrowImage();
			}
		}

		public string NavigationTitle
		{
			get { return buttonNav.Text; }
			set { buttonNav.Text = value; }
		}

		public Image NavigationImage
		{
			get { return buttonNav.BackgroundImage; }
			// A null value falls back to DefaultNavigationImage, centered instead of zoomed;
			// changing DefaultNavigationImage later does not refresh a fallback already shown.
			set
			{
				if (value != null)
				{
					buttonNav.BackgroundImage = value;
					buttonNav.BackgroundImageLayout = ImageLayout.Zoom;
				}
				else
				{
					buttonNav.BackgroundImage = m_DefaultNavigationImage;
					buttonNav.BackgroundImageLayout = ImageLayout.Center;
				}
			}
		}

		public Image DefaultNavigationImage
		{
			get { return m_DefaultNavigationImage; }
			set { m_DefaultNavigationImage = value; }
		}
		#endregion

		private void buttonNavigate_Click(object sender, EventArgs e)
		{
			OnNavigate();
		}

		private void buttonNav_DragOver(object sender, DragEventArgs e)
		{
			// Re-raises the button's drag event as this control's own, since the button covers the
			// whole surface.
			OnDragOver(e);
		}

		private void buttonNav_DragDrop(object sender, DragEventArgs e)
		{
			OnDragDrop(e);
		}

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PreviewNavigationControl));
			this.imgList = new ImageList(this.components);
			this.buttonNav = new Button();
			this.SuspendLayout();
			// 
			// imgList
			// 
			this.imgList.ImageStream = (ImageListStreamer)resources.GetObject("imgList.ImageStream");
			this.imgList.TransparentColor = Color.Empty;
			this.imgList.Images.SetKeyName(0, "arrow_rg70.png");
			this.imgList.Images.SetKeyName(1, "arrow_lb70.png");
			this.imgList.Images.SetKeyName(2, "arrow_lg70.png");
			this.imgList.Images.SetKeyName(3, "arrow_rb70.png");
			// 
			// buttonNav
			// 
			this.buttonNav.BackColor = Color.LightGray;
			this.buttonNav.BackgroundImageLayout = ImageLayout.Zoom;
			this.buttonNav.Dock = DockStyle.Fill;
			this.buttonNav.FlatAppearance.BorderSize = 3;
			this.buttonNav.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.buttonNav.ForeColor = Color.SlateGray;
			this.buttonNav.Location = new Point(0, 0);
			this.buttonNav.Name = "buttonNav";
			this.buttonNav.Padding = new Padding(15);
			this.buttonNav.Size = new Size(117, 248);
			this.buttonNav.TabIndex = 4;
			this.buttonNav.TextAlign = ContentAlignment.BottomCenter;
			this.buttonNav.UseVisualStyleBackColor = false;
			this.buttonNav.Click += new EventHandler(this.buttonNavigate_Click);
			this.buttonNav.DragDrop += new DragEventHandler(this.buttonNav_DragDrop);
			this.buttonNav.DragOver += new DragEventHandler(this.buttonNav_DragOver);
			// 
			// PreviewNavigationControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.ButtonFace;
			this.BackgroundImageLayout = ImageLayout.Zoom;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Controls.Add(this.buttonNav);
			this.MinimumSize = new Size(100, 250);
			this.Name = "PreviewNavigationControl";
			this.Size = new Size(117, 248);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
