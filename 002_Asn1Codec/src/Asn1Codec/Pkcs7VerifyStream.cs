/*
 * Verifies S/MIME and PKCS#7 signed data. It accepts either a multipart/signed body, split on the
 * boundary taken from the Content-Type header, or a bare or base64 CMS blob that is streamed into
 * a ContentTypeChoice parser. As content passes through, it is fed into the hash algorithms
 * selected from micalg and forwarded to the CursorSource as verify chunks. Finish must be called
 * after the last ReadDecrypted call. It flushes buffered content, finalizes the digests and runs
 * VerifyAll, which picks a signer, locates its certificate, checks any signed attributes and
 * checks the RSA signature. The static VerifySignature entry point runs the same checks on a
 * detached signature whose content is supplied whole.
 */
using System;
using System.Collections;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;
namespace Asn1Codec
{
	internal sealed class Pkcs7VerifyStream : IRawSink
	{
		/// <summary>
		/// Parameters: c becomes the attribute collector, f receives every verified content chunk,
		/// k is the candidate certificate list, and n is header text that is searched for
		/// Content-Type. p and q are stored and later passed to VerifyAll as its p and q. Every
		/// field gets a non-null default before the header is parsed, so a failing Content-Type
		/// parse still leaves usable state.
		/// </summary>
		internal Pkcs7VerifyStream(AttributeCollector c, CursorSource f, EntryList k, string n, bool p, bool q)
		{
			this.state = new DataStream.VerifierState();
			this.state.J = null;
			this.contentInfo = null;
			this.state.P = new byte[0];
			this.messageDigest = new byte[0];
			this.signature = new byte[0];
			this.boundary = new byte[0];
			this.signerCertificate = null;
			this.state.y = null;
			this.state.i = null;
			this.state.C = null;
			this.state.S = null;
			this.state.V = null;
			this.sha512 = null;
			this.sha224 = null;
			this.buffer = new ByteBuilder();
			this.state.G = StateStart;
			this.state.u = new EntryList();
			this.detectEncoding = true;
			this.state.h = null;
			this.state.W = 0;
			// Staging area for raw content written through WriteRawBytes; it is flushed once it
			// would fill, and otherwise in Finish.
			this.pending = new byte[65536];
			this.state.N = "";
			this.state.k = "";
			this.state.m = false;
			this.state.E = true;
			this.state.O = true;
			this.state.F = false;
			this.state.t = "";
			this.state.D = c;
			this.state.J = f;
			this.state.y = k;
			this.state.E = p;
			this.state.O = q;
			// This instance is passed to the parser as its IRawSink, so parsing goes through the
			// same object that hashes and forwards data.
			this.contentInfo = new ContentTypeChoice(this);
			try
			{
				// Single-element arrays act as out parameters for ParseContentType.
				string[] micalg = new string[]
				{
					""
				};
				string[] boundaryText = new string[]
				{
					""
				};
				this.ParseContentType(n, micalg, boundaryText);
				// A non-empty boundary switches ReadDecrypted into multipart mode; the stored
				// delimiter is "--" plus the parameter, so boundary "abc" is matched as "--abc".
				bool flag3 = boundaryText[0] != null && ValueHelper.MeasureStringLength<string>(boundaryText[0], 902, 915) > 0;
				if (flag3)
				{
					this.boundary = BufferHelper.Ux(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("--", boundaryText[0], 335, 'Ŷ'));
				}
				// A recognised micalg creates only that one hash. An empty or unknown value
				// creates all six, because the digest algorithm is only known after the signature
				// is parsed.
				flag3 = (BufferHelper.EqualsOrdinal(micalg[0], "sha1") || BufferHelper.EqualsOrdinal(micalg[0], "sha-1"));
				if (flag3)
				{
					this.state.C = CryptoHelper.CreateHashAlgorithm("sha1");
				}
				else
				{
					flag3 = BufferHelper.EqualsOrdinal(micalg[0], "md5");
					if (flag3)
					{
						this.state.i = CryptoHelper.CreateHashAlgorithm("md5");
					}
					else
					{
						flag3 = (BufferHelper.EqualsOrdinal(micalg[0], "sha-256") || BufferHelper.EqualsOrdinal(micalg[0], "sha256"));
						if (flag3)
						{
							this.state.S = CryptoHelper.CreateHashAlgorithm("sha-256");
						}
						else
						{
							flag3 = (BufferHelper.EqualsOrdinal(micalg[0], "sha-384") || BufferHelper.EqualsOrdinal(micalg[0], "sha384"));
							if (flag3)
							{
								this.state.V = CryptoHelper.CreateHashAlgorithm("sha-384");
							}
							else
							{
								flag3 = (BufferHelper.EqualsOrdinal(micalg[0], "sha-512") || BufferHelper.EqualsOrdinal(micalg[0], "sha512"));
								if (flag3)
								{
									this.sha512 = CryptoHelper.CreateHashAlgorithm("sha-512");
								}
								else
								{
									flag3 = (BufferHelper.EqualsOrdinal(micalg[0], "sha-224") || BufferHelper.EqualsOrdinal(micalg[0], "sha224"));
									if (flag3)
									{
										this.sha224 = CryptoHelper.CreateHashAlgorithm("sha-224");
									}
									else
									{
										this.state.C = CryptoHelper.CreateHashAlgorithm("sha1");
										this.state.i = CryptoHelper.CreateHashAlgorithm("md5");
										this.state.S = CryptoHelper.CreateHashAlgorithm("sha-256");
										this.state.V = CryptoHelper.CreateHashAlgorithm("sha-384");
										this.sha512 = CryptoHelper.CreateHashAlgorithm("sha-512");
										this.sha224 = CryptoHelper.CreateHashAlgorithm("sha-224");
									}
								}
							}
						}
					}
				}
			}
			catch (CryptographicException ex)
			{
				CryptographicException ex2 = ex;
				// Creation failures surface as OpmlException code 220, matching the digest errors
				// raised by HashRange and GetDigest.
				throw new OpmlException(220, ex2.Message);
			}
		}

