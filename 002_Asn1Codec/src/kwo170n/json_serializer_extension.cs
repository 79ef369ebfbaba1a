 /*
  * Bundles small helpers: static text/byte converters, a chainable wrapper around a StringBuilder,
  * a char-array reader that returns -1 at its end, and stream wrappers, one of which serves bytes
  * written back into it before reading its inner stream. It also reads the current user's Internet
  * Settings proxy list from the registry and parses each entry into scheme, host and port. Finally
  * it wraps a TCP IPv4 listening socket whose blocking accept throws RuE instead of returning when
  * the wait reports no pending connection.
  */
 using System;
using System.Text;

namespace kwo170n
{  
  /// <summary>
  /// Static pass-throughs that turn a string into bytes and bytes into a string under a named
  /// charset, with the work done in TextByteUtil.
  /// </summary>
  internal sealed class Rij
  {
   
    public static byte[] T(string text, string charset)
    {
      var bytes = TextByteUtil.BK(text, charset);
      return bytes as byte[];
    }
   
    public static string B(byte[] data, string charset)
    {
      var text = TextByteUtil.BO(data, charset);
      return (string) text;
    }
  }
  /// <summary>
  /// Mutable text buffer around one StringBuilder; every mutating method returns this, so calls can
  /// be chained like builder.Fz("a").Fz('b').
  /// </summary>
  internal sealed class Riw
  {
    private StringBuilder builder;
    public int k_
    {
      get
      {
        var length = Rgj.e<StringBuilder>(builder, 'Ȥ', 592);
        return length;
      }
      set
      {
        MelmeTro.FeedOps.Join.t<StringBuilder>(builder, value, 79, 84);
      }
    }
    /// <summary>
    /// IndexerName only changes the indexer's metadata property name to R (default Item); C#
    /// callers still use riw[i].
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("R")]
    public char this[int index]
    {
      get
      {
        var ch = nFQ.T<StringBuilder>(builder, index, 442, 494);
        return ch;
      }
    }
    /// <summary>
    /// Chains to the parameterless constructor so the StringBuilder exists before Fz appends to it;
    /// without this() the builder field would still be null.
    /// </summary>
    internal Riw(byte[] data) : this()
    {
      Fz(data);
    }
    internal Riw(string text) : this()
    {
      Fz(text);
    }
    internal Riw()
    {
      builder = new StringBuilder();
    }
    internal Riw(int capacity)
    {
      builder = new StringBuilder(capacity);
    }
    internal void O(int length)
    {
      k_ = length;
    }
    public Riw Fz(byte value)
    {
      Fga.i<StringBuilder>(builder, value, '"', 99);
      var result = this;
      return (Riw) result;
    }
    public Riw Fz(object value)
    {
      var result = Fz(nXk.Y<object>(value, 886, '̻'));
      return (Riw) result;
    }
    public Riw Fz(Riw other)
    {
      var result = Fz(other.B());
      return (Riw) result;
    }
    public Riw Fz(byte[] data)
    {
      var result = Rh(data, 0, data.Length);
      return (Riw) result;
    }
    public Riw Rh(byte[] data, int offset, int count)
    {
      FYL.T<StringBuilder>(builder, Rup.v<Encoding>(TextByteUtil.u(), data, offset, count, 368, 294), 994, 915);
      var result = this;
      return (Riw) result;
    }
    public Riw Fz(string text)
    {
      EpY.j<StringBuilder, string>(builder, text, 380, 'Ţ');
      var result = this;
      return result as Riw;
    }
    public Riw Fz(char value)
    {
      Rkp.R<StringBuilder>(builder, value, 99, 100);
      var result = this;
      return result as Riw;
    }
    public Riw Rh(char[] chars, int offset, int count)
    {
      nik.R<StringBuilder>(builder, chars, offset, count, '\u0080', 'Ü');
      var result = this;
      return result as Riw;
    }
    /// <summary>
    /// Takes a half-open range [start, end) and hands the helper a length of end - start, so w(2,
    /// 5) passes start 2 and length 3.
    /// </summary>
    public Riw w(int start, int end)
    {
      RLZ.K<StringBuilder>(builder, start, end - start, 'Λ', 'Τ');
      var result = this;
      return result as Riw;
    }
    public char g(int index)
    {
      var ch = nFQ.T<StringBuilder>(builder, index, 855, 771);
      return ch;
    }
    public void Q(int index, char value)
    {
      nnk.F<StringBuilder>(builder, index, value, 1018, 1013);
    }
    public byte[] D()
    {
      var bytes = TextByteUtil.HP(this.B());
      return bytes as byte[];
    }
    public string B()
    {
      var text = nXk.Y<object>(builder, 928, 'ϭ');
      return (string) text;
    }
    public string C(int start, int length)
    {
      var text = EFZ.v<StringBuilder>(builder, start, length, 984, 1011);
      return text as string;
    }
    public int J(string value)
    {
      var index = MelmeTro.OdataOps.DeleteTable.t<string, string>(nXk.Y<object>(builder, 465, 'Ɯ'), value, 749, 679);
      return index;
    }
    public int N(string value, int startIndex)
    {
      var index = EZn.y<string, string>(nXk.Y<object>(builder, 58, 'w'), value, startIndex, 59, 72);
      return index;
    }
    /// <summary>
    /// Replaces [start, end) with replacement only when 0 &lt;= start &lt; end &lt;= the value
    /// Rgj.e gives for the builder; otherwise it silently leaves the text unchanged and still
    /// returns this.
    /// </summary>
    public Riw S(int start, int end, string replacement)
    {
      Riw result;
      // An empty range such as start 3, end 3 counts as invalid, so this method cannot be used to
      // insert text without removing at least one character.
      var invalid = start < 0 || start >= end || end > Rgj.e<StringBuilder>(builder, 'Á', 181);
      if(!invalid)
      {
        RLZ.K<StringBuilder>(builder, start, end - start, 'Ͽ', 'π');
        FkQ.f<StringBuilder, string>(builder, start, replacement, 656, 663);
      }
      result = this;
      return result;
    }
    /// <summary>
    /// A null value is inserted as the four-character literal "null" rather than being skipped or
    /// throwing.
    /// </summary>
    public Riw u(int index, string value)
    {
      Riw result;
      var hasValue = !(value == null);
      if(!hasValue)
      {
        FkQ.f<StringBuilder, string>(builder, index, "null", 328, 335);
        result = this;
      } else {
        FkQ.f<StringBuilder, string>(builder, index, value, 245, 242);
        result = this;
      }
      return result as Riw;
    }
    public Riw K(int index, params char[] chars)
    {
      RLM.C<StringBuilder>(builder, index, chars, 'K', 48);
      var result = this;
      return (Riw) result;
    }
  }
  internal sealed partial class RiY
  {
    /// <summary>
    /// The whole text is held as a char array, and position is the index of the next unread char;
    /// it only moves forward.
    /// </summary>
    private char[] chars;
    private int position;
    public RiY(string text)
    {
      // A null text yields an empty array, so every read on such a reader returns -1 at once.
      chars = text != null ? MelmeTro.AppOps.WebEnd.j<string>(text, 316, 365) : new char[0];
    }
    public int Q()
    {
      var length = chars.Length;
      return length;
    }
    /// <summary>
    /// Returns -1 only when nothing is left; otherwise it clamps count to what remains, so with 10
    /// chars, position 8 and count 5 it copies 2 and returns 2.
    /// </summary>
    private int Read(char[] target, int offset, int count)
    {
      int read;
      var available = position < chars.Length;
      if(!available)
      {
        read = -1;
      } else {
        available = position + count <= chars.Length;
        if(!available)
        {
          count = chars.Length - position;
        }
        nFj.x<Array, Array>(chars, position, target, offset, count, 844, 796);
        position += count;
        read = count;
      }
      return read;
    }
    public int D(byte[] buffer, int offset, int count)
    {
      var read = new char[count];
      count = Read(read, 0, count);
      if(count != -1)
      {
        for(var i = 0; i < count; i++)
        {
          buffer[offset + i] = (byte) read[i];
        }
        return count;
      } else {
        return -1;
      }
    }
    public int J()
    {
      int value;
      var atEnd = this.position >= chars.Length;
      if(!atEnd)
      {
        // Masking with 255 keeps results in 0..255, so -1 can only mean end of data.
        value = chars[this.position++] & 255;
      } else {
        value = -1;
      }
      return value;
    }
    internal sealed class B
    {
      internal uint[] l;
      internal uint[] p;
      internal uint[] Y;
      internal B()
      {
      }
    }
  }
  
  /// <summary>
  /// StreamWrapperBase subclass whose ToString decodes the whole array returned by m() with the
  /// encoding from TextByteUtil.u().
  /// </summary>
  internal sealed class Ria : StreamWrapperBase
  {
    internal Ria() : base()
    {
    }

    public override string ToString()
    {
      var data = m();
      var text = DesEvents.S<Encoding>(TextByteUtil.u(), (byte[]) data, 0, (data as byte[]).Length, 734, 645);
      return (string) text;
    }
  }
  internal sealed class RiB : StreamWrapperBase
  {
    /// <summary>
    /// Wraps a MemoryStream over the given array, or over the given segment when offset and count
    /// are passed.
    /// </summary>
    internal RiB(byte[] data) : base((System.IO.Stream) new System.IO.MemoryStream(data))
    {
    }

    internal RiB(byte[] data, int offset, int count) : base((System.IO.Stream) new System.IO.MemoryStream(data, offset, count))
    {
    }
  }
  /// <summary>
  /// Read-through wrapper with a pushback buffer: bytes written via S, P or J are returned by later
  /// reads before any byte of the inner stream.
  /// </summary>
  internal sealed class RiO : StreamWrapperBase
  {
    private byte[] buffer;
    private int offset;
    internal RiO(StreamWrapperBase inner) : this(inner, 1024)
    {
    }
    /// <summary>
    /// pending.A counts the buffered unread bytes, which start at buffer[offset]; both are reset to
    /// 0 by the constructor.
    /// </summary>
    private JsonWriterState.q pending = new JsonWriterState.q();
    internal RiO(StreamWrapperBase inner, int size) : base((System.IO.Stream) inner)
    {
      buffer = new byte[size];
      this.offset = 0;
      var self = this;
      var count = 0;
      self.pending.A = count;
    }
    /// <summary>
    /// Single-byte read that takes from the pushback buffer while it holds bytes and only then
    /// falls back to the inner stream.
    /// </summary>
    public override int bM()
    {
      int value;
      var empty = pending.A <= 0;
      if(!empty)
      {
        value = ReadPending();
      } else {
        value = base.bM();
      }
      return value;
    }
    /// <summary>
    /// While bytes are pending, a bulk read returns only pending bytes and does not top up from the
    /// inner stream, so it can return fewer than count even when more data exists.
    /// </summary>
    public override int cY(byte[] target, int targetOffset, int count)
    {
      int read;
      var empty = pending.A <= 0;
      if(!empty)
      {
        read = ReadPending(target, targetOffset, count);
      } else {
        read = base.cY(target, targetOffset, count);
      }
      return read;
    }
    public override int bh()
    {
      // Reported availability is the pending count plus whatever the inner stream reports.
      var available = pending.A + base.bh();
      return available;
    }
    /// <summary>
    /// Takes the byte at offset, advances offset and decrements the pending count; the byte is
    /// returned as an int in 0..255.
    /// </summary>
    private int ReadPending()
    {
      var self = this;
      int index;
      var remaining = self.pending.A - 1;
      self.pending.A = remaining;
      var data = buffer;
      this.offset = (index = this.offset) + 1;
      var value = data[index];
      return value;
    }
    private int ReadPending(byte[] target, int targetOffset, int count)
    {
      // Limits the copy to the pending count: with 3 pending and count 10, only 3 bytes are copied
      // and 3 is returned.
      count = MathMinProxy.j(pending.A, count, 269, 383);
      nFj.x<Array, Array>(buffer, this.offset, target, targetOffset, count, 682, 762);
      this.offset += count;
      var self = this;
      var remaining = self.pending.A - count;
      self.pending.A = remaining;
      var read = count;
      return read;
    }
    /// <summary>
    /// Stores only the low 8 bits but returns the original argument, so S(300) buffers the byte 44
    /// and returns 300.
    /// </summary>
    public int S(int value)
    {
      var data = new byte[1];
      (data as byte[])[0] = (byte) value;
      P(data as byte[]);
      var result = value;
      return result;
    }
    public int P(byte[] data)
    {
      var count = J(data, 0, data.Length);
      return count;
    }
    /// <summary>
    /// Compacts, then appends: the unread pending bytes move to index 0 so new data lands right
    /// after them and the buffer's front space is reused.
    /// </summary>
    public int J(byte[] data, int dataOffset, int count)
    {
      // Example: with pending 3 at offset 5, bytes 5..7 move to 0..2 and offset becomes 0;
      // appending 2 bytes then fills 3..4 and pending becomes 5.
      nFj.x<Array, Array>(buffer, this.offset, buffer, 0, pending.A, 600, 520);
      this.offset = 0;
      // The appended bytes must fit after the pending ones within the buffer size fixed in the
      // constructor, 1024 by default.
      nFj.x<Array, Array>(data, dataOffset, buffer, pending.A, count, 538, 586);
      var self = this;
      var total = self.pending.A + count;
      self.pending.A = total;
      var result = count;
      return result;
    }
  }
  /// <summary>
  /// Reads proxy settings from HKEY_CURRENT_USER Internet Settings and looks up the entry for a
  /// given scheme.
  /// </summary>
  internal sealed class Riu
  {
    private const string InternetSettingsKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";
    internal static string K(string scheme)
    {
      var proxy = O(scheme);
      // When no entry matches the scheme, K returns an empty string and H returns 0.
      var host = (proxy as RiZ) != null ? (proxy as RiZ).P : "";
      return (object) host as string;
    }
    internal static int H(string scheme)
    {
      var proxy = O(scheme);
      int port;
      if((proxy as RiZ) != null)
      {
        port = (proxy as RiZ).v;
      }
      else {
        port = 0;
      }
      return port;
    }
    /// <summary>
    /// Any exception while opening the key or reading the value yields an empty string instead of
    /// propagating.
    /// </summary>
    private static string ReadValue(Microsoft.Win32.RegistryKey root, string subKey, string name)
    {
      object value;
      try
      {
        value = nXk.Y<object>(nQR.S<string, Microsoft.Win32.RegistryKey>(Ekv.f<Microsoft.Win32.RegistryKey, string>(root, subKey, 'Ȓ', 570), name, ')', 38), 781, '̀');
      }
      catch
      {
        value = "";
      }
      return value as string;
    }
    private static string[] GetProxyServers()
    {
      object servers;
      // Only the exact value "0" disables the list; any other ProxyEnable value, including the
      // empty string from a failed read, leads on to reading ProxyServer.
      var enabled = !StringEqualsProxy.Q<string, string>(ReadValue(Microsoft.Win32.Registry.CurrentUser, InternetSettingsKey, "ProxyEnable"), "0", 470, 492);
      if(!enabled)
      {
        servers = new string[0];
      } else {
        var setting = ReadValue(Microsoft.Win32.Registry.CurrentUser, InternetSettingsKey, "ProxyServer");
        // ProxyServer holds entries separated by ';', and each piece is later parsed by RiZ.
        object separators = new char[1];
        (separators as char[])[0] = ';';
        servers = StringSplitProxy.g<string>(setting, (char[]) separators, 132, 'ë');
      }
      return servers as string[];
    }
    /// <summary>
    /// Passes the scheme through the same helper that RiZ applies to its own scheme part, then
    /// returns the first entry whose W compares equal, or null when none does.
    /// </summary>
    internal static RiZ O(string scheme)
    {
      var servers = GetProxyServers();
      scheme = Http2ConnectionState.T<string>(scheme, 666, 'ʽ');
      object found = null;
      string[] list = servers as string[];
      int index = 0;
      while(!(index >= list.Length))
      {
        var proxy = new RiZ(list[index]);
        bool differs = !StringEqualsProxy.Q<string, string>(scheme, proxy.W, 318, 260);
        if(!differs)
        {
          found = proxy;
          break;
        }
        index++;
      }
      return found as RiZ;
    }
    /// <summary>
    /// Parses every configured entry, in registry order, with no filtering by scheme.
    /// </summary>
    internal static RiZ[] u()
    {
      var servers = GetProxyServers();
      object proxies = new RiZ[(servers as string[]).Length];
      int index = 0;
      while(index < (servers as string[]).Length)
      {
        (proxies as RiZ[])[index] = new RiZ((servers as string[])[index]);
        index++;
      }
      var result = (RiZ[]) proxies;
      return (RiZ[]) result;
    }
  }
  /// <summary>
  /// One proxy entry of the form scheme=host:port, where the scheme part and the port are both
  /// optional.
  /// </summary>
  internal sealed class RiZ
  {
    internal string W;
    internal string P;
    internal int v;
    internal RiZ(string entry)
    {
      var equalsIndex = StringIndexOfProxy.V<string>(entry, '=', 'ϡ', 940);
      // Without '=' the whole entry is host:port and the scheme defaults to "http".
      W = equalsIndex == -1 ? "http" : Http2ConnectionState.T<string>(Rpj.t<string>(entry, 0, equalsIndex, 665, 'ʁ'), 593, 'ɶ');
      // The pre-increment makes the search start just after '=', or at index 0 when there was
      // none. For "https=host:8080", equalsIndex 5 makes the search begin at 6, the colon is found
      // at 10, and the host spans 10 - 6 = 4 chars.
      var colonIndex = SY.n<string>(entry, ':', ++equalsIndex, 8, 71);
      if(colonIndex == -1)
      {
        P = RjB.m<string>(entry, equalsIndex, 128, 179);
      } else {
        P = Rpj.t<string>(entry, equalsIndex, colonIndex - equalsIndex, 515, 'ț');
        try {
          // Parses everything after the colon, "8080" in the example; a port that fails to parse
          // is swallowed, leaving v at 0.
          v = int.Parse(entry.Substring(++colonIndex));
        }
        catch {}
      }
    }
  }
  /// <summary>
  /// TCP IPv4 listener: the parameterized constructors bind and start listening at once, while the
  /// parameterless one only creates the socket.
  /// </summary>
  internal sealed class Ruk
  {
    private int timeout;
    private DsaKeyComponents.ListenerSocketHolder listener;
    internal Ruk(int port, int backlog, System.Net.IPAddress address)
    {
      listener.a = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
      timeout = 0;
      SocketBindProxy.E<System.Net.EndPoint, System.Net.Sockets.Socket>(listener.a, new System.Net.IPEndPoint(address, port), 799, 868);
      SocketListenProxy.t<System.Net.Sockets.Socket>(listener.a, backlog, 356, 'Ĵ');
    }
    internal Ruk(int port, int backlog, string address) : this(port, backlog, Asn1Codec.IpAddressResolver.ResolveHost(address))
    {
    }
    internal Ruk(int port, int backlog) : this(port, backlog, Asn1Codec.IpAddressResolver.GetLocalHostAddress())
    {
    }
    /// <summary>
    /// Uses a default backlog of 50 on the address the resolver gives for the local host.
    /// </summary>
    internal Ruk(int port) : this(port, 50, Asn1Codec.IpAddressResolver.GetLocalHostAddress())
    {
    }
    /// <summary>
    /// After this constructor, call S to bind and then L(int) to listen, in that order, before
    /// accepting.
    /// </summary>
    internal Ruk()
    {
      listener.a = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
      this.timeout = 0;
    }
    internal void P(int value)
    {
      this.timeout = value;
    }
    internal System.Net.IPAddress T()
    {
      var address = Xp.u<System.Net.IPEndPoint>((System.Net.IPEndPoint)(object)MelmeTro.BeldeVio.DataServices.e<System.Net.Sockets.Socket>(listener.a, 946, 'ε'), 'ȏ', 539);
      return (System.Net.IPAddress) address;
    }
    internal int B()
    {
      var port = iE.C<System.Net.IPEndPoint>((System.Net.IPEndPoint)(object)MelmeTro.BeldeVio.DataServices.e<System.Net.Sockets.Socket>(listener.a, 8, '\u000f'), 936, 926);
      return port;
    }
    internal System.Net.Sockets.Socket L()
    {
      object accepted;
      // A timeout of 0 is passed to the wait as -1; otherwise it is multiplied by 1000, so P(5)
      // gives 5000.
      var timedOut = !dB.G<System.Net.Sockets.Socket>(listener.a, this.timeout == 0 ? -1 : this.timeout * 1000, System.Net.Sockets.SelectMode.SelectRead, 448, 401);
      if(!timedOut)
      {
        accepted = FYM.e<System.Net.Sockets.Socket>(listener.a, 'ǽ', 409);
      } else {
        // A wait that reports nothing ready throws RuE rather than returning null.
        throw new RuE();
      }
      return accepted as System.Net.Sockets.Socket;
    }
    /// <summary>
    /// Starts an asynchronous accept; u(IAsyncResult) must be given the result this returns to
    /// obtain the accepted socket.
    /// </summary>
    internal System.IAsyncResult L(System.AsyncCallback callback, object state)
    {
      var result = uF.h<System.Net.Sockets.Socket, object, System.AsyncCallback>(listener.a, callback, state, 937, 'ϸ');
      return result as System.IAsyncResult;
    }
    internal System.Net.Sockets.Socket u(System.IAsyncResult result)
    {
      var accepted = ui.x<System.Net.Sockets.Socket, System.IAsyncResult>(listener.a, result, 'ʽ', 682);
      return accepted as System.Net.Sockets.Socket;
    }
    internal void u()
    {
      HT.f<System.Net.Sockets.Socket>(listener.a, 638, 'ȝ');
    }
    internal void K(System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name, int value)
    {
      MelmeTro.ApiOps.Update.x<System.Net.Sockets.Socket>(listener.a, level, name, value, 593, 539);
    }
    internal void S(int port, System.Net.IPAddress address)
    {
      SocketBindProxy.E<System.Net.EndPoint, System.Net.Sockets.Socket>(listener.a, new System.Net.IPEndPoint(address, port), 715, 688);
    }
    internal void L(int backlog)
    {
      SocketListenProxy.t<System.Net.Sockets.Socket>(listener.a, backlog, 676, '˴');
    }
  }
  /// <summary>
  /// Thrown by Ruk.L() when the wait before accepting reports no pending connection.
  /// </summary>
  internal sealed class RuE : System.Exception
  {
    internal RuE() : base("Socket IO interrupted.")
    {
    }
  }
}
