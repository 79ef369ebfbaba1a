/*
 * Runs a TLS/SSL channel on top of the Windows security APIs. Raw bytes from the network pass
 * through ReadBlock and ProcessReceived, which drive ContinueHandshake while the handshake runs
 * and DecryptReceived afterwards; decrypted bytes go up to the IBufferStream source. Outgoing
 * plaintext from ReadBlockAt is encrypted in chunks and written back through the same source.
 * SetBufferStream must be called after the setters and before any data flows: it resets the shared
 * ParseState, gets or reuses a credential handle and, in client mode, sends the first handshake
 * token. Progress messages and peer certificates are reported to the Interpreter sink.
 */
namespace Asn1Codec {
using System;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;

internal sealed class SslChannel : ScriptSession, IStreamReader {
	/// <summary>
	/// Detects the OS once per process. IsWindowsXp comes from Environment.OSVersion.
	/// IsWindows81OrLater is unpacked from a value whose high 16 bits are the major version and low
	/// 16 bits the minor version, so 0x00060003 gives 6.3 and true. If that call throws, the flag
	/// stays false.
	/// </summary>
	static SslChannel() {
        IsWindowsXp = false;
        IsWindows81OrLater = false;
        Version version = Environment.OSVersion.Version;
        IsWindowsXp = version.Major == 5 && version.Minor == 1;
        try {
            int packedVersion = WhoisResponseHandler.GetLastError(362, 379);
            int minor = packedVersion & 65535;
            int major = packedVersion >> 16;
            IsWindows81OrLater = (major > 6) || (major == 6 && minor >= 3);
        } catch (Exception) {}
}

	/// <summary>
	/// Only stores settings; no native resources are acquired until SetBufferStream. Parameters map
	/// to fields whose names differ: cipherStrength becomes contextOptions, providerName becomes
	/// credentialName, securityFlags becomes chainPolicyFlags, reuseCredentials becomes
	/// reuseContext, useDefaultCredentials becomes state.isMultiple and fullChain becomes
	/// state.isDefault.
	/// </summary>
	public SslChannel(bool clientMode, bool useDefaultCredentials, int cipherStrength, string providerName, int securityFlags, bool reuseCredentials, int chainFlags, bool fullChain) : base(new object())
	{
		this.state = new ArgumentBuilder.ParseState();
		this.isClient = clientMode;
		this.state.isMultiple = useDefaultCredentials;
		this.contextOptions = cipherStrength;
		this.credentialName = providerName;
		this.chainPolicyFlags = securityFlags;
		this.reuseContext = reuseCredentials;
		this.chainFlags = chainFlags;
		this.state.isDefault = fullChain;
	}

	/// <summary>
	/// Releases the negotiated security context if Dispose-style cleanup never ran; any failure is
	/// swallowed because a finalizer must not throw.
	/// </summary>
	~SslChannel()
	{try{ this.DeleteContext(); }catch{}}



	/// <summary>
	/// Stored in state.text, which is part of both the credential reuse check and credential
	/// acquisition in SetBufferStream.
	/// </summary>
	public void SetName(string name)
	{
		this.state.text = name;
	}



	/// <summary>
	/// targetName is passed as the target to every handshake call, and on the client it is the host
	/// name that the server certificate is verified against.
	/// </summary>
	public void SetLabel(string label)
	{
		this.targetName = label;
	}



	/// <summary>
	/// state.isRequired goes into credential acquisition. In server mode it also adds a flag to the
	/// handshake request and turns on verification of the client certificate.
	/// </summary>
	public void SetFlag(bool value)
	{
		this.state.isRequired = value;
	}



	/// <summary>
	/// The certificate's native pointer is used for credential acquisition and for comparing
	/// against a cached credential handle.
	/// </summary>
	public void SetOwner(CertificateHolder certificate)
	{
		this.certificate = certificate;
	}



	/// <summary>
	/// Returns the credential handle so another channel can receive it through SetObject and reuse
	/// it when reuseContext is set.
	/// </summary>
	public object ReadObject()
	{
		return this.contextHandle;
	}



	/// <summary>
	/// Accepts a handle produced by ReadObject; any other type makes the cast throw.
	/// </summary>
	public void SetObject(object context)
	{
		this.contextHandle = (SecurityContextHandle)context;
	}



	/// <summary>
	/// The protocol bit mask is kept in base.RequestCount and used for credential acquisition and
	/// for the "Enabling TLS versions" log line.
	/// </summary>
	public void SetPosition(int protocols)
	{
		base.RequestCount = protocols;
	}



	public void SetCursor(EntryCache cache)
	{
	}



	/// <summary>
	/// All progress and error text goes to this sink, and many paths call it without a null check,
	/// so it must be set before SetBufferStream.
	/// </summary>
	public void SetSink(IBaseSink sink)
	{
		this.Interpreter = sink;
	}



	/// <summary>
	/// When true, SetBufferStream keeps an existing credential handle whose configuration still
	/// matches.
	/// </summary>
	public void SetFlagEnabled(bool value)
	{
		this.reuseContext = value;
	}



	/// <summary>
	/// When true, VerifyCertificate reports the whole built chain as PEM; otherwise only the peer's
	/// own certificate is reported.
	/// </summary>
	public void SetFlagVisible(bool value)
	{
		this.state.isDefault = value;
	}



	/// <summary>
	/// Controls the reaction to a renegotiation request in DecryptReceived: accept it, or answer
	/// with an alert.
	/// </summary>
	public void SetFlagStrict(bool value)
	{
		this.allowRenegotiation = value;
	}



	/// <summary>
	/// Returns the per-connection security context handle, which stays null until the first
	/// handshake call fills it.
	/// </summary>
	public object ReadValue()
	{
		return this.securityHandle;
	}



	/// <summary>
	/// Comma-separated protocol names offered in the ClientHello; BuildAlpnExtension encodes them.
	/// </summary>
	public void SetAlpnProtocols(string protocols)
	{
		alpnProtocols = protocols;
	}

    /// <summary>
    /// Filled only on the client from the ServerHello ALPN extension, and reset to an empty string
    /// by SetBufferStream.
    /// </summary>
    public string GetNegotiatedProtocol()
    {
        return negotiatedProtocol;
    }

