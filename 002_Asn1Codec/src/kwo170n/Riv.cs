/*
 * Runs a TLS or SSL secure channel over a stream through the Windows security-context calls
 * wrapped by EMM, EMw, EMO and EMj. It obtains credentials, drives the client or server handshake,
 * checks the peer certificate, then encrypts outgoing data and decrypts incoming records. Received
 * bytes arrive through cs and are appended to the shared buffer m_State.s. ProcessReceived then
 * loops over ProcessHandshake while m_State.b is set, or over DecryptRecord once m_Connected is
 * set, and passes readable bytes to the stream m_State.J. Outgoing data goes through ln, which
 * encrypts in chunks once m_State.E is set and passes data through unchanged before any session
 * exists. The setters fill m_State and must run before sd, which resets the buffers, prepares
 * credentials and, for a client, sends the first handshake token; progress and errors are logged
 * to the listener m_State.c.
 */
using Eii = nsoftware.Sys.Internal.Public.SecHandle;
using System;
using System.Net.Sockets;

namespace kwo170n
{
    /// <summary>
    /// One instance holds one security context (m_State.h) and one credential wrapper at a time; sd
    /// replaces the credentials and FreeContext releases the context.
    /// </summary>
    internal sealed class Riv : RdS, Rwu
    {
        private const int c_WinIsClient = 1;
        private const int c_WinQueryInfo = 2;

        /// <summary>
        /// Status codes returned by the EMM handshake and decrypt calls. The SecI values are
        /// positive, and SecEIncompleteMessage is negative, so the status &lt; 0 tests treat it as
        /// a failure unless it is checked for first.
        /// </summary>
        private const int SecIContinueNeeded = 590610;
        private const int SecIContextExpired = 590615;
        private const int SecIIncompleteCredentials = 590624;
        private const int SecIRenegotiate = 590625;
        private const int SecEIncompleteMessage = -2146893032;
        /// <summary>
        /// Passed unchanged as the request flags to every context call: starting, continuing and
        /// closing the handshake, and building alerts. ProcessHandshake may add bit 2 on the server
        /// side.
        /// </summary>
        private const uint ContextRequestFlags = 49436u;
        /// <summary>
        /// Only used to log a warning when a received record's declared length reaches this size;
        /// processing still goes on.
        /// </summary>
        private const int MaxRecordSize = 16384;

        private bool m_Connected;
        private bool m_IsClient;
        private bool m_CredentialOption;
        /// <summary>
        /// Count of valid bytes in m_State.s. When connected, bytes before m_State.t are decrypted
        /// plaintext for the reader, and bytes from m_State.t up to this count are still waiting to
        /// be decrypted.
        /// </summary>
        private int m_BytesReceived;
        private int m_ChainFlags;
        private RiS m_Credentials;
        private RSS m_Context;
        public static bool ikp;
        public static bool ikq;
        /// <summary>
        /// Per-connection settings and runtime state shared by every method, among them the buffer
        /// s, the context handle h, the listener c and the stream J. It also holds the flags b
        /// (handshake running), E (encryption active, close notify still due) and Y (renegotiation
        /// pending).
        /// </summary>
        private Fu.x m_State;

        /// <summary>
        /// Computes two process-wide flags once. ikp is true only on OS version 5.1 and turns on
        /// the end-of-session check in DecryptRecord; ikq decides whether StartClientHandshake may
        /// offer the ALPN extension.
        /// </summary>
        static Riv() {
            ikp = false;
            ikq = false;
            Version osVersion = Environment.OSVersion.Version;
            ikp = osVersion.Major == 5 && osVersion.Minor == 1;

            try {
                // The value from EMa.g is split into a high 16-bit major part and a low 16-bit
                // build part. For example 0x00060003 gives major 6, build 3, so ikq is true, while
                // 0x00060002 leaves it false. If the call throws, ikq stays false and ALPN is
                // never offered.
                int schannelVersion = EMa.g();
                int buildNumber = schannelVersion & 0xFFFF;
                int majorVersion = schannelVersion >> 16;
                ikq = majorVersion > 6 || (majorVersion == 6 && buildNumber >= 3);
            } catch (Exception) {
                // Ignore the exception.
            }
        }

        /// <summary>
        /// Releases the security context if the object is collected without explicit cleanup.
        /// Exceptions are swallowed because one escaping a finalizer ends the process.
        /// </summary>
        ~Riv()
        {
            try {
                FreeContext();
            } catch {
            }
        }

        public void sj(string value) {
            m_State.m = value;
        }

        public void sb(string hostname) {
            m_State.i = hostname;
        }

        public void ss(bool value) {
            base.X = value;
        }

        public void sh(RSS context) {
            m_Context = context;
        }

        public object MM() {
            return m_Credentials;
        }

        /// <summary>
        /// The value must be an RiS or the cast throws; a null clears the held credentials, so the
        /// next sd obtains new ones.
        /// </summary>
        public void sM(object credentials) {
            m_Credentials = (RiS)credentials;
        }

        public void sF(int protocols) {
            m_State.d = protocols;
        }

        /// <summary>
        /// The session cache value is ignored.
        /// </summary>
        public void sV(TlsSessionCache value) {
        }

        public void hl(Ewa listener) {
            m_State.c = listener;
        }

        /// <summary>
        /// When true, sd first tries to keep the current credentials after checking them with W;
        /// when false, new credentials are obtained on every sd.
        /// </summary>
        public void sz(bool reuseCredentials) {
            m_State.p = reuseCredentials;
        }

        public void hA(bool includeChain) {
            m_State.U = includeChain;
        }

