/*
 * Unwraps a PKCS#7/S/MIME message one layer at a time and writes the innermost content to an
 * output stream. ProcessMessage reads the input in chunks and passes each chunk down four chained
 * stage methods: decryption, decompression outside a signature, signature verification, and
 * decompression inside a signature, ending in ProcessOutputChunk. Each stage first gathers its own
 * layer's headers through ExtractHeaders, then checks them to decide whether to open a decryptor,
 * decompressor or verifier. Opening a layer clears headers so the next layer's headers can be
 * read. Flags in state and in the private fields record which layers exist and whose headers are
 * parsed, so the stages depend on running in this order. For unsigned content with a nonzero
 * operationMode, the output is also hashed.
 */
namespace Asn1Codec
{
	using System;
	using System.IO;

	internal sealed partial class SmimeProcessor : ScriptSession, CursorSource
	{
		/// <summary>
		/// Error code thrown when encryption or a signature was required but the message lacks it.
		/// </summary>
		public const int ExpectedDataErrorCode = 773;

		/// <summary>
		/// Stage names used as keys for every LogText and LogBytes call, so each layer's bytes are
		/// logged separately.
		/// </summary>
		public const string InputStageName = ".input";

		public const string DecryptStageName = ".decrypt";

		public const string DecompressStageName = ".decompress";

		public const string VerifyStageName = ".verify";

		public const string DebugStageName = ".debug";

		/// <summary>
		/// Test bit for a non-ASCII byte in DecodeHeaderText and IsTextContent.
		/// </summary>
		public const int HighBitMask = 128;

		/// <summary>
		/// Once more than this many bytes are buffered without a header terminator, and the
		/// buffered prefix is not header text, ExtractHeaders stops waiting for headers.
		/// </summary>
		public const int MaxBufferSize4 = 4096;

		public const int StateInitial = 0;

		public const int StateActive = 1;

		public const int StateFinished = 2;

		public const int NotFound = -1;

		public static byte[] ColonBytes = new byte[] { 58 };

		/// <summary>
		/// Selects the digest algorithm in InitializeDigest (1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5
		/// sha-384, 6 sha-512). It also decides which of the two digest getters returns bytes; 0
		/// turns off hashing of unsigned output.
		/// </summary>
		private int operationMode;

		/// <summary>
		/// True when a compressed layer was found inside signed data, so decompression runs after
		/// verification rather than before it.
		/// </summary>
		private bool decompressAfterVerify;

		/// <summary>
		/// Passed to the MimePartWriter created in ProcessOutputChunk.
		/// </summary>
		private bool preserveHeaders;

		/// <summary>
		/// Set when an encrypted layer is being processed; SetHeaderParsed can set it beforehand,
		/// which forces a decryptor to be created whatever the headers say.
		/// </summary>
		private bool decrypting;

		/// <summary>
		/// Marks that the headers of the decompressed content have been consumed, in either
		/// decompression position.
		/// </summary>
		private bool innerHeadersParsed;

		/// <summary>
		/// Ensures the header block is fed to the digest only once, ahead of the first content
		/// bytes.
		/// </summary>
		private bool digestHeadersWritten;

		private bool allowFallback;

		/// <summary>
		/// Headers of the layer currently being read. It is cleared whenever a layer is opened, and
		/// refilled by ExtractHeaders from the next layer's content.
		/// </summary>
		private string headers;

		private string contentOid;

		private string keyAlgorithmOid;

		private string recipientCertPath;

		private string algorithmName;

		private StreamAdapter output;

		private CertificateHolder rolloverCertificate;

		private EntryList signerAttributes;

		private SmimeDecryptor decryptor;

		private Base64Decoder2 decompressor;

		private bool textMode;

		private bool strict;

		private bool legacy;

		private FunctionArgs logWriter;

		/// <summary>
		/// Holds most per-message flags and results shared by the stage methods; several members
		/// are used here under names that differ from their role.
		/// </summary>
		private SignatureCheck.VerificationState state = new SignatureCheck.VerificationState();

		/// <summary>
		/// Convenience overload: not secure, and neither encryption nor a signature is required.
		/// </summary>
		internal SmimeProcessor(AttributeCollector collector, object owner, StreamAdapter output) : this(collector, owner, output, false, false, false)
		{
		}

