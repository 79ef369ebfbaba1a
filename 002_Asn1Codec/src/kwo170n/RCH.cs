/*
 * Builds, sends and receives ICMP messages, either through a raw socket or, when one of two
 * boolean modes is on, through a native handle that sends and waits for replies. In the raw path,
 * v writes a 4-byte header in front of the payload, fills in the checksum and passes the message
 * to the base send, and cW later parses incoming packets, checks their checksums and hands type,
 * code and body to lb. In the native path, sn and so open and release the handle, and
 * SendICMPDLLMsg fills an RCp, runs ICMPDLLThread under lock A and turns each reply record into an
 * lb call. The mutable settings live in mObj and are read by both paths, while dx exposes them by
 * property name.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace kwo170n
{
	internal class RCH : RvO
	{
		/// <summary>
		/// Error code used when a message exceeds the size limit.
		/// </summary>
		public const int o = 118;
		/// <summary>
		/// Error code used when a received IPv4 packet has fewer than 8 bytes after the first 20.
		/// </summary>
		public const int W = 119;

		private const int IP_STATUS_BASE = 11000;
		private const int IP_SUCCESS = 0;
		private const int IP_BUF_TOO_SMALL = 11001;
		private const int IP_DEST_NET_UNREACHABLE = 11002;
		private const int IP_DEST_HOST_UNREACHABLE = 11003;
		private const int IP_DEST_PROT_UNREACHABLE = 11004;
		private const int IP_DEST_PORT_UNREACHABLE = 11005;
		private const int IP_NO_RESOURCES = 11006;
		private const int IP_BAD_OPTION = 11007;
		private const int IP_HW_ERROR = 11008;
		private const int IP_PACKET_TOO_BIG = 11009;
		private const int IP_REQ_TIMED_OUT = 11010;
		private const int IP_BAD_REQ = 11011;
		private const int IP_BAD_ROUTE = 11012;
		private const int IP_TTL_EXPIRED_TRANSIT = 11013;
		private const int IP_TTL_EXPIRED_REASSEM = 11014;
		private const int IP_PARAM_PROBLEM = 11015;
		private const int IP_SOURCE_QUENCH = 11016;
		private const int IP_OPTION_TOO_BIG = 11017;
		private const int IP_BAD_DESTINATION = 11018;

		private IntPtr mIcmpDLLHandle;
		/// <summary>
		/// Set by cW and cleared by SendToRemote, so a send can wait until any message has arrived.
		/// </summary>
		private bool mMessageReceived;
		private int mMulticastTTL;
		private System.Threading.WaitCallback mICMPDLLThread;
		private PrivateKeyAlgorithmIdentifier.Q mObj;

		internal byte[] w;
		internal RiT iih;
		internal int d;
		internal int l;
		internal Rii j;

		/// <summary>
		/// The owner is kept in mObj.q only when it is an RiL, and lb and YI forward only when it
		/// is set. mObj.X starts at -1, so sY sends no ReceiveAll request until a mode from 0 to 3
		/// is chosen.
		/// </summary>
		public RCH (Object owner, Object sem)
			: base(sem)
		{
			mObj = new PrivateKeyAlgorithmIdentifier.Q();
			mObj.f = 0;
			mObj.d = 0;
			mObj.r = false;
			b = false;
			mIcmpDLLHandle = IntPtr.Zero;
			mMessageReceived = false;
			mMulticastTTL = 0;
			mICMPDLLThread = null;
			gso = true;
			mObj.X = -1;
			mObj.q = null;
			if (owner is RiL)
			{
				mObj.q = owner as RiL;
			}
			mICMPDLLThread = new System.Threading.WaitCallback(ICMPDLLThread);
		}

		/// <summary>
		/// Restores the same defaults as the constructor, but keeps the owner and the delegate.
		/// </summary>
		public override void sI()
		{
			mObj.f = 0;
			mObj.d = 0;
			mObj.r = false;
			b = false;
			mIcmpDLLHandle = IntPtr.Zero;
			mMessageReceived = false;
			mMulticastTTL = 0;
			gso = true;
			mObj.X = -1;
		}

		protected bool P()
		{
			return mObj.r;
		}

		/// <summary>
		/// Turning this mode on also calls de(60). Turning it off leaves that value as it is.
		/// </summary>
		protected void L(bool value)
		{
			mObj.r = value;
			if (mObj.r)
				de(60);
		}

		protected bool u()
		{
			return b;
		}

		protected void S(bool value)
		{
			b = value;
			if (b)
				de(60);
		}

		internal int L()
		{
			return mObj.X;
		}

		/// <summary>
		/// Only values 0 to 3 are sent to the socket, as the first byte of a 4-byte buffer. Any
		/// other value, or a missing socket, is still stored and applied later by sY. Any failure,
		/// including the stored value being rejected, is rethrown as code 202.
		/// </summary>
		internal void X(int value)
		{
			try
			{
				if( (ipSocket != null) && (value >= 0) && (value <= 3) )
				{
					byte[] dwBufferIn = new byte[4];

					dwBufferIn[0] = (byte)value;

					ipSocket.IOControl(IOControlCode.ReceiveAll, dwBufferIn, ComponentCore.gfr);
				}
				mObj.X = value;
			}
			catch(Exception sock_excep)
			{
				string errMsg = "Could not set ReceiveAll: " + CodedException.P(sock_excep);
				throw new CodedException(202, errMsg);
			}
		}

		protected virtual int FU()
		{
			return ((RdS)this).H() * ggj;
		}

		/// <summary>
		/// Property dispatcher. When a() is true the current value is returned as text. Otherwise
		/// the value is set and an empty string is returned. Unknown names go to the base class.
		/// </summary>
		protected internal override string dx(RTZ inputProperty)
		{
			if(inputProperty.y("IcmpDLLTimeout"))
			{
				if(true == inputProperty.a())
				{
					return "" + P();
				}
				L(inputProperty.B());
			}
			else if(inputProperty.y("IphlpDLLTimeout"))
			{
				if(true == inputProperty.a())
				{
					return "" + u();
				}
				S(inputProperty.B());
			}
			else if(inputProperty.y("IcmpDllTimeout") || inputProperty.y("IphlpDllTimeout"))
			{
				if(true == inputProperty.a())
				{
					return "" + ((RdS)this).H();
				}
				de(inputProperty.yx());
			}
			else if(inputProperty.y("MaxMessageSize"))
			{
				if(true == inputProperty.a())
				{
					return "" + Q();
				}
				K(inputProperty.yx());
			}
			else if(inputProperty.y("MulticastTTL"))
			{
				if(true == inputProperty.a())
				{
					return "" + MulticastTTL();
				}
				MulticastTTL(inputProperty.yx());
			}
			else if(inputProperty.y("UseThreads"))
			{
				if(true == inputProperty.a())
				{
					return "" + gso;
				}
				gso = inputProperty.B();
			}
			else if(inputProperty.y("ReceiveAllMode"))
			{
				if(true == inputProperty.a())
				{
					return "" + L();
				}
				X(inputProperty.yx());
			}
			else
			{
				return base.dx(inputProperty);
			}

			return "";
		}

		/// <summary>
		/// Returns the one's-complement of the 16-bit one's-complement sum over the optional
		/// pseudo-header words followed by the buffer words. Words are read with BitConverter in
		/// machine byte order, and callers store the result the same way, so the orders match. For
		/// example, the words 0xFFFF and 0xFFFF sum to 0x1FFFE, fold to 0x0001 + 0xFFFE = 0xFFFF,
		/// and invert to 0.
		/// </summary>
		private ushort ComputeCheckSum(byte[] buffer, int index, int size, byte[] pseudoHeader)
		{
			int length = 0;
			ushort[] wbuffer = new ushort[(size / 2) + (size % 2)];
			int bufferindex = 0;
			int pseudoLength = 0;

			if (null != pseudoHeader)
			{
				pseudoLength = pseudoHeader.Length;
				// Replaces the first array so the pseudo-header words come first. The
				// pseudo-header length is assumed to be even.
				wbuffer = new ushort[(size / 2) + (size % 2) + (pseudoHeader.Length / 2)];

				int i = 0;
				while (bufferindex < (pseudoLength / 2))
				{
					wbuffer[bufferindex] = System.BitConverter.ToUInt16(pseudoHeader, i);
					i += 2;
					bufferindex++;
				}
			}

			while (bufferindex < ((pseudoLength / 2) + (size / 2)))
			{
				wbuffer[bufferindex] = System.BitConverter.ToUInt16(buffer, length + index);
				length += 2;
				bufferindex++;
			}

			// For an odd size, the last byte goes into the low byte of a zero-padded word.
			if((length >= 0) && (length < size))
			{
				byte[] temp = new byte[2];

				temp[0] = buffer[length + index];
				wbuffer[bufferindex] = System.BitConverter.ToUInt16(temp, 0);
			}

			int checksum = 0;

			for(int i=0; i < wbuffer.Length; i++)
			{
				checksum += Convert.ToInt32(wbuffer[i]);
			}
			// Two folds are needed, because the first fold can carry into bit 16 again.
			checksum = (checksum >> 16) + (checksum & 0xffff);
			checksum += (checksum >> 16);

			ushort answer = (ushort)~checksum;

			return answer;
		}

		/// <summary>
		/// Value is truncated to a byte, so 256 becomes 0. v writes it as message byte 0, and the
		/// native path uses it as an option field.
		/// </summary>
		internal void m(int value)
		{
			mObj.f = (byte)value;
		}

		internal int i()
		{
			return mObj.f;
		}

		/// <summary>
		/// Also truncated to a byte. v writes it as message byte 1.
		/// </summary>
		internal void P(int value)
		{
			mObj.d = (byte)value;
		}

		internal int r()
		{
			return mObj.d;
		}

		protected override SocketType sW()
		{
			return SocketType.Raw;
		}

		protected override ProtocolType sp()
		{
			ProtocolType pType;
			if (true == isIPv6)
			{
				pType = ProtocolType.IcmpV6;
			}
			else
			{
				pType = ProtocolType.Icmp;
			}

			return pType;
		}

		/// <summary>
		/// Keeps any existing endpoint. Otherwise it needs remoteIPAddress and builds the endpoint
		/// with the port from Bd().
		/// </summary>
		protected override void st()
		{
			if(null == remoteIPEndPoint)
			{
				if(null == remoteIPAddress)
					throw new CodedException(102, "The RemoteHost address is invalid.");

				remoteIPEndPoint = new IPEndPoint(remoteIPAddress, this.Bd());
			}
		}

		/// <summary>
		/// In either native mode, no socket is opened. Instead a handle is obtained, from EBH when
		/// u() is on and from EBL otherwise, and a zero handle fails with EMY.B() text.
		/// </summary>
		protected override void sn()
		{
			if(	(true == P()) ||
				(true == u()))
			{
				if(IntPtr.Zero == mIcmpDLLHandle)
				{
					if(true == u())
						mIcmpDLLHandle = EBH.O();
					else
						mIcmpDLLHandle = EBL.L();
				}
				if(IntPtr.Zero == mIcmpDLLHandle)
				{
					string value = "Can't create ICMP handle: " + EMY.B();
					throw new CodedException(0, value);
				}
			}
			else
			{
				base.sn();
			}
		}

		/// <summary>
		/// The release routine is chosen by the mode active at close time, and the handle is always
		/// cleared afterwards.
		/// </summary>
		protected override void so()
		{
			if(	(true == P()) ||
				(true == u()))
			{
				if(IntPtr.Zero != mIcmpDLLHandle)
				{
					if(true == u())
						EBH.v(mIcmpDLLHandle);
					else
						EBL.L(mIcmpDLLHandle);
				}

				mIcmpDLLHandle = IntPtr.Zero;
			}
			else
			{
				base.so();
			}
		}

		/// <summary>
		/// Waits only in raw-socket mode with H() above zero. It calls tK until cW sets
		/// mMessageReceived or L() reports the control as inactive. All of this holds lock A.
		/// </summary>
		internal override void SendToRemote(byte[] buffer, int index, int size)
		{
			if( (null == buffer) || (size == 0) )
				return;

			lock( A )
			{
				mMessageReceived = false;

				bool continueReceive = ((RdS)this).H() > 0 && ((false == P()) && (false == u()));
				if(true == continueReceive )
				{
					((RdS)this).O();
				}

				v(buffer, index, size);

				while( continueReceive && ((RvO)this).L() && false == mMessageReceived )
				{
					tK();
				}
			}
		}

		/// <summary>
		/// The native path is taken before the active-state and size checks, and it rejects IPv6.
		/// </summary>
		internal void v(byte[] buffer, int index, int size)
		{
			if( (null == buffer) || (size == 0) )
				return;

			lock( A )
			{
				if( (true == P()) || (true == u()) )
				{
					if(true == isIPv6)
					{
						throw new CodedException(ComponentCore.r, "IPv6 is not supported when the UseICMPDLL configuration is set to true.");
					}
					SendICMPDLLMsg(buffer, index, size);
					return;
				}

				if( false == ((RvO)this).L())
					throw new CodedException(109, "Control must be Active for this operation."); 

				if( size > this.O() )
					throw new CodedException(o, "Message can't be longer than MaxMessageSize."); 

				byte[] pseudoHeader = null;

				// Adds 4 header bytes and rounds up to an even length. For example, size 5 becomes
				// 9, which is padded to 10, and the last byte stays zero.
				int length = size + 4;
				if(1 == (length % 2))
					length++;

				byte[] message = new byte[length];

				// create pseudo header
				if(true == isIPv6)
				{
					pseudoHeader =new byte[40];
					byte[] sockIp = null;
					
					if (null != ipSocket.LocalEndPoint) {
						IPEndPoint endpoint = ipSocket.LocalEndPoint as IPEndPoint;
						sockIp = endpoint.Address.GetAddressBytes();
					}
					else
						sockIp = localIPAddress.GetAddressBytes();
					
					Array.Copy(sockIp, 0, pseudoHeader, 0, sockIp.Length);


					sockIp = remoteIPAddress.GetAddressBytes();
					Array.Copy(sockIp, 0, pseudoHeader, 16, sockIp.Length);


					TextByteUtil.SG(message.Length, pseudoHeader, 32);				
					TextByteUtil.SG(58, pseudoHeader, 36);

				}



				message[0] = mObj.f;
				message[1] = mObj.d;

				// The checksum bytes must be zero while the checksum is computed, and are
				// overwritten afterwards.
				Array.Copy(System.BitConverter.GetBytes(0), 0, message, 2, 2);
				Array.Copy(buffer, index, message, 4, size);
				ushort checkSum = ComputeCheckSum(message, 0, message.Length, pseudoHeader);


				byte[] temp = System.BitConverter.GetBytes(checkSum);
				System.Array.Copy(temp, 0, message, 2, 2);

				base.SendToRemote(message, 0, message.Length);
			}
		}

		/// <summary>
		/// Uses Q() as both the payload limit and the reply buffer size. When gso is set, the
		/// worker runs through the delegate under lock A, followed by tK calls until rt.K is set.
		/// Any exception stored in rt.t is rethrown before the replies are read.
		/// </summary>
		private void SendICMPDLLMsg(byte[] buffer, int index, int size)
		{
			if(null == remoteIPAddress)
				throw new CodedException(102, "The RemoteHost address is invalid."); 

			if(IntPtr.Zero == mIcmpDLLHandle)
				throw new CodedException(109, "Control must be Active for this operation."); 

			if( size > Q() )
				throw new CodedException(o, "Message can't be longer than MaxMessageSize."); 

			RCp rt = new RCp();
			rt.e = TextByteUtil.S(buffer, index, size);

			rt.f = default(EBS);
			// TTL is the current sR() value, or 255 when that is not positive.
			rt.f.J = (byte)((sR() > 0)? sR() : 255);
			rt.f.i = mObj.f;
			rt.f.P = 0;
			rt.f.C = 0;
			rt.f.W = IntPtr.Zero;

			if(false == base.l)
				((RdS)this).O();

			rt.S = Q();
			rt.b = EMY.P(rt.S);

			rt.K = false;

			if(true == gso)
			{
				lock( A )
				{
					mICMPDLLThread(rt);

					while (false == rt.K)
					{
						tK();
					}

					((ComponentCore)this).B();
				}
			}
			else
			{
				ICMPDLLThread(rt);
			}

			if(null != rt.t)
				throw rt.t;

			// Reply records lie back to back from rt.b, each Marshal.SizeOf(EBv) bytes long, and
			// rt.R gives their count.
			long replyAddress = rt.b.ToInt64();

			long replySize = Marshal.SizeOf(typeof(EBv));

			for(int n = 0; n < rt.R; n++)
			{
				EBv ipReply = (EBv)Marshal.PtrToStructure(new IntPtr(replyAddress), typeof(EBv));
				
				int pType = 0;
				// Unreachable statuses are reported as type 3, TTL-expired statuses as type 11,
				// and all other statuses as type 0. A timed-out status stops the loop and returns
				// before EMY.L frees rt.b.
				switch(ipReply.u)
				{
					case IP_DEST_NET_UNREACHABLE:
					case IP_DEST_HOST_UNREACHABLE:
					case IP_DEST_PROT_UNREACHABLE:
					case IP_DEST_PORT_UNREACHABLE:
						pType = 3;
						break;
					case IP_REQ_TIMED_OUT:
						return;
					case IP_TTL_EXPIRED_TRANSIT:
					case IP_TTL_EXPIRED_REASSEM:
						pType = 11;
						break;
				}
				
				byte[] controlMsg = EMY.v(ipReply.r, ipReply.Q);
				dc(controlMsg.Length);
				// The address field is reinterpreted as unsigned before the IPAddress(long)
				// conversion, so values with the high bit set do not become negative.
				lb(pType, 0, controlMsg, false, new System.Net.IPAddress((long)(uint)ipReply.N).ToString());

				replyAddress += replySize;
			}

			EMY.L(ref rt.b);
		}

		/// <summary>
		/// Worker for the native send. It clears the result fields, then calls EBH.P or EBL.n under
		/// lock A with the handle, address, payload, options, reply buffer, its size and the FU()
		/// timeout. The returned reply count goes into rt.R.
		/// </summary>
		private void ICMPDLLThread(Object stateInfo)
		{
			RCp rt = (RCp)stateInfo;
			
			if(null == rt)
				return;

			rt.K = false;
			rt.R = 0;
			rt.t = null;

			EMY.T();

			try
			{
				lock( A )
				{
					if(true == u())
					{
						rt.R = EBH.P(mIcmpDLLHandle, (int)remoteIPAddress.Address, rt.e, (short)rt.e.Length, ref rt.f, rt.b, rt.S, FU());
					}
					else
					{
						rt.R = EBL.n(mIcmpDLLHandle, (int)remoteIPAddress.Address, rt.e, (short)rt.e.Length, ref rt.f, rt.b, rt.S, FU());	
					}
				}
			}
			catch(Exception excep)
			{
				rt.t = excep;
			}
			finally
			{
				// rt.K is set even on failure, so a caller waiting on it does not loop forever.
				// When the count is 0, rt.t is replaced by a timeout error (code 201) or by
				// EMY.B() text. Because rt.R stays 0 after an exception, this also replaces any
				// caught exception.
				rt.K = true;
				if(0 == rt.R)
				{
					int le = EMY.L();

					if(le == IP_REQ_TIMED_OUT)
					{
						rt.t = new CodedException(201, "Timeout.");
					}
					else
					{
						rt.t = new CodedException(ComponentCore.V, EMY.B());
					}
				}
			}
		}

		/// <summary>
		/// The limit is stored as the payload size plus 20 and capped so the total stays within
		/// 65536. For example, 70000 becomes 65516, and 65536 is stored.
		/// </summary>
		internal void K(int value)
		{
			if(value > 65516)
			{
				value = 65516;
			}

			y(value + 20);
		}

		internal int Q()
		{
			return (this.O() - 20);
		}

		internal override int sR()
		{
			if (null != ipSocket)
			{
				try
				{
					ttlValue = (int)ipSocket.GetSocketOption((isIPv6? SocketOptionLevel.IPv6: SocketOptionLevel.IP), SocketOptionName.IpTimeToLive);
				}
				catch {}
			}

			return ttlValue;
		}

		/// <summary>
		/// A non-positive value is stored as 255, but the socket option is written only for a
		/// non-zero value and when a socket exists.
		/// </summary>
		internal override void jt(int value)
		{
			ttlValue = value > 0? value : 255;

			if(	ipSocket != null &&
				0 != value )
			{
				try
				{
					ipSocket.SetSocketOption((isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP), SocketOptionName.IpTimeToLive, value);
				}
				catch(Exception excep)
				{
					throw new CodedException(ComponentCore.V, "Could not set TimeToLive [" + excep.Message + "].");
				}
			}
		}

		private int MulticastTTL()
		{
			if (null != ipSocket)
			{
				try
				{
					mMulticastTTL = (int)ipSocket.GetSocketOption((isIPv6? SocketOptionLevel.IPv6: SocketOptionLevel.IP), SocketOptionName.MulticastTimeToLive);
				}
				catch {}
			}

			return mMulticastTTL;
		}

		/// <summary>
		/// A non-positive value is stored as 1. A value of 0 is never written to the socket.
		/// </summary>
		private void MulticastTTL(int value)
		{
			mMulticastTTL = value > 0? value : 1;

			if( ipSocket != null &&
				0 != value )
			{
				try
				{
					ipSocket.SetSocketOption((isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP), SocketOptionName.MulticastTimeToLive, value);
				}
				catch(Exception excep)
				{
					throw new CodedException(ComponentCore.V, "Could not set Multicast TimeToLive [" + excep.Message + "].");
				}
			}
		}

		/// <summary>
		/// Reapplies the stored ReceiveAll mode and multicast TTL to the socket. If either step
		/// throws, the multicast TTL is re-read from the socket instead. A failure in X skips the
		/// multicast step.
		/// </summary>
		protected override void sY()
		{
			try
			{
				X(mObj.X);
				MulticastTTL(mMulticastTTL);
			}
			catch
			{
				mMulticastTTL = MulticastTTL();
			}

			base.sY();
		}

		/// <summary>
		/// Sets mMessageReceived for every packet, including ones that are then dropped. IPv6
		/// buffers start at the ICMP header. IPv4 buffers carry 20 leading bytes, so the type is at
		/// byte 20 and the checksum at bytes 22 and 23.
		/// </summary>
		public override void cW(byte[] messageBuffer, string address, int length)
		{
			IPAddress ipAddress, hostIPAddress;
			byte type, code;
			int sizeOfHeader = 4;
			ushort checksum, computedchecksum;
			byte[] icmpPacket;

			mMessageReceived = true;

			if (true == isIPv6)
			{
				type = (byte)messageBuffer[0];
				code = (byte)messageBuffer[1];
				icmpPacket = new byte[messageBuffer.Length - sizeOfHeader];
				Array.Copy (messageBuffer, sizeOfHeader ,icmpPacket ,0, icmpPacket.Length);
				checksum = System.BitConverter.ToUInt16(messageBuffer, 2);
				// setting the checksum to 0, for computing
				Array.Copy(System.BitConverter.GetBytes(0), 0, messageBuffer, 2, 2);

				// The IPv6 check pseudo-header puts the sender at offset 0 and the local address
				// at 16, the reverse of the order used when sending.
				byte[] pseudoHeader = new byte[40];

				ipAddress = IPAddress.Parse(address);
				Array.Copy(ipAddress.GetAddressBytes(), 0, pseudoHeader, 0, ipAddress.GetAddressBytes().Length );

				if (null != ipSocket.LocalEndPoint) 
				{
					IPEndPoint endpoint = ipSocket.LocalEndPoint as IPEndPoint;
					hostIPAddress = endpoint.Address;
				}
				else
					hostIPAddress = localIPAddress;

				Array.Copy(hostIPAddress.GetAddressBytes(), 0, pseudoHeader, 16, hostIPAddress.GetAddressBytes().Length );
				
				
				TextByteUtil.SG(messageBuffer.Length, pseudoHeader, 32);				
				TextByteUtil.SG(58 , pseudoHeader, 36);				
	

				computedchecksum = ComputeCheckSum(messageBuffer, 0, messageBuffer.Length, pseudoHeader);

				lb(type, code, icmpPacket, checksum == computedchecksum, address);

			}
			else
			{
				// Packets with no bytes after the first 20 are dropped silently. Packets with 1 to
				// 7 such bytes are reported through YI with code W.
				int actualSize = messageBuffer.Length - 20;
				if (actualSize <= 0)
					return;

				if (actualSize < 8) 
				{
					CodedException error = new CodedException(W, "Message too short.");
					YI(error.T(), error.B());
				}
				else 
				{
					checksum = System.BitConverter.ToUInt16(messageBuffer, 22);
					// The received checksum field is zeroed before recomputing, so the comparison
					// uses the same input as the sender.
					Array.Copy(System.BitConverter.GetBytes(0), 0, messageBuffer, 22, 2);
					computedchecksum = ComputeCheckSum(messageBuffer, 20, actualSize, null);
					type = (byte)messageBuffer[20];
					code = (byte)messageBuffer[21];

					icmpPacket = new byte[actualSize - sizeOfHeader];
					System.Array.Copy (messageBuffer, 20 + sizeOfHeader, icmpPacket, 0, icmpPacket.Length);

					lb(type, code, icmpPacket, checksum == computedchecksum, address);
				}
			}
		}

		/// <summary>
		/// Forwards only when an RiL owner exists and gga is null. The checksum result is passed as
		/// 1 or 0.
		/// </summary>
		public virtual void lb(int type, int code, byte[] icmpBuffer, bool goodChksum, string Address)
		{
			if (null != mObj.q && null == gga)
			{
				// call Owner's LogControl
				mObj.q.Q(type, code, icmpBuffer, goodChksum? 1: 0, Address);
			}
		}

		public override void YI(int ErrorCode, string Description)
		{
			if (null != mObj.q)
			{
				// call Owner's ErrorHook
				mObj.q.t(ErrorCode, Description);
			}
		}
	}

	/// <summary>
	/// Carries one native send between SendICMPDLLMsg and ICMPDLLThread. It holds the payload (e),
	/// options (f), reply buffer (b) and its size (S) as inputs, and the reply count (R), done flag
	/// (K) and error (t) as outputs.
	/// </summary>
	internal sealed class RCp
	{
		public EBS f;
		public bool K = false;
		public int R = 0;
		public byte[] e = new byte[0];
		public IntPtr b = IntPtr.Zero;
		public int S = 0;
		public System.Exception t = null;
		public RCp()
		{
		}
	}
}
