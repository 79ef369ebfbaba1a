/*
 * Symmetric algorithm with a fixed 64-bit key, block and feedback size, defaulting to CBC mode
 * with no padding. Encryption goes to EZT and decryption to EZj, each given the key, the IV and
 * the current mode and padding. Keys set through Gx, generated ones included, are first compared
 * against two fixed tables of four weak and twelve semi-weak keys. A match throws
 * CryptographicException.
 */
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Management;
using System.Resources;
using Microsoft.VisualBasic;
using System.Data.SqlClient;
using System.Timers;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.Common;

namespace kwo170n
{
    internal class EZp : Eug
    {

        protected const int fvi = 8;

        /// <summary>
        /// Four eight-byte rows, filled by the static constructor and scanned by C.
        /// </summary>
        private static byte[][] weakKeys;

        /// <summary>
        /// Twelve eight-byte rows, filled by the static constructor and scanned by Q(byte[], int).
        /// </summary>
        private static byte[][] semiWeakKeys;

        public EZp()
        {
            // KeySizes(64, 64, 0) allows exactly one size, 64 bits, for both keys and blocks.
            this.LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(64, 64, 0)
            };
            this.LegalBlockSizesValue = new KeySizes[]
            {
                new KeySizes(64, 64, 0)
            };
            this.BlockSizeValue = 64;
            this.FeedbackSizeValue = 64;
            this.KeySizeValue = 64;
            this.ModeValue = CipherMode.CBC;
            this.PaddingValue = PaddingMode.None;
        }

        /// <summary>
        /// Mode and padding are read at call time, so changing them later does not affect
        /// transforms already created.
        /// </summary>
        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            return new EZj(key, iv, this.ModeValue, this.PaddingValue);
        }

        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            return new EZT(key, iv, this.ModeValue, this.PaddingValue);
        }

        public override void GenerateKey()
        {
            // KeySizeValue is 64 bits, so 64 / 8 = 8 bytes are requested from EZd.yR, and they
            // pass through the same weak-key check as a caller-supplied key.
            this.Gx(EZd.yR(this.KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // FeedbackSizeValue of 64 gives 64 / 8 = 8 bytes for Gl.
            this.Gl(EZd.yR(this.FeedbackSizeValue / 8));
        }

        public override void Gx(byte[] key)
        {
            // The check runs before base.Gx, so a rejected key throws and never reaches base.Gx.
            EZp.w(key, 0);
            base.Gx(key);
        }

        protected static void w(byte[] key, int offset)
        {
            // Both tables are checked at the start of key: C for the weak rows, Q for the
            // semi-weak rows.
            if (EZp.C(key, 0) || EZp.Q(key, 0)) {
                throw new CryptographicException("Invalid key: too weak.");
            }
        }

        /// <summary>
        /// Checks only the semi-weak table, starting at index 0.
        /// </summary>
        public static bool i(byte[] key)
        {
            return EZp.Q(key, 0);
        }

        /// <summary>
        /// Returns true as soon as one row matches all eight bytes of key from offset. Key needs at
        /// least offset + 8 bytes, or an IndexOutOfRangeException follows once a row's leading
        /// bytes match.
        /// </summary>
        public static bool Q(byte[] key, int offset)
        {
            for (int i = 0; i < EZp.semiWeakKeys.Length; i++) {
                int num;
                // The inner loop stops at the first differing byte, so num reaches 8 only on a
                // full match; for example, key 1,254,1,254,1,254,1,254 matches the first row and
                // returns true.
                for (num = 0; num < 8; num++) {
                    if (EZp.semiWeakKeys[i][num] != key[num + offset]) {
                        break;
                    }
                }
                if (num == 8) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Single-argument form that checks only the weak table at index 0.
        /// </summary>
        public static bool Q(byte[] key)
        {
            return EZp.C(key, 0);
        }

        /// <summary>
        /// Same row-by-row comparison as Q(byte[], int), but over the weak table; a null key throws
        /// NullReferenceException at the first comparison.
        /// </summary>
        public static bool C(byte[] key, int offset)
        {
            for (int i = 0; i < EZp.weakKeys.Length; i++) {
                int num;
                for (num = 0; num < 8; num++) {
                    if (EZp.weakKeys[i][num] != key[num + offset]) {
                        break;
                    }
                }
                if (num == 8) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills both tables once, before any static member is first used, so C and Q never see
        /// them null.
        /// </summary>
        static EZp()
        {
            EZp.weakKeys = new byte[][]
            {
                new byte[]
                {
                    1,
                    1,
                    1,
                    1,
                    1,
                    1,
                    1,
                    1
                },
                new byte[]
                {
                    254,
                    254,
                    254,
                    254,
                    254,
                    254,
                    254,
                    254
                },
                new byte[]
                {
                    31,
                    31,
                    31,
                    31,
                    14,
                    14,
                    14,
                    14
                },
                new byte[]
                {
                    224,
                    224,
                    224,
                    224,
                    241,
                    241,
                    241,
                    241
                }
            };
            EZp.semiWeakKeys = new byte[][]
            {
                new byte[]
                {
                    1,
                    254,
                    1,
                    254,
                    1,
                    254,
                    1,
                    254
                },
                new byte[]
                {
                    254,
                    1,
                    254,
                    1,
                    254,
                    1,
                    254,
                    1
                },
                new byte[]
                {
                    31,
                    224,
                    31,
                    224,
                    14,
                    241,
                    14,
                    241
                },
                new byte[]
                {
                    224,
                    31,
                    224,
                    31,
                    241,
                    14,
                    241,
                    14
                },
                new byte[]
                {
                    1,
                    224,
                    1,
                    224,
                    1,
                    241,
                    1,
                    241
                },
                new byte[]
                {
                    224,
                    1,
                    224,
                    1,
                    241,
                    1,
                    241,
                    1
                },
                new byte[]
                {
                    31,
                    254,
                    31,
                    254,
                    14,
                    254,
                    14,
                    254
                },
                new byte[]
                {
                    254,
                    31,
                    254,
                    31,
                    254,
                    14,
                    254,
                    14
                },
                new byte[]
                {
                    1,
                    31,
                    1,
                    31,
                    1,
                    14,
                    1,
                    14
                },
                new byte[]
                {
                    31,
                    1,
                    31,
                    1,
                    14,
                    1,
                    14,
                    1
                },
                new byte[]
                {
                    224,
                    254,
                    224,
                    254,
                    241,
                    254,
                    241,
                    254
                },
                new byte[]
                {
                    254,
                    224,
                    254,
                    224,
                    254,
                    241,
                    254,
                    241
                }
            };
        }
    }
}
