/*
 * Implements the Poly1305 one-time authenticator with 32-bit limbs. Init splits a 32-byte key into
 * the clamped multiplier r and the final addend s. Update feeds bytes through a 16-byte buffer
 * into inner, which folds each block into the accumulator A modulo 2^130-5. Final pads any partial
 * block, fully reduces A, adds s and stores the 16-byte little-endian tag that Tag() returns. Init
 * does not reset A or the buffer, so Clear must run before an instance is keyed again; the file
 * also holds Probe, a table-driven step routine, and an empty nested Marker class.
 */
namespace kwo170n 
{
   using System;

   internal sealed class RnQ {

      public const Int32 TagBytes   = 16;
      public const Int32 KeyBits    = 128;
      private const Int32 InnerTrun = 31;

      /// <summary>
      /// The clamped multiplier as four little-endian 32-bit words.
      /// </summary>
      private UInt32[] r = new UInt32[4];
      /// <summary>
      /// Added to the reduced accumulator at the end to form the tag.
      /// </summary>
      private UInt32[] s = new UInt32[4];
      /// <summary>
      /// Accumulator limbs of 32 bits each; A[4] holds the bits from 2^128 upward.
      /// </summary>
      private UInt32[] A = new UInt32[5];
      /// <summary>
      /// Number of bytes waiting in buffer for a full 16-byte block.
      /// </summary>
      private Int32 leftover = 0;
      private Byte[] buffer = new Byte[16];
      private Byte[] tag = new Byte[0];

      public RnQ() {

         this.Clear();
      }

      public void Clear() {

         this.leftover = 0;

         for (Int32 i = 0; i < 16; i++) {

            this.buffer[i] = 0;
         }

         for (Int32 i = 0; i < 4; i++) {

            this.s[i] = this.r[i] = 0;
         }

         for (Int32 i = 0; i < 5; i++) {

            this.A[i] = 0;
         }

         this.tag = new Byte[0];
      }

      public void Release() {

         this.Clear();
      }

      /// <summary>
      /// The key must hold at least 32 bytes, or reading it throws IndexOutOfRangeException; the
      /// result is always 0.
      /// </summary>
      public Int32 Init(Byte[] key) {

         this.key(key, 0, 16, this.r);
         this.key(key, 16, 16, this.s);
         this.rKey();

         return 0;
      }

      public void Update(Byte[] data, Int32 offset, Int32 bytes) {

         this.update(data, offset, bytes, this);
      }

      public void Update(Byte[] data, Int32 bytes) {

         this.Update(data, 0, bytes);
      }

      public void Final() {

         this.tag = this.final(this);
      }

      /// <summary>
      /// Returns the stored array itself, not a copy; it is empty before Final and after Clear.
      /// </summary>
      public Byte[] Tag() {

         return (Byte[])this.tag;
      }

      private void update(Byte[] data, Int32 offset, Int32 bytes, RnQ that) {

         Int32 bytes2 = 0;

         if (data == null) {

            throw new ArgumentNullException("data");
         }

         if (bytes == 0) {

            return;
         }

         // 当前计算结果内容字节数大于零
         if (that.leftover > 0) {

            // Example: with leftover 10 and 20 new bytes, 6 bytes fill the buffer, which is
            // processed, and the other 14 are kept with leftover 14.
            bytes2 = 16 - that.leftover;

            if (bytes >= bytes2) {

               Array.Copy(data, offset, that.buffer, that.leftover, bytes2);
               this.inner(that.buffer, 16, 0, 1, that);
               offset += bytes2;
               bytes -= bytes2;
            }
            else {

               Array.Copy(data, offset, that.buffer, that.leftover, bytes);
               that.leftover += bytes;

               return;
            }
         }

         // Whole blocks go straight from data to inner; only a tail shorter than 16 bytes is
         // buffered.
         bytes2 = bytes % 16;
         bytes -= bytes2;

         if (bytes >= 16) {

            this.inner(data, bytes, offset, 1, that);
            offset += bytes;
         }

         if (bytes2 > 0) {

            Array.Copy(data, offset, that.buffer, 0, bytes2);
         }

         that.leftover = bytes2;
      }

