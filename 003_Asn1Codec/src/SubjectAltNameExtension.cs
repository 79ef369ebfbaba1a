/*
 * Reads and writes one alternative name whose kind is the tag number in the low four bits of its
 * tag byte. Decode picks a reader by that number, turns the result into NameText, and rewrites
 * ExpectedTag so that a later Encode uses the same number.
 */
namespace Asn1Codec {
  internal sealed class SubjectAltNameExtension : Asn1Reader {
    internal string NameText = "";
    internal int NameType = 0;

    public SubjectAltNameExtension() {
      ExpectedTag = 160;
    }

    public override void Encode(BerCodec codec) {
      BerCodec inner = new BerCodec();
      inner.SetTag(ExpectedTag);
      NameType = ExpectedTag & 15;
      // Example: ExpectedTag 130 (0x82) gives 130 & 15 = 2, so NameText is written as text; tag
      // number 0 is not handled here and throws.
      switch (ExpectedTag & 15) {
        case 1:
        case 2:
        case 6:
          inner.WriteRawBytes(PemEncodingHelper.EncodeDefault(NameText));
          break;
        case 7: {
          string[] parts = PemEncodingHelper.SplitString(NameText, ".");
          // The text must split into exactly four dot-separated parts, one per output byte. Each
          // part is converted by LookupTableIndex and masked to its low eight bits.
          if (parts.Length != 4) {
            throw new OpmlException(AtomFeed.ConcatValues(NameText, " not supported", 764, 709));
          }
          byte[] address = new byte[4];
          address[0] = (byte)(KeyStoreEntry.LookupTableIndex(parts[0], '\u0245', 560) & 255);
          address[1] = (byte)(KeyStoreEntry.LookupTableIndex(parts[1], '\u03CB', 958) & 255);
          address[2] = (byte)(KeyStoreEntry.LookupTableIndex(parts[2], 'L', 57) & 255);
          address[3] = (byte)(KeyStoreEntry.LookupTableIndex(parts[3], '\u0222', 599) & 255);
          inner.WriteRawBytes(address);
          break;
        }
        default:
          throw new OpmlException("SubjectAltName:" + ExpectedTag + " not supported.");
      }
      codec.WriteEncoded(inner.EncodeValue());
    }

    public override int Decode(byte[] data, int offset) {
      // At the end of the data nothing is read and the offset comes back unchanged.
      if (offset >= data.Length) {
        return offset;
      }
      int start = offset;
      Asn1Reader element = null;
      int type = ReadByte(data, offset) & 15;
      NameType = type;
      switch (type) {
        case 0:
          element = new ContentTypeExtension();
          break;
        case 1:
          element = new Asn1IA5Reader();
          break;
        case 2:
          element = new Asn1IA5Reader();
          break;
        case 6:
          element = new Asn1IA5Reader();
          break;
        case 7:
          element = new Asn1BytesReader();
          break;
        default:
          throw new OpmlException("SubjectAltName:" + type + " not supported.");
      }
      // Keeps the tag number plus the context-specific class bit; a read byte 0xA0 (160) gives 0 |
      // 128 = 128, so the constructed bit 32 is dropped.
      ExpectedTag = type | 128;
      element.SetTag(ReadByte(data, offset));
      offset = element.Decode(data, offset);
      if (!element.IsComplete) {
        // On incomplete input the start offset is returned, not the advanced one.
        return start;
      }
      if (type == 0 && XmlName.AreEqual(((ContentTypeExtension)element).NamesField.ObjectId, "1.3.6.1.4.1.311.20.2.3", 835, 820)) {
        byte[] value = ((ContentTypeExtension)element).BytesField.Child.Data;
        int length = 0;
        // The text ends at the first zero byte, or at the end of the bytes if there is none.
        while (length < value.Length && value[length] != 0) {
          length++;
        }
        NameText = PemEncodingHelper.DecodeWithDefaultEncoding(value, 0, length);
      } else if (type == 7) {
        // Exactly four bytes are required; they are interleaved with "." parts, so bytes 192, 168,
        // 0, 1 give seven parts for JoinStrings.
        if (element.Data.Length != 4) {
          throw new OpmlException(446, "Error decoding.");
        }
        object[] octets = new object[7];
        octets[0] = element.Data[0] & 255;
        octets[1] = ".";
        octets[2] = element.Data[1] & 255;
        octets[3] = ".";
        octets[4] = element.Data[2] & 255;
        octets[5] = ".";
        octets[6] = element.Data[3] & 255;
        NameText = TextValue2.JoinStrings(octets, 53, '$');
      } else {
        NameText = PemEncodingHelper.DecodeDefaultText(element.Data);
      }
      Offset = element.Offset;
      Length = element.Length;
      return SkipEndOfContents(data, offset);
    }
  }
}
