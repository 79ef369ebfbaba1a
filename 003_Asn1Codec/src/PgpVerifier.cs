namespace Asn1Codec {
    using MelmeTro;
    using System;
    using System.IO;
    using System.Security.Cryptography;

    internal sealed class PgpVerifier : ImapSession, IDocumentWriter {
        private MimeMultipartWriter codec;
        private bool processAttachments;
        private ByteBuffer2 commentBuffer;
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
            internal SecureHandle Handle;
            internal nsoftware.Sys.Internal.Public.SecHandle SecurityHandle;
            internal IBufferStream Stream;
            internal IBaseSink Sink;
            internal SessionContext() :
            base() {
            }
        }
        public PgpVerifier(object owner, object context) : base(owner, context) {
            bool notEmitter;
            ISubscriber subscriber;
            B = new PgpContainer.PgpConfig();
            commentBuffer = new ByteBuffer2();
            emitter = null;
            subscriber = new PgpProcessor(this, context);
            B.O = (PgpProcessor) subscriber;
            notEmitter = !(owner is IEventEmitter);
            if (!notEmitter) {
                emitter = (IEventEmitter) owner;
            }
            codec = new MimeMultipartWriter(owner, context);
            processAttachments = true;
            commentBuffer.K();
        }
        public string GetQuoteChar() {
            object value = B.O.GetSigningHashAlgorithm();
            return (string) value;
        }
        public void SetStoreName(string value) {
            B.O.SetSigningHashAlgorithm(value);
        }
        public EntryList GetTargetPath() {
            return (EntryList) B.O.GetSignaturePackets();
        }
        public EntryList GetSignerCertificate() {
            object value = B.O.GetEncryptionKeys();
            return value as EntryList;
        }
        public EntryList IsIndenting() {
            object value = B.O.GetKeyRingList();
            return value as EntryList;
        }
        public void GetHeaders() {
            this.ProcessMessage();
        }
        public void Verify() {
            this.ProcessMessage();
        }
        public void GetOutputPath() {
            this.ProcessMessage();
        }
        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            bool notMatched = !setting.X("processAttachments");
            if (!notMatched) {
                notMatched = !setting.t();
                if (!notMatched) {
                    return "" + processAttachments;
                }
                processAttachments = setting.u();
            } else {
                notMatched = !setting.X("Comment");
                if (!notMatched) {
                    notMatched = !setting.t();
                    if (!notMatched) {
                        return "" + commentBuffer.Q();
                    }
                } else {
                    notMatched = !setting.X("LogLevel") && !setting.X("RequireValidSignature") && !setting.X("VersionHeader") && !setting.X("");
                    if (!notMatched) {
                        return B.O.ReadConfig(setting);
                    }
                    return base.ApplyConfigProperty(setting);
                }
            }
            return "";
        }
        private void ProcessMessage() {
            object output = new ByteBuffer2();
            codec.G(this.GetHeaderList());
            codec.u(this.GetDataBytes());
            codec.d();
            bool notFound = !PgpMessageUtil.HasValidSignature(codec);
            if (!notFound) {
                PgpMessageUtil.BuildMimeMessage(codec, B.O, processAttachments, ((SessionBase) this).M.i(), commentBuffer, output as ByteBuffer2);
                this.t(((ByteBuffer2) output).j(), false);
            } else {
                throw new OpmlException(136, "The required message of OpenPGP could not be found.");
            }
        }
        public void OnAttribute(string name, string value, string[] values) {
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.W(name, value, values);
            }
        }
        public void OnMessage(string message) {
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.o(message);
            }
        }
        public void OnProgress(long bytes, int percent, int total, bool[] cancel) {
            bool noEmitter;
            noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.O(bytes, percent);
            }
        }
        public void OnInfo(string name, string value) {
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.j(name, value);
            }
        }
        public void OnWarning(string code, string text, string detail) {
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.l(code, text, detail);
            }
        }
        public void OnCount(string name, int count) {
            bool noEmitter = emitter == null;
            if (!noEmitter) {
                emitter.H(name, count);
            }
        }
    }
}
