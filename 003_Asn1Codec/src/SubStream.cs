/*
 * Exposes the byte range from start up to start + length of a DataSource as a stream. Position2 is
 * the absolute source position of the next byte and End the exclusive limit. Each read seeks the
 * source to Position2 first, so the source's own position beforehand does not matter.
 */
namespace Asn1Codec {
  using System.Security;

  /// <summary>
  /// The entry stream
  /// </summary>
  internal sealed class SubStream : StreamAdapter {
    internal DataSource Source = null;
    internal long Position2;
    internal long End;

    public SubStream(DataSource source, long start, long length) {
      Source = source;
      Position2 = start;
      End = start + length;
    }
    public SubStream(RandomAccessStream source, long start, long length) {
      Source = new DataSource(source);
      Position2 = start;
      End = start + length;
    }
    public override int GetLength() {
      // Returns the bytes left, not the original length; it shrinks as reads and Seek advance
      // Position2.
      int length = (int)(End - Position2);
      return length;
    }
    public override int ReadByte() {
      int value;
      if (Position2 == End) {
        return -1;
      } else {
        Source.Seek(Position2);
        value = Source.ReadNextByte();
        if (value != -1) {
          Position2++;
          value = (value & 0xff);
        }
      }
      return value;
    }
    public override int ReadRange(byte[] buffer, int offset, int count) {
      int read;
      int result;

      // A request past the end is cut to what remains, and -1 is returned once the range is used
      // up.
      if (count > (End - Position2)) {
        count = (int)(End - Position2);
        if (count == 0) {
          result = -1;
          return result;
        }
      }
      Source.Seek(Position2);
      read = Source.ReadBlock(buffer, offset, count);
      if (read > 0) {
        // Advances by the bytes actually read.
        Position2 = Position2 + read;
      }
      result = read;
      return result;
    }
    /// <summary>
    /// Skips forward within the range and returns the distance moved: with 10 bytes left, Seek(20)
    /// moves 10 and returns 10, and a negative count moves nothing and returns 0.
    /// </summary>
    public override long Seek(long count) {

      if (count < 0) {
        return 0;
      } else {
        if (count > (End - Position2))
          count = End - Position2;
        Position2 += count;
      }
      return count;

    }
  }
}
