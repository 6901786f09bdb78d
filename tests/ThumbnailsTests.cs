using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.Commands;
using ELDENIA.ADK.UI.Services;
using ELDENIA.Arena.UI.Controls;
using ELDENIA.Arena.UI.Dialogs.Visualization;
using ELDENIA.Arena.UI.Services.Visualization;
using ELDENIA.Arena.UI.ToolWindows.Visualization;
using ELDENIA.Arena3D.Design;
using ELDENIA.DataStore.Engine;
using ELDENIA.Visualization.Example;
using Xunit;

namespace ELDENIA.Visualization.Tests
{
	public class ThumbnailsTests : IDisposable
	{
		static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		ExampleDocument m_doc;
		ThumbnailsTW m_tw;
		Form m_form;

		// A fresh window for the document Host.Start opened, on a shown form.
		void Open()
		{
			m_doc = Host.Start();
			m_tw = new ThumbnailsTW(ToolWindowsServiceProvider.Instance) { Dock = DockStyle.Fill };
			m_form = new Form { Size = new Size(640, 400) };
			m_form.Controls.Add(m_tw);
			m_form.Show();
			Host.Pump();
		}

		public void Dispose()
		{
			if (m_form != null)
				m_form.Dispose();
		}

		ComboBox Combo { get { return Host.Field<ComboBox>(m_tw, "cbSourcePath"); } }
		TeThumbnailsCtrl Ctrl { get { return Host.Field<TeThumbnailsCtrl>(m_tw, "teThumbnailsCtrl"); } }
		static string Status { get { return StatusBarServiceProvider.Instance.StatusPanel.Text; } }

		// The user picks an entry of the source box.
		void Select(string text)
		{
			Combo.SelectedItem = Combo.Items.Cast<object>().First(i => i.ToString() == text);
			Host.Call(m_tw, "cbSourcePath_SelectionChangeCommitted", Combo, EventArgs.Empty);
		}

		// The user types into the source box (which leaves no entry selected) and presses Enter.
		void Enter(string text)
		{
			Combo.SelectedIndex = -1;
			Combo.Text = text;
			Host.Call(m_tw, "cbSourcePath_KeyUp", Combo, new KeyEventArgs(Keys.Enter));
		}

		// The shown items: info, image and cell bounds.
		List<Tuple<ThumbInfo, Image, Rectangle>> Thumbs()
		{
			return ((IEnumerable)Host.Field<object>(Ctrl, "m_items")).Cast<object>().Select(i => Tuple.Create(
				(ThumbInfo)i.GetType().GetField("Info").GetValue(i), (Image)i.GetType().GetField("Image").GetValue(i),
				(Rectangle)i.GetType().GetField("Bounds").GetValue(i))).ToList();
		}

		static bool PumpUntil(Func<bool> done)
		{
			for (int i = 0; i < 100 && !done(); i++)
				Host.Pump(20);
			return done();
		}

		static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "eldenia-tests", Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			return dir;
		}

		static string[] Recent(ThumbnailsTW tw, string field)
		{
			return Host.Field<ThumbnailsNavigationItem>(tw, field).GetChildren().Select(c => c.ToString()).ToArray();
		}

		// A window made while /debug is set, so its source box has the library menu.
		void OpenDebug()
		{
			ApplicationCommands.Debug.Value = "/debug";
			try
			{
				Open();
			}
			finally
			{
				ApplicationCommands.Debug.Value = null;
			}
		}

		// Types the folder, picks it and clicks "Create Library from this source".
		void Pack(string dir)
		{
			Enter(dir);
			Combo.SelectedItem = Combo.Items.Cast<object>().First(i => i.ToString() == dir);
			Host.Call(m_tw, "createLibraryFromSourceToolStripMenuItem_Click", Combo, EventArgs.Empty);
		}

		// A folder to pack into a library: the example's meshes and images, a skipped bitmap, a text
		// file and a LibraryInfo.xml (names in other case, one missing file).
		string CreateLibrary()
		{
			string dir = Path.Combine(TempDir(), "props");
			Directory.CreateDirectory(Path.Combine(dir, "images"));
			foreach (string f in new[] { "cube.dae", "walker.dae", "images/crate.png", "images/grass.png", "images/logo.png" })
				File.Copy(Path.Combine(Data, f), Path.Combine(dir, f));
			File.Copy(Path.Combine(Data, "images/logo.png"), Path.Combine(dir, "skip.png"));
			File.WriteAllText(Path.Combine(dir, "rusty.dae"), File.ReadAllText(Path.Combine(Data, "cube.dae")).Replace("images/crate.png", "tex/rust.jpg"));
			File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");
			File.WriteAllText(Path.Combine(dir, "LibraryInfo.xml"), "<Library><File><Name>Walker.DAE</Name><Unit>Feet</Unit></File>"
				+ "<File><Name>SKIP.png</Name><Ignore>true</Ignore></File><File><Name>missing.png</Name></File></Library>");
			OpenDebug();
			Pack(dir);
			return Path.Combine(dir, "props.vlb");
		}

