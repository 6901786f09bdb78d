namespace ELDENIA.Arena.UI.Controls {
	using System;
	using System.IO;
	using System.Xml;

	/// <summary>
	/// One thumbnail: the shown name and tooltip, and where the source is found (Tag tells how
	/// FileID is read).
	/// </summary>
	public class ThumbInfo {

		/// <summary>A file on disk; FileID is its full path.</summary>
		public const string _PROJECT = "E";
		/// <summary>A resource file of the open project; FileID is the ResourceFile ID.</summary>
		public const string _RESOURCE = "R";
		/// <summary>A scene node state; FileID is the state ID.</summary>
		public const string _SCENENODE = "S";
		/// <summary>A library folder; FileID is "library path|folder ID|folder name".</summary>
		public const string _LIBRARYFOLDER = "L";
		/// <summary>A library resource; FileID is "library path|resource ID".</summary>
		public const string _LIBRARYRESOURCE = "B";

		const string XML_ELEMENT = "ThumbInfo";
		const string XML_NAME = "Name";
		const string XML_FILEID = "FileID";
		const string XML_TAG = "Tag";
		const string XML_TOOLTIP = "ToolTip";

		public ThumbInfo(string name, string fileID, string tag, string tooltip) {
			this.Name = name;
			this.FileID = fileID;
			this.Tag = tag;
			this.ToolTip = tooltip;
		}

		/// <summary>Text shown under the picture; for files and resources the name with extension.</summary>
		public string Name { get; }

		/// <summary>Identifies the source; its form depends on Tag.</summary>
		public string FileID { get; }

		/// <summary>One of the _PROJECT, _RESOURCE, _SCENENODE, _LIBRARYFOLDER, _LIBRARYRESOURCE values.</summary>
		public string Tag { get; }

		/// <summary>Tooltip text, may be null.</summary>
		public string ToolTip { get; }

		/// <summary>
		/// One element with attributes, e.g. &lt;ThumbInfo Name="a.png" FileID="C:\a.png" Tag="E"
		/// ToolTip="..." /&gt;; null values are left out. Line breaks survive as character references.
		/// </summary>
		public string ToXml() {
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			settings.NewLineHandling = NewLineHandling.Entitize;
			using( StringWriter sw = new StringWriter() ) {
				using( XmlWriter writer = XmlWriter.Create( sw, settings ) ) {
					writer.WriteStartElement( XML_ELEMENT );
					WriteAttribute( writer, XML_NAME, this.Name );
					WriteAttribute( writer, XML_FILEID, this.FileID );
					WriteAttribute( writer, XML_TAG, this.Tag );
					WriteAttribute( writer, XML_TOOLTIP, this.ToolTip );
					writer.WriteEndElement();
				}
				return sw.ToString();
			}
		}

		/// <summary>
		/// Reads the text written by ToXml; returns null for null, malformed XML, another root
		/// element, or a missing FileID or Tag.
		/// </summary>
		public static ThumbInfo FromXml(string xml) {
			if( string.IsNullOrEmpty(xml) ) {
				return null;
			}
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			try {
				using( XmlReader reader = XmlReader.Create( new StringReader(xml), settings ) ) {
					if( reader.MoveToContent() != XmlNodeType.Element || reader.LocalName != XML_ELEMENT ) {
						return null;
					}
					string fileID = reader.GetAttribute( XML_FILEID );
					string tag = reader.GetAttribute( XML_TAG );
					if( fileID == null || tag == null ) {
						return null;
					}
					return new ThumbInfo( reader.GetAttribute(XML_NAME), fileID, tag, reader.GetAttribute(XML_TOOLTIP) );
				}
			} catch( XmlException ) {
				return null;
			}
		}

		static void WriteAttribute(XmlWriter writer, string name, string value) {
			if( value != null ) {
				writer.WriteAttributeString( name, value );
			}
		}
	}
}
