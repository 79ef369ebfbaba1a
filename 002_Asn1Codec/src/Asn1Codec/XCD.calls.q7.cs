using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal static partial class XCD
	{
		/// <summary>Releases an SSPI credential handle.</summary>
		internal static void m<T0>(T0 handle, int key1, int key2) where T0 : SecHandle
		{
			SecurityBase.FreeCredentialsHandle(handle);
		}
	}
}
