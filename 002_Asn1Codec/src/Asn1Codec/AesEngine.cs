/*
 * Implements the AES block cipher with precomputed 32-bit lookup tables, which the static
 * constructor builds once. ExpandKey turns a 16, 24 or 32-byte key into an encryption schedule and
 * a reversed decryption schedule and returns the round count. EncryptBlock and DecryptBlock then
 * transform one 16-byte block in place. EncryptBlock takes ExpandKey's first array and
 * DecryptBlock its second, each with the returned round count. Bytes map to words big-endian
 * throughout.
 */
namespace Asn1Codec {
    internal sealed class AesEngine : AesManagedCipher {
        
        private static uint[] Sbox;
        
        /// <summary>
        /// Te0 to Te3 hold, for each byte, the S-box output already multiplied by the MixColumns
        /// column, so one lookup per byte does SubBytes and MixColumns together. Te1 to Te3 are
        /// successive byte rotations of Te0, and Td0 to Td3 follow the same pattern for decryption.
        /// </summary>
        private static uint[] Te0;
        
        private static uint[] Te1;
        
        private static uint[] Te2;
        
        private static uint[] Te3;
        
        private static uint[] InvSbox;
        
        private static uint[] Td0;
        
        private static uint[] Td1;
        
        private static uint[] Td2;
        
        private static uint[] Td3;
        
        private static uint[] Rcon;
        
        /// <summary>
        /// Tk0 to Tk3 are the Td tables indexed through Sbox, so InvSbox cancels out and a lookup
        /// yields only the inverse MixColumns of the input byte; InvMixWord uses them on key words.
        /// </summary>
        private static uint[] Tk0;
        
        private static uint[] Tk1;
        
        private static uint[] Tk2;
        
        private static uint[] Tk3;
        
        /// <summary>
        /// Rotates right by 8 bits, so 0xAABBCCDD becomes 0xDDAABBCC.
        /// </summary>
        private static uint Rotate(uint num) {
            num = (num << 24) | (num >> 8);
            return num;
        }
        
        /// <summary>
        /// Doubles a byte in GF(2^8): shift left, keep 8 bits, and XOR in 27 when the top bit was
        /// set. For example, 128 gives 0 ^ 27 = 27, and 3 gives 6.
        /// </summary>
        private static uint Xtime(uint num) {
            num = ((num << 1) & 255u) ^ (((num & 128u) != 0u) ? 27u : 0u);
            return num;
        }
        
        /// <summary>
        /// Multiplies through the log and exp tables and returns 0 for a zero factor, since zero
        /// has no logarithm.
        /// </summary>
        private static uint Multiply(uint num, uint num2, uint[] expTable, uint[] logTable) {
            num = ((num != 0u) && (num2 != 0u)) ? expTable[(logTable[num] + logTable[num2]) % 255u] : 0u;
            return num;
        }
        
