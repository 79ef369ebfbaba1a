/*
 * Wraps a .NET datagram socket with settable properties, host-name resolution and an asynchronous
 * receive loop. Properties live in fields and in a shared state object, and ApplySetting routes
 * named settings to the matching setters and getters. SetActive(true) calls Open, which creates or
 * adopts a socket, binds it, applies the stored options, optionally connects, and starts
 * BeginReceive. Each completion in OnReceiveCompleted copies the datagram out, passes it to
 * OnDataReceived and starts the next receive. Sends go through SendData, whose ready flag is
 * restored by OnSocketWritable after a would-block, and stale callbacks are dropped by comparing
 * against the current socket or resolveId.
 */
using System;
using nsoftware.core;
using Asn1Codec;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Collections;

namespace Asn1Codec
{
	internal class UdpSocket : ScriptSession
	{
		/// <summary>
		/// Error codes carried by OpmlException. Some setters below throw the same numbers as
		/// literals (100, 101, 106, 107, 109, 112), so a renumbering here must be mirrored there.
		/// </summary>
		public const int ErrAlreadyActive = 104;
		public const int ErrLocalPortChange = 106;
		public const int ErrLocalHostChange = 107;
		public const int ErrNotActive = 109;
		public const int ErrMaxPacketSizeChange = 112;
		public const int ErrPropertyChange = 117;
		public const int ErrNoLinkLocal = 118;
		public const int ErrInvalidState = 307;
		public const int ErrInvalidOperation = 308;
		public const int ErrRemotePortChange = 100;
		public const int ErrRemoteHostChange = 101;
		public const int ErrRemoteHostInvalid = 102;
		public const int ErrRemotePortZero = 116;
		public const int ErrWouldBlock = 135;
		/// <summary>
		/// Size of each receive. Open allocates the receive buffer at this size and BeginReceive
		/// asks for this many bytes, which is why it may only change while inactive.
		/// </summary>
		private int maxPacketSize;
		private string remoteHost;
		private int remotePort;
		private string localHost;
		/// <summary>
		/// SetActive assigns this only after Open or CloseSocket returns, so code running inside
		/// Open still sees false.
		/// </summary>
		private bool active;
		private bool enabled;
		protected bool useIPv6;
		/// <summary>
		/// 0 or 1 mirror useIPv6. With 2, useIPv6 follows the family of each literal or resolved
		/// address given to SetLocalHost or SetRemoteHost.
		/// </summary>
		protected int ipv6Mode;
		protected int timeToLive;
		private bool shareLocalPort;
		private bool dontFragment;
		protected int typeOfService;
		protected short qosTrafficType;
		protected int multicastTtl;
		protected IntPtr socketHandle;
		protected int pendingCount;
		private AsyncCallback localResolveCallback;
		private AsyncCallback remoteResolveCallback;
		private WaitCallback writableCallback;
		/// <summary>
		/// SetLocalHost and SetRemoteHost increment this and pass it as the lookup state, so a
		/// callback whose AsyncState differs belongs to an older request and is ignored.
		/// </summary>
		private int resolveId;
		protected Socket socket;
		protected IPAddress localAddress;
		protected EndPoint localEndPoint;
		protected IPAddress remoteAddress;
		protected EndPoint remoteEndPoint;
		protected EndPoint sourceEndPoint;
		private IPAddress destinationAddress;
		private int counter;
		private mU.SocketState state;
		internal byte flags;
		internal bool isClosing;
		internal IChunkSink owner;
		/// <summary>
		/// Defaults are 4096-byte packets, no hosts, port 0, inactive and enabled. Both buffer
		/// sizes start at 65536 when Defaults.GetOsMajor() is below 6 and at 0 otherwise; 0 stays
		/// under the 2048 threshold in ApplySocketOptions, so no buffer option is pushed.
		/// </summary>
		internal UdpSocket(object owner) : base(owner)
		{
			state = new mU.SocketState();
			maxPacketSize = 4096;
			state.m = new byte[4096];
			remoteHost = "";
			remotePort = 0;
			localHost = "";
			state.f = 0;
			active = false;
			base.F = Defaults.GetOsMajor() < 6 ? 65536 : 0;
			state.Y = Defaults.GetOsMajor() < 6 ? 65536 : 0;
			enabled = true;
			state.w = false;
			state.A = false;
			useIPv6 = false;
			ipv6Mode = 0;
			state.G = false;
			timeToLive = 0;
			shareLocalPort = false;
			dontFragment = false;
			typeOfService = 0;
			qosTrafficType = 0;
			multicastTtl = 0;
			socketHandle = IntPtr.Zero;
			pendingCount = 0;
			localResolveCallback = null;
			remoteResolveCallback = null;
			state.I = null;
			writableCallback = null;
			resolveId = 0;
			socket = null;
			localAddress = null;
			localEndPoint = null;
			remoteAddress = null;
			remoteEndPoint = null;
			sourceEndPoint = null;
			destinationAddress = null;
			state.L = AddressFamily.Unknown;
			state.V = false;
			state.B = IntPtr.Zero;
			counter = 0;
			// The delegates are built once, so every lookup, receive and writable wait reuses the
			// same instances.
			localResolveCallback = new AsyncCallback(OnLocalHostResolved);
			remoteResolveCallback = new AsyncCallback(OnRemoteHostResolved);
			state.I = new AsyncCallback(OnReceiveCompleted);
			writableCallback = new WaitCallback(OnSocketWritable);
		}

		/// <summary>
		/// Restores most of the constructor defaults. The callback delegates built in the
		/// constructor are left in place.
		/// </summary>
		public virtual void Reset()
		{
			maxPacketSize = 4096;
			this.state.m = (byte[])new byte[4096];
			remoteHost = "";
			remotePort = 0;
			localHost = "";
			this.state.f = 0;
			active = false;
			base.F = Defaults.GetOsMajor() < 6 ? 65536 : 0;
			this.state.Y = Defaults.GetOsMajor() < 6 ? 65536 : 0;
			enabled = true;
			this.state.w = false;
			this.state.A = false;
			useIPv6 = false;
			this.state.G = false;
			timeToLive = 0;
			shareLocalPort = false;
			typeOfService = 0;
			qosTrafficType = 0;
			multicastTtl = 0;
			socketHandle = IntPtr.Zero;
			pendingCount = 0;
			resolveId = 0;
			socket = null;
			localAddress = null;
			localEndPoint = null;
			remoteAddress = null;
			remoteEndPoint = null;
			sourceEndPoint = null;
			destinationAddress = null;
			this.state.L = AddressFamily.Unknown;
			this.state.V = false;
		}