      private Byte[] final(RnQ that) {

         UInt32[] array = new UInt32[5];
         UInt64 number;

         // A partial last block gets a 1 byte and zeros and is processed with hibit 0, since the
         // appended 1 already marks its length; full blocks are processed with hibit 1, which adds
         // 2^128.
         if (that.leftover > 0) {

            that.buffer[that.leftover++] = 1;

            for (Int32 i = that.leftover; i < 16; i++) {

               that.buffer[i] = 0;
            }

            this.inner(that.buffer, 16, 0, 0, that);
         }

         // Adds 5 across the limbs; if the sum reaches 2^130, A was at least 2^130-5, and the sum
         // without its top bits equals A reduced.
         array[0] = (UInt32)(number = (UInt64)that.A[0] + 5UL);
         array[1] = (UInt32)(number = (UInt64)that.A[1] + (number >> 32));
         array[2] = (UInt32)(number = (UInt64)that.A[2] + (number >> 32));
         array[3] = (UInt32)(number = (UInt64)that.A[3] + (number >> 32));
         array[4] = that.A[4] + (UInt32)(number >> 32);

         // num2 is all ones when A+5 reached 2^130 and zero otherwise, so the masks pick A or A+5
         // without a branch.
         UInt32 num2 = 0u - (array[4] >> 2);

         array[0] &= num2;
         array[1] &= num2;
         array[2] &= num2;
         array[3] &= num2;
         num2 = ~num2;
         that.A[0] = (that.A[0] & num2) | array[0];
         that.A[1] = (that.A[1] & num2) | array[1];
         that.A[2] = (that.A[2] & num2) | array[2];
         that.A[3] = (that.A[3] & num2) | array[3];

         // Adds s modulo 2^128; the carry into A[4] is dropped because the tag is only the low 16
         // bytes.
         that.A[0] = (UInt32)(number = (UInt64)that.A[0] + that.s[0]);
         that.A[1] = (UInt32)(number = (UInt64)that.A[1] + (number >> 32) + that.s[1]);
         that.A[2] = (UInt32)(number = (UInt64)that.A[2] + (number >> 32) + that.s[2]);
         that.A[3] = (UInt32)(number = (UInt64)that.A[3] + (number >> 32) + that.s[3]);
         that.tag  = this.unpack(that.A);

         return (Byte[])that.tag;
      }

      private Byte[] unpack(UInt32[] key) {

         Byte[] array = new Byte[16];
         Int32 index  = 0;
         Int32 n      = 0;

         while (n < 16) {

            array[n++] = (Byte)(key[index] & 255);
            array[n++] = (Byte)((key[index] >> 8) & 255);
            array[n++] = (Byte)((key[index] >> 16) & 255);
            array[n++] = (Byte)((key[index] >> 24) & 255);
            index++;
         }

         return (Byte[])array;
      }

      /// <summary>
      /// Reads length/4 little-endian words from arrayOffset into array, so length must be a
      /// multiple of 4.
      /// </summary>
      private void key(Byte[] battery, Int32 arrayOffset, Int32 length, UInt32[] array) {

         Int32 arrayIndex = 0;

         length += arrayOffset;

         for (Int32 n = arrayOffset; n < length;) {

            array[arrayIndex++] = (UInt32)((((battery[n++] & 255) | ((battery[n++] << 8) & 65280)) | ((battery[n++] << 16) & 16711680)) | ((battery[n++] << 24) & 4278190080u));
         }
      }

      /// <summary>
      /// Poly1305 clamping clears the top 4 bits of every word and the low 2 bits of words 1 to 3;
      /// the latter makes the shifts in inner exact.
      /// </summary>
      private void rKey() {

         r[0] &= 268435455u;
         r[1] &= 268435452u;
         r[2] &= 268435452u;
         r[3] &= 268435452u;
      }

