/*
 * Shows the selected image of a list of image IDs large in the middle, with its previous and next
 * neighbours as smaller previews in the left and right navigation panels. Every preview comes from
 * the delegate passed to Init, which must run before a selection can be rendered;
 * UpdatePreviewImages rebuilds all three views whenever the selection, the ID set or the
 * orientation changes. Navigation clicks, drag and drop, state combo changes, insert clicks and
 * frame range edits on the trackbar are turned into this control's own events. A shared
 * controlUpdateFlag keeps changes made by code from being reported back as user actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ELDENIA.ADK.UI;
using ELDENIA.Arena.UI.Visualization;
using ELDENIA.Arena.UI.Services.Visualization;

namespace ELDENIA.Arena.UI.Editors.Visualization
{
    public partial class PreviewImageControl : UserControl
    {
        /// <summary>
        /// Ordered image IDs; m_CurrentIndex points into it, and -1 means nothing is selected.
        /// </summary>
        private List<string> m_ImageIDs = new List<string>();
        private int m_CurrentIndex = -1;
        /// <summary>
        /// Shown in the file box and the state combo while nothing is selected.
        /// </summary>
        private const string NONE_VALUE = "(none)";
        private CameraViewType m_Orientation;
        private GetImagePreviewByID m_ImagePreviewMethod;
        /// <summary>
        /// Set while one splitter handler resizes the panels, so the other splitter's SplitterMoved
        /// does not start a second resize.
        /// </summary>
        private bool splitterUpdateFlag;
        /// <summary>
        /// True while the control changes its own child controls, so their change events are not
        /// raised as user actions.
        /// </summary>
        private bool controlUpdateFlag;
        /// <summary>
        /// Minimum width of the middle panel (380 from the designer), read once so
        /// UpdateControlMinSize can add both navigation panel widths to it.
        /// </summary>
        private int previewControlMinWidth;
        private int minHeight;
        
        public bool UseSegmentedNames { get; private set; }
        public bool _navigationPanelAutoResize;

        /// <summary>
        /// When set, drag and drop is refused and SetInsertMode clears any insert mode.
        /// </summary>
        public bool ReadOnly;
        private Image m_DefaultPreviewImageLarge;
        public event SelectedItemChangedHandler SelectedItemChanged;
        public event SelectedNameChangedHandler SelectedNameChanged;
        public event DragItemHandler DragOverItem;
        public event DragItemHandler DragDropItem;
        public event ObjectInsertedHandler ObjectInserted;
        public event Action<FrameEventArgs> FrameChanged;
        public event EventHandler TrackbarSelectionChanged;

        /// <summary>
        /// The designer texts are replaced by localised strings. The minimum sizes are read before
        /// anything changes them, and the frame label is set from the trackbar maximum (100 at
        /// start). ValueChanged is hooked here in code, not in the designer.
        /// </summary>
        public PreviewImageControl()
        {
            InitializeComponent();

            labName.Text = CServiceManager.Instance.ApplicationResourceReader.
                GetString(string.Empty, "General.State");

            labFile.Text = CServiceManager.Instance.ApplicationResourceReader.
                GetString(string.Empty, "PreviewImageControl.labFile.Text");
            buttonDropAll.Text = CServiceManager.Instance.ApplicationResourceReader.
               GetString(string.Empty, "PreviewImageControl.buttonDropAll.Text");
            toolTip1.SetToolTip(buttonDropAll, CServiceManager.Instance.ApplicationResourceReader.
                GetString(string.Empty, "PreviewImageControl.toolTip1.SetToolTip"));

            previewControlMinWidth = panelM.MinimumSize.Width;
            minHeight = this.MinimumSize.Height;
            pbPreview.AllowDrop = true;
            UseSegmentedNames = false;
            UpdateFrameLabel();
            trackBar1.ValueChanged += new Action<object, ComCtrlsNet.ValueEventArgs>(trackBar1_ValueChanged);
            
        }

        /// <summary>
        /// Index of the left neighbour, or -1 at the first image: index 0 gives -1, index 3 gives
        /// 2.
        /// </summary>
        private int PreviousIndex
        {
            get { return (m_CurrentIndex <= 0) ? -1 : m_CurrentIndex - 1; }
        }

        /// <summary>
        /// Index of the right neighbour, or -1 at the last image: with 5 IDs, index 4 gives -1 and
        /// index 2 gives 3. With index -1 and one ID it gives 0, so the right panel can show the
        /// first image while nothing is selected.
        /// </summary>
        private int NextIndex
        {
            get { return (m_CurrentIndex >= m_ImageIDs.Count - 1) ? -1 : m_CurrentIndex + 1; }
        }

        /// <summary>
        /// Renders the current image at Large size with the picture box's back colour, and each
        /// neighbour at Medium size on LightGray. resetToStartFrame is passed on to the delegate
        /// unchanged for all three. Refilling the combos raises SelectedIndexChanged, so the flag
        /// must stay true until the end.
        /// </summary>
        private void UpdatePreviewImages(bool resetToStartFrame)
        {
            controlUpdateFlag = true;

            int currentIndex = m_CurrentIndex;
            ImagePreviewInfo pi;

            if (currentIndex < 0)
            {
                // Handle case where there are no images
                pbPreview.Enabled = false;
                txtFile.Text = NONE_VALUE;
                cbState1L.Text = NONE_VALUE;
                cbState2L.Text = null;
            }
            else
            {
                pi = m_ImagePreviewMethod(m_ImageIDs[currentIndex], PreviewImageSizeType.Large,
                    m_Orientation, pbPreview.BackColor, resetToStartFrame);
                pbPreview.Enabled = true;
                // Without a picture the fallback goes in BackgroundImage, which the designer lays
                // out centred; Image is cleared so that it does not cover the fallback.
                if (pi.Picture == null)
                {
                    if (pi.File == "Transporter" && pi.NamesList1.Length < 3)
                    {
                        // if transporter doesn't have the correct amount of states, just display the transporter with text
                        pbPreview.BackgroundImage = ELDENIA.Arena.UI.Visualization.Properties.Resources.transporter_text_large_2;
                        pbPreview.Image = null;
                    }
                    else
                    {
                        pbPreview.BackgroundImage = m_DefaultPreviewImageLarge;
                        pbPreview.Image = null;
                    }
                }
                else
                {
                    pbPreview.BackgroundImage = null;
                    pbPreview.Image = pi.Picture;
                }
                txtFile.Text = pi.File;
                // In segmented mode the second combo is filled too; otherwise it keeps whatever it
                // last held.
                if (UseSegmentedNames)
                {
                    cbState1L.Items.Clear();
                    cbState1L.Items.AddRange(pi.NamesList1);
                    cbState1L.Text = pi.NameL1;
                    cbState2L.Items.Clear();
                    cbState2L.Items.AddRange(pi.NamesList2);
                    cbState2L.Text = pi.NameL2;
                }
                else
                {
                    cbState1L.Items.Clear();
                    cbState1L.Items.AddRange(pi.NamesList1);
                    cbState1L.Text = pi.NameL1;
                }
            }


            // The same local variable is reused for each neighbour, and a panel with no neighbour
            // is disabled instead of being cleared.
            currentIndex = PreviousIndex;
            if (currentIndex < 0)
            {
                // Handle case where there are no previous images
                navLeft.EnabledNavigation = false;
            }
            else
            {
                navLeft.EnabledNavigation = true;
                pi = m_ImagePreviewMethod(m_ImageIDs[currentIndex],
                    PreviewImageSizeType.Medium, m_Orientation, Color.LightGray, resetToStartFrame);
                navLeft.NavigationImage = pi.Picture;
                navLeft.NavigationTitle = pi.ToString();
            }

            currentIndex = NextIndex;
            if (currentIndex < 0)
            {
                // Handle case where there are no next images
                navRight.EnabledNavigation = false;
            }
            else
            {
                navRight.EnabledNavigation = true;
                pi = m_ImagePreviewMethod(m_ImageIDs[currentIndex],
                    PreviewImageSizeType.Medium, m_Orientation, Color.LightGray, resetToStartFrame);
                navRight.NavigationImage = pi.Picture;
                navRight.NavigationTitle = pi.ToString();
            }
            controlUpdateFlag = false;
        }

        private void UpdateFrameLabel()
        {
            label2.Text = trackBar1.Maximum.ToString();
        }

        /// <summary>
        /// Keeps the control wide enough for the middle panel plus both side panels, for example
        /// 380 + 100 + 100 = 580 pixels, with the height fixed at the designer minimum.
        /// </summary>
        private void UpdateControlMinSize()
        {
            this.SuspendLayout();
            this.MinimumSize = new Size(previewControlMinWidth + navLeft.Size.Width + navRight.Size.Width,
                minHeight);
            this.ResumeLayout();
        }

        /// <summary>
        /// Moving past either end is ignored by the SelectedItemIndex setter. Errors raised from
        /// the preview delegate or from SelectedItemChanged subscribers are reported, and the
        /// cursor is always restored.
        /// </summary>
        private void navLeft_Navigate(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                SelectedItemIndex -= 1;
            }
            catch (Exception ex)
            {
                CReports.ReportError(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void navRight_Navigate(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                SelectedItemIndex += 1;
            }
            catch (Exception ex)
            {
                CReports.ReportError(ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Values outside 0 to Count - 1 are ignored without an error, so -1 can never be set from
        /// outside. A valid value re-renders and raises SelectedItemChanged, even when it equals
        /// the current index.
        /// </summary>
        public int SelectedItemIndex
        {
            get { return m_CurrentIndex; }
            set
            {
                if ((value < m_ImageIDs.Count) && (value >= 0))
                {
                    m_CurrentIndex = value;
                    // We set the start frame to the beginning, so the preview control doesn't keep
                    // a bad start frame after switching in and out of the preview asset.
                    UpdatePreviewImages(true);
                    if (SelectedItemChanged != null)
                    {
                        SelectedItemChanged(this, new ItemSelectedArgs(m_ImageIDs[m_CurrentIndex]));
                    }
                }
            }
        }

        /// <summary>
        /// Segmented mode narrows the first combo to 116 pixels, so that from x 154 it ends just
        /// before the second combo at x 271. Existing IDs are cleared before the delegate is
        /// checked, so a null delegate throws with the list already empty. Selecting index 0
        /// renders the first image and raises SelectedItemChanged.
        /// </summary>
        public void Init(GetImagePreviewByID imagePreviewMethod, bool useSegmentedNames,
            params string[] images)
        {
            UseSegmentedNames = useSegmentedNames;

            if (UseSegmentedNames)
            {
                this.SuspendLayout();
                cbState1L.Size = new Size(116, 21);
                cbState2L.Visible = true;
                this.ResumeLayout();
            }

            if (m_ImageIDs.Count > 0)
            {
                m_ImageIDs.Clear();
                m_CurrentIndex = -1;
            }
            m_ImagePreviewMethod = imagePreviewMethod;
            if (m_ImagePreviewMethod == null)
            {
                throw new NullReferenceException();
            }

            if (images.Length > 0)
            {
                // With no images, nothing is selected.
                m_ImageIDs.AddRange(images);
                SelectedItemIndex = 0;
            }
        }

        public string StateLabel
        {
            get { return labName.Text; }
            set { labName.Text = value; }
        }

        /// <summary>
        /// Keeps the selected ID if it is still in the new set: with "b" selected, the set {"b",
        /// "c"} moves the index to 0. Otherwise the first ID is selected. Only Refresh runs here,
        /// so SelectedItemChanged is not raised even when the selection moves. A null array throws.
        /// </summary>
        public void UpdateImageSet(params string[] images)
        {
            if (images != null)
            {
                string id = (m_CurrentIndex > -1) ? m_ImageIDs[m_CurrentIndex] : null;

                m_ImageIDs.Clear();
                m_ImageIDs.AddRange(images);

                if ((id != null) && (m_ImageIDs.Contains(id)))
                {
                    m_CurrentIndex = m_ImageIDs.IndexOf(id);
                }
                else
                {
                    m_CurrentIndex = (m_ImageIDs.Count > 0) ? 0 : -1;
                }
                Refresh();
            }
            else
            {
                throw new NotImplementedException(
                    @"This option is not implemented, rather close the editor window");
            }
        }

        /// <summary>
        /// Appends and re-renders without changing the selection, so an empty control stays at -1
        /// and shows the new ID only as a right neighbour.
        /// </summary>
        public void Add(string imageID)
        {
            m_ImageIDs.Add(imageID);
            Refresh();
        }

        /// <summary>
        /// Removing an ID that is not in the list throws. The index is kept when possible, so
        /// removing "a" from a, b, c with "b" at index 1 selects "c"; removing any ID with index 2
        /// of 3 selected moves the index to 1.
        /// </summary>
        public void Remove(string imageID)
        {
            int i = m_ImageIDs.IndexOf(imageID);
            if (i > -1)
            {
                m_ImageIDs.RemoveAt(i);
                // Re-selecting clamps to the last remaining image and raises SelectedItemChanged.
                // After the last image, nothing is selected and the none state is shown.
                if (m_ImageIDs.Count == 0)
                {
                    m_CurrentIndex = -1;
                    Refresh();
                }
                // After the last ID is removed this assigns -1, which the setter ignores, so no
                // SelectedItemChanged is raised then.
                SelectedItemIndex = (SelectedItemIndex < m_ImageIDs.Count) ? SelectedItemIndex : m_ImageIDs.Count - 1;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Setting re-renders all three previews without resetting the start frame.
        /// </summary>
        public CameraViewType Orientation
        {
            get { return m_Orientation; }
            set
            {
                m_Orientation = value;
                UpdatePreviewImages(false);
            }
        }

        /// <summary>
        /// Rebuilds the previews before the base repaint, so the repaint shows the current images.
        /// </summary>
        public override void Refresh()
        {
            UpdatePreviewImages(false);
            base.Refresh();
        }

        /// <summary>
        /// Only forwards when a subscriber and a selection exist. Otherwise the effect is set to
        /// None so the drop is refused; when forwarded, the subscriber sets the effect through the
        /// args.
        /// </summary>
        private void pbPreview_DragOver(object sender, DragEventArgs e)
        {
            if (!ReadOnly && DragOverItem != null && SelectedItemIndex >= 0)
            {
                string imageId = m_ImageIDs[SelectedItemIndex];
                DragItemArgs args = new DragItemArgs(imageId, e);
                DragOverItem(this, args);
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// No else branch is needed, since a refused DragOver leaves DragDrop unraised.
        /// </summary>
        private void pbPreview_DragDrop(object sender, DragEventArgs e)
        {
            if (!ReadOnly && DragDropItem != null && SelectedItemIndex >= 0)
            {
                string imageId = m_ImageIDs[SelectedItemIndex];
                DragItemArgs args = new DragItemArgs(imageId, e);
                DragDropItem(this, args);
            }
        }

        /// <summary>
        /// Forwards with the apply-to-all ID instead of the selected image's ID, and works even
        /// when nothing is selected.
        /// </summary>
        private void buttonDropAll_DragOver(object sender, DragEventArgs e)
        {
            if (!ReadOnly && DragOverItem != null)
            {
                DragItemArgs args = new DragItemArgs(DragItemArgs.ID_APPLY_TO_ALL, e);
                DragOverItem(this, args);
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void buttonDropAll_DragDrop(object sender, DragEventArgs e)
        {
            if (!ReadOnly && DragDropItem != null)
            {
                DragItemArgs args = new DragItemArgs(DragItemArgs.ID_APPLY_TO_ALL, e);
                DragDropItem(this, args);
            }
        }

        private void splitterL_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (!splitterUpdateFlag)
            {
                // Both panels take the moved width within the splitters' limits, which Mono does
                // not apply from SplitterMoving. Resizing the other panel can raise its splitter's
                // SplitterMoved; the flag stops the two handlers from mirroring each other in a loop.
                splitterUpdateFlag = true;
                NavigationPanelWidth = splitterL.SplitPosition;
                UpdateControlMinSize();
                splitterUpdateFlag = false;
            }
        }

        /// <summary>
        /// For a 765 pixel wide control the limit is Math.Round(191.25) = 191, so the left panel
        /// stays between 100 and 191 pixels while being dragged.
        /// </summary>
        private void splitterL_SplitterMoving(object sender, SplitterEventArgs e)
        {
            // Ensure that the left panel width is always constrained between
            // a minimum value and 25% of the total window width
            int max_width = (int) Math.Round(this.Size.Width/4.0);

            if (e.SplitX > max_width)
            {
                e.SplitX = max_width;
            }
            else if (e.SplitX < 100)
            {
                e.SplitX = 100;
            }

        }

        private void splitterR_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (!splitterUpdateFlag)
            {
                // Same as on the left: keeps both navigation panels the same width, within the
                // limits, without recursing.
                splitterUpdateFlag = true;
                NavigationPanelWidth = splitterR.SplitPosition;
                UpdateControlMinSize();
                splitterUpdateFlag = false;
            }
        }

        /// <summary>
        /// With the control 765 pixels wide, the split is held between Math.Round(573.75) = 574 and
        /// 665, which leaves the right panel between 100 and 191 pixels wide, matching the left
        /// limits.
        /// </summary>
        private void splitterR_SplitterMoving(object sender, SplitterEventArgs e)
        {
            // Ensure that the right panel width is always constrained between
            // a minimum value and 25% of the total window width

            int min_width = (int)Math.Round(this.Size.Width * (3 / 4.0));
            int control_width = this.Size.Width - 100;

            if (e.SplitX < min_width)
            {
                // stop from falling off the left end
                e.SplitX = min_width;
            }
            else if (e.SplitX > control_width)
            {
                // stop from falling off the right end
                e.SplitX = control_width;
            }
        }

        /// <summary>
        /// Assigning the width to itself clamps it again against the new control width: shrinking
        /// to 600 pixels with panels 190 wide gives a limit of 150, so both panels become 150.
        /// </summary>
        private void PreviewImageControl_Resize(object sender, EventArgs e)
        {
            if (NavigationPanelAutoResize)
            {
                NavigationPanelWidth = NavigationPanelWidth;
                UpdateControlMinSize();
            }
        }

        /// <summary>
        /// Reads the left panel width, and always sets both panels to the same width. The upper
        /// limit is checked first, so below 400 pixels of control width it wins: at 360 the limit
        /// is 90, so 150 becomes 90, while 50 still becomes 100.
        /// </summary>
        public int NavigationPanelWidth
        {
            get { return panelL.Width; }
            set
            {
                int max_width = (int) Math.Round(this.Size.Width/4.0);
                int width;
                if (value > max_width)
                {
                    width = max_width;
                }
                else if (value < 100)
                {
                    width = 100;
                }
                else
                {
                    width = value;
                }
                panelL.Width = width;
                panelR.Width = width;
            }
        }

        /// <summary>
        /// Shown in the middle when the delegate returns no picture.
        /// </summary>
        public Image DefaultPreviewImageLarge
        {
            get { return m_DefaultPreviewImageLarge; }
            set { m_DefaultPreviewImageLarge = value; }
        }

        /// <summary>
        /// The getter reads the left panel only, and the setter sets both panels.
        /// </summary>
        public Image DefaultPreviewImageSmall
        {
            get { return navLeft.DefaultNavigationImage; }
            set
            {
                navLeft.DefaultNavigationImage = value;
                navRight.DefaultNavigationImage = value;
            }
        }

        /// <summary>
        /// Reports only the first segment, with null as the second. Changes made by
        /// UpdatePreviewImages are not reported.
        /// </summary>
        private void cbState1L_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!controlUpdateFlag)
            {
                if (SelectedNameChanged != null)
                {
                    SegmentedNameSelectedArgs args = new SegmentedNameSelectedArgs(cbState1L.Text, null);
                    SelectedNameChanged(this, args);
                }
            }
        }

        /// <summary>
        /// Reports both segments, since the second is only valid together with the first.
        /// </summary>
        private void cbState2L_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!controlUpdateFlag)
            {
                if (SelectedNameChanged != null)
                {
                    SegmentedNameSelectedArgs args = new SegmentedNameSelectedArgs(cbState1L.Text, cbState2L.Text);
                    SelectedNameChanged(this, args);
                }
            }
        }


        private string _insertMode;

        private bool _isMultiInsertApplied;

        /// <summary>
        /// A null or blank mode, or ReadOnly, leaves insert mode with the default cursor; otherwise
        /// the cross cursor shows that the next click on the preview inserts an object.
        /// </summary>
        public void SetInsertMode(string insertObjectMode, bool applyMultiInsert = false)
        {
            
            if (string.IsNullOrWhiteSpace(insertObjectMode) || ReadOnly)
            {
                pbPreview.Cursor = Cursors.Default;
                _insertMode = null;
                _isMultiInsertApplied = false;
                return;
            }
            
            pbPreview.Cursor = Cursors.Cross;
            _insertMode = insertObjectMode;
            _isMultiInsertApplied = applyMultiInsert;
        }

        /// <summary>
        /// In insert mode ObjectInserted is raised, and single insert mode then ends. The flag is
        /// cleared again before the check below, so in both cases the click is also reported as
        /// SelectedNameChanged with both combo texts.
        /// </summary>
        private void pbPreview_Click(object sender, EventArgs e)
        {
            if (_insertMode != null)
            {
                controlUpdateFlag = true;
                InsertObjectArgs args = new InsertObjectArgs(_insertMode, _isMultiInsertApplied);
                if (ObjectInserted != null)
                {
                    ObjectInserted(this, args);
                }

                if (!_isMultiInsertApplied)
                {
                    SetInsertMode(null);
                }

                controlUpdateFlag = false;
            }
            
            if (!controlUpdateFlag)
            {
                if (SelectedNameChanged != null)
                {
                    SegmentedNameSelectedArgs args = new SegmentedNameSelectedArgs(cbState1L.Text, cbState2L.Text);
                    SelectedNameChanged(this, args);
                }
            }
        }

        public bool FramesTrackbarEnabled
        {
            get { return trackBar1.Enabled; }
            set { trackBar1.Enabled = value; }
        }

        /// <summary>
        /// LargeChange follows the frame count with a floor of 2: 100 frames give 5 and 30 frames
        /// give 1, raised to 2. Only the upper label is updated; the lower one keeps "0".
        /// </summary>
        public int FramesCount
        {
            get { return trackBar1.Maximum; }

            set
            {
                if (trackBar1.Maximum != value)
                {
                    trackBar1.Maximum = value;
                    trackBar1.LargeChange = Math.Max(value/20, 2);
                    UpdateFrameLabel();
                }
            }
        }

        /// <summary>
        /// Assigned under controlUpdateFlag, so setting it from code does not raise FrameChanged;
        /// equal values are skipped.
        /// </summary>
        public int StartFrame
        {
            get { return trackBar1.Value1; }
            set
            {
                if (trackBar1.Value1 != value)
                {
                    controlUpdateFlag = true;
                    trackBar1.Value1 = value;
                    controlUpdateFlag = false;
                }
            }
        }

        /// <summary>
        /// Only changes the trackbar when the wanted state differs: setting false while Value2 is
        /// selected changes nothing, and setting true then moves the selection to Value1.
        /// </summary>
        public bool StartFrameSelected
        {
            get { return trackBar1.Selection == ComCtrlsNet.TrackbarSelection.Value1; }
            set
            {
                if ((trackBar1.Selection == ComCtrlsNet.TrackbarSelection.Value1) != value)
                {
                    controlUpdateFlag = true;
                    trackBar1.Selection = (value)
                                              ? ComCtrlsNet.TrackbarSelection.Value1
                                              : ComCtrlsNet.TrackbarSelection.None;
                    controlUpdateFlag = false;
                }
            }
        }

        /// <summary>
        /// Same suppression as StartFrame, for the range end.
        /// </summary>
        public int EndFrame
        {
            get { return trackBar1.Value2; }
            set
            {
                if (trackBar1.Value2 != value)
                {
                    controlUpdateFlag = true;
                    trackBar1.Value2 = value;
                    controlUpdateFlag = false;
                }
            }
        }

        public bool EndFrameSelected
        {
            get { return trackBar1.Selection == ComCtrlsNet.TrackbarSelection.Value2; }
            set
            {
                if ((trackBar1.Selection == ComCtrlsNet.TrackbarSelection.Value2) != value)
                {
                    controlUpdateFlag = true;
                    trackBar1.Selection = (value)
                                              ? ComCtrlsNet.TrackbarSelection.Value2
                                              : ComCtrlsNet.TrackbarSelection.None;
                    controlUpdateFlag = false;
                }
            }
        }

        /// <summary>
        /// Reports both range values together, whichever end the user moved.
        /// </summary>
        private void trackBar1_ValueChanged(object sender, ComCtrlsNet.ValueEventArgs args)
        {
            if (!controlUpdateFlag)
            {
                if (FrameChanged != null)
                {
                    FrameChanged(new FrameEventArgs(args.Range.Value1, args.Range.Value2));
                }
            }
        }

        private void trackBar1_SelectionChanged(object sender, EventArgs e)
        {
            if (!controlUpdateFlag)
            {
                if (TrackbarSelectionChanged != null)
                {
                    TrackbarSelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Turning it on updates the minimum size at once, before the flag is stored; afterwards
        /// each Resize re-clamps the panels.
        /// </summary>
        public bool NavigationPanelAutoResize
        {
            get
            {
                return _navigationPanelAutoResize;
            }
            set
            {
                if (value)
                {
                    UpdateControlMinSize();
                }
                _navigationPanelAutoResize = value;
            }
        }

    }


}
