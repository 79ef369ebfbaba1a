namespace Ciphers {

    /// <summary>
    /// A running checksum over a byte stream (CRC-32, Adler-32).
    /// </summary>
    internal interface Checksum {
        void Update(byte[] data, int offset, int count);
        long GetValue();
    }
}
