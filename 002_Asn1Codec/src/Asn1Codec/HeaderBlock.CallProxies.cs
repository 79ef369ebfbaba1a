using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal partial class HeaderBlock
	{
		/// <summary>Builds a TLS alert (warning or fatal) with the given code to send.</summary>
		internal static int A<T0, T1>(ref SecBuffer output, T0 credentials, T1 context, uint requirements, bool server, bool fatal, uint code, char key1, char key2) where T0 : SecHandle where T1 : SecHandle
		{
			return SchannelHelper.SendAlert(ref output, credentials, context, requirements, server, fatal, code);
		}
	}
}
