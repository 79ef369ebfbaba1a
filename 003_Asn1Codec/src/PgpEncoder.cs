/*
 * Transforms the MailMessage body and, optionally, its attachments with a PgpProcessor, using an
 * integer mode. Execute turns on binary output and adds the comment header. It then runs
 * ProcessMessage alone, or ProcessAttachments when IsOpen, which holds the processAttachments
 * setting, is true. The text from IsRunningOnMono is converted through a ByteBuffer3, passed to
 * WriteSignedOutput with the ClearSignature value and stored with SetTls12SignatureAlgorithms. For
 * attachments, mode 1 encodes, mode 2 encodes compressed and mode 0 adds a .sig record. Processor
 * events are relayed to the owner when it is an IRowEmitter.
 */
namespace Asn1Codec {
    using MelmeTro;
    using System;
    using System.IO;

    internal sealed class PgpEncoder : MailMessage, IPgpEventSink {
        /// <summary>
        /// Holds the Comment setting text, whose o() value Execute passes to AddHeaders.
        /// </summary>
        private ByteBuffer3 eventSink;
        private PgpProcessor processor;
        /// <summary>
        /// IsDone stores the ClearSignature setting (true by default), and Outcome holds the
        /// optional IRowEmitter that receives processor events.
        /// </summary>
        private OperationDispatcher.Completion completion;
        public PgpEncoder(object owner, object context) : base(owner, context) {
            completion = new OperationDispatcher.Completion();
            eventSink = new ByteBuffer3();
            bool notEmitter;
            object none = null;
            completion.Outcome = none as IRowEmitter;
            processor = new PgpProcessor(this, context);
            // Outcome is set only when the owner implements IRowEmitter; the cast through
            // IBaseSink yields the same object.
            notEmitter = !(owner is IRowEmitter);
            if (!notEmitter) {
                IBaseSink sink;
                PgpEncoder self = this;
                sink = (IRowEmitter) owner;
                self.completion.Outcome = (IRowEmitter) sink;
            }
            bool processAttachments = false;
            // IsOpen is inherited and carries the processAttachments setting; it starts false, so
            // by default only the body is processed.
            this.IsOpen = processAttachments;
            completion.IsDone = true;
            eventSink.l();
        }
        public string GetCompressionId() {
            object value = processor.GetSyncRoot();
            return (string) value;
        }
        public void SetRecipient(string value) {
            processor.ParseNumber(value);
        }
        public string GetConnectionTimeout() {
            object value = processor.GetSymmetricAlgorithm();
            return (string) value;
        }
        public void SetComment(string value) {
            processor.SetSymmetricAlgorithm(value);
        }
        public string IsIndenting() {
            object value = processor.GetHashAlgorithm();
            return (string) value;
        }
        public void QueueMessage(string value) {
            processor.SetHashAlgorithm(value);
        }
        public EntryList IsConnected() {
            object value = processor.GetSigningKeys();
            return (EntryList) value;
        }
        public EntryList GetCompressionLevel() {
            object value = processor.GetEncryptionKeys();
            return (EntryList) value;
        }
        /// <summary>
        /// GetLevel runs mode 1, GetTargetPath runs mode 0 and GetQuoteChar runs mode 2, and each
        /// reprocesses the current content.
        /// </summary>
        public void GetLevel() {
            this.Execute(1);
        }
        public void GetTargetPath() {
            this.Execute(0);
        }
        public void GetQuoteChar() {
            this.Execute(2);
        }
        /// <summary>
        /// processAttachments maps to IsOpen, Comment to eventSink, ClearSignature to
        /// completion.IsDone, the listed group to the processor, and other names to the base class.
        /// A true i() returns the stored value as text; otherwise the new value is stored and an
        /// empty string is returned.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            bool notMatched = !setting.r("processAttachments");
            if (!notMatched) {
                notMatched = !setting.i();
                if (!notMatched) {
                    return "" + this.IsOpen;
                }
                this.IsOpen = setting.a();
            } else {
                notMatched = !setting.r("Comment");
                if (!notMatched) {
                    notMatched = !setting.i();
                    if (!notMatched) {
                        return eventSink.o();
                    }
                    eventSink.x(setting.K());
                } else {
                    notMatched = !setting.r("ClearSignature");
                    if (!notMatched) {
                        notMatched = !setting.i();
                        if (!notMatched) {
                            return "" + completion.IsDone;
                        }
                        PgpEncoder self = this;
                        bool clearSignature = setting.a();
                        self.completion.IsDone = clearSignature;
                    } else {
                        notMatched = !setting.r("CompressionLevel") && !setting.r("") && !setting.r("LogLevel") && !setting.r("VersionHeader") && !setting.r("AutoSelectDSASignatureHashAlgorithm") && !setting.r("EnsureValidDSASignatureHashAlgorithm");
                        if (!notMatched) {
                            return processor.ReadSetting(setting);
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
        /// <summary>
        /// The processor gets the body as an in-memory message with stream and temp-file input
        /// cleared. The same buffer then collects the result of WriteSignedOutput before its o()
        /// text is stored.
        /// </summary>
        private void ProcessMessage(int mode) {
            object buffer = new ByteBuffer3();
            ((ByteBuffer3) buffer).F(Settings.h(this.IsRunningOnMono()));
            processor.SetInputStream(null);
            processor.SetTempFile((string) null);
            processor.SetInputMessage(((ByteBuffer3) buffer).r());
            PgpMessageUtil.WriteSignedOutput(processor, mode, completion.IsDone, buffer as ByteBuffer3);
            this.SetTls12SignatureAlgorithms((buffer as ByteBuffer3).o());
        }
        private void ProcessAttachments(int mode) {
            this.ProcessMessage(mode);
            // Binary output is turned off here after the body pass, so it holds for every
            // attachment; only mode 1 turns on clear signing.
            processor.SetBinaryOutput(false);
            bool test = !(mode == 1);
            if (!test) {
                processor.SetClearSigned(true);
            } else {
                processor.SetClearSigned(false);
            }
            // GetThreadCulture supplies the attachment count used as the loop bound; with zero,
            // only the body is processed.
            int count = base.GetThreadCulture();
            bool fromStream = false;
            long length = 0;
            for (int index = 0; index < count; index++) {
                // A non-empty disposition string is used as a temp-file path. Otherwise the body
                // stream is used, its length is saved for winding it back after signing, and
                // CloseInputStreamAfterProcess=false keeps the processor from closing it.
                test = GetAttachment(index).GetDisposition().Length <= 0;
                if (!test) {
                    fromStream = false;
                    processor.SetTempFile(GetAttachment(index).GetDisposition());
                    processor.SetInputStream(null);
                } else {
                    fromStream = true;
                    try {
                        length = GetAttachment(index).GetBody2().GetLength();
                    } catch (IOException error) {
                        Object cause = error;
                        throw new OpmlException(cause as IOException);
                    }
                    processor.QueryProperty("CloseInputStreamAfterProcess=false");
                    processor.SetInputStream(GetAttachment(index).GetBody2());
                    processor.SetTempFile((string) null);
                }
                // The in-memory input and the output file are cleared before each attachment, so
                // the result is read from GetOutputMessage and no earlier input carries over.
                processor.SetInputMessage(SessionBase.EmptyBytes);
                processor.SetOutputFile(null);
                test = mode != 1 && mode != 2;
                if (!test) {
                    test = !(mode == 1);
                    if (!test) {
                        processor.Encode();
                    } else {
                        processor.EncodeCompressed();
                    }
                    // The old file name is captured before the body and file name change, so the
                    // comparison below still sees the original.
                    object fileName = GetAttachment(index).GetFileName();
                    GetAttachment(index).AttachBody(new ByteStream2(processor.GetOutputMessage()));
                    GetAttachment(index).SetFileName(((string) fileName) + ".pgp");
                    // The display name is renamed only if it matched the old file name. If both
                    // are report.txt, both become report.txt.pgp; with the name Report and the
                    // file report.txt, only the file name changes.
                    test = !(GetAttachment(index).GetName() == (string) fileName);
                    if (!test) {
                        GetAttachment(index).SetName(((string) fileName) + ".pgp");
                    }
                } else {
                    // Mode 0 leaves the attachment in place and adds its detached signature as a
                    // .sig record to the IsMasterThreadEnabled collection; modes outside 0 to 2
                    // change nothing.
                    test = !(mode == 0);
                    if (!test) {
                        processor.BooleanToDigit(true);
                        processor.EncodeSigned();
                        base.IsMasterThreadEnabled().Add(new AttachmentRecord(GetAttachment(index).GetFileName() + ".sig", new ByteStream2(processor.GetOutputMessage())));
                        // A stream-read attachment gets Seek with minus the length stored in this
                        // same iteration, and an IOException is rethrown as OpmlException.
                        test = !fromStream;
                        if (!test) {
                            try {
                                GetAttachment(index).GetBody2().Seek(-length);
                            } catch (IOException error) {
                                Object cause = error;
                                throw new OpmlException(cause as IOException);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The binary output set here applies to the body pass; ProcessAttachments switches it off
        /// only after that pass has run.
        /// </summary>
        private void Execute(int mode) {
            processor.SetBinaryOutput(true);
            PgpMessageUtil.AddHeaders(processor, eventSink.o(), Settings.S());
            bool notOpen = !this.IsOpen;
            if (!notOpen) {
                ProcessAttachments(mode);
            } else {
                this.ProcessMessage(mode);
            }
        }
        /// <summary>
        /// The call binds to an OnErrorReported overload that takes an int and a string, not to the
        /// empty (string, int) method at the end.
        /// </summary>
        void IPgpEventSink.OnItemNotified(int code, string text) { this.OnErrorReported(code, text); }
        public void OnFilesExtracting(string name, string value, string[] values) {
            bool noEmitter = completion.Outcome == null;
            if (!noEmitter) {
                completion.Outcome.OnHeaders(name, value, values);
            }
        }
        public void OnEntryCompleted(string message) {
            bool noEmitter = completion.Outcome == null;
            if (!noEmitter) {
                completion.Outcome.OnText(message);
            }
        }
        public void OnBytesProcessed(long bytes, int percent, int total, bool[] cancel) {
            bool noEmitter = completion.Outcome == null;
            if (!noEmitter) {
                completion.Outcome.OnTransfer(bytes, percent);
            }
        }
        /// <summary>
        /// The password, archive and (string, int) error callbacks ignore their events.
        /// </summary>
        public void OnPasswordRequired(string name, string value) {
        }
        public void OnArchiveSaving(string code, string text, string detail) {
        }
        public void OnErrorReported(string name, int count) {
        }
    }
}
