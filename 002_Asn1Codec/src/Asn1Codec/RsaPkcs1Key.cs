/*
 * Decodes a DER RSA public key, either as an algorithm-identifier SEQUENCE followed by a BIT
 * STRING holding n and e, or as bare n and e INTEGERs, and builds a public-only key.
 */
using System;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec
{
	internal sealed class RsaPkcs1Key : RsaKeyBase2
	{
		public RsaPkcs1Key(byte[] obj, string pstring)
		{
			BerStream ne = new BerStream(obj);
			byte[] obj2 = null;
			try
			{
				ne.TrimToContent();
				obj2 = ne.ReadContentBytes();
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			if ((ne.GetIdentifier() & 16) == 16)
			{
				BerStream ne2 = new BerStream(obj2);
				ne2.ReadObjectIdText();
				ne2.ReadNull();
				obj2 = ne.ReadContentBytes();
			}
			// In the bare form the current identifier is an INTEGER, and 0x02 & 3 = 2, so this
			// branch runs only for the BIT STRING, whose leading unused-bits byte is dropped.
			if ((ne.GetIdentifier() & 3) == 3)
			{
				ne = new BerStream(PemEncodingHelper.CopyRange(obj2, 1, obj2.Length - 1));
				ne.TrimToContent();
				obj2 = ne.ReadContentBytes();
			}
			if ((ne.GetIdentifier() & 2) != 2)
			{
				throw new MimeCodecException(280, "Unknown ASN.1 format for RSA key.");
			}
			try
			{
				this.Modulus = new BigNumber(1, obj2);
				this.PublicExponent = new BigNumber(1, ne.ReadContentBytes());
			}
			catch (Exception)
			{
				throw new MimeCodecException(280, "Error decoding key: password was incorrect.");
			}
			this.ImportRsaKey(pstring);
		}
		internal static bool ExportCertStore<T0>(IntPtr xLDD, CRYPT_BLOB qjLH, T0 KKLA, uint yXGD, int LaRB, short RA) where T0 : class
		{
			return WinSSL.PFXExportCertStore(xLDD, qjLH, (string)(object)KKLA, yXGD);
		}
	}
}
