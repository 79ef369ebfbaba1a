using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace EvdeFen.Functions
{
	public partial class TAN
	{
		/// <summary>The DER encoding of a certificate context.</summary>
		internal static byte[] GetDerEncoded(System.IntPtr certificate, int key1, int key2)
		{
			return CertificateHelper.GetEncodedCertificate(certificate);
		}
	}
}
