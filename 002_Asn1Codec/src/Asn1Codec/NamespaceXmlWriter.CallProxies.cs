using System.Security.Cryptography;

namespace Asn1Codec
{
	internal partial class NamespaceXmlWriter
	{
		/// <summary>Call proxy: the data protection API's unprotect, with the entropy and scope given.</summary>
		internal static byte[] UnprotectBytes(byte[] data, byte[] entropy, DataProtectionScope scope, int key1, int key2)
		{
			return ProtectedData.Unprotect(data, entropy, scope);
		}
	}
}
