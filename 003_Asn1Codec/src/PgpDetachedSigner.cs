namespace Asn1Codec {
    using MelmeTro;
    using System;
    using System.IO;

    internal sealed class PgpDetachedSigner : MimeMessageBuilder, IDocumentWriter {
        private bool clearSignature;
        private PgpOptionsHost.PgpOptions options;
        public PgpDetachedSigner(object owner, object context) : base(owner, context) {
            bool notWriter;
            MessageFormatter = new ByteBuffer2();
            object none = null;
            options.x = none as IFrameWriter;
            HtmlRenderer = new PgpProcessor(this, context);
            notWriter = !(owner is IFrameWriter);
            if (!notWriter) {
                object writer;
                PgpDetachedSigner self = this;
                writer = (IFrameWriter) owner;
                self.options.x = writer as IFrameWriter;
            }
            bool processAttachments = false;
            options.M = processAttachments;
            clearSignature = true;
            MessageFormatter.K();
        }
        public string GetQuoteChar() {
            object value = HtmlRenderer.GetCompressionMethod();
            return value as string;
        }
        public void SetStoreName(string value) {
            HtmlRenderer.SetCompressionMethod(value);
        }
        public string GetTargetPath() {
            object value = HtmlRenderer.GetSymmetricAlgorithm();
            return (string) value;
        }
        public void SetSourcePath(string value) {
            HtmlRenderer.SetSymmetricAlgorithm(value);
        }
        public string GetSignerCertificate() {
            object value = HtmlRenderer.GetSigningHashAlgorithm();
            return (string) value;
        }
        public void SetText(string value) {
            HtmlRenderer.SetSigningHashAlgorithm(value);
        }
        public EntryList IsIndenting() {
            object value = HtmlRenderer.GetSignaturePackets();
            return value as EntryList;
        }
        public EntryList GetHeaders() {
            object value = HtmlRenderer.GetEncryptionKeys();
            return value as EntryList;
        }
        public void EnsureStarted() {
            this.Execute(1);
        }
        public void GetOutputPath() {
            this.Execute(0);
        }
        public void GetHost() {
            this.Execute(2);
        }
        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            bool notMatched = !setting.X("processAttachments");
            if (!notMatched) {
                notMatched = !setting.t();
                if (!notMatched) {
                    return "" + options.M;
                }
                PgpDetachedSigner self = this;
                bool processAttachments = setting.u();
                self.options.M = processAttachments;
            } else {
                notMatched = !setting.X("Comment");
                if (!notMatched) {
                    notMatched = !setting.t();
                    if (!notMatched) {
                        return "" + MessageFormatter.Q();
                    }
                    MessageFormatter.i(setting.W());
                } else {
                    notMatched = !setting.X("ClearSignature");
                    if (!notMatched) {
                        notMatched = !setting.t();
                        if (!notMatched) {
                            return "" + clearSignature;
                        }
                        clearSignature = setting.u();
                    } else {
                        notMatched = !setting.X("CompressionLevel") && !setting.X("") && !setting.X("LogLevel") && !setting.X("VersionHeader") && !setting.X("AutoSelectDSASignatureHashAlgorithm") && !setting.X("EnsureValidDSASignatureHashAlgorithm");
                        if (!notMatched) {
                            return HtmlRenderer.ReadConfig(setting);
                        }
                        return base.ApplyConfigProperty(setting);
                    }
                }
            }
            return "";
        }
        protected internal override bool GetPollInterval() {
            bool useTempFile = false;
            return useTempFile;
        }
        private void ProcessMessage(int mode) {
            object buffer = new ByteBuffer2();
            ((ByteBuffer2) buffer).u(((SessionBase) this).M.i(this.GetPlainText()));
            HtmlRenderer.SetInputStream(null);
            HtmlRenderer.SetPublicKeyringPath((string) null);
            HtmlRenderer.SetInputMessage((buffer as ByteBuffer2).j());
            PgpMessageUtil.WriteSignedOutput(HtmlRenderer, mode, clearSignature, buffer as ByteBuffer2);
            this.SetPlainText(((ByteBuffer2) buffer).Q());
        }
        private void ProcessAttachments(int mode) {
            this.ProcessMessage(mode);
            int count;
            bool fromStream;
            long length;
            object cause;
            bool test = !(mode == 1);
            if (!test) {
                HtmlRenderer.SetDetached(true);
                HtmlRenderer.SetArmored(true);
            } else {
                HtmlRenderer.SetArmored(false);
                HtmlRenderer.SetDetached(false);
            }
            count = base.GetHeaders();
            fromStream = false;
            length = 0;
            for (int index = 0; index < count; index++) {
                test = GetAttachment(index).GetTag().Length <= 0;
                if (!test) {
                    fromStream = false;
                    HtmlRenderer.SetPublicKeyringPath(GetAttachment(index).GetTag());
                    HtmlRenderer.SetInputStream(null);
                } else {
                    fromStream = true;
                    try {
                        length = GetAttachment(index).GetTarget().GetLength();
                    } catch (IOException error) {
                        cause = error;
                        throw new OpmlException(cause as IOException);
                    }
                    ((SessionBase) HtmlRenderer).SetFileHashAlgorithm("CloseInputStreamAfterProcess=false");
                    HtmlRenderer.SetInputStream(GetAttachment(index).GetTarget());
                    HtmlRenderer.SetPublicKeyringPath((string) null);
                }
                HtmlRenderer.SetInputMessage(SessionBase.v);
                HtmlRenderer.SetSigningAlgorithm(null);
                test = mode != 1 && mode != 2;
                if (!test) {
                    test = !(mode == 1);
                    if (!test) {
                        HtmlRenderer.StartEncrypt();
                    } else {
                        HtmlRenderer.StartClearSign();
                    }
                    GetAttachment(index).SetTarget(new ByteStream2(HtmlRenderer.GetOutputMessage()));
                    GetAttachment(index).S(((string) GetAttachment(index).i()) + ".pgp");
                } else {
                    test = !(mode == 0);
                    if (!test) {
                        HtmlRenderer.SetUseMemoryMode(true);
                        HtmlRenderer.StartSign();
                        base.GetHost().Add(new AttachmentRecord(((string) GetAttachment(index).i()) + ".sig", new ByteStream2(HtmlRenderer.GetOutputMessage())));
                        test = !fromStream;
                        if (!test) {
                            try {
                                GetAttachment(index).GetTarget().Seek(-length);
                            } catch (IOException error) {
                                Object seekCause = error;
                                throw new OpmlException(seekCause as IOException);
                            }
                        }
                    }
                }
            }
        }
        private void Execute(int mode) {
            HtmlRenderer.SetArmored(true);
            PgpMessageUtil.AddHeaders(HtmlRenderer, MessageFormatter.Q(), this.GetEncoding());
            bool notProcessAttachments = !options.M;
            if (!notProcessAttachments) {
                ProcessAttachments(mode);
            } else {
                ProcessMessage(mode);
            }
        }
        public void OnAttribute(string name, string value, string[] values) {
            bool noWriter = options.x == null;
            if (!noWriter) {
                options.x.n(name, value, values);
            }
        }
        public void OnMessage(string message) {
            bool noWriter = options.x == null;
            if (!noWriter) {
                options.x.I(message);
            }
        }
        public void OnProgress(long bytes, int percent, int total, bool[] cancel) {
            bool noWriter = options.x == null;
            if (!noWriter) {
                options.x.u(bytes, percent);
            }
        }
        public void OnInfo(string name, string value) {
        }
        public void OnWarning(string code, string text, string detail) {
        }
        public void OnCount(string name, int count) {
        }
    }
}
