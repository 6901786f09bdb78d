// Stand-in for the library documents of ELDENIA.Arena3D.Design (the 3D design model): a graphic
// resource library (.vlb) made of folders, each holding resources (meshes, textures, images) with
// their thumbnails, content and dependency files. The real file format is not known here, so this
// stand-in really saves and loads a plain format of its own: one XML file, UTF-8,
//
//   <ArenaLibrary version="1" name="...">
//     <Folder id="..." name="...">
//       <Resource id="..." name="..." type="Mesh" units="Centimeters" frames="0" polygons="12"
//                 sizeX="..." sizeY="..." sizeZ="...">
//         <Thumbnail>base64</Thumbnail>            (optional)
//         <Data>base64</Data>                      (optional)
//         <Dependency name="images/crate.png">base64</Dependency>   (any number; noData="true"
//                                                                    when it has no stream)
//       </Resource>
//     </Folder>
//   </ArenaLibrary>
//
// A loaded document holds everything in memory (the file is closed once read); its streams are
// MemoryStreams positioned at 0.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ELDENIA.Arena3D.Design
{
	/// <summary>A graphic resource library (.vlb): named folders of resources.</summary>
	public class LibraryDocument : IDisposable
	{
		internal const string RootElement = "ArenaLibrary";
		internal const string FormatVersion = "1";

		private string m_name;
		private bool m_disposed;

		private LibraryDocument()
		{
			Folders = new LibraryFolderCollection(this);
		}

		/// <summary>A new, empty and clean document with no file.</summary>
		public static LibraryDocument CreateDocument()
		{
			return new LibraryDocument();
		}

		/// <summary>
		/// Reads a library file written by <see cref="Save"/>. The file is read whole and closed.
		/// A read-only document refuses <see cref="Save"/>. Throws when the file is missing or
		/// is not a library.
		/// </summary>
		public static LibraryDocument LoadDocument(string path, bool readOnly)
		{
			if (string.IsNullOrEmpty(path))
				throw new ArgumentNullException("path");

			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (XmlReader reader = XmlReader.Create(fs, settings))
			{
				xml.Load(reader);
			}

			XmlElement root = xml.DocumentElement;
			if (root == null || root.LocalName != RootElement)
				throw new InvalidDataException(string.Format("'{0}' is not a library file.", path));

			LibraryDocument doc = new LibraryDocument();
			doc.m_name = root.HasAttribute("name") ? root.GetAttribute("name") : Path.GetFileNameWithoutExtension(path);
			foreach (XmlElement folderElem in root.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Folder"))
			{
				LibraryFolder folder = new LibraryFolder(doc, ReadID(folderElem), folderElem.GetAttribute("name"));
				doc.Folders.AddLoaded(folder);
				foreach (XmlElement resElem in folderElem.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Resource"))
				{
					LibraryResource res = new LibraryResource(folder, ReadID(resElem), resElem.GetAttribute("name"),
						ParseEnum(resElem.GetAttribute("type"), ResourceType.Mesh));
					res.LoadValues(
						new Vector { X = ParseDouble(resElem, "sizeX"), Y = ParseDouble(resElem, "sizeY"), Z = ParseDouble(resElem, "sizeZ") },
						ParseInt(resElem, "frames"), ParseInt(resElem, "polygons"),
						ParseEnum(resElem.GetAttribute("units"), UnitType.None));
					foreach (XmlElement child in resElem.ChildNodes.OfType<XmlElement>())
					{
						switch (child.LocalName)
						{
						case "Thumbnail":
							res.LoadThumbnail(FromBase64(child));
							break;
						case "Data":
							res.LoadData(FromBase64(child));
							break;
						case "Dependency":
							res.Dependencies.AddLoaded(new ResourceDependency(res, child.GetAttribute("name"),
								child.GetAttribute("noData") == "true" ? null : FromBase64(child)));
							break;
						}
					}
					folder.Resources.AddLoaded(res);
				}
			}
			doc.ReadOnly = readOnly;
			doc.Dirty = false;
			return doc;
		}

		/// <summary>The library's display name; it is saved in the file but, as a title, does not
		/// make the document dirty (only content does: folders, resources, dependencies).</summary>
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>True when loaded read-only: <see cref="Save"/> then throws.</summary>
		public bool ReadOnly { get; private set; }

		/// <summary>True after any folder, resource or dependency was added or changed; false after
		/// load and save.</summary>
		public bool Dirty { get; private set; }

		public LibraryFolderCollection Folders { get; private set; }

		/// <summary>True when no folder other than <paramref name="exclude"/> (may be null) has
		/// the name, compared case-insensitively.</summary>
		public bool IsLibraryFolderNameUnique(LibraryFolder exclude, string name)
		{
			foreach (LibraryFolder f in Folders)
			{
				if (f != exclude && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
					return false;
			}
			return true;
		}

		/// <summary>A folder or a resource of this document by its ID (case-insensitive), or null.</summary>
		public object GetObjectByID(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			foreach (LibraryFolder f in Folders)
			{
				if (string.Equals(f.ID, id, StringComparison.OrdinalIgnoreCase))
					return f;
				foreach (LibraryResource r in f.Resources)
				{
					if (string.Equals(r.ID, id, StringComparison.OrdinalIgnoreCase))
						return r;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes the whole document to <paramref name="path"/>. Every stream is read whole, from
		/// position 0 when it can seek. Streams that are not MemoryStreams (e.g. the FileStreams a
		/// caller assigned) are closed afterwards and replaced by MemoryStreams of the same bytes;
		/// MemoryStreams are kept and rewound to 0. The document is then clean.
		/// </summary>
		public void Save(string path)
		{
			CheckDisposed();
			if (string.IsNullOrEmpty(path))
				throw new ArgumentNullException("path");
			if (ReadOnly)
				throw new InvalidOperationException("The library was opened read-only.");

			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
			MemoryStream buffer = new MemoryStream();
			using (XmlWriter w = XmlWriter.Create(buffer, settings))
			{
				w.WriteStartDocument();
				w.WriteStartElement(RootElement);
				w.WriteAttributeString("version", FormatVersion);
				if (m_name != null)
					w.WriteAttributeString("name", m_name);
				foreach (LibraryFolder folder in Folders)
				{
					w.WriteStartElement("Folder");
					w.WriteAttributeString("id", folder.ID);
					w.WriteAttributeString("name", folder.Name ?? string.Empty);
					foreach (LibraryResource res in folder.Resources)
						res.Write(w);
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndDocument();
			}

			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllBytes(path, buffer.ToArray());
			Dirty = false;
		}

		/// <summary>Closes every stream the document holds (thumbnails, data, dependencies).</summary>
		public void Dispose()
		{
			if (m_disposed)
				return;
			m_disposed = true;
			foreach (LibraryFolder f in Folders)
			{
				foreach (LibraryResource r in f.Resources)
					r.CloseStreams();
			}
		}

		internal void MarkDirty()
		{
			Dirty = true;
		}

		private void CheckDisposed()
		{
			if (m_disposed)
				throw new ObjectDisposedException("LibraryDocument");
		}

		internal static string NewID()
		{
			return Guid.NewGuid().ToString();
		}

		private static string ReadID(XmlElement e)
		{
			string id = e.GetAttribute("id");
			return string.IsNullOrEmpty(id) ? NewID() : id;
		}

		private static double ParseDouble(XmlElement e, string attr)
		{
			string s = e.GetAttribute(attr);
			return string.IsNullOrEmpty(s) ? 0 : XmlConvert.ToDouble(s);
		}

		private static int ParseInt(XmlElement e, string attr)
		{
			string s = e.GetAttribute(attr);
			return string.IsNullOrEmpty(s) ? 0 : XmlConvert.ToInt32(s);
		}

		private static T ParseEnum<T>(string s, T defaultValue) where T : struct
		{
			T value;
			return !string.IsNullOrEmpty(s) && Enum.TryParse(s, true, out value) ? value : defaultValue;
		}

		private static MemoryStream FromBase64(XmlElement e)
		{
			string text = e.InnerText.Trim();
			byte[] bytes = text.Length == 0 ? new byte[0] : Convert.FromBase64String(text);
			return new MemoryStream(bytes, 0, bytes.Length, true, true);
		}

		/// <summary>
		/// Reads a stream whole (from 0 when seekable). A MemoryStream is kept and rewound; any
		/// other stream is closed and replaced by a MemoryStream of its bytes.
		/// </summary>
		internal static byte[] ReadAndSettle(ref Stream stream)
		{
			if (stream == null)
				return null;
			byte[] bytes;
			MemoryStream ms = stream as MemoryStream;
			if (ms != null)
			{
				// ToArray works even on a closed MemoryStream; only an open one is rewound.
				bytes = ms.ToArray();
				if (ms.CanSeek)
					ms.Position = 0;
				return bytes;
			}
			if (stream.CanSeek)
				stream.Position = 0;
			using (MemoryStream copy = new MemoryStream())
			{
				stream.CopyTo(copy);
				bytes = copy.ToArray();
			}
			stream.Dispose();
			stream = new MemoryStream(bytes, 0, bytes.Length, true, true);
			return bytes;
		}

		internal static void WriteBase64Element(XmlWriter w, string name, byte[] bytes)
		{
			if (bytes == null)
				return;
			w.WriteStartElement(name);
			w.WriteBase64(bytes, 0, bytes.Length);
			w.WriteEndElement();
		}
	}

	/// <summary>The folders of a library document, in insertion order.</summary>
	public class LibraryFolderCollection : IEnumerable<LibraryFolder>
	{
		private readonly LibraryDocument m_document;
		private readonly List<LibraryFolder> m_items = new List<LibraryFolder>();

		internal LibraryFolderCollection(LibraryDocument document)
		{
			m_document = document;
		}

		/// <summary>Adds a new folder; throws ArgumentException when another folder already has
		/// the name (case-insensitive, see IsLibraryFolderNameUnique).</summary>
		public LibraryFolder Add(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (!m_document.IsLibraryFolderNameUnique(null, name))
				throw new ArgumentException(string.Format("A library folder named '{0}' already exists.", name), "name");
			LibraryFolder folder = new LibraryFolder(m_document, LibraryDocument.NewID(), name);
			m_items.Add(folder);
			m_document.MarkDirty();
			return folder;
		}

		/// <summary>The folder with the name (case-insensitive), or null.</summary>
		public LibraryFolder GetByName(string name)
		{
			return m_items.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		internal void AddLoaded(LibraryFolder folder)
		{
			m_items.Add(folder);
		}

		public IEnumerator<LibraryFolder> GetEnumerator() { return m_items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>A named folder of a library; its ID is kept across save and load.</summary>
	public class LibraryFolder
	{
		private readonly string m_name;

		internal LibraryFolder(LibraryDocument document, string id, string name)
		{
			Document = document;
			ID = id;
			m_name = name;
			Resources = new LibraryResourceCollection(this);
		}

		public LibraryDocument Document { get; private set; }

		public string ID { get; private set; }

		public string Name { get { return m_name; } }

		public LibraryResourceCollection Resources { get; private set; }
	}

	/// <summary>The resources of a library folder, in insertion order.</summary>
	public class LibraryResourceCollection : IEnumerable<LibraryResource>
	{
		private readonly LibraryFolder m_folder;
		private readonly List<LibraryResource> m_items = new List<LibraryResource>();

		internal LibraryResourceCollection(LibraryFolder folder)
		{
			m_folder = folder;
		}

		public int Count { get { return m_items.Count; } }

		public LibraryResource this[int index] { get { return m_items[index]; } }

		/// <summary>Adds a new resource with a new ID (names need not be unique).</summary>
		public LibraryResource Add(string name, ResourceType type)
		{
			LibraryResource res = new LibraryResource(m_folder, LibraryDocument.NewID(), name, type);
			m_items.Add(res);
			m_folder.Document.MarkDirty();
			return res;
		}

		internal void AddLoaded(LibraryResource res)
		{
			m_items.Add(res);
		}

		public IEnumerator<LibraryResource> GetEnumerator() { return m_items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>One graphic resource of a library: what was read from it, its thumbnail (PNG),
	/// its content and the files it depends on. Every setter makes the document dirty.</summary>
	public class LibraryResource
	{
		private string m_name;
		private ResourceType m_type;
		private Vector m_size = new Vector();
		private int m_frames;
		private int m_polygons;
		private UnitType m_units;
		private Stream m_thumbnail;
		private Stream m_data;

		internal LibraryResource(LibraryFolder folder, string id, string name, ResourceType type)
		{
			Folder = folder;
			ID = id;
			m_name = name;
			m_type = type;
			Dependencies = new ResourceDependencyCollection(this);
		}

		public LibraryFolder Folder { get; private set; }

		public string ID { get; private set; }

		public string Name { get { return m_name; } set { m_name = value; Changed(); } }

		public ResourceType Type { get { return m_type; } set { m_type = value; Changed(); } }

		/// <summary>Bounding size; never null (an empty vector by default or when set to null).</summary>
		public Vector Size { get { return m_size; } set { m_size = value ?? new Vector(); Changed(); } }

		public int NumberOfFrames { get { return m_frames; } set { m_frames = value; Changed(); } }

		public int PolygonCount { get { return m_polygons; } set { m_polygons = value; Changed(); } }

		public UnitType Units { get { return m_units; } set { m_units = value; Changed(); } }

		/// <summary>The thumbnail picture (PNG). May be written to after it is set: Save reads it
		/// from position 0. After load it is a MemoryStream at 0; null when there is none.</summary>
		public Stream Thumbnail { get { return m_thumbnail; } set { m_thumbnail = value; Changed(); } }

		/// <summary>The resource's content (e.g. the .dae or bitmap file). Save reads it whole and
		/// closes it when it is not a MemoryStream. After load it is a MemoryStream at 0.</summary>
		public Stream Data { get { return m_data; } set { m_data = value; Changed(); } }

		public ResourceDependencyCollection Dependencies { get; private set; }

		internal void Changed()
		{
			if (Folder != null)
				Folder.Document.MarkDirty();
		}

		internal void LoadValues(Vector size, int frames, int polygons, UnitType units)
		{
			m_size = size;
			m_frames = frames;
			m_polygons = polygons;
			m_units = units;
		}

		internal void LoadThumbnail(Stream s) { m_thumbnail = s; }
		internal void LoadData(Stream s) { m_data = s; }

		internal void Write(XmlWriter w)
		{
			w.WriteStartElement("Resource");
			w.WriteAttributeString("id", ID);
			w.WriteAttributeString("name", m_name ?? string.Empty);
			w.WriteAttributeString("type", m_type.ToString());
			w.WriteAttributeString("units", m_units.ToString());
			w.WriteAttributeString("frames", XmlConvert.ToString(m_frames));
			w.WriteAttributeString("polygons", XmlConvert.ToString(m_polygons));
			w.WriteAttributeString("sizeX", XmlConvert.ToString(m_size.X));
			w.WriteAttributeString("sizeY", XmlConvert.ToString(m_size.Y));
			w.WriteAttributeString("sizeZ", XmlConvert.ToString(m_size.Z));
			LibraryDocument.WriteBase64Element(w, "Thumbnail", LibraryDocument.ReadAndSettle(ref m_thumbnail));
			LibraryDocument.WriteBase64Element(w, "Data", LibraryDocument.ReadAndSettle(ref m_data));
			foreach (ResourceDependency dep in Dependencies)
				dep.Write(w);
			w.WriteEndElement();
		}

		internal void CloseStreams()
		{
			if (m_thumbnail != null)
				m_thumbnail.Dispose();
			if (m_data != null)
				m_data.Dispose();
			foreach (ResourceDependency dep in Dependencies)
				dep.CloseStream();
		}
	}

	/// <summary>The files a resource depends on (e.g. a mesh's textures).</summary>
	public class ResourceDependencyCollection : IEnumerable<ResourceDependency>
	{
		private readonly LibraryResource m_resource;
		private readonly List<ResourceDependency> m_items = new List<ResourceDependency>();

		internal ResourceDependencyCollection(LibraryResource resource)
		{
			m_resource = resource;
		}

		/// <summary>Adds a dependency named by its path relative to the resource (no data yet).</summary>
		public ResourceDependency AddResourceDependency(string name)
		{
			ResourceDependency dep = new ResourceDependency(m_resource, name, null);
			m_items.Add(dep);
			m_resource.Changed();
			return dep;
		}

		internal void AddLoaded(ResourceDependency dep)
		{
			m_items.Add(dep);
		}

		public IEnumerator<ResourceDependency> GetEnumerator() { return m_items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>One file a resource depends on: its relative name and content.</summary>
	public class ResourceDependency
	{
		private string m_name;
		private Stream m_data;

		internal ResourceDependency(LibraryResource resource, string name, Stream data)
		{
			Resource = resource;
			m_name = name;
			m_data = data;
		}

		public LibraryResource Resource { get; private set; }

		public string Name { get { return m_name; } set { m_name = value; Resource.Changed(); } }

		/// <summary>The file's content; handled on Save like LibraryResource.Data.</summary>
		public Stream Data { get { return m_data; } set { m_data = value; Resource.Changed(); } }

		internal void Write(XmlWriter w)
		{
			w.WriteStartElement("Dependency");
			w.WriteAttributeString("name", m_name ?? string.Empty);
			byte[] bytes = LibraryDocument.ReadAndSettle(ref m_data);
			if (bytes == null)
				w.WriteAttributeString("noData", "true");
			else
				w.WriteBase64(bytes, 0, bytes.Length);
			w.WriteEndElement();
		}

		internal void CloseStream()
		{
			if (m_data != null)
				m_data.Dispose();
		}
	}
}