	/// <summary>
	/// Resets every piece of per-connection state first, so a reused instance starts a fresh
	/// handshake. isEscaped is set to true here, so incoming bytes are handled as handshake data
	/// until ContinueHandshake completes.
	/// </summary>
	public void SetBufferStream(IBufferStream stream)
	{
        this.state.source = stream;
        this.receiveBuffer = new byte[SessionBase.DefaultBufferSize];
        this.state.length = 0;
        this.state.position = 0;
        this.state.isOptional = false;
        this.IsInteractive = false;
        this.state.hasValue = false;
        this.negotiatedProtocol = "";
        this.state.isEscaped = true;

        try
        {
            // A null certificate becomes a zero pointer, and that zero pointer takes part in the
            // match check and the acquisition.
            nint ptr = ((this.certificate == null) ? IntPtr.Zero : this.certificate.Ts());
            // A reusable handle is discarded when any setting differs from the ones it was
            // configured with, for example a changed protocol mask.
            if (this.reuseContext && this.contextHandle != null &&
                !this.contextHandle.MatchesConfig(base.RequestCount, this.isClient, this.state.isRequired,
                this.state.isMultiple, this.contextOptions, this.state.text, this.credentialName, ptr))
            {
                this.contextHandle.Dispose();
                this.contextHandle = null;
            }

            // Reached both when reuse is off and when the check above dropped the handle; any old
            // handle is disposed before a new one is acquired.
            if (!(this.reuseContext && this.contextHandle != null))
            {
                try
                {
                    Object sechandle = null;
                    if (this.contextHandle != null)
                    {
                        this.contextHandle.Dispose();
                        this.contextHandle = null;
                    }

                    sechandle = SetOfObjectEncoder.AcquireCredentialHandle<string, SecHandle, string>(base.RequestCount, this.isClient, 
                        this.state.isRequired, this.state.isMultiple, this.contextOptions, this.state.text, 
                        this.credentialName, ptr, null, 608, 603);
                    this.contextHandle = new SecurityContextHandle(sechandle as SecHandle);
                    // Records the settings used for this handle so a later MatchesConfig call can
                    // compare against them.
                    this.contextHandle.Configure(base.RequestCount, this.isClient, this.state.isRequired,
                        this.state.isMultiple, this.contextOptions, this.state.text,
                        this.credentialName, ptr);
                    this.Interpreter.WriteBase(DescribeEnabledProtocols(base.RequestCount));
                }
                catch(NSSystemException e)
                {
                    // Credential failures are wrapped with code 273; the outer catch then wraps
                    // the exception once more.
                    throw new OpmlException(e, 273, e.Message);
                }
            }
            if (this.isClient)
            {
                this.Interpreter.WriteBase("Starting secure channel handshake.");
                // Only the client speaks first; a server waits for the peer's ClientHello to
                // arrive through ReadBlock.
                this.StartHandshake();
            }
            // Nothing has been received yet, so this normally sets position to zero.
            this.state.position = this.state.length;
        }
        catch(Exception e)
        {
            throw new OpmlException(e);
        }
	}



	/// <summary>
	/// Returns true when bytes are ready for the reader: decrypted bytes counted by position in
	/// secure mode, or any buffered bytes when neither secure mode nor a handshake is active.
	/// </summary>
	public bool IsEndOfStream()
	{
        if (this.IsInteractive)
        {
            if (state.position > 0) {
                return true;
            }
        }
        else if (!this.state.isEscaped)
        {
            if (this.state.length > 0) {
                return true;
            }
        }

        return false;
	}


	/// <summary>
	/// Hands out bytes from the front of receiveBuffer and shifts the rest down. Example in secure
	/// mode: with length 10, position 6 and a request for 8, count becomes 6, the last 4 bytes move
	/// to index 0, and length becomes 4 while position becomes 0.
	/// </summary>
	public int ReadBytes(byte[] buffer, int offset, int count)
	{
        count = Math.Min(buffer.Length - offset, count);
        if (this.IsInteractive)
        {
            count = Math.Min(state.position, count);
        }
        else
        {
            count = Math.Min(state.length, count);
        }

        Array.Copy(receiveBuffer, 0, buffer, offset, count);
        Array.Copy(receiveBuffer, count, receiveBuffer, 0, state.length - count);

        this.state.length -= count;
        if (this.IsInteractive)
        {
            this.state.position -= count;
        }

        // Once the peer has ended the session and the buffer is drained, our own shutdown token is
        // sent and the source is told that no more data will come.
        if (this.state.isOptional && this.state.length == 0)
        {
            this.SendShutdown();
            this.state.source.SetFinal(true);
        }
        return count;
	}

	/// <summary>
	/// Appends raw network bytes to receiveBuffer. When they do not fit, the buffer grows to length
	/// + count + 1, keeping the old contents.
	/// </summary>
	public void ReadBlock(byte[] buffer, int offset, int count)
	{
        lock (this.receiveLock)
        {
            if (count > receiveBuffer.Length - state.length)
            {
                byte[] numArray = new byte[state.length + count + 1];
                Array.Copy(receiveBuffer, 0, numArray, 0, receiveBuffer.Length);
                receiveBuffer = numArray;
            }
            Array.Copy(buffer, offset, receiveBuffer, state.length, count);
            this.ProcessReceived(count);
        }
	}

	/// <summary>
	/// Processes newly appended bytes. A count of zero means the peer closed. Otherwise the loop
	/// alternates between handshake steps and decryption until a step returns false, which is how
	/// it waits for more bytes. Whatever is readable at the end is offered to the source, and only
	/// the bytes it accepts are removed.
	/// </summary>
	private void ProcessReceived(int count)
    {
        if (count == 0)
        {
            // A close during the handshake is only logged, and handshake mode is left so no
            // further handshake step runs.
            if (this.state.isEscaped)
            {
                string str = "Remote end disconnected during SSL handshake.";
                this.Interpreter.WriteBase(str);
                this.state.isEscaped = false;
            }
        }
        else
        {
            this.state.length += count;
            if (this.state.isEscaped)
            {
                this.Interpreter.WriteBase("Receiving " + count.ToString() + " bytes of handshake data.");
            }
            bool flag = this.IsInteractive || this.state.isEscaped;
            while (flag)
            {
                // A server switches back to handshake mode right away, so the peer's new
                // ClientHello already in the buffer is handled in this same loop.
                if (this.renegotiationRequested && !this.isClient)
                {
                    this.state.isEscaped = true;
                    this.renegotiationRequested = false;
                }
                if (this.state.isEscaped)
                {
                    flag = this.ContinueHandshake();
                }
                else if (this.IsInteractive)
                {
                    flag = this.DecryptReceived();
                }
                else
                {
                    flag = false;
                }
            }
        }
        // A client must send a fresh ClientHello itself, which happens only after the loop has
        // stopped.
        if (this.renegotiationRequested)
        {
            if (this.isClient)
            {
                this.StartHandshake();
            }
            this.state.isEscaped = true;
            this.renegotiationRequested = false;
        }
        if (!this.state.isEscaped)
        {
            // In secure mode only the decrypted prefix counted by position is offered. Example:
            // position 6, length 10 and the source takes 4 gives position 2, length 6, and the
            // buffer shifted left by 4.
            int num = (this.IsInteractive ? this.state.position : this.state.length);
            num = this.state.source.ReadBuffer(this.receiveBuffer, 0, num);
            if (this.IsInteractive)
            {
                this.state.position -= num;
            }
            this.state.length -= num;
            Array.Copy(this.receiveBuffer, num, this.receiveBuffer, 0, this.state.length);
        }
        if (this.state.isOptional && this.state.length == 0)
        {
            this.state.source.SetFinal(true);
        }
    }

