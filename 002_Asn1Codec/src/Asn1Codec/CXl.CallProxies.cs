namespace Asn1Codec
{
	internal static partial class CXl
	{
		/// <summary>The text percent-encoded as OAuth signs it (RFC 3986: only unreserved characters stay).</summary>
		internal static string e(string text)
		{
			return System.Uri.EscapeDataString(text ?? "");
		}
	}
}
