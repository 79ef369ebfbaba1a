/*
 * Wraps a KeySizeSelector that it creates in its constructor and reset to defaults there, and
 * exposes that object's settings and operations through named getters, setters and transform
 * calls. Algorithm, mode and padding can each be read or set either as an integer index or as a
 * name; unknown values throw. Byte-valued settings accept a whole array, a range of an array, or
 * text encoded with the inner object's charset. Each setter and operation rethrows an
 * OpmlException as a CryptoWrapperException, while getters do not catch. Status and progress
 * reports are forwarded to an optional ICipherListener.
 */
namespace Asn1Codec {
    using System; using System.IO;

    using System.Collections.Generic; using System.Collections;

    using MelmeTro; using System.Data; using System.Data.Common;

    public class SymmetricCipherWrapper : CryptoCoreBase, IBlockCipher2, IDisposable {
        /// <summary>
        /// Index values that AlgorithmName and SetAlgorithmName map to and from names, for example
        /// AlgorithmTripleDes (8) and "TRIPLE_DES".
        /// </summary>
        public const int AlgorithmAes = 0;
        public const int AlgorithmBlowfish = 1;
        public const int AlgorithmCast = 2;
        public const int AlgorithmDes = 3;
        public const int AlgorithmIdea = 4;
        public const int AlgorithmRc2 = 5;
        public const int AlgorithmRc4 = 6;
        public const int AlgorithmTea = 7;
        public const int AlgorithmTripleDes = 8;
        public const int AlgorithmTwofish = 9;
        public const int AlgorithmRijndael = 10;
        public const int AlgorithmChaCha = 11;

        /// <summary>
        /// Mode indices run 0 to 5 and then 7, with no 6. ModeName and SetModeName have no case for
        /// 6 either, so reading back index 6 throws.
        /// </summary>
        public const int ModeCbc = 0;
        public const int ModeEcb = 1;
        public const int ModeOfb = 2;
        public const int ModeCfb = 3;
        public const int ModeCts = 4;
        public const int ModeOfb8 = 5;
        public const int ModeCfb8 = 7;

        /// <summary>
        /// Padding indices used by PaddingName and SetPaddingName.
        /// </summary>
        public const int PaddingPkcs7 = 0;
        public const int PaddingZeros = 1;
        public const int PaddingNone = 2;
        public const int PaddingAnsiX923 = 3;
        public const int PaddingIso10126 = 4;

        /// <summary>
        /// Null after Dispose, and also null if the KeySizeSelector constructor throws.
        /// </summary>
        private KeySizeSelector encryption = null;

        /// <summary>
        /// May be null; NotifyStatus and NotifyProgress then drop their reports.
        /// </summary>
        private ICipherListener listener = null;

        public SymmetricCipherWrapper() : this(null) {
        }

        public SymmetricCipherWrapper(ICipherListener listener) {
            this.listener = listener;

            // Each call below is the same one a public setter uses. Construction therefore leaves
            // the state that SetAlgorithmIndex(0) ("AES"), SetModeIndex(0) ("CBC"),
            // SetIvString(""), empty IV, key and data bytes, SetEncodingName(""), SetTagText(""),
            // SetFlag(false), SetPaddingIndex(0) ("PKCS7") and SetBoolOption(false) would leave.
            // An OpmlException part way through is swallowed and skips the remaining defaults.
            try {
                encryption = new KeySizeSelector(this, this);

                encryption.ApplyMode(0);
                encryption.SetCipherMode(0);
                encryption.ParseInteger("");
                encryption.SetKeyMaterial(new byte[0]);
                encryption.SetResult(new byte[0]);
                encryption.SetKey(new byte[0]);
                encryption.SetSalt("");
                encryption.QueryProperty("");
                encryption.SetOverwrite(false);
                encryption.SetPaddingIndex(0);
                encryption.SetBufferedMode(false);
            }
            catch (OpmlException)
            {
            }
        }

        /// <summary>
        /// Safe to call more than once, because the field is nulled after the first call.
        /// </summary>
        public void Dispose() {
            if (encryption != null) {
                encryption.Dispose();
                encryption = null;
            }
        }