        /// <summary>
        /// Read by DecryptRecord. When renegotiation is allowed, a request sets m_State.Y so that
        /// ProcessReceived re-enters the handshake; otherwise an alert is sent. It also decides
        /// whether a decryption failure aborts before throwing.
        /// </summary>
        public void hx(bool allowRenegotiation) {
            m_State.g = allowRenegotiation;
        }

        public object MF() {
            return m_State.h;
        }

        public void v(string protocols) {
            m_State.q = protocols;
        }

        /// <summary>
        /// Returns the comma-separated protocol names collected by TryReadServerHello from the
        /// server's reply. sd resets it to empty, and only the client-side handshake fills it.
        /// </summary>
        public string m() {
            return m_State.X;
        }

        /// <summary>
        /// Starts or restarts a session on the given stream. m_State.c must be set first, because
        /// it is logged to here without a null check.
        /// </summary>
        public void sd(RHB stream) {
            m_State.J = stream;
            // The buffer is replaced on every start, so leftover data from an earlier session is
            // dropped; cs grows it later if a delivery does not fit.
            m_State.s = new byte[ComponentCore.b];
            m_BytesReceived = 0;
            m_State.t = 0;
            base.r = false;
            m_State.E = false;
            m_Connected = false;
            m_State.X = "";
            // The handshake is marked as running before any credential work, so ln refuses to send
            // until ProcessHandshake completes or fails.
            m_State.b = true;
            try {
                IntPtr contextHandle = m_Context == null ? IntPtr.Zero : m_Context.AP();
                // Reuse is tried only when requested. If W rejects the held credentials for the
                // current settings, they are disposed, and the next block creates new ones.
                if (m_State.p && m_Credentials != null) {
                    if (!m_Credentials.W(m_State.d, m_IsClient, base.X, m_CredentialOption, m_State.O, m_State.m, m_State.f, contextHandle)) {
                        m_Credentials.Dispose();
                        m_Credentials = null;
                    }
                }
                if (!m_State.p || m_Credentials == null) {
                    try {
                        if (m_Credentials != null) {
                            m_Credentials.Dispose();
                            m_Credentials = null;
                        }
                        // The result of EMw.R is wrapped as an RiS over an Eii handle, o is given
                        // the same settings, and the enabled protocol set is logged.
                        object credential = EMw.R(m_State.d, m_IsClient, base.X, m_CredentialOption, m_State.O, m_State.m, m_State.f, contextHandle, null);
                        m_Credentials = new RiS((Eii)credential);
                        m_Credentials.o(m_State.d, m_IsClient, base.X, m_CredentialOption, m_State.O, m_State.m, m_State.f, contextHandle);
                        m_State.c.nU(DescribeEnabledProtocols(m_State.d));
                    } catch (EMp ex) {
                        throw new CodedException(ex, 273, ex.Message);
                    }
                }
                // Only the client sends first; a server waits for the peer's data to come in
                // through cs.
                if (m_IsClient) {
                    m_State.c.nU("Starting secure channel handshake.");
                    StartClientHandshake();
                }
                m_State.t = m_BytesReceived;
            } catch (Exception ex) {
                throw new CodedException(ex);
            }
        }

        /// <summary>
        /// Reports whether bytes can be read now. Once connected, only decrypted bytes count. With
        /// no handshake running and no session, the whole buffer counts. During a handshake nothing
        /// is readable.
        /// </summary>
        public bool Mh() {
            if (m_Connected) {
                return m_State.t > 0;
            }
            if (!m_State.b) {
                return m_BytesReceived > 0;
            }
            return false;
        }

        /// <summary>
        /// Copies from the front of m_State.s and shifts the rest down. Example: connected, 10
        /// bytes buffered with m_State.t = 6, and a request for 100 bytes into a 50-byte array at
        /// offset 0. That gives min(50,100) = 50, then min(6,50) = 6; 6 bytes are copied, 4 move to
        /// the front, m_BytesReceived becomes 4 and m_State.t becomes 0.
        /// </summary>
        public int cb(byte[] buffer, int offset, int count) {
            count = Math.Min(buffer.Length - offset, count);
            if (m_Connected) {
                count = Math.Min(m_State.t, count);
            } else {
                count = Math.Min(m_BytesReceived, count);
            }
            Array.Copy(m_State.s, 0, buffer, offset, count);
            Array.Copy(m_State.s, count, m_State.s, 0, m_BytesReceived - count);
            m_BytesReceived -= count;
            if (m_Connected) {
                m_State.t -= count;
            }
            // After the peer has ended the session (base.r) and the last byte has been read, the
            // close notify is answered and the stream is told through jF(true).
            if (base.r && m_BytesReceived == 0) {
                SendCloseNotify();
                m_State.J.jF(true);
            }
            return count;
        }

        /// <summary>
        /// Entry point for bytes from the network. A count of 0 is passed on as the peer having
        /// closed the connection.
        /// </summary>
        public void cs(byte[] data, int offset, int count) {
            lock (m_State.A) {
                // Grows to exactly the needed size plus one byte. For example, a 16-byte buffer
                // holding 10 bytes that gets a 20-byte delivery becomes a 31-byte buffer.
                if (count > m_State.s.Length - m_BytesReceived) {
                    byte[] grown = new byte[m_BytesReceived + count + 1];
                    Array.Copy(m_State.s, 0, grown, 0, m_State.s.Length);
                    m_State.s = grown;
                }
                Array.Copy(data, offset, m_State.s, m_BytesReceived, count);
                // ProcessReceived adds count to m_BytesReceived itself, so the copy must land at
                // the old end of the data first.
                ProcessReceived(count);
            }
        }

