/*
 * Subclass of CryptoStreamProcessor built with the value 8 and a key size of 192.
 */
namespace Asn1Codec
{
	internal sealed class ByteValue : CryptoStreamProcessor
	{
		public ByteValue(object owner, object context) : base(owner, context, 8)
		{
			this.SetKeySize(192);
		}
	}
}
