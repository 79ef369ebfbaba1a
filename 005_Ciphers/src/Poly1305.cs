/*
 * Computes a Poly1305 message authentication tag using 32-bit limbs. SetKey splits a 32-byte key
 * into the clamped multiplier r and the pad that is added at the end. Update and Finish pass data
 * through Append, which holds back partial 16-byte blocks and hands full blocks to ProcessBlocks.
 * ProcessBlocks adds each block into the accumulator h and multiplies h by r modulo 2^130 - 5.
 * Finish pads any leftover bytes, fully reduces h, adds the pad and stores the 16-byte tag, then
 * clears h but keeps the key.
 */
namespace Ciphers {
    using System;

    internal sealed class Poly1305
    {
                private const int BlockBytes = 16;
                /// <summary>
                /// Shifting right by 31 extracts the top bit of a word, which the carry test in
                /// ProcessBlocks uses.
                /// </summary>
                private const int CarryShift = 31;
                private const int BlockSizeBits = 128;
                /// <summary>
                /// The four little-endian words of the clamped key half r.
                /// </summary>
                private uint[] r;
                /// <summary>
                /// The accumulator: h[0..3] hold the low 128 bits and h[4] holds bit 128 and above.
                /// </summary>
                private uint[] h;
                /// <summary>
                /// Number of bytes waiting in state.Buffer; it stays between 0 and 15 between
                /// calls.
                /// </summary>
                private int buffered;
                /// <summary>
                /// Holds the pad words, the partial-block buffer and the most recent tag.
                /// </summary>
                private ByteWriter.Poly1305State state;

                public int GetBlockSize()
                {
                                return BlockSizeBits;
                }

                public byte[] GetTag()
                {
                                return state.Tag;
                }

                /// <summary>
                /// Copies the pad, r, h, the buffer and the buffered count so the copy can continue
                /// the same message; its Tag stays the empty array set by the constructor.
                /// </summary>
                public object CloneState()
                {
                                Poly1305 copy = new Poly1305();
                                ArrayUtil.Copy(state.Pad, 0, copy.state.Pad, 0, state.Pad.Length);
                                ArrayUtil.Copy(r, 0, copy.r, 0, r.Length);
                                ArrayUtil.Copy(h, 0, copy.h, 0, h.Length);
                                ArrayUtil.Copy(state.Buffer, 0, copy.state.Buffer, 0, state.Buffer.Length);
                                copy.buffered = buffered;
                                return copy;
                }

                /// <summary>
                /// The key must be at least 32 bytes: bytes 0..15 become r and bytes 16..31 become
                /// the pad. Only r is clamped.
                /// </summary>
                public void SetKey(byte[] key)
                {
                                LoadWords(key, 0, BlockBytes, r);
                                LoadWords(key, BlockBytes, BlockBytes, state.Pad);
                                ClampKey();
                }

                /// <summary>
                /// Clears the accumulator and any buffered bytes but keeps r and the pad, so a new
                /// message can be authenticated with the same key.
                /// </summary>
                public void Reset()
                {
                                buffered = 0;
                                for (int b = 0; b < h.Length; b++) {
                                                h[b] = 0u;
                                }
                }

                public int Update(byte[] data, int offset, int count)
                {
                                Append(data, offset, count);
                                return count;
                }

                /// <summary>
                /// GetTag returns the empty array from the constructor until Finish has run.
                /// </summary>
                public void Finish(byte[] data, int offset, int count)
                {
                                Append(data, offset, count);
                                state.Tag = ComputeTag();
                }

                /// <summary>
                /// Full blocks are processed at once, with padBit 1, even when they end the
                /// message. Only a trailing partial block is buffered for ComputeTag.
                /// </summary>
                private void Append(byte[] data, int offset, int count)
                {
                                if (data == null) {
                                                throw new ArgumentNullException("data");
                                }

                                // A waiting partial block is topped up first. For example, with 10
                                // bytes buffered and count 20, 6 bytes complete the block and the
                                // remaining 14 are handled below.
                                if (buffered > 0) {
                                                int needed = BlockBytes - buffered;
                                                if (count < needed) {
                                                                ArrayUtil.Copy(data, offset, state.Buffer, buffered, count);
                                                                buffered += count;
                                                                return;
                                                }

                                                ArrayUtil.Copy(data, offset, state.Buffer, buffered, needed);
                                                ProcessBlocks(state.Buffer, BlockBytes, 0, 1u);
                                                offset += needed;
                                                count -= needed;
                                }

                                // Only whole blocks go to ProcessBlocks in bulk. For count 40, two
                                // blocks (32 bytes) are processed and 8 bytes are kept in the
                                // buffer.
                                int remainder = count % BlockBytes;
                                count -= remainder;
                                if (count >= BlockBytes) {
                                                ProcessBlocks(data, count, offset, 1u);
                                                offset += count;
                                }

                                if (remainder > 0) {
                                                ArrayUtil.Copy(data, offset, state.Buffer, 0, remainder);
                                }

                                buffered = remainder;
                }

