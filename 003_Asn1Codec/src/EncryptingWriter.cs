using System;

namespace Asn1Codec
{
	/// <summary>
	/// DOM encryptor which inherits from <see cref="Asn1Codec.AlgorithmBase"/> class.
	/// </summary>
	internal sealed class EncryptingWriter : AlgorithmBase
	{
		private ClampHelper shortBlockCipher;
		private AesCipher aesCipher;
		private SymmetricParameter genericCipher;
		private ExtensionChecks pending;

		private ByteBuffer2 resultLog;
		private ByteBuffer2 encodedOutput;
		private AeadTransformContainer.StateHolder writerState;

		/// <summary>Prepares the encryption of XML content: sets the encryption algorithm, creates the cipher
		/// with the given key and a random IV.</summary>
		/// <param name="writer">Writer that receives the encrypted content, if any.</param>
		/// <param name="key">A key used for encryption using the encryption algorithm.</param>
		/// <param name="algorithm">Encryption algorithm URI.</param>
		public void Begin(NamespaceXmlWriter writer, ExtensionChecks key, string algorithm)
		{
			ByteBuffer2 iv = new ByteBuffer2();
			writerState.State = writer as NamespaceXmlWriter;
			base.Algorithm.i(algorithm);
			GenerateIv(algorithm, iv);
			encodedOutput.K();
			resultLog.K();

			if (writer != null)
				X(((PipeBase)writer).a());

			r("Starting to encrypt data.");
			r(jH("Algorithm: {0}.", algorithm));

			if (this.IsAesAlgorithm())
			{
				this.aesCipher = new AesCipher(null, new object());
				// The key size stays 128 unless the algorithm URI matches one of the longer AES
				// variants checked below.
				int keySize = 128;
				if (this.jF(base.Algorithm.Q(), KS))
					keySize = 192;
				if (this.jF(base.Algorithm.Q(), Kb))
					keySize = 256;
				aesCipher.SetKeySize(keySize);
				aesCipher.WriteIvBytes(key.t());
				aesCipher.WriteInputBytes(iv.j());

				// This branch turns on a 128-bit authentication tag and cipher mode 6, and it
				// pairs with the 96-bit IV chosen in GenerateIv.
				if (IsRsaAlgorithm())
				{
					aesCipher.SetAuthTagRequired(true);
					aesCipher.SetAuthTagLength(128);
					aesCipher.SetCipherMode(6);
				}
			}
			else
			{
				if (PipeBase.jO(base.Algorithm.Q(), Kt))
				{
					this.shortBlockCipher = new ClampHelper(null, new object());
					shortBlockCipher.WriteIvBytes(key.t());
					shortBlockCipher.WriteInputBytes(iv.j());
				}
				else
				{
					this.genericCipher = new SymmetricParameter(null, new object());
					genericCipher.WriteIvBytes(key.t());
					genericCipher.WriteInputBytes(iv.j());
				}
			}
			// The IV is placed in the pending buffer first, so it is Base64-encoded ahead of the
			// ciphertext in the same output.
			pending.V(iv.j(), iv.S());
		}
		/// <summary>Encrypts a chunk of text.</summary>
		/// <param name="text">The text to encrypt.</param>
		public void WriteText(string text)
		{
			EncryptChunk(Asn1Codec.TextCodec3.EncodeDefault(text), false);
		}
		/// <summary>Encrypts the data of a stream into another stream.</summary>
		/// <param name="source">Stream with the data to encrypt.</param>
		/// <param name="target">Stream that receives the encrypted data.</param>
		/// <param name="writeIv">Whether the IV is written to the target first.</param>
		public void TransformData(BufferedStreamBase source, BufferedStreamBase target, bool writeIv)
		{
			if (this.IsAesAlgorithm())
			{
				if (writeIv)
					target.Write(aesCipher.ReadOutputBytes());
				aesCipher.SetInputStream(source);
				aesCipher.SetOutputStream(target);
				aesCipher.Encrypt();
			}
			else
			{
				if (PipeBase.jO(base.Algorithm.Q(), Kt))
				{
					if (writeIv)
						target.Write(shortBlockCipher.ReadOutputBytes());
					shortBlockCipher.SetInputStream(source);
					shortBlockCipher.SetOutputStream(target);
					shortBlockCipher.Encrypt();
				}
				else
				{
					if (writeIv)
						target.Write(genericCipher.ReadOutputBytes());
					genericCipher.SetInputStream(source);
					genericCipher.SetOutputStream(target);
					genericCipher.Encrypt();
				}
			}
		}
		/// <summary>Finishes encrypting the data passed in so far and writes the remaining output.</summary>
		public void Finish()
		{
			// An empty final chunk flushes the cipher's last block and any Base64 bytes still
			// pending.
			EncryptChunk(BufferDefaults.v, true);
			r("Encrypting finished.");
			W(jH("Encrypt result: {0}", resultLog.Q()));
			resultLog.K();
		}
		/// <summary>This routine returns the finished encrypted output.</summary>
		/// <returns>The finished encrypted output.</returns>
		public string GetResult()
		{
			// Post-processes the collected Base64 text before it is returned.
			StreamCodec codec = new StreamCodec(null, aqf);
			codec.SetOperation(1);
			codec.SetResultBytes(encodedOutput.j());
			codec.IsFlagSet();
			codec.Decode();
			encodedOutput.u(codec.GetBuffer());
			return encodedOutput.Q();
		}
		private void EncryptChunk(byte[] data, bool isFinal)
		{
			System.Array encrypted = null;
			if (this.IsAesAlgorithm())
				encrypted = aesCipher.EncryptBytes(data, isFinal);
			else
			{
				if (PipeBase.jO(base.Algorithm.Q(), Kt))
					encrypted = shortBlockCipher.EncryptBytes(data, isFinal);
				else
					encrypted = genericCipher.EncryptBytes(data, isFinal);
			}

			// Block ciphers may hold input back until a full block is ready, so an empty result is
			// normal and nothing is written.
			if (encrypted.Length <= 0)
				return;

			pending.W(encrypted as byte[]);

			// Base64 turns every 3 input bytes into 4 characters, so only a multiple of 3 bytes is
			// encoded per chunk and the remainder stays pending; e.g. 20 pending bytes encode 18
			// and keep 2 for the next call.
			int count = (pending.P() / 3) * 3;
			ByteBuffer2 text = new ByteBuffer2();
			ExtensionChecks chunk = new ExtensionChecks();
			// The final call flushes every remaining byte, so the output gets its padding only
			// once, at the end.
			if (isFinal)
				count = pending.P();

			chunk.V(pending.t(), count);
			string encoded = TextCodec3.DecodeAsciiOrLatin1(Asn1Codec.TextCodec3.ConvertBytesWithFlag(chunk.t(), false));
			text.i(encoded);

			// Drops the bytes just encoded from the front of the pending buffer, leaving only the
			// remainder that did not fill a 3-byte group.
			jN(pending, count);
			LogOutput(text.Q());

			// With a writer the encoded text goes straight into the document, otherwise it is
			// collected for GetResult.
			if (writerState.State != null)
				writerState.State.WriteRawText(0, text.Q());
			else
				encodedOutput.O(text.Q());
		}

		private void LogOutput(string text)
		{
			// Output is kept for the final log entry only at log level 3.
			if (a() != null && a().GetLogLevel() == 3)
				resultLog.O(text);
		}

		private void GenerateIv(string algorithm, ByteBuffer2 iv)
		{
			int size = 0;
			if (this.IsAesAlgorithm())
				size = 128;
			if (PipeBase.jO(algorithm, Kt) || PipeBase.jO(algorithm, KX))
				size = 64;
			// This check runs last and overrides the earlier sizes, so this algorithm always gets
			// a 96-bit IV, that is 12 bytes.
			if (IsRsaAlgorithm())
				size = 96;

			// Bit size to byte count: 128 bits give 16 bytes and 64 bits give 8.
			size = size / 8;
			iv.K();
			PemEncoder.Q(iv, size);
		}
	}
}
