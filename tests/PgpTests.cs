using System;
using System.Diagnostics;
using System.IO;
using Asn1Codec;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>002's OpenPGP key manager, keyrings and armor, against keys made by gpg.</summary>
  public class PgpTests
  {
    private static string Gpg(string home, string args, string input = null, string passphrase = "''")
    {
      var info = new ProcessStartInfo("gpg", "--batch --homedir " + home + " --passphrase " + passphrase + " --pinentry-mode loopback " + args)
      { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
      using (Process p = Process.Start(info))
      {
        if (input != null) p.StandardInput.Write(input);
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        string error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        Assert.True(p.ExitCode == 0, error);
        return output;
      }
    }

    /// <summary>
    /// A gpg home (dir/home) with Alice's RSA key (sign/certify) and encryption subkey, exported to dir/pubring.gpg and
    /// dir/secring.gpg; runs the test on the folder, the key's fingerprint (lower case) and the home, then stops gpg's agent.
    /// </summary>
    private static void WithKeys(Action<string, string, string> test)
    {
      string dir = Path.Combine(Path.GetTempPath(), "pgp-" + Guid.NewGuid().ToString("N"));
      string home = Path.Combine(dir, "home");
      Directory.CreateDirectory(home);
      try
      {
        Gpg(home, "--quick-gen-key 'Alice <alice@example.test>' rsa2048 sign,cert never");
        string fpr = Gpg(home, "--list-keys --with-colons").Split('\n')[2].Split(':')[9];
        Gpg(home, "--quick-add-key " + fpr + " rsa2048 encr never");
        Gpg(home, "--output " + Path.Combine(dir, "pubring.gpg") + " --export");
        Gpg(home, "--output " + Path.Combine(dir, "secring.gpg") + " --export-secret-keys");
        test(dir, fpr.ToLowerInvariant(), home);
      }
      finally
      {
        Process.Start("gpgconf", "--homedir " + home + " --kill gpg-agent").WaitForExit();
        Directory.Delete(dir, true);
      }
    }

    private sealed class Keys : IMessageListener
    {
      public string Listed = "";
      public void OnLogMessage(int level, string message) { }
      public void OnSignatureStarted(string userId, string keyId, string fingerprint, bool secret, string algorithm, int length)
      { Listed += userId + "|" + keyId + "|" + fingerprint + "|" + secret + "|" + algorithm + "|" + length + "\n"; }
      public void OnHeadersReady(string name, string value, string[] headers) { }
      public void OnTokenParsed(string name, string value, string data, string issuer, string subject, string algorithm, int code, int length) { }
      public void OnTokenError(string message) { }
      public void OnVerificationResult(string name, string value, string data, int code, int length, string issuer, string subject, string algorithm, bool valid) { }
    }

    /// <summary>
    /// The key manager (MessageChannel over KeyringCommandHandler and KeyringManager) loads the keyring files gpg
    /// exports into one key, public and secret halves joined, and lists it with gpg's fingerprint, key id and user id.
    /// </summary>
    [Fact]
    public void KeyManagerLoadsAndListsGpgKeyring() => WithKeys((dir, fpr, home) =>
    {
      var keys = new Keys();
      var manager = new MessageChannel(keys);
      manager.Apply(dir);
      string row = "Alice <alice@example.test>|" + fpr.Substring(32) + "|" + fpr + "|True|RSA|2048\n";
      Assert.Equal(row.Replace('|', '\t').Replace("\n", "\r\n"), manager.ReadAll());
      Assert.Equal(row, keys.Listed);
      Assert.Equal(fpr, manager.ReadValue());
    });

    /// <summary>
    /// Armor in and out: gpg's armored export loads; a key the manager creates, exported armored, imports into gpg,
    /// and its secret half (protected by its passphrase) signs there.
    /// </summary>
    [Fact]
    public void ArmoredKeysInterchangeWithGpg() => WithKeys((dir, fpr, home) =>
    {
      byte[] armored = System.Text.Encoding.ASCII.GetBytes(Gpg(home, "--armor --export"));
      var ring = new KeyringManager();
      ring.LoadKeysFromData(armored, armored.Length);
      Assert.Equal(fpr, ((PgpKey2)ring.GetDivFlag().PeekItem(0)).GetKeyIdentity());

      var manager = new MessageChannel(new Keys());
      manager.SendKeyed("Bob <bob@example.test>", "bob-pw");
      string file = Path.Combine(dir, "bob.asc");
      manager.SetFlag(file, true);
      Assert.StartsWith("-----BEGIN PGP PUBLIC KEY BLOCK-----", File.ReadAllText(file));
      manager.SetOption(file + ".sec", true);
      Gpg(home, "--import " + file);
      Assert.Contains(manager.ReadValue().ToUpperInvariant(), Gpg(home, "--list-keys --with-colons Bob"));
      Gpg(home, "--import " + file + ".sec");
      string signedBy = Path.Combine(dir, "m.sig");
      Gpg(home, "--local-user Bob --output " + signedBy + " --sign", "hello", "bob-pw");
      Gpg(home, "--verify " + signedBy);
    });

    /// <summary>
    /// The revocation certificate the key manager signs with the key it loaded from gpg's keyring revokes that key in gpg.
    /// </summary>
    [Fact]
    public void RevocationCertificateRevokesTheKeyInGpg() => WithKeys((dir, fpr, home) =>
    {
      var manager = new MessageChannel(new Keys());
      manager.Apply(dir);
      Gpg(home, "--import", manager.Lookup(""));
      Assert.StartsWith("pub:r:", Gpg(home, "--list-keys --with-colons").Split('\n')[1]);
    });
  }
}
