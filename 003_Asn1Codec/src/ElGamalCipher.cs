/*
 * Wraps the ElGamal implementation A, taken from PemEncoder.S("elgamal"), to process whole
 * streams. Input comes from a caller stream, a file path, or the bytes set by SetCipherValue.
 * Output goes to a caller stream, a file, or an in-memory StreamHelper whose bytes become
 * GetDecryptedOutput. EncryptData reads the input, optionally decodes it, splits it into two
 * halves and passes them to A.Decrypt using key, while GetAlgorithm encrypts with recipientKey and
 * writes both parts at key-byte width. Each operation is bracketed by OpenStreams and
 * CloseStreams.
 */
using System;
using System.Security.Cryptography;
using System.IO;


namespace Asn1Codec
{
	internal sealed class ElGamalCipher : BufferDefaults
	{

		private ElGamalKey key;

		private ElGamalKey recipientKey;

		private ByteBuffer2 outputData;

		private ByteBuffer2 outputPath;

		/// <summary>
		/// Either a caller-supplied stream or one created by OpenStreams; it is reset to null once
		/// CloseStreams closes it.
		/// </summary>
		private BufferedStreamBase inputStream;

		private int keySize;

		/// <summary>
		/// Per-call flags set by OpenStreams that decide which streams CloseStreams closes.
		/// </summary>
		private bool closeInput;

		private bool closeOutput;

		/// <summary>
		/// Both default to true, so caller-supplied streams are closed after processing unless the
		/// settings change that.
		/// </summary>
		private bool closeInputAfterProcessing;

		private bool closeOutputAfterProcessing;

		/// <summary>
		/// keyBuffer holds input bytes, dataBuffer the input path, stream the output sink and
		/// reader the listener; isEncrypted is the overwrite flag and isDecrypted the encoding
		/// flag.
		/// </summary>
		private JweProcessor.ProcessingState state;

		public ElGamalCipher(object listener, object owner) : base(owner)
		{
			state = new JweProcessor.ProcessingState();
			key = new ElGamalKey();
			recipientKey = new ElGamalKey();
			state.keyBuffer = new ByteBuffer2();
			outputData = new ByteBuffer2();
			state.dataBuffer = new ByteBuffer2();
			outputPath = new ByteBuffer2();
			inputStream = null;
			state.stream = null;
			state.reader = null;
			closeInput = false;
			closeOutput = false;
			closeInputAfterProcessing = true;
			closeOutputAfterProcessing = true;
			// Only listeners implementing INameWriter receive ReportMessage calls.
			if (listener is INameWriter)
			{
				state.reader = listener as INameWriter;
			}
			A = (ElGamalCipher2)PemEncoder.S("elgamal");
			// ResetFields calls A.Reset, so A must be assigned before this line.
			ResetFields();
			keySize = 1024;
		}

		public byte[] GetCipherValue()
		{
			Array array = state.keyBuffer.j();
			return array as byte[];
		}
		
		public void SetCipherValue(byte[] value)
		{
			state.keyBuffer.u(value);
		}
		
		public byte[] GetDecryptedOutput()
		{
			Array array = outputData.j();
			return (byte[])array;
		}
		
		public string GetInputPath()
		{
			string result = state.dataBuffer.Q();
			return result;
		}
		
		public void SetInputPath(string path)
		{
			state.dataBuffer.i(path);
		}
		
		public string GetSignerCertificate()
		{
			string result = outputPath.Q();
			return result;
		}
		
		public void SetOutputPath(string path)
		{
			outputPath.i(path);
		}
		
		public bool GetOverwrite()
		{
			bool result = state.isEncrypted;
			return result;
		}
		
		public void SetOverwrite(bool value)
		{
			state.isEncrypted = value;
		}
		
		public bool GetPadding()
		{
			bool result = state.isDecrypted;
			return result;
		}
		
		public void SetPadding(bool value)
		{
			state.isDecrypted = value;
		}

		public ElGamalKey GetEncryptionKey()
		{
			ConnectionBase result = key;
			return result as ElGamalKey;
		}

		public void SetEncryptionKey(ElGamalKey value)
		{
			key = value;
		}

		public ElGamalKey GetRecipientKey()
		{
			ConnectionBase result = recipientKey;
			return result as ElGamalKey;
		}

		public void SetRecipientKey(ElGamalKey value)
		{
			recipientKey = value;
		}

