/*
 * Reads one or more gzip members from a source stream, using the deflate decoding that
 * InflaterStream provides. The constructor wraps the source in a BufferedStream. ReadHeader must
 * run first: it checks the fixed header bytes, consumes the optional fields and installs the
 * CRC-32 that the base Read then updates with every decompressed byte. VerifyTrailer compares that
 * CRC with the 8-byte trailer. FlushPending hands unconsumed input back to the buffer and swaps in
 * a fresh Inflater, so a following member can be read. InputPosition is kept in step with the
 * source bytes consumed by the header, the trailer and the decoder.
 */
namespace Asn1Codec
{
  using System;
  using System.IO;

  internal sealed class GzipReader : InflaterStream
  {
    static GzipReader()
    {
      TrailerSize = 8;
    }

    private const int ReadBufferSize = 4096;

    private string fileName;

    private OutputStream sourceStream;

    private MelmeTro.unauth_rst.TickHolder uncompressedSize;

    internal string GetComment()
    {
      return Comment;
    }

    internal string GetFileName()
    {
      return fileName;
    }

    internal long GetModifiedTime()
    {
      // ModifiedTime holds the header's seconds. The long literal makes the product a long, so 5
      // seconds come back as 5000 without int overflow.
      return ModifiedTime * 1000L;
    }

    internal GzipReader(OutputStream d) : base(WrapStream(d, ReadBufferSize), new Inflater(), ReadBufferSize)
    {
      uncompressedSize = new MelmeTro.unauth_rst.TickHolder();
      // Keeps the wrapped source, the same object InputStream refers to, for the seeks in
      // ReadUncompressedSize.
      sourceStream = (Stream)InputStream;
    }

    /// <summary>
    /// The source goes behind a push-back buffer (BufferedStream), so FlushPending can return the
    /// input read past one member.
    /// </summary>
    private static OutputStream WrapStream(OutputStream d, int p)
    {
      StreamAdapter t = d is AdapterOutputStream ? (StreamAdapter)d : (StreamAdapter)(Stream)d;
      // A source that is already buffered is returned unchanged, so wrapping never stacks.
      if (t is BufferedStream)
      {
        return d;
      }
      return new BufferedStream(t, p);
    }

    private string ReadNullTerminated(string d)
    {
      ByteBuffer6 p = new ByteBuffer6();
      int t;
      int x = 0;
      // Reading stops at the first zero byte, at the end of the source, or once 500 bytes have
      // been collected.
      while ((t = InputStream.ReadByte()) > 0 && x++ < 500)
      {
        p.AppendByte((byte)(t & 255));
      }
      // The terminator is counted in InputPosition along with the text bytes.
      InputPosition += x + (t > 0 ? 0 : 1);
      if (t == -1 || x == 500)
      {
        throw new OpmlException(102, "File name unreadable.");
      }
      // When IsNullOrZeroLength accepts d, the default decoding is used; otherwise d is passed to
      // DecodeWithCharsetStrict.
      return PemEncodingHelper.IsNullOrZeroLength(d) ? PemEncodingHelper.DecodeDefault(p.ToArray()) : PemEncodingHelper.DecodeWithCharsetStrict(p.ToArray(), d);
    }

    public bool HasAvailableInput()
    {
      try
      {
        // An IOException from the source, which InflaterStream.Available throws after Close, is
        // reported as no input.
        return InputStream.Available() > 0;
      } catch (IOException)
      {
        return false;
      }
    }

    private void SkipToStart()
    {
      InputStream.Skip(StartOffset);
    }

    internal long GetUncompressedSize()
    {
      return uncompressedSize.Ticks;
    }

    public void ReadUncompressedSize()
    {
      try
      {
        // Any exception in these steps is swallowed and leaves uncompressedSize unchanged. t is
        // the position the stream is seeked back to at the end, so decoding resumes where it left
        // off.
        long t = ExplicitElement.GetStreamLength<Stream>(sourceStream.o, 836, 866);
        // The last four bytes of a gzip stream hold the uncompressed size modulo 2^32,
        // little-endian.
        execmodel.ScalarSubQuery.SeekStream<Stream>(sourceStream.o, -4L, SeekOrigin.End, 'ȷ', 536);
        byte[] d = new byte[4];
        sourceStream.Read(d, 0, 4);
        // The mask turns the signed int into an unsigned value: bytes FF FF FF FF decode to -1 and
        // are masked to 4294967295.
        uncompressedSize.Ticks = DecodeLittleEndian(d, 0, 4) & 0xffffffffL;
        execmodel.ScalarSubQuery.SeekStream<Stream>(sourceStream.o, t, SeekOrigin.Begin, 'T', 123);
      } catch (Exception ex) {}
    }

