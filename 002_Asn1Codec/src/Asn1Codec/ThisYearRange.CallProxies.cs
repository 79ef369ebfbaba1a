using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class ThisYearRange
	{
		/// <summary>Call proxy: the certificate's public key.</summary>
		internal static PublicKey GetPublicKey<T0>(T0 certificate, int key1, int key2) where T0 : X509Certificate2
		{
			return certificate.PublicKey;
		}
	}
}
