using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The AppOps operations from the console, each test in an app folder of its own (-@appdir): the
  /// store they read and write is app_data/settings.cfg there (users, connections, allowed IPs)
  /// and app_data/app_logs.db (app and request logs), which the code makes on first use.
  /// </summary>
  public class AppOpsTests : System.IDisposable
  {
    readonly string dir = Path.Combine(Path.GetTempPath(), "melmetro-appops-" + System.Guid.NewGuid().ToString("N"));

    public AppOpsTests()
    {
      Directory.CreateDirectory(dir);
    }

    public void Dispose()
    {
      Directory.Delete(dir, true);
    }

    static (int code, string output, string error) App(string dir, params string[] args)
    {
      var all = new string[args.Length + 2];
      args.CopyTo(all, 0);
      all[args.Length] = "-@appdir";
      all[args.Length + 1] = dir;
      return Melmetro.Run(all);
    }

    static string Token(string output)
    {
      return Regex.Match(output, "\"authtoken\":\"([^\"]+)\"").Groups[1].Value;
    }

    [Fact]
    public void UsersAreCreatedListedAndDeleted()
    {
      var r = App(dir, "appCreateUser", "-user", "alice", "-privileges", "GET", "-privileges", "POST", "-@json");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Equal(20, Token(r.output).Length);
      Assert.Contains("\"method\":\"GET,POST\"", r.output);

      r = App(dir, "appGetUsers", "-@json");
      Assert.Contains("\"username\":\"alice\"", r.output);
      Assert.Contains("\"active\":\"true\"", r.output);

      r = App(dir, "appDeleteUser", "-user", "alice");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.DoesNotContain("alice", App(dir, "appGetUsers", "-@json").output);
    }

    [Fact]
    public void AUserIsRenamedAndUpdatedKeepingItsToken()
    {
      string token = Token(App(dir, "appCreateUser", "-user", "frank", "-privileges", "GET", "-@json").output);
      var r = App(dir, "appUpdateUser", "-user", "frank", "-newuser", "frances", "-privileges", "POST", "-maxrequest", "5");
      Assert.True(r.code == 0, r.output + r.error);

      r = App(dir, "appGetUsers", "-@json");
      Assert.Contains("\"username\":\"frances\"", r.output);
      Assert.DoesNotContain("frank", r.output);
      Assert.Contains("\"authtoken\":\"" + token + "\"", r.output);
      Assert.Contains("\"method\":\"POST\"", r.output);
      Assert.Contains("\"maxrequest\":\"5\"", r.output);

      r = App(dir, "appUpdateUser", "-user", "frank");
      Assert.Equal(1, r.code);
      Assert.Contains("does not exist", r.error);
    }

    [Fact]
    public void ASecondUserOfTheSameNameOrOneWithoutANameIsRefused()
    {
      Assert.Equal(0, App(dir, "appCreateUser", "-user", "bob", "-privileges", "GET").code);

      var r = App(dir, "appCreateUser", "-user", "BOB", "-privileges", "GET");
      Assert.Equal(1, r.code);
      Assert.Contains("already exists", r.error);

      r = App(dir, "appCreateUser", "-privileges", "GET");
      Assert.Equal(1, r.code);
      Assert.Contains("The attribute user is required by appCreateUser", r.error);
    }

    [Fact]
    public void AUserThatDoesNotExistIsNotListed()
    {
      App(dir, "appCreateUser", "-user", "carol", "-privileges", "GET");

      var r = App(dir, "appGetUsers", "-username", "ghost", "-@json");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Contains("\"items\":[]", r.output);
    }

    [Fact]
    public void AUserStoredWithoutMethodsReadsBackFieldByField()
    {
      string token = Token(App(dir, "appCreateUser", "-user", "gus", "-@json").output);

      var r = App(dir, "appGetUsers", "-username", "gus", "-@json");
      Assert.Contains("\"method\":\"\"", r.output);
      Assert.Contains("\"authtoken\":\"" + token + "\"", r.output);
      Assert.Contains("\"active\":\"true\"", r.output);
      Assert.Contains("\"maxrequest\":\"-1\"", r.output);
    }

    [Fact]
    public void WebStartMakesTheUsersDatabaseOfTheDataFolder()
    {
      var r = App(dir, "appWebStart");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.True(new FileInfo(Path.Combine(dir, "app_data", "app_users.db")).Length > 0);
    }

    [Fact]
    public void ConnectionsAreCreatedListedAndDeleted()
    {
      var r = App(dir, "appCreateConnection", "-name", "maria", "-providerName", "MySql.Data.MySqlClient",
        "-connectionString", "Server=127.0.0.1;Port=3306;Database=melmetro_test");
      Assert.True(r.code == 0, r.output + r.error);

      r = App(dir, "appGetConnections", "-@json");
      Assert.Contains("\"name\":\"maria\"", r.output);
      Assert.Contains("\"providername\":\"MySql.Data.MySqlClient\"", r.output);
      Assert.Contains("\"connectionstring\":\"Server=127.0.0.1;Port=3306;Database=melmetro_test\"", r.output);

      r = App(dir, "appCreateConnection", "-name", "MARIA", "-providerName", "Npgsql", "-connectionString", "Host=x");
      Assert.Equal(1, r.code);
      Assert.Contains("already exists", r.error);

      Assert.Equal(0, App(dir, "appDeleteConnection", "-name", "maria").code);
      Assert.DoesNotContain("maria", App(dir, "appGetConnections", "-@json").output);
    }

    [Fact]
    public void AllowedIPsAreAddedListedAndRemoved()
    {
      Assert.Equal(0, App(dir, "appCreateAllowedIP", "-ipaddress", "10.0.0.5").code);
      Assert.Equal(0, App(dir, "appCreateAllowedIP", "-ipaddress", "10.0.0.0-10.0.0.9").code);

      var r = App(dir, "appGetAllowedIPs", "-@json");
      Assert.Contains("\"ipaddress\":\"10.0.0.5\"", r.output);
      Assert.Contains("\"ipaddress\":\"10.0.0.0-10.0.0.9\"", r.output);

      r = App(dir, "appCreateAllowedIP", "-ipaddress", "10.0.0.5");
      Assert.Equal(1, r.code);
      Assert.Contains("already exists", r.error);

      Assert.Equal(0, App(dir, "appDeleteAllowedIP", "-ipaddress", "10.0.0.5").code);
      Assert.DoesNotContain("\"10.0.0.5\"", App(dir, "appGetAllowedIPs", "-@json").output);
    }

    [Fact]
    public void AppLogsAreWrittenAndReadWithAnODataFilter()
    {
      Assert.Equal(0, App(dir, "appSetAppLogs", "-type", "error", "-script", "a.rsd", "-message", "boom", "-timestamp", "2026-12-13T10:00:00").code);
      Assert.Equal(0, App(dir, "appSetAppLogs", "-type", "info", "-script", "b.rsd", "-message", "hello", "-timestamp", "2026-12-13T11:00:00").code);

      var r = App(dir, "appGetAppLogs", "-@json");
      Assert.True(r.code == 0, r.output + r.error);
      // Newest first by default.
      Assert.True(r.output.IndexOf("hello") < r.output.IndexOf("boom"), r.output);

      r = App(dir, "appGetAppLogs", "-filter", "type eq 'Error'", "-@json");
      Assert.Contains("\"message\":\"boom\"", r.output);
      Assert.Contains("\"type\":\"Error\"", r.output);
      Assert.DoesNotContain("hello", r.output);

      r = App(dir, "appGetAppLogs", "-filter", "type eq", "-@json");
      Assert.Equal(1, r.code);
      Assert.Contains("ODataSelect", r.error);
    }

    [Fact]
    public void AnAuthTokenAuthenticatesItsUserAndAnyOtherGetsTheUnauthAnswer()
    {
      string token = Token(App(dir, "appCreateUser", "-user", "dave", "-privileges", "GET", "-@json").output);

      var r = App(dir, "appAuthenticate", "-authtoken", token, "-@json");
      Assert.Contains("\"allow\":\"true\"", r.output);
      Assert.Contains("\"user\":\"dave\"", r.output);

      Assert.Contains("\"allow\":\"false\"", App(dir, "appAuthenticate", "-authtoken", "not-a-token", "-@json").output);
      Assert.Contains("\"allow\":\"false\"", App(dir, "appAuthenticate", "-@json").output);
      Assert.Contains("\"allow\":\"false\"", App(dir, "appAuthenticate", "-user", "dave", "-password", "wrong", "-@json").output);
    }

    [Fact]
    public void AuthorizeAllowsTheUsersMethodsFromLocalOrAllowedAddressesOnly()
    {
      App(dir, "appCreateUser", "-user", "erin", "-privileges", "GET");

      Assert.Contains("\"allow\":\"true\"", App(dir, "appAuthorize", "-user", "erin", "-script", "/api.rsc", "-method", "GET", "-ipaddress", "127.0.0.1", "-@json").output);
      Assert.Contains("\"allow\":\"false\"", App(dir, "appAuthorize", "-user", "erin", "-script", "/api.rsc", "-method", "DELETE", "-ipaddress", "127.0.0.1", "-@json").output);
      Assert.Contains("\"allow\":\"false\"", App(dir, "appAuthorize", "-user", "ghost", "-script", "/api.rsc", "-method", "GET", "-ipaddress", "127.0.0.1", "-@json").output);

      // A remote address gets the unauth answer until it is allowed, here through a range.
      Assert.Contains("\"allow\":\"false\"", App(dir, "appAuthorize", "-user", "erin", "-script", "/api.rsc", "-method", "GET", "-ipaddress", "192.168.7.7", "-@json").output);
      App(dir, "appCreateAllowedIP", "-ipaddress", "192.168.7.1-192.168.7.9");
      Assert.Contains("\"allow\":\"true\"", App(dir, "appAuthorize", "-user", "erin", "-script", "/api.rsc", "-method", "GET", "-ipaddress", "192.168.7.7", "-@json").output);
      Assert.Contains("\"allow\":\"false\"", App(dir, "appAuthorize", "-user", "erin", "-script", "/api.rsc", "-method", "GET", "-ipaddress", "192.168.7.10", "-@json").output);
    }

    [Fact]
    public void AuthorizeChecksTheAllowedRolesWhenNoUserIsListed()
    {
      App(dir, "appCreateUser", "-user", "gina", "-privileges", "GET");
      Assert.Contains("\"allow\":\"false\"", App(dir, "appAuthorize", "-user", "gina", "-script", "/pets.rsd", "-method", "GET", "-ipaddress", "127.0.0.1", "-allowedroles", "sales", "-@json").output);
      Assert.Contains("\"allow\":\"true\"", App(dir, "appAuthorize", "-user", "gina", "-script", "/pets.rsd", "-method", "GET", "-ipaddress", "127.0.0.1", "-allowedusers", "gina", "-allowedroles", "sales", "-@json").output);
    }

    [Fact]
    public void TheApiListsEveryScriptOfTheApiFolder()
    {
      // appGetAPI reads each script's info through another operation's feed; that feed's channel
      // must not add a second _opname to appGetAPI's own item.
      Directory.CreateDirectory(Path.Combine(dir, "api"));
      foreach (var name in new[] { "cats", "pets" })
        File.WriteAllText(Path.Combine(dir, "api", name + ".rsd"), "<mirorel:set attr='x' value='1'/><mirorel:push/>");
      var r = App(dir, "appGetAPI", "-@json");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Contains("\"name\":\"cats\"", r.output);
      Assert.Contains("\"name\":\"pets\"", r.output);
    }
  }
}
