/*
 * Encrypts a plaintext into a JWE compact string, or parses and decrypts one, with input and
 * output taken from caller streams, files or in-memory buffers. Each public run first validates
 * its inputs, then OpenStreams picks the sources, the core routine does its work, and CloseStreams
 * always runs in a finally block. Key management dispatches on predicates of the shared BufferSet
 * context to RSA, direct, AES key wrap or AES-GCM wrap, PBES2 or ECDH routines, and each of these
 * hands a content key to Qmj. Parsed and user-added header fields collect in one shared list.
 * Settings arrive as named string queries or assignments through ApplySetting.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Keeps the key material, paths, header list and stream choices of one JWE operation; the
	/// BufferSet context carries the protected header and the five compact segments between steps.
	/// </summary>
	internal sealed class JweProcessor : BufferDefaults
	{
		/// <summary>
		/// Holds the header context plus the encrypted-key, IV, ciphertext and tag buffers that
		/// WriteCompact emits and ParseSerialized fills.
		/// </summary>
		private BufferSet buffers;
		/// <summary>
		/// Receives the bytes of the in-memory output stream when CloseStreams runs; IsFlagSet
		/// reads them.
		/// </summary>
		private ByteBuffer2 outputData;
		private ByteBuffer2 inputPath;
		private ByteBuffer2 outputPath;
		private ExtensionChecks keyBytes;
		private ByteBuffer2 password;
		private NamespaceList headers;
		private long bytesWritten;
		/// <summary>
		/// The algorithm values the caller set, kept apart from the context because ParseHeader
		/// overwrites the context; DecryptPayload compares against these under strict validation.
		/// </summary>
		private int encryptionAlgorithm;
		private int contentEncryptionAlgorithm;
		private bool closeOutputStream;
		private BufferedStreamBase outputStream;
		protected internal IMarkWriter callback;
		private int keyEncoding;
		private int serializationMethod;
		private int saltLength;
		private int iterationCount;
		private bool strictValidation;
		/// <summary>
		/// Shared run state: T is the plain buffer, L the certificate, R the input stream, N
		/// whether to close it, k and W the close-after-process settings, B the overwrite flag and
		/// h the input length.
		/// </summary>
		private StringLengthHelper.aag state;
		// The most PBES2 iterations a token may ask for; this class uses 1000 unless told otherwise.
		private const int MaxPbes2Count = 1000000;

		public JweProcessor(object owner, object settings)
			: base(settings)
		{
			// The buffers must exist before ClearState runs, because ClearState clears them.
			state = new StringLengthHelper.aag();
			buffers = new BufferSet();
			state.T = new ByteBuffer2();
			outputData = new ByteBuffer2();
			inputPath = new ByteBuffer2();
			outputPath = new ByteBuffer2();
			keyBytes = new ExtensionChecks();
			password = new ByteBuffer2();
			state.L = null;
			headers = new NamespaceList();
			state.N = false;
			closeOutputStream = false;
			state.R = null;
			outputStream = null;
			state.k = true;
			state.W = true;
			callback = null;
			// An owner that implements IMarkWriter receives every message and header event; any
			// other owner means those events are dropped.
			if (owner is IMarkWriter)
			{
				callback = (IMarkWriter)owner;
			}
			// Defaults after the reset: compact serialization, 16-byte PBES2 salt, 1000
			// iterations, strict validation off. ClearState does not touch these later, so
			// ResetState keeps them.
			ClearState();
			serializationMethod = 0;
			keyEncoding = 0;
			saltLength = 16;
			iterationCount = 1000;
			strictValidation = false;
		}

		public void SetPlainBuffer(byte[] value)
		{
			// Used as the input when no input stream and no input path are set.
			state.T.u(value);
		}

		public byte[] ReadOutputBytes()
		{
			return state.T.j();
		}

		public string GetInputPath()
		{
			return inputPath.Q();
		}

		public void SetInputPath(string value)
		{
			inputPath.i(value);
		}

		public string GetSignerCertificate()
		{
			return outputPath.Q();
		}

		public void SetOutputPath(string value)
		{
			outputPath.i(value);
		}

		public byte[] IsFlagSet()
		{
			return outputData.j();
		}

		public string GetHeaderString()
		{
			// Reads the key id from the header context; ParseHeader overwrites it on each parse.
			return ((AlgorithmBase2)buffers.Context).GetKeyId();
		}

		public void SetHeaderString(string value)
		{
			buffers.Context.SetKeyId(value);
		}

		public int GetCompressionId()
		{
			// Maps the header's compression name back to a number: 0 for none, 1 for DEF.
			return CompressionFromString(buffers.Context.b());
		}

		public void SetCompressionId(int value)
		{
			buffers.Context.b(CompressionToString(value));
		}

		public int GetContentEncryptionAlgorithm()
		{
			return buffers.Context.Ad();
		}

		public void SetContentEncryptionAlgorithm(int value)
		{
			// Writes the value both to the field and to the context, so a later parse cannot erase
			// the expected value that strict validation compares against.
			contentEncryptionAlgorithm = value;
			buffers.Context.At(value);
		}

		public int GetEncryptionAlgorithm()
		{
			return buffers.Context.d();
		}

		public void SetEncryptionAlgorithm(int value)
		{
			// Stored twice for the same reason as the content-encryption setter above.
			encryptionAlgorithm = value;
			buffers.Context.d(value);
		}

		public string GetPassword()
		{
			return password.Q();
		}

		public void SetPassword(string value)
		{
			password.i(value);
		}

		public byte[] GetKeyBytes()
		{
			// Raw key bytes as given; EncryptPayload and DecryptPayload convert them with
			// KeyEncoding before each use.
			return keyBytes.t();
		}

		public void SetKeyBytes(byte[] value)
		{
			keyBytes.C(value);
		}

		public bool IsOverwriteEnabled()
		{
			return state.B;
		}

		public void SetOverwriteEnabled(bool value)
		{
			state.B = value;
		}

		public int GetAlgorithm()
		{
			return keyEncoding;
		}

		public void SetKeyEncoding(int value)
		{
			keyEncoding = value;
		}

		public NamespaceList GetHeaders()
		{
			// Returns the live list, so callers see fields added by AddHeaderValue and those found
			// by the last parse.
			return headers;
		}

		public void SetCertificate(ByteSource value)
		{
			state.L = value;
		}

		public ByteSource GetCertificate()
		{
			return state.L;
		}

		public void ResetState()
		{
			ClearState();
		}

		public void EncryptToOutput()
		{
			EncryptCore();
		}

		public void DecryptToOutput()
		{
			DecryptCore();
		}

		public void ParseJweInput()
		{
			ParseCore();
		}

		public void AddHeaderValue(string name, string value, int valueType)
		{
			// Fields added here are merged into the protected header by EncryptPayload; a later
			// parse clears the list.
			AlgorithmBase2.AddHeaderField(headers, name, value, valueType);
		}

		public void SetInputStream(BufferedStreamBase value)
		{
			// A stream set here is closed after the run only if CloseInputStreamAfterProcess is
			// true; CloseStreams then drops it, so it must be set again for the next run.
			state.R = value;
		}

		public void SetOutputStream(BufferedStreamBase value)
		{
			outputStream = value;
		}

		/// <summary>
		/// A setting whose query flag is set returns the current value as text; otherwise the value
		/// is assigned and an empty string comes back. Names not matched here go to the base class.
		/// </summary>
		protected internal override string ApplySetting(ConfigEntry2 setting)
		{
			object value;
			if (setting.X("SerializationMethod"))
			{
				if (setting.t())
				{
					// The two trailing numbers passed to JoinPair are left as they stand.
					value = NumberBlock.JoinPair<object, object>("", serializationMethod, 817, 884);
					return (string)value;
				}
				serializationMethod = setting.C();
			}
			else if (setting.X("PBES2Count"))
			{
				if (setting.t())
				{
					value = NumberBlock.JoinPair<object, object>("", iterationCount, 12, 73);
					return (string)value;
				}
				// No bounds check here; EncryptPayload copies this count into the header before
				// PBES2 wrapping.
				iterationCount = setting.C();
			}
			else if (setting.X("PBES2SaltLength"))
			{
				if (setting.t())
				{
					value = NumberBlock.JoinPair<object, object>("", saltLength, 332, 265);
					return (string)value;
				}
				saltLength = setting.C();
			}
			else if (setting.X("CloseInputStreamAfterProcess"))
			{
				if (setting.t())
				{
					value = NumberBlock.JoinPair<object, object>("", state.k, 872, 813);
					return (string)value;
				}
				state.k = setting.u();
			}
			else if (setting.X("CloseOutputStreamAfterProcess"))
			{
				if (setting.t())
				{
					value = NumberBlock.JoinPair<object, object>("", state.W, 494, 427);
					return (string)value;
				}
				state.W = setting.u();
			}
			else if (setting.X("CompressionAlgorithm"))
			{
				if (setting.t())
				{
					value = NumberBlock.JoinPair<object, object>("", GetCompressionId(), 1004, 937);
					return (string)value;
				}
				// Goes through SetCompressionId, so any value other than 0 or 1 throws code 102.
				SetCompressionId(setting.C());
			}
			else if (setting.X("PartyUInfo"))
			{
				if (setting.t())
				{
					value = buffers.Context.Y();
					return (string)value;
				}
				buffers.Context.P(setting.b());
			}
			else if (setting.X("PartyVInfo"))
			{
				if (setting.t())
				{
					value = buffers.Context.O();
					return (string)value;
				}
				buffers.Context.X(setting.b());
			}
			else if (setting.X("StrictValidation"))
			{
				if (setting.t())
				{
					value = NumberBlock.JoinPair<object, object>("", strictValidation, 507, 446);
					return (string)value;
				}
				strictValidation = setting.u();
			}
			else if (setting.X("KeyEncoding"))
			{
				if (setting.t())
				{
					value = NumberBlock.JoinPair<object, object>("", keyEncoding, 62, 123);
					return (string)value;
				}
				keyEncoding = setting.C();
			}
			else if (setting.X("RawHeader") && setting.t())
			{
				return string.Concat("", buffers.Context.ToString());
			}
			else
			{
				return base.ApplySetting(setting);
			}
			return "";
		}

		/// <summary>
		/// Clears per-run data and secrets, the header list and the overwrite flag, but leaves the
		/// configured stream objects and the numeric settings untouched.
		/// </summary>
		private void ClearState()
		{
			buffers.ResetAll();
			state.T.K();
			outputData.K();
			inputPath.K();
			outputPath.K();
			keyBytes.b();
			password.K();
			HashWriter.ClearArrayList<ArrayList>(headers, 722, 689);
			state.B = false;
			state.N = false;
			closeOutputStream = false;
			state.L = null;
			state.h = 0L;
			bytesWritten = 0L;
			contentEncryptionAlgorithm = 0;
			encryptionAlgorithm = 0;
		}

		/// <summary>
		/// Chooses the input in this order: a caller stream, a file at the input path, then a
		/// memory stream over the plain buffer. The output follows the same order, ending with an
		/// in-memory sink.
		/// </summary>
		private void OpenStreams()
		{
			long length;
			bytesWritten = length = 0L;
			state.h = length;

			// The existence check applies only when output goes to a file path; with overwrite
			// enabled the file is opened regardless.
			if (outputStream == null && outputPath.S() > 0 && !state.B && PemEncoder.O(outputPath.Q()))
			{
				throw new PgpException(107, "OutputFile already exists and Overwrite is False.");
			}

			bool close;
			closeOutputStream = close = false;
			state.N = close;

			if (state.R == null)
			{
				// Streams opened here belong to this class and are always closed afterwards.
				state.N = true;
				if (inputPath.S() > 0)
				{
					try
					{
						state.R = new FileBackedStream(inputPath.Q());
					}
					catch (FileNotFoundException ex)
					{
						throw new PgpException(305, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 868, 861));
					}
				}
				else
				{
					state.R = new MemoryBackedStream(state.T.j());
				}
			}
			else
			{
				// A caller's stream is closed only if CloseInputStreamAfterProcess is true.
				state.N = state.k;
			}

			try
			{
				state.h = state.R.GetLength();
			}
			catch (IOException)
			{
				// A length of -1 marks an input whose length could not be read; the run continues.
				state.h = -1L;
			}

			if (outputStream == null)
			{
				closeOutputStream = true;
				if (outputPath.S() > 0)
				{
					try
					{
						outputStream = new FileDataSink(outputPath.Q());
					}
					catch (FileNotFoundException ex)
					{
						// Closes the input opened above before throwing, so a failed output open
						// leaves no file handle behind.
						CloseStreams();
						throw new PgpException(306, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 1020, 965));
					}
					catch
					{
						CloseStreams();
						throw;
					}
				}
				else
				{
					outputStream = new StreamHelper();
				}
			}
			else
			{
				// A caller's output stream is closed only if CloseOutputStreamAfterProcess is
				// true.
				closeOutputStream = state.W;
			}
		}

		/// <summary>
		/// Runs from the finally block of every operation, so it must tolerate streams that were
		/// never opened; each stream is set to null after closing.
		/// </summary>
		private void CloseStreams()
		{
			try
			{
				if (state.N && state.R != null)
				{
					state.R.Close();
					state.R = null;
				}
				if (closeOutputStream && outputStream != null)
				{
					if (outputStream is StreamHelper)
					{
						// The in-memory sink is copied into outputData before closing, since its
						// bytes are not reachable after Close.
						outputData.u(((StreamHelper)outputStream).ToByteArray());
					}
					outputStream.Close();
					outputStream = null;
				}
			}
			catch (IOException)
			{
				// Any IOException while closing becomes code 304.
				throw new PgpException(304, "Error writing data.");
			}
		}

		private void EncryptCore()
		{
			// Preconditions run before OpenStreams, so a missing certificate, key or password
			// fails without opening or creating any file.
			if ((buffers.Context.AU() || buffers.Context.AE()) && !HasCertificate())
			{
				throw new PgpException(110, "Certificate (or RecipientCert) must be set for the selected algorithm.");
			}
			if ((buffers.Context.Av() || buffers.Context.AI() || buffers.Context.As()) && keyBytes.P() <= 0)
			{
				throw new PgpException(109, "Key must be set for the selected algorithm.");
			}
			if (buffers.Context.Ab() && password.S() <= 0)
			{
				throw new PgpException(108, "KeyPassword must be set for the selected algorithm.");
			}

			OpenStreams();
			try
			{
				// Encryption fills the context and the four segment buffers first; WriteCompact
				// then writes them out as one string.
				EncryptPayload(buffers);
				WriteCompact(buffers);
			}
			finally
			{
				CloseStreams();
			}
		}

		private void DecryptCore()
		{
			OpenStreams();
			try
			{
				ByteBuffer2 data = new ByteBuffer2();
				// The whole input is read into memory and handled as text before parsing.
				JwsUtility.ReadStreamInto(state.R, data);
				ParseSerialized(data.Q(), buffers);
				DecryptPayload(buffers);
			}
			finally
			{
				CloseStreams();
			}
		}

		/// <summary>
		/// Parses the input so the header, header list and segment buffers can be inspected,
		/// without decrypting anything.
		/// </summary>
		private void ParseCore()
		{
			OpenStreams();
			try
			{
				ByteBuffer2 data = new ByteBuffer2();
				JwsUtility.ReadStreamInto(state.R, data);
				ParseSerialized(data.Q(), buffers);
			}
			finally
			{
				CloseStreams();
			}
		}

		/// <summary>
		/// Reads the whole plaintext, merges caller-added header fields into the protected header,
		/// then runs the key-management routine that its predicate selects.
		/// </summary>
		private void EncryptPayload(BufferSet set)
		{
			ByteBuffer2 input = new ByteBuffer2();
			JwsUtility.ReadStreamInto(state.R, input);
			buffers.Context.AppendParameters(headers);

			ExtensionChecks key;
			if (set.Context.AU())
			{
				EncryptKeyRsa(state.L, input.j(), set);
			}
			else if (set.Context.Av())
			{
				key = new ExtensionChecks();
				// keyBytes is passed with keyEncoding through PemEncoder.u into a new buffer, so
				// the raw bytes the caller set are left as they are.
				PemEncoder.u(keyBytes, keyEncoding, key);
				EncryptDirect(key.t(), input.j(), set);
			}
			else if (set.Context.As() || set.Context.AI())
			{
				key = new ExtensionChecks();
				PemEncoder.u(keyBytes, keyEncoding, key);
				EncryptKeyAes(key.t(), input.j(), set);
			}
			else if (set.Context.Ab())
			{
				// The PBES2Count setting is copied into the header here, so the count written out
				// is the one used for derivation.
				set.Context.AA(iterationCount);
				EncryptKeyPbes2(password.Q(), saltLength, input.j(), set);
			}
			else if (set.Context.AE())
			{
				EncryptKeyEcdh(state.L, input.j(), set);
			}
			else
			{
				throw new PgpException(104, "Unsupported EncryptionAlgorithm.");
			}
		}

		/// <summary>
		/// Recovers the content key with the routine matching the parsed header and writes the
		/// plaintext to the output stream.
		/// </summary>
		private void DecryptPayload(BufferSet set)
		{
			byte[] result = null;
			// Under strict validation the parsed alg and enc must equal the values set before the
			// parse; with the defaults of 0, a token using any other algorithm is rejected.
			if (strictValidation)
			{
				if (set.Context.d() != encryptionAlgorithm)
				{
					throw new PgpException(115, "Error decrypting: Invalid EncryptionAlgorithm.");
				}
				if (set.Context.Ad() != contentEncryptionAlgorithm)
				{
					throw new PgpException(115, "Error decrypting: Invalid ContentEncryptionAlgorithm.");
				}
			}

			ExtensionChecks key;
			if (set.Context.AU())
			{
				result = DecryptKeyRsa(state.L, set);
			}
			else if (set.Context.Av())
			{
				key = new ExtensionChecks();
				PemEncoder.u(keyBytes, keyEncoding, key);
				result = DecryptDirect(key.t(), set);
			}
			else if (set.Context.As() || set.Context.AI())
			{
				key = new ExtensionChecks();
				PemEncoder.u(keyBytes, keyEncoding, key);
				result = DecryptKeyAes(key.t(), set);
			}
			else if (set.Context.Ab())
			{
				result = DecryptKeyPbes2(password.Q(), set);
				// Copies the parsed p2c value back into the setting, so a PBES2Count query after
				// decryption reports the token's count.
				iterationCount = set.Context.H();
			}
			else if (set.Context.AE())
			{
				result = DecryptKeyEcdh(state.L, set);
			}
			else
			{
				throw new PgpException(104, "Unsupported EncryptionAlgorithm.");
			}

			try
			{
				// A null result from the content decryptor writes nothing and raises no error.
				if (result != null)
				{
					outputStream.WriteRange(result, 0, result.Length);
				}
			}
			catch (IOException ex)
			{
				throw new PgpException(ex, 112, "Error writing data.");
			}
		}

		/// <summary>
		/// Builds header, encrypted key, IV, ciphertext and tag joined by four dots; an empty
		/// buffer leaves an empty segment, so direct encryption yields two adjacent dots after the
		/// header.
		/// </summary>
		private void WriteCompact(BufferSet set)
		{
			ByteBuffer2 output = new ByteBuffer2();
			if (serializationMethod == 0)
			{
				// Writes the encoded protected header as stored in the context.
				set.Context.WritePayloadTo(output);
				output.P('.');
				if (set.inputBuffer.S() > 0)
				{
					PemEncoder.W(set.inputBuffer.j(), 0, set.inputBuffer.S(), output);
				}
				output.P('.');
				if (set.outputBuffer.S() > 0)
				{
					PemEncoder.W(set.outputBuffer.j(), 0, set.outputBuffer.S(), output);
				}
				output.P('.');
				PemEncoder.W(set.tempBuffer.j(), 0, set.tempBuffer.S(), output);
				output.P('.');
				if (set.headerBuffer.S() > 0)
				{
					PemEncoder.W(set.headerBuffer.j(), 0, set.headerBuffer.S(), output);
				}
			}
			else
			{
				// Any serialization value other than 0 fails here, after encryption has already
				// run but before anything is written.
				throw new PgpException(116, "JSON Serialization is not supported.");
			}

			try
			{
				outputStream.WriteRange(output.j(), 0, output.S());
			}
			catch (IOException ex)
			{
				throw new PgpException(ex, 112, "Error writing data.");
			}
		}

		/// <summary>
		/// Five dot-separated parts are treated as compact form; any other count is tried as JSON,
		/// which is rejected in every case.
		/// </summary>
		private void ParseSerialized(string text, BufferSet set)
		{
			// The text is also given to the base class; an empty input fails with code 116.
			if (base.SetInputString(text) <= 0)
			{
				throw new PgpException(116, "No data to parse.");
			}

			FormVariableList parts = new FormVariableList();
			JwsUtility.SplitOnDot(text, parts);

			if (parts.r() == 5)
			{
				// Each segment buffer is cleared before it is filled, so data from a previous
				// parse cannot mix in.
				serializationMethod = 0;
				ParseHeader(parts.a(0), set.Context);
				set.inputBuffer.K();
				PemEncoder.Y(parts.a(1), set.inputBuffer);
				set.outputBuffer.K();
				PemEncoder.Y(parts.a(2), set.outputBuffer);
				set.tempBuffer.K();
				PemEncoder.Y(parts.a(3), set.tempBuffer);
				set.headerBuffer.K();
				PemEncoder.Y(parts.a(4), set.headerBuffer);
			}
			else
			{
				JsonStreamWriter json = new JsonStreamWriter(this, this);
				json.SetIndentString(text);
				json.SetEnabled(true);
				try
				{
					json.LoadInputFile();
				}
				catch (PgpException)
				{
					// Invalid JSON fails with code 101, while valid JSON fails with 116.
					throw new PgpException(101, "Invalid JSON serialized JWE value.");
				}
				serializationMethod = 1;
				throw new PgpException(116, "JSON deserialize is not supported.");
			}

			// After all fields are loaded, the critical-parameter check in the context must pass,
			// otherwise code 111 is thrown.
			if (!set.Context.ValidateWebKeys())
			{
				throw new PgpException(111, "A header parameter defined as critical is not present.");
			}
		}

		/// <summary>
		/// Resets the shared header list and context, keeps the encoded segment as the header
		/// payload, then reads the decoded JSON one member at a time.
		/// </summary>
		private void ParseHeader(string encoded, Qro header)
		{
			ByteBuffer2 decoded = new ByteBuffer2();
			HashWriter.ClearArrayList<ArrayList>(headers, 914, 1009);
			header.Ag();
			header.SetPayload(encoded);
			PemEncoder.Y(encoded, decoded);

			int index = 1;
			ByteBuffer2 path = new ByteBuffer2();
			ByteBuffer2 decodedValue = new ByteBuffer2();

			JsonStreamWriter json = new JsonStreamWriter(null, new object());
			json.SetIndentString(decoded.Q());
			json.SetEnabled(true);
			json.SetNestingLevel(1);
			// The reader is set to return raw member values at nesting level 1, which the setters
			// below receive as text.
			json.SetFlagRaw(true);
			json.LoadInputFile();

			// Members are visited by index starting at 1; the loop ends at the first index the
			// reader does not accept.
			path.i("/json/[1]");
			bool hasNext = json.IsNameValid(path.Q());
			while (hasNext)
			{
				ByteBuffer2 name = new ByteBuffer2();
				name.i(json.GetSignerCertificate());
				string text = (string)json.GetLastName();
				int valueType = json.GetDepth();

				// Each member goes into the shared header list and to the callback before it is
				// routed by name, so even a member that later throws has been recorded.
				AlgorithmBase2.AddHeaderField(headers, name.Q(), text, valueType);
				LogEntryWithCode(name.Q(), text, valueType);

				ByteBuffer2 message;
				if (name.jj("alg"))
				{
					header.t(text);
					// An alg value the context does not accept stops the parse with code 104, so
					// later members are not read.
					if (!header.AP())
					{
						message = new ByteBuffer2();
						message.O("Unsupported JWE key encryption algorithm ");
						message.O(text);
						throw new PgpException(104, message.Q());
					}
				}
				else if (name.jj("enc"))
				{
					header.Ag(text);
					// An unsupported enc value stops the parse with code 103.
					if (!header.AX())
					{
						message = new ByteBuffer2();
						message.O("Unsupported JWE ContentEncryptionAlgorithm.");
						message.O(text);
						throw new PgpException(103, message.Q());
					}
				}
				else if (name.jj("zip"))
				{
					header.b(text);
				}
				else if (name.jj("cty"))
				{
					header.SetContentType(text);
				}
				else if (name.jj("crit"))
				{
					header.SetCritical(text);
				}
				else if (name.jj("jwk"))
				{
					header.SetWebKey(text);
				}
				else if (name.jj("jku"))
				{
					header.SetJwkSetUrl(text);
				}
				else if (name.jj("kid"))
				{
					header.SetKeyId(text);
				}
				else if (name.jj("typ"))
				{
					header.SetType(text);
				}
				else if (name.jj("x5c"))
				{
					((AlgorithmBase2)header).SetCertificateChain(text);
				}
				else if (name.jj("x5t"))
				{
					((AlgorithmBase2)header).SetThumbprint(text);
				}
				else if (name.jj("x5t#S256"))
				{
					((AlgorithmBase2)header).SetThumbprintSha256(text);
				}
				else if (name.jj("x5u"))
				{
					header.SetX5u(text);
				}
				else if (name.jj("p2s"))
				{
					decodedValue.K();
					// Binary-valued members (p2s, iv, tag, apu, apv) go through PemEncoder.Y into
					// a reused buffer that is cleared first, so earlier values do not accumulate.
					PemEncoder.Y(text, decodedValue);
					header.Ad(decodedValue.j());
				}
				else if (name.jj("p2c"))
				{
					header.AA(KeyStoreEntry.LookupTableIndex<string>(text, 'Ϸ', 898));
				}
				else if (name.jj("iv"))
				{
					decodedValue.K();
					PemEncoder.Y(text, decodedValue);
					header.SetIv(decodedValue.j());
				}
				else if (name.jj("tag"))
				{
					decodedValue.K();
					PemEncoder.Y(text, decodedValue);
					header.SetTag(decodedValue.j());
				}
				else if (name.jj("apu"))
				{
					decodedValue.K();
					PemEncoder.Y(text, decodedValue);
					header.Y(decodedValue.j());
				}
				else if (name.jj("apv"))
				{
					decodedValue.K();
					PemEncoder.Y(text, decodedValue);
					header.O(decodedValue.j());
				}
				else if (name.jj("epk"))
				{
					// The epk member gets the reader itself, so the context can read the nested
					// key object.
					header.r(json);
				}
				else
				{
					// Unrecognised names are kept as extra header parameters together with their
					// value type.
					header.AddParameter(name.Q(), text, valueType);
				}

				index++;
				// The next path is built from "../[", the index and "]", for example "../[2]" for
				// the second member.
				path.i("../[");
				path.S(index);
				path.P(']');
				hasNext = json.IsNameValid(path.Q());
			}

			// Reports the key id and the alg value after the whole header has been read.
			LogEntry(((AlgorithmBase2)header).GetKeyId(), header.t());
		}

		/// <summary>
		/// 0 means no compression and gives an empty name; 1 gives DEF; anything else throws code
		/// 102.
		/// </summary>
		private string CompressionToString(int value)
		{
			if (value == 0)
			{
				return "";
			}
			else if (value == 1)
			{
				return "DEF";
			}
			else
			{
				throw new PgpException(102, "Unsupported compression algorithm.");
			}
		}

		/// <summary>
		/// An empty name means no compression; the name is compared with jj, and any name other
		/// than DEF throws code 102.
		/// </summary>
		private int CompressionFromString(string value)
		{
			ByteBuffer2 name = new ByteBuffer2();
			name.i(value);

			if (name.S() <= 0)
			{
				return 0;
			}
			else if (name.jj("DEF"))
			{
				return 1;
			}
			else
			{
				throw new PgpException(102, "Unsupported compression algorithm.");
			}
		}

		private bool HasCertificate()
		{
			return state.L != null;
		}

		/// <summary>
		/// 0 selects RSA without OAEP, 1 OAEP with SHA-1, 2 OAEP with SHA-256; any other value
		/// throws code 104.
		/// </summary>
		private static void ConfigureRsa(RsaTransform rsa, int algorithm)
		{
			if (algorithm == 0)
			{
				rsa.SetUseOaep(false);
			}
			else if (algorithm == 1)
			{
				rsa.SetUseOaep(true);
				rsa.SetHashType(0);
				rsa.SetHashAlgorithmName("SHA1");
			}
			else if (algorithm == 2)
			{
				rsa.SetUseOaep(true);
				rsa.SetHashType(2);
				rsa.SetHashAlgorithmName("SHA256");
			}
			else
			{
				throw new PgpException(104, "Invalid EncryptionAlgorithm.");
			}
			rsa.SetIsFinal(false);
		}

		/// <summary>
		/// Creates a new content key sized by Context.At(), transforms it with the recipient
		/// certificate into the encrypted-key segment, then passes the same key and the content to
		/// Qmj.
		/// </summary>
		private static void EncryptKeyRsa(ByteSource certificate, byte[] content, BufferSet set)
		{
			ByteBuffer2 cek = new ByteBuffer2();
			PemEncoder.Q(cek, set.Context.At());

			RsaTransform rsa = new RsaTransform(null, new object());
			rsa.SetRecipientCertificate(certificate);
			ConfigureRsa(rsa, set.Context.d());
			rsa.SetInputData(cek.j());
			rsa.DecryptStream();
			set.inputBuffer.u(rsa.GetOaepLabel());

			Qmj cipher = new Qmj();
			cipher.K(cek.j(), content, set);
		}

		/// <summary>
		/// Recovers the content key from the encrypted-key segment with the certificate, then
		/// passes it and the set to Qmj.
		/// </summary>
		private static byte[] DecryptKeyRsa(ByteSource certificate, BufferSet set)
		{
			ByteBuffer2 cek = new ByteBuffer2();
			int algorithm = set.Context.d();

			RsaTransform rsa = new RsaTransform(null, new object());
			rsa.SetSignerCertificate(certificate);
			ConfigureRsa(rsa, algorithm);
			rsa.SetInputData(set.inputBuffer.j());
			try
			{
				rsa.EncryptStream();
				cek.u(rsa.GetOaepLabel());
			}
			catch (PgpException)
			{
				// For algorithm 0 a failed key transform is swallowed rather than thrown; for OAEP
				// it propagates.
				if (algorithm != 0)
				{
					throw;
				}
			}

			// With algorithm 0 and no recovered key, a fresh key of the expected length stands in,
			// so the failure shows up only later, in content decryption.
			if (algorithm == 0 && cek.S() == 0)
			{
				PemEncoder.Q(cek, set.Context.At());
			}

			Qmj cipher = new Qmj();
			return (byte[])cipher.G(cek.j(), set);
		}

		/// <summary>
		/// Builds the key-derivation inputs (algorithm id, party U, party V, key length in bits),
		/// each length-prefixed as a 4-byte big-endian count, and lets the ECIES transform derive
		/// keyLength bytes.
		/// </summary>
		private static void DeriveEcdhKey(EcKeyPair privateKey, EcKeyPair publicKey, BufferSet set, ByteBuffer2 result)
		{
			int keyLength = 0;
			ByteBuffer2 algorithmId = new ByteBuffer2();
			int algorithm = set.Context.d();
			// Algorithm 7 derives the content key itself, with its length from the context; other
			// values derive a wrapping key of 16, 24 or 32 bytes for 8, 9 and 10, using the alg
			// name as the id.
			if (algorithm == 7)
			{
				keyLength = set.Context.At();
				algorithmId.i(set.Context.AA());
			}
			else
			{
				if (algorithm == 8)
				{
					keyLength = 16;
				}
				else if (algorithm == 9)
				{
					keyLength = 24;
				}
				else if (algorithm == 10)
				{
					keyLength = 32;
				}
				algorithmId.i(set.Context.t());
			}

			ExtensionChecks algorithmInfo = new ExtensionChecks();
			byte[] lengthBytes = new byte[4];
			WriteUInt32((uint)algorithmId.S(), lengthBytes, 0);
			algorithmInfo.W(lengthBytes);
			algorithmInfo.S(algorithmId.j(), algorithmId.S());

			byte[] partyU = (byte[])set.Context.P();
			byte[] partyV = (byte[])set.Context.X();

			ExtensionChecks partyUInfo = new ExtensionChecks();
			lengthBytes = new byte[4];
			WriteUInt32((uint)partyU.Length, lengthBytes, 0);
			partyUInfo.W(lengthBytes);
			partyUInfo.W(partyU);

			ExtensionChecks partyVInfo = new ExtensionChecks();
			WriteUInt32((uint)partyV.Length, lengthBytes, 0);
			partyVInfo.W(lengthBytes);
			partyVInfo.W(partyV);

			byte[] suppPubInfo = new byte[4];
			// The key length goes in bits: 16 bytes gives 128, written as 00 00 00 80.
			WriteUInt32((uint)(keyLength * 8), suppPubInfo, 0);

			EciesTransform ecies = new EciesTransform(null, new object());
			ecies.SetAlgorithmIdBytes(algorithmInfo.t());
			ecies.SetPartyUInfoBytes(partyUInfo.t());
			ecies.SetPartyVInfoBytes(partyVInfo.t());
			ecies.SetSuppPubInfoBytes(suppPubInfo);
			// No private info is supplied, and the mode number is left as it stands.
			ecies.SetSuppPrivInfoBytes(null);
			ecies.SetMode2(13);
			ecies.SetPrivateKey(privateKey);
			ecies.SetRecipientKey(publicKey);
			ecies.ProcessCipher();
			byte[] derived = (byte[])ecies.GetOutputData();
			// Keeps only the first keyLength bytes of the derived output.
			result.X(derived, keyLength);
		}

		/// <summary>
		/// Decryption passes false so a public-only key is refused; parse errors become code 110.
		/// </summary>
		private static EcKeyPair GetEcKey(ByteSource certificate, bool publicOnlyAllowed)
		{
			object parsed = null;
			try
			{
				parsed = JwsUtility.ParseCompact(certificate);
			}
			catch (PgpException)
			{
				throw new PgpException(110, "Missing or invalid certificate.");
			}

			EcKeyPair key = parsed as EcKeyPair;
			if (!publicOnlyAllowed && key.IsPublicOnly())
			{
				throw new PgpException(110, "Certificate must have private key.");
			}
			return key;
		}

		/// <summary>
		/// Generates an ephemeral key pair on the recipient's curve, derives a shared key from it
		/// and the recipient key, and stores a copy of the ephemeral key in the header.
		/// </summary>
		private static void EncryptKeyEcdh(ByteSource certificate, byte[] content, BufferSet set)
		{
			EcKeyPair recipientKey = GetEcKey(certificate, true);

			EciesTransform ecies = new EciesTransform(null, new object());
			ecies.SetCurve(recipientKey.GetCurve());
			ecies.GenerateKeyPair();
			EcKeyPair ephemeralKey = (object)ecies.GetPrivateKey() as EcKeyPair;
			EcKeyPair publicKey = new EcKeyPair();
			publicKey.CopyKeyFrom(ephemeralKey);

			ByteBuffer2 sharedKey = new ByteBuffer2();
			DeriveEcdhKey(ephemeralKey, recipientKey, set, sharedKey);

			ByteBuffer2 cek = new ByteBuffer2();
			// In the direct case the derived key is the content key and the encrypted-key segment
			// is emptied; otherwise a new content key is wrapped with the derived key.
			if (set.Context.d() == 7)
			{
				cek.jX(sharedKey);
				set.inputBuffer.K();
			}
			else
			{
				ByteBuffer2 wrapKey = new ByteBuffer2();
				PemEncoder.Q(cek, set.Context.At());
				wrapKey.jX(sharedKey);
				Qg keyWrap = new Qg();
				byte[] wrapped;
				try
				{
					wrapped = (byte[])keyWrap.h(wrapKey.j(), cek.j(), 0, cek.S());
				}
				catch (Exception ex)
				{
					throw new PgpException(ex, 114, "Error encrypting: Failed to wrap AES key");
				}
				set.inputBuffer.u(wrapped);
			}

			set.Context.W(publicKey);

			Qmj cipher = new Qmj();
			cipher.K(cek.j(), content, set);
		}

		/// <summary>
		/// Takes the ephemeral key from the header, checks it lies on the same curve as the private
		/// key, then derives the same key the sender did.
		/// </summary>
		private static byte[] DecryptKeyEcdh(ByteSource certificate, BufferSet set)
		{
			EcKeyPair ephemeralKey = (object)set.Context.r() as EcKeyPair;
			if (ephemeralKey.HasPrivateKey())
			{
				throw new PgpException(115, "Error decrypting: The \"epk\" header parameter is not present.");
			}

			ByteBuffer2 sharedKey = new ByteBuffer2();
			EcKeyPair privateKey = GetEcKey(certificate, false);
			// Keys on different curves are rejected with code 110 before any derivation.
			if (privateKey.GetCurve() != ephemeralKey.GetCurve())
			{
				throw new PgpException(110, "Invalid certificate.");
			}

			DeriveEcdhKey(privateKey, ephemeralKey, set, sharedKey);

			ByteBuffer2 cek = new ByteBuffer2();
			if (set.Context.d() == 7)
			{
				// Algorithm 7 uses the derived key as the content key directly; others unwrap the
				// encrypted-key segment with it.
				cek.jX(sharedKey);
			}
			else
			{
				Qg keyWrap = new Qg();
				try
				{
					cek.u(keyWrap.Y(sharedKey.j(), set.inputBuffer.j(), 0, set.inputBuffer.S()));
				}
				catch (Exception ex)
				{
					throw new PgpException(ex, 115, "Error decrypting: Failed to unwrap AES key.");
				}
			}

			Qmj cipher = new Qmj();
			return (byte[])cipher.G(cek.j(), set);
		}

		/// <summary>
		/// The caller's key goes to Qmj unchanged, so no encrypted-key segment is produced.
		/// </summary>
		private static void EncryptDirect(byte[] key, byte[] content, BufferSet set)
		{
			Qmj cipher = new Qmj();
			cipher.K(key, content, set);
		}

		private static byte[] DecryptDirect(byte[] key, BufferSet set)
		{
			Qmj cipher = new Qmj();
			return (byte[])cipher.G(key, set);
		}

		/// <summary>
		/// Checks the key length, creates a new content key, encrypts it with the caller's key into
		/// the encrypted-key segment, then passes it to Qmj.
		/// </summary>
		private static void EncryptKeyAes(byte[] key, byte[] content, BufferSet set)
		{
			ByteBuffer2 cek = new ByteBuffer2();
			CheckAesKeySize(key, set);
			PemEncoder.Q(cek, set.Context.At());

			if (set.Context.AI())
			{
				ByteBuffer2 iv = new ByteBuffer2();
				// The GCM branch uses a fresh 12-byte IV and a 128-bit tag, and records both in
				// the header for the recipient.
				PemEncoder.Q(iv, 12);
				AesCipher aes = new AesCipher(null, new object());
				aes.SetCipherMode(6);
				aes.WriteIvBytes(key);
				aes.WriteInputBytes(iv.j());
				aes.SetAdditionalAuthDataBytes(null);
				aes.SetAuthTagLength(128);
				aes.SetKeyBytes(cek.j());
				aes.Encrypt();
				set.Context.SetIv(iv.j());
				set.Context.SetTag(aes.GetAuthTagBytes());
				set.inputBuffer.u(aes.GetResultBytes());
			}
			else
			{
				// The other branch uses AES key wrap through Qg; any failure becomes code 114.
				Qg keyWrap = new Qg();
				try
				{
					set.inputBuffer.u(keyWrap.h(key, cek.j(), 0, cek.S()));
				}
				catch (Exception ex)
				{
					throw new PgpException(ex, 114, "Error encrypting: Failed to wrap AES key");
				}
			}

			Qmj cipher = new Qmj();
			cipher.K(cek.j(), content, set);
		}

		/// <summary>
		/// Mirrors EncryptKeyAes: the GCM branch needs the iv and tag headers, otherwise the
		/// segment is unwrapped through Qg.
		/// </summary>
		private static byte[] DecryptKeyAes(byte[] key, BufferSet set)
		{
			CheckAesKeySize(key, set);
			ByteBuffer2 cek = new ByteBuffer2();

			if (set.Context.AI())
			{
				byte[] iv = ((AlgorithmBase2)set.Context).GetIv() as byte[];
				if (iv == null || iv.Length == 0)
				{
					throw new PgpException(105, "Error decrypting: The IV header is not present.");
				}
				byte[] tag = (byte[])set.Context.GetTag3();
				if (tag == null || tag.Length == 0)
				{
					throw new PgpException(105, "Error decrypting: The tag header is not present.");
				}

				AesCipher aes = new AesCipher(null, new object());
				aes.SetCipherMode(6);
				aes.WriteIvBytes(key);
				aes.WriteInputBytes(iv);
				aes.SetAuthTagBytes(tag);
				aes.SetAdditionalAuthDataBytes(null);
				aes.SetAuthTagLength(128);
				aes.SetKeyBytes(set.inputBuffer.j());
				try
				{
					aes.Decrypt();
					cek.u(aes.GetResultBytes());
				}
				catch (PgpException ex)
				{
					// Keeps the inner message text but reports code 115.
					ByteBuffer2 message = new ByteBuffer2();
					message.O("Error decrypting: ");
					message.O(PgpException.Y(ex));
					throw new PgpException(115, message.Q());
				}
			}
			else
			{
				Qg keyWrap = new Qg();
				try
				{
					cek.u(keyWrap.Y(key, set.inputBuffer.j(), 0, set.inputBuffer.S()));
				}
				catch (Exception ex)
				{
					throw new PgpException(ex, 115, "Error decrypting: Failed to unwrap AES key.");
				}
			}

			Qmj cipher = new Qmj();
			return (byte[])cipher.G(cek.j(), set);
		}

		/// <summary>
		/// Checks the key length in bytes against the algorithm: 3 or 11 need 16, 4 or 12 need 24,
		/// any other value 32. A 16-byte key with algorithm 4 throws code 106.
		/// </summary>
		private static void CheckAesKeySize(byte[] key, BufferSet set)
		{
			int algorithm = set.Context.d();
			int keySize;
			if (algorithm == 3 || algorithm == 11)
			{
				keySize = 128;
			}
			else if (algorithm == 4 || algorithm == 12)
			{
				keySize = 192;
			}
			else
			{
				keySize = 256;
			}

			if (key == null || key.Length != keySize / 8)
			{
				throw new PgpException(106, "Invalid key size.");
			}
		}

		/// <summary>
		/// Generates a salt of saltLength bytes, derives a wrapping key from the password, stores
		/// the salt in the header, then wraps a new content key with AES key wrap.
		/// </summary>
		private static void EncryptKeyPbes2(string password, int saltLength, byte[] content, BufferSet set)
		{
			ByteBuffer2 salt = new ByteBuffer2();
			ByteBuffer2 derivedKey = new ByteBuffer2();
			ByteBuffer2 cek = new ByteBuffer2();

			PemEncoder.Q(salt, saltLength);
			// The iteration count comes from the context, where EncryptPayload stored PBES2Count
			// just before.
			DerivePbes2Key(password, salt.j(), set.Context.H(), set, derivedKey);
			set.Context.Ad(salt.j());
			PemEncoder.Q(cek, set.Context.At());

			Qg keyWrap = new Qg();
			try
			{
				set.inputBuffer.u(keyWrap.h(derivedKey.j(), cek.j(), 0, cek.S()));
			}
			catch (Exception ex)
			{
				throw new PgpException(ex, 114, "Error encrypting: Failed to wrap key with AESKeyWrap.");
			}

			Qmj cipher = new Qmj();
			cipher.K(cek.j(), content, set);
		}

		private static byte[] DecryptKeyPbes2(string password, BufferSet set)
		{
			int iterations = set.Context.H();
			// A missing or non-positive p2c header, or one above MaxPbes2Count, is rejected before any key derivation.
			if (iterations <= 0)
			{
				throw new PgpException(105, "Error decrypting: The p2c header is not present.");
			}
			if (iterations > MaxPbes2Count)
			{
				throw new PgpException(105, "Error decrypting: The p2c header is too large.");
			}

			// The salt is read from the p2s header; a missing or empty salt throws code 105.
			byte[] salt = (byte[])set.Context.W();
			if (salt == null || salt.Length == 0)
			{
				throw new PgpException(105, "Error decrypting: The p2s header is not present.");
			}

			ByteBuffer2 derivedKey = new ByteBuffer2();
			// Derives the same wrapping key the sender did, using the salt and count from the
			// header.
			DerivePbes2Key(password, salt, iterations, set, derivedKey);

			Qg keyWrap = new Qg();
			byte[] cek;
			try
			{
				cek = (byte[])keyWrap.Y(derivedKey.j(), set.inputBuffer.j(), 0, set.inputBuffer.S());
			}
			catch (Exception ex)
			{
				throw new PgpException(ex, 115, "Error decrypting: Failed to unwrap key with AESKeyWrap");
			}

			Qmj cipher = new Qmj();
			return cipher.G(cek, set) as byte[];
		}

		/// <summary>
		/// The PBKDF2 salt is the UTF-8 alg name, a zero byte, then the raw salt. Algorithm 14 uses
		/// HMAC-SHA256 with 128 bits, 15 uses HMAC-SHA384 with 192, and any other value HMAC-SHA512
		/// with 256.
		/// </summary>
		private static void DerivePbes2Key(string password, byte[] salt, int iterations, BufferSet set, ByteBuffer2 result)
		{
			ByteBuffer2 saltInput = new ByteBuffer2();
			string algorithmName = set.Context.t();
			saltInput.j(TextCodec3.EncodeUtf8Bytes(algorithmName));
			saltInput.b((byte)0);
			saltInput.f(salt, salt.Length);

			int keyBits;
			string hashName;
			int algorithm = set.Context.d();
			if (algorithm == 14)
			{
				hashName = "hmacsha256";
				keyBits = 128;
			}
			else if (algorithm == 15)
			{
				hashName = "hmacsha384";
				keyBits = 192;
			}
			else
			{
				hashName = "hmacsha512";
				keyBits = 256;
			}

			byte[] passwordBytes = (byte[])(object)TextCodec3.EncodeUtf8Bytes(password);
			try
			{
				Pbkdf2KeyDerivation pbkdf2 = new Pbkdf2KeyDerivation();
				KeyedHashAlgorithm hmac = CryptoBridge.CreateKeyedHashAlgorithm(hashName) as KeyedHashAlgorithm;
				result.u(pbkdf2.Pbkdf2(hmac, passwordBytes, saltInput.j(), iterations, keyBits));
			}
			catch (CryptographicException ex)
			{
				// Crypto failures report code 114 with an encrypting message, even when the call
				// comes from decryption.
				throw new PgpException(ex, 114, "Error encrypting: Failed to generate password with PBKDF2");
			}
		}

		/// <summary>
		/// Writes value big-endian into four bytes at offset; 128 becomes 00 00 00 80.
		/// </summary>
		private static void WriteUInt32(uint value, byte[] data, int offset)
		{
			data[offset] = (byte)(value >> 24 & 255u);
			data[offset + 1] = (byte)(value >> 16 & 255u);
			data[offset + 2] = (byte)(value >> 8 & 255u);
			data[offset + 3] = (byte)(value & 255u);
		}

		/// <summary>
		/// Forwards the message to the callback; without an IMarkWriter owner it is dropped.
		/// </summary>
		public override void ReportMessage(int code, string message)
		{
			if (callback != null)
			{
				callback.u(code, message);
			}
		}

		public void LogEntry(string type, string text)
		{
			if (callback != null)
			{
				callback.x(type, text);
			}
		}

		/// <summary>
		/// Called for each header member during parsing, with its name, raw value and the value
		/// type the reader reports.
		/// </summary>
		public void LogEntryWithCode(string name, string value, int valueType)
		{
			if (callback != null)
			{
				callback.r(name, value, valueType);
			}
		}

		/// <summary>
		/// Holds key and data buffers, a stream, two flags and a reader; all fields start at their
		/// defaults.
		/// </summary>
		internal sealed class ProcessingState
		{
			internal ByteBuffer2 keyBuffer;
			internal ByteBuffer2 dataBuffer;
			internal BufferedStreamBase stream;
			internal bool isEncrypted;
			internal bool isDecrypted;
			internal INameWriter reader;

			internal ProcessingState()
			{
			}
		}
	}
}