                /// <summary>
                /// Finishes the Poly1305 computation and wipes the accumulator; r and the pad
                /// remain set.
                /// </summary>
                private byte[] ComputeTag()
                {
                                uint[] g = new uint[5];
                                ulong t;
                                // A partial last block gets a 0x01 byte after the data and zeros
                                // after that. It is processed with padBit 0 because that 0x01 byte
                                // replaces the 2^128 bit that full blocks receive.
                                if (buffered > 0) {
                                                state.Buffer[buffered++] = 1;
                                                for (int k = buffered; k < BlockBytes; k++) {
                                                                state.Buffer[k] = 0;
                                                }

                                                ProcessBlocks(state.Buffer, BlockBytes, 0, 0u);
                                }

                                // g = h + 5 with carries. If g reaches 2^130, then h is at least p
                                // = 2^130 - 5, and g's low 128 bits equal h - p.
                                g[0] = (uint)(t = (ulong)h[0] + 5ul);
                                g[1] = (uint)(t = (ulong)h[1] + (t >> 32));
                                g[2] = (uint)(t = (ulong)h[2] + (t >> 32));
                                g[3] = (uint)(t = (ulong)h[3] + (t >> 32));
                                g[4] = h[4] + (uint)(t >> 32);
                                // mask is all ones when bit 130 of g is set and zero otherwise.
                                // This selects g or h with bit operations instead of a branch, and
                                // h[4] is ignored because the tag keeps only the low 128 bits.
                                uint mask = 0u - (g[4] >> 2);
                                g[0] &= mask;
                                g[1] &= mask;
                                g[2] &= mask;
                                g[3] &= mask;
                                mask = ~mask;
                                h[0] = h[0] & mask | g[0];
                                h[1] = h[1] & mask | g[1];
                                h[2] = h[2] & mask | g[2];
                                h[3] = h[3] & mask | g[3];
                                // The pad is added with carries through the four words; the carry
                                // out of h[3] is dropped, so the sum wraps modulo 2^128.
                                h[0] = (uint)(t = (ulong)h[0] + state.Pad[0]);
                                h[1] = (uint)(t = (ulong)h[1] + (t >> 32) + state.Pad[1]);
                                h[2] = (uint)(t = (ulong)h[2] + (t >> 32) + state.Pad[2]);
                                h[3] = (uint)(t = (ulong)h[3] + (t >> 32) + state.Pad[3]);
                                state.Tag = ToBytes(h);
                                // The accumulator and buffer count are cleared so the instance can
                                // start a new message under the same key.
                                h[4] = 0u;
                                h[3] = 0u;
                                h[2] = 0u;
                                h[1] = 0u;
                                h[0] = 0u;
                                buffered = 0;
                                return state.Tag;
                }

                /// <summary>
                /// Writes words 0..3 little-endian into 16 bytes; a fifth word, if one is present,
                /// is not read.
                /// </summary>
                private byte[] ToBytes(uint[] words)
                {
                                byte[] bytes = new byte[BlockBytes];
                                int index = 0;
                                for (int word = 0; index < 16; word++) {
                                                bytes[index++] = (byte)(words[word] & 255u);
                                                bytes[index++] = (byte)(words[word] >> 8 & 255u);
                                                bytes[index++] = (byte)(words[word] >> 16 & 255u);
                                                bytes[index++] = (byte)(words[word] >> 24 & 255u);
                                }

                                return bytes;
                }

                /// <summary>
                /// Reads little-endian 32-bit words. count must be a multiple of 4, and target
                /// needs count / 4 slots.
                /// </summary>
                private void LoadWords(byte[] source, int offset, int count, uint[] target)
                {
                                int end = offset + count;
                                int word = 0;
                                for (int n = offset; n < end; word++) {
                                                target[word] = (uint)(source[n++] & 255 | source[n++] << 8 & 65280 | source[n++] << 16 & 16711680) | (uint)source[n++] << 24 & 4278190080u;
                                }
                }

                /// <summary>
                /// Masks with 0x0FFFFFFF and 0x0FFFFFFC. This clears the top four bits of every
                /// word and the low two bits of words 1 to 3, keeping every limb of r below 2^28.
                /// </summary>
                private void ClampKey()
                {
                                r[0] &= 268435455u;
                                r[1] &= 268435452u;
                                r[2] &= 268435452u;
                                r[3] &= 268435452u;
                }