		/// <summary>
		/// Only meaningful after Finish; before that it returns an empty array.
		/// </summary>
		public byte[] GetMessageDigest()
		{
			return this.messageDigest;
		}

		public CertificateHolder GetSignerCertificate()
		{
			return this.signerCertificate;
		}

		public void SetCertificates(EntryList c)
		{
			this.state.y = c;
		}

		public EntryList GetAttributes()
		{
			return this.state.u;
		}

		public string GetContentType()
		{
			return this.state.N;
		}

		public string GetAlgorithmName()
		{
			return this.state.t;
		}

		public string GetHashName()
		{
			return this.state.k;
		}

		public bool IsTextMode()
		{
			return this.state.m;
		}

		public void SetTextMode(bool c)
		{
			this.state.m = c;
		}

		public void SetRequireSignature(bool c)
		{
			this.state.F = c;
		}

		/// <summary>
		/// Consumes one chunk from c[f..f+k). In multipart mode it advances the boundary state
		/// machine and always returns 0. Otherwise it returns how many bytes of (leftover plus this
		/// chunk) the CMS parser consumed; unconsumed bytes are kept for the next call.
		/// </summary>
		public int ReadDecrypted(byte[] c, int f, int k)
		{
			int result;
			try
			{
				bool flag = this.boundary.Length > 0;
				if (flag)
				{
					int num;
					// The second argument passed to AppendSegment is this end index, not a length.
					// After the first append, f is set to num2, so the later states in the same
					// call append an empty range and only rescan the buffer.
					int num2 = f + k;
					byte[] c2;
					if (this.state.G == StateStart)
					{
						this.buffer.AppendSegment(c, f, num2);
						f = num2;
						num = this.buffer.FindFirst(this.boundary);
						if (num >= 0)
						{
							// Drops the preamble, the opening delimiter and the two bytes of line
							// ending after it.
							this.buffer.RemoveRange(0, num + this.boundary.Length + 2);
							this.state.G = StateHeaders;
						}
					}
					if (this.state.G == StateHeaders)
					{
						this.buffer.AppendSegment(c, f, num2);
						f = num2;
						// The first part's headers, up to and including the blank line, are hashed
						// and forwarded, because the signature covers the whole MIME part
						// including its headers.
						num = this.buffer.FindFirst(SessionBase.DoubleCrLfBytes);
						if (num >= 0)
						{
							c2 = this.buffer.Slice(0, num + SessionBase.DoubleCrLfBytes.Length);
							this.buffer.RemoveRange(0, num + SessionBase.DoubleCrLfBytes.Length);
							this.HashBlock(c2);
							this.state.J.ProcessVerifyChunk(c2, 0, c2.Length, false);
							this.state.G = StateContent;
						}
					}
					if (this.state.G == StateContent)
					{
						this.buffer.AppendSegment(c, f, num2);
						f = num2;
						num = this.buffer.FindFirst(this.boundary);
						if (num < 0)
						{
							// With no delimiter in sight, the last boundary.Length+2 bytes are
							// held back, since they may be the CRLF and the start of a delimiter
							// split across chunks. For example, with "--abc" (5 bytes) and 100
							// buffered bytes, 93 are emitted and 7 kept.
							bool flag3 = this.buffer.GetLength() > this.boundary.Length + 2;
							if (flag3)
							{
								c2 = this.buffer.Slice(0, this.buffer.GetLength() - (this.boundary.Length + 2));
								// The buffer is trimmed by the length before CRLF conversion,
								// because conversion can make c2 longer than the bytes it came
								// from.
								int taken = c2.Length;
								bool flag4 = this.state.m;
								if (flag4)
								{
									c2 = Pkcs7VerifyStream.ToCrLf(c2);
								}
								this.HashBlock(c2);
								this.buffer.RemoveRange(0, taken);
								this.state.J.ProcessVerifyChunk(c2, 0, c2.Length, false);
							}
						}
						else
						{
							// Content ends two bytes before the delimiter, so the CRLF that
							// belongs to the delimiter is excluded from the digest. With num of 0
							// or 1 nothing is emitted, but the state still moves on.
							bool flag5 = num > 1;
							if (flag5)
							{
								c2 = this.buffer.Slice(0, num - 2);
								bool flag4 = this.state.m;
								if (flag4)
								{
									c2 = Pkcs7VerifyStream.ToCrLf(c2);
								}
								this.HashBlock(c2);
								this.buffer.RemoveRange(0, num + this.boundary.Length + 2);
								this.state.J.ProcessVerifyChunk(c2, 0, c2.Length, false);
							}
							this.state.G = StateTrailerHeaders;
						}
					}
					if (this.state.G == StateTrailerHeaders)
					{
						this.buffer.AppendSegment(c, f, num2);
						f = num2;
						num = this.buffer.FindFirst(SessionBase.DoubleCrLfBytes);
						if (num >= 0)
						{
							// Skips the signature part's headers through the blank line, whose
							// four bytes follow the match.
							this.buffer.RemoveRange(0, num + 4);
							this.state.G = StateSignature;
						}
					}
					if (this.state.G == StateSignature)
					{
						this.buffer.AppendSegment(c, f, num2);
						f = num2;
						num = this.buffer.FindFirst(this.boundary);
						if (num >= 0)
						{
							// The signature part's raw text up to the closing delimiter; it is
							// decoded in Finish.
							this.signature = this.buffer.Slice(0, num);
							this.state.G = StateDone;
						}
					}
					result = 0;
				}
				else
				{
					// The encoding is decided once, from the first chunk. If that chunk is all
					// printable, every later chunk goes through the same Base64Decoder, which
					// keeps its own state across chunks.
					flag = this.detectEncoding;
					if (flag)
					{
						bool flag6 = SmimeProcessor.IsPrintableBytes(c, f, k);
						if (flag6)
						{
							this.state.h = new Base64Decoder();
						}
						this.detectEncoding = false;
					}
					bool flag7 = this.state.h != null;
					if (flag7)
					{
						c = this.state.h.Decode(c, f, k);
						f = 0;
						k = c.Length;
					}
					// Leftover bytes from the last call are placed in front of the new data so the
					// parser sees a continuous stream. For example, 10 leftover bytes plus 100 new
					// bytes of which 90 are consumed leave 20 for next time.
					byte[] combined = new byte[this.state.P.Length + k];
					ArrayCopier2.CopyArray(this.state.P, 0, combined, 0, this.state.P.Length);
					ArrayCopier2.CopyArray(c, f, combined, this.state.P.Length, k);
					int num3 = this.contentInfo.ReadFrom(combined, 0);
					this.state.P = new byte[combined.Length - num3];
					ArrayCopier2.CopyArray(combined, num3, this.state.P, 0, combined.Length - num3);
					result = num3;
				}
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				bool flag = ex2 is StreamException;
				if (flag)
				{
					throw (StreamException)ex2;
				}
				flag = (ex2 is Md5HashException);
				if (flag)
				{
					throw (Md5HashException)ex2;
				}
				flag = (ex2 is OpmlException && ((OpmlException)ex2).GetCode() == 447);
				if (flag)
				{
					throw new BufferException(ex2, 447, "Missing data.");
				}
				flag = (ex2 is OpmlException && ((OpmlException)ex2).GetCode() == 304);
				if (flag)
				{
					throw new BufferException(ex2, 304, OpmlException.GetErrorText(ex2));
				}
				throw new BufferException(ex2, 196, "Signature is not a correct PKCS7 signature.");
			}
			return result;
		}

