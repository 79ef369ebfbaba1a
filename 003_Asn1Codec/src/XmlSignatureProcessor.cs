/*
 * Signs XML documents and verifies the signatures in them, keeping all signature settings in one
 * shared SignatureBuilder (context.Owner). Signing runs in a fixed order: a
 * ReferenceDigestVerifier computes the reference digests, the signature XML is built with any key
 * certificate, and a SignatureAppender writes it at the location held in context.Detail. Verifying
 * first collects every signature element with a SignatureFinder. For each one it then parses the
 * element, checks every reference digest and checks the signature value over the canonical
 * SignedInfo with RSA, DSA or HMAC. Both paths set base.mode while they run, restore it to 0 in a
 * finally block and report to the host through rowWriter when one was given.
 */
using System;
using System.Collections;

namespace Asn1Codec
{
	/// <summary>
	/// Signs XML documents and verifies XML signatures (XMLDSIG).
	/// </summary>
	internal sealed class XmlSignatureProcessor : TransformSettings
	{
		/// <summary>
		/// Creates the processor; a host implementing <see cref="T:Asn1Codec.IRowWriter" /> receives its events.
		/// </summary>
		public XmlSignatureProcessor(object w, object ac) : base(w, ac)
		{
			// The shared context holds the builder (Owner), the placement location (Detail), the
			// SignatureRelationship value (Index) and the certificates collection (Marker).
			this.context = new PublicKeyInfoCodec.ProcessingContext();
			this.context.Owner = new SignatureBuilder();
			this.signatureElements = new FormVariableList();
			this.context.Detail = new ByteBuffer2();
			this.keyBuffer = new ExtensionChecks();
			this.context.Marker = new NamespaceList();
			this.rowWriter = null;
			// Host events are delivered only when the first argument implements IRowWriter;
			// otherwise every report method below drops them.
			if (w is IRowWriter)
			{
				this.rowWriter = (IRowWriter)w;
			}
			// A PgpException from Reset is swallowed here, so construction succeeds even when the
			// initial reset fails.
			try
			{
				this.Reset();
			}
			catch (PgpException)
			{
			}
			this.hasData = false;
		}

		/// <summary>
		/// Returns the references of this signature.
		/// </summary>
		public NamespaceList GetReferences()
		{
			return this.context.Owner.references;
		}

		/// <summary>
		/// Returns the certificate used to verify the signature.
		/// </summary>
		public ByteSource GetSignerCertificate()
		{
			// The as cast yields null when stream holds something other than a ByteSource.
			return this.stream as ByteSource;
		}

		/// <summary>
		/// Sets the certificate used to verify the signature.
		/// </summary>
		public void SetSignerCertificate(ByteSource w)
		{
			this.stream = w;
		}

		/// <summary>
		/// Returns the certificate whose key information is written into the signature.
		/// </summary>
		public ByteSource GetKeyCertificate()
		{
			return this.fallbackStream;
		}

		/// <summary>
		/// Sets the certificate whose key information is written into the signature.
		/// </summary>
		public void SetKeyCertificate(ByteSource w)
		{
			this.fallbackStream = w;
		}

		/// <summary>
		/// Returns the certificates collection of the processor.
		/// </summary>
		public NamespaceList LogInputInfo()
		{
			return this.context.Marker as NamespaceList;
		}

		/// <summary>
		/// Returns the key bytes used for HMAC signatures.
		/// </summary>
		public byte[] GetSignatureBytes()
		{
			return this.keyBuffer.t();
		}

