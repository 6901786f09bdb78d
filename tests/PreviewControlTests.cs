using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ComCtrlsNet;
using ELDENIA.ADK.UI.Layouts;
using ELDENIA.Arena.UI.Editors.Visualization;
using ELDENIA.Arena.UI.Services.Visualization;
using Xunit;

namespace ELDENIA.Visualization.Tests
{
	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so each shown form
	/// lives for exactly one test.
	/// </summary>
	public class PreviewControlTests : IDisposable
	{
		/// <summary>
		/// Only Shown sets this; tests that build the control without a form leave it null, which
		/// Dispose allows for.
		/// </summary>
		private Form m_form;

		public void Dispose()
		{
			// The null check covers the tests that never call Shown.
			if (m_form != null)
				m_form.Dispose();
		}

		// Names "n<id>" (level 2 "m<id>" when segmented), file "f<id>", no picture.
		private static ImagePreviewInfo Preview(string id, PreviewImageSizeType size, CameraViewType view, Color back, bool reset)
		{
			// The size, view, colour and reset arguments are ignored, so every item offers the
			// same level-1 and level-2 names. Combo index 2 therefore always means "n3", which
			// InsertModeRules relies on.
			return new ImagePreviewInfo(id, "n" + id, "m" + id, "f" + id, null, new[] { "n1", "n2", "n3" }, new[] { "m1", "m2" });
		}

		// A shown form 800 wide with the control docked in it, for layout and visibility.
		private PreviewImageControl Shown(int width = 800)
		{
			// Host.Start runs first so each test gets a fresh shell and an empty Reports list.
			Host.Start();
			// ClientSize sets the width the docked control fills, so the splitter limits below are
			// quarters of this width, e.g. 800 / 4 = 200.
			m_form = new Form { ClientSize = new Size(width, 400) };
			PreviewImageControl ctrl = new PreviewImageControl { Name = "preview", Dock = DockStyle.Fill };
			m_form.Controls.Add(ctrl);
			m_form.Show();
			// Pumping lets docking, handle creation and layout finish before any size or Visible
			// is read.
			Host.Pump();
			return ctrl;
		}

		private static DragEventArgs Drag()
		{
			// Effect starts as Copy, so an assertion of None or Move shows that the control or a
			// handler changed it.
			return new DragEventArgs(new DataObject("x"), 0, 10, 10, DragDropEffects.All, DragDropEffects.Copy);
		}

		private static bool BlueArrow(PreviewNavigationControl nav)
		{
			// The pixel at (35, 35) stands for the arrow colour: blue outweighing red means an
			// enabled arrow. This needs the button image to be a Bitmap of at least 36 × 36.
			Color c = ((Bitmap)Host.Field<Button>(nav, "buttonNav").Image).GetPixel(35, 35);
			return c.B > c.R;
		}

		// The right arrow moves the selection; the ends grey out.
		[Fact]
		public void NavigationButtonsMoveTheSelection()
		{
			Host.Start();
			PreviewImageControl ctrl = new PreviewImageControl();
			// Each item has a single level-1 name and no level-2 name, so navigation titles are
			// one line.
			ctrl.Init((id, size, view, back, reset) => new ImagePreviewInfo(id, "n" + id, null, "f" + id, null, new[] { "n" + id }, null), false, "1", "2", "3");
			PreviewNavigationControl left = Host.Field<PreviewNavigationControl>(ctrl, "navLeft");
			PreviewNavigationControl right = Host.Field<PreviewNavigationControl>(ctrl, "navRight");
			// Init selects the first item, so there is nothing to the left yet.
			Assert.False(left.EnabledNavigation);

			// The private click handler is called directly; two calls move the selection from 0 to
			// 2.
			Host.Call(ctrl, "navRight_Navigate", right, System.EventArgs.Empty);
			Host.Call(ctrl, "navRight_Navigate", right, System.EventArgs.Empty);

			Assert.Equal(2, ctrl.SelectedItemIndex);
			Assert.False(right.EnabledNavigation);
			Assert.True(left.EnabledNavigation);
			// The left button names the item before the selection: index 1, whose name is "n2".
			Assert.Equal("n2", left.NavigationTitle);
		}

