/*
 * Computes and checks DSA signatures over a message digest, using the single DsaAlgorithmWrapper
 * in state.Root for both jobs. Input comes from a file named by HashBuffer, a byte array in
 * DataStore, or a caller-supplied StreamAdapter. PrepareHash reads that input in blocks, digests
 * it with the algorithm chosen by state.Count and leaves the result in hashValue. With no input
 * source, it falls back on a hashValue already present. Sign imports the key from state.First or
 * the certificate in state.Begin into Root, and Verify imports state.Second or state.End, so every
 * call reimports its key. Progress and errors go to an optional ProgressListener3.
 */
namespace Asn1Codec
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    internal sealed class DsaSignatureProcessor : SessionBase
    {
        /// <summary>
        /// Holds the output of Sign and the input of Verify. When useEncoding is on, Sign writes it
        /// through AppendBase64 and Verify reads it through AppendEncodedString.
        /// </summary>
        private ByteBuffer3 signature;
        /// <summary>
        /// Holds the digest that Sign and Verify start from. PrepareHash refills it whenever any
        /// input source is present.
        /// </summary>
        private ByteBuffer3 hashValue;
        /// <summary>
        /// This flag is returned by IsDetached. When true, digests and signatures pass through
        /// AppendBase64 and AppendEncodedString instead of being used as raw bytes.
        /// </summary>
        private bool useEncoding;
        private ProgressListener3 listener;
        /// <summary>
        /// Holds either a stream set through SetInputSource or one that OpenInput builds from the
        /// file name or DataStore. CloseInput nulls it after each hash.
        /// </summary>
        protected internal StreamAdapter InputSource3;
        protected internal ByteBuffer3 HashBuffer;
        protected internal ByteBuffer4 DataStore;
        /// <summary>
        /// Set by OpenInput: true for streams that OpenInput built itself, otherwise the value of
        /// state.IsDone (CloseInputStreamAfterProcessing).
        /// </summary>
        private bool closeInput;
        /// <summary>
        /// Holds the keys (First, Second), certificates (Begin, End), the Root wrapper, key size
        /// (Length), hash algorithm id (Count), signature format (Depth) and total input length
        /// (Position).
        /// </summary>
        private MelmeTro.Formatters.Core.CoreState state;

        public DsaSignatureProcessor(object listenerObject, object parentObject) : base(parentObject)
        {
            this.state.First = new DsaKeyData();
            this.state.Second = new DsaKeyData();
            this.signature = new ByteBuffer3();
            this.hashValue = new ByteBuffer3();
            this.state.Begin = null;
            this.state.End = null;
            this.listener = null;
            this.InputSource3 = null;
            this.HashBuffer = new ByteBuffer3();
            this.DataStore = new ByteBuffer4();
            this.closeInput = false;
            // By default, streams supplied by the caller are closed after hashing, until
            // CloseInputStreamAfterProcessing changes this.
            this.state.IsDone = true;
            if (listenerObject is ProgressListener3)
            {
                // Any other listener object is ignored and listener stays null, so OnErrorReported
                // and ReportProgress do nothing.
                this.listener = (ProgressListener3) listenerObject;
            }
            // The default 1024 bits goes to the wrapper's second constructor. ResetState then
            // calls GenerateKey on it, so a DSACryptoServiceProvider is rebuilt at that size.
            this.state.Length = 1024;
            this.state.Depth = 0;
            this.state.Root = new DsaAlgorithmWrapper(SignatureCryptoHelper.LoadKeyFromPem("dsa"), this.state.Length);
            this.ResetState();
        }

        public byte[] GetInputHash()
        {
            return this.hashValue.r();
        }

        public void SetInput(byte[] value)
        {
            this.InputSource3 = null;
            this.DataStore.e();
            this.HashBuffer.l();
            this.hashValue.F(value);
        }

        public byte[] GetTimeout2()
        {
            return this.signature.r();
        }

        public void SetSignature(byte[] value)
        {
            this.signature.F(value);
        }

        public int GetHashAlgorithm()
        {
            return this.state.Count;
        }

        public void SetHashAlgorithm(int value)
        {
            // At hash, sign and verify time, SignatureCryptoHelper.GetHashAlgorithmName maps this
            // value to a hash name. ResetState puts it back to 2.
            this.state.Count = value;
        }

        public byte[] GetDataBuffer()
        {
            return this.DataStore.i();
        }

        public void SetDataBuffer(byte[] value)
        {
            this.hashValue.l();
            this.DataStore.d(value);
        }

        public string GetKeyName()
        {
            return this.HashBuffer.o();
        }

        public void SetKeyName(string value)
        {
            this.hashValue.l();
            this.HashBuffer.x(value);
        }

        public bool IsDetached()
        {
            return this.useEncoding;
        }

        public void SetDetached(bool value)
        {
            this.useEncoding = value;
        }

        public DsaKeyData GetKey()
        {
            return this.state.First;
        }

        public void SetKey(DsaKeyData value)
        {
            // LoadKey signs with this key whenever it is not empty, ahead of any certificate.
            // GenerateKeyPair overwrites its parameters.
            this.state.First = value;
        }

        public DsaKeyData IsSecurityBypassed()
        {
            return this.state.Second;
        }

        public void SetSignerKey(DsaKeyData value)
        {
            // Verify loads this key through LoadSignerKey. IsSecurityBypassed above returns the
            // same object.
            this.state.Second = value;
        }

        public void SetCertificate(CertificateHolder value)
        {
            // LoadKey uses this certificate only while state.First is empty.
            this.state.Begin = value;
        }

        public CertificateHolder GetCertificate()
        {
            return this.state.Begin;
        }

        public void SetSignerCertificate(CertificateHolder value)
        {
            // LoadSignerKey uses this certificate only while state.Second is empty.
            this.state.End = value;
        }

        public CertificateHolder GetSyncRoot()
        {
            return this.state.End;
        }

        /// <summary>
        /// For each recognized name, when i() is true the current value is returned as a string.
        /// Otherwise the value from c() or a() is stored and an empty string is returned.
        /// Unrecognized names go to SessionBase.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader ConfigurationObject)
        {
            if (ConfigurationObject.r("ExchangeAlgorithm"))
            {
                if (ConfigurationObject.i())
                {
                    // ExchangeAlgorithm holds no value here, so a read gives an empty string and a
                    // write is ignored.
                    return "";
                }
            }
            else if (ConfigurationObject.r("KeySize"))
            {
                if (ConfigurationObject.i())
                {
                    return ("" + this.state.Length);
                }
                // The new size is used at the next GenerateKeyPair or wrapper rebuild. LoadKey and
                // LoadSignerKey later overwrite it with the imported key's size.
                this.state.Length = ConfigurationObject.c();
            }
            else if (ConfigurationObject.r("SignatureAlgorithm"))
            {
                if (ConfigurationObject.i())
                {
                    // Only reads return this fixed identifier; a write is ignored.
                    return "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
                }
            }
            else if (ConfigurationObject.r("CloseInputStreamAfterProcessing"))
            {
                if (ConfigurationObject.i())
                {
                    return ("" + this.state.IsDone);
                }
                this.state.IsDone = ConfigurationObject.a();
            }
            else if (ConfigurationObject.r("KeyFormat"))
            {
                if (ConfigurationObject.i())
                {
                    return ("" + this.state.First.GetEncodingMode());
                }
                // KeyFormat is read from state.First but written to both keys, which keeps the two
                // in the same mode.
                this.state.First.SetEncodingMode(ConfigurationObject.c());
                this.state.Second.SetEncodingMode(ConfigurationObject.c());
            }
            else if (ConfigurationObject.r("UseFIPSCompliantAPI"))
            {
                if (ConfigurationObject.i())
                {
                    return base.ApplyConfigProperty(ConfigurationObject);
                }
                // Only a value different from SessionBase.FipsCompliant reaches the base, and only
                // then is state.Root replaced by a fresh wrapper at state.Length. The old
                // wrapper's key is lost, and GenerateKey is not called on the new wrapper.
                if (SessionBase.FipsCompliant != ConfigurationObject.a())
                {
                    base.ApplyConfigProperty(ConfigurationObject);
                    this.state.Root = new DsaAlgorithmWrapper(SignatureCryptoHelper.LoadKeyFromPem("dsa"), this.state.Length);
                }
            }
            else if (ConfigurationObject.r("HashSignatureFormat"))
            {
                if (ConfigurationObject.i())
                {
                    return ("" + this.state.Depth);
                }
                // Passed as the format argument to CreateSignature, which applies it only on the
                // managed-DSA path.
                this.state.Depth = ConfigurationObject.c();
            }
            else
            {
                return base.ApplyConfigProperty(ConfigurationObject);
            }
            return "";
        }

        public void GenerateKeyPair()
        {
            try
            {
                // The size is applied before generation. A DSACryptoServiceProvider is rebuilt at
                // the stored size, so a size the wrapper rejects stops the whole call with
                // OpmlException.
                this.SetAlgorithmKeySize(this.state.Length);
                this.state.Root.GenerateKey();
                // The pair is exported with private parts and forExport false and copied into
                // state.First, so the next Sign uses it. state.Second is untouched, so verifying
                // with the new pair needs it set as the signer key.
                DSAParameters key = this.state.Root.ExportKeyParameters(true, false);
                this.state.First.ImportParameters(key);
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
        }

        public void Reinitialize()
        {
            this.ResetState();
        }

        public void ComputeSignature()
        {
            // Sign reads only hashValue, so the digest must be refreshed first.
            this.PrepareHash();
            this.Sign();
        }

        public bool VerifySignature()
        {
            this.PrepareHash();
            return this.Verify();
        }

        public void SetInputSource(StreamAdapter value)
        {
            this.hashValue.l();
            this.InputSource3 = value;
        }

        protected internal void ResetState()
        {
            // Called from the constructor and from Reinitialize. Root gets a new key, and both
            // keys, the buffers and the input are reset.
            this.state.Root.GenerateKey();
            this.state.First.Reset();
            this.state.Second.Reset();
            this.hashValue.l();
            this.signature.l();
            this.DataStore.e();
            this.HashBuffer.l();
            // Honours closeInput from the last OpenInput and then drops the stream before the
            // counters return to zero.
            this.CloseInput();
            this.state.Count = 2;
            this.state.Position = 0L;
            this.ElapsedTicks = 0L;
            this.useEncoding = false;
        }

        /// <summary>
        /// Picks the signing key: state.First if it holds a key, otherwise the certificate in
        /// state.Begin, and error 102 if neither is set. After import, state.Length takes the
        /// imported key's size. For example, importing a 2048-bit key makes KeySize read 2048 and
        /// makes a later GenerateKeyPair produce 2048 bits.
        /// </summary>
        private void LoadKey()
        {
            if ((this.state.Begin == null) && this.state.First.IsEmpty())
            {
                throw new OpmlException(102, "No Key specified.");
            }
            DSAParameters csp = new DSAParameters();
            if ((this.state.Begin != null) && this.state.First.IsEmpty())
            {
                csp = this.GetCertificateParameters(this.state.Begin);
            }
            else
            {
                this.state.First.ExportParameters(ref csp);
            }
            try
            {
                this.state.Root.ImportParameters(csp);
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
            this.state.Length = this.state.Root.GetKeySize();
        }

        /// <summary>
        /// Does the same selection as LoadKey over state.Second and state.End, and it also
        /// overwrites state.Length with the imported size.
        /// </summary>
        private void LoadSignerKey()
        {
            if ((this.state.End == null) && this.state.Second.IsEmpty())
            {
                throw new OpmlException(102, "No SignerKey specified.");
            }
            DSAParameters csp = new DSAParameters();
            if ((this.state.End != null) && this.state.Second.IsEmpty())
            {
                csp = this.GetCertificateParameters(this.state.End);
            }
            else
            {
                this.state.Second.ExportParameters(ref csp);
            }
            try
            {
                this.state.Root.ImportParameters(csp);
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
            this.state.Length = this.state.Root.GetKeySize();
        }

        private void PrepareHash()
        {
            // Any input source forces a fresh digest into hashValue. With none, the earlier
            // hashValue is used, and error 113 is thrown only when hashValue.Q() is zero or less.
            if (((this.HashBuffer.Q() > 0) || (this.DataStore.F() > 0)) || (this.InputSource3 != null))
            {
                this.HashInput(this.hashValue);
                if (this.useEncoding)
                {
                    // In detached mode the digest bytes go through AppendBase64 and the result is
                    // written back into hashValue. Sign and Verify then read hashValue through
                    // AppendEncodedString, so in that mode a digest supplied directly must be in
                    // the same text form.
                    ByteBuffer3 encoded = new ByteBuffer3();
                    SignatureCryptoHelper.AppendBase64(this.hashValue.r(), this.hashValue.Q(), encoded);
                    this.hashValue.B(encoded.r(), encoded.Q());
                }
            }
            else if (this.hashValue.Q() <= 0)
            {
                throw new OpmlException(113, "Input data or HashValue must be specified.");
            }
        }

        /// <summary>
        /// Compares the digest length with the length of q, the array from GetPassword on the
        /// public export of Root, not counting q's leading zero bytes. A digest shorter than that
        /// is error 106, and a longer one is passed to hash.e(0, length). For example, with a
        /// 32-byte q and a 20-byte digest the message asks for a 256 bit or larger hash.
        /// </summary>
        private void AdjustHashSize(ByteBuffer3 hash, int hashLength)
        {
            DsaKeyData keyData = new DsaKeyData();
            try
            {
                DSAParameters parameters = this.state.Root.ExportParameters(false);
                keyData.ImportParameters(parameters);
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
            byte[] q = keyData.GetPassword();
            int length = q.Length;
            int index = 0;
            while ((length > 0) && (q[index] == 0))
            {
                length--;
                index++;
            }
            if (length > hashLength)
            {
                ByteBuffer3 message = new ByteBuffer3();
                message.x("Incorrect hash size for DSA.  Requires a ");
                message.d(length * 8);
                message.l(" bit or larger hash.");
                throw new OpmlException(106, message.o());
            }
            if (length < hashLength)
            {
                hash.e(0, length);
            }
        }

        private void SetAlgorithmKeySize(int value)
        {
            this.state.Root.SetKeySize(value);
        }

        private int GetAlgorithmKeySize()
        {
            return this.state.Root.GetKeySize();
        }

        private DSAParameters GetCertificateParameters(CertificateHolder cert)
        {
            try
            {
                // A failed cast, when U does not yield DSAParameters, is caught together with any
                // other failure and becomes error 121.
                DSAParameters csp = (DSAParameters) CertificateKeyExtractor.U(cert);
                CertificateKeyExtractor.J(ref csp);
                return csp;
            }
            catch (Exception)
            {
                throw new OpmlException(121, "The specified certificate is not suitable for this operation.");
            }
        }

        private void OpenInput()
        {
            // The byte counter and Position start at zero for every hash, so progress is per call.
            this.ElapsedTicks = 0L;
            this.state.Position = 0L;
            this.closeInput = false;
            // Source order: a stream already set (closed afterwards only if state.IsDone is true),
            // then a file named by HashBuffer, then a ByteStream2 over DataStore. Streams built
            // here always get closeInput true.
            if (this.InputSource3 == null)
            {
                this.closeInput = true;
                if (this.HashBuffer.Q() > 0)
                {
                    try
                    {
                        this.InputSource3 = new FileStreamReader(this.HashBuffer.o());
                    }
                    catch (FileNotFoundException ex)
                    {
                        // Only FileNotFoundException is mapped to 305 here; other exceptions from
                        // opening the file propagate as they are.
                        throw new OpmlException(305, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex));
                    }
                }
                else
                {
                    this.InputSource3 = new ByteStream2(this.DataStore.i());
                }
            }
            else
            {
                this.closeInput = this.state.IsDone;
            }
            try
            {
                this.state.Position = this.InputSource3.ReadLength();
            }
            catch (IOException)
            {
                // -1 marks the length as unknown, and ReportBytesRead then reports -1 instead of a
                // percentage.
                this.state.Position = -1L;
            }
        }

        private void CloseInput()
        {
            try
            {
                // InputSource3 is cleared, closed or not, so the next OpenInput rebuilds it from
                // the file name or data buffer or takes a newly set stream.
                if (this.InputSource3 != null)
                {
                    // A caller's stream stays open when state.IsDone was false, but it is still
                    // dropped below. A new SetInputSource is therefore needed before the next hash
                    // of a stream.
                    if (this.closeInput)
                    {
                        this.InputSource3.Close();
                    }
                    this.InputSource3 = null;
                }
            }
            catch (IOException)
            {
                throw new OpmlException(RecordWriteErrorCode, "Error writing data.");
            }
        }

        private void HashInput(ByteBuffer3 output)
        {
            string hashName = SignatureCryptoHelper.GetHashAlgorithmName(this.state.Count);
            // Uses 0x40000 bytes, which is 262144 or 256 KiB, per read.
            byte[] buffer = new byte[0x40000];
            int read = 0;
            this.OpenInput();
            try
            {
                try
                {
                    HashAlgorithm hash = CryptoHelper.CreateHashAlgorithm(hashName);
                    do
                    {
                        // Each positive read is fed to AppendHashDigest with false and counted for
                        // progress. The final read of zero ends the loop, and its report is
                        // ignored because ReportBytesRead skips counts of zero.
                        read = this.InputSource3.Read(buffer);
                        if (read > 0)
                        {
                            SignatureCryptoHelper.AppendHashDigest(hash, buffer, read, false, output);
                        }
                        this.ReportBytesRead((long) read);
                    }
                    while (read > 0);
                    // One last call with EmptyBytes, length 0 and true follows the loop and writes
                    // into output.
                    SignatureCryptoHelper.AppendHashDigest(hash, SessionBase.EmptyBytes, 0, true, output);
                }
                catch (IOException ex)
                {
                    throw new OpmlException(104, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex));
                }
                catch (CryptographicException ex)
                {
                    throw new OpmlException(106, OpmlException.GetErrorText(ex));
                }
            }
            finally
            {
                // Runs even when reading or hashing throws, so a source opened by OpenInput is
                // always released. IOException becomes 104 and CryptographicException becomes 106.
                this.CloseInput();
            }
        }

        private void Sign()
        {
            string hashName = SignatureCryptoHelper.GetHashAlgorithmName(this.state.Count);
            ByteBuffer3 hash = new ByteBuffer3();
            // The key is loaded before AdjustHashSize because that method reads q from whatever
            // key Root currently holds.
            this.LoadKey();
            if (this.useEncoding)
            {
                SignatureCryptoHelper.AppendEncodedString(this.hashValue.o(), hash);
            }
            else
            {
                hash.B(this.hashValue.r(), this.hashValue.Q());
            }
            this.signature.l();
            this.AdjustHashSize(hash, hash.Q());
            try
            {
                if (this.useEncoding)
                {
                    ByteBuffer3 rawSignature = new ByteBuffer3();
                    // The wrapper's signature bytes are Base64-encoded into this.signature. The
                    // non-detached branch stores them as they are.
                    rawSignature.F(this.state.Root.CreateSignature(hash.r(), hashName, this.state.Depth));
                    SignatureCryptoHelper.AppendBase64(rawSignature.r(), rawSignature.Q(), this.signature);
                }
                else
                {
                    this.signature.F(this.state.Root.CreateSignature(hash.r(), hashName, this.state.Depth));
                }
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
        }

        private bool Verify()
        {
            string hashName = SignatureCryptoHelper.GetHashAlgorithmName(this.state.Count);
            ByteBuffer3 hash = new ByteBuffer3();
            ByteBuffer3 signatureBytes = new ByteBuffer3();
            // The signer key is loaded first, so a missing key reports 102 before a missing
            // signature reports 124, and AdjustHashSize then checks against that key's q.
            this.LoadSignerKey();
            if (this.signature.Q() <= 0)
            {
                throw new OpmlException(124, "HashSignature must be specified.");
            }
            if (this.useEncoding)
            {
                // In detached mode both the digest and the signature are read as text through
                // AppendEncodedString, mirroring how Sign stored them.
                SignatureCryptoHelper.AppendEncodedString(this.hashValue.o(), hash);
                SignatureCryptoHelper.AppendEncodedString(this.signature.o(), signatureBytes);
            }
            else
            {
                hash.B(this.hashValue.r(), this.hashValue.Q());
                signatureBytes.B(this.signature.r(), this.signature.Q());
            }
            this.AdjustHashSize(hash, hash.Q());
            try
            {
                return this.state.Root.VerifySignatureData(hash.r(), hashName, signatureBytes.r());
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }
        }

        /// <summary>
        /// ElapsedTicks counts bytes here. The percentage is ElapsedTicks*100/Position, capped at
        /// 100, or -1 when Position is 0 or -1. For example, 262144 bytes read of a 1048576-byte
        /// input gives 25.
        /// </summary>
        public void ReportBytesRead(long count)
        {
            if (count > 0L)
            {
                this.ElapsedTicks += count;
                int percentDone = -1;
                if (this.state.Position > 0L)
                {
                    percentDone = (int) ((this.ElapsedTicks * ((long) 100)) / this.state.Position);
                    if (percentDone > 100)
                    {
                        percentDone = 100;
                    }
                }
                this.ReportProgress(this.ElapsedTicks, percentDone);
            }
        }

        public override void OnErrorReported(int code, string message)
        {
            if (this.listener != null)
            {
                this.listener.OnError(code, message);
            }
        }

        public void ReportProgress(long bytesProcessed, int percentDone)
        {
            if (this.listener != null)
            {
                this.listener.OnProgress(bytesProcessed, percentDone);
            }
        }

        internal static string ReadLineFromReader<T0>(T0 reader, short key, short check) where T0 : System.IO.TextReader
        {
            return reader.ReadLine();
        }
    }
}
