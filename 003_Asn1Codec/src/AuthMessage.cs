/*
 * Keeps a sequence number, a version and three optional byte arrays, and turns them into one byte
 * array through TypedPacketBuffer. The nested LookupTables class only holds fields and has no
 * behaviour of its own.
 */
using System;

namespace Asn1Codec {
  internal sealed class AuthMessage {
    public byte[] Token;
    public byte[] Context;
    public byte[] Extra;
    /// <summary>
    /// Write order is sequence number, token length and bytes, version, context length and bytes,
    /// extra length and bytes. A reader must follow the same order. For example, a 3-byte Token
    /// gives the int 3 followed by those 3 bytes.
    /// </summary>
    public byte[] Serialize() {
      TypedPacketBuffer writer = new TypedPacketBuffer();
      writer.WriteInt(SequenceNumber);
      // A null array is written as length 0 with no bytes after it, so on the wire null and empty
      // look the same.
      int tokenSize = Token != null ? Token.Length : 0;
      writer.WriteInt(tokenSize);
      if (tokenSize > 0) {
        writer.WriteBytes(Token);
      }
      writer.WriteInt(Version);
      int contextSize = Context != null ? Context.Length : 0;
      writer.WriteInt(contextSize);
      if (contextSize > 0) {
        writer.WriteBytes(Context);
      }
      int extraSize = Extra != null ? Extra.Length : 0;
      writer.WriteInt(extraSize);
      if (extraSize > 0) {
        writer.WriteBytes(Extra);
      }
      return writer.ToArray();
    }
    public int SequenceNumber = 0;
    public int Version = 0;
    public AuthMessage() {
    }

    internal sealed class LookupTables {
      internal int RowCount;
      internal int ColumnCount;
      internal long Seed;
      internal int Offset;
      internal int Width;
      internal int Height;
      internal int Depth;
      internal short Shift;
      internal short Mask;
      internal short[] PrimaryTable;
      internal short[] SecondaryTable;
      internal PpmdModel.SeeContext[,] Mappings;
      internal int CacheSize;
      internal LookupTables() {
      }
    }
  }
}
