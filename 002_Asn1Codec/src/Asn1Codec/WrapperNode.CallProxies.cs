using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class WrapperNode
	{
		/// <summary>The system text of a SECURITY_STATUS code.</summary>
		internal static string BuildMessage(int code, char key1, char key2)
		{
			return ErrorFormatter.D(code);
		}
	}
}
