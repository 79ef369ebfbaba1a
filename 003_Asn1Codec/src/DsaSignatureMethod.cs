/*
 * Signs and verifies DSA hashes, taking the data from a file path, a byte array, a caller's stream
 * or an already computed hash. SignData and VerifyData first run PrepareInput, which hashes
 * whatever source is set into state.Right in 256 KiB blocks while raising progress events. Sign
 * then loads the signing key or certificate into the shared DsaAlgorithmWrapper, and Verify loads
 * the signer key or signer certificate into that same wrapper. The hash and the signature live in
 * state.Right and state.Left. When state.IsReady is set, both are kept in PemEncoder's encoded
 * form and decoded just before use.
 */
using System;
using System.IO;
using System.Security.Cryptography;

#pragma warning disable 1591

namespace Asn1Codec {

	// Represents an object that can DSA sign and verify data.
	internal sealed class DsaSignatureMethod : BufferDefaults {
		
    	// The DSA algorithm used with the key/certificate set on this object.
        private DsaAlgorithmWrapper dsa;
		// The signing key.
		private DsaKeyWrapper key;
		// The hash algorithm.
		private int hashAlgorithm;
		// The certificate to use.
		private ByteSource certificate;
		/// <summary>
		/// Caller-supplied stream, or one opened by OpenInputStream over hashBuffer's path or
		/// hashValue's bytes; it becomes null whenever CloseInputStream closes it.
		/// </summary>
		protected internal BufferedStreamBase inputSource;
		/// <summary>
		/// Text that OpenInputStream opens as a file path whose contents are hashed.
		/// </summary>
		protected internal ByteBuffer2 hashBuffer;
		/// <summary>
		/// Raw bytes hashed through a memory stream when neither a stream nor a path is set.
		/// </summary>
		protected internal ExtensionChecks hashValue;
		// The total number of bytes of the input stream.
		private long totalBytes;
		// The number of bytes processed so far.
		private long bytesProcessed;
		// The key size.
		private int keySize;
		// Whether the input stream is closed after processing.
		private bool closeInputSource;
		/// <summary>
		/// Shared bundle: Left holds the signature, Right the hash, Mode the signer key, Owner the
		/// signer certificate, Parent the event sink, IsReady the encoded-form switch, IsActive
		/// whether caller streams are closed, and Depth the signature format.
		/// </summary>
		private ChecksumBlock.StateBundle state;

		/// Create a new instance of the DsaSignatureMethod class.
		public DsaSignatureMethod(object log, object config) : base(config) {
			state = new ChecksumBlock.StateBundle();
			key = new DsaKeyWrapper();
			state.Mode = new DsaKeyWrapper();
			state.Left = new ByteBuffer2();
			state.Right = new ByteBuffer2();

			certificate = null;
			state.Owner = null;
			state.Parent = null;
			inputSource = null;
			hashBuffer = new ByteBuffer2();
			hashValue = new ExtensionChecks();
			closeInputSource = false;
			state.IsActive = true;

			// Events are raised only when log implements ITimedReader; any other log leaves Parent
			// null, and ReportMessage and RaiseProgress then do nothing.
			if (log is ITimedReader) state.Parent = (ITimedReader)log;

			keySize = 1024;
			state.Depth = 0;

			// The wrapper must exist before ResetState runs, because ResetState calls
			// dsa.GenerateKeyPair.
			dsa = new DsaAlgorithmWrapper(PemEncoder.CreateAlgorithm("dsa"), keySize);
			this.ResetState();
    	}

        #region Properties

        public byte[] GetInputBytes()
        {
            return state.Right.ByteData;
        }

        public void SetInputBytes(byte[] data)
        {
            // Dropping the other sources makes PrepareInput skip hashing and use these bytes
            // directly as the hash in state.Right.
            inputSource = null;
            hashValue.Clear();
            hashBuffer.Clear();
            state.Right.ByteData = data;
        }

		// The signature byte array.
        public byte[] GetPasswordString()
        {
            // Returns the signature held in state.Left, which is encoded when IsReady is set.
            return state.Left.ByteData;
        }

        public void SetSignatureBytes(byte[] signature)
        {
            state.Left.ByteData = signature;
        }