	/// <summary>
	/// Writes outgoing data. After the handshake it encrypts the data; before any handshake it
	/// passes bytes through unchanged. Calling it while a handshake is running throws a socket
	/// exception.
	/// </summary>
	public void ReadBlockAt(byte[] buffer, int offset, int count, int mode)
	{
        lock (this.UserData)
        {
            base.ThrowPendingErrors();
            if (this.state.isEscaped)
            {
                throw new SocketException(10035);
            }
            if (this.state.hasValue)
            {
                // Splits the data into pieces of at most the maximum message size. Example: 40000
                // bytes with a 16384 limit go out as 16384, 16384 and 7232. Each piece is placed
                // after the header space and encrypted in place; num2 is the resulting record
                // length.
                while (count > 0)
                {
                    int num1 = Math.Min(count, this.state.count);
                    Array.Copy(buffer, offset, this.sendBuffer, this.headerSize, num1);
                    int num2 = 0;
                    try
                    {
                        num2 = MessageEncryptor.w<SecHandle>(this.sendBuffer, this.headerSize, this.state.index, num1, this.securityHandle, 468, 422);
                    }
                    catch (NSSystemException nSSystemException)
                    {
                        throw new OpmlException(nSSystemException, 283, nSSystemException.Message);
                    }
                    this.state.source.WriteBuffer(this.sendBuffer, 0, num2, 1, num1);
                    // Mode 2 keeps a copy of the plaintext piece on the source, and mode 3 clears
                    // it; other modes leave the source's buffer alone.
                    if (mode == 2)
                    {
                        byte[] numArray = new byte[num1];
                        Array.Copy(buffer, offset, numArray, 0, num1);
                        this.state.source.SetBuffer(numArray);
                    }
                    else if(mode == 3)
                    {
                        this.state.source.SetBuffer(null);
                    }
                    count -= num1;
                    offset += num1;
                }
            }
            else {
                // Once the secured session has ended (shutdown sent or the peer's close
                // received), nothing more is sent: WSAESHUTDOWN (10058).
                if (this.IsInteractive || this.state.isOptional)
                {
                    throw new SocketException(10058);
                }
                this.state.source.WriteBuffer(buffer, offset, count, mode, count);
            }
        }
	}

