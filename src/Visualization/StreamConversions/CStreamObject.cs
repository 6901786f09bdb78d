using System.IO;

namespace ELDENIA.Arena.UI.Visualization.StreamConversions
{
	/// <summary>
	/// The content of a graphic resource with its name, handed to the snapshot maker and to image
	/// decoding.
	/// </summary>
	public class CStreamObject
	{
		private readonly byte[] m_data;

		public CStreamObject(string name, byte[] data)
		{
			Name = name;
			m_data = data;
		}

		public string Name { get; private set; }

		/// <summary>True when there is content; an application resource has none.</summary>
		public bool HasData { get { return m_data != null && m_data.Length > 0; } }

		/// <summary>A new read-only stream over the content on every call.</summary>
		public Stream StreamData { get { return new MemoryStream(m_data ?? new byte[0], false); } }

		public byte[] ToArray() { return m_data; }
	}
}
