// Stand-in for the application framework's window classes and window services: editor windows,
// tool windows and the services that register, create and show them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI.Editors;
using ELDENIA.ADK.UI.Layouts;
using ELDENIA.ADK.UI.Navigation;
using ELDENIA.ADK.UI.Registration;
using ELDENIA.ADK.UI.ToolWindows;
using ELDENIA.ADK.UI.Services;

namespace ELDENIA.ADK.UI.Editors
{
	public enum EditMode { Edit, ReadOnly }

	public enum PromptResult { Yes, No, Cancel }

	/// <summary>An editor of one data object, shown by the editor service inside the main window.</summary>
	public class EditorWindow : Form
	{
		protected EditorWindowsServiceProvider m_serviceprovider;
		protected BCObjectBase m_instance;
		private bool m_dirty;

		public EditorWindow() { }

		public EditorWindow(EditorWindowsServiceProvider ewsp, BCObjectBase obj)
		{
			m_serviceprovider = ewsp;
			m_instance = obj;
		}

		public BCObjectBase DataObject { get { return m_instance; } }
		public EditMode EditorMode { get; set; }
		public bool AutoApply { get; set; }

		public bool Dirty
		{
			get { return m_dirty; }
			set { m_dirty = value; }
		}

		protected internal virtual bool BeforeInitialize() { return true; }
		protected internal virtual void Initialize() { }
		protected internal virtual void AfterShowEditor() { }
		protected internal virtual PromptResult ApplyChangesPrompt() { return PromptResult.Yes; }
		protected internal virtual void OnApplyChanges(ref PromptResult result) { if (result == PromptResult.Yes) Dirty = false; }

		protected internal virtual IEnumerable<ControlLayout> ProvidePersistentLayout()
		{
			yield return new ControlLayout(this);
		}

		/// <summary>Applies the changes, asking first unless AutoApply is set.</summary>
		public void ApplyChanges()
		{
			PromptResult result = AutoApply ? PromptResult.Yes : ApplyChangesPrompt();
			OnApplyChanges(ref result);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (Dirty)
				ApplyChanges();
			base.OnClosing(e);
		}
	}
}

namespace ELDENIA.ADK.UI.ToolWindows
{
	/// <summary>A tool window: a panel the tool window service shows in the main window.</summary>
	public class ToolWindow : UserControl
	{
		protected ToolWindowsServiceProvider m_serviceprovider;
		private string m_caption;

		public ToolWindow() { }
		public ToolWindow(ToolWindowsServiceProvider twsp) { m_serviceprovider = twsp; }

		public event EventHandler CaptionChanged;

		public string Caption
		{
			get { return m_caption; }
			set
			{
				m_caption = value;
				if (CaptionChanged != null)
					CaptionChanged(this, EventArgs.Empty);
			}
		}

		public string DisplayName { get; set; }
		public bool IsToolVisible { get { return Visible && Parent != null; } }

		protected internal virtual void OnToolVisibleChanged() { }
		protected internal virtual IEnumerable<Control> ProvideActiveControlSet() { yield break; }

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			OnToolVisibleChanged();
		}

		/// <summary>Shows the tool window; with focus the first control of its active set gets the focus.</summary>
		public void ActivateTool(bool focus)
		{
			if (m_serviceprovider != null)
				m_serviceprovider.Show(this);
			if (focus)
			{
				Control c = ProvideActiveControlSet().FirstOrDefault();
				if (c != null)
					c.Focus();
			}
		}
	}
}

namespace ELDENIA.ADK.UI.Services
{
	/// <summary>Registers editors by their EditorWnd attribute, creates and opens them.</summary>
	public class EditorWindowsServiceProvider : INavigationService
	{
		public static EditorWindowsServiceProvider Instance { get; } = new EditorWindowsServiceProvider();

		private readonly Dictionary<string, Type> m_editors = new Dictionary<string, Type>();
		private readonly List<EditorWindow> m_open = new List<EditorWindow>();

		public EditorWindow ActiveEditorWindow { get; set; }

		public void Register(Type editorType)
		{
			EditorWndAttribute a = (EditorWndAttribute)Attribute.GetCustomAttribute(editorType, typeof(EditorWndAttribute));
			m_editors[a.DataClassName] = editorType;
		}

		/// <summary>Creates the editor registered for the class of the object's data, or null.</summary>
		public EditorWindow CreateEditor(BCObjectBase obj)
		{
			Type t;
			if (!m_editors.TryGetValue(obj.UnderlyingData.GetType().FullName, out t))
				return null;
			return (EditorWindow)Activator.CreateInstance(t, this, obj);
		}

