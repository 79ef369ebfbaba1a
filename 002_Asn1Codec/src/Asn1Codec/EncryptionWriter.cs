/*
 * Encrypts the text of an EncryptedData region and emits it as Base64. Initialize builds the IV,
 * picks one of three ciphers from base.IsPreserveWhitespace() and the algorithm name, and seeds a
 * pending-byte buffer with the IV. TryCleanupFile then encrypts chunks, and the finishing
 * IsPreserveWhitespace call flushes the rest. Encrypt releases output only in 3-byte multiples so
 * the Base64 pieces join into one valid string, and sends them to the attached writer's WriteRaw
 * or, with no writer, to scratch. Process offers a stream-to-stream path over the same ciphers.
 */
namespace Asn1Codec
{
	/// <summary>
	/// Encryptor class.
	/// </summary>
	internal sealed partial class EncryptionWriter : CipherBase2
	{
        /// <summary>
        /// At log level 3, gathers the Base64 output of one run for the trace printed on finish.
        /// </summary>
        private ByteBuffer3 traceBuffer;
        private RequestAdapter.OutputState state;

        public EncryptionWriter()
        {
            this.state = new RequestAdapter.OutputState();
            this.state.options = new ByteBuffer4();
            this.traceBuffer = new ByteBuffer3();
            base.scratch = new ByteBuffer3();
        }

        /// <summary>
        /// Prepares the cipher for the given writer, key and algorithm.
        /// </summary>
        public void Initialize(NamespaceXmlWriter writer, ByteBuffer4 key, string algorithm)
		{
			ByteBuffer3 cipherIV = new ByteBuffer3();
            
			// The writer receives the Base64 text through WriteRaw. When it is null, output
			// collects in scratch for GetOutput.
			this.state.writer = writer;
			this.algorithmName.Assign(algorithm);
            
            this.SetCipherIV(algorithm, cipherIV);
			this.scratch.Reset();
            this.traceBuffer.Reset();
            
            if (writer != null)
            {
                this.SetWriter(((XmlAlgorithmMapper)writer).GetWriter());
            }
            
            this.ReportWarning("Starting to encrypt data.");
            this.ReportWarning(this.FormatWithOne("Algorithm: {0}.", algorithm));

            if (base.IsPreserveWhitespace())
            {
                this.rsaCipher = new PlainStream(null, new object());
                
                // The key size in bits is 128 unless the name matches Aes192Name or Aes256Name. On
                // the Windows platform, a 128-bit auth tag is added as well.
                int keySize = 128;
                
                if (MatchesPattern(this.algorithmName.GetString(), Aes192Name))
                {
                    keySize = 192;
                }
                
                if (MatchesPattern(this.algorithmName.GetString(), Aes256Name))
                {
                    keySize = 256;
                }

                this.rsaCipher.SetKeySize(keySize);
                this.rsaCipher.SetKey(key.GetBytes());
                this.rsaCipher.SetResult(cipherIV.GetBytes());
                
                if (this.IsWindowsPlatform())
                {
                    this.rsaCipher.SetIncludeAuthTag(true);
                    this.rsaCipher.SetAuthTagLength(128);
                    this.rsaCipher.SetCipherMode(6);
                }
            }
            else
            {
                // Names starting with DesName use the cipher in template; all others use the one
                // in context. Process and Encrypt repeat this choice, so algorithmName must not
                // change between calls.
                if (XmlAlgorithmMapper.StartsWithText(this.algorithmName.GetString(), DesName))
                {
                    this.state.template = new ConsoleOutput(null, new object());
                    this.state.template.SetKey(key.GetBytes());
                    this.state.template.SetResult(cipherIV.GetBytes());
                }
                else
                {
                    this.state.context = new ByteValue(null, new object());
                    this.state.context.SetKey(key.GetBytes());
                    this.state.context.SetResult(cipherIV.GetBytes());
                }
            }
            
            // The IV bytes go first into the pending buffer, so the first Base64 output begins
            // with the IV followed by the cipher text.
            this.state.options.Append(cipherIV.GetBytes(), cipherIV.Length());
		}
        
        /// <summary>
        /// Encrypts the given text.
        /// </summary>
        public new void TryCleanupFile(string aad)
        {
            // Text chunks are never final; only the finishing call passes isFinal true.
            this.Encrypt(BufferHelper.ToBytes(aad), false);
        }
        
        /// <summary>
        /// Process data.
        /// </summary>
        public void Process(StreamAdapter input, StreamAdapter output, bool isTransform)
        {
            if (base.IsPreserveWhitespace())
            {
                // With isTransform, the cipher's result value, set from the IV in Initialize, is
                // written ahead of the encrypted stream.
                if (isTransform)
                {
                    output.WriteBytes(this.rsaCipher.GetResult());
                }

                this.rsaCipher.SetInputStream(input);
                this.rsaCipher.SetOutputStreamTarget(output);
                this.rsaCipher.EncryptStream();
            }
            else
            {
                if (XmlAlgorithmMapper.StartsWithText(this.algorithmName.GetString(), DesName))
                {
                    if (isTransform)
                    {
                        output.WriteBytes(this.state.template.GetResult());
                    }
                    
                    this.state.template.SetInputStream(input);
                    this.state.template.SetOutputStreamTarget(output);
                    this.state.template.EncryptStream();
                }
                else
                {
                    if (isTransform)
                    {
                        output.WriteBytes(this.state.context.GetResult());
                    }

                    this.state.context.SetInputStream(input);
                    this.state.context.SetOutputStreamTarget(output);
                    this.state.context.EncryptStream();
                }
            }
        }

