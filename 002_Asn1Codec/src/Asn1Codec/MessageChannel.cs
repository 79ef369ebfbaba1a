using System;
using Asn1Codec;
using System.Windows.Forms;
namespace Asn1Codec {
    /// <summary>
    /// Exposes keyring operations and forwards their notifications to a listener
    /// </summary>
    public partial class MessageChannel : ChannelBase2, IDisposable {
        #region Private Members

        /// <summary>
        /// Null means no listener, and every On* callback then does nothing.
        /// </summary>
        private IMessageListener listener = null;

        #endregion
        /// <summary>
        /// All keyring calls go through slot.R; Dispose sets it to null, so calls after Dispose
        /// fail.
        /// </summary>
        private ConnectionScope.ConnectionSlot slot = new ConnectionScope.ConnectionSlot();
        #region Class Management

        /// <summary>
        /// Creates a new <see cref="MessageChannel"></see> object without a listener
        /// </summary>
        public MessageChannel() : this(null) { }

        /// <summary>
        /// Creates a new <see cref="MessageChannel"></see> object 
        /// </summary>
        /// <param name="connectionProxy"><see cref="IMessageListener"/> that receives the notifications</param>
        public MessageChannel(IMessageListener connectionProxy) {
            listener = connectionProxy;
            // A failure to build the handler is swallowed, so slot.R stays null and every later
            // call that uses it throws NullReferenceException instead of CryptoWrapperException.
            try {
                // This object is passed twice, once in each role the handler constructor expects,
                // which ties the handler's callbacks back to the On* methods below.
                slot.R = new KeyringCommandHandler(this, this);
            }
            catch (OpmlException) {
            }
        }

        #endregion

        #region Dispose Pattern Impl.

        public void Dispose() {
            // The null check makes a second Dispose call do nothing and also covers a handler that
            // failed to build.
            if (slot.R != null) {
                slot.R.Dispose();
                slot.R = null;
            }
        }

        #endregion
        #region Listener access

        /// <summary>
        /// Replacing the listener takes effect for the next callback; null turns forwarding off.
        /// </summary>
        public void SetListener(IMessageListener connProxy) {
            listener = connProxy;
        }

        #endregion

        #region Methods


