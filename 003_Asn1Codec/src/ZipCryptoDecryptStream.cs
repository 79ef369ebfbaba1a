/*
 * Decrypts ZipCrypto data read from an inner stream. The constructor reads and decrypts the
 * 12-byte encryption header and checks its last byte against the entry's CRC or modification time,
 * so a wrong password fails before any data is returned. Every later byte, read through ReadByte
 * or ReadRange, is decrypted with the current key stream byte and then fed back into Keys, so
 * bytes must be read in order and each exactly once.
 */
namespace Asn1Codec {
  // Decryption
  internal sealed class ZipCryptoDecryptStream : StreamAdapter {
    // the source
    internal StreamAdapter Inner = null;
    // the decryption engine
    internal ZipCrypto Keys = null;
    internal long Crc;
    internal long ModTime;

    /// <summary>The constructor </summary>
    /// <param name="source">The source stream</param>
    /// <param name="password">The password in plain text</param>
    public ZipCryptoDecryptStream(StreamAdapter source, byte[] password, long crc, long modTime) {
      Inner = source;
      Keys = new ZipCrypto(password);
      Crc = crc;
      ModTime = modTime;
      VerifyHeader();
    }
    // ****     private methods    ******
    private void VerifyHeader() {
      for (int index = 0; index < 12; index++) {
        int value = Inner.ReadByte();
        if (index == 11) {
          byte check, crcByte, timeByte;
          check = (byte)(value ^ Keys.GetKeyStreamByte());
          crcByte = (byte)(Crc >> 24);
          timeByte = (byte)(ModTime >> 8);
          // The check passes if the byte matches either the top byte of Crc or byte 1 of ModTime:
          // Crc 0x1234ABCD gives 0x12, and ModTime 0x5E21 gives 0x5E.
          if (check != crcByte && check != timeByte) {
            throw new OpmlException(105, "The password supplied is incorrect.");
          }
        }
        Keys.UpdateKeys((byte)(value ^ Keys.GetKeyStreamByte()));
      }
    }

    // ****     public methods    ******
    public override int ReadByte() {
      int value = Inner.ReadByte();
      int plain, result;
      if (value == -1) {
        result = -1;
      } else {
        plain = (value & 0xff) ^ Keys.GetKeyStreamByte();
        Keys.UpdateKeys((byte)plain);
        result = plain & 0xff;
      }
      return result;
    }
    public override int ReadRange(byte[] buffer, int offset, int count) {
      int read = Inner.ReadRange(buffer, offset, count);
      for (int index = 0; index < read; index++) {
        buffer[offset + index] = (byte)((buffer[offset + index] & 0xff) ^ Keys.GetKeyStreamByte());
        // Keys is updated with the decrypted byte, as in ReadByte, so both read paths keep the
        // same key state.
        Keys.UpdateKeys(buffer[offset + index]);
      }
      int result;
      result = read;
      return result;
    }
  }
}
