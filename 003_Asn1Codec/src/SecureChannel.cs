/*
 * Runs a TLS session over a byte stream through Windows Schannel. Setters store options in the
 * shared session record. Shutdown attaches the stream, gets or reuses a credential handle and,
 * when session.v is set, starts the handshake. Incoming bytes go through WriteData and
 * ProcessIncoming into receiveBuffer, where ContinueHandshake or DecryptIncoming process them.
 * Plaintext is handed to the stream through ReceiveDirect or read through ReadPending. Outgoing
 * data goes through WriteRecord, which encrypts it once session.y is set. receiveBuffer,
 * bufferedLength and the session flags are shared by all these paths, with sendLock and
 * receiveLock guarding the two directions.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Threading;
using System.Security.Cryptography;

using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Runtime;
using nsoftware.Sys.Internal.Public;
namespace Asn1Codec {
	/// <summary>
	/// Windows Schannel multiprotocol SSL/TLS provider (internal).
	/// </summary>

	internal sealed class SecureChannel: CodecBase, IStreamAdapter
	{


		/// <summary>
		/// Set in the static constructor from the OS version; DecryptIncoming checks it to treat an
		/// empty decrypted record that starts with byte 0x15 as the end of the session.
		/// </summary>
		public static bool IsWindowsXp = false;
		/// <summary>
		/// Set in the static constructor; when false, StartHandshake drops the ALPN bytes and logs
		/// a warning instead of sending them.
		/// </summary>
		public static bool SupportsAlpn = false;


		/// <summary>
		/// Set by DecryptIncoming when the peer asks to renegotiate and session.W allows it.
		/// ProcessIncoming consumes it and puts the session back into handshake mode.
		/// </summary>
		private bool renegotiationPending;
		/// <summary>
		/// Assigned only by SetRenegotiable. It is part of the credential settings, and when
		/// ContinueHandshake runs in the server role it adds a request bit and forces the peer
		/// certificate check.
		/// </summary>
		private bool requireClientCertificate;
		private bool credentialFlag;
		private int credentialMode;


		/// <summary>
		/// Passed unchanged to KeyInfoBuilder.VerifyChainPolicy in VerifyCertificateChain.
		/// </summary>
		private int chainPolicyFlags;
		/// <summary>
		/// Number of bytes held at the start of receiveBuffer. While decryption is active, the
		/// first session.t bytes of these are plaintext and the rest are still-encrypted input.
		/// </summary>
		private int bufferedLength;
		/// <summary>
		/// Largest plaintext chunk WriteRecord encrypts at once, read by LoadStreamSizes after the
		/// handshake.
		/// </summary>
		private int maxMessageSize;
		/// <summary>
		/// Trailer size from LoadStreamSizes; it is passed to the encrypt call and used to size the
		/// send buffer.
		/// </summary>
		private int trailerSize;

		private byte[] receiveBuffer;


		private object sendLock;
		private object receiveLock;

		private Certificate certificate;

		/// <summary>
		/// Passed as the verify flags when this side acts as server and checks the client's
		/// certificate.
		/// </summary>
		private const int AuthTypeClient = 1;

		/// <summary>
		/// Passed as the verify flags when this side acts as client and checks the server's
		/// certificate.
		/// </summary>
		private const int AuthTypeServer = 2;
		private PgpVerifier.SessionContext session;

		static SecureChannel()
		{
			IsWindowsXp = false;
			SupportsAlpn = false;
			// The OS version is read once for the whole process, before any channel is built.
			ICloneable osVersion = ComboSelectedItemGetter.O<OperatingSystem>(NotationPacket.Y(147, 190), 'ǿ', 462);
			// True only when the two values read from the version object are 5 and 1.
			IsWindowsXp = ((SafeBagSequence.v<Version>(osVersion as Version, 976, 1023) == 5) && (CallbackSink.v<Version>((Version) osVersion, 323, 307) == 1));
			try
			{
				// The result packs two numbers: the high 16 bits are compared as the major part
				// and the low 16 bits as the minor part.
				int num = TarArchive.ResolveKey('ǈ', 461);
				int num2 = num & 65535;
				int num3 = num >> 16;
				// For example, 0x00060003 gives major 6 and minor 3, which is true. 0x00060002
				// gives false, and 0x000A0000 gives true because 10 > 6. If the lookup throws, the
				// catch leaves the flag false.
				SupportsAlpn = (num3 > 6) || ((num3 == 6) && (num2 >= 3));
			}
			catch (Exception)
			{
			}
		}


		/// <summary>
		/// Releases the security context if the channel is dropped without cleanup. Errors are
		/// swallowed because a finalizer must not throw.
		/// </summary>
		~SecureChannel()
		{
			try
			{
				this.DeleteContext();
			}
			catch
			{
			}
		}




		public void SetAllowedHost(string configurationString)
		{
			// Stored in session.p, which is part of the settings that decide whether a cached
			// credential handle in Shutdown can be reused.
			this.session.p = configurationString;
		}

		public void SetHostNameFilter(string configurationString)
		{
			// session.c is the target name passed when client tokens are built, and it is the
			// server name checked by VerifyCertificateChain.
			this.session.c = configurationString;
		}



		public void SetRenegotiable(bool value)
		{
			// The stored field is requireClientCertificate, not a renegotiation setting.
			this.requireClientCertificate = value;
		}

		public void SetCertificate(Certificate listenerId)
		{
			this.certificate = listenerId;
		}

		public object GetSessionObject()
		{
			// Returns the credential handle so it can be handed to another channel through
			// SetSessionObject and reused when session.D is set.
			return this.session.b;
		}

		public void SetSessionObject(object sessionObject)
		{
			// The cast means any object that is not a SecureHandle throws InvalidCastException;
			// null is accepted and makes Shutdown acquire new credentials.
			this.session.b = (SecureHandle) sessionObject;
		}




		public void SetRecordLimit(int minimumProtocol)
		{
			// session.k is the first credential argument and also the protocol mask that
			// DescribeEnabledProtocols prints after new credentials are acquired.
			this.session.k = minimumProtocol;
			return;
		}





		public void SetSessionCache(EntryCache cert)
		{



		}




		public void SetLogger(IFileSink ssl)
		{
			// Most paths call session.h without a null check, so a logger is expected before
			// Shutdown runs.
			this.session.h = (IFileSink) ssl;
		}




		public void SetSessionResume(bool value)
		{
			// When false, Shutdown always disposes the stored credential handle and acquires a new
			// one.
			this.session.D = value;
		}




		public void SetRenegotiation(bool value)
		{
			// When true, VerifyCertificateChain collects PEM for every element of every chain
			// instead of only the peer certificate.
			this.session.s = value;
		}

		public void SetTrustPolicy(bool value)
		{
			// session.W decides whether a peer renegotiation request is honoured and whether a
			// decrypt error aborts the connection before throwing.
			this.session.W = value;
		}




		public object GetEmptyState()
		{
			// Returns the security context handle; it stays null until StartHandshake or
			// ContinueHandshake fills it and again after DeleteContext.
			return (object) this.session.A;
		}




		public void SetHostName(string eomString)
		{
			// session.q is a comma-separated list that BuildAlpnExtension turns into the extension
			// sent in StartHandshake.
			this.session.q = (string) eomString;
		}




		public string IsFlagSet()
		{
			// Returns the comma-joined list that ParseServerHello collects from the server's
			// hello.
			return (string) this.session.f;
		}



		/// <summary>
		/// Despite its name, this prepares a fresh session: it attaches the stream, allocates a 64
		/// KiB receive buffer, clears all state flags and sets session.N so incoming data is
		/// treated as handshake data. It must run before WriteData or WriteRecord.
		/// </summary>
		public void Shutdown(IByteStream stream)
		{
			SecureChannel channel = this;
			object obj3 = stream;
			channel.session.L = obj3 as IByteStream;
			this.receiveBuffer = new byte[0x10000];
			bufferedLength = 0;
			session.t = 0;
			SecureChannel channel2 = this;
			bool flag = false;
			channel2.session.m = flag;
			SecureChannel channel3 = this;
			SecureChannel channel4 = this;
			bool flag3 = false;
			bool flag2 = flag3;
			channel4.session.y = flag2;
			bool flag4 = flag3;
			channel3.session.X = flag4;
			SecureChannel channel5 = this;
			IComparable<string> comparable = "";
			channel5.session.f = comparable as string;
			SecureChannel channel6 = this;
			bool flag5 = true;
			channel6.session.N = flag5;
			try
			{
				IntPtr hSslContext = (certificate == null) ? IntPtr.Zero : certificate.JS();
				// A cached handle is kept only if session resume is on and MatchesState finds the
				// same settings it was configured with. A handle that does not match is disposed
				// so a new one is built below.
				if ((session.D && (session.b != null)) && !session.b.MatchesState(session.k, session.v, requireClientCertificate, credentialFlag, credentialMode, session.p, session.i, hSslContext))
				{
					session.b.Dispose();
					session.b = null;
				}
				if (!(session.D && (session.b != null)))
				{
					try
					{
						object obj6 = null;
						if (session.b != null)
						{
							session.b.Dispose();
							session.b = null;
						}
						// Failure to acquire credentials raises NSSystemException, which is
						// rewrapped as PgpException with code 273 and the extracted message.
						obj6 = TlsServer.AcquireCredentials<string, SecHandle, string>(session.k, session.v, requireClientCertificate, credentialFlag, credentialMode, session.p, session.i, hSslContext, null, 839, 802);
						session.b = new SecureHandle((SecHandle) obj6);
						session.b.Configure(session.k, session.v, requireClientCertificate, credentialFlag, credentialMode, session.p, session.i, hSslContext);
						// The log line lists the protocols enabled by the mask in session.k.
						session.h.SetLinesFromText(this.DescribeEnabledProtocols(session.k));
					}
					catch (NSSystemException exception)
					{
						throw new PgpException((Exception) exception, 273, AttributeCodec.ExtractErrorMessage<Exception>(exception, 676, 758));
					}
				}
				// Only when session.v is set does this side send the first handshake token at
				// once. Otherwise it waits for the peer's data through WriteData.
				if (session.v)
				{
					session.h.SetLinesFromText("Starting secure channel handshake.");
					this.StartHandshake();
				}
				SecureChannel channel7 = this;
				int num5 = bufferedLength;
				channel7.session.t = num5;
			}
			catch (Exception exception2)
			{
				// Every failure leaves Shutdown as a PgpException, including the one rewrapped
				// above, which is wrapped again here.
				throw new PgpException(exception2);
			}
		}



		public bool HasPendingData()
		{
			// While decryption is active, only the decrypted count session.t is readable. During
			// the handshake nothing is readable. Before either, raw bytes are readable as they
			// are.
			if (session.X)
			{
				return (session.t > 0);
			}
			if (session.N)
			{
				return false;
			}
			else
			{
				return ((bufferedLength > 0));
			}
		}



		public int ReadPending(byte[] buffer, int offset, int length)
		{
			// The requested length is bounded first by the space left in the caller's buffer, then
			// by the readable bytes chosen below.
			length = ClampHelper.d(buffer.Length - offset, length, 'Ƃ', 427);
			if (session.X)
			{
				length = ClampHelper.d(session.t, length, 'ʌ', 677);
			}
			else
			{
				length = ClampHelper.d(bufferedLength, length, 'Ľ', 276);
			}
			ServerEventForwarder.o<Array, Array>(receiveBuffer, 0, buffer, offset, length, 612, 'ȳ');
			// The remaining bytes are moved to the front of receiveBuffer so that readable data
			// always starts at index 0.
			ServerEventForwarder.o<Array, Array>(receiveBuffer, length, receiveBuffer, 0, bufferedLength - length, 624, 'ȧ');
			bufferedLength -= length;
			if (session.X)
			{
				session.t = session.t - length;
			}
			// After the peer's end-of-session signal, draining the last byte sends this side's
			// close-notify and tells the stream to stop sending.
			if (session.m && (bufferedLength == 0))
			{
				this.SendCloseNotify();
				session.L.AbortSend(true);
			}
			return length;
		}

		public void WriteData(byte[] big, int pos, int len)
		{
			object obj;
			// The matching Monitor.Exit in the finally block releases receiveLock, so WriteData
			// calls on one channel run one at a time.
			HmacMd5.ReleaseResources<object>(obj = receiveLock, 1016, 'Ϟ');
			try
			{
				// The buffer grows only when the new bytes do not fit after bufferedLength. For
				// example, a 65536-byte buffer with 65000 buffered and 1000 incoming becomes 66001
				// bytes, and the old contents are carried over.
				if (len > (receiveBuffer.Length - bufferedLength))
				{
					byte[] dst = new byte[(bufferedLength + len + 1)];
					ServerEventForwarder.o<Array, Array>(receiveBuffer, 0, dst, 0, receiveBuffer.Length, 143, 'Ø');
					receiveBuffer = dst;
				}
				ServerEventForwarder.o<Array, Array>(big, pos, receiveBuffer, bufferedLength, len, 425, 'Ǿ');
				// bufferedLength is not raised here; ProcessIncoming adds numOfBytes to it.
				this.ProcessIncoming(len);
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}







		/// <summary>
		/// Handles bytes just appended to receiveBuffer: it advances the handshake or decrypts
		/// records in a loop, then hands any plaintext to the stream. A count of zero is treated as
		/// the peer disconnecting.
		/// </summary>
		private void ProcessIncoming(int numOfBytes)
		{
			bool flag;
			if (numOfBytes == 0)
			{
				if (session.N)
				{
					session.h.SetLinesFromText("Remote end disconnected during SSL handshake.");
					session.N = false;
				}
			}
			else
			{
				bufferedLength += numOfBytes;
				if (session.N)
				{
					session.h.SetLinesFromText(TemplateFormatter.X<object, object, object>("Receiving ", numOfBytes, " bytes of handshake data.", 546, 605));
				}
				// The loop runs only while a handshake or decryption is active. Each pass returns
				// true only while unprocessed input remains, so the loop stops when a record is
				// incomplete.
				flag = session.X || session.N;
				while (flag)
				{
					// In the server role (session.v not set), a renegotiation request switches
					// straight back to handshake mode so that the next pass feeds the peer's new
					// hello to ContinueHandshake.
					if (renegotiationPending && !session.v)
					{
						session.N = true;
						renegotiationPending = false;
					}
					if (session.N)
					{
						flag = this.ContinueHandshake();
					}
					else if (session.X)
					{
						flag = this.DecryptIncoming();
					}
					else
					{
						flag = false;
					}
				}
			}
			// A renegotiation still pending after the loop is handled here. With session.v set
			// this side sends a new hello first, and both roles then re-enter handshake mode.
			if (renegotiationPending)
			{
				if (session.v)
				{
					this.StartHandshake();
				}
				session.N = true;
				renegotiationPending = false;
			}
			if (!session.N)
			{
				// Only decrypted bytes (session.t) are offered when decryption is active;
				// otherwise the whole buffer is passed through raw.
				int offset = session.X ? session.t : bufferedLength;
				// ReceiveDirect returns how many bytes the stream took. That count is removed from
				// both counters, and the rest is shifted to the front.
				offset = session.L.ReceiveDirect(receiveBuffer, 0, offset);
				if (session.X)
				{
					session.t = session.t - offset;
				}
				bufferedLength -= offset;
				ServerEventForwarder.o<Array, Array>(receiveBuffer, offset, receiveBuffer, 0, bufferedLength, 255, '¨');
			}
			if (session.m && (bufferedLength == 0))
			{
				session.L.AbortSend(true);
			}
		}







		/// <summary>
		/// Sends application data. Once session.y is set the data is split into chunks of at most
		/// maxMessageSize and each chunk is encrypted into session.r. eom is forwarded or acted on
		/// as described below.
		/// </summary>
		public void WriteRecord(byte[] big, int pos, int len, int eom)
		{
			object obj;
			int num3;
			// sendLock is released by the Monitor.Exit in the finally block, so sends on one
			// channel do not interleave.
			HmacMd5.ReleaseResources<object>(obj = sendLock, 750, 'ˈ');
			try
			{
				((BufferDefaults) this).IsFlagSet();
				if (session.N)
				{
					// Application data cannot be sent while a handshake is running; callers get
					// SocketException 10035 instead.
					throw new SocketException(10035);
				}
				if (session.y)
				{
					while (len > 0)
					{
						// For example, len 40000 with maxMessageSize 16384 produces chunks of
						// 16384, 16384 and 7232 bytes.
						num3 = ClampHelper.d(len, maxMessageSize, 'Ʃ', 384);
						// The plaintext goes into session.r after the first session.o bytes,
						// leaving room for the record header in front.
						ServerEventForwarder.o<Array, Array>(big, pos, session.r, session.o, num3, 121, '.');
						int num4 = 0;
						try
						{
							// EncryptBuffer returns the full record length (header, data and
							// trailer), which is the count sent below.
							num4 = XPathEntry.EncryptBuffer<SecHandle>(session.r, session.o, trailerSize, num3, session.A, '\u0005', 21);
						}
						catch (NSSystemException exception)
						{
							object obj5 = exception;
							throw new PgpException((Exception) (obj5 as NSSystemException), 283, AttributeCodec.ExtractErrorMessage<Exception>(obj5 as NSSystemException, 432, 482));
						}
						// The fourth argument is fixed at 1 for encrypted records, and the fifth
						// carries the plaintext size num3 rather than the encrypted size.
						session.L.SendWithSequence(session.r, 0, num4, 1, num3);
						// The eom value 2 passes a copy of the plaintext record to ResendPacket, 3
						// passes null, and other values skip the call. The copy holds the num3
						// bytes of this record.
						if (eom == 2)
						{
							byte[] dest = new byte[num3];
							ServerEventForwarder.o<Array, Array>(big, pos, dest, 0, num3, 826, 'ͭ');
							session.L.ResendPacket(dest);
						}
						else if (eom == 3)
						{
							session.L.ResendPacket(null);
						}
						len -= num3;
						pos += num3;
					}
				}
				else
				{
					// Before encryption is active, data is passed through unchanged along with the
					// caller's eom value. Once a secured session has ended (close-notify sent or
					// received), nothing more is sent: WSAESHUTDOWN (10058).
					if (session.X || session.m)
					{
						throw new SocketException(10058);
					}
					session.L.SendWithSequence(big, pos, len, eom, len);
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}



		/// <summary>
		/// Builds and sends the first handshake token using session.c as the target name. The
		/// context handle lands in session.A, and session.N is set once the token is sent.
		/// </summary>
		private void StartHandshake()
		{
			SecBuffer pInput;
			pInput = default(SecBuffer);
			uint fContextReq;
			uint pfContextAttr = 0;
			ulong ptsTimeStamp = 0;
			fContextReq = 0xc11c;
			int num3 = 0;
			object c = BuildAlpnExtension();
			// The ALPN bytes are dropped on systems where SupportsAlpn is false, so the handshake
			// goes ahead without them.
			if ((c is byte[]) && !SupportsAlpn)
			{
				c = null;
				if (session.h != null)
				{
					session.h.SetLinesFromText("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
				}
			}
			if ((c as byte[]) == null)
			{
				num3 = Qro.o<string, SecHandle>(session.b.GetHandle(), session.c, fContextReq, ref pfContextAttr, ref ptsTimeStamp, ref session.A, null, 0u, ref pInput, 924, 911);
			}
			else
			{
				num3 = Qro.o<string, SecHandle>(session.b.GetHandle(), session.c, fContextReq, ref pfContextAttr, ref ptsTimeStamp, ref session.A, c as byte[], 18u, ref pInput, 829, 814);
			}
			// The token is sent only for status 0x90312 with a non-empty output buffer; other
			// results return without error and without setting session.N.
			if ((num3 == 0x90312L) && (pInput.cbBuffer != 0) && KeyRing2.CompareHandles(PrimeStepper.GetBufferPointer(pInput, 'ß', 248), IntPtr.Zero, 'Ƭ', 426))
			{
				try
				{
					if (session.h != null)
					{
						session.h.SetLinesFromText(this.DescribeOfferedSuites(CompressionStream2.GetBufferBytes(pInput, 810, 855)));
						session.h.SetLinesFromText(TemplateFormatter.X<object, object, object>("Sending ", pInput.cbBuffer, " bytes of handshake data.", 202, 181));
					}
					this.SendToken(pInput);
					session.N = true;
				}
				finally
				{
					// The output buffer is freed even when logging or sending throws.
					SSLSockFilter.FreeContextBuffer(pInput);
				}
			}
		}

		/// <summary>
		/// Runs one handshake step on the bytes between session.t and bufferedLength. It sends any
		/// reply token, checks the peer certificate on completion and switches on encryption. It
		/// returns true when ProcessIncoming should call it again.
		/// </summary>
		private bool ContinueHandshake()
		{
			object buffers = new SecBuffer[2];
			SecBuffer buffer;
			buffer = default(SecBuffer);
			uint fContextReq;
			uint ATTR = 0;
			ulong EXPIRATION = 0;
			int num4 = 0;
			fContextReq = 0xc11c;
			// The role is taken from session.v: when it is not set this side acts as server and
			// expects the peer's certificate to be a client certificate.
			bool isServer = !session.v;
			IConvertible convertible = isServer ? "client" : "server";
			IEnumerable message;
			if (isServer && requireClientCertificate)
			{
				// Adds bit 2 to the request flags only for a server that requires a client
				// certificate.
				fContextReq |= 2;
			}
			num4 = StreamBase.NegotiateSecurityContext<SecHandle>(receiveBuffer, buffers as SecBuffer[], fContextReq, session.b.GetHandle(), isServer, bufferedLength, session.t, ref buffer, ref session.A, ref ATTR, ref EXPIRATION, 835, '̿');
			// Output is also sent after a negative status when ATTR has bit 0x4000, so that token
			// reaches the peer before the error path below closes the connection.
			if ((num4 == 0L) || (num4 == 0x90312L) || ((num4 < 0) && ((ATTR & 0x4000) != 0)))
			{
				if (isServer)
				{
					// Type 1 in the received bytes makes the server log the suites the client
					// offered, and the version and suite from the reply token.
					if (this.GetHandshakeType(receiveBuffer) == 1)
					{
						session.h.SetLinesFromText(DescribeOfferedSuites(receiveBuffer));
						session.h.SetLinesFromText(DescribeVersion(CompressionStream2.GetBufferBytes(buffer, 227, 158)));
						session.h.SetLinesFromText(DescribeSelectedSuite(CompressionStream2.GetBufferBytes(buffer, 519, 634)));
					}
				}
				else
				{
					if (this.GetHandshakeType(receiveBuffer) == 2)
					{
						int num16 = 0;
						// ParseServerHello also collects the server's protocol list into
						// session.f, so this parse must happen before IsFlagSet gives a meaningful
						// result.
						if (this.ParseServerHello(receiveBuffer, ref num16))
						{
							session.h.SetLinesFromText(DescribeVersion(receiveBuffer));
							session.h.SetLinesFromText(DescribeSelectedSuite(receiveBuffer));
							if (num16 >= BufferDefaults.B)
							{
								session.h.SetLinesFromText("Error in response record: The server returned a record larger than the maximum supported size (16K).");
							}
						}
					}
				}
				if ((buffer.cbBuffer != 0) && KeyRing2.CompareHandles(PrimeStepper.GetBufferPointer(buffer, '\u008A', 173), IntPtr.Zero, 'ƴ', 434))
				{
					try
					{
						session.h.SetLinesFromText(TemplateFormatter.X<object, object, object>("Sending ", buffer.cbBuffer, " bytes of handshake data.", 937, 982));
						this.SendToken(buffer);
					}
					finally
					{
						ConnectionBase.ReleaseSecBuffer(buffer, 493, 471);
					}
				}
			}
			// This status means the received record is incomplete. Returning false ends the loop
			// without consuming anything until more bytes arrive.
			if (num4 == -2146893032)
			{
				return false;
			}
			if (num4 < 0)
			{
				message = Formatter.Format<string, object>("Error during handshake: {0}", HashContext.LookupErrorMessage(num4, 'Ö', 'À'), 1022, 919);
				session.N = false;
				this.CompleteHandshake(new PgpException(276, (string) message));
				this.AbortConnection();
				return false;
			}
			// bufferedLength is reset to session.t and then updated by ProcessSecBuffers from the
			// returned buffers, so it reflects the bytes left over after this step.
			bufferedLength = session.t;
			ArchiveWriter.ProcessSecBuffers(receiveBuffer, buffers as SecBuffer[], ref bufferedLength, 564, 620);
			if (num4 == 0L)
			{
				// A client always checks the server certificate; a server checks only when it
				// requested a client certificate.
				if (!isServer || requireClientCertificate)
				{
					IntPtr zero = IntPtr.Zero;
					string status = null;
					string subject = null;
					string issuer = null;
					string pem = null;
					try
					{
						int num6 = PendingChunk.QueryAttribute<SecHandle>(session.A, ref zero, '\u009E', 'Ë');
						if (num6 != 0)
						{
							message = ErrorCodes3.JoinStrings<string, string, string, string>("Can't find ", convertible as string, " certificate. Error ", SocketInterruptedException.FormatWithPattern<string>(ref num6, "X8", 601, 624), 121, 28);
							session.h.SetLinesFromText((string) message);
							this.NotifyFailure(new PgpException(280, (string) message));
						}
						else
						{
							// A server passes an empty name because it does not check the client
							// against a host name; a client checks against session.c.
							num6 = this.VerifyCertificateChain(zero, isServer ? "" : session.c, (uint) (isServer ? AuthTypeClient : AuthTypeServer), ref status, ref subject, ref issuer, ref pem);
							if (num6 != 0)
							{
								message = ErrorCodes3.JoinStrings<string, string, string, string>("Error verifying ", (string) convertible, " certificate: ", SocketInterruptedException.FormatWithPattern<string>(ref num6, "X8", 1016, 977), 752, 661);
								session.h.SetLinesFromText((string) message);
								this.NotifyFailure(new PgpException(280, message as string));
							}
						}
						// The one-element array lets VerifyRecord change the outcome; element 0 is
						// read back afterwards, so the logger can accept a failed chain or reject
						// a good one.
						object obj4 = new bool[] { num6 == 0L };
						object obj5 = obj4;
						session.h.VerifyRecord(TextCodec3.EncodeAsciiOrLatin1Bytes(pem), subject, issuer, status, obj5 as bool[]);
						if (!(obj5 as bool[])[0])
						{
							session.h.SetLinesFromText(AtomFeed.ConcatValues<string, string>((string) convertible, " certificate verification failed. Aborting connection...", 675, 666));
							SystemException error = new SystemException(AtomFeed.ConcatValues<string, string>(convertible as string, " certificate verification failed. Connection aborted.", 526, 567));
							session.N = false;
							this.CompleteHandshake(error);
							this.AbortConnection();
							return false;
						}
					}
					finally
					{
						// The check runs in finally so the remote certificate handle from
						// QueryAttribute is handled on both the success path and the error path.
						if (KeyRing2.CompareHandles(zero, IntPtr.Zero, '~', 120))
						{
							RecordDefinition.CountChainElements(zero, 397, 'Ǵ');
						}
					}
				}
				// Success clears handshake mode and sets both session.X and session.y.
				// LoadStreamSizes must run before the first WriteRecord, because it sizes
				// session.r and maxMessageSize.
				session.N = false;
				SecureChannel channel = this;
				SecureChannel channel2 = this;
				bool flag3;
				bool flag4 = flag3 = true;
				channel2.session.y = flag3;
				bool flag5 = flag4;
				channel.session.X = flag5;
				session.h.SetLinesFromText(this.DescribeConnection());
				this.LoadStreamSizes();
				this.CompleteHandshake(null);
			}
			// This status returns true even if no bytes remain, so the loop calls
			// ContinueHandshake again.
			if (num4 == 0x90320L)
			{
				session.h.SetLinesFromText("Client certificate requested from server.");
				return true;
			}
			// True only if input remains past the processed part, for example a record that
			// arrived in the same read as the final handshake message.
			return (bufferedLength > session.t);
		}



		/// <summary>
		/// Converts the certificate's DER bytes into PEM text labelled CERTIFICATE. Empty or
		/// missing DER throws a plain Exception, which stops VerifyCertificateChain from finishing.
		/// </summary>
		private string GetCertificatePem(IntPtr be) {
			Array arr = SafeBag.GetDerEncoding(be, 97, 125);
			if ((!(arr is byte[]) || (arr as byte[]).Length == 0)) {
				throw new Exception();
			}

			object B = TextCodec3.z(TextCodec3.CopyBytesOrEmpty(arr as byte[]), "CERTIFICATE");

			IEnumerable pem = TextCodec3.DecodeAsciiOrLatin1((byte[]) B);

			return pem as string;

		}

		/// <summary>
		/// Decrypts one record that starts at session.t. Status codes decide between close,
		/// renegotiation and error, and LocateSecurityData then moves plaintext and leftover input
		/// into place. It returns true while more encrypted bytes remain.
		/// </summary>
		private bool DecryptIncoming()
		{
			object buffers = new SecBuffer[4];
			int num = QueuedRequest.DecryptBuffer<SecHandle>((SecBuffer[]) buffers, session.A, receiveBuffer, session.t, bufferedLength, 'Ţ', 323);
			// An incomplete record returns false and leaves the buffer unchanged until more data
			// arrives.
			if (num != -2146893032)
			{
				// Only when IsWindowsXp is set: a successful decrypt that gives an empty data
				// buffer, on a record starting with 0x15, is handled as the end-of-session status
				// below.
				if (IsWindowsXp && (num == 0L))
				{
					for (int i = 1; i < ((SecBuffer[]) buffers).Length; i++)
					{
						if (((buffers as SecBuffer[])[i].BufferType == 1) && ((buffers as SecBuffer[])[i].cbBuffer == 0))
						{
							if (receiveBuffer[session.t] == 0x15)
							{
								num = 0x90317;
							}
							break;
						}
					}
				}
				if (num == 0x90317L)
				{
					// Session end clears decryption, so HasPendingData and ReadPending fall back
					// to bufferedLength. This side's close-notify is sent right away only if
					// encryption is still on.
					session.m = true;
					session.X = false;
					session.h.SetLinesFromText("Remote end signaled end of session.");
					if (session.y)
					{
						this.SendCloseNotify();
					}
				}
				else if (num == 0x90321L)
				{
					if (session.W)
					{
						renegotiationPending = true;
					}
					else
					{
						session.h.SetLinesFromText("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
						// Alert code 100 is sent as a warning (fatal false), and the connection
						// stays open.
						this.SendAlert(false, 100);
					}
				}
				else if (num != 0L)
				{
					// The connection is aborted before the throw only when session.W is not set;
					// either way a PgpException with code 284 is thrown.
					if (!session.W)
					{
						this.AbortConnection();
					}
					IEnumerable enumerable = AtomFeed.ConcatValues<string, string>("Error decrypting data: ", HashContext.LookupErrorMessage(num, '̽', '̫'), 235, 210);
					throw new PgpException(284, (string) enumerable);
				}
				EncryptedKeyInserter.LocateSecurityData(receiveBuffer, (SecBuffer[]) buffers, ref session.t, ref bufferedLength, 71, 37);
				// Returning true requires decryption to still be active, so a close signal ends
				// the loop even if bytes remain.
				return (session.X && (bufferedLength > session.t));
			}
			return false;
		}





		/// <summary>
		/// Builds the peer's certificate chain, checks it against serverName with the given flags
		/// and formats the result code into status. It fills subject, issuer and PEM text, and
		/// returns the policy error code (0 when valid).
		/// </summary>
		private int VerifyCertificateChain(IntPtr ms, string serverName, uint flags, ref string status, ref string subject, ref string issuer, ref string pem)
		{
			IntPtr zero = IntPtr.Zero;
			pem = "";
			int num = 0;
			subject = SubjectNameExtension.GetCertificateField(ms, 987, 942);
			issuer = SignedData.DescribeCertificate(ms, 183, 227);
			try
			{
				try
				{
					// Chain build failure sets result 274 and hands the error to Fail, which
					// throws.
					zero = NamespacePath.GetCertChain(ms, n, 1007, 923);
				}
				catch (NSSystemException exception)
				{
					object obj = exception;
					num = 274;
					this.Fail(new PgpException((Exception) (obj as NSSystemException)));
					return num;
				}
				CERT_CHAIN_POLICY_STATUS cert_chain_policy_status = default(CERT_CHAIN_POLICY_STATUS);
				if (!KeyInfoBuilder.VerifyChainPolicy<string>(serverName, zero, flags, chainPolicyFlags, ref cert_chain_policy_status, 691, 693))
				{
					num = 275;
					IEnumerable enumerable = AtomFeed.ConcatValues<string, string>("Cannot verify certificate chain: ", QueryStringReader.J(933, 1016), 727, 750);
					this.Fail(new PgpException(275, (string) enumerable));
					return num;
				}
				num = (int) cert_chain_policy_status.dwError;
				// The status prefix is the server name followed by the code in eight hex digits.
				// For example, serverName "srv" with 0x800B0101 gives "srv [800B0101] A required
				// certificate is not within its validity period." On the server side the name is
				// empty, so the text starts with " [".
				status = ErrorCodes3.JoinStrings<string, string, string, string>(serverName, " [", DsaKeyBase.FormatValue<string>(ref cert_chain_policy_status.dwError, "X8", 647, 661), "] ", 450, 423);
				switch (cert_chain_policy_status.dwError)
				{
					case 0:
						// Code 0 replaces the whole prefix with just "OK".
						status = "OK";
						break;

					case 0x80096004:
						status = AtomFeed.ConcatValues<string, string>(status, "The signature of the certificate cannot be verified.", 521, 560);
						break;

					case 0x80096019:
						status = AtomFeed.ConcatValues<string, string>(status, "The certificate's basic constraints are invalid or missing.", 243, 202);
						break;

					case 0x80092010:
						status = AtomFeed.ConcatValues<string, string>(status, "The certificate or signature has been revoked.", 50, 11);
						break;

					case 0x80092013:
						status = AtomFeed.ConcatValues<string, string>(status, "Since the revocation server was offline, the called function was not able to complete the revocation check.", 729, 736);
						break;

					case 0x800B0101:
						status = AtomFeed.ConcatValues<string, string>(status, "A required certificate is not within its validity period.", 20, 45);
						break;

					case 0x800B0102:
						status = AtomFeed.ConcatValues<string, string>(status, "The validity periods of the certification chain do not nest correctly.", 828, 773);
						break;

					case 0x800B0103:
						status = AtomFeed.ConcatValues<string, string>(status, "A certificate that can only be used as an end-entity is being used as a CA or visa versa.", 218, 227);
						break;

					case 0x800B0106:
						status = AtomFeed.ConcatValues<string, string>(status, "A certificate is being used for a non permitted purpose.", 421, 412);
						break;

					case 0x800B0109:
						status = AtomFeed.ConcatValues<string, string>(status, "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.", 610, 603);
						break;

					case 0x800B010A:
						status = AtomFeed.ConcatValues<string, string>(status, "A chain of certificates was not correctly created.", 873, 848);
						break;

					case 0x800B010C:
						status = AtomFeed.ConcatValues<string, string>(status, "A certificate in the chain has been explicitly revoked by its issuer.", 91, 98);
						break;

					case 0x800B010D:
						status = AtomFeed.ConcatValues<string, string>(status, "The root certificate is a testing certificate and policy settings disallow test certificates.", 12, 53);
						break;

					case 0x800B010E:
						status = AtomFeed.ConcatValues<string, string>(status, "The revocation process could not continue. The certificates could not be checked.", 920, 929);
						break;

					case 0x800B010F:
						status = AtomFeed.ConcatValues<string, string>(status, "The certificate's CN name does not match the passed value.", 345, 352);
						break;

					case 0x800B0110:
						status = AtomFeed.ConcatValues<string, string>(status, "The certificate is not valid for the requested usage.", 260, 317);
						break;

					default:
						status = AtomFeed.ConcatValues<string, string>(status, "(unknown status code)", 884, 845);
						break;
				}
				// With session.s set, PEM for every element of every simple chain is joined with
				// CRLF. Otherwise only the peer certificate passed in as ms is converted.
				if (session.s && KeyRing2.CompareHandles(zero, IntPtr.Zero, 'Ň', 321))
				{
					IntPtr certChain = TraceClient.FetchChainHandle(zero, 829, 882);
					int certChainCount = CalendarClient.FindCharIndex(zero, '͑', 834);
					for (int i = 0; i < certChainCount; i++)
					{
						IntPtr certChainElement = SystemRandom.s(certChain, 711, '˭');
						int certChainElementCount = RecordDefinition.CountChainElements(certChain, 509, 'ƅ');
						for (int j = 0; (j < certChainElementCount) && (CertMgrLib.GetCertContext(certChainElement) != IntPtr.Zero); j++)
						{
							IntPtr ptr3 = SubjectAltNameExtension.GetCertContextHandle(certChainElement, 119, 41);
							if (pem.Length > 0) {
								pem += "\r\n";
							}
							pem = pem + this.GetCertificatePem(ptr3);
							certChainElement = CertMgrLib.GetNextChainElem(certChainElement);
						}
						certChain = CertMgrLib.GetNextChain(certChain);
					}
				}
				else
				{
					pem = this.GetCertificatePem(ms);
				}
			}
			finally
			{
				// The chain handle is freed in finally so that early returns and exceptions from
				// PEM conversion still release it.
				if (zero != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateChain(zero);
				}
			}

			return num;
		}

		/// <summary>
		/// Reads header, maximum message and trailer sizes from the established context and sizes
		/// the send buffer to hold one full record. For example, sizes 5, 16384 and 36 give a
		/// 16425-byte session.r.
		/// </summary>
		private void LoadStreamSizes()
		{
			SecPkgContext_StreamSizes pBuffer;
			pBuffer = default(SecPkgContext_StreamSizes);
			int num = Asn1TextReader.ReadStreamSizes<SecHandle>(session.A, ref pBuffer, 714, 652);
			// A non-zero result goes to Fail, which throws with the code in hex, so the size
			// fields are not set.
			if (num != 0)
			{
				this.Fail(new SystemException(AtomFeed.ConcatValues<string, string>("Could not retrieve needed SSL parameters from the system: 0x", SocketInterruptedException.FormatWithPattern<string>(ref num, "x", 880, 857), 424, 401)));
			}
			else
			{
				session.o = pBuffer.cbHeader;
				maxMessageSize = pBuffer.cbMaximumMessage;
				trailerSize = pBuffer.cbTrailer;
				try
				{
					session.r = new byte[(session.o + maxMessageSize + trailerSize)];
				}
				catch (SystemException exception)
				{
					object ex = exception;
					this.Fail((SystemException) ex);
				}
			}
		}

		/// <summary>
		/// Forwards an error without throwing: the stream gets it as a PgpException, and a logger
		/// that is a BufferDefaults also receives its code and message.
		/// </summary>
		private void NotifyFailure(Exception ex)
		{
			Exception exception;
			if (ex is PgpException) {
				exception = (PgpException) ex;
			} else {
				exception = new PgpException(ex);
			}
			if (session.L != null) {
				session.L.NotifyError((PgpException) exception);
			}
			if (session.h != null) {
				object obj2 = session.h as BufferDefaults;
				if (obj2 as BufferDefaults != null) {
					(obj2 as BufferDefaults).ReportMessage(((PgpException) exception).r(), AttributeCodec.ExtractErrorMessage<Exception>(ex, 232, 186));
				}
			}
		}





		/// <summary>
		/// Sends the bytes of a security buffer as one unit, passing 1 as the fourth argument and
		/// the byte count as both lengths. Nothing is sent if no stream is attached.
		/// </summary>
		private void SendToken(SecBuffer ob)
		{
			object obj2 = CompressionStream2.GetBufferBytes(ob, 743, 666);
			if (session.L != null) {
				session.L.SendWithSequence(obj2 as byte[], 0, ((byte[]) obj2).Length, 1, (obj2 as byte[]).Length);
			}
		}





		/// <summary>
		/// Setting session.A to null afterwards makes a second call, for example from the
		/// finalizer, do nothing.
		/// </summary>
		private void DeleteContext()
		{
			if (session.A != null)
			{
				WinSSL.DeleteSecurityContext.Invoke(session.A);
				SecureChannel channel = this;
				object obj2 = null;
				channel.session.A = obj2 as SecHandle;
			}
		}

		/// <summary>
		/// Builds and sends a close-notify token only while encryption is on. session.y is cleared
		/// once the shutdown token is applied, even if building the output fails, so later calls
		/// and WriteRecord's encrypted path no longer run.
		/// </summary>
		private void SendCloseNotify()
		{
			SecBuffer pInput;
			uint fContextReq;
			uint pfContextAttr;
			ulong ptsTimeStamp;
			if (session.y)
			{
				pInput = default(SecBuffer);
				pfContextAttr = 0;
				ptsTimeStamp = 0;
				if (RsaExporter.H(ref pInput, ref session.A, 684, 656) >= 0)
				{
					fContextReq = 0xc11c;
					int num = Qro.o<string, SecHandle>(session.b.GetHandle(), session.c, fContextReq, ref pfContextAttr, ref ptsTimeStamp, ref session.A, null, 0u, ref pInput, 956, 943);
					if (num >= 0)
					{
						if ((KeyRing2.CompareHandles(PrimeStepper.GetBufferPointer(pInput, '˅', 738), IntPtr.Zero, 'ì', 234) && (pInput.cbBuffer != 0)))
						{
							try
							{
								this.SendToken(pInput);
							}
							finally
							{
								ConnectionBase.ReleaseSecBuffer(pInput, 1015, 973);
							}
						}
					}
					session.y = false;
				}
			}
		}

		/// <summary>
		/// Attempts to shutdown the TLS/SSL connection and communicates the closure to the remote end.
		/// </summary>
		public void CloseConnection()
		{
			// Failures are reported through ReportError rather than thrown, so callers such as
			// AbortConnection always go on to their next step.
			try
			{
				this.SendCloseNotify();
			}
			catch (Exception exception)
			{
				object obj3 = exception;
				this.ReportError((Exception) obj3);
			}
		}




		/// <summary>
		/// Tries a clean close first, then disconnects through the logger when it is a
		/// FirewallClient.
		/// </summary>
		private void AbortConnection()
		{
			this.CloseConnection();
			if (session.h != null)
			{
				object obj2 = session.h as FirewallClient;
				if (obj2 as FirewallClient != null)
				{
					(obj2 as FirewallClient).Disconnect();
				}
			}
		}



		/// <summary>
		/// Builds a TLS alert through the credential and context handles, with the role taken from
		/// session.v. A negative status throws a PgpException with the looked-up message; otherwise
		/// a non-empty output is sent and freed.
		/// </summary>
		private void SendAlert(bool fatal, int alertCode)
		{
			SecBuffer pOutput;
			pOutput = default(SecBuffer);
			uint handleType = 0xc11c;
			int num = SignerSequence.BuildAlert<SecHandle, SecHandle>(ref pOutput, session.b.GetHandle(), session.A, handleType, !session.v, fatal, (uint) alertCode, 860, '̬');
			if (num < 0)
			{
				throw new PgpException(Formatter.Format<string, object>("Error during build alert message: {0}", HashContext.LookupErrorMessage(num, '·', 'Α'), 942, 967));
			}
			else if (KeyRing2.CompareHandles(PrimeStepper.GetBufferPointer(pOutput, 'T', 115), IntPtr.Zero, 'ô', 242) && (pOutput.cbBuffer != 0))
			{
				try
				{
					this.SendToken(pOutput);
				}
				finally
				{
					SSLSockFilter.FreeContextBuffer(pOutput);
				}
			}
		}

		/// <summary>
		/// Turns the negotiated connection info into one log line. For example, protocol 0x800,
		/// cipher 0x6610 and hash 0x800c give "Protocol: TLS1.2 Cipher: AES ... Hash: SHA256".
		/// Values not in a table are printed in hex.
		/// </summary>
		private string DescribeConnection()
		{
			SecPkgContext_ConnectionInfo pBuffer;
			pBuffer = default(SecPkgContext_ConnectionInfo);
			IEnumerable enumerable;
			uint num2;
			IComparable items;
			if (LineReader.QueryConnectionInfo<SecHandle>(session.A, ref pBuffer, 'ͭ', 806) != 0)
			{
				items = "Connection info not available.";
			}
			else
			{
				enumerable = "Negotiated SSL parameters:";
				num2 = 0;
				enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, " Protocol: ", 317, 260);
				// Each protocol name covers two adjacent bit values, so both bits of a pair print
				// the same name.
				switch (pBuffer.dwProtocol)
				{
					case 1:
					case 2:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "PCT1", 715, 754);
						break;

					case 4:
					case 8:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "SSL2", 412, 421);
						break;

					case 0x10:
					case 0x20:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "SSL3", 806, 799);
						break;

					case 0x40:
					case 0x80:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "TLS1", 356, 349);
						break;

					case 0x100:
					case 0x200:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "TLS1.1", 518, 575);
						break;

					case 0x400:
					case 0x800:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "TLS1.2", 990, 999);
						break;

					default:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, DsaKeyBase.FormatValue<string>(ref pBuffer.dwProtocol, "X8", 246, 228), 76, 117);
						break;
				}
				enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, " Cipher: ", 595, 618);
				switch (pBuffer.aiCipher)
				{
					case 0x6801:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "RC4", 336, 361);
						break;

					case 0x6603:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "Triple DES", 560, 521);
						break;

					case 0x6602:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "RC2", 256, 313);
						break;

					case 0x6601:
					case 0x660c:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "DES", 510, 455);
						break;

					case 0x660a:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "Skipjack", 897, 952);
						break;

					case 0x660e:
					case 0x660f:
					case 0x6610:
					case 0x6611:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "AES", 721, 744);
						break;

					default:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, XmlElement.FormatValue<string>(ref pBuffer.aiCipher, "X4", 305, 353), 615, 606);
						break;
				}
				enumerable = TemplateFormatter.X<object, object, object>((string) enumerable, " Cipher strength: ", pBuffer.dwCipherStrength, 575, 576);
				enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, " Hash: ", 735, 742);
				switch (pBuffer.aiHash)
				{
					case 0x8003:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "MD5", 8, 49);
						num2 = 0x80;
						break;
					case 0x8004:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "SHA", 1009, 968);
						num2 = 160;
						break;
					case 0x800c:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "SHA256", 1022, 967);
						num2 = 0x100;
						break;
					case 0x800d:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "SHA384", 99, 90);
						num2 = 0x180;
						break;
					case 0x800e:
						enumerable = AtomFeed.ConcatValues<string, string>((string) enumerable, "SHA512", 35, 26);
						num2 = 0x200;
						break;
					default:
						enumerable = (string) enumerable + XmlElement.FormatValue<string>(ref pBuffer.aiHash, "X4", 828, 876);
						break;
				}
				// When the system reports a hash strength of 0, the table value from the hash
				// switch is used instead, for example 256 for SHA256. An unknown hash prints 0.
				enumerable = string.Concat((string) enumerable, " Hash strength: ", (pBuffer.dwHashStrength == 0) ? num2 : pBuffer.dwHashStrength);
				enumerable = (string) enumerable + " Key exchange: ";
				switch (pBuffer.aiExch)
				{
					case 0x2400:
					case 0xa400:
						enumerable = (string) enumerable + "RSA";
						break;

					case 0xaa04:
						enumerable = (string) enumerable + "KEA";
						break;

					case 0xaa02:
						enumerable = (string) enumerable + "DH Ephemeral";
						break;

					case 0xae06:
						enumerable = (string) enumerable + "ECDH Ephemeral RSA";
						break;

					default:
						enumerable = (string) enumerable + pBuffer.aiExch.ToString("X4");
						break;
				}
				enumerable = string.Concat((string) enumerable, " Key exchange strength: ", pBuffer.dwExchStrength);
				items = (string) enumerable;
			}
			return items as string;
		}



		/// <summary>
		/// Always throws ex, so no call to Fail returns to its caller.
		/// </summary>
		private void Fail(Exception ex)
		{
			throw ex;
		}

		/// <summary>
		/// A null ex means the handshake finished. A non-null ex is wrapped as PgpException if
		/// needed and reported first. A FirewallClient logger then receives the result, and the
		/// stream is reset in both cases.
		/// </summary>
		private void CompleteHandshake(Exception ex)
		{
			Exception exception2 = null;
			if (ex != null)
			{
				if (ex is PgpException)
				{
					exception2 = (PgpException) ex;
				}
				else
				{
					exception2 = new PgpException(ex);
				}
				this.ReportError((PgpException) exception2);
			}
			if (session.h != null)
			{
				object obj2 = session.h as FirewallClient;
				if (obj2 as FirewallClient != null)
				{
					(obj2 as FirewallClient).tl((PgpException) exception2);
				}
			}
			if (session.L != null)
			{
				session.L.Reset();
			}
		}



		/// <summary>
		/// Creates an ALPN (Application-Layer Protocol Negotiation) extension to send to the server.
		/// </summary>
		private byte[] BuildAlpnExtension()
		{
			object obj4;
			// No extension is built when session.q fails the null-or-short check or splits into no
			// entries.
			if (TextCodec3.IsNullOrShort(session.q)) {
				return null;
			}
			PacketBuffer obj = new TypedPacketBuffer();
			object obj2 = TextCodec3.SplitString(session.q, ",");
			if (((string[]) obj2).Length == 0)
			{
				return null;
			}
			PacketBuffer obj3 = new TypedPacketBuffer();
			for (int i = 0; i < ((string[]) obj2).Length; i++)
			{
				// Names over 255 characters are skipped, because each name's length is written as
				// one byte.
				if (StringLengthHelper.J<string>(((string[]) obj2)[i], 895, 860) > 0xff)
				{
					continue;
				}
				(obj3 as TypedPacketBuffer).yN((byte) (StringLengthHelper.J<string>((obj2 as string[])[i], 223, 252) & 0xff));
				(obj3 as TypedPacketBuffer).j(TextCodec3.EncodeAsciiOrLatin1Bytes(((string[]) obj2)[i]));
			}
			// Three values are written before the list: the list size plus 6, the constant 2, and
			// the list size. For names "ab" and "xyz", each name adds one length byte plus its
			// characters, so the list is 7 bytes and the values are 13, 2 and 7.
			obj4 = (obj3 as TypedPacketBuffer).V();
			(obj as TypedPacketBuffer).yk(((byte[]) obj4).Length + 4 + 2);
			(obj as TypedPacketBuffer).yk(2);
			(obj as TypedPacketBuffer).yv((obj4 as byte[]).Length);
			(obj as TypedPacketBuffer).j(obj4 as byte[]);
			return (obj as TypedPacketBuffer).V() as byte[];
		}

		/// <summary>
		/// Reads the server hello in buf, returns the record length through len and appends names
		/// from extension type 0x10 to session.f. It returns false if the record is longer than buf
		/// or if any read throws.
		/// </summary>
		private bool ParseServerHello(byte[] buf, ref int len)
		{
			try
			{
				object sourceBuffer = new PacketBuffer();
				(sourceBuffer as PacketBuffer).X(buf);
				(sourceBuffer as PacketBuffer).GetSequence();
				(sourceBuffer as PacketBuffer).z();
				len = (sourceBuffer as PacketBuffer).z();
				// The record plus the five bytes in front of it must fit in buf. For example, len
				// 100 needs at least 105 bytes.
				if ((len + 5) > buf.Length)
				{
					return false;
				}
				if (len >= BufferDefaults.B)
				{
					session.h.SetLinesFromText("Error in response record: The server returned a record larger than the maximum supported size (16K).");
				}
				(sourceBuffer as PacketBuffer).GetSequence();
				(sourceBuffer as PacketBuffer).BA();
				(sourceBuffer as PacketBuffer).z();
				(sourceBuffer as PacketBuffer).yq(0x20);
				(sourceBuffer as PacketBuffer).yq((sourceBuffer as PacketBuffer).GetSequence());
				(sourceBuffer as PacketBuffer).z();
				(sourceBuffer as PacketBuffer).GetSequence();
				// num is the remaining extension byte count. Each extension uses 4 bytes for its
				// type and length plus num4 bytes of body, which the last line of the loop
				// subtracts.
				int num = (sourceBuffer as PacketBuffer).z();
				while (num > 0)
				{
					int num3 = (sourceBuffer as PacketBuffer).z();
					int num4 = (sourceBuffer as PacketBuffer).z();
					if (num3 == 0x10)
					{
						int num5 = (sourceBuffer as PacketBuffer).z();
						while (num5 > 0)
						{
							int count = (sourceBuffer as PacketBuffer).GetSequence();
							// Names are joined with commas and appended, so a renegotiation adds
							// to the earlier list instead of replacing it.
							if (StringLengthHelper.J<string>(session.f, 177, 146) > 0) {
								SecureChannel obj2 = this;
								obj2.session.f = AtomFeed.ConcatValues<string, string>(obj2.session.f, ",", 507, 450);
							}
							this.session.f = AtomFeed.ConcatValues<string, string>(this.session.f, TextCodec3.DecodeAsciiOrLatin1((sourceBuffer as PacketBuffer).yq(count)), 3, 58);
							// Each name uses one length byte plus count characters of the list.
							num5 -= count + 1;
						}
					}
					else
					{
						(sourceBuffer as PacketBuffer).yq(num4);
					}
					num -= 4 + num4;
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the message-type value read after the record header; ContinueHandshake compares
		/// it with 1 in the server role and 2 in the client role. Any parse failure returns -1,
		/// which matches neither.
		/// </summary>
		private int GetHandshakeType(byte[] buf)
		{
			try
			{
				object obj2 = new PacketBuffer();
				(obj2 as PacketBuffer).X(buf);
				(obj2 as PacketBuffer).GetSequence();
				(obj2 as PacketBuffer).z();
				(obj2 as PacketBuffer).z();
				return (obj2 as PacketBuffer).GetSequence();
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Lists the cipher suites offered in a client hello, one per line. A parse failure clears
		/// the text and returns an empty string.
		/// </summary>
		private string DescribeOfferedSuites(byte[] buf)
		{
			object obj2 = new TextBuilder();
			try
			{
				object sourceBuffer = new PacketBuffer();
				(sourceBuffer as PacketBuffer).X(buf);
				(sourceBuffer as PacketBuffer).GetSequence();
				(sourceBuffer as PacketBuffer).z();
				(sourceBuffer as PacketBuffer).z();
				(sourceBuffer as PacketBuffer).GetSequence();
				(sourceBuffer as PacketBuffer).BA();
				(sourceBuffer as PacketBuffer).z();
				(sourceBuffer as PacketBuffer).yq(0x20);
				(sourceBuffer as PacketBuffer).yq((sourceBuffer as PacketBuffer).GetSequence());
				// The suite list length is in bytes and each suite code takes two, so a length of
				// 6 gives 3 suites.
				int num = (sourceBuffer as PacketBuffer).z() / 2;
				(obj2 as TextBuilder).Append("Cipher Suites:\r\n    ");
				for (int i = 0; i < num; i++)
				{
					int codeInteger = (sourceBuffer as PacketBuffer).z() & 0xFFFF;
					if (i > 0)
					{
						(obj2 as TextBuilder).Append(";\r\n    ");
					}
					(obj2 as TextBuilder).Append(CipherSuite.SuiteName(codeInteger));
				}
			}
			catch
			{
				(obj2 as TextBuilder).SetLength(0);
			}
			return ((obj2 as TextBuilder).ToText()) as string;
		}

		/// <summary>
		/// Reads the single suite code from a hello and names it; a parse failure returns an empty
		/// string.
		/// </summary>
		private string DescribeSelectedSuite(byte[] buf)
		{
			object obj2 = new TextBuilder();
			try
			{
				object sourceBuffer = new PacketBuffer();
				(sourceBuffer as PacketBuffer).X(buf);
				(sourceBuffer as PacketBuffer).GetSequence();
				(sourceBuffer as PacketBuffer).z();
				(sourceBuffer as PacketBuffer).z();
				(sourceBuffer as PacketBuffer).GetSequence();
				(sourceBuffer as PacketBuffer).BA();
				(sourceBuffer as PacketBuffer).z();
				(sourceBuffer as PacketBuffer).yq(0x20);
				(sourceBuffer as PacketBuffer).yq((sourceBuffer as PacketBuffer).GetSequence());
				int num = (sourceBuffer as PacketBuffer).z() & 0xFFFF;
				(obj2 as TextBuilder).Append("Selected Cipher Suite: ");
				(obj2 as TextBuilder).Append(CipherSuite.SuiteName(num));
			}
			catch
			{
				(obj2 as TextBuilder).SetLength(0);
			}
			return ((obj2 as TextBuilder).ToText()) as string;
		}

		/// <summary>
		/// Names the protocol version field read from buf. Values outside 0x300 to 0x303 print
		/// their decimal value inside "Unknown (...)", and a read failure returns an empty string.
		/// </summary>
		private string DescribeVersion(byte[] buf)
		{
			object obj3 = new TextBuilder();
			try
			{
				object sourceBuffer = new PacketBuffer();
				(sourceBuffer as PacketBuffer).X(buf);
				(sourceBuffer as PacketBuffer).GetSequence();
				int num = (sourceBuffer as PacketBuffer).z();
				(obj3 as TextBuilder).Append("Selected TLS Version: ");
				switch (num)
				{
					case 0x303:
						(obj3 as TextBuilder).Append("TLS1.2");
						break;
					case 0x302:
						(obj3 as TextBuilder).Append("TLS1.1");
						break;
					case 0x301:
						(obj3 as TextBuilder).Append("TLS1.0");
						break;
					case 0x300:
						(obj3 as TextBuilder).Append("SSL3.0");
						break;
					default:
						(obj3 as TextBuilder).Append(TemplateFormatter.X<object, object, object>("Unknown (", num, ")", 685, 722));
						break;
				}
			}
			catch
			{
				(obj3 as TextBuilder).SetLength(0);
			}
			return ((obj3 as TextBuilder).ToText()) as string;
		}

		/// <summary>
		/// Builds the list of protocols enabled by a mask, testing bit pairs from newest to oldest.
		/// For example, mask 0xC00 gives "Enabling TLS versions: TLS1.2 " with a trailing space,
		/// and mask 0 gives only the prefix.
		/// </summary>
		private string DescribeEnabledProtocols(int mask)
		{
			IConvertible text = "Enabling TLS versions: ";
			if ((mask & 0xc00L) != 0)
			{
				text = AtomFeed.ConcatValues<string, string>(text as string, "TLS1.2 ", 0x36b, 0x352);
			}
			if ((mask & 0x300L) != 0)
			{
				text = AtomFeed.ConcatValues<string, string>(text as string, "TLS1.1 ", 0x1d0, 0x1e9);
			}
			if ((mask & 0xc0L) != 0)
			{
				text = AtomFeed.ConcatValues<string, string>(text as string, "TLS1.0 ", 0x3b0, 0x389);
			}
			if ((mask & 0x30L) != 0)
			{
				text = AtomFeed.ConcatValues<string, string>(text as string, "SSL3.0 ", 0x3f, 6);
			}
			if ((mask & 12L) != 0)
			{
				text = AtomFeed.ConcatValues<string, string>(text as string, "SSL2.0 ", 0x160, 0x159);
			}
			if ((mask & 0xc0000000L) != 0)
			{
				text = AtomFeed.ConcatValues<string, string>(text as string, "UNI ", 170, 0x93);
			}
			if ((mask & 3L) != 0)
			{
				text = (string) text + "PCT1";
			}
			return (string) text;
		}
	}
}
