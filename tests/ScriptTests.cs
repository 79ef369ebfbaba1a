using System;
using System.IO;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Script files run from the console: each test writes a small script into its own folder and runs it.</summary>
  public class ScriptTests : IDisposable
  {
    private readonly string dir;

    public ScriptTests()
    {
      dir = Path.Combine(Path.GetTempPath(), "melmetro-script-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(dir, "files"));
      File.WriteAllText(Path.Combine(dir, "files", "one.txt"), "1");
      File.WriteAllText(Path.Combine(dir, "files", "two.log"), "2");
      File.WriteAllText(Path.Combine(dir, "files", "Err.txt"), "3");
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
    public void SetSubstitutesAnInputFromTheCommandLine()
    {
      string s = Script("greet.mirorel",
        "<mirorel:set attr=\"greeting\" value=\"Hello [name]\"/>\n" +
        "<mirorel:set attr=\"short\" value=\"[name | lower]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s, "-name", "Ann");
      Assert.Equal(0, r.code);
      Assert.Contains("Hello Ann", r.output);
      Assert.Contains("ann", r.output);
    }

    [Fact]
    public void HelpPrintsTheScriptsInfoWithoutRunningIt()
    {
      string s = Script("info.mirorel",
        "<mirorel:info title=\"Greet\" desc=\"Says hello to a name.\">\n" +
        "  <input name=\"name\" desc=\"Who to greet.\"/>\n" +
        "</mirorel:info>\n" +
        "<mirorel:set attr=\"greeting\" value=\"Hello [name]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s, "--help");
      Assert.Equal(0, r.code);
      Assert.Contains("Says hello to a name.", r.output);
      Assert.Contains("Who to greet.", r.output);
      Assert.DoesNotContain("Hello", r.output);
    }

    [Fact]
    public void CallTakesTheSetInputsAndPushesAllButTheEqualItem()
    {
      // The help page's mirorel:equals example: every file but the one named is pushed.
      string s = Script("list.mirorel",
        "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n" +
        "<mirorel:call op=\"fileListDir\">\n" +
        "  <mirorel:equals attr=\"file:name\" value=\"Err.txt\">\n" +
        "  <mirorel:else>\n" +
        "    <mirorel:push/>\n" +
        "  </mirorel:else>\n" +
        "  </mirorel:equals>\n" +
        "</mirorel:call>\n");
      var r = Melmetro.Run(s, "-dir", Path.Combine(dir, "files"));
      Assert.Equal(0, r.code);
      Assert.Contains("one.txt", r.output);
      Assert.Contains("two.log", r.output);
      Assert.DoesNotContain("Err.txt", r.output);
      Assert.DoesNotContain("list.mirorel", r.output);
    }

    [Fact]
    public void IfRunsItsBodyOrItsElse()
    {
      string s = Script("if.mirorel",
        "<mirorel:if attr=\"n\" value=\"2\" operator=\"greaterthan\">\n" +
        "  <mirorel:set attr=\"size\" value=\"big\"/>\n" +
        "<mirorel:else>\n" +
        "  <mirorel:set attr=\"size\" value=\"small\"/>\n" +
        "</mirorel:else>\n" +
        "</mirorel:if>\n" +
        "<mirorel:push/>\n");
      var big = Melmetro.Run(s, "-n", "5");
      var small = Melmetro.Run(s, "-n", "1");
      Assert.Equal(0, big.code);
      Assert.Contains("big", big.output);
      Assert.Equal(0, small.code);
      Assert.Contains("small", small.output);
      Assert.DoesNotContain("big", small.output);
    }

    [Fact]
    public void EnumWalksAListAndARange()
    {
      string s = Script("enum.mirorel",
        "<mirorel:set attr=\"colors\" value=\"violet,indigo,blue\"/>\n" +
        "<mirorel:enum list=\"[colors]\" separator=\",\">\n" +
        "  <mirorel:set attr=\"out.color#\" value=\"[_index]:[_value]\"/>\n" +
        "</mirorel:enum>\n" +
        "<mirorel:enum range=\"c..a\">\n" +
        "  <mirorel:set attr=\"out.letter#\" value=\"[_value]\"/>\n" +
        "</mirorel:enum>\n" +
        "<mirorel:push item=\"out\"/>\n");
      var r = Melmetro.Run(s);
      Assert.Equal(0, r.code);
      Assert.Contains("1:violet", r.output);
      Assert.Contains("3:blue", r.output);
      Assert.Matches("c[\\s\\S]*b[\\s\\S]*a", r.output.Substring(r.output.IndexOf("letter")));
    }

    [Fact]
    public void CatchTakesAThrownErrorAndAFailedCall()
    {
      string s = Script("try.mirorel",
        "<mirorel:try>\n" +
        "  <mirorel:throw code=\"myerror\" description=\"thedescription\"/>\n" +
        "  <mirorel:catch code=\"myerror\">\n" +
        "    <mirorel:set attr=\"out.thrown\" value=\"[_code]: [_description]\"/>\n" +
        "  </mirorel:catch>\n" +
        "</mirorel:try>\n" +
        "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n" +
        "<mirorel:try>\n" +
        "  <mirorel:call op=\"fileListDir\"/>\n" +
        "  <mirorel:catch code=\"*\">\n" +
        "    <mirorel:set attr=\"out.failed\" value=\"[_code]\"/>\n" +
        "  </mirorel:catch>\n" +
        "</mirorel:try>\n" +
        "<mirorel:push item=\"out\"/>\n");
      var r = Melmetro.Run(s, "-dir", Path.Combine(dir, "none"));
      Assert.Equal(0, r.code);
      Assert.Contains("myerror: thedescription", r.output);
      Assert.Contains("file:listdir", r.output);
    }

    [Fact]
    public void PushAfterACallReachesTheOutput()
    {
      string s = Script("after.mirorel",
        "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n" +
        "<mirorel:call op=\"fileListDir\">\n" +
        "  <mirorel:first><mirorel:set attr=\"out.first\" value=\"found [file:name]\"/></mirorel:first>\n" +
        "</mirorel:call>\n" +
        "<mirorel:push item=\"out\"/>\n");
      var r = Melmetro.Run(s, "-dir", Path.Combine(dir, "files"));
      Assert.Equal(0, r.code);
      Assert.Contains("found ", r.output);
    }

    [Fact]
    public void PushTakesItsTitleAndItsBodyAsDescription()
    {
      // The help page's mirorel:push example: the body of the push becomes the item's description.
      string s = Script("push.mirorel",
        "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n" +
        "<mirorel:call op=\"fileListDir?mask=*.log\">\n" +
        "  <mirorel:push title=\"[file:name]\">Log [file:name] pushed.</mirorel:push>\n" +
        "</mirorel:call>\n");
      var r = Melmetro.Run(s, "-dir", Path.Combine(dir, "files"));
      Assert.Equal(0, r.code);
      Assert.Contains("Log two.log pushed.", r.output);
      Assert.Matches("rss:title\\s*: two.log\\s", r.output);
      Assert.DoesNotContain("one.txt", r.output);
    }

    [Fact]
    public void LooseTextAndPrintReachTheConsole()
    {
      // The help pages' mirorel:enum / mirorel:print examples print text, not items.
      string s = Script("print.mirorel",
        "Hello [name]\n" +
        "<mirorel:enum list=\"a,b\" separator=\",\">\n" +
        "  <mirorel:print>Color [_index]: [_value]</mirorel:print>\n" +
        "</mirorel:enum>\n");
      var r = Melmetro.Run(s, "-name", "Ann");
      Assert.Equal(0, r.code);
      Assert.Contains("Hello Ann", r.output);
      Assert.Contains("Color 1: a", r.output);
      Assert.Contains("Color 2: b", r.output);
    }

    [Fact]
    public void CatchGivesTheThrownDetails()
    {
      // The help page's mirorel:try example.
      string s = Script("details.mirorel",
        "<mirorel:try>\n" +
        "  <mirorel:throw code=\"myerror\" description=\"thedescription\" details=\"Other Details.\"/>\n" +
        "  <mirorel:catch code=\"myerror\">\n" +
        "    <mirorel:set attr=\"mirorel:ecode\" value=\"[_code]\"/>\n" +
        "    <mirorel:set attr=\"mirorel:emessage\" value=\"[_description]: [_details]\"/>\n" +
        "    <mirorel:push/>\n" +
        "  </mirorel:catch>\n" +
        "</mirorel:try>\n");
      var r = Melmetro.Run(s);
      Assert.Equal(0, r.code);
      Assert.Matches("mirorel:ecode\\s*: myerror\\s", r.output);
      Assert.Contains("thedescription: Other Details.", r.output);
    }

    [Fact]
    public void ToUpperReplaceAndIsNullAreFoundFromAScript()
    {
      string s = Script("formatters.mirorel",
        "<mirorel:set attr=\"up\" value=\"[name | toupper]\"/>\n" +
        "<mirorel:set attr=\"swapped\" value=\"[name | replace('n', 'N')]\"/>\n" +
        "<mirorel:set attr=\"missing\" value=\"[nothing | isnull('none')]\"/>\n" +
        "<mirorel:set attr=\"present\" value=\"[name | isnull('none')]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s, "-name", "ann");
      Assert.Equal(0, r.code);
      Assert.Matches("up\\s*: ANN\\s", r.output);
      Assert.Matches("swapped\\s*: aNN\\s", r.output);
      Assert.Matches("missing\\s*: none\\s", r.output);
      Assert.Matches("present\\s*: ann\\s", r.output);
    }

    [Fact]
    public void StringFormattersFromTheRegistryRunFromAScript()
    {
      string s = Script("strings.mirorel",
        "<mirorel:set attr=\"low\" value=\"[name | tolower]\"/>\n" +
        "<mirorel:set attr=\"part\" value=\"[name | substring(4)]\"/>\n" +
        "<mirorel:set attr=\"size\" value=\"[name | getlength]\"/>\n" +
        "<mirorel:set attr=\"starts\" value=\"[name | startswith('Ann')]\"/>\n" +
        "<mirorel:set attr=\"swap\" value=\"[name | replace2('LEE', 'Lee')]\"/>\n" +
        "<mirorel:set attr=\"at\" value=\"[name | indexof('L')]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s, "-name", "Ann LEE");
      Assert.Equal(0, r.code);
      Assert.Matches("low\\s*: ann lee\\s", r.output);
      Assert.Matches("part\\s*: LEE\\s", r.output);
      Assert.Matches("size\\s*: 7\\s", r.output);
      Assert.Matches("starts\\s*: true\\s", r.output);
      Assert.Matches("swap\\s*: Ann Lee\\s", r.output);
      Assert.Matches("at\\s*: 4\\s", r.output);
    }

    [Fact]
    public void HtmlAndUrlEncodingFormattersRunFromAScript()
    {
      string s = Script("encode.mirorel",
        "<mirorel:set attr=\"x\" value=\"a&lt;b &amp; c\"/>\n" +
        "<mirorel:set attr=\"html\" value=\"[x | htmlencode]\"/>\n" +
        "<mirorel:set attr=\"url\" value=\"[x | urlencode]\"/>\n" +
        "<mirorel:set attr=\"back\" value=\"[url | urldecode]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s, "-@json");
      Assert.Equal(0, r.code);
      Assert.Contains("\"html\":\"a&lt;b &amp; c\"", r.output);
      Assert.Contains("\"url\":\"a%3Cb%20%26%20c\"", r.output);
      Assert.Contains("\"back\":\"a<b & c\"", r.output);
    }

    [Fact]
    public void ConditionalAndDefaultFormattersRunFromAScript()
    {
      string s = Script("conditions.mirorel",
        "<mirorel:set attr=\"x\" value=\"abc\"/>\n" +
        "<mirorel:set attr=\"flag\" value=\"true\"/>\n" +
        "<mirorel:set attr=\"fallback\" value=\"[nothing | def('z')]\"/>\n" +
        "<mirorel:set attr=\"kept\" value=\"[x | def('z')]\"/>\n" +
        "<mirorel:set attr=\"same\" value=\"[x | equals('abc','yes','no')]\"/>\n" +
        "<mirorel:set attr=\"other\" value=\"[x | equals('abd','yes','no')]\"/>\n" +
        "<mirorel:set attr=\"on\" value=\"[flag | iftrue('on','off')]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s);
      Assert.Equal(0, r.code);
      Assert.Matches("fallback\\s*: z\\s", r.output);
      Assert.Matches("kept\\s*: abc\\s", r.output);
      Assert.Matches("same\\s*: yes\\s", r.output);
      Assert.Matches("other\\s*: no\\s", r.output);
      Assert.Matches("on\\s*: on\\s", r.output);
    }

    [Fact]
    public void NumberAndDateFormattersRunFromAScript()
    {
      string s = Script("numbers.mirorel",
        "<mirorel:set attr=\"n\" value=\"2.5\"/>\n" +
        "<mirorel:set attr=\"d\" value=\"2024-02-29\"/>\n" +
        "<mirorel:set attr=\"sum\" value=\"[n | add('1.25')]\"/>\n" +
        "<mirorel:set attr=\"times\" value=\"[n | multiply('4')]\"/>\n" +
        "<mirorel:set attr=\"rounded\" value=\"[sum | round('1')]\"/>\n" +
        "<mirorel:set attr=\"fixed\" value=\"[n | decimal('2')]\"/>\n" +
        "<mirorel:set attr=\"yr\" value=\"[d | year]\"/>\n" +
        "<mirorel:set attr=\"mon\" value=\"[d | month]\"/>\n" +
        "<mirorel:set attr=\"leap\" value=\"[yr | isleap]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s);
      Assert.Equal(0, r.code);
      Assert.Matches("sum\\s*: 3.75\\s", r.output);
      Assert.Matches("times\\s*: 10\\s", r.output);
      Assert.Matches("rounded\\s*: 3.8\\s", r.output);
      Assert.Matches("fixed\\s*: 2.50\\s", r.output);
      Assert.Matches("yr\\s*: 2024\\s", r.output);
      Assert.Matches("mon\\s*: 2\\s", r.output);
      Assert.Matches("leap\\s*: true\\s", r.output);
    }

    [Fact]
    public void AnUnknownFormatterExitsWithOne()
    {
      var r = Melmetro.Run(Script("unknown.mirorel",
        "<mirorel:set attr=\"x\" value=\"abc\"/>\n" +
        "<mirorel:set attr=\"y\" value=\"[x | nosuchformatter]\"/>\n" +
        "<mirorel:push/>\n"));
      Assert.Equal(1, r.code);
      Assert.Contains("The formatter 'nosuchformatter' could not be found.", r.error);
    }

    [Fact]
    public void ScriptErrorsExitWithOne()
    {
      var unknown = Melmetro.Run(Script("bad.mirorel", "<mirorel:bogus attr=\"x\"/>\n"));
      Assert.Equal(1, unknown.code);
      Assert.Contains("bogus", unknown.error);

      string failing = Script("fail.mirorel",
        "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n" +
        "<mirorel:call op=\"fileListDir\"><mirorel:push/></mirorel:call>\n");
      var r = Melmetro.Run(failing, "-dir", Path.Combine(dir, "none"));
      Assert.Equal(1, r.code);
      Assert.Contains("file:listdir", r.error);

      var missing = Melmetro.Run(Path.Combine(dir, "nosuch.mirorel"));
      Assert.Equal(1, missing.code);
      Assert.Contains("Unknown operation", missing.error);
    }
  }
}
