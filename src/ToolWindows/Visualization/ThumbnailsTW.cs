/*
 * A dockable tool window shows a grid of preview thumbnails for a source picked in a combo box.
 * The source can be project mesh or texture resources, a library folder, a browsed directory, or
 * the states of a scene node template dropped onto the box. Choosing or typing a source calls
 * Navigate on a navigation item, which yields a path and a ThumbInfo array. DisplayThumbs then
 * creates placeholder items and fills them with images: textures and library thumbnails
 * synchronously, meshes through asynchronous snapshot callbacks that are marshalled onto the main
 * window's thread. The counters thumbsToBeLoadedCount and thumbsLoadedCount are shared between
 * DisplayThumbs and those callbacks and drive the status bar progress text. A context menu,
 * attached only when the Debug command is not empty, builds a .vlb library document from a
 * directory tree, optionally guided by LibraryInfo.xml files.
 */
namespace ELDENIA.Arena.UI.ToolWindows.Visualization {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
    using System.Xml;

	using ELDENIA.ADK.UI;
	using ELDENIA.ADK.UI.BusinessClasses;
	using ELDENIA.ADK.UI.Commands;
	using ELDENIA.ADK.UI.Services;
	using ELDENIA.ADK.UI.Registration;
	using ELDENIA.ADK.UI.ToolWindows;
	using ELDENIA.DataStore.Engine;
	using ELDENIA.Arena3D.Design;
	using ELDENIA.Arena.UI.Controls;
	using ELDENIA.Arena.UI.Visualization;
	using ELDENIA.Arena.UI.Services.Visualization;
	using ELDENIA.Arena.UI.Visualization.StreamConversions;



	[ToolWnd("thumbnails", "Thumbnails.htm", true, false, Shortcut.CtrlShiftN, new string[]{"Edit"})]
	public class ThumbnailsTW : ToolWindow {

		// Passed to both browse items when they are created in InitializeData.
		const int RECENT_LIST_DEPTH = 4;

		// {0} is the 1-based number of the next image expected and {1} the total; see
		// UpdateStatusBarProgress.
		const string STATUS_BAR_PROGRESS_FORMATTER = "Loading {0} of {1}...";
		const string STATUS_BAR_BUSY = "Loading...";

		const string CAPTION_BASIC = "Thumbnails";
		// Used when at least one thumbnail was set up; for example 12 gives "Thumbnails - 12
		// image(s)".
		const string CAPTION_FORMATTER = "Thumbnails - {0} image(s)";

		GraphicResourceProvider m_grp;
		PreviewImageSizeType m_PreviewSize;

        // One entry per file path, keyed by a lowercase relative path in EnumerateFilesRecursive.
        // File stays null when LibraryInfo.xml names a file that is not on disk, and
        // ProcessDirectory reports such entries at the end.
        class LibFileInfo
        {
            public FileInfo File;
            public bool Ignore;
            public UnitType Units;
        }

		#region Windows Form Designer generated code
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panelNavPath;
		private System.Windows.Forms.ComboBox cbSourcePath;
		private ELDENIA.Arena.UI.Controls.TeThumbnailsCtrl teThumbnailsCtrl;
		// Re-entrancy guard: while true, cbSourcePath_SelectionChangeCommitted does nothing. Both
		// the selection handler and the Enter handler set it during navigation.
		bool cbSourcePathFlag;
		// Set after the invalid-folder warning so that further Enter presses do not repeat it; any
		// other key clears it.
		bool repeatedEnterFlag;
		// Number of images DisplayThumbs waits for; UpdateStatusBarProgress counts up
		// thumbsLoadedCount against it and sets it back to zero when done.
		int thumbsToBeLoadedCount;
		int thumbsLoadedCount;
		// The window used to test InvokeRequired and to marshal image callbacks onto its thread.
		Control m_mainWin;

		ThumbnailsNavigationItem m_MeshFolderItem;
		ThumbnailsNavigationItem m_TextureFolderItem;
		ThumbnailsBrowseFolderItem m_BrowseFolderItem;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem createLibraryFromSourceToolStripMenuItem;
		ThumbnailsBrowseLibraryItem m_BrowseLibraryItem;

        // Restored into the combo box when Navigate refuses a new selection.
        ThumbnailsNavigationItem m_LastSelectedItem;
        // Thumbs built from the last dropped template; cleared when Enter is pressed and replayed
        // by the Invalidated handler while no source is selected.
        ThumbInfo[] m_DroppedStates;
        private System.ComponentModel.IContainer components;
		#endregion

		#region Construction / Overloading



		// InitializeData must follow InitializeComponent because it uses cbSourcePath and the
		// context menu. The resource strings replace the texts the designer set.
		public ThumbnailsTW(ToolWindowsServiceProvider twsp) : base(twsp) {		
			InitializeComponent();

			this.label1.Text = CServiceManager.Instance.ApplicationResourceReader.GetString("", "General.Source");
            this.createLibraryFromSourceToolStripMenuItem.Text = CServiceManager.Instance.ApplicationResourceReader.GetString("", "ThumbnailsTW.createLibraryFromSourceToolStripMenuItem.Text");

			this.Caption = CServiceManager.Instance.ApplicationResourceReader.GetString("", "ThumbnailsTW.Caption");
			this.DisplayName = CServiceManager.Instance.ApplicationResourceReader.GetString("", "ThumbnailsTW.DisplayName");

			this.InitializeData();
		}

