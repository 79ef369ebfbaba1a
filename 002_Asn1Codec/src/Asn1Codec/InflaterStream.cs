/*
 * Presents decompressed data as a readable stream. Read asks the Inflater for output; when the
 * Inflater runs out of input, FillInput reads up to Buffer.Length bytes from InputStream into it.
 * An optional CRC-32 is updated with every decompressed byte and checked against ExpectedCrc on
 * Close. InputPosition counts source bytes consumed, including those subclasses read directly
 * through ReadLittleEndian32, SkipHeaderByte and ReadFooter. Close calls the virtual VerifyTrailer
 * once the decoder has finished.
 */
namespace Asn1Codec
{
  using System;
  using System.IO;

  internal partial class InflaterStream : OutputStream, IReadableStream
  {
    /// <summary>
    /// ReadByte reads through scratch.M. MarkEndOfInput sets scratch.U, which FillInput and Read
    /// test.
    /// </summary>
    private MelmeTro.Formatters.substring2.s scratch;
    protected internal bool Closed;
    protected internal Inflater Decoder;
    protected internal byte[] Buffer;
    protected internal int LastRead;
    protected internal long InputPosition;
    /// <summary>Set by SetAllowEmpty: an empty read of the source returns 0 instead of waiting.</summary>
    protected internal bool R;
    protected internal Checksum CrcCalculator;
    /// <summary>
    /// Zero means Close makes no CRC check.
    /// </summary>
    internal int ExpectedCrc;
    protected internal bool CloseUnderlying;

    protected internal OutputStream InputStream;
    internal string Comment;
    internal int ModifiedTime;
    internal long StartOffset;

    public void SetCloseUnderlying(bool d)
    {
      this.CloseUnderlying = d;
    }

    public InflaterStream(OutputStream d)
    {
      scratch = new MelmeTro.Formatters.substring2.s();
      InputPosition = 0L;
      CrcCalculator = null;
      ExpectedCrc = 0;
      scratch.M = new byte[1];
      CloseUnderlying = false;
      R = false;
      scratch.U = false;
      InputStream = d;
      Decoder = new Inflater();
      LastRead = 0;
      Buffer = new byte[4096];
      Closed = false;
    }

    public InflaterStream(OutputStream d, Inflater p, int t)
    {
      scratch = new MelmeTro.Formatters.substring2.s();
      InputPosition = 0L;
      CrcCalculator = null;
      ExpectedCrc = 0;
      scratch.M = new byte[1];
      CloseUnderlying = false;
      R = false;
      scratch.U = false;
      InputStream = d;
      Decoder = p;
      LastRead = 0;
      Buffer = new byte[t];
      ExpectedCrc = 0;
      Closed = false;
    }

    public InflaterStream(OutputStream d, Inflater p, int t, int w, bool x)
    {
      scratch = new MelmeTro.Formatters.substring2.s();
      InputPosition = 0L;
      CrcCalculator = null;
      ExpectedCrc = 0;
      scratch.M = new byte[1];
      CloseUnderlying = false;
      R = false;
      scratch.U = false;
      InputStream = d;
      Decoder = p;
      LastRead = 0;
      Buffer = new byte[t];
      if (x)
      {
        CrcCalculator = new Crc32Algorithm();
        // A CRC is kept only when x is true, and w becomes the value Close compares it with.
        ExpectedCrc = w;
      }
      Closed = false;
    }

    public override int Available()
    {
      if (Closed)
      {
        throw new System.IO.IOException("Input stream was already closed.");
      }
      // Not a byte count: 1 until the decoder has finished, then 0.
      return Decoder.IsFinished() ? 0 : 1;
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
          if ((long) (uint) ExpectedCrc != CrcCalculator.GetValue())
          {
            throw new MimeCodecException(127, "The CRC checksum is incorrect.");
          }
        }
      }


