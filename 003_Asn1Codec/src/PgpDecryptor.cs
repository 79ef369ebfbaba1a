/*
 * Runs an OpenPGP pass over the message held by the Pop3Session base. Its headers and body bytes
 * are loaded into a MimeMultipartWriter and checked with PgpMessageUtil.HasValidSignature.
 * BuildMimeMessage then rebuilds the message with the PgpProcessor, and the output bytes are
 * appended back to the body. The constructor creates the processor, the multipart writer and the
 * comment buffer that every later call relies on. ApplyConfigProperty routes named settings to
 * local state, to the processor or to the base class. The IPgpEventSink callbacks relay processor
 * events to the owner when it is an IPackWriter.
 */
namespace Asn1Codec {
    using MelmeTro;
    using System.Security.Cryptography;

    internal sealed class PgpDecryptor : Pop3Session, IPgpEventSink {
        private PgpProcessor socket;
        private IPackWriter writer;
        /// <summary>
        /// Groups the pass state: Parameters is the comment buffer, Algorithm is the multipart
        /// writer that holds the message, and IsEncrypted is the value behind the
        /// processAttachments setting, which starts as true.
        /// </summary>
        private PrivateKeyEntry.KeyDescriptor state;
        public PgpDecryptor(object owner, object context) : base(owner, context) {
            bool notWriter;
            object comment = new ByteBuffer3();
            this.state.Parameters = comment as ByteBuffer3;
            writer = null;
            // The processor is given this object as its event sink, so its events arrive at the
            // IPgpEventSink methods below.
            this.socket = new PgpProcessor(this, context);
            // Events are relayed only when the owner implements IPackWriter; otherwise writer
            // stays null and every callback drops its event.
            notWriter = !(owner is IPackWriter);
            if (!notWriter) {
                writer = (IPackWriter) owner;
            }
            object codec = new MimeMultipartWriter(owner, context);
            this.state.Algorithm = (MimeMultipartWriter) codec;
            bool processAttachments = true;
            this.state.IsEncrypted = processAttachments;
            this.state.Parameters.l();
        }
        public string GetSyncFlag() {
            object value = this.socket.GetHashAlgorithm();
            return (string) value;
        }
        public void SetStoreName(string value) {
            this.socket.SetHashAlgorithm(value);
        }
        public EntryList DeleteMessage() {
            return this.socket.GetSigningKeys();
        }
        public EntryList GetOutputPath() {
            return this.socket.GetEncryptionKeys();
        }
        public EntryList GetPasswordString() {
            object value = this.socket.GetKeyStore();
            return (EntryList) value;
        }
        /// <summary>
        /// GetBacklog, GetLevel and ReadOutputBytes all run the same ProcessMessage pass, and each
        /// call reloads the current headers and body.
        /// </summary>
        public void GetBacklog() {
            this.ProcessMessage();
        }
        public void GetLevel() {
            this.ProcessMessage();
        }
        public void ReadOutputBytes() {
            this.ProcessMessage();
        }
        /// <summary>
        /// Names are matched in order: processAttachments reads or stores state.IsEncrypted,
        /// Comment returns the comment buffer text, the LogLevel, RequireValidSignature and
        /// VersionHeader group is answered by the processor, and any other name goes to the base
        /// class. For processAttachments, a true i() returns the current value as text; otherwise
        /// a() supplies the new value and an empty string is returned.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            bool notMatched = !setting.r("processAttachments");
            if (!notMatched) {
                notMatched = !setting.i();
                if (!notMatched) {
                    return "" + this.state.IsEncrypted;
                }
                bool processAttachments = setting.a();
                this.state.IsEncrypted = processAttachments;
            } else {
                notMatched = !setting.r("Comment");
                if (!notMatched) {
                    notMatched = !setting.i();
                    if (!notMatched) {
                        return this.state.Parameters.o();
                    }
                } else {
                    notMatched = !setting.r("LogLevel") && !setting.r("RequireValidSignature") && !setting.r("VersionHeader") && !setting.r("");
                    if (!notMatched) {
                        return this.socket.ReadSetting(setting);
                    }
                    return base.ApplyConfigProperty(setting);
                }
            }
            return "";
        }
        private void ProcessMessage() {
            object output = new ByteBuffer3();
            // The writer is reloaded from the session's headers and body on every pass, so the
            // signature check sees the current message and not one from an earlier call.
            this.state.Algorithm.SetPartList(this.GetHeaders());
            this.state.Algorithm.SetCurrentPartBytes(this.GetBodyBytes());
            this.state.Algorithm.AreEventsSynchronized();
            // With no valid OpenPGP message the pass throws OpmlException with code 136 before
            // anything is appended; otherwise BuildMimeMessage fills output and those bytes are
            // added to the body.
            bool notFound = !PgpMessageUtil.HasValidSignature(this.state.Algorithm);
            if (!notFound) {
                PgpMessageUtil.BuildMimeMessage(this.state.Algorithm, this.socket, this.state.IsEncrypted, Settings.S(), this.state.Parameters, output as ByteBuffer3);
                this.AppendBodyBytes((output as ByteBuffer3).r());
            } else {
                throw new OpmlException(136, "The required message of OpenPGP could not be found.");
            }
        }
        /// <summary>
        /// The call binds to an OnErrorReported overload that takes an int and a string, not to the
        /// (string, int) method below.
        /// </summary>
        void IPgpEventSink.OnItemNotified(int code, string text) { this.OnErrorReported(code, text); }
        public void OnFilesExtracting(string name, string value, string[] values) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.OnHeaders(name, value, values);
            }
        }
        public void OnEntryCompleted(string message) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.OnText(message);
            }
        }
        /// <summary>
        /// Only bytes and percent reach the writer; total and the cancel array are not passed on.
        /// </summary>
        public void OnBytesProcessed(long bytes, int percent, int total, bool[] cancel) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.OnTransfer(bytes, percent);
            }
        }
        public void OnPasswordRequired(string name, string value) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.OnPair(name, value);
            }
        }
        public void OnArchiveSaving(string code, string text, string detail) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.OnTriple(code, text, detail);
            }
        }
        public void OnErrorReported(string name, int count) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.OnCount(name, count);
            }
        }
    }
}
