/*
 * Base tag-length-value codec: encoding hands the content bytes and tag to MirorelEncoder, and
 * decoding can resume, so Decode(buf, offset) may be called again with a longer buffer and
 * continues where it stopped. DecodeHeader reads the tag and length, DecodeValue copies the
 * content, and DecodeEndOfContents marks completion. The flags header_decoded_ and is_decoded_
 * carry progress between calls. Subclasses hook in by overriding DecodeValue, Decode_End or
 * Encode.
 */
using System;
using System.Text;


namespace MelmeTro
{
  #region class MirorelAsnType

  /// <summary>
  /// This is the base class for the MIROREL ASN types. Each value is read and written together with
  /// its tag and length bytes.
  /// </summary>
  internal class MirorelAsnType
  {
    public const int ERR_TYPE_MISMATCH = 222;
    protected internal const int ERR_UNSUPPORTED = 305;
    protected internal const int ERR_DECODE = 446;
    protected internal const int ERR_NO_DATA = 447;
    protected internal const int ERR_NOT_IMPLEMENTED = 702;

    internal bool explicit_;
    internal bool optional_;

    internal int tag_ = 5;
    internal byte[] value_ = new byte[0];
    internal bool check_tag_ = true;
    internal bool enabled_ = true;
    /// <summary>
    /// Bytes taken by the tag and length; for example, 4 for the long-form length 0x82 0x01 0x00.
    /// </summary>
    internal int header_len_ = 0;
    internal int read_tag_ = 0;
    internal int length_ = 0;
    internal bool indefinite_ = false;
    /// <summary>
    /// Progress flags kept across Decode calls; once is_decoded_ is set, further Decode calls
    /// return the offset unchanged.
    /// </summary>
    internal bool header_decoded_ = false;
    internal bool is_decoded_ = false;

    // Constructors
    public MirorelAsnType()
    {
    }

    #region public methods

    public void SetTag(int tag)
    {
      tag_ = tag;
    }

    public void SetCheckTag(bool check)
    {
      check_tag_ = check;
    }

    public void SetEnabled(bool enabled)
    {
      enabled_ = enabled;
    }

    public bool IsEnabled()
    {
      return enabled_;
    }

    // Encoding
    public virtual void Encode(MirorelEncoder encoder)
    {
      encoder.Out(value_, tag_);
    }

    public byte[] Encode()
    {
      MirorelDataChunk chunk = EncodeToChunk();
      return chunk.Data;
    }

    public MirorelDataChunk EncodeToChunk()
    {
      MirorelEncoder encoder = new MirorelEncoder();
      Encode(encoder);
      object data = encoder.GetData();
      return data as MirorelDataChunk;
    }

    // Decoding
    /// <summary>
    /// Calls decode and throws an exception if this value hasn't been fully decoded.
    /// </summary>
    /// <param name="buf">Buffer to decode value from</param>
    public void Decode(byte[] buf)
    {
      Decode(buf, 0);
      // The buffer ran out before the value was complete.
      if (!is_decoded_)
        throw new MirorelAsnException(ERR_NO_DATA, "No more data.");
    }

    public virtual int Decode(byte[] buf, int offset)
    {
      if (is_decoded_)
        return offset;

      if (!header_decoded_)
      {
        offset = DecodeHeader(buf, offset);
        if (!header_decoded_)
          return offset;

        // A definite zero length has no content, so decoding ends here without a tag check or
        // Decode_End.
        if (!indefinite_ && length_ == 0)
        {
          is_decoded_ = true;
          return offset;
        }

        if (check_tag_)
          CheckTag();
      }

      offset = DecodeValue(buf, offset);
      if (is_decoded_)
        Decode_End();

      return offset;
    }

