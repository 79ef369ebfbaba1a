/*
 * Runs XML signing and verification on top of XmlTransform. Sign adds a default reference when
 * none is set, digests the references through DigestProcessor, fills in KeyInfo and SignedInfo,
 * and hands the result to SignatureAppender. Verify collects Signature elements into TransformList
 * with SignatureNormalizer, then for each one parses it, checks the reference digests, and checks
 * the signature value by RSA, DSA or HMAC. Both set Position while they run and restore 0, clear
 * the prefix and clean up in finally. ReadConfigValue exposes signature fields as named settings,
 * and progress is reported in slices of 0–100 through WriteRange, WriteSpan and SetDepth/SetWidth.
 */
using System;
using System.Collections;
namespace Asn1Codec
{
	/// <summary>
	/// Signs XML and verifies its signatures, keeping per-run state (references, signature output,
	/// HMAC key) in one session bundle that ResetDocument resets between runs.
	/// </summary>
	internal sealed class SignedXmlProcessor : XmlTransform
	{
		public SignedXmlProcessor(object ac, object ad) : base(ac, ad)
		{
			// Reader, writer, HMAC key and options are created here, and ResetDocument below only
			// replaces the ones that are null.
			this.session = new SchemaDataAccess.SessionBundle();
			SignatureGenerator reader = new SignatureGenerator();
			this.session.Reader = reader;
			this.TransformList = new StringList();
			ByteBuffer3 writer = new ByteBuffer3();
			this.session.Writer = writer;
			this.hmacKey = new ByteBuffer4();
			EntryList options = new EntryList();
			this.session.Options = options;
			this.session.Logger = null;
			// Events are forwarded only when the first argument is an XmlSecurityBase; otherwise
			// Logger stays null and OnError, SetEventFlag, NotifyStoreName and NotifyStoreArray do
			// nothing.
			if (ac is XmlSecurityBase)
			{
				this.session.Logger = (XmlSecurityBase)ac;
			}
			try
			{
				// ResetDocument sets the initial state; an OpmlException here is swallowed so construction
				// never fails on reset.
				this.ResetDocument();
			}
			catch (OpmlException)
			{
			}
			base.Busy = false;
		}
		/// <summary>
		/// Returns the reader's reference list, the same list Sign fills with a default entry when
		/// it is empty.
		/// </summary>
		public EntryList ThrowPendingErrors()
		{
			return this.session.Reader.References;
		}
		public CertificateHolder GetSyncRoot()
		{
			return this.Certificate;
		}
		public void SetSignatureEvent(CertificateHolder ac)
		{
			this.Certificate = ac;
		}
		public CertificateHolder IsRunningOnMono()
		{
			return this.CertificateChain;
		}
		public void SetReferenceEvent(CertificateHolder ac)
		{
			this.CertificateChain = ac;
		}
		public EntryList GetNameSegment()
		{
			return this.session.Options;
		}
		public byte[] GetCurrentName2()
		{
			return this.hmacKey.GetBytes();
		}
		protected internal override string ReadConfigValue(ConnectionOptions7 ac)
		{
			string result;
			// Each recognised name returns its field when IsBare() is true, or otherwise sets the
			// field from GetValue() and returns an empty string. The SignatureID value is read
			// through IsPreserveWhitespace and written through SetNamespaceUri.
			if (ac.MatchesName("SignatureID"))
			{
				if (ac.IsBare())
				{
					result = this.IsPreserveWhitespace();
				}
				else
				{
					this.SetNamespaceUri(ac.GetValue());
					result = "";
				}
			}
			else
			{
				if (ac.MatchesName("SignatureXML"))
				{
					if (ac.IsBare())
					{
						result = this.GetSignatureXml();
					}
					else
					{
						this.SetSignatureXml(ac.GetValue());
						result = "";
					}
				}
				else
				{
					if (ac.MatchesName("KeyInfoXML"))
					{
						if (ac.IsBare())
						{
							result = this.session.Reader.SignatureOutput.PendingXml.GetText();
						}
						else
						{
							this.session.Reader.SignatureOutput.PendingXml.SetText(ac.GetValue());
							result = "";
						}
					}
					else
					{
						if (ac.MatchesName("KeyName"))
						{
							if (ac.IsBare())
							{
								result = this.session.Reader.SignatureOutput.KeyName.GetText();
							}
							else
							{
								this.session.Reader.SignatureOutput.KeyName.SetText(ac.GetValue());
								result = "";
							}
						}
						else
						{
							if (ac.MatchesName("SignatureRelationship"))
							{
								if (ac.IsBare())
								{
									result = ColumnVisitor.ConcatToString<object, object>("", (object)base.SegmentCount, 417, 493);
								}
								else
								{
									base.SegmentCount = ac.ParseInt();
									result = "";
								}
							}
							else
							{
								// SignerCertCount and SignerCertEncoded are read-only: a non-bare
								// use falls through to the base class like any unrecognised name.
								if (ac.MatchesName("SignerCertCount") && ac.IsBare())
								{
									result = ColumnVisitor.ConcatToString<object, object>("", (object)this.session.Reader.SignatureOutput.CertificateList.Count(), 30, 82);
								}
								else
								{
									if (ac.MatchesName("SignerCertEncoded") && ac.IsBare())
									{
										int num = ac.GetBracketIndex();
										// An index outside 0..count-1 returns an empty string
										// instead of throwing; with two certificates, index 2
										// gives "".
										if (num < 0 || num >= this.session.Reader.SignatureOutput.CertificateList.Count())
										{
											result = "";
										}
										else
										{
											result = this.session.Reader.SignatureOutput.CertificateList.Get(num);
										}
									}
									else
									{
										result = base.ReadConfigValue(ac);
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		public override void OnError(int ac, string ad)
		{
			bool flag = this.session.Logger != null;
			if (flag)
			{
				this.session.Logger.OnError(ac, ad);
			}
		}
		public void SetEventFlag(string ac, bool ad)
		{
			bool flag = this.session.Logger != null;
			if (flag)
			{
				this.session.Logger.OnNotify(ac, ad);
			}
		}
		public override void NotifyStoreName(string ac)
		{
			bool flag = this.session.Logger != null;
			if (flag)
			{
				this.session.Logger.OnLog(ac);
			}
		}
		public override void NotifyStoreArray(long ac, int ad, int af, bool[] aj)
		{
			bool flag = this.session.Logger != null;
			if (flag)
			{
				this.session.Logger.OnTransfer(ac, ad, af, aj);
			}
		}
		public int GetNamespaceUri()
		{
			// Turns the stored canonicalization text into the number base.GetCanonicalKind
			// returns; SetPercent goes the other way, writing the name for a number through
			// OutputBuffer.
			return base.GetCanonicalKind(this.session.Reader.CanonicalizationText.GetText());
		}
		public string GetWriter()
		{
			return this.session.Reader.SignatureMethodText.GetText();
		}
		public string IsPreserveWhitespace()
		{
			return this.session.Reader.SignatureIdText.GetText();
		}
		public string GetSignatureXml()
		{
			return this.session.Reader.SignatureXml.GetText();
		}
		public string GetValueSegment()
		{
			return this.session.Writer.GetText();
		}
		public void SetPercent(int ac)
		{
			this.WriteCanonicalNameByKind(ac, this.OutputBuffer);
			this.session.Reader.CanonicalizationText.SetText(this.OutputBuffer.GetText());
		}
		public void QueryProperty(string ac)
		{
			this.session.Reader.SignatureMethodText.SetText(ac);
		}
		public void SetNamespaceUri(string ac)
		{
			this.session.Reader.SignatureIdText.SetText(ac);
		}
		public void SetSignatureXml(string ac)
		{
			this.session.Reader.SignatureXml.SetText(ac);
		}
		public void TryCleanupFile(string ac)
		{
			this.hmacKey.SetText(ac);
		}
		public void ReportError(string ac)
		{
			this.session.Writer.SetText(ac);
		}
		public void SetContentBytes(byte[] ac)
		{
			this.hmacKey.SetBytes(ac);
		}
		public override void ResetDocument()
		{
			base.ResetDocument();
			// The state is set to 1 here and Sign or Verify sets it again, so the value after
			// ResetDocument is not the idle 0.
			base.Position = 1;
			base.SegmentCount = 0;
			// Each part is recreated only when it is null, so the existing objects survive a reset
			// and are cleared in place below.
			bool flag = this.session.Reader == null;
			if (flag)
			{
				this.session.Reader = new SignatureGenerator();
			}
			flag = this.TransformList == null;
			if (flag)
			{
				this.TransformList = new StringList();
			}
			flag = this.hmacKey == null;
			if (flag)
			{
				this.hmacKey = new ByteBuffer4();
			}
			flag = this.session.Writer == null;
			if (flag)
			{
				this.session.Writer = new ByteBuffer3();
			}
			this.TransformList.Clear();
			this.hmacKey.Clear();
			((NamespaceXmlWriter)this).SetMode(2);
			// The reader is reset and given this instance's writer, and the text later passed to
			// AppendSignature goes back to "/".
			this.session.Reader.ResetDocument();
			this.session.Reader.SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			this.session.Writer.SetText("/");
		}
		public void Sign()
		{
			// Position 2 marks signing while the run lasts.
			base.Position = 2;
			this.ReportInfo("Starting to sign XML.");
			bool flag = false;
			try
			{
				// With no references configured, a default SignatureInfoBuilder (base path "/",
				// SHA1, C14N) is added for this run only; because flag stays true, finally removes
				// it again.
				flag = this.session.Reader.References.GetCount() == 0;
				if (flag)
				{
					SignatureInfoBuilder template = new SignatureInfoBuilder();
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.session.Reader.References, template, 489, 'ǿ');
				}
				// Input from SourceStream or the progress event is read via ReadTempName, and that
				// text becomes the prefix for the steps below.
				bool hasInput = this.SourceStream != null || this.ReadFromProgressEvent;
				if (hasInput)
				{
					ByteBuffer3 input = new ByteBuffer3();
					this.ReadTempName(input);
					this.SetPrefix(input.GetText());
				}
				this.WriteRange(0, 100, 0, 0);
				// Digests are computed into the reader before BuildSignature asks it for
				// SignedInfo XML, which WriteSignature then writes out.
				this.DigestReferences();
				this.BuildSignature();
				this.WriteSignature();
				this.WriteRange(0, 100, 100, 0);
			}
			finally
			{
				this.ReportInfo("Finished signing XML.");
				base.Position = 0;
				if (flag)
				{
					TableInfoCollection.ClearList<ArrayList>(this.session.Reader.References, 379, 348);
				}
				// State is restored and the temporary input file removed in finally, so a failed run
				// does not leave the instance mid-operation.
				base.TryCleanupFile(((XmlOutputWriter)this).IsSecurityBypassed());
				this.SetPrefix("");
			}
		}
		public void Verify()
		{
			base.Position = 1;
			this.ReportInfo("Starting to verify signature(s).");
			// The returned value is ignored here; VerifySignatureEntry reads GetPosition again for
			// each signature.
			this.GetPosition();
			try
			{
				bool flag = this.SourceStream != null || this.ReadFromProgressEvent;
				if (flag)
				{
					ByteBuffer3 input = new ByteBuffer3();
					this.ReadTempName(input);
					this.SetPrefix(input.GetText());
				}
				this.WriteRange(0, 100, 0, 0);
				this.LocateSignatures();
				this.WriteRange(50, 95, 0, 0);
				// Each signature gets an equal share of the 50–95 span, using integer division;
				// with 3 signatures, i=1 covers 50+45*1/3=65 to 50+45*2/3=80.
				for (int i = 0; i < this.TransformList.Count(); i++)
				{
					int num = 50 + 45 * i / this.TransformList.Count();
					int num2 = 50 + 45 * (i + 1) / this.TransformList.Count();
					this.ReportInfo(this.FormatWithIndex("Verifying signature {0}:", i));
					this.SetRangeStart(num);
					this.SetRangeEnd(num2);
					this.VerifySignatureEntry(this.TransformList.Get(i));
				}
				this.WriteRange(50, 95, 100, 0);
				this.WriteRange(0, 100, 100, 0);
			}
			finally
			{
				this.ReportInfo("Finished verify signature(s).");
				base.Position = 0;
				base.TryCleanupFile(((XmlOutputWriter)this).IsSecurityBypassed());
				this.SetPrefix("");
			}
		}
		private void LocateSignatures()
		{
			SignatureNormalizer finder = new SignatureNormalizer();
			this.SetDepth(5);
			this.SetWidth(45);
			((XmlAlgorithmMapper)finder).SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			finder.CopyFrom(this);
			finder.FindSignatureElements(this.TransformList);
			// An empty list throws 606, which also keeps Verify's per-signature loop from dividing
			// by zero.
			bool flag = this.TransformList.Count() == 0;
			if (flag)
			{
				throw new OpmlException(606, "Cannot find a valid signature in the XML document.");
			}
		}
		private void VerifySignatureEntry(string ac)
		{
			// The current progress window is saved so it can be split. Reference digests get the
			// 35–65% part, so a 50–65 window gives 55–59, and then the full window is restored for
			// the signature value.
			int num = ((XmlAlgorithmMapper)this).GetPosition();
			int num2 = ((XmlAlgorithmMapper)this).IsSecurityBypassed();
			// Certificate changes only when parsing sets IsParsed; otherwise the existing holder,
			// or a new empty one, is kept for the value check.
			bool flag = this.Certificate == null;
			if (flag)
			{
				this.Certificate = new CertificateHolder();
			}
			CertificateHolder signerCertificate = new CertificateHolder();
			// The reader is reset with ResetState(true) and given this signature's XML before
			// GenerateSignature reads it.
			this.session.Reader.ResetState(true);
			this.SetContent("");
			this.session.Reader.SignatureXml.SetText(ac);
			this.WriteSpan(10, 0);
			this.session.Reader.GenerateSignature(this, signerCertificate);
			this.WriteSpan(30, 0);
			flag = this.session.Reader.SignatureOutput.IsParsed;
			if (flag)
			{
				this.Certificate = signerCertificate;
			}
			this.ReportWarning("Firing SignatureInfo event.");
			// The event carries the SignatureId text and whether parsing succeeded; the references
			// are logged after the event returns.
			this.SetEventFlag(this.IsPreserveWhitespace(), this.session.Reader.SignatureOutput.IsParsed);
			this.ReportWarning("SignatureInfo event has returned. The current references are:");
			this.session.Reader.LogReferences();
			this.SetDepth(num + (num2 - num) * 35 / 100);
			this.SetWidth(num + (num2 - num) * 65 / 100);
			this.VerifyReferences();
			this.SetDepth(num);
			this.SetWidth(num2);
			this.VerifySignatureValue();
		}
		private void VerifyReferences()
		{
			this.ReportInfo("Verifying digest value for all references.");
			DigestProcessor digester = new DigestProcessor();
			((XmlAlgorithmMapper)digester).SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			digester.CopyFrom(this);
			digester.VerifyDigests(this.session.Reader, this.GetContent(), this.IsCheckPendingException());
			this.ReportInfo("Finished verifying digest value for all references.");
		}
		private void VerifySignatureValue()
		{
			this.ReportInfo("Starting to verify signature value.");
			CmsProcessor rsaVerifier = new CmsProcessor(null, new object());
			DsaSignatureProcessor dsaVerifier = new DsaSignatureProcessor(null, new object());
			HashTransform hmac = new HashTransform(null, new object());
			ByteBuffer3 signedInfo = new ByteBuffer3();
			// SignedInfo is canonicalized again from the signature XML, using the stated method
			// and inclusive namespaces, and that text is what the signature value is checked
			// against.
			TransformPipe pipe = new TransformPipe();
			int num = -1;
			this.WriteSpan(70, 0);
			pipe.SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			pipe.AddTransform(this.session.Reader.CanonicalizationText.GetText(), "SignedInfo", this.GetContent(), this.IsCheckPendingException(), this.session.Reader.InclusiveNamespacesText.GetText());
			pipe.SetInput(this.session.Reader.SignatureXml.GetText(), true);
			signedInfo.SetText(pipe.IsWindowsPlatform());
			// The method text is matched with StartsWithText: RSA-SHA256 and RSA-SHA1 pick RSA
			// with encoding 2 or 0, DSA-SHA1 picks DSA with hash 0, HMAC-SHA1 picks HMAC, and
			// anything else throws 602.
			if (XmlAlgorithmMapper.StartsWithText(this.session.Reader.SignatureMethodText.GetText(), RsaSha256Name))
			{
				rsaVerifier.SetEncoding(2);
				num = 0;
			}
			else
			{
				if (XmlAlgorithmMapper.StartsWithText(this.session.Reader.SignatureMethodText.GetText(), RsaSha1Name))
				{
					rsaVerifier.SetEncoding(0);
					num = 0;
				}
				else
				{
					if (XmlAlgorithmMapper.StartsWithText(this.session.Reader.SignatureMethodText.GetText(), DsaSha1Name))
					{
						dsaVerifier.SetHashAlgorithm(0);
						num = 1;
					}
					else
					{
						if (XmlAlgorithmMapper.StartsWithText(this.session.Reader.SignatureMethodText.GetText(), HmacSha1Name))
						{
							num = 2;
						}
						else
						{
							throw new OpmlException(602, this.FormatWithOne("Signature algorithm '{0}' is not supported.", this.session.Reader.SignatureMethodText.GetText()));
						}
					}
				}
			}
			byte[] array = BufferHelper.ToBytes(signedInfo.GetText());
			byte[] value = BufferHelper.DecodeBase64(this.session.Reader.SignatureValueText.GetText());
			// RSA and DSA both need the certificate holder to have content; without it 611 is
			// thrown before any verification.
			if (num == 0 || num == 1)
			{
				bool flag = this.HasContent(this.Certificate);
				if (!flag)
				{
					throw new OpmlException(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
				}
			}
			if (num == 0)
			{
				rsaVerifier.SetSignerCertificate(this.Certificate);
				rsaVerifier.SetSignature(value);
				rsaVerifier.SetContent(array);
				bool flag = rsaVerifier.VerifyHash();
				if (!flag)
				{
					throw new OpmlException(604, "Failed to verify signature using SignerCert.");
				}
			}
			else
			{
				if (num == 1)
				{
					dsaVerifier.SetSignerCertificate(this.Certificate);
					dsaVerifier.SetSignature(value);
					dsaVerifier.SetDataBuffer(array);
					bool flag = dsaVerifier.VerifySignature();
					if (!flag)
					{
						throw new OpmlException(604, "Failed to verify signature using SignerCert.");
					}
				}
				else
				{
					// HMAC needs a key set through TryCleanupFile or SetContentBytes. The computed
					// value is turned into Base64 text and compared with the stored SignatureValue
					// text.
					ByteBuffer3 computed = new ByteBuffer3();
					bool flag = this.hmacKey.GetLength() > 0;
					if (!flag)
					{
						throw new OpmlException(604, "Failed to verify signature: HMAC key is not set.");
					}
					hmac.SetFinishedFlag(false);
					hmac.SetAlgorithmId(11);
					hmac.AppendRaw(array);
					hmac.AppendOutput(this.hmacKey.GetBytes());
					hmac.HashStream();
					computed.SetText(BufferHelper.ToText(BufferHelper.EncodeBase64(hmac.IsSecurityBypassed(), false)));
					flag = SignedXmlProcessor.TextEqualsFixedTime(computed.GetText(), this.session.Reader.SignatureValueText.GetText());
					if (!flag)
					{
						throw new OpmlException(604, "Failed to verify signature.");
					}
				}
			}
			this.ReportInfo("Finished verifying signature value.");
			this.WriteSpan(90, 0);
		}
		private static bool TextEqualsFixedTime(string a, string b)
		{
			// Two nulls are equal and one null is not. Otherwise every shared position is compared
			// and any length difference is folded into diff, so the loop always runs to the
			// shorter length; "abc" against "abd" gives diff 7 (c^d) and false.
			if (a == null || b == null)
			{
				return a == b;
			}
			int diff = a.Length ^ b.Length;
			for (int i = 0; i < a.Length && i < b.Length; i++)
			{
				diff |= a[i] ^ b[i];
			}
			return diff == 0;
		}
		private void DigestReferences()
		{
			DigestProcessor digester = new DigestProcessor();
			// Reference digesting reports in the 5–45 slice, and the digester takes its settings
			// from this instance through CopyFrom.
			this.SetDepth(5);
			this.SetWidth(45);
			((XmlAlgorithmMapper)digester).SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			digester.CopyFrom(this);
			digester.CalculateDigests(this.session.Reader, this.GetContent(), this.IsCheckPendingException());
		}
		private void BuildSignature()
		{
			this.WriteRange(50, 70, 0, 0);
			this.AddKeyInfo();
			this.session.Reader.BuildSignedInfoXml();
			this.WriteRange(50, 70, 100, 0);
		}
		private void AddKeyInfo()
		{
			// Without a CertificateChain no key data is set. The chain XML, with CRLF removed,
			// goes to X509Data when it contains an <X509Data> element and to KeyValueXml
			// otherwise.
			bool flag = this.CertificateChain != null;
			if (flag)
			{
				ByteBuffer3 keyInfo = new ByteBuffer3();
				keyInfo.LoadText(this.CertificateChain.ToXml(false));
				keyInfo.Replace("\r\n", "");
				flag = keyInfo.Contains("<X509Data>");
				if (flag)
				{
					this.session.Reader.SignatureOutput.X509Data.SetText(keyInfo.GetText());
				}
				else
				{
					this.session.Reader.SignatureOutput.KeyValueXml.SetText(keyInfo.GetText());
				}
			}
		}
		private void WriteSignature()
		{
			SignatureAppender composer = new SignatureAppender();
			// Writing reports in the 75–95 slice with strict mode on; the composer receives the
			// output path text, the segment count, the reader's signature data, the chain and the
			// HMAC key.
			this.SetDepth(75);
			this.SetWidth(95);
			base.SetStrictMode(true);
			((XmlAlgorithmMapper)composer).SetWriter(((XmlAlgorithmMapper)this).GetWriter());
			composer.CopyFrom(this);
			composer.AppendSignature(this, this.session.Writer.GetText(), base.SegmentCount, this.GetContent(), this.IsCheckPendingException(), this.session.Reader, this.CertificateChain, this.hmacKey);
		}
		/// <summary>
		/// Per-run state shared by all steps: the SignatureGenerator reader, the output path text,
		/// the options and the optional logger.
		/// </summary>
		private readonly SchemaDataAccess.SessionBundle session = new SchemaDataAccess.SessionBundle();
		/// <summary>
		/// HMAC key bytes; ResetDocument clears them, so they must be set after any reset and
		/// before Sign or Verify.
		/// </summary>
		private ByteBuffer4 hmacKey;
		/// <summary>
		/// Values written to base.Position: 0 after a run, 1 during verification and after
		/// ResetDocument, 2 during signing.
		/// </summary>
		private const int StateIdle = 0;
		private const int StateVerifying = 1;
		private const int StateSigning = 2;
		/// <summary>
		/// Selector values in VerifySignatureValue: RSA 0, DSA 1, HMAC 2; an unknown method throws
		/// before -1 can be used.
		/// </summary>
		private const int AlgorithmUnknown = -1;
		private const int AlgorithmRsa = 0;
		private const int AlgorithmDsa = 1;
		private const int AlgorithmHmac = 2;
	}
}