		public override void OnOpenChanged(bool value)
		{
			base.OnOpenChanged(value);
			if (KeyRing2.CompareHandles(socketHandle, IntPtr.Zero, '˦', 736))
			{
				zW.X(ref socketHandle);
			}
		}

		/// <summary>
		/// Each branch has the same shape. When entry.t() returns true the current value is
		/// produced as text; otherwise a value taken from entry is applied and an empty string is
		/// returned. Keys not matched here fall through to base.ApplySetting.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader entry)
		{
			string result;
			if (entry.X("MaxPacketSize"))
			{
				string result2;
				if (!entry.t())
				{
					SetMaxPacketSize(entry.C());
					result2 = "";
				}
				else
				{
					result2 = NumberBlock.ToStringValue<object, object>(string.Empty, GetMaxPacketSize(), 107, 46);
				}
				result = result2;
			}
			else if (entry.X("InBufferSize"))
			{
				string result3;
				if (!entry.t())
				{
					SetInBufferSize(entry.C());
					result3 = "";
				}
				else
				{
					result3 = NumberBlock.ToStringValue<object, object>(string.Empty, this.ReadOutputBytes(), 335, 266);
				}
				result = result3;
			}
			else if (entry.X("OutBufferSize"))
			{
				string result4;
				if (!entry.t())
				{
					SetOutBufferSize(entry.C());
					result4 = "";
				}
				else
				{
					result4 = NumberBlock.ToStringValue<object, object>(string.Empty, GetOutBufferSize(), 34, 103);
				}
				result = result4;
			}
			else if (entry.X("AbsoluteTimeout"))
			{
				string result5;
				if (!entry.t())
				{
					((ScriptSession)this).SetActive(entry.u());
					result5 = "";
				}
				else
				{
					result5 = NumberBlock.ToStringValue<object, object>(string.Empty, ((ScriptSession)this).ReadOutputBytes(), 257, 324);
				}
				result = result5;
			}
			else if (entry.X("TimeToLive"))
			{
				string result6;
				if (entry.t())
				{
					result6 = NumberBlock.ToStringValue<object, object>(string.Empty, GetTimeToLive(), 876, 809);
				}
				else
				{
					SetTimeToLive(entry.C());
					result6 = "";
				}
				result = result6;
			}
			else if (entry.X("QOSFlags"))
			{
				if (!entry.t())
				{
					SetTypeOfService(entry.C());
					result = "";
				}
				else
				{
					result = NumberBlock.ToStringValue<object, object>(string.Empty, GetTypeOfService(), 990, 923);
				}
			}
			else if (entry.X("ShareLocalPort"))
			{
				if (!entry.t())
				{
					SetShared(entry.u());
					result = "";
				}
				else
				{
					result = NumberBlock.ToStringValue<object, object>(string.Empty, GetBuffer(), 118, 51);
				}
			}
			else if (entry.X("SocketHandle"))
			{
				if (!entry.t())
				{
					SetSocket(entry.W());
					result = "";
				}
				else
				{
					result = NumberBlock.ToStringValue<object, object>(string.Empty, GetHeaders(), 37, 96);
				}
			}
			else if (entry.X("UseIPv6"))
			{
				if (!entry.t())
				{
					// A value equal to the text produced for 2 selects ipv6Mode 2 with IPv6 on.
					// Any other value is read as a boolean and gives mode 1 or 0.
					if (XmlName.AreEqual(nsoftware.core.CHTTPContextWrapper.TrimString(entry.W(), 'ǂ', 491), NumberBlock.ToStringValue<object, object>(2, string.Empty, 422, 483), 452, 435))
					{
						useIPv6 = true;
						ipv6Mode = 2;
					}
					else
					{
						useIPv6 = entry.u();
						ipv6Mode = (useIPv6 ? 1 : 0);
					}
					result = "";
				}
				else
				{
					result = NumberBlock.ToStringValue<object, object>(string.Empty, useIPv6, 812, 873);
				}
			}
			else if (entry.X("QOSTrafficType"))
			{
				if (!entry.t())
				{
					// Named traffic types map to 0 through 5 in the order listed, so "Voice" gives
					// 4. Any other text is taken as a number and cast to short.
					if (PemEncodingHelper.EqualsIgnoreCase(entry.W(), "BestEffort"))
					{
						qosTrafficType = 0;
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(entry.W(), "Background"))
					{
						qosTrafficType = 1;
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(entry.W(), "ExcellentEffort"))
					{
						qosTrafficType = 2;
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(entry.W(), "AudioVideo"))
					{
						qosTrafficType = 3;
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(entry.W(), "Voice"))
					{
						qosTrafficType = 4;
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(entry.W(), "Control"))
					{
						qosTrafficType = 5;
					}
					else
					{
						qosTrafficType = (short)entry.C();
					}
					result = "";
				}
				else
				{
					result = NumberBlock.ToStringValue<object, object>(string.Empty, qosTrafficType, 115, 54);
				}
			}
			else if (entry.X("CaptureIPPacketInfo"))
			{
				if (!entry.t())
				{
					state.V = entry.u();
					result = "";
				}
				else
				{
					result = (state.V ? "True" : "False");
				}
			}
			else if (entry.X("DestinationAddress"))
			{
				// This key is read-only: a write returns an empty string and changes nothing. The
				// value is only filled in by receives that capture packet info.
				result = (entry.t() ? (destinationAddress == null ? "" : PrimaryChannel.ConvertToString<object>(destinationAddress, 948, 'Ͽ')) : "");
			}
			else if (entry.X(""))
			{
				if (!entry.t())
				{
					multicastTtl = entry.C();
					result = "";
				}
				else
				{
					result = NumberBlock.ToStringValue<object, object>(string.Empty, multicastTtl, 601, 540);
				}
			}
			else if (entry.X("LocalHost"))
			{
				if (!entry.t())
				{
					SetLocalHost(entry.W());
					result = "";
				}
				else
				{
					result = GetLocalEndPointText();
				}
			}
			else if (entry.X("LocalPort"))
			{
				if (!entry.t())
				{
					SetLocalPort(entry.C());
					result = "";
				}
				else
				{
					result = NumberBlock.ToStringValue<object, object>(string.Empty, GetLocalPort(), 867, 806);
				}
			}
			else if (entry.X("AddressFamily"))
			{
				if (!entry.t())
				{
					// The setting is stored as the raw enum number. EndAllElements uses it only
					// when it is not negative.
					state.L = (AddressFamily)entry.C();
					result = "";
				}
				else
				{
					result = NumberBlock.ToStringValue<object, object>(string.Empty, (int)state.L, 299, 366);
				}
			}
			else if (entry.X("DontFragment"))
			{
				if (!entry.t())
				{
					dontFragment = entry.u();
					result = "";
				}
				else
				{
					result = (dontFragment ? "True" : "False");
				}
			}
			else
			{
				result = base.ApplySetting(entry);
			}
			return result;
		}

