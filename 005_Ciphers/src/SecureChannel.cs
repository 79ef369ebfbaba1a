/*
 * Wraps a byte connection in an SSL/TLS session through the platform security context calls,
 * acting as client or server. SetOwner resets per-connection state, acquires or reuses credentials
 * and, for a client, sends the first handshake token. Received bytes enter through Append, which
 * buffers them in state.Token and drives ContinueHandshake or DecryptReceived until a step reports
 * no further progress; decrypted bytes are then taken by ReadBytes or pushed to the connection.
 * Fill encrypts outgoing data in chunks sized by ReadStreamSizes. Append locks contextObject and
 * Fill locks state.State, while ReadBytes takes no lock.
 */
using System;
using System.Runtime;
using System.Threading;
using System.Net.Security;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;

namespace Ciphers
{
	/// <summary>
	///  An internal class supporting SSL on systems with an SChannel implementation.
	/// </summary>
	sealed class SecureChannel : ScriptSession, IElement
	{
		/// <summary>
		/// CopyMode equals the mode value 2 for which Fill hands a copy of each plaintext chunk to
		/// SendPending.
		/// </summary>
		private const int DataMode = 1;
		private const int CopyMode = 2;


		/// <summary>
		/// Set only when the handshake completes and cleared by SendShutdown; Fill encrypts only
		/// while it is true.
		/// </summary>
		private bool isConnected;
		/// <summary>
		/// While true, received bytes go to ContinueHandshake and Fill refuses to send.
		/// </summary>
		private bool isHandshaking = false;
		private bool isClient = false;
		private bool requestClientCertificate = false;
		private bool credentialOption = false;
		/// <summary>
		/// When set, VerifyCertificate reports every certificate of the built chain as PEM instead
		/// of only the peer's own.
		/// </summary>
		private bool includeCertChain;
		/// <summary>
		/// Decides whether a peer renegotiation request restarts the handshake or is answered with
		/// an alert, and whether a decryption error closes the connection before throwing.
		/// </summary>
		private bool allowRenegotiation;
		/// <summary>
		/// Bit mask of enabled protocol versions, passed to credential acquisition and described by
		/// DescribeProtocols.
		/// </summary>
		private int protocols;
		private int chainPolicyFlags;

		/// <summary>
		/// headerSize and trailerSize come from ReadStreamSizes and frame the plaintext inside
		/// sendBuffer.
		/// </summary>
		private int headerSize;
		private int trailerSize;
		private string credentialName;
		private string targetName;
		private string credentialSettings;
		/// <summary>
		/// Holds header, up to state.FourthIndex plaintext bytes and trailer for one encrypted
		/// record; allocated by ReadStreamSizes after the handshake.
		/// </summary>
		private byte[] sendBuffer;
		/// <summary>
		/// Can outlive one connection: GetState and SetContext move it between instances, and
		/// SetOwner reuses it when its options match.
		/// </summary>
		private SecureHandle credentials;

		Certificate certificate;
		IConnection connection;

		/// <summary>
		/// Both flags are computed once in the static constructor.
		/// </summary>
		public static bool IsWindowsXp;
		public static bool AlpnSupported;
		/// <summary>
		/// Token is the receive buffer: its first ThirdIndex bytes are held data and, once IsOpen,
		/// the first SecondIndex of those are decrypted plaintext ready to read. FourthIndex is the
		/// largest plaintext chunk per record and Handle is the security context.
		/// </summary>
		private ObjectStack.ConnectionState2 state;