        static AesEngine() {
            Sbox = new uint[256];
            Te0 = new uint[256];
            Te1 = new uint[256];
            Te2 = new uint[256];
            Te3 = new uint[256];
            InvSbox = new uint[256];
            Td0 = new uint[256];
            Td1 = new uint[256];
            Td2 = new uint[256];
            Td3 = new uint[256];
            Rcon = new uint[10];
            Tk0 = new uint[256];
            Tk1 = new uint[256];
            Tk2 = new uint[256];
            Tk3 = new uint[256];
            uint num;
            uint num2;
            uint num3;
            // array becomes the exp table and array2 the log table for generator 3, because num2 ^
            // Xtime(num2) multiplies by 3: the values run 1, 3, 5, 15 and so on. At num = 255 the
            // cycle is back at 1, so array2[1] ends as 255. Multiply's mod 255 and the later 255 -
            // 255 both absorb that.
            uint[] array = new uint[256];
            uint[] array2 = new uint[256];
            
            for (num = 0u, num2 = 1u; num < 256u; num++) {
                array[num] = num2;
                array2[num2] = num;
                num2 ^= Xtime(num2);
            }
            
            // Rcon doubles ten times in the top byte: 1, 2, 4 up to 128, then Xtime gives 27 and
            // 54 for Rcon[8] and Rcon[9].
            for (num = 0u, num2 = 1u; num < 10u; num++) {
                Rcon[num] = num2 << 24;
                num2 = Xtime(num2);
            }
            
            Sbox[0] = 99u;
            InvSbox[99] = 0u;
            
            // Each entry takes the field inverse, array[255 - log], and XORs it with four
            // successive 1-bit left rotations of itself and with 99. InvSbox is filled as the
            // reverse mapping in the same pass.
            for (num = 1u; num < 256u; num++) {
                num2 = array[255u - array2[num]];
                num3 = num2;
                num3 = ((num3 << 1) | (num3 >> 7)) & 255u;
                num2 ^= num3;
                num3 = ((num3 << 1) | (num3 >> 7)) & 255u;
                num2 ^= num3;
                num3 = ((num3 << 1) | (num3 >> 7)) & 255u;
                num2 ^= num3;
                num3 = ((num3 << 1) | (num3 >> 7)) & 255u;
                num2 ^= num3 ^ 99u;
                Sbox[num] = num2;
                InvSbox[num2] = num;
            }
            
            // From high byte to low, Te0 packs 2s, s, s and 3s (s ^ 2s) for s = Sbox[num], and Td0
            // packs 14t, 9t, 13t and 11t for t = InvSbox[num].
            for (num = 0u; num < 256u; num++) {
                num2 = Sbox[num];
                num3 = Xtime(num2);
                Te0[num] = num2 ^ num3 ^ (num2 << 8) ^ (num2 << 16) ^ (num3 << 24);
                Te1[num] = Rotate(Te0[num]);
                Te2[num] = Rotate(Te1[num]);
                Te3[num] = Rotate(Te2[num]);
                num3 = InvSbox[num];
                Td0[num] = Multiply(11u, num3, array, array2) ^ (Multiply(13u, num3, array, array2) << 8) ^ (Multiply(9u, num3, array, array2) << 16) ^ (Multiply(14u, num3, array, array2) << 24);
                Td1[num] = Rotate(Td0[num]);
                Td2[num] = Rotate(Td1[num]);
                Td3[num] = Rotate(Td2[num]);
            }
            
            for (num = 0u; num < 256u; num++) {
                Tk0[num] = Td0[Sbox[num]];
                Tk1[num] = Td1[Sbox[num]];
                Tk2[num] = Td2[Sbox[num]];
                Tk3[num] = Td3[Sbox[num]];
            }
        }
        
        private static uint ReadWord(byte[] numArray, int num) {
            uint word = ((uint)numArray[num] << 24) | ((uint)numArray[num + 1] << 16) | ((uint)numArray[num + 2] << 8) | numArray[num + 3];
            return word;
        }
        
        /// <summary>
        /// Rotates left one byte and substitutes, as the first word of each schedule group needs:
        /// bytes b0 b1 b2 b3 become S(b1) S(b2) S(b3) S(b0).
        /// </summary>
        private static uint SubWordRotated(uint word) {
            return (Sbox[(word >> 16) & 255u] << 24) ^ (Sbox[(word >> 8) & 255u] << 16) ^ (Sbox[word & 255u] << 8) ^ Sbox[(word >> 24) & 255u];
        }
        
        private static uint SubWord(uint word) {
            return (Sbox[(word >> 24) & 255u] << 24) ^ (Sbox[(word >> 16) & 255u] << 16) ^ (Sbox[(word >> 8) & 255u] << 8) ^ Sbox[word & 255u];
        }
        
        private static uint InvMixWord(uint word) {
            return Tk0[(word >> 24) & 255u] ^ Tk1[(word >> 16) & 255u] ^ Tk2[(word >> 8) & 255u] ^ Tk3[word & 255u];
        }
        
