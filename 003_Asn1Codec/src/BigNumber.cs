/*
 * Implements signed arbitrary-precision integers with a fixed capacity: each value keeps its
 * magnitude as little-endian 32-bit words in an array of MaxWords words, plus a sign flag. Nearly
 * every operation is a static method that reads its operands and writes into an output object the
 * caller supplies, and it throws CryptographicException when a result would not fit. Add and
 * Subtract handle the sign cases by calling each other with sign flags flipped for the duration of
 * the call. Multiply is built from MultiplyByWord, PrependZeroWords and Add, and Remainder from
 * shifts and Subtract. ModPow joins Remainder, Multiply, DivideWithRemainder and
 * MontgomeryMultiply into one modular exponentiation. Several methods swap scratch buffers through
 * one-element arrays passed to SwapElements.
 */
using System;

namespace Asn1Codec
{
  /// <summary>
  /// Words[0] is the least significant word, and only the first WordCount words belong to the
  /// value. Sign and magnitude are stored apart, so zero can carry either sign flag.
  /// </summary>
  internal sealed class BigNumber {
    /// <summary>
    /// Number of words in use. Most methods keep it at least 1 with no leading zero words, and
    /// IsGreater depends on that when it compares lengths.
    /// </summary>
    public int WordCount;

    /// <summary>
    /// Allocated once with MaxWords words and never reallocated. Shifts and carries write one slot
    /// past WordCount, so a value that fills the array makes those methods throw.
    /// </summary>
    public uint[] Words;

    /// <summary>
    /// Sign flag. The magnitude in Words never carries a sign, and IsGreater ignores this flag.
    /// </summary>
    public bool IsPositive;

    public bool Reserved;

    /// <summary>
    /// A new instance holds the value one, is positive, and has every word above Words[0] zeroed by
    /// array allocation.
    /// </summary>
    public BigNumber()
    {
      this.Words = new uint[(int) BigNumber.MaxWords];
      this.Words[0] = 1u;
      this.WordCount = 1;
      this.IsPositive = true;
      this.Reserved = false;
    }

    public void ResetToOne()
    {
      BigNumber.SetToOne(this);
    }

    /// <summary>
    /// Clears every word up to MaxWords, not just those in use, so stale high words from an earlier
    /// value cannot reappear when WordCount grows later.
    /// </summary>
    public static void SetToOne(BigNumber h)
    {
      h.WordCount = 1;
      h.Words[0] = 1u;
      for (int index = 1; index < BigNumber.MaxWords; ++index)
        h.Words[index] = 0u;
      h.IsPositive = true;
      h.Reserved = false;
    }