        /// <summary>
        /// Finish encrypting data.
        /// </summary>
        public new void IsPreserveWhitespace()
        {
            // An empty final chunk makes Encrypt release all pending bytes rather than only a
            // multiple of 3.
            this.Encrypt(SessionBase.EmptyBytes, true);
            this.ReportWarning("Encrypting finished.");
            this.ReportError(this.FormatWithOne("Encrypt result: {0}", this.traceBuffer.GetString()));
            this.traceBuffer.Reset();
        }
        
        /// <summary>
        /// Returns the encoded output.
        /// </summary>
        public string GetOutput()
        {
            // The text collected in scratch is run through TextCodec2, and scratch is replaced by
            // the codec's output bytes.
            TextCodec2 codec = new TextCodec2(null, SyncRoot);
            codec.SetProgressState(1);
            codec.SetOutputBytes(this.scratch.GetBytes());
            codec.Encode();
            codec.Decode();
            
            this.scratch.SetBytes(codec.GetOutputBytes());
            return this.scratch.GetString();
        }

        /// <summary>
        /// Encrypt data.
        /// </summary>
        private void Encrypt(byte[] buffer, bool isFinal)
        {
            object cipherText = null;
            
            if (base.IsPreserveWhitespace())
            {
                cipherText = this.rsaCipher.EncryptBytes(buffer, isFinal);
            }
            else
            {
                if (XmlAlgorithmMapper.StartsWithText(this.algorithmName.GetString(), DesName))
                {
                    cipherText = this.state.template.EncryptBytes(buffer, isFinal);
                }
                else
                {
                    cipherText = this.state.context.EncryptBytes(buffer, isFinal);
                }
            }

            // Nothing is written when the cipher returns no bytes; pending bytes then stay in the
            // buffer.
            if ((cipherText as byte[]).Length > 0)
            {
                this.state.options.Append((byte[])cipherText);
                
                // Only whole 3-byte groups are encoded, so no Base64 padding appears mid-stream.
                // For example, with 20 pending bytes, 18 are encoded as 24 characters and 2 wait;
                // the final call encodes everything.
                int length = this.state.options.GetLength() / 3 * 3;
                ByteBuffer3 cipherValue = new ByteBuffer3();
                ByteBuffer4 encoder = new ByteBuffer4();

                if (isFinal)
                {
                    length = this.state.options.GetLength();
                }

                encoder.Append(this.state.options.GetBytes(), length);
                cipherValue.Assign(BufferHelper.GetString(BufferHelper.Base64Encode(encoder.GetBytes(), false)));

                // The encoded length is passed to SetStateOrClear together with the pending
                // buffer.
                this.SetStateOrClear(this.state.options, length);
                this.TraceData(cipherValue.GetString());

                if (this.state.writer != null)
                {
                    this.state.writer.WriteRaw(0, cipherValue.GetString());
                }
                else
                {
                    this.scratch.Append(cipherValue.GetString());
                }
            }
        }
        
        /// <summary>
        /// Trace data.
        /// </summary>
        private void TraceData(string data)
        {
            if (this.GetWriter() != null && this.GetWriter().GetLogLevel() == 3)
            {
                this.traceBuffer.Append(data);
            }
        }
        
        /// <summary>
        /// Set IV (initial vector).
        /// </summary>
        private void SetCipherIV(string algorithm, ByteBuffer3 cipherIV)
        {
            // Later tests override earlier ones: 128 bits when base.IsPreserveWhitespace() holds,
            // 64 for DES or Triple DES names, and 96 on the Windows platform. The bits then become
            // bytes; for example, 96 / 8 = 12. When no test applies, the count is 0.
            int byteCount = 0; 
            
            if (base.IsPreserveWhitespace())
            {
                byteCount = 128; 
            }

            if (XmlAlgorithmMapper.StartsWithText(algorithm, DesName) || XmlAlgorithmMapper.StartsWithText(algorithm, TripleDesName))
            {
                byteCount = 64; 
            }

            if (this.IsWindowsPlatform())
            {
                byteCount = 96; 
            }

            byteCount /= 8;
            
            cipherIV.Reset();
            SignatureCryptoHelper.AppendInt(cipherIV, byteCount);
        }
	}

	internal sealed partial class RequestAdapter
	{
		/// <summary>
		/// Per-run cipher state: the target writer, the DES-family cipher in template, the other
		/// cipher in context, and options, which holds the pending output bytes.
		/// </summary>
		internal sealed class OutputState {
			internal NamespaceXmlWriter writer;
			internal ConsoleOutput template;
			internal ByteValue context;
			internal ByteBuffer4 options;
		}
	}
}
