/*
 * Caches rendered preview images of one mesh, with one slot per camera view and preview size pair.
 * The indexer fills slots lazily by rendering through the supplied creation delegate. ResetImages
 * disposes and empties them whenever the mesh is replaced. The frame selection flags decide
 * whether the animation's start or end frame is rendered.
 */
using System;
using System.Drawing;

using ELDENIA.ADK.UI;
using ELDENIA.Arena;
using ELDENIA.Arena.UI.Services.Visualization;
using ELDENIA.Arena3D.Design;
using ELDENIA.Arena.UI.Visualization;

namespace ELDENIA.Arena.UI.Visualization
{
	public class ImageCacheItem
	{
		private bool m_IsFrameBeginSelected;
		CreatePreviewImageCommand m_createCommand;
		private Image[,] m_Images;
		private Mesh m_Mesh;

		private int m_DimCameraType;
		private int m_DimImageSize;

		public ImageCacheItem(Mesh mesh, CreatePreviewImageCommand createCommand)
		{
			if (mesh == null)
				throw new NullReferenceException();

			m_Mesh = mesh;
			m_createCommand = createCommand;
			m_IsFrameBeginSelected = true;

			InitImagesArray();
		}
		
		/// <summary>
		/// The array dimensions are the member counts of the two enums, so the indexer relies on
		/// their values running from zero without gaps.
		/// </summary>
		private void InitImagesArray()
		{
			m_DimCameraType = Enum.GetValues(typeof(CameraViewType)).Length;
			m_DimImageSize = Enum.GetValues(typeof(PreviewImageSizeType)).Length;

			m_Images = new Image[m_DimCameraType, m_DimImageSize];
		}

		private int CurrentFrame
		{
			// Frame 0 is used when there is no animation; otherwise the start frame while
			// FrameBeginSelected is true, else the end frame.
			get { return m_Mesh.Animation == null ? 0 : m_IsFrameBeginSelected ? m_Mesh.Animation.StartFrame : m_Mesh.Animation.EndFrame; }
		}

		public Mesh Mesh
		{
			get { return m_Mesh; }
			set
			{
				if (value == null)
					throw new NullReferenceException();

				m_Mesh = value;
				ResetImages();
			}
		}

		public void ResetImages()
		{
			for (int i = 0; i < m_DimCameraType; i++)
			{
				for (int j = 0; j < m_DimImageSize; j++)
				{
					if (m_Images[i, j] != null)
					{
						m_Images[i, j].Dispose();
						m_Images[i, j] = null;
					}
				}
			}
		}

		public Image this[CameraViewType orientation, PreviewImageSizeType size, Color backColor]
		{
			get
			{
				int orientIndex = (int)orientation;
				int sizeIndex = (int)size;
				// The cache key is only orientation and size: a stored image is returned whatever
				// backColor or frame is asked for later, until ResetImages runs.
				Image _image = m_Images[orientIndex, sizeIndex];

				if (_image == null)
				{
					try
					{
						var modelFile = GraphicResourceProvider.GetResourceFileStream(m_Mesh.ResourceFile);
						int imageSize = GraphicResourceProvider.GetSize(size);
						var position = new Vector() { X = -m_Mesh.Position.X, Y = -m_Mesh.Position.Y, Z = m_Mesh.Position.Z };
						_image = m_createCommand(modelFile, position, m_Mesh.Rotation, imageSize,
																imageSize, CurrentFrame, m_Mesh.Scale,
																orientation, backColor, isTransparentBackground: true);
					}
					catch(Exception ex)
					{
						CReports.ReportError(ex);
					}
					// After a failed render null is stored, so the next access tries again.
					m_Images[orientIndex, sizeIndex] = _image;
				}
				return _image;
			}
		}

		public bool FrameBeginSelected
		{
			get { return m_IsFrameBeginSelected; }
			set
			{
				m_IsFrameBeginSelected = value;
			}
		}

		public bool FrameEndSelected
		{
			get { return !m_IsFrameBeginSelected; }
			set
			{
				m_IsFrameBeginSelected = !value;
			}
		}
	}
}