		/// <summary>
		/// Reads or writes a configuration setting.
		/// </summary>
		/// <param name="w"> The setting. </param>
		/// <returns>
		/// The value of the setting when it is read, otherwise an empty string.
		/// </returns>
		protected internal override string ParseTransformElement(ConfigEntry2 w)
		{
			// Each setting is read when it carries no value and written when it does; a write
			// returns an empty string.
			bool flag = w.IsNamed("SignatureID");
			System.IConvertible result;
			if (flag)
			{
				flag = w.HasNoValue();
				if (flag)
				{
					result = this.GetSignatureId();
				}
				else
				{
					this.SetSignatureId(w.GetRawValue());
					result = "";
				}
			}
			else
			{
				flag = w.IsNamed("SignatureXML");
				if (flag)
				{
					flag = w.HasNoValue();
					if (flag)
					{
						result = this.GetSignatureXml();
					}
					else
					{
						this.SetSignatureXml(w.GetRawValue());
						result = "";
					}
				}
				else
				{
					flag = w.IsNamed("KeyInfoXML");
					if (flag)
					{
						flag = w.HasNoValue();
						if (flag)
						{
							// KeyInfoXML and KeyName read and write fields of signatureWriter
							// directly.
							result = this.context.Owner.signatureWriter.m.Q();
						}
						else
						{
							this.context.Owner.signatureWriter.m.i(w.GetRawValue());
							result = "";
						}
					}
					else
					{
						flag = w.IsNamed("KeyName");
						if (flag)
						{
							flag = w.HasNoValue();
							if (flag)
							{
								result = this.context.Owner.signatureWriter.a.Q();
							}
							else
							{
								this.context.Owner.signatureWriter.a.i(w.GetRawValue());
								result = "";
							}
						}
						else
						{
							flag = w.IsNamed("SignatureRelationship");
							if (flag)
							{
								flag = w.HasNoValue();
								if (flag)
								{
									result = NumberBlock.JoinPair<object, object>("", this.context.Index, 632, 573);
								}
								else
								{
									// The SignatureRelationship value is kept as an integer in
									// context.Index and later passed to the SignatureAppender.
									this.context.Index = w.AsInt();
									result = "";
								}
							}
							else
							{
								// SignerCertCount and SignerCertEncoded can only be read; a write
								// to either falls through to the base class.
								flag = (w.IsNamed("SignerCertCount") && w.HasNoValue());
								if (flag)
								{
									result = NumberBlock.JoinPair<object, object>("", this.context.Owner.signatureWriter.K.r(), 656, 725);
								}
								else
								{
									flag = (w.IsNamed("SignerCertEncoded") && w.HasNoValue());
									if (flag)
									{
										int num = w.GetIndex();
										// An index outside 0 to count minus 1 gives an empty
										// string instead of an exception, so with 2 certificates,
										// index 2 or -1 returns empty.
										flag = (num < 0 || num >= this.context.Owner.signatureWriter.K.r());
										if (flag)
										{
											result = "";
										}
										else
										{
											result = this.context.Owner.signatureWriter.K.a(num);
										}
									}
									else
									{
										// Names not handled above go to the base class, and its
										// result is returned.
										result = base.ParseTransformElement(w);
									}
								}
							}
						}
					}
				}
			}
			return result as string;
		}

		/// <summary>
		/// Passes a message to the host.
		/// </summary>
		/// <param name="w"> The message id. </param>
		/// <param name="ac"> The message text. </param>
		public override void ReportMessage(int w, string ac)
		{
			// Each report method forwards to rowWriter only when a host was given and does nothing
			// otherwise.
			bool flag = this.rowWriter != null;
			if (flag)
			{
				this.rowWriter.o(w, ac);
			}
		}

		/// <summary>
		/// Passes signature information to the host.
		/// </summary>
		/// <param name="w"> The signature id. </param>
		/// <param name="ac"> Whether the signature carries key information. </param>
		public void ReportDetail(string w, bool ac)
		{
			bool flag = this.rowWriter != null;
			if (flag)
			{
				this.rowWriter.F(w, ac);
			}
		}

		/// <summary>
		/// Passes a log message to the host.
		/// </summary>
		/// <param name="w"> The message text. </param>
		public override void OnMessage(string w)
		{
			bool flag = this.rowWriter != null;
			if (flag)
			{
				this.rowWriter.O(w);
			}
		}

		/// <summary>
		/// Passes progress to the host.
		/// </summary>
		/// <param name="w"> The number of bytes processed. </param>
		/// <param name="ac"> The overall progress in percent. </param>
		/// <param name="ad"> The progress of the current step in percent. </param>
		/// <param name="ae"> Set to true by the host to cancel. </param>
		public override void OnProgress(long w, int ac, int ad, bool[] ae)
		{
			bool flag = this.rowWriter != null;
			if (flag)
			{
				this.rowWriter.s(w, ac, ad, ae);
			}
		}

