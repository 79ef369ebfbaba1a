using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal static partial class XCD
	{
		/// <summary>Waits on the object's monitor (which the caller holds) until pulsed or the timeout passes.</summary>
		internal static bool h<T0>(T0 slot, int timeout, char key1, char key2) where T0 : class
		{
			return System.Threading.Monitor.Wait(slot, timeout);
		}

		/// <summary>Releases an SSPI credential handle.</summary>
		internal static void m<T0>(T0 handle, int key1, int key2) where T0 : SecHandle
		{
			SecurityBase.FreeCredentialsHandle(handle);
		}
	}
}