		protected internal override string ApplySetting(ConfigEntry2 setting)
		{
			if (setting.X("CloseInputStreamAfterProcessing"))
			{
				// For each known name, t() selects a read, which returns the current value as a
				// string; otherwise the value is parsed into the field.
				if (setting.t())
				{
					return NumberBlock.ToStringValue<object, object>("", closeInputAfterProcessing, 397, 456) as string;
				}
				closeInputAfterProcessing = setting.u();
			}
			else if (setting.X("KeySize"))
			{
				if (setting.t())
				{
					return NumberBlock.ToStringValue<object, object>("", keySize, 11, 78) as string;
				}
				keySize = setting.C();
			}
			else if (setting.X("CloseOutputStreamAfterProcessing"))
			{
				if (setting.t())
				{
					return NumberBlock.ToStringValue<object, object>("", closeOutputAfterProcessing, 291, 358) as string;
				}
				closeOutputAfterProcessing = setting.u();
			}
			else
			{
				if (setting.X("ExchangeAlgorithm"))
				{
					if (setting.t())
					{
						return "";
					}
				}
				else if (setting.X("SignatureAlgorithm"))
				{
					if (setting.t())
					{
						return "http://www.w3.org/2000/09/xmldsig#elgamal";
					}
				}
				else if (setting.X("UseFIPSCompliantAPI"))
				{
					if (setting.t())
					{
						return base.ApplySetting(setting);
					}
					// The implementation is rebuilt only when the FIPS flag actually changes, and
					// the base class applies the setting before A is recreated.
					if (BufferDefaults.aqa != setting.u())
					{
						base.ApplySetting(setting);
						A = (ElGamalCipher2)PemEncoder.S("elgamal");
					}
				}
				else
				{
					return base.ApplySetting(setting);
				}
			}
			return "";
		}

		public void GetHeaders()
		{
			try
			{
				// keySize is applied to A before the reset, and the parameters A then exports are
				// copied into key.
				SetKeySize(keySize);
				A.Reset();
				object parameters = A.GetParameters(true, false);
				key.CopyFromParameters((ElGamalParameters)parameters);
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
		}

		public void EncryptData()
		{
			ByteBuffer2 inputData = new ByteBuffer2();
			ByteBuffer2 output = new ByteBuffer2();
			int num = 0;
			OpenStreams();
			try
			{
				ReadAll(inputData);
				// When SetPadding(true) was called, the input text is decoded by PemEncoder.S
				// before it is split.
				if (state.isDecrypted)
				{
					PemEncoder.S(inputData.Q(), output);
					inputData.X(output.j(), output.S());
					output.K();
				}
				// The input must be two equal parts; for example, 256 bytes give two 128-byte
				// halves, and an odd length is rejected with code 112.
				if (inputData.S() % 2 == 1)
				{
					throw new PgpException(112, "Invalid input message length.");
				}
				num = inputData.S() / 2;
				byte[][] array = new byte[2][];
				array[0] = new byte[num];
				array[1] = new byte[num];
				ArrayCopier.F(inputData.j(), 0, array[0], 0, num);
				ArrayCopier.F(inputData.j(), num, array[1], 0, num);
				// LoadKey imports key into A and refreshes keySize from A.
				LoadKey();
				output.j(A.Decrypt(array));
				state.stream.Write(output.j());
			}
			catch (IOException ex)
			{
				throw new PgpException(104, "An I/O exception has occurred: " + PgpException.Y(ex));
			}
			catch (CryptographicException ex3)
			{
				throw new PgpException(ex3);
			}
			finally
			{
				// CloseStreams runs even on failure, and it is also what copies in-memory output
				// into outputData.
				CloseStreams();
			}
		}
		
		public void GetAlgorithm()
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			int num = 0;
			int num2 = 0;
			OpenStreams();
			try
			{
				LoadRecipientKey();
				ReadAll(buffer);
				Array value = A.Encrypt(buffer.j());
				// Each part is written at a fixed width of keySize/8 bytes. For example, with 1024
				// bits the width is 128, so a 127-byte part gets one leading zero and a 129-byte
				// part loses its first byte.
				num = GetKeySize() / 8;
				for (int i = 0; i < 2; i++)
				{
					buffer.K();
					num2 = num - (value as byte[][])[i].Length;
					if (num2 > 0)
					{
						buffer.fI(num2, '\0');
					}
					buffer.f((value as byte[][])[i], (value as byte[][])[i].Length);
					if (num2 < 0)
					{
						buffer.jT(-num2);
					}
					// With encoding on, each part is encoded separately by PemEncoder.e before it
					// is written.
					if (state.isDecrypted)
					{
						ByteBuffer2 raw = new ByteBuffer2();
						raw.X(buffer.j(), buffer.S());
						buffer.K();
						PemEncoder.e(raw.j(), raw.S(), buffer);
					}
					state.stream.Write(buffer.j());
				}
			}
			catch (IOException ex)
			{
				throw new PgpException(104, "An I/O exception has occurred: " + PgpException.Y(ex));
			}
			catch (CryptographicException ex3)
			{
				throw new PgpException(ex3);
			}
			finally
			{
				CloseStreams();
			}
		}
		
		public void Reset()
		{
			ResetFields();
		}
		
		public void SetInputSource(BufferedStreamBase source)
		{
			inputStream = source;
		}
		
