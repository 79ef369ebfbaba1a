using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The shipped site (site/web.config) with melmetro.exe in its bin, served over HTTP on 127.0.0.1 by the
  /// xsp4 stand-in (stubs/xsp4, built here with mcs): requests reach the program's handler and page.
  /// </summary>
  public class WebTests : IDisposable
  {
    private readonly string dir;
    private readonly int port;
    private readonly Process server;

    public WebTests()
    {
      string repo = AppDomain.CurrentDomain.BaseDirectory;
      while (!File.Exists(Path.Combine(repo, "site", "web.config")))
        repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
      dir = Path.Combine(Path.GetTempPath(), "melmetro-web-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(dir, "bin"));
      Directory.CreateDirectory(Path.Combine(dir, "files"));
      File.Copy(Path.Combine(repo, "site", "Global.asax"), Path.Combine(dir, "Global.asax"));
      Directory.CreateDirectory(Path.Combine(dir, "includes"));
      foreach (string include in Directory.GetFiles(Path.Combine(repo, "site", "includes")))
        File.Copy(include, Path.Combine(dir, "includes", Path.GetFileName(include)));
      // The site as shipped, with the request log MelmeTro.Global keeps when the RequestLog setting names a file.
      File.WriteAllText(Path.Combine(dir, "web.config"), File.ReadAllText(Path.Combine(repo, "site", "web.config")).Replace("<configuration>",
        "<configuration>\n  <appSettings><add key=\"RequestLog\" value=\"" + Path.Combine(dir, "requests.log") + "\" /></appSettings>"));
      File.Copy(Melmetro.Exe, Path.Combine(dir, "bin", "melmetro.exe"));
      foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
        File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)));
      File.WriteAllText(Path.Combine(dir, "files", "one.txt"), "1");
      string script = "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n<mirorel:call op=\"fileListDir\">\n  <mirorel:push/>\n</mirorel:call>\n";
      File.WriteAllText(Path.Combine(dir, "list.rsd"), script);
      File.WriteAllText(Path.Combine(dir, "list.rsc"), script);

      string host = Path.Combine(dir, "xsp4.exe");
      using (Process mcs = Process.Start(new ProcessStartInfo("mcs", "-r:System.Web \"-out:" + host + "\" \"" + Path.Combine(repo, "stubs", "xsp4", "xsp4.cs") + "\"") { UseShellExecute = false }))
        mcs.WaitForExit();

      TcpListener free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      port = ((IPEndPoint)free.LocalEndpoint).Port;
      free.Stop();
      server = Process.Start(new ProcessStartInfo("mono", "\"" + host + "\" --address 127.0.0.1 --port " + port + " --root \"" + dir + "\"")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
      });
      // The host prints its address once it listens.
      server.StandardOutput.ReadLine();
      // The first request starts the application: appWebStart runs beside it and makes the store's
      // databases (app_data); admin requests made while it does so can meet a half-made store.
      Get("/none.rsd");
      for (int i = 0; i < 100 && !File.Exists(Path.Combine(dir, "app_data", "app_logs.db")); i++)
        System.Threading.Thread.Sleep(100);
      System.Threading.Thread.Sleep(1000);
    }

    public void Dispose()
    {
      if (!server.HasExited) server.Kill();
      server.WaitForExit();
      Directory.Delete(dir, true);
    }

    private (int status, string body) Get(string path)
    {
      return Send("GET", path, null, null).Item1;
    }

    // The admin resources answer only requests whose Referer names this host (their cross-site check).
    private (int status, string body) Admin(string method, string path, string form)
    {
      return Send(method, path, form, "http://127.0.0.1:" + port + "/admin.rst").Item1;
    }

    private ((int status, string body), string type) Send(string method, string path, string form, string referer, string cookie = null)
    {
      var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + path);
      request.Timeout = 120000;
      request.Method = method;
      if (referer != null) request.Referer = referer;
      if (cookie != null) request.Headers.Add("Cookie", cookie);
      if (form != null)
      {
        byte[] data = System.Text.Encoding.UTF8.GetBytes(form);
        request.ContentType = "application/x-www-form-urlencoded";
        using (Stream body = request.GetRequestStream()) body.Write(data, 0, data.Length);
      }
      try
      {
        using (var response = (HttpWebResponse)request.GetResponse())
        using (var reader = new StreamReader(response.GetResponseStream()))
          return (((int)response.StatusCode, reader.ReadToEnd()), response.ContentType);
      }
      catch (WebException e) when (e.Response != null)
      {
        using (var reader = new StreamReader(e.Response.GetResponseStream()))
          return (((int)((HttpWebResponse)e.Response).StatusCode, reader.ReadToEnd()), e.Response.ContentType);
      }
    }

    [Fact]
    public void TheDataHandlerRunsTheScriptTheUrlNamesWithTheQueryAsInput()
    {
      var r = Get("/list.rsd?dir=" + Uri.EscapeDataString(Path.Combine(dir, "files")));
      Assert.Equal(200, r.status);
      Assert.Contains("<file:name>one.txt</file:name>", r.body);
      Assert.Contains("<data:httpmethod>get</data:httpmethod>", r.body);
    }

    [Fact]
    public void AFeedsODataQueryAndLinkCarryTheRequestsQueryString()
    {
      string files = Path.Combine(dir, "files");
      string body = Get("/list.rsd?dir=" + Uri.EscapeDataString(files)).body;
      Assert.Contains("<odata:query>dir=" + files + "</odata:query>", body);
      Assert.Contains("<odata:link>http://127.0.0.1:" + port + "/list.rsd?dir=" + files + "</odata:link>", body);
    }

    [Fact]
    public void TheDataPageAnswersInTheFormTheQueryAsksFor()
    {
      var r = Get("/list.rsc?@json&dir=" + Uri.EscapeDataString(Path.Combine(dir, "files")));
      Assert.Equal(200, r.status);
      Assert.Contains("\"file:name\":\"one.txt\"", r.body);
    }

    [Fact]
    public void TheApplicationLogsEachRequestWithItsCookieMasked()
    {
      Assert.Equal(200, Send("GET", "/list.rsd?dir=" + Uri.EscapeDataString(Path.Combine(dir, "files")), null, null, "secret=42").Item1.status);
      string log = Path.Combine(dir, "requests.log"), text = "";
      for (int i = 0; i < 50 && !text.Contains("Cookie:"); i++)
      {
        System.Threading.Thread.Sleep(100);
        if (File.Exists(log)) using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) text = reader.ReadToEnd();
      }
      Assert.Contains("Request from: 127.0.0.1", text);
      Assert.Contains("GET http://127.0.0.1:" + port + "/list.rsd", text);
      Assert.Contains("Cookie: ***", text);
      Assert.DoesNotContain("secret=42", text);
    }

    [Fact]
    public void AFeedGoesOutWithTheContentTypeOfItsFormat()
    {
      string query = "?dir=" + Uri.EscapeDataString(Path.Combine(dir, "files"));
      Assert.StartsWith("application/json", Send("GET", "/list.rsd" + query + "&@json", null, null).type);
      Assert.Equal("application/atom+xml", Send("GET", "/list.rsd" + query + "&@atom", null, null).type);
      Assert.Equal("application/xml", Send("GET", "/list.rsd" + query, null, null).type);
    }

    [Fact]
    public void TheUsersResourceCreatesAUserWithATokenAndListsIt()
    {
      var created = Admin("POST", "/src/users.rsd?@json", "User=alice&Privileges%231=GET");
      Assert.Equal(200, created.status);
      Assert.Matches("\"authtoken\":\"[0-9A-Za-z]{20}\"", created.body);
      var listed = Admin("GET", "/src/users.rsd?@json", null);
      Assert.Contains("\"username\":\"alice\"", listed.body);
      Assert.Contains("\"privileges\":\"GET\"", created.body);
    }

    [Fact]
    public void TheConnectionStringParserTheConnectionPagesCallSplitsAStringIntoItsProperties()
    {
      var parsed = Admin("POST", "/src/parseConnectionString.mirorel?@json", "DriverName=MySql.Data.MySqlClient&ConnectionString="
        + Uri.EscapeDataString("Server=127.0.0.1;Port=3306;Database=melmetro_test"));
      Assert.Equal(200, parsed.status);
      Assert.Contains("{\"database\":\"melmetro_test\",\"port\":\"3306\",\"server\":\"127.0.0.1\"}", parsed.body);
    }

    [Fact]
    public void TheRequestLogResourceListsTheSitesRequestsWithTheirUrls()
    {
      Assert.Equal(200, Get("/list.rsd?dir=" + Uri.EscapeDataString(Path.Combine(dir, "files"))).status);
      string logged = "";
      for (int i = 0; i < 50 && !logged.Contains("\"url\":\"/list.rsd?dir="); i++)
      {
        System.Threading.Thread.Sleep(100);
        logged = Admin("GET", "/src/requests.rsd?@json", null).body;
      }
      Assert.Contains("\"url\":\"/list.rsd?dir=", logged);
      Assert.Contains("\"remoteip\":\"127.0.0.1\"", logged);
    }

    [Fact]
    public void TheAdminResourcesRefuseARequestFromAnotherSite()
    {
      Assert.Equal(403, Get("/src/users.rsd?@json").status);
      Assert.Equal(403, Send("GET", "/src/connectionInfo.rsd?@json", null, "http://elsewhere.example/admin.rst").Item1.status);
    }

    // A page of another site stays another site when its address names this host further on.
    [Fact]
    public void TheConnectionResourceRefusesAnotherSitesPageWhoseAddressNamesThisHost()
    {
      Assert.Equal(403, Send("GET", "/src/connectionInfo.rsd?@json", null, "http://elsewhere.example/?from=http://127.0.0.1:" + port + "/admin.rst").Item1.status);
    }

    [Fact]
    public void TheCheckBoxWidgetRefusesAReferrerFromAnotherSiteThatNamesThisHostInItsQuery()
    {
      Assert.Equal(403, Send("GET", "/includes/uiCheckBox.rst?name=x", null, "http://elsewhere.example/?from=http://127.0.0.1:" + port + "/").Item1.status);
      Assert.Equal(200, Admin("GET", "/includes/uiCheckBox.rst?name=x", null).status);
    }

    [Fact]
    public void TheLogResourceAnswersThisSitesPageButNotAnotherSitesPageWhoseAddressNamesThisHost()
    {
      Assert.Equal(200, Admin("GET", "/src/logs.rsd?@json", null).status);
      Assert.Equal(403, Send("GET", "/src/logs.rsd?@json", null, "http://elsewhere.example/?from=http://127.0.0.1:" + port + "/admin.rst").Item1.status);
    }

    [Fact]
    public void TheConnectionAndAllowedIPResourcesKeepWhatTheyAreGiven()
    {
      string conn = "Server=127.0.0.1;Port=3306;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;";
      Admin("POST", "/src/connectionInfo.rsd?@json", "Name=mdb&ProviderName=MySql.Data.MySqlClient&ConnectionString=" + Uri.EscapeDataString(conn));
      var connections = Admin("GET", "/src/connectionInfo.rsd?@json", null);
      Assert.Contains("\"name\":\"mdb\"", connections.body);
      Assert.Contains("\"providername\":\"MySql.Data.MySqlClient\"", connections.body);
      Admin("POST", "/src/allowedIPs.rsd?@json", "IPAddress=10.1.2.3");
      Assert.Contains("\"ipaddress\":\"10.1.2.3\"", Admin("GET", "/src/allowedIPs.rsd?@json", null).body);
    }

    [Fact]
    public void TheConnectionResourceUpdatesAConnectionOnPut()
    {
      Admin("POST", "/src/connectionInfo.rsd?@json", "Name=upd&ProviderName=MySql.Data.MySqlClient&ConnectionString=" + Uri.EscapeDataString("Server=127.0.0.1;Port=3306;"));
      var updated = Admin("PUT", "/src/connectionInfo.rsd?@json", "Name=upd&ProviderName=Npgsql&ConnectionString=" + Uri.EscapeDataString("Host=127.0.0.1;Port=5432;"));
      Assert.Equal(200, updated.status);
      var listed = Admin("GET", "/src/connectionInfo.rsd?@json", null).body;
      Assert.Contains("\"connectionstring\":\"Host=127.0.0.1;Port=5432;\",\"ismaster\":\"false\",\"name\":\"upd\"", listed);
    }

    // A script keeps the CORS settings through the _settings item (appSettings); a preflight then gets them back.
    [Fact]
    public void ACorsPreflightAnswersWithTheSettingsAScriptKept()
    {
      File.WriteAllText(Path.Combine(dir, "cors.rsd"),
        "<mirorel:set item=\"_settings\" attr=\"EnableCORS\" value=\"true\"/><mirorel:set item=\"_settings\" attr=\"CORSAllowAllDomains\" value=\"true\"/>"
        + "<mirorel:set item=\"_settings\" attr=\"CORSAllowMethods\" value=\"GET,OPTIONS\"/><mirorel:set attr=\"o.on\" value=\"[_settings.enablecors]\"/><mirorel:push item=\"o\"/>");
      Assert.Contains("\"on\":\"true\"", Get("/cors.rsd?@json").body);

      var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/cors.rsd");
      request.Method = "OPTIONS";
      request.Headers.Add("Origin", "http://example.test");
      using (var response = (HttpWebResponse)request.GetResponse())
      {
        Assert.Equal("http://example.test", response.Headers["Access-Control-Allow-Origin"]);
        Assert.Equal("GET,OPTIONS", response.Headers["Access-Control-Allow-Methods"]);
        Assert.Equal(0, new StreamReader(response.GetResponseStream()).ReadToEnd().Length);
      }
    }

    // A GET from the given local address (127.0.0.x all reach the loopback), with the user's auth token.
    private int ApiStatus(string from, string token)
    {
      return int.Parse(ApiGet(from, token, "people").Split(' ')[1]);
    }

    private string ApiGet(string from, string token, string resource)
    {
      using (var client = new TcpClient(new IPEndPoint(IPAddress.Parse(from), 0)))
      {
        client.Connect(IPAddress.Loopback, port);
        var stream = client.GetStream();
        byte[] head = System.Text.Encoding.ASCII.GetBytes("GET /api.rsc/" + resource + " HTTP/1.0\r\nHost: 127.0.0.1:" + port + "\r\n"
          + (token == null ? "" : "x-melmetro-authtoken: " + token + "\r\n") + "\r\n");
        stream.Write(head, 0, head.Length);
        return new StreamReader(stream).ReadToEnd();
      }
    }

    private string NewUserToken(string user)
    {
      string created = Admin("POST", "/src/users.rsd?@json", "User=" + user + "&Privileges%231=GET").body;
      return System.Text.RegularExpressions.Regex.Match(created, "\"authtoken\":\"([^\"]+)\"").Groups[1].Value;
    }

    [Fact]
    public void AnApiRequestWithAUsersTokenReachesItsResourcesSelectWhichTheLicenceCheckStops()
    {
      // A resource as the admin writes it under ~/api/: a table of a connection, read by apiSelect.
      Directory.CreateDirectory(Path.Combine(dir, "api"));
      File.WriteAllText(Path.Combine(dir, "api", "people.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">\n"
        + "  <mirorel:info title=\"people\" connection=\"mdb\">\n    <attr name=\"id\" xs:type=\"int\" key=\"true\" />\n  </mirorel:info>\n"
        + "  <mirorel:script method=\"GET\">\n    <mirorel:push op=\"apiSelect\" />\n  </mirorel:script>\n</mirorel:script>\n");
      string conn = "Server=127.0.0.1;Port=3306;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;";
      Admin("POST", "/src/connectionInfo.rsd?@json", "Name=mdb&ProviderName=MySql.Data.MySqlClient&ConnectionString=" + Uri.EscapeDataString(conn));
      string answer = ApiGet("127.0.0.1", NewUserToken("carol"), "people");
      // No licence is installed: the check apiSelect makes before it reads refuses.
      Assert.Contains("No licence is installed for this application.", answer);
    }

    // A resource that reads a table of the stored connection "mdb" through the db operations.
    private void WritePeopleResource()
    {
      Directory.CreateDirectory(Path.Combine(dir, "api"));
      File.WriteAllText(Path.Combine(dir, "api", "people.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">\n"
        + "  <mirorel:info title=\"people\" connection=\"mdb\">\n"
        + "    <attr name=\"id\" key=\"true\" type=\"int\" columnsize=\"11\" isNullable=\"false\" desc=\"Id\" />\n"
        + "    <attr name=\"name\" type=\"string\" columnsize=\"40\" isNullable=\"true\" desc=\"Name\" />\n  </mirorel:info>\n"
        + "  <mirorel:script method=\"GET\">\n"
        + "    <mirorel:set attr=\"cn.name\" value=\"mdb\"/>\n"
        + "    <mirorel:call op=\"appGetConnections\" input=\"cn\" output=\"c\">\n"
        + "      <mirorel:set attr=\"q.driver\" value=\"[c.providername]\"/>\n      <mirorel:set attr=\"q.conn\" value=\"[c.connectionstring]\"/>\n"
        + "    </mirorel:call>\n"
        + "    <mirorel:set attr=\"q.query\" value=\"SELECT id, name FROM web_people ORDER BY id\"/>\n"
        + "    <mirorel:call op=\"dbQuery\" input=\"q\">\n"
        + "      <mirorel:set attr=\"r.id\" value=\"[db:id]\"/>\n      <mirorel:set attr=\"r.name\" value=\"[db:name]\"/>\n      <mirorel:push item=\"r\"/>\n"
        + "    </mirorel:call>\n  </mirorel:script>\n</mirorel:script>\n");
    }

    [Fact]
    public void AnApiRequestWithAUsersTokenReadsATableOfAMariaDbConnectionAsJsonOrAtom()
    {
      string conn = "Server=127.0.0.1;Port=3306;Database=melmetro_test;User ID=melmetro;Password=melmetro-pw;";
      foreach (string sql in new[] { "DROP TABLE IF EXISTS web_people", "CREATE TABLE web_people (id INT PRIMARY KEY, name VARCHAR(40))", "INSERT INTO web_people VALUES (1, 'Ann'), (2, 'Bo')" })
        Assert.Equal(0, Melmetro.Run("dbNonQuery", "-driver", "MySql.Data.MySqlClient", "-conn", conn, "-query", sql).code);
      Admin("POST", "/src/connectionInfo.rsd?@json", "Name=mdb&ProviderName=MySql.Data.MySqlClient&ConnectionString=" + Uri.EscapeDataString(conn));
      WritePeopleResource();
      string token = NewUserToken("erin");
      string json = ApiGet("127.0.0.1", token, "people");
      Assert.Contains("\"value\":[{\"id\": 1, \"name\": \"Ann\"}, {\"id\": 2, \"name\": \"Bo\"}]", json);
      string atom = ApiGet("127.0.0.1", token, "people?$format=atom");
      Assert.Contains("Content-Type: application/atom+xml", atom);
      Assert.Contains("<d:name m:type=\"String\">Bo</d:name>", atom);
    }

    [Fact]
    public void TheResourcePageDescribesAResourceWithItsColumnsAndFormats()
    {
      WritePeopleResource();
      string body = Page("/pub/api-resource.rst?resource=people");
      Assert.Contains("<kbd>curl --header \"x-melmetro-authtoken: MY_AUTH_TOKEN\" \"http://127.0.0.1:" + port + "/api.rsc/people/\"</kbd>", body);
      Assert.Contains("<td>$format=Atom</td>", body);
    }

    [Fact]
    public void TheApiDescribesItsResourcesInTheServiceDocumentAndMetadata()
    {
      // The settings the request reads on the way run an operation of their own; its name must not
      // land on the request's item beside the API's.
      Directory.CreateDirectory(Path.Combine(dir, "api"));
      File.WriteAllText(Path.Combine(dir, "api", "pets.rsd"),
        "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">\n"
        + "  <mirorel:info title=\"pets\" connection=\"mdb\">\n"
        + "    <attr name=\"id\" key=\"true\" type=\"int\" columnsize=\"11\" isNullable=\"false\" readonly=\"false\" desc=\"Id\" />\n  </mirorel:info>\n"
        + "  <mirorel:script method=\"GET\">\n    <mirorel:push op=\"apiSelect\" />\n  </mirorel:script>\n</mirorel:script>\n");
      string token = NewUserToken("dave");
      string service = ApiGet("127.0.0.1", token, "");
      Assert.Contains("\"@odata.context\"", service);
      Assert.Contains("pets", service);
      string metadata = ApiGet("127.0.0.1", token, "$metadata");
      Assert.Contains("<edmx:Edmx", metadata);
      Assert.Contains("<EntitySet Name=\"pets\"", metadata);
      Assert.Contains("<PropertyRef Name=\"id\" />", metadata);
    }

    [Fact]
    public void TheApiAnswersARequestWithoutAKnownTokenUnauthorized()
    {
      Assert.Equal(401, ApiStatus("127.0.0.1", null));
      Assert.Equal(401, ApiStatus("127.0.0.1", "not-a-token"));
    }

    [Fact]
    public void TheApiForbidsAUsersTokenFromAnAddressNotAllowedUntilItIsAllowed()
    {
      string token = NewUserToken("bob");
      Assert.Equal(403, ApiStatus("127.0.0.2", token));
      int local = ApiStatus("127.0.0.1", token);
      Assert.True(local != 401 && local != 403, "from the loopback address the token passes: " + local);
      Admin("POST", "/src/allowedIPs.rsd?@json", "IPAddress=127.0.0.2");
      int allowed = ApiStatus("127.0.0.2", token);
      Assert.True(allowed != 401 && allowed != 403, "once the address is allowed the token passes: " + allowed);
    }

    [Fact]
    public void TheDataHandlerAnswersNotFoundForAScriptThatIsNotThere()
    {
      Assert.Equal(404, Get("/none.rsd").status);
    }

    private string Page(string path)
    {
      var r = Send("GET", path, null, null);
      Assert.Equal(200, r.Item1.status);
      Assert.Equal("text/html", r.type);
      Assert.DoesNotContain("<rss", r.Item1.body);
      return r.Item1.body;
    }

    [Fact]
    public void TheLoginPageRendersItsFormInUtf8()
    {
      string body = Page("/login.rst");
      Assert.Contains("<div id=\"loginform\"", body);
      Assert.Contains("<strong>\u30ed\u30b0\u30a4\u30f3</strong>", body);
      Assert.Contains("action=\"Login.aspx?ReturnUrl=%2Fdefault.rst\"", body);
    }

    [Fact]
    public void ThePagesIncludingTheSiteConfigShowItsValues()
    {
      Assert.Contains("mailto:support@melmetro.co.jp", Page("/error.rst"));
      Assert.Contains("id=\"connectionTable\"", Page("/connections.rst"));
    }

    [Fact]
    public void TheMasterPagesWrapThePagesInTheSiteHeaderAndShowAContentErrorInItsPlace()
    {
      string login = Page("/login.rst");
      Assert.StartsWith("<!DOCTYPE html>", login);
      Assert.Contains("<a id=\"header-logo\" class=\"navbar-brand\" href=\"api.rst\">MelmeTro", login);
      Assert.Contains("<div id=\"loginform\"", login);
      // The footer (its product name and version from the template functions) closes the page.
      Assert.Contains("EvdeFen APIServer&trade; 2017 - 17.0.6667.0", login);
      Assert.EndsWith("</html>", login.TrimEnd());
      // The help pages' master writes the help frame's layout script after the content.
      Assert.Contains("function onHelpTreeCollapsed()", Page("/help/odata/Connection.rst"));
      // about.rst reads the licence state (odataGetLicenseInfo, which finds no licence), then includes the trial
      // dialog includes/installTrialModal.rst, a page this code has in no form: the master shows that error instead of the content.
      string about = Page("/about.rst");
      Assert.Contains("<h3 class=\"panel-title\">\u30a8\u30e9\u30fc: mirorel:include</h3>", about);
      Assert.Contains("installTrialModal.rst", about);
    }

    [Fact]
    public void TheMetadataHelpPageWritesItsContent()
    {
      Assert.Contains("<pre lang=\"\">http://localhost:8032/api.rsc/Cars/$metadata</pre>", Page("/help/odata/pg_apimetadata.rst"));
    }

    [Fact]
    public void TheApiPagesListTheServiceMetadataAndSwaggerLinks()
    {
      Assert.Contains("/api.rsc/$metadata</a>", Page("/api.rst"));
      // admin.rst sets isadminapi before it includes api.rst: the page lists the admin API.
      Assert.Contains("/admin.rsc/$metadata</a>", Page("/admin.rst"));
    }

    [Fact]
    public void TheUnauthPageSaysUnauthorizedAndTheDefaultPageSendsToAboutWithoutALicence()
    {
      Assert.Contains("<h3 class=\"panel-title\">401 Unauthorized</h3>", Page("/unauth.rst"));
      var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/default.rst");
      request.AllowAutoRedirect = false;
      using (var response = (HttpWebResponse)request.GetResponse())
      {
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.EndsWith("about.rst", response.Headers["Location"]);
      }
    }

    [Fact]
    public void TheStatusPageShowsTheAccessAndApplicationLogTables()
    {
      string status = Page("/status.rst");
      Assert.Contains("id=\"accessLogTable\"", status);
      Assert.Contains("id=\"appLogTable\"", status);
    }

    [Fact]
    public void TheDriversAndConnectionSettingsPagesListTheProvidersAndAHelpPageRenders()
    {
      Assert.Contains("title=\"Connection to MySQL.\"", Page("/drivers.rst"));
      Assert.Contains("id=\"ConnectionForm\"", Page("/connection-settings.rst?driver=System.Data.CData.MySQL"));
      Assert.Contains("<h2>Connection String Options</h2>", Page("/help/odata/Connection.rst"));
    }

    [Fact]
    public void TheResourcesFormPrintsItsScriptsBrackets()
    {
      string form = Page("/includes/settingsResourcesForm.rst");
      Assert.Contains("var result = data[\"items\"];", form);
      Assert.Contains("if(tableName.startsWith(\"[\") && tableName.endsWith(\"]\")) {", form);
    }

    [Fact]
    public void TheSettingsPageShowsEveryTabAndListsTheSitesActions()
    {
      Directory.CreateDirectory(Path.Combine(dir, "api"));
      File.WriteAllText(Path.Combine(dir, "api", "addOne.mirorel"), "<mirorel:push/>");
      string settings = Page("/settings.rst");
      foreach (string tab in new[] { "actionsForm", "connectionForm", "userForm", "serverForm", "notificationForm" })
        Assert.Contains("id=\"" + tab + "\"", settings);
      Assert.Contains("addOne<br/>", settings);
    }

    [Fact]
    public void AProviderTheSiteRegistersIsListedAndOpensItsConnectionSettings()
    {
      Assert.Contains("driver=MySql.Data.MySqlClient", Page("/drivers.rst"));
      Assert.Contains("id=\"connProviderNameInput\" value=\"MySqlConnector\"", Page("/connection-settings.rst?driver=MySql.Data.MySqlClient"));
    }

    [Fact]
    public void TheKeywordAndXmlOperationHelpPagesRenderUnderTheirPaths()
    {
      Assert.Contains("<h1 id=\"default\">mirorel:if</h1>", Page("/help/odata/pg_RSBif.rst"));
      Assert.Contains("<h1 id=\"default\">mirorel:notnull</h1>", Page("/help/odata/pg_RSBnotnull.rst"));
      Assert.Contains("<h1 id=\"default\">Advanced</h1>", Page("/help/odata/pg_rsbadv.rst"));
      Assert.Contains("<h1 id=\"default\">xmlGet</h1>", Page("/help/odata/pg_op-xmlget.rst"));
      Assert.Contains("<h1 id=\"default\">xmlPut</h1>", Page("/help/odata/pg_op-xmlput.rst"));
      Assert.Contains("<h1 id=\"default\">xmlDOMGet</h1>", Page("/help/odata/pg_op-xmldomget.rst"));
    }

    [Fact]
    public void TheHelpPagesOfAnOperationAndOfTheServerSetupsRender()
    {
      string op = Page("/help/odata/pg_op_filedelete.rst");
      Assert.Contains("<h1 id=\"default\">fileDelete</h1>", op);
      Assert.Contains("<li><b>file</b>:", op);
      Assert.Contains("<h2>WAR \u306e\u914d\u5e03</h2>", Page("/help/odata/pg_serverjbossmft.rst"));
    }
  }
}
