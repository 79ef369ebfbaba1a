/*
 * Implements the AES block cipher on 16-byte blocks with 32-bit lookup tables that the static
 * constructor builds once from finite-field arithmetic. ExpandKey must run first: it turns a 16,
 * 24 or 32 byte key into encryption round keys and inverse round keys and returns the round count.
 * EncryptBlock takes the encryption keys and DecryptBlock the inverse keys, each with that count,
 * and both rewrite the block in place. Words are read and written big-endian, so byte 0 of a block
 * lands in the top byte of the first state word.
 */
using System;

namespace Asn1Codec
{
    /// <summary>
    /// Implements the AES cipher.
    /// </summary>
    internal sealed class AesCore : SymmetricEngine
    {
        /// <summary>
        /// All tables are static and are filled only by the static constructor; no shown code
        /// writes them afterward, so every caller reads the same values.
        /// </summary>
        private static uint[] SBox; // Forward S-box
        private static uint[] EncTable0; // Encryption round table
        private static uint[] EncTable1; // Encryption round table rotated by one byte
        private static uint[] EncTable2; // Encryption round table rotated by two bytes
        private static uint[] EncTable3; // Encryption round table rotated by three bytes
        private static uint[] InvSBox; // Inverse S-box
        private static uint[] DecTable0; // Decryption round table
        private static uint[] DecTable1; // Decryption round table rotated by one byte
        private static uint[] DecTable2; // Decryption round table rotated by two bytes
        private static uint[] DecTable3; // Decryption round table rotated by three bytes
        /// <summary>
        /// Ten round constants, each in the top byte: 0x01, 0x02, 0x04 up to 0x80, then 0x1B and
        /// 0x36 after reduction.
        /// </summary>
        private static uint[] RoundConstants; // Rcon lookup table
        private static uint[] KeyTable0; // Inverse mix columns of the S-box, used for the decryption keys
        private static uint[] KeyTable1; // Inverse mix columns of the S-box, rotated by one byte
        private static uint[] KeyTable2; // Inverse mix columns of the S-box, rotated by two bytes
        private static uint[] KeyTable3; // Inverse mix columns of the S-box, rotated by three bytes
        /*
         * Rotates the word right by one byte
         */
        private static uint RotateRight(uint value)
        {
            // Example: 0x11223344 becomes 0x44112233; applying it once, twice and three times
            // produces the three rotated copies of each round table.
            uint result = ((value << 24) | (value >> 8));
            return result;
        }
        /*
         * Multiplies the value by 2 in the finite field.
         */
        private static uint MultiplyByTwo(uint value)
        {
            // Shifts left within one byte and, when the top bit was set, folds the overflow back
            // with 0x1B (27). Example: 0x57 gives 0xAE and 0x80 gives 0x1B.
            uint result = (((value << 1) & 255U) ^ (((value & 128U) > 0U) ? (uint)27 : (uint)0));
            return result;
        }
        /*
         * Multiplies two values in the finite field using the exponent and logarithm tables.
         */
        private static uint Multiply(uint left, uint right, uint[] exp, uint[] log)
        {
            // Zero has no logarithm, so a zero factor gives zero directly; otherwise the logs add
            // modulo 255, the order of the multiplicative group. Example: log[3] is 1, so 3 times
            // 3 is exp[2], which is 5.
            uint result = ((left > 0U) && (right > 0U)) ? exp[(log[left] + log[right]) % 255U] : (uint)0;
            return result;
        }
        static AesCore()
        {
            SBox = new uint[256];
            EncTable0 = new uint[256];
            EncTable1 = new uint[256];
            EncTable2 = new uint[256];
            EncTable3 = new uint[256];
            InvSBox = new uint[256];
            DecTable0 = new uint[256];
            DecTable1 = new uint[256];
            DecTable2 = new uint[256];
            DecTable3 = new uint[256];
            RoundConstants = new uint[10];
            KeyTable0 = new uint[256];
            KeyTable1 = new uint[256];
            KeyTable2 = new uint[256];
            KeyTable3 = new uint[256];
            uint i, yi, d;
            // exp and log are local and are dropped after construction; only the finished tables
            // remain.
            uint[] exp = new uint[256], log = new uint[256];
            // Build the exponent and logarithm tables with generator 3
            for (i = 0, yi = 1; i < 256; ++i)
            {
                // yi ^ 2*yi multiplies by 3, a generator, so exp visits every nonzero byte. The
                // loop runs 256 times and 3 has order 255, so exp[255] is 1 again and log[1] ends
                // as 255; Multiply's modulo and the S-box's 255 - log[i] both treat that like 0.
                // log[0] is never written.
                exp[i] = yi;
                log[yi] = i;
                // Next value
                yi ^= MultiplyByTwo(yi);
            }
            // Compute the round constants
            for (i = 0, yi = 1; i < 10; ++i)
            {
                RoundConstants[i] = yi << 24;
                // Example: the eighth value 0x80 doubles to 0x1B by reduction, then to 0x36,
                // giving the last two constants.
                yi = MultiplyByTwo(yi);
            }
            // Compute the forward and inverse S-boxes
            SBox[0] = 0x63;
            // Zero has no inverse, so its S-box entry is set directly to the affine constant and
            // the loop below starts at 1.
            InvSBox[0x63] = 0;
            for (i = 1; i < 256; ++i)
            {
                // exp[255 - log[i]] is the multiplicative inverse of i; XORing it with its four
                // one-bit left rotations and 0x63 forms the affine step. Example: i = 1 has
                // inverse 1, the rotations are 2, 4, 8 and 16, and 1^2^4^8^16^0x63 is 0x7C.
                yi = exp[255 - log[i]];
                d = yi;
                d = ((d << 1) | (d >> 7)) & 0xFF;
                yi ^= d;
                d = ((d << 1) | (d >> 7)) & 0xFF;
                yi ^= d;
                d = ((d << 1) | (d >> 7)) & 0xFF;
                yi ^= d;
                d = ((d << 1) | (d >> 7)) & 0xFF;
                yi ^= d ^ 0x63;

                SBox[i] = yi;
                InvSBox[yi] = i;
            }
            // Compute the encryption and decryption round tables
            for (i = 0; i < 256; ++i)
            {
                yi = SBox[i];
                d = MultiplyByTwo(yi);
                // Packs the MixColumns column for the substituted byte s from the top byte down as
                // 2s, s, s, 3s (the low byte is s ^ 2s), so one lookup does SubBytes and
                // MixColumns for one byte position.
                EncTable0[i] = yi ^ d ^ (yi << 8) ^ (yi << 16) ^ (d << 24);
                // Each further table is the previous one rotated by one byte.
                EncTable1[i] = RotateRight(EncTable0[i]);
                EncTable2[i] = RotateRight(EncTable1[i]);
                EncTable3[i] = RotateRight(EncTable2[i]);
                d = InvSBox[i];
                // Uses the inverse S-box value, then packs from the top byte down 14d, 9d, 13d,
                // 11d, the InvMixColumns column.
                DecTable0[i] = Multiply(11U, d, exp, log) ^ (Multiply(13, d, exp, log) << 8) ^
                    (Multiply(9, d, exp, log) << 16) ^ (Multiply(14, d, exp, log) << 24);
                DecTable1[i] = RotateRight(DecTable0[i]);
                DecTable2[i] = RotateRight(DecTable1[i]);
                DecTable3[i] = RotateRight(DecTable2[i]);
            }
            // Compute the tables for the decryption key schedule
            for (i = 0; i < 256; ++i)
            {
                // DecTable entries start with the inverse S-box, so indexing them with SBox[i]
                // cancels that step and leaves InvMixColumns of the raw byte i; ExpandKey uses
                // these to convert round keys for the inverse cipher.
                KeyTable0[i] = DecTable0[SBox[i]];
                KeyTable1[i] = DecTable1[SBox[i]];
                KeyTable2[i] = DecTable2[SBox[i]];
                KeyTable3[i] = DecTable3[SBox[i]];
            }
        }
        // Gets the UInt32 from the concatenated four bytes 
        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            // Big-endian: the bytes 0x01 0x02 0x03 0x04 give 0x01020304. The offset must leave
            // four bytes in the buffer.
            return (((uint)(buffer[offset]) << 24) & 0xFF000000) |
                    (((uint)(buffer[offset + 1]) << 16) & 0x00FF0000) |
                    (((uint)(buffer[offset + 2]) << 8) & 0x0000FF00) |
                    ((uint)(buffer[offset + 3]) & 0x000000FF);
        }
        // Puts the UInt32 into four bytes in big endian manner.
        // The parameter value is the unsigned integer.
        // The parameter buffer receives the four bytes.
        // The parameter offset holds the starting position in the buffer.
        private static void WriteUInt32(uint value, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
        // Expands the symmetric key into the encryption and decryption round keys.
        internal static int ExpandKey(byte[] key, uint[] roundKeys, uint[] inverseKeys)
        {
            int i = 0;
            int pos = 0;
            int outPos = 0;
            // A key length other than 16, 24 or 32 bytes matches no case here or in the expansion
            // switch, so rounds stays 10 and only the key words are copied.
            int keyBits = key.Length * 8;
            int rounds = 10; // rounds = 10;
            switch (keyBits)
            {
                case 128:
                    rounds = 10;
                    break;
                case 192:
                    rounds = 12;
                    break;
                case 256:
                    rounds = 14;
                    break;
            }
            // The first keyBits/32 words are the key itself: 4, 6 or 8 words.
            for (i = 0; i < (keyBits >> 5); ++i)
                roundKeys[i] = ReadUInt32(key, i << 2);
            // this is key expansion
            switch (keyBits)
            {
                case 128:
                    // Each step derives four words. The first is the last word rotated left by one
                    // byte (bytes 1, 2, 3, 0 placed top-down), passed through the S-box, XORed
                    // with a round constant and the word four back; the rest chain by XOR. Ten
                    // steps fill words 0..43.
                    for (i = 0, pos = 0; i < 10; ++i, pos += 4)
                    {
                        roundKeys[pos + 4] = roundKeys[pos] ^ RoundConstants[i] ^
                            (
                                (SBox[(roundKeys[pos + 3] >> 16) & 0xff]) << 24 ^
                                ((SBox[(roundKeys[pos + 3] >> 8) & 0xff]) << 16) ^
                                ((SBox[(roundKeys[pos + 3]) & 0xff]) << 8) ^
                                ((SBox[(roundKeys[pos + 3] >> 24) & 0xff])));
                        roundKeys[pos + 5] = roundKeys[pos + 1] ^ roundKeys[pos + 4];
                        roundKeys[pos + 6] = roundKeys[pos + 2] ^ roundKeys[pos + 5];
                        roundKeys[pos + 7] = roundKeys[pos + 3] ^ roundKeys[pos + 6];
                    }
                    break;
                case 192:
                    // Six words per step; 8 steps write up to word 53, so roundKeys needs at least
                    // 54 words here although 12 rounds use 52.
                    for (i = 0, pos = 0; i < 8; ++i, pos += 6)
                    {
                        roundKeys[pos + 6] = roundKeys[pos] ^ RoundConstants[i] ^
                            (
                                (SBox[(roundKeys[pos + 5] >> 16) & 0xff]) << 24 ^
                                (SBox[(roundKeys[pos + 5] >> 8) & 0xff] << 16) ^
                                (SBox[roundKeys[pos + 5] & 0xff] << 8) ^
                                (SBox[(roundKeys[pos + 5] >> 24) & 0xff]));
                        roundKeys[pos + 7] = roundKeys[pos + 1] ^ roundKeys[pos + 6];
                        roundKeys[pos + 8] = roundKeys[pos + 2] ^ roundKeys[pos + 7];
                        roundKeys[pos + 9] = roundKeys[pos + 3] ^ roundKeys[pos + 8];
                        roundKeys[pos + 10] = roundKeys[pos + 4] ^ roundKeys[pos + 9];
                        roundKeys[pos + 11] = roundKeys[pos + 5] ^ roundKeys[pos + 10];
                    }
                    break;
                case 256:
                    // Eight words per step; 7 steps write up to word 63, so roundKeys needs 64
                    // words although 14 rounds use 60.
                    for (i = 0; i < 7; ++i, pos += 8)
                    {
                        roundKeys[pos + 8] = roundKeys[pos] ^ RoundConstants[i] ^
                            ((SBox[(roundKeys[pos + 7] >> 16) & 0xff]) << 24 ^
                            (SBox[(roundKeys[pos + 7] >> 8) & 0xff] << 16) ^
                            (SBox[(roundKeys[pos + 7]) & 0xff] << 8) ^
                            (SBox[(roundKeys[pos + 7] >> 24) & 0xff]));
                        roundKeys[pos + 9] = roundKeys[pos + 1] ^ roundKeys[pos + 8];
                        roundKeys[pos + 10] = roundKeys[pos + 2] ^ roundKeys[pos + 9];
                        roundKeys[pos + 11] = roundKeys[pos + 3] ^ roundKeys[pos + 10];
                        // The 256-bit schedule also passes the middle word through the S-box,
                        // without rotation or round constant.
                        roundKeys[pos + 12] = roundKeys[pos + 4] ^
                            (((SBox[(roundKeys[pos + 11] >> 24) & 0xff]) << 24) ^
                            (SBox[(roundKeys[pos + 11] >> 16) & 0xff] << 16) ^
                            (SBox[(roundKeys[pos + 11] >> 8) & 0xff] << 8) ^
                            (SBox[(roundKeys[pos + 11]) & 0xff]));
                        roundKeys[pos + 13] = roundKeys[pos + 5] ^ roundKeys[pos + 12];
                        roundKeys[pos + 14] = roundKeys[pos + 6] ^ roundKeys[pos + 13];
                        roundKeys[pos + 15] = roundKeys[pos + 7] ^ roundKeys[pos + 14];
                    }
                    break;
            }
            // create inverse cipher
            inverseKeys[outPos++] = roundKeys[pos++];
            // These four copies take the last round key, which starts at word 4*rounds (40, 48 or
            // 56), unchanged as the first inverse key; inverseKeys needs 4*(rounds+1) words.
            inverseKeys[outPos++] = roundKeys[pos++];
            inverseKeys[outPos++] = roundKeys[pos++];
            inverseKeys[outPos++] = roundKeys[pos++];
            for (i = 1; i < rounds; ++i)
            {
                // Stepping back 8 words undoes the 4 just read and moves one round earlier, so the
                // rounds are visited in reverse.
                pos -= 8;
                // Middle round keys get InvMixColumns through the key tables, which lets
                // DecryptBlock add each key after its table lookup, in the same layout as
                // EncryptBlock.
                inverseKeys[outPos++] = KeyTable0[(roundKeys[pos] >> 24) & 0xff] ^
                    KeyTable1[(roundKeys[pos] >> 16) & 0xff] ^
                    KeyTable2[(roundKeys[pos] >> 8) & 0xff] ^
                    KeyTable3[roundKeys[pos] & 0xff];
                ++pos;
                inverseKeys[outPos++] = KeyTable0[(roundKeys[pos] >> 24) & 0xff] ^
                    KeyTable1[(roundKeys[pos] >> 16) & 0xff] ^
                    KeyTable2[(roundKeys[pos] >> 8) & 0xff] ^
                    KeyTable3[roundKeys[pos] & 0xff];
                ++pos;
                inverseKeys[outPos++] = KeyTable0[(roundKeys[pos] >> 24) & 0xff] ^
                    KeyTable1[(roundKeys[pos] >> 16) & 0xff] ^
                    KeyTable2[(roundKeys[pos] >> 8) & 0xff] ^
                    KeyTable3[roundKeys[pos] & 0xff];
                ++pos;
                inverseKeys[outPos++] = KeyTable0[(roundKeys[pos] >> 24) & 0xff] ^
                    KeyTable1[(roundKeys[pos] >> 16) & 0xff] ^
                    KeyTable2[(roundKeys[pos] >> 8) & 0xff] ^
                    KeyTable3[roundKeys[pos] & 0xff];
                ++pos;
            }
            // The final inverse key is the first round key, words 0..3, copied unchanged.
            pos -= 8;
            inverseKeys[outPos++] = roundKeys[pos++];
            inverseKeys[outPos++] = roundKeys[pos++];
            inverseKeys[outPos++] = roundKeys[pos++];
            inverseKeys[outPos++] = roundKeys[pos++];
            return rounds;
        }
        // Encrypts the given buffer according to the AES algorithm
        /// <summary>
        /// Encrypts the given input buffer according to the AES algorithm.
        /// The given buffer size should be exactly 16 bytes i.e. 128/8.
        /// </summary>
        /// <param name="block">
        /// Block of 128 bits(16 bytes) that is to be encrypted.
        /// </param>
        /// <param name="roundKeys">
        /// Expanded encryption round keys.
        /// </param>
        /// <param name="rounds">
        /// No of rounds/ In AES-128 rounds=10.
        /// In AES-192 rounds=12.
        /// In AES-256 rounds=14.
        /// </param>
        internal static void EncryptBlock(byte[] block, uint[] roundKeys, int rounds)
        {
            // Two four-word buffers hold the state
            // and the result of each round.
            uint[] state = new uint[4];
            // block must hold at least 16 bytes; it is read once into state and then overwritten
            // with the result.
            uint[] next = new uint[4];
            uint[] swap;
            int keyPos = 0;
            int i = 0;
            int pos = 0;
            // Initial AddRoundKey: each big-endian column is XORed with round key words 0..3.
            for (i = 0; i < 4; ++i)
                state[i] = roundKeys[keyPos++] ^ ((uint)(block[pos++] << 24 & unchecked((int)0xFF000000)) |
                                        (uint)(block[pos++] << 16 & 0x00FF0000) |
                                        (uint)(block[pos++] << 8 & 0x0000FF00) |
                                        (uint)(block[pos++] & 0x000000FF));
            for (i = 1; i < rounds; ++i)
            {
                // Each output column takes bytes 3, 2, 1 and 0 from columns c, c+1, c+2 and c+3,
                // which performs ShiftRows; the four tables add SubBytes and MixColumns, and the
                // round key word finishes the round.
                next[0] = roundKeys[keyPos++] ^ EncTable0[(state[0] >> 24) & 0xff] ^
                        EncTable1[(state[1] >> 16) & 0xff] ^
                        EncTable2[(state[2] >> 8) & 0xff] ^
                        EncTable3[state[3] & 0xff];
                next[1] = roundKeys[keyPos++] ^ EncTable0[(state[1] >> 24) & 0xff] ^
                        EncTable1[(state[2] >> 16) & 0xff] ^
                        EncTable2[(state[3] >> 8) & 0xff] ^
                        EncTable3[state[0] & 0xff];
                next[2] = roundKeys[keyPos++] ^ EncTable0[(state[2] >> 24) & 0xff] ^
                        EncTable1[(state[3] >> 16) & 0xff] ^
                        EncTable2[(state[0] >> 8) & 0xff] ^
                        EncTable3[state[1] & 0xff];
                next[3] = roundKeys[keyPos++] ^ EncTable0[(state[3] >> 24) & 0xff] ^
                        EncTable1[(state[0] >> 16) & 0xff] ^
                        EncTable2[(state[1] >> 8) & 0xff] ^
                        EncTable3[state[2] & 0xff];
                // Swapping references instead of copying keeps state as the newest round; next is
                // overwritten in full by the following round.
                swap = next;
                next = state;
                state = swap;
            }
            // The last round has no MixColumns, so it uses the plain S-box shifted into place
            // instead of the round tables; keyPos ends at 4*(rounds+1).
            next[0] = roundKeys[keyPos++] ^ SBox[(state[0] >> 24) & 0xff] << 24 ^
                    SBox[(state[1] >> 16) & 0xff] << 16 ^
                    SBox[(state[2] >> 8) & 0xff] << 8 ^
                    SBox[state[3] & 0xff];
            next[1] = roundKeys[keyPos++] ^ SBox[(state[1] >> 24) & 0xff] << 24 ^
                    SBox[(state[2] >> 16) & 0xff] << 16 ^
                    SBox[(state[3] >> 8) & 0xff] << 8 ^
                    SBox[(state[0]) & 0xff];
            next[2] = roundKeys[keyPos++] ^ SBox[(state[2] >> 24) & 0xff] << 24 ^
                    SBox[(state[3] >> 16) & 0xff] << 16 ^
                    SBox[(state[0] >> 8) & 0xff] << 8 ^
                    SBox[(state[1]) & 0xff];
            next[3] = roundKeys[keyPos++] ^ SBox[(state[3] >> 24) & 0xff] << 24 ^
                    SBox[(state[0] >> 16) & 0xff] << 16 ^
                    SBox[(state[1] >> 8) & 0xff] << 8 ^
                    SBox[(state[2]) & 0xff];
            // Converting from 32-bit unsigned integers into a byte array.
            for (i = 0, pos = 0; i < 4; ++i)
            {
                block[pos++] = (byte)(next[i] >> 24);
                block[pos++] = (byte)(next[i] >> 16);
                block[pos++] = (byte)(next[i] >> 8);
                block[pos++] = (byte)next[i];
            }
            return;
        }

        internal static void DecryptBlock(byte[] block, uint[] roundKeys, int rounds)
        {
            // Two four-word buffers hold the state
            // and the result of each round.
            uint[] state = new uint[4];
            uint[] next = new uint[4];
            uint[] swap;
            int keyPos = 0;
            int i = 0;
            int pos = 0;
            for (i = 0; i < 4; ++i)
                state[i] = roundKeys[keyPos++] ^ ((uint)(block[pos++] << 24 & unchecked((int)0xFF000000)) |
                                        (uint)(block[pos++] << 16 & 0x00FF0000) |
                                        (uint)(block[pos++] << 8 & 0x0000FF00) |
                                        (uint)(block[pos++] & 0x000000FF));
            for (i = 1; i < rounds; ++i)
            {
                // Inverse ShiftRows takes bytes from columns c, c-1, c-2 and c-3, giving the 0, 3,
                // 2, 1 order; roundKeys here must be the inverseKeys from ExpandKey, already
                // reversed and with InvMixColumns applied.
                next[0] = roundKeys[keyPos++] ^ DecTable0[(state[0] >> 24) & 0xff] ^
                        DecTable1[(state[3] >> 16) & 0xff] ^
                        DecTable2[(state[2] >> 8) & 0xff] ^
                        DecTable3[state[1] & 0xff];
                next[1] = roundKeys[keyPos++] ^ DecTable0[(state[1] >> 24) & 0xff] ^
                        DecTable1[(state[0] >> 16) & 0xff] ^
                        DecTable2[(state[3] >> 8) & 0xff] ^
                        DecTable3[state[2] & 0xff];
                next[2] = roundKeys[keyPos++] ^ DecTable0[(state[2] >> 24) & 0xff] ^
                        DecTable1[(state[1] >> 16) & 0xff] ^
                        DecTable2[(state[0] >> 8) & 0xff] ^
                        DecTable3[(state[3]) & 0xff];
                next[3] = roundKeys[keyPos++] ^ DecTable0[(state[3] >> 24) & 0xff] ^
                        DecTable1[(state[2] >> 16) & 0xff] ^
                        DecTable2[(state[1] >> 8) & 0xff] ^
                        DecTable3[(state[0]) & 0xff];
                swap = next;
                next = state;
                state = swap;
            }
            // The final round uses the inverse S-box with the same inverse shift and the last
            // inverse key, which is the first encryption round key.
            next[0] = roundKeys[keyPos++] ^ InvSBox[(state[0] >> 24) & 0xff] << 24 ^
                    InvSBox[(state[3] >> 16) & 0xff] << 16 ^
                    InvSBox[(state[2] >> 8) & 0xff] << 8 ^
                    InvSBox[state[1] & 0xff];
            next[1] = roundKeys[keyPos++] ^ InvSBox[(state[1] >> 24) & 0xff] << 24 ^
                    InvSBox[(state[0] >> 16) & 0xff] << 16 ^
                    InvSBox[(state[3] >> 8) & 0xff] << 8 ^
                    InvSBox[(state[2]) & 0xff];
            next[2] = roundKeys[keyPos++] ^ InvSBox[(state[2] >> 24) & 0xff] << 24 ^
                    InvSBox[(state[1] >> 16) & 0xff] << 16 ^
                    InvSBox[(state[0] >> 8) & 0xff] << 8 ^
                    InvSBox[(state[3]) & 0xff];
            next[3] = roundKeys[keyPos++] ^ InvSBox[(state[3] >> 24) & 0xff] << 24 ^
                    InvSBox[(state[2] >> 16) & 0xff] << 16 ^
                    InvSBox[(state[1] >> 8) & 0xff] << 8 ^
                    InvSBox[(state[0]) & 0xff];
            // Converting unsigned 32 bit to arrays
            for (i = 0, pos = 0; i < 4; ++i)
            {
                block[pos++] = (byte)(next[i] >> 24);
                block[pos++] = (byte)(next[i] >> 16);
                block[pos++] = (byte)(next[i] >> 8);
                block[pos++] = (byte)next[i];
            }
            return;
        }
    }
}
