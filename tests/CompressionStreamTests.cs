using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Asn1Codec;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The streaming compression component CompressionStream: deflate, zlib or gzip in pieces.</summary>
  public class CompressionStreamTests
  {
    /// <summary>The listener: M takes compressed output, U inflated output.</summary>
    private sealed class Sink : ICodecOutputListener
    {
      public readonly MemoryStream Deflated = new MemoryStream(), Inflated = new MemoryStream();
      public void M(byte[] data) { Deflated.Write(data, 0, data.Length); }
      public void U(byte[] data) { Inflated.Write(data, 0, data.Length); }
    }

    /// <summary>Runs a program with input on its standard input; its standard output as bytes.</summary>
    private static byte[] Run(string command, string args, byte[] input)
    {
      var info = new ProcessStartInfo(command, args)
      { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
      using (Process p = Process.Start(info))
      {
        p.StandardInput.BaseStream.Write(input, 0, input.Length);
        p.StandardInput.Close();
        var output = new MemoryStream();
        p.StandardOutput.BaseStream.CopyTo(output);
        string error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, error);
        return output.ToArray();
      }
    }

    private static byte[] Text()
    {
      var random = new Random(5);
      return Encoding.ASCII.GetBytes(string.Join(" ", Enumerable.Range(0, 30000).Select(i => "w" + random.Next(3000))));
    }

    /// <summary>Compresses data in pieces (mode 1 zlib, mode 2 gzip) and decompresses the given data in pieces.</summary>
    private static Sink Pieces(int mode, byte[] data, bool compress)
    {
      var sink = new Sink();
      var stream = new CompressionStream(sink, new object());
      stream.SetMode(mode);
      for (int at = 0; at < data.Length; at += 7000)
      {
        stream.SetInput(data.Skip(at).Take(7000).ToArray());
        if (compress)
          stream.FinishStream(at + 7000 >= data.Length);
        else
          stream.Process();
      }
      return sink;
    }

    [Fact]
    public void CompressesAndDecompressesZlibAndGzipInPieces()
    {
      byte[] data = Text();
      byte[] gz = Pieces(2, data, true).Deflated.ToArray();
      Assert.Equal(data, Run("gzip", "-dc", gz));
      byte[] zlib = Pieces(1, data, true).Deflated.ToArray();
      Assert.Equal(data, Run("python3", "-c \"import sys,zlib; sys.stdout.buffer.write(zlib.decompress(sys.stdin.buffer.read()))\"", zlib));
      Assert.Equal(data, Pieces(2, Run("gzip", "-9 -c", data), false).Inflated.ToArray());
      Assert.Equal(data, Pieces(1, Run("python3", "-c \"import sys,zlib; sys.stdout.buffer.write(zlib.compress(sys.stdin.buffer.read()))\"", data), false).Inflated.ToArray());
    }

    [Fact]
    public void DeflatesInputOf64KiBOrMoreGivenAtOnce()
    {
      byte[] data = Text().Take(70000).ToArray();
      var encoder = new DeflateEncoder();
      encoder.SetInput(data);
      var deflated = new MemoryStream();
      var buffer = new byte[4096];
      for (int round = 0; round < 10000 && !encoder.IsInputEmpty(); round++)
        deflated.Write(buffer, 0, encoder.Process(buffer, 0, buffer.Length));
      encoder.Begin();
      for (int round = 0; round < 10000 && !encoder.IsDone(); round++)
        deflated.Write(buffer, 0, encoder.Process(buffer, 0, buffer.Length));
      Assert.Equal(data, Run("python3", "-c \"import sys,zlib; sys.stdout.buffer.write(zlib.decompress(sys.stdin.buffer.read(), -15))\"", deflated.ToArray()));
    }

    [Fact]
    public void DecompressesASecondGzipStreamAfterReset()
    {
      byte[] data = Text().Take(20000).ToArray();
      byte[] gz = Run("gzip", "-9 -c", data);
      var sink = new Sink();
      var stream = new CompressionStream(sink, new object());
      stream.SetMode(2);
      stream.SetInput(gz);
      stream.Process();
      stream.Reset5();
      stream.SetMode(2);
      stream.SetInput(gz);
      stream.Process();
      Assert.Equal(data.Concat(data).ToArray(), sink.Inflated.ToArray());
    }

    [Fact]
    public void ArchiveStreamReadsNoByteBeyondTheEndOfAStream()
    {
      // As over a byte array, reading past the end of a stream is an error, not a byte 0xFF.
      var source = new ArchiveStream(new ByteStream2(new byte[] { 7 }));
      Assert.Equal(7, source.ReadRawByte());
      Assert.Throws<IOException>(() => source.ReadRawByte());
    }

    /// <summary>Zlib data read through the component's stream: a wrong Adler-32 in the trailer is refused on close.</summary>
    [Fact]
    public void ZlibStreamRefusesAWrongChecksum()
    {
      byte[] data = Text();
      byte[] zlib = Run("python3", "-c \"import sys,zlib; sys.stdout.buffer.write(zlib.compress(sys.stdin.buffer.read()))\"", data);
      zlib[zlib.Length - 1] ^= 1;
      var component = new CompressionStream(new Sink(), new object());
      component.SetMode(1);
      Stream stream = component.WrapStream(new MemoryStream(zlib));
      var read = new MemoryStream();
      stream.CopyTo(read);
      Assert.Equal(data, read.ToArray());
      Assert.Contains("Adler-32", Assert.Throws<MimeCodecException>(() => stream.Close()).Message);
    }
  }
}
