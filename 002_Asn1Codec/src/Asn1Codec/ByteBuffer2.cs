/*
 * Keeps a growable byte array plus a logical Size in a shared BufferState, along with a text
 * encoding label used when strings are turned into bytes and back. The constructors and the Assign
 * methods fill the content, the Append methods grow it through EnsureCapacity, and RemoveRange and
 * ReplaceFrom shift bytes in place. Searches run through FindForward and FindBackward, and the
 * instance versions limit forward searches to Size. TakeLastCharacter decodes the complete leading
 * part of the content and keeps any unfinished multi-byte sequence at the end, so a later append
 * can complete it. Static helpers compare, slice and dump byte arrays.
 */
using System;
using System.IO;
using System.Text;

namespace Asn1Codec
{
    public partial class ByteBuffer2
    {
        public static byte[] Empty = new byte[0];
        private static byte LeadMask = 0xc0;
        /// <summary>
        /// TakeLastCharacter tests these from last to first against a byte whose high bit is set. A
        /// match at 1-based position i counts as complete only when exactly i continuation bytes
        /// follow it.
        /// </summary>
        private static byte[] LeadBytePatterns = { 0xc0, 0xe0, 0xf0, 0xf8, 0xfc };
        /// <summary>
        /// A value of -1 means no fixed size was requested. Otherwise Reset restores a buffer of
        /// exactly this length.
        /// </summary>
        private int fixedCapacity;
        private bool fixedLength;
        /// <summary>
        /// Holds the encoding Label, the backing Buffer and the logical Size. Bytes past Size in
        /// Buffer are not content.
        /// </summary>
        private Annotation.BufferState state;
        public void SetFixedLength(bool value)
        {
            this.fixedLength = value;
        }
        public ByteBuffer2()
        {
            this.state = new Annotation.BufferState();
            this.state.Label = "utf-8";
            this.fixedLength = false;
            this.state.Buffer = new byte[256];
            this.fixedCapacity = -1;
        }
        public ByteBuffer2(string text)
            : this(StringUtil.cJ(text))
        {
        }
        public ByteBuffer2(byte[] data)
            : this(data, 0, data.Length)
        {
        }
        public ByteBuffer2(byte[] data, int offset, int count)
        {
            this.state = new Annotation.BufferState();
            this.state.Label = "utf-8";
            this.fixedLength = false;
            this.state.Buffer = new byte[256];
            this.fixedCapacity = -1;
            // Because the 256-byte buffer is already allocated, input shorter than 256 bytes
            // reuses it, and longer input replaces it through SetContent.
            this.SetContent(data, offset, count);
        }
        public ByteBuffer2(int capacity)
        {
            this.state = new Annotation.BufferState();
            this.state.Label = "utf-8";
            this.fixedLength = false;
            this.state.Buffer = new byte[capacity];
            // Recording the capacity lets Reset shrink the buffer back to this size after appends
            // have grown it.
            this.fixedCapacity = capacity;
        }
        public ByteBuffer2 WithEncoding(string encoding)
        {
            this.state.Label = encoding;
            return this;
        }
        public void Reset()
        {
            // Only Size is cleared, and the old bytes stay in Buffer until they are overwritten.
            this.state.Size = 0;
            if (this.fixedCapacity != -1 && this.state.Buffer.Length != this.fixedCapacity)
            {
                this.state.Buffer = new byte[this.fixedCapacity];
            }
        }
        public ByteBuffer2 SetContent(byte[] data, int offset, int count)
        {
            // The existing array is reused only when it is strictly longer than count. For
            // example, a 256-byte buffer takes a 200-byte input in place, but a 256-byte input
            // goes through Slice.
            if (this.state.Buffer.Length > count)
            {
                Clock.c(data, offset, this.state.Buffer, 0, count);
            }
            else
            {
                // Slice clamps offset and count to the source, so the new Buffer can be shorter
                // than count. Size is still set to count on the next line.
                this.state.Buffer = ByteBuffer2.Slice(data, offset, count);
            }
            this.state.Size = count;
            return this;
        }
        public ByteBuffer2 AssignFirst(byte[] data, int count)
        {
            return this.SetContent(data, 0, count);
        }
        public ByteBuffer2 AssignAll(byte[] data)
        {
            return this.AssignFirst(data, data.Length);
        }
        public ByteBuffer2 AssignText(string text)
        {
            return this.AssignAll(StringUtil.FO(text, this.state.Label));
        }
        public ByteBuffer2 AssignOrAppend(byte[] data)
        {
            // Appends when there is already content, and otherwise replaces the content, so the
            // first call after Reset reuses the buffer.
            return (this.state.Size != 0) ? this.AppendBytes(data) : this.AssignAll(data);
        }
        public ByteBuffer2 AssignRange(byte[] data, int offset, int count)
        {
            // AppendRange takes an end index rather than a count, hence offset + count here.
            return (this.state.Size != 0) ? this.AppendRange(data, offset, offset + count) : this.SetContent(data, offset, count);
        }
        public ByteBuffer2 AppendBuffer(ByteBuffer2 other)
        {
            this.AppendBytes(other.ToBytes());            
            return this;            
        }
        public ByteBuffer2 AppendText(string text)
        {
            return this.AppendBytes(StringUtil.FO(text, this.state.Label));
        }
        public ByteBuffer2 AppendBytes(byte[] data)
        {
            return this.AppendRange(data, 0, data.Length);
        }
        public ByteBuffer2 AppendRange(byte[] data, int start, int end)
        {
            // A null array is silently ignored and the buffer is returned unchanged.
            if (data != null)
            {
                int count = end - start;
                // Capacity must be ensured before Clock.c is given Size as the destination index,
                // or writing past the old array's end would fail.
                this.EnsureCapacity(count);
                Clock.c(data, start, this.state.Buffer, this.state.Size, count);
                this.state.Size += count;
            }            
            return this;
        }
        public ByteBuffer2 AppendByte(byte value)
        {
            this.EnsureCapacity(1);            
            // The post-increment writes at the old Size and then advances it by one.
            this.state.Buffer[this.state.Size++] = value;            
            return this;            
        }
        public ByteBuffer2 RemoveRange(int start, int end)
        {
            // An empty, reversed or out-of-range span is ignored instead of raising an error.
            if (0 <= start && start < end && end <= this.state.Size)
            {
                // The tail from end to Size is handed to Clock.c with start as its destination.
                // For example, with Size 10, start 2 and end 5, the 5-byte tail is placed at 2 and
                // Size becomes 7.
                Clock.c(this.state.Buffer, end, this.state.Buffer, start, this.state.Size - end);
                this.state.Size -= end - start;
            }            
            return this;
        }
        public ByteBuffer2 RemoveFrom(int start)
        {
            return this.RemoveRange(start, this.state.Size);
        }
        public ByteBuffer2 ReplaceFrom(byte[] search, byte[] replacement, int start)
        {                        
            // An empty buffer, or a start at or beyond Size, leaves the content untouched.
            if (0 <= start && start < this.state.Size)
            {
                while (true)
                {
                    int index = this.FindFrom(search, start);
                    if (index == -1)
                    {
                        break;
                    }                    
                    // For example, with search "ab", replacement "xyz" and a match at 4, tailStart
                    // is 6, newTailStart is 7 and delta is 1, so the tail moves one byte right
                    // before the replacement is placed.
                    int tailStart = index + search.Length;
                    int newTailStart = index + replacement.Length;
                    int delta = newTailStart - tailStart;
                    this.EnsureCapacity(delta);
                    Clock.c(this.state.Buffer, tailStart, this.state.Buffer, newTailStart, this.state.Size - tailStart);
                    Clock.c(replacement, 0, this.state.Buffer, index, replacement.Length);
                    // The search resumes after the inserted bytes, so a replacement that contains
                    // the search pattern is not matched again.
                    start = index + replacement.Length;
                    this.state.Size += delta;
                }
            }            
            return this;
        }
        public ByteBuffer2 ReplaceAll(byte[] search, byte[] replacement)
        {
            return this.ReplaceFrom(search, replacement, 0);
        }
        private void EnsureCapacity(int extra)
        {
            // Growth adds a quarter of the required size on top. For example, with Size 250 and
            // extra 10, the required 260 exceeds 256 and a 325-byte array is allocated.
            int required = this.state.Size + extra;
            if (this.state.Buffer.Length < required)
            {
                byte[] array = new byte[required + required / 4];
                // Only the first Size bytes are passed to the new array. After this, any array
                // obtained earlier from GetBuffer is no longer the backing store.
                Clock.c(this.state.Buffer, 0, array, 0, this.state.Size);
                this.state.Buffer = array;                
                if (this.fixedLength) { SymmetricCipher3.RunStateMachine(49, 35); }                
            }
        }
        public static bool StartsWith(byte[] data, byte[] prefix)
        {
            bool result;
            // A prefix longer than the data can never match. An empty prefix matches any data.
            if (data.Length < prefix.Length)
            {
                result = false;
            }
            else
            {
                for (int i = 0; i < prefix.Length; i++)
                {
                    if (data[i] != prefix[i])
                    {
                        return false;
                    }                      
                }
                result = true;
            }
            return result;
        }
        public static bool EndsWith(byte[] data, byte[] suffix)
        {
            bool result;
            if (data.Length < suffix.Length)
            {
                result = false;
            }
            else
            {
                // i counts from the end, so data[Length - 1] is compared with suffix[Length - 1]
                // first.
                for (int i = 1; i <= suffix.Length; i++)
                {
                    if (data[data.Length - i] != suffix[suffix.Length - i])
                    {
                        return false;
                    }                    
                }
                result = true;
            }
            return result;
        }
        public static int IndexOfFrom(byte[] data, byte[] pattern, int start)
        {
            return ByteBuffer2.FindForward(data, pattern, start, data.Length);
        }
        public static int FindForward(byte[] data, byte[] pattern, int start, int end)
        {
            // limit is the first start position at which the pattern no longer fits before end.
            // With end 10 and a 3-byte pattern, limit is 8, so positions up to 7 are tried.
            int limit = end - pattern.Length + 1;
            int result;
            // An empty pattern returns -1 rather than matching at start.
            if (pattern.Length == 0 || limit < 0)
            {
                result = -1;
            }
            else
            {
                byte first = pattern[0];
                int i = start;
                // Only positions whose byte equals the pattern's first byte go on to the inner
                // comparison.
                while (i < limit)
                {
                    if (data[i] == first)
                    {
                        int j;
                        for (j = 1; j < pattern.Length; j++)
                        {
                            if (data[i + j] != pattern[j])
                            {
                                break;
                            }
                        }
                        // j reaches the pattern length only when no byte differed, which means a
                        // full match starting at i.
                        if (j == pattern.Length)
                        {
                            return i;
                        }                       
                    }
                    i++;
                }
                result = -1;
            }
            return result;
        }
        public static int IndexOf(byte[] data, byte[] pattern)
        {
            return ByteBuffer2.FindForward(data, pattern, 0, data.Length);
        }
        public int FindFrom(byte[] pattern, int start)
        {
            // The search bound is Size rather than the array length, so stale bytes past the
            // content are never matched.
            return ByteBuffer2.FindForward(this.state.Buffer, pattern, start, this.state.Size);
        }
        public int FindInRange(byte[] pattern, int start, int end)
        {
            // end is used as given and is not limited to Size.
            return ByteBuffer2.FindForward(this.state.Buffer, pattern, start, end);
        }
        public int FindFirst(byte[] pattern)
        {
            return ByteBuffer2.FindForward(this.state.Buffer, pattern, 0, this.state.Size);
        }
        public static int FindBackward(byte[] data, byte[] pattern, int start, int stop)
        {
            // start is the last index a match may cover. Moving it back by the pattern length
            // minus one gives the last position where a match can begin. For example, start 9 with
            // a 3-byte pattern gives 7.
            start -= pattern.Length - 1;
            int result;
            if (start < 0)
            {
                result = -1;
            }
            else
            {
                byte first = pattern[0];
                int i = start;
                // stop is exclusive, so the -1 passed by the callers lets position 0 be tested.
                while (i > stop)
                {
                    if (data[i] == first)
                    {
                        int j;
                        for (j = 1; j < pattern.Length; j++)
                        {
                            if (data[i + j] != pattern[j])
                            {
                                break;
                            }
                        }
                        if (j == pattern.Length)
                        {
                            return i;
                        }                   
                    }                    
                    i--;
                }
                result = -1;
            }
            return result;
        }
        public static int LastIndexOf(byte[] data, byte[] pattern)
        {
            return ByteBuffer2.FindBackward(data, pattern, data.Length - 1, -1);
        }
        public int FindLastFrom(byte[] pattern, int start)
        {
            // start is the last index a match may end on. It is not limited to Size.
            return ByteBuffer2.FindBackward(this.state.Buffer, pattern, start, -1);
        }
        public int FindLast(byte[] pattern)
        {
            return ByteBuffer2.FindBackward(this.state.Buffer, pattern, this.state.Size - 1, -1);

        }
        public byte ByteAt(int index)
        {
            return this.state.Buffer[index];
        }
        public byte[] ToBytes()
        {
            // A new array of exactly Size bytes is allocated, unlike GetBuffer, which returns the
            // backing array whose length can exceed Size.
            byte[] array = new byte[this.state.Size];
            Clock.c(this.state.Buffer, 0, array, 0, this.state.Size);
            return array;
        }
        public byte[] GetRange(int start, int end)
        {
            // end is exclusive, so the result holds end - start bytes.
            byte[] array = new byte[end - start];
            Clock.c(this.state.Buffer, start, array, 0, end - start);
            return array;
        }
        public byte[] GetTail(int start)
        {
            return this.GetRange(start, this.state.Size);
        }
        public int GetLength()
        {
            return this.state.Size;
        }
        public byte[] GetBuffer()
        {
            // Returns the live backing array, whose length is capacity rather than content length.
            // Callers must use GetLength for the content size.
            return this.state.Buffer;
        }
        public static bool ContentEquals(byte[] first, byte[] second)
        {
            bool result;
            // A null on either side yields false, even when both are null.
            if (first == null || second == null || first.Length != second.Length)
            {
                result = false;
            }
            else
            {
                for (int i = 0; i < first.Length; i++)
                {
                    if (first[i] != second[i])
                    {
                        return false;
                    }                    
                }
                result = true;
            }
            return result;
        }
        public static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            bool result;
            if (first == null || second == null)
            {
                result = false;
            }
            else
            {
                // Negative offsets are clamped to zero before any comparison.
                if (firstOffset < 0)
                {
                    firstOffset = 0;
                }                
                if (secondOffset < 0)
                {
                    secondOffset = 0;
                }                
                // The bytes remaining after each offset must be equal in number before count bytes
                // are compared.
                if (first.Length - firstOffset != second.Length - secondOffset)
                {                    
                    result = false;
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (first[firstOffset + i] != second[secondOffset + i])
                        {
                            return false;
                        }                        
                    }
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the index of the first candidate whose content equals data, or -1 when none does
        /// or the candidate array is empty.
        /// </summary>
        public static int IndexOfFirstDifferent(byte[] data, byte[][] candidates)
        {
            for (int i = 0; i < candidates.Length; i++)
            {
                if (ByteBuffer2.ContentEquals(data, candidates[i]))
                {
                    return i;
                }               
            }            
            return -1;
        }
        public static byte[] Slice(byte[] data, int offset, int count)
        {
            byte[] result;
            if (data == null)
            {
                // A null source gives the shared Empty array rather than a new one.
                result = ByteBuffer2.Empty;
            }
            else
            {
                if (offset < 0)
                {
                    offset = 0;
                }
                else
                {
                    if (offset > data.Length)
                    {
                        offset = data.Length;
                    }
                }
                if (count < 0)
                {
                    count = 0;
                }                
                // The count is cut to what remains after offset. For example, length 10, offset 8
                // and count 5 give count 2.
                if (offset + count > data.Length)
                {
                    count = data.Length - offset;
                }                
                result = ByteBuffer2.CopyRange(data, offset, count);                
            }
        
            return result;
        }
        private static byte[] CopyRange(byte[] data, int offset, int count)
        {
            byte[] array = new byte[count];
            Clock.c(data, offset, array, 0, count);
            return array;
        }
        public string TakeLastCharacter()
        {
            int trailing = 0;
            int incomplete = 0;
            string result;
            if (this.state.Size == 0)
            {
                result = "";
            }
            else
            {
                while (true)
                {
                    // trailing counts bytes already stepped over from the end. Each byte examined
                    // here has just been found not to be a lead byte.
                    byte b = this.state.Buffer[this.state.Size - 1 - trailing];
                    // A byte with a clear high bit ends the scan with nothing held back.
                    if ((b & 128) == 0)
                    {
                        break;
                    }                   
                    
                    bool found = false;
                    for (int i = ByteBuffer2.LeadBytePatterns.Length; i > 0; i--)
                    {
                        if ((b & ByteBuffer2.LeadBytePatterns[i - 1]) == ByteBuffer2.LeadBytePatterns[i - 1])
                        {
                            // A complete sequence gives 0. Otherwise the lead and its trailing
                            // bytes are held back. For example, a lead matching 0xe0 (i = 2)
                            // followed by one continuation byte gives incomplete 2.
                            incomplete = ((i - trailing != 0) ? (trailing + 1) : 0);
                            found = true;
                            break;
                        }                                                
                    }
                    if (found)
                    {
                        break;
                    }      
                    
                    // If every byte is a continuation byte, the scan stops at the start of the
                    // buffer and incomplete stays 0.
                    if (++trailing >= this.state.Size)
                    {
                        break;
                    }                    
                }
                // The decode always uses "utf-8" here, whatever Label is set to, because the
                // boundary logic above assumes that layout.
                string text = StringUtil.U(this.state.Buffer, 0, this.state.Size - incomplete, "utf-8");
                // The decoded bytes are removed, so only the held-back partial sequence remains at
                // the front of the buffer.
                this.RemoveRange(0, this.state.Size - incomplete);
                result = text;
            }

            return result;
        }
        public string DecodeText()
        {
            return EncodingHelper.s<Encoding>(CompressionStream2.ResolveEncoding('Ȑ', 593), this.state.Buffer, 0, this.state.Size, 553, 542);
        }
        public string GetText(int start, int end)
        {
            // end is exclusive, and the bytes are decoded with the current Label.
            return StringUtil.U(this.state.Buffer, start, end - start, this.state.Label);
        }
        public string ToText()
        {
            return StringUtil.U(this.state.Buffer, 0, this.state.Size, this.state.Label);
        }
        private static void WriteBits(byte value)
        {
            // The mask starts at the top bit and shifts right, so bits are written most
            // significant first. For example, 5 is written as 00000101.
            byte mask = 128;
            for (int i = 0; i < 8; i++)
            {
                SqlParameterizer.WriteDiagnostic<string>(((value & mask) == 0) ? "0" : "1", 222, 182);
                mask >>= 1;
            }              
        }
        private static void WriteContinuationBytes(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                byte b = data[i];
                // Any byte whose top two bits are not 10 first triggers a WriteNewLines call
                // before its bits are written.
                if ((b & 192) != 128)
                {
                    MelmeTro.help.odata.pg_apiformatrss_rst.WriteNewLines<TextWriter>(BlockCipher3.GetOutputWriter(98, 121), 'Ȃ', 630);
                }                
                ByteBuffer2.WriteBits(b);
                // A space follows each byte's eight bit characters.
                SqlParameterizer.WriteDiagnostic<string>(" ", 692, 732);
            }              
        }
    }
}