		internal SmimeProcessor(AttributeCollector collector, object owner, StreamAdapter output, bool secure) : this(collector, owner, output, secure, false, false)
		{
		}

		/// <summary>
		/// Every field is reset first, then the arguments are applied. secure goes to
		/// state.IsFinished, which gates detection of encrypted and signed layers.
		/// requireEncryption and requireSignature make ProcessMessage and ProcessDecompressChunk
		/// throw when that layer is missing. IsVerified starts true so that the base64
		/// transfer-encoding check in ProcessOutputChunk runs once.
		/// </summary>
		internal SmimeProcessor(AttributeCollector collector, object owner, StreamAdapter output, bool secure, bool requireEncryption, bool requireSignature) : base(owner)
		{
			state.IsFinished = false;
			operationMode = 0;
			state.IsUpdated = false;
			decompressAfterVerify = false;
			preserveHeaders = true;
			decrypting = false;
			innerHeadersParsed = false;
			state.IsTrusted = false;
			state.IsHashed = false;
			digestHeadersWritten = false;
			state.IsGenerated = true;
			state.IsEncrypted = false;
			state.IsWritable = false;
			state.IsActive = false;
			state.IsChecked = false;
			allowFallback = true;
			state.IsReadOnly = false;
			state.Payload = new byte[0];
			state.Title = "";
			state.Origin = "";
			headers = "";
			state.Name = "";
			contentOid = "";
			keyAlgorithmOid = "";
			state.Tag = "";
			recipientCertPath = "";
			state.Label = "";
			state.Identifier = "";
			algorithmName = "";
			state.Path = "";
			state.Detail = "";
			state.Signer = null;
			this.output = null;
			state.Certificate = null;
			state.Options = null;
			rolloverCertificate = null;
			signerAttributes = null;
			state.Context = null;
			decryptor = null;
			decompressor = null;
			state.Parameters = null;
			state.IsVerified = true;
			state.Result = null;
			textMode = false;
			strict = true;
			state.IsLocked = false;
			legacy = false;
			state.IsRevoked = true;
			logWriter = null;
			state.RetryCount = 0;
			state.Timestamp = null;
			state.Timestamp = collector;
			this.output = output;
			state.IsFinished = secure;
			state.IsWritable = requireEncryption;
			state.IsActive = requireSignature;
		}

		/// <summary>
		/// Returns the message digest only when operationMode is nonzero; it is empty until
		/// ProcessMessage has finished.
		/// </summary>
		public byte[] AreEventsSynchronized()
		{
			return operationMode != 0 ? BufferHelper.h(state.Payload, false) : new byte[0];
		}

		/// <summary>
		/// Counterpart of the method above, returning the payload only when operationMode is 0.
		/// </summary>
		public byte[] GetRawOutputBytes()
		{
			return operationMode == 0 ? BufferHelper.h(state.Payload, false) : new byte[0];
		}

		public void SetOperationMode(int mode)
		{
			operationMode = mode;
		}

		public void SetCertificate(CertificateHolder certificate)
		{
			state.Certificate = certificate;
		}

		public void SetRolloverCertificate(CertificateHolder certificate)
		{
			rolloverCertificate = certificate;
		}

		/// <summary>
		/// Returns the headers that introduced the compressed layer, or "" if there was none.
		/// </summary>
		public string IsMasterThreadEnabled()
		{
			return state.Origin;
		}

		/// <summary>
		/// The output is wrapped in a MimePartWriter only after SetOutputFlag(true) and the first
		/// output chunk. Until then this and the next three getters return null or "".
		/// </summary>
		public byte[] GetOutputSinkBytes()
		{
			byte[] bytes;
			if (output is MimePartWriter)
			{
				bytes = ((MimePartWriter) output).GetContentBytes();
			}
			else
			{
				bytes = null;
			}

			return bytes;
		}

		public string AcquireMasterThread()
		{
			string contentType;
			if (output is MimePartWriter)
			{
				contentType = ((MimePartWriter) output).GetContentType();
			}
			else
			{
				contentType = "";
			}

			return contentType;
		}

		public string GetOutputSinkId()
		{
			string fileName;
			if (output is MimePartWriter)
			{
				fileName = ((MimePartWriter) output).GetFileName();
			}
			else
			{
				fileName = "";
			}

			return fileName;
		}