        public void Open() {
            // Passing null clears the current key, so the Read* members that call GetCurrentKey
            // fail until a key is set again.
            try { slot.R.SetCurrentKey(null); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void Send(string connectionString) {
            try { slot.R.SetCurrentKey(new PgpKey2(connectionString)); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void SendBytes(byte[] a) {
            // The array is copied before it is handed to PgpKey2, and null is passed through
            // unchanged rather than copied.
            try { slot.R.SetCurrentKey(new PgpKey2(a != null ? (byte[])EncryptingStream.CloneValue<Array>(a, 218, 157) : null)); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void SendWithTag(string loginTemplate, string propString) {
            try {
                slot.R.SetCurrentKey(new PgpKey2(loginTemplate, propString));
            } catch (OpmlException x) {
                throw new CryptoWrapperException(x);
            }
        }

        public void SendFields(string userName, string password, string serviceName, string connectionTemplate) {
            try {
                slot.R.SetCurrentKey(new PgpKey2(userName, password, serviceName, connectionTemplate));
            } catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void SendBytesWithTag(byte[] passPhrase, string connectionString) {
            try {
                // The passphrase array is copied before it is handed on; a null passphrase stays
                // null.
                slot.R.SetCurrentKey(new PgpKey2(passPhrase != null ? (byte[])EncryptingStream.CloneValue<Array>(passPhrase, 1008, 951) : null, connectionString));
            }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        /// <summary>
        /// None of the Read* getters catch OpmlException, so library errors from them reach the
        /// caller unwrapped.
        /// </summary>
        public string ReadText() {
            // With "as string", a result that is not a string comes back as null, while getters
            // that use a direct cast throw InvalidCastException instead.
            return slot.R.GetCurrentKey().GetUserIdText() as string;
        }

        public byte[] ReadBytes() {
            return slot.R.GetCurrentKey().ExportPublicBlock();
        }

        public void WriteBytes(byte[] val) {
            // The array is copied before loading; null is passed through unchanged.
            try { slot.R.GetCurrentKey().LoadBytes(val != null ? (byte[])EncryptingStream.CloneValue<Array>(val, 404, 467) : null); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void WriteSegment(byte[] val, int offset, int length) {
            // The offset and length are checked by BufferHelper.F, not here.
            try { slot.R.GetCurrentKey().LoadBytes(BufferHelper.F(val, offset, length)); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void WriteText(string val) {
            try { slot.R.GetCurrentKey().LoadBytes(BufferHelper.Ux(val)); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public string ReadLine() {
            return slot.R.GetCurrentKey().GetFingerprint();
        }

        public string ReadValue() {
            return slot.R.GetCurrentKey().GetKeyIdentity();
        }

        public string ReadSequence() {
            return slot.R.GetCurrentKey().GetKeyId();
        }

        public string ReadScalar() {
            return slot.R.GetCurrentKey().GetRevokerList();
        }

        public string ReadKey() {
            return slot.R.GetCurrentKey().GetKeyIdText();
        }

        public void WriteLine(string text) {
            try { slot.R.GetCurrentKey().SetUserIdText(text); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public string ReadList() {
            return slot.R.GetCurrentKey().GetOwnerTrust();
        }

        public string ReadPayload() {
            return slot.R.GetCurrentKey().GetVersion();
        }

        public int ReadCount() {
            return slot.R.GetCurrentKey().GetCreationDays();
        }

        public bool IsReady() {
            // This returns the key's expiry state, not whether the channel is open.
            return slot.R.GetCurrentKey().IsExpired();
        }

        public string ReadName() {
            return slot.R.GetCurrentKey().GetKeyFingerprint();
        }

        public bool IsConnected() {
            // This reports whether the current key has a secret part, not the connection state.
            return slot.R.GetCurrentKey().HasSecretKey();
        }

        public string ReadHeader() {
            return slot.R.GetCurrentKey().GetCreationTime();
        }

        public int ReadStatus() {
            return slot.R.GetCurrentKey().GetKeyFlags();
        }

        public string ReadTail() {
            return slot.R.GetCurrentKey().GetUserIdInfo();
        }

        public void Emit(string signature) {
            try { slot.R.GetCurrentKey().AddSignature(signature); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public string ReadRaw() {
            // This is not wrapped, so an OpmlException thrown while reading the error text is not
            // converted.
            return slot.R.GetError();
        }

        public void Register(string value) {
            try { slot.R.AddRevokerCommand(value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void Remove(string value) {
            // Despite the name, this adds a user ID; it does not remove one.
            try { slot.R.AddUserIdCommand(value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void SetMode(int value) {
            try { slot.R.SetExpirationCommand(value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void Subscribe(string value) {
            try { slot.R.SetKeyserverCommand(value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public string Query(string value) {
            try { return slot.R.QueryProperty(value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void SendKeyed(string name, string value) {
            try { slot.R.CreateKeyCommand(name, value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void Notify(string value) {
            // Despite the name, this deletes a key in the keyring.
            try { slot.R.DeleteKeyCommand(value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void SetFlag(string value, bool flag) {
            try { slot.R.ExportPublicKeyCommand(value, flag); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void SetOption(string value, bool flag) {
            try { slot.R.ExportSecretKeyCommand(value, flag); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void Transfer(string name, string value) {
            try { slot.R.ImportKey(name, value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void PushBytes(byte[] data, string value) {
            try { slot.R.ImportBinaryKey(data, value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public string ReadAll() {
            try { return slot.R.GetKeyList(); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public string ReadValueAll() {
            try { return slot.R.ListSignaturesCommand(); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public string ReadChars() {
            // Despite the name, the platform check result is returned cast to string.
            try { return (string)slot.R.IsWindowsPlatform(); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void Apply(string value) {
            try { slot.R.LoadKeyringCommand(value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void Flush() {
            try { slot.R.ResetKeyringCommand(); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public string Lookup(string value) {
            // "as string" turns a result that is not a string into null instead of throwing.
            try { return slot.R.RevokeKeyCommand(value) as string; }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void Delete(string value) {
            // Despite the name, this selects a key; it does not delete one.
            try { slot.R.SelectKeyCommand(value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public void Replace(string name, string value) {
            try { slot.R.SignUserIdCommand(name, value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        public bool Exists(string value) {
            try { return slot.R.IsPassphraseValid(value); }
            catch (OpmlException x) { throw new CryptoWrapperException(x); }
        }

        /// <summary>
        /// The On* methods are virtual, so subclasses can handle events themselves; each one
        /// forwards only when a listener is set.
        /// </summary>
        public virtual void OnStatus(int code, string message) {
            if (listener != null) {
                listener.OnLogMessage(code, message);
            }
        }

        public virtual void OnRecord(string first, string second, string third, bool flag, string fourth, int number) {
            if (listener != null) {
                listener.OnSignatureStarted(first, second, third, flag, fourth, number);
            }
        }

        public virtual void OnBatch(string first, string second, string[] values) {
            if (listener != null) {
                listener.OnHeadersReady(first, second, values);
            }
        }

        public virtual void OnDetail(string first, string second, string third, string fourth, string fifth, string sixth, int number1, int number2) {
            if (listener != null) {
                listener.OnTokenParsed(first, second, third, fourth, fifth, sixth, number1, number2);
            }
        }

        public virtual void OnClosed(string message) {
            if (listener != null) {
                listener.OnTokenError(message);
            }
        }

        public virtual void OnUpdate(string first, string second, string third, int number1, int number2, string fourth, string fifth, string sixth, bool flag) {
            if (listener != null) {
                listener.OnVerificationResult(first, second, third, number1, number2, fourth, fifth, sixth, flag);
            }
        }
        #endregion
    }
}
