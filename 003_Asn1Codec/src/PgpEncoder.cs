namespace Asn1Codec {
    using MelmeTro;
    using System;
    using System.IO;

    internal sealed class PgpEncoder : MailMessage, IDocumentWriter {
        private PgpProcessor processor;
        private OperationDispatcher.Completion completion;
        public PgpEncoder(object owner, object context) : base(owner, context) {
            completion = new OperationDispatcher.Completion();
            eventSink = new ByteBuffer2();
            bool notEmitter;
            object none = null;
            completion.Outcome = none as IRowEmitter;
            processor = new PgpProcessor(this, context);
            notEmitter = !(owner is IRowEmitter);
            if (!notEmitter) {
                IBaseSink sink;
                PgpEncoder self = this;
                sink = (IRowEmitter) owner;
                self.completion.Outcome = (IRowEmitter) sink;
            }
            bool processAttachments = false;
            this.IsOpen = processAttachments;
            completion.IsDone = true;
            eventSink.K();
        }
        public string GetCompressionId() {
            object value = processor.GetCompressionMethod();
            return (string) value;
        }
        public void SetRecipient(string value) {
            processor.SetCompressionMethod(value);
        }
        public string GetConnectionTimeout() {
            object value = processor.GetSymmetricAlgorithm();
            return (string) value;
        }
        public void SetComment(string value) {
            processor.SetSymmetricAlgorithm(value);
        }
        public string IsIndenting() {
            object value = processor.GetSigningHashAlgorithm();
            return (string) value;
        }
        public void QueueMessage(string value) {
            processor.SetSigningHashAlgorithm(value);
        }
        public EntryList IsConnected() {
            object value = processor.GetSignaturePackets();
            return (EntryList) value;
        }
        public EntryList GetCompressionLevel() {
            object value = processor.GetEncryptionKeys();
            return (EntryList) value;
        }
        public void GetLevel() {
            this.Execute(1);
        }
        public void GetTargetPath() {
            this.Execute(0);
        }
        public void GetQuoteChar() {
            this.Execute(2);
        }
        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            bool notMatched = !setting.X("processAttachments");
            if (!notMatched) {
                notMatched = !setting.t();
                if (!notMatched) {
                    return "" + this.IsOpen;
                }
                this.IsOpen = setting.u();
            } else {
                notMatched = !setting.X("Comment");
                if (!notMatched) {
                    notMatched = !setting.t();
                    if (!notMatched) {
                        return "" + eventSink.Q();
                    }
                    eventSink.i(setting.W());
                } else {
                    notMatched = !setting.X("ClearSignature");
                    if (!notMatched) {
                        notMatched = !setting.t();
                        if (!notMatched) {
                            return "" + completion.IsDone;
                        }
                        PgpEncoder self = this;
                        bool clearSignature = setting.u();
                        self.completion.IsDone = clearSignature;
                    } else {
                        notMatched = !setting.X("CompressionLevel") && !setting.X("") && !setting.X("LogLevel") && !setting.X("VersionHeader") && !setting.X("AutoSelectDSASignatureHashAlgorithm") && !setting.X("EnsureValidDSASignatureHashAlgorithm");
                        if (!notMatched) {
                            return processor.ReadConfig(setting);
                        }
                        return base.ApplyConfigProperty(setting);
                    }
                }
            }
            return "";
        }
        protected internal override bool UpdateDeadline() {
            bool enabled = false;
            return enabled;
        }
        private void ProcessMessage(int mode) {
            object buffer = new ByteBuffer2();
            ((ByteBuffer2) buffer).u(((SessionBase) this).M.i(this.IsRunningOnMono()));
            processor.SetInputStream(null);
            processor.SetPublicKeyringPath((string) null);
            processor.SetInputMessage(((ByteBuffer2) buffer).j());
            PgpMessageUtil.WriteSignedOutput(processor, mode, completion.IsDone, buffer as ByteBuffer2);
            this.SetTls12SignatureAlgorithms((buffer as ByteBuffer2).Q());
        }
        private void ProcessAttachments(int mode) {
            this.ProcessMessage(mode);
            processor.SetArmored(false);
            bool test = !(mode == 1);
            if (!test) {
                processor.SetDetached(true);
            } else {
                processor.SetDetached(false);
            }
            int count = base.GetConnectionTimeout();
            bool fromStream = false;
            long length = 0;
            for (int index = 0; index < count; index++) {
                test = GetAttachment(index).GetTag().Length <= 0;
                if (!test) {
                    fromStream = false;
                    processor.SetPublicKeyringPath(GetAttachment(index).GetTag());
                    processor.SetInputStream(null);
                } else {
                    fromStream = true;
                    try {
                        length = GetAttachment(index).GetTarget().GetLength();
                    } catch (IOException error) {
                        Object cause = error;
                        throw new OpmlException(cause as IOException);
                    }
                    ((SessionBase) processor).SetFileHashAlgorithm("CloseInputStreamAfterProcess=false");
                    processor.SetInputStream(GetAttachment(index).GetTarget());
                    processor.SetPublicKeyringPath((string) null);
                }
                processor.SetInputMessage(SessionBase.v);
                processor.SetSigningAlgorithm(null);
                test = mode != 1 && mode != 2;
                if (!test) {
                    test = !(mode == 1);
                    if (!test) {
                        processor.StartEncrypt();
                    } else {
                        processor.StartClearSign();
                    }
                    object fileName = GetAttachment(index).i();
                    GetAttachment(index).SetTarget(new ByteStream2(processor.GetOutputMessage()));
                    GetAttachment(index).S(((string) fileName) + ".pgp");
                    test = !(GetAttachment(index).u() == (string) fileName);
                    if (!test) {
                        GetAttachment(index).SetName(((string) fileName) + ".pgp");
                    }
                } else {
                    test = !(mode == 0);
                    if (!test) {
                        processor.SetUseMemoryMode(true);
                        processor.StartSign();
                        base.GetLevel().Add(new AttachmentRecord(((string) GetAttachment(index).i()) + ".sig", new ByteStream2(processor.GetOutputMessage())));
                        test = !fromStream;
                        if (!test) {
                            try {
                                GetAttachment(index).GetTarget().Seek(-length);
                            } catch (IOException error) {
                                Object cause = error;
                                throw new OpmlException(cause as IOException);
                            }
                        }
                    }
                }
            }
        }
        private void Execute(int mode) {
            processor.SetArmored(true);
            PgpMessageUtil.AddHeaders(processor, eventSink.Q(), this.GetEncoding());
            bool notOpen = !this.IsOpen;
            if (!notOpen) {
                ProcessAttachments(mode);
            } else {
                this.ProcessMessage(mode);
            }
        }
        public void OnAttribute(string name, string value, string[] values) {
            bool noEmitter = completion.Outcome == null;
            if (!noEmitter) {
                completion.Outcome.j(name, value, values);
            }
        }
        public void OnMessage(string message) {
            bool noEmitter = completion.Outcome == null;
            if (!noEmitter) {
                completion.Outcome.r(message);
            }
        }
        public void OnProgress(long bytes, int percent, int total, bool[] cancel) {
            bool noEmitter = completion.Outcome == null;
            if (!noEmitter) {
                completion.Outcome.L(bytes, percent);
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