        public int GetHashMode()
        {
            return hashAlgorithm;
        }

        public void SetHashMode(int mode)
        {
            hashAlgorithm = mode;
        }

        public byte[] GetCompressionId()
        {
            return hashValue.ByteData;
        }

        public void SetHashValue(byte[] value)
        {
            // Clears any earlier hash, so the next PrepareInput hashes these bytes instead.
            state.Right.Clear();
            hashValue.ByteData = value;
        }

        public string GetHashText()
        {
            return hashBuffer.ToStr();
        }

        public void SetHashText(string text)
        {
            state.Right.Clear();
            // The text is later opened as a file path by OpenInputStream.
            hashBuffer.FromStr(text);
        }

        public bool IsIncremental()
        {
            // When true, the hash and the signature are kept in PemEncoder's encoded form.
            return state.IsReady;
        }

        public void SetOverwrite(bool value)
        {
            state.IsReady = value;
        }

        public DsaKeyWrapper GetHeaders()
        {
            // Returns the signing key used by Sign and filled by GenerateKey.
            return key;
        }

        public void SetKey(DsaKeyWrapper value)
        {
            key = value;
        }

        public DsaKeyWrapper GetSignerKey()
        {
            // Signer key, which Verify uses in place of the signing key.
            return state.Mode;
        }

        public void SetSignerKey(DsaKeyWrapper value)
        {
            state.Mode = value;
        }

        public void SetCertificate(ByteSource value)
        {
            // Used by Sign only while the signing key is empty.
            certificate = value;
        }

        public ByteSource GetCertificate()
        {
            return certificate;
        }

        public void SetSignerCertificate(ByteSource value)
        {
            state.Owner = value;
        }

        public ByteSource GetAlgorithm()
        {
            return state.Owner;
        }

        #endregion

        #region Protected
        
		// Changes a property of the object.  Property names are case-insensitive.
        protected internal override string ApplySetting(ConfigEntry2 config) {
			// Stays empty for every set operation; only get operations return a value.
			string s = "";
			
			if (config.CfgCompare("SignatureAlgorithm")) {
				// Set requests for this name are ignored.
				if (config.CfgIsGet())  s = "http://www.w3.org/2000/09/xmldsig#dsa-sha1"; // readonly
			}
			else if (config.CfgCompare("KeySize")) {
				// Setting only stores the size; it takes effect at the next GenerateKey, and any
				// key import overwrites it with the imported key's size.
				if (config.CfgIsGet()) s = "" + keySize;
				else keySize = config.CfgValueInt(); 
			}
			else if (config.CfgCompare("KeyFormat")) {
                if (config.CfgIsGet()) s = "" + key.GetCounter();
                else 
                { 
                    // The format is applied to both the signing key and the signer key so that
                    // they stay alike.
                    key.SetCounter(config.CfgValueInt()); 
                    state.Mode.SetCounter(config.CfgValueInt()); 
                }
			}
			else if (config.CfgCompare("CloseInputStreamAfterProcessing")) {
				if (config.CfgIsGet()) s = "" + state.IsActive;
				else state.IsActive = config.CfgValueBool();
			}
			else if (config.CfgCompare("HashSignatureFormat")) {
				// Depth is passed to SignHashData as the signature format.
				if (config.CfgIsGet()) s = "" + state.Depth; 
				else state.Depth = config.CfgValueInt(); 
			}
			else if (config.CfgCompare("ExchangeAlgorithm")) {
				if (config.CfgIsGet()) s = "";
			}
			else if (config.CfgCompare("UseFIPSCompliantAPI")) {
				if (config.CfgIsGet()) s = base.ApplySetting(config);
                else
                {
                    // Only a value different from BufferDefaults.TrueValue reaches the base, and
                    // it replaces the wrapper with a new one of the current keySize, discarding
                    // any key loaded into it.
                    if (BufferDefaults.TrueValue != config.CfgValueBool())
                    {
                        base.ApplySetting(config);
                        dsa = new DsaAlgorithmWrapper(PemEncoder.CreateAlgorithm("dsa"), keySize);
                    }
                }
			}
			else
				s = base.ApplySetting(config);
			
			return s;
		}

        #endregion

        #region Public methods

