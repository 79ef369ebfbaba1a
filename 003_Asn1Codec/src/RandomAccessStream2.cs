/*
 * Wraps a single Stream with a file-style API of positioned reads, writes, seeks and line reading,
 * where a mode string of r, w or rw chooses how the stream is opened. Every read, write and seek
 * method goes through the stream field set by Open, so an instance is usable only after one of the
 * constructors taking a path has run. Read methods report end of data as -1 or 0 rather than by
 * throwing, except ReadByte.
 */
using System;
using System.IO;

namespace Asn1Codec {
  internal sealed class RandomAccessStream2 {
    private Stream stream;

    /// <summary>
    /// Accepts only the exact, case-sensitive strings r, w and rw, and any other mode throws
    /// IOException. Access-denied failures are rethrown as IOException with the same message, so
    /// callers see one exception type for both.
    /// </summary>
    private void Open(string path, string mode) {
      try {
        if ("r".Equals(mode)) {
          stream = PgpMessageUtil.OpenFileStream<string>(path, 20, 'D');
        } else {
          if ("w".Equals(mode)) {
            stream = InflaterStream.OpenWriteStream<string>(path, 493, 509);
          } else {
            if ("rw".Equals(mode)) {
              // OpenOrCreate creates the file when it is missing, and FileShare.ReadWrite lets
              // other handles read and write it at the same time.
              stream = FileStreamCodec.OpenFileStream<string>(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 240, 178);
            } else {
              throw new IOException("Invalid argument to RandomAccessFile constructor.");
            }
          }
        }
      } catch (UnauthorizedAccessException ex) {
        throw new IOException(ex.Message);
      }
    }

    /// <summary>
    /// Leaves the stream null because Open is not called here.
    /// </summary>
    internal RandomAccessStream2() {
    }

    internal RandomAccessStream2(FileSource name, string mode) {
      Open(name.Ag(), mode);
    }

    internal RandomAccessStream2(string name, string mode) {
      Open(name, mode);
    }

    public void Close() {
      SecondaryForwarder.CloseStream<Stream>(stream, '\u01B7', '\u01B4');
    }

    public long Position() {
      long result = RandomAccessStream.ReadPosition<Stream>(stream, 878, '\u033B');
      return result;
    }

    internal long Length {
      get {
        long result = SessionKeyPacket.GetStreamLength<Stream>(stream, 682, 699);
        return result;
      }
    }

    public int ReadRawByte() {
      int result = BagObjectId.ReadStreamByte<Stream>(stream, 670, '\u02E1');
      return result;
    }

    public int Read(byte[] b) {
      int result = ReadBlock(b, 0, b.Length);
      return result;
    }

    /// <summary>
    /// Returns 0 when asked for zero bytes without touching the stream, and turns a zero-byte read
    /// into -1, so -1 is the end-of-data signal.
    /// </summary>
    public int ReadBlock(byte[] b, int off, int len) {
      int read, result;
      if (len == 0) {
        result = 0;
      } else {
        read = ReflectiveCryptoConfig.ReadFromStream<Stream>(stream, b, off, len, 586, '\u0253');
        result = read == 0 ? -1 : read;
      }
      return result;
    }

    /// <summary>
    /// Ends a line at LF, CR LF or a lone CR and leaves the terminator out; for bytes a b CR LF c
    /// it returns the decoding of a b and leaves the stream at c.
    /// </summary>
    public string ReadLine() {
      ByteBuffer6 buffer = new ByteBuffer6();
      int current = -1;
      while ((current = BagObjectId.ReadStreamByte<Stream>(stream, 129, '\u00FE')) != -1) {
        if (current == 13) {
          current = BagObjectId.ReadStreamByte<Stream>(stream, 503, '\u0188');
          // After a CR that is not followed by LF, the helper is given the position one before the
          // current one, which is where the byte just read sits.
          if (current != 10 && current != -1) {
            EventBinder.x<Stream>(stream, RandomAccessStream.ReadPosition<Stream>(stream, 62, 'k') - 1L, '\u0306', 890);
          }
          break;
        }
        if (current == 10) {
          break;
        }
        buffer.AppendByte((byte)current);
      }
      return TextCodec.DecodeDefault(buffer.ToArray());
    }

    public byte ReadByte() {
      int b = BagObjectId.ReadStreamByte<Stream>(stream, 351, '\u0120');
      byte result;
      if (b == -1) {
        throw new IOException("EOF");
      } else {
        result = (byte)b;
      }
      return result;
    }
    public void Seek(long pos) {
      StaticHeaderTable.SeekStream<Stream>(stream, pos, SeekOrigin.Begin, 746, 666);
    }

    public void SetLength(long newLength) {
      DotStuffedFileReader.ResizeStream<Stream>(stream, newLength, 914, 1012);
    }

    /// <summary>
    /// The cast keeps only the low eight bits in the default unchecked context, so 256 is written
    /// as 0.
    /// </summary>
    public void WriteByte(int b) {
      BufferedStream.PutByte<Stream>(stream, (byte)b, '\u0353', 816);
    }

    public void Write(byte[] b) {
      WriteBlock(b, 0, b.Length);
    }

    public void WriteBlock(byte[] b, int off, int len) {
      RawPcapSniffer.WriteToStream<Stream>(stream, b, off, len, '\u016B', '\u013D');
    }

    /// <summary>
    /// Makes one read of up to num bytes and reports how many arrived, with end of data counted as
    /// 0; for num 10 with 4 bytes left it returns 4.
    /// </summary>
    public int ConsumeBytes(int num) {
      byte[] b;
      int n;
      int result;
      if (num < 1) {
        result = 0;
      } else {
        b = new byte[num];
        n = ReadBlock(b, 0, num);
        result = n > 0 ? n : 0;
      }
      return result;
    }

    public void Flush() {
      ArchiveSession.FlushStream<Stream>(stream, 922, 1012);
    }

  }
}
