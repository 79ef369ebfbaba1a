/*
 * Holds one attribute change: a name, a raw byte value and a modification operation, all kept in
 * one entry buffer. When a converter connection is set, the binary getter and setter translate
 * values whose names end in GUID or Sid between their stored byte layout and a text form encoded
 * through that connection, subject to further checks on the converter. The Bytes getter and setter
 * skip that translation. A text given to a constructor is also kept as the raw string until raw
 * bytes are set again.
 */
using System;
using nsoftware.core;

namespace Asn1Codec {
  /// <summary>
  /// An attribute value together with its modification operation.
  /// </summary>
  internal sealed class BinaryValue : ConnectionBase {
    /// <summary>
    /// SetModOp accepts only these three codes and rejects anything outside 0 to 2, while the
    /// constructors store the code without checking it.
    /// </summary>
    public const int OpAdd = 0;
    public const int OpDelete = 1;
    public const int OpReplace = 2;

    LdapConnection converter;  // converts GUID and SID values

    // holds the ModOp, the attribute name and the raw value
    private ExtKeyUsageEncoder.EntryBuffer entry;

    public BinaryValue() : this("", "", 0) { }

    public BinaryValue(string name) : this(name, Defaults.EmptyBytes, 0) {
    }
    
    public BinaryValue(string name, string text) : this(name, text, 0) {
    }

    /// <summary>
    /// The chained constructor runs first and clears Nonce, so this assignment afterwards is what
    /// keeps the text for GetRawString.
    /// </summary>
    public BinaryValue(string name, string text, int modOp) : this(name, PemEncodingHelper.EncodeDefault(text), modOp) 
    {
      Nonce = text;
    }

    public BinaryValue(string name, byte[] data, int modOp) : this(null, name, data, modOp) {
    }

    /// <summary>
    /// All other constructors end here; with a null connection no GUID or Sid translation happens
    /// until SetConverter is called.
    /// </summary>
    public BinaryValue(LdapConnection connection, string name, byte[] data, int modOp)
    {
      entry = new ExtKeyUsageEncoder.EntryBuffer();

      Nonce = null;
      converter = connection;
      int op = modOp;
      entry.Offset = op;
      string attributeName = name;
      entry.Name = attributeName;
      byte[] value = data;
      entry.Data = value;
    }

    public int GetModOp()
    {
      int op = entry.Offset;
      return op;
    }

    public string GetNetVersion()
    {
      string name = entry.Name;
      return name;
    }

    public byte[] GetBytesValue()
    {
      byte[] data = (byte[])entry.Data;
      return data;
    }

    public byte[] GetBinaryValue() {
      byte[] data = ToDisplayBytes(GetBytesValue());
      return data;
    }

    public string GetRawString() {
	    string text = (string)Nonce;
	    return text;
	  }

    /// <summary>
    /// Set the ModOp.
    /// </summary>
    /// <param name="modOp"></param>
    public void SetModOp(int modOp) {
      if (!((modOp >= 0) && (modOp <= 2))) throw new OpmlException(202, "Invalid ModOp value.");

      BinaryValue self = this;
      int op = modOp;
      self.entry.Offset = op;
    }

    public void SetStringValue(string name) {
      BinaryValue self = this;

      string attributeName = name;
      self.entry.Name = attributeName;
    }

    /// <summary>
    /// Sets the raw content, no conversion is performed
    /// </summary>
    /// <param name="data">Raw content</param>
    public void SetBytesValue(byte[] data) {
      BinaryValue self = this;
      byte[] value = data;

      self.entry.Data = value;
      // Once bytes replace the text given to the constructor, GetRawString returns null.
      Nonce = null;
    }

    /// <summary>
    /// Sets the value, converted to binary if required
    /// </summary>
    /// <param name="data">The value to convert</param>
    public void SetBinaryValue(byte[] data)
    {
      SetBytesValue(FromDisplayBytes(data));
    }

    public void SetBytesRange(byte[] data, int offset, int length) {
      // Only the given segment is passed on, and it then goes through the same conversion as
      // SetBinaryValue.
      SetBinaryValue(PemEncodingHelper.CopySegment(data, offset, length));
	  }

    /// <summary>
    /// Sets the connection used to convert GUID and SID values.
    /// </summary>
    /// <param name="connection"></param>
    public void SetConverter(LdapConnection connection) {
      converter = connection;
    }

