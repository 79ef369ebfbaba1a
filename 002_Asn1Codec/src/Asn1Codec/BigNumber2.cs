/*
 * Signed arbitrary-precision integers are stored as a sign flag plus a little-endian array of
 * 32-bit words, and every operation is a static method that writes into a caller-supplied
 * destination. Add and Subtract work on sign and magnitude, and they flip the IsPositive flags of
 * their operands during the call and restore them afterwards. MontgomeryModularPower sits on top
 * of the rest. It gets its per-word factor from BinaryExtendedGcd, reduces with ModularPower,
 * multiplies with ModularDivide and steps with MontgomeryMultiply. Most methods check Length
 * against MaxWords and throw CryptographicException with NumberTooLargeMessage when it is
 * exceeded.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
  internal sealed class BigNumber2
  {
    /// <summary>
    /// Capacity of every Words array, set when each instance is constructed: 768 words, which is
    /// 24576 bits.
    /// </summary>
    public static short MaxWords = 768;
    /// <summary>
    /// Count of low-order words that form the value. Zero is represented by Length 1 with Words[0]
    /// equal to 0.
    /// </summary>
    public int Length;
    /// <summary>
    /// Words[0] is the least significant word. Words at and above Length are not always cleared, so
    /// methods read only up to Length unless they zero the extra word first.
    /// </summary>
    public uint[] Words;
    /// <summary>
    /// Sign of the magnitude held in Words. A zero may carry either sign, and IsEqualTo treats the
    /// two zeros as equal.
    /// </summary>
    public bool IsPositive;
    /// <summary>
    /// Only the constructor and SetToOne write this flag, and no method here reads it.
    /// </summary>
    public bool IsCached;
    public static string NumberTooLargeMessage = "Number too large";
    public static string DivideByZeroMessage = "Division by zero";

    /// <summary>
    /// A new instance holds positive one in a full-capacity array.
    /// </summary>
    public BigNumber2()
    {
      this.Words = new uint[(int) BigNumber2.MaxWords];
      this.Words[0] = 1U;
      this.Length = 1;
      this.IsPositive = true;
      this.IsCached = false;
    }

    /// <summary>
    /// Shared instance holding one, which Increment uses as its addend. Every caller sees any
    /// change made to it.
    /// </summary>
    public static BigNumber2 Accumulator = new BigNumber2();

    public void Reset() => BigNumber2.SetToOne(this);

    /// <summary>
    /// Clears every word up to MaxWords, not just up to Length, so stale high words cannot feed
    /// later operations that read past Length.
    /// </summary>
    public static void SetToOne(BigNumber2 number)
    {
      number.Length = 1;
      number.Words[0] = 1U;
      for (int index = 1; index < (int) BigNumber2.MaxWords; ++index)
        number.Words[index] = 0U;
      number.IsPositive = true;
      number.IsCached = false;
    }

    /// <summary>
    /// Fills the low wordCount words with one 4-byte random draw each and zeroes the rest. The top
    /// word can come out zero, because Length is set to wordCount without trimming.
    /// </summary>
    public static void RandomizeWords(BigNumber2 number, int wordCount)
    {
      if (wordCount >= (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      object generator = CryptoHelper.CreateRandomNumberGenerator("RNG");
      byte[] buffer = new byte[4];
      for (int index = 0; index < wordCount; ++index)
      {
        CryptoHelper.FillRandomBytesWith((RandomNumberGenerator) generator, buffer);
        number.Words[index] = (uint) BufferHelper.P(buffer, 0, 4);
      }
      number.Length = wordCount;
      number.IsPositive = true;
      for (int index = number.Length; index < (int) BigNumber2.MaxWords; ++index)
        number.Words[index] = 0U;
    }

    public static BigNumber ToBigInteger(BigNumber2 number)
    {
      throw new CryptographicException("LintToBigInteger is not implement!");
    }

    public static void FromBigInteger(BigNumber value, BigNumber2 target)
    {
      throw new CryptographicException("BigIntegerToLInt is not implement!");
    }

    /// <summary>
    /// Reads the whole array as one big-endian number.
    /// </summary>
    public static void FromBytes(byte[] data, BigNumber2 target) => BigNumber2.ReadBytes(data, 0, data.Length, target);

    /// <summary>
    /// Converts big-endian bytes into little-endian words, taking 4 bytes at a time from the end of
    /// the range. Leftover leading bytes form the top word, and the sign of target is left
    /// unchanged. Example: bytes 01 02 03 04 05 give Words[0] = 0x02030405, then one byte remains,
    /// which becomes Words[1] = 0x01, so Length is 2.
    /// </summary>
    public static void ReadBytes(byte[] data, int offset, int count, BigNumber2 target)
    {
      if (count >> 2 > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      target.Length = count >> 2;
      int remaining = count;
      for (int index = 0; index < target.Length; ++index)
      {
        // The byte at offset + remaining - 4 becomes the most significant byte of this word.
        target.Words[index] = (uint) ((data[offset + remaining - 4] & (int) byte.MaxValue) << 24 | (data[offset + remaining - 3] & (int) byte.MaxValue) << 16 | (data[offset + remaining - 2] & (int) byte.MaxValue) << 8 | data[offset + remaining - 1] & (int) byte.MaxValue);
        remaining -= 4;
      }
      if (remaining > 0)
      {
        ++target.Length;
        target.Words[target.Length - 1] = 0U;
        int shift = 0;
        while (remaining > 0)
        {
          // Walks toward the start of the range, and each step raises the shift by 8, so earlier
          // bytes land higher in the word.
          target.Words[target.Length - 1] |= (uint) ((data[offset + remaining - 1] & (int) byte.MaxValue) << shift);
          --remaining;
          shift += 8;
        }
      }
      // Drops zero top words, for example from leading zero bytes, but keeps at least one word.
      while (target.Words[target.Length - 1] == 0U && target.Length > 1)
        --target.Length;
    }

    /// <summary>
    /// Bit positions here are 1-based, so position 1 is the least significant bit. Example:
    /// position 33 reads word 1, bit 0. TestBit and SetBit use 0-based positions instead.
    /// </summary>
    public static int GetBit(BigNumber2 number, int position) => (int) (number.Words[position - 1 >> 5] >> (position - 1 & 31)) & 1;

    /// <summary>
    /// Uses a 0-based position. Clearing a bit never shortens Length, so a cleared top bit can
    /// leave a zero top word.
    /// </summary>
    public static void SetBit(BigNumber2 number, int position, bool value)
    {
      if (number.Length > (int) BigNumber2.MaxWords || position >> 5 >= (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (value)
        number.Words[position >> 5] |= 1U << (position & 31);
      else
        number.Words[position >> 5] &= ~(1U << (position & 31));
      // Length grows only when the written word lies past the current top. Any words skipped
      // between the old and new top are assumed to be zero already.
      if (position >> 5 < number.Length)
        return;
      number.Length = (position >> 5) + 1;
    }

    /// <summary>
    /// Adds the shared Accumulator in place. Add writes each result word after reading both inputs
    /// at that index, so number can also be the result.
    /// </summary>
    public static void Increment(BigNumber2 number) => BigNumber2.Add(number, BigNumber2.Accumulator, number);

    /// <summary>
    /// Doubles the value in place. The loop runs from the top down, so each word reads its lower
    /// neighbour before that neighbour is shifted.
    /// </summary>
    public static void ShiftLeftOne(BigNumber2 number)
    {
      if (number.Length >= (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      // Cleared so that it can receive the bit carried out of the old top word.
      number.Words[number.Length] = 0U;
      for (int index = number.Length; index >= 1; --index)
        number.Words[index] = number.Words[index] << 1 | number.Words[index - 1] >> 31;
      number.Words[0] <<= 1;
      // Length grows only if a set bit actually moved into the new word.
      if (number.Words[number.Length] == 0U)
        return;
      ++number.Length;
    }

    /// <summary>
    /// Multiplies by 2^bits in place. Example: bits = 40 gives wordShift 1 and bitShift 8.
    /// </summary>
    public static void ShiftLeftBits(BigNumber2 number, int bits)
    {
      if (bits == 0)
        return;
      int wordShift = bits >> 5;
      int bitShift = bits & 31;
      if (number.Length + wordShift >= (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (bitShift == 0)
      {
        // Destinations lie above their sources, so copying downward never overwrites a word that
        // has not been moved yet.
        for (int index = number.Length - 1; index >= 0; --index)
          number.Words[index + wordShift] = number.Words[index];
        for (int index = wordShift - 1; index >= 0; --index)
          number.Words[index] = 0U;
        number.Length += wordShift;
      }
      else
      {
        // The bits spilled from the old top word are stored first, one word above the shifted top.
        number.Words[number.Length + wordShift] = number.Words[number.Length - 1] >> 32 - bitShift;
        for (int index = number.Length - 1; index >= 1; --index)
          number.Words[index + wordShift] = number.Words[index] << bitShift | number.Words[index - 1] >> 32 - bitShift;
        number.Words[wordShift] = number.Words[0] << bitShift;
        for (int index = wordShift - 1; index >= 0; --index)
          number.Words[index] = 0U;
        // Length rises by wordShift, plus one more if the spill word is nonzero.
        if (number.Words[number.Length + wordShift] != 0U)
          number.Length = number.Length + wordShift + 1;
        else
          number.Length += wordShift;
      }
    }

    /// <summary>
    /// Writes number × 2^bits into result one bit at a time, working on a copy so number is left
    /// unchanged. The sign of result is not set. Example: bits = 33 places bit 0 of number at
    /// wordIndex 2 - 1 = 1, bit 1, which is overall bit 33.
    /// </summary>
    public static void ShiftAndReduce(BigNumber2 number, int bits, BigNumber2 result)
    {
      int wordShift = bits >> 5;
      int bitShift = bits % 32;
      if (wordShift + number.Length + 1 > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      BigNumber2 copy = new BigNumber2();
      BigNumber2.CopyFrom(ref copy, number);
      // Clears only the words the shifted value can occupy.
      for (uint index = 0; (long) index < (long) (wordShift + number.Length + 1); ++index)
        result.Words[index] = 0U;
      for (uint index = 0; !BigNumber2.IsZero(copy); ++index)
      {
        int bit = (int) copy.Words[0] & 1;
        uint wordIndex = (uint) ((index >> 5) + wordShift + 1L);
        int bitIndex = (int) (index % 32U) + bitShift;
        // An in-word offset pushed past 31 by bitShift moves into the next word.
        if (bitIndex >= 32)
        {
          bitIndex -= 32;
          ++wordIndex;
        }
        result.Words[wordIndex - 1U] |= (uint) (bit << bitIndex);
        BigNumber2.ShiftRightOne(copy);
      }
      // Length starts at the largest possible size and is then trimmed to the real top word.
      result.Length = number.Length + wordShift + 1;
      BigNumber2.TrimLeadingZeros(result);
    }

    /// <summary>
    /// Halves the value in place, truncating. Words[Length] is zeroed so the top word takes in a
    /// zero from above.
    /// </summary>
    public static void ShiftRightOne(BigNumber2 number)
    {
      if (number.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      number.Words[number.Length] = 0U;
      for (int index = 0; index < number.Length; ++index)
        number.Words[index] = number.Words[index] >> 1 | number.Words[index + 1] << 31;
      // Drops the top word when it became zero, keeping at least one word.
      if (number.Words[number.Length - 1] != 0U || number.Length <= 1)
        return;
      --number.Length;
    }

    /// <summary>
    /// Divides by 2^bits in place. When the shift is at least Length words, the value becomes
    /// zero.
    /// </summary>
    public static void ShiftRightBits(BigNumber2 number, int bits)
    {
      if (bits == 0)
        return;
      if (number.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      int wordShift = bits >> 5;
      int bitShift = bits & 31;
      if (wordShift >= number.Length)
      {
        number.Length = 1;
        number.Words[0] = 0U;
      }
      else if (bitShift == 0)
      {
        // Ascending order is needed because each destination is below its source.
        for (int index = 0; index < number.Length - wordShift; ++index)
          number.Words[index] = number.Words[index + wordShift];
        number.Length = number.Length - wordShift;
      }
      else
      {
        // Each output word joins the low bits of the next source word with the high bits of the
        // current one. Example: bits = 36 gives Words[0] = Words[2] << 28 | Words[1] >> 4.
        for (int index = 0; index < number.Length - wordShift - 1; ++index)
          number.Words[index] = number.Words[index + wordShift + 1] << 32 - bitShift | number.Words[index + wordShift] >> bitShift;
        // The new top word gets only the remaining high bits of the old top word. Words past the
        // new Length are not cleared.
        number.Words[number.Length - wordShift - 1] = number.Words[number.Length - 1] >> bitShift;
        // If the new top word is zero, Length shrinks by one more, but never below 1.
        if (number.Words[number.Length - wordShift - 1] == 0U)
          number.Length = Math.Max(number.Length - wordShift - 1, 1);
        else
          number.Length -= wordShift;
      }
    }

    /// <summary>
    /// Writes number plus a single word into result, carrying through the higher words. The sign of
    /// result is not set. Example: [0xFFFFFFFF, 0xFFFFFFFF] + 1 wraps word 0 to 0, zeroes word 1 in
    /// the loop, then writes 1 into word 2 and sets Length to 3.
    /// </summary>
    public static void AddWord(BigNumber2 number, uint value, BigNumber2 result)
    {
      if (number.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      result.Length = number.Length;
      if (number.Length == 0)
        return;
      // This test is true exactly when Words[0] + value exceeds 32 bits, meaning a carry must
      // propagate.
      if (number.Words[0] > uint.MaxValue - value)
      {
        // Unchecked uint addition wraps, which leaves the low 32 bits of the sum.
        result.Words[0] = number.Words[0] + value;
        int index = 1;
        while (index < number.Length && number.Words[index] == uint.MaxValue)
          result.Words[index++] = 0U;
        if (index < number.Length)
        {
          result.Words[index] = number.Words[index] + 1U;
          ++index;
          for (; index < number.Length; ++index)
            result.Words[index] = number.Words[index];
        }
        else
        {
          if (result.Length >= (int) BigNumber2.MaxWords)
            throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
          result.Words[index] = 1U;
          ++result.Length;
        }
      }
      else
      {
        result.Words[0] = number.Words[0] + value;
        for (int index = 1; index < number.Length; ++index)
          result.Words[index] = number.Words[index];
      }
    }

    /// <summary>
    /// Signed addition. With mixed signs it delegates to Subtract after making the negative operand
    /// positive for the call. With equal signs it adds the magnitudes and marks the result negative
    /// only if both operands were negative.
    /// </summary>
    public static void Add(BigNumber2 left, BigNumber2 right, BigNumber2 result)
    {
      if (left.Length > (int) BigNumber2.MaxWords || right.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (left.IsPositive && !right.IsPositive)
      {
        right.IsPositive = true;
        BigNumber2.Subtract(left, right, result);
        // When right is also the result, Subtract has already set its sign, and restoring it here
        // would overwrite that sign.
        if (right == result)
          return;
        right.IsPositive = false;
      }
      else if (!left.IsPositive && right.IsPositive)
      {
        left.IsPositive = true;
        BigNumber2.Subtract(right, left, result);
        // Same reasoning as above, for when left is the result.
        if (left == result)
          return;
        left.IsPositive = false;
      }
      else if (left.Length < right.Length)
        BigNumber2.Add(right, left, result);
      else
      {
        int carry = 0;
        bool bothNegative = !left.IsPositive && !right.IsPositive;
        result.IsPositive = true;
        for (int index = 0; index < right.Length; ++index)
        {
          // The sum is taken in a long so the carry out of 32 bits is visible. At most
          // 2·(2^32−1)+1 fits easily.
          long sum = (long) left.Words[index] + (long) right.Words[index] + (long) carry;
          if (sum > (long) uint.MaxValue)
          {
            sum -= 4294967296L;
            carry = 1;
          }
          else
            carry = 0;
          result.Words[index] = (uint) sum;
        }
        // Propagates the carry through the words of left that have no partner in right.
        for (int index = right.Length; index < left.Length; ++index)
        {
          long sum = (long) left.Words[index] + (long) carry;
          if (sum > (long) uint.MaxValue)
          {
            sum -= 4294967296L;
            carry = 1;
          }
          else
            carry = 0;
          result.Words[index] = (uint) sum;
        }
        // A final carry adds one new top word.
        if (carry > 0)
        {
          if (left.Length >= (int) BigNumber2.MaxWords)
            throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
          result.Words[left.Length] = 1U;
          result.Length = left.Length + 1;
        }
        else
          result.Length = left.Length;
        if (!bothNegative)
          return;
        result.IsPositive = false;
      }
    }

    /// <summary>
    /// Signed subtraction, split into four cases. (−a) − b becomes −(a+b). a − (−b) becomes a+b.
    /// (−a) − (−b) becomes b − a. When a &lt; b, the result is −(b − a). Only a ≥ b with both
    /// positive reaches the borrow loop.
    /// </summary>
    public static void Subtract(BigNumber2 left, BigNumber2 right, BigNumber2 result)
    {
      if (left.Length > (int) BigNumber2.MaxWords || right.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (!left.IsPositive && right.IsPositive)
      {
        left.IsPositive = true;
        BigNumber2.Add(left, right, result);
        left.IsPositive = false;
        result.IsPositive = false;
      }
      else if (left.IsPositive && !right.IsPositive)
      {
        right.IsPositive = true;
        BigNumber2.Add(left, right, result);
        right.IsPositive = false;
        result.IsPositive = true;
      }
      else if (!left.IsPositive && !right.IsPositive)
      {
        left.IsPositive = true;
        right.IsPositive = true;
        BigNumber2.Subtract(right, left, result);
        // Signs are restored only on operands that are not also the result, which already holds
        // its new sign.
        if (right != result)
          right.IsPositive = false;
        if (left == result)
          return;
        left.IsPositive = false;
      }
      else if (BigNumber2.IsGreater(right, left) && !BigNumber2.IsEqualTo(right, left))
      {
        BigNumber2.Subtract(right, left, result);
        result.IsPositive = false;
      }
      else
      {
        int borrow = 0;
        for (int index = 0; index < left.Length; ++index)
        {
          // Words of right past its Length count as zero.
          uint subtrahend = index + 1 > right.Length ? 0U : right.Words[index];
          long difference = (long) left.Words[index] - (long) subtrahend - (long) borrow;
          // No borrow is needed when the left word covers the subtrahend plus the borrow.
          // Otherwise 2^32 is added. Example: left word 5 minus 7 gives −2, which is stored as
          // 4294967294 with borrow 1.
          if ((long) left.Words[index] >= (long) subtrahend + (long) borrow)
          {
            result.Words[index] = (uint) difference;
            borrow = 0;
          }
          else
          {
            result.Words[index] = (uint) (difference + 4294967296L);
            borrow = 1;
          }
        }
        result.Length = left.Length;
        // Trims zero top words, keeping at least one.
        while (result.Words[result.Length - 1] == 0U && result.Length > 1)
          --result.Length;
        result.IsPositive = true;
      }
    }

    /// <summary>
    /// Computes the product left × right by schoolbook multiplication. For each word of right, left
    /// is multiplied by that word, shifted up by the word's index and added to a running total. A
    /// zero operand gives zero. Example: left = [5, 1], meaning 2^32+5, times right = [3] gives
    /// [15, 3].
    /// </summary>
    public static void ModularDivide(BigNumber2 left, BigNumber2 right, ref BigNumber2 result)
    {
      if (left.Length > (int) BigNumber2.MaxWords || right.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (BigNumber2.IsZero(left) || BigNumber2.IsZero(right))
      {
        BigNumber2.SetZero(result);
      }
      else
      {
        // One-element arrays act as slots, so SwapFirstElements can exchange the product and sum
        // objects without copying their words.
        BigNumber2[] product = new BigNumber2[1];
        product[0] = result;
        // Recursing with the operands swapped keeps the longer number as the multiplicand, so the
        // outer loop runs over the shorter one.
        if (BigNumber2.IsGreater(right, left) && !BigNumber2.IsEqualTo(left, right))
        {
          BigNumber2.ModularDivide(right, left, ref product[0]);
          result = product[0];
        }
        else
        {
          BigNumber2 partial = new BigNumber2();
          BigNumber2[] sum = new BigNumber2[1];
          sum[0] = new BigNumber2();
          product[0] = result;
          // Records which object was allocated for sum. The running total alternates between this
          // object and the caller's result on each pass.
          BigNumber2 originalSum = sum[0];
          BigNumber2.SetZero(product[0]);
          BigNumber2.SetZero(partial);
          BigNumber2.SetZero(sum[0]);
          for (int index = 0; index < right.Length; ++index)
          {
            BigNumber2.MultiplyWord(left, right.Words[index], partial);
            BigNumber2.ShiftWordsLeft(partial, index);
            BigNumber2.Add(product[0], partial, sum[0]);
            BigNumber2.SwapFirstElements(product, sum);
          }
          result = product[0];
          // After an odd number of passes the caller's object sits in sum[0]. The product is
          // copied into it and the slots are swapped, so result ends up as the caller's own
          // object.
          if (originalSum != sum[0])
          {
            BigNumber2.CopyFrom(ref sum[0], product[0]);
            BigNumber2.SwapFirstElements(sum, product);
            result = product[0];
          }
        }
        // The product is positive when both signs match.
        result.IsPositive = !(left.IsPositive ^ right.IsPositive);
        BigNumber2.TrimLeadingZeros(result);
      }
    }

    /// <summary>
    /// Lowers Length past zero top words, keeping at least one.
    /// </summary>
    public static void TrimLeadingZeros(BigNumber2 number)
    {
      if (number.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      int index = number.Length - 1;
      while (index > 0 && number.Words[index] == 0U)
        --index;
      number.Length = index + 1;
    }

    /// <summary>
    /// Exchanges the objects held in slot 0 of two one-element arrays, so those arrays serve as
    /// by-reference holders.
    /// </summary>
    public static void SwapFirstElements(BigNumber2[] first, BigNumber2[] second)
    {
      BigNumber2 temp = first[0];
      first[0] = second[0];
      second[0] = temp;
    }

    /// <summary>
    /// Ignores the sign. Length below 1 counts as zero, as does any all-zero word range.
    /// </summary>
    public static bool IsZero(BigNumber2 number)
    {
      if (number.Length < 1 || number.Length == 1 && number.Words[0] == 0U)
        return true;
      if (number.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      for (int index = 0; index < number.Length; ++index)
      {
        if (number.Words[index] != 0U)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Uses a 0-based position. A negative position gives false, and the position is not checked
    /// against Length.
    /// </summary>
    public static bool TestBit(BigNumber2 number, int position)
    {
      if (position < 0)
        return false;
      return (number.Words[position >> 5] & 1U << (position & 31)) != 0U;
    }

    /// <summary>
    /// Tests whether the magnitude of left is strictly greater than that of right, ignoring signs.
    /// Length is compared first, so both values must be trimmed: an untrimmed zero top word would
    /// make the smaller value compare as larger.
    /// </summary>
    public static bool IsGreater(BigNumber2 left, BigNumber2 right)
    {
      if (left.Length > (int) BigNumber2.MaxWords || right.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      int leftLength = left.Length;
      int rightLength = right.Length;
      if (leftLength != rightLength)
        return leftLength > rightLength;
      int index = leftLength - 1;
      while (index > 0 && left.Words[index] == right.Words[index])
        --index;
      return left.Words[index] > right.Words[index];
    }

    /// <summary>
    /// True when the Lengths and all words match and the signs agree. Opposite signs are ignored
    /// only when both values are zero.
    /// </summary>
    public static bool IsEqualTo(BigNumber2 left, BigNumber2 right)
    {
      if (left.Length > (int) BigNumber2.MaxWords || right.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (left.Length != right.Length)
        return false;
      if ((left.IsPositive ^ right.IsPositive) && !(BigNumber2.IsZero(left) && BigNumber2.IsZero(right)))
        return false;
      for (int index = 0; index < left.Length; ++index)
      {
        if (left.Words[index] != right.Words[index])
          return false;
      }
      return true;
    }

    /// <summary>
    /// Returns true when bit 0 is clear, that is, when the value is even. Every caller below uses
    /// this result as written.
    /// </summary>
    public static bool IsOdd(BigNumber2 number) => (number.Words[0] & 1U) == 0U;

    /// <summary>
    /// Clears all words and leaves IsPositive unchanged.
    /// </summary>
    public static void SetZero(BigNumber2 number)
    {
      number.Words[0] = 0U;
      number.Length = 1;
      for (int index = 1; index < (int) BigNumber2.MaxWords; ++index)
        number.Words[index] = 0U;
    }

    /// <summary>
    /// Copies Length words and the sign, then zeroes the rest of the target. IsCached is not
    /// copied, and the target object is not replaced.
    /// </summary>
    public static void CopyFrom(ref BigNumber2 target, BigNumber2 source)
    {
      if (source.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      ArrayCopier.s<Array, Array>(source.Words, 0, target.Words, 0, source.Length, 'Ķ', 314);
      target.Length = source.Length;
      target.IsPositive = source.IsPositive;
      for (int index = target.Length; index < (int) BigNumber2.MaxWords; ++index)
        target.Words[index] = 0U;
    }

    /// <summary>
    /// Returns the 1-based index of the highest set bit, or 0 for zero. Example: Words = [0, 5]
    /// gives 32 + 3 = 35.
    /// </summary>
    public static int BitLength(BigNumber2 number)
    {
      if (number.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      int index = number.Length - 1;
      while (index > 0 && number.Words[index] == 0U)
        --index;
      uint topWord = number.Words[index];
      int bits = index << 5;
      while (topWord != 0U)
      {
        topWord >>= 1;
        ++bits;
      }
      return bits;
    }

    /// <summary>
    /// Multiplies by 2^(32·words) in place, copying from the top down so sources are read before
    /// they are overwritten.
    /// </summary>
    public static void ShiftWordsLeft(BigNumber2 number, int words)
    {
      if (number.Length + words > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (words == 0)
        return;
      for (int index = number.Length - 1; index >= 0; --index)
        number.Words[words + index] = number.Words[index];
      for (int index = 0; index < words; ++index)
        number.Words[index] = 0U;
      number.Length += words;
    }

    /// <summary>
    /// Computes value mod modulus by binary long division, without any exponent. The bits of value
    /// are fed most significant first into a remainder that is kept below the modulus. Example: 13
    /// (1101) mod 5 steps through 1, 3, then 6 reduced to 1, then 3.
    /// </summary>
    public static void ModularPower(BigNumber2 value, BigNumber2 modulus, ref BigNumber2 result)
    {
      if (value.Length > (int) BigNumber2.MaxWords || modulus.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (BigNumber2.IsZero(modulus))
        throw new CryptographicException(BigNumber2.DivideByZeroMessage);
      BigNumber2 difference = new BigNumber2();
      BigNumber2.SetZero(result);
      // GetBit is 1-based, so positions run from BitLength down to 1.
      for (int position = BigNumber2.BitLength(value); position >= 1; --position)
      {
        BigNumber2.ShiftLeftOne(result);
        result.Words[0] |= (uint) BigNumber2.GetBit(value, position);
        // The remainder was below the modulus before doubling, so it is now below twice the
        // modulus and one subtraction suffices. IsGreater is strict, so equality is handled
        // separately by zeroing.
        if (BigNumber2.IsGreater(result, modulus))
        {
          BigNumber2.Subtract(result, modulus, difference);
          BigNumber2.CopyFrom(ref result, difference);
        }
        else if (BigNumber2.IsEqualTo(result, modulus))
          BigNumber2.SetZero(result);
      }
    }

    /// <summary>
    /// Multiplies by one word with a propagated carry. The sign of result is not set.
    /// </summary>
    public static void MultiplyWord(BigNumber2 number, uint factor, BigNumber2 result)
    {
      if (number.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      uint carry = 0;
      for (int index = 0; index < number.Length; ++index)
      {
        long product = (long) number.Words[index] * (long) factor + (long) carry;
        // A product of two words plus a carry can reach 2^64 − 2^32, which overflows long into a
        // negative value. Reinterpreting it as ulong recovers the exact value, which is then split
        // into carry and low word.
        if (product > (long) uint.MaxValue || product < 0L)
        {
          ulong bits = (ulong) product;
          carry = (uint) (bits >> 32);
          product = (long) (bits & (ulong) uint.MaxValue);
        }
        else
          carry = 0U;
        result.Words[index] = (uint) product;
      }
      if (carry != 0U)
      {
        if (number.Length >= (int) BigNumber2.MaxWords)
          throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
        result.Words[number.Length] = carry;
        result.Length = number.Length + 1;
      }
      else
        result.Length = number.Length;
      // Trims zero top words, keeping at least one.
      int top = result.Length - 1;
      while (top > 0 && result.Words[top] == 0U)
        --top;
      result.Length = top + 1;
    }

    /// <summary>
    /// Computes value^exponent mod modulus with Montgomery multiplication, where R =
    /// 2^(32·wordCount). It returns without writing result when IsOdd(modulus) is true, meaning bit
    /// 0 is clear. Otherwise it converts value to Montgomery form, runs a left-to-right
    /// square-and-multiply, and multiplies by 1 at the end to leave Montgomery form.
    /// </summary>
    public static void MontgomeryModularPower(BigNumber2 value, BigNumber2 exponent, BigNumber2 modulus, ref BigNumber2 result)
    {
      if (value.Length > (int) BigNumber2.MaxWords || exponent.Length > (int) BigNumber2.MaxWords || modulus.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (BigNumber2.IsZero(modulus))
        throw new CryptographicException(BigNumber2.DivideByZeroMessage);
      if (BigNumber2.IsOdd(modulus))
        return;
      BigNumber2[] accumulator = new BigNumber2[1];
      BigNumber2[] scratch = new BigNumber2[1];
      BigNumber2 radix = new BigNumber2();
      accumulator[0] = new BigNumber2();
      scratch[0] = new BigNumber2();
      BigNumber2 montgomeryBase = new BigNumber2();
      // radix is set to 2^32, written as the words [0, 1].
      radix.Length = 2;
      radix.Words[0] = 0U;
      radix.Words[1] = 1U;
      // accumulator now holds only the low word of the modulus, which is the only word the
      // per-word factor depends on.
      accumulator[0].Words[0] = modulus.Words[0];
      BigNumber2.BinaryExtendedGcd(accumulator[0], radix, ref montgomeryBase, ref scratch[0]);
      // Takes the coefficient returned by BinaryExtendedGcd as the inverse of the low modulus word
      // modulo 2^32. Subtracting it from 2^32 with uint wraparound gives its negation, the factor
      // MontgomeryMultiply expects.
      uint negativeInverse = uint.MaxValue - scratch[0].Words[0] + 1U;
      int wordCount = modulus.Length;
      // radix becomes R = 2^(32·wordCount), one word longer than the modulus.
      radix.Length = wordCount + 1;
      radix.Words[radix.Length - 1] = 1U;
      for (int index = 0; index < wordCount; ++index)
        radix.Words[index] = 0U;
      // Writes zeros into the words of value above its Length, so all wordCount words read later
      // are defined.
      for (int index = value.Length; index < wordCount; ++index)
        value.Words[index] = 0U;
      // Computes R mod m, then (R mod m)·value, then reduces that to value·R mod m, which is the
      // Montgomery form of value.
      BigNumber2.ModularPower(radix, modulus, ref accumulator[0]);
      BigNumber2.ModularDivide(accumulator[0], value, ref scratch[0]);
      BigNumber2.ModularPower(scratch[0], modulus, ref montgomeryBase);
      for (int index = montgomeryBase.Length; index < wordCount; ++index)
        montgomeryBase.Words[index] = 0U;
      // Padded to exactly wordCount words, because MontgomeryMultiply reads wordCount words from
      // each operand.
      montgomeryBase.Length = wordCount;
      BigNumber2.CopyFrom(ref accumulator[0], montgomeryBase);
      // The starting accumulator accounts for the top exponent bit. The loop visits the remaining
      // bits through 1-based GetBit positions BitLength−1 down to 1.
      for (int index = BigNumber2.BitLength(exponent) - 1; index >= 1; --index)
      {
        // Squares into scratch. If the bit is set, multiplies by the base back into accumulator.
        // Otherwise it swaps the slots so the square becomes the accumulator.
        BigNumber2.MontgomeryMultiply(accumulator[0], accumulator[0], modulus, negativeInverse, wordCount, ref scratch[0]);
        if (BigNumber2.GetBit(exponent, index) == 1)
          BigNumber2.MontgomeryMultiply(scratch[0], montgomeryBase, modulus, negativeInverse, wordCount, ref accumulator[0]);
        else
          BigNumber2.SwapFirstElements(accumulator, scratch);
      }
      // scratch becomes 1 padded to wordCount words. A Montgomery multiply by 1 divides by R,
      // giving the plain residue.
      scratch[0].Length = 1;
      scratch[0].Words[0] = 1U;
      for (int index = 1; index < wordCount; ++index)
        scratch[0].Words[index] = 0U;
      BigNumber2.MontgomeryMultiply(accumulator[0], scratch[0], modulus, negativeInverse, wordCount, ref result);
      BigNumber2.TrimLeadingZeros(result);
    }

    /// <summary>
    /// Binary extended Euclid on copies of the inputs. The invariants are A·first + B·second = u
    /// and C·first + D·second = v. Shared factors of two, with bit 0 tested through IsOdd, are
    /// stripped first and counted in factor. The loop halves u and v and subtracts the smaller from
    /// the larger until u is zero. gcd then receives factor × v, and inverse receives D lifted to a
    /// nonnegative value.
    /// </summary>
    public static void BinaryExtendedGcd(BigNumber2 value, BigNumber2 modulus, ref BigNumber2 gcd, ref BigNumber2 inverse)
    {
      if (modulus.Length > (int) BigNumber2.MaxWords || value.Length > (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (BigNumber2.IsZero(modulus) || BigNumber2.IsZero(value))
        throw new CryptographicException(BigNumber2.DivideByZeroMessage);
      BigNumber2 first = new BigNumber2();
      BigNumber2 second = new BigNumber2();
      BigNumber2 u = new BigNumber2();
      BigNumber2 v = new BigNumber2();
      BigNumber2 factor = new BigNumber2();
      BigNumber2 coefficient = new BigNumber2();
      BigNumber2[] temp = new BigNumber2[1];
      BigNumber2[] coeffA = new BigNumber2[1];
      BigNumber2[] coeffB = new BigNumber2[1];
      BigNumber2[] coeffC = new BigNumber2[1];
      BigNumber2[] coeffD = new BigNumber2[1];
      BigNumber2[] factorHolder = new BigNumber2[1];
      temp[0] = new BigNumber2();
      coeffA[0] = new BigNumber2();
      coeffB[0] = new BigNumber2();
      coeffC[0] = new BigNumber2();
      coeffD[0] = coefficient;
      BigNumber2.CopyFrom(ref first, modulus);
      BigNumber2.CopyFrom(ref second, value);
      factorHolder[0] = factor;
      factorHolder[0].Length = 1;
      factorHolder[0].Words[0] = 1U;
      // Each shared halving doubles factor, so factor ends as 2^k.
      while (BigNumber2.IsOdd(first) && BigNumber2.IsOdd(second))
      {
        BigNumber2.ShiftRightOne(first);
        BigNumber2.ShiftRightOne(second);
        BigNumber2.ShiftLeftOne(factorHolder[0]);
      }
      BigNumber2.CopyFrom(ref u, first);
      BigNumber2.CopyFrom(ref v, second);
      BigNumber2.SetZero(coeffB[0]);
      BigNumber2.SetZero(coeffC[0]);
      coeffD[0].Length = 1;
      coeffD[0].Words[0] = 1U;
      do
      {
        while (BigNumber2.IsOdd(u))
        {
          BigNumber2.ShiftRightOne(u);
          // When A and B both pass this test, they are halved directly. Otherwise adding second to
          // A and subtracting first from B keeps the invariant while making them halvable.
          if (BigNumber2.IsOdd(coeffA[0]) && BigNumber2.IsOdd(coeffB[0]))
          {
            BigNumber2.ShiftRightOne(coeffA[0]);
            BigNumber2.ShiftRightOne(coeffB[0]);
          }
          else
          {
            BigNumber2.Add(coeffA[0], second, temp[0]);
            BigNumber2.SwapFirstElements(coeffA, temp);
            BigNumber2.ShiftRightOne(coeffA[0]);
            BigNumber2.Subtract(coeffB[0], first, temp[0]);
            BigNumber2.SwapFirstElements(coeffB, temp);
            BigNumber2.ShiftRightOne(coeffB[0]);
          }
        }
        while (BigNumber2.IsOdd(v))
        {
          BigNumber2.ShiftRightOne(v);
          if (BigNumber2.IsOdd(coeffC[0]) && BigNumber2.IsOdd(coeffD[0]))
          {
            BigNumber2.ShiftRightOne(coeffC[0]);
            BigNumber2.ShiftRightOne(coeffD[0]);
          }
          else
          {
            BigNumber2.Add(coeffC[0], second, temp[0]);
            BigNumber2.SwapFirstElements(coeffC, temp);
            BigNumber2.ShiftRightOne(coeffC[0]);
            BigNumber2.Subtract(coeffD[0], first, temp[0]);
            BigNumber2.SwapFirstElements(coeffD, temp);
            BigNumber2.ShiftRightOne(coeffD[0]);
          }
        }
        // The non-short-circuit | evaluates both tests, so the branch runs when u ≥ v.
        if (BigNumber2.IsGreater(u, v) | BigNumber2.IsEqualTo(u, v))
        {
          BigNumber2.Subtract(u, v, u);
          BigNumber2.Subtract(coeffA[0], coeffC[0], temp[0]);
          BigNumber2.SwapFirstElements(coeffA, temp);
          BigNumber2.Subtract(coeffB[0], coeffD[0], temp[0]);
          BigNumber2.SwapFirstElements(coeffB, temp);
        }
        else
        {
          BigNumber2.Subtract(v, u, v);
          BigNumber2.Subtract(coeffC[0], coeffA[0], temp[0]);
          BigNumber2.SwapFirstElements(coeffC, temp);
          BigNumber2.Subtract(coeffD[0], coeffB[0], temp[0]);
          BigNumber2.SwapFirstElements(coeffD, temp);
        }
      }
      while (!BigNumber2.IsZero(u));
      // Multiplies the power of two by the final v through ModularDivide to form the gcd.
      BigNumber2.ModularDivide(factorHolder[0], v, ref temp[0]);
      BigNumber2.SwapFirstElements(factorHolder, temp);
      if (factorHolder[0] != factor)
        factor = factorHolder[0];
      // Adds the modulus until D is nonnegative.
      while (!coeffD[0].IsPositive)
      {
        BigNumber2.Add(coeffD[0], modulus, temp[0]);
        BigNumber2.SwapFirstElements(temp, coeffD);
      }
      if (coefficient != coeffD[0])
        coefficient = coeffD[0];
      // Copies the results into the caller's objects instead of handing out internal instances.
      BigNumber2.CopyFrom(ref gcd, factor);
      BigNumber2.CopyFrom(ref inverse, coefficient);
    }

    /// <summary>
    /// Computes left·right·R⁻¹ mod modulus with R = 2^(32·wordCount), one word of left at a time.
    /// Each step adds word·right plus quotient·modulus, chosen so the lowest word becomes zero, and
    /// shifts down one word. result is cleared before left and right are read, so it must be a
    /// separate object.
    /// </summary>
    public static void MontgomeryMultiply(BigNumber2 left, BigNumber2 right, BigNumber2 modulus, uint factor, int wordCount, ref BigNumber2 result)
    {
      if (left.Length > (int) BigNumber2.MaxWords || right.Length > (int) BigNumber2.MaxWords || modulus.Length > (int) BigNumber2.MaxWords || wordCount >= (int) BigNumber2.MaxWords)
        throw new CryptographicException(BigNumber2.NumberTooLargeMessage);
      if (BigNumber2.IsZero(modulus))
        throw new CryptographicException(BigNumber2.DivideByZeroMessage);
      for (int index = 0; index < wordCount + 1; ++index)
        result.Words[index] = 0U;
      uint firstWord = right.Words[0];
      for (int outer = 0; outer < wordCount; ++outer)
      {
        uint word = left.Words[outer];
        // The quotient makes result[0] + word·right[0] + quotient·modulus[0] a multiple of 2^32.
        // The uint arithmetic wraps modulo 2^32.
        uint quotient = (result.Words[0] + word * firstWord) * factor;
        uint high = 0;
        uint low = 0;
        ulong productLeft = (ulong) word * (ulong) right.Words[0];
        ulong productModulus = (ulong) quotient * (ulong) modulus.Words[0];
        // The low 32 bits of this sum are zero by the choice of quotient, so only its carry, split
        // into low and high, is kept.
        ulong sum = (productLeft & (ulong) uint.MaxValue) + (productModulus & (ulong) uint.MaxValue) + (ulong) result.Words[0] + (ulong) low;
        sum = (sum >> 32) + (productLeft >> 32) + (productModulus >> 32) + (ulong) high;
        low = (uint) sum;
        high = (uint) (sum >> 32);
        for (int inner = 1; inner < wordCount; ++inner)
        {
          productLeft = (ulong) word * (ulong) right.Words[inner];
          productModulus = (ulong) quotient * (ulong) modulus.Words[inner];
          sum = (productLeft & (ulong) uint.MaxValue) + (productModulus & (ulong) uint.MaxValue) + (ulong) result.Words[inner] + (ulong) low;
          // Writing to inner − 1 performs the one-word shift down as part of the same pass.
          result.Words[inner - 1] = (uint) sum;
          sum = (sum >> 32) + (productLeft >> 32) + (productModulus >> 32) + (ulong) high;
          low = (uint) sum;
          high = (uint) (sum >> 32);
        }
        // The old top word and the carries become the new top two words.
        sum = (ulong) result.Words[wordCount] + (ulong) low;
        result.Words[wordCount - 1] = (uint) sum;
        sum = (sum >> 32) + (ulong) high;
        result.Words[wordCount] = (uint) sum;
      }
      result.Length = wordCount + 1;
      BigNumber2.TrimLeadingZeros(result);
      // After wordCount steps the value is below twice the modulus, so one subtraction brings a
      // larger result below it.
      if (BigNumber2.IsGreater(result, modulus))
        BigNumber2.Subtract(result, modulus, result);
      // Length is forced back to wordCount so the next call reads the padded width, even if the
      // top word is zero.
      result.Length = wordCount;
    }
  }
}
