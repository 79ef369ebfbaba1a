/*
 * Runs one TLS session over a transport through the SSPI security-context calls. The owner sets
 * options, calls StartHandshake, then passes each received chunk to WriteHandshakeData and sends
 * plaintext through WriteApplicationData. Received bytes collect in dataBuffer, where
 * processBufferedPackets calls continueHandshake until the context is complete and then calls
 * decryptReceivedData, handing plaintext to the application sink kept in state.Formatter. A shared
 * state object carries the credential handle, the direction flags, the buffer counters and the
 * negotiated record sizes between these paths. Progress text and the certificate decision go to
 * the alert sink, and closing runs handleShutdown, which sends the close token at most once per
 * secured session.
 */
using System;
using System.Net.Sockets;

using nsoftware.Sys.Internal.Public;

namespace Asn1Codec {
	internal sealed partial class SslConnection : ExpectSession, IProtocolHandler {

		private const int FirstTimeMode = 1;
		private const int SinglePassMode = 2;

		/// <summary>
		/// SSPI status values compared with call results; the negative ones (high bit set, as in
		/// SEC_E_INCOMPLETE_MESSAGE) are errors, which continueHandshake and decryptReceivedData
		/// detect with a &lt; 0 test.
		/// </summary>
		private const int SEC_E_OK = 0;
		private const int SEC_I_CONTINUE_NEEDED = 0x00090312;
		private const int SEC_I_CONTEXT_EXPIRED = 0x00090317;
		private const int SEC_I_INCOMPLETE_CREDENTIALS = 0x00090320;
		private const int SEC_I_RENEGOTIATE = 0x00090321;
		private const int SEC_E_INCOMPLETE_MESSAGE = unchecked((int)0x80090318);

		// replay and sequence detection, confidentiality, allocated memory, extended errors, stream
		private const uint RequestFlags = 0xC11C;

        /// <summary>
        /// True while handshake tokens are being exchanged; WriteApplicationData refuses writes
        /// with 10035, HasPendingData reports false and processBufferedPackets routes data to
        /// continueHandshake.
        /// </summary>
        bool inHandshake = false;
		bool authenticateRemote;
		/// <summary>
		/// When true, get_chain collects every certificate of every chain as joined PEM text;
		/// otherwise only the peer's own certificate is encoded.
		/// </summary>
		bool fullChainRequested;
		/// <summary>
		/// Decides in decryptReceivedData whether a renegotiate request is honoured or answered
		/// with an alert, and whether a decrypt error disconnects.
		/// </summary>
		bool allowRenegotiation;
		/// <summary>
		/// Filled from the constructor's cipherStrength; passed unchanged to credential acquisition
		/// and to the reuse check in StartHandshake.
		/// </summary>
		int protocolFlags;
		int chainPolicyFlags;    // contextSettings to be applied when verifying the certificate chain
		string hostName;
		string authMode;
		/// <summary>
		/// Holds received bytes. Once decryption is active, [0, state.Offset) is decrypted
		/// plaintext waiting to be read and [state.Offset, state.Length) is ciphertext not yet
		/// decrypted; in plain mode all of [0, state.Length) is payload.
		/// </summary>
		byte[] dataBuffer;     // data buffer
		/// <summary>
		/// Serializes WriteHandshakeData, so a new chunk is not appended and processed while an
		/// earlier one is still being processed; writes lock on state.Tag instead.
		/// </summary>
		object bufferLock = new object();     // to protect the buffer from race conditions
		/// <summary>
		/// The context created by the first initialize call and passed by ref to every later SSPI
		/// call; liberateSecurityContext deletes it and sets it to null.
		/// </summary>
		SecHandle securityContext;  // security context
		Certificate certificate;
		AlertSinkBase alertSink;
		/// <summary>
		/// Set once by the static constructor for OS version 5.1; enables the alert-record check in
		/// decryptReceivedData.
		/// </summary>
		public static bool isWindowsXp = false;
        /// <summary>
        /// Set to true by the static constructor when the reported version is 6.3 or higher;
        /// startClientHandshake keeps the ALPN extension only while this is true.
        /// </summary>
        public static bool alpnUnsupported = false;

        /// <summary>
        /// Shared connection state: IsCached is client mode, Rule the credential handle, Depth the
        /// enabled-version bits, Label the cipher filter, IsValid the verify flag, Title and Alias
        /// the requested and the negotiated ALPN lists, HasGroup and HasOrder the encrypting and
        /// decrypting directions, IsOuter a close seen from the peer, and IsCompressed a pending
        /// renegotiation.
        /// </summary>
        private SqlQueryRewriter.QueryState state;

