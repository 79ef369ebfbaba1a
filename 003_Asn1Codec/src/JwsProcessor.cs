/*
 * Signs, verifies or just decodes JWS compact data. Input comes from bytes, a file or a caller
 * stream, and output goes to a file, a caller stream or a StreamHelper whose bytes are kept. Sign,
 * Verify and ConvertWithoutVerify each call InitializeOutput to choose and open the streams. Each
 * then reads the whole input and works on the shared JwsParts in m_State.Header, and CleanupOutput
 * runs once InitializeOutput has returned. Setters fill m_State, the key, the certificate and the
 * header list beforehand. CleanUp clears those inputs but keeps the streams and the configuration
 * values.
 */
using System;
using System.IO;

namespace Asn1Codec
{
	internal sealed class JwsProcessor : BufferDefaults
	{
		private ExtensionChecks m_Key;
		/// <summary>
		/// The algorithm chosen by the caller is kept apart from the header's id, so verification
		/// can compare it with the algorithm parsed from the input.
		/// </summary>
		private int m_Algorithm;
		private NamespaceList m_Headers;
		private long m_OutputLength;
		private bool m_CloseInput;
		private BufferedStreamBase m_OutputStream;
		/// <summary>
		/// Decides whether a caller-supplied output stream is closed at cleanup; an output created
		/// in InitializeOutput is always closed.
		/// </summary>
		private bool m_CloseOutputAfterProcess;
		/// <summary>
		/// Set only when the constructor's owner implements IMarkReader; while it is null,
		/// ReportMessage, ForwardWarning and ForwardProgress do nothing.
		/// </summary>
		protected internal IMarkReader forwardListener;
		private int m_SerializationMethod;
		/// <summary>
		/// Per-run state. Prefix and Suffix hold the input and output file names, Body the input
		/// bytes and Footer the captured output bytes. IsValid is the overwrite flag, Count the key
		/// encoding and IsDirty strict validation. Cursor is the input stream and Position its
		/// length.
		/// </summary>
		private NamedPairSequence.ContentState m_State;

		public JwsProcessor(object owner, object parent) : base(parent)
		{
			m_State.Header = new JwsParts();
			m_State.Body = new ByteBuffer2();
			m_State.Footer = new ByteBuffer2();
			m_State.Prefix = new ByteBuffer2();
			m_State.Suffix = new ByteBuffer2();
			m_Key = new ExtensionChecks();
			m_State.Source = null;
			m_Headers = new NamespaceList();
			m_CloseInput = false;
			m_State.IsFinal = false;
			m_State.Cursor = null;
			m_OutputStream = null;
			m_State.IsClosed = true;
			m_CloseOutputAfterProcess = true;
			forwardListener = null;
			if (owner is IMarkReader)
			{
				forwardListener = (IMarkReader) owner;
			}
			// CleanUp must run after the buffers exist because it calls Clear and ResetParts on
			// them; the two values set after it are ones CleanUp never resets.
			CleanUp();
			m_SerializationMethod = 0;
			m_State.Count = 0;
			m_State.IsDirty = false;
		}

		public void SetInputBytes(byte[] value)
		{
			m_State.Body.SetBytes(value);
		}

		public byte[] GetInputBytes()
		{
			return m_State.Body.GetBytes();
		}

		public string GetInputFile()
		{
			return m_State.Prefix.GetString();
		}

		public void SetInputFile(string value)
		{
			m_State.Prefix.SetString(value);
		}

		public string GetOutputFile()
		{
			return m_State.Suffix.GetString();
		}

		public void SetOutputFile(string value)
		{
			m_State.Suffix.SetString(value);
		}

		/// <summary>
		/// Filled only in CleanupOutput, from the StreamHelper used when neither an output stream
		/// nor an output file was set.
		/// </summary>
		public byte[] GetCompressionId()
		{
			return m_State.Footer.GetBytes();
		}

