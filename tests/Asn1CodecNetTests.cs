using System;
using System.IO;
using System.Text;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>Asn1Codec file and stream helpers: the file-system publish target, the write-forwarding stream, FileNode's rename.</summary>
  public class Asn1CodecNetTests : IDisposable
  {
    private readonly string root = Path.Combine(Path.GetTempPath(), "asnnet-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
      if (Directory.Exists(root)) Directory.Delete(root, true);
    }

    [Fact]
    public void PublishWritesIntoNewFolderAndCleansOnlyMatchingFiles()
    {
      var writer = new Asn1Codec.FileSystemWriter(root);
      writer.EnsureDirectory();
      writer.WriteFile("site", "a.html", Encoding.ASCII.GetBytes("<p>a</p>"));
      writer.WriteFile("site", "b.txt", Encoding.ASCII.GetBytes("b"));
      Assert.Equal("<p>a</p>", File.ReadAllText(Path.Combine(root, "site", "a.html")));

      writer.DeleteFiles("site", "*.html");

      Assert.False(File.Exists(Path.Combine(root, "site", "a.html")));
      Assert.True(File.Exists(Path.Combine(root, "site", "b.txt")));
    }

    [Fact]
    public void PublishCleanupOfMissingFolderDoesNothing()
    {
      var writer = new Asn1Codec.FileSystemWriter(root);
      writer.DeleteFiles("nothing-here", "*");
      Assert.False(Directory.Exists(Path.Combine(root, "nothing-here")));
    }

    [Fact]
    public void PublishRejectsAnEmptyPath()
    {
      var writer = new Asn1Codec.FileSystemWriter("");
      Assert.Throws<MelmeTro.MIRORELException>(() => writer.EnsureDirectory());
    }

    private sealed class Collector : Asn1Codec.FunctionArgs
    {
      public readonly StringBuilder Text = new StringBuilder();
      public string Name;
      public void SetValue(string name, byte[] buffer, int offset, int size) { throw new InvalidOperationException("set"); }
      public bool HasValues() { return Text.Length > 0; }
      public void AppendValue(string name, byte[] buffer, int offset, int size) { Name = name; Text.Append(Encoding.ASCII.GetString(buffer, offset, size)); }
    }

    [Fact]
    public void ForwardingStreamAppendsEveryWriteToItsListener()
    {
      var listener = new Collector();
      var stream = new Asn1Codec.ForwardingStream(null, listener, ".dat");
      stream.WriteByte('x');
      stream.WriteRange(Encoding.ASCII.GetBytes("-abc-"), 1, 3);
      Assert.Equal("xabc", listener.Text.ToString());
      Assert.Equal(".dat", listener.Name);
    }

    [Fact]
    public void FileNodeCopyToMovesTheFileAsTheMailQueueUsesIt()
    {
      Directory.CreateDirectory(root);
      string from = Path.Combine(root, "m.queued");
      File.WriteAllText(from, "mail");
      var node = new Asn1Codec.FileNode(from);

      Assert.True(node.TryCopyTo(new Asn1Codec.FileNode(Path.Combine(root, "m.sending"))));

      Assert.False(File.Exists(from));
      Assert.Equal("mail", File.ReadAllText(Path.Combine(root, "m.sending")));
    }
  }
}
