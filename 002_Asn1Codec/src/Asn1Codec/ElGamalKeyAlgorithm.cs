/*
 * Implements an ElGamal key object and a family of HMAC keyed hashes. The ElGamal class gets its
 * prime, generator, public and private values either by generating them or by importing an
 * ElGamalParameters byte bag, and Encrypt and Decrypt need those values set first. Encrypt pads
 * the message into one prime-sized block and returns two byte arrays, which Decrypt takes back and
 * unpads. The HMAC base derives inner and outer pad blocks from the key, buffers input into whole
 * blocks for the inner hash, and finishes with an outer hash over the inner result.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec {
/// <summary>
/// PublicParams holds the prime and PrivateParams the private value, while the generator and public
/// value live on the state object; Reset and the constructor clear all four together.
/// </summary>
sealed class ElGamalKeyAlgorithm : AsymmetricKeyBase2 {
  private EvdeFen.Sql.SqlTokenizer.h state;

  public ElGamalKeyAlgorithm() : this(false) {
  }

  /// <summary>
  /// Legal sizes run from 512 to 4096 bits in steps of 64, with 1024 as the default; the flag given
  /// here makes ImportKeyParts reject primes whose size is outside that range.
  /// </summary>
  public ElGamalKeyAlgorithm(bool validateKeySize) {
    state = new EvdeFen.Sql.SqlTokenizer.h();
    PublicParams = null;
    state.s = null;
    state.l = null;
    PrivateParams = null;
    state.E = validateKeySize;
    LegalKeySizesValue = new KeySizes[1]{ new KeySizes(512, 4096, 64) };
    KeySizeValue = 1024;
  }

  public override byte[] EncryptBlocks(byte[][] data) {
    return Decrypt(data);
  }

  public override byte[][] DecryptBlocks(byte[] data) {
    return Encrypt(data);
  }

  /// <summary>
  /// Generates a key first if none is set, then writes each value as unsigned bytes; the private
  /// value is filled in only when asked for and otherwise stays null.
  /// </summary>
  public override ElGamalParameters ExportKeyParts(bool includePrivateParameters) {
    if (state.s == null) {
      GenerateKey(true);
    }

    ElGamalParameters parameters = new ElGamalParameters();
    parameters.Prime = CryptoHelper.GetUnsignedBytes(PublicParams);
    parameters.Generator = CryptoHelper.GetUnsignedBytes(state.s);
    parameters.PublicValue = CryptoHelper.GetUnsignedBytes(state.l);
    if (includePrivateParameters) {
      parameters.PrivateValue = CryptoHelper.GetUnsignedBytes(PrivateParams);
    }

    return parameters;
  }

  /// <summary>
  /// Generation here uses the smaller subgroup size from GetSubgroupBits rather than the full key
  /// size.
  /// </summary>
  public ElGamalParameters GetParameters(bool includePrivateParameters, bool skipGeneration) {
    if (state.s == null && !skipGeneration) {
      GenerateKey(false);
    }

    return ExportKeyParts(includePrivateParameters);
  }

  /// <summary>
  /// Throws unless Prime is present and passes its check and Generator and PublicValue are both
  /// given. The key size is then taken from the imported prime, so an imported 2048-bit prime sets
  /// KeySizeValue to 2048.
  /// </summary>
  public override void ImportKeyParts(ElGamalParameters parameters) {
    BigNumber prime = null;
    bool valid = false;
    if (parameters.PrivateValue != null) {
    }

    if (parameters.Prime != null) {
      prime = new BigNumber(1, parameters.Prime);
      valid = prime.HH() != 0 && parameters.Generator != null && parameters.PublicValue != null;
    }

    if (!valid)
      throw new CryptographicException("Specified ElGamal parameters are invalid.");
    // Reached only after the validity check above, so prime is not null here.
    if (state.E && !CryptoHelper.IsValidKeySize(LegalKeySizesValue, prime.d())) {
      CryptoHelper.ThrowInvalidKeySize(LegalKeySizesValue);
    }

    KeySizeValue = prime.d();
    PublicParams = prime;
    state.s = new BigNumber(1, parameters.Generator);
    if (parameters.PublicValue != null) {
      state.l = new BigNumber(1, parameters.PublicValue);
    }

    if (parameters.PrivateValue != null) {
      PrivateParams = new BigNumber(1, parameters.PrivateValue);
    }
  }

  public override string KeyExchangeAlgorithm {
    get {
      return null;
    }
  }

  public override string SignatureAlgorithm {
    get {
      return "http://www.w3.org/2000/09/xmldsig#elgamal";
    }
  }

  ~ElGamalKeyAlgorithm() {
    Dispose(false);
  }

  protected override void Dispose(bool disposing) {
  }

  /// <summary>
  /// Expects exactly the two arrays Encrypt returns, in the same order, and needs a private key.
  /// </summary>
  byte[] Decrypt(byte[][] data) {
    if (data == null)
      throw new ArgumentNullException("rgb");
    if (data.Length != 2)
      throw new CryptographicException("Invlid ElGamal data.");
    if (state.s == null)
      throw new CryptographicException("ElGamal parameters not set.");
    if (PrivateParams == null)
      throw new CryptographicException("Cannot decrypt without a private key.");
    // Byte length of the prime, rounded up: a 1024-bit prime gives (1024+7)/8 = 128.
    int length = (PublicParams.d() + 7) / 8;
    BigNumber a = new BigNumber(1, data[0]);
    BigNumber b = new BigNumber(1, data[1]);
    BigNumber message = a.c(PublicParams.d(BigNumber.geq).d(PrivateParams), PublicParams);
    message = message.g(b).F(PublicParams);
    byte[] padded = message.HE();
    if (padded.Length > length)
      throw new CryptographicException("Invalid cipher text length.");
    // After the first byte, the recovered block must hold nonzero padding and then a zero byte
    // before the message.
    if (padded[0] > 2)
      throw new CryptographicException("Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.");
    int index = 1;
    while (index < padded.Length && padded[index] != 0) {
      index++;
    }

    // The first zero must fall at index 9 or later, so at least eight padding bytes are required.
    if (index < 9)
      throw new CryptographicException("Inadequate amount of padding in encrypted message.");
    if (index == padded.Length)
      throw new CryptographicException("No delimiter between padding and encrypted data found.");
    // Everything after the zero delimiter is the message.
    byte[] result = new byte[padded.Length - index - 1];
    Buffer.BlockCopy(padded, index + 1, result, 0, result.Length);
    return result;
  }

  /// <summary>
  /// Builds one block per call, so input is limited to the prime's byte length minus 11; with a
  /// 1024-bit key that is 128 - 11 = 117 bytes.
  /// </summary>
  public byte[][] Encrypt(byte[] data) {
    if (data == null)
      throw new ArgumentNullException("rgb");
    if (state.s == null)
      throw new CryptographicException("ElGamal parameters not set.");
    int length = (PublicParams.d() + 7) / 8;
    if (data.Length > length - 11)
      throw new CryptographicException("Message too long.");
    // Layout is a zero byte, the value 2, nonzero random padding, a zero delimiter, then the data
    // at the end. For 10 bytes of data in a 128-byte block, random bytes fill indexes 2 to 116,
    // index 117 stays zero, and the data occupies 118 to 127.
    byte[] padded = new byte[length];
    padded[1] = 2;
    CryptoHelper.FillRandom(padded, 2, length - data.Length - 3);
    // Any zero among the random bytes is turned into 1, so the first zero Decrypt finds is the
    // delimiter.
    for (int i = 2; i < length - data.Length - 1; i++) {
      if (padded[i] == 0) {
        padded[i] = 1;
      }
    }

    Buffer.BlockCopy(data, 0, padded, length - data.Length, data.Length);
    BigNumber message = new BigNumber(1, padded);
    BigNumber k = new BigNumber(1, CryptoHelper.GenerateRandomBytes(KeySizeValue - 1));
    if (k.hV(PublicParams.d(BigNumber.geq)) > 0) {
      k = new BigNumber(1, CryptoHelper.GenerateRandomBytes(KeySizeValue - 1));
    }

    byte[][] result = new byte[2][];
    // The two results must be kept in this order because Decrypt reads them by position.
    result[0] = state.s.c(k, PublicParams).HE();
    BigNumber shared = state.l.c(k, PublicParams);
    result[1] = message.g(shared).F(PublicParams).HE();
    return result;
  }

  public void Reset() {
    PublicParams = null;
    state.s = null;
    state.l = null;
    PrivateParams = null;
  }

  /// <summary>
  /// With fullSize the subgroup gets KeySizeValue - 1 bits; otherwise its size comes from the table
  /// in GetSubgroupBits.
  /// </summary>
  void GenerateKey(bool fullSize) {
    Random random = new CryptoRandom();
    int subgroupBits = KeySizeValue - 1;
    if (!fullSize) {
      subgroupBits = GetSubgroupBits(KeySizeValue);
    }

    BigNumber subgroup = new BigNumber(subgroupBits, 100, random);
    PublicParams = new BigNumber(KeySizeValue, 100, random);
    BigNumber test1, test2;
    // Redraws the generator candidate until neither check value computed against the prime comes
    // out as 1.
    do {
      state.s = new BigNumber(KeySizeValue / 2, random);
      test1 = state.s.c(new BigNumber(2, random), PublicParams);
      test2 = state.s.c(subgroup, PublicParams);
    } while (test1.HH() == 1 || test2.HH() == 1);

    // Redraws the private value until it compares below the value derived from the prime.
    do {
      PrivateParams = new BigNumber(KeySizeValue, random);
    } while (PrivateParams.hV(PublicParams.d(BigNumber.geq)) >= 0);

    state.l = state.s.c(PrivateParams, PublicParams);
  }

  /// <summary>
  /// Maps a key size to a bit count by stepping through fixed thresholds, so 1024 gives 165 and
  /// 2000 gives 225. Sizes above 5120 use keySize / 8 + 200, so 6000 gives 950.
  /// </summary>
  int GetSubgroupBits(int keySize) {
    if (keySize <= 512) return 119;
    if (keySize <= 768) return 145;
    if (keySize <= 1024) return 165;
    if (keySize <= 1280) return 183;
    if (keySize <= 1536) return 198;
    if (keySize <= 1792) return 212;
    if (keySize <= 2048) return 225;
    if (keySize <= 2304) return 237;
    if (keySize <= 2560) return 249;
    if (keySize <= 2816) return 249;
    if (keySize <= 3072) return 259;
    if (keySize <= 3328) return 269;
    if (keySize <= 3584) return 279;
    if (keySize <= 3840) return 288;
    if (keySize <= 4096) return 296;
    if (keySize <= 4352) return 305;
    if (keySize <= 4608) return 313;
    if (keySize <= 4864) return 320;
    if (keySize <= 5120) return 328;
    return keySize / 8 + 200;
  }

  /// <summary>
  /// Draws from the system cryptographic generator in place of the default pseudo-random sequence,
  /// so the big-number constructors get unpredictable bits.
  /// </summary>
  sealed class CryptoRandom : Random {
    readonly RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider();

    protected override double Sample() {
      byte[] buffer = new byte[8];
      generator.GetBytes(buffer);
      // Keeps the top 53 of 64 random bits and divides by 2^53, giving a double in [0, 1) with
      // every step the same size.
      return (BitConverter.ToUInt64(buffer, 0) >> 11) / (double)(1UL << 53);
    }

    public override int Next() {
      return (int)(Sample() * int.MaxValue);
    }

    public override int Next(int minValue, int maxValue) {
      if (minValue > maxValue)
        throw new ArgumentOutOfRangeException("minValue");
      // Widens to long so a span such as int.MinValue to int.MaxValue cannot overflow; the result
      // lies in [minValue, maxValue).
      return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue)));
    }

    public override void NextBytes(byte[] buffer) {
      generator.GetBytes(buffer);
    }
  }
}

/// <summary>
/// Holds each ElGamal value as an unsigned byte array; a null field means that value is absent.
/// </summary>
sealed class ElGamalParameters {
  public ElGamalParameters() {
  }

  public byte[] Prime = null;
  public byte[] Generator = null;
  public byte[] PublicValue = null;
  public byte[] PrivateValue = null;
}

/// <summary>
/// Plain field holder with defaults of null and zero, except that isFinal starts true and index
/// starts at -1.
/// </summary>
sealed class KeyScheduleState {
  public KeyScheduleState() {
  }

  public byte[] digest = null;
  public byte[] key = null;
  public byte[] iv = null;
  public byte[] tag = null;
  public uint counter = 0u;
  public int blockLength = 0;
  public bool isFinal = true;
  public ulong bitCount = 0ul;
  public ulong totalLength = 0ul;
  public ulong[] wordBuffer = null;
  public ulong[] stateWords = null;
  public byte[] output = null;
  public uint[] tableWords = null;
  public int position = 0;
  public int index = -1;
}

/// <summary>
/// Shared HMAC logic: innerPad holds the key combined with 54 for the inner hash, the context's
/// Salt holds the key combined with 92 for the outer hash, and the context's Hash buffer collects
/// input until a whole block can be hashed.
/// </summary>
abstract class HmacAlgorithmBase : KeyedHashAlgorithm {
  const int InnerPadByte = 54;
  const int OuterPadByte = 92;
  bool hashing;
  HashAlgorithm innerHash;
  byte[] innerPad;
  byte[] rawKey;
  LicenseWriter.HashContext context;
  int blockSize = 64;

  public static HashAlgorithm CreateHmac() {
    return CreateHmacAlgorithm("HMACSHA1");
  }

  /// <summary>
  /// Names are matched exactly by ordinal comparison; an unknown name throws.
  /// </summary>
  public static HashAlgorithm CreateHmacAlgorithm(string name) {
    if (BufferHelper.EqualsOrdinal(name, "HMACSHA1")) {
      return new HmacSha1();
    }
    else if (BufferHelper.EqualsOrdinal(name, "HMACMD5")) {
      return new HmacMd5();
    }
    else if (BufferHelper.EqualsOrdinal(name, "HMACSHA224")) {
      return new HmacSha224();
    }
    else if (BufferHelper.EqualsOrdinal(name, "HMACSHA256")) {
      return new HmacSha256();
    }
    else if (BufferHelper.EqualsOrdinal(name, "HMACSHA384")) {
      return new HmacSha384();
    }
    else if (BufferHelper.EqualsOrdinal(name, "HMACSHA512")) {
      return new HmacSha512();
    }
    else if (BufferHelper.EqualsOrdinal(name, "HMACRIPEMD160")) {
      return new HmacRipeMd160();
    }

    throw new CryptographicException("Keyed hash algorithm " + name + " is not supported.");
  }

  protected HmacAlgorithmBase(string hashName) : this(hashName, null) {
  }

  /// <summary>
  /// Order matters: SetBlockSize allocates the pad arrays, SetHashName creates the inner hash used
  /// for long keys, and only then can SetKey fill the pads.
  /// </summary>
  protected HmacAlgorithmBase(string hashName, byte[] key) {
    context = new LicenseWriter.HashContext();
    hashing = false;
    innerHash = null;
    context.Hasher = null;
    context.Hash = null;
    context.Iterations = 0;
    SetBlockSize(hashName);
    SetHashName(hashName);
    SetKey(key);
  }

  /// <summary>
  /// Any name outside the listed hashes throws before the pad arrays are replaced.
  /// </summary>
  public void SetBlockSize(string hashName) {
    if (BufferHelper.EqualsOrdinal(hashName, "SHA1")) {
      blockSize = 64;
    }
    else if (BufferHelper.EqualsOrdinal(hashName, "SHA224")) {
      blockSize = 64;
    }
    else if (BufferHelper.EqualsOrdinal(hashName, "SHA256")) {
      blockSize = 64;
    }
    else if (BufferHelper.EqualsOrdinal(hashName, "SHA384")) {
      blockSize = 128;
    }
    else if (BufferHelper.EqualsOrdinal(hashName, "SHA512")) {
      blockSize = 128;
    }
    else if (BufferHelper.EqualsOrdinal(hashName, "MD5")) {
      blockSize = 64;
    }
    else if (BufferHelper.EqualsOrdinal(hashName, "RIPEMD160")) {
      blockSize = 64;
    }
    else {
      throw new CryptographicException("Keyed hash algorithm " + hashName + " is not supported.");
    }

    innerPad = new byte[blockSize];
    context.Salt = new byte[blockSize];
  }

  public string GetHashName() {
    return context.Password;
  }

  public void SetHashName(string hashName) {
    context.Password = hashName;
    innerHash = CreateInnerHash(context.Password);
    context.Hasher = CreateInnerHash(context.Password);
    hashing = false;
    HashSizeValue = CryptoHelper.GetHashSize(context.Hasher);
    HashValue = new byte[HashSizeValue / 8];
  }

  protected virtual HashAlgorithm CreateInnerHash(string hashName) {
    return CryptoHelper.CreateHashAlgorithm(hashName);
  }

  public override byte[] Key {
    get {
      return base.Key;
    }

    set {
      SetKey(value);
    }
  }

  /// <summary>
  /// A key longer than the block is first hashed down, and a null key becomes empty, which gives
  /// pads of the constants alone. The raw key is kept so HashName can re-derive the pads later.
  /// </summary>
  public void SetKey(byte[] rgbKey) {
    if (hashing)
      throw new CryptographicException("Cannot set key once hashing has begun.");
    rawKey = rgbKey == null ? null : (byte[])rgbKey.Clone();
    if (rgbKey == null) {
      KeyValue = new byte[0];
    }
    else if (rgbKey.Length > blockSize) {
      KeyValue = innerHash.ComputeHash(rgbKey);
    }
    else {
      KeyValue = (byte[])rgbKey.Clone();
    }

    // Clears the pads so bytes from an earlier, longer key cannot remain past the new key's
    // length.
    for (int i = 0; i < blockSize; i++) {
      innerPad[i] = 0;
      context.Salt[i] = 0;
    }

    Buffer.BlockCopy(KeyValue, 0, innerPad, 0, KeyValue.Length);
    Buffer.BlockCopy(KeyValue, 0, context.Salt, 0, KeyValue.Length);
    for (int i = 0; i < blockSize; i++) {
      innerPad[i] ^= InnerPadByte;
      context.Salt[i] ^= OuterPadByte;
    }
  }

  public string HashName {
    get {
      return GetHashName();
    }

    // Block size must change before the key is applied again, because both pad lengths and the
    // threshold for hashing long keys depend on it.
    set {
      SetBlockSize(value);
      SetHashName(value);
      SetKey(rawKey);
    }
  }

  protected override void Dispose(bool disposing) {
    base.Dispose(disposing);
  }

  /// <summary>
  /// Clears the started flag and the buffer count so a new message can begin, and the key can be
  /// set again.
  /// </summary>
  public override void Initialize() {
    hashing = false;
    context.Iterations = 0;
    innerHash.Initialize();
    context.Hasher.Initialize();
  }

  /// <summary>
  /// The first call feeds the inner pad block into the inner hash, and the hash runs only full
  /// blocks through TransformBlock. For example, with a 64-byte block, 100 bytes of input hash one
  /// block and leave 36 bytes buffered.
  /// </summary>
  protected override void HashCore(byte[] rgb, int ib, int cb) {
    if (!hashing) {
      innerHash.Initialize();
      innerHash.TransformBlock(innerPad, 0, blockSize, innerPad, 0);
      context.Hash = new byte[blockSize];
      hashing = true;
    }

    int offset = 0;
    while (offset < cb) {
      int toHash = Math.Min(context.Hash.Length - context.Iterations, cb - offset);
      Buffer.BlockCopy(rgb, ib + offset, context.Hash, context.Iterations, toHash);
      context.Iterations += toHash;
      offset += toHash;
      if (context.Iterations == context.Hash.Length) {
        innerHash.TransformBlock(context.Hash, 0, context.Hash.Length, context.Hash, 0);
        context.Iterations = 0;
      }
    }
  }

  /// <summary>
  /// Flushes the buffered remainder, then hashes the outer pad block followed by the inner digest.
  /// </summary>
  protected override byte[] HashFinal() {
    innerHash.TransformFinalBlock(context.Hash, 0, context.Iterations);
    context.Iterations = 0;
    byte[] innerValue = CryptoHelper.GetHashValue(innerHash);
    context.Hasher.Initialize();
    context.Hasher.TransformBlock(context.Salt, 0, blockSize, context.Salt, 0);
    context.Hasher.TransformFinalBlock(innerValue, 0, innerValue.Length);
    Array.Copy(CryptoHelper.GetHashValue(context.Hasher), 0, HashValue, 0, HashSizeValue / 8);
    return HashValue;
  }
}

sealed partial class HmacMd5 : HmacAlgorithmBase {
  public HmacMd5() : this(null) {
  }

  public HmacMd5(byte[] key) : base("MD5", key) {
  }

  internal sealed class ListingOptions {
    internal string[] procedures;
    internal bool isEnabled;
    internal string firstName;
    internal string secondName;

    internal ListingOptions() {
    }
  }

  internal sealed class SignedBufferState {
    internal sbyte[] signedBytes;
    internal int length;

    internal SignedBufferState() {
    }
  }
}

/// <summary>
/// Each of these subclasses only passes its hash name and optional key to the base.
/// </summary>
sealed class HmacRipeMd160 : HmacAlgorithmBase {
  public HmacRipeMd160() : this(null) {
  }

  public HmacRipeMd160(byte[] key) : base("RIPEMD160", key) {
  }
}

sealed class HmacSha1 : HmacAlgorithmBase {
  public HmacSha1() : this(null) {
  }

  public HmacSha1(byte[] key) : base("SHA1", key) {
  }
}

sealed class HmacSha224 : HmacAlgorithmBase {
  public HmacSha224() : this(null) {
  }

  public HmacSha224(byte[] key) : base("SHA224", key) {
  }
}

sealed class HmacSha256 : HmacAlgorithmBase {
  public HmacSha256() : this(null) {
  }

  public HmacSha256(byte[] key) : base("SHA256", key) {
  }
}

sealed class HmacSha384 : HmacAlgorithmBase {
  public HmacSha384() : this(null) {
  }

  public HmacSha384(byte[] key) : base("SHA384", key) {
  }
}

sealed class HmacSha512 : HmacAlgorithmBase {
  public HmacSha512() : this(null) {
  }

  public HmacSha512(byte[] key) : base("SHA512", key) {
  }
}

}
