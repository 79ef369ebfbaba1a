/*
 * Two DNS classes live here. TcpMessageChannel sends a DNS message with a two-byte big-endian
 * length prefix. It also reads the reply's prefix back out of the byte chunks pushed into
 * WriteExtBytes. Each chunk after the prefix goes to DnsClient.OnDataReceived, and the socket's
 * ProcessConnection runs once the announced byte count has arrived. DnsResourceRecord holds one
 * resource record, either as raw bytes from a given offset or as a list of values. It turns a
 * chosen field into bytes by type, looking up field names in a static per-type table and caching
 * the last decoded field until SelectField picks another.
 */
namespace Asn1Codec {
  using System;

  using System.Collections;

  /// <summary>
  /// Of the sink methods, only WriteExtBytes and WriteExtValue act. The rest accept and ignore
  /// their input.
  /// </summary>
  internal sealed class TcpMessageChannel : IExtendedSink, IBaseSink {
    public TcpMessageChannel(DnsClient client, ProxySocket socket) {
      this.client = client;
      this.socket = socket;
      state.Offset = 0;
      state.Count = 0;
    }
    /// <summary>
    /// Resetting state here makes the next WriteExtBytes call begin by reading a fresh length
    /// prefix for the reply to this message.
    /// </summary>
    public void SendMessage(byte[] message) {
      state.Offset = 0;
      state.Count = 0;
      ByteBuilder frame = new ByteBuilder();
      // The length goes out high byte first. A 300-byte message (0x012C) is framed as 0x01, 0x2C,
      // then the 300 message bytes. Only the low 16 bits of the length are kept.
      frame.AppendByte((byte) ((message.Length >> 8) & 0xff));
      frame.AppendByte((byte) (message.Length & 0xff));
      frame.Append(message);
      socket.SendBytesIfAny(frame.ToArray());
    }
    public void WriteExtTag(int code, string text) {
    }
    public void WriteExtNamed(string name, int code, string text) {
    }
    public void WriteBase(string text) {
    }
    public void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags) {
    }
    /// <summary>
    /// state.Count counts how many of the two prefix bytes have been seen (0 to 2). state.Offset
    /// holds the announced length, minus the payload bytes delivered so far.
    /// </summary>
    public void WriteExtBytes(byte[] data, bool isLast) {
      int offset = 0;
      // The prefix may be split across calls. A one-byte chunk only sets the high byte, and the
      // next chunk supplies the low byte.
      while (state.Count < 2 && offset < data.Length) {
        state.Count++;
        // With Count at 1 the byte is shifted by 8 (high byte), and with Count at 2 by 0. Prefix
        // 0x01 0x2C therefore gives 256 + 44 = 300.
        state.Offset |= (0xff & data[offset] & 0xff) << (8 * (2 - state.Count));
        offset++;
      }
      // A chunk that ends exactly at the end of the prefix delivers nothing. The next chunk is
      // then passed whole, because the loop above no longer takes bytes once Count is 2.
      if (state.Count == 2 && offset < data.Length) {
        // The prefix bytes are cut off so the client only ever receives message bytes.
        if (offset > 0) {
          byte[] rest = new byte[data.Length - offset];
          Array.Copy(data, offset, rest, 0, rest.Length);
          data = rest;
        }
        client.OnDataReceived (data, socket.GetRemoteHost(), socket.GetRemotePort ());
        // Example: prefix 300, then a 302-byte chunk. The 300 payload bytes are delivered, and
        // Offset drops to 0, which ends the message.
        state.Offset -= data.Length;
        if (state.Offset <= 0) {
          // Any OpmlException thrown by ProcessConnection is swallowed here, so it never reaches
          // the caller of WriteExtBytes.
          try {
            socket.ProcessConnection(false, false);
          }
          catch (OpmlException) {
          }
        }
      }
    }
    public void WriteExtKey(int code, string text) {
    }
    /// <summary>
    /// Error codes and texts arriving through this sink go straight to the client.
    /// </summary>
    public void WriteExtValue(int code, string text) {
      client.OnErrorReported(code, text);
    }
    public void FlushExt() {
    }
    private DnsClient client;
    private ProxySocket socket;
    /// <summary>
    /// The constructor and SendMessage both zero Offset and Count before any bytes are read.
    /// </summary>
    private SafeBag.ParseState state = new SafeBag.ParseState();
  }
  /// <summary>
  /// Each field can be decoded on demand, by index or by name. Index order follows the name list
  /// for the record's type in recordSpecs.
  /// </summary>
  internal sealed class DnsResourceRecord : KeyBase {
    public const int TypeA = 1;
    public const int TypeNs = 2;
    public const int TypeMd = 3;
    public const int TypeMf = 4;
    public const int TypeCname = 5;
    public const int TypeSoa = 6;
    public const int TypeMb = 7;
    public const int TypeMg = 8;
    public const int TypeMr = 9;
    public const int TypeNull = 10;
    public const int TypeWks = 11;
    public const int TypePtr = 12;
    public const int TypeHinfo = 13;
    public const int TypeMinfo = 14;
    public const int TypeMx = 15;
    public const int TypeTxt = 16;
    public const int TypeRp = 17;
    public const int TypeAfsdb = 18;
    public const int TypeX25 = 19;
    public const int TypeIsdn = 20;
    public const int TypeRt = 21;
    public const int TypeAaaa = 28;
    public const int TypeSrv = 33;
    public const int TypeNaptr = 35;
    public const int TypeCert = 37;
    public const int TypeA6 = 38;
    public const int TypeDname = 39;
    public const int TypeLocal100 = 100;
    public const int TypeAxfr = 0xfc;
    /// <summary>
    /// Also used as the 256 multiplier when ParseName builds a compression pointer offset.
    /// </summary>
    public const int TypeSlotCount = 256;

    /// <summary>
    /// Indexed by type code. Each entry gives the type's label and its field names in decoding
    /// order. A null entry means the type has no known fields.
    /// </summary>
    private static NamedList[] recordSpecs = new NamedList [TypeSlotCount];

    /// <summary>
    /// Types with constants but no entry here, such as TypeLocal100 and TypeAxfr, stay null. They
    /// report zero fields and an empty name.
    /// </summary>
    static DnsResourceRecord() {
      for (int i = 0; i < TypeSlotCount; i++) {
        recordSpecs[i] = null;
      }
      recordSpecs[1] = new NamedList ("A", new string[] {
          "ADDRESS"
      });
      recordSpecs[2] = new NamedList ("NS", new string[] {
          "DNAME"
      });
      recordSpecs[3] = new NamedList ("MD", new string[] {
          "MADNAME"
      });
      recordSpecs[4] = new NamedList ("MF", new string[] {
          "MADNAME"
      });
      recordSpecs[5] = new NamedList("CNAME", new string[] {
          "CNAME"
      });
      recordSpecs[6] = new NamedList("SOA", new string[] {
          "MNAME", "RNAME", "SERIAL", "REFRESH",
          "RETRY", "EXPIRE", "MINIMUM"
      });
      recordSpecs[7] = new NamedList("MB", new string[] {
          "MADNAME"
      });
      recordSpecs[8] = new NamedList("MG", new string[] {
          "MGMNAME"
      });
      recordSpecs[9] = new NamedList("MR", new string[] {
          "NEWNAME"
      });
      recordSpecs[10] = new NamedList("NULL", new string[] {
      });
      recordSpecs[11] = new NamedList("WKS", new string[] {
          "ADDRESS", "PROTOCOL", "SERVICEMAP"
      });
      recordSpecs[12] = new NamedList("PTR", new string[] {
          "PTRDNAME"
      });
      recordSpecs[13] = new NamedList("HINFO", new string[] {
          "CPU", "OS"
      });
      recordSpecs[14] = new NamedList("MINFO", new string[] {
          "RMAILBX", "EMAILBX"
      });
      recordSpecs[15] = new NamedList("MX", new string[] {
          "PREFERENCE",  "EXCHANGE"
      });
      recordSpecs[16] = new NamedList("TXT", new string[] {
          "TXT"
      });
      recordSpecs[17] = new NamedList("RP", new string[] {
          "MBOXDNAME", "TXTDNAME"
      });
      recordSpecs[18] = new NamedList("AFSDB", new string[] {
          "SUBTYPE", "HOSTNAME"
      });
      recordSpecs[19] = new NamedList("X25", new string[] {
          "PSDNADDRESS"
      });
      recordSpecs[20] = new NamedList("ISDN", new string[] {
          "ISDNADDRESS"
      });
      recordSpecs[21] = new NamedList("RT", new string[] {
          "PREFERENCE", "INTERMEDIATE"
      });
      recordSpecs[28] = new NamedList("AAAA", new string[] {
          "ADDRESS"
      });
      recordSpecs[33] = new NamedList("SRV", new string[] {
          "PRIORITY", "WEIGHT", "PORT", "TARGET"
      });
     recordSpecs[35] = new NamedList("NAPTR", new string[] {
         "ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT"
     });
     recordSpecs[37] = new NamedList("CERT", new string[] {
         "TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE"
     });
     recordSpecs[38] = new NamedList("A6", new string[] {
         "PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME"
     });
     recordSpecs[39] = new NamedList("DNAME", new string[] {
         "DNAME"
     });}
    /// <summary>
    /// fieldState is reused for three things. Code is the selected field index, with -1 for none.
    /// BitCount is the record's position, and Length is the length of the record data.
    /// </summary>
    public DnsResourceRecord() {
      fieldState = new BlockEncoder.SymbolEntry();
      fieldState.Code = -1;
      F = null;
      offset = 0;
      text = "";
      fieldState.BitCount = 0;
      recordType = 0;
      fieldState.Length = 0;
      K = new ArrayList();
      gfq = new ByteBuilder();
    }

    /// <summary>
    /// The record data starts at dataOffset inside data. Decoding walks forward from there, and WKS
    /// and CERT use length to find where the record data ends.
    /// </summary>
    public DnsResourceRecord(byte[] data, int dataOffset, int length, string recordText, int position, int
    type) {
      fieldState = new BlockEncoder.SymbolEntry();
      fieldState.Code = -1;
      F = null;
      offset = 0;
      text = "";
      fieldState.BitCount = 0;
      recordType = 0;
      fieldState.Length = 0;
      K = new ArrayList();
      gfq = new ByteBuilder();
      F = data;
      offset = dataOffset;
      text = recordText;
      fieldState.BitCount = position;
      recordType = type;
      fieldState.Length = length;
    }
    /// <summary>
    /// Once values holds any entries, DecodeField reads from the list and never touches a byte
    /// array.
    /// </summary>
    public DnsResourceRecord(ArrayList values, int length, string recordText, int position, int type) {
      fieldState = new BlockEncoder.SymbolEntry();
      fieldState.Code = -1;
      F = null;
      offset = 0;
      text = "";
      fieldState.BitCount = 0;
      recordType = 0;
      fieldState.Length = 0;
      K = new ArrayList();
      gfq = new ByteBuilder();
      K = values;
      text = recordText;
      fieldState.BitCount = position;
      recordType = type;
      fieldState.Length = length;
    }
    public byte[] GetRawData() {
      return F;
    }
    public string GetText2() {
      return text;
    }
    /// <summary>
    /// Guards every lookup into recordSpecs against out-of-range type codes and unfilled slots.
    /// </summary>
    private bool HasSpec() {
      return recordType > 0 && recordType < TypeSlotCount && recordSpecs[recordType] != null;
    }
    public int GetFieldCount() {
      return HasSpec() ? recordSpecs[recordType].Count : 0;
    }
    public int GetFieldIndex() {
      return fieldState.Code;
    }
    /// <summary>
    /// Valid indexes run from 0 to GetFieldCount() - 1. A type with no spec therefore rejects every
    /// index.
    /// </summary>
    public void SelectField(int index) {
      if (index < 0 || index >= GetFieldCount()) {
        throw new OpmlException(221, "Field index out of range.");
      }

      // The cached field bytes are cleared only when the index really changes. Re-selecting the
      // same field keeps the cached value.
      if (fieldState.Code != index) {
        fieldState.Code = index; gfq.Reset();
      }
    }
    public string GetFieldName() {
      return HasSpec() ? recordSpecs[recordType].Items [fieldState.Code] : "";
    }
    public int GetPosition() {
      return fieldState.BitCount;
    }
    public int GetRecordType() {
      return recordType;
    }
    public string GetTypeName() {
      return HasSpec() ? recordSpecs[recordType].Label : "";
    }
    public byte[] GetCurrentFieldBytes() {
      return DecodeField(fieldState.Code);
    }
    /// <summary>
    /// Names are compared ordinally. The match is selected before decoding, so the cache belongs to
    /// that field. No match throws code 221.
    /// </summary>
    public byte[] GetFieldBytes(string name) {
      string[] names = recordSpecs[recordType].Items;
      for (int i = 0; i < names.Length; i++) {
        if (BufferHelper.EqualsOrdinal(name, names[i])) {
          SelectField(i);
          return DecodeField(i);
        }
      }

      throw new OpmlException(221, "No such field exists for this record type.");
    }
    /// <summary>
    /// Types 11 and 33 build a fresh array on each call and leave gfq untouched. Every other type
    /// stores the element's ToString text in gfq and reuses it while gfq is non-empty.
    /// </summary>
    public byte[] BuildFieldFromList(int index) {
      if (gfq.GetLength() == 0) {
        ByteBuilder result = new ByteBuilder();
        switch (recordType) {
          case 11:
            if (index == 0) {
              result.AppendText((string)(K[index]));
            }
            else {
              // The unbox cast needs the list element to be a boxed byte. For type 33 the other
              // indexes need boxed ints.
              result.AppendByte((byte)(K[index]));
            }
            return result.ToArray();
          case 33:
            if (index == 0) {
              result.AppendText((string)(K[index]));
            }
            else {
              result.AppendInt((int)(K[index]));
            }
            return result.ToArray();
          default:
            gfq.AppendText((K[index]).ToString());
            break;
        }
      }
      return gfq.ToArray();
    }
    /// <summary>
    /// Fields vary in length, so a later field can only be found by decoding the ones before it.
    /// Each case decodes in order, resets gfq before the next field, and stops at the requested
    /// index. gfq then holds the answer.
    /// </summary>
    public byte[] DecodeField(int index) {
      if (K.Count > 0) {
        return this.BuildFieldFromList(index);
      }
      else if (gfq.GetLength() == 0) {
        int pos = offset;
        switch (recordType) {
          // Four bytes become dotted decimal, with byte 46 between them. Bytes C0 A8 00 01 give
          // 192.168.0.1.
          case TypeA:
            gfq.Append(BufferHelper.Ux("" + (this.F[pos++] & 0xff))).AppendByte((byte)46);
            gfq.Append(BufferHelper.Ux("" + (this.F[pos++] & 0xff))).AppendByte((byte)46);
            gfq.Append(BufferHelper.Ux("" + (this.F[pos++] & 0xff))).AppendByte((byte)46);
            gfq.Append(BufferHelper.Ux("" + (this.F[pos++] & 0xff)));
            break;
          case TypeNs:
          case TypeMd:
          case TypeMf:
          case TypeCname:
          case TypeMb:
          case TypeMg:
          case TypeMr:
          case TypePtr:
          case TypeX25:
          case TypeIsdn:
          case TypeDname:
            pos = ReadName(this.F, pos, gfq);
            break;
          // Walks the 16 address bytes as eight two-byte words. Non-zero words are written in hex
          // with colons between them. Runs of zero words fold into the doubleColon form.
          case TypeAaaa:
            byte[] colon = BufferHelper.Ux(":");
            byte[] doubleColon = BufferHelper.Ux("::");
            int end = pos + 16;
            while (pos < end) {
              // When the output holds exactly two bytes by the last four address bytes, the
              // doubleColon from leading zero words, those four bytes are written as dotted
              // decimal. The following pos += 2 then ends the loop.
              if (pos == end - 4 && gfq.GetLength() == 2) {
                gfq.Append(BufferHelper.Ux("" + (this.F[pos++] & 0xFF))).AppendByte((byte)46);
                gfq.Append(BufferHelper.Ux("" + (this.F[pos++] & 0xFF))).AppendByte((byte)46);
                gfq.Append(BufferHelper.Ux("" + (this.F[pos++] & 0xFF))).AppendByte((byte)46);
                gfq.Append(BufferHelper.Ux("" + (this.F[pos++] & 0xFF)));
              }
              else {
                // A zero word adds doubleColon if nothing is written yet. If the output already
                // ends with a single colon, one more colon turns it into doubleColon. If the
                // output already ends with doubleColon, nothing is added, so a run of zero words
                // collapses.
                if (BufferHelper.a(this.F, pos, 2) == 0) {
                  if (gfq.GetLength() == 0) {
                    gfq.Append(doubleColon);
                  }
                  else if (gfq.FindLast(doubleColon) != gfq.GetLength() - 2) {
                    if (gfq.FindLast(colon) == gfq.GetLength() - 1) {
                      gfq.Append(colon);
                    }
                    else {
                      gfq.Append(doubleColon);
                    }
                  }
                }
                else {
                  int word = BufferHelper.a(this.F, pos, 2);
                  string hex = BufferHelper.Uq(word);
                  gfq.AppendText(hex);
                  // No colon follows the last word, which starts at end - 2.
                  if (pos < end - 2) {
                    gfq.Append(colon);
                  }
                }
              }
              pos += 2;
            }
            break;
          // MNAME and RNAME are domain names, and ReadName clears gfq itself. The five following
          // four-byte numbers each need an explicit Reset.
          case TypeSoa:
            pos = ReadName(this.F, pos, gfq);
            if (index == 0) {
              break;
            }

            pos = ReadName(this.F, pos, gfq);    // rname

            if (index == 1) {
              break;
            }

            gfq.Reset();    // serial no.

            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 4)));
            pos += 4;
            if (index == 2) {
              break;
            }

            gfq.Reset();    // refresh

            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 4)));
            pos += 4;
            if (index == 3) {
              break;
            }

            gfq.Reset();    // retry

            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 4)));
            pos += 4;
            if (index == 4) {
              break;
            }

            gfq.Reset();    // expire

            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 4)));
            pos += 4;
            if (index == 5) {
              break;
            }
            gfq.Reset();    // minimum
            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 4)));
            pos += 4;
            break;

          // The byte at pos gives the text length, and the text follows it. HINFO and NAPTR read
          // their character strings the same way.
          case TypeTxt:
            gfq.Reset();    // txt

            gfq.Append(BufferHelper.F(this.F, pos + 1, this.F [pos] & 0xff));
            pos += (this.F [pos] + 1);
            break;
          case TypeHinfo:
            gfq.Reset();    // cpu

            gfq.Append(BufferHelper.F(this.F, pos + 1, this.F[pos] & 0xff));
            pos += ((this.F [pos] & 0xff) + 1);
            if (index == 0) {
              break;
            }
            gfq.Reset();
            gfq.Append(BufferHelper.F(this.F, pos + 1, this.F [pos] & 0xff));
            pos += ((this.F [pos] & 0xff) + 1);
            break;
          case TypeMinfo:
          case TypeRp:
            pos = ReadName(this.F, pos, gfq);
            if (index == 0) {
              break;
            }
            pos = ReadName(this.F, pos, gfq);
            break;
          case TypeMx:
          case TypeAfsdb:
          case TypeRt:
            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 2)));
            pos += 2;
            if (index == 0) {
              break;
            }
            pos = ReadName(this.F, pos, gfq);
            break;
          // WKS holds a four-byte address, then a protocol byte, then a port bitmap that runs to
          // the end of the record data at offset + fieldState.Length.
          case TypeWks:
            gfq.Append(BufferHelper.Ux("" + (this.F [pos++] & 0xff))).AppendByte((byte)46);
            gfq.Append(BufferHelper.Ux("" + (this.F [pos++] & 0xff))).AppendByte((byte)46);
            gfq.Append(BufferHelper.Ux("" + (this.F [pos++] & 0xff))).AppendByte((byte)46);
            gfq.Append(BufferHelper.Ux("" + (this.F [pos++] & 0xff)));
            if (index == 0) {
              break;
            }
            gfq.Reset();
            gfq.Append(BufferHelper.Ux("" + (this.F [pos++] & 0xff)));
            if (index == 1) {
              break;
            }
            gfq.Reset();
            // Bits are read from the high bit down, and port counts every bit across all bitmap
            // bytes. A bitmap of 00 20 sets bit 2 of the second byte, giving port 10. Ports are
            // separated by byte 32.
            byte mask = 0x80;
            for (int port = 0; pos < offset + fieldState.Length; pos++) {
              for (int bit = 0; bit < 8; bit++, port++) {
                if ((this.F [pos] & (mask >> bit)) != 0) {
                  if (gfq.GetLength() > 0) {
                    gfq.AppendByte((byte)32);
                  }
                  gfq.Append(BufferHelper.Ux("" + port));
                }
              }
            }
            break;

          case TypeSrv:
            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 2)));
            pos += 2;
            if (index == 0) {
              break;
            }
            gfq.Reset();
            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 2)));
            pos += 2;
            if (index == 1) {
              break;
            }
                        
            gfq.Reset();

            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 2)));
            pos += 2;
            if (index == 2) {
              break;
            }

            pos = ReadName(this.F, pos, gfq);
            break;

          case TypeNaptr:
            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 2)));
            pos += 2;
            if (index == 0) {
              break;
            }

            gfq.Reset();

            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 2)));
            pos += 2;
            if (index == 1) {
              break;
            }

            gfq.Reset();
            gfq.Append(BufferHelper.F(this.F, pos + 1, this.F [pos] & 0xff));
            pos += ((this.F [pos] & 0xff) + 1);

            if (index == 2) {
              break;
            }

            gfq.Reset();
            gfq.Append(BufferHelper.F(this.F, pos + 1, this.F [pos] & 0xff));
            pos += ((this.F [pos] & 0xff) + 1);

            if (index == 3) {
              break;
            }

            gfq.Reset();
            gfq.Append(BufferHelper.F(this.F, pos + 1, this.F [pos] & 0xff));
            pos += ((this.F [pos] & 0xff) + 1);

            if (index == 4) {
              break;
            }

            pos = ReadName(this.F, pos, gfq);

            break;

          // CERT holds two two-byte numbers and a one-byte algorithm, then the certificate bytes.
          case TypeCert:
            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 2)));  // Type

            pos += 2;
            if (index == 0) {
              break;
            }
            gfq.Reset();
            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 2)));  // KeyTag

            pos += 2;
            if (index == 1) {
              break;
            }
            gfq.Reset();
            gfq.Append(BufferHelper.Ux("" + BufferHelper.a(this.F, pos, 1)));  // Algorithm

            pos ++;
            if (index == 2) {
              break;
            }
            gfq.Reset();
            // After the five header bytes, pos is offset + 5. The bound pos + Length - 5 is
            // therefore the end of the record data.
            gfq.AppendSegment(this.F, pos, pos + fieldState.Length - 5);  // Certificate binary content

            break;

          // The suffix takes (128 - prefixLength + 7) / 8 bytes. A prefix of 64 gives 8 bytes, 0
          // gives 16, and 128 gives none.
          case TypeA6:
            int prefixLength = BufferHelper.a(this.F, pos, 1);
            gfq.Reset();
            gfq.Append(BufferHelper.Ux("" + prefixLength));  // PREFIX_LEN

            if (index == 0) {
              break;
            }

            pos ++;
            gfq.Reset();
            gfq.Append(BufferHelper.Ux("" + BufferHelper.GF(this.F, pos, (128 - prefixLength + 7) / 8)));  // ADDRESS_SUFFIX

            if (index == 1) {
              break;
            }

            pos += (128 - prefixLength + 7) / 8;
            pos = ReadName(this.F, pos, gfq);  // PREFIX_NAME

            break;
          // Type codes with no case here throw code 223, even if recordSpecs names them.
          default:
            throw new OpmlException(223, "Unknown record " +
            "type (can't parse fields).");
        }

        return gfq.ToArray();
      }
      else {
        return gfq.ToArray();
      }
    }
    /// <summary>
    /// Only the CERT certificate field (index 3) passes through BufferHelper.x with 8 before
    /// BufferHelper.Us. Every other field goes to BufferHelper.Us directly.
    /// </summary>
    public string GetFieldText() {
      byte[] value = DecodeField(fieldState.Code);
      if (recordType == TypeCert && fieldState.Code == 3) {
        return BufferHelper.Us(BufferHelper.x(8, value));
      }
      return BufferHelper.Us(value);
    }
    private static void ThrowInvalidFieldIndex() {
      throw new OpmlException(221, "Invalid field index " +
      "for record type.");
    }
    /// <summary>
    /// Clears the output, then reads a whole name, following labels and compression pointers.
    /// Returns the position just past the name in the record.
    /// </summary>
    private static int ReadName(byte[] data, int pos, ByteBuilder output) {
      output.Reset();
      return ParseName(data, pos, output, true);
    }
    private static int ReadNameWith(byte[] data, int pos, ByteBuilder output, bool recurse) {
      output.Reset();
      return ParseName(data, pos, output, recurse);
    }
    /// <summary>
    /// Same as ReadName but without clearing, so the name is added after whatever output already
    /// holds, joined by a dot.
    /// </summary>
    private static int AppendName(byte[] data, int pos, ByteBuilder output) {
      return ParseName(data, pos, output, true);
    }
    private static int ParseName(byte[] data, int pos, ByteBuilder output, bool recurse) {
      return ParseName(data, pos, output, recurse, data.Length);
    }
    /// <summary>
    /// pointerLimit starts at data.Length. After each pointer jump it becomes that pointer's
    /// offset, so every later jump must land strictly earlier.
    /// </summary>
    private static int ParseName(byte[] data, int pos, ByteBuilder output, bool recurse, int pointerLimit) {
      // An out-of-range position ends the name and returns data.Length, which callers then use as
      // the next read position.
      if (pos >= data.Length || pos < 0) {
        return data.Length;
      }

      if (data[pos] == 0) {
        return pos + 1;
      }

      // Any of the top two bits being set marks a two-byte compression pointer. Its low 14 bits
      // are an offset into data.
      if ((data[pos] & 0xc0) != 0) {
        if (pos + 1 >= data.Length) {
          return data.Length;
        }
        // Bytes C0 0C give 256 * 0 + 12 = 12. A pointer that fails the test below is skipped, and
        // the name simply stops there.
        int pointer = TypeSlotCount * (data[pos] & 0x3f) +
        data[pos + 1];
        // compression pointers refer to earlier data, each one further back than the last
        if (pointer < pos && pointer < pointerLimit) {
          ParseName(data, pointer, output, recurse, pointer);
        }
        // After a pointer, the name ends in the record, so reading resumes two bytes on, wherever
        // the pointer led.
        return pos + 2;
      }

      if (data[pos] == 0) {
        return pos + 1;
      }

      // A dot goes before each label except the first in the output. The label bytes follow.
      if (output.GetLength() > 0) {
        output.AppendByte((byte)'.');
      }

      // The length byte is below 64 here, and the label bytes follow it. Bytes 03 a b c 02 d e 00
      // produce abc.de and return the position after the 00.
      output.AppendSegment(data, pos + 1, (pos + 1) + data[pos]);
      // When recurse is false, only one label is read, and the position just after it is returned.
      if (!recurse) {
        return pos + 1 + data[pos];
      }
      return ParseName(data, pos + 1 + data[pos], output, recurse, pointerLimit);
    }
    /// <summary>
    /// F is the byte array DecodeField reads from, starting at offset.
    /// </summary>
    private byte[] F;
    /// <summary>
    /// When K is non-empty, it supplies field values in place of F.
    /// </summary>
    private ArrayList K;
    /// <summary>
    /// Holds the bytes of the last decoded field. SelectField and the per-field steps in
    /// DecodeField reset it.
    /// </summary>
    private ByteBuilder gfq;
    private int offset;
    private string text;
    private int recordType;
    private BlockEncoder.SymbolEntry fieldState;
    /// <summary>
    /// MemberwiseClone makes a shallow copy. The clone shares F, K and the gfq cache with the
    /// original, so resetting the cache through one affects the other.
    /// </summary>
    public override object Clone() {
      return this.MemberwiseClone();
    }
  }
}
