using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class NntpSession
	{
		/// <summary>Call proxy: adds the certificate to the store.</summary>
		internal static void j<T0, T1>(T1 store, T0 certificate, int key1, int key2)
		{
			((X509Store)(object)store).Add((X509Certificate2)(object)certificate);
		}
	}
}
