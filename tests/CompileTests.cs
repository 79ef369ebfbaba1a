using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>-@compile: the console writes the code the code builders make of a script, without running it.</summary>
  public class CompileTests : IDisposable
  {
    private readonly string dir;

    public CompileTests()
    {
      dir = Path.Combine(Path.GetTempPath(), "melmetro-compile-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
    }

    public void Dispose()
    {
      Directory.Delete(dir, true);
    }

    private string Script(string name, string text)
    {
      string path = Path.Combine(dir, name);
      File.WriteAllText(path, text);
      return path;
    }

    [Fact]
    public void CompileWritesThePageClassWithACallPerKeyword()
    {
      string s = Script("small.mirorel",
        "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n" +
        "<mirorel:call op=\"fileListDir\">\n" +
        "  <mirorel:push/>\n" +
        "</mirorel:call>\n");
      var r = Melmetro.Run(s, "-@compile", "-dir", dir);
      Assert.Equal(0, r.code);
      Assert.Contains("public class small_mirorel extends MIRORELRootKeyWord", r.output);
      Assert.Contains("protected void exec(MIRORELIntContext ctx)", r.output);
      // Each keyword's source text goes before its call, as a comment.
      Assert.Contains("//<mirorel:set attr=\\\"path\\\" value=\\\"[dir]\\\"/>", r.output);
      Assert.Contains("MIRORELSetKeyWord.Exec(new MIRORELSetKeyWord(null, \"path\", \"[dir]\", null, null), ctx);", r.output);
      Assert.Contains("MIRORELCallKeyWord.Exec(new MIRORELCallKeyword(\"fileListDir\", null, null, \"_meta\"", r.output);
      Assert.Contains("MIRORELPushKeyWord.Exec(new MIRORELPushKeyWord(", r.output);
      // The script is compiled, not run: the folder's listing is not written.
      Assert.DoesNotContain("small.mirorel", r.output);
    }

    [Fact]
    public void SetcCompilesToItsOwnKeywordWithTheRawValue()
    {
      string s = Script("copy.mirorel", "<mirorel:setc attr=\"a\" value=\"[x]\"/>\n");
      var r = Melmetro.Run(s, "-@compile");
      Assert.Equal(0, r.code);
      Assert.Contains("MIRORELSetcKeyWord.Exec(new MIRORELSetcKeyWord(null, \"a\", \"[x]\", null, null), ctx);", r.output);
      Assert.DoesNotContain("MIRORELSetKeyWord", r.output);
    }

    [Fact]
    public void CatchUnderTheScriptGoesIntoProcessException()
    {
      string s = Script("guarded.mirorel",
        "<mirorel:set attr=\"a\" value=\"1\"/>\n" +
        "<mirorel:catch code=\"*\">\n" +
        "  <mirorel:set attr=\"err\" value=\"[_code]\"/>\n" +
        "</mirorel:catch>\n");
      var r = Melmetro.Run(s, "-@compile");
      Assert.Equal(0, r.code);
      string exec = r.output.Substring(0, r.output.IndexOf("processException", StringComparison.Ordinal));
      Assert.Contains("new MIRORELSetKeyWord(null, \"a\", \"1\"", exec);
      Assert.DoesNotContain("MIRORELCatchKeyWord", exec);
      string handler = r.output.Substring(exec.Length);
      Assert.Contains("new MIRORELCatchKeyWord(\"*\")", handler);
      Assert.Contains("new MIRORELSetKeyWord(null, \"err\", \"[_code]\"", handler);
      Assert.Contains("if(!caughtEx) throw exr;", handler);
    }

    [Fact]
    public void TheScriptsCacheGoesIntoTheConstructor()
    {
      string s = Script("cached.mirorel",
        "<mirorel:cache duration=\"5\" file=\"" + Path.Combine(dir, "c.cache") + "\"/>\n" +
        "<mirorel:set attr=\"a\" value=\"1\"/>\n");
      var r = Melmetro.Run(s, "-@compile");
      Assert.Equal(0, r.code);
      string ctor = r.output.Substring(0, r.output.IndexOf("protected void exec", StringComparison.Ordinal));
      Assert.Contains("setCache(", ctor);
      Assert.DoesNotContain("MIRORELCacheKeyWord", r.output.Substring(ctor.Length));
    }

    [Fact]
    public void ALanguageNoBuilderKnowsIsAnError()
    {
      string s = Script("small.mirorel", "<mirorel:set attr=\"a\" value=\"1\"/>\n");
      var r = Melmetro.Run(s, "-@compile", "-@compile-lang", "csharp");
      Assert.Equal(1, r.code);
      Assert.Contains("Unsupported compile language: csharp.", r.error);
      Assert.Equal("", r.output);
    }
      [Fact]
    public void AppCompileWritesAJavaFileForEachScriptUnderTheAppFolder()
    {
      string app = Path.Combine(dir, "app");
      Directory.CreateDirectory(Path.Combine(app, "sub"));
      File.WriteAllText(Path.Combine(app, "small-one.mirorel"), "<mirorel:set attr=\"a\" value=\"1\"/>\n");
      File.WriteAllText(Path.Combine(app, "sub", "two.rsd"), "<mirorel:set attr=\"b\" value=\"2\"/>\n");
      File.WriteAllText(Path.Combine(app, "notes.txt"), "not a script");
      string output = Path.Combine(dir, "out");
      // The console's app folder is the current directory, and the scripts are read from it.
      string cwd = Directory.GetCurrentDirectory();
      Directory.SetCurrentDirectory(app);
      try
      {
        var r = Melmetro.Run("appCompile", "-outputdirectory", output, "-encoding", "utf-8");
        Assert.Equal(0, r.code);
        Assert.Equal(new[] { "small_one_mirorel.java", "two_rsd.java" },
          Array.ConvertAll(Directory.GetFiles(output), f => Path.GetFileName(f)).OrderBy(f => f));
        string code = File.ReadAllText(Path.Combine(output, "small_one_mirorel.java"));
        Assert.Contains("public class small_one_mirorel extends MIRORELRootKeyWord", code);
        Assert.Contains("MIRORELSetKeyWord.Exec(new MIRORELSetKeyWord(null, \"a\", \"1\", null, null), ctx);", code);

        // A second run into the same folder finds the file already there and writes nothing over it.
        r = Melmetro.Run("appCompile", "-outputdirectory", output);
        Assert.Equal(1, r.code);
        Assert.Contains("Duplicate file detected. The file small_one_mirorel.java could not be written.", r.error);
      }
      finally
      {
        Directory.SetCurrentDirectory(cwd);
      }
    }
  }
}
