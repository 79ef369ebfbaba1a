using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	public partial class ConnectionStringEntry
	{
		/// <summary>Frees a security buffer the security package allocated.</summary>
		internal static void ReleaseBuffer(SecBuffer buffer, int key1, int key2)
		{
			SchannelHelper.FreeBuffer(buffer);
		}
	}
}
