using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Feed URLs and feed operations from the console, each test serving its own feed on 127.0.0.1.</summary>
  public class FeedTests
  {
    const string Rss = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>News</title><link>http://example.com/</link>"
      + "<description>d</description><item><title>Beta</title><link>http://example.com/b</link><guid>b</guid></item>"
      + "<item><title>Alpha</title><link>http://example.com/a</link><guid>a</guid></item></channel></rss>";

    const string Atom = "<?xml version=\"1.0\"?><feed xmlns=\"http://www.w3.org/2005/Atom\"><title>A</title><id>urn:f</id>"
      + "<entry><title>Gamma</title><id>urn:g</id><summary>third</summary></entry></feed>";

    /// <summary>Serves the pages (path -> body) over HTTP until disposed; Url is its base.</summary>
    sealed class Server : System.IDisposable
    {
      readonly HttpListener listener = new HttpListener();
      public readonly string Url;
      /// <summary>Milliseconds each answer waits before it is sent.</summary>
      public int Delay;

      public Server(params string[] pathsAndBodies)
      {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(() =>
        {
          while (listener.IsListening)
          {
            HttpListenerContext c;
            try { c = listener.GetContext(); } catch { return; }
            string body = null;
            for (int i = 0; i < pathsAndBodies.Length; i += 2)
              if (c.Request.Url.AbsolutePath == "/" + pathsAndBodies[i]) body = pathsAndBodies[i + 1];
            Thread.Sleep(Delay);
            c.Response.StatusCode = body == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
          }
        }) { IsBackground = true }.Start();
      }

      public void Dispose() { listener.Close(); }
    }

    [Fact]
    public void FeedUrlWritesItsItemsInEachFormat()
    {
      using (var s = new Server("feed.rss", Rss))
      {
        var r = Melmetro.Run(s.Url + "feed.rss");
        Assert.Equal(0, r.code);
        Assert.Matches(@"rss:title\s+: Beta", r.output);
        Assert.Matches(@"rss:title\s+: Alpha", r.output);

        r = Melmetro.Run(s.Url + "feed.rss", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"rss:title\":\"Alpha\"", r.output);

        r = Melmetro.Run(s.Url + "feed.rss", "-@rss");
        Assert.Equal(0, r.code);
        Assert.Contains("<title>Beta</title>", r.output);

        r = Melmetro.Run(s.Url + "feed.rss", "-@atom");
        Assert.Equal(0, r.code);
        Assert.Contains("<feed xmlns=\"http://www.w3.org/2005/Atom\"", r.output);
      }
    }

    [Fact]
    public void PhonePageEscapesAnItemsDescriptionAsTheHtmlTableDoes()
    {
      using (var s = new Server("feed.rss", "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>News</title>"
        + "<item><title>Beta</title><description>a &lt;b&gt; c</description></item></channel></rss>"))
      {
        var r = Melmetro.Run(s.Url + "feed.rss", "-@format", "phone");
        Assert.Equal(0, r.code);
        Assert.Contains("a &lt;b&gt; c", r.output);
      }
    }

    [Fact]
    public void PhonePageGivesAnItemWithAnInfoUrlOneHeadingLinkingToIt()
    {
      string script = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "phone-" + System.Guid.NewGuid().ToString("N") + ".mirorel");
      System.IO.File.WriteAllText(script, "<mirorel:set attr=\"rss:title\" value=\"Alpha\"/>\n"
        + "<mirorel:set attr=\"mirorel:infourl\" value=\"http://example.com/a\"/>\n<mirorel:push/>\n");
      var r = Melmetro.Run(script, "-@format", "phone");
      System.IO.File.Delete(script);
      Assert.Equal(0, r.code);
      Assert.Single(System.Text.RegularExpressions.Regex.Matches(r.output, "ui-li-heading"));
      Assert.Contains("<h3 class=\"ui-li-heading\"><a href=\"http://example.com/a\" rel=\"external\">Alpha", r.output);
    }

    [Fact]
    public void FeedSortOrdersTheItems()
    {
      using (var s = new Server("feed.rss", Rss))
      {
        var r = Melmetro.Run("feedSort", "-feed", s.Url + "feed.rss", "-sort", "rss:title", "-@json");
        Assert.Equal(0, r.code);
        Assert.True(r.output.IndexOf("Alpha") < r.output.IndexOf("Beta"), r.output);
        Assert.Equal(2, r.output.Split(new[] { "\"rss:title\"" }, System.StringSplitOptions.None).Length - 1);
      }
    }

    [Fact]
    public void FeedGetWritesTheFeedsItems()
    {
      using (var s = new Server("feed.atom", Atom))
      {
        var r = Melmetro.Run("feedGet", "-feed", s.Url + "feed.atom", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"atom:title\":\"Gamma\"", r.output);
        Assert.Contains("\"atom:summary\":\"third\"", r.output);
      }
    }

    [Fact]
    public void FeedConcatTakesRepeatedFeeds()
    {
      using (var s = new Server("feed.rss", Rss, "feed.atom", Atom))
      {
        var r = Melmetro.Run("feedConcat", "-feed", s.Url + "feed.rss", "-feed", s.Url + "feed.atom", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"rss:title\":\"Beta\"", r.output);
        Assert.Contains("\"atom:title\":\"Gamma\"", r.output);
        Assert.Contains("\"feed:source\":\"" + s.Url + "feed.atom\"", r.output);
      }
    }

    const string Rss2 = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Other</title><link>http://example.com/</link>"
      + "<description>d2</description><item><title>Alpha</title><link>http://example.com/a</link><guid>a</guid></item></channel></rss>";

    [Fact]
    public void FeedUnionCommonAndDiffCompareFeeds()
    {
      using (var s = new Server("feed.rss", Rss, "other.rss", Rss2))
      {
        var r = Melmetro.Run("feedUnion", "-feed", s.Url + "feed.rss", "-feed", s.Url + "other.rss", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"feed:count\":\"2\"", r.output);

        r = Melmetro.Run("feedCommon", "-feed", s.Url + "feed.rss", "-feed", s.Url + "other.rss", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("Alpha", r.output);
        Assert.DoesNotContain("Beta", r.output);

        r = Melmetro.Run("feedDiff", "-feed", s.Url + "feed.rss", "-base", s.Url + "other.rss", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("Beta", r.output);
        Assert.DoesNotContain("Alpha", r.output);
      }
    }

    [Fact]
    public void FeedRangeSearchAndJoinSelectItems()
    {
      using (var s = new Server("feed.rss", Rss, "other.rss", Rss2))
      {
        var r = Melmetro.Run("feedRange", "-feed", s.Url + "feed.rss", "-first", "1", "-last", "1", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("Alpha", r.output);
        Assert.DoesNotContain("Beta", r.output);

        r = Melmetro.Run("feedSearch", "-feed", s.Url + "feed.rss", "-query", "beta", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"feed:match\":\"rss:title\"", r.output);
        Assert.DoesNotContain("Alpha", r.output);

        r = Melmetro.Run("feedJoin", "-master", s.Url + "feed.rss", "-detail", s.Url + "other.rss", "-jointype", "Inner Join",
          "-master:attr", "rss:guid", "-detail:attr", "rss:guid", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"rss:title_detail\":\"Alpha\"", r.output);
        Assert.DoesNotContain("Beta", r.output);
      }
    }

    [Fact]
    public void FeedDiffKeepsFeedItemsThatLackTheFilterAttribute()
    {
      // No item has rss:author, so no feed item matches a base item.
      using (var s = new Server("feed.rss", Rss, "other.rss", Rss2))
      {
        var r = Melmetro.Run("feedDiff", "-feed", s.Url + "feed.rss", "-base", s.Url + "other.rss", "-filter", "rss:author", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("Beta", r.output);
        Assert.Contains("Alpha", r.output);
      }
    }

    [Fact]
    public void LeftOuterJoinKeepsAnUnmatchedMasterWhenAnotherMatchesTwice()
    {
      const string Rss3 = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>T</title><link>http://example.com/</link><description>d</description>"
        + "<item><title>A1</title><guid>a</guid></item><item><title>A2</title><guid>a</guid></item></channel></rss>";
      using (var s = new Server("feed.rss", Rss, "two.rss", Rss3))
      {
        var r = Melmetro.Run("feedJoin", "-master", s.Url + "feed.rss", "-detail", s.Url + "two.rss", "-jointype", "Left Outer Join",
          "-master:attr", "rss:guid", "-detail:attr", "rss:guid", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"rss:title\":\"Beta\"", r.output);
      }
    }

    [Fact]
    public void JoinGreaterThanPairsAMasterWithTheSmallerDetails()
    {
      const string Master = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>M</title><link>http://example.com/</link><description>d</description>"
        + "<item><title>Five</title><guid>5</guid></item></channel></rss>";
      const string Detail = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>D</title><link>http://example.com/</link><description>d</description>"
        + "<item><title>Three</title><guid>3</guid></item><item><title>Seven</title><guid>7</guid></item></channel></rss>";
      using (var s = new Server("m.rss", Master, "d.rss", Detail))
      {
        var r = Melmetro.Run("feedJoin", "-master", s.Url + "m.rss", "-detail", s.Url + "d.rss", "-jointype", "Inner Join",
          "-master:attr", "rss:guid", "-conditionop", ">", "-detail:attr", "rss:guid", "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"rss:title_detail\":\"Three\"", r.output);
        Assert.DoesNotContain("Seven", r.output);
      }
    }

    [Fact]
    public void FeedSaveWritesTheFeedToAFile()
    {
      using (var s = new Server("feed.rss", Rss))
      {
        string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "feedsave-" + System.Guid.NewGuid() + ".xml");
        try
        {
          var r = Melmetro.Run("feedSave", "-feed", s.Url + "feed.rss", "-file", file);
          Assert.Equal(0, r.code);
          Assert.Matches(@"feed:items\s+: 2", r.output);
          Assert.Contains("<title>Alpha</title>", System.IO.File.ReadAllText(file));
        }
        finally
        {
          System.IO.File.Delete(file);
        }
      }
    }

    [Fact]
    public void FileFeedKeepsTheCapitalsOfItsPath()
    {
      string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "melmetro-Feeds-" + System.Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(dir);
      try
      {
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "News.rss"), Rss);
        var r = Melmetro.Run("feedGet", "-feed", "file://" + System.IO.Path.Combine(dir, "News.rss"), "-@json");
        Assert.Equal(0, r.code);
        Assert.Contains("\"rss:title\":\"Beta\"", r.output);
      }
      finally { System.IO.Directory.Delete(dir, true); }
    }

    [Fact]
    public void NoLocalRefusesALocalFeed()
    {
      var r = Melmetro.Run("feedGet", "-feed", "/tmp/feed.rss", "-nolocal", "true");
      Assert.Equal(1, r.code);
      Assert.Contains("feed:access_to_local_feed_denied", r.error);
    }

    [Fact]
    public void MissingFeedInputIsAnError()
    {
      var r = Melmetro.Run("feedGet");
      Assert.Equal(1, r.code);
      Assert.Contains("The attribute feed is required by feedGet", r.error);
    }

    [Fact]
    public void UnreachableUrlIsAnError()
    {
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      int port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      var r = Melmetro.Run("http://127.0.0.1:" + port + "/feed.rss");
      Assert.Equal(1, r.code);
      Assert.Contains("mirorel:remote_feed_call", r.error);
    }

    [Fact]
    public void HttpTimeoutReachesTheRequest()
    {
      using (var s = new Server("feed.rss", Rss) { Delay = 4000 })
      {
        var r = Melmetro.Run(s.Url + "feed.rss", "-@http-timeout", "1");
        Assert.Equal(1, r.code);
        Assert.Contains("mirorel:remote_feed_call", r.error);
        Assert.Contains("Timeout: the response did not arrive within 1 seconds", r.error);
      }
    }

    [Fact]
    public void PageThatIsNotAFeedIsAnError()
    {
      using (var s = new Server("page.html", "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>x</title></head><body><p>Hi<br></p></body></html>"))
      {
        var r = Melmetro.Run(s.Url + "page.html");
        Assert.Equal(1, r.code);
        Assert.Contains("Could not parse the incoming feed", r.error);
      }
    }

    /// <summary>Answers every request with the feed and keeps each request's head (line and headers).</summary>
    sealed class Recorder : System.IDisposable
    {
      readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      public readonly System.Collections.Concurrent.ConcurrentQueue<string> Heads = new System.Collections.Concurrent.ConcurrentQueue<string>();
      public readonly int Port;

      public Recorder()
      {
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(() =>
        {
          while (true)
          {
            TcpClient c;
            try { c = listener.AcceptTcpClient(); } catch { return; }
            using (c)
            {
              var stream = c.GetStream();
              var head = new StringBuilder();
              while (!head.ToString().Contains("\r\n\r\n"))
              {
                int b = stream.ReadByte();
                if (b < 0) break;
                head.Append((char)b);
              }
              Heads.Enqueue(head.ToString());
              byte[] body = Encoding.UTF8.GetBytes(Rss);
              byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/rss+xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
              stream.Write(answer, 0, answer.Length);
              stream.Write(body, 0, body.Length);
            }
          }
        }) { IsBackground = true }.Start();
      }

      public void Dispose() { listener.Stop(); }
    }

    [Fact]
    public void AuthAndProxyInputsReachTheRequest()
    {
      using (var r = new Recorder())
      {
        string url = "http://127.0.0.1:" + r.Port + "/feed.rss";
        var run = Melmetro.Run("feedGet", "-feed", url, "-user", "u", "-password", "p", "-auth", "BASIC");
        Assert.True(run.code == 0, run.output + run.error);
        Assert.Contains("Alpha", run.output);
        string head;
        Assert.True(r.Heads.TryDequeue(out head));
        Assert.Contains("Authorization: Basic dTpw", head);

        // Through a proxy: the request line names the whole URL, and the proxy's own credentials go along.
        run = Melmetro.Run("feedGet", "-feed", "http://feeds.melmetro.test/feed.rss", "-proxy_server", "127.0.0.1",
          "-proxy_port", "" + r.Port, "-proxy_user", "pu", "-proxy_password", "pp", "-proxy_authscheme", "BASIC");
        Assert.True(run.code == 0, run.output + run.error);
        Assert.Contains("Alpha", run.output);
        Assert.True(r.Heads.TryDequeue(out head));
        Assert.StartsWith("GET http://feeds.melmetro.test/feed.rss HTTP/1.1", head);
        Assert.Contains("Proxy-Authorization: Basic cHU6cHA=", head);
      }
    }
  }
}
