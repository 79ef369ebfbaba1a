using System;
using System.Diagnostics;
using System.IO;
using Asn1Codec;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>002's OpenPGP key manager, keyrings, armor and processor, and 003's PGP mail wrappers, against gpg.</summary>
  public class PgpTests
  {
    private static string Gpg(string home, string args, string input = null, string passphrase = "''")
    {
      var info = new ProcessStartInfo("gpg", "--batch --homedir " + home + " --passphrase " + passphrase + " --pinentry-mode loopback " + args)
      { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
      using (Process p = Process.Start(info))
      {
        if (input != null) p.StandardInput.Write(input);
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        string error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, error);
        return output;
      }
    }

    /// <summary>
    /// A gpg home (dir/home) with Alice's RSA key (sign/certify) and encryption subkey, exported to dir/pubring.gpg and
    /// dir/secring.gpg; runs the test on the folder, the key's fingerprint (lower case) and the home, then stops gpg's agent.
    /// </summary>
    private static void WithKeys(Action<string, string, string> test)
    {
      string dir = Path.Combine(Path.GetTempPath(), "pgp-" + Guid.NewGuid().ToString("N"));
      string home = Path.Combine(dir, "home");
      Directory.CreateDirectory(home);
      try
      {
        Gpg(home, "--quick-gen-key 'Alice <alice@example.test>' rsa2048 sign,cert never");
        string fpr = Gpg(home, "--list-keys --with-colons").Split('\n')[2].Split(':')[9];
        Gpg(home, "--quick-add-key " + fpr + " rsa2048 encr never");
        Gpg(home, "--output " + Path.Combine(dir, "pubring.gpg") + " --export");
        Gpg(home, "--output " + Path.Combine(dir, "secring.gpg") + " --export-secret-keys");
        test(dir, fpr.ToLowerInvariant(), home);
      }
      finally
      {
        Process.Start("gpgconf", "--homedir " + home + " --kill gpg-agent").WaitForExit();
        Directory.Delete(dir, true);
      }
    }

    private sealed class Keys : IMessageListener
    {
      public string Listed = "";
      public void OnLogMessage(int level, string message) { }
      public void OnSignatureStarted(string userId, string keyId, string fingerprint, bool secret, string algorithm, int length)
      { Listed += userId + "|" + keyId + "|" + fingerprint + "|" + secret + "|" + algorithm + "|" + length + "\n"; }
      public void OnHeadersReady(string name, string value, string[] headers) { }
      public void OnTokenParsed(string name, string value, string data, string issuer, string subject, string algorithm, int code, int length) { }
      public void OnTokenError(string message) { }
      public void OnVerificationResult(string name, string value, string data, int code, int length, string issuer, string subject, string algorithm, bool valid) { }
    }

    /// <summary>
    /// The key manager (MessageChannel over KeyringCommandHandler and KeyringManager) loads the keyring files gpg
    /// exports into one key, public and secret halves joined, and lists it with gpg's fingerprint, key id and user id.
    /// </summary>
    [Fact]
    public void KeyManagerLoadsAndListsGpgKeyring() => WithKeys((dir, fpr, home) =>
    {
      var keys = new Keys();
      var manager = new MessageChannel(keys);
      manager.Apply(dir);
      string row = "Alice <alice@example.test>|" + fpr.Substring(32) + "|" + fpr + "|True|RSA|2048\n";
      Assert.Equal(row.Replace('|', '\t').Replace("\n", "\r\n"), manager.ReadAll());
      Assert.Equal(row, keys.Listed);
      Assert.Equal(fpr, manager.ReadValue());
    });

    /// <summary>
    /// Armor in and out: gpg's armored export loads; a key the manager creates, exported armored, imports into gpg,
    /// and its secret half (protected by its passphrase) signs there.
    /// </summary>
    [Fact]
    public void ArmoredKeysInterchangeWithGpg() => WithKeys((dir, fpr, home) =>
    {
      byte[] armored = System.Text.Encoding.ASCII.GetBytes(Gpg(home, "--armor --export"));
      var ring = new KeyringManager();
      ring.LoadKeysFromData(armored, armored.Length);
      Assert.Equal(fpr, ((PgpKey2)ring.GetDivFlag().PeekItem(0)).GetKeyIdentity());

      var manager = new MessageChannel(new Keys());
      manager.SendKeyed("Bob <bob@example.test>", "bob-pw");
      string file = Path.Combine(dir, "bob.asc");
      manager.SetFlag(file, true);
      Assert.StartsWith("-----BEGIN PGP PUBLIC KEY BLOCK-----", File.ReadAllText(file));
      manager.SetOption(file + ".sec", true);
      Gpg(home, "--import " + file);
      Assert.Contains(manager.ReadValue().ToUpperInvariant(), Gpg(home, "--list-keys --with-colons Bob"));
      Gpg(home, "--import " + file + ".sec");
      string signedBy = Path.Combine(dir, "m.sig");
      Gpg(home, "--local-user Bob --output " + signedBy + " --sign", "hello", "bob-pw");
      Gpg(home, "--verify " + signedBy);
    });

    /// <summary>
    /// A new RSA key's secret packet holds its primes in OpenPGP's order, p below q and u = p^-1 mod q, though Mono
    /// exports P above Q: gpg's signing relies on that order, and with the primes the other way round some of its
    /// signatures by the key come out bad.
    /// </summary>
    [Fact]
    public void NewRsaSecretKeyStoresSmallerPrimeFirst()
    {
      var packet = new SecretKeyPacket();
      packet.SetPublicKeyParameters(CryptoHelper4.CreateAsymmetricKey(1, 1024));
      var p = new BigNumber(1, packet.ReadPacket());
      var q = new BigNumber(1, ((PublicKeyPacket)packet).GetDivFlag());
      Assert.True(p.CompareTo(q) < 0);
      Assert.Equal(new BigNumber(1, new byte[] { 1 }), p.multiply(new BigNumber(1, packet.GetDivFlag())).mod(q));
    }

    /// <summary>
    /// The revocation certificate the key manager signs with the key it loaded from gpg's keyring revokes that key in gpg.
    /// </summary>
    [Fact]
    public void RevocationCertificateRevokesTheKeyInGpg() => WithKeys((dir, fpr, home) =>
    {
      var manager = new MessageChannel(new Keys());
      manager.Apply(dir);
      Gpg(home, "--import", manager.Lookup(""));
      Assert.StartsWith("pub:r:", Gpg(home, "--list-keys --with-colons").Split('\n')[1]);
    });

    /// <summary>
    /// A new expiration time is signed into the public half the key loaded, which keeps what only it holds (here a
    /// user id added after the secret keyring was exported).
    /// </summary>
    [Fact]
    public void ChangedExpirationKeepsThePublicKeyring() => WithKeys((dir, fpr, home) =>
    {
      Gpg(home, "--quick-add-uid " + fpr + " 'Alice Two <alice2@example.test>'");
      Gpg(home, "--yes --output " + Path.Combine(dir, "pubring.gpg") + " --export");
      var key = new PgpKey2(dir, "*");
      Assert.Equal(2, key.GetPublicKeyStore().GetUserIds().GetCount());
      key.ChangeExpiration(86400);
      Assert.Equal(2, key.GetPublicKeyStore().GetUserIds().GetCount());
    });

    private sealed class Events : IPgpEventSink
    {
      public string Verified = "";
      public void OnItemNotified(int id, string data) { }
      public void OnFilesExtracting(string name, string type, string[] files) { }
      public void OnPasswordRequired(string name, string type) { }
      public void OnArchiveSaving(string name, string property, string path) { }
      public void OnErrorReported(string keyId, int result) { Verified += keyId + ":" + result + " "; }
      public void OnEntryCompleted(string name) { }
      public void OnBytesProcessed(long bytes, int index, int count, bool[] flags) { }
    }

    private static PgpProcessor Processor(Events events, string dir, bool armor)
    {
      var pgp = new PgpProcessor(events, new object());
      var key = new PgpKey2(dir, "*");
      pgp.GetEncryptionKeys().Add(key);
      pgp.GetSigningKeys().Add(key);
      pgp.GetKeyStore().Add(key);
      pgp.SetBinaryOutput(armor);
      return pgp;
    }

    /// <summary>
    /// The processor signs, compresses and encrypts a message to gpg's key, armored; gpg decrypts it and finds the
    /// signature good, its one-pass header naming the key's algorithm (RSA).
    /// </summary>
    [Fact]
    public void SignedAndEncryptedMessageOpensInGpg() => WithKeys((dir, fpr, home) =>
    {
      var pgp = Processor(new Events(), dir, true);
      pgp.SetInputMessage(System.Text.Encoding.UTF8.GetBytes("hello gpg"));
      pgp.EncodeCompressed();
      string sent = System.Text.Encoding.ASCII.GetString(pgp.GetOutputMessage());
      Assert.StartsWith("-----BEGIN PGP MESSAGE-----", sent);
      string file = Path.Combine(dir, "m.txt");
      Assert.Contains("[GNUPG:] GOODSIG " + fpr.Substring(24).ToUpperInvariant(), Gpg(home, "--status-fd 1 --output " + file + " --decrypt", sent));
      Assert.Equal("hello gpg", File.ReadAllText(file));
      Assert.Contains("compress", Gpg(home, "--list-packets", sent));
      Assert.Contains("pubkey 1,", Gpg(home, "--list-packets", sent));
    });

    /// <summary>
    /// A message gpg signs and encrypts, armored, is decrypted by the processor, which reports the signature good.
    /// </summary>
    [Fact]
    public void GpgSignedAndEncryptedMessageOpens() => WithKeys((dir, fpr, home) =>
    {
      string sent = Gpg(home, "--armor --sign --encrypt --recipient alice@example.test", "hello code");
      var events = new Events();
      var pgp = Processor(events, dir, false);
      pgp.SetInputMessage(System.Text.Encoding.ASCII.GetBytes(sent));
      pgp.DecodeVerify();
      Assert.Equal("hello code", System.Text.Encoding.UTF8.GetString(pgp.GetOutputMessage()));
      Assert.Equal(fpr.Substring(32) + ":0 ", events.Verified);
    });

    /// <summary>
    /// A message gpg encrypts to Bob, the second key of the keyring whose first key (Alice) the processor holds, is
    /// decrypted with the key the processor finds by searching the keyring for the recipient.
    /// </summary>
    [Fact]
    public void MessageToAnotherKeyOfTheKeyringOpens() => WithKeys((dir, fpr, home) =>
    {
      Gpg(home, "--quick-gen-key 'Bob <bob@example.test>' rsa2048 sign,cert never");
      string bob = Gpg(home, "--list-keys --with-colons bob@example.test").Split('\n')[2].Split(':')[9];
      Gpg(home, "--quick-add-key " + bob + " rsa2048 encr never");
      Gpg(home, "--yes --output " + Path.Combine(dir, "pubring.gpg") + " --export");
      Gpg(home, "--yes --output " + Path.Combine(dir, "secring.gpg") + " --export-secret-keys");
      string sent = Gpg(home, "--armor --trust-model always --encrypt --recipient bob@example.test", "hello bob");
      var pgp = Processor(new Events(), dir, false);
      pgp.SetInputMessage(System.Text.Encoding.ASCII.GetBytes(sent));
      pgp.DecodeMessage();
      Assert.Equal("hello bob", System.Text.Encoding.UTF8.GetString(pgp.GetOutputMessage()));
    });

    /// <summary>
    /// A clear-signed text the processor makes verifies in gpg and in the processor; changed, it fails there.
    /// </summary>
    [Fact]
    public void ClearSignedTextVerifies() => WithKeys((dir, fpr, home) =>
    {
      var pgp = Processor(new Events(), dir, true);
      pgp.SetClearSigned(true);
      pgp.SetInputMessage(System.Text.Encoding.UTF8.GetBytes("pay 10\r\n"));
      pgp.EncodeSigned();
      string signedText = System.Text.Encoding.ASCII.GetString(pgp.GetOutputMessage());
      Assert.Contains("[GNUPG:] GOODSIG", Gpg(home, "--status-fd 1 --verify", signedText));
      var events = new Events();
      pgp = Processor(events, dir, false);
      pgp.SetInputMessage(System.Text.Encoding.ASCII.GetBytes(signedText));
      pgp.VerifyDetached();
      Assert.Equal(fpr.Substring(32) + ":0 ", events.Verified);
      Assert.Equal("pay 10\r\n", System.Text.Encoding.UTF8.GetString(pgp.GetOutputMessage()));
      pgp.SetInputMessage(System.Text.Encoding.ASCII.GetBytes(signedText.Replace("pay 10", "pay 99")));
      Assert.Equal(119, Assert.Throws<OpmlException>(() => pgp.VerifyDetached()).GetCode());
    });

    /// <summary>
    /// 003's PGP mail message signs and encrypts its body, with its comment in the armor; gpg opens it and finds the
    /// signature good; 003's PGP mail reader, given it as a fetched message, decrypts the body and reads the comment back.
    /// </summary>
    [Fact]
    public void PgpMailBodySignedAndEncrypted() => WithKeys((dir, fpr, home) =>
    {
      var key = new PgpKey2(dir, "*");
      var mail = new PgpEncoder(null, new object());
      mail.SetTls12SignatureAlgorithms("meet at noon");
      mail.QueryProperty("Comment=from the test");
      mail.GetCompressionLevel().Add(key);
      mail.IsConnected().Add(key);
      mail.GetQuoteChar();
      string body = mail.IsRunningOnMono();
      Assert.Contains("Comment: from the test", body);
      Assert.Contains("[GNUPG:] GOODSIG", Gpg(home, "--status-fd 1 --output " + Path.Combine(dir, "m.txt") + " --decrypt", body));
      Assert.Equal("meet at noon", File.ReadAllText(Path.Combine(dir, "m.txt")));

      var reader = new PgpDecryptor(null, new object());
      reader.GetOutputPath().Add(key);
      reader.DeleteMessage().Add(key);
      reader.GetPasswordString().Add(key);
      reader.AddHeaderLine("Subject: noon\r\n");
      reader.AppendBodyBytes(System.Text.Encoding.ASCII.GetBytes(body));
      reader.GetBacklog();
      Assert.Equal("meet at noon", reader.GetBodyString());
      Assert.Equal("from the test", reader.QueryProperty("Comment"));
    });

    /// <summary>
    /// 003's PGP mail sender clear-signs the message it is to send, by default, with its comment; gpg verifies it.
    /// </summary>
    [Fact]
    public void PgpMailSenderClearSignsTheMessage() => WithKeys((dir, fpr, home) =>
    {
      var sender = new ArchiveSession(null, new object());
      sender.QueryProperty("Comment=signed by the sender");
      Assert.Equal("signed by the sender", sender.QueryProperty("Comment"));
      sender.IsIndenting().Add(new PgpKey2(dir, "*"));
      sender.SetMessageBytes(System.Text.Encoding.ASCII.GetBytes("Subject: hi\r\n\r\nsee you\r\n"));
      sender.GetResponseText();
      string sent = System.Text.Encoding.ASCII.GetString(sender.GetMessageBytes());
      Assert.StartsWith("-----BEGIN PGP SIGNED MESSAGE-----", sent);
      Assert.Contains("Comment: signed by the sender", sent);
      Assert.Contains("[GNUPG:] GOODSIG", Gpg(home, "--status-fd 1 --verify", sent));
    });

    /// <summary>
    /// 003's PGP HTML-mail message encrypts its plain-text body to the recipient's key; gpg decrypts it.
    /// </summary>
    [Fact]
    public void PgpHtmlMailEncryptsItsTextBody() => WithKeys((dir, fpr, home) =>
    {
      var mail = new PgpDetachedSigner(null, new object());
      mail.SetPlainText("the plan");
      mail.GetHeaders().Add(new PgpKey2(dir, "*"));
      mail.EnsureStarted();
      Assert.Equal("the plan", Gpg(home, "--decrypt", mail.GetPlainText()));
    });

    /// <summary>
    /// PGPZip: the processor packs a folder into the message it encrypts, and unpacks it when it decrypts.
    /// </summary>
    [Fact]
    public void FolderTravelsEncryptedAsPgpZip() => WithKeys((dir, fpr, home) =>
    {
      string src = Path.Combine(dir, "src"), dst = Path.Combine(dir, "dst");
      Directory.CreateDirectory(src);
      File.WriteAllText(Path.Combine(src, "a.txt"), "file a");
      var pgp = Processor(new Events(), dir, false);
      pgp.QueryProperty("PGPZipDir=" + src);
      pgp.Encode();
      byte[] sent = pgp.GetOutputMessage();
      pgp = Processor(new Events(), dir, false);
      pgp.QueryProperty("PGPZipDir=" + dst);
      pgp.SetInputMessage(sent);
      pgp.DecodeMessage();
      Assert.Equal("file a", File.ReadAllText(Path.Combine(dst, "src", "a.txt")));
    });
  

    /// <summary>DataConverter2 writes fields as a MIME multipart body through SessionClient2 and reads them back.</summary>
    [Fact]
    public void MultipartFieldsRoundTrip()
    {
      var a = new FieldValue(); a.SetKey("note"); a.SetContent(System.Text.Encoding.ASCII.GetBytes("hello part"));
      var b = new FieldValue(); b.SetKey("file"); b.SetSource("b.txt"); b.SetDisplayText("attachment"); b.SetContent(new byte[] { 1, 2, 0, 255 });
      EncodedData sent = DataConverter2.WriteRecords(new[] { a, b });
      FieldValue[] got = DataConverter2.ReadTableWithOptions(sent.GetBytes(), sent.GetText(), null).GetFields();
      Assert.Equal(2, got.Length);
      Assert.Equal("hello part", System.Text.Encoding.ASCII.GetString(got[0].GetContent()));
      Assert.Equal("b.txt", got[1].GetSource());
      Assert.Equal(new byte[] { 1, 2, 0, 255 }, got[1].GetContent());
    }

    /// <summary>A multipart body cut before its closing delimiter is refused.</summary>
    [Fact]
    public void MultipartBodyWithoutItsBoundaryIsRefused()
    {
      var a = new FieldValue(); a.SetKey("note"); a.SetContent(System.Text.Encoding.ASCII.GetBytes("hello part"));
      EncodedData sent = DataConverter2.WriteRecords(new[] { a });
      byte[] cut = new byte[sent.GetBytes().Length - 30];
      Array.Copy(sent.GetBytes(), cut, cut.Length);
      var error = Assert.Throws<AgentWrapperException>(() => DataConverter2.ReadTableWithOptions(cut, sent.GetText(), null));
      Assert.Contains("No MIME-boundary found", error.Message);
    }
  

    /// <summary>A one-client loopback server: sends the greeting (when given), then the answer to each line it reads (none for \"\") until the answer is null.</summary>
    private static int Serve(string greeting, Func<string, string> answer)
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      new System.Threading.Thread(() =>
      {
        using (var peer = listener.AcceptTcpClient())
        using (var stream = peer.GetStream())
        {
          var reader = new StreamReader(stream, System.Text.Encoding.ASCII);
          var writer = new StreamWriter(stream, System.Text.Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
          if (greeting != null) writer.WriteLine(greeting);
          string line, reply;
          while ((line = reader.ReadLine()) != null && (reply = answer(line)) != null) if (reply.Length > 0) foreach (string part in reply.Split('\n')) writer.WriteLine(part.TrimEnd('\r'));
        }
        listener.Stop();
      }) { IsBackground = true }.Start();
      return ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
    }

    private sealed class Blocks : TransferEventsBase
    {
      public readonly System.Collections.Concurrent.BlockingCollection<string> Got = new System.Collections.Concurrent.BlockingCollection<string>();
      public override void WriteBlock(byte[] data, bool isFinal) { Got.Add(System.Text.Encoding.ASCII.GetString(data)); }
    }

    /// <summary>The TCP client component ElementReader hands what the server answers to its listener.</summary>
    [Fact]
    public void TcpClientComponentReportsTheAnswerToItsListener()
    {
      var events = new Blocks();
      using (var tcp = new ElementReader(events))
      {
        tcp.SetProxyValue("127.0.0.1", Serve(null, line => line.ToUpperInvariant()));
        tcp.WriteProxyLine("hello");
        string got;
        Assert.True(events.Got.TryTake(out got, 5000));
        Assert.Equal("HELLO\r\n", got);
        tcp.ResetProxy();
      }
    }

    /// <summary>A connection to a port nobody listens on is refused with the component's error.</summary>
    [Fact]
    public void TcpClientComponentReportsARefusedConnection()
    {
      var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      probe.Start();
      int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      using (var tcp = new ElementReader(new Blocks()))
        Assert.Throws<AgentWrapperException>(() => tcp.SetProxyValue("127.0.0.1", port));
    }

    private sealed class Entries : LogSinkBase
    {
      public readonly System.Collections.Generic.List<string> Got = new System.Collections.Generic.List<string>();
      public override void WriteEntryValue(int index, string value) { Got.Add(index + " " + value); }
    }

    /// <summary>The POP3 component SessionHost hands its protocol trail (1: server, 0: client) to its listener.</summary>
    [Fact]
    public void Pop3ComponentReportsItsTrailToItsListener()
    {
      var events = new Entries();
      int port = Serve("+OK ready", line => line.StartsWith("STAT") ? "+OK 1 30" : line.StartsWith("RETR") ? "+OK\r\nSubject: Lunch\r\n\r\nAt noon?\r\n." : "+OK");
      using (var pop = new SessionHost(events))
      {
        pop.SetHeader("127.0.0.1");
        pop.SetTimeout(port);
        pop.SetLogPath("ann");
        pop.SetCharset("pw");
        pop.Open();
        pop.SetFlags(1);
        pop.Stop();
        Assert.Equal("Lunch", pop.GetReplyTo());
        pop.Connect();
      }
      Assert.Contains("1 +OK ready", events.Got);
      Assert.Contains("0 RETR 1", events.Got);
      Assert.Contains("0 PASS ********", events.Got);
    }
  

    private sealed class MailEvents : WrapperOptions
    {
      public readonly System.Collections.Generic.List<string> Got = new System.Collections.Generic.List<string>();
      public override void ReadKeyText(int direction, string text) { Got.Add(direction + " " + text); }
    }

    /// <summary>The SMTP component ObjectWrapper hands its protocol trail to its listener.</summary>
    [Fact]
    public void SmtpComponentReportsItsTrailToItsListener()
    {
      bool data = false;
      int port = Serve("220 ready", line => data ? (line == "." && !(data = false) ? "250 queued" : "") : line == "DATA" && (data = true) ? "354 go" : line == "QUIT" ? "221 bye" : "250 ok");
      var events = new MailEvents();
      using (var mail = new ObjectWrapper(events))
      {
        mail.SetCertificateThumbprint("127.0.0.1");
        mail.SetCertificateStoreCode(port);
        mail.SetProxyDomain("sender@mail.example");
        mail.SetCc("ann@mail.example");
        mail.SetSubject("Hello.");
        mail.Send();
        mail.Disconnect();
      }
      Assert.Contains("0 RCPT TO: <ann@mail.example>", events.Got);
      Assert.Contains("1 250 queued", events.Got);
    }
  
    /// <summary>A one-request HttpListener on a free loopback port: keeps the request's content type, body (UTF-8) and Cookie header in got, answers with the status and text.</summary>
    private static string Http(string[] got, int status, string reply)
    {
      var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      probe.Start();
      string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/up/";
      probe.Stop();
      var http = new System.Net.HttpListener();
      http.Prefixes.Add(url);
      http.Start();
      http.BeginGetContext(r =>
      {
        var c = http.EndGetContext(r);
        got[0] = c.Request.ContentType;
        got[1] = new StreamReader(c.Request.InputStream, System.Text.Encoding.UTF8).ReadToEnd();
        got[2] = c.Request.Headers["Cookie"];
        byte[] text = System.Text.Encoding.ASCII.GetBytes(reply);
        c.Response.StatusCode = status;
        c.Response.OutputStream.Write(text, 0, text.Length);
        c.Response.Close();
        http.Close();
      }, null);
      return url;
    }

    /// <summary>The form component ClientFacade posts its fields as multipart/form-data and reads the reply.</summary>
    [Fact]
    public void FormComponentPostsMultipartFields()
    {
      var got = new string[3];
      string url = Http(got, 200, "stored");
      using (var form = new ClientFacade())
      {
        form.SetPostTypeIndex(ClientFacade.PostMultipartFormData);
        form.AddCookie("session", "s1");
        form.AddFormVar("name", "Ann");
        form.AddFormVar("note", "two\r\nlines");
        form.SubmitTo(url);
        Assert.Equal("HTTP/1.1 200 OK", form.GetStatusLine());
        Assert.Equal("stored", System.Text.Encoding.ASCII.GetString(form.GetTransferredData()));
      }
      // The body's parts, split at the boundary the Content-Type names; the last is the closing "--".
      string[] parts = got[1].Split(new[] { "--" + got[0].Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"') }, StringSplitOptions.None);
      Assert.Equal("session=s1", got[2]);
      Assert.Equal(4, parts.Length);
      Assert.StartsWith("--", parts[3]);
      Assert.Equal("\r\nContent-Disposition: form-data; name=\"name\"\r\n\r\nAnn\r\n", parts[1]);
      Assert.Equal("\r\nContent-Disposition: form-data; name=\"note\"\r\n\r\ntwo\r\nlines\r\n", parts[2]);
    }

    /// <summary>An error status from the server is the form component's error.</summary>
    [Fact]
    public void FormComponentReportsAnErrorStatus()
    {
      string url = Http(new string[3], 404, "no such form");
      using (var form = new ClientFacade())
      {
        form.AddFormVar("name", "Ann");
        var error = Assert.Throws<AgentWrapperException>(() => form.SubmitTo(url));
        Assert.Equal(151, error.GetErrorCode());
        Assert.Contains("404 Not Found", error.Message);
      }
    }
}
}
