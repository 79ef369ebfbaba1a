/*
 * Transforms the plain text body built by MimeMessageBuilder through a PgpProcessor, using an
 * integer mode. Execute turns on binary output and adds the comment header. It then processes only
 * the body or, when the processAttachments setting is on, the body followed by each attachment.
 * The body is converted through a ByteBuffer3, passed to WriteSignedOutput and written back with
 * SetPlainText. For attachments, mode 1 encodes and mode 2 encodes compressed, and both replace
 * the body under a .pgp name. Mode 0 keeps the attachment and adds a separate .sig record.
 * Settings arrive through ApplyConfigProperty, and processor events reach the owner only when it
 * is an IFrameWriter.
 */
namespace Asn1Codec {
    using MelmeTro;
    using System;
    using System.IO;

    internal sealed partial class PgpDetachedSigner : MimeMessageBuilder, IPgpEventSink {
        /// <summary>
        /// Holds the Comment setting text; Execute passes its o() value to
        /// PgpMessageUtil.AddHeaders on every run.
        /// </summary>
        private ByteBuffer3 MessageFormatter;
        private PgpProcessor HtmlRenderer;
        /// <summary>
        /// Value of the ClearSignature setting, true by default, which is passed to
        /// WriteSignedOutput for the body.
        /// </summary>
        private bool clearSignature;
        /// <summary>
        /// M carries the processAttachments setting (false by default), and x is the optional
        /// IFrameWriter that receives processor events.
        /// </summary>
        private PgpOptionsHost.PgpOptions options;
        public PgpDetachedSigner(object owner, object context) : base(owner, context) {
            bool notWriter;
            MessageFormatter = new ByteBuffer3();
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
            MessageFormatter.l();
        }
        public string GetQuoteChar() {
            return HtmlRenderer.GetSyncRoot();
        }
        public void SetStoreName(string value) {
            HtmlRenderer.ParseNumber(value);
        }
        public string GetTargetPath() {
            object value = HtmlRenderer.GetSymmetricAlgorithm();
            return (string) value;
        }
        public void SetSourcePath(string value) {
            HtmlRenderer.SetSymmetricAlgorithm(value);
        }
        public string GetSignerCertificate() {
            object value = HtmlRenderer.GetHashAlgorithm();
            return (string) value;
        }
        public void SetText(string value) {
            HtmlRenderer.SetHashAlgorithm(value);
        }
        public EntryList IsIndenting() {
            return HtmlRenderer.GetSigningKeys();
        }
        public EntryList GetHeaders() {
            return HtmlRenderer.GetEncryptionKeys();
        }
        /// <summary>
        /// EnsureStarted runs mode 1, GetOutputPath runs mode 0 and GetHost runs mode 2. Each call
        /// reprocesses the current plain text and, when enabled, the attachments.
        /// </summary>
        public void EnsureStarted() {
            this.Execute(1);
        }
        public void GetOutputPath() {
            this.Execute(0);
        }
        public void GetHost() {
            this.Execute(2);
        }
        /// <summary>
        /// Names are checked in order: processAttachments maps to options.M, Comment to the comment
        /// buffer, ClearSignature to clearSignature, the listed group to HtmlRenderer.ReadSetting,
        /// and anything else to the base class. For the first three, a true i() returns the current
        /// value as text; otherwise the new value is stored and an empty string is returned.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            bool notMatched = !setting.r("processAttachments");
            if (!notMatched) {
                notMatched = !setting.i();
                if (!notMatched) {
                    return "" + options.M;
                }
                PgpDetachedSigner self = this;
                bool processAttachments = setting.a();
                self.options.M = processAttachments;
            } else {
                notMatched = !setting.r("Comment");
                if (!notMatched) {
                    notMatched = !setting.i();
                    if (!notMatched) {
                        return MessageFormatter.o();
                    }
                    MessageFormatter.x(setting.K());
                } else {
                    notMatched = !setting.r("ClearSignature");
                    if (!notMatched) {
                        notMatched = !setting.i();
                        if (!notMatched) {
                            return "" + clearSignature;
                        }
                        clearSignature = setting.a();
                    } else {
                        notMatched = !setting.r("CompressionLevel") && !setting.r("") && !setting.r("LogLevel") && !setting.r("VersionHeader") && !setting.r("AutoSelectDSASignatureHashAlgorithm") && !setting.r("EnsureValidDSASignatureHashAlgorithm");
                        if (!notMatched) {
                            return HtmlRenderer.ReadSetting(setting);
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
        /// <summary>
        /// The body is turned into bytes through Settings.h and a ByteBuffer3 and handed to the
        /// processor as an in-memory message, with the input stream and temp file cleared. The same
        /// buffer is then given to WriteSignedOutput, and its o() text replaces the plain text.
        /// </summary>
        private void ProcessMessage(int mode) {
            object buffer = new ByteBuffer3();
            ((ByteBuffer3) buffer).F(Settings.h(this.GetPlainText()));
            HtmlRenderer.SetInputStream(null);
            HtmlRenderer.SetTempFile((string) null);
            HtmlRenderer.SetInputMessage((buffer as ByteBuffer3).r());
            PgpMessageUtil.WriteSignedOutput(HtmlRenderer, mode, clearSignature, buffer as ByteBuffer3);
            this.SetPlainText(((ByteBuffer3) buffer).o());
        }
        private void ProcessAttachments(int mode) {
            // The body is always processed first, so with processAttachments on, the body and the
            // attachments go through the same mode.
            this.ProcessMessage(mode);
            int count;
            bool fromStream;
            long length;
            object cause;
            // Mode 1 turns clear signing and binary output on, and every other mode turns both
            // off; this overrides the binary output that Execute set.
            bool test = !(mode == 1);
            if (!test) {
                HtmlRenderer.SetClearSigned(true);
                HtmlRenderer.SetBinaryOutput(true);
            } else {
                HtmlRenderer.SetBinaryOutput(false);
                HtmlRenderer.SetClearSigned(false);
            }
            // GetSyncRoot from the base supplies the attachment count used as the loop bound; with
            // zero, only the body is processed.
            count = base.GetSyncRoot();
            fromStream = false;
            length = 0;
            for (int index = 0; index < count; index++) {
                // An attachment with a non-empty disposition string is read from that path as a
                // temp file. One with an empty string is read from its body stream, and its length
                // is recorded first for the rewind after signing.
                test = GetAttachment(index).GetDisposition().Length <= 0;
                if (!test) {
                    fromStream = false;
                    HtmlRenderer.SetTempFile(GetAttachment(index).GetDisposition());
                    HtmlRenderer.SetInputStream(null);
                } else {
                    fromStream = true;
                    try {
                        length = GetAttachment(index).GetBody2().GetLength();
                    } catch (IOException error) {
                        cause = error;
                        throw new OpmlException(cause as IOException);
                    }
                    // Tells the processor not to close the attachment stream, which is still
                    // needed for the Seek after signing.
                    HtmlRenderer.QueryProperty("CloseInputStreamAfterProcess=false");
                    HtmlRenderer.SetInputStream(GetAttachment(index).GetBody2());
                    HtmlRenderer.SetTempFile((string) null);
                }
                // The in-memory input and the output file are cleared before each attachment, so
                // the result is taken from GetOutputMessage and no earlier input carries over.
                HtmlRenderer.SetInputMessage(SessionBase.EmptyBytes);
                HtmlRenderer.SetOutputFile(null);
                // Modes 1 and 2 replace the attachment: mode 1 calls Encode and mode 2 calls
                // EncodeCompressed. The output becomes the new body and .pgp is added to the file
                // name, so report.txt becomes report.txt.pgp. Modes outside 0 to 2 leave the
                // attachment as it is.
                test = mode != 1 && mode != 2;
                if (!test) {
                    test = !(mode == 1);
                    if (!test) {
                        HtmlRenderer.Encode();
                    } else {
                        HtmlRenderer.EncodeCompressed();
                    }
                    GetAttachment(index).AttachBody(new ByteStream2(HtmlRenderer.GetOutputMessage()));
                    GetAttachment(index).SetFileName(GetAttachment(index).GetFileName() + ".pgp");
                } else {
                    // Mode 0 keeps the original attachment and adds a detached signature to the
                    // SendSoml collection as a new record named after it with .sig, for example
                    // report.txt.sig.
                    test = !(mode == 0);
                    if (!test) {
                        HtmlRenderer.BooleanToDigit(true);
                        HtmlRenderer.EncodeSigned();
                        base.SendSoml().Add(new AttachmentRecord(GetAttachment(index).GetFileName() + ".sig", new ByteStream2(HtmlRenderer.GetOutputMessage())));
                        // Only stream-read attachments are wound back. Seek receives minus the
                        // length recorded in this same iteration, because fromStream and length
                        // are set together per attachment. An IOException is rethrown as
                        // OpmlException.
                        test = !fromStream;
                        if (!test) {
                            try {
                                GetAttachment(index).GetBody2().Seek(-length);
                            } catch (IOException error) {
                                Object seekCause = error;
                                throw new OpmlException(seekCause as IOException);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Binary output is turned on before the headers are added, and the comment text and
        /// Settings.S() value go to AddHeaders on every run.
        /// </summary>
        private void Execute(int mode) {
            HtmlRenderer.SetBinaryOutput(true);
            PgpMessageUtil.AddHeaders(HtmlRenderer, MessageFormatter.o(), Settings.S());
            bool notProcessAttachments = !options.M;
            if (!notProcessAttachments) {
                ProcessAttachments(mode);
            } else {
                ProcessMessage(mode);
            }
        }
        /// <summary>
        /// The call binds to an OnErrorReported overload that takes an int and a string, not to the
        /// empty (string, int) method at the end.
        /// </summary>
        void IPgpEventSink.OnItemNotified(int code, string text) { this.OnErrorReported(code, text); }
        public void OnFilesExtracting(string name, string value, string[] values) {
            bool noWriter = options.x == null;
            if (!noWriter) {
                options.x.OnHeaders(name, value, values);
            }
        }
        public void OnEntryCompleted(string message) {
            bool noWriter = options.x == null;
            if (!noWriter) {
                options.x.OnText(message);
            }
        }
        public void OnBytesProcessed(long bytes, int percent, int total, bool[] cancel) {
            bool noWriter = options.x == null;
            if (!noWriter) {
                options.x.OnTransfer(bytes, percent);
            }
        }
        /// <summary>
        /// The password, archive and (string, int) error callbacks accept and discard their events,
        /// unlike the three callbacks above.
        /// </summary>
        public void OnPasswordRequired(string name, string value) {
        }
        public void OnArchiveSaving(string code, string text, string detail) {
        }
        public void OnErrorReported(string name, int count) {
        }
    }
}