		/// <summary>
		/// Returns the canonicalization method of the signed information.
		/// </summary>
		public int GetReferenceCount()
		{
			// The stored canonicalization method text is converted to its numeric kind.
			// SetReferenceCount performs the reverse conversion, so the two round-trip through the
			// method text.
			int result = this.GetCanonicalizationKind(this.context.Owner.canonicalizationMethod.Q());
			return result;
		}

		/// <summary>
		/// Returns the signature method.
		/// </summary>
		public string GetSignatureMethod()
		{
			return this.context.Owner.signatureMethod.Q();
		}

		/// <summary>
		/// Returns the id of the signature.
		/// </summary>
		public string GetSignatureId()
		{
			return this.context.Owner.signatureId.Q();
		}

		/// <summary>
		/// Returns the XML of the signature.
		/// </summary>
		public string GetSignatureXml()
		{
			return this.context.Owner.signatureXml.Q();
		}

		/// <summary>
		/// Returns the location where the signature is placed.
		/// </summary>
		public string GetBaseUri()
		{
			// Set to "/" by Reset and passed to the appender as the place to write the signature.
			return this.context.Detail.Q();
		}

		/// <summary>
		/// Sets the canonicalization method of the signed information.
		/// </summary>
		public void SetReferenceCount(int w)
		{
			// InputBuffer receives the method text for kind w, and that text is copied into the
			// builder.
			this.WriteCanonicalizationUri(w, this.InputBuffer);
			this.context.Owner.canonicalizationMethod.i(this.InputBuffer.Q());
		}

		/// <summary>
		/// Sets the signature method.
		/// </summary>
		public void SetSignatureMethod(string w)
		{
			this.context.Owner.signatureMethod.i(w);
		}

		/// <summary>
		/// Sets the id of the signature.
		/// </summary>
		public void SetSignatureId(string w)
		{
			this.context.Owner.signatureId.i(w);
		}

		/// <summary>
		/// Sets the XML of the signature.
		/// </summary>
		public void SetSignatureXml(string w)
		{
			this.context.Owner.signatureXml.i(w);
		}

		/// <summary>
		/// Sets the key used for HMAC signatures from text.
		/// </summary>
		public void AppendBuffer(string w)
		{
			// AppendBuffer sets the HMAC key from text and SetSignatureBytes from raw bytes. Both
			// go into keyBuffer, which VerifySignatureValue and WriteSignature read.
			this.keyBuffer.X(w);
		}

		/// <summary>
		/// Sets the location where the signature is placed.
		/// </summary>
		public void AppendBaseUri(string w)
		{
			this.context.Detail.i(w);
		}

		/// <summary>
		/// Sets the key bytes used for HMAC signatures.
		/// </summary>
		public void SetSignatureBytes(byte[] w)
		{
			this.keyBuffer.C(w);
		}

		/// <summary>
		/// Resets the processor.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			// Mode 1 is the verify value; signing and verifying set their own mode and leave 0
			// when they end.
			base.mode = 1;
			this.context.Index = 0;
			// The null checks let Reset run even when these objects have not been created yet, and
			// recreate any that are missing.
			bool flag = this.context.Owner == null;
			if (flag)
			{
				this.context.Owner = new SignatureBuilder();
			}
			flag = (this.signatureElements == null);
			if (flag)
			{
				this.signatureElements = new FormVariableList();
			}
			flag = (this.keyBuffer == null);
			if (flag)
			{
				this.keyBuffer = new ExtensionChecks();
			}
			flag = (this.context.Detail == null);
			if (flag)
			{
				this.context.Detail = new ByteBuffer2();
			}
			this.signatureElements.K();
			this.keyBuffer.b();
			base.SetNamespaceMode(2);
			// The builder is initialized, given the current crypto context, and the placement
			// location returns to "/".
			this.context.Owner.Initialize();
			this.context.Owner.X(base.GetCryptoContext());
			this.context.Detail.i("/");
		}

