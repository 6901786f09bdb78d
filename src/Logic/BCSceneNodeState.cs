using System.Linq;
using ELDENIA.ADK.UI;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.Logic
{
	/// <summary>
	/// The business object of one state of a template. Entity states have two-level names,
	/// "first¦second", where the second level is one of the entity's state set.
	/// </summary>
	public class BCSceneNodeState : BCStyleClassObjectBase
	{
		public const char NAME_SEPARATOR = '¦';

		private static readonly string[] ENTITY_STATES_SET = { "Left", "Right", "Up", "Down" };

		public BCSceneNodeState(SceneNodeState data, BCSceneNodeTemplateRoot root) : base(data)
		{
			Root = root;
			base.PGWObject = new PGWSceneNodeState(this);
		}

		public BCSceneNodeTemplateRoot Root { get; private set; }
		public new PGWSceneNodeState PGWObject { get { return (PGWSceneNodeState)base.PGWObject; } }

		/// <summary>"Walk¦Left" gives "Walk" and "Left"; a name without separator gives itself and null.</summary>
		public static void SegmentedNameFromFullName(string fullName, out string name1, out string name2)
		{
			int i = fullName.IndexOf(NAME_SEPARATOR);
			name1 = i < 0 ? fullName : fullName.Substring(0, i);
			name2 = i < 0 ? null : fullName.Substring(i + 1);
		}

		public static void FullNameFromSegmentedName(string name1, string name2, out string fullName)
		{
			fullName = string.IsNullOrEmpty(name2) ? name1 : name1 + NAME_SEPARATOR + name2;
		}

		/// <summary>The second-level names of a type, localized when asked; only entities have them.</summary>
		public static string[] GetStatesSet(SceneNodeType type, bool localized)
		{
			if (type != SceneNodeType.Entity)
				return new string[0];
			return localized ? ENTITY_STATES_SET.Select(GetLocalizedL2Name).ToArray() : (string[])ENTITY_STATES_SET.Clone();
		}

		public static string GetLocalizedL2Name(string name2)
		{
			if (string.IsNullOrEmpty(name2))
				return name2;
			return CServiceManager.Instance.ApplicationResourceReader.GetString("", "SceneNodeState.L2." + name2);
		}

		/// <summary>The set's name whose localized text this is; a text of no set name is kept as it is.</summary>
		public static string GetL2NameFromLocalizedName(string localizedName)
		{
			return ENTITY_STATES_SET.FirstOrDefault(n => GetLocalizedL2Name(n) == localizedName) ?? localizedName;
		}

		/// <summary>Every scene node type calls its graphic variants states.</summary>
		public static string GetStateLabelByType(SceneNodeType type)
		{
			return "State";
		}
	}
}
