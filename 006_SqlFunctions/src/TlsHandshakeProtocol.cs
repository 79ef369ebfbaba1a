/*
 * Implements both the client and the server side of an SSL 3.0 to TLS 1.3 handshake, together with
 * the record layer that runs over an IChunkReader transport. Incoming bytes enter through
 * WriteBytes. ProcessInput and ExtractRecord cut them into records, DecryptRecord decrypts them
 * once a read context is active, and ProcessRecord sends each one to the alert,
 * change-cipher-spec, handshake or application-data handler. Outgoing data takes the path
 * WriteBlock, SendApplicationData, SendRecord, EncryptRecord, Output. Two TlsSecurityContext
 * objects are shared by all these calls: pendingContext is built up during a handshake and
 * activeContext protects traffic. handshakeMessages accumulates the transcript that key
 * derivation, CertificateVerify and Finished hash. The integer state field orders the handshake:
 * each Process method checks it and advances it, and the setters are read during the handshake, so
 * they take effect when called before Attach.
 */
namespace SqlFunctions
{
	using System;
	using System.Collections;
	using System.Threading;

	/// <summary>
	/// readLock is held only while WriteBytes joins leftover input with new bytes, and writeLock is
	/// held for the whole of WriteBlock; record parsing and all handshake processing run outside
	/// both locks.
	/// </summary>
	internal sealed class TlsHandshakeProtocol : IBufferStream
	{
		/// <summary>
		/// Creates a tls stream object for communication
		/// </summary>
		/// <param name="client">true - client's tls stream, false - server's tls stream</param>
		/// <param name="sslprotocols">Protocols that are supported</param>
		public TlsHandshakeProtocol(bool client, int sslprotocols)
		{
			isClient = client;
			// sslprotocols is kept only in options, where VerifyPeerCertificate tests the
			// 0x80000000 bit; which protocol versions are enabled comes from protocolFlags, which
			// SetCapacity sets.
			options = sslprotocols;
		}

		public void SetMetaInfo(CertificateInfo certificate)
		{
			// localCertificate is what SendCertificate sends and what the server checks suites and
			// TLS 1.3 signature schemes against. CreateContext copies it into every new context,
			// so it must be set before Attach to take part in the handshake.
			localCertificate = certificate;
		}

		public void SetFlush(bool authenticate)
		{
			// When true, a server sends CertificateRequest in a full pre-TLS 1.3 handshake with a
			// non-anonymous suite, and ProcessCertificate throws if the client sends no
			// certificate. The flag is also passed to CipherSuite.SelectSuite.
			requireClientCertificate = authenticate;
		}

		/// <summary>
		/// Get the current Tls session.
		/// </summary>
		/// <returns>Current SSL session object</returns>
		public object GetTag()
		{
			// On the client, cachedSession is replaced in every SendChangeCipherSpec and tagged
			// with serverName. Handing this object to another instance's SetPayload lets
			// CreateContext there offer the same session id and master secret.
			object ownerSession = cachedSession;
			return ownerSession;
		}

		/// <summary>
		/// Change the Tls session for this stream.
		/// </summary>
		/// <param name="session">The new Tls session to use</param>
		public void SetPayload(object session)
		{
			// Anything that is not a CacheEntry5, null included, is ignored, and the current
			// cachedSession is kept.
			bool flag = !(session is CacheEntry5);
			if (!flag)
			{
				cachedSession = (CacheEntry5)session;
			}
		}

		public void Subscribe(EntryCache cache)
		{
			// Used on the server only: LookupSession asks this cache for the session id found in a
			// ClientHello, and CacheSession adds parameters at ChangeCipherSpec. While the cache
			// is null the server always issues a new session id and never resumes.
			sessionCache = cache;
		}

		public void SetCapacity(int flags)
		{
			// Each version test reads two bits of this mask: 0x30 for SSL 3.0, 0xC0 for TLS 1.0,
			// 0x300 for TLS 1.1, 0xC00 for TLS 1.2 and 0x3000 for TLS 1.3. The default 65535
			// enables all of them. The exact value 12288 (0x3000) is the TLS 1.3-only setting that
			// ProcessClientHello enforces.
			protocolFlags = flags;
		}

		/// <summary>
		/// Gets or sets a list of allowable ECDHE groups
		/// </summary>
		/// <param name="eccgroups">ECDHE groups which are separated by comma</param>
		public void SetEcGroupList(string eccgroups)
		{
			// Comma-separated group names. The client sends them in supported_groups only when TLS
			// 1.3 is not enabled and an ECDHE suite is offered. A pre-1.3 server keeps the client
			// groups that appear here and takes the first one for ECDHE.
			ecGroups = eccgroups;
		}

		public void SetSignatureAlgorithms(string algorithms)
		{
			// Comma-separated hash-signature pairs such as sha256-rsa. With TLS 1.2 enabled and
			// TLS 1.3 not enabled, the client sends them through ParseHashSignaturePairs. In a TLS
			// 1.2 session, VerifyPeerCertificate requires the server certificate's signature
			// algorithm to match one of them. An empty value skips both uses.
			signatureAlgorithms = algorithms;
		}

		/// <summary>
		/// Gets or sets a list of allowable signature scheme for TLS 1.3 client.
		/// </summary>
		/// <param name="signatureScheme">Allowlist of signature scheme for the signatures on certificates and the signature when used for CertificateVerify messages.</param>
		public void SetSignatureSchemes(string signatureScheme)
		{
			// Scheme names are turned into codes by TlsProtocolUtilities.GetSignatureScheme. A TLS
			// 1.3 client lists all of them in signature_algorithms. GetUsableSignatureSchemes
			// narrows them to the ones the local certificate can produce, which is how the
			// CertificateVerify scheme is chosen.
			signatureSchemes = signatureScheme;
		}

		/// <summary>
		/// Gets or sets a list of allow key ExchangeGroup schemes for TLS 1.3 client
		/// </summary>
		/// <param name="keyExchangeGroup">Specifies a list of key exchange groups TLS1.3 in ClientHello</param>
		public void SetSupportedGroups(string keyExchangeGroup)
		{
			// Used for TLS 1.3 on both sides: the client offers every name here in
			// supported_groups, and the server keeps the client's groups that also appear here as
			// the candidates for key share selection.
			supportedGroups = keyExchangeGroup;
		}

		public void SetKeyShareGroups(string keyExchangeGroup)
		{
			// For each supportedGroups entry, BuildClientExtensions generates a key share when
			// this string contains that entry's name (a substring test on the whole string). In a
			// second ClientHello after a retry, only the group the server chose gets a share.
			keyShareGroups = keyExchangeGroup;
		}

		public void SetApplicationProtocols(string protocols)
		{
			// Comma-separated ALPN names for the ClientHello. Each is sent with a one-byte length,
			// so names longer than 255 characters are left out.
			applicationProtocols = protocols;
		}

		public string GetNegotiatedProtocol()
		{
			// Attach resets this to the empty string. It is filled from the ALPN extension of a
			// TLS 1.3 EncryptedExtensions message or of a pre-1.3 ServerHello.
			string protocol = negotiatedProtocol;
			return protocol;
		}

		public void SetAllowWeakDhKeys(bool value)
		{
			// When false, ReadDhServerKeyExchange rejects a server DH modulus under 1024 bits with
			// a fatal alert. The flag is also handed to the cipher suite selection and offer code.
			allowWeakDhKeys = value;
		}

		/// <summary>
		/// Gets or sets the Diffie-Hellman keysize
		/// </summary>
		/// <param name="keysize">The size of Diffie-Hellman key</param>
		public void SetEphemeralKeySize(int keysize)
		{
			// Only a server reads this, in SendDhServerKeyExchange, as the group size passed to
			// InitializeGroup; the default is 1024.
			dhKeySize = keysize;
		}

		public void SetTrustStorePath(string path)
		{
			// Passed unchanged to CertificateChainProcessor.VerifyChain when the peer's chain is
			// checked.
			trustStorePath = path;
		}

		/// <summary>
		/// Returns <c>true</c> if SSL3 is enabled
		/// </summary>
		/// <returns><c>true</c>, if the connection-enabled flag in ssl3 is true , <c>false</c> otherwise</returns>
		public bool IsSsl3Enabled()
		{
			// 48 is 0x30. With the default mask 65535 all five version tests are true; with 12288
			// only IsTls13Enabled is.
			bool enabled = ((protocolFlags & 48) != 0);
			return enabled;
		}

		/// <summary>
		/// Returns <c>true</c> if TLS1.0 is enabled
		/// </summary>
		/// <returns><c>true</c>, if the connection-enabled flag in tls1 is true, <c>false</c> otherwise</returns>
		public bool IsTls10Enabled()
		{
			// 192 is 0xC0, the two bits directly above the SSL 3.0 pair.
			bool enabled = ((protocolFlags & 192) != 0);
			return enabled;
		}

		/// <summary>
		/// Returns <c>true</c> if TLS1.1 is enabled
		/// </summary>
		/// <returns><c>true</c>, if the connection-enabled flag in tls1_1 is true, <c>false</c> otherwise</returns>
		public bool IsTls11Enabled()
		{
			bool enabled = ((protocolFlags & 768) != 0);
			return enabled;
		}

		/// <summary>
		/// Returns <c>true</c> if TLS1.2 is enabled
		/// </summary>
		/// <returns><c>true</c>, if the connection-enabled flag in tls1_2 is true , <c>false</c> otherwise</returns>
		public bool IsTls12Enabled()
		{
			bool enabled = ((protocolFlags & 3072) != 0);
			return enabled;
		}

		/// <summary>
		/// Returns <c>true</c> if TLS1.3 is enabled
		/// </summary>
		/// <returns><c>true</c>, if the connection-enabled flag in tls1_3 is true , <c>false</c> otherwise</returns>
		public bool IsTls13Enabled()
		{
			// 12288 is 0x3000. This test also decides whether the ClientHello carries
			// supported_versions and key shares, and lets GetHighestVersion return 771 even when
			// the TLS 1.2 bits are off.
			bool enabled = ((protocolFlags & 12288) != 0);
			return enabled;
		}

		/// <summary>
		/// Set a new server name
		/// </summary>
		/// <param name="name">New server name</param>
		public void SetPath(string name)
		{
			// serverName is compared with the server certificate's names in VerifyPeerCertificate.
			// It is also the tag that decides session reuse in CreateContext and
			// SendChangeCipherSpec, and it is sent as server_name when IsIpAddress returns true
			// for it.
			serverName = name;
		}

		/// <summary>
		/// Sets cipher suite restrictions
		/// </summary>
		/// <param name="cipherSuites">A comma separated list of cipher suites</param>
		public void SetLabel(string cipherSuites)
		{
			// A null or empty filter becomes "*". The result is stored upper-cased and passed to
			// CipherSuite.SelectSuite and CipherSuite.GetCodeSelection.
			bool flag = cipherSuites == null || cipherSuites.Length == 0;
			if (flag)
			{
				cipherSuites = "*";
			}
			cipherSuiteFilter = cipherSuites.ToUpper();
		}

		public void SetTagEnabled(bool reuse)
		{
			// When false, CreateContext never copies the cached session id and master secret into
			// a new context, so the client always starts a full handshake.
			reuseSessions = reuse;
		}

		public bool IsClosed()
		{
			// ProcessCertificate reads this flag inside its loop over the peer's certificate list.
			bool value = this.closed;
			return value;
		}

		public void SetStateFlag(bool flag)
		{
			this.closed = flag;
		}

		public void SetSeekable(bool flag)
		{
			// allowRenegotiation is what IsVerifyPeer returns. When it is false, a HelloRequest
			// arriving after the handshake, or a new ClientHello reaching a server after the
			// handshake, is answered with a warning alert of description 100 instead of a new
			// handshake.
			allowRenegotiation = flag;
		}

		public bool IsVerifyPeer()
		{
			bool allowed = allowRenegotiation;
			return allowed;
		}

		public bool IsHandshaking()
		{
			// HandshakeCompleted sets state 10 and closing sets state 20; every other value counts
			// as a handshake in progress. WriteBlock and SendApplicationData keep calling
			// FlushTransport until this returns false.
			bool handshaking = state != 10 && state != 20;
			return handshaking;
		}

		public object GetState()
		{
			// Always returns null.
			object stream = null;
			return stream;
		}

		/// <summary>
		/// Start a new Tls Handshake
		/// </summary>
		public void Attach(IChunkReader fullDuplexStream)
		{
			// transport is stored before anything else so that HandleError can report failures
			// inside the handshake through it.
			transport = fullDuplexStream;
			try
			{
				// Clearing both contexts lets the same object run a new handshake. A client sends
				// its hello at once. A server sets state 2, the only state in which ProcessRecord
				// accepts an SSL 2.0-format ClientHello.
				activeContext = (pendingContext = null);
				negotiatedProtocol = "";
				bool flag = !isClient;
				if (!flag)
				{
					StartClientHandshake();
				}
				else
				{
					state = 2;
				}
			}
			catch (Exception ex)
			{
				// HandleError reports the failure to the transport and the owner first; the caller
				// then always receives an AuthException.
				HandleError(ex);
				throw new AuthException(ex);
			}
		}

		/// <summary>
		/// Starts the Tls closing process
		/// </summary>
		public void Unbind()
		{
			// The first call sends a warning-level close_notify (level 1, description 0), ignores
			// any failure in doing so, and sets state 20 while keeping transport. Only a call made
			// when state is already 20 drops the transport reference.
			bool flag = state != 20;
			if (flag)
			{
				try
				{
					SendAlert(1, 0);
				}
				catch (Exception)
				{
				}
				state = 20;
				return;
			}
			transport = null;
		}

		/// <summary>
		/// Check if there is any received data ready to be processed.
		/// </summary>
		/// <returns>True if there is data to be processed.</returns>
		public bool CanRead()
		{
			// pendingAppData holds application bytes that the transport's ReadChunk has not
			// accepted; it is null whenever nothing is waiting.
			bool flag = pendingAppData != null;
			return flag;
		}

		/// <summary>
		/// Gets any data received from the tls layer and, copies it to the buffer specified.
		/// </summary>
		/// <param name="buf">The out buffer for data read.</param>
		/// <param name="offset">The offset into the out array to start reading</param>
		/// <param name="length">The amount of data to read from the tls layer</param>
		/// <returns>Amount of bytes read</returns>
		public int ReadBytes(byte[] buf, int offset, int length)
		{
			// pendingAppData must be non-null, so check CanRead first. The count is clamped to the
			// room after offset and then to what is buffered. For example, buf.Length 100, offset
			// 90, length 50 and 30 buffered bytes give min(10, 50) = 10, then min(30, 10) = 10,
			// leaving 20 bytes buffered.
			length = Math.Min(buf.Length - offset, length);
			length = Math.Min(pendingAppData.Length, length);
			ArrayUtils.g(pendingAppData, 0, buf, offset, length);
			int writesize;
			// When every buffered byte was returned, pendingAppData becomes null and CanRead turns
			// false. Otherwise it is replaced by ByteUtils.q, called with the returned count and
			// the number of bytes left over.
			bool flag = length >= pendingAppData.Length;
			if (!flag)
			{
				pendingAppData = ByteUtils.q(pendingAppData, length, pendingAppData.Length - length);
			}
			else
			{
				pendingAppData = null;
			}
			writesize = length;
			return writesize;
		}

		/// <summary>
		/// Send data to the Tls layer specified by the buffer, offset, and length.
		/// </summary>
		/// <param name="buf">The buffer containing data to send</param>
		/// <param name="offset">The offset in the buffer to read data from</param>
		/// <param name="length">The length in bytes of the data to send</param>
		public void WriteBytes(byte[] buf, int offset, int length)
		{
			// Input from the transport arrives here. A zero-length call does nothing, not even the
			// close check at the end.
			bool flag = length == 0;
			if (!flag)
			{
				Exception ex = null;
				ByteBuffer2 bb;
				object obj;
				// A record may span several calls, so under readLock the bytes left from the
				// previous call (pendingInput) are placed ahead of the new ones. For example, 3
				// saved header bytes plus 10 new bytes give a 13-byte buffer. ProcessInput then
				// runs outside the lock.
				Monitor.Enter(obj = readLock);
				try
				{
					int len = ((pendingInput != null) ? pendingInput.Length : 0);
					bb = new ByteBuffer2(len + length);
					flag = len > 0;
					if (flag)
					{
						bb.WriteBytes(pendingInput);
					}
					bb.WriteRange(buf, offset, length);
				}
				finally
				{
					Monitor.Exit(obj);
				}
				try
				{
					// ProcessInput handles every complete record in bb and saves the incomplete
					// tail in pendingInput for the next call.
					ProcessInput(bb);
				}
				catch (Exception ex2)
				{
					ex = ex2;
				}
				// Any failure is reported once through HandleError and then thrown as an
				// AuthException. If the failure already is an AuthException, that same object is
				// rethrown.
				flag = ex == null;
				if (!flag)
				{
					HandleError(ex);
					flag = !(ex is AuthException);
					if (!flag)
					{
						throw (AuthException)ex;
					}
					throw new AuthException(ex);
				}
				// If processing reached state 20, for example on a received close_notify, the
				// transport is told that no more data will come.
				flag = state == 20 && transport != null;
				if (flag)
				{
					transport.SetEndOfData(true);
				}
			}
		}

