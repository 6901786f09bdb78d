using System;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.Logic
{
	/// <summary>A business object of a graphic style; it tells when it was selected elsewhere.</summary>
	public abstract class BCStyleClassObjectBase : BCObjectBase
	{
		protected BCStyleClassObjectBase(SceneNodeState data) : base(data) { }

		public new SceneNodeState Data { get { return (SceneNodeState)base.Data; } }

		/// <summary>The editable face of the object, which undo and redo act on.</summary>
		public PGWObjectBase PGWObject { get; protected set; }

		public event Action<BCStyleClassObjectBase> SelectedChanged;

		internal void OnSelected()
		{
			if (SelectedChanged != null)
				SelectedChanged(this);
		}
	}
}