        /// <summary>
        /// Returns 10, 12 or 14 rounds for 128, 192 or 256-bit keys, and both arrays need
        /// 4·(rounds+1) words, i.e. 44, 52 or 60. Both switches handle only those three key sizes,
        /// and the first Nk words are the key itself, with Nk being 4, 6 or 8.
        /// </summary>
        internal static int ExpandKey(byte[] numArray, uint[] numArray2, uint[] numArray3) {
            int num = 0;
            int num2 = 0;
            int num3 = 0;
            int keyBits = numArray.Length * 8;
            int num4 = 10;
            
            switch (keyBits) {
                case 128 :
                    num4 = 10;
                    break;
                case 192 :
                    num4 = 12;
                    break;
                case 256 :
                    num4 = 14;
                    break;
            }
            
            for (num = 0; num < (keyBits >> 5); num++) {
                numArray2[num] = ReadWord(numArray, num * 4);
            }
            
            switch (keyBits) {
                case 128 :
                    
                    // For a 128-bit key, each of the 10 iterations derives 4 words from the 4
                    // before, writing words 4 to 43; num2 ends at 40.
                    for (num = 0, num2 = 0; num < 10; num++) {
                        numArray2[num2 + 4] = numArray2[num2] ^ Rcon[num] ^ SubWordRotated(numArray2[num2 + 3]);
                        numArray2[num2 + 5] = numArray2[num2 + 1] ^ numArray2[num2 + 4];
                        numArray2[num2 + 6] = numArray2[num2 + 2] ^ numArray2[num2 + 5];
                        numArray2[num2 + 7] = numArray2[num2 + 3] ^ numArray2[num2 + 6];
                        num2 += 4;
                    }
                    
                    break;
                    
                case 192 :
                    
                    // 192-bit key: 8 iterations of 6 words, the last one cut short, write words 6
                    // to 51, so the array needs 52 slots. num2 ends at 48.
                    for (num = 0, num2 = 0; num < 8; num++) {
                        numArray2[num2 + 6] = numArray2[num2] ^ Rcon[num] ^ SubWordRotated(numArray2[num2 + 5]);
                        numArray2[num2 + 7] = numArray2[num2 + 1] ^ numArray2[num2 + 6];
                        numArray2[num2 + 8] = numArray2[num2 + 2] ^ numArray2[num2 + 7];
                        numArray2[num2 + 9] = numArray2[num2 + 3] ^ numArray2[num2 + 8];
                        if (num < 7) {
                            numArray2[num2 + 10] = numArray2[num2 + 4] ^ numArray2[num2 + 9];
                            numArray2[num2 + 11] = numArray2[num2 + 5] ^ numArray2[num2 + 10];
                        }
                        num2 += 6;
                    }
                    break;
                case 256 :
                    
                    // 256-bit key: 7 iterations of 8 words, the last one cut short, give words 8
                    // to 59, which needs 60 slots. The second half-step uses SubWord without
                    // rotation. num2 ends at 56.
                    for (num = 0; num < 7; num++) {
                        numArray2[num2 + 8] = numArray2[num2] ^ Rcon[num] ^ SubWordRotated(numArray2[num2 + 7]);
                        numArray2[num2 + 9] = numArray2[num2 + 1] ^ numArray2[num2 + 8];
                        numArray2[num2 + 10] = numArray2[num2 + 2] ^ numArray2[num2 + 9];
                        numArray2[num2 + 11] = numArray2[num2 + 3] ^ numArray2[num2 + 10];
                        if (num < 6) {
                            numArray2[num2 + 12] = numArray2[num2 + 4] ^ SubWord(numArray2[num2 + 11]);
                            numArray2[num2 + 13] = numArray2[num2 + 5] ^ numArray2[num2 + 12];
                            numArray2[num2 + 14] = numArray2[num2 + 6] ^ numArray2[num2 + 13];
                            numArray2[num2 + 15] = numArray2[num2 + 7] ^ numArray2[num2 + 14];
                        }
                        num2 += 8;
                    }
                    break;
            }
            // The decryption schedule is the encryption schedule in reverse round order. num2
            // points at the last round key, which is copied first, unchanged; for a 128-bit key
            // these are words 40 to 43.
            numArray3[num3++] = numArray2[num2++];
            numArray3[num3++] = numArray2[num2++];
            numArray3[num3++] = numArray2[num2++];
            numArray3[num3++] = numArray2[num2++];
            
            // Each middle round steps num2 back 8 (the 4 just read plus 4 more) and passes its key
            // through InvMixWord. This is needed because DecryptBlock XORs each middle key after
            // Td lookups that already include inverse MixColumns. For 128 bits this covers words
            // 36-39 down to 4-7.
            for (num = 1; num < num4; num++) {
                num2 -= 8;
                numArray3[num3++] = InvMixWord(numArray2[num2]);
                num2++;
                numArray3[num3++] = InvMixWord(numArray2[num2]);
                num2++;
                numArray3[num3++] = InvMixWord(numArray2[num2]);
                num2++;
                numArray3[num3++] = InvMixWord(numArray2[num2]);
                num2++;
            }
            
            // Words 0 to 3 become the last decryption key unchanged, because DecryptBlock's final
            // round has no MixColumns.
            num2 -= 8;
            numArray3[num3++] = numArray2[num2++];
            numArray3[num3++] = numArray2[num2++];
            numArray3[num3++] = numArray2[num2++];
            numArray3[num3++] = numArray2[num2++];
            
            return num4;
        }
        