		public string GetHeaderType()
		{
			return m_State.Header.Header.GetKeyId();
		}

		public void SetHeaderType(string value)
		{
			m_State.Header.Header.SetKeyId(value);
		}

		public int GetAlgorithm3()
		{
			return m_State.Header.Header.GetAlgorithmId();
		}

		public void SetAlgorithm(int value)
		{
			// m_Algorithm keeps this value after parsing replaces the header's id. GetAlgorithm3
			// may then report the parsed id while verification still checks against this one.
			m_Algorithm = value;
			m_State.Header.Header.SetAlgorithmId(value);
		}

		public byte[] GetKey()
		{
			return m_Key.GetBytes();
		}

		public void SetKey(byte[] value)
		{
			m_Key.SetBytes(value);
		}

		public bool GetOverwrite()
		{
			return m_State.IsValid;
		}

		public void SetOverwrite5(bool value)
		{
			m_State.IsValid = value;
		}

		public int GetKeyEncoding()
		{
			return m_State.Count;
		}

		public void SetKeyEncoding(int value)
		{
			m_State.Count = value;
		}

		public NamespaceList GetHeaderList()
		{
			return m_Headers;
		}

		public void SetCertificate(ByteSource value)
		{
			m_State.Source = value;
		}

		public ByteSource GetCertificate()
		{
			return m_State.Source;
		}

		public void ResetState()
		{
			CleanUp();
		}

		public void Sign()
		{
			DoSign();
		}

		public void Verify()
		{
			DoVerify();
		}

		/// <summary>
		/// Entries added here are appended to the header by SignParts; ParseCompact clears the list
		/// and refills it with the fields it parses.
		/// </summary>
		public void AddHeaderEntry(string name, string value, int index)
		{
			AlgorithmBase2.AddHeaderField(m_Headers, name, value, index);
		}

		public void ConvertWithoutVerify()
		{
			DoConvert();
		}

		public void SetInputStream(BufferedStreamBase value)
		{
			m_State.Cursor = value;
		}

		public void SetOutputStream(BufferedStreamBase value)
		{
			m_OutputStream = value;
		}

		protected internal override string ApplySetting(ConfigEntry2 setting)
		{
			// When IsValue is true the setting is a query and returns the current value as text;
			// otherwise the value is stored and an empty string is returned.
			string ret = "";

			if (setting.Is("SerializationMethod"))
			{
				if (setting.IsValue())
				{
					ret = "" + m_SerializationMethod;
				}
				else
				{
					m_SerializationMethod = setting.GetInt();
				}
			}
			else if (setting.Is("StrictValidation"))
			{
				if (setting.IsValue())
				{
					ret = "" + m_State.IsDirty;
				}
				else
				{
					m_State.IsDirty = setting.GetBool();
				}
			}
			else if (setting.Is("RawHeader") && setting.IsValue())
			{
				ret = "" + m_State.Header.Header.ToString();
			}
			else if (setting.Is("CloseInputStreamAfterProcess"))
			{
				if (setting.IsValue())
				{
					ret = "" + m_State.IsClosed;
				}
				else
				{
					m_State.IsClosed = setting.GetBool();
				}
			}
			else if (setting.Is("CloseOutputStreamAfterProcess"))
			{
				if (setting.IsValue())
				{
					ret = "" + m_CloseOutputAfterProcess;
				}
				else
				{
					m_CloseOutputAfterProcess = setting.GetBool();
				}
			}
			else if (setting.Is("KeyEncoding"))
			{
				if (setting.IsValue())
				{
					ret = "" + m_State.Count;
				}
				else
				{
					m_State.Count = setting.GetInt();
				}
			}
			else
			{
				// Names not handled here are passed to BufferDefaults.
				ret = base.ApplySetting(setting);
			}

			return ret;
		}