		// Large picture in the middle, medium ones at the sides; defaults for a missing picture,
		// the transporter placeholder below 3 states; blue arrows only where one can move.
		[Fact]
		public void PreviewsFallBackToDefaultsAndTheTransporterPlaceholder()
		{
			Host.Start();
			// The three bitmaps have different sizes, so Assert.Same can tell which one was shown.
			Bitmap large = new Bitmap(4, 4), small = new Bitmap(2, 2), pic = new Bitmap(3, 3);
			List<string> asked = new List<string>();
			PreviewImageControl ctrl = new PreviewImageControl { DefaultPreviewImageLarge = large, DefaultPreviewImageSmall = small };
			ctrl.Init((id, size, view, back, reset) =>
			{
				// Records id, size and back-colour name, e.g. "pLargeDimGray" for item "p" shown
				// large on DimGray.
				asked.Add(id + size + back.Name);
				string[] names = id == "T" ? new[] { "a", "b", "c" } : new[] { "a", "b" };
				// Only "d" has a file other than "Transporter", only "p" has a picture and a
				// level-2 name, and only "T" has three names.
				return new ImagePreviewInfo(id, "n" + id, id == "p" ? "m" : null, id == "d" ? "f" : "Transporter", id == "p" ? pic : null, names, null);
			}, false, "d", "t", "p", "T");
			PictureBox pb = Host.Field<PictureBox>(ctrl, "pbPreview");
			PreviewNavigationControl left = Host.Field<PreviewNavigationControl>(ctrl, "navLeft");
			PreviewNavigationControl right = Host.Field<PreviewNavigationControl>(ctrl, "navRight");

			// Item "d" has no picture, so the centre falls back to the large default and its right
			// neighbour "t" to the small one.
			Assert.Same(large, pb.BackgroundImage);
			Assert.Same(small, right.NavigationImage);
			Assert.False(BlueArrow(left));
			Assert.True(BlueArrow(right));

			// "t" is a transporter with two names, so its background is a placeholder that is not
			// the large default, and it has no Image.
			ctrl.SelectedItemIndex = 1;
			Assert.NotNull(pb.BackgroundImage);
			Assert.NotSame(large, pb.BackgroundImage);
			Assert.Null(pb.Image);
			Assert.Same(pic, right.NavigationImage);
			// With a level-2 name the title is both names on two lines.
			Assert.Equal("np\r\nm", right.NavigationTitle);
			Assert.True(BlueArrow(left));

			ctrl.SelectedItemIndex = 2;
			Assert.Same(pic, pb.Image);
			Assert.Null(pb.BackgroundImage);
			// The centre asks the callback for Large on DimGray and the sides for Medium on
			// LightGray.
			Assert.Contains("pLargeDimGray", asked);
			Assert.Contains("pMediumLightGray", asked);

			// "T" has three names, so no placeholder is used; with no picture it gets the large
			// default, and as the last item it greys the right arrow.
			ctrl.SelectedItemIndex = 3;
			Assert.Same(large, pb.BackgroundImage);
			Assert.False(BlueArrow(right));
		}

		// Init selects the first; UpdateImageSet keeps the selection by ID silently; Add does not
		// move it; Remove clamps and reports.
		[Fact]
		public void ImageSetChangesKeepTheSelection()
		{
			Host.Start();
			PreviewImageControl ctrl = new PreviewImageControl();
			List<string> selected = new List<string>();
			// Collects the item id of each selection change, to show which changes raise the
			// event.
			ctrl.SelectedItemChanged += (s, a) => selected.Add(a.Item);

			ctrl.Init(Preview, false, "1", "2", "3");
			ctrl.SelectedItemIndex = 1;
			// "2" is still in the new set at index 1, so the selection stays and no event is
			// raised.
			ctrl.UpdateImageSet("0", "2", "4");
			Assert.Equal(1, ctrl.SelectedItemIndex);
			// "2" is gone, so index 0 ("5") is selected, and the final list shows this raised no
			// event either.
			ctrl.UpdateImageSet("5", "6");
			Assert.Equal(0, ctrl.SelectedItemIndex);
			ctrl.Add("7");
			Assert.Equal(0, ctrl.SelectedItemIndex);
			ctrl.SelectedItemIndex = 2;
			// Removing the selected last item clamps from 2 to 1, i.e. to "6", and reports it.
			ctrl.Remove("7");

			Assert.Equal(1, ctrl.SelectedItemIndex);
			Assert.Equal(new[] { "1", "2", "7", "6" }, selected);
			// The file box shows the selected item's file, "f" + id.
			Assert.Equal("f6", Host.Field<TextBox>(ctrl, "txtFile").Text);

			// Removing the last images, or Init with none, leaves nothing selected and shows the none state.
			ctrl.Remove("5");
			// With the set empty the index becomes -1 and the file box shows "(none)".
			ctrl.Remove("6");
			Assert.Equal(-1, ctrl.SelectedItemIndex);
			Assert.Equal("(none)", Host.Field<TextBox>(ctrl, "txtFile").Text);
			ctrl.Init(Preview, false, "1", "2");
			ctrl.SelectedItemIndex = 1;
			// Init with no ids clears an existing selection the same way.
			ctrl.Init(Preview, false);
			ctrl.Refresh();
			Assert.Equal(-1, ctrl.SelectedItemIndex);
			Assert.Equal("(none)", Host.Field<TextBox>(ctrl, "txtFile").Text);
		}

