/*
 * Builds and reads HTTP/2 HEADERS frames and holds the HPACK header compression used for their
 * header block. Serialize writes optional padding and priority fields, then the block made by
 * EncodeHeaders from the owning stream's header list. Parse runs Frame.Parse, reads padding and
 * priority, then decodes the rest with DecodeHeaders. Sending uses the connection's
 * GetDecoderTable and reading uses GetEncoderTable. Both coders insert literal headers into the
 * table they are given, so each table must persist across a connection's header blocks to stay in
 * step with the peer. EncodeInteger and DecodeInteger implement the HPACK prefixed integer that
 * every representation uses.
 */
using System;
using System.Collections;
using System.Security;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
#pragma warning disable 1591

  sealed class HeadersFrame : Frame {
    public void SetExclusive(Boolean n) { this.priority.active = n; }
    public void SetPadLength(int n) { padding = n; }
    public void SetWeight(int n) { this.priority.count = n; }
    public void SetStreamDependency(int n) { this.streamDependency = n; }
    public Boolean IsExclusive() { return this.priority.active; }
    public int GetPadLength() { return padding; }
    public new int GetStreamId() { return this.priority.count; }
    public int GetStreamDependency() { return this.streamDependency; }
    public new NamespaceList GetPayload() { return this.headers as NamespaceList; }
    public const int EndStreamFlag = 1;
    public const int EndHeadersFlag = 4;
    public const int PaddedFlag = 8;
    public const int PriorityFlag = 32;
    public const int IndexedFlag = 128;
    public const int IndexedHeaderBit = 128;
    public const int IncrementalIndexFlag = 64;
    public const int NeverIndexedFlag = 16;
    public const int IndexMask = 15;
    public const int NoFlags = 0;
    /// <summary>
    /// Names that HTTP/2 treats as connection-specific and does not allow in a header list. The
    /// static constructor fills it.
    /// </summary>
    private static string[] connectionHeaders;
    public Boolean IsEndStream() { return (this.GetFlags() & 1) == 1; }
    public Boolean IsEndHeaders() { return (this.GetFlags() & 4) == 4; }
    public Boolean HasPriority() { return (this.GetFlags() & 32) == 32; }
    public new void GetPayloadLength() { this.SetFlags(this.GetFlags() | 1); }
    public void SetEndHeaders() { this.SetFlags(this.GetFlags() | 4); }
    public void SetPriorityFlag() { this.SetFlags(this.GetFlags() | 32); }
    private int padding;
    private int streamDependency;
    private NamespaceList headers;
    private NavigatedEntityType.PropertyState priority;
    /// <summary>
    /// Keeps the owning ConfigContext. Serialize and Parse reach the header list and the
    /// connection's tables through it, so n must be set before either is called.
    /// </summary>
    public HeadersFrame(ConfigContext n) { this.priority = new NavigatedEntityType.PropertyState(); this.priority.active = true; padding = 0; this.priority.count = 0; this.streamDependency = 0; this.headers = new NamespaceList(); this.stream = null; this.stream = n; }
    /// <summary>
    /// Compares case-insensitively against the six names from the static constructor and returns
    /// true on the first match.
    /// </summary>
    public static Boolean IsConnectionSpecific(string n) {
      for (int i = 0; i < HeadersFrame.connectionHeaders.Length; i++) if (TextCodec3.EqualsIgnoreCase(n, HeadersFrame.connectionHeaders[i])) return true;
      return false;
    }
    /// <summary>
    /// Pad length and weight are written through ym and the stream dependency through yk. The
    /// priority fields go out only if flag 32 was set beforehand with SetPriorityFlag.
    /// </summary>
    public override byte[] Serialize() {
      PacketBuffer buffer = new PacketBuffer();
      if (padding > 0) {
        buffer.ym(padding);
        this.SetFlags(this.GetFlags() | 8);
      }
      if (this.HasPriority()) {
        buffer.yk(this.streamDependency);
        buffer.ym(this.priority.count);
      }
      buffer.j(HeadersFrame.EncodeHeaders(this.priority.active, this.stream.bms, this.stream.t().GetDecoderTable(), this.stream.t().GetPseudoAuthority()));
      if (padding > 0) buffer.j(new byte[padding]);
      this.SetFrameType(1);
      this.SetPayload(buffer.V());
      return base.Serialize() as byte[];
    }
    public override void Parse(byte[] n) {
      base.Parse(n);
      PacketBuffer buffer = new PacketBuffer(base.GetPayload());
      if ((this.GetFlags() & 8) == 8) {
        padding = buffer.GetSequence();
        // A pad length not smaller than the whole payload leaves no room for a header block, so it
        // is rejected with code 1.
        if (padding >= base.GetPayloadLength()) throw new PgpException(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
      }
      if (this.HasPriority()) {
        this.streamDependency = buffer.BB();
        this.priority.count = buffer.GetSequence();
      }
      // Takes the bytes left after the padding and priority fields. The trailing padding is cut
      // off by passing block.Length - padding as the end.
      byte[] block = buffer.CreateResponse() as byte[];
      this.headers = DecodeHeaders(block, 0, block.Length - padding, this.stream.t().GetEncoderTable());
    }
    /// <summary>
    /// Encodes n as an HPACK integer with a w-bit prefix. Values below 2^w - 1 fit in the first
    /// byte. Otherwise the first byte is all ones and the rest follows in 7-bit groups, low group
    /// first, with bit 128 marking that more bytes follow. Example: n = 1337, w = 5 gives max 31
    /// and first byte 31; the remainder 1306 gives 26 + 128 = 154, then 10. Callers OR their type
    /// bits into the first byte afterwards.
    /// </summary>
    public static byte[] EncodeInteger(int n, int w) {
      ExtensionChecks bytes = new ExtensionChecks();
      int max = (1 << w) - 1;
      // When n equals max it takes the else branch and gets a trailing zero byte, as the format
      // requires.
      if (n < max) bytes.u(System.Convert.ToByte(n & 255));
      else {
        bytes.u(System.Convert.ToByte(max & 255));
        n -= max;
        while (n >= 128) {
          bytes.u(System.Convert.ToByte((n % 128 + 128) & 255));
          n /= 128;
        }
        bytes.u(System.Convert.ToByte(n & 255));
      }
      return bytes.t();
    }
    /// <summary>
    /// Reverses EncodeInteger: keeps the low w bits of the first byte and, if they are all ones,
    /// adds 7-bit groups until a byte without bit 128 appears. Example: w = 5 with bytes 31, 154,
    /// 10 gives 31 + 26 + 10 * 128 = 1337.
    /// </summary>
    public static int DecodeInteger(PacketBuffer n, int w) {
      int max = (1 << w) - 1;
      int value = n.GetSequence() & 255 & max;
      if (value >= max) {
        int shift = 0, next;
        long total = value;
        do {
          // Shifts of 0 to 28 allow five continuation bytes. A sixth byte would exceed any int, so
          // decoding stops with code 9.
          if (shift > 28) throw new PgpException(9, "COMPRESSION_ERROR: HPACK integer encoding is too long.");
          next = n.GetSequence() & 255;
          total += (long)(next & 127) << shift;
          // total is a long, so the overflow is caught before the cast to int.
          if (total > int.MaxValue) throw new PgpException(9, "COMPRESSION_ERROR: HPACK integer value is too large.");
          shift += 7;
        } while ((next & 128) == 128);
        value = (int)total;
      }
      return value;
    }
    /// <summary>
    /// For each header, picks the shortest HPACK form. It uses the indexed form when FindIndex
    /// finds both name and value, an indexed name when FindNameIndex finds the name, and otherwise
    /// a literal name and value. Names listed in the comma-separated neverIndexedNames get a first
    /// byte with the top four bits zero and are never added to the table. huffman chooses
    /// BitTextCodec for string literals and sets bit 128 on their length prefix.
    /// </summary>
    public static byte[] EncodeHeaders(Boolean huffman, NamespaceList headers, StaticTable table, string neverIndexedNames) {
      // A zero-length list means no header is treated as sensitive.
      string[] neverIndexed = StringLengthHelper.LengthOf<string>(neverIndexedNames, 493, 462) > 0 ? TextCodec3.V(neverIndexedNames, ",", true) : new string[0];
      PacketBuffer buffer = new PacketBuffer();
      for (int i = 0; i < headers.ItemCount(); i++) {
        Boolean sensitive = false;
        string name = FileServer.ToLowerText<string>(((HeaderField)headers.GetItemAt(i)).GetName(), 968, 'τ') as string;
        string value = ((HeaderField)headers.GetItemAt(i)).GetValue() as string;
        for (int j = 0; j < neverIndexed.Length; j++) if (TextCodec3.EqualsIgnoreCase(name, neverIndexed[j])) {
          sensitive = true;
          break;
        }
        int index = table.FindIndex(new HeaderField(name, value));
        if (index != -1) {
          // Indexed field: 7-bit prefix with the top bit set, so index 2 becomes the single byte
          // 130.
          byte[] indexed = HeadersFrame.EncodeInteger(index, 7);
          indexed[0] |= 128;
          buffer.j(indexed);
        } else {
          index = table.FindNameIndex(name);
          if (index != -1) {
            byte[] nameIndex = null;
            if (sensitive) {
              nameIndex = HeadersFrame.EncodeInteger(index, 4);
              nameIndex[0] &= 15;
            } else {
              // 6-bit prefix with bit 64 set, the incremental-indexing form, so the pair is also
              // added to the table further down.
              nameIndex = HeadersFrame.EncodeInteger(index, 6);
              nameIndex[0] |= System.Convert.ToByte(64);
            }
            buffer.j(nameIndex as byte[]);
          } else {
            // First byte 0 or 64 with no index bits means the name follows as a string literal.
            if (sensitive) buffer.yN(0);
            else buffer.yN(System.Convert.ToByte(64));
            if (huffman) {
              byte[] nameBytes = BitTextCodec.Encode(name);
              int nameLength = nameBytes.Length;
              byte[] namePrefix = HeadersFrame.EncodeInteger(nameLength, 7);
              namePrefix[0] |= 128;
              buffer.j(namePrefix as byte[]);
              buffer.S(nameBytes as byte[], 0, nameLength);
            } else {
              byte[] namePrefix = HeadersFrame.EncodeInteger(StringLengthHelper.LengthOf<string>(name, 749, 718), 7);
              buffer.j(namePrefix as byte[]);
              buffer.j(TextCodec3.EncodeUtf8Bytes(name));
            }
          }
          if (huffman) {
            byte[] valueBytes = BitTextCodec.Encode(value as string);
            int valueLength = (valueBytes as byte[]).Length;
            byte[] valuePrefix = HeadersFrame.EncodeInteger(valueLength, 7);
            valuePrefix[0] |= 128;
            buffer.j(valuePrefix as byte[]);
            buffer.S(valueBytes as byte[], 0, valueLength);
          } else {
            byte[] valuePrefix = HeadersFrame.EncodeInteger(StringLengthHelper.LengthOf<string>(value as string, 390, 421), 7);
            buffer.j(valuePrefix as byte[]);
            buffer.j(TextCodec3.EncodeUtf8Bytes(value));
          }
          // Inserting at 62, just past the 61 static entries, keeps this table matching what the
          // peer's decoder adds. Sensitive names are skipped, matching their non-indexing form.
          if (!sensitive) table.InsertEntry(62, name, value);
        }
      }
      return buffer.V();
    }
    /// <summary>
    /// Reads one HPACK string. Bit 128 of the first byte, read through m at the current position
    /// e() without consuming it, selects Huffman. DecodeInteger then consumes that byte as part of
    /// the 7-bit length.
    /// </summary>
    private static string ReadString(PacketBuffer n) {
      int first = n.m(n.e());
      Boolean huffman = (first & 128) == 128;
      int length = HeadersFrame.DecodeInteger(n, 7);
      // A length beyond the remaining bytes (l()) is rejected before any read, so a corrupt length
      // cannot run past the block.
      if (length > n.l()) throw new PgpException(9, "COMPRESSION_ERROR: HPACK string length "+length+" exceeds the remaining header block.");
      if (huffman) return BitTextCodec.Decode(n.yq(length));
      else return TextCodec3.TrimNulTerminator(n.yq(length));
    }
    /// <summary>
    /// Decodes representations until the buffer position plus w reaches z, so z is the exclusive
    /// end and any bytes after it stay unread. The branches test the first byte's high bits in
    /// order: 1 indexed, 01 incremental indexing, 001 table size update, 0001 never indexed, 0000
    /// without indexing. Only the 01 form adds to the table.
    /// </summary>
    public static NamespaceList DecodeHeaders(byte[] n, int w, int z, StaticTable table) {
      NamespaceList result = new NamespaceList();
      PacketBuffer buffer = new PacketBuffer(n);
      while (buffer.e() + w < z) {
        int index = 0;
        string name = "";
        string value = "";
        int first = buffer.m(buffer.e());
        if ((first & 128) == 128) {
          index = HeadersFrame.DecodeInteger(buffer, 7);
          name = table.GetEntry(index).GetName();
          value = table.GetEntry(index).GetValue();
        } else if ((first & 64) == 64) {
          // A first byte of exactly 64 means index 0, so the name is a literal. GetSequence
          // consumes that prefix byte before ReadString.
          if (first != 64) {
            index = HeadersFrame.DecodeInteger(buffer, 6);
            name = table.GetEntry(index).GetName();
          } else {
            buffer.GetSequence();
            name = HeadersFrame.ReadString(buffer);
          }
          value = HeadersFrame.ReadString(buffer);
          // Inserted at 62 as the encoder does, so later indexed references can point at this
          // entry.
          table.InsertEntry(62, name, value);
        } else if ((first & 32) == 32) {
          // A dynamic table size update carries no header; its size is read and skipped.
          HeadersFrame.DecodeInteger(buffer, 5);
          continue;
        } else if ((first & 16) == 16) {
          if (first != 16) {
            index = HeadersFrame.DecodeInteger(buffer, 4);
            name = table.GetEntry(index).GetName();
          } else {
            buffer.GetSequence();
            name = HeadersFrame.ReadString(buffer);
          }
          value = HeadersFrame.ReadString(buffer);
        } else if ((first & 15) == first) {
          if (first != 0) {
            index = HeadersFrame.DecodeInteger(buffer, 4);
            name = table.GetEntry(index).GetName();
          } else {
            buffer.GetSequence();
            name = HeadersFrame.ReadString(buffer);
          }
          value = HeadersFrame.ReadString(buffer);
        }
        // Every decoded field, from any branch except the size update, is appended to result in
        // wire order.
        DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(result, new HeaderField(name, value), 'τ', 980);
      }
      return result as NamespaceList;
    }
    static HeadersFrame() { HeadersFrame.connectionHeaders = new string[6] {"connection","keep-alive","proxy-connection","te","transfer-encoding","upgrade"}; }
  }

#pragma warning restore 1591
}
