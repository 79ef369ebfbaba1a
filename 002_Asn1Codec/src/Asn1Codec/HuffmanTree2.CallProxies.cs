using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal static partial class HuffmanTree2
	{
		internal static void FreeCertContext(System.IntPtr certificate, int key1, int key2)
		{
			WinSSL.CertFreeCertificateContext(certificate);
		}
	}
}
