using System.Security.Cryptography;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>The provider's ciphers on the program's own block engines: IDEA (kwo170n IdeaManaged, IdeaEncryptor, IdeaDecryptor) and XTEA (005 TeaAlgorithm, TeaCipher, CounterCipher, CounterCipherWithTime).</summary>
  public class EnginesTests
  {
    [Fact]
    public void IdeaMatchesThePublishedVectorAndBouncyCastleInCbcAndCfb()
    {
      var idea = Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateSymmetricAlgorithm("idea");
      byte[] key = { 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 0, 6, 0, 7, 0, 8 }, iv = { 9, 8, 7, 6, 5, 4, 3, 2 };
      idea.Mode = CipherMode.ECB;
      byte[] block = { 0, 0, 0, 1, 0, 2, 0, 3 };
      Assert.Equal("11-FB-ED-2B-01-98-6D-E5", System.BitConverter.ToString(idea.CreateEncryptor(key, iv).TransformFinalBlock(block, 0, 8)));
      byte[] data = System.Text.Encoding.ASCII.GetBytes("IDEA in the program's own modes.");
      foreach (var mode in new[] { CipherMode.CBC, CipherMode.CFB })
      {
        // CBC with padding; CFB runs as a stream mode in the program's transforms, so whole blocks and no padding
        idea.Mode = mode;
        idea.Padding = mode == CipherMode.CBC ? PaddingMode.PKCS7 : PaddingMode.None;
        byte[] encrypted = idea.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
        var engine = new Org.BouncyCastle.Crypto.Engines.IdeaEngine();
        var standard = mode == CipherMode.CBC ? new Org.BouncyCastle.Crypto.Paddings.PaddedBufferedBlockCipher(new Org.BouncyCastle.Crypto.Modes.CbcBlockCipher(engine))
          : new Org.BouncyCastle.Crypto.BufferedBlockCipher(new Org.BouncyCastle.Crypto.Modes.CfbBlockCipher(engine, 64));
        standard.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), iv));
        Assert.Equal(System.BitConverter.ToString(standard.DoFinal(data)), System.BitConverter.ToString(encrypted));
        Assert.Equal(data, idea.CreateDecryptor(key, iv).TransformFinalBlock(encrypted, 0, encrypted.Length));
      }
    }

    [Fact]
    public void XteaMatchesBouncyCastleInCbcAndTheComponentsCyclesAndVariantRoundTrip()
    {
      var xtea = (Asn1Codec.XteaCipher)Asn1Codec.CryptoProviderBase2.GetDefaultProvider().CreateSymmetricAlgorithm("xtea");
      byte[] key = System.Text.Encoding.ASCII.GetBytes("sixteen byte key"), iv = { 1, 2, 3, 4, 5, 6, 7, 8 };
      byte[] data = System.Text.Encoding.ASCII.GetBytes("XTEA on TeaCipher");
      xtea.Padding = PaddingMode.PKCS7;
      byte[] encrypted = xtea.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
      var standard = new Org.BouncyCastle.Crypto.Paddings.PaddedBufferedBlockCipher(new Org.BouncyCastle.Crypto.Modes.CbcBlockCipher(new Org.BouncyCastle.Crypto.Engines.XteaEngine()));
      standard.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key), iv));
      Assert.Equal(System.BitConverter.ToString(standard.DoFinal(data)), System.BitConverter.ToString(encrypted));
      // the cipher component's defaults: 64 cycles, variant 0
      xtea.Y(64);
      xtea.M(0);
      byte[] other = xtea.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
      Assert.NotEqual(encrypted, other);
      Assert.Equal(data, xtea.CreateDecryptor(key, iv).TransformFinalBlock(other, 0, other.Length));
    }
  }
}
