/*
 * A growable byte buffer: its backing array can be longer than its content, and Length reads the
 * content size from state.A. Set, Append, Remove and ReplaceAll move that count, and it bounds the
 * instance searches, ToArray and GetString. Writes go through EnsureCapacity, which replaces the
 * array with one a quarter larger than needed when room runs short. Text goes in and out through
 * the encoding name set by SetEncoding, except ReadCompleteString, which decodes UTF-8 and keeps a
 * trailing partial character for the next call. Static helpers search, compare and slice plain
 * arrays, and many short-named members forward to the main methods.
 */
namespace kwo170n {
    using System;
    using System.IO;
    using System.Text;

    internal class GrowableByteBuffer
    {
        // Fields
        public static byte[] Empty = new byte[0];
        private static byte leadMask = 0xc0;
        /// <summary>
        /// UTF-8 lead-byte patterns for sequences of 2 to 6 bytes. ReadCompleteString tries them
        /// from the last entry down, so a byte matches its longest pattern first: 0xE2 fails 0xfc,
        /// 0xf8 and 0xf0 and matches 0xe0 at position 1, which marks a 3-byte sequence.
        /// </summary>
        private static byte[] leadByteMasks = new byte[] { 0xc0, 0xe0, 240, 0xf8, 0xfc };
        private byte[] buffer;
        /// <summary>
        /// Length returns state.A; state.l holds the array size Clear restores, or -1 to keep the
        /// current array.
        /// </summary>
        private gp.f state;
        private string encoding;
        private bool trace;

        // Methods
        public GrowableByteBuffer()
        {
            this.buffer = new byte[0x100];
            // -1 makes Clear keep whatever array the buffer has grown to.
            this.state.l = -1;
            this.encoding = "utf-8";
        }

        public GrowableByteBuffer(int capacity)
        {
            this.buffer = new byte[capacity];
            // The capacity is recorded so Clear can shrink back: a buffer built with 64 that grew
            // to 200 gets a fresh 64-byte array.
            this.state.l = capacity;
            this.encoding = "utf-8";
        }

        public GrowableByteBuffer(string s) : this(StringTools.ur(s))
        {
        }

        public GrowableByteBuffer(byte[] buf) : this(buf, 0, buf.Length)
        {
        }

        public GrowableByteBuffer(byte[] buf, int index, int length)
        {
            // The buffer starts at 256 bytes; Set replaces the array when length is 256 or more.
            this.buffer = new byte[0x100];
            this.state.l = -1;
            this.encoding = "utf-8";
            this.Set(buf, index, length);
        }

        public void SetTrace(bool enabled)
        {
            this.trace = enabled;
        }

        public GrowableByteBuffer SetEncoding(string name)
        {
            this.encoding = name;
            return this;
        }

        public void Clear()
        {
            this.state.A = 0;
            // The array is swapped only when a capacity was given and the size differs; otherwise
            // the old bytes stay, beyond Length.
            if ((this.state.l != -1) && (this.buffer.Length != this.state.l))
            {
                this.buffer = new byte[this.state.l];
            }
        }

        public GrowableByteBuffer Set(byte[] data, int offset, int length)
        {
            // Strictly larger arrays are reused from index 0. Otherwise the buffer becomes a Slice
            // of exactly length bytes, so the next Append has to grow it.
            if (this.buffer.Length > length)
            {
                E.T(data, offset, this.buffer, 0, length);
            }
            else
            {
                this.buffer = GrowableByteBuffer.Slice(data, offset, length);
            }
            this.state.A = length;
            return this;
        }

        public GrowableByteBuffer Set(byte[] data, int length)
        {
            return this.Set(data, 0, length);
        }

        public GrowableByteBuffer Set(byte[] data)
        {
            return this.Set(data, data.Length);
        }

        public GrowableByteBuffer Set(string text)
        {
            return this.Set(StringTools.RZ(text, this.encoding));
        }

        public GrowableByteBuffer SetOrAppend(byte[] data)
        {
            // An empty buffer takes the data through Set, which can adopt a large array in a
            // single step.
            return (this.state.A == 0) ? this.Set(data) : this.Append(data);
        }

        public GrowableByteBuffer SetOrAppend(byte[] data, int start, int end)
        {
            // Set takes a length while Append takes an end index, so only the Set branch
            // subtracts.
            return (this.state.A == 0) ? this.Set(data, start, end - start) : this.Append(data, start, end);
        }

