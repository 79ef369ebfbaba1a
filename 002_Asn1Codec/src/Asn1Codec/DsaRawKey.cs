/*
 * Reads a DSA private key from a buffer that starts with two discarded ReadInt32 values, followed
 * by five bit fields in the order p, g, q, y, x; here g comes before q, unlike the other DSA
 * readers.
 */
using System;
namespace Asn1Codec
{
	internal sealed class DsaRawKey : DsaKeyBase2
	{
		public DsaRawKey(byte[] byte2, string pstring)
		{
			PacketBuffer dS = new PacketBuffer(byte2);
			try
			{
				dS.ReadInt32();
				dS.ReadInt32();
				this.P2 = new BigNumber(1, dS.ReadBitField());
				this.G = new BigNumber(1, dS.ReadBitField());
				this.Q = new BigNumber(1, dS.ReadBitField());
				this.PublicY = new BigNumber(1, dS.ReadBitField());
				this.PrivateX = new BigNumber(1, dS.ReadBitField());
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportDsaKey(pstring);
		}
	}
}