		// "Meshes" lists the document's own meshes (no application resource, no failed load),
		// rendered later through the async snapshot; "Textures" are decoded at once.
		[Fact]
		public void ProjectSourcesListTheDocumentsMeshesAndTextures()
		{
			Open();
			Library library = m_doc.Visualization.Library;
			library.GraphicResources.Add(m_doc.Root.Add(new ResourceFile { Name = "app.dae", Type = ResourceType.Mesh, IsApplicationResource = true }));
			library.GraphicResources.Add(m_doc.Root.Add(new ResourceFile { Name = "broken.dae", Type = ResourceType.Mesh, ExistLoadError = true }));

			Select("Meshes");
			Assert.Equal(new[] { "[1]\r\ncube.dae\r\n0 frames", "[2]\r\nwalker.dae\r\n24 frames" }, Thumbs().Select(t => t.Item1.ToolTip));
			Assert.Equal("Thumbnails - 2 image(s)", m_tw.Caption);
			Assert.Equal("Loading...", Status);
			Assert.True(PumpUntil(() => Thumbs().All(t => t.Item2 != null)));
			Assert.Equal("Ready", Status);

			Select("Textures");
			Assert.Equal(new[] { "crate.png", "grass.png" }, Thumbs().Select(t => t.Item1.Name));
			Assert.All(Thumbs(), t => Assert.NotNull(t.Item2));
			Assert.Equal("Ready", Status);
		}

		// A typed folder + Enter lists its bitmaps and its .dae files that have a size,
		// numbered among all its files; the folder is kept as recent; a bad path warns once.
		[Fact]
		public void TypedFolderListsItsPicturesAndIsKeptAsRecent()
		{
			Open();
			string dir = TempDir();
			File.Copy(Path.Combine(Data, "cube.dae"), Path.Combine(dir, "cube.dae"));
			File.WriteAllText(Path.Combine(dir, "flat.dae"), "<COLLADA/>");
			File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");
			File.Copy(Path.Combine(Data, "images/crate.png"), Path.Combine(dir, "crate.png"));

			Enter(dir);
			List<string> files = new DirectoryInfo(dir).GetFiles().Select(f => f.Name).ToList();
			Assert.Equal(new[] { "crate.png", "cube.dae" }, Thumbs().Select(t => t.Item1.Name).OrderBy(n => n));
			Assert.All(Thumbs(), t => Assert.StartsWith("[" + (files.IndexOf(t.Item1.Name) + 1) + "]\r\n" + Path.Combine(dir, t.Item1.Name) + "\r\n", t.Item1.ToolTip));
			Assert.True(PumpUntil(() => Thumbs().All(t => t.Item2 != null)));
			using (ThumbnailsTW restarted = new ThumbnailsTW(ToolWindowsServiceProvider.Instance))
				Assert.Equal(new[] { dir }, Recent(restarted, "m_BrowseFolderItem"));

			Enter(Path.Combine(dir, "none"));
			Host.Call(m_tw, "cbSourcePath_KeyUp", Combo, new KeyEventArgs(Keys.Enter));
			Assert.Single(Host.Reports, r => r.Contains("is not a valid source folder"));
			Assert.Empty(Thumbs());
		}

