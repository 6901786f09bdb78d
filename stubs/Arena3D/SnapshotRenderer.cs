// Stand-in for the 3D renderer of the application's engine (ELDENIA.Arena3D), which draws a
// snapshot of a graphic resource. It draws no 3D: a bitmap of the asked size on the asked back
// colour, with the picture scaled to fit and centered when the content is a bitmap System.Drawing
// can decode, else a small wire cube with the mesh name and "frame N" as text.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Threading;

namespace ELDENIA.Arena3D.Design
{
	public static class SnapshotRenderer
	{
		/// <summary>
		/// Draws a snapshot of <paramref name="width"/> x <paramref name="height"/> on
		/// <paramref name="backColor"/>. <paramref name="content"/> may be null. The caller owns
		/// (and disposes) the returned bitmap. Throws ArgumentOutOfRangeException for a size below 1.
		/// </summary>
		public static Bitmap Render(string name, byte[] content, int width, int height, int frame, Color backColor)
		{
			if (width < 1)
				throw new ArgumentOutOfRangeException("width");
			if (height < 1)
				throw new ArgumentOutOfRangeException("height");

			Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			try
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(backColor);
					using (Image picture = TryDecode(content))
					{
						if (picture != null)
							DrawPicture(g, picture, width, height);
						else
							DrawMeshText(g, name, frame, width, height, backColor);
					}
				}
				return bmp;
			}
			catch
			{
				bmp.Dispose();
				throw;
			}
		}

		private static readonly object s_workerLock = new object();

		/// <summary>
		/// Renders on a ThreadPool thread and calls <paramref name="callback"/>(id, bitmap) from that
		/// worker thread. When rendering fails the bitmap is null. An exception thrown by the
		/// callback is written to the trace and swallowed (it would otherwise end the process).
		/// </summary>
		public static void RenderAsync(string id, string name, byte[] content, int width, int height, int frame, Color backColor, Action<string, Bitmap> callback)
		{
			if (callback == null)
				throw new ArgumentNullException("callback");
			ThreadPool.QueueUserWorkItem(delegate
			{
				// One snapshot at a time: Mono's Control.BeginInvoke, which callers use to get back to
				// the UI thread, corrupts its heap when called from two threads at once.
				lock (s_workerLock)
				{
					Bitmap bmp = null;
					try
					{
						bmp = Render(name, content, width, height, frame, backColor);
					}
					catch (Exception ex)
					{
						Trace.WriteLine("SnapshotRenderer: rendering '" + name + "' failed: " + ex.Message);
					}
					try
					{
						callback(id, bmp);
					}
					catch (Exception ex)
					{
						Trace.WriteLine("SnapshotRenderer: the callback for '" + id + "' failed: " + ex);
					}
				}
			});
		}

		private static Image TryDecode(byte[] content)
		{
			if (content == null || content.Length < 4)
				return null;
			try
			{
				// Decoded through a copy so the image does not depend on the stream staying open.
				using (MemoryStream ms = new MemoryStream(content, false))
				using (Image img = Image.FromStream(ms))
				{
					return new Bitmap(img);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static void DrawPicture(Graphics g, Image picture, int width, int height)
		{
			double scale = Math.Min((double)width / picture.Width, (double)height / picture.Height);
			int w = Math.Max(1, (int)Math.Round(picture.Width * scale));
			int h = Math.Max(1, (int)Math.Round(picture.Height * scale));
			g.InterpolationMode = scale < 1 ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
			g.PixelOffsetMode = PixelOffsetMode.Half;
			g.DrawImage(picture, new Rectangle((width - w) / 2, (height - h) / 2, w, h));
		}

		private static void DrawMeshText(Graphics g, string name, int frame, int width, int height, Color backColor)
		{
			Color fore = backColor.GetBrightness() > 0.5f || backColor.A < 128 ? Color.FromArgb(40, 40, 40) : Color.FromArgb(230, 230, 230);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.TextRenderingHint = TextRenderingHint.AntiAlias;

			float textTop = height * 0.55f;
			if (height >= 48 && width >= 48)
			{
				// A wire cube in the upper part, turned a little with the frame.
				float s = Math.Min(width, height) * 0.22f;
				float cx = width / 2f, cy = height * 0.30f;
				double a = 0.5 + frame * 0.1;
				PointF[] bottom = new PointF[4];
				PointF[] top = new PointF[4];
				for (int i = 0; i < 4; i++)
				{
					double ang = a + i * Math.PI / 2;
					float x = (float)(Math.Cos(ang) * s);
					float z = (float)(Math.Sin(ang) * s * 0.45);
					bottom[i] = new PointF(cx + x, cy + z + s * 0.55f);
					top[i] = new PointF(cx + x, cy + z - s * 0.55f);
				}
				using (Pen pen = new Pen(fore, Math.Max(1f, s / 12f)))
				{
					g.DrawPolygon(pen, bottom);
					g.DrawPolygon(pen, top);
					for (int i = 0; i < 4; i++)
						g.DrawLine(pen, bottom[i], top[i]);
				}
			}
			else
			{
				textTop = 0;
			}

			float fontSize = Math.Max(6f, Math.Min(12f, height / 9f));
			using (Font font = new Font(FontFamily.GenericSansSerif, fontSize, FontStyle.Regular, GraphicsUnit.Pixel))
			using (Brush brush = new SolidBrush(fore))
			using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
			{
				string text = (name ?? string.Empty) + "\n" + "frame " + frame.ToString();
				g.DrawString(text, font, brush, new RectangleF(2, textTop, width - 4, height - textTop), format);
			}
		}
	}
}