		/// <summary>
		/// Order matters: the last buffered raw content must be hashed before GetDigest finalizes
		/// the hashes, and in multipart mode the signature must be parsed before VerifyAll checks
		/// contentInfo.complete.
		/// </summary>
		public void Finish()
		{
			try
			{
				bool flag = this.state.W > 0;
				if (flag)
				{
					this.HashRange(this.pending, 0, this.state.W);
					// Only this flush passes true as the final flag to ProcessVerifyChunk.
					this.state.J.ProcessVerifyChunk(this.pending, 0, this.state.W, true);
				}
				bool flag2 = this.boundary.Length > 0;
				if (flag2)
				{
					this.signature = Pkcs7VerifyStream.DecodeSignature(this.signature);
					this.contentInfo.ReadComplete(this.signature);
				}
				// Algorithms that were never created yield null digests from GetDigest. The
				// results are copied into fields only when verification succeeds, so the getters
				// keep their defaults after a failure.
				DecryptionResult verification = Pkcs7VerifyStream.VerifyAll(this.contentInfo, this.state.D, this.state.y, this.state.u, this.state.E, this.state.O, this.state.F, this.GetDigest(this.state.i), this.GetDigest(this.state.C), this.GetDigest(this.state.S), this.GetDigest(this.state.V), this.GetDigest(this.sha512), this.GetDigest(this.sha224));
				this.state.N = verification.M as string;
				this.messageDigest = verification.l;
				this.signerCertificate = verification.v;
				this.state.k = (string)verification.x;
				this.state.t = verification.u as string;
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				bool flag3 = ex2 is OpmlException;
				if (flag3)
				{
					OpmlException error = (OpmlException)ex2;
					// OpmlException keeps its code; any other failure becomes code 196.
					throw new BufferException(error, error.GetCode(), error.FormatMessage());
				}
				throw new BufferException(ex2, 196, OpmlException.GetErrorText(ex2));
			}
		}

		/// <summary>
		/// Verifies a detached signature: c is the full signed content and f is the encoded CMS
		/// structure. All six digests are computed over c up front, since the digest algorithm is
		/// not known until the signature is parsed. No collector is notified and no chunks are
		/// forwarded.
		/// </summary>
		public static DecryptionResult VerifySignature(byte[] c, byte[] f, EntryList k, EntryList n, bool p, bool q, bool z)
		{
			DecryptionResult result;
			try
			{
				ContentTypeChoice czp = new ContentTypeChoice((IRawSink)null);
				czp.ReadComplete(f);
				result = Pkcs7VerifyStream.VerifyAll(czp, null, k, n, p, q, z, HashComputer.ComputeHash2("md5", c), HashComputer.ComputeHash2("sha1", c), HashComputer.ComputeHash2("sha-256", c), HashComputer.ComputeHash2("sha-384", c), HashComputer.ComputeHash2("sha-512", c), HashComputer.ComputeHash2("sha-224", c));
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				bool flag = ex2 is OpmlException;
				if (flag)
				{
					OpmlException oBJ = (OpmlException)ex2;
					throw new BufferException(oBJ, oBJ.GetCode(), oBJ.FormatMessage());
				}
				throw new BufferException(ex2, 196, OpmlException.GetErrorText(ex2));
			}
			return result;
		}

