/*
 * Builds symmetric ciphers on top of SymmetricAlgorithm: a base with cloning key and IV setters
 * and a mode override, a CBC-configured algorithm whose transforms come from other classes, a
 * table-driven AES engine, and an AEAD family picked by name or id. AesEngine builds all its S-box
 * and round tables once in its static constructor. ExpandKey must run before EncryptBlock or
 * DecryptBlock, because it fills both the forward schedule and the reordered one that DecryptBlock
 * reads. AeadCipher keeps associated data, nonce and tag size in shared fields and hands them to
 * subclass factories. TransformContainer fixes the legal sizes and a 96-bit default tag, then
 * builds encryptor and decryptor objects from those values.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Asn1Codec {
  internal abstract class SymmetricAlgorithmBase : SymmetricAlgorithm {
    internal byte[] AssociatedData;
    /// <summary>
    /// Tag length in bits. AeadCipher.SetTagLength writes it only after checking it against
    /// ValidTagSizes, and TransformContainer sets it to 96 when constructed.
    /// </summary>
    internal int TagSize;
    internal long DataLength;
    internal int NonceSize;

    /// <summary>
    /// The size getters and setters from here down to GetKeyBytes pass this instance and fixed
    /// numeric arguments to static helpers elsewhere, so their results depend entirely on those
    /// helpers.
    /// </summary>
    public virtual int GetTagLength() {
      return CipherSizeProxy.GetSize<SymmetricAlgorithm>(this, 310, 326);
    }
    public virtual void SetFeedbackSize(int size) {
      EncryptingWriter.SetKeySize<SymmetricAlgorithm>(this, size, '\u027F', '\u0273');
    }

    public virtual int GetBlockSize() {
      return CipherSizeProxy.GetSize<SymmetricAlgorithm>(this, 606, 559);
    }
    public virtual void SetBlockSize(int size) {
      SignedData.SetBlockSize<SymmetricAlgorithm>(this, size, 637, 619);
    }

    public virtual int GetKeyLength() {
      return SymmetricParameter.GetFeedbackSize<SymmetricAlgorithm>(this, 741, 702);
    }
    public virtual void SetTagLength(int length) {
      PingRequest.ConfigureCipher<SymmetricAlgorithm>(this, length, 329, '\u011E');
    }

    public virtual byte[] GetIVBytes() {
      return (byte[])RsaKeyAsn1.GetInitVector<SymmetricAlgorithm>(this, 132, 128);
    }
    public virtual void SetIVBytes(byte[] rgbIV) {
      // Assigning through the IV property keeps the base class's length check, so the array must
      // be BlockSize/8 bytes (16 here). A null argument throws at Clone.
      IV = (byte[])rgbIV.Clone();
    }

    public virtual byte[] GetKeyBytes() {
      return EncryptedDataPacket.GetKeyBytes<SymmetricAlgorithm>(this, '\u035B', 891) as byte[];
    }
    public virtual void SetKeyBytes(byte[] rgbKey) {
      // The Key property setter checks the length against LegalKeySizes, so ComboBoxItemsAccessor
      // accepts only 16-, 24- or 32-byte keys.
      Key = (byte[])rgbKey.Clone();
    }

    public override CipherMode Mode {
      get { return base.Mode; }
      set {
        // CipherMode runs CBC=1, ECB=2, OFB=3, CFB=4, CTS=5, so this test is true only for values
        // outside those five. Such values pass through base.Mode and its checks, while the five
        // named modes skip it.
        if (!((value == CipherMode.CTS) || ((value >= CipherMode.CBC) && (value <= CipherMode.CFB)))) {
          base.Mode = value;
        }
        // Written for every value, so the mode handed to the transforms is always the last one
        // assigned, even when the base setter was skipped.
        this.ModeValue = value;
      }
    }

    protected SymmetricAlgorithmBase() { }

    /// <summary>
    /// Holds progress flags, a step counter and a byte buffer with no logic of its own; each field
    /// starts at false, 0 or null.
    /// </summary>
    internal sealed class CipherState {
      internal bool IsEncrypting;
      internal bool IsAuthenticated;
      internal int Step;
      internal bool IsReady;
      internal byte[] Buffer;
      internal bool IsComplete;
      internal bool HasError;

      internal CipherState() { }
    }
  }
  /// <summary>
  /// Configures 128-bit blocks and keys of 128, 192 or 256 bits (range 128 to 256, step 64),
  /// defaulting to a 256-bit key, CBC and no padding. Encryption and decryption use two different
  /// transform types, each given the current ModeValue and PaddingValue.
  /// </summary>
  internal class ComboBoxItemsAccessor : SymmetricAlgorithmBase {
    public ComboBoxItemsAccessor() {
      KeySizes[] keySizes = new KeySizes[1];
      keySizes[0] = new KeySizes(128, 256, 64);
      base.LegalKeySizesValue = keySizes;
      keySizes = new KeySizes[1];
      keySizes[0] = new KeySizes(128, 128, 0);
      base.LegalBlockSizesValue = keySizes;
      BlockSizeValue = 128;
      FeedbackSizeValue = 128;
      KeySizeValue = 256;
      ModeValue = CipherMode.CBC;
      PaddingValue = PaddingMode.None;
    }

    public override void GenerateKey() {
      // KeySizeValue of 256 gives 32 random bytes, which SetKeyBytes clones into Key.
      SetKeyBytes(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
    }
    public override void GenerateIV() {
      // BlockSizeValue is 128, so this yields a 16-byte IV whatever the feedback size.
      SetIVBytes(CryptoHelper.GenerateRandomBytes(BlockSizeValue / 8));
    }

    public override ICryptoTransform CreateDecryptor(
          byte[] rgbKey, byte[] rgbIV) {
      return new Block16CipherTransform(rgbKey, rgbIV, ModeValue, PaddingValue);
    }
    public override ICryptoTransform CreateEncryptor(
          byte[] rgbKey, byte[] rgbIV) {
      return new UInt32KeyCipher(rgbKey, rgbIV, ModeValue, PaddingValue);
    }

    /// <summary>
    /// check1 and check2 are ignored; the result is the combo box's live Items collection.
    /// </summary>
    internal static ComboBox.ObjectCollection GetComboItems<T0>(T0 comboBox, short check1, short check2) where T0 : ComboBox {
      return comboBox.Items;
    }

    /// <summary>
    /// Returns the stream's CanWrite; neither check argument has any effect.
    /// </summary>
    internal static bool CanWriteStream<T0>(T0 stream, int check1, char check2) where T0 : Stream {
      return stream.CanWrite;
    }
  }
  internal sealed class AesEngine : ComboBoxItemsAccessor {
    public AesEngine() : base() { }

    /// <summary>
    /// Rotates right by 8 bits, e.g. 0x11223344 becomes 0x44112233. Each T-table is the previous
    /// one rotated, so one column pattern serves all four byte positions.
    /// </summary>
    private static uint RotateRight(uint value) {
      uint result = (value << 24) | (value >> 8);
      return result;
    }
    /// <summary>
    /// Multiplies by x in GF(2^8): when the top bit shifts out, the result is reduced with 0x1b.
    /// For example 0x80 gives 0x1b and 0x57 gives 0xae.
    /// </summary>
    private static uint xtime(uint a) {
      uint result = (a << 1) & 0xFFu;
      if ((a & 0x80u) > 0) {
        result ^= 0x1bu;
      }
      return result;
    }

    /// <summary>
    /// Multiplies by adding logarithms mod 255. Zero has no logarithm, so it is handled first. The
    /// mod 255 also copes with log[1] being 255.
    /// </summary>
    private static uint Multiply(uint x, uint y, uint[] pow, uint[] log) {
      uint result = ((x == 0) || (y == 0)) ? 0u : pow[(log[x] + log[y]) % 255];
      return result;
    }

    /// <summary>
    /// Round constants 0x01, 0x02, 0x04, ..., 0x80, 0x1b, 0x36, each held in the top byte.
    /// </summary>
    static uint[] Rcon;
    /// <summary>
    /// Encryption T-tables: ekey[i] holds Sr[i] times (2, 1, 1, 3) as a word from high byte to low,
    /// and ekey_1..ekey_3 are successive 8-bit right rotations of it.
    /// </summary>
    static uint[] ekey;
    static uint[] ekey_1;
    static uint[] ekey_2;
    static uint[] ekey_3;
    static uint[] Sr;
    static uint[] Sr_i;
    /// <summary>
    /// Sr_1..Sr_4 apply InvMixColumns to a raw byte; ExpandKey uses them to turn round keys into
    /// decryption round keys.
    /// </summary>
    static uint[] Sr_1;
    static uint[] Sr_2;
    static uint[] Sr_3;
    static uint[] Sr_4;
    /// <summary>
    /// Decryption T-tables: Sr_i[i] times (0e, 09, 0d, 0b) from high byte to low, plus three
    /// rotations.
    /// </summary>
    static uint[] rkeyr;
    static uint[] rke_1;
    static uint[] rke_2;
    static uint[] rke_3;

    static AesEngine() {
      ekey = new uint[256];
      ekey_1 = new uint[256];
      ekey_2 = new uint[256];
      ekey_3 = new uint[256];
      Sr = new uint[256];
      Sr_i = new uint[256];
      Sr_1 = new uint[256];
      Sr_2 = new uint[256];
      Sr_3 = new uint[256];
      Sr_4 = new uint[256];
      Rcon = new uint[10];
      rkeyr = new uint[256];
      rke_1 = new uint[256];
      rke_2 = new uint[256];
      rke_3 = new uint[256];

      uint[] pow = new uint[256];
      uint[] log = new uint[256];

      /* Precompute the log and antilog of GF(2^8), and Rcon. */
      for (uint i = 0, j = 1; i < 256; ++ i, j ^= xtime(j)) {
        // j walks the powers of 3, since j ^= xtime(j) is j·3. At i=255 it returns to 1, so log[1]
        // is overwritten from 0 to 255 and pow[255] equals pow[0].
        pow[i] = j;
        log[j] = i;
      }

      for (uint i = 0, j = 1; i < 10; i++, j = xtime(j)) {
        // Doubling runs 0x01 to 0x80 at i=7; the overflow at i=8 gives 0x1b, and i=9 gives 0x36.
        Rcon[i] = j << 24;
      }

      // Zero has no inverse, so its entry is set by hand to the affine constant and mapped back in
      // the inverse box.
      Sr[0x00] = 0x63u;
      Sr_i[0x63] = 0x00u;

      for (uint l = 1; l < 256; ++l) {
        /* The multiplicative inverse of m in GF (2 ^ 8) mod m (x) is the uint that, when multiplied by m, produces 1. */
        uint inv = pow[(0xff - log[l]) & 0xff];
        // The inverse's logarithm is 255 - log[l]. For l=1, log is 255, giving pow[0] = 1.
        uint res = inv;

        /* Build table forward and reverse S - box (could compute one from the other, but this would be ridiculous) */

        inv = ((inv << 1) | (inv >> 7)) & 0xff;
        // res becomes inv XOR its left rotations by 1 to 4 bits, plus 0x63. For l=1: 1^2^4^8^16 =
        // 0x1f, and 0x1f^0x63 = 0x7c = Sr[1].
        res ^= inv;
        inv = ((inv << 1) | (inv >> 7)) & 0xff;
        res ^= inv;
        inv = ((inv << 1) | (inv >> 7)) & 0xff;
        res ^= inv;
        inv = ((inv << 1) | (inv >> 7)) & 0xff;
        res ^= inv ^ 0x63u;

        Sr[l] = res;
        // The affine map is a bijection, so each res appears once and Sr_i is filled completely.
        Sr_i[res] = l;
      }
      for (uint i = 0; i < 256; ++ i) {
        uint a = Sr[i];   //<- The Rijndael Sbox
        uint a2 = xtime(a);

        // With a2 = 2a, the bytes from high to low are 2a, a, a, 3a. That is one MixColumns
        // column, so a single lookup does SubBytes and MixColumns for one byte.
        ekey[i] = a ^ a2 ^ (a << 8) ^ (a << 16) ^ (a2 << 24);
        ekey_1[i] = RotateRight(ekey[i]);
        ekey_2[i] = RotateRight(ekey_1[i]);
        ekey_3[i] = RotateRight(ekey_2[i]);

        a = Sr_i[i];  //<-Inverse

        /* We combine to "roll in" the FIPS matrix multiply with our SBox */

        rkeyr[i] = Multiply(0x0bu, a, pow, log) |
                  Multiply(0x0du, a, pow, log) << 8 |
                  Multiply(0x09u, a, pow, log) << 16 |
                  Multiply(0x0eu, a, pow, log) << 24;
        // Because << binds tighter than |, rkeyr[i] reads (0e·a, 09·a, 0d·a, 0b·a) from high to
        // low; the rotations give the other three positions.
        rke_1[i] = RotateRight(rkeyr[i]);
        rke_2[i] = RotateRight(rke_1[i]);
        rke_3[i] = RotateRight(rke_2[i]);
      }

      /* Tables for the inverse mix of the decryption round keys */
      for (uint i = 0; i < 256; ++ i) {
        // rkeyr already includes the inverse S-box, so indexing it by Sr[i] cancels that step.
        // Sr_1[i] is therefore InvMixColumns of i alone.
        Sr_1[i] = rkeyr[Sr[i]];
        Sr_2[i] = rke_1[Sr[i]];
        Sr_3[i] = rke_2[Sr[i]];
        Sr_4[i] = rke_3[Sr[i]];
      }
    }

    /// <summary>
    /// Reads four bytes at n as a big-endian word: {01, 02, 03, 04} gives 0x01020304.
    /// </summary>
    private static uint UINT_32BIT(byte[] x, int n) {
      uint ret = ((uint)(x[n] << 24) & 0xFF000000u) | ((uint)(x[n + 1] << 16) & 0x00FF0000u) | ((uint)(x[n + 2] << 8) & 0x0000FF00u) | (x[n + 3] & 0x000000FFu);
      return ret;
    }
    /// <summary>
    /// Writes a as four bytes, most significant first, the reverse of UINT_32BIT.
    /// </summary>
    private static void WR_LE_UINT32TOBYTE(uint a, byte[] x, int n) {
      x[n] = (byte)(a >> 24);
      x[n + 1] = (byte)((a & 0x00FF0000) >> 16);
      x[n + 2] = (byte)((a & 0x0000FF00) >> 8);
      x[n + 3] = (byte)(a & 0x000000FF);
    }


    /// <summary>
    /// Returns the round count. For 16-, 24- and 32-byte keys, expk needs 44, 54 or 64 words,
    /// because the 192 and 256 loops write past the last round key. expkr needs (rounds+1)·4 words:
    /// 44, 52 or 60.
    /// </summary>
    internal static int ExpandKey(byte[] key, uint[] expk, uint[] expkr) {
      int rounds = 0;
      int n1;
      int n2 = 0;

      int KeyBitLen = key.Length * 8;
      int RoundNumber = 10;

      /* Determine the number of rounds */
      switch (KeyBitLen) {
      // The default label shares the 128-bit case's round count.
      default:
      case 128:
        RoundNumber = 10; break;
      case 192:
        RoundNumber = 12; break;
      case 256:
        RoundNumber = 14; break;
      }

      // The key bytes become the first 4, 6 or 8 schedule words, big-endian.
      for (n1 = 0; n1 < KeyBitLen / 32; n1++) {
        expk[n1] = UINT_32BIT(key, 4 * n1);
      }

      switch (KeyBitLen) {
      case 128:
        for (n1 = 0, n2 = 0; n1 < RoundNumber; n1++, n2 += 4) {
          // New first word = old first word ^ Rcon ^ SubWord(RotWord(last word)): bits 16..23 are
          // substituted into the top byte and the old top byte moves to the bottom. Afterwards n2
          // is 40, the start of round key 10.
          expk[n2 + 4] = expk[n2 + 0] ^ Rcon[n1] ^ Sr[(expk[n2 + 3] >> 16) & 0xff] << 24 ^ Sr[(expk[n2 + 3] >> 8) & 0xff] << 16 ^ Sr[expk[n2 + 3] & 0xff] << 8 ^ Sr[(expk[n2 + 3] >> 24) & 0xff];
          expk[n2 + 5] = expk[n2 + 1] ^ expk[n2 + 4];
          expk[n2 + 6] = expk[n2 + 2] ^ expk[n2 + 5];
          expk[n2 + 7] = expk[n2 + 3] ^ expk[n2 + 6];
        }
        break;
      case 192:
        // Eight passes of six words write words 6..53; afterwards n2 is 48, the start of round key
        // 12.
        for (n1 = 0, n2 = 0; n1 < 8; n1++, n2 += 6) {
          expk[n2 + 6] = expk[n2 + 0] ^ Rcon[n1] ^ Sr[(expk[n2 + 5] >> 16) & 0xff] << 24 ^ Sr[(expk[n2 + 5] >> 8) & 0xff] << 16 ^ Sr[expk[n2 + 5] & 0xff] << 8 ^ Sr[(expk[n2 + 5] >> 24) & 0xff];
          expk[n2 + 7] = expk[n2 + 1] ^ expk[n2 + 6];
          expk[n2 + 8] = expk[n2 + 2] ^ expk[n2 + 7];
          expk[n2 + 9] = expk[n2 + 3] ^ expk[n2 + 8];
          expk[n2 + 10] = expk[n2 + 4] ^ expk[n2 + 9];
          expk[n2 + 11] = expk[n2 + 5] ^ expk[n2 + 10];
        }
        break;
      case 256:
        // Seven passes of eight words write words up to 63; afterwards n2 is 56, the start of
        // round key 14.
        for (n1 = 0, n2 = 0; n1 < 7; n1++, n2 += 8) {
          expk[n2 + 8] = expk[n2 + 0] ^ Rcon[n1] ^ Sr[(expk[n2 + 7] >> 16) & 0xff] << 24 ^ Sr[(expk[n2 + 7] >> 8) & 0xff] << 16 ^ Sr[expk[n2 + 7] & 0xff] << 8 ^ Sr[(expk[n2 + 7] >> 24) & 0xff];
          expk[n2 + 9] = expk[n2 + 1] ^ expk[n2 + 8];
          expk[n2 + 10] = expk[n2 + 2] ^ expk[n2 + 9];
          expk[n2 + 11] = expk[n2 + 3] ^ expk[n2 + 10];
          // The fifth word of each group applies SubWord to the previous word with no rotation and
          // no Rcon.
          expk[n2 + 12] = expk[n2 + 4] ^ Sr[(expk[n2 + 11] >> 24) & 0xff] << 24 ^ Sr[(expk[n2 + 11] >> 16) & 0xff] << 16 ^ Sr[(expk[n2 + 11] >> 8) & 0xff] << 8 ^ Sr[expk[n2 + 11] & 0xff];
          expk[n2 + 13] = expk[n2 + 5] ^ expk[n2 + 12];
          expk[n2 + 14] = expk[n2 + 6] ^ expk[n2 + 13];
          expk[n2 + 15] = expk[n2 + 7] ^ expk[n2 + 14];
        }
        break;
      }

      /* The last round key opens the decryption key schedule */
      expkr[rounds++] = expk[n2++];
      expkr[rounds++] = expk[n2++];
      expkr[rounds++] = expk[n2++];
      expkr[rounds++] = expk[n2++];

      for (n1 = 1; n1 < RoundNumber; n1++) {
        /* Inverse mix of the inner round keys, taken in reverse order */
        n2 -= 8;
        // Subtracting 8 undoes the four words just read and steps back one more round key. For a
        // 16-byte key, n2 visits 36, 32, ..., 4, which covers round keys 9 down to 1.
        expkr[rounds++] = Sr_1[(expk[n2] >> 24) & 0xff] ^ Sr_2[(expk[n2] >> 16) & 0xff] ^ Sr_3[(expk[n2] >> 8) & 0xff] ^ Sr_4[expk[n2] & 0xff];
        n2++;
        expkr[rounds++] = Sr_1[(expk[n2] >> 24) & 0xff] ^ Sr_2[(expk[n2] >> 16) & 0xff] ^ Sr_3[(expk[n2] >> 8) & 0xff] ^ Sr_4[expk[n2] & 0xff];
        n2++;
        expkr[rounds++] = Sr_1[(expk[n2] >> 24) & 0xff] ^ Sr_2[(expk[n2] >> 16) & 0xff] ^ Sr_3[(expk[n2] >> 8) & 0xff] ^ Sr_4[expk[n2] & 0xff];
        n2++;
        expkr[rounds++] = Sr_1[(expk[n2] >> 24) & 0xff] ^ Sr_2[(expk[n2] >> 16) & 0xff] ^ Sr_3[(expk[n2] >> 8) & 0xff] ^ Sr_4[expk[n2] & 0xff];
        n2++;
      }
      // Step back to round key 0, which is copied unchanged because encryption's first AddRoundKey
      // has no MixColumns to invert.
      n2 -= 8;
      expkr[rounds++] = expk[n2++];
      expkr[rounds++] = expk[n2++];
      expkr[rounds++] = expk[n2++];
      expkr[rounds++] = expk[n2++];

      return RoundNumber;
    }
    /// <summary>
    /// Works in place on the first 16 bytes of block, using expk and the count that ExpandKey
    /// returned. It reads (RoundNumber+1)·4 words from rk.
    /// </summary>
    internal static void EncryptBlock(byte[] block, uint[] rk, int RoundNumber) {
      uint[] temp_state_encrypt = new uint[4];
      uint[] state_encrypt = new uint[4];

      int n = 0;
      int n1 = 0;
      int n2 = 0;

      // C# evaluates operands left to right, so the four n2++ reads take the bytes in order.
      for (n1 = 0; n1 < 4; n1++)
        temp_state_encrypt[n1] = rk[n++] ^ (uint)((block[n2++] << 24) | (block[n2++] << 16) |
                                (block[n2++] << 8) | block[n2++]);
      // Column j draws its bytes from columns j, j+1, j+2 and j+3 (mod 4), which is ShiftRows. The
      // lookups add SubBytes and MixColumns.
      for (n1 = 1; n1 < RoundNumber; n1++) {
        state_encrypt[0] = rk[n++] ^ ekey[(temp_state_encrypt[0] >> 24) & 0xff] ^ ekey_1[(temp_state_encrypt[1] >> 16) & 0xff] ^ ekey_2[(temp_state_encrypt[2] >> 8) & 0xff] ^ ekey_3[temp_state_encrypt[3] & 0xff];
        state_encrypt[1] = rk[n++] ^ ekey[(temp_state_encrypt[1] >> 24) & 0xff] ^ ekey_1[(temp_state_encrypt[2] >> 16) & 0xff] ^ ekey_2[(temp_state_encrypt[3] >> 8) & 0xff] ^ ekey_3[temp_state_encrypt[0] & 0xff];
        state_encrypt[2] = rk[n++] ^ ekey[(temp_state_encrypt[2] >> 24) & 0xff] ^ ekey_1[(temp_state_encrypt[3] >> 16) & 0xff] ^ ekey_2[(temp_state_encrypt[0] >> 8) & 0xff] ^ ekey_3[temp_state_encrypt[1] & 0xff];
        state_encrypt[3] = rk[n++] ^ ekey[(temp_state_encrypt[3] >> 24) & 0xff] ^ ekey_1[(temp_state_encrypt[0] >> 16) & 0xff] ^ ekey_2[(temp_state_encrypt[1] >> 8) & 0xff] ^ ekey_3[temp_state_encrypt[2] & 0xff];
        // The copy waits until all four columns are done, because each new column reads all four
        // old ones.
        for (n2 = 0; n2 < 4; n2++)
          temp_state_encrypt[n2] = state_encrypt[n2];
      }

      // The last round has no MixColumns, so plain S-box bytes are placed at their positions
      // instead of T-table words.
      state_encrypt[0] = rk[n++] ^ (Sr[(temp_state_encrypt[0] >> 24) & 0xff] << 24) ^ (Sr[(temp_state_encrypt[1] >> 16) & 0xff] << 16) ^ (Sr[(temp_state_encrypt[2] >> 8) & 0xff] << 8) ^ (Sr[temp_state_encrypt[3] & 0xff]);
      state_encrypt[1] = rk[n++] ^ (Sr[(temp_state_encrypt[1] >> 24) & 0xff] << 24) ^ (Sr[(temp_state_encrypt[2] >> 16) & 0xff] << 16) ^ (Sr[(temp_state_encrypt[3] >> 8) & 0xff] << 8) ^ (Sr[temp_state_encrypt[0] & 0xff]);
      state_encrypt[2] = rk[n++] ^ (Sr[(temp_state_encrypt[2] >> 24) & 0xff] << 24) ^ (Sr[(temp_state_encrypt[3] >> 16) & 0xff] << 16) ^ (Sr[(temp_state_encrypt[0] >> 8) & 0xff] << 8) ^ (Sr[temp_state_encrypt[1] & 0xff]);
      state_encrypt[3] = rk[n++] ^ (Sr[(temp_state_encrypt[3] >> 24) & 0xff] << 24) ^ (Sr[(temp_state_encrypt[0] >> 16) & 0xff] << 16) ^ (Sr[(temp_state_encrypt[1] >> 8) & 0xff] << 8) ^ (Sr[temp_state_encrypt[2] & 0xff]);

      n1 = 0;
      n2 = 0;
      for (n1 = 0; n1 < 4; n1++) {
        block[n2++] = (byte)(state_encrypt[n1] >> 24);
        block[n2++] = (byte)(state_encrypt[n1] >> 16);
        block[n2++] = (byte)(state_encrypt[n1] >> 8);
        block[n2++] = (byte)(state_encrypt[n1]);
      }
    }
    /// <summary>
    /// Must be given expkr, not expk. Because the inner round keys already went through
    /// InvMixColumns, decryption keeps the same round shape as encryption.
    /// </summary>
    internal static void DecryptBlock(byte[] block, uint[] rk, int RoundNumber) {
      uint[] temp_state_decrypt = new uint[4];
      uint[] state_decrypt = new uint[4];

      int n = 0;
      int n1 = 0;
      int n2 = 0;

      for (n1 = 0; n1 < 4; n1++)
        temp_state_decrypt[n1] = rk[n++] ^ (uint)((block[n2++] << 24) | (block[n2++] << 16) | (block[n2++] << 8) | block[n2++]);
      for (n1 = 1; n1 < RoundNumber; n1++) {
        // Columns are drawn from j, j-1, j-2 and j-3 (mod 4), which is InvShiftRows.
        state_decrypt[0] = rk[n++] ^ rkeyr[(temp_state_decrypt[0] >> 24) & 0xff] ^ rke_1[(temp_state_decrypt[3] >> 16) & 0xff] ^ rke_2[(temp_state_decrypt[2] >> 8) & 0xff] ^ rke_3[temp_state_decrypt[1] & 0xff];
        state_decrypt[1] = rk[n++] ^ rkeyr[(temp_state_decrypt[1] >> 24) & 0xff] ^ rke_1[(temp_state_decrypt[0] >> 16) & 0xff] ^ rke_2[(temp_state_decrypt[3] >> 8) & 0xff] ^ rke_3[temp_state_decrypt[2] & 0xff];
        state_decrypt[2] = rk[n++] ^ rkeyr[(temp_state_decrypt[2] >> 24) & 0xff] ^ rke_1[(temp_state_decrypt[1] >> 16) & 0xff] ^ rke_2[(temp_state_decrypt[0] >> 8) & 0xff] ^ rke_3[temp_state_decrypt[3] & 0xff];
        state_decrypt[3] = rk[n++] ^ rkeyr[(temp_state_decrypt[3] >> 24) & 0xff] ^ rke_1[(temp_state_decrypt[2] >> 16) & 0xff] ^ rke_2[(temp_state_decrypt[1] >> 8) & 0xff] ^ rke_3[temp_state_decrypt[0] & 0xff];
        for (n2 = 0; n2 < 4; n2++)
          temp_state_decrypt[n2] = state_decrypt[n2];
      }
      // The final round uses the inverse S-box alone.
      state_decrypt[0] = rk[n++] ^ (Sr_i[(temp_state_decrypt[0] >> 24) & 0xff] << 24) ^ (Sr_i[(temp_state_decrypt[3] >> 16) & 0xff] << 16) ^ (Sr_i[(temp_state_decrypt[2] >> 8) & 0xff] << 8) ^ (Sr_i[temp_state_decrypt[1] & 0xff]);
      state_decrypt[1] = rk[n++] ^ (Sr_i[(temp_state_decrypt[1] >> 24) & 0xff] << 24) ^ (Sr_i[(temp_state_decrypt[0] >> 16) & 0xff] << 16) ^ (Sr_i[(temp_state_decrypt[3] >> 8) & 0xff] << 8) ^ (Sr_i[temp_state_decrypt[2] & 0xff]);
      state_decrypt[2] = rk[n++] ^ (Sr_i[(temp_state_decrypt[2] >> 24) & 0xff] << 24) ^ (Sr_i[(temp_state_decrypt[1] >> 16) & 0xff] << 16) ^ (Sr_i[(temp_state_decrypt[0] >> 8) & 0xff] << 8) ^ (Sr_i[temp_state_decrypt[3] & 0xff]);
      state_decrypt[3] = rk[n++] ^ (Sr_i[(temp_state_decrypt[3] >> 24) & 0xff] << 24) ^ (Sr_i[(temp_state_decrypt[2] >> 16) & 0xff] << 16) ^ (Sr_i[(temp_state_decrypt[1] >> 8) & 0xff] << 8) ^ (Sr_i[temp_state_decrypt[0] & 0xff]);

      n1 = 0;
      n2 = 0;
      for (n1 = 0; n1 < 4; n1++) {
        block[n2++] = (byte)(state_decrypt[n1] >> 24);
        block[n2++] = (byte)(state_decrypt[n1] >> 16);
        block[n2++] = (byte)(state_decrypt[n1] >> 8);
        block[n2++] = (byte)(state_decrypt[n1]);
      }
    }
  }
  /// <summary>
  /// Routes both CreateEncryptor/CreateDecryptor overloads to the abstract factories with the
  /// stored associated data. Static members map between names, ids and instances.
  /// </summary>
  internal abstract class AeadCipher : SymmetricAlgorithmBase {
    public const int BaseErrorCode = 2001;
    /// <summary>
    /// Ids shared by CreateById, GetAlgorithmId and GetAlgorithmName.
    /// </summary>
    public const int AesGcmId = 0;
    public const int ChaCha20Poly1305Id = 1;
    public const int InvalidId = 2;
    protected byte[] NonceValue;
    /// <summary>
    /// Tag sizes in bits accepted by SetTagLength; null until a subclass constructor sets it.
    /// </summary>
    protected KeySizes[] ValidTagSizes;
    internal long PlaintextLength;

    public abstract ICryptoBlockTransform CreateEncryptorInternal(byte[] key, byte[] iv, byte[] associatedData);
    public abstract ICryptoBlockTransform CreateDecryptorInternal(byte[] key, byte[] iv, byte[] associatedData, byte[] tag);

    public virtual void SetAssociatedData(byte[] associatedData) {
      // The clone means later edits to the caller's array don't reach transforms built afterwards.
      AssociatedData = (byte[])associatedData.Clone();
    }

    /// <summary>
    /// Hides the inherited GetBlockSize and returns the stored associated-data array itself.
    /// </summary>
    public new virtual byte[] GetBlockSize() {
      return AssociatedData;
    }

    public virtual void SetNonce(byte[] nonce) {
      // Keeps the caller's array without cloning; both CreateDecryptor overloads pass it as the
      // tag argument.
      NonceValue = nonce;
    }

    public virtual byte[] GetNonce() {
      return NonceValue;
    }

    public virtual int GetTagSize() {
      return TagSize;
    }
    public new virtual void SetTagLength(int length) {
      // With TransformContainer's range (96, 128, 8), the accepted values are 96, 104, 112, 120
      // and 128.
      if (!IsValidTagSize(length)) {
        throw new CryptographicException("Tag length is not valid.");
      }
      TagSize = length;
    }

    public override void SetIVBytes(byte[] rgbIV) {
      // Writes IVValue directly, skipping the IV property's check that the length equals
      // BlockSize/8, so a 12-byte IV can sit alongside 128-bit blocks.
      IVValue = (byte[])rgbIV.Clone();
    }

    public virtual bool TrySetIV(byte[] rgbIV) {
      // IsValidBits accepts every size unless it is overridden, so by default this stores the
      // clone and returns true. A null rgbIV throws at .Length.
      if (!IsValidBits(rgbIV.Length * 8)) {
        return false;
      }
      IVValue = (byte[])rgbIV.Clone();
      return true;
    }

    public override ICryptoTransform CreateEncryptor() {
      // Only the encryptor checks for a missing key; CreateDecryptor() passes KeyValue as it is.
      if (KeyValue == null) {
        SocketConnection.ConfigureCipherKey<SymmetricAlgorithm>(this, 852, 820);
      }
      return (ICryptoTransform)CreateEncryptorTransform(base.KeyValue, base.IVValue, AssociatedData);
    }
    public override ICryptoTransform CreateDecryptor() {
      return (ICryptoTransform)CreateDecryptorTransform(base.KeyValue, base.IVValue, AssociatedData);
    }

    public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV) {
      return (ICryptoTransform)CreateEncryptorInternal(rgbKey, rgbIV, AssociatedData);
    }
    public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV) {
      return (ICryptoTransform)CreateDecryptorInternal(rgbKey, rgbIV, AssociatedData, NonceValue);
    }

    public ICryptoBlockTransform CreateEncryptorTransform(byte[] key, byte[] iv, byte[] associatedData) {
      return CreateEncryptorInternal(key, iv, associatedData);
    }
    public ICryptoBlockTransform CreateDecryptorTransform(byte[] key, byte[] iv, byte[] associatedData) {
      return CreateDecryptorInternal(key, iv, associatedData, NonceValue);
    }
    /// <summary>
    /// Hides the inherited GetKeyBytes and returns a new AES-GCM instance, the same as
    /// CreateById(0).
    /// </summary>
    public static new AeadCipher GetKeyBytes() {
      return CreateByName("AES-GCM");
    }

    public static AeadCipher CreateByName(string aesGcmFormatId) {
      // Name lookup ignores case because GetAlgorithmId upper-cases the input; an unknown name
      // throws before any instance is made.
      return CreateById(GetAlgorithmId(aesGcmFormatId));
    }
    public static AeadCipher CreateById(int aesGcmFormatId) {
      AeadCipher obj = null;

      if (aesGcmFormatId == AesGcmId) {
        obj = new AesGcmDefaultCipher();
      }
      else if (aesGcmFormatId == ChaCha20Poly1305Id) {
        obj = new AeadTransformContainer();
      }
      else {
        throw new CryptographicException("Cryptographic algorithmId " + aesGcmFormatId + " is not supported.");
      }
      return obj;
    }

    /// <summary>
    /// True only if bits equals MinSize + k·SkipSize, not above MaxSize, in some range. If
    /// ValidTagSizes is still null, the loop throws NullReferenceException.
    /// </summary>
    private bool IsValidTagSize(int bits) {
      int n = 0;

      for (; n < ValidTagSizes.Length; n++) {
        KeySizes sizes = ValidTagSizes[n];
        int iter;
        for (iter = sizes.MinSize; iter <= sizes.MaxSize; iter += sizes.SkipSize) {
          if (iter == bits) {
            return true;
          }
        }
      }
      return false;
    }

    protected virtual bool IsValidBits(int bits) {
      return true;
    }

    public static int GetAlgorithmId(string cryptoFormatId) {
      cryptoFormatId = cryptoFormatId.ToUpper();
      int val;

      if (AesGcmName.Equals(cryptoFormatId)) {
        val = AesGcmId;
      }
      else if (ChaCha20Poly1305Name.Equals(cryptoFormatId)) {
        val = ChaCha20Poly1305Id;
      }
      else {
        throw new CryptographicException("Cryptographic algorithm " + cryptoFormatId + " is not supported.");
      }
      return val;
    }

    public static string GetAlgorithmName(int id) {
      // string implements ICloneable, so the local can hold the name until "as string" converts it
      // back. Unlike GetAlgorithmId, an unknown id yields "Invalid" instead of throwing.
      ICloneable retName;

      if (id == AesGcmId) {
        retName = AesGcmName;
      }
      else if (id == ChaCha20Poly1305Id) {
        retName = ChaCha20Poly1305Name;
      }
      else {
        retName = InvalidName;
      }

      return retName as string;
    }

    protected AeadCipher() {
      // Empty arrays rather than null, so transforms created before SetNonce or SetAssociatedData
      // receive zero-length values.
      NonceValue = new byte[0];
      AssociatedData = new byte[0];
      ValidTagSizes = null;
    }

    /// <summary>
    /// GetAlgorithmId compares these with upper-cased input, so they must stay upper-case to match.
    /// </summary>
    public static string AesGcmName = "AES-GCM";
    public static string ChaCha20Poly1305Name = "CHACHA20-POLY1305";
    public static string InvalidName = "Invalid";
  }
  internal partial class TransformContainer : AeadCipher {
    /// <summary>
    /// Sets 128-bit blocks, keys of 128 to 256 bits in 8-bit steps (16 to 32 bytes), tags of 96 to
    /// 128 bits, and a default 128-bit key.
    /// </summary>
    public TransformContainer() : base() {
      KeySizes[] keySizes = new KeySizes[1];
      keySizes[0] = new KeySizes(128, 128, 0);
      base.LegalBlockSizesValue = keySizes;
      keySizes = new KeySizes[1];
      keySizes[0] = new KeySizes(128, 256, 8);
      base.LegalKeySizesValue = keySizes;
      keySizes = new KeySizes[1];
      keySizes[0] = new KeySizes(96, 128, 8);
      base.ValidTagSizes = keySizes;
      KeySizeValue = 128;
      BlockSizeValue = 128;
      FeedbackSizeValue = 128;
      // ValidTagSizes is set just above, so 96 passes validation; the catch keeps any
      // CryptographicException from escaping construction.
      try {
        SetTagLength(96);
      }
      catch (CryptographicException) { }
    }
    public override void GenerateKey() {
      // KeySizeValue of 128 gives 16 random bytes, stored through Key, whose setter checks them
      // against LegalKeySizes.
      SetKeyBytes(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
    }

    /// <summary>
    /// This calls AeadCipher's SetIVBytes, so a 12-byte IV isn't rejected for differing from the
    /// 16-byte block.
    /// </summary>
    public override void GenerateIV() {
      /* 12 random bytes: a 96-bit IV */
      SetIVBytes(CryptoHelper.GenerateRandomBytes(12));
    }

    public override ICryptoBlockTransform CreateEncryptorInternal(byte[] key, byte[] iv,
                                          byte[] associatedData) {
      // The tag size is passed in bits, as held in TagSize.
      return new AuthenticatedEncryptor(key, iv, associatedData,
                                      GetTagSize());
    }

    public override ICryptoBlockTransform CreateDecryptorInternal(byte[] key, byte[] iv,
                                          byte[] associatedData,
                                          byte[] tag) {
      return new AuthenticatedDecryptor(key, iv, associatedData, tag,
                                      GetTagSize());
    }

    /// <summary>
    /// Holds a StreamAdapter, an IByteSink and an on/off flag, with no behavior of its own.
    /// </summary>
    internal sealed class StreamOptions {
      internal StreamAdapter Buffer;
      internal IByteSink Sink;
      internal bool Enabled;

      internal StreamOptions() { }
    }
  }
}
