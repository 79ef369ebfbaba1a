using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal static partial class MessageEncryptor
	{
		/// <summary>Encrypts the body in place between its header and trailer space; the result is the record length or an error code.</summary>
		internal static int w<T0>(byte[] data, int headerSize, int trailerSize, int bodySize, T0 context, int key1, int key2) where T0 : SecHandle
		{
			return SchannelHelper.EncryptBuffer(data, headerSize, trailerSize, bodySize, context);
		}
	}
}
