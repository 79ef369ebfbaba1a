/*
 * Sends and receives ICMP messages in one of two ways: through a raw socket inherited from
 * UdpControl, or, when either of two mode flags is set, through a native handle that Open creates
 * and CloseSocket releases. On the raw path, SendIcmpEcho builds the ICMP header, computes the
 * Internet checksum (adding an IPv6 pseudo-header for ICMPv6) and hands the packet to the base
 * send. OnDataReceived strips the headers, checks the checksum again and raises RaiseDataIn. On
 * the native path, SendViaIcmpDll fills a PingRequest, runs RunIcmpEcho either inline or on the
 * thread pool, waits for its Done flag, then walks the reply buffer and raises one event for each
 * reply. Sends hold the monitor on aqf while they run, and ApplySetting reads and writes the
 * modes, timeouts, message size, TTLs and ReceiveAll mode by name.
 */
namespace Asn1Codec {
    internal class IcmpPinger : UdpControl {
        /// <summary>
        /// Codes 118 and 119 reappear as literals in the "too long" and "too short" exceptions
        /// thrown or reported below.
        /// </summary>
        public const int MessageTooLongError = 118;
        public const int MessageTooShortError = 119;
        /// <summary>
        /// Native status values are compared against each reply's Status in SendViaIcmpDll and
        /// against the last error in RunIcmpEcho; only the unreachable, timed-out and TTL-expired
        /// values change behaviour there.
        /// </summary>
        private const int IpStatusBase = 11000;
        private const int IpSuccess = 0;
        private const int IpBufferTooSmall = 11001;
        private const int IpDestNetUnreachable = 11002;
        private const int IpDestHostUnreachable = 11003;
        private const int IpDestProtocolUnreachable = 11004;
        private const int IpDestPortUnreachable = 11005;
        private const int IpNoResources = 11006;
        private const int IpBadOption = 11007;
        private const int IpHardwareError = 11008;
        private const int IpPacketTooBig = 11009;
        private const int IpRequestTimedOut = 11010;
        private const int IpBadRequest = 11011;
        private const int IpBadRoute = 11012;
        private const int IpTtlExpiredTransit = 11013;
        private const int IpTtlExpiredReassembly = 11014;
        private const int IpParameterProblem = 11015;
        private const int IpSourceQuench = 11016;
        private const int IpOptionTooBig = 11017;
        private const int IpBadDestination = 11018;
        /// <summary>
        /// Written into the first ICMP byte on the raw path, and used as the Tos option on the
        /// native path.
        /// </summary>
        private byte icmpType;
        /// <summary>
        /// Cleared before each raw send and set by OnDataReceived, which ends the wait loop in
        /// SendData.
        /// </summary>
        private bool replyReceived;
        private System.Threading.WaitCallback echoCallback;
        /// <summary>
        /// -1 means no ReceiveAll mode has been chosen yet; ApplySocketOptions passes the stored
        /// value on to each new socket.
        /// </summary>
        private int receiveAllMode;
        /// <summary>
        /// Stays null unless the constructor's sink implements IChunkWriter, and then RaiseDataIn
        /// and ReportMessage drop every event.
        /// </summary>
        private IChunkWriter eventSink;
        private HostResolver.HostState hostState;
        internal int PendingCount;
        internal long ElapsedTicks;
        internal IChunkSource DataBuffer;
        internal int[] RouteHops;
        internal long Timestamp;
        /// <summary>
        /// Starts in raw-socket mode, with no native handle and hostState.IsClosed true, so native
        /// echoes go to the thread pool by default. The callback delegate is built once here and
        /// reused for every queued echo.
        /// </summary>
        public IcmpPinger(object sink, object owner) : base(owner) {
            hostState = new HostResolver.HostState();
            icmpType = 0;
            base.flags = 0;
            hostState.IsReady = false;
            base.isClosing = false;
            hostState.Handle = System.IntPtr.Zero;
            replyReceived = false;
            hostState.Retries = 0;
            echoCallback = null;
            hostState.IsClosed = true;
            receiveAllMode = -1;
            eventSink = null;
            if (sink is IChunkWriter) {
                eventSink = (IChunkWriter)sink;
            }
            echoCallback = new System.Threading.WaitCallback(RunIcmpEcho);
        }
        /// <summary>
        /// Returns the same state the constructor sets up, but keeps the event sink and the echo
        /// callback.
        /// </summary>
        public override void Reset() {
            icmpType = 0;
            base.flags = 0;
            hostState.IsReady = false;
            base.isClosing = false;
            hostState.Handle = System.IntPtr.Zero;
            replyReceived = false;
            hostState.Retries = 0;
            hostState.IsClosed = true;
            receiveAllMode = -1;
        }
        /// <summary>
        /// Returns hostState.IsReady, one of the two flags that move Open, CloseSocket and
        /// SendIcmpEcho onto the native-handle path.
        /// </summary>
        protected bool GetTypeOfService() {
            return hostState.IsReady;
        }
        /// <summary>
        /// Turning the flag on also calls SetTimeout(60); turning it off leaves the timeout alone.
        /// </summary>
        protected void SetActive2(bool value) {
            hostState.IsReady = value;
            if (hostState.IsReady) {
                SetTimeout(60);
            }
        }
        /// <summary>
        /// Returns base.isClosing, the second native-path flag; when it is set, Open, CloseSocket
        /// and RunIcmpEcho use their alternative native calls.
        /// </summary>
        protected bool CanBind() {
            return base.isClosing;
        }
        protected void SetSkipRoot(bool value) {
            base.isClosing = value;
            if (base.isClosing) {
                SetTimeout(60);
            }
        }
        /// <summary>
        /// Returns the stored ReceiveAll mode, not any compression setting.
        /// </summary>
        internal int GetCompressionLevel() {
            return receiveAllMode;
        }
        /// <summary>
        /// The ioctl runs only when a socket exists and mode is between 0 and 3, with the mode in
        /// the first of four input bytes. Any other mode, or a call made before the socket exists,
        /// is still stored, so ApplySocketOptions can apply it later. Any failure is rethrown as
        /// OpmlException 202 with the original error text.
        /// </summary>
        internal void SetReceiveAllMode(int mode) {
            try {
                if (socket != null && mode >= 0 && mode <= 3) {
                    byte[] optionIn = new byte[4];
                    optionIn[0] = (byte)mode;
                    OnePassSignaturePacket.ControlSocket<System.Net.Sockets.Socket>(socket, System.Net.Sockets.IOControlCode.ReceiveAll, optionIn, SessionBase.v, 'ǧ', 414);
                }
                receiveAllMode = mode;
            } catch (System.Exception ex) {
                string message = AtomFeed.ConcatValues<string, string>("Could not set ReceiveAll: ", OpmlException.GetErrorText(ex), 522, 563) as string;
                throw new OpmlException(202, message);
            }
        }
        /// <summary>
        /// The product used as the native reply wait in RunIcmpEcho; its first factor is the value
        /// that the IcmpDllTimeout setting reports.
        /// </summary>
        protected virtual int GetReplyTimeout() {
            return ((ScriptSession)this).IsConnected() * g;
        }
        /// <summary>
        /// Each branch tests the setting's name. When setting.t() holds, the branch returns the
        /// current value as text; otherwise it passes the setting's value to the matching setter
        /// and returns "". Any name not matched here goes to the base class.
        /// </summary>
        protected internal override string ApplySetting(IConfigReader setting) {
            if (setting.X("")) {
                if (setting.t()) {
                    return NumberBlock.ToStringValue<object, object>("", GetTypeOfService(), 470, 403) as string;
                }
                SetActive2(setting.u());
            } else if (setting.X("")) {
                if (setting.t()) {
                    return NumberBlock.ToStringValue<object, object>("", CanBind(), 126, 59) as string;
                }
                SetSkipRoot(setting.u());
            } else if (setting.X("IcmpDllTimeout") || setting.X("IphlpDllTimeout")) {
                if (setting.t()) {
                    return NumberBlock.ToStringValue<object, object>("", ((ScriptSession)this).IsConnected(), 252, 185) as string;
                }
                SetTimeout(setting.C());
            } else if (setting.X("MaxMessageSize")) {
                if (setting.t()) {
                    return NumberBlock.ToStringValue<object, object>("", GetOutputPath(), 788, 849) as string;
                }
                SetMaxMessageSize(setting.C());
            } else if (setting.X("MulticastTTL")) {
                if (setting.t()) {
                    return NumberBlock.ToStringValue<object, object>("", GetMulticastTtl(), 610, 551) as string;
                }
                SetMulticastTtl(setting.C());
            } else if (setting.X("UseThreads")) {
                if (setting.t()) {
                    return NumberBlock.ToStringValue<object, object>("", hostState.IsClosed, 762, 703) as string;
                }
                hostState.IsClosed = setting.u();
            } else if (setting.X("ReceiveAllMode")) {
                if (setting.t()) {
                    return NumberBlock.ToStringValue<object, object>("", GetCompressionLevel(), 257, 324) as string;
                }
                SetReceiveAllMode(setting.C());
            } else {
                return base.ApplySetting(setting);
            }
            return "";
        }
        /// <summary>
        /// Computes the Internet checksum over the optional pseudo-header words followed by the
        /// data words; an odd trailing byte becomes a word of its own from a zero-filled two-byte
        /// buffer. A 40-byte pseudo-header adds 20 words to the array.
        /// </summary>
        private ushort ComputeChecksum(byte[] data, int offset, int length, byte[] pseudoHeader) {
            int wordCount = length / 2 + length % 2;
            ushort[] words = new ushort[wordCount];
            int index = 0;
            int headerLength = 0;
            if (pseudoHeader != null) {
                headerLength = pseudoHeader.Length;
                words = new ushort[wordCount + pseudoHeader.Length / 2];
                // The loop condition tests index, but headerPosition advances two bytes for each
                // word, so the two stay in step.
                for (int headerPosition = 0; index < headerLength / 2; headerPosition += 2) {
                    words[index] = QjA.A(pseudoHeader, headerPosition, 59, 102);
                    index++;
                }
            }
            int position = 0;
            // Only whole data words are read here; position then marks where an odd last byte is,
            // if there is one.
            for (; index < headerLength / 2 + length / 2; position += 2) {
                words[index] = QjA.A(data, position + offset, 661, 712);
                index++;
            }
            if (position < length) {
                byte[] lastWord = new byte[2];
                lastWord[0] = data[position + offset];
                words[index] = QjA.A(lastWord, 0, 60, 97);
            }
            int sum = 0;
            for (int i = 0; i < words.Length; i++) {
                sum += SettingEntry.ComputeCode(words[i], 101, '*');
            }
            // Folds the carries twice into 16 bits. For example, a sum of 0x2FFFE gives 0x2 +
            // 0xFFFE = 0x10000, then 0x10001; the cast keeps the low 16 bits of the complement,
            // which is 0xFFFE.
            sum = (sum >> 16) + (sum & 65535);
            sum += sum >> 16;
            return (ushort)~sum;
        }
        /// <summary>
        /// Sets the ICMP type byte, despite the method's name.
        /// </summary>
        internal void SetIcmpTypeUnused(int value) {
            icmpType = (byte)value;
        }
        /// <summary>
        /// Returns the ICMP type byte, not a buffer.
        /// </summary>
        internal int GetBuffer() {
            return icmpType;
        }
        /// <summary>
        /// Sets the code byte that SendIcmpEcho writes as the second ICMP byte.
        /// </summary>
        internal void SetMode(int value) {
            base.flags = (byte)value;
        }
        internal int GetIcmpCode() {
            return base.flags;
        }
        /// <summary>
        /// Raw sockets are needed because ICMP has no transport ports; the protocol follows
        /// useIPv6.
        /// </summary>
        protected override System.Net.Sockets.SocketType GetSocketType() {
            return System.Net.Sockets.SocketType.Raw;
        }
        protected override System.Net.Sockets.ProtocolType GetProtocolType() {
            if (useIPv6) {
                return System.Net.Sockets.ProtocolType.IcmpV6;
            }
            return System.Net.Sockets.ProtocolType.Icmp;
        }
        /// <summary>
        /// Keeps an endpoint that already exists. IPEndPoint requires a port, even though ICMP
        /// itself ignores it.
        /// </summary>
        protected override void CreateRemoteEndPoint() {
            if (remoteEndPoint == null) {
                if (remoteAddress == null) {
                    throw new OpmlException(102, "The RemoteHost address is invalid.");
                }
                remoteEndPoint = new System.Net.IPEndPoint(remoteAddress, GetRemotePort());
            }
        }
        /// <summary>
        /// In native mode, creates the handle only if none is held, choosing between two creation
        /// calls by CanBind(). It throws OpmlException 0 if the handle is still zero; otherwise it
        /// opens the raw socket.
        /// </summary>
        protected override void Open() {
            if (GetTypeOfService() || CanBind()) {
                if (XPathEntry.IsSameHandle(hostState.Handle, System.IntPtr.Zero, 'Ͱ', 878)) {
                    hostState.Handle = CanBind() ? QPe.f(836, '̙') : Sha384Hash.F(763, 736);
                }
                if (XPathEntry.IsSameHandle(hostState.Handle, System.IntPtr.Zero, 'ʴ', 682)) {
                    string message = "Can't create ICMP handle: " + QueryStringReader.J(567, 618);
                    throw new OpmlException(0, message);
                }
            } else {
                base.Open();
            }
        }
        /// <summary>
        /// Releases the handle with the call that matches the one used to create it in Open, then
        /// zeroes it so that a second close skips the release.
        /// </summary>
        protected override void CloseSocket() {
            if (GetTypeOfService() || CanBind()) {
                if (!KeyRing2.CompareHandles(hostState.Handle, System.IntPtr.Zero, '͢', 868)) {
                    if (CanBind()) {
                        XmlOutputWriter.CloseCertHandle(hostState.Handle, 660, 686);
                    } else {
                        QPe.Y(hostState.Handle, 672, 672);
                    }
                }
                hostState.Handle = System.IntPtr.Zero;
            } else {
                base.CloseSocket();
            }
        }
        /// <summary>
        /// Sends under the aqf monitor and, on the raw path with a positive timeout value, keeps
        /// calling StartSession until GetQuoteChar() turns false or OnDataReceived sets
        /// replyReceived. On the native path the wait happens inside SendViaIcmpDll instead.
        /// </summary>
        internal override void SendData(byte[] buffer, int offset, int length) {
            if (buffer != null && length != 0) {
                object syncRoot;
                HmacMd5.ReleaseResources<object>(syncRoot = aqf, 791, '̱');
                try {
                    // Must be cleared before the send so that a reply left over from an earlier
                    // call cannot end this wait.
                    replyReceived = false;
                    bool waitForReply = ((ScriptSession)this).IsConnected() > 0 && (!GetTypeOfService() && !CanBind());
                    if (waitForReply) {
                        BT();
                    }
                    SendIcmpEcho(buffer, offset, length);
                    while (waitForReply && GetQuoteChar() && !replyReceived) {
                        StartSession();
                    }
                } finally {
                    CipherBlock2048.ExitLock<object>(syncRoot, 864, 'ͮ');
                }
            }
        }
        /// <summary>
        /// Takes the aqf monitor again; Monitor locks can be re-entered, so a call coming from
        /// SendData does not block itself.
        /// </summary>
        internal void SendIcmpEcho(byte[] buffer, int offset, int length) {
            if (buffer != null && length != 0) {
                object syncRoot;
                HmacMd5.ReleaseResources<object>(syncRoot = aqf, 631, 'ɑ');
                try {
                    if (GetTypeOfService() || CanBind()) {
                        if (useIPv6) {
                            throw new OpmlException(SessionBase.r, "IPv6 is not supported when the UseICMPDLL configuration is set to true.");
                        }
                        SendViaIcmpDll(buffer, offset, length);
                        return;
                    }
                    if (!GetQuoteChar()) {
                        throw new OpmlException(109, "Control must be Active for this operation.");
                    }
                    // The limit checked here is the full packet size, while SendViaIcmpDll checks
                    // the payload size (20 less).
                    if (length > GetMaxPacketSize()) {
                        throw new OpmlException(118, "Message can't be longer than MaxMessageSize.");
                    }
                    byte[] pseudoHeader = null;
                    // Adds four bytes for type, code and checksum, then rounds up to an even
                    // length. For example, 5 payload bytes give 9, rounded to 10, with a zero pad
                    // byte at the end.
                    int packetLength = length + 4;
                    if (packetLength % 2 == 1) {
                        packetLength++;
                    }
                    byte[] packet = new byte[packetLength];
                    // The IPv6 pseudo-header holds the source address at bytes 0 to 15 (taken from
                    // the bound local endpoint, or localAddress if there is none), the destination
                    // at bytes 16 to 31, the length at 32 and the ICMPv6 next-header value 58 at
                    // 36.
                    if (useIPv6) {
                        pseudoHeader = new byte[40];
                        byte[] addressBytes;
                        if (Cookie2.GetLocalEndPoint<System.Net.Sockets.Socket>(socket, 934, 'η') != null) {
                            System.Net.IPEndPoint localEndPoint = (System.Net.IPEndPoint)Cookie2.GetLocalEndPoint<System.Net.Sockets.Socket>(socket, 931, 'β');
                            addressBytes = CompressionStream2.GetAddressBytesOf<System.Net.IPAddress>(GeneralSettings.B<System.Net.IPEndPoint>(localEndPoint, 646, 704), 541, 'ȓ') as byte[];
                        } else {
                            addressBytes = CompressionStream2.GetAddressBytesOf<System.Net.IPAddress>(localAddress, 894, 'Ͱ') as byte[];
                        }
                        ServerEventForwarder.o<System.Array, System.Array>(addressBytes, 0, pseudoHeader, 0, addressBytes.Length, 683, '˼');
                        addressBytes = CompressionStream2.GetAddressBytesOf<System.Net.IPAddress>(remoteAddress, 222, 'Ð') as byte[];
                        ServerEventForwarder.o<System.Array, System.Array>(addressBytes, 0, pseudoHeader, 16, addressBytes.Length, 84, '\u0003');
                        PemEncodingHelper.WriteInt32(packet.Length, pseudoHeader, 32);
                        PemEncodingHelper.WriteInt32(58, pseudoHeader, 36);
                    }
                    packet[0] = icmpType;
                    packet[1] = base.flags;
                    // The checksum field has to be zero while the checksum is computed, and the
                    // result is then written over it.
                    ServerEventForwarder.o<System.Array, System.Array>(StreamCipherTransform.ConvertUShortToBytes(0, 'Ŗ', 348), 0, packet, 2, 2, 320, 'ė');
                    ServerEventForwarder.o<System.Array, System.Array>(buffer, offset, packet, 4, length, 434, 'ǥ');
                    ushort checksum = ComputeChecksum(packet, 0, packet.Length, pseudoHeader);
                    // BitConverter returns the bytes in the machine's byte order.
                    byte[] checksumBytes = System.BitConverter.GetBytes(checksum);
                    System.Array.Copy(checksumBytes, 0, packet, 2, 2);
                    base.SendData(packet, 0, packet.Length);
                } finally {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }
        /// <summary>
        /// Validates the address, the handle and the payload limit, then allocates a native reply
        /// buffer the size of the payload limit. The TTL falls back to 255 when none is set.
        /// </summary>
        private void SendViaIcmpDll(byte[] buffer, int offset, int length) {
            if (remoteAddress == null) {
                throw new OpmlException(102, "The RemoteHost address is invalid.");
            }
            if (XPathEntry.IsSameHandle(hostState.Handle, System.IntPtr.Zero, '͖', 840)) {
                throw new OpmlException(109, "Control must be Active for this operation.");
            }
            if (length > GetOutputPath()) {
                throw new OpmlException(118, "Message can't be longer than MaxMessageSize.");
            }
            PingRequest request = new PingRequest();
            request.Data = PemEncodingHelper.CopySegment(buffer, offset, length);
            request.Options = default(nsoftware.Sys.Internal.Public.ip_option_information);
            request.Options.Ttl = (byte)(GetTimeToLive() > 0 ? GetTimeToLive() : 255);
            request.Options.Tos = icmpType;
            request.Options.Flags = 0;
            request.Options.OptionsSize = 0;
            request.Options.OptionsData = System.IntPtr.Zero;
            if (!aqm) {
                BT();
            }
            request.ReplyBufferSize = GetOutputPath();
            request.ReplyBufferHandle = PgpSubkey.AllocateLocal(request.ReplyBufferSize, 723, 730);
            request.Done = false;
            // With UseThreads on, the echo is queued to the thread pool and this thread calls
            // StartSession until RunIcmpEcho sets Done; otherwise the echo runs on this thread.
            if (hostState.IsClosed) {
                object syncRoot;
                HmacMd5.ReleaseResources<object>(syncRoot = aqf, 14, '(');
                try {
                    NotationPacket.S<System.Threading.WaitCallback, object>(echoCallback, request, 336, 'ŋ');
                    while (!request.Done) {
                        StartSession();
                    }
                    ((SessionBase)this).IsFlagSet();
                } finally {
                    CipherBlock2048.ExitLock<object>(syncRoot, 595, 'ɝ');
                }
            } else {
                RunIcmpEcho(request);
            }
            // The finally block frees the reply buffer even when a stored error is rethrown or a
            // timeout status returns early.
            try {
                if (request.Error != null) {
                    throw request.Error;
                }
                long replyAddress = LicenseWriter.ConvertHandle(request.ReplyBufferHandle, 523, 577);
                long replySize = QAc.h<System.Type>(typeof(nsoftware.Sys.Internal.Public.icmp_echo_reply), '˃', 650);
                // Replies sit next to each other in the buffer, so the address moves forward by
                // the struct size each time.
                for (int i = 0; i < request.ReplyCount; i++) {
                    nsoftware.Sys.Internal.Public.icmp_echo_reply reply = (nsoftware.Sys.Internal.Public.icmp_echo_reply)CharAppender.A<System.Type>(PacketFactory.ToIntPtr(replyAddress, '~', '\u000F'), typeof(nsoftware.Sys.Internal.Public.icmp_echo_reply), 377, 268);
                    int replyType = 0;
                    // Maps statuses to ICMP types: net, host, protocol or port unreachable give 3,
                    // and either TTL-expired status gives 11. Any other status stays 0. A
                    // timed-out reply stops all processing, and any replies after it are not
                    // raised.
                    switch (reply.Status) {
                    case IpDestNetUnreachable:
                    case IpDestHostUnreachable:
                    case IpDestProtocolUnreachable:
                    case IpDestPortUnreachable:
                        replyType = 3;
                        break;
                    case IpRequestTimedOut:
                        return;
                    case IpTtlExpiredTransit:
                    case IpTtlExpiredReassembly:
                        replyType = 11;
                        break;
                    }
                    byte[] replyData = KeyRing2.ReadHandleBytes(reply.Data, reply.DataSize, 184, 248) as byte[];
                    ReportProgress(replyData.Length);
                    // Native replies are raised with code 0 and with the checksum flag false. The
                    // reply address is read as an unsigned 32-bit value for IPAddress.
                    RaiseDataIn(replyType, 0, replyData, false, new System.Net.IPAddress((long)(uint)reply.Address).ToString());
                    replyAddress += replySize;
                }
            } finally {
                nsoftware.Sys.Internal.Public.NSSystem.FreeHLocal(ref request.ReplyBufferHandle);
            }
        }
        /// <summary>
        /// Runs inline or on the thread pool. It resets the request, makes the native echo call
        /// under the aqf monitor, and captures any exception in request.Error instead of letting it
        /// escape.
        /// </summary>
        private void RunIcmpEcho(object parameter) {
            PingRequest request = (PingRequest)parameter;
            if (request != null) {
                request.Done = false;
                request.ReplyCount = 0;
                request.Error = null;
                AeadTransforms.AuthenticatedDecryptor.ResetNativeError('˵', '˝');
                try {
                    try {
                        object syncRoot;
                        HmacMd5.ReleaseResources<object>(syncRoot = aqf, 415, 'ƹ');
                        try {
                            if (CanBind()) {
                                request.ReplyCount = Deflate64Decoder.y(hostState.Handle, (int)Asn1IPAddressReader.GetAddressValue<System.Net.IPAddress>(remoteAddress, 103, 60), request.Data, (short)request.Data.Length, ref request.Options, request.ReplyBufferHandle, request.ReplyBufferSize, GetReplyTimeout(), 'Á', 'í');
                            } else {
                                request.ReplyCount = Deflate64Decoder.y(hostState.Handle, (int)Asn1IPAddressReader.GetAddressValue<System.Net.IPAddress>(remoteAddress, 316, 359), request.Data, (short)request.Data.Length, ref request.Options, request.ReplyBufferHandle, request.ReplyBufferSize, GetReplyTimeout(), 'î', 'Ã');
                            }
                        } finally {
                            CipherBlock2048.ExitLock<object>(syncRoot, 820, '̺');
                        }
                    } catch (System.Exception ex) {
                        request.Error = ex;
                    }
                } finally {
                    // If no reply arrives, the last native error replaces anything captured above:
                    // a timed-out status becomes OpmlException 201, and anything else becomes
                    // formatted error text.
                    if (request.ReplyCount == 0) {
                        int lastError = XmlDeclaration.ReadLastError(430, 415);
                        if (lastError == IpRequestTimedOut) {
                            request.Error = new OpmlException(201, "Timeout.");
                        } else {
                            request.Error = new OpmlException(SessionBase.l, nsoftware.Sys.Internal.Public.NSSystem.FormatLastError());
                        }
                    }
                    // Done is set last, so the waiting loop in SendViaIcmpDll sees ReplyCount and
                    // Error already filled in.
                    request.Done = true;
                }
            }
        }
        /// <summary>
        /// Stores the packet limit as payload plus 20 bytes. For example, 70000 is clamped to
        /// 65516, giving a limit of 65536; GetOutputPath then returns 65516.
        /// </summary>
        internal void SetMaxMessageSize(int size) {
            if (size > 65516) {
                size = 65516;
            }
            SetMaxPacketSize(size + 20);
        }
        internal int GetOutputPath() {
            return GetMaxPacketSize() - 20;
        }
        /// <summary>
        /// When a socket exists, refreshes the cached TTL from the socket and keeps the cached
        /// value if the read fails.
        /// </summary>
        internal override int GetTimeToLive() {
            if (socket != null) {
                try {
                    timeToLive = (int)Asn1UtcTimeReader.GetSocketOptionValue<System.Net.Sockets.Socket>(socket, useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.IpTimeToLive, 144, 'Ý');
                } catch {
                }
            }
            return timeToLive;
        }
        /// <summary>
        /// A value of 0 or less is cached as 255. A value of 0 is not written to the socket; any
        /// other value is written, and failures become OpmlException errors.
        /// </summary>
        internal override void SetTimeToLive(int value) {
            timeToLive = value > 0 ? value : 255;
            if (socket != null && value != 0) {
                try {
                    ZipEntry.h<System.Net.Sockets.Socket>(socket, useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.IpTimeToLive, value, 1004, 902);
                } catch (System.Exception ex) {
                    throw new OpmlException(SessionBase.l, "Could not set TimeToLive [" + PrimaryChannel.ConvertToString<object>(ex, 199, '\u008C') + "].");
                }
            }
        }
        /// <summary>
        /// Stores the multicast TTL in hostState.Retries; when a socket exists, it refreshes that
        /// field from the socket and ignores read failures.
        /// </summary>
        private int GetMulticastTtl() {
            if (socket != null) {
                try {
                    hostState.Retries = (int)Asn1UtcTimeReader.GetSocketOptionValue<System.Net.Sockets.Socket>(socket, useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastTimeToLive, 719, 'ʂ');
                } catch {
                }
            }
            return hostState.Retries;
        }
        /// <summary>
        /// A value of 0 or less is cached as 1; only nonzero values are written to the socket.
        /// </summary>
        private void SetMulticastTtl(int value) {
            hostState.Retries = value > 0 ? value : 1;
            if (socket != null && value != 0) {
                try {
                    ZipEntry.h<System.Net.Sockets.Socket>(socket, useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastTimeToLive, value, 557, 583);
                } catch (System.Exception ex) {
                    throw new OpmlException(SessionBase.l, "Could not set Multicast TimeToLive [" + PrimaryChannel.ConvertToString<object>(ex, 913, 'Ϛ') + "].");
                }
            }
        }
        /// <summary>
        /// Applies the stored ReceiveAll mode and multicast TTL to the new socket. If either fails,
        /// it reads back the TTL the socket actually has and continues with the base options.
        /// </summary>
        protected override void ApplySocketOptions() {
            try {
                SetReceiveAllMode(receiveAllMode);
                SetMulticastTtl(hostState.Retries);
            } catch {
                hostState.Retries = GetMulticastTtl();
            }
            base.ApplySocketOptions();
        }
        /// <summary>
        /// Sets replyReceived before parsing anything, so even a malformed packet ends the wait
        /// loop in SendData.
        /// </summary>
        public override void OnDataReceived(byte[] data, string remoteHost, int remotePort) {
            replyReceived = true;
            // For ICMPv6 the data starts at the ICMP header itself. The received checksum is read
            // and zeroed in the data, then recomputed with a pseudo-header whose source is the
            // remote host and whose destination is the local address, the reverse of the send
            // side.
            if (useIPv6) {
                int type = data[0];
                int code = data[1];
                int headerLength = 4;
                // The payload is everything after the four header bytes. For example, a 12-byte
                // message gives an 8-byte payload.
                byte[] payload = new byte[data.Length - headerLength];
                ServerEventForwarder.o<System.Array, System.Array>(data, headerLength, payload, 0, payload.Length, 286, 'ŉ');
                ushort receivedChecksum = QjA.A(data, 2, 102, 59);
                ServerEventForwarder.o<System.Array, System.Array>(StreamCipherTransform.ConvertUShortToBytes(0, 'ɧ', 621), 0, data, 2, 2, 454, 'Ƒ');
                byte[] pseudoHeader = new byte[40];
                byte[] addressBytes = CompressionStream2.GetAddressBytesOf<System.Net.IPAddress>(QPP.j<string>(remoteHost, '\u0084', 'û'), 439, 'ƹ') as byte[];
                ServerEventForwarder.o<System.Array, System.Array>(addressBytes, 0, pseudoHeader, 0, addressBytes.Length, 711, 'ʐ');
                if (Cookie2.GetLocalEndPoint<System.Net.Sockets.Socket>(socket, 626, 'ɣ') != null) {
                    System.Net.IPEndPoint localEndPoint = (System.Net.IPEndPoint)Cookie2.GetLocalEndPoint<System.Net.Sockets.Socket>(socket, 52, '%');
                    addressBytes = CompressionStream2.GetAddressBytesOf<System.Net.IPAddress>(GeneralSettings.B<System.Net.IPEndPoint>(localEndPoint, 165, 227), 311, 'Ĺ') as byte[];
                } else {
                    addressBytes = CompressionStream2.GetAddressBytesOf<System.Net.IPAddress>(localAddress, 117, '{') as byte[];
                }
                ServerEventForwarder.o<System.Array, System.Array>(addressBytes, 0, pseudoHeader, 16, addressBytes.Length, 89, '\u000E');
                PemEncodingHelper.WriteInt32(data.Length, pseudoHeader, 32);
                PemEncodingHelper.WriteInt32(58, pseudoHeader, 36);
                ushort computedChecksum = ComputeChecksum(data, 0, data.Length, pseudoHeader);
                RaiseDataIn(type, code, payload, receivedChecksum == computedChecksum, remoteHost);
            } else {
                // For IPv4 the first 20 bytes are skipped as the IP header. A message of 0 bytes
                // or less is dropped silently, and one shorter than 8 bytes is reported as error
                // 119 without raising data.
                int messageLength = data.Length - 20;
                if (messageLength > 0) {
                    if (messageLength < 8) {
                        OpmlException error = new OpmlException(119, "Message too short.");
                        ReportMessage(error.GetCode(), error.FormatMessage());
                    } else {
                        // The checksum sits at bytes 22 and 23, right after the type and code
                        // bytes; it is zeroed before the recompute, just as on the send side.
                        ushort receivedChecksum = QjA.A(data, 22, 850, 783);
                        ServerEventForwarder.o<System.Array, System.Array>(StreamCipherTransform.ConvertUShortToBytes(0, '˝', 727), 0, data, 22, 2, 50, 'e');
                        ushort computedChecksum = ComputeChecksum(data, 20, messageLength, null);
                        int type = data[20];
                        int code = data[21];
                        int headerLength = 4;
                        // Only the four header bytes are removed, which matches the send side,
                        // where caller data starts at byte 4. For example, a 28-byte datagram has
                        // an 8-byte message and a 4-byte payload.
                        byte[] payload = new byte[messageLength - headerLength];
                        System.Array.Copy(data, 20 + headerLength, payload, 0, payload.Length);
                        RaiseDataIn(type, code, payload, receivedChecksum == computedChecksum, remoteHost);
                    }
                }
            }
        }
        /// <summary>
        /// Forwards the data only when a sink exists and aqc is null, passing the checksum result
        /// as 1 or 0.
        /// </summary>
        public virtual void RaiseDataIn(int type, int code, byte[] data, bool checksumValid, string source) {
            if (eventSink != null && aqc == null) {
                eventSink.O(type, code, data, checksumValid ? 1 : 0, source);
            }
        }
        public override void ReportMessage(int code, string message) {
            if (eventSink != null) {
                eventSink.K(code, message);
            }
        }
        internal sealed class RsaKeyHolder {
            internal System.Security.Cryptography.RSAParameters RsaParameters;
            internal bool IsLoaded;
            internal RsaKeyHolder() {
            }
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ReceivedPacket {
            internal byte[] Data;
            internal bool IsValid;
        }
    }
    /// <summary>
    /// Carries one native echo between SendViaIcmpDll and RunIcmpEcho, possibly across threads; the
    /// caller reads the other fields only after Done is true.
    /// </summary>
    internal sealed class PingRequest {
        public nsoftware.Sys.Internal.Public.ip_option_information Options;
        public bool Done = false;
        public int ReplyCount = 0;
        public byte[] Data = new byte[0];
        public nint ReplyBufferHandle = System.IntPtr.Zero;
        public int ReplyBufferSize = 0;
        public System.Exception Error = null;
        public PingRequest() {
        }
        /// <summary>
        /// Sets only FeedbackSize; the two trailing arguments are not read.
        /// </summary>
        internal static void ConfigureCipher<T0>(T0 algorithm, int feedbackSize, int check1, char check2) where T0 : System.Security.Cryptography.SymmetricAlgorithm {
            algorithm.FeedbackSize = feedbackSize;
        }
        /// <summary>
        /// Connects the given socket to the endpoint; the trailing arguments are not read.
        /// </summary>
        internal static void ConnectSocket<T0, T1>(T1 socket, T0 endPoint, int check1, short check2) where T0 : System.Net.EndPoint where T1 : System.Net.Sockets.Socket {
            socket.Connect(endPoint);
        }
        internal sealed class PingState {
            internal byte[] Payload;
            internal IBytePipe Target;
            internal StreamBuffer Header;
            internal InflaterStream Session;
            internal bool Completed;
            internal ByteBuffer3 Timer;
            internal SlidingBuffer Logger;
            internal int Attempts;
            internal bool Cancelled;
            internal PingState() {
            }
        }
        internal sealed class PingResult {
            internal string Text;
            internal int Port;
            internal int Length;
            internal bool Flag;
            internal int Count;
            internal bool Enabled;
            internal PingResult() {
            }
        }
    }
}
