using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The small network components of 002 Asn1Codec: the syslog forwarder and the trace sockets.</summary>
  public class NetComponentsTests : IDisposable
  {
    private readonly string trace = Path.Combine(Path.GetTempPath(), "nettrace-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      if (File.Exists(trace)) File.Delete(trace);
    }

    [Fact]
    public void SyslogForwarderSendsMessageToListener()
    {
      using (var collector = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
      using (var forwarder = new Asn1Codec.SyslogForwarder())
      {
        forwarder.SetAddress("127.0.0.1");
        // The forwarder's "Ttl" is the remote port.
        forwarder.SetTtl(((IPEndPoint)collector.Client.LocalEndPoint).Port);
        forwarder.Send(1, 5, "link up");
        collector.Client.ReceiveTimeout = 5000;
        var from = new IPEndPoint(IPAddress.Any, 0);
        string line = Encoding.UTF8.GetString(collector.Receive(ref from));
        Assert.Matches(@"^<13>[A-Z][a-z]{2} ( \d|\d\d) \d\d:\d\d:\d\d \S+ link up$", line);
      }
    }

    /// <summary>Sends "hello" over the socket the session wraps to a loopback echo server; returns the answer.</summary>
    private string RecordEcho(string mode)
    {
      var server = new TcpListener(IPAddress.Loopback, 0);
      server.Start();
      var echo = new Thread(() =>
      {
        using (var client = server.AcceptTcpClient())
        {
          var buffer = new byte[64];
          int n = client.GetStream().Read(buffer, 0, buffer.Length);
          client.GetStream().Write(buffer, 0, n);
        }
      });
      echo.Start();
      try
      {
        return Converse(new Asn1Codec.TraceSession(trace + ";" + mode), server.LocalEndpoint);
      }
      finally { echo.Join(); server.Stop(); }
    }

    private static string Converse(Asn1Codec.TraceSession session, EndPoint to)
    {
      using (session)
      {
        var socket = session.WrapSocket(new Asn1Codec.SocketBase(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
        socket.Connect(to);
        byte[] hello = Encoding.ASCII.GetBytes("hello\r\n");
        Assert.Equal(7, socket.Send(hello, 0, hello.Length, SocketFlags.None));
        var received = new byte[64];
        int count = socket.EndReceive(socket.BeginReceive(received, 0, received.Length, SocketFlags.None, done => { }, null));
        socket.Close();
        return Encoding.ASCII.GetString(received, 0, count);
      }
    }

    [Fact]
    public void RecordingSocketWritesWhatPassesThroughEchoConnection()
    {
      Assert.Equal("hello\r\n", RecordEcho("record"));
      string log = File.ReadAllText(trace);
      Assert.Contains("|Method=Connect|Exception=null", log);
      Assert.Matches(@"\|Method=Send\|Exception=null\|Return=7\|DataChunkSize=7\r?\nhello\r\n", log);
      Assert.Matches(@"\|Method=EndReceive\|Exception=null\|Return=7\|DataChunkSize=7\r?\nhello\r\n", log);
      Assert.Contains("|Method=Close|Exception=null", log);
    }

    [Fact]
    public void ReplaySocketPlaysBackRecordedAnswerWithoutServer()
    {
      RecordEcho("record");
      // Nothing listens on port 9 of this host: the answer comes from the trace.
      Assert.Equal("hello\r\n", Converse(new Asn1Codec.TraceSession(trace + ";replay"), new IPEndPoint(IPAddress.Loopback, 9)));
    }

    [Fact]
    public void ReplayThroughTraceServerSendsTraceAndConnectsWhereServerSays()
    {
      File.WriteAllText(trace, "recorded");
      string request = null;
      var control = new TcpListener(IPAddress.Loopback, 55555);
      var replay = new TcpListener(IPAddress.Loopback, 0);
      control.Start();
      replay.Start();
      var server = new Thread(() =>
      {
        using (var client = control.AcceptTcpClient())
        {
          var buffer = new byte[4096];
          int n = 0;
          while (!Encoding.ASCII.GetString(buffer, 0, n).EndsWith("\r\n\r\nrecorded")) n += client.GetStream().Read(buffer, n, buffer.Length - n);
          request = Encoding.ASCII.GetString(buffer, 0, n);
          byte[] answer = Encoding.ASCII.GetBytes("ipaddress: 127.0.0.1\r\nipport: " + ((IPEndPoint)replay.LocalEndpoint).Port + "\r\nresult: ok\r\n");
          client.GetStream().Write(answer, 0, answer.Length);
          using (var played = replay.AcceptTcpClient())
          {
            n = played.GetStream().Read(buffer, 0, buffer.Length);
            played.GetStream().Write(buffer, 0, n);
          }
        }
      });
      server.Start();
      try
      {
        var to = new IPEndPoint(IPAddress.Loopback, 9);
        Assert.Equal("hello\r\n", Converse(new Asn1Codec.TraceSession(trace + ";replay;serveraddress:127.0.0.1"), to));
      }
      finally { server.Join(); control.Stop(); replay.Stop(); }
      Assert.Equal("SocketTraceParams: SocketTraceParams=" + trace + ";replay;\r\nContent-Length: 8\r\n\r\nrecorded", request);
    }

    [Fact]
    public void RecordingSocketLogsRefusedConnectAndRethrows()
    {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      var closed = (IPEndPoint)probe.LocalEndpoint;
      probe.Stop();
      using (var session = new Asn1Codec.TraceSession(trace + ";record"))
      {
        var socket = session.WrapSocket(new Asn1Codec.SocketBase(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
        Assert.Throws<SocketException>(() => socket.Connect(closed));
      }
      Assert.Contains("|Method=Connect|Exception=System.Net.Sockets.SocketException:10061", File.ReadAllText(trace));
    }
      private sealed class HopLog : Asn1Codec.TraceListener, Asn1Codec.PacketSink
    {
      public readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();
      public void WriteMessage(int code, string data) { Lines.Add("error " + code + " " + data); }
      public void WriteEvent(int code, string data, int level) { Lines.Add("hop " + code + " " + data); }
      public void WriteEntry(int level, int code, string data) { Lines.Add("name " + level + " " + data); }
      public void OnPacket(int code, int type, byte[] data, int length, string description) { Lines.Add("packet " + code + " " + length + " " + description + " " + Encoding.ASCII.GetString(data)); }
      public void OnError(int code, string description) { Lines.Add("error " + code + " " + description); }
      public void OnComplete() { }
    }

    [Fact]
    public void TracerouteToLoopbackEndsAtFirstHop()
    {
      var log = new HopLog();
      var trace = new Asn1Codec.TracerouteSession(log, new object());
      trace.RunTrace("127.0.0.1");
      Assert.Equal(new[] { "hop 1 127.0.0.1" }, log.Lines);
      Assert.Equal(1, trace.AcquireMasterThread().Count);
    }

    [Fact]
    public void AClonedHopIsChangedWithoutChangingTheOriginal()
    {
      var hop = new Asn1Codec.HopRecord("10.0.0.1", "", 5);
      hop.SetHostName("gw");
      var copy = (Asn1Codec.HopRecord)hop.Clone();
      copy.SetAddress("10.0.0.2");
      copy.SetLatency(7);
      copy.SetHostName("next");
      Assert.Equal("10.0.0.1 5 gw", hop.GetAddress() + " " + hop.GetLatency() + " " + hop.GetHostName());
      Assert.Equal("10.0.0.2 7 next", copy.GetAddress() + " " + copy.GetLatency() + " " + copy.GetHostName());
    }
      [Fact]
    public void IcmpEchoOverRawSocketGetsReplyFromLoopback()
    {
      var log = new HopLog();
      var icmp = new Asn1Codec.IcmpSocket(log, new object());
      icmp.SetQosFlags(8);
      icmp.SetRemoteHost("127.0.0.1");
      icmp.SetMasterThreadEnabled(true);
      try
      {
        icmp.SendData(Encoding.ASCII.GetBytes("\0\u0001\0\u0001ping"), 0, 8);
        for (int i = 0; i < 50 && !log.Lines.Exists(l => l.StartsWith("packet 0 ")); i++) Thread.Sleep(100);
      }
      finally { icmp.SetMasterThreadEnabled(false); }
      Assert.Contains("packet 0 1 127.0.0.1 \0\u0001\0\u0001ping", log.Lines);
    }
      [Fact]
    public void IcmpMessageLongerThanMaxMessageSizeIsRefused()
    {
      var icmp = new Asn1Codec.IcmpSocket(null, new object());
      icmp.SetQosFlags(8);
      icmp.SetRemoteHost("127.0.0.1");
      icmp.SetMaxMessageSize(16);
      icmp.SetMasterThreadEnabled(true);
      try
      {
        var error = Assert.Throws<Asn1Codec.OpmlException>(() => icmp.SendData(new byte[64], 0, 64));
        Assert.Equal(118, error.GetCode());
      }
      finally { icmp.SetMasterThreadEnabled(false); }
    }

    private sealed class PacketLog : Asn1Codec.IPacketHandler
    {
      public readonly System.Collections.Generic.List<string> Lines = new System.Collections.Generic.List<string>();
      public void OnTrace(string message) { }
      public void OnError(int code, string description) { Lines.Add("error " + code + " " + description); }
      public void OnPacket(string host, int port, string community, int requestId, int errorStatus, int errorIndex,
        int version, int securityLevel, int messageId, int maxSize, int flags, int length, byte[] data) { Lines.Add("packet " + host); }
    }

    [Fact]
    public void PcapFileWithARecordCutBySnapLengthReportsEachFrame()
    {
      // Two 60-byte ARP frames; the first was cut by the snap length from 100 bytes on the wire.
      var pcap = new MemoryStream();
      var w = new BinaryWriter(pcap);
      w.Write(0xa1b2c3d4u); w.Write((ushort)2); w.Write((ushort)4); w.Write(0); w.Write(0); w.Write(60); w.Write(1);
      foreach (int wireLength in new[] { 100, 60 })
      {
        w.Write(0); w.Write(0); w.Write(60); w.Write(wireLength);
        var frame = new byte[60];
        for (int i = 0; i < 12; i++) frame[i] = 0xff;
        frame[12] = 0x08; frame[13] = 0x06;
        w.Write(frame);
      }
      File.WriteAllBytes(trace, pcap.ToArray());
      var log = new PacketLog();
      new Asn1Codec.RawPcapSniffer(log, new object()).QueryProperty(trace);
      string arp = "error 652 Invalid IP packet: (0x0806)Address Resolution Protocol (ARP).";
      Assert.Equal(new[] { arp, arp }, log.Lines);
    }

    /// <summary>Records the TCP server component's events and echoes each data chunk back, prefixed with "echo:".</summary>
    private sealed class EchoListener : APIServer.Sockets.ITcpServerListener
    {
      public APIServer.Sockets.SecureTcpServer Server;
      public string Id, Data = "";
      public readonly ManualResetEvent Gone = new ManualResetEvent(false);
      public void Connected(string id, int code, string text) { Id = id; }
      public void ConnectionRequest(string address, int port, bool[] accept) { }
      public void DataIn(string id, byte[] text, bool eol) { Data += Encoding.ASCII.GetString(text); Server.Send(id, Encoding.ASCII.GetBytes("echo:" + Encoding.ASCII.GetString(text))); }
      public void Disconnected(string id, int code, string text) { Gone.Set(); }
      public void Error(string id, int code, string text) { }
      public void ReadyToSend(string id) { }
      public void SslClientAuthentication(string id, byte[] cert, string subject, string issuer, string status, bool[] accept) { }
      public void SslStatus(string id, string message) { }
    }

    private static int FreePort()
    {
      var l = new TcpListener(IPAddress.Loopback, 0);
      l.Start();
      int port = ((IPEndPoint)l.LocalEndpoint).Port;
      l.Stop();
      return port;
    }

    /// <summary>Starts the server on a free loopback port, sends "hi" from a client (over TLS when pfx is given) and returns the answer.</summary>
    private static string EchoThroughServer(EchoListener events, byte[] pfx)
    {
      var server = new APIServer.Sockets.SecureTcpServer(events);
      events.Server = server;
      int port = FreePort();
      server.SetLocalHost("127.0.0.1");
      server.SetLocalPort(port);
      if (pfx != null)
      {
        server.SetSslCert(3, pfx, "pw", "*");
        server.SetSslStartMode(APIServer.Sockets.SecureTcpServer.SslImplicit);
      }
      server.SetListening(true);
      try
      {
        using (var client = new TcpClient("127.0.0.1", port))
        {
          Stream stream = client.GetStream();
          if (pfx != null)
          {
            var ssl = new System.Net.Security.SslStream(stream, false, (a, b, c, d) => true);
            ssl.AuthenticateAsClient("localhost");
            stream = ssl;
          }
          stream.ReadTimeout = 10000;
          stream.Write(Encoding.ASCII.GetBytes("hi"), 0, 2);
          var buffer = new byte[64];
          string answer = Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
          server.Disconnect(events.Id);
          Assert.True(events.Gone.WaitOne(10000));
          Assert.Equal(0, stream.Read(buffer, 0, buffer.Length));
          return answer;
        }
      }
      finally { server.SetListening(false); server.Dispose(); }
    }

    [Fact]
    public void TcpServerAnswersPlainClientAndDisconnectsIt()
    {
      var events = new EchoListener();
      Assert.Equal("echo:hi", EchoThroughServer(events, null));
      Assert.Equal("hi", events.Data);
    }

    [Fact]
    public void TcpServerAnswersTlsClientWithItsCertificate()
    {
      byte[] pfx = Asn1Codec.CertificateKeyExtractor.BuildPfx("CN=localhost", 3, "pw", 0, 30, null, null, null, 2048, "SHA256");
      Assert.Equal("echo:hi", EchoThroughServer(new EchoListener(), pfx));
    }

    [Fact]
    public void TcpServerOnPortInUseGivesComponentError()
    {
      var taken = new TcpListener(IPAddress.Loopback, 0);
      taken.Start();
      try
      {
        var server = new APIServer.Sockets.SecureTcpServer(new EchoListener());
        server.SetLocalHost("127.0.0.1");
        server.SetLocalPort(((IPEndPoint)taken.LocalEndpoint).Port);
        var error = Assert.Throws<Asn1Codec.AgentWrapperException>(() => server.SetListening(true));
        Assert.NotEqual(0, error.GetErrorCode());
      }
      finally { taken.Stop(); }
    }
  }
}
