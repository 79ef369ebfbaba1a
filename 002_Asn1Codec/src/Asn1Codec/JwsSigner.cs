/*
 * Signs, verifies and deserializes JWS tokens read from an input stream and written to an output
 * stream. Sign, Verify and Deserialize each run OpenStreams, then a body, then CloseStreams in a
 * finally block, so streams opened here are released even when parsing or a crypto step throws.
 * Signing reads the whole input into the shared JwsContext payload and merges queued header
 * parameters. It then signs by HMAC, ECDSA or RSA according to the header's predicates and writes
 * header, payload and signature joined by dots. Verifying reads the whole input as text, parses it
 * back into the same context, checks the signature and writes the decoded payload. Files, key,
 * certificate and algorithm are read only when an operation runs, so they must be set before it.
 */
using System;
using System.Collections;
using System.IO;
using MelmeTro.Formatters;
using MelmeTro.help.odata.pg_op_dblistcolumns_state;

namespace Asn1Codec
{
	internal sealed partial class JwsSigner : SessionBase
	{
		/// <summary>
		/// Payload bytes that OpenStreams wraps as the input when no input file name is set.
		/// </summary>
		private ByteBuffer3 payload;
		/// <summary>
		/// Input file name; when its length is positive, OpenStreams reads this file instead of the
		/// payload bytes.
		/// </summary>
		private ByteBuffer3 inputFile;
		/// <summary>
		/// Raw key for the HMAC branch; it always passes through EncodeBuffer with keyEncoding
		/// before use.
		/// </summary>
		private ByteBuffer4 key;
		/// <summary>
		/// When false, OpenStreams refuses with 207 to write to an output file name that
		/// IsWellFormed accepts.
		/// </summary>
		private bool overwrite;
		private CertificateHolder certificate;
		/// <summary>
		/// Header parameters queued by AddLogEntry or collected by ParseHeader; ComputeSignature
		/// merges them into the header, and ResetState and ParseHeader empty the list first.
		/// </summary>
		private EntryList headerParams;
		/// <summary>
		/// Length reported by the input stream's ReadLength, or -1 when that call throws
		/// IOException.
		/// </summary>
		private long inputLength;
		/// <summary>
		/// Decides only whether a caller-supplied input stream is closed; a stream opened by
		/// OpenStreams is closed regardless.
		/// </summary>
		private bool closeInputStream;
		/// <summary>
		/// Stays null when the constructor's listener argument does not implement IJwsListener, and
		/// then every event is dropped.
		/// </summary>
		protected internal IJwsListener Listener;
		private int keyEncoding;
		private ColumnState state;

		/// <summary>
		/// Every buffer is allocated before ResetState runs, because ResetState calls into each of
		/// them; options that ResetState leaves alone (Version, keyEncoding, IsValid,
		/// closeInputStream, IsDirty) get their defaults here.
		/// </summary>
		public JwsSigner(object listener, object syncRoot) : base(syncRoot)
		{
			state = new ColumnState();
			state.Source = new JwsContext();
			payload = new ByteBuffer3();
			state.Columns = new ByteBuffer3();
			this.inputFile = new ByteBuffer3();
			state.Rows = new ByteBuffer3();
			key = new ByteBuffer4();
			certificate = null;
			headerParams = new EntryList();
			state.IsLoaded = false;
			state.IsEmpty = false;
			state.Primary = null;
			state.Secondary = null;
			closeInputStream = true;
			state.IsDirty = true;
			Listener = null;

			if (listener is IJwsListener)
			{
				Listener = (IJwsListener)listener;
			}

			this.ResetState();
			state.Version = 0;
			keyEncoding = 0;
			state.IsValid = false;
		}

		public void SetPayload(byte[] value)
		{
			payload.F(value);
		}

		/// <summary>
		/// Returns the payload bytes stored by SetPayload.
		/// </summary>
		public byte[] IsWindowsPlatform()
		{
			return payload.r();
		}

		/// <summary>
		/// Returns the input file name stored by SetCompact.
		/// </summary>
		public string IsSecurityBypassed()
		{
			return this.inputFile.o();
		}

