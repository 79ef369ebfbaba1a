/*
 * Implements elliptic-curve arithmetic on BigNumber word arrays, with word 0 the least significant
 * word. One family works on integers modulo an odd modulus: add, subtract, halve, invert and
 * square roots, then point doubling, addition and scalar multiplication in affine and Jacobian
 * form. The other family works on GF(2) polynomials modulo a reduction polynomial, using XOR,
 * table-driven SquareSpread and carry-less multiplication. Every product passes through
 * ReduceByDegree or ReduceDispatch, where a reductionId selects a fixed-shape reduction and any
 * other id falls back to generic reduction. Most routines loop over exactly modulus.Length words,
 * and an x coordinate whose Length is 0 stands for the point at infinity.
 */
namespace Ciphers
{
  /// <summary>
  /// Holds only static methods; its one piece of shared state is the read-only SpreadTable. Many
  /// methods take scratch BigNumbers (scratch1, scratch2, term, sum, high, scratch) and overwrite
  /// them freely, so callers must not keep data in them. Callers must also size Words to hold
  /// double-width products plus one spare word.
  /// </summary>
  internal sealed class BinaryFieldArithmetic
  {
    /// <summary>
    /// Despite its name, reduces a value of up to 12 words to 6 words. The word pattern below folds
    /// the high half using the congruence 2^192 ≡ 2^64 + 1 modulo the modulus, so the result is
    /// right only for a modulus where that holds. Three folded terms are added to the low half,
    /// trailing zero words are trimmed, and the modulus is subtracted until the sum is no longer
    /// greater. sum and term are caller scratch.
    /// </summary>
    public static void Multiply6Words(BigNumber value, BigNumber modulus, BigNumber sum, BigNumber term)
    {
      // Words from Length up to index 11 are zeroed so the fixed-index reads below see zeros, not
      // leftovers, for a value shorter than 12 words.
      for (int index = value.Length; index < 12; index++)
      {
        value.Words[index] = 0U;
      }
      sum.Words[0] = value.Words[0];
      sum.Words[1] = value.Words[1];
      sum.Words[2] = value.Words[2];
      sum.Words[3] = value.Words[3];
      sum.Words[4] = value.Words[4];
      sum.Words[5] = value.Words[5];
      sum.Length = 6;
      // Words 6–7 sit at 2^192 ≡ 2^64 + 1, so they are added both at offset 0 and at offset 64
      // bits (word 2).
      term.Words[0] = value.Words[6];
      term.Words[1] = value.Words[7];
      term.Words[2] = value.Words[6];
      term.Words[3] = value.Words[7];
      term.Length = 4;
      BigNumber.Add(sum, term, sum);
      // Words 8–9 sit at 2^256 = 2^64·2^192 ≡ 2^128 + 2^64, so they land in words 2–3 and 4–5,
      // with words 0–1 zero.
      term.Words[0] = 0U;
      term.Words[1] = 0U;
      term.Words[2] = value.Words[8];
      term.Words[3] = value.Words[9];
      term.Words[4] = value.Words[8];
      term.Words[5] = value.Words[9];
      term.Length = 6;
      BigNumber.Add(sum, term, sum);
      // Words 10–11 sit at 2^320 ≡ 2^128·(2^64 + 1) = 2^192 + 2^128 ≡ 2^128 + 2^64 + 1, so they
      // appear in all three word pairs.
      term.Words[0] = value.Words[10];
      term.Words[1] = value.Words[11];
      term.Words[2] = value.Words[10];
      term.Words[3] = value.Words[11];
      term.Words[4] = value.Words[10];
      term.Words[5] = value.Words[11];
      term.Length = 6;
      BigNumber.Add(sum, term, sum);
      // Trailing zero words are trimmed so IsGreater compares true magnitudes. top stops at 0, so
      // a zero sum keeps Length 1.
      int top = sum.Length - 1;
      while (top > 0 && sum.Words[top] == 0U)
      {
        top--;
      }
      sum.Length = top + 1;
      // The low half plus three terms of at most 192 bits each stays below 4·2^192, so only a few
      // subtractions of a modulus near 2^192 are needed.
      while (BigNumber.IsGreater(sum, modulus))
      {
        BigNumber.Subtract(sum, modulus, sum);
      }
      BigNumber.Assign(ref value, sum);
    }

    /// <summary>
    /// Despite its name, reduces a value of up to 14 words to 7 words using 2^224 ≡ 2^96 − 1 modulo
    /// the modulus. Two terms are added to the low seven words, then two are subtracted. Before
    /// each subtraction the modulus is added when the term is larger, so the unsigned Subtract does
    /// not go below zero. sum and term are caller scratch.
    /// </summary>
    public static void Multiply7Words(BigNumber value, BigNumber modulus, BigNumber sum, BigNumber term)
    {
      for (int index = value.Length; index < 14; index++)
      {
        value.Words[index] = 0U;
      }
      sum.Length = 7;
      term.Length = 7;
      sum.Words[0] = value.Words[0];
      sum.Words[1] = value.Words[1];
      sum.Words[2] = value.Words[2];
      sum.Words[3] = value.Words[3];
      sum.Words[4] = value.Words[4];
      sum.Words[5] = value.Words[5];
      sum.Words[6] = value.Words[6];
      // First added term: words 7–10 moved up three words (·2^96), from A·2^224 ≡ A·2^96 − A.
      term.Words[0] = 0U;
      term.Words[1] = 0U;
      term.Words[2] = 0U;
      term.Words[3] = value.Words[7];
      term.Words[4] = value.Words[8];
      term.Words[5] = value.Words[9];
      term.Words[6] = value.Words[10];
      BigNumber.Add(sum, term, sum);
      // Second added term: words 11–13 at word 3. Words 0–2 of term are still zero from the
      // previous term, so this step depends on running after it.
      term.Words[3] = value.Words[11];
      term.Words[4] = value.Words[12];
      term.Words[5] = value.Words[13];
      term.Words[6] = 0U;
      BigNumber.Add(sum, term, sum);
      // First subtracted term: words 7–13 at offset 0, the −A part of every high word.
      term.Words[0] = value.Words[7];
      term.Words[1] = value.Words[8];
      term.Words[2] = value.Words[9];
      term.Words[3] = value.Words[10];
      term.Words[4] = value.Words[11];
      term.Words[5] = value.Words[12];
      term.Words[6] = value.Words[13];
      // term is trimmed before the comparison so zero top words do not affect IsGreater.
      int top = term.Length - 1;
      while (top > 0 && term.Words[top] == 0U)
      {
        top--;
      }
      term.Length = top + 1;
      // Adding the modulus once keeps sum − term non-negative whenever term < sum + modulus. The
      // value stays congruent, because adding the modulus does not change the residue.
      if (BigNumber.IsGreater(term, sum))
      {
        BigNumber.Add(sum, modulus, sum);
      }
      BigNumber.Subtract(sum, term, sum);
      // Second subtracted term: words 11–13 at offset 0, from 2^352 ≡ 2^224 − 2^128 ≡ 2^96 − 1 −
      // 2^128. Only words 0–2 can be nonzero here, so the trim scan starts at top = 2.
      term.Words[0] = value.Words[11];
      term.Words[1] = value.Words[12];
      term.Words[2] = value.Words[13];
      term.Words[3] = 0U;
      term.Words[4] = 0U;
      term.Words[5] = 0U;
      term.Words[6] = 0U;
      top = 2;
      while (top > 0 && term.Words[top] == 0U)
      {
        top--;
      }
      term.Length = top + 1;
      if (BigNumber.IsGreater(term, sum))
      {
        BigNumber.Add(sum, modulus, sum);
      }
      BigNumber.Subtract(sum, term, sum);
      // Final trim and range step, the same as in Multiply6Words.
      top = sum.Length - 1;
      while (top > 0 && sum.Words[top] == 0U)
      {
        top--;
      }
      sum.Length = top + 1;
      while (BigNumber.IsGreater(sum, modulus))
      {
        BigNumber.Subtract(sum, modulus, sum);
      }
      BigNumber.Assign(ref value, sum);
    }

    /// <summary>
    /// Despite its name, reduces a value of up to 16 words to 8 words with a fixed signed mix of
    /// rearranged high words: two terms added twice, two added once and four subtracted. Each
    /// subtraction uses the same trim, compare, add-modulus and subtract sequence as
    /// Multiply7Words. The exact word order in every term must be kept, since each position carries
    /// the weight the congruence needs. sum and term are caller scratch.
    /// </summary>
    public static void Multiply8Words(BigNumber value, BigNumber modulus, BigNumber sum, BigNumber term)
    {
      for (int index = value.Length; index < 16; index++)
      {
        value.Words[index] = 0U;
      }
      sum.Length = 8;
      term.Length = 8;
      sum.Words[0] = value.Words[0];
      sum.Words[1] = value.Words[1];
      sum.Words[2] = value.Words[2];
      sum.Words[3] = value.Words[3];
      sum.Words[4] = value.Words[4];
      sum.Words[5] = value.Words[5];
      sum.Words[6] = value.Words[6];
      sum.Words[7] = value.Words[7];
      // Words 11–15 are placed from word 3 up. The term is added twice instead of being shifted,
      // which doubles it without an extra buffer.
      term.Words[0] = 0U;
      term.Words[1] = 0U;
      term.Words[2] = 0U;
      term.Words[3] = value.Words[11];
      term.Words[4] = value.Words[12];
      term.Words[5] = value.Words[13];
      term.Words[6] = value.Words[14];
      term.Words[7] = value.Words[15];
      BigNumber.Add(sum, term, sum);
      BigNumber.Add(sum, term, sum);
      // Words 12–15 from word 3 with word 7 zero, also added twice. Words 0–2 are reset to zero
      // explicitly.
      term.Words[0] = 0U;
      term.Words[1] = 0U;
      term.Words[2] = 0U;
      term.Words[3] = value.Words[12];
      term.Words[4] = value.Words[13];
      term.Words[5] = value.Words[14];
      term.Words[6] = value.Words[15];
      term.Words[7] = 0U;
      BigNumber.Add(sum, term, sum);
      BigNumber.Add(sum, term, sum);
      // Once-added term: words 8–10 low, words 14–15 high, with the middle zeroed.
      term.Words[0] = value.Words[8];
      term.Words[1] = value.Words[9];
      term.Words[2] = value.Words[10];
      term.Words[3] = 0U;
      term.Words[4] = 0U;
      term.Words[5] = 0U;
      term.Words[6] = value.Words[14];
      term.Words[7] = value.Words[15];
      BigNumber.Add(sum, term, sum);
      // Once-added term with an irregular order (word 13 twice, word 8 on top), written out word
      // by word.
      term.Words[0] = value.Words[9];
      term.Words[1] = value.Words[10];
      term.Words[2] = value.Words[11];
      term.Words[3] = value.Words[13];
      term.Words[4] = value.Words[14];
      term.Words[5] = value.Words[15];
      term.Words[6] = value.Words[13];
      term.Words[7] = value.Words[8];
      BigNumber.Add(sum, term, sum);
      // First of four subtracted terms. Every word of term is written here, so nothing leaks in
      // from the additions.
      term.Words[0] = value.Words[11];
      term.Words[1] = value.Words[12];
      term.Words[2] = value.Words[13];
      term.Words[3] = 0U;
      term.Words[4] = 0U;
      term.Words[5] = 0U;
      term.Words[6] = value.Words[8];
      term.Words[7] = value.Words[10];
      // The trim starts at 7 because any of the eight words may be nonzero, and term.Length must
      // match its highest nonzero word for IsGreater.
      int top = 7;
      while (top > 0 && term.Words[top] == 0U)
      {
        top--;
      }
      term.Length = top + 1;
      // The modulus is added when term exceeds sum, so the next Subtract does not wrap.
      if (BigNumber.IsGreater(term, sum))
      {
        BigNumber.Add(sum, modulus, sum);
      }
      BigNumber.Subtract(sum, term, sum);
      // Second subtracted term, with words 4–5 zero.
      term.Words[0] = value.Words[12];
      term.Words[1] = value.Words[13];
      term.Words[2] = value.Words[14];
      term.Words[3] = value.Words[15];
      term.Words[4] = 0U;
      term.Words[5] = 0U;
      term.Words[6] = value.Words[9];
      term.Words[7] = value.Words[11];
      top = 7;
      while (top > 0 && term.Words[top] == 0U)
      {
        top--;
      }
      term.Length = top + 1;
      if (BigNumber.IsGreater(term, sum))
      {
        BigNumber.Add(sum, modulus, sum);
      }
      BigNumber.Subtract(sum, term, sum);
      // Third subtracted term, with word 6 zero.
      term.Words[0] = value.Words[13];
      term.Words[1] = value.Words[14];
      term.Words[2] = value.Words[15];
      term.Words[3] = value.Words[8];
      term.Words[4] = value.Words[9];
      term.Words[5] = value.Words[10];
      term.Words[6] = 0U;
      term.Words[7] = value.Words[12];
      top = 7;
      while (top > 0 && term.Words[top] == 0U)
      {
        top--;
      }
      term.Length = top + 1;
      if (BigNumber.IsGreater(term, sum))
      {
        BigNumber.Add(sum, modulus, sum);
      }
      BigNumber.Subtract(sum, term, sum);
      // Fourth subtracted term, with words 2 and 6 zero.
      term.Words[0] = value.Words[14];
      term.Words[1] = value.Words[15];
      term.Words[2] = 0U;
      term.Words[3] = value.Words[9];
      term.Words[4] = value.Words[10];
      term.Words[5] = value.Words[11];
      term.Words[6] = 0U;
      term.Words[7] = value.Words[13];
      top = 7;
      while (top > 0 && term.Words[top] == 0U)
      {
        top--;
      }
      term.Length = top + 1;
      if (BigNumber.IsGreater(term, sum))
      {
        BigNumber.Add(sum, modulus, sum);
      }
      BigNumber.Subtract(sum, term, sum);
      // Final trim, then the modulus is subtracted while sum is greater, leaving an 8-word-range
      // result copied back into value.
      top = sum.Length - 1;
      while (top > 0 && sum.Words[top] == 0U)
      {
        top--;
      }
      sum.Length = top + 1;
      while (BigNumber.IsGreater(sum, modulus))
      {
        BigNumber.Subtract(sum, modulus, sum);
      }
      BigNumber.Assign(ref value, sum);
    }

