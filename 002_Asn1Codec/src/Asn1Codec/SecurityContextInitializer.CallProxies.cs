using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal static partial class SecurityContextInitializer
	{
		/// <summary>A client handshake step (InitializeSecurityContext) with optional input data of the given buffer type.</summary>
		internal static int N<T0, T1>(T1 credentials, T0 targetName, uint requirements, ref uint attributes, ref ulong expiry, ref T1 context, byte[] input, uint inputType, ref SecBuffer output, int key1, int key2) where T0 : class where T1 : SecHandle
		{
			SecHandle handle = context;
			int result = SchannelHelper.InitializeClientContext(credentials, (string)(object)targetName, requirements, ref attributes, ref expiry, ref handle, input, inputType, ref output);
			context = (T1)handle;
			return result;
		}
	}
}
