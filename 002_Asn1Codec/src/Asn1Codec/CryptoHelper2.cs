/*
 * Wraps .NET cryptography for the codec: Rijndael encryption in ECB mode keyed by a 16-character
 * password, Rijndael in CBC mode with the IV placed before the cipher text, plain and keyed SHA-1
 * and SHA-256 hashes, a hand-built HMAC, and data protection scoped to the current user or the
 * machine. The text HMAC path runs ComputeHmacOfText into ComputeHmac, which sizes the key to one
 * 64-byte block with ReduceKey and then hashes the padded inner and outer blocks in
 * ComputeHmacCore. EncryptEcb and DecryptEcb pad the password the same way through PadKey, so a
 * password gives the same key in both directions. No state is shared between calls; each method
 * creates its own algorithm objects.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using MelmeTro;

namespace Asn1Codec
{
  /// <summary>
  /// Security utility function collections, e.g. SHA1Hash, SHA256Hash
  /// </summary>
  public partial class CryptoHelper2
  {
    /// <summary>
    /// Size in bytes of the HMAC key block. ReduceKey produces keys of exactly this length, and
    /// ComputeHmacCore reads this many key bytes.
    /// </summary>
    private const int HmacBlockSize = 64;

    /// <summary>
    /// RFC 2104 inner pad byte (0x36). ComputeHmacCore XORs the literal 54 into each key byte for
    /// the inner hash.
    /// </summary>
    private const int InnerPad = 54;

    /// <summary>
    /// RFC 2104 outer pad byte (0x5C). ComputeHmacCore XORs the literal 92 into each key byte for
    /// the outer hash.
    /// </summary>
    private const int OuterPad = 92;

    /// <summary>
    /// Encrypts the specified bytes in Rijndael.
    /// </summary>
    /// <param name="password">The password.</param>
    /// <param name="plainBytes">The plain bytes.</param>
    /// <returns></returns>
    public static String EncryptEcb(string password, byte[] plainBytes)
    {
      {
        // A password measured longer than 16 is rejected here, outside the try, so the caller gets
        // this message as it is rather than the wrapped one below.
        if (ValueHelper.MeasureStringLength<string>(password, 393, 412) > 16)
        {
          throw new Exception("The password of encrypt should be less than 16 bit.");
        }
        else if (ValueHelper.MeasureStringLength<string>(password, 948, 929) < 16)
        {
          // Shorter passwords are padded with spaces up to 16, so "abc" becomes "abc" followed by
          // 13 spaces. DecryptEcb pads identically, which keeps both sides on the same key.
          password = PadKey(password, ' ', 16);
        }

        try
        {
          object keyBytes;
          // The padded password is turned into key bytes with the encoding from SelectEncoding.
          // DecryptEcb uses the same call, so both must agree for decryption to succeed.
          keyBytes = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(SelectEncoding('ɋ', 'Ȳ'), password, 516, 524);

          object rijndael;
          rijndael = new RijndaelManaged();

          Rc2CipherHelper.SetKey<SymmetricAlgorithm>(rijndael as RijndaelManaged, keyBytes as Byte[], 'ƽ', 486);
          // ECB needs no IV, so none is set. With PKCS7 padding, 20 plain bytes become 32 cipher
          // bytes, and those encode to 44 Base64 characters.
          AggregateFunction.ApplyCipherMode<SymmetricAlgorithm>(rijndael as RijndaelManaged, CipherMode.ECB, 907, 1006);
          DsaParametersKey2.ConfigurePadding<SymmetricAlgorithm>(rijndael as RijndaelManaged, PaddingMode.PKCS7, 'ʑ', 755);

          object encryptor;
          encryptor = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(rijndael as RijndaelManaged, 'ƭ', 'ƈ');

          //create the raw cipher array
          byte[] cipherBytes;
          // TransformFinalBlock handles the whole input in one call, including the final padded
          // block.
          cipherBytes = (encryptor as ICryptoTransform).TransformFinalBlock(plainBytes, 0, plainBytes.Length);

          //convert it to base64
          return Convert.ToBase64String(cipherBytes, 0, cipherBytes.Length);
        }
        catch (Exception ex)
        {
          throw new Exception("Unable to decrypt value: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// SHA1 hash
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <returns></returns>
    public static Byte[] ComputeSha1(byte[] buffer)
    {
      try
      {
        SHA1CryptoServiceProvider sha1;
        sha1 = new SHA1CryptoServiceProvider();
        // SHA-1 output is always 20 bytes, whatever the input length.
        return ReplaySocket.ComputeKeyedHash<HashAlgorithm>(sha1, buffer, 968, 962);
      }
      catch (Exception)
      {
        throw new Exception("Hash SHA1 data failed,");
      }
    }

    /// <summary>
    /// HmacSHA1 hash
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="key">The key.</param>
    /// <returns></returns>
    public static Byte[] ComputeHmacSha1(byte[] buffer, byte[] key)
    {
      try
      {
        HMACSHA1 hmac;
        // The true argument selects the managed implementation of HMACSHA1.
        hmac = new HMACSHA1(key, true);
        object hash;
        hash = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hmac, buffer, 273, 283);

        return hash as byte[];
      }
      catch (Exception)
      {
        throw new Exception("Hash SHA1 data failed,");
      }
    }

    /// <summary>
    /// HmacSHA256 hash
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <param name="key">The key.</param>
    /// <returns></returns>
    public static byte[] ComputeHmacSha256(byte[] buffer, byte[] key)
    {
      {
        try
        {
          HMACSHA256 hmac;
          // Unlike ComputeHmacCore, the key is passed to HMACSHA256 as given, and the framework
          // handles keys of any length.
          hmac = new HMACSHA256(key);
          object hash;
          hash = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hmac, buffer, 1010, 1016);

          return hash as byte[];
        }
        catch (Exception)
        {
          throw new Exception("Hash SHA256 data failed,");
        }
      }
    }

    /// <summary>
    ///  Encode by SHA256
    /// </summary>
    /// <param name="buffer">The buffer.</param>
    /// <returns></returns>
    public static byte[] ComputeSha256(byte[] buffer)
    {
      try
      {
        object sha256;
        sha256 = MelmeTro.includes.uiSaveChanges_rst.CreateSha256(922, 'Μ');
        return ReplaySocket.ComputeKeyedHash<HashAlgorithm>((SHA256)sha256, buffer, 124, 118);
      }
      catch (Exception)
      {
        throw new Exception("Hash SHA256 data failed,");
      }
    }

    /// <summary>
    /// Fit in with RFC 2104 Keyed-Hashing for Message Authentication (HMAC)
    /// </summary>
    /// <param name="key"></param>
    /// <param name="message"></param>
    /// <param name="algorithm"></param>
    /// <returns></returns>
    public static String ComputeHmacOfText(String key, String message, String algorithm)
    {

      IComparable result;
      // Both strings go through the same call with the ISO-8859-1 name before they reach the byte
      // overload. If the result is not a string, the as cast returns null.
      result = ComputeHmac(StringUtil.FO(key, "ISO-8859-1"), StringUtil.FO(message, "ISO-8859-1"), algorithm);

      return result as string;
    }

    /// <summary>
    /// Hmac(key undigestedMessage,( sha WITH ENCRYPTION) )
    /// </summary>
    /// <param name="key"></param>
    /// <param name="message"></param>
    /// <param name="algorithm"></param>
    /// <returns></returns>
    public static String ComputeHmac(Byte[] key, Byte[] message, string algorithm)
    {
      {
        Object result;
        result = "";
        try
        {
          // CreateHashAlgorithm is called twice with the same name. One instance reduces the key
          // and the other runs the inner and outer hashes, so the same algorithm serves both
          // steps.
          result = StringUtil.aD(ComputeHmacCore(ThisQuarterRange.CreateHashAlgorithm<string>(algorithm, '̘', 'ͧ'), ReduceKey(ThisQuarterRange.CreateHashAlgorithm<string>(algorithm, 'Ƌ', 'Ǵ'), key), message));
        }
        catch (Exception)
        {
          // Any failure here, including an unknown algorithm name, surfaces as error code "602"
          // and the original exception is dropped.
          throw new MIRORELException("602", "Cryptographic packages not available, unable to compute HMAC");
        }
        return result as string;
      }
    }

    /// <summary>
    /// Decrypts the specified cipher text in Rijndael.
    /// </summary>
    /// <param name="password">The password.</param>
    /// <param name="cipherText">The cipherText.</param>
    /// <returns></returns>
    public static byte[] DecryptEcb(string password, string cipherText)
    {
      {
        // These length checks and the padding mirror EncryptEcb, so the same password yields the
        // same key bytes.
        if (ValueHelper.MeasureStringLength<string>(password, 46, 59) > 16)
        {
          throw new Exception("The password of decrypt should be less than 16 bit.");
        }
        else if (ValueHelper.MeasureStringLength<string>(password, 330, 351) < 16)
        {
          password = PadKey(password, ' ', 16);
        }

        try
        {
          object keyBytes;
          keyBytes = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(SelectEncoding('˫', 'ʒ'), password, 189, 181);

          Rijndael rijndael;
          rijndael = new RijndaelManaged();

          Rc2CipherHelper.SetKey<SymmetricAlgorithm>((SymmetricAlgorithm)rijndael, keyBytes as Byte[], 'Ǭ', 439);
          AggregateFunction.ApplyCipherMode<SymmetricAlgorithm>(rijndael as RijndaelManaged, CipherMode.ECB, 502, 403);
          DsaParametersKey2.ConfigurePadding<SymmetricAlgorithm>((SymmetricAlgorithm)rijndael, PaddingMode.PKCS7, 'ƺ', 472);

          object decryptor;
          decryptor = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(rijndael as RijndaelManaged, 660, '˥');

          object cipherBytes;
          // Invalid Base64 throws here and is rethrown below with the message prefix.
          cipherBytes = System.Convert.FromBase64String(cipherText);

          object plainBytes;
          // PKCS7 padding is checked and removed in this call. A wrong key usually fails at this
          // point and is reported through the catch.
          plainBytes = (decryptor as ICryptoTransform).TransformFinalBlock((byte[])cipherBytes, 0, ((byte[])cipherBytes).Length);

          return (byte[])plainBytes;
        }
        catch (Exception ex)
        {
          throw new Exception("Unable to decrypt value: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// Encrypts the specified plain text in rijndael.
    /// </summary>
    /// <param name="plainBytes">The plain text.</param>
    /// <param name="iv">The iv.</param>
    /// <param name="key">The key.</param>
    /// <returns></returns>
    public static String EncryptCbc(byte[] plainBytes, byte[] iv, byte[] key)
    {
      {
        try
        {
          object rijndael;
          rijndael = new RijndaelManaged();

          // The IV is set before the transform is created, because the encryptor uses the IV
          // current at creation time.
          MelmeTro.src.createResources_mirorel.Y<SymmetricAlgorithm>(rijndael as RijndaelManaged, iv, 297, 267);
          Rc2CipherHelper.SetKey<SymmetricAlgorithm>(rijndael as RijndaelManaged, key, 'ϱ', 938);
          AggregateFunction.ApplyCipherMode<SymmetricAlgorithm>(rijndael as RijndaelManaged, CipherMode.CBC, 665, 764);
          DsaParametersKey2.ConfigurePadding<SymmetricAlgorithm>(rijndael as RijndaelManaged, PaddingMode.PKCS7, 'ȡ', 579);

          object cipherBytes;
          // With the default 128-bit block, 20 plain bytes produce 32 cipher bytes.
          cipherBytes = CryptoTransformBase.CreateCipherTransform<SymmetricAlgorithm>(rijndael as RijndaelManaged, '\u0018', '=').TransformFinalBlock(plainBytes, 0, plainBytes.Length);

          object result;
          result = null;
          // The output buffer holds the IV first and the cipher text after it. A 16-byte IV with
          // 32 cipher bytes gives 48 bytes, which encode to 64 Base64 characters.
          result = new byte[(cipherBytes as byte[]).Length + iv.Length];
          DecryptingStream.k<System.Array, System.Array>(iv, 0, (byte[])result, 0, iv.Length, 162, 177);

          // The cipher text starts at offset iv.Length, right after the IV prefix.
          Buffer.BlockCopy((Array)(cipherBytes as byte[]), 0, (Array)(byte[])result, iv.Length, ((byte[])cipherBytes).Length);

          return Convert.ToBase64String(result as byte[]);
        }
        catch (Exception ex)
        {
          throw new Exception("Unable to decrypt value: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// Decrypts the specified cipher test in rijndael with a integrated cipher text
    /// </summary>
    /// <param name="cipherBytes">The cipher text.</param>
    /// <param name="iv">The iv.</param>
    /// <param name="key">The key.</param>
    /// <returns></returns>
    public static String DecryptCbc(byte[] cipherBytes, byte[] iv, byte[] key)
    {
      {
        try
        {
          Rijndael rijndael;
          rijndael = new RijndaelManaged();

          MelmeTro.src.createResources_mirorel.Y<SymmetricAlgorithm>(rijndael as RijndaelManaged, iv, 957, 927);
          Rc2CipherHelper.SetKey<SymmetricAlgorithm>(rijndael as RijndaelManaged, key, 'ƴ', 495);
          AggregateFunction.ApplyCipherMode<SymmetricAlgorithm>(rijndael as RijndaelManaged, CipherMode.CBC, 803, 838);
          DsaParametersKey2.ConfigurePadding<SymmetricAlgorithm>(rijndael as RijndaelManaged, PaddingMode.PKCS7, '˷', 661);

          object plainBytes;
          // The first 16 bytes are skipped as the IV prefix written by EncryptCbc, and decryption
          // uses the iv argument instead. An input shorter than 16 bytes throws and is wrapped by
          // the catch.
          plainBytes = DebugRequestHandler.CreateDecryptor<SymmetricAlgorithm>(rijndael, 709, 'ʴ').TransformFinalBlock(cipherBytes, 16, cipherBytes.Length - 16);

          // The decrypted bytes are decoded as text with SelectEncoding, so this suits only
          // plaintext that was produced from a string.
          return SelectEncoding('ˌ', 'ʵ').GetString((byte[])plainBytes);

        }
        catch (Exception ex)
        {
          throw new Exception("Unable to decrypt value: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// Protects the specified plain text.
    /// </summary>
    /// <param name="plainText"></param>
    /// <param name="key"></param>
    /// <param name="localMachine">protect data for the local machine instead of the current user.</param>
    /// <returns></returns>
    public static String ProtectData(string plainText, string key, bool localMachine)
    {
      {
        try
        {
          object plainBytes;
          plainBytes = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(SelectEncoding('\u009D', 'ä'), plainText, 770, 778);

          object keyBytes;
          keyBytes = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(SelectEncoding('U', ','), key, 895, 887);

          object protectedBytes;
          // The flag chooses the protection scope. UnprotectData must receive the same key and
          // scope to recover the data.
          protectedBytes = KeyDeriver.ProtectWithScope(plainBytes as byte[], (byte[])keyBytes, (localMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser), 302, 'Ű');

          return Convert.ToBase64String((byte[])protectedBytes);
        }
        catch (Exception ex)
        {
          throw new Exception("Unable to encrypt value: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// Decrypts the specified cipher text.
    /// </summary>
    /// <param name="cipherText">The cipher text.</param>
    /// <param name="key">The key.</param>
    /// <param name="localMachine">protect data for the local machine instead of the current user.</param>
    /// <returns></returns>
    public static String UnprotectData(string cipherText, string key, bool localMachine)
    {
      {
        try
        {
          object cipherBytes;
          cipherBytes = CertificateFileLoader.H<string>(cipherText, 239, '¹');

          object keyBytes;
          keyBytes = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(SelectEncoding('ϛ', '\u03A2'), key, 799, 791);

          object plainBytes;
          // The key is encoded with the same SelectEncoding call as in ProtectData, so an
          // identical key string yields identical bytes.
          plainBytes = NamespaceXmlWriter.UnprotectBytes(cipherBytes as byte[], (byte[])keyBytes, (localMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser), 570, 636);

          return SelectEncoding('ƻ', 'ǂ').GetString((byte[])plainBytes);
        }
        catch (Exception ex)
        {
          throw new Exception("Unable to encrypt value: " + ex.Message);
        }
      }
    }

    /// <summary>
    /// Pad the specified source
    /// </summary>
    /// <param name="source"></param>
    /// <param name="padChar"></param>
    /// <param name="totalLength"></param>
    /// <returns></returns>
    public static string PadKey(string source, char padChar, int totalLength)
    {
      {
        IComparable padded;
        padded = source;

        int n;
        // The loop adds one padChar per pass until the count reaches totalLength. For ("abc", ' ',
        // 16) it runs 13 times. A source already at or beyond totalLength comes back unchanged.
        for (n = ValueHelper.MeasureStringLength<string>(source, 135, 146); n < totalLength; n++)
        {
          padded = ColumnVisitor.ConcatToString<object, object>((string)padded, (object)padChar, 475, 407);
        }

        return padded as string;
      }
    }

    /// <summary>
    /// Computes H((K xor opad) || H((K xor ipad) || message)). The key must hold at least 64 bytes,
    /// since every index below 64 is read, and ReduceKey guarantees exactly 64.
    /// </summary>
    internal static Byte[] ComputeHmacCore(HashAlgorithm algorithm, Byte[] key, Byte[] message)
    {
      {
        object innerKey;
        // New byte arrays start zero-filled, and every one of the 64 bytes is overwritten by the
        // loop.
        innerKey = new byte[HmacBlockSize];
        int n;
        for (n = 0; n < HmacBlockSize; n++)
        {
          (innerKey as byte[])[n] = (byte)(key[n] ^ 54);
        }

        object outerKey;
        outerKey = new byte[HmacBlockSize];
        for (n = 0; n < HmacBlockSize; n++)
        {
          (outerKey as byte[])[n] = (byte)(key[n] ^ 92);
        }

        object innerData;
        // The inner input is the 64-byte padded key followed by the message. A 10-byte message
        // gives 74 bytes.
        innerData = new byte[HmacBlockSize + message.Length];
        Clock.c(innerKey as byte[], 0, innerData as byte[], 0, HmacBlockSize);
        Clock.c(message, 0, innerData as byte[], HmacBlockSize, message.Length);

        object innerHash;
        // The same algorithm object is used for both the inner and the outer hash.
        innerHash = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(algorithm, (byte[])innerData, 545, 555);

        object outerData;
        // The outer input is the 64-byte padded key plus the inner digest. With SHA-256 the digest
        // is 32 bytes, so the array is 96 bytes.
        outerData = new byte[HmacBlockSize + ((byte[])innerHash).Length];
        Clock.c(outerKey as byte[], 0, outerData as byte[], 0, HmacBlockSize);
        Clock.c(innerHash as byte[], 0, (byte[])outerData, HmacBlockSize, ((byte[])innerHash).Length);

        return ReplaySocket.ComputeKeyedHash<HashAlgorithm>(algorithm, (byte[])outerData, 448, 458);
      }
    }

    /// <summary>
    /// Brings an HMAC key to exactly 64 bytes. A 100-byte key is first hashed (20 bytes with
    /// SHA-1), while a shorter key is used as it is.
    /// </summary>
    internal static byte[] ReduceKey(HashAlgorithm algorithm, byte[] key)
    {
      if (key.Length > HmacBlockSize)
      {
        key = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(algorithm, key, 541, 535);
      }

      object padded;
      padded = new byte[HmacBlockSize];

      // The new array starts zero-filled, so any of the 64 bytes not written here stay 0. A
      // 20-byte key leaves 44 trailing zeros.
      Clock.c(key, 0, (byte[])padded, 0, MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(HmacBlockSize, key.Length, 134, 'º'));
      object result;
      result = (byte[])padded;

      return (byte[])result;
    }
  }
}