    /// <summary>
    /// Converts only when there is a converter, a name that passes the check and a non-empty value;
    /// if any step throws, the last value assigned to result is returned, which is the input unless
    /// a conversion had already finished.
    /// </summary>
    private byte[] ToDisplayBytes(byte[] data)
    {
      object result = data;

      try
      {
        // can be binary adapted
        if (converter != null && !PemEncodingHelper.IsNullOrShort(entry.Name) && data != null && data.Length > 0)
        {
          if (converter.Ra() && Poly1305Mac.EndsWithText(entry.Name, "GUID", 'ũ', 'Ł'))
          {
            result = converter.EncodeString(PemEncodingHelper.GuidFromBytes(data));
          }
          else if (converter.RR() && Poly1305Mac.EndsWithText(entry.Name, "Sid", 'Č', 'Ĥ') && data.Length >= 28)
          {
            // A Sid value needs at least 28 bytes: two single bytes, six skipped bytes, then five
            // 4-byte big-endian numbers; e.g. 01 05, six skipped bytes and five words 00 00 00 15
            // give S-1-5-21-21-21-21-21.
            int offset = 0;

            // decode the sid blob
            string text = "S";
            text = text + "-" + data[offset++];
            text = text + "-" + data[offset++];
            offset += 6;
            text = text + "-" + PemEncodingHelper.ReadBigEndianUnsigned(data, offset, 4);
            offset += 4;
            text = text + "-" + PemEncodingHelper.ReadBigEndianUnsigned(data, offset, 4);
            offset += 4;
            text = text + "-" + PemEncodingHelper.ReadBigEndianUnsigned(data, offset, 4);
            offset += 4;
            text = text + "-" + PemEncodingHelper.ReadBigEndianUnsigned(data, offset, 4);
            offset += 4;
            text = text + "-" + PemEncodingHelper.ReadBigEndianUnsigned(data, offset, 4);

            result = converter.EncodeString(text);
          }
        }
      }
      catch (Exception) { }

      return result as byte[];
    }

    /// <summary>
    /// Reverses ToDisplayBytes: GUID text becomes bytes, and Sid text of at least eight
    /// dash-separated parts starting with S becomes a new 28-byte array; failures are swallowed and
    /// whichever array was assigned last is returned.
    /// </summary>
    private byte[] FromDisplayBytes(byte[] data)
    {
      Array array = data;

      try
      {
        // can be binary adapted
        if (converter != null && !PemEncodingHelper.IsNullOrShort(entry.Name) && data != null && data.Length > 0)
        {
          if (converter.Ra() && Poly1305Mac.EndsWithText(entry.Name, "GUID", '\u001E', '6'))
          {
            array = PemEncodingHelper.GuidToBytes(converter.DecodeString(data));
          }
          else if (converter.RR() && Poly1305Mac.EndsWithText(entry.Name, "Sid", 'Ú', 'ò'))
          {	// it has "S-N-A-SA-SA-SA-SA-SA" - return the structured sid as an array of bytes
            object parts = PemEncodingHelper.H(converter.DecodeString(data), "-", true, true);

            if (parts is string[] && ((string[])parts).Length >= 8 && XmlName.AreEqual(((string[])parts)[0], "S", 840, 831))
            {
              int offset = 0;
              array = new byte[7 * 4];

              for (int i = 1; i < 8; i++)
              {
                if (i == 1)
                { // the revision
                  ((byte[])array)[offset++] = (byte)(uint.Parse(((string[])parts)[i]) & 255);
                }
                else if (i == 2)
                {	// the authority
                  ((byte[])array)[offset++] = (byte)(uint.Parse(((string[])parts)[i]) & 255);

                  // Part two is written at offset 1 and again at offset 7, leaving offsets 2 to 6
                  // zero, so the five numbers start at offset 8, where ToDisplayBytes reads them.
                  offset += 5;

                  ((byte[])array)[offset++] = (byte)(uint.Parse(((string[])parts)[i]) & 255);
                }
                else
                {
                  // Parts three to seven fill offsets 8, 12, 16, 20 and 24 as 4-byte big-endian
                  // values.
                  PemEncodingHelper.WriteBigEndian(long.Parse(((string[])parts)[i]), (byte[])array, offset, 4);
                  offset += 4;
                }
              }
            }
          }
        }
      }
      catch (Exception) { }

      return array as byte[];
    }

		/// <summary>
		/// MemberwiseClone copies fields shallowly, so the clone shares the same converter object.
		/// </summary>
		public override object Clone() {
			object o = MemberwiseClone();
			return o;
		}

    public override string Describe()
    {
      string encoding;
      // A converter whose GetAlgorithm result is 3 or more makes this report UTF-8; otherwise the
      // base class decides.
      if (converter != null && converter.GetAlgorithm() >= 3) encoding = "UTF-8"; else encoding = base.Describe();

      return encoding;
    }
  }
}
