using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComCtrlsNet;
using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.Editors;
using ELDENIA.ADK.UI.Navigation;
using ELDENIA.ADK.UI.Services;
using ELDENIA.ADK.UI.States;
using ELDENIA.ADK.UI.ToolWindows;
using ELDENIA.Arena.Logic;
using ELDENIA.Arena.UI.Controls;
using ELDENIA.Arena.UI.Editors.Visualization;
using ELDENIA.Arena.UI.Services.Visualization;
using ELDENIA.Arena.UI.States.Visualization;
using ELDENIA.Arena.UI.ToolWindows.Visualization;
using ELDENIA.Arena.UI.Visualization;
using ELDENIA.Arena3D.Design;
using ELDENIA.DataStore.Engine;
using ELDENIA.Visualization.Example;
using Xunit;

namespace ELDENIA.Visualization.Tests
{
	public class GraphicStyleEditorTests
	{
		private static readonly string Crate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "images", "crate.png");

		// Each Host.Start makes a new shell; tool windows made for an earlier shell went with it.
		private static ExampleDocument Start()
		{
			ExampleDocument doc = Host.Start();
			ToolWindow thumbnails = ToolWindowsServiceProvider.Instance.ToolWindows[typeof(ThumbnailsTW)];
			if (thumbnails != null && thumbnails.IsDisposed)
				Host.Shell.CreateToolWindows(typeof(GraphicStyleEditor).Assembly);
			return doc;
		}

		private static GraphicStyleEditor Open(out ExampleDocument doc)
		{
			doc = Start();
			return Host.OpenEditor(doc, doc.Worker);
		}