		/// <summary>
		/// Clears per-run data and key material. Cursor, the output stream and every value written
		/// by ApplySetting are left alone, so they survive ResetState.
		/// </summary>
		private void CleanUp()
		{
			m_State.Body.Clear();
			m_State.Footer.Clear();
			m_State.Prefix.Clear();
			m_State.Suffix.Clear();
			m_State.Header.ResetParts();
			m_Key.Clear();
			m_Headers.Clear();
			m_Algorithm = 0;
			m_State.IsValid = false;
			m_State.Position = 0L;
			m_OutputLength = 0L;
			m_CloseInput = false;
			m_State.IsFinal = false;
			m_State.Source = null;
		}

		private void InitializeOutput()
		{
			m_OutputLength = 0L;
			m_State.Position = 0L;
			// The overwrite check applies only when this method would open OutputFile itself. With
			// Overwrite false and an existing file it fails with 207 before any input is opened.
			if (m_OutputStream == null && m_State.Suffix.Length() > 0 && !m_State.IsValid &&
				PemEncoder.FileExists(m_State.Suffix.GetString()))
			{
				throw new PgpException(207, "OutputFile already exists and Overwrite is False.");
			}
			m_State.IsFinal = false;
			m_CloseInput = false;
			// With no caller stream, the input is opened here from InputFile when one is set, or
			// else from the input bytes. That makes it owned and closed at cleanup.
			if (m_State.Cursor == null)
			{
				m_CloseInput = true;
				if (m_State.Prefix.Length() > 0)
				{
					try
					{
						m_State.Cursor = new FileBackedStream(m_State.Prefix.GetString());
					}
					catch (FileNotFoundException ex)
					{
						throw new PgpException(305, "An I/O exception has occurred: " + PgpException.GetMessage(ex));
					}
				}
				else
				{
					m_State.Cursor = new MemoryBackedStream(m_State.Body.GetBytes());
				}
			}
			else
			{
				// A caller's input stream is closed only when CloseInputStreamAfterProcess is set.
				m_CloseInput = m_State.IsClosed;
			}
			try
			{
				// Position holds the input length, or -1 when the stream throws while reporting
				// it.
				m_State.Position = m_State.Cursor.GetLength();
			}
			catch (IOException)
			{
				m_State.Position = -1L;
			}
			if (m_OutputStream == null)
			{
				// An output created here is always closed by CleanupOutput; a caller's stream
				// follows CloseOutputStreamAfterProcess.
				m_State.IsFinal = true;
				if (m_State.Suffix.Length() > 0)
				{
					try
					{
						m_OutputStream = new FileDataSink(m_State.Suffix.GetString());
					}
					catch (FileNotFoundException ex1)
					{
						// No finally block covers InitializeOutput, so the input opened above is
						// closed here before the error leaves.
						CleanupOutput();
						throw new PgpException(306, "An I/O exception has occurred: " + PgpException.GetMessage(ex1));
					}
					catch (Exception)
					{
						CleanupOutput();
						throw;
					}
				}
				else
				{
					m_OutputStream = new StreamHelper();
				}
			}
			else
			{
				m_State.IsFinal = m_CloseOutputAfterProcess;
			}
		}

		private void CleanupOutput()
		{
			try
			{
				// Closed streams are set to null, so the next run opens fresh ones; a caller
				// stream that is not closed stays set for the next run.
				if (m_CloseInput && m_State.Cursor != null)
				{
					m_State.Cursor.Close();
					m_State.Cursor = null;
				}
				if (m_State.IsFinal && m_OutputStream != null)
				{
					if (m_OutputStream is StreamHelper)
					{
						// The StreamHelper's bytes must be taken before Close; this is the only
						// place that gives GetCompressionId a value.
						m_State.Footer.SetBytes(((StreamHelper) m_OutputStream).ToByteArray());
					}
					m_OutputStream.Close();
					m_OutputStream = null;
				}
			}
			catch (IOException)
			{
				// An IOException while closing becomes error 304.
				throw new PgpException(304, "Error writing data.");
			}
		}

