/*
 * Changes the mesh resource file and animation frame range of scene node states. Each change is
 * applied at once, then recorded as an undo/redo entry in the template editor's history if that
 * history is enabled. Each change is also announced through the state service as a
 * DataAccess_ObjectModified. PGWSceneNodeTemplateRoot spreads one file over the states listed in a
 * StateParams array by calling each state's own SetFile and Restore. Undo and redo lambdas cast
 * the object they receive to the class that recorded them.
 */
using System;
using System.Linq;
using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI.Services;
using ELDENIA.ADK.UI.States;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.Logic
{
	/// <summary>
	/// The editable face of a business object: each action changes the data, is recorded in the
	/// history of the template's editor and is broadcast as DataAccess_ObjectModified.
	/// </summary>
	public abstract class PGWObjectBase
	{
		protected abstract BCSceneNodeTemplate Template { get; }
		protected abstract string HistoryPath { get; }

		internal void Record(string description, Action<object> undo, Action<object> redo)
		{
			IActionHistoryContext context = Template.EditorContext;
			// With no editor context, or with history disabled, the change has already been made
			// and simply stays without an undo entry. HistoryPath serves as both the action's path
			// and its object name.
			if (context != null && context.IsHistoryEnabled)
				context.History.Add(new HistoryAction(description, new ActionHistoryPath(HistoryPath), HistoryPath, undo, redo));
		}

		internal void Notify(BCBase value, ModificationType type, string property)
		{
			// Every data change, including those run by undo and redo, ends here, so listeners
			// refresh either way.
			DataAccess_ObjectModified state = new DataAccess_ObjectModified(value, type);
			state.ChangedProperty = property;
			CStateServiceProvider.Instance.SetState(state);
		}

		protected static ResourceFile GetResourceFile(string resFileID)
		{
			// A missing ID, or one naming an object that is not a ResourceFile, throws before any
			// data changes or history is recorded.
			ResourceFile file = CServiceManager.Instance.DocumentRoot.GetObjectByID(resFileID) as ResourceFile;
			if (file == null)
				throw new ArgumentException("Unknown resource file: " + resFileID);
			return file;
		}
	}

	public class PGWSceneNodeState : PGWObjectBase
	{
		public PGWSceneNodeState(BCSceneNodeState state) { State = state; }

		public BCSceneNodeState State { get; private set; }
		protected override BCSceneNodeTemplate Template { get { return State.Root.Template; } }
		// States are found again by name (see GraphicStyleEditor.GetContextByRootPath).
		protected override string HistoryPath { get { return State.Data.Name; } }

		/// <summary>Assigns the resource file; an animated file gets its whole frame range.</summary>
		public void ActionFile(string resFileID, StateParams before)
		{
			ResourceFile file = GetResourceFile(resFileID);
			SetFile(file);
			// Undo puts back the caller's snapshot, which must be taken before this call. Redo
			// reassigns the same file object.
			Record("Assign " + file.Name, o => ((PGWSceneNodeState)o).Restore(before), o => ((PGWSceneNodeState)o).SetFile(file));
		}

		internal void SetFile(ResourceFile file)
		{
			State.Data.Mesh.ResourceFile = file;
			// For example, a file of 10 frames gets the range 0..9, while a file of 0 or 1 frames
			// gets no animation. FrameBegin and FrameEnd read Animation, so they expect a file of
			// more than one frame.
			State.Data.Mesh.Animation = file.NumberOfFrames > 1 ? new MeshAnimation { StartFrame = 0, EndFrame = file.NumberOfFrames - 1 } : null;
			Notify(State, ModificationType.Changed, "ResourceFile");
		}

		internal void Restore(StateParams p)
		{
			p.Apply(State.Data);
			// The snapshot also restores the frame range, but the change is reported under
			// "ResourceFile".
			Notify(State, ModificationType.Changed, "ResourceFile");
		}

		public int FrameBegin
		{
			get { return State.Data.Mesh.Animation.StartFrame; }
			set { SetFrame(true, value); }
		}

		public int FrameEnd
		{
			get { return State.Data.Mesh.Animation.EndFrame; }
			set { SetFrame(false, value); }
		}

		/// <summary>Keeps StartFrame &lt;= EndFrame: a frame set past the other end moves that end along, in the same action.</summary>
		private void SetFrame(bool begin, int value)
		{
			MeshAnimation a = State.Data.Mesh.Animation;
			int oldStart = a.StartFrame, oldEnd = a.EndFrame;
			// For example, with a range of 2..5, setting begin to 8 gives 8..8, and setting end to
			// 1 gives 1..1.
			int start = begin ? value : Math.Min(oldStart, value);
			int end = begin ? Math.Max(oldEnd, value) : value;
			SetRange(begin, start, end);
			// The old ends are read before SetRange, so undo restores both. Redo reapplies the
			// adjusted range, not the raw value.
			Record((begin ? "Frame begin " : "Frame end ") + value, o => ((PGWSceneNodeState)o).SetRange(begin, oldStart, oldEnd), o => ((PGWSceneNodeState)o).SetRange(begin, start, end));
		}

		private void SetRange(bool begin, int start, int end)
		{
			State.Data.Mesh.Animation.StartFrame = start;
			State.Data.Mesh.Animation.EndFrame = end;
			// Both ends are written, but the property reported is the one the user set.
			Notify(State, ModificationType.Changed, begin ? "FrameBegin" : "FrameEnd");
		}
	}

	public class PGWSceneNodeTemplateRoot : PGWObjectBase
	{
		public PGWSceneNodeTemplateRoot(BCSceneNodeTemplateRoot root) { Root = root; }

		public BCSceneNodeTemplateRoot Root { get; private set; }
		protected override BCSceneNodeTemplate Template { get { return Root.Template; } }
		/// <summary>
		/// This is the template ID, whereas a state's actions use the state name.
		/// </summary>
		protected override string HistoryPath { get { return Root.Template.ID; } }

		/// <summary>Assigns the file to the given states; recorded, when asked, as one action.</summary>
		public void ActionFileToAll(string resFileID, StateParams[] states, bool recordHistory)
		{
			ResourceFile file = GetResourceFile(resFileID);
			SetFile(file, states);
			// When recordHistory is false, the file is still assigned but nothing is recorded.
			if (recordHistory)
				Record("Assign " + file.Name + " to all states", o => ((PGWSceneNodeTemplateRoot)o).Restore(states), o => ((PGWSceneNodeTemplateRoot)o).SetFile(file, states));
		}

		private void SetFile(ResourceFile file, StateParams[] states)
		{
			foreach (StateParams p in states)
			{
				// IDs that do not resolve to a BCSceneNodeState are skipped. SetFile records no
				// history of its own, so the whole assignment stays one action.
				BCSceneNodeState bc = Root[p.StateID] as BCSceneNodeState;
				if (bc != null)
					bc.PGWObject.SetFile(file);
			}
		}

		private void Restore(StateParams[] states)
		{
			foreach (StateParams p in states)
			{
				// Each state gets back its own snapshot from the same array that redo reuses.
				BCSceneNodeState bc = Root[p.StateID] as BCSceneNodeState;
				if (bc != null)
					bc.PGWObject.Restore(p);
			}
		}
	}
}
