using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal static partial class RequestState
	{
		/// <summary>Keeps the unprocessed bytes (the EXTRA buffer) at the front of the data; length becomes their count.</summary>
		internal static void SaveExtraBuffers(byte[] data, SecBuffer[] input, ref int length, int key1, char key2)
		{
			SchannelHelper.ExtractExtraData(data, input, ref length);
		}
	}
}