		private void DoSign()
		{
			InitializeOutput();
			try
			{
				// Cleared first so no earlier run's payload remains before the whole input is read
				// in as the payload.
				m_State.Header.Payload.Clear();
				JwsUtility.ReadStreamInto(m_State.Cursor, m_State.Header.Payload);
				// Signing must come before WriteCompact, which emits the signature bytes SignParts
				// leaves in the parts.
				SignParts(m_State.Header);
				WriteCompact(m_State.Header);
			}
			finally
			{
				// Runs even when signing throws, so owned streams are still closed.
				CleanupOutput();
			}
		}

		private void DoVerify()
		{
			InitializeOutput();
			try
			{
				ByteBuffer2 content = new ByteBuffer2();
				// The whole input is read as one serialized JWS string; the payload is written out
				// only if VerifyParts returns without throwing.
				JwsUtility.ReadStreamInto(m_State.Cursor, content);
				DeserializeCompact(content.GetString(), m_State.Header);
				VerifyParts(m_State.Header);
				WritePayload();
			}
			finally
			{
				CleanupOutput();
			}
		}

		private void DoConvert()
		{
			InitializeOutput();
			try
			{
				ByteBuffer2 content = new ByteBuffer2();
				JwsUtility.ReadStreamInto(m_State.Cursor, content);
				// Follows DoVerify but skips VerifyParts, so the payload is written whatever the
				// signature holds.
				DeserializeCompact(content.GetString(), m_State.Header);
				WritePayload();
			}
			finally
			{
				CleanupOutput();
			}
		}

		private void SignParts(JwsParts parts)
		{
			// Caller header entries are appended before any signing input is built from the
			// header.
			parts.Header.AppendParameters(m_Headers);
			if (parts.Header.IsHmac())
			{
				if (m_Key.Length() <= 0)
				{
					throw new PgpException(203, "Key must be specified.");
				}
				ExtensionChecks key = new ExtensionChecks();
				// The stored key is decoded according to KeyEncoding (m_State.Count) into a new
				// key object that is used for the MAC.
				PemEncoder.DecodeKey(m_Key, m_State.Count, key);
				SignHmac(key.GetBytes(), parts);
			}
			else if (parts.Header.GetIv())
			{
				// Signing needs a private key, so GetKeyPair is told to reject a public-only pair.
				EcKeyPair keyPair = GetKeyPair(m_State.Source, false);
				if (keyPair.IsPublicOnly())
				{
					throw new PgpException(205, "Certificate must be specified.");
				}
				SignEcdsa(keyPair, parts);
			}
			else if (parts.Header.GetTag3())
			{
				if (m_State.Source == null || !m_State.Source.IsLoaded())
				{
					throw new PgpException(205, "Certificate must be specified.");
				}
				SignRsa(m_State.Source, parts);
			}
			else if (!parts.Header.GetDnTag())
			{
				throw new PgpException(206, "Unsupported JWS algorithm.");
			}
		}