		private static PreviewImageControl Ctrl(GraphicStyleEditor e) => Host.Field<PreviewImageControl>(e, "previewImageCtrl");
		private static string Text(PreviewImageControl ctrl, string name) => Host.Field<Control>(ctrl, name).Text;
		private static string[] Items(PreviewImageControl ctrl, string name) => Host.Field<ComboBox>(ctrl, name).Items.Cast<string>().ToArray();
		private static PictureBox Picture(PreviewImageControl ctrl) => Host.Field<PictureBox>(ctrl, "pbPreview");
		private static string InsertMode(GraphicStyleEditor e) => Host.Field<string>(Ctrl(e), "_insertMode");
		private static BCSceneNodeTemplateRoot Root(GraphicStyleEditor e) => (BCSceneNodeTemplateRoot)e.DataObject.GetContextRoot();
		private static ResourceFile Resource(ExampleDocument doc, string name) => doc.Visualization.Library.GraphicResources.First(r => r.Name == name);
		private static DataObject Toolbox(string type) => new DataObject(typeof(ToolboxType).FullName, new ToolboxType(type));
		private static DataObject Thumb(string fileID, string tag) => new DataObject("Coliseum:ThumbInfo:1.0", new ThumbInfo(Path.GetFileName(fileID), fileID, tag, null).ToXml());
		private static DragItemArgs Args(string item, IDataObject data) => new DragItemArgs(item, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, 0));
		private static void Drop(GraphicStyleEditor e, string item, IDataObject data) => Host.Call(e, "PreviewImageCtrl_DragDropItem", Ctrl(e), Args(item, data));
		private static void SelectName(GraphicStyleEditor e, string name1, string name2) => Host.Call(e, "previewImageCtrl_SelectedNameChanged", Ctrl(e), new SegmentedNameSelectedArgs(name1, name2));
		private static bool Navigate(GraphicStyleEditor e, string service, string id) => e.NavigateObject(new NavigationInfo(new NavigationPath { NavigationServiceID = service, DataObjectID = id }));
		private static void SetState(StateBase state) => CStateServiceProvider.Instance.SetState(state);
		private static void Toggle(bool pinned) => SetState(new Toolbox_SelectedToggleItem("State", "State", pinned));
		private static object Toggled() => ((Toolbox_SelectedToggleItem)CStateServiceProvider.Instance.GetState(typeof(Toolbox_SelectedToggleItem))).Value;

		// The shell's open is refused by the edition check; behind it the states show label, names, file and default pictures.
		[Fact]
		public void InitializeShowsTheTemplatesStates()
		{
			ExampleDocument doc = Start();
			Assert.Null(EditorWindowsServiceProvider.Instance.OpenEditor(doc.GetBusinessObject(doc.Worker)));
			Assert.Contains(Host.Reports, r => r.Contains("not available"));

			PreviewImageControl ctrl = Ctrl(Host.OpenEditor(doc, doc.Worker));
			Assert.Equal("State:", ctrl.StateLabel);
			Assert.Equal(new[] { "Idle", "Walk", "Busy" }, Items(ctrl, "cbState1L"));
			Assert.Equal("(all states)", Text(ctrl, "cbState2L"));
			Assert.Equal("logo.png", Text(ctrl, "txtFile"));
			ctrl.SelectedItemIndex = 2;
			Assert.Equal(new[] { "Left", "Right", "Up", "Down" }, Items(ctrl, "cbState2L"));
			Assert.Equal("Right", Text(ctrl, "cbState2L"));

			// A Resource template opened read-only: one-level names and the type's default pictures.
			GraphicStyleEditor conveyor = (GraphicStyleEditor)EditorWindowsServiceProvider.Instance.CreateEditor(doc.GetBusinessObject(doc.Visualization.Templates[1]));
			conveyor.EditorMode = EditMode.ReadOnly;
			Host.Call(conveyor, "Initialize");
			ctrl = Ctrl(conveyor);
			Image[,] defaults = (Image[,])typeof(GraphicStyleEditor).GetField("m_DefaultImages", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Assert.True(ctrl.ReadOnly);
			Assert.Equal(new[] { "Idle", "Busy", "Failed" }, Items(ctrl, "cbState1L"));
			Assert.Same(defaults[(int)SceneNodeType.Resource, 1], Picture(ctrl).BackgroundImage);
			conveyor.Dispose();
		}

		// A state is selected from the project tree, by the arrows, by name and by navigation; this sets trackbar and current object.
		[Fact]
		public void StatesAreSelectedByTreeButtonsNamesAndNavigation()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			PreviewImageControl ctrl = Ctrl(editor);
			Host.Shell.RefreshProject();
			Host.Shell.ProjectTree.SelectedNode = Host.Shell.ProjectTree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Tag == doc.Worker).Nodes[3];
			Assert.Equal(3, ctrl.SelectedItemIndex);

			Host.Call(ctrl, "navLeft_Navigate", null, EventArgs.Empty);
			Application_CurrentObject current = (Application_CurrentObject)CStateServiceProvider.Instance.GetState(typeof(Application_CurrentObject));
			Assert.Same(Root(editor)[doc.Worker.States[2].ID], current.Value);
			Assert.Same(editor, current.Sender);

			SelectName(editor, "Walk", null);
			Assert.Equal(1, ctrl.SelectedItemIndex);
			SelectName(editor, "idle", "(all states)");
			Assert.Equal(0, ctrl.SelectedItemIndex);
			Assert.Equal(new[] { 20, 2, 20 }, new[] { ctrl.FramesCount, ctrl.StartFrame, ctrl.EndFrame });

			Assert.True(Navigate(editor, "GraphicStyleEditor", doc.Worker.States[2].ID));
			Assert.Equal(2, ctrl.SelectedItemIndex);
			Assert.False(Navigate(editor, null, doc.Visualization.Templates[1].States[0].ID));
			// The editor's own current object does not come back to it as a selection.
			SetState(new Application_CurrentObject(Root(editor)[doc.Worker.States[3].ID], editor));
			Assert.Equal(2, ctrl.SelectedItemIndex);

			// A name no state has ("Walk" with "Up"): the editor's exception reaches the message loop, the shell reports it and the selection stays.
			Host.Reports.Clear();
			Host.PostKey(Host.Field<ComboBox>(ctrl, "cbState2L"), Keys.Down);
			Host.Pump();
			Assert.Equal(new[] { "Cannot find 'Walk¦Up' in the template's states collection" }, Host.Reports);
			Assert.Equal(2, ctrl.SelectedItemIndex);
		}

		// A thumbnail dropped on a state, a project image on "drop all" (asked once), a project texture refused.
		[Fact]
		public void DroppedImagesAreAssignedToStates()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			PreviewImageControl ctrl = Ctrl(editor);
			SceneNodeState busy = doc.Worker.States[3];
			editor.SelectStateByID(busy.ID);

			Drop(editor, busy.ID, Thumb(Crate, ThumbInfo._PROJECT));
			Assert.Equal("crate.png", busy.Mesh.ResourceFile.Name);
			Assert.Equal(ResourceType.Image, busy.Mesh.ResourceFile.Type);
			Assert.Equal("crate.png", Text(ctrl, "txtFile"));

			ResourceFile logo = Resource(doc, "logo.png");
			Drop(editor, "A", DtoHelper.ToDataObject(logo));
			Assert.Single(Host.Reports.Where(r => r.Contains("overwrite existing images")));
			Assert.All(doc.Worker.States, s => Assert.Same(logo, s.Mesh.ResourceFile));

			Host.Reports.Clear();
			Drop(editor, busy.ID, Thumb(Resource(doc, "grass.png").ID, ThumbInfo._RESOURCE));
			Assert.Equal(new[] { "Invalid image format" }, Host.Reports);
			Assert.Same(logo, busy.Mesh.ResourceFile);
		}

		// Drag-over accepts image thumbnails, project images and toolbox items, on an item only; "No" cancels a drop on all.
		[Fact]
		public void DragOverEffectsAndDropAllRefusal()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			string idle = doc.Worker.States[0].ID;
			Func<string, IDataObject, DragDropEffects> over = (item, data) =>
			{
				DragItemArgs args = Args(item, data);
				Host.Call(editor, "PreviewImageCtrl_DragOverItem", Ctrl(editor), args);
				return args.DragArgs.Effect;
			};
			Assert.Equal(DragDropEffects.Copy, over(idle, Thumb("/x/a.png", ThumbInfo._PROJECT)));
			Assert.Equal(DragDropEffects.None, over(idle, DtoHelper.ToDataObject(Resource(doc, "crate.png"))));
			Assert.Equal(DragDropEffects.Copy, over(idle, Toolbox("State")));
			Assert.Equal(DragDropEffects.None, over("", Toolbox("State")));
			// A state thumbnail (no bitmap or mesh extension) is refused without a report.
			Assert.Equal(DragDropEffects.None, over(idle, Thumb(idle, ThumbInfo._SCENENODE)));
			Assert.Empty(Host.Reports);

			Host.Answer = DialogResult.No;
			Drop(editor, "A", DtoHelper.ToDataObject(Resource(doc, "Entity")));
			Assert.Equal("logo.png", doc.Worker.States[0].Mesh.ResourceFile.Name);
			Assert.Equal(0, editor.History.Count);
		}

		// A dropped toolbox item and a click in insert mode add states; ESC and a menu click end insert mode.
		[Fact]
		public void StatesAreAddedFromTheToolbox()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			Drop(editor, doc.Worker.States[0].ID, Toolbox("State"));
			Assert.Equal("State 1", doc.Worker.States[4].Name);
			Assert.True(editor.SelectStateByID(doc.Worker.States[4].ID));
			Assert.Equal(4, Ctrl(editor).SelectedItemIndex);

			Toggle(false);
			Host.Call(Ctrl(editor), "pbPreview_Click", null, EventArgs.Empty);
			Assert.Equal("State 2", doc.Worker.States[5].Name);
			Assert.Null(InsertMode(editor));
			Assert.Null(Toggled());

			EditorWindowsServiceProvider.Instance.ActiveEditorWindow = null;
			Toggle(true);
			Assert.Null(InsertMode(editor));
			EditorWindowsServiceProvider.Instance.ActiveEditorWindow = editor;
			Toggle(true);
			Assert.Equal("State", InsertMode(editor));
			Assert.Equal(true, Host.Call(editor, "ProcessDialogKey", Keys.Escape));
			Assert.Null(InsertMode(editor));

			Toggle(true);
			Host.Call(Host.Shell.Menu, "OnItemClicked", new ToolStripItemClickedEventArgs(Host.Shell.Menu.Items[2]));
			Assert.Null(InsertMode(editor));
			Assert.Null(Toggled());
		}

		// A thumb move writes FrameBegin (then FrameEnd) once, 200 ms later, and the preview is drawn again.
		[Fact]
		public void TrackbarWritesTheAnimationRangeAfterTheDelay()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			PreviewImageControl ctrl = Ctrl(editor);
			MeshAnimation idle = doc.Worker.States[0].Mesh.Animation;
			TrackbarEx bar = Host.Field<TrackbarEx>(ctrl, "trackBar1");
			Image before = Picture(ctrl).Image;

			bar.Selection = TrackbarSelection.Value1;
			bar.Value1 = 5;
			bar.Value1 = 7;
			Assert.Equal(2, idle.StartFrame);
			Host.Pump(400);
			Assert.Equal(7, idle.StartFrame);
			Assert.Equal(1, editor.History.Count);
			Assert.NotSame(before, Picture(ctrl).Image);

			bar.Selection = TrackbarSelection.Value2;
			bar.Value2 = 15;
			Host.Pump(400);
			Assert.Equal(new[] { 7, 15 }, new[] { idle.StartFrame, idle.EndFrame });
			Assert.Equal(2, editor.History.Count);

			// The end dragged before the start moves the start along, in one history entry that one undo takes back.
			bar.Value2 = 3;
			Host.Pump(400);
			Assert.Equal(new[] { 3, 3, 3, 3 }, new[] { idle.StartFrame, idle.EndFrame, ctrl.StartFrame, ctrl.EndFrame });
			Assert.Equal(3, editor.History.Count);
			editor.History.Undo(editor);
			Assert.Equal(new[] { 7, 15, 7, 15 }, new[] { idle.StartFrame, idle.EndFrame, ctrl.StartFrame, ctrl.EndFrame });
		}

		// A rename, other property changes, refreshed children, a removed state and the camera view reach the editor.
		[Fact]
		public void ModelChangesReachTheEditor()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			PreviewImageControl ctrl = Ctrl(editor);
			SceneNodeState idle = doc.Worker.States[0], busy = doc.Worker.States[3];
			Action<string> modified = p => SetState(new DataAccess_ObjectModified(Root(editor)[idle.ID], ModificationType.Changed) { ChangedProperty = p });
			Image before = Picture(ctrl).Image;
			idle.Name = "Rest";
			modified("Name");
			Assert.Equal("Rest", Items(ctrl, "cbState1L")[0]);
			modified("Scale");
			Assert.Same(before, Picture(ctrl).Image);
			modified("Rotation");
			Assert.NotSame(before, Picture(ctrl).Image);

			// A state inserted elsewhere: each change of the template rebuilds the children and keeps the selection.
			editor.SelectStateByID(busy.ID);
			SceneNodeState inserted = doc.Root.Add(new SceneNodeState { Name = "New", OwnerID = doc.Worker.ID, Mesh = new Mesh { ResourceFile = Resource(doc, "Entity") } });
			doc.Worker.States.Insert(0, inserted);
			SetState(new DataAccess_ObjectModified(editor.DataObject, ModificationType.Changed));
			Assert.Equal(4, ctrl.SelectedItemIndex);
			SetState(new DataAccess_ObjectModified(editor.DataObject, ModificationType.Changed));
			Assert.Equal(4, ctrl.SelectedItemIndex);

			Host.Call(Root(editor), "RemoveState", inserted.ID);
			Assert.False(Host.Field<Dictionary<string, ImageCacheItem>>(editor, "m_ImageCache").ContainsKey(inserted.ID));
			ctrl.SelectedItemIndex = 4;
			Assert.Equal(3, ctrl.SelectedItemIndex);

			SetState(new StyleClassEditor_View(CameraViewType.Top));
			Assert.Equal(CameraViewType.Top, ctrl.Orientation);
			SetState(new StyleClassEditor_View(CameraViewType.Perspective));
		}

		// Undo and redo as the Edit menu does them; Dirty follows the applied index; ApplyChanges broadcasts the template.
		[Fact]
		public void UndoRedoAndApplyChanges()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			PreviewImageControl ctrl = Ctrl(editor);
			SceneNodeState idle = doc.Worker.States[0];
			Drop(editor, idle.ID, Thumb(Crate, ThumbInfo._PROJECT));
			Assert.Null(idle.Mesh.Animation);
			Assert.True(editor.Dirty);
			editor.History.Undo(editor);
			Assert.Equal("logo.png", idle.Mesh.ResourceFile.Name);
			Assert.Equal(new[] { 2, 20 }, new[] { ctrl.StartFrame, ctrl.EndFrame });
			Assert.False(editor.Dirty);
			editor.History.Redo(editor);
			Assert.Equal("crate.png", Text(ctrl, "txtFile"));
			Assert.True(editor.Dirty);

			editor.ApplyChanges();
			Assert.Same(editor.DataObject, ((DataAccess_ObjectModified)CStateServiceProvider.Instance.GetState(typeof(DataAccess_ObjectModified))).Value);
			Assert.False(editor.Dirty);
			editor.History.Undo(editor);
			Assert.True(editor.Dirty);
			editor.History.Redo(editor);
			Assert.False(editor.Dirty);

			Drop(editor, idle.ID, Toolbox("State"));
			string added = doc.Worker.States[4].ID;
			editor.History.Undo(editor);
			Assert.False(editor.SelectStateByID(added));
			editor.History.Redo(editor);
			Assert.True(editor.SelectStateByID(added));

			Assert.Same(((BCSceneNodeState)Root(editor)[idle.ID]).PGWObject, editor.GetContextByRootPath(new ActionHistoryPath("IDLE")));
			Assert.Same(Root(editor).PGWObject, editor.GetContextByRootPath(new ActionHistoryPath(doc.Worker.ID.ToUpper())));
		}

		// When a new action drops undone ones, an applied index beyond the history falls back to -1.
		[Fact]
		public void AppliedIndexFallsBackAfterGlobalReset()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			Drop(editor, "A", Toolbox("State"));
			Drop(editor, "A", Toolbox("State"));
			editor.ApplyChanges();
			editor.History.Undo(editor);
			editor.History.Undo(editor);
			Drop(editor, "A", Toolbox("State"));
			Assert.Equal(1, editor.History.Count);
			Assert.True(editor.Dirty);
			editor.History.Undo(editor);
			Assert.False(editor.Dirty);
		}

		// The navigation panel width is stored when the editor closes and comes back in the next one.
		[Fact]
		public void NavigationPanelWidthIsKept()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			Ctrl(editor).NavigationPanelWidth = 150;
			Assert.Equal(150, Ctrl(editor).NavigationPanelWidth);
			editor.Close();
			Host.Pump();
			Assert.Equal(150, Ctrl(Host.OpenEditor(doc, doc.Worker)).NavigationPanelWidth);
		}

		// F1 asks for the editor's help topic; activating the editor brings the Thumbnails window to the front.
		[Fact]
		public void HelpTopicAndThumbnailsOnActivation()
		{
			ExampleDocument doc;
			GraphicStyleEditor editor = Open(out doc);
			Host.Call(editor, "OnHelpRequested", new HelpEventArgs(Point.Empty));
			Assert.Equal("Style_Class_Window_Overview.htm", CHelpServiceProvider.Instance.LastTopic);

			ToolWindowCollection windows = ToolWindowsServiceProvider.Instance.ToolWindows;
			if (windows[typeof(ThumbnailsTW)] == null)
				Host.Shell.CreateToolWindows(typeof(GraphicStyleEditor).Assembly);
			Host.Shell.ToolArea.TabPages.Add(new TabPage("Other"));
			Host.Shell.ToolArea.SelectedIndex = Host.Shell.ToolArea.TabCount - 1;
			Host.Call(editor, "OnActivated", EventArgs.Empty);
			Assert.True(Host.Shell.ToolArea.SelectedTab.Controls.Contains(windows[typeof(ThumbnailsTW)]));
		}

		// Rules: names split at the first '¦' and join back; localized second levels map back; only entities have them.
		// A default name takes the lowest free number, compared without case; another type gets none and its drop adds nothing.
		[Fact]
		public void SegmentedAndDefaultNames()
		{
			ExampleDocument doc = Start();
			Func<string, string[]> split = full => { string n1, n2; BCSceneNodeState.SegmentedNameFromFullName(full, out n1, out n2); return new[] { n1, n2 }; };
			Func<string, string, string> join = (n1, n2) => { string full; BCSceneNodeState.FullNameFromSegmentedName(n1, n2, out full); return full; };
			Assert.Equal(new[] { "Idle", null }, split("Idle"));
			Assert.Equal(new[] { "A", "B¦C" }, split("A¦B¦C"));
			Assert.Equal("Walk¦Left", join("Walk", "Left"));
			Assert.Equal("Walk", join("Walk", ""));
			Assert.Equal("Up", BCSceneNodeState.GetL2NameFromLocalizedName(BCSceneNodeState.GetLocalizedL2Name("Up")));
			Assert.Empty(BCSceneNodeState.GetStatesSet(SceneNodeType.Resource, true));

			foreach (string name in new[] { "state 1", "State 3" })
				doc.Worker.States.Add(doc.Root.Add(new SceneNodeState { Name = name, OwnerID = doc.Worker.ID, Mesh = new Mesh { ResourceFile = Resource(doc, "Entity") } }));
			GraphicStyleEditor editor = Host.OpenEditor(doc, doc.Worker);
			Assert.Equal("State 2", Root(editor).CreateDefaultName("State"));
			Assert.Null(Root(editor).CreateDefaultName("Folder"));
			Drop(editor, "A", Toolbox("Folder"));
			Assert.Equal(6, doc.Worker.States.Count);
			Assert.Equal(0, editor.History.Count);
		}

		// Rules: the trackbar runs to frames-1, range clamped into it; without a frame count the larger end is the maximum.
		[Fact]
		public void TrackbarRangeFollowsTheAnimation()
		{
			ExampleDocument doc = Start();
			SceneNodeState walkLeft = doc.Worker.States[1], busy = doc.Worker.States[3];
			busy.Mesh = new Mesh { ResourceFile = new ResourceFile { Name = "run.png", Type = ResourceType.Image, NumberOfFrames = 100 }, Animation = new MeshAnimation { StartFrame = -3, EndFrame = 120 } };
			walkLeft.Mesh.Animation = new MeshAnimation { StartFrame = 9, EndFrame = 4 };
			GraphicStyleEditor editor = Host.OpenEditor(doc, doc.Worker);
			PreviewImageControl ctrl = Ctrl(editor);
			editor.SelectStateByID(busy.ID);
			Assert.Equal(new[] { 99, 0, 99 }, new[] { ctrl.FramesCount, ctrl.StartFrame, ctrl.EndFrame });
			editor.SelectStateByID(walkLeft.ID);
			Assert.Equal(new[] { 9, 9, 4 }, new[] { ctrl.FramesCount, ctrl.StartFrame, ctrl.EndFrame });
			editor.SelectStateByID(doc.Worker.States[2].ID);
			Assert.False(ctrl.FramesTrackbarEnabled);
			Assert.Equal(0, ctrl.FramesCount);
		}

		// Rules: rotations are rounded, then folded into 0..360 (725 -> 5, -10 -> 350, -360 -> 360); a scale n is 10^(n/10).
		[Fact]
		public void RotationAndScaleConversions()
		{
			ExampleDocument doc = Start();
			GraphicStyleEditor editor = (GraphicStyleEditor)EditorWindowsServiceProvider.Instance.CreateEditor(doc.GetBusinessObject(doc.Worker));
			Assert.Equal(new object[] { 5, 350, 360, 360, 0 }, new[] { 725.0, -10.0, -360.0, 359.6, 720.2 }.Select(r => Host.Call(editor, "GetTransformedRotation", r)));
			Assert.Equal(new[] { 1.0, 3.162278, 0.1 }, new[] { 0, 5, -10 }.Select(n => Math.Round((double)Host.Call(editor, "GetRealScale", n), 6)));
			editor.Dispose();
		}
	}
}
