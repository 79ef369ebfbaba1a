/*
 * Holds one charset's settings, set through Initialize. GetEncoding resolves the .NET Encoding
 * from encodingName on its first call and caches it for later calls.
 */
using System.Text;

namespace SqlFunctions
{
	internal class CharsetSetting
	{
		private string name;
		private string encodingName;
		private int id;
		private int maxLength;
		private System.Text.Encoding encoding;
		public System.Text.Encoding GetEncoding()
		{
			System.Text.Encoding result;
			if (this.encoding == null)
			{
				this.encoding = System.Text.Encoding.GetEncoding(this.encodingName);
			}
			result = this.encoding;
			return result;
		}
		public void Initialize(string charsetName, string charsetEncodingName, int charsetId, int charsetMaxLength)
		{
			this.name = charsetName;
			this.encodingName = charsetEncodingName;
			this.id = charsetId;
			this.maxLength = charsetMaxLength;
		}
		public bool MatchesName(string value)
		{
			bool result = value != null && StringUtil.n(value, this.name);
			return result;
		}
		/// <summary>
		/// Returns the encoding name, not the charset name that MatchesName compares against.
		/// </summary>
		public string GetCharsetName()
		{
			string result = this.encodingName;
			return result;
		}
		/// <summary>
		/// BuildColumnInfo divides column lengths by this value, so it must not be zero.
		/// </summary>
		public int GetMaxLength()
		{
			int result = this.maxLength;
			return result;
		}
	}
}
