using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The XML writers of Asn1Codec on XmlParser: canonicalization (XmlTransform over the transform pipe
  /// and XmlPrettyWriter), XML signature (XmlSecurityFacade over SignedXmlProcessor) and XML encryption (KeyStoreWrapper3 over XmlEncryptionProcessor),
  /// checked against the framework's SignedXml and EncryptedXml; the WebDAV and CalDAV clients (WebDavResource with its
  /// multistatus parser, CalDavClient) against a local HTTP server that answers like a WebDAV/CalDAV server.
  /// </summary>
  public class XmlSecTests
  {
    [Fact]
    public void TransformWritesCanonicalXml()
    {
      var t = new Asn1Codec.XmlTransform(null, new object());
      var output = new Asn1Codec.ByteBuffer3();
      t.RunTransform("<?xml version=\"1.0\"?>\n<a  z='2' xmlns:p=\"urn:p\" b=\"1\" xmlns=\"urn:x\"><!-- c --><p:c/>x &amp; y</a>", "C14N", "", "", output);
      Assert.Equal("<a xmlns=\"urn:x\" xmlns:p=\"urn:p\" b=\"1\" z=\"2\"><p:c></p:c>x &amp; y</a>", output.o());
    }

    [Theory]
    [InlineData("http://www.w3.org/2000/09/xmldsig#enveloped-signature", "ENVELOPED")]
    [InlineData("http://www.w3.org/2000/09/xmldsig#base64", "BASE64")]
    [InlineData("http://www.w3.org/TR/2001/REC-xml-c14n-20010315", "C14N")]
    [InlineData("http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments", "C14N_COMMENTS")]
    [InlineData("http://www.w3.org/2006/12/xml-c14n11#WithComments", "C14N11_COMMENTS")]
    public void TransformUriIsMappedToItsName(string uri, string name)
    {
      var mapper = new Asn1Codec.XmlTransform(null, new object());
      var name1 = new Asn1Codec.ByteBuffer3();
      var name2 = new Asn1Codec.ByteBuffer3();
      mapper.MapCanonicalUriToName(uri, name1);
      mapper.MapCanonicalUriToShortName(uri, name2);   // the canonicalization methods only
      Assert.Equal(name, name1.o());
      Assert.Equal(name.StartsWith("C14N") ? name : "", name2.o());
    }

    [Fact]
    public void Sha1MaskGenerationHashIsWrittenAsMgf1Sha1()
    {
      var uri = new Asn1Codec.ByteBuffer3();
      Asn1Codec.XmlAlgorithmMapper.MapDigestNameToMgf1Uri("SHA1", uri);
      Assert.Equal("http://www.w3.org/2009/xmlenc11#mgf1sha1", uri.o());
    }

    const string Doc = "<doc id=\"d\"><item n=\"1\">one</item><item n=\"2\"/></doc>";

    [Fact]
    public void XmlSecurityFacadeSignsEnvelopedRsaSha256ThatSignedXmlVerifies()
    {
      var key = new System.Security.Cryptography.RSACryptoServiceProvider(2048);
      var signer = new Asn1Codec.XmlSecurityFacade();
      signer.SetBaseStoreValue(Doc);                               // the input XML
      signer.AddIdTransform(17, key.ToXmlString(true), "", "*");  // the signing key (XML key store)
      signer.SetReportText("RSA-SHA256");                          // the signature method
      signer.Flush();                                              // signs

      var xml = new System.Xml.XmlDocument { PreserveWhitespace = true };
      xml.LoadXml(signer.GetBaseStoreLabel());
      var signed = new System.Security.Cryptography.Xml.SignedXml(xml);
      signed.LoadXml((System.Xml.XmlElement)xml.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0]);
      Assert.Equal("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256", signed.SignatureMethod);
      Assert.True(signed.CheckSignature(key));
    }

    [Fact]
    public void KeyStoreWrapper3EncryptsElementsWithAesAndAnRsaWrappedKeyThatEncryptedXmlDecrypts()
    {
      var key = new System.Security.Cryptography.RSACryptoServiceProvider(2048);
      var enc = new Asn1Codec.KeyStoreWrapper3();
      enc.SetKeyContainer(Doc);                                   // the input XML
      enc.LoadKeyFile("AES256");                                  // the data algorithm
      enc.ExportParts(17, key.ToXmlString(false), "", "*");      // the recipient key (XML key store)
      enc.AddEntry("item", "/doc/item", 0, "");                   // the elements to encrypt
      enc.ReleaseKey();                                           // encrypts
      string encrypted = enc.ReadKeyFormat();
      Assert.DoesNotContain("one", encrypted);

      var xml = new System.Xml.XmlDocument { PreserveWhitespace = true };
      xml.LoadXml(encrypted);
      var exml = new System.Security.Cryptography.Xml.EncryptedXml(xml);
      foreach (var el in new System.Collections.Generic.List<System.Xml.XmlNode>(System.Linq.Enumerable.Cast<System.Xml.XmlNode>(xml.GetElementsByTagName("EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))))
      {
        var ed = new System.Security.Cryptography.Xml.EncryptedData();
        ed.LoadXml((System.Xml.XmlElement)el);
        var ek = (System.Security.Cryptography.Xml.KeyInfoEncryptedKey)System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<object>(ed.KeyInfo));
        var aes = new System.Security.Cryptography.RijndaelManaged { Key = System.Security.Cryptography.Xml.EncryptedXml.DecryptKey(ek.EncryptedKey.CipherData.CipherValue, key, false) };
        exml.ReplaceData((System.Xml.XmlElement)el, exml.DecryptData(ed, aes));
      }
      var plain = new System.Xml.XmlDocument { PreserveWhitespace = true };
      plain.LoadXml(Doc);
      Assert.Equal(plain.OuterXml, xml.OuterXml);
    }

    [Fact]
    public void EncryptionWithoutSymmetricKeyOrRecipientIsRefused()
    {
      var enc = new Asn1Codec.KeyStoreWrapper3();
      enc.SetKeyContainer(Doc);
      enc.LoadKeyFile("AES128");
      enc.AddEntry("item", "/doc/item", 0, "");
      Assert.Contains("SymmetricKey or RecipientCert must be set", Assert.ThrowsAny<System.Exception>(() => enc.ReleaseKey()).Message);
    }
  
    /// <summary>A WebDAV server on a free local port: it answers from the method and path, and keeps each request.</summary>
    sealed class Dav : System.IDisposable
    {
      readonly System.Net.HttpListener listener = new System.Net.HttpListener();
      public readonly string Url;
      public readonly System.Collections.Generic.List<string> Seen = new System.Collections.Generic.List<string>();

      public Dav(System.Func<string, string, string, (int, string)> answer)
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
            string body = new System.IO.StreamReader(c.Request.InputStream).ReadToEnd();
            lock (Seen) Seen.Add(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath + " " + c.Request.Headers["Depth"] + " " + body);
            var (code, reply) = answer(c.Request.HttpMethod, c.Request.Url.AbsolutePath, body);
            c.Response.StatusCode = code;
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reply ?? "");
            if (reply != null) c.Response.ContentType = "text/xml; charset=utf-8";
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
          }
        }) { IsBackground = true }.Start();
      }

      public void Dispose() { listener.Close(); }
    }

    /// <summary>The events the WebDAV client hands to its owner (a SettingsBase): the listed resources.</summary>
    sealed class DavEvents : Asn1Codec.SettingsBase
    {
      public readonly System.Collections.Generic.List<string> Listed = new System.Collections.Generic.List<string>();
      public void OnFullEvent(string href, string name, string language, string length, string type, string modified) { Listed.Add(href + "|" + length + "|" + type); }
      public void WriteBase(string p0) { }
      public void WriteBaseBinary(byte[] p0, string p1, string p2, string p3, bool[] p4) { }
      public void OnWriteEvent(int code, string text) { }
      public void OnReadEvent(string name, int code, string text) { }
      public void OnIndexEvent(int index, string text) { }
      public void OnPairEvent(string name, string value) { }
      public void OnFlagsEvent(string name, bool[] flags) { }
      public void OnFlaggedEvent(string name, string value, string expires, string domain, string path, bool secure) { }
      public void OnMixedEvent(string name, int code, string text) { }
      public void OnTripleEvent(int level, string message, string type) { }
      public void OnTextEvent(string name, string text) { }
      public void OnIntEvent(int value) { }
      public void OnLongEvent(int direction, long count, int percent, byte[] data) { }
      public void OnCountEvent(int count) { }
      public void OnNamedEvent(int code, string name) { }
    }

    const string MultiStatus = "<?xml version=\"1.0\"?><D:multistatus xmlns:D=\"DAV:\">"
      + "<D:response><D:href>/docs/</D:href><D:propstat><D:prop><D:displayname>docs</D:displayname><D:resourcetype><D:collection/></D:resourcetype></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response>"
      + "<D:response><D:href>/docs/a.txt</D:href><D:propstat><D:prop><D:displayname>a.txt</D:displayname><D:getcontentlength>5</D:getcontentlength><D:getcontenttype>text/plain</D:getcontenttype><D:resourcetype/></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response>"
      + "</D:multistatus>";

    [Fact]
    public void WebDavListsACollection()
    {
      using (var s = new Dav((m, p, b) => m == "PROPFIND" ? (207, MultiStatus) : (405, null)))
      {
        var events = new DavEvents();
        var dav = new Asn1Codec.WebDavResource(events, new object());
        dav.SetDepth(2);
        dav.PropFindListing(s.Url + "docs/");
        Assert.Equal("PROPFIND /docs/ 1 ", s.Seen[0]);
        Assert.Equal(2, dav.ResourceCount());
        var dir = dav.GetResource(0);
        var file = dav.GetResource(1);
        Assert.Equal(new[] { "/docs/", "docs", "" }, new[] { dir.GetScheme(), dir.GetFragment(), dir.GetPath() });
        Assert.True(dir.IsSecure());
        Assert.Equal(new[] { "/docs/a.txt", "a.txt", "5", "text/plain" }, new[] { file.GetScheme(), file.GetFragment(), file.GetPath(), file.GetQuery() });
        Assert.False(file.IsSecure());
        Assert.Equal("/docs/a.txt|5|text/plain", events.Listed[1]);
      }
    }

    static System.Collections.Generic.List<string> DavRun(System.Action<Asn1Codec.WebDavResource, string> job)
    {
      using (var s = new Dav((m, p, b) => m == "PUT" || m == "MKCOL" ? (201, null) : m == "DELETE" ? (204, null) : (405, null)))
      {
        job(new Asn1Codec.WebDavResource(null, new object()), s.Url);
        return s.Seen;
      }
    }

    [Fact]
    public void WebDavUploads()
    {
      Assert.Equal("PUT /docs/b.txt  hello", DavRun((d, u) => d.PutResource(u + "docs/b.txt", System.Text.Encoding.ASCII.GetBytes("hello")))[0]);
    }

    [Fact]
    public void WebDavMakesAFolder()
    {
      Assert.Equal("MKCOL /docs/sub/  ", DavRun((d, u) => d.MakeCollection(u + "docs/sub/"))[0]);
    }

    [Fact]
    public void WebDavDeletes()
    {
      Assert.Equal("DELETE /docs/b.txt  ", DavRun((d, u) => d.DeleteResource(u + "docs/b.txt"))[0]);
    }

    [Fact]
    public void WebDavErrorReplyGivesTheComponentsError()
    {
      using (var s = new Dav((m, p, b) => (404, null)))
      {
        var dav = new Asn1Codec.WebDavResource(null, new object());
        var e = Assert.ThrowsAny<System.Exception>(() => dav.DeleteResource(s.Url + "nothing"));
        Assert.Contains("404", e.Message);
      }
    }

    [Fact]
    public void WebDavComponentListsAndUploads()
    {
      using (var s = new Dav((m, p, b) => m == "PROPFIND" ? (207, MultiStatus) : m == "PUT" ? (201, null) : (405, null)))
      using (var dav = new Asn1Codec.SessionSettings())
      {
        dav.SetDepth(2);
        dav.OpenRemote(s.Url + "docs/");
        Assert.Equal(2, dav.GetFileCount());
        Assert.Equal(new[] { "/docs/a.txt", "a.txt", "5", "text/plain" }, new[] { dav.GetFileTag(1), dav.GetFileHash(1), dav.GetFileType(1), dav.GetFileSize(1) });
        dav.UploadRemote(s.Url + "docs/b.txt", System.Text.Encoding.ASCII.GetBytes("hello"));
        Assert.Equal(new[] { "PROPFIND /docs/ 1 ", "PUT /docs/b.txt  hello" }, s.Seen);
      }
    }

    [Fact]
    public void WebDavComponentErrorReply()
    {
      using (var s = new Dav((m, p, b) => (404, null)))
      {
        var e = Assert.Throws<Asn1Codec.AgentWrapperException>(() => new Asn1Codec.SessionSettings().ConnectRemote(s.Url + "nothing"));
        Assert.Contains("404", e.Message);
      }
    }

    /// <summary>The events the CalDAV client hands to its owner (an IAuditSink): one entry per event listed.</summary>
    sealed class CalEvents : Asn1Codec.IAuditSink
    {
      public readonly System.Collections.Generic.List<string> Listed = new System.Collections.Generic.List<string>();
      public void WriteAuditEntry(string url, string status, string etag, string data) { Listed.Add(url + "|" + etag); }
      public void WriteBase(string p0) { }
      public void WriteBaseBinary(byte[] p0, string p1, string p2, string p3, bool[] p4) { }
      public void WriteAuditPair(string p0, string p1) { }
      public void WriteAuditTag(int p0, string p1) { }
      public void WriteAuditNamed(string p0, int p1, string p2) { }
      public void WriteAuditKey(int p0, string p1) { }
      public void WriteAuditText(string p0, string p1) { }
      public void WriteAuditFlags(string p0, bool[] p1) { }
      public void WriteAuditRecord(string p0, string p1, string p2, string p3, string p4, bool p5) { }
      public void WriteAuditValue(string p0, int p1, string p2) { }
      public void WriteAuditCount(int p0) { }
      public void WriteAuditBlock(int p0, long p1, int p2, byte[] p3) { }
      public void WriteAuditNumber(int p0) { }
      public void WriteAuditSlot(int p0, string p1) { }
      public void WriteAuditRange(int p0, string p1, string p2) { }
    }

    static string Ics(string uid, string summary) => "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//test//EN\r\nBEGIN:VEVENT\r\nUID:" + uid
      + "\r\nDTSTART:20260105T090000Z\r\nDTEND:20260105T100000Z\r\nSUMMARY:" + summary + "\r\nLOCATION:Room 1\r\nATTENDEE;CN=Ann;ROLE=CHAIR:mailto:a@mail.example\r\nDTSTAMP;VALUE=DATE-TIME:20260101T000000Z\r\nATTENDEE:mailto:b@mail.example\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";

    [Fact]
    public void CalDavFetchesAnEventAndReadsItsFields()
    {
      using (var s = new Dav((m, p, b) => m == "GET" && p == "/cal/e1.ics" ? (200, Ics("e1", "Planning &amp; review")) : (404, null)))
      {
        var cal = new Asn1Codec.CalDavClient(null, new object());
        cal.GetCalendar(s.Url + "cal/e1.ics");
        Assert.Equal(new[] { "e1", "Planning &amp; review", "20260105T090000Z", "20260105T100000Z", "Room 1", "mailto:a@mail.example,mailto:b@mail.example" },
          new[] { cal.GetUid(), cal.GetSummary(), cal.GetStart(), cal.GetDtEnd(), cal.GetLocation(), cal.GetAttendees() });
      }
    }

    [Fact]
    public void CalDavComponentFetchesAnEvent()
    {
      using (var s = new Dav((m, p, b) => m == "GET" && p == "/cal/e1.ics" ? (200, Ics("e1", "One")) : (404, null)))
      using (var cal = new Asn1Codec.ConnectionSettings5())
      {
        cal.GetCalendarEvent(s.Url + "cal/e1.ics");
        Assert.Equal(new[] { "e1", "One", "Room 1" }, new[] { cal.GetUid(), cal.GetSummary(), cal.GetLocation() });
      }
    }

    [Fact]
    public void CalDavReportListsTheEventsOfACalendar()
    {
      string reply = "<?xml version=\"1.0\"?><D:multistatus xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\">"
        + "<D:response><D:href>/cal/e1.ics</D:href><D:propstat><D:prop><D:getetag>\"1\"</D:getetag><C:calendar-data>" + Ics("e1", "One") + "</C:calendar-data></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response>"
        + "<D:response><D:href>/cal/e2.ics</D:href><D:propstat><D:prop><D:getetag>\"2\"</D:getetag><C:calendar-data>" + Ics("e2", "Two") + "</C:calendar-data></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response></D:multistatus>";
      using (var s = new Dav((m, p, b) => m == "REPORT" ? (207, reply) : (405, null)))
      {
        var events = new CalEvents();
        var cal = new Asn1Codec.CalDavClient(events, new object());
        cal.SetDepth(2);
        cal.QueryCalendar(s.Url + "cal/");
        Assert.StartsWith("REPORT /cal/ 1 <?xml", s.Seen[0]);
        Assert.Contains("calendar-query", s.Seen[0]);
        Assert.Equal(new[] { "/cal/e1.ics|\"1\"", "/cal/e2.ics|\"2\"" }, events.Listed.ToArray());
        Assert.Equal("Two", cal.GetSummary());
      }
    }

    [Fact]
    public void CalDavMakeCalendarSendsItsNameAndDescriptionEscaped()
    {
      using (var s = new Dav((m, p, b) => m == "MKCALENDAR" ? (201, null) : (405, null)))
      {
        var cal = new Asn1Codec.CalDavClient(null, new object());
        cal.SetClientName("Sales & Marketing");
        cal.SetDescription("Meetings <team>");
        cal.MakeCalendar(s.Url + "cal/sales/");
        Assert.StartsWith("MKCALENDAR /cal/sales/", s.Seen[0]);
        Assert.Contains(">Sales &amp; Marketing</", s.Seen[0]);
        Assert.Contains(">Meetings &lt;team&gt;</", s.Seen[0]);
      }
    }

    [Fact]
    public void CalDavReportAnswerOtherThanMultistatusIsRefused()
    {
      using (var s = new Dav((m, p, b) => (207, "<?xml version=\"1.0\"?><error xmlns=\"DAV:\"/>")))
      {
        var cal = new Asn1Codec.CalDavClient(null, new object());
        Assert.Equal("Unrecognized response.", Assert.ThrowsAny<System.Exception>(() => cal.QueryCalendar(s.Url + "cal/")).Message);
      }
    }

    [Fact]
    public void CalDavMissingEventGivesTheComponentsError()
    {
      using (var s = new Dav((m, p, b) => (404, null)))
      {
        var cal = new Asn1Codec.CalDavClient(null, new object());
        Assert.Contains("404", Assert.ThrowsAny<System.Exception>(() => cal.GetCalendar(s.Url + "cal/none.ics")).Message);
      }
    }
}
}
