/*
 * Holds the settings of a ConsoleOutput engine, including a cipher mode and a padding scheme, and
 * exposes them through getters, setters and processing calls that each forward to one engine
 * member. Mode and padding can be set and read either as int indexes matching the Mode and Padding
 * constants, or as names that GetModeName, SetModeName, GetPaddingName and SetPaddingName
 * translate. Status and progress events go to an owner CipherConfig stored in ownerSlot.K. As in
 * BinaryCodec, an OpmlException from the engine reaches callers as a CryptoWrapperException,
 * except from the plain getters, which catch nothing.
 */
namespace Asn1Codec {
    using System;
    using System.IO;
    public partial class CipherSettings : Asn1Codec.ConfigBase, Asn1Codec.IBlockCipher2, System.IDisposable {
        public CipherSettings() : 
                this(null) {
        }

        /// <summary>
        /// Engine used by every getter, setter and processing call. It is created in the
        /// constructor and set back to null by Dispose.
        /// </summary>
        private Asn1Codec.ConsoleOutput cipher = null;
        /// <summary>
        /// Its K member holds the owner that NotifyStatus and NotifyProgress forward to; while K is
        /// null, events are dropped.
        /// </summary>
        private Asn1Codec.ComponentDisposer.t ownerSlot;

        public CipherSettings(Asn1Codec.CipherConfig owner) {
            this.cipher = null;

            // K is written with null and then with owner, so it ends up holding exactly the
            // argument, null included.
            Asn1Codec.CipherConfig noOwner = null;
            ownerSlot.K = noOwner;
            Asn1Codec.CipherConfig initialOwner = owner;
            ownerSlot.K = initialOwner;

            // Creates the engine with this object in both constructor positions, then applies the
            // defaults: mode 0 (ModeCbc), padding 0 (PaddingPkcs7), empty arrays and strings, and
            // false flags. An OpmlException at any step is swallowed, and the defaults after that
            // step are not applied.
            try {
                this.cipher = new Asn1Codec.ConsoleOutput(this, this);
                this.cipher.SetCipherMode(0);
                this.cipher.ParseInteger("");
                this.cipher.SetKeyMaterial(new byte[0]);
                this.cipher.SetResult(new byte[0]);
                this.cipher.SetKey(new byte[0]);
                this.cipher.SetSalt("");
                this.cipher.QueryProperty("");
                this.cipher.SetOverwrite(false);
                this.cipher.SetPaddingIndex(0);
                this.cipher.SetBufferedMode(false);
            }
            catch (Asn1Codec.OpmlException) {
            }
        }

        /// <summary>
        /// A second call finds cipher null and does nothing.
        /// </summary>
        public void Dispose() {
            if ((this.cipher != null)) {
                this.cipher.Dispose();
                this.cipher = null;
            }
        }

        // Methods
        public void SetOwner(Asn1Codec.CipherConfig owner) {
            Asn1Codec.CipherSettings settings = this;
            object value = owner;
            // owner is already a CipherConfig, so the as-cast stores the same reference, or null.
            // Replacing it redirects all later notifications.
            settings.ownerSlot.K = value as Asn1Codec.CipherConfig;
        }

        /// <summary>
        /// Mode indexes as passed to the engine. No constant uses 6, so ModeCfb8 is 7, and
        /// GetModeName and SetModeName both follow these values.
        /// </summary>
        public const int ModeCbc = 0;
        public const int ModeEcb = 1;
        public const int ModeOfb = 2;
        public const int ModeCfb = 3;
        public const int ModeCts = 4;
        public const int ModeOfb8 = 5;
        public const int ModeCfb8 = 7;
        /// <summary>
        /// The mode index is whatever the engine's ThrowPendingErrors returns. Called directly,
        /// this getter wraps nothing; errors are wrapped only when it runs inside GetModeName.
        /// </summary>
        public int GetModeIndex() {
            return this.cipher.ThrowPendingErrors();
        }
        
