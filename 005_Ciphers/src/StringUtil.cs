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

		// An attribute name taken apart (prefix:name#index, a leading '@' for a meta name, '*' for a
		// wildcard) by 002's Utilities2.ParseEndpointWith, held the way the Ciphers items read it:
		// Owner the name, Source the prefix, Text the whole name, Key the index text, IsClosed an
		// index given, IsOpen a wildcard, HasValue a meta name. Null when the name does not parse.
		internal static ParseState ParseRouteWithCase(string name, bool caseSensitive)
		{
			Asn1Codec.ParseState parsed = Asn1Codec.Utilities2.ParseEndpointWith(name, caseSensitive);
			if (parsed == null)
				return null;
			ParseState state = new ParseState();
			state.Owner = parsed.Source;
			state.Source = parsed.Target;
			state.Text = parsed.Label;
			state.Key = parsed.Caption;
			state.Position = parsed.Position;
			state.HasValue = parsed.IsOpen;
			state.IsOpen = parsed.IsReadOnly;
			state.IsClosed = parsed.IsRequired;
			return state;
		}

		internal static ParseState ParseRoute(string name)
		{
			return ParseRouteWithCase(name, false);
		}

		// an item name in the form the engine keeps (002's Utilities2.ToItemName)
		internal static string ToItemName(string name)
		{
			return Asn1Codec.Utilities2.ToItemName(name);
		}

		// an annotation key in the form items store it (002's Utilities2.ToLowerLetters, as 002's
		// FeedElement stores its entries)
		internal static string ToIdentifier(string key)
		{
			return Asn1Codec.Utilities2.ToLowerLetters(key);
		}

		// the two texts equal ignoring case, null only equal to null (002's Utilities2.IsSameText)
		internal static bool AreEqualNormalized(string first, string second)
		{
			return Asn1Codec.Utilities2.IsSameText(first, second);
		}

		// the integer text gives, 0 when it is not one (002's Utilities2.ParseIntOrZero)
		internal static int ParseIntOrZero(string text)
		{
			return Asn1Codec.Utilities2.ParseIntOrZero(text);
		}

		// the file name part of a path, a virtual path mapped first (002's Utilities2.GetFileNameOnly)
		internal static string GetFileName(string path)
		{
			return Asn1Codec.Utilities2.GetFileNameOnly(path);
		}

		// backslashes as forward slashes (002's Utilities2.NormalizeSlashes)
		internal static string NormalizeSeparators(string path)
		{
			return Asn1Codec.Utilities2.NormalizeSlashes(path);
		}

		// the two texts equal, or both null
		internal static bool EqualsOrBothNull(string first, string second)
		{
			return string.Equals(first, second);
		}

		// a path made absolute: an app-relative one mapped by the web host, a relative one against the
		// application folder (002's Utilities2.ResolveFullPath)
		internal static string ResolveAppPath(string path)
		{
			return Asn1Codec.Utilities2.ResolveFullPath(path);
		}

		// the current time as the feeds write it, yyyy-MM-ddTHH:mm:ss with the offset (002's
		// Utilities2.GetIsoTimestamp)
		internal static string GetTimestamp()
		{
			return Asn1Codec.Utilities2.GetIsoTimestamp();
		}

		// a URL without its query (002's Utilities2.TrimAfterQuestion)
		internal static string StripQueryString(string url)
		{
			return Asn1Codec.Utilities2.TrimAfterQuestion(url);
		}

		// the text with each of the given characters escaped by the escape character (002's
		// Utilities2.ReplaceChars)
		internal static string StripChars(string text, char[] chars, char escape)
		{
			return Asn1Codec.Utilities2.ReplaceChars(text, chars, escape);
		}

		// the text in lower case, as names are compared when case does not count (002's
		// Utilities2.ToComparableText)
		internal static string ReadText(string text)
		{
			return Asn1Codec.Utilities2.ToComparableText(text);
		}

		// a file name joined to a directory (002's Utilities2.CombinePath)
		internal static string ResolvePath(string directory, string name)
		{
			return Asn1Codec.Utilities2.CombinePath(directory, name);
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