		private void VerifyParts(JwsParts parts)
		{
			bool validated;
			// With StrictValidation on, the parsed id must equal the one given to SetAlgorithm
			// before any key is examined. For example, parsed 1 against set 0 fails with 202.
			if (m_State.IsDirty && parts.Header.GetAlgorithmId() != m_Algorithm)
			{
				throw new PgpException(202, "Failed to verify signature: invalid Algorithm.");
			}
			if (parts.Header.IsHmac())
			{
				if (m_Key.Length() <= 0)
				{
					throw new PgpException(203, "Key must be specified.");
				}
				ExtensionChecks key = new ExtensionChecks();
				PemEncoder.DecodeKey(m_Key, m_State.Count, key);
				validated = VerifyHmac(key.GetBytes(), parts);
			}
			else if (parts.Header.GetIv())
			{
				// Only the presence of a certificate is checked here; GetKeyPair then accepts a
				// public-only pair, since verifying needs no private key.
				if (!HasSignerCertificate())
				{
					throw new PgpException(205, "Certificate (or SignerCert) must be specified.");
				}
				EcKeyPair keyPair = GetKeyPair(m_State.Source, true);
				validated = VerifyEcdsa(keyPair, parts);
			}
			else if (parts.Header.GetTag3())
			{
				if (!HasSignerCertificate())
				{
					throw new PgpException(205, "Certificate (or SignerCert) must be specified.");
				}
				validated = VerifyRsa(m_State.Source, parts);
			}
			else if (parts.Header.GetDnTag())
			{
				// A GetDnTag header counts as valid only when its id equals m_Algorithm.
				validated = parts.Header.GetAlgorithmId() == m_Algorithm;
			}
			else
			{
				throw new PgpException(206, "Unsupported JWS algorithm.");
			}
			// Every verifier reports failure by returning false, which is turned into error 202
			// here.
			if (!validated)
			{
				throw new PgpException(202, "Failed to verify signature.");
			}
		}

		private void WriteCompact(JwsParts parts)
		{
			ByteBuffer2 strTemp = new ByteBuffer2();
			// Method 0 joins header, payload and signature with dots; any other method throws 206
			// before anything is written.
			if (m_SerializationMethod == 0)
			{
				parts.Header.WritePayloadTo(strTemp);
				strTemp.Add('.');
				PemEncoder.Base64UrlEncode(parts.Payload.GetBytes(), 0, parts.Payload.Length(), strTemp);
				strTemp.Add('.');
				PemEncoder.Base64UrlEncode(parts.Signature.GetBytes(), 0, parts.Signature.Length(), strTemp);
			}
			else
			{
				throw new PgpException(206, "JSON Serialization is not supported.");
			}
			try
			{
				m_OutputStream.WriteRange(strTemp.GetBytes(), 0, strTemp.Length());
			}
			catch (IOException ex)
			{
				throw new PgpException(ex, 208, "Error writing data.");
			}
		}

		private void DeserializeCompact(string input, JwsParts parts)
		{
			// A non-positive result from SetInputString rejects the input with 201 before it is
			// split.
			if (SetInputString(input) <= 0)
			{
				throw new PgpException(201, "Invalid serialized JWS value.");
			}
			FormVariableList parser = new FormVariableList();
			JwsUtility.SplitOnDot(input, parser);
			// With two segments Signature stays empty; with three, the last is decoded into it.
			// For example, "a.b" gives an empty signature, while "a.b.c" decodes c.
			if (parser.Count() == 2 || parser.Count() == 3)
			{
				m_SerializationMethod = 0;
				ParseCompact(parser.GetString(0), parts.Header);
				parts.Payload.Clear();
				PemEncoder.Base64UrlDecode(parser.GetString(1), parts.Payload);
				parts.Signature.Clear();
				if (parser.Count() == 3)
				{
					PemEncoder.Base64UrlDecode(parser.GetString(2), parts.Signature);
				}
			}
			else
			{
				// Other segment counts are tried as JSON. Input that fails to parse gives 201;
				// input that parses records method 1 and still fails with 206.
				JsonStreamWriter jp = new JsonStreamWriter(this, this);
				jp.SetEnabled(true);
				jp.SetIndentString(input);
				try
				{
					jp.LoadInputFile();
				}
				catch (PgpException)
				{
					throw new PgpException(201, "Invalid serialized JWS value.");
				}
				m_SerializationMethod = 1;
				throw new PgpException(206, "JSON deserialize is not supported.");
			}
		}

