using System;
using System.Threading;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class MirorelAliasKeyword
	{
		internal static int InitSecurityContext<T0, T1>(T0 credentials, T1 targetName, uint contextRequest, ref uint contextAttributes, ref ulong expiry, ref nsoftware.Sys.Internal.Public.SecHandle context, byte[] input, uint inputLength, ref nsoftware.Sys.Internal.Public.SecBuffer output, char first, char second) where T0 : nsoftware.Sys.Internal.Public.SecHandle where T1 : class
		{
			return nsoftware.Sys.Internal.Public.SSLSockFilter.InitalizeSecurityContext((nsoftware.Sys.Internal.Public.SecHandle)credentials, (string)(object)targetName, contextRequest, ref contextAttributes, ref expiry, ref context, input, inputLength, ref output);
		}
		internal static bool TryWaitOne<T0>(T0 handle, int first, short second) where T0 : WaitHandle
		{
			return handle.WaitOne();
		}
	}
}
