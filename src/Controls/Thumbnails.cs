namespace ELDENIA.Arena.UI.Controls {
	using System;

	/// <summary>
	/// Helpers for the thumbnail drag data.
	/// </summary>
	public static class Thumbnails {

		/// <summary>Drag data format of a thumbnail; the data is ThumbInfo.ToXml() text.</summary>
		internal const string DATA_FORMAT = "Coliseum:ThumbInfo:1.0";

		/// <summary>
		/// Name of the dragged thumbnail's source file: for a disk file (_PROJECT) the file name of
		/// its path, otherwise the thumb's Name. Null for null or invalid XML.
		/// </summary>
		public static string GetSourceFileName(string xmlThumbInfo) {
			ThumbInfo ti = ThumbInfo.FromXml( xmlThumbInfo );
			if( ti == null ) {
				return null;
			}
			if( ti.Tag == ThumbInfo._PROJECT ) {
				// Both separators are accepted, so Windows paths work under Mono as well.
				int index = ti.FileID.LastIndexOfAny( new char[] { '\\', '/' } );
				return ti.FileID.Substring( index + 1 );
			}
			return ti.Name;
		}
	}
}