		/// <summary>
		/// Parameters ac..ap are the MD5, SHA-1, SHA-256, SHA-384, SHA-512 and SHA-224 digests, in
		/// that order. They are passed on unchanged to VerifySigner's ad..@as.
		/// </summary>
		private static DecryptionResult VerifyAll(ContentTypeChoice c, AttributeCollector f, EntryList k, EntryList n, bool p, bool q, bool z, byte[] ac, byte[] ad, byte[] af, byte[] aj, byte[] an, byte[] ap)
		{
			bool flag = !c.complete;
			if (flag)
			{
				throw new BufferException(447, "No more data.");
			}
			flag = !(c.Recipient.Inner is CmsSignedDataCodec);
			if (flag)
			{
				throw new BufferException(196, "Signature is not a correct PKCS7 signature.");
			}
			CmsSignedDataCodec cZZ = (CmsSignedDataCodec)c.Recipient.Inner;
			// Any signer count above zero passes this check. Exactly one digest algorithm is
			// required, because VerifySigner always reads entry 0 of DigestAlgorithms.
			flag = (cZZ.SignerInfos.CaptureTag() <= 0);
			if (flag)
			{
				throw new BufferException(196, "Message was signed by multiple signers, or none.");
			}
			flag = (cZZ.DigestAlgorithms.CaptureTag() != 1);
			if (flag)
			{
				throw new BufferException(196, "Signed message contained multiple message digests, or else none.");
			}
			flag = (cZZ.SignerInfos.CaptureTag() == 1);
			if (flag)
			{
				return Pkcs7VerifyStream.VerifySigner(c, 0, f, k, n, p, q, z, ac, ad, af, aj, an, ap);
			}
			// With several signers, the first one that verifies wins. If all fail, the error from
			// signer 0 is rethrown and later errors are dropped.
			BufferException firstError = null;
			for (int num = 0; num < cZZ.SignerInfos.CaptureTag(); num++)
			{
				try
				{
					return Pkcs7VerifyStream.VerifySigner(c, num, f, k, n, p, q, z, ac, ad, af, aj, an, ap);
				}
				catch (BufferException ex)
				{
					if (num == 0)
					{
						firstError = ex;
					}
				}
			}
			throw firstError;
		}

