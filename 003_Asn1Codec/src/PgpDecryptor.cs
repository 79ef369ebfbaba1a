namespace Asn1Codec {
    using MelmeTro;
    using System.Security.Cryptography;

    internal sealed class PgpDecryptor : Pop3Session, IDocumentWriter {
        private IPackWriter writer;
        private PrivateKeyEntry.KeyDescriptor state;
        public PgpDecryptor(object owner, object context) : base(owner, context) {
            bool notWriter;
            object comment = new ByteBuffer2();
            this.state.Parameters = comment as ByteBuffer2;
            writer = null;
            this.socket = new PgpProcessor(this, context);
            notWriter = !(owner is IPackWriter);
            if (!notWriter) {
                writer = (IPackWriter) owner;
            }
            object codec = new MimeMultipartWriter(owner, context);
            this.state.Algorithm = (MimeMultipartWriter) codec;
            bool processAttachments = true;
            this.state.IsEncrypted = processAttachments;
            this.state.Parameters.K();
        }
        public string GetSyncFlag() {
            object value = this.socket.GetSigningHashAlgorithm();
            return (string) value;
        }
        public void SetStoreName(string value) {
            this.socket.SetSigningHashAlgorithm(value);
        }
        public EntryList DeleteMessage() {
            object value = this.socket.GetSignaturePackets();
            return value as EntryList;
        }
        public EntryList GetOutputPath() {
            return (EntryList) this.socket.GetEncryptionKeys();
        }
        public EntryList GetPasswordString() {
            object value = this.socket.GetKeyRingList();
            return (EntryList) value;
        }
        public void GetBacklog() {
            this.ProcessMessage();
        }
        public void GetLevel() {
            this.ProcessMessage();
        }
        public void ReadOutputBytes() {
            this.ProcessMessage();
        }
        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            bool notMatched = !setting.X("processAttachments");
            if (!notMatched) {
                notMatched = !setting.t();
                if (!notMatched) {
                    return "" + this.state.IsEncrypted;
                }
                bool processAttachments = setting.u();
                this.state.IsEncrypted = processAttachments;
            } else {
                notMatched = !setting.X("Comment");
                if (!notMatched) {
                    notMatched = !setting.t();
                    if (!notMatched) {
                        return "" + this.state.Parameters.Q();
                    }
                } else {
                    notMatched = !setting.X("LogLevel") && !setting.X("RequireValidSignature") && !setting.X("VersionHeader") && !setting.X("");
                    if (!notMatched) {
                        return this.socket.ReadConfig(setting);
                    }
                    return base.ApplyConfigProperty(setting);
                }
            }
            return "";
        }
        private void ProcessMessage() {
            object output = new ByteBuffer2();
            this.state.Algorithm.G(this.GetHeaders());
            this.state.Algorithm.u(this.GetBodyBytes());
            this.state.Algorithm.d();
            bool notFound = !PgpMessageUtil.HasValidSignature(this.state.Algorithm);
            if (!notFound) {
                PgpMessageUtil.BuildMimeMessage(this.state.Algorithm, this.socket, this.state.IsEncrypted, ((SessionBase) this).M.i(), this.state.Parameters, output as ByteBuffer2);
                this.AppendBodyBytes((output as ByteBuffer2).j());
            } else {
                throw new OpmlException(136, "The required message of OpenPGP could not be found.");
            }
        }
        public void OnAttribute(string name, string value, string[] values) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.v(name, value, values);
            }
        }
        public void OnMessage(string message) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.T(message);
            }
        }
        public void OnProgress(long bytes, int percent, int total, bool[] cancel) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.v(bytes, percent);
            }
        }
        public void OnInfo(string name, string value) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.a(name, value);
            }
        }
        public void OnWarning(string code, string text, string detail) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.a(code, text, detail);
            }
        }
        public void OnCount(string name, int count) {
            bool noWriter = writer == null;
            if (!noWriter) {
                writer.W(name, count);
            }
        }
    }
}