        /// <summary>
        /// Encrypts the first 16 bytes of numArray in place over num rounds and reads 4·(num+1) key
        /// words, e.g. 44 when num is 10.
        /// </summary>
        internal static void EncryptBlock(byte[] numArray, uint[] numArray2, int num) {
            uint[] state = new uint[4];
            uint[] result = new uint[4];
            uint[] swap;
            int num2 = 0;
            int num3 = 0;
            int num4 = 0;
            
            for (num3 = 0; num3 < 4; num3++) {
                state[num3] = numArray2[num2++] ^ (((uint)numArray[num4++] << 24) | ((uint)numArray[num4++] << 16) | ((uint)numArray[num4++] << 8) | numArray[num4++]);
            }
            
            // Each of the num-1 full rounds builds every output word from four table lookups, with
            // column i taking row r from column i+r mod 4 (ShiftRows). result and state are
            // swapped rather than copied.
            for (num3 = 1; num3 < num; num3++) {
                result[0] = numArray2[num2++] ^ Te0[(state[0] >> 24) & 255u] ^ Te1[(state[1] >> 16) & 255u] ^ Te2[(state[2] >> 8) & 255u] ^ Te3[state[3] & 255u];
                result[1] = numArray2[num2++] ^ Te0[(state[1] >> 24) & 255u] ^ Te1[(state[2] >> 16) & 255u] ^ Te2[(state[3] >> 8) & 255u] ^ Te3[state[0] & 255u];
                result[2] = numArray2[num2++] ^ Te0[(state[2] >> 24) & 255u] ^ Te1[(state[3] >> 16) & 255u] ^ Te2[(state[0] >> 8) & 255u] ^ Te3[state[1] & 255u];
                result[3] = numArray2[num2++] ^ Te0[(state[3] >> 24) & 255u] ^ Te1[(state[0] >> 16) & 255u] ^ Te2[(state[1] >> 8) & 255u] ^ Te3[state[2] & 255u];
                swap = result;
                result = state;
                state = swap;
            }
            
            // The final round has no MixColumns, so plain S-box bytes are shifted into place
            // instead of Te lookups.
            result[0] = numArray2[num2++] ^ (Sbox[(state[0] >> 24) & 255u] << 24) ^ (Sbox[(state[1] >> 16) & 255u] << 16) ^ (Sbox[(state[2] >> 8) & 255u] << 8) ^ Sbox[state[3] & 255u];
            result[1] = numArray2[num2++] ^ (Sbox[(state[1] >> 24) & 255u] << 24) ^ (Sbox[(state[2] >> 16) & 255u] << 16) ^ (Sbox[(state[3] >> 8) & 255u] << 8) ^ Sbox[state[0] & 255u];
            result[2] = numArray2[num2++] ^ (Sbox[(state[2] >> 24) & 255u] << 24) ^ (Sbox[(state[3] >> 16) & 255u] << 16) ^ (Sbox[(state[0] >> 8) & 255u] << 8) ^ Sbox[state[1] & 255u];
            result[3] = numArray2[num2++] ^ (Sbox[(state[3] >> 24) & 255u] << 24) ^ (Sbox[(state[0] >> 16) & 255u] << 16) ^ (Sbox[(state[1] >> 8) & 255u] << 8) ^ Sbox[state[2] & 255u];
            
            for (num3 = 0, num4 = 0; num3 < 4; num3++) {
                numArray[num4++] = (byte)(result[num3] >> 24);
                numArray[num4++] = (byte)(result[num3] >> 16);
                numArray[num4++] = (byte)(result[num3] >> 8);
                numArray[num4++] = (byte)result[num3];
            }
        }
        
