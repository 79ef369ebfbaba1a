using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace MelmeTro.help.odata
{
	internal sealed partial class pg_serveriistls_rst
	{
		/// <summary>The protocol, cipher and key exchange of the security context.</summary>
		internal static int QueryConnectionInfo<T0>(T0 context, ref SecPkgContext_ConnectionInfo info, int key1, char key2) where T0 : SecHandle
		{
			return SchannelHelper.QueryConnectionInfo(context, ref info);
		}
	}
}