		public void SetCompact(string value)
		{
			this.inputFile.x(value);
		}

		/// <summary>
		/// Output file name; when empty and no output stream is set, output goes to an in-memory
		/// StreamBuffer.
		/// </summary>
		public string GetOutputFile()
		{
			return state.Rows.o();
		}

		public void ToCharSequence(string value)
		{
			state.Rows.x(value);
		}

		/// <summary>
		/// Filled by CloseStreams from the in-memory StreamBuffer, so it holds the result only
		/// after an operation that used no output file or stream.
		/// </summary>
		public byte[] GetOutputBuffer()
		{
			return state.Columns.r();
		}

		public string GetHeaderValue()
		{
			return state.Source.Header.GetKeyId();
		}

		public void SetHeaderValue(string value)
		{
			state.Source.Header.SetKeyId(value);
		}

		public int GetAlgorithm()
		{
			return state.Source.Header.GetAlgorithmId();
		}

		/// <summary>
		/// The value is also kept in state.Count, which VerifySignature compares with the algorithm
		/// id found in the parsed header.
		/// </summary>
		public void SetAlgorithm(int value)
		{
			state.Count = value;
			state.Source.Header.SetAlgorithmId(value);
		}

		/// <summary>
		/// Returns the raw key bytes, not the form EncodeBuffer produces.
		/// </summary>
		public byte[] GetTimeout2()
		{
			return key.i();
		}

		public void SetKey(byte[] value)
		{
			key.d(value);
		}

		public bool GetOverwrite()
		{
			return this.overwrite;
		}

		public void SetOverwrite(bool value)
		{
			this.overwrite = value;
		}

		public int GetKeyEncoding()
		{
			return this.keyEncoding;
		}

		public void SetKeyEncoding(int value)
		{
			this.keyEncoding = value;
		}

		public EntryList GetLogEntries()
		{
			return this.headerParams;
		}

		public void SetCertificate(CertificateHolder value)
		{
			this.certificate = value;
		}

		public CertificateHolder GetCertificate()
		{
			return this.certificate;
		}

		/// <summary>
		/// Runs ResetState: the certificate becomes null, Overwrite false and Count 0, while
		/// streams, Version, IsValid, keyEncoding and both close flags are kept.
		/// </summary>
		public void GetSyncRoot()
		{
			this.ResetState();
		}

		public void Sign()
		{
			this.DoSign();
		}

		public void Verify()
		{
			this.DoVerify();
		}

		/// <summary>
		/// Queues a parameter that ComputeSignature adds to the header on the next Sign.
		/// </summary>
		public void AddLogEntry(string name, string value, int type)
		{
			JoseHeaderBase.AddHeaderParameter(this.headerParams, name, value, type);
		}

		public void Deserialize()
		{
			this.DoDeserialize();
		}

		public void SetOutputStream(StreamAdapter value)
		{
			this.state.Primary = value;
		}

		public void SetInputStream(StreamAdapter value)
		{
			this.state.Secondary = value;
		}

