/*
 * Fixed-capacity signed big integers stored as 32-bit words, least significant first, with static
 * routines that work in place: loading from big-endian bytes, shifts, bit access, add, subtract,
 * schoolbook multiply, bitwise remainder, a binary extended GCD and Montgomery modular
 * exponentiation. Every instance owns a Words array of MaxWords entries, and Length says how many
 * low words count. Many routines trim leading zero words, because IsGreater and IsEqual compare
 * Length first. A true IsNegative flag means non-negative and false means negative, and Add and
 * Subtract hand mixed signs to each other by briefly flipping their operands' flags. ModInverse
 * ties the parts together: ExtendedGcd gives a one-word constant, Mod and Multiply convert the
 * base, and MontgomeryMultiply does the squarings.
 */
using CryptoBridge = Asn1Codec.CryptoHelper3;
namespace Ciphers { 
using System;
using System.Security.Cryptography;
internal sealed class BigNumber { 

public int Length;			// number of used elements in the Words array
public uint[] Words;		// words of the number, least significant first
/// <summary>
/// True is the state of new and reset numbers; Multiply and Subtract set it false for negative
/// results.
/// </summary>
public bool IsNegative;		// sign of the number
public bool IsMarked;
/// <summary>
/// A new number holds 1, not 0, with the non-negative flag; ExtendedGcd relies on this for a
/// coefficient's starting value.
/// </summary>
public BigNumber() {
this.Words = new uint[MaxWords];
this.Words[0] = 1;
this.Length = 1;
this.IsNegative = true;
this.IsMarked = false;
}

public void Reset( ) {
BigNumber.SetToOne(this);
}
/// <summary>
/// Unlike Clear, this also restores the sign flag and gives the value 1 rather than 0.
/// </summary>
public static void SetToOne(BigNumber number ) {
number.Length = 1;
number.Words[0] = 1;
int index;
for (index = 1;
 index < MaxWords; index++ ) {
number.Words[index] = 0;
}
number.IsNegative = true;
number.IsMarked = false;
}




/// <summary>
/// wordCount must be below MaxWords. The top word is not trimmed, so Length may count a zero top
/// word, and wordCount 0 leaves Length 0, which IsZero reads as zero.
/// </summary>
public static void FillRandom( BigNumber number, int wordCount ) {
RandomNumberGenerator rng;
byte[] buffer;
int index;
if ( (wordCount >= MaxWords) )
    throw new CryptographicException(TooLargeMessage);
rng = (RandomNumberGenerator) CryptoBridge.CreateRandomNumberGenerator("RNG");
buffer = new byte[4];
for ( index = 0; index < wordCount; index++ )
{
CryptoBridge.FillRandomBytes(rng, buffer);
number.Words[index] = (uint)Asn1Codec.PemEncodingHelper.ReadInt32Start(buffer);
}
number.Length = wordCount;
number.IsNegative = true;
for ( index = number.Length; index < MaxWords; index++ )
    number.Words[index] = 0;
}

public static CipherKey ToLInt( BigNumber number ) {throw new CryptographicException("LintToBigInteger is not implement!");
}

public static void FromLInt( CipherKey key, BigNumber number ) {throw new CryptographicException("BigIntegerToLInt is not implement!");
}

public static void SetFromBytes( byte[] data, BigNumber number ) {
BigNumber.SetFromByteRange(data, 0, data.Length, number);
}

/// <summary>
/// Reads count bytes as a big-endian unsigned value. Whole 4-byte groups are taken from the end of
/// the range, and any 1 to 3 leading bytes form the top word; for example 01 02 03 04 05 gives
/// Words[0] = 0x02030405, Words[1] = 0x01 and Length 2. The sign flag is left unchanged.
/// </summary>
public static void SetFromByteRange( byte[] data, int offset, int count, BigNumber number ) {
int remaining, index;
if ( (count >> 2 > MaxWords) )
    throw new CryptographicException(TooLargeMessage);

number.Length = count >> 2;
remaining = count;
for ( index = 0; index < number.Length; index++ )
{
number.Words[index] = ((data[offset + remaining - 4] & 0xFFu) << 24) |
               ((data[offset + remaining - 3] & 0xFFu) << 16) |
               ((data[offset + remaining - 2] & 0xFFu) << 8) |
                (data[offset + remaining - 1] & 0xFFu);
remaining -= 4;
}
if ( (remaining > 0) )
{
number.Length++;
number.Words[number.Length - 1] = 0;
for ( index = 0; remaining > 0; index += 8 )
    {
    // The leftover bytes are packed lowest first, each 8 bits further left than the last.
    number.Words[number.Length - 1] |= (uint) (number.Words[number.Length - 1] | (data[offset + remaining - 1] & 0xFF) << index);
    
    remaining--;
    }
}
// Leading zero words are dropped, keeping at least one, so zero bytes at the front of the input do
// not inflate Length.
for (;
 (number.Words[number.Length - 1] == 0) && (number.Length > 1);     --number.Length )
    ;
}

/// <summary>
/// Bit positions here are 1-based: bit 1 is the lowest bit of Words[0] and bit 33 the lowest of
/// Words[1]. Mod and ModInverse count down to 1 for this reason.
/// </summary>
public static int GetBit( BigNumber number, int bit ) {
int shift = (bit - 1) & 31;
int result = (((int) number.Words[(bit - 1) >> 5]) >> shift) & 0x01;
return result;
}


/// <summary>
/// Positions here are 0-based, unlike GetBit. Setting a bit above Length grows Length to reach it,
/// but clearing the top bit does not shrink it.
/// </summary>
public static void SetBit( BigNumber number, int bit, bool value ) {
if ( (number.Length > MaxWords || bit >> 5 >= MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( (value) )
    number.Words[bit >> 5] |= (uint) 1 << (bit & 31);
else
    number.Words[bit >> 5] &= ~((uint) 1 << (bit & 31));
if ( bit >> 5 >= number.Length )
    number.Length = (bit >> 5) + 1;
}

public static void Increment( BigNumber number ) {
BigNumber.Add(number, BigNumber.One, number);
}
/// <summary>
/// Doubles in place, using the word just above Length to catch the bit carried out; [0x80000000]
/// becomes [0, 1] with Length 2. Length must be below MaxWords for that word to exist.
/// </summary>
public static void ShiftLeftOne( BigNumber number ) {
int index;
if ( (number.Length >= MaxWords) )
    throw new CryptographicException(TooLargeMessage);
number.Words[number.Length] = 0;
for ( index = number.Length; index >= 1; index-- )
    number.Words[index] = number.Words[index] << 1 | number.Words[index - 1] >> 31;
number.Words[0] <<= 1;
if ( number.Words[number.Length] != 0 )
    number.Length++;
}

/// <summary>
/// Multiplies by 2^bits in place: words move up bits/32 slots, each also takes the high bits of the
/// word below, and the vacated low words are zeroed. For bits = 40, words move up one slot and
/// shift left by 8.
/// </summary>
public static void ShiftLeftBits( BigNumber number, int bits ) {
int wordShift, bitShift, index;
if ( (bits == 0) )
    return;
wordShift = bits >> 5;
bitShift = bits & 31;
if ( (number.Length + wordShift >= MaxWords) )
    throw new CryptographicException(TooLargeMessage);
// A zero bit shift gets its own path because C# masks a uint shift count to five bits, so >> (32 -
// 0) would shift by 0 and mix in the whole lower word.
if ( bitShift == 0 ) {
for ( index = number.Length - 1; index >= 0; --index )
    number.Words[index + wordShift] = number.Words[index];
for ( index = wordShift - 1; index >= 0; --index )
    number.Words[index] = 0;
number.Length += wordShift;
}
else {
// Bits spilling out of the old top word form a new top word, which Length counts only if it is
// non-zero.
number.Words[number.Length + wordShift] = number.Words[number.Length - 1] >> 32 - bitShift;
for ( index = number.Length - 1; index >= 1; --index )
    number.Words[index + wordShift] = number.Words[index] << bitShift | number.Words[index - 1] >> 32 - bitShift;
number.Words[wordShift] = number.Words[0] << bitShift;
for ( index = wordShift - 1; index >= 0; --index )
    number.Words[index] = 0;
if ( number.Words[number.Length + wordShift] != 0 )
    number.Length = number.Length + wordShift + 1;
else
    number.Length += wordShift;
}
}

/// <summary>
/// Writes number shifted left by shift bits into result, leaving number unchanged. Bits are moved
/// one at a time from a copy that is shifted right until it is zero. For shift 36, source bit 30
/// gets position 34, which wraps to bit 2 of Words[2], that is bit 66.
/// </summary>
public static void ExpandBitsInto( BigNumber number, int shift, BigNumber result ) {
uint bitIndex, wordIndex;
int wordOffset = shift >> 5;
int bitOffset = shift % 32;
if ( wordOffset + number.Length + 1 > MaxWords )
    throw new CryptographicException(TooLargeMessage);
BigNumber copy = new BigNumber();
BigNumber.Assign(ref copy, number);
for ( bitIndex = 0; bitIndex < wordOffset + number.Length + 1; bitIndex++ )
    result.Words[bitIndex] = 0;
for ( bitIndex = 0; !BigNumber.IsZero(copy); bitIndex++ )
{
int bit = (int) copy.Words[0] & 1;
wordIndex = (uint) ((bitIndex >> 5) + wordOffset + 1);
int position = (int) (bitIndex % 32) + bitOffset;
if ( position >= 32 )
{
position -= 32;
wordIndex++;
}
result.Words[wordIndex - 1] |= (uint) (bit << position);
BigNumber.ShiftRightOne(copy);
}
// Length is set to the largest possible size, then trimmed.
result.Length = number.Length + wordOffset + 1;
BigNumber.Trim(result);
}

/// <summary>
/// Halves in place; the word above Length is zeroed first so the top word takes in a zero bit, and
/// Length drops when the top word empties, never below 1.
/// </summary>
public static void ShiftRightOne( BigNumber number ) {
int index;
if ( (number.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
number.Words[number.Length] = 0;
for ( index = 0; index < number.Length; index++ )
    number.Words[index] = number.Words[index] >> 1 | number.Words[index + 1] << 31;
if ( (number.Words[number.Length - 1] == 0) && (number.Length > 1) )
    number.Length--;
}

/// <summary>
/// Divides by 2^bits in place; shifting by Length words or more leaves 0. The zero-bit case is
/// split off for the same shift-count reason as in ShiftLeftBits.
/// </summary>
public static void ShiftRightBits( BigNumber number, int bits ) {
int wordShift, bitShift, index;
if ( bits == 0 )
    return;
if ( (number.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
wordShift = bits >> 5;
bitShift = bits & 31;
if ( wordShift >= number.Length ) {
number.Length = 1;
number.Words[0] = 0;
return;
}
if ( bitShift == 0 ) {
for ( index = 0; index < number.Length - wordShift; index++ )
    number.Words[index] = number.Words[index + wordShift];
number.Length = number.Length - wordShift;
}
else {
for ( index = 0; index < number.Length - wordShift - 1; index++ )
    number.Words[index] = number.Words[index + wordShift + 1] << 32 - bitShift | number.Words[index + wordShift] >> bitShift;
// The top result word gets only the remaining high bits; if it is empty, Length shrinks one more
// word, but not below 1.
number.Words[number.Length - wordShift - 1] = number.Words[number.Length - 1] >> bitShift;
if ( number.Words[number.Length - wordShift - 1] == 0 )
    number.Length = Math.Max(number.Length - wordShift - 1, 1);
else
    number.Length = number.Length - wordShift;
}
}

/// <summary>
/// Adds one word to the magnitude without touching result's sign. Overflow of the low word is
/// detected by comparing it with 0xFFFFFFFF minus value, and the carry then ripples through
/// all-ones words; [0xFFFFFFFF, 0xFFFFFFFF] + 1 gives [0, 0, 1] with Length 3.
/// </summary>
public static void AddWord( BigNumber number, uint value, BigNumber result ) {
int index;
if ( (number.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
result.Length = number.Length;
if ( number.Length == 0 )
    return;
if ( (number.Words[0] & 0xFFFFFFFFL) > 0xFFFFFFFFL - (value & 0xFFFFFFFFL) ) {
result.Words[0] = number.Words[0] + value;
for ( index = 1; index < number.Length && number.Words[index] == uint.MaxValue; index++ )
    result.Words[index] = 0;
if ( index < number.Length ) {
result.Words[index] = number.Words[index] + 1;
for ( index++; index < number.Length; index++ )
    result.Words[index] = number.Words[index];
}
else {
if ( result.Length >= MaxWords )
    throw new CryptographicException(TooLargeMessage);
result.Words[index] = 1;
result.Length++;
}
}
else {
result.Words[0] = number.Words[0] + value;
for ( index = 1; index < number.Length; index++ )
    result.Words[index] = number.Words[index];
}
}


/// <summary>
/// For mixed signs, the negative operand's flag is set to non-negative and Subtract computes the
/// difference of magnitudes. The flag is restored afterwards, except when that operand is also the
/// result, since Subtract has already written the sign there.
/// </summary>
public static void Add( BigNumber a, BigNumber b, BigNumber result ) {
BigNumber target;
int carry;
long sum;
int index;
if ( (a.Length > MaxWords || b.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( a.IsNegative && !b.IsNegative ) {
b.IsNegative = true;
Subtract(a, b, result);
if ( result != b )
    b.IsNegative = false;
return;
}
if ( !a.IsNegative && b.IsNegative ) {
a.IsNegative = true;
Subtract(b, a, result);
if ( result != a )
    a.IsNegative = false;
return;
}
target = result;
// Swapping keeps a as the longer operand, so the second loop only has to carry through a's extra
// words.
if ( a.Length < b.Length ) {
Add(b, a, target);
return;
}
carry = 0;
sum = 0;
target.IsNegative = a.IsNegative;
for ( index = 0; index < b.Length; index++ ) {
// Sums are formed in 64 bits so a carry shows as a value above 0xFFFFFFFF; 0xFFFFFFFF + 1 gives
// word 0 with carry 1.
sum = (a.Words[index] & 0xFFFFFFFFL) + (b.Words[index] & 0xFFFFFFFFL) + (carry & 0xFFFFFFFFL);
if ( sum > 0xFFFFFFFFL ) {
sum -= 0x0000000100000000L;
carry = 1;
}
else
    carry = 0;
target.Words[index] = (uint) sum;
}
for ( index = b.Length; index < a.Length; index++ ) {
sum = (a.Words[index] & 0xFFFFFFFFL) + (carry & 0xFFFFFFFFL);
if ( sum > 0xFFFFFFFFL ) {
sum -= 0x0000000100000000L;
carry = 1;
}
else
    carry = 0;
target.Words[index] = (uint) sum;
}
// A final carry becomes a new top word of 1, so [0xFFFFFFFF] + [1] gives [0, 1].
if ( carry > 0 ) {
if ( a.Length >= MaxWords )
    throw new CryptographicException(TooLargeMessage);
target.Words[a.Length] = 1;
target.Length = a.Length + 1;
}
else
    target.Length = a.Length;
if ( !a.IsNegative && !b.IsNegative )
    target.IsNegative = false;
}

/// <summary>
/// Mixed signs become an addition with one flag flipped for the call and the result's sign set
/// explicitly. Two negative operands become b - a on their magnitudes. For two non-negative
/// operands, a strictly smaller a is handled as b - a flagged negative; otherwise words are
/// subtracted with a borrow.
/// </summary>
public static void Subtract( BigNumber a, BigNumber b, BigNumber result ) {
BigNumber target;
int borrow;
uint subtrahend;
long difference;
int index;
if ( (a.Length > MaxWords || b.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( !a.IsNegative && b.IsNegative ) {
a.IsNegative = true;
BigNumber.Add(a, b, result);
a.IsNegative = false;
result.IsNegative = false;
return;
}
if ( a.IsNegative && !b.IsNegative ) {
b.IsNegative = true;
BigNumber.Add(a, b, result);
b.IsNegative = false;
result.IsNegative = true;
return;
}
if ( !a.IsNegative && !b.IsNegative ) {
a.IsNegative = true;
b.IsNegative = true;
BigNumber.Subtract(b, a, result);
if ( result != b )
    b.IsNegative = false;
if ( result != a )
    a.IsNegative = false;
return;
}
target = result;
if ( BigNumber.IsGreater(b, a) && !BigNumber.IsEqual(b, a) ) {
BigNumber.Subtract(b, a, target);
target.IsNegative = false;
}
else {
borrow = 0;
for ( index = 0; index < a.Length; index++ ) {
// Words of b beyond its Length count as zero.
if ( index + 1 > b.Length )
    subtrahend = 0;
else
    subtrahend = b.Words[index];
// The borrow is found by comparing the word against subtrahend plus borrow before wrapping. For
// 2^32 - 1, word 0 becomes 0xFFFFFFFF with borrow 1, word 1 becomes 1 - 0 - 1 = 0, and trimming
// leaves [0xFFFFFFFF].
difference = (a.Words[index] & 0xFFFFFFFFL) - (subtrahend & 0xFFFFFFFFL) - (borrow & 0xFFFFFFFFL);
if ( (a.Words[index] & 0xFFFFFFFFL) < (subtrahend & 0xFFFFFFFFL) + (borrow & 0xFFFFFFFFL) ) {
target.Words[index] = (uint) (difference + 0x0000000100000000L);
borrow = 1;
}
else {
target.Words[index] = (uint) difference;
borrow = 0;
}
}
target.Length = a.Length;
for (; target.Words[target.Length - 1] == 0 && target.Length > 1;     --target.Length )
    ;
target.IsNegative = true;
}
if ( !a.IsNegative && !b.IsNegative )
    target.IsNegative = !target.IsNegative;
}

/// <summary>
/// For each word of b, a is multiplied by that word, moved up by the word's index and added to a
/// running sum. The sum alternates between result and a spare buffer, held in one-element arrays so
/// SwapRefs can exchange them. Zero operands give zero, and the flag is false exactly when the
/// operands' flags differ.
/// </summary>
public static void Multiply( BigNumber a, BigNumber b, ref BigNumber result ) {
BigNumber[] current;
BigNumber partial;
BigNumber[] next;
BigNumber spare;
int index;
if ( (a.Length > MaxWords || b.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( BigNumber.IsZero(a) || BigNumber.IsZero(b) ) {
BigNumber.Clear(result);
return;
}
current = new BigNumber[1];
current[0] = result;
// Swapping makes the larger operand a, so the loop runs over the words of the smaller one.
if ( BigNumber.IsGreater(b, a) && !BigNumber.IsEqual(a, b) ) {
Multiply(b, a, ref current[0]);
result = current[0];
}
else {
partial = new BigNumber();
next = new BigNumber[1];
next[0] = new BigNumber();
current[0] = result;
spare = next[0];
Clear(current[0]);
Clear(partial);
Clear(next[0]);
for ( index = 0; index < b.Length; index++ ) {
MultiplyWord(a, b.Words[index], partial);
ShiftWordsLeft(partial, index);
Add(current[0], partial, next[0]);
SwapRefs(current, next);
}
result = current[0];
// After an odd number of passes the sum sits in the spare buffer and the caller's object is in
// next, so it is copied back and the holders swapped.
if ( spare != next[0] ) {
Assign(ref next[0], current[0]);
SwapRefs(next, current);
result = current[0];
}
}
if ( (a.IsNegative ^ b.IsNegative) == true )
    result.IsNegative = false;
else
    result.IsNegative = true;
BigNumber.Trim(result);
}

/// <summary>
/// Lowers Length past leading zero words, keeping at least one, so zero ends as Length 1.
/// </summary>
public static void Trim( BigNumber number ) {
int index;
if ( number.Length > MaxWords )
    throw new CryptographicException(TooLargeMessage);
for ( index = number.Length - 1; index > 0 && number.Words[index] == 0; --index )
    ;
number.Length = index + 1;
}

public static void SwapRefs( BigNumber[] first, BigNumber[] second ) {
BigNumber swap = first[0];
first[0] = second[0];
second[0] = swap;
}


/// <summary>
/// Length below 1 counts as zero; otherwise every counted word is checked, so untrimmed zero words
/// still read as zero.
/// </summary>
public static bool IsZero( BigNumber number ) {
int index;
if ( number.Length < 1 || (number.Length == 1 && number.Words[0] == 0) )
    return true;
if ( number.Length > MaxWords )
    throw new CryptographicException(TooLargeMessage);
for ( index = 0; index < number.Length; index++ ) {
if ( number.Words[index] != 0 )
    return false;
}
return true;
}

/// <summary>
/// Positions here are 0-based; a negative position reports false.
/// </summary>
public static bool IsBitSet( BigNumber number, int bit ) {
if ( bit < 0 )
    return false;
return  !(((long) number.Words[bit >> 5] & 1 << (bit & 31)) == 0);
}

/// <summary>
/// Compares magnitudes only, ignoring sign flags, and equal values give false. A longer Length wins
/// outright, so both operands must be trimmed for the answer to match their values.
/// </summary>
public static bool IsGreater( BigNumber a, BigNumber b ) {
int lengthA, lengthB, index;
bool greater;
if ( (a.Length > MaxWords || b.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
lengthA = a.Length;
lengthB = b.Length;
if ( lengthA == lengthB ) {
for ( index = lengthA - 1;
 index > 0 && a.Words[index] == b.Words[index];     --index )
    ;
greater = a.Words[index] > b.Words[index];
}
else
    greater = lengthA > lengthB;
return greater;
}

/// <summary>
/// Differing sign flags make values unequal unless both are zero.
/// </summary>
public static bool IsEqual( BigNumber a, BigNumber b ) {
int index;
if ( (a.Length > MaxWords || b.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( a.Length != b.Length )
    return false;
if ( (a.IsNegative ^ b.IsNegative) == true && !(BigNumber.IsZero(a) && BigNumber.IsZero(b)) )
    return false;
for ( index = 0; index < a.Length; index++ ) {
if ( a.Words[index] != b.Words[index] )
    return false;
}
return true;
}


/// <summary>
/// Returns true when the lowest bit of Words[0] is clear and false when it is set; ExtendedGcd and
/// ModInverse branch on exactly this test.
/// </summary>
public static bool IsOdd( BigNumber number ) {
bool result;
if ( (number.Words[0] & 1) == 0 ) {
result = true;
return result;
}
else
    result = false;
return result;
}


/// <summary>
/// Sets the value to zero in place; the sign flag and IsMarked keep their values.
/// </summary>
public static void Clear( BigNumber number ) {
int index;
number.Words[0] = 0;
number.Length = 1;
for ( index = 1; index < MaxWords; index++ )
    number.Words[index] = 0;
}

/// <summary>
/// Copies words, Length and sign into the existing target object and zeroes its higher words; the
/// caller's reference is not replaced.
/// </summary>
public static void Assign( ref BigNumber target, BigNumber source ) {
int index;
if ( (source.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
 Array.Copy(source.Words, 0, target.Words, 0, source.Length);
target.Length = source.Length;
target.IsNegative = source.IsNegative;
for ( index = target.Length; index < MaxWords; index++ )
    target.Words[index] = 0;
}

/// <summary>
/// Returns the highest set bit's position plus one, or 0 for zero. For [5] this is 3; for [0, 1] it
/// is 32 + 1 = 33.
/// </summary>
public static int BitLength( BigNumber number ) {
int index;
uint top;
int bits;
if ( (number.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
for ( index = number.Length - 1; index > 0 && number.Words[index] == 0; --index )
    ;
top = number.Words[index];
for ( index <<= 5;
 top != 0;     index++ )
    top >>= 1;
bits = index;
return bits;
}

/// <summary>
/// Moves words up count slots starting from the top, so no word is overwritten before it has moved.
/// </summary>
public static void ShiftWordsLeft( BigNumber number, int count ) {
int index;
if ( (number.Length + count > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( count == 0 )
    return;
for ( index = number.Length - 1; index >= 0; --index )
    number.Words[count + index] = number.Words[index];
for ( index = 0; index < count; index++ )
    number.Words[index] = 0;
number.Length = number.Length + count;
}

/// <summary>
/// Long division by bits: number's bits are fed from the top into result, which is doubled each
/// step and reduced once it exceeds modulus, or cleared once equal. For 13 mod 5 (bits 1101) result
/// runs 1, 3, 6 → 1, 3, giving 3. Since result stays below modulus between steps, one subtraction
/// is enough.
/// </summary>
public static void Mod( BigNumber number, BigNumber modulus, ref BigNumber result ) {
BigNumber difference;
int bits, bit;
if ( (number.Length > MaxWords || modulus.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( BigNumber.IsZero(modulus) )
    throw new CryptographicException(BigNumber.DivideByZeroMessage);
difference = new BigNumber();
Clear(result);
for ( bits = BitLength(number), bit = bits; bit >= 1; --bit ) {
ShiftLeftOne(result);
result.Words[0] |= (uint) GetBit(number, bit);
if ( IsGreater(result, modulus) ) {
    Subtract(result, modulus, difference);
    Assign(ref result, difference);
}
else
    if ( IsEqual(result, modulus) )
    Clear(result);
}
}

/// <summary>
/// The product of two words plus carry can exceed long.MaxValue and wrap negative, so product &lt;
/// 0 also counts as carrying. The shift and uint cast still take bits 32 to 63, and the mask keeps
/// bits 0 to 31.
/// </summary>
public static void MultiplyWord( BigNumber number, uint value, BigNumber result ) {
long product;
uint carry;
int index;
if ( number.Length > MaxWords )
    throw new CryptographicException(TooLargeMessage);
carry = 0;
for ( index = 0; index < number.Length; index++ ) {
product = (number.Words[index] & 0xFFFFFFFFL) * (value & 0xFFFFFFFFL) + (carry & 0xFFFFFFFFL);
if ( product > 0xFFFFFFFFL || product < 0 ) {
carry = (uint) (product >> 32);
product &= 0xFFFFFFFFL;
}
else
    carry = 0;
result.Words[index] = (uint) product;
}
if ( carry != 0 ) {
if ( number.Length >= MaxWords )
    throw new CryptographicException(TooLargeMessage);
result.Words[number.Length] = carry;
result.Length = number.Length + 1;
}
else
    result.Length = number.Length;
for ( index = result.Length - 1;
 index > 0 && result.Words[index] == 0;     --index )
    ;
result.Length = index + 1;
}

/// <summary>
/// Raises baseValue to exponent modulo modulus with Montgomery multiplication; when IsOdd reports
/// the modulus's low bit clear, it returns without writing result. ExtendedGcd of the modulus's low
/// word and 2^32 yields the word constant, the base is multiplied by R = 2^(32·size) mod modulus,
/// and a final multiply by 1 leaves Montgomery form.
/// </summary>
public static void ModInverse( BigNumber baseValue, BigNumber exponent, BigNumber modulus, ref BigNumber result ) {
BigNumber[] accumulator, temp;
BigNumber radix, montgomeryBase;
uint inverse;
int index, size;
if ( (baseValue.Length > MaxWords || exponent.Length > MaxWords || modulus.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( BigNumber.IsZero(modulus) )
    throw new CryptographicException(BigNumber.DivideByZeroMessage);
if ( BigNumber.IsOdd(modulus) ) {
return;
}
accumulator = new BigNumber[1];
temp = new BigNumber[1];
radix = new BigNumber();
accumulator[0] = new BigNumber();
temp[0] = new BigNumber();
montgomeryBase = new BigNumber();
radix.Length = 2;
radix.Words[0] = 0;
radix.Words[1] = 1;
accumulator[0].Words[0] = modulus.Words[0];
ExtendedGcd(accumulator[0], radix, ref montgomeryBase, ref temp[0]);
// This negates the coefficient's low word modulo 2^32; a word of 3 gives 0xFFFFFFFD.
inverse = uint.MaxValue - temp[0].Words[0] + 1;
size = modulus.Length;
radix.Length = size + 1;
radix.Words[radix.Length - 1] = 1;
for ( index = 0; index < size; index++ )
    radix.Words[index] = 0;
// MontgomeryMultiply reads size words of each operand, so words between an operand's Length and
// size must be zero; montgomeryBase and the final 1 are padded the same way.
for ( index = baseValue.Length; index < size; index++ )
    baseValue.Words[index] = 0;
Mod(radix, modulus, ref accumulator[0]);
Multiply(accumulator[0], baseValue, ref temp[0]);
Mod(temp[0], modulus, ref montgomeryBase);
for ( index = montgomeryBase.Length; index < size; index++ )
    montgomeryBase.Words[index] = 0;
montgomeryBase.Length = size;
Assign(ref accumulator[0], montgomeryBase);
// The accumulator starts at the base, which covers the top exponent bit. Each step squares into
// temp, then multiplies by the base into accumulator or swaps temp in. For exponent 5 (101): bit 2
// is 0, giving b², then bit 1 is 1, giving b⁴·b.
for ( index = BitLength(exponent) - 1; index >= 1; --index ) {
MontgomeryMultiply(accumulator[0], accumulator[0], modulus, inverse, size, ref temp[0]);
if ( GetBit(exponent, index) == 1 )
    MontgomeryMultiply(temp[0], montgomeryBase, modulus, inverse, size, ref accumulator[0]);
else
    SwapRefs(accumulator, temp);
}
temp[0].Length = 1;
temp[0].Words[0] = 1;
for ( index = 1; index < size; index++ )
    temp[0].Words[index] = 0;
MontgomeryMultiply(accumulator[0], temp[0], modulus, inverse, size, ref result);
Trim(result);
}

/// <summary>
/// Binary extended GCD of two non-zero inputs. While IsOdd reports both low bits clear, they are
/// halved and scale doubles. The larger of x and y is then reduced by the other, with coefficient
/// pairs tracking them. The gcd is scale times the final y, and the coefficient is D after b is
/// added until its flag reads non-negative.
/// </summary>
public static void ExtendedGcd( BigNumber a, BigNumber b, ref BigNumber gcd, ref BigNumber coefficient ) {
BigNumber u, v, x, y;
BigNumber gcdValue, coefficientValue;
BigNumber[] temp;
BigNumber[] coefA, coefB, coefC, coefD;
BigNumber[] scale;
if ( (b.Length > MaxWords || a.Length > MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( BigNumber.IsZero(b) || BigNumber.IsZero(a) )
    throw new CryptographicException(BigNumber.DivideByZeroMessage);
u = new BigNumber();
v = new BigNumber();
x = new BigNumber();
y = new BigNumber();
gcdValue = new BigNumber();
coefficientValue = new BigNumber();
temp = new BigNumber[1];
temp[0] = new BigNumber();
coefA = new BigNumber[1];
coefA[0] = new BigNumber();
coefB = new BigNumber[1];
coefB[0] = new BigNumber();
coefC = new BigNumber[1];
coefC[0] = new BigNumber();
coefD = new BigNumber[1];
coefD[0] = coefficientValue;
scale = new BigNumber[1];
Assign(ref u, b);
Assign(ref v, a);
scale[0] = gcdValue;
scale[0].Length = 1;
scale[0].Words[0] = 1;
while( IsOdd(u) && IsOdd(v) ) {
ShiftRightOne(u);
ShiftRightOne(v);
ShiftLeftOne(scale[0]);
}
Assign(ref x, u);
Assign(ref y, v);
Clear(coefB[0]);
Clear(coefC[0]);
coefD[0].Length = 1;
coefD[0].Words[0] = 1;
do {
while( IsOdd(x) ) {
ShiftRightOne(x);
// A pair is halved directly only when IsOdd allows it for both; otherwise v is added and u
// subtracted first.
if ( IsOdd(coefA[0]) && IsOdd(coefB[0]) ) {
    ShiftRightOne(coefA[0]);
    ShiftRightOne(coefB[0]);
}
else {
    Add(coefA[0], v, temp[0]);
    SwapRefs(coefA, temp);
    ShiftRightOne(coefA[0]);
    Subtract(coefB[0], u, temp[0]);
    SwapRefs(coefB, temp);
    ShiftRightOne(coefB[0]);
}
}
while( IsOdd(y) ) {
ShiftRightOne(y);
if ( IsOdd(coefC[0]) && IsOdd(coefD[0]) ) {
    ShiftRightOne(coefC[0]);
    ShiftRightOne(coefD[0]);
}
else {
    Add(coefC[0], v, temp[0]);
    SwapRefs(coefC, temp);
    ShiftRightOne(coefC[0]);
    Subtract(coefD[0], u, temp[0]);
    SwapRefs(coefD, temp);
    ShiftRightOne(coefD[0]);
}
}
// The larger of x and y is reduced by the other, along with its coefficient pair, until x reaches
// zero and leaves the result in y.
if ( IsGreater(x, y) || IsEqual(x, y) ) {
Subtract(x, y, x);
Subtract(coefA[0], coefC[0], temp[0]);
SwapRefs(coefA, temp);
Subtract(coefB[0], coefD[0], temp[0]);
SwapRefs(coefB, temp);
}
else {
Subtract(y, x, y);
Subtract(coefC[0], coefA[0], temp[0]);
SwapRefs(coefC, temp);
Subtract(coefD[0], coefB[0], temp[0]);
SwapRefs(coefD, temp);
}
}
while( !IsZero(x) );
Multiply(scale[0], y, ref temp[0]);
SwapRefs(scale, temp);
if ( scale[0] != gcdValue )
    gcdValue = scale[0];
while( !coefD[0].IsNegative ) {
Add(coefD[0], b, temp[0]);
SwapRefs(temp, coefD);
}
if ( coefficientValue != coefD[0] )
    coefficientValue = coefD[0];
// Results are copied into the caller's objects rather than replacing them.
Assign(ref gcd, gcdValue);
Assign(ref coefficient, coefficientValue);
}

/// <summary>
/// With inverse equal to the negated inverse of the modulus's low word modulo 2^32, this gives
/// a·b·2^(-32·size) reduced against modulus. Each word of a picks a factor that zeroes the low word
/// of the running sum, so the sum can be written one word lower. result must differ from a and b,
/// because it is cleared before they are read.
/// </summary>
public static void MontgomeryMultiply( BigNumber a, BigNumber b, BigNumber modulus, uint inverse, int size, ref BigNumber result ) {
uint factor, carryHigh, carryLow, firstWord, current;
int outer, inner;
ulong productA, productB, sum;
if ( (a.Length > MaxWords || b.Length > MaxWords || modulus.Length > MaxWords || size >= MaxWords) )
    throw new CryptographicException(TooLargeMessage);
if ( BigNumber.IsZero(modulus) )
    throw new CryptographicException(BigNumber.DivideByZeroMessage);
// size + 1 words are cleared because the top word collects the carries.
for ( outer = 0; outer < size + 1; ++outer )
    result.Words[outer] = 0;
firstWord = b.Words[0];
for ( outer = 0; outer < size; outer++ ) {
current = a.Words[outer];
factor = (result.Words[0] + current * firstWord) * inverse;
carryHigh = 0;
carryLow = 0;
productA = (current & 0xFFFFFFFFUL) * (b.Words[0] & 0xFFFFFFFFUL);
productB = (factor & 0xFFFFFFFFUL) * (modulus.Words[0] & 0xFFFFFFFFUL);
sum = (productA & 0xFFFFFFFFUL) + (productB & 0xFFFFFFFFUL) + (result.Words[0] & 0xFFFFFFFFUL) + (carryLow & 0xFFFFFFFFUL);
// The low word of this first sum is dropped because factor makes it zero; the upper halves form
// the next low/high carry pair.
sum = (sum >> 32) + (productA >> 32) + (productB >> 32) + (carryHigh & 0xFFFFFFFFUL);
carryLow = (uint) sum;
carryHigh = (uint) (sum >> 32);
for ( inner = 1; inner < size; inner++ ) {
productA = (current & 0xFFFFFFFFUL) * (b.Words[inner] & 0xFFFFFFFFUL);
productB = (factor & 0xFFFFFFFFUL) * (modulus.Words[inner] & 0xFFFFFFFFUL);
sum = (productA & 0xFFFFFFFFUL) + (productB & 0xFFFFFFFFUL) + (result.Words[inner] & 0xFFFFFFFFUL) + (carryLow & 0xFFFFFFFFUL);
result.Words[inner - 1] = (uint) sum;
sum = (sum >> 32) + (productA >> 32) + (productB >> 32) + (carryHigh & 0xFFFFFFFFUL);
carryLow = (uint) sum;
carryHigh = (uint) (sum >> 32);
}
sum = (result.Words[size] & 0xFFFFFFFFUL) + (carryLow & 0xFFFFFFFFUL);
result.Words[size - 1] = (uint) sum;
sum = (sum >> 32) + (carryHigh & 0xFFFFFFFFUL);
result.Words[size] = (uint) sum;
}
result.Length = size + 1;
BigNumber.Trim(result);
// One conditional subtraction brings a result strictly greater than the modulus back into range.
if ( BigNumber.IsGreater(result, modulus) )
    BigNumber.Subtract(result, modulus, result);
// Length is fixed at size, so the next call reads exactly size words.
result.Length = size;
}
/// <summary>
/// Size of every Words array: 768 words, 24,576 bits. Static initializers run in textual order, so
/// this must stay above One, whose constructor writes Words[0].
/// </summary>
public static short MaxWords = 768;

public static string TooLargeMessage = "Number too large";

public static string DivideByZeroMessage = "Division by zero";

public static BigNumber One = new BigNumber();
}
}