		// Detaches the handlers wired in InitializeComponent before the designer components are
		// disposed; this happens only when components exist.
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null)	{
					this.cbSourcePath.SelectionChangeCommitted -= new System.EventHandler(this.cbSourcePath_SelectionChangeCommitted);
					this.cbSourcePath.KeyUp -= new System.Windows.Forms.KeyEventHandler(this.cbSourcePath_KeyUp);
					this.cbSourcePath.DragOver -= new System.Windows.Forms.DragEventHandler(this.cbSourcePath_DragOver);
					this.cbSourcePath.DragDrop -= new System.Windows.Forms.DragEventHandler(this.cbSourcePath_DragDrop);
					this.teThumbnailsCtrl.Invalidated -= new InvalidateEventHandler(this.teThumbnailsCtrl_Invalidated);
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// Resize-driven updates of the thumbnail grid run only while the tool is visible.
		protected override void OnToolVisibleChanged() {
			teThumbnailsCtrl.PerformUpdateOnResize = IsToolVisible;
		}

        // The source combo box is the only control yielded as the active set.
        protected override IEnumerable<Control> ProvideActiveControlSet() {
            yield return cbSourcePath;
        }

		#endregion

		#region Component Designer generated code
		// Builds a top panel holding the label and the source combo box, with the thumbnail
		// control filling the rest; the context menu is created here but attached only in
		// InitializeData.
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelNavPath = new System.Windows.Forms.Panel();
            this.cbSourcePath = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.teThumbnailsCtrl = new ELDENIA.Arena.UI.Controls.TeThumbnailsCtrl();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.createLibraryFromSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.panelNavPath.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.MenuBar;
            this.panel1.Controls.Add(this.panelNavPath);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(631, 32);
            this.panel1.TabIndex = 0;
            // 
            // panelNavPath
            // 
            this.panelNavPath.Controls.Add(this.cbSourcePath);
            this.panelNavPath.Controls.Add(this.label1);
            this.panelNavPath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelNavPath.Location = new System.Drawing.Point(0, 0);
            this.panelNavPath.Name = "panelNavPath";
            this.panelNavPath.Size = new System.Drawing.Size(631, 32);
            this.panelNavPath.TabIndex = 3;
            // 
            // cbSourcePath
            // 
            this.cbSourcePath.AllowDrop = true;
            this.cbSourcePath.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSourcePath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cbSourcePath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbSourcePath.FormattingEnabled = true;
            this.cbSourcePath.Location = new System.Drawing.Point(69, 5);
            this.cbSourcePath.MaxDropDownItems = 10;
            this.cbSourcePath.Name = "cbSourcePath";
            this.cbSourcePath.Size = new System.Drawing.Size(559, 21);
            this.cbSourcePath.TabIndex = 1;
            this.cbSourcePath.SelectionChangeCommitted += new System.EventHandler(this.cbSourcePath_SelectionChangeCommitted);
            this.cbSourcePath.DragOver += new System.Windows.Forms.DragEventHandler(this.cbSourcePath_DragOver);
            this.cbSourcePath.DragDrop += new System.Windows.Forms.DragEventHandler(this.cbSourcePath_DragDrop);
            this.cbSourcePath.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cbSourcePath_KeyUp);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 26);
            this.label1.TabIndex = 0;
            this.label1.Text = "Source:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // teThumbnailsCtrl
            // 
            this.teThumbnailsCtrl.BackColor = System.Drawing.Color.Transparent;
            this.teThumbnailsCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.teThumbnailsCtrl.Location = new System.Drawing.Point(0, 32);
            this.teThumbnailsCtrl.Name = "teThumbnailsCtrl";
            this.teThumbnailsCtrl.Size = new System.Drawing.Size(631, 151);
            this.teThumbnailsCtrl.TabIndex = 2;
            this.teThumbnailsCtrl.ThumbWidth = 100;
            this.teThumbnailsCtrl.Invalidated += new System.Windows.Forms.InvalidateEventHandler(this.teThumbnailsCtrl_Invalidated);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.createLibraryFromSourceToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(235, 26);
            // 
            // createLibraryFromSourceToolStripMenuItem
            // 
            this.createLibraryFromSourceToolStripMenuItem.Name = "createLibraryFromSourceToolStripMenuItem";
            this.createLibraryFromSourceToolStripMenuItem.Size = new System.Drawing.Size(234, 22);
            this.createLibraryFromSourceToolStripMenuItem.Text = "Create Library from this source";
            this.createLibraryFromSourceToolStripMenuItem.Click += new System.EventHandler(this.createLibraryFromSourceToolStripMenuItem_Click);
            // 
            // ThumbnailsTW
            // 
            this.BackColor = System.Drawing.SystemColors.MenuBar;
            this.Caption = "Thumbnails";
            this.Controls.Add(this.teThumbnailsCtrl);
            this.Controls.Add(this.panel1);
            this.DisplayName = "Thumb&nails";
            this.Name = "ThumbnailsTW";
            this.Size = new System.Drawing.Size(631, 183);
            this.panel1.ResumeLayout(false);
            this.panelNavPath.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        #region Public Members

        // Setting this also changes ThumbWidth, which, per the Invalidated handler, reloads the
        // thumbnails at the new size.
        public PreviewImageSizeType PreviewImageSize {
			get { return m_PreviewSize; }
			set {
				m_PreviewSize = value;
				this.teThumbnailsCtrl.ThumbWidth = GraphicResourceProvider.GetSize(value);
			}
		}

		#endregion

		#region Private / Protected Members

		private void InitializeData() {

			m_mainWin = CServiceManager.Instance.Parent;

			m_grp = GraphicResourceProvider.Instance;

			this.PreviewImageSize = PreviewImageSizeType.Small;

			// The library-creation menu is attached only when the Debug command is not empty.
			if( !ApplicationCommands.Debug.IsEmpty ) {
				this.cbSourcePath.ContextMenuStrip = contextMenuStrip1;
			}

			// Create source path items
			m_MeshFolderItem = new ThumbnailsProjectResourceFolderItem( ResourceType.Mesh );
			m_TextureFolderItem = new ThumbnailsProjectResourceFolderItem( ResourceType.Texture );
			m_BrowseLibraryItem = new ThumbnailsBrowseLibraryItem( this.cbSourcePath, RECENT_LIST_DEPTH );
			m_BrowseFolderItem = new ThumbnailsBrowseFolderItem( this.cbSourcePath, RECENT_LIST_DEPTH );

            UpdateSourceDropDownList();
        }

		// Rebuilds the combo box in a fixed order: mesh folder, texture folder, library browser
		// and its children, then folder browser and its children. The drop-down width is then
		// fitted to the longest entry.
		private void UpdateSourceDropDownList() {
			List<ThumbnailsNavigationItem> list = new List<ThumbnailsNavigationItem>();
			list.Add( m_MeshFolderItem );
			list.Add( m_TextureFolderItem );
			list.Add( m_BrowseLibraryItem );
			ThumbnailsNavigationItem[] items = m_BrowseLibraryItem.GetChildren();
			if( items != null ) {
				list.AddRange( items );
			}
			list.Add(m_BrowseFolderItem);
			items = m_BrowseFolderItem.GetChildren();
			if( items != null ) {
				list.AddRange( items );
			}

			cbSourcePath.SuspendLayout();
			cbSourcePath.Items.Clear();
			cbSourcePath.Items.AddRange( list.ToArray() );

			// 200 pixels is the floor. For example, a longest entry measuring 340 px gives a
			// DropDownWidth of 355, and entries all under 200 px give 215.
			int widestItemWidth = 200;
			Font cbFont = this.cbSourcePath.Font;
			foreach(var item in cbSourcePath.Items) {
				widestItemWidth = Math.Max(widestItemWidth, TextRenderer.MeasureText(item.ToString(), cbFont).Width);
			}
			cbSourcePath.DropDownWidth = widestItemWidth + 15;

			cbSourcePath.ResumeLayout();
		}

		// Clears the grid and the counters, then dispatches on the Tag of the first thumb only, so
		// the whole array is handled as one kind. loadedCount feeds the caption; a null or empty
		// array just leaves the basic caption.
		private void DisplayThumbs(ThumbInfo[] thumbs) {
			int loadedCount = 0;
			teThumbnailsCtrl.ClearAllItems();
			thumbsToBeLoadedCount = 0;
			thumbsLoadedCount = 0;
			if( thumbs != null && thumbs.Length > 0 ) {
				// Status Bar
				this.UpdateStatusBarBusy();
				switch( thumbs[0].Tag ) {
				case ThumbInfo._PROJECT: {
					teThumbnailsCtrl.CreateItems( thumbs );

					// Find all files that need to be loaded
					List<string> fileIDs = new List<string>();
					foreach( ThumbInfo ti in thumbs ) {
						fileIDs.Add( ti.FileID );
					} // end foreach
					// In this branch every thumb counts toward the expected total.
					thumbsToBeLoadedCount = fileIDs.Count;

					// In general, mesh and texture previews are implemented differently, so their loading will be split into two groups.
					// Mesh previews are being loaded separately in one session
					// Texture image is cheap to load, so they will be loaded directly on UI thread without additional session
					if( thumbsToBeLoadedCount > 0 ) {
						loadedCount = thumbsToBeLoadedCount;
						List<string> meshFiles = new List<string>();
						int previewSize = GraphicResourceProvider.GetSize(this.PreviewImageSize);
						foreach(string fileID in fileIDs) {
							ResourceType rt = m_grp.GetFileResourceType( fileID );
							switch (rt) {
							case ResourceType.Mesh:
								meshFiles.Add(fileID);
								break;
							case ResourceType.Texture:
								// Decoded and scaled to a previewSize square on the UI thread; the
								// using block disposes the full-size image and only the scaled
								// copy is passed on.
								using( Image img = Image.FromFile(fileID) ) {
									this.ImageLoadedCallbackInternal(fileID, new Bitmap(img, new Size(previewSize, previewSize)));
								}
								break;
							}
							// Lets pending messages, including repaints of items just filled, run
							// between files.
							Application.DoEvents();
						}
						if( meshFiles.Count > 0 ) {
							// All meshes go in one asynchronous request, and each result returns
							// through ImageLoadedCallback.
							m_grp.SnapshotMaker.GetMeshSnapshotAsync( meshFiles.ToArray(), previewSize, previewSize, new SnapshotCommandCallback( this.ImageLoadedCallback ) );
						}
					}
					break;
				}
			
				case ThumbInfo._RESOURCE: {
					// Generate project resource selector
					teThumbnailsCtrl.CreateItems( thumbs );

					// Try to load all specified resource files
					DocumentRoot docRoot = CServiceManager.Instance.DocumentRoot;
					List<ResourceFile> files = new List<ResourceFile>();
					foreach( ThumbInfo ti in thumbs ) {
						try {
							// A failing lookup is reported and skipped, so one bad ID does not
							// stop the rest; IDs that resolve to no ResourceFile are dropped
							// silently.
							ResourceFile file = docRoot.GetObjectByID( ti.FileID ) as ResourceFile;
							if( file != null ) {
								files.Add( file );
							}
						} catch( Exception e ) {
							CReports.ReportError( e );
						}
					} // end foreach
					// Only resolved files are waited for; each gets either a mesh snapshot
					// callback or a direct texture update.
					thumbsToBeLoadedCount = files.Count;

					// In general, mesh and texture previews are implemented differently, so their loading will be split into two groups.
					// Mesh previews are being loaded separately in one session
					// Texture image is cheap to load, so they will be loaded directly on UI thread without additional session
					if( thumbsToBeLoadedCount > 0 ) {
						loadedCount = thumbsToBeLoadedCount;
						int previewSize = GraphicResourceProvider.GetSize(this.PreviewImageSize);
						foreach(ResourceFile rf in files) {
							CStreamObject so = GraphicResourceProvider.GetResourceFileStream( rf );
							switch(rf.Type) {
							case ResourceType.Mesh:
								m_grp.SnapshotMaker.GetMeshSnapshotAsync( so, rf.ID, previewSize, previewSize, new SnapshotCommandCallback( this.ImageLoadedCallback ) );
								break;
							case ResourceType.Texture:
								using( Image img = Image.FromStream(so.StreamData) ) {
									this.ImageLoadedCallbackInternal(rf.ID, new Bitmap(img, new Size(previewSize, previewSize)));
								}
								break;
							}
						}
					} // if(thumbsToBeLoadedCount>0)

			        break;
                }
                case ThumbInfo._SCENENODE:
                {
                    // Generate project resource selector
                    teThumbnailsCtrl.CreateItems(thumbs);

                    // Try to load all specified SceneNode files
                    DocumentRoot docRoot = CServiceManager.Instance.DocumentRoot;
                    List<SceneNodeState> files = new List<SceneNodeState>();
                    foreach (ThumbInfo ti in thumbs)
                    {
                        try
                        {
                            SceneNodeState file = docRoot.GetObjectByID(ti.FileID) as SceneNodeState;
                            if (file != null)
                            {
                                files.Add(file);
                            }
                        }
                        catch (Exception e)
                        {
                            CReports.ReportError(e);
                        }
                    } // end foreach
                    // Only the states shown by a mesh get a snapshot, so only they are waited for.
                    thumbsToBeLoadedCount = files.Count(f => f.Mesh != null && f.Mesh.ResourceFile.Type == ResourceType.Mesh);
                    // No callback will come to clear the busy text set above, so it is cleared
                    // here.
                    if (thumbsToBeLoadedCount == 0)
                        StatusBarServiceProvider.Instance.ResetStatus();
                    if (files.Count > 0)
                    {
                        // The caption counts every resolved state, including those without a mesh
                        // image.
                        loadedCount = files.Count;
                        int previewSize = GraphicResourceProvider.GetSize(this.PreviewImageSize);
                        foreach (SceneNodeState rf in files)
                        {
                            if (rf.Mesh != null)
                            {
                                if (rf.Mesh.ResourceFile.Type == ResourceType.Mesh)
                                {
                                    CStreamObject so = GraphicResourceProvider.GetResourceFileStream(rf.Mesh.ResourceFile);
                                    m_grp.SnapshotMaker.GetMeshSnapshotAsync(so, rf.ID, previewSize, previewSize, new SnapshotCommandCallback(this.ImageLoadedCallback));
                                }
                            }
                        }
                    } // if (files.Count > 0)
                    break;
                }

				// The first thumb's FileID holds "libraryPath|folderID". Each resource of that
				// folder becomes a thumb with FileID "libraryPath|resourceID" and a label like
				// "[1]\r\nName\r\n24 frames". Its stored thumbnail stream is scaled to a
				// ThumbWidth square.
				case ThumbInfo._LIBRARYFOLDER: {

					LibraryDocument doc = null;
					try {
                        string[] sIDs = thumbs[0].FileID.Split('|');
						doc = LibraryDocument.LoadDocument( sIDs[0], false );
						LibraryFolder folder = doc.GetObjectByID( sIDs[1] ) as LibraryFolder;
						if( folder != null )
						{
							thumbs = new ThumbInfo[folder.Resources.Count];
							for(int i=0; i < thumbs.Length; i++ ) {
								LibraryResource res = folder.Resources[i];
								thumbs[i] = new ThumbInfo( res.Name, sIDs[0]+'|'+res.ID, ThumbInfo._LIBRARYRESOURCE, "[" + (i+1).ToString() + "]\r\n" + res.Name + "\r\n" + res.NumberOfFrames.ToString() + " frames" );
							}

							teThumbnailsCtrl.CreateItems( thumbs );

                            foreach (LibraryResource res in folder.Resources)
							{
								using (Image img = Image.FromStream(res.Thumbnail))
								{
									ImageLoadedCallbackInternal(sIDs[0] + '|' + res.ID, new Bitmap(img, teThumbnailsCtrl.ThumbWidth, teThumbnailsCtrl.ThumbWidth));
								}
							}
							// This is set only after the images are in place; during the loop the
							// count is still zero, so each update resets the status bar instead of
							// showing progress.
							thumbsToBeLoadedCount = thumbs.Length;
							loadedCount = thumbsToBeLoadedCount;
						}
					} catch( Exception ex ) {
						// A failure is reported, leaving the view empty with the basic caption.
						CReports.ReportError( ex );
					} finally {
						// The library document is disposed on every path, including a missing
						// folder or a thrown exception.
						if( doc != null ) {
							doc.Dispose();
						}
					}

					break;
				}
				} // end switch
			} // end if
			base.Caption = ( loadedCount > 0 ) ? String.Format(CAPTION_FORMATTER, loadedCount) : CAPTION_BASIC;
			// Focus moves to the grid only when something was set up.
			if( loadedCount > 0 ) {
                teThumbnailsCtrl.Focus();
            }
		}

		private void UpdateStatusBarBusy() {
			StatusBarServiceProvider.Instance.StatusPanel.Text = STATUS_BAR_BUSY;
		}

		// Worked trace with 3 expected: the first call makes loaded 1 and shows "Loading 2 of
		// 3...", the second makes loaded 2 and shows "Loading 3 of 3...", and the third fails 2 <
		// 2, resets the status bar and zeroes the total. Any later calls just reset again.
		private void UpdateStatusBarProgress() {
			if( thumbsToBeLoadedCount > 0 && thumbsLoadedCount < (thumbsToBeLoadedCount - 1) ) {
				this.thumbsLoadedCount++;
				StatusBarServiceProvider.Instance.StatusPanel.Text = String.Format(STATUS_BAR_PROGRESS_FORMATTER, thumbsLoadedCount + 1, thumbsToBeLoadedCount);
			} else {
				StatusBarServiceProvider.Instance.ResetStatus();
                thumbsToBeLoadedCount = 0;
			}
		}

		// Handed to the snapshot maker, so it may run off the UI thread.
		public void ImageLoadedCallback( SnapshotCommandParameters parameters ) {
			ImageLoadedCallbackInternal( parameters.ID, parameters.Bitmap );
		}

		// Off the main window's thread, the method re-posts itself with BeginInvoke so the caller
		// is not blocked. On that thread it fills the matching grid item and advances the progress
		// text.
		void ImageLoadedCallbackInternal( string imageID, Image img ) {
			if( m_mainWin.InvokeRequired ) {
				m_mainWin.BeginInvoke( new Action<string, Image>( ImageLoadedCallbackInternal ), imageID, img );
			} else {
				teThumbnailsCtrl.UpdateItem( imageID, img );
				UpdateStatusBarProgress();
			}
        }

		private void teThumbnailsCtrl_Invalidated(object sender, EventArgs e) {
			// TeThumbnailsCtrl raises its own Invalidated only when ThumbWidth changes, not on repaint,
			// resize or UpdateItem, so the thumbnails are reloaded once at the new size.
			// After a template drop no source is selected, and the template's states are shown again.
			if( cbSourcePath.SelectedItem == null && m_DroppedStates != null ) {
				DisplayThumbs( m_DroppedStates );
			} else {
				cbSourcePath_SelectionChangeCommitted( sender, e );
			}
		}

        #endregion

        #region Source Selector

		// Navigate returns false to reject a choice, and the previous item is then reselected.
		// When it asks for a list rebuild, the old items are cleared, so the current item is
		// looked up again by its path text.
		private void cbSourcePath_SelectionChangeCommitted(object sender, EventArgs e) {
			if ( !this.cbSourcePathFlag ) {
				this.cbSourcePathFlag = true;
				// Try to retrieve / display thumbnails
				try {
					if( cbSourcePath.SelectedItem is ThumbnailsNavigationItem ) {
						ThumbnailsNavigationItem navItem = (ThumbnailsNavigationItem)cbSourcePath.SelectedItem;
						bool needUpdateSourceDropDownList = false;
						string path;
						ThumbInfo[] thumbs;
						if( navItem.Navigate(ref needUpdateSourceDropDownList, out path, out thumbs) ) {
							if( needUpdateSourceDropDownList ) {
								UpdateSourceDropDownList();
								// This yields null when no entry has that text, and
								// m_LastSelectedItem then becomes null.
								navItem = FindItemByText( path );
							}
							cbSourcePath.Text = path;
							DisplayThumbs( thumbs );
							this.m_LastSelectedItem = navItem;
						}
						else {
							this.cbSourcePath.SelectedItem = this.m_LastSelectedItem;
						}
					}
				}
				catch( Exception ex ) {
					CReports.ReportError( ex );
				} finally {
					this.cbSourcePathFlag = false;
				}
			}
		}

		// Returns the first item whose text equals the given text ignoring case, or null when none
		// matches or the match is not a navigation item.
		private ThumbnailsNavigationItem FindItemByText( string text ) {
			foreach( object item in cbSourcePath.Items ) {
				if( String.Compare(item.ToString(), text, true) == 0 ) {
					return item as ThumbnailsNavigationItem;
				}
			}
			return null;
		}

		// On Enter, the item is resolved in this order: the selected item, an entry equal to the
		// typed text, or an existing directory added under the folder browser. Anything else draws
		// a single warning. Any other key re-arms that warning.
		private void cbSourcePath_KeyUp(object sender, KeyEventArgs e) {
			try {
				if(e.KeyCode == Keys.Enter) {
					m_DroppedStates = null;	// a typed source replaces a dropped template
					ThumbnailsNavigationItem navItem = null;
					if( cbSourcePath.SelectedItem is ThumbnailsNavigationItem ) {
						navItem = (ThumbnailsNavigationItem)cbSourcePath.SelectedItem;
					}
					else if( !string.IsNullOrEmpty(cbSourcePath.Text) ) {
						string path = cbSourcePath.Text;
						if( this.cbSourcePath.Items.Contains(path) ) {
							int index = this.cbSourcePath.Items.IndexOf(path);
							navItem = (ThumbnailsNavigationItem)this.cbSourcePath.Items[index];
						} else if( Directory.Exists(path) ) {
							// The new child is navigated below like any other entry.
							navItem = m_BrowseFolderItem.AddChild( path );
						}
						else if( !repeatedEnterFlag ) {
							CReports.ReportInfo( string.Format("'{0}' is not a valid source folder!", path), MessageBoxButtons.OK, MessageBoxIcon.Warning );
							e.Handled = true;
							repeatedEnterFlag = true;
						}
					}
					if( navItem != null ) {
						// Stops SelectionChangeCommitted from navigating again while this handler
						// changes the selection or text.
						cbSourcePathFlag = true;
						bool needUpdateSourceDropDownList = false;
						string path;
						ThumbInfo[] thumbs;
						if( navItem.Navigate( ref needUpdateSourceDropDownList, out path, out thumbs ) ) {
							if (needUpdateSourceDropDownList ) {
								UpdateSourceDropDownList();
								this.cbSourcePath.Text = path;
								navItem = FindItemByText( path );
							}
							DisplayThumbs( thumbs );
							this.m_LastSelectedItem = navItem;
						}
						else {
							this.cbSourcePath.SelectedItem = this.m_LastSelectedItem;
						}
					}
					else {
						// With nothing resolved, the grid is cleared and the caption is reset.
						DisplayThumbs( null );
					}
				}
				else {
					this.repeatedEnterFlag = false;
				}
			} catch ( Exception ex ) {
					CReports.ReportError( ex );
			} finally {
				// Runs on every key, so the guard never stays set after a key press.
				cbSourcePathFlag = false;
			}
		}


		// Offers a link only when the dragged data's first item is a SceneNodeTemplate; for other
		// data Effect is left unchanged.
		private void cbSourcePath_DragOver(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(DtoHelper.FormatName)) {
				DataItem[] items = DtoHelper.DataItemsFromDataObject(e.Data);
				if ((items != null) && (items.Length > 0) && (string.Compare(items[0].FullClassName, typeof(SceneNodeTemplate).FullName) == 0)) {
					e.Effect = DragDropEffects.Link;
				}
			}
		}

		// A dropped scene node template shows its states; no source stays selected.
		private void cbSourcePath_DragDrop(object sender, DragEventArgs e) {
			DataItem[] items = DtoHelper.DataItemsFromDataObject(e.Data);
			// Only the first dropped item is used.
			SceneNodeTemplate template = (items != null && items.Length > 0) ? CServiceManager.Instance.DocumentRoot.GetObjectByID(items[0].DataID) as SceneNodeTemplate : null;
			if (template != null) {
				// Clearing the selection makes the Invalidated handler take the m_DroppedStates
				// path on later size changes.
				cbSourcePath.SelectedIndex = -1;
				cbSourcePath.Text = template.Name;
				// Each state becomes a _SCENENODE thumb whose FileID is the state ID, which
				// DisplayThumbs resolves with GetObjectByID.
				m_DroppedStates = template.States.Select(s => new ThumbInfo(s.Name, s.ID, ThumbInfo._SCENENODE, s.Name)).ToArray();
				DisplayThumbs(m_DroppedStates);
			}
		}
		#endregion

        #region Debug

        // Acts only on directory path items whose folder exists. The work runs inside
        // CProgress.ShowLabel, and the library is saved next to the sources as "<folder name>.vlb"
        // only when it is dirty.
        private void createLibraryFromSourceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (cbSourcePath.SelectedItem is ThumbnailsDirectoryPathItem)
                {
                    ThumbnailsDirectoryPathItem navItem = (ThumbnailsDirectoryPathItem)cbSourcePath.SelectedItem;
                    DirectoryInfo di = new DirectoryInfo(navItem.ToString());
                    if (di.Exists)
                    {
                        string lblCaption = CServiceManager.Instance.ApplicationResourceReader.GetString("", "ThumbnailsTW.CreatingLibrary");
                        CProgress.ShowLabel(lblCaption, p=>
                        {
                            LibraryDocument libDoc = null;
                            try
                            {
                                p.Cursor = Cursors.WaitCursor;
                                libDoc = LibraryDocument.CreateDocument();
                                libDoc.Name = di.Name;
                                ProcessDirectory(di, libDoc);
                                p.Label = "Saving library...";
                                if (libDoc.Dirty)
                                {
                                    libDoc.Save(Path.Combine(di.FullName, di.Name + ".vlb"));
                                }
                                p.Label = "Done.";
                            }
                            finally
                            {
                                if (libDoc != null)
                                {
                                    libDoc.Dispose();
                                }
                                p.Cursor = Cursors.Default;
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                CReports.ReportError(ex);
            }
        }
        
        // Keys are made relative to the parent of the root folder, with forward slashes and
        // lowercase. For example, root ...\Art\Trees and file ...\Art\Trees\Oak\oak.x give
        // "trees/oak/oak.x". absPath is computed once and passed down through the recursion.
        private void EnumerateFilesRecursive(Dictionary<string, LibFileInfo> files, DirectoryInfo di, string absPath = null)
        {
            if (absPath == null)
                absPath = Path.GetDirectoryName(di.FullName) + Path.DirectorySeparatorChar;

            // Each child of the root element gives a Name and an optional boolean Ignore and
            // UnitType Unit. Its entry is added before the disk files, so a real file later fills
            // in File. A name repeated within one folder makes Dictionary.Add throw.
            string libConfFile = Path.Combine(di.FullName, "LibraryInfo.xml");
            if (File.Exists(libConfFile))
            {
                XmlDocument libConf = new XmlDocument();
                // No external resources such as DTDs are fetched while the XML loads.
                libConf.XmlResolver = null;
                libConf.Load(libConfFile);
                foreach (XmlNode libConfEntry in libConf.DocumentElement.ChildNodes)
                {
                    XmlNode nameNode = libConfEntry.SelectSingleNode("Name");
                    XmlNode ignoreNode = libConfEntry.SelectSingleNode("Ignore");
                    XmlNode unitNode = libConfEntry.SelectSingleNode("Unit");
                    // Built the same way as the file keys below, so an XML entry and its file meet
                    // under one key.
                    string key = Path.Combine(di.FullName, nameNode.InnerText).Replace(absPath, "").Replace('\\', '/').ToLower();
                    var lfi = new LibFileInfo();
                    if (ignoreNode != null)
                        lfi.Ignore = bool.Parse(ignoreNode.InnerText);
                    if (unitNode != null)
                        lfi.Units = (UnitType)Enum.Parse(typeof(UnitType), unitNode.InnerText);
                    files.Add(key, lfi);
                }
            }

            // Files on disk complete an existing XML entry or add a new one, which defaults to not
            // ignored and default units.
            foreach (FileInfo file in di.GetFiles())
            {
                string key = file.FullName.Replace(absPath, "").Replace('\\', '/').ToLower();
                if (files.ContainsKey(key))
                {
                    files[key].File = file;
                }
                else
                {
                    files.Add(key, new LibFileInfo() { File = file });
                }
            }

            foreach (DirectoryInfo subDi in di.GetDirectories())
            {
                EnumerateFilesRecursive(files, subDi, absPath);
            }
        }

        // Meshes are processed first, and each mesh's own entry and its dependencies' entries are
        // removed from the dictionary. The bitmap pass then skips textures already packed as
        // dependencies. Entries left with no file are reported at the end.
        private void ProcessDirectory(DirectoryInfo di, LibraryDocument libDoc)
        {
            var files = new Dictionary<string, LibFileInfo>();
            EnumerateFilesRecursive(files, di);
            // Taken as an array so the mesh loop can remove dictionary entries without disturbing
            // the query it enumerates.
            var lfis = files.Values.ToArray();

            if (files != null && files.Count > 0)
            {
                int resourcesCount = 0;
                // Keeps non-ignored entries that have a file whose lowercase extension appears in
                // the supported mesh list.
                var meshFiles = from lfi in lfis
                                where !lfi.Ignore && lfi.File != null
                                join ext in GraphicResourceProvider.MESH_EXTENSIONS_SUPPORTED on lfi.File.Extension.ToLower() equals ext
                                select lfi;

                LibraryFolder libFolder = null;
                foreach (LibFileInfo lfi in meshFiles)
                {
                    // The folder path relative to the root's parent, with separators turned into
                    // spaces: "Trees\Oak" becomes "Trees Oak", and files directly in the root go
                    // to "Trees".
                    string folderName = lfi.File.DirectoryName.Replace(Path.GetDirectoryName(di.FullName) + Path.DirectorySeparatorChar, "").Replace(Path.DirectorySeparatorChar, ' ');
                    // An existing folder of that name is reused, so each directory maps to one
                    // library folder.
                    if (libDoc.IsLibraryFolderNameUnique(null, folderName))
                        libFolder = libDoc.Folders.Add(folderName);
                    else
                        libFolder = libDoc.Folders.GetByName(folderName);

                    var prevInfo = m_grp.GetPreviewInfo(lfi.File.FullName, CameraViewType.Perspective, PreviewImageSizeType.Medium, Vector.Empty, Vector.Empty, SnapshotAction.Mesh_DoublePass);
                    var libRes = libFolder.Resources.Add(lfi.File.Name, ResourceType.Mesh);
                    libRes.Size = prevInfo.Size.Clone();
                    libRes.NumberOfFrames = prevInfo.NumberOfFrames;
                    libRes.PolygonCount = prevInfo.PolygonCount;
                    // A Unit from LibraryInfo.xml overrides the units found by the preview unless
                    // it is None.
                    libRes.Units = lfi.Units != UnitType.None ? lfi.Units : prevInfo.Units;
                    libRes.Thumbnail = new MemoryStream();
                    prevInfo.Thumbnail.Save(libRes.Thumbnail, System.Drawing.Imaging.ImageFormat.Png);
                    prevInfo.Thumbnail.Dispose();
                    libRes.Data = new FileStream(prevInfo.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    // Drops the mesh's own entry by a case-insensitive suffix match, so the bitmap
                    // pass cannot pick it up.
                    var fiFromFiles = files.FirstOrDefault(kvp => prevInfo.FileName.EndsWith(kvp.Key, true, null));
                    if (fiFromFiles.Key != null)
                    {
                        files.Remove(fiFromFiles.Key);
                    }
                    if (prevInfo.Dependencies.Count > 0)
                    {
                        foreach (string depFilePath in prevInfo.Dependencies)
                        {
                            // Stripping the mesh's directory, written with forward slashes, leaves
                            // a relative name; for example ".../Oak/tex/bark.png" next to
                            // ".../Oak/oak.x" becomes "tex/bark.png".
                            string depFile = depFilePath.Replace(Path.GetDirectoryName(prevInfo.FileName).Replace('\\', '/') + "/", "");
                            var dep = libRes.Dependencies.AddResourceDependency(depFile);
                            dep.Data = new FileStream(depFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                            // Removes the first entry whose key ends with that relative name, so
                            // the texture is not added again as a standalone resource.
                            fiFromFiles = files.FirstOrDefault(kvp => kvp.Key.EndsWith(depFile, true, null));
                            if (fiFromFiles.Key != null)
                            {
                                files.Remove(fiFromFiles.Key);
                            }
                        }
                    }
                    resourcesCount++;
                    CProgress.SetLabel(string.Format("Added resource #{0}", resourcesCount));
                }

                // Runs over the dictionary after the mesh pass removals, so only bitmaps not
                // consumed as dependencies remain.
                var bitmapFiles = from kvp in files
                               where !kvp.Value.Ignore && kvp.Value.File != null
                                join ext in GraphicResourceProvider.BITMAP_EXTENSIONS_SUPPORTED on kvp.Value.File.Extension.ToLower() equals ext
                                 select kvp;
                
                foreach (var kvp in bitmapFiles)
                {
                    string folderName = kvp.Value.File.DirectoryName.Replace(Path.GetDirectoryName(di.FullName) + Path.DirectorySeparatorChar, "").Replace(Path.DirectorySeparatorChar, ' ');
                    if (libDoc.IsLibraryFolderNameUnique(null, folderName))
                        libFolder = libDoc.Folders.Add(folderName);
                    else
                        libFolder = libDoc.Folders.GetByName(folderName);


                    var prevInfo = m_grp.GetPreviewInfo(kvp.Value.File.FullName, CameraViewType.Perspective, PreviewImageSizeType.Medium, Vector.Empty, Vector.Empty, SnapshotAction.Mesh_DoublePass);
                    var libRes = libFolder.Resources.Add(kvp.Value.File.Name, ResourceType.Texture);
                    libRes.Size = prevInfo.Size.Clone();
                    libRes.Thumbnail = new MemoryStream();
                    prevInfo.Thumbnail.Save(libRes.Thumbnail, System.Drawing.Imaging.ImageFormat.Png);
                    prevInfo.Thumbnail.Dispose();
                    libRes.Data = new FileStream(prevInfo.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    resourcesCount++;
                    CProgress.SetLabel(string.Format("Added resource #{0}", resourcesCount));
                }

                {
                    // What is left without a file comes from LibraryInfo.xml names that matched
                    // nothing on disk; all of them are shown in one report, one key per line.
                    List<string> invalidFiles = new List<string>();
                    foreach (var kvp in files)
                    {
                        if (kvp.Value.File == null)
                            invalidFiles.Add(kvp.Key);
                    }
                    if (invalidFiles.Count > 0)
                    {
                        CReports.UniReport("There were found some invalid file references while creating library and they will be ignored. Click on Details to show list of invalid file references.", string.Join(Environment.NewLine, invalidFiles.ToArray()));
                    }
                }
            }
        }
        #endregion
    }
}
