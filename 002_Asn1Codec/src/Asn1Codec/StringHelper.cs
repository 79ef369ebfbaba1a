using System;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>The text helpers of the XML cache RssXmlCache.</summary>
	internal static class StringHelper
	{
		internal static bool IsNullOrEmpty(string text) { return string.IsNullOrEmpty(text); }

		internal static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		internal static string TrimText(string text) { return text == null ? "" : text.Trim(); }

		/// <summary>The text trimmed, with its line breaks made spaces when asked.</summary>
		internal static string CleanText(string text, bool joinLines)
		{
			text = TrimText(text);
			return joinLines ? text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ') : text;
		}

		internal static string[] Split(string text, char separator) { return (text ?? "").Split(separator); }

		internal static bool ParseBool(string text, bool fallback)
		{
			bool value;
			return bool.TryParse((text ?? "").Trim(), out value) ? value : fallback;
		}

		/// <summary>The column name of a selector: its path without the leading slashes, '/' and '@' made '_'.</summary>
		internal static string ToKeyName(string path)
		{
			return (path ?? "").TrimStart('/').Replace("/@", "_").Replace('/', '_').Replace('@', '_');
		}

		/// <summary>The bytes of a file, found through the context's path mapping.</summary>
		internal static byte[] ReadInputBytes(MIRORELContext context, string path)
		{
			return System.IO.File.ReadAllBytes(context != null ? context.MapPath(path) : path);
		}
	}
}
