// Stand-in for ELDENIA.ADK.UI, the application framework: service manager, reports, progress,
// strings, command-line commands, the edition check, action history, layouts, navigation and
// the registration attributes of windows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using ELDENIA.DataStore.Engine;

namespace ELDENIA.ADK.UI
{
	public class CServiceManager
	{
		public static CServiceManager Instance { get; } = new CServiceManager();

		public ApplicationResourceReader ApplicationResourceReader { get; } = new ApplicationResourceReader();
		public Form Parent { get; set; }
		public DocumentRoot DocumentRoot { get; set; } = new DocumentRoot();
	}

	/// <summary>Reads localized strings from the string resources of the registered modules.</summary>
	public class ApplicationResourceReader
	{
		private readonly List<ResourceManager> m_resources = new List<ResourceManager>();

		public void AddResources(ResourceManager resources) { m_resources.Add(resources); }

		/// <summary>The key itself comes back when no module knows it.</summary>
		public string GetString(string section, string key)
		{
			foreach (ResourceManager rm in m_resources)
			{
				string text = rm.GetString(string.IsNullOrEmpty(section) ? key : section + "." + key);
				if (text != null)
					return text;
			}
			return key;
		}
	}

	/// <summary>Reports to the user; Show is the message box, replaceable by a caller that answers itself.</summary>
	public static class CReports
	{
		public static Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> Show =
			(text, caption, buttons, icon) => MessageBox.Show(CServiceManager.Instance.Parent, text, caption, buttons, icon);

		public static void ReportError(Exception ex)
		{
			Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static DialogResult ReportInfo(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(text, "Information", buttons, icon);
		}

		public static void UniReport(string text, string details)
		{
			Show(text + Environment.NewLine + Environment.NewLine + details, "Report", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}

	/// <summary>A small window with a label shown while a piece of work runs on the UI thread.</summary>
	public class CProgress : Form
	{
		private static CProgress s_current;
		private readonly System.Windows.Forms.Label m_label = new System.Windows.Forms.Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };

		private CProgress(string label)
		{
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			Size = new System.Drawing.Size(320, 90);
			Controls.Add(m_label);
			Label = label;
		}

		public string Label
		{
			get { return m_label.Text; }
			set { m_label.Text = value; m_label.Refresh(); }
		}

		public static void SetLabel(string label)
		{
			if (s_current != null)
				s_current.Label = label;
		}

		/// <summary>Runs the work; an exception it throws is reported.</summary>
		public static void ShowLabel(string label, Action<CProgress> work)
		{
			CProgress p = new CProgress(label);
			CProgress previous = s_current;
			s_current = p;
			try
			{
				p.Show(CServiceManager.Instance.Parent);
				Application.DoEvents();
				work(p);
			}
			catch (Exception ex)
			{
				CReports.ReportError(ex);
			}
			finally
			{
				s_current = previous;
				p.Close();
				p.Dispose();
			}
		}
	}

	/// <summary>Stand-in for the edition/licence check. It always refuses: both flags are false.</summary>
	public sealed class Edgtr
	{
		public static Edgtr Inst { get; } = new Edgtr();
		private Edgtr() { }
		public bool Nied { get { return false; } }
		public bool Sedu { get { return false; } }
	}

	public interface IMenuItem
	{
		string Text { get; }
	}

	/// <summary>What a toolbox item carries when it is dragged: the type of object it creates.</summary>
	public class ToolboxType
	{
		public ToolboxType(string type) { Type = type; }
		public string Type { get; private set; }
	}

	public class ActionHistoryPath
	{
		public ActionHistoryPath(string path) { Path = path; }
		public string Path { get; private set; }
	}

	public enum ActionHistoryUpdateType { ActionDone, ActionUndone, GlobalReset }

	/// <summary>One undoable action: undo and redo run on the object the context gives for its path.</summary>
	public class HistoryAction
	{
		public HistoryAction(string description, ActionHistoryPath path, string objectName, Action<object> undo, Action<object> redo)
		{
			Description = description; Path = path; ObjectName = objectName; Undo = undo; Redo = redo;
		}
		public string Description { get; private set; }
		public ActionHistoryPath Path { get; private set; }
		public string ObjectName { get; private set; }
		public Action<object> Undo { get; private set; }
		public Action<object> Redo { get; private set; }
	}

	public interface IActionHistoryContext
	{
		bool IsHistoryEnabled { get; }
		ActionHistory History { get; }
		ActionHistoryPath GetRootPath();
		object GetContextByRootPath(ActionHistoryPath path, string objName = null);
	}

	public class ActionHistory
	{
		private readonly List<HistoryAction> m_actions = new List<HistoryAction>();

		public event Action<ActionHistory, ActionHistoryUpdateType> Updated;

		public int Count { get { return m_actions.Count; } }
		public int LastDoneIndex { get; private set; } = -1;
		public bool CanUndo { get { return LastDoneIndex >= 0; } }
		public bool CanRedo { get { return LastDoneIndex < m_actions.Count - 1; } }

		/// <summary>Records an action that was just done; actions undone before are dropped.</summary>
		public void Add(HistoryAction action)
		{
			if (CanRedo)
			{
				m_actions.RemoveRange(LastDoneIndex + 1, m_actions.Count - LastDoneIndex - 1);
				Raise(ActionHistoryUpdateType.GlobalReset);
			}
			m_actions.Add(action);
			LastDoneIndex = m_actions.Count - 1;
			Raise(ActionHistoryUpdateType.ActionDone);
		}

		public void Undo(IActionHistoryContext context)
		{
			if (!CanUndo)
				return;
			HistoryAction a = m_actions[LastDoneIndex];
			a.Undo(context.GetContextByRootPath(a.Path, a.ObjectName));
			LastDoneIndex--;
			Raise(ActionHistoryUpdateType.ActionUndone);
		}

		public void Redo(IActionHistoryContext context)
		{
			if (!CanRedo)
				return;
			HistoryAction a = m_actions[LastDoneIndex + 1];
			a.Redo(context.GetContextByRootPath(a.Path, a.ObjectName));
			LastDoneIndex++;
			Raise(ActionHistoryUpdateType.ActionDone);
		}

		private void Raise(ActionHistoryUpdateType type)
		{
			if (Updated != null)
				Updated(this, type);
		}
	}
}

namespace ELDENIA.ADK.UI.Commands
{
	/// <summary>A command-line command; empty unless the application was started with it.</summary>
	public class ApplicationCommand
	{
		public ApplicationCommand(string name) { Name = name; }
		public string Name { get; private set; }
		public string Value { get; set; }
		public bool IsEmpty { get { return Value == null; } }
	}