        public void SetListener(ICipherListener value) {
            listener = value;
        }

        /// <summary>
        /// The algorithm index is read through GetKeySize, the getter paired with the ApplyMode
        /// call that SetAlgorithmIndex uses.
        /// </summary>
        public int ReadAlgorithmIndex() {
            return encryption.GetKeySize();
        }

        /// <summary>
        /// Maps the index to a name, so 9 gives "TWOFISH". Any other value throws an OpmlException,
        /// which is rethrown just below as a CryptoWrapperException.
        /// </summary>
        public string AlgorithmName() {
            try {
                int value = ReadAlgorithmIndex();
                switch (value) {
                    case 0: return "AES";
                    case 1: return "BLOWFISH";
                    case 2: return "CAST";
                    case 3: return "DES";
                    case 4: return "IDEA";
                    case 5: return "RC2";
                    case 6: return "RC4";
                    case 7: return "TEA";
                    case 8: return "TRIPLE_DES";
                    case 9: return "TWOFISH";
                    case 10: return "RIJNDAEL";
                    case 11: return "CHA_CHA";
                    default: throw new OpmlException("The Enum value '" + value + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetAlgorithmIndex(int value) {
            try {
                encryption.ApplyMode(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Rejects null, normalizes the input, and matches the result with a C# string switch,
        /// which compares exactly and by ordinal. For example, a normalized "RC2" calls
        /// SetAlgorithmIndex(5). A null normalized value, or one with no matching case, falls
        /// through to the exception with the caller's original text.
        /// </summary>
        public void SetAlgorithmName(string value) {
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string name = MelmeTro.unauth_rst.NormalizeName(value, 932, 1010);

                if (name != null) {
                    switch (name) {
                        case "AES": SetAlgorithmIndex(0); return;
                        case "BLOWFISH": SetAlgorithmIndex(1); return;
                        case "CAST": SetAlgorithmIndex(2); return;
                        case "DES": SetAlgorithmIndex(3); return;
                        case "IDEA": SetAlgorithmIndex(4); return;
                        case "RC2": SetAlgorithmIndex(5); return;
                        case "RC4": SetAlgorithmIndex(6); return;
                        case "TEA": SetAlgorithmIndex(7); return;
                        case "TRIPLE_DES": SetAlgorithmIndex(8); return;
                        case "TWOFISH": SetAlgorithmIndex(9); return;
                        case "RIJNDAEL": SetAlgorithmIndex(10); return;
                        case "CHA_CHA": SetAlgorithmIndex(11); return;
                    }
                }

                throw new OpmlException("The Enum string value '" + value + "' is invalid.");

            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// The mode index is read through ThrowPendingErrors, without a try/catch.
        /// </summary>
        public int ReadModeIndex() {
            return encryption.ThrowPendingErrors();
        }


        /// <summary>
        /// Maps a mode index to its name, so 5 gives "8OFB" and 7 gives "8CFB". Any other value,
        /// including 6, ends in a CryptoWrapperException.
        /// </summary>
        public string ModeName()
        {
            try {
                int value = ReadModeIndex();
                switch (value) {
                    case 0: return "CBC";
                    case 1: return "ECB";
                    case 2: return "OFB";
                    case 3: return "CFB";
                    case 4: return "CTS";
                    case 5: return "8OFB";
                    case 7: return "8CFB";
                    default: throw new OpmlException("The Enum value '" + value + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetModeIndex(int value) {
            try {
                encryption.SetCipherMode(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }


        /// <summary>
        /// Works like SetAlgorithmName: null is rejected, the value is normalized, then matched
        /// exactly. A normalized "8CFB" calls SetModeIndex(7).
        /// </summary>
        public void SetModeName(string value)
        {
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string name = MelmeTro.unauth_rst.NormalizeName(value, 625, 551);

                if (name != null) {
                    switch (name) {
                        case "CBC": SetModeIndex(0); return;
                        case "ECB": SetModeIndex(1); return;
                        case "OFB": SetModeIndex(2); return;
                        case "CFB": SetModeIndex(3); return;
                        case "CTS": SetModeIndex(4); return;
                        case "8OFB": SetModeIndex(5); return;
                        case "8CFB": SetModeIndex(7); return;
                    }
                }

                throw new OpmlException("The Enum string value '" + value + "' is invalid.");

            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Returns the inner GetTimeout2 value as the IV string, with no exception wrapping.
        /// </summary>
        public string GetIvString() {
            return encryption.GetTimeout2();
        }

        public void SetIvString(string value) {
            try {
                encryption.ParseInteger(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetIvBytes() {
            return encryption.GetKeyMaterial();
        }

        public void SetIvBytes(byte[] value) {
            try {
                encryption.SetKeyMaterial(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Only the range starting at offset and running for length bytes is copied through
        /// BufferHelper.Slice and stored as the IV.
        /// </summary>
        public void SetIvSegment(byte[] buffer, int offset, int length) {
            try {
                encryption.SetKeyMaterial(BufferHelper.Slice(buffer, offset, length));
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Encodes with the inner object's charset as read at the time of the call; the key and
        /// data text setters below do the same.
        /// </summary>
        public void SetIvText(string value) {
            try {
                encryption.SetKeyMaterial(TextBytes.F(value, encryption.GetCharset()));
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Key bytes are stored through SetResult and read back through GetResult.
        /// </summary>
        public byte[] GetKeyBytes() {
            return encryption.GetResult();
        }

        public void SetKeyBytes(byte[] value) {
            try {
                encryption.SetResult(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeySegment(byte[] buffer, int offset, int length) {
            try {
                encryption.SetResult(BufferHelper.Slice(buffer, offset, length));
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetKeyText(string value) {
            try {
                encryption.SetResult(TextBytes.F(value, encryption.GetCharset()));
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Data bytes are stored through SetKey and read back through GetKey.
        /// </summary>
        public byte[] GetDataBytes() {
            return encryption.GetKey();
        }

        public void SetDataBytes(byte[] value) {
            try {
                encryption.SetKey(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetDataSegment(byte[] buffer, int offset, int length) {
            try {
                encryption.SetKey(BufferHelper.Slice(buffer, offset, length));
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetDataText(string value) {
            try {
                encryption.SetKey(TextBytes.F(value, encryption.GetCharset()));
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Returns the GetSalt value without exception wrapping; SetEncodingName writes through
        /// SetSalt.
        /// </summary>
        public string GetDataString() {
            return encryption.GetSalt();
        }

        public void SetEncodingName(string value) {
            try {
                encryption.SetSalt(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public string GetEncodingName() {
            return encryption.GetOutputFileName();
        }

        /// <summary>
        /// Passes the text to the inner QueryProperty call and ignores its result.
        /// </summary>
        public void SetTagText(string value) {
            try {
                encryption.QueryProperty(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public byte[] GetHashBytes() {
            return encryption.GetIvBytes();
        }

        public bool GetFlag() {
            return encryption.GetOverwrite();
        }

        public void SetFlag(bool value) {
            try {
                encryption.SetOverwrite(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Casts the inner object to CryptoStreamProcessor to read the padding index.
        /// </summary>
        public int ReadPaddingIndex() {
            return ((CryptoStreamProcessor)encryption).GetPaddingIndex();
        }

        public string PaddingName()
        {
            try {
                int value = ReadPaddingIndex();
                switch (value) {
                    case 0: return "PKCS7";
                    case 1: return "ZEROS";
                    case 2: return "NONE";
                    case 3: return "ANSIX923";
                    case 4: return "ISO10126";
                    default: throw new OpmlException("The Enum value '" + value + "' is invalid.");
                }
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetPaddingIndex(int value) {
            try {
                encryption.SetPaddingIndex(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Unlike the algorithm and mode setters, this compares the normalized name with each
        /// padding name in turn through StringsEqual, and the first match wins. For example, a
        /// match on "ANSIX923" calls SetPaddingIndex(3). If none matches, the caller's original
        /// value is reported in the exception.
        /// </summary>
        public void SetPaddingName(string value) {
            try {
                if (value == null) {
                    throw new OpmlException("The Enum string value can't be null.");
                }

                string name = MelmeTro.unauth_rst.NormalizeName(value, 84, 2);

                if (name != null) {
                    if (MelmeTro.unauth_rst.StringsEqual(name, "PKCS7", 358, 280)) {
                        SetPaddingIndex(0);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual(name, "ZEROS", 76, 50)) {
                        SetPaddingIndex(1);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual(name, "NONE", 688, 718)) {
                        SetPaddingIndex(2);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual(name, "ANSIX923", 991, 929)) {
                        SetPaddingIndex(3);
                        return;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual(name, "ISO10126", 842, 820)) {
                        SetPaddingIndex(4);
                        return;
                    }
                }
                throw new OpmlException("The Enum string value '" + value + "' is invalid.");
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Returns the buffered-mode flag, which SetBoolOption writes through SetBufferedMode.
        /// </summary>
        public bool IsInitialized()
        {
            return encryption.GetBufferedMode();
        }

        public void SetBoolOption(bool value) {
            try {
                encryption.SetBufferedMode(value);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Casts to SessionBase and converts the result with "as string", so a result that is not a
        /// string comes back as null rather than throwing.
        /// </summary>
        public string ConvertText(string value) {
            try {
                string ret_code = ((SessionBase)encryption).QueryProperty(value) as string;
                return ret_code;
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Forwards to the inner DecryptStream call.
        /// </summary>
        public void ResetState() {
            try {
                encryption.DecryptStream();
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Passes data and the last flag unchanged to the inner DecryptBytes call and returns its
        /// output.
        /// </summary>
        public byte[] TransformBlock(byte[] data, bool last) {
            try {
                return encryption.DecryptBytes(data, last);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Forwards to the inner EncryptStream call.
        /// </summary>
        public void FinishTransform() {
            try {
                encryption.EncryptStream();
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Passes data and the last flag to the inner EncryptBytes call and returns its output.
        /// </summary>
        public byte[] TransformFinalBlock(byte[] data, bool last) {
            try {
                return encryption.EncryptBytes(data, last);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void ClearBuffers() {
            try {
                encryption.ResetSession();
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        /// <summary>
        /// Uses a direct cast to StreamAdapter, so any other Stream type throws
        /// InvalidCastException. Only OpmlException is caught here, so that exception passes
        /// through unwrapped; SetOutputStream behaves the same way.
        /// </summary>
        public void SetInputStream(Stream stream) {
            try {
                encryption.SetInputStream((StreamAdapter)stream);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        public void SetOutputStream(Stream stream) {
            try {
                encryption.SetOutputStreamTarget((StreamAdapter)stream);
            } catch (OpmlException ex) {
                throw new CryptoWrapperException(ex);
            }
        }

        virtual public void NotifyStatus(int code, string message) {
            if (listener != null) {
                listener.OnError(code, message);
            }
        }

        /// <summary>
        /// Forwards the count and percent to the listener when one is set.
        /// </summary>
        virtual public void NotifyProgress(long count, int percent) {
            if (listener != null) {
                listener.OnProgress(count, percent);
            }
        }

        /// <summary>
        /// Casts name through object to string, so a T0 value that is not a string throws
        /// InvalidCastException. Returns the DbParameterCollection.Contains(string) result.
        /// </summary>
        internal static bool ContainsParameterName<T0, T1>(T1 parameters, T0 name, char marker, int flags) where T0 : class where T1 : DbParameterCollection
        {
            return parameters.Contains((string)(object)name);
        }
    }

    /// <summary>
    /// Abstract base with an OnStatus hook that does nothing unless a subclass overrides it.
    /// </summary>
    public abstract class CryptoNotifierBase : CryptoOwnerBase {
        virtual public void OnStatus(int mode, string keySize) { }
        protected CryptoNotifierBase() { }

        /// <summary>
        /// Returns the parameter at the given index through the collection's integer indexer.
        /// </summary>
        internal static DbParameter GetParameterAt<T0>(T0 parameters, int index, short marker, int flags) where T0 : DbParameterCollection
        {
            return parameters[index];
        }
    }
}
