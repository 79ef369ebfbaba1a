using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /*! @class ShakeBase
     *  @brief This class provides the Keccak extendable-output function (SHAKE).
     *  It squeezes as many bytes from the state as the hash size asks for.
     */
    internal class ShakeBase : KeccakBase
    {
        /// <summary>The security strength of the variant in bits.</summary>
        protected int OutputBits = 256;

        /*! @fn ShakeBase()
         *  @brief This is the standard object constructor.
         */
        public ShakeBase() : base()
        {
            // Defaults to SHAKE256: rate 136 bytes and 512 bits of output.
            HashSizeValue = 512;
            BlockSize = 136;
        }

        /*! @fn void SetVersion(int value)
		 *  @brief Specify the output length to be produced.
		 *  @param value The size of the output in bits.
		 */
        public new void SetVersion(int c)
        {
            // Sets the output length in bits and not a padding version; it hides the base method,
            // so calls through a KeccakBase reference still reach the base version check.
            HashSizeValue = c;
        }

        /*! @fn byte [] HashFinal()
         *  @brief This specific override is required for \ref HashAlgorithm.  This returns the finalized
         *  hash result from the state and any pending input data.
         */
        protected override byte[] HashFinal()
        {
            // Padding is built once; later squeeze rounds absorb a zero block, which leaves the
            // state as is but still runs the permutation.
            object c = Pad(Buffer, BufferLength);
            HashValue = new byte[HashSizeValue / 8];
            int d = 0;

            // Output longer than the rate is produced by permuting again after each full squeeze.
            while (d < (HashSizeValue / 8))
            {
                Absorb((byte[])c, BlockSize);

                for (int e = 0; e < 5; e++)
                {
                    for (int f = 0; f < 5; f++)
                    {
                        if ((f + 5 * e) < (BlockSize / 8))
                        {
                            ulong j = State[f][e];
                            for (int n = 0; (n < 8) && (d < (HashSizeValue / 8)); n++)
                            {
                                HashValue[d++] = (byte)j;
                                j >>= 8;
                            }
                        }
                    }
                }
                // An all-zero block, so the next absorb XORs nothing and only permutes.
                c = new byte[BlockSize];
            }

            return (byte[])HashValue;
        }

        /*! @fn byte [] Pad( byte [] m, int M_lenb )
         *  @brief This method handles the pad10*1 padding of the SHAKE functions.
         *  @param m - A block of data to be padded, if required.
         *  @param M_lenb - The length of the block of data to be padded.
         *  @return Returns a new array of bytes which has the proper terminating bits filled.
         */
        private byte[] Pad(byte[] c, int d)
        {
            // Rounds up to a whole block as in KeccakBase.Pad.
            int e = d + BlockSize - (d % BlockSize);
            System.Array f = new byte[e];
            ArrayCopier.s<System.Array, System.Array>(c, 0, (object)f as byte[], 0, d, '\u0346', 842);
            (f as byte[])[d] = 0x1F;
            (f as byte[])[BlockSize - 1] = (byte)(((byte[])f)[BlockSize - 1] ^ 0x80);
            return (f as byte[]);
        }
    }


    /*! @class Shake128
     *  @brief The SHAKE128 extendable-output function.
     */
    internal sealed class Shake128 : ShakeBase
    {
        /*! @fn Shake128()
         *  @brief This is the standard SHAKE128 object constructor.
         */
        public Shake128() : base()
        {
            HashSizeValue = 256;
            // SHAKE128 rate: 168 bytes, with 256 bits of output by default.
            BlockSize = 168;
            OutputBits = 128;
        }

        internal static System.IO.FileStream OpenFile<T0>(T0 c, int d, int e)
            where T0 : class
        {
            // 97 opens for reading, 98 creates or truncates; any other key gives null.
            int f = e ^ d;
            if (f == 97)
                return System.IO.File.OpenRead((string)(object)c);
            if (f == 98)
                return System.IO.File.Create((string)(object)c);
            return null;
        }
    }


    /*! @class ProxyShake
     *  @brief The SHAKE256 extendable-output function.
     */
    internal sealed partial class ProxyShake : ShakeBase
    {
        /*! @fn ProxyShake()
         *  @brief This is the standard SHAKE256 object constructor.
         */
        public ProxyShake() : base()
        {
            HashSizeValue = 512;
            BlockSize = 136;
            OutputBits = 256;
        }
    }


    /*! @class TeaSymmetricAlgorithm
     *  @brief The symmetric algorithm for the TEA block cipher, with a 128-bit key
     *  and a 64-bit block.
     */
    internal partial class TeaSymmetricAlgorithm : SymmetricCipherBase
    {
        private ProviderLimits.ValueHolder rounds;
        public TeaSymmetricAlgorithm()
        {
            System.Array c;
            rounds = new ProviderLimits.ValueHolder();
            rounds.Value = 0;
            c = new System.Security.Cryptography.KeySizes[1];
            ((System.Security.Cryptography.KeySizes[])(object)c)[0] =
                new System.Security.Cryptography.KeySizes(128, 128, 0);
            LegalKeySizesValue = (object)c as System.Security.Cryptography.KeySizes[];
            c = new System.Security.Cryptography.KeySizes[1];
            ((object)c as System.Security.Cryptography.KeySizes[])[0] =
                new System.Security.Cryptography.KeySizes(64, 64, 0);
            LegalBlockSizesValue = (object)c as System.Security.Cryptography.KeySizes[];
            // 64 is the default round count; SetKeySize changes the rounds, not the key size.
            rounds.Value = 64;
            BlockSizeValue = 64;
            FeedbackSizeValue = 64;
            KeySizeValue = 128;
            ModeValue = System.Security.Cryptography.CipherMode.CBC;
            PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }
        public override void GenerateKey()
        {
            SetKeyBytes(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
        }
        public override void GenerateIV()
        {
            // The IV is sized from the feedback size, which is 8 bytes, one block.
            SetIVBytes(CryptoHelper.GenerateRandomBytes(FeedbackSizeValue / 8));
        }
        public void SetKeySize(int c)
        {
            TeaSymmetricAlgorithm f = this;
            int d = c;
            // Stored as the round count handed to every transform created later.
            f.rounds.Value = d;
        }
        public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] c, byte[] d)
        {
            System.IDisposable f = new TeaDecryptor(c, d, ModeValue, PaddingValue, rounds.Value);
            return (object)f as System.Security.Cryptography.ICryptoTransform;
        }
        public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] c, byte[] d)
        {
            System.IDisposable f = new TeaEncryptor(c, d, ModeValue, PaddingValue, rounds.Value);
            return (object)f as System.Security.Cryptography.ICryptoTransform;
        }
        internal sealed class KeySchedule
        {
            internal uint[] Words;
            internal KeySchedule() { }
        }
    }


    /*! @class TeaCipher
     *  @brief The block functions of the TEA cipher.
     */
    internal sealed class TeaCipher : TeaSymmetricAlgorithm
    {
        /*! @fn public TeaCipher()
         *  @brief The standard object constructor.
         */
        public TeaCipher()
        {
        }

        /*! @fn uint ToUInt32(byte[] inBytes, int i)
         *  @brief Used by encrypt and decrypt, this routine converts four bytes of a byte array,
         *  big-endian, into a single 32-bit unsigned Int.
        */
        private static uint ToUInt32(byte[] c, int d)
        {
            // Big-endian: the byte at d is the most significant.
            uint f = (uint)(((c[d] << 24) & 0xff000000) | ((c[d + 1] << 16) & 0x00ff0000) |
               ((c[d + 2] << 8) & 0x0000ff00) | (c[d + 3] & 0x000000ff));
            return f;
        }

        /*! @fn void ToBytes(UInt32 i, byte[] encChunk, int i)
         *  @brief Used by encrypt and decrypt, this routine converts a 32-bit, 4 byte
         *  unsigned Int to a byte array.
        */
        private static void ToBytes(uint c, byte[] d, int f)
        {
            d[f]     = (byte)(c >> 24); d[f + 1] = (byte)(c >> 16);
            d[f + 2] = (byte)(c >> 8); d[f + 3] = (byte)c;
        }

        /*! @fn static void LoadKey( byte [] KEY, uint[] k )
         * @brief Converts the 16-byte key into four 32-bit words.
         */
        internal static void LoadKey(byte[] c, uint[] d)
        {
            for (int f = 0; (f < 4); f++)
                d[f] = ToUInt32(c, f * 4);
        }

        /*! @fn static void EncryptBlock( byte [] Chunk, uint[] k, int n )
         *  @brief Encrypts one 8-byte block in place, running n rounds.
         */
        internal static void EncryptBlock(byte[] c, uint[] d, int f)
        {	// delta = 0x9e3779b9
            // Sum starts at zero and gains the delta before each round.
            uint h = 2654435769; uint j = 0;  // the summed delta
            uint k = ToUInt32(c, 0);
            uint n = ToUInt32(c, 4);

            for (int p = 0; (p < f); p++)
            {
                j += h;

                // Each round updates both halves; the second step uses the new first half, so
                // decryption must undo them in reverse order.
                k += ((n << 4) + d[0]) ^ (n + j) ^ ((n >> 5) + d[1]);
                n += ((k << 4) + d[2]) ^ (k + j) ^ ((k >> 5) + d[3]);
            }

            // Convert the resulting uints into byte arrays and append them to the cipher data.
            ToBytes(k, c, 0); ToBytes(n, c, 4);
        }

        /*! @fn static void DecryptBlock( byte [] Chunk, uint[] k, int n )
         *  @brief Decrypts one 8-byte block in place, running n rounds.
         */
        internal static void DecryptBlock(byte[] c, uint[] d, int f)
        {
            uint h = 2654435769;
            // The starting sum is delta times the round count, wrapping at 2^32; for 32 rounds
            // that is the constant shown, and the product gives the same value for any count.
            uint j = (f == 32) ? unchecked((uint)-957401312) : h * (uint)f;  // the summed delta after the last round
            uint k = ToUInt32(c, 0);
            uint n = ToUInt32(c, 4);

            for (int p = 0; (p < f); p++)
            {
                // Reverses the encryption order, the second half first, then steps the sum back.
                n -= ((k << 4) + d[2]) ^ (k + j) ^ ((k >> 5) + d[3]);
                k -= ((n << 4) + d[0]) ^ (n + j) ^ ((n >> 5) + d[1]);
                j -= h;
            }

            // Convert the resulting uints into byte arrays and append them to the cipher data.
            ToBytes(k, c, 0);
            ToBytes(n, c, 4);
        }
    }
}