	/// <summary>
	/// Produces and sends the client's first handshake token.
	/// </summary>
	private void StartHandshake()
    {
        SecBuffer secbuf = default(SecBuffer);
        uint num = 49436u;
        uint num2 = 0u;
        ulong num3 = 0uL;
        int num4 = 0;
        Array numArray = this.BuildAlpnExtension();
        // On systems without ALPN support the extension is dropped with a warning, so the
        // handshake still runs without it.
        if (numArray is byte[] && !SslChannel.IsWindows81OrLater)
        {
            numArray = null;
            if (this.Interpreter != null)
            {
                this.Interpreter.WriteBase("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
            }
        }
        if ((byte[])numArray == null)
        {
            num4 = SecurityContextInitializer.N<string, SecHandle>(this.contextHandle.GetHandle(), this.targetName, num, 
                ref num2, ref num3, ref this.securityHandle, null, 0u, ref secbuf, 639, 562);
        }
        else
        {
            num4 = SecurityContextInitializer.N<string, SecHandle>(this.contextHandle.GetHandle(), this.targetName, num, 
                ref num2, ref num3, ref this.securityHandle, (byte[])numArray, 18u, ref secbuf, 613, 552);
        }

        // A token is sent only for status 590610 with a non-empty output buffer; the offered
        // cipher suites are logged by parsing that outgoing ClientHello. The token memory is freed
        // even when sending throws.
        if ((long)num4 == 590610L && secbuf.cbBuffer != 0 && ZipEntry.GetSecurityBufferPointer(secbuf, '\u0220', 554) != IntPtr.Zero)
        {
            try
            {
                if (this.Interpreter != null)
                {
                    this.Interpreter.WriteBase(this.DescribeCipherSuites(RangeChecker.GetBufferBytes(secbuf, 309, 308)));

                    this.Interpreter.WriteBase("Sending " + secbuf.cbBuffer.ToString() + " bytes of handshake data.");
                }
                this.SendToken(secbuf);
                // Marks the handshake as running so that incoming bytes are routed to
                // ContinueHandshake.
                this.state.isEscaped = true;
            }
            finally {
                SSLSockFilter.FreeContextBuffer(secbuf);
            }
        }
    }



	/// <summary>
	/// Performs one handshake step on the bytes between position and length. It returns true when
	/// the caller's loop should run again, either because unprocessed bytes remain or because a
	/// client certificate was requested, and false when it must wait for data or the handshake has
	/// failed.
	/// </summary>
	private bool ContinueHandshake()
	{
        object obj = new SecBuffer[2];
        SecBuffer secbuf = default(SecBuffer);
        uint num = 49436u;
        uint num4 = 0u;
        ulong num5 = 0uL;
        bool isServer = !this.isClient;
        string str = (isServer ? "client" : "server");
        // A server that requires a client certificate adds a request flag; the base flag value is
        // shared with StartHandshake and SendShutdown.
        if (isServer && this.state.isRequired)
        {
            num = num | 2u;
        }
        int num11 = DsaPublicKeySpec.GetSecurityContext<SecHandle>(
            this.receiveBuffer, 
            (SecBuffer[])obj, 
            num, 
            this.contextHandle.GetHandle(), 
            isServer, 
            this.state.length,
            this.state.position, 
            ref secbuf, 
            ref this.securityHandle, 
            ref num4, 
            ref num5, 
            '\u03DA', '\u03E4');
        // Output is logged and sent for success, for status 590610, or for an error whose output
        // flags carry the 16384 bit, so that a token produced alongside an error still reaches the
        // peer.
        if (!((long)num11 != 0L 
            && num11 != 590610L && 
            (num11 >= 0 || (num4 & 16384u) == 0u)
            ))
        {
            // Handshake types follow the TLS record layout: 1 is a ClientHello, seen by the
            // server, and 2 is a ServerHello, seen by the client. The client also parses the
            // ServerHello to pick up the ALPN result.
            if (isServer)
            {
                if (this.GetHandshakeType(this.receiveBuffer) == 1)
                {
                    this.Interpreter.WriteBase(this.DescribeCipherSuites(receiveBuffer));
                    this.Interpreter.WriteBase(this.DescribeTlsVersion(RangeChecker.GetBufferBytes(secbuf, 545, 544)));
                    this.Interpreter.WriteBase(this.DescribeSelectedCipherSuite(RangeChecker.GetBufferBytes(secbuf, 149, 148)));
                }
            }
            else if (this.GetHandshakeType(this.receiveBuffer) == 2)
            {
                int recordLength = 0;
                if (this.ParseServerHello(this.receiveBuffer, ref recordLength))
                {
                    this.Interpreter.WriteBase(this.DescribeTlsVersion(this.receiveBuffer));
                    this.Interpreter.WriteBase(this.DescribeSelectedCipherSuite(this.receiveBuffer));
                    if (recordLength >= 0x4000)
                    {
                        this.Interpreter.WriteBase("Error in response record: The server returned a record larger than the maximum supported size (16K).");
                    }
                }
            }

            if (secbuf.cbBuffer != 0 && ZipEntry.GetSecurityBufferPointer(secbuf, '\u01F1', 507) != IntPtr.Zero)
            {
                try
                {
                    this.Interpreter.WriteBase("Sending " + secbuf.cbBuffer.ToString() + " bytes of handshake data.");
                    this.SendToken(secbuf);
                }
                finally
                {
                    ConnectionStringEntry.ReleaseBuffer(secbuf, 624, 626);
                }
            }
        }

        // This status means the record is not yet complete, so the loop stops and waits for
        // ReadBlock to append more bytes.
        if (num11 == -2146893032)
        {
            return false;
        }

        // Any other negative status ends the handshake: the error is recorded, the
        // handshake-complete notice is raised, and the connection is shut down.
        if (num11 < 0)
        {
            string str1 = string.Format("Error during handshake: {0}", WrapperNode.BuildMessage(num11, '\u014C', '\u010A'));
            this.state.isEscaped = false;
            this.CompleteHandshake(new OpmlException(276, str1));
            this.Disconnect();
            return false;
        }

        // Bytes consumed by this step are dropped by resetting length to position;
        // RequestState.SaveExtraBuffers then adjusts length to keep any leftover input that
        // belongs to the next record.
        this.state.length = this.state.position;
        RequestState.SaveExtraBuffers(this.receiveBuffer, (SecBuffer[])obj, ref this.state.length, 891, '\u034D');

        if (num11 == 0L)
        {
            // Every client verifies the server; a server verifies the client only when it required
            // a client certificate.
            if (!(isServer && !this.state.isRequired))
            {
                nint certContext = IntPtr.Zero;
                string status = null;
                string subject = null;
                string issuer = null;
                string pemChain = null;
                try
                {
                    int result = SignatureCalculator.QueryContext<SecHandle>(this.securityHandle, ref certContext, 792, '\u033A');
                    if(result != 0L)
                    {
                        string str4 = "Can't find " + str + " certificate. Error " + result.ToString("X8");
                        this.Interpreter.WriteBase(str4);
                        this.RaiseError(new OpmlException(280, str4));
                    }
                    else 
                    {
                        // Servers verify with an empty host name and auth type 1, clients with
                        // targetName and auth type 2.
                        result = this.VerifyCertificate(certContext, isServer ? "" : targetName, (uint)(isServer ? 1 : 2), ref status, ref subject, ref issuer, ref pemChain);
                        if (result != 0L)
                        {
                            string str6 = "Error verifying " + str + " certificate: " + result.ToString("X8");
                            this.Interpreter.WriteBase(str6);
                            this.RaiseError(new OpmlException(280, str6));
                        }
                    }
                    // The decision is passed as a one-element array and read back afterwards, so
                    // the sink receiving the PEM chain and status can overturn it.
                    bool[] accepted = new bool[] { result == 0 };
                    this.Interpreter.WriteBaseBinary(BufferHelper.ToAsciiBytes(pemChain), subject, issuer, status, accepted);
                    if (!accepted[0])
                    {
                        this.Interpreter.WriteBase(str + " certificate verification failed. Aborting connection...");
                        this.state.isEscaped = false;
                        this.CompleteHandshake(new SystemException(str + " certificate verification failed. Connection aborted."));
                        this.Disconnect();
                        return false;
                    }
                }
                finally
                {
                    if (certContext != IntPtr.Zero)
                    {
                        HuffmanTree2.FreeCertContext(certContext, 917, 1022);
                    }
                }
            }
            
            // The handshake succeeded: handshake mode ends, outgoing encryption is enabled, and
            // incoming data is decrypted from now on. InitializeStreamSizes must run before
            // ReadBlockAt encrypts anything.
            this.state.isEscaped = false;
            this.state.hasValue = true;
            this.IsInteractive = true;
            this.Interpreter.WriteBase(this.DescribeConnection());
            this.InitializeStreamSizes();
            this.CompleteHandshake(null);
        }
        // Status 590624 keeps the loop running after the client-certificate notice.
        if (num11 == 590624L)
        {
            this.Interpreter.WriteBase("Client certificate requested from server.");
            return true;
        }

        return this.state.length > this.state.position;
    }
    
    /// <summary>
    /// Converts one certificate context to a PEM string. The DER bytes go through BufferHelper.e
    /// and BufferHelper.Y with the label CERTIFICATE, and the result of BufferHelper.Uk is
    /// returned. A missing or empty encoding throws.
    /// </summary>
    private string EncodeCertificate(nint certContext)
	{
		byte[] der = EvdeFen.Functions.TAN.GetDerEncoded(certContext, 620, 590);
        if (der == null || der.Length == 0)
			throw new Exception();
        byte[] pem = BufferHelper.Y(BufferHelper.e(der), "CERTIFICATE");
        return BufferHelper.Uk(pem);
	}
    /// <summary>
    /// Decrypts the record that starts at position. On success, HmacMd5.LocateDataBlocks moves the
    /// plaintext boundary and length. It returns true only while still in secure mode with
    /// undecrypted bytes left.
    /// </summary>
    private bool DecryptReceived()
	{
        SecBuffer[] secBufferArray2 = new SecBuffer[4];
		int num = 0;
		int num2 = HttpContextService.DecryptBlock<SecHandle>(secBufferArray2, this.securityHandle, this.receiveBuffer, this.state.position, this.state.length, 885, 808);

        if (num2 == -2146893032)
        {
            return false;
        }

        // On Windows XP a success status with an empty buffer of type 1 is treated as the end of
        // the session when the record's first byte is 21, the TLS alert content type.
        if (SslChannel.IsWindowsXp && (num2 == 0L))
        {
            for (num = 1; num < secBufferArray2.Length; num++)
            {
                if (secBufferArray2[num].BufferType == 1U && secBufferArray2[num].cbBuffer == 0)
                {
                    if (this.receiveBuffer[this.state.position] == 21)
                    {
                        num2 = 590615;
                    }
                    break;
                }
            }
        }

        // The peer ended the session: secure mode is left and our own shutdown is sent if
        // encryption is still enabled. Buffered plaintext stays readable.
        if (num2 == 590615L)
        {
            this.state.isOptional = true;
            this.IsInteractive = false;
            this.Interpreter.WriteBase("Remote end signaled end of session.");
            if (this.state.hasValue)
            {
                this.SendShutdown();
            } 
        }
        else if (num2 == 590625L)
        {
            // A renegotiation request is either flagged for ProcessReceived to act on, or refused
            // with an alert, as the log line says.
            if(this.allowRenegotiation)
            {
                this.renegotiationRequested = true;
            }
            else
            {
                this.Interpreter.WriteBase("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                this.SendAlert(false, 100);
            }
        }
        else if (num2 != 0L)
        {
            // Other errors throw with code 284; the connection is closed first only when
            // renegotiation is not allowed.
            if (!this.allowRenegotiation)
            {
                this.Disconnect();
            }
            string str = "Error decrypting data: " + WrapperNode.BuildMessage(num2, '\u0381', '\u03C7');
            throw new OpmlException(284, str);
        }

        HmacMd5.LocateDataBlocks(this.receiveBuffer, secBufferArray2, ref this.state.position, ref this.state.length, 797, 790);
        return this.IsInteractive && this.state.length > this.state.position;
	}

	/// <summary>
	/// Builds and checks the peer's certificate chain. It returns the policy error code, 0 when
	/// valid, and fills status as "host [XXXXXXXX] message", or "OK" on success. Fail throws, so
	/// failures to build or check the chain leave as exceptions. The chain is freed in every case.
	/// </summary>
	private int VerifyCertificate(nint certContext, string hostName, uint authType, ref string status, ref string subject, ref string issuer, ref string pemChain)
	{
		nint pCertChainPara = IntPtr.Zero;
        pemChain = "";
        int num2 = 0;
        subject = StoredProcedureStatement.P(certContext, 736, 669);
        issuer = MelmeTro.Formatters.substring2.X(certContext, 152, 183);
        try
        {
            try
            {
                pCertChainPara = MelmeTro.help.odata.pg_op_filedelete_rst.GetCertChain(certContext, chainFlags, 569, 522);
            }
            catch (NSSystemException ex)
            {
                num2 = 274;
                this.Fail(new OpmlException(ex));
                return num2;
            }
            CERT_CHAIN_POLICY_STATUS policyStatus = default(CERT_CHAIN_POLICY_STATUS);
            if (!execmodel.SelectStatement.SourceMap.SourceNode.VerifyChainPolicy<string>(hostName, pCertChainPara, authType,
                this.chainPolicyFlags,
                ref policyStatus, 414, 484))
            {
                num2 = 275;
                string str2 = "Cannot verify certificate chain: " + CipherUtilityBase.BuildSystemInfo(491, 488);

                this.Fail(new OpmlException(275, str2));
                return num2;
            }
            num2 = policyStatus.dwError;
            // dwError is printed as eight hex digits; the switch below adds a readable text for
            // known codes and "(unknown status code)" for the rest.
            status = hostName + " [" + policyStatus.dwError.ToString("X8") + "] ";

            switch ((uint)policyStatus.dwError)
            {
                case 0u:
                {
                        status = "OK";
                    break;
                }
                case 2148204801u:
                {
                        status = status + "A required certificate is not within its validity period.";
                    break;
                }
                case 2148204802u:
                {
                        status = status + "The validity periods of the certification chain do not nest correctly.";
                    break;
                }
                case 2148204803u:
                {
                        status = status + "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
                    break;
                }
                case 2148204806u:
                {
                        status = status + "A certificate is being used for a non permitted purpose.";
                    break;
                }
                case 2148204809u:
                {
                        status = status + "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                    break;
                }
                case 2148204810u:
                {
                        status = status + "A chain of certificates was not correctly created.";
                    break;
                }
                case 2148204812u:
                {
                        status = status + "A certificate in the chain has been explicitly revoked by its issuer.";
                    break;
                }
                case 2148204813u:
                {
                        status = status + "The root certificate is a testing certificate and policy settings disallow test certificates.";
                    break;
                }
                case 2148204814u:
                {
                        status = status + "The revocation process could not continue. The certificates could not be checked.";
                    break;
                }
                case 2148204815u:
                {
                        status = status + "The certificate's CN name does not match the passed value.";
                    break;
                }
                case 2148204816u:
                {
                        status = status + "The certificate is not valid for the requested usage.";
                    break;
                }
                case 2148098052u:
                {
                        status = status + "The signature of the certificate cannot be verified.";
                    break;
                }
                case 2148098073u:
                {
                        status = status + "The certificate's basic constraints are invalid or missing.";
                    break;
                }
                case 2148081680u:
                {
                        status = status + "The certificate or signature has been revoked.";
                    break;
                }
                case 2148081683u:
                {
                        status = status + "Since the revocation server was offline, the called function was not able to complete the revocation check.";
                    break;
                }
                default:
                {
                        status = status + "(unknown status code)";
                    break;
                }
            }

            // Walks every simple chain and each element in it, joining the PEM blocks with CRLF.
            // The inner loop stops early at an element without a certificate context.
            if (this.state.isDefault && pCertChainPara != IntPtr.Zero)
            {
                nint ptr = XmlTransform.ResolveChainHandle(pCertChainPara, 978, 993);
                int chainCount = TabularData.ResolveChainDepth(pCertChainPara, 238, 135);
                for (int i = 0; i < chainCount; i++)
                {
                    nint element = HttpHeaderItem.GetCertChainElement(ptr, 970, 928);
                    int num3 = CertificateObserver.GetChainLength(ptr, '\u0283', '\u0286');
                    for (int j = 0; j < num3 && CertMgrLib.GetCertContext(element) != IntPtr.Zero; j++)
                    {
                        nint elementContext = MelmeTro.help.odata.pg_RSBsetc_rst.ResolveCertContext(element, 743, 721);
                        if (pemChain.Length > 0)
                        {
                            pemChain = pemChain + "\r\n";
                        }
                        pemChain = pemChain + this.EncodeCertificate(elementContext);
                        element = CertMgrLib.GetNextChainElem(element);
                    }

                    ptr = CertMgrLib.GetNextChain(ptr);
                }
            }
            else
            {
                pemChain = this.EncodeCertificate(certContext);
            }
        }
        finally
        {
            if (pCertChainPara != IntPtr.Zero)
            {
                WinSSL.CertFreeCertificateChain(pCertChainPara);
            }
        }
        return num2;
	}
    /// <summary>
    /// Reads header, maximum message and trailer sizes for the negotiated context and sizes
    /// sendBuffer to hold one full encrypted record. For example, 5, 16384 and 36 give a 16425-byte
    /// buffer. state.count and state.index hold the message and trailer sizes.
    /// </summary>
    private void InitializeStreamSizes()
	{
		SecPkgContext_StreamSizes StreamSizes = default(SecPkgContext_StreamSizes);
		int num = MelmeTro.Formatters.json_count.QueryStreamSizes<SecHandle>(this.securityHandle, ref StreamSizes, 382, 278);
		if (num != 0L)
		{
			this.Fail(new SystemException("Could not retrieve needed SSL parameters from the system: 0x" + num.ToString("x")));
			return;
		}
		this.headerSize = StreamSizes.cbHeader;
        this.state.count = StreamSizes.cbMaximumMessage;
        this.state.index = StreamSizes.cbTrailer;
		try
		{
            this.sendBuffer = new byte[this.headerSize + state.count + state.index];
        }
		catch (SystemException e)
		{this.Fail(e);}
	}

	/// <summary>
	/// Reports an error without throwing: the error is wrapped as OpmlException if needed, handed
	/// to the source, and passed to the sink's OnErrorReported when the sink is a SessionBase.
	/// </summary>
	private void RaiseError(Exception exception)
	{
        object error;
        if (exception is OpmlException)
        {
            error = (OpmlException)exception;
        }
        else
        {
            error = new OpmlException(exception);
        }

        if (this.state.source != null)
        {
            this.state.source.SetSink((OpmlException)error);
        }
        if (this.Interpreter != null && this.Interpreter is SessionBase)
        {
            ((SessionBase)this.Interpreter).OnErrorReported((error as OpmlException).GetCode(), exception.Message);
        }
	}
	/// <summary>
	/// Copies a native token into managed bytes and writes it unencrypted in mode 1. When there is
	/// no source, the token is dropped.
	/// </summary>
	private void SendToken(SecBuffer buffer)
	{
        byte[] token = RangeChecker.GetBufferBytes(buffer, 785, 784);
        if (this.state.source != null)
        {
            this.state.source.WriteBuffer(token, 0, token.Length, 1, token.Length);
        }
	}
	/// <summary>
	/// Clearing the field after deletion means a second call does nothing.
	/// </summary>
	private void DeleteContext()
	{
        if (this.securityHandle != null)
        {
            WinSSL.DeleteSecurityContext.Invoke(this.securityHandle);
            this.securityHandle = null;
        }
	}

	/// <summary>
	/// Sends the shutdown token once. Clearing hasValue stops further encryption in ReadBlockAt and
	/// makes repeat calls do nothing. If the control call fails, hasValue stays set.
	/// </summary>
	private void SendShutdown()
	{
        SecBuffer capi;
        uint num, num2;
        ulong num3;
        int num4;
        if (this.state.hasValue)
        {
            capi = default(SecBuffer);
            num2 = 0u;
            num3 = 0uL;
            if (SecureSessionBase.ApplyControl(ref capi, ref this.securityHandle, 763, '\u02CD') >= 0)
            {
                num = 49436u;
                num4 = SecurityContextInitializer.N<string, SecHandle>(this.contextHandle.GetHandle(), 
                    this.targetName, num, ref num2, ref num3, ref this.securityHandle, null, 0u, 
                    ref capi, 161, 236);
                if (num4 >= 0 && ZipEntry.GetSecurityBufferPointer(capi, '\u00D2', 216) != IntPtr.Zero && capi.cbBuffer != 0)
                {
                    try
                    {
                        this.SendToken(capi);
                    }
                    finally
                    {
                        ConnectionStringEntry.ReleaseBuffer(capi, 112, 114);
                    }
                }
                this.state.hasValue = false;
            }
        }
    }
    /// <summary>
    /// Shutdown failures are recorded through SetError instead of propagating.
    /// </summary>
    public void Rewind()
	{
		try
		{
			this.SendShutdown();
		}
		catch(Exception exception)
        {this.SetError(exception);}
	}
	/// <summary>
	/// Sends the shutdown token, then starts a socket disconnect when the sink is a ProxySocket.
	/// </summary>
	private void Disconnect()
	{
        this.Rewind();
        if (this.Interpreter != null && this.Interpreter as ProxySocket != null)
        {
            ((ProxySocket)this.Interpreter).BeginDisconnect();
        }
	}
	/// <summary>
	/// Builds an alert record for the given alert number, with the server flag set from the
	/// channel's role, and sends it. A negative build status throws before anything is sent.
	/// </summary>
	private void SendAlert(bool isEncrypt, int alertID)
	{
        SecBuffer secbuf = default(SecBuffer);
        uint num = 49436u;

        int num2 = HeaderBlock.A<SecHandle, SecHandle>(ref secbuf,
            this.contextHandle.GetHandle(), this.securityHandle, num, !this.isClient, isEncrypt, (uint)alertID, 
            'I', '0');
        if (num2 < 0)
        {
            throw new OpmlException(string.Format("Error during build alert message: {0}", WrapperNode.BuildMessage(num2, '\u035F', '\u0319')));
        }
        if (ZipEntry.GetSecurityBufferPointer(secbuf, '_', 85) != IntPtr.Zero && secbuf.cbBuffer != 0)
        {
            try
            {
                this.SendToken(secbuf);
            }
            finally
            {
                SSLSockFilter.FreeContextBuffer(secbuf);
            }
            
        }
	}
	/// <summary>
	/// Builds one log line describing the negotiated protocol, cipher, hash and key exchange. Codes
	/// without a known name are printed in hex, eight digits for the protocol and four for the
	/// others.
	/// </summary>
	private string DescribeConnection()
    {
        SecPkgContext_ConnectionInfo info = default(SecPkgContext_ConnectionInfo);

        object obj2;
        long num = MelmeTro.help.odata.pg_serveriistls_rst.QueryConnectionInfo<SecHandle>(this.securityHandle, ref info, 170, '\u00F9');
        if(num != 0L)
        {
            obj2 = "Connection info not available.";
        }else
        {
            obj2 = "Negotiated SSL parameters:";
            uint itO = 0u;

            obj2 = ((string)obj2 + " Protocol: ");
            // Each protocol has two bits, one for each role, so both values of a pair map to the
            // same name.
            switch (info.dwProtocol)
            {
                case 1u:
                case 2u:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "PCT1";
                    break;
                }
                case 4u:
                case 8u:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "SSL2";
                    break;
                }
                case 0x10u:
                case 0x20u:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "SSL3";
                    break;
                }
                case 0x40u:
                case 0x80u:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "TLS1";
                    break;
                }
                case 0x100u:
                case 0x200u:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "TLS1.1";
                    break;
                }
                case 0x400u:
                case 0x800u:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "TLS1.2";
                    break;
                }
                default:
                {
                    obj2 = (obj2 is string ? obj2 : null) + info.dwProtocol.ToString("X8");
                    break;
                }
            }
            
            obj2 = (obj2 is string ? obj2 : null) + " Cipher: ";
            switch (info.aiCipher)
            {
                case 0x6801:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "RC4";
                    break;
                }
                case 0x6603:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "Triple DES";
                    break;
                }
                case 0x6602:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "RC2";
                    break;
                }
                case 0x6601:
                case 0x660c:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "DES";
                    break;
                }
                case 0x660a:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "Skipjack";
                    break;
                }
                case 0x660e:
                case 0x660f:
                case 0x6610:
                case 0x6611:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "AES";
                    break;
                }
                default:
                {
                    obj2 = (obj2 is string ? obj2 : null) + info.aiCipher.ToString("X4");
                    break;
                }
            }
            obj2 = (string)obj2 + " Cipher strength: " + info.dwCipherStrength.ToString();
            obj2 = ((string)obj2 + " Hash: ");
            switch (info.aiHash)
            {
                case 0x8003:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "MD5";
                    itO = 128u;
                    break;
                }
                case 0x8004:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "SHA";
                    itO = 160u;
                    break;
                }
                case 0x800c:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "SHA256";
                    itO = 256u;
                    break;
                }
                case 0x800d:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "SHA384";
                    itO = 384u;
                    break;
                }
                case 0x800e:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "SHA512";
                    itO = 512u;
                    break;
                }
                default:
                {
                    obj2 = (string)obj2 + info.aiHash.ToString("X4");
                    break;
                }
            }
            // When the reported hash strength is zero, the size from the table above is used, so
            // 0x800c with strength 0 prints "SHA256 Hash strength: 256"; an unknown hash with
            // strength 0 prints 0.
            obj2 = (obj2 is string ? obj2 : null) + " Hash strength: " 
                + (info.dwHashStrength == 0u ? itO : info.dwHashStrength);
            obj2 = (obj2 is string ? obj2 : null) + " Key exchange: ";
            switch (info.aiExch)
            {
                case 0x2400:
                case 0xa400:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "RSA";
                    break;
                }
                case 0xaa02:
                {
                    obj2 = (string)obj2 + "DH Ephemeral";
                    break;
                }
                case 0xae06:
                {
                    obj2 = (obj2 is string ? obj2 : null) + "ECDH Ephemeral RSA";
                    break;
                }
                case 0xaa04:
                {
                    obj2 = (string)obj2 + "KEA";
                    break;
                }
                default:
                {
                    obj2 = (obj2 is string ? obj2 : null) + info.aiExch.ToString("X4");
                    break;
                }
            }
            obj2 = (string)obj2 + " Key exchange strength: " + info.dwExchStrength.ToString();
        }
        return (string)obj2;
	}
	/// <summary>
	/// Always throws the given exception; callers rely on this to leave the current method.
	/// </summary>
	private void Fail(Exception error)
	{
		throw error;
	}
	/// <summary>
	/// Finishes a handshake, successfully when error is null. A failure is wrapped and stored
	/// through SetError, a ProxySocket sink is notified in both cases, and the source is flushed.
	/// </summary>
	private void CompleteHandshake(Exception error)
	{
        object obj = null;

        if (error != null)
        {
            if (error is OpmlException)
            {
                obj = (OpmlException)error;
            }
            else
            {
                obj = new OpmlException(error);
            }
            this.SetError((OpmlException)obj);
        }

        if (this.Interpreter != null)
        {
            if (this.Interpreter as ProxySocket != null)
            {
                ((ProxySocket)this.Interpreter).OnSslHandshakeComplete((OpmlException)obj);
            }
        }

        if (this.state.source != null)
        {
            this.state.source.Flush();
        }
	}
	/// <summary>
	/// Encodes the ALPN protocols for the ClientHello. Names longer than 255 characters are
	/// skipped, and each remaining name gets a one-byte length. For "h2" the list is 3 bytes and
	/// the prefix fields are 9, 2 and 3, written by BigEndianBuffer. It returns null when no
	/// protocols are set.
	/// </summary>
	private byte[] BuildAlpnExtension()
	{
        if (!BufferHelper.IsNullOrEmpty(this.alpnProtocols))
        {
            BigEndianBuffer extension = new BigEndianBuffer();
            string[] protocols = BufferHelper.hh(this.alpnProtocols, ",");
            if (protocols.Length == 0)
            {
                return null;
            }

            BigEndianBuffer list = new BigEndianBuffer();
            for (int i = 0; i < protocols.Length; i++)
            {
                if (protocols[i].Length > 255)
                {
                    continue;
                }
                list.WriteByte((byte)(protocols[i].Length & 255));
                list.WriteBytes(BufferHelper.ToAsciiBytes(protocols[i]));
            }

            byte[] protocolList = list.ToArray();

            extension.WriteInt32(protocolList.Length + 4 + 2);
            extension.WriteInt32(2);
            extension.WriteUInt16(protocolList.Length);
            extension.WriteBytes(protocolList);
            return extension.ToArray();
        }

        return null;
	}

	/// <summary>
	/// Parses a ServerHello record to collect the ALPN protocol. It skips the 5-byte record header,
	/// the handshake header, version, 32-byte random, session id, cipher suite and compression,
	/// then walks the extensions. It returns false when the stated record length exceeds the buffer
	/// or when parsing throws.
	/// </summary>
	private bool ParseServerHello(byte[] record, ref int recordLength)
	{
        int nameLength;
        try
        {
            ByteBuffer reader = new ByteBuffer();
            reader.SetData(record);
            reader.ReadByte();
            reader.ReadInt16();
            recordLength = reader.ReadInt16();
            if (recordLength + 5 > record.Length)
            {
                return false;
            }
            if (recordLength >= 0x4000)
            {
                this.Interpreter.WriteBase("Error in response record: The server returned a record larger than the maximum supported size (16K).");
            }
            reader.ReadByte();
            reader.ReadInt24();
            reader.ReadInt16();
            reader.ReadBytes(32);
            reader.ReadBytes(reader.ReadByte());
            reader.ReadInt16();
            reader.ReadByte();
            int extensionsLength = reader.ReadInt16();
            while (extensionsLength > 0)
            {
                int extensionType = reader.ReadInt16();
                int num4 = reader.ReadInt16();
                switch (extensionType)
                {
                    // Extension type 16 holds length-prefixed protocol names; each is appended to
                    // negotiatedProtocol, separated by commas. The remaining count drops by the
                    // name length plus its length byte.
                    case 16:
                    {
                        int num5 = reader.ReadInt16();
                        while (num5 > 0)
                        {
                            nameLength = reader.ReadByte();
                            if (negotiatedProtocol.Length > 0)
                            {
                                this.negotiatedProtocol = this.negotiatedProtocol + ",";
                            }
                            negotiatedProtocol = negotiatedProtocol + BufferHelper.Uk(reader.ReadBytes(nameLength));
                            num5 -= nameLength + 1;
                        }
                        break;
                    }
                    default:
                    {
                        reader.ReadBytes(num4);
                        break;
                    }
                }
                // Each extension uses 4 header bytes plus its data, so the loop ends once the
                // declared extension length is used up.
                extensionsLength -= 4 + num4;
            }
        }
        catch {

            return false;
        }
        return true;
	}
	/// <summary>
	/// Reads the byte after the 5-byte record header, which is the handshake message type; it
	/// returns -1 when the record is too short.
	/// </summary>
	private int GetHandshakeType(byte[] record)
    {
        try
        {
            var reader = new ByteBuffer();
            reader.SetData(record);
            reader.ReadByte();
            reader.ReadInt16();
            reader.ReadInt16();
            return reader.ReadByte();
        }catch
        {
            return -1;
        }
	}
	/// <summary>
	/// Lists the suites offered in a ClientHello. The suite list length is in bytes and each suite
	/// takes two, so a length of 6 gives 3 suites. Any parsing failure yields an empty string.
	/// </summary>
	private string DescribeCipherSuites(byte[] record)
	{
        TextBuilder2 text = new TextBuilder2();
        try
        {
            var reader = new ByteBuffer();
            reader.SetData(record);
            reader.ReadByte();
            reader.ReadInt16();
            reader.ReadInt16();
            reader.ReadByte();
            reader.ReadInt24();
            reader.ReadInt16();
            reader.ReadBytes(32);
            reader.ReadBytes(reader.ReadByte());
            int suiteCount = reader.ReadInt16() / 2;
            text.Append("Cipher Suites:\r\n    ");
            for (int i = 0; i < suiteCount; i++)
            {
                int suite = reader.ReadInt16() & 65535;
                if (i > 0)
                {
                    text.Append(";\r\n    ");
                }
                text.Append(TlsCipherSuite.NameOrUnknown(suite));
            }
        }
        catch {
            text.SetLength(0);
        }

        return text.ToText();
	}
    /// <summary>
    /// Reads the single suite that follows the session id in a ServerHello and names it. A parsing
    /// failure yields an empty string.
    /// </summary>
    private string DescribeSelectedCipherSuite(byte[] record)
	{
        TextBuilder2 text = new TextBuilder2();
        try
        {
            var reader = new ByteBuffer();
            reader.SetData(record);
            reader.ReadByte();
            reader.ReadInt16();
            reader.ReadInt16();
            reader.ReadByte();
            reader.ReadInt24();
            reader.ReadInt16();
            reader.ReadBytes(32);
            reader.ReadBytes(reader.ReadByte());
            int suite = reader.ReadInt16() & 65535;
            text.Append("Selected Cipher Suite: ");
            text.Append(TlsCipherSuite.NameOrUnknown(suite));
        }
        catch {
            text.SetLength(0);
        }


        return text.ToText();
	}

	/// <summary>
	/// Reads the 2-byte version from the record header. Values not in the table print in decimal,
	/// so 0x304 prints "Unknown (772)".
	/// </summary>
	private string DescribeTlsVersion(byte[] record)
	{
		TextBuilder2 text = new TextBuilder2();
		try
		{
			ByteBuffer reader = new ByteBuffer();
            reader.SetData(record);
            reader.ReadByte();
			int version = reader.ReadInt16();
			text.Append("Selected TLS Version: ");
			switch (version)
			{
				case 0x303:
					text.Append("TLS1.2");
					break;
				case 0x302:
					text.Append("TLS1.1");
					break;
				case 0x301:
					text.Append("TLS1.0");
					break;
				case 0x300:
					text.Append("SSL3.0");
					break;
				default:
					text.Append("Unknown (" + version + ")");
					break;
			}
		}
		catch
		{
			text.SetLength(0);
		}
		return text.ToText();
	}

	/// <summary>
	/// Each version has a pair of bits, and any bit of the pair enables it. For example, 0xF00
	/// gives "Enabling TLS versions: TLS1.2 TLS1.1 ".
	/// </summary>
	private string DescribeEnabledProtocols(int protocols)
    {
        string result = "Enabling TLS versions: ";

        if ((protocols & 0xC00L) != 0L)
        {
            result += "TLS1.2 ";
        }
        if ((protocols & 0x300L) != 0L)
        {
            result += "TLS1.1 ";
        }
        if ((protocols & 0xC0L) != 0L)
        {
            result += "TLS1.0 ";
        }
        if ((protocols & 0x30L) != 0L)
        {
            result += "SSL3.0 ";
        }
        if ((protocols & 0xCL) != 0L)
        {
            result += "SSL2.0 ";
        }
        if ((protocols & 0xC0000000L) != 0L)
        {
            result += "UNI ";
        }
        if ((protocols & 3L) != 0L)
        {
            result = result + "PCT1";
        }

        return result;
    }
	


	private bool isClient;
	/// <summary>
	/// Set by DecryptReceived and consumed by ProcessReceived, which restarts the handshake.
	/// </summary>
	private bool renegotiationRequested;
	private bool reuseContext;
	private bool allowRenegotiation;
	private int contextOptions;
	private int chainPolicyFlags;
	/// <summary>
	/// Space reserved before each plaintext piece in sendBuffer for the record header.
	/// </summary>
	private int headerSize;
	private int chainFlags;
	private string targetName;
	private string credentialName;
	private string alpnProtocols;

	private string negotiatedProtocol;
	/// <summary>
	/// Holds raw network bytes at index length and beyond. In secure mode the first position bytes
	/// are decrypted plaintext waiting for the reader.
	/// </summary>
	private byte[] receiveBuffer;
	/// <summary>
	/// Allocated by InitializeStreamSizes; ReadBlockAt encrypts in place here.
	/// </summary>
	private byte[] sendBuffer;
	/// <summary>
	/// Guards ReadBlock's growth of receiveBuffer and the processing that follows it.
	/// </summary>
	private object receiveLock = new object();
	/// <summary>
	/// Credential handle, possibly shared across channels through ReadObject and SetObject.
	/// </summary>
	private SecurityContextHandle contextHandle;
	/// <summary>
	/// Per-connection context, filled by the handshake calls and freed by DeleteContext.
	/// </summary>
	private SecHandle securityHandle;
	private CertificateHolder certificate;
	/// <summary>
	/// Shared per-connection state: length and position track receiveBuffer, isEscaped marks a
	/// running handshake, hasValue marks that outgoing encryption is enabled, isOptional marks that
	/// the peer ended the session, and count and index hold the stream sizes.
	/// </summary>
	private ArgumentBuilder.ParseState state;
	public static bool IsWindowsXp;
	public static bool IsWindows81OrLater;
}
}