    /// <summary>
    /// Despite its name, reduces a value of up to 24 words to 12 words. The low half is combined
    /// with one doubled term, five added terms and three subtracted terms, each built from the high
    /// words 12–23. Several terms overwrite only some words and rely on zeros left by the term
    /// before, so the statement order must be kept. sum and term are caller scratch.
    /// </summary>
    public static void Multiply12Words(BigNumber value, BigNumber modulus, BigNumber sum, BigNumber term)
    {
      for (int index = value.Length; index < 24; index++)
      {
        value.Words[index] = 0U;
      }
      sum.Length = 12;
      term.Length = 12;
      sum.Words[0] = value.Words[0];
      sum.Words[1] = value.Words[1];
      sum.Words[2] = value.Words[2];
      sum.Words[3] = value.Words[3];
      sum.Words[4] = value.Words[4];
      sum.Words[5] = value.Words[5];
      sum.Words[6] = value.Words[6];
      sum.Words[7] = value.Words[7];
      sum.Words[8] = value.Words[8];
      sum.Words[9] = value.Words[9];
      sum.Words[10] = value.Words[10];
      sum.Words[11] = value.Words[11];
      // Words 21–23 at word 4, added twice to double them.
      term.Words[0] = 0U;
      term.Words[1] = 0U;
      term.Words[2] = 0U;
      term.Words[3] = 0U;
      term.Words[4] = value.Words[21];
      term.Words[5] = value.Words[22];
      term.Words[6] = value.Words[23];
      term.Words[7] = 0U;
      term.Words[8] = 0U;
      term.Words[9] = 0U;
      term.Words[10] = 0U;
      term.Words[11] = 0U;
      BigNumber.Add(sum, term, sum);
      BigNumber.Add(sum, term, sum);
      // The whole high half (words 12–23) added at offset 0.
      term.Words[0] = value.Words[12];
      term.Words[1] = value.Words[13];
      term.Words[2] = value.Words[14];
      term.Words[3] = value.Words[15];
      term.Words[4] = value.Words[16];
      term.Words[5] = value.Words[17];
      term.Words[6] = value.Words[18];
      term.Words[7] = value.Words[19];
      term.Words[8] = value.Words[20];
      term.Words[9] = value.Words[21];
      term.Words[10] = value.Words[22];
      term.Words[11] = value.Words[23];
      BigNumber.Add(sum, term, sum);
      // The high half rotated by three words: words 21–23 first, then words 12–20.
      term.Words[0] = value.Words[21];
      term.Words[1] = value.Words[22];
      term.Words[2] = value.Words[23];
      term.Words[3] = value.Words[12];
      term.Words[4] = value.Words[13];
      term.Words[5] = value.Words[14];
      term.Words[6] = value.Words[15];
      term.Words[7] = value.Words[16];
      term.Words[8] = value.Words[17];
      term.Words[9] = value.Words[18];
      term.Words[10] = value.Words[19];
      term.Words[11] = value.Words[20];
      BigNumber.Add(sum, term, sum);
      // Word 23 at word 1, word 20 at word 3 and words 12–19 from word 4, with words 0 and 2 zero.
      term.Words[0] = 0U;
      term.Words[1] = value.Words[23];
      term.Words[2] = 0U;
      term.Words[3] = value.Words[20];
      term.Words[4] = value.Words[12];
      term.Words[5] = value.Words[13];
      term.Words[6] = value.Words[14];
      term.Words[7] = value.Words[15];
      term.Words[8] = value.Words[16];
      term.Words[9] = value.Words[17];
      term.Words[10] = value.Words[18];
      term.Words[11] = value.Words[19];
      BigNumber.Add(sum, term, sum);
      // Only words 1 and 3–11 are rewritten. Words 0 and 2 still hold the zeros set at the
      // previous term, giving words 20–23 at words 4–7.
      term.Words[1] = 0U;
      term.Words[3] = 0U;
      term.Words[4] = value.Words[20];
      term.Words[5] = value.Words[21];
      term.Words[6] = value.Words[22];
      term.Words[7] = value.Words[23];
      term.Words[8] = 0U;
      term.Words[9] = 0U;
      term.Words[10] = 0U;
      term.Words[11] = 0U;
      BigNumber.Add(sum, term, sum);
      // Words 1 and 2 are not rewritten and remain zero from the previous two terms. The result is
      // word 20 at word 0 and words 21–23 at words 3–5.
      term.Words[0] = value.Words[20];
      term.Words[3] = value.Words[21];
      term.Words[4] = value.Words[22];
      term.Words[5] = value.Words[23];
      term.Words[6] = 0U;
      term.Words[7] = 0U;
      term.Words[8] = 0U;
      term.Words[9] = 0U;
      term.Words[10] = 0U;
      term.Words[11] = 0U;
      BigNumber.Add(sum, term, sum);
      // First subtracted term: word 23 at word 0, followed by words 12–22.
      term.Words[0] = value.Words[23];
      term.Words[1] = value.Words[12];
      term.Words[2] = value.Words[13];
      term.Words[3] = value.Words[14];
      term.Words[4] = value.Words[15];
      term.Words[5] = value.Words[16];
      term.Words[6] = value.Words[17];
      term.Words[7] = value.Words[18];
      term.Words[8] = value.Words[19];
      term.Words[9] = value.Words[20];
      term.Words[10] = value.Words[21];
      term.Words[11] = value.Words[22];
      int top = 11;
      while (top > 0 && term.Words[top] == 0U)
      {
        top--;
      }
      term.Length = top + 1;
      if (BigNumber.IsGreater(term, sum))
      {
        BigNumber.Add(sum, modulus, sum);
      }
      BigNumber.Subtract(sum, term, sum);
      // Second subtracted term: words 20–23 at words 1–4.
      term.Words[0] = 0U;
      term.Words[1] = value.Words[20];
      term.Words[2] = value.Words[21];
      term.Words[3] = value.Words[22];
      term.Words[4] = value.Words[23];
      term.Words[5] = 0U;
      term.Words[6] = 0U;
      term.Words[7] = 0U;
      term.Words[8] = 0U;
      term.Words[9] = 0U;
      term.Words[10] = 0U;
      term.Words[11] = 0U;
      top = 11;
      while (top > 0 && term.Words[top] == 0U)
      {
        top--;
      }
      term.Length = top + 1;
      if (BigNumber.IsGreater(term, sum))
      {
        BigNumber.Add(sum, modulus, sum);
      }
      BigNumber.Subtract(sum, term, sum);
      // Third subtracted term. Word 0 is still zero from the previous term, and word 23 is placed
      // at both word 3 and word 4.
      term.Words[1] = 0U;
      term.Words[2] = 0U;
      term.Words[3] = value.Words[23];
      term.Words[4] = value.Words[23];
      term.Words[5] = 0U;
      term.Words[6] = 0U;
      term.Words[7] = 0U;
      term.Words[8] = 0U;
      term.Words[9] = 0U;
      term.Words[10] = 0U;
      term.Words[11] = 0U;
      top = 11;
      while (top > 0 && term.Words[top] == 0U)
      {
        top--;
      }
      term.Length = top + 1;
      if (BigNumber.IsGreater(term, sum))
      {
        BigNumber.Add(sum, modulus, sum);
      }
      BigNumber.Subtract(sum, term, sum);
      // Final trim and range step, the same as in the smaller reductions.
      top = sum.Length - 1;
      while (top > 0 && sum.Words[top] == 0U)
      {
        top--;
      }
      sum.Length = top + 1;
      while (BigNumber.IsGreater(sum, modulus))
      {
        BigNumber.Subtract(sum, modulus, sum);
      }
      BigNumber.Assign(ref value, sum);
    }

    /// <summary>
    /// Reduces a value of up to 34 words using 2^521 ≡ 1 modulo the modulus. Bits from position 521
    /// upward are shifted down into high, value is cut to its low 521 bits, the two parts are
    /// added, and the modulus is subtracted while value is greater. The result is left in value.
    /// value.Words needs at least 35 slots, and high is caller scratch of 17 words.
    /// </summary>
    public static void ReduceWide34(BigNumber value, BigNumber modulus, BigNumber high)
    {
      // Words from Length through index 34 are zeroed because the shift loop reads words up to
      // index 33.
      for (int index = value.Length; index < 35; index++)
      {
        value.Words[index] = 0U;
      }
      high.Length = 17;
      for (int index = 0; index < 17; index++)
      {
        // Bit 9 of word 16 is bit 16·32 + 9 = 521, so each high word joins the top 23 bits of word
        // index+16 with the low 9 bits of word index+17. For index 0, high[0] = (w16 >> 9) | (w17
        // << 23).
        high.Words[index] = (value.Words[index + 16] >> 9 | value.Words[index + 17] << 23);
      }
      // The mask 511 keeps bits 512–520, so value holds exactly bits 0–520 before the high words
      // above are cleared.
      value.Words[16] = (value.Words[16] & 511U);
      for (int index = 17; index < 34; index++)
      {
        value.Words[index] = 0U;
      }
      value.Length = 17;
      // Since 2^521 ≡ 1, low + high is congruent to the input. Both parts are below 2^521, so the
      // sum is below 2^522 and needs at most a couple of subtractions.
      BigNumber.Add(value, high, value);
      int top = value.Length - 1;
      while (top > 0 && value.Words[top] == 0U)
      {
        top--;
      }
      value.Length = top + 1;
      while (BigNumber.IsGreater(value, modulus))
      {
        BigNumber.Subtract(value, modulus, value);
      }
    }

    /// <summary>
    /// Reduces a GF(2) polynomial held in up to 11 words to 6 words in place, with the shifts
    /// folding by x^163 ≡ x^7 + x^6 + x^3 + 1. Words above index 10 are not read, and Length ends
    /// at 6.
    /// </summary>
    public static void ReduceWide10(BigNumber value)
    {
      // The order runs from high to low because folding word i writes words i−6 through i−4. For
      // example, word 10 touches word 6, which must itself be folded later in the loop.
      for (int index = 10; index >= 6; index--)
      {
        // Word i starts at bit 32i = 163 + 32(i−6) + 29, so its bits reappear at offsets 29, 32,
        // 35 and 36 above word i−6. That gives <<29 into i−6 with the >>3 spill in i−5, the whole
        // word in i−5, and <<3 and <<4 in i−5 with >>29 and >>28 spills into i−4.
        uint word = value.Words[index];
        value.Words[index - 6] ^= word << 29;
        value.Words[index - 5] = (value.Words[index - 5] ^ (word << 4 ^ word << 3 ^ word ^ word >> 3));
        value.Words[index - 4] = (value.Words[index - 4] ^ (word >> 28 ^ word >> 29));
      }
      // Word 5 from bit 3 up (bits 163–191) is folded the same way straight into words 0 and 1.
      // top has at most 29 bits, so only the <<7 and <<6 parts can pass bit 31, and >>25 and >>26
      // carry those bits into word 1.
      uint top = value.Words[5] >> 3;
      value.Words[0] = (value.Words[0] ^ (top << 7 ^ top << 6 ^ top << 3 ^ top));
      value.Words[1] ^= top >> 25 ^ top >> 26;
      // Only the low three bits of word 5 (bits 160–162) remain, so the degree ends up below 163.
      value.Words[5] &= 7U;
      // The words above the reduced width are cleared, so callers that read the full buffer see
      // zeros.
      for (int index = 6; index < value.Length; index++)
      {
        value.Words[index] = 0U;
      }
      value.Length = 6;
    }

    /// <summary>
    /// Reduces a GF(2) polynomial of up to 16 words to 8 words in place, folding by x^233 ≡ x^74 +
    /// 1.
    /// </summary>
    public static void ReduceWide15(BigNumber value)
    {
      for (int index = 15; index >= 8; index--)
      {
        // Word i starts at 233 + 32(i−8) + 23, giving <<23 into i−8 and >>9 into i−7 for the
        // constant term. For the x^74 term the offset is 23 + 74 = 97 = 3·32 + 1, giving <<1 into
        // i−5 and >>31 into i−4.
        uint word = value.Words[index];
        value.Words[index - 8] ^= word << 23;
        value.Words[index - 7] ^= word >> 9;
        value.Words[index - 5] ^= word << 1;
        value.Words[index - 4] ^= word >> 31;
      }
      // Bits 233 and up of word 7 are folded directly: the constant term goes into word 0, and
      // x^74 = x^64·x^10 splits as <<10 into word 2 and >>22 into word 3.
      uint top = value.Words[7] >> 9;
      value.Words[0] ^= top;
      value.Words[2] ^= top << 10;
      value.Words[3] ^= top >> 22;
      // The mask 511 keeps bits 224–232.
      value.Words[7] &= 511U;
      for (int index = 8; index < value.Length; index++)
      {
        value.Words[index] = 0U;
      }
      value.Length = 8;
    }

    /// <summary>
    /// Reduces a GF(2) polynomial of up to 18 words to 9 words in place, folding by x^283 ≡ x^12 +
    /// x^7 + x^5 + 1. Word i starts at 283 + 32(i−9) + 5, so offsets 5, 10, 12 and 17 go into word
    /// i−9, with spills of 27, 22, 20 and 15 bits into word i−8.
    /// </summary>
    public static void ReduceWide17(BigNumber value)
    {
      for (int index = 17; index >= 9; index--)
      {
        uint word = value.Words[index];
        value.Words[index - 9] = (value.Words[index - 9] ^ (word << 5 ^ word << 10 ^ word << 12 ^ word << 17));
        value.Words[index - 8] = (value.Words[index - 8] ^ (word >> 27 ^ word >> 22 ^ word >> 20 ^ word >> 15));
      }
      // top holds only 5 bits, so even top << 12 fits in 17 bits and nothing spills into word 1.
      uint top = value.Words[8] >> 27;
      value.Words[0] ^= (top ^ top << 5 ^ top << 7 ^ top << 12);
      // The mask 2^27 − 1 keeps bits 256–282.
      value.Words[8] &= 134217727U;
      for (int index = 9; index < value.Length; index++)
      {
        value.Words[index] = 0U;
      }
      value.Length = 9;
    }

    /// <summary>
    /// Reduces a GF(2) polynomial of up to 26 words to 13 words in place, folding by x^409 ≡ x^87 +
    /// 1. Word i starts at 409 + 32(i−13) + 7: the constant term gives &lt;&lt;7 and &gt;&gt;25,
    /// and 7 + 87 = 94 = 64 + 30 gives &lt;&lt;30 into i−11 and &gt;&gt;2 into i−10.
    /// </summary>
    public static void ReduceWide25(BigNumber value)
    {
      for (int index = 25; index >= 13; index--)
      {
        uint word = value.Words[index];
        value.Words[index - 13] ^= word << 7;
        value.Words[index - 12] ^= word >> 25;
        value.Words[index - 11] ^= word << 30;
        value.Words[index - 10] ^= word >> 2;
      }
      // top has 7 bits, and x^87 = x^64·x^23 puts it in word 2 shifted by 23. That uses at most 30
      // bits, so word 3 is untouched.
      uint top = value.Words[12] >> 25;
      value.Words[0] ^= top;
      value.Words[2] ^= top << 23;
      // The mask 2^25 − 1 keeps bits 384–408.
      value.Words[12] &= 33554431U;
      for (int index = 13; index < value.Length; index++)
      {
        value.Words[index] = 0U;
      }
      value.Length = 13;
    }

    /// <summary>
    /// Reduces a GF(2) polynomial of up to 36 words to 18 words in place, folding by x^571 ≡ x^10 +
    /// x^5 + x^2 + 1. Word i starts at 571 + 32(i−18) + 5, so the four terms sit at offsets 5, 7,
    /// 10 and 15 in word i−18, with matching right-shift spills into word i−17.
    /// </summary>
    public static void ReduceWide35(BigNumber value)
    {
      for (int index = 35; index >= 18; index--)
      {
        uint word = value.Words[index];
        value.Words[index - 18] = (value.Words[index - 18] ^ (word << 5 ^ word << 7 ^ word << 10 ^ word << 15));
        value.Words[index - 17] = (value.Words[index - 17] ^ (word >> 27 ^ word >> 25 ^ word >> 22 ^ word >> 17));
      }
      // top has 5 bits, so top << 10 stays within word 0.
      uint top = value.Words[17] >> 27;
      value.Words[0] ^= (top ^ top << 2 ^ top << 5 ^ top << 10);
      // The mask 2^27 − 1 keeps bits 544–570.
      value.Words[17] &= 134217727U;
      for (int index = 18; index < value.Length; index++)
      {
        value.Words[index] = 0U;
      }
      value.Length = 18;
    }

    /// <summary>
    /// Makes value zero with the same word count as modulus, so later width-based loops read
    /// defined words.
    /// </summary>
    public static void SetZeroLike(ref BigNumber value, BigNumber modulus)
    {
      value.Length = modulus.Length;
      for (int index = 0; index < value.Length; index++)
      {
        value.Words[index] = 0U;
      }
    }

    /// <summary>
    /// Makes value the constant 1 at the modulus width.
    /// </summary>
    public static void SetOne(ref BigNumber value, BigNumber modulus)
    {
      value.Length = modulus.Length;
      value.Words[0] = 1U;
      for (int index = 1; index < value.Length; index++)
      {
        value.Words[index] = 0U;
      }
    }

    /// <summary>
    /// Clears words 1 and up before writing word 0, so passing word = 0 yields zero at the modulus
    /// width.
    /// </summary>
    public static void SetWord(ref BigNumber value, BigNumber modulus, uint word)
    {
      value.Length = modulus.Length;
      for (int index = 1; index < value.Length; index++)
      {
        value.Words[index] = 0U;
      }
      value.Words[0] = word;
    }

    /// <summary>
    /// Tests for 1 over exactly modulus.Length words and ignores value.Length, so stale words
    /// beyond the modulus width do not count.
    /// </summary>
    public static bool IsOne(BigNumber value, BigNumber modulus)
    {
      bool result;
      if (value.Words[0] != 1U)
      {
        result = false;
      }
      else
      {
        for (int index = 1; index < modulus.Length; index++)
        {
          if (value.Words[index] != 0U)
          {
            return false;
          }
        }
        result = true;
      }
      return result;
    }