		/// <summary>
		/// Signs the XML document.
		/// </summary>
		/// <exception cref="T:Asn1Codec.PgpException">Thrown when signing fails.</exception>
		public void GetPreserveWhitespace()
		{
			// Mode 2 marks signing while this call runs, and the finally block sets it back to 0.
			base.mode = 2;
			this.ReportInfo("Starting to sign XML.");
			bool flag = false;
			try
			{
				// With no references, one default reference (URI "/", SHA1, C14N) is added for
				// this call only. The flag then makes the finally block clear the list again, so
				// the caller's empty list stays empty.
				flag = (this.context.Owner.references.ItemCount() == 0);
				if (flag)
				{
					object obj = new SignatureReference();
					DavLockEntry.AddAndGetIndex<ArrayList, object>(this.context.Owner.references, obj as SignatureReference, 'Ǹ', 488);
				}
				// Input is read first unless there is no sourceStream and readFromProgressEvent is
				// false, and the text read is kept through AppendStateName.
				bool readInput = !(this.sourceStream == null && !this.readFromProgressEvent);
				if (readInput)
				{
					ByteBuffer2 qbX = new ByteBuffer2();
					this.ReadProcessOutput(qbX);
					this.AppendStateName(qbX.Q());
				}
				this.SetRoundState(0, 100, 0, 0);
				// The order matters: the signature XML is built from the digest values just
				// computed, and it is written only after it has been built.
				this.ComputeReferenceDigests();
				this.BuildSignedInfo();
				this.WriteSignature();
				this.SetRoundState(0, 100, 100, 0);
			}
			finally
			{
				this.ReportInfo("Finished signing XML.");
				base.mode = 0;
				if (flag)
				{
					HashWriter.ClearArrayList<ArrayList>(this.context.Owner.references, 801, 834);
				}
				// RunProcess receives the state name, which is then emptied even when signing
				// failed, so no text is left over for the next call.
				this.RunProcess(this.GetStateName());
				this.AppendStateName("");
			}
		}

		/// <summary>
		/// Verifies the signatures of the XML document.
		/// </summary>
		/// <exception cref="T:Asn1Codec.PgpException">Thrown when a signature is not valid.</exception>
		public void Verify()
		{
			// Mode 1 marks verification while this call runs, and the finally block sets it back
			// to 0.
			base.mode = 1;
			this.ReportInfo("Starting to verify signature(s).");
			base.LogInputInfo();
			try
			{
				bool flag = !(this.sourceStream == null && !this.readFromProgressEvent);
				if (flag)
				{
					ByteBuffer2 qbX = new ByteBuffer2();
					this.ReadProcessOutput(qbX);
					this.AppendStateName(qbX.Q());
				}
				this.SetRoundState(0, 100, 0, 0);
				this.FindSignatures();
				this.SetRoundState(50, 95, 0, 0);
				for (int i = 0; i < this.signatureElements.r(); i++)
				{
					// Finding the signatures covers progress 0 to 50, and the signatures share 50
					// to 95 in equal integer slices. With 3 signatures, i = 0 gets 50 to 65, i = 1
					// gets 65 to 80 and i = 2 gets 80 to 95. FindSignatures throws when none is
					// found, so the division never sees zero.
					int num = 50 + 45 * i / this.signatureElements.r();
					int num2 = 50 + 45 * (i + 1) / this.signatureElements.r();
					this.ReportInfo(this.FormatInt("Verifying signature {0}:", i));
					this.SetProgressMin(num);
					this.SetProgressMax(num2);
					// A failing signature throws and stops the loop, so later signatures are not
					// checked.
					this.VerifySignature(this.signatureElements.a(i));
				}
				this.SetRoundState(50, 95, 100, 0);
				this.SetRoundState(0, 100, 100, 0);
			}
			finally
			{
				this.ReportInfo("Finished verify signature(s).");
				base.mode = 0;
				this.RunProcess(this.GetStateName());
				this.AppendStateName("");
			}
		}