    /// <summary>
    /// Reads the tag and length bytes.
    /// </summary>
    public int DecodeHeader(byte[] buf, int offset)
    {
      // With fewer than two bytes, nothing is consumed and header_decoded_ stays false, so the
      // caller can retry later.
      if (buf.Length - offset < 2)
        return offset;

      read_tag_ = ReadByte(buf, offset++);
      int header_len = 1;
      // All five low bits set is the multi-byte tag form, which is not handled.
      if ((read_tag_ & 0x1F) == 0x1F)
        throw new MirorelAsnException(ERR_UNSUPPORTED, "Unsupported version.");

      int len = ReadByte(buf, offset++);
      header_len++;

      // Tag and length bytes that are zero apart from bit 0x20, such as 0x00 0x00, mark the value
      // decoded with no content, while header_decoded_ stays false.
      is_decoded_ = (read_tag_ & ~0x20) == 0 && (len & ~0x20) == 0;
      if (is_decoded_)
        return offset;

      if ((len & 0x80) > 0)
      {
        len = (byte)(len & ~0x80);
        indefinite_ = len == 0;
        if (indefinite_)
        {
          header_decoded_ = true;
          return offset;
        }

        // More than four length bytes would not fit in the int length_.
        if (len > 4)
          throw new MirorelAsnException(ERR_DECODE, "Error decoding.");

        length_ = 0;
        // Rewinds past the tag and first length byte so a retry rereads the whole header.
        if (offset + len > buf.Length)
          return offset - 2;

        for (int i = 0; i < len; i++)
        {
          // Big-endian accumulation: 0x82 0x01 0x00 gives length_ 0x0100, which is 256.
          length_ = (length_ << 8) | ReadByte(buf, offset++);
          header_len++;
        }
      }
      else
      {
        length_ = len;
      }

      header_decoded_ = true;
      header_len_ = header_len;
      return offset;
    }

    public void AdoptTag()
    {
      tag_ = read_tag_;
    }

    /// <summary>
    /// Reads the end-of-contents bytes of an indefinite length value.
    /// </summary>
    public int DecodeEndOfContents(byte[] buf, int offset)
    {
      if (indefinite_)
      {
        // With fewer than two bytes left, it returns without marking the value decoded, so a retry
        // can read the marker.
        if (!(offset + 1 < buf.Length))
          return offset;

        if (ReadByte(buf, offset) != 0 || ReadByte(buf, offset + 1) != 0)
          throw new MirorelAsnException(ERR_DECODE, "Error decoding.");

        offset += 2;
      }

      is_decoded_ = true;
      return offset;
    }
    #endregion

    #region internal methods

    /// <summary>
    /// Decodes the internal value (without the tag or length bytes).
    /// </summary>
    protected internal virtual int DecodeValue(byte[] buf, int offset)
    {
      if (indefinite_)
        throw new MirorelAsnException(ERR_NOT_IMPLEMENTED, "Not implemented.");

      // The content is not yet fully in the buffer, so the offset stays unchanged and a later call
      // retries.
      if (!header_decoded_ || offset + length_ > buf.Length)
        return offset;

      value_ = MirorelUtil.SubArray(buf, offset, length_);
      offset += length_;
      is_decoded_ = true;

      // For a definite length, this only sets is_decoded_ and returns the offset unchanged.
      offset = DecodeEndOfContents(buf, offset);
      return offset;
    }

    /// <summary>
    /// Invoked after the value has been decoded, to perform any validation checks.
    /// </summary>
    protected internal virtual void Decode_End()
    {
    }

    protected internal int ReadByte(byte[] buf, int i)
    {
      int n = buf[i] & 0xFF;
      return n;
    }

    protected internal void CheckTag()
    {
      int found = read_tag_ & ~0x20;
      // Bit 0x20 is ignored on both sides, so an expected 0x10 matches a read 0x30.
      if (found != (tag_ & ~0x20))
      {
        int code = ERR_TYPE_MISMATCH;
        throw new MirorelAsnException(code, string.Concat(new object[] { "ASN type mismatch. Expected: ", tag_, " Found: ", read_tag_ }));
      }
    }
    #endregion
  }

  #endregion
}
