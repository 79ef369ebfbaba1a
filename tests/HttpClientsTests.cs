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

    /// <summary>Each field of one record reads its own value (.ci/run gives melmetro.test an MX record).</summary>
    [Fact]
    public void DnsQueryReadsEachFieldOfAnMxRecord()
    {
      var dns = new Asn1Codec.DnsRecordProxy();
      dns.WriteString("127.0.0.1");
      dns.SetValue(5353);
      dns.GetValueByName("ConnectionMode=2");
      dns.SetTimeout(10);
      dns.SetRecordType(Asn1Codec.DnsRecordProxy.RecordMx);
      dns.Load("melmetro.test");
      Assert.Equal("mail.melmetro.test", dns.ReadRecord(0, "EXCHANGE"));
      Assert.Equal("10", dns.ReadRecord(0, "PREFERENCE"));
    }

    /// <summary>A NAPTR record's flags, services and regexp are character strings, each read on its own.</summary>
    [Fact]
    public void DnsNaptrRecordReadsItsCharacterStrings()
    {
      byte[] data = new byte[] { 0, 10, 0, 100, 1, (byte)'U', 7 }.Concat(Encoding.ASCII.GetBytes("E2U+sip"))
        .Concat(new byte[] { 14 }).Concat(Encoding.ASCII.GetBytes("!^.*$!sip:a@b!")).Concat(new byte[] { 0 }).ToArray();
      var record = new Asn1Codec.DnsResourceRecord(data, 0, data.Length, "", 0, 35);
      Assert.Equal("U", Encoding.ASCII.GetString(record.GetFieldBytes("FLAGS")));
      Assert.Equal("E2U+sip", Encoding.ASCII.GetString(record.GetFieldBytes("SERVICES")));
      Assert.Equal("!^.*$!sip:a@b!", Encoding.ASCII.GetString(record.GetFieldBytes("REGEXP")));
    }

    /// <summary>The XMPP component logs in to the prosody that .ci/run starts on 127.0.0.1:15222 (user alice on
    /// melmetro.test, SASL PLAIN): it reads the server's stream features by relative paths. The accessor names are the
    /// first commit's: SetLocalAddress sets the server, SetLocalPort its port, SetBody the domain, SetKeepAliveInterval
    /// the timeout, AddOption connects with user and password.</summary>
    [Fact]
    public void XmppAgentLogsInToTheLocalServer()
    {
      using (var xmpp = new Asn1Codec.XmppAgent())
      {
        xmpp.SetLocalAddress("127.0.0.1");
        xmpp.SetLocalPort(15222);
        xmpp.SetBody("melmetro.test");
        xmpp.SetKeepAliveInterval(10);
        xmpp.AddOption("alice", "alice-pw");
        Assert.True(xmpp.IsConnected());
      }
    }

    /// <summary>A roster push sets the contact's entry in alice's list: bob and carol are added, bob is pushed again
    /// with another group, carol is removed (.ci/run registers bob and carol). SendCommand adds or updates a contact,
    /// AppendRecord removes it; GetContactName reads the address, GetContactSubscription the name, GetContactJid the groups
    /// (in the server's order).</summary>
    [Fact]
    public void XmppRosterPushesReplaceTheContactsEntry()
    {
      using (var xmpp = new Asn1Codec.XmppAgent())
      {
        xmpp.SetLocalAddress("127.0.0.1");
        xmpp.SetLocalPort(15222);
        xmpp.SetBody("melmetro.test");
        xmpp.SetKeepAliveInterval(10);
        xmpp.AddOption("alice", "alice-pw");
        xmpp.AppendRecord("bob@melmetro.test", "", "");
        xmpp.AppendRecord("carol@melmetro.test", "", "");
        Func<string> list = () => string.Join(" ", Enumerable.Range(0, xmpp.GetContactCount())
          .Select(i => xmpp.GetContactName(i) + "/" + xmpp.GetContactSubscription(i) + "/"
            + string.Join(",", xmpp.GetContactJid(i).Split(',').OrderBy(g => g))));
        // A call returns on the server's next stanza, which can be the answer to the call before it; its push
        // follows, and is applied on the receiving thread (a new entry is blank for a moment there).
        Action<string> expect = want =>
        {
          for (int i = 0; i < 50; i++)
          {
            try { if (list() == want) break; } catch (NullReferenceException) { }
            Thread.Sleep(100);
          }
          Assert.Equal(want, list());
        };
        xmpp.SendCommand("bob@melmetro.test", "Bob", "friends");
        xmpp.SendCommand("carol@melmetro.test", "Carol", "work");
        expect("bob@melmetro.test/Bob/friends carol@melmetro.test/Carol/work");
        xmpp.SendCommand("bob@melmetro.test", "Bob", "family");
        expect("bob@melmetro.test/Bob/family,friends carol@melmetro.test/Carol/work");
        xmpp.AppendRecord("carol@melmetro.test", "", "");
        expect("bob@melmetro.test/Bob/family,friends");
        xmpp.AppendRecord("bob@melmetro.test", "", "");
      }
    }
  
    /// <summary>A message with attachments is built in a temporary file, which the transfer base sends dot-stuffed.</summary>
    [Fact]
    public void MailComponentSendsAMessageWithAnAttachmentThroughAFileDotStuffed()
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      string data = null;
      var peer = new Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        {
          var reader = new System.IO.StreamReader(client.GetStream(), Encoding.ASCII);
          var writer = new System.IO.StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
          writer.WriteLine("220 peer");
          for (string line; (line = reader.ReadLine()) != null && line != "QUIT";)
          {
            if (line != "DATA") { writer.WriteLine("250 OK"); continue; }
            writer.WriteLine("354 go on");
            var body = new StringBuilder();
            while ((line = reader.ReadLine()) != null && line != ".") body.Append(line).Append("\r\n");
            data = body.ToString();
            writer.WriteLine("250 queued");
          }
          writer.WriteLine("221 bye");
        }
      }) { IsBackground = true };
      peer.Start();
      string path = System.IO.Path.GetTempFileName();
      System.IO.File.WriteAllText(path, "attached");
      var mail = new Asn1Codec.MailClientSettings();
      mail.SetRawText("127.0.0.1");
      mail.SetActionCode(((IPEndPoint)listener.LocalEndpoint).Port);
      mail.SetSenderAddress("sender@mail.example");
      mail.SetHostName("ann@mail.example");
      mail.SetSubject("First line.\r\n.Second line.");
      mail.AddAttachment(path);
      mail.Send();
      peer.Join(5000);
      listener.Stop();
      System.IO.File.Delete(path);
      Assert.Contains("quoted-printable\r\n\r\nFirst line.\r\n..Second line.\r\n", data);
      Assert.Contains("base64\r\n\r\nYXR0YWNoZWQ=\r\n", data);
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

    private sealed class WsListener : Asn1Codec.MessageHandlerBase2
    {
      public string Received = "";
      public override void OnBinaryFlagged(int format, byte[] data, bool last) { Received += Encoding.UTF8.GetString(data); }
    }

    /// <summary>An older-format frame: a 0xFF lead byte, a one-byte length, then that many payload bytes.</summary>
    [Fact]
    public void AnOlderFormatFrameReadsItsOneByteLength()
    {
      var frame = new Asn1Codec.WebSocketFrame();
      frame.SetOpcode(0);
      Assert.Equal(5, frame.Parse(new byte[] { 0xFF, 3, (byte)'a', (byte)'b', (byte)'c' }, 0));
      Assert.True(frame.IsComplete());
      Assert.Equal("abc", frame.GetPayloadText());
    }

    /// <summary>The WebSocket component connects to the host given for a URL naming another, and gets its text echoed.</summary>
    [Fact]
    public void WebSocketComponentConnectsToAHostAndEchoes()
    {
      var events = new WsListener();
      using (var ws = new Asn1Codec.ConnectionSettings6(events))
      {
        ws.SetTimeout(10);
        ws.ConnectTo("127.0.0.1", "ws://echo.invalid:" + StartEchoServer() + "/echo");
        Assert.True(ws.IsConnected());
        ws.SendText("hello");
        for (int i = 0; i < 100 && events.Received == ""; i++) ws.DoEvents();
        ws.Disconnect();
        Assert.Equal("hello", events.Received);
      }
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
      /// <summary>Dovecot on a free loopback port: user ann (password secret), one message in her INBOX.</summary>
    private sealed class ImapServer : IDisposable
    {
      public readonly int Port;
      private readonly string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "imap" + Guid.NewGuid().ToString("N"));
      private readonly System.Diagnostics.Process process;
      public ImapServer(string body = "At noon?\r\n")
      {
        var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); Port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
        string box = System.IO.Path.Combine(dir, "mail/ann/Maildir");
        foreach (var d in new[] { "cur", "new", "tmp" }) System.IO.Directory.CreateDirectory(System.IO.Path.Combine(box, d));
        System.IO.File.WriteAllText(System.IO.Path.Combine(box, "cur/1.host:2,"), "From: bob@mail.example\r\nTo: ann@mail.example\r\nSubject: Lunch\r\nDate: Mon, 14 Dec 2026 10:00:00 +0000\r\n\r\n" + body);
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "passwd"), "ann:{PLAIN}secret::::::\n");
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "dovecot.conf"), string.Join("\n", "protocols = imap", "listen = 127.0.0.1", "ssl = no",
          "base_dir = " + dir + "/run", "state_dir = " + dir + "/state", "log_path = " + dir + "/log", "disable_plaintext_auth = no",
          "mail_location = maildir:" + dir + "/mail/%u/Maildir", "passdb {", " driver = passwd-file", " args = " + dir + "/passwd", "}",
          "userdb {", " driver = static", " args = uid=65534 gid=65534 home=" + dir + "/mail/%u", "}",
          "service imap-login {", " chroot =", " inet_listener imap {", "  port = " + Port, " }", " inet_listener imaps {", "  port = 0", " }", "}",
          "service anvil {", " chroot =", "}", ""));
        System.Diagnostics.Process.Start("chmod", "-R 777 " + dir).WaitForExit();
        process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dovecot", "-F -c " + dir + "/dovecot.conf") { UseShellExecute = false });
        for (int i = 0; i < 100; i++)
        {
          try { using (new TcpClient("127.0.0.1", Port)) return; } catch (SocketException) { Thread.Sleep(100); }
        }
      }
      public void Dispose() { process.Kill(); process.WaitForExit(); try { System.IO.Directory.Delete(dir, true); } catch (System.IO.IOException) { } }
    }

    private static Asn1Codec.ImapClient NewImap(int port, string password)
    {
      var imap = new Asn1Codec.ImapClient();
      imap.SetRemoteHost("127.0.0.1");
      imap.SetPort(port);
      imap.SetUser("ann");
      imap.SetPassword(password);
      return imap;
    }

    [Fact]
    public void ImapClientListsSelectsAndFetchesAMessageFromDovecot()
    {
      using (var server = new ImapServer())
      using (var imap = NewImap(server.Port, "secret"))
      {
        imap.Connect();
        imap.SetMailbox("*");
        imap.ListFolders();
        Assert.Equal(1, imap.GetAttachmentCount());
        Assert.Equal("INBOX", imap.GetAttachmentPrimary(0));
        imap.SetMailbox("INBOX");
        imap.SelectFolder();
        Assert.Equal(1, imap.GetMessageCount());
        Assert.True(imap.GetUidValidity() > 0);
        imap.SetMessageSet("1");
        imap.Status();
        Assert.Equal("Lunch", imap.GetMessageSubject());
        Assert.Contains("bob@mail.example", imap.GetMessageFrom());
        imap.FetchMessage();
        Assert.Equal("At noon?\r\n", imap.GetMessageText());
        imap.Disconnect();
      }
    }

    /// <summary>A gpg key in a new folder (its pubring.gpg and secring.gpg) and a text it clear-signs there (m.asc).</summary>
    private static string GpgClearSigned(string text)
    {
      string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pgp" + Guid.NewGuid().ToString("N")), g = "gpg --batch -q --homedir " + dir + " --passphrase '' --pinentry-mode loopback ";
      System.IO.Directory.CreateDirectory(dir);
      System.Diagnostics.Process.Start("sh", "-c \"" + g + "--quick-gen-key ann@mail.example rsa2048 sign never && " + g + "--export > " + dir + "/pubring.gpg && " + g
        + "--export-secret-keys > " + dir + "/secring.gpg && printf '" + text + "' | " + g + "--clearsign > " + dir + "/m.asc; gpgconf --homedir " + dir + " --kill gpg-agent\"").WaitForExit();
      return dir;
    }

    /// <summary>The PGP mail checker fetches a clear-signed message from dovecot and verifies it; tampered, it is refused.</summary>
    [Theory]
    [InlineData("pay 10", null)]
    [InlineData("pay 99", 119)]
    public void PgpVerifierChecksTheMessageItFetches(string sent, int? error)
    {
      string dir = GpgClearSigned("pay 10");
      using (var server = new ImapServer(System.IO.File.ReadAllText(dir + "/m.asc").Replace("pay 10", sent)))
      {
        var mail = new Asn1Codec.PgpVerifier(null, new object());
        mail.IsIndenting().Add(new Asn1Codec.PgpKey2(dir, "*"));
        mail.SetRemoteHost("127.0.0.1");
        mail.SetRemotePort(server.Port);
        mail.SetPartId("ann");
        mail.SetLocalFileName("secret");
        mail.GetConnectionTimeout();
        mail.SetBodyText("INBOX");
        mail.FetchHeaders();
        mail.SetSearchResults("1");
        mail.CloseCommand();
        mail.AppendCommand();
        var failure = Record.Exception(() => mail.Verify());
        Assert.Equal(error, (failure as Asn1Codec.OpmlException)?.GetCode());
        if (error == null) Assert.Equal("pay 10", mail.GetDataText());
      }
      System.IO.Directory.Delete(dir, true);
    }

    [Fact]
    public void ImapClientReportsARefusedLogin()
    {
      using (var server = new ImapServer())
      using (var imap = NewImap(server.Port, "wrong"))
      {
        var error = Assert.Throws<Asn1Codec.AgentWrapperException>(() => imap.Connect());
        Assert.Contains("AUTHENTICATIONFAILED", error.Message);
      }
    }
  }
}
