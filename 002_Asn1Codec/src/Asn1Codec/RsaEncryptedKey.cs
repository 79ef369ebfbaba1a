/*
 * Decodes a DER RSA private key given either bare (version, then n, e, d, p, q and the three CRT
 * values) or wrapped in an algorithm-identifier SEQUENCE plus an OCTET STRING that holds that bare
 * key. All eight numbers must be present, or decoding fails with error 280.
 */
using System;
using System.Globalization;
namespace Asn1Codec
{
	internal sealed partial class RsaEncryptedKey : RsaKeyBase2
	{
		public RsaEncryptedKey(byte[] obj, string pstring)
		{
			BerStream ne = new BerStream(obj);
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
			// Errors while reading the algorithm identifier or the OCTET STRING here are not
			// converted to error 280, because this block sits outside the try statements.
			if ((ne.GetIdentifier() & 16) == 16)
			{
				BerStream ne2 = new BerStream(obj2);
				ne2.ReadObjectIdText();
				ne2.ReadNull();
				obj2 = ne.ReadContentBytes();
				if ((ne.GetIdentifier() & 4) == 4)
				{
					ne = new BerStream(obj2);
					ne.TrimToContent();
					ne.ReadInteger();
					obj2 = ne.ReadContentBytes();
				}
			}
			if ((ne.GetIdentifier() & 2) != 2)
			{
				throw new MimeCodecException(280, "Unknown ASN.1 format for RSA key.");
			}
			try
			{
				this.Modulus = new BigNumber(1, obj2);
				this.PublicExponent = new BigNumber(1, ne.ReadContentBytes());
				this.PrivateExponent = new BigNumber(1, ne.ReadContentBytes());
				this.Prime1 = new BigNumber(1, ne.ReadContentBytes());
				this.Prime2 = new BigNumber(1, ne.ReadContentBytes());
				this.Exponent1 = new BigNumber(1, ne.ReadContentBytes());
				this.Exponent2 = new BigNumber(1, ne.ReadContentBytes());
				this.Coefficient = new BigNumber(1, ne.ReadContentBytes());
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportRsaKey(pstring);
		}
		internal static CultureInfo GetInvariantCulture(int num, char ch)
		{
			return CultureInfo.InvariantCulture;
		}
	}
}