      // The trailer is checked only after the decoder reached its end, so closing early skips it.
      if (Decoder.IsFinished())
      {
        VerifyTrailer();
      }
      if (CloseUnderlying)
      {
        InputStream.Close();
      }
      Closed = true;
    }

    public void MarkEndOfInput(bool d)
    {
      scratch.U = true;
    }

    protected internal int FillInput()
    {
      LastRead = InputStream.Read(Buffer, 0, Buffer.Length);
      InputPosition += LastRead;
      // After MarkEndOfInput, an empty read returns 0 without touching the decoder.
      if (!scratch.U || LastRead > 0)
      {
        if (LastRead < 0)
        {
          // A negative count means the source ended, which the base Inflater turns into error 150.
          Decoder.OnEndedEarly();
        } else if (LastRead > -1)
        {
          Decoder.AddInput(Buffer, 0, LastRead);
        }
        return LastRead;
      }
      else
      {
        return 0;
      }
    }
    public override int ReadByte()
    {
      int n = Read(scratch.M, 0, 1);
      if (n > 0)
      {
        return scratch.M[0] & 0xff;
      } else
      {
        return -1;
      }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      if (Closed)
      {
        throw new System.IO.IOException("Input stream was already closed.");
      }
      // A range past the end of buffer is rejected before any decoding; Inflate itself rejects a
      // count of 0 or below.
      if (offset < 0 || offset + count > buffer.Length)
      {
        throw new Exception("Array index out of bounds.");
      }
      while (true)
      {
        int w = Decoder.Inflate(buffer, offset, count);
        if (CrcCalculator != null)
        {
          // Also runs when w is 0, which adds nothing.
          CrcCalculator.Update(buffer, offset, w);
        }
        if (w > 0)
        {
          return w;
        } else if (Decoder.IsFinished())
        {
          // End of data is reported as -1, not 0. Skip and ReadByte treat only values above 0 as
          // data.
          return -1;
        } else if (Decoder.IsInputEmpty())
        {
          try
          {
            int x = FillInput();
            // With SetAllowEmpty on, an empty source read returns 0 instead of looping.
            if (x == 0 && R)
            {
              return 0;
            }
            if (x == 0 && scratch.U)
            {
              return -1;
            }
          } catch (MimeCodecException z) {
            if (w > 0)
            {
              return w;
            }
            throw z;
          }
        } else
        {
          // Reached when the decoder has input left, produced nothing and is not finished.
          throw new MimeCodecException(199, "Internal error.");
        }
      }
    }
    public override long Skip(long count)
    {
      byte[] t = new byte[1000];
      int n;
      long w = count;
      // Reads in chunks of at most 1000, so 2500 takes 1000, 1000 and 500. Returns how many bytes
      // were skipped, which is fewer if the data ends first.
      while ((n = Read(t, 0, count > 1000L ? 1000 : (int)(count))) > 0)
      {
        count -= n;
        if (count == 0L)
        {
          return w;
        }
      }
      return w - count;
    }

    public long GetInputPosition()
    {
      return InputPosition;
    }

    public void SetAllowEmpty(bool d)
    {
      R = d;
    }

    protected internal int ReadLittleEndian32()
    {
      byte[] d = new byte[4];
      for (int p = 0; p < 4 ; p++)
      {
        // Read straight from the source, outside the decoder.
        int t = InputStream.ReadByte();
        InputPosition++;
        if (t == -1)
        {
          throw new System.IO.IOException("Could not read from underlying input stream.");
        }
        d[p] = (byte)t;
      }
      return DecodeLittleEndian(d, 0, 4);
    }

    protected internal int DecodeLittleEndian(byte[] d, int p, int t)
    {
      int returnVal = 0;
      // Builds the value from the highest byte down: bytes 0x78 0x56 0x34 0x12 give 0x12345678.
      // With four bytes, a set top bit gives a negative int, which callers mask with 0xffffffffL.
      for (int i = t - 1; i >= 0 ; i--)
      {
        returnVal = (returnVal << 8) + (d[p + i] & 0xff);
      }
      return returnVal;
    }
    /// <summary>
    /// Empty here; GzipReader overrides it to check the gzip trailer.
    /// </summary>
    protected internal virtual void VerifyTrailer()
    {
    }
    protected internal void SkipHeaderByte()
    {
      if (InputStream.ReadByte() == -1)
      {
        throw new MimeCodecException(102, "The header is invalid.");
      }
      InputPosition++;
    }

    protected internal byte[] ReadFooter(int d)
    {
      byte[] p = new byte[d];
      // Bytes the decoder already pulled in past the compressed data are used first. Positions
      // from t.Length up to d are then read from the source: with d = 8 and 3 held, 5 are read.
      byte[] t = Decoder.TakeOutput(d);
      Clock.c(t, 0, p, 0, t.Length);
      if (t.Length < d)
      {
        try
        {
          for (int w = t.Length; w < d; w++)
          {
            int x = InputStream.ReadByte();
            InputPosition++;
            if (x == -1)
            {
              // Both the end of the source and an IOException become error 127.
              throw new MimeCodecException(127, "The footer is truncated or absent.");
            }
            p[w] = (byte)x;
          }
        } catch (System.IO.IOException)
        {
          throw new MimeCodecException(127, "The footer is truncated or absent.");
        }
      }
      return p;
    }
  }
}
