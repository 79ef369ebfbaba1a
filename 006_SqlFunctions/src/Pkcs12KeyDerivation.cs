/*
 * Derives key, IV or MAC-key bytes from a password and salt by repeated hashing. Each public
 * method fills a 64-byte diversifier with 1, 2 or 3 and calls Derive. Derive hashes the
 * diversifier followed by the salt and password, each repeated up to a multiple of 64 bytes, then
 * rehashes the digest for the remaining iterations. Between output blocks the salt-and-password
 * input is changed by adding the digest, so each block's digest differs. The hash defaults to MD5
 * and is created by name.
 */
namespace SqlFunctions {
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;

    internal sealed class Pkcs12KeyDerivation {
        private string hashAlgorithmName = "MD5";
        private string password = "";
        private byte[] salt = new byte[0];

        public void SetHashAlgorithm(string value) {
            this.hashAlgorithmName = value;
        }

        public void SetPassword(string value) {
            this.password = value;
        }

        public void SetSalt(byte[] value) {
            this.salt = value;
        }

        public byte[] DeriveKey(int iterations, int length) {
            byte[] destinationArray = new byte[0x40];
            for (int i = 0; i < 0x40; i++) {
                destinationArray[i] = 1;
            }
            return this.Derive(iterations, destinationArray, length);
        }

        public byte[] DeriveIV(int iterations, int length) {
            byte[] destinationArray = new byte[0x40];
            for (int i = 0; i < 0x40; i++) {
                destinationArray[i] = 2;
            }
            return this.Derive(iterations, destinationArray, length);
        }

        public byte[] DeriveMacKey(int iterations, int length) {
            byte[] destinationArray = new byte[0x40];
            for (int i = 0; i < 0x40; i++) {
                destinationArray[i] = 3;
            }
            return this.Derive(iterations, destinationArray, length);
        }

        private byte[] Derive(int iterations, byte[] diversifier, int length) {
            HashAlgorithm algorithm = HashAlgorithm.Create(this.hashAlgorithmName);
            int num = algorithm.HashSize / 8;
            byte[] buffer = null;
            if ((this.salt == null) || (this.salt.Length == 0)) {
                buffer = SessionBase.EmptyBytes;
            } else {
                // Repeats the salt cyclically to the next multiple of 64 bytes: a 20-byte salt
                // becomes 64 bytes, a 70-byte salt 128. An empty salt contributes nothing.
                buffer = new byte[(int) (0x40 * Math.Ceiling((double) (((double) this.salt.Length) / 64.0)))];
                for (int i = 0; i < buffer.Length; i++) {
                    buffer[i] = this.salt[i % this.salt.Length];
                }
            }
            byte[] buffer2 = null;
            byte[] bytes = this.GetPasswordBytes();
            if ((bytes == null) || (bytes.Length == 0)) {
                buffer2 = SessionBase.EmptyBytes;
            } else {
                buffer2 = new byte[(int) (0x40 * Math.Ceiling((double) (((double) bytes.Length) / 64.0)))];
                for (int j = 0; j < buffer2.Length; j++) {
                    buffer2[j] = bytes[j % bytes.Length];
                }
            }
            ByteBuilder builder = new ByteBuilder();
            builder.AppendBytes(buffer);
            builder.AppendBytes(buffer2);
            byte[] sourceArray = builder.ToArray();
            // Output blocks needed: 40 bytes with a 20-byte digest give 2.
            int num5 = (int) Math.Ceiling(((double) length) / ((double) num));
            byte[] buffer4 = SessionBase.EmptyBytes;
            for (int k = 0; k < num5; k++) {
                algorithm.Initialize();
                // The diversifier block goes in first, then the salt-and-password data.
                algorithm.TransformBlock(diversifier, 0, diversifier.Length, diversifier, 0);
                algorithm.TransformFinalBlock(sourceArray, 0, sourceArray.Length);
                byte[] inputBuffer = Asn1Codec.CryptoHelper3.GetHashValue(algorithm);
                // An iterations value of 1 or less leaves the single first hash.
                for (int n = 1; n < iterations; n++) {
                    algorithm.Initialize();
                    inputBuffer = algorithm.ComputeHash(inputBuffer);
                }
                // Digest repeated to fill 64 bytes.
                byte[] buffer7 = new byte[0x40];
                for (int num11 = 0; num11 < buffer7.Length; num11++) {
                    buffer7[num11] = inputBuffer[num11 % inputBuffer.Length];
                }
                // Each 64-byte chunk of the input becomes chunk + repeated digest + 1, added
                // big-endian from the last byte with the carry in num13; a carry out of the first
                // byte is dropped.
                for (int num12 = 0; num12 < (sourceArray.Length / 0x40); num12++) {
                    for (int num13 = 1, index = 0x3f; index >= 0; index--) {
                        num13 += (sourceArray[(num12 * 0x40) + index] & 0xff) + (buffer7[index] & 0xff);
                        sourceArray[(num12 * 0x40) + index] = (byte) num13;
                        num13 = num13 >> 8;
                    }
                }
                byte[] src = ByteUtils.D(buffer4);
                // The new digest is appended after the output gathered so far.
                buffer4 = new byte[src.Length + inputBuffer.Length];
                Array.Copy(src, 0, buffer4, 0, src.Length);
                Array.Copy(inputBuffer, 0, buffer4, src.Length, inputBuffer.Length);
            }
            builder = new ByteBuilder();
            builder.AppendBytes(buffer4);
            // Keeps the first length bytes of the joined digests.
            return builder.Slice(0, length);
        }

        private byte[] GetPasswordBytes() {
            if (this.password.Length == 0) {
                return SessionBase.EmptyBytes;
            }
            // Two bytes per character, big-endian, with two zero bytes left at the end: "ab"
            // becomes 00 61 00 62 00 00.
            byte[] bytes = new byte[(this.password.Length + 1) * 2];
            Encoding.BigEndianUnicode.GetBytes(this.password, 0, this.password.Length, bytes, 0);
            return bytes;
        }
    }
}
