/*
 * Wraps a UDP datagram socket whose settings can be read and written by name through dx and are
 * mostly stored while inactive. P(true) creates, binds and configures the socket in sn and starts
 * the receive loop, in which Bv arms one asynchronous receive and OnReceive copies each datagram
 * out, hands it to cW and arms the next one. SendToRemote sends to a lazily built remote endpoint
 * and, when the socket reports it would block, queues WaitForWritable, which polls until the
 * socket is writable. Host names are resolved asynchronously, and resolveId lets the callbacks
 * drop results from an earlier request. Most methods run under the monitor of A, and state.V is
 * the active flag that gates which settings may change.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
namespace kwo170n
{
    /// <summary>
    /// Stores datagram-socket settings in its own fields and in state; changes reach a live socket
    /// only through the setters and sY.
    /// </summary>
    internal class RvO : RdS
  {
    /// <summary>
    /// Error numbers for CodedException. Several throw sites below use the same values as literals,
    /// for example 104 when activating twice, 117 for changing connected mode while active and 118
    /// when no IPv6 link local address is found.
    /// </summary>
    public const int grl = 104;
    public const int x = 106;
    public const int q = 107;
    public const int h = 109;
    public const int m = 112;
    public const int grm = 117;
    public const int grn = 118;
    public const int gro = 307;
    public const int grp = 308;
    public const int grq = 100;
    public const int grr = 101;
    public const int grs = 102;
    public const int n = 116;
    public const int p = 135;
    /// <summary>
    /// The text set through tB. After a successful DNS lookup in tf it is replaced by the resolved
    /// address text.
    /// </summary>
    private string remoteHost;
    private string localHost;
    /// <summary>
    /// A value of 2048 or less is stored but never pushed to the socket, because sY and w apply
    /// only values above 2048.
    /// </summary>
    private int inBufferSize;
    private bool acceptData;
    private bool connectedMode;
    private bool dontRoute;
    protected bool isIPv6;
    /// <summary>
    /// 0 or 1 follows a plain UseIPv6 setting. 2 lets each parsed or resolved address decide isIPv6
    /// from its own family.
    /// </summary>
    protected int ipv6PreferenceMode;
    protected int ttlValue;
    private bool dontFragment;
    protected int gsc;
    /// <summary>
    /// Set in dx from a class name mapped to 0 through 5, or from a raw number.
    /// </summary>
    protected short qosTrafficClass;
    protected int gse;
    /// <summary>
    /// Released through RCB.E in GV, guarded by the FBB.K check.
    /// </summary>
    protected IntPtr qosFlowHandle;
    protected int gsg;
    /// <summary>
    /// Incremented on every LocalHost or RemoteHost change. O and tf compare it with the AsyncState
    /// of their result, so a lookup that finishes after a newer change is ignored.
    /// </summary>
    private int resolveId;
    protected Socket ipSocket;
    protected IPAddress localIPAddress;
    protected EndPoint localBindEndPoint;
    protected IPAddress remoteIPAddress;
    protected EndPoint remoteIPEndPoint;
    /// <summary>
    /// Filled by each completed receive with the datagram's source. Bv resets it to a wildcard
    /// endpoint before arming the next receive.
    /// </summary>
    protected EndPoint senderEndPoint;
    private IntPtr reservedHandle;
    private Rkn.k state;
    internal bool b;
    internal bool gso;
    internal RiH j;

    /// <summary>
    /// The four callbacks are created only here. sI leaves them in place, so a reset object still
    /// routes resolves and receives to this instance.
    /// </summary>
    internal RvO(object ab)
      : base(ab)
    {
      this.state = new Rkn.k();
      this.state.M = 4096;
      this.state.h = new byte[4096];
      this.remoteHost = "";
      base.g = 0;
      this.localHost = "";
      this.ggr = 0;
      this.state.V = false;
      // Both buffer sizes start at ComponentCore.b when Rdn.L() is below 6, otherwise at 0. A
      // value of 0 is never above 2048, so sY then leaves the system default in place.
      this.inBufferSize = Rdn.L() < 6 ? ComponentCore.b : 0;
      this.ggs = Rdn.L() < 6 ? ComponentCore.b : 0;
      this.acceptData = true;
      this.connectedMode = false;
      this.dontRoute = false;
      this.isIPv6 = false;
      this.ipv6PreferenceMode = 0;
      base.h = false;
      this.ttlValue = 0;
      this.state.t = false;
      this.dontFragment = false;
      this.gsc = 0;
      this.qosTrafficClass = (short) 0;
      this.gse = 0;
      this.qosFlowHandle = IntPtr.Zero;
      this.gsg = 0;
      this.resolveId = 0;
      this.ipSocket = (Socket) null;
      this.localIPAddress = (IPAddress) null;
      this.localBindEndPoint = (EndPoint) null;
      this.remoteIPAddress = (IPAddress) null;
      this.remoteIPEndPoint = (EndPoint) null;
      this.senderEndPoint = (EndPoint) null;
      this.state.l = (IPAddress) null;
      this.state.y = AddressFamily.Unknown;
      this.o = false;
      this.reservedHandle = IntPtr.Zero;
      this.Z = 0;
      // f handles local host lookups (O), c handles remote host lookups (tf), g completes receives
      // (OnReceive) and j runs the wait for writability (WaitForWritable).
      this.state.f = new AsyncCallback(this.O);
      this.state.c = new AsyncCallback(this.tf);
      this.state.g = new AsyncCallback(this.OnReceive);
      this.state.j = new WaitCallback(this.WaitForWritable);
    }

    /// <summary>
    /// Sets most fields back to the constructor's values. dontFragment and ipv6PreferenceMode keep
    /// their current values here.
    /// </summary>
    public virtual void sI()
    {
      this.state.M = 4096;
      this.state.h = new byte[4096];
      this.remoteHost = "";
      base.g = 0;
      this.localHost = "";
      this.ggr = 0;
      this.state.V = false;
      this.inBufferSize = Rdn.L() < 6 ? ComponentCore.b : 0;
      this.ggs = Rdn.L() < 6 ? ComponentCore.b : 0;
      this.acceptData = true;
      this.connectedMode = false;
      this.dontRoute = false;
      this.isIPv6 = false;
      base.h = false;
      this.ttlValue = 0;
      this.state.t = false;
      this.gsc = 0;
      this.qosTrafficClass = (short) 0;
      this.gse = 0;
      this.qosFlowHandle = IntPtr.Zero;
      this.gsg = 0;
      this.resolveId = 0;
      this.ipSocket = (Socket) null;
      this.localIPAddress = (IPAddress) null;
      this.localBindEndPoint = (EndPoint) null;
      this.remoteIPAddress = (IPAddress) null;
      this.remoteIPEndPoint = (EndPoint) null;
      this.senderEndPoint = (EndPoint) null;
      this.state.l = (IPAddress) null;
      this.state.y = AddressFamily.Unknown;
      this.o = false;
    }

    /// <summary>
    /// Runs the base teardown first and then releases the QoS flow handle.
    /// </summary>
    public override void GV(bool ab)
    {
      base.GV(ab);
      if (FBB.K(this.qosFlowHandle, IntPtr.Zero, 746, 'ʻ'))
        RCB.E(ref this.qosFlowHandle);
    }

    /// <summary>
    /// Dispatches a named setting. ab.y matches the name and ab.a() selects a read. A read returns
    /// the value as text, a write stores it and returns "", and an unknown name falls through to
    /// base.dx. Several setters refuse while active; those exceptions pass straight out of dx.
    /// </summary>
    protected internal override string dx(RTZ ab)
    {
      string str1;
      if (ab.y("MaxPacketSize"))
      {
        if (!ab.a())
        {
          this.y(ab.yx());
          str1 = "";
        }
        else
          str1 = ConcatProxy.K<object, object>("", (object) this.O(), 'Â', '½');
      }
      else if (ab.y("InBufferSize"))
      {
        if (!ab.a())
        {
          this.w(ab.yx());
          str1 = "";
        }
        else
          str1 = ConcatProxy.K<object, object>("", (object) this.H(), 'Ǜ', 'Ƥ');
      }
      else if (ab.y("OutBufferSize"))
      {
        if (!ab.a())
        {
          this.J(ab.yx());
          str1 = "";
        }
        else
          str1 = ConcatProxy.K<object, object>("", (object) this.r(), 'Œ', 'ĭ');
      }
      else if (ab.y("AbsoluteTimeout"))
      {
        if (!ab.a())
        {
          this.S(ab.B());
          str1 = "";
        }
        else
          str1 = ConcatProxy.K<object, object>("", (object) base.N(), 'ɡ', 'Ȟ');
      }
      else if (ab.y("TimeToLive"))
      {
        if (!ab.a())
        {
          this.jt(ab.yx());
          str1 = "";
        }
        else
          str1 = ConcatProxy.K<object, object>("", (object) this.sR(), 'ģ', 'Ŝ');
      }
      else if (ab.y("QOSFlags"))
      {
        if (!ab.a())
        {
          this.f(ab.yx());
          str1 = "";
        }
        else
          str1 = ConcatProxy.K<object, object>("", (object) this.B(), '̤', '͛');
      }
      else if (ab.y("ShareLocalPort"))
      {
        if (!ab.a())
        {
          this.H(ab.B());
          str1 = "";
        }
        else
          str1 = ConcatProxy.K<object, object>("", (object) this.g(), 'ř', 'Ħ');
      }
      else if (ab.y("SocketHandle"))
      {
        if (!ab.a())
        {
          this.u((object) ab.C());
          str1 = "";
        }
        else
          str1 = ConcatProxy.K<object, object>("", this.T(), '˩', 'ʖ');
      }
      else if (ab.y("UseIPv6"))
      {
        if (ab.a())
        {
          str1 = ConcatProxy.K<object, object>("", (object) this.isIPv6, '\\', '#');
        }
        else
        {
          // The text is compared with 2 formatted as a string. For example, "2" sets isIPv6 and
          // mode 2, so the family of later resolved addresses can switch isIPv6. Any other value
          // is read as a boolean, which gives mode 1 or 0.
          if (StringEqualsProxy.Q<string, string>(SE.V<string>(ab.C(), 759, 711), ConcatProxy.K<object, object>((object) 2, "", 'E', ':'), 311, 269))
          {
            this.isIPv6 = true;
            this.ipv6PreferenceMode = 2;
          }
          else
          {
            this.isIPv6 = ab.B();
            this.ipv6PreferenceMode = this.isIPv6 ? 1 : 0;
          }
          str1 = "";
        }
      }
      else if (ab.y("QOSTrafficType"))
      {
        if (ab.a())
        {
          str1 = ConcatProxy.K<object, object>("", (object) this.qosTrafficClass, '\u000E', 'q');
        }
        else
        {
          // Each name maps to a fixed class, "BestEffort" to 0 up to "Control" to 5. Any other
          // text is read as an integer, so "3" and "AudioVideo" store the same value.
          if (TextByteUtil.Be(ab.C(), "BestEffort"))
            this.qosTrafficClass = (short) 0;
          else if (TextByteUtil.Be(ab.C(), "Background"))
            this.qosTrafficClass = (short) 1;
          else if (TextByteUtil.Be(ab.C(), "ExcellentEffort"))
            this.qosTrafficClass = (short) 2;
          else if (TextByteUtil.Be(ab.C(), "AudioVideo"))
            this.qosTrafficClass = (short) 3;
          else if (TextByteUtil.Be(ab.C(), "Voice"))
            this.qosTrafficClass = (short) 4;
          else if (TextByteUtil.Be(ab.C(), "Control"))
            this.qosTrafficClass = (short) 5;
          else
            this.qosTrafficClass = (short) ab.yx();
          str1 = "";
        }
      }
      else if (ab.y("CaptureIPPacketInfo"))
      {
        // When o is set, Bv and OnReceive use the receive variant that also returns packet
        // information. The destination address taken from that information is what
        // DestinationAddress reports.
        if (ab.a())
          str1 = this.o ? "True" : "False";
        else
        {
          this.o = ab.B();
          str1 = "";
        }
      }
      else if (ab.y("DestinationAddress"))
      {
        // This setting is read-only, so a write is accepted and ignored. A read gives "" until a
        // receive with packet capture has stored an address.
        if (ab.a())
          str1 = this.state.l == null ? "" : nXk.Y<object>(this.state.l, 508, 'Ʊ');
        else
          str1 = "";
      }
      else if (ab.y(""))
      {
        // gse is only stored and reported here.
        if (ab.a())
        {
          str1 = ConcatProxy.K<object, object>("", (object) this.gse, 'Ø', '§');
        }
        else
        {
          this.gse = ab.yx();
          str1 = "";
        }
      }
      else if (ab.y("LocalHost"))
      {
        // A read while active reports the bound address, not the stored localHost text (see BT).
        if (ab.a())
          str1 = this.BT();
        else
        {
          this.S(ab.C());
          str1 = "";
        }
      }
      else if (ab.y("LocalPort"))
      {
        if (ab.a())
        {
          str1 = ConcatProxy.K<object, object>("", (object) this.BB(), 'î', '\u0091');
        }
        else
        {
          this.tu(ab.yx());
          str1 = "";
        }
      }
      else if (ab.y("AddressFamily"))
      {
        if (ab.a())
          str1 = ConcatProxy.K<object, object>("", (object) (int) this.state.y, 'Ή', '϶');
        else
        {
          // Stored as the raw integer. N uses it only when it is 0 or above, so the default
          // AddressFamily.Unknown (-1) leaves the choice to isIPv6.
          this.state.y = (AddressFamily) ab.yx();
          str1 = "";
        }
      }
      else if (ab.y("DontFragment"))
      {
        if (ab.a())
          str1 = this.dontFragment ? "True" : "False";
        else
        {
          this.dontFragment = ab.B();
          str1 = "";
        }
      }
      else
        str1 = base.dx(ab);
      return str1;
    }

    /// <summary>
    /// Adopts a caller-supplied socket. If the control is active, the current socket is closed
    /// first. On the next sn an adopted socket is not recreated; its existing local and remote
    /// endpoints are read instead.
    /// </summary>
    internal void u(object ab)
    {
      object A;
      Yd.w<object>(A = this.A, 576, 631);
      try
      {
        if (this.state.V)
          this.so();
        this.ipSocket = (Socket) ab;
      }
      finally
      {
        MonitorExitProxy.e<object>(A, 605, 'ȩ');
      }
    }

    internal object T()
    {
      object obj = (object) this.ipSocket;
      return obj;
    }

    /// <summary>
    /// Sends the whole array. N(byte[]) is the variant that returns early on a null or empty array.
    /// </summary>
    internal void B(byte[] ab)
    {
      this.SendToRemote(ab, 0, ab.Length);
    }

    /// <summary>
    /// While active, the cached value is refreshed from the socket at the IPv6 level (41) or the IP
    /// level (0), depending on the socket's family. A failed read keeps the cached value.
    /// </summary>
    internal virtual int sR()
    {
      int num;
      if (this.state.V)
      {
        try
        {
          this.ttlValue = (int) up.T<Socket>(this.ipSocket, (SocketOptionLevel) (Http2ConnectionState.s<Socket>(this.ipSocket, '÷', 161) == AddressFamily.InterNetworkV6 ? 41 : 0), SocketOptionName.ReuseAddress, '˨', 'ʟ');
        }
        catch
        {
        }
      }
      num = this.ttlValue;
      return num;
    }

    internal virtual void jt(int ab)
    {
      // Values outside 0 to 255 are stored as 255, for example 300 and -1 both become 255. A value
      // of 0 is stored but not applied to the socket.
      this.ttlValue = ab >= 0 && ab <= (int) byte.MaxValue ? ab : (int) byte.MaxValue;
      if (!this.state.V || ab == 0)
        return;
      try
      {
        MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, (SocketOptionLevel) (Http2ConnectionState.s<Socket>(this.ipSocket, 'ȯ', 633) == AddressFamily.InterNetworkV6 ? 41 : 0), SocketOptionName.ReuseAddress, ab, 925, 983);
      }
      catch (Exception exception)
      {
        throw new CodedException(ComponentCore.V, TwoPartConcatProxy.B<string, string>("Could not set TimetoLive: ", CodedException.P(exception), 'ˮ', 766));
      }
    }

    /// <summary>
    /// Reads the TypeOfService option the same way sR reads its option, and keeps the cached value
    /// if the read fails.
    /// </summary>
    internal int B()
    {
      int num;
      if (this.state.V)
      {
        try
        {
          this.gsc = (int) up.T<Socket>(this.ipSocket, (SocketOptionLevel) (Http2ConnectionState.s<Socket>(this.ipSocket, '`', 54) == AddressFamily.InterNetworkV6 ? 41 : 0), SocketOptionName.TypeOfService, 'Ƣ', 'Ǖ');
        }
        catch
        {
        }
      }
      num = this.gsc;
      return num;
    }

    /// <summary>
    /// The value is stored before it is applied. If applying fails, the stored value stays changed
    /// even though the exception reports the failure.
    /// </summary>
    internal void f(int ab)
    {
      this.gsc = ab;
      if (!this.state.V)
        return;
      try
      {
        MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, (SocketOptionLevel) (Http2ConnectionState.s<Socket>(this.ipSocket, 'Χ', 1009) == AddressFamily.InterNetworkV6 ? 41 : 0), SocketOptionName.TypeOfService, ab, 354, 296);
      }
      catch (Exception exception)
      {
        throw new CodedException(ComponentCore.V, TwoPartConcatProxy.B<string, string>("Could not set QOSFlags: ", CodedException.P(exception), 'ɷ', 615));
      }
    }

    /// <summary>
    /// Runs the base step first and then closes the socket, both under the same lock.
    /// </summary>
    internal override void be()
    {
      object A;
      Yd.w<object>(A = this.A, 767, 712);
      try
      {
        base.be();
        this.so();
      }
      finally
      {
        MonitorExitProxy.e<object>(A, 523, 'ɿ');
      }
    }

    /// <summary>
    /// state.V changes only after sn or so returns. If sn throws, the control stays inactive, and
    /// sn has already closed the partial socket.
    /// </summary>
    internal void P(bool ab)
    {
      object A;
      Yd.w<object>(A = this.A, 883, 836);
      try
      {
        if (ab)
        {
          if (this.L())
            throw new CodedException(104, "Control is already Active.");
          this.sn();
        }
        else if (this.L())
          this.so();
        this.state.V = ab;
      }
      finally
      {
        MonitorExitProxy.e<object>(A, 547, 'ɗ');
      }
    }

    /// <summary>
    /// Reads the active flag under the lock, so the result is consistent with a P call made on
    /// another thread.
    /// </summary>
    internal virtual bool L()
    {
      bool flag;
      object A;
      Yd.w<object>(A = this.A, 868, 851);
      try
      {
        flag = this.state.V;
      }
      finally
      {
        MonitorExitProxy.e<object>(A, 25, 'm');
      }
      return flag;
    }

    /// <summary>
    /// Pushes the stored options onto a freshly bound socket. When applying an option fails, its
    /// field is refreshed from the socket, so later reads report what is in effect. One option
    /// failing does not stop the rest.
    /// </summary>
    protected virtual void sY()
    {
      try
      {
        if (this.inBufferSize > 2048)
          MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.inBufferSize, 987, 913);
      }
      catch
      {
        try
        {
          this.inBufferSize = (int) up.T<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 'x', '\u000F');
        }
        catch
        {
        }
      }
      try
      {
        if (this.ggs > 2048)
          MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.ggs, 696, 754);
      }
      catch
      {
        try
        {
          this.ggs = (int) up.T<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.SendBuffer, 'Ƣ', 'Ǖ');
        }
        catch
        {
        }
      }
      try
      {
        if (this.dontRoute)
          MelmeTro.BeldeVio.ReadItem.t<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, this.dontRoute, 641, 745);
      }
      catch
      {
        try
        {
          this.dontRoute = (bool) up.T<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, 'ʍ', '˺');
        }
        catch
        {
        }
      }
      try
      {
        MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, (SocketOptionLevel) (Http2ConnectionState.s<Socket>(this.ipSocket, '̷', 865) == AddressFamily.InterNetworkV6 ? 41 : 0), SocketOptionName.TypeOfService, this.gsc, 348, 278);
      }
      catch
      {
        try
        {
          this.gsc = (int) up.T<Socket>(this.ipSocket, (SocketOptionLevel) (this.isIPv6 ? 41 : 0), SocketOptionName.TypeOfService, '\u001C', 'k');
        }
        catch
        {
        }
      }
      try
      {
        this.jt(this.ttlValue);
      }
      catch
      {
        this.ttlValue = this.sR();
      }
      bool flag = (int) this.ipSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) != 0;
      if (flag == this.J())
        return;
      this.ipSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, this.J() ? 1 : 0);
    }

    /// <summary>
    /// Overridable. When it returns true, sn binds an IPv6 socket to the address u() finds instead
    /// of IPv6Any.
    /// </summary>
    protected virtual bool sk()
    {
      bool flag = false;
      return flag;
    }

    /// <summary>
    /// Picks a local IPv6 address from RCR.K(true). When nQk.v of the remote address is positive,
    /// the first local address with the same value wins. Otherwise candidates are filtered by
    /// string checks against "f", "::1", "::1%" and "fe80::5efe". Error 118 is thrown if nothing
    /// matches.
    /// </summary>
    protected IPAddress u()
    {
      long num = this.remoteIPAddress == null ? 0L : nQk.v<IPAddress>(this.remoteIPAddress, 184, 184);
      ICollection icollection = RCR.K(true);
      if (num > 0L)
      {
        int index = 0;
        while (index < aR.O<ArrayList>(icollection as ArrayList, 'ʕ', '˰'))
        {
          IPAddress ipAddress = (IPAddress) MM.E<ArrayList>((ArrayList) icollection, index, 73, 71);
          if (num == nQk.v<IPAddress>(ipAddress, 482, 482))
            return ipAddress;
          ++index;
        }
      }
      else
      {
        int index = 0;
        while (index < ((ArrayList) icollection).Count)
        {
          IPAddress ipAddress = (IPAddress) MM.E<ArrayList>((ArrayList) icollection, index, 327, 329);
          string host = nXk.Y<object>(ipAddress, 332, 'ā');
          if (Fwa.K<string, string>(host, "f", 'ɺ', 569))
          {
            if (!FRC.F<string, string>(host, "::1", 506, 448) && !(MelmeTro.OdataOps.DeleteTable.t<string, string>(host, "::1%", 1018, 944) > -1) && !Fwa.K<string, string>(host, "fe80::5efe", '˄', 647))
              return ipAddress;
          }
          ++index;
        }
      }
      throw new CodedException(118, "Could not find a valid IPv6 link local address.");
    }

    /// <summary>
    /// Overridable. The base class returns true.
    /// </summary>
    protected virtual bool v()
    {
      bool flag = true;
      return flag;
    }

    protected bool J()
    {
      bool flag = (object) this.remoteIPAddress == (object) IPAddress.Broadcast;
      return flag;
    }

    /// <summary>
    /// Builds the endpoint once and caches it. tB and tP clear the cache. A missing address throws
    /// 102 and a port of 0 throws n (116), for example RemoteHost set but RemotePort left at 0.
    /// </summary>
    protected virtual void st()
    {
      if (this.remoteIPEndPoint != null)
        return;
      if (this.remoteIPAddress == null)
        throw new CodedException(102, "The RemoteHost address is invalid.");
      if (base.g == 0)
        throw new CodedException(n, "RemotePort can't be zero. Please specify a valid service port number.");
      this.remoteIPEndPoint = (EndPoint) new IPEndPoint(this.remoteIPAddress, base.g);
    }

    /// <summary>
    /// Default local host text: "" for IPv6, otherwise the string from FSZ.d.
    /// </summary>
    protected virtual string sU()
    {
      string str;
      if (this.isIPv6)
        str = "";
      else
        str = FSZ.d(192, 166);
      return str;
    }

    /// <summary>
    /// An explicit AddressFamily of 0 or above wins. Otherwise isIPv6 chooses between
    /// InterNetworkV6 and InterNetwork.
    /// </summary>
    protected virtual AddressFamily N()
    {
      AddressFamily addressFamily;
      if ((int) this.state.y >= 0)
        addressFamily = this.state.y;
      else if (this.isIPv6)
        addressFamily = AddressFamily.InterNetworkV6;
      else
        addressFamily = AddressFamily.InterNetwork;
      return addressFamily;
    }

    /// <summary>
    /// Overridable together with sp, so a derived class can open a different socket type with the
    /// same lifecycle.
    /// </summary>
    protected virtual SocketType sW()
    {
      SocketType socketType = SocketType.Dgram;
      return socketType;
    }

    protected virtual ProtocolType sp()
    {
      ProtocolType protocolType = ProtocolType.Udp;
      return protocolType;
    }

    /// <summary>
    /// Creates the socket, applies pre-bind options, binds, configures, optionally connects and
    /// then arms the first receive. Each step in the new-socket branch depends on the one before
    /// it.
    /// </summary>
    protected virtual void sn()
    {
      try
      {
        if (this.ipSocket == null)
        {
          this.ipSocket = new Socket(this.N(), this.sW(), this.sp());
          if (this.state.t)
            MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1, 946, 1016);
          if (this.dontFragment)
            MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, SocketOptionLevel.IP, SocketOptionName.DontFragment, 1, 686, 740);
          if (this.localIPAddress == null && aR.h<string>(this.localHost, 'Ɠ', 'Ƕ') == 0)
          {
            if (StringEqualsProxy.Q<string, string>(this.remoteHost, "127.0.0.1", 913, 939) || StringEqualsProxy.Q<string, string>(this.remoteHost, "localhost", 583, 637))
              this.S("127.0.0.1");
            else
              this.S(this.sU());
          }
          // If no address has been set by this point, the socket binds to the wildcard of its
          // family, or to u() when sk() allows it.
          if (this.localIPAddress == null)
          {
            if (this.isIPv6)
            {
              if (this.sk())
                this.localIPAddress = this.u();
              else
                this.localIPAddress = IPAddress.IPv6Any;
            }
            else
              this.localIPAddress = IPAddress.Any;
          }
          // ggr is the stored LocalPort. A value of 0 binds to a port the system chooses, which BB
          // reports once active.
          this.localBindEndPoint = (EndPoint) new IPEndPoint(this.localIPAddress, this.ggr);
          SocketBindProxy.E<EndPoint, Socket>(this.ipSocket, this.localBindEndPoint, 248, 131);
          this.sY();
          // In connected mode the remote endpoint must be valid at activation, so st can throw 102
          // or 116 here and abort activation.
          if (this.connectedMode)
          {
            this.st();
            niR.b<Socket, EndPoint>(this.ipSocket, this.remoteIPEndPoint, 380, 343);
          }
        }
        else
        {
          // Adopted socket: its current local and remote endpoints are taken as they are.
          this.localBindEndPoint = MelmeTro.BeldeVio.DataServices.e<Socket>(this.ipSocket, 270, 'ĉ');
          this.remoteIPEndPoint = AtomDocument.m<Socket>(this.ipSocket, 287, 362);
        }
        pH.x<Socket>(this.ipSocket, false, 664, 759);
        this.senderEndPoint = (EndPoint) null;
        // The receive buffer is reallocated at the current MaxPacketSize on every activation, so y
        // takes effect here. A negative size makes this allocation throw, and sn then closes the
        // socket and rethrows.
        this.state.h = new byte[this.state.M];
        this.Bv();
        base.h = true;
      }
      catch (Exception ex)
      {
        // Any failure closes whatever was created, so a failed activation leaves no socket behind.
        this.so();
        throw new CodedException(ex);
      }
    }

    /// <summary>
    /// Shutdown and close errors are ignored so that teardown always completes. Clearing ipSocket
    /// makes pending receive and wait callbacks see a different socket and stop.
    /// </summary>
    protected virtual void so()
    {
      if (this.ipSocket != null)
      {
        try
        {
          FFE.e<Socket>(this.ipSocket, SocketShutdown.Both, 454, 422);
        }
        catch
        {
        }
        try
        {
          HT.f<Socket>(this.ipSocket, 862, '̽');
        }
        catch
        {
        }
      }
      this.ipSocket = (Socket) null;
      base.h = false;
    }

    /// <summary>
    /// Connected mode is applied in sn, so it cannot change while active (117).
    /// </summary>
    internal void K(bool ab)
    {
      object A;
      Yd.w<object>(A = this.A, 341, 354);
      try
      {
        if (this.state.V)
          throw new CodedException(117, "Cannot change the property while control is Active.");
        this.connectedMode = ab;
      }
      finally
      {
        MonitorExitProxy.e<object>(A, 799, 'ͫ');
      }
    }

    internal bool C()
    {
      bool flag = this.connectedMode;
      return flag;
    }

    /// <summary>
    /// Refused while active (112). The new size takes effect at the next sn, which sizes the
    /// receive buffer from it.
    /// </summary>
    internal void y(int ab)
    {
      object A;
      Yd.w<object>(A = this.A, 675, 660);
      try
      {
        if (this.state.V)
          throw new CodedException(112, "Cannot change the MaxPacketSize while control is Active.");
        this.state.M = ab;
      }
      finally
      {
        MonitorExitProxy.e<object>(A, 677, 'ˑ');
      }
    }

    internal int O()
    {
      int M = this.state.M;
      return M;
    }

    internal virtual void SendToRemote(byte[] ab, int ac, int ae)
    {
      // A null array or zero length is a silent no-op and takes no lock.
      if (ab == null || ae == 0)
        return;
      object A;
      Yd.w<object>(A = this.A, 504, 463);
      try
      {
        // base.h is false while a send is in flight or after a blocked send. Any send in that
        // state fails with p until WaitForWritable sets it again.
        if (!base.h)
          throw new CodedException(RvO.p, "Operation would block.");
        if (!this.state.V)
          throw new CodedException(RvO.h, "Control must be Active for this operation.");
        try
        {
          base.h = false;
          this.st();
          RuX.k<Socket, EndPoint>(this.ipSocket, ab, ac, ae, SocketFlags.None, this.remoteIPEndPoint, 'Ž', 'ĩ');
          this.dc(ae);
          base.h = true;
        }
        catch (Exception ex)
        {
          // 10035 is the Winsock would-block code. base.h is left false, and WaitForWritable is
          // handed to ELg.y with this socket. Any other failure restores base.h and is rethrown
          // wrapped.
          if (ex is SocketException && CodedException.u(ex) == 10035)
          {
            ELg.y<object, WaitCallback>(this.state.j, this.ipSocket, 863, 842);
            throw new CodedException(RvO.p, "Operation would block.");
          }
          base.h = true;
          throw new CodedException(ex);
        }
      }
      finally
      {
        Monitor.Exit(A);
      }
    }

    /// <summary>
    /// Runs away from the sender. The socket identity check drops waits left over from a socket
    /// that has since been replaced or closed.
    /// </summary>
    private void WaitForWritable(object ab)
    {
      if (this.ipSocket == null || ab != this.ipSocket)
        return;
      // The polling loop runs without the lock, so other calls are not blocked while waiting.
      // Exceptions from dB.G or dI are swallowed and polling continues.
      while (!base.h)
      {
        try
        {
          base.h = dB.G<Socket>(this.ipSocket, 10000, SelectMode.SelectWrite, 218, 139);
          base.dI(1);
        }
        catch (Exception)
        {
        }
      }
      object A;
      Yd.w<object>(A = this.A, 97, 86);
      try
      {
        // Checked again under the lock, because the socket may have been replaced during polling.
        if (ab != this.ipSocket)
          return;
        base.h = true;
        try
        {
          // sq tells derived classes that sending may resume. Its exceptions are ignored so that
          // base.h stays set.
          this.sq();
        }
        catch
        {
        }
        HashtableProxy.S(this.A);
      }
      finally
      {
        Monitor.Exit(A);
      }
    }

    internal virtual void N(byte[] ab)
    {
      if (ab == null || ab.Length == 0)
        return;
      this.SendToRemote(ab, 0, ab.Length);
    }

    /// <summary>
    /// The option is applied first and stored only if applying succeeds. While inactive it is only
    /// stored, and sY applies it later.
    /// </summary>
    internal void C(bool ab)
    {
      object A;
      Yd.w<object>(A = this.A, 68, 115);
      try
      {
        if (this.state.V)
        {
          try
          {
            MelmeTro.BeldeVio.ReadItem.t<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, ab, 492, 388);
          }
          catch (Exception ex)
          {
            throw new CodedException(ComponentCore.V, TwoPartConcatProxy.B<string, string>("Could not set DontRoute: ", CodedException.P(ex), 'ͽ', 877));
          }
        }
        this.dontRoute = ab;
      }
      finally
      {
        Monitor.Exit(A);
      }
    }

    /// <summary>
    /// While active, the stored value is refreshed from the socket, and a failed read keeps the
    /// stored value.
    /// </summary>
    internal bool K()
    {
      bool flag;
      if (this.state.V)
      {
        try
        {
          this.dontRoute = (bool) up.T<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.DontRoute, '\u0003', 't');
        }
        catch
        {
        }
      }
      flag = this.dontRoute;
      return flag;
    }

    /// <summary>
    /// ShareLocalPort is applied as ReuseAddress only when sn creates a new socket. A change made
    /// while active has no effect until the next activation, and these accessors take no lock.
    /// </summary>
    public bool g()
    {
      bool t = this.state.t;
      return t;
    }

    public void H(bool ab)
    {
      this.state.t = ab;
    }

    /// <summary>
    /// While active, a value above 2048 is applied at once. Any value is then stored, for example
    /// 1024 is stored but the socket keeps its current size.
    /// </summary>
    internal void w(int ab)
    {
      object A;
      Yd.w<object>(A = this.A, 1009, 966);
      try
      {
        if (this.state.V)
        {
          try
          {
            if (ab > 2048)
              MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, ab, 264, 322);
          }
          catch (Exception ex)
          {
            throw new CodedException(ComponentCore.V, TwoPartConcatProxy.B<string, string>("Could not set InBufferSize: ", CodedException.P(ex), 'ə', 585));
          }
        }
        this.inBufferSize = ab;
      }
      finally
      {
        Monitor.Exit(A);
      }
    }

    internal int H()
    {
      int grv = this.inBufferSize;
      return grv;
    }

    /// <summary>
    /// Same rule as w, applied to the send buffer.
    /// </summary>
    internal void J(int ab)
    {
      object A;
      Yd.w<object>(A = this.A, 358, 337);
      try
      {
        if (this.state.V)
        {
          try
          {
            if (ab > 2048)
              MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.SendBuffer, ab, 324, 270);
          }
          catch (Exception ex)
          {
            throw new CodedException(ComponentCore.V, TwoPartConcatProxy.B<string, string>("Could not set OutBufferSize: ", CodedException.P(ex), 'ɛ', 587));
          }
        }
        this.ggs = ab;
      }
      finally
      {
        Monitor.Exit(A);
      }
    }

    internal int r()
    {
      int ggs = this.ggs;
      return ggs;
    }

    /// <summary>
    /// Refused while active (107). Incrementing resolveId makes any lookup still pending for the
    /// previous value get ignored in O. A null value becomes "", and an empty value returns with no
    /// address set, so sn falls back to its default.
    /// </summary>
    internal void S(string ab)
    {
      object A;
      Yd.w<object>(A = this.A, 805, 786);
      try
      {
        if (this.state.V)
          throw new CodedException(q, "Cannot change the LocalHost while control is Active.");
        ++this.resolveId;
        this.localIPAddress = (IPAddress) null;
        this.localBindEndPoint = (EndPoint) null;
        this.localHost = ab != null ? ab : "";
        if (aR.h<string>(this.localHost, 'ũ', 'Č') == 0)
          return;
        // A literal address is parsed directly. In mode 2 its family sets isIPv6.
        if (ContentEncryptionAlgorithmIdentifier.u<string>(ab, ref this.localIPAddress, '\u0080', '°'))
        {
          if (this.ipv6PreferenceMode == 2)
            this.isIPv6 = pC.r<IPAddress>(this.localIPAddress, 901, 994) == AddressFamily.InterNetworkV6;
        }
        else
        {
          // Anything else is resolved asynchronously, with O as the callback and the current
          // resolveId as state. The loop waits until O stores either an address or an error in
          // gga.
          this.gga = (CodedException) null;
          this.S();
          EpQ.o<AsyncCallback, string, object>(this.localHost, this.state.f, (object) this.resolveId, 994, 'ϯ');
          while (this.localIPAddress == null && this.gga == null)
            this.dI(100);
        }
      }
      finally
      {
        Monitor.Exit(A);
      }
    }

    /// <summary>
    /// Completion of a local host lookup. It returns early when resolveId has moved on since the
    /// request was made.
    /// </summary>
    internal void O(IAsyncResult ab)
    {
      object objA;
      Yd.w<object>(objA = this.A, 643, 692);
      try
      {
        if (!this.resolveId.Equals(ab.AsyncState))
          return;
        try
        {
          IPHostEntry iphostEntry = (IPHostEntry) nXw.W<IAsyncResult>(ab, 861, 868);
          this.localIPAddress = ConnectionDescriptorFragments.T<IPHostEntry>(iphostEntry, 'Ļ', 347)[0];
          for (int index = 0; index < ConnectionDescriptorFragments.T<IPHostEntry>(iphostEntry, 'Ͷ', 790).Length; ++index)
          {
            if ((int) pC.r<IPAddress>(ConnectionDescriptorFragments.T<IPHostEntry>(iphostEntry, 'ɼ', 540)[index], 544, 583) == (this.isIPv6 ? 23 : 2))
            {
              this.localIPAddress = ConnectionDescriptorFragments.T<IPHostEntry>(iphostEntry, '7', 87)[index];
              break;
            }
          }
          if (this.ipv6PreferenceMode == 2)
            this.isIPv6 = pC.r<IPAddress>(this.localIPAddress, 834, 805) == AddressFamily.InterNetworkV6;
          this.localHost = nXk.Y<object>(this.localIPAddress, 1019, 'ζ');
        }
        catch (Exception ex)
        {
          // Storing the error in gga ends the wait loop in S.
          this.gga = new CodedException(ex);
        }
        HashtableProxy.S(this.A);
      }
      finally
      {
        Monitor.Exit(objA);
      }
    }

    /// <summary>
    /// While active, reports the address the socket is actually bound to. While inactive, it
    /// reports the sU() default rather than the stored localHost.
    /// </summary>
    internal string BT()
    {
      string str;
      object A;
      Yd.w<object>(A = this.A, ComponentCore.o, 652);
      try
      {
        if (this.state.V && this.ipSocket != null)
          str = nXk.Y<object>(Xp.u<IPEndPoint>((IPEndPoint) MelmeTro.BeldeVio.DataServices.e<Socket>(this.ipSocket, 509, 'Ǻ'), 'Ȟ', 522), 342, 'ě');
        else
          str = this.sU();
      }
      finally
      {
        Monitor.Exit(A);
      }
      return str;
    }

    /// <summary>
    /// Refused while active (106). Clearing the bind endpoint means the next sn builds one from the
    /// new port.
    /// </summary>
    internal void tu(int ab)
    {
      object A;
      Yd.w<object>(A = this.A, 34, 21);
      try
      {
        if (this.state.V)
          throw new CodedException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
        this.localBindEndPoint = (EndPoint) null;
        this.ggr = ab;
      }
      finally
      {
        MonitorExitProxy.e<object>(A, 949, 'ρ');
      }
    }

    /// <summary>
    /// While active, reports the actual bound port, which differs from the stored port when that
    /// was 0.
    /// </summary>
    internal int BB()
    {
      int port;
      object A;
      Yd.w<object>(A = this.A, 774, 817);
      try
      {
        if (this.state.V)
          port = iE.C<IPEndPoint>((IPEndPoint) MelmeTro.BeldeVio.DataServices.e<Socket>(this.ipSocket, 332, 'ŋ'), 764, 714);
        else
          port = this.ggr;
      }
      finally
      {
        Monitor.Exit(A);
      }
      return port;
    }

    /// <summary>
    /// Refused only when active and in connected mode, so an unconnected socket can be retargeted
    /// while it is active. The socket's broadcast flag is cleared before the new host is examined
    /// and is enabled again only for 255.255.255.255.
    /// </summary>
    public virtual void tB(string ab)
    {
      object A;
      Yd.w<object>(A = this.A, 194, 245);
      try
      {
        if (this.state.V && this.connectedMode)
          throw new CodedException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
        ++this.resolveId;
        this.remoteIPAddress = (IPAddress) null;
        this.remoteIPEndPoint = (EndPoint) null;
        this.remoteHost = ab != null ? ab : "";
        if (aR.h<string>(this.remoteHost, 'Θ', 'Ͻ') == 0)
          return;
        if (this.ipSocket != null)
        {
          int num = (int) up.T<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, '¼', 'Ë');
          if (num != 0)
            MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0, 235, 161);
        }
        if (StringEqualsProxy.Q<string, string>(ab, "255.255.255.255", 789, 815))
        {
          this.remoteIPAddress = IPAddress.Broadcast;
          if (this.ipSocket != null)
          {
            int num = (int) up.T<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 'Λ', 'Ϭ');
            if (num != 1)
              MelmeTro.ApiOps.Update.x<Socket>(this.ipSocket, SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1, 67, 9);
          }
        }
        else if (ContentEncryptionAlgorithmIdentifier.u<string>(this.remoteHost, ref this.remoteIPAddress, 'ş', 'ů'))
        {
          // In mode 2 the remote family decides isIPv6, and a local address of a different family
          // is dropped so that sn picks a matching one.
          if (this.ipv6PreferenceMode == 2)
          {
            this.isIPv6 = pC.r<IPAddress>(this.remoteIPAddress, 917, 1010) == AddressFamily.InterNetworkV6;
            if (this.localIPAddress != null && pC.r<IPAddress>(this.localIPAddress, 564, 595) != pC.r<IPAddress>(this.remoteIPAddress, 906, 1005))
              this.localIPAddress = (IPAddress) null;
          }
        }
        else
        {
          // A host name is resolved through Dns.BeginGetHostEntry with tf as the callback. The
          // loop waits until tf stores either an address or an error in gga.
          this.gga = (CodedException) null;
          System.Net.Dns.BeginGetHostEntry(this.remoteHost, this.state.c, (object) this.resolveId);
          while (this.remoteIPAddress == null && this.gga == null)
            this.dI(100);
        }
      }
      finally
      {
        Monitor.Exit(A);
      }
    }

    /// <summary>
    /// Completion of a remote host lookup. Unlike O, it has no fallback to the first entry: if no
    /// address of the wanted family exists, it records error 102, for example "IPv6 address not
    /// found for specified host.", which ends the wait in tB.
    /// </summary>
    internal void tf(IAsyncResult ab)
    {
      object A;
      Yd.w<object>(A = this.A, 75, 124);
      try
      {
        if (!this.resolveId.Equals(ab.AsyncState))
          return;
        try
        {
          IPHostEntry iphostEntry = (IPHostEntry) nXw.W<IAsyncResult>(ab, 143, 182);
          for (int index = 0; index < ConnectionDescriptorFragments.T<IPHostEntry>(iphostEntry, 'ǂ', 418).Length; ++index)
          {
            if ((int) pC.r<IPAddress>(ConnectionDescriptorFragments.T<IPHostEntry>(iphostEntry, 'ˉ', 681)[index], 883, 788) == (this.isIPv6 ? 23 : 2))
            {
              this.remoteIPAddress = ConnectionDescriptorFragments.T<IPHostEntry>(iphostEntry, 'ì', 140)[index];
              break;
            }
          }
          if (this.ipv6PreferenceMode == 2 && this.remoteIPAddress != null)
          {
            this.isIPv6 = pC.r<IPAddress>(this.remoteIPAddress, 715, 684) == AddressFamily.InterNetworkV6;
            if (this.localIPAddress != null && pC.r<IPAddress>(this.localIPAddress, 782, 873) != pC.r<IPAddress>(this.remoteIPAddress, 448, 423))
              this.localIPAddress = (IPAddress) null;
          }
          if (this.remoteIPAddress == null)
            throw new CodedException(102, TwoPartConcatProxy.B<string, string>(this.isIPv6 ? "IPv6 address" : "Address", " not found for specified host.", 'Ƚ', 557));
          // From here on, Bx reports the resolved address text instead of the name.
          this.remoteHost = this.remoteIPAddress.ToString();
        }
        catch (Exception ex)
        {
          this.gga = new CodedException(ex);
        }
        HashtableProxy.S(this.A);
      }
      finally
      {
        Monitor.Exit(A);
      }
    }

    internal string Bx()
    {
      string host = this.remoteHost;
      return host;
    }

    /// <summary>
    /// Inside cW this gives the current datagram's sender. Once Bv has rearmed the receive,
    /// senderEndPoint is the wildcard endpoint again. With no endpoint at all, it falls back to
    /// remoteHost.
    /// </summary>
    public string BL()
    {
      object host = this.senderEndPoint != null ? nXk.Y<object>(Xp.u<IPEndPoint>((IPEndPoint) this.senderEndPoint, 'Ι', 909), 268, 'Ł') : (object) this.remoteHost;
      return host as string;
    }

    /// <summary>
    /// Refused only when active and connected (100). The cached endpoint is cleared so that st
    /// rebuilds it with the new port.
    /// </summary>
    internal void tP(int ab)
    {
      object A;
      Yd.w<object>(A = this.A, 83, 100);
      try
      {
        if (this.state.V && this.connectedMode)
          throw new CodedException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
        this.remoteIPEndPoint = (EndPoint) null;
        base.g = ab;
      }
      finally
      {
        MonitorExitProxy.e<object>(A, 345, 'ĭ');
      }
    }

    internal int Bd()
    {
      int g = base.g;
      return g;
    }

    /// <summary>
    /// The HashtableProxy.S call wakes the loop in OnReceive that holds a received datagram while
    /// acceptData is false.
    /// </summary>
    public virtual void tK(bool ab)
    {
      object A;
      Yd.w<object>(A = this.A, 507, 460);
      try
      {
        this.acceptData = ab;
        HashtableProxy.S(this.A);
      }
      finally
      {
        MonitorExitProxy.e<object>(A, 765, 'ʉ');
      }
    }

    public virtual bool Bu()
    {
      bool grw = this.acceptData;
      return grw;
    }

    /// <summary>
    /// Arms exactly one receive into state.h, up to state.M bytes. A failure is reported through YI
    /// and the arm is retried until it starts or the socket is gone.
    /// </summary>
    internal void Bv()
    {
      bool flag = false;
      while (this.ipSocket != null && !flag)
      {
        try
        {
          if (this.isIPv6)
            this.senderEndPoint = (EndPoint) new IPEndPoint(IPAddress.IPv6Any, 0);
          else
            this.senderEndPoint = (EndPoint) new IPEndPoint(IPAddress.Any, 0);
          if (this.o)
            sNA.V<AsyncCallback, Socket, object>(this.ipSocket, this.state.h, 0, this.state.M, SocketFlags.None, ref this.senderEndPoint, this.state.g, this.ipSocket, 316, 367);
          else
            HkI.t<AsyncCallback, Socket, object>(this.ipSocket, this.state.h, 0, this.state.M, SocketFlags.None, ref this.senderEndPoint, this.state.g, this.ipSocket, 'ɳ', 619);
          flag = true;
        }
        catch (Exception ex)
        {
          CodedException rjr = new CodedException(ex);
          this.YI(rjr.T(), rjr.B());
        }
      }
    }

    /// <summary>
    /// Completion of one receive. A result from a socket that is no longer current is ignored, and
    /// in that case no new receive is armed.
    /// </summary>
    private void OnReceive(IAsyncResult ab)
    {
      object A;
      Yd.w<object>(A = this.A, 194, 245);
      try
      {
        if (ab.AsyncState != this.ipSocket)
          return;
        try
        {
          int num = 0;
          if (this.o)
          {
            SocketFlags socketFlags = SocketFlags.None;
            IPPacketInformation packetInfo = default(IPPacketInformation);
            num = FFg.I<IAsyncResult, Socket>(this.ipSocket, ab, ref socketFlags, ref this.senderEndPoint, ref packetInfo, 728, 705);
            this.state.l = (IPAddress) FBw.T(ref packetInfo, 'Ŭ', 326);
          }
          else
            num = TH.x<Socket, IAsyncResult>(this.ipSocket, ab, ref this.senderEndPoint, 246, 227);
          // Delivery is held here until acceptData is set again, re-checking every 100 between
          // waits. If the socket changes in the meantime, the datagram is dropped.
          while (!this.acceptData)
          {
            HashtableProxy.P(this.A, 100);
            if (ab.AsyncState != this.ipSocket)
              return;
          }
          // The bytes are copied out because the next receive reuses state.h. For example, a
          // 40-byte datagram is delivered as a new 40-byte array.
          byte[] data = new byte[num];
          nFj.x<Array, Array>(this.state.h, 0, data, 0, num, 704, 656);
          this.dc(num);
          IPEndPoint remote = (IPEndPoint) this.senderEndPoint;
          string host = nXk.Y<object>(Xp.u<IPEndPoint>(remote, '\u0010', 4), 542, 'ɓ');
          int port = iE.C<IPEndPoint>(remote, 452, 498);
          this.cW(data, host, port);
          // If cW closed or replaced the socket, the receive is not rearmed.
          if (ab.AsyncState != this.ipSocket)
            return;
        }
        catch (Exception ex)
        {
          if (ex is SocketException)
          {
            int code = ExternalErrorCodeProxy.J<ExternalException>((SocketException) ex, 'ú', 166);
            // 10035 and 10038 are ignored. 10054 is reported as an unreachable destination, and
            // any other code is reported with the exception message. In every one of these cases
            // the loop continues through Bv.
            switch (code)
            {
              case 10035:
              case 10038:
                break;
              case 10054:
                this.T(code, "Destination unreachable (service unavailable?).");
                break;
              default:
                this.T(code, "Winsock error in recv(): " + ex.Message);
                break;
            }
          }
        }
        this.Bv();
      }
      finally
      {
        Monitor.Exit(A);
      }
    }

    /// <summary>
    /// Error path used by OnReceive. It forwards to YI, which this class leaves empty.
    /// </summary>
    public virtual void T(int ab, string ac)
    {
      this.YI(ab, ac);
    }

    /// <summary>
    /// Overridable delivery point that receives the copied datagram, the sender's address text and
    /// the sender's port.
    /// </summary>
    public virtual void cW(byte[] ab, string ac, int ae)
    {
    }

    /// <summary>
    /// Overridable notification, called from WaitForWritable once a blocked socket can send again.
    /// </summary>
    public virtual void sq()
    {
    }

    /// <summary>
    /// Left empty, so reported errors are dropped unless a derived class overrides this.
    /// </summary>
    public override void YI(int ab, string ac)
    {
    }
  }
}
