/*
 * Computes a 16-byte Poly1305 tag over data fed in pieces. SetKey splits a 32-byte key into the
 * clamped multiplier r and the final addend s. Update streams data in 16-byte blocks through
 * ProcessBlocks, which adds each block to a 130-bit accumulator and multiplies it by r modulo
 * 2^130 - 5, holding up to 15 leftover bytes in a buffer between calls. Finish pads and absorbs
 * the leftover bytes, reduces the accumulator fully, adds s and stores the result for GetTag.
 * Calls go Reset or Restart, SetKey, any number of Updates, then Finish.
 */
namespace SqlFunctions {
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal sealed class Poly1305Mac {
        /// <summary>
        /// The key's second half, s, added to the result modulo 2^128 at the end.
        /// </summary>
        private uint[] pad = new uint[4];
        /// <summary>
        /// Multiplier r as four little-endian words, clamped by ClampKey.
        /// </summary>
        private uint[] rKey = new uint[4];
        /// <summary>
        /// Accumulator h in five 32-bit limbs; limb 4 holds bits 128 and up and is kept small by
        /// each reduction.
        /// </summary>
        private uint[] accumulator = new uint[5];
        /// <summary>
        /// Bytes waiting in buffer, 0 to 15.
        /// </summary>
        private int bufferLength;
        private byte[] buffer = new byte[0x10];
        private byte[] tag = new byte[0];

        public Poly1305Mac() {
            this.Reset();
        }

        public void Reset() {
            this.bufferLength = 0;
            for (int i = 0; i < 0x10; i++) {
                this.buffer[i] = 0;
            }
            for (int j = 0; j < 4; j++) {
                this.pad[j] = this.rKey[j] = 0;
            }
            for (int k = 0; k < 5; k++) {
                this.accumulator[k] = 0;
            }
            this.tag = new byte[0];
        }

        public void Restart() {
            this.Reset();
        }

        /// <summary>
        /// Bytes 0-15 become r and bytes 16-31 become s, so the key needs at least 32 bytes.
        /// </summary>
        public int SetKey(byte[] key) {
            this.ReadWords(key, 0, 0x10, this.rKey);
            this.ReadWords(key, 0x10, 0x10, this.pad);
            this.ClampKey();
            return 0;
        }

        public void Update(byte[] data, int offset, int count) {
            this.UpdateCore(data, offset, count, this);
        }

        public void Finish() {
            this.tag = this.ComputeTag(this);
        }

        public byte[] GetTag() {
            return this.tag;
        }

        /// <summary>
        /// Fills any partial block first, then hashes whole blocks straight from data and keeps the
        /// rest. With 10 bytes buffered and 30 arriving, 6 complete the buffer, 16 are hashed
        /// directly and 8 are buffered. A chunk that ends on a block boundary is hashed at once, so
        /// Finish only ever pads a partial block.
        /// </summary>
        private void UpdateCore(byte[] data, int offset, int count, Poly1305Mac mac) {
            if (data == null) {
                throw new ArgumentNullException("data");
            }
            // A count of 0 changes nothing, though null data has already thrown.
            if (count != 0) {
                if (mac.bufferLength > 0) {
                    int num = 0x10 - mac.bufferLength;
                    if (count >= num) {
                        Array.Copy(data, offset, mac.buffer, mac.bufferLength, num);
                        this.ProcessBlocks(mac.buffer, 0x10, 0, 1, mac);
                        offset += num;
                        count -= num;
                    } else {
                        Array.Copy(data, offset, mac.buffer, mac.bufferLength, count);
                        mac.bufferLength += count;
                        return;
                    }
                }
                int num2 = count % 0x10;
                count -= num2;
                if (count >= 0x10) {
                    this.ProcessBlocks(data, count, offset, 1, mac);
                    offset += count;
                }
                if (num2 > 0) {
                    Array.Copy(data, offset, mac.buffer, 0, num2);
                }
                mac.bufferLength = num2;
            }
        }

        /// <summary>
        /// A leftover partial block gets a 0x01 byte and zeros and is hashed with hibit 0, since
        /// that 0x01 already marks its end.
        /// </summary>
        private byte[] ComputeTag(Poly1305Mac mac) {
            uint[] numArray = new uint[5];
            if (mac.bufferLength > 0) {
                mac.buffer[mac.bufferLength++] = 1;
                for (int k = mac.bufferLength; k < 0x10; k++) {
                    mac.buffer[k] = 0;
                }
                this.ProcessBlocks(mac.buffer, 0x10, 0, 0, mac);
            }
            // Trial value h + 5: if it reaches 2^130, bit 2 of limb 4 is set and h is at least
            // 2^130 - 5, so h reduced modulo 2^130 - 5 equals the low 130 bits of h + 5.
            ulong num4 = (mac.accumulator[0] & 0xffffffffUL) + 5UL;
            numArray[0] = (uint) num4;
            num4 = (mac.accumulator[1] & 0xffffffffUL) + (num4 >> 0x20);
            numArray[1] = (uint) num4;
            num4 = (mac.accumulator[2] & 0xffffffffUL) + (num4 >> 0x20);
            numArray[2] = (uint) num4;
            num4 = (mac.accumulator[3] & 0xffffffffUL) + (num4 >> 0x20);
            numArray[3] = (uint) num4;
            numArray[4] = (uint) (mac.accumulator[4] + (num4 >> 0x20));
            // The mask is all ones when limb 4 >> 2 is 1 and zero when it is 0, choosing between h
            // and h + 5 without a branch.
            uint num2 = 0u - (numArray[4] >> 2);
            numArray[0] &= num2;
            numArray[1] &= num2;
            numArray[2] &= num2;
            numArray[3] &= num2;
            num2 = ~num2;
            mac.accumulator[0] = (mac.accumulator[0] & num2) | numArray[0];
            mac.accumulator[1] = (mac.accumulator[1] & num2) | numArray[1];
            mac.accumulator[2] = (mac.accumulator[2] & num2) | numArray[2];
            mac.accumulator[3] = (mac.accumulator[3] & num2) | numArray[3];
            // Adds s with carries across the four low words; the carry out of word 3 and limb 4
            // are dropped, giving the sum modulo 2^128.
            num4 = (mac.accumulator[0] & 0xffffffffUL) + (mac.pad[0] & 0xffffffffUL);
            mac.accumulator[0] = (uint) num4;
            num4 = ((mac.accumulator[1] & 0xffffffffUL) + (num4 >> 0x20)) + (mac.pad[1] & 0xffffffffUL);
            mac.accumulator[1] = (uint) num4;
            num4 = ((mac.accumulator[2] & 0xffffffffUL) + (num4 >> 0x20)) + (mac.pad[2] & 0xffffffffUL);
            mac.accumulator[2] = (uint) num4;
            num4 = ((mac.accumulator[3] & 0xffffffffUL) + (num4 >> 0x20)) + (mac.pad[3] & 0xffffffffUL);
            mac.accumulator[3] = (uint) num4;
            mac.tag = this.ToBytes(mac.accumulator);
            return mac.tag;
        }

        /// <summary>
        /// Four words to 16 bytes little-endian; a fifth word is never read.
        /// </summary>
        private byte[] ToBytes(uint[] words) {
            uint num2;
            uint num4;
            byte[] buffer = new byte[0x10];
            for (num4 = num2 = 0; num4 < 0x10; num2++) {
                buffer[num4++] = (byte) (words[num2] & 0xff);
                buffer[num4++] = (byte) ((words[num2] >> 8) & 0xff);
                buffer[num4++] = (byte) ((words[num2] >> 0x10) & 0xff);
                buffer[num4++] = (byte) ((words[num2] >> 0x18) & 0xff);
            }
            return buffer;
        }

        /// <summary>
        /// Reads count bytes as little-endian words into words from index 0; the callers pass 16, a
        /// multiple of 4.
        /// </summary>
        private void ReadWords(byte[] data, int offset, int count, uint[] words) {
            count += offset;
            int num = 0;
            for (int i = offset; i < count; num++) {
                words[num] = ((uint) (data[i++] & 0xff)) | ((uint) data[i++] << 8) | ((uint) data[i++] << 0x10) | ((uint) data[i++] << 0x18);
            }
        }

        /// <summary>
        /// Clears the top four bits of each word and the low two bits of words 1-3; those cleared
        /// low bits make r/4 exact in ProcessBlocks.
        /// </summary>
        private void ClampKey() {
            this.rKey[0] &= 0x0fffffff;
            this.rKey[1] &= 0x0ffffffc;
            this.rKey[2] &= 0x0ffffffc;
            this.rKey[3] &= 0x0ffffffc;
        }

        /// <summary>
        /// hibit is added at bit 128 of each block: 1 for full blocks, 0 for the padded last block.
        /// s1-s3 equal 5*r/4, exact because r1-r3 have their low two bits cleared; since 2^130
        /// equals 5 modulo 2^130 - 5, a product term at 2^128 or above is folded back as 5/4 times
        /// itself.
        /// </summary>
        private void ProcessBlocks(byte[] data, int length, int offset, uint hibit, Poly1305Mac mac) {
            uint s1 = mac.rKey[1] + (mac.rKey[1] >> 2);
            uint s2 = mac.rKey[2] + (mac.rKey[2] >> 2);
            uint s3 = mac.rKey[3] + (mac.rKey[3] >> 2);
            while (length >= 0x10) {
                uint word = ((uint) (data[offset++] & 0xff)) | ((uint) data[offset++] << 8) | ((uint) data[offset++] << 0x10) | ((uint) data[offset++] << 0x18);
                ulong d0 = (mac.accumulator[0] & 0xffffffffUL) + (word & 0xffffffffUL);
                mac.accumulator[0] = (uint) d0;
                word = ((uint) (data[offset++] & 0xff)) | ((uint) data[offset++] << 8) | ((uint) data[offset++] << 0x10) | ((uint) data[offset++] << 0x18);
                ulong d1 = ((mac.accumulator[1] & 0xffffffffUL) + (d0 >> 0x20)) + (word & 0xffffffffUL);
                mac.accumulator[1] = (uint) d1;
                word = ((uint) (data[offset++] & 0xff)) | ((uint) data[offset++] << 8) | ((uint) data[offset++] << 0x10) | ((uint) data[offset++] << 0x18);
                ulong d2 = ((mac.accumulator[2] & 0xffffffffUL) + (d1 >> 0x20)) + (word & 0xffffffffUL);
                mac.accumulator[2] = (uint) d2;
                word = ((uint) (data[offset++] & 0xff)) | ((uint) data[offset++] << 8) | ((uint) data[offset++] << 0x10) | ((uint) data[offset++] << 0x18);
                ulong d3 = ((mac.accumulator[3] & 0xffffffffUL) + (d2 >> 0x20)) + (word & 0xffffffffUL);
                mac.accumulator[3] = (uint) d3;
                mac.accumulator[4] += ((uint) (d3 >> 0x20)) + hibit;
                // Schoolbook multiply of h by r in 64-bit sums; terms that would land at or above
                // 2^128 use s instead of r.
                d0 = ((ulong) mac.accumulator[0] * mac.rKey[0]) + ((ulong) mac.accumulator[1] * s3) + ((ulong) mac.accumulator[2] * s2) + ((ulong) mac.accumulator[3] * s1);
                d1 = ((ulong) mac.accumulator[0] * mac.rKey[1]) + ((ulong) mac.accumulator[1] * mac.rKey[0]) + ((ulong) mac.accumulator[2] * s3) + ((ulong) mac.accumulator[3] * s2) + ((ulong) mac.accumulator[4] * s1);
                d2 = ((ulong) mac.accumulator[0] * mac.rKey[2]) + ((ulong) mac.accumulator[1] * mac.rKey[1]) + ((ulong) mac.accumulator[2] * mac.rKey[0]) + ((ulong) mac.accumulator[3] * s3) + ((ulong) mac.accumulator[4] * s2);
                d3 = ((ulong) mac.accumulator[0] * mac.rKey[3]) + ((ulong) mac.accumulator[1] * mac.rKey[2]) + ((ulong) mac.accumulator[2] * mac.rKey[1]) + ((ulong) mac.accumulator[3] * mac.rKey[0]) + ((ulong) mac.accumulator[4] * s3);
                mac.accumulator[4] *= mac.rKey[0];
                mac.accumulator[0] = (uint) d0;
                d1 += d0 >> 0x20;
                mac.accumulator[1] = (uint) d1;
                d2 += d1 >> 0x20;
                mac.accumulator[2] = (uint) d2;
                d3 += d2 >> 0x20;
                mac.accumulator[3] = (uint) d3;
                mac.accumulator[4] += (uint) (d3 >> 0x20);
                // Everything in limb 4 above its low two bits is at or above 2^130; that amount
                // times 5 is (h4 >> 2) + (h4 & ~3), which is added back into limb 0.
                uint carry = (mac.accumulator[4] >> 2) + (mac.accumulator[4] & 0xfffffffc);
                mac.accumulator[4] &= 3u;
                mac.accumulator[0] += carry;
                // Yields 1 when the addition above wrapped past 2^32 and 0 otherwise, without a
                // branch, and carries it into the next limb.
                carry = (mac.accumulator[0] ^ ((mac.accumulator[0] ^ carry) | ((mac.accumulator[0] - carry) ^ carry))) >> 0x1f;
                mac.accumulator[1] += carry;
                carry = (mac.accumulator[1] ^ ((mac.accumulator[1] ^ carry) | ((mac.accumulator[1] - carry) ^ carry))) >> 0x1f;
                mac.accumulator[2] += carry;
                carry = (mac.accumulator[2] ^ ((mac.accumulator[2] ^ carry) | ((mac.accumulator[2] - carry) ^ carry))) >> 0x1f;
                mac.accumulator[3] += carry;
                carry = (mac.accumulator[3] ^ ((mac.accumulator[3] ^ carry) | ((mac.accumulator[3] - carry) ^ carry))) >> 0x1f;
                mac.accumulator[4] += carry;
                length -= 0x10;
            }
        }
    }
}
