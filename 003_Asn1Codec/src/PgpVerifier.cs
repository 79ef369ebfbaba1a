/*
 * Checks that the mailbox message holds an OpenPGP message, then rebuilds it. Headers and data
 * bytes go into a MimeMultipartWriter, which PgpMessageUtil.HasValidSignature must accept.
 * BuildMimeMessage then uses the PgpProcessor, the processAttachments flag and the comment buffer
 * to write output, which AppendMessageBytes adds to the message. The constructor creates the
 * processor with this object as its event sink, along with the writer used by every pass. Settings
 * go through ApplyConfigProperty, and processor events are relayed to the owner when it implements
 * IEventEmitter.
 */
namespace Asn1Codec {
    using MelmeTro;
    using System;
    using System.IO;
    using System.Security.Cryptography;

    internal sealed class PgpVerifier : MailboxSession, IPgpEventSink {
        private PgpProcessor processor;
        private MimeMultipartWriter codec;
        /// <summary>
        /// Value of the processAttachments setting, true by default, which is passed to
        /// BuildMimeMessage.
        /// </summary>
        private bool processAttachments;
        /// <summary>
        /// Comment text that is passed to BuildMimeMessage and returned when the Comment setting is
        /// read.
        /// </summary>
        private ByteBuffer3 commentBuffer;
        /// <summary>
        /// Null unless the owner implements IEventEmitter; each callback checks it and drops the
        /// event when it is null.
        /// </summary>
        private IEventEmitter emitter;
        internal sealed class PacketState {
            internal int Kind;
            internal ulong Start;
            internal ulong End;
            internal bool IsPartial;
            internal PacketState() :
            base() {
            }
        }
        internal sealed class ArmorHeader {
            internal string Name;
            internal string Value;
            internal int Index;
            internal ArmorHeader() :
            base() {
            }
        }
        internal sealed class SessionContext {
            internal bool Flag1;
            internal bool Flag2;
            internal bool Flag3;
            internal bool Flag4;
            internal bool Flag5;
            internal bool Flag6;
            internal bool Flag7;
            internal bool Flag8;
            internal int Value1;
            internal int Value2;
            internal int Value3;
            internal string Text1;
            internal string Text2;
            internal string Text3;
            internal string Text4;
            internal string Text5;
            internal byte[] Data;
            internal SecurityContextHandle2 Handle;
            internal nsoftware.Sys.Internal.Public.SecHandle SecurityHandle;
            internal IBufferStream Stream;
            internal IBaseSink Sink;
            internal SessionContext() :
            base() {
            }
        }
        public PgpVerifier(object owner, object context) : base(owner, context) {
            bool notEmitter;
            object subscriber;
            commentBuffer = new ByteBuffer3();
            emitter = null;
            subscriber = new PgpProcessor(this, context);
            processor = (PgpProcessor) subscriber;
            notEmitter = !(owner is IEventEmitter);
            if (!notEmitter) {
                emitter = (IEventEmitter) owner;
            }
            // The multipart writer is created once here and reused, with fresh parts and bytes
            // loaded on every pass.
            codec = new MimeMultipartWriter(owner, context);
            processAttachments = true;
            commentBuffer.l();
        }
        public string GetQuoteChar() {
            object value = processor.GetHashAlgorithm();
            return (string) value;
        }
        public void SetStoreName(string value) {
            processor.SetHashAlgorithm(value);
        }
        public EntryList GetTargetPath() {
            return processor.GetSigningKeys();
        }
        public EntryList GetSignerCertificate() {
            return processor.GetEncryptionKeys();
        }
        public EntryList IsIndenting() {
            return processor.GetKeyStore();
        }
        /// <summary>
        /// GetHeaders, Verify and GetOutputPath run the same pass, and each reloads the writer from
        /// the current headers and data.
        /// </summary>
        public void GetHeaders() {
            this.ProcessMessage();
        }
        public void Verify() {
            this.ProcessMessage();
        }
        public void GetOutputPath() {
            this.ProcessMessage();
        }
        /// <summary>
        /// processAttachments is read or stored here, Comment returns the comment text, LogLevel,
        /// RequireValidSignature and VersionHeader go to the processor, and other names go to the
        /// base class. For processAttachments, a true i() returns the current value as text;
        /// otherwise a() supplies the new value and an empty string is returned.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            bool notMatched = !setting.r("processAttachments");
            if (!notMatched) {
                notMatched = !setting.i();
                if (!notMatched) {
                    return "" + processAttachments;
                }
                processAttachments = setting.a();
            } else {
                notMatched = !setting.r("Comment");
                if (!notMatched) {
                    notMatched = !setting.i();
                    if (!notMatched) {
                        return "" + commentBuffer.o();
                    }
                } else {
                    notMatched = !setting.r("LogLevel") && !setting.r("RequireValidSignature") && !setting.r("VersionHeader") && !setting.r("");
                    if (!notMatched) {
                        return processor.ReadSetting(setting);
                    }
                    return base.ApplyConfigProperty(setting);
                }
            }
            return "";
        }
        private void ProcessMessage() {
            object output = new ByteBuffer3();
            // The writer is reloaded from the session's headers and data on each pass, so the
            // check never sees a message from a previous call.
            codec.SetPartList(this.GetHeaderList());
            codec.SetCurrentPartBytes(this.GetDataBytes());
            codec.AreEventsSynchronized();
            // Without a valid OpenPGP message, OpmlException with code 136 is thrown before
            // anything is appended to the message.
            bool notFound = !PgpMessageUtil.HasValidSignature(codec);
            if (!notFound) {
                PgpMessageUtil.BuildMimeMessage(codec, processor, processAttachments, Settings.S(), commentBuffer, output as ByteBuffer3);
                this.AppendMessageBytes(((ByteBuffer3) output).r(), false);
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
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.OnHeaders(name, value, values);
            }
        }
        public void OnEntryCompleted(string message) {
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.OnText(message);
            }
        }
        /// <summary>
        /// Only bytes and percent are forwarded to the emitter; total and the cancel array are not
        /// passed on.
        /// </summary>
        public void OnBytesProcessed(long bytes, int percent, int total, bool[] cancel) {
            bool noEmitter;
            noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.OnTransfer(bytes, percent);
            }
        }
        public void OnPasswordRequired(string name, string value) {
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.OnPair(name, value);
            }
        }
        public void OnArchiveSaving(string code, string text, string detail) {
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.OnTriple(code, text, detail);
            }
        }
        public void OnErrorReported(string name, int count) {
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.OnCount(name, count);
            }
        }
    }
}