	public static class ApplicationCommands
	{
		public static readonly ApplicationCommand Debug = new ApplicationCommand("debug");

		/// <summary>Sets the commands named by arguments such as "/debug".</summary>
		public static void Parse(string[] args)
		{
			foreach (string arg in args)
				if (string.Compare(arg.TrimStart('/', '-'), Debug.Name, true) == 0)
					Debug.Value = arg;
		}
	}
}

namespace ELDENIA.ADK.UI.Layouts
{
	public class LayoutItem
	{
		public LayoutItem(string name, string value) { Name = name; Value = value; }
		public string Name { get; private set; }
		public string Value { get; private set; }
	}

	public class Layout
	{
		private readonly List<LayoutItem> m_items = new List<LayoutItem>();

		public IEnumerable<LayoutItem> Items { get { return m_items; } }

		/// <summary>An item of the same name is replaced.</summary>
		public void AddLayoutItem(LayoutItem item)
		{
			m_items.RemoveAll(i => i.Name == item.Name);
			m_items.Add(item);
		}

		public LayoutItem this[string name] { get { return m_items.FirstOrDefault(i => i.Name == name); } }
	}

	/// <summary>Stores and restores a control's size (not for docked controls, whose size the parent sets).</summary>
	public class ControlLayout
	{
		protected Control m_control;

		public ControlLayout(Control control) { m_control = control; }

		private string Key { get { return m_control.Name + ".Size"; } }

		public virtual void StoreLayout(Layout layout)
		{
			layout.AddLayoutItem(new LayoutItem(Key, m_control.Width + "," + m_control.Height));
		}

		public virtual void RestoreLayout(Layout layout)
		{
			LayoutItem item = layout[Key];
			if (item != null && m_control.Dock == DockStyle.None)
			{
				string[] wh = item.Value.Split(',');
				m_control.Size = new System.Drawing.Size(int.Parse(wh[0]), int.Parse(wh[1]));
			}
		}
	}
}

namespace ELDENIA.ADK.UI.Navigation
{
	public enum NavigationServicePriority { Low, Default, High }

	public class NavigationPath
	{
		public string NavigationServiceID { get; set; }
		public string DataObjectID { get; set; }
		public Dictionary<string, string> NavigationAttributes { get; } = new Dictionary<string, string>();
	}

	public class NavigationInfo
	{
		public NavigationInfo(NavigationPath path) { NavigationPath = path; }
		public NavigationPath NavigationPath { get; private set; }
	}

	public interface INavigationService
	{
		string ID { get; }
		INavigationService ParentService { get; }
		NavigationServicePriority Priority { get; }
		bool NavigateObject(NavigationInfo navigationInfo);
		NavigationInfo CreateNavigationInfo(object targetObject);
	}
}

namespace ELDENIA.ADK.UI.Registration
{
	/// <summary>Registers an editor window for the data objects of one class.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class EditorWndAttribute : Attribute
	{
		public EditorWndAttribute(string editorID, string dataClassName, string enableCondition, bool isDefault, string menuGroup)
		{
			EditorID = editorID; DataClassName = dataClassName; EnableCondition = enableCondition; IsDefault = isDefault; MenuGroup = menuGroup;
		}
		public string EditorID { get; private set; }
		public string DataClassName { get; private set; }
		public string EnableCondition { get; private set; }
		public bool IsDefault { get; private set; }
		public string MenuGroup { get; private set; }
	}

	/// <summary>Registers a tool window with its help topic and the shortcut that shows it.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ToolWndAttribute : Attribute
	{
		public ToolWndAttribute(string toolID, string helpTopic, bool visibleByDefault, bool floating, Shortcut shortcut, string[] menuGroups)
		{
			ToolID = toolID; HelpTopic = helpTopic; VisibleByDefault = visibleByDefault; Floating = floating; Shortcut = shortcut; MenuGroups = menuGroups;
		}
		public string ToolID { get; private set; }
		public string HelpTopic { get; private set; }
		public bool VisibleByDefault { get; private set; }
		public bool Floating { get; private set; }
		public Shortcut Shortcut { get; private set; }
		public string[] MenuGroups { get; private set; }
	}
}
