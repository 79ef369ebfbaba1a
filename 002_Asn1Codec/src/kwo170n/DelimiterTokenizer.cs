/*
 * Splits a text into pieces at each occurrence of a separator string. Each call to T resumes one
 * position past where the previous piece ended, and v returns what lies after the last end.
 */
namespace kwo170n
{
	internal sealed class DelimiterTokenizer
	{
		/// <summary>Token indicating end of string.</summary>
		public const string h = "";
		private string separator;
		private int start;
		/// <summary>
		/// Starts at -1 so that the first call to T begins at index 0.
		/// </summary>
		private int end = -1;
		private EdY.SharedText source = new EdY.SharedText();
		internal DelimiterTokenizer(string text, string delimiter)
		{
			this.source.F = (text != null) ? text : "";
			this.separator = (delimiter != null) ? delimiter : "";
		}
		internal string T()
		{
			this.start = this.end + 1;
			if (this.start < aR.h<string>(this.source.F, '\u03FB', '\u039E'))
			{
				this.end = EZn.y<string, string>(this.source.F, this.separator, this.start, 454, 437);
				// When no further separator is found, the piece runs to the same aR.h bound that
				// is checked above.
				if (this.end == -1)
				{
					this.end = aR.h<string>(this.source.F, '\u02FE', '\u029B');
				}
				return TextByteUtil.Sk(this.source.F, this.start, this.end);
			}
			return "";
		}
		internal string v()
		{
			if (this.end + 1 < aR.h<string>(this.source.F, '\u0178', '\u011D'))
			{
				return TextByteUtil.BI(this.source.F, this.end + 1);
			}
			return "";
		}
	}
}
