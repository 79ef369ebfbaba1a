/*
 * Maps strength level 1, 2 or 3 to an AES key of 16, 24 or 32 bytes. Any other level throws an
 * IOException.
 */
namespace Asn1Codec
{
    internal sealed class AesKeyStrength
    {
        public int KeyLength()
        {
            return keyLength;
        }

        public int SaltLength()
        {
            return this.saltLength;
        }

        private int keyLength = 0;
        private int saltLength = 0;

        public AesKeyStrength(int level)
        {
            if (level == 3)
            {
                keyLength = 32;
            }
            else if (level == 2)
            {
                keyLength = 24;
            }
            else if (level == 1)
            {
                keyLength = 16;
            }
            else
            {
                throw new System.IO.IOException("Unknown level of AES encryption strength.");
            }
            // The salt is half the key length: 8, 12 or 16 bytes.
            this.saltLength = keyLength / 2;
        }
    }
}
