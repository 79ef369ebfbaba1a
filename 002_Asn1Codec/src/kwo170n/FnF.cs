/*
 * Produces an XML signature value. It canonicalizes the SignedInfo part of the given XML and picks
 * HMAC, DSA or RSA from the signature method URI. It then signs the canonical bytes with the given
 * key and appends the Base64 text of the signature to result. An unrecognised method throws
 * CodedException 602 before any signing is done.
 */
namespace kwo170n
{
	/// <summary>
	/// XML Signature
	/// </summary>
	internal sealed class FnF : FkS
	{
		private const int NoAlgorithm = -1;
		private const int MacAlgorithm = 0; //HMAC
		private const int DsaAlgorithm = 1; //DSA
		private const int RsaAlgorithm = 2; //RSA

		public FnF()
		{
		}

		public void T(string xml, string canonicalizationMethod, bool iRefSkippedAction, bool iSelfClosingBracket, string signatureMethod, RSS key, FpS policy, GrowableByteBuffer result)
		{
			GrowableByteBuffer canonicalText = new GrowableByteBuffer();
			RZC mac = new RZC(null, new object());
			Rui dsa = new Rui(null, new object());
			RZd rsa = new RZd(null, new object());
			FkT canonicalizer = new FkT();
			// Stays NoAlgorithm only until the chain below, whose final else throws, so the
			// signing chain always sees one of the three real values.
			int algorithm = NoAlgorithm;

			VF("Starting to calculate signature value.");
			VF(wD("Signature method: {0}", signatureMethod));
			canonicalizer.Vh(this.y());
			// The canonicalizer has to be configured with the method and the element name
			// "SignedInfo" before T feeds it the XML; B then yields the canonical text.
			canonicalizer.g(canonicalizationMethod, "SignedInfo", iRefSkippedAction, iSelfClosingBracket, "");
			canonicalizer.T(xml, true);
			canonicalText.m(canonicalizer.B());
			
			byte[] data;

			// Determine signature algorithm.
			if (FkS.wi(signatureMethod, Hb))
			{
				mac.w(2);
				algorithm = MacAlgorithm;
			}
			else if (FkS.wi(signatureMethod, FkS.HO))
			{
				mac.w(0);
				algorithm = MacAlgorithm;
			}
			else if (FkS.wi(signatureMethod, HV))
			{
				dsa.L(0);
				algorithm = DsaAlgorithm;
			}
			else if (FkS.wi(signatureMethod, He))
			{
				algorithm = RsaAlgorithm;
			}
			else
			{
				throw new CodedException(602, wD("Signature algorithm '{0}' is not supported.", signatureMethod));
			}

			// Converted once after the algorithm is known, so every branch signs the same byte
			// array.
			data = TextByteUtil.HW(canonicalText.i());

			// Calculate signature value.
			if (algorithm == MacAlgorithm)
			{
				mac.E(key);
				mac.i(data);
				mac.vc();
				result.m(Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.BufferHelper.EncodeBase64(mac.O(), false)));
			}
			else if (algorithm == DsaAlgorithm)
			{
				dsa.H(key);
				dsa.i(data);
				dsa.Wv();
				result.m(Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.BufferHelper.EncodeBase64(dsa.J(), false)));
			}
			else if (algorithm == RsaAlgorithm)
			{
				rsa.u(false);
				rsa.C(11);
				rsa.w(data);
				// The policy is read only on the RSA path, and N is called only when K() is above
				// zero.
				if (policy.K() > 0)
				{
					rsa.N(policy.u());
				}
				rsa.yx();

				result.m(Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.BufferHelper.EncodeBase64(rsa.a(), false)));
			}

			VF(wD("Signature value: {0}", result.i()));
		}
	}
}
