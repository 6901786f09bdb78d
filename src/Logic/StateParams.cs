using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.Logic
{
	/// <summary>
	/// The graphic parameters of a state captured before an action changes them, so that undo
	/// can put them back.
	/// </summary>
	public class StateParams
	{
		public StateParams(SceneNodeState state)
		{
			StateID = state.ID;
			ResourceFile = state.Mesh.ResourceFile;
			Animation = state.Mesh.Animation == null ? null : new MeshAnimation { StartFrame = state.Mesh.Animation.StartFrame, EndFrame = state.Mesh.Animation.EndFrame };
		}

		public string StateID { get; private set; }
		public ResourceFile ResourceFile { get; private set; }
		public MeshAnimation Animation { get; private set; }

		public void Apply(SceneNodeState state)
		{
			state.Mesh.ResourceFile = ResourceFile;
			state.Mesh.Animation = Animation == null ? null : new MeshAnimation { StartFrame = Animation.StartFrame, EndFrame = Animation.EndFrame };
		}
	}
}
