/*
 * Wraps a VerifyStream engine behind a flat API of getters, setters and processing calls, and
 * passes status and progress events on to an optional ICipherListener2. The constructor creates
 * the engine and pushes an empty default into each of its settings; after that, each public method
 * forwards to one engine member. Setters come in groups that take a whole byte array, a (buffer,
 * offset, count) segment passed through BufferHelper.F, or a string converted by TextBytes.F with
 * the engine's GetCharset. Every method that catches does so only for OpmlException and rethrows
 * it wrapped in CryptoWrapperException; the plain getters catch nothing.
 */
namespace Asn1Codec {
    using System;
    using System.IO;
    public class BinaryCodec : Asn1Codec.EngineBase, Asn1Codec.IBlockCipher2, System.IDisposable {
        public BinaryCodec() : 
                this(null) {
        }

        /// <summary>
        /// Engine used by every Read, Write, flag and processing method. It is assigned in the
        /// constructor and set back to null by Dispose.
        /// </summary>
        private Asn1Codec.VerifyStream cipher = null;

        /// <summary>
        /// Optional receiver for NotifyStatus and NotifyProgress; while it is null those calls are
        /// dropped.
        /// </summary>
        private Asn1Codec.ICipherListener2 listener = null;
        
        /// <summary>
        /// Passes this object to the VerifyStream constructor in both parameter positions, then
        /// writes an empty value into each engine setting: empty arrays, empty strings and false
        /// flags. An OpmlException from any step is swallowed, so construction still succeeds, but
        /// the steps after the failing one are not applied. If the VerifyStream constructor itself
        /// throws, cipher keeps its null initializer.
        /// </summary>
        public BinaryCodec(Asn1Codec.ICipherListener2 listener) {
            this.listener = listener;
            try { 
                this.cipher = new Asn1Codec.VerifyStream(this, this);
                this.cipher.SetAdditionalAuthData(new byte[0]);
                this.cipher.SetAuthTag(new byte[0]);
                this.cipher.ParseInteger("");
                this.cipher.SetKeyMaterial(new byte[0]);
                this.cipher.SetResult(new byte[0]);
                this.cipher.SetKey(new byte[0]);
                this.cipher.SetSalt("");
                this.cipher.QueryProperty("");
                this.cipher.SetOverwrite(false);
                this.cipher.SetChaChaAeadEnabled(false);
                this.cipher.SetBufferedMode(false);
            }
            catch (Asn1Codec.OpmlException) {
            }
        }
        
        /// <summary>
        /// Disposes the engine once. Because the field is reset to null, a second call finds it
        /// null and does nothing.
        /// </summary>
        public void Dispose() {
            if ((this.cipher != null)) {
                this.cipher.Dispose();
                this.cipher = null;
            }
        }

        /// <summary>
        /// Replaces the listener at any time without touching the engine; passing null stops
        /// forwarding.
        /// </summary>
        public void SetListener(Asn1Codec.ICipherListener2 listener) {
            this.listener = listener;
        }

        /// <summary>
        /// Returns the GetAdditionalAuthData value. The as-cast yields null rather than throwing
        /// when that array is not a byte[].
        /// </summary>
        public byte[] ReadRawBytes() {
            System.Array data = this.cipher.GetAdditionalAuthData();
            return (data as byte[]);
        }

        /// <summary>
        /// WriteBytes, WriteSegment and WriteText all feed the same SetAdditionalAuthData setter,
        /// differing only in how the bytes are supplied.
        /// </summary>
        public void WriteBytes(byte[] data) {
            try {
                this.cipher.SetAdditionalAuthData(data);
            }
            catch (Asn1Codec.OpmlException ex) {
                // The intermediate variables and casts in this and the other catch blocks all
                // refer to the same caught exception, which becomes the CryptoWrapperException
                // constructor argument.
                Asn1Codec.OpmlException error = ex;
                throw new Asn1Codec.CryptoWrapperException(error);
            }
        }

        /// <summary>
        /// The segment arguments are not checked here and go straight to BufferHelper.F. Only an
        /// OpmlException from that call or from the setter is wrapped; any other exception
        /// propagates as it is.
        /// </summary>
        public void WriteSegment(byte[] buffer, int offset, int count) {
            try {
                this.cipher.SetAdditionalAuthData(Asn1Codec.BufferHelper.F(buffer, offset, count));
            }
            catch (Asn1Codec.OpmlException ex) {
                Asn1Codec.OpmlException error = ex;
                throw new Asn1Codec.CryptoWrapperException(error);
            }
        }

        /// <summary>
        /// The text is converted by TextBytes.F using the charset that GetCharset returns at the
        /// time of this call.
        /// </summary>
        public void WriteText(string text) {
            try { 
                this.cipher.SetAdditionalAuthData(Asn1Codec.TextBytes.F(text, this.cipher.GetCharset()));
            }
            catch (Asn1Codec.OpmlException ex) {
                Asn1Codec.OpmlException error = ex;
                throw new Asn1Codec.CryptoWrapperException(error);
            }
        }
        