		public string IsAbsoluteTimeout()
		{
			string outputName;
			if (output is MimePartWriter)
			{
				outputName = ((MimePartWriter) output).GetOutputName();
			}
			else
			{
				outputName = "";
			}

			return outputName;
		}

		public void SetPreserveHeaders(bool value)
		{
			preserveHeaders = value;
		}

		public void SetThreadCulture(string value)
		{
			state.Tag = value;
		}

		public void SetLogWriter(FunctionArgs writer)
		{
			logWriter = writer;
		}

		/// <summary>
		/// Sets decrypting rather than any header flag; see the field comment.
		/// </summary>
		public void SetHeaderParsed(bool value)
		{
			decrypting = value;
		}

		/// <summary>
		/// Returns the outer headers saved when a decryptor was opened.
		/// </summary>
		public string UpdateDeadline()
		{
			return state.Name;
		}

		/// <summary>
		/// Both OIDs are filled in from the decryptor after FinishDecryption, so they stay "" for
		/// unencrypted messages.
		/// </summary>
		public string IsWindowsPlatform()
		{
			return contentOid;
		}

		public string GetSyncRoot()
		{
			return keyAlgorithmOid;
		}

		/// <summary>
		/// Returns the current headers, which after processing are those of the innermost layer
		/// read.
		/// </summary>
		public string GetRecordFile()
		{
			return headers;
		}

		public void SetDisableSecurityChecks(bool value)
		{
			state.IsGenerated = value;
		}

		public void SetOutputFlag(bool value)
		{
			state.IsEncrypted = value;
		}

		public void SetRecipientCertPath(string path)
		{
			recipientCertPath = path;
		}

		public void SetSignerName(string value)
		{
			state.Label = value;
		}

		/// <summary>
		/// Returns the headers that announced the signed layer.
		/// </summary>
		public string GetThreadCulture()
		{
			return state.Path;
		}

		/// <summary>
		/// Returns the hash name reported by the verifier.
		/// </summary>
		public string GetPollInterval()
		{
			return state.Detail;
		}

		public void SetChecksumFlag(bool value)
		{
			state.IsChecked = value;
		}

		/// <summary>
		/// The signer certificate is available only once a verifier exists; before that, null is
		/// returned.
		/// </summary>
		public CertificateHolder GetCertificate()
		{
			return (state.Parameters != null) ? state.Parameters.GetSignerCertificate() : null;
		}

		/// <summary>
		/// The list is stored for a verifier created later and is also forwarded to one that
		/// already exists, so it may be called before or during processing.
		/// </summary>
		public void SetSignerInfo(EntryList certificates)
		{
			state.Options = certificates;
			if (state.Parameters != null)
			{
				state.Parameters.SetCertificates(certificates);
			}
		}

		/// <summary>
		/// Returns the content type the verifier reported when it finished.
		/// </summary>
		public string GetSignatureName()
		{
			return state.Identifier;
		}

		/// <summary>
		/// Returns the verifier's algorithm name as a string, not a certificate.
		/// </summary>
		public string GetSignerCertificate()
		{
			return algorithmName;
		}

		public EntryList GetSignerInfo()
		{
			return signerAttributes;
		}

		public bool UpdateLastActivity()
		{
			return textMode;
		}

		public void SetPlatformSecurityApi(bool value)
		{
			textMode = value;
		}

		public void SetStrict(bool value)
		{
			strict = value;
		}

		public void SetSkipMarker(bool value)
		{
			state.IsLocked = value;
		}

		public void SetLegacy(bool value)
		{
			legacy = value;
		}

		public void SetUseAlternate(bool value)
		{
			state.IsRevoked = value;
		}

		public int GetFormatFlags()
		{
			return state.RetryCount;
		}

		public void SetFormatFlags(int value)
		{
			state.RetryCount = value;
		}

		public void SetIntegrity(bool value)
		{
			allowFallback = value;
		}

		/// <summary>
		/// True when the decryptor reported a fallback key after FinishDecryption.
		/// </summary>
		public bool IsHashed()
		{
			return state.IsReadOnly;
		}