		/// <summary>
		/// Finds the signatures in the XML document.
		/// </summary>
		/// <exception cref="T:Asn1Codec.PgpException">Thrown when the document contains no signature.</exception>
		private void FindSignatures()
		{
			// The finder shares this processor's crypto context and state and fills
			// signatureElements with one XML string per signature.
			NamespaceXmlWriter obj = new SignatureFinder();
			base.ReportPercent(5);
			this.ReportStep(45);
			((SignatureFinder)obj).SetCryptoContext(base.GetCryptoContext());
			((SignatureFinder)obj).CopyStateFrom(this);
			((SignatureFinder)obj).FindSignatureElements(this.signatureElements);
			bool flag = this.signatureElements.r() == 0;
			if (flag)
			{
				throw new PgpException(PipeBase.StateCanceled, "Cannot find a valid signature in the XML document.");
			}
		}

		/// <summary>
		/// Verifies one signature of the document.
		/// </summary>
		/// <param name="w"> The XML of the signature. </param>
		private void VerifySignature(string w)
		{
			// num and num2 bound the progress slice set by Verify, and the later steps report
			// fractions of it.
			int num = base.GetCompressionId();
			int num2 = base.GetCurrentRound();
			// A new empty ByteSource is used when no signer certificate was set.
			bool flag = this.stream == null;
			if (flag)
			{
				this.stream = new ByteSource();
			}
			ByteSource certificate = new ByteSource();
			// The builder is prepared and given this signature's XML before ParseSignatureElement
			// fills it and the certificate it finds.
			this.context.Owner.Prepare(true);
			base.AddNamespaces("");
			this.context.Owner.signatureXml.i(w);
			this.StartRound(10, 0);
			this.context.Owner.ParseSignatureElement(this, certificate);
			this.StartRound(30, 0);
			// When the signature carries key information, the certificate parsed from it replaces
			// any signer certificate set by the caller.
			flag = this.context.Owner.signatureWriter.drk;
			if (flag)
			{
				this.stream = certificate;
			}
			this.ReportWarning("Firing SignatureInfo event.");
			// The host is told about the signature before the references are logged and checked.
			// Changes it makes through GetReferences or SetSignerCertificate during that event are
			// therefore used.
			this.ReportDetail(this.GetSignatureId(), this.context.Owner.signatureWriter.drk);
			this.ReportWarning("SignatureInfo event has returned. The current references are:");
			this.context.Owner.LogReferences();
			// With a slice of 50 to 65, this reports 50 + 15 * 35 / 100 = 55 and steps to 50 + 15
			// * 65 / 100 = 59, using integer division.
			base.ReportPercent(num + (num2 - num) * 35 / 100);
			this.ReportStep(num + (num2 - num) * 65 / 100);
			// Digests are checked before the signature value, so a wrong digest throws before any
			// key is used.
			this.VerifyReferenceDigests();
			base.ReportPercent(num);
			this.ReportStep(num2);
			this.VerifySignatureValue();
		}

		/// <summary>
		/// Verifies the digest values of all references.
		/// </summary>
		private void VerifyReferenceDigests()
		{
			this.ReportInfo("Verifying digest value for all references.");
			ReferenceDigestVerifier verifier = new ReferenceDigestVerifier();
			verifier.SetCryptoContext(base.GetCryptoContext());
			verifier.CopyStateFrom(this);
			// The same whitespace and line-ending settings as in signing are passed, so both paths
			// digest the same canonical text.
			verifier.VerifyDigests(this.context.Owner, base.GetPreserveWhitespace(), this.GetNormalizeLineEndings());
			this.ReportInfo("Finished verifying digest value for all references.");
		}

