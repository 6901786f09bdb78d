// Stand-in for ELDENIA.ADK.UI.Services, the application framework's services: states, data
// access, local settings, status bar.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI.States;
using ELDENIA.DataStore.Engine;

namespace ELDENIA.ADK.UI.Services
{
	/// <summary>Keeps the last state of each type and notifies subscribers by type or by name.</summary>
	public class CStateServiceProvider
	{
		public static CStateServiceProvider Instance { get; } = new CStateServiceProvider();

		private readonly Dictionary<Type, StateBase> m_states = new Dictionary<Type, StateBase>();
		private readonly List<KeyValuePair<object, StateChangeHandler>> m_subscribers = new List<KeyValuePair<object, StateChangeHandler>>();

		public void SubscribeState(StateChangeHandler handler, Type stateType) { m_subscribers.Add(new KeyValuePair<object, StateChangeHandler>(stateType, handler)); }
		public void SubscribeState(StateChangeHandler handler, string stateName) { m_subscribers.Add(new KeyValuePair<object, StateChangeHandler>(stateName, handler)); }
		public void UnsubscribeState(StateChangeHandler handler, Type stateType) { Unsubscribe(stateType, handler); }
		public void UnsubscribeState(StateChangeHandler handler, string stateName) { Unsubscribe(stateName, handler); }

		private void Unsubscribe(object key, StateChangeHandler handler)
		{
			int i = m_subscribers.FindIndex(s => s.Key.Equals(key) && s.Value == handler);
			if (i >= 0)
				m_subscribers.RemoveAt(i);
		}

		/// <summary>The last state set of that type, else a new default one when the type has a parameterless constructor.</summary>
		public StateBase GetState(Type stateType)
		{
			StateBase state;
			if (!m_states.TryGetValue(stateType, out state) && stateType.GetConstructor(Type.EmptyTypes) != null)
				state = (StateBase)Activator.CreateInstance(stateType);
			return state;
		}

		public void SetState(StateBase state)
		{
			Type type = state.GetType();
			m_states[type] = state;
			foreach (var s in m_subscribers.ToArray())
			{
				bool match = (s.Key as Type) != null ? ((Type)s.Key).IsAssignableFrom(type) : (string)s.Key == type.Name;
				if (match && !state.IsIgnored(s.Value.Target))
					s.Value(state);
			}
		}
	}

	/// <summary>The document the data access service has open.</summary>
	public class DataAccessPort
	{
		public BCDocumentRoot DocumentRoot { get; set; }
	}

	public class CDataAccessServiceProvider
	{
		public static CDataAccessServiceProvider Instance { get; } = new CDataAccessServiceProvider();

		public object DocumentPort { get; private set; } = new DataAccessPort();

		/// <summary>Opens a document: its data objects and the business object of its root.</summary>
		public void Open(DocumentRoot document, BCDocumentRoot root)
		{
			CServiceManager.Instance.DocumentRoot = document;
			DocumentPort = new DataAccessPort { DocumentRoot = root };
		}
	}

	/// <summary>Persists XML fragments per (section, id) in a file of the user's settings folder.</summary>
	public class LocalSettingsServiceProvider
	{
		public static LocalSettingsServiceProvider Instance { get; } = new LocalSettingsServiceProvider();

		public static string SettingsFile = Path.Combine(
			Environment.GetEnvironmentVariable("ELDENIA_SETTINGS_DIR") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ELDENIA"),
			"LocalSettings.xml");

		private XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			if (File.Exists(SettingsFile))
				doc.Load(SettingsFile);
			else
				doc.AppendChild(doc.CreateElement("Settings"));
			return doc;
		}

		private static string Key(string section, string id) { return section + "/" + id; }

		public XmlNode GetLocalSettings(string section, string id)
		{
			XmlDocument doc = Load();
			foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
				if (e.GetAttribute("key") == Key(section, id))
					return e;
			return null;
		}

		public void SetLocalSettingsXml(string section, string id, string xml)
		{
			XmlDocument doc = Load();
			XmlElement entry = doc.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("key") == Key(section, id));
			if (entry == null)
			{
				entry = doc.CreateElement("Entry");
				entry.SetAttribute("key", Key(section, id));
				doc.DocumentElement.AppendChild(entry);
			}
			entry.InnerXml = xml;
			Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
			doc.Save(SettingsFile);
		}
	}

	public class StatusBarServiceProvider
	{
		public static StatusBarServiceProvider Instance { get; } = new StatusBarServiceProvider();

		public ToolStripStatusLabel StatusPanel { get; set; } = new ToolStripStatusLabel();

		public void ResetStatus() { StatusPanel.Text = "Ready"; }
	}

	public class MenuServiceProvider
	{
		public static MenuServiceProvider Instance { get; } = new MenuServiceProvider();

		public event Action<IMenuItem> MenuItemClicked;

		public void OnMenuItemClicked(IMenuItem item)
		{
			if (MenuItemClicked != null)
				MenuItemClicked(item);
		}
	}

	/// <summary>Opens help topics; the stand-in has no help viewer and records the topic in the status bar.</summary>
	public class CHelpServiceProvider
	{
		public static CHelpServiceProvider Instance { get; } = new CHelpServiceProvider();

		public string LastTopic { get; private set; }

		public bool OpenContextHelp(string topic)
		{
			LastTopic = topic;
			StatusBarServiceProvider.Instance.StatusPanel.Text = "Help: " + topic;
			return true;
		}
	}
}