		// Out-of-range selections are ignored; Add to an empty set selects nothing; the error paths.
		[Fact]
		public void SelectionRulesAndErrorPaths()
		{
			Host.Start();
			PreviewImageControl ctrl = new PreviewImageControl();
			List<string> selected = new List<string>();
			ctrl.SelectedItemChanged += (s, a) => selected.Add(a.Item);
			ctrl.Init(Preview, false);
			// Adding to an empty set leaves the index at -1.
			ctrl.Add("1");

			Assert.Equal(-1, ctrl.SelectedItemIndex);
			Assert.Equal("(none)", Host.Field<TextBox>(ctrl, "txtFile").Text);
			// With nothing selected, the right button shows index 0, the item just added.
			Assert.Equal("n1\r\nm1", Host.Field<PreviewNavigationControl>(ctrl, "navRight").NavigationTitle);
			// Index 1 is past the one item and -1 is already current, so neither raises
			// SelectedItemChanged.
			ctrl.SelectedItemIndex = 1;
			ctrl.SelectedItemIndex = -1;
			Assert.Empty(selected);

			// These exception types are what the control throws today for an unknown id, a null
			// set and a null callback.
			Assert.Throws<IndexOutOfRangeException>(() => ctrl.Remove("9"));
			Assert.Throws<NotImplementedException>(() => ctrl.UpdateImageSet(null));
			Assert.Throws<NullReferenceException>(() => ctrl.Init(null, false, "1"));
		}

		// Choosing a name reports it (level 1 alone, or both levels); refilling reports nothing.
		[Fact]
		public void ChoosingANameRaisesSelectedNameChanged()
		{
			// A shown form is needed because cb2.Visible only reads true for a control that is
			// actually shown.
			PreviewImageControl ctrl = Shown();
			// The flag true makes the control show the second-level combo.
			ctrl.Init(Preview, true, "1", "2");
			ComboBox cb1 = Host.Field<ComboBox>(ctrl, "cbState1L");
			ComboBox cb2 = Host.Field<ComboBox>(ctrl, "cbState2L");
			List<string> names = new List<string>();
			ctrl.SelectedNameChanged += (s, a) => names.Add(a.ItemL1 + "/" + a.ItemL2);

			// Changing the item refills the combos without reporting a name, and level 2 shows "m"
			// + id.
			ctrl.SelectedItemIndex = 1;
			Assert.Empty(names);
			Assert.True(cb2.Visible);
			Assert.Equal("m2", cb2.Text);

			cb1.SelectedIndex = 0;
			cb2.SelectedIndex = 0;
			// Picking level 1 reports it with an empty level 2; picking level 2 then reports both.
			Assert.Equal(new[] { "n1/", "n1/m1" }, names);
		}

