/*
 * Derives a key from a password and salt with a keyed-hash block scheme. Each block hashes the
 * salt plus a block number under the password, re-hashes the result for the given number of
 * iterations and XORs all the results together. Settings go in through the accessors; DeriveKey
 * then creates the keyed hash by name (HMACSHA1 by default) and runs Pbkdf2Core, which joins as
 * many blocks as the requested size needs.
 */
namespace SqlFunctions {
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal sealed class Pbkdf2KeyDerivation {
        private string hashAlgorithmName = "HMACSHA1";
        private byte[] password = new byte[0];
        private byte[] salt = new byte[0];
        private int iterations;
        /// <summary>
        /// Key size in bits; Pbkdf2Core divides it by 8.
        /// </summary>
        private int keySize;
        private byte[] derivedKey;
        private static byte[] EmptyBytes = new byte[0];

        public string GetHashAlgorithmName() {
            return this.hashAlgorithmName;
        }

        public void SetHashAlgorithmName(string value) {
            this.hashAlgorithmName = value;
        }

        public byte[] GetPassword() {
            return this.password;
        }

        public void SetPassword(byte[] value) {
            this.password = value;
        }

        public byte[] GetSalt() {
            return this.salt;
        }

        public void SetSalt(byte[] value) {
            this.salt = value;
        }

        public int GetIterations() {
            return this.iterations;
        }

        public void SetIterations(int value) {
            this.iterations = value;
        }

        public int GetKeySize() {
            return this.keySize;
        }

        public void SetKeySize(int value) {
            this.keySize = value;
        }

        public byte[] DeriveKey() {
            return this.Pbkdf2Core(Asn1Codec.CryptoHelper3.CreateKeyedHashAlgorithm(this.GetHashAlgorithmName()), this.GetPassword(), this.GetSalt(), this.GetIterations(), this.GetKeySize());
        }

        public byte[] Pbkdf2Core(KeyedHashAlgorithm hmac, byte[] password, byte[] salt, int iterations, int keySize) {
            // Bits to bytes: 256 becomes 32.
            keySize /= 8;
            int num = Asn1Codec.CryptoHelper3.GetHashSize(hmac) / 8;
            this.derivedKey = new byte[keySize];
            // Rejects keys that would need more than 2^32 - 1 blocks of the hash length.
            if (keySize > ((Math.Pow(2.0, 32.0) - 1.0) * num)) {
                throw new AuthException(200, "derived key too long");
            }
            if (password == null) {
                password = EmptyBytes;
            }
            if (salt == null) {
                salt = EmptyBytes;
            }
            // Rounds up: 32 bytes with a 20-byte hash need 2 blocks, 40 bytes of block output.
            int num2 = this.GetBlockCount(keySize, num);
            byte[] totalInput = new byte[num2 * num];
            int index = 0;
            for (int i = 0; i < num2; i++) {
                ComputeBlock(hmac, password, salt, iterations, i, totalInput, index);
                index += num;
            }
            HashtableUtils.k(totalInput, 0, this.derivedKey, 0, keySize);
            return this.derivedKey;
        }

        private static void ComputeBlock(KeyedHashAlgorithm hmac, byte[] password, byte[] salt, int iterations, int blockIndex, byte[] output, int offset) {
            // Block numbers start at 1 and follow the salt as four big-endian bytes.
            blockIndex++;
            byte[] inputBuffer = new byte[salt.Length + 4];
            HashtableUtils.k(salt, 0, inputBuffer, 0, salt.Length);
            inputBuffer[salt.Length] = (byte) ((blockIndex & 0xff000000L) >> 0x18);
            inputBuffer[salt.Length + 1] = (byte) ((blockIndex & 0xff0000L) >> 0x10);
            inputBuffer[salt.Length + 2] = (byte) ((blockIndex & 0xff00L) >> 8);
            inputBuffer[salt.Length + 3] = (byte) (blockIndex & 0xffL);
            // Starts at zero and collects the XOR of every round's output; with iterations of 0
            // the block stays all zero.
            byte[] dst = new byte[Asn1Codec.CryptoHelper3.GetHashSize(hmac) / 8];
            for (int i = 0; i < iterations; i++) {
                hmac.Initialize();
                // The keyed hash is re-keyed with the password each round; the first round hashes
                // salt plus block number, later rounds hash the previous output.
                Asn1Codec.CryptoHelper3.SetHashKey(hmac, password);
                hmac.TransformFinalBlock(inputBuffer, 0, inputBuffer.Length);
                inputBuffer = Asn1Codec.CryptoHelper3.GetHashValue(hmac);
                XorInto(dst, inputBuffer);
            }
            HashtableUtils.k(dst, 0, output, offset, dst.Length);
        }

        private static void XorInto(byte[] left, byte[] right) {
            for (int i = 0; i < left.Length; i++) {
                left[i] = (byte) (left[i] ^ right[i]);
            }
        }

        /// <summary>
        /// Ceiling of length / blockSize: 32 and 20 give 2, 40 and 20 also give 2.
        /// </summary>
        private int GetBlockCount(int length, int blockSize) {
            return ((length / blockSize) + ((length % blockSize) > 0 ? 1 : 0));
        }
    }
}
