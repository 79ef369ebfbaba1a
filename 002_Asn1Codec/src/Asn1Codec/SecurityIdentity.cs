/*
 * Holds one attribute change as a modification code, a type name, a raw byte value, an optional
 * text form and an optional owning LdapConnection, all in one ListEntry struct. When the owner
 * enables friendly GUID or SID handling and the type name passes the GUID or Sid suffix check,
 * ContributorUri turns the stored bytes into text through FormatFriendly. In the same case
 * SetBytes turns such text back into bytes through ParseFriendly before storing them. Conversion
 * failures are swallowed, and the value passes through unchanged.
 */
using System;

namespace Asn1Codec
{
    internal sealed class SecurityIdentity : KeyBase
    {
        /// <summary>
        /// Codes kept in state.Index; SetModOp accepts only 0 to 2, but the constructors store
        /// modOp unchecked.
        /// </summary>
        public const int ModOpSet = 0;
        public const int ModOpAdd = 1;
        public const int ModOpRemove = 2;
        private ListEntry state;

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ListEntry { internal int Index; internal string Key; internal byte[] Payload; internal string Title; internal LdapConnection Owner; }

        public SecurityIdentity() : this("", "", 0)
        {
        }

        public SecurityIdentity(string type) : this(type, Defaults.Empty, 0)
        {
        }

        public SecurityIdentity(string type, string value) : this(type, value, 0)
        {
        }

        /// <summary>
        /// Runs after the chained constructor has set Title to null, so string-based construction
        /// keeps the text while byte[] construction leaves it null.
        /// </summary>
        public SecurityIdentity(string type, string value, int modOp) : this(type, BufferHelper.GetBytes(value), modOp)
        {
            state.Title = value;
        }

        public SecurityIdentity(string type, byte[] value, int modOp) : this((LdapConnection)null, type, value, modOp)
        {
        }

        public SecurityIdentity(LdapConnection owner, string type, byte[] value, int modOp)
        {
            state.Title = null;
            state.Owner = owner;
            state.Index = modOp;
            state.Key = type;
            state.Payload = value;
        }

        public int GetModOp()
        {
            return state.Index;
        }

        public string GetSid()
        {
            return state.Key;
        }

        public byte[] GetRawSid()
        {
            return state.Payload;
        }

        public byte[] ContributorUri()
        {
            return FormatFriendly(GetRawSid());
        }

        public string GetAccountName()
        {
            return state.Title;
        }

        public void SetModOp(int value)
        {
            if (value < 0 || value > 2)
            {
                throw new OpmlException(202, "Invalid ModOp value.");
            }
            state.Index = value;
        }

        public void SetSid(string value)
        {
            state.Key = value;
        }

        /// <summary>
        /// Replacing the bytes clears Title, so GetAccountName cannot return text that belongs to
        /// an older value.
        /// </summary>
        public void SetRawBytes(byte[] value)
        {
            state.Payload = value;
            state.Title = null;
        }

        /// <summary>
        /// The input here may be friendly text, so it is converted before it reaches SetRawBytes;
        /// SetSlice copies the range first and then takes the same path.
        /// </summary>
        public void SetBytes(byte[] value)
        {
            SetRawBytes(ParseFriendly(value));
        }

        public void SetSlice(byte[] value, int offset, int length)
        {
            SetBytes(BufferHelper.CopyRange(value, offset, length));
        }

        public void SetSource(LdapConnection owner)
        {
            state.Owner = owner;
        }

