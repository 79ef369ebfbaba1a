/*
 * Decodes a DER DSA public key in one of two forms: an algorithm-identifier SEQUENCE whose
 * parameters hold p, q and g, followed by a BIT STRING wrapping y, or p, q, g and y as bare
 * INTEGERs. Only y is set, so the result has no private key.
 */
using System;
namespace Asn1Codec
{
	internal sealed class DsaPkcs1Key : DsaKeyBase2
	{
		internal DsaPkcs1Key(byte[] obj, string pstring)
		{
			try
			{
				BerStream ne = new BerStream(obj);
				BerStream ne2 = ne;
				byte[] array = null;
				try
				{
					ne.TrimToContent();
					array = ne.ReadContentBytes();
				}
				catch (Exception)
				{
					throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
				}
				if ((ne.GetIdentifier() & 16) == 16)
				{
					BerStream ne3 = new BerStream(array);
					ne3.ReadObjectIdText();
					ne2 = new BerStream(ne3.ReadContentBytes());
					array = ne2.ReadContentBytes();
				}
				if ((ne2.GetIdentifier() & 2) != 2)
				{
					throw new MimeCodecException(280, "Unknown ASN.1 format for DSA key.");
				}
				this.P2 = new BigNumber(1, array);
				this.Q = new BigNumber(1, ne2.ReadContentBytes());
				this.G = new BigNumber(1, ne2.ReadContentBytes());
				array = ne.ReadContentBytes();
				if ((ne.GetIdentifier() & 3) == 3)
				{
					// The first content byte of a BIT STRING counts unused bits, so it is dropped
					// before the wrapped INTEGER is parsed.
					ne = new BerStream(PemEncodingHelper.CopyRange(array, 1, array.Length - 1));
					array = ne.ReadContentBytes();
				}
				if ((ne.GetIdentifier() & 2) != 2)
				{
					throw new MimeCodecException(280, "Unknown ASN.1 format for DSA key.");
				}
				this.PublicY = new BigNumber(1, array);
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportDsaKey(pstring);
		}
	}
}