		private void ParseCompact(string source, SigningAlgorithm store)
		{
			ByteBuffer2 decoded = new ByteBuffer2();
			// The header list and store are reset so only this header's fields remain; the encoded
			// header text is handed to the store through SetPayload.
			m_Headers.Clear();
			store.GetJwkSetUrl();
			store.SetPayload(source);
			PemEncoder.Base64UrlDecode(source, decoded);
			int i = 1;
			ByteBuffer2 path = new ByteBuffer2();
			JsonStreamWriter parser = new JsonStreamWriter(null, new object());
			parser.SetIndentString(decoded.GetString());
			parser.SetEnabled(true);
			parser.SetNestingLevel(1);
			parser.SetFlagRaw(true);
			parser.LoadInputFile();
			// Fields are walked by position: the first by the absolute path /json/[1], later ones
			// by ../[2], ../[3] and so on, until IsNameValid returns false.
			path.SetString("/json/[1]");
			bool found = parser.IsNameValid(path.GetString());
			while (found)
			{
				ByteBuffer2 encoding = new ByteBuffer2();
				encoding.SetString(parser.GetSignerCertificate());
				string value = parser.GetLastName();
				int depth = parser.GetDepth();
				// Every field, known or not, is added to the header list and sent to the listener
				// with its depth.
				AlgorithmBase2.AddHeaderField(m_Headers, encoding.GetString(), value, depth);
				ForwardProgress(encoding.GetString(), value, depth);
				if (encoding.IsValueEqual("alg"))
				{
					store.SetAlgorithmName(value);
					// Once the algorithm name is set, a true GetContentType rejects the header
					// with 206, naming the value.
					if (store.GetContentType())
					{
						ByteBuffer2 b = new ByteBuffer2();
						b.Append("Unsupported algorithm ");
						b.Append(value);
						throw new PgpException(206, b.GetString());
					}
				}
				else if (encoding.IsValueEqual("cty"))
				{
					store.SetContentType(value);
				}
				else if (encoding.IsValueEqual("crit"))
				{
					store.SetCritical(value);
				}
				else if (encoding.IsValueEqual("jwk"))
				{
					store.SetWebKey(value);
				}
				else if (encoding.IsValueEqual("jku"))
				{
					store.SetJwkSetUrl(value);
				}
				else if (encoding.IsValueEqual("kid"))
				{
					store.SetKeyId(value);
				}
				else if (encoding.IsValueEqual("typ"))
				{
					store.SetType(value);
				}
				else if (encoding.IsValueEqual("x5c"))
				{
					store.SetCertificateChain(value);
				}
				else if (encoding.IsValueEqual("x5t"))
				{
					store.SetThumbprint(value);
				}
				else if (encoding.IsValueEqual("x5t#S256"))
				{
					store.SetThumbprintSha256(value);
				}
				else if (encoding.IsValueEqual("x5u"))
				{
					store.SetX5u(value);
				}
				else
				{
					// Unrecognised fields are kept on the store as extra parameters with their
					// depth.
					store.AddParameter(encoding.GetString(), value, depth);
				}
				i++;
				path.SetString("../[");
				path.Add(i);
				path.Add(']');
				found = parser.IsNameValid(path.GetString());
			}
			// After the loop, the listener gets the parsed key id and algorithm name.
			ForwardWarning(store.GetKeyId(), store.GetAlgorithmName());
		}

		private void WritePayload()
		{
			try
			{
				m_OutputStream.WriteRange(m_State.Header.Payload.GetBytes(), 0, m_State.Header.Payload.Length());
			}
			catch (IOException ex)
			{
				throw new PgpException(ex, 208, "Error writing data.");
			}
		}

		private bool HasSignerCertificate()
		{
			bool ret = m_State.Source != null;
			return ret;
		}

		/// <summary>
		/// Builds the signing input shared by every sign and verify method: the header segment, a
		/// dot, then the base64url payload, with no signature segment.
		/// </summary>
		private static void AppendSigningInput(JwsParts parts, ByteBuffer2 output)
		{
			parts.Header.WritePayloadTo(output);
			output.Add('.');
			PemEncoder.Base64UrlEncode(parts.Payload.GetBytes(), 0, parts.Payload.Length(), output);
		}

