using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Asn1Codec;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>003's deflate input pieces (BitBuffer, DynamicBlockReader, its Huffman table), LZW and OpenPGP subkeys.</summary>
  public class P003InflateTests
  {
    /// <summary>Runs a program in dir; its standard output as bytes.</summary>
    private static byte[] Run(string dir, string command, string args)
    {
      var info = new ProcessStartInfo(command, args)
      { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
      using (Process p = Process.Start(info))
      {
        var output = new MemoryStream();
        p.StandardOutput.BaseStream.CopyTo(output);
        string error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, error);
        return output.ToArray();
      }
    }

    private static string TempDir()
    {
      string dir = Path.Combine(Path.GetTempPath(), "p003inf-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    /// <summary>Text of words drawn at random: long enough that the LZW codes grow to 16 bits.</summary>
    private static byte[] Words(int count)
    {
      var random = new Random(11);
      string[] words = Enumerable.Range(0, 4000).Select(i => new string(Enumerable.Range(0, 3 + random.Next(8)).Select(j => (char)('a' + random.Next(26))).ToArray())).ToArray();
      var text = new StringBuilder();
      for (int i = 0; i < count; i++)
        text.Append(words[random.Next(words.Length)]).Append(i % 12 == 11 ? '\n' : ' ');
      return Encoding.ASCII.GetBytes(text.ToString());
    }

    /// <summary>
    /// gzip's dynamic-Huffman deflate data, handed to the Inflater one byte at a time: the bit input takes each odd
    /// byte into its bit word, the table reader and the Huffman table stop and resume wherever the input runs out.
    /// </summary>
    [Fact]
    public void InflaterDecodesGzipDataFedByteByByte()
    {
      byte[] data = Words(20000);
      string dir = TempDir();
      File.WriteAllBytes(Path.Combine(dir, "words.txt"), data);
      byte[] gz = Run(dir, "gzip", "-9 -n -c words.txt");
      Directory.Delete(dir, true);
      var inflater = new Inflater();
      var output = new MemoryStream();
      byte[] buffer = new byte[1000];
      int given = 10;                         // the raw deflate data starts after gzip's 10-byte header
      while (!inflater.IsFinished())
      {
        if (inflater.IsInputEmpty())
        {
          Assert.True(given < gz.Length - 8, "input ran out");
          inflater.AddInput(gz, given++, 1);
        }
        output.Write(buffer, 0, inflater.Inflate(buffer, 0, buffer.Length));
      }
      Assert.Equal(data, output.ToArray());
    }

    /// <summary>The gzip component in mode 1 (UNIX compress) unpacks a .Z file that compress made.</summary>
    [Fact]
    public void GzipComponentExtractsWhatCompressMade()
    {
      string dir = TempDir();
      try
      {
        byte[] data = Words(150000);
        File.WriteAllBytes(Path.Combine(dir, "words.txt"), data);
        File.WriteAllBytes(Path.Combine(dir, "words.txt.Z"), Run(dir, "compress", "-c words.txt"));
        Directory.CreateDirectory(Path.Combine(dir, "out"));
        var gz = new ArchiveProcessor(null, new object());
        gz.SetMode(1);
        gz.SetArchivePath(Path.Combine(dir, "words.txt.Z"));
        gz.GetLength(Path.Combine(dir, "out"));
        gz.ExtractAll();
        Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "out", "words.txt")));
      }
      finally
      {
        Directory.Delete(dir, true);
      }
    }
      private static string Gpg(string home, string args)
    {
      return Encoding.ASCII.GetString(Run(home, "gpg", "--batch --homedir " + home + " --passphrase '' --pinentry-mode loopback " + args));
    }

    private sealed class NoEvents : IPgpEventSink
    {
      public void OnItemNotified(int id, string data) { }
      public void OnFilesExtracting(string name, string type, string[] files) { }
      public void OnPasswordRequired(string name, string type) { }
      public void OnArchiveSaving(string name, string property, string path) { }
      public void OnErrorReported(string keyId, int result) { }
      public void OnEntryCompleted(string name) { }
      public void OnBytesProcessed(long bytes, int index, int count, bool[] flags) { }
    }

    /// <summary>
    /// Public subkeys (tag 14) of a gpg key: the processor encrypts to the encryption subkey (not the primary key or
    /// the signing subkey), and the public key the key manager writes keeps both subkeys for gpg.
    /// </summary>
    [Fact]
    public void GpgKeySubkeysAreKeptAndTheEncryptionSubkeyIsUsed()
    {
      string dir = TempDir(), home = Path.Combine(dir, "home"), other = Path.Combine(dir, "other");
      Directory.CreateDirectory(home);
      Directory.CreateDirectory(other);
      try
      {
        Gpg(home, "--quick-gen-key 'Alice <alice@example.test>' rsa2048 sign,cert never");
        string fpr = Gpg(home, "--list-keys --with-colons").Split('\n')[2].Split(':')[9];
        Gpg(home, "--quick-add-key " + fpr + " rsa2048 encr never");
        Gpg(home, "--quick-add-key " + fpr + " rsa2048 sign never");
        string[] subs = Gpg(home, "--list-keys --with-colons").Split('\n').Where(l => l.StartsWith("sub:")).Select(l => l.Split(':')[4] + ":" + l.Split(':')[11]).ToArray();
        Assert.Equal(new[] { "e", "s" }, subs.Select(s => s.Split(':')[1]));
        Gpg(home, "--output " + Path.Combine(dir, "pubring.gpg") + " --export");
        Gpg(home, "--output " + Path.Combine(dir, "secring.gpg") + " --export-secret-keys");
        var manager = new MessageChannel(null);
        manager.Apply(dir);
        manager.SetFlag(Path.Combine(dir, "out.asc"), true);
        Gpg(other, "--import " + Path.Combine(dir, "out.asc"));
        Assert.Equal(subs, Gpg(other, "--list-keys --with-colons").Split('\n').Where(l => l.StartsWith("sub:")).Select(l => l.Split(':')[4] + ":" + l.Split(':')[11]));
        var pgp = new PgpProcessor(new NoEvents(), new object());
        pgp.GetEncryptionKeys().Add(new PgpKey2(dir, "*"));
        pgp.SetInputMessage(Encoding.UTF8.GetBytes("hello"));
        pgp.Encode();
        File.WriteAllBytes(Path.Combine(dir, "m.gpg"), pgp.GetOutputMessage());
        Assert.Contains("pubkey enc packet: version 3, algo 1, keyid " + subs[0].Split(':')[0], Gpg(home, "--list-packets " + Path.Combine(dir, "m.gpg")));
      }
      finally
      {
        Process.Start("gpgconf", "--homedir " + home + " --kill gpg-agent").WaitForExit();
        Process.Start("gpgconf", "--homedir " + other + " --kill gpg-agent").WaitForExit();
        Directory.Delete(dir, true);
      }
    }
  }
}