		/// <summary>
		/// Drives the whole message. It decides whether the outer layer is encrypted, reads the
		/// input to its end, then finishes each opened component and stores its results.
		/// IOExceptions from reading or processing become OpmlExceptions. When the IOException
		/// message is empty, its ToString text is used instead.
		/// </summary>
		public void ProcessMessage(string messageHeaders, StreamAdapter input)
		{
			int read;
			byte[] buffer;
			state.Title = messageHeaders;
			headers = messageHeaders;
			LogText(InputStageName, "==Headers==\r\n" + messageHeaders);
			// Decryption is skipped unless decrypting was preset, or the session is secure and the
			// headers yield hits for both the pkcs7-mime and enveloped-data markers. A result of
			// -1 from StringIndexer.N counts as a miss.
			bool skipDecryption = !decrypting && (!state.IsFinished
				|| StringIndexer.N(MelmeTro.includes.infoModal_rst.GetPathPart(headers, 947, 900), "application/pkcs7-mime", 240, 128) == -1
				|| StringIndexer.N(MelmeTro.includes.infoModal_rst.GetPathPart(headers, 189, 138), "enveloped-data", 678, 726) == -1);
			if (!skipDecryption)
			{
				// The outer headers are kept in state.Name before headers is cleared for the
				// decrypted content.
				state.Name = headers;
				decrypting = true;
				decryptor = new SmimeDecryptor(state.Timestamp, this, state.Certificate, recipientCertPath, state.Label, strict);
				decryptor.SetAllowFallback(allowFallback);
				decryptor.SetRequireOaep(state.IsLocked);
				if (rolloverCertificate != null)
				{
					decryptor.AddRecipient(rolloverCertificate);
				}

				string[] lines = new string[]
				{
					"==Decryptor==\r\n   Cert         : ",
					state.Certificate != null ? ("Issuer(" + state.Certificate.WP() + ") SeriNum(" + state.Certificate.Ta() + ") Subject(" + state.Certificate.Wx() + ")") : "Null",
					"\r\n   RecipientCert: ",
					recipientCertPath,
					"\r\n   RecipCertFile: ",
					state.Label,
					"\r\n   RolloverCert : ",
					rolloverCertificate != null ? ("Issuer(" + rolloverCertificate.WP() + ") SeriNum(" + rolloverCertificate.Ta() + ") Subject(" + rolloverCertificate.Wx() + ")") : "Null"
				};
				LogText(InputStageName, string.Concat(lines));
				headers = "";
				// Restarts the digest so that it covers only content beneath this layer.
				InitializeDigest();
			}
			else if (state.IsWritable)
			{
				throw new OpmlException(ExpectedDataErrorCode, "Encryption was expected, and an unencrypted message was received.");
			}

			LogText(InputStageName, "\r\n\r\n==Input Content==\r\n");
			read = 0;
			buffer = new byte[262144];
			try
			{
				// Without a decryptor, chunks go straight into the stage chain; with one, the
				// decryptor receives them.
				while ((read = input.Read(buffer)) > 0)
				{
					LogBytes(InputStageName, buffer, 0, read);
					LogText(DebugStageName, "\r\n===Read " + read + " bytes===\r\n");
					LogBytes(DebugStageName, buffer, 0, read);
					if (decryptor != null)
					{
						decryptor.ReadDecrypted(buffer, 0, read);
					}
					else
					{
						ProcessDecryptChunk(buffer, 0, read, false);
					}

					WaitForMilliseconds(0);
				}

				// Finishing follows the direction of data flow. Decompression placed before
				// verification finishes before the verifier, so its remaining output still reaches
				// the verifier. Decompression placed inside the signature finishes after it.
				if (decryptor != null)
				{
					LogText(DebugStageName, "\r\n===Start decryptor.finish()===\r\n");
					decryptor.FinishDecryption();
					LogText(DebugStageName, "\r\n===End decryptor.finish()===\r\n");
					contentOid = decryptor.GetContentOid();
					keyAlgorithmOid = decryptor.GetKeyAlgorithmOid();
					state.IsReadOnly = decryptor.HasFallbackKey();
				}

				if (!decompressAfterVerify && decompressor != null)
				{
					decompressor.Finish();
				}

				if (state.Parameters != null)
				{
					state.Parameters.Finish();
					state.Identifier = state.Parameters.GetContentType();
					signerAttributes = state.Parameters.GetAttributes();
					state.Payload = state.Parameters.GetMessageDigest();
					state.Detail = state.Parameters.GetHashName();
					algorithmName = state.Parameters.GetAlgorithmName();
				}

				if (decompressAfterVerify && decompressor != null)
				{
					decompressor.Finish();
				}

				// Unsigned content takes its digest from the local hash. Signed content already
				// took state.Payload from the verifier above.
				if (!state.IsChecked)
				{
					FinishDigest();
				}

				WaitUntilDeadline();
				// A write failure during flush is reported with the same error code as write
				// failures in ProcessOutputChunk.
				if (output != null)
				{
					try
					{
						output.Flush();
					}
					catch (IOException writeError)
					{
						throw new OpmlException(SessionBase.RecordWriteErrorCode, "Error writing data (" + OpmlException.GetTrimmedMessage(writeError, true) + ").");
					}
				}
			}
			catch (IOException readError)
			{
				if (BufferHelper.IsNullOrEmpty(readError.Message))
				{
					throw new OpmlException(readError, readError.ToString());
				}
				else
				{
					throw new OpmlException(readError);
				}
			}
		}

