/*
 * Writes a record as 32-bit fields in order: version, header length and bytes, padding, payload
 * length and bytes, trailer length and bytes.
 */
using System;
namespace SqlFunctions {
	internal sealed class TokenPayload {
    public int Version = 0;
    public byte[] Header;
    public int Padding = 0;
    public byte[] Payload;
    public byte[] Trailer;
    public byte[] Serialize() {
      AlternateByteBuffer sb = new AlternateByteBuffer();
      sb.WriteInt32(Version);
      // A null or empty part is written as length zero with no bytes following, so a reader can
      // still step over it.
      int headerLength = Header == null ? 0 : Header.Length;
      sb.WriteInt32(headerLength);
      if (headerLength > 0) 
        sb.WriteBytes(Header);
      sb.WriteInt32(Padding);
      int payloadLength = Payload == null ? 0 : Payload.Length;
      sb.WriteInt32(payloadLength);
      if (payloadLength > 0) 
        sb.WriteBytes(Payload);
      int trailerLength = Trailer == null ? 0 : Trailer.Length;
      sb.WriteInt32(trailerLength);
      if (trailerLength > 0) 
        sb.WriteBytes(Trailer);
      byte[] ret = sb.ToArray();
      return ret;
    }
	}
}