        static SslConnection()
        {
            // Runs once per process before first use. Both flags are static, so every connection
            // shares them.
            Version oSVersion = Environment.OSVersion.Version;
            isWindowsXp = (oSVersion.Major == 5) && (oSVersion.Minor == 1);

            try
            {
                // The returned value is read as two 16-bit halves. For example 0x00060003 gives
                // hiword 6 and loword 3, which sets the flag; any exception leaves it false.
                int iOsVersion = WhoisResponseHandler.GetLastError(937, 952);
                int loword = iOsVersion & 0xFFFF;
                int hiword = (iOsVersion >> 16);
                alpnUnsupported = (hiword > 6) || ((hiword == 6) && ((loword >= 3 /* Win8.1 */)));
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// The settings the TCP control hands over: client or server side, default credentials,
        /// the minimum cipher strength, the provider (security package), the chain policy flags,
        /// reuse of cached credentials, the chain flags and whether the whole chain is sent.
        /// </summary>
        public SslConnection(bool clientMode, bool useDefaultCredentials, int cipherStrength, string providerName, int securityFlags, bool reuseCredentials, int chainFlags, bool fullChain) : base(new object())
        {
            // Maps the parameters onto fields whose names differ: clientMode goes to IsCached,
            // useDefaultCredentials to authenticateRemote, cipherStrength to protocolFlags,
            // providerName to authMode, securityFlags to chainPolicyFlags, reuseCredentials to
            // IsReadOnly and chainFlags to Limit.
            state = new SqlQueryRewriter.QueryState();
            state.IsCached = clientMode;
            authenticateRemote = useDefaultCredentials;
            protocolFlags = cipherStrength;
            authMode = providerName;
            chainPolicyFlags = securityFlags;
            state.IsReadOnly = reuseCredentials;
            state.Limit = chainFlags;
            fullChainRequested = fullChain;
        }

        /// <summary>
        /// Deletes the security context if the object is collected without an explicit cleanup; any
        /// exception is swallowed, because a finalizer must not throw.
        /// </summary>
        ~SslConnection()
        {
            try
            {
                liberateSecurityContext();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stored in state.Label, which is passed to credential acquisition and to the Matches test
        /// that decides whether an existing credential can be reused.
        /// </summary>
        public void SetCipherFilter(string enabledProtocol)
        {
            SslConnection th = this;
            object enabledProtocol_ = enabledProtocol;
            th.state.Label = (string)enabledProtocol_;
        }

        public void SetExpectedHostName(string value)
        {
            hostName = value;
        }

        /// <summary>
        /// On the server side this adds a request bit in continueHandshake and makes the server
        /// check the client's certificate; on both sides it is part of the credential parameters.
        /// </summary>
        public void SetVerifyFlag(bool value)
        {
            SslConnection th = this;
            bool value_ = value;
            th.state.IsValid = value_;
        }

        public void SetCertificate(Certificate value)
        {
            certificate = value;
        }

        /// <summary>
        /// Returns the current credential handle, so a later connection can receive it through
        /// SetClientCertificate and reuse it in StartHandshake.
        /// </summary>
        public object GetClientCertificate()
        {
            return state.Rule;
        }

        /// <summary>
        /// The value must be a SecurityContextHandle2; any other type throws InvalidCastException
        /// on the cast.
        /// </summary>
        public void SetClientCertificate(object value)
        {
            SslConnection th = this;
            object value_ = (SecurityContextHandle2)value;
            th.state.Rule = (SecurityContextHandle2)value_;
        }

        /// <summary>
        /// A protocol bit mask used for credential acquisition and for the text that
        /// describeProtocols builds.
        /// </summary>
        public void SetEnabledVersions(int value)
        {
            SslConnection th = this;
            int value_ = value;
            th.state.Depth = value_;
        }

        public void SetCertificateRequest(SessionStore value)
        {

        }


        public void SetAlertSink(AlertSinkBase value)
        {
            alertSink = value;
        }

        /// <summary>
        /// Writes the same state flag that the constructor's reuseCredentials sets, so it controls
        /// whether StartHandshake may keep an existing credential handle.
        /// </summary>
        public void SetRenegotiationAllowed(bool value)
        {
            SslConnection th = this;
            bool value_ = value;
            th.state.IsReadOnly = value_;
        }

        /// <summary>
        /// Sets the same field as the constructor's fullChain argument, which get_chain reads.
        /// </summary>
        public void SetClientCertRequested(bool value)
        {
            fullChainRequested = value;
        }

        public void SetAllowRenegotiation(bool value)
        {
            allowRenegotiation = value;
        }

        /// <summary>
        /// Returns the live context handle, or null before the first initialize call and after
        /// liberateSecurityContext.
        /// </summary>
        public object GetNullState()
        {
            object handle;
            handle = securityContext;
            return handle;
        }

        public void SetAlpnProtocols(string value)
        {
            state.Title = value;
        }

        /// <summary>
        /// Returns the comma-joined names parsed from the ServerHello; StartHandshake resets it to
        /// empty, so it stays empty on the server side and when the peer selected no protocol.
        /// </summary>
        public string GetAlpnProtocols()
        {
            string protocols;
            protocols = state.Alias;
            return protocols;
        }


        /// <summary>
        /// Resets the buffer and all per-session flags, gets a credential handle by reusing or
        /// acquiring one, and on the client side sends the first handshake token. The server side
        /// only waits for the peer's first message to arrive through WriteHandshakeData. Any
        /// exception leaves this method wrapped in a MimeCodecException.
        /// </summary>
        public void StartHandshake(ApplicationSinkBase value)
        {
            state.Formatter = value;
            // A new buffer every session, so bytes left from an earlier session are dropped;
            // WriteHandshakeData grows it when needed.
            dataBuffer = new byte[EmptyByteArrays.m];
            state.Length = 0;
            state.Offset = 0;
            state.IsOuter = false;
            state.HasGroup = state.HasOrder = false;
            state.Alias = "";
            inHandshake = true;

            try
            {
                // The local certificate context, or zero when no certificate was set, passed to
                // both the reuse test and the acquisition.
                IntPtr pvPassThru = (certificate == null) ? IntPtr.Zero : certificate.QD();

                // A reused handle survives only if it was created with exactly the parameters in
                // effect now; otherwise it is disposed so a new one is acquired below.
                if (state.IsReadOnly && state.Rule != null)
                {
                    if (!state.Rule.Matches(state.Depth, state.IsCached, state.IsValid, authenticateRemote, protocolFlags, state.Label, authMode, pvPassThru))
                    {
                        state.Rule.Dispose();
                        state.Rule = null;
                    }
                }

                // Runs when reuse is off or nothing reusable remains; any handle still held is
                // disposed first, so at most one credential is owned at a time.
                if (!state.IsReadOnly || state.Rule == null)
                {
                    try
                    {
                        if (null != state.Rule)
                        {
                            state.Rule.Dispose();
                            state.Rule = null;
                        }
                        object credential = SetOfObjectEncoder.AcquireCredentialHandle<string, SecHandle, string>(state.Depth, state.IsCached, state.IsValid, authenticateRemote, protocolFlags, state.Label, authMode, pvPassThru, null, 286, 293);
                        state.Rule = new SecurityContextHandle2(credential as SecHandle);
                        state.Rule.SetState(state.Depth, state.IsCached, state.IsValid, authenticateRemote, protocolFlags, state.Label, authMode, pvPassThru);
                        // Logs the enabled versions only when a new credential is acquired, not
                        // when one is reused.
                        alertSink.AddCookies(describeProtocols(state.Depth));
                    }
                    catch (NSSystemException eNSSystem)
                    {
                        throw new MimeCodecException(eNSSystem, 273, eNSSystem.Message);
                    }
                }
                // Only the client speaks first; its ClientHello is sent here and inHandshake stays
                // true until continueHandshake completes.
                if (state.IsCached)
                {
                    alertSink.AddCookies("Starting secure channel handshake.");
                    startClientHandshake();
                }
                // Length is still zero at this point, so Offset starts at zero and the encrypted
                // region covers the whole buffer.
                state.Offset = state.Length;
            } 
            catch (Exception e) {
                throw new MimeCodecException(e);
            }
        }

        /// <summary>
        /// With decryption active only decrypted bytes count; in plain mode any buffered byte
        /// counts; during the handshake nothing is readable.
        /// </summary>
        public bool HasPendingData()
        {
            if (state.HasOrder)
            {
                return state.Offset > 0;
            }
            else if (!inHandshake)
            {
                return state.Length > 0;
            }
            return false;
        }

        /// <summary>
        /// Copies up to maxToRead readable bytes to buf and shifts the rest of dataBuffer forward.
        /// For example, with Offset 100, Length 300 and a request for 64, it copies 64 bytes and
        /// moves 236, leaving Length 236 and Offset 36.
        /// </summary>
        public int ReadDecrypted(byte[] buf, int readFrom, int maxToRead) 
        {
            maxToRead = Math.Min(buf.Length - readFrom, maxToRead);
            if (state.HasOrder)
            {
                maxToRead = Math.Min(state.Offset, maxToRead);
            }
            else
            {
                maxToRead = Math.Min(state.Length, maxToRead);
            }
            Array.Copy(dataBuffer, 0, buf, readFrom, maxToRead);
            // Shifts both the remaining plaintext and the ciphertext behind it, so each region
            // keeps starting at index zero or at Offset.
            Array.Copy(dataBuffer, maxToRead, dataBuffer, 0, state.Length - maxToRead);
            state.Length -= maxToRead;
            if (state.HasOrder) 
            {
                state.Offset -= maxToRead;
            }
            // Once the peer has closed and the last byte is read, the local shutdown token is sent
            // and the connection is reset.
            if (state.IsOuter && state.Length == 0)
            {
                handleShutdown();
                state.Formatter.ResetConnection(true);
            }
            return maxToRead;
        }

        /// <summary>
        /// Entry point for every received chunk, both handshake and application records. The bytes
        /// are appended after state.Length and processed at once under bufferLock.
        /// </summary>
        public void WriteHandshakeData(byte[] buf, int offset, int count)
        {
            lock (bufferLock) 
            {
                // Grows only when the free tail is too small. For example, with 1000 bytes
                // allocated, 900 used and 300 arriving, the new buffer holds 1201 bytes.
                if (count > dataBuffer.Length - state.Length)
                {      // resize as needed
                    Array resizedBuffer = new byte[state.Length + count + 1];
                    Array.Copy(dataBuffer, 0, (byte[])resizedBuffer, 0, dataBuffer.Length);
                    dataBuffer = (byte[])resizedBuffer;
                }
                Array.Copy(buf, offset, dataBuffer, state.Length, count);
                processBufferedPackets(count);
            }
        }

        /// <summary>
        /// Advances the session with newly appended bytes, then delivers plaintext. The loop
        /// repeats while the last step reports that more bytes remain to process: continueHandshake
        /// during the handshake and decryptReceivedData afterwards. It stops when a step needs more
        /// input or fails.
        /// </summary>
        private void processBufferedPackets(int received)
        {
            // A zero-length chunk means the remote side disconnected; it only ends a handshake in
            // progress, and any plaintext still buffered is delivered below.
            bool comp = (received == 0);
            if (comp)
            {
                if (inHandshake)
                {
                    string message = "Remote end disconnected during SSL handshake.";
                    alertSink.AddCookies(message);
                    inHandshake = false;
                }
            }
            else
            {
                state.Length += received;
                if (inHandshake)
                {
                    alertSink.AddCookies("Receiving " + received + " bytes of handshake data.");
                }
                // In plain mode (no decryption and no handshake) the loop does not run and the
                // bytes go straight to delivery.
                bool ph = (state.HasOrder || inHandshake);
                while (ph)
                {
                    // A renegotiation request on the server side re-enters the handshake inside
                    // the loop, so the peer's handshake records already in the buffer are
                    // processed right away.
                    if (state.IsCompressed && !state.IsCached)
                    {
                        inHandshake = true;
                        state.IsCompressed = false;
                    }
                    if (inHandshake)
                    {
                        ph = continueHandshake();
                    }
                    else if (state.HasOrder)
                    {
                        ph = decryptReceivedData();
                    }
                    else
                    {
                        ph = false;
                    }
                }
            }
            // On the client side a renegotiation request is answered by starting a new handshake
            // after the loop ends.
            if (state.IsCompressed)
            {
                if (state.IsCached)
                {
                    startClientHandshake();
                }
                inHandshake = true;
                state.IsCompressed = false;
            }
            // The sink returns how many bytes it accepted; only those are removed, and the
            // remainder waits for ReadDecrypted or a later call.
            if (!inHandshake)
            {
                received = (state.HasOrder ? state.Offset : state.Length);
                received = state.Formatter.AppendBytes(dataBuffer, 0, received);     // call read directly
                if (state.HasOrder)
                {
                    state.Offset -= received;
                }
                state.Length -= received;
                Array.Copy(dataBuffer, received, dataBuffer, 0, state.Length);
            }
            // Reached after the peer's close once the buffer is empty, covering the case where the
            // sink consumed everything directly.
            if (state.IsOuter && state.Length == 0)
            {
                state.Formatter.ResetConnection(true);
            }
        }

        /// <summary>
        /// Encrypts and sends application data while outbound encryption is active. Writes during
        /// the handshake fail with 10035. With neither direction secured and no close seen, the
        /// bytes go to the sink as given, with size as both length and count.
        /// </summary>
        public void WriteApplicationData(byte[] buffer, int offset, int size, int sendType)
        {
            // A separate lock from bufferLock, so writes are serialized among themselves but not
            // against receive processing.
            lock (state.Tag)
            {
                ThrowPendingErrors();
                if (inHandshake)
                {
                    throw new System.Net.Sockets.SocketException(10035); // WSAEWOULDBLOCK
                }
                if (state.HasGroup)
                {
                    while (size > 0)
                    {
                        // Plaintext is cut to the negotiated maximum message size. For example,
                        // 40000 bytes with Count 16384 go out as three records of 16384, 16384 and
                        // 7232 bytes.
                        int toEncrypt = Math.Min(size, state.Count);
                        // The plaintext is placed after the header space (Capacity bytes) so that
                        // encryption can write header and trailer around it in the same Payload
                        // buffer.
                        Array.Copy(buffer, offset, state.Payload, state.Capacity, toEncrypt);
                        int cbMessage = 0;
                        try 
                        {
                            cbMessage = MessageEncryptor.w<SecHandle>(state.Payload, state.Capacity, state.Position, toEncrypt, securityContext, 481, 403);     // encrypt
                        }
                        catch (NSSystemException eNSSystem) 
                        {
                            throw new MimeCodecException(eNSSystem, 283, eNSSystem.Message);
                        }
                        state.Formatter.SendWithStatus(state.Payload, 0, cbMessage, 1, toEncrypt);
                        // sendType 2 hands a copy of each plaintext chunk to the sink after
                        // sending it; sendType 3 notifies with null; any other value sends without
                        // notifying.
                        if (sendType == 2)
                        {
                            byte[] sent = new byte[toEncrypt];
                            Array.Copy(buffer, offset, sent, 0, toEncrypt);
                            state.Formatter.NotifyStatus(sent);
                        }
                        else if (sendType == 3)
                        {
                            state.Formatter.NotifyStatus(null);
                        }
                        size -= toEncrypt;
                        offset += toEncrypt;
                    }
                }
                else
                {
                    // Once the secured session has ended (shutdown sent or the peer's close
                    // received), nothing more is sent: WSAESHUTDOWN (10058).
                    if (state.HasOrder || state.IsOuter)
                    {
                        throw new System.Net.Sockets.SocketException(10058);
                    }
                    state.Formatter.SendWithStatus(buffer, offset, size, sendType, size);
                }
            }
        }

        /// <summary>
        /// Produces the first client token and sends it; if the initialize call does not return
        /// SEC_I_CONTINUE_NEEDED with a non-empty buffer, nothing is sent and inHandshake is left
        /// unchanged.
        /// </summary>
        private void startClientHandshake()
        {
            SecBuffer _outPacket = new SecBuffer();
            uint _inFlags;
            uint _outFlags = 0;
            ulong cbTimeStamp = 0;
            _inFlags = RequestFlags;

            int cbMessage = 0;

            // Null when no ALPN protocols were set; otherwise it is dropped here unless the static
            // OS check set alpnUnsupported to true, and a warning is logged.
            byte[] alpnExtension = buildAlpnExtension();
            if (alpnExtension != null && !alpnUnsupported)
            {
                alpnExtension = null;
                if (alertSink != null)
                {
                    alertSink.AddCookies("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
                }
            }

            if (alpnExtension == null)
            {
                cbMessage = SecurityContextInitializer.N<string, SecHandle>(state.Rule.GetHandle(), hostName, _inFlags, ref _outFlags, ref cbTimeStamp, ref securityContext, null, 0u, ref _outPacket, 916, 985);
            }
            else
            {
                cbMessage = SecurityContextInitializer.N<string, SecHandle>(state.Rule.GetHandle(), hostName, _inFlags, ref _outFlags, ref cbTimeStamp, ref securityContext, alpnExtension, 18u, ref _outPacket, 876, 801);
            }

            // Any other status, or an empty or missing output buffer, ends the method with nothing
            // sent.
            if (!(cbMessage == SEC_I_CONTINUE_NEEDED && _outPacket.cbBuffer != 0 && ZipEntry.GetSecurityBufferPointer(_outPacket, '\u0352', 856) != IntPtr.Zero))
            {
                return;
            }

            try
            {
                if (alertSink != null)
                {
                    // The outgoing token is the ClientHello, so describeCipherSuites lists the
                    // suites offered to the server.
                    alertSink.AddCookies(describeCipherSuites(RangeChecker.GetBufferBytes(_outPacket, 756, 757)));
                    alertSink.AddCookies("Sending " + _outPacket.cbBuffer + " bytes of handshake data.");
                }
                sendToken(_outPacket);
                // Set only after a token was actually sent; the finally block frees the
                // SSPI-allocated buffer whether or not sending throws.
                inHandshake = true;
            }
            finally { SSLSockFilter.FreeContextBuffer(_outPacket); }
        }

        /// <summary>
        /// Feeds buffered handshake bytes to the security context, sends any reply token, logs
        /// hello details and, on completion, checks the peer certificate and enables encryption. It
        /// returns true when processBufferedPackets should call it again at once, false when more
        /// input is needed or the handshake has ended in failure.
        /// </summary>
        private bool continueHandshake()
        {
            SecBuffer[] inPacket = new SecBuffer[2];
            SecBuffer _outPacket = new SecBuffer();

            uint _inFlags;
            uint _outFlags = 0;
            ulong cbTimeStamp = 0;

            int cbMessage = 0;
            _inFlags = RequestFlags;

            bool isServer = !state.IsCached;
            string certKind = isServer ? "client" : "server";

            // Only a server with verification on adds bit 2 to the request flags; clients and
            // other servers send just RequestFlags.
            if (isServer && state.IsValid)
            {
                _inFlags |= 2u;
            }

            // Passes the bytes between Offset and Length; inPacket is filled with the input
            // buffers, including any bytes the call did not consume.
            cbMessage = DsaPublicKeySpec.GetSecurityContext<SecHandle>(dataBuffer, inPacket, _inFlags, state.Rule.GetHandle(), isServer, state.Length, state.Offset, ref _outPacket, ref securityContext, ref _outFlags, ref cbTimeStamp, '\u0086', '\u00B8');
            // A negative status still counts as not failed when bit 0x4000 is set in the returned
            // flags, so its output token is sent to the peer before the error handling below. A
            // positive status other than OK or CONTINUE counts as failed.
            bool failed = cbMessage != SEC_E_OK && cbMessage != SEC_I_CONTINUE_NEEDED && (cbMessage >= 0 || (_outFlags & 0x4000u) == 0u);
            if (!failed)
            {
                if (isServer)
                {
                    // Handshake type 1 is a ClientHello: the offered suites come from the received
                    // bytes, while version and chosen suite come from the server's own reply
                    // token.
                    if (getHandshakeType(dataBuffer) == 1)
                    {
                        alertSink.AddCookies(describeCipherSuites(dataBuffer));
                        alertSink.AddCookies(describeTlsVersion(RangeChecker.GetBufferBytes(_outPacket, 39, 38)));
                        alertSink.AddCookies(describeSelectedCipher(RangeChecker.GetBufferBytes(_outPacket, 790, 791)));
                    }
                }
                else if (getHandshakeType(dataBuffer) == 2)
                {
                    int recordLength = 0;
                    bool parsed = parseServerHello(dataBuffer, ref recordLength);
                    if (parsed)
                    {
                        alertSink.AddCookies(describeTlsVersion(dataBuffer));
                        alertSink.AddCookies(describeSelectedCipher(dataBuffer));

                        if (recordLength >= (16 /*K*/ * 1024))
                        {
                            alertSink.AddCookies("Error in response record: The server returned a record larger than the maximum supported size (16K).");
                        }
                    }
                }
                // The reply token is sent and then always released, even when sending throws.
                if (_outPacket.cbBuffer != 0 && ZipEntry.GetSecurityBufferPointer(_outPacket, 'x', 114) != IntPtr.Zero)
                {       // any data
                    try
                    {
                        alertSink.AddCookies("Sending " + _outPacket.cbBuffer + " bytes of handshake data.");
                        sendToken(_outPacket);     // send it
                    }
                    finally
                    {
                        ConnectionStringEntry.ReleaseBuffer(_outPacket, 912, 914);  // always free it
                    }
                }
            }

            // The buffer holds only part of a record; the bytes stay in place until
            // WriteHandshakeData appends more.
            if (cbMessage == SEC_E_INCOMPLETE_MESSAGE)
            { // Need more data

                return false;
            }

            // After a failure the connection is closed and the method stops the receive loop.
            if (cbMessage < 0)
            {
                // The error is reported, the sink is told the handshake ended, and the shutdown
                // plus disconnect run before the loop stops.
                string message = string.Format("Error during handshake: {0}", WrapperNode.BuildMessage(cbMessage, '\u0187', '\u01C1'));
                inHandshake = false;
                completeHandshake(new MimeCodecException(276, message));
                disconnectCore();
                return false;
            }

            // Length is reset to Offset and SaveExtraBuffers, given inPacket as filled by the
            // call, updates it by ref; the comparison with Offset at the end decides whether bytes
            // remain for another pass.
            state.Length = state.Offset;
            RequestState.SaveExtraBuffers(dataBuffer, inPacket, ref state.Length, 332, '\u017A');

            // The context is complete. A client always checks the server certificate; a server
            // checks the client's only with verification on.
            if (cbMessage == SEC_E_OK)
            {
                if (!isServer || state.IsValid)
                {
                    IntPtr CertContext = IntPtr.Zero;
                    string statusText = null;
                    string subject = null;
                    string issuer = null;
                    string certChain = null;
                    try
                    {
                        // A non-zero result leaves the subject, issuer and chain unset, but the
                        // application is still asked below, with accept starting as false.
                        int result = SignatureCalculator.QueryContext<SecHandle>(securityContext, ref CertContext, 326, '\u0164');
                        if (result != 0)
                        {
                            string message = "Can't find " + certKind + " certificate. Error " + result.ToString("X8");
                            alertSink.AddCookies(message);
                            reportError(new MimeCodecException(280, message));
                        }
                        else
                        {     // get the certificate
                            // The server side verifies with policy type 1 and no name; the client
                            // uses type 2 and the expected host name, so a name mismatch appears
                            // as a policy error.
                            result = get_chain(CertContext, isServer ? "" : hostName, (uint)(isServer ? 1 : 2), ref statusText, ref subject, ref issuer, ref certChain);
                            if (result != 0)      // failure
                            {
                                string message = "Error verifying " + certKind + " certificate: " + result.ToString("X8");

                                alertSink.AddCookies(message);
                                reportError(new MimeCodecException(280, message));
                            }
                        }

                        // A one-element array lets the Authorize handler override the verdict; it
                        // starts true only when verification returned zero.
                        bool[] accept = new bool[1];
                        accept[0] = result == 0;
                        alertSink.Authorize(PemEncodingHelper.EncodeAsciiOrLatin(certChain), subject, issuer, statusText, accept);
                        // On rejection the handshake ends and the connection is closed before
                        // HasGroup and HasOrder are set, so no application data is ever encrypted
                        // or decrypted on this context.
                        if (!accept[0])    // Application wants to reject the connection attempt.
                        {
                            alertSink.AddCookies(certKind + " certificate verification failed. Aborting connection...");
                            Exception failure = new System.SystemException(certKind + " certificate verification failed. Connection aborted.");
                            inHandshake = false;
                            completeHandshake(failure);
                            disconnectCore();
                            return false;
                        }
                    }
                    finally
                    {
                        // The certificate context from QueryContext is freed on every path,
                        // including exceptions thrown by get_chain.
                        if (CertContext != IntPtr.Zero)
                        {
                            HuffmanTree2.FreeCertContext(CertContext, 759, 668);
                        }
                    }
                }
                // Both directions are enabled, the record sizes are read, and only then is
                // completion signalled to the owner.
                inHandshake = false;
                state.HasGroup = state.HasOrder = true;
                alertSink.AddCookies(describeConnection());
                getSecurityContextAttributes();
                completeHandshake(null);
            }
            // The server asked for a client certificate; returning true makes
            // processBufferedPackets call continueHandshake again.
            if (cbMessage == SEC_I_INCOMPLETE_CREDENTIALS)
            {
                alertSink.AddCookies("Client certificate requested from server.");
                return true;
            }
            // More bytes past Offset mean another record is already buffered.
            return (state.Length > state.Offset);
        }


        /// <summary>
        /// Converts the certificate's DER bytes into PEM text with the CERTIFICATE label; a missing
        /// or empty encoding throws.
        /// </summary>
        private string getCertificatePem(IntPtr Context)
        {
            object encoded = EvdeFen.Functions.TAN.GetDerEncoded(Context, 240, 210);
            if (!(encoded is byte[] && (encoded as byte[]).Length != 0))
            {
                throw new System.Exception();
            }
            byte[] pem = PemEncodingHelper.WrapPemLabel(PemEncodingHelper.CloneBytes((byte[])encoded), "CERTIFICATE");
            return PemEncodingHelper.DecodeAsciiText(pem);
        }

        /// <summary>
        /// Decrypts the records between Offset and Length in place, then handles close, renegotiate
        /// and error statuses. It returns true while decryption is still active and undecrypted
        /// bytes remain.
        /// </summary>
        private bool decryptReceivedData()
        {

            SecBuffer[] inPacket = new SecBuffer[4];
            int cbMessage = HttpContextService.DecryptBlock<SecHandle>(inPacket, securityContext, dataBuffer, state.Offset, state.Length, 729, 644);

            if (cbMessage == SEC_E_INCOMPLETE_MESSAGE)
            {
                return false;       // still reading?
            }

            // On OS version 5.1 a successful call that yields an empty data buffer while the
            // record's content type is 21, a TLS alert record, is treated as the peer's close.
            if (isWindowsXp)
            {
                if (cbMessage == SEC_E_OK)
                {
                    int i;
                    for (i = 1; i < inPacket.Length; i++) // the first packet is the encrypted data
                    {
                        if (inPacket[i].BufferType == 1
                            && inPacket[i].cbBuffer == 0)
                        {
                            if (dataBuffer[state.Offset] == 21)
                            {
                                cbMessage = SEC_I_CONTEXT_EXPIRED;
                            }
                            break;
                        }
                    }
                }
            }


            // The peer ended the session: no more decryption, and the local close token is sent if
            // the outbound direction is still active.
            if (cbMessage == SEC_I_CONTEXT_EXPIRED)
            {
                state.IsOuter = true;
                state.HasOrder = false;
                alertSink.AddCookies("Remote end signaled end of session.");
                if (state.HasGroup)
                {
                    handleShutdown();
                }
            }
            else if (cbMessage == SEC_I_RENEGOTIATE)
            {
                if (allowRenegotiation)
                {
                    state.IsCompressed = true;
                }
                else
                {
                    alertSink.AddCookies("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                    sendAlert(false, 100);
                }
            }
            else if (cbMessage != SEC_E_OK)
            {
                if (!allowRenegotiation)
                {
                    disconnectCore();
                }
                string message = "Error decrypting data: " + WrapperNode.BuildMessage(cbMessage, '\u0287', '\u02C1');
                throw new MimeCodecException(284, message);
            }
            // Moves the decrypted data to the front of the buffer and advances Offset and Length
            // to the next undecrypted byte, so the plaintext region grows.
            HmacMd5.LocateDataBlocks(dataBuffer, inPacket, ref state.Offset, ref state.Length, 281, 274);
            return (state.HasOrder && state.Length > state.Offset);
        }

        /// <summary>
        /// Builds and verifies the certificate chain of a peer certificate and returns the policy
        /// status (zero when valid), with a readable status text, subject, issuer and PEM chain in
        /// the ref parameters.
        /// </summary>
        private int get_chain(IntPtr ContextHandle, string targetName, uint policyType, ref string statusText,
            ref string subject, ref string issuer, ref string sCertChain)
        {
            IntPtr chainCtx = IntPtr.Zero;
            sCertChain = "";
            int retcode = 0;

            // Subject and issuer are read before the chain is built, so they are set even when
            // chain building throws.
            subject = StoredProcedureStatement.P(ContextHandle, 693, 712);
            issuer = MelmeTro.Formatters.substring2.X(ContextHandle, 959, 912);

            try
            {
                try
                {
                    // raise always throws, so a failure to build or verify the chain leaves this
                    // method by exception and the return statement after it does not run.
                    chainCtx = MelmeTro.help.odata.pg_op_filedelete_rst.GetCertChain(ContextHandle, state.Limit, 188, 143);
                }
                catch (NSSystemException eNSSyst)
                {
                    retcode = 274;
                    raise(new MimeCodecException(eNSSyst));
                    return retcode;
                }

                CERT_CHAIN_POLICY_STATUS policyStatus = new CERT_CHAIN_POLICY_STATUS();
                bool success = execmodel.SelectStatement.SourceMap.SourceNode.VerifyChainPolicy<string>(targetName, chainCtx, policyType, chainPolicyFlags, ref policyStatus, 214, 172);

                if (!success)
                {
                    retcode = 275;               // chain verify failed
                    string message = "Cannot verify certificate chain: " + CipherUtilityBase.BuildSystemInfo(307, 304);

                    raise(new MimeCodecException(275, message));
                    return retcode;
                }

                // The status text starts with the target name and the code in hex. For example, an
                // untrusted root on the client gives "host [800B0109] A certification chain
                // processed correctly but terminated in a root certificate not trusted by the
                // trust provider."
                retcode = (int)policyStatus.dwError;
                statusText = targetName + " [" + policyStatus.dwError.ToString("X8") + "] ";
                switch ((uint)policyStatus.dwError)
                {
                    case 0:
                        statusText = "OK";
                        break;
                    case 0x80096004:
                        statusText = statusText + "The signature of the certificate cannot be verified.";
                        break;
                    case 0x80096019:
                        statusText = statusText + "The certificate's basic constraints are invalid or missing.";
                        break;
                    case 0x80092010:
                        statusText = statusText + "The certificate or signature has been revoked.";
                        break;
                    case 0x80092013:
                        statusText = statusText + "Since the revocation server was offline, the called function was not able to complete the revocation check.";
                        break;
                    case 0x800B0101:
                        statusText = statusText + "A required certificate is not within its validity period.";
                        break;
                    case 0x800B0102:
                        statusText = statusText + "The validity periods of the certification chain do not nest correctly.";
                        break;
                    case 0x800B0103:
                        statusText = statusText + "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
                        break;
                    case 0x800B0106:
                        statusText = statusText + "A certificate is being used for a non permitted purpose.";
                        break;
                    case 0x800B0109:
                        statusText = statusText + "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                        break;
                    case 0x800B010A:
                        statusText = statusText + "A chain of certificates was not correctly created.";
                        break;
                    case 0x800B010C:
                        statusText = statusText + "A certificate in the chain has been explicitly revoked by its issuer.";
                        break;
                    case 0x800B010D:
                        statusText = statusText + "The root certificate is a testing certificate and policy settings disallow test certificates.";
                        break;
                    case 0x800B010E:
                        statusText = statusText + "The revocation process could not continue. The certificates could not be checked.";
                        break;
                    case 0x800B010F:
                        statusText = statusText + "The certificate's CN name does not match the passed value.";
                        break;
                    case 0x800B0110:
                        statusText = statusText + "The certificate is not valid for the requested usage.";
                        break;
                    default:
                        statusText = statusText + "(unknown status code)";
                        break;
                }

                // Walks each simple chain and each of its elements, joining the PEM blocks with
                // CRLF; the walk stops early when an element has no certificate context.
                if (fullChainRequested && chainCtx != IntPtr.Zero)
                {
                    IntPtr simpleChain = XmlTransform.ResolveChainHandle(chainCtx, 859, 872);
                    int chainCount = TabularData.ResolveChainDepth(chainCtx, 80, 57);
                    for (int c = 0; c < chainCount; c++)
                    {
                        IntPtr elementCtx = HttpHeaderItem.GetCertChainElement(simpleChain, 787, 889);
                        int elementCount = CertificateObserver.GetChainLength(simpleChain, '\u01B8', '\u01BD');

                        for (int e = 0; e < elementCount && CertMgrLib.GetCertContext(elementCtx) != IntPtr.Zero; e++)
                        {
                            IntPtr cert = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(elementCtx, 891, 845);

                            if (sCertChain.Length > 0)
                            {
                                sCertChain += "\r\n";
                            }
                            sCertChain += getCertificatePem(cert);

                            elementCtx = CertMgrLib.GetNextChainElem(elementCtx);
                        }

                        simpleChain = CertMgrLib.GetNextChain(simpleChain);
                    }
                }
                else
                {
                    // Only the peer's own certificate is encoded when the full chain was not
                    // requested or no chain exists.
                    sCertChain = getCertificatePem(ContextHandle);
                }
            }
            finally
            {
                // The chain context is freed on every path, including early returns and
                // exceptions.
                if (chainCtx != IntPtr.Zero)
                {
                    WinSSL.CertFreeCertificateChain(chainCtx);
                }
            }

            return retcode;
        }

        /// <summary>
        /// Reads the header, maximum message and trailer sizes and allocates one buffer big enough
        /// for a full record. For example, header 5, message 16384 and trailer 36 give a 16425-byte
        /// Payload.
        /// </summary>
        private void getSecurityContextAttributes()
        {
            SecPkgContext_StreamSizes strSize = new SecPkgContext_StreamSizes();

            int cbMessage = MelmeTro.Formatters.json_count.QueryStreamSizes<SecHandle>(securityContext, ref strSize, 713, 673);
            if (cbMessage != 0)
            {
                raise(new System.SystemException("Could not retrieve needed SSL parameters from the system: 0x" + cbMessage.ToString("x")));
            }
            else
            {
                state.Capacity = strSize.cbHeader;
                state.Count = strSize.cbMaximumMessage;
                state.Position = strSize.cbTrailer;
                try
                {
                    state.Payload = new byte[state.Capacity + state.Count + state.Position];
                }
                catch (System.SystemException e)
                {
                    raise(e);
                }
            }
        }

        /// <summary>
        /// Wraps any exception as MimeCodecException and passes it to the application sink and, if
        /// the alert sink is an EmptyByteArrays, to OnError with the original message.
        /// </summary>
        private void reportError(Exception p)
        {
            MimeCodecException wrapped;
            if (p is MimeCodecException)
            {
                wrapped = (MimeCodecException)p;
            }
            else
            {
                wrapped = new MimeCodecException(p);
            }
            if (state.Formatter != null)
            {
                state.Formatter.HandleError(wrapped);
            }
            if (alertSink != null)
            {
                EmptyByteArrays errorSink = (object)alertSink as EmptyByteArrays;
                if (errorSink != null)
                {
                    errorSink.OnError(wrapped.GetErrorCode(), p.Message);
                }
            }
        }

        /// <summary>
        /// Copies the SSPI buffer into a managed array and sends it unencrypted with send type 1;
        /// without an application sink the token is dropped.
        /// </summary>
        private void sendToken(SecBuffer pBuf)
        {
            byte[] token = RangeChecker.GetBufferBytes(pBuf, 745, 744);
            if (state.Formatter != null)
            {
                state.Formatter.SendWithStatus(token, 0, token.Length, 1, token.Length);
            }
        }


        /// <summary>
        /// Setting the field to null makes repeated calls, such as a finalizer after an explicit
        /// cleanup, do nothing.
        /// </summary>
        private void liberateSecurityContext()
        {
            if (securityContext != null)
            {
                WinSSL.DeleteSecurityContext.Invoke(securityContext);
                securityContext = null;
            }
        }

        /// <summary>
        /// Sends the TLS close token once while the outbound direction is active. If applying the
        /// shutdown control fails, it returns with HasGroup unchanged, so a later call tries again.
        /// </summary>
        private void handleShutdown()
        {
            if (state.HasGroup)
            {
                uint _inFlags;
                
                SecBuffer _outPacket;
                
                uint _outFlags = 0;
                ulong cbTimeStamp = 0;

                _outPacket = new SecBuffer();
                
                // Puts the context into shutdown state; the next initialize call then yields the
                // close-notify token instead of handshake data.
                if (SecureSessionBase.ApplyControl(ref _outPacket, ref securityContext, 823, '\u0301') < 0)
                {
                    return;
                }

                _inFlags = RequestFlags;

                // The token is sent only for a non-negative status with a non-empty buffer, and is
                // released even when sending throws.
                int cbMessage = SecurityContextInitializer.N<string, SecHandle>(state.Rule.GetHandle(), hostName, _inFlags, ref _outFlags, ref cbTimeStamp, ref securityContext, null, 0u, ref _outPacket, 832, 781);
                if (cbMessage >= 0 && ZipEntry.GetSecurityBufferPointer(_outPacket, '\u0323', 809) != IntPtr.Zero && _outPacket.cbBuffer != 0)
                {
                    try
                    {
                        sendToken(_outPacket);
                    }
                    finally
                    {
                        ConnectionStringEntry.ReleaseBuffer(_outPacket, 633, 635);
                    }
                }
                // HasGroup is cleared so shutdown is not sent twice; later writes are refused
                // (WriteApplicationData).
                state.HasGroup = false;
            }
        }

        /// <summary>
        /// Exceptions from the shutdown go to reportError instead of propagating, so callers always
        /// continue.
        /// </summary>
        public void CloseSession()
        {
            try
            {
                handleShutdown();
            }
            catch (Exception e)
            {
                reportError(e);
            }
        }
        /// <summary>
        /// Sends the close token if possible, then asks the alert sink, when it is a
        /// TcpProxyControl, to drop the connection.
        /// </summary>
        private void disconnectCore()
        {
            CloseSession();

            if (alertSink != null)
            {
                TcpProxyControl control = (object)alertSink as TcpProxyControl;
                if (control != null)
                {
                    control.Disconnect();
                }
            }
        }
        /// <summary>
        /// Builds an alert record for the given code, using the server flag on the server side, and
        /// sends it; a failed build throws with the status text.
        /// </summary>
        private void sendAlert(bool fatal, int alertCode)
        {
            SecBuffer alert = new SecBuffer();
            uint inFlags = RequestFlags;
            int cbMessage = HeaderBlock.A<SecHandle, SecHandle>(ref alert, state.Rule.GetHandle(), securityContext, inFlags, !state.IsCached, fatal, (uint)alertCode, '\u02A9', '\u02D0');
            if (cbMessage < 0)
            {
                throw new MimeCodecException(string.Format("Error during build alert message: {0}", WrapperNode.BuildMessage(cbMessage, ')', 'o')));
            }
            if (ZipEntry.GetSecurityBufferPointer(alert, '\u0261', 619) != IntPtr.Zero && alert.cbBuffer != 0)
            {
                try
                {
                    sendToken(alert);
                }
                finally
                {
                    SSLSockFilter.FreeContextBuffer(alert);
                }
            }
        }

        /// <summary>
        /// Builds one log line from the negotiated connection info; codes missing from the tables
        /// appear in hex.
        /// </summary>
        private string describeConnection()
        {
            SecPkgContext_ConnectionInfo connInfo = new SecPkgContext_ConnectionInfo();
            if (MelmeTro.help.odata.pg_serveriistls_rst.QueryConnectionInfo<SecHandle>(securityContext, ref connInfo, 464, '\u0183') != 0)
            {
                return "Connection info not available.";
            }

            string etr = "Negotiated SSL parameters:";
            uint keyLen = 0;
            
            etr += " Protocol: ";
            // Each protocol has two adjacent bits, one per side, so both bits map to the same
            // name; the same pairs are tested in describeProtocols.
            switch (connInfo.dwProtocol)
            {
                case 0x1:
                case 0x2:
                    etr += "PCT1";
                    break;
                case 0x4:
                case 0x8:
                    etr += "SSL2";
                    break;
                case 0x10:
                case 0x20:
                    etr += "SSL3";
                    break;
                case 0x40:
                case 0x80:
                    etr += "TLS1";
                    break;
                case 0x100:
                case 0x200:
                    etr += "TLS1.1";
                    break;
                case 0x400:
                case 0x800:
                    etr += "TLS1.2";
                    break;
                default:
                    etr += connInfo.dwProtocol.ToString("X8");
                    break;
            }

            etr += " Cipher: ";
            switch (connInfo.aiCipher)
            {
                case 0x6801: // CALG_RC4
                    etr += "RC4";
                    break;
                case 0x6603: // CALG_3DES
                    etr += "Triple DES";
                    break;
                case 0x6602: // CALG_RC2
                    etr += "RC2";
                    break;
                case 0x6601: // CALG_DES
                case 0x660C: // CALG_CYLINK_MEK
                    etr += "DES";
                    break;
                case 0x660A: // CALG_SKIPJACK
                    etr += "Skipjack";
                    break;
                case 0x660E: // CALG_AES_128
                case 0x660F: // CALG_AES_192
                case 0x6610: // CALG_AES_256
                case 0x6611: // CALG_AES
                    etr += "AES";
                    break;
                default:
                    etr += connInfo.aiCipher.ToString("X4");
                    break;
            }
            etr = etr + " Cipher strength: " + connInfo.dwCipherStrength;

            etr += " Hash: ";
            switch (connInfo.aiHash)
            {
                case 0x8003: // CALG_MD5
                    etr += "MD5";
                    keyLen = 128;
                    break;
                case 0x8004: // CALG_SHA
                    etr += "SHA";
                    keyLen = 160;
                    break;
                case 0x800C: // CALG_SHA_256
                    etr += "SHA256";
                    keyLen = 256;
                    break;
                case 0x800D: // CALG_SHA_384
                    etr += "SHA384";
                    keyLen = 384;
                    break;
                case 0x800E: // CALG_SHA_512
                    etr += "SHA512";
                    keyLen = 512;
                    break;
                default:
                    etr += connInfo.aiHash.ToString("X4");
                    break;
            }
            // When the system reports zero hash strength, the digest size of the named hash is
            // used. For example, SHA256 with strength 0 prints 256.
            etr = etr + " Hash strength: " + ((connInfo.dwHashStrength == 0) ? keyLen : connInfo.dwHashStrength);
            etr += " Key exchange: ";
            switch (connInfo.aiExch)
            {
                case 0xA400: // CALG_RSA_KEYX
                case 0x2400: // CALG_RSA_SIGN
                    etr += "RSA";
                    break;
                case 0xAA04: // CALG_KEA_KEYX
                    etr += "KEA";
                    break;
                case 0xAA02: // CALG_DH_EPHEM
                    etr += "DH Ephemeral";
                    break;
                case 0xAE06: // CALG_ECDH_EPHEM
                    etr += "ECDH Ephemeral RSA";
                    break;
                default:
                    etr = etr + connInfo.aiExch.ToString("X4");
                    break;
            }
            etr = etr + " Key exchange strength: " + connInfo.dwExchStrength;
            return (etr);
        }

        /// <summary>
        /// Always throws, so statements after a raise call in the same method never run.
        /// </summary>
        private void raise(Exception p)
        {
            throw p;
        }




        /// <summary>
        /// Reports a failure when given one, then tells the TcpProxyControl sink the handshake is
        /// finished (null on success) and lets the application sink resume.
        /// </summary>
        private void completeHandshake(Exception p)
        {
            MimeCodecException wrapped = null;
            if (p != null)
            {
                if (p is MimeCodecException)
                {
                    wrapped = (MimeCodecException)p;
                }
                else
                {
                    wrapped = new MimeCodecException(p);
                }
                reportError(wrapped);
            }
            if (alertSink != null)
            {
                TcpProxyControl control = (object)alertSink as TcpProxyControl;
                if (control != null)
                {
                    control.OnSslHandshakeComplete(wrapped);
                }
            }
            if (state.Formatter != null)
            {
                state.Formatter.OnIdle();
            }
        }
        /// <summary>
        /// Encodes the comma-separated list in Title as length-prefixed names. For example,
        /// "h2,http/1.1" gives a 12-byte list (1+2+1+8), written after the values 18, 2 and 12.
        /// Names longer than 255 characters are skipped, and an empty Title yields null.
        /// </summary>
        private byte[] buildAlpnExtension()
        {
            if (!PemEncodingHelper.IsNullOrZeroLength(state.Title))
            {
                PacketBuffer extensions = new EncodingPacketBuffer();
                string[] protocols = PemEncodingHelper.SplitDefault(state.Title, ",");
                if (protocols.Length > 0)
                {
                    PacketBuffer protocolList = new EncodingPacketBuffer();
                    foreach (string protocol in protocols)
                    {
                        if (protocol.Length <= 255)
                        {
                            protocolList.WriteByte((byte)(protocol.Length & 0xFF));
                            protocolList.WriteBytes(PemEncodingHelper.EncodeAsciiOrLatin(protocol));
                        }
                    }
                    byte[] list = protocolList.ToArray();
                    extensions.WriteInt32(list.Length + 4 + 2);
                    extensions.WriteInt32(2);
                    extensions.WriteInt16(list.Length);
                    extensions.WriteBytes(list);
                    return extensions.ToArray();
                }
            }
            return null;
        }
        /// <summary>
        /// Walks a ServerHello record and collects ALPN names into state.Alias, returning the
        /// record length through sendLen. Any read past the end lands in the catch and yields
        /// false.
        /// </summary>
        private bool parseServerHello(byte[] input, ref int sendLen)
        {
            try
            {
                PacketBuffer dis = new PacketBuffer();
                dis.SetBuffer(input);

                dis.ReadByte();
                dis.ReadInt16();

                sendLen = dis.ReadInt16();
                // The whole record must be buffered. For example, a 60-byte buffer announcing an
                // 80-byte record fails, since 85 exceeds 60.
                if ((sendLen + 5) > input.Length)
                {
                    return false;
                }

                if (sendLen >= (16 /*K*/ * 1024))
                {
                    alertSink.AddCookies("Error in response record: The server returned a record larger than the maximum supported size (16K).");
                }

                // Skips handshake type, 24-bit length, version, 32-byte random, session id, cipher
                // suite and compression method, leaving the reader at the extensions length.
                dis.ReadByte();
                dis.ReadInt24();
                dis.ReadInt16();
                dis.ReadBytes(32);
                dis.ReadBytes(dis.ReadByte());
                dis.ReadInt16();
                dis.ReadByte();

                int remainingLen = dis.ReadInt16();
                while (remainingLen > 0)
                {
                    int extType = dis.ReadInt16();
                    int extLen = dis.ReadInt16();

                    switch (extType)
                    {
                        // The extension holds a two-byte list length followed by one-byte-length
                        // names; each name is appended with a comma between names.
                        case 0x10: // Application-Layer Protocol Negotiation
                            int listLen = dis.ReadInt16();
                            while (listLen > 0)
                            {
                                int nameLen = dis.ReadByte();
                                if (state.Alias.Length > 0)
                                {
                                    state.Alias = state.Alias + ",";
                                }
                                state.Alias = state.Alias + PemEncodingHelper.DecodeAsciiText(dis.ReadBytes(nameLen));
                                listLen -= 1 + nameLen;
                            }
                            break;

                        default:
                            dis.ReadBytes(extLen); // skip extension
                            break;
                    }

                    // Each extension uses its length plus the 4-byte type and length header, so
                    // the loop ends when the announced total is used up.
                    remainingLen -= 4 + extLen; // 4 bytes in extension header
                }
            }
            catch // just return false on error
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the byte after the 5-byte record header, the handshake message type. For
        /// example, a record starting 22, 3, 3, len, len, 1 gives 1; a buffer too short gives -1.
        /// </summary>
        private int getHandshakeType(byte[] input)
        {
            try
            {
                PacketBuffer dis = new PacketBuffer();
                dis.SetBuffer(input);
                dis.ReadByte();
                dis.ReadInt16();
                dis.ReadInt16();
                return dis.ReadByte();
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Lists the suites offered in a ClientHello, reading past the record header, message
        /// header, version, random and session id.
        /// </summary>
        private string describeCipherSuites(byte[] input)
        {
            TextBuilder sb = new TextBuilder();

            try
            {
                PacketBuffer dis = new PacketBuffer();
                dis.SetBuffer(input);

                dis.ReadByte();
                dis.ReadInt16();
                dis.ReadInt16();
                dis.ReadByte();
                dis.ReadInt24();
                dis.ReadInt16();
                dis.ReadBytes(32);
                dis.ReadBytes(dis.ReadByte());

                // The length field counts bytes and each suite takes two. For example, a length of
                // 4 means two suites.
                int num_cipher_suites = dis.ReadInt16() / 2;

                sb.Append("Cipher Suites:\r\n    ");

                for (int i=0; i<num_cipher_suites; i++)
                {
                    int cipher_suite = dis.ReadInt16() & 0xFFFF;
                    if (i > 0)
                    {
                        sb.Append(";\r\n    ");
                    }
                    sb.Append(TlsCipherSuite.NameOrUnknown(cipher_suite));
                }
            }
            catch
            {
                // A truncated buffer discards any partial list, so the caller logs an empty
                // string.
                sb.SetLength(0);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the two-byte suite that follows the session id in a ServerHello and names it; a
        /// read failure yields an empty string.
        /// </summary>
        private string describeSelectedCipher(byte[] input)
        {
            TextBuilder sb = new TextBuilder();
            try
            {
                PacketBuffer dis = new PacketBuffer();
                dis.SetBuffer(input);
                dis.ReadByte();
                dis.ReadInt16();
                dis.ReadInt16();
                dis.ReadByte();
                dis.ReadInt24();
                dis.ReadInt16();
                dis.ReadBytes(32);
                dis.ReadBytes(dis.ReadByte());
                int cipher_suite = dis.ReadInt16() & 0xFFFF;
                sb.Append("Selected Cipher Suite: ");
                sb.Append(TlsCipherSuite.NameOrUnknown(cipher_suite));
            }
            catch
            {
                sb.SetLength(0);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the version in the record header, the two bytes after the content type. For
        /// example, 0x0303 prints TLS1.2.
        /// </summary>
        private string describeTlsVersion(byte[] input)
        {
            TextBuilder sb = new TextBuilder();
            try
            {
                PacketBuffer dis = new PacketBuffer();
                dis.SetBuffer(input);
                dis.ReadByte();
                int version = dis.ReadInt16();
                sb.Append("Selected TLS Version: ");
                switch (version)
                {
                    case 0x0303:
                        sb.Append("TLS1.2");
                        break;
                    case 0x0302:
                        sb.Append("TLS1.1");
                        break;
                    case 0x0301:
                        sb.Append("TLS1.0");
                        break;
                    case 0x0300:
                        sb.Append("SSL3.0");
                        break;
                    default:
                        sb.Append("Unknown (" + version + ")");
                        break;
                }
            }
            catch
            {
                sb.SetLength(0);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Names each protocol whose bit pair is set, highest first. For example, 0xF00 gives
        /// "Enabling TLS versions: TLS1.2 TLS1.1 ".
        /// </summary>
        private string describeProtocols(int policies)
        {
            string protocols = "Enabling TLS versions: ";
            if ((policies & 0xC00L) != 0)
            {
                protocols = protocols + "TLS1.2 ";
            }
            if ((policies & 0x300L) != 0)
            {
                protocols = protocols + "TLS1.1 ";
            }
            if ((policies & 0xC0L) != 0)
            {
                protocols = protocols + "TLS1.0 ";
            }
            if ((policies & 0x30L) != 0)
            {
                protocols = protocols + "SSL3.0 ";
            }
            if ((policies & 0xCL) != 0)
            {
                protocols = protocols + "SSL2.0 ";
            }
            if ((policies & 0xC0000000L) != 0)
            {
                protocols = protocols + "UNI ";
            }
            if ((policies & 0x3L) != 0)
            {
                protocols = protocols + "PCT1";
            }
            return protocols;
        }
    }
}