        /// <summary>
        /// numArray2 must be ExpandKey's second array, because this method depends on the reversed
        /// round order and the pre-mixed middle keys.
        /// </summary>
        internal static void DecryptBlock(byte[] numArray, uint[] numArray2, int num) {
            uint[] state = new uint[4];
            uint[] result = new uint[4];
            uint[] swap;
            int num2 = 0;
            int num3 = 0;
            int num4 = 0;
            
            for (num3 = 0; num3 < 4; num3++) {
                state[num3] = numArray2[num2++] ^ (((uint)numArray[num4++] << 24) | ((uint)numArray[num4++] << 16) | ((uint)numArray[num4++] << 8) | numArray[num4++]);
            }
            
            // Inverse ShiftRows takes row r of column i from column i-r mod 4, hence the source
            // order 0, 3, 2, 1.
            for (num3 = 1; num3 < num; num3++) {
                result[0] = numArray2[num2++] ^ Td0[(state[0] >> 24) & 255u] ^ Td1[(state[3] >> 16) & 255u] ^ Td2[(state[2] >> 8) & 255u] ^ Td3[state[1] & 255u];
                result[1] = numArray2[num2++] ^ Td0[(state[1] >> 24) & 255u] ^ Td1[(state[0] >> 16) & 255u] ^ Td2[(state[3] >> 8) & 255u] ^ Td3[state[2] & 255u];
                result[2] = numArray2[num2++] ^ Td0[(state[2] >> 24) & 255u] ^ Td1[(state[1] >> 16) & 255u] ^ Td2[(state[0] >> 8) & 255u] ^ Td3[state[3] & 255u];
                result[3] = numArray2[num2++] ^ Td0[(state[3] >> 24) & 255u] ^ Td1[(state[2] >> 16) & 255u] ^ Td2[(state[1] >> 8) & 255u] ^ Td3[state[0] & 255u];
                swap = result;
                result = state;
                state = swap;
            }
            
            result[0] = numArray2[num2++] ^ (InvSbox[(state[0] >> 24) & 255u] << 24) ^ (InvSbox[(state[3] >> 16) & 255u] << 16) ^ (InvSbox[(state[2] >> 8) & 255u] << 8) ^ InvSbox[state[1] & 255u];
            result[1] = numArray2[num2++] ^ (InvSbox[(state[1] >> 24) & 255u] << 24) ^ (InvSbox[(state[0] >> 16) & 255u] << 16) ^ (InvSbox[(state[3] >> 8) & 255u] << 8) ^ InvSbox[state[2] & 255u];
            result[2] = numArray2[num2++] ^ (InvSbox[(state[2] >> 24) & 255u] << 24) ^ (InvSbox[(state[1] >> 16) & 255u] << 16) ^ (InvSbox[(state[0] >> 8) & 255u] << 8) ^ InvSbox[state[3] & 255u];
            result[3] = numArray2[num2++] ^ (InvSbox[(state[3] >> 24) & 255u] << 24) ^ (InvSbox[(state[2] >> 16) & 255u] << 16) ^ (InvSbox[(state[1] >> 8) & 255u] << 8) ^ InvSbox[state[0] & 255u];
            
            for (num3 = 0, num4 = 0; num3 < 4; num3++) {
                numArray[num4++] = (byte)(result[num3] >> 24);
                numArray[num4++] = (byte)(result[num3] >> 16);
                numArray[num4++] = (byte)(result[num3] >> 8);
                numArray[num4++] = (byte)result[num3];
            }
        }
        
        public AesEngine() {
        }
    }
}
