using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class WriterScope
	{
		/// <summary>Call proxy: the certificate's private key.</summary>
		internal static AsymmetricAlgorithm GetPrivateKey<T0>(T0 certificate, int key1, int key2) where T0 : X509Certificate2
		{
			return certificate.PrivateKey;
		}
	}
}