		// "(Browse library...)": the dialog picks the .vlb and its first folder; the folder's
		// resources are shown from their stored thumbnails; the library is kept as recent.
		[Fact]
		public void BrowsedLibraryFolderShowsItsStoredThumbnails()
		{
			string vlb = CreateLibrary();
			Timer answer = new Timer { Interval = 50 };
			string picked = null;
			answer.Tick += (s, e) =>
			{
				LibraryBrowserDialog dialog = Application.OpenForms.OfType<LibraryBrowserDialog>().FirstOrDefault();
				if (dialog == null)
					return;
				answer.Stop();
				dialog.OpenLibrary(vlb);
				picked = dialog.SelectedLibrary;
				dialog.DialogResult = DialogResult.OK;
			};
			answer.Start();
			Select("   (Browse library...)");
			answer.Dispose();

			Assert.StartsWith(vlb + "|", picked);
			List<ThumbInfo> shown = Thumbs().Select(t => t.Item1).ToList();
			Assert.Equal(new[] { "cube.dae", "rusty.dae", "walker.dae" }, shown.Select(t => t.Name).OrderBy(n => n));
			Assert.Equal("[" + (shown.FindIndex(t => t.Name == "walker.dae") + 1) + "]\r\nwalker.dae\r\n24 frames", shown.First(t => t.Name == "walker.dae").ToolTip);
			Assert.All(Thumbs(), t => Assert.Equal(ThumbInfo._LIBRARYRESOURCE, t.Item1.Tag));
			Assert.All(Thumbs(), t => Assert.NotNull(t.Item2));
			Assert.Equal("Thumbnails - 3 image(s)", m_tw.Caption);
			using (ThumbnailsTW restarted = new ThumbnailsTW(ToolWindowsServiceProvider.Instance))
				Assert.Equal(new[] { picked.Split('|')[2] }, Recent(restarted, "m_BrowseLibraryItem"));
		}

		// The XML of a dragged thumbnail (the drag loop itself cannot run headless under Mono)
		// names its file; a project resource, a disk file or a library resource becomes a
		// resource of the document.
		[Fact]
		public void DraggedThumbnailBecomesADocumentResource()
		{
			Open();
			Select("Textures");
			string xml = Thumbs()[0].Item1.ToXml();
			Assert.Equal("crate.png", Thumbnails.GetSourceFileName(xml));
			GraphicResourceProvider grp = GraphicResourceProvider.Instance;
			Assert.Same(m_doc.Visualization.Library.GraphicResources.First(r => r.Name == "crate.png"), grp.GetResourceFileFromThumbInfo(xml));

			string grass = Path.Combine(Data, "images", "grass.png");
			string disk = new ThumbInfo("grass.png", grass, ThumbInfo._PROJECT, null).ToXml();
			ResourceFile file = grp.GetResourceFileFromThumbInfo(disk);
			Assert.Equal(ResourceType.Image, file.Type);
			Assert.Equal(File.ReadAllBytes(grass), file.Content);
			Assert.Same(file, CServiceManager.Instance.DocumentRoot.GetObjectByID(file.ID));
			Assert.Same(file, grp.GetResourceFileFromThumbInfo(disk));

			string vlb = Path.Combine(TempDir(), "lib.vlb");
			byte[] crate = File.ReadAllBytes(Path.Combine(Data, "images", "crate.png"));
			string id;
			using (LibraryDocument lib = LibraryDocument.CreateDocument())
			{
				LibraryResource res = lib.Folders.Add("f").Resources.Add("crate.png", ResourceType.Texture);
				res.Data = new MemoryStream(crate);
				res.NumberOfFrames = 3;
				lib.Save(vlb);
				id = res.ID;
			}
			file = grp.GetResourceFileFromThumbInfo(new ThumbInfo("crate.png", vlb + "|" + id, ThumbInfo._LIBRARYRESOURCE, null).ToXml());
			Assert.Equal(ResourceType.Image, file.Type);
			Assert.Equal(3, file.NumberOfFrames);
			Assert.Equal(crate, file.Content);
			Assert.Contains(file, m_doc.Visualization.Library.GraphicResources);
		}