		/// <summary>
		/// Decryption stage. While the decrypted layer's headers are incomplete it only buffers and
		/// returns. It then checks whether compressed data sits outside any signature, and passes
		/// bytes either to the decompressor or to ProcessDecompressChunk.
		/// </summary>
		public void ProcessDecryptChunk(byte[] data, int offset, int count, bool final)
		{
			if (decryptor != null)
			{
				LogBytes(DecryptStageName, data, offset, count);
			}

			if (decrypting && !state.IsTrusted)
			{
				// The returned array holds only the bytes after the headers, so offset and count
				// are reset to cover it.
				data = ExtractHeaders(data, offset, count, final);
				offset = 0;
				count = data.Length;
				if (!state.IsTrusted)
				{
					return;
				}
			}

			// Checked only while no decompressor and no verifier exist, so the compression test
			// happens once per message at this level.
			if (decompressor == null && state.Parameters == null)
			{
				bool compressed = StringIndexer.N(MelmeTro.includes.infoModal_rst.GetPathPart(headers, 913, 934), "application/pkcs7-mime", 440, 456) != -1
					&& StringIndexer.N(MelmeTro.includes.infoModal_rst.GetPathPart(headers, 17, 38), "compressed-data", 417, 465) != -1;
				if (compressed)
				{
					state.Origin = headers;
					state.IsUpdated = true;
					decompressAfterVerify = false;
					decompressor = new Base64Decoder2(this, headers, decompressAfterVerify);
					headers = "";
					InitializeDigest();
				}
			}

			if (!decompressAfterVerify && decompressor != null)
			{
				decompressor.DecodeInto(data, offset, count);
			}
			else
			{
				ProcessDecompressChunk(data, offset, count, final);
			}
		}

		/// <summary>
		/// Stage after outer decompression. It reads the decompressed content's headers, then
		/// decides whether this layer is signed. Bytes go to the verifier or on to
		/// ProcessVerifyChunk.
		/// </summary>
		public void ProcessDecompressChunk(byte[] data, int offset, int count, bool final)
		{
			if (!decompressAfterVerify && decompressor != null)
			{
				LogBytes(DecompressStageName, data, offset, count);
			}

			// Applies only when decompression happens before verification; the inner-decompression
			// case reads its headers in ProcessOutputChunk.
			if (state.IsUpdated && !decompressAfterVerify && !innerHeadersParsed)
			{
				data = ExtractHeaders(data, offset, count, final);
				offset = 0;
				count = data.Length;
				if (!innerHeadersParsed)
				{
					return;
				}
			}

			if (state.Parameters == null)
			{
				// A layer counts as signed when SetChecksumFlag forced it, or in secure mode when
				// either multipart/signed or signed-data yields a hit.
				bool signed = state.IsChecked || (state.IsFinished
					&& (StringIndexer.N(MelmeTro.includes.infoModal_rst.GetPathPart(headers, 717, 762), "multipart/signed", 24, 104) != -1
					|| StringIndexer.N(MelmeTro.includes.infoModal_rst.GetPathPart(headers, 194, 245), "signed-data", 4, 116) != -1));
				if (signed)
				{
					state.Path = headers;
					state.IsChecked = true;
					state.Parameters = new Pkcs7VerifyStream(state.Timestamp, this, state.Options, headers, strict, state.IsRevoked);
					state.Parameters.SetTextMode(textMode);
					state.Parameters.SetRequireSignature(legacy);
					headers = "";
				}
				else if (state.IsActive)
				{
					// This test reruns on every chunk while no verifier exists, so a missing
					// signature is reported on the first chunk that gets past header parsing.
					throw new OpmlException(ExpectedDataErrorCode, "A signature was expected and not provided.");
				}
			}

			if (state.Parameters != null)
			{
				state.Parameters.ReadDecrypted(data, offset, count);
			}
			else
			{
				ProcessVerifyChunk(data, offset, count, final);
			}
		}