		/// <summary>Creates the editor and shows it, unless its BeforeInitialize refuses; then the user is told.</summary>
		public EditorWindow OpenEditor(BCObjectBase obj)
		{
			EditorWindow editor = m_open.FirstOrDefault(e => e.DataObject == obj);
			if (editor != null)
			{
				editor.Activate();
				return editor;
			}
			editor = CreateEditor(obj);
			if (editor == null)
				return null;
			if (!editor.BeforeInitialize())
			{
				string name = editor.Text;
				editor.Dispose();
				CReports.ReportInfo(string.Format("'{0}' is not available in this edition of the application.", name), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return null;
			}
			editor.Initialize();
			Show(editor);
			return editor;
		}

		/// <summary>Shows an initialized editor in the main window with its stored layout.</summary>
		public void Show(EditorWindow editor)
		{
			Layout layout = LoadLayout(editor.GetType().FullName);
			foreach (ControlLayout cl in editor.ProvidePersistentLayout())
				cl.RestoreLayout(layout);
			m_open.Add(editor);
			editor.Activated += (s, e) => ActiveEditorWindow = editor;
			editor.FormClosed += (s, e) =>
			{
				Layout l = new Layout();
				foreach (ControlLayout cl in editor.ProvidePersistentLayout())
					cl.StoreLayout(l);
				SaveLayout(editor.GetType().FullName, l);
				m_open.Remove(editor);
				if (ActiveEditorWindow == editor)
					ActiveEditorWindow = null;
			};
			Form parent = CServiceManager.Instance.Parent;
			if (parent != null && parent.IsMdiContainer)
				editor.MdiParent = parent;
			ActiveEditorWindow = editor;
			editor.Show();
			editor.AfterShowEditor();
		}

		private static Layout LoadLayout(string id)
		{
			Layout layout = new Layout();
			XmlNode node = LocalSettingsServiceProvider.Instance.GetLocalSettings("Layouts", id);
			if (node != null)
				foreach (XmlElement e in node.SelectNodes("item"))
					layout.AddLayoutItem(new LayoutItem(e.GetAttribute("name"), e.GetAttribute("value")));
			return layout;
		}

		private static void SaveLayout(string id, Layout layout)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("layout");
			foreach (LayoutItem i in layout.Items)
			{
				XmlElement e = doc.CreateElement("item");
				e.SetAttribute("name", i.Name);
				e.SetAttribute("value", i.Value);
				root.AppendChild(e);
			}
			LocalSettingsServiceProvider.Instance.SetLocalSettingsXml("Layouts", id, root.InnerXml);
		}

		public string ID { get { return "Editors"; } }
		public INavigationService ParentService { get { return null; } }
		public NavigationServicePriority Priority { get { return NavigationServicePriority.Default; } }

		/// <summary>Asks the open editors, the active one first, to show the object.</summary>
		public bool NavigateObject(NavigationInfo navigationInfo)
		{
			foreach (INavigationService ns in m_open.OrderBy(e => e == ActiveEditorWindow ? 0 : 1).OfType<INavigationService>())
				if (ns.NavigateObject(navigationInfo))
					return true;
			return false;
		}

		public NavigationInfo CreateNavigationInfo(object targetObject) { throw new NotSupportedException(); }
	}

	public class ToolWindowCollection
	{
		private readonly Dictionary<Type, ToolWindow> m_windows = new Dictionary<Type, ToolWindow>();
		public ToolWindow this[Type type] { get { ToolWindow w; return m_windows.TryGetValue(type, out w) ? w : null; } }
		internal void Add(ToolWindow w) { m_windows[w.GetType()] = w; }
		public IEnumerable<ToolWindow> All { get { return m_windows.Values; } }
	}

	/// <summary>Creates the tool windows registered by their ToolWnd attribute and shows them in the host's tool area.</summary>
	public class ToolWindowsServiceProvider
	{
		public static ToolWindowsServiceProvider Instance { get; } = new ToolWindowsServiceProvider();

		public ToolWindowCollection ToolWindows { get; } = new ToolWindowCollection();

		/// <summary>The tab control of the main window that holds the tool windows.</summary>
		public TabControl Host { get; set; }

		public ToolWindow Register(Type toolType)
		{
			ToolWindow w = (ToolWindow)Activator.CreateInstance(toolType, this);
			ToolWindows.Add(w);
			return w;
		}

		public ToolWndAttribute GetAttribute(ToolWindow w)
		{
			return (ToolWndAttribute)Attribute.GetCustomAttribute(w.GetType(), typeof(ToolWndAttribute));
		}

		public void Show(ToolWindow w)
		{
			if (Host == null)
				return;
			TabPage page = Host.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Controls.Contains(w));
			if (page == null)
			{
				page = new TabPage(w.Caption);
				w.CaptionChanged += (s, e) => page.Text = w.Caption;
				w.Dock = DockStyle.Fill;
				page.Controls.Add(w);
				Host.TabPages.Add(page);
			}
			Host.SelectedTab = page;
		}
	}
}

namespace ELDENIA.ADK.UI.Dialogs
{
	/// <summary>A folder dialog that starts in the folder last chosen under its key.</summary>
	public class FolderBrowserDialogEx
	{
		private static readonly Dictionary<string, FolderBrowserDialogEx> s_instances = new Dictionary<string, FolderBrowserDialogEx>();
		private readonly string m_key;

		private FolderBrowserDialogEx(string key) { m_key = key; }

		public static FolderBrowserDialogEx GetInstance(string key)
		{
			FolderBrowserDialogEx d;
			if (!s_instances.TryGetValue(key, out d))
				s_instances[key] = d = new FolderBrowserDialogEx(key);
			return d;
		}

		public string InitialDirectoryUserPreferencesKey { get; set; }
		public string SelectedPath { get; set; }

		public DialogResult ShowDialog()
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				XmlNode last = Services.LocalSettingsServiceProvider.Instance.GetLocalSettings("FolderBrowserDialogEx", m_key);
				dialog.SelectedPath = SelectedPath ?? (last != null ? last.InnerText : Environment.GetFolderPath(Environment.SpecialFolder.Personal));
				DialogResult result = dialog.ShowDialog(CServiceManager.Instance.Parent);
				if (result == DialogResult.OK)
				{
					SelectedPath = dialog.SelectedPath;
					Services.LocalSettingsServiceProvider.Instance.SetLocalSettingsXml("FolderBrowserDialogEx", m_key, System.Security.SecurityElement.Escape(SelectedPath));
				}
				return result;
			}
		}
	}
}
