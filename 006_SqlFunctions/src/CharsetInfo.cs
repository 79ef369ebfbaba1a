/*
 * Static table of known charsets. Each entry pairs a numeric id with a .NET Encoding, charset and
 * collation names, byte-length bounds and a description. Static fields initialize in textual
 * order, so the encoding fields must stay above Charsets; if they were moved below it, every entry
 * would capture null.
 */
using System.Text;

namespace SqlFunctions
{
	internal class CharsetInfo
	{
		private int id;
		private int minLength;
		private int maxLength;
		private string charsetName;
		private string collationName;
		private string description;
		private bool isDefault;
		private bool isCompiled;
		private string encodingName;
		private string aliasName;
		private byte[] buffer;
		private System.Text.Encoding encoding;

		/// <summary>
		/// Parameters come in a different order from the fields: minLength sits before encodingName
		/// and maxLength is last, so in the utf8 entry the first 1 is minLength and the final 3 is
		/// maxLength. bufferSize sizes a new byte array for each instance.
		/// </summary>
		private CharsetInfo(int id, System.Text.Encoding encoding, string charsetName, string collationName, bool isDefault, bool isCompiled, int minLength, string encodingName, string aliasName, int bufferSize, string description, int maxLength)
		{
			this.id = id;
			this.encoding = encoding;
			this.collationName = collationName;
			this.charsetName = charsetName;
			this.isDefault = isDefault;
			this.isCompiled = isCompiled;
			this.minLength = minLength;
			this.encodingName = encodingName;
			this.aliasName = aliasName;
			this.buffer = new byte[bufferSize];
			this.description = description;
			this.maxLength = maxLength;
		}

		public static System.Text.Encoding AsciiEncoding = System.Text.Encoding.ASCII;

		public static System.Text.Encoding UnicodeEncoding = System.Text.Encoding.Unicode;

		public static System.Text.Encoding Utf8Encoding = System.Text.Encoding.UTF8;

		public static System.Text.Encoding Iso88591Encoding = System.Text.Encoding.GetEncoding("iso-8859-1");
		public static System.Text.Encoding Latin1Encoding = System.Text.Encoding.GetEncoding("latin1");
		public static System.Text.Encoding Gb2312Encoding = System.Text.Encoding.GetEncoding("gb2312");
		/// <summary>
		/// The binary entry has no Encoding and passes null for both its encoding and alias names.
		/// </summary>
		public static System.Text.Encoding BinaryEncoding = null;

		public static CharsetInfo[] Charsets = new CharsetInfo[]{
			new CharsetInfo(33, CharsetInfo.Utf8Encoding, "utf8", "utf8_general_ci", true, true, 1, "utf-8", "utf-8", 1, "UTF-8 Unicode", 3),
			new CharsetInfo(8, CharsetInfo.Latin1Encoding, "latin1", "latin1_swedish_ci", true, true, 1, "latin1", "latin1", 1, "cp1252 West European", 1),
			new CharsetInfo(24, CharsetInfo.Gb2312Encoding, "gb2312", "gb2312_chinese_ci", true, true, 1, "gb2312", "gb2312", 1, "GB2312 Simplified Chinese", 2),
			new CharsetInfo(63, CharsetInfo.BinaryEncoding, "binary", "binary", true, true, 1, null, null, 1, "Binary", 1)
		};
	}
}
