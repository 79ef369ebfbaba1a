/*
 * Produces an XML signature value. The SignedInfo text is canonicalized through a TransformPipe,
 * the signature method selects RSA, DSA or HMAC, and the canonical bytes are signed or hashed by
 * the matching processor. The result goes into the caller's signatureValue buffer, with start,
 * method and value logged through ReportWarning.
 */
namespace Asn1Codec
{
	internal sealed partial class SignatureCalculator : XmlAlgorithmMapper
	{
		/// <summary>
		/// Local selector codes. NoAlgorithm never reaches the signing step, because an unmatched
		/// method throws first.
		/// </summary>
		private const int NoAlgorithm = -1;
		private const int RsaAlgorithm = 0;
		private const int DsaAlgorithm = 1;
		private const int HmacAlgorithm = 2;

		public void ComputeSignatureValue(string signedInfo, string canonicalization, bool includeComments, bool exclusive, string signatureMethod, CertificateHolder certificate, ByteBuffer4 hmacKey, ByteBuffer3 signatureValue)
		{
			ByteBuffer3 canonical = new ByteBuffer3();
			CmsProcessor rsa = new CmsProcessor(null, new object());
			DsaSignatureProcessor dsa = new DsaSignatureProcessor(null, new object());
			HashTransform hash = new HashTransform(null, new object());
			TransformPipe pipe = new TransformPipe();
			int algorithm = NoAlgorithm;
			ReportWarning("Starting to calculate signature value.");
			ReportWarning(FormatWithOne("Signature method: {0}", signatureMethod));

			pipe.SetWriter(GetWriter());
			// One transform, named by canonicalization, is applied to the SignedInfo element with
			// the caller's comment and exclusive flags.
			pipe.AddTransform(canonicalization, "SignedInfo", includeComments, exclusive, "");
			pipe.SetInput(signedInfo, true);
			canonical.x(pipe.IsWindowsPlatform());

			// Prefix tests run in this order and the first match wins. RSA-SHA256 and RSA-SHA1
			// differ only in the encoding number given to the RSA processor.
			if (XmlAlgorithmMapper.StartsWithText(signatureMethod, RsaSha256Name))
			{
				rsa.SetEncoding(2);
				algorithm = RsaAlgorithm;
			}
			else if (XmlAlgorithmMapper.StartsWithText(signatureMethod, RsaSha1Name))
			{
				rsa.SetEncoding(0);
				algorithm = RsaAlgorithm;
			}
			else if (XmlAlgorithmMapper.StartsWithText(signatureMethod, DsaSha1Name))
			{
				dsa.SetHashAlgorithm(0);
				algorithm = DsaAlgorithm;
			}
			else if (XmlAlgorithmMapper.StartsWithText(signatureMethod, HmacSha1Name))
			{
				algorithm = HmacAlgorithm;
			}
			else
			{
				// An unsupported method fails with code 602 before any bytes are signed.
				throw new OpmlException(602, FormatWithOne("Signature algorithm '{0}' is not supported.", signatureMethod));
			}

			byte[] data = BufferHelper.UL(canonical.o()) as byte[];

			if (algorithm == RsaAlgorithm)
			{
				rsa.SetSigningCertificate(certificate);
				rsa.SetContent(data);
				rsa.SignHash();
				signatureValue.x(BufferHelper.Uk(BufferHelper.h(rsa.GetSignature(), false)));
			}
			else if (algorithm == DsaAlgorithm)
			{
				dsa.SetCertificate(certificate);
				dsa.SetDataBuffer(data);
				dsa.ComputeSignature();
				signatureValue.x(BufferHelper.Uk(BufferHelper.h(dsa.GetTimeout2(), false)));
			}
			else if (algorithm == HmacAlgorithm)
			{
				hash.SetFinishedFlag(false);
				hash.SetAlgorithmId(11);
				hash.AppendRaw(data);
				// Key bytes from hmacKey.i() are appended after the data only when hmacKey.F() is
				// positive.
				if (hmacKey.F() > 0)
				{
					hash.AppendOutput(hmacKey.i());
				}
				hash.HashStream();
				signatureValue.x(BufferHelper.Uk(BufferHelper.h(hash.IsSecurityBypassed(), false)));
			}
			ReportWarning(FormatWithOne("Signature value: {0}", signatureValue.o()));
		}

		public SignatureCalculator()
		{
		}
	}
}