		/// <summary>
		/// For each known property name, one branch returns the current value as a string and the
		/// other stores a value taken from config; names not matched go to the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader config)
		{
			if (config.r("SerializationMethod"))
			{
				if (config.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.state.Version, 588, 512);
				}
				else
				{
					this.state.Version = config.c();
				}
			}
			else if (config.r("StrictValidation"))
			{
				if (config.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.state.IsValid, 773, 841);
				}
				else
				{
					this.state.IsValid = config.a();
				}
			}
			else if (config.r("RawHeader") && config.i())
			{
				return smalldatetimefromparts.ConcatPair<string, string>("", ValueHelper2.ConvertToString<object>(this.state.Source.Header, 'μ', 927), 997, 'Ϝ');
			}
			else if (config.r("CloseInputStreamAfterProcess"))
			{
				if (config.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.closeInputStream, 319, 371);
				}
				else
				{
					this.closeInputStream = config.a();
				}
			}
			else if (config.r("CloseOutputStreamAfterProcess"))
			{
				if (config.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.state.IsDirty, 179, 255);
				}
				else
				{
					this.state.IsDirty = config.a();
				}
			}
			else if (config.r("KeyEncoding"))
			{
				if (config.i())
				{
					return ColumnVisitor.ConcatToString<object, object>("", this.keyEncoding, 106, 38);
				}
				else
				{
					this.keyEncoding = config.c();
				}
			}
			else
			{
				return base.ApplyConfigProperty(config);
			}

			// Storing a known property returns an empty string.
			return "";
		}

		/// <summary>
		/// Does not touch Primary or Secondary, so streams supplied by the caller stay attached
		/// across resets.
		/// </summary>
		private void ResetState()
		{
			this.payload.l();
			this.state.Columns.l();
			this.inputFile.l();
			this.state.Rows.l();
			this.state.Source.ResetAll();
			this.key.e();
			TableInfoCollection.ClearList<ArrayList>(this.headerParams, 55, 16);
			this.state.Count = 0;
			this.overwrite = false;
			this.inputLength = 0L;
			this.state.Offset = 0L;
			this.state.IsLoaded = false;
			this.state.IsEmpty = false;
			this.certificate = null;
		}

		/// <summary>
		/// Must run before any read or write; it sets IsLoaded and IsEmpty to mark which streams
		/// this call opened, and CloseStreams uses those flags to decide what to close.
		/// </summary>
		private void OpenStreams()
		{
			this.state.Offset = this.inputLength = 0L;

			// The check applies only when no output stream was supplied and an output file name is
			// set.
			if (this.state.Secondary == null && this.state.Rows.Q() > 0 && !this.overwrite && SignatureCryptoHelper.IsWellFormed(this.state.Rows.o()))
			{
				throw new OpmlException(207, "OutputFile already exists and Overwrite is False.");
			}

			this.state.IsEmpty = this.state.IsLoaded = false;

			if (this.state.Primary == null)
			{
				// An input stream opened here is owned by this operation, so CloseStreams must
				// close it.
				this.state.IsLoaded = true;

				if (this.inputFile.Q() > 0)
				{
					try
					{
						this.state.Primary = ((StreamAdapter)new FileStreamReader(this.inputFile.o()));
					}
					catch (FileNotFoundException ex)
					{
						throw new OpmlException(305, smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 1020, 'υ'));
					}
				}
				else
				{
					// With no input file name, the payload bytes set through SetPayload become the
					// input.
					this.state.Primary = ((StreamAdapter)new ByteStream2(this.payload.r()));
				}
			}
			else
			{
				// A caller's input stream is closed only when CloseInputStreamAfterProcess is
				// true.
				this.state.IsLoaded = this.closeInputStream;
			}

			try
			{
				this.inputLength = this.state.Primary.ReadLength();
			}
			catch (IOException)
			{
				// -1 marks a length that could not be read; the operation continues.
				this.inputLength = -1L;
			}

			if (this.state.Secondary == null)
			{
				// An output stream opened here is owned by this operation and is closed by
				// CloseStreams.
				this.state.IsEmpty = true;

				if (this.state.Rows.Q() > 0)
				{
					try
					{
						this.state.Secondary = ((StreamAdapter)new FileOutputStream(this.state.Rows.o()));
					}
					catch (FileNotFoundException ex)
					{
						// The input was already opened, so it is released before the error
						// propagates.
						this.CloseStreams();
						throw new OpmlException(306, smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 165, '\u009C'));
					}
					catch (Exception)
					{
						this.CloseStreams();
						throw;
					}
				}
				else
				{
					// With neither an output stream nor an output file name, output is collected
					// in memory for GetOutputBuffer.
					this.state.Secondary = ((StreamAdapter)new StreamBuffer());
				}
			}
			else
			{
				// A caller's output stream is closed only when CloseOutputStreamAfterProcess
				// (IsDirty) is true.
				this.state.IsEmpty = this.state.IsDirty;
			}
		}

		/// <summary>
		/// Closes only streams flagged as owned and sets them to null, so the next operation opens
		/// fresh ones; an IOException while closing becomes an OpmlException with
		/// RecordWriteErrorCode.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				if (this.state.IsLoaded && this.state.Primary != null)
				{
					this.state.Primary.Close();
					this.state.Primary = null;
				}

				if (this.state.IsEmpty && this.state.Secondary != null)
				{
					// The in-memory bytes must be copied into the buffer GetOutputBuffer reads
					// before the stream is closed.
					if (this.state.Secondary is StreamBuffer)
					{
						this.state.Columns.F(((StreamBuffer)this.state.Secondary).ToBytes());
					}

					this.state.Secondary.Close();
					this.state.Secondary = null;
				}
			}
			catch (IOException)
			{
				throw new OpmlException(RecordWriteErrorCode, "Error writing data.");
			}
		}

		private void DoSign()
		{
			this.OpenStreams();

			try
			{
				// The whole input is copied into the context payload, so signing needs the full
				// content before it starts.
				this.state.Source.Payload.l();
				TokenUtilities.CopyStreamTo(this.state.Primary, this.state.Source.Payload);
				this.ComputeSignature(this.state.Source);
				this.WriteCompact(this.state.Source);
			}
			finally
			{
				this.CloseStreams();
			}
		}

		private void DoVerify()
		{
			this.OpenStreams();

			try
			{
				ByteBuffer3 serialized = new ByteBuffer3();
				TokenUtilities.CopyStreamTo(this.state.Primary, serialized);
				this.ParseSerialized(serialized.o(), this.state.Source);
				this.VerifySignature(this.state.Source);
				this.WritePayload();
			}
			finally
			{
				this.CloseStreams();
			}
		}

		/// <summary>
		/// Same as DoVerify without VerifySignature, so the payload is written out whatever the
		/// signature holds.
		/// </summary>
		private void DoDeserialize()
		{
			this.OpenStreams();

			try
			{
				ByteBuffer3 serialized = new ByteBuffer3();
				TokenUtilities.CopyStreamTo(this.state.Primary, serialized);
				this.ParseSerialized(serialized.o(), this.state.Source);
				this.WritePayload();
			}
			finally
			{
				this.CloseStreams();
			}
		}

		private void ComputeSignature(JwsContext context)
		{
			// Queued parameters are merged before signing because BuildSigningInput serializes the
			// header into the signed text.
			context.Header.AddParameters(this.headerParams);

			if (context.Header.IsHmac())
			{
				// A key whose F() is not positive is rejected with 203 before encoding.
				if (this.key.F() <= 0)
				{
					throw new OpmlException(203, "Key must be specified.");
				}

				ByteBuffer4 encodedKey = new ByteBuffer4();
				// The minimum length checked in SignHmac applies to these encoded bytes, not to
				// the raw key.
				SignatureCryptoHelper.EncodeBuffer(this.key, this.keyEncoding, encodedKey);
				SignHmac(encodedKey.i(), context);
			}
			else if (context.Header.GetIv())
			{
				// Passing false makes LoadKey demand a private key.
				EcKeyMaterial signingKey = LoadKey(this.certificate, false);

				if (signingKey.IsEmpty())
				{
					throw new OpmlException(205, "Certificate must be specified.");
				}

				SignEcdsa(signingKey, context);
			}
			else if (context.Header.GetTag3())
			{
				// RSA needs a non-null certificate whose Wz() is true, otherwise 205.
				if (!(this.certificate != null && this.certificate.Wz()))
				{
					throw new OpmlException(205, "Certificate must be specified.");
				}

				SignRsa(this.certificate, context);
			}
			else if (!context.Header.GetDnTag())
			{
				throw new OpmlException(206, "Unsupported JWS algorithm.");
			}
		}

		private void VerifySignature(JwsContext context)
		{
			bool verified = false;

			// With StrictValidation on, a token whose header names a different algorithm id than
			// SetAlgorithm is rejected before any key is used.
			if (this.state.IsValid && context.Header.GetAlgorithmId() != this.state.Count)
			{
				throw new OpmlException(202, "Failed to verify signature: invalid Algorithm.");
			}

			if (context.Header.IsHmac())
			{
				if (this.key.F() <= 0)
				{
					throw new OpmlException(203, "Key must be specified.");
				}

				ByteBuffer4 encodedKey = new ByteBuffer4();
				SignatureCryptoHelper.EncodeBuffer(this.key, this.keyEncoding, encodedKey);
				verified = VerifyHmac(encodedKey.i(), context);
			}
			else if (context.Header.GetIv())
			{
				// Verification accepts any non-null certificate; LoadKey is called with true, so
				// the EC key may be public only.
				if (!this.HasCertificate())
				{
					throw new OpmlException(205, "Certificate (or SignerCert) must be specified.");
				}

				EcKeyMaterial publicKey = LoadKey(this.certificate, true);
				verified = VerifyEcdsa(publicKey, context);
			}
			else if (context.Header.GetTag3())
			{
				if (!this.HasCertificate())
				{
					throw new OpmlException(205, "Certificate (or SignerCert) must be specified.");
				}

				verified = VerifyRsa(this.certificate, context);
			}
			else if (context.Header.GetDnTag())
			{
				// This branch checks no key; it passes only when the parsed algorithm id equals
				// the configured Count.
				verified = context.Header.GetAlgorithmId() == this.state.Count;
			}
			else
			{
				throw new OpmlException(206, "Unsupported JWS algorithm.");
			}

			// Each verify helper returns false, and never throws, when the header has unsupported
			// critical parameters, so that case also ends here with 202.
			if (!verified)
			{
				throw new OpmlException(202, "Failed to verify signature.");
			}
		}

		private void WriteCompact(JwsContext context)
		{
			ByteBuffer3 output = new ByteBuffer3();

			// Only Version 0 can be written; a Version set through SerializationMethod to anything
			// else fails here with 206.
			if (this.state.Version != 0)
			{
				throw new OpmlException(206, "JSON Serialization is not supported.");
			}

			// The first two parts must match BuildSigningInput exactly, since the signature was
			// computed over that text.
			context.Header.CopyTo(output);
			output.Y('.');
			SignatureCryptoHelper.EncodeWithCipher(context.Payload.r(), 0, context.Payload.Q(), output);
			output.Y('.');
			SignatureCryptoHelper.EncodeWithCipher(context.Signature.r(), 0, context.Signature.Q(), output);

			try
			{
				this.state.Secondary.WriteRange(output.r(), 0, output.Q());
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex, 208, "Error writing data.");
			}
		}

		private void ParseSerialized(string serialized, JwsContext context)
		{
			// Empty input is rejected with 201 before splitting.
			if (this.GetLength(serialized) <= 0)
			{
				throw new OpmlException(201, "Invalid serialized JWS value.");
			}

			StringList parts = new StringList();
			TokenUtilities.SplitInto(serialized, parts);

			// Two or three parts take the compact path; with two parts no signature is decoded.
			if (parts.v() == 2 || parts.v() == 3)
			{
				this.state.Version = 0;
				this.ParseHeader(parts.J(0), context.Header);
				context.Payload.l();
				SignatureCryptoHelper.DecodeStringToBuffer(parts.J(1), context.Payload);
				context.Signature.l();

				if (parts.v() == 3)
				{
					SignatureCryptoHelper.DecodeStringToBuffer(parts.J(2), context.Signature);
				}
			}
			else
			{
				// Any other part count is tried as JSON: text that fails to load gives 201, and
				// text that loads still ends in 206 after Version is set to 1.
				JsonStreamWriter json = new JsonStreamWriter(this, this);
				json.SetWriting(true);
				json.SetContent(serialized);

				try
				{
					json.LoadSourceFile();
				}
				catch (OpmlException)
				{
					throw new OpmlException(201, "Invalid serialized JWS value.");
				}

				this.state.Version = 1;
				throw new OpmlException(206, "JSON deserialize is not supported.");
			}
		}

		/// <summary>
		/// Calls into the header the same way ResetAll does, then walks the decoded header's
		/// top-level JSON members in order, maps known names onto header setters and reports every
		/// member to the listener.
		/// </summary>
		private void ParseHeader(string encodedHeader, SigningAlgorithm header)
		{
			ByteBuffer3 decoded = new ByteBuffer3();
			TableInfoCollection.ClearList<ArrayList>(this.headerParams, 605, 634);
			header.GetJwkSetUrl();
			header.SetAlgorithm(encodedHeader);
			SignatureCryptoHelper.DecodeStringToBuffer(encodedHeader, decoded);

			// Members are addressed by one-based position: the walk starts at /json/[1], and each
			// later path is built from "../[", the next index and ']'.
			int index = 1;
			ByteBuffer3 path = new ByteBuffer3();
			JsonStreamWriter json = new JsonStreamWriter(null, new object());
			json.SetContent(decoded.o());
			json.SetWriting(true);
			json.SetIndentation(1);
			json.SetAutoFlush(true);
			json.LoadSourceFile();
			path.x("/json/[1]");
			bool found = json.IsKnownName(path.o());

			while (found)
			{
				ByteBuffer3 name = new ByteBuffer3();
				name.x(json.GetError());
				string value = json.GetLastError();
				int type = json.GetNestingLevel();
				// Every member is recorded and raised to the listener before its name is matched,
				// including names that then cause a throw.
				JoseHeaderBase.AddHeaderParameter(this.headerParams, name.o(), value, type);
				this.RaiseLog(name.o(), value, type);

				if (name.c("alg"))
				{
					header.SetAlgorithmName(value);

					// Once alg is stored, a true GetContentType ends parsing with 206 naming the
					// value.
					if (header.GetContentType())
					{
						ByteBuffer3 message = new ByteBuffer3();
						message.l("Unsupported algorithm ");
						message.l(value);
						throw new OpmlException(206, message.o());
					}
				}
				else if (name.c("cty"))
				{
					header.SetContentType(value);
				}
				else if (name.c("crit"))
				{
					header.SetCritical(value);
				}
				else if (name.c("jwk"))
				{
					header.SetJwk(value);
				}
				else if (name.c("jku"))
				{
					header.SetJku(value);
				}
				else if (name.c("kid"))
				{
					header.SetKeyId(value);
				}
				else if (name.c("typ"))
				{
					header.SetType(value);
				}
				else if (name.c("x5c"))
				{
					header.SetX5c(value);
				}
				else if (name.c("x5t"))
				{
					header.SetX5t(value);
				}
				else if (name.c("x5t#S256"))
				{
					header.SetX5tS256(value);
				}
				else if (name.c("x5u"))
				{
					header.SetX5u(value);
				}
				else
				{
					// Names not listed above still reach the header, through AddParameter with
					// their type.
					header.AddParameter(name.o(), value, type);
				}

				index++;
				path.x("../[");
				path.d(index);
				path.Y(']');
				found = json.IsKnownName(path.o());
			}

			// After the walk, kid and x5t are passed to the listener's OnClaim.
			this.Notify(header.GetKeyId(), header.GetX5t());
		}

		/// <summary>
		/// Writes only the decoded payload, not the token.
		/// </summary>
		private void WritePayload()
		{
			try
			{
				this.state.Secondary.WriteRange(this.state.Source.Payload.r(), 0, this.state.Source.Payload.Q());
			}
			catch (IOException ex)
			{
				throw new OpmlException(ex, 208, "Error writing data.");
			}
		}

		private bool HasCertificate()
		{
			return this.certificate != null;
		}

		/// <summary>
		/// Builds the text every signature covers: the header, a dot, then the encoded payload.
		/// </summary>
		private static void BuildSigningInput(JwsContext context, ByteBuffer3 output)
		{
			context.Header.CopyTo(output);
			output.Y('.');
			SignatureCryptoHelper.EncodeWithCipher(context.Payload.r(), 0, context.Payload.Q(), output);
		}

		/// <summary>
		/// Uses the same three-way split on the algorithm id as SignHmac: 0 gives hash id 13, 1
		/// gives 14 and every other id gives 15.
		/// </summary>
		private static byte[] ComputeHmac(JwsContext context, byte[] key)
		{
			ByteBuffer3 signingInput = new ByteBuffer3();
			BuildSigningInput(context, signingInput);
			int algorithm = context.Header.GetAlgorithmId();
			HashTransform hash = new HashTransform(null, new object());

			if (algorithm == 0)
			{
				hash.SetAlgorithmId(13);
			}
			else if (algorithm == 1)
			{
				hash.SetAlgorithmId(14);
			}
			else
			{
				hash.SetAlgorithmId(15);
			}

			hash.SetFinishedFlag(false);
			hash.AppendOutput(key);
			return hash.TransformBlock(signingInput.r(), true);
		}

		/// <summary>
		/// Demands a key of at least minimumBits / 8 bytes: 32 for id 0, 48 for id 1, 64 for
		/// others. For example, a 40-byte encoded key with id 1 fails, since 40 &lt; 48, with error
		/// 204.
		/// </summary>
		private static void SignHmac(byte[] key, JwsContext context)
		{
			int algorithm = context.Header.GetAlgorithmId();
			int minimumBits;

			if (algorithm == 0)
			{
				minimumBits = 256;
			}
			else if (algorithm == 1)
			{
				minimumBits = 384;
			}
			else
			{
				minimumBits = 512;
			}

			if (key.Length < minimumBits / 8)
			{
				ByteBuffer3 message = new ByteBuffer3();
				message.l("The Key length must be at least ");
				message.d(minimumBits);
				message.l(" bits.");
				throw new OpmlException(204, message.o());
			}

			byte[] signature = ComputeHmac(context, key);
			context.Signature.F(signature);
		}

		/// <summary>
		/// The expected value is recomputed from the parsed header and payload; the result of
		/// Signature.hh on it is the verdict.
		/// </summary>
		private static bool VerifyHmac(byte[] key, JwsContext context)
		{
			if (!context.Header.AreCriticalParamsSupported())
			{
				return false;
			}

			byte[] expected = ComputeHmac(context, key);
			return context.Signature.hh(expected);
		}

		/// <summary>
		/// Ids 3, 4 and 5 select encodings 2, 3 and 4 without PSS; ids 9, 10 and 11 select the same
		/// encodings with PSS; any other id throws 206.
		/// </summary>
		private static void ConfigureRsa(CmsProcessor processor, int algorithm)
		{
			processor.SetDetached(false);

			if (algorithm == 3)
			{
				processor.SetUsePss(false);
				processor.SetEncoding(2);
			}
			else if (algorithm == 4)
			{
				processor.SetUsePss(false);
				processor.SetEncoding(3);
			}
			else if (algorithm == 5)
			{
				processor.SetUsePss(false);
				processor.SetEncoding(4);
			}
			else if (algorithm == 9)
			{
				processor.SetUsePss(true);
				processor.SetEncoding(2);
			}
			else if (algorithm == 10)
			{
				processor.SetUsePss(true);
				processor.SetEncoding(3);
			}
			else if (algorithm == 11)
			{
				processor.SetUsePss(true);
				processor.SetEncoding(4);
			}
			else
			{
				throw new OpmlException(206, "Unsupported Algorithm. Should not happen.");
			}
		}

		private static void SignRsa(CertificateHolder certificate, JwsContext context)
		{
			ByteBuffer3 signingInput = new ByteBuffer3();
			BuildSigningInput(context, signingInput);
			CmsProcessor processor = new CmsProcessor(null, new object());
			// The certificate set here supplies the signing key; VerifyRsa sets it as the signer
			// certificate instead.
			processor.SetSigningCertificate(certificate);
			ConfigureRsa(processor, context.Header.GetAlgorithmId());
			processor.SetContent(signingInput.r());
			processor.SignHash();
			context.Signature.F(processor.GetSignature());
		}

		private static bool VerifyRsa(CertificateHolder certificate, JwsContext context)
		{
			if (!context.Header.AreCriticalParamsSupported())
			{
				return false;
			}

			ByteBuffer3 signingInput = new ByteBuffer3();
			BuildSigningInput(context, signingInput);
			CmsProcessor processor = new CmsProcessor(null, new object());
			processor.SetSignerCertificate(certificate);
			ConfigureRsa(processor, context.Header.GetAlgorithmId());
			processor.SetContent(signingInput.r());
			processor.SetSignature(context.Signature.r());
			return processor.VerifyHash();
		}

		/// <summary>
		/// An OpmlException from CreatePayload becomes 205; without allowPublicOnly an empty key is
		/// rejected with 205.
		/// </summary>
		private static EcKeyMaterial LoadKey(CertificateHolder certificate, bool allowPublicOnly)
		{
			object created = null;

			try
			{
				created = TokenUtilities.CreatePayload(certificate);
			}
			catch (OpmlException)
			{
				throw new OpmlException(205, "Missing or invalid certificate.");
			}

			if (!allowPublicOnly && ((EcKeyMaterial)created).IsEmpty())
			{
				throw new OpmlException(205, "Certificate must have private key.");
			}

			return created as EcKeyMaterial;
		}

		/// <summary>
		/// Ids 6, 7 and 8 map to curve indexes 0, 1 and 2 and to 2, 3 and 4 for IntToString; any
		/// other id throws 206.
		/// </summary>
		private static void ConfigureEcdsa(SecureMessageProcessor processor, int algorithm)
		{
			// The processor receives the full signing input unhashed.
			processor.SetInputHashed(false);

			if (algorithm == 6)
			{
				processor.SetCurveIndex(0);
				processor.IntToString(2);
			}
			else if (algorithm == 7)
			{
				processor.SetCurveIndex(1);
				processor.IntToString(3);
			}
			else if (algorithm == 8)
			{
				processor.SetCurveIndex(2);
				processor.IntToString(4);
			}
			else
			{
				throw new OpmlException(206, "Unsupported Algorithm. Should not happen.");
			}
		}

		private static void SignEcdsa(EcKeyMaterial key, JwsContext context)
		{
			ByteBuffer3 signingInput = new ByteBuffer3();
			BuildSigningInput(context, signingInput);
			SecureMessageProcessor processor = new SecureMessageProcessor(null, new object());
			ConfigureEcdsa(processor, context.Header.GetAlgorithmId());
			processor.SetKeyStore(key);
			processor.SetPayloadBuffer(signingInput.r());
			processor.Sign();
			context.Signature.F(processor.GetSignatureBuffer());
		}

		private static bool VerifyEcdsa(EcKeyMaterial key, JwsContext context)
		{
			if (!context.Header.AreCriticalParamsSupported())
			{
				return false;
			}

			ByteBuffer3 signingInput = new ByteBuffer3();
			BuildSigningInput(context, signingInput);
			SecureMessageProcessor processor = new SecureMessageProcessor(null, new object());
			ConfigureEcdsa(processor, context.Header.GetAlgorithmId());
			processor.SetSignerKeyStore(key);
			processor.SetPayloadBuffer(signingInput.r());
			processor.SetSignatureBuffer(context.Signature.r());
			return processor.Verify();
		}

		/// <summary>
		/// Errors reach the listener only when one was supplied.
		/// </summary>
		public override void OnErrorReported(int code, string description)
		{
			if (Listener != null)
			{
				Listener.OnError(code, description);
			}
		}

		public void Notify(string name, string value)
		{
			if (Listener != null)
			{
				Listener.OnClaim(name, value);
			}
		}

		public void RaiseLog(string name, string value, int type)
		{
			if (Listener != null)
			{
				Listener.OnHeaderParam(name, value, type);
			}
		}

		internal struct SignatureState
		{
			internal int Mode;

			internal StreamAdapter Stream;

			internal byte[] Buffer;

			internal bool IsFinal;

			internal long Length;
		}
	}
}
