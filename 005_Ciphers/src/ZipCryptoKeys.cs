/*
 * Holds the three 32-bit keys of the traditional PKWARE ZIP encryption scheme. SetPassword loads
 * fixed starting values and feeds every password byte through UpdateKeys. After that,
 * KeyStreamByte yields the next mask byte from key2 without changing any state, and the keys
 * advance only when UpdateKeys is called.
 */
namespace Ciphers {
    internal sealed partial class ZipCryptoKeys {
        private uint key0;
        private uint key2;
        private CrcVerifyStream.CrcValue key1;
        public ZipCryptoKeys() {
            key1 = new CrcVerifyStream.CrcValue();
            this.key0 = 0u;
            key1.Value = 0u;
            key2 = 0u;
        }
        public ZipCryptoKeys(byte[] password) {
            key1 = new CrcVerifyStream.CrcValue();
            this.key0 = 0u;
            key1.Value = 0u;
            key2 = 0u;
            SetPassword(password);
        }
        public void SetPassword(byte[] password) {
            // These are the standard PKZIP starting keys; the parameterless constructor leaves all
            // keys at 0 instead, so it yields a different key stream until SetPassword is called.
            this.key0 = 305419896u;
            key1.Value = 591751049u;
            key2 = 878082192u;
            UpdateFromBuffer(password);
        }
        public byte KeyStreamByte() {
            uint temp = key2 & 65535u | 2u;
            // Only the low 16 bits of key2 are used, with bit 1 forced on; key2 0x1234 gives temp
            // 4662, then 4662 * 4663 = 21738906, shifted right by 8 gives 84917, whose low byte is
            // 181.
            byte result = (byte)(temp * (temp ^ 1u) >> 8);
            return result;
        }
        public void UpdateKeys(byte value) {
            this.key0 = Crc32Checksum.W(this.key0, value);
            key1.Value = key1.Value + (this.key0 & 255u);
            // The uint multiply-and-add wraps modulo 2^32 in C#'s default unchecked context.
            key1.Value = key1.Value * 134775813u + 1u;
            // Only the top byte of key1 is fed into key2.
            key2 = Crc32Checksum.W(key2, (byte)(key1.Value >> 24));
        }
        public void UpdateFromBuffer(byte[] data) {
            for (int k = 0; k < data.Length; k++) {
                UpdateKeys(data[k]);
            }
        }
    }
}
