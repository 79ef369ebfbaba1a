namespace Asn1Codec
{
	internal sealed partial class BlowfishEncryptor
	{
		internal static byte[] ComputeAuthToken<T0, T1, T2, T3, T4>(T3 userName, T1 token, T4 password, T0 datasource, T2 cachedToken, byte[] input, bool ssl_auto, ref nsoftware.Sys.Internal.Public.SecHandle ptr_cred1, ref nsoftware.Sys.Internal.Public.SecHandle ptr_cred2, ref nsoftware.Sys.Internal.Public.SecHandle ptr_native, bool force, int port, int skip, short time) where T0 : class where T1 : class where T2 : class where T3 : class where T4 : class
		{
			if ((time ^ skip) - 80 != 0)
			{
				return null;
			}
			return nsoftware.Sys.Internal.Public.SystemNTLM.GetAuthenticationToken((string)(object)userName, (string)(object)token, (string)(object)password, (string)(object)datasource, (string)(object)cachedToken, input, ssl_auto, ref ptr_cred1, ref ptr_cred2, ref ptr_native, force, port);
		}
	}
}
