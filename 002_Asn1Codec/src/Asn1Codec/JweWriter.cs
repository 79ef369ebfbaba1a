/*
 * Builds and reads compact JWE tokens. Setters and ApplyConfigProperty store keys, paths, the
 * password, the certificate and algorithm choices in fields, in the shared state object, and in
 * the header held by OutputSink. Encrypt, Decrypt and ParseCompact each open the input and output
 * streams, run one pass and close the streams in a finally block. Encryption reads the whole input
 * as plaintext and picks a key-management branch from the header. That branch fills the encrypted
 * key, IV, ciphertext and tag into OutputSink, and WriteCompact emits them as five dot-joined
 * parts. Decryption splits and decodes the token into the same OutputSink, walks the
 * protected-header JSON, then runs the matching unwrap branch and writes the plaintext.
 */
using Asn1Codec;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal sealed partial class JweWriter : SessionBase
    {
        /// <summary>
        /// Input file path. When it is empty and no input stream is set, OpenStreams reads from the
        /// in-memory bytes in state.Source instead.
        /// </summary>
        private ByteBuffer3 inputPath;
        /// <summary>
        /// Output file path. When it is empty and no output stream is set, output goes to an
        /// in-memory buffer, and CloseStreams copies that buffer into state.Target.
        /// </summary>
        private ByteBuffer3 outputPath;
        /// <summary>
        /// Raw key bytes for the direct and AES key-wrap branches. Each use first passes them
        /// through SignatureCryptoHelper.EncodeBuffer with the KeyEncoding value (RetryCount), and
        /// the result is used as the key.
        /// </summary>
        private ByteBuffer4 key;
        /// <summary>
        /// When this is false, OpenStreams throws 107 if no output stream is set, the output path
        /// is non-empty and the helper check on that path returns true.
        /// </summary>
        private bool overwrite;
        /// <summary>
        /// Recipient certificate for the RSA and ECDH branches. EncryptCore rejects those branches
        /// with code 110 while it is null.
        /// </summary>
        private CertificateHolder certificate;
        /// <summary>
        /// Holds the values last passed to SetEncryptionAlgorithm and
        /// SetContentEncryptionAlgorithm. DecryptContent compares the parsed header against them
        /// only when strictValidation is on. ResetState sets both to 0.
        /// </summary>
        private int encryptionAlgorithm;
        private int contentEncryptionAlgorithm;
        /// <summary>
        /// Decides whether a caller-supplied output stream is closed after each operation. Streams
        /// that OpenStreams creates itself are closed in every case.
        /// </summary>
        private bool closeOutputStream;
        /// <summary>
        /// Target for the error, header-parameter and claim callbacks. It is set only when the
        /// constructor's first argument is a CryptoContextBase; while it is null, each callback
        /// method does nothing.
        /// </summary>
        protected internal CryptoContextBase Sink;
        /// <summary>
        /// When true, decryption requires the token's alg and enc to match the values set through
        /// the two algorithm setters.
        /// </summary>
        private bool strictValidation;
        /// <summary>
        /// Per-instance state shared by all operations. Source holds the in-memory input and Target
        /// the captured output. Buffer holds the PBES2 password text and Decoder the header
        /// parameter list. ReadHandler and WriteHandler are the active streams, with IsReading and
        /// IsWriting as their close-on-finish flags. Position holds the input length. It also keeps
        /// three settings: Depth (serialization method), Flags (PBES2 count) and ItemCount (PBES2
        /// salt length).
        /// </summary>
        private MelmeTro.help.odata.pg_op_xmlopen_rst.XmlOpenState state;
        // The most PBES2 iterations a token may ask for; this writer uses 1000 unless told otherwise.
        private const int MaxPbes2Count = 1000000;


        /// <summary>
        /// Creates every buffer before calling ResetState, then sets the defaults that survive
        /// Reset: compact serialization, KeyEncoding 0, salt length 16 and the PBES2 count. The
        /// second argument goes to the base constructor.
        /// </summary>
        public JweWriter(object ac, object ad) : base(ad)
        {
            this.state = new MelmeTro.help.odata.pg_op_xmlopen_rst.XmlOpenState();
            this.OutputSink = new BufferSet();
            this.state.Source = new ByteBuffer3();
            this.state.Target = new ByteBuffer3();
            this.inputPath = new ByteBuffer3();
            this.outputPath = new ByteBuffer3();
            this.key = new ByteBuffer4();
            this.state.Buffer = new ByteBuffer3();
            this.certificate = null;
            this.state.Decoder = new EntryList();
            this.state.IsReading = false;
            this.state.IsWriting = false;
            this.state.ReadHandler = null;
            this.state.WriteHandler = null;
            // By default a caller-supplied input stream is closed after processing.
            // CloseInputStreamAfterProcess changes this.
            this.IsClosed = true;
            this.closeOutputStream = true;
            this.Sink = null;
            // Any other kind of first argument is ignored, and Sink stays null.
            if (ac is CryptoContextBase)
            {
                this.Sink = (CryptoContextBase)ac;
            }
            // Runs after the assignments above because it calls Clear on each buffer and on
            // OutputSink, which must already exist.
            this.ResetState();
            this.state.Depth = 0;
            this.RetryCount = 0;
            // ItemCount is the salt length that EncryptPbes2 hands to the helper when it fills the
            // p2s salt.
            this.state.ItemCount = 16;
            // Flags is the iteration count written into new PBES2 tokens. Decrypting a PBES2 token
            // replaces it with that token's p2c value.
            this.state.Flags = 1000;
            this.strictValidation = false;
        }

        /// <summary>
        /// Despite the method's name, the bytes go into state.Source, which OpenStreams wraps in an
        /// in-memory stream and uses as the input when no path or stream is set.
        /// </summary>
        public void WriteProtectedHeader(byte[] ac)
        {
            this.state.Source.SetData(ac);
        }

        /// <summary>
        /// Returns the in-memory input bytes held in state.Source.
        /// </summary>
        public byte[] IsWindowsPlatform()
        {
            return this.state.Source.ToArray();
        }

        /// <summary>
        /// Returns the stored input path as text.
        /// </summary>
        public string ThrowPendingErrors()
        {
            return this.inputPath.ToText();
        }

        public void SetInputPath(string ac)
        {
            this.inputPath.SetText(ac);
        }

        public string GetOutputPath()
        {
            return this.outputPath.ToText();
        }

        public void SetOutputPath(string ac)
        {
            this.outputPath.SetText(ac);
        }

        /// <summary>
        /// Returns the output that CloseStreams captured from the in-memory buffer. It stays empty
        /// when the output went to a file or to a caller stream.
        /// </summary>
        public byte[] GetSecondaryHeader()
        {
            return this.state.Target.ToArray();
        }

        /// <summary>
        /// The key id is stored in OutputSink's header. Encryption writes it from there, and
        /// parsing a token overwrites it with that token's kid.
        /// </summary>
        public string GetKeyId()
        {
            return this.OutputSink.Header.GetKeyId();
        }

        public void SetKeyId(string ac)
        {
            this.OutputSink.Header.SetKeyId(ac);
        }

        /// <summary>
        /// Maps the header's compression name back to a number: an empty name gives 0, "DEF" gives
        /// 1, and any other name throws 102.
        /// </summary>
        public int GetSyncRoot()
        {
            object ac = this.OutputSink.Header.GetCompression();
            return this.CompressionFromName((string)ac);
        }

        /// <summary>
        /// Maps 0 to an empty name and 1 to "DEF" before storing it. Any other number throws 102
        /// and leaves the header unchanged.
        /// </summary>
        public void SetCompressionAlgorithm(int ac)
        {
            this.OutputSink.Header.SetCompression(this.CompressionToName(ac));
        }

        public int GetContentEncryptionAlgorithm()
        {
            return this.OutputSink.Header.GetContentEncryption();
        }

        /// <summary>
        /// Stores the value in two places: the field used for the strict-validation comparison, and
        /// the header that EncryptContent reads.
        /// </summary>
        public void SetContentEncryptionAlgorithm(int ac)
        {
            this.contentEncryptionAlgorithm = ac;
            this.OutputSink.Header.SetContentEncryption(ac);
        }

        public int GetEncryptionAlgorithm()
        {
            return this.OutputSink.Header.GetAlgorithm();
        }

        /// <summary>
        /// Stores the value both for strict validation and as the header's key-management
        /// algorithm, which decides the EncryptContent branch.
        /// </summary>
        public void SetEncryptionAlgorithm(int ac)
        {
            this.encryptionAlgorithm = ac;
            this.OutputSink.Header.SetKeyEncryption(ac);
        }

        public string GetTimeout2()
        {
            return this.state.Buffer.ToText();
        }

        /// <summary>
        /// Writes state.Buffer, which the PBES2 branches read as the password. EncryptCore requires
        /// it to be non-empty when the header uses PBES2. It does not touch the header's
        /// PartyUInfo.
        /// </summary>
        public void SetPartyUInfo(string ac)
        {
            this.state.Buffer.SetText(ac);
        }

        public byte[] IsRunningOnMono()
        {
            return this.key.ToArray();
        }

        /// <summary>
        /// Stores the raw key. EncryptCore requires it to be non-empty for the direct and both AES
        /// key-wrap branches.
        /// </summary>
        public void SetKeyBytes(byte[] ac)
        {
            this.key.SetData(ac);
        }

        public bool GetOverwrite()
        {
            return this.overwrite;
        }

        public void SetOverwrite(bool ac)
        {
            this.overwrite = ac;
        }

        /// <summary>
        /// Returns RetryCount, the same value as the KeyEncoding setting.
        /// </summary>
        public int GetError()
        {
            return this.RetryCount;
        }

        /// <summary>
        /// Stores the mode that EncodeBuffer uses to turn the raw key into key bytes. The value
        /// persists across Reset.
        /// </summary>
        public void SetKeyEncoding(int ac)
        {
            this.RetryCount = ac;
        }

        /// <summary>
        /// Returns the live parameter list: custom parameters added before encryption, or the
        /// parameters read from the last parsed header.
        /// </summary>
        public EntryList GetHeaderList()
        {
            return this.state.Decoder;
        }

        public void SetRecipientCertificate(CertificateHolder ac)
        {
            this.certificate = ac;
        }

        public CertificateHolder GetRecipientCertificate()
        {
            return this.certificate;
        }

        /// <summary>
        /// Clears per-operation data: buffers, paths, key, password, certificate, header and the
        /// stored algorithm choices. It keeps the configuration settings and any supplied streams
        /// that have not yet been closed.
        /// </summary>
        public void Reset()
        {
            this.ResetState();
        }

        public void Encrypt()
        {
            this.EncryptCore();
        }

        public void Decrypt()
        {
            this.DecryptCore();
        }

        /// <summary>
        /// Reads and decodes a token into OutputSink without decrypting it, so header values can be
        /// inspected.
        /// </summary>
        public void ParseCompact()
        {
            this.ParseCore();
        }

        /// <summary>
        /// Custom parameters collect in state.Decoder, and EncryptContent merges them into the
        /// header. ParseProtectedHeader clears this list, so parameters added before a parse are
        /// lost.
        /// </summary>
        public void AddCustomHeader(string ac, string ad, int af)
        {
            JoseHeaderBase.AddHeaderParameter(this.state.Decoder, ac, ad, af);
        }

        /// <summary>
        /// This stream replaces file and memory input. It is closed after processing only when
        /// CloseInputStreamAfterProcess is true; when it is closed, CloseStreams also drops it, so
        /// it must be set again for the next operation.
        /// </summary>
        public void SetInputStream(StreamAdapter ac)
        {
            this.state.ReadHandler = ac;
        }

        /// <summary>
        /// This stream replaces file and memory output. It is closed and dropped after processing
        /// only when CloseOutputStreamAfterProcess is true.
        /// </summary>
        public void SetOutputStream(StreamAdapter ac)
        {
            this.state.WriteHandler = ac;
        }

        /// <summary>
        /// Handles named settings. A query returns the current value as text; a set stores the
        /// value and returns an empty string; unknown names go to the base class. For example,
        /// querying PBES2SaltLength on a new instance returns "16".
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader ac)
        {
            if (ac.IsProperty("SerializationMethod"))
            {
                if (ac.IsQuery())
                {
                    return "" + this.state.Depth;
                }
                // SerializationMethod maps to Depth. WriteCompact accepts only 0 and throws 116
                // for any other value.
                this.state.Depth = ac.GetInt();
            }
            else if (ac.IsProperty("PBES2Count"))
            {
                if (ac.IsQuery())
                {
                    return "" + this.state.Flags;
                }
                this.state.Flags = ac.GetInt();
            }
            else if (ac.IsProperty("PBES2SaltLength"))
            {
                if (ac.IsQuery())
                {
                    return "" + this.state.ItemCount;
                }
                this.state.ItemCount = ac.GetInt();
            }
            else if (ac.IsProperty("CloseInputStreamAfterProcess"))
            {
                if (ac.IsQuery())
                {
                    return "" + this.IsClosed;
                }
                this.IsClosed = ac.GetBool();
            }
            else if (ac.IsProperty("CloseOutputStreamAfterProcess"))
            {
                if (ac.IsQuery())
                {
                    return "" + this.closeOutputStream;
                }
                this.closeOutputStream = ac.GetBool();
            }
            else if (ac.IsProperty("CompressionAlgorithm"))
            {
                if (ac.IsQuery())
                {
                    return "" + this.GetSyncRoot();
                }
                // The set goes through SetCompressionAlgorithm, so values other than 0 and 1 throw
                // 102.
                this.SetCompressionAlgorithm(ac.GetInt());
            }
            else if (ac.IsProperty("PartyUInfo"))
            {
                if (ac.IsQuery())
                {
                    return this.OutputSink.Header.GetPartyUInfo();
                }
                // This property writes the header's PartyUInfo string, which is separate from
                // state.Buffer that the SetPartyUInfo method sets.
                this.OutputSink.Header.SetPartyUInfo(ac.GetString());
            }
            else if (ac.IsProperty("PartyVInfo"))
            {
                if (ac.IsQuery())
                {
                    return this.OutputSink.Header.GetPartyVInfo();
                }
                this.OutputSink.Header.SetPartyVInfo(ac.GetString());
            }
            else if (ac.IsProperty("StrictValidation"))
            {
                if (ac.IsQuery())
                {
                    return "" + this.strictValidation;
                }
                this.strictValidation = ac.GetBool();
            }
            else if (ac.IsProperty("KeyEncoding"))
            {
                if (ac.IsQuery())
                {
                    return "" + this.RetryCount;
                }
                // KeyEncoding shares its storage with SetKeyEncoding and GetError.
                this.RetryCount = ac.GetInt();
            }
            else if (ac.IsProperty("RawHeader") && ac.IsQuery())
            {
                return "" + this.OutputSink.Header.ToString();
            }
            else
            {
                return base.ApplyConfigProperty(ac);
            }
            // Returned after any successful set.
            return "";
        }

        /// <summary>
        /// Resets the per-operation fields. It keeps Depth, Flags, ItemCount, strictValidation,
        /// RetryCount, the two close flags and the stream handlers, so configured settings and
        /// supplied streams outlive Reset.
        /// </summary>
        private void ResetState()
        {
            this.OutputSink.Clear();
            this.state.Source.Clear();
            this.state.Target.Clear();
            this.inputPath.Clear();
            this.outputPath.Clear();
            this.key.Clear();
            this.state.Buffer.Clear();
            this.state.Decoder.Clear();
            this.overwrite = false;
            this.state.IsReading = false;
            this.state.IsWriting = false;
            this.certificate = null;
            this.state.Position = 0;
            base.StartTicks = 0;
            this.contentEncryptionAlgorithm = 0;
            this.encryptionAlgorithm = 0;
        }

        /// <summary>
        /// Prepares state.ReadHandler and state.WriteHandler for one operation and records which of
        /// them this class must close. IsReading and IsWriting end up true for streams opened here,
        /// and for supplied streams whose close setting is on.
        /// </summary>
        private void OpenStreams()
        {
            base.StartTicks = 0;
            this.state.Position = 0;
            // The existence check runs before any stream is opened, so a refused overwrite leaves
            // nothing open.
            bool ajgh = this.state.WriteHandler == null && this.outputPath.GetLength() > 0 && this.overwrite == false && SignatureCryptoHelper.IsWellFormed(this.outputPath.ToText());
            if (ajgh)
            {
                throw new OpmlException(107, "OutputFile already exists and Overwrite is False.");
            }
            this.state.IsWriting = false;
            this.state.IsReading = false;
            // When no input stream is supplied, the input is opened here, so it is always closed
            // afterwards.
            ajgh = !(this.state.ReadHandler == null);
            if (!ajgh)
            {
                this.state.IsReading = true;
                ajgh = this.inputPath.GetLength() > 0;
                if (ajgh)
                {
                    try
                    {
                        // A missing input file becomes error 305. Other exceptions from opening
                        // the file pass through unchanged.
                        this.state.ReadHandler = new FileStreamReader(this.inputPath.ToText());
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new OpmlException(305, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex));
                    }
                }
                else
                {
                    // With neither a path nor a stream, the input is the byte array currently held
                    // in state.Source.
                    this.state.ReadHandler = new ByteStream2(this.state.Source.ToArray());
                }
            }
            else
            {
                this.state.IsReading = this.IsClosed;
            }
            try
            {
                // Position records the input length. An IOException while reading the length
                // leaves -1 instead of failing the operation.
                this.state.Position = this.state.ReadHandler.ReadLength();
            }
            catch (IOException)
            {
                this.state.Position = -1;
            }
            // Output gets the same treatment as input: a supplied stream wins, then a file path,
            // then an in-memory buffer.
            ajgh = !(this.state.WriteHandler == null);
            if (!ajgh)
            {
                this.state.IsWriting = true;
                ajgh = this.outputPath.GetLength() > 0;
                if (ajgh)
                {
                    try
                    {
                        this.state.WriteHandler = new FileOutputStream(this.outputPath.ToText());
                    }
                    catch (FileNotFoundException ex3)
                    {
                        // The input is already open at this point, so it is closed before the
                        // error is raised. That way a failed output open never leaks the input
                        // stream.
                        this.CloseStreams();
                        throw new OpmlException(306, "An I/O exception has occurred: " + OpmlException.GetErrorText(ex3));
                    }
                    catch
                    {
                        this.CloseStreams();
                        throw;
                    }
                }
                else
                {
                    // Output with neither a path nor a stream goes to a StreamBuffer, and
                    // CloseStreams later moves its contents into state.Target.
                    this.state.WriteHandler = new StreamBuffer();
                }
            }
            else
            {
                this.state.IsWriting = this.closeOutputStream;
            }
        }

        /// <summary>
        /// Closes only the handlers flagged for closing and sets them to null. An IOException
        /// during any close is reported under RecordWriteErrorCode.
        /// </summary>
        private void CloseStreams()
        {
            try
            {
                bool ajgh = this.state.IsReading && this.state.ReadHandler != null;
                if (ajgh)
                {
                    this.state.ReadHandler.Close();
                    this.state.ReadHandler = null;
                }
                ajgh = this.state.IsWriting && this.state.WriteHandler != null;
                if (ajgh)
                {
                    ajgh = !((object)this.state.WriteHandler is StreamBuffer);
                    if (!ajgh)
                    {
                        // The in-memory output is copied into state.Target before Close, so
                        // GetSecondaryHeader can return it afterwards.
                        this.state.Target.SetData(((StreamBuffer)(object)this.state.WriteHandler).ToBytes());
                    }
                    this.state.WriteHandler.Close();
                    this.state.WriteHandler = null;
                }
            }
            catch (IOException)
            {
                throw new OpmlException(RecordWriteErrorCode, "Error writing data.");
            }
        }

        /// <summary>
        /// Checks the prerequisites of the chosen algorithm before OpenStreams, so a missing input
        /// fails without creating the output file. It then encrypts and writes the token, and
        /// always closes the streams.
        /// </summary>
        private void EncryptCore()
        {
            // RSA and ECDH need a certificate (110).
            bool ajgh = !this.OutputSink.Header.UsesRsa() && !this.OutputSink.Header.UsesEcdh() || this.HasCertificate();
            if (!ajgh)
            {
                throw new OpmlException(110, "Certificate (or RecipientCert) must be set for the selected algorithm.");
            }
            // Direct and both AES key-wrap algorithms need non-empty key bytes (109).
            ajgh = !this.OutputSink.Header.UsesDirectKey() && !this.OutputSink.Header.UsesAesGcmKeyWrap() && !this.OutputSink.Header.UsesAesKeyWrap() || this.key.GetLength() > 0;
            if (!ajgh)
            {
                throw new OpmlException(109, "Key must be set for the selected algorithm.");
            }
            // PBES2 needs a non-empty password in state.Buffer (108).
            ajgh = !this.OutputSink.Header.UsesPbes2() || this.state.Buffer.GetLength() > 0;
            if (!ajgh)
            {
                throw new OpmlException(108, "KeyPassword must be set for the selected algorithm.");
            }
            this.OpenStreams();
            try
            {
                this.EncryptContent(this.OutputSink);
                this.WriteCompact(this.OutputSink);
            }
            finally
            {
                this.CloseStreams();
            }
        }

        /// <summary>
        /// Reads the entire input as token text, parses it into OutputSink, decrypts it and writes
        /// the plaintext to the output. The streams are closed even when a step throws.
        /// </summary>
        private void DecryptCore()
        {
            this.OpenStreams();
            try
            {
                ByteBuffer3 xbT = new ByteBuffer3();
                // The whole input is buffered in memory before parsing begins.
                TokenUtilities.CopyStreamTo(this.state.ReadHandler, xbT);
                this.ParseToken(xbT.ToText(), this.OutputSink);
                this.DecryptContent(this.OutputSink);
            }
            finally
            {
                this.CloseStreams();
            }
        }

        /// <summary>
        /// Same as DecryptCore but stops after parsing. The output stream is still opened and
        /// closed, but nothing is written to it.
        /// </summary>
        private void ParseCore()
        {
            this.OpenStreams();
            try
            {
                ByteBuffer3 xbT = new ByteBuffer3();
                TokenUtilities.CopyStreamTo(this.state.ReadHandler, xbT);
                this.ParseToken(xbT.ToText(), this.OutputSink);
            }
            finally
            {
                this.CloseStreams();
            }
        }

        /// <summary>
        /// Reads the whole plaintext, merges custom header parameters, then chooses the first
        /// matching branch in this order: RSA, direct, AES key wrap or AES-GCM key wrap, PBES2,
        /// ECDH. If no branch matches it throws 104.
        /// </summary>
        private void EncryptContent(BufferSet ac)
        {
            ByteBuffer3 xbT = new ByteBuffer3();
            TokenUtilities.CopyStreamTo(this.state.ReadHandler, xbT);
            // Custom parameters are merged before the branch runs, so they are part of the header
            // the branch completes.
            this.OutputSink.Header.AddParameters(this.state.Decoder);
            bool ajgh = ac.Header.UsesRsa();
            if (ajgh)
            {
                EncryptRsa(this.certificate, xbT.ToArray(), ac);
                return;
            }
            ajgh = ac.Header.UsesDirectKey();
            if (ajgh)
            {
                ByteBuffer4 xbg = new ByteBuffer4();
                // The raw key is re-encoded according to KeyEncoding (RetryCount) before use.
                // Decryption does the same, so both directions see identical key bytes.
                SignatureCryptoHelper.EncodeBuffer(this.key, this.RetryCount, xbg);
                EncryptDirect(xbg.ToArray(), xbT.ToArray(), ac);
                return;
            }
            ajgh = ac.Header.UsesAesKeyWrap() || ac.Header.UsesAesGcmKeyWrap();
            if (ajgh)
            {
                ByteBuffer4 xbg2 = new ByteBuffer4();
                SignatureCryptoHelper.EncodeBuffer(this.key, this.RetryCount, xbg2);
                EncryptAesKeyWrap(xbg2.ToArray(), xbT.ToArray(), ac);
                return;
            }
            ajgh = ac.Header.UsesPbes2();
            if (ajgh)
            {
                // The count must be in the header before EncryptPbes2, which reads p2c from the
                // header when it derives the wrapping key.
                ac.Header.SetPbes2Count(this.state.Flags);
                EncryptPbes2(this.state.Buffer.ToText(), this.state.ItemCount, xbT.ToArray(), ac);
                return;
            }
            ajgh = ac.Header.UsesEcdh();
            if (ajgh)
            {
                EncryptEcdh(this.certificate, xbT.ToArray(), ac);
                return;
            }
            throw new OpmlException(104, "Unsupported EncryptionAlgorithm.");
        }

        /// <summary>
        /// Optionally checks the token's algorithms against the configured ones, then chooses a
        /// branch from the parsed header in the same order as EncryptContent. It writes the
        /// recovered plaintext to the output stream.
        /// </summary>
        private void DecryptContent(BufferSet ac)
        {
            object obj = null;
            bool ajgh = this.strictValidation;
            if (ajgh)
            {
                // Compares the header against the values the algorithm setters stored. After Reset
                // both stored values are 0, so a token whose header algorithm is not 0 fails here
                // with 115 unless the setters are called again.
                ajgh = (ac.Header.GetAlgorithm() != this.encryptionAlgorithm);
                if (ajgh)
                {
                    throw new OpmlException(115, "Error decrypting: Invalid EncryptionAlgorithm.");
                }
                ajgh = (ac.Header.GetContentEncryption() != this.contentEncryptionAlgorithm);
                if (ajgh)
                {
                    throw new OpmlException(115, "Error decrypting: Invalid ContentEncryptionAlgorithm.");
                }
            }
            ajgh = ac.Header.UsesRsa();
            if (ajgh)
            {
                obj = DecryptRsa(this.certificate, ac);
            }
            else
            {
                ajgh = ac.Header.UsesDirectKey();
                if (ajgh)
                {
                    ByteBuffer4 xbg = new ByteBuffer4();
                    SignatureCryptoHelper.EncodeBuffer(this.key, this.RetryCount, xbg);
                    obj = DecryptDirect(xbg.ToArray(), ac);
                }
                else
                {
                    ajgh = ac.Header.UsesAesKeyWrap() || ac.Header.UsesAesGcmKeyWrap();
                    if (ajgh)
                    {
                        ByteBuffer4 xbg2 = new ByteBuffer4();
                        SignatureCryptoHelper.EncodeBuffer(this.key, this.RetryCount, xbg2);
                        obj = DecryptAesKeyWrap(xbg2.ToArray(), ac);
                    }
                    else
                    {
                        ajgh = ac.Header.UsesPbes2();
                        if (ajgh)
                        {
                            obj = DecryptPbes2(this.state.Buffer.ToText(), ac);
                            // The token's iteration count replaces the configured PBES2 count, so
                            // a later query of PBES2Count reports the value this token used.
                            this.state.Flags = ac.Header.GetPbes2Count();
                        }
                        else
                        {
                            ajgh = ac.Header.UsesEcdh();
                            if (ajgh)
                            {
                                obj = DecryptEcdh(this.certificate, ac);
                            }
                            else
                            {
                                throw new OpmlException(104, "Unsupported EncryptionAlgorithm.");
                            }
                        }
                    }
                }
            }
            try
            {
                // Writes only when the branch returned a byte array. An IOException from the
                // output becomes error 112.
                ajgh = !(obj as byte[] == null);
                if (ajgh)
                {
                    this.state.WriteHandler.WriteRange(obj as byte[], 0, (obj as byte[]).Length);
                }
            }
            catch (IOException ex)
            {
                throw new OpmlException((Exception)ex, 112, "Error writing data.");
            }
        }

        /// <summary>
        /// Writes the token as header.encryptedKey.iv.ciphertext.tag. An empty key, IV or tag
        /// leaves its part empty, but all four dots are always written. For example, a token with
        /// no encrypted key starts "header..".
        /// </summary>
        private void WriteCompact(BufferSet ac)
        {
            ByteBuffer3 xbT = new ByteBuffer3();
            // Only Depth 0 is supported; any other serialization method throws 116 before anything
            // is written.
            bool ajgh = this.state.Depth == 0;
            if (ajgh)
            {
                // The header copies its own encoded form, so header parameters are serialized
                // there rather than here.
                ac.Header.CopyTo(xbT);
                xbT.AppendChar('.');
                ajgh = ac.Key.GetLength() > 0;
                if (ajgh)
                {
                    SignatureCryptoHelper.EncodeWithCipher(ac.Key.ToArray(), 0, ac.Key.GetLength(), xbT);
                }
                xbT.AppendChar('.');
                ajgh = ac.Iv.GetLength() > 0;
                if (ajgh)
                {
                    SignatureCryptoHelper.EncodeWithCipher(ac.Iv.ToArray(), 0, ac.Iv.GetLength(), xbT);
                }
                xbT.AppendChar('.');
                SignatureCryptoHelper.EncodeWithCipher(ac.Payload.ToArray(), 0, ac.Payload.GetLength(), xbT);
                xbT.AppendChar('.');
                ajgh = ac.Tag.GetLength() > 0;
                if (ajgh)
                {
                    SignatureCryptoHelper.EncodeWithCipher(ac.Tag.ToArray(), 0, ac.Tag.GetLength(), xbT);
                }
            }
            else
            {
                throw new OpmlException(116, "JSON Serialization is not supported.");
            }
            try
            {
                this.state.WriteHandler.WriteRange(xbT.ToArray(), 0, xbT.GetLength());
            }
            catch (IOException ex)
            {
                throw new OpmlException((Exception)ex, 112, "Error writing data.");
            }
        }

        /// <summary>
        /// Splits the token text on its separators. Exactly five parts are read as compact
        /// serialization: the protected header and the four binary parts are decoded into
        /// OutputSink. After that, the critical-parameter check runs.
        /// </summary>
        private void ParseToken(string ac, BufferSet ad)
        {
            // Empty or missing text fails early with 116, before any part of OutputSink is
            // cleared.
            bool ajgh = this.GetLength(ac) <= 0;
            if (ajgh)
            {
                throw new OpmlException(116, "No data to parse.");
            }
            StringList parts = new StringList();
            TokenUtilities.SplitInto(ac, parts);
            // Exactly five parts counts as compact. For example, a three-part input falls through
            // to the JSON path and fails there.
            ajgh = parts.GetCount() == 5;
            if (ajgh)
            {
                this.state.Depth = 0;
                this.ParseProtectedHeader(parts.GetItem(0), ad.Header);
                ad.Key.Clear();
                SignatureCryptoHelper.DecodeStringToBuffer(parts.GetItem(1), ad.Key);
                ad.Iv.Clear();
                SignatureCryptoHelper.DecodeStringToBuffer(parts.GetItem(2), ad.Iv);
                ad.Payload.Clear();
                SignatureCryptoHelper.DecodeStringToBuffer(parts.GetItem(3), ad.Payload);
                ad.Tag.Clear();
                SignatureCryptoHelper.DecodeStringToBuffer(parts.GetItem(4), ad.Tag);
            }
            else
            {
                // Any other part count is loaded as JSON. Text that cannot be loaded throws 101;
                // text that loads sets Depth to 1 and then throws 116, because JSON input is not
                // processed further.
                JsonStreamWriter ab = new JsonStreamWriter(this, this);
                ab.SetContent(ac);
                ab.SetWriting(true);
                try
                {
                    ab.LoadSourceFile();
                }
                catch (OpmlException)
                {
                    throw new OpmlException(101, "Invalid JSON serialized JWE value.");
                }
                this.state.Depth = 1;
                throw new OpmlException(116, "JSON deserialize is not supported.");
            }
            // Runs after all header fields are set. Any critical parameter that the header reports
            // as unsupported throws 111.
            ajgh = !ad.Header.AreCriticalParamsSupported();
            if (ajgh)
            {
                throw new OpmlException(111, "A header parameter defined as critical is not present.");
            }
        }

        /// <summary>
        /// Decodes the protected-header segment and walks its JSON members in order. Each member is
        /// recorded in state.Decoder, reported to Sink, and then stored in a typed header field or
        /// as an extra parameter. The walk stops at the first unsupported alg or enc.
        /// </summary>
        private void ParseProtectedHeader(string ac, HeaderBlock ad)
        {
            ByteBuffer3 xbT = new ByteBuffer3();
            // Clears the parameter list and the header first, so nothing from an earlier token or
            // from custom parameters carries into this one.
            this.state.Decoder.Clear();
            ad.Clear();
            // The undecoded segment is kept as the raw header, and the RawHeader query returns it.
            ad.SetRawHeader(ac);
            SignatureCryptoHelper.DecodeStringToBuffer(ac, xbT);
            int num = 1;
            ByteBuffer3 xbT2 = new ByteBuffer3();
            ByteBuffer3 xbT3 = new ByteBuffer3();
            JsonStreamWriter cbN = new JsonStreamWriter(null, new object());
            cbN.SetContent(xbT.ToText());
            cbN.SetWriting(true);
            cbN.SetIndentation(1);
            cbN.SetAutoFlush(true);
            cbN.LoadSourceFile();
            // The first member is addressed as "/json/[1]". Later members use a path relative to
            // the current member, built below with the next index.
            xbT2.SetText("/json/[1]");
            bool ajgh = cbN.IsKnownName(xbT2.ToText());
            while (true)
            {
                bool ajgh2 = !ajgh;
                if (ajgh2)
                {
                    break;
                }
                ByteBuffer3 xbT4 = new ByteBuffer3();
                // The three reads give the member's name, its value and its nesting level, in that
                // order.
                xbT4.SetText(cbN.GetError());
                object obj = cbN.GetLastError();
                int ajg = cbN.GetNestingLevel();
                // Every member is recorded and reported before its name is matched, including
                // members that then cause an unsupported-algorithm error.
                JoseHeaderBase.AddHeaderParameter(this.state.Decoder, xbT4.ToText(), obj as string, ajg);
                this.CompareIgnoreCaseLimited(xbT4.ToText(), obj as string, ajg);
                ajgh = xbT4.EqualsText("alg");
                if (ajgh)
                {
                    ad.SetAlgorithmName(obj as string);
                    // The name is stored before the support check, so the header holds the
                    // rejected value when 104 is thrown.
                    ajgh = ad.IsAlgorithmUnsupported();
                    if (ajgh)
                    {
                        ByteBuffer3 xbT5 = new ByteBuffer3();
                        xbT5.AppendText("Unsupported JWE key encryption algorithm ");
                        xbT5.AppendText((string)obj);
                        throw new OpmlException(104, xbT5.ToText());
                    }
                }
                else
                {
                    ajgh = xbT4.EqualsText("enc");
                    if (ajgh)
                    {
                        ad.SetEncryptionName(obj as string);
                        ajgh = ad.IsEncryptionUnsupported();
                        if (ajgh)
                        {
                            ByteBuffer3 xbT6 = new ByteBuffer3();
                            xbT6.AppendText("Unsupported JWE ContentEncryptionAlgorithm.");
                            xbT6.AppendText(obj as string);
                            throw new OpmlException(103, xbT6.ToText());
                        }
                    }
                    else
                    {
                        ajgh = xbT4.EqualsText("zip");
                        if (ajgh)
                        {
                            ad.SetCompression(obj as string);
                        }
                        else
                        {
                            ajgh = xbT4.EqualsText("cty");
                            if (ajgh)
                            {
                                ad.SetContentType(obj as string);
                            }
                            else
                            {
                                ajgh = xbT4.EqualsText("crit");
                                if (ajgh)
                                {
                                    ad.SetCritical(obj as string);
                                }
                                else
                                {
                                    ajgh = xbT4.EqualsText("jwk");
                                    if (ajgh)
                                    {
                                        ad.SetJwk(obj as string);
                                    }
                                    else
                                    {
                                        ajgh = xbT4.EqualsText("jku");
                                        if (ajgh)
                                        {
                                            ad.SetJku(obj as string);
                                        }
                                        else
                                        {
                                            ajgh = xbT4.EqualsText("kid");
                                            if (ajgh)
                                            {
                                                ad.SetKeyId(obj as string);
                                            }
                                            else
                                            {
                                                ajgh = xbT4.EqualsText("typ");
                                                if (ajgh)
                                                {
                                                    ad.SetType(obj as string);
                                                }
                                                else
                                                {
                                                    ajgh = xbT4.EqualsText("x5c");
                                                    if (ajgh)
                                                    {
                                                        ad.SetX5c(obj as string);
                                                    }
                                                    else
                                                    {
                                                        ajgh = xbT4.EqualsText("x5t");
                                                        if (ajgh)
                                                        {
                                                            ad.SetX5t(obj as string);
                                                        }
                                                        else
                                                        {
                                                            ajgh = xbT4.EqualsText("x5t#S256");
                                                            if (ajgh)
                                                            {
                                                                ad.SetX5tS256(obj as string);
                                                            }
                                                            else
                                                            {
                                                                ajgh = xbT4.EqualsText("x5u");
                                                                if (ajgh)
                                                                {
                                                                    ad.SetX5u(obj as string);
                                                                }
                                                                else
                                                                {
                                                                    ajgh = xbT4.EqualsText("p2s");
                                                                    if (ajgh)
                                                                    {
                                                                        xbT3.Clear();
                                                                        // Binary members such as p2s, iv, tag, apu and apv
                                                                        // are decoded into the shared xbT3, which is cleared
                                                                        // before each use, and then copied into the header
                                                                        // as byte arrays.
                                                                        SignatureCryptoHelper.DecodeStringToBuffer(obj as string, xbT3);
                                                                        ad.SetPbes2Salt(xbT3.ToArray());
                                                                    }
                                                                    else
                                                                    {
                                                                        ajgh = xbT4.EqualsText("p2c");
                                                                        if (ajgh)
                                                                        {
                                                                            // Convert.ToInt32 returns 0 for a null value and
                                                                            // throws on non-numeric text. A 0 count is later
                                                                            // rejected by DecryptPbes2.
                                                                            ad.SetPbes2Count(Convert.ToInt32(obj as string));
                                                                        }
                                                                        else
                                                                        {
                                                                            ajgh = xbT4.EqualsText("iv");
                                                                            if (ajgh)
                                                                            {
                                                                                xbT3.Clear();
                                                                                SignatureCryptoHelper.DecodeStringToBuffer(obj as string, xbT3);
                                                                                ad.SetIv(xbT3.ToArray());
                                                                            }
                                                                            else
                                                                            {
                                                                                ajgh = xbT4.EqualsText("tag");
                                                                                if (ajgh)
                                                                                {
                                                                                    xbT3.Clear();
                                                                                    SignatureCryptoHelper.DecodeStringToBuffer(obj as string, xbT3);
                                                                                    ad.SetTag(xbT3.ToArray());
                                                                                }
                                                                                else
                                                                                {
                                                                                    ajgh = xbT4.EqualsText("apu");
                                                                                    if (ajgh)
                                                                                    {
                                                                                        xbT3.Clear();
                                                                                        SignatureCryptoHelper.DecodeStringToBuffer(obj as string, xbT3);
                                                                                        ad.SetPartyUInfoBytes(xbT3.ToArray());
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        ajgh = xbT4.EqualsText("apv");
                                                                                        if (ajgh)
                                                                                        {
                                                                                            xbT3.Clear();
                                                                                            SignatureCryptoHelper.DecodeStringToBuffer(obj as string, xbT3);
                                                                                            ad.SetPartyVInfoBytes(xbT3.ToArray());
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            ajgh = xbT4.EqualsText("epk");
                                                                                            if (ajgh)
                                                                                            {
                                                                                                // The ephemeral key is an object member, so the
                                                                                                // header reads it straight from the parser rather
                                                                                                // than from the string value.
                                                                                                ad.ReadEphemeralKey(cbN);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // Any name not matched above is kept as a generic
                                                                                                // header parameter with its nesting level.
                                                                                                ad.AddParameter(xbT4.ToText(), obj as string, ajg);
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Advances to the next member by index. For example, after member 1 the path
                // becomes "../[2]"; the loop ends when the parser does not recognise the path.
                num++;
                xbT2.SetText("../[");
                xbT2.AppendNumber(num);
                xbT2.AppendChar(']');
                ajgh = cbN.IsKnownName(xbT2.ToText());
            }
            // After all members are read, the key id and algorithm name are reported together
            // through the claim callback.
            this.CompareNormalized(ad.GetKeyId(), ad.GetAlgorithmName());
        }

        /// <summary>
        /// Maps a compression number to its header name. 0 gives an empty name, so no zip value is
        /// written; 1 gives "DEF". Any other number throws 102.
        /// </summary>
        private string CompressionToName(int ac)
        {
            bool ajgh = ac == 0;
            string result;
            if (ajgh)
            {
                result = "";
            }
            else
            {
                ajgh = ac == 1;
                if (ajgh)
                {
                    result = "DEF";
                }
                else
                {
                    throw new OpmlException(102, "Unsupported compression algorithm.");
                }
            }
            return result;
        }

        /// <summary>
        /// The inverse of CompressionToName. A missing or empty name gives 0, "DEF" gives 1, and
        /// any other name throws 102.
        /// </summary>
        private int CompressionFromName(string ac)
        {
            ByteBuffer3 xbT = new ByteBuffer3();
            xbT.SetText(ac);
            bool ajgh = xbT.GetLength() <= 0;
            int result;
            if (ajgh)
            {
                result = 0;
            }
            else
            {
                ajgh = xbT.EqualsText("DEF");
                if (ajgh)
                {
                    result = 1;
                }
                else
                {
                    throw new OpmlException(102, "Unsupported compression algorithm.");
                }
            }
            return result;
        }

        private bool HasCertificate()
        {
            return this.certificate != null;
        }

        /// <summary>
        /// Sets the RSA padding on the processor from the algorithm number. 0 turns OAEP off; 1
        /// turns it on with encoding 0 and SHA1; 2 turns it on with encoding 2 and SHA256. Any
        /// other number throws 104. Detached mode is switched off in every accepted case.
        /// </summary>
        private static void ConfigureRsa(CmsProcessor ac, int ad)
        {
            bool ajgh = ad == 0;
            if (ajgh)
            {
                ac.SetUseOaep(false);
            }
            else
            {
                ajgh = ad == 1;
                if (ajgh)
                {
                    ac.SetUseOaep(true);
                    ac.SetEncoding(0);
                    ac.SetHashAlgorithm("SHA1");
                }
                else
                {
                    ajgh = ad == 2;
                    if (ajgh)
                    {
                        ac.SetUseOaep(true);
                        ac.SetEncoding(2);
                        ac.SetHashAlgorithm("SHA256");
                    }
                    else
                    {
                        throw new OpmlException(104, "Invalid EncryptionAlgorithm.");
                    }
                }
            }
            ac.SetDetached(false);
        }

        /// <summary>
        /// Creates content-key bytes of the header's key length and passes them to the CMS
        /// processor together with the recipient certificate. The processor's result is stored as
        /// the encrypted key, and the same content-key bytes then encrypt the plaintext.
        /// </summary>
        private static void EncryptRsa(CertificateHolder ac, byte[] ad, BufferSet af)
        {
            ByteBuffer3 xbT = new ByteBuffer3();
            SignatureCryptoHelper.AppendInt(xbT, af.Header.GetKeyLength());
            CmsProcessor xil = new CmsProcessor(null, new object());
            xil.SetRecipientCertificate(ac);
            // Padding depends on the header algorithm number. An unrecognised number throws 104
            // before any key is processed.
            JweWriter.ConfigureRsa(xil, af.Header.GetAlgorithm());
            xil.SetContent(xbT.ToArray());
            xil.Decrypt();
            af.Key.SetData(xil.GetError());
            ContentCipher xlV = new ContentCipher();
            xlV.Encrypt(xbT.ToArray(), ad, af);
        }

        /// <summary>
        /// Recovers the content key from the encrypted-key part with the certificate, then decrypts
        /// the content with it.
        /// </summary>
        private static byte[] DecryptRsa(CertificateHolder ac, BufferSet ad)
        {
            ByteBuffer3 xbT = new ByteBuffer3();
            int num = ad.Header.GetAlgorithm();
            CmsProcessor xil = new CmsProcessor(null, new object());
            xil.SetSigningCertificate(ac);
            JweWriter.ConfigureRsa(xil, num);
            xil.SetContent(ad.Key.ToArray());
            try
            {
                xil.Encrypt();
                xbT.SetData(xil.GetError());
            }
            catch (OpmlException ex)
            {
                // For algorithm 0 a failure is swallowed, and the code below supplies a key of the
                // header's length instead. For algorithms 1 and 2 the error propagates.
                bool ajgh = num != 0;
                if (ajgh)
                {
                    throw ex;
                }
            }
            // Only when algorithm 0 produced no key bytes does ContentCipher.Decrypt receive
            // helper-filled bytes of the header's key length.
            bool ajgh2 = num == 0 && xbT.GetLength() == 0;
            if (ajgh2)
            {
                SignatureCryptoHelper.AppendInt(xbT, ad.Header.GetKeyLength());
            }
            ContentCipher xlV = new ContentCipher();
            return xlV.Decrypt(xbT.ToArray(), ad);
        }

        /// <summary>
        /// Derives key bytes from the two EC keys and the header. The first argument is the locally
        /// held key pair and the second the peer's key. AlgorithmId, PartyUInfo and PartyVInfo are
        /// each prefixed with their 4-byte big-endian length, the key length in bits goes in
        /// SuppPubInfo, and the processor's output is cut to that length.
        /// </summary>
        private static void DeriveEcdhKey(EcKeyMaterial ac, EcKeyMaterial ad, BufferSet af, ByteBuffer3 aj)
        {
            int num = 0;
            ByteBuffer3 xbT = new ByteBuffer3();
            int num2 = af.Header.GetAlgorithm();
            // For algorithm 7 the output length is the header's content-key length and the enc
            // name is hashed in. For 8, 9 and 10 the length is 16, 24 or 32 bytes and the alg name
            // is used. Any other algorithm leaves the length at 0.
            bool ajgh = num2 == 7;
            if (ajgh)
            {
                num = af.Header.GetKeyLength();
                xbT.SetText(af.Header.GetEncryptionName());
            }
            else
            {
                ajgh = num2 == 8;
                if (ajgh)
                {
                    num = 16;
                }
                else
                {
                    ajgh = num2 == 9;
                    if (ajgh)
                    {
                        num = 24;
                    }
                    else
                    {
                        ajgh = num2 == 10;
                        if (ajgh)
                        {
                            num = 32;
                        }
                    }
                }
                xbT.SetText(af.Header.GetAlgorithmName());
            }
            ByteBuffer4 xbg = new ByteBuffer4();
            byte[] array = new byte[4];
            // The AlgorithmId field is a length prefix followed by the name bytes. For example, a
            // six-byte name gives the prefix 00 00 00 06.
            JweWriter.WriteUInt32BigEndian((uint)xbT.GetLength(), array, 0);
            xbg.Append(array);
            xbg.Append(xbT.ToArray(), xbT.GetLength());
            // The casts assume the header returns byte arrays for both party values; array2.Length
            // and array3.Length are read without a null check.
            byte[] array2 = (byte[])af.Header.GetPartyUInfoBytes();
            byte[] array3 = (byte[])af.Header.GetPartyVInfoBytes();
            ByteBuffer4 xbg2 = new ByteBuffer4();
            array = new byte[4];
            JweWriter.WriteUInt32BigEndian((uint)array2.Length, array, 0);
            xbg2.Append(array);
            xbg2.Append(array2);
            ByteBuffer4 xbg3 = new ByteBuffer4();
            JweWriter.WriteUInt32BigEndian((uint)array3.Length, array, 0);
            xbg3.Append(array);
            xbg3.Append(array3);
            byte[] array4 = new byte[4];
            // The length is written in bits. For example, 16 bytes gives 128, stored as 00 00 00
            // 80.
            JweWriter.WriteUInt32BigEndian((uint)(num * 8), array4, 0);
            SecureMessageProcessor xlh = new SecureMessageProcessor(null, new object());
            xlh.SetAlgorithmIdData(xbg.ToArray());
            xlh.SetPartyUInfoData(xbg2.ToArray());
            xlh.SetPartyVInfoData(xbg3.ToArray());
            xlh.SetSuppPubInfoData(array4);
            xlh.SetSuppPrivInfoData(null);
            xlh.SetOperationMode(13);
            xlh.SetKeyStore(ac);
            xlh.SetRecipientKeyStore(ad);
            xlh.WrapKey();
            byte[] array5 = xlh.GetOutputBuffer();
            // Keeps only the first num bytes of the processor output as the derived key.
            aj.SetData(array5, num);
        }

        /// <summary>
        /// Extracts EC key material from the certificate. Any helper failure is reported as 110.
        /// When the second argument is false, key material that reports itself empty is also
        /// rejected with 110.
        /// </summary>
        private static EcKeyMaterial LoadEcKey(CertificateHolder ac, bool ad)
        {
            EcKeyMaterial result = null;
            try
            {
                result = TokenUtilities.CreatePayload(ac);
            }
            catch (OpmlException)
            {
                throw new OpmlException(110, "Missing or invalid certificate.");
            }
            bool ajgh = ad || !result.IsEmpty();
            if (!ajgh)
            {
                throw new OpmlException(110, "Certificate must have private key.");
            }
            return result;
        }

        /// <summary>
        /// Generates an ephemeral key pair on the recipient's curve and derives a shared key from
        /// it and the recipient key. The derived key is then used either as the content key or to
        /// wrap a new one, and the ephemeral key goes into the header as epk.
        /// </summary>
        private static void EncryptEcdh(CertificateHolder ac, byte[] ad, BufferSet af)
        {
            EcKeyMaterial xlN = LoadEcKey(ac, true);
            SecureMessageProcessor xlh = new SecureMessageProcessor(null, new object());
            xlh.SetCurveIndex(xlN.GetCurveSize());
            xlh.GenerateKeyPair();
            EcKeyMaterial t = xlh.GetKeyStore();
            EcKeyMaterial xlN2 = new EcKeyMaterial();
            // The ephemeral key is copied before derivation, and that copy becomes the header's
            // epk.
            xlN2.CopyFrom(t);
            ByteBuffer3 xbT = new ByteBuffer3();
            JweWriter.DeriveEcdhKey(t, xlN, af, xbT);
            ByteBuffer3 xbT2 = new ByteBuffer3();
            // For algorithm 7 the derived key is the content key itself, and the encrypted-key
            // part is cleared, so the compact token has an empty second part.
            bool ajgh = af.Header.GetAlgorithm() == 7;
            if (ajgh)
            {
                xbT2.SetFrom(xbT);
                af.Key.Clear();
            }
            else
            {
                ByteBuffer3 xbT3 = new ByteBuffer3();
                // The other ECDH algorithms create a content key of the header's length and wrap
                // it with the derived key. Any wrap failure becomes 114.
                SignatureCryptoHelper.AppendInt(xbT2, af.Header.GetKeyLength());
                xbT3.SetFrom(xbT);
                AesKeyWrap clo = new AesKeyWrap();
                byte[] array;
                try
                {
                    array = clo.Wrap(xbT3.ToArray(), xbT2.ToArray(), 0, xbT2.GetLength());
                }
                catch (Exception ex)
                {
                    throw new OpmlException(ex, 114, "Error encrypting: Failed to wrap AES key");
                }
                af.Key.SetData(array);
            }
            af.Header.SetEphemeralKey(xlN2);
            ContentCipher xlV = new ContentCipher();
            xlV.Encrypt(xbT2.ToArray(), ad, af);
        }

        /// <summary>
        /// Takes the sender's ephemeral key from the header and the private key from the
        /// certificate, checks that both use the same curve, and derives the shared key the same
        /// way encryption did. It then uses that key directly or to unwrap the encrypted key.
        /// </summary>
        private static byte[] DecryptEcdh(CertificateHolder ac, BufferSet ad)
        {
            EcKeyMaterial xlN = ad.Header.GetEphemeralKey() as EcKeyMaterial;
            bool ajgh = xlN.HasData();
            if (ajgh)
            {
                throw new OpmlException(115, "Error decrypting: The \"epk\" header parameter is not present.");
            }
            ByteBuffer3 xbT = new ByteBuffer3();
            EcKeyMaterial xlN2 = JweWriter.LoadEcKey(ac, false);
            // A curve-size mismatch between the certificate and epk throws 110 before any
            // derivation.
            ajgh = xlN2.GetCurveSize() != xlN.GetCurveSize();
            if (ajgh)
            {
                throw new OpmlException(110, "Invalid certificate.");
            }
            JweWriter.DeriveEcdhKey(xlN2, xlN, ad, xbT);
            ByteBuffer3 xbT2 = new ByteBuffer3();
            ajgh = ad.Header.GetAlgorithm() == 7;
            if (ajgh)
            {
                // Algorithm 7 uses the derived bytes as the content key, and the encrypted-key
                // part is not read.
                xbT2.SetFrom(xbT);
            }
            else
            {
                AesKeyWrap clo = new AesKeyWrap();
                try
                {
                    xbT2.SetData(clo.Unwrap(xbT.ToArray(), ad.Key.ToArray(), 0, ad.Key.GetLength()));
                }
                catch (Exception ex)
                {
                    throw new OpmlException(ex, 115, "Error decrypting: Failed to unwrap AES key.");
                }
            }
            ContentCipher xlV = new ContentCipher();
            return xlV.Decrypt(xbT2.ToArray(), ad);
        }

        /// <summary>
        /// The prepared key bytes are used directly as the content key, with no wrapping, and the
        /// encrypted-key part stays empty.
        /// </summary>
        private static void EncryptDirect(byte[] ac, byte[] ad, BufferSet af)
        {
            ContentCipher xlV = new ContentCipher();
            xlV.Encrypt(ac, ad, af);
        }

        private static byte[] DecryptDirect(byte[] ac, BufferSet ad)
        {
            ContentCipher xlV = new ContentCipher();
            return xlV.Decrypt(ac, ad);
        }

        /// <summary>
        /// Checks the wrapping key size, creates a content key of the header's length, and wraps it
        /// either with AES-GCM, which also records an IV and tag in the header, or with AES key
        /// wrap. The same content key then encrypts the plaintext.
        /// </summary>
        private static void EncryptAesKeyWrap(byte[] ac, byte[] ad, BufferSet af)
        {
            ByteBuffer3 xbT = new ByteBuffer3();
            JweWriter.ValidateKeySize(ac, af);
            SignatureCryptoHelper.AppendInt(xbT, af.Header.GetKeyLength());
            bool ajgh = af.Header.UsesAesGcmKeyWrap();
            if (ajgh)
            {
                ByteBuffer3 xbT2 = new ByteBuffer3();
                // The GCM key wrap gets a fresh 12-byte IV from the helper.
                SignatureCryptoHelper.AppendInt(xbT2, 12);
                PlainStream xlo = new PlainStream(null, new object());
                xlo.SetCipherMode(6);
                xlo.SetKey(ac);
                xlo.SetResult(xbT2.ToArray());
                xlo.SetAdditionalAuthData(null);
                // Asks for a 128-bit authentication tag. The IV and tag go into the header, and
                // the wrapped content key becomes the encrypted-key part.
                xlo.SetAuthTagLength(128);
                xlo.SetKeyMaterial(xbT.ToArray());
                xlo.EncryptStream();
                af.Header.SetIv(xbT2.ToArray());
                af.Header.SetTag(xlo.GetAuthTag());
                af.Key.SetData(xlo.GetIvBytes());
            }
            else
            {
                AesKeyWrap clo = new AesKeyWrap();
                try
                {
                    af.Key.SetData(clo.Wrap(ac, xbT.ToArray(), 0, xbT.GetLength()));
                }
                catch (Exception ex)
                {
                    throw new OpmlException(ex, 114, "Error encrypting: Failed to wrap AES key");
                }
            }
            ContentCipher xlV = new ContentCipher();
            xlV.Encrypt(xbT.ToArray(), ad, af);
        }

        /// <summary>
        /// Checks the wrapping key size, unwraps the encrypted-key part with either AES-GCM (using
        /// the header's IV and tag) or AES key wrap, and then decrypts the content with the
        /// recovered key.
        /// </summary>
        private static byte[] DecryptAesKeyWrap(byte[] ac, BufferSet ad)
        {
            JweWriter.ValidateKeySize(ac, ad);
            ByteBuffer3 xbT = new ByteBuffer3();
            bool ajgh = ad.Header.UsesAesGcmKeyWrap();
            if (ajgh)
            {
                object array = ad.Header.GetIv();
                // A missing or empty IV throws 105 before any cryptographic work.
                ajgh = (!(array is byte[]) || (array as byte[]).Length == 0);
                if (ajgh)
                {
                    throw new OpmlException(105, "Error decrypting: The IV header is not present.");
                }
                // The second value required here is the one whose absence the message reports as
                // the tag. It too must be a non-empty byte array.
                object array2 = ad.Header.GetPassword();
                ajgh = (!(array2 is byte[]) || (array2 as byte[]).Length == 0);
                if (ajgh)
                {
                    throw new OpmlException(105, "Error decrypting: The tag header is not present.");
                }
                PlainStream xlo = new PlainStream(null, new object());
                xlo.SetCipherMode(6);
                xlo.SetKey(ac);
                xlo.SetResult(array as byte[]);
                xlo.SetAuthTag(array2 as byte[]);
                xlo.SetAdditionalAuthData(null);
                xlo.SetAuthTagLength(128);
                xlo.SetKeyMaterial(ad.Key.ToArray());
                try
                {
                    xlo.DecryptStream();
                    xbT.SetData(xlo.GetIvBytes());
                }
                catch (OpmlException ex)
                {
                    ByteBuffer3 xbT2 = new ByteBuffer3();
                    xbT2.AppendText("Error decrypting: ");
                    xbT2.AppendText(OpmlException.GetErrorText(ex));
                    throw new OpmlException(115, xbT2.ToText());
                }
            }
            else
            {
                AesKeyWrap clo = new AesKeyWrap();
                try
                {
                    xbT.SetData(clo.Unwrap(ac, ad.Key.ToArray(), 0, ad.Key.GetLength()));
                }
                catch (Exception ex2)
                {
                    throw new OpmlException(ex2, 115, "Error decrypting: Failed to unwrap AES key.");
                }
            }
            ContentCipher xlV = new ContentCipher();
            return xlV.Decrypt(xbT.ToArray(), ad);
        }

        /// <summary>
        /// Requires the key length in bytes to match the algorithm. Algorithms 3 and 11 need 16
        /// bytes and 4 and 12 need 24; every other algorithm needs 32. For example, a 24-byte key
        /// with algorithm 3 throws 106, as does a null key.
        /// </summary>
        private static void ValidateKeySize(byte[] ac, BufferSet ad)
        {
            int num = ad.Header.GetAlgorithm();
            int num2;
            bool ajgh = num == 3 || num == 11;
            if (ajgh)
            {
                num2 = 128;
            }
            else
            {
                ajgh = (num == 4 || num == 12);
                if (ajgh)
                {
                    num2 = 192;
                }
                else
                {
                    num2 = 256;
                }
            }
            ajgh = (ac != null && ac.Length == num2 / 8);
            if (!ajgh)
            {
                throw new OpmlException(106, "Invalid key size.");
            }
        }

        /// <summary>
        /// Creates a salt of the configured length, derives the wrapping key from the password,
        /// salt and the header's p2c, and stores the salt as p2s. It then wraps a new content key
        /// of the header's length with AES key wrap and encrypts the plaintext with it.
        /// </summary>
        private static void EncryptPbes2(string ac, int ad, byte[] af, BufferSet aj)
        {
            ByteBuffer3 xbT = new ByteBuffer3();
            ByteBuffer3 xbT2 = new ByteBuffer3();
            ByteBuffer3 xbT3 = new ByteBuffer3();
            SignatureCryptoHelper.AppendInt(xbT, ad);
            JweWriter.DerivePbes2Key(ac, xbT.ToArray(), aj.Header.GetPbes2Count(), aj, xbT2);
            // The salt goes into the header after derivation. Derivation receives the salt bytes
            // directly, so the order does not change the derived key.
            aj.Header.SetPbes2Salt(xbT.ToArray());
            SignatureCryptoHelper.AppendInt(xbT3, aj.Header.GetKeyLength());
            AesKeyWrap clo = new AesKeyWrap();
            try
            {
                aj.Key.SetData(clo.Wrap(xbT2.ToArray(), xbT3.ToArray(), 0, xbT3.GetLength()));
            }
            catch (Exception ex)
            {
                throw new OpmlException(ex, 114, "Error encrypting: Failed to wrap key with AESKeyWrap.");
            }
            ContentCipher xlV = new ContentCipher();
            xlV.Encrypt(xbT3.ToArray(), af, aj);
        }

        /// <summary>
        /// Checks p2c and p2s from the parsed header, derives the wrapping key from the password,
        /// unwraps the encrypted-key part and decrypts the content with the recovered key.
        /// </summary>
        private static byte[] DecryptPbes2(string ac, BufferSet ad)
        {
            int num = ad.Header.GetPbes2Count();
            bool ajgh = num <= 0;
            if (ajgh)
            {
                throw new OpmlException(105, "Error decrypting: The p2c header is not present.");
            }
            // Together with the check above, this accepts counts from 1 to MaxPbes2Count, so a
            // token cannot demand an unbounded number of iterations.
            if (num > MaxPbes2Count)
            {
                throw new OpmlException(105, "Error decrypting: The p2c header is too large.");
            }
            object array = ad.Header.GetPbes2Salt();
            ajgh = (!(array is byte[]) || (array as byte[]).Length == 0);
            if (ajgh)
            {
                throw new OpmlException(105, "Error decrypting: The p2s header is not present.");
            }
            ByteBuffer3 xbT = new ByteBuffer3();
            JweWriter.DerivePbes2Key(ac, array as byte[], num, ad, xbT);
            AesKeyWrap clo = new AesKeyWrap();
            byte[] array2;
            try
            {
                array2 = clo.Unwrap(xbT.ToArray(), ad.Key.ToArray(), 0, ad.Key.GetLength());
            }
            catch (Exception ex)
            {
                throw new OpmlException(ex, 115, "Error decrypting: Failed to unwrap key with AESKeyWrap");
            }
            ContentCipher xlV = new ContentCipher();
            return xlV.Decrypt(array2, ad);
        }

        /// <summary>
        /// Runs PBKDF2 over the password's UTF-8 bytes. The salt input is the algorithm name's
        /// UTF-8 bytes, a zero byte, then the raw salt. The HMAC and the length value come from the
        /// algorithm number.
        /// </summary>
        private static void DerivePbes2Key(string ac, byte[] ad, int af, BufferSet aj, ByteBuffer3 an)
        {
            ByteBuffer3 xbT = new ByteBuffer3();
            object obj = aj.Header.GetAlgorithmName();
            // The algorithm name and the zero separator come before the salt, so the same password
            // and salt give different keys under different algorithm names.
            xbT.AppendData(BufferHelper.GetUtf8Bytes((string)obj));
            xbT.AppendByte(0);
            xbT.AppendData(ad, ad.Length);
            int num = aj.Header.GetAlgorithm();
            string str;
            int num3;
            // Algorithm 14 selects HMAC-SHA256 with length 128, 15 selects HMAC-SHA384 with 192,
            // and every other number selects HMAC-SHA512 with 256.
            bool ajgh = num == 14;
            if (ajgh)
            {
                str = "hmacsha256";
                num3 = 128;
            }
            else
            {
                ajgh = num == 15;
                if (ajgh)
                {
                    str = "hmacsha384";
                    num3 = 192;
                }
                else
                {
                    str = "hmacsha512";
                    num3 = 256;
                }
            }
            byte[] array = BufferHelper.GetUtf8Bytes(ac);
            try
            {
                Pbkdf2KeyDerivation obj2 = new Pbkdf2KeyDerivation();
                object obj3 = CryptoHelper.CreateKeyedHashAlgorithm(str);
                // A CryptographicException from PBKDF2 becomes 114 with an encryption message.
                // Decryption uses the same method, so it gets the same message.
                an.SetData(obj2.Pbkdf2((System.Security.Cryptography.KeyedHashAlgorithm)obj3, array, xbT.ToArray(), af, num3));
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new OpmlException(ex, 114, "Error encrypting: Failed to generate password with PBKDF2");
            }
        }

        /// <summary>
        /// Writes the value into four bytes starting at the given offset, most significant byte
        /// first. For example, 300 becomes 00 00 01 2C. The array must have room for four bytes
        /// from the offset.
        /// </summary>
        private static void WriteUInt32BigEndian(uint ac, byte[] ad, int af)
        {
            ad[af] = (byte)(ac >> 24 & 255U);
            ad[af + 1] = (byte)(ac >> 16 & 255U);
            ad[af + 2] = (byte)(ac >> 8 & 255U);
            ad[af + 3] = (byte)(ac & 255U);
        }

        /// <summary>
        /// Passes the error code and message on to Sink, or does nothing when no sink was given.
        /// </summary>
        public override void OnErrorReported(int ac, string ad)
        {
            bool ajgh = this.Sink != null;
            if (ajgh)
            {
                this.Sink.OnError(ac, ad);
            }
        }

        /// <summary>
        /// Despite the name, this only forwards the two strings to Sink.OnClaim.
        /// ParseProtectedHeader calls it with the key id and the algorithm name.
        /// </summary>
        public void CompareNormalized(string ac, string ad)
        {
            bool ajgh = this.Sink != null;
            if (ajgh)
            {
                this.Sink.OnClaim(ac, ad);
            }
        }

        /// <summary>
        /// Despite the name, this only forwards a header parameter's name, value and level to
        /// Sink.OnHeaderParam, once for each member ParseProtectedHeader reads.
        /// </summary>
        public void CompareIgnoreCaseLimited(string ac, string ad, int af)
        {
            bool ajgh = this.Sink != null;
            if (ajgh)
            {
                this.Sink.OnHeaderParam(ac, ad, af);
            }
        }


    }
}
