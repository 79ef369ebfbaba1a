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
    public void TextBetweenTwoTagsIsPrinted()
    {
      var r = Melmetro.Run(Script("text.mirorel", "<mirorel:set attr=\"a\" value=\"1\"/>hello<mirorel:set attr=\"b\" value=\"2\"/>world"));
      Assert.Equal(0, r.code);
      Assert.Equal("helloworld", r.output.Trim());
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
    public void HelpKeepsAQuoteInTheScriptsDescription()
    {
      string s = Script("quote.mirorel",
        "<mirorel:info title=\"Quote\" desc=\"Says &quot;hi&quot; &amp; waves.\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s, "--help");
      Assert.Equal(0, r.code);
      Assert.Contains("Says \"hi\" & waves.", r.output);
    }

    [Fact]
    public void InfoInputsTakeTheirDefaultsAndAreRequired()
    {
      string s = Script("hello.mirorel",
        "<mirorel:info title=\"Hello\"><input name=\"name\" def=\"World\"/><input name=\"lang\" required=\"true\"/></mirorel:info>\n" +
        "<mirorel:set attr=\"greeting\" value=\"Hello [name] in [lang]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s, "-lang", "en");
      Assert.Equal(0, r.code);
      Assert.Contains("Hello World in en", r.output);
      r = Melmetro.Run(s);
      Assert.Equal(1, r.code);
      Assert.Contains("The attribute lang is required by hello.mirorel", r.error);
      // Through mirorel:call the called script's defaults apply too.
      string c = Script("call.mirorel",
        "<mirorel:set attr=\"in.lang\" value=\"fr\"/>\n" +
        "<mirorel:call op=\"" + s + "\" input=\"in\"><mirorel:push/></mirorel:call>\n");
      r = Melmetro.Run(c);
      Assert.Equal(0, r.code);
      Assert.Contains("Hello World in fr", r.output);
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
    public void ExprFormatterGivesAComparisonInParenthesesAsTrueOrFalse()
    {
      string s = Script("expr.mirorel",
        "<mirorel:set attr=\"v\" value=\"[_ | expr('(2 &gt; 1)')]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s, "-@json");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Contains("\"v\":\"true\"", r.output);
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
    public void HighlightWordKeepsTheCaseOfEachMatch()
    {
      string s = Script("highlight.mirorel",
        "<mirorel:set attr=\"x\" value=\"Hello world, hello\"/>\n" +
        "<mirorel:set attr=\"h\" value=\"[x | highlightword('hello')]\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(s, "-@json");
      Assert.Equal(0, r.code);
      Assert.Contains("\"h\":\"<span style='background-color:#FFFF00'>Hello<\\/span> world, <span style='background-color:#FFFF00'>hello<\\/span>\"", r.output);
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

      var malformed = Melmetro.Run(Script("malformed.mirorel", "<mirorel:set attr=\"x\" value=\"[y | lower\"/>\n"));
      Assert.Equal(1, malformed.code);
      Assert.Contains("Malformed formatter", malformed.error);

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

    [Fact]
    public void SetTakesItsBodySetmItsLinesSetcItsTextAndUnsetDrops()
    {
      // The help pages' mirorel:set, setm, setc and unset examples.
      string s = Script("setters.mirorel",
        "<mirorel:set item=\"input\" attr=\"message\">\n" +
        "  Dear [name],\n" +
        "  Please confirm by [date].\n" +
        "</mirorel:set>\n" +
        "<mirorel:setm item=\"input\">\n" +
        "company = ContactCompany\n" +
        "includespace = \" This string has a leading space\"\n" +
        "</mirorel:setm>\n" +
        "<mirorel:setc item=\"input\" attr=\"xpath\" value=\"/root/book[1]/@name\" />\n" +
        "<mirorel:push item=\"input\"/>\n" +
        "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n" +
        "<mirorel:call op=fileListDir?mask=*.log>\n" +
        "  <mirorel:unset attr=file:size/>\n" +
        "  <mirorel:push/>\n" +
        "</mirorel:call>\n");
      var r = Melmetro.Run(s, "-name", "Ann", "-date", "Friday", "-dir", Path.Combine(dir, "files"), "-@json");
      Assert.Equal(0, r.code);
      Assert.Contains("Dear Ann,\\n  Please confirm by Friday.", r.output);
      Assert.Contains("\"company\":\"ContactCompany\"", r.output);
      Assert.Contains("\"includespace\":\" This string has a leading space\"", r.output);
      Assert.Contains("\"xpath\":\"/root/book[1]/@name\"", r.output);
      Assert.Contains("\"file:name\":\"two.log\"", r.output);
      Assert.DoesNotContain("file:size", r.output);
    }

    [Fact]
    public void CallReadsItsInputItemAndTheQueryStringAndNamesItsOutputsByDepth()
    {
      // The help page's mirorel:call examples: in= replaces the default item, the query string
      // overrides the input item, and nested calls read each other's items as _out1 and _out2.
      string s = Script("inputs.mirorel",
        "<mirorel:set attr=\"mask\" value=\"*.* -- Will be ignored --\"/>\n" +
        "<mirorel:set attr=\"myinput.mask\" value=\"*.txt -- will be overridden --\"/>\n" +
        "<mirorel:set attr=\"myinput.path\" value=\"[dir]\"/>\n" +
        "<mirorel:call op=\"fileListDir?mask=*.log\" in=\"myinput\">\n" +
        "  <mirorel:call op=\"fileListDir?mask=one.*\" in=\"myinput\">\n" +
        "    <mirorel:set attr=\"out.pair\" value=\"[_out1.file:name]/[_out2.file:name]\"/>\n" +
        "  </mirorel:call>\n" +
        "</mirorel:call>\n" +
        "<mirorel:push item=\"out\"/>\n");
      var r = Melmetro.Run(s, "-dir", Path.Combine(dir, "files"));
      Assert.Equal(0, r.code);
      Assert.Matches("pair\\s*: two.log/one.txt\\s", r.output);
    }

    [Fact]
    public void SelectRunsTheMatchingCaseOrTheDefault()
    {
      // The help page's mirorel:select / case / default example.
      string s = Script("select.mirorel",
        "<mirorel:select value=\"[company_name]\">\n" +
        "  <mirorel:case value=\"CompanyA\">\n" +
        "    <img src=\"a.ico\" />\n" +
        "  </mirorel:case>\n" +
        "  <mirorel:case value=\"CompanyB\">\n" +
        "    <img src=\"b.ico\" />\n" +
        "  </mirorel:case>\n" +
        "  <mirorel:default>\n" +
        "    <img src=\"generic.ico\"/>\n" +
        "  </mirorel:default>\n" +
        "</mirorel:select>\n");
      var b = Melmetro.Run(s, "-company_name", "CompanyB");
      var other = Melmetro.Run(s, "-company_name", "CompanyC");
      Assert.Equal(0, b.code);
      Assert.Equal("<img src=\"b.ico\" />", b.output.Trim());
      Assert.Equal(0, other.code);
      Assert.Equal("<img src=\"generic.ico\"/>", other.output.Trim());
    }

    [Fact]
    public void EnumWalksAnItemExpandsAValueListAndBreaks()
    {
      // The help pages' mirorel:enum (item, expand) and mirorel:break examples.
      string s = Script("enumitem.mirorel",
        "<mirorel:set item=\"input\" attr=\"Greeting\" value=\"Hello\" />\n" +
        "<mirorel:set item=\"input\" attr=\"Goodbye\" value=\"See ya\" />\n" +
        "<mirorel:enum item=\"input\">[_attr] is [_value];</mirorel:enum>\n" +
        "<mirorel:set attr=\"foo.email#1\" value=\"user1@sample-firm.example\"/>\n" +
        "<mirorel:set attr=\"foo.email#2\" value=\"user2@sample-firm.example\"/>\n" +
        "<mirorel:enum attr=\"foo.email\" expand=\"true\">([_index]) [_attr] -> [_value];</mirorel:enum>\n" +
        "<mirorel:set attr=\"bar.attr1\" value=\"value1\"/>\n" +
        "<mirorel:set attr=\"bar.attr2\" value=\"value2\"/>\n" +
        "<mirorel:set attr=\"bar.attr3\" value=\"value3\"/>\n" +
        "<mirorel:enum item=\"bar\">[_index]: [_attr] has the value [_value].\n" +
        "<mirorel:equals attr=\"_index\" value=\"2\"><mirorel:break/></mirorel:equals>\n" +
        "</mirorel:enum>\n");
      var r = Melmetro.Run(s);
      Assert.Equal(0, r.code);
      Assert.Contains("goodbye is See ya;greeting is Hello;", r.output);
      Assert.Contains("(1) email#1 -> user1@sample-firm.example;(2) email#2 -> user2@sample-firm.example;", r.output);
      Assert.Contains("2: attr2 has the value value2.", r.output);
      Assert.DoesNotContain("attr3", r.output);
    }

    [Fact]
    public void NullExistsNotEqualsMatchAndCheckTestTheirValues()
    {
      // The help pages' mirorel:null / exists (with else), notequals and match examples, and check.
      string s = Script("conditions2.mirorel",
        "<mirorel:set attr=\"path\" value=\"[dir]\"/>\n" +
        "<mirorel:call op=\"fileListDir\" output=\"out\">\n" +
        "  <mirorel:notequals attr=\"file:extension\" value=\".log\">\n" +
        "    <mirorel:null attr=\"filename\">\n" +
        "      <mirorel:set attr=\"title\" value=\"Unnamed File\"/>\n" +
        "    <mirorel:else><mirorel:set attr=\"title\" value=\"[filename]\"/></mirorel:else>\n" +
        "    </mirorel:null>\n" +
        "    <mirorel:exists attr=\"file:name\">\n" +
        "      <mirorel:set attr=\"name\" value=\"[out.file:name]\"/>\n" +
        "    </mirorel:exists>\n" +
        "    <mirorel:push title=\"[title]: [name]\"/>\n" +
        "  </mirorel:notequals>\n" +
        "</mirorel:call>\n" +
        "<mirorel:match pattern=\"^\\[-+\\]?\\[0-9\\]*\\.?\\[0-9\\]*$\" type=\"regex\" value=\"-3.14\">\n" +
        "  <mirorel:set attr=\"m.number\" value=\"yes\"/>\n" +
        "</mirorel:match>\n" +
        "<mirorel:match pattern=\"^\\[0-9\\]+$\" type=\"regex\" value=\"-3.14\">\n" +
        "  <mirorel:set attr=\"m.integer\" value=\"yes\"/>\n" +
        "</mirorel:match>\n" +
        "<mirorel:check value=\"false\"><mirorel:else><mirorel:set attr=\"m.checked\" value=\"no\"/></mirorel:else></mirorel:check>\n" +
        "<mirorel:push item=\"m\"/>\n");
      var r = Melmetro.Run(s, "-dir", Path.Combine(dir, "files"));
      Assert.Equal(0, r.code);
      Assert.Matches("rss:title\\s*: Unnamed File: one.txt\\s", r.output);
      Assert.Matches("rss:title\\s*: Unnamed File: Err.txt\\s", r.output);
      Assert.DoesNotContain("two.log", r.output);
      Assert.Matches("number\\s*: yes\\s", r.output);
      Assert.DoesNotContain("integer", r.output);
      Assert.Matches("checked\\s*: no\\s", r.output);
    }

    [Fact]
    public void MapCopiesNamedAndPrefixedAttributes()
    {
      // The help page's mirorel:map examples.
      string s = Script("map.mirorel",
        "<mirorel:set item=\"item1\" attr=\"var1\" value=\"x\"/>\n" +
        "<mirorel:set item=\"item1\" attr=\"var2\" value=\"y\"/>\n" +
        "<mirorel:set item=\"item2\" attr=\"attr1\" value=\"z\"/>\n" +
        "<mirorel:map to=\"item2\" from=\"item1\" map=\"attr1=var1, attr2=var2\"/>\n" +
        "<mirorel:push item=\"item2\"/>\n" +
        "<mirorel:set item=\"soapout\" attr=\"soap:name\" value=\"Ann\"/>\n" +
        "<mirorel:map from=\"soapout\" to=\"customer\" map=\"customer:* = soap:*\"/>\n" +
        "<mirorel:push item=\"customer\"/>\n");
      var r = Melmetro.Run(s, "-@json");
      Assert.Equal(0, r.code);
      Assert.Contains("{\"attr1\":\"x\",\"attr2\":\"y\"}", r.output);
      Assert.Contains("{\"customer:name\":\"Ann\"}", r.output);
    }

    [Fact]
    public void IncludeRunsTheNamedScriptAndValidateStopsWithItsMessage()
    {
      // The help pages' mirorel:include and mirorel:validate examples.
      Script("globals.mirorel",
        "<mirorel:set attr=\"companyname\" value=\"Sample Firm\"/>\n" +
        "<mirorel:set attr=\"copyright\" value=\"(c) Sample Firm\"/>\n");
      string s = Script("include.mirorel",
        "<mirorel:include file=\"globals.mirorel\"/>\n" +
        "[companyname] [copyright]\n" +
        "<mirorel:validate attr=\"_query.Id\" desc=\"The Id is required to delete.\"/>\n" +
        "after\n");
      var r = Melmetro.Run(s);
      Assert.Equal(1, r.code);
      Assert.Contains("Sample Firm (c) Sample Firm", r.output);
      Assert.DoesNotContain("after", r.output);
      Assert.Contains("The Id is required to delete.", r.error);
    }

    [Fact]
    public void IncludeWithResolveLocalRunsTheNamedScriptInItsParentsPlace()
    {
      // resolvelocal reads the named script while the page is parsed, before any request exists.
      Script("globals.mirorel",
        "<mirorel:set attr=\"companyname\" value=\"Sample Firm\"/>\n" +
        "<mirorel:push/>\n");
      string s = Script("local.mirorel", "<mirorel:include file=\"globals.mirorel\" resolvelocal=\"true\"/>\n");
      var r = Melmetro.Run(s, "-@json");
      Assert.True(r.code == 0, r.output + r.error);
      Assert.Contains("\"companyname\":\"Sample Firm\"", r.output);
    }

    [Fact]
    public void CacheReplaysTheSavedFeedUntilUpdateIsAsked()
    {
      // The help page's mirorel:cache file example: a second run within the duration reads the
      // file instead of running the rest of the script; update="true" runs it again.
      string text =
        "<mirorel:set attr=\"customer_type\" value=\"a/b\"/>\n" +
        "<mirorel:cache duration=\"10\" file=\"[dir]/cache_[customer_type |tofilename].xml\" update=\"[update]\"/>\n" +
        "<mirorel:set attr=\"x\" value=\"run [n]\"/>\n" +
        "<mirorel:push/>\n";
      string s = Script("cache.mirorel", text);
      var first = Melmetro.Run(s, "-dir", dir, "-n", "1", "-update", "false");
      var second = Melmetro.Run(s, "-dir", dir, "-n", "2", "-update", "false");
      var updated = Melmetro.Run(s, "-dir", dir, "-n", "3", "-update", "true");
      Assert.True(File.Exists(Path.Combine(dir, "cache_a_b.xml")));
      Assert.Contains("run 1", first.output);
      Assert.Equal(0, second.code);
      Assert.Contains("run 1", second.output);
      Assert.DoesNotContain("run 2", second.output);
      Assert.Contains("run 3", updated.output);
    }

    [Fact]
    public void CallsWithOtherInputsGetTheirOwnCacheEntry()
    {
      // The cache key of a mirorel:call comes from the call's own input item.
      string text =
        "<mirorel:set item=\"a\" attr=\"path\" value=\"[dir]/a\"/>\n" +
        "<mirorel:set item=\"b\" attr=\"path\" value=\"[dir]/b\"/>\n" +
        "<mirorel:call op=\"fileListDir\" input=\"a\" cache=\"x\"/>\n" +
        "<mirorel:set item=\"k\" attr=\"a\" value=\"[_feeds.x]\"/>\n" +
        "<mirorel:call op=\"fileListDir\" input=\"b\" cache=\"x\"/>\n" +
        "<mirorel:set item=\"k\" attr=\"b\" value=\"[_feeds.x]\"/>\n" +
        "<mirorel:push item=\"k\"/>\n";
      Directory.CreateDirectory(Path.Combine(dir, "a"));
      Directory.CreateDirectory(Path.Combine(dir, "b"));
      var r = Melmetro.Run(Script("keys.mirorel", text), "-dir", dir, "-@json");
      Assert.Equal(0, r.code);
      var keys = System.Text.RegularExpressions.Regex.Matches(r.output, "\"[ab]\":\"([^\"]+)\"");
      Assert.Equal(2, keys.Count);
      Assert.NotEqual(keys[0].Groups[1].Value, keys[1].Groups[1].Value);
    }

    [Fact]
    public void UnsetWithANamespaceSkipsAMissingItemAndRefusesABadDeclaration()
    {
      string missing = Script("unsetns.mirorel",
        "<mirorel:set attr=\"greeting\" value=\"Hello\"/>\n" +
        "<mirorel:unset item=\"missing\" ns=\"xmlns:a=&quot;http://example.org/a&quot;\"/>\n" +
        "<mirorel:push/>\n");
      var r = Melmetro.Run(missing);
      Assert.Equal(0, r.code);
      Assert.Contains("Hello", r.output);
      string bad = Script("unsetbad.mirorel",
        "<mirorel:set attr=\"greeting\" value=\"Hello\"/>\n" +
        "<mirorel:unset ns=\"nonsense\"/>\n" +
        "<mirorel:push/>\n");
      var e = Melmetro.Run(bad);
      Assert.NotEqual(0, e.code);
      Assert.Contains("Invalid namespace declaration: nonsense", e.output + e.error);
    }
  }
}