        public GrowableByteBuffer Append(GrowableByteBuffer other)
        {
            this.Append(other.ToArray());
            return this;
        }

        public GrowableByteBuffer Append(string text)
        {
            return this.Append(StringTools.RZ(text, this.encoding));
        }

        public GrowableByteBuffer Append(byte[] data)
        {
            return this.Append(data, 0, data.Length);
        }

        public GrowableByteBuffer Append(byte[] data, int start, int end)
        {
            int length;
            // Null data leaves the content unchanged and still returns the buffer for chaining.
            if (data != null)
            {
                length = end - start;
                // Room is reserved before the write at offset Length, and the count moves past the
                // new bytes only afterwards.
                this.EnsureCapacity(length);
                E.T(data, start, this.buffer, this.state.A, length);
                this.state.A += length;
            }
            return this;
        }

        public GrowableByteBuffer Append(byte nextByte)
        {
            this.EnsureCapacity(1);
            // The post-increment writes at the old Length and then advances it.
            this.buffer[this.state.A++] = nextByte;
            return this;
        }

        public GrowableByteBuffer Remove(int start, int end)
        {
            // Negative, empty or too long ranges are ignored. Example: with Length 10, Remove(2,
            // 5) passes the 5 bytes from index 5 to index 2, and Length becomes 7.
            if (((0 <= start) && (start < end)) && (end <= this.state.A))
            {
                E.T(this.buffer, end, this.buffer, start, this.state.A - end);
                this.state.A -= end - start;
            }
            return this;
        }

        public GrowableByteBuffer RemoveFrom(int start)
        {
            return this.Remove(start, this.state.A);
        }

        public GrowableByteBuffer ReplaceAll(byte[] oldBytes, byte[] newBytes, int start)
        {
            // A start outside the content replaces nothing.
            if ((start >= 0) && (start < this.state.A))
            {
                while (true)
                {
                    int index = this.IndexOf(oldBytes, start);
                    if (index == -1)
                    {
                        break;
                    }
                    int oldEnd = index + oldBytes.Length;
                    int newEnd = index + newBytes.Length;
                    int delta = newEnd - oldEnd;
                    // delta is negative when newBytes is shorter; EnsureCapacity then never grows
                    // the array.
                    this.EnsureCapacity(delta);
                    // The tail goes to newEnd before the new bytes go in, so it is not
                    // overwritten. Example: content "aXXb", old "XX", new "Y": index 1, oldEnd 3,
                    // newEnd 2, delta -1; "b" goes to 2, "Y" to 1, and Length becomes 3.
                    E.T(this.buffer, oldEnd, this.buffer, newEnd, this.state.A - oldEnd);
                    E.T(newBytes, 0, this.buffer, index, newBytes.Length);
                    // The search resumes after the inserted bytes, so a replacement that contains
                    // oldBytes is not matched again.
                    start = index + newBytes.Length;
                    this.state.A += delta;
                }
            }
            return this;
        }

        public GrowableByteBuffer ReplaceAll(byte[] oldBytes, byte[] newBytes)
        {
            return this.ReplaceAll(oldBytes, newBytes, 0);
        }

        private void EnsureCapacity(int additional)
        {
            int length = this.state.A + additional;
            if (this.buffer.Length < length)
            {
                // The new array is a quarter larger than needed: Length 256 plus 1 byte needs 257
                // and gets 257 + 64 = 321.
                byte[] destination = new byte[length + (length / 4)];
                E.T(this.buffer, 0, destination, 0, this.state.A);
                this.buffer = destination;
                if (this.trace)
                {
                    EkE.x(196, '¼');
                }
            }
        }

        public static bool StartsWith(byte[] data, byte[] prefix)
        {
            if (data.Length < prefix.Length)
            {
                return false;
            }
            int index = 0;
            while (index < prefix.Length)
            {
                if (data[index] != prefix[index])
                {
                    return false;
                }
                index++;
            }
            return true;
        }

        public static bool EndsWith(byte[] data, byte[] suffix)
        {
            if (data.Length < suffix.Length)
            {
                return false;
            }
            int num = 1;
            while (num <= suffix.Length)
            {
                if (data[data.Length - num] != suffix[suffix.Length - num])
                {
                    return false;
                }
                num++;
            }
            return true;
        }

        public static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            return GrowableByteBuffer.IndexOf(data, pattern, start, data.Length);
        }