      /// <summary>
      /// Handles only whole 16-byte blocks from offset: each adds block plus hibit times 2^128 to
      /// A, then multiplies A by r modulo 2^130-5. A remainder under 16 bytes is left untouched.
      /// </summary>
      private void inner(Byte[] buffer, Int32 bytes, Int32 offset, UInt32 hibit, RnQ that) {

         // Each rKeyN equals exactly 5·r[N]/4; a product landing at 2^128 or above is folded back
         // because 2^130 ≡ 5, so 2^128·x ≡ 5x/4.
         UInt32 rKey1 = that.r[1] + (that.r[1] >> 2);
         UInt32 rKey2 = that.r[2] + (that.r[2] >> 2);
         UInt32 rKey3 = that.r[3] + (that.r[3] >> 2);

         while (bytes >= 16) {

            UInt32 v = (UInt32)(((buffer[offset++] & 255) | ((buffer[offset++] << 8) & 65280) | ((buffer[offset++] << 16) & 16711680)) | ((buffer[offset++] << 24) & 4278190080u));

            UInt64 n;
            that.A[0] = (UInt32)(n = (UInt64)that.A[0] + v);

            v = (UInt32)((((buffer[offset++] & 255) | ((buffer[offset++] << 8) & 65280)) | ((buffer[offset++] << 16) & 16711680)) | ((buffer[offset++] << 24) & 4278190080u));
            UInt64 number;
            that.A[1] = (UInt32)(number = (UInt64)that.A[1] + (n >> 32) + v);

            v = (UInt32)((((buffer[offset++] & 255) | ((buffer[offset++] << 8) & 65280)) | ((buffer[offset++] << 16) & 16711680)) | ((buffer[offset++] << 24) & 4278190080u));
            UInt64 num2;
            that.A[2] = (UInt32)(num2 = (UInt64)that.A[2] + (number >> 32) + v);

            v = (UInt32)((((buffer[offset++] & 255) | ((buffer[offset++] << 8) & 65280)) | ((buffer[offset++] << 16) & 16711680)) | ((buffer[offset++] << 24) & 4278190080u));
            UInt64 num3;
            that.A[3] = (UInt32)(num3 = (UInt64)that.A[3] + (num2 >> 32) + v);

            that.A[4] += (UInt32)(num3 >> 32) + hibit;

            // Each column sums products whose weights add to that limb's position; for example
            // A[1]·r[3] would sit at 2^128, so column 0 uses A[1]·rKey3 instead.
            n = (UInt64)that.A[0] * that.r[0] + (UInt64)that.A[1] * rKey3 + (UInt64)that.A[2] * rKey2 + (UInt64)that.A[3] * rKey1;

            number = (UInt64)that.A[0] * that.r[1] + (UInt64)that.A[1] * that.r[0] + (UInt64)that.A[2] * rKey3 + (UInt64)that.A[3] * rKey2 + (UInt64)that.A[4] * rKey1;

            num2 = (UInt64)that.A[0] * that.r[2] + (UInt64)that.A[1] * that.r[1] + (UInt64)that.A[2] * that.r[0] + (UInt64)that.A[3] * rKey3 + (UInt64)that.A[4] * rKey2;

            num3 = (UInt64)that.A[0] * that.r[3] + (UInt64)that.A[1] * that.r[2] + (UInt64)that.A[2] * that.r[1] + (UInt64)that.A[3] * that.r[0] + (UInt64)that.A[4] * rKey3;

            // A[4]·r[0] stays at weight 2^128; its products with r[1] to r[3] were already folded
            // into columns 1 to 3.
            that.A[4] *= that.r[0];

            that.A[0] = (UInt32)n;
            that.A[1] = (UInt32)(number = number + (n >> 32));
            that.A[2] = (UInt32)(num2 = num2 + (number >> 32));
            that.A[3] = (UInt32)(num3 = num3 + (num2 >> 32));

            that.A[4] += (UInt32)(num3 >> 32);

            // With k = A[4] >> 2 counting multiples of 2^130, num4 = k + 4k = 5k is added back
            // into A[0], and A[4] keeps its low two bits.
            UInt32 num4 = (that.A[4] >> 2) + (UInt32)(that.A[4] & 18446744073709551612ul);

            that.A[4] &= 3u;
            that.A[0] += num4;
            // Branch-free carry: the top bit of this expression is set exactly when the previous
            // addition wrapped, so each limb passes its carry to the next.
            num4 = (that.A[0] ^ (that.A[0] ^ num4 | (that.A[0] - num4) ^ num4)) >> 31;
            that.A[1] += num4;
            num4 = (that.A[1] ^ (that.A[1] ^ num4 | (that.A[1] - num4) ^ num4)) >> 31;
            that.A[2] += num4;
            num4 = (that.A[2] ^ (that.A[2] ^ num4 | (that.A[2] - num4) ^ num4)) >> 31;
            that.A[3] += num4;
            num4 = (that.A[3] ^ (that.A[3] ^ num4 | (that.A[3] - num4) ^ num4)) >> 31;
            that.A[4] += num4;

            bytes -= 16;
         }
      }

      /// <summary>
      /// Runs a step machine whose start and two transitions come from entries of nYd.t, npL.P and
      /// Rgd.DG, and returns result only at step 10. Step 0 picks step 11, where result is
      /// Double.IsNegativeInfinity(value), when ((flag ^ index) - 25) ^ counter is zero, and step
      /// 8, where result is false, otherwise. Steps 2 and 7 always go to 10: with offset 0, 477 is
      /// below 1908, and with offset 140, 477 - 560 = -83 is too. Any other step value goes through
      /// 9, which resets counter and restarts from the table entry.
      /// </summary>
      internal static Boolean Probe(Double value, Int16 index, Char flag) {

         Boolean result = false;
         Int32 offset   = 0;
         Int32 counter;
         Int32 step;
         Byte[] obfuscate = nYd.t;
         Char[] align     = npL.P;
         Char[] force     = Rgd.DG;

         counter = 0;
         step    = obfuscate[554] - 201;

         while (true) {

            switch (step) {

               case 0:
                  step = (((flag ^ index) - 25) ^ counter) == 0 ? 11 : 8;
                  break;

               case 1:
               case 8:
                  result = false;
                  step   = align[163] - 42068;
                  break;

               case 2:
                  step = 1908 > 477 - offset * 4 ? 10 : 6;
                  break;

               case 4:
               case 11:
                  result = Double.IsNegativeInfinity(value);
                  step   = force[167] - 18117;
                  break;

               case 5:
               case 6:
                  step = 0;
                  break;

               case 7:
                  counter++;
                  offset = 140;
                  step   = 1908 > 477 - offset * 4 ? 10 : 6;
                  break;

               case 9:
                  counter = 0;
                  step    = obfuscate[554] - 201;
                  break;

               case 10:
                  return result;

               default:
                  step = 9;
                  break;
            }
         }
      }

      internal sealed class Marker {

         internal Marker() {

         }
      }
   }
}
