/*
 * Keeps the three 32-bit key registers of the traditional ZIP stream cipher: the low and high
 * registers sit in keys and the middle one in key1. InitializeKeys loads fixed starting values and
 * mixes in the password one byte at a time. After that, each UpdateKeys call advances all three
 * registers by one byte, and GetDecryptionByte derives the current keystream byte from the high
 * register alone. The parameterless constructor leaves every register at zero until InitializeKeys
 * runs.
 */
namespace Asn1Codec
{
    internal sealed partial class ZipCryptoEngine
    {
        private uint key1;

        public ZipCryptoEngine()
        {
            this.keys = new Cqk.HashCounters();
            this.keys.Low = 0u;
            this.key1 = 0u;
            this.keys.High = 0u;
        }

        public ZipCryptoEngine(byte[] password)
        {
            this.keys = new Cqk.HashCounters();
            this.keys.Low = 0u;
            this.key1 = 0u;
            this.keys.High = 0u;
            this.InitializeKeys(password);
        }

        public void InitializeKeys(byte[] password)
        {
            this.keys.Low = 305419896u;
            this.key1 = 591751049u;
            this.keys.High = 878082192u;
            this.UpdateKeysBytes(password);
        }

        public byte GetDecryptionByte()
        {
            // OR with 2 keeps temp at 2 or more. The product of temp and temp^1, shifted right by
            // 8, gives the byte, and the cast keeps only its low 8 bits.
            uint temp = (this.keys.High & 65535u) | 2u;
            return (byte)(temp * (temp ^ 1u) >> 8);
        }

        public void UpdateKeys(byte value)
        {
            this.keys.Low = Crc32Algorithm.ComputeStep(this.keys.Low, value);
            this.key1 += (this.keys.Low & 255u);
            // This is a linear congruential step; uint arithmetic wraps modulo 2^32 in an
            // unchecked context.
            this.key1 = this.key1 * 134775813u + 1u;
            this.keys.High = Crc32Algorithm.ComputeStep(this.keys.High, (byte)(this.key1 >> 24));
        }

        public void UpdateKeysBytes(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                this.UpdateKeys(data[i]);
            }
        }
    }
}
