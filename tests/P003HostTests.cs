using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Asn1Codec;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>003_Asn1Codec's self-host, through the program's code.</summary>
  public class P003HostTests
  {
    private static (int status, string body) Get(string url)
    {
      var request = (HttpWebRequest)WebRequest.Create(url);
      request.Timeout = 60000;
      try
      {
        using (var response = (HttpWebResponse)request.GetResponse())
        using (var reader = new StreamReader(response.GetResponseStream()))
          return ((int)response.StatusCode, reader.ReadToEnd());
      }
      catch (WebException e)
      {
        if (!(e.Response is HttpWebResponse))
          return (0, e.Status + " " + e.Message);
        using (var reader = new StreamReader(e.Response.GetResponseStream()))
          return ((int)((HttpWebResponse)e.Response).StatusCode, reader.ReadToEnd());
      }
    }

    /// <summary>
    /// ASP.NET unloads the site's application domain when its web.config changes: CHTTPServerRef hands that
    /// back to the self-host, which serves the next requests from a new domain, under the new settings.
    /// </summary>
    [Fact]
    public void SelfHostServesPageAfterSiteDomainUnloads()
    {
      string dir = Path.Combine(Path.GetTempPath(), "melmetro-relay-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(dir, "bin"));
      string repo = AppDomain.CurrentDomain.BaseDirectory;
      while (!File.Exists(Path.Combine(repo, "site", "web.config")))
        repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
      string config = File.ReadAllText(Path.Combine(repo, "site", "web.config"));
      string rsd = "<add verb=\"*\" path=\"*.rsd\" type=\"MelmeTro.MIRORELDataCollection, melmetro\" />";
      Assert.Contains(rsd, config);
      File.WriteAllText(Path.Combine(dir, "web.config"), config.Replace(rsd, ""));
      File.Copy(Path.Combine(repo, "site", "Global.asax"), Path.Combine(dir, "Global.asax"));
      File.Copy(Melmetro.Exe, Path.Combine(dir, "bin", "melmetro.exe"));
      foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
        File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)));
      File.WriteAllText(Path.Combine(dir, "hello.rsd"), "<mirorel:set attr=\"greeting\" value=\"hi [name]\"/><mirorel:push/>\n");
      TcpListener free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      int port = ((IPEndPoint)free.LocalEndpoint).Port;
      free.Stop();
      GatewayClient server = new GatewayClient(null);
      server.C(dir);
      server.V(port);
      server.ec();
      try
      {
        // Served as a file by the site's first settings; its new settings map *.rsd to the script handler.
        var page = Get("http://127.0.0.1:" + port + "/hello.rsd?name=ann");
        Assert.True(page.status == 200 && page.body.Contains("mirorel:set"), page.status + " " + page.body);
        File.WriteAllText(Path.Combine(dir, "web.config"), config);
        for (int i = 0; i < 60 && !page.body.Contains("hi bob"); i++)
        {
          Thread.Sleep(500);
          page = Get("http://127.0.0.1:" + port + "/hello.rsd?@json&name=bob");
        }
        Assert.True(page.status == 200 && page.body.Contains("hi bob"), page.status + " " + page.body);
      }
      finally
      {
        server.ex();
        try { Directory.Delete(dir, true); } catch (IOException) { }
      }
    }
  }
}
