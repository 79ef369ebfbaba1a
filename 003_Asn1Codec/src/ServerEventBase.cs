using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;

namespace Asn1Codec
{
	/// <summary>
	/// The SSH gateway's session: it logs on to an SSH server as a client, asks the server to listen
	/// on a port of its own and forward what connects there ("tcpip-forward"), and relays each
	/// connection the server forwards back ("forwarded-tcpip" channel) to a local host and port,
	/// in both directions, until either side closes.
	/// </summary>
	internal abstract class ServerEventBase : SshClientSession
	{
		private const byte MsgGlobalRequest = 80;
		private const byte MsgRequestSuccess = 81;
		private const byte MsgRequestFailure = 82;
		private const int RelayBufferSize = 32768;

		private string bindAddress = "";
		private int remotePort;
		private string localHost = "127.0.0.1";
		private int localPort;
		private readonly Hashtable relays = new Hashtable();

		protected ServerEventBase(object owner, object eventSink) : base(owner, eventSink)
		{
		}

		/// <summary>The address and port the SSH server listens on for this gateway (port 0: the server picks one).</summary>
		public void SetRemoteForward(string address, int port)
		{
			bindAddress = address ?? "";
			remotePort = port;
		}

		/// <summary>The port the SSH server listens on; after StartForwarding, the one it picked when 0 was asked for.</summary>
		public int GetRemoteForwardPort()
		{
			return remotePort;
		}

		/// <summary>Where each forwarded connection is relayed to.</summary>
		public void SetLocalTarget(string host, int port)
		{
			localHost = host;
			localPort = port;
		}

		/// <summary>Asks the logged-on server to listen on the remote address and port and forward its connections here.</summary>
		public void StartForwarding()
		{
			ByteBuffer packet = CreatePacket(MsgGlobalRequest);
			packet.WriteString("tcpip-forward");
			packet.WriteBool(true);
			packet.WriteString(bindAddress);
			packet.WriteInt32(remotePort);
			ByteBuffer reply = SendAndWait(packet, new byte[] { MsgRequestSuccess, MsgRequestFailure });
			if (GetMessageType(reply) != MsgRequestSuccess)
			{
				throw new OpmlException(ErrorChannelOpen, "The SSH server refused to forward port " + remotePort + ".");
			}
			if (remotePort == 0 && reply.GetRemaining() >= 4)
			{
				remotePort = reply.ReadInt32();
			}
			LogMessage("The SSH server forwards port " + remotePort + " to " + localHost + ":" + localPort + ".");
		}

		/// <summary>Asks the server to stop listening on the forwarded port.</summary>
		public void StopForwarding()
		{
			ByteBuffer packet = CreatePacket(MsgGlobalRequest);
			packet.WriteString("cancel-tcpip-forward");
			packet.WriteBool(false);
			packet.WriteString(bindAddress);
			packet.WriteInt32(remotePort);
			SendPacket(packet);
		}

		/// <summary>A channel the server opens: forwarded connections are taken, other kinds go to the base.</summary>
		protected internal override void OnSignature(string channelId, string channelType, byte[] data, bool[] accepted)
		{
			if (PemEncodingHelper.EqualsIgnoreCase(channelType, "forwarded-tcpip"))
			{
				accepted[0] = localPort > 0;
				return;
			}
			base.OnSignature(channelId, channelType, data, accepted);
		}

		/// <summary>A channel is open (the session calls this after its open confirmation): a forwarded one gets its local connection.</summary>
		protected internal override void OnChannelClosed(ArmorStates channel)
		{
			if (!PemEncodingHelper.EqualsIgnoreCase(channel.X(), "forwarded-tcpip"))
			{
				base.OnChannelClosed(channel);
				return;
			}
			Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				socket.Connect(localHost, localPort);
			}
			catch (SocketException e)
			{
				socket.Close();
				LogMessage("Cannot relay channel [" + channel.W() + "] to " + localHost + ":" + localPort + ": " + e.Message);
				CloseChannelIfNeeded(channel);
				return;
			}
			lock (relays)
			{
				relays[channel.W()] = socket;
			}
			Thread reader = new Thread(() => RelayToChannel(channel, socket));
			reader.IsBackground = true;
			reader.Start();
		}

		/// <summary>Data the server sends on a channel: a forwarded one's goes to its local connection.</summary>
		protected internal override void OnChannelData(ArmorStates channel, ByteBuffer packet)
		{
			Socket socket = GetRelay(channel);
			if (socket == null)
			{
				base.OnChannelData(channel, packet);
				return;
			}
			byte[] data = packet.ReadPrefixedBytes();
			try
			{
				socket.Send(data);
			}
			catch (Exception e)
			{
				LogMessage("Relay of channel [" + channel.W() + "] failed: " + e.Message);
				CloseChannelIfNeeded(channel);
			}
		}

		/// <summary>The server has no more data for a channel (the session calls this on EOF): the local side is told so.</summary>
		protected internal override void OnChannelOpened(ArmorStates channel)
		{
			Socket socket = GetRelay(channel);
			if (socket == null)
			{
				base.OnChannelOpened(channel);
				return;
			}
			try
			{
				socket.Shutdown(SocketShutdown.Send);
			}
			catch (SocketException)
			{
			}
		}

		/// <summary>A channel is closed (the session calls this on its close message): its local connection is closed.</summary>
		protected internal override void OnChannelEof(ArmorStates channel)
		{
			Socket socket;
			lock (relays)
			{
				socket = (Socket)relays[channel.W()];
				relays.Remove(channel.W());
			}
			if (socket == null)
			{
				base.OnChannelEof(channel);
				return;
			}
			socket.Close();
		}

		private Socket GetRelay(ArmorStates channel)
		{
			lock (relays)
			{
				return (Socket)relays[channel.W()];
			}
		}

		/// <summary>Reads the local connection and sends what comes on the channel, until it ends; then closes the channel.</summary>
		private void RelayToChannel(ArmorStates channel, Socket socket)
		{
			byte[] buffer = new byte[RelayBufferSize];
			try
			{
				int count;
				while ((count = socket.Receive(buffer)) > 0)
				{
					SendChannelData(channel, buffer, 0, count);
				}
			}
			catch (Exception e)
			{
				if (!channel.QU())
				{
					LogMessage("Relay of channel [" + channel.W() + "] ended: " + e.Message);
				}
			}
			lock (SyncRoot)
			{
				CloseChannelIfNeeded(channel);
			}
		}
	}
}
