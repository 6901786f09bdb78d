// The host's part: starts the shell stand-in with a small document built in code, registers this
// module's windows and shows them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI.Commands;
using ELDENIA.ADK.UI.Services;
using ELDENIA.Arena.Logic;
using ELDENIA.Arena.UI.Editors.Visualization;
using ELDENIA.Arena.UI.Services.Visualization;
using ELDENIA.Arena.UI.States.Visualization;
using ELDENIA.Arena.UI.Visualization;
using ELDENIA.Arena3D.Design;
using ELDENIA.DataStore.Engine;

namespace ELDENIA.Visualization.Example
{
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			ApplicationCommands.Parse(args);
			Application.EnableVisualStyles();
			ShellWindow shell = new ShellWindow();
			ExampleDocument document = ExampleDocument.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));

			// The same assembly is registered here and used at CreateToolWindows, so both see this
			// module's types.
			System.Reflection.Assembly module = typeof(GraphicStyleEditor).Assembly;
			ShellWindow.RegisterModule(module);
			shell.Toolbar.Items.Add(new ToolStripLabel("Run speed:"));
			shell.Toolbar.Items.Add(RunSpeedToolbar.CreateTrackItem());
			ToolStripComboBox view = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
			view.Items.AddRange(Enum.GetNames(typeof(CameraViewType)));
			view.SelectedIndex = 0;
			// The combo lists the enum names, and SelectedIndex is cast straight to
			// CameraViewType, so index i is taken as the value i.
			view.SelectedIndexChanged += (s, e) => CStateServiceProvider.Instance.SetState(new StyleClassEditor_View((CameraViewType)view.SelectedIndex));
			shell.Toolbar.Items.Add(new ToolStripLabel("View:"));
			shell.Toolbar.Items.Add(view);
			shell.CreateToolWindows(module);
			// Because the shell builds business objects through the document, it shares the
			// document's cache of template objects.
			shell.BusinessObjectFactory = document.GetBusinessObject;
			shell.RefreshProject();
			// The Worker template's editor is opened only once the shell window is shown.
			shell.Shown += (s, e) => EditorWindowsServiceProvider.Instance.OpenEditor(document.GetBusinessObject(document.Worker));
			Application.Run(shell);
		}
	}

	/// <summary>A visualization with a library of meshes, textures and images, and two templates with states.</summary>
	public class ExampleDocument
	{
		/// <summary>
		/// Holds one business object per template, so repeated lookups return the same object and
		/// the same state root.
		/// </summary>
		private readonly Dictionary<SceneNodeTemplate, BCSceneNodeTemplate> m_templates = new Dictionary<SceneNodeTemplate, BCSceneNodeTemplate>();

		public DocumentRoot Root { get; } = new DocumentRoot();
		public ELDENIA.Arena3D.Design.Visualization Visualization { get; } = new ELDENIA.Arena3D.Design.Visualization();
		public SceneNodeTemplate Worker { get; private set; }

		public static ExampleDocument Open(string dataFolder)
		{
			ExampleDocument d = new ExampleDocument();
			// The data access service is opened before Build, because AddTemplate calls
			// GetApplicationResource, which finds the visualization through that service's
			// document port.
			CDataAccessServiceProvider.Instance.Open(d.Root, new BCVisualization(d.Visualization));
			d.Build(dataFolder);
			return d;
		}

		private ResourceFile AddResource(string dataFolder, string file, ResourceType type, int frames)
		{
			// The name drops the folder, so "images/crate.png" becomes "crate.png". ReadAllBytes
			// throws if the file is missing.
			ResourceFile r = new ResourceFile { Name = Path.GetFileName(file), Type = type, NumberOfFrames = frames, Content = File.ReadAllBytes(Path.Combine(dataFolder, file)) };
			Visualization.Library.GraphicResources.Add(Root.Add(r));
			return r;
		}

		private void Build(string dataFolder)
		{
			Root.Add(Visualization);
			AddResource(dataFolder, "cube.dae", ResourceType.Mesh, 0);
			// The walker mesh is given 24 frames; the other resources have 0.
			AddResource(dataFolder, "walker.dae", ResourceType.Mesh, 24);
			AddResource(dataFolder, "images/crate.png", ResourceType.Texture, 0);
			AddResource(dataFolder, "images/grass.png", ResourceType.Texture, 0);
			ResourceFile logo = AddResource(dataFolder, "images/logo.png", ResourceType.Image, 0);

			Worker = AddTemplate("Worker", SceneNodeType.Entity, "Idle", "Walk¦Left", "Walk¦Right", "Busy");
			// The first state, "Idle", gets the logo image in place of the type's default picture,
			// and plays frames 2 to 20.
			Worker.States[0].Mesh.ResourceFile = logo;
			Worker.States[0].Mesh.Animation = new MeshAnimation { StartFrame = 2, EndFrame = 20 };
			AddTemplate("Conveyor", SceneNodeType.Resource, "Idle", "Busy", "Failed");
		}

		private SceneNodeTemplate AddTemplate(string name, SceneNodeType type, params string[] states)
		{
			SceneNodeTemplate t = Root.Add(new SceneNodeTemplate { Name = name, Type = type });
			Visualization.Templates.Add(t);
			// The picture is looked up once per template and shared by all its states.
			ResourceFile picture = BCSceneNodeTemplateRoot.GetApplicationResource(type);
			foreach (string s in states)
				t.States.Add(Root.Add(new SceneNodeState { Name = s, OwnerID = t.ID, Mesh = new Mesh { ResourceFile = picture } }));
			return t;
		}

		/// <summary>The business object the shell hands to editors and states for a data object.</summary>
		public BCObjectBase GetBusinessObject(object data)
		{
			SceneNodeTemplate template = data as SceneNodeTemplate;
			SceneNodeState state = data as SceneNodeState;
			if (state != null)
				template = Visualization.Templates.First(t => t.ID == state.OwnerID);
			if (template == null)
				return new BCObjectBase(data);
			BCSceneNodeTemplate bc;
			if (!m_templates.TryGetValue(template, out bc))
				m_templates[template] = bc = new BCSceneNodeTemplate(template);
			// The state is looked up by ID in the template's state root, which is made on first
			// request. The result is null when the root holds no state with that ID.
			return state == null ? bc : ((BCSceneNodeTemplateRoot)bc.GetContextRoot())[state.ID];
		}
	}
}
