using System.Linq;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>
  /// The XML output cycle of 002_Asn1Codec/src/Asn1Codec: XmlItemBuilder reads a document through
  /// DataClient, OutputWriter and XmlParser, whose events come back to it as rows.
  /// </summary>
  public class OutputWriterTests
  {
    [Fact]
    public void ItemLoaderMakesAnItemOfEachRowOfAnXmlDocument()
    {
      MIRORELItem[] items = Asn1Codec.MirorelItemLoader.LoadItems(null,
        "<data><Row id=\"7\"><a>1</a><b>x &amp; y</b></Row><Row><a>&lt;</a></Row></data>", "rows", "data", true, false);
      // The row element's own text is "_", its attributes "_@name"; entities come decoded
      // (StringProcessingOptions=1 without a DOM); a row has only its own columns.
      Assert.Equal(new[] { "_=;_@id=7;a=1;b=x & y", "_=;a=<" },
        items.Select(i => string.Join(";", i.ListAttrs().OrderBy(n => n).Select(n => n + "=" + i.GetAttr(n)))).ToArray());
    }

    [Fact]
    public void ItemLoaderDecodesACharacterReferenceAboveFFFF()
    {
      MIRORELItem[] items = Asn1Codec.MirorelItemLoader.LoadItems(null,
        "<data><Row><a>&#x1F600; &#128512;</a></Row></data>", "rows", "data", true, false);
      Assert.Equal("\U0001F600 \U0001F600", items[0].GetAttr("a"));
    }

    [Fact]
    public void XmlItemBuilderKeepsAColonThatStandsOnlyInTheLastSegmentsFilter()
    {
      var builder = new Asn1Codec.XmlItemBuilder(new Asn1Codec.MirorelRequestHandler(System.IO.Path.GetTempPath(), "").CreateContext(new Asn1Codec.FeedRequestHandler(null), null, null));
      Assert.Equal("/a/b[@k='x:y']", builder.NormalizePath("/a/b[@k = 'x:y']"));
      Assert.Equal("/a/b[@k='x:y']", builder.NormalizePath("ns:a/ns:b[@k='x:y']"));
    }

    [Fact]
    public void DataClientWritesAnXmlDocument()
    {
      // DataClient, the writer component over OutputWriter and IndentingXmlWriter, by its own
      // member names: SetPair starts an element, AddEntry adds an attribute, SetEntry writes an
      // element with text, RemoveBlock a comment, Flush ends the element, Refresh closes the output.
      var writer = new Asn1Codec.DataClient();
      writer.SetPair("root", "");
      writer.AddEntry("id", "", "7");
      writer.SetEntry("a", "", "x<y");
      writer.RemoveBlock("note");
      writer.Flush();
      writer.Refresh();
      Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<root id=\"7\">\r\n\t<a>x&lt;y</a>\r\n"
        + "\t<!-- note -->\r\n</root>", writer.GetSource());
    }

    [Fact]
    public void ConnectionOptions6ParsesADocumentAndReadsANodeByXPath()
    {
      // ConnectionOptions6, the parser component over XmlParser: RemoveTag parses the text,
      // SetSummary selects by XPath, GetRoot/GetMarker/GetAnnotation are the node's name, text and
      // markup; the markup needs the setting CacheContent.
      var parser = new Asn1Codec.ConnectionOptions6();
      parser.LookupKey("CacheContent=true");
      parser.RemoveTag("<a><b k=\"v\">x</b></a>");
      parser.SetSummary("/a/b");
      Assert.Equal(new[] { "b", "x", "<b k=\"v\">x</b>", "v" },
        new[] { parser.GetRoot(), parser.GetMarker(), parser.GetAnnotation(), parser.LookupTag("k") });
    }

    [Fact]
    public void HtmlCommentClosedByMoreThanTwoDashesEndsAtTheBracket()
    {
      var parser = new Asn1Codec.ConnectionOptions6();
      parser.LookupKey("HTMLComments=true");
      parser.RemoveTag("<a><!-- note ---->x</a>");
      parser.SetSummary("/a");
      Assert.Equal("x", parser.GetMarker());
    }

    [Fact]
    public void SoapClientKeepsWhitespaceAroundAResultWhenAsked()
    {
      // SoapClient passes PreserveWhitespace to its parser (XmlParser.ApplySetting); ProcessFault
      // parses the response, or without one the data given.
      var soap = new Asn1Codec.SoapClient(null, new object());
      soap.QueryProperty("PreserveWhitespace=true");
      soap.SetRequestData("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
        + "<m:AddResponse xmlns:m=\"urn:calc\"><sum>  5  </sum></m:AddResponse></s:Body></s:Envelope>");
      soap.ProcessFault();
      Assert.Equal("  5  ", soap.GetParameterValue("sum"));
    }

    [Fact]
    public void ServiceDocumentEscapesItsBaseUri()
    {
      var writer = new Asn1Codec.ODataServiceDocumentWriter();
      writer.ServiceBaseUri = "http://h/api.rsc/@a&b/";
      writer.WriteServiceHeader("Default");
      Assert.Contains("<service xml:base=\"http://h/api.rsc/@a&amp;b/\" ", writer.OutputBuffer.ToString());
    }

    [Fact]
    public void ODataFeedOfAScriptWhoseKeyHasAPrefixIsWritten()
    {
      // The key cust:id is taken as id; the run is stopped if it is not done in a minute.
      string script = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "odata-key-" + System.Guid.NewGuid().ToString("N") + ".mirorel");
      System.IO.File.WriteAllText(script, "<mirorel:info desc=\"Customers.\"><attr name=\"cust:id\" key=\"true\"/><attr name=\"cust:name\"/></mirorel:info>\n"
        + "<mirorel:set attr=\"cust:name\" value=\"Ann\"/>\n<mirorel:push/>\n");
      var info = new System.Diagnostics.ProcessStartInfo("timeout", "60 mono \"" + Melmetro.Exe + "\" \"" + script + "\" -@format odata")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
      };
      using (var run = System.Diagnostics.Process.Start(info))
      {
        string output = run.StandardOutput.ReadToEnd();
        run.WaitForExit();
        System.IO.File.Delete(script);
        Assert.Equal(0, run.ExitCode);
        Assert.Contains(">Ann</d:cust:name>", output);
      }
    }
  }
}