        /// <summary>
        /// Unlike ReadRawBytes, this uses a direct cast. A null value passes through, but an array
        /// that is not a byte[] throws InvalidCastException instead of returning null.
        /// </summary>
        public byte[] ReadBytes() {
            System.Array data = this.cipher.GetAuthTag();
            return (byte[])(data);
        }
        
        /// <summary>
        /// WriteIv, WriteAuxSegment and WriteAuxText all store through the engine's SetAuthTag, the
        /// setter whose name matches the GetAuthTag getter that ReadBytes uses.
        /// </summary>
        public void WriteIv(byte[] data) {
            try {
                this.cipher.SetAuthTag(data);
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }

        public void WriteAuxSegment(byte[] buffer, int offset, int count) {
            try {
                this.cipher.SetAuthTag(Asn1Codec.BufferHelper.F(buffer, offset, count));
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }

        public void WriteAuxText(string text) {
            try {
                this.cipher.SetAuthTag(Asn1Codec.TextBytes.F(text, this.cipher.GetCharset()));
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }

        /// <summary>
        /// Returns the GetTimeout2 value as a string, or null if it is any other type.
        /// </summary>
        public string ReadText() {
            System.IConvertible text = this.cipher.GetTimeout2();
            return (text as string);
        }
        
        /// <summary>
        /// Stores the text through the engine's ParseInteger, the same call the constructor makes
        /// with an empty string.
        /// </summary>
        public void WriteLabel(string text) {
            try {
                this.cipher.ParseInteger(text);
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }
        
        /// <summary>
        /// Returns the GetKeyMaterial value as a byte[], or null if it is anything else.
        /// </summary>
        public byte[] ReadObjectBytes() {
            object data = this.cipher.GetKeyMaterial();
            return data as byte[];
        }

        /// <summary>
        /// WriteTail, WriteTailSegment and WriteTailText all go to SetKeyMaterial.
        /// </summary>
        public void WriteTail(byte[] data) {
            try {
                this.cipher.SetKeyMaterial(data);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }

        public void WriteTailSegment(byte[] buffer, int offset, int count) {
            try {
                this.cipher.SetKeyMaterial(Asn1Codec.BufferHelper.F(buffer, offset, count));
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }

        public void WriteTailText(string text) {
            try {
                this.cipher.SetKeyMaterial(Asn1Codec.TextBytes.F(text, this.cipher.GetCharset()));
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }

        /// <summary>
        /// The GetResult value is cast first to IEnumerable and then to byte[]. A null survives
        /// both casts, while any object that is not a byte[] throws InvalidCastException at one of
        /// them.
        /// </summary>
        public byte[] ReadKeyBytes() {
            object result = this.cipher.GetResult();
            System.Collections.IEnumerable items = ((System.Collections.IEnumerable)(result));
            return (byte[])(items);
        }
        
        /// <summary>
        /// WriteFooter and its segment and text variants all go to SetResult.
        /// </summary>
        public void WriteFooter(byte[] data) {
            try {
                this.cipher.SetResult(data);
            }
            catch (Asn1Codec.OpmlException ex) {
                Asn1Codec.OpmlException error = ex;
                throw new Asn1Codec.CryptoWrapperException(error);
            }
        }

        public void WriteFooterSegment(byte[] buffer, int offset, int count) {
            try {
                this.cipher.SetResult(Asn1Codec.BufferHelper.F(buffer, offset, count));
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }

        public void WriteFooterText(string text) {
            try {
                this.cipher.SetResult(Asn1Codec.TextBytes.F(text, this.cipher.GetCharset()));
            }
            catch (Asn1Codec.OpmlException ex) {
                Asn1Codec.OpmlException error = ex;
                throw new Asn1Codec.CryptoWrapperException(error);
            }
        }
        
        /// <summary>
        /// Direct cast: a null GetKey value returns null, and any other array type throws
        /// InvalidCastException.
        /// </summary>
        public byte[] ReadMeta() {
            System.Array data = this.cipher.GetKey();
            return (byte[])(data);
        }

        /// <summary>
        /// WritePadding and its segment and text variants all go to the engine's SetKey.
        /// </summary>
        public void WritePadding(byte[] data) {
            try {
                this.cipher.SetKey(data);
            }
            catch (Asn1Codec.OpmlException ex) {
                Asn1Codec.OpmlException error = ex;
                throw new Asn1Codec.CryptoWrapperException(error);
            }
        }

        public void WritePaddingSegment(byte[] buffer, int offset, int count) {
            try {
                this.cipher.SetKey(Asn1Codec.BufferHelper.F(buffer, offset, count));
            }
            catch (Asn1Codec.OpmlException ex) {
                Asn1Codec.OpmlException error = ex;
                throw new Asn1Codec.CryptoWrapperException(error);
            }
        }

        public void WritePaddingText(string text) {
            try {
                this.cipher.SetKey(Asn1Codec.TextBytes.F(text, this.cipher.GetCharset()));
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }
        
        /// <summary>
        /// Direct cast of the GetSalt value, so a non-string value throws InvalidCastException.
        /// </summary>
        public string ReadName() {
            object text = this.cipher.GetSalt();
            return (string)(text);
        }

        /// <summary>
        /// Stores through SetSalt, whose name matches the GetSalt getter that ReadName uses.
        /// </summary>
        public void WriteName(string text) {
            try {
                this.cipher.SetSalt(text);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }
        
        /// <summary>
        /// Reads GetOutputFileName, while WriteTag writes through QueryProperty, so the two methods
        /// use different engine members.
        /// </summary>
        public string ReadTag() {
            return this.cipher.GetOutputFileName();
        }

        /// <summary>
        /// Calls QueryProperty through the VerifyStream type and ignores any result. LookupValue
        /// makes the call through SessionBase and returns its value.
        /// </summary>
        public void WriteTag(string text) {
            try {
                this.cipher.QueryProperty(text);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)error);
            }
        }

        /// <summary>
        /// Direct cast of GetIvBytes; this class offers no setter for that value.
        /// </summary>
        public byte[] ReadHeader() {
            System.Array data = this.cipher.GetIvBytes();
            return (byte[])(data);
        }

        /// <summary>
        /// IsReady and SetFlagOne map to the engine's Overwrite setting, IsEnabled and SetFlagTwo
        /// to ChaChaAeadEnabled, and IsFlagged and SetFlagThree to BufferedMode. All three start
        /// false after construction.
        /// </summary>
        public bool IsReady() {
            return this.cipher.GetOverwrite();
        }

        public void SetFlagOne(bool enabled) {
            try {
                this.cipher.SetOverwrite(enabled);
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }
        
        public bool IsEnabled() {
            return this.cipher.IsChaChaAeadEnabled();
        }
        
        public void SetFlagTwo(bool enabled) {
            try {
                this.cipher.SetChaChaAeadEnabled(enabled);
            }
            catch (Asn1Codec.OpmlException ex) {
                object error = ex;
                throw new Asn1Codec.CryptoWrapperException(error as Asn1Codec.OpmlException);
            }
        }
        
        public bool IsFlagged() {
            return this.cipher.GetBufferedMode();
        }

        public void SetFlagThree(bool enabled) {
            try {
                this.cipher.SetBufferedMode(enabled);
            }
            catch (Asn1Codec.OpmlException ex) {
                Asn1Codec.OpmlException error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
        }

        // Methods
        public string LookupValue(string name) {
            System.Exception error;
            object value;
            try {
                // The cast binds QueryProperty through SessionBase. Its object result is returned
                // as a string, or null when it is not one, and the return is reached only if no
                // OpmlException was thrown.
                value = ((Asn1Codec.SessionBase)this.cipher).QueryProperty(name);
            }
            catch (Asn1Codec.OpmlException ex) {
                error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
            return (value as string);
        }

        /// <summary>
        /// Finish maps to the engine's DecryptStream, Reset to EncryptStream and Flush to
        /// ResetSession; each wraps an OpmlException the same way.
        /// </summary>
        public void Finish() {
            try {
                this.cipher.DecryptStream();
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
        }
        
        /// <summary>
        /// Passes data and isLast unchanged to DecryptBytes; ProcessBlock has the same shape for
        /// EncryptBytes. The result is direct-cast outside the try, so null stays null and a
        /// non-byte[] value throws an unwrapped InvalidCastException.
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
            return (byte[])(result);
        }
        
        public void Reset() {
            try {
                this.cipher.EncryptStream();
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
                throw new Asn1Codec.CryptoWrapperException((object)error as Asn1Codec.OpmlException);
            }
        }
        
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
            return (byte[])(result);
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
        /// The stream must actually be a StreamAdapter. Any other Stream makes the cast throw
        /// InvalidCastException, which is not wrapped because only OpmlException is caught, while a
        /// null stream passes the cast as null.
        /// </summary>
        public void ReadFrom(System.IO.Stream stream) {
            try {
                this.cipher.SetInputStream((Asn1Codec.StreamAdapter)stream);
            }
            catch (Asn1Codec.OpmlException ex) {
                System.Exception error = ex;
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
                Asn1Codec.OpmlException error = ex;
                throw new Asn1Codec.CryptoWrapperException((Asn1Codec.OpmlException)(object)error);
            }
        }

        /// <summary>
        /// Virtual. By default it passes code and message to OnStatusChanged only when a listener
        /// is set.
        /// </summary>
        public virtual void NotifyStatus(int code, string message) {
            if ((this.listener != null)) {
                this.listener.OnStatusChanged(code, message);
            }
        }

        /// <summary>
        /// Forwards position and percent to OnTransferProgress when a listener is set, and does
        /// nothing otherwise.
        /// </summary>
        public virtual void NotifyProgress(long position, int percent) {
            if ((this.listener != null)) {
                this.listener.OnTransferProgress(position, percent);
            }
        }
    }
}
