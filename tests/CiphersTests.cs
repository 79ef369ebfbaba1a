using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Jobs of the Ciphers part that the build reaches: the [item.attr] formatter; the config setting parser; the item readers of mirorelReadItem; the
  /// _cookies item of a web request; the S3 and Azure file services; the template and script panels; the block ciphers the 005 transforms
  /// repeat, as the built provider makes them by name; the zip component: extracting and writing method-98 (PPMd) and deflated entries, and its folder-path rule.</summary>
  public class CiphersTests
  {
    [Theory]
    [InlineData("blowfish", 16, 8)]
    [InlineData("cast5", 16, 8)]
    [InlineData("idea", 16, 8)]
    [InlineData("twofish", 16, 16)]
    [InlineData("xtea", 16, 8)]
    [InlineData("3des", 24, 8)]
    public void TheProviderCipherOfEachNameMatchesTheStandardCipherAndDecryptsWhatItEncrypts(string name, int keySize, int blockSize)
    {
      // the 005 transforms repeat these: the program takes them from the built provider by name
      var key = new byte[keySize];
      var data = new byte[blockSize * 2];
      for (int i = 0; i < key.Length; i++) key[i] = (byte)(i * 7 + 1);
      for (int i = 0; i < data.Length; i++) data[i] = (byte)(0xA0 + i);
      var cipher = Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateSymmetricAlgorithm(name);
      cipher.Mode = System.Security.Cryptography.CipherMode.ECB;
      cipher.Padding = System.Security.Cryptography.PaddingMode.None;
      cipher.KeySize = keySize * 8;
      cipher.Key = key;
      cipher.IV = new byte[blockSize];
      var encrypted = cipher.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);

      Org.BouncyCastle.Crypto.IBlockCipher standard = name == "blowfish" ? new Org.BouncyCastle.Crypto.Engines.BlowfishEngine()
        : name == "cast5" ? new Org.BouncyCastle.Crypto.Engines.Cast5Engine()
        : name == "idea" ? new Org.BouncyCastle.Crypto.Engines.IdeaEngine()
        : name == "twofish" ? new Org.BouncyCastle.Crypto.Engines.TwofishEngine()
        : name == "xtea" ? new Org.BouncyCastle.Crypto.Engines.XteaEngine()
        : (Org.BouncyCastle.Crypto.IBlockCipher)new Org.BouncyCastle.Crypto.Engines.DesEdeEngine();
      standard.Init(true, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key));
      var expected = new byte[data.Length];
      for (int off = 0; off < data.Length; off += blockSize) standard.ProcessBlock(data, off, expected, off);
      Assert.Equal(System.BitConverter.ToString(expected), System.BitConverter.ToString(encrypted));

      var decrypted = cipher.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
      Assert.Equal(data, decrypted);
    }

    [Fact]
    public void TheProviderBlowfishMakesAWholeBlockIvForEightBitFeedback()
    {
      var cipher = Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateSymmetricAlgorithm("blowfish");
      cipher.Mode = System.Security.Cryptography.CipherMode.CFB;
      cipher.FeedbackSize = 8;
      cipher.GenerateIV();
      Assert.Equal(8, cipher.IV.Length);
    }

    [Fact]
    public void AttributeFormatterGivesTheSingleValue()
    {
      var formatter = new Ciphers.AttributeFormatter();
      Assert.Equal("blue", formatter.Format(new[] { "blue" }, new string[0]));
    }

    [Fact]
    public void AttributeFormatterRefusesAnArrayAndAMissingAttribute()
    {
      var formatter = new Ciphers.AttributeFormatter();
      var array = Assert.Throws<MelmeTro.MIRORELException>(() => formatter.Format(new[] { "a", "b" }, new string[0]));
      Assert.Equal("mirorel:evaluation", array.GetCode());
      Assert.Contains("name#", array.GetMessage());
      var missing = Assert.Throws<MelmeTro.MIRORELException>(() => formatter.Format(new string[] { null }, new string[0]));
      Assert.Contains("does not exist", missing.GetMessage());
    }

    [Fact]
    public void ConfigEntryTakesKeyIndexAndQuotedValueApart()
    {
      var entry = new Ciphers.ConfigEntry("Name[2] = \"a\\tb\"", true);
      Assert.True(entry.KeyMatches("name"));
      Assert.Equal(2, entry.GetGroupIndex());
      Assert.Equal("a\tb", entry.GetRawValue());
      Assert.True(new Ciphers.ConfigEntry("Name").IsBareKey());
      Assert.False(entry.IsBareKey());
    }

    [Fact]
    public void StringLiteralQuoteEscapesTheQuotesOfAValueWithAComma()
    {
      var parameter = new Ciphers.StringLiteral { Key = "label", RawValue = "Main St, \"B\"" };
      Assert.Equal("\"Main St, \\\"B\\\"\"", parameter.Quote());
    }

    /// <summary>
    /// Serves the shipped site's handler (site/web.config) with melmetro.exe in its bin by the xsp4 stand-in, with the given
    /// scripts, and calls use with the site's address.
    /// </summary>
    private static void WithSite(string[] scripts, System.Action<string> use)
    {
      string repo = System.AppDomain.CurrentDomain.BaseDirectory;
      while (!File.Exists(Path.Combine(repo, "site", "web.config")))
        repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
      string dir = Path.Combine(Path.GetTempPath(), "melmetro-items-" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(dir, "bin"));
      File.Copy(Path.Combine(repo, "site", "web.config"), Path.Combine(dir, "web.config"));
      File.Copy(Melmetro.Exe, Path.Combine(dir, "bin", "melmetro.exe"));
      foreach (string dll in Directory.GetFiles(System.AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
        File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)));
      for (int i = 0; i < scripts.Length; i += 2)
        File.WriteAllText(Path.Combine(dir, scripts[i]), scripts[i + 1]);
      string host = Path.Combine(dir, "xsp4.exe");
      using (Process mcs = Process.Start(new ProcessStartInfo("mcs", "-r:System.Web \"-out:" + host + "\" \"" + Path.Combine(repo, "stubs", "xsp4", "xsp4.cs") + "\"") { UseShellExecute = false }))
        mcs.WaitForExit();
      var free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      int port = ((IPEndPoint)free.LocalEndpoint).Port;
      free.Stop();
      Process server = Process.Start(new ProcessStartInfo("mono", "\"" + host + "\" --address 127.0.0.1 --port " + port + " --root \"" + dir + "\"")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
      });
      try
      {
        // The host prints its address once it listens.
        server.StandardOutput.ReadLine();
        use("http://127.0.0.1:" + port);
      }
      finally
      {
        if (!server.HasExited) server.Kill();
        server.WaitForExit();
        Directory.Delete(dir, true);
      }
    }

    private static string Body(HttpWebRequest request)
    {
      request.Timeout = 120000;
      using (var response = (HttpWebResponse)request.GetResponse())
      using (var reader = new StreamReader(response.GetResponseStream()))
        return reader.ReadToEnd().Trim();
    }

    [Fact]
    public void TheCookiesItemOfAWebRequestReadsTheRequestsCookiesAndSetsTheResponses()
    {
      WithSite(new[] {
        "read.rsd", "<mirorel:set attr=\"theme\" value=\"[_cookies.theme]\"/>\n<mirorel:set attr=\"font\" value=\"[_cookies.prefs:font]\"/>\n" +
          "<mirorel:set attr=\"none\" value=\"[_cookies.none]\"/>\n<mirorel:push/>\n",
        "write.rsd", "<mirorel:set item=\"_cookies\" attr=\"prefs:lang\" value=\"de\"/>\n<mirorel:push/>\n" }, site =>
      {
        var read = (HttpWebRequest)WebRequest.Create(site + "/read.rsd?@json");
        read.Headers.Add("Cookie", "theme=dark; prefs=font=mono&size=2");
        // A cookie or subkey the request does not have reads as "".
        Assert.Equal("{\"items\":[{\"font\":\"mono\",\"none\":\"\",\"theme\":\"dark\"}]}", Body(read));
        var write = (HttpWebRequest)WebRequest.Create(site + "/write.rsd?@json");
        write.Timeout = 120000;
        using (var response = (HttpWebResponse)write.GetResponse())
          Assert.Contains("prefs=lang=de", response.Headers["Set-Cookie"]);
      });
    }

    [Fact]
    public void ASubkeyACookieLacksReadsAsEmpty()
    {
      WithSite(new[] { "read.rsd", "<mirorel:set attr=\"lang\" value=\"[_cookies.prefs:lang]\"/>\n<mirorel:push/>\n" }, site =>
      {
        var read = (HttpWebRequest)WebRequest.Create(site + "/read.rsd?@json");
        read.Headers.Add("Cookie", "prefs=font=mono");
        Assert.Equal("{\"items\":[{\"lang\":\"\"}]}", Body(read));
      });
    }

    [Fact]
    public void TheSessionItemOfAWebRequestKeepsWhatTheScriptSetsInIt()
    {
      WithSite(new[] {
        "session.rsd", "<mirorel:set item=\"_session\" attr=\"User\" value=\"[name]\"/>\n<mirorel:set attr=\"user\" value=\"[_session.user]\"/>\n<mirorel:push/>\n" }, site =>
      {
        // Names are kept lower-case: what is set as User reads back as user.
        Assert.Equal("{\"items\":[{\"user\":\"ann\"}]}", Body((HttpWebRequest)WebRequest.Create(site + "/session.rsd?@json&name=ann")));
      });
    }

    [Fact]
    public void TheProfileItemOfAWebRequestReadsTheSitesProfileRefusesChangesAndIsListed()
    {
      WithSite(new[] {
        "MelmeTro.config", "<MelmeTroGlobalProfile><theme>dark</theme></MelmeTroGlobalProfile>",
        "read.rsd", "<mirorel:set attr=\"theme\" value=\"[_profile.theme]\"/>\n<mirorel:push/>\n",
        "write.rsd", "<mirorel:set item=\"_profile\" attr=\"theme\" value=\"light\"/>\n<mirorel:push/>\n",
        "list.rsd", "<mirorel:call op=\"mirorelGetProfile\"><mirorel:push/></mirorel:call>\n" }, site =>
      {
        // The item reads through the mirorelProfile operation, which takes the site's MelmeTro.config.
        Assert.Equal("{\"items\":[{\"theme\":\"dark\"}]}", Body((HttpWebRequest)WebRequest.Create(site + "/read.rsd?@json")));
        var e = Assert.Throws<WebException>(() => Body((HttpWebRequest)WebRequest.Create(site + "/write.rsd?@json")));
        using (var reader = new StreamReader(e.Response.GetResponseStream()))
          Assert.Contains("MelmeTro profile entries cannot be modified.", reader.ReadToEnd());
        // mirorelGetProfile lists the item's entries.
        Assert.Equal("{\"items\":[{\"mirorel:name\":\"theme\",\"mirorel:value\":\"dark\"}]}", Body((HttpWebRequest)WebRequest.Create(site + "/list.rsd?@json")));
      });
    }

    [Fact]
    public void TheRequestItemReadsTheQueryFormAndServerAndTheResponseItemSetsStatusAndHeaders()
    {
      WithSite(new[] {
        "req.rsd", "<mirorel:set attr=\"q\" value=\"[_request.qstring:name]\"/>\n<mirorel:set attr=\"m\" value=\"[_request.server:REQUEST_METHOD]\"/>\n" +
          "<mirorel:set attr=\"f\" value=\"[_request.form:x]\"/>\n<mirorel:set item=\"_response\" attr=\"header:X-Test\" value=\"yes\"/>\n" +
          "<mirorel:set item=\"_response\" attr=\"statuscode\" value=\"201\"/>\n<mirorel:push/>\n" }, site =>
      {
        var request = (HttpWebRequest)WebRequest.Create(site + "/req.rsd?@json&name=ann");
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded";
        using (var body = request.GetRequestStream()) body.Write(new byte[] { (byte)'x', (byte)'=', (byte)'1' }, 0, 3);
        using (var response = (HttpWebResponse)request.GetResponse())
        using (var reader = new StreamReader(response.GetResponseStream()))
        {
          Assert.Equal(HttpStatusCode.Created, response.StatusCode);
          Assert.Equal("yes", response.Headers["X-Test"]);
          Assert.Equal("{\"items\":[{\"f\":\"1\",\"m\":\"POST\",\"q\":\"ann\"}]}", reader.ReadToEnd().Trim());
        }
      });
    }

    [Fact]
    public void TheLogItemOfAWebRequestKeepsTheLastMessageOfEachLevel()
    {
      WithSite(new[] {
        "log.rsd", "<mirorel:set item=\"_log\" attr=\"Info\" value=\"hello from [name]\"/>\n<mirorel:set item=\"_log\" attr=\"debug\" value=\"dropped\"/>\n" +
          "<mirorel:set attr=\"info\" value=\"[_log.info]\"/>\n<mirorel:set attr=\"error\" value=\"[_log.error]\"/>\n<mirorel:push/>\n" }, site =>
      {
        // Levels are named in any case; an unknown level is not kept.
        Assert.Equal("{\"items\":[{\"error\":\"\",\"info\":\"hello from ann\"}]}", Body((HttpWebRequest)WebRequest.Create(site + "/log.rsd?@json&name=ann")));
      });
    }

    [Fact]
    public void KeyContainerProviderTypeComesFromTheNameOrItsTypeSuffix()
    {
      string name = "microsoft enhanced rsa and aes cryptographic provider";
      Assert.Equal(24u, Ciphers.CryptoKeyContainer.GetProviderType(ref name));
      // A ":N" suffix gives the type and is taken off the name; one that does not parse stays, and the name falls to type 1.
      name = "Microsoft Base DSS Cryptographic Provider:13";
      Assert.Equal(13u, Ciphers.CryptoKeyContainer.GetProviderType(ref name));
      Assert.Equal("Microsoft Base DSS Cryptographic Provider", name);
      name = "Microsoft Base DSS Cryptographic Provider:x";
      Assert.Equal(1u, Ciphers.CryptoKeyContainer.GetProviderType(ref name));
      Assert.Equal("Microsoft Base DSS Cryptographic Provider:x", name);
      // A colon in first place is no suffix.
      name = ":24";
      Assert.Equal(1u, Ciphers.CryptoKeyContainer.GetProviderType(ref name));
      Assert.Equal(":24", name);
    }

    /// <summary>Serves one GET on a free local port, answering body where the Authorization header starts with authPrefix
    /// (403 otherwise), and gives the request's path.</summary>
    static string ServeOnce(string authPrefix, string body, System.Func<int, (int code, string output, string error)> run, out (int code, string output, string error) result)
    {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      int port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      var listener = new HttpListener();
      listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      listener.Start();
      string path = null;
      var serve = System.Threading.Tasks.Task.Run(() =>
      {
        var c = listener.GetContext();
        path = c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath;
        string auth = c.Request.Headers["Authorization"] ?? "";
        byte[] data = System.Text.Encoding.UTF8.GetBytes(body);
        c.Response.StatusCode = auth.StartsWith(authPrefix) ? 200 : 403;
        c.Response.OutputStream.Write(data, 0, data.Length);
        c.Response.Close();
      });
      try { result = run(port); serve.Wait(5000); }
      finally { listener.Close(); }
      return path;
    }

    [Fact]
    public void FileReadTakesAnS3UrlToTheS3FileServiceWhichSignsItsRequest()
    {
      (int code, string output, string error) r;
      string path = ServeOnce("AWS AK:", "hello from s3", port => Melmetro.Run("fileRead", "-file", "s3://127.0.0.1:" + port + "/bucket/a.txt?AccessKey=AK&SecretKey=SK", "-@json"), out r);
      Assert.Equal("GET /bucket/a.txt", path);
      Assert.Equal(0, r.code);
      Assert.Contains("\"file:data\":\"hello from s3\"", r.output);
      // The keys come from the query string; without them nothing is sent.
      r = Melmetro.Run("fileRead", "-file", "s3://127.0.0.1:1/bucket/a.txt?AccessKey=AK");
      Assert.Equal(1, r.code);
      Assert.Contains("The AWS SecretKey is required on the query string", r.error);
    }

    [Fact]
    public void AnS3RequestThatGetsNoAnswerReportsTheNetworkError()
    {
      var r = Melmetro.Run("fileRead", "-file", "s3://127.0.0.1:1/bucket/a.txt?AccessKey=AK&SecretKey=SK");
      Assert.Equal(1, r.code);
      Assert.Contains("Connection refused", r.error);
    }

    [Fact]
    public void FileReadTakesAnMscsUrlToTheAzureFileServiceWhichSignsItsRequest()
    {
      (int code, string output, string error) r;
      string path = ServeOnce("SharedKey acct:", "azure blob", port => Melmetro.Run("fileRead", "-file", "mscs://127.0.0.1:" + port + "/acct/cont/b.txt?SharedKey=a2V5a2V5", "-@json"), out r);
      Assert.Equal("GET /acct/cont/b.txt", path);
      Assert.Equal(0, r.code);
      Assert.Contains("\"file:data\":\"azure blob\"", r.output);
    }

    /// <summary>A local stand-in for the s3 and mscs storage services: checks each request's Authorization by the service's
    /// published rule (S3 REST authentication, signature version 2; Azure Shared Key as signed without x-ms-version: method,
    /// Content-MD5, Content-Type, Date (empty beside x-amz-date/x-ms-date), the sorted x-amz-/x-ms- headers, then the
    /// resource: the path for s3, "/account" and the path, account twice, for path-style mscs, with ?comp=), keeps what is
    /// PUT, serves it and lists it.</summary>
    sealed class StorageListener : System.IDisposable
    {
      public readonly int Port;
      public readonly System.Collections.Generic.Dictionary<string, string> Objects = new System.Collections.Generic.Dictionary<string, string>();
      public readonly System.Collections.Generic.List<string> Refused = new System.Collections.Generic.List<string>();
      public readonly System.Collections.Generic.List<string> Acls = new System.Collections.Generic.List<string>();
      readonly HttpListener listener = new HttpListener();

      public StorageListener()
      {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        listener.Start();
        System.Threading.Tasks.Task.Run(() =>
        {
          while (true)
          {
            HttpListenerContext c;
            try { c = listener.GetContext(); } catch (System.Exception) { return; }
            Answer(c);
          }
        });
      }

      static string Expected(HttpListenerRequest r)
      {
        string path = r.RawUrl.Split('?')[0];
        bool s3 = (r.Headers["Authorization"] ?? "").StartsWith("AWS ");
        string prefix = s3 ? "x-amz-" : "x-ms-";
        var names = new System.Collections.Generic.List<string>();
        foreach (string name in r.Headers.AllKeys)
          if (name.ToLowerInvariant().StartsWith(prefix)) names.Add(name.ToLowerInvariant());
        names.Sort(System.StringComparer.Ordinal);
        string sts = r.HttpMethod + "\n" + r.Headers["Content-MD5"] + "\n" + r.ContentType + "\n" + (r.Headers[prefix + "date"] != null ? "" : r.Headers["Date"]) + "\n";
        foreach (string name in names) sts += name + ":" + r.Headers[name].Trim() + "\n";
        string account = path.Split('/')[1];
        System.Security.Cryptography.HMAC mac = s3 ? (System.Security.Cryptography.HMAC)new System.Security.Cryptography.HMACSHA1(System.Text.Encoding.UTF8.GetBytes("SK"))
          : new System.Security.Cryptography.HMACSHA256(System.Convert.FromBase64String("a2V5a2V5"));
        sts += s3 ? path : "/" + account + path + (r.QueryString["comp"] != null ? "?comp=" + r.QueryString["comp"] : "");
        return (s3 ? "AWS AK:" : "SharedKey " + account + ":") + System.Convert.ToBase64String(mac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(sts)));
      }

      void Answer(HttpListenerContext c)
      {
        var r = c.Request;
        string path = r.RawUrl.Split('?')[0], body = null;
        c.Response.StatusCode = 200;
        lock (Objects)
        {
          if (r.Headers["x-amz-acl"] != null) Acls.Add(r.HttpMethod + " " + path + " " + r.Headers["x-amz-acl"]);
          if (r.Headers["Authorization"] != Expected(r))
          {
            Refused.Add(r.HttpMethod + " " + r.RawUrl);
            c.Response.StatusCode = 403;
            body = "<Error><Code>SignatureDoesNotMatch</Code><Message>refused</Message></Error>";
          }
          else if (r.HttpMethod == "PUT")
          {
            string data = new StreamReader(r.InputStream).ReadToEnd();
            // a bucket (PUT /bucket/) or container (x-ms-prop-publicaccess) is made, not kept
            if (!path.EndsWith("/") && r.Headers["x-ms-prop-publicaccess"] == null) Objects[path] = data;
          }
          else if (r.HttpMethod == "DELETE") Objects.Remove(path);
          else if (path.EndsWith("/") || r.QueryString["comp"] == "list")
          {
            // an s3 bucket listing (GET /bucket/) or an Azure container listing (GET /acct/cont?comp=list)
            string folder = path.TrimEnd('/') + "/", items = "";
            foreach (var o in Objects)
              if (o.Key.StartsWith(folder))
                items += string.Format(path.EndsWith("/") ? "<Contents><Key>{0}</Key><Size>{1}</Size></Contents>" : "<Blob><Name>{0}</Name><Size>{1}</Size></Blob>", o.Key.Substring(folder.Length), o.Value.Length);
            body = path.EndsWith("/") ? "<ListBucketResult xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">" + items + "</ListBucketResult>" : "<EnumerationResults><Blobs>" + items + "</Blobs></EnumerationResults>";
          }
          else if (!Objects.TryGetValue(path, out body))
          {
            c.Response.StatusCode = 404;
            body = "<Error><Code>NotFound</Code><Message>no such key</Message></Error>";
          }
        }
        if (body != null && r.HttpMethod != "HEAD")
        {
          byte[] data = System.Text.Encoding.UTF8.GetBytes(body);
          c.Response.OutputStream.Write(data, 0, data.Length);
        }
        c.Response.Close();
      }

      public void Dispose() { listener.Close(); }
    }

    [Theory]
    [InlineData("s3://127.0.0.1:{0}/bucket/", "?AccessKey=AK&SecretKey=SK", "/bucket/")]
    [InlineData("mscs://127.0.0.1:{0}/acct/cont/", "?SharedKey=a2V5a2V5", "/acct/cont/")]
    public void EachFileOperationRunsOnTheStorageServiceWhoseListenerChecksEachSignature(string folder, string keys, string path)
    {
      using (var storage = new StorageListener())
      {
        string url = string.Format(folder, storage.Port);
        // fileCreate sends the object itself, not only the bucket or container
        Assert.Equal(0, Melmetro.Run("fileCreate", "-file", url + "a.txt" + keys, "-data", "hello").code);
        Assert.Equal("hello", storage.Objects[path + "a.txt"]);
        Assert.Equal(0, Melmetro.Run("fileCopy", "-source", url + "a.txt" + keys, "-destination", url + "sub/b.txt" + keys).code);
        Assert.Equal(0, Melmetro.Run("fileMove", "-source", url + "sub/b.txt" + keys, "-destination", url + "c.txt" + keys).code);
        Assert.Equal(0, Melmetro.Run("fileDelete", "-file", url + "a.txt" + keys).code);
        Assert.Equal(new[] { path + "c.txt" }, storage.Objects.Keys);
        Assert.Contains("\"file:data\":\"hello\"", Melmetro.Run("fileRead", "-file", url + "c.txt" + keys, "-@json").output);
        Assert.Contains("\"file:name\":\"c.txt\"", Melmetro.Run("fileListDir", "-path", url + keys, "-@json").output);
        Assert.Empty(storage.Refused);
      }
    }

    [Fact]
    public void S3UploadsAndDeletesOfOneRunEachGiveBackTheirConnection()
    {
      using (var storage = new StorageListener())
      {
        string url = "s3://127.0.0.1:" + storage.Port + "/bucket/{0}.txt?AccessKey=AK&SecretKey=SK";
        var service = new Ciphers.StreamFileService();
        // two connections a host: a third request behind two open answers would wait for its 500 s timeout
        var run = System.Threading.Tasks.Task.Run(() =>
        {
          for (int i = 0; i < 3; i++)
            using (var stream = service.OpenWrite(string.Format(url, i), "", false)) stream.WriteByte((byte)'x');
          for (int i = 0; i < 3; i++) service.Delete(string.Format(url, i));
        });
        Assert.True(run.Wait(60000));
        Assert.Empty(storage.Objects);
        Assert.Empty(storage.Refused);
      }
    }

    [Fact]
    public void AzureLookupsAndDeletesOfOneRunEachGiveBackTheirConnection()
    {
      using (var storage = new StorageListener())
      {
        string url = "mscs://127.0.0.1:" + storage.Port + "/acct/cont/{0}.txt?SharedKey=a2V5a2V5";
        var service = new Ciphers.AzureFileService();
        for (int i = 0; i < 3; i++) storage.Objects["/acct/cont/" + i + ".txt"] = "x";
        // two connections a host: a third request behind two open answers would wait for its 500 s timeout
        var run = System.Threading.Tasks.Task.Run(() =>
        {
          for (int i = 0; i < 3; i++)
          {
            service.GetLastModified(string.Format(url, i));
            service.Delete(string.Format(url, i));
          }
        });
        Assert.True(run.Wait(60000));
        Assert.Empty(storage.Objects);
        Assert.Empty(storage.Refused);
      }
    }

    [Fact]
    public void S3FileCreateMakesItsBucketWithoutOpeningItToEveryone()
    {
      using (var storage = new StorageListener())
      {
        Assert.Equal(0, Melmetro.Run("fileCreate", "-file", "s3://127.0.0.1:" + storage.Port + "/bucket/a.txt?AccessKey=AK&SecretKey=SK", "-data", "hello").code);
        Assert.Equal("hello", storage.Objects["/bucket/a.txt"]);
        // the bucket PUT carries no public-read ACL
        Assert.Empty(storage.Acls);
        Assert.Empty(storage.Refused);
      }
    }

    [Fact]
    public void AnS3sUrlIsNeverSentAsPlainHttp()
    {
      using (var storage = new StorageListener())
      {
        var r = Melmetro.Run("fileCreate", "-file", "s3s://127.0.0.1:" + storage.Port + "/bucket/a.txt?AccessKey=AK&SecretKey=SK", "-data", "secret");
        Assert.Equal(1, r.code);
        Assert.Empty(storage.Objects);
      }
    }

    [Fact]
    public void AnMscssUrlIsNeverSentAsPlainHttp()
    {
      using (var storage = new StorageListener())
      {
        var r = Melmetro.Run("fileCreate", "-file", "mscss://127.0.0.1:" + storage.Port + "/acct/cont/a.txt?SharedKey=a2V5a2V5", "-data", "secret");
        Assert.Equal(1, r.code);
        Assert.Empty(storage.Objects);
      }
    }

    [Fact]
    public void TemplatePanelOnAPageRendersItsTemplateForEachItemTheFeedPushes()
    {
      string dir = Path.Combine(Path.GetTempPath(), "p005panel" + Process.GetCurrentProcess().Id);
      Directory.CreateDirectory(dir);
      File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
      File.WriteAllText(Path.Combine(dir, "b.log"), "b");
      string panel = "<m:MIRORELTemplatePanel id=\"panel\" runat=\"server\" Feed=\"fileListDir\" ReadRequestParams=\"true\" InputArgs=\"{0}\">" +
        "<ItemTemplate>[<%# ((MelmeTro.MIRORELDataItem)Container)[\"file:name\"] %>]</ItemTemplate><EmptyTemplate>none</EmptyTemplate></m:MIRORELTemplatePanel>";
      string page = "<%@ Page Language=\"C#\" %>\n<%@ Register TagPrefix=\"m\" Namespace=\"MelmeTro\" Assembly=\"melmetro\" %>\n" +
        "<script runat=\"server\">void Page_Load(object sender, System.EventArgs e) { panel.DataBind(); }</script>\n";
      try
      {
        WithSite(new[] { "txt.aspx", page + string.Format(panel, "mask=*.txt"), "none.aspx", page + string.Format(panel, "mask=*.none") }, site =>
        {
          // The path comes from the request, the mask from the panel's InputArgs.
          Assert.Equal("<span id=\"panel\">[a.txt]</span>", Body((HttpWebRequest)WebRequest.Create(site + "/txt.aspx?path=" + System.Uri.EscapeDataString(dir))));
          Assert.Equal("<span id=\"panel\">none</span>", Body((HttpWebRequest)WebRequest.Create(site + "/none.aspx?path=" + System.Uri.EscapeDataString(dir))));
        });
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }

    [Fact]
    public void TemplatePanelKeepsItsEmptyTemplateOnPostBack()
    {
      string dir = Path.Combine(Path.GetTempPath(), "p005panele" + Process.GetCurrentProcess().Id);
      Directory.CreateDirectory(dir);
      string page = "<%@ Page Language=\"C#\" %>\n<%@ Register TagPrefix=\"m\" Namespace=\"MelmeTro\" Assembly=\"melmetro\" %>\n" +
        "<script runat=\"server\">void Page_Load(object sender, System.EventArgs e) { if (!IsPostBack) panel.DataBind(); }</script>\n" +
        "<form id=\"f\" runat=\"server\"><m:MIRORELTemplatePanel id=\"panel\" runat=\"server\" Feed=\"fileListDir\" ReadRequestParams=\"true\">" +
        "<ItemTemplate>[<%# ((MelmeTro.MIRORELDataItem)Container)[\"file:name\"] %>]</ItemTemplate><EmptyTemplate>none</EmptyTemplate></m:MIRORELTemplatePanel></form>";
      try
      {
        WithSite(new[] { "empty.aspx", page }, site =>
        {
          string url = site + "/empty.aspx?path=" + System.Uri.EscapeDataString(dir);
          string first = Body((HttpWebRequest)WebRequest.Create(url));
          Assert.Contains("<span id=\"panel\">none</span>", first);
          // The postback carries the page's view state back, and the panel is not bound again.
          string form = "";
          foreach (System.Text.RegularExpressions.Match field in System.Text.RegularExpressions.Regex.Matches(first, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form += (form == "" ? "" : "&") + field.Groups[1].Value + "=" + System.Uri.EscapeDataString(System.Net.WebUtility.HtmlDecode(field.Groups[2].Value));
          var post = (HttpWebRequest)WebRequest.Create(url);
          post.Method = "POST";
          post.ContentType = "application/x-www-form-urlencoded";
          byte[] body = System.Text.Encoding.ASCII.GetBytes(form);
          using (Stream request = post.GetRequestStream())
            request.Write(body, 0, body.Length);
          Assert.Contains("<span id=\"panel\">none</span>", Body(post));
        });
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }

    [Fact]
    public void ScriptPanelOnAPageRunsItsScriptAroundTheFeedAndShowsAFailureInline()
    {
      string dir = Path.Combine(Path.GetTempPath(), "p005panel" + Process.GetCurrentProcess().Id);
      Directory.CreateDirectory(dir);
      File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
      File.WriteAllText(Path.Combine(dir, "b.log"), "b");
      string head = "<%@ Page Language=\"C#\" %>\n<%@ Register TagPrefix=\"m\" Namespace=\"MelmeTro\" Assembly=\"melmetro\" %>\n";
      try
      {
        WithSite(new[] {
          "list.aspx", head + "<m:MIRORELPanel id=\"p\" runat=\"server\" Feed=\"fileListDir\">([file:name])</m:MIRORELPanel>",
          "fail.aspx", head + "<m:MIRORELPanel id=\"p\" runat=\"server\"><mirorel:call op=\"nosuchOp\"/></m:MIRORELPanel>" }, site =>
        {
          // The request's query gives the inputs; the panel's text is written once for each item.
          Assert.Equal("(a.txt)", Body((HttpWebRequest)WebRequest.Create(site + "/list.aspx?mask=*.txt&path=" + System.Uri.EscapeDataString(dir))));
          Assert.Equal("<p><font color=red>The operation &#39;nosuchOp&#39; could not be found.</font></p>", Body((HttpWebRequest)WebRequest.Create(site + "/fail.aspx")));
        });
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }
    [Fact]
    public void ScriptPanelRendersItsOtherControlsForEachItem()
    {
      string dir = Path.Combine(Path.GetTempPath(), "p005panelc" + Process.GetCurrentProcess().Id);
      Directory.CreateDirectory(dir);
      File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
      string head = "<%@ Page Language=\"C#\" %>\n<%@ Register TagPrefix=\"m\" Namespace=\"MelmeTro\" Assembly=\"melmetro\" %>\n";
      try
      {
        WithSite(new[] {
          "list.aspx", head + "<m:MIRORELPanel id=\"p\" runat=\"server\" Feed=\"fileListDir\">([file:name])<asp:Literal runat=\"server\" Text=\"!\"/></m:MIRORELPanel>" }, site =>
        {
          Assert.Equal("(a.txt)!", Body((HttpWebRequest)WebRequest.Create(site + "/list.aspx?path=" + System.Uri.EscapeDataString(dir))));
        });
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }
    [Fact]
    public void ScriptPanelRunsTheFeedOfAPanelNestedInIt()
    {
      string dir = Path.Combine(Path.GetTempPath(), "p005paneln" + Process.GetCurrentProcess().Id);
      Directory.CreateDirectory(dir);
      File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
      string head = "<%@ Page Language=\"C#\" %>\n<%@ Register TagPrefix=\"m\" Namespace=\"MelmeTro\" Assembly=\"melmetro\" %>\n";
      try
      {
        WithSite(new[] {
          "nested.aspx", head + "<m:MIRORELPanel id=\"p\" runat=\"server\"><m:MIRORELPanel id=\"c\" runat=\"server\" Feed=\"fileListDir\">([file:name])</m:MIRORELPanel></m:MIRORELPanel>" }, site =>
        {
          Assert.Equal("(a.txt)", Body((HttpWebRequest)WebRequest.Create(site + "/nested.aspx?path=" + System.Uri.EscapeDataString(dir))));
        });
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }
    [Fact]
    public void ScriptPanelLinkButtonPostsBackThroughItsHref()
    {
      string head = "<%@ Page Language=\"C#\" %>\n<%@ Register TagPrefix=\"m\" Namespace=\"MelmeTro\" Assembly=\"melmetro\" %>\n";
      WithSite(new[] {
        "link.aspx", head + "<form id=\"f\" runat=\"server\"><m:MIRORELPanel id=\"p\" runat=\"server\"><asp:LinkButton id=\"b\" runat=\"server\" CommandName=\"go\" Text=\"Go\"/></m:MIRORELPanel></form>" }, site =>
      {
        Assert.Contains("href=\"javascript:__doPostBack('p','go::')\">Go</a>", Body((HttpWebRequest)WebRequest.Create(site + "/link.aspx")));
      });
    }
    private static (int code, string output, string error) ReadItem(string ext, string text, params string[] args)
    {
      string file = Path.Combine(Path.GetTempPath(), "p005item" + Process.GetCurrentProcess().Id + ext);
      File.WriteAllText(file, text);
      try
      {
        var all = new System.Collections.Generic.List<string> { "mirorelReadItem", "-file", file };
        all.AddRange(args);
        all.Add("-@json");
        return Melmetro.Run(all.ToArray());
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void ReadItemReadsAnXmlItemWithItsElementAttributes()
    {
      var r = ReadItem(".xml", "<item><title>A &amp; B caf\u00e9</title><link href=\"http://x/1\">x</link></item>");
      Assert.Equal(0, r.code);
      // The file is read as UTF-8.
      Assert.Contains("\"mirorel:title\":\"A & B caf\u00e9\"", r.output);
      Assert.Contains("\"mirorel:link_href\":\"http://x/1\"", r.output);
      // Text between two elements, after a closing tag, is passed over.
      r = ReadItem(".xml", "<item><title>A</title> and <link>x</link></item>");
      Assert.Equal(0, r.code);
      Assert.Contains("\"mirorel:title\":\"A\"", r.output);
      Assert.Contains("\"mirorel:link\":\"x\"", r.output);
    }

    [Fact]
    public void ReadItemKeepsJsonNumbersAndLiteralsWhole()
    {
      // Only strings come quoted: a number, true or null is not cut at both ends.
      var r = ReadItem(".json", "{\"a\":\"x\\\"y\",\"n\":7,\"k\":2.5,\"b\":true,\"m\":null}", "-format", "JSON");
      Assert.Equal(0, r.code);
      Assert.Contains("{\"mirorel:a\":\"x\\\"y\",\"mirorel:b\":\"true\",\"mirorel:k\":\"2.5\",\"mirorel:m\":\"null\",\"mirorel:n\":\"7\"}", r.output);
    }

    [Fact]
    public void ReadItemReadsEachVCardAndCardPropertyOnlyDropsCustomProperties()
    {
      string cards = "BEGIN:VCARD\r\nVERSION:4.0\r\nFN:Ann Lee\r\nN:Lee;Ann;;;\r\nTEL;VALUE=uri;TYPE=work:tel:+1-555-0100\r\nX-PET:cat\r\nEND:VCARD\r\n"
        + "BEGIN:VCARD\r\nVERSION:4.0\r\nFN:Bo\r\nX-PET:dog\r\nEND:VCARD\r\n";
      var all = ReadItem(".vcf", cards, "-format", "VCARD");
      Assert.Equal(0, all.code);
      Assert.Contains("\"mirorel:familyname\":\"Lee\"", all.output);
      Assert.Contains("\"mirorel:tel\":\"+1-555-0100\"", all.output);
      Assert.Contains("\"mirorel:tel_type\":\"work\"", all.output);
      Assert.Contains("\"mirorel:x-pet\":\"dog\"", all.output);
      var known = ReadItem(".vcf", cards, "-format", "VCARD", "-cardpropertyonly", "true");
      Assert.Equal(0, known.code);
      Assert.Contains("\"mirorel:fn\":\"Bo\"", known.output);
      Assert.DoesNotContain("x-pet", known.output);
    }

    [Fact]
    public void ReadItemKeepsTheGeoCoordinatesOfAVCard()
    {
      var r = ReadItem(".vcf", "BEGIN:VCARD\r\nVERSION:4.0\r\nFN:Ann\r\nGEO:geo:37.38,-122.08\r\nEND:VCARD\r\n", "-format", "VCARD");
      Assert.Equal(0, r.code);
      Assert.Contains("\"mirorel:geo\":\"37.38,-122.08\"", r.output);
    }

    [Fact]
    public void ReadItemRefusesAMissingFile()
    {
      var missing = Melmetro.Run("mirorelReadItem", "-file", "/nonexistent/p005.xml");
      Assert.Equal(1, missing.code);
      Assert.Contains("Unable to find the file specified.", missing.output + missing.error);
    }
    [Fact]
    public void FeedGetReadsALocalFeedFile()
    {
      string file = Path.Combine(Path.GetTempPath(), "p005feed" + Process.GetCurrentProcess().Id + ".rss");
      File.WriteAllText(file, "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>T</title>"
        + "<item><title>one</title><link>http://x/1</link></item><item><title>two</title><link>http://x/2</link></item></channel></rss>");
      try
      {
        var r = Melmetro.Run("feedSort", "-feed", "file://" + file, "-sort", "-rss:title", "-@json");
        Assert.Equal(0, r.code);
        Assert.Equal("{\"items\":[{\"rss:link\":\"http://x/2\",\"rss:title\":\"two\"},\n{\"rss:link\":\"http://x/1\",\"rss:title\":\"one\"}]}", r.output.Trim());
      }
      finally
      {
        File.Delete(file);
      }
    }
    [Fact]
    public void WriteItemWritesTheItemThatReadItemReadsBackAndKeepsAFileWithoutOverwrite()
    {
      string file = Path.Combine(Path.GetTempPath(), "p005write" + Process.GetCurrentProcess().Id + ".json");
      File.Delete(file);
      try
      {
        var w = Melmetro.Run("mirorelWriteItem", "-file", file, "-format", "JSON", "-prefix", "rss", "-rss:title", "caf\u00e9", "-rss:link", "http://x/1");
        Assert.Equal(0, w.code);
        Assert.Equal("{\"rss:title\":\"caf\u00e9\",\"rss:link\":\"http://x/1\"}", File.ReadAllText(file));
        var r = Melmetro.Run("mirorelReadItem", "-file", file, "-format", "JSON", "-@json");
        Assert.Contains("\"rss:title\":\"caf\u00e9\"", r.output);
        var again = Melmetro.Run("mirorelWriteItem", "-file", file, "-overwrite", "false", "-rss:title", "x");
        Assert.Equal(1, again.code);
        Assert.Contains("File exists and overwrite is set to false.", again.output + again.error);
      }
      finally
      {
        File.Delete(file);
      }
    }
    // fox.zip, made by p7zip 16.02 (`7z a -m0=PPMd fox.zip fox.txt`): one entry, method 98 (PPMd variant I: order 8, 1 MB), 805 bytes.
    private const string PpmdZip =
        "UEsDBD8AAABiALQUjl0fKUIkJQMAAL5SAAAHAAAAZm94LnR4dAcAa/txnEwkqU/EY6KDRIPagCb2C2vgTrVHQ1180cgDfbDL2tD+"
      + "S2Az+5lnhyzUeBLfey/iQxCXuhv5gwCugPJ9s5iPO0IWEsp5U6SVZjB2ZKPZkTQA8A2bQFiz6mRbU6O86vn64tVuRTWwq7N5Cbtb"
      + "h56tThZRMFrv7ptHoDwuQthUT/TKroLv1AJMIC32ojBiIq1552+NZtggfroccHSHiO66azLh5SQJhRZvt8gxbV3aD5egriRQRs+H"
      + "AYHWw/O+y3+88ckspB32udne+aQEYv0FNFMip/6O/0Sky5McAN3DpsS8bLhKM9RupRqoyIqY6UwTwxdMX5qe/INzZazkMBtOMlD7"
      + "xxZY8+irUXMLnbrljfeblWMeeGbcwq6XWGIs+W+JMuwJgCcSOQ5opimGjGPunddhm15/lY+tERO2nYW2XUFUAoqnLOtRAO8wge6w"
      + "0z+HffvTRisTjLXSRGwfX41wEQiujLstRY6O6s0l76z7Pnn5y16QaAFkUbpAk61HK5IREyXk9eKF6p1EPfutSs/o/r61HpiJGuzz"
      + "GEQJRUBtjDDFggFg1V/I+z/VduZD27YtJ6b24DXzCzDRLW9eYtNgPTU1fyqb6wrrhtOeA7ELPNusD1HBC1+hTmR+RF0y2l7Slxdd"
      + "VBK712HKtvhepQpCPk14nbj1eN9blz3LmUonLW6fjTcdV4rqLDG5h+vxQ7ZM/Sr85eVIrJ0PWiIkfwynW4Bq/NYqtsdtZexjOSIk"
      + "VoJnkDNWrWFrCXxdkSR7cAXvGyptgxHDv0+TnzwTPNV8re9vfmwgKKYFZX7pvAvJwdrLb9YNWIfgcpjswZm0BDPVuIWAxgsuVnaV"
      + "tvUnPZmZ8OZBrIKEiS+g7DUW4LrkR1+3muwn+1BJSP/575h6u6USkeiaYUwyrIUs8yfPmoNjplZwDjYIEklZaaBDYFRrqvMlSn5v"
      + "s43YsoLTOhSkiplx7w7d9hn3Y7hCqnzdxyWZ0C2KWOsdTPw4vmqUkn/WDnQPAeWYHGIjIQje4rXA9s1cYCC958RQnqytjcdtJW2G"
      + "EfEV1d3UZkQ4vmCBNrae+ABQSwECPwM/AAAAYgC0FI5dHylCJCUDAAC+UgAABwAkAAAAAAAAACCApIEAAAAAZm94LnR4dAoAIAAA"
      + "AAAAAQAYAOaF8BV0i90BAAAAAAAAAAAAAAAAAAAAAFBLBQYAAAAAAQABAFkAAABKAwAAAAA=";

    private static string FoxText()
    {
      var text = new System.Text.StringBuilder();
      for (int i = 0; i < 400; i++)
      {
        text.Append("line " + i + ": the quick brown fox jumps over " + (i * 7 % 13) + " lazy dogs\n");
      }
      return text.ToString();
    }

    [Fact]
    public void TheZipComponentExtractsAnEntryThat7zCompressedWithPpmd()
    {
      string folder = Path.Combine(Path.GetTempPath(), "melmetro-ppmd-" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        string archive = Path.Combine(folder, "fox.zip");
        File.WriteAllBytes(archive, System.Convert.FromBase64String(PpmdZip));
        var zip = new Asn1Codec.ZipArchiveWriter(null, new object());
        zip.SetArchivePath(archive);
        zip.SetBasePath(Path.Combine(folder, "out"));
        zip.Extract();
        Assert.Equal(FoxText(), File.ReadAllText(Path.Combine(folder, "out", "fox.txt")));
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void TheZipComponentCompressesWithPpmdTheBytes7zMakes()
    {
      byte[] made = System.Convert.FromBase64String(PpmdZip);
      int start = 30 + System.BitConverter.ToUInt16(made, 26) + System.BitConverter.ToUInt16(made, 28);
      string folder = Path.Combine(Path.GetTempPath(), "melmetro-ppmd-" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        string text = Path.Combine(folder, "fox.txt");
        File.WriteAllText(text, FoxText());
        string archive = Path.Combine(folder, "fox.zip");
        var zip = new Asn1Codec.ZipArchiveWriter(null, new object());
        zip.SetArchivePath(archive);
        // method 1 is PPMd; 7z's settings: model order 8, 1 MB
        zip.SetCompressionMethod(1);
        zip.SetMaximumModelOrder(8);
        zip.SetPollInterval(1);
        zip.SetRecordFile(text);
        zip.Validate();
        byte[] written = File.ReadAllBytes(archive);
        Assert.Equal(98, System.BitConverter.ToUInt16(written, 8));
        int packed = System.BitConverter.ToInt32(written, 18);
        Assert.Equal(System.BitConverter.ToInt32(made, 18), packed);
        int at = 30 + System.BitConverter.ToUInt16(written, 26) + System.BitConverter.ToUInt16(written, 28);
        Assert.Equal(new System.ArraySegment<byte>(made, start, packed), new System.ArraySegment<byte>(written, at, packed));
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void TheZipComponentRefusesAFolderEntryThatLeadsOutOfTheExtractionFolder()
    {
      // one folder entry, "../outside/" (made by Python's zipfile)
      const string OutsideZip = "UEsDBBQAAAAAAAAAIVAAAAAAAAAAAAAAAAALAAAALi4vb3V0c2lkZS9QSwECFAMUAAAAAAAAACFQAAAAAAAAAAAAAAAACwAAAAAAAAAAABAAAAAAAAAALi4vb3V0c2lkZS9QSwUGAAAAAAEAAQA5AAAAKQAAAAAA";
      string folder = Path.Combine(Path.GetTempPath(), "melmetro-zip-" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        string archive = Path.Combine(folder, "outside.zip");
        File.WriteAllBytes(archive, System.Convert.FromBase64String(OutsideZip));
        var zip = new Asn1Codec.ZipArchiveWriter(null, new object());
        zip.SetArchivePath(archive);
        zip.SetBasePath(Path.Combine(folder, "out"));
        var error = Assert.Throws<Asn1Codec.OpmlException>(() => zip.Extract());
        Assert.Equal(113, error.GetCode());
        Assert.Contains("lies outside the extraction folder", error.Message);
        Assert.False(Directory.Exists(Path.Combine(folder, "outside")));
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void TheZipComponentDeflatesAFileAndExtractsItAgain()
    {
      string folder = Path.Combine(Path.GetTempPath(), "melmetro-zip-" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        string text = Path.Combine(folder, "fox.txt");
        File.WriteAllText(text, FoxText());
        string archive = Path.Combine(folder, "fox.zip");
        var zip = new Asn1Codec.ZipArchiveWriter(null, new object());
        zip.SetArchivePath(archive);
        zip.SetRecordFile(text);
        zip.Validate();
        byte[] written = File.ReadAllBytes(archive);
        Assert.Equal(8, System.BitConverter.ToUInt16(written, 8));
        Assert.True(System.BitConverter.ToInt32(written, 18) < FoxText().Length / 4);
        var again = new Asn1Codec.ZipArchiveWriter(null, new object());
        again.SetArchivePath(archive);
        again.SetBasePath(Path.Combine(folder, "out"));
        again.Extract();
        Assert.Equal(FoxText(), File.ReadAllText(Path.Combine(folder, "out", "fox.txt")));
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void TheZipComponentGivesEachAesEntryItsOwnSalt()
    {
      // two files with the same text, AES-256 with one password: the entries' salts (the first 16 bytes of
      // each entry's data) and encrypted bytes differ, and both files extract again
      string folder = Path.Combine(Path.GetTempPath(), "melmetro-zip-" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        File.WriteAllText(Path.Combine(folder, "a.txt"), FoxText());
        File.WriteAllText(Path.Combine(folder, "b.txt"), FoxText());
        string archive = Path.Combine(folder, "fox.zip");
        var zip = new Asn1Codec.ZipArchiveWriter(null, new object());
        zip.SetArchivePath(archive);
        zip.SetDestination("secret");
        zip.SetVerbosity(3);
        zip.SetRecordFile(Path.Combine(folder, "a.txt") + "|" + Path.Combine(folder, "b.txt"));
        zip.Validate();
        byte[] written = File.ReadAllBytes(archive);
        var data = new System.Collections.Generic.List<string>();
        for (int at = 0; at + 30 < written.Length; at++)
        {
          if (System.BitConverter.ToInt32(written, at) == 0x04034b50)
          {
            Assert.Equal(99, System.BitConverter.ToUInt16(written, at + 8));
            int start = at + 30 + System.BitConverter.ToUInt16(written, at + 26) + System.BitConverter.ToUInt16(written, at + 28);
            data.Add(System.BitConverter.ToString(written, start, 64));
          }
        }
        Assert.Equal(2, data.Count);
        Assert.NotEqual(data[0].Substring(0, 47), data[1].Substring(0, 47));
        Assert.NotEqual(data[0].Substring(54), data[1].Substring(54));
        var again = new Asn1Codec.ZipArchiveWriter(null, new object());
        again.SetArchivePath(archive);
        again.SetDestination("secret");
        again.SetBasePath(Path.Combine(folder, "out"));
        again.Extract();
        Assert.Equal(FoxText(), File.ReadAllText(Path.Combine(folder, "out", "a.txt")));
        Assert.Equal(FoxText(), File.ReadAllText(Path.Combine(folder, "out", "b.txt")));
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void TheZipComponentWritesAnArchiveIntoAFolderThatDoesNotExistYet()
    {
      string folder = Path.Combine(Path.GetTempPath(), "melmetro-zip-" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        string text = Path.Combine(folder, "fox.txt");
        File.WriteAllText(text, FoxText());
        string archive = Path.Combine(folder, "new", "fox.zip");
        var zip = new Asn1Codec.ZipArchiveWriter(null, new object());
        zip.SetArchivePath(archive);
        zip.SetRecordFile(text);
        zip.Validate();
        var again = new Asn1Codec.ZipArchiveWriter(null, new object());
        again.SetArchivePath(archive);
        again.SetBasePath(Path.Combine(folder, "out"));
        again.Extract();
        Assert.Equal(FoxText(), File.ReadAllText(Path.Combine(folder, "out", "fox.txt")));
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void TheZipComponentReportsAPpmdEntryCutShortAsAnErrorNotALoop()
    {
      byte[] whole = System.Convert.FromBase64String(PpmdZip);
      int start = 30 + System.BitConverter.ToUInt16(whole, 26) + System.BitConverter.ToUInt16(whole, 28);
      int packed = System.BitConverter.ToInt32(whole, 18);
      int central = System.BitConverter.ToInt32(whole, whole.Length - 6);
      // the entry loses its last 40 bytes; its packed size and the central directory's offset say so
      var bytes = new System.Collections.Generic.List<byte>(whole);
      bytes.RemoveRange(start + packed - 40, 40);
      byte[] cut = bytes.ToArray();
      System.BitConverter.GetBytes(packed - 40).CopyTo(cut, 18);
      System.BitConverter.GetBytes(packed - 40).CopyTo(cut, central - 40 + 20);
      System.BitConverter.GetBytes(central - 40).CopyTo(cut, cut.Length - 6);
      string folder = Path.Combine(Path.GetTempPath(), "melmetro-ppmd-" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        string archive = Path.Combine(folder, "fox.zip");
        File.WriteAllBytes(archive, cut);
        var zip = new Asn1Codec.ZipArchiveWriter(null, new object());
        zip.SetArchivePath(archive);
        zip.SetBasePath(Path.Combine(folder, "out"));
        var error = Assert.Throws<Asn1Codec.OpmlException>(() => zip.Extract());
        Assert.Contains("PPMd stream ends early.", error.Message);
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }

    [Fact]
    public void SplitWithTrimTrimsTheLastTokenToo()
    {
      Assert.Equal(new[] { "a", "b", "c" }, Ciphers.ByteConverter.SplitString(" a , b , c ", ",", true, false));
    }

    [Fact]
    public void ItemKeepsAValueWhenANameIsAddedAfterARemoval()
    {
      var item = new Ciphers.Item(true);
      item.SetNamedValue("a", "1");
      item.SetNamedValue("b", "2");
      item.SetNamedValue("c", "3");
      var removed = new Ciphers.ObjectList();
      removed.Add("a");
      item.RemoveNames(removed);
      item.SetNamedValue("d", "4");
      Assert.Equal("3", item.GetByName("c"));
      Assert.Equal("4", item.GetByName("d"));
    }
  }
}
