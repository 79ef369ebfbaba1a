/*
 * Implements the AES block cipher on 32-bit words, using lookup tables that the static constructor
 * builds once from GF(2^8) power and logarithm tables. ExpandKey turns a 16-, 24- or 32-byte key
 * into an encryption round-key schedule and a matching decryption schedule, and it returns the
 * round count. EncryptBlock and DecryptBlock then transform one 16-byte block in place, using one
 * of those schedules and that count. SBox and EncTable0–3 serve encryption, while InverseSBox and
 * DecTable0–3 serve decryption. KeyDecTable0–3 are read only while the decryption schedule is
 * built. Words are big-endian, so the first of each four bytes lands in the top eight bits.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class AesEngine : AesCipher
	{
        #region Data

        /// <summary>
		/// Constants used in AES
		/// </summary>
		static private uint[]    SBox;
		/// <summary>
		/// Each EncTable maps an input byte to its S-box output spread across a MixColumns column.
		/// EncTable1..3 hold the same word rotated right by 8, 16 and 24 bits, so each table serves
		/// a different row position.
		/// </summary>
		static private uint[]    EncTable0;
		static private uint[]    EncTable1;
		static private uint[]    EncTable2;
		static private uint[]    EncTable3;
		static private uint[]    InverseSBox;
		/// <summary>
		/// Each DecTable maps a byte to its inverse S-box output times the inverse MixColumns
		/// coefficients. DecTable1..3 are rotated the same way as the encryption tables.
		/// </summary>
		static private uint[]    DecTable0;
		static private uint[]    DecTable1;
		static private uint[]    DecTable2;
		static private uint[]    DecTable3;
        /// <summary>
        /// Ten round constants, each with its byte in the top eight bits. 128-bit keys use all ten,
        /// 192-bit keys use eight, and 256-bit keys use seven.
        /// </summary>
        static private uint[] RoundConstants;

		/// <summary>
		/// Constants used in the inverse cipher
		/// </summary>
		static private uint[] KeyDecTable0;
		static private uint[]    KeyDecTable1;
		static private uint[]    KeyDecTable2;
		static private uint[]    KeyDecTable3;

		#endregion

        #region Private methods

        /// <summary>
		/// Rotation right by 8 bit positions.
		/// </summary>
		/// <param name="value">Value to rotate.</param>
		/// <returns>Rotated value.</returns>
		private static uint RotateRight8(uint value)
        {
            // Example: 0xAABBCCDD becomes 0xDDAABBCC; the low byte moves to the top.
            uint result = value<<24|value>>8;
            return result;
        }
        /// <summary>
		/// xTime operator.
		/// </summary>
		/// <param name="value">Input value.</param>
		/// <returns>Result of multiplication of x and value.</returns>
		private static uint XTime(uint value)
        {
            // The shift is masked to eight bits, and 0x1B is XORed in when the top bit was set,
            // which reduces modulo the AES polynomial. For example, 0x57 gives 0xAE and 0x80 gives
            // 0x1B.
            uint result = (uint)((value << 1) & 0xFF) ^ ((value & 0x80) != 0 ? (uint)0x1B : (uint)0);
            return result;
        }
        private static uint Multiply(uint left, uint right, uint[] power, uint[] log)
        {
            // Multiplies in GF(2^8) by adding logarithms modulo 255 and looking up the power. Zero
            // has no logarithm, so a zero operand returns 0 directly. Logarithms reach at most
            // 255, so the sum stays below 511 and the modulo keeps the index within 0..254.
            uint product = (uint)(left == 0 || right == 0 ? 0 : power[(log[left] + log[right]) % 255]);
            return product;
        }


        #endregion

        #region Constructor

        /// <summary>
		/// Static constructor used to generate building blocks for encryption and decryption.
		/// </summary>
		static AesEngine()
        {
            SBox = new uint[256];
            EncTable0 = new uint[256];
            EncTable1 = new uint[256];
            EncTable2 = new uint[256];
            EncTable3 = new uint[256];
            InverseSBox = new uint[256];
            DecTable0 = new uint[256];
            DecTable1 = new uint[256];
            DecTable2 = new uint[256];
            DecTable3 = new uint[256];
            RoundConstants = new uint[10];
            KeyDecTable0 = new uint[256];
            KeyDecTable1 = new uint[256];
            KeyDecTable2 = new uint[256];
            KeyDecTable3 = new uint[256];

            uint index, value, temp;
            // power[i] holds 3 to the i-th power in GF(2^8), and log maps each value back to its
            // exponent; both exist only to build the tables below.
            uint[] power = new uint[256];
            uint[] log = new uint[256];

            // GCM/AES cipher
            // Based on http://en.wikipedia.org/wiki/Rijndael_S-box
            for (index = 0, value = 1; index < 256; index++)
            {
                power[index] = value;
                log[value] = index;
                // Multiplying by x+1 (the value XORed with its XTime) walks through all 255
                // nonzero bytes. At index 255 the value returns to 1, so log[1] ends as 255 rather
                // than 0; the modulo in Multiply and the 255 - log lookup both absorb this. log[0]
                // is never set and never read.
                value ^= XTime(value);
            }
            for (index = 0, value = 1; index < 10; index++)
            {
                // Successive doublings give 0x01, 0x02 and so on up to 0x80; XTime then wraps to
                // 0x1B and 0x36 for the last two constants.
                RoundConstants[index] = value << 24;
                value = XTime(value);
            }
            // Zero has no multiplicative inverse, so its S-box entry is set directly to the affine
            // constant 0x63.
            SBox[0] = 0x63;
            InverseSBox[0x63] = 0;
            for (index = 1; index < 256; index++)
            {
                // power[255 - log[index]] is the multiplicative inverse of index. For index 1, log
                // is 255 and power[0] gives 1.
                value = power[255 - log[index]];
                // The inverse is XORed with its four left rotations and with 0x63. Traced for
                // index 1: 0x01 ^ 0x02 ^ 0x04 ^ 0x08 ^ 0x10 = 0x1F, and 0x1F ^ 0x63 = 0x7C.
                temp = value;
                temp = ((temp << 1) | (temp >> 7)) & 0xFF; // rotate left 1 bit
                value ^= temp;
                temp = ((temp << 1) | (temp >> 7)) & 0xFF; // rotate left 1 bit
                value ^= temp;
                temp = ((temp << 1) | (temp >> 7)) & 0xFF; // rotate left 1 bit
                value ^= temp;
                temp = ((temp << 1) | (temp >> 7)) & 0xFF; // rotate left 1 bit
                value ^= temp ^ 0x63;
                SBox[index] = value;
                InverseSBox[value] = index;
            }
            for (index = 0; index < 256; index++)
            {
                value = SBox[index];
                temp = XTime(value);
                // From the top byte down, the word holds 2s, s, s, 3s, since value ^ temp is 3s.
                // That is one MixColumns column for a byte in the first row position, and the
                // rotations below move it to the other positions.
                EncTable0[index] = value ^ temp ^ (value << 8) ^ (value << 16) ^ (temp << 24);
                EncTable1[index] = RotateRight8(EncTable0[index]);
                EncTable2[index] = RotateRight8(EncTable1[index]);
                EncTable3[index] = RotateRight8(EncTable2[index]);
                temp = InverseSBox[index];
                // Same layout for decryption: from the top byte down, the word holds 0xE, 0x9, 0xD
                // and 0xB times the inverse S-box output.
                DecTable0[index] = Multiply(0xB, temp, power, log) ^ (Multiply(0xD, temp, power, log) << 8) ^ (Multiply(0x9, temp, power, log) << 16) ^ (Multiply(0xE, temp, power, log) << 24);
                DecTable1[index] = RotateRight8(DecTable0[index]);
                DecTable2[index] = RotateRight8(DecTable1[index]);
                DecTable3[index] = RotateRight8(DecTable2[index]);
            }

            // GCM/AES decipher
            for (index = 0; index < 256; index++)
            {
                // Looking up DecTable through SBox cancels its built-in inverse substitution.
                // KeyDecTable therefore gives only the inverse MixColumns of a raw byte, which
                // ExpandKey applies to the middle round keys.
                KeyDecTable0[index] = DecTable0[SBox[index]];
                KeyDecTable1[index] = DecTable1[SBox[index]];
                KeyDecTable2[index] = DecTable2[SBox[index]];
                KeyDecTable3[index] = DecTable3[SBox[index]];
            }
        }

        #endregion

        #region Methods

        /// <summary>
		/// 4 byte word to UInt32 value (e.g. useful in creating blocks for key expansion).
		/// </summary>
		/// <param name="data">Input 4-byte array to convert to UInt32.</param>
		/// <param name="offset">Position to start from in input array.</param>
		/// <returns>Integer value.</returns>
		private static uint ToUInt32(byte[] data, int offset)
        {
            // Reads four bytes from offset as a big-endian word; for example, bytes 01 02 03 04
            // give 0x01020304.
            uint result = ((uint)data[offset] << 24) & 0xFF000000 | ((uint)data[offset + 1] << 16) & 0xFF0000 | ((uint)data[offset + 2] << 8) & 0xFF00 | (uint)data[offset + 3] & 0xFF;
            return result;
        }
        /// <summary>
		/// AES key expansion
		/// </summary>
		/// <param name="key">Input key.</param>
		/// <param name="encryptKeys">Block expansion.</param>
		/// <param name="decryptKeys">Processed block result.</param>
		/// <returns>Number of rounds.</returns>
		internal static int ExpandKey(byte[] key, uint[] encryptKeys, uint[] decryptKeys)
        {
            // Both arrays must hold 4 * (rounds + 1) words, which is 44, 52 or 60 for 16-, 24- or
            // 32-byte keys. Only those three key lengths match the switch cases below.
            int step = 0;
            int source = 0;
            int target = 0;
            int keyBits = key.Length * 8; //length in bits
            int rounds = 10;
            int result;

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

            // keyBits >> 5 is the key length in 32-bit words, so the first 4, 6 or 8 schedule
            // words are the key itself.
            for (step = 0; step < (keyBits >> 5); step++)
                encryptKeys[step] = ToUInt32(key, step * 4);

            switch (keyBits)
            {
                case 128:
                    for (step = 0, source = 0; step < 10; step++, source += 4)
                    {
                        // Each new group starts from the previous word after rotation, S-box
                        // substitution and the round constant; the S-box lookups take its bytes in
                        // rotated order. The other three words chain by XOR with the word one
                        // group back. Ten steps of 4 words fill indices 4..43.
                        encryptKeys[source + 4] = encryptKeys[source] ^ RoundConstants[step]
                            ^ ((uint)SBox[(encryptKeys[source + 3] >> 16) & 0xFF] << 24)
                            ^ ((uint)SBox[(encryptKeys[source + 3] >> 8) & 0xFF] << 16)
                            ^ ((uint)SBox[encryptKeys[source + 3] & 0xFF] << 8)
                            ^ ((uint)SBox[encryptKeys[source + 3] >> 24] << 0);
                        encryptKeys[source + 5] = encryptKeys[source + 1] ^ encryptKeys[source + 4];
                        encryptKeys[source + 6] = encryptKeys[source + 2] ^ encryptKeys[source + 5];
                        encryptKeys[source + 7] = encryptKeys[source + 3] ^ encryptKeys[source + 6];
                    }

                    break;

                case 192:
                    for (step = 0, source = 0; step < 8; step++, source += 6)
                    {
                        // Six words per step. The last step, at source 42, ends at index 51, which
                        // is why the final two words are skipped when step is 7.
                        encryptKeys[source + 6] = encryptKeys[source] ^ RoundConstants[step]
                            ^ ((uint)SBox[(encryptKeys[source + 5] >> 16) & 0xFF] << 24)
                            ^ ((uint)SBox[(encryptKeys[source + 5] >> 8) & 0xFF] << 16)
                            ^ ((uint)SBox[encryptKeys[source + 5] & 0xFF] << 8)
                            ^ ((uint)SBox[(encryptKeys[source + 5] >> 24) & 0xFF]);
                        encryptKeys[source + 7] = encryptKeys[source + 1] ^ encryptKeys[source + 6];
                        encryptKeys[source + 8] = encryptKeys[source + 2] ^ encryptKeys[source + 7];
                        encryptKeys[source + 9] = encryptKeys[source + 3] ^ encryptKeys[source + 8];
                        if (step < 7)
                        {
                            encryptKeys[source + 10] = encryptKeys[source + 4] ^ encryptKeys[source + 9];
                            encryptKeys[source + 11] = encryptKeys[source + 5] ^ encryptKeys[source + 10];
                        }
                    }

                    break;

                case 256:
                    for (step = 0; step < 7; step++, source += 8)
                    {
                        // Eight words per step over seven steps, ending at index 59. The mid-group
                        // word at source + 12 gets S-box substitution without rotation or a round
                        // constant.
                        encryptKeys[source + 8] = encryptKeys[source] ^ RoundConstants[step]
                            ^ ((uint)SBox[(int)(encryptKeys[source + 7] >> 16) & 0xFF] << 24)
                            ^ ((uint)SBox[(int)(encryptKeys[source + 7] >> 8) & 0xFF] << 16)
                            ^ ((uint)SBox[(int)encryptKeys[source + 7] & 0xFF] << 8)
                            ^ ((uint)SBox[(int)(encryptKeys[source + 7] >> 24) & 0xFF] << 0);
                        encryptKeys[source + 9] = encryptKeys[source + 1] ^ encryptKeys[source + 8];
                        encryptKeys[source + 10] = encryptKeys[source + 2] ^ encryptKeys[source + 9];
                        encryptKeys[source + 11] = encryptKeys[source + 3] ^ encryptKeys[source + 10];
                        if (step < 6)
                        {
                            encryptKeys[source + 12] = encryptKeys[source + 4] ^ ((uint)SBox[(int)(encryptKeys[source + 11] >> 24) & 0xFF] << 24)
                                ^ ((uint)SBox[(int)(encryptKeys[source + 11] >> 16) & 0xFF] << 16)
                                ^ ((uint)SBox[(int)(encryptKeys[source + 11] >> 8) & 0xFF] << 8)
                                ^ ((uint)SBox[(int)(encryptKeys[source + 11]) & 0xFF]);
                            encryptKeys[source + 13] = encryptKeys[source + 5] ^ encryptKeys[source + 12];
                            encryptKeys[source + 14] = encryptKeys[source + 6] ^ encryptKeys[source + 13];
                            encryptKeys[source + 15] = encryptKeys[source + 7] ^ encryptKeys[source + 14];
                        }
                    }

                    break;
            }

            // source now equals 4 * rounds (40, 48 or 56), the start of the last encryption round
            // key, which becomes the first decryption round key.
            decryptKeys[target++] = encryptKeys[source++];
            decryptKeys[target++] = encryptKeys[source++];
            decryptKeys[target++] = encryptKeys[source++];
            decryptKeys[target++] = encryptKeys[source++];

            for (step = 1; step < rounds; step++)
            {
                // Each pass steps back one round key (-8, then +4 while copying), runs every word
                // through the inverse MixColumns tables and appends it. For a 16-byte key, passes
                // 1..9 read encryption keys starting at 36, 32 and so on down to 4.
                source -= 8;
                decryptKeys[target++] = KeyDecTable0[(int)(encryptKeys[source] >> 24) & 0xFF] ^ KeyDecTable1[(int)(encryptKeys[source] >> 16) & 0xFF] ^ KeyDecTable2[(int)(encryptKeys[source] >> 8) & 0xFF] ^ KeyDecTable3[(int)(encryptKeys[source]) & 0xFF]; source++;
                decryptKeys[target++] = KeyDecTable0[(int)(encryptKeys[source] >> 24) & 0xFF] ^ KeyDecTable1[(int)(encryptKeys[source] >> 16) & 0xFF] ^ KeyDecTable2[(int)(encryptKeys[source] >> 8) & 0xFF] ^ KeyDecTable3[(int)(encryptKeys[source]) & 0xFF]; source++;
                decryptKeys[target++] = KeyDecTable0[(int)(encryptKeys[source] >> 24) & 0xFF] ^ KeyDecTable1[(int)(encryptKeys[source] >> 16) & 0xFF] ^ KeyDecTable2[(int)(encryptKeys[source] >> 8) & 0xFF] ^ KeyDecTable3[(int)(encryptKeys[source]) & 0xFF]; source++;
                decryptKeys[target++] = KeyDecTable0[(int)(encryptKeys[source] >> 24) & 0xFF] ^ KeyDecTable1[(int)(encryptKeys[source] >> 16) & 0xFF] ^ KeyDecTable2[(int)(encryptKeys[source] >> 8) & 0xFF] ^ KeyDecTable3[(int)(encryptKeys[source]) & 0xFF]; source++;
            }

            // source is now 8, so this moves back to 0 and copies the first encryption round key
            // unchanged as the last decryption round key.
            source -= 8;
            decryptKeys[target++] = encryptKeys[source++];
            decryptKeys[target++] = encryptKeys[source++];
            decryptKeys[target++] = encryptKeys[source++];
            decryptKeys[target++] = encryptKeys[source++];

            result = rounds;
            return result;
        }
        /// <summary>
		///  cipher
		/// </summary>
		/// <param name="data">Block input.</param>
		/// <param name="keys">Processed block data.</param>
		/// <param name="rounds">Number of rounds.</param>
		internal static void EncryptBlock(byte[] data, uint[] keys, int rounds)
        {
            // Encrypts the first 16 bytes of data in place, using the encryptKeys schedule and
            // round count from ExpandKey; it consumes 4 * (rounds + 1) key words.
            uint[] state = new uint[4];
            uint[] temp = new uint[4];
            uint[] swap;
            int keyIndex = 0;
            int round = 0;
            int byteIndex = 0;

            for (round = 0; round < 4; round++)
            {
                // Loads the block as four big-endian words and XORs in the first round key.
                state[round] = keys[keyIndex++] ^ (((uint)data[byteIndex++] << 24 & 0xFF000000) | ((uint)data[byteIndex++] << 16 & 0xFF0000) | (uint)data[byteIndex++] << 8 & 0xFF00 | (uint)(data[byteIndex++] & 0xFF));
            }

            for (round = 1; round < rounds; round++)
            {
                // Output word i takes row 0 from state[i], row 1 from state[i+1], row 2 from
                // state[i+2] and row 3 from state[i+3], all modulo 4, which performs ShiftRows.
                // Each table lookup applies SubBytes and MixColumns together.
                temp[0] = keys[keyIndex++] ^ EncTable0[state[0] >> 24 & 0xFF] ^ EncTable1[state[1] >> 16 & 0xFF] ^ EncTable2[state[2] >> 8 & 0xFF] ^ EncTable3[state[3] & 0xFF];
                temp[1] = keys[keyIndex++] ^ EncTable0[state[1] >> 24 & 0xFF] ^ EncTable1[state[2] >> 16 & 0xFF] ^ EncTable2[state[3] >> 8 & 0xFF] ^ EncTable3[state[0] & 0xFF];
                temp[2] = keys[keyIndex++] ^ EncTable0[state[2] >> 24 & 0xFF] ^ EncTable1[state[3] >> 16 & 0xFF] ^ EncTable2[state[0] >> 8 & 0xFF] ^ EncTable3[state[1] & 0xFF];
                temp[3] = keys[keyIndex++] ^ EncTable0[state[3] >> 24 & 0xFF] ^ EncTable1[state[0] >> 16 & 0xFF] ^ EncTable2[state[1] >> 8 & 0xFF] ^ EncTable3[state[2] & 0xFF];
                // References are swapped instead of copied: state now holds this round's result,
                // and temp is reused as scratch in the next round.
                swap = temp;
                temp = state;
                state = swap;
            }

            // The last round has no MixColumns, so plain S-box bytes are shifted into their row
            // positions directly.
            temp[0] = keys[keyIndex++] ^ SBox[state[0] >> 24 & 0xFF] << 24 ^ SBox[state[1] >> 16 & 0xFF] << 16 ^ SBox[state[2] >> 8 & 0xFF] << 8 ^ SBox[state[3] & 0xFF];
            temp[1] = keys[keyIndex++] ^ SBox[state[1] >> 24 & 0xFF] << 24 ^ SBox[state[2] >> 16 & 0xFF] << 16 ^ SBox[state[3] >> 8 & 0xFF] << 8 ^ SBox[state[0] & 0xFF];
            temp[2] = keys[keyIndex++] ^ SBox[state[2] >> 24 & 0xFF] << 24 ^ SBox[state[3] >> 16 & 0xFF] << 16 ^ SBox[state[0] >> 8 & 0xFF] << 8 ^ SBox[state[1] & 0xFF];
            temp[3] = keys[keyIndex++] ^ SBox[state[3] >> 24 & 0xFF] << 24 ^ SBox[state[0] >> 16 & 0xFF] << 16 ^ SBox[state[1] >> 8 & 0xFF] << 8 ^ SBox[state[2] & 0xFF];

            // The result is written back big-endian over the input bytes.
            for (round = byteIndex = 0; round < 4; round++)
            {
                data[byteIndex++] = (byte)(temp[round] >> 24);
                data[byteIndex++] = (byte)(temp[round] >> 16);
                data[byteIndex++] = (byte)(temp[round] >> 8);
                data[byteIndex++] = (byte)temp[round];
            }
        }
        /// <summary>
		/// inverse cipher
		/// </summary>
		/// <param name="data">Block input.</param>
		/// <param name="keys">Processed block data.</param>
		/// <param name="rounds">Number of rounds.</param>
		internal static void DecryptBlock(byte[] data, uint[] keys, int rounds)
        {
            // Needs the decryptKeys schedule from ExpandKey, not the encryption one; the first 16
            // bytes of data are decrypted in place.
            uint[] state = new uint[4];
            uint[] temp = new uint[4];
            uint[] swap;
            int keyIndex = 0, round = 0, byteIndex = 0;

            for (round = 0; round < 4; round++)
                state[round] = keys[keyIndex++] ^ (((uint)data[byteIndex++] << 24 & 0xFF000000) | ((uint)data[byteIndex++] << 16 & 0xFF0000) | ((uint)data[byteIndex++] << 8 & 0xFF00) | (uint)(data[byteIndex++] & 0xFF));

            for (round = 1; round < rounds; round++)
            {
                // Source words run backwards (state[i], state[i-1], state[i-2], state[i-3], all
                // modulo 4), which undoes ShiftRows. Each DecTable lookup combines inverse
                // SubBytes and inverse MixColumns.
                temp[0] = keys[keyIndex++] ^ DecTable0[state[0] >> 24 & 0xFF] ^ DecTable1[state[3] >> 16 & 0xFF] ^ DecTable2[state[2] >> 8 & 0xFF] ^ DecTable3[state[1] & 0xFF];
                temp[1] = keys[keyIndex++] ^ DecTable0[state[1] >> 24 & 0xFF] ^ DecTable1[state[0] >> 16 & 0xFF] ^ DecTable2[state[3] >> 8 & 0xFF] ^ DecTable3[state[2] & 0xFF];
                temp[2] = keys[keyIndex++] ^ DecTable0[state[2] >> 24 & 0xFF] ^ DecTable1[state[1] >> 16 & 0xFF] ^ DecTable2[state[0] >> 8 & 0xFF] ^ DecTable3[state[3] & 0xFF];
                temp[3] = keys[keyIndex++] ^ DecTable0[state[3] >> 24 & 0xFF] ^ DecTable1[state[2] >> 16 & 0xFF] ^ DecTable2[state[1] >> 8 & 0xFF] ^ DecTable3[state[0] & 0xFF];
                swap = temp;
                temp = state;
                state = swap;
            }

            // The final round uses only the inverse S-box, mirroring the last round of encryption.
            temp[0] = keys[keyIndex++] ^ InverseSBox[state[0] >> 24 & 0xFF] << 24 ^ InverseSBox[state[3] >> 16 & 0xFF] << 16 ^ InverseSBox[state[2] >> 8 & 0xFF] << 8 ^ InverseSBox[state[1] & 0xFF];
            temp[1] = keys[keyIndex++] ^ InverseSBox[state[1] >> 24 & 0xFF] << 24 ^ InverseSBox[state[0] >> 16 & 0xFF] << 16 ^ InverseSBox[state[3] >> 8 & 0xFF] << 8 ^ InverseSBox[state[2] & 0xFF];
            temp[2] = keys[keyIndex++] ^ InverseSBox[state[2] >> 24 & 0xFF] << 24 ^ InverseSBox[state[1] >> 16 & 0xFF] << 16 ^ InverseSBox[state[0] >> 8 & 0xFF] << 8 ^ InverseSBox[state[3] & 0xFF];
            temp[3] = keys[keyIndex++] ^ InverseSBox[state[3] >> 24 & 0xFF] << 24 ^ InverseSBox[state[2] >> 16 & 0xFF] << 16 ^ InverseSBox[state[1] >> 8 & 0xFF] << 8 ^ InverseSBox[state[0] & 0xFF];

            for (round = byteIndex = 0; round < 4; round++)
            {
                data[byteIndex++] = (byte)(temp[round] >> 24);
                data[byteIndex++] = (byte)(temp[round] >> 16);
                data[byteIndex++] = (byte)(temp[round] >> 8);
                data[byteIndex++] = (byte)temp[round];
            }
        }

        #endregion
    }
}
