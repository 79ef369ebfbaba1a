using System.Security.Cryptography;
using Xunit;

namespace MelmeTro.Tests
{
  /// <summary>003's DES transforms (Block8KeyedTransform, Block8ModeTransform) under 002's DES algorithm class.</summary>
  public class P003CiphersTests
  {
    [Theory]
    [InlineData(CipherMode.CFB)]
    [InlineData(CipherMode.OFB)]
    public void DesFeedbackModesMatchBouncyCastle(CipherMode mode)
    {
      byte[] key = { 0x13, 0x34, 0x57, 0x79, 0x9B, 0xBC, 0xDF, 0xF1 }, iv = { 8, 7, 6, 5, 4, 3, 2, 1 };
      byte[] data = System.Text.Encoding.ASCII.GetBytes("twenty-four bytes here!!");
      var des = new Asn1Codec.WeakKeyDesAlgorithm { Mode = mode, Padding = PaddingMode.None };
      byte[] encrypted = des.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
      Org.BouncyCastle.Crypto.IBlockCipher engine = new Org.BouncyCastle.Crypto.Engines.DesEngine();
      if (mode == CipherMode.CFB) engine = new Org.BouncyCastle.Crypto.Modes.CfbBlockCipher(engine, 64);
      if (mode == CipherMode.OFB) engine = new Org.BouncyCastle.Crypto.Modes.OfbBlockCipher(engine, 64);
      var p = new Org.BouncyCastle.Crypto.Parameters.KeyParameter(key);
      engine.Init(true, mode == CipherMode.ECB ? (Org.BouncyCastle.Crypto.ICipherParameters)p : new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(p, iv));
      byte[] expected = new byte[data.Length];
      for (int i = 0; i < data.Length; i += 8) engine.ProcessBlock(data, i, expected, i);
      Assert.Equal(System.BitConverter.ToString(expected), System.BitConverter.ToString(encrypted));
      Assert.Equal(data, des.CreateDecryptor(key, iv).TransformFinalBlock(encrypted, 0, encrypted.Length));
    }
  }
}