		// A drag over / drop on the picture names the selected item, on "drop all" "A"; the
		// handler decides the effect.
		[Fact]
		public void DragAndDropReachTheOwner()
		{
			Host.Start();
			PreviewImageControl ctrl = new PreviewImageControl();
			ctrl.Init(Preview, false, "1", "2");
			ctrl.SelectedItemIndex = 1;
			List<string> events = new List<string>();
			// The handler, not the control, picks the effect; setting Move here is checked on the
			// same args below.
			ctrl.DragOverItem += (s, a) => { events.Add("over " + a.Item); a.DragArgs.Effect = DragDropEffects.Move; };
			ctrl.DragDropItem += (s, a) => events.Add("drop " + a.Item + a.ApplyToAll);
			PictureBox pb = Host.Field<PictureBox>(ctrl, "pbPreview");
			Button all = Host.Field<Button>(ctrl, "buttonDropAll");
			DragEventArgs e = Drag();

			// OnDragOver and OnDragDrop are protected, so reflection stands in for the window
			// system.
			Host.Call(pb, "OnDragOver", e);
			Host.Call(pb, "OnDragDrop", e);
			Host.Call(all, "OnDragOver", Drag());
			Host.Call(all, "OnDragDrop", Drag());

			Assert.Equal(DragDropEffects.Move, e.Effect);
			// The picture reports the selected id with ApplyToAll false; the drop-all button
			// reports "A" with ApplyToAll true.
			Assert.Equal(new[] { "over 2", "drop 2False", "over A", "drop ATrue" }, events);
		}

		// Refused without a handler, when read-only, and (on the picture only) without a selection.
		[Fact]
		public void DragIsRefusedWithoutHandlerSelectionOrWriteAccess()
		{
			Host.Start();
			PreviewImageControl ctrl = new PreviewImageControl();
			ctrl.Init(Preview, false);
			ctrl.Add("1");
			PictureBox pb = Host.Field<PictureBox>(ctrl, "pbPreview");
			Button all = Host.Field<Button>(ctrl, "buttonDropAll");
			DragEventArgs e = Drag();
			// With no handlers attached the picture refuses the drag.
			Host.Call(pb, "OnDragOver", e);
			Assert.Equal(DragDropEffects.None, e.Effect);

			List<string> events = new List<string>();
			ctrl.DragOverItem += (s, a) => events.Add("over " + a.Item);
			ctrl.DragDropItem += (s, a) => events.Add("drop " + a.Item);
			e = Drag();
			Host.Call(pb, "OnDragOver", e);
			Host.Call(pb, "OnDragDrop", e);
			Assert.Equal(DragDropEffects.None, e.Effect);
			Host.Call(all, "OnDragDrop", Drag());
			// Without a selection the picture raises nothing, but the drop-all button still
			// reports.
			Assert.Equal(new[] { "drop A" }, events);

			ctrl.ReadOnly = true;
			e = Drag();
			Host.Call(all, "OnDragOver", e);
			Host.Call(all, "OnDragDrop", e);
			Assert.Equal(DragDropEffects.None, e.Effect);
			// Read-only also refuses the drop-all button, so no event is added.
			Assert.Single(events);
		}

		// Insert mode shows a cross; a click inserts; single insert ends the mode, multi keeps it.
		[Fact]
		public void InsertModeClicksRaiseObjectInserted()
		{
			Host.Start();
			PreviewImageControl ctrl = new PreviewImageControl();
			ctrl.Init(Preview, false, "1");
			PictureBox pb = Host.Field<PictureBox>(ctrl, "pbPreview");
			List<string> inserted = new List<string>();
			ctrl.ObjectInserted += (s, a) => inserted.Add(a.ObjectType + a.IsMultiInsertApplied);

			ctrl.SetInsertMode("State");
			// Insert mode shows a cross cursor over the picture.
			Assert.Equal(Cursors.Cross, pb.Cursor);
			Host.Call(pb, "OnClick", EventArgs.Empty);
			Host.Call(pb, "OnClick", EventArgs.Empty);
			// A single insert raises one event with IsMultiInsertApplied false and ends the mode,
			// so the second click inserts nothing.
			Assert.Equal(Cursors.Default, pb.Cursor);

			ctrl.SetInsertMode("State", true);
			Host.Call(pb, "OnClick", EventArgs.Empty);
			Host.Call(pb, "OnClick", EventArgs.Empty);
			// Multi-insert raises an event on every click and keeps the cross.
			Assert.Equal(Cursors.Cross, pb.Cursor);
			Assert.Equal(new[] { "StateFalse", "StateTrue", "StateTrue" }, inserted);
		}