		private static byte[] ComputeHmac(JwsParts parts, byte[] key)
		{
			ByteBuffer2 input = new ByteBuffer2();
			AppendSigningInput(parts, input);
			int algorithm = parts.Header.GetAlgorithmId();
			HashingStream sha = new HashingStream(null, new object());
			// Id 0 selects hash setting 13 and id 1 selects 14; every other id falls to 15.
			if (algorithm == 0)
			{
				sha.SetAlgorithm(13);
			}
			else if (algorithm == 1)
			{
				sha.SetAlgorithm(14);
			}
			else
			{
				sha.SetAlgorithm(15);
			}
			sha.SetInitialized(false);
			// The key is supplied as the buffer, and Transform returns the digest of the signing
			// input.
			sha.SetBuffer(key);
			return sha.Transform(input.GetBytes(), true);
		}

		private static void SignHmac(byte[] key, JwsParts parts)
		{
			int alg = parts.Header.GetAlgorithmId();
			int keyBits;
			if (alg == 0)
			{
				keyBits = 256;
			}
			else if (alg == 1)
			{
				keyBits = 384;
			}
			else
			{
				keyBits = 512;
			}
			// The key must be at least as long as the hash size. For id 0, 256 bits is 32 bytes,
			// so a 20-byte key fails with 204.
			if (key.Length < keyBits / 8)
			{
				ByteBuffer2 b = new ByteBuffer2();
				b.Append("The Key length must be at least ");
				b.Add(keyBits);
				b.Append(" bits.");
				throw new PgpException(204, b.GetString());
			}
			byte[] t = ComputeHmac(parts, key);
			parts.Signature.SetBytes(t);
		}

		private static bool VerifyHmac(byte[] key, JwsParts parts)
		{
			bool ret = false;
			// If ValidateWebKeys is false, false is returned without computing anything, and
			// VerifyParts reports it as 202; the RSA and EC verifiers follow the same rule.
			if (parts.Header.ValidateWebKeys())
			{
				byte[] t = ComputeHmac(parts, key);
				// The MAC over the signing input is recomputed and compared with the decoded
				// signature bytes.
				ret = parts.Signature.IsBytesEqual(t);
			}
			return ret;
		}

		private static void ConfigureRsa(RsaTransform rsa, int algorithm)
		{
			rsa.SetIsFinal(false);
			// Ids 3, 4 and 5 set UsePss false with hash types 2, 3 and 4. Ids 9, 10 and 11 set
			// UsePss true with the same hash types in the same order.
			if (algorithm == 3)
			{
				rsa.SetUsePss(false);
				rsa.SetHashType(2);
			}
			else if (algorithm == 4)
			{
				rsa.SetUsePss(false);
				rsa.SetHashType(3);
			}
			else if (algorithm == 5)
			{
				rsa.SetUsePss(false);
				rsa.SetHashType(4);
			}
			else if (algorithm == 9)
			{
				rsa.SetUsePss(true);
				rsa.SetHashType(2);
			}
			else if (algorithm == 10)
			{
				rsa.SetUsePss(true);
				rsa.SetHashType(3);
			}
			else if (algorithm == 11)
			{
				rsa.SetUsePss(true);
				rsa.SetHashType(4);
			}
			else
			{
				throw new PgpException(206, "Unsupported Algorithm. Should not happen.");
			}
		}

		private static void SignRsa(ByteSource certificate, JwsParts parts)
		{
			ByteBuffer2 input = new ByteBuffer2();
			AppendSigningInput(parts, input);
			RsaTransform rsa = new RsaTransform(null, new object());
			// Signing passes the certificate through SetSignerCertificate; VerifyRsa uses
			// SetCounterCertificate.
			rsa.SetSignerCertificate(certificate);
			ConfigureRsa(rsa, parts.Header.GetAlgorithmId());
			rsa.SetInputData(input.GetBytes());
			rsa.ComputeHash();
			parts.Signature.SetBytes(rsa.GetSignatureValue());
		}

