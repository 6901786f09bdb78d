using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.Editors;
using ELDENIA.ADK.UI.Services;
using ELDENIA.Arena.Logic;
using ELDENIA.Arena.UI.Editors.Visualization;
using ELDENIA.Visualization.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELDENIA.Visualization.Tests
{
	/// <summary>Starts the shell stand-in with the example's document, as the example program does.</summary>
	public static class Host
	{
		private static bool s_registered;

		/// <summary>What the application reported to the user; the answer given to Yes/No questions.</summary>
		public static readonly List<string> Reports = new List<string>();
		public static DialogResult Answer = DialogResult.Yes;

		public static ShellWindow Shell { get; private set; }

		public static ExampleDocument Start()
		{
			string settings = Path.Combine(Path.GetTempPath(), "eldenia-tests", Guid.NewGuid().ToString());
			LocalSettingsServiceProvider.SettingsFile = Path.Combine(settings, "LocalSettings.xml");
			Reports.Clear();
			Answer = DialogResult.Yes;
			CReports.Show = (text, caption, buttons, icon) => { Reports.Add(text); return buttons == MessageBoxButtons.OK ? DialogResult.OK : Answer; };
			if (Shell != null)
				Shell.Dispose();
			Shell = new ShellWindow();
			Shell.Show();
			// Tool windows made for the last shell went with it; the new shell gets its own.
			if (ToolWindowsServiceProvider.Instance.ToolWindows.All.Any())
				Shell.CreateToolWindows(typeof(GraphicStyleEditor).Assembly);
			ExampleDocument document = ExampleDocument.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"));
			if (!s_registered)
			{
				ShellWindow.RegisterModule(typeof(GraphicStyleEditor).Assembly);
				s_registered = true;
			}
			Shell.BusinessObjectFactory = document.GetBusinessObject;
			return document;
		}

		/// <summary>Creates the editor for the template as the shell does, then runs its Initialize itself (the edition check refuses it) and shows it.</summary>
		public static GraphicStyleEditor OpenEditor(ExampleDocument document, ELDENIA.Arena3D.Design.SceneNodeTemplate template)
		{
			BCSceneNodeTemplate bc = (BCSceneNodeTemplate)document.GetBusinessObject(template);
			GraphicStyleEditor editor = (GraphicStyleEditor)EditorWindowsServiceProvider.Instance.CreateEditor(bc);
			typeof(GraphicStyleEditor).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, null);
			EditorWindowsServiceProvider.Instance.Show(editor);
			Pump();
			return editor;
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		public static object Call(object owner, string name, params object[] args)
		{
			return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
		}

		/// <summary>Queues a key press (WM_KEYDOWN) for the control in Mono's message queue, as the window system does; Pump handles it.</summary>
		public static void PostKey(Control target, Keys key)
		{
			Assembly forms = typeof(Control).Assembly;
			Type msg = forms.GetType("System.Windows.Forms.Msg");
			forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
				.Invoke(null, new object[] { target.Handle, Enum.ToObject(msg, 0x0100), (IntPtr)(int)key, IntPtr.Zero });
		}

		/// <summary>Lets the window handle pending messages for a while.</summary>
		public static void Pump(int milliseconds = 50)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			do
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			} while (DateTime.Now < end);
		}
	}
}
