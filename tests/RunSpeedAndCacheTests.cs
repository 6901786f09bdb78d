using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI.Services;
using ELDENIA.ADK.UI.States;
using ELDENIA.Arena.Logic;
using ELDENIA.Arena.UI.Services.Visualization;
using ELDENIA.Arena.UI.Visualization;
using ELDENIA.Arena3D.Design;
using ELDENIA.Visualization.Example;
using Telerik.WinControls;
using TeWinControls;
using Xunit;

namespace ELDENIA.Visualization.Tests
{
	public class RunSpeedAndCacheTests
	{
		private const string RunSpeed = "SimulationSpeedFactor";

		private static BCVisualization DocumentRoot
		{
			get { return (BCVisualization)((DataAccessPort)CDataAccessServiceProvider.Instance.DocumentPort).DocumentRoot; }
		}

		/// <summary>Puts the track into the shell's toolbar as the example does.</summary>
		private static ToolStripControlHost AddTrack()
		{
			ToolStripControlHost item = (ToolStripControlHost)RunSpeedToolbar.CreateTrackItem();
			Host.Shell.Toolbar.Items.Add(item);
			Host.Pump();
			return item;
		}

		private static void SetSpeedElsewhere(BCBase value, double speed, string property)
		{
			DocumentRoot.Data.TimeUnitsPerFrame = speed;
			CStateServiceProvider.Instance.SetState(new DataAccess_ObjectModified(value, ModificationType.Edit) { ChangedProperty = property });
		}

		private static ResourceFile Resource(ExampleDocument doc, string name)
		{
			return doc.Visualization.Library.GraphicResources.First(r => r.Name == name);
		}

