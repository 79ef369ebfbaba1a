/*
 * Adds multicast settings to a UDP control: loopback, sending interface, group address, group
 * membership and time-to-live. It also forwards received data and reported errors to an optional
 * sink. Each setting is kept in a field under the SyncRoot lock and is pushed to the socket when
 * one exists, and most getters refresh the field from the socket when they can. ApplySocketOptions
 * re-applies the stored send interface before the base options. ChangeMembership needs an active
 * socket and resolves the group stored by SetGroupAddress, so the group must be set first.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Data.Common;

namespace Asn1Codec
{
	internal sealed class MulticastSocket : UdpControl
	{
		// private fields

		private string groupAddress; // multicast group
		/// <summary>
		/// Host name or address text; it is resolved through DNS each time it is applied to a
		/// socket.
		/// </summary>
		private string sendInterface; // multicast interface
		/// <summary>
		/// Address part of the last successful ChangeMembership argument with any +/- prefix
		/// removed; it is reset to "" by an empty argument.
		/// </summary>
		private string membership; // membership
		// optional logger
		private IStreamSink sink;

		/// <summary>
		/// Cached loopback flag, false by default, which keeps the last value while there is no
		/// socket.
		/// </summary>
		private execmodel.Debug.AssertState loopback; // stores multicast loopback value
		
		// construction
		internal MulticastSocket(object sinkObject, object owner) : base(owner)
		{
			this.loopback = new execmodel.Debug.AssertState();
			loopback.IsEnabled = false;

			groupAddress = "";
			sendInterface = "";
			membership = "";

			sink = null;
			if (sinkObject is IStreamSink)
			{
				sink = sinkObject as IStreamSink;
			}

			SetTimeoutValue(10);
		}

		//properties
		internal bool GetThreadUICulture()
		{
			bool retval;
			lock (SyncRoot)
			{
				if (socket != null)
				{
					try
					{
						// Reading the option refreshes the cache from the live socket; if that
						// fails the cached value is returned.
						loopback.IsEnabled = Convert.ToBoolean(socket.GetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback));
					}
					catch {}
				}
				retval = loopback.IsEnabled;
			}
			return retval;
		}

		internal void SetMasterThreadEnabled(bool p)
		{
			lock(SyncRoot)
			{    
				// Stored before touching the socket, so the cache keeps p even when the socket
				// call throws.
				loopback.IsEnabled = p;
                // try to modify Multicast Loopback on active connection
                if (socket != null)
				{
					try
					{
						socket.SetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, p);
					}
					catch(Exception e)
					{
						throw new OpmlException(700, "Could not set Loopback: " + OpmlException.GetErrorText(e));
					}
				}
			}	
			// if there is no connection, just remember the preferred value for next time 
			return;
		}

		// methods
		protected override void ApplySocketOptions()
		{
			try
			{
				// Errors are ignored here so that a send interface that cannot be resolved does
				// not stop the base options from being applied.
				SetCharset(sendInterface);
			}
			catch
			{
			}
			// invoke base
			base.ApplySocketOptions();
		}
		
		// multicast group
		internal void SetGroupAddress(string s)
		{
			lock(SyncRoot)
			{
				groupAddress = s;
			}
		}

		internal string GetError()
		{
			string s;
			lock(SyncRoot)
			{
				s = groupAddress;
			}
			return s;
		}

		// multicast interface
		internal void SetCharset(string s)
		{
			lock(SyncRoot)
			{    
				sendInterface = s;
                // try to modify Multicast Interface on an active connection
                if (socket != null)
				{
					try
					{
						// treat "" as "0"
						s = (s.Length == 0 && useIPv6) ? "0" : s;

						// Uses the first address from the DNS lookup; the field already holds the
						// new text even if this call throws.
						byte[] interfaceAddress = IpAddressResolver.GetAddressBytes(Dns.GetHostEntry(s).AddressList[0]) as byte[];
						socket.SetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
							SocketOptionName.MulticastInterface, interfaceAddress);
					}
					catch(Exception e)
					{
						throw new OpmlException(700, "Could not set SendInterface: " + OpmlException.GetErrorText(e));
					}
				}
			}			
		}

		internal string GetSendInterface()
		{
			string s;
			lock(SyncRoot)
			{
				if (socket != null)
				{
					try
					{
						sendInterface = (string)socket.GetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
							SocketOptionName.MulticastInterface);
					}
					catch { }
				}
				// if no connection, just reread the field
				s = sendInterface;
			}	
			return s;
		}
		
		internal void ChangeMembership(string s)
		{
			lock (SyncRoot)
			{
				// remove any reference to already joined group
				if (s == null || s.Length == 0)
				{
					membership = "";
					return;
				}

				// sanity check
				if (socket == null)
				{
					throw new OpmlException(109, "Control must be Active for this operation.");
				}					
				int startAddr = 0;
				SocketOptionName op = SocketOptionName.AddMembership;
				if (s[0] == '+')
				{
					startAddr = 1;
				}
				else if (s[0] == '-')
				{
					startAddr = 1;
					op = SocketOptionName.DropMembership;
				}
				object membershipOption = null;
				// The first resolved address of the socket's family is picked below, and it stays
				// null if there is none.
				IPAddress[] group = Dns.GetHostEntry(groupAddress).AddressList;
				// A malformed address makes Parse throw before any socket call; this is not
				// wrapped in OpmlException.
				IPAddress local = IPAddress.Parse(s.Substring(startAddr));
				IPAddress multi = null;
				SocketOptionLevel level;
				if (useIPv6)
				{
					level = SocketOptionLevel.IPv6;
					// get an IPv6 address
					for (int i = 0 ; i < group.Length ; i++)
					{
						if (group[i].AddressFamily == AddressFamily.InterNetworkV6)
						{
							multi = group[i];
							break;
						}
					}
					membershipOption = new IPv6MulticastOption(local);
					// A matching IPv6 group address supplies its ScopeId as the interface index.
					if (multi != null)
					{
						((IPv6MulticastOption)membershipOption).InterfaceIndex = multi.ScopeId;
					}
				}
				else
				{
					level = SocketOptionLevel.IP;
					// get an Regular address
					for (int i = 0 ; i < group.Length ; i++)
					{
						if (group[i].AddressFamily == AddressFamily.InterNetwork)
						{
							multi = group[i];
							break;
						}
					}
					membershipOption = new MulticastOption(local);
					// A matching IPv4 group address is used as the option's LocalAddress.
					if (multi != null)
					{
						((MulticastOption)membershipOption).LocalAddress = multi;
					}
				}

				// try to set the multicast option - if that fails, retry without the resolved address
				try
				{
					try
					{
						socket.SetSocketOption(level, op, membershipOption);
					}
					catch
					{
						// The retry drops the resolved address: IPv6 rebuilds the option without
						// an interface index, and IPv4 sets LocalAddress to null.
						if (useIPv6)
						{
							membershipOption = new IPv6MulticastOption(local);
						}
						else
						{
							((MulticastOption)membershipOption).LocalAddress = null;
						}				
						
						socket.SetSocketOption(level, op, membershipOption);

						// if it was an add option, remove group because it failed once
						if (op == SocketOptionName.AddMembership)
						{
							// After a successful retry of an add, the group is forgotten, so it
							// must be set again before the next call.
							groupAddress = "";
						}
					}
				}
				catch (Exception e)
				{
					// Reached only when the retry also fails; membership keeps its previous value.
					throw new OpmlException(700, "Could not not modify Membership socket option: " + OpmlException.GetErrorText(e));
				}
				
				// Recorded only after the socket option succeeded.
				membership = s.Substring(startAddr);
			}			
		}

		internal string GetMembershipRemainder()
		{
			return membership;
		}

		internal override int GetReuseAddress()
		{
			if (socket != null)
			{
				try
				{
					// Refreshes the stored TTL from the socket; on failure the last stored value
					// is returned.
					timeToLive = (int)socket.GetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
						SocketOptionName.MulticastTimeToLive);
				}
				catch {}
			}

			return timeToLive;
		}
		internal override void SetTimeToLive(int p)
		{
			// A negative p stores 255 and leaves the socket alone; for example, p = -1 gives
			// timeToLive 255 with no socket call.
			timeToLive = ((p >= 0) ? p : 255);
			if (socket != null && p >= 0)
			{
				try
				{
					socket.SetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
						SocketOptionName.MulticastTimeToLive, p);
				}
				catch (Exception e)
				{
					throw new OpmlException(700, "Could not set TimeToLive: " + OpmlException.GetErrorText(e));
				}
			}		
		}
		
		protected override void Open()
		{
			// invoke base
			base.Open();

			// apply quality of service settings to the end point
			if (!(qosTrafficType == 0 && sharedPort == 0))
			{
				ValidateRemoteEndPoint();
				
				MelmeTro.help.odata.pg_apiformatjsonp_rst.UpdateQualityOfService<System.Net.Sockets.Socket, System.Net.Sockets.Socket, 
				System.Net.EndPoint>(null, socket, remoteEndPoint, ref nativeHandle, qosTrafficType, ref connectionCounter, sharedPort, 'ϵ', 'ϵ');
			}		
		}

		/// <summary>
		/// The quality of service release runs whenever the socket is closed, before the base
		/// closes it.
		/// </summary>
		protected override void CloseSocket()
		{
			// release quality of service settings of the end point
			MelmeTro.help.odata.pg_publishlogs_rst.UpdateSocketQos<System.Net.Sockets.Socket, 
			System.Net.Sockets.Socket>(socket, null, ref nativeHandle, qosTrafficType, ref connectionCounter, 71, '\u0002');
 					
			// invoke base
			base.CloseSocket();
		}

		// logger interface
		public override void OnDataReceived(byte[] b, string from, int port)
		{
			// Received data is dropped when the constructor was not given an IStreamSink.
			if (sink != null)
			{
				sink.WriteStreamBytes(b, from, port);
			}
		}

		public override void OnErrorReported(int c, string s)
		{
			// logger interface
			if (sink != null)
			{
				// The error code and text go to the sink unchanged.
				sink.WriteStreamTag(c, s);
			}
		}

	}
}
