using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using NS = nsoftware.Sys.Internal.Public;

namespace Asn1Codec {
    internal sealed partial class ArchiveSession : SmtpMailer, IDocumentWriter {
        private RsaFullParams.SessionState session;

        public ArchiveSession(object owner, object context)
            : base(owner, context) {
            session = new RsaFullParams.SessionState();
            {
                bool notEmitter;
                object buffer = new ByteBuffer2();
                session.B = (ByteBuffer2) buffer;
                listener = null;
                object processor = new PgpProcessor(this, context);
                session.A = (PgpProcessor) processor;
                notEmitter = !(owner is IPackEmitter);
                if (!notEmitter) {
                    listener = (IPackEmitter) owner;
                }
                session.A.SetArmored(true);
                bool clearSignature = true;
                session.k = clearSignature;
                session.B.K();
            }
        }

        public string IsFlagSet() {
            System.IComparable<string> value = session.A.GetCompressionMethod();
            return (object) value as string;
        }

        public void SendText(string value) {
            session.A.SetCompressionMethod(value);
        }

        public string GetSignerCertificate() {
            object value = session.A.GetSymmetricAlgorithm();
            return (string) value;
        }

        public void SetPassword4(string value) {
            session.A.SetSymmetricAlgorithm(value);
        }

        public string EndAllElements() {
            object value = session.A.GetSigningHashAlgorithm();
            return value as string;
        }

        public void SetFileHashAlgorithm(string value) {
            session.A.SetSigningHashAlgorithm(value);
        }

        public EntryList IsIndenting() {
            ArrayList packets = session.A.GetSignaturePackets();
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

        protected internal override string ApplySetting(IConfigReader setting) {
            System.IComparable<string> result = "";
            if (setting.X("Comment")) {
                if (!setting.t()) {
                    result = AtomFeed.ConcatValues<string, string>("", session.B.Q(), 936, 913);
                } else {
                    session.B.i(setting.W());
                }
            } else if (setting.X("ClearSignature")) {
                if (!setting.t()) {
                    result = NumberBlock.JoinPair<object, object>("", (object) session.k, 476, 409);
                } else {
                    session.k = setting.u();
                }
            } else if (setting.X("CompressionLevel") || setting.X("") || setting.X("LogLevel") || setting.X("VersionHeader") || setting.X("AutoSelectDSASignatureHashAlgorithm") || setting.X("EnsureValidDSASignatureHashAlgorithm")) {
                result = session.A.ReadConfig(setting);
            } else {
                result = base.ApplySetting(setting);
            }
            return (string) (object) result;
        }

        private void BuildMessage(int mode) {
            object output = new ByteBuffer2();
            object message = null;
            session.A.SetArmored(true);
            PgpMessageUtil.AddHeaders(session.A, session.B.Q(), Dc());
            session.A.SetInputStream(null);
            message = GetMessageBytes();
            session.A.SetPublicKeyringPath((string) null);
            session.A.SetInputMessage((byte[]) message);
            PgpMessageUtil.WriteSignedOutput(session.A, mode, session.k, (ByteBuffer2) output);
            SetMessageBytes((output as ByteBuffer2).j());
        }

        public void OnAttribute(string name, string value, string[] values) {
            if (listener != null) {
                listener.A(name, value, values);
            }
        }

        public void OnMessage(string message) {
            if (listener != null) {
                listener.T(message);
            }
        }

        public void OnProgress(long position, int percent, int total, bool[] cancel) {
            if (listener != null) {
                listener.k(position, percent);
            }
        }

        public void OnInfo(string name, string value) {
        }

        public void OnWarning(string name, string value, string detail) {
        }

        public void OnCount(string name, int count) {
        }

        internal static ICryptoTransform CreateCryptoTransform<T0>(T0 algorithm, short key, short check)
            where T0 : SymmetricAlgorithm {
            return algorithm.CreateEncryptor();
        }

        internal static void FlushStream<T0>(T0 stream, short key, short check)
            where T0 : Stream {
            stream.Flush();
        }

        internal static void ExportPublicKeyInfo(int provider, IntPtr handle, int flags, ref NS.CERT_PUBLIC_KEY_INFO info, short key, char check) {
            NS.CertMgrLib.CryptExportPublicKeyInfo(provider, handle, flags, ref info);
        }
    }
}
