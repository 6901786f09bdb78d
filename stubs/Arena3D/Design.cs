// Stand-in for ELDENIA.Arena3D.Design, the 3D design model of the application: visualization,
// library of graphic resources, scene node templates with their states and meshes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELDENIA.DataStore.Engine;

namespace ELDENIA.Arena3D.Design
{
	public enum SceneNodeType { Entity, Global, Resource, Transporter }

	public enum ResourceType { Mesh, Texture, Image }

	public enum UnitType { None, Millimeters, Centimeters, Meters, Inches, Feet }

	public class Vector
	{
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }

		public static Vector Empty { get { return new Vector(); } }
		public double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }
		public Vector Clone() { return new Vector { X = X, Y = Y, Z = Z }; }

		// A size compares with a number by its length.
		public static bool operator >(Vector v, double d) { return v.Length > d; }
		public static bool operator <(Vector v, double d) { return v.Length < d; }
	}

	/// <summary>A graphic resource of the document: its content and what was read from it.</summary>
	public class ResourceFile : DataStoreObject
	{
		public string Name { get; set; }
		public ResourceType Type { get; set; }
		public bool IsApplicationResource { get; set; }
		public bool ExistLoadError { get; set; }
		public int NumberOfFrames { get; set; }
		public byte[] Content { get; set; }
	}

	public class Library
	{
		public List<ResourceFile> GraphicResources { get; } = new List<ResourceFile>();
	}

	public class Visualization : DataStoreObject
	{
		public Library Library { get; } = new Library();
		public double TimeUnitsPerFrame { get; set; } = 1;
		public List<SceneNodeTemplate> Templates { get; } = new List<SceneNodeTemplate>();
	}

	public class MeshAnimation
	{
		public int StartFrame { get; set; }
		public int EndFrame { get; set; }
	}

	public class Mesh
	{
		public ResourceFile ResourceFile { get; set; }
		public MeshAnimation Animation { get; set; }
		public Vector Position { get; set; } = new Vector();
		public Vector Rotation { get; set; } = new Vector();
		public double Scale { get; set; } = 1;
	}

	public class SceneNodeState : DataStoreObject
	{
		public string Name { get; set; }
		public Mesh Mesh { get; set; } = new Mesh();
	}

	public class SceneNodeStateCollection : IEnumerable<SceneNodeState>
	{
		private readonly List<SceneNodeState> m_items = new List<SceneNodeState>();
		public int Count { get { return m_items.Count; } }
		public SceneNodeState this[int index] { get { return m_items[index]; } }
		public SceneNodeState this[string id] { get { return m_items.FirstOrDefault(s => s.ID == id); } }
		public void Add(SceneNodeState state) { m_items.Add(state); }
		public void Insert(int index, SceneNodeState state) { m_items.Insert(index, state); }
		public bool Remove(SceneNodeState state) { return m_items.Remove(state); }
		public IEnumerator<SceneNodeState> GetEnumerator() { return m_items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class SceneNodeTemplate : DataStoreObject
	{
		public string Name { get; set; }
		public SceneNodeType Type { get; set; }
		public SceneNodeStateCollection States { get; } = new SceneNodeStateCollection();
	}
}
