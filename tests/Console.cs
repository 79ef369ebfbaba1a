using System.Diagnostics;
using System.IO;
using Xunit;

// Mono's test host has crashed here when several tests run melmetro.exe and native calls side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelmeTro.Tests
{
  /// <summary>Runs melmetro.exe as a user does, under mono, and returns what it printed.</summary>
  public static class Melmetro
  {
    public static string Exe
    {
      get { return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "melmetro.exe"); }
    }

    public static (int code, string output, string error) Run(params string[] args)
    {
      var info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", System.Array.ConvertAll(args, a => "\"" + a + "\"")))
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
      };
      using (var p = Process.Start(info))
      {
        var err = p.StandardError.ReadToEndAsync();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return (p.ExitCode, output, err.Result);
      }
    }
  }

  /// <summary>
  /// The X display of the WinForms tests: DISPLAY where one is set, else one Xvfb for the whole run
  /// (WinForms keeps its X connection until the process ends; Xvfb ends 5 s after its last client).
  /// </summary>
  public static class XDisplay
  {
    public static void Ensure()
    {
      if (System.Environment.GetEnvironmentVariable("DISPLAY") != null) return;
      Process.Start(new ProcessStartInfo("Xvfb", ":93 -nolisten tcp -terminate 5") { UseShellExecute = false });
      System.Threading.Thread.Sleep(1500);
      System.Environment.SetEnvironmentVariable("DISPLAY", ":93");
    }
  }

  public class StartTests
  {
    [Fact]
    public void HelpPrintsHeaderAndUsage()
    {
      var r = Melmetro.Run("--help");
      Assert.Equal(0, r.code);
      Assert.Contains("version", r.output);
      Assert.Contains("MelmeTro Console Usage", r.output);
    }
  }
}
