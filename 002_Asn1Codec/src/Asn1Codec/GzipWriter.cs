/*
 * Writes gzip data. WriteHeader emits the magic bytes, the deflate method, a flag byte for the
 * optional name and comment, the modification time and two fixed bytes, then the zero-terminated
 * name and comment. Write passes data to the deflating base class and keeps a CRC-32 and a byte
 * count of the uncompressed input. WriteTrailer hands both to SetStrategy as the trailer values.
 */
namespace Asn1Codec
{
  using System;

  internal sealed class GzipWriter : CompressedOutputStream
  {
    static GzipWriter()
    {
      GzipMagic = new byte[2];
      GzipMagic[0] = 31;
      GzipMagic[1] = 139;
    }

    private static byte[] GzipMagic;

    internal long TotalBytes;
    internal long ModifiedSeconds;
    private string fileName;
    private string charset;
    private Crc32Algorithm crc;
    private FtpSession.ScratchHolder commentHolder;

    /// <summary>
    /// Takes milliseconds and keeps whole seconds, so 5999 becomes 5.
    /// </summary>
    internal void SetModifiedTime(long d)
    {
      ModifiedSeconds = d / 1000L;
    }

    public void SetComment(string d)
    {
      commentHolder.Payload = d;
    }

    public string GetComment()
    {
      return commentHolder.Payload;
    }

    public void SetFileName(string d)
    {
      fileName = d;
    }

    public string GetFileName()
    {
      return fileName;
    }

    internal GzipWriter(OutputStream d, string t, IArchiveCallback w)
    {
      commentHolder = new FtpSession.ScratchHolder();
      ModifiedSeconds = 0L;
      commentHolder.Payload = "";
      fileName = "";
      charset = "";
      crc = new Crc32Algorithm();
      // Output from the DeflateWriter filter goes to this buffered writer, which also receives w.
      Writer = new BufferedOutput(d, w);
      Filter = new DeflateWriter(Writer);
      HeaderWritten = false;
      TotalBytes = 0L;
      charset = t;
    }

    public GzipWriter(OutputStream d) : this(d, "", (IArchiveCallback)null)
    {
    }

    protected internal override void WriteHeader()
    {
      Writer.WriteThrough(GzipMagic, 0, 2);
      Writer.BufferByte(8);
      int d = 0;
      // Flag 16 marks a comment and flag 8 a file name; with both present the byte is 24.
      if (ValueHelper.MeasureStringLength<string>(commentHolder.Payload, 217, 204) > 0)
      {
        d |= 16;
      }
      if (ValueHelper.MeasureStringLength<string>(fileName, 21, 0) > 0)
      {
        d |= 8;
      }
      Writer.BufferByte(d);
      // Zero means no time was set, so the current time is used.
      if (ModifiedSeconds == 0L)
      {
        DateTime now = DistinguishedNameWrapper.GetCurrentTime(853, '̝');
        SetModifiedTime(PathUtil.TicksToTime(CommandBase.GetTicks(ref now, 931, 'Τ')));
      }
      // Only the low 32 bits of the seconds are kept.
      SetStrategy((int)(ModifiedSeconds & 0xffffffffL));
      Writer.BufferByte(0);
      // 0 is written for the extra flags and 255 for an unknown operating system.
      Writer.BufferByte(255);
      if (ValueHelper.MeasureStringLength<string>(fileName, 441, 428) > 0)
      {
        // An empty charset selects the default encoding; otherwise the name is encoded with that
        // charset.
        byte[] t = PemEncodingHelper.IsNullOrZeroLength(charset) ? PemEncodingHelper.EncodeDefault(fileName) : PemEncodingHelper.EncodeWithCharset(fileName, charset);
        Writer.WriteThrough(t, 0, t.Length);
        Writer.BufferByte(0);
      }
      if (ValueHelper.MeasureStringLength<string>(commentHolder.Payload, 184, 173) > 0)
      {
        byte[] w = PemEncodingHelper.IsNullOrZeroLength(charset) ? PemEncodingHelper.EncodeDefault(commentHolder.Payload) : PemEncodingHelper.EncodeWithCharset(commentHolder.Payload, charset);
        Writer.WriteThrough(w, 0, w.Length);
        Writer.BufferByte(0);
      }
    }

    public override void Write(byte[] d, int t, int w)
    {
      base.Write(d, t, w);
      // The CRC and the count cover the uncompressed bytes as the caller gave them, after the base
      // class has taken them.
      crc.AppendBytes(d, t, w);
      TotalBytes += w;
    }

    protected internal override void WriteTrailer()
    {
      SetStrategy((int)(crc.GetCurrentHash() & 0xffffffffL));
      // The size is kept modulo 2^32, so 4294967297 bytes are recorded as 1.
      SetStrategy((int)(TotalBytes & 0xffffffffL));
    }
  }
}