		// Combo changes made by ObjectInserted handlers are not reported, the click itself reports
		// the name (with or without an insert); read-only refuses insert mode.
		[Fact]
		public void InsertModeRules()
		{
			Host.Start();
			PreviewImageControl ctrl = new PreviewImageControl();
			ctrl.Init(Preview, false, "1");
			PictureBox pb = Host.Field<PictureBox>(ctrl, "pbPreview");
			ComboBox cb1 = Host.Field<ComboBox>(ctrl, "cbState1L");
			List<string> events = new List<string>();
			ctrl.SelectedNameChanged += (s, a) => events.Add("name " + a.ItemL1);
			// The handler moves the level-1 combo to index 2 ("n3") while the insert is being
			// raised.
			ctrl.ObjectInserted += (s, a) => { events.Add("insert"); cb1.SelectedIndex = 2; };

			ctrl.SetInsertMode("State");
			Host.Call(pb, "OnClick", EventArgs.Empty);
			// The combo change inside the handler is not reported on its own; the click then
			// reports the current name once.
			Assert.Equal(new[] { "insert", "name n3" }, events);

			ctrl.ReadOnly = true;
			ctrl.SetInsertMode("State", true);
			// Read-only refuses insert mode, yet a click still reports the name.
			Assert.Equal(Cursors.Default, pb.Cursor);
			Host.Call(pb, "OnClick", EventArgs.Empty);
			Assert.Equal(new[] { "insert", "name n3", "name n3" }, events);
		}

