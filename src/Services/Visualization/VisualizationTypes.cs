using System.Collections.Generic;
using System.Drawing;
using ELDENIA.Arena3D.Design;

namespace ELDENIA.Arena.UI.Services.Visualization
{
	// The cache of ImageCacheItem indexes arrays by these values, so they are numbered 0..n-1.
	public enum PreviewImageSizeType { Small, Medium, Large }

	public enum CameraViewType { Perspective, Front, Side, Top, Free }

	/// <summary>The application resources that stand for each scene node type, named as the types.</summary>
	public enum ApplicationGraphicResourceType { Entity, Global, Resource, Transporter }

	public enum SnapshotAction { GetAllInfo, Mesh_DoublePass }

	/// <summary>What reading a mesh or bitmap file gives: its measures, its files and a thumbnail.</summary>
	public class PreviewInfo
	{
		public string FileName { get; set; }
		public Vector Size { get; set; }
		public int NumberOfFrames { get; set; }
		public int PolygonCount { get; set; }
		public UnitType Units { get; set; }
		public Image Thumbnail { get; set; }
		public List<string> Dependencies { get; set; } = new List<string>();
	}

	public class SnapshotCommandParameters
	{
		public SnapshotCommandParameters(string id, Bitmap bitmap) { ID = id; Bitmap = bitmap; }
		public string ID { get; private set; }
		public Bitmap Bitmap { get; private set; }
	}

	public delegate void SnapshotCommandCallback(SnapshotCommandParameters parameters);

	public class ArenaServiceProvider
	{
		public static ArenaServiceProvider Instance { get; } = new ArenaServiceProvider();

		/// <summary>This module runs no simulation, so the simulation is always stopped.</summary>
		public bool IsSimulationStopped() { return true; }
	}
}
