/*
 * Captures IPv4 packets, either live from a raw IP socket in receive-all mode or from a pcap file,
 * and passes each packet's addresses, ports, header fields and payload to an IPacketHandler. Live
 * datagrams arrive through OnDataReceived. File data flows from QueryProperty into the
 * ParsePcapData state machine, which strips the Ethernet header and hands the IP bytes on. Both
 * paths put the current packet in state.K, call ParseIPPacket, then reset state.K to empty.
 * Ethernet frames that are not IPv4 go to the handler's OnError instead. The parse stage,
 * byte-order reader and unconsumed tail persist between calls, so file data can arrive in chunks,
 * and ResetState starts parsing over.
 */
using System;
using System.Collections;
using MelmeTro;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
namespace Asn1Codec
{
	internal sealed partial class RawPcapSniffer : UdpControl
	{
		/// <summary>
		/// Error codes raised through OpmlException or passed to OnErrorReported.
		/// </summary>
		private const int PacketReadErrorCode = 650;
		private const int InvalidMagicCode = 651;
		private const int InvalidPacketCode = 652;
		private const uint IocIn = 0x80000000U;
		private const uint IocVendor = 0x18000000U;
		/// <summary>
		/// Windows SIO_RCVALL I/O control code, sent by SetReceiveAllMode to switch the raw
		/// socket's receive-all mode.
		/// </summary>
		private const uint SioRcvAll = 0x98000001U;
		private const uint IocOut = 0x40000000U;
		private const uint IocWs2 = 0x08000000U;
		private const uint SioAddressListQuery = 0x48000016U;
		/// <summary>
		/// Stages of ParsePcapData, kept in state.W so a parse that runs out of bytes resumes at
		/// the same stage on the next call.
		/// </summary>
		private const int ParseGlobalHeader = 0;
		private const int ParseRecordHeader = 1;
		private const int ParsePacket = 2;
		private const int ParseDone = 3;
		public const int StateIdle = 0;
		public const int StateRunning = 1;
		public const int StateStopped = 2;
		/// <summary>
		/// Sizes of the pcap file header and of each per-record header that precedes a captured
		/// frame.
		/// </summary>
		public const int PcapGlobalHeaderSize = 24;
		public const int PcapRecordHeaderSize = 16;
		/// <summary>
		/// Holds pcap bytes read but not yet consumed. ParsePcapData receives this same object and
		/// replaces its content with the unparsed tail.
		/// </summary>
		private ByteBuilder pendingData;
		/// <summary>
		/// Shared parse state: K is the current IP packet, g the handler or null, W the parse
		/// stage, and m the byte-order reader chosen from the magic number.
		/// </summary>
		private le.CaptureState state;
		/// <summary>
		/// The handler is stored only if it implements IPacketHandler. Otherwise state.g stays
		/// null, and packet, trace and error callbacks are skipped.
		/// </summary>
		public RawPcapSniffer(object handler, object owner) : base(owner)
		{
			state = new le.CaptureState();
			state.K = SessionBase.EmptyBytes;
			counter = 1;
			state.g = null;
			if (handler is IPacketHandler) {
				state.g = (IPacketHandler)handler;
			}
			ResetState();
		}
		/// <summary>
		/// Sets receive-all mode to 1 and returns to the file-header stage. It drops the byte-order
		/// reader and pending bytes, so the next pcap data must begin with a global header.
		/// </summary>
		private void ResetState()
		{
			state.K = SessionBase.EmptyBytes;
			counter = 1;
			SetTimeoutValue(1000);
			sequence = 0;
			state.W = ParseGlobalHeader;
			state.m = null;
			pendingData = null;
		}
		public override void ResetOptions()
		{
			ResetState();
		}
		protected internal override string ApplyConfigProperty(IConfigReader config)
		{
			string result;
			// For the ReceiveAllMode property, when config.i() is true the current mode from
			// counter is returned as text. Otherwise the value from config.c() is applied and an
			// empty string is returned. Any other property goes to the base class.
			if (config.r("ReceiveAllMode") == true) {
				if (config.i() == true) {
					result = ColumnVisitor.ConcatToString<object, object>("", (object)UpdateDeadline(), 757, 697);
				}
				else {
					SetReceiveAllMode(config.c());
					result = "";
				}
			}
			else {
				result = base.ApplyConfigProperty(config);
			}
			return result;
		}
		internal byte[] GetBuffer()
		{
			return state.K;
		}
		/// <summary>
		/// Returns the receive-all mode kept in counter, read under SyncRoot.
		/// </summary>
		internal int UpdateDeadline()
		{
			lock (SyncRoot) {
				return counter;
			}
		}
		/// <summary>
		/// Stores the mode in counter even when no socket exists yet, so ApplySocketOptions can
		/// apply it once the socket opens. Any failure, including from the ioctl, is rethrown as
		/// OpmlException 202 and leaves counter unchanged.
		/// </summary>
		internal void SetReceiveAllMode(int mode)
		{
			lock (SyncRoot) {
				try {
					if (socket != null) {
						CryptoWrapperException.y<Socket>(socket, unchecked((int)SioRcvAll), (byte[])AsnInteger.GetIntegerBytes(mode, 477, 440), SessionBase.EmptyBytes, 369, '\u0163');
					}
					counter = mode;
				}
				catch (Exception ex) {
					throw new OpmlException(202, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Could not set ReceiveAllMode: ", OpmlException.GetErrorText(ex), 15, '6'));
				}
			}
		}
		/// <summary>
		/// Sends each local address (IPv6 when useIPv6 is set) as text to the handler's OnTrace,
		/// then rethrows any pending error.
		/// </summary>
		public void IsAbsoluteTimeout()
		{
			IList addresses = LocalAddressLister.GetLocalAddresses(useIPv6);
			for (int i = 0; i < ColumnVisitor.CountItems<ArrayList>((ArrayList)addresses, '\u0322', '\u034D'); i++) {
				NotifyLocalAddress(ValueHelper2.ConvertToString<object>(FileAttachment.GetListItem<ArrayList>((ArrayList)addresses, i, '\u0209', 620), '\u0301', 802));
			}
			ThrowPendingErrors();
		}
		/// <summary>
		/// Reads the file in 10000-byte blocks. After each block it appends to pendingData and
		/// parses, so records split across block boundaries are completed by later reads. Parsing
		/// continues from the stage left in state.W.
		/// </summary>
		public void QueryProperty(string fileName)
		{
			Stream stream = null;
			try {
				stream = new ChunkedStream(new FileStreamReader(fileName));
				pendingData = new ByteBuilder();
				byte[] buffer = new byte[10000];
				int read = 0;
				while ((read = StreamFileHelper.ReadBlock<Stream>(stream, buffer, 0, buffer.Length, 541, 585)) > 0) {
					pendingData.AppendSegment(buffer, 0, read);
					ParsePcapData(pendingData);
				}
			}
			catch (IOException ex) {
				// Only IOExceptions are wrapped, as code 303 with the file name. OpmlExceptions
				// from parsing pass through unchanged.
				throw new OpmlException(ex, 303, ParameterHandlerBase.ConcatStrings<string, string, string, string>("Failed to read pcap file \"", fileName, "\": ", OpmlException.GetErrorText(ex), '\u03D3', 1018));
			}
			finally {
				// Errors while closing are ignored so they cannot hide an exception already
				// propagating from the try block.
				if (stream is ChunkedStream) {
					try {
						stream.Close();
					}
					catch (IOException) {
					}
				}
			}
		}
		/// <summary>
		/// Consumes whole units from the start of data. When a unit is incomplete it keeps the
		/// remainder for the next call. Offset restarts at 0 each call because the kept tail
		/// becomes the whole buffer. The loop exits only through a return or a throw.
		/// </summary>
		private void ParsePcapData(ByteBuilder data)
		{
			int offset = 0;
			int remaining = data.GetLength();
			while (true) {
				switch (state.W) {
					case ParseGlobalHeader:
						// Returning here without Assign leaves the buffer whole, so the next
						// appended block extends the partial header.
						if (remaining < PcapGlobalHeaderSize)
							return;
						byte[] magic = data.Slice(offset, offset + 4);
						// The two byte orders of the pcap magic number select a reader for
						// record-header integers. Anything else aborts with code 651 and the bytes
						// in hex.
						if (ByteBuilder.ContentEquals(magic, new byte[]{ 212, 195, 178, 161}) == true) {
							state.m = new BigEndianBuffer();
						}
						else if (ByteBuilder.ContentEquals(magic, new byte[]{ 161, 178, 195, 212}) == true) {
							state.m = new ByteBuffer();
						}
						else {
							throw new OpmlException(InvalidMagicCode, MessageFormatter.FormatMessage<string, string, string>("Invalid magic number : 0x", ItemCollector2.ReplaceText<string, string, string>(MelmeTro.help.odata.pg_serveriistls_rst.EncodeBytes(magic, '\u001C', '\u001E'), "-", string.Empty, 328, 256), " find in Pcap data.", '\u00FF', 211));
						}
						offset += PcapGlobalHeaderSize;
						remaining -= PcapGlobalHeaderSize;
						state.W = ParseRecordHeader;
						break;
					case ParseRecordHeader:
						if (remaining < PcapRecordHeaderSize) {
							// With exactly zero bytes left after a packet, this stores an empty
							// tail and returns.
							pendingData.Assign(data.Slice(offset, offset + remaining));
							return;
						}
						state.m.SetData(data.Slice(offset, offset + PcapRecordHeaderSize));
						// Reads the 4-byte captured length at offset 8 of the 16-byte record
						// header, in the byte order chosen from the magic number. It is kept in
						// sequence as the length of the packet that follows.
						state.m.SetPosition(8);
						sequence = state.m.ReadInt32();
						// A negative length would make the packet stage slice backwards. Rejecting
						// it also covers lengths of 2^31 or more, which read as negative.
						if (sequence < 0) {
							throw new OpmlException(PacketReadErrorCode, "Can't read packet.");
						}
						offset += PcapRecordHeaderSize;
						remaining -= PcapRecordHeaderSize;
						state.W = ParsePacket;
						break;
					case ParsePacket:
						// sequence keeps the length from the record header, so a packet resumed on
						// a later call still knows its size.
						if (remaining < sequence) {
							pendingData.Assign(data.Slice(offset, offset + remaining));
							return;
						}
						// Bytes 12 and 13 of the 14-byte Ethernet header hold the EtherType, for
						// example 0x08 0x00 for IPv4.
						byte[] etherType = data.Slice(offset + 12, offset + 14);
						string typeName = GetEtherTypeName(etherType);
						if (typeName != null) {
							// Values up to 1500 are 802.3 length fields, not EtherTypes. The two
							// bytes after the Ethernet header tell the frame variants apart. For
							// example, 0x00 0x2E gives 46, and a following 0xAA 0xAA is reported
							// as SNAP.
							if (BufferHelper.Gs(etherType, 0, 2) <= 1500L) {
								byte[] llcHeader = data.Slice(offset + 14, offset + PcapRecordHeaderSize);
								if (ByteBuilder.ContentEquals(llcHeader, new byte[]{ 255, 255}) == true) {
									OnErrorReported(InvalidPacketCode, "Invalid IP packet: Novell raw IEEE 802.3.");
								}
								else if (ByteBuilder.ContentEquals(llcHeader, new byte[]{ 170, 170}) == true) {
									OnErrorReported(InvalidPacketCode, "Invalid IP packet: IEEE 802.2 SNAP.");
								}
								else {
									OnErrorReported(InvalidPacketCode, "Invalid IP packet: IEEE 802.2 LLC.");
								}
							}
							else {
								OnErrorReported(InvalidPacketCode, MessageFormatter.FormatMessage<string, string, string>("Invalid IP packet: ", typeName, ".", '\u01C9', 485));
							}
						}
						else {
							// The IP packet runs from after the 14-byte Ethernet header to the end
							// of the captured length.
							state.K = data.Slice(offset + 14, offset + sequence);
							ParseIPPacket();
							state.K = SessionBase.EmptyBytes;
						}
						// Every frame, reported or parsed, is skipped by its captured length
						// before the next record header is read.
						offset += sequence;
						remaining -= sequence;
						state.W = ParseRecordHeader;
						break;
				}
			}
		}
		/// <summary>
		/// Returns null only for IPv4 (0x0800), which signals the caller to parse the frame. Known
		/// types get a description. Others get their hex value with dashes removed, followed by
		/// "Unknown".
		/// </summary>
		private string GetEtherTypeName(byte[] etherType)
		{
			switch (etherType[0] << 8 | etherType[1]) {
				case 0x0800: return null;
				case 0x0806: return "(0x0806)Address Resolution Protocol (ARP)";
				case 0x0842: return "(0x0842)Wake-on-LAN";
				case 0x22F3: return "(0x22F3)IETF TRILL Protocol";
				case 0x6003: return "(0x6003)DECnet Phase IV";
				case 0x8035: return "(0x8035)Reverse Address Resolution Protocol";
				case 0x809B: return "(0x809B)AppleTalk (Ethertalk)";
				case 0x80F3: return "(0x80F3)AppleTalk Address Resolution Protocol (AARP)";
				case 0x8100: return "(0x8100)VLAN-tagged frame (IEEE 802.1Q) and Shortest Path Bridging IEEE 802.1aq";
				case 0x8137: return "(0x8137)IPX";
				case 0x8204: return "(0x8204)QNX Qnet";
				case 0x86DD: return "(0x86DD)Internet Protocol Version 6 (IPv6)";
				case 0x8808: return "(0x8808)Ethernet flow control";
				case 0x8819: return "(0x8819)CobraNet";
				case 0x8847: return "(0x8847)MPLS unicast";
				case 0x8848: return "(0x8848)MPLS multicast";
				case 0x8863: return "(0x8863)PPPoE Discovery Stage";
				case 0x8864: return "(0x8864)PPPoE Session Stage";
				case 0x8870: return "(0x8870)Jumbo Frames (proposed)";
				case 0x887B: return "(0x887B)HomePlug 1.0 MME";
				case 0x888E: return "(0x888E)EAP over LAN (IEEE 802.1X)";
				case 0x8892: return "(0x8892)PROFINET Protocol";
				case 0x889A: return "(0x889A)HyperSCSI (SCSI over Ethernet)";
				case 0x88A2: return "(0x88A2)ATA over Ethernet";
				case 0x88A4: return "(0x88A4)EtherCAT Protocol";
				case 0x88A8: return "(0x88A8)Provider Bridging (IEEE 802.1ad) & Shortest Path Bridging IEEE 802.1aq";
				case 0x88AB: return "(0x88AB)Ethernet Powerlink";
				case 0x88CC: return "(0x88CC)Link Layer Discovery Protocol (LLDP)";
				case 0x88CD: return "(0x88CD)SERCOS III";
				case 0x88E1: return "(0x88E1)HomePlug AV MME";
				case 0x88E3: return "(0x88E3)Media Redundancy Protocol (IEC62439-2)";
				case 0x88E5: return "(0x88E5)MAC security (IEEE 802.1AE)";
				case 0x88E7: return "(0x88E7)Provider Backbone Bridges (PBB) (IEEE 802.1ah)";
				case 0x88F7: return "(0x88F7)Precision Time Protocol (PTP) over Ethernet (IEEE 1588)";
				case 0x88FB: return "(0x88FB)Parallel Redundancy Protocol (PRP)";
				case 0x8902: return "(0x8902)IEEE 802.1ag Connectivity Fault Management (CFM) Protocol / ITU-T Recommendation Y.1731 (OAM)";
				case 0x8906: return "(0x8906)Fibre Channel over Ethernet (FCoE)";
				case 0x8914: return "(0x8914)FCoE Initialization Protocol";
				case 0x8915: return "(0x8915)RDMA over Converged Ethernet (RoCE)";
				case 0x891D: return "(0x891D)TTEthernet Protocol Control Frame (TTE)";
				case 0x892F: return "(0x892F)High-availability Seamless Redundancy (HSR)";
				case 0x9000: return "(0x9000)Ethernet Configuration Testing Protocol";
				default:
					return "(0x" + ItemCollector2.ReplaceText<string, string, string>(MelmeTro.help.odata.pg_serveriistls_rst.EncodeBytes(etherType, '\u03CC', '\u03CE'), "-", string.Empty, 720, 664) + ")Unknown";
			}
		}
		protected override SocketType GetSocketType()
		{
			return SocketType.Raw;
		}
		protected override ProtocolType GetProtocolType()
		{
			return ProtocolType.IP;
		}
		protected override bool ShouldUseLinkLocal()
		{
			return true;
		}
		/// <summary>
		/// Reapplies the stored receive-all mode to the new socket and enables broadcast. A failure
		/// to resize the input buffer is ignored.
		/// </summary>
		protected override void ApplySocketOptions()
		{
			SetReceiveAllMode(counter);
			MiscCommand.SetSocketOption<Socket>(socket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1, '\u035C', 878);
			try {
				SetInBufferSize(GetInBufferSize());
			}
			catch {
			}
		}
		/// <summary>
		/// The raw IP socket delivers IP packets without an Ethernet header, so the data is parsed
		/// directly as an IP packet.
		/// </summary>
		public override void OnDataReceived(byte[] data, string remoteHost, int remotePort)
		{
			state.K = data;
			ParseIPPacket();
			state.K = SessionBase.EmptyBytes;
		}
		private string ReadIPAddress(int offset)
		{
			// Guards against reading past the end of the current packet, as when the 20-byte
			// minimum header is followed by too few bytes.
			if (offset + 4 > state.K.Length) {
				throw new OpmlException(PacketReadErrorCode, "Can't read packet.");
			}
			return ValueHelper2.ConvertToString<object>(new IPAddress(BufferHelper.F(state.K, offset, 4)), '\u0385', 934);
		}
		private void NotifyLocalAddress(string address)
		{
			if (state.g != null && PendingError == null) {
				state.g.OnTrace(address);
			}
		}
		/// <summary>
		/// Only IPv4 is decoded; other versions are dropped without notice. Parsing is skipped when
		/// there is no handler or when an error is pending.
		/// </summary>
		private void ParseIPPacket()
		{
			if (state.g != null && PendingError == null) {
				int pos = 0;
				int version = state.K[pos] >> 4 & 15;
				if (version == 4) {
					if (state.K.Length < 20) {
						throw new OpmlException(PacketReadErrorCode, "Can't read packet.");
					}
					// The low nibble counts 32-bit words, so a first byte of 0x45 gives 5 × 4 = 20
					// header bytes.
					int headerLength = (state.K[pos++] & 15) * 4;
					int typeOfService = state.K[pos++];
					int totalLength = state.K[pos++] << 8 | state.K[pos++];
					int identification = state.K[pos++] << 8 | state.K[pos++];
					int flags = state.K[pos] >> 5;
					// The top 3 bits of this 16-bit field are the flags read above. Masking with
					// 8191 keeps the low 13 bits as the fragment offset.
					int fragmentOffset = (state.K[pos++] << 8 | state.K[pos++]) & 8191;
					int timeToLive = state.K[pos++];
					int protocol = state.K[pos++];
					int checksum = state.K[pos++] << 8 | state.K[pos++];
					string sourceAddress = ReadIPAddress(pos);
					string destinationAddress = ReadIPAddress(pos + 4);
					// Ensures the header is at least 20 bytes and that both it and the declared
					// total length fit in the bytes received, before pos jumps past the options.
					if (headerLength < 20 || headerLength > state.K.Length || totalLength < headerLength || totalLength > state.K.Length) {
						throw new OpmlException(PacketReadErrorCode, "Can't read packet.");
					}
					pos = headerLength;
					int sourcePort = 0;
					int destinationPort = 0;
					// For TCP (6) and UDP (17), the ports are the first four bytes after the IP
					// header.
					if (protocol == 6 || protocol == 17) {
						if (pos + 4 > state.K.Length) {
							throw new OpmlException(PacketReadErrorCode, "Can't read packet.");
						}
						sourcePort = state.K[pos++] << 8 | state.K[pos++];
						destinationPort = state.K[pos++] << 8 | state.K[pos++];
					}
					// The payload includes the transport header. For example, totalLength 60 with
					// a 20-byte header copies 40 bytes from offset 20.
					byte[] payload = new byte[totalLength - headerLength];
					ArrayCopier.s<Array, Array>(state.K, headerLength, payload, 0, payload.Length, '\n', 6);
					state.g.OnPacket(sourceAddress, sourcePort, destinationAddress, destinationPort, version, typeOfService, identification, flags, fragmentOffset, timeToLive, checksum, protocol, payload);
				}
			}
		}
		/// <summary>
		/// Errors reach the handler even when PendingError is set, unlike packet and trace
		/// callbacks.
		/// </summary>
		public override void OnErrorReported(int code, string message)
		{
			if (state.g != null) {
				state.g.OnError(code, message);
			}
		}
		/// <summary>
		/// Treats text as a string and returns the last index of value at or before startIndex, or
		/// -1 if it does not occur.
		/// </summary>
		internal static int FindLastCharIndex<T0>(T0 text, char value, int startIndex, char key1, short key2) where T0 : class
		{
			return ((string)(object)text).LastIndexOf(value, startIndex);
		}
	}
}
