using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Asn1Codec file and stream helpers: the file-system publish target, the write-forwarding stream, FileNode's rename.</summary>
  public class Asn1CodecNetTests : IDisposable
  {
    private readonly string root = Path.Combine(Path.GetTempPath(), "asnnet-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      if (Directory.Exists(root)) Directory.Delete(root, true);
    }

    [Fact]
    public void PublishWritesIntoNewFolderAndCleansOnlyMatchingFiles()
    {
      var writer = new Asn1Codec.FileSystemWriter(root);
      writer.EnsureDirectory();
      writer.WriteFile("site", "a.html", Encoding.ASCII.GetBytes("<p>a</p>"));
      writer.WriteFile("site", "b.txt", Encoding.ASCII.GetBytes("b"));
      Assert.Equal("<p>a</p>", File.ReadAllText(Path.Combine(root, "site", "a.html")));

      writer.DeleteFiles("site", "*.html");

      Assert.False(File.Exists(Path.Combine(root, "site", "a.html")));
      Assert.True(File.Exists(Path.Combine(root, "site", "b.txt")));
    }

    [Fact]
    public void PublishCleanupOfMissingFolderDoesNothing()
    {
      var writer = new Asn1Codec.FileSystemWriter(root);
      writer.DeleteFiles("nothing-here", "*");
      Assert.False(Directory.Exists(Path.Combine(root, "nothing-here")));
    }

    [Fact]
    public void PublishRejectsAnEmptyPath()
    {
      var writer = new Asn1Codec.FileSystemWriter("");
      Assert.Throws<MelmeTro.MIRORELException>(() => writer.EnsureDirectory());
    }

    private sealed class Collector : Asn1Codec.FunctionArgs
    {
      public readonly StringBuilder Text = new StringBuilder();
      public string Name;
      public void SetValue(string name, byte[] buffer, int offset, int size) { throw new InvalidOperationException("set"); }
      public bool HasValues() { return Text.Length > 0; }
      public void AppendValue(string name, byte[] buffer, int offset, int size) { Name = name; Text.Append(Encoding.ASCII.GetString(buffer, offset, size)); }
    }

    [Fact]
    public void ForwardingStreamAppendsEveryWriteToItsListener()
    {
      var listener = new Collector();
      var stream = new Asn1Codec.ForwardingStream(null, listener, ".dat");
      stream.WriteByte('x');
      stream.WriteRange(Encoding.ASCII.GetBytes("-abc-"), 1, 3);
      Assert.Equal("xabc", listener.Text.ToString());
      Assert.Equal(".dat", listener.Name);
    }

    [Fact]
    public void FileNodeCopyToMovesTheFileAsTheMailQueueUsesIt()
    {
      Directory.CreateDirectory(root);
      string from = Path.Combine(root, "m.queued");
      File.WriteAllText(from, "mail");
      var node = new Asn1Codec.FileNode(from);

      Assert.True(node.TryCopyTo(new Asn1Codec.FileNode(Path.Combine(root, "m.sending"))));

      Assert.False(File.Exists(from));
      Assert.Equal("mail", File.ReadAllText(Path.Combine(root, "m.sending")));
    }
    private static byte[] Deflate(byte[] data, System.IO.Compression.CompressionLevel level)
    {
      var output = new MemoryStream();
      using (var z = new System.IO.Compression.DeflateStream(output, level, true))
        z.Write(data, 0, data.Length);
      return output.ToArray();
    }

    private static byte[] InflateInSteps(byte[] compressed, int step)
    {
      var inflater = new Asn1Codec.Inflater();
      var result = new MemoryStream();
      var buffer = new byte[1000];
      int given = 0;
      while (!inflater.IsFinished())
      {
        if (inflater.IsInputEmpty() && given < compressed.Length)
        {
          int n = Math.Min(step, compressed.Length - given);
          inflater.AddInput(compressed, given, n);
          given += n;
        }
        int got = inflater.Inflate(buffer, 0, buffer.Length);
        result.Write(buffer, 0, got);
        if (got == 0 && inflater.IsInputEmpty() && given == compressed.Length && !inflater.IsFinished())
          break;
      }
      return result.ToArray();
    }

    [Fact]
    public void InflaterDecodesDeflateDataFedInPieces()
    {
      var text = new StringBuilder();
      var random = new Random(7);
      for (int i = 0; i < 4000; i++)
        text.Append("line ").Append(random.Next(100)).Append(i % 3 == 0 ? " repeated text repeated text\n" : "\n");
      byte[] data = Encoding.ASCII.GetBytes(text.ToString());
      foreach (var level in new[] { System.IO.Compression.CompressionLevel.Optimal, System.IO.Compression.CompressionLevel.NoCompression })
      {
        byte[] compressed = Deflate(data, level);
        Assert.Equal(data, InflateInSteps(compressed, 7));
        Assert.Equal(data, InflateInSteps(compressed, compressed.Length));
      }
    }
    [Fact]
    public void InflaterStreamReadsTheWholeDeflatedSource()
    {
      byte[] data = Encoding.ASCII.GetBytes(new string('a', 5000) + "end of the stream");
      byte[] compressed = Deflate(data, System.IO.Compression.CompressionLevel.Optimal);
      var stream = new Asn1Codec.InflaterStream(new Asn1Codec.OutputStream(new MemoryStream(compressed)), new Asn1Codec.Inflater(), 64);
      var result = new MemoryStream();
      var buffer = new byte[333];
      int n;
      while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
        result.Write(buffer, 0, n);
      Assert.Equal(data, result.ToArray());
    }
    private static byte[] Zlib(byte[] data)
    {
      var output = new MemoryStream();
      output.WriteByte(0x78); output.WriteByte(0x9C);
      byte[] deflated = Deflate(data, System.IO.Compression.CompressionLevel.Optimal);
      output.Write(deflated, 0, deflated.Length);
      uint a = 1, b = 0;
      foreach (byte x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
      uint adler = (b << 16) | a;
      output.WriteByte((byte)(adler >> 24)); output.WriteByte((byte)(adler >> 16)); output.WriteByte((byte)(adler >> 8)); output.WriteByte((byte)adler);
      return output.ToArray();
    }

    private static byte[] ReadAll(Asn1Codec.InflaterStream stream)
    {
      var result = new MemoryStream();
      var buffer = new byte[100];
      int n;
      while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
        result.Write(buffer, 0, n);
      // The trailer is checked on Close.
      stream.Close();
      return result.ToArray();
    }

    [Fact]
    public void ZlibStreamChecksItsHeaderAndAdlerTrailer()
    {
      byte[] data = Encoding.ASCII.GetBytes("zlib framed text, zlib framed text, zlib framed text.");
      byte[] zlib = Zlib(data);
      Assert.Equal(data, ReadAll(new Asn1Codec.ZlibInputStream(new Asn1Codec.OutputStream(new MemoryStream(zlib)))));

      byte[] badTrailer = (byte[])zlib.Clone();
      badTrailer[badTrailer.Length - 1] ^= 1;
      Assert.ThrowsAny<Exception>(() => ReadAll(new Asn1Codec.ZlibInputStream(new Asn1Codec.OutputStream(new MemoryStream(badTrailer)))));

      byte[] badHeader = (byte[])zlib.Clone();
      badHeader[1] ^= 1;
      Assert.Throws<IOException>(() => ReadAll(new Asn1Codec.ZlibInputStream(new Asn1Codec.OutputStream(new MemoryStream(badHeader)))));
    }

    [Fact]
    public void MimeHeaderWordsDecodeAndRoundTrip()
    {
      Assert.Equal("Hello W\u00f6rld", Asn1Codec.MimeHeaderEncoder.DecodeEncodedWords("=?UTF-8?B?SGVsbG8gV8O2cmxk?="));
      string text = "Gr\u00fc\u00dfe aus K\u00f6ln";
      string encoded = Asn1Codec.MimeHeaderEncoder.EncodeHeaderLine("", text, 76, "UTF-8");
      Assert.Contains("=?UTF-8?B?", encoded);
      Assert.Equal(text, Asn1Codec.MimeHeaderEncoder.DecodeEncodedWords(encoded));
    }

    [Fact]
    public void MimeHeaderCodecReportsACharsetItCannotEncodeIn()
    {
      // The error of an encoded word ends the call instead of retrying the same text forever.
      var run = System.Threading.Tasks.Task.Run(() => Asn1Codec.MimeHeaderCodec.EncodeHeader("Subject: ", "Gr\u00fc\u00dfe", 76, "x-no-such-charset"));
      Assert.Equal(0, System.Threading.Tasks.Task.WaitAny(new System.Threading.Tasks.Task[] { run }, 30000));
      Assert.True(run.IsFaulted);
    }

    [Fact]
    public void ConfigReaderSplitsKeyIndexAndValue()
    {
      var reader = new Asn1Codec.IConfigReader("port[2] = 0x1F");
      Assert.True(reader.r("port"));
      Assert.False(reader.i());
      Assert.Equal(2, reader.Q());
      Assert.Equal(31, reader.c());
      Assert.True(new Asn1Codec.IConfigReader("Timeout").i());
      var bad = Assert.Throws<Asn1Codec.OpmlException>(() => new Asn1Codec.IConfigReader("UseFIPSCompliantAPI=maybe").a());
      Assert.Equal(202, bad.GetCode());
    }

    [Fact]
    public void ConfigReaderTakesALoneQuoteAsAnEmptyValue()
    {
      Assert.Equal("", new Asn1Codec.IConfigReader("Comment=\"").GetValue());
    }

    [Fact]
    public void JoseSegmentsGoOutAndComeBackAsBase64Url()
    {
      byte[] header = Encoding.ASCII.GetBytes("{\"alg\":\"RSA1_5\"}>?");
      var encoded = new Asn1Codec.ByteBuffer3();
      Asn1Codec.SignatureCryptoHelper.EncodeWithCipher(header, 0, header.Length, encoded);
      Assert.Equal("eyJhbGciOiJSU0ExXzUifT4_", encoded.ToText());

      var decoded = new Asn1Codec.ByteBuffer3();
      Asn1Codec.SignatureCryptoHelper.DecodeStringToBuffer("eyJhbGciOiJSU0ExXzUifT4_", decoded);
      Assert.Equal(header, decoded.r());
    }
    [Fact]
    public void DotStuffingDoublesEveryDotThatStartsALine()
    {
      byte[] text = Encoding.ASCII.GetBytes(".a\n.b\nc.d\n.");
      var reader = new Asn1Codec.DotStuffedStreamReader(new MemoryStream(text));
      var result = new MemoryStream();
      var buffer = new byte[3];
      int n;
      while ((n = reader.ReadBlock(buffer, 0, buffer.Length)) > 0)
        result.Write(buffer, 0, n);
      Assert.Equal("..a\n..b\nc.d\n..", Encoding.ASCII.GetString(result.ToArray()));
    }

    [Fact]
    public void SetCookieHeaderGivesNameValueAndAttributesOfAnyCase()
    {
      // Attribute names match whatever their case.
      var cookie = Asn1Codec.Cookie.Parse("sid=abc123; Path=/app; DOMAIN=example.org; expires=Wed, 21 Oct 2026 07:28:00 GMT");
      Assert.Equal("sid", cookie.GetDivFlag());
      Assert.Equal("abc123", cookie.GetValue());
      Assert.Equal("/app", cookie.GetPath());
      Assert.Equal("example.org", cookie.GetDomain());
      Assert.Equal("Wed, 21 Oct 2026 07:28:00 GMT", cookie.GetExpires());
    }

    [Fact]
    public void HeaderParameterWithAPercentSignAtItsEndKeepsItAsText()
    {
      // An RFC 2231 value: charset'language'percent-encoded text.
      var items = Asn1Codec.KeyValueEntry.Parse("attachment; filename*=utf-8''caf%C3%A9 100%");
      Assert.Equal("caf\u00e9 100%", Asn1Codec.KeyValueEntry.FindValue(items, "filename"));
    }

    private sealed class Progress : Asn1Codec.IListener
    {
      public readonly System.Collections.Generic.List<int> Percents = new System.Collections.Generic.List<int>();
      public void OnError(int errorCode, string description) { }
      public void OnComplete(int code) { Percents.Add(code); }
    }

    [Fact]
    public void EncodingWriterEncodesAndDecodesBase64AndQuotedPrintable()
    {
      // Reset runs the encoder (decoded data to encoded data), Flush the decoder.
      var progress = new Progress();
      var writer = new Asn1Codec.EncodingWriter(progress);
      writer.SetEncoding(Asn1Codec.EncodingWriter.Base64);
      writer.WriteBytes(Encoding.ASCII.GetBytes("hello"));
      writer.Reset();
      Assert.Equal("aGVsbG8=", Encoding.ASCII.GetString(writer.ReadBytes()));
      Assert.Contains(100, progress.Percents);

      writer.SetEncoding(Asn1Codec.EncodingWriter.QuotedPrintable);
      writer.WriteBuffer(Encoding.ASCII.GetBytes("caf=C3=A9 =\r\nau lait"));
      writer.Flush();
      Assert.Equal("caf\u00e9 au lait", Encoding.UTF8.GetString(writer.GetBytes()));
    }

    [Fact]
    public void HeaderBlockWhoseFirstLineHasAnEmptyNameIsParsed()
    {
      // ": value" extends the header before it; as the first line there is none, so it is a header of its own.
      var headers = new Asn1Codec.EntryList();
      Asn1Codec.HeaderCollection.ParseInto(headers, ": first\r\nSubject: hi\r\n");
      Assert.Equal(2, headers.GetCount());
      Assert.Equal("first", ((Asn1Codec.TextAccumulator)headers.GetItem(0)).GetValue());
      Assert.Equal("hi", ((Asn1Codec.TextAccumulator)headers.GetItem(1)).GetValue());
    }

    [Fact]
    public void MimeMessageSplitsIntoPartsThatDecodeByTheirTransferEncoding()
    {
      var mime = new Asn1Codec.MimeMultipartWriter(null, new object());
      mime.SetCurrentPartValue("Content-Type: multipart/mixed; boundary=\"XX\"\r\n");
      mime.SetCurrentPartBytes(Encoding.ASCII.GetBytes(
        "--XX\r\nContent-Type: text/plain\r\nContent-Transfer-Encoding: base64\r\n\r\naGVsbG8=\r\n" +
        "--XX\r\nContent-Type: text/plain\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\ncaf=C3=A9 =\r\nau lait\r\n" +
        "--XX--\r\n"));
      mime.AreEventsSynchronized();

      Assert.Equal(2, mime.GetPartCount());
      Assert.Equal("hello", Encoding.ASCII.GetString(mime.GetPart(0).GetBody()));
      Assert.Equal("caf\u00e9 au lait", Encoding.UTF8.GetString(mime.GetPart(1).GetBody()));

      // Written out again, the base64 part is base64 once more.
      mime.ExportToBuffer();
      Assert.Contains("\r\n\r\naGVsbG8=\r\n--XX", Encoding.ASCII.GetString(mime.GetCurrentPartBytes()));
    }
      /// <summary>A one-message SMTP server on a loopback port: it answers each command and keeps what it got.</summary>
    private sealed class SmtpListener : IDisposable
    {
      private readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      private readonly System.Threading.Thread thread;
      public readonly System.Collections.Generic.List<string> Commands = new System.Collections.Generic.List<string>();
      public string Data = "";
      public string RcptReply = "250 OK";
      private readonly System.Security.Cryptography.X509Certificates.X509Certificate2 certificate;

      public SmtpListener() : this(null)
      {
      }

      /// <summary>With a certificate the connection is TLS from its start (implicit TLS).</summary>
      public SmtpListener(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
      {
        this.certificate = certificate;
        listener.Start();
        thread = new System.Threading.Thread(Serve) { IsBackground = true };
        thread.Start();
      }

      public int Port { get { return ((System.Net.IPEndPoint)listener.LocalEndpoint).Port; } }

      private void Serve()
      {
        try
        {
          Converse();
        }
        catch (IOException)
        {
          // The client hung up (a refused handshake ends so).
        }
        catch (System.Security.Authentication.AuthenticationException)
        {
        }
        catch (System.Net.Sockets.SocketException)
        {
          // Disposed before a client came.
        }
      }

      private void Converse()
      {
        using (var client = listener.AcceptTcpClient())
        using (Stream stream = Open(client))
        {
          var reader = new StreamReader(stream, Encoding.ASCII);
          var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
          writer.WriteLine("220 test SMTP");
          string line;
          while ((line = reader.ReadLine()) != null)
          {
            lock (Commands) Commands.Add(line);
            string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line;
            if (verb == "DATA")
            {
              writer.WriteLine("354 go on");
              var data = new StringBuilder();
              while ((line = reader.ReadLine()) != null && line != ".") data.Append(line).Append("\r\n");
              Data = data.ToString();
              writer.WriteLine("250 queued");
            }
            else if (verb == "RCPT") writer.WriteLine(RcptReply);
            else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
            else writer.WriteLine("250 OK");
          }
        }
      }

      private Stream Open(System.Net.Sockets.TcpClient client)
      {
        if (certificate == null) return client.GetStream();
        var ssl = new System.Net.Security.SslStream(client.GetStream(), false);
        ssl.AuthenticateAsServer(certificate, false, System.Security.Authentication.SslProtocols.Tls12, false);
        return ssl;
      }

      public void Dispose()
      {
        listener.Stop();
        thread.Join(5000);
      }
    }

    /// <summary>Accepts the server certificate it is shown and keeps its subject.</summary>
    private sealed class AcceptingListener : Asn1Codec.IRecordReader
    {
      public string Subject;
      public void ReadNamedValue(string p0, int p1, string p2) { }
      public void ReadCount(int p0) { }
      public void ReadTagText(int p0, string p1) { }
      public void ReadText(string p0) { }
      public void ReadKeyText(int p0, string p1) { }
      public void ReadBinaryRecord(byte[] certificate, string subject, string issuer, string status, bool[] accept) { Subject = subject; accept[0] = true; }
      public void ReadLabel(string p0) { }
      public void ReadNumber(int p0) { }
      public void ReadLargeNumber(int p0, long p1, int p2) { }
    }

    /// <summary>
    /// The SMTP component as a caller sets it up. Its member names are as the class has them:
    /// SetCertificateThumbprint and SetCertificateStoreCode hold the mail server and port,
    /// SetProxyDomain the sender, SetCc the To list, SetMessageSubject the subject, SetSubject the
    /// message text.
    /// </summary>
    private static Asn1Codec.MailSession NewMail(int port)
    {
      var mail = new Asn1Codec.MailSession();
      mail.SetCertificateThumbprint("127.0.0.1");
      mail.SetCertificateStoreCode(port);
      mail.SetProxyDomain("sender@mail.example");
      mail.SetCc("Ann <ann@mail.example>, bob@mail.example");
      mail.SetMessageSubject("Greetings");
      mail.SetSubject("Hello.\r\n.A line that starts with a dot.");
      return mail;
    }

    [Fact]
    public void MailSessionSendsAMessageToAnSmtpServer()
    {
      using (var server = new SmtpListener())
      using (var mail = NewMail(server.Port))
      {
        mail.Send();
        mail.Disconnect();
        server.Dispose();
        Assert.Contains("MAIL FROM: <sender@mail.example>", server.Commands);
        Assert.Contains("RCPT TO: <ann@mail.example>", server.Commands);
        Assert.Contains("RCPT TO: <bob@mail.example>", server.Commands);
        Assert.Contains("Subject: Greetings\r\n", server.Data);
        Assert.Contains("To: \"Ann\" <ann@mail.example>, bob@mail.example\r\n", server.Data);
        Assert.Contains("\r\n\r\nHello.\r\n..A line that starts with a dot.\r\n", server.Data);
      }
    }
      [Fact]
    public void MailSessionStopsAtARefusedRecipient()
    {
      using (var server = new SmtpListener { RcptReply = "550 No such user here" })
      using (var mail = NewMail(server.Port))
      {
        var error = Assert.Throws<Asn1Codec.AgentWrapperException>(() => mail.Send());
        Assert.Contains("550 No such user here", error.Message);
        lock (server.Commands) Assert.DoesNotContain("DATA", server.Commands);
      }
    }
      /// <summary>A self-signed RSA certificate with its key, as a PKCS#12 file (password "pfx-pw").</summary>
    private static byte[] MakePfx(string subject)
    {
      var random = new Org.BouncyCastle.Security.SecureRandom();
      var generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
      generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(random, 2048));
      var pair = generator.GenerateKeyPair();
      var builder = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
      var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=" + subject);
      builder.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.UtcNow.Ticks));
      builder.SetIssuerDN(name);
      builder.SetSubjectDN(name);
      builder.SetNotBefore(DateTime.UtcNow.AddDays(-1));
      builder.SetNotAfter(DateTime.UtcNow.AddDays(1));
      builder.SetPublicKey(pair.Public);
      var certificate = builder.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));
      var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
      store.SetKeyEntry(subject, new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(pair.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(certificate) });
      var output = new MemoryStream();
      store.Save(output, "pfx-pw".ToCharArray(), random);
      return output.ToArray();
    }

    [Fact]
    public void MailSessionSendsOverImplicitTls()
    {
      var pfx = new System.Security.Cryptography.X509Certificates.X509Certificate2(MakePfx("localhost"), "pfx-pw", System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
      var events = new AcceptingListener();
      using (var server = new SmtpListener(pfx))
      using (var mail = NewMail(server.Port))
      {
        mail.SetEventSink(events);
        mail.SetConnectionMode("IMPLICIT");
        mail.Send();
        mail.Disconnect();
        server.Dispose();
        Assert.Contains("localhost", events.Subject);
        Assert.Contains("RCPT TO: <bob@mail.example>", server.Commands);
        Assert.Contains("Subject: Greetings\r\n", server.Data);
      }
    }
      [Fact]
    public void MailSessionRefusesAnUntrustedServerCertificate()
    {
      var pfx = new System.Security.Cryptography.X509Certificates.X509Certificate2(MakePfx("localhost"), "pfx-pw", System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
      using (var server = new SmtpListener(pfx))
      using (var mail = NewMail(server.Port))
      {
        mail.SetConnectionMode("IMPLICIT");
        Assert.Throws<Asn1Codec.AgentWrapperException>(() => mail.Send());
        lock (server.Commands) Assert.Empty(server.Commands);
      }
    }
      /// <summary>A one-query WHOIS server on a loopback port: it reads the query line, answers and closes.</summary>
    private static System.Threading.Thread StartWhoisServer(System.Net.Sockets.TcpListener listener, Action<string> seen)
    {
      var thread = new System.Threading.Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        using (var stream = client.GetStream())
        {
          var reader = new StreamReader(stream, Encoding.ASCII);
          string query = reader.ReadLine();
          seen(query);
          byte[] answer = Encoding.ASCII.GetBytes("Domain Name: " + query.ToUpperInvariant() + "\r\nRegistrar: Test Registrar\r\n");
          stream.Write(answer, 0, answer.Length);
        }
      }) { IsBackground = true };
      thread.Start();
      return thread;
    }

    [Fact]
    public void WhoisClientAsksTheServerGivenAndKeepsItsAnswer()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      string query = null;
      var server = StartWhoisServer(listener, q => query = q);
      using (var whois = new Asn1Codec.WhoisClient())
      {
        // SetQuery holds the registrar server, SetPort its port; SendCommand looks the name up.
        whois.SetQuery("127.0.0.1");
        whois.SetPort(((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
        whois.SendCommand("example.test");
        server.Join(5000);
        listener.Stop();
        Assert.Equal("example.test", query);
        Assert.Contains("Domain Name: EXAMPLE.TEST", whois.ReadLine());
        Assert.Contains("Registrar: Test Registrar", whois.ReadLine());
      }
    }

    /// <summary>
    /// A SOCKS5 proxy (RFC 1928, no authentication) for one connection on a loopback port: it
    /// keeps the address the client asks for and relays both ways.
    /// </summary>
    private static System.Threading.Thread StartSocks5Proxy(System.Net.Sockets.TcpListener listener, Action<string> seen)
    {
      var thread = new System.Threading.Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        using (var stream = client.GetStream())
        {
          var reader = new BinaryReader(stream);
          reader.ReadByte();
          int methods = reader.ReadByte();
          reader.ReadBytes(methods);
          stream.Write(new byte[] { 5, 0 }, 0, 2);
          byte[] head = reader.ReadBytes(4);
          string host;
          if (head[3] == 1) host = new System.Net.IPAddress(reader.ReadBytes(4)).ToString();
          else host = Encoding.ASCII.GetString(reader.ReadBytes(reader.ReadByte()));
          int port = (reader.ReadByte() << 8) | reader.ReadByte();
          seen(host + ":" + port);
          using (var target = new System.Net.Sockets.TcpClient(host, port))
          {
            stream.Write(new byte[] { 5, 0, 0, 1, 127, 0, 0, 1, 0, 0 }, 0, 10);
            var up = target.GetStream();
            var back = new System.Threading.Thread(() => { try { up.CopyTo(stream); } catch (IOException) { } client.Client.Shutdown(System.Net.Sockets.SocketShutdown.Send); });
            back.Start();
            try { stream.CopyTo(up); } catch (IOException) { }
            back.Join(5000);
          }
        }
      }) { IsBackground = true };
      thread.Start();
      return thread;
    }

    [Fact]
    public void WhoisClientGoesThroughASocks5Proxy()
    {
      var whoisListener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      var proxyListener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      whoisListener.Start();
      proxyListener.Start();
      string query = null, asked = null;
      int whoisPort = ((System.Net.IPEndPoint)whoisListener.LocalEndpoint).Port;
      var server = StartWhoisServer(whoisListener, q => query = q);
      var proxy = StartSocks5Proxy(proxyListener, a => asked = a);
      using (var whois = new Asn1Codec.WhoisClient())
      {
        whois.SetProxyTypeName("SOCKS5");
        whois.SetProxyHost("127.0.0.1");
        whois.SetProxyPort(((System.Net.IPEndPoint)proxyListener.LocalEndpoint).Port);
        whois.SetQuery("127.0.0.1");
        whois.SetPort(whoisPort);
        whois.SendCommand("example.test");
        server.Join(5000);
        proxy.Join(5000);
        whoisListener.Stop();
        proxyListener.Stop();
        Assert.Equal("127.0.0.1:" + whoisPort, asked);
        Assert.Equal("example.test", query);
        Assert.Contains("Registrar: Test Registrar", whois.ReadLine());
      }
    }
      /// <summary>A POP3 server (RFC 1939) with one message for user "ann", password "pw", on a loopback port.</summary>
    private static System.Threading.Thread StartPop3Server(System.Net.Sockets.TcpListener listener, string message, System.Collections.Generic.List<string> commands)
    {
      var thread = new System.Threading.Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        using (var stream = client.GetStream())
        {
          var reader = new StreamReader(stream, Encoding.ASCII);
          var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
          writer.WriteLine("+OK POP3 ready");
          string line;
          bool user = false, login = false;
          while ((line = reader.ReadLine()) != null)
          {
            lock (commands) commands.Add(line);
            string[] words = line.Split(' ');
            string verb = words[0].ToUpperInvariant();
            if (verb == "USER") { user = words.Length == 2 && words[1] == "ann"; writer.WriteLine("+OK"); }
            else if (verb == "PASS") { login = user && line == "PASS pw"; writer.WriteLine(login ? "+OK logged in" : "-ERR invalid login"); }
            else if (!login && verb != "QUIT") writer.WriteLine("-ERR log in first");
            else if (verb == "STAT") writer.WriteLine("+OK 1 " + message.Length);
            else if (verb == "LIST") writer.WriteLine("+OK 1 " + message.Length);
            else if (verb == "RETR" && words.Length == 2 && words[1] == "1")
            {
              writer.WriteLine("+OK " + message.Length + " octets");
              foreach (string text in message.Split(new[] { "\r\n" }, StringSplitOptions.None)) writer.WriteLine(text.StartsWith(".") ? "." + text : text);
              writer.WriteLine(".");
            }
            else if (verb == "QUIT") { writer.WriteLine("+OK bye"); break; }
            else writer.WriteLine("-ERR no such message");
          }
        }
      }) { IsBackground = true };
      thread.Start();
      return thread;
    }

    /// <summary>
    /// The POP3 component as a caller sets it up. Its member names are as the class has them:
    /// SetHeader and SetTimeout hold the mail server and port, SetLogPath and SetCharset the user
    /// and password, Open logs in, SetFlags picks the message and Stop retrieves it; GetRecordCount
    /// gives the message count, GetReplyTo the subject and GetRecipient the message text.
    /// </summary>
    private static Asn1Codec.SecureMailClient NewPop3(int port, string password)
    {
      var pop = new Asn1Codec.SecureMailClient();
      pop.SetHeader("127.0.0.1");
      pop.SetTimeout(port);
      pop.SetLogPath("ann");
      pop.SetCharset(password);
      return pop;
    }

    [Fact]
    public void SecureMailClientRetrievesAMessageFromAPop3Server()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      var commands = new System.Collections.Generic.List<string>();
      var server = StartPop3Server(listener, "From: bob@mail.example\r\nSubject: Lunch\r\n\r\nAt noon?\r\n.See you.", commands);
      using (var pop = NewPop3(((System.Net.IPEndPoint)listener.LocalEndpoint).Port, "pw"))
      {
        pop.Open();
        Assert.Equal(1, pop.GetRecordCount());
        pop.SetFlags(1);
        pop.Stop();
        Assert.Equal("Lunch", pop.GetReplyTo());
        Assert.Contains("At noon?\r\n.See you.", pop.GetRecipient());
        pop.Connect();
      }
      server.Join(5000);
      listener.Stop();
      lock (commands) Assert.Contains("RETR 1", commands);
    }

    [Fact]
    public void SecureMailClientReportsARefusedLogin()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      var commands = new System.Collections.Generic.List<string>();
      var server = StartPop3Server(listener, "Subject: x\r\n\r\ny", commands);
      using (var pop = NewPop3(((System.Net.IPEndPoint)listener.LocalEndpoint).Port, "wrong"))
      {
        var error = Assert.Throws<Asn1Codec.AgentWrapperException>(() => pop.Open());
        Assert.Contains("invalid login", error.Message);
      }
      listener.Stop();
    }
      [Fact]
    public void ColSendsAnHtmlMessageWithItsPlainTextAlternative()
    {
      using (var server = new SmtpListener())
      using (var mail = new Asn1Codec.Col())
      {
        mail.SetMailServer("127.0.0.1");
        mail.SetMailPort(server.Port);
        mail.SetFrom("sender@mail.example");
        mail.SetSendTo("ann@mail.example");
        mail.SetSubject("Menu");
        mail.SetMessageHtml("<html><body><p>Soup &amp; <b>bread</b></p></body></html>");
        mail.Send();
        mail.Disconnect();
        server.Dispose();
        Assert.Contains("RCPT TO: <ann@mail.example>", server.Commands);
        Assert.Contains("multipart/alternative", server.Data);
        Assert.Contains("<b>bread</b>", server.Data);
        Assert.Contains("Content-Type: text/plain\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\nSoup & bread", server.Data);
      }
    }
      [Fact]
    public void SmtpSendMessageFromTheConsoleSendsTheMessage()
    {
      using (var server = new SmtpListener())
      {
        var result = Melmetro.Run("smtpSendMessage", "-smtpserver", "127.0.0.1", "-smtpport", server.Port.ToString(),
          "-from", "sender@mail.example", "-to", "ann@mail.example", "-subject", "Hello", "-text", "Hi Ann.");
        server.Dispose();
        Assert.Equal(0, result.code);
        Assert.Contains("RCPT TO: <ann@mail.example>", server.Commands);
        Assert.Contains("Subject: Hello\r\n", server.Data);
        Assert.Contains("\r\n\r\nHi Ann.\r\n", server.Data);
      }
    }

    [Fact]
    public void SmtpSendMessageTakesTheMessageIdDomainFromABracketedSender()
    {
      using (var server = new SmtpListener())
      {
        var result = Melmetro.Run("smtpSendMessage", "-smtpserver", "127.0.0.1", "-smtpport", server.Port.ToString(),
          "-from", "<sender@mail.example>", "-to", "ann@mail.example", "-subject", "Hello", "-text", "Hi Ann.");
        server.Dispose();
        Assert.Equal(0, result.code);
        Assert.Matches(@"\r\nMessage-Id: <[^<>@\r\n]+@mail\.example>\r\n", server.Data);
      }
    }

    [Fact]
    public void SmtpSendMessageReportsAServerThatIsNotThere()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      var result = Melmetro.Run("smtpSendMessage", "-smtpserver", "127.0.0.1", "-smtpport", port.ToString(),
        "-from", "sender@mail.example", "-to", "ann@mail.example", "-text", "x");
      Assert.Equal(1, result.code);
      Assert.Contains("smtp:send", result.output + result.error);
    }
      /// <summary>Keeps what the Telnet component reports: data, and the options the server asks for.</summary>
    private sealed class TelnetEvents : Asn1Codec.IEventListener
    {
      public readonly MemoryStream Data = new MemoryStream();
      public readonly System.Collections.Generic.List<string> Events = new System.Collections.Generic.List<string>();
      public void OnStatus(int status) { Events.Add("status " + status); }
      public void OnText(int code, string text) { Events.Add("text " + code); }
      public void OnLabel(string name, int code, string text) { Events.Add("label " + name); }
      public void OnChunk(byte[] data) { Data.Write(data, 0, data.Length); }
      public void OnNotice(int code, string text) { Events.Add("notice " + code); }
      public void OnCount(int count) { Events.Add("count " + count); }
      public void OnCode(int code) { Events.Add("code " + code); }
      public void OnWarning(int code, string text) { Events.Add("warning " + code); }
      public void OnReset() { Events.Add("reset"); }
      public void OnFrame(byte[] data, string subject, string issuer, string status, bool[] accept) { }
      public void OnTag(string tag) { }
      public void OnBlock(byte[] data) { Events.Add("block " + data.Length); }
      public void OnLevel(int code) { Events.Add("level " + code); }
      public void OnIndex(int value) { Events.Add("index " + value); }
    }

    [Fact]
    public void SecureChannelTalksTelnetAndKeepsOptionsOutOfTheData()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      string line = null;
      var server = new System.Threading.Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        using (var stream = client.GetStream())
        {
          // IAC WILL ECHO, then a greeting.
          byte[] hello = new byte[] { 255, 251, 1 }.Concat(Encoding.ASCII.GetBytes("Welcome\r\n")).ToArray();
          stream.Write(hello, 0, hello.Length);
          line = new StreamReader(stream, Encoding.ASCII).ReadLine();
        }
      }) { IsBackground = true };
      server.Start();
      var events = new TelnetEvents();
      using (var telnet = new Asn1Codec.SecureChannel(events))
      {
        telnet.SetRemoteAddress("127.0.0.1");
        telnet.SetRemotePort(((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
        // SetLogging connects, Terminate waits for the events, SendText sends.
        telnet.SetLogging(true);
        for (int i = 0; i < 100 && events.Data.Length < 9; i++) telnet.Terminate();
        telnet.SendText("hello\r\n");
        server.Join(5000);
        listener.Stop();
      }
      Assert.Equal("Welcome\r\n", Encoding.ASCII.GetString(events.Data.ToArray()));
      Assert.Equal("hello", line);
    }

    [Fact]
    public void SecureChannelKeepsASplitSubnegotiationOutOfTheData()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      var server = new System.Threading.Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        using (var stream = client.GetStream())
        {
          // IAC SB TERMINAL-TYPE SEND, and its IAC SE in a later packet, then a greeting.
          stream.Write(new byte[] { 255, 250, 24, 1 }, 0, 4);
          System.Threading.Thread.Sleep(500);
          byte[] rest = new byte[] { 255, 240 }.Concat(Encoding.ASCII.GetBytes("Welcome\r\n")).ToArray();
          stream.Write(rest, 0, rest.Length);
          System.Threading.Thread.Sleep(1000);
        }
      }) { IsBackground = true };
      server.Start();
      var events = new TelnetEvents();
      using (var telnet = new Asn1Codec.SecureChannel(events))
      {
        telnet.SetRemoteAddress("127.0.0.1");
        telnet.SetRemotePort(((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
        telnet.SetLogging(true);
        for (int i = 0; i < 100 && events.Data.Length < 9; i++) telnet.Terminate();
        server.Join(5000);
        listener.Stop();
      }
      Assert.Equal("Welcome\r\n", Encoding.ASCII.GetString(events.Data.ToArray()));
    }
      private static byte[] Bzip2(string text)
    {
      var output = new MemoryStream();
      using (var z = new Org.BouncyCastle.Utilities.Bzip2.CBZip2OutputStream(output))
      {
        byte[] data = Encoding.ASCII.GetBytes(text);
        z.Write(data, 0, data.Length);
      }
      return output.ToArray();
    }

    [Fact]
    public void Bzip2ArchiveExtractsEachStreamOfTheFile()
    {
      Directory.CreateDirectory(root);
      string archive = Path.Combine(root, "notes.txt.bz2");
      File.WriteAllBytes(archive, Bzip2("first part\n").Concat(Bzip2("second part\n")).ToArray());
      string folder = Path.Combine(root, "out");
      Directory.CreateDirectory(folder);
      var bzip2 = new Asn1Codec.ArchiveCompressor(null, new object());
      bzip2.SetArchivePath(archive);
      // SetThreadCulture holds the output folder.
      bzip2.SetThreadCulture(folder);
      // AreEventsSynchronized extracts every stream of the archive.
      bzip2.AreEventsSynchronized();
      // The first stream keeps the archive's name less ".bz2"; later ones get their index before it.
      Assert.Equal("first part\n", File.ReadAllText(Path.Combine(folder, "notes.txt")));
      Assert.Equal("second part\n", File.ReadAllText(Path.Combine(folder, "1_notes.txt")));
    }
    [Fact]
    public void Bzip2ArchiveExtractsAgainAfterItsLastStream()
    {
      Directory.CreateDirectory(root);
      string archive = Path.Combine(root, "again.txt.bz2");
      File.WriteAllBytes(archive, Bzip2("only part\n"));
      string folder = Path.Combine(root, "again");
      Directory.CreateDirectory(folder);
      var bzip2 = new Asn1Codec.ArchiveCompressor(null, new object());
      bzip2.SetArchivePath(archive);
      bzip2.SetThreadCulture(folder);
      bzip2.AreEventsSynchronized();
      File.Delete(Path.Combine(folder, "again.txt"));
      bzip2.AreEventsSynchronized();
      Assert.Equal("only part\n", File.ReadAllText(Path.Combine(folder, "again.txt")));
    }

      [Fact]
    public void Bzip2ArchiveRefusesAFileWithoutTheBzip2Signature()
    {
      Directory.CreateDirectory(root);
      string archive = Path.Combine(root, "plain.bz2");
      File.WriteAllText(archive, "not compressed at all");
      var bzip2 = new Asn1Codec.ArchiveCompressor(null, new object());
      bzip2.SetArchivePath(archive);
      bzip2.SetThreadCulture(root);
      var error = Assert.Throws<Asn1Codec.OpmlException>(() => bzip2.AreEventsSynchronized());
      Assert.Contains("bzip2", error.Message);
      Assert.False(File.Exists(Path.Combine(root, "plain")));
    }
      [Fact]
    public void AppSendEmailSendsTheNotificationThroughSmtpSendMessage()
    {
      Directory.CreateDirectory(root);
      using (var server = new SmtpListener())
      {
        var result = Melmetro.Run("appSendEmail", "-@appdir", root, "-SMTPServer", "127.0.0.1", "-SMTPPort", server.Port.ToString(),
          "-From", "app@mail.example", "-To", "ann@mail.example", "-Subject", "Alert", "-Message", "Disk almost full.", "-Async", "false");
        server.Dispose();
        Assert.Equal(0, result.code);
        Assert.Contains("MAIL FROM: <app@mail.example>", server.Commands);
        Assert.Contains("Subject: Alert\r\n", server.Data);
        Assert.Contains("\r\n\r\nDisk almost full.\r\n", server.Data);
      }
    }

    /// <summary>
    /// A rexec server (port, user, password and command, each NUL-terminated) for one connection on
    /// a loopback port: it writes an error line back on the standard error port the client names,
    /// then a zero status byte and two lines of output.
    /// </summary>
    private static System.Threading.Thread StartRexecServer(System.Net.Sockets.TcpListener listener, Action<string[]> seen)
    {
      var thread = new System.Threading.Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        using (var stream = client.GetStream())
        {
          var fields = new string[4];
          for (int i = 0; i < 4; i++)
          {
            var field = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) > 0) field.Append((char)b);
            fields[i] = field.ToString();
          }
          seen(fields);
          if (fields[0] != "0")
            using (var error = new System.Net.Sockets.TcpClient("127.0.0.1", int.Parse(fields[0])))
              error.GetStream().Write(Encoding.ASCII.GetBytes("warning: no tty\n"), 0, 16);
          byte[] answer = Encoding.ASCII.GetBytes("\0total 2\nreport.txt\n");
          stream.Write(answer, 0, answer.Length);
        }
      }) { IsBackground = true };
      thread.Start();
      return thread;
    }

    [Fact]
    public void RexecChannelRunsACommandAndKeepsItsOutputAndStandardError()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      string[] request = null;
      var server = StartRexecServer(listener, r => request = r);
      var rexec = new Asn1Codec.BufferedChannel(null, new object());
      rexec.SetRemoteHost("127.0.0.1");
      rexec.SetRemotePort(((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
      rexec.SetTls13SupportedGroups("ann");
      rexec.SetText("secret");
      rexec.ExecuteTransfer("ls", true);
      server.Join(5000);
      listener.Stop();
      Assert.Equal(new[] { "ann", "secret", "ls" }, request.Skip(1).ToArray());
      Assert.InRange(int.Parse(request[0]), 512, 999);
      Assert.Equal("total 2\nreport.txt\n", Encoding.ASCII.GetString(rexec.GetConnectTimeout()));
      for (int i = 0; i < 50 && rexec.GetRecordFile().Length == 0; i++) System.Threading.Thread.Sleep(100);
      Assert.Equal("warning: no tty\n", Encoding.ASCII.GetString(rexec.GetRecordFile()));
      Assert.Equal("", rexec.AreEventsSynchronized());
    }

    /// <summary>An NNTP server for one connection on a loopback port: LIST gives two groups, GROUP its numbers.</summary>
    private static System.Threading.Thread StartNntpServer(System.Net.Sockets.TcpListener listener, System.Collections.Generic.List<string> commands)
    {
      var thread = new System.Threading.Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        using (var stream = client.GetStream())
        {
          var reader = new StreamReader(stream, Encoding.ASCII);
          var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
          writer.WriteLine("200 news.test ready");
          string line;
          while ((line = reader.ReadLine()) != null)
          {
            lock (commands) commands.Add(line);
            if (line == "LIST")
              writer.Write("215 list follows\r\ncomp.lang 0002 0001 y\r\nmisc.test 0010 0003 n\r\n.\r\n");
            else if (line.StartsWith("GROUP "))
              writer.WriteLine("211 8 3 10 " + line.Substring(6));
            else if (line == "QUIT")
            {
              writer.WriteLine("205 bye");
              break;
            }
            else
              writer.WriteLine("500 what?");
          }
        }
      }) { IsBackground = true };
      thread.Start();
      return thread;
    }

    [Fact]
    public void NntpSessionListsTheGroupsAndSelectsOne()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      var commands = new System.Collections.Generic.List<string>();
      var server = StartNntpServer(listener, commands);
      var nntp = new Asn1Codec.NntpSession(null, new object());
      nntp.SetRemoteHost("127.0.0.1");
      nntp.SetRemotePort(((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
      nntp.Run(3);
      Assert.Equal(2, nntp.GetGroupInfoCount());
      Assert.Equal("comp.lang", nntp.GetGroupInfo(0).GetPath());
      Assert.Equal("misc.test", nntp.GetGroupInfo(1).GetPath());
      nntp.SetGroupName("misc.test");
      Assert.Equal(8L, nntp.GetArticleCount());
      Assert.Equal(3L, nntp.GetFirstArticle());
      Assert.Equal(10L, nntp.GetLastArticle());
      nntp.Run(2);
      server.Join(5000);
      listener.Stop();
      Assert.Equal(new[] { "LIST", "GROUP misc.test", "QUIT" }, commands.ToArray());
    }

    private sealed class DatagramListener : Asn1Codec.ConnectionHandle
    {
      public readonly System.Collections.Concurrent.BlockingCollection<string> Received = new System.Collections.Concurrent.BlockingCollection<string>();
      public void NotifyBytes(byte[] data, string host, int port) { Received.Add(host + " " + Encoding.ASCII.GetString(data)); }
      public void NotifyText(int code, string text) { Received.Add("error " + code + " " + text); }
      public void NotifyComplete() { }
    }

    [Fact]
    public void UdpSocketSendsADatagramAndReceivesTheAnswer()
    {
      using (var echo = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
      {
        var listener = new DatagramListener();
        var udp = new Asn1Codec.UdpRequestBase(listener, new object());
        udp.SetRemoteHost("127.0.0.1");
        udp.SetRemotePort(((System.Net.IPEndPoint)echo.Client.LocalEndPoint).Port);
        udp.SetMasterThreadEnabled(true);
        udp.SendBytes(Encoding.ASCII.GetBytes("ping"));
        var from = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
        echo.Client.ReceiveTimeout = 5000;
        Assert.Equal("ping", Encoding.ASCII.GetString(echo.Receive(ref from)));
        echo.Send(Encoding.ASCII.GetBytes("pong"), 4, from);
        string got;
        Assert.True(listener.Received.TryTake(out got, 5000));
        Assert.Equal("127.0.0.1 pong", got);
        udp.SetMasterThreadEnabled(false);
      }
    }

    [Fact]
    public void UdpSocketWithUseConnectionTakesDatagramsFromItsPeerOnly()
    {
      using (var peer = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
      using (var other = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
      {
        var listener = new DatagramListener();
        var udp = new Asn1Codec.UdpRequestBase(listener, new object());
        udp.SetRemoteHost("127.0.0.1");
        udp.SetRemotePort(((System.Net.IPEndPoint)peer.Client.LocalEndPoint).Port);
        udp.QueryProperty("UseConnection=true");
        udp.SetMasterThreadEnabled(true);
        udp.SendBytes(Encoding.ASCII.GetBytes("ping"));
        var from = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
        peer.Client.ReceiveTimeout = 5000;
        peer.Receive(ref from);
        other.Send(Encoding.ASCII.GetBytes("stranger"), 8, from);
        peer.Send(Encoding.ASCII.GetBytes("pong"), 4, from);
        string got;
        Assert.True(listener.Received.TryTake(out got, 5000));
        Assert.Equal("127.0.0.1 pong", got);
        Assert.False(listener.Received.TryTake(out got, 500));
        // The connection can't change while the socket is active.
        var e = Assert.Throws<Asn1Codec.OpmlException>(() => udp.QueryProperty("UseConnection=false"));
        Assert.Equal(117, e.GetCode());
        udp.SetMasterThreadEnabled(false);
      }
    }

    [Fact]
    public void SyslogSenderSendsPriorityTimestampHostAndMessage()
    {
      using (var collector = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
      {
        var syslog = new Asn1Codec.SyslogSender(null, new object());
        syslog.SetRemoteHost("127.0.0.1");
        syslog.SetRemotePort(((System.Net.IPEndPoint)collector.Client.LocalEndPoint).Port);
        syslog.WriteMessage(4, 2, "disk almost full");
        var from = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
        collector.Client.ReceiveTimeout = 5000;
        string line = Encoding.UTF8.GetString(collector.Receive(ref from));
        syslog.SetMasterThreadEnabled(false);
        // Facility 4, severity 2: priority 34; the day of the month is space-padded below 10.
        Assert.Matches(@"^<34>[A-Z][a-z]{2} ( \d|\d\d) \d\d:\d\d:\d\d " + System.Text.RegularExpressions.Regex.Escape(System.Net.Dns.GetHostName()) + " disk almost full$", line);
      }
    }
  
    /// <summary>
    /// A TFTP server for one read request on a loopback port: it answers from a second port (the
    /// transfer port) with the file in 512-byte blocks, waiting for each ACK, or with an ERROR packet
    /// when it has no file.
    /// </summary>
    private static System.Threading.Thread StartTftpServer(System.Net.Sockets.UdpClient server, byte[] file, System.Collections.Generic.List<string> seen)
    {
      var thread = new System.Threading.Thread(() =>
      {
        var from = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
        byte[] request = server.Receive(ref from);
        string[] parts = Encoding.ASCII.GetString(request, 2, request.Length - 3).Split('\0');
        lock (seen) seen.Add(request[1] + " " + parts[0] + " " + parts[1]);
        using (var transfer = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
        {
          transfer.Client.ReceiveTimeout = 5000;
          if (file == null)
          {
            byte[] error = new byte[] { 0, 5, 0, 1 }.Concat(Encoding.ASCII.GetBytes("File not found")).Concat(new byte[] { 0 }).ToArray();
            transfer.Send(error, error.Length, from);
            return;
          }
          for (int block = 1; ; block++)
          {
            int offset = (block - 1) * 512;
            int count = Math.Min(512, file.Length - offset);
            byte[] data = new byte[] { 0, 3, (byte)(block >> 8), (byte)block }.Concat(file.Skip(offset).Take(count)).ToArray();
            transfer.Send(data, data.Length, from);
            byte[] ack = transfer.Receive(ref from);
            lock (seen) seen.Add("ack " + (ack[2] * 256 + ack[3]));
            if (count < 512) break;
          }
        }
      }) { IsBackground = true };
      thread.Start();
      return thread;
    }

    [Fact]
    public void TftpClientDownloadsAFileInBlocks()
    {
      byte[] file = Enumerable.Range(0, 1300).Select(n => (byte)(n * 7)).ToArray();
      var seen = new System.Collections.Generic.List<string>();
      Directory.CreateDirectory(root);
      string local = Path.Combine(root, "got.bin");
      using (var server = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
      using (var tftp = new Asn1Codec.DatabaseConnection())
      {
        var thread = StartTftpServer(server, file, seen);
        // SetUser names the server, SetBatchSize its port, SetCatalog the remote file, ConnectTo
        // the local one; Rollback gets the file.
        tftp.SetUser("127.0.0.1");
        tftp.SetBatchSize(((System.Net.IPEndPoint)server.Client.LocalEndPoint).Port);
        tftp.SetCatalog("boot/image.bin");
        tftp.ConnectTo(local);
        tftp.Rollback();
        thread.Join(5000);
      }
      Assert.Equal(file, File.ReadAllBytes(local));
      Assert.Equal(new[] { "1 boot/image.bin octet", "ack 1", "ack 2", "ack 3" }, seen.ToArray());
    }

    [Fact]
    public void TftpClientReportsTheServersErrorPacket()
    {
      var seen = new System.Collections.Generic.List<string>();
      Directory.CreateDirectory(root);
      using (var server = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
      using (var tftp = new Asn1Codec.DatabaseConnection())
      {
        var thread = StartTftpServer(server, null, seen);
        tftp.SetUser("127.0.0.1");
        tftp.SetBatchSize(((System.Net.IPEndPoint)server.Client.LocalEndPoint).Port);
        tftp.SetCatalog("missing.bin");
        tftp.ConnectTo(Path.Combine(root, "missing.bin"));
        var error = Assert.Throws<Asn1Codec.AgentWrapperException>(() => tftp.Rollback());
        thread.Join(5000);
        Assert.Contains("Server error. [1] File not found.", error.Message);
      }
    }

    /// <summary>A time server for one request on a loopback port: it keeps the request and sends the answer given.</summary>
    private static System.Threading.Thread StartTimeServer(System.Net.Sockets.UdpClient server, byte[] answer, Action<byte[]> seen)
    {
      var thread = new System.Threading.Thread(() =>
      {
        var from = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
        seen(server.Receive(ref from));
        server.Send(answer, answer.Length, from);
      }) { IsBackground = true };
      thread.Start();
      return thread;
    }

    [Fact]
    public void TimeClientAsksATimeServerAndReadsSecondsSince1900()
    {
      // 3,913,056,000 s after 1900-01-01 is 2024-01-01 00:00:00 UTC.
      byte[] answer = { 0xE9, 0x3C, 0x7F, 0x00 };
      byte[] request = null;
      using (var server = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
      {
        var thread = StartTimeServer(server, answer, r => request = r);
        using (var time = new Asn1Codec.NistTimeClient2())
        {
          // SetHost names the time server (time.nist.gov unless set), SetRetries its port; Open
          // asks without setting the clock.
          time.SetHost("127.0.0.1");
          time.SetRetries(((System.Net.IPEndPoint)server.Client.LocalEndPoint).Port);
          time.Open();
          thread.Join(5000);
          Assert.Equal("time?", Encoding.ASCII.GetString(request));
          Assert.Equal("01/01/2024 00:00:00", time.ReadServerName());
          Assert.Equal(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), time.ReadLocalAddress());
        }
      }
    }

    [Fact]
    public void TimeClientInSntpModeReadsTheTransmitTimestampAndItsFraction()
    {
      byte[] answer = new byte[48];
      answer[0] = 0x1C;
      new byte[] { 0xE9, 0x3C, 0x7F, 0x01, 0x80, 0, 0, 0 }.CopyTo(answer, 40);
      byte[] request = null;
      using (var server = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
      {
        var thread = StartTimeServer(server, answer, r => request = r);
        using (var time = new Asn1Codec.NistTimeClient2())
        {
          // Choosing SNTP moves the port to 123.
          time.SetProtocol("sntp");
          Assert.Equal(123, time.ReadRetries());
          time.SetHost("127.0.0.1");
          time.SetRetries(((System.Net.IPEndPoint)server.Client.LocalEndPoint).Port);
          time.ReadOption("ReturnSecondsFraction=true");
          time.Open();
          thread.Join(5000);
          // A client request: 48 bytes, version 3, mode 3.
          Assert.Equal(48, request.Length);
          Assert.Equal(27, request[0]);
          Assert.Equal("01/01/2024 00:00:01.5000", time.ReadServerName());
        }
      }
    }

    private sealed class DatagramObserver : Asn1Codec.CertificateObserver
    {
      public readonly System.Collections.Concurrent.BlockingCollection<string> Received = new System.Collections.Concurrent.BlockingCollection<string>();
      public override void ProcessBytes(byte[] data, string source, int length) { Received.Add(source + " " + Encoding.ASCII.GetString(data)); }
      public override void ProcessMessage(int code, string message) { Received.Add("error " + code + " " + message); }
    }

    [Fact]
    public void UdpComponentSendsTextAndPassesTheAnswerToItsObserver()
    {
      using (var echo = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0)))
      {
        var observer = new DatagramObserver();
        using (var udp = new Asn1Codec.SecureConnection(observer))
        {
          // SetSchema names the remote host, SetOffset its port; SetCompressed(true) activates the socket.
          udp.SetSchema("127.0.0.1");
          udp.SetOffset(((System.Net.IPEndPoint)echo.Client.LocalEndPoint).Port);
          udp.SetCompressed(true);
          udp.WriteText("ping");
          var from = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
          echo.Client.ReceiveTimeout = 5000;
          Assert.Equal("ping", Encoding.ASCII.GetString(echo.Receive(ref from)));
          echo.Send(Encoding.ASCII.GetBytes("pong"), 4, from);
          string got;
          Assert.True(observer.Received.TryTake(out got, 5000));
          Assert.Equal("127.0.0.1 pong", got);
          udp.SetCompressed(false);
        }
      }
    }

    private sealed class CollectingTcpClient : Asn1Codec.ProxyClient
    {
      public readonly System.Collections.Concurrent.BlockingCollection<string> Received = new System.Collections.Concurrent.BlockingCollection<string>();
      public override void WriteExtBytes(byte[] batch, bool end) { Received.Add(Encoding.ASCII.GetString(batch)); }
    }

    [Fact]
    public void TcpClientComponentConnectsSendsALineAndReceivesTheAnswer()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      string line = null;
      var server = new System.Threading.Thread(() =>
      {
        using (var peer = listener.AcceptTcpClient())
        using (var stream = peer.GetStream())
        {
          line = new StreamReader(stream, Encoding.ASCII).ReadLine();
          byte[] answer = Encoding.ASCII.GetBytes(line.ToUpperInvariant() + "\r\n");
          stream.Write(answer, 0, answer.Length);
          stream.ReadByte();
        }
      }) { IsBackground = true };
      server.Start();
      using (var tcp = new CollectingTcpClient())
      {
        // SetProxyValue connects to the host and port, WriteProxyLine sends a line, ResetProxy
        // disconnects.
        tcp.SetProxyValue("127.0.0.1", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
        tcp.WriteProxyLine("hello");
        string got;
        Assert.True(tcp.Received.TryTake(out got, 5000));
        Assert.Equal("hello", line);
        Assert.Equal("HELLO\r\n", got);
        tcp.ResetProxy();
      }
      server.Join(5000);
      listener.Stop();
    }

    /// <summary>An LDAP server for one client on a loopback port: it accepts any simple bind and answers every search with one entry.</summary>
    private sealed class LdapServer : IDisposable
    {
      private readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      private readonly System.Threading.Thread thread;
      public readonly System.Collections.Generic.List<string> Requests = new System.Collections.Generic.List<string>();
      public readonly System.Collections.Generic.List<byte[]> Messages = new System.Collections.Generic.List<byte[]>();

      public LdapServer()
      {
        listener.Start();
        thread = new System.Threading.Thread(Serve) { IsBackground = true };
        thread.Start();
      }

      public int Port { get { return ((System.Net.IPEndPoint)listener.LocalEndpoint).Port; } }

      private static byte[] Tlv(int tag, params byte[][] parts)
      {
        byte[] body = parts.SelectMany(x => x).ToArray();
        byte[] length = body.Length < 128 ? new[] { (byte)body.Length } : new byte[] { 0x82, (byte)(body.Length >> 8), (byte)body.Length };
        return new[] { (byte)tag }.Concat(length).Concat(body).ToArray();
      }

      private static byte[] Text(int tag, string text) { return Tlv(tag, Encoding.UTF8.GetBytes(text)); }

      private static byte[] Result(int id, int tag) { return Tlv(0x30, new byte[] { 2, 1, (byte)id }, Tlv(tag, new byte[] { 0x0A, 1, 0 }, Text(4, ""), Text(4, ""))); }

      private static byte[] ReadElement(Stream stream)
      {
        int tag = stream.ReadByte();
        if (tag < 0) return null;
        int length = stream.ReadByte();
        if (length > 127)
        {
          int count = length & 127;
          length = 0;
          for (int n = 0; n < count; n++) length = length * 256 + stream.ReadByte();
        }
        byte[] body = new byte[length];
        for (int read = 0; read < length;) read += stream.Read(body, read, length - read);
        return new[] { (byte)tag }.Concat(body).ToArray();
      }

      private void Serve()
      {
        try
        {
          using (var client = listener.AcceptTcpClient())
          using (var stream = client.GetStream())
          {
            byte[] message;
            while ((message = ReadElement(stream)) != null)
            {
              // SEQUENCE { messageID INTEGER (one byte here), protocolOp }
              int id = message[3];
              int op = message[4];
              lock (Requests) Requests.Add(op.ToString("X2") + " " + Encoding.UTF8.GetString(message, 5, message.Length - 5).Replace("\0", ""));
              lock (Messages) Messages.Add(message);
              byte[] answer;
              if (op == 0x60) answer = Result(id, 0x61);
              else if (op == 0x77) answer = Result(id, 0x78);
              else if (op == 0x63)
                answer = Tlv(0x30, new byte[] { 2, 1, (byte)id }, Tlv(0x64, Text(4, "uid=alice,dc=test"),
                  Tlv(0x30, Tlv(0x30, Text(4, "cn"), Tlv(0x31, Text(4, "Alice Liddell"))), Tlv(0x30, Text(4, "mail"), Tlv(0x31, Text(4, "alice@mail.test"))))))
                  .Concat(Result(id, 0x65)).ToArray();
              else break;
              stream.Write(answer, 0, answer.Length);
            }
          }
        }
        catch (IOException)
        {
        }
        catch (System.Net.Sockets.SocketException)
        {
        }
      }

      public void Dispose()
      {
        listener.Stop();
        thread.Join(5000);
      }
    }

    private sealed class LdapEntries : Asn1Codec.LdapListener
    {
      public Asn1Codec.LdapConnection2 Client;
      public readonly System.Collections.Generic.List<string> Entries = new System.Collections.Generic.List<string>();
      public void OnConnected(int code, string description) { }
      public void OnConnectionStatus(string connectionEvent, int code, string description) { }
      public void OnDisconnected(int code, string description) { }
      public void OnError(int code, string description) { Entries.Add("error " + code + " " + description); }
      public void OnExtendedResponse(int messageId, string dn, int resultCode, string description, string responseName, byte[] responseValue) { }
      public void OnLog(int level, string message, string logType) { }
      public void OnResult(int messageId, string dn, int resultCode, string description) { }
      public void OnSearchComplete(int messageId, string dn, int resultCode, string description) { Entries.Add("done " + resultCode); }
      public void OnSearchPage(int messageId, string dn, int resultCode, string description, bool[] cancel) { }
      public void OnSearchResult(int messageId, string dn)
      {
        var text = new StringBuilder(dn);
        for (int n = 0; n < Client.GetAttributeCount(); n++) text.Append("; " + Client.GetAttributeType(n) + "=" + Client.GetAttributeValue(n));
        Entries.Add(text.ToString());
      }
      public void OnSearchResultReference(int messageId, string url) { }
      public void OnSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }
      public void OnSslStatus(string message) { }
    }

    [Fact]
    public void LdapClientBindsAndSearchesAndReadsTheEntrysAttributes()
    {
      using (var server = new LdapServer())
      {
        var events = new LdapEntries();
        using (var ldap = new Asn1Codec.LdapConnection2(events))
        {
          events.Client = ldap;
          ldap.SetServerName("127.0.0.1");
          ldap.SetServerPort(server.Port);
          ldap.SetDn("cn=admin,dc=test");
          ldap.SetPassword("secret");
          ldap.Bind();
          Assert.Equal(0, ldap.GetResultCode());
          ldap.SetDn("dc=test");
          ldap.Search("(uid=alice)");
          ldap.Unbind();
        }
        Assert.Equal(new[] { "uid=alice,dc=test; cn=Alice Liddell; mail=alice@mail.test", "done 0" }, events.Entries.ToArray());
        Assert.StartsWith("60 ", server.Requests[0]);
        Assert.Contains("cn=admin,dc=test", server.Requests[0]);
        Assert.StartsWith("63 ", server.Requests[1]);
      }
    }

    [Fact]
    public void LdapClientSendsTheExtendedRequestValueAsTag1()
    {
      using (var server = new LdapServer())
      {
        var events = new LdapEntries();
        using (var ldap = new Asn1Codec.LdapConnection2(events))
        {
          events.Client = ldap;
          ldap.SetServerName("127.0.0.1");
          ldap.SetServerPort(server.Port);
          ldap.SetDn("cn=admin,dc=test");
          ldap.SetPassword("secret");
          ldap.Bind();
          ldap.ExtendedRequest("1.2.3", new byte[] { 0x2A });
          ldap.Unbind();
        }
        string sent = BitConverter.ToString(server.Messages.Single(m => m[4] == 0x77));
        Assert.EndsWith("80-05-31-2E-32-2E-33-81-01-2A", sent);
      }
    }

    [Fact]
    public void LdapSearchSendsNeverDereferenceAsZero()
    {
      // RFC 4511 derefAliases: neverDerefAliases is 0 (3 is derefAlways); it follows the
      // scope (wholeSubtree, 2) in the search request.
      using (var server = new LdapServer())
      {
        var events = new LdapEntries();
        using (var ldap = new Asn1Codec.LdapConnection2(events))
        {
          events.Client = ldap;
          ldap.SetServerName("127.0.0.1");
          ldap.SetServerPort(server.Port);
          ldap.SetDn("dc=test");
          ldap.SetAliasDeref(Asn1Codec.LdapConnection.DerefNever);
          ldap.Search("(uid=alice)");
          ldap.Unbind();
        }
        string sent = BitConverter.ToString(server.Messages.Single(m => m[4] == 0x63));
        Assert.Contains("-0A-01-02-0A-01-00-", sent);
      }
    }

    /// <summary>An HTTP server for one request on a loopback port: it keeps the request (head and body) and sends the answer given.</summary>
    private static System.Threading.Thread StartHttpServer(System.Net.Sockets.TcpListener listener, string answer, Action<string> seen)
    {
      var thread = new System.Threading.Thread(() =>
      {
        using (var client = listener.AcceptTcpClient())
        using (var stream = client.GetStream())
        {
          var request = new StringBuilder();
          var buffer = new byte[4096];
          int length = -1;
          while (true)
          {
            int read = stream.Read(buffer, 0, buffer.Length);
            if (read <= 0) break;
            request.Append(Encoding.ASCII.GetString(buffer, 0, read));
            string text = request.ToString();
            int end = text.IndexOf("\r\n\r\n");
            if (end < 0) continue;
            var m = System.Text.RegularExpressions.Regex.Match(text, "Content-Length: (\\d+)");
            length = m.Success ? int.Parse(m.Groups[1].Value) : 0;
            if (text.Length >= end + 4 + length) break;
          }
          seen(request.ToString());
          byte[] bytes = Encoding.ASCII.GetBytes(answer);
          stream.Write(bytes, 0, bytes.Length);
        }
      }) { IsBackground = true };
      thread.Start();
      return thread;
    }

    [Fact]
    public void HttpComponentPostsItsDataWithTheHeadersSetAndKeepsTheAnswer()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      string request = null;
      var server = StartHttpServer(listener, "HTTP/1.1 200 OK\r\nContent-Length: 5\r\nSet-Cookie: sid=42; Path=/\r\n\r\nhello", r => request = r);
      Directory.CreateDirectory(root);
      string local = Path.Combine(root, "answer.txt");
      using (var http = new Asn1Codec.ForwardingHandle())
      {
        http.SetAccept("text/plain");
        http.SetReferer("http://referrer.test/");
        http.SetContentType("application/x-www-form-urlencoded");
        http.SetPostData("a=1&b=2");
        http.SetLocalFile(local);
        http.Post("http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/form?x=y");
        server.Join(5000);
        Assert.Equal("hello", Encoding.ASCII.GetString(http.GetTransferredData()));
        Assert.Equal("HTTP/1.1 200 OK", http.GetStatusLine());
        Assert.Equal(1, http.GetCookieCount());
        Assert.Equal("sid", http.GetCookieName(0));
      }
      listener.Stop();
      Assert.StartsWith("POST /form?x=y HTTP/1.1\r\n", request);
      Assert.Contains("Accept: text/plain\r\n", request);
      Assert.Contains("Referer: http://referrer.test/\r\n", request);
      Assert.Contains("Content-Type: application/x-www-form-urlencoded\r\nContent-Length: 7\r\n", request);
      Assert.EndsWith("\r\n\r\na=1&b=2", request);
      Assert.Equal("hello", File.ReadAllText(local));
    }

    [Fact]
    public void HttpComponentReportsAnErrorStatusAsAProtocolError()
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      var server = StartHttpServer(listener, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n", r => { });
      using (var http = new Asn1Codec.ForwardingHandle())
      {
        var error = Assert.Throws<Asn1Codec.AgentWrapperException>(() => http.Get("http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/missing"));
        server.Join(5000);
        Assert.Contains("404 Not Found", error.Message);
        Assert.Equal("HTTP/1.1 404 Not Found", http.GetStatusLine());
      }
      listener.Stop();
    }

    [Fact]
    public void MultipartComponentPostsItsFormFieldsAndFileAsOneBody()
    {
      Directory.CreateDirectory(root);
      string upload = Path.Combine(root, "notes.txt");
      File.WriteAllText(upload, "file body");
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      string request = null;
      var server = StartHttpServer(listener, "HTTP/1.1 200 OK\r\nContent-Length: 2\r\n\r\nok", r => request = r);
      using (var multipart = new Asn1Codec.ConnectionWrapper2())
      {
        multipart.AddFormVarItem("name", "Alice");
        multipart.AddFileVarItem("upload", upload);
        multipart.AddCookie("sid", "42");
        multipart.SubmitTo("http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/upload");
        server.Join(5000);
        Assert.Equal("ok", Encoding.ASCII.GetString(multipart.GetTransferredData()));
      }
      listener.Stop();
      var boundary = System.Text.RegularExpressions.Regex.Match(request, "Content-Type: multipart/form-data; boundary=\"([^\"]+)\"\r\n");
      Assert.True(boundary.Success, request);
      Assert.StartsWith("POST /upload HTTP/1.1\r\n", request);
      Assert.Matches("\r\nCookie: sid=42\r\n", request);
      string body = request.Substring(request.IndexOf("\r\n\r\n") + 4);
      Assert.Contains("--" + boundary.Groups[1].Value, body);
      Assert.Matches("Content-Disposition: form-data; name=\"name\"\r\n(.*\r\n)*\r\nAlice\r\n", body);
      // The file part gives the file's bare name.
      Assert.Contains("Content-Disposition: form-data; name=\"upload\"; filename=\"" + Path.GetFileName(upload) + "\"\r\n", body);
      Assert.Contains("\r\n\r\nfile body\r\n--" + boundary.Groups[1].Value + "--", body);
    }

    [Fact]
    public void XmlWriterComponentWritesIndentedElementsAttributesTextAndComments()
    {
      using (var xml = new Asn1Codec.ScriptClient())
      {
        // Set opens an element, Replace writes an attribute, Insert a whole element with its text,
        // Delete a comment, Reset closes the element and Flush ends the document.
        xml.Set("root", "");
        xml.Replace("id", "", "7");
        xml.Insert("name", "", "A&B <x>");
        xml.Delete("note");
        xml.Reset();
        xml.Flush();
        Assert.Equal("<root id=\"7\">\r\n\t<name>A&amp;B &lt;x&gt;</name>\r\n\t<!-- note -->\r\n</root>", Encoding.UTF8.GetString(xml.ReadBytes()));
      }
    }
    /// <summary>An HttpListener on 127.0.0.1 (a free port) that answers each request with the body and
    /// content type given, and keeps the method, path, content type and body of the last request.</summary>
    private sealed class FeedServer : IDisposable
    {
      private readonly System.Net.HttpListener listener = new System.Net.HttpListener();
      public readonly string Url;
      public string Method, Path, ContentType, Body;

      public FeedServer(string contentType, string answer)
      {
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        new System.Threading.Thread(() =>
        {
          while (listener.IsListening)
          {
            System.Net.HttpListenerContext c;
            try { c = listener.GetContext(); } catch { return; }
            Method = c.Request.HttpMethod;
            Path = c.Request.Url.PathAndQuery;
            ContentType = c.Request.ContentType;
            using (var reader = new StreamReader(c.Request.InputStream)) Body = reader.ReadToEnd();
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            c.Response.ContentType = contentType;
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
          }
        }) { IsBackground = true }.Start();
      }

      public void Dispose() { listener.Close(); }
    }

    private const string Rss2 = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<rss version=\"2.0\"><channel><title>News</title>"
      + "<link>http://news.test/</link><description>Daily</description><image><url>http://news.test/i.png</url></image>"
      + "<item><title>First</title><link>http://news.test/1</link><category domain=\"d\">tech</category></item>"
      + "<item><title>Second &amp; last</title><description>Two</description></item></channel></rss>";

    [Fact]
    public void RssFeedFetchesAnRss2FeedAndReadsItsChannelAndItems()
    {
      using (var server = new FeedServer("application/rss+xml", Rss2))
      using (var feed = new Asn1Codec.RssFeed(null, new object()))
      {
        feed.LoadAtom(server.Url + "news.rss");
        Assert.Equal("GET", server.Method);
        Assert.Equal("/news.rss", server.Path);
        Assert.Equal(3, feed.GetVersion());
        Assert.Equal("News", feed.GetChannel().GetValueByPath("title"));
        Assert.Equal("http://news.test/i.png", feed.GetProperty("image/url"));
        Assert.Equal(2, feed.GetItemCount());
        var first = (Asn1Codec.RssItem)feed.GetItems().GetItem(0);
        Assert.Equal("First", first.GetValueByPath("title"));
        Assert.Equal("d", first.GetCategoryDomain());
        Assert.Equal("Two", feed.GetProperty("item[2]/description"));
      }
    }
    [Fact]
    public void RssFeedReadsTheTextInputBlockApartFromTheChannel()
    {
      using (var feed = new Asn1Codec.RssFeed(null, new object()))
      {
        feed.LoadText("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<rss version=\"2.0\"><channel><title>News</title><link>http://news.test/</link>"
          + "<description>Daily</description><textInput><title>Search</title><description>Find</description><name>q</name>"
          + "<link>http://news.test/find</link></textInput></channel></rss>");
        Assert.Equal(new[] { "News", "http://news.test/", "Search", "http://news.test/find" },
          new[] { feed.GetProperty("title"), feed.GetProperty("link"), feed.GetProperty("textInput/title"), feed.GetProperty("textInput/link") });
      }
    }
    [Fact]
    public void AtomFeedWriterFetchesAnAtomFeedAndReadsItsEntries()
    {
      const string feedXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><feed xmlns=\"http://www.w3.org/2005/Atom\"><title>Notes</title><id>urn:feed</id>"
        + "<entry><title>One</title><id>urn:1</id><link href=\"http://notes.test/1\"/><summary>first</summary></entry>"
        + "<entry><title>Two</title><id>urn:2</id><author><name>Ann</name></author></entry></feed>";
      using (var server = new FeedServer("application/atom+xml", feedXml))
      using (var atom = new Asn1Codec.AtomFeedWriter(null, new object()))
      {
        atom.AppendFeedText(server.Url + "notes");
        Assert.Equal("GET", server.Method);
        Assert.Equal("Notes", atom.GetState().Title());
        Assert.Equal(2, atom.GetEntryListCount());
        var first = (Asn1Codec.AtomEntry)atom.GetEntryList().GetItem(0);
        Assert.Equal("One", first.GetTitle());
        Assert.Equal("http://notes.test/1", first.GetLinkHref());
        Assert.Equal("first", first.GetSummary());
        Assert.Equal("Ann", ((Asn1Codec.AtomEntry)atom.GetEntryList().GetItem(1)).GetValue("author/name"));
      }
    }

    [Fact]
    public void AtomFeedWriterPostsAnEntryAndReadsTheEntryTheServerMade()
    {
      const string created = "<?xml version=\"1.0\"?><entry xmlns=\"http://www.w3.org/2005/Atom\"><title>Hello</title><id>urn:made</id></entry>";
      using (var server = new FeedServer("application/atom+xml", created))
      using (var atom = new Asn1Codec.AtomFeedWriter(null, new object()))
      {
        atom.SetSlug("hello");
        atom.SetCurrentEntry(new Asn1Codec.AtomEntry("Hello", "A & B", "http://notes.test/h"));
        atom.AddFileEntry(server.Url + "notes");
        Assert.Equal("POST", server.Method);
        Assert.Equal("application/atom+xml", server.ContentType);
        Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<entry ", server.Body);
        Assert.Contains("<title type=\"text\">Hello</title>", server.Body);
        Assert.Contains("<content type=\"text\">A &amp; B</content>", server.Body);
        Assert.Contains("<link href=\"http://notes.test/h\"/>", server.Body);
        Assert.Equal("urn:made", atom.GetCurrentEntry().GetId());
      }
    }
    [Fact]
    public void AtomFeedWriterEscapesTheFeedsUntypedTextAndAttributeValues()
    {
      const string feedXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><feed xmlns=\"http://www.w3.org/2005/Atom\"><title>Notes</title>"
        + "<author><name>Ann &amp; Bob</name></author><link href=\"http://notes.test/?a=1&amp;b=2\"/></feed>";
      using (var server = new FeedServer("application/atom+xml", feedXml))
      using (var atom = new Asn1Codec.AtomFeedWriter(null, new object()))
      {
        atom.AppendFeedText(server.Url + "notes");
        Assert.Equal("Ann & Bob", atom.GetState().AuthorName());
        atom.SetState(atom.GetState());
        string output = Encoding.UTF8.GetString(atom.GetOutput());
        Assert.Contains("<name>Ann &amp; Bob</name>", output);
        Assert.Contains("<link href=\"http://notes.test/?a=1&amp;b=2\"/>", output);
      }
    }
    [Fact]
    public void ODataClientQueriesAnEntitySetWithItsOptionsAndReadsTheEntries()
    {
      const string people = "{\"@odata.context\":\"http://svc.test/$metadata#People\",\"value\":["
        + "{\"@odata.id\":\"People(1)\",\"Id\":1,\"Name\":\"Ann\"},{\"@odata.id\":\"People(2)\",\"Id\":2,\"Name\":\"Bob\"}]}";
      using (var server = new FeedServer("application/json", people))
      using (var odata = new Asn1Codec.ODataRequestClient(null, new object()))
      {
        odata.SetServiceRoot(server.Url + "svc");
        odata.SetResourcePath("People");
        odata.SetFilter("Name ne 'Cy'");
        odata.SetTop("2");
        odata.SendActionRequest();
        Assert.Equal("GET", server.Method);
        Assert.Equal("/svc/People?$filter=Name%20ne%20%27Cy%27&$top=2", server.Path);
        Assert.Equal(2, odata.GetEntryCount());
        odata.SetEntryIndex(1);
        Assert.Equal("http://svc.test/People(2)", odata.GetEntryId());
        var names = new System.Collections.Generic.List<string>();
        foreach (Asn1Codec.EdmTypeInfo property in odata.GetEntryProperties()) names.Add(property.ContributorUri() + "=" + property.GetPassword());
        Assert.Equal(new[] { "Id=2", "Name=Bob" }, names);
      }
    }
    [Fact]
    public void ODataClientReadsAPropertyThatCarriesAnAnnotationOtherThanItsType()
    {
      const string prices = "{\"@odata.context\":\"http://svc.test/$metadata#Items\",\"value\":["
        + "{\"@odata.id\":\"Items(1)\",\"Id\":1,\"Price@Measures.ISOCurrency\":\"EUR\",\"Price\":9}]}";
      using (var server = new FeedServer("application/json", prices))
      using (var odata = new Asn1Codec.ODataRequestClient(null, new object()))
      {
        odata.SetServiceRoot(server.Url + "svc");
        odata.SetResourcePath("Items");
        odata.SendActionRequest();
        odata.SetEntryIndex(0);
        var names = new System.Collections.Generic.List<string>();
        foreach (Asn1Codec.EdmTypeInfo property in odata.GetEntryProperties()) names.Add(property.ContributorUri() + "=" + property.GetPassword());
        Assert.Equal(new[] { "Id=1", "Price=9" }, names);
      }
    }
    [Fact]
    public void ODataClientTurnsAnErrorReplyIntoAServerResponseError()
    {
      System.Net.HttpListener http;
      string url = StartHttpListener(c => Answer(c, 500, "{\"error\":{\"code\":\"E1\",\"message\":\"No such set\"}}"), out http);
      using (http)
      using (var odata = new Asn1Codec.ODataRequestClient(null, new object()))
      {
        odata.SetServiceRoot(url);
        odata.SetResourcePath("Nobody");
        var error = Assert.Throws<Asn1Codec.OpmlException>(() => odata.SendActionRequest());
        Assert.Equal(902, error.GetCode());
        Assert.Contains("No such set", error.Message);
      }
    }
    [Fact]
    public void MessageSessionReadsAnXmlOrAJsonAnswerByItsContentType()
    {
      using (var xml = new FeedServer("text/xml", "<order id=\"7\"><item>Tea</item><item>Cake</item></order>"))
      using (var json = new FeedServer("application/json", "{\"order\":{\"id\":7,\"item\":\"Tea\"}}"))
      using (var session = new Asn1Codec.MessageSession(null, new object()))
      {
        session.Ok(xml.Url + "order");
        Assert.Equal("7", session.GetValue("id"));
        session.SetContent("/order/item[2]");
        Assert.Equal("Cake", session.GetErrorText());
        Assert.Equal("item", session.GetContentText());

        session.SetBuffering(true);
        session.OE(json.Url + "order");
        Assert.Equal("POST", json.Method);
        Assert.True(session.ContainsKey("/json/order/item"));
        session.SetContent("/json/order/item");
        Assert.Equal("\"Tea\"", session.GetErrorText());
      }
    }
    [Fact]
    public void JsonClientFetchesAJsonAnswerAndReadsItByPath()
    {
      using (var server = new FeedServer("application/json", "{\"user\":{\"name\":\"Ann\",\"roles\":[\"a\",\"b\"]}}"))
      using (var json = new Asn1Codec.ContentParser(null, new object()))
      {
        json.SetRequireJson(true);
        json.ApplyOption(true);
        json.Ok(server.Url + "me");
        Assert.True(json.HasSetting("/json/user/roles/[2]"));
        json.SetLocator("/json/user/name");
        Assert.Equal("\"Ann\"", json.GetErrorMessage());
        Assert.Equal("name", json.ReadText());
      }
    }
    [Fact]
    public void OpcPackageReadsTheRelationshipsPropertiesAndPartsOfAPackage()
    {
      Directory.CreateDirectory(root);
      string file = Path.Combine(root, "doc.docx");
      string[] parts = {
        "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
          + "<Override PartName=\"/word/document.xml\" ContentType=\"application/test.main+xml\"/></Types>",
        "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
          + "<Relationship Id=\"rId1\" Type=\"http://test/officeDocument\" Target=\"word/document.xml\"/>"
          + "<Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties\" Target=\"docProps/core.xml\"/></Relationships>",
        "docProps/core.xml", "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>Report</dc:title></cp:coreProperties>",
        "word/document.xml", "<document>body</document>" };
      using (var zip = System.IO.Compression.ZipFile.Open(file, System.IO.Compression.ZipArchiveMode.Create))
        for (int i = 0; i < parts.Length; i += 2)
          using (var writer = new StreamWriter(zip.CreateEntry(parts[i]).Open())) writer.Write(parts[i + 1]);
      using (var package = new Asn1Codec.OpcPackage(null, new object()))
      {
        package.SetPackagePath(file);
        package.OpenPackage();
        Assert.Equal("/word/document.xml", package.FindRelationshipTarget("http://test/officeDocument"));
        Assert.Equal("Report", package.GetPropertyValue("title", "http://purl.org/dc/elements/1.1/"));
        package.SetCurrentPartName("/word/document.xml");
        Assert.Equal("application/test.main+xml", package.GetPartContentType());
        package.ReadPartData();
        Assert.Equal("<document>body</document>", Encoding.UTF8.GetString(package.GetError()));
      }
    }
    [Fact]
    public void ODataClientReadsAnAtomFeedAnswer()
    {
      const string feed = "<?xml version=\"1.0\" encoding=\"utf-8\"?><feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">"
        + "<title>People</title><entry><id>http://svc.test/People(1)</id><title>Ann</title><content type=\"application/xml\"><m:properties><d:Id>1</d:Id><d:Name>Ann</d:Name></m:properties></content></entry>"
        + "<entry><id>http://svc.test/People(2)</id><title>Bob</title><content type=\"application/xml\"><m:properties><d:Id>2</d:Id><d:Name>Bob</d:Name></m:properties></content></entry></feed>";
      using (var server = new FeedServer("application/atom+xml", feed))
      using (var odata = new Asn1Codec.ODataRequestClient(null, new object()))
      {
        odata.SetServiceRoot(server.Url);
        odata.SetResourcePath("People");
        odata.SendActionRequest();
        Assert.Equal(2, odata.GetEntryCount());
        odata.SetEntryIndex(1);
        Assert.Equal("http://svc.test/People(2)", odata.GetEntryId());
        Assert.Equal("Bob", odata.GetEntryTitle());
        var names = new System.Collections.Generic.List<string>();
        foreach (Asn1Codec.EdmTypeInfo property in odata.GetEntryProperties()) names.Add(property.ContributorUri() + "=" + property.GetPassword());
        Assert.Equal(new[] { "Id=2", "Name=Bob" }, names);
      }
    }

    /// <summary>An HttpListener on a free loopback port that answers each request with the handler given; returns its base URL.</summary>
    private static string StartHttpListener(Action<System.Net.HttpListenerContext> handle, out System.Net.HttpListener http)
    {
      var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      probe.Start();
      int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      var server = http = new System.Net.HttpListener();
      server.Prefixes.Add("http://127.0.0.1:" + port + "/");
      server.Start();
      new System.Threading.Thread(() =>
      {
        try
        {
          while (server.IsListening)
          {
            var c = server.GetContext();
            handle(c);
            c.Response.Close();
          }
        }
        catch (Exception) { }
      }) { IsBackground = true }.Start();
      return "http://127.0.0.1:" + port + "/";
    }

    private static void Answer(System.Net.HttpListenerContext c, int status, string body)
    {
      c.Response.StatusCode = status;
      byte[] bytes = Encoding.UTF8.GetBytes(body);
      c.Response.ContentType = "application/json; charset=utf-8";
      c.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    private static string BodyOf(System.Net.HttpListenerRequest r) { using (var reader = new StreamReader(r.InputStream)) return reader.ReadToEnd(); }

    private static Asn1Codec.HttpRequest2 NewRequest(string url, params string[] attrs)
    {
      var item = new Asn1Codec.AttributeItem(new Asn1Codec.FeedElement(), true);
      item.SetAttr("url", url);
      for (int i = 0; i < attrs.Length; i += 2) item.AppendAttr(attrs[i], attrs[i + 1]);
      return new Asn1Codec.HttpRequest2(item);
    }

    [Fact]
    public void HttpRequestGetsWithQueryAndHeadersAndReadsStatusHeadersCookiesAndBody()
    {
      System.Net.HttpListener http;
      string seen = null;
      string url = StartHttpListener(c =>
      {
        seen = c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery + " " + c.Request.Headers["X-Api-Key"] + " " + c.Request.UserAgent;
        c.Response.Headers.Add("X-Total", "3");
        c.Response.SetCookie(new System.Net.Cookie("sid", "42"));
        Answer(c, 200, "{\"items\":[1,2,3]}");
      }, out http);
      using (http)
      {
        var request = NewRequest(url, "header:name", "X-Api-Key", "header:value", "k1", "useragent", "feeds-test");
        Assert.Equal("{\"items\":[1,2,3]}", request.get(url + "items?top=3&q=a%20b"));
        Assert.Equal("GET /items?top=3&q=a%20b k1 feeds-test", seen);
        Assert.Equal(200, request.GetStatusCode());
        Assert.Equal("3", request.GetResponseHeaders().Get("x-total"));
        Assert.Equal("application/json; charset=utf-8", request.GetContentTypeHeader());
        Assert.Equal("42", request.GetRequestBody().Get("sid"));
      }
    }

    [Fact]
    public void HttpRequestPostsItsFormFieldsUrlEncoded()
    {
      System.Net.HttpListener http;
      string seen = null;
      string url = StartHttpListener(c => { seen = c.Request.ContentType + " " + BodyOf(c.Request); Answer(c, 201, "made"); }, out http);
      using (http)
      {
        var request = NewRequest(url);
        request.addFormField("name", "Ann Lee");
        request.addFormField("n", "1");
        Assert.Equal("made", request.post(url + "people"));
        Assert.Equal(201, request.GetStatusCode());
      }
      Assert.StartsWith("application/x-www-form-urlencoded ", seen);
      Assert.Contains("name=Ann", seen);
      Assert.Contains("n=1", seen);
    }

    [Fact]
    public void HttpRequestPostsItsBodyWithTheContentTypeSet()
    {
      System.Net.HttpListener http;
      string seen = null;
      string url = StartHttpListener(c => { seen = c.Request.HttpMethod + " " + c.Request.ContentType + " " + BodyOf(c.Request); Answer(c, 200, "{}"); }, out http);
      using (http)
      {
        var request = NewRequest(url);
        request.SetCredentials("application/json");
        request.setPostData("{\"a\":1}");
        request.post(url + "doc");
      }
      Assert.Equal("POST application/json {\"a\":1}", seen);
    }

    [Fact]
    public void HttpRequestFollowsARedirect()
    {
      System.Net.HttpListener http;
      var paths = new System.Collections.Generic.List<string>();
      string url = null;
      url = StartHttpListener(c =>
      {
        paths.Add(c.Request.Url.AbsolutePath);
        if (c.Request.Url.AbsolutePath == "/old") { c.Response.StatusCode = 302; c.Response.RedirectLocation = url + "new"; }
        else Answer(c, 200, "moved here");
      }, out http);
      using (http)
      {
        Assert.Equal("moved here", NewRequest(url).get(url + "old"));
      }
      Assert.Equal(new[] { "/old", "/new" }, paths);
    }

    [Fact]
    public void HttpRequestErrorStatusRaisesTheMessageAtTheErrorPath()
    {
      System.Net.HttpListener http;
      string url = StartHttpListener(c => Answer(c, 400, "{\"error\":{\"message\":\"The name is missing.\"}}"), out http);
      using (http)
      {
        var request = NewRequest(url, "errormessagepath", "/json/error/message");
        var error = Assert.Throws<Asn1Codec.LocalizedException>(() => request.get(url + "bad"));
        Assert.Equal(400, request.GetStatusCode());
        Assert.Contains("The name is missing.", error.Message);
      }
    }

    [Fact]
    public void OAuthSessionGetsAClientCredentialsTokenAndTheRequestCarriesItAsBearer()
    {
      System.Net.HttpListener http;
      string tokenBody = null, auth = null;
      string url = StartHttpListener(c =>
      {
        if (c.Request.Url.AbsolutePath == "/token") { tokenBody = BodyOf(c.Request); Answer(c, 200, "{\"access_token\":\"tok123\",\"token_type\":\"bearer\"}"); }
        else { auth = c.Request.Headers["Authorization"]; Answer(c, auth == "Bearer tok123" ? 200 : 401, "{\"v\":1}"); }
      }, out http);
      using (http)
      {
        var session = new Asn1Codec.OAuthSession(null);
        session.SetOAuthVersionFromString("2.0");
        session.SetClientId("app");
        session.SetClientSecret("s3cret");
        session.SetGrantTypeFromName("client");
        session.RequestAccessToken(url + "token", null, null, false, false, null, null, new Asn1Codec.ObjectHashtable());
        Assert.Equal("tok123", session.GetToken());
        var request = NewRequest(url);
        request.SetAuthorization(session.AppendAuthToUrl("GET", url + "data"));
        Assert.Equal("{\"v\":1}", request.get(url + "data"));
      }
      Assert.Contains("grant_type=client_credentials", tokenBody);
      Assert.Contains("client_id=app", tokenBody);
      Assert.Contains("client_secret=s3cret", tokenBody);
      Assert.Equal("Bearer tok123", auth);
    }

    [Fact]
    public void OAuthSessionTokenRequestWithNoExtraPostPairsIsSent()
    {
      System.Net.HttpListener http;
      string tokenBody = null;
      string url = StartHttpListener(c => { tokenBody = BodyOf(c.Request); Answer(c, 200, "{\"access_token\":\"tok456\",\"token_type\":\"bearer\"}"); }, out http);
      using (http)
      {
        var session = new Asn1Codec.OAuthSession(null);
        session.SetOAuthVersionFromString("2.0");
        session.SetClientId("app");
        session.SetClientSecret("s3cret");
        session.SetGrantTypeFromName("client");
        session.RequestAccessToken(url + "token", null, null, false, false, null, null, null);
        Assert.Equal("tok456", session.GetToken());
      }
      Assert.Contains("grant_type=client_credentials", tokenBody);
    }

    [Fact]
    public void OAuthSessionTokenRequestRefusedByTheServerIsAnErrorAndSetsNoToken()
    {
      System.Net.HttpListener http;
      string url = StartHttpListener(c => Answer(c, 401, "{\"error\":\"invalid_client\"}"), out http);
      using (http)
      {
        var session = new Asn1Codec.OAuthSession(null);
        session.SetOAuthVersionFromString("2.0");
        session.SetClientId("app");
        session.SetClientSecret("wrong");
        session.SetGrantTypeFromName("client");
        Assert.ThrowsAny<MelmeTro.MIRORELException>(() => session.RequestAccessToken(url + "token", null, null, false, false, null, null, new Asn1Codec.ObjectHashtable()));
        Assert.True(string.IsNullOrEmpty(session.GetToken()));
        Assert.Contains("invalid_client", session.GetLastResponse());
      }
    }

    /// <summary>The OAuth component by its member names (SetSchema = client id, SetCatalog = secret, SetSslPassword = token URL, GetConnectionInfo = the authorization header).</summary>
    [Fact]
    public void OAuthComponentGetsAClientCredentialsTokenAsItsAuthorizationHeader()
    {
      System.Net.HttpListener http;
      string seen = null;
      string url = StartHttpListener(c => { seen = c.Request.Headers["Authorization"] + " " + BodyOf(c.Request); Answer(c, 200, "{\"access_token\":\"tok9\",\"token_type\":\"Bearer\",\"expires_in\":3600}"); }, out http);
      using (http)
      using (var oauth = new Asn1Codec.ForwardingAdapter())
      {
        oauth.SetSchema("app");
        oauth.SetCatalog("s3cret");
        oauth.SetSslPassword(url + "token");
        oauth.GetConnectionValue("GrantType=3");
        Assert.Equal("Bearer tok9", oauth.GetConnectionInfo());
        Assert.Equal("tok9", oauth.GetUser());
      }
      Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("app:s3cret")) + " grant_type=client_credentials", seen);
    }

    [Fact]
    public void HttpRequestErrorStatusReadsAnXmlErrorBodyAtTheErrorPath()
    {
      System.Net.HttpListener http;
      string url = StartHttpListener(c =>
      {
        c.Response.StatusCode = 400;
        c.Response.ContentType = "application/xml";
        byte[] bytes = Encoding.UTF8.GetBytes("<error code=\"E7\"><message>The id is wrong.</message></error>");
        c.Response.OutputStream.Write(bytes, 0, bytes.Length);
      }, out http);
      using (http)
      {
        var request = NewRequest(url, "errormessagepath", "/error/message", "errorcodepath", "/error@code");
        var error = Assert.Throws<Asn1Codec.LocalizedException>(() => request.get(url + "bad"));
        Assert.Equal("[E7] The id is wrong. ", error.Message);
      }
    }
}
}
