namespace Asn1Codec
{
	/// <summary>
	/// Escapes a name for a bracketed SQL identifier.
	/// </summary>
	internal static class IdentifierEscaper
	{
		/// <summary>
		/// Doubles each closing quote in the name, so "a]b" wrapped in brackets reads [a]]b].
		/// </summary>
		internal static string Escape(string name, string open, string close)
		{
			return name == null ? null : name.Replace(close, close + close);
		}
	}
}
