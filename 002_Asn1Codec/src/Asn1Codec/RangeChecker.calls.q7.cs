using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal partial class RangeChecker
	{
		/// <summary>The bytes of a security buffer.</summary>
		internal static byte[] GetBufferBytes(SecBuffer buffer, int key1, int key2)
		{
			return SchannelHelper.ToByteArray(buffer);
		}
	}
}