		/// <summary>
		/// Adopts an outside socket. An active socket is closed first, and Open later takes the
		/// non-null path, where it only reads the endpoints. A value that is not a Socket throws
		/// InvalidCastException at the cast.
		/// </summary>
		internal void SetSocket(object value)
		{
			HmacMd5.ReleaseResources(aqf, 415, 'ƹ');
			try
			{
				if (active)
				{
					CloseSocket();
				}
				socket = (Socket)value;
			}
			finally
			{
				TimedLockHelper.ExitLock(aqf, 821, '̻');
			}
		}

		internal object GetHeaders()
		{
			return socket;
		}

		internal void SendBytes(byte[] data)
		{
			SendData(data, 0, data.Length);
		}

		/// <summary>
		/// While active, reads the option at the IPv6 or IP level matching the socket's family and
		/// caches it. Read errors are swallowed, so the last cached value is returned.
		/// </summary>
		internal virtual int GetTimeToLive()
		{
			if (active)
			{
				try
				{
					int options = (int)Asn1UtcTimeReader.GetSocketOptionValue(socket, (AesDecryptStream.GetAddressFamily(socket, 195, 'Ï') == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, 459, 'Ɔ');
					this.timeToLive = options;
				}
				catch
				{
				}
			}
			return timeToLive;
		}

		internal virtual void SetTimeToLive(int value)
		{
			// Input outside 0..255 is stored as 255: 300 and -1 both become 255, while 64 stays
			// 64.
			timeToLive = ((value >= 0 && value <= 255) ? value : 255);
			// A value of 0 is only stored and is never pushed to the socket.
			if (active && value != 0)
			{
				try
				{
					ZipEntry.h(socket, (AesDecryptStream.GetAddressFamily(socket, SessionBase.t, 'ģ') == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, value, 1007, 901);
				}
				catch (Exception ex)
				{
					Exception ex2 = ex;
					throw new OpmlException(SessionBase.l, AtomFeed.PadLeft("Could not set TimetoLive: ", OpmlException.GetErrorText(ex2), 542, 551));
				}
			}
		}

		/// <summary>
		/// Like GetTimeToLive, this refreshes the cached value from the socket while active and
		/// falls back to the cache when the read fails.
		/// </summary>
		internal int GetTypeOfService()
		{
			if (active)
			{
				try
				{
					typeOfService = (int)Asn1UtcTimeReader.GetSocketOptionValue(socket, (AesDecryptStream.GetAddressFamily(socket, 920, 'Δ') == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, 535, 'ɚ');
				}
				catch
				{
				}
			}
			return typeOfService;
		}

		internal void SetTypeOfService(int value)
		{
			typeOfService = value;
			if (active)
			{
				try
				{
					ZipEntry.h(socket, (AesDecryptStream.GetAddressFamily(socket, 227, 'ï') == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, value, 279, 381);
				}
				catch (Exception ex)
				{
					Exception ex2 = ex;
					throw new OpmlException(SessionBase.l, AtomFeed.PadLeft("Could not set QOSFlags: ", OpmlException.GetErrorText(ex2), 837, 892));
				}
			}
		}

		/// <summary>
		/// The base close and the socket teardown run under one hold of the monitor. The local copy
		/// ensures the exit targets the same object that was entered.
		/// </summary>
		internal override void Close()
		{
			object aqf;
			HmacMd5.ReleaseResources(aqf = this.aqf, 10, ',');
			try
			{
				base.Close();
				CloseSocket();
			}
			finally
			{
				TimedLockHelper.ExitLock(aqf, 941, 'Σ');
			}
		}

		/// <summary>
		/// Turning on while already active throws 104, and turning off tears down only an active
		/// socket. active is assigned last, so an Open that throws leaves the flag unchanged.
		/// </summary>
		internal void SetActive(bool value)
		{
			HmacMd5.ReleaseResources(aqf, 850, 'ʹ');
			try
			{
				if (value)
				{
					if (GetQuoteChar())
					{
						throw new OpmlException(ErrAlreadyActive, "Control is already Active.");
					}
					Open();
				}
				else if (GetQuoteChar())
				{
					CloseSocket();
				}
				active = value;
			}
			finally
			{
				TimedLockHelper.ExitLock(aqf, 252, 'ò');
			}
		}

		internal virtual bool GetQuoteChar()
		{
			bool result;
			HmacMd5.ReleaseResources(aqf, 82, 't');
			try
			{
				result = active;
			}
			finally
			{
				TimedLockHelper.ExitLock(aqf, 48, '>');
			}
			return result;
		}

		/// <summary>
		/// Each option is tried on its own. When a set fails, the stored value is replaced by what
		/// the socket reports; if that read also fails, the stored value stays. This keeps the
		/// getters in line with the socket.
		/// </summary>
		protected virtual void ApplySocketOptions()
		{
			try
			{
				// Sizes of 2048 or less, including the default 0, leave the operating system's
				// buffer size untouched.
				if (base.F > 2048)
				{
					ZipEntry.h(socket, SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, base.F, 972, 934);
				}
			}
			catch
			{
				try
				{
					base.F = (int)Asn1UtcTimeReader.GetSocketOptionValue(socket, SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 673, 'ˬ');
				}
				catch
				{
				}
			}
			try
			{
				if (this.state.Y > 2048)
				{
					ZipEntry.h(socket, SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.state.Y, 541, 631);
				}
			}
			catch
			{
				try
				{
					mU.SocketState socketState = this.state;
					int sendBuffer = (int)Asn1UtcTimeReader.GetSocketOptionValue(socket, SocketOptionLevel.Socket, SocketOptionName.SendBuffer, 792, '͕');
					socketState.Y = sendBuffer;
				}
				catch
				{
				}
			}
			try
			{
				// DontRoute is pushed only when it is turned on.
				if (this.state.A)
				{
					XxteaAlgorithm.E(socket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, this.state.A, 910, 1003);
				}
			}
			catch
			{
				try
				{
					mU.SocketState socketState2 = this.state;
					bool dontRoute = (bool)Asn1UtcTimeReader.GetSocketOptionValue(socket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, 323, 'Ď');
					socketState2.A = dontRoute;
				}
				catch
				{
				}
			}
			try
			{
				ZipEntry.h(socket, (AesDecryptStream.GetAddressFamily(socket, 35, '/') == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, typeOfService, 364, 262);
			}
			catch
			{
				try
				{
					typeOfService = (int)Asn1UtcTimeReader.GetSocketOptionValue(socket, useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, 665, '˔');
				}
				catch
				{
				}
			}
			// If SetTimeToLive throws, the stored value is replaced by what GetTimeToLive returns.
			try
			{
				SetTimeToLive(timeToLive);
			}
			catch
			{
				timeToLive = GetTimeToLive();
			}
			// Broadcast is enabled exactly when remoteAddress is IPAddress.Broadcast, and the
			// option is written only if the socket currently disagrees.
			bool flag = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) != 0;
			bool flag2 = flag == GetSignerCertificate();
			if (!flag2)
			{
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, GetSignerCertificate() ? 1 : 0);
			}
		}

		/// <summary>
		/// Returns false here, so Open binds IPv6 sockets to IPv6Any. A subclass returning true
		/// makes Open bind to the address GetCompressionId picks.
		/// </summary>
		protected virtual bool ShouldUseLinkLocal()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Picks a local address from the ArrayList cast from ze.W(true). If CaptureLength.R gives
		/// a positive value for remoteAddress, the first local address with the same value is
		/// returned. Otherwise the first address is taken whose text passes MatchStrings against
		/// "f", does not end with "::1", does not contain "::1%", and does not pass MatchStrings
		/// against "fe80::5efe". If nothing matches, ErrNoLinkLocal (118) is thrown.
		/// </summary>
		protected IPAddress GetCompressionId()
		{
			long num = (remoteAddress == null) ? 0 : CaptureLength.R(remoteAddress, 397, 'Ƥ');
			ArrayList hostEntryAddresses = (ArrayList)ze.W(true);
			if (num > 0)
			{
				for (int i = 0; i < Presence.CountItems(hostEntryAddresses, 873, 'ͪ'); i++)
				{
					IPAddress iPAddress = (IPAddress)KeyedModeTransform.GetListItem(hostEntryAddresses, i, 311, 'ă');
					if (num == CaptureLength.R(iPAddress, 987, 'ϲ'))
					{
						return iPAddress;
					}
				}
			}
			else
			{
				for (int i = 0; i < hostEntryAddresses.Count; i++)
				{
					IPAddress iPAddress = (IPAddress)KeyedModeTransform.GetListItem(hostEntryAddresses, i, 256, 'Ĵ');
					string text = PrimaryChannel.ConvertToString<object>(iPAddress, 184, 'ó');
					if (!TripleDesHelper.MatchStrings(text, "f", 639, 588))
					{
						continue;
					}
					if (Poly1305Mac.EndsWithText(text, "::1", '\u008B', '£') || nsoftware.core.CHTTPContextWrapper.IndexOfString(text, "::1%", 218, 'ñ') > -1)
					{
						continue;
					}
					if (TripleDesHelper.MatchStrings(text, "fe80::5efe", 559, 540))
					{
						continue;
					}
					return iPAddress;
				}
			}
			throw new OpmlException(ErrNoLinkLocal, "Could not find a valid IPv6 link local address.");
		}

		protected virtual bool CanBind()
		{
			bool result = true;
			return result;
		}

		protected bool GetSignerCertificate()
		{
			bool result = remoteAddress == IPAddress.Broadcast;
			return result;
		}

		/// <summary>
		/// Builds the endpoint lazily and caches it; the host and port setters null it, so a change
		/// is picked up on the next send or Open. Throws 102 when there is no address and 116 when
		/// the port is 0.
		/// </summary>
		protected virtual void CreateRemoteEndPoint()
		{
			bool flag = remoteEndPoint == null;
			if (flag)
			{
				flag = (remoteAddress == null);
				if (flag)
				{
					object obj = "The RemoteHost address is invalid.";
					throw new OpmlException(ErrRemoteHostInvalid, (string)obj);
				}
				flag = (remotePort == 0);
				if (flag)
				{
					object obj = "RemotePort can't be zero. Please specify a valid service port number.";
					throw new OpmlException(ErrRemotePortZero, (string) obj);
				}
				remoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
			}
		}

		/// <summary>
		/// Under IPv6 the default is empty, which leaves localAddress null so Open falls back to
		/// IPv6Any or a link-local choice. Otherwise the default is the text from
		/// SymmetricKeyEncryptedSessionKey.GetHostName.
		/// </summary>
		protected virtual string GetDefaultLocalHost()
		{
			object result;
			if (useIPv6)
			{
				result = "";
			}
			else
			{
				result = SymmetricKeyEncryptedSessionKey.GetHostName(149, '½');
			}
			return result as string;
		}

		/// <summary>
		/// AddressFamily.Unknown is -1, so until the AddressFamily setting stores a non-negative
		/// value, the family comes from useIPv6.
		/// </summary>
		protected virtual AddressFamily EndAllElements()
		{
			AddressFamily result;
			if ((int) state.L >= 0)
			{
				result = state.L;
			}
			else
			{
				result = (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
			}
			return result;
		}

		/// <summary>
		/// Virtual, so a subclass can change the kind of socket Open creates.
		/// </summary>
		protected virtual SocketType GetSocketType()
		{
			SocketType result = SocketType.Dgram;
			return result;
		}

		protected virtual ProtocolType GetProtocolType()
		{
			ProtocolType result = ProtocolType.Udp;
			return result;
		}

		protected virtual void Open()
		{
			try
			{
				// A socket handed in through SetSocket skips creation, binding and option setup;
				// only its endpoints are read.
				if (socket == null)
				{
					socket = new Socket(this.EndAllElements(), GetSocketType(), GetProtocolType());
					// Address reuse is set before BindEndpoint, since it must be in place when the
					// socket binds.
					if (shareLocalPort)
					{
						ZipEntry.h(socket, SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1, 203, 161);
					}
					if (dontFragment)
					{
						ZipEntry.h(socket, SocketOptionLevel.IP, SocketOptionName.DontFragment, 1, 936, 962);
					}
					if (localAddress == null && (int)StringLengthHelper.J(localHost, 187, 152) == 0)
					{
						if (XmlName.AreEqual(remoteHost, "127.0.0.1", 476, 427) || XmlName.AreEqual(remoteHost, "localhost", 521, 638))
						{
							SetLocalHost("127.0.0.1");
						}
						else
						{
							SetLocalHost(GetDefaultLocalHost());
						}
					}
					// A still-null address, as after an empty host, means binding to the wildcard
					// for the chosen family.
					if (localAddress == null)
					{
						if (useIPv6)
						{
							if (ShouldUseLinkLocal())
							{
								localAddress = GetCompressionId();
							}
							else
							{
								localAddress = IPAddress.IPv6Any;
							}
						}
						else
						{
							localAddress = IPAddress.Any;
						}
					}
					// The default local port 0 lets the OS choose a port. GetLocalPort then reads
					// the real port from the socket.
					localEndPoint = new IPEndPoint(localAddress, this.state.f);
					TripleFieldSequence.BindEndpoint(socket, localEndPoint, 37, 126);
					ApplySocketOptions();
					// The socket is connected only when the SetConnected flag is set, so the
					// remote address and port must already be valid at Open.
					if (this.state.w)
					{
						CreateRemoteEndPoint();
						PingRequest.ConnectSocket(socket, remoteEndPoint, 289, 346);
					}
				}
				else
				{
					localEndPoint = Cookie2.GetLocalEndPoint(socket, 877, 'ͼ');
					remoteEndPoint = IpAddressException.N(socket, 421, 'Ɵ');
				}
				// Because the socket is non-blocking, SendData needs its would-block path.
				ConnectionEndpoint.ConfigureBlocking(socket, false, 973, 'ϡ');
				sourceEndPoint = null;
				// The receive buffer is reallocated at the current maxPacketSize, which cannot
				// change until the next Open.
				this.state.m = (byte[])new byte[maxPacketSize];
				BeginReceive();
				// Marks the socket ready for SendData.
				this.state.G = true;
			}
			catch (Exception ex)
			{
				// Any failure tears down the half-built socket before rethrowing the error
				// wrapped.
				Exception ex2 = ex;
				CloseSocket();
				throw new OpmlException(ex2);
			}
		}

		/// <summary>
		/// Shutdown and close errors are ignored, so teardown always finishes. Clearing socket
		/// makes pending callbacks that compare against it drop out. Calling this with no socket
		/// only clears the ready flag.
		/// </summary>
		protected virtual void CloseSocket()
		{
			if (socket != null)
			{
				try
				{
					QX.A(socket, SocketShutdown.Both, 362, 332);
				}
				catch
				{
				}
				try
				{
					TextStream.CloseSocket(socket, 781, 890);
				}
				catch
				{
				}
			}
			socket = null;
			this.state.G = false;
		}

		/// <summary>
		/// Throws 117 while active, since Open reads the flag only when it builds the socket.
		/// </summary>
		internal void SetConnected(bool value)
		{
			HmacMd5.ReleaseResources(aqf, 958, 'Θ');
			try
			{
				if (active)
				{
					throw new OpmlException(ErrPropertyChange, "Cannot change the property while control is Active.");
				}
				this.state.w = value;
			}
			finally
			{
				TimedLockHelper.ExitLock(aqf, 799, '̑');
			}
		}

		internal bool IsConnected()
		{
			bool result = state.w;
			return result;
		}

		internal void SetMaxPacketSize(int value)
		{
			HmacMd5.ReleaseResources(aqf, 515, 'ȥ');
			try
			{
				if (active)
				{
					throw new OpmlException(112, "Cannot change the MaxPacketSize while control is Active.");
				}
				maxPacketSize = value;
			}
			finally
			{
				TimedLockHelper.ExitLock(aqf, 800, '̮');
			}
		}

		internal int GetMaxPacketSize()
		{
			int result = maxPacketSize;
			return result;
		}

		/// <summary>
		/// Null data or a zero count returns without taking the lock. The ready flag is cleared for
		/// the send and restored on success or on any error except code 10035. In that case the
		/// flag stays false, writableCallback is handed to NotationPacket.S with the socket, and
		/// every send throws ErrWouldBlock until OnSocketWritable sets the flag again.
		/// </summary>
		internal virtual void SendData(byte[] data, int offset, int count)
		{
			bool flag = data == null || count == 0;
			if (!flag)
			{
				HmacMd5.ReleaseResources(aqf, 645, 'ʣ');
				try
				{
					flag = !state.G;
					if (flag)
					{
						throw new OpmlException(ErrWouldBlock, "Operation would block.");
					}
					flag = !active;
					if (flag)
					{
						throw new OpmlException(109, "Control must be Active for this operation.");
					}
					try
					{
						this.state.G = false;
						// Rebuilds the remote endpoint if a setter cleared it since the last send.
						CreateRemoteEndPoint();
						HashComputer.SendDatagram(socket, data, offset, count, SocketFlags.None, remoteEndPoint, 'ϖ', 928);
						ReportProgress(count);
						this.state.G = true;
					}
					catch (Exception ex)
					{
						Exception ex2 = ex;
						flag = !(ex2 is SocketException) || OpmlException.GetErrorCode(ex2) != 10035;
						if (!flag)
						{
							NotationPacket.S(writableCallback, socket, 446, 'ƥ');
							throw new OpmlException(ErrWouldBlock, "Operation would block.");
						}
						this.state.G = true;
						throw new OpmlException(ex2);
					}
				}
				finally
				{
					Monitor.Exit(aqf);
				}
			}
		}

		/// <summary>
		/// Returns at once if the socket has changed since the would-block. Otherwise it polls
		/// until PollSocket reports the socket writable, then takes the monitor and checks the
		/// socket again. It then sets the ready flag, calls the OnClosed hook with its errors
		/// swallowed, and calls HashtableUtil.K on aqf.
		/// </summary>
		private void OnSocketWritable(object target)
		{
			bool flag = socket != null && target == (object)socket;
			if (!flag)
			{
				return;
			}
			// Polling errors are ignored and the loop keeps polling, pausing through
			// WaitForData(1) between tries.
			while (!state.G)
			{
				try
				{
					this.state.G = ContentInfoSequence.PollSocket(socket, 10000, SelectMode.SelectWrite, 840, 856);
					base.WaitForData(1);
				}
				catch (Exception)
				{
				}
			}
			object aqf;
			HmacMd5.ReleaseResources(aqf = this.aqf, 350, 'Ÿ');
			try
			{
				flag = (target == (object)socket);
				if (!flag)
				{
					return;
				}
				this.state.G = true;
				try
				{
					OnClosed();
				}
				catch
				{
				}
				HashtableUtil.K(this.aqf);
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		/// <summary>
		/// Null or empty arrays return here without sending. SendBytes, by contrast, reads
		/// data.Length directly and throws on null.
		/// </summary>
		internal virtual void SendPacket(byte[] data)
		{
			bool flag = data == null || data.Length == 0;
			if (!flag)
			{
				SendData(data, 0, data.Length);
			}
		}

		/// <summary>
		/// While active, the option is pushed first; a failure throws before the stored flag
		/// changes.
		/// </summary>
		internal void SetDontRoute(bool value)
		{
			HmacMd5.ReleaseResources(aqf, 390, 'Ơ');
			try
			{
				if (active)
				{
					try
					{
						XxteaAlgorithm.E(socket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, value, 620, 521);
					}
					catch (Exception ex)
					{
						Exception ex2 = ex;
						string message = AtomFeed.PadLeft("Could not set DontRoute: ", OpmlException.GetErrorText(ex2), 323, 378);
						throw new OpmlException(SessionBase.l, message);
					}
				}
				this.state.A = value;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		/// <summary>
		/// Returns the DontRoute flag, refreshed from the socket while active.
		/// </summary>
		internal bool GetCompressionLevel()
		{
			bool result;
			if (active)
			{
				try
				{
					state.A = (bool)Asn1UtcTimeReader.GetSocketOptionValue(socket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, 460, 'Ɓ');
				}
				catch
				{
				}
			}
			result = state.A;
			return result;
		}

		public bool GetBuffer()
		{
			bool result = shareLocalPort;
			return result;
		}

		public void SetShared(bool value)
		{
			shareLocalPort = value;
		}

		/// <summary>
		/// Values of 2048 or less are stored but never pushed, even while active. A failed push
		/// throws and keeps the old stored size.
		/// </summary>
		internal void SetInBufferSize(int value)
		{
			HmacMd5.ReleaseResources(aqf, 536, 'Ⱦ');
			try
			{
				if (active)
				{
					try
					{
						bool flag = value > 2048;
						if (flag)
						{
							ZipEntry.h(socket, SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value, 602, 560);
						}
					}
					catch (Exception ex)
					{
						Exception ex2 = ex;
						IComparable comparable = AtomFeed.PadLeft("Could not set InBufferSize: ", OpmlException.GetErrorText(ex2), 118, 79);
						throw new OpmlException(SessionBase.l, (string) comparable);
					}
				}
				base.F = value;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		internal int ReadOutputBytes()
		{
			int result = base.F;
			return result;
		}

		/// <summary>
		/// Same rules as SetInBufferSize, applied to the send buffer.
		/// </summary>
		internal void SetOutBufferSize(int value)
		{
			HmacMd5.ReleaseResources(aqf, 399, 'Ʃ');
			try
			{
				if (active)
				{
					try
					{
						bool flag = value > 2048;
						if (flag)
						{
							ZipEntry.h(socket, SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value, 477, 439);
						}
					}
					catch (Exception ex)
					{
						Exception ex2 = ex;
						string arg = AtomFeed.PadLeft("Could not set OutBufferSize: ", OpmlException.GetErrorText(ex2), 1000, 977);
						throw new OpmlException(SessionBase.l, arg);
					}
				}
				this.state.Y = value;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		internal int GetOutBufferSize()
		{
			int result = state.Y;
			return result;
		}

		/// <summary>
		/// Throws 107 while active. Clears the cached local address and endpoint, then resolves the
		/// host: an empty or null host leaves the address null for Open to fill. A literal address
		/// is parsed directly, and in ipv6Mode 2 useIPv6 then follows its family. A name starts an
		/// asynchronous lookup tagged with the new resolveId, then waits in WaitForData(100) steps
		/// until OnLocalHostResolved fills localAddress.
		/// </summary>
		internal void SetLocalHost(string host)
		{
			HmacMd5.ReleaseResources(aqf, 183, '\u0091');
			try
			{
				if (active)
				{
					throw new OpmlException(107, "Cannot change the LocalHost while control is Active.");
				}
				resolveId++;
				localAddress = null;
				localEndPoint = null;
				localHost = ((host != null) ? host : "");
				bool flag = (int)StringLengthHelper.J(localHost, 938, 905) == 0;
				if (flag)
				{
					return;
				}
				flag = CertificateStore.TryParseAddress(host, ref localAddress, 553, 'ȯ');
				if (flag)
				{
					flag = (ipv6Mode == 2);
					if (flag)
					{
						useIPv6 = (IntKeyTransform.GetAddressFamily(localAddress, 'ˆ', 765) == AddressFamily.InterNetworkV6);
					}
				}
				else
				{
					IsFlagSet();
					ArticleInfo.a(localHost, localResolveCallback, resolveId, 499, 465);
					while (localAddress == null)
					{
						WaitForData(100);
					}
				}
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		/// <summary>
		/// Ignores results unless AsyncState equals the current resolveId. Takes the first address,
		/// then prefers the first one in the family useIPv6 asks for. For example, entries [IPv6,
		/// IPv4] with useIPv6 false yield the IPv4 address. localHost is replaced by the chosen
		/// address text. A failure is stored in aqc, and in either case HashtableUtil.K(aqf)
		/// follows.
		/// </summary>
		internal void OnLocalHostResolved(IAsyncResult result)
		{
			HmacMd5.ReleaseResources(aqf, 438, 'Ɛ');
			try
			{
				bool flag = resolveId.Equals(result.AsyncState);
				if (flag)
				{
					try
					{
						object obj = CharFinder.EndHostLookup(result, 'ǈ', 497);
						localAddress = (InputStreamAdapter.B(obj as IPHostEntry, 'ǩ', 408)[0]);
						int num = 0;
						while (num < InputStreamAdapter.B(obj as IPHostEntry, 'ǭ', 412).Length)
						{
							flag = (IntKeyTransform.GetAddressFamily(InputStreamAdapter.B(obj as IPHostEntry, 'ͺ', 779)[num], '΅', 958) == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork));
							if (flag)
							{
								localAddress = (InputStreamAdapter.B((IPHostEntry)obj, 'Μ', 1005))[num];
								break;
							}
							num++;
						}
						flag = (ipv6Mode == 2);
						if (flag)
						{
							useIPv6 = (IntKeyTransform.GetAddressFamily(localAddress, 'r', 73) == AddressFamily.InterNetworkV6);
						}
						localHost = PrimaryChannel.ConvertToString<object>(localAddress, 633, 'Ȳ');
					}
					catch (Exception ex)
					{
						Exception ex2 = ex;
						aqc = new OpmlException(ex2);
					}
					HashtableUtil.K(aqf);
				}
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		/// <summary>
		/// While active, returns the bound address text read from the socket; otherwise returns
		/// GetDefaultLocalHost rather than the stored LocalHost.
		/// </summary>
		internal string GetLocalEndPointText()
		{
			HmacMd5.ReleaseResources(aqf, 598, 'ɰ');
			try
			{
				string result;
				if (active && socket != null)
				{
					result = PrimaryChannel.ConvertToString<object>(GeneralSettings.B((IPEndPoint)Cookie2.GetLocalEndPoint(socket, 618, 'ɻ'), 73, 15), 405, 'Ǟ');
				}
				else
				{
					result = GetDefaultLocalHost();
				}
				return result;
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		/// <summary>
		/// Throws 106 while active. Clears the cached endpoint so Open rebuilds it with the new
		/// port.
		/// </summary>
		internal void SetLocalPort(int port)
		{
			HmacMd5.ReleaseResources(aqf, 174, '\u0088');
			try
			{
				if (active)
				{
					throw new OpmlException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				}
				localEndPoint = null;
				this.state.f = port;
			}
			finally
			{
				TimedLockHelper.ExitLock(aqf, 488, 'Ǧ');
			}
		}

		/// <summary>
		/// While active, returns the port the socket is really bound to, which differs from the
		/// stored value when that was 0.
		/// </summary>
		internal int GetLocalPort()
		{
			int result;
			HmacMd5.ReleaseResources(aqf, 95, 'y');
			try
			{
				if (active)
				{
					result = KeyringManager.GetEndPointPort((IPEndPoint)Cookie2.GetLocalEndPoint(socket, 665, 'ʈ'), '\u0089', 201);
				}
				else
				{
					result = state.f;
				}
			}
			finally
			{
				Monitor.Exit(aqf);
			}
			return result;
		}

		public virtual void SetRemoteHost(string host)
		{
			HmacMd5.ReleaseResources(aqf, 90, '|');
			try
			{
				bool flag = active && state.w;
				if (flag)
				{
					throw new OpmlException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}
				resolveId++;
				remoteAddress = null;
				remoteEndPoint = null;
				remoteHost = ((host != null) ? host : "");
				flag = ((int)StringLengthHelper.J(remoteHost, 284, 319) == 0);
				if (flag)
				{
					return;
				}
				flag = socket != null;
				if (flag)
				{
					int num = (int)Asn1UtcTimeReader.GetSocketOptionValue(socket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 780, '́');
					flag = (num != 0);
					if (flag)
					{
						ZipEntry.h(socket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0, 865, 779);
					}
				}
				flag = XmlName.AreEqual(host, "255.255.255.255", 228, 147);
				if (flag)
				{
					remoteAddress = IPAddress.Broadcast;
					flag = (socket != null);
					if (flag)
					{
						int num2 = (int)Asn1UtcTimeReader.GetSocketOptionValue(socket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 65, '\u000C');
						if (num2 != 1)
						{
							ZipEntry.h(socket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1, 827, 849);
						}
					}
				}
				else if (CertificateStore.TryParseAddress(remoteHost, ref remoteAddress, 672, 'ʦ'))
				{
					// In ipv6Mode 2, useIPv6 follows the remote family, and a local address of the
					// other family is cleared so Open picks one that can reach the remote.
					flag = (ipv6Mode == 2);
					if (flag)
					{
						useIPv6 = (IntKeyTransform.GetAddressFamily(remoteAddress, 'ǣ', 472) == AddressFamily.InterNetworkV6);
						flag = (localAddress != null && IntKeyTransform.GetAddressFamily(localAddress, '͜', 871) != IntKeyTransform.GetAddressFamily(remoteAddress, '2', 9));
						if (flag)
						{
							localAddress = null;
						}
					}
				}
				else
				{
					// aqc is cleared so the wait loop ends either on an address or on a lookup
					// error stored by the callback.
					aqc = null;
					Dns.BeginGetHostEntry(remoteHost, remoteResolveCallback, resolveId);
					while (remoteAddress == null && aqc == null)
					{
						WaitForData(100);
					}
				}
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		/// <summary>
		/// Ignores results unless AsyncState equals the current resolveId. Takes the first address
		/// of the family useIPv6 asks for, with no fallback to the first entry. So a name with only
		/// IPv6 addresses fails with ErrRemoteHostInvalid while useIPv6 is false, and that error
		/// lands in aqc. On success, remoteHost becomes the address text.
		/// </summary>
		internal void OnRemoteHostResolved(IAsyncResult result)
		{
			HmacMd5.ReleaseResources(aqf, 776, '̮');
			try
			{
				bool flag = resolveId.Equals(result.AsyncState);
				if (flag)
				{
					try
					{
						object obj = CharFinder.EndHostLookup(result, '\u008B', 178);
						for (int i = 0; i < InputStreamAdapter.B(obj as IPHostEntry, 'é', 152).Length; i++)
						{
							flag = (IntKeyTransform.GetAddressFamily(InputStreamAdapter.B(obj as IPHostEntry, 'ǡ', 400)[i], 'Ī', 273) == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork));
							if (flag)
							{
								remoteAddress = (InputStreamAdapter.B((IPHostEntry)obj, '̵', 836))[i];
								break;
							}
						}
						flag = (ipv6Mode == 2 && remoteAddress != null);
						if (flag)
						{
							useIPv6 = (IntKeyTransform.GetAddressFamily(remoteAddress, 'ϓ', 1000) == AddressFamily.InterNetworkV6);
							flag = (localAddress != null && IntKeyTransform.GetAddressFamily(localAddress, '˲', 713) != IntKeyTransform.GetAddressFamily(remoteAddress, 'Ν', 934));
							if (flag)
							{
								localAddress = null;
							}
						}
						flag = (remoteAddress == null);
						if (flag)
						{
							throw new OpmlException(ErrRemoteHostInvalid, AtomFeed.PadLeft(useIPv6 ? "IPv6 address" : "Address", " not found for specified host.", 997, 988));
						}
						remoteHost = remoteAddress.ToString();
					}
					catch (Exception ex)
					{
						Exception ex2 = ex;
						aqc = new OpmlException(ex2);
					}
					HashtableUtil.K(aqf);
				}
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		internal string GetRemoteHostName()
		{
			return remoteHost;
		}

		/// <summary>
		/// Returns the sender of the last receive, or remoteHost when no receive is pending or
		/// done.
		/// </summary>
		public string GetSourceEndPointText()
		{
			IComparable comparable = (sourceEndPoint == null) ? ((IComparable)remoteHost) : ((IComparable)PrimaryChannel.ConvertToString<object>(GeneralSettings.B((IPEndPoint)sourceEndPoint, 921, 991), 449, 'Ɗ'));
			return (string)comparable;
		}

		/// <summary>
		/// Throws 100 only when active and connected. Clears the cached endpoint so the next send
		/// rebuilds it with the new port.
		/// </summary>
		internal void SetRemotePort(int port)
		{
			HmacMd5.ReleaseResources(aqf, 225, 'Ç');
			try
			{
				bool flag = active && state.w;
				if (flag)
				{
					throw new OpmlException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				}
				remoteEndPoint = null;
				remotePort = port;
			}
			finally
			{
				TimedLockHelper.ExitLock(aqf, 133, '\u008B');
			}
		}

		internal int GetRemotePort()
		{
			int result = remotePort;
			return result;
		}

		/// <summary>
		/// OnReceiveCompleted holds each datagram while this flag is false and checks it again
		/// after each HashtableUtil.X wait.
		/// </summary>
		public virtual void SetEnabled(bool value)
		{
			HmacMd5.ReleaseResources(aqf, 163, '\u0085');
			try
			{
				enabled = value;
				HashtableUtil.K(aqf);
			}
			finally
			{
				TimedLockHelper.ExitLock(aqf, 998, 'Ϩ');
			}
		}

		public virtual bool IsEnabled()
		{
			bool result = enabled;
			return result;
		}

		/// <summary>
		/// Loops until a receive has started or the socket is cleared.
		/// </summary>
		internal void BeginReceive()
		{
			bool started = false;
			while (socket != null && !started)
			{
				try
				{
					if (useIPv6)
					{
						// The source endpoint is reset on each try to a wildcard of the right
						// family, for the receive to fill in.
						sourceEndPoint = new IPEndPoint(IPAddress.IPv6Any, 0);
					}
					else
					{
						sourceEndPoint = new IPEndPoint(IPAddress.Any, 0);
					}
					// When the CaptureIPPacketInfo flag is set, zA.y is called instead of
					// OptionalChild.m. OnReceiveCompleted makes the same choice when ending the
					// receive, so the two must stay in step.
					if (state.V)
					{
						zA.y(socket, this.state.m, 0, maxPacketSize, SocketFlags.None, ref sourceEndPoint, this.state.I, socket, '\u0003', 118);
					}
					else
					{
						OptionalChild.m(socket, this.state.m, 0, maxPacketSize, SocketFlags.None, ref sourceEndPoint, this.state.I, socket, 'ǃ', 450);
					}
					started = true;
				}
				catch (Exception ex)
				{
					Exception ex2 = ex;
					Exception ex3 = new OpmlException(ex2);
					// A failed start is reported through ReportMessage and the loop tries again.
					ReportMessage((ex3 as OpmlException).GetCode(), (ex3 as OpmlException).FormatMessage());
				}
			}
		}

		/// <summary>
		/// Ignores completions for a socket that has since been replaced or closed. Otherwise it
		/// ends the receive, waits while disabled, copies the bytes, reports progress and passes
		/// the datagram with its sender's host text and port to OnDataReceived. It then starts the
		/// next receive.
		/// </summary>
		private void OnReceiveCompleted(IAsyncResult result)
		{
			HmacMd5.ReleaseResources(aqf, 551, 'ȁ');
			try
			{
				bool flag = result.AsyncState == (object)socket;
				if (flag)
				{
					try
					{
						int num = 0;
						flag = state.V;
						IPPacketInformation iPPacketInformation = default(IPPacketInformation);
						if (flag)
						{
							SocketFlags receiveFlags = SocketFlags.None;
							// With packet info captured, the receive also records the datagram's
							// destination address for the DestinationAddress setting.
							num = LzmaDecoder.k(socket, result, ref receiveFlags, ref sourceEndPoint, ref iPPacketInformation, '̌', 793);
							destinationAddress = ArmorStream.GetPacketAddress(ref iPPacketInformation, 402, 462);
						}
						else
						{
							num = RsaPrivateParams.S(socket, result, ref sourceEndPoint, '¶', 252);
						}
						// While disabled, the datagram is held here. If the socket changes
						// meanwhile, the method returns without delivering it or re-arming.
						while (!enabled)
						{
							HashtableUtil.X(aqf, 100);
							flag = (result.AsyncState == (object)socket);
							if (!flag)
							{
								return;
							}
						}
						// The bytes are copied out because the shared buffer is reused by the next
						// BeginReceive; a 300-byte datagram gives a 300-byte array.
						byte[] array = new byte[num];
						ServerEventForwarder.o<Array, Array>(state.m, 0, array, 0, num, 788, '̓');
						ReportProgress(num);
						EndPoint endPoint = (IPEndPoint)sourceEndPoint;
						IComparable comparable = PrimaryChannel.ConvertToString<object>(GeneralSettings.B((IPEndPoint)endPoint, 548, 610), 689, '˺');
						int num2 = KeyringManager.GetEndPointPort((IPEndPoint)endPoint, 'ā', 321);
						OnDataReceived(array, (string)comparable, num2);
						// If OnDataReceived closed or replaced the socket, return without
						// re-arming the receive.
						flag = (result.AsyncState == (object)socket);
						if (!flag)
						{
							return;
						}
					}
					catch (Exception ex)
					{
						Exception ex2 = ex;
						flag = (ex2 is SocketException);
						if (flag)
						{
							int num3 = QjA.m((SocketException)ex2, 661, 712);
							// Codes 10035 and 10038 pass silently, 10054 is reported with its own
							// message, and any other socket error is reported with its text.
							// Errors that are not SocketException are dropped, and the receive is
							// re-armed in every case.
							switch (num3)
							{
							case 10035:
								break;
							case 10038:
								break;
							case 10054:
								ReportError(num3, "Destination unreachable (service unavailable?).");
								break;
							default:
								ReportError(num3, "Winsock error in recv(): " + ex2.Message);
								break;
							}
						}
					}
					BeginReceive();
				}
			}
			finally
			{
				Monitor.Exit(aqf);
			}
		}

		public virtual void ReportError(int code, string message)
		{
			ReportMessage(code, message);
		}

		/// <summary>
		/// Hook called for each datagram with the copied bytes and the sender's address text and
		/// port; empty here.
		/// </summary>
		public virtual void OnDataReceived(byte[] data, string host, int port)
		{
		}

		public virtual void OnClosed()
		{
		}

		/// <summary>
		/// Empty here, so ReportError and receive-start failures have no effect unless a subclass
		/// overrides this.
		/// </summary>
		public override void ReportMessage(int code, string message)
		{
		}
	}

}