		// Generate a new DSA key set.
		// GenerateKey generates a random key pair suitable for DSA signing and stores it in the key.
		public void GenerateKey()
        {
            try
            {
                // The size must be set on the wrapper before generating; for a
                // DSACryptoServiceProvider, GenerateKeyPair builds a new provider of that size.
                this.SetDsaKeySize(keySize);
                dsa.GenerateKeyPair();

                // The private parts are included so that the stored key can sign later.
                DSAParameters parameters = dsa.ExportKeyParameters(true, false);
                // Only the signing key is filled; to verify with this pair, the caller must also
                // set it as the signer key.
                key.ImportParameters(parameters);
            }
            catch (CryptographicException e)
            {
                throw new PgpException(e);
            }
		}

		// Resets the object by clearing the keys, the input and all buffers.
		public void Reinitialize()
        {
            this.ResetState();
		}

        // Calculate a digital signature.
		public void SignData() {
            // The hash must be in state.Right before Sign reads it.
            this.PrepareInput();
            this.Sign();
		}

		// Verify a digital signature.
        public bool VerifyData()
        {
            this.PrepareInput();
            return this.Verify();
		}

        public void SetInputSource(BufferedStreamBase source)
        {
            // Clears the old hash so that the stream is hashed on the next sign or verify.
            state.Right.Clear();
            inputSource = source;
        }

        #endregion

        #region Private methods

        // Resets local variables.
        protected internal void ResetState()
        {
            // The wrapper gets a fresh key pair, so no key from an earlier use stays loaded in it.
            dsa.GenerateKeyPair();
            key.Reset();
            state.Mode.Reset();
            state.Right.Clear();
            state.Left.Clear();
            hashValue.Clear();
            hashBuffer.Clear();
            // Only streams this object opened, or caller streams while IsActive is set, are closed
            // here.
            this.CloseInputStream();

            // Restores the default hash mode; PemEncoder.GetHashName turns the number into a hash
            // name.
            hashAlgorithm = 2;
            totalBytes = 0;
            bytesProcessed = 0;
            state.IsReady = false;
        }

        private void RefreshKey()
		{
            bool hasCertificate = certificate != null;
            DSAParameters parameters;

			// At least one of the signing key or the certificate is required.
			if (key.IsEmpty() && !hasCertificate) throw new PgpException(102, "No Key specified.");

            parameters = default(DSAParameters);
            // The key wins over the certificate; the certificate is read only while the key is
            // empty.
            if (hasCertificate && key.IsEmpty())
            {
                parameters = GetCertificateParameters(certificate);
            }
            else            
			{
                key.ExportParameters(ref parameters);
			}

            try
            {
                dsa.ImportParameters(parameters);
            }
            catch (CryptographicException e)
			{
				throw new PgpException(e);
			}

            // keySize follows the imported key, so a later GenerateKey uses this size.
            keySize = dsa.GetKeySize();
		}
		
		private void RefreshSignerKey()
		{
            bool hasCertificate = state.Owner != null;
            DSAParameters parameters;

            // Same rule as RefreshKey, applied to the signer key and signer certificate used for
            // verification.
            if (state.Mode.IsEmpty() && !hasCertificate) throw new PgpException(102, "No SignerKey specified.");
            
            parameters = default(DSAParameters);
            if (hasCertificate && state.Mode.IsEmpty())
			{
                parameters = GetCertificateParameters(state.Owner);
            }
            else
            {
                state.Mode.ExportParameters(ref parameters);
            }
				
			try {
                dsa.ImportParameters(parameters);
            }
            catch (CryptographicException e)
			{
                throw new PgpException(e);
            }

            // Verification also overwrites keySize with the signer key's size.
            keySize = dsa.GetKeySize();			
		}

        // Hashes the input, if any, or makes sure that a hash value is set.
        private void PrepareInput()
		{
			// Any pending source gets hashed; otherwise a hash given through SetInputBytes must
			// already be in state.Right.
			if (hashBuffer.size() > 0 
            || hashValue.size() > 0 
            || inputSource != null) {
                this.HashInput(state.Right);
                
                // Only hashes computed here are encoded, so bytes given through SetInputBytes must
                // already be encoded when IsReady is set.
                if (state.IsReady)
                {
                    ByteBuffer2 encoded = new ByteBuffer2();
                    PemEncoder.Encode(state.Right.ByteData, state.Right.size(), encoded);
                    state.Right.FromBytes(encoded.ByteData, encoded.size());
                }
            }
            else if (state.Right.size() <= 0) throw new PgpException(113, "Input data or HashValue must be specified.");
		}

