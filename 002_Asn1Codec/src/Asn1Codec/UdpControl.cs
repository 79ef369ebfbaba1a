/*
 * Runs a UDP datagram socket as a session whose settings can be read and written by name. Settings
 * sit in fields and in socketState while the session is inactive. SetMasterThreadEnabled(true)
 * runs Open, which creates or adopts a socket, binds it, applies the stored options, optionally
 * connects, and starts an asynchronous receive loop. In that loop OnReceive hands each datagram to
 * OnDataReceived and calls BeginReceive again. Host names resolve through asynchronous DNS while
 * the setter polls, and resolveSequence makes older results stale. Sends go through SendData,
 * gated by canWrite, and most entry points lock SyncRoot.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MelmeTro;

namespace Asn1Codec {
	internal partial class UdpControl : ScriptSession {
		/// <summary>
		/// These codes match the numeric first argument of the OpmlException throws below. Several
		/// throws pass the literal number instead of the constant, so changing a value here does
		/// not change those throws.
		/// </summary>
		public const int ErrorAlreadyActive = 104;
		public const int ErrorLocalPortChange = 106;
		public const int ErrorLocalHostChange = 107;
		public const int ErrorNotActive = 109;
		public const int ErrorMaxPacketSizeChange = 112;
		public const int ErrorPropertyWhileActive = 117;
		public const int ErrorLinkLocalNotFound = 118;
		public const int ErrorGeneric = 307;
		public const int ErrorReserved = 308;
		public const int ErrorRemotePortChange = 100;
		public const int ErrorRemoteHostChange = 101;
		public const int ErrorInvalidRemoteHost = 102;
		public const int ErrorZeroRemotePort = 116;
		public const int ErrorWouldBlock = 135;

		/// <summary>
		/// Receive buffer length in bytes, 4096 by default. Open allocates socketState.Buffer at
		/// this size, and BeginReceive asks for up to this many bytes, so a longer datagram does
		/// not fit. It can only change while the session is inactive.
		/// </summary>
		private int maxPacketSize;
		private string remoteHost;
		/// <summary>
		/// Written only by SetMasterThreadEnabled, after Open returns or after the socket is
		/// closed. Most setters check it to refuse changes or to push a value straight to the live
		/// socket.
		/// </summary>
		private bool active;
		protected bool useIPv6;
		/// <summary>
		/// 0 or 1 mirrors a plain UseIPv6 setting. With 2, useIPv6 is recomputed from the family of
		/// each literal or resolved local or remote address.
		/// </summary>
		protected int ipv6Preference;
		/// <summary>
		/// Gate for SendData. It is false while a send runs, after a would-block error until
		/// WaitForWritable sees the socket writable, and whenever no socket is open.
		/// </summary>
		private bool canWrite;
		protected int timeToLive;
		private bool dontFragment;
		protected int qosFlags;
		protected short qosTrafficType;
		protected int sharedPort;
		protected IntPtr nativeHandle;
		protected int connectionCounter;
		private WaitCallback writeReadyCallback;
		/// <summary>
		/// Passed as AsyncState to every DNS lookup. SetLocalHost and SetRemoteHost both bump this
		/// one counter, so either call makes any earlier pending lookup's callback return without
		/// effect.
		/// </summary>
		private int resolveSequence;
		protected Socket socket;
		protected IPAddress localAddress;
		protected EndPoint localEndPoint;
		protected IPAddress remoteAddress;
		protected EndPoint remoteEndPoint;
		protected EndPoint receiveEndPoint;
		private IPAddress destinationAddress;
		/// <summary>
		/// Several settings live here under unrelated member names. BytesRead holds the remote
		/// port, Port the local port, Address the local host text, Timeout the send buffer size,
		/// IsReading DontRoute, IsClosed connected mode, IsConnected receive-enabled, IsSecure
		/// packet-info capture and Family the address family. The inherited RetryAttempts holds the
		/// receive buffer size.
		/// </summary>
		private AtomFeedWriter2.SocketState socketState;
		internal bool packetInfoEnabled;
		internal int bufferCount;
		internal PacketSink stateObject;
		internal int counter;
		internal int sequence;

		internal UdpControl(object owner) : base(owner) {
			socketState = new AtomFeedWriter2.SocketState();
			maxPacketSize = 4096;
			socketState.Buffer = new byte[4096];
			remoteHost = "";
			socketState.BytesRead = 0;
			socketState.Address = "";
			socketState.Port = 0;
			active = false;
			// Both buffer sizes start at SessionBase.DefaultBufferSize or 0, depending on
			// Defaults.GetRoot(). A size of 2048 or less is never written to the socket, so 0
			// leaves the operating system's buffer size in place.
			RetryAttempts = Defaults.GetRoot() < 6 ? SessionBase.DefaultBufferSize : 0;
			socketState.Timeout = Defaults.GetRoot() < 6 ? SessionBase.DefaultBufferSize : 0;
			socketState.IsConnected = true;
			socketState.IsClosed = false;
			socketState.IsReading = false;
			useIPv6 = false;
			ipv6Preference = 0;
			canWrite = false;
			timeToLive = 0;
			IsInterrupted = false;
			dontFragment = false;
			qosFlags = 0;
			qosTrafficType = 0;
			sharedPort = 0;
			nativeHandle = IntPtr.Zero;
			connectionCounter = 0;
			resolveSequence = 0;
			socket = null;
			localAddress = null;
			localEndPoint = null;
			remoteAddress = null;
			remoteEndPoint = null;
			receiveEndPoint = null;
			destinationAddress = null;
			// AddressFamily.Unknown has the value -1, so GetAddressFamily's ">= 0" test fails and
			// the family comes from useIPv6 instead.
			socketState.Family = AddressFamily.Unknown;
			socketState.IsSecure = false;
			socketState.Handle = IntPtr.Zero;
			socketState.Attempts = 0;
			// The four callbacks are wired only here. ResetOptions does not touch them, so they
			// survive a reset.
			socketState.OnConnected = new AsyncCallback(OnLocalHostResolved);
			ReadCallback = new AsyncCallback(OnRemoteHostResolved);
			socketState.OnReceived = new AsyncCallback(OnReceive);
			writeReadyCallback = new WaitCallback(WaitForWritable);
		}

		/// <summary>
		/// Returns settings to the constructor defaults, except that ipv6Preference, dontFragment,
		/// socketState.Handle, socketState.Attempts and the callbacks keep their current values.
		/// </summary>
		public virtual void ResetOptions() {
			maxPacketSize = 4096;
			socketState.Buffer = new byte[4096];
			remoteHost = "";
			socketState.BytesRead = 0;
			socketState.Address = "";
			socketState.Port = 0;
			active = false;
			RetryAttempts = Defaults.GetRoot() < 6 ? SessionBase.DefaultBufferSize : 0;
			socketState.Timeout = Defaults.GetRoot() < 6 ? SessionBase.DefaultBufferSize : 0;
			socketState.IsConnected = true;
			socketState.IsClosed = false;
			socketState.IsReading = false;
			useIPv6 = false;
			canWrite = false;
			timeToLive = 0;
			IsInterrupted = false;
			qosFlags = 0;
			qosTrafficType = 0;
			sharedPort = 0;
			nativeHandle = IntPtr.Zero;
			connectionCounter = 0;
			resolveSequence = 0;
			socket = null;
			localAddress = null;
			localEndPoint = null;
			remoteAddress = null;
			remoteEndPoint = null;
			receiveEndPoint = null;
			destinationAddress = null;
			socketState.Family = AddressFamily.Unknown;
			socketState.IsSecure = false;
		}

		/// <summary>
		/// Runs the base cleanup first, then acts on nativeHandle only when the comparison against
		/// IntPtr.Zero passes. The handle is passed by ref, so the call can overwrite the field.
		/// </summary>
		public override void ReleaseResources(bool disposing) {
			base.ReleaseResources(disposing);
			if (MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(nativeHandle, IntPtr.Zero, '͌', 801)) {
				ConnectionOps.U(ref nativeHandle);
			}
		}

		/// <summary>
		/// Every recognised name follows one pattern. When i() is false the matching setter runs
		/// and an empty string comes back; otherwise the current value is returned as text. Names
		/// not matched here fall through to the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader property) {
			if (property.r("MaxPacketSize")) {
				if (!property.i()) {
					SetMaxPacketSize(property.c());
					return "";
				} else
					return ColumnVisitor.ConcatToString<object, object>("", (object)GetRecordFile(), 514, 590);
			}

			if (property.r("InBufferSize")) {
				if (!property.i()) {
					SetInBufferSize(property.c());
					return "";
				} else
					return ColumnVisitor.ConcatToString<object, object>("", (object)GetInBufferSize(), 732, 656);
			}

			if (property.r("OutBufferSize")) {
				if (!property.i()) {
					SetOutBufferSize(property.c());
					return "";
				} else
					return ColumnVisitor.ConcatToString<object, object>("", (object)GetOutBufferSize(), 594, 542);
			}

			if (property.r("AbsoluteTimeout")) {
				if (!property.i()) {
					SetAbsoluteTimeout(property.a());
					return "";
				} else
					return ColumnVisitor.ConcatToString<object, object>("", (object)IsAbsoluteTimeout(), 741, 681);
			}

			// The read path returns GetReuseAddress, which refreshes timeToLive from the live
			// socket before returning it.
			if (property.r("TimeToLive")) {
				if (!property.i()) {
					SetTimeToLive(property.c());
					return "";
				} else
					return ColumnVisitor.ConcatToString<object, object>("", (object)GetReuseAddress(), 959, 1011);
			}

			if (property.r("QOSFlags")) {
				if (!property.i()) {
					SetQosFlags(property.c());
					return "";
				} else
					return ColumnVisitor.ConcatToString<object, object>("", (object)GetQosFlags(), 864, 812);
			}

			// The flag is kept in IsInterrupted. Open sets ReuseAddress on a newly created socket
			// when it is true.
			if (property.r("ShareLocalPort")) {
				if (!property.i()) {
					SetSharedPort(property.a());
					return "";
				} else
					return ColumnVisitor.ConcatToString<object, object>("", (object)GetSharedPort(), 526, 578);
			}

			// Assigning adopts a Socket through SetSocketHandle. Reading returns the current
			// socket object, which is null when none exists.
			if (property.r("SocketHandle")) {
				if (!property.i()) {
					SetSocketHandle(property.K());
					return "";
				} else
					return ColumnVisitor.ConcatToString<object, object>("", (object)IsMasterThreadEnabled(), 206, 130);
			}

			// The value is compared against a string built from the number 2. On a match useIPv6
			// turns on and ipv6Preference becomes 2, so the family then follows the addresses.
			// Otherwise the boolean sets both fields, giving a preference of 1 or 0.
			if (property.r("UseIPv6")) {
				if (property.i())
					return ColumnVisitor.ConcatToString<object, object>("", (object)useIPv6, 204, 128);

				if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(property.K(), 86, '4'), ColumnVisitor.ConcatToString<object, object>((object)2, "", 177, 253), 378, 263)) {
					useIPv6 = true;
					ipv6Preference = 2;
				} else {
					useIPv6 = property.a();
					ipv6Preference = useIPv6 ? 1 : 0;
				}
				return "";
			}

			// Names map to 0 through 5, for example "Voice" gives 4. Any other text is taken as a
			// number through c() and truncated to short.
			if (property.r("QOSTrafficType")) {
				if (property.i())
					return ColumnVisitor.ConcatToString<object, object>("", (object)qosTrafficType, 414, 466);
				if (BufferHelper.EqualsOrdinal(property.K(), "BestEffort")) {
					qosTrafficType = 0;
				} else if (BufferHelper.EqualsOrdinal(property.K(), "Background")) {
					qosTrafficType = 1;
				} else if (BufferHelper.EqualsOrdinal(property.K(), "ExcellentEffort")) {
					qosTrafficType = 2;
				} else if (BufferHelper.EqualsOrdinal(property.K(), "AudioVideo")) {
					qosTrafficType = 3;
				} else if (BufferHelper.EqualsOrdinal(property.K(), "Voice")) {
					qosTrafficType = 4;
				} else if (BufferHelper.EqualsOrdinal(property.K(), "Control")) {
					qosTrafficType = 5;
				} else {
					qosTrafficType = (short)property.c();
				}
				return "";
			}

			// Stored as socketState.IsSecure. BeginReceive and OnReceive check it on each receive,
			// so a change applies from the next receive onward. When it is on, OnReceive fills
			// destinationAddress.
			if (property.r("CaptureIPPacketInfo")) {
				if (property.i())
					return socketState.IsSecure ? "True" : "False";
				socketState.IsSecure = property.a();
				return "";
			}

			// This name has only a read path. An assignment falls through to the final return of
			// an empty string and changes nothing.
			if (property.r("DestinationAddress")) {
				if (property.i())
					return destinationAddress == null ? "" : ValueHelper2.ConvertToString<object>(destinationAddress, '\u0015', 54);
			} else if (property.r("")) {
				if (property.i())
					return ColumnVisitor.ConcatToString<object, object>("", (object)sharedPort, 963, 911);
				sharedPort = property.c();
			} else if (property.r("LocalHost")) {
				if (property.i())
					return GetLocalHost();
				SetLocalHost(property.K());
			} else if (property.r("LocalPort")) {
				if (property.i())
					return ColumnVisitor.ConcatToString<object, object>("", (object)GetLocalPort(), 90, 22);
				SetLocalPort(property.c());
			} else if (property.r("AddressFamily")) {
				// The family is stored as a cast integer. A negative value lets GetAddressFamily
				// choose from useIPv6 when Open creates the next socket.
				if (property.i())
					return ColumnVisitor.ConcatToString<object, object>("", (object)(int)socketState.Family, 179, 255);
				socketState.Family = (System.Net.Sockets.AddressFamily)property.c();
			} else if (property.r("DontFragment")) {
				if (property.i())
					return dontFragment ? "True" : "False";
				dontFragment = property.a();
			} else
				return base.ApplyConfigProperty(property);

			return "";
		}

		/// <summary>
		/// An active socket is closed first, so its pending callbacks see a different socket and
		/// drop out. The cast throws if value is not a Socket. The next Open then takes the
		/// endpoints from this socket instead of binding a new one.
		/// </summary>
		internal void SetSocketHandle(object value) {
			lock (SyncRoot) {
				if (active) {
					CloseSocket();
				}

				socket = (Socket)value;
			}
		}

		internal object IsMasterThreadEnabled() {
			return socket;
		}

		internal void Send(byte[] data) {
			SendData(data, 0, data.Length);
		}

		/// <summary>
		/// While active, reads the option from the live socket into timeToLive. Read errors are
		/// ignored, and the cached field is returned either way.
		/// </summary>
		internal virtual int GetReuseAddress() {
			if (active) {
				try {
					timeToLive = (int)socket.GetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.ReuseAddress);
				} catch {
				}
			}

			return timeToLive;
		}

		/// <summary>
		/// The stored value is clamped: 64 stays 64, while 300 or -1 become 255. The socket call
		/// passes value as given, and only when the session is active and value is nonzero. A
		/// socket failure is rethrown as code 700.
		/// </summary>
		internal virtual void SetTimeToLive(int value) {
			timeToLive = ((value >= 0 && value <= 255) ? value : 255);
			if (active && value != 0) {
				try {
					socket.SetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.ReuseAddress, value);
				} catch (Exception ex) {
					Exception innerException = ex;
					throw new OpmlException(700, "Could not set TimetoLive: " + OpmlException.GetErrorText(innerException));
				}
			}
		}

		/// <summary>
		/// While active, refreshes qosFlags from the socket's TypeOfService option. The level is
		/// IPv6 or IP according to the socket's family, and read errors leave the cached value.
		/// </summary>
		internal int GetQosFlags() {
			if (active) {
				try {
					qosFlags = (int)socket.GetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.TypeOfService);
				} catch {
				}
			}

			return qosFlags;
		}

		/// <summary>
		/// The flags are stored first, so ApplySocketOptions retries them on the next Open even if
		/// this live set throws code 700.
		/// </summary>
		internal void SetQosFlags(int value) {
			qosFlags = value;
			if (active) {
				try {
					socket.SetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.TypeOfService, value);
				} catch (Exception ex) {
					Exception innerException = ex;
					throw new OpmlException(700, "Could not set QOSFlags: " + OpmlException.GetErrorText(innerException));
				}
			}
		}

		/// <summary>
		/// Closing inside the same lock sets socket to null. Receive and write-wait callbacks for
		/// the old socket then fail their identity check.
		/// </summary>
		internal override void RaiseInterrupted() {
			lock (SyncRoot) {
				base.RaiseInterrupted();
				CloseSocket();
			}
		}

		/// <summary>
		/// When value is true and the session is already active, this throws code 104. If Open
		/// throws, the assignment below is skipped and active stays false. Turning off an inactive
		/// session only stores false.
		/// </summary>
		internal void SetMasterThreadEnabled(bool value) {
			lock (SyncRoot) {
				if (value) {
					if (IsActive()) {
						throw new OpmlException(104, "Control is already Active.");
					}

					Open();
				} else if (IsActive()) {
					CloseSocket();
				}

				active = value;
			}
		}

		internal virtual bool IsActive() {
			lock (SyncRoot) {
				return active;
			}
		}

		/// <summary>
		/// Each option is written from its stored value. If the write fails, the actual value is
		/// read back into the field, and a failing read-back is ignored as well. Buffer sizes of
		/// 2048 or less and a false DontRoute are skipped.
		/// </summary>
		protected virtual void ApplySocketOptions() {
			try {
				if (RetryAttempts > 2048) {
					socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, RetryAttempts);
				}
			} catch {
				try {
					RetryAttempts = (int)socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer);
				} catch {
				}
			}

			try {
				if (socketState.Timeout > 2048) {
					socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, socketState.Timeout);
				}
			} catch {
				try {
					socketState.Timeout = (int)socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer);
				} catch {
				}
			}

			try {
				if (socketState.IsReading) {
					socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute, socketState.IsReading);
				}
			} catch {
				try {
					socketState.IsReading = (bool)socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute);
				} catch {
				}
			}

			try {
				socket.SetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.TypeOfService, qosFlags);
			} catch {
				try {
					qosFlags = (int)socket.GetSocketOption(useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.TypeOfService);
				} catch {
				}
			}

			// SetTimeToLive throws when the socket rejects the value, and the catch replaces the
			// stored value with what the socket reports.
			try {
				SetTimeToLive(timeToLive);
			} catch {
				timeToLive = GetReuseAddress();
			}
			// Broadcast is switched on exactly when the remote address is the broadcast address,
			// and switched off otherwise. The socket is written only when its current state
			// differs.
			bool flag = ((int)socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast) != 0) == GetError();
			bool flag2 = !flag;
			if (flag2) {
				socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast, GetError() ? 1 : 0);
			}
		}

		protected virtual bool ShouldUseLinkLocal() {
			return false;
		}

		/// <summary>
		/// Picks a local IPv6 link-local address for binding. If the remote address has a scope id
		/// above 0, the first local address with the same scope id wins. Otherwise the first local
		/// address whose text starts with "f" wins, unless it ends with "::1", contains "::1%" or
		/// starts with "fe80::5efe". When nothing qualifies, this throws code 118.
		/// </summary>
		protected System.Net.IPAddress IsSecurityBypassed() {
			long scopeId = (remoteAddress == null) ? 0L : NamedPair.ResolveScopeId<System.Net.IPAddress>(remoteAddress, 470, 'ǿ');
			ICollection collection = LocalAddressLister.GetLocalAddresses(true);
			bool flag = scopeId > 0L;
			if (flag) {
				int i = 0;
				while (i < ColumnVisitor.CountItems<ArrayList>((object)collection as ArrayList, '\u0012', '}')) {
					IPAddress iPAddress = (IPAddress)FileAttachment.GetListItem<ArrayList>((ArrayList)collection, i, 'Ǎ', 424);
					bool flag2 = scopeId == NamedPair.ResolveScopeId<System.Net.IPAddress>(iPAddress, 354, 'ŋ');
					if (flag2) {
						return iPAddress;
					}
					i++;
				}
			} else {
				int j = 0;
				while (j < ((ArrayList)collection).Count) {
					IPAddress iPAddress = (IPAddress)FileAttachment.GetListItem<ArrayList>((ArrayList)collection, j, '@', 37);
					string s = ValueHelper2.ConvertToString<object>(iPAddress, 'ƻ', 408);
					bool startsWithF = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "f", 581, 621);
					if (startsWithF) {
						bool isExcluded = AuthenticatedAesStream.CheckSuffix<string, string>(s, "::1", 780, 819) || StringIndexer.N<string, string>(s, "::1%", 765, 653) > -1 || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(s, "fe80::5efe", 598, 638);
						if (!isExcluded) {
							return iPAddress;
						}
					}
					j++;
				}
			}
			throw new OpmlException(ErrorLinkLocalNotFound, "Could not find a valid IPv6 link local address.");
		}

		protected virtual bool ThrowPendingErrors() {
			return true;
		}

		protected bool GetError() {
			return remoteAddress == IPAddress.Broadcast;
		}

		protected virtual void ValidateRemoteEndPoint() {
			if (remoteEndPoint == null) {
				if (remoteAddress == null) {
					throw new OpmlException(102, "The RemoteHost address is invalid.");
				}

				if (socketState.BytesRead == 0) {
					throw new OpmlException(116, "RemotePort can't be zero. Please specify a valid service port number.");
				}

				remoteEndPoint = new System.Net.IPEndPoint(remoteAddress, socketState.BytesRead);
			}
		}

		/// <summary>
		/// With IPv6 it returns an empty string, which leaves localAddress null in Open, so IPv6Any
		/// or a link-local address is used.
		/// </summary>
		protected virtual string GetDefaultLocalHost() {
			if (useIPv6) {
				return "";
			}
			return MelmeTro.src.listSchemaColumns_mirorel.GetHostInfo(252, 'Ü');
		}

		/// <summary>
		/// An explicit family of 0 or more wins. Otherwise useIPv6 picks InterNetworkV6 or
		/// InterNetwork.
		/// </summary>
		protected virtual System.Net.Sockets.AddressFamily GetAddressFamily() {
			if (socketState.Family >= 0) {
				return socketState.Family;
			}
			if (useIPv6) {
				return AddressFamily.InterNetworkV6;
			}
			return AddressFamily.InterNetwork;
		}

		protected virtual System.Net.Sockets.SocketType GetSocketType() {
			return SocketType.Dgram;
		}

		protected virtual System.Net.Sockets.ProtocolType GetProtocolType() {
			return ProtocolType.Udp;
		}

		/// <summary>
		/// Creates, binds and configures a socket, or adopts one given through SetSocketHandle,
		/// then starts receiving. Options are applied after Bind and before any Connect.
		/// </summary>
		protected virtual void Open() {
			try {
				if (socket == null) {
					socket = new System.Net.Sockets.Socket(GetAddressFamily(), GetSocketType(), GetProtocolType());
					if (IsInterrupted) {
						MiscCommand.SetSocketOption<Socket>(socket, SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1, 'ɐ', 610);
					}
					if (dontFragment) {
						socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DontFragment, 1);
					}
					if (localAddress == null && ValueHelper.MeasureStringLength<string>(socketState.Address, 406, 387) == 0) {
						if (MelmeTro.unauth_rst.StringsEqual<string, string>(remoteHost, "127.0.0.1", 563, 590) || MelmeTro.unauth_rst.StringsEqual<string, string>(remoteHost, "localhost", 470, 427)) {
							SetLocalHost("127.0.0.1");
						} else {
							SetLocalHost(GetDefaultLocalHost());
						}
					}
					// If no address resulted, the code binds to IPv6Any or IPAddress.Any. A
					// subclass whose ShouldUseLinkLocal returns true gets a link-local address
					// instead.
					if (localAddress == null) {
						if (useIPv6) {
							if (ShouldUseLinkLocal()) {
								localAddress = IsSecurityBypassed();
							} else {
								localAddress = IPAddress.IPv6Any;
							}
						} else {
							localAddress = IPAddress.Any;
						}
					}
					localEndPoint = new System.Net.IPEndPoint(localAddress, socketState.Port);
					MelmeTro.FeedOps.Filter.BindSocket<System.Net.Sockets.Socket, System.Net.EndPoint>(socket, localEndPoint, 589, 602);
					ApplySocketOptions();
					// Connected mode fixes the peer at open time. A missing remote address or port
					// throws here, and the catch below wraps it after closing the socket.
					if (socketState.IsClosed) {
						ValidateRemoteEndPoint();
						socket.Connect(remoteEndPoint);
					}
				} else {
					// An adopted socket is used as it is: its existing endpoints are copied, and
					// no binding or options are applied.
					localEndPoint = socket.LocalEndPoint;
					remoteEndPoint = socket.RemoteEndPoint;
				}
				CachedResultTable.ConfigureSocket<Socket>(socket, false, 803, '͐');
				receiveEndPoint = null;
				// The buffer is reallocated on every open, so a MaxPacketSize change made while
				// inactive takes effect here.
				socketState.Buffer = new byte[maxPacketSize];
				BeginReceive();
				canWrite = true;
			} catch (System.Exception ex) {
				System.Exception innerException = ex;
				// Any failure closes the socket and clears canWrite before the exception is
				// wrapped. SetMasterThreadEnabled then leaves active false.
				CloseSocket();
				throw new OpmlException(innerException);
			}
		}

		/// <summary>
		/// Errors from both socket calls are swallowed. Nulling socket makes OnReceive and
		/// WaitForWritable ignore results for the old socket, and canWrite false makes SendData
		/// throw 135 until the next Open.
		/// </summary>
		protected virtual void CloseSocket() {
			if (socket != null) {
				try {
					SocketShutdowner.B<System.Net.Sockets.Socket>(socket, SocketShutdown.Both, 855, 878);
				} catch {
				}
				try {
					NetworkConstants.ArrayUtil<Socket>(socket, 'ĳ', 328);
				} catch {
				}
			}

			socket = null;
			canWrite = false;
		}

		/// <summary>
		/// Sets connected mode, stored in socketState.IsClosed. Open then connects to the remote
		/// endpoint, and the remote host and port setters refuse changes while active. It throws
		/// 117 if called while active.
		/// </summary>
		internal void SetConnected(bool value) {
			lock (SyncRoot) {
				if (active) {
					throw new OpmlException(117, "Cannot change the property while control is Active.");
				}

				socketState.IsClosed = value;
			}
		}

		internal bool GetThreadCulture() {
			return socketState.IsClosed;
		}

		internal void SetMaxPacketSize(int value) {
			lock (SyncRoot) {
				if (active) {
					throw new OpmlException(112, "Cannot change the MaxPacketSize while control is Active.");
				}

				maxPacketSize = value;
			}
		}

		internal int GetRecordFile() {
			return maxPacketSize;
		}

		/// <summary>
		/// A null array or zero count returns silently. Otherwise canWrite must be true, and then
		/// active, before the datagram goes to the cached remote endpoint. canWrite is cleared
		/// during the send so a second caller gets 135 rather than an overlapping send.
		/// </summary>
		internal virtual void SendData(byte[] data, int offset, int count) {
			if (data == null || count == 0) {
				return;
			}
			lock (SyncRoot) {
				if (!canWrite) {
					throw new OpmlException(135, "Operation would block.");
				}

				if (!active) {
					throw new OpmlException(109, "Control must be Active for this operation.");
				}
				try {
					canWrite = false;
					ValidateRemoteEndPoint();
					socket.SendTo(data, offset, count, SocketFlags.None, remoteEndPoint);
					RefreshDeadline(count);
					canWrite = true;
				} catch (System.Exception ex) {
					System.Exception ex2 = ex;
					// On error 10035 canWrite stays false and WaitForWritable is queued with the
					// current socket as its state, while the caller gets 135. Any other error
					// restores canWrite and rethrows wrapped.
					if (ex2 is System.Net.Sockets.SocketException && OpmlException.GetErrorCode(ex2) == 10035) {
						canWrite = false;
						ThreadPool.QueueUserWorkItem(writeReadyCallback, socket);
						throw new OpmlException(135, "Operation would block.");
					}

					canWrite = true;
					throw new OpmlException(ex2);
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread after a would-block send. It polls for writability for up
		/// to 10 ms at a time (Poll takes microseconds) until the socket reports writable.
		/// </summary>
		private void WaitForWritable(object state) {
			if (!(socket != null && state == socket)) {
				return;
			}
			while (!canWrite) {
				try {
					canWrite = socket.Poll(10000, SelectMode.SelectWrite);
					base.WaitForMilliseconds(1);
				} catch (System.Exception) {
				}
			}

			// The socket may have been replaced while polling, so identity is checked again under
			// the lock before canWrite is set and OnWritable runs. Exceptions from OnWritable are
			// swallowed.
			lock (SyncRoot) {
				if (state != socket) {
					return;
				}

				canWrite = true;

				try {
					OnWritable();
				} catch {
				}

				SocketHelper.J(SyncRoot);
			}
		}

		internal virtual void SendBytes(byte[] data) {
			if (data == null || data.Length == 0) {
				return;
			}

			SendData(data, 0, data.Length);
		}

		/// <summary>
		/// Writes DontRoute to a live socket and stores it in socketState.IsReading.
		/// ApplySocketOptions reapplies it on the next Open only when it is true. A socket failure
		/// throws 700 before the store.
		/// </summary>
		internal void BooleanToDigit(bool value) {
			lock (SyncRoot) {
				if (active) {
					try {
						MelmeTro.src.listAvailableSPs_mirorel.ApplySocketOptions<System.Net.Sockets.Socket>(socket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, value, 274, 303);
					} catch (System.Exception ex) {
						System.Exception innerException = ex;
						throw new OpmlException(700, "Could not set DontRoute: " + OpmlException.GetErrorText(innerException));
					}
				}

				socketState.IsReading = value;
			}
		}

		/// <summary>
		/// While active, refreshes the stored DontRoute flag from the socket. Read errors are
		/// ignored.
		/// </summary>
		internal bool IsWindowsPlatform() {
			if (active) {
				try {
					socketState.IsReading = (bool)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute);
				} catch {
				}
			}

			return socketState.IsReading;
		}

		public bool GetSharedPort() {
			return IsInterrupted;
		}

		public void SetSharedPort(bool value) {
			IsInterrupted = value;
		}

		/// <summary>
		/// The value is always stored, but it reaches the socket only when the session is active
		/// and the value exceeds 2048. For example, 1024 is kept as the setting while the socket
		/// keeps its current receive buffer.
		/// </summary>
		internal void SetInBufferSize(int value) {
			lock (SyncRoot) {
				if (active) {
					try {
						if (value > 2048) {
							socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
						}
					} catch (System.Exception ex) {
						System.Exception innerException = ex;
						throw new OpmlException(700, "Could not set InBufferSize: " + OpmlException.GetErrorText(innerException));
					}
				}

				RetryAttempts = value;
			}
		}

		internal int GetInBufferSize() {
			return RetryAttempts;
		}

		/// <summary>
		/// This follows the same rule as SetInBufferSize but for the send buffer, whose value is
		/// kept in socketState.Timeout.
		/// </summary>
		internal void SetOutBufferSize(int value) {
			lock (SyncRoot) {
				if (active) {
					try {
						if (value > 2048) {
							MiscCommand.SetSocketOption<Socket>(socket, SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value, '$', 22);
						}
					} catch (System.Exception ex) {
						System.Exception innerException = ex;
						throw new OpmlException(700, "Could not set OutBufferSize: " + OpmlException.GetErrorText(innerException));
					}
				}

				socketState.Timeout = value;
			}
		}

		internal int GetOutBufferSize() {
			return socketState.Timeout;
		}

		/// <summary>
		/// Throws 107 while active. It clears the cached local address and endpoint, then stores
		/// the text, turning null into an empty string. An empty value leaves Open to choose a
		/// default.
		/// </summary>
		internal void SetLocalHost(string value) {
			lock (SyncRoot) {
				if (active) {
					throw new OpmlException(107, "Cannot change the LocalHost while control is Active.");
				}

				resolveSequence++;
				localAddress = null;
				localEndPoint = null;
				socketState.Address = value;
				if (socketState.Address == null) {
					socketState.Address = "";
				}

				if (ValueHelper.MeasureStringLength<string>(socketState.Address, 96, 117) == 0) {
					return;
				}

				// A literal address is taken directly. With ipv6Preference 2, its family decides
				// useIPv6.
				if (MelmeTro.Formatters.json_min.TryParseAddress<string>(value, ref localAddress, 188, 181)) {
					if (ipv6Preference == 2) {
						useIPv6 = (MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(localAddress, '!', 'P') == System.Net.Sockets.AddressFamily.InterNetworkV6);
					}
				} else {
					// Otherwise the setter starts an asynchronous DNS lookup tagged with the new
					// resolveSequence. It then polls every 100 ms until the callback stores an
					// address or a PendingError.
					GetSyncRoot();
					PendingError = null;
					System.Net.Dns.BeginGetHostEntry(socketState.Address, socketState.OnConnected, resolveSequence);
					while (localAddress == null && PendingError == null) {
						WaitForMilliseconds(100);
					}
				}
			}
		}

		/// <summary>
		/// The callback ignores results whose tag no longer matches resolveSequence.
		/// </summary>
		internal void OnLocalHostResolved(System.IAsyncResult result) {
			lock (SyncRoot) {
				if (!resolveSequence.Equals(result.AsyncState)) {
					return;
				}

				try {
					System.Net.IPHostEntry hostEntry = System.Net.Dns.EndGetHostEntry(result);
					// The first returned address is the fallback, replaced by the first one whose
					// family value matches. Those values are 23 for InterNetworkV6 and 2 for
					// InterNetwork. For example, [IPv6, IPv4] with useIPv6 false yields the IPv4
					// entry. An empty list throws inside the try and becomes PendingError, which
					// ends the setter's wait.
					localAddress = hostEntry.AddressList[0];
					for (int num = 0; num < hostEntry.AddressList.Length; num++) {
						if ((int)MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(hostEntry.AddressList[num], 'ʟ', 'ˮ') == (useIPv6 ? 23 : 2)) {
							localAddress = hostEntry.AddressList[num];
							break;
						}
					}
					if (ipv6Preference == 2) {
						useIPv6 = (MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(localAddress, 'ϯ', 'Ξ') == System.Net.Sockets.AddressFamily.InterNetworkV6);
					}

					socketState.Address = ValueHelper2.ConvertToString<object>((object)localAddress, 'ȕ', 566);
				} catch (System.Exception ex) {
					PendingError = new OpmlException(ex);
				}
				SocketHelper.J(SyncRoot);
			}
		}

		/// <summary>
		/// While active, reports the bound address of the live socket. Otherwise it reports
		/// GetDefaultLocalHost, not the stored LocalHost text.
		/// </summary>
		internal string GetLocalHost() {
			lock (SyncRoot) {
				if (active && socket != null) {
					return ValueHelper2.ConvertToString<object>(((System.Net.IPEndPoint)CombinedHashAlgorithm.GetLocalEndPoint<System.Net.Sockets.Socket>(socket, 'Ə', 433)).Address, 'ȴ', 535);
				}

				return GetDefaultLocalHost();
			}
		}

		/// <summary>
		/// Throws 106 while active. Clearing localEndPoint makes Open build a new endpoint with
		/// this port, and 0 lets the system choose one.
		/// </summary>
		internal void SetLocalPort(int value) {
			lock (SyncRoot) {
				if (active) {
					throw new OpmlException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				}

				localEndPoint = null;
				socketState.Port = value;
			}
		}

		/// <summary>
		/// While active, reports the port actually bound, which matters when 0 was requested.
		/// Otherwise it returns the stored setting.
		/// </summary>
		internal int GetLocalPort() {
			lock (SyncRoot) {
				if (active) {
					return ((System.Net.IPEndPoint)CombinedHashAlgorithm.GetLocalEndPoint<System.Net.Sockets.Socket>(socket, '͛', 869)).Port;
				}

				return socketState.Port;
			}
		}

		/// <summary>
		/// Changes are refused only when the session is active and in connected mode. Otherwise the
		/// address and endpoint are cleared and resolved again, so sends pick up the new peer
		/// through ValidateRemoteEndPoint.
		/// </summary>
		public virtual void SetRemoteHost(string value) {
			lock (SyncRoot) {
				if (active && socketState.IsClosed) {
					throw new OpmlException(UdpControl.ErrorRemoteHostChange, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}

				resolveSequence++;
				remoteAddress = null;
				remoteEndPoint = null;
				remoteHost = value;
				if (remoteHost == null) {
					remoteHost = "";
				}

				if (ValueHelper.MeasureStringLength<string>(remoteHost, 936, 957) == 0) {
					return;
				}

				if (socket != null) {
					int num = (int)ReplaySocket.ReadSocketOption<Socket>(socket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 'Ĳ', 275);
					if (num != 0) {
						MiscCommand.SetSocketOption<Socket>(socket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0, 'ý', 207);
					}
				}

				if (MelmeTro.unauth_rst.StringsEqual<string, string>(value, "255.255.255.255", 246, 139)) {
					remoteAddress = System.Net.IPAddress.Broadcast;
					if (socket != null) {
						int num2 = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
						if (num2 != 1) {
							socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
						}
					}
				} else if (!MelmeTro.Formatters.json_min.TryParseAddress<string>(remoteHost, ref remoteAddress, 659, 666)) {
					PendingError = null;
					System.Net.Dns.BeginGetHostEntry(remoteHost, ReadCallback, resolveSequence);
					while (remoteAddress == null && PendingError == null) {
						WaitForMilliseconds(100);
					}
				} else if (ipv6Preference == 2) {
					useIPv6 = (MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(remoteAddress, 'ͬ', '̝') == System.Net.Sockets.AddressFamily.InterNetworkV6);
					if (localAddress != null && MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(localAddress, ';', '̏') != MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(remoteAddress, 'ɓ', 'Ȣ')) {
						localAddress = null;
					}
				}
			}
		}

		/// <summary>
		/// The callback ignores stale tags. Only an address whose family value matches (23 for
		/// IPv6, 2 otherwise) is accepted, with no fallback. For example, an IPv4-only result with
		/// useIPv6 true leaves remoteAddress null and throws 102, which becomes PendingError.
		/// </summary>
		internal void OnRemoteHostResolved(System.IAsyncResult result) {
			lock (SyncRoot) {
				if (!resolveSequence.Equals(result.AsyncState)) {
					return;
				}

				try {
					System.Net.IPHostEntry hostEntry = System.Net.Dns.EndGetHostEntry(result);
					for (int i = 0; i < hostEntry.AddressList.Length; i++) {
						if ((int)MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(hostEntry.AddressList[i], 'ω', 'θ') == (useIPv6 ? 23 : 2)) {
							remoteAddress = hostEntry.AddressList[i];
							break;
						}
					}

					if (ipv6Preference == 2 && remoteAddress != null) {
						useIPv6 = (MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(remoteAddress, 'Ȗ', 'ɧ') == System.Net.Sockets.AddressFamily.InterNetworkV6);
						if (localAddress != null && MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(localAddress, '÷', '\u0086') != MelmeTro.Formatters.SingleValueFormatter.GetAddressFamily<System.Net.IPAddress>(remoteAddress, 'ɪ', 'ț')) {
							localAddress = null;
						}
					}
					if (remoteAddress == null) {
						throw new OpmlException(ErrorInvalidRemoteHost, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(useIPv6 ? "IPv6 address" : "Address", " not found for specified host.", 689, 'ʈ'));
					}

					// After success, remoteHost holds the resolved address text instead of the
					// name.
					remoteHost = remoteAddress.ToString();
				} catch (System.Exception ex) {
					PendingError = new OpmlException(ex);
				}
				SocketHelper.J(SyncRoot);
			}
		}

		internal string GetRemoteHost() {
			return remoteHost;
		}

		/// <summary>
		/// Returns the address from the receive endpoint when one exists, otherwise the configured
		/// remote host text.
		/// </summary>
		public string GetReceiveHost() {
			if (receiveEndPoint != null) {
				return ValueHelper2.ConvertToString<object>(((System.Net.IPEndPoint)receiveEndPoint).Address, 'z', 89);
			}

			return remoteHost;
		}

		/// <summary>
		/// This follows the same rule as SetRemoteHost: changes are refused only when active in
		/// connected mode. The port is stored in socketState.BytesRead.
		/// </summary>
		internal void SetRemotePort(int value) {
			lock (SyncRoot) {
				if (active && socketState.IsClosed) {
					throw new OpmlException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				}

				remoteEndPoint = null;
				socketState.BytesRead = value;
			}
		}

		internal int GetRemotePort() {
			return socketState.BytesRead;
		}

		/// <summary>
		/// Clearing the flag pauses delivery: OnReceive waits inside its loop until the flag is set
		/// again.
		/// </summary>
		public virtual void SetReceiveEnabled(bool value) {
			lock (SyncRoot) {
				socketState.IsConnected = value;
				SocketHelper.J(SyncRoot);
			}
		}

		public virtual bool IsReceiveEnabled() {
			return socketState.IsConnected;
		}

		/// <summary>
		/// Keeps trying until a receive is started or the socket is gone. Each failure goes to
		/// OnErrorReported, and the next attempt follows immediately. receiveEndPoint is reset to
		/// the wildcard address of the current family before each attempt.
		/// </summary>
		internal void BeginReceive() {
			bool started = false;
			while (socket != null && !started) {
				try {
					if (useIPv6) {
						receiveEndPoint = new System.Net.IPEndPoint(IPAddress.IPv6Any, 0);
					} else {
						receiveEndPoint = new System.Net.IPEndPoint(IPAddress.Any, 0);
					}
					if (socketState.IsSecure) {
						EvdeFen.Sql.ReNameColumnAction.s<System.AsyncCallback, System.Net.Sockets.Socket, object>(socket, socketState.Buffer, 0, maxPacketSize, SocketFlags.None, ref receiveEndPoint, socketState.OnReceived, socket, 492, 'Ǯ');
					} else {
						EvdeFen.Sql.DbOption.X<System.AsyncCallback, object, System.Net.Sockets.Socket>(socket, socketState.Buffer, 0, maxPacketSize, SocketFlags.None, ref receiveEndPoint, socketState.OnReceived, socket, 'ƿ', 457);
					}
					started = true;
				} catch (System.Exception ex) {
					System.Exception innerException = ex;
					OpmlException error = new OpmlException(innerException);
					OnErrorReported(error.GetCode(), error.FormatMessage());
				}
			}
		}

		/// <summary>
		/// Completes one receive for the current socket and delivers it. The early returns skip
		/// re-arming, which leaves receiving to the new socket's own loop.
		/// </summary>
		private void OnReceive(System.IAsyncResult result) {
			lock (SyncRoot) {
				if (result.AsyncState != (object)socket) {
					return;
				}

				try {
					int count = 0;
					if (socketState.IsSecure) {
						System.Net.Sockets.SocketFlags flags = System.Net.Sockets.SocketFlags.None;
						System.Net.Sockets.IPPacketInformation packetInformation = default(System.Net.Sockets.IPPacketInformation);
						count = MelmeTro.ApiserverOps.Publish.EndReceiveMessage<System.IAsyncResult, System.Net.Sockets.Socket>(socket, result, ref flags, ref receiveEndPoint, ref packetInformation, '˳', 727);
						destinationAddress = FileHelper.GetPacketAddress(ref packetInformation, 949, 990);
					} else {
						count = DsaKeyPacket.ReceiveFromSocket<System.Net.Sockets.Socket, System.IAsyncResult>(socket, result, ref receiveEndPoint, 806, 880);
					}

					// While receiving is disabled, the datagram is held and rechecked every 100
					// ms. Replacing the socket during the pause abandons it.
					while (!socketState.IsConnected) {
						SocketHelper.x(SyncRoot, 100);
						if (result.AsyncState != (object)socket) {
							return;
						}
					}

					// The data is copied out because socketState.Buffer is reused by the next
					// receive. A datagram with a count of 0 is delivered as an empty array.
					byte[] data = new byte[count];
					ArrayCopier.s<System.Array, System.Array>(socketState.Buffer, 0, data, 0, count, '̘', 788);
					RefreshDeadline(count);
					System.Net.IPEndPoint sender = (System.Net.IPEndPoint)receiveEndPoint;
					string host = ValueHelper2.ConvertToString<object>(InflaterStream.GetEndpointAddress<System.Net.IPEndPoint>(sender, 563, 521), '\u0089', 170);
					int port = MelmeTro.AppOps.ImportUsers.GetPort<System.Net.IPEndPoint>(sender, 665, 'ʪ');
					OnDataReceived(data, host, port);
					if (result.AsyncState != (object)socket) {
						return;
					}
				} catch (System.Exception ex) {
					// Socket errors 10035 and 10038 are dropped silently. Error 10054 and every
					// other socket error are reported through RaiseError, while non-socket
					// exceptions are ignored. In every case the receive is re-armed below.
					if (ex is System.Net.Sockets.SocketException) {
						int code = ElementReader.ReadErrorCode<System.Runtime.InteropServices.ExternalException>((System.Net.Sockets.SocketException)ex, 'Ϋ', 958);
						switch (code) {
						case 10035:
						case 10038:
							break;
						case 10054:
							RaiseError(code, "Destination unreachable (service unavailable?).");
							break;
						default:
							RaiseError(code, "Winsock error in recv(): " + ex.Message);
							break;
						}
					}
				}
				BeginReceive();
			}
		}

		/// <summary>
		/// These are extension points: errors route through OnErrorReported, and the data and
		/// writable hooks do nothing unless a subclass overrides them.
		/// </summary>
		public virtual void RaiseError(int code, string message) {
			OnErrorReported(code, message);
		}

		public virtual void OnDataReceived(byte[] data, string host, int port) {
		}

		public virtual void OnWritable() {
		}

		public override void OnErrorReported(int code, string message) {
		}
	}
}
