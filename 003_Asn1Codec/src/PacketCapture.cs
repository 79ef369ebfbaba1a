/*
 * Captures IPv4 traffic either live from a raw IP socket or from a capture file, and hands each
 * datagram's parsed header fields and payload to an IChunkSink owner. Live datagrams arrive
 * through OnDataReceived. File bytes flow from ReadPcapFile into pendingData and through the
 * ProcessPcapData state machine, which strips a 14-byte Ethernet header before parsing. Both paths
 * set the shared packet field, call ParsePacket, then reset packet to SessionBase.v, so
 * ParsePacket reads whatever packet currently holds. Non-IPv4 frames in a file are reported with
 * code 652 instead of being parsed, and the receive-all mode is kept under the aqf lock and pushed
 * to the socket with IOControl whenever a socket exists.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// The UdpControl base supplies the socket, the owner, the aqf lock and the aqc field that
	/// ParsePacket and ReportItem test. This class overrides the socket type and protocol so the
	/// base opens a raw IP socket.
	/// </summary>
	internal sealed class PacketCapture : UdpControl
	{
		private const int ErrReadPacket = 650;

		private const int ErrInvalidMagic = 651;

		private const int ErrInvalidIpPacket = 652;

		private const uint IocIn = 2147483648u;

		private const uint IocVendor = 402653184u;

		/// <summary>
		/// SioRcvAll, read as unsigned, equals the signed control code -1744830463 that
		/// SetReceiveAllMode passes to IOControl.
		/// </summary>
		private const uint SioRcvAll = 2550136833u;

		private const uint IocOut = 1073741824u;

		private const uint IocWs2 = 134217728u;

		private const uint SioAddressListQuery = 1207959574u;

		private const int RcvAllOff = 0;

		private const int RcvAllOn = 1;

		private const int RcvAllSocketLevelOnly = 2;

		private const int RcvAllIpLevel = 3;

		public const int ModeDefault = 0;

		public const int ModeSingle = 1;

		public const int ModeMulti = 2;

		/// <summary>
		/// GlobalHeaderLength and RecordHeaderLength match the 24 and 16 literals that
		/// ProcessPcapData uses for the file header and for each record header.
		/// </summary>
		public const int GlobalHeaderLength = 24;

		public const int RecordHeaderLength = 16;

		/// <summary>
		/// Holds the IP datagram that ParsePacket reads. It is set just before each parse and put
		/// back to SessionBase.v after a parse that returns normally; an exception from ParsePacket
		/// leaves the datagram in place.
		/// </summary>
		private byte[] packet;

		/// <summary>
		/// Mode value for the socket's receive-all control. IsFlagSet reads it under the aqf lock
		/// and SetReceiveAllMode writes it under the same lock; the constructor and ResetState set
		/// it to 1.
		/// </summary>
		private int receiveAllMode;

		/// <summary>
		/// Stage of the file parser: 0 expects the 24-byte file header, 1 a 16-byte record header,
		/// and 2 a record body. It survives between ProcessPcapData calls, so a record split across
		/// reads resumes at the right stage.
		/// </summary>
		private int parseState;

		/// <summary>
		/// File bytes read but not yet consumed. Each ReadPcapFile call creates it anew, and
		/// ResetState clears it.
		/// </summary>
		private ByteBuffer3 pendingData;

		/// <summary>
		/// The ame member holds the current record's body length, and X holds the byte-order reader
		/// picked from the file header's first four bytes.
		/// </summary>
		private ChunkTypes.m recordState;

		/// <summary>
		/// The owner is set only when sink implements IChunkSink. Any other sink leaves it null,
		/// and then ParsePacket, ReportItem and ReportMessage deliver nothing.
		/// </summary>
		public PacketCapture(object sink, object parent) : base(parent)
		{
			this.recordState = new ChunkTypes.m();
			this.packet = SessionBase.v;
			this.receiveAllMode = 1;
			base.owner = null;
			bool flag = !(sink is IChunkSink);
			if (!flag)
			{
				base.owner = (IChunkSink)sink;
			}
			this.ResetState();
		}

		/// <summary>
		/// Restores the start state: a 1000 timeout, receive-all mode 1, and the parser at stage 0
		/// with no reader and no pending bytes. SetReceiveAllMode is not called here, so an already
		/// open socket is not reconfigured by this reset.
		/// </summary>
		private void ResetState()
		{
			this.packet = SessionBase.v;
			this.receiveAllMode = 1;
			this.SetTimeout(1000);
			this.recordState.ame = 0;
			this.parseState = 0;
			this.recordState.X = null;
			this.pendingData = null;
		}

		public override void Reset()
		{
			this.ResetState();
		}

		/// <summary>
		/// Handles only the ReceiveAllMode setting. When setting.t() is true it returns the current
		/// mode as text; otherwise it applies setting.C() as the new mode and returns an empty
		/// string. Any other setting name goes to the base class.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader setting)
		{
			bool flag = !setting.X("ReceiveAllMode");
			string result;
			if (!flag)
			{
				flag = !setting.t();
				if (!flag)
				{
					result = NumberBlock.ToStringValue<object, object>("", this.IsFlagSet(), 658, 727);
				}
				else
				{
					this.SetReceiveAllMode(setting.C());
					result = "";
				}
			}
			else
			{
				result = base.ApplySetting(setting);
			}
			return result as string;
		}

		internal byte[] GetPacketBuffer()
		{
			byte[] value = this.packet;
			return value;
		}

		/// <summary>
		/// Reads under the same aqf lock that SetReceiveAllMode holds, so a read waits until any
		/// IOControl call in progress has finished.
		/// </summary>
		internal int IsFlagSet()
		{
			int value;
			lock (this.aqf)
			{
				value = this.receiveAllMode;
			}
			return value;
		}

		/// <summary>
		/// With no socket yet, the mode is only stored, and ApplySocketOptions applies it later.
		/// With a socket, yi.O encodes the mode and IOControl sends it. The field changes only if
		/// that call returns; any exception becomes an OpmlException with code 202 and leaves the
		/// previous mode stored.
		/// </summary>
		internal void SetReceiveAllMode(int mode)
		{
			lock (this.aqf)
			{
				try
				{
					bool flag = base.socket != null;
					if (flag)
					{
						byte[] optionValue = (byte[])yi.O(mode, 965, 'Ϻ');
						int ioControl = base.socket.IOControl(-1744830463, optionValue, SessionBase.v);
					}
					this.receiveAllMode = mode;
				}
				catch (Exception ex)
				{
					throw new OpmlException(202, "Could not set ReceiveAllMode: " + OpmlException.GetErrorText(ex));
				}
			}
		}

		/// <summary>
		/// Each element of the ArrayList that ze.W returns for the current useIPv6 setting is
		/// converted with ToString and passed to ReportItem in list order. Nothing is reported when
		/// the owner is null or aqc is set.
		/// </summary>
		public void ProcessCapturedPackets()
		{
			ArrayList items = (ArrayList)ze.W(base.useIPv6);
			for (int index = 0; index < items.Count; index++)
			{
				this.ReportItem(items[index].ToString());
			}
			((SessionBase)this).IsFlagSet();
		}

		/// <summary>
		/// Reads the file in chunks of up to 10000 bytes, appends each chunk to a fresh pendingData
		/// and runs ProcessPcapData after every chunk, so records that straddle a chunk boundary
		/// are finished on a later pass. This method leaves parseState as it is; only ResetState or
		/// the constructor returns it to stage 0.
		/// </summary>
		public void ReadPcapFile(string path)
		{
			Stream stream = null;
			try
			{
				stream = new InputStreamAdapter((Stream)new FileStreamReader(path));
				this.pendingData = new ByteBuffer3();
				byte[] array = new byte[10000];
				checked
				{
					int read;
					while ((read = stream.Read(array, 0, array.Length)) > 0)
					{
						this.pendingData.j(array, 0, read);
						this.ProcessPcapData(this.pendingData);
					}
				}
			}
			catch (IOException ex)
			{
				// Only an IOException is wrapped, with the path in the message. An OpmlException
				// from ProcessPcapData, such as a bad magic number, passes through unchanged.
				throw new OpmlException(ex, SessionBase.t, "Failed to read pcap file \"" + path + "\": " + OpmlException.GetErrorText(ex));
			}
			finally
			{
				// The stream is closed even when reading fails. An IOException from Close is
				// swallowed so it cannot replace the original error.
				bool flag = stream == null;
				if (!flag)
				{
					try
					{
						stream.Close();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Walks the buffered bytes from offset 0 through the stages in parseState and returns when
		/// a stage needs more bytes than remain. For example, with the 24-byte file header and a
		/// record header whose captured length is 60, the record header is read at 24–40 and the
		/// body spans 40–100. The IP datagram handed to ParsePacket is then bytes 54–100, which is
		/// 46 bytes after the 14-byte Ethernet header.
		/// </summary>
		private void ProcessPcapData(ByteBuffer3 data)
		{
			int offset = 0;
			int remaining = data.j();
			checked
			{
				while (true)
				{
					switch (this.parseState)
					{
					case 0:
					{
						bool flag;
						if (remaining >= 24)
						{
							// The first four bytes are compared with one sequence and with its
							// reverse. The match picks the BigEndianBuffer or the ByteBuffer
							// reader that decodes every later record header; if neither matches,
							// error 651 is thrown with the bytes in hex.
							Array array = data.d(offset, offset + 4);
							flag = !ByteBuffer3.j((byte[])array, new byte[]
							{
								212,
								195,
								178,
								161
							});
							if (!flag)
							{
								PacketCapture capture = this;
								BigEndianBuffer typedBuffer = new BigEndianBuffer();
								capture.recordState.X = typedBuffer;
							}
							else
							{
								flag = !ByteBuffer3.j((byte[])array, new byte[]
								{
									161,
									178,
									195,
									212
								});
								if (!flag)
								{
									PacketCapture capture2 = this;
									ByteBuffer buffer = new ByteBuffer();
									capture2.recordState.X = buffer;
								}
								else
								{
									throw new OpmlException(651, "Invalid magic number : 0x" + PgpOptionsHost.m((byte[])array, 'ϼ', 'ρ').Replace("-", string.Empty) + " find in Pcap data.");
								}
							}
							// Only the first four of the 24 header bytes are inspected; the rest
							// are skipped.
							offset += 24;
							remaining -= 24;
							this.parseState = 1;
						}
						else
						{
							// Stage 0 returns without touching pendingData. Offset is still 0
							// here, so every buffered byte stays for the next call.
							return;
						}
						break;
					}
					case 1:
						if (remaining >= 16)
						{
							// The record header is 16 bytes. The captured length read at offset 8
							// becomes the length of the record body that follows.
							this.recordState.X.X(data.d(offset, offset + 16));
							this.recordState.X.r(8);
							this.recordState.ame = this.recordState.X.BB();
							offset += 16;
							remaining -= 16;
							this.parseState = 2;
						}
						else
						{
							// On a short record header the unconsumed tail is passed to
							// pendingData.Y before returning. The next call restarts its offset at
							// 0 in stage 1.
							this.pendingData.Y(data.d(offset, offset + remaining));
							return;
						}
						break;
					case 2:
					{
						bool flag;
						// A whole body must be buffered before it is examined. Bytes 12–13 of the
						// body are read as the frame-type field.
						if (remaining >= this.recordState.ame)
						{
							Array array = data.d(offset + 12, offset + 14);
							string description = this.DescribeEtherType((byte[])array);
							// DescribeEtherType returns null only for 08 00, the one type that is
							// parsed as IP. Any other type is reported, and the record is skipped.
							flag = description == null;
							if (!flag)
							{
								// A two-byte value up to 1500 is handled as a length field, and
								// bytes 14–15 then choose among three 802.3/802.2 messages. A
								// larger value is reported with its description. Either way error
								// 652 goes to the owner, and parsing continues with the next
								// record.
								flag = PemEncodingHelper.ReadLittleEndianUnsigned((byte[])array, 0, 2) > 1500L;
								if (!flag)
								{
									Array left = data.d(offset + 14, offset + 16);
									flag = !ByteBuffer3.j((byte[])left, new byte[]
									{
										255,
										255
									});
									if (!flag)
									{
										this.ReportMessage(ErrInvalidIpPacket, "Invalid IP packet: Novell raw IEEE 802.3.");
									}
									else
									{
										flag = !ByteBuffer3.j((byte[])left, new byte[]
										{
											170,
											170
										});
										if (!flag)
										{
											this.ReportMessage(ErrInvalidIpPacket, "Invalid IP packet: IEEE 802.2 SNAP.");
										}
										else
										{
											this.ReportMessage(ErrInvalidIpPacket, "Invalid IP packet: IEEE 802.2 LLC.");
										}
									}
								}
								else
								{
									this.ReportMessage(ErrInvalidIpPacket, "Invalid IP packet: " + description + ".");
								}
							}
							else
							{
								// The 14-byte Ethernet header is dropped, and the slice ends at
								// the record's captured length. ParsePacket later limits itself to
								// the IP total length, so trailing bytes in the slice are ignored.
								this.packet = data.d(offset + 14, offset + this.recordState.ame);
								this.ParsePacket();
								this.packet = SessionBase.v;
							}
							// Offset advances by the body length whether the frame was parsed or
							// only reported, so an unsupported frame does not stop the file.
							offset += (int)this.recordState.ame;
							remaining -= (int)this.recordState.ame;
							this.parseState = 1;
						}
						else
						{
							this.pendingData.Y(data.d(offset, offset + remaining));
							return;
						}
						break;
					}
					}
				}
			}
		}

		/// <summary>
		/// Maps the two type bytes to a label by comparing them pair by pair. It returns null only
		/// for 08 00 and a table label for each listed pair. For any other pair it returns "(0x"
		/// plus the text from PgpOptionsHost.m with dashes removed, followed by ")Unknown".
		/// </summary>
		private string DescribeEtherType(byte[] bytes)
		{
			checked
			{
				bool flag = bytes[0] == 8 && bytes[1] == 0;
				string result;
				if (flag)
				{
					result = null;
				}
				else
				{
					flag = (bytes[0] == 8 && bytes[1] == 6);
					if (flag)
					{
						result = "(0x0806)Address Resolution Protocol (ARP)";
					}
					else
					{
						flag = (bytes[0] == 8 && bytes[1] == 66);
						if (flag)
						{
							result = "(0x0842)Wake-on-LAN";
						}
						else
						{
							flag = (bytes[0] == 34 && bytes[1] == 243);
							if (flag)
							{
								result = "(0x22F3)IETF TRILL Protocol";
							}
							else
							{
								flag = (bytes[0] == 96 && bytes[1] == 3);
								if (flag)
								{
									result = "(0x6003)DECnet Phase IV";
								}
								else
								{
									flag = (bytes[0] == 128 && bytes[1] == 53);
									if (flag)
									{
										result = "(0x8035)Reverse Address Resolution Protocol";
									}
									else
									{
										flag = (bytes[0] == 128 && bytes[1] == 155);
										if (flag)
										{
											result = "(0x809B)AppleTalk (Ethertalk)";
										}
										else
										{
											flag = (bytes[0] == 128 && bytes[1] == 243);
											if (flag)
											{
												result = "(0x80F3)AppleTalk Address Resolution Protocol (AARP)";
											}
											else
											{
												flag = (bytes[0] == 129 && bytes[1] == 0);
												if (flag)
												{
													result = "(0x8100)VLAN-tagged frame (IEEE 802.1Q) and Shortest Path Bridging IEEE 802.1aq";
												}
												else
												{
													flag = (bytes[0] == 129 && bytes[1] == 55);
													if (flag)
													{
														result = "(0x8137)IPX";
													}
													else
													{
														flag = (bytes[0] == 130 && bytes[1] == 4);
														if (flag)
														{
															result = "(0x8204)QNX Qnet";
														}
														else
														{
															flag = (bytes[0] == 134 && bytes[1] == 221);
															if (flag)
															{
																result = "(0x86DD)Internet Protocol Version 6 (IPv6)";
															}
															else
															{
																flag = (bytes[0] == 136 && bytes[1] == 8);
																if (flag)
																{
																	result = "(0x8808)Ethernet flow control";
																}
																else
																{
																	flag = (bytes[0] == 136 && bytes[1] == 25);
																	if (flag)
																	{
																		result = "(0x8819)CobraNet";
																	}
																	else
																	{
																		flag = (bytes[0] == 136 && bytes[1] == 71);
																		if (flag)
																		{
																			result = "(0x8847)MPLS unicast";
																		}
																		else
																		{
																			flag = (bytes[0] == 136 && bytes[1] == 72);
																			if (flag)
																			{
																				result = "(0x8848)MPLS multicast";
																			}
																			else
																			{
																				flag = (bytes[0] == 136 && bytes[1] == 99);
																				if (flag)
																				{
																					result = "(0x8863)PPPoE Discovery Stage";
																				}
																				else
																				{
																					flag = (bytes[0] == 136 && bytes[1] == 100);
																					if (flag)
																					{
																						result = "(0x8864)PPPoE Session Stage";
																					}
																					else
																					{
																						flag = (bytes[0] == 136 && bytes[1] == 112);
																						if (flag)
																						{
																							result = "(0x8870)Jumbo Frames (proposed)";
																						}
																						else
																						{
																							flag = (bytes[0] == 136 && bytes[1] == 123);
																							if (flag)
																							{
																								result = "(0x887B)HomePlug 1.0 MME";
																							}
																							else
																							{
																								flag = (bytes[0] == 136 && bytes[1] == 142);
																								if (flag)
																								{
																									result = "(0x888E)EAP over LAN (IEEE 802.1X)";
																								}
																								else
																								{
																									flag = (bytes[0] == 136 && bytes[1] == 146);
																									if (flag)
																									{
																										result = "(0x8892)PROFINET Protocol";
																									}
																									else
																									{
																										flag = (bytes[0] == 136 && bytes[1] == 154);
																										if (flag)
																										{
																											result = "(0x889A)HyperSCSI (SCSI over Ethernet)";
																										}
																										else
																										{
																											flag = (bytes[0] == 136 && bytes[1] == 162);
																											if (flag)
																											{
																												result = "(0x88A2)ATA over Ethernet";
																											}
																											else
																											{
																												flag = (bytes[0] == 136 && bytes[1] == 164);
																												if (flag)
																												{
																													result = "(0x88A4)EtherCAT Protocol";
																												}
																												else
																												{
																													flag = (bytes[0] == 136 && bytes[1] == 168);
																													if (flag)
																													{
																														result = "(0x88A8)Provider Bridging (IEEE 802.1ad) & Shortest Path Bridging IEEE 802.1aq";
																													}
																													else
																													{
																														flag = (bytes[0] == 136 && bytes[1] == 171);
																														if (flag)
																														{
																															result = "(0x88AB)Ethernet Powerlink";
																														}
																														else
																														{
																															flag = (bytes[0] == 136 && bytes[1] == 204);
																															if (flag)
																															{
																																result = "(0x88CC)Link Layer Discovery Protocol (LLDP)";
																															}
																															else
																															{
																																flag = (bytes[0] == 136 && bytes[1] == 205);
																																if (flag)
																																{
																																	result = "(0x88CD)SERCOS III";
																																}
																																else
																																{
																																	flag = (bytes[0] == 136 && bytes[1] == 225);
																																	if (flag)
																																	{
																																		result = "(0x88E1)HomePlug AV MME";
																																	}
																																	else
																																	{
																																		flag = (bytes[0] == 136 && bytes[1] == 227);
																																		if (flag)
																																		{
																																			result = "(0x88E3)Media Redundancy Protocol (IEC62439-2)";
																																		}
																																		else
																																		{
																																			flag = (bytes[0] == 136 && bytes[1] == 229);
																																			if (flag)
																																			{
																																				result = "(0x88E5)MAC security (IEEE 802.1AE)";
																																			}
																																			else
																																			{
																																				flag = (bytes[0] == 136 && bytes[1] == 231);
																																				if (flag)
																																				{
																																					result = "(0x88E7)Provider Backbone Bridges (PBB) (IEEE 802.1ah)";
																																				}
																																				else
																																				{
																																					flag = (bytes[0] == 136 && bytes[1] == 247);
																																					if (flag)
																																					{
																																						result = "(0x88F7)Precision Time Protocol (PTP) over Ethernet (IEEE 1588)";
																																					}
																																					else
																																					{
																																						flag = (bytes[0] == 136 && bytes[1] == 251);
																																						if (flag)
																																						{
																																							result = "(0x88FB)Parallel Redundancy Protocol (PRP)";
																																						}
																																						else
																																						{
																																							flag = (bytes[0] == 137 && bytes[1] == 2);
																																							if (flag)
																																							{
																																								result = "(0x8902)IEEE 802.1ag Connectivity Fault Management (CFM) Protocol / ITU-T Recommendation Y.1731 (OAM)";
																																							}
																																							else
																																							{
																																								flag = (bytes[0] == 137 && bytes[1] == 6);
																																								if (flag)
																																								{
																																									result = "(0x8906)Fibre Channel over Ethernet (FCoE)";
																																								}
																																								else
																																								{
																																									flag = (bytes[0] == 137 && bytes[1] == 20);
																																									if (flag)
																																									{
																																										result = "(0x8914)FCoE Initialization Protocol";
																																									}
																																									else
																																									{
																																										flag = (bytes[0] == 137 && bytes[1] == 21);
																																										if (flag)
																																										{
																																											result = "(0x8915)RDMA over Converged Ethernet (RoCE)";
																																										}
																																										else
																																										{
																																											flag = (bytes[0] == 137 && bytes[1] == 29);
																																											if (flag)
																																											{
																																												result = "(0x891D)TTEthernet Protocol Control Frame (TTE)";
																																											}
																																											else
																																											{
																																												flag = (bytes[0] == 137 && bytes[1] == 47);
																																												if (flag)
																																												{
																																													result = "(0x892F)High-availability Seamless Redundancy (HSR)";
																																												}
																																												else
																																												{
																																													flag = (bytes[0] == 144 && bytes[1] == 0);
																																													if (flag)
																																													{
																																														result = "(0x9000)Ethernet Configuration Testing Protocol";
																																													}
																																													else
																																													{
																																														result = "(0x" + PgpOptionsHost.m(bytes, 'Ș', 'ȥ').Replace("-", string.Empty) + ")Unknown";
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
				return result as string;
			}
		}

		/// <summary>
		/// Together with GetProtocolType and ShouldUseLinkLocal, this makes the base open a raw IP
		/// socket. OnDataReceived therefore hands data to ParsePacket from byte 0, with no Ethernet
		/// header to skip.
		/// </summary>
		protected override SocketType GetSocketType()
		{
			SocketType value = SocketType.Raw;
			return value;
		}

		protected override ProtocolType GetProtocolType()
		{
			ProtocolType value = ProtocolType.IP;
			return value;
		}

		protected override bool ShouldUseLinkLocal()
		{
			bool value = true;
			return value;
		}

		/// <summary>
		/// Pushes the stored receive-all mode to the newly opened socket, because SetReceiveAllMode
		/// only stores the mode while no socket exists, then enables broadcast. The receive buffer
		/// size comes from ReadOutputBytes; a failure there is ignored, so capture continues with
		/// the buffer size unchanged.
		/// </summary>
		protected override void ApplySocketOptions()
		{
			this.SetReceiveAllMode(this.receiveAllMode);
			base.socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
			try
			{
				this.SetInBufferSize(this.ReadOutputBytes());
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Each datagram is parsed as a whole, starting at its IP header. ParsePacket takes
		/// addresses and ports from the datagram bytes, not from host and port.
		/// </summary>
		public override void OnDataReceived(byte[] data, string host, int port)
		{
			this.packet = data;
			this.ParsePacket();
			this.packet = SessionBase.v;
		}

		/// <summary>
		/// Reads a big-endian 16-bit value. The two bytes go into the last two slots of a zeroed
		/// four-byte array, and NetworkToHostOrder of the resulting Int32 yields them as an
		/// unsigned value on either host byte order. For bytes 01 BB the result is 443. Throws 650
		/// when the two bytes run past the packet.
		/// </summary>
		private int ReadUInt16(int offset)
		{
			checked
			{
				bool flag = offset + 2 > this.packet.Length;
				if (flag)
				{
					throw new OpmlException(650, "Can't read packet.");
				}
				Array array = new byte[4];
				Array.Copy(this.packet, offset, array, 2, 2);
				return IPAddress.NetworkToHostOrder(BitConverter.ToInt32((byte[])array, 0));
			}
		}

		/// <summary>
		/// Turns four packet bytes into dotted text through IPAddress, after checking that all four
		/// lie inside the packet; error 650 is thrown otherwise.
		/// </summary>
		private string ReadAddress(int offset)
		{
			checked
			{
				bool flag = offset + 4 > this.packet.Length;
				if (flag)
				{
					throw new OpmlException(650, "Can't read packet.");
				}
				IPAddress ipaddress = new IPAddress(PemEncodingHelper.CopySegment(this.packet, offset, 4));
				return ipaddress.ToString();
			}
		}

		/// <summary>
		/// Nothing is forwarded when there is no owner or when aqc is non-null; ParsePacket uses
		/// the same guard.
		/// </summary>
		private void ReportItem(string item)
		{
			bool flag = base.owner == null || this.aqc != null;
			if (!flag)
			{
				base.owner.V(item);
			}
		}

		/// <summary>
		/// Only version 4 datagrams produce output; any other version, a missing owner or a
		/// non-null aqc returns silently. For a datagram starting 45 with total length 60, the
		/// header is 5 × 4 = 20 bytes, and the owner receives a 40-byte payload starting at byte
		/// 20.
		/// </summary>
		private void ParsePacket()
		{
			checked
			{
				bool flag = base.owner == null || this.aqc != null;
				if (!flag)
				{
					int offset = 0;
					// An empty packet gets version 0 and is ignored rather than throwing.
					int version = (this.packet.Length > 0) ? ((int)this.packet[offset] >> 4 & 15) : 0;
					flag = (version != 4);
					if (!flag)
					{
						flag = this.packet.Length < 20;
						if (flag)
						{
							throw new OpmlException(650, "Can't read packet.");
						}
						// The low nibble counts 32-bit words, hence × 4. The fixed fields after it
						// are read in order, which advances offset to 12.
						int headerLength = ((int)this.packet[offset++] & 15) * 4;
						int typeOfService = (int)this.packet[offset++];
						int totalLength = ((int)this.packet[offset++] << 8 | (int)this.packet[offset++]);
						int identification = ((int)this.packet[offset++] << 8 | (int)this.packet[offset++]);
						// The top three bits of byte 6 are the flags. Masking the 16-bit value
						// with 8191 keeps the low 13 bits as the fragment offset.
						int fragmentFlags = (int)this.packet[offset] >> 5;
						int fragmentOffset = ((int)this.packet[offset++] << 8 | (int)this.packet[offset++]) & 8191;
						int timeToLive = (int)this.packet[offset++];
						int protocol = (int)this.packet[offset++];
						int checksum = (int)this.packet[offset++] << 8 | (int)this.packet[offset++];
						// Rejects a header shorter than 20 bytes and a total length outside
						// [headerLength, packet length], so the payload copy below stays inside
						// the array.
						flag = (headerLength < 20 || totalLength < headerLength || totalLength > this.packet.Length);
						if (flag)
						{
							throw new OpmlException(650, "Can't read packet.");
						}
						// Offset is 12 here, so the addresses come from bytes 12–15 and 16–19.
						string source = this.ReadAddress(offset);
						string destination = this.ReadAddress(offset + 4);
						offset = headerLength;
						int sourcePort = 0;
						int destinationPort = 0;
						// Ports are read only for protocols 6 and 17, and only when the four port
						// bytes fit inside the total length. Otherwise both stay 0.
						flag = ((protocol != 6 && protocol != 17) || headerLength + 4 > totalLength);
						if (!flag)
						{
							sourcePort = ((int)this.packet[offset++] << 8 | (int)this.packet[offset++]);
							destinationPort = ((int)this.packet[offset++] << 8 | (int)this.packet[offset++]);
						}
						// The payload runs from the end of the IP header to the total length, so
						// for protocols 6 and 17 it still begins with the transport header whose
						// ports were read above. Bytes past the total length are dropped.
						Array array = new byte[totalLength - headerLength];
						Array.Copy(this.packet, headerLength, array, 0, ((byte[])array).Length);
						base.owner.d(source, sourcePort, destination, destinationPort, version, typeOfService, identification, fragmentFlags, fragmentOffset, timeToLive, checksum, protocol, (byte[])array);
					}
				}
			}
		}

		/// <summary>
		/// Forwards code and message to the owner when one exists. Unlike ParsePacket, it does not
		/// check aqc.
		/// </summary>
		public override void ReportMessage(int code, string message)
		{
			bool flag = base.owner == null;
			if (!flag)
			{
				base.owner.r(code, message);
			}
		}

		/// <summary>
		/// Writes count bytes of buffer, starting at offset, to the stream; the key characters play
		/// no part in the write.
		/// </summary>
		internal static void WriteToStream<T0>(T0 stream, byte[] buffer, int offset, int count, char keyA, char keyB) where T0 : Stream
		{
			stream.Write(buffer, offset, count);
		}
	}
}
