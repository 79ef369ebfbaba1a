namespace Asn1Codec
{
	internal sealed partial class NntpSession
	{
		/// <summary>Call proxy: whether the character is an ASCII letter or digit.</summary>
		internal static bool IsAlphanumericAt(char c, int key1, int key2)
		{
			return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
		}
	}
}
