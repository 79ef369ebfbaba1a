/*
 * Runs RSA encryption, decryption, hash signing and signature verification. Input comes from a
 * file, a byte array or a caller stream; output goes to a file, a caller stream or an in-memory
 * sink. Options live in an EntityContext.KeySettings object and private fields, set through
 * setters or by name through ApplySetting. Each operation loads a key into the settings'
 * RsaKeyWrapper, opens streams, moves the data, then closes only the streams it owns in a finally
 * block. Signing and verifying first build the hash with PrepareHashValue, and progress goes to
 * the owner when it is an ITickWriter.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class RsaTransform: BufferDefaults
    {
        /// <summary>
        /// Key used by DecryptStream through LoadPublicKey(true). The signing and verification keys
        /// are kept in settings and reached through GetSigningKey and GetVerifyKey.
        /// </summary>
        private RsaKeyContainer recipientKey;
        protected internal ExtensionChecks protectedBuffer;
        /// <summary>
        /// Numeric hash id that PemEncoder.P turns into a hash name before each hash, sign or
        /// verify. ResetState sets it to 2.
        /// </summary>
        private int hashType;
        private ByteSource recipientCertificate;
        /// <summary>
        /// Set only when the owner passed to the constructor is an ITickWriter. Progress and
        /// messages are dropped while it is null.
        /// </summary>
        private ITickWriter tickWriter;
        protected internal BufferedStreamBase inputStream;
        private BufferedStreamBase outputStream;
        private ByteBuffer2 inputFile;
        private ByteBuffer2 outputFile;
        /// <summary>
        /// Input length as reported by the stream, or -1 when GetLength throws IOException.
        /// ReportProgress divides by it to get a percentage.
        /// </summary>
        private long totalLength;
        private long processedLength;
        private bool overwrite;
        /// <summary>
        /// Not touched by ResetState, so a PSS choice survives Reset.
        /// </summary>
        private bool usePss;
        private bool checkDigestInfo;
        private ByteBuffer2 oaepParams;
        /// <summary>
        /// Set by OpenStreams. When true, CloseStreams closes the current input and clears the
        /// field.
        /// </summary>
        private bool closeInput;
        /// <summary>
        /// Close option for caller-supplied input streams, true by default. Streams opened here
        /// from a file or byte array are closed regardless of it.
        /// </summary>
        private bool closeInputAfterProcessing;
        private EntityContext.KeySettings settings;
        
        public RsaTransform(object owner, object context): base(context)
        {
            // Signing key, verification key, hash, signature and data buffers, the wrapper and
            // several flags are kept here rather than in fields of this class.
            settings = new EntityContext.KeySettings();
            settings.y = new RsaKeyContainer();
            recipientKey = new RsaKeyContainer();
            settings.m = new RsaKeyContainer();
            protectedBuffer = new ExtensionChecks();
            settings.N = new ByteBuffer2();
            settings.v = new ByteBuffer2();
            settings.D = null;
            settings.s = null;
            recipientCertificate = null;
            tickWriter = null;
            inputStream = null;
            outputStream = null;
            inputFile = new ByteBuffer2();
            outputFile = new ByteBuffer2();
            settings.W = new ExtensionChecks();
            settings.k = new ByteBuffer2();
            settings.p = false;
            oaepParams = new ByteBuffer2();
            settings.i = new ByteBuffer2();
            closeInput = false;
            settings.q = false;
            closeInputAfterProcessing = true;
            settings.f = true;
            if (owner is ITickWriter)
            {
                tickWriter = (ITickWriter)owner;
            }
            // Default key size. InitializeKeys applies it to the wrapper, and each key load
            // replaces it with the imported key's size.
            settings.epp = 1024;
            // The wrapper must exist before ResetState runs, because ResetState calls Initialize
            // on it.
            settings.X = new RsaKeyWrapper(PemEncoder.S("rsa"), settings.epp);
            // Salt length passed to SignHash and VerifyHash, -1 unless the SaltLength option
            // changes it.
            settings.c = -1;
            usePss = false;
            checkDigestInfo = true;
            // Both ownership flags are still false here, so the CloseStreams call inside
            // ResetState closes nothing.
            ResetState();
            // Default MGF hash name. ResetState does not touch this buffer, so the name survives
            // Reset.
            settings.i.i("SHA256");
        }
        
        public byte[] GetHashValue()
        {
            return settings.v.j() as byte[];
        }
        
        /// <summary>
        /// Nulls the input stream reference and calls reset methods on the input data and input
        /// file buffers. The input setters in turn call K on the hash buffer. PrepareHashValue
        /// falls back to this preset value only when none of its three input checks succeed.
        /// </summary>
        public void SetHashValue(byte[] value)
        {
            inputStream = null;
            settings.W.b();
            inputFile.K();
            settings.v.u(value);
        }
        
        public byte[] GetSignatureValue()
        {
            return settings.N.j() as byte[];
        }
        
        public void SetSignatureValue(byte[] value)
        {
            settings.N.u(value);
        }
        
        public int GetHashType()
        {
            return hashType;
        }
        
        public void SetHashType(int value)
        {
            hashType = value;
        }
        
        public bool GetUseOaep()
        {
            return settings.p;
        }
        
        public void SetUseOaep(bool value)
        {
            settings.p = value;
        }
        
        public bool GetUsePss()
        {
            return usePss;
        }
        
        public void SetUsePss(bool value)
        {
            usePss = value;
        }
        
        /// <summary>
        /// Reads the same settings buffer that SetInputData passes its bytes to. Output written to
        /// the in-memory sink is handed by CloseStreams to the buffer GetOaepLabel reads.
        /// </summary>
        public byte[] GetOutputData()
        {
            return (byte[])settings.W.t();
        }
        
        public void SetInputData(byte[] value)
        {
            settings.v.K();
            settings.W.C(value);
        }
        
        public byte[] GetOaepLabel()
        {
            return settings.k.j() as byte[];
        }
        
        public string GetInputText()
        {
            return inputFile.Q();
        }
        
        public void SetInputText(string value)
        {
            settings.v.K();
            inputFile.i(value);
        }
        
        /// <summary>
        /// Reads the buffer that SetOutputFile fills, so it yields the output file name text.
        /// </summary>
        public string ReadOutputBytes()
        {
            return outputFile.Q();
        }
        
        public void SetOutputFile(string value)
        {
            outputFile.i(value);
        }
        
        public bool GetOverwrite()
        {
            return overwrite;
        }
        
        public void SetOverwrite4(bool value)
        {
            overwrite = value;
        }
        
        public bool IsFlagSet()
        {
            return settings.t;
        }
        
        /// <summary>
        /// When set, EncryptStream, PrepareHashValue, SignHashValue and VerifyHashValue pass
        /// incoming text through PemEncoder.S, and DecryptStream, PrepareHashValue and
        /// SignHashValue pass produced bytes through PemEncoder.e.
        /// </summary>
        public void SetIsFinal(bool value)
        {
            settings.t = value;
        }
        
        public string GetHashAlgorithmName()
        {
            return settings.i.Q();
        }
        
        /// <summary>
        /// This name is passed as the MGF hash name to the wrapper's encrypt and decrypt calls, and
        /// the MGF1HashAlgorithm option reads and writes it.
        /// </summary>
        public void SetHashAlgorithmName(string value)
        {
            settings.i.i(value);
        }
        
        public string GetOaepParams()
        {
            return oaepParams.Q();
        }
        
        /// <summary>
        /// Text that PemEncoder.S turns into the OAEP label, used only while OAEP is on. ResetState
        /// leaves it in place.
        /// </summary>
        public void SetOaepParams(string value)
        {
            oaepParams.i(value);
        }
        
        public void SetSignerCertificate(ByteSource value)
        {
            settings.D = value;
        }
        
        public ByteSource GetSignerCertificate()
        {
            return settings.D as ByteSource;
        }
        
        public void SetCounterCertificate(ByteSource value)
        {
            settings.s = value;
        }
        
        public ByteSource GetCounterCertificate()
        {
            return settings.s as ByteSource;
        }
        
        public void SetRecipientCertificate(ByteSource value)
        {
            recipientCertificate = value;
        }
        
        public ByteSource GetRecipientCertificate()
        {
            return recipientCertificate;
        }
        
        public RsaKeyContainer GetSigningKey()
        {
            return settings.y as RsaKeyContainer;
        }
        
        public void SetSigningKey(RsaKeyContainer value)
        {
            settings.y = value;
        }
        
        public RsaKeyContainer GetVerifyKey()
        {
            return settings.m as RsaKeyContainer;
        }
        
        public void SetVerifyKey(RsaKeyContainer value)
        {
            settings.m = value;
        }
        
        public RsaKeyContainer GetRecipientKey()
        {
            return recipientKey;
        }
        
        public void SetRecipientKey(RsaKeyContainer value)
        {
            recipientKey = value;
        }
        
        /// <summary>
        /// Each recognised name follows one pattern. When setting.t() is true, the branch returns
        /// the current value as text; otherwise it stores the new value and the method returns an
        /// empty string. ExchangeAlgorithm and SignatureAlgorithm only answer reads: a write to
        /// either falls through the later checks to the base class, as any unknown name does.
        /// </summary>
        protected internal override string ApplySetting(ConfigEntry2 setting)
        {
            if (setting.X("UseOAEP"))
            {
                if (setting.t())
                {
                    return (string)NumberBlock.JoinPair<object, object>("", settings.p, 362, BufferDefaults.t);
                }
                settings.p = setting.u();
            }
            else if (setting.X("UsePSS"))
            {
                if (setting.t())
                {
                    return (string)NumberBlock.JoinPair<object, object>("", usePss, 521, 588);
                }
                usePss = setting.u();
            }
            else if (setting.X("SaltLength"))
            {
                if (setting.t())
                {
                    return (string)NumberBlock.JoinPair<object, object>("", settings.c, 153, 220);
                }
                settings.c = setting.C();
            }
            else if (setting.X("KeySize"))
            {
                if (setting.t())
                {
                    return (string)NumberBlock.JoinPair<object, object>("", settings.epp, 352, 293);
                }
                // Stored only in settings. InitializeKeys applies it to the wrapper, and a later
                // key load overwrites it with the loaded key's size.
                settings.epp = setting.C();
            }
            else
            {
                if (setting.X("ExchangeAlgorithm") && setting.t())
                {
                    return "RSA-PKCS1-KeyEx";
                }
                if (setting.X("SignatureAlgorithm") && setting.t())
                {
                    return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                }
                if (setting.X("CloseInputStreamAfterProcessing"))
                {
                    if (setting.t())
                    {
                        return (string)NumberBlock.JoinPair<object, object>("", closeInputAfterProcessing, 792, 861);
                    }
                    closeInputAfterProcessing = setting.u();
                }
                else if (setting.X("CloseOutputStreamAfterProcessing"))
                {
                    if (setting.t())
                    {
                        return (string)NumberBlock.JoinPair<object, object>("", settings.f, 527, 586);
                    }
                    settings.f = setting.u();
                }
                else if (setting.X("KeyFormat"))
                {
                    if (setting.t())
                    {
                        return (string)NumberBlock.JoinPair<object, object>("", settings.y.GetKeyFormat(), 885, 816);
                    }
                    // One write sets the format on the signing, verification and recipient
                    // containers alike, while a read reports only the signing container's format.
                    settings.y.SetKeyFormat(setting.C());
                    settings.m.SetKeyFormat(setting.C());
                    recipientKey.SetKeyFormat(setting.C());
                }
                else if (setting.X("UseFIPSCompliantAPI"))
                {
                    if (setting.t())
                    {
                        return base.ApplySetting(setting);
                    }
                    // The wrapper is rebuilt only when the value differs from BufferDefaults.aqa,
                    // and only after the base class has taken the value. The new wrapper uses the
                    // current key size and holds no imported key.
                    if (BufferDefaults.aqa != setting.u())
                    {
                        base.ApplySetting(setting);
                        settings.X = new RsaKeyWrapper(PemEncoder.S("rsa"), settings.epp);
                    }
                }
                else if (setting.X("MGF1HashAlgorithm"))
                {
                    if (setting.t())
                    {
                        return (string)AtomFeed.ConcatValues<string, string>("", GetHashAlgorithmName(), 6, 63);
                    }
                    // Shares its storage with SetHashAlgorithmName and has no effect on hashType.
                    SetHashAlgorithmName(setting.W());
                }
                else if (setting.X("OAEPparams"))
                {
                    if (setting.t())
                    {
                        return (string)AtomFeed.ConcatValues<string, string>("", GetOaepParams(), 677, 668);
                    }
                    SetOaepParams(setting.W());
                }
                else if (setting.X("CheckDigestInfo"))
                {
                    if (setting.t())
                    {
                        return String.Concat("", checkDigestInfo);
                    }
                    checkDigestInfo = setting.u();
                }
                else
                {
                    return base.ApplySetting(setting);
                }
            }
            return "";
        }
        
        /// <summary>
        /// Gives the wrapper the configured size, then calls Initialize to replace its key
        /// material. The private parameters are then exported and imported into the signing key
        /// container, so later signing uses the new pair. CryptographicException is rethrown as
        /// PgpException.
        /// </summary>
        public void InitializeKeys()
        {
            try
            {
                ApplyKeySize(settings.epp);
                settings.X.Initialize();
                RSAParameters parameters = settings.X.ExportParameters(true, false);
                settings.y.ImportParameters(parameters);
            }
            catch (CryptographicException ex)
            {
                throw new PgpException(ex);
            }
        }
        
        public void Reset()
        {
            ResetState();
        }
        
        /// <summary>
        /// Loads the private key, reads the whole input into memory, runs it through the wrapper's
        /// DecryptData and writes the result in one block. The key is loaded before OpenStreams, so
        /// a missing key fails before any file is opened or created. Once streams are open, the
        /// finally block closes those this class owns even when the operation throws.
        /// </summary>
        public void EncryptStream()
        {
            ByteBuffer2 input = new ByteBuffer2();
            ByteBuffer2 output = new ByteBuffer2();
            string hashName = PemEncoder.P(hashType) as string;
            ByteBuffer2 label = new ByteBuffer2();
            // The label comes from OAEPparams only when OAEP is on and oaepParams.S() is positive.
            // Otherwise the new label buffer is passed as it is.
            if (settings.p && oaepParams.S() > 0)
            {
                PemEncoder.S(oaepParams.Q(), label);
            }
            LoadPrivateKey();
            OpenStreams();
            try
            {
                try
                {
                    ReadAllInput(input);
                    if (settings.t)
                    {
                        // With the flag set, the input passes through PemEncoder.S and its result
                        // replaces the input buffer before the wrapper call.
                        PemEncoder.S(input.Q(), output);
                        input.X(output.j(), output.S());
                        output.K();
                    }
                    output.j(settings.X.DecryptData(input.j(), settings.p, label.j(), hashName, settings.i.Q()));
                    outputStream.Write(output.j());
                }
                catch (IOException ex)
                {
                    throw new PgpException(104, (string)AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 757, 716));
                }
                catch (CryptographicException ex)
                {
                    throw new PgpException(ex);
                }
            }
            finally
            {
                CloseStreams();
            }
        }
        
        /// <summary>
        /// Loads the recipient key, or the recipient certificate when that container is empty, then
        /// sends the whole input through the wrapper's EncryptData. The key is loaded before any
        /// stream opens.
        /// </summary>
        public void DecryptStream()
        {
            ByteBuffer2 input = new ByteBuffer2();
            ByteBuffer2 output = new ByteBuffer2();
            string hashName = PemEncoder.P(hashType) as string;
            ByteBuffer2 label = new ByteBuffer2();
            if (settings.p && oaepParams.S() > 0)
            {
                PemEncoder.S(oaepParams.Q(), label);
            }
            LoadPublicKey(true);
            OpenStreams();
            try
            {
                try
                {
                    ReadAllInput(input);
                    output.j(settings.X.EncryptData(input.j(), settings.p, label.j(), hashName, settings.i.Q()));
                    // With the flag set, the raw result is moved into the input buffer and passed
                    // through PemEncoder.e into the output buffer before writing.
                    if (settings.t)
                    {
                        input.X(output.j(), output.S());
                        output.K();
                        PemEncoder.e(input.j(), input.S(), output);
                    }
                    outputStream.Write(output.j());
                }
                catch (IOException ex)
                {
                    throw new PgpException(104, (string)AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 726, 751));
                }
                catch (CryptographicException ex)
                {
                    throw new PgpException(ex);
                }
            }
            finally
            {
                CloseStreams();
            }
        }
        
        /// <summary>
        /// PrepareHashValue must fill the hash buffer before SignHashValue runs. The signature ends
        /// up in the buffer GetSignatureValue reads.
        /// </summary>
        public void ComputeHash()
        {
            PrepareHashValue();
            SignHashValue();
        }
        
        /// <summary>
        /// Verification uses the same hash preparation as signing, so the input or preset hash must
        /// match what was signed.
        /// </summary>
        public bool VerifyHash()
        {
            PrepareHashValue();
            return VerifyHashValue();
        }
        
        /// <summary>
        /// In OpenStreams a caller stream wins over the input file and the input data. Whether it
        /// is closed afterwards follows CloseInputStreamAfterProcessing.
        /// </summary>
        public void SetInputStream(BufferedStreamBase value)
        {
            settings.v.K();
            inputStream = value;
        }
        
        /// <summary>
        /// A caller output stream is closed after an operation only when
        /// CloseOutputStreamAfterProcessing is true.
        /// </summary>
        public void SetOutputStream(BufferedStreamBase value)
        {
            outputStream = value;
        }
        
        /// <summary>
        /// Calls Initialize, ClearKeys on all three key containers, the buffer reset methods and
        /// CloseStreams. It then restores hashType 2, OAEP off, Overwrite off, the flag off and
        /// zero progress counters. PSS, salt length, key size, MGF hash name, OAEP params,
        /// certificates and close options are left as they were.
        /// </summary>
        protected internal void ResetState()
        {
            settings.X.Initialize();
            protectedBuffer.b();
            settings.y.ClearKeys();
            recipientKey.ClearKeys();
            settings.m.ClearKeys();
            settings.v.K();
            settings.N.K();
            settings.W.b();
            settings.k.K();
            inputFile.K();
            outputFile.K();
            CloseStreams();
            hashType = 2;
            settings.p = false;
            overwrite = false;
            settings.t = false;
            totalLength = 0L;
            processedLength = 0L;
        }
        
        /// <summary>
        /// The signing key container is used whenever IsEmpty returns false. The signer certificate
        /// is read only when the container is empty, and with neither the call fails with code 102.
        /// After import the key size follows the loaded key: a 2048-bit key loaded after the 1024
        /// default makes the KeySize option report 2048.
        /// </summary>
        private void LoadPrivateKey()
        {
            bool hasCertificate = settings.D != null;
            if (settings.y.IsEmpty() && !hasCertificate)
            {
                throw new PgpException(102, "No Key specified.");
            }
            RSAParameters parameters = default(RSAParameters);
            if (hasCertificate && settings.y.IsEmpty())
            {
                // Requests the certificate with publicOnly false, so the private part is asked for
                // too.
                parameters = GetCertificateParameters(settings.D, false);
            }
            else
            {
                settings.y.ExportParameters(ref parameters);
            }
            try
            {
                settings.X.ImportKey(parameters);
            }
            catch (CryptographicException ex)
            {
                throw new PgpException(ex);
            }
            settings.epp = settings.X.GetKeySize();
        }
        
        /// <summary>
        /// A true forEncryption selects the recipient key, falling back to the recipient
        /// certificate. A false value selects the verification key, falling back to the certificate
        /// set by SetCounterCertificate. Only the source for the chosen mode is checked for code
        /// 102, and the container always wins over the certificate. The key size is then taken from
        /// the loaded key.
        /// </summary>
        private void LoadPublicKey(bool forEncryption)
        {
            bool hasCounterCertificate = settings.s != null;
            bool hasRecipientCertificate = recipientCertificate != null;
            if (forEncryption && recipientKey.IsEmpty() && !hasRecipientCertificate)
            {
                throw new PgpException(102, "No RecipientKey specified.");
            }
            if (!forEncryption && settings.m.IsEmpty() && !hasCounterCertificate)
            {
                throw new PgpException(102, "No SignerKey specified.");
            }
            RSAParameters parameters = default(RSAParameters);
            if (forEncryption)
            {
                if (hasRecipientCertificate && recipientKey.IsEmpty())
                {
                    parameters = GetCertificateParameters(recipientCertificate, true);
                }
                else
                {
                    recipientKey.ExportParameters(ref parameters);
                }
            }
            else
            {
                if (hasCounterCertificate && settings.m.IsEmpty())
                {
                    parameters = GetCertificateParameters(settings.s, true);
                }
                else
                {
                    settings.m.ExportParameters(ref parameters);
                }
            }
            try
            {
                settings.X.ImportKey(parameters);
            }
            catch (CryptographicException ex)
            {
                throw new PgpException(ex);
            }
            settings.epp = settings.X.GetKeySize();
        }
        
        /// <summary>
        /// A positive inputFile.S(), a positive settings.W.P() or a non-null input stream makes the
        /// method hash that input into the hash buffer. A preset hash therefore counts only when
        /// none of these holds. Without input or a preset hash, code 113 is raised.
        /// </summary>
        private void PrepareHashValue()
        {
            if (inputFile.S() > 0 || settings.W.P() > 0 || inputStream != null)
            {
                HashInput(settings.v);
                if (settings.t)
                {
                    ByteBuffer2 encoded = new ByteBuffer2();
                    PemEncoder.e(settings.v.j(), settings.v.S(), encoded);
                    settings.v.X(encoded.j(), encoded.S());
                }
            }
            else if (settings.v.S() <= 0)
            {
                throw new PgpException(113, "Input data or HashValue must be specified.");
            }
        }
        
        /// <summary>
        /// Any failure becomes code 121 without the underlying exception, including a key object
        /// that cannot be unboxed as RSAParameters.
        /// </summary>
        private RSAParameters GetCertificateParameters(ByteSource certificate, bool publicOnly)
        {
            try
            {
                RSAParameters parameters = (RSAParameters)CertificateHelper.GetKeyParameters(certificate, publicOnly);
                CertificateHelper.NormalizeRsaParameters(ref parameters);
                return parameters;
            }
            catch (Exception)
            {
                throw new PgpException(121, "The specified certificate is not suitable for this operation.");
            }
        }
        
        /// <summary>
        /// Input comes from the caller stream, else the input file, else the input data. Output
        /// goes to the caller stream, else the output file, else an in-memory StreamHelper. Streams
        /// created here are always marked for closing. Caller streams take the matching close
        /// option.
        /// </summary>
        private void OpenStreams()
        {
            totalLength = processedLength = 0L;
            // This check runs before anything is opened, and only when output would go to a file
            // this method opens itself.
            if (outputStream == null && outputFile.S() > 0 && !overwrite && PemEncoder.O(outputFile.Q()))
            {
                throw new PgpException(111, "OutputFile already exists and Overwrite is False.");
            }
            settings.q = false;
            closeInput = false;
            if (inputStream == null)
            {
                closeInput = true;
                if (inputFile.S() > 0)
                {
                    try
                    {
                        inputStream = new FileBackedStream(inputFile.Q());
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new PgpException(305, (string)AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 262, 319));
                    }
                }
                else
                {
                    inputStream = new MemoryBackedStream(settings.W.t());
                }
            }
            else
            {
                closeInput = closeInputAfterProcessing;
            }
            try
            {
                totalLength = inputStream.GetLength();
            }
            catch (IOException)
            {
                // An unreadable length makes ReportProgress pass -1 as the percentage for the
                // whole run.
                totalLength = -1L;
            }
            if (outputStream == null)
            {
                settings.q = true;
                if (outputFile.S() > 0)
                {
                    try
                    {
                        outputStream = new FileDataSink(outputFile.Q());
                    }
                    catch (FileNotFoundException ex)
                    {
                        // The input opened above is closed before rethrowing, because no output
                        // stream exists yet and the caller's finally block is not entered.
                        // FileNotFoundException becomes code 306; other exceptions are rethrown
                        // unchanged.
                        CloseStreams();
                        throw new PgpException(306, (string)AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 727, 750));
                    }
                    catch (Exception)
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
                settings.q = settings.f;
            }
        }
        
        /// <summary>
        /// Closes only what the flags allow and nulls each closed field, so the next OpenStreams
        /// reopens from file or data. A second call does nothing, since the fields are already
        /// null. In-memory output is copied into the buffer GetOaepLabel reads before the
        /// StreamHelper is closed. An IOException while closing becomes code 304.
        /// </summary>
        private void CloseStreams()
        {
            try
            {
                if (closeInput && inputStream != null)
                {
                    inputStream.Close();
                    inputStream = null;
                }
                if (settings.q && outputStream != null)
                {
                    if (outputStream is StreamHelper)
                    {
                        settings.k.u(((StreamHelper)outputStream).ToByteArray());
                    }
                    outputStream.Close();
                    outputStream = null;
                }
            }
            catch (IOException)
            {
                throw new PgpException(304, "Error writing data.");
            }
        }
        
        /// <summary>
        /// Feeds the input to the hash in 262144-byte chunks instead of holding it whole, unlike
        /// ReadAllInput. Each chunk goes to PemEncoder.h with false, then one call with count 0 and
        /// true ends the hash. For example, a 600000-byte file read in full chunks gives 262144,
        /// 262144 and 75712 bytes, and a zero read ends the loop. Progress reaches 100 after the
        /// third read.
        /// </summary>
        private void HashInput(ByteBuffer2 result)
        {
            string hashName = PemEncoder.P(hashType) as string;
            byte[] buffer = new byte[262144];
            int count = 0;
            OpenStreams();
            try
            {
                try
                {
                    HashAlgorithm hash = CryptoBridge.CreateHashAlgorithm(hashName) as HashAlgorithm;
                    do
                    {
                        count = inputStream.Read(buffer);
                        if (count > 0)
                        {
                            PemEncoder.h(hash, buffer, count, false, result);
                        }
                        // Also runs for the final zero-byte read, which ReportProgress ignores.
                        ReportProgress(count);
                    } while (count > 0);
                    PemEncoder.h(hash, BufferDefaults.v, 0, true, result);
                }
                catch (IOException ex)
                {
                    throw new PgpException(104, (string)AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.Y(ex), 323, 378));
                }
                catch (CryptographicException ex)
                {
                    throw new PgpException(106, PgpException.Y(ex));
                }
            }
            finally
            {
                CloseStreams();
            }
        }
        
        /// <summary>
        /// Loads the private key, then signs either the raw hash bytes or, with the flag set, the
        /// hash text decoded by PemEncoder.S. In the second case the signature goes through
        /// PemEncoder.e into the signature buffer. PSS and salt length come from the options, and
        /// the RSACryptoServiceProvider path rejects PSS.
        /// </summary>
        private void SignHashValue()
        {
            string hashName = PemEncoder.P(hashType) as string;
            LoadPrivateKey();
            settings.N.K();
            try
            {
                if (settings.t)
                {
                    ByteBuffer2 signature = new ByteBuffer2();
                    ByteBuffer2 hashValue = new ByteBuffer2();
                    PemEncoder.S(settings.v.Q(), hashValue);
                    signature.u(settings.X.SignHash(hashValue.j(), hashName, usePss, settings.c));
                    PemEncoder.e(signature.j(), signature.S(), settings.N);
                }
                else
                {
                    settings.N.u(settings.X.SignHash(settings.v.j(), hashName, usePss, settings.c));
                }
            }
            catch (CryptographicException ex)
            {
                throw new PgpException(ex);
            }
        }
        
        /// <summary>
        /// The verification key is loaded before the signature is checked, so a missing key reports
        /// 102 ahead of a missing signature's 124. Hash and signature are placed in local buffers,
        /// through PemEncoder.S when the flag is set.
        /// </summary>
        private bool VerifyHashValue()
        {
            string hashName = PemEncoder.P(hashType) as string;
            ByteBuffer2 hashValue = new ByteBuffer2();
            ByteBuffer2 signature = new ByteBuffer2();
            LoadPublicKey(false);
            if (settings.N.S() <= 0)
            {
                throw new PgpException(124, "HashSignature must be specified.");
            }
            if (settings.t)
            {
                PemEncoder.S(settings.N.Q(), signature);
                PemEncoder.S(settings.v.Q(), hashValue);
            }
            else
            {
                hashValue.X(settings.v.j(), settings.v.S());
                signature.X(settings.N.j(), settings.N.S());
            }
            try
            {
                return settings.X.VerifyHash(hashValue.j(), hashName, signature.j(), usePss, settings.c, checkDigestInfo);
            }
            catch (CryptographicException ex)
            {
                throw new PgpException(ex);
            }
        }
        
        /// <summary>
        /// Appends each chunk until Read returns 0 or less, so the whole input is held in memory
        /// and no progress is reported on this path.
        /// </summary>
        private void ReadAllInput(ByteBuffer2 result)
        {
            byte[] buffer = new byte[262144];
            int count = 0;
            do
            {
                count = inputStream.Read(buffer);
                if (count > 0)
                {
                    result.f(buffer, count);
                }
            } while (count > 0);
        }
        
        private void ApplyKeySize(int size)
        {
            settings.X.SetKeySize(size);
        }
        
        /// <summary>
        /// Adds the count and derives a percentage only when the total is positive. For example,
        /// 250 of 1000 bytes gives 25, and an input that grows past its reported length, such as
        /// 1200 of 1000, is capped at 100. Otherwise -1 is passed on. The multiplication by 100 is
        /// done in long arithmetic before the division.
        /// </summary>
        public void ReportProgress(long count)
        {
            if (count > 0L)
            {
                processedLength += count;
                int percent = -1;
                if (totalLength > 0L)
                {
                    percent = (int)(processedLength * 100L / totalLength);
                    if (percent > 100)
                    {
                        percent = 100;
                    }
                }
                NotifyProgress(processedLength, percent);
            }
        }
        
        /// <summary>
        /// Messages are dropped unless the constructor's owner was an ITickWriter.
        /// </summary>
        public override void ReportMessage(int code, string message)
        {
            if (tickWriter != null)
            {
                tickWriter.U(code, message);
            }
        }
        
        public void NotifyProgress(long processed, int percent)
        {
            if (tickWriter != null)
            {
                tickWriter.g(processed, percent);
            }
        }
    }
}
