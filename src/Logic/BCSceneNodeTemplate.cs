using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.Logic
{
	/// <summary>The business object of a scene node template, edited by one editor at a time.</summary>
	public class BCSceneNodeTemplate : BCObjectBase
	{
		private BCSceneNodeTemplateRoot m_root;

		public BCSceneNodeTemplate(SceneNodeTemplate data) : base(data) { }

		public new SceneNodeTemplate Data { get { return (SceneNodeTemplate)base.Data; } }

		/// <summary>The editor whose history records the actions on this template; null when none is open.</summary>
		public IActionHistoryContext EditorContext { get; private set; }

		public void SetEditorContext(IActionHistoryContext context)
		{
			EditorContext = context;
		}

		/// <summary>The root of the template's states, made on first request.</summary>
		public BCObjectBase GetContextRoot()
		{
			if (m_root == null)
				m_root = new BCSceneNodeTemplateRoot(this);
			return m_root;
		}
	}
}
