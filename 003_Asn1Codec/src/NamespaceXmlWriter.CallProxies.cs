namespace Asn1Codec
{
	internal partial class NamespaceXmlWriter
	{
		/// <summary>Call proxy: join texts.</summary>
		internal static string JoinStrings(string[] parts, int key1, int key2)
		{
			return string.Concat(parts);
		}
	}
}
