using System;
using System.Diagnostics;
using System.IO;
using Asn1Codec;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>002's OpenPGP classes (keys, keyrings, armor) against keys and messages made by gpg.</summary>
  public class PgpTests
  {
    private static string Gpg(string home, string args, string input = null)
    {
      var info = new ProcessStartInfo("gpg", "--batch --homedir " + home + " --passphrase '' --pinentry-mode loopback " + args)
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

    /// <summary>A gpg home with Alice's RSA key (sign/certify) and encryption subkey, exported to pubring.gpg and secring.gpg.</summary>
    private static string MakeKeys()
    {
      string dir = Path.Combine(Path.GetTempPath(), "pgp-" + Guid.NewGuid().ToString("N"));
      string home = Path.Combine(dir, "home");
      Directory.CreateDirectory(home);
      Gpg(home, "--quick-gen-key 'Alice <alice@example.test>' rsa2048 sign,cert never");
      string fpr = Gpg(home, "--list-keys --with-colons").Split('\n')[2].Split(':')[9];
      Gpg(home, "--quick-add-key " + fpr + " rsa2048 encr never");
      Gpg(home, "--output " + Path.Combine(dir, "pubring.gpg") + " --export");
      Gpg(home, "--output " + Path.Combine(dir, "secring.gpg") + " --export-secret-keys");
      return dir;
    }

    /// <summary>
    /// The keyring files gpg exports load into one key (public and secret halves joined) with gpg's fingerprint, key
    /// id and user id; the same key read from gpg's armored export, and the key the code armors is imported by gpg.
    /// </summary>
    [Fact]
    public void KeyringLoadsListsAndArmorsKeys()
    {
      string dir = MakeKeys(), home = Path.Combine(dir, "home");
      string fpr = Gpg(home, "--list-keys --with-colons").Split('\n')[2].Split(':')[9].ToLowerInvariant();
      var ring = new KeyringManager();
      ring.LoadKeysFromFiles(dir, "pubring.gpg", "secring.gpg");
      Assert.Equal(1, ring.GetDivFlag().GetCount());
      var key = (PgpKey2)ring.GetDivFlag().PeekItem(0);
      Assert.True(key.HasPublicKey() && key.HasSecretKey());
      Assert.Equal(fpr, key.GetKeyIdentity());
      Assert.Equal(fpr.Substring(32), key.GetKeyId());
      Assert.Equal("Alice <alice@example.test>", key.GetUserIdInfo());

      byte[] armored = System.Text.Encoding.ASCII.GetBytes(Gpg(home, "--armor --export"));
      var fromArmor = new KeyringManager();
      fromArmor.LoadKeysFromData(armored, armored.Length);
      Assert.Equal(fpr, ((PgpKey2)fromArmor.GetDivFlag().PeekItem(0)).GetKeyIdentity());

      string block = key.GetOwnerTrust();
      Assert.StartsWith("-----BEGIN PGP PUBLIC KEY BLOCK-----", block);
      string other = Path.Combine(dir, "other");
      Directory.CreateDirectory(other);
      Gpg(other, "--import", block);
      Assert.Contains(fpr.ToUpperInvariant(), Gpg(other, "--list-keys --with-colons"));
    }
  }
}
