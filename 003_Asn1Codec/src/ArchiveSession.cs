/*
 * Wraps an SMTP mailer so that the outgoing message bytes pass through a PgpProcessor before they
 * are sent. The constructor builds the shared session state (a PgpProcessor, a byte buffer and a
 * clear-signature flag) and keeps the owner as event listener when it implements IPackEmitter.
 * Most accessors forward straight to the processor. GetResponseText, GetConnectionTimeout and
 * GetBacklog run BuildMessage with modes 0, 1 and 2, which replace the message bytes with the
 * processor's output. Processor events are relayed to the listener when one exists.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using NS = nsoftware.Sys.Internal.Public;

namespace Asn1Codec {
    internal sealed partial class ArchiveSession : SmtpMailer, IPgpEventSink {
        /// <summary>
        /// Shared state for every method: A holds the PgpProcessor, B holds a ByteBuffer3 passed to
        /// AddHeaders, and k holds the clear-signature flag passed to WriteSignedOutput.
        /// </summary>
        private RsaPrivateCrtKeySpec.SessionState session;
        /// <summary>
        /// Stays null unless the owner implements IPackEmitter, so each relay handler checks it
        /// before calling.
        /// </summary>
        private IPackEmitter listener;

        public ArchiveSession(object owner, object context)
            : base(owner, context) {
            session = new RsaPrivateCrtKeySpec.SessionState();
            {
                bool notEmitter;
                object buffer = new ByteBuffer3();
                session.B = (ByteBuffer3) buffer;
                listener = null;
                object processor = new PgpProcessor(this, context);
                session.A = (PgpProcessor) processor;
                notEmitter = !(owner is IPackEmitter);
                if (!notEmitter) {
                    listener = (IPackEmitter) owner;
                }
                session.A.SetBinaryOutput(true);
                // Clear signature defaults to true and can be changed later through the
                // ClearSignature setting.
                bool clearSignature = true;
                session.k = clearSignature;
                session.B.l();
            }
        }

        public string IsFlagSet() {
            System.IComparable<string> value = session.A.GetSyncRoot();
            return (object) value as string;
        }

        public void SendText(string value) {
            session.A.ParseNumber(value);
        }

        public string GetSignerCertificate() {
            object value = session.A.GetSymmetricAlgorithm();
            return (string) value;
        }

        public void SetPassword4(string value) {
            session.A.SetSymmetricAlgorithm(value);
        }

        public string EndAllElements() {
            return session.A.GetHashAlgorithm();
        }

        public void SetFileHashAlgorithm(string value) {
            session.A.SetHashAlgorithm(value);
        }

        public EntryList IsIndenting() {
            ArrayList packets = session.A.GetSigningKeys();
            return (EntryList) (object) packets;
        }

        public EntryList GetQuoteChar() {
            ArrayList keys = session.A.GetEncryptionKeys();
            return (EntryList) (object) keys;
        }

        public void GetConnectionTimeout() {
            BuildMessage(1);
        }

        public void GetResponseText() {
            BuildMessage(0);
        }

        public void GetBacklog() {
            BuildMessage(2);
        }

        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            System.IComparable<string> result = "";
            // Each name handled here has two branches chosen by setting.i(): one builds a result
            // string from the current value, the other stores a value taken from the setting.
            if (setting.r("Comment")) {
                if (setting.i()) {
                    result = AtomFeed.ConcatValues<string, string>("", session.B.o(), 936, 913);
                } else {
                    session.B.x(setting.K());
                }
            } else if (setting.r("ClearSignature")) {
                if (setting.i()) {
                    result = NumberBlock.JoinPair<object, object>("", (object) session.k, 476, 409);
                } else {
                    session.k = setting.a();
                }
            } else if (setting.r("CompressionLevel") || setting.r("") || setting.r("LogLevel") || setting.r("VersionHeader") || setting.r("AutoSelectDSASignatureHashAlgorithm") || setting.r("EnsureValidDSASignatureHashAlgorithm")) {
                result = session.A.ReadSetting(setting);
            } else {
                // Any other name is passed to the base mailer, so SMTP settings still apply.
                result = base.ApplyConfigProperty(setting);
            }
            return (string) (object) result;
        }

        private void BuildMessage(int mode) {
            // A new buffer on each call, so output from an earlier build is never appended to.
            object output = new ByteBuffer3();
            object message = null;
            session.A.SetBinaryOutput(true);
            PgpMessageUtil.AddHeaders(session.A, session.B.o(), Settings.S());
            // The stream and temp-file inputs are cleared before SetInputMessage, which leaves the
            // byte array as the only input set here.
            session.A.SetInputStream(null);
            // This reads the current message bytes, so calling a mode method twice feeds the first
            // call's output back in as input.
            message = GetMessageBytes();
            session.A.SetTempFile((string) null);
            session.A.SetInputMessage((byte[]) message);
            PgpMessageUtil.WriteSignedOutput(session.A, mode, session.k, (ByteBuffer3) output);
            // The processed buffer contents become the message that the mailer sends.
            SetMessageBytes((output as ByteBuffer3).r());
        }

        void IPgpEventSink.OnItemNotified(int code, string text) { this.OnErrorReported(code, text); }

        public void OnFilesExtracting(string name, string value, string[] values) {
            if (listener != null) {
                listener.OnHeaders(name, value, values);
            }
        }

        public void OnEntryCompleted(string message) {
            if (listener != null) {
                listener.OnText(message);
            }
        }

        /// <summary>
        /// Only position and percent reach the listener. The total and cancel arguments are not
        /// forwarded.
        /// </summary>
        public void OnBytesProcessed(long position, int percent, int total, bool[] cancel) {
            if (listener != null) {
                listener.OnTransfer(position, percent);
            }
        }

        public void OnPasswordRequired(string name, string value) {
        }

        public void OnArchiveSaving(string name, string value, string detail) {
        }

        public void OnErrorReported(string name, int count) {
        }

        /// <summary>
        /// Returns the algorithm's encryptor, built from the key and IV already set on it.
        /// </summary>
        internal static ICryptoTransform CreateCryptoTransform<T0>(T0 algorithm, short key, short check)
            where T0 : SymmetricAlgorithm {
            return algorithm.CreateEncryptor();
        }

        internal static void FlushStream<T0>(T0 stream, short key, short check)
            where T0 : Stream {
            stream.Flush();
        }

        /// <summary>
        /// Fills info in place through the platform's CryptExportPublicKeyInfo call.
        /// </summary>
        internal static void ExportPublicKeyInfo(int provider, IntPtr handle, int flags, ref NS.CERT_PUBLIC_KEY_INFO info, short key, char check) {
            NS.CertMgrLib.CryptExportPublicKeyInfo(provider, handle, flags, ref info);
        }
    }
}
