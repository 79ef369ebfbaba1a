/*
 * Decodes a DER DSA private key and hands p, q, g, y and x to ImportDsaKey. After the version
 * INTEGER, an algorithm-identifier SEQUENCE means p, q and g come from its parameters and x
 * follows, possibly wrapped in an OCTET STRING; otherwise p, q and g come directly.
 */
using System;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed partial class DsaEncodedKey : DsaKeyBase2
	{
		internal DsaEncodedKey(byte[] obj, string pstring)
		{
			try
			{
				BerStream ne = new BerStream(obj);
				BerStream ne2 = ne;
				try
				{
					ne.TrimToContent();
					ne.ReadInteger();
				}
				catch (Exception)
				{
					throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
				}
				byte[] obj2 = ne.ReadContentBytes();
				// Identifiers are tested by mask, not equality: a SEQUENCE identifier 0x30 gives
				// 0x30 & 16 = 16, while an INTEGER identifier 0x02 gives 0.
				if ((ne.GetIdentifier() & 16) == 16)
				{
					BerStream ne3 = new BerStream(obj2);
					ne3.ReadObjectIdText();
					ne2 = new BerStream(ne3.ReadContentBytes());
					obj2 = ne2.ReadContentBytes();
				}
				if ((ne2.GetIdentifier() & 2) != 2)
				{
					throw new MimeCodecException(280, "Unknown ASN.1 format for DSA key.");
				}
				this.P2 = new BigNumber(1, obj2);
				this.Q = new BigNumber(1, ne2.ReadContentBytes());
				this.G = new BigNumber(1, ne2.ReadContentBytes());
				obj2 = ne.ReadContentBytes();
				if ((ne.GetIdentifier() & 4) == 4)
				{
					ne = new BerStream(obj2);
					obj2 = ne.ReadContentBytes();
				}
				if ((ne.GetIdentifier() & 2) != 2)
				{
					throw new MimeCodecException(280, "Unknown ASN.1 format for DSA key.");
				}
				// If data remains, the current INTEGER is y and the next one is x; otherwise the
				// current INTEGER is x and y is derived later in ImportDsaKey.
				if (ne.HasMoreData())
				{
					this.PublicY = new BigNumber(1, obj2);
					obj2 = ne.ReadContentBytes();
					if ((ne.GetIdentifier() & 2) != 2)
					{
						throw new MimeCodecException(280, "Unknown ASN.1 format for DSA key.");
					}
				}
				this.PrivateX = new BigNumber(1, obj2);
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportDsaKey(pstring);
		}
	}
}
