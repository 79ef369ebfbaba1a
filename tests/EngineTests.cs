using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The console's jobs through the engine: file operations, help, output formats, errors, introspection.</summary>
  public class EngineTests : IDisposable
  {
    private readonly string dir;

    public EngineTests()
    {
      dir = Path.Combine(Path.GetTempPath(), "melmetro-engine-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      File.WriteAllText(Path.Combine(dir, "a.txt"), "first line\nsecond line\n");
      Directory.CreateDirectory(Path.Combine(dir, "sub"));
    }


    public void Dispose()
    {
      Directory.Delete(dir, true);
    }

    private string P(string name) { return Path.Combine(dir, name); }

    [Fact]
    public void ListDirListsTheFolder()
    {
      var r = Melmetro.Run("fileListDir", "-path", dir);
      Assert.Equal(0, r.code);
      Assert.Contains("a.txt", r.output);
      Assert.Contains("sub", r.output);
    }

    [Fact]
    public void ListDirOnlyFilesLeavesOutDirectories()
    {
      var r = Melmetro.Run("fileListDir", "-path", dir, "-fileordir", "files");
      Assert.Equal(0, r.code);
      Assert.Contains("a.txt", r.output);
      Assert.DoesNotContain("(directory)", r.output);
    }

    [Fact]
    public void ReadGivesTheFileText()
    {
      var r = Melmetro.Run("fileRead", "-file", P("a.txt"));
      Assert.Equal(0, r.code);
      Assert.Contains("second line", r.output);
    }

    [Fact]
    public void ReadLineGivesEachLine()
    {
      var r = Melmetro.Run("fileReadLine", "-file", P("a.txt"));
      Assert.Equal(0, r.code);
      Assert.Contains("first line", r.output);
      Assert.Contains("second line", r.output);
    }

    [Fact]
    public void ReadLineSplitsAUtf16FileInItsEncoding()
    {
      File.WriteAllText(P("u16.txt"), "first line\nsecond line", new System.Text.UnicodeEncoding(false, false));
      var r = Melmetro.Run("fileReadLine", "-file", P("u16.txt"), "-encoding", "UTF-16");
      Assert.Equal(0, r.code);
      Assert.Contains("first line", r.output);
      Assert.Contains("second line", r.output);
    }

    [Fact]
    public void CreateWritesTheFile()
    {
      var r = Melmetro.Run("fileCreate", "-file", P("new.txt"), "-data", "hello");
      Assert.Equal(0, r.code);
      Assert.Equal("hello", File.ReadAllText(P("new.txt")));
    }

    [Fact]
    public void MakeDirMakesTheFolder()
    {
      var r = Melmetro.Run("fileMakeDir", "-path", P("made"));
      Assert.Equal(0, r.code);
      Assert.True(Directory.Exists(P("made")));
    }

    [Fact]
    public void CopyKeepsTheSource()
    {
      var r = Melmetro.Run("fileCopy", "-source", P("a.txt"), "-destination", P("b.txt"));
      Assert.Equal(0, r.code);
      Assert.True(File.Exists(P("a.txt")));
      Assert.Equal(File.ReadAllText(P("a.txt")), File.ReadAllText(P("b.txt")));
    }

    [Fact]
    public void CopyTakesASourceGivenAsAFileUri()
    {
      var r = Melmetro.Run("fileCopy", "-source", new Uri(P("a.txt")).AbsoluteUri, "-destination", P("b.txt"));
      Assert.Equal(0, r.code);
      Assert.Equal(File.ReadAllText(P("a.txt")), File.ReadAllText(P("b.txt")));
    }

    [Fact]
    public void MoveTakesTheSourceAway()
    {
      var r = Melmetro.Run("fileMove", "-source", P("a.txt"), "-destination", P("c.txt"));
      Assert.Equal(0, r.code);
      Assert.False(File.Exists(P("a.txt")));
      Assert.True(File.Exists(P("c.txt")));
    }

    [Fact]
    public void DeleteRemovesTheFile()
    {
      var r = Melmetro.Run("fileDelete", "-file", P("a.txt"));
      Assert.Equal(0, r.code);
      Assert.False(File.Exists(P("a.txt")));
    }

    [Fact]
    public void HelpPrintsTheOperationInfo()
    {
      var r = Melmetro.Run("fileListDir", "--help");
      Assert.Equal(0, r.code);
      Assert.Contains("Lists the files and directories in the specified path.", r.output);
    }

    [Theory]
    [InlineData("-@json", "{")]
    [InlineData("-@html", "<th>file:name</th>")]
    [InlineData("-@csv", "file:mtime,file:name,file:size")]
    [InlineData("-@rss", "</channel>\n</rss>")]
    [InlineData("-@atom", "<feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"")]
    [InlineData("-@ctable", "name")]
    public void OutputFormatsWriteTheListing(string format, string mark)
    {
      var r = Melmetro.Run("fileListDir", "-path", dir, format);
      Assert.Equal(0, r.code);
      Assert.Contains(mark, r.output);
      Assert.Contains("a.txt", r.output);
    }

    [Fact]
    public void AtomListingIsWellFormedXml()
    {
      var r = Melmetro.Run("fileListDir", "-path", dir, "-@atom");
      Assert.Equal(0, r.code);
      Assert.Equal(2, System.Xml.Linq.XDocument.Parse(r.output).Root.Elements("{http://www.w3.org/2005/Atom}entry").Count());
    }

    [Fact]
    public void UnknownOperationIsAnError()
    {
      var r = Melmetro.Run("fileNoSuchOperation");
      Assert.Equal(1, r.code);
      Assert.Contains("Error Code: mirorel:call", r.error);
      Assert.Contains("Unknown operation: fileNoSuchOperation", r.error);
    }

    [Fact]
    public void MissingFileIsAnError()
    {
      var r = Melmetro.Run("fileRead", "-file", P("missing.txt"));
      Assert.Equal(1, r.code);
      Assert.Contains("Error Code: file:read", r.error);
      Assert.Contains("Error Description: ", r.error);
    }

    [Fact]
    public void OperationInLibdirIsFoundByItsName()
    {
      string lib = P("lib");
      Directory.CreateDirectory(lib);
      var parameters = new System.CodeDom.Compiler.CompilerParameters(new[] { Melmetro.Exe }, Path.Combine(lib, "acme.dll"));
      var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters,
        "namespace Acme.EchoOps { public class Say : MelmeTro.MIRORELOperation {" +
        " public string Info() { return \"<mirorel:info desc='Says what it is given.'><input name='text'/></mirorel:info>\"; }" +
        " public void Exec(MelmeTro.MIRORELContext context) { context.SetOutput(\"text\", context.GetInput(\"text\")); context.PushItem(); } } }");
      Assert.Empty(compiled.Errors);
      var r = Melmetro.Run("echoSay", "-@libdir", lib, "--help");
      Assert.Equal(0, r.code);
      Assert.Contains("Says what it is given.", r.output);
    }

    [Fact]
    public void ListOperationsNamesTheFileOperations()
    {
      var r = Melmetro.Run("mirorelListOperations", "-mask", "*ListDir");
      Assert.Equal(0, r.code);
      Assert.Contains("ListDir", r.output);
    }

    [Fact]
    public void InfoFileOfAConnectorListsAndDescribesItsOperations()
    {
      string info = Melmetro.Run("mirorelListConnectors", "-listinfo", "true", "-connector", "MelmeTro.FileOps").output;
      int start = info.IndexOf("<mirorel:connector "), end = info.IndexOf("</mirorel:connector>") + "</mirorel:connector>".Length;
      File.WriteAllText(P("FileOps.info"), info.Substring(start, end - start));
      Assert.Contains("mirorel:shortname    : fileCopy", Melmetro.Run("mirorelListOperations", "-info_file", P("FileOps.info")).output);
      Assert.Contains("The name of the file to be copied.", Melmetro.Run("mirorelGetInfo", "-info_file", P("FileOps.info"), "-name", "fileCopy").output);
    }

    [Fact]
    public void ListConnectorsDescribesEachConnector()
    {
      var r = Melmetro.Run("mirorelListConnectors", "-connector", "MelmeTro.FileOps");
      Assert.Equal(0, r.code);
      Assert.Contains("mirorel:connector    : MelmeTro.FileOps", r.output);
      Assert.Contains("mirorel:library      : melmetro.exe", r.output);
    }

    [Fact]
    public void ConnectorDescriptionOfAJavaLibraryWithoutDllKeepsItsName()
    {
      var catalog = new Asn1Codec.ConnectorCatalog();
      var attributes = new Asn1Codec.ItemAttributes2 { Owner = "Acme.Ftp.jar", Json = "JAVA" };
      attributes.Details["Acme.Ftp"] = "Acme.Ftp";
      catalog.Assemblies.Add(attributes.Owner, attributes);
      Assert.Contains(" jar=\"Acme.Ftp.jar\"", catalog.BuildConnectorXml("Acme.Ftp"));
    }

    [Fact]
    public void GetInfoDescribesAnOperation()
    {
      var r = Melmetro.Run("mirorelGetInfo", "-name", "fileListDir");
      Assert.Equal(0, r.code);
      Assert.Contains("path", r.output);
    }

    [Fact]
    public void ListFormattersListsFormatters()
    {
      var r = Melmetro.Run("mirorelListFormatters");
      Assert.Equal(0, r.code);
      Assert.NotEqual("", r.output.Trim());
    }

    [Fact]
    public void GetInfoOfOneTypeListsOnlyThatType()
    {
      var r = Melmetro.Run("mirorelGetInfo", "-name", "fileListDir", "-type", "input");
      Assert.Equal(0, r.code);
      Assert.Contains("info:name            : path", r.output);
      Assert.DoesNotContain(": namespace", r.output);
      Assert.DoesNotContain(": summary", r.output);
    }

    [Fact]
    public void ListFormattersOfOneTypeLeavesOutTheOthers()
    {
      var r = Melmetro.Run("mirorelListFormatters", "-type", "item");
      Assert.Equal(0, r.code);
      Assert.Contains("mirorel:type         : Item", r.output);
      Assert.DoesNotContain(": Attribute", r.output);
      Assert.DoesNotContain(": Feed", r.output);
    }
  }
}
