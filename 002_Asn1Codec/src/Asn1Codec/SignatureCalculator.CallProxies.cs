using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class SignatureCalculator
	{
		/// <summary>The peer's certificate context of the security context.</summary>
		internal static int QueryContext<T0>(T0 context, ref System.IntPtr certificate, int key1, char key2) where T0 : SecHandle
		{
			return SchannelHelper.QueryCertificate(context, ref certificate);
		}
	}
}
