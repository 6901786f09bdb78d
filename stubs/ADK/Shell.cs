// Stand-in for the application shell: the main window with its menu (Edit: Undo/Redo), toolbar,
// status bar, project tree, toolbox, tool window area and editor area, and the registration of a
// module's windows and strings.
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI.Editors;
using ELDENIA.ADK.UI.Registration;
using ELDENIA.ADK.UI.Services;
using ELDENIA.ADK.UI.States;
using ELDENIA.ADK.UI.ToolWindows;
using ELDENIA.Arena3D.Design;
using ELDENIA.DataStore.Engine;

namespace ELDENIA.ADK.UI
{
	public class ShellWindow : Form
	{
		private class MenuItemInfo : IMenuItem
		{
			public MenuItemInfo(string text) { Text = text; }
			public string Text { get; private set; }
		}

		public MenuStrip Menu { get; } = new MenuStrip();
		public ToolStrip Toolbar { get; } = new ToolStrip();
		public StatusStrip StatusBar { get; } = new StatusStrip();
		public TreeView ProjectTree { get; } = new TreeView { Dock = DockStyle.Fill };
		public ListBox Toolbox { get; } = new ListBox { Dock = DockStyle.Bottom, Height = 60 };
		public TabControl ToolArea { get; } = new TabControl { Dock = DockStyle.Bottom, Height = 260 };
		private readonly ToolStripMenuItem m_view = new ToolStripMenuItem("&View");

		/// <summary>Turns a data object of the document into its business object, for the editors.</summary>
		public Func<object, BCObjectBase> BusinessObjectFactory { get; set; }

		// An exception that escapes an event handler is reported to the user, and the program goes on.
		static ShellWindow()
		{
			Application.ThreadException += (s, e) => CReports.ReportError(e.Exception);
		}

		public ShellWindow()
		{
			Text = "ELDENIA Arena";
			IsMdiContainer = true;
			Size = new Size(1100, 800);
			CServiceManager.Instance.Parent = this;

			ToolStripMenuItem edit = new ToolStripMenuItem("&Edit");
			edit.DropDownItems.Add(new ToolStripMenuItem("&Undo", null, (s, e) => History(true), Keys.Control | Keys.Z));
			edit.DropDownItems.Add(new ToolStripMenuItem("&Redo", null, (s, e) => History(false), Keys.Control | Keys.Y));
			Menu.Items.Add(new ToolStripMenuItem("&File", null, new ToolStripMenuItem("E&xit", null, (s, e) => Close())));
			Menu.Items.Add(edit);
			Menu.Items.Add(m_view);
			Menu.ItemClicked += (s, e) => MenuServiceProvider.Instance.OnMenuItemClicked(new MenuItemInfo(e.ClickedItem.Text));
			edit.DropDownItemClicked += (s, e) => MenuServiceProvider.Instance.OnMenuItemClicked(new MenuItemInfo(e.ClickedItem.Text));
			MainMenuStrip = Menu;

			StatusBar.Items.Add(StatusBarServiceProvider.Instance.StatusPanel);
			StatusBarServiceProvider.Instance.ResetStatus();

			Panel left = new Panel { Dock = DockStyle.Left, Width = 220 };
			left.Controls.Add(ProjectTree);
			left.Controls.Add(Toolbox);
			Toolbox.Items.Add("State");
			Toolbox.SelectedIndexChanged += (s, e) => SetToolboxSelection();
			CStateServiceProvider.Instance.SubscribeState(ToolboxSelectionCleared, typeof(Toolbox_SelectedToggleItem));
			CStateServiceProvider.Instance.SubscribeState(ObjectAddedOrRemoved, typeof(DataAccess_ObjectModified));
			Point down = Point.Empty;
			Toolbox.MouseDown += (s, e) => down = e.Location;
			Toolbox.MouseMove += (s, e) =>
			{
				int i = Toolbox.IndexFromPoint(down);
				Size drag = SystemInformation.DragSize;
				if (e.Button == MouseButtons.Left && i >= 0 && (Math.Abs(e.X - down.X) > drag.Width || Math.Abs(e.Y - down.Y) > drag.Height))
					Toolbox.DoDragDrop(new DataObject(typeof(ToolboxType).FullName, new ToolboxType((string)Toolbox.Items[i])), DragDropEffects.Copy);
			};
			ProjectTree.ItemDrag += (s, e) =>
			{
				DataStoreObject o = ((TreeNode)e.Item).Tag as DataStoreObject;
				if (o != null)
					ProjectTree.DoDragDrop(DtoHelper.ToDataObject(o), DragDropEffects.Copy | DragDropEffects.Link);
			};
			ProjectTree.AfterSelect += (s, e) =>
			{
				if (e.Node.Tag != null && BusinessObjectFactory != null)
					CStateServiceProvider.Instance.SetState(new Application_CurrentObject(BusinessObjectFactory(e.Node.Tag), this));
			};
			ProjectTree.NodeMouseDoubleClick += (s, e) =>
			{
				if (e.Node.Tag is SceneNodeTemplate && BusinessObjectFactory != null)
					EditorWindowsServiceProvider.Instance.OpenEditor(BusinessObjectFactory(e.Node.Tag));
			};

			Controls.Add(ToolArea);
			Controls.Add(new Splitter { Dock = DockStyle.Bottom });
			Controls.Add(left);
			Controls.Add(Toolbar);
			Controls.Add(Menu);
			Controls.Add(StatusBar);
			ToolWindowsServiceProvider.Instance.Host = ToolArea;
		}