		public void SetOutputSink(BufferedStreamBase sink)
		{
			state.stream = sink;
		}
		
		/// <summary>
		/// Clears the keys, buffers and flags, but leaves the streams, keySize and the close
		/// settings as they are.
		/// </summary>
		protected internal void ResetFields()
		{
			A.Reset();
			key.ClearAll();
			recipientKey.ClearAll();
			state.keyBuffer.K();
			outputData.K();
			state.dataBuffer.K();
			outputPath.K();
			state.isEncrypted = false;
			state.isDecrypted = false;
		}
		
		private void LoadKey()
		{
			// A true GetTag result is treated as an absent key and raises code 102.
			if (key.GetTag())
			{
				throw new PgpException(102, "No Key specified.");
			}
			ElGamalParameters parameters = new ElGamalParameters();
			key.CopyToParameters(parameters);
			try
			{
				A.ImportParameters(parameters);
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
			keySize = GetKeySize();
		}
		
		private void LoadRecipientKey()
		{
			if (recipientKey.GetTag())
			{
				throw new PgpException(102, "No RecipientKey specified.");
			}
			ElGamalParameters parameters = new ElGamalParameters();
			recipientKey.CopyToParameters(parameters);
			try
			{
				A.ImportParameters(parameters);
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
			keySize = GetKeySize();
		}
		
		private void OpenStreams()
		{
			// The overwrite check applies only when output goes to a file path rather than to a
			// caller stream.
			if (state.stream == null && outputPath.S() > 0 && !state.isEncrypted && PemEncoder.O(outputPath.Q()))
			{
				throw new PgpException(111, "OutputFile already exists and Overwrite is False.");
			}
			closeInput = (closeOutput = false);
			// Streams created here are always closed afterwards; an input file path takes
			// precedence over the keyBuffer bytes.
			if (inputStream == null)
			{
				closeInput = true;
				if (state.dataBuffer.S() > 0)
				{
					try
					{
						inputStream = new FileBackedStream(state.dataBuffer.Q());
					}
					catch (FileNotFoundException ex)
					{
						throw new PgpException(305, "An I/O exception has occurred: " + PgpException.Y(ex));
					}
				}
				else
				{
					inputStream = new MemoryBackedStream(state.keyBuffer.j());
				}
			}
			else
			{
				closeInput = closeInputAfterProcessing;
			}
			if (state.stream == null)
			{
				closeOutput = true;
				if (outputPath.S() > 0)
				{
					try
					{
						state.stream = new FileDataSink(outputPath.Q());
					}
					catch (FileNotFoundException ex2)
					{
						throw new PgpException(306, "An I/O exception has occurred: " + PgpException.Y(ex2));
					}
				}
				else
				{
					// StreamHelper collects output in memory, and CloseStreams copies it into
					// outputData.
					state.stream = new StreamHelper();
				}
			}
			else
			{
				closeOutput = closeOutputAfterProcessing;
			}
		}
		
		private void CloseStreams()
		{
			try
			{
				if (closeInput && inputStream != null)
				{
					inputStream.Close();
					inputStream = null;
				}
				if (closeOutput && state.stream != null)
				{
					if (state.stream is StreamHelper)
					{
						outputData.u((state.stream as StreamHelper).ToByteArray());
					}
					state.stream.Close();
					state.stream = null;
				}
			}
			catch (IOException)
			{
				throw new PgpException(304, "Error writing data.");
			}
		}
		
		private void ReadAll(ByteBuffer2 target)
		{
			// Reads 256 KiB chunks until Read returns zero or less.
			byte[] buffer = new byte[262144];
			int num = 0;
			do
			{
				num = inputStream.Read(buffer);
				if (num > 0)
				{
					target.f(buffer, num);
				}
			}
			while (num > 0);
		}
		
		private int GetKeySize()
		{
			try
			{
				// A reports the key size in bits; callers divide by 8 to get bytes.
				return CryptoBridge.GetAsymmetricKeySize(A);
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
		}
		
		private void SetKeySize(int size)
		{
			try
			{
				CryptoBridge.SetAsymmetricKeySize(A, size);
			}
			catch (CryptographicException ex)
			{
				throw new PgpException(ex);
			}
		}
		
		public override void ReportMessage(int code, string message)
		{
			if (state.reader != null)
			{
				state.reader.n(code, message);
			}
		}

		internal sealed class KeyHolder
		{
			internal ChaCha20Cipher Key;

			internal KeyHolder()
			{
			}
		}

		internal sealed class CipherBuffers
		{
			internal FormVariableList KeyBuffer;

			internal ByteBuffer2 InputBuffer;

			internal ByteBuffer2 OutputBuffer;

			internal ByteSource Context;

			internal NamespaceList FirstCounter;

			internal NamespaceList SecondCounter;

			internal NamespaceList ThirdCounter;

			internal IExtendedWriter Marker;

			internal CipherBuffers()
			{
			}
		}
	}
}
