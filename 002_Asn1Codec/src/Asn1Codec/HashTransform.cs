/*
 * Computes a plain digest or an HMAC over input data, choosing the algorithm by an integer id held
 * in context.Position. SelectAlgorithm builds the algorithm object and sets context.Depth, which
 * then works as a state: 0 is a plain hash ready, 1 an HMAC waiting for its key, 2 an HMAC keyed,
 * 3 an HMAC finished, and 4 a plain hash finished. HashStream opens the input, which is a supplied
 * StreamAdapter, a file named by outputText or the bytes in rawBuffer. It feeds the input in
 * chunks to TransformBlock and ends with an empty final block that adds the digest to
 * context.Context. IsSecurityBypassed returns that result, re-encoded according to IsClosed, and
 * progress and errors go to an optional listener.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed class HashTransform : SessionBase
    {
        public const int Sha1 = 0;
        public const int Sha224 = 1;
        public const int Sha256 = 2;
        public const int Sha384 = 3;
        public const int Sha512 = 4;
        public const int Md2 = 5;
        public const int Md4 = 6;
        public const int Md5 = 7;
        public const int Ripemd160 = 8;
        public const int Md5Sha1 = 9;
        public const int HmacMd5 = 10;
        public const int HmacSha1 = 11;
        public const int HmacSha224 = 12;
        public const int HmacSha256 = 13;
        public const int HmacSha384 = 14;
        public const int HmacSha512 = 15;
        public const int HmacRipemd160 = 16;
        public const int Sha3_224 = 17;
        public const int Sha3_256 = 18;
        public const int Sha3_384 = 19;
        public const int Sha3_512 = 20;
        public const int Sha512_224 = 21;
        public const int Sha512_256 = 22;
        /// <summary>
        /// These state constants mirror the context.Depth values, but the methods below compare
        /// Depth with the literals 0 to 4.
        /// </summary>
        private const int StateHash = 0;
        private const int StateHmac = 1;
        private const int StateHmacKeyed = 2;
        private const int StateHmacDone = 3;
        private const int StateHashDone = 4;
        private const int OptionOne = 1;
        private const int OptionTwo = 2;
        /// <summary>
        /// Plain-hash object for ids 0 to 9 and 17 to 22. HMAC ids leave it as it was and use
        /// context.hasher instead.
        /// </summary>
        protected internal HashAlgorithm hashAlgorithm;
        protected internal IProgressListener2 progressListener;
        protected internal StreamAdapter dataStream;
        /// <summary>
        /// When no stream has been set, OpenInput uses this buffer's text as the path of the file
        /// to hash.
        /// </summary>
        protected internal ByteBuffer3 outputText;
        /// <summary>
        /// Bytes to hash when neither a stream nor a file path is set. AppendRaw fills it and
        /// IsRunningOnMono returns it.
        /// </summary>
        protected internal ByteBuffer4 rawBuffer;
        /// <summary>
        /// Bytes read so far in the current HashStream run. UpdateProgress turns this count into a
        /// percentage of context.Length.
        /// </summary>
        private long bytesProcessed;
        /// <summary>
        /// True when CloseInput must close dataStream. It is set for streams opened here, and taken
        /// from context.IsReady for a caller's stream.
        /// </summary>
        private bool closeStream;
        /// <summary>
        /// Shared state: Position is the algorithm id, Depth the hashing state, Context the result
        /// bytes, hasher the HMAC object and Length the input size. IsReady is the
        /// close-after-processing setting, and IsClosed selects the re-encoding in
        /// IsSecurityBypassed.
        /// </summary>
        private DefaultCodeBuilder.HashState context;

        public HashTransform(object listener, object parent)
            : base(parent)
        {
            this.context = new DefaultCodeBuilder.HashState();
            this.progressListener = (IProgressListener2)null;
            this.dataStream = (StreamAdapter)null;
            this.outputText = new ByteBuffer3();
            this.rawBuffer = new ByteBuffer4();
            object obj1 = new ByteBuffer3();
            this.context.Context = obj1 as ByteBuffer3;
            this.WriteHandler = new ByteBuffer3();
            this.closeStream = false;
            // IsReady backs CloseInputStreamAfterProcessing, so by default a caller's stream is
            // closed once HashStream finishes.
            this.context.IsReady = true;
            // A listener that does not implement IProgressListener2 is ignored, and progress and
            // error notifications are then dropped.
            if (listener is IProgressListener2)
                this.progressListener = (IProgressListener2)listener;
            // Initialize selects SHA-256 and resets the buffers and state. ProcessedCount is set
            // to 1 after it, and this is the value SetVersion receives for SHA-3 ids until
            // SHA3Version is configured.
            this.Initialize();
            this.ProcessedCount = 1;
        }

        public byte[] IsRunningOnMono()
        {
            return this.rawBuffer.i();
        }

        public void AppendRaw(byte[] data)
        {
            this.rawBuffer.d(data);
        }

        public string IsWindowsPlatform()
        {
            return this.outputText.o();
        }

        public void SetOutputText(string value)
        {
            this.outputText.x(value);
        }

        public byte[] IsSecurityBypassed()
        {
            // sizeMismatch is true when context.Context.Q() differs from the hash size in bytes.
            // For SHA-256 that size is 256 / 8 = 32.
            bool sizeMismatch = this.context.Context.Q() != this.ThrowPendingErrors() / 8;
            // The copy is the source and context.Context the target of the re-encoding. If
            // IsClosed and sizeMismatch are both true, the copy is made but neither branch runs,
            // and the bytes are returned unchanged.
            if (this.context.IsClosed || sizeMismatch)
            {
                ByteBuffer3 copy = new ByteBuffer3();
                copy.S(this.context.Context.r(), this.context.Context.Q());
                // IsClosed is set and the length matches the digest size, so the copied digest
                // goes through AppendBase64 into context.Context.
                if (this.context.IsClosed && !sizeMismatch)
                {
                    this.context.Context.l();
                    SignatureCryptoHelper.AppendBase64(copy.r(), copy.Q(), this.context.Context);
                }
                else if (!this.context.IsClosed && sizeMismatch)
                {
                    // IsClosed is not set and the length differs from the digest size, so the
                    // copy's string form is passed to AppendEncodedString instead.
                    this.context.Context.l();
                    SignatureCryptoHelper.AppendEncodedString(copy.o(), this.context.Context);
                }
            }

            return this.context.Context.r();
        }

        public void SetAlgorithmId(int value)
        {
            // SelectAlgorithm resets Depth to 0 or 1 for the new id, which drops any keyed or
            // finished state. An unknown id throws code 101 after Position has already been
            // stored.
            this.context.Position = value;
            this.SelectAlgorithm();
        }

        public int GetSyncRoot()
        {
            return this.context.Position;
        }

        public void AppendOutput(byte[] data)
        {
            // These bytes become the HMAC key in the first TransformBlock call made while Depth is
            // 1. GetTimeout2 returns them.
            this.WriteHandler.F(data);
        }

        public byte[] GetTimeout2()
        {
            return this.WriteHandler.r();
        }

        public void SetFinishedFlag(bool value)
        {
            this.context.IsClosed = value;
        }

        public bool GetError()
        {
            return this.context.IsClosed;
        }

        /// <summary>
        /// Returns the length of the hash value in bits
        /// </summary>
        public int ThrowPendingErrors()
        {
            int result;
            // Depth 0 and 4 are the plain-hash states. Depth 1 to 3 belong to HMAC, whose size
            // comes from context.hasher.
            if (this.context.Depth == 0 || this.context.Depth == 4)
                result = CryptoHelper.GetHashSize(this.hashAlgorithm);
            else
                result = CryptoHelper.GetHashSize((HashAlgorithm)this.context.hasher);

            return result;
        }

        public void HashStream()
        {
            // Input is read in 262144-byte (256 KiB) chunks, and each chunk with data is passed to
            // TransformBlock as a non-final block.
            byte[] buffer = new byte[262144];
            int read = 0;
            this.context.Context.l();
            this.OpenInput();
            try
            {
                do
                {
                    read = this.dataStream.Read(buffer);
                    if (read > 0)
                        this.TransformBlock(BufferHelper.F(buffer, 0, read), false);
                    // UpdateProgress ignores counts of zero or less, so the read that ends the
                    // loop reports nothing.
                    this.UpdateProgress((long)read);
                }
                while (read > 0);

                // A final call with no bytes completes the digest and moves Depth to 3 or 4.
                this.TransformBlock(SessionBase.EmptyBytes, true);
            }
            catch (IOException ex)
            {
                // I/O failures while reading surface as OpmlException code 104. The finally block
                // still closes a stream this instance owns.
                throw new OpmlException(104, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 31, '&'));
            }
            finally
            {
                this.CloseInput();
            }
        }

        public byte[] TransformBlock(byte[] data, bool isFinal)
        {
            int length = data.Length;
            this.context.Context.l();
            try
            {
                // A finished state is reinitialized first, so a second run starts a fresh digest.
                // Depth 4 returns to 0, and Depth 3 returns to 1, which makes the HMAC key apply
                // again below.
                if (this.context.Depth == 4)
                {
                    HashDigestField.InitializeHash<HashAlgorithm>(this.hashAlgorithm, 644, '\u02D9');
                    this.context.Depth = 0;
                }
                else if (this.context.Depth == 3)
                {
                    HashDigestField.InitializeHash<HashAlgorithm>(this.context.hasher, 131, '\u00DE');
                    this.context.Depth = 1;
                }
            }
            catch (CryptographicException ex)
            {
                throw new OpmlException(ex);
            }

            // The HMAC key is taken from WriteHandler on the first block after selection or
            // reinitialization, so AppendOutput must come before hashing starts. Depth 2 marks the
            // key as applied.
            if (this.context.Depth == 1)
            {
                try
                {
                    CryptoHelper.SetHmacKey(this.context.hasher, this.WriteHandler.r());
                }
                catch (CryptographicException ex)
                {
                    throw new OpmlException(ex);
                }

                this.context.Depth = 2;
            }
            else if (this.context.Depth == 0)
            {
                // Ids 17 to 20 are the SHA-3 variants. The algorithm is cast to KeccakBase and
                // given ProcessedCount, the SHA3Version setting, on every block hashed in state 0.
                if (this.context.Position <= Sha3_512 && this.context.Position >= Sha3_224)
                    ((KeccakBase)(object)this.hashAlgorithm).SetVersion(this.ProcessedCount);
            }

            // The final call digests the data and adds the hash value to context.Context. HMAC
            // then ends in Depth 3 and plain hashing in Depth 4.
            if (isFinal)
            {
                try
                {
                    if (this.context.Depth == 2)
                    {
                        MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(this.context.hasher, data, 0, length, 277, 359);
                        this.context.Context.F(CryptoHelper.GetHashValue(this.context.hasher));
                        this.context.Depth = 3;
                    }
                    else
                    {
                        MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(this.hashAlgorithm, data, 0, length, 42, 88);
                        this.context.Context.F(CryptoHelper.GetHashValue(this.hashAlgorithm));
                        this.context.Depth = 4;
                    }
                }
                catch (Exception ex)
                {
                    throw new OpmlException(0, OpmlException.GetErrorText(ex));
                }
            }
            else
            {
                try
                {
                    // hash the data
                    if (this.context.Depth == 2)
                    {
                        // Non-final blocks update the running digest. A new output array of the
                        // block's length is allocated for every call.
                        CacheEntry4.TransformBlocks<HashAlgorithm>(this.context.hasher, data, 0, length, new byte[length], 0, '\u03F1', 898);
                    }
                    else
                    {
                        CacheEntry4.TransformBlocks<HashAlgorithm>(this.hashAlgorithm, data, 0, length, new byte[length], 0, '\u018D', 510);
                    }
                }
                catch (Exception ex)
                {
                    throw new OpmlException(0, OpmlException.GetErrorText(ex));
                }
            }

            // For a non-final block the digest has not been added yet, so this returns
            // context.Context without it.
            return this.context.Context.r();
        }

        public void Reset()
        {
            // Initialize overwrites Position with 2, so Reset goes back to SHA-256. Any id set
            // through SetAlgorithmId must be set again afterwards.
            this.Initialize();
        }

        public void SetDataStream(StreamAdapter stream)
        {
            // A stream set here is used instead of the file path or raw bytes. Whether it is
            // closed after hashing follows IsReady.
            this.dataStream = stream;
        }

        protected internal override string ApplyConfigProperty(IConfigReader reader)
        {
            // HashSize answers only when reader.i() is also true. Otherwise the later names are
            // tried, and a name that matches none of them goes to the base class.
            if (reader.r("HashSize") && reader.i())
            {
                return ColumnVisitor.ConcatToString<object, object>("", (object)this.ThrowPendingErrors(), SessionBase.ReadErrorCode, 337);
            }
            else if (reader.r("SHA3Version"))
            {
                if (reader.i())
                {
                    return ColumnVisitor.ConcatToString<object, object>("", (object)this.ProcessedCount, 390, 458);
                }
                else
                {
                    // A new SHA3Version takes effect at the next TransformBlock, where it is
                    // passed to SetVersion.
                    this.ProcessedCount = reader.c();
                }
            }
            else if (reader.r("CloseInputStreamAfterProcessing"))
            {
                if (reader.i())
                {
                    return ColumnVisitor.ConcatToString<object, object>("", (object)this.context.IsReady, HmacSha224, 64);
                }
                else
                {
                    this.context.IsReady = reader.a();
                }
            }
            else if (reader.r("UseFIPSCompliantAPI"))
            {
                if (reader.i())
                {
                    return base.ApplyConfigProperty(reader);
                }
                else if (SessionBase.FipsCompliant != reader.a())
                {
                    base.ApplyConfigProperty(reader);
                    this.SelectAlgorithm();
                }
            }
            else
            {
                return base.ApplyConfigProperty(reader);
            }

            return "";
        }

        protected internal void Initialize()
        {
            // Id 2 is Sha256, the default algorithm.
            this.context.Position = 2;
            try
            {
                this.SelectAlgorithm();
                // An HMAC selection leaves hashAlgorithm untouched and a plain selection leaves
                // hasher untouched. Either one may therefore still be null, and each is only
                // initialized when present.
                if (this.hashAlgorithm != null)
                {
                    HashDigestField.InitializeHash<HashAlgorithm>(this.hashAlgorithm, 120, '%');
                }

                if (this.context.hasher != null)
                {
                    HashDigestField.InitializeHash<HashAlgorithm>(this.context.hasher, 727, '\u028A');
                }
            }
            catch (CryptographicException)
            {
                // A CryptographicException while creating or initializing the algorithm becomes
                // code 101.
                throw new OpmlException(101, "Initialization error");
            }

            // Initialize all variables
            this.WriteHandler.l();
            this.rawBuffer.e();
            this.outputText.l();
            this.context.Context.l();
            // CloseInput closes only a stream flagged by closeStream. A caller's stream with
            // IsReady false stays open and referenced.
            this.CloseInput();
            this.context.Length = 0L;
            this.bytesProcessed = 0L;
            // Depth 0 matches id 2. IsClosed true selects the AppendBase64 branch in
            // IsSecurityBypassed when the digest length is exact.
            this.context.Depth = 0;
            this.context.IsClosed = true;
        }

        protected internal void SelectAlgorithm()
        {
            try
            {
                // Each case matches a public id constant, for example 21 is Sha512_224 and 16 is
                // HmacRipemd160. Plain hashes set Depth 0 and HMACs set Depth 1.
                switch (this.context.Position)
                {
                    case 0:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("sha1");
                            this.context.Depth = 0;
                        }

                        break;
                    case 1:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("sha224");
                            this.context.Depth = 0;
                        }

                        break;
                    case 2:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("sha256");
                            this.context.Depth = 0;
                        }

                        break;
                    case 3:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("sha384");
                            this.context.Depth = 0;
                        }

                        break;
                    case 4:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("sha512");
                            this.context.Depth = 0;
                        }

                        break;
                    case 21:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512/224");
                            this.context.Depth = 0;
                        }

                        break;
                    case 22:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512/256");
                            this.context.Depth = 0;
                        }

                        break;
                    case 5:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("md2");
                            this.context.Depth = 0;
                        }

                        break;
                    case 6:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("md4");
                            this.context.Depth = 0;
                        }

                        break;
                    case 7:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("md5");
                            this.context.Depth = 0;
                        }

                        break;
                    case 8:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("ripemd160");
                            this.context.Depth = 0;
                        }

                        break;
                    case 9:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("md5sha1");
                            this.context.Depth = 0;
                        }

                        break;
                    case 10:
                        {
                            this.context.hasher = CryptoHelper.CreateKeyedHashAlgorithm("hmacmd5");
                            this.context.Depth = 1;
                        }

                        break;
                    case 16:
                        {
                            this.context.hasher = CryptoHelper.CreateKeyedHashAlgorithm("hmacripemd160");
                            this.context.Depth = 1;
                        }

                        break;
                    case 11:
                        {
                            this.context.hasher = CryptoHelper.CreateKeyedHashAlgorithm("hmacsha1");
                            this.context.Depth = 1;
                        }

                        break;
                    case 13:
                        {
                            this.context.hasher = CryptoHelper.CreateKeyedHashAlgorithm("hmacsha256");
                            this.context.Depth = 1;
                        }

                        break;
                    case 14:
                        {
                            this.context.hasher = CryptoHelper.CreateKeyedHashAlgorithm("hmacsha384");
                            this.context.Depth = 1;
                        }

                        break;
                    case 15:
                        {
                            this.context.hasher = CryptoHelper.CreateKeyedHashAlgorithm("hmacsha512");
                            this.context.Depth = 1;
                        }

                        break;
                    case 12:
                        {
                            this.context.hasher = CryptoHelper.CreateKeyedHashAlgorithm("hmacsha224");
                            this.context.Depth = 1;
                        }

                        break;
                    case 17:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("sha3_224");
                            this.context.Depth = 0;
                        }

                        break;
                    case 18:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("sha3_256");
                            this.context.Depth = 0;
                        }

                        break;
                    case 19:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("sha3_384");
                            this.context.Depth = 0;
                        }

                        break;
                    case 20:
                        {
                            this.hashAlgorithm = CryptoHelper.CreateHashAlgorithm("sha3_512");
                            this.context.Depth = 0;
                        }

                        break;
                    default:
                        {
                            // An unknown id leaves Depth at 0 and throws code 101. The
                            // CryptographicException handler gives the same code when a named
                            // algorithm cannot be created.
                            this.context.Depth = 0;
                            throw new OpmlException(101, "Unsupported algorithm");
                        }
                }
            }
            catch (CryptographicException)
            {
                throw new OpmlException(101, "Unsupported algorithm");
            }
        }

        /// <summary>
        /// This routine opens the input stream.
        /// </summary>
        private void OpenInput()
        {
            // Both counters restart for every run, so progress percentages refer to this input
            // only.
            this.bytesProcessed = this.context.Length = 0L;
            this.closeStream = false;
            bool isFile = false;
            if (this.dataStream == null)
            {
                // A stream opened here is always closed by CloseInput afterwards.
                this.closeStream = true;
                // The outputText path takes priority over rawBuffer, and a missing file raises
                // code 305.
                if (this.outputText.Q() > 0)
                {
                    isFile = true;
                    try
                    {
                        this.dataStream = new FileStreamReader(this.outputText.o());
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new OpmlException(305, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("An I/O exception has occurred: ", OpmlException.GetErrorText(ex), 382, '\u0147'));
                    }
                }
                else
                {
                    this.dataStream = new ByteStream2(this.rawBuffer.i());
                }
            }
            else
            {
                // A caller's stream is closed afterwards only when IsReady
                // (CloseInputStreamAfterProcessing) is true.
                this.closeStream = this.context.IsReady;
            }

            // Get file size
            try
            {
                if (isFile)
                {
                    this.context.Length = SignatureCryptoHelper.GetStringLength(this.outputText.o());
                }
                else
                {
                    this.context.Length = this.dataStream.ReadLength();
                }
            }
            catch (IOException)
            {
                // An unknown size is stored as -1, and UpdateProgress then reports a percentage of
                // -1.
                this.context.Length = -1L;
            }
        }

        /// <summary>This routine closes the input stream.</summary>
        private void CloseInput()
        {
            try
            {
                if (this.closeStream && this.dataStream != null)
                {
                    this.dataStream.Close();
                    // Clearing the reference makes the next OpenInput open a new stream instead of
                    // reusing a closed one.
                    this.dataStream = null;
                }
            }
            catch (IOException)
            {
                throw new OpmlException(SessionBase.RecordWriteErrorCode, "Error writing data.");
            }
        }

        /// <summary>This routine updates the total amount of data read and reports the progress.</summary>
        public void UpdateProgress(long count)
        {
            if (count > 0L)
            {
                this.bytesProcessed += count;
                // The percentage stays -1 when context.Length is 0 or -1.
                int percent = -1;

                if (this.context.Length > 0L)
                {
                    // Example: 250 of 1000 bytes gives 250 * 100 / 1000 = 25. If more bytes arrive
                    // than Length announced, the value is capped at 100.
                    percent = (int)(this.bytesProcessed * 100L / this.context.Length);
                    if (percent > 100)
                        percent = 100;
                }

                this.NotifyProgress(this.bytesProcessed, percent);
            }
        }

        public override void OnErrorReported(int code, string message)
        {
            // Without a listener, errors are not reported anywhere.
            if (this.progressListener != null)
            {
                this.progressListener.OnError(code, message);
            }
        }

        public void NotifyProgress(long processed, int percent)
        {
            if (this.progressListener != null)
            {
                this.progressListener.OnProgress(processed, percent);
            }
        }

        internal sealed class HashState
        {
            internal PathNode inputBuffer;
            internal PathNode outputBuffer;
            internal PathNode keyBuffer;
            internal PathNode ivBuffer;
            internal string algorithmName;

            internal HashState()
            {
            }
        }
    }
}
