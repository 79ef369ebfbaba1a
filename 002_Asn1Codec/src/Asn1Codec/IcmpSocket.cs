/*
 * Sends and receives ICMP messages, either over a raw Icmp or IcmpV6 socket or, when either of two
 * flags is set, through an ICMP handle that performs echo requests. In raw mode SendMessage puts a
 * 4-byte header built from messageType and state.Mode in front of the caller's bytes, fills in a
 * ones'-complement checksum (with a 40-byte pseudo-header for IPv6) and passes it to the base
 * socket. OnDataReceived strips the header, checks the checksum and calls RaiseReceived, which
 * forwards to a PacketSink owner. In handle mode SendEchoViaDll fills a PingCall, runs
 * SendEchoWorker on a posted callback or inline, waits for its IsComplete flag, then raises one
 * event per reply record. Settings made before a socket exists are kept in fields, and
 * ApplySocketOptions writes them to each new socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec {
	/// <summary>
	/// State of a single echo request sent through the ICMP helper library.
	/// </summary>
	internal sealed class PingCall
	{
		/// <summary>
		/// Set true by SendEchoWorker in its finally block, so SendEchoViaDll's wait loop ends
		/// whether the echo call returned or threw.
		/// </summary>
		public bool IsComplete = false;
		/// <summary>
		/// Number of reply records the echo call reported; zero makes SendEchoWorker store an
		/// error.
		/// </summary>
		public int ReplyCount = 0;
		public byte[] Data = new byte[0];
		/// <summary>
		/// Unmanaged reply buffer of DataSize bytes, allocated in SendEchoViaDll and released with
		/// NSSystem.FreeHLocal after the replies are read.
		/// </summary>
		public IntPtr ReplyBuffer = IntPtr.Zero;
		public int DataSize = 0;
		/// <summary>
		/// Exception from the echo call, or the timeout or system error set when no reply was
		/// counted; SendEchoViaDll rethrows it.
		/// </summary>
		public Exception Error = null;
		/// <summary>
		/// Passed by reference to the echo call; SendEchoViaDll sets TTL and type of service and
		/// leaves the options empty.
		/// </summary>
		public ip_option_information IpOptions;
	}

	/// <summary>
	/// The class which provides the Icmp control.
	/// </summary>
	internal partial class IcmpSocket : UdpControl
	{
		/// <summary>
		/// Error codes used with OpmlException: 118 when a message exceeds the size limit, 119 when
		/// an IPv4 packet holds fewer than 8 ICMP bytes.
		/// </summary>
		public const int MessageTooLongCode = 118;
		public const int MessageTooShortCode = 119;

		/// <summary>
		/// Status values read from each icmp_echo_reply; SendEchoViaDll maps the unreachable ones
		/// to ICMP type 3 and the TTL-expired ones to type 11, and stops at the timed-out one.
		/// </summary>
		private const int IcmpStatusBase = 11000;
		private const int IcmpSuccess = 0;
		private const int IcmpBufferTooSmall = 11001;
		private const int IcmpDestinationNetUnreachable = 11002;
		private const int IcmpDestinationHostUnreachable = 11003;
		private const int IcmpDestinationProtocolUnreachable = 11004;
		private const int IcmpDestinationPortUnreachable = 11005;
		private const int IcmpNoResources = 11006;
		private const int IcmpBadOption = 11007;
		private const int IcmpHardwareError = 11008;
		private const int IcmpPacketTooBig = 11009;
		private const int IcmpRequestTimedOut = 11010;
		private const int IcmpBadRequest = 11011;
		private const int IcmpBadRoute = 11012;
		private const int IcmpTtlExpiredTransit = 11013;
		private const int IcmpTtlExpiredReassembly = 11014;
		private const int IcmpParameterProblem = 11015;
		private const int IcmpSourceQuench = 11016;
		private const int IcmpOptionTooBig = 11017;
		private const int IcmpBadDestination = 11018;

		/// <summary>
		/// ICMP type byte written at offset 0 in raw mode; in handle mode the same value becomes
		/// the type-of-service option.
		/// </summary>
		private byte messageType;
		/// <summary>
		/// Either this flag or state.IsReady switches to handle mode; this flag also picks which of
		/// the two open, send and close call sets is used.
		/// </summary>
		private bool useIphlpDll;
		private IntPtr icmpHandle;
		/// <summary>
		/// Mode holds the ICMP code byte, IsReady is the other handle-mode flag, Retries holds the
		/// multicast TTL, IsCompleted selects threaded echoes and Callback points at
		/// SendEchoWorker.
		/// </summary>
		private ResourceLocator.CallbackState state;

		internal byte[] payload;
		internal int sendPending;
		internal int pendingCount;
		internal int timeoutCounter;
		internal long startTicks;

		#region Constructors

		/// <summary>
		/// Defaults select raw-socket mode, code 0, threaded echoes and ReceiveAll mode -1, a mode
		/// that SetReceiveAll stores without touching the socket.
		/// </summary>
		public IcmpSocket(object owner, object context) : base(context)
		{
			state = new ResourceLocator.CallbackState();
			messageType = 0;
			bool bl;

			byte bt = 0;
			state.Mode = bt;

			// Set some default values.
			state.IsReady = false;
			useIphlpDll = false;
			icmpHandle = IntPtr.Zero;
			base.packetInfoEnabled = false;
			state.Retries = 0;
			state.Callback = null;
			state.IsCompleted = true;
			bufferCount = -1;
			base.stateObject = null;

			// Events reach the owner only if it is a PacketSink; otherwise stateObject stays null
			// and RaiseReceived and OnErrorReported do nothing.
			bl = owner is PacketSink;
			if (bl)
			base.stateObject = (PacketSink) owner;

			// Initialize delegates.
			state.Callback = new WaitCallback(SendEchoWorker);
		}
		#endregion

		/// <summary>
		/// Resets the state of the control.
		/// </summary>
		public override void ResetOptions()
		{
			// Restores the constructor defaults; the owner and the SendEchoWorker callback are
			// kept.
			messageType = 0;
			state.Mode = 0;
			state.IsReady = false;
			useIphlpDll = false;
			icmpHandle = IntPtr.Zero;
			base.packetInfoEnabled = false;
			state.Retries = 0;
			state.IsCompleted = true;
			bufferCount = -1;
		}

		#region Interal Variable&Property Accessors
		/// <summary>
		/// Returns state.IsReady, one of the two flags Open, CloseSocket and SendMessage test to
		/// choose handle mode.
		/// </summary>
		protected bool IsWindowsPlatform()
		{
			return state.IsReady;
		}
		/// <summary>
		/// Turning this handle-mode flag on also sets the timeout value to 60.
		/// </summary>
		protected void SetOpen(bool value)
		{
			state.IsReady = value;
			if (state.IsReady)
			SetTimeoutValue(60);
		}
		/// <summary>
		/// Returns useIphlpDll, which both enables handle mode and chooses between the two handle
		/// APIs.
		/// </summary>
		protected bool GetSyncRoot()
		{
			return useIphlpDll;
		}
		protected void SetClosing(bool value)
		{
			useIphlpDll = value;
			if (useIphlpDll)
			SetTimeoutValue(60);
		}
		/// <summary>
		/// Returns the stored ReceiveAll mode, not a deadline.
		/// </summary>
		internal int UpdateDeadline()
		{
			return bufferCount;
		}
		/// <summary>
		/// Values are truncated to a byte, so 259 is stored as 3.
		/// </summary>
		internal void SetQosFlags(int value)
		{
			messageType = (byte)value;
		}
		internal int AreEventsSynchronized()
		{
			return messageType;
		}
		internal void SetInBufferSize(int value)
		{
			state.Mode = (byte)value;
		}
		internal int IsMasterThreadEnabled()
		{
			return state.Mode;
		}
		#endregion

		/// <summary>
		/// Stores the ReceiveAll mode and applies it to the socket through the ReceiveAll I/O
		/// control when it can; any failure is rethrown as error 202.
		/// </summary>
		internal void SetReceiveAll(int mode)
		{
			try
			{
				// Only modes 0 through 3 on an existing socket reach the I/O control; the mode is
				// stored in every other case too, so ApplySocketOptions can apply it to a later
				// socket.
				bool bl = socket == null || mode < 0 || mode > 3;
				if (!bl)
				{
					// The option value is a 4-byte buffer whose first byte holds the mode.
					byte[] optionIn = new byte[4];
					optionIn[0] = (byte)mode;
					CommandBase.ControlSocket<Socket>(socket, IOControlCode.ReceiveAll, optionIn, SessionBase.EmptyBytes, 476, 'ƀ');
				}
				bufferCount = mode;
			}
			catch (Exception ex)
			{
				throw new OpmlException(202, "Could not set ReceiveAll: " + OpmlException.GetErrorText(ex));
			}
		}

		/// <summary>
		/// Product of IsRunningOnMono(), which is the value the IcmpDllTimeout setting reads back,
		/// and TimeoutMilliseconds; SendEchoWorker passes it to the echo call after the reply
		/// buffer size.
		/// </summary>
		protected virtual int GetBufferSize()
		{
			return IsRunningOnMono() * ((ScriptSession)this).TimeoutMilliseconds;
		}

		/// <summary>
		/// When config.i() holds, each branch returns the current value as text; otherwise it
		/// applies the new value and falls through to return an empty string, and names not handled
		/// here go to the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader config)
		{
			if (config.r(""))
			{
				if (config.i())
				return "" + IsWindowsPlatform();
				SetOpen(config.a());
			}
			else if (config.r(""))
			{
				if (config.i())
				return "" + GetSyncRoot();
				SetClosing(config.a());
			}
			else if (config.r("IcmpDllTimeout") || config.r("IphlpDllTimeout"))
			{
				if (config.i())
				return "" + IsRunningOnMono();
				SetTimeoutValue(config.c());
			}
			else if (config.r("MaxMessageSize"))
			{
				if (config.i())
				return "" + GetMaxPayloadSize();
				SetMaxMessageSize(config.c());
			}
			else if (config.r("MulticastTTL"))
			{
				if (config.i())
				return "" + GetMulticastTtl();
				SetMulticastTtl(config.c());
			}
			else if (config.r("UseThreads"))
			{
				if (config.i())
				return "" + state.IsCompleted;
				state.IsCompleted = config.a();
			}
			else if (config.r("ReceiveAllMode"))
			{
				if (config.i())
				return "" + UpdateDeadline();
				SetReceiveAll(config.c());
			}
			else
			{
				return base.ApplyConfigProperty(config);
			}
			return "";
		}

		/// <summary>
		/// Computes the ones'-complement checksum over count bytes from offset, preceded by an
		/// optional pseudo-header: 16-bit words are summed in an int, carries are folded back into
		/// the low 16 bits and the result is inverted.
		/// </summary>
		private ushort CalculateChecksum(byte[] buffer, int offset, int count, byte[] pseudoHeader)
		{
			// Rounds up to whole words, so 9 bytes give 5 words.
			int wordCount = count / 2 + count % 2;
			ushort[] words = new ushort[wordCount];
			int wordIndex = 0;
			int pseudoHeaderLength = 0;

			if (pseudoHeader != null)
			{
				pseudoHeaderLength = pseudoHeader.Length;
				// Pseudo-header words go first in the array, so the data loop continues from
				// wordIndex rather than from 0.
				words = new ushort[wordCount + pseudoHeader.Length / 2];
				for (int position = 0; wordIndex < pseudoHeaderLength / 2; position += 2, wordIndex++)
				words[wordIndex] = MelmeTro.BeldeVio.ListFormatters.ReadUInt16At(pseudoHeader, position, 590, 623);
			}

			int dataPosition = 0;
			for (; wordIndex < pseudoHeaderLength / 2 + count / 2; dataPosition += 2, wordIndex++)
			words[wordIndex] = MelmeTro.BeldeVio.ListFormatters.ReadUInt16At(buffer, dataPosition + offset, 901, 932);

			// Padding
			if (dataPosition < count)
			{
				byte[] lastWord = new byte[2];
				lastWord[0] = buffer[dataPosition + offset];
				words[wordIndex] = MelmeTro.BeldeVio.ListFormatters.ReadUInt16At(lastWord, 0, 398, 431);
			}

			int sum = 0;
			for (int k = 0; k < words.Length; k++)
			sum += VersionNumber.ToInt32Value(words[k], 392, 415);

			// Folding example: words 0xFFFF and 0x0002 sum to 0x10001, folding gives 0x0002, and
			// the result is ~0x0002 = 0xFFFD.
			sum = (sum >> 16) + (sum & 65535);
			sum += sum >> 16;
			return (ushort)~sum;
		}

		protected override SocketType GetSocketType()
		{
			SocketType s;
			s = SocketType.Raw;
			return s;
		}

		/// <summary>
		/// The raw socket speaks ICMPv6 when useIPv6 is set, plain ICMP otherwise.
		/// </summary>
		protected override ProtocolType GetProtocolType()
		{
			ProtocolType protocol;
			if (useIPv6)
			protocol = ProtocolType.IcmpV6;
			else
			protocol = ProtocolType.Icmp;

			return protocol;
		}

		/// <summary>
		/// Builds the remote endpoint from remoteAddress and GetRemotePort() when none is set; with
		/// no address either, error 102 is thrown.
		/// </summary>
		protected override void ValidateRemoteEndPoint()
		{
			bool bl = remoteEndPoint == null;
			if (bl)
			{
				bl = remoteAddress == null;
				if (bl)
				throw new OpmlException(102, "The RemoteHost address is invalid.");
				remoteEndPoint = new IPEndPoint(remoteAddress, GetRemotePort());
			}
		}

		/// <summary>
		/// In handle mode no socket is opened: the handle comes from the API useIphlpDll selects,
		/// and the same test on icmpHandle that guards the open throws error 0 if it still holds
		/// afterwards.
		/// </summary>
		protected override void Open()
		{
			bool bl = IsWindowsPlatform() || GetSyncRoot();
			if (bl)
			{
				bl = MelmeTro.BeldeVio.ReadItem.T(icmpHandle, IntPtr.Zero, 'ϕ', 'ά');
				if (bl)
				icmpHandle = GetSyncRoot() ? MelmeTro.help.odata.default_rst.y(225, 162) : CmsSignedDataCodec.OpenIcmpHandle('̸', '̋');

				bl = MelmeTro.BeldeVio.ReadItem.T(icmpHandle, IntPtr.Zero, 'ʝ', 'ˤ');
				if (bl)
				throw new OpmlException(0, "Can't create ICMP handle: " + CipherUtilityBase.BuildSystemInfo(344, 347));
			}
			else
			base.Open();
		}

		/// <summary>
		/// Closes the handle through the API that opened it and resets icmpHandle to zero so a
		/// later Open creates a fresh one; otherwise the base socket is closed.
		/// </summary>
		protected override void CloseSocket()
		{
			bool bl = IsWindowsPlatform() || GetSyncRoot();
			if (bl)
			{
				bl = MelmeTro.help.odata.CalviLia_p_Other_rst.AreHandlesDifferent(icmpHandle, IntPtr.Zero, 'Ί', 999);
				if (bl)
				{
					bl = GetSyncRoot();
					if (bl)
					RdnSequenceCoder.TryCloseIcmpHandle(icmpHandle, 876, 803);
					else
					MelmeTro.Formatters.CotFormatter.CloseIcmpHandle(icmpHandle, 625, 606);
				}
				icmpHandle = IntPtr.Zero;
			}
			else
			base.CloseSocket();
		}

		/// <summary>
		/// Sends data with a message of specified type and code.
		/// </summary>
		/// <param name="bytes">Byte array specifying the data to send.</param>
		/// <param name="index">An integer specifying the index to start the data from.</param>
		/// <param name="count">An integer specifying the number of bytes of data to send from index.</param>
		internal override void SendData(byte[] bytes, int index, int count)
		{
			bool bl;
			bl = bytes == null || count == 0;
			if (bl)
			return;
			lock (SyncRoot)
			{
				// Cleared before sending so the wait below only ends on a packet that arrives
				// after this send.
				base.packetInfoEnabled = false;

				// Waiting applies only to raw-socket mode with a non-zero timeout value.
				bool waitForReply = IsRunningOnMono() > 0 && !IsWindowsPlatform() && !GetSyncRoot();
				if (waitForReply)
				{
					((ScriptSession)this).UpdateDeadline();
				}

				SendMessage(bytes, index, count);

				// OnDataReceived sets packetInfoEnabled; the loop also ends when the control stops
				// being active.
				while (waitForReply && IsActive() && !base.packetInfoEnabled)
				{
					WaitUntilDeadline();
				}
			}
		}

		#region Receiving Data

		/// <summary>
		/// Sends data with a message of specified type and code.
		/// </summary>
		/// <param name="bytes">Byte array specifying the data to send.</param>
		/// <param name="index">An integer specifying the index to start the data from.</param>
		/// <param name="count">An integer specifying the number of bytes of data to send from index.</param>
		internal void SendMessage(byte[] bytes, int index, int count)
		{
			bool bl;
			bl = bytes == null || count == 0;
			if (bl)
			return;
			lock (SyncRoot)
			{
				// In handle mode the bytes become the payload of an echo request instead, and IPv6
				// is rejected with error 702.
				bl = IsWindowsPlatform() || GetSyncRoot();
				if (bl)
				{
					bl = useIPv6;
					if (bl)
					throw new OpmlException(702, "IPv6 is not supported when the UseICMPDLL configuration is set to true.");
					SendEchoViaDll(bytes, index, count);
					return;
				}
				bl = IsActive();
				if (!bl)
				throw new OpmlException(109, "Control must be Active for this operation.");
				// The raw-mode limit is GetRecordFile() itself, not the 20-byte-smaller payload
				// size used in handle mode.
				bl = count <= base.GetRecordFile();
				if (!bl)
				throw new OpmlException(118, "Message can't be longer than MaxMessageSize.");
				byte[] chSourceEndpoint = null;
				// Header plus data rounded up to even: 5 data bytes give 9, padded to 10, and the
				// last byte stays zero.
				int pseudoHeaderCount = count + 4;
				// Padding
				bl = (pseudoHeaderCount % 2) == 1;
				if (bl)
				pseudoHeaderCount++;
				byte[] headerBytes = new byte[pseudoHeaderCount];

				// For IPv6 a 40-byte pseudo-header is built: local address at offset 0, remote
				// address at 16, then headerBytes.Length and 58 are passed for offsets 32 and 36.
				bl = useIPv6;
				if (bl)
				{
					chSourceEndpoint = new byte[40];

					byte[] addressBytes = null;
					// The bound socket's local endpoint is preferred; localAddress is used when
					// the socket has none.
					bl = CombinedHashAlgorithm.GetLocalEndPoint<Socket>(socket, '9', 7) != null;
					if (bl)
					{
						IPEndPoint ep = (IPEndPoint) CombinedHashAlgorithm.GetLocalEndPoint<Socket>(socket, '\u001F', 33);
						addressBytes = BlockAccessor.ReadAddressBytes<IPAddress>(InflaterStream.GetEndpointAddress<IPEndPoint>(ep, 957, 903), '˧', 675);
					}
					else
					{
						addressBytes = BlockAccessor.ReadAddressBytes<IPAddress>(localAddress, 'Ē', 342);
					}

					ArrayCopier.s<Array, Array>(addressBytes, 0, chSourceEndpoint, 0, addressBytes.Length, '±', 189);
					addressBytes = BlockAccessor.ReadAddressBytes<IPAddress>(remoteAddress, 'È', 140);
					ArrayCopier.s<Array, Array>(addressBytes, 0, chSourceEndpoint, 16, addressBytes.Length, 'χ', 971);

					BufferHelper.GJ(headerBytes.Length, chSourceEndpoint, 32);
					BufferHelper.GJ(58, chSourceEndpoint, 36);
				}
				// Build the Icmp header
				// Type and Code
				headerBytes[0] = messageType;
				// The code byte comes from state.Mode.
				headerBytes[1] = state.Mode;
				// Checksum
				ArrayCopier.s<Array, Array>(IntStack.ToBytes(0, 739, 684), 0, headerBytes, 2, 2, 'Ϋ', 935);
				// bytes contain the Icmp packet header + the Icmp packet data
				ArrayCopier.s<Array, Array>(bytes, index, headerBytes, 4, count, 'ā', 269);

				// The checksum field was zeroed just above, so it does not add to its own sum;
				// IPv4 passes null and sums only the ICMP bytes.
				ushort pChecksum = CalculateChecksum(headerBytes, 0, headerBytes.Length, chSourceEndpoint);
				byte[] pChBytes = BitConverter.GetBytes(pChecksum);
				// Copy Checksum
				Array.Copy(pChBytes, 0, headerBytes, 2, 2);
				base.SendData(headerBytes, 0, headerBytes.Length);
			}
		}

		/// <summary>
		/// Sends one echo request through the ICMP handle, waits for the worker to finish, then
		/// raises RaiseReceived for each reply record until it meets the timed-out status.
		/// </summary>
		private void SendEchoViaDll(byte[] bytes, int index, int count)
		{
			bool bl = remoteAddress == null;
			if (bl)
			throw new OpmlException(102, "The RemoteHost address is invalid.");
			bl = MelmeTro.BeldeVio.ReadItem.T(icmpHandle, IntPtr.Zero, 'õ', '\u008C');
			if (bl)
			throw new OpmlException(109, "Control must be Active for this operation.");
			bl = count <= GetMaxPayloadSize();
			if (!bl)
			throw new OpmlException(118, "Message can't be longer than MaxMessageSize.");

			PingCall call = new PingCall();
			call.Data = BufferHelper.F(bytes, index, count);
			call.IpOptions = default(ip_option_information);
			// The TTL comes from GetReuseAddress, falling back to 255 when that is zero or
			// negative.
			call.IpOptions.Ttl = (byte)(GetReuseAddress() > 0 ? GetReuseAddress() : 255);
			call.IpOptions.Tos = messageType;
			call.IpOptions.Flags = 0;
			call.IpOptions.OptionsSize = 0;
			call.IpOptions.OptionsData = IntPtr.Zero;

			if (!IsBlocking)
			((ScriptSession)this).UpdateDeadline();

			// The reply buffer is as large as the maximum payload size.
			call.DataSize = GetMaxPayloadSize();
			call.ReplyBuffer = MultipleResultSet2.AllocateLocal(call.DataSize, 104, 69);
			call.IsComplete = false;

			// Threaded mode posts state.Callback with call and waits until SendEchoWorker marks it
			// complete, then throws any pending errors; otherwise the worker runs on this thread.
			if (state.IsCompleted)
			{
				lock (SyncRoot)
				{
					MelmeTro.help.odata.pg_mathvalueformatters_rst.y<object, WaitCallback>(state.Callback, call, 'ɂ', 'ɨ');
					while (!call.IsComplete)
					WaitUntilDeadline();
					((SessionBase)this).ThrowPendingErrors();
				}
			}
			else
			{
				SendEchoWorker(call);
			}

			if (call.Error != null)
			throw call.Error;

			// Reply records lie back to back, each the marshaled size of icmp_echo_reply,
			// ReplyCount of them.
			long replyAddress = ProtocolBase.ComputeChecksum(call.ReplyBuffer, 586, 'ɜ');
			long replySize = MelmeTro.OdataOps.SaveSPSchema.GetMarshalSize<Type>(typeof(icmp_echo_reply), 50, 103);
			for (int replyIndex = 0; replyIndex < call.ReplyCount; replyIndex++, replyAddress += replySize)
			{
				icmp_echo_reply reply = (icmp_echo_reply) SocketWrapper.ReadStructure<Type>(RijndaelEncryptor.S(replyAddress, 590, 'ɧ'), typeof(icmp_echo_reply), 584, 614);
				int type = 0;
				// Statuses not listed, including success, keep type 0; the code is always 0 and
				// the checksum is reported as not checked.
				switch (reply.Status)
				{
					case IcmpDestinationNetUnreachable:
					case IcmpDestinationHostUnreachable:
					case IcmpDestinationProtocolUnreachable:
					case IcmpDestinationPortUnreachable:
						type = 3;
						break;
					case IcmpRequestTimedOut:
						// A timed-out record frees the buffer and returns without raising events
						// for it or for later records.
						NSSystem.FreeHLocal(ref call.ReplyBuffer);
						return;
					case IcmpTtlExpiredTransit:
					case IcmpTtlExpiredReassembly:
						type = 11;
						break;
				}
				byte[] data = (byte[]) EvdeFen.Sql.SqlConditionExists.c(reply.Data, reply.DataSize, 'ȫ', 537);
				RefreshDeadline(data.Length);
				RaiseReceived(type, 0, data, false, new IPAddress((long)(uint)reply.Address).ToString());
			}
			NSSystem.FreeHLocal(ref call.ReplyBuffer);
		}

		/// <summary>
		/// Fired when an ICMP packet is received (posted).
		/// </summary>
		public virtual void RaiseReceived(int Type, int Code, byte[] Data, bool CheckSumValid, string Source)
		{
			// Nothing is raised while an error is pending.
			if (base.stateObject != null && PendingError == null)
			{
				base.stateObject.OnPacket(Type, Code, Data, CheckSumValid ? 1 : 0, Source);
			}
		}

		/// <summary>
		/// Fired when information is available about the progress of an operation.
		/// </summary>
		/// <param name="ErrorCode">An error code.</param>
		/// <param name="Message">A message describing the error or other condition.</param>
		public override void OnErrorReported(int ErrorCode, string Message)
		{
			if (base.stateObject != null)
			base.stateObject.OnError(ErrorCode, Message);
		}

		/// <summary>
		/// Performs the blocking echo call for a PingCall and records its outcome in that object;
		/// run on a pool thread or inline from SendEchoViaDll.
		/// </summary>
		private void SendEchoWorker(object stateInfo)
		{
			PingCall call = (PingCall) stateInfo;

			bool bl = call == null;
			if (bl)
			return;

			// Resets the result fields so a reused PingCall starts clean.
			call.IsComplete = false;
			call.ReplyCount = 0;
			call.Error = null;
			TransformPipe.ComputeBitMix(843, 895);
			try
			{
				try
				{
					lock (SyncRoot)
					{
						// useIphlpDll chooses which of the two echo APIs receives the handle,
						// address, data, options and reply buffer.
						bl = GetSyncRoot();
						if (bl)
						{
							call.ReplyCount = JsonItem.SendEcho(icmpHandle, (int) AddressWriter.ToLongAddress<IPAddress>(remoteAddress, 522, 577), call.Data, (short) call.Data.Length, ref call.IpOptions, call.ReplyBuffer, call.DataSize, GetBufferSize(), 436, 387);
						}
						else
						{
							call.ReplyCount = DataSourceFactory.SendPing(icmpHandle, (int) AddressWriter.ToLongAddress<IPAddress>(remoteAddress, 522, 577), call.Data, (short) call.Data.Length, ref call.IpOptions, call.ReplyBuffer, call.DataSize, GetBufferSize(), 256, 'ž');
						}
					}
				}
				catch (Exception ex)
				{
					call.Error = ex;
				}
			}
			finally
			{
				// Runs on success or failure; a zero ReplyCount replaces any caught exception with
				// error 201 when the reported code equals the timed-out status, or error 700 with
				// the formatted last error.
				call.IsComplete = true;
				bl = call.ReplyCount == 0;
				if (bl)
				{
					int error = Sub.ComputeChecksum(371, 281);
					bl = error == IcmpRequestTimedOut;
					if (bl)
					call.Error = new OpmlException(201, "Timeout.");
					else
					call.Error = new OpmlException(700, NSSystem.FormatLastError());
				}
			}
		}
		#endregion

		#region Other Methods

		/// <summary>
		/// Sets the largest message that can be sent.
		/// </summary>
		internal void SetMaxMessageSize(int size)
		{
			bool bl;
			bl = size > 65516;
			if (bl)
			size = 65516;
			SetMaxPacketSize(size + 20);
		}
		/// <summary>
		/// Payload limit is the packet limit minus 20, matching SetMaxMessageSize.
		/// </summary>
		internal int GetMaxPayloadSize()
		{
			int size = base.GetRecordFile();
			size -= 20;
			return size;
		}
		/// <summary>
		/// Returns the TTL: reads it from the socket into timeToLive when a socket exists, and
		/// keeps the cached value if that read fails.
		/// </summary>
		internal override int GetReuseAddress()
		{
			int ttl;
			bool bl;
			bl = socket != null;
			if (bl)
			{
				try
				{
					timeToLive = (int) ReplaySocket.ReadSocketOption<Socket>(socket, (useIPv6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, 'Ϲ', 984);
				}
				catch
				{
				}
			}

			ttl = timeToLive;
			return ttl;
		}
		/// <summary>
		/// Zero or negative input stores 255; the socket option is written only for non-zero input
		/// on an existing socket, and failures become error 700.
		/// </summary>
		internal override void SetTimeToLive(int ttl)
		{
			timeToLive = (ttl > 0) ? ttl : 255;
			bool bl;
			bl = ttl != 0 && socket != null;
			if (bl)
			{
				try
				{
					MiscCommand.SetSocketOption<Socket>(socket, (useIPv6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, ttl, 'Ĕ', 294);
				}
				catch (Exception ex)
				{
					throw new OpmlException(700, "Could not set TimeToLive [" + ValueHelper2.ConvertToString<object>(ex, 'δ', 919) + "].");
				}
			}
		}
		/// <summary>
		/// Reads the multicast TTL into state.Retries when a socket exists; a failed read keeps the
		/// stored value.
		/// </summary>
		private int GetMulticastTtl()
		{
			int ttl;
			bool bl;
			bl = socket != null;
			if (bl)
			{
				try
				{
					state.Retries = (int) ReplaySocket.ReadSocketOption<Socket>(socket, (useIPv6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 'ũ', 328);
				}
				catch
				{
				}
			}

			ttl = state.Retries;
			return ttl;
		}
		/// <summary>
		/// Zero or negative input stores 1; only non-zero input on an existing socket is written to
		/// it.
		/// </summary>
		private void SetMulticastTtl(int ttl)
		{
			state.Retries = (ttl > 0) ? ttl : 1;
			bool bl;
			bl = ttl != 0 && socket != null;
			if (bl)
			{
				try
				{
					MiscCommand.SetSocketOption<Socket>(socket, (useIPv6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, ttl, 'ȧ', 533);
				}
				catch (Exception ex)
				{
					throw new OpmlException(700, "Could not set Multicast TimeToLive [" + ValueHelper2.ConvertToString<object>(ex, 'ˉ', 746) + "].");
				}
			}
		}
		/// <summary>
		/// Applies the stored ReceiveAll mode and multicast TTL to a new socket; if either fails,
		/// the multicast TTL is re-read from the socket, and the base options are applied in every
		/// case.
		/// </summary>
		protected override void ApplySocketOptions()
		{
			try
			{
				SetReceiveAll(bufferCount);
				SetMulticastTtl(state.Retries);
			}
			catch
			{
				state.Retries = GetMulticastTtl();
			}

			base.ApplySocketOptions();
		}
		public override void OnDataReceived(byte[] packet, string source, int length)
		{
			// Tells SendData's wait loop that a packet has arrived.
			base.packetInfoEnabled = true;
			bool bl;
			bl = useIPv6;
			if (bl)
			{
				// The IPv6 path reads the ICMP header at offset 0, as no IP header precedes it.
				int type = packet[0];
				int code = packet[1];

				int headerLength = 4;
				byte[] data = new byte[packet.Length - headerLength];
				ArrayCopier.s<Array, Array>(packet, headerLength, data, 0, data.Length, 'é', 229);

				ushort receivedChecksum = MelmeTro.BeldeVio.ListFormatters.ReadUInt16At(packet, 2, 182, 151);
				// The received checksum is saved and its field zeroed in place before recomputing.
				ArrayCopier.s<Array, Array>(IntStack.ToBytes(0, 43, 100), 0, packet, 2, 2, 'ā', 269);

				// For a received packet the pseudo-header holds the sender's address first and the
				// local address at 16.
				byte[] pseudoHeader = new byte[40];
				byte[] addressBytes = BlockAccessor.ReadAddressBytes<IPAddress>(SchemaDataAccess.ParseIpAddress<string>(source, 13, 'o'), 'ť', 289);
				ArrayCopier.s<Array, Array>(addressBytes, 0, pseudoHeader, 0, addressBytes.Length, '͌', 832);

				bl = CombinedHashAlgorithm.GetLocalEndPoint<Socket>(socket, 'ϐ', 1006) != null;
				if (bl)
				{
					IPEndPoint ep = (IPEndPoint) CombinedHashAlgorithm.GetLocalEndPoint<Socket>(socket, 'ʣ', 669);
					addressBytes = BlockAccessor.ReadAddressBytes<IPAddress>(InflaterStream.GetEndpointAddress<IPEndPoint>(ep, 314, 256), 'ϟ', 923);
				}
				else
				addressBytes = BlockAccessor.ReadAddressBytes<IPAddress>(localAddress, '϶', 946);

				ArrayCopier.s<Array, Array>(addressBytes, 0, pseudoHeader, 16, addressBytes.Length, '̫', 807);

				BufferHelper.GJ(packet.Length, pseudoHeader, 32);
				BufferHelper.GJ(58, pseudoHeader, 36);
				ushort computedChecksum = CalculateChecksum(packet, 0, packet.Length, pseudoHeader);

				RaiseReceived(type, code, data, receivedChecksum == computedChecksum, source);
			}
			else
			{
				// The IPv4 path skips a fixed 20-byte IP header; a packet of 20 bytes or fewer is
				// dropped without an event.
				int payloadLength = packet.Length - 20;
				bl = payloadLength <= 0;
				if (!bl)
				{
					// Fewer than 8 ICMP bytes are reported through OnErrorReported with code 119
					// instead of raising an event.
					bl = payloadLength < 8;
					if (!bl)
					{
						// The checksum sits at offset 22, two bytes into the ICMP header, and is
						// zeroed before the sum is recomputed over the ICMP bytes.
						ushort receivedChecksum = MelmeTro.BeldeVio.ListFormatters.ReadUInt16At(packet, 22, 233, 200);
						ArrayCopier.s<Array, Array>(IntStack.ToBytes(0, 43, 100), 0, packet, 22, 2, 'ͽ', 881);
						// verifies the returned data checksum
						ushort computedChecksum = CalculateChecksum(packet, 20, payloadLength, null);

						int type = packet[20];
						int code = packet[21];

						int headerLength = 4;
						// The event data excludes only type, code and checksum, so identifier and
						// sequence bytes stay at its start.
						byte[] data = new byte[payloadLength - headerLength];
						Array.Copy(packet, 20 + headerLength, data, 0, data.Length);

						RaiseReceived(type, code, data, receivedChecksum == computedChecksum, source);
					}
					else
					{
						OpmlException error = new OpmlException(MessageTooShortCode, "Message too short.");
						OnErrorReported(error.GetCode(), error.FormatMessage());
					}
				}
			}
		}
		#endregion
	}
}
