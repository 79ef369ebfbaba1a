/*
 * Turns a byte count given as text into a readable size in GB, MB, KB or Bytes, using steps of
 * 1024.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// FileSizeFormatter2 returns a readable, formatted size.
	/// </summary>
	internal class FileSizeFormatter2 : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([bytes])]' desc='Returns a readable, formatted size.'>";
		    info += "  <input name='bytes' desc='The optional size in bytes.'/>";
			info += "  <output desc='The formatted size.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {

			string result = "";
			double size;

			try {
				
				// double.Parse follows the current culture and throws on null or non-numeric text;
				// the catch below rewraps any such error under the name GetFileSize.
				size = double.Parse(value);
				
				// The limits are 1024 cubed, squared and once; "##.##" shows at most two decimals
				// and drops trailing zeros, so 1536 gives "1.5 KB" and 1048576 gives "1 MB".
				if (size >= 1073741824) {
					result = string.Format("{0:##.##}", (size / 1073741824)) + " GB";
				} else if (size >= 1048576) {
					result = string.Format("{0:##.##}", (size / 1048576)) + " MB";
				} else if (size >= 1024) {
					result = string.Format("{0:##.##}", (size / 1024)) + " KB";
				} else {
					// Values under 1024 are rounded to a whole number, so 512.6 gives "513 Bytes".
					result = string.Format("{0:0}", size) + " Bytes";
				}
			}
			catch(Exception ex) {
				throw new NamedException("GetFileSize", ex.Message);
			}
			
			return result;
		}
	}
}