    /// <summary>
    /// Tests for zero over exactly modulus.Length words and ignores value.Length.
    /// </summary>
    public static bool IsZero(BigNumber value, BigNumber modulus)
    {
      for (int index = 0; index < modulus.Length; index++)
      {
        if (value.Words[index] != 0U)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Multiplies value by itself through MultiplyAndReduce; scratch1 and scratch2 are overwritten.
    /// </summary>
    public static void MultiplyField(BigNumber value, BigNumber modulus, BigNumber scratch1, BigNumber scratch2, int reductionId, ref BigNumber result)
    {
      BinaryFieldArithmetic.MultiplyAndReduce(value, value, modulus, scratch1, scratch2, reductionId, ref result);
    }

    /// <summary>
    /// Forms the full product with BigNumber.Multiply into result, then reduces it in place with
    /// ReduceByDegree, which pads it to modulus.Length words.
    /// </summary>
    public static void MultiplyAndReduce(BigNumber left, BigNumber right, BigNumber modulus, BigNumber scratch1, BigNumber scratch2, int reductionId, ref BigNumber result)
    {
      BigNumber.Multiply(left, right, ref result);
      BinaryFieldArithmetic.ReduceByDegree(ref result, modulus, scratch1, scratch2, reductionId);
    }

    /// <summary>
    /// Ids 24833–24837 each route to a reduction that works only for the one modulus shape built
    /// into it; any other id uses BigNumber.Mod. The special routines take value and write their
    /// result back through BigNumber.Assign on their own parameter.
    /// </summary>
    public static void ReduceByDegree(ref BigNumber value, BigNumber modulus, BigNumber scratch1, BigNumber scratch2, int reductionId)
    {
      switch (reductionId)
      {
        case 24833:
          BinaryFieldArithmetic.Multiply6Words(value, modulus, scratch1, scratch2);
          break;
        case 24834:
          BinaryFieldArithmetic.Multiply7Words(value, modulus, scratch1, scratch2);
          break;
        case 24835:
          BinaryFieldArithmetic.Multiply8Words(value, modulus, scratch1, scratch2);
          break;
        case 24836:
          BinaryFieldArithmetic.Multiply12Words(value, modulus, scratch1, scratch2);
          break;
        case 24837:
          BinaryFieldArithmetic.ReduceWide34(value, modulus, scratch1);
          break;
        default:
          // The generic path reduces into scratch1 and then copies back into value.
          BigNumber.Mod(value, modulus, ref scratch1);
          BigNumber.Assign(ref value, scratch1);
          break;
      }
      // Every path ends here: the result is zero-padded to modulus.Length words. For example, a
      // 3-word remainder with a 6-word modulus gets words 3–5 zeroed, so word-wise routines such
      // as AddWords read defined words.
      for (int index = value.Length; index < modulus.Length; index++)
      {
        value.Words[index] = 0U;
      }
      value.Length = modulus.Length;
    }

    /// <summary>
    /// Compares the top modulus.Length words from most significant down and returns 1, −1 or 0.
    /// Length fields are ignored, so both inputs must be padded to the modulus width.
    /// </summary>
    public static int CompareWords(BigNumber left, BigNumber right, BigNumber modulus)
    {
      for (int index = modulus.Length - 1; index >= 0; index--)
      {
        if (left.Words[index] != right.Words[index])
        {
          return (left.Words[index] > right.Words[index]) ? 1 : -1;
        }
      }
      return 0;
    }

    /// <summary>
    /// Passes value, exponent and modulus to BigNumber.ModInverse and pads the result to the
    /// modulus width. TrySolveQuadratic uses it with computed exponents and checks every candidate
    /// by squaring, so a wrong result shows up as a failed check.
    /// </summary>
    public static void ShiftAccumulate(BigNumber value, BigNumber exponent, BigNumber modulus, ref BigNumber result)
    {
      BigNumber.ModInverse(value, exponent, modulus, ref result);
      for (int index = result.Length; index < modulus.Length; index++)
      {
        result.Words[index] = 0U;
      }
      result.Length = modulus.Length;
    }

    /// <summary>
    /// Computes (left + right) mod modulus for inputs already below modulus. The sum is then below
    /// 2·modulus, so one conditional subtraction brings it into range.
    /// </summary>
    public static void AddWords(BigNumber left, BigNumber right, BigNumber modulus, ref BigNumber result)
    {
      uint carry = 0U;
      for (int index = 0; index < modulus.Length; index++)
      {
        // Each word is split into 31 low bits and a top bit so that no uint addition can overflow.
        // Bit 31 of sum plus both top bits gives 0–3; its low bit becomes result bit 31 and its
        // high bit the next carry. Example: 0xFFFFFFFF + 1 gives sum = 0x80000000 and carry = 2,
        // so the word is 0 and carry 1 moves on.
        uint sum = (left.Words[index] & 2147483647U) + (right.Words[index] & 2147483647U) + carry;
        carry = (left.Words[index] >> 31) + (right.Words[index] >> 31) + (sum >> 31);
        result.Words[index] = ((sum & 2147483647U) | carry << 31);
        carry >>= 1;
      }
      // The subtraction runs when a carry left the top word or the stored words are at least
      // modulus.
      if (carry != 0U || BinaryFieldArithmetic.CompareWords(result, modulus, modulus) >= 0)
      {
        // borrow is either 0 or all ones. When it is set and a word equals the modulus word, it
        // stays set because result − word − 1 wraps. After a lost top carry the final borrow
        // cancels that carry, since word arithmetic wraps modulo 2^(32·n).
        uint borrow = 0U;
        for (int index = 0; index < modulus.Length; index++)
        {
          uint word = modulus.Words[index];
          if (borrow != 0U)
          {
            if (result.Words[index] > word)
            {
              borrow = 0U;
            }
            result.Words[index] = (result.Words[index] - word - 1U);
          }
          else
          {
            if (result.Words[index] < word)
            {
              borrow = uint.MaxValue;
            }
            result.Words[index] -= word;
          }
        }
      }
      result.Length = modulus.Length;
    }

    /// <summary>
    /// Computes (left − right) mod modulus for reduced inputs, writing modulus.Length words into
    /// result. result may be the same object as left, because each word of left is read before that
    /// index is written.
    /// </summary>
    public static void SubtractWords(BigNumber left, BigNumber right, BigNumber modulus, ref BigNumber result)
    {
      // When left < right, left + modulus − right is formed in one pass. Each word first adds the
      // modulus word with the 31-bit carry split from AddWords, then subtracts right with a
      // borrow. Example with modulus 7, left 2 and right 5: 2 + 7 − 5 = 4. The final carry and
      // borrow cancel.
      if (BinaryFieldArithmetic.CompareWords(left, right, modulus) < 0)
      {
        uint carry = 0U;
        uint borrow = 0U;
        for (int index = 0; index < modulus.Length; index++)
        {
          uint sum = (left.Words[index] & 2147483647U) + (modulus.Words[index] & 2147483647U) + carry;
          carry = (left.Words[index] >> 31) + (modulus.Words[index] >> 31) + (sum >> 31);
          sum = ((sum & 2147483647U) | carry << 31);
          carry >>= 1;
          uint word = right.Words[index];
          if (borrow != 0U)
          {
            if (sum > word)
            {
              borrow = 0U;
            }
            result.Words[index] = (sum - word - 1U);
          }
          else
          {
            if (sum < word)
            {
              borrow = uint.MaxValue;
            }
            result.Words[index] = (sum - word);
          }
        }
      }
      else
      {
        // When left ≥ right, a plain borrowing subtraction cannot go below zero.
        uint borrow = 0U;
        for (int index = 0; index < modulus.Length; index++)
        {
          uint word = right.Words[index];
          if (borrow != 0U)
          {
            if (left.Words[index] > word)
            {
              borrow = 0U;
            }
            result.Words[index] = (left.Words[index] - word - 1U);
          }
          else
          {
            if (left.Words[index] < word)
            {
              borrow = uint.MaxValue;
            }
            result.Words[index] = (left.Words[index] - word);
          }
        }
      }
      result.Length = modulus.Length;
    }

    /// <summary>
    /// Computes value/2 mod an odd modulus. An odd value gets the modulus added first, so the sum
    /// is even and the shift loses no bit. For example, with modulus 7, value 3 becomes 10 and
    /// halves to 5, and 2·5 = 10 ≡ 3. The carry is kept in word modulus.Length, so result needs one
    /// spare word. Passing the same object as value and result works, since each word is read
    /// before it is overwritten.
    /// </summary>
    public static void HalveField(BigNumber value, BigNumber modulus, ref BigNumber result)
    {
      if ((value.Words[0] & 1U) != 0U)
      {
        uint carry = 0U;
        for (int index = 0; index < modulus.Length; index++)
        {
          uint sum = (value.Words[index] & 2147483647U) + (modulus.Words[index] & 2147483647U) + carry;
          carry = (value.Words[index] >> 31) + (modulus.Words[index] >> 31) + (sum >> 31);
          result.Words[index] = ((sum & 2147483647U) | carry << 31);
          carry >>= 1;
        }
        // The top carry is stored so the shift loop can bring it down into bit 31 of the highest
        // word.
        result.Words[modulus.Length] = carry;
        for (int index = 0; index < modulus.Length; index++)
        {
          result.Words[index] = (result.Words[index] >> 1 | result.Words[index + 1] << 31);
        }
      }
      else
      {
        for (int index = 0; index < modulus.Length - 1; index++)
        {
          result.Words[index] = (value.Words[index] >> 1 | value.Words[index + 1] << 31);
        }
        result.Words[modulus.Length - 1] = value.Words[modulus.Length - 1] >> 1;
      }
      result.Length = modulus.Length;
    }

    /// <summary>
    /// Computes numerator/denominator mod modulus with binary extended Euclid. It keeps
    /// leftCoefficient·denominator ≡ numerator·left and rightCoefficient·denominator ≡
    /// numerator·right, so once left or right reaches 1 its coefficient is the quotient. The loops
    /// end only for an odd modulus and a nonzero denominator that shares no factor with it.
    /// </summary>
    public static void InvertField(BigNumber numerator, BigNumber denominator, BigNumber modulus, ref BigNumber result)
    {
      BigNumber left = new BigNumber();
      BigNumber right = new BigNumber();
      BigNumber leftCoefficient = new BigNumber();
      BigNumber rightCoefficient = new BigNumber();
      BigNumber.Assign(ref left, denominator);
      BigNumber.Assign(ref right, modulus);
      BigNumber.Assign(ref leftCoefficient, numerator);
      BinaryFieldArithmetic.SetZeroLike(ref rightCoefficient, modulus);
      while (!BinaryFieldArithmetic.IsOne(left, modulus) && !BinaryFieldArithmetic.IsOne(right, modulus))
      {
        // Halving left and its coefficient together (by HalveField, modulo modulus) preserves the
        // invariant. Both loops leave their operand odd.
        while ((left.Words[0] & 1U) == 0U)
        {
          BinaryFieldArithmetic.HalveField(left, modulus, ref left);
          BinaryFieldArithmetic.HalveField(leftCoefficient, modulus, ref leftCoefficient);
        }
        while ((right.Words[0] & 1U) == 0U)
        {
          BinaryFieldArithmetic.HalveField(right, modulus, ref right);
          BinaryFieldArithmetic.HalveField(rightCoefficient, modulus, ref rightCoefficient);
        }
        // The larger operand is replaced by the difference, which is even, so the next round
        // halves it. Both operands shrink until one of them reaches 1.
        if (BinaryFieldArithmetic.CompareWords(left, right, modulus) >= 0)
        {
          BinaryFieldArithmetic.SubtractWords(left, right, modulus, ref left);
          BinaryFieldArithmetic.SubtractWords(leftCoefficient, rightCoefficient, modulus, ref leftCoefficient);
        }
        else
        {
          BinaryFieldArithmetic.SubtractWords(right, left, modulus, ref right);
          BinaryFieldArithmetic.SubtractWords(rightCoefficient, leftCoefficient, modulus, ref rightCoefficient);
        }
      }
      if (BinaryFieldArithmetic.IsOne(left, modulus))
      {
        BigNumber.Assign(ref result, leftCoefficient);
      }
      else
      {
        BigNumber.Assign(ref result, rightCoefficient);
      }
      result.Length = modulus.Length;
    }

    /// <summary>
    /// Searches for a square root of value mod modulus, choosing the method from the low bits of
    /// modulus. It returns true and sets root only when a candidate squares back to value. An even
    /// modulus matches no branch and returns false.
    /// </summary>
    public static bool TrySolveQuadratic(BigNumber value, BigNumber modulus, int reductionId, ref BigNumber root)
    {
      bool found = false;
      // Case modulus ≡ 3 mod 4. The exponent is (modulus >> 2) + 1; for modulus 7 that is 1 + 1 =
      // 2. The candidate from ShiftAccumulate is accepted only if MultiplyField of it equals
      // value.
      if ((modulus.Words[0] & 3U) == 3U)
      {
        BigNumber candidate = new BigNumber();
        BigNumber exponent = new BigNumber();
        BigNumber scratch1 = new BigNumber();
        BigNumber scratch2 = new BigNumber();
        BigNumber check = new BigNumber();
        BigNumber.Assign(ref exponent, modulus);
        BigNumber.ShiftRightBits(exponent, 2);
        BigNumber.Increment(exponent);
        BinaryFieldArithmetic.ShiftAccumulate(value, exponent, modulus, ref candidate);
        BinaryFieldArithmetic.MultiplyField(candidate, modulus, scratch1, scratch2, reductionId, ref check);
        found = (BinaryFieldArithmetic.CompareWords(value, check, modulus) == 0);
        if (found)
        {
          BigNumber.Assign(ref root, candidate);
        }
      }
      else if ((modulus.Words[0] & 7U) == 5U)
      {
        BigNumber work = new BigNumber();
        BigNumber scratch1 = new BigNumber();
        BigNumber scratch2 = new BigNumber();
        BigNumber candidate = new BigNumber();
        BigNumber doubled = new BigNumber();
        BigNumber term = new BigNumber();
        BigNumber.Assign(ref work, modulus);
        BigNumber.ShiftRightBits(work, 3);
        BinaryFieldArithmetic.AddWords(value, value, modulus, ref doubled);
        BinaryFieldArithmetic.ShiftAccumulate(doubled, work, modulus, ref candidate);
        BinaryFieldArithmetic.MultiplyField(candidate, modulus, scratch1, scratch2, reductionId, ref work);
        BinaryFieldArithmetic.MultiplyAndReduce(doubled, work, modulus, scratch1, scratch2, reductionId, ref term);
        // scratch1 briefly holds the constant 1. SubtractWords consumes it before the next
        // multiply reuses scratch1 as reduction scratch.
        BinaryFieldArithmetic.SetOne(ref scratch1, modulus);
        BinaryFieldArithmetic.SubtractWords(term, scratch1, modulus, ref term);
        BinaryFieldArithmetic.MultiplyAndReduce(term, candidate, modulus, scratch1, scratch2, reductionId, ref work);
        BinaryFieldArithmetic.MultiplyAndReduce(work, value, modulus, scratch1, scratch2, reductionId, ref candidate);
        BinaryFieldArithmetic.MultiplyField(candidate, modulus, scratch1, scratch2, reductionId, ref work);
        found = (BinaryFieldArithmetic.CompareWords(work, value, modulus) == 0);
        if (found)
        {
          BigNumber.Assign(ref root, candidate);
        }
      }
      else if ((modulus.Words[0] & 3U) == 1U)
      {
        BigNumber squared = new BigNumber();
        BigNumber scratch1 = new BigNumber();
        BigNumber scratch2 = new BigNumber();
        BigNumber sum = new BigNumber();
        BigNumber lucasU = new BigNumber();
        BigNumber random = new BigNumber();
        BigNumber input = new BigNumber();
        BigNumber lucasV = new BigNumber();
        BigNumber exponent = new BigNumber();
        for (;;)
        {
          BigNumber.FillRandom(random, modulus.Length);
          BinaryFieldArithmetic.ReduceByDegree(ref random, modulus, scratch1, scratch2, reductionId);
          BigNumber.Assign(ref input, value);
          BigNumber.Assign(ref exponent, modulus);
          BigNumber.ShiftRightOne(exponent);
          BigNumber.Increment(exponent);
          // TryHalfTrace rejects a random P whose P² − 4·value is zero, and a new P is drawn.
          if (!BinaryFieldArithmetic.TryHalfTrace(exponent, random, input, modulus, reductionId, ref lucasU, ref lucasV))
          {
            continue;
          }
          // sum is built as 4·value by doubling twice. When V² equals it, V/2 is the root.
          BinaryFieldArithmetic.MultiplyField(lucasV, modulus, scratch1, scratch2, reductionId, ref squared);
          BinaryFieldArithmetic.AddWords(input, input, modulus, ref sum);
          BinaryFieldArithmetic.AddWords(sum, sum, modulus, ref sum);
          if (BinaryFieldArithmetic.CompareWords(squared, sum, modulus) == 0)
          {
            BinaryFieldArithmetic.HalveField(lucasV, modulus, ref root);
            return true;
          }
          // If U is neither 1 nor modulus − 1 (detected as U + 1 ≡ 0), the method returns false,
          // reporting no root. If U is ±1 the draw gave no answer and the loop tries another P.
          if (!BinaryFieldArithmetic.IsOne(lucasU, modulus))
          {
            BinaryFieldArithmetic.SetOne(ref scratch1, modulus);
            BinaryFieldArithmetic.AddWords(lucasU, scratch1, modulus, ref sum);
            if (!BinaryFieldArithmetic.IsZero(sum, modulus))
            {
              return false;
            }
          }
        }
      }
      return found;
    }

    /// <summary>
    /// Computes the inverse of value mod modulus with the same binary extended Euclid loop as
    /// InvertField, with the numerator fixed at 1. value must be nonzero and coprime to an odd
    /// modulus for the loops to end.
    /// </summary>
    public static void InvertBinaryField(BigNumber value, BigNumber modulus, ref BigNumber result)
    {
      BigNumber left = new BigNumber();
      BigNumber right = new BigNumber();
      BigNumber leftCoefficient = new BigNumber();
      BigNumber rightCoefficient = new BigNumber();
      BigNumber.Assign(ref left, value);
      BigNumber.Assign(ref right, modulus);
      BinaryFieldArithmetic.SetOne(ref leftCoefficient, modulus);
      BinaryFieldArithmetic.SetZeroLike(ref rightCoefficient, modulus);
      while (!BinaryFieldArithmetic.IsOne(left, modulus) && !BinaryFieldArithmetic.IsOne(right, modulus))
      {
        while ((left.Words[0] & 1U) == 0U)
        {
          BinaryFieldArithmetic.HalveField(left, modulus, ref left);
          BinaryFieldArithmetic.HalveField(leftCoefficient, modulus, ref leftCoefficient);
        }
        while ((right.Words[0] & 1U) == 0U)
        {
          BinaryFieldArithmetic.HalveField(right, modulus, ref right);
          BinaryFieldArithmetic.HalveField(rightCoefficient, modulus, ref rightCoefficient);
        }
        if (BinaryFieldArithmetic.CompareWords(left, right, modulus) >= 0)
        {
          BinaryFieldArithmetic.SubtractWords(left, right, modulus, ref left);
          BinaryFieldArithmetic.SubtractWords(leftCoefficient, rightCoefficient, modulus, ref leftCoefficient);
        }
        else
        {
          BinaryFieldArithmetic.SubtractWords(right, left, modulus, ref right);
          BinaryFieldArithmetic.SubtractWords(rightCoefficient, leftCoefficient, modulus, ref rightCoefficient);
        }
      }
      if (BinaryFieldArithmetic.IsOne(left, modulus))
      {
        BigNumber.Assign(ref result, leftCoefficient);
      }
      else
      {
        BigNumber.Assign(ref result, rightCoefficient);
      }
      result.Length = modulus.Length;
    }

    /// <summary>
    /// Computes the Lucas pair U_k and V_k for parameters P = p and Q = q at k = exponent, walking
    /// the exponent bits from the top. It starts from U_1 = 1 and V_1 = P, so the top bit is
    /// already accounted for. If D = P² − 4Q is zero it returns false at once, leaving lucasU = 1
    /// and lucasV = P. Example with exponent 5 (101): k goes 1 → 2 after doubling, then 4 → 5 after
    /// doubling and incrementing.
    /// </summary>
    public static bool TryHalfTrace(BigNumber exponent, BigNumber p, BigNumber q, BigNumber modulus, int reductionId, ref BigNumber lucasU, ref BigNumber lucasV)
    {
      BigNumber temp = new BigNumber();
      BigNumber scratch1 = new BigNumber();
      BigNumber scratch2 = new BigNumber();
      BigNumber product = new BigNumber();
      BigNumber discriminant = new BigNumber();
      BinaryFieldArithmetic.SetOne(ref lucasU, modulus);
      BigNumber.Assign(ref lucasV, p);
      BinaryFieldArithmetic.MultiplyField(p, modulus, scratch1, scratch2, reductionId, ref discriminant);
      BinaryFieldArithmetic.AddWords(q, q, modulus, ref scratch1);
      BinaryFieldArithmetic.AddWords(scratch1, scratch1, modulus, ref scratch1);
      BinaryFieldArithmetic.SubtractWords(discriminant, scratch1, modulus, ref discriminant);
      if (BinaryFieldArithmetic.IsZero(discriminant, modulus))
      {
        return false;
      }
      // Doubling step: U_2k = U_k·V_k and V_2k = (V_k² + D·U_k²)/2.
      for (int bit = BigNumber.BitLength(exponent) - 2; bit >= 0; bit--)
      {
        BinaryFieldArithmetic.MultiplyField(lucasU, modulus, scratch1, scratch2, reductionId, ref temp);
        BinaryFieldArithmetic.MultiplyAndReduce(temp, discriminant, modulus, scratch1, scratch2, reductionId, ref product);
        BinaryFieldArithmetic.MultiplyField(lucasV, modulus, scratch1, scratch2, reductionId, ref temp);
        // scratch1 holds the sum only until HalveField reads it. The next MultiplyAndReduce reuses
        // scratch1 as reduction scratch, so these two calls must stay in this order.
        BinaryFieldArithmetic.AddWords(temp, product, modulus, ref scratch1);
        BinaryFieldArithmetic.HalveField(scratch1, modulus, ref temp);
        BinaryFieldArithmetic.MultiplyAndReduce(lucasU, lucasV, modulus, scratch1, scratch2, reductionId, ref product);
        BigNumber.Assign(ref lucasU, product);
        BigNumber.Assign(ref lucasV, temp);
        // For a set bit, k becomes k+1 with V = (P·V + D·U)/2 and U = (P·U + V)/2, both computed
        // from the old pair. temp and product hold the new values until both are ready.
        if (BigNumber.IsBitSet(exponent, bit))
        {
          BinaryFieldArithmetic.MultiplyAndReduce(discriminant, lucasU, modulus, scratch1, scratch2, reductionId, ref temp);
          BinaryFieldArithmetic.MultiplyAndReduce(p, lucasV, modulus, scratch1, scratch2, reductionId, ref product);
          BinaryFieldArithmetic.AddWords(product, temp, modulus, ref scratch1);
          BinaryFieldArithmetic.HalveField(scratch1, modulus, ref product);
          BinaryFieldArithmetic.MultiplyAndReduce(p, lucasU, modulus, scratch1, scratch2, reductionId, ref temp);
          BinaryFieldArithmetic.AddWords(temp, lucasV, modulus, ref scratch1);
          BinaryFieldArithmetic.HalveField(scratch1, modulus, ref temp);
          BigNumber.Assign(ref lucasU, temp);
          BigNumber.Assign(ref lucasV, product);
        }
      }
      return true;
    }

    /// <summary>
    /// Doubles a point (x, y, z) in Jacobian coordinates for a curve with coefficient curveA. With
    /// M = 3x² + a·z⁴ and S = 4x·y², it gives Z' = 2y·z, X' = M² − 2S and Y' = M·(S − X') − 8y⁴. An
    /// input at infinity (x.Length 0) gives infinity. resultY serves as a temporary before it gets
    /// its final value.
    /// </summary>
    public static void ComputeInverseChain(BigNumber x, BigNumber y, BigNumber z, BigNumber modulus, BigNumber curveA, int reductionId, ref BigNumber resultX, ref BigNumber resultY, ref BigNumber resultZ)
    {
      if (x.Length == 0)
      {
        resultX.Length = 0;
        return;
      }
      BigNumber term = new BigNumber();
      BigNumber squared = new BigNumber();
      BigNumber slope = new BigNumber();
      BigNumber product = new BigNumber();
      BigNumber scratch1 = new BigNumber();
      BigNumber scratch2 = new BigNumber();
      // The a·z⁴ term is computed only for a nonzero curveA; for a = 0 it stays zero, saving two
      // multiplies.
      if (!BinaryFieldArithmetic.IsZero(curveA, modulus))
      {
        BinaryFieldArithmetic.MultiplyField(z, modulus, scratch1, scratch2, reductionId, ref term);
        BinaryFieldArithmetic.MultiplyField(term, modulus, scratch1, scratch2, reductionId, ref slope);
        BinaryFieldArithmetic.MultiplyAndReduce(curveA, slope, modulus, scratch1, scratch2, reductionId, ref term);
      }
      else
      {
        BinaryFieldArithmetic.SetZeroLike(ref term, modulus);
      }
      // slope becomes M: x² is tripled by adding it to its double, then the a·z⁴ term is added.
      BinaryFieldArithmetic.MultiplyField(x, modulus, scratch1, scratch2, reductionId, ref squared);
      BinaryFieldArithmetic.AddWords(squared, squared, modulus, ref slope);
      BinaryFieldArithmetic.AddWords(slope, squared, modulus, ref squared);
      BinaryFieldArithmetic.AddWords(term, squared, modulus, ref slope);
      // term = 2y, so resultZ = 2y·z, resultY temporarily holds 4y², and product = S = 4y²·x.
      BinaryFieldArithmetic.AddWords(y, y, modulus, ref term);
      BinaryFieldArithmetic.MultiplyAndReduce(term, z, modulus, scratch1, scratch2, reductionId, ref resultZ);
      BinaryFieldArithmetic.MultiplyField(term, modulus, scratch1, scratch2, reductionId, ref resultY);
      BinaryFieldArithmetic.MultiplyAndReduce(resultY, x, modulus, scratch1, scratch2, reductionId, ref product);
      // (4y²)² = 16y⁴ is halved into resultY as 8y⁴.
      BinaryFieldArithmetic.MultiplyField(resultY, modulus, scratch1, scratch2, reductionId, ref term);
      BinaryFieldArithmetic.HalveField(term, modulus, ref resultY);
      // X' = M² − 2S, then Y' = M·(S − X') − 8y⁴.
      BinaryFieldArithmetic.MultiplyField(slope, modulus, scratch1, scratch2, reductionId, ref term);
      BinaryFieldArithmetic.AddWords(product, product, modulus, ref squared);
      BinaryFieldArithmetic.SubtractWords(term, squared, modulus, ref resultX);
      BinaryFieldArithmetic.SubtractWords(product, resultX, modulus, ref term);
      BinaryFieldArithmetic.MultiplyAndReduce(term, slope, modulus, scratch1, scratch2, reductionId, ref squared);
      BinaryFieldArithmetic.SubtractWords(squared, resultY, modulus, ref term);
      BigNumber.Assign(ref resultY, term);
    }

    /// <summary>
    /// Jacobian doubling for curveA ≡ −3. M is formed as 3·(x − z²)·(x + z²) = 3x² − 3z⁴, which
    /// saves the z⁴ and a·z⁴ multiplies; the remaining steps match ComputeInverseChain.
    /// </summary>
    public static void ComputeInverseChainAlt(BigNumber x, BigNumber y, BigNumber z, BigNumber modulus, int reductionId, ref BigNumber resultX, ref BigNumber resultY, ref BigNumber resultZ)
    {
      if (x.Length == 0)
      {
        resultX.Length = 0;
        return;
      }
      BigNumber term = new BigNumber();
      BigNumber sum = new BigNumber();
      BigNumber slope = new BigNumber();
      BigNumber product = new BigNumber();
      BigNumber scratch1 = new BigNumber();
      BigNumber scratch2 = new BigNumber();
      BinaryFieldArithmetic.MultiplyField(z, modulus, scratch1, scratch2, reductionId, ref term);
      BinaryFieldArithmetic.SubtractWords(x, term, modulus, ref slope);
      BinaryFieldArithmetic.AddWords(x, term, modulus, ref sum);
      BinaryFieldArithmetic.MultiplyAndReduce(sum, slope, modulus, scratch1, scratch2, reductionId, ref term);
      // scratch1 is used for 2·term and consumed on the next line, before the following multiply
      // reuses it as reduction scratch.
      BinaryFieldArithmetic.AddWords(term, term, modulus, ref scratch1);
      BinaryFieldArithmetic.AddWords(scratch1, term, modulus, ref slope);
      BinaryFieldArithmetic.AddWords(y, y, modulus, ref term);
      BinaryFieldArithmetic.MultiplyAndReduce(term, z, modulus, scratch1, scratch2, reductionId, ref resultZ);
      BinaryFieldArithmetic.MultiplyField(term, modulus, scratch1, scratch2, reductionId, ref resultY);
      BinaryFieldArithmetic.MultiplyAndReduce(resultY, x, modulus, scratch1, scratch2, reductionId, ref product);
      BinaryFieldArithmetic.MultiplyField(resultY, modulus, scratch1, scratch2, reductionId, ref term);
      BinaryFieldArithmetic.HalveField(term, modulus, ref resultY);
      BinaryFieldArithmetic.MultiplyField(slope, modulus, scratch1, scratch2, reductionId, ref term);
      BinaryFieldArithmetic.AddWords(product, product, modulus, ref sum);
      BinaryFieldArithmetic.SubtractWords(term, sum, modulus, ref resultX);
      BinaryFieldArithmetic.SubtractWords(product, resultX, modulus, ref term);
      BinaryFieldArithmetic.MultiplyAndReduce(term, slope, modulus, scratch1, scratch2, reductionId, ref sum);
      BinaryFieldArithmetic.SubtractWords(sum, resultY, modulus, ref term);
      BigNumber.Assign(ref resultY, term);
    }

    /// <summary>
    /// Adds a Jacobian point (x1, y1, z1) and an affine point (x2, y2) treated as z = 1. With H =
    /// x2·z1² − x1 and R = y2·z1³ − y1, it gives Z' = z1·H, X' = R² − 2x1·H² − H³ and Y' = R·(x1·H²
    /// − X') − y1·H³. If either input is at infinity the other is returned, the affine one with z
    /// set to 1.
    /// </summary>
    public static void ComputeTraceChain(BigNumber x1, BigNumber y1, BigNumber z1, BigNumber x2, BigNumber y2, BigNumber modulus, int reductionId, ref BigNumber resultX, ref BigNumber resultY, ref BigNumber resultZ)
    {
      if (x2.Length == 0)
      {
        BigNumber.Assign(ref resultX, x1);
        BigNumber.Assign(ref resultY, y1);
        BigNumber.Assign(ref resultZ, z1);
        return;
      }
      if (x1.Length == 0)
      {
        BigNumber.Assign(ref resultX, x2);
        BigNumber.Assign(ref resultY, y2);
        BinaryFieldArithmetic.SetOne(ref resultZ, modulus);
        return;
      }
      BigNumber temp = new BigNumber();
      BigNumber difference = new BigNumber();
      BigNumber delta = new BigNumber();
      BigNumber scaled = new BigNumber();
      BigNumber cubed = new BigNumber();
      BigNumber scratch1 = new BigNumber();
      BigNumber scratch2 = new BigNumber();
      BinaryFieldArithmetic.MultiplyField(z1, modulus, scratch1, scratch2, reductionId, ref difference);
      BinaryFieldArithmetic.MultiplyAndReduce(difference, z1, modulus, scratch1, scratch2, reductionId, ref delta);
      BinaryFieldArithmetic.MultiplyAndReduce(difference, x2, modulus, scratch1, scratch2, reductionId, ref temp);
      BinaryFieldArithmetic.SubtractWords(temp, x1, modulus, ref difference);
      BinaryFieldArithmetic.MultiplyAndReduce(delta, y2, modulus, scratch1, scratch2, reductionId, ref temp);
      BinaryFieldArithmetic.SubtractWords(temp, y1, modulus, ref delta);
      // H = 0 means equal x. If R is also 0 the points are equal and (x2, y2, 1) is doubled with
      // ComputeInverseChainAlt; otherwise the result is infinity.
      if (BinaryFieldArithmetic.IsZero(difference, modulus))
      {
        if (BinaryFieldArithmetic.IsZero(delta, modulus))
        {
          BinaryFieldArithmetic.SetOne(ref temp, modulus);
          BinaryFieldArithmetic.ComputeInverseChainAlt(x2, y2, temp, modulus, reductionId, ref resultX, ref resultY, ref resultZ);
          return;
        }
        resultX.Length = 0;
        return;
      }
      // resultZ = z1·H, scaled = H², cubed = H³.
      BinaryFieldArithmetic.MultiplyAndReduce(z1, difference, modulus, scratch1, scratch2, reductionId, ref resultZ);
      BinaryFieldArithmetic.MultiplyField(difference, modulus, scratch1, scratch2, reductionId, ref scaled);
      BinaryFieldArithmetic.MultiplyAndReduce(scaled, difference, modulus, scratch1, scratch2, reductionId, ref cubed);
      BinaryFieldArithmetic.MultiplyAndReduce(scaled, x1, modulus, scratch1, scratch2, reductionId, ref temp);
      // scaled now holds x1·H², and difference is reused for 2·x1·H².
      BigNumber.Assign(ref scaled, temp);
      BinaryFieldArithmetic.AddWords(scaled, scaled, modulus, ref difference);
      BinaryFieldArithmetic.MultiplyField(delta, modulus, scratch1, scratch2, reductionId, ref resultX);
      BinaryFieldArithmetic.SubtractWords(resultX, difference, modulus, ref temp);
      BinaryFieldArithmetic.SubtractWords(temp, cubed, modulus, ref resultX);
      BinaryFieldArithmetic.SubtractWords(scaled, resultX, modulus, ref temp);
      BinaryFieldArithmetic.MultiplyAndReduce(temp, delta, modulus, scratch1, scratch2, reductionId, ref scaled);
      BinaryFieldArithmetic.MultiplyAndReduce(cubed, y1, modulus, scratch1, scratch2, reductionId, ref temp);
      BinaryFieldArithmetic.SubtractWords(scaled, temp, modulus, ref resultY);
    }

    /// <summary>
    /// Doubles an affine point: λ = (3x² + a)/(2y), x' = λ² − 2x and y' = λ·(x − x') − y. The
    /// division is done by InvertField. Infinity or y = 0 gives infinity, which also keeps a zero
    /// denominator away from InvertField.
    /// </summary>
    public static void ComputeQuotient(BigNumber x, BigNumber y, BigNumber modulus, BigNumber curveA, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      if (x.Length == 0 || BinaryFieldArithmetic.IsZero(y, modulus))
      {
        resultX.Length = 0;
        return;
      }
      BigNumber temp = new BigNumber();
      BigNumber sum = new BigNumber();
      BigNumber slope = new BigNumber();
      BigNumber scratch1 = new BigNumber();
      BigNumber scratch2 = new BigNumber();
      BinaryFieldArithmetic.MultiplyField(x, modulus, scratch1, scratch2, reductionId, ref temp);
      BinaryFieldArithmetic.AddWords(temp, temp, modulus, ref sum);
      BinaryFieldArithmetic.AddWords(sum, temp, modulus, ref slope);
      BinaryFieldArithmetic.AddWords(slope, curveA, modulus, ref sum);
      BinaryFieldArithmetic.AddWords(y, y, modulus, ref temp);
      BinaryFieldArithmetic.InvertField(sum, temp, modulus, ref slope);
      BinaryFieldArithmetic.MultiplyField(slope, modulus, scratch1, scratch2, reductionId, ref temp);
      BinaryFieldArithmetic.AddWords(x, x, modulus, ref sum);
      BinaryFieldArithmetic.SubtractWords(temp, sum, modulus, ref resultX);
      BinaryFieldArithmetic.SubtractWords(x, resultX, modulus, ref temp);
      BinaryFieldArithmetic.MultiplyAndReduce(slope, temp, modulus, scratch1, scratch2, reductionId, ref sum);
      BinaryFieldArithmetic.SubtractWords(sum, y, modulus, ref resultY);
    }

    /// <summary>
    /// Adds two affine points: λ = (y2 − y1)/(x2 − x1), x' = λ² − x1 − x2 and y' = λ·(x1 − x') −
    /// y1. Equal points are doubled with ComputeQuotient, and equal x with different y gives
    /// infinity. If either input is at infinity the other is returned.
    /// </summary>
    public static void ConditionalFieldStep(BigNumber x1, BigNumber y1, BigNumber x2, BigNumber y2, BigNumber modulus, BigNumber curveA, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      if (x1.Length == 0)
      {
        BigNumber.Assign(ref resultX, x2);
        BigNumber.Assign(ref resultY, y2);
        return;
      }
      if (x2.Length == 0)
      {
        BigNumber.Assign(ref resultX, x1);
        BigNumber.Assign(ref resultY, y1);
        return;
      }
      BigNumber temp = new BigNumber();
      BigNumber deltaX = new BigNumber();
      BigNumber deltaY = new BigNumber();
      BigNumber slope = new BigNumber();
      BigNumber scratch1 = new BigNumber();
      BigNumber scratch2 = new BigNumber();
      BinaryFieldArithmetic.SubtractWords(x2, x1, modulus, ref deltaX);
      BinaryFieldArithmetic.SubtractWords(y2, y1, modulus, ref deltaY);
      if (BinaryFieldArithmetic.IsZero(deltaX, modulus))
      {
        if (BinaryFieldArithmetic.IsZero(deltaY, modulus))
        {
          BinaryFieldArithmetic.ComputeQuotient(x1, y1, modulus, curveA, reductionId, ref resultX, ref resultY);
          return;
        }
        resultX.Length = 0;
        return;
      }
      BinaryFieldArithmetic.InvertField(deltaY, deltaX, modulus, ref slope);
      BinaryFieldArithmetic.MultiplyField(slope, modulus, scratch1, scratch2, reductionId, ref deltaX);
      BinaryFieldArithmetic.SubtractWords(deltaX, x1, modulus, ref temp);
      BinaryFieldArithmetic.SubtractWords(temp, x2, modulus, ref resultX);
      BinaryFieldArithmetic.SubtractWords(x1, resultX, modulus, ref deltaX);
      BinaryFieldArithmetic.MultiplyAndReduce(slope, deltaX, modulus, scratch1, scratch2, reductionId, ref temp);
      BinaryFieldArithmetic.SubtractWords(temp, y1, modulus, ref resultY);
    }

    /// <summary>
    /// Converts Jacobian (x, y, z) to affine x/z² and y/z³. resultX holds z⁻³ until resultY uses
    /// it. z must be invertible for InvertBinaryField to finish.
    /// </summary>
    public static void ComputeSquareRootChain(BigNumber x, BigNumber y, BigNumber z, BigNumber modulus, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      BigNumber inverse = new BigNumber();
      BigNumber inverseSquared = new BigNumber();
      BigNumber scratch1 = new BigNumber();
      BigNumber scratch2 = new BigNumber();
      BinaryFieldArithmetic.InvertBinaryField(z, modulus, ref inverse);
      BinaryFieldArithmetic.MultiplyField(inverse, modulus, scratch1, scratch2, reductionId, ref inverseSquared);
      BinaryFieldArithmetic.MultiplyAndReduce(inverse, inverseSquared, modulus, scratch1, scratch2, reductionId, ref resultX);
      BinaryFieldArithmetic.MultiplyAndReduce(y, resultX, modulus, scratch1, scratch2, reductionId, ref resultY);
      BinaryFieldArithmetic.MultiplyAndReduce(x, inverseSquared, modulus, scratch1, scratch2, reductionId, ref resultX);
    }

    /// <summary>
    /// Multiplies the affine point (x, y) by scalar in Jacobian form. For each bit from the top
    /// down to bit 1 it adds the point when the bit is set and then doubles; bit 0 only adds.
    /// Example scalar 5 (101): P, doubled to 2P, doubled to 4P, plus P gives 5P. The result is
    /// converted back to affine.
    /// </summary>
    public static void ComputeFieldInverse(BigNumber x, BigNumber y, BigNumber modulus, BigNumber curveA, BigNumber scalar, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      BigNumber accX = new BigNumber();
      BigNumber accY = new BigNumber();
      BigNumber accZ = new BigNumber();
      BigNumber tempX = new BigNumber();
      BigNumber tempY = new BigNumber();
      BigNumber tempZ = new BigNumber();
      // accX briefly holds 3 + curveA to test whether a ≡ −3. For a = modulus − 3, AddWords
      // reduces the sum to 0. Setting Length to 0 afterwards turns accX into the point at infinity
      // that starts the loop.
      BinaryFieldArithmetic.SetWord(ref accX, modulus, 3U);
      BinaryFieldArithmetic.AddWords(curveA, accX, modulus, ref accX);
      bool isMinusThree = BinaryFieldArithmetic.IsZero(accX, modulus);
      accX.Length = 0;
      for (int bit = BigNumber.BitLength(scalar) - 1; bit >= 1; bit--)
      {
        if (BigNumber.IsBitSet(scalar, bit))
        {
          BinaryFieldArithmetic.ComputeTraceChain(accX, accY, accZ, x, y, modulus, reductionId, ref tempX, ref tempY, ref tempZ);
        }
        else
        {
          BigNumber.Assign(ref tempX, accX);
          BigNumber.Assign(ref tempY, accY);
          BigNumber.Assign(ref tempZ, accZ);
        }
        // Curves with a ≡ −3 use the shorter doubling.
        if (isMinusThree)
        {
          BinaryFieldArithmetic.ComputeInverseChainAlt(tempX, tempY, tempZ, modulus, reductionId, ref accX, ref accY, ref accZ);
        }
        else
        {
          BinaryFieldArithmetic.ComputeInverseChain(tempX, tempY, tempZ, modulus, curveA, reductionId, ref accX, ref accY, ref accZ);
        }
      }
      if (BigNumber.IsBitSet(scalar, 0))
      {
        BinaryFieldArithmetic.ComputeTraceChain(accX, accY, accZ, x, y, modulus, reductionId, ref tempX, ref tempY, ref tempZ);
        BigNumber.Assign(ref accX, tempX);
        BigNumber.Assign(ref accY, tempY);
        BigNumber.Assign(ref accZ, tempZ);
      }
      // Infinity, or a zero z that cannot be inverted, is reported as resultX.Length 0 with
      // resultY cleared.
      if (accX.Length == 0 || BinaryFieldArithmetic.IsZero(accZ, modulus))
      {
        resultX.Length = 0;
        BinaryFieldArithmetic.SetZeroLike(ref resultY, modulus);
        return;
      }
      BinaryFieldArithmetic.ComputeSquareRootChain(accX, accY, accZ, modulus, reductionId, ref resultX, ref resultY);
    }

    /// <summary>
    /// Scalar multiplication as in ComputeFieldInverse, but in affine form with
    /// ConditionalFieldStep and ComputeQuotient, so each step performs a field inversion. Infinity
    /// comes back as accX with Length 0, and resultY is not cleared.
    /// </summary>
    public static void ComputeFieldInverseAlt(BigNumber x, BigNumber y, BigNumber modulus, BigNumber curveA, BigNumber scalar, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      BigNumber accX = new BigNumber();
      BigNumber accY = new BigNumber();
      BigNumber tempX = new BigNumber();
      BigNumber tempY = new BigNumber();
      accX.Length = 0;
      for (int bit = BigNumber.BitLength(scalar) - 1; bit >= 1; bit--)
      {
        if (BigNumber.IsBitSet(scalar, bit))
        {
          BinaryFieldArithmetic.ConditionalFieldStep(accX, accY, x, y, modulus, curveA, reductionId, ref tempX, ref tempY);
        }
        else
        {
          BigNumber.Assign(ref tempX, accX);
          BigNumber.Assign(ref tempY, accY);
        }
        BinaryFieldArithmetic.ComputeQuotient(tempX, tempY, modulus, curveA, reductionId, ref accX, ref accY);
      }
      if (BigNumber.IsBitSet(scalar, 0))
      {
        BinaryFieldArithmetic.ConditionalFieldStep(accX, accY, x, y, modulus, curveA, reductionId, ref tempX, ref tempY);
        BigNumber.Assign(ref accX, tempX);
        BigNumber.Assign(ref accY, tempY);
      }
      BigNumber.Assign(ref resultX, accX);
      BigNumber.Assign(ref resultY, accY);
    }

    /// <summary>
    /// Finds y for a given x: it forms x³ + a·x + b, takes a square root with TrySolveQuadratic,
    /// and returns the root whose low bit equals parity, or modulus − root otherwise. It returns
    /// false when no root exists.
    /// </summary>
    public static bool TrySquareRoot(int parity, BigNumber x, BigNumber curveA, BigNumber curveB, BigNumber modulus, int reductionId, ref BigNumber result)
    {
      BigNumber temp = new BigNumber();
      BigNumber scratch1 = new BigNumber();
      BigNumber scratch2 = new BigNumber();
      BigNumber cube = new BigNumber();
      BinaryFieldArithmetic.MultiplyAndReduce(x, x, modulus, scratch1, scratch2, reductionId, ref temp);
      BinaryFieldArithmetic.MultiplyAndReduce(temp, x, modulus, scratch1, scratch2, reductionId, ref cube);
      BinaryFieldArithmetic.MultiplyAndReduce(curveA, x, modulus, scratch1, scratch2, reductionId, ref temp);
      BinaryFieldArithmetic.AddWords(cube, temp, modulus, ref cube);
      BinaryFieldArithmetic.AddWords(cube, curveB, modulus, ref cube);
      bool found = BinaryFieldArithmetic.TrySolveQuadratic(cube, modulus, reductionId, ref temp);
      if (found)
      {
        if ((long)(temp.Words[0] & 1U) == parity)
        {
          BigNumber.Assign(ref result, temp);
        }
        else
        {
          BinaryFieldArithmetic.SubtractWords(modulus, temp, modulus, ref result);
        }
      }
      return found;
    }

    /// <summary>
    /// Tests whether y² equals x³ + a·x + b over the modulus width.
    /// </summary>
    public static bool EqualsField(BigNumber x, BigNumber y, BigNumber curveA, BigNumber curveB, BigNumber modulus, int reductionId)
    {
      BigNumber left = new BigNumber();
      BigNumber scratch1 = new BigNumber();
      BigNumber scratch2 = new BigNumber();
      BigNumber right = new BigNumber();
      BinaryFieldArithmetic.MultiplyField(x, modulus, scratch1, scratch2, reductionId, ref left);
      BinaryFieldArithmetic.MultiplyAndReduce(left, x, modulus, scratch1, scratch2, reductionId, ref right);
      BinaryFieldArithmetic.MultiplyAndReduce(x, curveA, modulus, scratch1, scratch2, reductionId, ref left);
      BinaryFieldArithmetic.AddWords(left, right, modulus, ref left);
      BinaryFieldArithmetic.AddWords(left, curveB, modulus, ref left);
      BinaryFieldArithmetic.MultiplyField(y, modulus, scratch1, scratch2, reductionId, ref right);
      return BinaryFieldArithmetic.CompareWords(left, right, modulus) == 0;
    }

    /// <summary>
    /// Despite its name, clears value to zero at the modulus width rather than copying anything.
    /// </summary>
    public static void CopyFieldValue(ref BigNumber value, BigNumber modulus)
    {
      BinaryFieldArithmetic.SetZeroLike(ref value, modulus);
    }

    /// <summary>
    /// Sets value to 1 at the modulus width through SetOne.
    /// </summary>
    public static void SetOneValue(ref BigNumber value, BigNumber modulus)
    {
      BinaryFieldArithmetic.SetOne(ref value, modulus);
    }

    /// <summary>
    /// Zero test at the modulus width through IsZero.
    /// </summary>
    public static bool IsZeroVector(BigNumber value, BigNumber modulus)
    {
      bool result = BinaryFieldArithmetic.IsZero(value, modulus);
      return result;
    }

    /// <summary>
    /// One test at the modulus width through IsOne.
    /// </summary>
    public static bool IsOneElement(BigNumber value, BigNumber modulus)
    {
      bool result = BinaryFieldArithmetic.IsOne(value, modulus);
      return result;
    }

    /// <summary>
    /// Word comparison at the modulus width through CompareWords.
    /// </summary>
    public static int CompareElements(BigNumber left, BigNumber right, BigNumber modulus)
    {
      int result = BinaryFieldArithmetic.CompareWords(left, right, modulus);
      return result;
    }

    /// <summary>
    /// Adds in GF(2) by XORing modulus.Length words. It works in place, since each index is read
    /// and then written.
    /// </summary>
    public static void XorWords(BigNumber left, BigNumber right, BigNumber modulus, ref BigNumber result)
    {
      result.Length = modulus.Length;
      for (int index = 0; index < result.Length; index++)
      {
        result.Words[index] = (left.Words[index] ^ right.Words[index]);
      }
    }

    /// <summary>
    /// Ids 24838–24842 pick the fixed polynomial folds ReduceWide10 through ReduceWide35; any other
    /// id uses ReduceByModulus. Each path sets value.Length itself.
    /// </summary>
    public static void ReduceDispatch(ref BigNumber value, BigNumber modulus, int reductionId)
    {
      switch (reductionId)
      {
        case 24838:
          BinaryFieldArithmetic.ReduceWide10(value);
          break;
        case 24839:
          BinaryFieldArithmetic.ReduceWide15(value);
          break;
        case 24840:
          BinaryFieldArithmetic.ReduceWide17(value);
          break;
        case 24841:
          BinaryFieldArithmetic.ReduceWide25(value);
          break;
        case 24842:
          BinaryFieldArithmetic.ReduceWide35(value);
          break;
        default:
          BinaryFieldArithmetic.ReduceByModulus(value, modulus);
          break;
      }
    }

    /// <summary>
    /// Computes the GF(2) polynomial remainder of value by modulus with XOR long division. shifted
    /// must hold modulus moved up by shift bits, so its top bit lines up with value's top bit.
    /// Example: value x^4 (10000) and modulus x²+x+1 (111) give shift 2 and shifted 11100. Bit 4 is
    /// set, so value becomes 01100; shifted becomes 1110; bit 3 is set, so value becomes 00010 = x.
    /// </summary>
    public static void ReduceByModulus(BigNumber value, BigNumber modulus)
    {
      BigNumber shifted = new BigNumber();
      int modulusBits = BigNumber.BitLength(modulus);
      int shift = BigNumber.BitLength(value) - modulusBits;
      // A value with fewer bits than modulus is already reduced; only its Length is set to the
      // modulus width.
      if (shift < 0)
      {
        value.Length = modulus.Length;
        return;
      }
      BigNumber.ExpandBitsInto(modulus, shift, shifted);
      // At step bit, shifted's top bit sits at position bit + modulusBits − 1. XORing there clears
      // that bit, and shifting right by one moves to the next lower position.
      for (int bit = shift; bit >= 1; bit--)
      {
        if (BigNumber.IsBitSet(value, bit + modulusBits - 1))
        {
          for (int index = 0; index < shifted.Length; index++)
          {
            value.Words[index] = (value.Words[index] ^ shifted.Words[index]);
          }
        }
        BigNumber.ShiftRightBits(shifted, 1);
      }
      // After the loop shifted equals modulus, and this last step clears bit modulusBits − 1.
      if (BigNumber.IsBitSet(value, modulusBits - 1))
      {
        for (int index = 0; index < shifted.Length; index++)
        {
          value.Words[index] = (value.Words[index] ^ shifted.Words[index]);
        }
      }
      value.Length = modulus.Length;
    }

    /// <summary>
    /// Despite its name, multiplies left by right as GF(2) polynomials and reduces the product with
    /// ReduceDispatch. The outer loop walks bit positions 0–31 and the inner loop walks the words
    /// of right. For each set bit, shifted (left already moved up by that bit) is XORed in at that
    /// word offset. Example: (x+1)·(x+1) gives 11, then 11 ^ 110 = 101 = x²+1. shifted is caller
    /// scratch.
    /// </summary>
    public static void ComputeSquareChain(BigNumber left, BigNumber right, BigNumber modulus, int reductionId, ref BigNumber shifted, ref BigNumber result)
    {
      // CopyFieldValue clears only modulus.Length words. The product then needs 2·left.Length + 1
      // words, the extra word catching the bits that shifted gains, and all of them are cleared.
      BinaryFieldArithmetic.CopyFieldValue(ref result, modulus);
      result.Length = (left.Length << 1) + 1;
      for (int index = 0; index < result.Length; index++)
      {
        result.Words[index] = 0U;
      }
      BigNumber.Assign(ref shifted, left);
      uint mask = 1U;
      for (int bit = 0; bit < 32; bit++)
      {
        for (int word = 0; word < right.Length; word++)
        {
          if ((right.Words[word] & mask) != 0U)
          {
            for (int index = 0; index < shifted.Length; index++)
            {
              result.Words[index + word] = (result.Words[index + word] ^ shifted.Words[index]);
            }
          }
        }
        // shifted moves up one bit for the next mask position, so after bit b it holds
        // left·x^(b+1).
        BigNumber.ShiftLeftOne(shifted);
        mask <<= 1;
      }
      BinaryFieldArithmetic.ReduceDispatch(ref result, modulus, reductionId);
    }

    /// <summary>
    /// Doubles the word count: each input word is split into four bytes, each byte is looked up in
    /// SpreadTable, and two lookups are joined per output word with the second shifted left 16. The
    /// doubled result is then reduced by ReduceDispatch.
    /// </summary>
    public static void SquareSpread(BigNumber value, BigNumber modulus, int reductionId, ref BigNumber result)
    {
      result.Length = value.Length << 1;
      for (int index = 0; index < value.Length; index++)
      {
        result.Words[index << 1] = (BinaryFieldArithmetic.SpreadTable[value.Words[index] & 255U] | BinaryFieldArithmetic.SpreadTable[value.Words[index] >> 8 & 255U] << 16);
        result.Words[(index << 1) + 1] = (BinaryFieldArithmetic.SpreadTable[value.Words[index] >> 16 & 255U] | BinaryFieldArithmetic.SpreadTable[value.Words[index] >> 24 & 255U] << 16);
      }
      BinaryFieldArithmetic.ReduceDispatch(ref result, modulus, reductionId);
    }

    /// <summary>
    /// If bit 0 is set, value is XORed with modulus and shifted right one bit across modulus.Length
    /// words; otherwise it is only shifted. Because InitCurveConstant always sets bit 0 of the
    /// modulus, the XOR clears bit 0, so the shift drops no set bit. result.Length is not set, and
    /// the method works in place.
    /// </summary>
    public static void HalveFieldNoMod(BigNumber value, BigNumber modulus, ref BigNumber result)
    {
      if ((value.Words[0] & 1U) != 0U)
      {
        for (int index = 0; index < modulus.Length - 1; index++)
        {
          result.Words[index] = (value.Words[index] ^ modulus.Words[index]) >> 1 | (value.Words[index + 1] ^ modulus.Words[index + 1]) << 31;
        }
        result.Words[modulus.Length - 1] = (value.Words[modulus.Length - 1] ^ modulus.Words[modulus.Length - 1]) >> 1;
      }
      else
      {
        for (int index = 0; index < modulus.Length - 1; index++)
        {
          result.Words[index] = (value.Words[index] >> 1 | value.Words[index + 1] << 31);
        }
        result.Words[modulus.Length - 1] = value.Words[modulus.Length - 1] >> 1;
      }
    }

    /// <summary>
    /// Computes numerator/denominator in GF(2)[x] with binary Euclid, using HalveFieldNoMod for
    /// halving and XorWords for subtraction. It keeps leftCoefficient·denominator ≡ numerator·left
    /// and the matching relation for right, so the coefficient of whichever operand reaches 1 is
    /// returned. Magnitudes are compared as integers, and left is replaced only when strictly
    /// greater.
    /// </summary>
    public static void InvertFieldXor(BigNumber numerator, BigNumber denominator, BigNumber modulus, ref BigNumber result)
    {
      BigNumber left = new BigNumber();
      BigNumber right = new BigNumber();
      BigNumber leftCoefficient = new BigNumber();
      BigNumber rightCoefficient = new BigNumber();
      BigNumber.Assign(ref left, denominator);
      BigNumber.Assign(ref right, modulus);
      BigNumber.Assign(ref leftCoefficient, numerator);
      // The coefficient is widened to the modulus width because numerator may have fewer words,
      // while HalveFieldNoMod and XorWords read modulus.Length words.
      leftCoefficient.Length = modulus.Length;
      BinaryFieldArithmetic.CopyFieldValue(ref rightCoefficient, modulus);
      while (!BinaryFieldArithmetic.IsOneElement(left, modulus) && !BinaryFieldArithmetic.IsOneElement(right, modulus))
      {
        while ((left.Words[0] & 1U) == 0U)
        {
          BinaryFieldArithmetic.HalveFieldNoMod(left, modulus, ref left);
          BinaryFieldArithmetic.HalveFieldNoMod(leftCoefficient, modulus, ref leftCoefficient);
        }
        while ((right.Words[0] & 1U) == 0U)
        {
          BinaryFieldArithmetic.HalveFieldNoMod(right, modulus, ref right);
          BinaryFieldArithmetic.HalveFieldNoMod(rightCoefficient, modulus, ref rightCoefficient);
        }
        if (BinaryFieldArithmetic.CompareElements(left, right, modulus) == 1)
        {
          BinaryFieldArithmetic.XorWords(left, right, modulus, ref left);
          BinaryFieldArithmetic.XorWords(leftCoefficient, rightCoefficient, modulus, ref leftCoefficient);
        }
        else
        {
          BinaryFieldArithmetic.XorWords(right, left, modulus, ref right);
          BinaryFieldArithmetic.XorWords(rightCoefficient, leftCoefficient, modulus, ref rightCoefficient);
        }
      }
      if (BinaryFieldArithmetic.IsOneElement(left, modulus))
      {
        BigNumber.Assign(ref result, leftCoefficient);
      }
      else
      {
        BigNumber.Assign(ref result, rightCoefficient);
      }
    }

    /// <summary>
    /// Despite its name, computes the inverse of value in GF(2)[x] with the same loop as
    /// InvertFieldXor, with the numerator fixed at 1. ComputeTraceBit, TrySolveHalfTrace and
    /// ComputeDoubleChain rely on it for division.
    /// </summary>
    public static void HalveFieldXor(BigNumber value, BigNumber modulus, ref BigNumber result)
    {
      BigNumber left = new BigNumber();
      BigNumber right = new BigNumber();
      BigNumber leftCoefficient = new BigNumber();
      BigNumber rightCoefficient = new BigNumber();
      BigNumber.Assign(ref left, value);
      BigNumber.Assign(ref right, modulus);
      BinaryFieldArithmetic.SetOneValue(ref leftCoefficient, modulus);
      BinaryFieldArithmetic.CopyFieldValue(ref rightCoefficient, modulus);
      while (!BinaryFieldArithmetic.IsOneElement(left, modulus) && !BinaryFieldArithmetic.IsOneElement(right, modulus))
      {
        while ((left.Words[0] & 1U) == 0U)
        {
          BinaryFieldArithmetic.HalveFieldNoMod(left, modulus, ref left);
          BinaryFieldArithmetic.HalveFieldNoMod(leftCoefficient, modulus, ref leftCoefficient);
        }
        while ((right.Words[0] & 1U) == 0U)
        {
          BinaryFieldArithmetic.HalveFieldNoMod(right, modulus, ref right);
          BinaryFieldArithmetic.HalveFieldNoMod(rightCoefficient, modulus, ref rightCoefficient);
        }
        if (BinaryFieldArithmetic.CompareElements(left, right, modulus) == 1)
        {
          BinaryFieldArithmetic.XorWords(left, right, modulus, ref left);
          BinaryFieldArithmetic.XorWords(leftCoefficient, rightCoefficient, modulus, ref leftCoefficient);
        }
        else
        {
          BinaryFieldArithmetic.XorWords(right, left, modulus, ref right);
          BinaryFieldArithmetic.XorWords(rightCoefficient, leftCoefficient, modulus, ref rightCoefficient);
        }
      }
      if (BinaryFieldArithmetic.IsOneElement(left, modulus))
      {
        BigNumber.Assign(ref result, leftCoefficient);
      }
      else
      {
        BigNumber.Assign(ref result, rightCoefficient);
      }
    }

    /// <summary>
    /// Runs count = (BitLength(modulus) − 1) &gt;&gt; 1 rounds, starting from value. Each round
    /// applies SquareSpread twice and then XORs value back in. For a modulus with BitLength 164,
    /// count = 163 &gt;&gt; 1 = 81.
    /// </summary>
    public static void SquareChain(BigNumber value, BigNumber modulus, int reductionId, ref BigNumber result)
    {
      BigNumber squared = new BigNumber();
      int count = BigNumber.BitLength(modulus);
      count = (count - 1 >> 1);
      BigNumber.Assign(ref result, value);
      for (int step = 0; step < count; step++)
      {
        BinaryFieldArithmetic.SquareSpread(result, modulus, reductionId, ref squared);
        BinaryFieldArithmetic.SquareSpread(squared, modulus, reductionId, ref result);
        BinaryFieldArithmetic.XorWords(result, value, modulus, ref result);
      }
    }

    /// <summary>
    /// Walks the exponent bits below the top one, starting from value. Each step applies
    /// SquareSpread, and a set bit also multiplies by value through ComputeSquareChain. Example
    /// exponent 6 (110): bit 1 is set, giving S(value)·value; bit 0 is clear, giving S of that.
    /// </summary>
    public static void SquareRepeated(BigNumber value, BigNumber exponent, BigNumber modulus, int reductionId, ref BigNumber result)
    {
      BigNumber squared = new BigNumber();
      BigNumber scratch = new BigNumber();
      BigNumber.Assign(ref result, value);
      for (int bit = BigNumber.BitLength(exponent) - 2; bit >= 0; bit--)
      {
        BinaryFieldArithmetic.SquareSpread(result, modulus, reductionId, ref squared);
        if (BigNumber.IsBitSet(exponent, bit))
        {
          BinaryFieldArithmetic.ComputeSquareChain(squared, value, modulus, reductionId, ref scratch, ref result);
        }
        else
        {
          BigNumber.Assign(ref result, squared);
        }
      }
    }

    /// <summary>
    /// Looks for z with SquareSpread(z) XOR z = value and returns it in result. For odd degree,
    /// SquareChain gives one candidate, which is checked and either returned or rejected. For even
    /// degree, a loop over random elements runs until a usable candidate appears or the solvability
    /// check fails.
    /// </summary>
    public static bool TryInvertPower(BigNumber value, BigNumber modulus, int reductionId, ref BigNumber result)
    {
      int degree = BigNumber.BitLength(modulus) - 1;
      BigNumber candidate = new BigNumber();
      BigNumber work = new BigNumber();
      if ((degree & 1) == 1)
      {
        BinaryFieldArithmetic.SquareChain(value, modulus, reductionId, ref candidate);
        BinaryFieldArithmetic.SquareSpread(candidate, modulus, reductionId, ref work);
        BinaryFieldArithmetic.XorWords(work, candidate, modulus, ref work);
        if (BinaryFieldArithmetic.CompareElements(value, work, modulus) == 0)
        {
          BigNumber.Assign(ref result, candidate);
          return true;
        }
        return false;
      }
      BigNumber scratch = new BigNumber();
      BigNumber squared = new BigNumber();
      BigNumber product = new BigNumber();
      BigNumber power = new BigNumber();
      for (;;)
      {
        BigNumber.FillRandom(work, modulus.Length);
        BinaryFieldArithmetic.ReduceDispatch(ref work, modulus, reductionId);
        BinaryFieldArithmetic.CopyFieldValue(ref candidate, modulus);
        BigNumber.Assign(ref power, value);
        // Over degree − 1 steps, candidate absorbs a product with the random work element plus
        // SquareSpread of itself, while power accumulates SquareSpread(power) XOR value.
        for (int step = 1; step <= degree - 1; step++)
        {
          BinaryFieldArithmetic.SquareSpread(power, modulus, reductionId, ref squared);
          BinaryFieldArithmetic.ComputeSquareChain(work, squared, modulus, reductionId, ref scratch, ref product);
          BinaryFieldArithmetic.SquareSpread(candidate, modulus, reductionId, ref scratch);
          BinaryFieldArithmetic.XorWords(product, scratch, modulus, ref candidate);
          BinaryFieldArithmetic.XorWords(squared, value, modulus, ref power);
        }
        // A nonzero power after the steps makes the method return false, with result untouched.
        if (!BinaryFieldArithmetic.IsZeroVector(power, modulus))
        {
          return false;
        }
        // A candidate with SquareSpread(candidate) XOR candidate equal to zero is rejected and
        // another random element is drawn.
        BinaryFieldArithmetic.SquareSpread(candidate, modulus, reductionId, ref scratch);
        BinaryFieldArithmetic.XorWords(scratch, candidate, modulus, ref scratch);
        if (!BinaryFieldArithmetic.IsZeroVector(scratch, modulus))
        {
          BigNumber.Assign(ref result, candidate);
          return true;
        }
      }
    }

    /// <summary>
    /// Adds two affine points over GF(2): λ = (y1⊕y2)/(x1⊕x2), x' = S(λ)⊕λ⊕x1⊕x2⊕a and y' =
    /// λ·(x1⊕x')⊕x'⊕y1, where S is SquareSpread. Equal points go to ComputeQuadraticHalf, equal x
    /// with different y gives infinity, and an input at infinity returns the other point.
    /// </summary>
    public static void ComputeTraceStep(BigNumber x1, BigNumber y1, BigNumber x2, BigNumber y2, BigNumber curveA, BigNumber modulus, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      if (x2.Length == 0)
      {
        BigNumber.Assign(ref resultX, x1);
        BigNumber.Assign(ref resultY, y1);
        return;
      }
      if (x1.Length == 0)
      {
        BigNumber.Assign(ref resultX, x2);
        BigNumber.Assign(ref resultY, y2);
        return;
      }
      BigNumber deltaX = new BigNumber();
      BigNumber deltaY = new BigNumber();
      BigNumber slope = new BigNumber();
      BigNumber scratch = new BigNumber();
      if (BinaryFieldArithmetic.CompareElements(x1, x2, modulus) == 0)
      {
        if (BinaryFieldArithmetic.CompareElements(y1, y2, modulus) == 0)
        {
          BinaryFieldArithmetic.ComputeQuadraticHalf(x1, y1, curveA, modulus, reductionId, ref resultX, ref resultY);
        }
        else
        {
          resultX.Length = 0;
        }
      }
      else
      {
        BinaryFieldArithmetic.XorWords(x1, x2, modulus, ref deltaX);
        BinaryFieldArithmetic.XorWords(y1, y2, modulus, ref deltaY);
        BinaryFieldArithmetic.InvertFieldXor(deltaY, deltaX, modulus, ref slope);
        BinaryFieldArithmetic.SquareSpread(slope, modulus, reductionId, ref resultX);
        BinaryFieldArithmetic.XorWords(resultX, slope, modulus, ref resultX);
        BinaryFieldArithmetic.XorWords(resultX, deltaX, modulus, ref resultX);
        BinaryFieldArithmetic.XorWords(resultX, curveA, modulus, ref resultX);
        // deltaX is reused to hold x1 ⊕ x' for the y' product.
        BinaryFieldArithmetic.XorWords(x1, resultX, modulus, ref deltaX);
        BinaryFieldArithmetic.ComputeSquareChain(slope, deltaX, modulus, reductionId, ref scratch, ref resultY);
        BinaryFieldArithmetic.XorWords(resultY, resultX, modulus, ref resultY);
        BinaryFieldArithmetic.XorWords(resultY, y1, modulus, ref resultY);
      }
    }

    /// <summary>
    /// Doubles an affine point over GF(2): λ = x ⊕ y/x, x' = S(λ)⊕λ⊕a and y' = S(x) ⊕ λ·x' ⊕ x'.
    /// Infinity or x = 0 gives infinity, which also keeps a zero divisor away from InvertFieldXor.
    /// </summary>
    public static void ComputeQuadraticHalf(BigNumber x, BigNumber y, BigNumber curveA, BigNumber modulus, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      if (x.Length == 0 || BinaryFieldArithmetic.IsZeroVector(x, modulus))
      {
        resultX.Length = 0;
        return;
      }
      BigNumber slope = new BigNumber();
      BigNumber squared = new BigNumber();
      BigNumber scratch = new BigNumber();
      BinaryFieldArithmetic.InvertFieldXor(y, x, modulus, ref slope);
      BinaryFieldArithmetic.XorWords(x, slope, modulus, ref slope);
      BinaryFieldArithmetic.SquareSpread(slope, modulus, reductionId, ref squared);
      BinaryFieldArithmetic.XorWords(slope, squared, modulus, ref resultX);
      BinaryFieldArithmetic.XorWords(resultX, curveA, modulus, ref resultX);
      BinaryFieldArithmetic.SquareSpread(x, modulus, reductionId, ref resultY);
      BinaryFieldArithmetic.ComputeSquareChain(slope, resultX, modulus, reductionId, ref scratch, ref squared);
      BinaryFieldArithmetic.XorWords(resultY, squared, modulus, ref resultY);
      BinaryFieldArithmetic.XorWords(resultY, resultX, modulus, ref resultY);
    }

    /// <summary>
    /// Affine scalar multiplication over GF(2) with the same top-down add-then-double pattern as
    /// ComputeFieldInverse, using ComputeTraceStep and ComputeQuadraticHalf. Infinity comes back as
    /// resultX.Length 0.
    /// </summary>
    public static void ComputeSquareRootChainAlt(BigNumber x, BigNumber y, BigNumber curveA, BigNumber modulus, BigNumber scalar, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      BigNumber accX = new BigNumber();
      BigNumber accY = new BigNumber();
      BigNumber tempX = new BigNumber();
      BigNumber tempY = new BigNumber();
      accX.Length = 0;
      for (int bit = BigNumber.BitLength(scalar) - 1; bit >= 1; bit--)
      {
        if (BigNumber.IsBitSet(scalar, bit))
        {
          BinaryFieldArithmetic.ComputeTraceStep(accX, accY, x, y, curveA, modulus, reductionId, ref tempX, ref tempY);
        }
        else
        {
          BigNumber.Assign(ref tempX, accX);
          BigNumber.Assign(ref tempY, accY);
        }
        BinaryFieldArithmetic.ComputeQuadraticHalf(tempX, tempY, curveA, modulus, reductionId, ref accX, ref accY);
      }
      if (BigNumber.IsBitSet(scalar, 0))
      {
        BinaryFieldArithmetic.ComputeTraceStep(accX, accY, x, y, curveA, modulus, reductionId, ref tempX, ref tempY);
        BigNumber.Assign(ref accX, tempX);
        BigNumber.Assign(ref accY, tempY);
      }
      BigNumber.Assign(ref resultX, accX);
      BigNumber.Assign(ref resultY, accY);
    }

    /// <summary>
    /// Tests S(y) ⊕ x·y against S(x)·a ⊕ S(x)·x ⊕ b, with S as SquareSpread and products from
    /// ComputeSquareChain.
    /// </summary>
    public static bool EqualsSum(BigNumber x, BigNumber y, BigNumber curveA, BigNumber curveB, BigNumber modulus, int reductionId)
    {
      BigNumber left = new BigNumber();
      BigNumber scratch = new BigNumber();
      BigNumber term = new BigNumber();
      BigNumber right = new BigNumber();
      BinaryFieldArithmetic.SquareSpread(x, modulus, reductionId, ref left);
      BinaryFieldArithmetic.ComputeSquareChain(left, curveA, modulus, reductionId, ref scratch, ref term);
      BinaryFieldArithmetic.ComputeSquareChain(left, x, modulus, reductionId, ref scratch, ref right);
      BinaryFieldArithmetic.XorWords(term, right, modulus, ref left);
      BinaryFieldArithmetic.XorWords(left, curveB, modulus, ref left);
      BinaryFieldArithmetic.SquareSpread(y, modulus, reductionId, ref right);
      BinaryFieldArithmetic.ComputeSquareChain(y, x, modulus, reductionId, ref scratch, ref term);
      BinaryFieldArithmetic.XorWords(term, right, modulus, ref right);
      return BinaryFieldArithmetic.CompareElements(left, right, modulus) == 0;
    }

    /// <summary>
    /// Returns bit 0 of y·(1/x) in GF(2), or 0 when x is zero so no inversion is attempted.
    /// </summary>
    public static int ComputeTraceBit(BigNumber x, BigNumber y, BigNumber modulus, int reductionId)
    {
      if (BinaryFieldArithmetic.IsZeroVector(x, modulus))
      {
        return 0;
      }
      BigNumber inverse = new BigNumber();
      BigNumber scratch = new BigNumber();
      BigNumber product = new BigNumber();
      BinaryFieldArithmetic.HalveFieldXor(x, modulus, ref inverse);
      BinaryFieldArithmetic.ComputeSquareChain(y, inverse, modulus, reductionId, ref scratch, ref product);
      return (int)product.Words[0] & 1;
    }

    /// <summary>
    /// Finds y for a given x over GF(2), choosing between the two solutions by parity. It returns
    /// false when TryInvertPower finds no solution.
    /// </summary>
    public static bool TrySolveHalfTrace(int parity, BigNumber x, BigNumber curveA, BigNumber curveB, BigNumber modulus, int reductionId, ref BigNumber result)
    {
      BigNumber temp = new BigNumber();
      // For x = 0, y comes from SquareRepeated of curveB with exponent 1 << (BitLength − 2); for a
      // BitLength of 164 that is 2^162.
      if (BinaryFieldArithmetic.IsZeroVector(x, modulus))
      {
        BinaryFieldArithmetic.SetOneValue(ref temp, modulus);
        BigNumber.ShiftLeftBits(temp, BigNumber.BitLength(modulus) - 2);
        BinaryFieldArithmetic.SquareRepeated(curveB, temp, modulus, reductionId, ref result);
        return true;
      }
      BigNumber root = new BigNumber();
      BigNumber scratch = new BigNumber();
      // β = x ⊕ a ⊕ b·S(1/x). TryInvertPower solves S(z) ⊕ z = β, and y = z·x when z's low bit
      // equals parity, otherwise (z⊕1)·x.
      BinaryFieldArithmetic.HalveFieldXor(x, modulus, ref temp);
      BinaryFieldArithmetic.SquareSpread(temp, modulus, reductionId, ref root);
      BinaryFieldArithmetic.ComputeSquareChain(root, curveB, modulus, reductionId, ref scratch, ref temp);
      BinaryFieldArithmetic.XorWords(temp, curveA, modulus, ref temp);
      BinaryFieldArithmetic.XorWords(temp, x, modulus, ref temp);
      if (!BinaryFieldArithmetic.TryInvertPower(temp, modulus, reductionId, ref root))
      {
        return false;
      }
      if ((long)(root.Words[0] & 1U) == parity)
      {
        BinaryFieldArithmetic.ComputeSquareChain(root, x, modulus, reductionId, ref scratch, ref result);
      }
      else
      {
        BinaryFieldArithmetic.SetOneValue(ref temp, modulus);
        BinaryFieldArithmetic.XorWords(root, temp, modulus, ref root);
        BinaryFieldArithmetic.ComputeSquareChain(root, x, modulus, reductionId, ref scratch, ref result);
      }
      return true;
    }

    /// <summary>
    /// Doubles a point (x, y, z) in projective form over GF(2): Z' = S(x)·S(z), X' = S(S(x)) ⊕
    /// b·S(S(z)) and Y' = X'·(S(y) ⊕ a·Z' ⊕ b·S(S(z))) ⊕ b·S(S(z))·Z'. Infinity stays infinity.
    /// </summary>
    public static void ComputeTraceLoop(BigNumber x, BigNumber y, BigNumber z, BigNumber curveA, BigNumber curveB, BigNumber modulus, int reductionId, ref BigNumber resultX, ref BigNumber resultY, ref BigNumber resultZ)
    {
      if (x.Length == 0)
      {
        resultX.Length = 0;
        return;
      }
      BigNumber temp = new BigNumber();
      BigNumber first = new BigNumber();
      BigNumber second = new BigNumber();
      BigNumber scratch = new BigNumber();
      BinaryFieldArithmetic.SquareSpread(z, modulus, reductionId, ref first);
      BinaryFieldArithmetic.SquareSpread(x, modulus, reductionId, ref second);
      BinaryFieldArithmetic.ComputeSquareChain(first, second, modulus, reductionId, ref scratch, ref resultZ);
      BinaryFieldArithmetic.SquareSpread(second, modulus, reductionId, ref resultX);
      BinaryFieldArithmetic.SquareSpread(first, modulus, reductionId, ref temp);
      BinaryFieldArithmetic.ComputeSquareChain(curveB, temp, modulus, reductionId, ref scratch, ref second);
      BinaryFieldArithmetic.XorWords(resultX, second, modulus, ref resultX);
      BinaryFieldArithmetic.SquareSpread(y, modulus, reductionId, ref first);
      // For a = 1 the a·Z' term is a plain XOR, and for a = 0 it is skipped, so the general
      // multiply runs only for other values.
      if (BinaryFieldArithmetic.IsOneElement(curveA, modulus))
      {
        BinaryFieldArithmetic.XorWords(first, resultZ, modulus, ref first);
      }
      else if (!BinaryFieldArithmetic.IsZeroVector(curveA, modulus))
      {
        BinaryFieldArithmetic.ComputeSquareChain(curveA, resultZ, modulus, reductionId, ref scratch, ref temp);
        BinaryFieldArithmetic.XorWords(first, temp, modulus, ref first);
      }
      BinaryFieldArithmetic.XorWords(first, second, modulus, ref first);
      BinaryFieldArithmetic.ComputeSquareChain(resultX, first, modulus, reductionId, ref scratch, ref resultY);
      BinaryFieldArithmetic.ComputeSquareChain(second, resultZ, modulus, reductionId, ref scratch, ref first);
      BinaryFieldArithmetic.XorWords(resultY, first, modulus, ref resultY);
    }

    /// <summary>
    /// Adds a projective point (x1, y1, z1) and an affine point (x2, y2) over GF(2). B = x2·z1 ⊕ x1
    /// is placed in resultX and A = y1 ⊕ S(z1)·y2 in resultY. If either input is at infinity the
    /// other is returned, the affine one with z set to 1.
    /// </summary>
    public static void ComputeTraceChainWide(BigNumber x1, BigNumber y1, BigNumber z1, BigNumber x2, BigNumber y2, BigNumber curveA, BigNumber curveB, BigNumber modulus, int reductionId, ref BigNumber resultX, ref BigNumber resultY, ref BigNumber resultZ)
    {
      if (x2.Length == 0)
      {
        BigNumber.Assign(ref resultX, x1);
        BigNumber.Assign(ref resultY, y1);
        BigNumber.Assign(ref resultZ, z1);
        return;
      }
      if (x1.Length == 0)
      {
        BigNumber.Assign(ref resultX, x2);
        BigNumber.Assign(ref resultY, y2);
        BinaryFieldArithmetic.SetOneValue(ref resultZ, modulus);
        return;
      }
      BigNumber termC = new BigNumber();
      BigNumber termZ = new BigNumber();
      BigNumber termE = new BigNumber();
      BigNumber temp = new BigNumber();
      BigNumber scratch = new BigNumber();
      BinaryFieldArithmetic.ComputeSquareChain(x2, z1, modulus, reductionId, ref scratch, ref termC);
      BinaryFieldArithmetic.SquareSpread(z1, modulus, reductionId, ref termZ);
      BinaryFieldArithmetic.XorWords(termC, x1, modulus, ref resultX);
      BinaryFieldArithmetic.ComputeSquareChain(z1, resultX, modulus, reductionId, ref scratch, ref termC);
      BinaryFieldArithmetic.ComputeSquareChain(termZ, y2, modulus, reductionId, ref scratch, ref termE);
      BinaryFieldArithmetic.XorWords(y1, termE, modulus, ref resultY);
      // B = 0 means equal x. If A is also 0 the point (x2, y2, 1) is doubled with
      // ComputeTraceLoop; otherwise the result is infinity.
      if (BinaryFieldArithmetic.IsZeroVector(resultX, modulus))
      {
        if (BinaryFieldArithmetic.IsZeroVector(resultY, modulus))
        {
          BinaryFieldArithmetic.SetOneValue(ref termC, modulus);
          BinaryFieldArithmetic.ComputeTraceLoop(x2, y2, termC, curveA, curveB, modulus, reductionId, ref resultX, ref resultY, ref resultZ);
          return;
        }
        resultX.Length = 0;
        return;
      }
      // With C = z1·B, resultZ = S(C) and E = C·A. C then absorbs a·S(z1), which becomes a plain
      // XOR for a = 1 and is skipped for a = 0. X' = C·S(B) ⊕ S(A) ⊕ E, and Y' = (x2·Z' ⊕ X')·(E ⊕
      // Z') ⊕ S(Z')·(x2 ⊕ y2).
      BinaryFieldArithmetic.SquareSpread(termC, modulus, reductionId, ref resultZ);
      BinaryFieldArithmetic.ComputeSquareChain(termC, resultY, modulus, reductionId, ref scratch, ref termE);
      if (BinaryFieldArithmetic.IsOneElement(curveA, modulus))
      {
        BinaryFieldArithmetic.XorWords(termC, termZ, modulus, ref termC);
      }
      else if (!BinaryFieldArithmetic.IsZeroVector(curveA, modulus))
      {
        BinaryFieldArithmetic.ComputeSquareChain(termZ, curveA, modulus, reductionId, ref scratch, ref temp);
        BinaryFieldArithmetic.XorWords(termC, temp, modulus, ref termC);
      }
      BinaryFieldArithmetic.SquareSpread(resultX, modulus, reductionId, ref termZ);
      BinaryFieldArithmetic.ComputeSquareChain(termC, termZ, modulus, reductionId, ref scratch, ref resultX);
      BinaryFieldArithmetic.SquareSpread(resultY, modulus, reductionId, ref termZ);
      BinaryFieldArithmetic.XorWords(resultX, termZ, modulus, ref resultX);
      BinaryFieldArithmetic.XorWords(resultX, termE, modulus, ref resultX);
      BinaryFieldArithmetic.ComputeSquareChain(x2, resultZ, modulus, reductionId, ref scratch, ref termZ);
      BinaryFieldArithmetic.XorWords(termZ, resultX, modulus, ref termZ);
      BinaryFieldArithmetic.SquareSpread(resultZ, modulus, reductionId, ref termC);
      BinaryFieldArithmetic.XorWords(termE, resultZ, modulus, ref termE);
      BinaryFieldArithmetic.ComputeSquareChain(termZ, termE, modulus, reductionId, ref scratch, ref resultY);
      BinaryFieldArithmetic.XorWords(x2, y2, modulus, ref termZ);
      BinaryFieldArithmetic.ComputeSquareChain(termC, termZ, modulus, reductionId, ref scratch, ref termE);
      BinaryFieldArithmetic.XorWords(resultY, termE, modulus, ref resultY);
    }

    /// <summary>
    /// Follows the same steps as ComputeQuadraticHalf, doubling an affine GF(2) point. The only
    /// difference is that squared, already used, serves as ComputeSquareChain's scratch.
    /// </summary>
    public static void ComputeHalfTrace(BigNumber x, BigNumber y, BigNumber curveA, BigNumber modulus, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      if (x.Length == 0 || BinaryFieldArithmetic.IsZeroVector(x, modulus))
      {
        resultX.Length = 0;
        return;
      }
      BigNumber slope = new BigNumber();
      BigNumber squared = new BigNumber();
      BigNumber product = new BigNumber();
      BinaryFieldArithmetic.InvertFieldXor(y, x, modulus, ref slope);
      BinaryFieldArithmetic.XorWords(x, slope, modulus, ref slope);
      BinaryFieldArithmetic.SquareSpread(slope, modulus, reductionId, ref squared);
      BinaryFieldArithmetic.XorWords(slope, squared, modulus, ref resultX);
      BinaryFieldArithmetic.XorWords(resultX, curveA, modulus, ref resultX);
      BinaryFieldArithmetic.SquareSpread(x, modulus, reductionId, ref resultY);
      BinaryFieldArithmetic.ComputeSquareChain(slope, resultX, modulus, reductionId, ref squared, ref product);
      BinaryFieldArithmetic.XorWords(resultY, product, modulus, ref resultY);
      BinaryFieldArithmetic.XorWords(resultY, resultX, modulus, ref resultY);
    }

    /// <summary>
    /// Converts projective (x, y, z) over GF(2) to affine x/z and y/S(z). z must be invertible for
    /// HalveFieldXor to finish.
    /// </summary>
    public static void ComputeDoubleChain(BigNumber x, BigNumber y, BigNumber z, BigNumber modulus, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      BigNumber inverse = new BigNumber();
      BigNumber inverseSquared = new BigNumber();
      BigNumber scratch = new BigNumber();
      BinaryFieldArithmetic.HalveFieldXor(z, modulus, ref inverse);
      BinaryFieldArithmetic.SquareSpread(inverse, modulus, reductionId, ref inverseSquared);
      BinaryFieldArithmetic.ComputeSquareChain(x, inverse, modulus, reductionId, ref scratch, ref resultX);
      BinaryFieldArithmetic.ComputeSquareChain(y, inverseSquared, modulus, reductionId, ref scratch, ref resultY);
    }

    /// <summary>
    /// Scalar multiplication over GF(2) in projective form, adding then doubling for each bit from
    /// the top and adding only for bit 0. The result is converted to affine; infinity or z = 0
    /// gives resultX.Length 0 and resultY cleared.
    /// </summary>
    public static void ComputeChainStep(BigNumber x, BigNumber y, BigNumber curveA, BigNumber curveB, BigNumber modulus, BigNumber scalar, int reductionId, ref BigNumber resultX, ref BigNumber resultY)
    {
      BigNumber accX = new BigNumber();
      BigNumber accY = new BigNumber();
      BigNumber accZ = new BigNumber();
      BigNumber tempX = new BigNumber();
      BigNumber tempY = new BigNumber();
      BigNumber tempZ = new BigNumber();
      accX.Length = 0;
      for (int bit = BigNumber.BitLength(scalar) - 1; bit >= 1; bit--)
      {
        if (BigNumber.IsBitSet(scalar, bit))
        {
          BinaryFieldArithmetic.ComputeTraceChainWide(accX, accY, accZ, x, y, curveA, curveB, modulus, reductionId, ref tempX, ref tempY, ref tempZ);
        }
        else
        {
          BigNumber.Assign(ref tempX, accX);
          BigNumber.Assign(ref tempY, accY);
          BigNumber.Assign(ref tempZ, accZ);
        }
        BinaryFieldArithmetic.ComputeTraceLoop(tempX, tempY, tempZ, curveA, curveB, modulus, reductionId, ref accX, ref accY, ref accZ);
      }
      if (BigNumber.IsBitSet(scalar, 0))
      {
        BinaryFieldArithmetic.ComputeTraceChainWide(accX, accY, accZ, x, y, curveA, curveB, modulus, reductionId, ref tempX, ref tempY, ref tempZ);
        BigNumber.Assign(ref accX, tempX);
        BigNumber.Assign(ref accY, tempY);
        BigNumber.Assign(ref accZ, tempZ);
      }
      if (accX.Length == 0 || BinaryFieldArithmetic.IsZero(accZ, modulus))
      {
        resultX.Length = 0;
        BinaryFieldArithmetic.CopyFieldValue(ref resultY, modulus);
        return;
      }
      BinaryFieldArithmetic.ComputeDoubleChain(accX, accY, accZ, modulus, reductionId, ref resultX, ref resultY);
    }

    /// <summary>
    /// Writes Length words as big-endian bytes, highest word first and four bytes per word, keeping
    /// leading zero bytes. Example: Words {0x01020304, 0x0A0B0C0D} give 0A 0B 0C 0D 01 02 03 04.
    /// </summary>
    public static byte[] ToBytes(BigNumber value)
    {
      byte[] bytes = new byte[value.Length << 2];
      int offset = 0;
      for (int index = value.Length - 1; index >= 0; index--)
      {
        bytes[offset] = (byte)(value.Words[index] >> 24 & 255U);
        bytes[offset + 1] = (byte)(value.Words[index] >> 16 & 255U);
        bytes[offset + 2] = (byte)(value.Words[index] >> 8 & 255U);
        bytes[offset + 3] = (byte)(value.Words[index] & 255U);
        offset += 4;
      }
      return bytes;
    }

    /// <summary>
    /// Strips leading zero bytes from ToBytes output. An all-zero or empty value gives an empty
    /// array.
    /// </summary>
    public static byte[] ToTrimmedBytes(BigNumber value)
    {
      byte[] array = BinaryFieldArithmetic.ToBytes(value);
      int start;
      for (start = 0; start < array.Length && array[start] == 0; start++)
      {
      }
      byte[] result;
      if (start < array.Length)
      {
        // count runs from the first nonzero byte to the end of the array.
        int count = array.Length - start;
        byte[] trimmed = new byte[count];
        ArrayUtil.m(array, start, trimmed, 0, count);
        result = trimmed;
      }
      else
      {
        result = new byte[0];
      }
      return result;
    }

    /// <summary>
    /// Builds a GF(2) polynomial with bits degree and 0 set, plus term1–term3 when positive, so
    /// zero or negative terms are skipped. Length (degree + 32) &gt;&gt; 5 is the word count for
    /// degree + 1 bits: degree 163 gives 195 &gt;&gt; 5 = 6 words.
    /// </summary>
    public static void InitCurveConstant(BigNumber value, int degree, int term1, int term2, int term3)
    {
      value.Length = degree + 32 >> 5;
      for (int index = 0; index < value.Length; index++)
      {
        value.Words[index] = 0U;
      }
      BigNumber.SetBit(value, degree, true);
      BigNumber.SetBit(value, 0, true);
      if (term1 > 0)
      {
        BigNumber.SetBit(value, term1, true);
      }
      if (term2 > 0)
      {
        BigNumber.SetBit(value, term2, true);
      }
      if (term3 > 0)
      {
        BigNumber.SetBit(value, term3, true);
      }
    }

    /// <summary>
    /// Writes into element 0 of each array: degree gets the top set bit, and first, second and
    /// third get the three lowest set bits strictly between bit 0 and the top. Positions not found
    /// stay 0. Example with bits 5, 2 and 0: degree 5, first 2, second 0, third 0.
    /// </summary>
    public static void FindSetBitBounds(BigNumber value, int[] degree, int[] first, int[] second, int[] third)
    {
      int firstBit = 0;
      int secondBit = 0;
      int thirdBit = 0;
      int top = BigNumber.BitLength(value) - 1;
      int bit;
      int next = 0;
      for (bit = 1; bit < top; bit++)
      {
        if (BigNumber.IsBitSet(value, bit))
        {
          firstBit = bit;
          next = bit + 1;
          break;
        }
      }
      for (bit = next; bit < top; bit++)
      {
        if (BigNumber.IsBitSet(value, bit))
        {
          secondBit = bit;
          next = bit + 1;
          break;
        }
      }
      for (bit = next; bit < top; bit++)
      {
        if (BigNumber.IsBitSet(value, bit))
        {
          thirdBit = bit;
          break;
        }
      }
      degree[0] = top;
      first[0] = firstBit;
      second[0] = secondBit;
      third[0] = thirdBit;
    }

    /// <summary>
    /// Lookup table indexed by byte values 0–255 and read only by SquareSpread, which joins two
    /// lookups per output word with the second shifted left 16.
    /// </summary>
    private static uint[] SpreadTable = new uint[]
    {
              0U,
              1U,
              4U,
              5U,
              16U,
              17U,
              20U,
              21U,
              64U,
              65U,
              68U,
              69U,
              80U,
              81U,
              84U,
              85U,
              256U,
              257U,
              260U,
              261U,
              272U,
              273U,
              276U,
              277U,
              320U,
              321U,
              324U,
              325U,
              336U,
              337U,
              340U,
              341U,
              1024U,
              1025U,
              1028U,
              1029U,
              1040U,
              1041U,
              1044U,
              1045U,
              1088U,
              1089U,
              1092U,
              1093U,
              1104U,
              1105U,
              1108U,
              1109U,
              1280U,
              1281U,
              1284U,
              1285U,
              1296U,
              1297U,
              1300U,
              1301U,
              1344U,
              1345U,
              1348U,
              1349U,
              1360U,
              1361U,
              1364U,
              1365U,
              4096U,
              4097U,
              4100U,
              4101U,
              4112U,
              4113U,
              4116U,
              4117U,
              4160U,
              4161U,
              4164U,
              4165U,
              4176U,
              4177U,
              4180U,
              4181U,
              4352U,
              4353U,
              4356U,
              4357U,
              4368U,
              4369U,
              4372U,
              4373U,
              4416U,
              4417U,
              4420U,
              4421U,
              4432U,
              4433U,
              4436U,
              4437U,
              5120U,
              5121U,
              5124U,
              5125U,
              5136U,
              5137U,
              5140U,
              5141U,
              5184U,
              5185U,
              5188U,
              5189U,
              5200U,
              5201U,
              5204U,
              5205U,
              5376U,
              5377U,
              5380U,
              5381U,
              5392U,
              5393U,
              5396U,
              5397U,
              5440U,
              5441U,
              5444U,
              5445U,
              5456U,
              5457U,
              5460U,
              5461U,
              16384U,
              16385U,
              16388U,
              16389U,
              16400U,
              16401U,
              16404U,
              16405U,
              16448U,
              16449U,
              16452U,
              16453U,
              16464U,
              16465U,
              16468U,
              16469U,
              16640U,
              16641U,
              16644U,
              16645U,
              16656U,
              16657U,
              16660U,
              16661U,
              16704U,
              16705U,
              16708U,
              16709U,
              16720U,
              16721U,
              16724U,
              16725U,
              17408U,
              17409U,
              17412U,
              17413U,
              17424U,
              17425U,
              17428U,
              17429U,
              17472U,
              17473U,
              17476U,
              17477U,
              17488U,
              17489U,
              17492U,
              17493U,
              17664U,
              17665U,
              17668U,
              17669U,
              17680U,
              17681U,
              17684U,
              17685U,
              17728U,
              17729U,
              17732U,
              17733U,
              17744U,
              17745U,
              17748U,
              17749U,
              20480U,
              20481U,
              20484U,
              20485U,
              20496U,
              20497U,
              20500U,
              20501U,
              20544U,
              20545U,
              20548U,
              20549U,
              20560U,
              20561U,
              20564U,
              20565U,
              20736U,
              20737U,
              20740U,
              20741U,
              20752U,
              20753U,
              20756U,
              20757U,
              20800U,
              20801U,
              20804U,
              20805U,
              20816U,
              20817U,
              20820U,
              20821U,
              21504U,
              21505U,
              21508U,
              21509U,
              21520U,
              21521U,
              21524U,
              21525U,
              21568U,
              21569U,
              21572U,
              21573U,
              21584U,
              21585U,
              21588U,
              21589U,
              21760U,
              21761U,
              21764U,
              21765U,
              21776U,
              21777U,
              21780U,
              21781U,
              21824U,
              21825U,
              21828U,
              21829U,
              21840U,
              21841U,
              21844U,
              21845U
    };
  }
}
