using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed partial class ZipEntry
	{
		/// <summary>The data pointer of a security buffer.</summary>
		internal static System.IntPtr GetSecurityBufferPointer(SecBuffer buffer, char key1, int key2)
		{
			return SchannelHelper.GetBufferPointer(buffer);
		}
	}
}