		// A scene node template dragged over the source box is linked (a resource is not);
		// dropped, its states are shown, a state with a mesh with its snapshot.
		[Fact]
		public void DroppedTemplateShowsItsStates()
		{
			Open();
			ResourceFile cube = m_doc.Visualization.Library.GraphicResources.First(r => r.Name == "cube.dae");
			m_doc.Worker.States[1].Mesh.ResourceFile = cube;
			DragEventArgs template = new DragEventArgs(DtoHelper.ToDataObject(m_doc.Worker), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
			DragEventArgs resource = new DragEventArgs(DtoHelper.ToDataObject(cube), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
			Host.Call(m_tw, "cbSourcePath_DragOver", Combo, template);
			Host.Call(m_tw, "cbSourcePath_DragOver", Combo, resource);
			Assert.Equal(DragDropEffects.Link, template.Effect);
			Assert.Equal(DragDropEffects.None, resource.Effect);

			Host.Call(m_tw, "cbSourcePath_DragDrop", Combo, template);
			Assert.Equal("Worker", Combo.Text);
			Assert.Equal(m_doc.Worker.States.Select(s => s.ID), Thumbs().Select(t => t.Item1.FileID));
			Assert.All(Thumbs(), t => Assert.Equal(ThumbInfo._SCENENODE, t.Item1.Tag));
			Assert.True(PumpUntil(() => Thumbs()[1].Item2 != null));
		}

		// With /debug the source box's menu packs the folder into "<name>.vlb", one library
		// folder per directory: meshes with their measures, thumbnail and images as dependencies,
		// then the other bitmaps as textures; LibraryInfo.xml skips and sets units; one report
		// lists the missing file; a mesh whose image is missing goes in without it.
		[Fact]
		public void DebugMenuCreatesALibraryFromTheFolder()
		{
			string vlb = CreateLibrary();
			Assert.NotNull(Combo.ContextMenuStrip);
			using (ThumbnailsTW plain = new ThumbnailsTW(ToolWindowsServiceProvider.Instance))
				Assert.Null(Host.Field<ComboBox>(plain, "cbSourcePath").ContextMenuStrip);

			string report = Assert.Single(Host.Reports);
			Assert.Contains("invalid file references", report);
			Assert.EndsWith("missing.png", report);
			using (LibraryDocument lib = LibraryDocument.LoadDocument(vlb, true))
			{
				Assert.Equal(new[] { "props", "props images" }, lib.Folders.Select(f => f.Name));
				Dictionary<string, LibraryResource> res = lib.Folders.SelectMany(f => f.Resources).ToDictionary(r => r.Name);
				Assert.Equal(new[] { "cube.dae", "grass.png", "logo.png", "rusty.dae", "walker.dae" }, res.Keys.OrderBy(k => k));
				// A mesh whose image is missing goes in without it.
				Assert.Empty(res["rusty.dae"].Dependencies);
				LibraryResource cube = res["cube.dae"], walker = res["walker.dae"];
				Assert.Equal(new[] { ResourceType.Mesh, ResourceType.Mesh, ResourceType.Texture }, new[] { cube.Type, walker.Type, res["grass.png"].Type });
				Assert.Equal(new object[] { 100.0, 12, UnitType.Centimeters }, new object[] { cube.Size.X, cube.PolygonCount, cube.Units });
				Assert.Equal(new object[] { 24, UnitType.Feet }, new object[] { walker.NumberOfFrames, walker.Units });
				Assert.True(cube.Thumbnail.Length > 0);
				ResourceDependency dep = Assert.Single(cube.Dependencies);
				Assert.Equal("images/crate.png", dep.Name);
				Assert.Equal(File.ReadAllBytes(Path.Combine(Data, "images/crate.png")), ((MemoryStream)dep.Data).ToArray());
			}
		}

		// The preview size sets the thumb width and reloads the source at that size (a repaint
		// does not); thumbs wrap to the width, re-laid out on resize only while the window is
		// visible; hovering a thumb shows its tooltip; a dropped template is reloaded at the new size.
		[Fact]
		public void ThumbSizeAndLayoutFollowTheWindow()
		{
			Open();
			Select("Textures");
			TeThumbnailsCtrl ctrl = Ctrl;
			int reloads = 0;
			ctrl.Invalidated += (s, e) => reloads++;
			ctrl.Refresh();
			m_tw.PreviewImageSize = PreviewImageSizeType.Medium;
			Assert.Equal(160, ctrl.ThumbWidth);
			Assert.Equal(1, reloads);
			Assert.All(Thumbs(), t => Assert.Equal(160, t.Item2.Width));

			Rectangle first = Thumbs()[0].Item3;
			Host.Call(ctrl, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, first.X + 5, first.Y + 5, 0));
			Assert.Equal(Thumbs()[0].Item1.ToolTip, Host.Field<ToolTip>(ctrl, "m_toolTip").GetToolTip(ctrl));
			Assert.Equal(first.Y, Thumbs()[1].Item3.Y);
			m_form.Width = 250;
			Host.Pump();
			Assert.True(Thumbs()[1].Item3.Y > first.Y);

			m_tw.Visible = false;
			Assert.False(ctrl.PerformUpdateOnResize);
			m_tw.Width = 640;
			Assert.True(Thumbs()[1].Item3.Y > first.Y);
			m_tw.Visible = true;
			Assert.True(ctrl.PerformUpdateOnResize);

			// After a template drop a size change shows its states again; a source chosen afterwards is shown as before.
			Host.Call(m_tw, "cbSourcePath_DragDrop", Combo, new DragEventArgs(DtoHelper.ToDataObject(m_doc.Worker), 0, 0, 0, DragDropEffects.All, DragDropEffects.Link));
			m_tw.PreviewImageSize = PreviewImageSizeType.Large;
			Assert.Equal(m_doc.Worker.States.Select(s => s.ID), Thumbs().Select(t => t.Item1.FileID));
			Select("Textures");
			m_tw.PreviewImageSize = PreviewImageSizeType.Small;
			Assert.All(Thumbs(), t => Assert.Equal(ThumbInfo._RESOURCE, t.Item1.Tag));
		}

		// Recent lists: most recent first, at most four; folders match ignoring case (moved to the
		// front, not repeated) and are dropped on load when gone; library IDs match exactly.
		[Fact]
		public void RecentListsKeepTheFourLatestFirst()
		{
			Open();
			ThumbnailsBrowseFolderItem folders = Host.Field<ThumbnailsBrowseFolderItem>(m_tw, "m_BrowseFolderItem");
			string[] dirs = Enumerable.Range(0, 5).Select(i => TempDir()).ToArray();
			foreach (string dir in dirs)
				folders.AddChild(dir);
			folders.AddChild(dirs[2].ToUpper());
			Assert.Equal(new[] { dirs[2].ToUpper(), dirs[4], dirs[3], dirs[1] }, Recent(m_tw, "m_BrowseFolderItem"));
			Directory.Delete(dirs[3]);
			using (ThumbnailsTW restarted = new ThumbnailsTW(ToolWindowsServiceProvider.Instance))
				Assert.DoesNotContain(dirs[3], Recent(restarted, "m_BrowseFolderItem"));

			ThumbnailsBrowseLibraryItem libraries = Host.Field<ThumbnailsBrowseLibraryItem>(m_tw, "m_BrowseLibraryItem");
			libraries.UpdateParentList("a.vlb|1|x");
			libraries.UpdateParentList("A.vlb|1|X");
			libraries.UpdateParentList("a.vlb|1|x");
			Assert.Equal(new[] { "x", "X" }, Recent(m_tw, "m_BrowseLibraryItem"));
		}

		// Library IDs: the name is the third part when there are three or more; only exactly
		// three parts navigate, to one "L" thumb, recording the library when the list was not.
		[Fact]
		public void LibraryItemNeedsExactlyThreeIdParts()
		{
			Open();
			ThumbnailsBrowseLibraryItem libraries = Host.Field<ThumbnailsBrowseLibraryItem>(m_tw, "m_BrowseLibraryItem");
			ThumbnailsLibraryClassItem four = new ThumbnailsLibraryClassItem(libraries, "lib.vlb|f1|Name|more");
			Assert.Equal("Name", four.ToString());
			Assert.Equal("", new ThumbnailsLibraryClassItem(libraries, "lib.vlb|f1").ToString());
			bool updated = false;
			string text;
			ThumbInfo[] thumbs;
			Assert.True(four.Navigate(ref updated, out text, out thumbs));
			Assert.Null(thumbs);
			Assert.Equal("", text);
			Assert.Empty(libraries.GetChildren());

			Assert.True(new ThumbnailsLibraryClassItem(libraries, "lib.vlb|f1|Name").Navigate(ref updated, out text, out thumbs));
			ThumbInfo folder = Assert.Single(thumbs);
			Assert.Equal(new[] { ThumbInfo._LIBRARYFOLDER, "lib.vlb|f1|Name", "Name" }, new[] { folder.Tag, folder.FileID, text });
			Assert.True(updated);
			Assert.Equal(new[] { "Name" }, Recent(m_tw, "m_BrowseLibraryItem"));
		}

		// Library creation: a LibraryInfo.xml naming one file twice (keys ignore case) stops it
		// with an error report; a folder with nothing to pack writes no library.
		[Fact]
		public void NoLibraryOnDuplicateInfoOrNothingToPack()
		{
			OpenDebug();
			string twice = TempDir(), none = TempDir();
			File.Copy(Path.Combine(Data, "images/crate.png"), Path.Combine(twice, "crate.png"));
			File.WriteAllText(Path.Combine(twice, "LibraryInfo.xml"), "<L><F><Name>crate.png</Name></F><F><Name>CRATE.PNG</Name></F></L>");
			File.WriteAllText(Path.Combine(none, "notes.txt"), "x");
			Pack(twice);
			Pack(none);
			Assert.Single(Host.Reports);
			Assert.Empty(Directory.GetFiles(twice, "*.vlb").Concat(Directory.GetFiles(none, "*.vlb")));
		}
	}
}
