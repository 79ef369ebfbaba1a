using Asn1Codec;

namespace Asn1Codec
{ // Represents one line of a section.
	/// <summary>
	/// One line of a section, tagged with its Kind; Value holds the raw text for comments and blank
	/// lines.
	/// </summary>
	internal sealed class IniEntry
	{
		#region Constants
		public const int KeyValue = 0;		// Keypair.
		public const int Comment = 1;		// Comment.
		public const int Blank = 2;			// Blank line.
		#endregion

        #region Public Attributes
        /// <summary>
        /// Defaults to KeyValue, so every new entry must set Kind when it is a comment or blank
        /// line.
        /// </summary>
        public int Kind = 0;
		public string Value = null;
		public string Key = null;
        #endregion
	}
}