    /// <summary>
    /// Fills the low i words with 32-bit values drawn from the random generator, one 4-byte draw
    /// per word, and zeroes the rest. i must be below MaxWords. The top word may come out zero, and
    /// WordCount is not trimmed.
    /// </summary>
    public static void RandomizeWords(BigNumber h, int i)
    {
      if (i >= (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      object object1 = CryptoBridge.CreateRandomGenerator("RNG");
      Array array = new byte[4];
      for (int index = 0; index < i; ++index)
      {
        CryptoBridge.FillWithRandom(object1 as System.Security.Cryptography.RandomNumberGenerator, (byte[])array);
        h.Words[index] = (uint) TextCodec3.ReadInt32First(array as byte[]);
      }
      h.WordCount = i;
      h.IsPositive = true;
      for (int index = h.WordCount; index < (int) BigNumber.MaxWords; ++index)
        h.Words[index] = 0u;
    }

    public static BigNumber2 ConvertFromLInt(BigNumber h)
    {
      throw new System.Security.Cryptography.CryptographicException("LintToBigInteger is not implement!");
    }

    public static void ConvertToLInt(BigNumber2 h, BigNumber i)
    {
      throw new System.Security.Cryptography.CryptographicException("BigIntegerToLInt is not implement!");
    }

    public static void FromBytes(byte[] h, BigNumber i)
    {
      BigNumber.ReadBigEndianBytes(h, 0, h.Length, i);
    }

    /// <summary>
    /// Reads m bytes of h starting at offset i as a big-endian unsigned magnitude into n. Full
    /// 4-byte groups are taken from the end of the range, and any 1 to 3 leftover leading bytes
    /// form the top word. The sign flag of n is left as it was.
    /// </summary>
    public static void ReadBigEndianBytes(byte[] h, int i, int m, BigNumber n)
    {
      if (m >> 2 > BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      // Example: five bytes 01 02 03 04 05 give WordCount 1 and Words[0] = 0x02030405 from the
      // loop. One byte is left over, so Words[1] = 0x01 and WordCount becomes 2.
      n.WordCount = m >> 2;
      int index1 = m;
      for (int index2 = 0; index2 < n.WordCount; ++index2)
      {
        n.Words[index2] =
          (h[i + index1 - 4] & 255u) << 24 |
          (h[i + index1 - 3] & 255u) << 16 |
          (h[i + index1 - 2] & 255u) << 8 |
           h[i + index1 - 1] & 255u;
        index1 -= 4;
      }
      if (index1 > 0)
      {
        ++n.WordCount;
        n.Words[n.WordCount - 1] = 0u;
        // The leftover bytes are read from the last toward the first, so index2 grows by 8 per
        // byte and the byte closest to the full groups lands in the lowest position.
        for (int index2 = 0; index1 > 0; index1--)
        {
          n.Words[n.WordCount - 1] |= (uint) ((h[i + index1 - 1] & 255) << index2);
          index2 += 8;
        }
      }
      // Leading zero bytes in the input leave zero top words, and this loop drops them while
      // keeping at least one word.
      while (n.Words[n.WordCount - 1] == 0u && n.WordCount > 1)
        --n.WordCount;
    }

    /// <summary>
    /// The bit index is 1-based: GetBit(h, 1) is the lowest bit, and i = 33 reads bit 0 of
    /// Words[1]. TestBit uses 0-based indexes instead.
    /// </summary>
    public static int GetBit(BigNumber h, int i)
    {
      int index1 = (int) (h.Words[i - 1 >> 5] >> (i - 1 & 31) & 1u);
      return index1;
    }

    /// <summary>
    /// Sets or clears bit i, counting from 0. If the bit lies above the current top word, WordCount
    /// grows to include it, even when the bit is being cleared. Example: i = 37 touches bit 5 of
    /// Words[1], and WordCount 1 becomes 2.
    /// </summary>
    public static void SetBit(BigNumber h, int i, bool m)
    {
      if (h.WordCount > (int) BigNumber.MaxWords || i >> 5 >= (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      if (m)
        h.Words[i >> 5] = h.Words[i >> 5] | 1u << (i & 31);
      else
        h.Words[i >> 5] = h.Words[i >> 5] & ~(1u << (i & 31));
      if (i >> 5 < h.WordCount)
        return;
      h.WordCount = (i >> 5) + 1;
    }

    public static void Normalize(BigNumber h)
    {
      BigNumber.Add(h, BigNumber.Zero, h);
    }

    /// <summary>
    /// Doubles h in place. The top word is first zeroed so it can receive the bit carried out of
    /// the old top word, which is why a value already using MaxWords words is refused.
    /// </summary>
    public static void ShiftLeftOne(BigNumber h)
    {
      if (h.WordCount >= (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      h.Words[h.WordCount] = 0u;
      // Runs from the top down so each word is shifted only after its higher neighbour has taken
      // its top bit.
      for (int index = h.WordCount; index >= 1; --index)
        h.Words[index] = h.Words[index] << 1 | h.Words[index - 1] >> 31;
      h.Words[0] = h.Words[0] << 1;
      if (h.Words[h.WordCount] == 0u)
        return;
      ++h.WordCount;
    }

    /// <summary>
    /// Shifts left by i bits, split into whole words (num1) and remaining bits (num2). Example: i =
    /// 40 moves every word up one slot and left by 8 bits. The top 8 bits of the old top word go
    /// into the new word at WordCount + 1, which is kept only if it is non-zero.
    /// </summary>
    public static void ShiftLeft(BigNumber h, int i)
    {
      if (i == 0)
        return;
      int num1 = i >> 5;
      int num2 = i & 31;
      if (h.WordCount + num1 >= (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      // A whole-word shift needs no bit carries. Words are moved from the top down because source
      // and target ranges overlap.
      if (num2 == 0)
      {
        for (int index = h.WordCount - 1; index >= 0; --index)
          h.Words[index + num1] = h.Words[index];
        for (int index = num1 - 1; index >= 0; --index)
          h.Words[index] = 0u;
        h.WordCount += num1;
      }
      else
      {
        // The spilled high bits are taken before the loop below overwrites the old top word when
        // num1 is 0.
        h.Words[h.WordCount + num1] = h.Words[h.WordCount - 1] >> 32 - num2;
        for (int index = h.WordCount - 1; index >= 1; --index)
          h.Words[index + num1] = h.Words[index] << num2 | h.Words[index - 1] >> 32 - num2;
        h.Words[num1] = h.Words[0] << num2;
        for (int index = num1 - 1; index >= 0; --index)
          h.Words[index] = 0u;
        if (h.Words[h.WordCount + num1] != 0u)
          h.WordCount = h.WordCount + num1 + 1;
        else
          h.WordCount += num1;
      }
    }

    /// <summary>
    /// Writes h shifted left by i bits into m and leaves h unchanged. It works one bit at a time on
    /// a copy of h: the lowest bit of the copy is placed at position bitIndex + i in m, then the
    /// copy is halved, until it reaches zero. The cost grows with the bit length of h.
    /// </summary>
    public static void ShiftAndReduce(BigNumber h, int i, BigNumber m)
    {
      int num1 = i >> 5;
      int num2 = i % 32;
      if (num1 + h.WordCount + 1 > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      BigNumber h1 = new BigNumber();
      BigNumber.CopyFrom(ref h1, h);
      // Only the words the result can reach are cleared, which is h.WordCount + num1 + 1 words.
      for (uint index1 = 0; (long) index1 < num1 + h.WordCount + 1; ++index1)
        m.Words[index1] = 0u;
      for (uint index1 = 0; !BigNumber.IsZero(h1); ++index1)
      {
        int num3 = (int) h1.Words[0] & 1;
        // A 1-based word index: (bit >> 5) + num1 + 1. When the bit offset passes 31 it moves up
        // one word. Example: i = 40 and source bit 30 give word 2, bit offset 38 - 32 = 6, which
        // is absolute bit 70.
        uint index2 = (uint) ((long) (index1 >> 5) + num1 + 1L);
        int num4 = (int) (index1 % 32u) + num2;
        if (num4 >= 32)
        {
          num4 -= 32;
          ++index2;
        }
        m.Words[index2 - 1u] = m.Words[index2 - 1u] | (uint) (num3 << num4);
        BigNumber.ShiftRightOne(h1);
      }
      m.WordCount = h.WordCount + num1 + 1;
      BigNumber.TrimLeadingZeros(m);
    }

    /// <summary>
    /// Halves h in place. The slot above the top word is zeroed first so the top word takes a zero
    /// into its high bit. The top word is dropped if it becomes zero, but never the last one.
    /// </summary>
    public static void ShiftRightOne(BigNumber h)
    {
      if (h.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      h.Words[h.WordCount] = 0u;
      for (int index = 0; index < h.WordCount; ++index)
        h.Words[index] = h.Words[index] >> 1 | h.Words[index + 1] << 31;
      if (h.Words[h.WordCount - 1] == 0u && h.WordCount > 1)
        --h.WordCount;
    }

    /// <summary>
    /// Shifts right by i bits. If the whole-word part exceeds the length, the result is 0.
    /// </summary>
    public static void ShiftRight(BigNumber h, int i)
    {
      if (i == 0)
        return;
      if (h.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      int index1 = i >> 5;
      int index2 = i & 31;
      if (index1 > h.WordCount)
      {
        h.WordCount = 1;
        h.Words[0] = 0u;
      }
      else if (index2 == 0)
      {
        for (int index3 = 0; index3 < h.WordCount - index1; ++index3)
          h.Words[index3] = h.Words[index3 + index1];
        h.WordCount = h.WordCount - index1;
      }
      else
      {
        // Each new word takes its low bits from the word index1 above it and its high bits from
        // the next word. Example: i = 40 on three words gives new Words[0] = (Words[2] << 24) |
        // (Words[1] >> 8).
        for (int index3 = 0; index3 < h.WordCount - index1 - 1; ++index3)
          h.Words[index3] = h.Words[index3 + index1 + 1] << 32 - index2 | h.Words[index3 + index1] >> index2;
        h.Words[h.WordCount - index1 - 1] = h.Words[h.WordCount - 1] >> index2;
        if (h.Words[h.WordCount - index1 - 1] == 0u)
          h.WordCount = h.WordCount - index1 - 1;
        else
          h.WordCount -= index1;
      }
    }

    /// <summary>
    /// Adds the unsigned word i to the magnitude of h and writes the result into m. It does not
    /// look at sign flags or set the sign of m.
    /// </summary>
    public static void AddWord(BigNumber h, uint i, BigNumber m)
    {
      if (h.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      m.WordCount = h.WordCount;
      if (h.WordCount == 0)
        return;
      // A carry happens exactly when Words[0] > MaxValue - i. The carry then clears every
      // following word equal to MaxValue and adds 1 to the first word that is not.
      if ((long) (h.Words[0] & (ulong) uint.MaxValue) > (long) ((ulong) uint.MaxValue - (i & (ulong) uint.MaxValue)))
      {
        m.Words[0] = h.Words[0] + i;
        int index;
        for (index = 1; index < h.WordCount && h.Words[index] == uint.MaxValue; ++index)
          m.Words[index] = 0u;
        if (index < h.WordCount)
        {
          m.Words[index] = h.Words[index] + 1u;
          ++index;
        }
        else
        {
          // The carry ran past the top word. Example: h = [0xFFFFFFFF, 0xFFFFFFFF] plus 1 gives
          // [0, 0, 1] with WordCount 3.
          if (m.WordCount >= (int) BigNumber.MaxWords)
            throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
          m.Words[index] = 1u;
          ++m.WordCount;
        }
      }
      else
      {
        m.Words[0] = h.Words[0] + i;
        for (int index = 1; index < h.WordCount; ++index)
          m.Words[index] = h.Words[index];
      }
    }

    /// <summary>
    /// Signed addition into m. When the signs differ it becomes a magnitude subtraction: the
    /// negative operand is marked positive for the call, and its flag is restored afterwards unless
    /// it is also the output.
    /// </summary>
    public static void Add(BigNumber h, BigNumber i, BigNumber m)
    {
      if (h.WordCount > (int) BigNumber.MaxWords || i.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      if (h.IsPositive && !i.IsPositive)
      {
        i.IsPositive = true;
        BigNumber.Subtract(h, i, m);
        if (i != m)
          i.IsPositive = false;
      }
      else if (!h.IsPositive && i.IsPositive)
      {
        h.IsPositive = true;
        BigNumber.Subtract(i, h, m);
        if (h != m)
          h.IsPositive = false;
      }
      else
      {
        object obj = m;
        // Addition commutes, so the operands are swapped until h is the longer one. The loops
        // below then cover the shorter length and then the rest of h.
        if (h.WordCount < i.WordCount)
        {
          BigNumber.Add(i, h, (BigNumber) obj);
        }
        else
        {
          int num1 = 0;

          long num2 = 0L;

          ((BigNumber) obj).IsPositive = true;

          int index = 0;
          for (; index < i.WordCount; ++index)
          {
            // The sum of two words plus a carry is at most 2^33 - 1, so it fits in a long.
            // Example: 0xFFFFFFFF + 1 + 0 = 2^32, which leaves the word 0 and a carry of 1.
            num2 = (h.Words[index] & 4294967295L) + (i.Words[index] & 4294967295L) + (num1 & 4294967295L);
            if (num2 > 4294967295L)
            {
              num2 -= 4294967296L;
              num1 = 1;
            }
            else
              num1 = 0;
            ((BigNumber) obj).Words[index] = (uint) num2;
          }
          for (index = i.WordCount; index < h.WordCount; ++index)
          {
            num2 = (h.Words[index] & 4294967295L) + (num1 & 4294967295L);
            if (num2 > 4294967295L)
            {
              num2 -= 4294967296L;
              num1 = 1;
            }
            else
              num1 = 0;
            (obj as BigNumber).Words[index] = (uint) num2;
          }
          // A final carry adds a new top word of 1, which needs one free slot below MaxWords.
          if (num1 > 0)
          {
            if (h.WordCount >= (int) BigNumber.MaxWords)
              throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
            (obj as BigNumber).Words[h.WordCount] = 1u;
            (obj as BigNumber).WordCount = h.WordCount + 1;
          }
          else
            ((BigNumber) obj).WordCount = h.WordCount;
          // When both operands share a sign, the result takes that sign: negative only if both are
          // negative.
          if (!h.IsPositive && !i.IsPositive)
            (obj as BigNumber).IsPositive = false;
        }
      }
    }

    /// <summary>
    /// Signed subtraction m = h - i. The three mixed or negative sign cases are turned into Add, or
    /// into Subtract with the operands swapped, by flipping flags for the duration of the call.
    /// Only the case where both are positive does word arithmetic.
    /// </summary>
    public static void Subtract(BigNumber h, BigNumber i, BigNumber m)
    {
      if (h.WordCount > (int) BigNumber.MaxWords || i.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      // -|h| - |i| is -(|h| + |i|).
      if (!h.IsPositive && i.IsPositive)
      {
        h.IsPositive = true;
        BigNumber.Add(h, i, m);
        h.IsPositive = false;
        m.IsPositive = false;
      }
      else if (h.IsPositive && !i.IsPositive)
      {
        i.IsPositive = true;
        BigNumber.Add(h, i, m);
        i.IsPositive = false;
        m.IsPositive = true;
      }
      else if (!h.IsPositive && !i.IsPositive)
      {
        h.IsPositive = true;
        i.IsPositive = true;
        BigNumber.Subtract(i, h, m);
        if (i != m)
          i.IsPositive = false;
        if (h != m)
          h.IsPositive = false;
      }
      else
      {
        object obj;
        // If |i| is larger, the roles are swapped and the result is negated, so the borrow loop
        // below always subtracts the smaller magnitude from the larger.
        if (BigNumber.IsGreater(i, h) && !BigNumber.IsEqual(i, h))
        {
          obj = m;
          BigNumber.Subtract(i, h, (BigNumber) obj);
          ((BigNumber) obj).IsPositive = false;
        }
        else
        {
          int num1 = 0;
          obj = m;
          for (int index = 0; index < h.WordCount; ++index)
          {
            uint num2;
            if (index + 1 > i.WordCount)
              num2 = 0u;
            else
              num2 = i.Words[index];
            // Words of i past its length count as 0. A borrow is taken when h's word is less than
            // i's word plus the incoming borrow. Example: [0, 1] - [1] gives 0xFFFFFFFF with a
            // borrow, then 1 - 0 - 1 = 0, so the trimmed result is 0xFFFFFFFF.
            long num3 = (h.Words[index] & 4294967295L) - (num2 & 4294967295L) - (num1 & 4294967295L);
            if ((long) (h.Words[index] & (ulong) uint.MaxValue) >= (long) (num2 & (ulong) uint.MaxValue) + (num1 & 4294967295L))
            {
              (obj as BigNumber).Words[index] = (uint) num3;
              num1 = 0;
            }
            else
            {
              (obj as BigNumber).Words[index] = (uint) (num3 + 4294967296L);
              num1 = 1;
            }
          }
          (obj as BigNumber).WordCount = h.WordCount;
          while (((BigNumber) obj).Words[((BigNumber) obj).WordCount - 1] == 0u && ((BigNumber) obj).WordCount > 1)
            (obj as BigNumber).WordCount--;
          (obj as BigNumber).IsPositive = true;
        }
        if (h.IsPositive || i.IsPositive)
          return;
        (obj as BigNumber).IsPositive = !((BigNumber) obj).IsPositive;
      }
    }

    /// <summary>
    /// Signed schoolbook product. m must be a different object from h and i, because it is zeroed
    /// before h and i have been fully read. Because m is passed by ref, the caller's variable may
    /// end up pointing at a different object than the one passed in.
    /// </summary>
    public static void Multiply(BigNumber h, BigNumber i, ref BigNumber m)
    {
      if (h.WordCount > (int) BigNumber.MaxWords || i.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      if (BigNumber.IsZero(h) || BigNumber.IsZero(i))
      {
        BigNumber.SetZero(m);
      }
      else
      {
        // m and a scratch accumulator sit in one-element arrays so SwapElements can trade them
        // after each Add, instead of copying the partial sum.
        object obj1 = new BigNumber[1]
        {
          m
        };
        object obj2 = obj1;
        // Swaps the operands when |i| is larger, so the loop runs over the words of the smaller
        // operand.
        if (BigNumber.IsGreater(i, h) && !BigNumber.IsEqual(h, i))
        {
          BigNumber.Multiply(i, h, ref ((BigNumber[]) obj2)[0]);
          m = ((BigNumber[]) obj2)[0];
        }
        else
        {
          object obj3 = new BigNumber();
          object obj4 = new BigNumber[1]
          {
            new BigNumber()
          };
          ((BigNumber[]) obj2)[0] = m;
          object obj5 = ((BigNumber[]) obj4)[0];
          BigNumber.SetZero(((BigNumber[]) obj2)[0]);
          BigNumber.SetZero((BigNumber) obj3);
          BigNumber.SetZero(((BigNumber[]) obj4)[0]);
          // For each word of i, h times that word is shifted up by index words and added into the
          // running sum. The new sum is written to the other buffer, and the two buffers then
          // swap.
          for (int index = 0; index < i.WordCount; ++index)
          {
            BigNumber.MultiplyByWord(h, i.Words[index], (BigNumber) obj3);
            BigNumber.PrependZeroWords((BigNumber) obj3, index);
            BigNumber.Add(((BigNumber[]) obj2)[0], (BigNumber) obj3, ((BigNumber[]) obj4)[0]);
            BigNumber.SwapElements((BigNumber[]) obj2, (BigNumber[]) obj4);
          }
          m = ((BigNumber[]) obj2)[0];
          // After an odd number of rounds the sum sits in the scratch object and the caller's
          // object sits in obj4. The sum is copied back into the caller's object, so m again
          // refers to the object that was passed in.
          if (obj5 != (object) ((BigNumber[]) obj4)[0])
          {
            BigNumber.CopyFrom(ref ((BigNumber[]) obj4)[0], ((BigNumber[]) obj2)[0]);
            BigNumber.SwapElements((BigNumber[]) obj4, (BigNumber[]) obj2);
            m = ((BigNumber[]) obj2)[0];
          }
        }
        // The result is negative exactly when the signs differ. The zero shortcut above returns
        // before this, so a zero result keeps whatever sign flag m already had.
        if (h.IsPositive ^ i.IsPositive)
          m.IsPositive = false;
        else
          m.IsPositive = true;
        BigNumber.TrimLeadingZeros(m);
      }
    }

    /// <summary>
    /// Lowers WordCount past zero top words but always keeps at least one word, so zero stays a
    /// single zero word.
    /// </summary>
    public static void TrimLeadingZeros(BigNumber h)
    {
      if (h.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      int index = h.WordCount - 1;
      while (index > 0 && h.Words[index] == 0u)
        --index;
      h.WordCount = index + 1;
    }

    /// <summary>
    /// Swaps the objects held in slot 0 of two one-element arrays. This lets a method trade input
    /// and output buffers without copying their words.
    /// </summary>
    public static void SwapElements(BigNumber[] h, BigNumber[] i)
    {
      object obj = h[0];
      h[0] = i[0];
      i[0] = obj as BigNumber;
    }

    /// <summary>
    /// Checks the magnitude only, so a negative zero also counts as zero. A WordCount below 1 also
    /// counts as zero.
    /// </summary>
    public static bool IsZero(BigNumber h)
    {
      bool flag;
      if (h.WordCount >= 1 && (h.WordCount != 1 || h.Words[0] != 0u))
      {
        if (h.WordCount > (int) BigNumber.MaxWords)
          throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
        flag = true;
        for (int index = 0; index < h.WordCount; ++index)
        {
          if (h.Words[index] != 0u)
          {
            flag = false;
            break;
          }
        }
      }
      else
        flag = true;
      return flag;
    }

    /// <summary>
    /// Bit index counts from 0, and a negative index gives false.
    /// </summary>
    public static bool TestBit(BigNumber h, int i)
    {
      bool flag;
      if (i < 0)
        flag = false;
      else
        flag = ((long) h.Words[i >> 5] & 1 << (i & 31)) != 0L;
      return flag;
    }

    /// <summary>
    /// Compares magnitudes only and ignores sign. It relies on neither value having leading zero
    /// words. With equal lengths it scans down from the top word to the first one that differs,
    /// stopping at word 0.
    /// </summary>
    public static bool IsGreater(BigNumber h, BigNumber i)
    {
      if (h.WordCount > (int) BigNumber.MaxWords || i.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      int length1 = h.WordCount;
      int length2 = i.WordCount;
      if (length1 == length2)
      {
        int num = length1 - 1;
        while (num > 0 && h.Words[num] == i.Words[num])
          --num;
        return h.Words[num] > i.Words[num];
      }
      return length1 > length2;
    }

    public static bool IsEqual(BigNumber h, BigNumber i)
    {
      if (h.WordCount > (int) BigNumber.MaxWords || i.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      if (h.WordCount != i.WordCount)
        return false;
      // Values with different signs are unequal unless both are zero, so +0 and -0 compare equal.
      if (h.IsPositive != i.IsPositive && (!BigNumber.IsZero(h) || !BigNumber.IsZero(i)))
        return false;
      for (int index = 0; index < h.WordCount; ++index)
      {
        if (h.Words[index] != i.Words[index])
          return false;
      }
      return true;
    }

    /// <summary>
    /// Returns true when the lowest bit of Words[0] is clear, and false when it is set.
    /// </summary>
    public static bool IsOdd(BigNumber h)
    {
      bool flag;
      if ((h.Words[0] & 1u) == 0u)
        flag = true;
      else
        flag = false;
      return flag;
    }

    /// <summary>
    /// Writes the value 0 and clears every word up to MaxWords. The sign flag is left as it was.
    /// </summary>
    public static void SetZero(BigNumber h)
    {
      h.Words[0] = 0u;
      h.WordCount = 1;
      for (int index = 1; index < BigNumber.MaxWords; ++index)
        h.Words[index] = 0u;
    }

    /// <summary>
    /// Copies the value of i into the object h already refers to; the ref is never reassigned.
    /// Words above i's length are zeroed in h.
    /// </summary>
    public static void CopyFrom(ref BigNumber h, BigNumber i)
    {
      if (i.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      Array.Copy((Array) i.Words, 0, (Array) h.Words, 0, i.WordCount);
      h.WordCount = i.WordCount;
      h.IsPositive = i.IsPositive;
      for (int index = h.WordCount; index < BigNumber.MaxWords; ++index)
        h.Words[index] = 0u;
    }

    /// <summary>
    /// Counts bits up to and including the highest set bit. Example: the value 5 (binary 101) in
    /// one word gives 3, and the value 0 gives 0.
    /// </summary>
    public static int BitLength(BigNumber h)
    {
      if (h.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      int index1 = h.WordCount - 1;
      while (index1 > 1 && h.Words[index1] == 0u)
        --index1;
      uint num1 = h.Words[index1];
      int num2 = index1 * 32;
      while (num1 > 0u)
      {
        num1 >>= 1;
        ++num2;
      }
      int num3 = num2;
      return num3;
    }

    /// <summary>
    /// Multiplies the magnitude by 2^(32·i) by moving the words up i slots. The copy runs from the
    /// top down because source and target overlap.
    /// </summary>
    public static void PrependZeroWords(BigNumber h, int i)
    {
      if (h.WordCount + i > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      if (i == 0)
        return;
      for (int index = h.WordCount - 1; index >= 0; --index)
      {
        h.Words[i + index] = h.Words[index];
      }

      for (int index = 0; index < i; ++index)
      {
        h.Words[index] = 0u;
      }

      h.WordCount += i;
    }

    /// <summary>
    /// Sets m to |h| mod |i| by binary long division. It brings in the bits of h from the top down
    /// using 1-based GetBit, and subtracts i when the running remainder exceeds it. m must be
    /// distinct from h and i, because m is zeroed first.
    /// </summary>
    public static void Remainder(BigNumber h, BigNumber i, ref BigNumber m)
    {
      if (h.WordCount > (int) BigNumber.MaxWords || i.WordCount > (int) BigNumber.MaxWords || i.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      if (BigNumber.IsZero(i))
        throw new System.Security.Cryptography.CryptographicException(BigNumber.DivideByZeroMessage);
      object obj = new BigNumber();
      BigNumber.SetZero(m);
      int index1 = BigNumber.BitLength(h);
      // The remainder stays below |i|, so after doubling and adding one bit it is below 2·|i| and
      // one subtraction is enough. Example: 13 mod 5 reads bits 1, 1, 0, 1, giving 1, 3, 6 → 1, 3.
      for (int index2 = index1; index2 >= 1; --index2)
      {
        BigNumber.ShiftLeftOne(m);
        m.Words[0] |= (uint) BigNumber.GetBit(h, index2);
        if (BigNumber.IsGreater(m, i))
        {
          BigNumber.Subtract(m, i, obj as BigNumber);
          BigNumber.CopyFrom(ref m, (BigNumber) obj);
        }
        else
        {
          if (BigNumber.IsEqual(m, i))
            BigNumber.SetZero(m);
        }
      }
    }

    /// <summary>
    /// Multiplies the magnitude of h by one unsigned word into m and trims zero top words. m may be
    /// the same object as h, because each word is read before it is written.
    /// </summary>
    public static void MultiplyByWord(BigNumber h, uint i, BigNumber m)
    {
      if (h.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      uint num1 = 0u;
      for (int index = 0; index < h.WordCount; ++index)
      {
        // The product plus carry can reach 2^64 - 2^32, which goes past the long range. The num2 <
        // 0 test catches such wrapped values, and reading the bits as ulong recovers the correct
        // high word. Example: 0xFFFFFFFF × 2 gives word 0xFFFFFFFE and carry 1.
        long num2 = (h.Words[index] & 4294967295L) * (i & 4294967295L) + (num1 & 4294967295L);
        if (num2 > 4294967295L || num2 < 0L)
        {
          num1 = (uint) ((ulong) num2 >> 32);
          num2 &= 4294967295L;
        }
        else
          num1 = 0u;
        m.Words[index] = (uint) num2;
      }
      if (num1 != 0u)
      {
        if (h.WordCount >= (int) BigNumber.MaxWords)
          throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
        m.Words[h.WordCount] = num1;

        m.WordCount = h.WordCount + 1;
      }
      else
        m.WordCount = h.WordCount;
      int index1 = m.WordCount - 1;
      while (index1 > 0 && m.Words[index1] == 0u)
        --index1;
      m.WordCount = index1 + 1;
    }

    /// <summary>
    /// Computes h^i mod m into n with Montgomery multiplication over R = 2^(32·k), where k is m's
    /// word count. It returns without writing n when m's lowest bit is clear. It zeroes h's words
    /// from h.WordCount up to k, so h is modified.
    /// </summary>
    public static void ModPow(BigNumber h, BigNumber i, BigNumber m, ref BigNumber n)
    {
      if (h.WordCount > (int) BigNumber.MaxWords || i.WordCount > (int) BigNumber.MaxWords || m.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      if (BigNumber.IsZero(m))
        throw new System.Security.Cryptography.CryptographicException(BigNumber.DivideByZeroMessage);
      if (BigNumber.IsOdd(m))
        return;
      object obj1 = new BigNumber[1];
      object obj2 = new BigNumber[1];
      object obj3 = new BigNumber();
      ((BigNumber[]) obj1)[0] = new BigNumber();
      ((BigNumber[]) obj2)[0] = new BigNumber();
      // The low word of m is set up as one operand and 2^32 (words [0, 1]) as the other for the
      // extended gcd below. In that gcd the second output receives the inverse of m's low word
      // modulo 2^32.
      BigNumber h1 = new BigNumber();
      (obj3 as BigNumber).WordCount = 2;
      ((BigNumber) obj3).Words[0] = 0u;
      (obj3 as BigNumber).Words[1] = 1u;
      ((BigNumber[]) obj1)[0].Words[0] = m.Words[0];
      BigNumber.DivideWithRemainder(((BigNumber[]) obj1)[0], (BigNumber) obj3, ref h1, ref ((BigNumber[]) obj2)[0]);
      // Negating that inverse modulo 2^32 gives the per-word Montgomery factor -m^-1 mod 2^32 that
      // MontgomeryMultiply expects.
      uint num1 = uint.MaxValue - ((BigNumber[]) obj2)[0].Words[0] + 1u;
      // R is built as a 1 followed by k zero words. R mod m is then multiplied by the base, and
      // the product is reduced to give h·R mod m, the base in Montgomery form. It is padded to k
      // words because MontgomeryMultiply reads exactly k words.
      int wordCount = m.WordCount;
      ((BigNumber) obj3).WordCount = wordCount + 1;
      (obj3 as BigNumber).Words[(obj3 as BigNumber).WordCount - 1] = 1u;
      for (int index = 0; index < wordCount; ++index)
        (obj3 as BigNumber).Words[index] = 0u;
      for (int index = h.WordCount; index < wordCount; ++index)
        h.Words[index] = 0u;
      BigNumber.Remainder((BigNumber) obj3, m, ref ((BigNumber[]) obj1)[0]);
      BigNumber.Multiply(((BigNumber[]) obj1)[0], h, ref ((BigNumber[]) obj2)[0]);
      BigNumber.Remainder(((BigNumber[]) obj2)[0], m, ref h1);
      for (int index = h1.WordCount; index < wordCount; ++index)
        h1.Words[index] = 0u;
      h1.WordCount = wordCount;
      BigNumber.CopyFrom(ref ((BigNumber[]) obj1)[0], h1);
      // Left-to-right square-and-multiply. The accumulator starts as the base in Montgomery form,
      // which stands for the top exponent bit, so the loop starts at the next bit, 1-based index
      // BitLength - 1.
      for (int index = BigNumber.BitLength(i) - 1; index >= 1; --index)
      {
        BigNumber.MontgomeryMultiply(((BigNumber[]) obj1)[0], ((BigNumber[]) obj1)[0], m, num1, wordCount, ref ((BigNumber[]) obj2)[0]);
        // If the bit is set, the square is multiplied by the base back into obj1. Otherwise the
        // buffers swap so obj1 holds the square for the next round.
        if (BigNumber.GetBit(i, index) == 1)
          BigNumber.MontgomeryMultiply(((BigNumber[]) obj2)[0], h1, m, num1, wordCount, ref ((BigNumber[]) obj1)[0]);
        else
          BigNumber.SwapElements((BigNumber[]) obj1, (BigNumber[]) obj2);
      }
      ((BigNumber[]) obj2)[0].WordCount = 1;
      ((BigNumber[]) obj2)[0].Words[0] = 1u;
      for (int index = 1; index < wordCount; ++index)
        ((BigNumber[]) obj2)[0].Words[index] = 0u;
      // A Montgomery product with 1 removes the factor R, which turns the accumulator back into an
      // ordinary residue modulo m.
      BigNumber.MontgomeryMultiply(((BigNumber[]) obj1)[0], ((BigNumber[]) obj2)[0], m, num1, wordCount, ref n);
      BigNumber.TrimLeadingZeros(n);
    }

    /// <summary>
    /// Binary extended gcd of a = h and b = i. m receives gcd(a, b), and n receives a coefficient d
    /// with d·a ≡ gcd (mod b), raised by adding b until it is not negative. Both inputs must be
    /// non-zero. In the loop, u and v start as copies of b and a, with coefficient pairs (A, B) =
    /// (1, 0) and (C, D) = (0, 1).
    /// </summary>
    public static void DivideWithRemainder(BigNumber h, BigNumber i, ref BigNumber m, ref BigNumber n)
    {
      if (i.WordCount > (int) BigNumber.MaxWords || h.WordCount > (int) BigNumber.MaxWords)
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      if (BigNumber.IsZero(i) || BigNumber.IsZero(h))
        throw new System.Security.Cryptography.CryptographicException(BigNumber.DivideByZeroMessage);
      BigNumber h1 = new BigNumber();
      BigNumber h2 = new BigNumber();
      BigNumber h3 = new BigNumber();
      BigNumber h4 = new BigNumber();
      BigNumber h5 = new BigNumber();
      BigNumber h6 = new BigNumber();
      object obj1 = new BigNumber[1];
      object obj2 = new BigNumber[1];
      object obj3 = new BigNumber[1];
      object obj4 = new BigNumber[1];
      object obj5 = new BigNumber[1];
      object obj6 = new BigNumber[1];
      ((BigNumber[]) obj1)[0] = new BigNumber();
      ((BigNumber[]) obj2)[0] = new BigNumber();
      ((BigNumber[]) obj3)[0] = new BigNumber();
      ((BigNumber[]) obj4)[0] = new BigNumber();
      ((BigNumber[]) obj5)[0] = h6;
      BigNumber.CopyFrom(ref h1, i);
      BigNumber.CopyFrom(ref h2, h);
      ((BigNumber[]) obj6)[0] = h5;
      ((BigNumber[]) obj6)[0].WordCount = 1;
      ((BigNumber[]) obj6)[0].Words[0] = 1u;
      // Common factors of two are divided out of both values and gathered in obj6; the gcd is
      // later multiplied by this power of two.
      for (; BigNumber.IsOdd(h1) && BigNumber.IsOdd(h2); BigNumber.ShiftLeftOne(((BigNumber[]) obj6)[0]))
      {
        BigNumber.ShiftRightOne(h1);
        BigNumber.ShiftRightOne(h2);
      }
      BigNumber.CopyFrom(ref h3, h1);
      BigNumber.CopyFrom(ref h4, h2);
      BigNumber.SetZero(((BigNumber[]) obj3)[0]);
      BigNumber.SetZero(((BigNumber[]) obj4)[0]);
      ((BigNumber[]) obj5)[0].WordCount = 1;
      ((BigNumber[]) obj5)[0].Words[0] = 1u;
      do
      {
        // Halves u while it is even (IsOdd returns true for even values). If A and B are both even
        // they are halved directly; otherwise a is added to A and b subtracted from B first, which
        // keeps A·b + B·a equal to u. The loop on v below does the same for C and D.
        while (BigNumber.IsOdd(h3))
        {
          BigNumber.ShiftRightOne(h3);
          if (BigNumber.IsOdd(((BigNumber[]) obj2)[0]) && BigNumber.IsOdd(((BigNumber[]) obj3)[0]))
          {
            BigNumber.ShiftRightOne(((BigNumber[]) obj2)[0]);
            BigNumber.ShiftRightOne(((BigNumber[]) obj3)[0]);
          }
          else
          {
            BigNumber.Add(((BigNumber[]) obj2)[0], h2, ((BigNumber[]) obj1)[0]);
            BigNumber.SwapElements((BigNumber[]) obj2, (BigNumber[]) obj1);
            BigNumber.ShiftRightOne(((BigNumber[]) obj2)[0]);
            BigNumber.Subtract(((BigNumber[]) obj3)[0], h1, ((BigNumber[]) obj1)[0]);
            BigNumber.SwapElements((BigNumber[]) obj3, (BigNumber[]) obj1);
            BigNumber.ShiftRightOne(((BigNumber[]) obj3)[0]);
          }
        }
        while (BigNumber.IsOdd(h4))
        {
          BigNumber.ShiftRightOne(h4);
          if (BigNumber.IsOdd(((BigNumber[]) obj4)[0]) && BigNumber.IsOdd(((BigNumber[]) obj5)[0]))
          {
            BigNumber.ShiftRightOne(((BigNumber[]) obj4)[0]);
            BigNumber.ShiftRightOne(((BigNumber[]) obj5)[0]);
          }
          else
          {
            BigNumber.Add(((BigNumber[]) obj4)[0], h2, ((BigNumber[]) obj1)[0]);
            BigNumber.SwapElements((BigNumber[]) obj4, (BigNumber[]) obj1);
            BigNumber.ShiftRightOne(((BigNumber[]) obj4)[0]);
            BigNumber.Subtract(((BigNumber[]) obj5)[0], h1, ((BigNumber[]) obj1)[0]);
            BigNumber.SwapElements((BigNumber[]) obj5, (BigNumber[]) obj1);
            BigNumber.ShiftRightOne(((BigNumber[]) obj5)[0]);
          }
        }
        // Subtracts the smaller of u and v from the larger, along with its coefficient pair. This
        // repeats until u reaches zero, and then v holds the odd part of the gcd.
        if (BigNumber.IsGreater(h3, h4) || BigNumber.IsEqual(h3, h4))
        {
          BigNumber.Subtract(h3, h4, h3);
          BigNumber.Subtract(((BigNumber[]) obj2)[0], ((BigNumber[]) obj4)[0], ((BigNumber[]) obj1)[0]);
          BigNumber.SwapElements((BigNumber[]) obj2, (BigNumber[]) obj1);
          BigNumber.Subtract(((BigNumber[]) obj3)[0], ((BigNumber[]) obj5)[0], ((BigNumber[]) obj1)[0]);
          BigNumber.SwapElements((BigNumber[]) obj3, (BigNumber[]) obj1);
        }
        else
        {
          BigNumber.Subtract(h4, h3, h4);
          BigNumber.Subtract(((BigNumber[]) obj4)[0], ((BigNumber[]) obj2)[0], ((BigNumber[]) obj1)[0]);
          BigNumber.SwapElements((BigNumber[]) obj4, (BigNumber[]) obj1);
          BigNumber.Subtract(((BigNumber[]) obj5)[0], ((BigNumber[]) obj3)[0], ((BigNumber[]) obj1)[0]);
          BigNumber.SwapElements((BigNumber[]) obj5, (BigNumber[]) obj1);
        }
      }
      while (!BigNumber.IsZero(h3));
      BigNumber.Multiply(((BigNumber[]) obj6)[0], h4, ref ((BigNumber[]) obj1)[0]);
      BigNumber.SwapElements((BigNumber[]) obj6, (BigNumber[]) obj1);
      if (((BigNumber[]) obj6)[0] != h5)
        h5 = ((BigNumber[]) obj6)[0];
      // D can end up negative. Adding b keeps D·a congruent to the gcd modulo b and makes D
      // non-negative for the caller.
      while (!((BigNumber[]) obj5)[0].IsPositive)
      {
        BigNumber.Add(((BigNumber[]) obj5)[0], i, ((BigNumber[]) obj1)[0]);
        BigNumber.SwapElements((BigNumber[]) obj1, (BigNumber[]) obj5);
      }
      if (h6 != ((BigNumber[]) obj5)[0])
        h6 = ((BigNumber[]) obj5)[0];
      BigNumber.CopyFrom(ref m, h5);
      BigNumber.CopyFrom(ref n, h6);
    }

    /// <summary>
    /// Montgomery product p = h·i·2^(-32·o) mod m for o-word operands, with n = -m^-1 mod 2^32. p
    /// must be a different object from h and i, because p is zeroed first and reused as the
    /// accumulator.
    /// </summary>
    public static void MontgomeryMultiply(BigNumber h, BigNumber i, BigNumber m, uint n, int o, ref BigNumber p)
    {
      if (h.WordCount > (int) BigNumber.MaxWords || i.WordCount > (int) BigNumber.MaxWords || (m.WordCount > (int) BigNumber.MaxWords || o >= (int) BigNumber.MaxWords))
        throw new System.Security.Cryptography.CryptographicException(BigNumber.OverflowMessage);
      if (BigNumber.IsZero(m))
        throw new System.Security.Cryptography.CryptographicException(BigNumber.DivideByZeroMessage);
      for (int index = 0; index < o + 1; ++index)
        p.Words[index] = 0u;
      uint num1 = i.Words[0];
      for (int index1 = 0; index1 < o; ++index1)
      {
        uint num2 = h.Words[index1];
        // q is chosen so the low word of p + a_j·i + q·m is zero mod 2^32, so each round can drop
        // one word.
        uint num3 = (p.Words[0] + num2 * num1) * n;
        uint num4 = 0u;
        uint num5 = 0u;
        ulong num6 = (num2 & (ulong) uint.MaxValue) * (i.Words[0] & (ulong) uint.MaxValue);
        ulong num7 = (num3 & (ulong) uint.MaxValue) * (m.Words[0] & (ulong) uint.MaxValue);
        // Adding four 32-bit parts fits in a ulong. The low word of this first sum is zero by the
        // choice of q, so it is discarded. The next line keeps only the carries, as a low word
        // num5 and a high word num4.
        ulong num8 = (num6 & (ulong) uint.MaxValue) + (num7 & (ulong) uint.MaxValue) + (p.Words[0] & (ulong) uint.MaxValue) + (num5 & (ulong) uint.MaxValue);
        num8 = (num8 >> 32) + (num6 >> 32) + (num7 >> 32) + (num4 & (ulong) uint.MaxValue);
        num5 = (uint) num8;
        num4 = (uint) (num8 >> 32);

        int index2;
        // Each later word is written one slot lower than its source, which divides by 2^32 as the
        // round runs.
        for (index2 = 1; index2 < o; ++index2)
        {
          ulong num9 = (num2 & (ulong) uint.MaxValue) * (i.Words[index2] & (ulong) uint.MaxValue);
          ulong num10 = (num3 & (ulong) uint.MaxValue) * (m.Words[index2] & (ulong) uint.MaxValue);
          ulong num11 = (num9 & (ulong) uint.MaxValue) + (num10 & (ulong) uint.MaxValue) + (p.Words[index2] & (ulong) uint.MaxValue) + (num5 & (ulong) uint.MaxValue);
          p.Words[index2 - 1] = (uint) num11;
          ulong num12 = (num11 >> 32) + (num9 >> 32) + (num10 >> 32) + (num4 & (ulong) uint.MaxValue);
          num5 = (uint) num12;
          num4 = (uint) (num12 >> 32);
        }

        // The two carry words are added into the top two slots of p, which leaves o + 1 words for
        // the next round.
        ulong num13 = (p.Words[o] & (ulong) uint.MaxValue) + (num5 & (ulong) uint.MaxValue);
        p.Words[o - 1] = (uint) num13;
        ulong num14 = (num13 >> 32) + (num4 & (ulong) uint.MaxValue);
        p.Words[o] = (uint) num14;
      }
      p.WordCount = o + 1;
      BigNumber.TrimLeadingZeros(p);
      // After o rounds the sum is below 2m, so at most one subtraction of m is needed.
      if (BigNumber.IsGreater(p, m))
        BigNumber.Subtract(p, m, p);
      p.WordCount = o;
    }

    /// <summary>
    /// Word capacity of every instance, read when each Words array is allocated. Changing it
    /// affects only objects created afterwards.
    /// </summary>
    public static short MaxWords = 768;
    public static string OverflowMessage = "Number too large";
    public static string DivideByZeroMessage = "Division by zero";
    public static BigNumber Zero = new BigNumber();
  }
}
