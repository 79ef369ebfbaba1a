/*
 * Implements fixed-capacity multi-precision integers: each BigNumber3 holds a little-endian array
 * of 32-bit words (Words[0] least significant), a used-word count Length and a sign flag
 * IsPositive. The static methods work either in place or into a result object supplied by the
 * caller, and they throw CryptographicException with TooLargeMessage when a value would outgrow
 * MaxWords. Add and Subtract hand mixed-sign cases to each other by briefly flipping an operand's
 * IsPositive and restoring it afterwards. Remainder, DivRem and MontgomeryMultiply are built from
 * these primitives, and ModPow chains them together. The shared static Scratch instance and the
 * sign flips on operands are state that concurrent callers would see.
 */
using System;

namespace Asn1Codec
{
    /// <summary>
    /// The constructor allocates MaxWords words for every instance, so all index arithmetic below
    /// may address any word below MaxWords without reallocating.
    /// </summary>
    internal sealed class BigNumber3
    {
        /// <summary>
        /// Capacity in 32-bit words (768 words is 24576 bits). Loops such as Reset, SetZero and
        /// CopyFrom run up to this value, so it must not exceed the length of any Words array that
        /// already exists.
        /// </summary>
        public static short MaxWords = (short)(768);
        public static string TooLargeMessage = "Number too large";
        public static string DivideByZeroMessage = "Division by zero";
        /// <summary>
        /// Count of words in use; the magnitude is Words[0..Length-1]. Zero is stored as Length 1
        /// with Words[0] == 0, and most methods trim so the top used word is nonzero.
        /// </summary>
        public int Length = 0;
        public uint[] Words;
        /// <summary>
        /// Sign read by Add, Subtract and Divide and by the sign check in IsEqual; magnitude
        /// comparisons such as IsGreater ignore it.
        /// </summary>
        public bool IsPositive = true;
        public bool IsNegative = false;
        /// <summary>
        /// A new instance holds the value 1, not zero; callers that need zero call SetZero first.
        /// </summary>
        public BigNumber3()
        {
            Words = new uint[MaxWords];
            Words[0] = 1;
            Length = 1;
            IsPositive = true;
            IsNegative = false;
        }
        /// <summary>
        /// One instance shared by every caller, created when the type initializes; any method that
        /// writes to it changes the value every other user sees.
        /// </summary>
        public static BigNumber3 Scratch = new BigNumber3();
        public void Reset()
        {
            Reset(this);
        }
        /// <summary>
        /// Restores the constructor state (value 1, positive) and clears every word above Words[0],
        /// so stale high words cannot reappear when Length later grows.
        /// </summary>
        public static void Reset(BigNumber3 value)
        {
            value.Length = 1;
            value.Words[0] = 1;
            for (int i = 1; i < MaxWords; i++)
                value.Words[i] = 0;
            value.IsPositive = true;
            value.IsNegative = false;
        }
        /// <summary>
        /// Fills the low count words, each built from 4 bytes obtained through the CryptoHelper3
        /// calls on a RandomNumberGenerator, and clears the words above them; count must be below
        /// MaxWords.
        /// </summary>
        public static void FillRandom(BigNumber3 value, int count)
        {
            if (count >= MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            System.Security.Cryptography.RandomNumberGenerator rng = CryptoHelper3.CreateRandomNumberGenerator("RNG");
            Object buffer = new byte[4];
            for (int i = 0; i < count; i++)
            {
                CryptoHelper3.FillBytesWithRng(rng, (byte[])buffer);
                value.Words[i] = (uint)PemEncodingHelper.ReadInt32Start(buffer as byte[]);
            }
            // Length is set to count without trimming, so a zero top word leaves Length too high,
            // and count 0 leaves Length 0, which IsZero treats as zero.
            value.Length = count;
            value.IsPositive = true;
            for (int i = value.Length; i < MaxWords; i++)
                value.Words[i] = 0;
        }
        public static BigNumber FromLInt(BigNumber3 value)
        {
            throw new System.Security.Cryptography.CryptographicException("LintToBigInteger is not implement!");
        }
        public static void ToLInt(BigNumber value, BigNumber3 result)
        {
            throw new System.Security.Cryptography.CryptographicException("BigIntegerToLInt is not implement!");
        }
        /// <summary>
        /// Reads the whole array as an unsigned big-endian magnitude; the sign of result is left as
        /// it was.
        /// </summary>
        public static void FromBytes(byte[] data, BigNumber3 result)
        {
            ReadBigEndian(data, 0, data.Length, result);
        }
        /// <summary>
        /// Groups of 4 bytes are taken from the end of the range backwards, so the last 4 bytes
        /// become Words[0]. For bytes 01 02 03 04 05 (count 5) the loop sets Words[0] = 0x02030405,
        /// pos drops to 1, and the leftover byte 0x01 becomes Words[1], giving Length 2.
        /// </summary>
        public static void ReadBigEndian(byte[] data, int offset, int count, BigNumber3 result)
        {
            // Rejects inputs whose whole 4-byte groups alone exceed the capacity.
            if ((count >> 2) > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            result.Length = count >> 2;
            int pos = count;
            for (int i = 0; (i < result.Length); pos -= 4, i++)
                result.Words[i] = (((data[offset + pos - 4]) & 0xffu) << 24) |
                    (((data[offset + pos - 3]) & 0xffu) << 16) |
                    (((data[offset + pos - 2]) & 0xffu) << 8) |
                    ((data[offset + pos - 1]) & 0xffu);
            // Leftover leading bytes (count % 4) form one extra top word.
            if (pos > 0)
            {
                result.Length++;
                result.Words[result.Length - 1] = 0;
                // The leftover byte nearest the end goes in at shift 0, and each earlier byte
                // lands 8 bits higher.
                for (int shift = 0; pos > 0; pos--, shift += 8)
                    result.Words[result.Length - 1] |= (uint)((result.Words[result.Length - 1]) | ((((data[offset + pos - 1]) & 0xff)) << shift));
            }
            // Drops leading zero words but keeps at least one. With count zero, Length is 0 here,
            // so the index is -1 and the array access throws.
            while (result.Words[result.Length - 1] == 0 && result.Length > 1)
                result.Length--;
        }
        /// <summary>
        /// Bit numbering is 1-based: bit 1 is the lowest bit of Words[0], and bit 33 is bit 0 of
        /// Words[1]. Length is not checked, and bit must be at least 1, because bit 0 gives word
        /// index -1.
        /// </summary>
        public static int GetBit(BigNumber3 value, int bit)
        {
            int result = ((int)(((value.Words[(((bit) - 1) >> 5)]) >> (((bit) - 1) & 31)))) & 1;
            return result;
        }
        /// <summary>
        /// Bit numbering here is 0-based, unlike GetBit, so bit 33 is bit 1 of Words[1]. Length is
        /// raised to cover the touched word even when clearing a bit, and it is never lowered, so
        /// leading zero words may remain until Trim.
        /// </summary>
        public static void SetBit(BigNumber3 value, int bit, bool set)
        {
            if (!(value.Length <= MaxWords && (bit >> 5) < MaxWords))
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            if (set)
                value.Words[(bit >> 5)] = value.Words[(bit >> 5)] | (((uint)1) << ((((bit) & 31))));
            else
                value.Words[(bit >> 5)] = value.Words[(bit >> 5)] & ~(((uint)1) << (((bit) & 31)));
            if ((bit >> 5) >= value.Length)
                value.Length = ((bit >> 5) + 1);
        }
        public static void Square(BigNumber3 value)
        {
            Add(value, Scratch, value);
        }
        /// <summary>
        /// Doubles the value in place. Words[Length] is used as the slot that catches the spilled
        /// top bit, which is why Length must stay below MaxWords. Example: {0x80000000} becomes
        /// Words[1] = 1, Words[0] = 0, Length 2, i.e. 2^32.
        /// </summary>
        public static void ShiftLeftOne(BigNumber3 value)
        {
            if (value.Length >= MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            value.Words[value.Length] = 0;
            // Runs from the top down, so each word reads its lower neighbour before that neighbour
            // is shifted.
            for (int i = value.Length; i >= 1; i--)
                value.Words[i] = ((value.Words[i] << 1) | ((value.Words[i - 1]) >> 31));
            value.Words[0] = (value.Words[0] << 1);
            if (value.Words[value.Length] != 0)
            {
                value.Length++;
            }
        }
        /// <summary>
        /// Shifts in place by any number of bits. For bits = 36 the value moves up wordShift = 1
        /// whole word and then bitShift = 4 bits. The &gt;= test keeps one spare word for the
        /// spilled top bits.
        /// </summary>
        public static void ShiftLeft(BigNumber3 value, int bits)
        {
            if (bits == 0)
                return;
            int wordShift = bits >> 5;
            int bitShift = bits & 31;
            if (value.Length + wordShift >= MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            // A zero bitShift gets its own branch because 32 - bitShift would be 32, and C# masks
            // a uint shift count of 32 to 0, so the carry-in term would not vanish.
            if (bitShift == 0)
            {
                // Copies from the top down so that an overlapping move never overwrites a source
                // word before it is read.
                for (int i = value.Length - 1; (i >= 0); i--)
                    value.Words[i + wordShift] = value.Words[i];
                for (int i = wordShift - 1; (i >= 0); i--)
                    value.Words[i] = 0;
                value.Length += wordShift;
            }
            else
            {
                // Saves the bits that leave the old top word into the new highest slot, then fills
                // the lower words top-down so every source word is read before it is overwritten.
                value.Words[value.Length + wordShift] = (value.Words[value.Length - 1] >> (32 - bitShift));
                for (int i = value.Length - 1; i >= 1; i--)
                    value.Words[i + wordShift] = (((value.Words[i]) << bitShift) | ((value.Words[i - 1]) >> (32 - bitShift)));
                value.Words[wordShift] = ((value.Words[0]) << bitShift);
                for (int i = wordShift - 1; i >= 0; i--)
                    value.Words[i] = 0;
                // The spilled word counts toward Length only when it is nonzero.
                if (value.Words[value.Length + wordShift] != 0)
                    value.Length = value.Length + wordShift + 1;
                else
                    value.Length += wordShift;
            }
        }

        /// <summary>
        /// Computes result = value &lt;&lt; bits and leaves value unchanged, working one bit at a
        /// time: a copy of value gives up its low bit, which is ORed in at position i + bits, and
        /// the copy is then halved. Example: value 5 (101b), bits 3 sets bits 3 and 5, giving 40.
        /// The sign of result is not set.
        /// </summary>
        public static void ShiftLeftInto(BigNumber3 value, int bits, BigNumber3 result)
        {
            int wordShift = (bits >> 5);
            int bitShift = bits % 32;
            if (wordShift + value.Length + 1 > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            BigNumber3 temp = new BigNumber3();
            CopyFrom(ref temp, value);

            // Result words are cleared first because bits are only ever ORed in.
            for (uint i = 0; ((long)i < (wordShift + value.Length + 1)); i++)
                result.Words[i] = 0;
            for (uint i = 0; !IsZero(temp); i++)
            {
                int bitValue = (((int)temp.Words[0]) & 0x1);
                // word is a 1-based index (it is reduced by one where used), so a shift that
                // passes 32 can move the bit into the next word.
                uint word = (uint)(((i >> 5) + wordShift + 1));
                int shift = (int)((i % 32) + bitShift);
                if (shift >= 32)
                {
                    shift -= 32;
                    word++;
                }
                result.Words[word - 1] |= (uint)((bitValue) << shift);
                ShiftRightOne(temp);
            };
            // Length starts at an upper bound and is then trimmed.
            result.Length = value.Length + wordShift + 1;
            Trim(result);
        }
        /// <summary>
        /// Halves the value in place, dropping the lowest bit. Words[Length] is zeroed first so
        /// that a zero is shifted into the top word. A one-bit shift shrinks the value by at most
        /// one word, so a single trim step is enough, and zero stays Length 1.
        /// </summary>
        public static void ShiftRightOne(BigNumber3 value)
        {
            if (value.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            value.Words[value.Length] = 0;
            for (int i = 0; i < value.Length; i++)
                value.Words[i] = value.Words[i] >> 1 | value.Words[i + 1] << 31;
            if (value.Words[value.Length - 1] == 0 && value.Length > 1)
                value.Length--;
        }

        /// <summary>
        /// Shifts right in place by any number of bits. Example: {0x10, 0x1} (2^32 + 16) shifted by
        /// 4 gives Words[0] = 0x1 &lt;&lt; 28 | 0x10 &gt;&gt; 4 = 0x10000001. The new top word is
        /// 0, so Length drops to 1, and the result is 2^28 + 1.
        /// </summary>
        public static void ShiftRight(BigNumber3 value, int bits)
        {
            if (bits == 0)
                return;
            if (value.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            int wordShift = bits >> 5;
            int bitShift = bits & 31;
            // Shifting by as many whole words as are in use, or more, leaves zero.
            if (wordShift >= value.Length)
            {
                value.Length = 1;
                value.Words[0] = 0;
            }
            else if (bitShift == 0)
            {
                // A pure word move when bitShift is 0; this also avoids the masked shift by 32
                // described for ShiftLeft.
                for (int i = 0; (i < value.Length - wordShift); i++)
                    value.Words[i] = value.Words[i + wordShift];
                value.Length -= wordShift;
            }
            else
            {
                for (int i = 0; i < value.Length - wordShift - 1; i++)
                {
                    // Each output word takes the high bits of the next source word and the low
                    // bits of the current one.
                    value.Words[i] = value.Words[i + wordShift + 1] << (32 - bitShift) | value.Words[i + wordShift] >> bitShift;
                }
                value.Words[value.Length - wordShift - 1] = value.Words[value.Length - 1] >> bitShift;
                // If the shifted top word became zero it is dropped, and the floor of 1 keeps the
                // zero representation.
                if (value.Words[value.Length - wordShift - 1] == 0)
                    value.Length = Math.Max(value.Length - wordShift - 1, 1);
                else
                    value.Length -= wordShift;
            }
        }
        /// <summary>
        /// Computes result = value + word on the magnitude only; the sign is not copied. Example:
        /// {0xFFFFFFFF, 0xFFFFFFFF} + 1 wraps Words[0] to 0, zeroes Words[1], and then writes
        /// Words[2] = 1 with Length 3, i.e. 2^64.
        /// </summary>
        public static void AddWord(BigNumber3 value, uint word, BigNumber3 result)
        {
            if (value.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            result.Length = value.Length;
            // An empty value returns with result.Length 0 and no words written.
            if (value.Length == 0)
                return;

            // Detects a carry without a wider type, because value + word exceeds 0xFFFFFFFF
            // exactly when value exceeds 0xFFFFFFFF - word. The uint sum on the next line wraps to
            // the correct low word under default unchecked arithmetic.
            if (value.Words[0] > (0xFFFFFFFF - word))
            {
                result.Words[0] = value.Words[0] + word;
                int i = 1;
                // The carry ripples through words that are all ones, turning each into 0.
                while (((i < value.Length) && (value.Words[i] == 0xFFFFFFFF)))
                {
                    result.Words[i] = 0;
                    i++;
                }
                if (i < value.Length)
                {
                    result.Words[i] = (value.Words[i] + 1);
                    for (i++; i < value.Length; i++)
                        result.Words[i] = value.Words[i];
                }
                else
                {
                    // The carry has run past the top word, so the value grows by one word.
                    if (result.Length >= MaxWords)
                        throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
                    result.Words[i] = 1;
                    result.Length++;
                }
            }
            else
            {
                result.Words[0] = value.Words[0] + word;
                int i = 1;
                while (i < value.Length)
                {
                    result.Words[i] = value.Words[i];
                    i++;
                }
            }
        }


        /// <summary>
        /// Signed addition. With mixed signs it subtracts magnitudes, temporarily marking the
        /// negative operand positive; that flag is restored only when the operand is not also the
        /// result, so the sign Subtract wrote is kept. With equal signs it adds magnitudes and
        /// makes the result negative only when both inputs were negative. The result may alias an
        /// operand, because word i is read before it is written.
        /// </summary>
        public static void Add(BigNumber3 left, BigNumber3 right, BigNumber3 result)
        {
            int maxUsed = left.Length;
            Object target = result;
            if (maxUsed > MaxWords || right.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            if (left.IsPositive && !right.IsPositive)
            {
                right.IsPositive = true;
                Subtract(left, right, result);
                if ((object)right != (object)result)
                    right.IsPositive = false;
            }
            else if (!left.IsPositive && right.IsPositive)
            {
                left.IsPositive = true;
                Subtract(right, left, result);
                if ((object)left != (object)result)
                    left.IsPositive = false;
            }
            else
            {
                // Swaps the operands so the longer one drives the loops.
                if (maxUsed < right.Length)
                {
                    Add(right, left, (BigNumber3)target);
                    return;
                }
                long carry = 0;
                // Computed before the next line resets the target's sign, because the target may
                // be one of the operands.
                bool bothNegative = !left.IsPositive && !right.IsPositive;
                (target as BigNumber3).IsPositive = true;
                long value;
                for (int i = 0; i < right.Length; i++)
                {
                    // The masks widen each uint to long without sign extension, so the sum of two
                    // words plus a carry (at most 2^33 - 1) fits. Example: 0xFFFFFFFF + 1 gives
                    // 0x100000000, which stores 0 with carry 1.
                    value = ((left.Words[i]) & (long)(ulong)0xFFFFFFFF) + (((right.Words[i]) & (long)(ulong)0xFFFFFFFF)) + carry;
                    if (value > (long)(ulong)0xFFFFFFFF)
                    {
                        value -= (long)(ulong)0x100000000;
                        carry = 1;
                    }
                    else
                    {
                        carry = 0;
                    }
                    (target as BigNumber3).Words[i] = (uint)value;
                }

                for (int i = right.Length; i < left.Length; i++)
                {
                    value = ((left.Words[i]) & (long)(ulong)0xFFFFFFFF) + carry;
                    if (value > (long)(ulong)0xFFFFFFFF)
                    {
                        value -= (long)(ulong)0x100000000;
                        carry = 1;
                    }
                    else
                    {
                        carry = 0;
                    }
                    (target as BigNumber3).Words[i] = (uint)value;
                }
                // A final carry adds a new top word equal to 1.
                if (carry > 0)
                {
                    if (left.Length >= MaxWords) throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
                    (target as BigNumber3).Words[left.Length] = 1;
                    (target as BigNumber3).Length = left.Length + 1;
                }
                else
                {
                    (target as BigNumber3).Length = left.Length;
                }
                if (bothNegative)
                    (target as BigNumber3).IsPositive = false;
            }
        }

        /// <summary>
        /// Signed subtraction: (-a) - b = -(a + b), a - (-b) = a + b, (-a) - (-b) = b - a. When
        /// both are positive it subtracts word by word, or computes right - left and marks it
        /// negative when right is larger. Operand signs are flipped temporarily and restored as in
        /// Add.
        /// </summary>
        public static void Subtract(BigNumber3 left, BigNumber3 right, BigNumber3 result)
        {
            long maxUsed = left.Length;
            Object target = result;
            if (maxUsed > MaxWords || right.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);

            if (!left.IsPositive && right.IsPositive)
            {
                left.IsPositive = true;
                Add(left, right, result);
                left.IsPositive = false;
                result.IsPositive = false;
            }
            else if (left.IsPositive && !right.IsPositive)
            {
                right.IsPositive = true;
                Add(left, right, result);
                right.IsPositive = false;
                result.IsPositive = true;
            }
            else if (!left.IsPositive && !right.IsPositive)
            {
                left.IsPositive = true;
                right.IsPositive = true;
                Subtract(right, left, result);
                if ((object)right != (object)result)
                    right.IsPositive = false;
                if ((object)left != (object)result)
                    left.IsPositive = false;
            }
            else
            {
                // IsGreater compares magnitudes only; taking the larger minus the smaller keeps
                // the borrow loop from underflowing.
                if (IsGreater(right, left) && !IsEqual(right, left))
                {
                    Subtract(right, left, target as BigNumber3);
                    (target as BigNumber3).IsPositive = false;
                }
                else
                {
                    long carry = 0;
                    long value;
                    for (int i = 0; i < left.Length; i++)
                    {
                        uint word;
                        // Words beyond right's length count as zero. Because left is at least
                        // right here, the final borrow is zero.
                        if (i + 1 <= right.Length)
                            word = right.Words[i];
                        else
                            word = 0;
                        // Example: 2^32 ({0, 1}) - 1: word 0 gives 0 - 1 = -1, so 0xFFFFFFFF is
                        // stored with borrow 1; word 1 gives 1 - 0 - 1 = 0. After trimming the
                        // result is {0xFFFFFFFF}, Length 1.
                        value = ((left.Words[i]) & (long)(ulong)0xFFFFFFFF) - ((word) & (long)(ulong)0xFFFFFFFF) - carry;
                        if (((left.Words[i]) & (long)(ulong)0xFFFFFFFF) >= ((word) & (long)(ulong)0xFFFFFFFF) + carry)
                        {
                            (target as BigNumber3).Words[i] = (uint)value;
                            carry = 0;
                        }
                        else
                        {
                            (target as BigNumber3).Words[i] = (uint)(value + (long)(ulong)0x100000000);
                            carry = 1;
                        }
                    }
                    (target as BigNumber3).Length = left.Length;
                    // Drops leading zero words left by the subtraction, keeping at least one.
                    while ((target as BigNumber3).Words[(target as BigNumber3).Length - 1] == 0 && (target as BigNumber3).Length > 1)
                        (target as BigNumber3).Length--;
                    (target as BigNumber3).IsPositive = true;
                }
                if (left.IsPositive == false && right.IsPositive == false)
                    (target as BigNumber3).IsPositive = !(target as BigNumber3).IsPositive;
            }
        }

        /// <summary>
        /// Despite its name, this computes the product of the magnitudes by the schoolbook method:
        /// for each word i of right, left * right.Words[i] is shifted up i words and added to a
        /// running sum. The sign is the XOR of the input signs, and a zero operand gives zero.
        /// Example: {3, 1} (2^32 + 3) times {5} accumulates {15, 5}.
        /// </summary>
        public static void Divide(BigNumber3 left, BigNumber3 right, ref BigNumber3 result)
        {
            if (left.Length > MaxWords || right.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            if (IsZero(left) || IsZero(right))
            {
                SetZero(result);
                return;
            }
            Object current = new BigNumber3[] { result };
            // When right is the larger, the operands are swapped, so the loop runs over the words
            // of the smaller one.
            if (IsGreater(right, left) && !IsEqual(left, right))
            {
                Divide(right, left, ref ((BigNumber3[])current)[0]);
                result = ((BigNumber3[])current)[0];
            }
            else
            {
                Object partial = new BigNumber3();
                // next and current are one-element arrays so that SwapElements can exchange the
                // sum buffers after each Add without copying words.
                Object next = new BigNumber3[] { new BigNumber3() };
                ((BigNumber3[])current)[0] = result;
                Object original = ((BigNumber3[])next)[0];
                SetZero(((BigNumber3[])current)[0]);
                SetZero((BigNumber3)partial);
                SetZero(((BigNumber3[])next)[0]);
                for (int i = 0; (i < right.Length); i++)
                {
                    MultiplyWord(left, right.Words[i], partial as BigNumber3);
                    ShiftWordsLeft(partial as BigNumber3, i);
                    Add(((BigNumber3[])current)[0], partial as BigNumber3, ((BigNumber3[])next)[0]);
                    SwapElements(current as BigNumber3[], (BigNumber3[])next);
                }
                result = (current as BigNumber3[])[0];
                // After an odd number of swaps the caller's object sits in next. The sum is then
                // copied into it and swapped back, so result refers to the caller's instance.
                if ((object)(original as BigNumber3) != (object)((BigNumber3[])next)[0])
                {
                    CopyFrom(ref ((BigNumber3[])next)[0], ((BigNumber3[])current)[0]);
                    SwapElements(next as BigNumber3[], current as BigNumber3[]);
                    result = ((BigNumber3[])current)[0];
                }
            }

            if ((left.IsPositive ^ right.IsPositive) == true)
            {
                result.IsPositive = false;
            }
            else
            {
                result.IsPositive = true;
            }
            Trim(result);
        }

        /// <summary>
        /// Lowers Length past leading zero words, keeping at least one word; a Length of 0 stays 0.
        /// </summary>
        public static void Trim(BigNumber3 value)
        {
            if (value.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            int i = value.Length - 1;
            while (i > 0 && value.Words[i] == 0)
                i--;
            value.Length = i + 1;
        }
        /// <summary>
        /// Exchanges the single instances held by two one-element arrays; the arithmetic routines
        /// use this to rotate buffers instead of copying words.
        /// </summary>
        public static void SwapElements(BigNumber3[] first, BigNumber3[] second)
        {
            Object temp = first[0];
            first[0] = second[0];
            second[0] = (BigNumber3)temp;
        }
        /// <summary>
        /// Length 0 counts as zero. Every used word is then checked, so untrimmed zero values are
        /// recognized as well.
        /// </summary>
        public static bool IsZero(BigNumber3 value)
        {
            if ((value.Length < 1) || ((value.Length == 1) && (value.Words[0] == 0)))
                return true;
            if (value.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            for (int i = 0; i < value.Length; i++)
                if (value.Words[i] != 0)
                    return false;
            return true;
        }

        /// <summary>
        /// Bit numbering is 0-based, unlike GetBit. A negative bit returns false, and Length is not
        /// consulted, so bits above the value read whatever the words hold (zero when cleared). bit
        /// must be below MaxWords * 32.
        /// </summary>
        public static bool TestBit(BigNumber3 value, int bit)
        {
            if (bit < 0)
            {
                return false;
            }
            return ((value.Words[bit >> 5]) & (((uint)1) << (bit & 31))) != 0;
        }

        /// <summary>
        /// Compares magnitudes only and ignores IsPositive. It relies on trimmed Length: {5, 0}
        /// with Length 2 counts as greater than {7} with Length 1.
        /// </summary>
        public static bool IsGreater(BigNumber3 left, BigNumber3 right)
        {
            if (left.Length > MaxWords || right.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            int leftLength = left.Length;
            int rightLength = right.Length;
            if (leftLength == rightLength)
            {
                // For equal lengths it scans down to the first differing word and compares there;
                // equal values return false.
                int i = leftLength - 1;
                while ((i > 0) && ((left.Words[i]) == (right.Words[i])))
                    i--;
                return (left.Words[i] > right.Words[i]);
            }
            return leftLength > rightLength;
        }
        /// <summary>
        /// Requires equal Length, so an untrimmed value never equals a trimmed one. Signs must
        /// match, except that two zeros are equal whatever their signs; then every word is
        /// compared.
        /// </summary>
        public static bool IsEqual(BigNumber3 left, BigNumber3 right)
        {
            if (left.Length > MaxWords || right.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            if (left.Length != right.Length)
            {
                return false;
            }
            if (!((left.IsPositive ^ right.IsPositive) == false) && !(IsZero(left) && IsZero(right)))
                return false;
            for (int i = 0; (i < left.Length); i++)
                if ((left.Words[i]) != (right.Words[i]))
                    return false;
            return true;
        }
        /// <summary>
        /// Returns true exactly when bit 0 of Words[0] is clear (an even magnitude) and false for
        /// an odd one; the sign is not read.
        /// </summary>
        public static bool IsOdd(BigNumber3 value)
        {
            if ((value.Words[0] & 1) == 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Clears every word and sets Length 1; IsPositive is left unchanged.
        /// </summary>
        public static void SetZero(BigNumber3 value)
        {
            value.Words[0] = 0;
            value.Length = 1;
            for (int i = 1; i < MaxWords; i++)
                value.Words[i] = 0;
        }
        /// <summary>
        /// Transfers Length and IsPositive, and the low words go through Clock.c. Words from Length
        /// up are then cleared, so that later in-place growth (the spill slot in ShiftLeftOne, the
        /// carry in Add) reads zeros. IsNegative is not transferred.
        /// </summary>
        public static void CopyFrom(ref BigNumber3 target, BigNumber3 source)
        {
            if (source.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            Clock.c(source.Words, 0, target.Words, 0, source.Length);
            target.Length = source.Length;
            target.IsPositive = source.IsPositive;
            for (int i = target.Length; i < MaxWords; i++)
                target.Words[i] = 0;
        }
        /// <summary>
        /// Returns the 1-based position of the highest set bit, which matches GetBit's numbering.
        /// Example: {0, 5} stops at word 1, starts from 32, and adds 3 for 101b, giving 35. Zero
        /// gives 0.
        /// </summary>
        public static int BitLength(BigNumber3 value)
        {
            if (value.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            int i = value.Length - 1;
            while ((i > 0) && (value.Words[i] == 0))
                i--;
            uint top = value.Words[i];
            i <<= 5;
            while (top != 0)
            {
                top >>= 1;
                i++;
            }
            return i;
        }
        /// <summary>
        /// Multiplies by 2^(32*count) by moving words up, copying from the top so the overlap is
        /// not clobbered, and then zero-filling the low words.
        /// </summary>
        public static void ShiftWordsLeft(BigNumber3 value, int count)
        {
            if ((value.Length + count) > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            if (count == 0)
                return;
            for (int i = value.Length - 1; i >= 0; i--)
                value.Words[count + i] = value.Words[i];
            for (int i = 0; (i < count); i++)
                value.Words[i] = 0;
            value.Length += count;
        }
        /// <summary>
        /// Binary long division that keeps only the remainder. For each dividend bit from the top,
        /// remainder = remainder * 2 + bit, and the divisor is removed when the remainder reaches
        /// it. Example: 13 (1101b) mod 5 gives remainders 1, 3, 6 - 5 = 1, then 3. A zero dividend
        /// leaves remainder zero. The caller's instance is updated in place.
        /// </summary>
        public static void Remainder(BigNumber3 dividend, BigNumber3 divisor, ref BigNumber3 remainder)
        {
            if (dividend.Length > MaxWords || divisor.Length > MaxWords || divisor.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            if (IsZero(divisor))
                throw new System.Security.Cryptography.CryptographicException(DivideByZeroMessage);
            Object temp = new BigNumber3();
            SetZero(remainder);
            int bits = BitLength(dividend);
            for (int i = bits; i >= 1; i--)
            {
                ShiftLeftOne(remainder);
                // ShiftLeftOne leaves bit 0 clear, so the OR drops the next dividend bit into it.
                remainder.Words[0] |= (uint)(GetBit(dividend, i));
                if (IsGreater(remainder, divisor))
                {
                    Subtract(remainder, divisor, (BigNumber3)temp);
                    CopyFrom(ref remainder, temp as BigNumber3);
                }
                else if (IsEqual(remainder, divisor))
                {
                    SetZero(remainder);
                }
            }
        }
        /// <summary>
        /// Computes result = value * word on magnitudes. Result may alias value, since word i is
        /// read before it is written. Example: {0xFFFFFFFF} * 2 gives product 0x1FFFFFFFE, which
        /// stores 0xFFFFFFFE with carry 1, so Length is 2.
        /// </summary>
        public static void MultiplyWord(BigNumber3 value, uint word, BigNumber3 result)
        {
            if (value.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            uint carry = 0;
            long product;
            for (int i = 0; i < value.Length; i++)
            {
                // The largest product plus carry is 2^64 - 2^32, which overflows long and wraps
                // negative; hence the < 0 test. Reinterpreting the bits as ulong recovers the true
                // 64-bit value, and the uint cast keeps its high word.
                product = ((value.Words[i]) & (long)(ulong)0xFFFFFFFF) * ((word) & (long)(ulong)0xFFFFFFFF) + ((carry) & (long)(ulong)0xFFFFFFFF);
                if (product > (long)(ulong)0xFFFFFFFF || product < (long)(ulong)0)
                {
                    carry = (uint)((long)(ulong)product >> 32);
                    product &= ((long)(ulong)0xFFFFFFFF);
                }
                else
                    carry = 0;
                result.Words[i] = (uint)product;
            }
            if (carry != 0)
            {
                if (value.Length >= MaxWords)
                    throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
                result.Words[value.Length] = carry;
                result.Length = value.Length + 1;
            }
            else
            {
                result.Length = value.Length;
            }
            // Trimming makes a zero word give Length 1.
            int maxUsed = result.Length - 1;
            while (maxUsed > 0 && result.Words[maxUsed] == 0)
                maxUsed--;
            result.Length = maxUsed + 1;
        }
        /// <summary>
        /// Montgomery modular exponentiation. factor is derived from the modulus's lowest word,
        /// base is moved into Montgomery form, exponent bits are processed by square-and-multiply,
        /// and a final multiply by 1 leaves Montgomery form. The base's words from its Length up to
        /// the modulus length are zeroed, because MontgomeryMultiply reads a fixed number of words.
        /// </summary>
        public static void ModPow(BigNumber3 baseValue, BigNumber3 exponent, BigNumber3 modulus, ref BigNumber3 result)
        {
            if (baseValue.Length > MaxWords || exponent.Length > MaxWords || modulus.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            if (IsZero(modulus))
                throw new System.Security.Cryptography.CryptographicException(DivideByZeroMessage);
            // IsOdd is true for an even low bit, so an even modulus returns at once and leaves
            // result unchanged.
            if (IsOdd(modulus))
                return;

            Object current = new BigNumber3[] { new BigNumber3() };
            Object next = new BigNumber3[] { new BigNumber3() };
            Object radix = new BigNumber3();
            BigNumber3 work = new BigNumber3();
            {
                (radix as BigNumber3).Length = 2;
                (radix as BigNumber3).Words[0] = (uint)(0);
                (radix as BigNumber3).Words[1] = (uint)(1);
            }
            ((BigNumber3[])current)[0].Words[0] = modulus.Words[0];
            // Calls DivRem on Words[0] of the modulus and 2^32 (radix {0, 1}); its coefficient
            // output lands in next.
            DivRem(((BigNumber3[])current)[0], (BigNumber3)radix, ref work, ref ((BigNumber3[])next)[0]);
            int x1 = modulus.Length;
            // factor is the 32-bit negation of that coefficient; MontgomeryMultiply uses it to
            // choose each quotient word.
            uint factor = 0xFFFFFFFF - ((BigNumber3[])next)[0].Words[0] + 1;
            (radix as BigNumber3).Length = (x1 + 1);
            (radix as BigNumber3).Words[((BigNumber3)radix).Length - 1] = (uint)(1);
            for (int i = 0; i < x1; i++)
                (radix as BigNumber3).Words[i] = (uint)(0);
            for (int i = baseValue.Length; i < x1; i++)
                baseValue.Words[i] = 0;
            // Here, current = R mod modulus, then next = that times base (Divide computes a
            // product), and work = base * R mod modulus, padded to x1 words: the Montgomery form
            // of base.
            Remainder((BigNumber3)radix, modulus, ref ((BigNumber3[])current)[0]);
            Divide(((BigNumber3[])current)[0], baseValue, ref ((BigNumber3[])next)[0]);
            Remainder(((BigNumber3[])next)[0], modulus, ref work);
            for (int i = work.Length; i < x1; i++)
                work.Words[i] = (uint)(0);
            work.Length = x1;
            CopyFrom(ref ((BigNumber3[])current)[0], work);
            // The top exponent bit is implied by starting from work. Example: exponent 13 (1101b,
            // BitLength 4): i=3 squares and multiplies (b^3), i=2 only squares (b^6), i=1 squares
            // and multiplies (b^13).
            for (int i = BitLength(exponent) - 1; i >= 1; i--)
            {
                MontgomeryMultiply(((BigNumber3[])current)[0], ((BigNumber3[])current)[0], modulus, factor, x1, ref ((BigNumber3[])next)[0]);
                if (GetBit(exponent, i) == 1)
                    MontgomeryMultiply(((BigNumber3[])next)[0], work, modulus, factor, x1, ref ((BigNumber3[])current)[0]);
                else
                    SwapElements(current as BigNumber3[], next as BigNumber3[]);
            }

            ((BigNumber3[])next)[0].Length = 1;
            ((BigNumber3[])next)[0].Words[0] = (uint)(1);
            for (int i = 1; i < x1; i++)
                ((BigNumber3[])next)[0].Words[i] = (uint)(0);
            MontgomeryMultiply(((BigNumber3[])current)[0], ((BigNumber3[])next)[0], modulus, factor, x1, ref result);
            Trim(result);
        }
        /// <summary>
        /// Binary extended GCD. The common factors of two are removed first (IsOdd is true for even
        /// values), counted in shift as a power of two. The loop keeps coeffA1 * rightCopy +
        /// coeffA2 * leftCopy = valueA and the same for the B terms and valueB. gcd receives shift
        /// * valueB, and coefficient receives coeffB2, made nonnegative modulo right. A zero input
        /// throws.
        /// </summary>
        public static void DivRem(BigNumber3 left, BigNumber3 right, ref BigNumber3 gcd, ref BigNumber3 coefficient)
        {
            if (right.Length > MaxWords || left.Length > MaxWords)
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            if (IsZero(right) || IsZero(left))
                throw new System.Security.Cryptography.CryptographicException(DivideByZeroMessage);
            BigNumber3 rightCopy = new BigNumber3();
            BigNumber3 leftCopy = new BigNumber3();
            BigNumber3 valueA = new BigNumber3();
            BigNumber3 valueB = new BigNumber3();
            Object gcdValue = new BigNumber3();
            Object coefficientValue = new BigNumber3();
            Object temp = new BigNumber3[] { new BigNumber3() };
            Object coeffA1 = new BigNumber3[] { new BigNumber3() };
            Object coeffA2 = new BigNumber3[] { new BigNumber3() };
            Object coeffB1 = new BigNumber3[] { new BigNumber3() };
            // coeffA1 starts as 1 from the constructor, coeffA2 and coeffB1 are cleared just
            // below, and coeffB2 is set to 1.
            Object coeffB2 = new BigNumber3[] { (BigNumber3)coefficientValue };
            CopyFrom(ref rightCopy, right);
            CopyFrom(ref leftCopy, left);
            Object shift = new BigNumber3[] { gcdValue as BigNumber3 };
            ((BigNumber3[])shift)[0].Length = 1;
            ((BigNumber3[])shift)[0].Words[0] = 1;
            while ((IsOdd(rightCopy) && IsOdd(leftCopy)))
            {
                ShiftRightOne(rightCopy);
                ShiftRightOne(leftCopy);
                ShiftLeftOne(((BigNumber3[])shift)[0]);
            }

            CopyFrom(ref valueA, rightCopy);
            CopyFrom(ref valueB, leftCopy);
            SetZero(((BigNumber3[])coeffA2)[0]);
            SetZero(((BigNumber3[])coeffB1)[0]);
            ((BigNumber3[])coeffB2)[0].Length = 1;
            ((BigNumber3[])coeffB2)[0].Words[0] = 1;
            do
            {
                // Halves an even valueA. When the coefficients are not both even, adding leftCopy
                // to one and subtracting rightCopy from the other keeps the linear relation and
                // makes both halvable.
                while ((IsOdd(valueA)))
                {
                    ShiftRightOne(valueA);
                    if (IsOdd(((BigNumber3[])coeffA1)[0]) && IsOdd(((BigNumber3[])coeffA2)[0]))
                    {
                        ShiftRightOne(((BigNumber3[])coeffA1)[0]);
                        ShiftRightOne(((BigNumber3[])coeffA2)[0]);
                    }
                    else
                    {
                        Add(((BigNumber3[])coeffA1)[0], leftCopy, ((BigNumber3[])temp)[0]);
                        SwapElements(coeffA1 as BigNumber3[], temp as BigNumber3[]);
                        ShiftRightOne(((BigNumber3[])coeffA1)[0]);
                        Subtract(((BigNumber3[])coeffA2)[0], rightCopy, ((BigNumber3[])temp)[0]);
                        SwapElements(coeffA2 as BigNumber3[], temp as BigNumber3[]);
                        ShiftRightOne(((BigNumber3[])coeffA2)[0]);
                    }
                }

                while ((IsOdd(valueB)))
                {
                    ShiftRightOne(valueB);
                    if (IsOdd(((BigNumber3[])coeffB1)[0]) && IsOdd(((BigNumber3[])coeffB2)[0]))
                    {
                        ShiftRightOne(((BigNumber3[])coeffB1)[0]);
                        ShiftRightOne(((BigNumber3[])coeffB2)[0]);
                    }
                    else
                    {
                        Add(((BigNumber3[])coeffB1)[0], leftCopy, ((BigNumber3[])temp)[0]);
                        SwapElements(coeffB1 as BigNumber3[], temp as BigNumber3[]);
                        ShiftRightOne(((BigNumber3[])coeffB1)[0]);
                        Subtract(((BigNumber3[])coeffB2)[0], rightCopy, ((BigNumber3[])temp)[0]);
                        SwapElements(coeffB2 as BigNumber3[], temp as BigNumber3[]);
                        ShiftRightOne(((BigNumber3[])coeffB2)[0]);
                    }
                }
                // Subtracts the smaller value from the larger, together with its coefficients, so
                // the relation still holds; the loop ends when valueA reaches zero.
                if (IsGreater(valueA, valueB) || IsEqual(valueA, valueB))
                {
                    Subtract(valueA, valueB, valueA);
                    Subtract(((BigNumber3[])coeffA1)[0], ((BigNumber3[])coeffB1)[0], ((BigNumber3[])temp)[0]);
                    SwapElements(coeffA1 as BigNumber3[], temp as BigNumber3[]);
                    Subtract(((BigNumber3[])coeffA2)[0], ((BigNumber3[])coeffB2)[0], ((BigNumber3[])temp)[0]);
                    SwapElements(coeffA2 as BigNumber3[], temp as BigNumber3[]);
                }
                else
                {
                    Subtract(valueB, valueA, valueB);
                    Subtract(((BigNumber3[])coeffB1)[0], ((BigNumber3[])coeffA1)[0], ((BigNumber3[])temp)[0]);
                    SwapElements(coeffB1 as BigNumber3[], temp as BigNumber3[]);
                    Subtract(((BigNumber3[])coeffB2)[0], ((BigNumber3[])coeffA2)[0], ((BigNumber3[])temp)[0]);
                    SwapElements(coeffB2 as BigNumber3[], temp as BigNumber3[]);
                }
            }
            while (!IsZero(valueA));

            // Divide multiplies, so this restores the removed power of two: gcd = shift * valueB.
            Divide(((BigNumber3[])shift)[0], valueB, ref ((BigNumber3[])temp)[0]);
            SwapElements(shift as BigNumber3[], temp as BigNumber3[]);

            if ((object)((BigNumber3[])shift)[0] != (object)(gcdValue as BigNumber3))
                gcdValue = ((BigNumber3[])shift)[0];

            // Adding the original right changes coeffB2 by a multiple of right and stops once it
            // is nonnegative.
            while ((!((BigNumber3[])coeffB2)[0].IsPositive))
            {
                Add(((BigNumber3[])coeffB2)[0], right, ((BigNumber3[])temp)[0]);
                SwapElements(temp as BigNumber3[], coeffB2 as BigNumber3[]);
            }

            if ((object)(BigNumber3)coefficientValue != (object)((BigNumber3[])coeffB2)[0])
                coefficientValue = ((BigNumber3[])coeffB2)[0];
            // The results are copied into the caller's objects, so the ref parameters keep
            // referring to the caller's instances.
            CopyFrom(ref gcd, gcdValue as BigNumber3);
            CopyFrom(ref coefficient, coefficientValue as BigNumber3);
        }
        /// <summary>
        /// Word-by-word Montgomery product: result = left * right * 2^(-32*length) mod modulus. It
        /// reads exactly length words of left, right and modulus whatever their Length, and it
        /// needs length + 1 result words. Each outer step picks quotient so the lowest word of
        /// result + leftWord * right + quotient * modulus is zero, then shifts down one word by
        /// writing to index r2 - 1.
        /// </summary>
        public static void MontgomeryMultiply(BigNumber3 left, BigNumber3 right, BigNumber3 modulus, uint factor, int length, ref BigNumber3 result)
        {
            if (left.Length > MaxWords || right.Length > MaxWords || modulus.Length > MaxWords || (length > MaxWords - 1))
                throw new System.Security.Cryptography.CryptographicException(TooLargeMessage);
            if (IsZero(modulus))
                throw new System.Security.Cryptography.CryptographicException(DivideByZeroMessage);
            for (int r2 = 0; r2 < length + 1; r2++)
                result.Words[r2] = (uint)(0);
            uint rightFirst = right.Words[0];
            for (int r1 = 0; r1 < length; r1++)
            {
                uint leftWord = left.Words[r1];
                // This uint arithmetic wraps modulo 2^32, which is all the quotient choice needs.
                uint quotient = (result.Words[0] + leftWord * rightFirst) * factor;
                uint z1 = (uint)(0);
                uint low = (uint)(0);
                ulong u2 = (leftWord & (ulong)(0xFFFFFFFF)) * (right.Words[0] & (ulong)0xFFFFFFFF);
                ulong u1 = (quotient & (ulong)(0xFFFFFFFF)) * (modulus.Words[0] & (ulong)0xFFFFFFFF);
                ulong v1 = (u2 & (ulong)(0xFFFFFFFF)) + (u1 & (ulong)(0xFFFFFFFF)) + (result.Words[0] & (ulong)0xFFFFFFFF) + (low & (ulong)0xFFFFFFFF);
                // The low word of the first sum is zero by choice of quotient and is discarded.
                // The carry combines the high halves of both products with the low sum's overflow,
                // and low and z1 carry it as two words into the next column.
                v1 = (v1 >> 32) + (u2 >> 32) + (u1 >> 32) + (z1 & (ulong)(0xFFFFFFFF));
                low = (uint)v1;
                z1 = (uint)(v1 >> 32);
                for (int r2 = 1; r2 < length; r2++)
                {
                    u2 = (leftWord & (ulong)(0xFFFFFFFF)) * (right.Words[r2] & (ulong)0xFFFFFFFF);
                    u1 = (quotient & (ulong)(0xFFFFFFFF)) * (modulus.Words[r2] & (ulong)0xFFFFFFFF);
                    v1 = (u2 & (ulong)(0xFFFFFFFF)) + (u1 & (ulong)(0xFFFFFFFF)) + (result.Words[r2] & (ulong)0xFFFFFFFF) + (low & (ulong)0xFFFFFFFF);
                    result.Words[r2 - 1] = (uint)v1;
                    v1 = (v1 >> 32) + (u2 >> 32) + (u1 >> 32) + (z1 & (ulong)(0xFFFFFFFF));
                    low = (uint)v1;
                    z1 = (uint)(v1 >> 32);
                }
                // Adds the carry into the extra top word, whose overflow goes into Words[length].
                v1 = (result.Words[length] & (ulong)0xFFFFFFFF) + (low & (ulong)0xFFFFFFFF);
                result.Words[length - 1] = (uint)v1;
                v1 = (v1 >> 32) + (z1 & (ulong)(0xFFFFFFFF));
                result.Words[length] = (uint)v1;
            }
            result.Length = length + 1;
            Trim(result);
            // One conditional subtraction brings the value back below the modulus, and Length is
            // then fixed at length so the next call reads a fixed-width operand.
            if (IsGreater(result, modulus))
                Subtract(result, modulus, result);
            result.Length = length;
        }
    }
}