        /// <summary>
        /// Runs the handshake or decryption over everything now buffered, starts a renegotiation if
        /// one is pending, then hands readable bytes to the stream.
        /// </summary>
        private void ProcessReceived(int count) {
            // During a handshake, a zero count ends handshake mode, so the later steps treat the
            // buffer as unsecured data.
            if (count == 0) {
                if (m_State.b) {
                    m_State.c.nU("Remote end disconnected during SSL handshake.");
                    m_State.b = false;
                }
            } else {
                m_BytesReceived += count;
                if (m_State.b) {
                    m_State.c.nU("Receiving " + count + " bytes of handshake data.");
                }
                // The loop goes on while ProcessHandshake or DecryptRecord reports more input past
                // m_State.t. An incomplete record returns false and waits for the next delivery.
                bool more = m_Connected || m_State.b;
                while (more) {
                    // A server answers a pending renegotiation inside the loop by going back to
                    // handshake mode, so the peer's new handshake bytes already buffered are
                    // processed at once.
                    if (m_State.Y && !m_IsClient) {
                        m_State.b = true;
                        m_State.Y = false;
                    }
                    if (m_State.b) {
                        more = ProcessHandshake();
                    } else if (m_Connected) {
                        more = DecryptRecord();
                    } else {
                        more = false;
                    }
                }
            }
            // A client starts a renegotiation after the loop by sending a new handshake token.
            if (m_State.Y) {
                if (m_IsClient) {
                    StartClientHandshake();
                }
                m_State.b = true;
                m_State.Y = false;
            }
            // Outside a handshake, readable bytes are offered to the stream with co, which returns
            // how many it took. Only those are removed, and the rest shift to the front. When not
            // connected, the whole buffer is passed on unchanged.
            if (!m_State.b) {
                int available = m_Connected ? m_State.t : m_BytesReceived;
                available = m_State.J.co(m_State.s, 0, available);
                if (m_Connected) {
                    m_State.t -= available;
                }
                m_BytesReceived -= available;
                Array.Copy(m_State.s, available, m_State.s, 0, m_BytesReceived);
            }
            if (base.r && m_BytesReceived == 0) {
                m_State.J.jF(true);
            }
        }

        /// <summary>
        /// Sends data on the stream. It encrypts once a session is active, passes data through
        /// unchanged before one exists, and refuses to send during a handshake or after the session
        /// ended.
        /// </summary>
        public void ln(byte[] data, int offset, int count, int kind) {
            lock (m_State.V) {
                ((ComponentCore)this).B();
                if (m_State.b) {
                    // Sending is refused with socket error 10035 while a handshake runs.
                    throw new SocketException(10035);
                }
                if (m_State.E) {
                    // Data is split into chunks no larger than m_State.k from QueryStreamSizes.
                    // Each chunk is placed in m_State.l after m_State.r leading bytes and passed
                    // to EMM.i with the trailer size and the context, and the length EMM.i returns
                    // is sent. For example, 40000 bytes with a limit of 16384 go out as 16384,
                    // 16384 and 7232.
                    while (count > 0) {
                        int chunk = Math.Min(count, m_State.k);
                        Array.Copy(data, offset, m_State.l, m_State.r, chunk);
                        int length = 0;
                        try {
                            length = EMM.i(m_State.l, m_State.r, m_State.w, chunk, m_State.h);
                        } catch (EMp ex) {
                            throw new CodedException(ex, 283, ex.Message);
                        }
                        m_State.J.lp(m_State.l, 0, length, 1, chunk);
                        // Kind 2 passes jh a separate array holding this chunk's plaintext, and
                        // kind 3 passes null; other kinds skip jh. The network send always uses
                        // kind 1.
                        if (kind == 2) {
                            // The copy holds the current chunk.
                            byte[] copy = new byte[chunk];
                            Array.Copy(data, offset, copy, 0, chunk);
                            m_State.J.jh(copy);
                        } else if (kind == 3) {
                            m_State.J.jh(null);
                        }
                        count -= chunk;
                        offset += chunk;
                    }
                } else {
                    // Once a secured session has ended (close notify sent or received), nothing
                    // more is sent: WSAESHUTDOWN (10058).
                    if (m_Connected || base.r) {
                        throw new SocketException(10058);
                    }
                    // Before any secure session exists, the data goes to the stream unchanged with
                    // the caller's kind.
                    m_State.J.lp(data, offset, count, kind, count);
                }
            }
        }

