/*
 * Maps a strength level of 1, 2 or 3 to a length of 16, 24 or 32 and a second length of half that.
 * Any other level makes the constructor throw IOException. KeyMaterial only holds two
 * FormVariableList values and a ByteBuffer2.
 */
using System.IO;

namespace Asn1Codec
{
    internal sealed class AesKeyStrength
    {
        private int keyLength = 0;
        private int saltLength = 0;

        /// <summary>
        /// Returns the stored length itself, 16, 24 or 32, with no conversion.
        /// </summary>
        public int GetKeyBits()
        {
            var num = keyLength;
            return num;
        }

        /// <summary>
        /// Returns the half length set by the constructor: 8, 12 or 16.
        /// </summary>
        public int GetKeyBytes()
        {
            var num = saltLength;
            return num;
        }

        public AesKeyStrength(int nLevel)
        {
            switch (nLevel)
            {
                case 3:
                    {
                        keyLength = 32;
                        break;
                    }
                case 2:
                    {
                        keyLength = 24;
                        break;
                    }
                case 1:
                    {
                        keyLength = 16;
                        break;
                    }
                default:
                    {
                        throw new IOException("Unknown level of AES encryption strength.");
                    }
            }
            // This runs only after a known level, because the default branch throws first; level 2
            // gives 24 and 12.
            saltLength = keyLength/2;
        }

        /// <summary>
        /// A field holder with no behaviour; whoever creates it fills all three fields.
        /// </summary>
        internal sealed class KeyMaterial
        {
            internal FormVariableList Encryptor;
            internal FormVariableList Decryptor;
            internal ByteBuffer2 Authenticator;

            internal KeyMaterial()
            {
            }
        }
    }
}
