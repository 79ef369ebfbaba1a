/*
 * Reads an RSA private key as six bit fields after one discarded ReadInt32 value: e, d, n, the
 * coefficient, then Prime2 before Prime1. Exponent1 and Exponent2 are derived later in
 * ImportRsaKey.
 */
using System;
namespace Asn1Codec
{
	internal sealed partial class RsaRawKey : RsaKeyBase2
	{
		public RsaRawKey(byte[] obj, string pstring)
		{
			try
			{
				PacketBuffer dS = new PacketBuffer(obj);
				dS.ReadInt32();
				this.PublicExponent = new BigNumber(1, dS.ReadBitField());
				this.PrivateExponent = new BigNumber(1, dS.ReadBitField());
				this.Modulus = new BigNumber(1, dS.ReadBitField());
				this.Coefficient = new BigNumber(1, dS.ReadBitField());
				this.Prime2 = new BigNumber(1, dS.ReadBitField());
				this.Prime1 = new BigNumber(1, dS.ReadBitField());
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportRsaKey(pstring);
		}
	}
}