        /// <summary>
        /// Translates the index through the switch; for example, 5 gives "8OFB" and 7 gives "8CFB".
        /// Any other value, such as 6 or -1, reaches the throw, and that OpmlException, like one
        /// from GetModeIndex itself, is caught below and rethrown as CryptoWrapperException.
        /// </summary>
        public string GetModeName() {
            int mode;
            try {
                mode = this.GetModeIndex();
                switch (mode) {
                    case 0: {
                        return "CBC";
                    }
                    case 1: {
                        return "ECB";
                    }
                    case 2: {
                        return "OFB";
                    }
                    case 3: {
                        return "CFB";
                    }
                    case 4: {
                        return "CTS";
                    }
                    case 5: {
                        return "8OFB";
                    }
                    case 7: {
                        return "8CFB";
                    }
                }
                throw new Asn1Codec.OpmlException(Asn1Codec.MessageFormatter2.r<object, object, object>("The Enum value '", (object)mode, "' is invalid.", '\u0090', '\u0099'));
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }

        /// <summary>
        /// Passes the index to SetCipherMode without checking it, so any rejection comes from the
        /// engine.
        /// </summary>
        public void SetModeIndex(int mode) {
            try {
                this.cipher.SetCipherMode(mode);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
        }

        /// <summary>
        /// A null name is rejected first. Otherwise the name goes through NormalizeName, and a
        /// non-null result is looked up in a map shared by all instances through
        /// EnumCache.ModeIndexMap and built on first use.
        /// </summary>
        public void SetModeName(string name) {
            try {
                if ((name == null)) {
                    throw new Asn1Codec.OpmlException("The Enum string value can\'t be null.");
                }
                System.Collections.IEnumerable normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 882, 804);
                if ((normalized as object) != null) {
                    if (Asn1Codec.EnumCache.ModeIndexMap == null) {
                        // Map values are positions 0 to 6, not mode values. "OFB" maps to 2, which
                        // the switch turns into ModeOfb (2), but "8CFB" maps to 6, which the
                        // switch turns into ModeCfb8 (7).
                        System.Collections.Generic.Dictionary<string, int> map = new System.Collections.Generic.Dictionary<string, int>(7);
                        map.Add("CBC", 0);
                        map.Add("ECB", 1);
                        map.Add("OFB", 2);
                        map.Add("CFB", 3);
                        map.Add("CTS", 4);
                        map.Add("8OFB", 5);
                        map.Add("8CFB", 6);
                        Asn1Codec.EnumCache.ModeIndexMap = map;
                    }
                    int index;
                    // The map uses Dictionary's default string comparer, which is ordinal and
                    // case-sensitive, so the normalized text must match a key exactly. A name that
                    // is not found skips the switch and reaches the throw.
                    if (Asn1Codec.EnumCache.ModeIndexMap.TryGetValue((normalized as string), out index)) {
                        switch (index) {
                            case 0: {
                                this.SetModeIndex(Asn1Codec.CipherSettings.ModeCbc);
                                return;
                                }
                            case 1: {
                                this.SetModeIndex(Asn1Codec.CipherSettings.ModeEcb);
                                return;
                                }
                            case 2: {
                                this.SetModeIndex(Asn1Codec.CipherSettings.ModeOfb);
                                return;
                                }
                            case 3: {
                                this.SetModeIndex(Asn1Codec.CipherSettings.ModeCfb);
                                return;
                                }
                            case 4: {
                                this.SetModeIndex(Asn1Codec.CipherSettings.ModeCts);
                                return;
                                }
                            case 5: {
                                this.SetModeIndex(Asn1Codec.CipherSettings.ModeOfb8);
                                return;
                                }
                            case 6: {
                                this.SetModeIndex(Asn1Codec.CipherSettings.ModeCfb8);
                                return;
                                }
                        }
                    }
                }
                // Reached for a null NormalizeName result or a name not in the map. The
                // OpmlException is caught just below and rethrown wrapped.
                throw new Asn1Codec.OpmlException(Asn1Codec.MessageFormatter.y<string, string, string>("The Enum string value \'", name, "\' is invalid.", '!', 13));
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)(object)error);
            }
        }
        
        /// <summary>
        /// Returns the GetTimeout2 value as a string, or null for any other type.
        /// </summary>
        public string GetName() {
            object text = this.cipher.GetTimeout2();
            return (text as string);
        }
        
        /// <summary>
        /// Stores the name through ParseInteger, the same engine call the constructor makes with an
        /// empty string.
        /// </summary>
        public void SetName(string text) {
            try {
                this.cipher.ParseInteger(text);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
        }
        
        /// <summary>
        /// The key is read through GetKeyMaterial and written through SetKeyMaterial. The three
        /// setters take an array, a segment passed to BufferHelper.F, or text encoded by
        /// TextBytes.F with the engine's current charset.
        /// </summary>
        public byte[] GetKey() {
            return this.cipher.GetKeyMaterial();
        }

        public void SetKey(byte[] data) {
            try {
                this.cipher.SetKeyMaterial(data);
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }

        public void SetKeySegment(byte[] buffer, int offset, int count) {
            try {
                this.cipher.SetKeyMaterial(Asn1Codec.BufferHelper.F(buffer, offset, count));
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }

        public void SetKeyText(string text) {
            try {
                this.cipher.SetKeyMaterial(Asn1Codec.TextBytes.F(text, this.cipher.GetCharset()));
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }
        
        /// <summary>
        /// The IV is kept in the engine's Result value: GetIv reads GetResult, and the three SetIv
        /// variants call SetResult.
        /// </summary>
        public byte[] GetIv() {
            return this.cipher.GetResult();
        }
        
        public void SetIv(byte[] data) {
            try {
                this.cipher.SetResult(data);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)(object)error);
            }
        }

        public void SetIvSegment(byte[] buffer, int offset, int count) {
            try {
                this.cipher.SetResult(Asn1Codec.BufferHelper.F(buffer, offset, count));
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)(object)error);
            }
        }