                /// <summary>
                /// Each 16-byte block is added to h as a little-endian number, plus padBit at
                /// 2^128. The sum is then multiplied by r, and the result is partly reduced modulo
                /// 2^130 - 5.
                /// </summary>
                private void ProcessBlocks(byte[] data, int length, int offset, uint padBit)
                {
                                // Products with weight 2^128 or more are folded back using 2^130 ≡
                                // 5, so they are multiplied by 5/4 of the limb. Because the low
                                // two bits of r[1..3] are clear, r + (r >> 2) equals exactly 5r/4.
                                uint s1 = r[1] + (r[1] >> 2);
                                uint s2 = r[2] + (r[2] >> 2);
                                uint s3 = r[3] + (r[3] >> 2);
                                while (length >= BlockBytes) {
                                                uint word = (uint)(data[offset++] & 255 | data[offset++] << 8 & 65280 | data[offset++] << 16 & 16711680) | (uint)data[offset++] << 24 & 4278190080u;
                                                ulong d0;
                                                h[0] = (uint)(d0 = (ulong)h[0] + word);
                                                word = (uint)(data[offset++] & 255 | data[offset++] << 8 & 65280 | data[offset++] << 16 & 16711680) | (uint)data[offset++] << 24 & 4278190080u;
                                                ulong d1;
                                                h[1] = (uint)(d1 = (ulong)h[1] + (d0 >> 32) + word);
                                                word = (uint)(data[offset++] & 255 | data[offset++] << 8 & 65280 | data[offset++] << 16 & 16711680) | (uint)data[offset++] << 24 & 4278190080u;
                                                ulong d2;
                                                h[2] = (uint)(d2 = (ulong)h[2] + (d1 >> 32) + word);
                                                word = (uint)(data[offset++] & 255 | data[offset++] << 8 & 65280 | data[offset++] << 16 & 16711680) | (uint)data[offset++] << 24 & 4278190080u;
                                                ulong d3;
                                                h[3] = (uint)(d3 = (ulong)h[3] + (d2 >> 32) + word);
                                                h[4] += (uint)(d3 >> 32) + padBit;
                                                // Each product is below 2^61 (h words below 2^32, r
                                                // below 2^28, s below 2^29), so five of them summed
                                                // still fit in a ulong.
                                                d0 = (ulong)h[0] * r[0] + (ulong)h[1] * s3 + (ulong)h[2] * s2 + (ulong)h[3] * s1;
                                                d1 = (ulong)h[0] * r[1] + (ulong)h[1] * r[0] + (ulong)h[2] * s3 + (ulong)h[3] * s2 + (ulong)h[4] * (ulong)s1;
                                                d2 = (ulong)h[0] * r[2] + (ulong)h[1] * r[1] + (ulong)h[2] * r[0] + (ulong)h[3] * s3 + (ulong)h[4] * (ulong)s2;
                                                d3 = (ulong)h[0] * r[3] + (ulong)h[1] * r[2] + (ulong)h[2] * r[1] + (ulong)h[3] * r[0] + (ulong)h[4] * (ulong)s3;
                                                // h[4] is small after the previous reduction, so its
                                                // product with r[0] at weight 2^128 fits in a uint.
                                                h[4] *= r[0];
                                                h[0] = (uint)d0;
                                                h[1] = (uint)(d1 = d1 + (d0 >> 32));
                                                h[2] = (uint)(d2 = d2 + (d1 >> 32));
                                                h[3] = (uint)(d3 = d3 + (d2 >> 32));
                                                h[4] += (uint)(d3 >> 32);
                                                // Bits from 2^130 upward are folded into h[0]
                                                // multiplied by 5: (h4 >> 2) + (h4 & ~3) equals 5 *
                                                // (h4 >> 2), and h[4] keeps only its low two bits.
                                                uint carry = (h[4] >> 2) + (h[4] & 4294967292u);
                                                h[4] &= 3u;
                                                h[0] += carry;
                                                // A carry-out test without branches: after the
                                                // addition, the top bit of this expression is 1
                                                // exactly when the new h[0] is below the added
                                                // carry, meaning the unsigned addition wrapped.
                                                carry = (h[0] ^ (h[0] ^ carry | h[0] - carry ^ carry)) >> CarryShift;
                                                h[1] += carry;
                                                carry = (h[1] ^ (h[1] ^ carry | h[1] - carry ^ carry)) >> CarryShift;
                                                h[2] += carry;
                                                carry = (h[2] ^ (h[2] ^ carry | h[2] - carry ^ carry)) >> CarryShift;
                                                h[3] += carry;
                                                carry = (h[3] ^ (h[3] ^ carry | h[3] - carry ^ carry)) >> CarryShift;
                                                h[4] += carry;
                                                length -= BlockBytes;
                                }
                }

                public Poly1305()
                {
                                state = new ByteWriter.Poly1305State();
                                state.Pad = new uint[4];
                                r = new uint[4];
                                h = new uint[5];
                                buffered = 0;
                                state.Buffer = new byte[BlockBytes];
                                state.Tag = new byte[0];
                }
    }
}