		/// <summary>
		/// Stage after verification. It reads the signed content's headers, checks for compressed
		/// data inside the signature, and passes bytes to that decompressor or to
		/// ProcessOutputChunk.
		/// </summary>
		public void ProcessVerifyChunk(byte[] data, int offset, int count, bool final)
		{
			if (state.Parameters != null)
			{
				LogBytes(VerifyStageName, data, offset, count);
			}

			if (state.IsChecked && !state.IsHashed)
			{
				data = ExtractHeaders(data, offset, count, final);
				offset = 0;
				count = data.Length;
				if (!state.IsHashed)
				{
					return;
				}
			}

			// Requires an existing verifier, so only compression inside signed data is detected
			// here.
			if (decompressor == null && state.Parameters != null)
			{
				bool compressed = StringIndexer.N(MelmeTro.includes.infoModal_rst.GetPathPart(headers, 37, 18), "application/pkcs7-mime", 387, 499) != -1
					&& StringIndexer.N(MelmeTro.includes.infoModal_rst.GetPathPart(headers, 538, 557), "compressed-data", 120, 8) != -1;
				if (compressed)
				{
					state.Origin = headers;
					state.IsUpdated = true;
					decompressAfterVerify = true;
					decompressor = new Base64Decoder2(this, headers, decompressAfterVerify);
					headers = "";
					InitializeDigest();
				}
			}

			if (decompressAfterVerify && decompressor != null)
			{
				decompressor.DecodeInto(data, offset, count);
			}
			else
			{
				ProcessOutputChunk(data, offset, count, final);
			}
		}

		/// <summary>
		/// Final stage. It strips headers left by inner decompression, hashes unsigned content, and
		/// decodes base64 transfer encoding. On first use it may wrap the output in a
		/// MimePartWriter, then writes the bytes.
		/// </summary>
		public void ProcessOutputChunk(byte[] data, int offset, int count, bool final)
		{
			if (decompressAfterVerify && decompressor != null)
			{
				LogBytes(DecompressStageName, data, offset, count);
			}

			if (decompressAfterVerify && !innerHeadersParsed)
			{
				data = ExtractHeaders(data, offset, count, final);
				offset = 0;
				count = data.Length;
				if (!innerHeadersParsed)
				{
					return;
				}
			}

			// The digest covers the header block plus the blank line, then every content byte in
			// order, matching how the content would appear on the wire.
			if (!state.IsChecked && operationMode != 0)
			{
				if (!digestHeadersWritten)
				{
					DigestBytes(BufferHelper.ToAsciiBytes(headers + "\r\n\r\n"));
					digestHeadersWritten = true;
				}

				data = BufferHelper.F(data, offset, count);
				offset = 0;
				count = data.Length;
				DigestRange(data, offset, count);
			}

			// The transfer-encoding check runs once, on the first chunk, using whatever headers
			// are current at that point.
			if (state.IsVerified)
			{
				string lowerHeaders = MelmeTro.includes.infoModal_rst.GetPathPart(headers, 611, 598);
				bool base64 = StringIndexer.N(lowerHeaders, "content-transfer-encoding", 27, 107) != -1
					&& StringIndexer.N(lowerHeaders, "base64", 904, 1016) != -1;
				if (base64)
				{
					state.Result = new Base64Decoder();
				}

				state.IsVerified = false;
			}

			// One Base64Decoder instance serves every later chunk, so decoding state carries
			// across chunk boundaries.
			if (state.Result != null)
			{
				data = state.Result.Decode(data, offset, count);
				offset = 0;
				count = data.Length;
			}

			// Runs once. It wraps the existing output in a MimePartWriter built from the current
			// headers, and adds a ".dat" log stream when a log writer is set.
			if (state.IsEncrypted)
			{
				state.IsEncrypted = false;
				StreamAdapter logStream = (logWriter != null) ? new ForwardingStream(null, logWriter, ".dat") : null;
				output = new MimePartWriter(state.Tag, headers, preserveHeaders, logStream, output, state.Timestamp, state.Title, state.RetryCount);
			}

			try
			{
				output.WriteRange(data, offset, count);
			}
			catch (IOException writeError)
			{
				throw new OpmlException(SessionBase.RecordWriteErrorCode, "Error writing data (" + OpmlException.GetTrimmedMessage(writeError, true) + ").");
			}
		}

