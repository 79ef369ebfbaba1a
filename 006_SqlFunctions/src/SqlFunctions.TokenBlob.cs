/*
 * Holds one kind-tagged byte block: the reading constructor takes a 16-bit kind, a 16-bit length
 * and exactly that many bytes, and ToBytes writes the same layout back.
 */
namespace SqlFunctions {
	internal sealed class TokenBlob {
		internal TokenBlob (ByteBuffer2 curr) {
			Kind = curr.ReadInt16();
			int length = curr.ReadInt16();
			Data = curr.ReadBytesExact(length);
		}
    public int Kind = 0;
    public byte[] Data = Platform2.Empty;
    public TokenBlob() {
      Kind = 0; 
    }
    public TokenBlob(int kind, byte[] data) {
      Kind = kind;
      Data = data;
    }
    public byte[] ToBytes() {
      AlternateByteBuffer sb = new AlternateByteBuffer();
      sb.WriteInt16(Kind);
      // Null Data is written as length zero.
      int length = Data == null ? 0 : Data.Length;
      sb.WriteInt16(length);
      if (length > 0) 
        sb.WriteBytes(Data);
      byte[] ret = sb.ToArray();
      return ret;
    }
	}
}
