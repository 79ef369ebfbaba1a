/*
 * Public subkey packet: PublicKeyPacket's layout and behaviour, tagged 14 instead.
 */
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed class PublicSubkeyPacket : PublicKeyPacket
	{
		public PublicSubkeyPacket()
		{
			SetTag(14);
		}
	}
}