		static SecureChannel()
		{
			IsWindowsXp = false;
			AlpnSupported = false;
			object ag = MelmeTro.FileOps.MakeDir.X<System.OperatingSystem>(SystemInfoHelper.GetOperatingSystem(460, 'ƽ'), 'ǚ', 454);
			// IsWindowsXp is true only when the two version parts read here are 5 and 1;
			// DecryptReceived uses it for a special end-of-session check.
			IsWindowsXp = CatchKeyword.P<System.Version>(ag as System.Version, 323, 375) == 5 && XxteaCipher.T<System.Version>(ag as System.Version, 161, '\u0080') == 1;
			try
			{
				int ai = Cipher64Algorithm.GetLastErrorCode(135, 'Â');
				// The value is split into a high and low 16-bit half; for 0x00060003, an is 6 and
				// am is 3, so AlpnSupported becomes true, while 6.2 gives false and 10.0 gives
				// true. Any exception leaves it false.
				int am = ai & 65535;
				int an = ai >> 16;
				AlpnSupported = an > 6 || (an == 6 && !(am < 3));
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Releases the security context if the object is collected without cleanup; an exception
		/// escaping a finalizer would end the process, so all are swallowed.
		/// </summary>
		~SecureChannel()
		{
			try
			{
				DeleteContext();
			}
			catch
			{ // Suppress any exceptions.
			}
		}

		public void SetCaption(string ag)
		{
			credentialName = ag;
		}

		public void SetDescription(string ag)
		{
			targetName = ag;
		}

		public void SetHidden(bool ag)
		{
			requestClientCertificate = ag;
		}

		public void SetItem(Certificate ag)
		{
			certificate = ag;
		}

		/// <summary>
		/// GetState and SetContext expose credentials as a plain object so another instance can
		/// adopt them; SetContext throws InvalidCastException for any object that is not a
		/// SecureHandle.
		/// </summary>
		public object GetState()
		{
			object ag = credentials;
			return ag;
		}

		public void SetContext(object ag)
		{
			credentials = (SecureHandle)ag;
		}

		public void SetDepth(int ag)
		{
			protocols = ag;
		}

		public void SetSource(ItemCache ag)
		{
		}

		public void SetParent(IConnectionEvents ag)
		{
			SecureChannel am = this;
			object ai = (object)ag;
			am.state.Session = ai as IConnectionEvents;
		}

		/// <summary>
		/// Sets state.IsClosed, which SetOwner reads as permission to reuse existing credentials
		/// whose options match.
		/// </summary>
		public void SetFlag(bool ag)
		{
			SecureChannel am = this;
			bool ai = ag;
			am.state.IsClosed = ai;
		}

		public void SetLocked(bool ag)
		{
			includeCertChain = ag;
		}

		public void SetVisible(bool ag) 
        {
			allowRenegotiation = ag;
        }

		public object GetTag()
		{
			object ag = (object)state.Handle;
			return ag;
		}

		/// <summary>
		/// Stores a comma-separated list of names; BuildAlpnExtension turns it into the extension
		/// sent with the client handshake.
		/// </summary>
		public void SetStringProperty(string ag)
		{
			SecureChannel am = this;
			object ai = (System.IComparable)ag;
			string ai2 = ai as string; 
			am.state.HostName = ai2;
		}

		/// <summary>
		/// Returns the names ParseServerHello collected from the server's reply, comma-joined;
		/// empty until then, since SetOwner clears it.
		/// </summary>
		public string GetNegotiatedProtocol()
		{
			System.IConvertible ag = state.UserName;
			return (string)ag;
		}

		/// <summary>
		/// Binds the channel to a connection and starts a new session. The receive buffer is
		/// reallocated and every counter and flag reset before credentials are handled, and
		/// isHandshaking is set for both roles, so a server waits in handshake mode for the
		/// client's first message.
		/// </summary>
		public void SetOwner(IConnection ag)
		{
			connection = ag;

			object byteArrayObject = new byte[Asn1Codec.SessionBase.ChunkSize];
			state.Token = (byte[])byteArrayObject;
			state.ThirdIndex = 0;
			state.SecondIndex = 0;
			SecureChannel am = this;
			bool ai = false;
			am.state.IsSecure = ai;
			SecureChannel an = this;
			bool ao = false;
			isConnected = ao;
			bool aq = ao;
			an.state.IsOpen = aq;

			SecureChannel ar = this;
			System.ICloneable @as = "";
			ar.state.UserName = (string)@as;
			isHandshaking = true;

			try
			{
				System.IntPtr am3;
				// A missing certificate is passed on as a zero pointer.
				if (certificate == null)
				{
					am3 = System.IntPtr.Zero;
				}
				else
				{
					am3 = certificate.JH();
				}
				bool ag2;
				// Reuse is considered only when IsClosed is set and credentials exist; if the
				// stored options differ from the current ones, the old handle is disposed here so
				// the next step acquires a fresh one.
				ag2 = !state.IsClosed || credentials == null;
				if(!ag2)
				{
					ag2 = credentials.OptionsEqual(protocols, isClient, requestClientCertificate, credentialOption, state.FirstIndex, credentialName, credentialSettings, am3);
					if (!ag2)
					{
						credentials.Dispose();
						credentials = null;
					}
				}
				// New credentials are acquired unless reusable ones survived; any leftover handle
				// is disposed first, and the enabled protocols are logged after acquisition.
				ag2 = state.IsClosed && credentials != null;
				if (!ag2)
				{
					try
					{
						object am2 = null;
						if (credentials != null)
						{
							credentials.Dispose();
							credentials = null;
						}
						am2 = FileOpsState.AcquireCredentialHandle<string, nsoftware.Sys.Internal.Public.SecHandle, string>(protocols, isClient, requestClientCertificate, credentialOption, state.FirstIndex, credentialName, credentialSettings, am3, null, 718, 705);
						credentials = new SecureHandle((nsoftware.Sys.Internal.Public.SecHandle)am2);
						credentials.SetOptions(protocols, isClient, requestClientCertificate, credentialOption, state.FirstIndex, credentialName, credentialSettings, am3);
						state.Session.AddCookies(DescribeProtocols(protocols));
					}
					catch (nsoftware.Sys.Internal.Public.NSSystemException ex)
					{
						// Native failures become CodecException code 273 with the native message;
						// the outer catch below wraps that again.
						object obj = ex;
						object obj2 = obj as nsoftware.Sys.Internal.Public.NSSystemException;
						throw new CodecException((Exception)obj2, 273, Cipher64Algorithm.GetExceptionMessage<Exception>((nsoftware.Sys.Internal.Public.NSSystemException)obj2, 'ϒ', 902));
					}
				}
				// Only the client speaks first; a server waits for data to arrive through Append.
				bool ag3 = !isClient;
				if (!ag3)
				{
					state.Session.AddCookies("Starting secure channel handshake.");
					this.StartHandshake();
				}
				SecureChannel bb = this;
				// Keeps SecondIndex equal to ThirdIndex, both zero here since nothing has been
				// received yet.
				int ai3 = state.ThirdIndex;
				bb.state.SecondIndex = ai3;
			}
			catch (Exception ex2)
			{
				// Every failure during setup reaches the caller as a CodecException.
				object ag4 = ex2;
				throw new CodecException(ag4 as System.Exception);
			}
		}

		/// <summary>
		/// Returns true when bytes can be read: decrypted bytes once the session is open, raw bytes
		/// when it is neither open nor handshaking, and never during the handshake.
		/// </summary>
		public bool IsEmpty()
		{
			bool result;
			if (state.IsOpen)
			{
				result = state.SecondIndex > 0;
			}
			else
			{
				bool ag = isHandshaking;
				if (!ag)
				{
					result = state.ThirdIndex > 0;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		public int ReadBytes(byte[] array, int ai, int am)
		{
			// Limits am by the free space in array and by SecondIndex when open or ThirdIndex
			// otherwise. Example: ThirdIndex 100, SecondIndex 40, am 30 copies 30 bytes, moves 70
			// bytes down and leaves ThirdIndex 70, SecondIndex 10.
			am = SpecialFolderEntry.Minimum(array.Length - ai, am, 297, 318);
			int result;
			bool ag = !state.IsOpen;
			if (!ag)
			{
				int @as = state.SecondIndex;
				am = SpecialFolderEntry.Minimum(@as, am, 739, 756);
			} 
			else
			{
				int @as = state.ThirdIndex;
				am = SpecialFolderEntry.Minimum(@as, am, 751, 760);
			}

			SettingsParser.O<System.Array, System.Array>(state.Token, 0, array, ai, am, 'ǧ', 417);

			// The shift keeps held data starting at index 0, which Append and ProcessReceived rely
			// on when they write at ThirdIndex and hand out bytes from 0.
			SettingsParser.O<System.Array, System.Array>(state.Token, am, state.Token, 0, state.ThirdIndex - am, '¨', 238);

			SecureChannel @as2 = this;
			int @as3 = @as2.state.ThirdIndex - am;
			@as2.state.ThirdIndex = @as3;
			if (state.IsOpen)
			{
				SecureChannel ar = this;
				int ag2 = ar.state.SecondIndex - am;
				ar.state.SecondIndex = ag2;
			}
			// Once the peer has ended the session (IsSecure) and every held byte has been read,
			// the shutdown reply goes out and the connection is reset.
			if (state.IsSecure && state.ThirdIndex == 0)
			{
				SendShutdown();
				connection.SetSinkAndReset(true);
			}
			result = am;
			return result;
		}

		/// <summary>
		/// Entry point for bytes received from the connection; runs under contextObject, which is
		/// released in finally, so the lock call and the Exit must stay paired.
		/// </summary>
		public void Append(byte[] buffer, int offset, int count)
		{
			object ag, ag2;
			CodecBase.EnterLock<object>(ag2 = contextObject, 'G', 72);
			try
			{
				// When count does not fit after ThirdIndex, Token grows to ThirdIndex + count + 1
				// and the whole old buffer is copied over; a 4096-byte Token holding 4000 bytes
				// and receiving 200 becomes 4201 bytes long.
				bool ai = count <= this.state.Token.Length - this.state.ThirdIndex;
				if (!ai)
				{
					ag = new byte[this.state.ThirdIndex + count + 1];
					SettingsParser.O<System.Array, System.Array>(this.state.Token, 0, (byte[])ag, 0, this.state.Token.Length, 'ɽ', 571);
					SecureChannel am = this;
					object ai3 = ag as byte[];
					am.state.Token = ai3 as byte[];
				}

				// The bytes are placed after the held data, but ThirdIndex is advanced inside
				// ProcessReceived, which also treats a count of 0 as a disconnect.
				SettingsParser.O<System.Array, System.Array>(buffer, offset, this.state.Token, this.state.ThirdIndex, count, '͙', 799);
				ProcessReceived(count);
			}
			finally
			{
				System.Threading.Monitor.Exit(ag2);
			}
		}

		/// <summary>
		/// Advances ThirdIndex by the new count and loops over handshake or decryption steps while
		/// each returns true. A count of 0 is a disconnect: during a handshake it is logged and
		/// handshaking stops, so the block below hands whatever is held to the connection.
		/// </summary>
		private void ProcessReceived(int ag)
		{
			object str;

			int ag2;
			if (ag == 0)
			{
				if (isHandshaking)
				{
					str = "Remote end disconnected during SSL handshake.";
					state.Session.AddCookies(str as string);
					isHandshaking = false;
				}
			}
			else
			{
				SecureChannel am = this;
				int ai = am.state.ThirdIndex + ag;
				am.state.ThirdIndex = ai;
				if (isHandshaking)
				{
					state.Session.AddCookies(FeedSource.ConcatParts<object, object, object>("Receiving ", (object)ag, " bytes of handshake data.", 'ϱ', 931));
				}
				bool am2 = state.IsOpen || isHandshaking;
				while (am2)
				{
					// A server that saw a renegotiation request (IsReady, set by DecryptReceived)
					// returns to handshake mode inside the loop, so the next step processes the
					// client's new handshake.
					bool ai2 = state.IsReady && !isClient;
					if (ai2)
					{
						isHandshaking = true;
						SecureChannel am4 = this;
						bool ai3 = false;
						am4.state.IsReady = ai3;
					}
					if (isHandshaking)
					{
						am2 = ContinueHandshake();
					}
					else
					{
						if (state.IsOpen)
						{
							am2 = DecryptReceived();
						}
						else
						{
							am2 = false;
						}
					}
				}
			}
			// A client renegotiation is still pending here, since the loop only handles the server
			// case; the client sends a fresh handshake and both roles end in handshake mode.
			if (state.IsReady)
			{
				if (isClient)
				{
					this.StartHandshake();
				}
				isHandshaking = true;
				SecureChannel am5 = this;
				bool ai4 = false;
				am5.state.IsReady = ai4;
			}
			// Outside the handshake, ready data is handed to the connection. WriteBytes returns how many
			// bytes it took, and only that many are removed from both counters and shifted out.
			if (!isHandshaking)
			{
				ag2 = (state.IsOpen ? state.SecondIndex : state.ThirdIndex);
				ag2 = connection.WriteBytes(state.Token, 0, ag2);
				if (state.IsOpen)
				{
					SecureChannel arx = this;
					int ai5 = arx.state.SecondIndex - ag2;
					arx.state.SecondIndex = ai5;
				}
				SecureChannel arxx = this;
				int ai6 = arxx.state.ThirdIndex - ag2;
				arxx.state.ThirdIndex = ai6;

				SettingsParser.O<System.Array, System.Array>(state.Token, ag2, state.Token, 0, state.ThirdIndex, '˳', 693);
			}
			// When the session has ended and the buffer is drained, the connection is reset.
			if (state.IsSecure && state.ThirdIndex == 0)
			{
				connection.SetSinkAndReset(true);
			}
		}

		/// <summary>
		/// Sends am bytes from array at ai under the state.State lock. Pending errors surface
		/// first, and during the handshake a SocketException 10035 is thrown. Once connected, data
		/// is encrypted in chunks of at most state.FourthIndex bytes, so 40000 bytes with a limit
		/// of 16384 go out as 16384, 16384 and 7232.
		/// </summary>
		public void Fill(byte[] array, int ai, int am, int an)
		{
			object arxxx;
			CodecBase.EnterLock<object>(arxxx = state.State, '®', 161);
			try
			{
				this.ThrowPendingErrors();
				bool ag = isHandshaking;
				if (ag)
				{
					throw new SocketException(10035);
				}
				bool ai2 = isConnected;
				if (ai2)
				{
					int ai3 = 0;
					while (am > 0)
					{
						int ag2 = SpecialFolderEntry.Minimum(am, state.FourthIndex, 804, 819);
						// The plaintext goes right after headerSize in sendBuffer, leaving room
						// for header and trailer; Encrypt's result is the length of sendBuffer
						// that is then sent.
						SettingsParser.O<System.Array, System.Array>(array, ai, this.sendBuffer, headerSize, ag2, '¬', 234);
						int @as = 0;
						try
						{
							@as = SetcElement.Encrypt<nsoftware.Sys.Internal.Public.SecHandle>(this.sendBuffer, headerSize, trailerSize, ag2, state.Handle, 727, 741);
						}
						catch (nsoftware.Sys.Internal.Public.NSSystemException ai4)
						{
							object ai5 = ai4;
							object ai6 = ai5 as nsoftware.Sys.Internal.Public.NSSystemException;
							throw new CodecException((Exception)ai6, 283, Cipher64Algorithm.GetExceptionMessage<Exception>((nsoftware.Sys.Internal.Public.NSSystemException)ai6, 'ĸ', 364));
						}
						// SendWithAction gets the encrypted length to send and, as its last
						// argument, the plaintext chunk length.
						connection.SendWithAction(this.sendBuffer, 0, @as, 1, ag2);
						// Mode 2 passes SendPending a copy of this plaintext chunk, mode 3 passes
						// null, and other modes skip it.
						if (an == 2)
						{
							object byteArrayObject = new byte[ag2];
							SettingsParser.O<System.Array, System.Array>(array, ai, (byte[])byteArrayObject, 0, ag2, 'Ϩ', 942);
							connection.SendPending(byteArrayObject as byte[]);
						}
						else
						{
							bool cmp = an == 3;
							if (cmp)
							{
								connection.SendPending(null);
							}
						}
						am -= ag2;
						ai += ag2;
						ai3 += ag2;
					}
				}
				else
				{
					// Before the channel is secured, bytes go out unencrypted. Once a secured
					// session has ended (shutdown sent or the peer's close received), nothing more
					// is sent: WSAESHUTDOWN (10058).
					if (state.IsOpen || state.IsSecure)
					{
						throw new SocketException(10058);
					}
					// Unsecured bytes go out with the caller's mode and length unchanged.
					connection.SendWithAction(array, ai, am, an, am);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(arxxx);
			}
		}

		/// <summary>
		/// Constructs and sends the client handshake to the server.
		/// </summary>
		private void StartHandshake()
		{
			nsoftware.Sys.Internal.Public.SecBuffer secBuffer;
			uint cm = 49436u;
			uint ultl1 = 0u;
			ulong ultl2 = 0uL;
			int num;

			secBuffer = default(nsoftware.Sys.Internal.Public.SecBuffer);
			// An extension is built only when HostName lists names; on systems without support it
			// is dropped with a warning and the handshake goes on without it.
			object huf1 = (object)BuildAlpnExtension();
			num = 0;
			bool ai = !(huf1 is byte[]) || AlpnSupported;
			if (!ai)
			{
				huf1 = (object)null;
				bool ag = (state.Session != null);
				if (ag)
					state.Session.AddCookies("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
			}
			// The two calls differ only in the extension bytes and the length passed with them.
			bool ag2 = (byte[])huf1 != null;
			if (!ag2)
			{
				num = MirorelAliasKeyword.InitSecurityContext<nsoftware.Sys.Internal.Public.SecHandle, string>(credentials.GetHandle(), targetName, cm, ref ultl1, ref ultl2, ref state.Handle, null, 0u, ref secBuffer, 'ƒ', 'Ǟ');
			}
			else
			{
				num = MirorelAliasKeyword.InitSecurityContext<nsoftware.Sys.Internal.Public.SecHandle, string>(credentials.GetHandle(), targetName, cm, ref ultl1, ref ultl2, ref state.Handle, (byte[])huf1, 18u, ref secBuffer, '̼', 'Ͱ');
			}
			// Only status 590610 with a non-empty output buffer sends anything; isHandshaking is
			// set after sending, and the output buffer is freed in finally even if logging or
			// sending throws.
			bool ag3 = num != 590610L || secBuffer.cbBuffer == 0 || !GoAwayFrame.IsDifferentHandle(KeyScheduleCipher.ReadPvBuffer(secBuffer, 239, 'à'), System.IntPtr.Zero, '̧', 854);
			if (!ag3)
			{
				try
				{
					ag3 = state.Session != null;
					if (ag3)
					{
						state.Session.AddCookies(DescribeCipherSuites(DisposalHelper.q(secBuffer, 'Ξ', 926)));
						state.Session.AddCookies(FeedSource.ConcatParts<object, object, object>("Sending ", (object)secBuffer.cbBuffer, " bytes of handshake data.", 'Ű', 290));
					}
					SendBuffer(secBuffer);
					isHandshaking = true;
				}
				finally
				{
					nsoftware.Sys.Internal.Public.SSLSockFilter.FreeContextBuffer(secBuffer);
				}
			}
		}

		/// <summary>
		/// Runs one handshake step over the held input and returns true when another step should
		/// follow at once. The status num decides whether output is sent, more input awaited, the
		/// session completed or the connection closed.
		/// </summary>
		private bool ContinueHandshake()
		{
			object huf;
			huf = (object)new nsoftware.Sys.Internal.Public.SecBuffer[2];
			nsoftware.Sys.Internal.Public.SecBuffer secBuffer;
			secBuffer = default(nsoftware.Sys.Internal.Public.SecBuffer);
			uint flags2;
			uint ultl1 = 0u;
			ulong ultl2 = 0uL;
			int num = 0;
			flags2 = 49436u;
			// ai is true on the server side, so @as names the peer's role for messages: "client"
			// when serving, "server" when connecting.
			bool ai = !isClient;
			System.Collections.IEnumerable @as = ai ? "client" : "server";
			bool ag;
			bool result;
			// A server asking for a client certificate ORs bit 2 into the request flags.
			if (ai && requestClientCertificate)
			{
				flags2 |= 2u;
			}
			num = YRR.s<nsoftware.Sys.Internal.Public.SecHandle>(state.Token, (nsoftware.Sys.Internal.Public.SecBuffer[])huf, flags2, credentials.GetHandle(), ai, state.ThirdIndex, state.SecondIndex, ref secBuffer, ref state.Handle, ref ultl1, ref ultl2, 169, 146);

			// Output is logged and sent when num is 0 or 590610, or when it is negative and bit
			// 16384 is set in the returned attributes, so a token produced along with a failure
			// still reaches the peer.
			ag = num != 0L && num != 590610L && (num >= 0 || (ultl1 & 16384u) == 0u);
			if (!ag)
			{
				// The server role describes the peer's message when its handshake type byte is 1;
				// the client role parses a reply of type 2, logging version and cipher and
				// collecting names for GetNegotiatedProtocol. These results do not steer the flow,
				// since ag is reassigned below.
				if (ai)
				{
					ag = GetHandshakeType(state.Token) == 1;
					if (ag)
					{
						state.Session.AddCookies(DescribeCipherSuites(state.Token));
						state.Session.AddCookies(DescribeVersion(DisposalHelper.q(secBuffer, ',', 44)));
						state.Session.AddCookies(DescribeSelectedCipher(DisposalHelper.q(secBuffer, 'Đ', 272)));
					}
				}
				else
				{
					ag = GetHandshakeType(state.Token) == 2;
					if (ag)
					{
						int recordLength = 0;
						ag = this.ParseServerHello(state.Token, ref recordLength);
						if (ag)
						{
							state.Session.AddCookies(DescribeVersion(state.Token));
							state.Session.AddCookies(DescribeSelectedCipher(state.Token));
							ag = recordLength < 16384;
							if (!ag)
							{
								state.Session.AddCookies("Error in response record: The server returned a record larger than the maximum supported size (16K).");
							}
						}
					}
				}
				ag = secBuffer.cbBuffer == 0 || !GoAwayFrame.IsDifferentHandle(KeyScheduleCipher.ReadPvBuffer(secBuffer, 601, 'ɖ'), System.IntPtr.Zero, 'ʅ', 756);
				if (!ag)
				{
					try
					{
						state.Session.AddCookies(FeedSource.ConcatParts<object, object, object>("Sending ", (object)secBuffer.cbBuffer, " bytes of handshake data.", 'ɚ', 520));
						SendBuffer(secBuffer);
					}
					finally
					{
						WrappedEncoding.FreeSecurityBuffer(secBuffer, 192, 152);
					}
				}
			}
			// Status -2146893032 returns false without touching the counters, so the loop in
			// ProcessReceived stops and the partial input waits for the next Append.
			ag = num != -2146893032;
			if (!ag)
			{
				result = false;
			}
			else
			{
				// Any other negative status ends the handshake: the error goes through
				// NotifyHandshakeDone and the connection is closed.
				ag = num >= 0;
				if (!ag)
				{
					System.IConvertible huf4 = Sha1Hash.FormatText<object, string>("Error during handshake: {0}", RequestSettings.GetErrorMessage(num, 889, 890), 571, 587);
					isHandshaking = false;
					NotifyHandshakeDone(new CodecException(276, (object)huf4 as string));
					CloseConnection();
					return false;
				}
				SecureChannel cn = this;
				// Consumed input is discarded by cutting ThirdIndex back to SecondIndex;
				// SaveExtraBuffers then adjusts ThirdIndex from the buffers returned by the step.
				int zeroPaddedLength = state.SecondIndex;
				cn.state.ThirdIndex = zeroPaddedLength;
				SequenceEncoder2.SaveExtraBuffers(state.Token, (nsoftware.Sys.Internal.Public.SecBuffer[])huf, ref state.ThirdIndex, 'ƽ', 'Ǉ');
				// Status 0 completes the handshake. The peer's certificate is checked when acting
				// as client, or as a server that requested one.
				ag = num == 0L;
				if (ag)
				{
					bool ag2;
					ag2 = ai && !requestClientCertificate;
					if (!ag2)
					{
						System.IntPtr certContext = System.IntPtr.Zero;
						System.String certStatus = null;
						System.String certSubject = null;
						System.String certIssuer = null;
						System.String certEncoded = null;
						int certErr = 0;
						try
						{
							certErr = NativeHelpers.QuerySecurityAttribute<nsoftware.Sys.Internal.Public.SecHandle>(state.Handle, ref certContext, 59, '?');
							ag2 = certErr == 0L;
							if (!ag2)
							{
								System.IConvertible message = IdleFilter.ConcatStrings<string, string, string, string>("Can't find ", (string)@as, " certificate. Error ", RsaPrivateKey.FormatValue<string>(ref certErr, "X8", 'Ϛ', 916), 364, 335);
								state.Session.AddCookies((string)message);
								ReportError((Exception)new CodecException(280, (string)message));
							}
							else
							{
								// A server verifying a client passes an empty name and flag 1; a
								// client passes targetName and flag 2.
								certErr = this.VerifyCertificate(certContext, ai ? "" : targetName, (uint)(ai ? 1 : 2), ref certStatus, ref certSubject, ref certIssuer, ref certEncoded);
								ag2 = certErr == 0L;
								if (!ag2)
								{
									System.IConvertible message = IdleFilter.ConcatStrings<string, string, string, string>("Error verifying ", (object)@as as string, " certificate: ", RsaPrivateKey.FormatValue<string>(ref certErr, "X8", '\u001F', 81), 894, 861);
									state.Session.AddCookies((object)message as string);
									ReportError((Exception)new CodecException(280, (object)message as string));
								}
							}
							// The one-element array lets the session's Authorize handler overturn
							// the verification result; the connection is aborted only if the value
							// is false afterwards.
							bool[] v0 = new bool[1];
							v0[0] = certErr == 0L;
							object huf5 = (bool[])v0;
							state.Session.Authorize(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(certEncoded), certSubject, certIssuer, certStatus, (bool[])huf5);

							ag2 = ((bool[])huf5)[0];
							if (!ag2)
							{
								state.Session.AddCookies(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)@as, " certificate verification failed. Aborting connection...", 1012, 911));
								System.Exception module = new SystemException(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)@as as string, " certificate verification failed. Connection aborted.", 239, 148));
								isHandshaking = false;
								NotifyHandshakeDone((System.SystemException)(object)module);
								CloseConnection();
								return false;
							}
						}
						finally
						{
							// The certificate context is freed on every path, including the early
							// returns above.
							ag2 = !GoAwayFrame.IsDifferentHandle(certContext, System.IntPtr.Zero, 'ǽ', 396);
							if (!ag2)
							{
								Sha224Algorithm.FreeCertContext(certContext, 529, 571);
							}
						}
					}
					// Success turns on both isConnected and IsOpen, logs the negotiated
					// parameters, reads the record sizes Fill needs and calls NotifyHandshakeDone
					// with null.
					isHandshaking = false;
					SecureChannel cu = this;
					bool ag4;
					isConnected = ag4 = true;
					bool cq = ag4;
					cu.state.IsOpen = cq;
					state.Session.AddCookies(this.GetConnectionInfo());
					this.ReadStreamSizes();
					NotifyHandshakeDone(null);
				}
				// Status 590624 is logged as a client certificate request and keeps the loop
				// running; otherwise the loop continues only if unprocessed bytes remain beyond
				// SecondIndex.
				ag = num == 590624L;
				if (ag)
				{
					state.Session.AddCookies("Client certificate requested from server.");
					result = true;
				}
				else
				{
					result = this.state.ThirdIndex > this.state.SecondIndex;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the certificate as PEM text under the CERTIFICATE label; empty DER output throws
		/// a bare Exception, which aborts VerifyCertificate.
		/// </summary>
		private string GetCertificatePem(System.IntPtr retVal)
		{
			System.Array arxx = PublicEcKeyReader.GetDerBytes(retVal, 'ǚ', 391);
			bool ag = arxx is byte[] && ((byte[])arxx).Length != 0;
			if (!ag)
			{
				throw new System.Exception();
			}
			System.Array arxxr = Asn1Codec.PemEncodingHelper.WrapPemLabel(Asn1Codec.PemEncodingHelper.CloneBytes((byte[])arxx), "CERTIFICATE");
			System.ICloneable arxxxs = Asn1Codec.PemEncodingHelper.DecodeAsciiText((byte[])arxxr);
			return (string)arxxxs;
		}
		


		/// <summary>
		/// Decrypts held input from SecondIndex to ThirdIndex into four buffers and returns true
		/// while undecrypted bytes remain after the plaintext. Status -2146893032 returns false at
		/// once so the partial record waits for more data.
		/// </summary>
		private bool DecryptReceived()
		{
			object e;
			e = (object)new nsoftware.Sys.Internal.Public.SecBuffer[4];
			int ag = LastStatement.DecryptBuffer<nsoftware.Sys.Internal.Public.SecHandle>((nsoftware.Sys.Internal.Public.SecBuffer[]) e, state.Handle, state.Token, state.SecondIndex, state.ThirdIndex, 390, 451);
			bool result;
			bool ag2 = ag == -2146893032;
			if (ag2)
			{
				result = false;
			}
			else
			{
				// On the XP path a status of 0 is rechecked: if one of buffers 1 to 3 has type 1
				// and size 0 and the record's first byte is 21, the result is treated as status
				// 590615.
				ag2 = IsWindowsXp && ag == 0L;
				if (ag2)
				{
					for (int i = 1; i < ((nsoftware.Sys.Internal.Public.SecBuffer[])e).Length; i++)
					{
						ag2 = ((nsoftware.Sys.Internal.Public.SecBuffer[])e)[i].BufferType != 1u || ((nsoftware.Sys.Internal.Public.SecBuffer[])e)[i].cbBuffer != 0;
						if (!ag2)
						{
							ag2 = state.Token[state.SecondIndex] == 21;
							if (ag2)
							{
								ag = 590615;
							}
							break;
						}
					}
				}
				// End of session: IsSecure marks it and IsOpen turns off, which stops the receive
				// loop; if still connected, the shutdown reply is sent right away.
				ag2 = ag == 590615L;
				if (ag2)
				{
					SecureChannel arx = this;
					bool ag3 = true;
					arx.state.IsSecure = ag3;
					SecureChannel arxx = this;
					bool ag4 = false;
					arxx.state.IsOpen = ag4;
					state.Session.AddCookies("Remote end signaled end of session.");
					ag2 = isConnected;
					if (ag2)
					{
						SendShutdown();
					}
				}
				else if (ag == 590625L)
				{
					// A renegotiation request is honoured by setting IsReady for ProcessReceived,
					// or refused with alert reason 100.
					if (allowRenegotiation)
					{
						SecureChannel aru = this;
						bool hu1 = true;
						aru.state.IsReady = hu1;
					}
					else
					{
						state.Session.AddCookies("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
						SendAlert(false, 100);
					}
				}
				else if (ag != 0L)
				{
					// Any other failure throws CodecException 284; the connection is closed first
					// only when renegotiation is not allowed.
					if (!allowRenegotiation)
					{
						CloseConnection();
					}
					object o = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Error decrypting data: ", RequestSettings.GetErrorMessage(ag, 569, 570), 527, 628);
					throw new CodecException(284, o as string);
				}
				// LocateSslData moves both counters to match the returned buffers; the result then
				// says whether another pass is needed.
				Sha256Hash.LocateSslData(state.Token, e as nsoftware.Sys.Internal.Public.SecBuffer[], ref state.SecondIndex, ref state.ThirdIndex, 783, 'Ϳ');
				result = state.IsOpen && state.ThirdIndex > state.SecondIndex;
			}
			return result;
		}

		/// <summary>
		/// Builds the chain for the peer certificate, checks it against chainPolicyFlags and
		/// serverName, and returns the policy error code, 0 on success, while filling subject,
		/// issuer, a readable status and the PEM text. Chain building and policy call failures go
		/// through Fail, which always throws, so they leave as exceptions.
		/// </summary>
		private int VerifyCertificate(System.IntPtr certContext, string serverName, uint certificateFlags, ref string certStatus, ref string certSubject, ref string certIssuer, ref string certEncoded)
		{
			System.IntPtr chainContext = System.IntPtr.Zero;
			certEncoded = "";
			int num = 0;
			certSubject = ListSorter.f(certContext, 'ͥ', 840);
			certIssuer = ResourcePath.ResolveIssuer(certContext, 3, 'A');

			try
			{
				try
				{
					chainContext = Sha384Hash.GetCertChain(certContext, this.retryCounter, 565, 521);
				}
				catch (nsoftware.Sys.Internal.Public.NSSystemException ex)
				{
					object obj = ex;
					num = 274;
					Fail((Exception)new CodecException((Exception)(nsoftware.Sys.Internal.Public.NSSystemException)obj));
					return num;
				}
				nsoftware.Sys.Internal.Public.CERT_CHAIN_POLICY_STATUS policyStatus;
				policyStatus = default(nsoftware.Sys.Internal.Public.CERT_CHAIN_POLICY_STATUS);
				bool ag = Pbkdf2.VerifyChainPolicy<string>(serverName, chainContext, certificateFlags, chainPolicyFlags, ref policyStatus, 'ł', 'Ű');
				if (!ag)
				{
					num = 275;
					System.ICloneable message = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Cannot verify certificate chain: ", ByteSourceStream.GetLastErrorText(429, 459), 307, 328);
					Fail((Exception)new CodecException(275, (object)message as string));
					return num;
				}

				num = (int)policyStatus.dwError;
				// certStatus starts as name and code in eight hex digits, then the message is
				// appended: serverName "host" and code 2148204815 give "host [800B010F] The
				// certificate's CN name does not match the passed value."; code 0 is replaced by
				// plain OK.
				certStatus = IdleFilter.ConcatStrings<string, string, string, string>(serverName, " [", MelmeTro.FeedOps.Search.ConvertToText<string>(ref policyStatus.dwError, "X8", '̹', 850), "] ", 542, 573);
				switch (policyStatus.dwError)
				{
					case 0u:
						certStatus = "OK";
						break;
					case 2148081680u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "The certificate or signature has been revoked.", 19, 104);
						break;
					case 2148081683u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "Since the revocation server was offline, the called function was not able to complete the revocation check.", 887, 780);
						break;
					case 2148098052u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "The signature of the certificate cannot be verified.", 533, 622);
						break;
					case 2148098073u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "The certificate's basic constraints are invalid or missing.", 935, 988);
						break;
					case 2148204801u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "A required certificate is not within its validity period.", 71, 60);
						break;
					case 2148204802u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "The validity periods of the certification chain do not nest correctly.", 381, 262);
						break;
					case 2148204803u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "A certificate that can only be used as an end-entity is being used as a CA or visa versa.", 523, 624);
						break;
					case 2148204806u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "A certificate is being used for a non permitted purpose.", 186, 193);
						break;
					case 2148204809u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.", 566, 589);
						break;
					case 2148204810u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "A chain of certificates was not correctly created.", 343, 300);
						break;
					case 2148204812u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "A certificate in the chain has been explicitly revoked by its issuer.", 260, 383);
						break;
					case 2148204813u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "The root certificate is a testing certificate and policy settings disallow test certificates.", 205, 182);
						break;
					case 2148204814u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "The revocation process could not continue. The certificates could not be checked.", 545, 602);
						break;
					case 2148204815u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "The certificate's CN name does not match the passed value.", 527, 628);
						break;
					case 2148204816u:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "The certificate is not valid for the requested usage.", 852, 815);
						break;
					default:
						certStatus = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(certStatus, "(unknown status code)", 72, 51);
						break;
				}

				bool ag2;
				// With includeCertChain and a chain available, every element of every chain is
				// appended as PEM, separated by CRLF; otherwise only the peer's own certificate is
				// encoded.
				if (includeCertChain) {
					ag2 = !GoAwayFrame.IsDifferentHandle(chainContext, System.IntPtr.Zero, '̲', 835);
				} else {
					ag2 = true;
				}
				
				if (!ag2)
				{
					System.IntPtr chain = FeedbackCipher32.GetCertificateChain(chainContext, 150, 174);
					int chainCount = AsnPublicKeyAlgorithm.H(chainContext, 915, 975);
					for (int chainIndex = 0; chainIndex < chainCount; chainIndex++)
					{
						System.IntPtr element = SplitFileWriter.NextElement(chain, 'ƣ', 455);
						int elementCount = YxI.M(chain, 'ʷ', 661);
						// The inner loop also stops at an element with no certificate context.
						for (int elementIndex = 0; elementIndex < elementCount && nsoftware.Sys.Internal.Public.CertMgrLib.GetCertContext(element) != System.IntPtr.Zero; elementIndex++)
						{
							System.IntPtr elementContext = ProxySettings.GetCertChainElement(element, 229, 174);
							if (certEncoded.Length > 0)
							{
								certEncoded = string.Concat(certEncoded, "\r\n");
							}
							certEncoded = string.Concat(certEncoded, this.GetCertificatePem(elementContext));
							element = nsoftware.Sys.Internal.Public.CertMgrLib.GetNextChainElem(element);
						}
						chain = nsoftware.Sys.Internal.Public.CertMgrLib.GetNextChain(chain);
					}
				}
				else
				{
					certEncoded = this.GetCertificatePem(certContext);
				}
			}
			finally
			{
				// The chain is freed on every path, including the early returns.
				if (chainContext != System.IntPtr.Zero)
				{
					nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateChain(chainContext);
				}
			}
			return num;
		}

		/// <summary>
		/// Reads the header, maximum message and trailer sizes of the new session and sizes
		/// sendBuffer to hold one full record; sizes 5, 16384 and 36 would give 16425 bytes. A
		/// failed query or allocation throws through Fail.
		/// </summary>
		private void ReadStreamSizes()
		{
			nsoftware.Sys.Internal.Public.SecPkgContext_StreamSizes secPkgContext_StreamSizes;
			secPkgContext_StreamSizes = default(nsoftware.Sys.Internal.Public.SecPkgContext_StreamSizes);
			int num;
			num = ItemCallbackForwarder.QueryStreamSizes<nsoftware.Sys.Internal.Public.SecHandle>(state.Handle, ref secPkgContext_StreamSizes, 671, 752);
			bool ok;
			ok = num == 0L;
			if (!ok)
			{
				Fail(new SystemException(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Could not retrieve needed SSL parameters from the system: 0x", RsaPrivateKey.FormatValue<string>(ref num, "x", 'ƽ', 499), 884, 783)));
			}
			else
			{
				headerSize = secPkgContext_StreamSizes.cbHeader;
				SecureChannel am = this;
				int ai = secPkgContext_StreamSizes.cbMaximumMessage;
				am.state.FourthIndex = ai;
				this.trailerSize = secPkgContext_StreamSizes.cbTrailer;
				try
				{
					this.sendBuffer = new byte[headerSize + state.FourthIndex + this.trailerSize];
				}
				catch (SystemException ex)
				{
					object obj = ex;
					Fail((System.Exception)(SystemException)obj);
				}
			}
		}

		/// <summary>
		/// Delivers an error without throwing: non-CodecException errors are wrapped, the
		/// connection's OnHostError gets the CodecException and, if the session is a
		/// CryptoProviderBase, OnResult gets its code and message.
		/// </summary>
		private void ReportError(System.Exception ag)
		{
			object ai;
			bool @as = ag is CodecException;
			if (@as)
			{
				ai = (CodecException)ag;
			}
			else
			{
				ai = new CodecException(ag);
			}
			@as = this.connection == null;
			if (!@as)
			{
				connection.OnHostError(ai as CodecException);
			}
			bool an = state.Session == null;
			if (!an)
			{
				object huf3 = (object)state.Session as CryptoProviderBase;
				an = huf3 as CryptoProviderBase == null;
				if (!an)
				{
					(huf3 as CryptoProviderBase).OnResult(((CodecException)ai).GetCode(), Cipher64Algorithm.GetExceptionMessage<Exception>(ag, 'ˢ', 694));
				}
			}
		}

		/// <summary>
		/// Sends a handshake or alert token as one block with action 1 and does nothing when no
		/// connection is attached; the caller frees the native buffer.
		/// </summary>
		private void SendBuffer(nsoftware.Sys.Internal.Public.SecBuffer ag)
		{
			object ai = DisposalHelper.q(ag, 'ȴ', 564);

			bool am = connection == null;
			if (!am)
			{
				connection.SendWithAction((byte[])ai, 0, ((byte[])ai).Length, 1, ((byte[])ai).Length);
			}
		}

		/// <summary>
		/// Deletes the security context at most once, since state.Handle is cleared after deletion.
		/// </summary>
		private void DeleteContext()
		{
			bool ag = (object)state.Handle == null;
			if (!ag)
			{
				nsoftware.Sys.Internal.Public.WinSSL.DeleteSecurityContext.Invoke(state.Handle);
				SecureChannel am = this;
				object ai = null;
				am.state.Handle = ai as nsoftware.Sys.Internal.Public.SecHandle;
			}
		}

		/// <summary>
		/// Sends the shutdown notification to the remote end.
		/// </summary>
		private void SendShutdown()
		{
			nsoftware.Sys.Internal.Public.SecBuffer secBuffer;
			// Only a connected session sends the shutdown token; if ApplyControl returns a
			// negative status the method returns with isConnected still true, so a later call can
			// try again.
			bool aq = !isConnected;
			if (!aq)
			{
				secBuffer = default(nsoftware.Sys.Internal.Public.SecBuffer);
				uint ultl1 = 0u;
				ulong ultl2 = 0uL;
				aq = StatementParser.ApplyControl(ref secBuffer, ref state.Handle, 695, 728) >= 0;
				int @as;
				uint cm;
				if (!aq)
				{
					return;
				}
				cm = 49436u;
				// The token comes from InitSecurityContext with no input; a negative status or
				// empty output sends nothing.
				@as = MirorelAliasKeyword.InitSecurityContext<nsoftware.Sys.Internal.Public.SecHandle, string>(credentials.GetHandle(), targetName, cm, ref ultl1, ref ultl2, ref state.Handle, null, 0u, ref secBuffer, 'ϕ', 'Ι');
				aq = @as < 0;
				if (!aq)
				{
					aq = !GoAwayFrame.IsDifferentHandle(KeyScheduleCipher.ReadPvBuffer(secBuffer, 34, '-'), System.IntPtr.Zero, '̗', 870) || secBuffer.cbBuffer == 0;
					if (!aq)
					{
						try
						{
							SendBuffer(secBuffer);
						}
						finally
						{
							nsoftware.Sys.Internal.Public.SSLSockFilter.FreeContextBuffer(secBuffer);
						}
					}
				}
				// isConnected is cleared even when no record was sent, so shutdown never repeats
				// and Fill sends nothing more.
				isConnected = false;
			}
		}
		
		/// <summary>
		/// Sends the shutdown token, keeping any failure as the last exception instead of throwing,
		/// so it can run on error paths such as CloseConnection.
		/// </summary>
		public void Detach()
		{
			try
			{
				SendShutdown();
			}
			catch (System.Exception ag)
			{
				((CryptoProviderBase)this).SetLastException(ag as Exception);
			}
		}

		/// <summary>
		/// Attempts an orderly shutdown, then closes at once if the session is a TcpProxyControl.
		/// </summary>
		private void CloseConnection()
		{
			Detach();
			object huin4;
			bool ag = state.Session != null;
			if (ag)
			{
				huin4 = (object)state.Session as Asn1Codec.TcpProxyControl;
				ag = huin4 as Asn1Codec.TcpProxyControl == null;
				if (!ag)
				{
					((Asn1Codec.TcpProxyControl)huin4).CloseNow();
				}
			}
		}

		/// <summary>
		/// Builds an alert token for the current context, marking the server side with !isClient
		/// and passing sendStatusOk and the reason code; a negative status throws CodecException
		/// and an empty token is not sent.
		/// </summary>
		private void SendAlert(bool sendStatusOk, int reasonCode)
		{
			nsoftware.Sys.Internal.Public.SecBuffer secBuffer;
			secBuffer = default(nsoftware.Sys.Internal.Public.SecBuffer);
			uint ultl1 = 49436u;
			int num = SetElement.BuildAlert<nsoftware.Sys.Internal.Public.SecHandle, nsoftware.Sys.Internal.Public.SecHandle>(ref secBuffer, credentials.GetHandle(), state.Handle, ultl1, !isClient, sendStatusOk, (uint)reasonCode, 230, 211);
			bool ag = num >= 0;
			if (!ag)
			{
				throw new CodecException(Sha1Hash.FormatText<object, string>("Error during build alert message: {0}", RequestSettings.GetErrorMessage(num, 935, 932), 799, 879));
			}
			ag = !GoAwayFrame.IsDifferentHandle(KeyScheduleCipher.ReadPvBuffer(secBuffer, 543, 'Ȑ'), System.IntPtr.Zero, 'r', 3) || secBuffer.cbBuffer == 0;
			if (!ag)
			{
				try
				{
					SendBuffer(secBuffer);
				}
				finally
				{
					nsoftware.Sys.Internal.Public.SSLSockFilter.FreeContextBuffer(secBuffer);
				}
			}
		}


		/// <summary>
		/// Formats the negotiated protocol, cipher, hash and key exchange with their strengths into
		/// one line for the session log; unknown identifiers appear as hex, and a failed query
		/// gives a fixed message.
		/// </summary>
		private string GetConnectionInfo()
		{
			nsoftware.Sys.Internal.Public.SecPkgContext_ConnectionInfo secPkgContext_ConnectionInfo;
			secPkgContext_ConnectionInfo = default(nsoftware.Sys.Internal.Public.SecPkgContext_ConnectionInfo);
			System.IConvertible ier;
			uint num2;
			System.Collections.IEnumerable @as;
			bool ag = AsymmetricKeyGetter.J<nsoftware.Sys.Internal.Public.SecHandle>(state.Handle, ref secPkgContext_ConnectionInfo, '+', 'w') == 0L;
			if (!ag)
			{
				@as = "Connection info not available.";
			}
			else
			{
				ier = "Negotiated SSL parameters:";
				num2 = 0u;
				ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, " Protocol: ", 151, 236);
				// Each protocol has two bit values that map to one name, so 1024 and 2048 both
				// print TLS1.2.
				switch (secPkgContext_ConnectionInfo.dwProtocol)
				{
					case 1u:
					case 2u:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, "PCT1", 920, 995);
						break;
					case 4u:
					case 8u:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, "SSL2", 809, 850);
						break;
					case 16u:
					case 32u:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, "SSL3", 857, 802);
						break;
					case 64u:
					case 128u:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, "TLS1", 199, 188);
						break;
					case 256u:
					case 512u:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, "TLS1.1", 751, 660);
						break;
					case 1024u:
					case 2048u:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, "TLS1.2", 648, 755);
						break;
					default:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, MelmeTro.FeedOps.Search.ConvertToText<string>(ref secPkgContext_ConnectionInfo.dwProtocol, "X8", '.', 69), 1003, 912);
						break;
				}
				ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, " Cipher: ", 379, 256);
				ushort num4 = secPkgContext_ConnectionInfo.aiCipher;
				switch (num4)
				{
					case 26625:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, "RC4", 45, 86);
						break;
					case 26115:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, "Triple DES", 809, 850);
						break;
					case 26114:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, "RC2", 262, 381);
						break;
					case 26113:
					case 26124:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, "DES", 587, 560);
						break;
					case 26122:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, "Skipjack", 262, 381);
						break;
					case 26126:
					case 26127:
					case 26128:
					case 26129:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, "AES", 268, 375);
						break;
					default:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, CodecException.ConvertChunk<string>(ref secPkgContext_ConnectionInfo.aiCipher, "X4", 574, 'Ȟ'), 804, 863);
						break;
				}
				ier = FeedSource.ConcatParts<object, object, object>((string)ier, " Cipher strength: ", (object)secPkgContext_ConnectionInfo.dwCipherStrength, '\u0382', 976);
				ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, " Hash: ", 485, 414);
				num4 = secPkgContext_ConnectionInfo.aiHash;
				switch (num4)
				{
					case 32771:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, "MD5", 579, 568);
						num2 = 128u;
						break;
					case 32772:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, "SHA", 644, 767);
						num2 = 160u;
						break;
					case 32780:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)ier, "SHA256", 256, 379);
						num2 = 256u;
						break;
					case 32781:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, "SHA384", 435, 456);
						num2 = 384u;
						break;
					case 32782:
						ier = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)ier as string, "SHA512", 150, 237);
						num2 = 512u;
						break;
					default:
						ier = (string)ier + CodecException.ConvertChunk<string>(ref secPkgContext_ConnectionInfo.aiHash, "X4", 125, ']');
						break;
				}
				// A reported hash strength of 0 is replaced by the digest size chosen above, so
				// SHA256 prints 256; an unknown hash leaves it at 0.
				ier = string.Concat((object)((object)ier as string), (object)" Hash strength: ", (object)((secPkgContext_ConnectionInfo.dwHashStrength == 0u) ? num2 : secPkgContext_ConnectionInfo.dwHashStrength));
				ier = (string)ier + " Key exchange: ";
				num4 = secPkgContext_ConnectionInfo.aiExch;
				switch (num4)
				{
					case 9216:
					case 41984:
						ier = ((object)ier as string) + "RSA";
						break;
					case 43522:
						ier = (string)ier + "DH Ephemeral";
						break;
					case 43524:
						ier = ((object)ier as string) + "KEA";
						break;
					case 44550:
						ier = (string)ier + "ECDH Ephemeral RSA";
						break;
					default:
						ier = (string)ier + secPkgContext_ConnectionInfo.aiExch.ToString("X4");
						break;
				}
				ier = string.Concat((object)(string)ier, (object)" Key exchange strength: ", (object)secPkgContext_ConnectionInfo.dwExchStrength);
				@as = (object)ier as string;
			}
			object ldm1 = (object)@as as string;
			return (object)ldm1 as String;
		}

		/// <summary>
		/// Always throws, so code after a call to it never runs.
		/// </summary>
		private void Fail(System.Exception ag)
		{
			throw ag;
		}

		/// <summary>
		/// A null argument means success. An error is wrapped as CodecException and recorded as the
		/// last exception, the session is called with it when it is a TcpProxyControl, and the
		/// connection's OnHostReady runs in both cases.
		/// </summary>
		private void NotifyHandshakeDone(System.Exception ag)
		{
			object ai = null;
			object am;
			bool an = ag == null;
			if (!an)
			{
				if (ag is CodecException)
				{
					ai = (CodecException)ag;
				}
				else
				{
					ai = new CodecException(ag);
				}
				((CryptoProviderBase)this).SetLastException(ai as CodecException);
			}
			an = state.Session == null;
			if (!an)
			{
				am = (object)state.Session as Asn1Codec.TcpProxyControl;
				an = am as Asn1Codec.TcpProxyControl == null;
				if (!an)
				{
					((Asn1Codec.TcpProxyControl)am).rK((CodecException)ai);
				}
			}
			an = connection == null;
			if (!an)
			{
				connection.OnHostReady();
			}
		}

		/// <summary>
		/// Turns the comma-separated HostName into a length-prefixed name list behind a small
		/// header, or returns null when HostName is empty or splits into nothing. For "h2,http/1.1"
		/// the list is 1+2 plus 1+8 = 12 bytes and the result is Int32 18, Int32 2, UInt16 12, then
		/// the list, 22 bytes in all.
		/// </summary>
		private byte[] BuildAlpnExtension()
		{
			object aq;
			bool ai = Asn1Codec.PemEncodingHelper.IsNullOrZeroLength(state.HostName);
			if (!ai)
			{
				AlternatePacketBuffer ag = new AlternatePacketBuffer();
				object ag2 = Asn1Codec.PemEncodingHelper.SplitDefault(state.HostName, ",");
				ai = ((string[])ag2).Length == 0;
				if (ai)
				{
					aq = null;
				}
				else
				{
					AlternatePacketBuffer arxx = new AlternatePacketBuffer();
					for (int i = 0; i < ((string[])ag2).Length; i++)
					{
						// Names longer than 255 are skipped because their length prefix is a
						// single byte.
						ai = AtomFeedWriter3.GetStringLength<string>(((string[])ag2)[i], 'ω', 949) <= 255;
						if (ai)
						{
							arxx.AppendByte((byte)(AtomFeedWriter3.GetStringLength<string>(((string[])ag2)[i], '̊', 886) & 255));
							arxx.WriteBytes(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(((string[])ag2)[i]));
						}
					}
					System.Array array = arxx.ToArray();
					ag.WriteInt32(((byte[])array).Length + 4 + 2);
					ag.WriteInt32(2);
					ag.WriteUInt16(((byte[])array).Length);
					ag.WriteBytes((byte[])array);
					aq = ag.ToArray();
				}
			}
			else
			{
				aq = null;
			}
			return aq as byte[];
		}

		/// <summary>
		/// Walks a handshake reply: the 5-byte record header gives recordLength, and the method
		/// returns false if the record is not fully in the buffer. It then skips the message type,
		/// length, version, 32-byte random, session id, cipher and compression fields and reads the
		/// extension list; any exception yields false.
		/// </summary>
		private bool ParseServerHello(byte[] handshakePartialRecord, ref int recordLength)
		{
			object arx;
			try
			{
				arx = new PacketBuffer();
				((PacketBuffer)arx).SetBuffer(handshakePartialRecord);
				((PacketBuffer)arx).ReadByte();
				((PacketBuffer)arx).ReadInt16();
				recordLength = ((PacketBuffer)arx).ReadInt16();
				bool @as = recordLength + 5 <= handshakePartialRecord.Length;
				if (!@as)
				{
					return false;
				}
				@as = recordLength < 16384;
				if (!@as)
				{
					state.Session.AddCookies("Error in response record: The server returned a record larger than the maximum supported size (16K).");
				}
				((PacketBuffer)arx).ReadByte();
				((PacketBuffer)arx).ReadInt24();
				((PacketBuffer)arx).ReadInt16();
				((PacketBuffer)arx).ReadBytesOf(32);
				((PacketBuffer)arx).ReadBytesOf(((PacketBuffer)arx).ReadByte());
				((PacketBuffer)arx).ReadInt16();
				((PacketBuffer)arx).ReadByte();
				int num = ((PacketBuffer)arx).ReadInt16();
				// Each extension uses 4 header bytes plus its body from the remaining length; type
				// 16 holds length-prefixed names that are appended, comma-separated, to
				// state.UserName.
				while (num > 0)
				{
					int extensionType = ((PacketBuffer)arx).ReadInt16();
					int extensionLength = ((PacketBuffer)arx).ReadInt16();
					if (extensionType != 16)
					{
						((PacketBuffer)arx).ReadBytesOf(extensionLength);
					}
					else
					{
						int listLength = ((PacketBuffer)arx).ReadInt16();
						while (listLength > 0)
						{
							int nameLength = ((PacketBuffer)arx).ReadByte();
							@as = AtomFeedWriter3.GetStringLength<string>(state.UserName, 'ƍ', 497) > 0;
							if (@as)
							{
								SecureChannel arxxxx = this;
								arxxxx.state.UserName = (object)MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(arxxxx.state.UserName, ",", 125, 6) as string;
							}
							SecureChannel arxxxxx = this;
							arxxxxx.state.UserName = (object)MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(arxxxxx.state.UserName, Asn1Codec.PemEncodingHelper.DecodeAsciiText(((PacketBuffer)arx).ReadBytesOf(nameLength)), 983, 940) as string;
							// Each name consumes its length plus its one length byte from the list
							// length.
							listLength -= nameLength + 1;
						}
					}
					num -= 4 + extensionLength;
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the byte that follows the 5-byte record header, or -1 on any exception.
		/// </summary>
		private int GetHandshakeType(byte[] aa)
		{
			try
			{
				object arx = new PacketBuffer();
				((PacketBuffer)arx).SetBuffer(aa);
				((PacketBuffer)arx).ReadByte();
				((PacketBuffer)arx).ReadInt16();
				((PacketBuffer)arx).ReadInt16();
				return ((PacketBuffer)arx).ReadByte();
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Lists the cipher suites of a handshake message, skipping the same fixed fields as
		/// ParseServerHello; the 16-bit list length is halved to get the suite count. Any failure
		/// yields an empty string rather than a partial list.
		/// </summary>
		private string DescribeCipherSuites(byte[] v)
		{
			object arx;		
			TextBuilder qq2 = new TextBuilder();
			try
			{
				arx = new PacketBuffer();
				((PacketBuffer)arx).SetBuffer(v);
				((PacketBuffer)arx).ReadByte();
				((PacketBuffer)arx).ReadInt16();
				((PacketBuffer)arx).ReadInt16();
				((PacketBuffer)arx).ReadByte();
				((PacketBuffer)arx).ReadInt24();
				((PacketBuffer)arx).ReadInt16();
				((PacketBuffer)arx).ReadBytesOf(32);
				((PacketBuffer)arx).ReadBytesOf(((PacketBuffer)arx).ReadByte());
				int num = ((PacketBuffer)arx).ReadInt16() / 2;
				qq2.AppendString("Cipher Suites:\r\n    ");
				for (int i = 0; i < num; i++)
				{
					int suite = ((PacketBuffer)arx).ReadInt16() & 65535;
					bool @as = i > 0;
					if (@as)
					{
						qq2.AppendString(";\r\n    ");
					}
					qq2.AppendString(HashProvider.n(suite));
				}
			}
			catch
			{
				qq2.SetLength(0);
			}

			System.ICloneable arxy = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(qq2, 453, 474);
			return (object)arxy as string;
		}

		/// <summary>
		/// Reads the single suite value at the position where DescribeCipherSuites finds its list
		/// length; empty string on failure.
		/// </summary>
		private string DescribeSelectedCipher(byte[] v)
		{
			object arx;
			TextBuilder zX = new TextBuilder();
			try
			{
				arx = new PacketBuffer();
				((PacketBuffer)arx).SetBuffer(v);
				((PacketBuffer)arx).ReadByte();
				((PacketBuffer)arx).ReadInt16();
				((PacketBuffer)arx).ReadInt16();
				((PacketBuffer)arx).ReadByte();
				((PacketBuffer)arx).ReadInt24();
				((PacketBuffer)arx).ReadInt16();
				((PacketBuffer)arx).ReadBytesOf(32);
				((PacketBuffer)arx).ReadBytesOf(((PacketBuffer)arx).ReadByte());
				int num = ((PacketBuffer)arx).ReadInt16() & 65535;
				zX.AppendString("Selected Cipher Suite: ");
				zX.AppendString(HashProvider.n(num));
			}
			catch
			{
				zX.SetLength(0);
			}

			object arxy = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(zX, 8, 23);
			return arxy as string;
		}

		/// <summary>
		/// Reads the version field of the record header: 771 prints TLS1.2, and anything unlisted
		/// prints Unknown with the number.
		/// </summary>
		private string DescribeVersion(byte[] v)
		{
			object arx;
			TextBuilder zX = new TextBuilder();
			try
			{
				arx = new PacketBuffer();
				((PacketBuffer)arx).SetBuffer(v);
				((PacketBuffer)arx).ReadByte();
				int @as = ((PacketBuffer)arx).ReadInt16();
				zX.AppendString("Selected TLS Version: ");
				int num = @as;
				switch (num)
				{
					case 771:
						zX.AppendString("TLS1.2");
						break;
					case 770:
						zX.AppendString("TLS1.1");
						break;
					case 769:
						zX.AppendString("TLS1.0");
						break;
					case 768:
						zX.AppendString("SSL3.0");
						break;
					default:
						zX.AppendString(FeedSource.ConcatParts<object, object, object>("Unknown (", (object)@as, ")", 'õ', 167));
						break;
				}
			}
			catch
			{
				zX.SetLength(0);
			}
			System.IEquatable<string> utlsxhl3;
			utlsxhl3 = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(zX, 929, 958);
			return (string)(object)utlsxhl3;
		}

		/// <summary>
		/// Lists versions whose bits are set in the mask, two bits per version as in
		/// GetConnectionInfo; 3072 | 768 gives "Enabling TLS versions: TLS1.2 TLS1.1 ", and a mask
		/// of 0 leaves only the prefix.
		/// </summary>
		private string DescribeProtocols(int ag)
		{
			System.Collections.IEnumerable hc = "Enabling TLS versions: ";
			bool ag2;
			ag2 = (ag & 3072) == 0;
			if (!ag2)
			{
				hc = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)hc as string, "TLS1.2 ", 953, 962);
			}
			ag2 = (ag & 768) == 0;
			if (!ag2)
			{
				hc = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)hc, "TLS1.1 ", 856, 803);
			}
			ag2 = (ag & 192) == 0;
			if (!ag2)
			{
				hc = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((object)hc as string, "TLS1.0 ", 721, 682);
			}
			ag2 = (ag & 48) == 0;
			if (!ag2)
			{
				hc = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)hc, "SSL3.0 ", 732, 679);
			}
			ag2 = (ag & 12) == 0;
			if (!ag2)
			{
				hc = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)hc, "SSL2.0 ", 209, 170);
			}
			ag2 = (ag & -1073741824) == 0; 
			if (!ag2)
			{
				hc = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)hc, "UNI ", 129, 250);
			}
			ag2 = (ag & 3) == 0; 
			if (!ag2)
			{
				hc = (string)hc + "PCT1";
			}
			object hdd = (object)hc as string;
			return (object)hdd as string;
		}
	}
}
