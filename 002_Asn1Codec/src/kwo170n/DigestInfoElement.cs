namespace kwo170n
{
	/// <summary>
	/// DigestInfo: SEQUENCE of the digest algorithm identifier t and the digest octets w. Written
	/// from its callers (the PKCS#12 MAC data MacDataElement, the signature check of FdS), in the pattern of
	/// the kwo170n sequences beside it (EncryptedPrivateKeyInfoElement).
	/// </summary>
	internal sealed class DigestInfoElement : BerElement
	{
		internal AlgorithmIdentifierElement t = new AlgorithmIdentifierElement();

		internal OctetString w = new OctetString();

		public DigestInfoElement()
		{
			x = 48;
		}

		public override void GF(BerEncodingBuffer output)
		{
			BerEncodingBuffer content = new BerEncodingBuffer();
			t.GF(content);
			w.GF(content);
			content.Hc(x);
			output.HY(content.Jt());
		}

		protected internal override int Yc(byte[] data, int offset)
		{
			offset = t.Ye(data, offset);
			if (!t.P)
			{
				return offset;
			}
			offset = w.Ye(data, offset);
			if (!w.P)
			{
				return offset;
			}
			return E(data, offset);
		}

		internal static string G<T0>(T0 certificate, int key, char salt) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate
		{
			return certificate.Issuer;
		}
	}
}
