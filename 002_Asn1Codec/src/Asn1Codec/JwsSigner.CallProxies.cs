using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class JwsSigner
	{
		/// <summary>Call proxy: opens the certificate store.</summary>
		internal static void s<T0>(T0 store, OpenFlags flags, char key1, int key2)
		{
			((X509Store)(object)store).Open(flags);
		}
	}
}
