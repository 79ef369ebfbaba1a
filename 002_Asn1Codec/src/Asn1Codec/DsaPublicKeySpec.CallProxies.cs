using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class DsaPublicKeySpec
	{
		/// <summary>A handshake step on the received bytes from start to end (InitializeSecurityContext or AcceptSecurityContext).</summary>
		internal static int GetSecurityContext<T0>(byte[] data, SecBuffer[] input, uint requirements, T0 credentials, bool server, int end, int start, ref SecBuffer output, ref T0 context, ref uint attributes, ref ulong expiry, char key1, char key2) where T0 : SecHandle
		{
			SecHandle handle = context;
			int result = SchannelHelper.StepHandshake(data, input, requirements, credentials, server, end, start, ref output, ref handle, ref attributes, ref expiry);
			context = (T0)handle;
			return result;
		}
	}
}
