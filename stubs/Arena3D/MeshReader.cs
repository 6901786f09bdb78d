// Stand-in for the mesh loading of the 3D engine behind ELDENIA.Arena3D.Design: it reads what the
// preview needs from a Collada (.dae, 1.4/1.5) file with System.Xml. Elements are matched by their
// local names, so any namespace (or none) is accepted.
//
// Rules:
//  - Size: extent (max - min per axis) of the positions of every <geometry>/<mesh>, i.e. the
//    <source> named by <vertices>/<input semantic="POSITION">; a mesh without one falls back to
//    its first source whose accessor has stride 3. Node transforms and units are not applied.
//    No positions -> 0 x 0 x 0.
//  - PolygonCount: sum of the "count" attributes of <triangles>, <polylist> and <polygons>.
//  - FrameCount: number of key frames = the largest key count of any <sampler>'s INPUT source
//    under <library_animations> (the accessor's count, or the float_array count / stride when
//    there is no accessor). 0 when the file has no animation.
//  - Units: <asset><unit meter="..."> 0.001 Millimeters, 0.01 Centimeters, 1 Meters, 0.0254 Inches,
//    0.3048 Feet (relative tolerance 1e-6); another meter value -> the unit's name when it is one of
//    those (millimeter, centimeter, meter, inch, foot/feet), else None. A file without <unit>
//    -> Meters (the Collada default).
//  - Dependencies: the image files named by <library_images>/<image>/<init_from> (or its <ref>
//    child in 1.5), "file://" stripped and %-escapes decoded, as paths built as
//    Path.GetDirectoryName(daePath).Replace('\\', '/') + "/" + relative (forward slashes); an
//    absolute name is kept (forward slashes), a relative one with ".." is made a full path.
//    Only files that exist are listed (the engine loads no others); duplicates are listed once.
//  - Invalid XML throws XmlException; a root that is not <COLLADA> throws InvalidDataException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace ELDENIA.Arena3D.Design
{
	/// <summary>What the 3D engine reads from a mesh file for its preview.</summary>
	public class MeshFileInfo
	{
		public MeshFileInfo()
		{
			Size = new Vector();
			Units = UnitType.Meters;
			Dependencies = new List<string>();
		}

		/// <summary>Bounding box extent of all mesh positions.</summary>
		public Vector Size { get; private set; }

		public int PolygonCount { get; private set; }

		/// <summary>Number of key frames, 0 without animation.</summary>
		public int FrameCount { get; private set; }

		public UnitType Units { get; private set; }

		/// <summary>Full paths (forward slashes) of the image files the mesh references.</summary>
		public List<string> Dependencies { get; private set; }

		/// <summary>Reads .dae content; dependencies are resolved against <paramref name="baseFolder"/>
		/// (null or empty: the current folder).</summary>
		public static MeshFileInfo Read(byte[] content, string baseFolder)
		{
			if (content == null)
				throw new ArgumentNullException("content");
			using (MemoryStream ms = new MemoryStream(content, false))
			{
				return Read(ms, baseFolder);
			}
		}

		/// <summary>Reads .dae content from the stream's current position; the stream stays open.</summary>
		public static MeshFileInfo Read(Stream stream, string baseFolder)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			XmlReaderSettings settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Ignore,
				XmlResolver = null,
				CloseInput = false,
			};
			XmlDocument xml = new XmlDocument();
			xml.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(stream, settings))
			{
				xml.Load(reader);
			}
			XmlElement root = xml.DocumentElement;
			if (root == null || !string.Equals(root.LocalName, "COLLADA", StringComparison.OrdinalIgnoreCase))
				throw new InvalidDataException("The file is not a Collada document.");

			if (string.IsNullOrEmpty(baseFolder))
				baseFolder = Directory.GetCurrentDirectory();

			Dictionary<string, XmlElement> ids = new Dictionary<string, XmlElement>(StringComparer.Ordinal);
			foreach (XmlElement e in Descendants(root))
			{
				string id = e.GetAttribute("id");
				if (!string.IsNullOrEmpty(id) && !ids.ContainsKey(id))
					ids.Add(id, e);
			}

			MeshFileInfo info = new MeshFileInfo();
			info.Units = ReadUnits(root);
			info.Size = ReadSize(root, ids);
			info.PolygonCount = Descendants(root)
				.Where(e => e.LocalName == "triangles" || e.LocalName == "polylist" || e.LocalName == "polygons")
				.Sum(e => ParseInt(e.GetAttribute("count")));
			info.FrameCount = ReadFrameCount(root, ids);
			info.Dependencies = ReadDependencies(root, baseFolder);
			return info;
		}

		// -- parts ------------------------------------------------------------------------

		private static UnitType ReadUnits(XmlElement root)
		{
			XmlElement asset = Children(root, "asset").FirstOrDefault();
			XmlElement unit = asset == null ? null : Children(asset, "unit").FirstOrDefault();
			if (unit == null)
				return UnitType.Meters;

			double meter;
			if (double.TryParse(unit.GetAttribute("meter"), NumberStyles.Float, CultureInfo.InvariantCulture, out meter) && meter > 0)
			{
				if (Near(meter, 0.001)) return UnitType.Millimeters;
				if (Near(meter, 0.01)) return UnitType.Centimeters;
				if (Near(meter, 1)) return UnitType.Meters;
				if (Near(meter, 0.0254)) return UnitType.Inches;
				if (Near(meter, 0.3048)) return UnitType.Feet;
			}
			switch ((unit.GetAttribute("name") ?? string.Empty).Trim().ToLowerInvariant())
			{
			case "millimeter": case "millimeters": case "millimetre": case "mm": return UnitType.Millimeters;
			case "centimeter": case "centimeters": case "centimetre": case "cm": return UnitType.Centimeters;
			case "meter": case "meters": case "metre": case "m": return UnitType.Meters;
			case "inch": case "inches": case "in": return UnitType.Inches;
			case "foot": case "feet": case "ft": return UnitType.Feet;
			}
			return UnitType.None;
		}

		private static Vector ReadSize(XmlElement root, Dictionary<string, XmlElement> ids)
		{
			double[] min = { double.MaxValue, double.MaxValue, double.MaxValue };
			double[] max = { double.MinValue, double.MinValue, double.MinValue };
			bool any = false;

			foreach (XmlElement mesh in Descendants(root).Where(e => e.LocalName == "mesh" && e.ParentNode is XmlElement && ((XmlElement)e.ParentNode).LocalName == "geometry"))
			{
				XmlElement source = null;
				foreach (XmlElement vertices in Children(mesh, "vertices"))
				{
					XmlElement input = Children(vertices, "input").FirstOrDefault(i => i.GetAttribute("semantic") == "POSITION");
					if (input != null)
						source = Resolve(ids, input.GetAttribute("source"));
					if (source != null)
						break;
				}
				if (source == null)
				{
					source = Children(mesh, "source").FirstOrDefault(s =>
					{
						XmlElement acc = Accessor(s);
						return acc != null && ParseInt(acc.GetAttribute("stride"), 1) == 3;
					});
				}
				if (source == null)
					continue;

				XmlElement array = Children(source, "float_array").FirstOrDefault();
				if (array == null)
					continue;
				double[] values = ParseFloats(array.InnerText);
				XmlElement accessor = Accessor(source);
				int stride = accessor == null ? 3 : ParseInt(accessor.GetAttribute("stride"), 1);
				int offset = accessor == null ? 0 : ParseInt(accessor.GetAttribute("offset"), 0);
				int count = accessor == null ? values.Length / 3 : ParseInt(accessor.GetAttribute("count"), values.Length / Math.Max(stride, 1));
				if (stride < 3)
					continue;
				for (int i = 0; i < count; i++)
				{
					int at = offset + i * stride;
					if (at + 2 >= values.Length)
						break;
					for (int axis = 0; axis < 3; axis++)
					{
						double v = values[at + axis];
						if (v < min[axis]) min[axis] = v;
						if (v > max[axis]) max[axis] = v;
					}
					any = true;
				}
			}
			if (!any)
				return new Vector();
			return new Vector { X = max[0] - min[0], Y = max[1] - min[1], Z = max[2] - min[2] };
		}

		private static int ReadFrameCount(XmlElement root, Dictionary<string, XmlElement> ids)
		{
			int frames = 0;
			foreach (XmlElement library in Children(root, "library_animations"))
			{
				foreach (XmlElement sampler in Descendants(library).Where(e => e.LocalName == "sampler"))
				{
					foreach (XmlElement input in Children(sampler, "input").Where(i => i.GetAttribute("semantic") == "INPUT"))
					{
						XmlElement source = Resolve(ids, input.GetAttribute("source"));
						if (source == null)
							continue;
						XmlElement accessor = Accessor(source);
						int count;
						if (accessor != null && accessor.HasAttribute("count"))
						{
							count = ParseInt(accessor.GetAttribute("count"));
						}
						else
						{
							XmlElement array = Children(source, "float_array").FirstOrDefault();
							int stride = accessor == null ? 1 : Math.Max(ParseInt(accessor.GetAttribute("stride"), 1), 1);
							count = array == null ? 0 : ParseInt(array.GetAttribute("count")) / stride;
						}
						frames = Math.Max(frames, count);
					}
				}
			}
			return frames;
		}

		private static List<string> ReadDependencies(XmlElement root, string baseFolder)
		{
			List<string> result = new List<string>();
			string dir = baseFolder.Replace('\\', '/').TrimEnd('/');
			foreach (XmlElement library in Children(root, "library_images"))
			{
				foreach (XmlElement image in Children(library, "image"))
				{
					XmlElement init = Children(image, "init_from").FirstOrDefault();
					if (init == null)
						continue;
					XmlElement reference = Children(init, "ref").FirstOrDefault();
					string name = (reference != null ? reference.InnerText : init.InnerText).Trim();
					string path = ResolveImagePath(name, baseFolder, dir);
					if (path != null && File.Exists(path) && !result.Contains(path, StringComparer.OrdinalIgnoreCase))
						result.Add(path);
				}
			}
			return result;
		}

		private static string ResolveImagePath(string name, string baseFolder, string dir)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (name.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
			{
				// "file:///C:/x.png" -> "C:/x.png", "file:///home/x.png" -> "/home/x.png".
				name = name.Substring(8);
				if (!(name.Length >= 2 && name[1] == ':'))
					name = "/" + name;
			}
			else if (name.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				name = name.Substring(7);
			else if (name.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				name = name.Substring(5);
			try
			{
				name = Uri.UnescapeDataString(name);
			}
			catch (UriFormatException)
			{
			}
			name = name.Replace('\\', '/');
			if (name.Length == 0)
				return null;

			bool rooted = name.StartsWith("/") || (name.Length >= 2 && name[1] == ':');
			if (rooted)
				return name;
			while (name.StartsWith("./"))
				name = name.Substring(2);
			if (name.Split('/').Contains(".."))
				return Path.GetFullPath(Path.Combine(baseFolder, name.Replace('/', Path.DirectorySeparatorChar))).Replace('\\', '/');
			return dir + "/" + name;
		}

		// -- helpers ----------------------------------------------------------------------

		private static bool Near(double value, double target)
		{
			return Math.Abs(value - target) <= target * 1e-6;
		}

		private static IEnumerable<XmlElement> Children(XmlElement parent, string localName)
		{
			return parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == localName);
		}

		private static IEnumerable<XmlElement> Descendants(XmlElement parent)
		{
			return parent.GetElementsByTagName("*").OfType<XmlElement>();
		}

		private static XmlElement Accessor(XmlElement source)
		{
			XmlElement technique = Children(source, "technique_common").FirstOrDefault();
			return technique == null ? null : Children(technique, "accessor").FirstOrDefault();
		}

		private static XmlElement Resolve(Dictionary<string, XmlElement> ids, string url)
		{
			if (string.IsNullOrEmpty(url))
				return null;
			string id = url.StartsWith("#") ? url.Substring(1) : url;
			XmlElement e;
			return ids.TryGetValue(id, out e) ? e : null;
		}

		private static int ParseInt(string s, int defaultValue = 0)
		{
			int value;
			return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		private static double[] ParseFloats(string text)
		{
			string[] parts = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			double[] values = new double[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
			return values;
		}
	}
}
