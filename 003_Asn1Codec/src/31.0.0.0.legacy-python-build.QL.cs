/*
 * Same as SecretKeyPacket but replaces its tag 5 with 7.
 */
namespace Asn1Codec
{
	internal sealed class SecretSubkeyPacket : SecretKeyPacket
	{
		public SecretSubkeyPacket()
		{
			this.SetTag(7);
		}
	}
}