		// Ensures that the buffer is of reasonable size for DSA.
		private void CheckHashSize(ByteBuffer2 digest, int maxSize)
		{
            DSAParameters parameters;
            DsaKeyWrapper keyParameters = new DsaKeyWrapper();

            try
            {
                // Only the public parameters are needed to read the subprime.
                parameters = dsa.ExportParameters(false);
                keyParameters.ImportParameters(parameters);
            }
            catch (CryptographicException e) 
            {
                throw new PgpException(e);
            }

            byte[] subprime = keyParameters.GetSubprime();
            int numBytes = subprime.Length;
            int index = 0;

            // Leading zero bytes are skipped; for example, a 21-byte subprime that starts with 0
            // counts as 20 bytes.
            while ((numBytes > 0) && (subprime[index] == 0))
            {
                numBytes--;
                index++;
            }

			// A digest shorter than the significant subprime bytes is rejected; with 20 bytes, a
			// 16-byte digest fails with a demand for a 160-bit or larger hash.
			if (numBytes > maxSize)
            {
                ByteBuffer2 message = new ByteBuffer2();
                message.FromStr("Incorrect hash size for DSA.  Requires a ");
                message.Add(numBytes * 8);
                message.Add(" bit or larger hash.");
                throw new PgpException(106, message.ToStr());
            }
			
			if (numBytes < maxSize) digest.InsertSpace(0, numBytes);
		}

    	private void SetDsaKeySize(int size)
		{
			dsa.SetKeySize(size);
    	}

		private DSAParameters GetCertificateParameters(ByteSource cert)
		{
            DSAParameters parameters;
            try
            {
                parameters = (DSAParameters)CertificateHelper.GetDsaKeyParameters(cert);
                CertificateHelper.NormalizeDsaParameters(ref parameters);
                return parameters;
			}
			catch (Exception)
			{
                throw new PgpException(121, "The specified certificate is not suitable for this operation.");
			}
		}

        private void OpenInputStream()
        {
            // Counters restart for each hashing pass, so progress percentages cover only the
            // current input.
            totalBytes = bytesProcessed = 0;
            closeInputSource = false;

            if (inputSource == null)
            {
                // Streams opened here from the path or the byte array are always closed after
                // hashing.
                closeInputSource = true;

                if (hashBuffer.size() > 0)
                {
                    try
                    {
                        inputSource = new FileBackedStream(hashBuffer.ToStr());
                    }
                    catch (FileNotFoundException e)
                    {
                        throw new PgpException(305, "An I/O exception has occurred: " + PgpException.GetExceptionMessage(e));
                    }
                }
                else
                    inputSource = new MemoryBackedStream(hashValue.ByteData);
            }
            else
            {
                // A caller's stream is closed only when CloseInputStreamAfterProcessing (IsActive)
                // is set, which is the default.
                closeInputSource = state.IsActive;
            }
            try
            {
                totalBytes = inputSource.GetLength();
            }
            catch (IOException)
            {
                // A length of -1 makes ReportProgress report the percentage as -1.
                totalBytes = -1;
            }
        }

        private void CloseInputStream()
        {
            try
            {
                if (closeInputSource && inputSource != null)
                {
                    inputSource.Close();
                    // Clearing the field makes the next PrepareInput rebuild the stream from
                    // hashBuffer or hashValue.
                    inputSource = null;
                }
            }
            catch (IOException)
            {
                throw new PgpException(304, "Error writing data.");
            }
        }

