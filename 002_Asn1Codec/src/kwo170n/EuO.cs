/*
 * Sets up a Blowfish-style cipher on the Eug algorithm base. The algorithm object records the
 * allowed key and block sizes and the defaults, then passes key, IV, mode and padding to a
 * separate encryptor or decryptor transform. Each transform expands the key once in its
 * constructor through EuC.Q into an 18-word array and four 256-word tables. It then works on the
 * buffer fur through EuC.W or EuC.t, handing over those same arrays in the same order.
 */
using System.Security.Cryptography;

namespace kwo170n {
    internal class Blowfish : Eug {
        public Blowfish() {
            // Keys may be any whole number of bits from 1 to 448. The block is fixed at 64 bits,
            // so its step is 0.
            this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[1];
            this.LegalKeySizesValue[0] = new System.Security.Cryptography.KeySizes(1, 448, 1);
            this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[1];
            this.LegalBlockSizesValue[0] = new System.Security.Cryptography.KeySizes(64, 64, 0);
            this.BlockSizeValue = 64;
            this.FeedbackSizeValue = 64;
            this.KeySizeValue = 128;
            this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
            this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
        }

        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
            return new BlowfishDecryptor(key, iv, ModeValue, PaddingValue);
        }

        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
            return new BlowfishEncryptor(key, iv, ModeValue, PaddingValue);
        }

        public override void GenerateKey() {
            // The byte count follows the current key size: the 128-bit default gives 128 / 8 = 16
            // bytes.
            Gx(EZd.yR(KeySizeValue / 8));
        }

        public override void GenerateIV() {
            // Draws one block of bytes, 8 for the 64-bit block.
            base.Gl(EZd.yR(BlockSizeValue / 8));
        }

        public override void Gx(byte[] key) {
            base.Gx(key);
        }
    }
    internal sealed class BlowfishEncryptor : Euv {
        private RiY.B boxes;
        /// <summary>
        /// Both size arguments passed to the base are 8, the byte length of one 64-bit block.
        /// </summary>
        internal BlowfishEncryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            boxes = new RiY.B();
            Q = new uint[18];
            base.T = new uint[256];
            boxes.l = new uint[256];
            boxes.p = new uint[256];
            boxes.Y = new uint[256];
            // The arrays must be allocated before EuC.Q fills them from the key. Their sizes, one
            // of 18 and four of 256, match Blowfish's subkey array and S-boxes.
            EuC.Q(key, Q, base.T, boxes.l, boxes.p, boxes.Y);
            fun = true;
            fuo = true;
        }

        protected override void dq() {
            // The arrays go in the same order in which EuC.Q filled them, and swapping any two
            // would give a different cipher.
            EuC.W(base.fur, Q, base.T, boxes.l, boxes.p, boxes.Y);
        }
    }
    internal sealed class BlowfishDecryptor : EuH {
        private uint[] subKeys;
        private uint[] thirdBox;
        private MimeEvents.A boxes;
        internal BlowfishDecryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding) {
            boxes = new MimeEvents.A();
            subKeys = new uint[18];
            boxes.n = new uint[256];
            B = new uint[256];
            thirdBox = new uint[256];
            boxes.L = new uint[256];
            EuC.Q(key, this.subKeys, boxes.n, B, thirdBox, boxes.L);
            this.fun = true;
            this.fuo = true;
        }

        protected override void dG() {
            // CFB and OFB only ever run the block cipher forward, so decrypting in those modes
            // uses the forward routine EuC.W, as the encryptor does. Every other mode uses the
            // inverse routine EuC.t.
            if (fut != System.Security.Cryptography.CipherMode.CFB && fut != System.Security.Cryptography.CipherMode.OFB) {
                EuC.t(fur, subKeys, boxes.n, B, thirdBox, boxes.L);
            } else {
                EuC.W(fur, subKeys, boxes.n, B, thirdBox, boxes.L);
            }
        }
    }
}
