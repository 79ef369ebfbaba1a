using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The OData client component RemoteSession over its engine ODataRequestClient, against an HttpListener the test starts.</summary>
  public class ODataSessionTests
  {
    [Fact]
    public void RemoteSessionQueriesAnEntitySetAndReadsAnEntrysProperty()
    {
      const string people = "{\"@odata.context\":\"http://svc.test/$metadata#People\",\"value\":["
        + "{\"@odata.id\":\"People(1)\",\"Id\":1,\"Name\":\"Ann\"},{\"@odata.id\":\"People(2)\",\"Id\":2,\"Name\":\"Bob\"}]}";
      string path = null;
      var http = Listen(200, people, p => path = p, out string url);
      var listener = new EntryListener();
      using (http)
      using (var session = new Asn1Codec.RemoteSession(listener))
      {
        session.SetPageFooter(url + "svc");          // service root
        session.SetCacheGroup("People");             // resource path
        session.SetCachePrefix("Name ne 'Cy'");      // $filter
        session.SetCacheOwner("2");                  // $top
        session.ResetPageFileBodyMode();             // query
        Assert.Equal("/svc/People?$filter=Name%20ne%20%27Cy%27&$top=2", path);
        Assert.Equal(2, session.GetTimeout());       // entry count
        Assert.Equal(new[] { "http://svc.test/People(1)", "http://svc.test/People(2)" }, listener.Ids.ToArray());
        session.SetBufferSize(1);                    // entry index
        Assert.Equal("http://svc.test/People(2)", session.GetPort());
        Assert.Equal(2, session.GetRemovedItemCount());
        Assert.Equal("Name", session.GetRemovedItemAlias(1));
        Assert.Equal("Bob", session.GetRemovedItemText(1));
      }
    }

    [Fact]
    public void RemoteSessionWrapsAnErrorReplyWithItsCode()
    {
      var http = Listen(500, "{\"error\":{\"code\":\"E1\",\"message\":\"No such set\"}}", p => { }, out string url);
      using (http)
      using (var session = new Asn1Codec.RemoteSession())
      {
        session.SetPageFooter(url);
        session.SetCacheGroup("Nobody");
        var error = Assert.Throws<Asn1Codec.AgentWrapperException>(() => session.ResetPageFileBodyMode());
        Assert.Equal(902, error.GetErrorCode());
        Assert.Contains("No such set", error.Message);
      }
    }

    private sealed class EntryListener : Asn1Codec.ISessionListener
    {
      public readonly List<string> Ids = new List<string>();
      public void OnEntry(string id, string title, string summary, string etag) { Ids.Add(id); }
      public void OnConnected(int code, string description) { }
      public void OnDisconnected(int code, string description) { }
      public void OnEndTransfer(int direction) { }
      public void OnTrace(string command) { }
      public void OnError(int code, string description) { }
      public void OnHeader(string field, string value) { }
      public void OnLog(int level, string message, string logType) { }
      public void OnRedirect(string location, string method, bool accept) { }
      public void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure) { }
      public void OnSslServerAuthentication(byte[] certificate, string subject, string issuer, string status, bool[] accept) { }
      public void OnSslStatus(string message) { }
      public void OnStartTransfer(int direction) { }
      public void OnStatus(string version, int code, string description) { }
      public void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { }
    }

    /// <summary>An HttpListener on a free loopback port that answers each request with the status and JSON body given.</summary>
    private static System.Net.HttpListener Listen(int status, string body, Action<string> seen, out string url)
    {
      var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      probe.Start();
      url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
      probe.Stop();
      var http = new System.Net.HttpListener();
      http.Prefixes.Add(url);
      http.Start();
      new System.Threading.Thread(() =>
      {
        try
        {
          while (http.IsListening)
          {
            var c = http.GetContext();
            seen(c.Request.Url.PathAndQuery);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            c.Response.StatusCode = status;
            c.Response.ContentType = "application/json";
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
          }
        }
        catch (Exception) { }
      }) { IsBackground = true }.Start();
      return http;
    }
  }
}
