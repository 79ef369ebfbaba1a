using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	public abstract partial class SecureSessionBase
	{
		/// <summary>Applies the shutdown control token to the security context and gets the close_notify to send.</summary>
		internal static int ApplyControl(ref SecBuffer output, ref SecHandle context, int key1, char key2)
		{
			return SchannelHelper.SendShutdownToken(ref output, ref context);
		}
	}
}