		/// <summary>
		/// Verifies the signature value over the signed information.
		/// </summary>
		/// <exception cref="T:Asn1Codec.PgpException">Thrown when the signature value does not match.</exception>
		private void VerifySignatureValue()
		{
			this.ReportInfo("Starting to verify signature value.");
			RsaTransform rsaVerifier = new RsaTransform(null, new object());
			DsaSignatureMethod dsaVerifier = new DsaSignatureMethod(null, new object());
			HashingStream hmac = new HashingStream(null, new object());
			ByteBuffer2 qbX = new ByteBuffer2();
			TransformChain chain = new TransformChain();
			int num = -1;
			this.StartRound(70, 0);
			chain.SetCryptoContext(base.GetCryptoContext());
			// The SignedInfo element of the signature XML is canonicalized with the builder's
			// method and inclusive namespaces. Its text, UTF-8 encoded, is what the signature
			// value is checked against.
			chain.AddConfiguredProcessor(this.context.Owner.canonicalizationMethod.Q(), "SignedInfo", base.GetPreserveWhitespace(), this.GetNormalizeLineEndings(), this.context.Owner.inclusiveNamespaces.Q());
			chain.ProcessFirst(this.context.Owner.signatureXml.Q(), true);
			qbX.i(chain.GetResult());
			// The signature method picks the verifier. RSA-SHA256 gives hash type 2 and RSA-SHA1
			// type 0 on the RSA verifier, DSA-SHA1 uses the DSA verifier and HMAC-SHA1 the hmac
			// stream; any other method throws before anything is decoded.
			bool flag = PipeBase.MatchesToken(this.context.Owner.signatureMethod.Q(), PipeBase.RsaSha256Name);
			if (flag)
			{
				rsaVerifier.SetHashType(2);
				num = 0;
			}
			else
			{
				flag = PipeBase.MatchesToken(this.context.Owner.signatureMethod.Q(), PipeBase.RsaSha1Name);
				if (flag)
				{
					rsaVerifier.SetHashType(0);
					num = 0;
				}
				else
				{
					flag = PipeBase.MatchesToken(this.context.Owner.signatureMethod.Q(), PipeBase.DsaSha1Name);
					if (flag)
					{
						dsaVerifier.SetHashMode(0);
						num = 1;
					}
					else
					{
						flag = PipeBase.MatchesToken(this.context.Owner.signatureMethod.Q(), PipeBase.HmacSha1Name);
						if (!flag)
						{
							throw new PgpException(PipeBase.StateWriting, this.FormatOne("Signature algorithm '{0}' is not supported.", this.context.Owner.signatureMethod.Q()));
						}
						num = 2;
					}
				}
			}
			byte[] data = TextCodec3.EncodeUtf8Bytes(qbX.Q());
			// The signature value is Base64-decoded for RSA and DSA; the HMAC path compares text
			// instead and does not use this array.
			byte[] array = TextCodec3.DecodeBase64Text(this.context.Owner.signatureValue.Q());
			flag = (num == 0 || num == 1);
			if (flag)
			{
				// RSA and DSA need a certificate with content, whether the caller set it or it was
				// taken from the signature.
				flag = !this.HasContent(this.stream);
				if (flag)
				{
					throw new PgpException(PipeBase.StateBusy, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
				}
			}
			flag = (num == 0);
			if (flag)
			{
				rsaVerifier.SetCounterCertificate(this.stream);
				rsaVerifier.SetSignatureValue(array);
				rsaVerifier.SetInputData(data);
				flag = !rsaVerifier.VerifyHash();
				if (flag)
				{
					throw new PgpException(PipeBase.StateError, "Failed to verify signature using SignerCert.");
				}
			}
			else
			{
				flag = (num == 1);
				if (flag)
				{
					dsaVerifier.SetSignerCertificate(this.stream);
					dsaVerifier.SetSignatureBytes(array);
					dsaVerifier.SetHashValue(data);
					flag = !dsaVerifier.VerifyData();
					if (flag)
					{
						throw new PgpException(PipeBase.StateError, "Failed to verify signature using SignerCert.");
					}
				}
				else
				{
					ByteBuffer2 expected = new ByteBuffer2();
					hmac.SetInitialized(false);
					// The canonical SignedInfo bytes go to SetKeyBytes and the key buffer to
					// SetBuffer. When keyBuffer.P() is not positive, verification fails before
					// Process runs.
					hmac.SetAlgorithm(11);
					hmac.SetKeyBytes(data);
					flag = (this.keyBuffer.P() <= 0);
					if (flag)
					{
						throw new PgpException(PipeBase.StateError, "Failed to verify signature: HMAC key is not set.");
					}
					hmac.SetBuffer(this.keyBuffer.t());
					hmac.Process();
					// The computed result is turned into text and tested against the stored
					// signature value as it is, without Base64-decoding the stored value.
					expected.i(TextCodec3.DecodeAsciiOrLatin1(TextCodec3.ConvertBytesWithFlag(hmac.GetSignerCertificate(), false)));
					flag = !expected.jj(this.context.Owner.signatureValue.Q());
					if (flag)
					{
						throw new PgpException(PipeBase.StateError, "Failed to verify signature.");
					}
				}
			}
			this.ReportInfo("Finished verifying signature value.");
			this.StartRound(90, 0);
		}

		/// <summary>
		/// Calculates the digest value of every reference of the signature.
		/// </summary>
		private void ComputeReferenceDigests()
		{
			ReferenceDigestVerifier verifier = new ReferenceDigestVerifier();
			base.ReportPercent(5);
			this.ReportStep(45);
			verifier.SetCryptoContext(base.GetCryptoContext());
			verifier.CopyStateFrom(this);
			// The fresh digest values stay on the builder's references, and a reference reported
			// as not found stops signing with an exception.
			verifier.ComputeDigests(this.context.Owner, base.GetPreserveWhitespace(), this.GetNormalizeLineEndings());
		}

		/// <summary>
		/// Builds the XML of the signature from its settings.
		/// </summary>
		private void BuildSignedInfo()
		{
			this.SetRoundState(50, 70, 0, 0);
			// The key certificate is applied to the builder before the signature XML is built.
			this.ApplyKeyCertificate();
			this.context.Owner.BuildSignatureXml();
			this.SetRoundState(50, 70, 100, 0);
		}

		/// <summary>
		/// Writes the key certificate, when set, into the key information of the signature.
		/// </summary>
		private void ApplyKeyCertificate()
		{
			bool flag = this.fallbackStream != null;
			if (flag)
			{
				ByteBuffer2 qbX = new ByteBuffer2();
				// The text from the key certificate goes into one of two signatureWriter fields,
				// chosen by the jR test with "<X509Data>"; with no key certificate, nothing is
				// written.
				qbX.u(this.fallbackStream.K(false));
				qbX.fG("\r\n", "");
				flag = qbX.jR("<X509Data>");
				if (flag)
				{
					this.context.Owner.signatureWriter.j.i(qbX.Q());
				}
				else
				{
					this.context.Owner.signatureWriter.N.i(qbX.Q());
				}
			}
		}

		/// <summary>
		/// Writes the calculated signature into the XML document.
		/// </summary>
		private void WriteSignature()
		{
			SignatureAppender appender = new SignatureAppender();
			base.ReportPercent(75);
			this.ReportStep(95);
			this.SetTrackProgress(true);
			appender.SetCryptoContext(base.GetCryptoContext());
			appender.CopyStateFrom(this);
			// The appender receives everything needed to place the signature: the location
			// (default "/"), the SignatureRelationship value, the whitespace settings, the
			// builder, the key certificate and the HMAC key.
			appender.AppendSignature(this, this.context.Detail.Q(), this.context.Index, base.GetPreserveWhitespace(), this.GetNormalizeLineEndings(), this.context.Owner, this.fallbackStream, this.keyBuffer);
		}

		/// <summary>
		/// These values match the literals given to base.mode: 0 when idle, 1 while verifying, 2
		/// while signing.
		/// </summary>
		private const int ModeIdle = 0;

		private const int ModeVerify = 1;

		private const int ModeSign = 2;

		/// <summary>
		/// The algorithm codes match the values VerifySignatureValue assigns to num. -1 lasts only
		/// until a supported method is found, and an unsupported method throws instead.
		/// </summary>
		private const int AlgorithmUnknown = -1;

		private const int AlgorithmRsa = 0;

		private const int AlgorithmDsa = 1;

		private const int AlgorithmHmac = 2;

		/// <summary>
		/// One XML string per signature found by FindSignatures, verified in that order.
		/// </summary>
		private FormVariableList signatureElements;

		/// <summary>
		/// The HMAC key, set from text or bytes and passed to the appender when signing.
		/// </summary>
		private ExtensionChecks keyBuffer;

		/// <summary>
		/// Null when the host does not implement IRowWriter.
		/// </summary>
		private IRowWriter rowWriter;

		/// <summary>
		/// Reset reinitializes the builder held here rather than replacing it, unless it is null.
		/// </summary>
		private PublicKeyInfoCodec.ProcessingContext context;
	}
}
