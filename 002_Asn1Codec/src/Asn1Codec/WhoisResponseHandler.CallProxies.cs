using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	public abstract partial class WhoisResponseHandler
	{
		/// <summary>The Windows version as major in the high word and minor in the low word (0 elsewhere).</summary>
		internal static int GetLastError(int key1, int key2)
		{
			return NativeMethods.GetWin32NTVersion();
		}
	}
}
