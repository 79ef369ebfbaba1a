namespace Asn1Codec
{
  internal partial class InflaterStream
  {
    /// <summary>
    /// This stream reads bare deflate data (ZlibInputStream reads the zlib form), so only raw mode
    /// is accepted.
    /// </summary>
    public void SetRawMode(bool raw)
    {
      if (!raw)
      {
        throw new System.NotSupportedException("Only raw deflate data is read here; the zlib form is read by ZlibInputStream.");
      }
    }

    /// <summary>Leave open: closing this stream does not close its source.</summary>
    public void SetLeaveOpen(bool leaveOpen)
    {
      CloseUnderlying = !leaveOpen;
    }

    public int ReadBlock(byte[] buffer, int offset, int count)
    {
      return Read(buffer, offset, count);
    }
  }
}