		// The track shows the document's speed; a key move writes the speed, marks the document dirty and
		// broadcasts the change (ignored by the track); an outside change moves it; the tooltip comes from the strings.
		[Fact]
		public void RunSpeedTrackWritesAndFollowsTheDocumentSpeed()
		{
			Host.Start();
			BCVisualization root = DocumentRoot;
			ToolStripControlHost item = AddTrack();
			TrackBarEx track = (TrackBarEx)item.Control;
			Assert.Equal(32, track.Value);		// speed 1 -> nearest step 1e-5 * 1.25^52

			List<string> seen = new List<string>();
			List<StateBase> states = new List<StateBase>();
			StateChangeHandler observe = s => { states.Add(s); seen.Add(s.GetType().Name + " " + root.Data.TimeUnitsPerFrame.ToString("0.####")); };
			CStateServiceProvider.Instance.SubscribeState(observe, typeof(DataAccess_Dirty));
			CStateServiceProvider.Instance.SubscribeState(observe, typeof(DataAccess_ObjectModified));
			try
			{
				Host.Call(track, "OnKeyDown", new KeyEventArgs(Keys.Right));

				Assert.Equal(33, track.Value);
				Assert.Equal(new[] { "DataAccess_Dirty 1.3685", "DataAccess_ObjectModified 1.3685" }, seen);
				Assert.True(((DataAccess_Dirty)states[0]).Value);
				DataAccess_ObjectModified modified = (DataAccess_ObjectModified)states[1];
				Assert.Same(root, modified.Value);
				Assert.Equal(RunSpeed, modified.ChangedProperty);
				Assert.True(modified.IsIgnored(track));

				SetSpeedElsewhere(new BCVisualization(root.Data), 0.01, RunSpeed);
				Assert.Equal(11, track.Value);

				ToolTipTextNeededEventArgs tip = new ToolTipTextNeededEventArgs();
				((ToolTipTextNeededEventHandler)typeof(TrackBarEx).GetField("ToolTipTextNeeded", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(track))(track, tip);
				Assert.Equal("Run speed", tip.ToolTipText);
			}
			finally
			{
				CStateServiceProvider.Instance.UnsubscribeState(observe, typeof(DataAccess_Dirty));
				CStateServiceProvider.Instance.UnsubscribeState(observe, typeof(DataAccess_ObjectModified));
				item.Dispose();
			}
		}

		// speed = 0.00001 * 1.25^(track + 20) capped at 100, and SpeedToTrack inverts it on every step,
		// the capped Maximum (53) included.
		[Fact]
		public void TrackAndSpeedRoundTripWithTheCap()
		{
			Host.Start();
			ToolStripControlHost item = AddTrack();
			try
			{
				Control track = item.Control;
				Func<int, double> toSpeed = t => (double)Host.Call(track, "TrackToSpeed", t);
				Assert.Equal(0.00087, toSpeed(0), 5);
				Assert.InRange(toSpeed(52), 94.9, 95);
				Assert.Equal(100d, toSpeed(53));
				for (int t = 0; t <= 53; t++)
					Assert.Equal(t, (int)Host.Call(track, "SpeedToTrack", toSpeed(t)));
			}
			finally
			{
				item.Dispose();
			}
		}

		// Only a run-speed change of the visualization root moves the track, and a disposed track
		// no longer follows the state service.
		[Fact]
		public void TrackIgnoresOtherChangesAndStopsFollowingWhenDisposed()
		{
			Host.Start();
			BCVisualization root = DocumentRoot;
			ToolStripControlHost item = AddTrack();
			TrackBarEx track = (TrackBarEx)item.Control;

			SetSpeedElsewhere(root, 0.01, "Name");
			SetSpeedElsewhere(new BCObjectBase(root.Data), 0.01, RunSpeed);
			Assert.Equal(32, track.Value);

			item.Dispose();
			Assert.True(track.IsDisposed);
			SetSpeedElsewhere(root, 0.01, RunSpeed);
			Assert.Equal(32, track.Value);
		}

		// The cache renders through the snapshot maker once per view and size (back colour not part of the key),
		// keeps the picture until ResetImages or a new Mesh, and renders the start or end frame as selected.
		[Fact]
		public void ImageCacheRendersOncePerViewAndSizeUntilReset()
		{
			ExampleDocument doc = Host.Start();
			List<int> frames = new List<int>();
			SnapshotMaker maker = GraphicResourceProvider.Instance.SnapshotMaker;
			CreatePreviewImageCommand render = (s, p, r, w, h, frame, scale, cam, back, transparent) =>
			{
				frames.Add(frame);
				return maker.GetMeshSnapshot(s, p, r, w, h, frame, scale, cam, back, transparent);
			};
			ImageCacheItem cache = new ImageCacheItem(doc.Worker.States[0].Mesh, render);		// logo, frames 2..20

			Image front = cache[CameraViewType.Front, PreviewImageSizeType.Small, Color.White];
			Assert.Equal(100, front.Width);
			Assert.Same(front, cache[CameraViewType.Front, PreviewImageSizeType.Small, Color.Black]);
			Assert.Equal(320, cache[CameraViewType.Front, PreviewImageSizeType.Large, Color.White].Width);
			Assert.NotSame(front, cache[CameraViewType.Top, PreviewImageSizeType.Small, Color.White]);
			Assert.Equal(new[] { 2, 2, 2 }, frames);

			cache.FrameEndSelected = true;
			Assert.Same(front, cache[CameraViewType.Front, PreviewImageSizeType.Small, Color.White]);
			cache.ResetImages();
			Assert.NotSame(front, cache[CameraViewType.Front, PreviewImageSizeType.Small, Color.White]);
			Assert.Equal(new[] { 2, 2, 2, 20 }, frames);

			cache.Mesh = new Mesh { ResourceFile = Resource(doc, "walker.dae") };		// no animation: frame 0
			Assert.NotNull(cache[CameraViewType.Front, PreviewImageSizeType.Small, Color.White]);
			Assert.Equal(new[] { 2, 2, 2, 20, 0 }, frames);
		}

		// The renderer gets the mesh position with X and Y negated and Z kept; a failed render is
		// reported, cached as null, and the next request renders again.
		[Fact]
		public void ImageCacheNegatesXYAndRetriesAFailedRender()
		{
			ExampleDocument doc = Host.Start();
			Mesh mesh = new Mesh { ResourceFile = Resource(doc, "walker.dae"), Position = new Vector { X = 2, Y = 3, Z = 4 } };
			List<Vector> positions = new List<Vector>();
			bool fail = true;
			CreatePreviewImageCommand render = (s, p, r, w, h, frame, scale, cam, back, transparent) =>
			{
				positions.Add(p);
				if (fail)
					throw new InvalidOperationException("renderer failed");
				return GraphicResourceProvider.Instance.SnapshotMaker.GetMeshSnapshot(s, p, r, w, h, frame, scale, cam, back, transparent);
			};
			ImageCacheItem cache = new ImageCacheItem(mesh, render);

			Assert.Null(cache[CameraViewType.Side, PreviewImageSizeType.Medium, Color.White]);
			Assert.Equal(new[] { "renderer failed" }, Host.Reports);
			fail = false;
			Assert.Equal(160, cache[CameraViewType.Side, PreviewImageSizeType.Medium, Color.White].Width);

			Assert.Equal(2, positions.Count);
			Assert.Equal(new[] { -2d, -3d, 4d }, new[] { positions[1].X, positions[1].Y, positions[1].Z });
			Assert.Equal(new[] { 2d, 3d, 4d }, new[] { mesh.Position.X, mesh.Position.Y, mesh.Position.Z });
		}
	}
}
