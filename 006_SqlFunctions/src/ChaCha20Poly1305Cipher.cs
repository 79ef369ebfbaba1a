/*
 * Combines the ChaCha keystream with the Poly1305 MAC into an authenticated cipher over byte
 * arrays. Initialize stores key, nonce, AAD, tag and starting counter. Whenever state is not 2,
 * the next data call derives a one-time MAC key from the keystream block at that counter and
 * authenticates the zero-padded AAD. Data chunks are then XORed and MACed until FinishSegment
 * appends padding and both lengths, finishes the tag and either stores it (encrypting) or checks
 * it (decrypting). State moves 0, 1, 2 and back to 0 at finish, so the next call starts over with
 * a fresh MAC key from the same counter.
 */
namespace SqlFunctions {
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal sealed class ChaCha20Poly1305Cipher {
        private ChaCha20Core cipher = new ChaCha20Core();
        private Poly1305Mac mac = new Poly1305Mac();
        /// <summary>
        /// 0 means no MAC key set up, 1 means AAD absorbed, 2 means taking data.
        /// </summary>
        private int state;
        /// <summary>
        /// Total data bytes MACed since the MAC key was set; drives the padding and the length
        /// block.
        /// </summary>
        private long dataLength;
        private bool encrypting = true;
        private byte[] tag = new byte[0x10];
        /// <summary>
        /// Tag size in bits; tagSize/8 bytes are copied out on encryption, 16 for the default 128.
        /// </summary>
        private int tagSize = 0x80;
        private byte[] aad;
        private byte[] nonce;
        private byte[] key;
        private long initialCounter;

        public ChaCha20Poly1305Cipher() {
            this.Reset();
        }

        public int Reset() {
            this.cipher.Reset();
            this.mac.Reset();
            this.state = 0;
            this.dataLength = 0L;
            this.encrypting = true;
            this.tag = new byte[0x10];
            this.tagSize = 0x80;
            this.aad = null;
            this.nonce = null;
            this.key = null;
            this.initialCounter = 0L;
            return 0;
        }

        public byte[] GetTag() {
            return this.tag;
        }

        public void SetTag(byte[] value) {
            this.tag = value;
        }

        public void Initialize(byte[] key, byte[] nonce, byte[] aad, byte[] tag, int tagSize, long counter, bool encrypting) {
            this.key = key;
            this.nonce = nonce;
            this.aad = aad;
            this.tag = tag;
            this.tagSize = tagSize;
            this.initialCounter = counter;
            this.encrypting = encrypting;
            this.mac.Restart();
        }

        public void Configure(byte[] nonce, byte[] aad, byte[] tag, int tagSize) {
            this.nonce = nonce;
            this.aad = aad;
            this.tag = tag;
            this.tagSize = tagSize;
            this.cipher.Reset();
            this.mac.Reset();
            this.dataLength = 0L;
            this.state = 0;
        }

        /// <summary>
        /// Runs one chunk through ProcessData and records the direction, which ProcessSegment later
        /// uses when it finishes the tag.
        /// </summary>
        public byte[] Encrypt(byte[] data) {
            data = this.ProcessData(data, true);
            this.encrypting = true;
            return data;
        }

        public byte[] Decrypt(byte[] data) {
            data = this.ProcessData(data, false);
            this.encrypting = false;
            return data;
        }

        /// <summary>
        /// Direction comes from the last Encrypt, Decrypt, Initialize or Reset call.
        /// </summary>
        public byte[] ProcessSegment(byte[] data, int offset, int count) {
            return this.FinishSegment(data, offset, count, this.tag, this.encrypting);
        }

        /// <summary>
        /// Encrypts 64 zero bytes to get the keystream block at counter, and Poly1305 takes its
        /// first 32 bytes. Those 64 bytes bring the stream position back to 0 with word 12 one
        /// higher, so data uses the blocks that follow.
        /// </summary>
        private void InitMacKey(byte[] key, byte[] nonce, long counter) {
            byte[] macKey = new byte[0x40];
            this.cipher.Reset();
            this.mac.Reset();
            this.cipher.SetKeyAndNonce(key, nonce, counter);
            this.cipher.XorKeyStream(macKey);
            this.mac.SetKey(macKey);
            this.dataLength = 0L;
            this.state = 0;
        }

        /// <summary>
        /// Pads the AAD with zeros to a multiple of 16: 20 bytes get 12 zero bytes. The AAD must
        /// not be null, since its Length is read.
        /// </summary>
        private void ProcessAad(byte[] data) {
            int num = data.Length % 0x10;
            this.mac.Update(data, 0, data.Length);
            if (num > 0) {
                byte[] buffer = new byte[0x10 - num];
                this.mac.Update(buffer, 0, buffer.Length);
            }
            this.state = 1;
        }

        private byte[] ProcessData(byte[] data, bool encrypt) {
            // Any state other than 2 rebuilds the MAC key and AAD, so the first chunk after
            // Configure or a finished segment restarts the stream from initialCounter.
            if (this.state != 2) {
                this.InitMacKey(this.key, this.nonce, this.initialCounter);
                this.ProcessAad(this.aad);
            }
            if (this.state == 1) {
                this.state = 2;
            }
            if (this.state != 2) {
                throw new CryptographicException("Invalid arguments.");
            }
            if (data == null) {
                data = new byte[0];
            }
            this.dataLength += data.Length;
            // The MAC always covers ciphertext: when encrypting it is taken after the XOR, when
            // decrypting before it.
            if (encrypt) {
                this.cipher.XorKeyStream(data);
                this.mac.Update(data, 0, data.Length);
            } else {
                this.mac.Update(data, 0, data.Length);
                this.cipher.XorKeyStream(data);
            }
            return data;
        }

        private byte[] FinishSegment(byte[] data, int offset, int count, byte[] expectedTag, bool encrypt) {
            if ((offset + count) > data.Length) {
                throw new Exception("Offset and length combination goes beyond bounds of array.");
            }

            byte[] bytesToProcess = null;
            byte[] buffer = new byte[count];
            // Works on a copy, so the caller's data array is left unchanged.
            Array.Copy(data, offset, buffer, 0, count);
            bytesToProcess = this.ProcessData(buffer, encrypt);
            if (this.state != 2) {
                throw new CryptographicException("Invalid arguments");
            }
            byte[] dataBuff = new byte[8];
            int num = (int) (this.dataLength % 16L);
            // Pads the total data length, not just this segment: 20 bytes MACed in all get 12 zero
            // bytes.
            if (num > 0) {
                byte[] padding = new byte[0x10 - num];
                this.mac.Update(padding, 0, padding.Length);
            }
            // Length block: AAD length, then data length, each as 8 bytes little-endian.
            WriteLength(dataBuff, (ulong) this.aad.Length);
            this.mac.Update(dataBuff, 0, dataBuff.Length);
            WriteLength(dataBuff, (ulong) this.dataLength);
            this.mac.Update(dataBuff, 0, dataBuff.Length);
            this.mac.Finish();
            if (encrypt) {
                if (this.tag == null) {
                    this.tag = new byte[this.tagSize / 8];
                }
                // Copies the first tagSize/8 of the 16 MAC bytes; a tag array passed to Initialize
                // or SetTag is overwritten in place.
                Array.Copy(this.mac.GetTag(), 0, this.tag, 0, this.tagSize / 8);
            } else {
                if ((expectedTag == null) || (expectedTag.Length == 0)) {
                    throw new CryptographicException("tag not exists.");
                }
                // The computed tag is 16 bytes, so only a 16-byte expected tag can match.
                if (!TagEquals(expectedTag, this.mac.GetTag())) {
                    throw new AuthException(0x7d1, "Failed to decrypt: invalid cipher/tag.");
                }
            }
            // Back to 0 so the next call derives a new MAC key instead of extending this one.
            this.state = 0;
            return bytesToProcess;
        }

        /// <summary>
        /// Compares both tags in time that does not depend on where they differ; tags of different
        /// lengths never match.
        /// </summary>
        private static bool TagEquals(byte[] expected, byte[] tag) {
            int diff = expected.Length ^ tag.Length;
            for (int i = 0; (i < expected.Length) && (i < tag.Length); i++) {
                diff |= expected[i] ^ tag[i];
            }
            return diff == 0;
        }

        /// <summary>
        /// Writes num as 8 bytes little-endian, low 32 bits first: 20 becomes 14 00 00 00 00 00 00
        /// 00.
        /// </summary>
        private static void WriteLength(byte[] dataBuff, ulong num) {
            int num2 = (int) (num >> 0x20);
            if ((dataBuff == null) || (dataBuff.Length < 8)) {
                dataBuff = new byte[8];
            }
            for (int i = 0; i < 4; i++) {
                dataBuff[i] = (byte) (num >> (8 * i));
            }
            for (int j = 0; j < 4; j++) {
                dataBuff[4 + j] = (byte) (num2 >> (8 * j));
            }
        }
    }
}
