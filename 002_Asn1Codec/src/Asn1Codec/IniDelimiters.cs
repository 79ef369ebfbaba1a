using Asn1Codec;

namespace Asn1Codec
{
	/// <summary>
	/// Delimiters of the INI file format: section brackets, comment markers
	/// and the separators between a key and its value.
	/// </summary>
	internal sealed class IniDelimiters
	{

		#region Constants

		/// <summary>
		/// Escape quotes any key or value that holds a comment marker or separator, so it reads
		/// back unchanged.
		/// </summary>
		public const string SectionOpen = "[";
		public const string SectionClose = "]";
		public const string CommentSemicolon = ";";
		public const string CommentHash = "#";

        public const char EqualsSign = '=';
		public const char ColonSign = ':';

		#endregion
	}
}