		/// <summary>A click on the toolbox toggles its item for insertion; the same item again clears it.</summary>
		private void SetToolboxSelection()
		{
			string item = Toolbox.SelectedItem as string;
			CStateServiceProvider.Instance.SetState(item == null ? new Toolbox_SelectedToggleItem() : new Toolbox_SelectedToggleItem(item, item, (ModifierKeys & Keys.Control) != 0));
		}

		// A window that clears the toolbox selection (ESC in an editor) clears it in the list too.
		private void ToolboxSelectionCleared(StateBase state)
		{
			if (!IsDisposed && ((Toolbox_SelectedToggleItem)state).Value == null && Toolbox.SelectedIndex >= 0)
				Toolbox.SelectedIndex = -1;
		}

		private void ObjectAddedOrRemoved(StateBase state)
		{
			ModificationType type = ((DataAccess_ObjectModified)state).Type;
			if (!IsDisposed && (type == ModificationType.Created || type == ModificationType.Deleted))
				RefreshProject();
		}

		private void History(bool undo)
		{
			IActionHistoryContext ctx = EditorWindowsServiceProvider.Instance.ActiveEditorWindow as IActionHistoryContext;
			if (ctx == null || !ctx.IsHistoryEnabled)
				return;
			if (undo)
				ctx.History.Undo(ctx);
			else
				ctx.History.Redo(ctx);
		}

		/// <summary>Registers a module: its string resources, tool windows and editors.</summary>
		public static void RegisterModule(Assembly module)
		{
			string strings = module.GetName().Name + ".Strings";
			if (module.GetManifestResourceNames().Contains(strings + ".resources"))
				CServiceManager.Instance.ApplicationResourceReader.AddResources(new ResourceManager(strings, module));
			foreach (Type t in module.GetTypes())
			{
				if (Attribute.IsDefined(t, typeof(EditorWndAttribute)))
					EditorWindowsServiceProvider.Instance.Register(t);
			}
		}

		/// <summary>Creates the module's tool windows, lists them in the View menu and shows those visible by default.</summary>
		public void CreateToolWindows(Assembly module)
		{
			foreach (Type t in module.GetTypes().Where(t => Attribute.IsDefined(t, typeof(ToolWndAttribute))))
			{
				ToolWindow w = ToolWindowsServiceProvider.Instance.Register(t);
				ToolWndAttribute a = ToolWindowsServiceProvider.Instance.GetAttribute(w);
				ToolStripMenuItem item = new ToolStripMenuItem(w.DisplayName, null, (s, e) => w.ActivateTool(true));
				item.ShortcutKeys = (Keys)a.Shortcut;
				m_view.DropDownItems.Add(item);
				if (a.VisibleByDefault)
					w.ActivateTool(false);
			}
		}

		/// <summary>Fills the project tree with the document's templates (and their states) and resources.</summary>
		public void RefreshProject()
		{
			ProjectTree.BeginUpdate();
			ProjectTree.Nodes.Clear();
			TreeNode templates = ProjectTree.Nodes.Add("Templates");
			foreach (SceneNodeTemplate t in CServiceManager.Instance.DocumentRoot.ObjectsOfType<SceneNodeTemplate>())
			{
				TreeNode n = templates.Nodes.Add(t.Name);
				n.Tag = t;
				foreach (SceneNodeState s in t.States)
					n.Nodes.Add(new TreeNode(s.Name) { Tag = s });
			}
			TreeNode resources = ProjectTree.Nodes.Add("Resources");
			foreach (ResourceFile r in CServiceManager.Instance.DocumentRoot.ObjectsOfType<ResourceFile>().Where(r => !r.IsApplicationResource))
				resources.Nodes.Add(new TreeNode(r.Name + " (" + r.Type + ")") { Tag = r });
			ProjectTree.ExpandAll();
			ProjectTree.EndUpdate();
		}
	}
}
