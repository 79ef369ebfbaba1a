/*
 * Captures IPv4 packets, either from a raw IP socket or from a pcap file, and passes each decoded
 * header and payload to the listener held in base.j. Bytes given to cW, and pcap frames read by m,
 * are each put in packetData, decoded by ProcessPacket, and then replaced with ComponentCore.gfr.
 * m feeds 10000-byte chunks to ParsePcapData, a three-stage state machine (file header, record
 * header, record data). Its stage, record length and leftover bytes are kept in pcapState,
 * pcapHeader and pcapBuffer between calls, so a chunk may end anywhere inside a record. Ethernet
 * frames that are not IPv4 are reported through YI instead of being decoded, and receive-all mode
 * is read and set under lock A.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using kwo170n;

namespace kwo170n
{
	internal sealed class RCY : RvO
	{
		/// <summary>
		/// Error codes passed to CodedException and YI: 650 for truncated or malformed IP data, 651
		/// for a bad pcap magic, 652 for bad records and non-IPv4 frames.
		/// </summary>
		private const int ErrorPacketRead = 650;

		private const int ErrorBadMagic = 651;

		private const int ErrorBadPacket = 652;

		private const uint IocIn = 2147483648u;

		private const uint IocVendor = 402653184u;

		/// <summary>
		/// Equals IocIn | IocVendor | 1: 2147483648 + 402653184 + 1 = 2550136833. Read as a signed
		/// int this is -1744830463, the literal that K passes to IOControl.
		/// </summary>
		private const uint SioRcvAll = 2550136833u;

		private const uint IocOut = 1073741824u;

		private const uint IocWs2 = 134217728u;

		/// <summary>
		/// Equals IocOut | IocWs2 | 22: 1073741824 + 134217728 + 22 = 1207959574.
		/// </summary>
		private const uint SioAddressListQuery = 1207959574u;

		/// <summary>
		/// Names for the values of pcapState; ParsePcapData switches on the literals 0, 1 and 2.
		/// </summary>
		private const int StateFileHeader = 0;

		private const int StateRecordHeader = 1;

		private const int StateRecordData = 2;

		private const int StateDone = 3;

		public const int h = 0;

		public const int N = 1;

		public const int i = 2;

		public const int l = 24;

		public const int ije = 16;

		/// <summary>
		/// Holds the IP packet being decoded, starting at the IP header; ComponentCore.gfr is
		/// stored here between packets.
		/// </summary>
		private byte[] packetData;

		private int receiveAllMode;

		/// <summary>
		/// Stage of ParsePcapData; it persists across chunks and across calls to m until Reset sets
		/// it back to 0.
		/// </summary>
		private int pcapState;

		/// <summary>
		/// Holds bytes of a pcap record that a chunk cut short, so the next chunk can complete it;
		/// null until m starts a file.
		/// </summary>
		private ByteArrayBuilder pcapBuffer;

		/// <summary>
		/// Its v field is the header reader chosen from the file's byte order, and its Y field is
		/// the byte length of the current record.
		/// </summary>
		private Fdv.t pcapHeader;

		/// <summary>
		/// A listener that is not an RiH leaves base.j null, and then ProcessPacket, ReportItem and
		/// YI do nothing.
		/// </summary>
		public RCY(object listener, object owner)
			: base(owner)
		{
			pcapHeader = new Fdv.t();
			packetData = ComponentCore.gfr;
			receiveAllMode = 1;
			base.j = null;
			if (listener is RiH)
			{
				base.j = (RiH)listener;
			}
			Reset();
		}

		/// <summary>
		/// Restores defaults: receive-all mode 1, no packet, and pcap parsing back at the file
		/// header with no reader or buffer, so the next file must begin with a magic number.
		/// </summary>
		private void Reset()
		{
			packetData = ComponentCore.gfr;
			receiveAllMode = 1;
			de(1000);
			pcapHeader.Y = 0;
			pcapState = 0;
			pcapHeader.v = null;
			pcapBuffer = null;
		}

		public override void sI()
		{
			Reset();
		}

		/// <summary>
		/// Handles only the "ReceiveAllMode" setting and sends every other setting to the base.
		/// When setting.a() is true it returns the current mode as text; otherwise it applies
		/// setting.yx() through K and returns an empty string.
		/// </summary>
		protected internal override string dx(RTZ setting)
		{
			string result;
			if (setting.y("ReceiveAllMode"))
			{
				if (setting.a())
				{
					result = v().ToString();
				}
				else
				{
					K(setting.yx());
					result = "";
				}
			}
			else
			{
				result = base.dx(setting);
			}
			return result;
		}

		/// <summary>
		/// Outside packet processing this returns ComponentCore.gfr; during listener callbacks from
		/// ProcessPacket it returns the packet being decoded.
		/// </summary>
		internal byte[] D()
		{
			return packetData;
		}

		internal int v()
		{
			lock (A)
			{
				return receiveAllMode;
			}
		}

		/// <summary>
		/// Stores the mode only after the socket accepts it, so a failed IOControl leaves
		/// receiveAllMode unchanged and raises CodedException 202. With no socket open, the mode is
		/// only stored, and sY applies it later.
		/// </summary>
		internal void K(int mode)
		{
			lock (A)
			{
				try
				{
					if (ipSocket != null)
					{
						// BitConverter writes the int in host byte order as the 4-byte input
						// buffer for the control code.
						byte[] optionInValue = BitConverter.GetBytes(mode);
						ipSocket.IOControl(-1744830463, optionInValue, new byte[0]);
					}
					receiveAllMode = mode;
				}
				catch (Exception ex)
				{
					string text = "Could not set ReceiveAllMode: " + CodedException.P(ex);
					throw new CodedException(202, text);
				}
			}
		}

		/// <summary>
		/// Each element returned by RCR.K for the current address family is sent to the listener as
		/// text, and then B is called.
		/// </summary>
		public void T()
		{
			ArrayList arrayList = (ArrayList)RCR.K(isIPv6);
			for (int i = 0; i < arrayList.Count; i++)
			{
				ReportItem(arrayList[i].ToString());
			}
			B();
		}

		/// <summary>
		/// Reads the file in 10000-byte chunks and parses each chunk as soon as it is read. IO
		/// failures are rethrown as CodedException with the path in the message.
		/// </summary>
		public void m(string path)
		{
			// pcapState is not reset here, so a file read after an earlier one continues from the
			// stage left behind, unless sI or Reset runs first. CodedExceptions from parsing pass
			// through unchanged; only IOException is wrapped.
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
				pcapBuffer = new ByteArrayBuilder();
				byte[] array = new byte[10000];
				int count;
				while ((count = fileStream.Read(array, 0, array.Length)) > 0)
				{
					pcapBuffer.B(array, 0, count);
					ParsePcapData(pcapBuffer);
				}
			}
			catch (IOException ex)
			{
				throw new CodedException(ex, ComponentCore.c, string.Concat(new string[]
				{
					"Failed to read pcap file \"",
					path,
					"\": ",
					CodedException.P(ex)
				}));
			}
			finally
			{
				if (fileStream != null)
				{
					try
					{
						// Errors while closing are ignored, so a close failure cannot hide an
						// exception from the read.
						fileStream.Close();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Each pass of the loop either consumes one structure and moves to the next stage, or
		/// returns because the remaining bytes are too few. Offsets count from the start of buffer.
		/// Example: after a 74-byte record is consumed with nothing left, the loop reaches stage 1,
		/// finds 0 &lt; 16, and returns.
		/// </summary>
		private void ParsePcapData(ByteArrayBuilder buffer)
		{
			int offset = 0;
			int remaining = buffer.X();
			while (true)
			{
				switch (pcapState)
				{
				case 0:
					{
						// With fewer than 24 bytes it returns without calling pcapBuffer.J, so the
						// stage stays 0 and the header is tried again after the next chunk.
						if (remaining < 24)
						{
							return;
						}
						byte[] magic = buffer.f(offset, offset + 4);
						// The pcap magic is accepted in either byte order. The order checked first
						// selects RvT and the reversed order selects Rvp; any other value throws
						// 651.
						if (ByteArrayBuilder.r(magic, new byte[]
						{
							212,
							195,
							178,
							161
						}))
						{
							pcapHeader.v = new RvT();
						}
						else
						{
							if (!ByteArrayBuilder.r(magic, new byte[]
							{
								161,
								178,
								195,
								212
							}))
							{
								throw new CodedException(651, "Invalid magic number : 0x" + BitConverter.ToString(magic).Replace("-", string.Empty) + " find in Pcap data.");
							}
							pcapHeader.v = new Rvp();
						}
						offset += 24;
						remaining -= 24;
						pcapState = 1;
						break;
					}
				case 1:
					if (remaining < 16)
					{
						// The unconsumed tail, from offset to the end, is passed to pcapBuffer.J
						// before returning; the stage stays 1, so the next call resumes at this
						// record header.
						pcapBuffer.J(buffer.f(offset, offset + remaining));
						return;
					}
					// The 16-byte record header is handed to the reader chosen by the magic, and
					// after w(8) its m() result becomes the record length.
					pcapHeader.v.u(buffer.f(offset, offset + 16));
					pcapHeader.v.w(8);
					pcapHeader.Y = pcapHeader.v.m();
					// A record shorter than 14 bytes cannot hold the Ethernet header whose type
					// field is read in stage 2, so it is rejected with 652.
					if (pcapHeader.Y < 14)
					{
						throw new CodedException(652, "Invalid packet length " + pcapHeader.Y + " in Pcap data.");
					}
					offset += 16;
					remaining -= 16;
					pcapState = 2;
					break;
				case 2:
					{
						if (remaining < pcapHeader.Y)
						{
							pcapBuffer.J(buffer.f(offset, offset + remaining));
							return;
						}
						// Bytes 12 and 13 of an Ethernet frame hold the EtherType;
						// GetEtherTypeName returns null only for IPv4.
						byte[] etherType = buffer.f(offset + 12, offset + 14);
						string text = GetEtherTypeName(etherType);
						if (text != null)
						{
							// A type field of 1500 or less is an IEEE 802.3 length, not a type, so
							// the next two bytes separate Novell raw (FF FF), SNAP (AA AA) and
							// plain LLC.
							if (TextByteUtil.Sv(etherType, 0, 2) <= 1500L)
							{
								byte[] llcHeader = buffer.f(offset + 14, offset + 16);
								if (ByteArrayBuilder.r(llcHeader, new byte[]
								{
									255,
									255
								}))
								{
									YI(652, "Invalid IP packet: Novell raw IEEE 802.3.");
								}
								else
								{
									if (ByteArrayBuilder.r(llcHeader, new byte[]
									{
										170,
										170
									}))
									{
										YI(652, "Invalid IP packet: IEEE 802.2 SNAP.");
									}
									else
									{
										YI(652, "Invalid IP packet: IEEE 802.2 LLC.");
									}
								}
							}
							else
							{
								// Frames that are not IPv4 are reported with code 652 and skipped;
								// parsing goes on with the next record instead of throwing.
								YI(652, "Invalid IP packet: " + text + ".");
							}
						}
						else
						{
							// The 14-byte Ethernet header is dropped. Example: a 74-byte record
							// gives a 60-byte IP packet, from frame bytes 14 to 74.
							packetData = buffer.f(offset + 14, offset + pcapHeader.Y);
							ProcessPacket();
							packetData = ComponentCore.gfr;
						}
						// The whole record is consumed whether it was decoded or reported, and the
						// stage goes back to 1 for the next record header.
						offset += pcapHeader.Y;
						remaining -= pcapHeader.Y;
						pcapState = 1;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Expects at least two bytes. Types that are not listed are named from their hex; for
		/// example, bytes 0x12 0x34 give "(0x1234)Unknown". IPv6 also gets a name, so only IPv4
		/// frames are decoded.
		/// </summary>
		private string GetEtherTypeName(byte[] type)
		{
			string result;
			if (type[0] == 8 && type[1] == 0)
			{
				result = null;
			}
			else
			{
				if (type[0] == 8 && type[1] == 6)
				{
					result = "(0x0806)Address Resolution Protocol (ARP)";
				}
				else
				{
					if (type[0] == 8 && type[1] == 66)
					{
						result = "(0x0842)Wake-on-LAN";
					}
					else
					{
						if (type[0] == 34 && type[1] == 243)
						{
							result = "(0x22F3)IETF TRILL Protocol";
						}
						else
						{
							if (type[0] == 96 && type[1] == 3)
							{
								result = "(0x6003)DECnet Phase IV";
							}
							else
							{
								if (type[0] == 128 && type[1] == 53)
								{
									result = "(0x8035)Reverse Address Resolution Protocol";
								}
								else
								{
									if (type[0] == 128 && type[1] == 155)
									{
										result = "(0x809B)AppleTalk (Ethertalk)";
									}
									else
									{
										if (type[0] == 128 && type[1] == 243)
										{
											result = "(0x80F3)AppleTalk Address Resolution Protocol (AARP)";
										}
										else
										{
											if (type[0] == 129 && type[1] == 0)
											{
												result = "(0x8100)VLAN-tagged frame (IEEE 802.1Q) and Shortest Path Bridging IEEE 802.1aq";
											}
											else
											{
												if (type[0] == 129 && type[1] == 55)
												{
													result = "(0x8137)IPX";
												}
												else
												{
													if (type[0] == 130 && type[1] == 4)
													{
														result = "(0x8204)QNX Qnet";
													}
													else
													{
														if (type[0] == 134 && type[1] == 221)
														{
															result = "(0x86DD)Internet Protocol Version 6 (IPv6)";
														}
														else
														{
															if (type[0] == 136 && type[1] == 8)
															{
																result = "(0x8808)Ethernet flow control";
															}
															else
															{
																if (type[0] == 136 && type[1] == 25)
																{
																	result = "(0x8819)CobraNet";
																}
																else
																{
																	if (type[0] == 136 && type[1] == 71)
																	{
																		result = "(0x8847)MPLS unicast";
																	}
																	else
																	{
																		if (type[0] == 136 && type[1] == 72)
																		{
																			result = "(0x8848)MPLS multicast";
																		}
																		else
																		{
																			if (type[0] == 136 && type[1] == 99)
																			{
																				result = "(0x8863)PPPoE Discovery Stage";
																			}
																			else
																			{
																				if (type[0] == 136 && type[1] == 100)
																				{
																					result = "(0x8864)PPPoE Session Stage";
																				}
																				else
																				{
																					if (type[0] == 136 && type[1] == 112)
																					{
																						result = "(0x8870)Jumbo Frames (proposed)";
																					}
																					else
																					{
																						if (type[0] == 136 && type[1] == 123)
																						{
																							result = "(0x887B)HomePlug 1.0 MME";
																						}
																						else
																						{
																							if (type[0] == 136 && type[1] == 142)
																							{
																								result = "(0x888E)EAP over LAN (IEEE 802.1X)";
																							}
																							else
																							{
																								if (type[0] == 136 && type[1] == 146)
																								{
																									result = "(0x8892)PROFINET Protocol";
																								}
																								else
																								{
																									if (type[0] == 136 && type[1] == 154)
																									{
																										result = "(0x889A)HyperSCSI (SCSI over Ethernet)";
																									}
																									else
																									{
																										if (type[0] == 136 && type[1] == 162)
																										{
																											result = "(0x88A2)ATA over Ethernet";
																										}
																										else
																										{
																											if (type[0] == 136 && type[1] == 164)
																											{
																												result = "(0x88A4)EtherCAT Protocol";
																											}
																											else
																											{
																												if (type[0] == 136 && type[1] == 168)
																												{
																													result = "(0x88A8)Provider Bridging (IEEE 802.1ad) & Shortest Path Bridging IEEE 802.1aq";
																												}
																												else
																												{
																													if (type[0] == 136 && type[1] == 171)
																													{
																														result = "(0x88AB)Ethernet Powerlink";
																													}
																													else
																													{
																														if (type[0] == 136 && type[1] == 204)
																														{
																															result = "(0x88CC)Link Layer Discovery Protocol (LLDP)";
																														}
																														else
																														{
																															if (type[0] == 136 && type[1] == 205)
																															{
																																result = "(0x88CD)SERCOS III";
																															}
																															else
																															{
																																if (type[0] == 136 && type[1] == 225)
																																{
																																	result = "(0x88E1)HomePlug AV MME";
																																}
																																else
																																{
																																	if (type[0] == 136 && type[1] == 227)
																																	{
																																		result = "(0x88E3)Media Redundancy Protocol (IEC62439-2)";
																																	}
																																	else
																																	{
																																		if (type[0] == 136 && type[1] == 229)
																																		{
																																			result = "(0x88E5)MAC security (IEEE 802.1AE)";
																																		}
																																		else
																																		{
																																			if (type[0] == 136 && type[1] == 231)
																																			{
																																				result = "(0x88E7)Provider Backbone Bridges (PBB) (IEEE 802.1ah)";
																																			}
																																			else
																																			{
																																				if (type[0] == 136 && type[1] == 247)
																																				{
																																					result = "(0x88F7)Precision Time Protocol (PTP) over Ethernet (IEEE 1588)";
																																				}
																																				else
																																				{
																																					if (type[0] == 136 && type[1] == 251)
																																					{
																																						result = "(0x88FB)Parallel Redundancy Protocol (PRP)";
																																					}
																																					else
																																					{
																																						if (type[0] == 137 && type[1] == 2)
																																						{
																																							result = "(0x8902)IEEE 802.1ag Connectivity Fault Management (CFM) Protocol / ITU-T Recommendation Y.1731 (OAM)";
																																						}
																																						else
																																						{
																																							if (type[0] == 137 && type[1] == 6)
																																							{
																																								result = "(0x8906)Fibre Channel over Ethernet (FCoE)";
																																							}
																																							else
																																							{
																																								if (type[0] == 137 && type[1] == 20)
																																								{
																																									result = "(0x8914)FCoE Initialization Protocol";
																																								}
																																								else
																																								{
																																									if (type[0] == 137 && type[1] == 21)
																																									{
																																										result = "(0x8915)RDMA over Converged Ethernet (RoCE)";
																																									}
																																									else
																																									{
																																										if (type[0] == 137 && type[1] == 29)
																																										{
																																											result = "(0x891D)TTEthernet Protocol Control Frame (TTE)";
																																										}
																																										else
																																										{
																																											if (type[0] == 137 && type[1] == 47)
																																											{
																																												result = "(0x892F)High-availability Seamless Redundancy (HSR)";
																																											}
																																											else
																																											{
																																												if (type[0] == 144 && type[1] == 0)
																																												{
																																													result = "(0x9000)Ethernet Configuration Testing Protocol";
																																												}
																																												else
																																												{
																																													result = "(0x" + BitConverter.ToString(type).Replace("-", string.Empty) + ")Unknown";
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
			return result;
		}

		protected override SocketType sW()
		{
			return SocketType.Raw;
		}

		protected override ProtocolType sp()
		{
			return ProtocolType.IP;
		}

		protected override bool sk()
		{
			return true;
		}

		/// <summary>
		/// K runs first, so a rejected receive-all mode throws before the broadcast option is set.
		/// Exceptions from w(this.H()) are ignored.
		/// </summary>
		protected override void sY()
		{
			K(receiveAllMode);
			ipSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
			try
			{
				w(this.H());
			}
			catch
			{
			}
		}

		/// <summary>
		/// address and port are not used; the addresses and ports passed to the listener come from
		/// the packet bytes.
		/// </summary>
		public override void cW(byte[] data, string address, int port)
		{
			packetData = data;
			ProcessPacket();
			packetData = ComponentCore.gfr;
		}

		/// <summary>
		/// The two bytes go into the high half of a 4-byte buffer, so that NetworkToHostOrder
		/// yields them big-endian. Example: 0x01 0xBB gives 443.
		/// </summary>
		private int ReadUInt16(int position)
		{
			if (position + 2 > packetData.Length)
			{
				throw new CodedException(650, "Can't read packet.");
			}
			byte[] buffer = new byte[4];
			Array.Copy(packetData, position, buffer, 2, 2);
			return IPAddress.NetworkToHostOrder(BitConverter.ToInt32(buffer, 0));
		}

		/// <summary>
		/// Checks that four bytes are present, then returns the text form of an IPAddress built
		/// from TextByteUtil.S's result.
		/// </summary>
		private string ReadAddress(int position)
		{
			if (position + 4 > packetData.Length)
			{
				throw new CodedException(650, "Can't read packet.");
			}
			return new IPAddress(TextByteUtil.S(packetData, position, 4)).ToString();
		}

		private void ReportItem(string item)
		{
			if (base.j != null && gga == null)
			{
				base.j.i(item);
			}
		}

		/// <summary>
		/// Does nothing without a listener or while gga is set. A packet that is not version 4 is
		/// ignored silently, and a truncated header or inconsistent lengths throw 650.
		/// </summary>
		private void ProcessPacket()
		{
			if (base.j != null && gga == null)
			{
				int i = 0;
				if (packetData == null || packetData.Length < 20)
				{
					throw new CodedException(650, "Can't read packet.");
				}
				int version = (int)((packetData[i] >> 4 & 15));
				if (version == 4)
				{
					// The low nibble counts 32-bit words. Example: a first byte of 0x45 gives
					// version 4 and a header length of 5 * 4 = 20.
					int headerLength = (int)((packetData[i++] & 15) * 4);
					if (headerLength < 20 || headerLength > packetData.Length)
					{
						throw new CodedException(650, "Can't read packet.");
					}
					int typeOfService = (int)packetData[i++];
					int totalLength = (int)(packetData[i++] << 8 | packetData[i++]);
					if (totalLength < headerLength || totalLength > packetData.Length)
					{
						throw new CodedException(650, "Can't read packet.");
					}
					int identification = (int)(packetData[i++] << 8 | packetData[i++]);
					// Flags are the top three bits of byte 6; i is not advanced here, because the
					// next line reads bytes 6 and 7 again and keeps only their low 13 bits (mask
					// 8191) as the fragment offset.
					int flags = (int)(packetData[i] >> 5);
					int fragmentOffset = (int)(packetData[i++] << 8 | packetData[i++]) & 8191;
					int timeToLive = (int)packetData[i++];
					int protocol = (int)packetData[i++];
					int checksum = (int)(packetData[i++] << 8 | packetData[i++]);
					string sourceAddress = ReadAddress(i);
					string destinationAddress = ReadAddress(i + 4);
					i = headerLength;
					int sourcePort = 0;
					int destinationPort = 0;
					// Only TCP (6) and UDP (17) get ports, taken from the first four bytes after
					// the IP header; for other protocols both ports stay 0.
					if (protocol == 6 || protocol == 17)
					{
						if (headerLength + 4 > packetData.Length)
						{
							throw new CodedException(650, "Can't read packet.");
						}
						sourcePort = (int)(packetData[i++] << 8 | packetData[i++]);
						destinationPort = (int)(packetData[i++] << 8 | packetData[i++]);
					}
					// The payload runs from the end of the header to totalLength, so any padding
					// after totalLength is dropped. Example: totalLength 60 with a 20-byte header
					// gives 40 bytes, which still begin with the TCP or UDP header.
					byte[] payload = new byte[totalLength - headerLength];
					Array.Copy(packetData, headerLength, payload, 0, payload.Length);
					base.j.t(sourceAddress, sourcePort, destinationAddress, destinationPort, version, typeOfService, identification, flags, fragmentOffset, timeToLive, checksum, protocol, payload);
				}
			}
		}

		/// <summary>
		/// Unlike ProcessPacket, this does not check gga, so errors reach the listener whenever one
		/// is set.
		/// </summary>
		public override void YI(int code, string description)
		{
			if (base.j != null)
			{
				base.j.f(code, description);
			}
		}

		/// <summary>
		/// Sets control.Name only when the two chars XOR to 39. Example: 'A' (65) and 'f' (102)
		/// give 65 ^ 102 = 39. A name that is not a string throws InvalidCastException at the cast.
		/// </summary>
		internal static void H<T0, T1>(T0 control, T1 name, char first, char second) where T0 : Control where T1 : class
		{
			if ((first ^ second) - 39 == 0)
			{
				control.Name = (string)(object)name;
			}
		}
	}
}
