using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Jobs of the Ciphers part that the build reaches: the [item.attr] formatter; the config setting parser; the
  /// _cookies item of a web request.</summary>
  public class CiphersTests
  {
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

    /// <summary>
    /// The shipped site's handler (site/web.config) with melmetro.exe in its bin, served by the xsp4 stand-in: a
    /// script reads the request's cookies through _cookies and sets the response's.
    /// </summary>
    [Fact]
    public void TheCookiesItemOfAWebRequestReadsTheRequestsCookiesAndSetsTheResponses()
    {
      string repo = System.AppDomain.CurrentDomain.BaseDirectory;
      while (!File.Exists(Path.Combine(repo, "site", "web.config")))
        repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
      string dir = Path.Combine(Path.GetTempPath(), "melmetro-cookies-" + System.Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(dir, "bin"));
      File.Copy(Path.Combine(repo, "site", "web.config"), Path.Combine(dir, "web.config"));
      File.Copy(Melmetro.Exe, Path.Combine(dir, "bin", "melmetro.exe"));
      foreach (string dll in Directory.GetFiles(System.AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
        File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)));
      File.WriteAllText(Path.Combine(dir, "read.rsd"), "<mirorel:set attr=\"theme\" value=\"[_cookies.theme]\"/>\n" +
        "<mirorel:set attr=\"font\" value=\"[_cookies.prefs:font]\"/>\n<mirorel:set attr=\"none\" value=\"[_cookies.none]\"/>\n<mirorel:push/>\n");
      File.WriteAllText(Path.Combine(dir, "write.rsd"), "<mirorel:set item=\"_cookies\" attr=\"prefs:lang\" value=\"de\"/>\n<mirorel:push/>\n");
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
        server.StandardOutput.ReadLine();
        var read = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/read.rsd?@json");
        read.Timeout = 120000;
        read.Headers.Add("Cookie", "theme=dark; prefs=font=mono&size=2");
        using (var response = (HttpWebResponse)read.GetResponse())
        using (var reader = new StreamReader(response.GetResponseStream()))
          // A cookie or subkey the request does not have reads as "".
          Assert.Equal("{\"items\":[{\"font\":\"mono\",\"none\":\"\",\"theme\":\"dark\"}]}", reader.ReadToEnd().Trim());
        var write = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/write.rsd?@json");
        write.Timeout = 120000;
        using (var response = (HttpWebResponse)write.GetResponse())
          Assert.Contains("prefs=lang=de", response.Headers["Set-Cookie"]);
      }
      finally
      {
        if (!server.HasExited) server.Kill();
        server.WaitForExit();
        Directory.Delete(dir, true);
      }
    }
  }
}