		// Mouse and keys move the selected thumb and reach the owner; the code's own changes do not.
		[Fact]
		public void TrackbarUserMovesRaiseFrameChanged()
		{
			PreviewImageControl ctrl = Shown();
			TrackbarEx tb = Host.Field<TrackbarEx>(ctrl, "trackBar1");
			List<string> frames = new List<string>();
			int selections = 0;
			ctrl.FrameChanged += a => frames.Add(a.StartFrame + "-" + a.EndFrame);
			ctrl.TrackbarSelectionChanged += (s, e) => selections++;

			// Setting frames, range and thumb selection in code raises neither FrameChanged nor
			// TrackbarSelectionChanged.
			ctrl.FramesCount = 200;
			ctrl.StartFrame = 5;
			ctrl.EndFrame = 30;
			ctrl.EndFrameSelected = true;
			ctrl.StartFrameSelected = true;
			Assert.Empty(frames);
			Assert.Equal(0, selections);
			Assert.Equal("200", Host.Field<Label>(ctrl, "label2").Text);
			// 200 frames give a LargeChange of 10; 30 frames give 2 in
			// FramesCountClampsTheRangeSilently.
			Assert.Equal(10, tb.LargeChange);

			int y = tb.Height / 2;
			// Pressing at the right edge selects the end thumb, raising one selection event
			// because the start thumb was selected, and moves the end to 200.
			Host.Call(tb, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, tb.Width - 1, y, 0));
			Assert.True(ctrl.EndFrameSelected);
			Assert.Equal(1, selections);
			Assert.Equal("5-200", frames[frames.Count - 1]);
			Host.Call(tb, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, tb.Width / 2, y, 0));
			Host.Call(tb, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, tb.Width / 2, y, 0));
			int end = ctrl.EndFrame;
			// Halfway across gives about 100 of 200 frames; the range allows for the trackbar's
			// margins.
			Assert.InRange(end, 90, 110);
			Host.Call(tb, "OnKeyDown", new KeyEventArgs(Keys.Left));
			Assert.Equal(end - 1, ctrl.EndFrame);
			// The move and release together produce a single report, and the Left key moves the
			// selected end thumb by one frame.
			Assert.Equal(new[] { "5-200", "5-" + end, "5-" + (end - 1) }, frames);
		}

		// Shrinking FramesCount below the range clamps it without reporting a user move.
		[Fact]
		public void FramesCountClampsTheRangeSilently()
		{
			Host.Start();
			PreviewImageControl ctrl = new PreviewImageControl();
			int frameChanges = 0;
			ctrl.FrameChanged += a => frameChanges++;
			ctrl.EndFrame = 80;

			// The end frame of 80 is clamped to the new count of 30.
			ctrl.FramesCount = 30;

			Assert.Equal(30, ctrl.EndFrame);
			Assert.Equal(2, Host.Field<TrackbarEx>(ctrl, "trackBar1").LargeChange);
			Assert.Equal(0, frameChanges);
		}

		// Splitters stay within 100..Width/4 and mirror each other; NavigationPanelWidth clamps.
		[Fact]
		public void NavigationPanelWidthFollowsTheSplittersWithinLimits()
		{
			PreviewImageControl ctrl = Shown();
			Splitter left = Host.Field<Splitter>(ctrl, "splitterL");
			Splitter right = Host.Field<Splitter>(ctrl, "splitterR");
			Panel panelR = Host.Field<Panel>(ctrl, "panelR");

			SplitterEventArgs a = new SplitterEventArgs(0, 0, 300, 0);
			Host.Call(ctrl, "splitterL_SplitterMoving", left, a);
			// 300 is past a quarter of the 800-pixel width, so the left splitter is held at 200.
			Assert.Equal(200, a.SplitX);
			a = new SplitterEventArgs(0, 0, 500, 0);
			Host.Call(ctrl, "splitterR_SplitterMoving", right, a);
			// The right splitter mirrors this from the right edge: 800 - 200 = 600.
			Assert.Equal(600, a.SplitX);

			left.SplitPosition = 150;
			Host.Pump();
			Assert.Equal(150, panelR.Width);
			// These asserts fit a minimum width of twice the panel width plus 380: 2 × 150 + 380 =
			// 680.
			Assert.Equal(680, ctrl.MinimumSize.Width);

			ctrl.NavigationPanelWidth = 300;
			Assert.Equal(200, panelR.Width);
			ctrl.NavigationPanelWidth = 40;
			// 300 clamps down to the quarter, 200; 40 clamps up to the lower limit, 100.
			Assert.Equal(100, ctrl.NavigationPanelWidth);

			// A drag far past a quarter of the width (the splitter's own mouse handling) leaves both panels at the limit.
			Host.Call(left, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 1, 5, 0));
			Host.Call(left, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 400, 5, 0));
			Host.Call(left, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 400, 5, 0));
			Host.Pump();
			Assert.Equal(new[] { 200, 200 }, new[] { ctrl.NavigationPanelWidth, panelR.Width });
			Assert.True(ctrl.MinimumSize.Width <= ctrl.Width);
		}

		// Only with auto-resize does a smaller control narrow the panels, keeping its minimum size.
		[Fact]
		public void AutoResizeKeepsTheMinimumSize()
		{
			PreviewImageControl ctrl = Shown(1000);
			ctrl.NavigationPanelWidth = 250;
			ctrl.FindForm().ClientSize = new Size(900, 400);
			Host.Pump();
			// Without auto-resize, narrowing to 900 keeps 250 even though a quarter would be 225.
			Assert.Equal(250, ctrl.NavigationPanelWidth);

			ctrl.NavigationPanelAutoResize = true;
			// 2 × 250 + 380 = 880, with a minimum height of 250.
			Assert.Equal(new Size(880, 250), ctrl.MinimumSize);
			ctrl.FindForm().ClientSize = new Size(880, 400);
			Host.Pump();

			// Auto-resize narrows the panels to a quarter of 880, which is 220, and the minimum to
			// 2 × 220 + 380 = 820.
			Assert.Equal(220, ctrl.NavigationPanelWidth);
			Assert.Equal(new Size(820, 250), ctrl.MinimumSize);
		}

		// The width is stored under the control's name and restored from it; no item, no change.
		[Fact]
		public void LayoutStoresAndRestoresTheWidth()
		{
			PreviewImageControl ctrl = Shown();
			ctrl.NavigationPanelWidth = 180;
			Layout layout = new Layout();
			new PreviewControlLayout(ctrl).StoreLayout(layout);
			ctrl.NavigationPanelWidth = 100;

			new PreviewControlLayout(ctrl).RestoreLayout(layout);

			// The key is the control's Name, set to "preview" in Shown, and the width is stored as
			// text.
			Assert.Equal("180", layout["preview"].Value);
			Assert.Equal(180, ctrl.NavigationPanelWidth);
			// A layout without that key leaves the width unchanged.
			new PreviewControlLayout(ctrl).RestoreLayout(new Layout());
			Assert.Equal(180, ctrl.NavigationPanelWidth);
		}
	}
}
