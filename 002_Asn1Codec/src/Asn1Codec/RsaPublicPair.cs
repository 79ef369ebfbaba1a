/*
 * Builds a public-only RSA key from a buffer of two length-prefixed numbers, with the public
 * exponent first and the modulus second.
 */
using System;
namespace Asn1Codec
{
	internal sealed class RsaPublicPair : RsaKeyBase2
	{
		public RsaPublicPair(PacketBuffer ds, string pstring)
		{
			try
			{
				this.PublicExponent = new BigNumber(1, ds.ReadLengthPrefixedBytes());
				this.Modulus = new BigNumber(1, ds.ReadLengthPrefixedBytes());
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportRsaKey(pstring);
		}
	}
}
