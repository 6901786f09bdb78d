using System;
using System.Collections.Generic;
using System.Linq;
using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI.Services;
using ELDENIA.ADK.UI.States;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.Logic
{
	/// <summary>
	/// The states of one template as business objects: adds and removes states, and tells the
	/// editor about it and about states selected elsewhere.
	/// </summary>
	public class BCSceneNodeTemplateRoot : BCObjectBase
	{
		public const string STATE_TYPE = "State";

		private readonly List<BCSceneNodeState> m_states = new List<BCSceneNodeState>();

		public BCSceneNodeTemplateRoot(BCSceneNodeTemplate template) : base(template.Data)
		{
			Template = template;
			PGWObject = new PGWSceneNodeTemplateRoot(this);
			foreach (SceneNodeState s in template.Data.States)
				m_states.Add(new BCSceneNodeState(s, this));
			CStateServiceProvider.Instance.SubscribeState(CurrentObjectChanged, typeof(Application_CurrentObject));
			CStateServiceProvider.Instance.SubscribeState(ObjectModified, typeof(DataAccess_ObjectModified));
		}

		public BCSceneNodeTemplate Template { get; private set; }
		public PGWSceneNodeTemplateRoot PGWObject { get; private set; }

		public event Action<BCSceneNodeTemplateRoot> ChildrenRefreshed;
		public event Action<BCSceneNodeState> StateAdded;
		public event Action<BCSceneNodeState> StateRemoved;

		public BCStyleClassObjectBase[] AllStates { get { return m_states.ToArray(); } }
		public BCSceneNodeState[] AllSingleStates { get { return m_states.ToArray(); } }

		public BCStyleClassObjectBase this[string id] { get { return m_states.FirstOrDefault(s => s.ID == id); } }

		/// <summary>"State N" with the lowest N not yet taken; null for a type that is not a state.</summary>
		public string CreateDefaultName(string type)
		{
			if (type != STATE_TYPE)
				return null;
			for (int n = 1; ; n++)
			{
				string name = STATE_TYPE + " " + n;
				if (!Template.Data.States.Any(s => string.Compare(s.Name, name, true) == 0))
					return name;
			}
		}

		/// <summary>Adds a state with the type's application resource as its picture; undoable.</summary>
		public void ActionAddState(string name)
		{
			BCSceneNodeState bc = AddState(name, null);
			string id = bc.ID;
			PGWObject.Record("Add state " + name, o => ((PGWSceneNodeTemplateRoot)o).Root.RemoveState(id), o => ((PGWSceneNodeTemplateRoot)o).Root.AddState(name, id));
		}

		internal BCSceneNodeState AddState(string name, string id)
		{
			SceneNodeState state = new SceneNodeState { Name = name, OwnerID = Template.ID };
			if (id != null)
				state.ID = id;
			state.Mesh.ResourceFile = GetApplicationResource(Template.Data.Type);
			Template.Data.States.Add(state);
			CServiceManager.Instance.DocumentRoot.Add(state);
			BCSceneNodeState bc = new BCSceneNodeState(state, this);
			m_states.Add(bc);
			if (StateAdded != null)
				StateAdded(bc);
			PGWObject.Notify(bc, ModificationType.Created, null);
			return bc;
		}

		internal void RemoveState(string id)
		{
			BCSceneNodeState bc = (BCSceneNodeState)this[id];
			if (bc == null)
				return;
			Template.Data.States.Remove(bc.Data);
			CServiceManager.Instance.DocumentRoot.Remove(bc.Data);
			m_states.Remove(bc);
			if (StateRemoved != null)
				StateRemoved(bc);
			PGWObject.Notify(bc, ModificationType.Deleted, null);
		}

		/// <summary>The application resource named after the type, added to the library when missing.</summary>
		public static ResourceFile GetApplicationResource(SceneNodeType type)
		{
			ELDENIA.Arena3D.Design.Visualization vis = (ELDENIA.Arena3D.Design.Visualization)((DataAccessPort)CDataAccessServiceProvider.Instance.DocumentPort).DocumentRoot.Data;
			ResourceFile file = vis.Library.GraphicResources.FirstOrDefault(r => r.IsApplicationResource && r.Name == type.ToString());
			if (file == null)
			{
				file = new ResourceFile { Name = type.ToString(), Type = ResourceType.Image, IsApplicationResource = true };
				vis.Library.GraphicResources.Add(file);
				CServiceManager.Instance.DocumentRoot.Add(file);
			}
			return file;
		}

		/// <summary>Builds the business objects again from the template's states, keeping those that remain.</summary>
		public void RefreshChildren()
		{
			List<BCSceneNodeState> old = new List<BCSceneNodeState>(m_states);
			m_states.Clear();
			foreach (SceneNodeState s in Template.Data.States)
				m_states.Add(old.FirstOrDefault(b => b.Data == s) ?? new BCSceneNodeState(s, this));
			if (ChildrenRefreshed != null)
				ChildrenRefreshed(this);
		}

		// A state made current elsewhere (not by the editor of this template) is selected.
		private void CurrentObjectChanged(StateBase state)
		{
			Application_CurrentObject current = (Application_CurrentObject)state;
			if (current.Value != null && current.Sender != Template.EditorContext)
			{
				BCSceneNodeState bc = (BCSceneNodeState)this[current.Value.ID];
				if (bc != null)
					bc.OnSelected();
			}
		}

		// A change of the template made elsewhere refreshes the states.
		private void ObjectModified(StateBase state)
		{
			DataAccess_ObjectModified modified = (DataAccess_ObjectModified)state;
			if (modified.Value != null && modified.Value.UnderlyingData == Template.Data && modified.Type == ModificationType.Changed)
				RefreshChildren();
		}
	}
}