		/// <summary>
		/// Checks one SignerInfo (index f). Parameter roles: k is the collector, n the candidate
		/// certificates, and p receives the extra embedded certificates. q enables the RsaSigner.J
		/// comparison path, z is passed to VerifySignatureCore, and ac rejects any signature that
		/// is not RSASSA-PSS. The result carries the digest name (M), the digest (l), the padding
		/// (u), the capabilities (x) and the signer certificate (v).
		/// </summary>
		private static DecryptionResult VerifySigner(ContentTypeChoice c, int f, AttributeCollector k, EntryList n, EntryList p, bool q, bool z, bool ac, byte[] ad, byte[] af, byte[] aj, byte[] an, byte[] ap, byte[] @as)
		{
			DecryptionResult result;
			try
			{
				DecryptionResult oBJ = new DecryptionResult();
				CmsSignedDataCodec cZZ = (CmsSignedDataCodec)c.Recipient.Inner;
				AlgorithmIdentifierCodec cZr = (AlgorithmIdentifierCodec)cZZ.DigestAlgorithms.GetItem(0);
				SignerInfoCodec czu = (SignerInfoCodec)cZZ.SignerInfos.GetItem(f);
				// The signer's czu.Algorithm must equal the SignedData's single digest algorithm,
				// or verification stops with code 220.
				bool flag = !MelmeTro.unauth_rst.StringsEqual<string, string>(czu.Algorithm.Oid.Value, cZr.Oid.Value, 273, 364);
				if (flag)
				{
					throw new BufferException(220, "Mismatch in message digest algorithm information.");
				}
				string signatureOid = czu.DigestAlgorithm.Oid.Value;
				oBJ.u = OidRegistry.SignaturePaddingFromOid(signatureOid);
				// Only for PSS is a salt length read from the parameters; -1 is passed on for
				// every other algorithm.
				bool isPss = MelmeTro.unauth_rst.StringsEqual<string, string>(signatureOid, "1.2.840.113549.1.1.10", 568, 581);
				int saltLength = -1;
				if (isPss)
				{
					OaepParameters cZg = (OaepParameters)czu.DigestAlgorithm.Payload;
					saltLength = cZg.LabelLength.Value;
				}
				else if (ac)
				{
					throw new OpmlException(192, "S/MIME message was not signed with RSASSA-PSS.");
				}
				bool knownAlgorithm = MelmeTro.unauth_rst.StringsEqual<string, string>(signatureOid, "1.2.840.113549.1.1.1", 988, 929) || MelmeTro.unauth_rst.StringsEqual<string, string>(signatureOid, "1.2.840.113549.1.1.4", 898, 1023) || MelmeTro.unauth_rst.StringsEqual<string, string>(signatureOid, "1.2.840.113549.1.1.5", 480, 413) || MelmeTro.unauth_rst.StringsEqual<string, string>(signatureOid, "1.2.840.113549.1.1.11", 878, 787) || MelmeTro.unauth_rst.StringsEqual<string, string>(signatureOid, "1.2.840.113549.1.1.12", 350, 291) || MelmeTro.unauth_rst.StringsEqual<string, string>(signatureOid, "1.2.840.113549.1.1.13", 978, 943) || MelmeTro.unauth_rst.StringsEqual<string, string>(signatureOid, "1.2.840.113549.1.1.14", 563, 590) || isPss;
				if (!knownAlgorithm)
				{
					throw new BufferException(220, "Message digest was encrypted with unknown algorithm.");
				}
				byte[] serialBytes = czu.SerialNumber.Body.content;
				// The issuer serial is rendered as hex from a positive BigNumber and left-padded
				// with '0' to two characters per byte. For example, a two-byte serial whose hex
				// form has two digits gets two leading zeros, giving four. This keeps leading zero
				// bytes visible for comparison with certificate serials.
				string serialNumber = MelmeTro.unauth_rst.NormalizeName<string>(new BigNumber(1, serialBytes).ToRadixString(16), 207, 153);
				int serialLength = ValueHelper.MeasureStringLength<string>(serialNumber, 963, 982);
				while (serialLength < serialBytes.Length * 2)
				{
					serialNumber = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("0", serialNumber, 584, 'ɱ');
					serialLength++;
				}
				byte[] signatureValue = czu.SignatureParameters.content;
				EntryList rdnSequences = czu.SerialNumber.Header.ItemEncoder.Items;
				string subject = "";
				for (int i = 0; i < rdnSequences.GetCount(); i++)
				{
					EntryList names = ((RdnSequence)rdnSequences.PeekItem(i)).Items;
					for (int j = 0; j < names.GetCount(); j++)
					{
						RelativeDistinguishedName rdn = (RelativeDistinguishedName)names.PeekItem(j);
						string attributeName = rdn.AttributeType.Value;
						object value = "";
						// Tag 30 values are decoded as UTF-16BE and all others with Us. Values
						// containing a comma are quoted, and OIDs that CertificateKeyExtractor.F
						// can name are replaced by that name. The result looks like CN=Test, O="A,
						// B".
						if (rdn.AttributeValue.expectedTag == 30)
						{
							value = BufferHelper.hT(rdn.AttributeValue.content, "UTF-16BE");
						}
						else
						{
							value = BufferHelper.Us(rdn.AttributeValue.content);
						}
						if (StringIndexer.N<string, string>(value as string, ",", 560, 576) >= 0)
						{
							value = MessageFormatter.FormatMessage<string, string, string>("\"", value as string, "\"", 'Å', 233);
						}
						if (CertificateKeyExtractor.F(attributeName) != null)
						{
							attributeName = CertificateKeyExtractor.F(attributeName);
						}
						subject = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
						{
							subject,
							(ValueHelper.MeasureStringLength<string>(subject, 39, 50) > 0) ? ", " : "",
							attributeName,
							"=",
							value as string
						}, 793, 772);
					}
				}
				if (k != null)
				{
					k.NotifyValueSet(subject, serialNumber);
				}
				CertificateHolder certificate = null;
				// Certificate selection runs in three passes. First it looks for an entry whose
				// WP() equals the subject text and whose normalized Ta() equals the serial.
				// Failing that, it uses the first entry whose Wl() is "*", calling its a(subject,
				// serial); a failure there becomes code 201. As a last resort it takes the list's
				// first entry.
				if (n != null && n.GetCount() > 0)
				{
					int index = 0;
					while (index < n.GetCount())
					{
						certificate = (CertificateHolder)n.PeekItem(index);
						if (certificate != null && MelmeTro.unauth_rst.StringsEqual<string, string>(certificate.WP(), subject, 322, 319) && MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(certificate.Ta(), 173, 251), MelmeTro.unauth_rst.NormalizeName<string>(serialNumber, 435, 485), 488, 405))
						{
							break;
						}
						certificate = null;
						index++;
					}
					if (certificate == null)
					{
						for (index = 0; index < n.GetCount(); index++)
						{
							certificate = (CertificateHolder)n.PeekItem(index);
							if (certificate != null && MelmeTro.unauth_rst.StringsEqual<string, string>(certificate.Wl(), "*", 338, 303))
							{
								try
								{
									certificate.a(subject, serialNumber);
									break;
								}
								catch (Exception)
								{
									throw new BufferException(201, MessageFormatter.FormatMessage<string, string, string>("The certificate was not found in the specified store. The expected certificate's serial number is: ", serialNumber, ".", 'Ϗ', 995));
								}
							}
							else
							{
								certificate = null;
							}
						}
					}
					if (certificate == null)
					{
						certificate = (CertificateHolder)n.PeekItem(0);
					}
				}
				SignedDataEncoder signerCert = null;
				// Without a candidate certificate, or with one whose WQ() bytes are empty, the
				// code falls back to the certificates embedded in the message.
				object certificateData = (certificate != null) ? (object)certificate.WQ() : SessionBase.EmptyBytes;
				if (certificateData is byte[] && ((byte[])certificateData).Length != 0)
				{
					signerCert = new SignedDataEncoder();
					signerCert.ReadComplete((byte[])certificateData);
					// A supplied certificate must carry exactly the serial bytes named by the
					// signer; otherwise the error is code 201.
					if (!Pkcs7VerifyStream.BytesEqual(signerCert.Content.SerialNumber.content, serialBytes))
					{
						throw new BufferException(201, MessageFormatter.FormatMessage<string, string, string>("The certificate specified does not match the signature. The expected certificate's serial number is: ", serialNumber, ".", '̎', 802));
					}
				}
				else
				{
					if (cZZ.Extensions.CaptureTag() == 0)
					{
						throw new BufferException(198, MessageFormatter.FormatMessage<string, string, string>("A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: ", serialNumber, ".", 'ļ', 272));
					}
					for (int index = 0; index < cZZ.Extensions.CaptureTag(); index++)
					{
						CertificateChoiceEncoder choice = (CertificateChoiceEncoder)cZZ.Extensions.GetItem(index);
						object embedded = null;
						if (choice.CertificateChoice != null)
						{
							embedded = choice.CertificateChoice;
						}
						else if (choice.ExtendedChoice != null)
						{
							embedded = choice.ExtendedChoice.M.v;
						}
						else
						{
							throw new BufferException(196, "Signed content contained an empty certificate.");
						}
						// The first embedded certificate whose serial matches becomes the signer.
						// Certificates found after that match are added to p as CertificateHolder
						// entries; those before it are not.
						if (signerCert == null)
						{
							byte[] embeddedSerial = ((SignedDataEncoder)embedded).Content.SerialNumber.content;
							if (Pkcs7VerifyStream.BytesEqual(embeddedSerial, serialBytes))
							{
								signerCert = (SignedDataEncoder)embedded;
								certificateData = signerCert.ToBytes();
							}
						}
						else
						{
							EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(p, new CertificateHolder(((SignedDataEncoder)embedded).ToBytes()), 676, 'ʲ');
						}
					}
					if (signerCert == null)
					{
						throw new BufferException(201, MessageFormatter.FormatMessage<string, string, string>("Could not find a certificate matching the signature. The expected certificate's serial number is: ", serialNumber, ".", 'ͽ', 849));
					}
				}
				// Only RSA keys are handled: the modulus and exponent come straight from the
				// certificate's public key bytes.
				RsaPublicKeyEncoder publicKey = new RsaPublicKeyEncoder(signerCert.Content.SubjectPublicKeyInfo.PublicKey.content);
				byte[] decrypted = null;
				if (q && !isPss)
				{
					decrypted = RsaSigner.J(signatureValue, publicKey.Modulus.content, publicKey.Exponent.content);
				}
				// The content digest that matches the SignedData's digest OID is chosen from the
				// precomputed ones. An OID outside these six leaves M and l unset.
				string digestOid = cZr.Oid.Value;
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(digestOid, "1.2.840.113549.2.5", 667, 742))
				{
					oBJ.M = "md5";
					oBJ.l = ad;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(digestOid, "1.3.14.3.2.26", 435, 462))
				{
					oBJ.M = "sha1";
					oBJ.l = af;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(digestOid, "2.16.840.1.101.3.4.2.1", 499, 398))
				{
					oBJ.M = "sha-256";
					oBJ.l = aj;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(digestOid, "2.16.840.1.101.3.4.2.2", 672, 733))
				{
					oBJ.M = "sha-384";
					oBJ.l = an;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(digestOid, "2.16.840.1.101.3.4.2.3", 376, 261))
				{
					oBJ.M = "sha-512";
					oBJ.l = ap;
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(digestOid, "2.16.840.1.101.3.4.2.4", 890, 775))
				{
					oBJ.M = "sha-224";
					oBJ.l = @as;
				}
				byte[] digest = BufferHelper.e(oBJ.l);
				byte[] signedDigest = null;
				// Without signed attributes, the signature covers the content digest itself. With
				// them, it covers a digest of the attributes re-encoded with leading byte 49, the
				// SET tag, and the content digest must instead match the single messageDigest
				// attribute value.
				if (!czu.CertificateAuthority.emptyAllowed)
				{
					signedDigest = digest;
				}
				else
				{
					byte[] attributeBytes = czu.CertificateAuthority.ToBytes();
					attributeBytes[0] = 49;
					signedDigest = Pkcs7VerifyStream.ComputeDigest(attributeBytes, digestOid);
					bool digestFound = false;
					for (int index = 0; index < czu.CertificateAuthority.CaptureTag(); index++)
					{
						PkcsAttributeSequence attribute = (PkcsAttributeSequence)czu.CertificateAuthority.GetItem(index);
						if (MelmeTro.unauth_rst.StringsEqual<string, string>(attribute.Identifier.Value, "1.2.840.113549.1.9.4", 370, 271))
						{
							AttributeValueSet values = attribute.Values;
							if (values.CaptureTag() != 1)
							{
								throw new BufferException(196, "Could not find Message Digest in authenticatedAttributes.");
							}
							object digestValue = values.GetItem(0);
							AsnPrimitive primitive = new AsnPrimitive();
							primitive.ReadComplete(((BerReader)digestValue).ToBytes());
							if (!Pkcs7VerifyStream.BytesEqual(primitive.content, digest))
							{
								throw new BufferException(196, "Message digest mismatch in signature.");
							}
							digestFound = true;
						}
						else if (MelmeTro.unauth_rst.StringsEqual<string, string>(attribute.Identifier.Value, "1.2.840.113549.1.9.15", 170, 215))
						{
							AttributeValueSet values = attribute.Values;
							if (values.CaptureTag() >= 1)
							{
								object capabilities = values.GetItem(0);
								oBJ.x = Pkcs7VerifyStream.ParseCapabilities(((BerReader)capabilities).content);
							}
						}
					}
					if (!digestFound)
					{
						throw new BufferException(196, "Unable to find message digest in signature.");
					}
				}
				// In this mode the RsaSigner.J result is compared with signedDigest first. Only
				// when they differ is VerifySignatureCore used as a second check, always without
				// PSS.
				if (q && !isPss)
				{
					if (!Pkcs7VerifyStream.BytesEqual(signedDigest, decrypted))
					{
						RSAParameters wrappedParameters = default(RSAParameters);
						wrappedParameters.Exponent = publicKey.Exponent.content;
						wrappedParameters.Modulus = publicKey.Modulus.content;
						string wrappedHashName = OidRegistry.HashNameFromOid(digestOid);
						if (!CryptoHelper.VerifySignatureCore(wrappedParameters, signatureValue, signedDigest, wrappedHashName, false, wrappedHashName, saltLength, z))
						{
							throw new BufferException(196, "Signature is not valid!");
						}
					}
				}
				else
				{
					RSAParameters rsaparameters = default(RSAParameters);
					rsaparameters.Exponent = publicKey.Exponent.content;
					rsaparameters.Modulus = publicKey.Modulus.content;
					string hashName = OidRegistry.HashNameFromOid(digestOid);
					if (!CryptoHelper.VerifySignatureCore(rsaparameters, signatureValue, signedDigest, hashName, isPss, hashName, saltLength, z))
					{
						throw new BufferException(196, "Signature is not valid!");
					}
				}
				oBJ.v = new CertificateHolder((byte[])certificateData);
				result = oBJ;
			}
			catch (Exception ex3)
			{
				Exception ex4 = ex3;
				bool flag = ex4 is OpmlException;
				if (flag)
				{
					OpmlException oBJ2 = (OpmlException)ex4;
					throw new BufferException(oBJ2, oBJ2.GetCode(), oBJ2.FormatMessage());
				}
				throw new BufferException(ex4, 196, OpmlException.GetErrorText(ex4));
			}
			return result;
		}

		/// <summary>
		/// Walks a run of concatenated encoded elements, starting from the beginning each time by
		/// cutting off the element just read. It stops at the first element without bit 16 in its
		/// tag or whose stated length runs past the data. Each element's OID is turned into a name
		/// via CertificateKeyExtractor.ho, duplicates are dropped, and the names are joined with
		/// commas in first-seen order, such as "a,b".
		/// </summary>
		private static string ParseCapabilities(byte[] c)
		{
			EntryList list = new EntryList();
			while (c.Length > 0)
			{
				BerCodec reader = new BerCodec(c);
				reader.ReadHeader();
				if ((reader.GetTag() & 16) != 16 || reader.GetPosition() + reader.contentLength > c.Length)
				{
					break;
				}
				byte[] array = new byte[reader.GetPosition() + reader.contentLength];
				byte[] array2 = new byte[c.Length - array.Length];
				ArrayCopier2.CopyArray(c, 0, array, 0, array.Length);
				ArrayCopier2.CopyArray(c, array.Length, array2, 0, array2.Length);
				c = array2;
				reader = new BerCodec(array);
				reader.TrimToContent();
				object oid = reader.ReadTaggedOidString();
				string name = CertificateKeyExtractor.ho(oid as string);
				bool found = false;
				for (int num = 0; num < list.GetCount(); num++)
				{
					if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(list.PeekItem(num), name, 334, 305))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(list, name, 2, '\u0014');
				}
			}
			object result = "";
			for (int num3 = 0; num3 < list.GetCount(); num3++)
			{
				if (num3 == 0)
				{
					result = ColumnVisitor.ConcatToString<object, object>(result as string, list.PeekItem(num3), 912, 988);
				}
				else
				{
					result = MessageFormatter2.r<object, object, object>((string)result, ",", list.PeekItem(num3), 'ƫ', 'Ƣ');
				}
			}
			return result as string;
		}

		/// <summary>
		/// Sink for raw content from the parser. Data accumulates in pending, and once it would
		/// reach the 64 KiB capacity the buffered data plus the new chunk are hashed and forwarded
		/// together. For example, W=65000 and k=600 gives 65600 &gt;= 65536, so a 65600-byte block
		/// goes out and W resets to 0. The remainder is flushed by Finish.
		/// </summary>
		public void WriteRawBytes(byte[] c, int f, int k)
		{
			bool flag = this.state.W + k >= this.pending.Length;
			if (flag)
			{
				byte[] array = new byte[this.state.W + k];
				ArrayCopier2.CopyArray(this.pending, 0, array, 0, this.state.W);
				ArrayCopier2.CopyArray(c, f, array, this.state.W, k);
				this.HashRange(array, 0, array.Length);
				this.state.J.ProcessVerifyChunk(array, 0, array.Length, false);
				this.state.W = 0;
			}
			else
			{
				ArrayCopier2.CopyArray(c, f, this.pending, this.state.W, k);
				this.state.W = this.state.W + k;
			}
		}

		/// <summary>
		/// Fills f[0] with micalg and k[0] with boundary from the first Content-Type headers that
		/// supply them. A value is only parsed when a ';' appears after position 0, and the search
		/// stops once both values are non-empty.
		/// </summary>
		private void ParseContentType(string c, string[] f, string[] k)
		{
			k[0] = "";
			f[0] = "";
			EntryList headers = new EntryList();
			HeaderCollection.ParseInto(headers, c);
			for (int num3 = 0; num3 < headers.GetCount(); num3++)
			{
				TextAccumulator header = (TextAccumulator)headers.GetItem(num3);
				bool flag = header.MatchesName("Content-Type");
				if (flag)
				{
					bool flag2 = !(ValueHelper.MeasureStringLength<string>(f[0], 862, 843) > 0 && ValueHelper.MeasureStringLength<string>(k[0], 849, 836) > 0);
					if (flag2)
					{
						object value = header.GetValue();
						int num4 = ResponseState.FindCharIndex<string>((string)value, ';', '\0', '<');
						bool flag3 = num4 > 0;
						if (flag3)
						{
							object parameters = ParameterItem.ParseAttributes(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.Substring2(value as string, num4 + 1), 612, 'Ȇ'));
							bool flag4 = !(ValueHelper.MeasureStringLength<string>(f[0], 973, 984) > 0);
							if (flag4)
							{
								f[0] = ParameterItem.FindValue(parameters as EntryList, "micalg");
							}
							bool flag5 = !(ValueHelper.MeasureStringLength<string>(k[0], 210, 199) > 0);
							if (flag5)
							{
								k[0] = ParameterItem.FindValue(parameters as EntryList, "boundary");
							}
						}
					}
					bool flag6 = ValueHelper.MeasureStringLength<string>(f[0], 297, 316) > 0 && ValueHelper.MeasureStringLength<string>(k[0], 857, 844) > 0;
					if (flag6)
					{
						break;
					}
				}
			}
		}

		private static bool IsBlank(char c)
		{
			return c == ' ' || c == '\t';
		}

		/// <summary>
		/// Two nulls count as equal; a null paired with an array, or arrays of different length, do
		/// not. Otherwise the bytes are compared in order, stopping at the first difference.
		/// </summary>
		public static bool BytesEqual(byte[] c, byte[] f)
		{
			if (c == null && f == null)
			{
				return true;
			}
			if (c == null || f == null)
			{
				return false;
			}
			if (c.Length != f.Length)
			{
				return false;
			}
			for (int num = 0; num < c.Length; num++)
			{
				if (c[num] != f[num])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Maps the digest OID to a hash name and hashes c. A CryptographicException is rewrapped
		/// as an OpmlException so VerifySigner keeps its code.
		/// </summary>
		private static byte[] ComputeDigest(byte[] c, string f)
		{
			try
			{
				return HashComputer.ComputeHash2(OidRegistry.HashNameFromOid(f), c);
			}
			catch (CryptographicException ex)
			{
				CryptographicException ex2 = ex;
				throw new OpmlException(ex2);
			}
		}

		/// <summary>
		/// Scans at most the first 5000 bytes. If every scanned byte lies between 43 and 122, or is
		/// a space, tab, CR or LF, the data goes through Y; otherwise through e.
		/// </summary>
		private static byte[] DecodeSignature(byte[] c)
		{
			int limit = 5000;
			bool flag = c.Length >= 5000;
			if (!flag)
			{
				limit = c.Length;
			}
			for (int num = 0; num < limit; num++)
			{
				bool flag2 = (c[num] >= 43 || c[num] == 32 || c[num] == 13 || c[num] == 10 || c[num] == 9) && c[num] <= 122;
				if (!flag2)
				{
					return BufferHelper.e(c);
				}
			}
			return BufferHelper.Y(c);
		}

		private void HashBlock(byte[] c)
		{
			this.HashRange(c, 0, c.Length);
		}

		/// <summary>
		/// Every hash created in the constructor receives the same bytes. When micalg was unknown,
		/// all six run in parallel. Any failure becomes code 220.
		/// </summary>
		private void HashRange(byte[] c, int f, int k)
		{
			try
			{
				bool flag = this.state.i != null;
				if (flag)
				{
					CacheEntry4.TransformBlocks<HashAlgorithm>(this.state.i, c, f, k, c, 0, 'Ɏ', 573);
				}
				bool flag2 = this.state.C != null;
				if (flag2)
				{
					CacheEntry4.TransformBlocks<HashAlgorithm>(this.state.C, c, f, k, c, 0, 'K', 56);
				}
				bool flag3 = this.state.S != null;
				if (flag3)
				{
					CacheEntry4.TransformBlocks<HashAlgorithm>(this.state.S, c, f, k, c, 0, '\u0090', 227);
				}
				bool flag4 = this.state.V != null;
				if (flag4)
				{
					CacheEntry4.TransformBlocks<HashAlgorithm>(this.state.V, c, f, k, c, 0, 'Ɣ', 487);
				}
				bool flag5 = this.sha512 != null;
				if (flag5)
				{
					CacheEntry4.TransformBlocks<HashAlgorithm>(this.sha512, c, f, k, c, 0, '{', 8);
				}
				bool flag6 = this.sha224 != null;
				if (flag6)
				{
					this.sha224.TransformBlock(c, f, k, c, 0);
				}
			}
			catch (Exception)
			{
				throw new OpmlException(220, "Unable to calculate message digest.");
			}
		}

		/// <summary>
		/// Returns null for an algorithm that was never created. Otherwise it closes the hash with
		/// an empty final block and reads its value, so it must run only once, after all content
		/// has been hashed.
		/// </summary>
		private byte[] GetDigest(HashAlgorithm c)
		{
			bool flag = c == null;
			if (flag)
			{
				return null;
			}
			try
			{
				byte[] array = new byte[0];
				MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(c, array, 0, 0, 859, 809);
			}
			catch (Exception)
			{
				throw new OpmlException(220, "Unable to calculate message digest.");
			}
			return CryptoHelper.GetHashValue(c);
		}

		/// <summary>
		/// Normalizes line endings in two steps: LF becomes CRLF, then the CR CR LF produced from
		/// existing CRLF pairs collapses back to CRLF. For example, "a\r\nb\nc" becomes
		/// "a\r\r\nb\r\nc" and then "a\r\nb\r\nc". Null or empty input is returned as is.
		/// </summary>
		private static byte[] ToCrLf(byte[] c)
		{
			bool flag = c == null || c.Length <= 0;
			if (flag)
			{
				return c;
			}
			ByteBuilder crZ = new ByteBuilder();
			crZ.Assign(c);
			crZ.ReplaceAll(SessionBase.LineFeedBytes, SessionBase.CrLfBytes);
			byte[] array = new byte[3];
			array[0] = 13;
			array[1] = 13;
			array[2] = 10;
			crZ.ReplaceAll(array, SessionBase.CrLfBytes);
			return crZ.ToArray();
		}

		/// <summary>
		/// Multipart states, in the order ReadDecrypted moves through them: preamble, first part
		/// headers, signed content, signature part headers, signature body, and done.
		/// </summary>
		private const int StateStart = 0;

		private const int StateHeaders = 1;

		private const int StateContent = 2;

		private const int StateTrailerHeaders = 3;

		private const int StateSignature = 4;

		private const int StateDone = 5;

		private ContentTypeChoice contentInfo;

		private byte[] messageDigest;

		private byte[] signature;

		private byte[] boundary;

		private CertificateHolder signerCertificate;

		private HashAlgorithm sha512;

		private HashAlgorithm sha224;

		/// <summary>
		/// Holds multipart bytes not yet matched against a delimiter or header end; it persists
		/// across ReadDecrypted calls.
		/// </summary>
		private ByteBuilder buffer;

		/// <summary>
		/// True until the first non-multipart chunk has been inspected for base64.
		/// </summary>
		private bool detectEncoding;

		private byte[] pending;

		/// <summary>
		/// Shared verifier state: the hash objects, the collector, the sink, the certificate list,
		/// the flags, the leftover parser bytes (P), the pending count (W) and the results read
		/// back by the getters.
		/// </summary>
		private DataStream.VerifierState state;
	}
}