        public void SetIvText(string text) {
            try {
                this.cipher.SetResult(Asn1Codec.TextBytes.F(text, this.cipher.GetCharset()));
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }
        
        /// <summary>
        /// The tag is kept in the engine's Key value, separate from the key material above: GetTag
        /// reads GetKey, and the SetTag variants call SetKey.
        /// </summary>
        public byte[] GetTag() {
            return this.cipher.GetKey();
        }
        
        public void SetTag(byte[] data) {
            try {
                this.cipher.SetKey(data);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
        }

        public void SetTagSegment(byte[] buffer, int offset, int count) {
            try {
                this.cipher.SetKey(Asn1Codec.BufferHelper.F(buffer, offset, count));
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
        }

        public void SetTagText(string text) {
            try {
                this.cipher.SetKey(Asn1Codec.TextBytes.F(text, this.cipher.GetCharset()));
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)(object)error);
            }
        }
        
        /// <summary>
        /// Meta text is kept in the engine's Salt setting, read by GetSalt and written by SetSalt.
        /// </summary>
        public string GetMetaText() {
            return this.cipher.GetSalt();
        }

        public void SetMetaText(string text) {
            try {
                this.cipher.SetSalt(text);
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }
        
        /// <summary>
        /// GetLabel reads GetOutputFileName, while SetLabel writes through QueryProperty, so the
        /// read and the write use different engine members.
        /// </summary>
        public string GetLabel() {
            return this.cipher.GetOutputFileName();
        }

        public void SetLabel(string text) {
            try {
                this.cipher.QueryProperty(text);
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }

        /// <summary>
        /// Returns GetIvBytes. This class offers no setter for it, and it is read separately from
        /// GetIv, which uses GetResult.
        /// </summary>
        public byte[] GetBuffer() {
            return this.cipher.GetIvBytes();
        }

        /// <summary>
        /// Active maps to the engine's Overwrite setting, which is false after construction.
        /// </summary>
        public bool IsActive() {
            return this.cipher.GetOverwrite();
        }

        public void SetActive(bool active) {
            try {
                this.cipher.SetOverwrite(active);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)(object)error);
            }
        }

        /// <summary>
        /// Returns the engine's padding index unchecked; the Padding constants below name the
        /// values 0 through 4.
        /// </summary>
        public int GetPaddingIndex() {
            return this.cipher.GetPaddingIndex();
        }

        /// <summary>
        /// Unlike the mode constants, padding indexes 0 to 4 have no gap, so GetPaddingName's
        /// switch covers every named value.
        /// </summary>
        public const int PaddingPkcs7 = 0;
        public const int PaddingZeros = 1;
        public const int PaddingNone = 2;
        public const int PaddingAnsiX923 = 3;
        public const int PaddingIso10126 = 4;

        /// <summary>
        /// Translates the index through the switch; for example, 3 gives "ANSIX923". Anything
        /// outside 0 to 4 throws an OpmlException, which is caught and rethrown as
        /// CryptoWrapperException, as are errors from the getter itself.
        /// </summary>
        public string GetPaddingName() {
            int padding;
            try {
                padding = this.GetPaddingIndex();
                switch (padding) {
                    case 0: {
                        return "PKCS7";
                    }
                    case 1: {
                        return "ZEROS";
                    }
                    case 2: {
                        return "NONE";
                    }
                    case 3: {
                        return "ANSIX923";
                    }
                    case 4: {
                        return "ISO10126";
                    }
                }
                throw new Asn1Codec.OpmlException(Asn1Codec.MessageFormatter2.r<object, object, object>("The Enum value \'", (object)padding, "\' is invalid.", '\u008C', '\u0085'));
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }

        /// <summary>
        /// Forwards the index to SetPaddingIndex without checking it.
        /// </summary>
        public void SetPaddingIndex(int padding) {
            try {
                this.cipher.SetPaddingIndex(padding);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
        }

        /// <summary>
        /// Unlike SetModeName, this compares the normalized name with each padding name in turn
        /// through StringsEqual instead of a map. The first match sets the padding and ends the
        /// chain.
        /// </summary>
        public void SetPaddingName(string name) {
            try {
                if ((name == null)) {
                    throw new Asn1Codec.OpmlException("The Enum string value can\'t be null.");
                }
                object normalized = MelmeTro.unauth_rst.NormalizeName<string>(name, 505, 431);
                // A NormalizeName result that is null, or not a string, takes the else branch and
                // is rejected.
                if ((normalized as string) != null) {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>((normalized as string), "PKCS7", 881, 783)) {
                        this.SetPaddingIndex(Asn1Codec.CipherSettings.PaddingPkcs7);
                    }
                    else {
                        if (MelmeTro.unauth_rst.StringsEqual<string, string>((normalized as string), "ZEROS", 34, 92)) {
                            this.SetPaddingIndex(Asn1Codec.CipherSettings.PaddingZeros);
                        }
                        else {
                            if (MelmeTro.unauth_rst.StringsEqual<string, string>((normalized as string), "NONE", 166, 216)) {
                                this.SetPaddingIndex(Asn1Codec.CipherSettings.PaddingNone);
                            }
                            else {
                                if (MelmeTro.unauth_rst.StringsEqual<string, string>((normalized as string), "ANSIX923", 190, 192)) {
                                    this.SetPaddingIndex(Asn1Codec.CipherSettings.PaddingAnsiX923);
                                }
                                else {
                                    if (MelmeTro.unauth_rst.StringsEqual<string, string>((normalized as string), "ISO10126", 465, 431)) {
                                        this.SetPaddingIndex(Asn1Codec.CipherSettings.PaddingIso10126);
                                    }
                                    else {
                                        // No name matched. The message quotes the caller's
                                        // original text, not the normalized form.
                                        throw new Asn1Codec.OpmlException("The Enum string value \'" + name + "\' is invalid.");
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    throw new Asn1Codec.OpmlException("The Enum string value \'" + name + "\' is invalid.");
                }
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)(object)error);
            }
        }
        
        /// <summary>
        /// The flag is the engine's BufferedMode, which is false after construction.
        /// </summary>
        public bool HasFlag() {
            return this.cipher.GetBufferedMode();
        }
        
        public void SetFlag(bool enabled) {
            try {
                this.cipher.SetBufferedMode(enabled);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)(object)error);
            }
        }

        public string LookupValue(string name) {
            object error;
            object value;
            try {
                // QueryProperty is bound through SessionBase, and its object result is returned as
                // a string, or null when it is not one.
                value = ((Asn1Codec.SessionBase)this.cipher).QueryProperty(name);
            }
            catch (Asn1Codec.OpmlException ex) {
                error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
            return (value as string);
        }
        
        /// <summary>
        /// Finish runs DecryptStream, Reset runs EncryptStream and Flush runs ResetSession on the
        /// engine; each wraps an OpmlException.
        /// </summary>
        public void Finish() {
            try {
                this.cipher.DecryptStream();
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }
        
        /// <summary>
        /// Passes data and isLast to DecryptBytes. Unlike BinaryCodec, this uses an as-cast, so a
        /// non-byte[] result returns null instead of throwing.
        /// </summary>
        public byte[] ProcessBytes(byte[] data, bool isLast) {
            System.Exception error;
            object result;
            try {
                result = this.cipher.DecryptBytes(data, isLast);
            }
            catch (Asn1Codec.OpmlException ex) {
                error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
            return (result as byte[]);
        }
        
        public void Reset() {
            try {
                this.cipher.EncryptStream();
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }
        
        /// <summary>
        /// EncryptBytes counterpart of ProcessBytes, with the same as-cast on the result.
        /// </summary>
        public byte[] ProcessBlock(byte[] data, bool isLast) {
            System.Exception error;
            object result;
            try {
                result = this.cipher.EncryptBytes(data, isLast);
            }
            catch (Asn1Codec.OpmlException ex) {
                error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
            return (result as byte[]);
        }
        
        public void Flush() {
            try {
                this.cipher.ResetSession();
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }
        
        /// <summary>
        /// The stream must be a StreamAdapter. Any other Stream fails the cast with an
        /// InvalidCastException that is not wrapped, while null passes through.
        /// </summary>
        public void ReadFrom(System.IO.Stream stream) {
            try {
                this.cipher.SetInputStream((Asn1Codec.StreamAdapter)stream);
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }
        
        /// <summary>
        /// Same StreamAdapter requirement as ReadFrom, applied to the output target.
        /// </summary>
        public void WriteTo(System.IO.Stream stream) {
            try {
                this.cipher.SetOutputStreamTarget((Asn1Codec.StreamAdapter)stream);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)(object)error);
            }
        }

        // Methods
        public virtual void NotifyStatus(int code, string message) {
            // Status goes to the owner's NotifyMessage; nothing is sent while ownerSlot.K is null.
            if ((this.ownerSlot.K != null)) {
                this.ownerSlot.K.NotifyMessage(code, message);
            }
        }

        public virtual void NotifyProgress(long position, int percent) {
            // Progress is forwarded with position and percent unchanged, but only while an owner
            // is set.
            if ((this.ownerSlot.K != null)) {
                this.ownerSlot.K.NotifyProgress(position, percent);
            }
        }
    }
}