        /// <summary>
        /// Needs an owner, a non-empty type name and a non-empty value; otherwise the bytes come
        /// back as given.
        /// </summary>
        private byte[] FormatFriendly(byte[] value)
        {
            byte[] result = value;
            try
            {
                if (state.Owner != null && !BufferHelper.IsNullOrEmpty(state.Key) && value != null && value.Length > 0)
                {
                    if (state.Owner.GetFriendlyGuid() && AuthenticatedAesStream.CheckSuffix<string, string>(state.Key, "GUID", 28, 35))
                    {
                        result = state.Owner.EncodeText(BufferHelper.FormatGuid(value));
                    }
                    else if (state.Owner.GetFriendlySid() && AuthenticatedAesStream.CheckSuffix<string, string>(state.Key, "Sid", 127, 64) && value.Length >= 28)
                    {
                        // Builds S-b0-b7-u8-u12-u16-u20-u24 from byte 0, byte 7 and five uint32
                        // values at offsets 8, 12, 16, 20 and 24. The last read ends at byte 28,
                        // which is why values shorter than 28 bytes are left unformatted.
                        int offset = 0;
                        string sid = "S";
                        sid = MessageFormatter2.Concat<object, object, object>(sid, "-", value[offset++], 'Ø', 'Ñ');
                        sid = MessageFormatter2.Concat<object, object, object>(sid, "-", value[7], 'Ɵ', 'Ɩ');
                        // Only the last authority byte is kept and shown as its own field;
                        // the sub-authority count byte is not shown.
                        offset += 7;
                        sid = MessageFormatter2.Concat<object, object, object>(sid, "-", BufferHelper.ReadUInt32(value, offset, 4), 'ϒ', 'ϛ') as string;
                        offset += 4;
                        sid = MessageFormatter2.Concat<object, object, object>(sid, "-", BufferHelper.ReadUInt32(value, offset, 4), 'ŏ', 'ņ');
                        offset += 4;
                        sid = MessageFormatter2.Concat<object, object, object>(sid, "-", BufferHelper.ReadUInt32(value, offset, 4), 'ġ', 'Ĩ');
                        offset += 4;
                        sid = MessageFormatter2.Concat<object, object, object>(sid, "-", BufferHelper.ReadUInt32(value, offset, 4), '*', '#');
                        offset += 4;
                        sid = string.Concat(sid, "-", BufferHelper.ReadUInt32(value, offset, 4));
                        result = state.Owner.EncodeText(sid);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any exception during formatting is ignored, and the unformatted bytes are returned.
            return result;
        }

        private byte[] ParseFriendly(byte[] value)
        {
            byte[] result = value;
            try
            {
                if (state.Owner != null && !BufferHelper.IsNullOrEmpty(state.Key) && value != null && value.Length > 0)
                {
                    if (state.Owner.GetFriendlyGuid() && AuthenticatedAesStream.CheckSuffix<string, string>(state.Key, "GUID", 655, 688))
                    {
                        result = BufferHelper.ParseGuid(state.Owner.DecodeText(value));
                    }
                    else if (state.Owner.GetFriendlySid() && AuthenticatedAesStream.CheckSuffix<string, string>(state.Key, "Sid", 492, 467))
                    {
                        object parts = BufferHelper.Split(state.Owner.DecodeText(value), "-", true, true);
                        string[] fields = parts as string[];
                        // The text must split into at least eight fields with S first; fields
                        // beyond the eighth are ignored.
                        if (fields != null && fields.Length >= 8 && MelmeTro.unauth_rst.StringsEqual<string, string>(fields[0], "S", 877, 784))
                        {
                            int offset = 0;
                            // The rebuilt SID is always 28 bytes. Bytes 0 and 7 keep only the low
                            // eight bits of their fields, so 300 is stored as 44; byte 1 becomes
                            // (28-8)/4 = 5 and bytes 2 to 6 stay zero. A format-then-parse round
                            // trip therefore restores bytes 0, 7 and 8 to 27, but not the original
                            // bytes 1 to 6.
                            byte[] sid = new byte[28];
                            for (int index = 1; index < 8; index++)
                            {
                                if (index == 1)
                                {
                                    sid[offset++] = (byte)(IntParser.ParseInt<string>(fields[index], 'υ', 1018) & 255);
                                }
                                else if (index == 2)
                                {
                                    sid[offset++] = (byte)((sid.Length - 8) / 4);
                                    // Byte 1 holds the sub-authority count and field 2 fills byte 7, skipping five zero bytes in
                                    // between, so the uint32 parts start at offset 8 and fill the
                                    // 28-byte buffer.
                                    offset += 5;
                                    sid[offset++] = (byte)(IntParser.ParseInt<string>(fields[index], 'ć', 312) & 255);
                                }
                                else
                                {
                                    BufferHelper.WriteUInt32(EvdeFen.Functions.TOSTRING.ParseLong<string>(fields[index], 398, 'Ƌ'), sid, offset, 4);
                                    offset += 4;
                                }
                            }
                            // result changes only after the whole SID is built, so a failure
                            // part-way keeps the original bytes.
                            result = sid;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        public override object Clone()
        {
            // The ListEntry struct is copied field by field, but Payload is an array, so the clone
            // and the original share one byte array until a setter assigns a new one.
            return MemberwiseClone();
        }

        public override string GetText()
        {
            // When the owner's UpdateDeadline() returns 3 or more the text is "UTF-8"; with no
            // owner, or with a lower value, the base value is used.
            if (state.Owner != null && state.Owner.UpdateDeadline() >= 3)
            {
                return "UTF-8";
            }
            return base.GetText();
        }
    }
}
