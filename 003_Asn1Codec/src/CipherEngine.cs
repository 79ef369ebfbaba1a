/*
 * Encrypts and decrypts data with a symmetric cipher chosen by a numeric algorithm id. It works
 * either as a one-shot stream job (Encrypt/Decrypt) or as an incremental byte API
 * (EncryptBytes/DecryptBytes). Both paths funnel into TransformData, which on the first call of a
 * run runs PrepareTransform to build the cipher, key, IV, AEAD data and ICryptoTransform. Later
 * calls feed more bytes through the same transform until a final call flushes it. State is shared
 * through instance buffers: the key, IV, pending input, staged output, auth tag and processState.
 * Any setter that touches input, key or IV drops the run back to StateNone so the next call
 * rebuilds the transform.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Engine that keeps cipher configuration, key material and per-run state between calls. It
    /// inherits algorithmId, cipherModeId, paddingModeId, processState and the other shared ids
    /// from BufferDefaults.
    /// </summary>
    internal class CipherEngine : BufferDefaults
    {
        /// <summary>
        /// Algorithm ids accepted by the constructor and SetAlgorithm. InitializeAlgorithm maps
        /// each one to a CryptoBridge algorithm name, and any other value raises error 101.
        /// </summary>
        public const int AesAlgorithm = 0;
        public const int BlowfishAlgorithm = 1;
        public const int Cast5Algorithm = 2;
        public const int DesAlgorithm = 3;
        public const int IdeaAlgorithm = 4;
        public const int Rc2Algorithm = 5;
        public const int Rc4Algorithm = 6;
        public const int CustomTeaAlgorithm = 7;
        public const int TripleDesAlgorithm = 8;
        public const int TwofishAlgorithm = 9;
        public const int RijndaelAlgorithm = 10;
        public const int ChaCha20Algorithm = 11;

        /// <summary>
        /// Cipher mode ids for SetCipherMode. ApplyCipherMode also accepts 5 (OFB), 6 (AES-GCM,
        /// leaves the mode untouched) and 7 (CFB). Ids 5 and 7 differ from 2 and 3 only in that
        /// PrepareTransform turns chaining off for them.
        /// </summary>
        public const int CipherModeCbc = 0;
        public const int CipherModeEcb = 1;
        public const int CipherModeOfb = 2;
        public const int CipherModeCfb = 3;
        public const int CipherModeCts = 4;

        public const int ConfigSlot0 = 0;
        public const int ConfigSlot1 = 1;
        public const int ConfigSlot2 = 2;
        public const int ConfigSlot3 = 3;
        public const int ConfigSlot4 = 4;
        public const int ConfigSlot5 = 5;
        public const int ConfigSlot6 = 6;
        public const int ConfigSlot7 = 7;

        protected internal const int StatusIdle = 0;
        protected internal const int StatusBusy = 1;
        protected internal const int StatusDone = 2;

        private const int FlagOff = 0;
        private const int FlagOn = 1;

        /// <summary>
        /// Values of processState, which TransformData uses to know whether a run is starting,
        /// still collecting a leading IV, or already streaming in one direction.
        /// </summary>
        private const int StateNone = 0;
        private const int StateReadingIv = 1;
        private const int StateEncrypting = 2;
        private const int StateDecrypting = 3;

        /// <summary>
        /// Iteration counts used when PasswordIterations is left at its -1 sentinel. Names
        /// containing HMAC get the larger count.
        /// </summary>
        private const int DefaultPasswordIterations = 10;
        private const int HmacPasswordIterations = 10000;

        /// <summary>
        /// The live cipher object. InitializeAlgorithm and SetTeaVariant replace it, and
        /// PrepareTransform may swap it for an AeadCipher before configuring mode, padding, key and
        /// IV.
        /// </summary>
        protected internal SymmetricAlgorithm SymmetricCipher;

        /// <summary>
        /// IV as supplied by the caller, or as derived from KeyPassword. It also collects the
        /// leading IV bytes read from ciphertext when IncludeIV is on.
        /// </summary>
        protected internal ByteBuffer2 InputBuffer;

        /// <summary>
        /// IV actually handed to the cipher for the current run. It is copied from InputBuffer, or
        /// filled with random bytes when encrypting without one.
        /// </summary>
        protected internal ByteBuffer2 OutputBuffer;

        /// <summary>
        /// Key bytes that PrepareTransform sets on the cipher. An empty buffer there raises error
        /// 102.
        /// </summary>
        private ByteBuffer2 keyBuffer;

        /// <summary>
        /// Bytes captured from the in-memory output stream when CloseStreams closes it.
        /// </summary>
        private ByteBuffer2 resultData;

        /// <summary>
        /// Password text that, when non-empty, makes PrepareTransform derive both key and IV and
        /// overwrite keyBuffer and InputBuffer.
        /// </summary>
        private ByteBuffer2 keyPassword;

        private BufferedStreamBase inputStream;

        private BufferedStreamBase outputStream;

        private ICryptoTransform cryptoTransform;

        /// <summary>
        /// Output gathered during one TransformData call. It is cleared at the start of every call
        /// and returned as that call's result.
        /// </summary>
        private ExtensionChecks outputStaging;

        /// <summary>
        /// Input length used for percentage progress. It is -1 when the length could not be read,
        /// which makes ReportProgress send -1 as the percentage.
        /// </summary>
        private long totalBytes;

        private long processedBytes;

        /// <summary>
        /// When true, ProcessStreams hex-encodes what it writes while encrypting and hex-decodes
        /// what it reads while decrypting.
        /// </summary>
        private bool hexEncoding;

        private int xteaAlgorithm;

        private ByteBuffer2 authTag;

        private ByteBuffer2 additionalAuthDataText;

        /// <summary>
        /// Key used by the last AES-GCM encryption. PrepareTransform compares against it to refuse
        /// a repeated key and IV pair.
        /// </summary>
        private ByteBuffer2 lastGcmKey;

        /// <summary>
        /// Whether CloseStreams may close inputStream in this run. OpenStreams sets it to true for
        /// streams it opened itself and to closeInputAfterProcessing for caller-supplied streams.
        /// </summary>
        private bool closeInput;

        private bool closeInputAfterProcessing;

        /// <summary>
        /// Requested block size in bits. Zero means the cipher's default, as GetBlockSize and
        /// HasCustomBlockSize treat it.
        /// </summary>
        private int blockSize;

        private ByteBuffer2 keyPasswordAlgorithm;

        private ByteBuffer2 keyPasswordSalt;

        /// <summary>
        /// When true, the auth tag is appended to ciphertext on encryption and expected at the end
        /// of ciphertext on decryption.
        /// </summary>
        private bool includeAuthTag;

        private RsaPublicParams.Settings settings;

        /// <summary>
        /// Creates every buffer first, then selects the algorithm, then ResetState applies
        /// defaults. ResetState runs after InitializeAlgorithm so the cipher exists, and its
        /// CloseStreams call finds both streams null. The listener is kept only if it implements
        /// ITimedSource, otherwise progress and messages are dropped. ivLength starts at 12, which
        /// GetIvSize uses only for ChaCha20.
        /// </summary>
        public CipherEngine(object listener, object owner, int algorithm) : base(owner)
        {
            settings = new RsaPublicParams.Settings();
            InputBuffer = new ByteBuffer2();
            OutputBuffer = new ByteBuffer2();
            keyBuffer = new ByteBuffer2();
            settings.InputData = new ByteBuffer2();
            resultData = new ByteBuffer2();
            settings.InputFile = new ByteBuffer2();
            settings.OutputFile = new ByteBuffer2();
            keyPassword = new ByteBuffer2();
            inputStream = null;
            outputStream = null;
            outputStaging = new ExtensionChecks();
            settings.Pending = new ExtensionChecks();
            settings.TeaAlgorithm = 0;
            additionalAuthData = new ByteBuffer2();
            authTag = new ByteBuffer2();
            additionalAuthDataText = new ByteBuffer2();
            settings.AuthTagText = new ByteBuffer2();
            lastGcmKey = new ByteBuffer2();
            settings.Listener = null;
            closeInput = false;
            settings.CloseOutput = false;
            closeInputAfterProcessing = true;
            settings.CloseOutputAfterProcessing = true;
            keyPasswordAlgorithm = new ByteBuffer2();
            keyPasswordSalt = new ByteBuffer2();
            if (listener is ITimedSource)
            {
                settings.Listener = (ITimedSource)listener;
            }
            algorithmId = algorithm;
            settings.IncludeIv = false;
            includeAuthTag = false;
            settings.Flag = false;
            chaChaAead = false;
            blockSize = 0;
            ivLength = 12;
            SetKeyPasswordAlgorithm("MD5");
            InitializeAlgorithm();
            ResetState();
            SetPaddingMode(0);
        }

        public byte[] ReadOutputBytes()
        {
            // Returns the caller or derived IV when one is set. Otherwise it returns OutputBuffer,
            // which after an encryption holds the IV actually used, including a randomly generated
            // one.
            if (InputBuffer.Length() > 0)
            {
                return InputBuffer.ToArray();
            }
            return OutputBuffer.ToArray();
        }

        public void WriteInputBytes(byte[] value)
        {
            // Resetting processState forces the next transform call to run PrepareTransform with
            // the new IV.
            ResetProcessState();
            InputBuffer.SetBytes(value);
        }

        public byte[] ReadIvBytes()
        {
            return keyBuffer.ToArray();
        }

        /// <summary>
        /// Writes keyBuffer, the buffer PrepareTransform installs as the cipher key, and restarts
        /// the run.
        /// </summary>
        public void WriteIvBytes(byte[] value)
        {
            ResetProcessState();
            keyBuffer.SetBytes(value);
        }

        public int GetPasswordIterations()
        {
            return settings.PasswordIterations;
        }

        public void SetPasswordIterations(int value)
        {
            // A value of -1 (set by ResetState) means PrepareTransform picks 10 or 10000
            // iterations from the hash name.
            settings.PasswordIterations = value;
        }

        public bool IsFlagSet()
        {
            return settings.Flag;
        }

        public void SetFlag(bool value)
        {
            settings.Flag = value;
        }

        public int GetCipherMode()
        {
            return cipherModeId;
        }

        public void SetCipherMode(int value)
        {
            cipherModeId = value;
        }

        public int GetPaddingMode()
        {
            return paddingModeId;
        }

        public void SetPaddingMode(int value)
        {
            paddingModeId = value;
        }

        public int GetBlockSize()
        {
            // Falls back to the cipher's default when no explicit size is set. For example,
            // blockSize 0 returns GetDefaultBlockSize(), while blockSize 256 returns 256.
            return blockSize == 0 ? GetDefaultBlockSize() : blockSize;
        }

        public void SetBlockSize(int value)
        {
            blockSize = value;
        }

        public void ApplyKeySize(int value)
        {
            PingRequest.ConfigureCipher<SymmetricAlgorithm>(SymmetricCipher, value, 895, '\u0328');
        }

        public int GetKeySize()
        {
            // CryptographicException from the bridge is rethrown as PgpException 108, so callers
            // see only the library's own error type.
            try
            {
                return CryptoBridge.GetBlockSize(SymmetricCipher);
            }
            catch (CryptographicException)
            {
                throw new PgpException(108, "Key size is not valid for this algorithm.");
            }
        }

        public void SetKeySize(int value)
        {
            try
            {
                CryptoBridge.SetFeedbackSize(SymmetricCipher, value);
            }
            catch (CryptographicException)
            {
                throw new PgpException(108, "Key size is not valid for this algorithm.");
            }
        }

        public byte[] GetKeyBytes()
        {
            return settings.InputData.ToArray();
        }

        /// <summary>
        /// Stores the bytes in settings.InputData. OpenStreams wraps that buffer in a
        /// MemoryBackedStream when no input stream or input file is set.
        /// </summary>
        public void SetKeyBytes(byte[] value)
        {
            ResetProcessState();
            settings.InputData.SetBytes(value);
        }

        public byte[] GetResultBytes()
        {
            return resultData.ToArray();
        }

        public string GetPasswordString()
        {
            return settings.InputFile.GetText();
        }

        public void SetPasswordString(string value)
        {
            // Stores the text in settings.InputFile, which OpenStreams opens as the file to read
            // and measures for progress.
            ResetProcessState();
            settings.InputFile.SetText(value);
        }

        public string GetSaltString()
        {
            return settings.OutputFile.GetText();
        }

        public void SetSaltString(string value)
        {
            // Stores the text in settings.OutputFile, which OpenStreams creates as the output file
            // and checks against the Overwrite setting.
            ResetProcessState();
            settings.OutputFile.SetText(value);
        }

        public void SetAlgorithm(int value)
        {
            algorithmId = value;
        }

        public int GetAlgorithm()
        {
            return algorithmId;
        }

        public bool GetProgressEnabled()
        {
            return hexEncoding;
        }

        public void SetProgressEnabled(bool value)
        {
            hexEncoding = value;
        }

        public bool GetOverwrite()
        {
            return settings.Overwrite;
        }

        public void SetOverwrite3(bool value)
        {
            // Read by OpenStreams. While false, an existing OutputFile aborts the run with error
            // 111 before any stream is opened.
            settings.Overwrite = value;
        }

        public bool GetStreamingFlag()
        {
            return settings.IncludeIv;
        }

        public void SetStreamingFlag(bool value)
        {
            // Sets settings.IncludeIv. When true, encryption writes the IV ahead of the ciphertext
            // and decryption reads the first IV-size bytes of input as the IV.
            settings.IncludeIv = value;
        }

        public bool GetAuthTagRequired()
        {
            return includeAuthTag;
        }

        public void SetAuthTagRequired(bool value)
        {
            includeAuthTag = value;
        }

        /// <summary>
        /// Length is in bits. TransformData divides it by 8 to know how many trailing bytes form
        /// the tag, so the default 128 means 16 bytes.
        /// </summary>
        public void SetAuthTagLength(int value)
        {
            authTagLength = value;
        }

        public int GetAuthTagLength()
        {
            return authTagLength;
        }

        public void SetKeyPassword(string value)
        {
            keyPassword.SetText(value);
        }

        public string GetKeyPassword()
        {
            return keyPassword.GetText();
        }

        public void SetTeaVariant(int value)
        {
            // The variant is stored first so InitializeAlgorithm can pass it back in. Values other
            // than 0, 1 and 2 leave SymmetricCipher unchanged.
            settings.TeaAlgorithm = value;
            try
            {
                if (settings.TeaAlgorithm == 0)
                {
                    SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("xxtea");
                }
                else if (settings.TeaAlgorithm == 1)
                {
                    SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("xtea");
                }
                else if (settings.TeaAlgorithm == 2)
                {
                    SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("tea");
                }
            }
            catch (CryptographicException ex)
            {
                throw new PgpException(101, AttributeCodec.ExtractErrorMessage<Exception>(ex, 377, 299));
            }
        }

        public int GetTeaVariant()
        {
            return settings.TeaAlgorithm;
        }

        public void SetTeaRounds(int value)
        {
            // The value is always stored. It is pushed to the cipher only for variants 1 and 2,
            // and ValidateSettings calls this again before each run so a cipher recreated since
            // then also receives it.
            teaRounds = value;
            if (settings.TeaAlgorithm == 2)
            {
                ((CbcCipher)(object)SymmetricCipher).SetEffectiveKeySize(teaRounds);
            }
            else if (settings.TeaAlgorithm == 1)
            {
                ((XteaCipher)(object)SymmetricCipher).SetRounds(teaRounds);
            }
        }

        public void SetInitialCounter(long value)
        {
            settings.InitialCounter = value;
        }

        public long GetInitialCounter()
        {
            return settings.InitialCounter;
        }

        public void SetKeyPasswordAlgorithm(string value)
        {
            keyPasswordAlgorithm.SetText(value);
        }

        public virtual void SetAuthTagBytes(byte[] value)
        {
            authTag.SetBytes(value);
        }

        public virtual byte[] GetAuthTagBytes()
        {
            return authTag.ToArray();
        }

        public void SetAuthTagHex(string value)
        {
            // The old tag is cleared first because DecodeHex appends into the target buffer.
            authTag.Clear();
            PemEncoder.DecodeHex(value, authTag);
        }

        public string GetAuthTagHex()
        {
            // Rebuilt from authTag on every call, so the text always reflects the current tag
            // bytes. With no tag it returns the text of the just-cleared buffer.
            settings.AuthTagText.Clear();
            if (authTag.Length() > 0)
            {
                PemEncoder.EncodeHex(authTag.ToArray(), authTag.Length(), settings.AuthTagText);
            }
            return settings.AuthTagText.GetText();
        }

        public void SetAdditionalAuthDataText(string value)
        {
            additionalAuthDataText.SetText(value);
        }

        public string GetAdditionalAuthDataText()
        {
            // Text is generated from the byte form only when no text is held, so text set by the
            // caller is returned as given.
            if (additionalAuthDataText.Length() <= 0 && additionalAuthData.Length() > 0)
            {
                PemEncoder.EncodeHex(additionalAuthData.ToArray(), additionalAuthData.Length(), additionalAuthDataText);
            }
            return additionalAuthDataText.GetText();
        }

        public void SetAdditionalAuthDataBytes(byte[] value)
        {
            // Clearing the text matters: PrepareTransform decodes non-empty text into
            // additionalAuthData, which would overwrite the bytes set here.
            additionalAuthDataText.Clear();
            additionalAuthData.SetBytes(value);
        }

        public byte[] GetAdditionalAuthDataBytes()
        {
            return additionalAuthData.ToArray();
        }

        public bool GetAeadEnabled()
        {
            return chaChaAead;
        }

        public void SetAeadEnabled(bool value)
        {
            chaChaAead = value;
        }

        public bool GetCloseInputAfterProcessing()
        {
            return closeInputAfterProcessing;
        }

        public void SetCloseInputAfterProcessing(bool value)
        {
            closeInputAfterProcessing = value;
        }

        public void Encrypt()
        {
            // Stream-based encryption. Input comes from the input stream, InputFile or InputData,
            // in that order of preference, and output goes to the output stream, OutputFile or
            // resultData.
            ProcessStreams(true);
        }

        public void Decrypt()
        {
            ProcessStreams(false);
        }

        /// <summary>
        /// Incremental encryption. Call repeatedly with final false, then once with final true to
        /// flush held-back blocks and padding and to obtain the tag. A null array throws on
        /// data.Length.
        /// </summary>
        public byte[] EncryptBytes(byte[] data, bool final)
        {
            return TransformData(true, data, data.Length, final);
        }

        public byte[] DecryptBytes(byte[] data, bool final)
        {
            return TransformData(false, data, data.Length, final);
        }

        public virtual void Reset()
        {
            // Clears all keys, IVs, data and tags, closes owned streams and restores defaults.
            // Algorithm, block size and the AEAD flags are left untouched.
            ResetState();
        }

        public void SetInputStream(BufferedStreamBase value)
        {
            // A stream set here is used instead of InputFile or InputData. OpenStreams closes it
            // only if CloseInputAfterProcessing is true.
            inputStream = value;
        }

        public void SetOutputStream(BufferedStreamBase value)
        {
            outputStream = value;
        }

        /// <summary>
        /// Handles named configuration entries. A query returns the current value as a string, and
        /// an assignment stores the value and returns an empty string. BlockSize is handled only
        /// for block ciphers and IncludeIV only for non-RC4 algorithms; in the other cases, and for
        /// unknown names, the entry goes to the base class.
        /// </summary>
        protected internal override string ApplySetting(ConfigEntry2 setting)
        {
            if (setting.IsNamed("CloseInputStreamAfterProcessing"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", closeInputAfterProcessing, 501, 432);
                }
                closeInputAfterProcessing = setting.GetBool();
            }
            else if (setting.IsNamed("CloseOutputStreamAfterProcessing"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", settings.CloseOutputAfterProcessing, 55, 114);
                }
                settings.CloseOutputAfterProcessing = setting.GetBool();
            }
            else if (setting.IsNamed("BlockSize") && !IsStreamCipher())
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", GetBlockSize(), 574, 635);
                }
                SetBlockSize(setting.GetInt());
            }
            else if (setting.IsNamed("KeySize"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", GetKeySize(), 961, 900);
                }
                SetKeySize(setting.GetInt());
            }
            else if (setting.IsNamed("IncludeIV") && algorithmId != Rc4Algorithm)
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", GetStreamingFlag(), 601, 540);
                }
                SetStreamingFlag(setting.GetBool());
            }
            else if (setting.IsNamed("IncludeAuthTag"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", GetAuthTagRequired(), 585, 524);
                }
                SetAuthTagRequired(setting.GetBool());
            }
            else if (setting.IsNamed("TeaRounds"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", teaRounds, 23, 82);
                }
                SetTeaRounds(setting.GetInt());
            }
            else if (setting.IsNamed("XTEAAlgorithm"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", xteaAlgorithm, 16, 85);
                }
                xteaAlgorithm = setting.GetInt();
            }
            else if (setting.IsNamed("KeyPasswordAlgorithm"))
            {
                if (setting.IsQuery())
                {
                    return AtomFeed.ConcatValues<string, string>("", keyPasswordAlgorithm.GetText(), 77, 116);
                }
                SetKeyPasswordAlgorithm(setting.GetString());
            }
            else if (setting.IsNamed("UseFIPSCompliantAPI"))
            {
                if (setting.IsQuery())
                {
                    return base.ApplySetting(setting);
                }
                // The algorithm is rebuilt only when the FIPS flag actually changes, because
                // InitializeAlgorithm replaces SymmetricCipher and drops any per-cipher
                // configuration.
                if (BufferDefaults.UseFipsApi != setting.GetBool())
                {
                    base.ApplySetting(setting);
                    InitializeAlgorithm();
                }
            }
            else if (setting.IsNamed("CipherMode"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", GetCipherMode(), 203, 142);
                }
                SetCipherMode(setting.GetInt());
            }
            else if (setting.IsNamed("KeyPasswordSalt"))
            {
                if (setting.IsQuery())
                {
                    return AtomFeed.ConcatValues<string, string>("", keyPasswordSalt.GetText(), 280, 289);
                }
                // The salt is kept as text here. PrepareTransform converts it to bytes only when
                // its first two characters are hex digits.
                keyPasswordSalt.SetText(setting.GetString());
            }
            else if (setting.IsNamed("DigestPasswordIterations"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", settings.PasswordIterations, 57, 124);
                }
                settings.PasswordIterations = setting.GetInt();
            }
            else if (setting.IsNamed("AdditionalAuthData"))
            {
                if (setting.IsQuery())
                {
                    return GetAdditionalAuthDataText();
                }
                SetAdditionalAuthDataText(setting.GetString());
            }
            else if (setting.IsNamed("AuthTag"))
            {
                if (setting.IsQuery())
                {
                    return GetAuthTagHex();
                }
                SetAuthTagHex(setting.GetString());
            }
            else if (setting.IsNamed("AuthTagLength"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", authTagLength, 830, 891);
                }
                authTagLength = setting.GetInt();
            }
            else if (setting.IsNamed("InitialCounter"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", GetInitialCounter(), 992, 933);
                }
                SetInitialCounter(setting.GetLong());
            }
            else if (setting.IsNamed("IVLength"))
            {
                if (setting.IsQuery())
                {
                    return NumberBlock.JoinPair<object, object>("", ivLength, 222, 155);
                }
                ivLength = setting.GetInt();
            }
            else if (setting.IsNamed("ChaChaAEAD"))
            {
                if (setting.IsQuery())
                {
                    return "" + chaChaAead;
                }
                chaChaAead = setting.GetBool();
            }
            else
            {
                return base.ApplySetting(setting);
            }
            return "";
        }

        protected internal virtual void ResetState()
        {
            // Restores per-run defaults: 128-bit tag, 64 TEA rounds, PKCS7 padding (id 0), CBC
            // mode (id 0) and iterations -1 meaning "choose by hash". CloseStreams is called so
            // streams opened by a previous run are released and in-memory output is captured into
            // resultData before resultData is used again.
            ResetProcessState();
            settings.InputData.Clear();
            resultData.Clear();
            settings.InputFile.Clear();
            settings.OutputFile.Clear();
            outputStaging.Clear();
            settings.Pending.Clear();
            keyBuffer.Clear();
            InputBuffer.Clear();
            OutputBuffer.Clear();
            lastGcmKey.Clear();
            keyPassword.Clear();
            keyPasswordSalt.Clear();
            additionalAuthData.Clear();
            authTag.Clear();
            additionalAuthDataText.Clear();
            settings.AuthTagText.Clear();
            CloseStreams();
            totalBytes = 0L;
            processedBytes = 0L;
            authTagLength = 128;
            settings.Overwrite = false;
            hexEncoding = false;
            paddingModeId = 0;
            cipherModeId = 0;
            settings.InitialCounter = 0L;
            xteaAlgorithm = 0;
            teaRounds = 64;
            settings.TeaAlgorithm = 0;
            settings.PasswordIterations = -1;
        }

        protected internal virtual void InitializeAlgorithm()
        {
            try
            {
                // Each id creates a fresh cipher through CryptoBridge, so settings applied to the
                // previous SymmetricCipher do not carry over.
                switch (algorithmId)
                {
                    case AesAlgorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("aes");
                        break;
                    case DesAlgorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("des");
                        break;
                    case IdeaAlgorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("idea");
                        break;
                    case Rc2Algorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("rc2");
                        break;
                    case Rc4Algorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("rc4");
                        break;
                    case ChaCha20Algorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("chacha20");
                        break;
                    case TripleDesAlgorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("3des");
                        break;
                    case BlowfishAlgorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("blowfish");
                        break;
                    case TwofishAlgorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("twofish");
                        break;
                    case Cast5Algorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("cast5");
                        break;
                    case CustomTeaAlgorithm:
                        // Only TEA variants 0, 1 and 2 exist; anything else is rejected here with
                        // the same error as an unknown algorithm.
                        if (settings.TeaAlgorithm != 0 && settings.TeaAlgorithm != 1 && settings.TeaAlgorithm != 2)
                        {
                            throw new PgpException(101, "Unsupported algorithm");
                        }
                        SetTeaVariant(settings.TeaAlgorithm);
                        break;
                    case RijndaelAlgorithm:
                        SymmetricCipher = CryptoBridge.CreateSymmetricAlgorithm("Rijndael");
                        break;
                    default:
                        throw new PgpException(101, "Unsupported algorithm");
                }
            }
            catch (CryptographicException ex)
            {
                // Library CryptographicExceptions become PgpException 101 carrying the extracted
                // message.
                throw new PgpException(101, AttributeCodec.ExtractErrorMessage<Exception>(ex, 908, 990));
            }
        }

        protected internal virtual void ValidateSettings(bool encrypting)
        {
            // Only the custom TEA algorithm has extra checks. Variant 0 with a block size above
            // 2048 bits refuses padding modes 0 (PKCS7), 3 (ANSIX923) and 4 (ISO10126). Rounds,
            // and for variant 1 the XTEA variant, are then pushed onto the current cipher.
            if (algorithmId == CustomTeaAlgorithm)
            {
                if (settings.TeaAlgorithm == 0 && GetBlockSize() > 2048
                    && (GetPaddingMode() == 0 || GetPaddingMode() == 3 || GetPaddingMode() == 4))
                {
                    throw new PgpException(119, "Invalid PaddingMode.");
                }
                SetTeaRounds(teaRounds);
                if (settings.TeaAlgorithm == 1)
                {
                    ((XteaCipher)(object)SymmetricCipher).SetVariant(xteaAlgorithm);
                }
            }
        }

        private void OpenStreams()
        {
            // Counters are reset so progress percentages start from zero for this run.
            totalBytes = processedBytes = 0L;
            // The existence check applies only when the engine would create the output file
            // itself, not when a caller stream is set.
            if (outputStream == null && settings.OutputFile.Length() > 0 && !settings.Overwrite
                && PemEncoder.FileExists(settings.OutputFile.GetText()))
            {
                throw new PgpException(111, "OutputFile already exists and Overwrite is False.");
            }
            closeInput = settings.CloseOutput = false;
            bool fromFile = false;
            if (inputStream == null)
            {
                // A stream the engine opens itself is always closed afterwards; a caller's stream
                // follows closeInputAfterProcessing.
                closeInput = true;
                if (settings.InputFile.Length() > 0)
                {
                    fromFile = true;
                    try
                    {
                        inputStream = new FileBackedStream(settings.InputFile.GetText());
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new PgpException(305, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.GetMessage(ex), 480, 473));
                    }
                }
                else
                {
                    inputStream = new MemoryBackedStream(settings.InputData.ToArray());
                }
            }
            else
            {
                closeInput = closeInputAfterProcessing;
            }
            try
            {
                if (fromFile)
                {
                    // For file input the length comes from the file system. Otherwise it is asked
                    // from the stream, and an IOException leaves -1 so progress is reported
                    // without a percentage.
                    totalBytes = PemEncoder.GetFileLength(settings.InputFile.GetText());
                }
                else
                {
                    totalBytes = inputStream.GetLength();
                }
            }
            catch (IOException)
            {
                totalBytes = -1L;
            }
            if (outputStream == null)
            {
                settings.CloseOutput = true;
                if (settings.OutputFile.Length() > 0)
                {
                    try
                    {
                        outputStream = new FileDataSink(settings.OutputFile.GetText());
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new PgpException(306, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.GetMessage(ex), 977, 1000));
                    }
                }
                else
                {
                    // With neither stream nor file, output is collected in memory and copied to
                    // resultData when CloseStreams runs.
                    outputStream = new StreamHelper();
                }
            }
            else
            {
                settings.CloseOutput = settings.CloseOutputAfterProcessing;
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
                if (settings.CloseOutput && outputStream != null)
                {
                    // The in-memory stream's bytes are saved before Close so GetResultBytes can
                    // return them afterwards.
                    if (outputStream is StreamHelper)
                    {
                        resultData.SetBytes(((StreamHelper)outputStream).ToByteArray());
                    }
                    outputStream.Close();
                    outputStream = null;
                }
            }
            catch (IOException)
            {
                // Any IOException while closing becomes PgpException 304.
                throw new PgpException(304, "Error writing data.");
            }
        }

        private void PrepareTransform(bool encrypting)
        {
            ValidateSettings(encrypting);
            bool gcm = IsAesGcm();
            int aeadKind = GetAeadKind();
            // GetAeadKind returns 2 for non-AEAD setups, so any other value means AES-GCM (0) or
            // ChaCha20 AEAD (1).
            bool aead = aeadKind != 2;
            if (aead)
            {
                if (gcm)
                {
                    try
                    {
                        SymmetricCipher = AeadCipher.CreateGcm();
                    }
                    catch (CryptographicException)
                    {
                    }
                }
                else
                {
                    try
                    {
                        SymmetricCipher = AeadCipher.Create(aeadKind);
                    }
                    catch (CryptographicException)
                    {
                    }
                }
            }
            // Mode and padding are applied before the block size and key, so a custom block size
            // is set on the already configured cipher.
            ApplyCipherMode(cipherModeId);
            ApplyPaddingMode(paddingModeId);
            if (HasCustomBlockSize())
            {
                ApplyBlockSize(blockSize);
            }
            try
            {
                // Key length in bytes from GetKeySize in bits. For example, 256 gives a 32-byte
                // key buffer for derivation.
                int keyLength = GetKeySize() / 8;
                int ivSize = GetIvSize(GetBlockSize());
                if (keyPassword.Length() > 0)
                {
                    byte[] derivedKey = new byte[keyLength];
                    byte[] derivedIv = new byte[ivSize];
                    ValidateKeyPasswordAlgorithm();
                    ByteBuffer2 hashName = new ByteBuffer2();
                    hashName.SetText(keyPasswordAlgorithm.GetText());
                    // Separators are stripped and the name uppercased before it goes to the
                    // deriver. For example, "hmac-sha256" becomes "HMACSHA256", which also lets
                    // the HMAC check below match.
                    hashName.Replace("-", "");
                    hashName.Replace("_", "");
                    hashName.ToUpper();
                    int iterations;
                    if (settings.PasswordIterations == -1)
                    {
                        iterations = DefaultPasswordIterations;
                        if (hashName.IndexOf("HMAC") >= 0)
                        {
                            iterations = HmacPasswordIterations;
                        }
                    }
                    else
                    {
                        iterations = settings.PasswordIterations;
                    }
                    ByteBuffer2 salt = new ByteBuffer2();
                    // The salt is used only when it starts with two hex digits. Otherwise the
                    // deriver runs without SetSalt.
                    if (keyPasswordSalt.Length() >= 2 && PemEncoder.IsHexChar(keyPasswordSalt.CharAt(0))
                        && PemEncoder.IsHexChar(keyPasswordSalt.CharAt(1)))
                    {
                        salt.SetBytes(TextCodec3.RunByteCodecTransform(8, keyPasswordSalt.ToArray()));
                    }
                    Pbkdf2Deriver deriver = new Pbkdf2Deriver();
                    if (salt.Length() > 0)
                    {
                        deriver.SetSalt(salt.ToArray());
                    }
                    deriver.SetHashName(hashName.GetText());
                    deriver.SetPassword(keyPassword.GetText());
                    deriver.AppendBlock(iterations, derivedKey, derivedIv);
                    // Derived values replace any IV and key previously set by the caller.
                    InputBuffer.SetBytes(derivedIv, ivSize);
                    keyBuffer.SetBytes(derivedKey, keyLength);
                }
                // For AES-GCM encryption, a run is refused when both the IV about to be used and
                // the key equal those of the previous GCM encryption. OutputBuffer still holds the
                // last IV and lastGcmKey the last key at this point.
                if (gcm && encrypting && OutputBuffer.ContentEquals(InputBuffer.ToArray(), InputBuffer.Length())
                    && lastGcmKey.ContentEquals(keyBuffer.ToArray(), keyBuffer.Length()))
                {
                    throw new PgpException(129, "Cannot reuse IV for AES GCM encryption.");
                }
                if (keyBuffer.Length() <= 0)
                {
                    throw new PgpException(102, "No Key specified.");
                }
                EncryptedIntegrityPacket.SetKeyBytes<SymmetricAlgorithm>(SymmetricCipher, keyBuffer.ToArray(), 78, '\u001F');
                // The IV in use is copied so later steps, such as generating a random IV, never
                // change the caller's InputBuffer.
                OutputBuffer.CopyFrom(InputBuffer);
                // RC4 and ECB take no IV. Every other setup needs one: decryption fails without
                // it, and encryption generates ivSize random bytes, for example 16 for a 128-bit
                // block or 12 for GCM.
                if (algorithmId != Rc4Algorithm && GetCipherMode() != CipherModeEcb && OutputBuffer.Length() <= 0)
                {
                    if (!encrypting)
                    {
                        throw new PgpException(103, "IV must be specified.");
                    }
                    PemEncoder.FillRandom(OutputBuffer, ivSize);
                }
                if (OutputBuffer.Length() > 0)
                {
                    if (aead)
                    {
                        // AEAD ciphers validate the IV length themselves. Non-AEAD ciphers receive
                        // the IV through ProgressTracker.ConfigureCipher.
                        if (!((AeadCipher)SymmetricCipher).IsValidIv(OutputBuffer.ToArray()))
                        {
                            throw new PgpException(123, "Specified IV is not a valid size for this algorithm.");
                        }
                    }
                    else
                    {
                        ProgressTracker.ConfigureCipher<SymmetricAlgorithm>(SymmetricCipher, OutputBuffer.ToArray(), 253, 159);
                    }
                }
                if (aead)
                {
                    // Hex text, when present, takes precedence and is decoded into the byte
                    // buffer. Non-hex text raises error 127.
                    if (additionalAuthDataText.Length() > 0)
                    {
                        if (!PemEncoder.IsHex(additionalAuthDataText.GetText()))
                        {
                            throw new PgpException(127, "AdditionalAuthData must be hex encoded.");
                        }
                        additionalAuthData.Clear();
                        PemEncoder.DecodeHex(additionalAuthDataText.GetText(), additionalAuthData);
                    }
                    AeadCipher cipher = (AeadCipher)SymmetricCipher;
                    cipher.SetAssociatedData(additionalAuthData.ToArray());
                    if (encrypting)
                    {
                        if (gcm)
                        {
                            // The key is remembered only after a GCM encryption has been set up,
                            // which feeds the reuse check on the next run.
                            lastGcmKey.SetText(keyBuffer.GetText());
                        }
                    }
                    else if (authTag.Length() > 0)
                    {
                        try
                        {
                            cipher.SetTag(authTag.ToArray());
                        }
                        catch (CryptographicException ex)
                        {
                            throw new PgpException(125, PgpException.GetMessage(ex));
                        }
                    }
                    else if (!includeAuthTag)
                    {
                        throw new PgpException(126, "AuthTag must be specified.");
                    }
                    if (authTagLength > 0)
                    {
                        try
                        {
                            cipher.SetTagLength(authTagLength);
                        }
                        catch (CryptographicException ex)
                        {
                            throw new PgpException(125, PgpException.GetMessage(ex));
                        }
                    }
                }
                if (!aead)
                {
                    // For plain ChaCha20 the starting block counter comes from InitialCounter
                    // before the transform is created.
                    if (algorithmId == ChaCha20Algorithm)
                    {
                        ((global::Asn1Codec.RijndaelAlgorithm)(object)SymmetricCipher).SetCounter(GetInitialCounter());
                    }
                    if (encrypting)
                    {
                        cryptoTransform = ArchiveSession.CreateCryptoTransform<SymmetricAlgorithm>(SymmetricCipher, 873, 807);
                    }
                    else
                    {
                        cryptoTransform = XmlNamespaceScope.CreateDecryptorFor<SymmetricAlgorithm>(SymmetricCipher, 419, 475);
                    }
                }
                else
                {
                    if (chaChaAead)
                    {
                        ((AeadTransformContainer)(object)SymmetricCipher).SetCounter(GetInitialCounter());
                    }
                    if (encrypting)
                    {
                        cryptoTransform = ArchiveSession.CreateCryptoTransform<SymmetricAlgorithm>(SymmetricCipher, 457, 391);
                    }
                    else
                    {
                        cryptoTransform = XmlNamespaceScope.CreateDecryptorFor<SymmetricAlgorithm>(SymmetricCipher, 210, 170);
                    }
                }
                CipherTransformBase chained = cryptoTransform as CipherTransformBase;
                if (chained != null)
                {
                    // Chaining is turned off for mode ids 5 and 7, which ApplyCipherMode maps to
                    // the same OFB and CFB modes as ids 2 and 3.
                    chained.SetChainingEnabled(GetCipherMode() != 5 && GetCipherMode() != 7);
                }
            }
            catch (CryptographicException ex)
            {
                throw new PgpException(ex);
            }
        }

        /// <summary>
        /// Core incremental transform. Bytes go into settings.Pending, and all but a held-back tail
        /// are pushed through cryptoTransform. The tail stays so the final call can apply padding,
        /// or separate the tag on AEAD decryption. Each call returns only the output produced by
        /// that call.
        /// </summary>
        private byte[] TransformData(bool encrypting, byte[] data, int length, bool final)
        {
            int blockBytes;
            int ivSize;
            int consumed = 0;
            int count = 0;
            int tagBytes = authTagLength / 8;
            int written = 0;
            bool gcm = IsAesGcm();
            bool streamCipher = IsStreamCipher();
            bool aead = GetAeadKind() != 2;
            outputStaging.Clear();
            // A run in the other direction cannot reuse the current transform, so switching
            // between encrypt and decrypt restarts setup.
            if ((processState == StateEncrypting || processState == StateDecrypting)
                && processState != (encrypting ? StateEncrypting : StateDecrypting))
            {
                processState = StateNone;
            }
            // Decryption always re-enters from StateNone here, so the IV collection below begins
            // with a cleared InputBuffer.
            if (!encrypting && processState == StateReadingIv)
            {
                processState = StateNone;
            }
            blockBytes = GetBlockSize() / 8;
            ivSize = GetIvSize(GetBlockSize());
            if (processState == StateNone || processState == StateReadingIv)
            {
                // With IncludeIV on, ciphertext starts with the IV. Bytes are taken from the front
                // of data until InputBuffer holds ivSize of them, and an empty result is returned
                // until enough have arrived.
                if (settings.IncludeIv && !encrypting)
                {
                    if (processState == StateNone)
                    {
                        InputBuffer.Clear();
                        processState = StateReadingIv;
                    }
                    consumed = 0;
                    while (InputBuffer.Length() < ivSize && consumed < length)
                    {
                        InputBuffer.Append(data[consumed++]);
                    }
                    if (InputBuffer.Length() < ivSize)
                    {
                        return BufferDefaults.EmptyBytes;
                    }
                    // The IV bytes are cut off so only ciphertext continues. For example, 40 bytes
                    // of input with a 16-byte IV leave 24 bytes in data.
                    length -= consumed;
                    byte[] rest = new byte[length];
                    HashtableUtil.Copy(data, consumed, rest, 0, length);
                    data = rest;
                }
                PrepareTransform(encrypting);
                // Pending is cleared so leftovers from an earlier, unfinished run are not mixed
                // into the new one.
                settings.Pending.Clear();
                if (settings.IncludeIv && encrypting)
                {
                    // The IV in use is staged ahead of any ciphertext so a decryptor with
                    // IncludeIV can read it back.
                    outputStaging.Write(OutputBuffer.ToArray(), OutputBuffer.Length());
                }
                processState = encrypting ? StateEncrypting : StateDecrypting;
            }
            settings.Pending.Append(data, length);
            if (gcm && !encrypting && includeAuthTag)
            {
                // For decryption with an appended tag, the tag bytes plus one block are held back.
                // For example, 64 pending bytes, a 16-byte tag and 16-byte blocks give
                // ((64-16)/16-1)*16 = 32 transformed and 32 kept.
                count = ((settings.Pending.Count() - tagBytes) / blockBytes - 1) * blockBytes;
            }
            else if (aead && !encrypting && includeAuthTag)
            {
                count = ((settings.Pending.Count() - authTagLength / 8) / blockBytes - 1) * blockBytes;
            }
            else if (streamCipher)
            {
                // Stream ciphers have no padding, so everything pending is transformed at once.
                count = settings.Pending.Count();
            }
            else
            {
                // One whole block, plus any partial block, is always held back for
                // TransformFinalBlock. For example, 40 pending bytes with 16-byte blocks give
                // (2-1)*16 = 16 transformed and 24 kept. 15 bytes give -16, so nothing is
                // transformed.
                count = (settings.Pending.Count() / blockBytes - 1) * blockBytes;
            }
            if (count > 0)
            {
                try
                {
                    byte[] block = new byte[count];
                    written = cryptoTransform.TransformBlock(settings.Pending.ToArray(), 0, count, block, 0);
                    outputStaging.Append(block, written);
                }
                catch (Exception ex)
                {
                    // Any failure in the transform is wrapped as PgpException 0 carrying the
                    // original message.
                    throw new PgpException(0, PgpException.GetMessage(ex));
                }
                settings.Pending.Remove(count);
            }
            if (final)
            {
                count = settings.Pending.Count();
                if (aead && !encrypting && includeAuthTag)
                {
                    // The last tagBytes of pending input are the tag. Fewer bytes than that means
                    // the tag is missing, and the rest is ciphertext for the final block.
                    if (count < tagBytes)
                    {
                        throw new PgpException(128, "No AuthTag found!");
                    }
                    count -= tagBytes;
                    ((ICryptoBlockTransform)cryptoTransform).RejectTag(settings.Pending.Slice(count));
                }
                try
                {
                    byte[] last = cryptoTransform.TransformFinalBlock(settings.Pending.ToArray(), 0, count);
                    outputStaging.Append(last, last.Length);
                }
                catch (Exception ex)
                {
                    int code = PgpException.GetCode(ex);
                    // Code 2001 from the final block is reported as error 128 "Invalid cipher
                    // text."; any other code is passed through with its message.
                    if (code == 2001)
                    {
                        throw new PgpException(128, "Invalid cipher text.");
                    }
                    throw new PgpException(code, PgpException.GetMessage(ex));
                }
                // The run ends here, so the next call sets up a fresh transform and IV.
                ResetProcessState();
                // After AEAD encryption the tag is always stored for GetAuthTagBytes, and it is
                // also appended to the output when includeAuthTag is set.
                if (aead && encrypting)
                {
                    authTag.Clear();
                    byte[] tag = ((ICryptoBlockTransform)cryptoTransform).GetTag();
                    if (includeAuthTag)
                    {
                        outputStaging.Append(tag);
                    }
                    authTag.SetBytes(tag, tag.Length);
                }
            }
            return outputStaging.ToArray();
        }

        private void ProcessStreams(bool encrypting)
        {
            // Reads the input in 262144-byte chunks, each passed through TransformData with final
            // false.
            byte[] chunk = new byte[262144];
            int read = 0;
            ByteBuffer2 hex = new ByteBuffer2();
            OpenStreams();
            try
            {
                try
                {
                    do
                    {
                        read = inputStream.Read(chunk);
                        if (read > 0)
                        {
                            if (hexEncoding)
                            {
                                hex.Clear();
                                if (encrypting)
                                {
                                    byte[] encrypted = TransformData(encrypting, chunk, read, false);
                                    PemEncoder.EncodeHex(encrypted, encrypted.Length, hex);
                                    outputStream.WriteRange(hex.ToArray(), 0, hex.Length());
                                }
                                else
                                {
                                    // Hex input is decoded per chunk before decryption, and the
                                    // decoded bytes, not the raw chunk, are decrypted.
                                    PemEncoder.DecodeHex(chunk, 0, read, hex);
                                    outputStream.Write(TransformData(encrypting, hex.ToArray(), hex.Length(), false));
                                }
                            }
                            else
                            {
                                outputStream.Write(TransformData(encrypting, chunk, read, false));
                            }
                        }
                        // Progress counts raw bytes read from the input, before any hex decoding,
                        // so it matches totalBytes.
                        ReportProgress(read);
                    }
                    while (read > 0);
                    // Decryption that never reached StateDecrypting got no usable ciphertext, for
                    // example empty input or input shorter than the leading IV. RC4 is exempt.
                    if (read <= 0 && !encrypting && processState != StateDecrypting && algorithmId != Rc4Algorithm)
                    {
                        throw new PgpException(112, "Input cannot be empty.");
                    }
                    // The final call with no new data flushes the held-back bytes, padding and,
                    // for AEAD, the tag.
                    byte[] tail = TransformData(encrypting, BufferDefaults.EmptyBytes, 0, true);
                    // Only encrypted output is hex-encoded. A decrypted tail is written as raw
                    // bytes.
                    if (hexEncoding && encrypting)
                    {
                        hex.Clear();
                        PemEncoder.EncodeHex(tail, tail.Length, hex);
                    }
                    else
                    {
                        hex.SetBytes(tail);
                    }
                    outputStream.WriteRange(hex.ToArray(), 0, hex.Length());
                }
                catch (IOException ex)
                {
                    throw new PgpException(104, AtomFeed.ConcatValues<string, string>("An I/O exception has occurred: ", PgpException.GetMessage(ex), 78, 119));
                }
            }
            finally
            {
                // Streams are closed even on failure, and in-memory output is still captured into
                // resultData.
                CloseStreams();
            }
        }

        private void ResetProcessState()
        {
            processState = StateNone;
        }

        private void ApplyPaddingMode(int value)
        {
            ResetProcessState();
            // Unknown ids leave mode at -1, which is passed on to CryptoBridge as is.
            PaddingMode mode = (PaddingMode)(-1);
            if (value == 0)
            {
                mode = PaddingMode.PKCS7;
            }
            else if (value == 1)
            {
                mode = PaddingMode.Zeros;
            }
            else if (value == 2)
            {
                mode = PaddingMode.None;
            }
            else if (value == 3)
            {
                mode = PaddingMode.ANSIX923;
            }
            else if (value == 4)
            {
                mode = PaddingMode.ISO10126;
            }
            CryptoBridge.SetPaddingMode(SymmetricCipher, mode);
        }

        private void ApplyCipherMode(int value)
        {
            ResetProcessState();
            CipherMode mode;
            // Ids 5 and 7 reuse OFB and CFB. Id 6 (GCM) returns without touching the cipher,
            // because the AEAD cipher created in PrepareTransform has no mode setting.
            switch (value)
            {
                case 0:
                    mode = CipherMode.CBC;
                    break;
                case 1:
                    mode = CipherMode.ECB;
                    break;
                case 2:
                case 5:
                    mode = CipherMode.OFB;
                    break;
                case 3:
                case 7:
                    mode = CipherMode.CFB;
                    break;
                case 4:
                    mode = CipherMode.CTS;
                    break;
                case 6:
                    return;
                default:
                    throw new PgpException(101, "Invalid CipherMode.");
            }
            CryptoBridge.SetCipherMode(SymmetricCipher, mode);
        }

        private void ValidateKeyPasswordAlgorithm()
        {
            ByteBuffer2 name = new ByteBuffer2();
            name.SetText(keyPasswordAlgorithm.GetText());
            name.ToLower();
            // Accepts names that start with "hmac" and mention one of the listed digests, or
            // exactly sha1, md5 or md2, compared in lowercase. For example, "HMAC-SHA256" passes
            // and "sha256" raises error 101.
            bool isHmac = name.IndexOf("hmac") == 0
                && (name.IndexOf("ripemd160") >= 0 || name.IndexOf("sha1") >= 0 || name.IndexOf("md5") >= 0
                    || name.IndexOf("sha224") >= 0 || name.IndexOf("sha256") >= 0 || name.IndexOf("sha384") >= 0
                    || name.IndexOf("sha512") >= 0);
            if (!isHmac && !name.EqualsText("sha1") && !name.EqualsText("md5") && !name.EqualsText("md2"))
            {
                throw new PgpException(101, "Invalid KeyPasswordAlgorithm.");
            }
        }

        /// <summary>
        /// IV size in bytes: 12 for AES-GCM, ivLength for ChaCha20, otherwise the block size in
        /// bytes. For example, 128 bits gives 16.
        /// </summary>
        private int GetIvSize(int bits)
        {
            if (IsAesGcm())
            {
                return 12;
            }
            if (algorithmId == ChaCha20Algorithm)
            {
                return ivLength;
            }
            return bits / 8;
        }

        private bool IsAesGcm()
        {
            return cipherModeId == 6 && algorithmId == AesAlgorithm;
        }

        /// <summary>
        /// Returns 0 for AES-GCM, 1 for ChaCha20 with chaChaAead set, and 2 for every non-AEAD
        /// setup.
        /// </summary>
        private int GetAeadKind()
        {
            if (IsAesGcm())
            {
                return 0;
            }
            if (algorithmId == ChaCha20Algorithm && chaChaAead)
            {
                return 1;
            }
            return 2;
        }

        private bool IsStreamCipher()
        {
            return algorithmId == Rc4Algorithm || algorithmId == ChaCha20Algorithm;
        }

        private bool HasCustomBlockSize()
        {
            // A size equal to the default counts as not custom, so PrepareTransform skips
            // ApplyBlockSize for it.
            return blockSize > 0 && blockSize != GetDefaultBlockSize();
        }

        private int GetDefaultBlockSize()
        {
            return CryptoBridge.GetKeySize(SymmetricCipher);
        }

        private void ApplyBlockSize(int size)
        {
            try
            {
                SignedData.SetBlockSize<SymmetricAlgorithm>(SymmetricCipher, size, 38, 48);
            }
            catch (CryptographicException)
            {
                throw new PgpException(107, "Block size is not valid for this algorithm.");
            }
            // Both IV buffers are resized to the new block's IV size, and ApplyKeySize is then
            // called with the same bit value.
            int ivSize = GetIvSize(size);
            InputBuffer.SetLength(ivSize);
            OutputBuffer.SetLength(ivSize);
            ApplyKeySize(size);
        }

        public virtual void ReportProgress(long count)
        {
            // Zero and negative counts are ignored. Otherwise the percentage is
            // processed*100/total, capped at 100. For example, 131072 of 524288 bytes gives 25,
            // and an unknown total (-1 or 0) gives -1.
            if (count > 0L)
            {
                processedBytes += count;
                int percent = -1;
                if (totalBytes > 0L)
                {
                    percent = (int)(processedBytes * 100L / totalBytes);
                    if (percent > 100)
                    {
                        percent = 100;
                    }
                }
                RaiseProgress(processedBytes, percent);
            }
        }

        public override void ReportMessage(int code, string message)
        {
            // Messages and progress are forwarded only when the constructor received an
            // ITimedSource listener; otherwise they are dropped.
            if (settings.Listener != null)
            {
                settings.Listener.ReportMessage(code, message);
            }
        }

        public virtual void RaiseProgress(long bytes, int percent)
        {
            if (settings.Listener != null)
            {
                settings.Listener.RaiseProgress(bytes, percent);
            }
        }

        internal sealed class CipherState
        {
            internal int[] Values;

            internal int Position;

            internal int Count;

            internal CipherState()
            {
            }
        }
    }
}
