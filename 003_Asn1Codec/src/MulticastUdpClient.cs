/*
 * Adds multicast settings to a UDP socket: loopback, the outgoing interface, group membership and
 * the multicast time to live. Each setting is kept in a field under syncRoot and is also written
 * to the socket when one exists. Getters read the live value back where they can and fall back to
 * the cached field if that read fails. When the base class applies socket options, the send
 * interface is applied again. Received data and status messages are passed to the listener only if
 * that listener implements IStreamFlusher.
 */
using System;
using System.Net;

namespace Asn1Codec {
internal sealed class MulticastUdpClient : UdpSocket
{
  private string localAddress;
  private string sendInterface;
  private string membership;
  private SocketStates.MulticastState state;
  /// <summary>
  /// A listener that is not an IStreamFlusher is dropped, so incoming data and messages are then
  /// ignored.
  /// </summary>
  internal MulticastUdpClient(object listener, object owner) : base(owner) {
    state = new SocketStates.MulticastState();
    state.Loopback = false;
    localAddress = "";
    sendInterface = "";
    membership = "";
    state.Listener = null;
    if (listener is IStreamFlusher) {
      state.Listener = (IStreamFlusher)listener;
    }
    SetTimeout(10);
  }
  internal bool GetOutputPath() {
    lock (syncRoot) {
      if (socket != null) {
        try {
          // A successful read replaces the cached flag, while a failed read is swallowed and the
          // cached value is returned.
          state.Loopback = Convert.ToBoolean(socket.GetSocketOption(useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastLoopback));
        }
        catch {
        }
      }
      return state.Loopback;
    }
  }
  internal void SetLoopback(bool loopback) {
    lock (syncRoot) {
      // The flag is cached before the socket check, so GetOutputPath returns it even while no
      // socket exists.
      state.Loopback = loopback;
      if (socket != null) {
        try {
          socket.SetSocketOption(useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastLoopback, loopback);
        }
        catch (Exception ex) {
          throw new PgpException(109, "Could not set Loopback: " + PgpException.GetMessage(ex));
        }
      }
    }
  }
  /// <summary>
  /// A failure to set the send interface is ignored here so that the remaining base options are
  /// still applied.
  /// </summary>
  protected override void ApplySocketOptions() {
    try {
      SetSendInterface(sendInterface);
    }
    catch {
    }
    base.ApplySocketOptions();
  }
  /// <summary>
  /// Only stores the address, without touching the socket; ModifyMembership later resolves it to
  /// choose the interface.
  /// </summary>
  internal void SetText(string value) {
    lock (syncRoot) {
      localAddress = value;
    }
  }
  internal string GetLocalAddress() {
    lock (syncRoot) {
      object retVal = localAddress;
      return (string)retVal;
    }
  }
  internal void SetSendInterface(string value) {
    lock (syncRoot) {
      sendInterface = value;
      if (socket != null) {
        try {
          if (useIPv6) {
            // With IPv6 an empty value is looked up as "0", while with IPv4 the empty string goes
            // to the DNS lookup unchanged; the first resolved address is used.
            value = value.Length == 0 ? "0" : value;
          }
          byte[] addressBytes = Dns.GetHostEntry(value).AddressList[0].GetAddressBytes();
          socket.SetSocketOption(useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastInterface, addressBytes);
        }
        catch (Exception ex) {
          throw new PgpException(109, "Could not set SendInterface: " + PgpException.GetMessage(ex));
        }
      }
    }
  }
  internal string IsFlagSet() {
    lock (syncRoot) {
      if (socket != null) {
        try {
          // A failed read or cast is swallowed, so the cached send interface is returned instead.
          sendInterface = (string)socket.GetSocketOption(useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastInterface);
        }
        catch {
        }
      }
      return sendInterface;
    }
  }
  internal void ModifyMembership(string group) {
    lock (syncRoot) {
      // A null or empty group only clears the stored membership, even when no socket exists.
      if (group == null || group.Length == 0) {
        membership = "";
        return;
      }
      else if (socket == null) {
        throw new PgpException(109, "Control must be Active for this operation.");
      }
      int start = 0;
      System.Net.Sockets.SocketOptionName optionName = System.Net.Sockets.SocketOptionName.AddMembership;
      if (group[0] == '+') {
        start = 1;
      }
      else if (group[0] == '-') {
        start = 1;
        optionName = System.Net.Sockets.SocketOptionName.DropMembership;
      }
      object option = null;
      // Of the resolved local addresses, the first one matching the socket's address family
      // becomes the interface.
      System.Net.IPAddress[] localAddresses = Dns.GetHostEntry(localAddress).AddressList;
      System.Net.IPAddress groupAddress = System.Net.IPAddress.Parse(group.Substring(start));
      System.Net.IPAddress interfaceAddress = null;
      System.Net.Sockets.SocketOptionLevel level;
      if (useIPv6) {
        level = System.Net.Sockets.SocketOptionLevel.IPv6;

        foreach (System.Net.IPAddress address in localAddresses) {
          if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) {
            interfaceAddress = address;
            break;
          }
        }

        option = new System.Net.Sockets.IPv6MulticastOption(groupAddress);
        // For IPv6 the interface is chosen by the address's ScopeId, not by its address.
        if (interfaceAddress != null) {
          ((System.Net.Sockets.IPv6MulticastOption)option).InterfaceIndex = interfaceAddress.ScopeId;
        }
      }
      else {
        level = System.Net.Sockets.SocketOptionLevel.IP;

        foreach (System.Net.IPAddress address in localAddresses) {
          if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
            interfaceAddress = address;
            break;
          }
        }

        option = new System.Net.Sockets.MulticastOption(groupAddress);
        if (interfaceAddress != null) {
          ((System.Net.Sockets.MulticastOption)option).LocalAddress = interfaceAddress;
        }
      }
      try {
        try {
          socket.SetSocketOption(level, optionName, option);
        }
        catch {
          // If the first attempt fails, it is retried with no interface; after a successful
          // retried join, localAddress is cleared, and a second failure becomes a PgpException.
          if (useIPv6) {
            option = new System.Net.Sockets.IPv6MulticastOption(groupAddress);
          }
          else {
            ((System.Net.Sockets.MulticastOption)option).LocalAddress = null;
          }
          socket.SetSocketOption(level, optionName, option);
          if (optionName == System.Net.Sockets.SocketOptionName.AddMembership) {
            localAddress = "";
          }
        }
      }
      catch (Exception ex) {
        throw new PgpException(109, "Could not not modify Membership socket option: " + PgpException.GetMessage(ex));
      }
      // The group is stored without its prefix, and only after the socket accepted the option.
      membership = group.Substring(start);
    }
  }
  /// <summary>
  /// Unlike the other accessors, this reads membership without taking syncRoot.
  /// </summary>
  internal string IsIndenting() {
    object retVal = membership;
    return retVal as string;
  }
  internal override int GetTimeToLive() {
    if (socket != null) {
      try {
        // As with loopback, a failed read leaves the cached value to be returned.
        timeToLive = (int)socket.GetSocketOption(useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastTimeToLive);
      }
      catch {
      }
    }
    return timeToLive;
  }
  internal override void SetTimeToLive(int value) {
    // A negative value caches 255 and leaves the socket unchanged, so -1 stores 255 without any
    // socket call.
    timeToLive = value >= 0 ? value : 255;
    if (socket != null && value >= 0) {
      try {
        socket.SetSocketOption(useIPv6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.MulticastTimeToLive, value);
      }
      catch (Exception ex) {
        throw new PgpException(109, "Could not set TimeToLive: " + PgpException.GetMessage(ex));
      }
    }
  }
  protected override void Open() {
    base.Open();
    // The remote endpoint is created first because the QoS update receives it; the update runs
    // only when qosTrafficType or multicastTtl is nonzero.
    if (qosTrafficType != 0 || multicastTtl != 0) {
      CreateRemoteEndPoint();
      EncryptedKeyInserter.UpdateSocketQos<System.Net.Sockets.Socket, System.Net.EndPoint, System.Net.Sockets.Socket>(null, socket, remoteEndPoint, ref socketHandle, qosTrafficType, ref pendingCount, multicastTtl, '\u000F', 15);
    }
  }
  protected override void CloseSocket() {
    // This runs before base.CloseSocket so the socket is still present when it is passed on.
    EncryptedKeyInserter.UpdateQos<System.Net.Sockets.Socket, System.Net.Sockets.Socket>(socket, null, ref socketHandle, qosTrafficType, ref pendingCount, 211, 174);
    base.CloseSocket();
  }
  public override void OnDataReceived(byte[] data, string source, int port) {
    if (state.Listener != null) {
      // Forwarded only when a listener was kept by the constructor.
      state.Listener.OnDataReceived(data, source, port);
    }
  }
  public override void ReportMessage(int code, string message) {
    if (state.Listener != null) {
      state.Listener.ReportMessage(code, message);
    }
  }
}

}