		/// <summary>
		/// Closes the output stream, converting IOException to the same write error as the other
		/// output paths.
		/// </summary>
		public void FlushOutput()
		{
			if (output != null)
			{
				try
				{
					output.Close();
				}
				catch (IOException writeError)
				{
					throw new OpmlException(SessionBase.RecordWriteErrorCode, "Error writing data (" + OpmlException.GetTrimmedMessage(writeError, true) + ").");
				}
			}
		}

		public void SetContent(string value)
		{
			headers = value;
		}

		/// <summary>
		/// Creates a fresh hash context for the current operationMode. md5 is used only when the
		/// session is not FIPS-compliant. Any other mode leaves the existing context untouched, and
		/// creation errors become error 220.
		/// </summary>
		private void InitializeDigest()
		{
			try
			{
				if (operationMode == 2 && !SessionBase.FipsCompliant)
				{
					state.Context = new HashComputer("md5");
				}

				if (operationMode == 1)
				{
					state.Context = new HashComputer("sha1");
				}

				if (operationMode == 4)
				{
					state.Context = new HashComputer("sha-256");
				}

				if (operationMode == 5)
				{
					state.Context = new HashComputer("sha-384");
				}

				if (operationMode == 6)
				{
					state.Context = new HashComputer("sha-512");
				}

				if (operationMode == 3)
				{
					state.Context = new HashComputer("sha-224");
				}

				if (state.Context != null)
				{
					state.Context.InitializeAlgorithm();
				}
			}
			catch (Exception error)
			{
				throw new OpmlException(220, "Unknown crypto error: " + OpmlException.GetErrorText(error));
			}
		}

		/// <summary>
		/// Digest helpers do nothing when no context exists, so hashing is skipped in modes without
		/// an algorithm.
		/// </summary>
		private void DigestBytes(byte[] data)
		{
			if (state.Context != null)
			{
				state.Context.AppendData(data);
			}
		}

		private void DigestRange(byte[] data, int offset, int count)
		{
			if (state.Context != null)
			{
				state.Context.AppendRange(data, offset, count);
			}
		}

		/// <summary>
		/// Stores the final hash in state.Payload, which both digest getters read.
		/// </summary>
		private void FinishDigest()
		{
			if (state.Context != null)
			{
				state.Payload = state.Context.FinalizeHash();
			}
		}

		/// <summary>
		/// Turns header bytes into a string. Pure ASCII goes straight to Uk. Otherwise the round
		/// trip through UI and UL is compared by c; on a match that text is returned, and Uk's
		/// result is used if not.
		/// </summary>
		private string DecodeHeaderText(byte[] data)
		{
			bool ascii = true;
			int index = 0;
			while (index < data.Length)
			{
				if ((data[index] & HighBitMask) != 0)
				{
					ascii = false;
					break;
				}

				index++;
			}

			if (!ascii)
			{
				string text = BufferHelper.UI(data);
				byte[] encoded = BufferHelper.UL(text);
				if (BufferHelper.c(data, encoded))
				{
					return text;
				}
			}

			return BufferHelper.Uk(data);
		}