        public static int IndexOf(byte[] data, byte[] pattern, int start, int end)
        {
            // limit is one past the last start where the pattern still fits before end: end 10
            // with a 3-byte pattern gives 8, so the last candidate is 7, covering bytes 7 to 9. An
            // empty pattern returns -1.
            int limit = (end - pattern.Length) + 1;
            if ((pattern.Length == 0) || (limit < 0))
            {
                return -1;
            }
            // The first byte is checked before the inner loop runs, and the inner loop starts at
            // 1.
            byte first = pattern[0];
            int num2 = start;
            while (num2 < limit)
            {
                if (data[num2] == first)
                {
                    int num4 = 1;
                    while (num4 < pattern.Length)
                    {
                        if (data[num2 + num4] != pattern[num4])
                        {
                            break;
                        }
                        num4++;
                    }
                    // The inner loop ran to the end only if every byte matched.
                    if (num4 == pattern.Length)
                    {
                        return num2;
                    }
                }
                num2++;
            }
            return -1;
        }

        public static int IndexOf(byte[] data, byte[] pattern)
        {
            return GrowableByteBuffer.IndexOf(data, pattern, 0, data.Length);
        }

        public int IndexOf(byte[] pattern, int start)
        {
            // The search is bounded by Length, so bytes left past the content cannot match.
            return GrowableByteBuffer.IndexOf(this.buffer, pattern, start, this.state.A);
        }

        public int IndexOf(byte[] pattern, int start, int end)
        {
            // end is used as given and is not limited to Length.
            return GrowableByteBuffer.IndexOf(this.buffer, pattern, start, end);
        }

        public int IndexOf(byte[] pattern)
        {
            return GrowableByteBuffer.IndexOf(this.buffer, pattern, 0, this.state.A);
        }

        public static int LastIndexOf(byte[] data, byte[] pattern, int start, int stop)
        {
            // start moves back so that a match ends at or before the given start: start 9 with a
            // 3-byte pattern first tries 7, covering bytes 7 to 9.
            start -= pattern.Length - 1;
            if (start < 0)
            {
                return -1;
            }
            byte first = pattern[0];
            int num2 = start;
            // stop is exclusive; -1 lets the scan reach index 0.
            while (num2 > stop)
            {
                if (data[num2] == first)
                {
                    int num4 = 1;
                    while (num4 < pattern.Length)
                    {
                        if (data[num2 + num4] != pattern[num4])
                        {
                            break;
                        }
                        num4++;
                    }
                    if (num4 == pattern.Length)
                    {
                        return num2;
                    }
                }
                num2--;
            }
            return -1;
        }

        public static int LastIndexOf(byte[] data, byte[] pattern)
        {
            return GrowableByteBuffer.LastIndexOf(data, pattern, data.Length - 1, -1);
        }

        public int LastIndexOf(byte[] pattern, int start)
        {
            // start indexes the backing array as given and is not limited to Length.
            return GrowableByteBuffer.LastIndexOf(this.buffer, pattern, start, -1);
        }

        public int LastIndexOf(byte[] pattern)
        {
            return GrowableByteBuffer.LastIndexOf(this.buffer, pattern, this.state.A - 1, -1);
        }

        public byte ByteAt(int index)
        {
            // This indexes the backing array, not just the content.
            return this.buffer[index];
        }

        public byte[] ToArray()
        {
            // The result is a new array of exactly Length bytes.
            byte[] result = new byte[this.state.A];
            E.T(this.buffer, 0, result, 0, this.state.A);
            return result;
        }

        public byte[] GetRange(int startIndex, int endIndex)
        {
            byte[] result = new byte[endIndex - startIndex];
            E.T(this.buffer, startIndex, result, 0, endIndex - startIndex);
            return result;
        }

        public byte[] GetRange(int startIndex)
        {
            return this.GetRange(startIndex, this.state.A);
        }

        public int Length()
        {
            return this.state.A;
        }

        public byte[] GetBuffer()
        {
            // The array may be longer than Length. Growth, Set and Clear can replace it, so a
            // reference kept from here may stop tracking the buffer.
            return this.buffer;
        }

        public static bool AreEqual(byte[] first, byte[] second)
        {
            // Two nulls compare as unequal.
            if (((first != null) && (second != null)) && (first.Length == second.Length))
            {
                int index = 0;
                while (index < first.Length)
                {
                    if (first[index] != second[index])
                    {
                        return false;
                    }
                    index++;
                }
                return true;
            }
            return false;
        }

