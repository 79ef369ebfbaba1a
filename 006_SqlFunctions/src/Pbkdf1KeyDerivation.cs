/*
 * Derives a byte string of the requested length by hashing the seed followed by a 4-byte
 * big-endian counter, starting at 0, and joining the digests, with the last one cut short. The
 * hash defaults to SHA1 and can be changed with SetHashName.
 */
namespace SqlFunctions {
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal sealed class Pbkdf1KeyDerivation : KeyDerivationBase {
        private string hashName;

        public Pbkdf1KeyDerivation() {
            this.hashName = "SHA1";
        }

        public void SetHashName(string value) {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            this.hashName = value;
        }

        public override byte[] GetBytes(byte[] seed, int length) {
            if (seed == null) {
                throw new ArgumentNullException("rgbSeed");
            }
            if (length < 0) {
                throw new ArgumentOutOfRangeException("Argument cannot be neagtive (cbReturn).");
            }
            byte[] buffer = new byte[length];
            HashAlgorithm algorithm = CryptoHelper.CreateHashAlgorithm(this.hashName);
            byte[] buffer2 = new byte[4];
            // Digest length in bytes; with SHA1 (20 bytes) and length 50 the loop runs for
            // counters 0, 1 and 2 and takes 10 bytes of the last digest.
            int num = CryptoHelper.GetHashSize(algorithm) / 8;
            int counter = 0;
            int offset = 0;
            // A length of 0 skips the loop and returns an empty array.
            while (offset < length) {
                buffer2[0] = (byte) (counter >> 0x18);
                buffer2[1] = (byte) (counter >> 0x10);
                buffer2[2] = (byte) (counter >> 8);
                buffer2[3] = (byte) counter;
                byte[] dst = new byte[seed.Length];
                algorithm.TransformBlock(seed, 0, seed.Length, dst, 0);
                algorithm.TransformFinalBlock(buffer2, 0, 4);
                byte[] sourceArray = CryptoHelper.GetHashValue(algorithm);
                if (num <= (length - offset)) {
                    Array.Copy(sourceArray, 0, buffer, offset, num);
                } else {
                    Array.Copy(sourceArray, 0, buffer, offset, length - offset);
                }
                // Resets the hash so the next counter is hashed from scratch.
                algorithm.Initialize();
                counter++;
                offset += num;
            }
            return buffer;
        }
    }
}
