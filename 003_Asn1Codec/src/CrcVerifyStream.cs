/*
 * Passes reads through to an inner BufferedStreamBase and, when verification is on, runs every
 * byte returned by ReadRange through a Crc32. Close closes the inner stream first, then compares
 * the sum with the expected value and throws PgpException on a mismatch.
 */
namespace Asn1Codec {
  using System.IO;

  // Calculate CRC32
  internal sealed class CrcVerifyStream : BufferedStreamBase {
    internal BufferedStreamBase Inner = null;

    internal Crc32 Crc = null;
    internal int ExpectedCrc = 0;

    /// <summary>
    /// The constructor
    /// </summary>
    /// <param name="source">The source stream to calculate CRC</param>
    /// <param name="expectedCrc">The expected CRC value</param>
    /// <param name="verify">True--enable the calculate, false--just pass the data through.</param>
    public CrcVerifyStream(BufferedStreamBase source, int expectedCrc, bool verify) {

      Inner = source;
      // With verify false, Crc stays null, so reads are not summed and Close checks nothing.
      if (verify) {
        Crc = new Crc32();
        ExpectedCrc = expectedCrc;
      }
    }

    // ****     public methods    ******
    public override int GetLength() {
      throw new System.IO.IOException("Method not supported");
    }
    public override int ReadByte() {
      throw new System.IO.IOException("Method not supported");
    }
    public override long Seek(long count) {
      long skipped = Inner.Seek(count);
      return skipped;
    }
    public override int ReadRange(byte[] buffer, int offset, int count) {
      int read = Inner.ReadRange(buffer, offset, count);

      if (Crc != null) {
        Crc.Update(buffer, offset, read);
      }
      int result;
      result = read;
      return result;
    }
    public override void Close() {
      Inner.Close();
      if (Crc != null) {
        // ExpectedCrc is cast through uint so that a negative int compares as its unsigned value;
        // for example, -1 becomes 4294967295.
        if ((long)(uint)ExpectedCrc != Crc.GetValue()) {
          throw new PgpException(127, "The CRC checksum is incorrect.");
        }
      }
    }

  }
}
