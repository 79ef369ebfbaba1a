using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Asn1Codec;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>003_Asn1Codec's own classes, through the program's code.</summary>
  public class P003Tests
  {
    private static int FreePort()
    {
      TcpListener free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      int port = ((IPEndPoint)free.LocalEndpoint).Port;
      free.Stop();
      return port;
    }

    /// <summary>The status and the body, or the Location of a redirect.</summary>
    private static (int status, string body) Get(string url, string form = null)
    {
      var request = (HttpWebRequest)WebRequest.Create(url);
      request.AllowAutoRedirect = false;
      if (form != null)
      {
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        using (var writer = new StreamWriter(request.GetRequestStream()))
          writer.Write(form);
      }
      try
      {
        using (var response = (HttpWebResponse)request.GetResponse())
        using (var reader = new StreamReader(response.GetResponseStream()))
          return ((int)response.StatusCode, response.Headers["Location"] ?? reader.ReadToEnd());
      }
      catch (WebException e) when (e.Response is HttpWebResponse)
      {
        using (var reader = new StreamReader(e.Response.GetResponseStream()))
          return ((int)((HttpWebResponse)e.Response).StatusCode, reader.ReadToEnd());
      }
    }

    /// <summary>
    /// The self-host (GatewayClient over CAspNetHost, HostWorkerRequest and CHTTPContextWrapper) serves a
    /// script page of a site folder from ASP.NET (a query's or a form's inputs); a folder sends to its default
    /// document; a file that is not there, the site's .config files and its bin answer 404 before ASP.NET.
    /// </summary>
    [Fact]
    public void SelfHostServesScriptPage()
    {
      string dir = Path.Combine(Path.GetTempPath(), "melmetro-selfhost-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(dir, "bin"));
      string repo = AppDomain.CurrentDomain.BaseDirectory;
      while (!File.Exists(Path.Combine(repo, "site", "web.config")))
        repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
      File.Copy(Path.Combine(repo, "site", "web.config"), Path.Combine(dir, "web.config"));
      // As in the site: its application (MelmeTro.Global) starts the app's folders on the request thread.
      File.Copy(Path.Combine(repo, "site", "Global.asax"), Path.Combine(dir, "Global.asax"));
      File.Copy(Melmetro.Exe, Path.Combine(dir, "bin", "melmetro.exe"));
      foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
        File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)));
      File.WriteAllText(Path.Combine(dir, "list.rsd"),
        "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n<mirorel:call op=\"fileListDir\"><mirorel:push/></mirorel:call>\n");
      File.WriteAllText(Path.Combine(dir, "bin", "marker.txt"), "");
      Directory.CreateDirectory(Path.Combine(dir, "docs"));
      File.WriteAllText(Path.Combine(dir, "docs", "index.rst"), "");
      int port = FreePort();
      GatewayClient server = new GatewayClient(null);
      server.C(dir);
      server.V(port);
      server.ec();
      try
      {
        var page = Get("http://127.0.0.1:" + port + "/list.rsd?@json&dir=" + Uri.EscapeDataString(Path.Combine(dir, "bin")));
        Assert.True(page.status == 200, page.status + " " + page.body);
        Assert.Contains("marker.txt", page.body);
        // The form of a POST reaches the script as its inputs.
        var posted = Get("http://127.0.0.1:" + port + "/list.rsd?@json", "dir=" + Uri.EscapeDataString(Path.Combine(dir, "bin")));
        Assert.Equal(200, posted.status);
        Assert.Contains("marker.txt", posted.body);
        // A folder sends to its first default document that exists.
        var folder = Get("http://127.0.0.1:" + port + "/docs/");
        Assert.Equal(302, folder.status);
        Assert.EndsWith("/docs/index.rst", folder.body);
        Assert.Equal(404, Get("http://127.0.0.1:" + port + "/none.txt").status);
        // The site's settings and bin are never served, though they are there.
        Assert.Equal(404, Get("http://127.0.0.1:" + port + "/web.config").status);
        Assert.Equal(404, Get("http://127.0.0.1:" + port + "/bin/marker.txt").status);
        // A file beside the site's folder, named through an encoded "../", is not found.
        File.WriteAllText(dir + ".txt", "beside");
        Assert.Equal(404, Get("http://127.0.0.1:" + port + "/..%252f" + Path.GetFileName(dir) + ".txt").status);
      }
      finally
      {
        File.Delete(dir + ".txt");
        server.ex();
        // The site's application domain stays up after the listener stops and may still write there.
        try { Directory.Delete(dir, true); } catch (IOException) { }
      }
    }

    /// <summary>
    /// ServerListener reads WelviVel.xml three folders above its assembly and serves the folder above its
    /// bin on the PlainPort it names; a gateway that fails to start leaves the HTTP listener up; Stop closes
    /// the port; a setting saved goes back to the file. The program is loaded from such a layout.
    /// </summary>
    [Fact]
    public void ServerListenerStartsFromWelviVelXml()
    {
      string root = Path.Combine(Path.GetTempPath(), "melmetro-listener-" + Guid.NewGuid().ToString("N"));
      string site = Path.Combine(root, "www");
      Directory.CreateDirectory(Path.Combine(site, "bin"));
      string repo = AppDomain.CurrentDomain.BaseDirectory;
      while (!File.Exists(Path.Combine(repo, "site", "web.config")))
        repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
      File.Copy(Path.Combine(repo, "site", "web.config"), Path.Combine(site, "web.config"));
      File.Copy(Path.Combine(repo, "site", "Global.asax"), Path.Combine(site, "Global.asax"));
      File.Copy(Melmetro.Exe, Path.Combine(site, "bin", "melmetro.exe"));
      foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
        File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
      File.WriteAllText(Path.Combine(site, "hello.rsd"), "<mirorel:set attr=\"greeting\" value=\"hi [name]\"/><mirorel:push/>\n");
      int port = FreePort();
      File.WriteAllText(Path.Combine(root, "WelviVel.xml"),
        "<?xml version=\"1.0\"?>\n<WelviVel><PlainPort>" + port + "</PlainPort><MaxConnections>4</MaxConnections>" +
        "<EnableSSHGatway>true</EnableSSHGatway><SSHHost>127.0.0.1</SSHHost></WelviVel>\n");
      // The program's folders come from its assembly's file, so it runs in a domain based on the site's bin.
      AppDomain domain = AppDomain.CreateDomain("listener", null, new AppDomainSetup { ApplicationBase = Path.Combine(site, "bin") });
      var listener = (ListenerHost)domain.CreateInstanceAndUnwrap(typeof(ListenerHost).Assembly.FullName, typeof(ListenerHost).FullName);
      try
      {
        Assert.True(listener.Start());
        Assert.True(listener.IsListening);
        var page = Get("http://127.0.0.1:" + port + "/hello.rsd?@json&name=ann");
        Assert.True(page.status == 200, page.status + " " + page.body);
        Assert.Contains("hi ann", page.body);
      }
      finally
      {
        listener.Stop();
      }
      Assert.False(listener.IsListening);
      Assert.ThrowsAny<WebException>(() => Get("http://127.0.0.1:" + port + "/hello.rsd"));
      // A setting saved goes back to WelviVel.xml under its display name, and reads back whatever its case.
      Assert.Equal("9443", listener.SaveSetting("sslport", "9443"));
      string saved = File.ReadAllText(Path.Combine(root, "WelviVel.xml"));
      Assert.Contains("<SSLPort>9443</SSLPort>", saved);
      Assert.Contains("<PlainPort>" + port + "</PlainPort>", saved);
      try { Directory.Delete(root, true); } catch (IOException) { }
    }

    /// <summary>A setting whose value holds '&' or '<' is saved as well-formed XML that reads back the same.</summary>
    [Fact]
    public void XmlConfigSavesAValueWithAnAmpersand()
    {
      string path = Path.Combine(Path.GetTempPath(), "melmetro-config-" + Guid.NewGuid().ToString("N") + ".xml");
      var config = new ZalroRex.XmlConfig();
      config.SERVER_CONFIG = path;
      config.SetValue("note", "a&b<c");
      config.SaveSettings();
      var doc = new System.Xml.XmlDocument();
      doc.Load(path);
      Assert.Equal("a&b<c", doc.DocumentElement["note"].InnerText);
      File.Delete(path);
    }

    private static byte[] Oid(string oid)
    {
      var codec = new BerCodec();
      codec.WriteObjectId(oid);
      return codec.ToBytes();
    }

    /// <summary>
    /// The SSH client's GSSAPI mechanism: the first of the server's list (a count, then each mechanism's
    /// DER OID as an SSH string) that the mask allows (1 Kerberos, 2 NTLM, 0 all); none allowed is an error.
    /// </summary>
    [Fact]
    public void SshGssMechanismIsTheFirstTheMaskAllows()
    {
      Func<ByteBuffer> serverList = () =>
      {
        var packet = new ByteBuffer();
        packet.WriteInt32(2);
        packet.WriteByteArray(Oid("1.3.6.1.4.1.311.2.2.10"));
        packet.WriteByteArray(Oid("1.2.840.113554.1.2.2"));
        packet.Rewind();
        return packet;
      };
      Assert.Equal("NTLM", SshAlgorithms.NegotiateGssMechanism(serverList(), 0));
      Assert.Equal("Kerberos", SshAlgorithms.NegotiateGssMechanism(serverList(), 1));
      Assert.Equal("Kerberos", SshAlgorithms.GetGssMechanismName(Oid("1.2.840.113554.1.2.2")));
      var refused = Assert.Throws<OpmlException>(() => SshAlgorithms.NegotiateGssMechanism(serverList(), 4));
      Assert.Contains("Could not agree on GSSAPI Mechanism", refused.Message);
    }

    /// <summary>An empty list of ciphers or MACs is refused, not taken as "none"; "none" is had only where the list names it.</summary>
    [Fact]
    public void SshEmptyCipherOrMacListIsRefused()
    {
      Assert.Throws<OpmlException>(() => SshAlgorithms.NegotiateCipher(new string[0]));
      Assert.Throws<OpmlException>(() => SshAlgorithms.NegotiateMac(new string[0]));
      Assert.Equal(new[] { "none" }, SshAlgorithms.NegotiateCipher(new[] { "none" }));
    }

    /// <summary>
    /// SSH AES-GCM packets (RFC 5647): the length goes in clear, the rest is encrypted under the
    /// packet counter nonce with a 16-byte tag; the reader waits for a whole packet, steps its
    /// nonce as the writer does, and refuses a packet whose bytes were changed.
    /// </summary>
    [Fact]
    public void SshGcmPacketsCarryTheLengthInClearAndCountTheNonce()
    {
      byte[] key = new byte[16];
      for (int i = 0; i < key.Length; i++) key[i] = (byte)(i * 7 + 1);
      byte[] writeIv = { 1, 2, 3, 4, 0, 0, 0, 0, 0, 0, 0, 255 };
      byte[] readIv = (byte[])writeIv.Clone();
      var writer = new StringFinder(key, writeIv, 128, true);
      var reader = new StringFinder(key, readIv, 128, false);
      for (int n = 0; n < 2; n++)
      {
        // length 28: padding length byte, 11 payload bytes, 16 padding bytes; then the tag
        byte[] packet = new byte[4 + 28 + 16];
        packet[3] = 28;
        packet[4] = 16;
        for (int i = 0; i < 11; i++) packet[5 + i] = (byte)('a' + i + n);
        byte[] plain = (byte[])packet.Clone();
        Assert.Equal(packet.Length, writer.A(writeIv, packet, 0, packet.Length, packet, 0));
        Assert.Equal(28, packet[3]);
        Assert.NotEqual(plain[5], packet[5]);
        Assert.Equal(0, reader.A(readIv, packet, 0, 20, packet, 0));
        Assert.Equal(packet.Length, reader.A(readIv, packet, 0, packet.Length, packet, 0));
        Assert.Equal(plain.Take(32), packet.Take(32));
      }
      Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 0, 0, 0, 0, 0, 1, 1 }, writeIv);
      Assert.Equal(writeIv, readIv);

      byte[] next = new byte[4 + 12 + 16];
      next[3] = 12;
      next[4] = 4;
      writer.A(writeIv, next, 0, next.Length, next, 0);
      next[10] ^= 1;
      Assert.Throws<System.Security.Cryptography.CryptographicException>(() => reader.A(readIv, next, 0, next.Length, next, 0));
    }

    /// <summary>An OpenSSH server (Debian's sshd) on a free loopback port with its own RSA host key (or the lines
    /// given instead of HostKeyAlgorithms, with an ECDSA P-256 host key), one authorized RSA key ("user"; "other" is
    /// not authorized) for the user the tests run as, and password logons; ssh-rsa signatures (SHA-1), the only RSA
    /// ones the client makes, are turned back on. Stopped on Dispose.</summary>
    private sealed class OpenSshServer : IDisposable
    {
      public readonly string Dir = Path.Combine(Path.GetTempPath(), "melmetro-sshd-" + Guid.NewGuid().ToString("N"));
      public readonly int Port = FreePort();
      private readonly System.Diagnostics.Process process;

      public OpenSshServer(params string[] ecdsaHostKeyLines)
      {
        Directory.CreateDirectory(Dir);
        Directory.CreateDirectory("/run/sshd");
        foreach (string key in new[] { "host", "user", "other" })
          using (var keygen = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/ssh-keygen",
            (key == "host" && ecdsaHostKeyLines.Length > 0 ? "-q -t ecdsa -b 256" : "-q -t rsa -b 2048") + " -m PEM -N \"\" -f " + Path.Combine(Dir, key)) { UseShellExecute = false }))
            keygen.WaitForExit();
        File.Copy(Path.Combine(Dir, "user.pub"), Path.Combine(Dir, "authorized_keys"));
        File.WriteAllText(Path.Combine(Dir, "sshd_config"), string.Join("\n",
          "Port " + Port, "ListenAddress 127.0.0.1", "HostKey " + Path.Combine(Dir, "host"), "PidFile " + Path.Combine(Dir, "sshd.pid"),
          "AuthorizedKeysFile " + Path.Combine(Dir, "authorized_keys"), "StrictModes no", "PermitRootLogin yes",
          "PasswordAuthentication yes", "KbdInteractiveAuthentication no", "UsePAM no",
          ecdsaHostKeyLines.Length > 0 ? string.Join("\n", ecdsaHostKeyLines) : "HostKeyAlgorithms +ssh-rsa", "PubkeyAcceptedAlgorithms +ssh-rsa", ""));
        process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/sbin/sshd", "-D -e -f " + Path.Combine(Dir, "sshd_config"))
          { UseShellExecute = false, RedirectStandardError = true });
        for (int i = 0; i < 100; i++)
        {
          try { using (new TcpClient("127.0.0.1", Port)) return; }
          catch (SocketException) { System.Threading.Thread.Sleep(50); }
        }
        Dispose();
        throw new Exception("sshd did not start");
      }

      public void Dispose()
      {
        if (!process.HasExited) process.Kill();
        process.WaitForExit();
        Directory.Delete(Dir, true);
      }

      /// <summary>A client session for the user the tests run as, logging on with the named key.</summary>
      public ExecSession Session(string key)
      {
        var session = new ExecSession();
        session.SetUserName(Environment.UserName);
        session.SetTimeoutValue(20);
        if (key != null)
        {
          session.SetCertificate(new Certificate(6, Path.Combine(Dir, key), "", "*"));
          session.SetSessionMode(3);
        }
        return session;
      }
    }

    /// <summary>An SSH client session that keeps what its channel writes and whether the channel closed.</summary>
    private sealed class ExecSession : SshClientSession
    {
      public readonly System.Text.StringBuilder Output = new System.Text.StringBuilder();
      public bool Closed;
      public ExecSession() : base(null, new object()) { }
      protected internal override void OnChannelData(ArmorStates channel, ByteBuffer data)
      {
        Output.Append(System.Text.Encoding.UTF8.GetString(data.ReadPrefixedBytes()));
      }
      // The session calls this on the channel's close message.
      protected internal override void OnChannelEof(ArmorStates channel) { Closed = true; }
      public bool Verify(byte[] key, string algorithm, byte[] signature, byte[] data) { return VerifySignature(key, algorithm, signature, data); }
    }

    /// <summary>
    /// The SSH client logs on to OpenSSH with an RSA key (group-exchange key agreement, the server's host key
    /// verified against the exchange hash), opens a session channel and runs a command on it (exec): its
    /// output comes back on the channel, which the server then closes.
    /// </summary>
    [Fact]
    public void SshExecRunsCommandOnOpenSsh()
    {
      using (var server = new OpenSshServer())
      {
        ExecSession session = server.Session("user");
        session.SetUseNone(true);
        session.SendTerminalRequest("127.0.0.1", server.Port);
        Assert.True(session.IsAuthenticated());
        string channel = session.ExecuteCommand("session");
        session.StartService(channel, "exec", "echo hello from $((6*7))");
        for (int i = 0; i < 200 && !session.Closed; i++)
          session.WaitBriefly();
        Assert.True(session.Closed);
        Assert.Equal("hello from 42\n", session.Output.ToString());
        session.Connect();
      }
    }

    /// <summary>
    /// With an ECDSA P-256 host key (sshd's default kind) and ECDH key agreement on P-256, the client verifies the
    /// server's ecdsa-sha2-nistp256 signature of the exchange hash, logs on and runs a command.
    /// </summary>
    [Fact]
    public void SshEcdsaHostKeyAndEcdhRunCommandOnOpenSsh()
    {
      using (var server = new OpenSshServer("HostKeyAlgorithms ecdsa-sha2-nistp256", "KexAlgorithms ecdh-sha2-nistp256"))
      {
        ExecSession session = server.Session("user");
        session.SetUseNone(true);
        session.SendTerminalRequest("127.0.0.1", server.Port);
        Assert.True(session.IsAuthenticated());
        string channel = session.ExecuteCommand("session");
        session.StartService(channel, "exec", "echo ecdsa $((6*7))");
        for (int i = 0; i < 200 && !session.Closed; i++)
          session.WaitBriefly();
        Assert.Equal("ecdsa 42\n", session.Output.ToString());
        session.Connect();
      }
    }

    /// <summary>
    /// A server's ecdsa-sha2-nistp256 signature (RFC 5656: r and s as mpints) verifies against its key blob only
    /// over the data signed: other data, or a changed s, is refused.
    /// </summary>
    [Fact]
    public void SshEcdsaSignatureVerifiesOnlyForTheSignedData()
    {
      var generator = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator();
      generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 256));
      var pair = generator.GenerateKeyPair();
      var blob = new ByteBuffer();
      blob.WriteString("ecdsa-sha2-nistp256");
      blob.WriteString("nistp256");
      blob.WriteByteArray(((Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)pair.Public).Q.GetEncoded(false));
      byte[] data = System.Text.Encoding.ASCII.GetBytes("exchange hash");
      var signer = new Org.BouncyCastle.Crypto.Signers.ECDsaSigner();
      signer.Init(true, pair.Private);
      var rs = signer.GenerateSignature(System.Security.Cryptography.SHA256.Create().ComputeHash(data));
      Func<Org.BouncyCastle.Math.BigInteger, byte[]> signature = s =>
      {
        var numbers = new ByteBuffer();
        numbers.WriteByteArray(rs[0].ToByteArray());
        numbers.WriteByteArray(s.ToByteArray());
        var packet = new ByteBuffer();
        packet.WriteString("ecdsa-sha2-nistp256");
        packet.WriteByteArray(numbers.ToArray());
        return packet.ToArray();
      };
      var session = new ExecSession();
      Assert.True(session.Verify(blob.ToArray(), "ecdsa-sha2-nistp256", signature(rs[1]), data));
      Assert.False(session.Verify(blob.ToArray(), "ecdsa-sha2-nistp256", signature(rs[1]), System.Text.Encoding.ASCII.GetBytes("exchange hasH")));
      Assert.False(session.Verify(blob.ToArray(), "ecdsa-sha2-nistp256", signature(rs[1].Add(Org.BouncyCastle.Math.BigInteger.One)), data));
    }

    /// <summary>
    /// A host certificate (ssh-keygen -s, an ssh-rsa signature) signed by its CA reads as valid for the host it
    /// names, within its validity or with none; only as a host certificate, and only for that host.
    /// </summary>
    [Fact]
    public void SshHostCertificateIsTakenForTheHostItNames()
    {
      string dir = Path.Combine(Path.GetTempPath(), "melmetro-cert-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      Action<string> keygen = args =>
      {
        using (var run = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/ssh-keygen", args) { UseShellExecute = false, WorkingDirectory = dir }))
          run.WaitForExit();
      };
      keygen("-q -t rsa -b 2048 -m PEM -N \"\" -f ca");
      keygen("-q -t rsa -b 2048 -m PEM -N \"\" -f host");
      Func<string, string> check = signing =>
      {
        keygen("-q -s ca -t ssh-rsa -I host " + signing + " host.pub");
        var session = new ExecSession();
        session.SetHost("127.0.0.1");
        return (string)session.ParseSignedHostKey(Convert.FromBase64String(File.ReadAllText(Path.Combine(dir, "host-cert.pub")).Split(' ')[1]))["Result"];
      };
      Assert.Equal("True", check("-V -1d:+1d -h -n 127.0.0.1"));
      // ssh-keygen's default validity: forever (up to 2^64 - 1 seconds).
      Assert.Equal("True", check("-h -n 127.0.0.1"));
      // Not for a certificate of another host, nor for a user's certificate; one naming no host is for any.
      Assert.Equal("False", check("-h -n elsewhere.example"));
      Assert.Equal("False", check("-n 127.0.0.1"));
      Assert.Equal("True", check("-h"));
      Directory.Delete(dir, true);
    }

    /// <summary>A key the server does not list is refused, and the logon ends there with the methods the server offers.</summary>
    [Fact]
    public void SshRefusedKeyEndsLogon()
    {
      using (var server = new OpenSshServer())
      {
        ExecSession session = server.Session("other");
        session.SetUseNone(true);
        var error = Assert.Throws<OpmlException>(() => session.SendTerminalRequest("127.0.0.1", server.Port));
        Assert.Equal(1032, error.GetCode());
        Assert.StartsWith("Public key authentication failed. The following authentication methods are available for this user: publickey,password", OpmlException.GetErrorText(error));
        Assert.False(session.IsAuthenticated());
      }
    }

    /// <summary>A wrong password is refused by the server: the logon fails with error 1032.</summary>
    [Fact]
    public void SshWrongPasswordFails()
    {
      using (var server = new OpenSshServer())
      {
        ExecSession session = server.Session(null);
        session.SetPassword("not-the-password");
        session.SetUseNone(true);
        var error = Assert.Throws<OpmlException>(() => session.SendTerminalRequest("127.0.0.1", server.Port));
        Assert.Equal(1032, error.GetCode());
        Assert.StartsWith("Password authentication failed.", OpmlException.GetErrorText(error));
      }
    }

    /// <summary>
    /// A server host key that is neither accepted outright nor among the accepted fingerprints is rejected
    /// (error 1030) before any logon.
    /// </summary>
    [Fact]
    public void SshRejectsHostKeyNotAccepted()
    {
      using (var server = new OpenSshServer())
      {
        ExecSession session = server.Session("user");
        session.QueryProperty("SSHAcceptServerHostKeyFingerPrint=00:11:22:33:44:55:66:77:88:99:aa:bb:cc:dd:ee:ff");
        var error = Assert.Throws<OpmlException>(() => session.SendTerminalRequest("127.0.0.1", server.Port));
        Assert.Equal(1030, error.GetCode());
        Assert.Equal("Server's host key has been rejected by user.", OpmlException.GetErrorText(error));
        Assert.False(session.IsAuthenticated());
      }
    }

    /// <summary>
    /// Lines a server sends before its version line are passed over; a version other than 2.0 (or 1.99) ends
    /// the connect with error 1002 before any key exchange.
    /// </summary>
    [Fact]
    public void SshRefusesServerOfAnotherVersion()
    {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var serve = System.Threading.Tasks.Task.Run(() =>
      {
        using (TcpClient client = listener.AcceptTcpClient())
        {
          // The server answers the client's version line (RFC 4253 4.2 lets either side send first).
          client.GetStream().Read(new byte[256], 0, 256);
          byte[] lines = System.Text.Encoding.ASCII.GetBytes("Welcome to the test host\r\nSSH-1.5-OldServer\r\n");
          client.GetStream().Write(lines, 0, lines.Length);
          // Held open until the client gives up, so its answer is the version check and not the close.
          while (client.GetStream().Read(new byte[256], 0, 256) > 0) { }
        }
      });
      try
      {
        ExecSession session = new ExecSession();
        session.SetTimeoutValue(10);
        var error = Assert.Throws<OpmlException>(() => session.SendTerminalRequest("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
        Assert.Equal(1002, error.GetCode());
        Assert.Equal("Unrecognized remote SSH version string format: SSH-1.5-OldServer", OpmlException.GetErrorText(error));
      }
      finally
      {
        listener.Stop();
      }
      serve.Wait(5000);
    }

    /// <summary>
    /// A server that sends its version line as soon as it accepts (as OpenSSH does) has it read as the version,
    /// not as a packet: the client answers with its version line and its key exchange list (message 20). Before,
    /// reading was on at connect and the line could reach the packet reader first ("invalid packet length").
    /// </summary>
    [Fact]
    public void SshReadsVersionSentAtOnce()
    {
      for (int n = 0; n < 10; n++)
      {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var serve = System.Threading.Tasks.Task.Run(() =>
        {
          using (TcpClient client = listener.AcceptTcpClient())
          using (var reader = new BinaryReader(client.GetStream()))
          {
            byte[] line = System.Text.Encoding.ASCII.GetBytes("SSH-2.0-Test\r\n");
            client.GetStream().Write(line, 0, line.Length);
            while (reader.ReadByte() != '\n') { }
            byte[] head = reader.ReadBytes(6);   // the packet's length, its padding length and its message code
            reader.ReadBytes((head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3]) - 2);   // read whole: closed with nothing unread
            return head[5];
          }
        });
        var session = new ExecSession();
        session.SetTimeoutValue(5);
        var error = Assert.Throws<OpmlException>(() => session.SendTerminalRequest("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
        listener.Stop();
        Assert.Equal("Other end disconnected during key negotiation.", OpmlException.GetErrorText(error));
        Assert.Equal(20, serve.Result);
      }
    }

    private sealed class PagerEvents : ProxyListener
    {
      public readonly System.Collections.Generic.List<string> Trail = new System.Collections.Generic.List<string>();
      public void OnConnectionStatus(string connectionEvent, int code, string description) { }
      public void OnError(int code, string description) { Trail.Add("error " + code); }
      public void OnPITrail(int direction, string message) { Trail.Add(direction + " " + message); }
      public void OnSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }
      public void OnSslStatus(string message) { }
    }

    /// <summary>
    /// The SNPP component (ProxyClient2 over SnppPagerClient) reads the greeting, sends PAGE, DATA with the text
    /// ended by a "." line, SEND and QUIT, each after the server's reply to the one before, and reports both sides
    /// as its protocol trail; a 5xx reply ends a page with error 321.
    /// </summary>
    [Fact]
    public void SnppSendsPage()
    {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var lines = new System.Collections.Generic.List<string>();
      var serve = System.Threading.Tasks.Task.Run(() =>
      {
        using (TcpClient client = listener.AcceptTcpClient())
        using (var reader = new StreamReader(client.GetStream()))
        using (var writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true })
        {
          writer.WriteLine("220 SNPP Gateway Ready");
          bool text = false;
          for (string line; (line = reader.ReadLine()) != null; )
          {
            lines.Add(line);
            if (line == "DATA") writer.WriteLine("354 Begin Input; End with <CRLF>'.'<CRLF>");
            else if (line == "PAGE 000") writer.WriteLine("550 Error, Invalid Pager ID");
            else if (line == "QUIT") { writer.WriteLine("221 OK, Goodbye"); break; }
            else if (!text || line == ".") writer.WriteLine("250 OK");
            text = line == "DATA" || text && line != ".";
          }
        }
      });
      var events = new PagerEvents();
      var snpp = new ProxyClient2(events);
      snpp.SetProxyScheme("127.0.0.1");                          // the server
      snpp.SetProxyFlags(((IPEndPoint)listener.LocalEndpoint).Port);
      snpp.SetProxyLabel("5551234");                             // the pager id
      snpp.SetProxyHeader("Hello\r\nsecond line");               // the message
      snpp.OpenSession();                                         // send
      snpp.SetProxyLabel("000");
      Assert.Equal(321, Assert.Throws<AgentWrapperException>(() => snpp.OpenSession()).GetErrorCode());
      snpp.Disconnect();
      serve.Wait(5000);
      listener.Stop();
      Assert.Equal(new[] { "PAGE 5551234", "DATA", "Hello", "second line", ".", "SEND", "PAGE 000", "QUIT" }, lines);
      Assert.Contains("1 220 SNPP Gateway Ready", events.Trail);
      Assert.Contains("0 PAGE 5551234", events.Trail);
      Assert.Contains("1 221 OK, Goodbye", events.Trail);
    }

    /// <summary>
    /// The self-host's SSH gateway logs on to OpenSSH with a key, asks it to listen on a port of its own
    /// (tcpip-forward) and relays each connection the server forwards back to the self-host: a page asked for
    /// at the SSH server's port comes from the site; after eP the server's port is closed.
    /// </summary>
    [Fact]
    public void SshGatewayServesSiteOnServerPort()
    {
      using (var sshd = new OpenSshServer())
      {
        string dir = Path.Combine(sshd.Dir, "site");
        Directory.CreateDirectory(Path.Combine(dir, "bin"));
        File.Copy(Melmetro.Exe, Path.Combine(dir, "bin", "melmetro.exe"));
        File.WriteAllText(Path.Combine(dir, "hello.txt"), "hello through ssh");
        int port = FreePort();
        int remote = FreePort();
        GatewayClient server = new GatewayClient(null);
        server.C(dir);
        server.V(port);
        server.ec();
        try
        {
          server.SU("127.0.0.1");
          server.St(sshd.Port);
          server.SF(Environment.UserName);
          server.Yq(3);
          server.q(6, Path.Combine(sshd.Dir, "user"), "", "*");
          server.i(remote);
          server.Sq("SSHAcceptAnyServerHostKey=true");
          server.ew();
          var page = Get("http://127.0.0.1:" + remote + "/hello.txt");
          Assert.True(page.status == 200, page.status + " " + page.body);
          Assert.Equal("hello through ssh", page.body);
          server.eP();
          System.Threading.Thread.Sleep(200);
          Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", remote).Close());
        }
        finally
        {
          server.ex();
        }
      }
    }

    /// <summary>
    /// ServerListener, started from WelviVel.xml with the SSH gateway's settings (a key, the host key's
    /// fingerprint), logs on to OpenSSH and relays a request at the server's forwarded port to the site, which
    /// stands in a folder whose name has capitals.
    /// </summary>
    [Fact]
    public void ServerListenerRelaysThroughSshGatewayFromWelviVelXml()
    {
      using (var sshd = new OpenSshServer())
      {
        string site = Path.Combine(sshd.Dir, "Gateway", "Site");
        Directory.CreateDirectory(Path.Combine(site, "bin"));
        File.Copy(Melmetro.Exe, Path.Combine(site, "bin", "melmetro.exe"));
        foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
          File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
        File.WriteAllText(Path.Combine(site, "hello.txt"), "hello through ssh");
        byte[] hostKey = Convert.FromBase64String(File.ReadAllText(Path.Combine(sshd.Dir, "host.pub")).Split(' ')[1]);
        string fingerprint = BitConverter.ToString(System.Security.Cryptography.SHA256.Create().ComputeHash(hostKey)).Replace('-', ':');
        int remote = FreePort();
        File.WriteAllText(Path.Combine(sshd.Dir, "Gateway", "WelviVel.xml"),
          "<?xml version=\"1.0\"?>\n<WelviVel><PlainPort>" + FreePort() + "</PlainPort><EnableSSHGatway>true</EnableSSHGatway>" +
          "<SSHHost>127.0.0.1</SSHHost><SSHPort>" + sshd.Port + "</SSHPort><SSHUser>" + Environment.UserName + "</SSHUser>" +
          "<SSHAuthMode>Public Key</SSHAuthMode><SSHClientCertStoreType>6</SSHClientCertStoreType><SSHClientCertStore>" +
          Path.Combine(sshd.Dir, "user") + "</SSHClientCertStore><SSHServerFingerprint>" + fingerprint + "</SSHServerFingerprint>" +
          "<SSHRemotePort>" + remote + "</SSHRemotePort></WelviVel>\n");
        AppDomain domain = AppDomain.CreateDomain("gateway", null, new AppDomainSetup { ApplicationBase = Path.Combine(site, "bin") });
        var listener = (ListenerHost)domain.CreateInstanceAndUnwrap(typeof(ListenerHost).Assembly.FullName, typeof(ListenerHost).FullName);
        try
        {
          Assert.True(listener.Start());
          var page = Get("http://127.0.0.1:" + remote + "/hello.txt");
          Assert.True(page.status == 200, page.status + " " + page.body);
          Assert.Equal("hello through ssh", page.body);
        }
        finally
        {
          listener.Stop();
        }
      }
    }

    /// <summary>Holds a ServerListener in the domain it is made in.</summary>
    public class ListenerHost : MarshalByRefObject
    {
      private readonly ServerListener listener = new ServerListener();
      public bool Start() { return listener.Start(true); }
      public void Stop() { listener.Stop(); }
      public bool IsListening { get { return listener.IsListening; } }
      public string SaveSetting(string name, string value)
      {
        var config = new ZalroRex.XmlConfig();
        config.SetValue(name, value);
        config.SaveSettings();
        return new ZalroRex.XmlConfig().GetValue(name.ToUpper());
      }
    }

    /// <summary>The FTP component's events: the listing's entries and the errors.</summary>
    private sealed class FtpEvents : ExecutionState
    {
      public readonly System.Collections.Generic.List<string> Names = new System.Collections.Generic.List<string>();
      public readonly System.Collections.Generic.List<string> Errors = new System.Collections.Generic.List<string>();
      public void OnConnectionStatus(string connectionEvent, int statusCode, string description) { }
      public readonly System.Collections.Generic.List<(string name, bool isDir, long size)> Entries = new System.Collections.Generic.List<(string, bool, long)>();
      public void OnDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) { Names.Add(fileName); Entries.Add((fileName, isDir, fileSize)); }
      public void OnEndTransfer(int direction) { }
      public void OnError(int errorCode, string description) { Errors.Add(description); }
      public void OnPITrail(int direction, string message) { }
      public void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
      public void OnSSLStatus(string message) { }
      public void OnStartTransfer(int direction) { }
      public void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
    }

    /// <summary>A pyftpdlib server (Debian's python3-pyftpdlib) on a loopback port, user "alice", password "secret",
    /// writable root dir.</summary>
    private static System.Diagnostics.Process StartFtpServer(string root, int port)
    {
      var server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/python3",
        "-m pyftpdlib -i 127.0.0.1 -p " + port + " -d " + root + " -u alice -P secret -w")
      { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
      server.ErrorDataReceived += (s, e) => { };
      server.BeginErrorReadLine();
      for (int i = 0; i < 100; i++)
      {
        try { using (new TcpClient("127.0.0.1", port)) return server; }
        catch (SocketException) { System.Threading.Thread.Sleep(100); }
      }
      return server;
    }

    /// <summary>
    /// The FTP component (ConnectionWrapper over FtpSession and its data channel LocalFileTransfer) logs in to a
    /// local FTP server, uploads a file in passive mode, lists the folder and downloads the file again.
    /// </summary>
    [Fact]
    public void FtpUploadsListsAndDownloads()
    {
      string root = Path.Combine(Path.GetTempPath(), "melmetro-ftp-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(root);
      string local = Path.Combine(root, "..", Path.GetFileName(root) + "-up.txt");
      string back = local + ".back";
      File.WriteAllText(local, "hello over ftp\r\n");
      int port = FreePort();
      using (var server = StartFtpServer(root, port))
      {
        try
        {
          var events = new FtpEvents();
          var ftp = new ConnectionWrapper(events);
          ftp.SetHeader("127.0.0.1");          // RemoteHost
          ftp.SetTimeout(port);                 // RemotePort
          ftp.SetCertificateName("alice");      // User
          ftp.SetSignature("secret");           // Password
          ftp.SetCompressed(true);              // Passive
          ftp.ReloadCache();                    // Logon
          ftp.SetTransferMode(2);               // binary (TYPE I): the bytes as they are
          ftp.SetCommandText(local);            // LocalFile
          ftp.SetTrailer("up.txt");             // RemoteFile
          ftp.ResumeCache();                    // Upload
          Assert.Equal("hello over ftp\r\n", File.ReadAllText(Path.Combine(root, "up.txt")));
          ftp.SetTrailer("");
          ftp.CloseCache();                     // ListDirectory
          Assert.Contains("up.txt", events.Names);
          ftp.SetCommandText(back);
          ftp.SetTrailer("up.txt");
          ftp.CommitCache();                    // Download
          Assert.Equal("hello over ftp\r\n", File.ReadAllText(back));
          ftp.RefreshCache();                   // Logoff
        }
        finally
        {
          server.Kill();
          File.Delete(local);
          File.Delete(back);
          Directory.Delete(root, true);
        }
      }
    }

    /// <summary>A refused login (wrong password) fails Logon with the server's 530 reply, and no error event is
    /// raised for the commands that went well before it.</summary>
    [Fact]
    public void FtpRefusedLoginFails()
    {
      string root = Path.Combine(Path.GetTempPath(), "melmetro-ftp-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(root);
      int port = FreePort();
      using (var server = StartFtpServer(root, port))
      {
        try
        {
          var events = new FtpEvents();
          var ftp = new ConnectionWrapper(events);
          ftp.SetHeader("127.0.0.1");
          ftp.SetTimeout(port);
          ftp.SetCertificateName("alice");
          ftp.SetSignature("wrong");
          var e = Assert.ThrowsAny<Exception>(() => ftp.ReloadCache());
          Assert.Contains("530", e.Message);
          Assert.False(ftp.IsEnabled());
          Assert.Empty(events.Errors);
        }
        finally
        {
          server.Kill();
          Directory.Delete(root, true);
        }
      }
    }

    /// <summary>A long listing (LIST) is read by the Unix listing rule: each entry's name, folder flag and size.</summary>
    [Fact]
    public void FtpLongListingParsesEntries()
    {
      string root = Path.Combine(Path.GetTempPath(), "melmetro-ftp-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(root, "sub"));
      File.WriteAllText(Path.Combine(root, "a file.txt"), "0123456789");
      int port = FreePort();
      using (var server = StartFtpServer(root, port))
      {
        try
        {
          var events = new FtpEvents();
          var ftp = new ConnectionWrapper(events);
          ftp.SetHeader("127.0.0.1");
          ftp.SetTimeout(port);
          ftp.SetCertificateName("alice");
          ftp.SetSignature("secret");
          ftp.SetCompressed(true);
          ftp.ReloadCache();                    // Logon
          ftp.OpenCache();                      // ListDirectoryLong
          ftp.RefreshCache();                   // Logoff
          Assert.Contains(("a file.txt", false, 10L), events.Entries);
          Assert.Contains(events.Entries, e => e.name == "sub" && e.isDir);
        }
        finally
        {
          server.Kill();
          Directory.Delete(root, true);
        }
      }
    }

    private sealed class MxEvents : ConnectionListener2
    {
      public readonly System.Collections.Generic.List<string> Records = new System.Collections.Generic.List<string>();
      public void OnError(int errorCode, string description) { Records.Add("error " + errorCode + " " + description); }
      public void OnResponse(int index, string host, string address, int port, int status, int time, string description, bool isLast)
      {
        Records.Add(host + " " + address + " " + port + " " + description);
      }
    }

    /// <summary>
    /// The DNS component (ConnectionClient over DnsResolver) asks a DNS server for the MX records of an address's
    /// domain over UDP and keeps the mail server of the lowest preference; a refused query gives the server's error and none.
    /// </summary>
    [Fact]
    public void DnsMxLookupFindsMailServer()
    {
      int port;
      using (var free = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        port = ((IPEndPoint)free.Client.LocalEndPoint).Port;
      var dnsmasq = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("dnsmasq",
        "--keep-in-foreground --pid-file= --port=" + port + " --listen-address=127.0.0.1 --bind-interfaces --no-resolv --no-hosts" +
        " --log-facility=- --mx-host=melmetro.test,mail.melmetro.test,10 --mx-host=melmetro.test,backup.melmetro.test,20")
        { UseShellExecute = false, RedirectStandardError = true });
      try
      {
        for (string line = ""; !line.Contains("started"); line = dnsmasq.StandardError.ReadLine() ?? "started") { }
        var events = new MxEvents();
        var dns = new ConnectionClient(events);
        dns.SetLabel("127.0.0.1");
        dns.SetTimeout(port);
        dns.SetTimeoutSeconds(10);
        dns.Connect("someone@melmetro.test");
        Assert.Equal("mail.melmetro.test", dns.ReadVersion());
        Assert.Equal("OK", dns.ReadServerName());
        Assert.Contains("melmetro.test backup.melmetro.test 20 OK", events.Records);
        dns.Connect("someone@other.test");      // a domain the server does not serve: its error code, no server
        Assert.Equal("", dns.ReadVersion());
        Assert.Equal("Refused", dns.ReadServerName());
        dns.Dispose();
      }
      finally
      {
        dnsmasq.Kill();
        dnsmasq.WaitForExit();
      }
    }

    private static string Sh(string command, string args)
    {
      using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(command, args)
        { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
      {
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return output;
      }
    }

    private static string GzipDir(string name)
    {
      string dir = Path.Combine(Path.GetTempPath(), "p003gz-" + name + "-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    [Fact]
    public void GzipComponentCompressesAFileThatGzipReadsBack()
    {
      string dir = GzipDir("c");
      string text = string.Concat(Enumerable.Repeat("gzip component line\n", 2000)) + "end";
      File.WriteAllText(Path.Combine(dir, "notes.txt"), text);
      var gz = new ArchiveProcessor(null, new object());
      gz.ToCharSequence(Path.Combine(dir, "notes.txt"));
      gz.SetArchivePath(Path.Combine(dir, "notes.txt.gz"));
      gz.GetError();
      Assert.True(new FileInfo(Path.Combine(dir, "notes.txt.gz")).Length < text.Length / 10);
      Assert.Equal(text, Sh("gzip", "-dc " + Path.Combine(dir, "notes.txt.gz")));
      Assert.Contains("notes.txt", Sh("gzip", "-lN " + Path.Combine(dir, "notes.txt.gz")));
    }

    [Fact]
    public void GzipComponentExtractsWhatGzipMade()
    {
      string dir = GzipDir("x");
      byte[] data = new byte[100000];
      new Random(5).NextBytes(data);
      File.WriteAllBytes(Path.Combine(dir, "data.bin"), data);
      Sh("gzip", "-9 " + Path.Combine(dir, "data.bin"));
      Directory.CreateDirectory(Path.Combine(dir, "out"));
      var gz = new ArchiveProcessor(null, new object());
      gz.SetArchivePath(Path.Combine(dir, "data.bin.gz"));
      gz.GetLength(Path.Combine(dir, "out"));
      gz.PrepareSource();
      Assert.Equal(100000, gz.GetUncompressedSize());    // from the trailer, before inflating
      gz.ExtractAll();
      Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "out", "data.bin")));
    }

    [Fact]
    public void GzipComponentRefusesAWrongChecksum()
    {
      string dir = GzipDir("e");
      File.WriteAllText(Path.Combine(dir, "a.txt"), "some text to pack");
      Sh("gzip", Path.Combine(dir, "a.txt"));
      byte[] gz = File.ReadAllBytes(Path.Combine(dir, "a.txt.gz"));
      gz[gz.Length - 8] ^= 0x55;                // the CRC-32 of the trailer
      File.WriteAllBytes(Path.Combine(dir, "a.txt.gz"), gz);
      var reader = new ArchiveProcessor(null, new object());
      reader.SetArchivePath(Path.Combine(dir, "a.txt.gz"));
      reader.GetLength(dir);
      var error = Assert.ThrowsAny<OpmlException>(() => reader.ExtractAll());
      Assert.Equal(127, error.GetCode());
    }

    [Fact]
    public void ZlibStreamsRoundTrip()
    {
      byte[] data = System.Text.Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("zlib framed text ", 5000)));
      var packed = new MemoryStream();
      var zlib = new ZlibFormatStream(new Asn1Codec.OutputStream(packed));
      zlib.Write(data, 0, data.Length);
      zlib.Close();
      byte[] z = packed.ToArray();
      Assert.Equal(new byte[] { 0x78, 0x9c }, z.Take(2).ToArray());
      var inflated = new MemoryStream();
      using (var deflate = new System.IO.Compression.DeflateStream(new MemoryStream(z, 2, z.Length - 6), System.IO.Compression.CompressionMode.Decompress))
        deflate.CopyTo(inflated);
      Assert.Equal(data, inflated.ToArray());
      var reader = new ZlibInputStream(new Asn1Codec.OutputStream(new MemoryStream(z)));
      var back = new MemoryStream();
      byte[] buffer = new byte[4096];
      for (int n; (n = reader.Read(buffer, 0, buffer.Length)) > 0; )
        back.Write(buffer, 0, n);
      reader.Close();
      Assert.Equal(data, back.ToArray());
    }

    [Fact]
    public void GzipComponentExtractsEachMemberOfAJoinedGz()
    {
      string dir = GzipDir("m");
      File.WriteAllText(Path.Combine(dir, "one.txt"), string.Concat(Enumerable.Repeat("first member ", 3000)));
      File.WriteAllText(Path.Combine(dir, "two.txt"), "second member");
      Sh("gzip", Path.Combine(dir, "one.txt") + " " + Path.Combine(dir, "two.txt"));
      File.WriteAllBytes(Path.Combine(dir, "both.gz"), File.ReadAllBytes(Path.Combine(dir, "one.txt.gz")).Concat(File.ReadAllBytes(Path.Combine(dir, "two.txt.gz"))).ToArray());
      var gz = new ArchiveProcessor(null, new object());
      gz.SetArchivePath(Path.Combine(dir, "both.gz"));
      gz.GetLength(Path.Combine(dir, "out"));
      gz.ExtractAll();
      Assert.Equal(string.Concat(Enumerable.Repeat("first member ", 3000)), File.ReadAllText(Path.Combine(dir, "out", "one.txt")));
      Assert.Equal("second member", File.ReadAllText(Path.Combine(dir, "out", "two.txt")));
    }

    [Fact]
    public void GzipComponentWritesUnixCompressThatGzipReads()
    {
      string dir = GzipDir("z");
      string text = string.Concat(Enumerable.Repeat("unix compress text ", 3000));
      File.WriteAllText(Path.Combine(dir, "old.txt"), text);
      var gz = new ArchiveProcessor(null, new object());
      gz.SetMode(1);
      gz.ToCharSequence(Path.Combine(dir, "old.txt"));
      gz.SetArchivePath(Path.Combine(dir, "old.txt.Z"));
      gz.GetError();
      Assert.Equal(text, Sh("gzip", "-dc " + Path.Combine(dir, "old.txt.Z")));
    }
  
    private static string TarFolder(string dir)
    {
      Directory.CreateDirectory(Path.Combine(dir, "src", "sub"));
      File.WriteAllText(Path.Combine(dir, "src", "a.txt"), string.Concat(Enumerable.Repeat("tar line\n", 300)));
      File.WriteAllText(Path.Combine(dir, "src", "sub", "b.txt"), "inner");
      return Path.Combine(dir, "src");
    }

    private static void TarWrites(string name, bool gzip, string listFlags)
    {
      string dir = GzipDir(name);
      var tar = new TarArchive(null, new object());
      tar.SetGzip(gzip);
      tar.SetArchivePath(Path.Combine(dir, name));
      tar.SetRecordFile(TarFolder(dir) + "/*");
      tar.Validate();
      Assert.Equal("sub/\nsub/b.txt\na.txt\n", Sh("tar", listFlags + " " + Path.Combine(dir, name)));
      Directory.CreateDirectory(Path.Combine(dir, "x"));
      Sh("tar", "-xf " + Path.Combine(dir, name) + " -C " + Path.Combine(dir, "x"));
      Assert.Equal(File.ReadAllText(Path.Combine(dir, "src", "a.txt")), File.ReadAllText(Path.Combine(dir, "x", "a.txt")));
      Assert.Equal("inner", File.ReadAllText(Path.Combine(dir, "x", "sub", "b.txt")));
    }

    [Fact]
    public void TarComponentWritesAFolderThatTarReads()
    {
      TarWrites("f.tar", false, "-tf");
    }

    [Fact]
    public void TarComponentWritesATarGzThatTarReads()
    {
      TarWrites("f.tar.gz", true, "-tzf");
    }

    private static string TarExtracts(string name, string createFlags)
    {
      string dir = GzipDir(name);
      TarFolder(dir);
      Sh("tar", createFlags + " " + Path.Combine(dir, name) + " -C " + Path.Combine(dir, "src") + " a.txt sub");
      var tar = new TarArchive(null, new object());
      tar.SetGzip(createFlags.Contains("z"));
      tar.SetArchivePath(Path.Combine(dir, name));
      tar.SetBasePath(Path.Combine(dir, "out"));
      tar.Extract();
      Assert.Equal(File.ReadAllText(Path.Combine(dir, "src", "a.txt")), File.ReadAllText(Path.Combine(dir, "out", "a.txt")));
      Assert.Equal("inner", File.ReadAllText(Path.Combine(dir, "out", "sub", "b.txt")));
      return dir;
    }

    [Fact]
    public void TarComponentExtractsATarThatTarMade()
    {
      TarExtracts("t.tar", "-cf");
    }

    [Fact]
    public void TarComponentExtractsATarGzThatTarMade()
    {
      TarExtracts("t.tgz", "-czf");
    }

    [Fact]
    public void TarComponentRefusesACorruptHeader()
    {
      string dir = TarExtracts("c.tar", "-cf");
      byte[] tar = File.ReadAllBytes(Path.Combine(dir, "c.tar"));
      tar[124] = (byte)'x';                      // the first entry's octal size field
      File.WriteAllBytes(Path.Combine(dir, "c.tar"), tar);
      var reader = new TarArchive(null, new object());
      reader.SetArchivePath(Path.Combine(dir, "c.tar"));
      var error = Assert.Throws<OpmlException>(() => reader.Extract());
      Assert.Equal(103, error.GetCode());
    }

    private sealed class PgpSink : IPgpEventSink
    {
      public void OnItemNotified(int id, string data) { }
      public void OnFilesExtracting(string name, string type, string[] files) { }
      public void OnPasswordRequired(string name, string type) { }
      public void OnArchiveSaving(string name, string property, string path) { }
      public void OnErrorReported(string keyId, int result) { }
      public void OnEntryCompleted(string name) { }
      public void OnBytesProcessed(long bytes, int index, int count, bool[] flags) { }
    }

    // a gpg home with an RSA key (sign + encrypt subkey), its keyrings exported into dir for PgpKey2
    private static PgpProcessor PgpZipper(string dir, string home, out string fpr)
    {
      Directory.CreateDirectory(home);
      string gpg = "--batch --homedir " + home + " --passphrase '' --pinentry-mode loopback ";
      Sh("gpg", gpg + "--quick-gen-key 'Alice <alice@example.test>' rsa2048 sign,cert never");
      fpr = Sh("gpg", gpg + "--list-keys --with-colons").Split('\n').First(l => l.StartsWith("fpr")).Split(':')[9];
      Sh("gpg", gpg + "--quick-add-key " + fpr + " rsa2048 encr never");
      Sh("gpg", gpg + "--output " + Path.Combine(dir, "pubring.gpg") + " --export");
      Sh("gpg", gpg + "--output " + Path.Combine(dir, "secring.gpg") + " --export-secret-keys");
      var pgp = new PgpProcessor(new PgpSink(), new object());
      var key = new PgpKey2(dir, "*");
      pgp.GetEncryptionKeys().Add(key);
      pgp.GetSigningKeys().Add(key);
      pgp.GetKeyStore().Add(key);
      return pgp;
    }

    [Fact]
    public void PgpZipIsATarThatGpgAndTarRead()
    {
      string dir = GzipDir("pgpzip"), home = Path.Combine(dir, "home"), fpr;
      var pgp = PgpZipper(dir, home, out fpr);
      pgp.SetBinaryOutput(false);
      pgp.QueryProperty("PGPZipDir=" + TarFolder(dir));
      pgp.Encode();
      File.WriteAllBytes(Path.Combine(dir, "sent.pgp"), pgp.GetOutputMessage());
      string listed = Sh("sh", "-c \"gpg --batch --homedir " + home + " -d " + Path.Combine(dir, "sent.pgp") + " 2>/dev/null | tar -t\"");
      Assert.Contains("src/sub/b.txt", listed);
      Assert.Contains("src/a.txt", listed);
    }

    [Fact]
    public void PgpZipFromTarAndGpgUnpacks()
    {
      string dir = GzipDir("pgpunzip"), home = Path.Combine(dir, "home"), fpr;
      var pgp = PgpZipper(dir, home, out fpr);
      TarFolder(dir);
      Sh("sh", "-c \"tar -c -C " + dir + " src | gpg --batch --homedir " + home + " --trust-model always -e -r " + fpr + " -o " + Path.Combine(dir, "in.pgp") + "\"");
      pgp.QueryProperty("PGPZipDir=" + Path.Combine(dir, "out"));
      pgp.SetInputMessage(File.ReadAllBytes(Path.Combine(dir, "in.pgp")));
      pgp.DecodeMessage();
      Assert.Equal("inner", File.ReadAllText(Path.Combine(dir, "out", "src", "sub", "b.txt")));
    }
}
}
