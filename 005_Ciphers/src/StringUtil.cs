using System.Security;

namespace Ciphers
{
	/// <summary>
	/// Text helpers the feed writers, formatters and script keywords call.
	/// </summary>
	internal static partial class StringUtil
	{
		internal static bool IsNullOrEmpty(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		// the parts of text between any of the separator characters, trimmed, empty ones dropped (as
		// 006's ByteUtils.SplitTokens splits); null gives an empty list
		internal static ObjectList SplitTokens(string text, string separators)
		{
			ObjectList parts = new ObjectList();
			if (text == null)
				return parts;
			foreach (string part in text.Split(separators.ToCharArray()))
			{
				string value = part.Trim();
				if (value.Length > 0)
					parts.Add(value);
			}
			return parts;
		}

		// the keys of a table, as the item and writer code walks them
		internal static ListEnumerator GetContextItem(ArgumentTable table)
		{
			return table.GetKeys();
		}

		// whether text starts with prefix; null text never does
		internal static bool HasPrefix(string text, string prefix)
		{
			return text != null && text.StartsWith(prefix, System.StringComparison.Ordinal);
		}

		// <, >, ", ' and & as their XML entities (the set XmlFormatHandler.EscapeXml encodes); null stays null
		internal static string EscapeXml(string value)
		{
			return SecurityElement.Escape(value);
		}
	}
}