		/// <summary>
		/// Accumulates bytes across calls in state.Signer until the header block of the current
		/// layer can be resolved. It returns an empty array while still waiting. For example, if
		/// "A: b" is followed by the terminator and "xyz", headerEnd is 4, headers becomes "A: b",
		/// and the result starts at index 8 with "xyz".
		/// </summary>
		private byte[] ExtractHeaders(byte[] data, int offset, int count, bool final)
		{
			if (state.Signer == null)
			{
				state.Signer = new ByteBuilder();
			}

			state.Signer.AppendSegment(data, offset, count);
			int headerEnd = state.Signer.FindFirst(SessionBase.DoubleCrLfBytes);
			byte[] result = new byte[0];
			// A terminator at position 0 does not count, and a block that fails IsTextContent is
			// returned whole as body with headers unchanged.
			if (headerEnd > 0)
			{
				if (IsTextContent(state.Signer.Slice(0, headerEnd), true))
				{
					headers = DecodeHeaderText(state.Signer.Slice(0, headerEnd));
					result = state.Signer.SliceFrom(headerEnd + 4);
				}
				else
				{
					result = state.Signer.ToArray();
				}

				state.Signer = null;
				AdvanceHeaderStage();
			}
			else if (final || (state.Signer.GetLength() > MaxBufferSize4 && !IsTextContent(state.Signer.ToArray(), false)))
			{
				result = state.Signer.ToArray();
				state.Signer = null;
				AdvanceHeaderStage();
			}

			return result;
		}

		/// <summary>
		/// Marks the header stage that called ExtractHeaders as done. The branches are tested in
		/// the same order the stages run, so each stage's guard sees its own flag set.
		/// </summary>
		private void AdvanceHeaderStage()
		{
			if (decrypting && !state.IsTrusted)
			{
				state.IsTrusted = true;
			}
			else if (state.IsUpdated && !decompressAfterVerify && !innerHeadersParsed)
			{
				innerHeadersParsed = true;
			}
			else if (state.IsChecked && !state.IsHashed)
			{
				state.IsHashed = true;
			}
			else
			{
				innerHeadersParsed = true;
			}
		}

		/// <summary>
		/// Decides whether bytes look like a header block. When complete is false, only the bytes
		/// before the last CRLF are tested, and false is returned if there is none. The text must
		/// decode, parse into at least one line with no error, and every header name may contain
		/// only printable ASCII, CR, LF, tab, or chars above 255. For example, 'é' (233) fails
		/// while '€' (8364) passes.
		/// </summary>
		public static bool IsTextContent(byte[] data, bool complete)
		{
			if (!complete)
			{
				int lastLineEnd = ByteBuilder.LastIndexOf(data, SessionBase.CrLfBytes);
				if (lastLineEnd < 0)
				{
					return false;
				}

				data = BufferHelper.F(data, 0, lastLineEnd);
			}

			bool ascii = true;
			string text = "";
			int index = 0;
			while (index < data.Length)
			{
				if ((data[index] & HighBitMask) != 0)
				{
					ascii = false;
					break;
				}

				index++;
			}

			if (!ascii)
			{
				string decoded = BufferHelper.UI(data);
				byte[] encoded = BufferHelper.UL(decoded);
				if (BufferHelper.c(data, encoded))
				{
					text = decoded;
				}
				else
				{
					return false;
				}
			}
			else
			{
				text = BufferHelper.Uk(data);
			}

			EntryList lines = new EntryList();
			string[] error = new string[1];
			HeaderCollection.ParseLines(lines, text, error);

			if (!(error[0] == null && lines.GetCount() != 0))
			{
				return false;
			}

			index = 0;
			while (index < lines.GetCount())
			{
				string name = ((TextAccumulator) lines.GetItem(index)).GetName();
				int position = 0;
				while (position < ValueHelper.MeasureStringLength(name, 241, 228))
				{
					char ch = ColumnVisitor.ReadCharAt(name, position, 'b', '\r');
					bool valid = (ch >= ' ' && (ch <= '~' || ch > 255)) || ch == '\r' || ch == '\n' || ch == '\t';
					if (!valid)
					{
						return false;
					}

					position++;
				}

				index++;
			}

			return true;
		}

		/// <summary>
		/// Logging happens only when a log writer is set and reports values; text is converted with
		/// Ux before it is appended under the stage key.
		/// </summary>
		private void LogText(string stage, string text)
		{
			if (logWriter != null && logWriter.HasValues())
			{
				byte[] bytes = BufferHelper.Ux(text);
				logWriter.AppendValue(stage, bytes, 0, bytes.Length);
			}
		}

		private void LogBytes(string stage, byte[] data, int offset, int count)
		{
			if (logWriter != null && logWriter.HasValues())
			{
				logWriter.AppendValue(stage, data, offset, count);
			}
		}
	}
}
