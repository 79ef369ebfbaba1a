using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class DateLiteralRegistry
	{
		/// <summary>Call proxy: the certificate's encoded bytes.</summary>
		internal static byte[] GetRawData<T0>(T0 certificate, int key1, char key2) where T0 : X509Certificate2
		{
			return certificate.RawData;
		}
	}
}
