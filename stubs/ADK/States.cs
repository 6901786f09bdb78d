// Stand-in for ELDENIA.ADK.UI.States, the application framework's state notifications.
using System.Collections.Generic;
using ELDENIA.ADK.UI.BusinessClasses;

namespace ELDENIA.ADK.UI.States
{
	public delegate void StateChangeHandler(StateBase state);

	public abstract class StateBase
	{
		private readonly List<object> m_ignored = new List<object>();

		/// <summary>The subscriber object named here is not notified of this state.</summary>
		public void IgnoreSender(object sender) { m_ignored.Add(sender); }

		public bool IsIgnored(object subscriber) { return m_ignored.Contains(subscriber); }
	}

	public enum ModificationType { Created, Changed, Edit, Deleted }

	public class DataAccess_ObjectModified : StateBase
	{
		public DataAccess_ObjectModified(BCBase value, ModificationType type) { Value = value; Type = type; }
		public BCBase Value { get; private set; }
		public ModificationType Type { get; private set; }
		public string ChangedProperty { get; set; }
	}

	public class DataAccess_Dirty : StateBase
	{
		public DataAccess_Dirty(bool value) { Value = value; }
		public bool Value { get; private set; }
	}

	public class Application_CurrentObject : StateBase
	{
		public Application_CurrentObject(BCBase value, object sender) { Value = value; Sender = sender; }
		public BCBase Value { get; private set; }
		public object Sender { get; private set; }
	}

	/// <summary>The toolbox item toggled on for insertion; the default one clears the selection.</summary>
	public class Toolbox_SelectedToggleItem : StateBase
	{
		public Toolbox_SelectedToggleItem() { }
		public Toolbox_SelectedToggleItem(object value, string itemType, bool pinned) { Value = value; ItemType = itemType; Pinned = pinned; }
		public object Value { get; private set; }
		public string ItemType { get; private set; }
		public bool Pinned { get; private set; }
	}
}