		private static bool VerifyRsa(ByteSource certificate, JwsParts parts)
		{
			bool ret = false;
			if (parts.Header.ValidateWebKeys())
			{
				ByteBuffer2 input = new ByteBuffer2();
				AppendSigningInput(parts, input);
				RsaTransform verifier = new RsaTransform(null, new object());
				verifier.SetCounterCertificate(certificate);
				ConfigureRsa(verifier, parts.Header.GetAlgorithmId());
				verifier.SetInputData(input.GetBytes());
				verifier.SetSignatureValue(parts.Signature.GetBytes());
				ret = verifier.VerifyHash();
			}
			return ret;
		}

		private static EcKeyPair GetKeyPair(ByteSource certificate, bool allowPublicOnly)
		{
			EcKeyPair keyPair;
			try
			{
				// Any PgpException from parsing is replaced by a single 205 error.
				keyPair = JwsUtility.ParseCompact(certificate);
			}
			catch (PgpException)
			{
				throw new PgpException(205, "Missing or invalid certificate.");
			}
			if (!allowPublicOnly && keyPair.IsPublicOnly())
			{
				throw new PgpException(205, "Certificate must have private key.");
			}
			return keyPair;
		}

		private static void ConfigureEcdsa(EciesTransform ecc, int algorithm)
		{
			ecc.SetPreHashed(false);
			// Ids 6, 7 and 8 map to curves 0, 1 and 2 with hash settings 2, 3 and 4; any other id
			// throws 206.
			if (algorithm == 6)
			{
				ecc.SetCurve(0);
				ecc.SetHashAlgorithm(2);
			}
			else if (algorithm == 7)
			{
				ecc.SetCurve(1);
				ecc.SetHashAlgorithm(3);
			}
			else if (algorithm == 8)
			{
				ecc.SetCurve(2);
				ecc.SetHashAlgorithm(4);
			}
			else
			{
				throw new PgpException(206, "Unsupported Algorithm. Should not happen.");
			}
		}

		private static void SignEcdsa(EcKeyPair keyPair, JwsParts parts)
		{
			ByteBuffer2 input = new ByteBuffer2();
			AppendSigningInput(parts, input);
			EciesTransform ecc = new EciesTransform(null, new object());
			ConfigureEcdsa(ecc, parts.Header.GetAlgorithmId());
			ecc.SetPrivateKey(keyPair);
			ecc.SetPlainData(input.GetBytes());
			ecc.SignHash();
			// The signature bytes are read from IsFlagSet after SignHash has run.
			parts.Signature.SetBytes(ecc.IsFlagSet());
		}

		private static bool VerifyEcdsa(EcKeyPair keyPair, JwsParts parts)
		{
			bool ret = false;
			if (parts.Header.ValidateWebKeys())
			{
				ByteBuffer2 input = new ByteBuffer2();
				AppendSigningInput(parts, input);
				EciesTransform verifier = new EciesTransform(null, new object());
				ConfigureEcdsa(verifier, parts.Header.GetAlgorithmId());
				verifier.SetSignerKey(keyPair);
				verifier.SetPlainData(input.GetBytes());
				verifier.SetHashSignature(parts.Signature.GetBytes());
				ret = verifier.VerifyHash();
			}
			return ret;
		}

		public override void ReportMessage(int code, string message)
		{
			// Messages reach the owner only when it implements IMarkReader; otherwise they are
			// dropped.
			if (forwardListener != null)
			{
				forwardListener.ReportMessage(code, message);
			}
		}

		public void ForwardWarning(string name, string value)
		{
			if (forwardListener != null)
			{
				forwardListener.ReportWarning(name, value);
			}
		}

		public void ForwardProgress(string name, string value, int index)
		{
			if (forwardListener != null)
			{
				forwardListener.ReportProgress(name, value, index);
			}
		}
	}
}
