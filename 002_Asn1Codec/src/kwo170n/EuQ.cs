/*
 * Wraps and unwraps key material with the six-round key wrap scheme of RFC 3394. It uses Eud in
 * ECB mode without padding on 16-byte blocks, where the first 8 bytes hold the integrity register
 * and the second 8 hold one data block. Wrap puts the IV in front of the data and, after each
 * encryption, mixes a running step counter into the register. Unwrap runs the same steps
 * backwards, from the last counter down to 1, and accepts the result only if the register ends
 * equal to the IV. The overloads without an IV use DefaultIv, and WriteCounter supplies the
 * big-endian counter that both directions share.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n {
    internal sealed class KeyWrap {
        private static byte[] DefaultIv = { 0xa6,0xa6,0xa6,0xa6,0xa6,0xa6,0xa6,0xa6 };

        public byte[] Wrap(byte[] key, byte[] data, int offset, int count) {
            object result = Wrap(key, null, data, offset, count);
            return (byte[]) result;
        }

        public byte[] Wrap(byte[] key, byte[] iv, byte[] data, int offset, int count) {
            if (iv == null || iv.Length == 0) iv = DefaultIv;
            // The input must be at least two 8-byte blocks and a whole number of blocks, and the
            // IV must be exactly 8 bytes. Otherwise the call throws.
            if (count < 16 || count % 8 != 0 || iv.Length != 8)
                throw new System.Security.Cryptography.CryptographicException("Invalid length.");
            Eug cipher = new Eud();
            cipher.Padding = System.Security.Cryptography.PaddingMode.None;
            cipher.Mode = System.Security.Cryptography.CipherMode.ECB;
            cipher.Gx(key);
            ICryptoTransform transform = cipher.CreateEncryptor();
            // The output is the register followed by the data blocks, so it is 8 bytes longer than
            // the input: 16 bytes in give 24 bytes out.
            var output = new byte[count + 8];
            var block = new byte[16];
            var blockCount = count / 8;
            Buffer.BlockCopy(iv, 0, output, 0, 8);
            Buffer.BlockCopy(data, offset, output, 8, count);
            int round;
            var index = 0;
            var i = 0;
            // Six rounds over n blocks make 6n encryptions. The counter is computed as index + n *
            // round, so for n = 2 it runs 1, 2, ... 12 (round 5, index 2 gives 12).
            for (round = 0; round <= 5; round++) {
                for (index = 1; index <= blockCount; index++) {
                    Buffer.BlockCopy(output, 0, block, 0, 8);
                    Buffer.BlockCopy(output, index * 8, block, 8, 8);
                    transform.TransformBlock(block, 0, block.Length, block, 0);
                    // The register can be overwritten with the counter because its old value is
                    // already in block. The XOR below then leaves the register holding the first
                    // half of the ciphertext XOR the counter.
                    WriteCounter((ulong) (index + blockCount * round), output, 0);
                    for (i = 0; i < 8; i++) {
                        output[i] ^= block[i];
                    }
                    // The second half of the ciphertext replaces data block number index.
                    Buffer.BlockCopy(block, 8, output, index * 8, 8);
                }
            }
            return output;
        }

        public byte[] Unwrap(byte[] key, byte[] data, int offset, int count) {
            object result = Unwrap(key, null, data, offset, count);
            return result as byte[];
        }

        public byte[] Unwrap(byte[] key, byte[] iv, byte[] data, int offset, int count) {
            if (iv == null || iv.Length == 0) iv = DefaultIv;
            if (count < 16 || count % 8 != 0 || iv.Length != 8)
                throw new System.Security.Cryptography.CryptographicException("Invalid length.");
            Eug cipher = new Eud();
            cipher.Padding = System.Security.Cryptography.PaddingMode.None;
            cipher.Mode = System.Security.Cryptography.CipherMode.ECB;
            cipher.Gx(key);
            ICryptoTransform transform = cipher.CreateDecryptor();
            // Here count is the wrapped length, so one block less comes out: 24 bytes give 16, and
            // blockCount is 2.
            var output = new byte[count - 8];
            var check = new byte[8];
            var block = new byte[16];
            var blockCount = count / 8 - 1;
            Buffer.BlockCopy(data, offset, check, 0, 8);
            Buffer.BlockCopy(data, offset + 8, output, 0, output.Length);
            int round, index;
            var i = 0;
            // Rounds and blocks are walked in reverse, so the counters go from 6n down to 1 and
            // Wrap's last step is undone first.
            for (round = 5; round >= 0; round--)
                for (index = blockCount; index > 0; index--) {
                    // Writing the counter and XORing it with the register rebuilds the first half
                    // that Wrap's encryption produced.
                    WriteCounter((ulong) (index + blockCount * round), block, 0);

                    for (i = 0; i < 8; i++)
                        block[i] ^= check[i];

                    Buffer.BlockCopy(output, (index - 1) * 8, block, 8, 8);

                    transform.TransformBlock(block, 0, block.Length, block, 0);

                    Buffer.BlockCopy(block, 0, check, 0, 8);
                    Buffer.BlockCopy(block, 8, output, (index - 1) * 8, 8);
                }

            // After all steps the register must equal the IV. Any difference, such as from a wrong
            // key or altered input, throws, and no output is returned.
            for (i = 0; i < 8; i++)
                if (iv[i] != check[i])
                    throw new System.Security.Cryptography.CryptographicException("Integrity check failed.");

            return output;
        }

        private const int CounterSize = 8;
        /// <summary>
        /// Writes value as 8 bytes, most significant first, so 12 becomes seven zero bytes followed
        /// by 0x0C. Wrap and Unwrap both depend on this byte order.
        /// </summary>
        private static void WriteCounter(ulong value, byte[] buffer, int offset) {
            int i;
            for (i = CounterSize - 1; i >= 0; --i) {
                buffer[offset + i] = (byte) (value & 0xFF);
                value >>= 8;
            }
        }
    }
    internal sealed class KeyWrapBuffers {
        public byte[] First;
        public byte[] Second;
    }
}
