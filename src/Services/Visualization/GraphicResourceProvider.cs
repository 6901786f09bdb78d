using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ELDENIA.ADK.UI;
using ELDENIA.ADK.UI.BusinessClasses;
using ELDENIA.ADK.UI.Services;
using ELDENIA.Arena3D.Design;
using ELDENIA.Arena.UI.Controls;
using ELDENIA.Arena.UI.Visualization.StreamConversions;

namespace ELDENIA.Arena.UI.Services.Visualization
{
	/// <summary>
	/// Makes previews of meshes and bitmaps, tells resource types by file extension and turns
	/// thumbnails into resource files of the open document.
	/// </summary>
	public class GraphicResourceProvider
	{
		public static readonly string[] MESH_EXTENSIONS_SUPPORTED = { ".dae" };
		public static readonly string[] BITMAP_EXTENSIONS_SUPPORTED = { ".bmp", ".gif", ".jpg", ".jpeg", ".png", ".tif", ".tiff" };

		public static GraphicResourceProvider Instance { get; } = new GraphicResourceProvider();

		public SnapshotMaker SnapshotMaker { get; } = new SnapshotMaker();

		public static int GetSize(PreviewImageSizeType size)
		{
			switch (size)
			{
				case PreviewImageSizeType.Small: return 100;
				case PreviewImageSizeType.Medium: return 160;
				default: return 320;
			}
		}

		public static CStreamObject GetResourceFileStream(ResourceFile file)
		{
			return new CStreamObject(file.Name, file.Content);
		}

		private static bool HasExtension(string fileName, string[] extensions)
		{
			return fileName != null && extensions.Contains(Path.GetExtension(fileName).ToLower());
		}

		/// <summary>A bitmap is an Image resource; any other file, a .dae file among them, a Mesh.</summary>
		public static ResourceType GetResourceTypeByFileExtension(string fileName)
		{
			return HasExtension(fileName, BITMAP_EXTENSIONS_SUPPORTED) ? ResourceType.Image : ResourceType.Mesh;
		}

		/// <summary>How a file on disk is previewed: a .dae file as a Mesh, a bitmap as a Texture.</summary>
		public ResourceType GetFileResourceType(string fileName)
		{
			if (HasExtension(fileName, MESH_EXTENSIONS_SUPPORTED))
				return ResourceType.Mesh;
			if (HasExtension(fileName, BITMAP_EXTENSIONS_SUPPORTED))
				return ResourceType.Texture;
			throw new NotSupportedException("Unsupported file type: " + fileName);
		}

		public PreviewInfo GetPreviewInfo(string fileName, CameraViewType view, PreviewImageSizeType size, Vector position, Vector rotation, SnapshotAction action)
		{
			PreviewInfo info = new PreviewInfo { FileName = fileName };
			byte[] content = File.ReadAllBytes(fileName);
			if (HasExtension(fileName, MESH_EXTENSIONS_SUPPORTED))
			{
				MeshFileInfo mesh = MeshFileInfo.Read(content, Path.GetDirectoryName(Path.GetFullPath(fileName)));
				info.Size = mesh.Size;
				info.PolygonCount = mesh.PolygonCount;
				info.NumberOfFrames = mesh.FrameCount;
				info.Units = mesh.Units;
				info.Dependencies.AddRange(mesh.Dependencies);
			}
			else
			{
				using (Image img = Image.FromStream(new MemoryStream(content)))
				{
					info.Size = new Vector { X = img.Width, Y = img.Height };
				}
			}
			int s = GetSize(size);
			info.Thumbnail = SnapshotRenderer.Render(Path.GetFileName(fileName), content, s, s, 0, Color.LightGray);
			return info;
		}

		/// <summary>
		/// The resource file a dragged thumbnail stands for: the project resource itself, or a
		/// resource of the open document made from the file on disk or in the library (reused when
		/// the document already holds the same content). Null for any other thumbnail.
		/// </summary>
		public ResourceFile GetResourceFileFromThumbInfo(string xmlThumbInfo)
		{
			ThumbInfo ti = ThumbInfo.FromXml(xmlThumbInfo);
			if (ti == null)
				return null;
			switch (ti.Tag)
			{
				case ThumbInfo._RESOURCE:
					return CServiceManager.Instance.DocumentRoot.GetObjectByID(ti.FileID) as ResourceFile;
				case ThumbInfo._PROJECT:
					return AddDocumentResource(Path.GetFileName(ti.FileID), File.ReadAllBytes(ti.FileID), 0);
				case ThumbInfo._LIBRARYRESOURCE:
					{
						string[] ids = ti.FileID.Split('|');
						using (LibraryDocument doc = LibraryDocument.LoadDocument(ids[0], true))
						{
							LibraryResource res = doc.GetObjectByID(ids[1]) as LibraryResource;
							if (res == null)
								return null;
							MemoryStream data = new MemoryStream();
							res.Data.CopyTo(data);
							return AddDocumentResource(res.Name, data.ToArray(), res.NumberOfFrames);
						}
					}
				default:
					return null;
			}
		}

		private static ResourceFile AddDocumentResource(string name, byte[] content, int frames)
		{
			Arena3D.Design.Visualization vis = (Arena3D.Design.Visualization)((BCObjectBase)((DataAccessPort)CDataAccessServiceProvider.Instance.DocumentPort).DocumentRoot).Data;
			ResourceType type = GetResourceTypeByFileExtension(name);
			ResourceFile file = vis.Library.GraphicResources.FirstOrDefault(r => !r.IsApplicationResource && r.Type == type && r.Name == name && r.Content != null && r.Content.SequenceEqual(content));
			if (file == null)
			{
				file = new ResourceFile { Name = name, Type = type, Content = content, NumberOfFrames = frames };
				vis.Library.GraphicResources.Add(file);
				CServiceManager.Instance.DocumentRoot.Add(file);
			}
			return file;
		}
	}

	/// <summary>Hands resource content to the renderer and returns its snapshots.</summary>
	public class SnapshotMaker
	{
		/// <summary>
		/// Null for a resource without content, so the caller shows its default picture. The
		/// renderer draws on the back colour; position, rotation, scale and camera are its concern.
		/// </summary>
		public Image GetMeshSnapshot(CStreamObject resStream, Vector position, Vector rotation, int width, int height,
			int animationFrame, double scale, CameraViewType camera, Color backColor, bool isTransparentBackground)
		{
			if (!resStream.HasData)
				return null;
			return SnapshotRenderer.Render(resStream.Name, resStream.ToArray(), width, height, animationFrame, backColor);
		}

		/// <summary>Renders each file on a worker thread; the callback gets the file path as ID.</summary>
		public void GetMeshSnapshotAsync(string[] files, int width, int height, SnapshotCommandCallback callback)
		{
			foreach (string file in files)
				SnapshotRenderer.RenderAsync(file, Path.GetFileName(file), File.ReadAllBytes(file), width, height, 0, Color.LightGray,
					(id, bmp) => callback(new SnapshotCommandParameters(id, bmp)));
		}

		public void GetMeshSnapshotAsync(CStreamObject resStream, string id, int width, int height, SnapshotCommandCallback callback)
		{
			SnapshotRenderer.RenderAsync(id, resStream.Name, resStream.ToArray(), width, height, 0, Color.LightGray,
				(i, bmp) => callback(new SnapshotCommandParameters(i, bmp)));
		}
	}
}
