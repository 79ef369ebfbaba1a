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

		// <, >, ", ' and & as their XML entities (the set XmlFormatHandler.EscapeXml encodes); null stays null
		internal static string EscapeXml(string value)
		{
			return SecurityElement.Escape(value);
		}
	}
}