        public static bool RegionEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            if ((first == null) || (second == null))
            {
                return false;
            }
            if (firstOffset < 0)
            {
                firstOffset = 0;
            }
            if (secondOffset < 0)
            {
                secondOffset = 0;
            }
            // The lengths left after both offsets must be equal; after that only count bytes are
            // compared.
            if ((first.Length - firstOffset) != (second.Length - secondOffset))
            {
                return false;
            }
            int num = 0;
            while (num < count)
            {
                if (first[firstOffset + num] != second[secondOffset + num])
                {
                    return false;
                }
                num++;
            }
            return true;
        }

        public static int IndexOfMatch(byte[] value, byte[][] candidates)
        {
            for (int i = 0; i < candidates.Length; i++)
            {
                // Returns the first candidate with equal bytes; a null value matches none.
                if (AreEqual(value, candidates[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public static byte[] Slice(byte[] data, int offset, int length)
        {
            if (data == null)
            {
                return Empty;
            }
            // Arguments are clamped to data: with 5 bytes, offset 3 and length 10 give length 2.
            if (offset < 0)
            {
                offset = 0;
            }
            else if (offset > data.Length)
            {
                offset = data.Length;
            }
            if (length < 0)
            {
                length = 0;
            }
            if ((offset + length) > data.Length)
            {
                length = data.Length - offset;
            }
            return Copy(data, offset, length);
        }

        private static byte[] Copy(byte[] data, int offset, int length)
        {
            byte[] result = new byte[length];
            E.T(data, offset, result, 0, length);
            return result;
        }

        public string ReadCompleteString()
        {
            // An empty buffer returns "" and nothing is removed.
            if (this.state.A == 0)
            {
                return "";
            }
            int index = 0;
            int pending = 0;
            do
            {
                // The scan walks back from the last byte; an ASCII byte means the tail holds no
                // partial character, so pending stays 0.
                byte value = this.buffer[(this.state.A - 1) - index];
                if ((value & 0x80) == 0)
                {
                    break;
                }
                bool found = false;
                int length = leadByteMasks.Length;
                while (length > 0)
                {
                    if ((value & leadByteMasks[length - 1]) == leadByteMasks[length - 1])
                    {
                        // index counts the continuation bytes after the lead. If there are as many
                        // as the pattern needs, pending is 0; otherwise the lead and those bytes
                        // are kept. Example: a buffer ending E2 82 finds E2 at index 1 with
                        // pattern 2, so pending is 2.
                        pending = ((length - index) == 0) ? 0 : (index + 1);
                        found = true;
                        break;
                    }
                    length--;
                }
                if (found)
                {
                    break;
                }
            }
            while (++index < this.state.A);
            // The decode is fixed to UTF-8, whatever SetEncoding chose.
            string s = StringTools.J(this.buffer, 0, this.state.A - pending, "utf-8");
            // Removing the decoded bytes moves the pending bytes to the front, where the next
            // Append completes them. When all bytes are pending, Remove gets an empty range and
            // does nothing.
            this.Remove(0, this.state.A - pending);
            return s;
        }

        public string ToRawString()
        {
            // The content from 0 to Length is passed with arguments that are not explained here.
            return DesEvents.S<Encoding>(ngL.G(706, 746), this.buffer, 0, this.state.A, 580, 543);
        }

        public string GetString(int start, int end)
        {
            return StringTools.J(this.buffer, start, end - start, this.encoding);
        }

        public string GetString()
        {
            return StringTools.J(this.buffer, 0, this.state.A, this.encoding);
        }

        private static void PrintBits(byte value)
        {
            byte mask = 0x80;
            int num2 = 0;
            while (num2 < 8)
            {
                // Passes "0" or "1" for each bit, highest bit first.
                AtomFeedEntry.H<string>(((value & mask) == 0) ? "0" : "1", 222, 154);
                mask >>= 1;
                num2++;
            }
        }

        private static void PrintBytes(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                byte value = data[i];
                // The extra call comes before each byte that is not a UTF-8 continuation byte
                // (10xxxxxx), that is, before each ASCII byte or lead byte.
                if ((value & 0xc0) != 0x80)
                {
                    QM.R<TextWriter>(RwE.l(830, 826), 448, 434);
                }
                PrintBits(value);
                AtomFeedEntry.H<string>(" ", 428, 488);
            }
        }

        /// <summary>
        /// The alias members from here down forward to the named methods above.
        /// </summary>
        public GrowableByteBuffer m(string text)
        {
            return this.Set(text);
        }

        public GrowableByteBuffer m(byte[] data)
        {
            return this.Set(data);
        }

        public GrowableByteBuffer SR(byte[] data)
        {
            return this.Set(data);
        }

        public GrowableByteBuffer g(byte[] data, int length)
        {
            return this.Set(data, length);
        }

        public GrowableByteBuffer SN(GrowableByteBuffer other)
        {
            // The other buffer's content is read with ToArray, so later writes to either buffer do
            // not touch the other.
            return this.Set(other.ToArray());
        }

        public GrowableByteBuffer S(string text)
        {
            return this.Append(text);
        }

        public GrowableByteBuffer S(byte[] data)
        {
            return this.Append(data);
        }

        public GrowableByteBuffer u(byte[] data, int length)
        {
            return this.Append(data, 0, length);
        }

        public GrowableByteBuffer SA(byte value)
        {
            return this.Append(value);
        }

        public GrowableByteBuffer SD(char value)
        {
            // The char becomes a string and is written in the current encoding.
            return this.Append(value.ToString());
        }

        public GrowableByteBuffer T(long value)
        {
            // The number is written as the text of its digits, not as raw bytes.
            return this.Append(value.ToString());
        }

        /// <summary>
        /// Appends the text URL-escaped, as form values are written.
        /// </summary>
        public GrowableByteBuffer Dc(string text)
        {
            return this.Append(Uri.EscapeDataString(text ?? ""));
        }

        public GrowableByteBuffer uu(int count, char value)
        {
            // A negative count gives an empty string, so nothing is appended.
            return this.Append(new string(value, Math.Max(count, 0)));
        }

        public GrowableByteBuffer ul(byte[] data, int length)
        {
            // This encodes the first length bytes of data as Base64 text, and that text then goes
            // through the current encoding.
            return this.Append(Convert.ToBase64String(data, 0, length));
        }

        public GrowableByteBuffer D()
        {
            this.Clear();
            return this;
        }

        public string i()
        {
            return this.GetString();
        }

        public byte[] w()
        {
            return this.ToArray();
        }

        public byte[] Sm(int start)
        {
            return this.GetRange(start);
        }

        public int O()
        {
            return this.Length();
        }

        public byte Sp(int index)
        {
            return this.ByteAt(index);
        }

        /// <summary>
        /// Keeps the bytes from start up to, not including, end.
        /// </summary>
        public GrowableByteBuffer H(int start, int end)
        {
            // The kept range is read from the backing array before Set overwrites it from index 0.
            return this.Set(this.GetRange(start, end));
        }

        /// <summary>
        /// Drops the first count bytes.
        /// </summary>
        public GrowableByteBuffer Sk(int count)
        {
            return this.Remove(0, count);
        }

        public GrowableByteBuffer Sz(int count)
        {
            // The same as Sk: it removes the bytes from 0 up to count.
            return this.Remove(0, count);
        }

        /// <summary>
        /// Cuts the content to its first length bytes.
        /// </summary>
        public GrowableByteBuffer SI(int length)
        {
            return this.RemoveFrom(length);
        }

        public GrowableByteBuffer C()
        {
            // Trimming decodes and re-encodes the whole content with the current encoding.
            return this.Set(this.GetString().Trim());
        }

        public GrowableByteBuffer uy(string search, string replacement)
        {
            // The replacement works on decoded text, not on raw bytes; ReplaceAll is the
            // byte-level version.
            return this.Set(this.GetString().Replace(search, replacement));
        }

        public bool Sc(string text)
        {
            // A null text is compared as "", so it matches an empty buffer.
            return this.GetString() == (text ?? "");
        }

        public bool Sj(string text)
        {
            return string.Equals(this.GetString(), text, StringComparison.OrdinalIgnoreCase);
        }

        public bool Sv(string text)
        {
            // The check builds a content copy and the encoded text; an empty text matches any
            // content.
            return StartsWith(this.ToArray(), StringTools.RZ(text, this.encoding));
        }

        public bool SW(string text)
        {
            return EndsWith(this.ToArray(), StringTools.RZ(text, this.encoding));
        }

        /// <summary>
        /// Returns the byte index of the first match in the content, not a character index.
        /// </summary>
        public int So(string text)
        {
            return this.IndexOf(StringTools.RZ(text, this.encoding));
        }

        public bool X(byte[] data, int length)
        {
            // Slice clamps length to data, and null data gives Empty, so null matches only an
            // empty buffer.
            return AreEqual(this.ToArray(), Slice(data, 0, length));
        }
    }
}