        private void HashInput(ByteBuffer2 digest)
        {
            string hashName = PemEncoder.GetHashName(hashAlgorithm);
            // Input is read in 256 KiB blocks, and progress is reported once per block.
            byte[] buffer = new byte[262144];
            int count = 0;

            this.OpenInputStream();

            try
            {
                HashAlgorithm algo = CryptoBridge.CreateHashAlgorithm(hashName);
                
                while ((count = inputSource.Read(buffer)) > 0)
                {
                    PemEncoder.HashBlock(algo, buffer, count, false, digest);
                    this.ReportProgress(count);
                }

                // A last call with no bytes and a true flag runs once after every block has been
                // fed.
                PemEncoder.HashBlock(algo, BufferDefaults.EmptyBytes, 0, true, digest);
            }
            catch (IOException e)
            {
                throw new PgpException(104, "An I/O exception has occurred: " + PgpException.GetExceptionMessage(e));
            }
            catch (CryptographicException e)
            {
                throw new PgpException(106, PgpException.GetExceptionMessage(e));
            }
            finally
            {
                // Always close stream
                this.CloseInputStream();
            }
        }

        private void Sign()
        {
            string hashName = PemEncoder.GetHashName(hashAlgorithm);
            ByteBuffer2 digest = new ByteBuffer2();

            // The key is loaded before the hash size check, because that check reads the subprime
            // from the wrapper.
            this.RefreshKey();

            if (state.IsReady)
            {
                PemEncoder.Decode(state.Right.ToStr(), digest);
            }
            else
            {
                digest.FromBytes(state.Right.ByteData, state.Right.size());
            }

            // The old signature is cleared first, so if the size check or signing fails, no stale
            // signature is left in state.Left.
            state.Left.Clear();
            this.CheckHashSize(digest, digest.size());
            try
            {
                if (state.IsReady)
                {
                    ByteBuffer2 temp = new ByteBuffer2();
                    // With IsReady set, the raw signature is encoded into state.Left, matching the
                    // decode step in Verify.
                    temp.ByteData = dsa.SignHashData(digest.ByteData, hashName, state.Depth);
                    PemEncoder.Encode(temp.ByteData, temp.size(), state.Left);
                }
                else
                {
                    state.Left.ByteData = dsa.SignHashData(digest.ByteData, hashName, state.Depth);                
                }
            }
            catch (CryptographicException e)
            {
                throw new PgpException(e);
            }
        }

        private bool Verify()
        {
            string hashName = PemEncoder.GetHashName(hashAlgorithm);
            ByteBuffer2 digest = new ByteBuffer2();
            ByteBuffer2 signature = new ByteBuffer2();

            // Key errors are raised before the check for a missing signature.
            this.RefreshSignerKey();

			if (state.Left.size() <= 0) throw new PgpException(124, "HashSignature must be specified.");
            if (state.IsReady)
            {
                // Both the hash and the signature are decoded from their encoded text when IsReady
                // is set.
                PemEncoder.Decode(state.Right.ToStr(), digest);
                PemEncoder.Decode(state.Left.ToStr(), signature);
            }
			else
            {
                digest.FromBytes(state.Right.ByteData, state.Right.size());
                signature.FromBytes(state.Left.ByteData, state.Left.size());
            }

            // Verification applies the same subprime length rule as signing.
            this.CheckHashSize(digest, digest.size());
            try
            {
                return dsa.VerifyHashData(digest.ByteData, hashName, signature.ByteData);
            }
            catch (CryptographicException e)
            {
                throw new PgpException(e);
            }
        }

        #endregion

        #region Events

        // Adds processed bytes and reports the progress in percent.
        public void ReportProgress(long count)
        {
            // Reads that return nothing raise no event.
            if (count > 0)
            {
                bytesProcessed += count;
                int percent = -1;
                if (totalBytes > 0)
                {
                    // The value is an integer percentage; for example, 300 of 1200 bytes gives 25.
                    percent = (int)(bytesProcessed * 100 / totalBytes);
                    // Capped in case more bytes are read than the length reported when the stream
                    // was opened.
                    if (percent > 100) percent = 100;
                }
                RaiseProgress(bytesProcessed, percent);
            }
        }

        public override void ReportMessage(int code, string message)
        {
            if (state.Parent != null)
            {
                // Messages are forwarded only when a log was given to the constructor.
                state.Parent.FireMessage(code, message);
            }
        }

        public void RaiseProgress(long bytes, int percent)
        {
            if (state.Parent != null)
            {
                state.Parent.FireProgress(bytes, percent);
            }
        }

        #endregion

    }
}