    public void ReadHeader(string d)
    {
      fileName = "";
      // Bytes 31 and 139 are the gzip magic and 8 is the deflate method. Any other value aborts
      // with error 102.
      if (InputStream.ReadByte() != 31)
      {
        throw new OpmlException(102, "The GZIP header is invalid.");
      }
      if (InputStream.ReadByte() != 139)
      {
        throw new OpmlException(102, "The GZIP header is invalid.");
      }
      if (InputStream.ReadByte() != 8)
      {
        throw new OpmlException(102, "The GZIP header is invalid.");
      }
      int flags = InputStream.ReadByte();
      // Bits 5 to 7 of the flag byte are reserved and must be zero.
      if ((flags & 0xe0) != 0)
      {
        throw new OpmlException(102, "The GZIP header is invalid.");
      }
      // The magic, method and flag bytes were read without being counted, so they are added here.
      // ReadLittleEndian32 counts its own four bytes.
      InputPosition += 4L;
      ModifiedTime = ReadLittleEndian32();
      // Skips the extra-flags byte and the operating-system byte.
      SkipHeaderByte();
      SkipHeaderByte();
      // Flag 4 marks an extra field: a two-byte little-endian length followed by that many bytes,
      // all skipped. Length bytes 0x10, 0x01 give 16 + 256 = 272.
      if ((flags & 4) != 0)
      {
        int t = InputStream.ReadByte();
        InputPosition++;
        if (t == -1)
        {
          throw new OpmlException(102, "The GZIP header is invalid.");
        }
        int x = (byte)(t & 0xff);
        t = InputStream.ReadByte();
        InputPosition++;
        if (t == -1)
        {
          throw new OpmlException(102, "The GZIP header is invalid.");
        }
        int z = (byte)(t & 0xff);
        byte[] ac = new byte[x + (z << 8)];
        for (int i = 0; i < ac.Length ; i++)
        {
          SkipHeaderByte();
        }
      }
      // Flag 8 adds a zero-terminated file name and flag 16 a zero-terminated comment. Both are
      // decoded using d.
      if ((flags & 8) != 0)
      {
        fileName = ReadNullTerminated(d);
      }
      if ((flags & 16) != 0)
      {
        Comment = ReadNullTerminated(d);
      }
      // Flag 2 marks a two-byte header CRC, which is skipped without being checked.
      if ((flags & 2) != 0)
      {
        SkipHeaderByte();
        SkipHeaderByte();
      }
      // Created only after the header, so it covers the decompressed data alone.
      CrcCalculator = new Crc32Algorithm();
    }

    public void FlushPending()
    {
      // The decoder's unused input, read past the end of this member, is pushed back into the
      // buffer and taken off InputPosition. This way the next header read starts at the right
      // byte.
      byte[] d = Decoder.GetRemainingOutput();
      ((BufferedStream)(StreamAdapter)InputStream).WriteRange2(d, 0, d.Length);
      InputPosition -= d.Length;
      // A new Inflater is needed because the old one stays in its finished state.
      Decoder = new Inflater();
    }

    protected internal override void VerifyTrailer()
    {
      // The trailer is the CRC-32 followed by the size, each 4 bytes little-endian. Only the CRC
      // is compared, and a mismatch fails with error 127.
      byte[] d = ReadFooter(TrailerSize);
      long p = DecodeLittleEndian(d, 0, 4) & 0xffffffffL;
      long t = DecodeLittleEndian(d, 4, 4) & 0xffffffffL;
      if (p != CrcCalculator.GetValue())
      {
        throw new OpmlException(127, "The CRC-32 checksum is incorrect.");
      }
    }

    public override void Close()
    {
      if (Closed)
      {
        return;
      }
      if (ExpectedCrc != 0)
      {
        if (CrcCalculator != null)
        {
          // Casting through uint makes a negative ExpectedCrc compare as unsigned, so -1 matches
          // 4294967295.
          if ((long) (uint) ExpectedCrc != CrcCalculator.GetValue())
          {
            throw new OpmlException(127, "The CRC checksum is incorrect.");
          }
        }
      }
      if (CloseUnderlying)
      {
        InputStream.Close();
      }
      Closed = true;
    }

    private static int TrailerSize;
  }
}
