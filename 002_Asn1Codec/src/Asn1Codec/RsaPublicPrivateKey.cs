/*
 * Builds an RSA key pair from two length-prefixed buffers: e and n come from the first, then d, p,
 * q and the coefficient from the second. Exponent1 and Exponent2 are absent, so ImportRsaKey
 * derives them.
 */
using System;
namespace Asn1Codec
{
	internal sealed class RsaPublicPrivateKey : RsaKeyBase2
	{
		public RsaPublicPrivateKey(PacketBuffer pds1, PacketBuffer pds2, string pstring)
		{
			try
			{
				this.PublicExponent = new BigNumber(1, pds1.ReadLengthPrefixedBytes());
				this.Modulus = new BigNumber(1, pds1.ReadLengthPrefixedBytes());
				this.PrivateExponent = new BigNumber(1, pds2.ReadLengthPrefixedBytes());
				this.Prime1 = new BigNumber(1, pds2.ReadLengthPrefixedBytes());
				this.Prime2 = new BigNumber(1, pds2.ReadLengthPrefixedBytes());
				this.Coefficient = new BigNumber(1, pds2.ReadLengthPrefixedBytes());
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportRsaKey(pstring);
		}
	}
}
