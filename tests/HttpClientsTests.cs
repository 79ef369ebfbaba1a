using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The HTTP-family, mail and DNS clients of Asn1Codec against local servers.</summary>
  public class HttpClientsTests
  {
    [Fact]
    public void DnsQueryOverTcpReadsTheAddressRecord()
    {
      var dns = new Asn1Codec.DnsRecordProxy();
      dns.WriteString("127.0.0.1");
      dns.SetValue(5353);
      dns.GetValueByName("ConnectionMode=2");
      dns.SetTimeout(10);
      dns.Load("melmetro.test");
      Assert.Equal(1, dns.GetRecordTotal());
      Assert.Equal("127.0.0.2", dns.ReadRecord(0, "ADDRESS"));
    }
  
    private sealed class WsEvents : Asn1Codec.ConnectionListener
    {
      public readonly List<string> Log = new List<string>();
      public void OnConnected(int code, string description) { lock (Log) Log.Add("connected " + code); }
      public void OnConnectionStatus(string e, int code, string description) { }
      public void OnDataIn(int opcode, byte[] data, bool last) { lock (Log) Log.Add("in " + Encoding.UTF8.GetString(data)); }
      public void OnDisconnected(int code, string description) { lock (Log) Log.Add("closed " + code); }
      public void OnError(int code, string description) { lock (Log) Log.Add("error " + code); }
      public void OnHeader(string field, string value) { }
      public void OnReadyToSend() { }
      public void OnRedirect(string location, bool[] accept) { }
      public void OnSetCookie(string n, string v, string e, string d, string p, bool s) { }
      public void WriteBase(string p0) { }
      public void WriteBaseBinary(byte[] p0, string p1, string p2, string p3, bool[] p4) { }
    }

    /// <summary>A WebSocket server for one client: the handshake, then each text frame echoed back until a close.</summary>
    private static int StartEchoServer(bool wrongKey = false)
    {
      var server = new TcpListener(IPAddress.Loopback, 0);
      server.Start();
      new Thread(() =>
      {
        using (var client = server.AcceptTcpClient())
        {
          var stream = client.GetStream();
          var head = new StringBuilder();
          while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)stream.ReadByte());
          string key = head.ToString().Split(new[] { "\r\n" }, 0).First(l => l.StartsWith("Sec-WebSocket-Key:")).Substring(18).Trim();
          string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
          byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + (wrongKey ? "AAAA" : accept) + "\r\n\r\n");
          stream.Write(reply, 0, reply.Length);
          while (true)
          {
            int op = stream.ReadByte() & 15, len = stream.ReadByte() & 127;
            byte[] mask = new byte[4], data = new byte[len];
            stream.Read(mask, 0, 4);
            for (int i = 0; i < len; i++) data[i] = (byte)(stream.ReadByte() ^ mask[i % 4]);
            var frame = new List<byte> { (byte)(0x80 | op), (byte)len };
            frame.AddRange(data);
            stream.Write(frame.ToArray(), 0, frame.Count);
            if (op == 8) break;
          }
        }
        server.Stop();
      }) { IsBackground = true }.Start();
      return ((IPEndPoint)server.LocalEndpoint).Port;
    }

    [Fact]
    public void WebSocketHandshakeAndEcho()
    {
      var events = new WsEvents();
      var ws = new Asn1Codec.WebSocketClient(events, events);
      ws.SetTimeoutValue(10);
      ws.ConnectUrl("ws://127.0.0.1:" + StartEchoServer() + "/echo");
      Assert.True(ws.IsConnected());
      ws.SendText("hello");
      for (int i = 0; i < 100 && !events.Log.Contains("in hello"); i++) ws.WaitBriefly();
      ws.Close();
      Assert.Equal(new[] { "connected 0", "in hello", "closed 1000" }, events.Log);
    }

    [Fact]
    public void WebSocketRefusesAWrongAcceptKey()
    {
      var events = new WsEvents();
      var ws = new Asn1Codec.WebSocketClient(events, events);
      ws.SetTimeoutValue(10);
      ws.ConnectUrl("ws://127.0.0.1:" + StartEchoServer(true) + "/echo");
      Assert.False(ws.IsConnected());
      Assert.Equal("error 4003", events.Log[0]);
    }
  }
}