        /// <summary>
        /// Sends the client's first handshake token, with the ALPN extension when protocols are set
        /// and ikq allows it.
        /// </summary>
        private void StartClientHandshake() {
            EiB outBuffer = default(EiB);
            uint contextAttributes = 0u;
            ulong expiry = 0ul;
            int status = 0;
            byte[] alpnExtension = BuildAlpnExtension();
            // When the system check failed, the protocol list is dropped with a logged warning,
            // and the handshake goes on without it.
            if (alpnExtension != null && !ikq) {
                alpnExtension = null;
                if (m_State.c != null) {
                    m_State.c.nU("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
                }
            }
            if (alpnExtension == null) {
                status = EMM.Q(m_Credentials.T(), m_State.i, ContextRequestFlags, ref contextAttributes, ref expiry, ref m_State.h, (byte[])null, 0u, ref outBuffer);
            } else {
                status = EMM.Q(m_Credentials.T(), m_State.i, ContextRequestFlags, ref contextAttributes, ref expiry, ref m_State.h, alpnExtension, 18u, ref outBuffer);
            }
            // A token is sent only when the call asks to continue and produced output. The output
            // buffer is released in the finally block even if logging or sending throws. Any other
            // status sends nothing here.
            if (status == SecIContinueNeeded && outBuffer.e != 0 && EMM.f(outBuffer) != IntPtr.Zero) {
                try {
                    if (m_State.c != null) {
                        m_State.c.nU(DescribeCipherSuites(EMM.D(outBuffer)));
                        m_State.c.nU("Sending " + outBuffer.e + " bytes of handshake data.");
                    }
                    SendToken(outBuffer);
                    m_State.b = true;
                } finally {
                    EMM.P(outBuffer);
                }
            }
        }

        /// <summary>
        /// Feeds buffered input to the handshake, sends any reply token, checks the peer
        /// certificate on completion, and returns whether more complete input remains to process.
        /// </summary>
        private bool ProcessHandshake() {
            EiB[] buffers = new EiB[2];
            EiB outBuffer = default(EiB);
            uint contextAttributes = 0u;
            ulong expiry = 0ul;
            int status = 0;
            uint flags = ContextRequestFlags;
            bool isServer = !m_IsClient;
            // Names the peer in logs and errors: a server checks the client's certificate, and a
            // client checks the server's.
            string party = isServer ? "client" : "server";

            if (isServer && base.X) {
                flags |= 2u;
            }
            // The input buffer, both counts, the credential handle and the role are passed in. The
            // results come back in status, outBuffer, m_State.h and contextAttributes.
            status = EMM.i(m_State.s, buffers, flags, m_Credentials.T(), isServer, m_BytesReceived, m_State.t, ref outBuffer, ref m_State.h, ref contextAttributes, ref expiry);
            // Tokens are logged and sent on success, on continue, and also on a failure whose
            // returned attributes include bit 16384. That way a failing handshake still sends its
            // output before the error is handled below.
            if (status == 0 || status == SecIContinueNeeded || (status < 0 && (contextAttributes & 16384u) != 0u)) {
                if (isServer) {
                    // The received and outgoing hello data is parsed only for logging.
                    // GetHandshakeType returns -1 on malformed data, which skips this.
                    if (GetHandshakeType(m_State.s) == 1) {
                        m_State.c.nU(DescribeCipherSuites(m_State.s));
                        m_State.c.nU(DescribeVersion(EMM.D(outBuffer)));
                        m_State.c.nU(DescribeSelectedCipherSuite(EMM.D(outBuffer)));
                    }
                } else {
                    if (GetHandshakeType(m_State.s) == 2) {
                        int recordLength = 0;
                        if (TryReadServerHello(m_State.s, ref recordLength)) {
                            m_State.c.nU(DescribeVersion(m_State.s));
                            m_State.c.nU(DescribeSelectedCipherSuite(m_State.s));
                            if (recordLength >= MaxRecordSize) {
                                m_State.c.nU("Error in response record: The server returned a record larger than the maximum supported size (16K).");
                            }
                        }
                    }
                }
                if (outBuffer.e != 0 && EMM.f(outBuffer) != IntPtr.Zero) {
                    try {
                        m_State.c.nU("Sending " + outBuffer.e + " bytes of handshake data.");
                        SendToken(outBuffer);
                    } finally {
                        EMM.P(outBuffer);
                    }
                }
            }
            // An incomplete message leaves the buffer as it is and stops the loop until more bytes
            // arrive.
            if (status == SecEIncompleteMessage) {
                return false;
            }
            // Any other failure ends handshake mode and reports code 276 through
            // CompleteHandshake. It then sends a close notify if one is due and notifies an RdL
            // listener through Abort.
            if (status < 0) {
                string message = string.Format("Error during handshake: {0}", EMY.u(status));
                m_State.b = false;
                CompleteHandshake(new CodedException(276, message));
                Abort();
                return false;
            }
            // m_BytesReceived is reset to m_State.t and then adjusted by EMM.T from buffers; the
            // return value below compares it with m_State.t to decide whether another pass is
            // needed.
            m_BytesReceived = m_State.t;
            EMM.T(m_State.s, buffers, ref m_BytesReceived);
            if (status == 0) {
                // The peer certificate is always checked on the client side, and on the server
                // side only when base.X is set.
                if (!isServer || base.X) {
                    IntPtr certContext = IntPtr.Zero;
                    string statusText = null;
                    string subject = null;
                    string issuer = null;
                    string chainPem = null;
                    try {
                        // A failure to get or verify the certificate is reported through
                        // ReportError, which does not throw, and leaves result nonzero.
                        int result = EMM.u(m_State.h, ref certContext);
                        if (result != 0) {
                            string message = "Can't find " + party + " certificate. Error " + result.ToString("X8");
                            m_State.c.nU(message);
                            ReportError(new CodedException(280, message));
                        } else {
                            result = VerifyCertificate(certContext, isServer ? "" : m_State.i, (uint)(isServer ? 1 : 2), ref statusText, ref subject, ref issuer, ref chainPem);
                            if (result != 0) {
                                string message = "Error verifying " + party + " certificate: " + result.ToString("X8");
                                m_State.c.nU(message);
                                ReportError(new CodedException(280, message));
                            }
                        }
                        // The listener's j call receives a one-element array it may change, and
                        // the value after the call decides acceptance. A listener can therefore
                        // accept a certificate that failed verification, or reject one that
                        // passed.
                        bool[] accept = new bool[] { result == 0 };
                        m_State.c.j(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(chainPem), subject, issuer, statusText, accept);
                        if (!accept[0]) {
                            m_State.c.nU(party + " certificate verification failed. Aborting connection...");
                            Exception error = new SystemException(party + " certificate verification failed. Connection aborted.");
                            m_State.b = false;
                            CompleteHandshake(error);
                            Abort();
                            return false;
                        }
                    } finally {
                        if (certContext != IntPtr.Zero) {
                            EMj.i(certContext);
                        }
                    }
                }
                // Only after acceptance does handshake mode end, encryption turn on for ln and
                // reads switch to decrypted data. QueryStreamSizes sets the chunk and buffer sizes
                // that ln needs.
                m_State.b = false;
                m_State.E = true;
                m_Connected = true;
                m_State.c.nU(DescribeConnection());
                QueryStreamSizes();
                CompleteHandshake(null);
            }
            // The server asked for a client certificate; returning true makes ProcessReceived call
            // again at once.
            if (status == SecIIncompleteCredentials) {
                m_State.c.nU("Client certificate requested from server.");
                return true;
            }
            return m_BytesReceived > m_State.t;
        }

        /// <summary>
        /// Returns one certificate as PEM text. It passes the encoded bytes through TextByteUtil.J
        /// and TextByteUtil.r with the label "CERTIFICATE" and decodes the result as text; missing
        /// encoded bytes throw.
        /// </summary>
        private string GetCertificatePem(IntPtr certContext) {
            byte[] encoded = EMw.C(certContext);
            if (encoded == null || encoded.Length == 0) {
                throw new Exception();
            }
            byte[] pem = TextByteUtil.r(TextByteUtil.J(encoded), "CERTIFICATE");
            return Asn1Codec.PemEncodingHelper.DecodeAsciiText(pem);
        }

        /// <summary>
        /// Decrypts the record starting at m_State.t. It handles end-of-session and renegotiation
        /// statuses, and returns whether more undecrypted input follows.
        /// </summary>
        private bool DecryptRecord() {
            EiB[] buffers = new EiB[4];
            int status = EMM.u(buffers, m_State.h, m_State.s, m_State.t, m_BytesReceived);
            if (status == SecEIncompleteMessage) {
                return false;
            }
            // On OS 5.1 the end of session is detected by hand. After a successful call, if a
            // buffer past the first has type value 1 and zero length, and the byte at m_State.t is
            // 21, the status is treated as SecIContextExpired.
            if (ikp && status == 0) {
                for (int index = 1; index < buffers.Length; index++) {
                    if (buffers[index].f == 1u && buffers[index].e == 0) {
                        if (m_State.s[m_State.t] == 21) {
                            status = SecIContextExpired;
                        }
                        break;
                    }
                }
            }
            // base.r makes cb and ProcessReceived signal the stream once the buffer drains. The
            // local close notify goes out if it has not been sent yet.
            if (status == SecIContextExpired) {
                base.r = true;
                m_Connected = false;
                m_State.c.nU("Remote end signaled end of session.");
                if (m_State.E) {
                    SendCloseNotify();
                }
            } else if (status == SecIRenegotiate) {
                if (m_State.g) {
                    m_State.Y = true;
                } else {
                    m_State.c.nU("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                    SendAlert(false, 100);
                }
            } else if (status != 0) {
                if (!m_State.g) {
                    Abort();
                }
                throw new CodedException(284, "Error decrypting data: " + EMY.u(status));
            }
            // EMM.f updates both counts from the output buffers. This runs for the end-of-session
            // and renegotiation statuses as well, but the return value is false once m_Connected
            // is cleared.
            EMM.f(m_State.s, buffers, ref m_State.t, ref m_BytesReceived);
            return m_Connected && m_BytesReceived > m_State.t;
        }

        /// <summary>
        /// Builds the certificate chain and checks it against the policy for serverName and
        /// authType (1 when checking a client, 2 when checking a server). It returns the policy
        /// status and fills the subject, issuer, status text and PEM output.
        /// </summary>
        private int VerifyCertificate(IntPtr certContext, string serverName, uint authType, ref string statusText, ref string subject, ref string issuer, ref string chainPem) {
            IntPtr chainContext = IntPtr.Zero;
            chainPem = "";
            int result = 0;
            subject = EMw.FC(certContext);
            issuer = EMw.g(certContext);
            try {
                try {
                    // Fail always throws, so a chain error (274) or a policy-check error (275)
                    // leaves this method by exception, and the returns after Fail are never
                    // reached. The finally block still frees the chain.
                    chainContext = EMO.P(certContext, m_ChainFlags);
                } catch (EMp ex) {
                    result = 274;
                    Fail(new CodedException(ex));
                    return result;
                }
                ECg policyStatus = default(ECg);
                if (!EMM.Q(serverName, chainContext, authType, m_State.n, ref policyStatus)) {
                    result = 275;
                    Fail(new CodedException(275, "Cannot verify certificate chain: " + EMY.B()));
                    return result;
                }
                // The result is the policy status itself, so any nonzero status is a failure to
                // the caller. statusText starts with the server name and the status in eight hex
                // digits; for example, a client checking host h with 0x800B0109 gets "h [800B0109]
                // A certification chain processed...". Status 0 replaces all of this with "OK".
                result = (int)policyStatus.F;
                statusText = serverName + " [" + policyStatus.F.ToString("X8") + "] ";
                switch (policyStatus.F) {
                    case 0u:
                        statusText = "OK";
                        break;
                    case 0x80096004u:
                        statusText += "The signature of the certificate cannot be verified.";
                        break;
                    case 0x80096019u:
                        statusText += "The certificate's basic constraints are invalid or missing.";
                        break;
                    case 0x80092010u:
                        statusText += "The certificate or signature has been revoked.";
                        break;
                    case 0x80092013u:
                        statusText += "Since the revocation server was offline, the called function was not able to complete the revocation check.";
                        break;
                    case 0x800B0101u:
                        statusText += "A required certificate is not within its validity period.";
                        break;
                    case 0x800B0102u:
                        statusText += "The validity periods of the certification chain do not nest correctly.";
                        break;
                    case 0x800B0103u:
                        statusText += "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
                        break;
                    case 0x800B0106u:
                        statusText += "A certificate is being used for a non permitted purpose.";
                        break;
                    case 0x800B0109u:
                        statusText += "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                        break;
                    case 0x800B010Au:
                        statusText += "A chain of certificates was not correctly created.";
                        break;
                    case 0x800B010Cu:
                        statusText += "A certificate in the chain has been explicitly revoked by its issuer.";
                        break;
                    case 0x800B010Du:
                        statusText += "The root certificate is a testing certificate and policy settings disallow test certificates.";
                        break;
                    case 0x800B010Eu:
                        statusText += "The revocation process could not continue. The certificates could not be checked.";
                        break;
                    case 0x800B010Fu:
                        statusText += "The certificate's CN name does not match the passed value.";
                        break;
                    case 0x800B0110u:
                        statusText += "The certificate is not valid for the requested usage.";
                        break;
                    default:
                        statusText += "(unknown status code)";
                        break;
                }
                // With m_State.U set, every certificate of every simple chain is PEM-encoded and
                // joined with CRLF; otherwise only the peer's own certificate is returned.
                if (m_State.U && chainContext != IntPtr.Zero) {
                    IntPtr simpleChain = EMO.J(chainContext);
                    int chainCount = EMO.a(chainContext);
                    for (int chainIndex = 0; chainIndex < chainCount; chainIndex++) {
                        IntPtr element = EMO.D(simpleChain);
                        int elementCount = EMO.u(simpleChain);
                        // The walk through a chain stops early at an element with no certificate.
                        for (int elementIndex = 0; elementIndex < elementCount && EMO.P(element) != IntPtr.Zero; elementIndex++) {
                            IntPtr elementCert = EMO.P(element);
                            if (chainPem.Length > 0) {
                                chainPem += "\r\n";
                            }
                            chainPem += GetCertificatePem(elementCert);
                            element = EMO.r(element);
                        }
                        simpleChain = EMO.i(simpleChain);
                    }
                } else {
                    chainPem = GetCertificatePem(certContext);
                }
            } finally {
                if (chainContext != IntPtr.Zero) {
                    EMj.N(chainContext);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the per-message sizes of the new context. Any failure goes through Fail and
        /// therefore throws out of ProcessHandshake.
        /// </summary>
        private void QueryStreamSizes() {
            EiZ sizes = default(EiZ);
            int status = EMM.g(m_State.h, ref sizes);
            if (status != 0) {
                Fail(new SystemException("Could not retrieve needed SSL parameters from the system: 0x" + status.ToString("x")));
            } else {
                m_State.r = sizes.e;
                m_State.k = sizes.j;
                m_State.w = sizes.K;
                try {
                    // The scratch buffer for ln holds m_State.r leading bytes, up to m_State.k
                    // data bytes and m_State.w trailing bytes; for example, sizes 5, 16384 and 36
                    // give 16425 bytes.
                    m_State.l = new byte[m_State.r + m_State.k + m_State.w];
                } catch (SystemException ex) {
                    Fail(ex);
                }
            }
        }

        /// <summary>
        /// Reports a non-fatal error without throwing. The stream gets it through jM and a
        /// ComponentCore listener through YI, with the code from T; a plain exception is first
        /// wrapped in a CodedException.
        /// </summary>
        private void ReportError(Exception error) {
            CodedException failure;
            if (error is CodedException) {
                failure = (CodedException)error;
            } else {
                failure = new CodedException(error);
            }
            if (m_State.J != null) {
                m_State.J.jM(failure);
            }
            if (m_State.c != null) {
                ComponentCore listener = m_State.c as ComponentCore;
                if (listener != null) {
                    listener.YI(failure.T(), error.Message);
                }
            }
        }

        /// <summary>
        /// Copies the token out with EMM.D and writes it to the stream as kind 1; with no stream,
        /// the token is dropped.
        /// </summary>
        private void SendToken(EiB token) {
            byte[] data = EMM.D(token);
            if (m_State.J != null) {
                m_State.J.lp(data, 0, data.Length, 1, data.Length);
            }
        }

        /// <summary>
        /// Releases the context through EMj.frc and clears the handle, so a second call does
        /// nothing.
        /// </summary>
        private void FreeContext() {
            if (m_State.h != null) {
                EMj.frc.Invoke(m_State.h);
                m_State.h = null;
            }
        }

        /// <summary>
        /// Sends the local end-of-session token once. It does nothing unless m_State.E is set.
        /// </summary>
        private void SendCloseNotify() {
            if (!m_State.E) {
                return;
            }
            EiB outBuffer = default(EiB);
            uint contextAttributes = 0u;
            ulong expiry = 0ul;
            // If EMM.v fails, nothing is sent and m_State.E stays set, so a later call tries
            // again.
            if (EMM.v(ref outBuffer, ref m_State.h) < 0) {
                return;
            }
            int status = EMM.Q(m_Credentials.T(), m_State.i, ContextRequestFlags, ref contextAttributes, ref expiry, ref m_State.h, (byte[])null, 0u, ref outBuffer);
            if (status >= 0) {
                if (EMM.f(outBuffer) != IntPtr.Zero && outBuffer.e != 0) {
                    try {
                        SendToken(outBuffer);
                    } finally {
                        EMM.P(outBuffer);
                    }
                }
            }
            // E is cleared after an attempt even if the token call failed. ln then no longer
            // encrypts, and another close notify is not sent.
            m_State.E = false;
        }

        /// <summary>
        /// Public close step. Any exception from sending the close notify is handed to dl instead
        /// of propagating.
        /// </summary>
        public void MV() {
            try {
                SendCloseNotify();
            } catch (Exception ex) {
                dl(ex);
            }
        }

        /// <summary>
        /// Sends a close notify if one is due, then tells an RdL listener through me.
        /// </summary>
        private void Abort() {
            MV();
            if (m_State.c != null) {
                RdL listener = m_State.c as RdL;
                if (listener != null) {
                    listener.me();
                }
            }
        }

        /// <summary>
        /// Builds an alert with the role and the fatal flag and sends it. DecryptRecord uses this
        /// with fatal false and 100 to refuse renegotiation. A build failure throws.
        /// </summary>
        private void SendAlert(bool fatal, int alert) {
            EiB outBuffer = default(EiB);
            int status = EMM.T(ref outBuffer, m_Credentials.T(), m_State.h, ContextRequestFlags, !m_IsClient, fatal, (uint)alert);
            if (status < 0) {
                throw new CodedException(string.Format("Error during build alert message: {0}", EMY.u(status)));
            }
            if (EMM.f(outBuffer) != IntPtr.Zero && outBuffer.e != 0) {
                try {
                    SendToken(outBuffer);
                } finally {
                    EMM.P(outBuffer);
                }
            }
        }

        /// <summary>
        /// Protocol values are matched in pairs, for example 1024 and 2048 both print TLS1.2.
        /// Unknown protocol, cipher, hash and key-exchange values print in hex.
        /// </summary>
        private string DescribeConnection() {
            Eiu info = default(Eiu);
            if (EMM.O(m_State.h, ref info) != 0) {
                return "Connection info not available.";
            }
            string text = "Negotiated SSL parameters:";
            uint hashBits = 0u;
            text += " Protocol: ";
            switch (info.o) {
                case 1024u:
                case 2048u:
                    text += "TLS1.2";
                    break;
                case 256u:
                case 512u:
                    text += "TLS1.1";
                    break;
                case 64u:
                case 128u:
                    text += "TLS1";
                    break;
                case 16u:
                case 32u:
                    text += "SSL3";
                    break;
                case 4u:
                case 8u:
                    text += "SSL2";
                    break;
                case 1u:
                case 2u:
                    text += "PCT1";
                    break;
                default:
                    text += info.o.ToString("X8");
                    break;
            }
            text += " Cipher: ";
            switch (info.f) {
                case 26625:
                    text += "RC4";
                    break;
                case 26115:
                    text += "Triple DES";
                    break;
                case 26114:
                    text += "RC2";
                    break;
                case 26113:
                case 26124:
                    text += "DES";
                    break;
                case 26122:
                    text += "Skipjack";
                    break;
                case 26126:
                case 26127:
                case 26128:
                case 26129:
                    text += "AES";
                    break;
                default:
                    text += info.f.ToString("X4");
                    break;
            }
            text = text + " Cipher strength: " + info.W;
            text += " Hash: ";
            switch (info.l) {
                case 32771:
                    text += "MD5";
                    hashBits = 128u;
                    break;
                case 32772:
                    text += "SHA";
                    hashBits = 160u;
                    break;
                case 32780:
                    text += "SHA256";
                    hashBits = 256u;
                    break;
                case 32781:
                    text += "SHA384";
                    hashBits = 384u;
                    break;
                case 32782:
                    text += "SHA512";
                    hashBits = 512u;
                    break;
                default:
                    text += info.l.ToString("X4");
                    break;
            }
            // Hash strength uses the reported value unless it is 0, then the bit size set by the
            // hash switch. For example, SHA256 with a reported 0 prints 256, while an unknown hash
            // with 0 prints 0.
            text = text + " Hash strength: " + (info.r == 0u ? hashBits : info.r);
            text += " Key exchange: ";
            switch (info.K) {
                case 9216:
                case 41984:
                    text += "RSA";
                    break;
                case 43524:
                    text += "KEA";
                    break;
                case 43522:
                    text += "DH Ephemeral";
                    break;
                case 44550:
                    text += "ECDH Ephemeral RSA";
                    break;
                default:
                    text += info.K.ToString("X4");
                    break;
            }
            text = text + " Key exchange strength: " + info.h;
            return text;
        }

        /// <summary>
        /// Always throws the given exception; callers rely on this to leave at once.
        /// </summary>
        private void Fail(Exception error) {
            throw error;
        }

        /// <summary>
        /// Ends a handshake for listeners and the stream. A failure is wrapped as a CodedException
        /// and passed to dl. The RdL listener's jh receives it, or null on success, and the
        /// stream's sM is always called.
        /// </summary>
        private void CompleteHandshake(Exception error) {
            CodedException failure = null;
            if (error != null) {
                if (error is CodedException) {
                    failure = (CodedException)error;
                } else {
                    failure = new CodedException(error);
                }
                dl(failure);
            }
            if (m_State.c != null) {
                RdL listener = m_State.c as RdL;
                if (listener != null) {
                    listener.jh(failure);
                }
            }
            if (m_State.J != null) {
                m_State.J.sM();
            }
        }

        /// <summary>
        /// Builds the ALPN extension bytes from the comma-separated m_State.q, or returns null when
        /// that is empty. Each name is written as one length byte followed by its bytes, and names
        /// longer than 255 characters are skipped.
        /// </summary>
        private byte[] BuildAlpnExtension() {
            if (TextByteUtil.ca(m_State.q)) {
                return null;
            }
            RvT extension = new RvT();
            string[] protocols = TextByteUtil.Bv(m_State.q, ",");
            if (protocols.Length == 0) {
                return null;
            }
            RvT protocolList = new RvT();
            for (int index = 0; index < protocols.Length; index++) {
                if (protocols[index].Length <= 255) {
                    protocolList.uP((byte)(protocols[index].Length & 255));
                    protocolList.uu(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(protocols[index]));
                }
            }
            byte[] list = protocolList.r();
            // The list is preceded by three values: its length plus 6, then 2, then its length.
            // For example, "h2,http/1.1" gives a 3 + 9 = 12 byte list and a leading value of 18.
            extension.uI(list.Length + 4 + 2);
            extension.uI(2);
            extension.uY(list.Length);
            extension.uu(list);
            return extension.r();
        }

        /// <summary>
        /// Parses the received hello for logging and for the server's protocol names. It returns
        /// false when the record is not fully buffered or any read fails, and recordLength gets the
        /// declared record length.
        /// </summary>
        private bool TryReadServerHello(byte[] data, ref int recordLength) {
            try {
                Rvp reader = new Rvp();
                reader.u(data);
                reader.P();
                reader.L();
                recordLength = reader.L();
                // A record whose declared length plus 5 exceeds the buffer is not complete yet, so
                // parsing stops.
                if (recordLength + 5 > data.Length) {
                    return false;
                }
                if (recordLength >= MaxRecordSize) {
                    m_State.c.nU("Error in response record: The server returned a record larger than the maximum supported size (16K).");
                }
                reader.P();
                reader.K();
                reader.L();
                reader.uh(32);
                reader.uh(reader.P());
                reader.L();
                reader.P();
                int extensionsLength = reader.L();
                while (extensionsLength > 0) {
                    int extensionType = reader.L();
                    int extensionLength = reader.L();
                    // Extension type 16 holds a list of length-prefixed names, each appended to
                    // m_State.X with a comma separator; each name uses its length plus one byte of
                    // the list.
                    if (extensionType == 16) {
                        int listLength = reader.L();
                        while (listLength > 0) {
                            int nameLength = reader.P();
                            if (m_State.X.Length > 0) {
                                m_State.X = m_State.X + ",";
                            }
                            m_State.X = m_State.X + Asn1Codec.PemEncodingHelper.DecodeAsciiText(reader.uh(nameLength));
                            listLength -= nameLength + 1;
                        }
                    } else {
                        reader.uh(extensionLength);
                    }
                    // Each extension uses 4 bytes plus its data length. A malformed length makes a
                    // read fail, which the catch turns into false, and names already appended stay
                    // in m_State.X.
                    extensionsLength -= 4 + extensionLength;
                }
            } catch {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the value read after three leading fields, or -1 if the data is too short or
        /// malformed; ProcessHandshake compares it with 1 on the server and 2 on the client.
        /// </summary>
        private int GetHandshakeType(byte[] data) {
            try {
                Rvp reader = new Rvp();
                reader.u(data);
                reader.P();
                reader.L();
                reader.L();
                return reader.P();
            } catch {
                return -1;
            }
        }

        /// <summary>
        /// Lists every cipher suite in the hello, by the names from RwO.v, separated by semicolons
        /// and indented lines. Parse errors are caught, so logging never throws here.
        /// </summary>
        private string DescribeCipherSuites(byte[] data) {
            Riw text = new Riw();
            try {
                Rvp reader = new Rvp();
                reader.u(data);
                reader.P();
                reader.L();
                reader.L();
                reader.P();
                reader.K();
                reader.L();
                reader.uh(32);
                reader.uh(reader.P());
                // The list length counts bytes and each suite uses two, so a length of 6 gives
                // three suites, each masked to 16 bits.
                int count = reader.L() / 2;
                text.Fz("Cipher Suites:\r\n    ");
                for (int index = 0; index < count; index++) {
                    int suite = reader.L() & 65535;
                    if (index > 0) {
                        text.Fz(";\r\n    ");
                    }
                    text.Fz(RwO.v(suite));
                }
            } catch {
                text.O(0);
            }
            return text.B();
        }

        /// <summary>
        /// Skips the same leading fields as DescribeCipherSuites, but then reads the single suite
        /// chosen in the reply.
        /// </summary>
        private string DescribeSelectedCipherSuite(byte[] data) {
            Riw text = new Riw();
            try {
                Rvp reader = new Rvp();
                reader.u(data);
                reader.P();
                reader.L();
                reader.L();
                reader.P();
                reader.K();
                reader.L();
                reader.uh(32);
                reader.uh(reader.P());
                int suite = reader.L() & 65535;
                text.Fz("Selected Cipher Suite: ");
                text.Fz(RwO.v(suite));
            } catch {
                text.O(0);
            }
            return text.B();
        }

        /// <summary>
        /// Reads the version after the first field. For example, 771 prints TLS1.2 and any unlisted
        /// value prints as "Unknown (n)".
        /// </summary>
        private string DescribeVersion(byte[] data) {
            Riw text = new Riw();
            try {
                Rvp reader = new Rvp();
                reader.u(data);
                reader.P();
                int version = reader.L();
                text.Fz("Selected TLS Version: ");
                switch (version) {
                    case 771:
                        text.Fz("TLS1.2");
                        break;
                    case 770:
                        text.Fz("TLS1.1");
                        break;
                    case 769:
                        text.Fz("TLS1.0");
                        break;
                    case 768:
                        text.Fz("SSL3.0");
                        break;
                    default:
                        text.Fz("Unknown (" + version + ")");
                        break;
                }
            } catch {
                text.O(0);
            }
            return text.B();
        }

        /// <summary>
        /// Each version tests a pair of bits that matches the pairs in DescribeConnection. For
        /// example, 3072 | 192 gives "Enabling TLS versions: TLS1.2 TLS1.0 ", with a trailing
        /// space.
        /// </summary>
        private string DescribeEnabledProtocols(int protocols) {
            string text = "Enabling TLS versions: ";
            if ((protocols & 3072L) != 0L) {
                text += "TLS1.2 ";
            }
            if ((protocols & 768L) != 0L) {
                text += "TLS1.1 ";
            }
            if ((protocols & 192L) != 0L) {
                text += "TLS1.0 ";
            }
            if ((protocols & 48L) != 0L) {
                text += "SSL3.0 ";
            }
            if ((protocols & 12L) != 0L) {
                text += "SSL2.0 ";
            }
            if ((protocols & 3221225472L) != 0L) {
                text += "UNI ";
            }
            if ((protocols & 3L) != 0L) {
                text += "PCT1";
            }
            return text;
        }
    }
}