		public void WriteBlock(byte[] buf, int offset, int length, int del)
		{
			object obj;
			// writeLock serializes all senders, so the chunks of two concurrent writes never
			// interleave in the record stream.
			Monitor.Enter(obj = writeLock);
			try
			{
				// After the connection is closed (state 20), the bytes bypass the record layer and
				// go to transport.Transfer as they are, with del passed through.
				bool flag = state == 20 && transport != null;
				if (flag)
				{
					transport.Transfer(buf, offset, length, del, length);
				}
				else
				{
					// The caller is held here until state becomes 10 or 20, flushing the transport
					// on each pass. Application data is therefore never sent in the middle of a
					// handshake.
					while (IsHandshaking())
					{
						FlushTransport();
					}
					try
					{
						SendApplicationData(buf, offset, length, del);
					}
					catch (Exception ex)
					{
						HandleError(ex);
						flag = !(ex is AuthException);
						if (!flag)
						{
							throw;
						}
						throw new AuthException(ex);
					}
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		public void Bind(IClientEvents clientEvents)
		{
			// owner receives log lines and certificate questions. When it is a SessionBase it also
			// gets error results, and when it is a ProxiedSocketClient it gets the handshake
			// outcome in CompleteHandshake.
			owner = clientEvents;
		}

		private System.Security.Cryptography.HashAlgorithm CreateHash(string algname)
		{
			// CryptoHelper.CreateDigest is used when a context has negotiated TLS 1.0 or later but
			// neither SSL 3.0 nor TLS 1.2. activeContext is checked first, and pendingContext only
			// if activeContext does not qualify. Every other case uses
			// CryptoHelper.CreateHashAlgorithm.
			bool flag = activeContext != null && activeContext.IsTls10OrLater() && !activeContext.IsSsl3() && !activeContext.IsTls12();
			if (!flag)
			{
				flag = (pendingContext != null && pendingContext.IsTls10OrLater() && !pendingContext.IsSsl3() && !pendingContext.IsTls12());
			}
			System.Security.Cryptography.HashAlgorithm hashAlgorithm;
			if (flag)
			{
				hashAlgorithm = CryptoHelper.CreateDigest(algname);
			}
			else
			{
				hashAlgorithm = CryptoHelper.CreateHashAlgorithm(algname);
			}
			return hashAlgorithm;
		}

		/// <summary>
		/// Reports a problem to the transport and to a SessionBase owner without throwing or
		/// touching the state, so the handshake can go on.
		/// </summary>
		private void ReportError(int alertnum, string text)
		{
			bool flag = transport != null;
			if (flag)
			{
				transport.Accept(new AuthException(alertnum, text));
			}
			flag = owner != null;
			if (flag)
			{
				SessionBase session = owner as SessionBase;
				flag = session != null;
				if (flag)
				{
					session.OnResult(alertnum, text);
				}
			}
		}

		private void HandleError(Exception logex)
		{
			AuthException ex;
			// Other exception types are wrapped, so the transport always receives an
			// AuthException. The SessionBase owner gets a code taken from the wrapped exception
			// together with the original message.
			bool flag = !(logex is AuthException);
			if (!flag)
			{
				ex = (AuthException)logex;
			}
			else
			{
				ex = new AuthException(logex);
			}
			flag = transport != null;
			if (flag)
			{
				transport.Accept(ex);
			}
			flag = owner != null;
			if (flag)
			{
				SessionBase session = owner as SessionBase;
				flag = session != null;
				if (flag)
				{
					session.OnResult(ex.J(), logex.Message);
				}
			}
			// CompleteHandshake runs only when state is not 10, so an error after a finished
			// handshake does not deliver a second handshake result to the owner.
			flag = state != 10;
			if (!flag)
			{
				return;
			}
			CompleteHandshake(ex);
		}

		private void Log(string text)
		{
			bool flag = owner != null;
			if (flag)
			{
				owner.NotifyMessage(text);
			}
		}

		/// <summary>
		/// The owner gets a one-element array preset to true only when alerttype equals
		/// TlsProtocolUtilities.ZeroValue, and may overwrite it to accept or reject the
		/// certificate. A nonzero alerttype is also put in brackets in front of the message. With
		/// no owner, the certificate is accepted only when there was no error.
		/// </summary>
		private bool ConfirmCertificate(byte[] cert, CertificateInfo clientCert, uint alerttype, string alertmessage)
		{
			bool flag = owner != null;
			bool state;
			if (flag)
			{
				bool[] certErrorResponse = new bool[1]
				{
					alerttype == (uint)TlsProtocolUtilities.ZeroValue
				};
				flag = (alerttype != (uint)TlsProtocolUtilities.ZeroValue);
				if (flag)
				{
					alertmessage = "[" + ByteUtils.wt((int)alerttype) + "] " + alertmessage;
				}
				owner.ValidateServerCertificate(cert, clientCert.tt(), clientCert.tS(), alertmessage, certErrorResponse);
				state = certErrorResponse[0];
			}
			else
			{
				state = alerttype == (uint)TlsProtocolUtilities.ZeroValue;
			}
			return state;
		}

		private void CompleteHandshake(AuthException e)
		{
			// Only a ProxiedSocketClient owner hears the outcome, and lastError is recorded only
			// in that case. A null argument, as passed by HandshakeCompleted, means success. The
			// transport is rewound in every case.
			ProxiedSocketClient client = null;
			bool flag = owner != null;
			if (flag)
			{
				flag = !(owner is ProxiedSocketClient);
				if (!flag)
				{
					client = (ProxiedSocketClient)owner;
					lastError = e;
					client.HandleSslHandshakeResult(e);
				}
			}
			flag = transport != null;
			if (flag)
			{
				transport.Rewind();
			}
		}

		private void FlushTransport()
		{
			bool flag = transport != null;
			if (flag)
			{
				transport.Flush();
			}
		}

		/// <summary>
		/// While outputBuffer is set, Output appends to it instead of writing, so a whole flight of
		/// handshake records reaches the transport in one Transfer. 16384 is only the starting
		/// capacity.
		/// </summary>
		private void BeginBuffering()
		{
			outputBuffer = new ByteBuffer2(16384);
		}

		private void EndBuffering()
		{
			// The field is cleared before Output is called, so Output writes the collected bytes
			// to the transport instead of appending them to the same buffer. Callers use
			// try/finally, so a partial flight is still flushed when a send throws.
			ByteBuffer2 aa = outputBuffer;
			outputBuffer = null;
			Output(aa);
		}

		private void SendApplicationData(byte[] buf, int offset, int length, int del)
		{
			// Application data is cut into records of at most 16384 bytes, the TLS plaintext
			// record limit. For example, 40000 bytes become records of 16384, 16384 and 7232
			// bytes.
			int count = length;
			while (count > 0)
			{
				int sz = Math.Min(16384, count);
				// The handshake check is repeated for every chunk, so a handshake that starts
				// between chunks holds back the rest until it finishes.
				while (IsHandshaking())
				{
					FlushTransport();
				}
				SendRecord(23, activeContext.Version, buf, offset, sz);
				// With del 2, transport.Fill also receives the result of ByteUtils.q for this
				// chunk's offset and size. With del 3, Fill is called with null. Any other del
				// value sends only the record.
				bool flag = del == 2 && transport != null;
				if (flag)
				{
					byte[] b = ByteUtils.q(buf, offset, sz);
					transport.Fill(b);
				}
				else
				{
					flag = (del == 3 && transport != null);
					if (flag)
					{
						transport.Fill(null);
					}
				}
				offset += sz;
				count -= sz;
			}
		}

		private void SendRecord(byte type, short version_, ByteBuffer2 bb)
		{
			SendRecord(type, version_, bb.GetBuffer(), 0, bb.GetLength());
		}

		/// <summary>
		/// Under TLS 1.3 the record header never carries the negotiated version: it is 771 when
		/// IsLaterTls13Version(version_, 32533) holds and 769 otherwise.
		/// </summary>
		private void SendRecord(byte type, short version_, byte[] buffer, int offset, int length)
		{
			bool flag = isTls13;
			if (flag)
			{
				flag = TlsSecurityContext.IsLaterTls13Version(version_, 32533);
				if (flag)
				{
					version_ = 771;
				}
				else
				{
					version_ = 769;
				}
			}
			// A plaintext record is built first (type, version, two-byte length, payload), and
			// EncryptRecord reads that header back from the start of the same buffer.
			ByteBuffer2 bb = CreateRecord(type, version_);
			bb.WriteInt16(length);
			bb.WriteRange(buffer, offset, length);
			// Once activeContext reports IsServerStateActive, which SendChangeCipherSpec or the
			// TLS 1.3 key derivation brings about, the record is rewound and encrypted; before
			// that it goes out in plaintext.
			flag = (activeContext != null && activeContext.IsServerStateActive());
			if (flag)
			{
				bb.Rewind();
				EncryptRecord(bb);
			}
			else
			{
				Output(bb);
			}
		}

		private void SendHandshake(ByteBuffer2 bb)
		{
			// The length is patched and the message appended to handshakeMessages before sending,
			// so Finished and CertificateVerify computed later include it. pendingContext must
			// exist, because its version labels the record.
			SetHandshakeLength(bb);
			handshakeMessages.WriteBytes(bb.GetBuffer());
			SendRecord(22, pendingContext.Version, bb);
		}

		private void SetHandshakeLength(ByteBuffer2 bb)
		{
			// A handshake header is a type byte plus a three-byte length, so the body length is
			// the total minus 4, written at offset 1. For example, a 40-byte message gets length
			// 36.
			int tlen = bb.GetLength() - 4;
			bb.WriteInt24At(1, tlen);
		}

		private void Fail(int error, string text)
		{
			// Sends a fatal alert (level 2) with the given description and always throws, so code
			// after a Fail call in the callers never runs.
			SendAlert(2, error);
			throw new AuthException(text);
		}

		private void EncryptRecord(ByteBuffer2 bb)
		{
			// The plaintext header written by SendRecord is read back. rt keeps the real content
			// type, because TLS 1.3 replaces the outer type with 23 and carries rt inside the
			// encrypted payload.
			byte b = bb.ReadByte();
			byte rt = b;
			short version_ = bb.ReadInt16();
			if (isTls13)
			{
				// Earlier TLS 1.3 drafts, as decided by the IsEarlierTls13Version check, get
				// version 769 in the outer header.
				if (TlsSecurityContext.IsEarlierTls13Version(activeContext.Version, 32534))
				{
					version_ = 769;
				}
				b = 23;
			}
			int arrayLength = bb.ReadInt16();
			ByteBuffer2 bb2 = new ByteBuffer2();
			// The write suite's NonceLength also serves as the cipher block size, for the CBC
			// padding and the explicit IV below.
			int cipherBlocksize = activeContext.SecondaryState.transport.NonceLength();
			if (activeContext.SecondaryState.transport.IsAead())
			{
				ByteBuffer2 bbIV = new ByteBuffer2();
				ByteBuffer2 bbAD = new ByteBuffer2();
				// Every record consumes one write sequence number, and the peer counts the same
				// way; skipping or repeating one makes nonces and MACs stop matching.
				long seqnum = activeContext.SecondaryState.NextSequence();
				// For TLS 1.3 the nonce is the write IV with the sequence number XORed in, and no
				// additional data is built. For TLS 1.2 AEAD the nonce is the value from Read()
				// followed by the eight-byte sequence number. The additional data is 13 bytes:
				// sequence number, type, version and plaintext length.
				if (isTls13)
				{
					byte[] writeIVBase = activeContext.SecondaryState.Read();
					bbIV.WriteBytes(ComputeNonce(writeIVBase, seqnum));
				}
				else
				{
					bbIV.WriteBytes(activeContext.SecondaryState.Read());
					bbIV.WriteInt64(seqnum);
					bbAD.WriteInt64(seqnum);
					bbAD.WriteOctet(b);
					bbAD.WriteShort(version_);
					bbAD.WriteInt16(arrayLength);
				}
				activeContext.SecondaryState.transport.ProcessAeadRecord(bbIV.ToArray(), bbAD.ToArray(), null);
				LogHexDump("AEAD encrypt Nonce", bbIV.ToArray());
				LogHexDump("AEAD encrypt additional_data", bbAD.ToArray());
				LogHexDump("AEAD encrypt Key", activeContext.SecondaryState.transport.GetCipherIv());
				byte[] plainText = bb.ReadBytesExact(arrayLength);
				// For TLS 1.3 the real content type byte is appended after the plaintext. npad is
				// always 0, so no zero padding is added and the inner plaintext is exactly one
				// byte longer than the data.
				if (isTls13)
				{
					LogHexDump("AEAD plainText", plainText);
					int npad = 0;
					byte[] plainTextWithPadding = new byte[plainText.Length + 1 + npad];
					ArrayUtils.g(plainText, 0, plainTextWithPadding, 0, plainText.Length);
					plainTextWithPadding[plainText.Length] = rt;
					int i = 0;
					while (i < npad)
					{
						plainTextWithPadding[plainText.Length + i + 1] = 0;
						i++;
					}
					plainText = plainTextWithPadding;
					LogHexDump("AEAD plainTextWithPadding", plainTextWithPadding);
				}
				byte[] grv = activeContext.SecondaryState.transport.Encrypt(plainText);
				LogHexDump("AEAD encrypted data+tag", grv);
				ByteBuffer2 bb3 = CreateRecord(b, version_);
				// A TLS 1.3 record carries only the encrypted data and tag. A TLS 1.2 record puts
				// the eight-byte sequence number in front as the explicit nonce, so its length is
				// 8 plus the encrypted length.
				if (isTls13)
				{
					bb3.WriteInt16(grv.Length);
					bb3.WriteBytes(grv);
				}
				else
				{
					bb3.WriteInt16(8 + grv.Length);
					bb3.WriteInt64(seqnum);
					bb3.WriteBytes(grv);
				}
				Output(bb3);
				return;
			}
			// Under TLS 1.1 or later, a block cipher gets a fresh random IV of one block written
			// first. The IV is encrypted with the rest but is not covered by the MAC, which
			// AppendMac computes over the plaintext only.
			bool flag = (!activeContext.SecondaryState.transport.IsPlainCipher() && activeContext.IsTls11OrLater());
			if (flag)
			{
				byte[] iv = CryptoHelper.GenerateRandomBytes(cipherBlocksize);
				bb2.WriteBytes(iv);
			}
			byte[] plaintext_ = bb.ReadBytesExact(arrayLength);
			bb2.WriteBytes(plaintext_);
			long seqnum2 = activeContext.SecondaryState.NextSequence();
			AppendMac(plaintext_, bb2, seqnum2, b);
			flag = !activeContext.SecondaryState.transport.IsPlainCipher();
			if (flag)
			{
				int digestSize = bb2.GetLength();
				// Padding brings data, MAC and the final length byte to a multiple of the block
				// size. With a 16-byte block and 37 bytes so far, 38 % 16 = 6 gives 10 pad bytes
				// plus the length byte, 48 in total. With 31 bytes, 32 % 16 = 0 gives 16, which is
				// reset to 0, so only the length byte is added.
				int padlength = cipherBlocksize - (digestSize + 1) % cipherBlocksize;
				flag = (padlength == cipherBlocksize);
				if (flag)
				{
					padlength = 0;
				}
				int i2 = 0;
				while (i2 < padlength)
				{
					bb2.WriteByte(padlength);
					i2++;
				}
				bb2.WriteByte(padlength);
			}
			byte[] grv2 = activeContext.SecondaryState.transport.Encrypt(bb2.ToArray());
			ByteBuffer2 bb4 = CreateRecord(b, version_);
			bb4.WriteInt16(grv2.Length);
			bb4.WriteBytes(grv2);
			Output(bb4);
		}

		private void Output(ByteBuffer2 bb)
		{
			// Inside a buffered flight the bytes are collected. Otherwise they go straight to the
			// transport with del 1, and are dropped when no transport is attached.
			byte[] bytes = bb.GetBuffer();
			int length = bb.GetLength();
			bool flag = (outputBuffer == null);
			if (!flag)
			{
				outputBuffer.WriteRange(bytes, 0, length);
				return;
			}
			flag = transport != null;
			if (flag)
			{
				transport.Transfer(bytes, 0, length, 1, length);
			}
		}

		private ByteBuffer2 CreateRecord(byte contentsType, short version_)
		{
			// Writes only the type and version; callers append the two-byte length and the
			// payload.
			ByteBuffer2 b = new ByteBuffer2();
			b.WriteOctet(contentsType);
			b.WriteShort(version_);
			return b;
		}

		private ByteBuffer2 CreateHandshake(byte contentsType)
		{
			ByteBuffer2 b = new ByteBuffer2();
			// The three-byte length starts as 0; SetHandshakeLength fills it in when SendHandshake
			// sends the message.
			b.WriteOctet(contentsType);
			b.WriteInt24(0);
			return b;
		}

		private static int ReadIntList(ByteBuffer2 bb, int sizeBytes, int itemSize, NodeList items)
		{
			// The length prefix counts bytes, not items, and the return value adds the prefix
			// size, so callers compare it with the field length to detect trailing or missing
			// data. For example, a two-byte prefix of 6 with two-byte items reads three values and
			// returns 8. Sizes outside 1 to 4 throw AuthException.
			int bytesProcessed = 0;
			int arrayLength = 0;
			switch (sizeBytes)
			{
			case 1:
				arrayLength = bb.ReadByte();
				break;
			case 2:
				arrayLength = bb.ReadInt16();
				break;
			case 3:
				arrayLength = bb.ReadInt24();
				break;
			case 4:
				arrayLength = bb.ReadInt32();
				break;
			default:
				throw new AuthException("Invalid sizeBytes=" + sizeBytes);
			}
			while (bytesProcessed < arrayLength)
			{
				switch (itemSize)
				{
				case 1:
				{
					int value = bb.ReadByte();
					items.Add(value);
					bytesProcessed += itemSize;
					break;
				}
				case 2:
				{
					int value = bb.ReadInt16();
					items.Add(value);
					bytesProcessed += itemSize;
					break;
				}
				case 3:
				{
					int value = bb.ReadInt24();
					items.Add(value);
					bytesProcessed += itemSize;
					break;
				}
				case 4:
				{
					int value = bb.ReadInt32();
					items.Add(value);
					bytesProcessed += itemSize;
					break;
				}
				default:
					bytesProcessed += itemSize;
					throw new AuthException("Invalid intSize=" + itemSize);
				}
			}
			int processed = bytesProcessed + sizeBytes;
			return processed;
		}

		private static int ReadExtensions(ByteBuffer2 bb, int extSizeBytes, int typeSize, int extensionLenSize, NodeList extTypes, NodeList extValues)
		{
			// Reads a list of type-length-value entries: an outer length of extSizeBytes, then per
			// entry a type of typeSize bytes, a length of extensionLenSize bytes and the value.
			// Types and values go into two parallel lists, and the return value includes the outer
			// prefix. For example, one entry with a 4-byte value under sizes 2/2/2 returns 2 + 2 +
			// 2 + 4 = 10.
			int bytesProcessed = 0;
			int extensionsLen = 0;
			switch (extSizeBytes)
			{
			case 1:
				extensionsLen = bb.ReadByte();
				break;
			case 2:
				extensionsLen = bb.ReadInt16();
				break;
			case 3:
				extensionsLen = bb.ReadInt24();
				break;
			case 4:
				extensionsLen = bb.ReadInt32();
				break;
			default:
				throw new AuthException("Invalid sizeBytes=" + extSizeBytes);
			}
			bytesProcessed += extSizeBytes;
			while (bytesProcessed < extensionsLen + extSizeBytes)
			{
				int extensionType = 0;
				switch (typeSize)
				{
				// With typeSize 0, used for CA name lists, nothing is added to extTypes, so
				// extValues can hold more entries than extTypes.
				case 0:
					break;
				case 1:
					extensionType = bb.ReadByte();
					extTypes.Add(extensionType);
					break;
				case 2:
					extensionType = bb.ReadInt16();
					extTypes.Add(extensionType);
					break;
				case 3:
					extensionType = bb.ReadInt24();
					extTypes.Add(extensionType);
					break;
				case 4:
					extensionType = bb.ReadInt32();
					extTypes.Add(extensionType);
					break;
				default:
					throw new AuthException("Invalid typeSize=" + typeSize);
				}
				bytesProcessed += typeSize;
				int itemLen = 0;
				switch (extensionLenSize)
				{
				case 1:
					itemLen = bb.ReadByte();
					break;
				case 2:
					itemLen = bb.ReadInt16();
					break;
				case 3:
					itemLen = bb.ReadInt24();
					break;
				case 4:
					itemLen = bb.ReadInt32();
					break;
				default:
					throw new AuthException("Invalid itemLenSize=" + extensionLenSize);
				}
				bytesProcessed += extensionLenSize;
				byte[] valueByte = bb.ReadBytesExact(itemLen);
				bytesProcessed += itemLen;
				extValues.Add(valueByte);
			}
			int processed = bytesProcessed;
			return processed;
		}

		/// <summary>
		/// Handles EncryptedExtensions on a TLS 1.3 client. server_name is parsed and ignored,
		/// supported_groups is only checked for size, and ALPN sets negotiatedProtocol. Every other
		/// extension type ends the handshake with fatal alert 47 through Fail.
		/// </summary>
		private int ReadEncryptedExtensions(ByteBuffer2 bb)
		{
			NodeList ten = new NodeList();
			NodeList tev = new NodeList();
			int len = ReadExtensions(bb, 2, 2, 2, ten, tev);
			for (int extId = 0; extId < ten.C(); extId++)
			{
				int id = (int)ten.f(extId);
				int num = id;
				if (num <= 16)
				{
					switch (num)
					{
					case 0:
					{
						byte[] val = (byte[])tev.f(extId);
						bool flag = val.Length != 0;
						if (flag)
						{
							ByteBuffer2 val2 = new ByteBuffer2(val);
							int num2 = val2.ReadInt16();
							int b2 = val2.ReadByte();
							int num3 = val2.ReadInt16();
							byte[] nameBytes = val2.ReadBytesExact(num3);
						}
						break;
					}
					case 1:
						Fail(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
						break;
					case 10:
					{
						byte[] val = (byte[])tev.f(extId);
						ByteBuffer2 val2 = new ByteBuffer2(val);
						NodeList bx = new NodeList();
						int num4 = ReadIntList(val2, 2, 2, bx);
						bool flag = num4 != val.Length;
						if (flag)
						{
							Fail(50, "Invalid EXT_SUPPORTED_GROUPS size.");
						}
						break;
					}
					case 14:
						Fail(47, "Unsupported extension: EXT_USE_SRTP");
						break;
					case 15:
						Fail(47, "Unsupported extension: EXT_HEARTBEAT");
						break;
					case 16:
					{
						ByteBuffer2 alpnBuf = new ByteBuffer2((byte[])tev.f(extId));
						alpnBuf.ReadInt16();
						// The two-byte list length is skipped, and only the first protocol name is
						// kept.
						negotiatedProtocol = ByteUtils.wC(alpnBuf.ReadBytesExact(alpnBuf.ReadByte()));
						break;
					}
					default:
						Fail(47, "Unsupported extension: " + id);
						break;
					}
				}
				else
				{
					switch (num)
					{
					case 19:
						Fail(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
						break;
					case 42:
						Fail(47, "Unsupported extension: EXT_EARLY_DATA");
						break;
					default:
						Fail(47, "Unsupported extension: " + id);
						break;
					}
				}
			}
			// State 31 is what ProcessTls13CertificateRequest requires, and one of the two states
			// ProcessCertificate accepts under TLS 1.3.
			state = 31;
			return len;
		}

		/// <summary>
		/// Parses a NewSessionTicket only to validate its size. Nothing from it is stored, so
		/// tickets are never used to resume. The caller compares the returned byte count with the
		/// message length.
		/// </summary>
		private int ReadNewSessionTicket(ByteBuffer2 bb)
		{
			int totalLen = 0;
			int sequence_start = bb.ReadInt32();
			totalLen += 4;
			int ticketLen = bb.ReadInt32();
			totalLen += 4;
			// The field with a one-byte length is read only when
			// IsLaterTls13Version(pendingContext.Version, 32532) holds, so the layout follows the
			// negotiated version.
			bool flag = TlsSecurityContext.IsLaterTls13Version(pendingContext.Version, 32532);
			if (flag)
			{
				int tokenLen = bb.ReadByte();
				totalLen++;
				byte[] token = bb.ReadBytesExact(tokenLen);
				totalLen += tokenLen;
			}
			int keyNameLen = bb.ReadInt16();
			totalLen += 2;
			byte[] keyName = bb.ReadBytesExact(keyNameLen);
			totalLen += keyName.Length;
			NodeList tkey = new NodeList();
			NodeList tval = new NodeList();
			totalLen += ReadExtensions(bb, 2, 2, 2, tkey, tval);
			int retLen = totalLen;
			return retLen;
		}

		private void ProcessRecord(ByteBuffer2 packet)
		{
			ByteBuffer2 bb = packet;
			// After close (state 20), records are not parsed at all: the raw bytes, header
			// included, go to the transport.
			bool flag = state == 20;
			if (flag)
			{
				Deliver(bb.GetBuffer(), 0, bb.GetLength());
				return;
			}
			byte contentsType = bb.GetByteAt(0);
			// Decryption starts once activeContext reports IsClientStateActive. Under TLS 1.3 only
			// records with outer type 23 are decrypted; records of other types are read as they
			// arrive.
			flag = (activeContext != null && activeContext.IsClientStateActive());
			if (flag)
			{
				flag = (isTls13 && contentsType != 23);
				if (!flag)
				{
					bb = DecryptRecord(bb);
				}
			}
			short version_ = (activeContext != null) ? activeContext.Version : ((pendingContext != null) ? pendingContext.Version : GetHighestVersion());
			int arrayLength = 0;
			// ProcessHandshake saved the start of a handshake message that was split across
			// records. Those saved bytes are joined with this record's payload after its 5-byte
			// header, and the joined buffer, which has no header, is processed as one handshake
			// record.
			flag = (partialHandshake != null);
			if (flag)
			{
				byte[] bcw = TlsProtocolUtilities.Concatenate(partialHandshake, bb.GetTail(5));
				bb = new ByteBuffer2(bcw);
				contentsType = 22;
				arrayLength = bcw.Length;
				partialHandshake = null;
			}
			else
			{
				contentsType = bb.ReadByte();
				version_ = bb.ReadInt16();
				arrayLength = bb.ReadInt16();
			}
			byte rt = contentsType;
			switch (rt)
			{
			case 20:
				ProcessChangeCipherSpec();
				return;
			case 21:
				ProcessAlert(bb);
				return;
			case 22:
				ProcessHandshake(bb, arrayLength);
				return;
			case 23:
				ProcessApplicationData(bb, arrayLength);
				return;
			// An unknown content type is accepted only in state 2, where a server is waiting for
			// the first hello and the bytes may be an SSL 2.0-format ClientHello. The original
			// packet, not a decrypted copy, is passed on.
			default:
				if (state == 2)
				{
					ProcessSsl2Record(packet);
					return;
				}
				throw new AuthException(278, "SSL data packet with unknown Content Type");
			}
		}

		private void ProcessSsl2Record(ByteBuffer2 bb)
		{
			bb.Rewind();
			// The SSL 2.0 header is a two-byte length with its top bit set; masking with 32767
			// leaves the length. Message type 1 is the only one handled.
			int msglen = (int)(bb.ReadInt16() & 32767);
			byte msgtype = bb.ReadByte();
			byte b = msgtype;
			if (b != 1)
			{
				throw new AuthException(278, "SSL 2.0 not supported");
			}
			// A new transcript starts with msglen bytes from offset 2, the message type onwards.
			// SendSsl2ClientHello records the same bytes on the client side, so both sides hash
			// identical data.
			handshakeMessages = new ByteBuffer2();
			AppendHandshakeMessage(msgtype, bb, 2, msglen);
			ProcessSsl2ClientHello(bb);
		}

		private void AppendHandshakeMessage(byte type, ByteBuffer2 bb, int offset, int length)
		{
			// Type 0 messages (HelloRequest) are never added to the transcript; every other type
			// is appended as given.
			bool flag = (type == 0);
			if (flag)
			{
				return;
			}
			handshakeMessages.WriteRange(bb.GetBuffer(), offset, length);
		}

		internal byte[] ComputeNonce(byte[] writeIVBase, long seqnum)
		{
			// The 64-bit sequence number is XORed big-endian into the last eight bytes of the
			// array that ByteUtils.D returns for the IV, leaving the leading bytes unchanged. For
			// a 12-byte IV and sequence number 1, only the last byte changes, by XOR with 1.
			byte[] nonce_iv = ByteUtils.D(writeIVBase);
			int i = 0;
			while (i < 8)
			{
				nonce_iv[nonce_iv.Length - i - 1] ^= (byte)((seqnum >> i * 8) & 255L);
				i++;
			}
			byte[] array = nonce_iv;
			return array;
		}

		private ByteBuffer2 DecryptRecord(ByteBuffer2 record)
		{
			ByteBuffer2 pt = new ByteBuffer2();
			byte contentsType = record.ReadByte();
			short version_ = record.ReadInt16();
			int arrayLength = record.ReadInt16();
			// PrimaryState is the read direction here: it supplies the cipher, the read keys and
			// the read sequence numbers.
			bool flag = activeContext.PrimaryState.transport.IsAead();
			if (flag)
			{
				ByteBuffer2 bbIV = new ByteBuffer2();
				ByteBuffer2 bbAD = new ByteBuffer2();
				byte[] encrypted = SessionBase.EmptyBytes;
				byte[] tag = SessionBase.EmptyBytes;
				flag = isTls13;
				if (flag)
				{
					// GetRecordIvLength is used as the tag length. A TLS 1.3 record must be longer
					// than the tag. The encrypted data is everything before the final tag bytes,
					// and no additional data is built.
					flag = (arrayLength <= activeContext.PrimaryState.transport.GetRecordIvLength());
					if (flag)
					{
						SendAlert(2, 50);
						throw new AuthException(286, "AEAD encrypted packet is too short.");
					}
					byte[] readIVBase = activeContext.PrimaryState.Read();
					// The sequence number is taken before decryption, so it advances even for a
					// record that then fails.
					long seqnum = activeContext.PrimaryState.NextSequence();
					bbIV.WriteBytes(ComputeNonce(readIVBase, seqnum));
					encrypted = record.ReadBytesExact(record.RemainingLength() - activeContext.PrimaryState.transport.GetRecordIvLength());
					tag = record.ReadBytesExact(activeContext.PrimaryState.transport.GetRecordIvLength());
				}
				else
				{
					// A TLS 1.2 AEAD record is an eight-byte explicit nonce, the encrypted data
					// and the tag, so it needs at least 8 plus the tag length. For 40 bytes with a
					// 16-byte tag, the encrypted data is 16 bytes. The nonce is GetNonce()
					// followed by the explicit part, and the additional data uses the same 13-byte
					// layout as when sending.
					flag = (arrayLength < 8 + activeContext.PrimaryState.transport.GetRecordIvLength());
					if (flag)
					{
						SendAlert(2, 50);
						throw new AuthException(286, "AEAD encrypted packet is too short.");
					}
					long seqnum = activeContext.PrimaryState.NextSequence();
					byte[] nonce_explicit = record.ReadBytesExact(8);
					int textLength = arrayLength - 8 - activeContext.PrimaryState.transport.GetRecordIvLength();
					bbIV.WriteBytes(activeContext.PrimaryState.transport.GetNonce());
					bbIV.WriteBytes(nonce_explicit);
					bbAD.WriteInt64(seqnum);
					bbAD.WriteOctet(contentsType);
					bbAD.WriteShort(version_);
					bbAD.WriteInt16(textLength);
					encrypted = record.ReadBytesExact(textLength);
					tag = record.ReadBytesExact(activeContext.PrimaryState.transport.GetRecordIvLength());
				}
				try
				{
					activeContext.PrimaryState.transport.ProcessAeadRecord(bbIV.ToArray(), bbAD.ToArray(), tag);
					LogHexDump("AEAD decrypt Nonce", bbIV.ToArray());
					LogHexDump("AEAD decrypt additional_data", bbAD.ToArray());
					LogHexDump("AEAD decrypt tag", tag);
					LogHexDump("AEAD encrypt Key", activeContext.PrimaryState.transport.GetCipherIv());
					LogHexDump("AEAD encrypted data", encrypted);
					byte[] decryptedData = activeContext.PrimaryState.transport.Decrypt(encrypted);
					flag = isTls13;
					if (flag)
					{
						int dataPad = 0;
						// TLS 1.3 plaintext ends with the real content type followed by optional
						// zero padding. Trailing zeros are counted and dropped, and the last
						// nonzero byte becomes the type of the rebuilt record.
						for (int i = decryptedData.Length - 1; i >= 0; i--)
						{
							flag = (decryptedData[i] != 0);
							if (flag)
							{
								break;
							}
							dataPad++;
						}
						byte realContentType = decryptedData[decryptedData.Length - dataPad - 1];
						LogDebug("Data realContentType:" + realContentType);
						decryptedData = ByteUtils.q(decryptedData, 0, decryptedData.Length - dataPad - 1);
						pt.WriteOctet(realContentType);
					}
					else
					{
						pt.WriteOctet(contentsType);
					}
					pt.WriteShort(version_);
					LogHexDump("AEAD decrypt plaintext", decryptedData);
					pt.WriteInt16(decryptedData.Length);
					pt.WriteBytes(decryptedData);
				}
				catch (Exception ex)
				{
					// Every decrypt or tag failure is reported the same way, with alert 20 and
					// AuthException 286; the detail appears only in the debug log.
					LogDebug("AEAD decrypt failed. (" + AuthException.D(ex) + ")");
					SendAlert(2, 20);
					throw new AuthException(286, "AEAD decrypt failed.");
				}
				pt.Rewind();
				return pt;
			}
			pt.WriteOctet(contentsType);
			pt.WriteShort(version_);
			byte[] ciphertext = record.ReadBytesExact(arrayLength);
			byte[] plaintext = activeContext.PrimaryState.transport.Decrypt(ciphertext);
			int plaintextLength = plaintext.Length;
			int padLength = 0;
			int dataPad2 = 0;
			flag = !activeContext.PrimaryState.transport.IsPlainCipher();
			if (flag)
			{
				// The last plaintext byte is the padding length and must be smaller than the
				// plaintext. For TLS 1.1 and later, the first NonceLength bytes are the explicit
				// IV and are skipped.
				padLength = plaintext[plaintextLength - 1];
				flag = (padLength < 0 || padLength >= plaintextLength);
				if (flag)
				{
					SendAlert(2, 20);
					throw new AuthException(286, "Invalid padding found in encrypted packet");
				}
				flag = activeContext.IsTls11OrLater();
				if (flag)
				{
					dataPad2 += activeContext.PrimaryState.transport.NonceLength();
				}
			}
			int macSize = activeContext.PrimaryState.transport.HashSize();
			// dataOffset is where the MAC starts. For 64 plaintext bytes, a 20-byte MAC, padding
			// length 3 and a 16-byte IV, it is 64 - 20 - 4 = 40, so the data is bytes 16 to 39, 24
			// bytes.
			int dataOffset = plaintextLength - macSize - ((!activeContext.PrimaryState.transport.IsPlainCipher()) ? (padLength + 1) : 0);
			long seqnum2 = activeContext.PrimaryState.NextSequence();
			byte[] digest = ComputeMac(activeContext.PrimaryState, plaintext, dataPad2, dataOffset - dataPad2, seqnum2, contentsType);
			flag = !activeContext.PrimaryState.transport.IsPlainCipher();
			if (flag)
			{
				// Under TLS, each padding byte must equal the padding length. For SSL 3.0 only the
				// padding length is checked, not the padding content.
				flag = activeContext.IsTls10OrLater();
				if (flag)
				{
					for (int i = plaintextLength - 2; i > plaintextLength - 1 - padLength; i--)
					{
						flag = (plaintext[i] != (byte)padLength);
						if (flag)
						{
							SendAlert(2, 20);
							throw new AuthException(286, "Invalid padding found in encrypted packet");
						}
					}
				}
			}
			int j = 0;
			// The computed MAC is taken over the data without the IV, using the next read sequence
			// number, and must match byte for byte. The returned record holds only that data,
			// under the original type and version.
			while (j < macSize)
			{
				flag = (plaintext[dataOffset + j] != digest[j]);
				if (flag)
				{
					SendAlert(2, 20);
					throw new AuthException(286, "Invalid MAC found in encrypted packet");
				}
				j++;
			}
			pt.WriteInt16(dataOffset - dataPad2);
			pt.WriteRange(plaintext, dataPad2, dataOffset - dataPad2);
			pt.Rewind();
			return pt;
		}

		private void SavePendingInput(ByteBuffer2 bbin, int pos)
		{
			// Saves the unprocessed tail for the next WriteBytes. When nothing is left,
			// pendingInput becomes null so no stale bytes are prepended.
			int len = bbin.GetLength() - pos;
			bool flag = (len == 0);
			if (flag)
			{
				pendingInput = null;
				return;
			}
			pendingInput = bbin.GetTail(pos);
		}

		private ByteBuffer2 ExtractRecord(ByteBuffer2 bbin, int pos)
		{
			int len = bbin.GetLength() - pos;
			// A record header needs 5 bytes, and a TLS record is the header plus the two-byte
			// length read at offset 3. If a header announces 300 bytes but only 200 follow it, the
			// bytes are saved and the null result stops ProcessInput until more arrive.
			bool flag = len < 5;
			ByteBuffer2 result;
			if (flag)
			{
				SavePendingInput(bbin, pos);
				result = null;
			}
			else
			{
				byte type = bbin.GetByteAt(pos);
				flag = TlsProtocolUtilities.IsRecordContentType(type);
				if (flag)
				{
					int tlsLen = bbin.ReadInt16At(pos + 3);
					flag = (len < tlsLen + 5);
					if (flag)
					{
						SavePendingInput(bbin, pos);
						result = null;
					}
					else
					{
						int packetLen = tlsLen + 5;
						result = new ByteBuffer2(bbin.GetBuffer(), pos, packetLen);
					}
				}
				else
				{
					// Bytes that do not start with a record content type are an error on the
					// client. A server reads them as an SSL 2.0 header: the length has its top bit
					// masked off and does not count the two header bytes.
					flag = isClient;
					if (flag)
					{
						throw new AuthException(276, "Unrecognized SSL packet data received.");
					}
					int sslLen = bbin.ReadInt16At(0) & 32767;
					flag = (len < sslLen + 2);
					if (flag)
					{
						SavePendingInput(bbin, pos);
						result = null;
					}
					else
					{
						result = new ByteBuffer2(bbin.GetBuffer(), pos, sslLen + 2);
					}
				}
			}
			return result;
		}

		private void ProcessInput(ByteBuffer2 bbin)
		{
			// Records are processed strictly in arrival order, each through ProcessRecord, and pos
			// advances by each record's length. An incomplete tail ends the loop after
			// ExtractRecord has saved it.
			int pos = 0;
			bool flag = true;
			while (flag)
			{
				ByteBuffer2 bb = ExtractRecord(bbin, pos);
				flag = (bb != null && bb.GetLength() > 0);
				if (flag)
				{
					pos += bb.GetLength();
					ProcessRecord(bb);
				}
				else
				{
					flag = false;
				}
			}
		}

		private void ProcessApplicationData(ByteBuffer2 bb, int len)
		{
			// Application data is offered to the transport's ReadChunk, which may take fewer bytes
			// than offered; whatever is refused is kept in pendingAppData. If older refused data
			// still cannot be delivered in full, the new payload is queued behind it without being
			// offered, so order is kept. For example, 10 pending bytes of which 4 are taken, plus
			// a 50-byte record, leave 56 bytes pending. Without a transport the data is dropped.
			bool flag = transport != null;
			if (flag)
			{
				int total = 0;
				int streamPos = bb.GetPosition();
				byte[] byteArray = bb.GetBuffer();
				flag = (pendingAppData != null);
				if (flag)
				{
					total = Deliver(pendingAppData, 0, pendingAppData.Length);
					flag = (total < pendingAppData.Length);
					if (flag)
					{
						ByteBuffer2 bb2 = new ByteBuffer2(pendingAppData.Length - total + len);
						bb2.WriteRange(pendingAppData, total, pendingAppData.Length - total);
						bb2.WriteRange(byteArray, streamPos, len);
						pendingAppData = bb2.GetBuffer();
						return;
					}
				}
				total = Deliver(byteArray, streamPos, len);
				flag = (total < len);
				if (flag)
				{
					pendingAppData = ByteUtils.q(byteArray, streamPos + total, len - total);
				}
				else
				{
					pendingAppData = null;
				}
			}
		}

		private int Deliver(byte[] buf, int offset, int length)
		{
			// Returns how many bytes the transport accepted; with no transport, every byte counts
			// as accepted.
			bool flag = transport != null;
			int writeBytes;
			if (flag)
			{
				writeBytes = transport.ReadChunk(buf, offset, length);
			}
			else
			{
				writeBytes = length;
			}
			return writeBytes;
		}

		private void DeliverPending()
		{
			// Offers pending data once more before the connection closes. The result is ignored
			// and pendingAppData is left as it was.
			bool flag = (transport != null && pendingAppData != null);
			if (flag)
			{
				Deliver(pendingAppData, 0, pendingAppData.Length);
			}
		}

		private void RecordAlert(ByteBuffer2 bb)
		{
			// Type 21 is nonzero, so AppendHandshakeMessage keeps the whole buffer in the
			// transcript.
			AppendHandshakeMessage(21, bb, 0, bb.GetLength());
		}

		private void ProcessAlert(ByteBuffer2 bb)
		{
			byte level = bb.ReadByte();
			byte desc = bb.ReadByte();
			string desc_text = TlsProtocolUtilities.AlertName(desc, isTls13);
			// Under TLS 1.3, an alert with description 1 is also added to the handshake
			// transcript.
			bool flag = (isTls13 && desc == 1);
			if (flag)
			{
				RecordAlert(bb);
			}
			// close_notify (description 0) flushes pending data, answers with our own close_notify
			// unless already closed, and moves to state 20, which makes WriteBytes signal end of
			// data.
			flag = (desc == 0);
			if (flag)
			{
				DeliverPending();
				Log("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
				flag = (state != 20);
				if (flag)
				{
					try
					{
						SendAlert(1, 0);
					}
					catch (AuthException)
					{
					}
				}
				state = 20;
				return;
			}
			// A fatal alert (level 2) is reported through HandleError but not thrown, so
			// processing of the current input continues. Any other alert is only logged.
			flag = (level == 2);
			if (flag)
			{
				HandleError(new AuthException(286, "Received fatal alert: " + desc_text));
				return;
			}
			Log("Warning Alert: " + desc_text);
		}

		private void ProcessChangeCipherSpec()
		{
			// Only the read direction switches here. pendingContext's read state, with its
			// sequence number reset, replaces the active one, and then the remaining fields are
			// copied from pendingContext. Both contexts must exist. The write side switches
			// separately, in SendChangeCipherSpec.
			activeContext.PrimaryState = pendingContext.PrimaryState;
			activeContext.PrimaryState.Reset();
			Log("ChangeCipherSpec message received. Switching read context");
			activeContext.CopyFrom(pendingContext);
			activeContext.SetPrfAlgorithm();
		}

		private void ProcessHandshake(ByteBuffer2 bb, int msgLen)
		{
			// One record can hold several handshake messages or part of one. Each message spans
			// its three-byte length plus 4. An exact fit is processed in place, a shorter message
			// is copied out and processed, and a longer one is saved in partialHandshake for
			// ProcessRecord to complete. For example, in 100 bytes whose first message is 40 + 4,
			// 56 bytes remain; if the next header announces 80 + 4, those 56 bytes are saved.
			while (msgLen > 0)
			{
				int pos = bb.GetPosition();
				int ln = bb.ReadInt24At(pos + 1);
				int l4 = ln + 4;
				bool flag = (l4 == msgLen);
				if (flag)
				{
					ProcessHandshakeMessage(bb);
					partialHandshake = null;
					msgLen -= l4;
				}
				else
				{
					flag = (l4 < msgLen);
					if (flag)
					{
						ByteBuffer2 bb2 = new ByteBuffer2(bb.ReadBytesExact(l4));
						ProcessHandshakeMessage(bb2);
						partialHandshake = null;
						msgLen -= l4;
					}
					else
					{
						partialHandshake = bb.GetTail(pos);
						msgLen = 0;
					}
				}
			}
		}

		private void ProcessHandshakeMessage(ByteBuffer2 bb)
		{
			// Most messages are appended to the transcript before they are processed, because
			// processing may hash it (a TLS 1.3 ServerHello derives keys from it).
			// CertificateVerify and Finished are appended afterwards, since their check must cover
			// only earlier messages. NewSessionTicket is never added.
			int sequence_start = bb.GetPosition();
			byte b = bb.ReadByte();
			int msgLen = bb.ReadInt24();
			int sequence_end = msgLen + 4;
			byte rt = b;
			switch (rt)
			{
			case 0:
				ProcessHelloRequest(bb, msgLen);
				return;
			case 1:
			{
				// A ClientHello starts a new transcript, except the second TLS 1.3 ClientHello
				// after a retry, whose transcript already holds the retry's replacement of the
				// first hello.
				bool flag = isTls13 && pendingContext != null && pendingContext.IsRenegotiating;
				if (!flag)
				{
					handshakeMessages = new ByteBuffer2();
				}
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				LogHexDump("ClientHello", bb.Slice(sequence_start, sequence_end));
				ProcessClientHello(bb, msgLen);
				return;
			}
			case 2:
				LogHexDump("ServerHello", bb.Slice(sequence_start, sequence_end));
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				ProcessServerHello(bb, msgLen);
				return;
			case 4:
			{
				LogHexDump("NEW_SESSION_TICKET", bb.Slice(sequence_start, sequence_end));
				int extensionsLength = ReadNewSessionTicket(bb);
				bool flag = extensionsLength != msgLen;
				if (flag)
				{
					Fail(50, "Invalid NEW_SESSION_TICKET length.");
				}
				return;
			}
			case 6:
				LogHexDump("Tls_1_3_HELLO_RETRY_REQUEST", bb.Slice(sequence_start, sequence_end));
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				ProcessHelloRetryRequest(bb, msgLen);
				return;
			case 8:
			{
				LogHexDump("EncryptedExtensions", bb.Slice(sequence_start, sequence_end));
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				int extensionsLength = ReadEncryptedExtensions(bb);
				bool flag = extensionsLength != msgLen;
				if (flag)
				{
					Fail(50, "Invalid Encrypted Extensions length.");
				}
				return;
			}
			case 11:
				LogHexDump("CERTIFICATE", bb.Slice(sequence_start, sequence_end));
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				ProcessCertificate(bb, msgLen);
				return;
			case 12:
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				ProcessServerKeyExchange(bb, msgLen);
				return;
			case 13:
			{
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				bool flag = isTls13;
				if (flag)
				{
					ProcessTls13CertificateRequest(bb, msgLen);
				}
				else
				{
					ProcessCertificateRequest(bb, msgLen);
				}
				return;
			}
			case 14:
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				ProcessServerHelloDone(msgLen);
				return;
			case 15:
				LogHexDump("CERTIFICATE_VERIFY", bb.Slice(sequence_start, sequence_end));
				ProcessCertificateVerify(bb, msgLen);
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				return;
			case 16:
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				ProcessClientKeyExchange(bb, msgLen);
				// The server derives the key block for pendingContext as soon as ClientKeyExchange
				// has yielded the premaster secret, before the client's ChangeCipherSpec arrives.
				GenerateKeys(pendingContext);
				return;
			case 20:
			{
				LogHexDump("FINISHED", bb.Slice(sequence_start, sequence_end));
				ProcessFinished(bb, msgLen);
				AppendHandshakeMessage(b, bb, sequence_start, sequence_end);
				// On TLS 1.3 the client, after checking the server's Finished, derives application
				// keys and sends Certificate and CertificateVerify if the server asked for them
				// (ResumedSession is set by ProcessTls13CertificateRequest). It then sends its own
				// Finished. Both sides then switch to application keys.
				bool flag = isTls13;
				if (flag)
				{
					flag = pendingContext.IsClient;
					if (flag)
					{
						DeriveApplicationKeys(false);
						flag = pendingContext.ResumedSession;
						if (flag)
						{
							SendCertificate();
							SendCertificateVerify();
						}
						SendFinished(pendingContext);
					}
					ActivateApplicationKeys(pendingContext);
				}
				else
				{
					// Before TLS 1.3, the side that has not yet sent its Finished answers now: the
					// client in a resumed session, where the server sent first, or the server in a
					// full handshake, where the client sent first.
					flag = ((isClient && resumingSession) || (!isClient && !resumingSession));
					if (flag)
					{
						SendChangeCipherSpec();
						SendFinished(pendingContext);
					}
				}
				HandshakeCompleted();
				return;
			}
			default:
				Log("Unexpected Handshake message: " + b);
				return;
			}
		}

		private void DeriveApplicationKeys(bool client)
		{
			// The hash covers the transcript up to this point and is taken with activeContext,
			// whose ServerRandom field holds the master secret set by DeriveHandshakeKeys. Version
			// 32530 selects the alternative labels together with TlsContextPrefix; every other
			// version uses no prefix.
			byte[] hsMessages = GetHandshakeMessages();
			LogHexDump("data for h4, hsMessages", hsMessages);
			byte[] h4 = activeContext.ComputeVerifyHash(hsMessages);
			LogHexDump("h4", h4);
			bool flag1 = (activeContext.Version == 32530);
			CipherSuite secParam = activeContext.GetConnectionState(client);
			byte[] Tls13_ClientTrafficSecret = CipherSuite.ComputeFinalPrf(secParam.GetHashId(), activeContext.ServerRandom, flag1 ? TlsProtocolUtilities.ClientApplicationTrafficLabel : TlsProtocolUtilities.ClientApTrafficLabel, h4, flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("context.Tls13_ClientTrafficSecret", Tls13_ClientTrafficSecret);
			byte[] Tls13_ServerTrafficSecret = CipherSuite.ComputeFinalPrf(secParam.GetHashId(), activeContext.ServerRandom, flag1 ? TlsProtocolUtilities.ServerApplicationTrafficLabel : TlsProtocolUtilities.ServerApTrafficLabel, h4, flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("context.Tls13_ServerTrafficSecret", Tls13_ServerTrafficSecret);
			// The results go into reused context fields: ClientExtensions gets the exporter
			// secret, ServerExtensions and MasterSecret get the client key and IV, SessionTicket
			// and PskBinder get the server key and IV. ActivateApplicationKeys reads these same
			// fields, so the two methods must stay in step.
			activeContext.ClientExtensions = CipherSuite.ComputeFinalPrf(secParam.GetHashId(), activeContext.ServerRandom, TlsProtocolUtilities.ExporterMasterSecretLabel, h4, flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("context.Tls13_ExportSecret", activeContext.ClientExtensions);
			activeContext.ServerExtensions = CipherSuite.ComputeSeededPrf(secParam.GetHashId(), Tls13_ClientTrafficSecret, ByteUtils.wU("key"), SessionBase.EmptyBytes, secParam.KeySize(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("context.Tls13_ClientTrafficKey", activeContext.ServerExtensions);
			activeContext.MasterSecret = CipherSuite.ComputeSeededPrf(secParam.GetHashId(), Tls13_ClientTrafficSecret, ByteUtils.wU("iv"), SessionBase.EmptyBytes, secParam.NonceLength(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("context.Tls13_ClientTrafficIV", activeContext.MasterSecret);
			activeContext.SessionTicket = CipherSuite.ComputeSeededPrf(secParam.GetHashId(), Tls13_ServerTrafficSecret, ByteUtils.wU("key"), SessionBase.EmptyBytes, secParam.KeySize(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("context.Tls13_ServerTrafficKey", activeContext.SessionTicket);
			activeContext.PskBinder = CipherSuite.ComputeSeededPrf(secParam.GetHashId(), Tls13_ServerTrafficSecret, ByteUtils.wU("iv"), SessionBase.EmptyBytes, secParam.NonceLength(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("context.Tls13_ServerTrafficIV", activeContext.PskBinder);
		}

		private void ProcessHelloRequest(ByteBuffer2 bb, int msgLen)
		{
			Log("HelloRequest message received; server wants to renegotiate connection");
			// Acted on only after a completed handshake (state 10); during a handshake the request
			// is logged and ignored. With renegotiation disabled, a warning alert 100 is sent
			// instead of a new ClientHello.
			bool flag = state == 10;
			if (flag)
			{
				flag = !IsVerifyPeer();
				if (flag)
				{
					Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
					SendAlert(1, 100);
					return;
				}
				SendClientHello();
			}
		}

		private void ProcessHelloRetryRequest(ByteBuffer2 bb, int msgLen)
		{
			// Only one retry is allowed per handshake. IsRenegotiating is the marker, and it also
			// makes SendClientHello keep the transcript and the context.
			bool flag = pendingContext.IsRenegotiating;
			if (flag)
			{
				Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
			}
			pendingContext.IsRenegotiating = (true);
			int pos = bb.ReadInt16();
			// The message is a two-byte field followed by the extension block, so 2 plus
			// ReadExtensions' result must equal the whole message length.
			int extensions_len = 2;
			NodeList an = new NodeList();
			NodeList av = new NodeList();
			extensions_len += ReadExtensions(bb, 2, 2, 2, an, av);
			flag = (extensions_len != msgLen);
			if (flag)
			{
				Fail(50, "Invalid length of HELLO_RETRY_REQUEST");
			}
			int selectedGroup = 0;
			// The group comes from the first key_share extension (type 51 or 40), read as a
			// big-endian two-byte value; 0 means none was found.
			for (int i = 0; i < an.C(); i++)
			{
				int type_ = (int)an.f(i);
				flag = (type_ == 51 || type_ == 40);
				if (flag)
				{
					byte[] exval = (byte[])av.f(i);
					selectedGroup = (int)(exval[0] & 255);
					selectedGroup <<= 8;
					selectedGroup |= (int)(exval[1] & 255);
					break;
				}
			}
			flag = (selectedGroup == 0);
			if (flag)
			{
				Fail(50, "Cannot find group id in HELLO_RETRY_REQUEST");
			}
			bool support = false;
			// The chosen group must be one this code can generate a key share for. It is saved in
			// ProtocolState, which BuildClientExtensions uses to send a share for that group only.
			string[] edhs = ByteUtils.I("ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
			for (int i = 0; i < edhs.Length; i++)
			{
				string graName = edhs[i];
				int id = TlsProtocolUtilities.GetNamedGroup(graName);
				flag = (id == selectedGroup);
				if (flag)
				{
					support = true;
					break;
				}
			}
			flag = !support;
			if (flag)
			{
				Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + selectedGroup);
			}
			pendingContext.ProtocolState = selectedGroup;
			SendClientHello();
		}

		private void ProcessClientHello(ByteBuffer2 bb, int length)
		{
			Log("ClientHello message received");
			// A ClientHello after a finished handshake is a renegotiation; with renegotiation
			// disabled it gets a warning alert 100 and is otherwise ignored. In any state other
			// than 10 or 2 it is an unexpected message.
			bool flag = state == 10 && !IsVerifyPeer();
			if (flag)
			{
				Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				SendAlert(1, 100);
				return;
			}
			flag = state != 10 && state != 2;
			if (flag)
			{
				UnexpectedMessage("ClientHello");
			}
			Log(DescribeEnabledVersions());
			// The second ClientHello after a HelloRetryRequest keeps the same context; every other
			// hello gets a fresh context with a new server random.
			flag = (isTls13 && pendingContext != null && pendingContext.IsRenegotiating);
			if (!flag)
			{
				pendingContext = CreateContext();
			}
			short version = bb.ReadInt16();
			// The client's offered version is kept in the CipherSuite field;
			// ReadRsaClientKeyExchange compares the premaster secret's first two bytes with it.
			pendingContext.CipherSuite = version;
			version = NegotiateVersion(version);
			pendingContext.Version = version;
			// In these contexts, on both sides, SessionId holds the 32-byte client random and
			// ClientRandom holds the session id; the key derivation reads them that way.
			pendingContext.SessionId = bb.ReadBytesExact(32);
			byte[] id = bb.ReadBytesExact(bb.ReadByte());
			// A session id known to the cache is kept and leads SendServerHandshake to resume. An
			// unknown one is replaced with a new random 32-byte id.
			CacheEntry5 cachedEntry = LookupSession(id);
			flag = (cachedEntry == null);
			if (flag)
			{
				id = CreateSessionId();
			}
			// The list length is in bytes and each suite takes two, so 10 bytes mean five suites.
			int csl = bb.ReadInt16() / 2;
			int[] cipher_suites = new int[csl];
			for (int j = 0; j < csl; j++)
			{
				cipher_suites[j] = (bb.ReadInt16() & 65535);
			}
			Log(DescribeCipherSuites(cipher_suites));
			byte[] clientCompressionMethods = bb.ReadBytesExact(bb.ReadByte());
			int compressionMethod = -1;
			for (int j = 0; j < clientCompressionMethods.Length; j++)
			{
				flag = (clientCompressionMethods[j] == 0);
				if (flag)
				{
					compressionMethod = clientCompressionMethods[j];
					break;
				}
			}
			// Only the null compression method (0) is accepted; if the client does not list it,
			// the handshake fails with alert 40.
			flag = (compressionMethod != 0);
			if (flag)
			{
				SendAlert(2, 40);
				throw new AuthException(278, "Could not agree on a compression method");
			}
			NodeList types = new NodeList();
			NodeList values = new NodeList();
			// Whatever follows the compression methods is the extension block, and ReadExtensions
			// must consume all of it.
			int len = bb.RemainingLength();
			flag = (len > 0);
			if (flag)
			{
				int types2 = ReadExtensions(bb, 2, 2, 2, types, values);
				flag = (types2 != len);
				if (flag)
				{
					Fail(50, "Invalid Extensions.");
				}
			}
			NodeList keyShareGroupIds = new NodeList();
			NodeList keyShareValues = new NodeList();
			NodeList tls13Groups = new NodeList();
			NodeList ecGroupsFound = new NodeList();
			int chsigAlg = 0;
			for (int i = 0; i < types.C(); i++)
			{
				int type = (int)types.f(i);
				byte[] value3 = (byte[])values.f(i);
				switch (type)
				{
				case 10:
				{
					NodeList groups = new NodeList();
					int groupsRet = ReadIntList(new ByteBuffer2(value3), 2, 2, groups);
					flag = (groupsRet != value3.Length);
					if (flag)
					{
						Fail(50, "Invalid EXT_SUPPORTED_GROUPS");
					}
					// Each client group is kept, in the client's order, in tls13Groups if its id
					// matches a supportedGroups name and in ecGroupsFound if it matches an
					// ecGroups name. The first entries of these lists become the preferred choices
					// later.
					string[] tls13Names = ByteUtils.I(supportedGroups, ",", true, false);
					string[] ecNames = ByteUtils.I(ecGroups, ",", true, false);
					for (int j = 0; j < groups.C(); j++)
					{
						int groupId = (int)groups.f(j);
						for (int k = 0; k < tls13Names.Length; k++)
						{
							flag = (TlsProtocolUtilities.GetNamedGroup(tls13Names[k]) == groupId);
							if (flag)
							{
								tls13Groups.Add(groupId);
								break;
							}
						}
						for (int k = 0; k < ecNames.Length; k++)
						{
							flag = (TlsProtocolUtilities.GetNamedGroup(ecNames[k]) == groupId);
							if (flag)
							{
								ecGroupsFound.Add(groupId);
								break;
							}
						}
					}
					break;
				}
				case 13:
				{
					NodeList sigext = new NodeList();
					int qRet = ReadIntList(new ByteBuffer2(value3), 2, 2, sigext);
					flag = (qRet != value3.Length);
					if (flag)
					{
						Fail(50, "Invalid EXT_SIG_ALG");
					}
					// The first scheme in the client's order that the local certificate can also
					// produce is chosen. It is stored as both LocalSignatureScheme and
					// PeerSignatureScheme, and SendCertificateVerify writes PeerSignatureScheme.
					NodeList xsigAlg = GetUsableSignatureSchemes(localCertificate, signatureSchemes);
					for (int j = 0; j < sigext.C(); j++)
					{
						int edh = (int)sigext.f(j);
						int i2 = 0;
						while (i2 < xsigAlg.C())
						{
							flag = (edh == (int)xsigAlg.f(i2));
							if (flag)
							{
								pendingContext.LocalSignatureScheme = edh;
								chsigAlg = edh;
								break;
							}
							i2++;
						}
						flag = (chsigAlg != 0);
						if (flag)
						{
							break;
						}
					}
					flag = (chsigAlg != 0);
					if (flag)
					{
						pendingContext.PeerSignatureScheme = chsigAlg;
					}
					LogDebug("Selected Tls13_PeerSignatureScheme:" + TlsProtocolUtilities.GetSignatureSchemeName(pendingContext.LocalSignatureScheme));
					LogDebug("Selected Tls13_OurSignatureScheme:" + TlsProtocolUtilities.GetSignatureSchemeName(pendingContext.PeerSignatureScheme));
					break;
				}
				case 40:
				case 51:
				{
					ByteBuffer2 bkeyshare = new ByteBuffer2(value3);
					// The key_share body is a list of group, length and key entries, so
					// ReadExtensions reads it with the same sizes as an extension block; group ids
					// and keys land in parallel lists.
					int bkeyRet = ReadExtensions(bkeyshare, 2, 2, 2, keyShareGroupIds, keyShareValues);
					flag = (bkeyRet != value3.Length);
					if (flag)
					{
						Fail(50, "Invalid EXT_KEY_SHARE");
					}
					break;
				}
				case 43:
				{
					NodeList elements = new NodeList();
					// supported_versions holds a one-byte length followed by two-byte versions,
					// and 772 is skipped. The first version that is either an enabled TLS 1.3 code
					// or survives NegotiateVersion is taken: it sets isTls13 and replaces
					// pendingContext.Version. Versions that make NegotiateVersion throw are
					// skipped.
					ReadIntList(new ByteBuffer2(value3), 1, 2, elements);
					for (int j = 0; j < elements.C(); j++)
					{
						int suppvers = (int)elements.f(j);
						version = (short)(suppvers & 65535);
						flag = (version == 772);
						if (flag)
						{
							continue;
						}
						try
						{
							flag = (TlsSecurityContext.IsTls13Version(version) && IsTls13Enabled());
							if (!flag)
							{
								version = NegotiateVersion(version);
							}
							isTls13 = TlsSecurityContext.IsTls13Version(version);
							pendingContext.Version = version;
						}
						catch (Exception)
						{
							continue;
						}
						break;
					}
					break;
				}
				case 45:
				{
					ByteBuffer2 bpskb = new ByteBuffer2(value3);
					int pskb_num = bpskb.ReadByte();
					while (pskb_num > 0)
					{
						int dummy = bpskb.ReadByte();
						pskb_num--;
					}
					// psk_key_exchange_modes is only checked for length; its contents are not
					// kept.
					flag = (bpskb.RemainingLength() != 0);
					if (flag)
					{
						Fail(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
					}
					break;
				}
				}
			}
			// With protocolFlags exactly 12288 only TLS 1.3 is allowed, so a client that did not
			// negotiate it is refused with alert 40.
			flag = (protocolFlags == 12288 && !isTls13);
			if (flag)
			{
				SendAlert(2, 40);
				throw new AuthException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
			}
			flag = (isTls13 && chsigAlg == 0);
			if (flag)
			{
				Fail(40, "Cannot find a matching signature scheme.");
			}
			CipherSuite suite = CipherSuite.SelectSuite(cipher_suites, localCertificate, isTls13 ? tls13Groups : ecGroupsFound, cipherSuiteFilter, requireClientCertificate, allowWeakDhKeys, isTls13);
			flag = (suite == null);
			if (flag)
			{
				SendAlert(2, 40);
				throw new AuthException(278, "Could not agree on a cipher suite");
			}
			Log(DescribeProtocolVersion(version));
			Log("Selected Cipher Suite: " + suite);
			// When this server could do TLS 1.3 but a lower version was chosen, the end of the
			// server random (HandshakeMessages on the server) is overwritten with a downgrade
			// marker. It is DowngradeTls13Marker for 771 and DowngradeTls12Marker for 770; older
			// versions get none. ProcessServerHello looks for these markers on the client.
			flag = (IsTls13Enabled() && !TlsSecurityContext.IsTls13Version(version) && !isTls13);
			if (flag)
			{
				byte[] gratuitousRandomBytes = null;
				flag = (version == 771);
				if (flag)
				{
					gratuitousRandomBytes = TlsProtocolUtilities.DowngradeTls13Marker;
				}
				else
				{
					flag = (version == 770);
					if (flag)
					{
						gratuitousRandomBytes = TlsProtocolUtilities.DowngradeTls12Marker;
					}
				}
				flag = (gratuitousRandomBytes != null);
				if (flag)
				{
					ArrayUtils.g(gratuitousRandomBytes, 0, pendingContext.HandshakeMessages, pendingContext.HandshakeMessages.Length - gratuitousRandomBytes.Length, gratuitousRandomBytes.Length);
				}
			}
			flag = isTls13;
			KeyAgreement agreement;
			if (flag)
			{
				byte[] clientKeyShare = null;
				int selectedGroup = 0;
				// The first client key share, in client order, whose group is among tls13Groups is
				// used.
				for (int j = 0; j < keyShareValues.C(); j++)
				{
					int groupId = (int)keyShareGroupIds.f(j);
					for (int k = 0; k < tls13Groups.C(); k++)
					{
						flag = ((int)tls13Groups.f(k) != groupId);
						if (!flag)
						{
							clientKeyShare = (byte[])keyShareValues.f(j);
							selectedGroup = groupId;
							break;
						}
					}
					flag = (clientKeyShare != null);
					if (flag)
					{
						break;
					}
				}
				Log("Selected Group: " + TlsProtocolUtilities.GetGroupName(selectedGroup));
				flag = (clientKeyShare == null);
				if (flag)
				{
					// If no share is usable but a common group exists and there has been no retry
					// yet, a HelloRetryRequest for the first common group is sent and the method
					// returns; otherwise the handshake fails. For versions passing
					// IsLaterTls13Version(32533), the transcript is first replaced by a type 254
					// message carrying the hash of the first ClientHello.
					flag = (tls13Groups.C() > 0 && !pendingContext.IsRenegotiating);
					if (flag)
					{
						flag = TlsSecurityContext.IsLaterTls13Version(pendingContext.Version, 32533);
						if (flag)
						{
							pendingContext.ClientRandom = id;
							pendingContext.PrimaryState.AttachTransport(suite);
							pendingContext.PrimaryState.SetChannelId(compressionMethod);
							pendingContext.SetPrfAlgorithm();
							byte[] helloVerifyRequest = pendingContext.ComputeVerifyHash(handshakeMessages.GetBuffer());
							handshakeMessages.Reset();
							handshakeMessages.WriteByte(254);
							handshakeMessages.WriteBytes(new byte[2]);
							handshakeMessages.WriteByte(helloVerifyRequest.Length);
							handshakeMessages.WriteBytes(helloVerifyRequest);
						}
						SendHelloRetryRequest(pendingContext, suite.GetCode(), (int)tls13Groups.f(0));
						return;
					}
					Fail(50, "Invalid key share for DHE group.");
				}
				else
				{
					// Groups that IsSecpCurve accepts use an ephemeral ECDH key; all other groups
					// use a finite-field responder agreement. The client's share becomes the peer
					// public value, and DeriveHandshakeKeys computes the shared secret later.
					bool flag2 = IsSecpCurve(selectedGroup);
					if (flag2)
					{
						agreement = KeyAgreement.CreateEcdhAgreement();
						EcdhAgreement ecdh = (EcdhAgreement)agreement;
						ecdh.SetCurveFromTlsId(selectedGroup, true);
						ecdh.GenerateEphemeralKey();
					}
					else
					{
						agreement = KeyAgreement.CreateResponderAgreement();
						agreement.InitializeGroup(false, selectedGroup, true);
					}
					pendingContext.Session = agreement;
					LogHexDump("selectedKeyShare", clientKeyShare);
					pendingContext.Session.SetPeerPublicBytes(clientKeyShare);
				}
			}
			else
			{
				bool flag3 = suite.IsEcdhFamily();
				if (flag3)
				{
					int curveId;
					// Before TLS 1.3 an ECDH suite needs a curve. A static ECDH suite takes the
					// curve of the local certificate's EC key; otherwise the first client group
					// that is also in ecGroups is used.
					bool flag4 = suite.IsEcdhStatic();
					if (flag4)
					{
						curveId = EcdhAgreement.ToInternalCurveId(((KeyBlob)CertificateKeyConverter.ExtractEcKeyParameters(localCertificate)).bri);
					}
					else
					{
						curveId = (int)ecGroupsFound.f(0);
					}
					Log("Selected Group: " + TlsProtocolUtilities.GetGroupName(curveId));
					agreement = KeyAgreement.CreateEcdhAgreement();
					((EcdhAgreement)agreement).SetCurveFromTlsId(curveId, false);
					pendingContext.Session = agreement;
				}
			}
			// The session id goes into ClientRandom and the suite into both directions. The write
			// side gets a Clone, so the two directions never share one cipher object.
			pendingContext.ClientRandom = id;
			pendingContext.PrimaryState.AttachTransport(suite);
			pendingContext.PrimaryState.SetChannelId(compressionMethod);
			pendingContext.SecondaryState.AttachTransport(suite.Clone());
			pendingContext.SecondaryState.SetChannelId(compressionMethod);
			pendingContext.SetPrfAlgorithm();
			SendServerHandshake(cachedEntry);
		}

		private static NodeList GetUsableSignatureSchemes(CertificateInfo clientCert, string signatureScheme)
		{
			// Maps each configured scheme name to its code and keeps only the codes the local
			// certificate can sign with. A certificate whose tk() is 1 keeps six fixed codes. A
			// certificate whose tk() is 3 keeps the code tied to its key's bri value (0, 1 or 2),
			// plus 2055 and 2056. With no certificate, or any other tk() value, the list is empty.
			string[] arrSignatureScheme = ByteUtils.I(signatureScheme, ",", true, false);
			int[] arrSignatureSchemeID = new int[arrSignatureScheme.Length];
			for (int i = 0; i < arrSignatureScheme.Length; i++)
			{
				arrSignatureSchemeID[i] = TlsProtocolUtilities.GetSignatureScheme(arrSignatureScheme[i]);
			}
			NodeList keep = new NodeList();
			int ccktp = 0;
			bool flag = clientCert != null;
			if (flag)
			{
				ccktp = clientCert.tk();
			}
			flag = (ccktp == 1);
			if (flag)
			{
				for (int j = 0; j < arrSignatureSchemeID.Length; j++)
				{
					int edh = arrSignatureSchemeID[j];
					bool flag2;
					switch (edh)
					{
					case 1025:
					case 1281:
					case 1537:
					case 2052:
					case 2053:
					case 2054:
						flag2 = true;
						break;
					default:
						flag2 = false;
						break;
					}
					flag = flag2;
					if (flag)
					{
						keep.Add(edh);
					}
				}
			}
			else
			{
				flag = (ccktp == 3);
				if (flag)
				{
					KeyBlob keyBlob = (KeyBlob)CertificateKeyConverter.ExtractEcKeyParameters(clientCert);
					int ecc_fqd = keyBlob.bri;
					for (int j = 0; j < arrSignatureSchemeID.Length; j++)
					{
						int edh = arrSignatureSchemeID[j];
						flag = (ecc_fqd == 0 && edh == 1027);
						if (flag)
						{
							keep.Add(edh);
						}
						else
						{
							flag = (ecc_fqd == 1 && edh == 1283);
							if (flag)
							{
								keep.Add(edh);
							}
							else
							{
								flag = (ecc_fqd == 2 && edh == 1539);
								if (flag)
								{
									keep.Add(edh);
								}
							}
						}
						flag = (edh == 2055 || edh == 2056);
						if (flag)
						{
							keep.Add(edh);
						}
					}
				}
			}
			NodeList result = keep;
			return result;
		}

		private void SendHelloRetryRequest(TlsSecurityContext secContext, int selectedCipher, int ecc_fqd)
		{
			ByteBuffer2 bb = null;
			// For versions passing IsLaterTls13Version(32533), the retry is sent as a ServerHello
			// with version 771 and TlsProtocolUtilities.EmptyByteArray as its random, which
			// ProcessServerHello on the client checks for, followed by the echoed session id,
			// cipher suite and compression. Older versions use a type 6 message that carries the
			// version.
			bool flag = TlsSecurityContext.IsLaterTls13Version(secContext.Version, 32533);
			if (flag)
			{
				bb = CreateHandshake(2);
				bb.WriteInt16(771);
				bb.WriteBytes(TlsProtocolUtilities.EmptyByteArray);
				bb.WriteByte(secContext.ClientRandom.Length);
				bb.WriteBytes(secContext.ClientRandom);
				bb.WriteInt16(selectedCipher);
				bb.WriteByte(secContext.PrimaryState.GetChannelId());
			}
			else
			{
				bb = CreateHandshake(6);
				bb.WriteShort(secContext.Version);
			}
			// The key_share extension carries only the chosen group id (2 bytes).
			// supported_versions is added in the newer format.
			ByteBuffer2 bbHello = new ByteBuffer2();
			bbHello.WriteInt16(TlsSecurityContext.IsLaterTls13Version(secContext.Version, 32534) ? 51 : 40);
			bbHello.WriteInt16(2);
			bbHello.WriteInt16(ecc_fqd);
			flag = TlsSecurityContext.IsLaterTls13Version(secContext.Version, 32533);
			if (flag)
			{
				bbHello.WriteInt16(43);
				bbHello.WriteInt16(2);
				bbHello.WriteShort(secContext.Version);
			}
			bb.WriteInt16(bbHello.GetLength());
			bb.WriteBytes(bbHello.ToArray());
			SendHandshake(bb);
			Log("HelloRetryRequest message sent");
			// IsRenegotiating marks the retry, so the second ClientHello reuses this context and a
			// second retry is refused.
			secContext.IsRenegotiating = (true);
		}

		private void ProcessSsl2ClientHello(ByteBuffer2 bb)
		{
			Log("ClientHello (SSL2) message received");
			short version = bb.ReadInt16();
			// The SSL 2.0-format hello must still request version 768 or later.
			bool flag = version < 768;
			if (flag)
			{
				throw new AuthException(278, "SSL2 not supported");
			}
			pendingContext = CreateContext();
			pendingContext.CipherSuite = version;
			version = NegotiateVersion(version);
			pendingContext.Version = version;
			// In this format cipher specs take three bytes each, so the byte count is divided by
			// 3.
			int csl = bb.ReadInt16() / 3;
			int sessionlen = bb.ReadInt16();
			int challengelen = bb.ReadInt16();
			int[] cipher_suites = new int[csl];
			for (int i = 0; i < csl; i++)
			{
				cipher_suites[i] = bb.ReadInt24();
			}
			Log(DescribeCipherSuites(cipher_suites));
			CipherSuite suite = CipherSuite.SelectSuite(cipher_suites, localCertificate, null, cipherSuiteFilter, requireClientCertificate, allowWeakDhKeys, false);
			flag = (suite == null);
			if (flag)
			{
				SendAlert(2, 40);
				throw new AuthException(278, "Could not agree on a cipher suite");
			}
			Log(DescribeProtocolVersion(pendingContext.Version));
			Log("Selected Cipher Suite: " + suite);
			byte[] session = bb.ReadBytesExact(sessionlen);
			// The offered session id is read and discarded; a new random id always replaces it, so
			// this path never resumes.
			session = CreateSessionId();
			byte[] challenge = bb.ReadBytesExact(challengelen);
			// The challenge becomes the 32-byte client random. A challenge of 16 to 31 bytes is
			// placed at the end of 32 bytes with the start left zero; a longer one keeps its last
			// 32 bytes. A 16-byte challenge gives 16 zero bytes followed by the challenge,
			// matching the random SendSsl2ClientHello keeps.
			flag = challengelen < 16;
			if (flag)
			{
				throw new AuthException(278, "SSL2 ClientHello challenge too short");
			}
			flag = (challengelen >= 16 && challengelen < 32);
			if (flag)
			{
				byte[] tchallenge = new byte[32];
				ArrayUtils.g(challenge, 0, tchallenge, tchallenge.Length - challengelen, challengelen);
				challenge = tchallenge;
			}
			else
			{
				flag = (challengelen > 32);
				if (flag)
				{
					byte[] tchallenge = new byte[32];
					ArrayUtils.g(challenge, challenge.Length - tchallenge.Length, tchallenge, 0, tchallenge.Length);
					challenge = tchallenge;
				}
			}
			pendingContext.ClientRandom = session;
			pendingContext.SessionId = challenge;
			// Both directions get the same suite object here, whereas ProcessClientHello gives the
			// write side a Clone.
			pendingContext.PrimaryState.AttachTransport(suite);
			pendingContext.SecondaryState.AttachTransport(suite);
			pendingContext.PrimaryState.SetChannelId(0);
			pendingContext.SecondaryState.SetChannelId(0);
			pendingContext.SetPrfAlgorithm();
			SendServerHandshake(null);
		}

		private void SendEncryptedExtensions(TlsSecurityContext context)
		{
			ByteBuffer2 bb = CreateHandshake(8);
			ByteBuffer2 ext = new ByteBuffer2();
			// The extension block is always empty; only a zero two-byte length is sent.
			bb.WriteInt16(ext.GetLength());
			bb.WriteBytes(ext.ToArray());
			SendHandshake(bb);
			Log("Encrypted Extensions message sent");
		}

		private void SendServerHandshake(CacheEntry5 e)
		{
			// Under TLS 1.3 the server sends its whole flight at once. After ServerHello,
			// handshake keys are derived so the following messages are encrypted. Then come
			// EncryptedExtensions, CertificateRequest (only when pendingContext.ResumedSession is
			// set), Certificate, CertificateVerify and Finished. Application keys are derived
			// before the client's Finished, which is awaited in state 8.
			SendServerHello(pendingContext);
			bool flag = isTls13;
			if (flag)
			{
				DeriveHandshakeKeys();
				SendEncryptedExtensions(pendingContext);
				flag = pendingContext.ResumedSession;
				if (flag)
				{
					SendCertificateRequest();
				}
				SendCertificate();
				SendCertificateVerify();
				SendFinished(pendingContext);
				DeriveApplicationKeys(true);
				state = 8;
			}
			else
			{
				state = 8;
				flag = (activeContext == null);
				if (flag)
				{
					activeContext = CreateContext();
				}
				// Before TLS 1.3, a cached session resumes at once: its master secret is restored,
				// keys are derived, and ChangeCipherSpec and Finished are sent without
				// certificates or key exchange.
				flag = (e != null);
				if (flag)
				{
					pendingContext.ServerRandom = e.GetValue();
					resumingSession = true;
					GenerateKeys(pendingContext);
					SendChangeCipherSpec();
					SendFinished(pendingContext);
					return;
				}
				// A full handshake sends, in one buffered write, Certificate (skipped for
				// anonymous suites or when there is no local certificate), ServerKeyExchange, an
				// optional CertificateRequest and ServerHelloDone. The finally block flushes
				// whatever was built, even when a step throws.
				BeginBuffering();
				try
				{
					flag = (localCertificate != null && !pendingContext.PrimaryState.transport.IsAnonymous());
					if (flag)
					{
						SendCertificate();
					}
					SendServerKeyExchange();
					flag = ((requireClientCertificate && !pendingContext.PrimaryState.transport.IsAnonymous()));
					if (flag)
					{
						SendCertificateRequest();
					}
					SendServerHelloDone();
				}
				finally
				{
					EndBuffering();
				}
			}
		}

		private void DeriveHandshakeKeys()
		{
			// Computes the TLS 1.3 handshake key schedule. PremasterSecret is cleared first, so
			// the early secret is always built from zeroPSK, which is HashSize bytes long. The key
			// agreement's shared secret is mixed in at the handshake secret step.
			pendingContext.PremasterSecret = null;
			pendingContext.Session.ComputeSharedSecret();
			byte[] DhSecret = pendingContext.Session.GetSharedSecretCopy();
			LogHexDump("dhSecret", DhSecret);
			pendingContext.SetPrfAlgorithm();
			CipherSuite ecp = pendingContext.PrimaryState.transport;
			byte[] zeroPSK = new byte[ecp.HashSize()];
			bool flag = (pendingContext.PremasterSecret == null);
			if (flag)
			{
				pendingContext.PremasterSecret = zeroPSK;
			}
			LogHexDump("PSK", pendingContext.PremasterSecret);
			byte[] Tls13_EarlySecret = CipherSuite.ComputeHmac(ecp.GetHashId(), pendingContext.PremasterSecret, zeroPSK);
			LogHexDump("Tls13_EarlySecret", Tls13_EarlySecret);
			byte[] h = CryptoHelper.CreateHashAlgorithm(ecp.GetHashName()).ComputeHash(SessionBase.EmptyBytes);
			LogHexDump("h0", h);
			byte[] preHandshakeSecret = Tls13_EarlySecret;
			// For every version except 32530, the early secret first goes through the DerivedLabel
			// step with h, the hash of empty input.
			bool flag1 = (pendingContext.Version == 32530);
			flag = !flag1;
			if (flag)
			{
				preHandshakeSecret = CipherSuite.ComputeFinalPrf(ecp.GetHashId(), Tls13_EarlySecret, TlsProtocolUtilities.DerivedLabel, h, flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			}
			LogHexDump("preHandshakeSecret", preHandshakeSecret);
			byte[] Tls13_HandshakeSecret = CipherSuite.ComputeHmac(ecp.GetHashId(), preHandshakeSecret, DhSecret);
			LogHexDump("Tls13_HandshakeSecret", Tls13_HandshakeSecret);
			LogHexDump("h2 bytes:", handshakeMessages.ToArray());
			// h2 hashes the transcript, which at this point ends with the ServerHello, so the
			// handshake traffic secrets cover both hellos.
			byte[] h2 = pendingContext.ComputeVerifyHash(handshakeMessages.ToArray());
			LogHexDump("h2", h2);
			byte[] Tls13_ClientHandshakeTrafficSecret = CipherSuite.ComputeFinalPrf(ecp.GetHashId(), Tls13_HandshakeSecret, flag1 ? TlsProtocolUtilities.ClientHandshakeTrafficLabel : TlsProtocolUtilities.ClientHsTrafficLabel, h2, flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("Tls13_ClientHandshakeTrafficSecret", Tls13_ClientHandshakeTrafficSecret);
			byte[] Tls13_ServerHandshakeTrafficSecret = CipherSuite.ComputeFinalPrf(ecp.GetHashId(), Tls13_HandshakeSecret, flag1 ? TlsProtocolUtilities.ServerHandshakeTrafficLabel : TlsProtocolUtilities.ServerHsTrafficLabel, h2, flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("Tls13_ServerHandshakeTrafficSecret", Tls13_ServerHandshakeTrafficSecret);
			byte[] Tls13_ClientHandshakeKey = CipherSuite.ComputeSeededPrf(ecp.GetHashId(), Tls13_ClientHandshakeTrafficSecret, ByteUtils.wU("key"), SessionBase.EmptyBytes, ecp.KeySize(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("Tls13_ClientHandshakeKey", Tls13_ClientHandshakeKey);
			byte[] Tls13_ClientHandshakeIV = CipherSuite.ComputeSeededPrf(ecp.GetHashId(), Tls13_ClientHandshakeTrafficSecret, ByteUtils.wU("iv"), SessionBase.EmptyBytes, ecp.NonceLength(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("Tls13_ClientHandshakeIV", Tls13_ClientHandshakeIV);
			byte[] Tls13_ServerHandshakeKey = CipherSuite.ComputeSeededPrf(ecp.GetHashId(), Tls13_ServerHandshakeTrafficSecret, ByteUtils.wU("key"), SessionBase.EmptyBytes, ecp.KeySize(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("Tls13_ServerHandshakeKey", Tls13_ServerHandshakeKey);
			byte[] Tls13_ServerHandshakeIV = CipherSuite.ComputeSeededPrf(ecp.GetHashId(), Tls13_ServerHandshakeTrafficSecret, ByteUtils.wU("iv"), SessionBase.EmptyBytes, ecp.NonceLength(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("Tls13_ServerHandshakeIV", Tls13_ServerHandshakeIV);
			byte[] derivedSecret = CipherSuite.ComputeFinalPrf(ecp.GetHashId(), Tls13_HandshakeSecret, TlsProtocolUtilities.DerivedLabel, h, flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			// The master secret is stored in the ServerRandom field, which is where
			// DeriveApplicationKeys and ComputeFinished read it.
			pendingContext.ServerRandom = CipherSuite.ComputeHmac(ecp.GetHashId(), flag1 ? Tls13_HandshakeSecret : derivedSecret, zeroPSK);
			LogHexDump("MasterSecret", pendingContext.ServerRandom);
			// Keys and IVs are installed for both directions, the finished keys through SetIvs,
			// and both sequence numbers are reset to 0.
			pendingContext.SetClientKeys(Tls13_ClientHandshakeKey, Tls13_ClientHandshakeIV);
			pendingContext.SetServerKeys(Tls13_ServerHandshakeKey, Tls13_ServerHandshakeIV);
			byte[] client_finished_key = CipherSuite.ComputeSeededPrf(ecp.GetHashId(), Tls13_ClientHandshakeTrafficSecret, TlsProtocolUtilities.FinishedLabel, SessionBase.EmptyBytes, ecp.HashSize(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("client_finished_key", client_finished_key);
			byte[] server_finished_key = CipherSuite.ComputeSeededPrf(ecp.GetHashId(), Tls13_ServerHandshakeTrafficSecret, TlsProtocolUtilities.FinishedLabel, SessionBase.EmptyBytes, ecp.HashSize(), flag1 ? TlsProtocolUtilities.TlsContextPrefix : TlsProtocolUtilities.EmptyBytes);
			LogHexDump("server_finished_key", server_finished_key);
			pendingContext.SetIvs(client_finished_key, server_finished_key);
			pendingContext.SetMacKeys(Tls13_ClientHandshakeIV, Tls13_ServerHandshakeIV);
			pendingContext.PrimaryState.Reset();
			pendingContext.SecondaryState.Reset();
			// activeContext takes on these keys, either by reference on the first handshake or by
			// CopyFrom otherwise, so SendRecord and ProcessRecord, which consult activeContext,
			// now see the handshake keys.
			flag = (activeContext == null);
			if (flag)
			{
				activeContext = pendingContext;
				return;
			}
			activeContext.CopyFrom(pendingContext);
		}

		private void ProcessServerHello(ByteBuffer2 bb, int msgLen)
		{
			bool isRetry = false;
			Log("ServerHello message received");
			// A ServerHello is accepted only right after our ClientHello (state 0), and its
			// version must be one that IsVersionEnabled allows.
			bool flag = (state != 0);
			if (flag)
			{
				UnexpectedMessage("ServerHello");
			}
			short prt = bb.ReadInt16();
			flag = !IsVersionEnabled(prt);
			if (flag)
			{
				throw new AuthException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
			}
			msgLen -= 2;
			// On the client, HandshakeMessages holds the 32-byte server random. When the check of
			// this random against TlsProtocolUtilities.EmptyByteArray holds, the message is a
			// HelloRetryRequest sent as a ServerHello, and a second one ends the handshake.
			pendingContext.HandshakeMessages = bb.ReadBytesExact(32);
			LogHexDump("ServerRandom", pendingContext.HandshakeMessages);
			bool flag2 = ByteUtils.t(pendingContext.HandshakeMessages, TlsProtocolUtilities.EmptyByteArray);
			if (flag2)
			{
				flag = pendingContext.IsRenegotiating;
				if (flag)
				{
					Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
				}
				isRetry = true;
				pendingContext.IsRenegotiating = (true);
			}
			msgLen -= 32;
			pendingContext.Version = prt;
			byte[] id = null;
			// A version of 771 may be the TLS 1.3 legacy value, so supported_versions is peeked
			// without moving the read position, and its value, if present, replaces the version.
			flag = (prt == 771);
			if (flag)
			{
				int[] version = new int[]
				{
					prt
				};
				flag = TryReadSupportedVersion(bb, version);
				if (flag)
				{
					prt = (short)(version[0] & 65535);
					pendingContext.Version = prt;
				}
			}
			isTls13 = TlsSecurityContext.IsTls13Version(prt);
			flag = isTls13;
			if (flag)
			{
				bool flag3 = false;
				// A TLS 1.3 version must be one that was listed in supported_versions, and the
				// suite must be one offered in the ClientHello. Both are checked against the lists
				// that SendClientHello and BuildClientExtensions keep.
				for (int i = 0; i < offeredVersions.C(); i++)
				{
					flag = (prt == (int)offeredVersions.f(i));
					if (flag)
					{
						flag3 = true;
						break;
					}
				}
				flag = !flag3;
				if (flag)
				{
					Fail(70, "Invalid version.");
				}
				flag = TlsSecurityContext.IsLaterTls13Version(prt, 32533);
				if (flag)
				{
					pendingContext.ClientRandom = bb.ReadBytesExact(bb.ReadByte());
					msgLen -= pendingContext.ClientRandom.Length + 1;
				}
				short selectedSuite = bb.ReadInt16();
				msgLen -= 2;
				bool flag4 = false;
				for (int i = 0; i < offeredCipherSuites.C(); i++)
				{
					flag = (selectedSuite == (int)offeredCipherSuites.f(i));
					if (flag)
					{
						flag4 = true;
						break;
					}
				}
				flag = !flag4;
				if (flag)
				{
					Fail(47, "Cipher suite invalid.");
				}
				pendingContext.PrimaryState.Open(selectedSuite);
				pendingContext.SecondaryState.Open(selectedSuite);
				flag = TlsSecurityContext.IsLaterTls13Version(prt, 32533);
				if (flag)
				{
					byte compression = bb.ReadByte();
					msgLen--;
					pendingContext.PrimaryState.SetChannelId(compression);
					pendingContext.SecondaryState.SetChannelId(compression);
				}
				flag = (msgLen > 0);
				if (flag)
				{
					int extsize = bb.ReadInt16();
					int ks_fqd = 0;
					byte[] ks_pbk = null;
					while (extsize > 0)
					{
						int exttype = bb.ReadInt16();
						int extlen = bb.ReadInt16();
						switch (exttype)
						{
						// In a retry, key_share holds only the chosen group; it must be one we can
						// generate and is saved in ProtocolState. In a real ServerHello it holds
						// group, length and key, and the pending agreement is the keyShares entry
						// whose GetDeclaredKeySize equals that group id. A second share, or no
						// matching share, is fatal.
						case 40:
						case 51:
						{
							flag = isRetry;
							if (flag)
							{
								bool flag5 = false;
								int num2 = bb.ReadInt16();
								string[] edhs = ByteUtils.I("ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
								for (int j = 0; j < edhs.Length; j++)
								{
									string graName = edhs[j];
									int id2 = TlsProtocolUtilities.GetNamedGroup(graName);
									flag = (num2 == id2);
									if (flag)
									{
										flag5 = true;
										break;
									}
								}
								flag = !flag5;
								if (flag)
								{
									Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + num2);
								}
								pendingContext.ProtocolState = num2;
							}
							else
							{
								flag = (pendingContext.Session != null);
								if (flag)
								{
									Fail(47, "The server sent more than one server_share entry.");
								}
								else
								{
									ks_fqd = bb.ReadInt16();
									Log("Selected Group: " + TlsProtocolUtilities.GetGroupName(ks_fqd));
									short encoded_point_len = bb.ReadInt16();
									ks_pbk = bb.ReadBytesExact((int)encoded_point_len);
									LogHexDump("group_key", ks_pbk);
									for (int j = 0; j < keyShares.C(); j++)
									{
										KeyAgreement candidate = (KeyAgreement)keyShares.f(j);
										flag = (candidate.GetDeclaredKeySize() == ks_fqd);
										if (flag)
										{
											pendingContext.Session = candidate;
											break;
										}
									}
									flag = (pendingContext.Session == null);
									if (flag)
									{
										Fail(47, "No matching group found.");
									}
								}
							}
							break;
						}
						case 41:
						{
							int selectid = bb.ReadInt16();
							Fail(47, "Unsupported EXT_PRE_SHARED_KEY.");
							break;
						}
						case 44:
						{
							// A cookie is kept in HandshakeHash, and BuildClientExtensions echoes
							// it in the next ClientHello.
							int cookieLen = bb.ReadInt16();
							pendingContext.HandshakeHash = bb.ReadBytesExact(cookieLen);
							break;
						}
						default:
							// Other extensions are skipped by their length. For every extension,
							// extsize drops by the four header bytes plus the body.
							bb.ReadBytesExact(extlen);
							break;
						}
						extsize -= 4 + extlen;
					}
					// For a real ServerHello, the server's share is applied and the handshake keys
					// are derived at once, because every later server message arrives encrypted
					// under them.
					flag = !isRetry;
					if (flag)
					{
						LogHexDump("group_key", ks_pbk);
						pendingContext.Session.SetPeerPublicBytes(ks_pbk);
						DeriveHandshakeKeys();
					}
				}
				flag = isRetry;
				if (flag)
				{
					// After a retry the echoed session id is dropped. For the newer format, the
					// transcript is rebuilt as a type 254 message holding the hash of everything
					// before index, followed by the bytes from index on. A second ClientHello is
					// then sent.
					pendingContext.ClientRandom = null;
					pendingContext.SetPrfAlgorithm();
					flag = !TlsSecurityContext.IsLaterTls13Version(prt, 32533);
					if (!flag)
					{
						byte[] firstHello = handshakeMessages.GetBuffer();
						int index = firstHello.Length - (bb.GetLength() - 4 - 1);
						byte[] hsBase = pendingContext.ComputeVerifyHash(handshakeMessages.Slice(0, index));
						handshakeMessages.Reset();
						handshakeMessages.WriteByte(254);
						handshakeMessages.WriteBytes(new byte[2]);
						handshakeMessages.WriteByte(hsBase.Length);
						handshakeMessages.WriteBytes(hsBase);
						handshakeMessages.WriteRange(firstHello, index, firstHello.Length - index);
					}
					SendClientHello();
					return;
				}
				// State 30 leads to EncryptedExtensions, whose handler sets state 31.
				state = 30;
				return;
			}
			else
			{
				// When TLS 1.3 was offered but a lower version came back, a server random that
				// ends in the matching downgrade marker aborts the handshake with alert 47. The
				// loop compares from the last byte backwards, and i < 0 means every byte matched.
				flag = IsTls13Enabled();
				if (flag)
				{
					byte[] expectedVer = null;
					string techno = "";
					flag = (prt == 771);
					if (flag)
					{
						expectedVer = TlsProtocolUtilities.DowngradeTls13Marker;
						techno = "tls 1.2 downgrade attack detected.";
					}
					else
					{
						expectedVer = TlsProtocolUtilities.DowngradeTls12Marker;
						techno = "tls 1.1 downgrade attack detected.";
					}
					flag = (expectedVer != null);
					if (flag)
					{
						int poz = pendingContext.HandshakeMessages.Length - expectedVer.Length;
						int i;
						for (i = expectedVer.Length - 1; i >= 0; i--)
						{
							flag = (expectedVer[i] != pendingContext.HandshakeMessages[poz + i]);
							if (flag)
							{
								break;
							}
						}
						flag = (i < 0);
						if (flag)
						{
							Fail(47, techno);
						}
					}
				}
				id = bb.ReadBytesExact(bb.ReadByte());
				msgLen -= id.Length + 1;
				int prs_bpc = bb.ReadInt16() & 65535;
				byte compression = bb.ReadByte();
				msgLen -= 3;
				// On the client, ClientRandom receives the session id the server echoed, and both
				// directions open the chosen suite and compression method.
				pendingContext.ClientRandom = id;
				pendingContext.PrimaryState.Open(prs_bpc);
				pendingContext.PrimaryState.SetChannelId(compression);
				pendingContext.SecondaryState.Open(prs_bpc);
				pendingContext.SecondaryState.SetChannelId(compression);
				pendingContext.SetPrfAlgorithm();
				flag = (msgLen > 0);
				if (flag)
				{
					int extsize = bb.ReadInt16();
					ReadServerHelloExtensions(bb, extsize);
				}
				Log(DescribeProtocolVersion(pendingContext.Version));
				Log("Selected " + pendingContext.PrimaryState.transport + " cipher suite");
				// State 1 expects Certificate, ServerKeyExchange, CertificateRequest or
				// ServerHelloDone.
				state = 1;
				resumingSession = false;
				// If the server echoed the id of our cached session, keys are derived from the
				// cached master secret that CreateContext copied in, and state jumps to 8 to await
				// the server's Finished. resumingSession then makes the Finished handler reply
				// with ChangeCipherSpec and Finished.
				flag = (cachedSession != null && id.Length > 0);
				if (flag)
				{
					flag = cachedSession.KeyEquals(id);
					if (flag)
					{
						state = 8;
						GenerateKeys(pendingContext);
						flag = (activeContext == null);
						if (flag)
						{
							activeContext = pendingContext;
						}
						else
						{
							activeContext.CopyFrom(pendingContext);
						}
						resumingSession = true;
						Log("Resuming previous SSL session.");
					}
				}
				return;
			}
		}

		private void ReadServerHelloExtensions(ByteBuffer2 bb, int extLen)
		{
			// Walks the ServerHello extensions. Only ALPN (16) is read; every other extension is
			// skipped by its length.
			while (extLen > 0)
			{
				int extType = bb.ReadInt16();
				int extDataLen = bb.ReadInt16();
				int num = extType;
				if (num == 16)
				{
					int len = bb.ReadInt16();
					while (len > 0)
					{
						int nnLen = bb.ReadByte();
						bool flag = negotiatedProtocol.Length > 0;
						if (flag)
						{
							negotiatedProtocol += ",";
						}
						negotiatedProtocol = ByteUtils.wC(bb.ReadBytesExact(nnLen));
						len -= nnLen + 1;
					}
				}
				else
				{
					bb.ReadBytesExact(extDataLen);
				}
				extLen -= 4 + extDataLen;
			}
		}

		private bool TryReadSupportedVersion(ByteBuffer2 bb, int[] version)
		{
			// Skips the session id, cipher suite and compression, then scans the extensions for
			// type 43 and returns its first two-byte value through version[0]. The position is
			// restored in finally, and any read failure just returns false.
			int pos = bb.GetPosition();
			bool result;
			try
			{
				bb.ReadBytesExact(bb.ReadByte());
				bb.ReadInt16();
				bb.ReadByte();
				int extensions_len = (int)bb.ReadInt16();
				int end_of_ext = extensions_len + bb.GetPosition();
				while (bb.GetPosition() < end_of_ext)
				{
					int di = bb.ReadInt16();
					int ext_len = bb.ReadInt16();
					bool flag = (di == 43);
					if (flag)
					{
						version[0] = bb.ReadInt16();
						result = true;
						return result;
					}
					bb.ReadBytesExact(ext_len);
				}
				result = false;
				return result;
			}
			catch (Exception)
			{
				result = false;
				return result;
			}
			finally
			{
				bb.SetPosition(pos);
			}
		}

		private void ProcessCertificate(ByteBuffer2 bb, int msgLen)
		{
			Log("Certificate message received");
			bool flag = isTls13;
			if (flag)
			{
				// Under TLS 1.3, a Certificate comes after EncryptedExtensions (state 31) on the
				// client or after our CertificateRequest (state 3) on the server. Before TLS 1.3,
				// the client expects it in state 1 and the server in state 3.
				flag = (state != 3 && state != 31);
				if (flag)
				{
					UnexpectedMessage("Certificate");
				}
			}
			else
			{
				flag = ((isClient && state != 1) || (!isClient && state != 3));
				if (flag)
				{
					UnexpectedMessage("Certificate");
				}
			}
			int cpl = 0;
			// TLS 1.3 puts a request context before the list and an extension block after each
			// certificate; both are read and discarded, and the extension block length is checked.
			flag = isTls13;
			if (flag)
			{
				int rctl = bb.ReadByte();
				cpl++;
				byte[] r_ctx = bb.ReadBytesExact(rctl);
				cpl += rctl;
			}
			NodeList certList = new NodeList();
			int certsLen = bb.ReadInt24();
			cpl += 3;
			int cpl2 = 0;
			while (cpl2 < certsLen)
			{
				int certLen = bb.ReadInt24();
				cpl2 += 3;
				// Zero-length entries are skipped. The first certificate in the list is taken as
				// the peer's own.
				flag = (certLen > 0);
				if (flag)
				{
					byte[] cert = bb.ReadBytesExact(certLen);
					certList.Add(cert);
					cpl2 += certLen;
					flag = isTls13;
					if (flag)
					{
						int extLen = bb.ReadInt16();
						cpl2 += 2;
						flag = (extLen > 0);
						if (flag)
						{
							NodeList exttype = new NodeList();
							NodeList extvalue = new NodeList();
							int len = ReadExtensions(bb, 2, 2, 2, exttype, extvalue);
							cpl2 += len;
							flag = (extLen != len);
							if (flag)
							{
								Fail(50, "Invalid contentLen");
							}
						}
					}
					flag = !IsClosed();
					if (flag)
					{
						break;
					}
				}
			}
			flag = (certList.C() > 0);
			if (flag)
			{
				pendingContext.PeerCertificate = new CertificateInfo((byte[])certList.f(0));
			}
			flag = (pendingContext.PeerCertificate == null);
			if (flag)
			{
				// A server that requires client certificates refuses an empty list.
				flag = (!isClient && requireClientCertificate);
				if (flag)
				{
					throw new AuthException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
				}
			}
			VerifyPeerCertificate(pendingContext.PeerCertificate, certList);
			// For key-exchange codes 13 and 14, which never get a ServerKeyExchange, the peer
			// certificate's EC key is the peer side of the agreement.
			flag = pendingContext.PrimaryState.transport.GetKeyExchange() == 13 || pendingContext.PrimaryState.transport.GetKeyExchange() == 14;
			if (flag)
			{
				KeyAgreement agreement = KeyAgreement.CreateEcdhAgreement();
				EcdhAgreement ecdh = (EcdhAgreement)agreement;
				KeyBlob keyBlob = (KeyBlob)CertificateKeyConverter.ExtractEcKeyParameters(pendingContext.PeerCertificate);
				ecdh.SetCurveId(keyBlob.bri);
				ecdh.SetPublicPoint(keyBlob.F, keyBlob.h);
				pendingContext.Session = agreement;
			}
			// A client before TLS 1.3 stays in state 1 for ServerKeyExchange and the rest.
			// Everyone else moves to state 4, the state that CertificateVerify and
			// ClientKeyExchange accept.
			flag = !(isClient && !isTls13);
			if (flag)
			{
				state = 4;
			}
		}

		private void ProcessCertificateVerify(ByteBuffer2 bb, int msgLen)
		{
			Log("CertificateVerify message received");
			bool flag = state != 4;
			if (flag)
			{
				UnexpectedMessage("CertificateVerify");
			}
			// TLS 1.2 and 1.3 messages start with a two-byte scheme, which is stored as
			// LocalSignatureScheme; TLS 1.3 takes the hash name from it.
			flag = (pendingContext.IsTls12() || pendingContext.IsTls13Negotiated());
			if (flag)
			{
				pendingContext.LocalSignatureScheme = bb.ReadInt16();
				LogDebug("Selected Tls13_PeerSignatureScheme:" + TlsProtocolUtilities.GetSignatureSchemeName(pendingContext.LocalSignatureScheme));
			}
			byte[] signature = bb.ReadBytesExact(bb.ReadInt16());
			LogHexDump("signature", signature);
			// The message is verified before it is appended to the transcript, so the hash covers
			// everything up to the previous message.
			byte[] hsMessages = GetHandshakeMessages();
			LogHexDump("data for h2 : hsMessages", hsMessages);
			// For a peer certificate whose tk() is 1, the hash is MD5SHA1, or SHA256 or SHA384
			// when PrfAlgorithm is 1 or 2; for any other certificate it is SHA1.
			bool flag2 = pendingContext.PeerCertificate.tk() == 1;
			string hashAlgName = flag2 ? "MD5SHA1" : "SHA1";
			flag = (flag2 && pendingContext.PrfAlgorithm == 1);
			if (flag)
			{
				hashAlgName = "SHA256";
			}
			flag = (flag2 && pendingContext.PrfAlgorithm == 2);
			if (flag)
			{
				hashAlgName = "SHA384";
			}
			byte[] toVerify = null;
			// SSL 3.0 uses ComputeSsl3Hash with the master secret, TLS 1.3 uses the context's
			// CertificateVerify data for the peer side, and other versions hash the transcript.
			flag = pendingContext.IsSsl3();
			if (flag)
			{
				toVerify = ComputeSsl3Hash(null, pendingContext.ServerRandom, hsMessages);
			}
			else
			{
				flag = pendingContext.IsTls13Negotiated();
				if (flag)
				{
					hashAlgName = TlsProtocolUtilities.GetHashName(pendingContext.LocalSignatureScheme);
					toVerify = pendingContext.ComputeFinishedVerifyData(hsMessages, false);
				}
				else
				{
					toVerify = ((pendingContext.PeerCertificate.tk() == 1) ? pendingContext.ComputeVerifyHash(hsMessages) : CryptoHelper.CreateDigest("SHA1").ComputeHash(hsMessages));
				}
				LogHexDump("toVerify", toVerify);
			}
			flag = !pendingContext.VerifySignature(toVerify, signature, hashAlgName);
			if (flag)
			{
				Log("Could not validate client certificate verify message");
				throw new AuthException(276, "Could not verify certificate verify signature");
			}
			// Success moves to state 8, where ClientKeyExchange and Finished are accepted.
			state = 8;
		}

		private void ProcessServerKeyExchange(ByteBuffer2 bb, int msgLen)
		{
			Log("ServerKeyExchange message received");
			bool flag = state != 1;
			if (flag)
			{
				UnexpectedMessage("ServerKeyExchange");
			}
			// The key-exchange code of the chosen suite picks the parser. Suites with codes 13 and
			// 14 must not send this message at all.
			int keyExchange = pendingContext.PrimaryState.transport.GetKeyExchange();
			switch (keyExchange)
			{
			case 1:
			case 2:
				ReadRsaServerKeyExchange(bb, msgLen);
				return;
			case 11:
			case 12:
			case 15:
				ReadEcdhServerKeyExchange(bb, msgLen);
				return;
			case 13:
			case 14:
				UnexpectedMessage("ServerKeyExchange");
				return;
			default:
				ReadDhServerKeyExchange(bb, msgLen);
				return;
			}
		}

		private void ProcessTls13CertificateRequest(ByteBuffer2 bb, int msgLen)
		{
			Log("CertificateRequest message received");
			// Reads the TLS 1.3 CertificateRequest in this layout: context bytes (kept in Cookie
			// and echoed by SendCertificate), a list of schemes with a two-byte length, then
			// optional CA names and extensions. Anything left over is fatal.
			bool flag = state != 31;
			if (flag)
			{
				UnexpectedMessage("CertificateRequest");
			}
			byte ckt_count = bb.ReadByte();
			msgLen--;
			pendingContext.Cookie = bb.ReadBytesExact(ckt_count);
			msgLen -= ckt_count;
			NodeList tids = new NodeList();
			int len = ReadIntList(bb, 2, 2, tids);
			msgLen -= len;
			int chsigAlg = 0;
			NodeList xsigAlg = GetUsableSignatureSchemes(localCertificate, signatureSchemes);
			flag = (xsigAlg.C() == 0);
			if (flag)
			{
				Fail(40, "Invalid signature schemes: " + signatureSchemes);
			}
			// The scheme kept is the last server-listed scheme that GetUsableSignatureSchemes also
			// allows, because only the inner loop breaks. If there is none, the handshake fails.
			for (int i = 0; i < tids.C(); i++)
			{
				int gotResigType = (int)tids.f(i);
				for (int j = 0; j < xsigAlg.C(); j++)
				{
					flag = (gotResigType == (int)xsigAlg.f(j));
					if (flag)
					{
						chsigAlg = gotResigType;
						break;
					}
				}
			}
			flag = (chsigAlg == 0);
			if (flag)
			{
				Fail(109, "No matching signature scheme.");
			}
			LogDebug("Selected Tls13_OurSignatureScheme:" + TlsProtocolUtilities.GetSignatureSchemeName(chsigAlg));
			pendingContext.PeerSignatureScheme = chsigAlg;
			flag = (msgLen > 0);
			if (flag)
			{
				NodeList cax_ids = new NodeList();
				NodeList cax_names = new NodeList();
				len = ReadExtensions(bb, 2, 0, 2, cax_ids, cax_names);
				msgLen -= len;
			}
			flag = (msgLen > 0);
			if (flag)
			{
				NodeList cax_exts = new NodeList();
				NodeList cax_exval = new NodeList();
				len = ReadExtensions(bb, 2, 2, 2, cax_exts, cax_exval);
				msgLen -= len;
			}
			flag = (msgLen > 0);
			if (flag)
			{
				Fail(50, "Invalid ServerCertRequest size.");
			}
			// ResumedSession serves as the flag that the server wants a client certificate; the
			// Finished handler then sends Certificate and CertificateVerify.
			state = 3;
			pendingContext.ResumedSession = (true);
		}

		private void ProcessCertificateRequest(ByteBuffer2 bb, int msgLen)
		{
			Log("CertificateRequest message received");
			bool flag = state != 1;
			if (flag)
			{
				UnexpectedMessage("CertificateRequest");
			}
			// Certificate types and CA names are read and ignored. Only the fact of the request is
			// kept, in ResumedSession, which makes ProcessServerHelloDone send Certificate and
			// CertificateVerify.
			int cts = bb.ReadByte() & 65535;
			int[] cht = new int[cts];
			for (int i = 0; i < cts; i++)
			{
				cht[i] = bb.ReadByte();
			}
			int csh_len = bb.ReadInt16();
			bb.ReadBytesExact(csh_len);
			pendingContext.ResumedSession = (true);
		}

		private void ReadEcdhServerKeyExchange(ByteBuffer2 bb, int msgLen)
		{
			KeyAgreement agreement = KeyAgreement.CreateEcdhAgreement();
			int start = bb.GetPosition();
			byte b = bb.ReadByte();
			byte ct = b;
			// Only curve type 3 is accepted; it is followed by a two-byte curve id and a point
			// with a one-byte length.
			bool flag = ct == 3;
			if (flag)
			{
				int ecc_fqd = bb.ReadInt16() & 65535;
				Log("Selected Group: " + TlsProtocolUtilities.GetGroupName(ecc_fqd));
				byte[] arrayPoint = bb.ReadBytesExact(bb.ReadByte() & 255);
				EcdhAgreement ecdh = (EcdhAgreement)agreement;
				ecdh.SetCurveFromTlsId(ecc_fqd, false);
				ecdh.SetPeerPublicBytes(arrayPoint);
			}
			else
			{
				throw new AuthException("Unsupported curve type: " + b);
			}
			// raw holds exactly the parameters just read; the signature covers the client random,
			// the server random and these bytes.
			int end = bb.GetPosition();
			int size = end - start;
			byte[] raw = bb.Slice(start, size);
			flag = !pendingContext.PrimaryState.transport.IsAnonymous();
			if (flag)
			{
				string algName = pendingContext.PrimaryState.transport.IsRsaKeyExchange() ? "MD5SHA1" : "SHA1";
				// For TLS 1.2 the hash byte sets the digest name: values 1 to 6 give MD5, SHA1,
				// SHA224, SHA256, SHA384 and SHA512, the same numbering ParseHashSignaturePairs
				// uses. The signature byte is read but not used.
				flag = pendingContext.IsTls12();
				if (flag)
				{
					int alg = bb.ReadByte();
					int sig_alg = bb.ReadByte();
					flag = (alg == 1);
					if (flag)
					{
						algName = "MD5";
					}
					else
					{
						flag = (alg == 2);
						if (flag)
						{
							algName = "SHA1";
						}
						else
						{
							flag = (alg == 3);
							if (flag)
							{
								algName = "SHA224";
							}
							else
							{
								flag = (alg == 4);
								if (flag)
								{
									algName = "SHA256";
								}
								else
								{
									flag = (alg == 5);
									if (flag)
									{
										algName = "SHA384";
									}
									else
									{
										flag = (alg == 6);
										if (flag)
										{
											algName = "SHA512";
										}
									}
								}
							}
						}
					}
				}
				VerifyKeyExchangeSignature(raw, bb, algName);
			}
			pendingContext.Session = agreement;
		}

		private void ReadDhServerKeyExchange(ByteBuffer2 bb, int msgLen)
		{
			KeyAgreement agreement = KeyAgreement.CreateInitiatorAgreement();
			int start = bb.GetPosition();
			// p, g and the server's public value each have a two-byte length.
			byte[] p = bb.ReadBytesExact(bb.ReadInt16());
			byte[] gen = bb.ReadBytesExact(bb.ReadInt16());
			byte[] pub = bb.ReadBytesExact(bb.ReadInt16());
			agreement.SetModulus(p);
			agreement.SetExponent(gen);
			agreement.SetPeerPublicBytes(pub);
			// Without allowWeakDhKeys the modulus must be at least 1024 bits: 128 bytes pass,
			// while 96 bytes (768 bits) end the handshake with alert 47.
			bool flag = !allowWeakDhKeys && agreement.GetModulusBytes().Length * 8 < 1024;
			if (flag)
			{
				SendAlert(2, 47);
				throw new AuthException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
			}
			int end = bb.GetPosition();
			int size = end - start;
			byte[] raw = bb.Slice(start, size);
			flag = !pendingContext.PrimaryState.transport.IsAnonymous();
			if (flag)
			{
				string algName = pendingContext.PrimaryState.transport.IsRsaKeyExchange() ? "MD5SHA1" : "SHA1";
				flag = pendingContext.IsTls12();
				// For TLS 1.2 an RSA key exchange first defaults to SHA256, or SHA384 when
				// PrfAlgorithm is 2. The two-byte field then overrides this for 513, 1025 and
				// 1537.
				if (flag)
				{
					int alg = bb.ReadInt16();
					flag = (pendingContext.PrimaryState.transport.IsRsaKeyExchange());
					if (flag)
					{
						algName = "SHA256";
						flag = (pendingContext.PrfAlgorithm == 2);
						if (flag)
						{
							algName = "SHA384";
						}
					}
					flag = (alg == 513);
					if (flag)
					{
						algName = "SHA1";
					}
					flag = (alg == 1025);
					if (flag)
					{
						algName = "SHA256";
					}
					flag = (alg == 1537);
					if (flag)
					{
						algName = "SHA512";
					}
				}
				VerifyKeyExchangeSignature(raw, bb, algName);
			}
			pendingContext.Session = agreement;
		}

		/// <summary>
		/// Reads an ephemeral RSA key. Unlike the DH and ECDH readers, there is no anonymous case,
		/// so the signature is always verified, and the key is stored in pendingContext afterwards.
		/// </summary>
		private void ReadRsaServerKeyExchange(ByteBuffer2 bb, int msgLen)
		{
			System.Security.Cryptography.RSAParameters rpk = default(System.Security.Cryptography.RSAParameters);
			int start = bb.GetPosition();
			rpk.Modulus = bb.ReadBytesExact(bb.ReadInt16());
			rpk.Exponent = bb.ReadBytesExact(bb.ReadInt16());
			int end = bb.GetPosition();
			int size = end - start;
			byte[] raw = bb.Slice(start, size);
			string algName = pendingContext.PrimaryState.transport.IsRsaKeyExchange() ? "MD5SHA1" : "SHA1";
			bool flag = pendingContext.IsTls12();
			if (flag)
			{
				int sigAlg = bb.ReadInt16();
				flag = (pendingContext.PrimaryState.transport.IsRsaKeyExchange());
				if (flag)
				{
					algName = "SHA256";
					flag = (pendingContext.PrfAlgorithm == 2);
					if (flag)
					{
						algName = "SHA384";
					}
				}
				flag = (sigAlg == 513);
				if (flag)
				{
					algName = "SHA1";
				}
				flag = (sigAlg == 1025);
				if (flag)
				{
					algName = "SHA256";
				}
				flag = (sigAlg == 1537);
				if (flag)
				{
					algName = "SHA512";
				}
			}
			VerifyKeyExchangeSignature(raw, bb, algName);
			pendingContext.SetRsaParameters(rpk);
		}

		private void ProcessServerHelloDone(int msgLen)
		{
			Log("ServerHelloDone message received");
			// State 8 is set before the client flight, so the server's Finished is accepted next.
			// The flight is one buffered write: Certificate if requested, ClientKeyExchange,
			// CertificateVerify if requested, ChangeCipherSpec, then Finished. CertificateVerify
			// signs a transcript that already holds the key exchange, and Finished goes out under
			// the new write keys.
			state = 8;
			BeginBuffering();
			try
			{
				bool flag = pendingContext.ResumedSession;
				if (flag)
				{
					SendCertificate();
				}
				SendClientKeyExchange();
				flag = pendingContext.ResumedSession;
				if (flag)
				{
					SendCertificateVerify();
				}
				SendChangeCipherSpec();
				SendFinished(pendingContext);
			}
			finally
			{
				EndBuffering();
			}
		}

		private void ProcessFinished(ByteBuffer2 bb, int msgLen)
		{
			// The peer's verify data is checked against what activeContext computes over the
			// transcript, which does not yet include this Finished. The false argument selects the
			// peer's label. A failed check sends alert 40 and throws.
			bool flag = state != 8;
			if (flag)
			{
				UnexpectedMessage("Finished");
			}
			byte[] theirVerify = bb.ReadBytesExact(msgLen);
			LogHexDump("theirVerify", theirVerify);
			byte[] label = activeContext.GetFinishedLabel(false);
			LogHexDump("label", label);
			byte[] ourVerify = ComputeFinished(activeContext, label, false);
			LogHexDump("ourVerify", ourVerify);
			flag = !ByteUtils.t(ourVerify, theirVerify);
			if (flag)
			{
				SendAlert(2, 40);
				throw new AuthException(286, "Could not verify the Finished message received");
			}
			Log("Finished message received and verified successfully");
		}

		private void ProcessClientKeyExchange(ByteBuffer2 bb, int msgLen)
		{
			// Accepted in state 8, or in state 4 when the client sent a certificate first.
			bool flag = state != 8 && state != 4;
			if (flag)
			{
				UnexpectedMessage("ClientKeyExchange");
			}
			int keyExchange = pendingContext.PrimaryState.transport.GetKeyExchange();
			switch (keyExchange)
			{
			case 1:
			case 2:
				ReadRsaClientKeyExchange(bb, msgLen);
				return;
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				ReadEcdhClientKeyExchange(bb);
				return;
			default:
				ReadDhClientKeyExchange(bb, msgLen);
				return;
			}
		}

		private void ReadRsaClientKeyExchange(ByteBuffer2 bb, int msgLen)
		{
			Log("ClientKeyExchange message with rsa encrypted pre-master-secret received");
			// TLS sends the encrypted premaster secret with a two-byte length; SSL 3.0 uses the
			// whole message body.
			int enc_len = msgLen;
			bool flag = pendingContext.IsTls10OrLater();
			if (flag)
			{
				enc_len = bb.ReadInt16();
			}
			byte[] buf = bb.ReadBytesExact(enc_len);
			byte[] pm = pendingContext.EncryptPreMaster(buf);
			int ck_num = (byte)(pendingContext.CipherSuite >> 8);
			int preLe = (byte)(pendingContext.CipherSuite & 255);
			// The first two bytes must equal the ClientHello version kept in CipherSuite. On a
			// mismatch a random 48-byte secret is used instead, and the handshake continues
			// without reporting the failure at this point.
			flag = pm[0] == ck_num && pm[1] == preLe;
			if (!flag)
			{
				pm = CryptoHelper.GenerateRandomBytes(48);
				Log("Failed to decrypt Client RSA pre-master-secret, generating new random one");
			}
			GenerateMasterSecret(pm);
			// The premaster secret is zeroed once the master secret has been derived.
			Clear(pm);
		}

		private void ReadDhClientKeyExchange(ByteBuffer2 bb, int msgLen)
		{
			Log("ClientKeyExchange with client's diffie-hellman public key received");
			byte[] cpub = bb.ReadBytesExact((int)bb.ReadInt16());
			// An empty public value would mean fixed DH from the certificate, which is refused in
			// both branches. The shared secret loses its leading zero before use.
			bool flag = cpub.Length != 0;
			if (flag)
			{
				pendingContext.Session.SetPeerPublicBytes(cpub);
			}
			else
			{
				flag = pendingContext.PeerCertificate != null;
				if (!flag)
				{
					throw new AuthException(276, "Client has no certificate and didn't provide DH keys");
				}
				throw new AuthException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
			}
			byte[] pms = pendingContext.Session.GetSharedSecret();
			GenerateMasterSecret(TlsSecurityContext.StripLeadingZero(pms));
			Clear(pms);
		}

		private void ReadEcdhClientKeyExchange(ByteBuffer2 bb)
		{
			Log("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
			int fieldLen = (int)(bb.ReadByte() & 255);
			byte[] cpub = bb.ReadBytesExact(fieldLen);
			bool flag = cpub.Length != 0;
			if (flag)
			{
				pendingContext.Session.SetPeerPublicBytes(cpub);
			}
			else
			{
				flag = pendingContext.PeerCertificate != null;
				if (!flag)
				{
					throw new AuthException(276, "Client has no certificate and didn't provide ECDH keys");
				}
				throw new AuthException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
			}
			// For codes 14 and 13, our static private key comes from the local certificate's EC
			// key. The ECDH shared secret is used as is, without stripping.
			flag = (pendingContext.PrimaryState.transport.GetKeyExchange() == 14 || pendingContext.PrimaryState.transport.GetKeyExchange() == 13);
			if (flag)
			{
				KeyBlob ecc_PublicKeyParameters = (KeyBlob)CertificateKeyConverter.ExtractEcKeyParameters(localCertificate);
				((EcdhAgreement)pendingContext.Session).SetPrivateKey(ecc_PublicKeyParameters);
			}
			byte[] pms = pendingContext.Session.GetSharedSecret();
			GenerateMasterSecret(pms);
			Clear(pms);
		}

		private void HandshakeCompleted()
		{
			// Builds a log line; versions outside 768 to 771 get no protocol name.
			string desc = "Negotiated SSL parameters:";
			desc += " Protocol: ";
			short version = activeContext.Version;
			switch (version)
			{
			case 768:
				desc += "SSL3";
				break;
			case 769:
				desc += "TLS1";
				break;
			case 770:
				desc += "TLS1.1";
				break;
			case 771:
				desc += "TLS1.2";
				break;
			}
			CipherSuite cp = activeContext.PrimaryState.transport;
			desc = string.Concat(new object[]
			{
				desc,
				" Cipher: ",
				cp.GetCipherName(),
				" Cipher strength: ",
				cp.KeySize() * 8
			});
			bool flag = cp.IsAead();
			if (!flag)
			{
				desc = desc + " Hash: " + cp.GetHashName();
				desc = desc + " Hash Strength: " + ByteUtils.k((long)cp.HashSize(), 4);
			}
			desc = desc + " Key exchange: " + cp.GetKeyExchangeName();
			desc = desc + " Key exchange strength: " + activeContext.GetRsaKeyBits();
			Log(desc);
			// The transcript is released, state becomes 10 so writes may proceed, the retry marker
			// is cleared, and the owner is told of success.
			handshakeMessages = null;
			state = 10;
			activeContext.IsRenegotiating = false;
			CompleteHandshake(null);
		}

		private void UnexpectedMessage(string msg)
		{
			// Alert 10 is sent before throwing, so the peer learns why the connection ends.
			SendAlert(2, 10);
			Log("Unexpected " + msg + " message received from peer. Aborting.");
			throw new AuthException(276, msg);
		}

		private void StartClientHandshake()
		{
			// The SSL 2.0-format hello is used only when SSL 3.0 is enabled and TLS 1.3 is not.
			bool flag = IsSsl3Enabled() && !IsTls13Enabled();
			if (flag)
			{
				SendSsl2ClientHello();
				return;
			}
			SendClientHello();
		}

		private void SendSsl2ClientHello()
		{
			state = 0;
			partialHandshake = null;
			handshakeMessages = new ByteBuffer2();
			pendingContext = CreateContext();
			ByteBuffer2 bb = new ByteBuffer2();
			// The header starts as a placeholder. Once the body is known, its length is written
			// with the top bit set; for example, a 50-byte body gives 50 | 32768 = 32818.
			bb.WriteInt16(0);
			bb.WriteOctet(1);
			pendingContext.CipherSuite = GetHighestVersion();
			bb.WriteShort(pendingContext.CipherSuite);
			Log(DescribeEnabledVersions());
			int[] cipher_suites = CipherSuite.GetCodeSelection(cipherSuiteFilter, (int)pendingContext.CipherSuite, allowWeakDhKeys, protocolFlags);
			byte[] session = pendingContext.ClientRandom;
			bool flag = (session == null);
			if (flag)
			{
				session = SessionBase.EmptyBytes;
			}
			bb.WriteInt16(cipher_suites.Length * 3);
			bb.WriteInt16(session.Length);
			bb.WriteInt16(16);
			for (int i = 0; i < cipher_suites.Length; i++)
			{
				bb.WriteInt24(cipher_suites[i]);
			}
			Log(DescribeCipherSuites(cipher_suites));
			bb.WriteBytes(session);
			// The first 16 bytes of the 32-byte client random are zeroed and the last 16 are sent
			// as the challenge. When the server left-pads the 16-byte challenge, it rebuilds the
			// same 32 bytes.
			for (int i = 0; i < 16; i++)
			{
				pendingContext.SessionId[i] = 0;
			}
			bb.WriteRange(pendingContext.SessionId, 16, 16);
			int l2 = bb.GetLength() - 2;
			l2 = (l2 & 32767 | 32768);
			bb.WriteInt16At(0, (long)l2);
			// The transcript starts after the two-byte header, matching ProcessSsl2Record on the
			// server.
			handshakeMessages.WriteRange(bb.GetBuffer(), 2, bb.GetLength() - 2);
			Output(bb);
			Log("ClientHello (SSL2) message sent");
		}

		private void SendClientHello()
		{
			state = 0;
			partialHandshake = null;
			// A second TLS 1.3 ClientHello after a retry keeps the transcript and the context;
			// every other call starts both afresh.
			bool flag = (handshakeMessages != null && IsTls13Enabled() && (pendingContext == null || pendingContext.IsRenegotiating));
			if (!flag)
			{
				handshakeMessages = new ByteBuffer2();
				pendingContext = CreateContext();
			}
			ByteBuffer2 bb = CreateHandshake(1);
			// The legacy version is the highest enabled one, capped at 771 even with TLS 1.3. It
			// is also kept in CipherSuite for the RSA premaster check.
			pendingContext.CipherSuite = GetHighestVersion();
			flag = (!isTls13 && !pendingContext.IsRenegotiating);
			if (flag)
			{
				pendingContext.Version = pendingContext.CipherSuite;
			}
			bb.WriteShort(pendingContext.CipherSuite);
			// SessionId holds the client random here; ClientRandom holds the session id to resume,
			// or is null for none.
			bb.WriteBytes(pendingContext.SessionId);
			Log(DescribeEnabledVersions());
			flag = (pendingContext.ClientRandom != null);
			if (flag)
			{
				bb.WriteByte(pendingContext.ClientRandom.Length);
				bb.WriteBytes(pendingContext.ClientRandom);
			}
			else
			{
				bb.WriteByte(0);
			}
			// With TLS 1.3 enabled, the suite list is chosen for 772. The offered codes are
			// remembered so ProcessServerHello can reject any other.
			int[] cipher_suites = CipherSuite.GetCodeSelection(cipherSuiteFilter, (int)(!IsTls13Enabled() ? pendingContext.CipherSuite : 772), allowWeakDhKeys, protocolFlags);
			bb.WriteInt16(cipher_suites.Length * 2);
			offeredCipherSuites.Clear();
			for (int i = 0; i < cipher_suites.Length; i++)
			{
				bb.WriteInt16(cipher_suites[i]);
				offeredCipherSuites.Add(cipher_suites[i]);
			}
			Log(DescribeCipherSuites(cipher_suites));
			// One compression method is offered: null (0).
			bb.WriteByte(1);
			bb.WriteByte(0);
			ByteBuffer2 bbEx = BuildClientExtensions();
			// The extension block is written only when it is not empty.
			flag = (bbEx.GetLength() > 0);
			if (flag)
			{
				bb.WriteInt16(bbEx.GetLength());
				bb.WriteBytes(bbEx.ToArray());
			}
			LogHexDump("ClientHello", bb.ToArray());
			SendHandshake(bb);
			Log("ClientHello message sent");
		}

		private void WriteExtension(ByteBuffer2 bb, int type, byte[] data, int uLen)
		{
			// Writes the type, the total length and an inner length prefix of uLen bytes (1 or 2).
			// For example, six data bytes with uLen 1 give type, 7, 6 and then the data.
			bb.WriteInt16(type);
			bb.WriteInt16(data.Length + uLen);
			bool flag = (uLen == 1);
			if (flag)
			{
				bb.WriteByte(data.Length);
			}
			else
			{
				bb.WriteInt16(data.Length);
			}
			bb.WriteBytes(data);
		}

		private ByteBuffer2 BuildClientExtensions()
		{
			ByteBuffer2 bCHEx = new ByteBuffer2();
			bool flag = IsTls13Enabled();
			if (flag)
			{
				// supported_versions lists 772 and the draft codes, then the enabled older
				// versions from newest down. offeredVersions keeps the same list for checking the
				// ServerHello.
				ByteBuffer2 bbx = new ByteBuffer2();
				offeredVersions.Clear();
				bbx.WriteInt16(772);
				offeredVersions.Add(772);
				bbx.WriteInt16(32535);
				offeredVersions.Add(32535);
				bbx.WriteInt16(32534);
				offeredVersions.Add(32534);
				bbx.WriteInt16(32533);
				offeredVersions.Add(32533);
				bbx.WriteInt16(32532);
				offeredVersions.Add(32532);
				bbx.WriteInt16(32531);
				offeredVersions.Add(32531);
				bbx.WriteInt16(32530);
				offeredVersions.Add(32530);
				flag = IsTls12Enabled();
				if (flag)
				{
					bbx.WriteInt16(771);
					offeredVersions.Add(771);
				}
				flag = IsTls11Enabled();
				if (flag)
				{
					bbx.WriteInt16(770);
					offeredVersions.Add(770);
				}
				flag = IsTls10Enabled();
				if (flag)
				{
					bbx.WriteInt16(769);
					offeredVersions.Add(769);
				}
				flag = IsSsl3Enabled();
				if (flag)
				{
					bbx.WriteInt16(768);
					offeredVersions.Add(768);
				}
				WriteExtension(bCHEx, 43, bbx.ToArray(), 1);
				ByteBuffer2 bbx2 = new ByteBuffer2();
				ByteBuffer2 bbx3 = new ByteBuffer2();
				string[] results = ByteUtils.I(supportedGroups, ",", true, false);
				keyShares.Clear();
				offeredGroups.Clear();
				for (int i = 0; i < results.Length; i++)
				{
					string graName = results[i];
					int caty = TlsProtocolUtilities.GetNamedGroup(graName);
					offeredGroups.Add(caty);
					bbx2.WriteInt16(caty);
					// Key shares are generated only for groups named in keyShareGroups; in a
					// retry, only for the group in ProtocolState, after which the loop stops.
					// supported_groups still lists every configured group. keyShares keeps the
					// agreements so the server's share can be matched.
					bool flag2 = keyShareGroups.Contains(graName);
					flag = (pendingContext.IsRenegotiating);
					if (flag)
					{
						flag2 = (caty == pendingContext.ProtocolState);
					}
					flag = flag2;
					if (flag)
					{
						KeyAgreement agreement;
						if (IsSecpCurve(caty))
						{
							agreement = KeyAgreement.CreateEcdhAgreement();
							EcdhAgreement ecdh = (EcdhAgreement)agreement;
							ecdh.SetCurveFromTlsId(caty, true);
							ecdh.GenerateEphemeralKey();
						}
						else
						{
							agreement = KeyAgreement.CreateInitiatorAgreement();
							agreement.InitializeGroup(false, caty, true);
						}
						keyShares.Add(agreement);
						bbx3.WriteInt16(caty);
						byte[] bpbk = agreement.GetPaddedPublicValue();
						bbx3.WriteInt16(bpbk.Length);
						bbx3.WriteBytes(bpbk);
						LogHexDump("send keyshare pbk", bpbk);
						flag = pendingContext.IsRenegotiating;
						if (flag)
						{
							break;
						}
					}
				}
				WriteExtension(bCHEx, 10, bbx2.ToArray(), 2);
				// The key_share type is 51 in a retry with a version passing
				// IsLaterTls13Version(32534), and 40 otherwise.
				flag = pendingContext.IsRenegotiating && TlsSecurityContext.IsLaterTls13Version(pendingContext.Version, 32534);
				if (flag)
				{
					WriteExtension(bCHEx, 51, bbx3.ToArray(), 2);
				}
				else
				{
					WriteExtension(bCHEx, 40, bbx3.ToArray(), 2);
				}
				flag = (IsTls13Enabled() && pendingContext.IsRenegotiating && pendingContext.HandshakeHash != null);
				if (flag)
				{
					WriteExtension(bCHEx, 44, pendingContext.HandshakeHash, 2);
				}
				// psk_key_exchange_modes always carries the single mode byte 1.
				bbx = new ByteBuffer2();
				bbx2 = new ByteBuffer2();
				bbx2.WriteByte(1);
				WriteExtension(bCHEx, 45, bbx2.ToArray(), 1);
			}
			// server_name is sent only when IsIpAddress returns true, that is, for a non-empty
			// serverName that does not parse as an IP address. For an 11-byte name the values
			// written are 16, then 14, a name type of 0, then 11.
			flag = IsIpAddress(serverName);
			if (flag)
			{
				byte[] hba = ByteUtils.wD(serverName);
				bCHEx.WriteInt16(0);
				bCHEx.WriteInt16(hba.Length + 1 + 2 + 2);
				bCHEx.WriteInt16(hba.Length + 1 + 2);
				bCHEx.WriteByte(0);
				bCHEx.WriteInt16(hba.Length);
				bCHEx.WriteBytes(hba);
			}
			// A TLS 1.3 client lists its signature schemes. Otherwise, EC groups and point formats
			// are sent only when an ECDHE suite was offered, and TLS 1.2 hash-signature pairs only
			// when signatureAlgorithms is set.
			flag = IsTls13Enabled();
			if (flag)
			{
				ByteBuffer2 bbx2 = new ByteBuffer2();
				string[] results = ByteUtils.I(signatureSchemes, ",", true, false);
				for (int i = 0; i < results.Length; i++)
				{
					bbx2.WriteInt16(TlsProtocolUtilities.GetSignatureScheme(results[i]));
				}
				WriteExtension(bCHEx, 13, bbx2.ToArray(), 2);
			}
			else
			{
				bool flag3 = CipherSuite.ContainsEcdheSuite(offeredCipherSuites);
				flag = flag3;
				if (flag)
				{
					ByteBuffer2 bbx2 = new ByteBuffer2();
					string[] results = ByteUtils.I(ecGroups, ",", true, false);
					for (int i = 0; i < results.Length; i++)
					{
						int caty = TlsProtocolUtilities.GetNamedGroup(results[i]);
						bbx2.WriteInt16(caty);
					}
					WriteExtension(bCHEx, 10, bbx2.ToArray(), 2);
					bbx2.Reset();
					for (int i = 0; i < ecPointFormats.Length; i++)
					{
						bbx2.WriteByte(ecPointFormats[i]);
					}
					WriteExtension(bCHEx, 11, bbx2.ToArray(), 1);
				}
				flag = (IsTls12Enabled() && !ByteUtils.wk(signatureAlgorithms));
				if (flag)
				{
					byte[] alg = ParseHashSignaturePairs(signatureAlgorithms);
					flag = (alg.Length > 0);
					if (flag)
					{
						bCHEx.WriteInt16(13);
						bCHEx.WriteInt16(alg.Length + 2);
						bCHEx.WriteInt16(alg.Length);
						bCHEx.WriteBytes(alg);
					}
				}
			}
			// ALPN names are written with one-byte lengths under a two-byte list length; names
			// over 255 characters are skipped.
			flag = (!ByteUtils.wk(applicationProtocols));
			if (flag)
			{
				string[] authKeyTypes = ByteUtils.n(applicationProtocols, ",");
				flag = (authKeyTypes.Length > 0);
				if (flag)
				{
					ByteBuffer2 bbx4 = new ByteBuffer2();
					for (int i = 0; i < authKeyTypes.Length; i++)
					{
						flag = (authKeyTypes[i].Length > 255);
						if (flag)
						{
							continue;
						}
						bbx4.WriteOctet((byte)(authKeyTypes[i].Length & 255));
						bbx4.WriteBytes(ByteUtils.wU(authKeyTypes[i]));
					}
					byte[] cct = bbx4.ToArray();
					bCHEx.WriteInt16(16);
					bCHEx.WriteInt16(cct.Length + 2);
					bCHEx.WriteInt16(cct.Length);
					bCHEx.WriteBytes(cct);
				}
			}
			return bCHEx;
		}

		private void SendServerHello(TlsSecurityContext secParam)
		{
			// The newer TLS 1.3 format sends version 771 in the header and the real version in
			// supported_versions. Older formats put the version in the header, and for TLS 1.3
			// drafts they leave out the session id and the compression byte.
			bool isRfcFormat = TlsSecurityContext.IsLaterTls13Version(secParam.Version, 32533);
			ByteBuffer2 bb = CreateHandshake(2);
			if (isRfcFormat)
			{
				bb.WriteInt16(771);
			}
			else
			{
				bb.WriteShort(secParam.Version);
			}
			bb.WriteBytes(secParam.HandshakeMessages);
			bool flag = (isTls13 && !isRfcFormat);
			if (!flag)
			{
				bb.WriteByte(secParam.ClientRandom.Length);
				bb.WriteBytes(secParam.ClientRandom);
			}
			int slc = secParam.PrimaryState.transport.GetCode();
			bb.WriteInt16(slc);
			ByteBuffer2 bbSh = new ByteBuffer2();
			flag = isTls13;
			if (flag)
			{
				if (isRfcFormat)
				{
					bb.WriteByte(secParam.PrimaryState.GetChannelId());
				}
				bbSh.WriteInt16(TlsSecurityContext.IsLaterTls13Version(secParam.Version, 32534) ? 51 : 40);
				ByteBuffer2 bbKeyShare = new ByteBuffer2();
				// The key share carries the agreement's GetDeclaredKeySize as the group id, which
				// is the value the client matches in ProcessServerHello, followed by the padded
				// public value.
				bbKeyShare.WriteInt16(secParam.Session.GetDeclaredKeySize());
				byte[] tbpbk = secParam.Session.GetPaddedPublicValue();
				bbKeyShare.WriteInt16(tbpbk.Length);
				bbKeyShare.WriteBytes(tbpbk);
				bbSh.WriteInt16(bbKeyShare.GetLength());
				bbSh.WriteBytes(bbKeyShare.ToArray());
				bbKeyShare.Reset();
				if (isRfcFormat)
				{
					bbKeyShare.WriteShort(secParam.Version);
					bbSh.WriteInt16(43);
					bbSh.WriteInt16(bbKeyShare.GetLength());
					bbSh.WriteBytes(bbKeyShare.ToArray());
				}
			}
			else
			{
				bb.WriteByte(secParam.PrimaryState.GetChannelId());
				// Before TLS 1.3, an ECDHE suite adds ec_point_formats from ecPointFormats.
				flag = CipherSuite.IsEcdheSuiteCode(slc);
				if (flag)
				{
					ByteBuffer2 tbRequest = new ByteBuffer2();
					for (int i = 0; i < ecPointFormats.Length; i++)
					{
						tbRequest.WriteByte(ecPointFormats[i]);
					}
					WriteExtension(bbSh, 11, tbRequest.ToArray(), 1);
				}
			}
			int tLen;
			flag = ((tLen = bbSh.GetLength()) > 0);
			if (flag)
			{
				bb.WriteInt16(tLen);
				bb.WriteBytes(bbSh.ToArray());
			}
			SendHandshake(bb);
			Log("ServerHello message sent");
		}

		private void SendServerHelloDone()
		{
			ByteBuffer2 bb = CreateHandshake(14);
			SendHandshake(bb);
			Log("ServerHelloDone message sent");
		}

		private void SendCertificateRequest()
		{
			ByteBuffer2 bb = CreateHandshake(13);
			// Offers two certificate types, 1 and 2, and on TLS 1.2 the pairs sha256-rsa and
			// sha1-dsa.
			bb.WriteByte(2);
			bb.WriteByte(1);
			bb.WriteByte(2);
			bool flag = pendingContext.IsTls12();
			if (flag)
			{
				byte[] alg2 = ParseHashSignaturePairs("sha256-rsa,sha1-dsa");
				bb.WriteInt16(alg2.Length);
				bb.WriteBytes(alg2);
			}
			CertificateChainProcessor processor = new CertificateChainProcessor();
			NodeList spv = processor.GetTrustedSubjects();
			// The CA name list length starts as a placeholder and is patched afterwards. Names are
			// added while the message stays within 16384 bytes; the rest are dropped with a log
			// line.
			int sdl = bb.GetPosition();
			bb.WriteInt16(0);
			int dl1 = 0;
			for (int i = 0; i < spv.C(); i++)
			{
				byte[] subjectBytes = (byte[])spv.f(i);
				flag = (bb.GetPosition() + subjectBytes.Length + 2 > 16384);
				if (flag)
				{
					Log("CA certificates list exceeds 16K. The list will be truncated.");
					break;
				}
				bb.WriteInt16(subjectBytes.Length);
				bb.WriteBytes(subjectBytes);
				dl1 += subjectBytes.Length + 2;
			}
			bb.WriteInt16At(sdl, (long)dl1);
			SendHandshake(bb);
			// State 3 makes the server wait for the client's Certificate.
			state = 3;
			Log("CertificateRequest message sent");
		}

		private void SendChangeCipherSpec()
		{
			ByteBuffer2 bb = new ByteBuffer2();
			// The single byte 1 is the ChangeCipherSpec body. It is sent before the switch below,
			// so it goes out under the old keys.
			bb.WriteByte(1);
			SendRecord(20, pendingContext.Version, bb);
			// A client keeps the session as cachedSession, tagged with serverName. A server adds
			// it to sessionCache, so a later ClientHello can resume it.
			bool flag = isClient;
			if (flag)
			{
				cachedSession = pendingContext.CreateSecurityParameters();
				cachedSession.SetTag(serverName);
			}
			else
			{
				CacheSession(pendingContext.CreateSecurityParameters());
			}
			// The write direction switches here. pendingContext becomes active unless a client
			// already has an active context, and its write state, with the sequence number reset,
			// is installed, so the next record, Finished, is encrypted.
			flag = (isClient && activeContext != null);
			if (!flag)
			{
				activeContext = pendingContext;
			}
			activeContext.SecondaryState = pendingContext.SecondaryState;
			activeContext.SecondaryState.Reset();
			Log("ChangeCipherSpec message sent. Switching write context");
		}

		private void SendFinished(TlsSecurityContext secParam)
		{
			byte[] label = secParam.GetFinishedLabel(true);
			ByteBuffer2 bb = CreateHandshake(20);
			bb.WriteBytes(ComputeFinished(secParam, label, true));
			SendHandshake(bb);
			Log("Finished message sent");
		}

		private void ActivateApplicationKeys(TlsSecurityContext secParam)
		{
			// Reopens both directions with their suite codes and installs the application keys
			// that DeriveApplicationKeys left in ServerExtensions, MasterSecret, SessionTicket and
			// PskBinder. Both sequence numbers are then reset to 0.
			secParam.PrimaryState.Open(secParam.PrimaryState.transport.GetCode());
			secParam.SecondaryState.Open(secParam.SecondaryState.transport.GetCode());
			secParam.SetClientKeys(secParam.ServerExtensions, secParam.MasterSecret);
			secParam.SetServerKeys(secParam.SessionTicket, secParam.PskBinder);
			secParam.SetMacKeys(secParam.MasterSecret, secParam.PskBinder);
			secParam.PrimaryState.Reset();
			secParam.SecondaryState.Reset();
		}

		private void SendAlert(int level, int description)
		{
			// An alert is a level byte (1 warning, 2 fatal, as ProcessAlert reads them) followed
			// by a description byte. The version comes from pendingContext, or else from
			// activeContext, so one of them must exist.
			ByteBuffer2 bb = new ByteBuffer2(2);
			bb.WriteByte(level);
			bb.WriteByte(description);
			short prt = (pendingContext != null) ? pendingContext.Version : activeContext.Version;
			SendRecord(21, prt, bb);
		}

		private byte[] GetHandshakeMessages()
		{
			byte[] array = handshakeMessages.ToArray();
			return array;
		}

		private void SendCertificate()
		{
			ByteBuffer2 bb = CreateHandshake(11);
			bool flag = isTls13;
			if (flag)
			{
				// Under TLS 1.3, the certificate request context from the server's
				// CertificateRequest (kept in Cookie) is echoed, or a zero length is written when
				// there is none.
				bb.WriteByte((pendingContext.Cookie == null) ? 0 : pendingContext.Cookie.Length);
				flag = pendingContext.Cookie != null;
				if (flag)
				{
					bb.WriteBytes(pendingContext.Cookie);
				}
			}
			flag = (localCertificate == null);
			if (flag)
			{
				bb.WriteInt24(0);
			}
			else
			{
				ByteBuffer2 bblocchain = new ByteBuffer2();
				CertificateInfo[] ntorchain = null;
				try
				{
					// If the chain cannot be obtained, the failure is reported and only the local
					// certificate is sent.
					ntorchain = localCertificate.k();
				}
				catch (AuthException)
				{
					ReportError(279, "Could not get certificate chain for our certificate");
					ntorchain = new CertificateInfo[]
					{
						localCertificate
					};
				}
				for (int nfc = 0; nfc < ntorchain.Length; nfc++)
				{
					// When the chain has more than one entry, the last one is not sent; for three
					// entries, entries 0 and 1 go out. Each entry gets a three-byte length and,
					// under TLS 1.3, an empty extension block.
					flag = (nfc == ntorchain.Length - 1 && nfc > 0);
					if (flag)
					{
						break;
					}
					byte[] certificateBytes = ntorchain[nfc].R();
					flag = (certificateBytes != null && certificateBytes.Length > 0);
					if (flag)
					{
						bblocchain.WriteInt24(certificateBytes.Length);
						bblocchain.WriteBytes(certificateBytes);
						flag = isTls13;
						if (flag)
						{
							int i = 0;
							bblocchain.WriteInt16(i);
						}
					}
				}
				bb.WriteInt24(bblocchain.GetLength());
				bb.WriteRange(bblocchain.GetBuffer(), 0, bblocchain.GetLength());
			}
			SendHandshake(bb);
			Log("Certificate sent to peer");
		}

		private void SendServerKeyExchange()
		{
			bool flag;
			// Key-exchange code 2 sends ephemeral RSA only when HasOversizedRsaKey is true. Codes
			// 5 to 10 send DH, codes 11, 12 and 15 send ECDH, and the rest send nothing.
			int keyExchange = pendingContext.PrimaryState.transport.GetKeyExchange();
			switch (keyExchange)
			{
			case 2:
				flag = pendingContext.HasOversizedRsaKey();
				if (flag)
				{
					SendRsaServerKeyExchange();
				}
				break;
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
				SendDhServerKeyExchange();
				break;
			case 11:
			case 12:
			case 15:
				SendEcdhServerKeyExchange();
				break;
			}
		}

		private void SendRsaServerKeyExchange()
		{
			System.Security.Cryptography.RSAParameters rpk = TlsSecurityContext.GetExportRsaParameters();
			// Leading zero bytes are removed from the modulus and exponent before each is written
			// with a two-byte length. The key is kept in pendingContext for the ClientKeyExchange.
			byte[] mod = TlsSecurityContext.StripLeadingZero(rpk.Modulus);
			byte[] exp = TlsSecurityContext.StripLeadingZero(rpk.Exponent);
			pendingContext.SetRsaParameters(rpk);
			ByteBuffer2 bb = new ByteBuffer2(mod.Length + exp.Length + 4);
			bb.WriteInt16(mod.Length);
			bb.WriteBytes(mod);
			bb.WriteInt16(exp.Length);
			bb.WriteBytes(exp);
			byte[] params_ = bb.ToArray();
			ByteBuffer2 bb2 = CreateHandshake(12);
			bb2.WriteBytes(params_);
			bool isRsa = pendingContext.PrimaryState.transport.IsRsaKeyExchange();
			string signAlgName = isRsa ? "MD5SHA1" : "SHA1";
			bool flag = pendingContext.IsTls12();
			// On TLS 1.2 a hash-signature pair is written ahead of the signature. RSA follows the
			// PRF hash (sha256 or sha384); other key types use sha1.
			if (flag)
			{
				string signature = "sha1";
				flag = (isRsa && pendingContext.PrfAlgorithm == 1);
				if (flag)
				{
					signature = "sha256";
					signAlgName = "SHA256";
				}
				flag = (isRsa && pendingContext.PrfAlgorithm == 2);
				if (flag)
				{
					signature = "sha384";
					signAlgName = "SHA384";
				}
				bb2.WriteBytes(ParseHashSignaturePairs(signature + (isRsa ? "-rsa" : "-dsa")));
			}
			byte[] data = SignKeyExchange(params_, signAlgName);
			bb2.WriteInt16(data.Length);
			bb2.WriteBytes(data);
			SendHandshake(bb2);
			Log("ServerKeyExchange message with ephemeral RSA keys sent");
		}

		private void SendDhServerKeyExchange()
		{
			KeyAgreement agreement = KeyAgreement.CreateResponderAgreement();
			// The group size follows IsExportCipher and dhKeySize. The agreement is kept in
			// pendingContext.Session so ReadDhClientKeyExchange can compute the shared secret.
			agreement.InitializeGroup(pendingContext.PrimaryState.transport.IsExportCipher(), dhKeySize, false);
			byte[] p = TlsSecurityContext.StripLeadingZero(agreement.GetModulusBytes());
			byte[] g = agreement.GetExponentBytes();
			byte[] shpub = TlsSecurityContext.StripLeadingZero(agreement.GetPublicValueBytes());
			ByteBuffer2 bb = new ByteBuffer2(p.Length + g.Length + shpub.Length + 6);
			bb.WriteInt16(p.Length);
			bb.WriteBytes(p);
			bb.WriteInt16(g.Length);
			bb.WriteBytes(g);
			bb.WriteInt16(shpub.Length);
			bb.WriteBytes(shpub);
			byte[] params_ = bb.ToArray();
			ByteBuffer2 bb2 = CreateHandshake(12);
			bb2.WriteBytes(params_);
			bool flag = pendingContext.PrimaryState.transport.IsAnonymous();
			if (!flag)
			{
				bool isRsa = pendingContext.PrimaryState.transport.IsRsaKeyExchange();
				string algName = isRsa ? "MD5SHA1" : "SHA1";
				flag = pendingContext.IsTls12();
				if (flag)
				{
					string signature = "sha1";
					flag = (isRsa && pendingContext.PrfAlgorithm == 1);
					if (flag)
					{
						signature = "sha256";
						algName = "SHA256";
					}
					flag = (isRsa && pendingContext.PrfAlgorithm == 2);
					if (flag)
					{
						signature = "sha384";
						algName = "SHA384";
					}
					bb2.WriteBytes(ParseHashSignaturePairs(signature + (isRsa ? "-rsa" : "-dsa")));
				}
				byte[] data = SignKeyExchange(params_, algName);
				bb2.WriteInt16(data.Length);
				bb2.WriteBytes(data);
			}
			pendingContext.Session = agreement;
			SendHandshake(bb2);
			Log("ServerKeyExchange message with Diffie-Hellman keys sent");
		}

		private void SendEcdhServerKeyExchange()
		{
			// Reuses the agreement that ProcessClientHello created with the chosen curve, and
			// gives it a fresh ephemeral key.
			EcdhAgreement ecdh = (EcdhAgreement)pendingContext.Session;
			ecdh.GenerateEphemeralKey();
			byte[] shpub = ecdh.GetPublicValueBytes();
			ByteBuffer2 bb = new ByteBuffer2();
			bb.WriteByte(3);
			bb.WriteInt16(ecdh.GetModulusBytes());
			bb.WriteByte(shpub.Length);
			bb.WriteBytes(shpub);
			byte[] params_ = bb.ToArray();
			ByteBuffer2 bb2 = CreateHandshake(12);
			bb2.WriteBytes(params_);
			bool flag = pendingContext.PrimaryState.transport.IsAnonymous();
			if (!flag)
			{
				int algID = 2;
				string signature = pendingContext.PrimaryState.transport.IsRsaKeyExchange() ? "MD5SHA1" : "SHA1";
				flag = pendingContext.IsTls12();
				// On TLS 1.2 the first byte follows PrfAlgorithm (4 for 1, 5 for 2, otherwise 2).
				// The second byte is 3 for key-exchange code 11 and 1 otherwise.
				if (flag)
				{
					flag = (pendingContext.PrfAlgorithm == 1);
					if (flag)
					{
						algID = 4;
						signature = "sha256";
					}
					else
					{
						flag = (pendingContext.PrfAlgorithm == 2);
						if (flag)
						{
							algID = 5;
							signature = "sha384";
						}
						else
						{
							algID = 2;
							signature = "sha1";
						}
					}
					flag = (pendingContext.PrimaryState.transport.GetKeyExchange() == 11);
					int digest;
					if (flag)
					{
						digest = 3;
					}
					else
					{
						digest = 1;
					}
					bb2.WriteByte(algID);
					bb2.WriteByte(digest);
				}
				byte[] data = SignKeyExchange(params_, signature);
				bb2.WriteInt16(data.Length);
				bb2.WriteBytes(data);
			}
			SendHandshake(bb2);
			Log("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
		}

		private void SendClientKeyExchange()
		{
			// Dispatches on the write state's key-exchange code. Every branch derives the master
			// secret, and the key block is derived after the branch.
			int keyExchange = pendingContext.SecondaryState.transport.GetKeyExchange();
			switch (keyExchange)
			{
			case 1:
			case 2:
				SendRsaClientKeyExchange();
				break;
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				SendEcdhClientKeyExchange();
				break;
			default:
				SendDhClientKeyExchange();
				break;
			}
			GenerateKeys(pendingContext);
		}

		private void SendRsaClientKeyExchange()
		{
			// The 48-byte premaster secret starts with the version kept in CipherSuite, which the
			// server checks. The master secret is derived before the encrypted form is written and
			// sent, and the premaster is then zeroed.
			byte[] pms = CryptoHelper.GenerateRandomBytes(48);
			pms[0] = (byte)(pendingContext.CipherSuite >> 8);
			pms[1] = (byte)(pendingContext.CipherSuite & 255);
			GenerateMasterSecret(pms);
			ByteBuffer2 bb = CreateHandshake(16);
			pendingContext.DecryptPreMaster(pms, bb);
			SendHandshake(bb);
			Log("ClientKeyExchange message with encrypted pre-master-secret sent");
			Clear(pms);
		}

		private void SendEcdhClientKeyExchange()
		{
			pendingContext.Session.GeneratePrivateExponent();
			byte[] cpub = pendingContext.Session.GetPublicValueBytes();
			int len = cpub.Length;
			ByteBuffer2 bb = CreateHandshake(16);
			bb.WriteByte(len);
			bb.WriteBytes(cpub);
			SendHandshake(bb);
			Log("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
			byte[] pms = pendingContext.Session.GetSharedSecret();
			GenerateMasterSecret(pms);
			Clear(pms);
		}

		private void SendDhClientKeyExchange()
		{
			pendingContext.Session.GeneratePrivateExponent();
			byte[] cpub = pendingContext.Session.GetPublicValueBytes();
			ByteBuffer2 bb = CreateHandshake(16);
			// An odd-length public value loses its first byte, so 129 bytes are sent as 128. The
			// shared secret loses its leading zero before the master secret is derived.
			bool flag = (cpub.Length & 1) != 0;
			if (flag)
			{
				bb.WriteInt16(cpub.Length - 1);
				bb.WriteRange(cpub, 1, cpub.Length - 1);
			}
			else
			{
				bb.WriteInt16(cpub.Length);
				bb.WriteBytes(cpub);
			}
			SendHandshake(bb);
			Log("ClientKeyExchange message with Diffie-Hellman public key sent");
			byte[] pms = pendingContext.Session.GetSharedSecret();
			GenerateMasterSecret(TlsSecurityContext.StripLeadingZero(pms));
			Clear(pms);
		}

		private void SendCertificateVerify()
		{
			// Without a local certificate nothing is sent.
			bool flag = (localCertificate == null);
			if (flag)
			{
				return;
			}
			ByteBuffer2 bb = CreateHandshake(15);
			// The signed data covers the transcript up to and including the ClientKeyExchange.
			byte[] hsMessages = GetHandshakeMessages();
			LogHexDump("Calc certificate verify, hsMessages:", hsMessages);
			byte[] toVerify = null;
			flag = pendingContext.IsSsl3();
			if (flag)
			{
				toVerify = ComputeSsl3Hash(null, pendingContext.ServerRandom, hsMessages);
			}
			else
			{
				flag = pendingContext.IsTls13Negotiated();
				if (flag)
				{
					toVerify = pendingContext.ComputeFinishedVerifyData(hsMessages, true);
				}
				else
				{
					toVerify = ((pendingContext.LocalCertificate.tk() == 1) ? pendingContext.ComputeVerifyHash(hsMessages) : CryptoHelper.CreateDigest("SHA1").ComputeHash(hsMessages));
				}
			}
			LogHexDump("Calc certificate verify, toVerify:", toVerify);
			byte[] signature = pendingContext.SignHash(toVerify);
			LogHexDump("Calc certificate verify, signature:", signature);
			// TLS 1.2 writes a hash-signature pair that follows the certificate's tk() value and
			// the PRF hash. TLS 1.3 writes the PeerSignatureScheme chosen during the hello.
			flag = pendingContext.IsTls12();
			if (flag)
			{
				bool flag2 = pendingContext.LocalCertificate.tk() == 1;
				string signature2 = "sha1";
				flag = (flag2 && pendingContext.PrfAlgorithm == 1);
				if (flag)
				{
					signature2 = "sha256";
				}
				flag = (flag2 && pendingContext.PrfAlgorithm == 2);
				if (flag)
				{
					signature2 = "sha384";
				}
				bb.WriteBytes(ParseHashSignaturePairs(signature2 + (flag2 ? "-rsa" : "-dsa")));
			}
			else
			{
				flag = pendingContext.IsTls13Negotiated();
				if (flag)
				{
					bb.WriteInt16(pendingContext.PeerSignatureScheme);
				}
			}
			bb.WriteInt16(signature.Length);
			bb.WriteBytes(signature);
			SendHandshake(bb);
		}

		private byte[] ComputeFinished(TlsSecurityContext secParam, byte[] label, bool client)
		{
			// ServerRandom holds the master secret in these contexts. SSL 3.0 uses ComputeSsl3Hash
			// with the label. TLS 1.3 hashes the transcript hash with the CipherSuite that
			// GetConnectionState returns for the chosen direction. Other versions run the PRF over
			// the label and transcript hash for the suite's verify length, using the write suite,
			// or the read suite when there is no write suite.
			byte[] master_secret = secParam.ServerRandom;
			byte[] hsMessages = GetHandshakeMessages();
			LogHexDump("masterSecret", master_secret);
			LogHexDump("data for hsMessages", hsMessages);
			byte[] array;
			bool flag = secParam.IsSsl3();
			if (flag)
			{
				array = ComputeSsl3Hash(label, master_secret, hsMessages);
			}
			else
			{
				flag = secParam.IsTls13Negotiated();
				if (flag)
				{
					byte[] hash = secParam.ComputeVerifyHash(hsMessages);
					LogHexDump("hash", hash);
					CipherSuite hmacAlg = secParam.GetConnectionState(client);
					LogHexDump("cipher hmac base key", hmacAlg.GetMacKey());
					array = hmacAlg.ComputeHash(hash);
				}
				else
				{
					byte[] hash = secParam.ComputeVerifyHash(hsMessages);
					CipherSuite suite = secParam.SecondaryState.transport;
					flag = (suite == null);
					if (flag)
					{
						suite = secParam.PrimaryState.transport;
					}
					array = activeContext.ComputePrfSecret(master_secret, label, hash, suite.GetVerifyLength());
				}
			}
			return array;
		}

		private byte[] ComputeSsl3Hash(byte[] label, byte[] secret, byte[] data)
		{
			System.Security.Cryptography.HashAlgorithm mD = System.Security.Cryptography.HashAlgorithm.Create("MD5");
			System.Security.Cryptography.HashAlgorithm sHA = System.Security.Cryptography.HashAlgorithm.Create("SHA1");
			// The buffer is the data, an optional label and the secret. MD5 and SHA-1 each hash it
			// with the inner pad, then hash the secret, the outer pad and that inner digest; the
			// two results are concatenated.
			ByteBuffer2 bb = new ByteBuffer2();
			bb.WriteBytes(data);
			bool flag = label != null;
			if (flag)
			{
				bb.WriteBytes(label);
			}
			bb.WriteBytes(secret);
			byte[] md5hash = HashOuter(mD, secret, CipherSuite.md5OuterPad, HashInner(mD, bb.ToArray(), CipherSuite.md5InnerPad));
			byte[] sha1hash = HashOuter(sHA, secret, CipherSuite.sha1OuterPad, HashInner(sHA, bb.ToArray(), CipherSuite.sha1InnerPad));
			byte[] array = TlsProtocolUtilities.Concatenate(md5hash, sha1hash);
			return array;
		}

		private void GenerateMasterSecret(byte[] pms)
		{
			LogHexDump("pre-master-secret", pms);
			// The 48-byte master secret goes into the ServerRandom field. TLS uses the labelled
			// PRF and SSL 3.0 the unlabelled form.
			pendingContext.ServerRandom = (pendingContext.IsTls10OrLater() ? DeriveTlsMasterSecret(pms) : DeriveSsl3MasterSecret(pms));
			LogHexDump("master-secret", pendingContext.ServerRandom);
			Log("Master Secret Key generated");
		}

		private byte[] DeriveTlsMasterSecret(byte[] pms)
		{
			byte[] label = TlsProtocolUtilities.MasterSecretLabel;
			byte[] cr = pendingContext.SessionId;
			LogHexDump("client-random", cr);
			byte[] sr = pendingContext.HandshakeMessages;
			LogHexDump("server-random", sr);
			// The seed is the label, the client random (SessionId) and the server random
			// (HandshakeMessages), in that order.
			byte[] s = TlsProtocolUtilities.ConcatenateThree(label, cr, sr);
			byte[] array = pendingContext.ComputePrf(pms, s, 48);
			return array;
		}

		private byte[] DeriveSsl3MasterSecret(byte[] pms)
		{
			byte[] cr = pendingContext.SessionId;
			LogHexDump("client-random", cr);
			byte[] sr = pendingContext.HandshakeMessages;
			LogHexDump("server-random", sr);
			byte[] s = TlsProtocolUtilities.Concatenate(cr, sr);
			byte[] array = pendingContext.ComputePrf(pms, s, 48);
			return array;
		}

		private byte[] HashInner(System.Security.Cryptography.HashAlgorithm digest, byte[] secret, byte[] label)
		{
			// Initialize resets the digest, so the same HashAlgorithm instance can serve both the
			// inner and the outer pass.
			digest.Initialize();
			digest.TransformBlock(secret, 0, secret.Length, secret, 0);
			digest.TransformFinalBlock(label, 0, label.Length);
			byte[] array = CryptoHelper.GetHashValue(digest);
			return array;
		}

		private byte[] HashOuter(System.Security.Cryptography.HashAlgorithm digest, byte[] secret, byte[] pad1, byte[] pad2)
		{
			digest.Initialize();
			digest.TransformBlock(secret, 0, secret.Length, secret, 0);
			digest.TransformBlock(pad1, 0, pad1.Length, pad1, 0);
			digest.TransformFinalBlock(pad2, 0, pad2.Length);
			byte[] array = CryptoHelper.GetHashValue(digest);
			return array;
		}

		private TlsSecurityContext CreateContext()
		{
			TlsSecurityContext context = new TlsSecurityContext();
			context.IsClient = isClient;
			// New contexts start at version 769 until negotiation sets the real one.
			context.Version = 769;
			context.LocalCertificate = localCertificate;
			// A renegotiation inherits the session id, peer certificate and master secret from the
			// active context. A fresh cached session overrides the session id and master secret
			// when reuse is on and its tag matches serverName.
			bool flag = (activeContext != null);
			if (flag)
			{
				context.ClientRandom = activeContext.ClientRandom;
				context.PeerCertificate = activeContext.PeerCertificate;
				context.ServerRandom = activeContext.ServerRandom;
			}
			flag = (cachedSession != null && cachedSession.IsFresh());
			if (flag)
			{
				flag = (reuseSessions && cachedSession.MatchesTag(serverName));
				if (flag)
				{
					context.ClientRandom = cachedSession.GetKey();
					context.ServerRandom = cachedSession.GetValue();
				}
			}
			ByteBuffer2 bb = new ByteBuffer2();
			// The 32-byte random is a four-byte value from ArrayUtils.J() divided by 1000,
			// followed by 28 random bytes. The client keeps it in SessionId and the server in
			// HandshakeMessages.
			bb.WriteLong32((long)(ArrayUtils.J() / 1000));
			bb.WriteBytes(CryptoHelper.GenerateRandomBytes(28));
			flag = isClient;
			if (flag)
			{
				context.SessionId = bb.ToArray();
			}
			else
			{
				context.HandshakeMessages = bb.ToArray();
			}
			return context;
		}

		private void GenerateKeys(TlsSecurityContext secParam)
		{
			byte[] pms = secParam.ServerRandom;
			CipherSuite cp = secParam.PrimaryState.transport;
			// The key block seed is the server random followed by the client random; SSL 3.0 uses
			// an empty label.
			byte[] label = (secParam.IsSsl3() ? SessionBase.EmptyBytes : TlsProtocolUtilities.KeyExpansionLabel);
			byte[] randoms = TlsProtocolUtilities.Concatenate(secParam.HandshakeMessages, secParam.SessionId);
			bool flag = cp.IsAead();
			if (flag)
			{
				// AEAD suites need two keys and two four-byte IVs. With a 16-byte key the block is
				// 2 × (16 + 4) = 40 bytes, split into client key, server key, client IV and server
				// IV.
				byte[] km = secParam.ComputePrfSecret(pms, label, randoms, 2 * (cp.KeySize() + 4));
				LogHexDump("Key Block", km);
				ByteBuffer2 nip = new ByteBuffer2(km);
				byte[] ckey = nip.ReadBytesExact(cp.KeySize());
				byte[] skey = nip.ReadBytesExact(cp.KeySize());
				byte[] civ = nip.ReadBytesExact(4);
				byte[] siv = nip.ReadBytesExact(4);
				secParam.SetClientKeys(ckey, SessionBase.EmptyBytes);
				secParam.SetServerKeys(skey, SessionBase.EmptyBytes);
				secParam.SetMacKeys(civ, siv);
				return;
			}
			// For other suites 256 bytes are derived and read in order: client and server MAC
			// keys, client and server keys, then the IVs. Export suites instead derive the final
			// keys with the write-key labels and the IVs from an empty secret, using the client
			// random followed by the server random.
			byte[] km2 = secParam.ComputePrfSecret(pms, label, randoms, 256);
			LogHexDump("Key Block", km2);
			ByteBuffer2 nip2 = new ByteBuffer2(km2);
			byte[] cmk = nip2.ReadBytesExact(cp.HashSize());
			LogHexDump("Client MAC Key", cmk);
			byte[] smk = nip2.ReadBytesExact(cp.HashSize());
			LogHexDump("Server MAC Key", smk);
			byte[] ckey2 = nip2.ReadBytesExact(cp.KeySize());
			byte[] skey2 = nip2.ReadBytesExact(cp.KeySize());
			flag = cp.IsExportCipher();
			byte[] civ2;
			byte[] siv2;
			if (flag)
			{
				randoms = TlsProtocolUtilities.Concatenate(secParam.SessionId, secParam.HandshakeMessages);
				ckey2 = secParam.ComputePrfSecret(ckey2, TlsProtocolUtilities.ClientWriteKeyLabel, randoms, cp.IvSize());
				skey2 = secParam.ComputePrfSecret(skey2, TlsProtocolUtilities.ServerWriteKeyLabel, randoms, cp.IvSize());
				nip2 = new ByteBuffer2(secParam.ComputePrfSecret(SessionBase.EmptyBytes, TlsProtocolUtilities.IvBlockLabel, randoms, 2 * cp.NonceLength()));
				civ2 = nip2.ReadBytesExact(cp.NonceLength());
				siv2 = nip2.ReadBytesExact(cp.NonceLength());
			}
			else
			{
				civ2 = nip2.ReadBytesExact(cp.NonceLength());
				siv2 = nip2.ReadBytesExact(cp.NonceLength());
			}
			LogHexDump("Client Encryption Key", ckey2);
			LogHexDump("Server Encryption Key", skey2);
			LogHexDump("Client IV", civ2);
			LogHexDump("server IV", siv2);
			secParam.SetIvs(cmk, smk);
			secParam.SetClientKeys(ckey2, civ2);
			secParam.SetServerKeys(skey2, siv2);
		}

		private bool IsVersionEnabled(short version)
		{
			bool flag = version == 768 && IsSsl3Enabled();
			bool result;
			if (flag)
			{
				result = true;
				return result;
			}
			flag = (version == 769 && IsTls10Enabled());
			if (flag)
			{
				result = true;
				return result;
			}
			flag = (version == 770 && IsTls11Enabled());
			if (flag)
			{
				result = true;
				return result;
			}
			flag = (version == 771 && IsTls12Enabled());
			if (flag)
			{
				result = true;
				return result;
			}
			// With TLS 1.3 enabled, 771 and any TLS 1.3 code are accepted even if the TLS 1.2 bits
			// are off, because 771 is also the TLS 1.3 legacy version.
			flag = IsTls13Enabled();
			if (flag)
			{
				result = (TlsSecurityContext.IsTls13Version(version) || version == 771);
				return result;
			}
			result = false;
			return result;
		}

		private bool VerifyPeerCertificate(CertificateInfo cc, NodeList cl)
		{
			uint status = TlsProtocolUtilities.ZeroValue;
			string message = "OK";
			// The method collects one status and one message, and later checks overwrite earlier
			// ones. When both the validity check and the chain check fail, only the chain message
			// is reported.
			int status2 = cc.tD();
			bool flag = (status2 != 0);
			if (flag)
			{
				message = "A required certificate is not within its validity period.";
				status = TlsProtocolUtilities.SecurityErrorCodeA;
			}
			string namcc = "";
			// Each received certificate goes through ByteUtils.W with "CERTIFICATE" and then
			// ByteUtils.wC, and the results are joined with CRLF. With more than one certificate,
			// this text, rather than the leaf alone, is given to the chain validator.
			for (int i = 0; i < cl.C(); i++)
			{
				byte[] RawCertData = (byte[])cl.f(i);
				flag = (namcc.Length > 0);
				if (flag)
				{
					namcc += "\r\n";
				}
				namcc += ByteUtils.wC(ByteUtils.W(RawCertData, "CERTIFICATE"));
			}
			try
			{
				CertificateChainProcessor certValidator = new CertificateChainProcessor();
				CertificateInfo intermediateCert = cc;
				flag = (cl.C() > 1 && namcc.Length > 0);
				if (flag)
				{
					intermediateCert = new CertificateInfo(9, namcc, "", cc.tt());
				}
				status2 = certValidator.VerifyChain(intermediateCert, trustStorePath);
				flag = (status2 != 0);
				if (flag)
				{
					status = TlsProtocolUtilities.SecurityErrorCodeB;
					message = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
				}
			}
			catch (Exception logex)
			{
				ReportError(280, "Error verifying certificate chain: " + logex);
				status = TlsProtocolUtilities.SecurityErrorCodeB;
				message = "The certification chain could not be verified.";
			}
			flag = isClient;
			if (flag)
			{
				// The client checks the server name against the certificate's names unless bit
				// 0x80000000 of options is set.
				flag = ((options & 2147483648L) == 0L && !TlsProtocolUtilities.MatchesCommonName(cc.tt(), serverName) && !TlsProtocolUtilities.MatchesSubjectAltName(cc.n(), serverName));
				if (flag)
				{
					status = 275u;
					message = "Server name does not match server certificate";
				}
				// For TLS 1.2 with signatureAlgorithms set, the certificate's signature algorithm
				// name must match one configured pair. An unrecognized name, or no match, throws
				// at once without asking the owner.
				flag = ByteUtils.wk(signatureAlgorithms) || !pendingContext.IsTls12() || cc == null || cc.tO() == null;
				if (!flag)
				{
					string algName = cc.tO().Trim();
					bool certVerified = true;
					flag = ByteUtils.S(algName, "sha1RSA");
					if (flag)
					{
						certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha1", "rsa");
					}
					else
					{
						flag = ByteUtils.S(algName, "DATA_STRUCTURE");
						if (flag)
						{
							certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha1", "dsa");
						}
						else
						{
							flag = ByteUtils.S(algName, "dsa-with-sha256");
							if (flag)
							{
								certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha256", "dsa");
							}
							else
							{
								flag = ByteUtils.S(algName, "RSA_MD5");
								if (flag)
								{
									certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "md5", "rsa");
								}
								else
								{
									flag = ByteUtils.S(algName, "RSA_MD5RSA");
									if (flag)
									{
										certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "md5", "rsa");
									}
									else
									{
										flag = ByteUtils.S(algName, "RSA_SHA1RSA");
										if (flag)
										{
											certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha1", "rsa");
										}
										else
										{
											flag = ByteUtils.S(algName, "RSA_SHA256RSA");
											if (flag)
											{
												certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha256", "rsa");
											}
											else
											{
												flag = ByteUtils.S(algName, "RSA_SHA384RSA");
												if (flag)
												{
													certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha384", "rsa");
												}
												else
												{
													flag = ByteUtils.S(algName, "RSA_SHA512RSA");
													if (flag)
													{
														certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha512", "rsa");
													}
													else
													{
														flag = ByteUtils.S(algName, "RSA_SHA224RSA");
														if (flag)
														{
															certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha224", "rsa");
														}
														else
														{
															flag = ByteUtils.S(algName, "ECDSA_SHA1");
															if (flag)
															{
																certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha1", "ecdsa");
															}
															else
															{
																flag = ByteUtils.S(algName, "ECDSA_SHA224");
																if (flag)
																{
																	certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha224", "ecdsa");
																}
																else
																{
																	flag = ByteUtils.S(algName, "ECDSA_SHA256");
																	if (flag)
																	{
																		certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha256", "ecdsa");
																	}
																	else
																	{
																		flag = ByteUtils.S(algName, "ECDSA_SHA384");
																		if (flag)
																		{
																			certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha384", "ecdsa");
																		}
																		else
																		{
																			flag = ByteUtils.S(algName, "ECDSA_SHA512");
																			if (flag)
																			{
																				certVerified = MatchesSignatureAlgorithm(signatureAlgorithms, "sha512", "ecdsa");
																			}
																			else
																			{
																				message = "Unrecognized server certificate signature algorithm (" + algName + ").";
																				Log(message);
																				throw new AuthException(280, message);
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					flag = !certVerified;
					if (flag)
					{
						message = "Unsupported certificate signature algorithm (" + algName + "). Supported signature algorithms: " + signatureAlgorithms;
						Log(message);
						throw new AuthException(280, message);
					}
				}
			}
			string target = isClient ? "Server" : "Client";
			// A nonzero status is logged and reported, and ConfirmCertificate then lets the owner
			// decide. A rejection sends alert 46 and throws, so when the method returns at all it
			// returns true.
			flag = (status != TlsProtocolUtilities.ZeroValue);
			if (flag)
			{
				string text = "Error verifying " + target;
				text = text + " certificate: " + ByteUtils.a((long)status, 4, true);
				text = text + " " + message;
				Log(text);
				ReportError(280, text);
			}
			bool ok = ConfirmCertificate(ByteUtils.wU(namcc), cc, status, message);
			flag = !ok;
			if (flag)
			{
				SendAlert(2, 46);
				Log(target + " certificate validation failed. Aborting connection...");
				throw new AuthException(280, target + " certificate validation failed. Connection aborted.");
			}
			return ok;
		}

		private void AppendMac(byte[] data, ByteBuffer2 bb, long seqnum, byte contentsType)
		{
			// The MAC uses the write state and covers the whole data.
			byte[] mac = ComputeMac(activeContext.SecondaryState, data, 0, data.Length, seqnum, contentsType);
			bb.WriteBytes(mac);
		}

		private byte[] ComputeMac(SequencedChannel writeState, byte[] plaintext, int plaintextStart, int plaintextLength, long seqnum, byte type)
		{
			byte[] array;
			bool flag = activeContext.IsTls10OrLater();
			if (flag)
			{
				array = ComputeTlsMac(writeState, plaintext, plaintextStart, plaintextLength, seqnum, type);
			}
			else
			{
				array = ComputeSsl3Mac(writeState, plaintext, plaintextStart, plaintextLength, seqnum, type);
			}
			return array;
		}

		private byte[] ComputeTlsMac(SequencedChannel writeState, byte[] plaintext, int plaintextStart, int plaintextLength, long seqnum, byte type)
		{
			// The MAC input is the 8-byte sequence number, the type, the version and a 2-byte
			// length (13 bytes), followed by the data, hashed by the suite's ComputeHash.
			ByteBuffer2 bb = new ByteBuffer2(13 + plaintextLength);
			bb.WriteInt64(seqnum);
			bb.WriteOctet(type);
			bb.WriteShort(activeContext.Version);
			bb.WriteInt16(plaintextLength);
			bb.WriteRange(plaintext, plaintextStart, plaintextLength);
			byte[] mac = writeState.transport.ComputeHash(bb.ToArray());
			return mac;
		}

		private byte[] ComputeSsl3Mac(SequencedChannel writeState, byte[] plaintext, int plaintextStart, int plaintextLength, long seqnum, byte type)
		{
			CipherSuite cipherParam = writeState.transport;
			byte[] secretKey = cipherParam.GetMacKey();
			byte[] iv = cipherParam.GetInnerPad();
			// The SSL 3.0 MAC hashes the key, inner pad, sequence number, type, length and data,
			// then hashes the key, outer pad and that inner result. Unlike TLS, it has no version
			// field.
			ByteBuffer2 bb = new ByteBuffer2(secretKey.Length + 8 + 1 + 2 + plaintextLength + iv.Length);
			bb.WriteBytes(secretKey);
			bb.WriteBytes(iv);
			bb.WriteInt64(seqnum);
			bb.WriteOctet(type);
			bb.WriteInt16(plaintextLength);
			bb.WriteRange(plaintext, plaintextStart, plaintextLength);
			string hashAlg = cipherParam.GetHashName();
			byte[] chmac = Hash(hashAlg, bb.ToArray());
			byte[] htmp = TlsProtocolUtilities.ConcatenateThree(secretKey, cipherParam.GetOuterPad(), chmac);
			byte[] hmac = Hash(hashAlg, htmp);
			return hmac;
		}

		private static byte[] Hash(string hashAlg, byte[] cbuf)
		{
			byte[] mac = System.Security.Cryptography.HashAlgorithm.Create(hashAlg).ComputeHash(cbuf);
			return mac;
		}

		private void VerifyKeyExchangeSignature(byte[] hsMessages, ByteBuffer2 bb, string hashAlgName)
		{
			// The signed data is the client random, the server random and the parameters. On a bad
			// signature, a level-1 alert with description 40 is sent before throwing.
			byte[] hash = TlsProtocolUtilities.ConcatenateThree(pendingContext.SessionId, pendingContext.HandshakeMessages, hsMessages);
			System.Security.Cryptography.HashAlgorithm hashAlg = CreateHash(hashAlgName);
			hash = hashAlg.ComputeHash(hash);
			byte[] signature = bb.ReadBytesExact(bb.ReadInt16());
			bool flag = !pendingContext.VerifySignature(hash, signature, hashAlgName);
			if (flag)
			{
				SendAlert(1, 40);
				throw new AuthException(276, "Failed to verify key exchange signature");
			}
		}

		private byte[] SignKeyExchange(byte[] tbs, string hashAlgName)
		{
			// Signs the same layout of client random, server random and parameters that
			// VerifyKeyExchangeSignature checks.
			byte[] hash = TlsProtocolUtilities.ConcatenateThree(pendingContext.SessionId, pendingContext.HandshakeMessages, tbs);
			hash = CreateHash(hashAlgName).ComputeHash(hash);
			byte[] result = pendingContext.SignHash(hash);
			return result;
		}

		private byte[] CreateSessionId()
		{
			byte[] array = CryptoHelper.GenerateRandomBytes(32);
			return array;
		}

		private void Clear(byte[] pms)
		{
			// Zeroes the array in place, so the caller's premaster secret is wiped.
			int i = 0;
			while (i < pms.Length)
			{
				pms[i] = 0;
				i++;
			}
		}

		private void CacheSession(CacheEntry5 cc)
		{
			bool flag = (sessionCache != null);
			if (flag)
			{
				sessionCache.Add(cc);
			}
		}

		private CacheEntry5 LookupSession(byte[] id)
		{
			CacheEntry5 result;
			bool flag = (sessionCache != null);
			if (flag)
			{
				result = sessionCache.Get(id);
				return result;
			}
			result = null;
			return result;
		}

		private short GetHighestVersion()
		{
			// TLS 1.3 also yields 771, the version used for hello and record headers. When nothing
			// is enabled, the method throws.
			bool flag = IsTls12Enabled() || IsTls13Enabled();
			short result;
			if (flag)
			{
				result = 771;
				return result;
			}
			flag = IsTls11Enabled();
			if (flag)
			{
				result = 770;
				return result;
			}
			flag = IsTls10Enabled();
			if (flag)
			{
				result = 769;
				return result;
			}
			flag = IsSsl3Enabled();
			if (flag)
			{
				result = 768;
				return result;
			}
			throw new AuthException(278, "No supported protocol versions enabled");
		}

		private short NegotiateVersion(short report_version)
		{
			// Caps the client's version at 771, then steps down while all higher versions are
			// disabled. For example, 771 offered with only TLS 1.0 enabled becomes 770, then 769,
			// where it stays. Ending at 768 with SSL 3.0 disabled is fatal, with alert 40.
			bool flag = report_version < 768;
			if (flag)
			{
				throw new AuthException(278, "SSL 2.0 not supported");
			}
			short report_version2;
			flag = (report_version > 771);
			if (flag)
			{
				report_version2 = 771;
			}
			else
			{
				report_version2 = report_version;
			}
			flag = (report_version2 > 770 && !IsTls12Enabled() && !IsTls13Enabled());
			short report_version3;
			if (flag)
			{
				report_version3 = 770;
			}
			else
			{
				report_version3 = report_version2;
			}
			flag = (report_version3 > 769 && !IsTls11Enabled() && !IsTls12Enabled() && !IsTls13Enabled());
			short report_version4;
			if (flag)
			{
				report_version4 = 769;
			}
			else
			{
				report_version4 = report_version3;
			}
			flag = (report_version4 > 768 && !IsTls10Enabled() && !IsTls11Enabled() && !IsTls12Enabled() && !IsTls13Enabled());
			short report_version5;
			if (flag)
			{
				report_version5 = 768;
			}
			else
			{
				report_version5 = report_version4;
			}
			flag = (report_version5 == 768 && !IsSsl3Enabled());
			if (flag)
			{
				SendAlert(2, 40);
				throw new AuthException(276, "Client wants SSL3 protocol and it's disabled, or both SSL3 and TLS1 are disabled");
			}
			short client_version = report_version5;
			return client_version;
		}

		internal static bool IsIpAddress(string hostname)
		{
			bool result;
			// Returns false for null, empty, or text that parses as an IP address, and true for
			// anything else; BuildClientExtensions sends server_name only when this returns true.
			bool flag = (hostname == null || hostname.Length == 0);
			if (flag)
			{
				result = false;
				return result;
			}
			try
			{
				System.Net.IPAddress.Parse(hostname);
				result = false;
				return result;
			}
			catch
			{
			}
			result = true;
			return result;
		}

		internal static byte[] ParseHashSignaturePairs(string algorithmIDList)
		{
			// Turns hash-signature pairs into two bytes each. Hashes: none 0, md5 1, sha1 2,
			// sha224 3, sha256 4, sha384 5, sha512 6, all 255. Signatures: anonymous 0, rsa 1, dsa
			// 2, ecdsa 3, all 255. A pair with an unknown half is dropped, so
			// "sha256-rsa,sha1-dsa" gives 4, 1, 2, 2.
			string[] array = ByteUtils.I(algorithmIDList, ",", true, true);
			ByteBuilder x = new ByteBuilder();
			for (int i = 0; i < array.Length; i++)
			{
				string[] array2 = ByteUtils.I(array[i], "-", true, true);
				bool flag = (array2.Length == 2);
				if (flag)
				{
					int hashAlgId = -1;
					int sigAlgId = -1;
					string text = array2[0].Trim().ToLower();
					string text2 = array2[1].Trim().ToLower();
					flag = text.Equals("none");
					if (flag)
					{
						hashAlgId = 0;
					}
					else
					{
						flag = text.Equals("md5");
						if (flag)
						{
							hashAlgId = 1;
						}
						else
						{
							flag = text.Equals("sha1");
							if (flag)
							{
								hashAlgId = 2;
							}
							else
							{
								flag = text.Equals("sha224");
								if (flag)
								{
									hashAlgId = 3;
								}
								else
								{
									flag = text.Equals("sha256");
									if (flag)
									{
										hashAlgId = 4;
									}
									else
									{
										flag = text.Equals("sha384");
										if (flag)
										{
											hashAlgId = 5;
										}
										else
										{
											flag = text.Equals("sha512");
											if (flag)
											{
												hashAlgId = 6;
											}
											else
											{
												flag = text.Equals("all");
												if (flag)
												{
													hashAlgId = 255;
												}
											}
										}
									}
								}
							}
						}
					}
					flag = text2.Equals("anonymous");
					if (flag)
					{
						sigAlgId = 0;
					}
					else
					{
						flag = text2.Equals("rsa");
						if (flag)
						{
							sigAlgId = 1;
						}
						else
						{
							flag = text2.Equals("dsa");
							if (flag)
							{
								sigAlgId = 2;
							}
							else
							{
								flag = text2.Equals("ecdsa");
								if (flag)
								{
									sigAlgId = 3;
								}
								else
								{
									flag = text2.Equals("all");
									if (flag)
									{
										sigAlgId = 255;
									}
								}
							}
						}
					}
					flag = (hashAlgId >= 0 && sigAlgId >= 0);
					if (flag)
					{
						x.AppendBytes(new byte[]
						{
							(byte)hashAlgId,
							(byte)sigAlgId
						});
					}
				}
			}
			return x.ToArray();
		}

		internal static bool MatchesSignatureAlgorithm(string algorithmIDList, string neededHash, string neededSig)
		{
			// The hash and signature halves are searched independently across entries, and "all"
			// matches either half. For "sha256-rsa,sha1-ecdsa" with sha1 and rsa needed, the hash
			// matches the second entry and the signature the first, so the result is true.
			string[] array = ByteUtils.I(algorithmIDList, ",", true, true);
			bool foundhash = false;
			bool foundsig = false;
			for (int i = 0; i < array.Length; i++)
			{
				string[] array2 = ByteUtils.I(array[i], "-", true, true);
				bool flag = (array2.Length == 2);
				if (flag)
				{
					string cat = array2[0].Trim().ToLower();
					string abb = array2[1].Trim().ToLower();
					flag = !foundhash;
					if (flag)
					{
						flag = (cat.Equals("none") && cat.Equals(neededHash));
						if (flag)
						{
							foundhash = true;
						}
						else
						{
							flag = (cat.Equals("md5") && cat.Equals(neededHash));
							if (flag)
							{
								foundhash = true;
							}
							else
							{
								flag = (cat.Equals("sha1") && cat.Equals(neededHash));
								if (flag)
								{
									foundhash = true;
								}
								else
								{
									flag = (cat.Equals("sha224") && cat.Equals(neededHash));
									if (flag)
									{
										foundhash = true;
									}
									else
									{
										flag = (cat.Equals("sha256") && cat.Equals(neededHash));
										if (flag)
										{
											foundhash = true;
										}
										else
										{
											flag = (cat.Equals("sha384") && cat.Equals(neededHash));
											if (flag)
											{
												foundhash = true;
											}
											else
											{
												flag = (cat.Equals("sha512") && cat.Equals(neededHash));
												if (flag)
												{
													foundhash = true;
												}
												else
												{
													flag = cat.Equals("all");
													if (flag)
													{
														foundhash = true;
													}
												}
											}
										}
									}
								}
							}
						}
					}
					flag = !foundsig;
					if (flag)
					{
						flag = (abb.Equals("anonymous") && abb.Equals(neededSig));
						if (flag)
						{
							foundsig = true;
						}
						else
						{
							flag = (abb.Equals("rsa") && abb.Equals(neededSig));
							if (flag)
							{
								foundsig = true;
							}
							else
							{
								flag = (abb.Equals("dsa") && abb.Equals(neededSig));
								if (flag)
								{
									foundsig = true;
								}
								else
								{
									flag = (abb.Equals("ecdsa") && abb.Equals(neededSig));
									if (flag)
									{
										foundsig = true;
									}
									else
									{
										flag = abb.Equals("all");
										if (flag)
										{
											foundsig = true;
										}
									}
								}
							}
						}
					}
					flag = (foundhash && foundsig);
					if (flag)
					{
						break;
					}
				}
			}
			return foundhash && foundsig;
		}

		internal static string DescribeCipherSuites(int[] cipher_suites)
		{
			// Produces the log text, with one suite name per line.
			SpecWriter ax = new SpecWriter();
			ax.wb("Cipher Suites:\r\n    ");
			for (int i = 0; i < cipher_suites.Length; i++)
			{
				bool flag = (i > 0);
				if (flag)
				{
					ax.wb(";\r\n    ");
				}
				ax.wb(CipherSuite.LookupName(cipher_suites[i]));
			}
			string result = ax.P();
			return result;
		}

		internal static string DescribeProtocolVersion(int protocol_version)
		{
			SpecWriter ax = new SpecWriter();
			ax.wb("Selected TLS Version: ");
			switch (protocol_version)
			{
			case 768:
				ax.wb("SSL3.0");
				break;
			case 769:
				ax.wb("TLS1.0");
				break;
			case 770:
				ax.wb("TLS1.1");
				break;
			case 771:
				ax.wb("TLS1.2");
				break;
			default:
				// Codes other than 768 to 771 are named TLS1.3 when IsTls13Version accepts them,
				// and are otherwise shown as numbers.
				bool flag = (TlsSecurityContext.IsTls13Version((short)(protocol_version & 65535)));
				if (flag)
				{
					ax.wb("TLS1.3");
				}
				else
				{
					ax.wb("Unknown (" + protocol_version + ")");
				}
				break;
			}
			string result = ax.P();
			return result;
		}

		internal string DescribeEnabledVersions()
		{
			SpecWriter ax = new SpecWriter();
			ax.wb("Enabling TLS versions: ");
			bool flag = IsTls13Enabled();
			if (flag)
			{
				ax.wb("TLS1.3 ");
			}
			flag = IsTls12Enabled();
			if (flag)
			{
				ax.wb("TLS1.2 ");
			}
			flag = IsTls11Enabled();
			if (flag)
			{
				ax.wb("TLS1.1 ");
			}
			flag = IsTls10Enabled();
			if (flag)
			{
				ax.wb("TLS1.0 ");
			}
			flag = IsSsl3Enabled();
			if (flag)
			{
				ax.wb("SSL3.0");
			}
			string result = ax.P();
			return result;
		}

		internal void LogDebug(string text)
		{
			// Debug lines, prefixed with ==, appear only while debugLogging is true.
			bool flag = !debugLogging;
			if (!flag)
			{
				Log("==" + text);
			}
		}

		internal void LogHexDump(string heading, byte[] data)
		{
			bool flag = !debugLogging;
			if (!flag)
			{
				// Each line shows 16 bytes in hex followed by their characters, with '.' for bytes
				// outside 32 to 126. A short last line is padded with three spaces per missing
				// byte so its text column lines up.
				heading = "==" + heading + "==(" + data.Length + " bytes)\r\n";
				string text = "0123456789ABCDEF";
				string text2 = "";
				for (int i = 0; i < data.Length; i++)
				{
					heading = heading + text[(int)((data[i] & 255) >> 4)] + text[(int)(data[i] & 15)] + " ";
					flag = (data[i] < 32 || data[i] > 126);
					if (flag)
					{
						text2 += '.';
					}
					else
					{
						text2 += (char)data[i];
					}
					flag = ((i + 1) % 16 == 0);
					if (flag)
					{
						heading = heading + "    " + text2 + "\r\n";
						text2 = "";
					}
				}
				flag = (text2.Length > 0);
				if (flag)
				{
					for (int i = 0; i < 16 - text2.Length; i++)
					{
						heading += "   ";
					}
					heading = heading + "    " + text2;
				}
				Log(heading);
			}
		}

		public static bool IsSecpCurve(int oid)
		{
			// Groups 23, 24 and 25 go through the EC agreement; every other group uses the
			// finite-field one.
			bool result = oid == 23 || oid == 24 || oid == 25;
			return result;
		}

		/// <summary>
		/// Holds one entry, 0, which both client and server write as the only ec_point_formats
		/// value.
		/// </summary>
		public static int[] ecPointFormats = new int[1];
		private static long DefaultLimit = 1073741824L;
		private bool isClient = true;
		private object writeLock = new object();
		private object readLock = new object();
		private byte[] pendingInput = null;
		private TlsSecurityContext activeContext = null;
		private TlsSecurityContext pendingContext = null;
		/// <summary>
		/// Handshake position: 0 client awaiting ServerHello, 1 client after a pre-1.3 ServerHello,
		/// 2 server awaiting ClientHello, 3 after CertificateRequest, 4 after the peer's
		/// Certificate, 8 awaiting key exchange, CertificateVerify or Finished, 10 completed, 20
		/// closed, 30 and 31 TLS 1.3 client after ServerHello and after EncryptedExtensions.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// Transcript of handshake bytes that is hashed for keys, CertificateVerify and Finished;
		/// set to null after completion.
		/// </summary>
		private ByteBuffer2 handshakeMessages = null;
		private bool requireClientCertificate = false;
		private CertificateInfo localCertificate = null;
		private CacheEntry5 cachedSession = null;
		private bool reuseSessions = true;
		private bool closed = false;
		private bool resumingSession = false;
		private EntryCache sessionCache = null;
		private int protocolFlags = 65535;
		private string serverName = null;
		/// <summary>
		/// Non-null only between BeginBuffering and EndBuffering.
		/// </summary>
		private ByteBuffer2 outputBuffer = null;
		private string cipherSuiteFilter = "*";
		/// <summary>
		/// Decrypted application bytes that the transport has not accepted yet.
		/// </summary>
		private byte[] pendingAppData = null;
		/// <summary>
		/// The start of a handshake message whose rest is expected in the next record.
		/// </summary>
		private byte[] partialHandshake = null;
		private int options = 0;
		private bool allowRenegotiation = true;
		private string signatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
		private string applicationProtocols = "";
		private string negotiatedProtocol = "";
		private bool allowWeakDhKeys = false;
		private int dhKeySize = 1024;
		private string ecGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
		private bool debugLogging = false;
		/// <summary>
		/// Set once a version is chosen; it changes record header versions, the encryption layout
		/// and message formats throughout.
		/// </summary>
		private bool isTls13 = false;
		/// <summary>
		/// offeredVersions and offeredCipherSuites record the last ClientHello, so
		/// ProcessServerHello can refuse anything that was not offered.
		/// </summary>
		private NodeList offeredVersions = new NodeList();
		private NodeList offeredCipherSuites = new NodeList();
		private string signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
		private string supportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
		private string keyShareGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
		/// <summary>
		/// Key agreements created for the ClientHello key shares, searched by group when the
		/// ServerHello arrives.
		/// </summary>
		private NodeList keyShares = new NodeList();
		private NodeList offeredGroups = new NodeList();
		private long limitStart = 0L;
		private long limit = DefaultLimit;
		private string trustStorePath = "";
		/// <summary>
		/// Set only when a ProxiedSocketClient owner is notified in CompleteHandshake, and null on
		/// success.
		/// </summary>
		protected internal AuthException lastError = null;
		private IChunkReader transport = null;
		private IClientEvents owner = null;

		/// <summary>
		/// Callback target for DistinguishedNameEncoder. VerifyChain returns the status the encoder
		/// reports through the six-argument Relay, and GetTrustedSubjects collects the subject
		/// names reported through the five-argument Relay.
		/// </summary>
		private sealed class CertificateChainProcessor : IRequestBody
		{
			public int VerifyChain(CertificateInfo certificate, string trustName)
			{
				DistinguishedNameEncoder encoder = new DistinguishedNameEncoder(this, this, true);
				encoder.W(trustName);
				encoder.h(certificate);
				encoder.pt();
				int result = chainStatus;
				return result;
			}

			public NodeList GetTrustedSubjects()
			{
				// The subject table is built once per instance; later calls list the same encoded
				// names.
				bool flag = subjects == null;
				if (flag)
				{
					InitializeOids();
					DistinguishedNameEncoder encoder = new DistinguishedNameEncoder(this, this);
					subjects = new Hashtable();
					encoder.N = true;
					encoder.y(ByteUtils.wU("Root"));
					encoder.I(1);
					encoder.pS();
					encoder.I();
					encoder.y(ByteUtils.wU("Root"));
					encoder.I(0);
				}
				NodeList list = new NodeList();
				IEnumerator enumerator = HashtableUtils.V(subjects);
				while (enumerator.MoveNext())
				{
					list.Add(HashtableUtils.I((IDictionary)subjects, enumerator.Current));
				}
				return list;
			}

			public void Relay(byte[] subjectName, string rdn_attribute, string hash, string sig, int exp, int idx)
			{
				// The last status reported wins. VerifyChain returns it, and its caller treats 0
				// as success.
				chainStatus = exp;
			}

			public void Relay(byte[] subjectName, string subject, string hash, string sig, bool isSubCa)
			{
				// Each subject string is encoded only once; duplicates are ignored.
				bool flag2 = subjects.ContainsKey(subject);
				if (!flag2)
				{
					HashtableUtils.E(subjects, subject, EncodeDistinguishedName(subject));
				}
			}

			public void Relay(int param0, string param1)
			{
			}

			public void Relay(string param0, int param1, string param2, int param3)
			{
			}

			public void Relay(string param0)
			{
			}

			/// <summary>
			/// Parses KEY=value, KEY=value text into a DER Name. Spaces are dropped from keys, and
			/// double quotes allow commas inside a value. Each attribute is emitted at a comma or
			/// at the last character, as a SET (tag 49) inside the outer SEQUENCE (tag 48). For
			/// example, CN=a,O=b gives two SETs.
			/// </summary>
			private byte[] EncodeDistinguishedName(string name)
			{
				Asn1Stream sequence = new Asn1Stream();
				SpecWriter keyWriter = new SpecWriter();
				SpecWriter valueWriter = new SpecWriter();
				bool readingKey = true;
				bool inQuotes = false;
				bool emit = false;
				for (int i = 0; i < name.Length; i++)
				{
					char c = name[i];
					bool flag3 = readingKey;
					if (flag3)
					{
						flag3 = (c == '=');
						if (flag3)
						{
							readingKey = false;
						}
						else
						{
							flag3 = (c != ' ');
							if (flag3)
							{
								keyWriter.wb(c);
							}
						}
					}
					else
					{
						flag3 = inQuotes;
						if (flag3)
						{
							flag3 = (c == '"');
							if (flag3)
							{
								inQuotes = false;
							}
							else
							{
								valueWriter.wb(c);
							}
						}
						else
						{
							flag3 = (c == '"');
							if (flag3)
							{
								inQuotes = true;
							}
							else
							{
								flag3 = (c == ',');
								if (flag3)
								{
									readingKey = true;
									emit = true;
								}
								else
								{
									valueWriter.wb(c);
								}
							}
						}
						flag3 = (i == name.Length - 1);
						if (flag3)
						{
							emit = true;
						}
						flag3 = emit;
						if (flag3)
						{
							Asn1Stream attribute = EncodeAttribute(keyWriter.P(), valueWriter.P());
							Asn1Stream set = WrapSet(attribute);
							sequence.WriteElement(set);
							valueWriter.q(0);
							keyWriter.q(0);
							emit = false;
						}
					}
				}
				sequence.SetTagValue(48);
				byte[] result = sequence.GetEncodedBytes();
				return result;
			}

			private Asn1Stream WrapSet(Asn1Stream x)
			{
				Asn1Stream set = new Asn1Stream();
				set.SetTagValue(49);
				set.WriteElement(x);
				Asn1Stream result = set;
				return result;
			}

			private Asn1Stream EncodeAttribute(string key, string value)
			{
				Asn1Stream attribute = new Asn1Stream();
				string text = LookupOid(key);
				attribute.WriteOidText(text, 6);
				// The value's string tag depends on the OID, as chosen by GetStringTag.
				attribute.WriteTagged(ByteUtils.wD(value), GetStringTag(text));
				attribute.BeginSequence();
				Asn1Stream result = attribute;
				return result;
			}

			private string LookupOid(string attributeName)
			{
				// Names that are not in the table are used as given, so a dotted OID can be
				// written directly.
				string text = (string)HashtableUtils.I((IDictionary)oidNames, attributeName);
				bool flag = text == null;
				if (flag)
				{
					text = attributeName;
				}
				string result = text;
				return result;
			}

			private int GetStringTag(string oid)
			{
				// 19 is PrintableString, used for country, serial number and 1.2.840.113549.1.9.8.
				// 22 is IA5String, used for e-mail, DC, 0.9.2342.19200300.100.1.3 and unstructured
				// name. Everything else is UTF8String (12).
				bool flag = oid.Equals("2.5.4.6") || oid.Equals("2.5.4.5") || oid.Equals("1.2.840.113549.1.9.8");
				int result;
				if (flag)
				{
					result = 19;
				}
				else
				{
					flag = (oid.Equals("1.2.840.113549.1.9.1") || oid.Equals("0.9.2342.19200300.100.1.25") || oid.Equals("0.9.2342.19200300.100.1.3") || oid.Equals("1.2.840.113549.1.9.2"));
					if (flag)
					{
						result = 22;
					}
					else
					{
						result = 12;
					}
				}
				return result;
			}

			private void InitializeOids()
			{
				// Maps the short attribute names accepted in subject strings to their OIDs.
				oidNames = new Hashtable();
				HashtableUtils.E(oidNames, "E", "1.2.840.113549.1.9.1");
				HashtableUtils.E(oidNames, "DC", "0.9.2342.19200300.100.1.25");
				HashtableUtils.E(oidNames, "CN", "2.5.4.3");
				HashtableUtils.E(oidNames, "C", "2.5.4.6");
				HashtableUtils.E(oidNames, "L", "2.5.4.7");
				HashtableUtils.E(oidNames, "S", "2.5.4.8");
				HashtableUtils.E(oidNames, "STREET", "2.5.4.9");
				HashtableUtils.E(oidNames, "O", "2.5.4.10");
				HashtableUtils.E(oidNames, "OU", "2.5.4.11");
				HashtableUtils.E(oidNames, "T", "2.5.4.12");
				HashtableUtils.E(oidNames, "PostalCode", "2.5.4.17");
				HashtableUtils.E(oidNames, "SERIALNUMBER", "2.5.4.5");
				HashtableUtils.E(oidNames, "UNSTRUCTUREDNAME", "1.2.840.113549.1.9.2");
				HashtableUtils.E(oidNames, "UNSTRUCTUREDADDRESS", "1.2.840.113549.1.9.2");
			}

			private Hashtable oidNames;

			private int chainStatus = 0;

			private Hashtable subjects = null;
		}
	}
}
