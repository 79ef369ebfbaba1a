/*
 * A growable byte buffer built on a backing array plus a used length, with static helpers that
 * compare and search plain byte arrays. Assign-style methods replace the contents, while
 * Append-style methods go through EnsureCapacity and write at the current length. RemoveRange and
 * ReplaceFrom shift the tail of the array in place. Every search in the class ends in
 * SearchForward or SearchBackward, and ReplaceFrom uses FindInBuffer to walk matches from left to
 * right. Text goes in and out through PemEncodingHelper using the value kept in state.f, which
 * SetEncoding can change before later text calls.
 */
using System.Web;
using System.Text;
using System.Web.Configuration;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Asn1Codec
{
    /// <summary>
    /// Mutating methods return this so calls can be chained. The array can be longer than the used
    /// length, so readers must bound their reads by GetLength.
    /// </summary>
    internal sealed class ByteBuffer6
    {
        /// <summary>
        /// Starts empty with a 256-byte array and fixedCapacity -1, so Clear never shrinks an array
        /// that appends have grown.
        /// </summary>
        internal ByteBuffer6()
        {
            this.state.f = GenericCaster.i<Encoding>(PemEncodingHelper.GetDefaultEncoding(), 'ğ', 381);
            // The SetFixedSize flag starts off, so growth in EnsureCapacity takes no extra step.
            this.state.J = false;
            this.buffer = new byte[256];
            this.fixedCapacity = -1;
        }

        /// <summary>
        /// Text becomes bytes through EncodeDefault, not through state.f, because the chained
        /// constructor sets state.f only after the encoding has happened.
        /// </summary>
        internal ByteBuffer6(string text) : this(PemEncodingHelper.EncodeDefault(text))
        {
        }

        internal ByteBuffer6(byte[] data) : this(data, 0, data.Length)
        {
        }

        /// <summary>
        /// Sets up the same defaults as the empty constructor, then loads count bytes from offset
        /// through Assign, which swaps out the 256-byte array when count is 256 or more.
        /// </summary>
        internal ByteBuffer6(byte[] data, int offset, int count)
        {
            this.state.f = GenericCaster.i<Encoding>(PemEncodingHelper.GetDefaultEncoding(), 'Α', 1011);
            this.state.J = false;
            this.buffer = new byte[256];
            this.fixedCapacity = -1;
            this.Assign(data, offset, count);
        }

        /// <summary>
        /// Allocates exactly capacity bytes and records that size, so Clear can bring back an array
        /// of this size after appends have grown it; a negative capacity fails at the allocation.
        /// </summary>
        internal ByteBuffer6(int capacity)
        {
            this.state.f = GenericCaster.i<Encoding>(PemEncodingHelper.GetDefaultEncoding(), 'Ǹ', 410);
            this.state.J = false;
            this.buffer = new byte[capacity];
            this.fixedCapacity = capacity;
        }

        /// <summary>
        /// Only EnsureCapacity reads this flag, and only after it has already grown the array.
        /// </summary>
        public void SetFixedSize(bool value)
        {
            this.state.J = value;
        }

        /// <summary>
        /// The value affects AssignString, AppendString, GetTextRange and DecodeAll, but not ToText
        /// or the string constructor.
        /// </summary>
        internal ByteBuffer6 SetEncoding(string encoding)
        {
            this.state.f = encoding;
            return this;
        }

        /// <summary>
        /// Only the length is reset and old bytes stay in the array. For example, a buffer built
        /// with capacity 64 and grown to 80 by appends gets a new 64-byte array, while a default
        /// buffer keeps its grown array.
        /// </summary>
        internal void Clear()
        {
            this.state.y = 0;
            bool flag = !(this.fixedCapacity == -1);
            if (flag)
            {
                bool flag2 = this.buffer.Length != this.fixedCapacity;
                if (flag2)
                {
                    this.buffer = new byte[this.fixedCapacity];
                }
            }
        }

        /// <summary>
        /// Replaces the contents instead of adding to them. The current array is kept only when it
        /// is strictly longer than count; otherwise the array from CopyRange becomes the buffer, so
        /// giving 256 bytes to a 256-byte buffer installs a new array. fixedCapacity is not
        /// consulted here.
        /// </summary>
        internal ByteBuffer6 Assign(byte[] data, int offset, int count)
        {
            bool flag = this.buffer.Length > count;
            if (flag)
            {
                Clock.c(data, offset, this.buffer, 0, count);
            }
            else
            {
                this.buffer = PemEncodingHelper.CopyRange(data, offset, count);
            }
            this.state.y = count;
            return this;
        }

        internal ByteBuffer6 AssignLength(byte[] data, int count)
        {
            return this.Assign(data, 0, count);
        }

        internal ByteBuffer6 AssignAll(byte[] data)
        {
            return this.AssignLength(data, data.Length);
        }

        internal ByteBuffer6 AssignString(string text)
        {
            return this.AssignAll(PemEncodingHelper.EncodeWithCharset(text, this.state.f));
        }

        /// <summary>
        /// An empty buffer takes data through AssignAll, which may swap the backing array;
        /// otherwise the bytes go after the current contents.
        /// </summary>
        internal ByteBuffer6 AssignOrAppend(byte[] data)
        {
            return (this.state.y == 0) ? this.AssignAll(data) : this.AppendBytes(data);
        }

        /// <summary>
        /// start and end are passed to Assign as offset and count end - start, and to AppendRange
        /// as start and end. Both branches copy the same range.
        /// </summary>
        internal ByteBuffer6 AssignOrAppendRange(byte[] data, int start, int end)
        {
            return (this.state.y == 0) ? this.Assign(data, start, end - start) : this.AppendRange(data, start, end);
        }

        /// <summary>
        /// Only the other buffer's used bytes are added, taken from the copy that ToArray returns.
        /// </summary>
        internal ByteBuffer6 AppendBuffer(ByteBuffer6 other)
        {
            this.AppendBytes(other.ToArray());
            return this;
        }

        internal ByteBuffer6 AppendString(string text)
        {
            return this.AppendBytes(PemEncodingHelper.EncodeWithCharset(text, this.state.f));
        }

        internal ByteBuffer6 AppendBytes(byte[] data)
        {
            return this.AppendRange(data, 0, data.Length);
        }

        /// <summary>
        /// end is exclusive, so end - start bytes are written starting at the current length. A
        /// null data leaves the buffer unchanged.
        /// </summary>
        internal ByteBuffer6 AppendRange(byte[] data, int start, int end)
        {
            bool flag = data != null;
            if (flag)
            {
                int num = end - start;
                this.EnsureCapacity(num);
                Clock.c(data, start, this.buffer, this.state.y, num);
                this.state.y += num;
            }
            return this;
        }

        /// <summary>
        /// The number of bytes appended depends on IntToMinimalBytes, whereas AppendIntPair and
        /// AppendLong request a set size (8 for a long).
        /// </summary>
        internal ByteBuffer6 AppendInt(int value)
        {
            return this.AppendBytes(PemEncodingHelper.IntToMinimalBytes(value));
        }

        internal ByteBuffer6 AppendIntPair(int value, int size)
        {
            return this.AppendBytes(PemEncodingHelper.IntToBytesBigEndian(value, size));
        }

        internal ByteBuffer6 AppendLong(long value)
        {
            return this.AppendBytes(PemEncodingHelper.ToBytesOfSize(value, 8));
        }

        /// <summary>
        /// Grows the array first, then writes at the old length and advances the length by one.
        /// </summary>
        internal ByteBuffer6 AppendByte(byte value)
        {
            this.EnsureCapacity(1);
            byte[] array = this.buffer;
            int index = this.state.y;
            this.state.y = index + 1;
            array[index] = value;
            return this;
        }

        /// <summary>
        /// end is exclusive. Ranges that are empty, reversed or beyond the used length are ignored
        /// without error. For example, with length 10, RemoveRange(2, 5) hands bytes 5 to 9 to
        /// position 2 and leaves the length at 7.
        /// </summary>
        internal ByteBuffer6 RemoveRange(int start, int end)
        {
            bool flag = 0 <= start && start < end && end <= this.state.y;
            if (flag)
            {
                Clock.c(this.buffer, end, this.buffer, start, this.state.y - end);
                this.state.y -= end - start;
            }
            return this;
        }

        internal ByteBuffer6 RemoveFrom(int start)
        {
            return this.RemoveRange(start, this.state.y);
        }

        /// <summary>
        /// Replaces every occurrence at or after start, resuming the search just past each inserted
        /// newBytes so that newBytes containing oldBytes cannot loop. A start outside the used
        /// length, or an empty oldBytes (for which FindInBuffer reports -1), changes nothing.
        /// </summary>
        internal ByteBuffer6 ReplaceFrom(byte[] oldBytes, byte[] newBytes, int start)
        {
            bool flag = 0 > start || start >= this.state.y;
            if (!flag)
            {
                while (true)
                {
                    int num = this.FindInBuffer(oldBytes, start);
                    bool flag2 = num == -1;
                    if (flag2)
                    {
                        break;
                    }
                    // num2 is the end of the match, num3 is where the tail must begin and num4 is
                    // the change in length. For example, a 3-byte match at 4 replaced by 5 bytes
                    // moves the tail from 7 to 9 and grows the length by 2.
                    int num2 = num + oldBytes.Length;
                    int num3 = num + newBytes.Length;
                    int num4 = num3 - num2;
                    // When the replacement is shorter, num4 is negative and the array never grows.
                    this.EnsureCapacity(num4);
                    Clock.c(this.buffer, num2, this.buffer, num3, this.state.y - num2);
                    Clock.c(newBytes, 0, this.buffer, num, newBytes.Length);
                    start = num + newBytes.Length;
                    this.state.y += num4;
                }
            }
            return this;
        }

        internal ByteBuffer6 Replace(byte[] oldBytes, byte[] newBytes)
        {
            return this.ReplaceFrom(oldBytes, newBytes, 0);
        }

        /// <summary>
        /// Grows only when the used length plus extra exceeds the array, and then to a quarter more
        /// than needed. For example, length 200 with extra 100 needs 300, which is more than 256,
        /// so a 375-byte array takes the used bytes. An extra of zero or less never grows the
        /// array.
        /// </summary>
        private void EnsureCapacity(int extra)
        {
            int num = this.state.y + extra;
            bool flag = this.buffer.Length < num;
            if (flag)
            {
                byte[] array = new byte[num + num / 4];
                Clock.c(this.buffer, 0, array, 0, this.state.y);
                this.buffer = array;
                // The flag from SetFixedSize is checked only after the new array is already in
                // place.
                bool fixedSize = this.state.J;
                if (fixedSize)
                {
                    SymmetricCipher3.RunStateMachine(592, 578);
                }
            }
        }

        /// <summary>
        /// An empty prefix matches any array, and a null argument throws when its Length is read.
        /// </summary>
        internal static bool StartsWithBytes(byte[] data, byte[] prefix)
        {
            bool flag = data.Length < prefix.Length;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                for (int i = 0; i < prefix.Length; i++)
                {
                    bool flag2 = data[i] != prefix[i];
                    if (flag2)
                    {
                        result = false;
                        return result;
                    }
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Walks back from the last byte: i = 1 compares the final byte of data with the final byte
        /// of suffix.
        /// </summary>
        internal static bool EndsWithBytes(byte[] data, byte[] suffix)
        {
            bool flag = data.Length < suffix.Length;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                for (int i = 1; i <= suffix.Length; i++)
                {
                    bool flag2 = data[data.Length - i] != suffix[suffix.Length - i];
                    if (flag2)
                    {
                        result = false;
                        return result;
                    }
                }
                result = true;
            }
            return result;
        }

        internal static int FindFrom(byte[] data, byte[] pattern, int start)
        {
            return ByteBuffer6.SearchForward(data, pattern, start, data.Length);
        }

        /// <summary>
        /// end is exclusive and start is the first position tried. num is one past the last
        /// position where the whole pattern fits: end 10 with a 3-byte pattern gives num 8, so
        /// position 7 still covers bytes 7 to 9. An empty pattern, or one longer than end, gives
        /// -1; start is not checked against 0.
        /// </summary>
        internal static int SearchForward(byte[] data, byte[] pattern, int start, int end)
        {
            int num = end - pattern.Length + 1;
            bool flag = pattern.Length == 0 || num < 0;
            int result;
            if (flag)
            {
                result = -1;
            }
            else
            {
                // Compares the first byte on its own before the inner loop checks the rest.
                byte b = pattern[0];
                for (int i = start; i < num; i++)
                {
                    bool flag2 = data[i] == b;
                    if (flag2)
                    {
                        int j = 1;
                        while (j < pattern.Length)
                        {
                            bool flag3 = data[i + j] != pattern[j];
                            if (flag3)
                            {
                                break;
                            }
                            j++;
                        }
                        bool flag4 = j == pattern.Length;
                        if (flag4)
                        {
                            result = i;
                            return result;
                        }
                    }
                }
                result = -1;
            }
            return result;
        }

        internal static int IndexOfBytes(byte[] data, byte[] pattern)
        {
            return ByteBuffer6.SearchForward(data, pattern, 0, data.Length);
        }

        /// <summary>
        /// Bounded by the used length, unlike FindInRange, which takes end as given and so may
        /// reach unused bytes of the array.
        /// </summary>
        internal int FindInBuffer(byte[] pattern, int start)
        {
            return ByteBuffer6.SearchForward(this.buffer, pattern, start, this.state.y);
        }

        internal int FindInRange(byte[] pattern, int start, int end)
        {
            return ByteBuffer6.SearchForward(this.buffer, pattern, start, end);
        }

        internal int FindFirst(byte[] pattern)
        {
            return ByteBuffer6.SearchForward(this.buffer, pattern, 0, this.state.y);
        }

        /// <summary>
        /// start is the last index a match may cover and is moved back by pattern length minus 1 so
        /// the whole pattern fits; stop is exclusive. For example, start 9 with a 3-byte pattern
        /// and stop -1 scans positions 7 down to 0 and returns the rightmost match. An empty
        /// pattern throws at pattern[0].
        /// </summary>
        internal static int SearchBackward(byte[] data, byte[] pattern, int start, int stop)
        {
            start -= pattern.Length - 1;
            bool flag = start < 0;
            int result;
            if (flag)
            {
                result = -1;
            }
            else
            {
                byte b = pattern[0];
                for (int i = start; i > stop; i--)
                {
                    bool flag2 = data[i] == b;
                    if (flag2)
                    {
                        int j = 1;
                        while (j < pattern.Length)
                        {
                            bool flag3 = data[i + j] != pattern[j];
                            if (flag3)
                            {
                                break;
                            }
                            j++;
                        }
                        bool flag4 = j == pattern.Length;
                        if (flag4)
                        {
                            result = i;
                            return result;
                        }
                    }
                }
                result = -1;
            }
            return result;
        }

        internal static int LastIndexOfBytes(byte[] data, byte[] pattern)
        {
            return ByteBuffer6.SearchBackward(data, pattern, data.Length - 1, -1);
        }

        /// <summary>
        /// start is taken as given, so the search may reach past the used length.
        /// </summary>
        internal int FindLastFrom(byte[] pattern, int start)
        {
            return ByteBuffer6.SearchBackward(this.buffer, pattern, start, -1);
        }

        internal int FindLast(byte[] pattern)
        {
            return ByteBuffer6.SearchBackward(this.buffer, pattern, this.state.y - 1, -1);
        }

        /// <summary>
        /// The index is not checked against the used length; only the array bounds apply.
        /// </summary>
        internal byte ByteAt(int index)
        {
            return this.buffer[index];
        }

        /// <summary>
        /// Returns a new array holding just the used bytes, which callers can keep while the buffer
        /// changes.
        /// </summary>
        internal byte[] ToArray()
        {
            byte[] array = new byte[this.state.y];
            Clock.c(this.buffer, 0, array, 0, this.state.y);
            return array;
        }

        /// <summary>
        /// end is exclusive, and the range is not checked against the used length.
        /// </summary>
        internal byte[] GetRange(int start, int end)
        {
            byte[] array = new byte[end - start];
            Clock.c(this.buffer, start, array, 0, end - start);
            return array;
        }

        internal byte[] GetRangeFrom(int start)
        {
            return this.GetRange(start, this.state.y);
        }

        internal int GetLength()
        {
            return this.state.y;
        }

        /// <summary>
        /// Gives the backing array itself, which may be longer than GetLength and is replaced by
        /// later growth or by Assign. Callers must pair it with GetLength and not keep it across
        /// changes.
        /// </summary>
        internal byte[] GetBuffer()
        {
            return this.buffer;
        }

        /// <summary>
        /// Two nulls compare unequal, as does a null with any array.
        /// </summary>
        internal static bool ContentEquals(byte[] first, byte[] second)
        {
            bool flag = first == null || second == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                bool flag2 = first.Length != second.Length;
                if (flag2)
                {
                    result = false;
                }
                else
                {
                    for (int i = 0; i < first.Length; i++)
                    {
                        bool flag3 = first[i] != second[i];
                        if (flag3)
                        {
                            result = false;
                            return result;
                        }
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Negative offsets are treated as 0, and a count that overruns either array gives false
        /// instead of throwing. For example, arrays of 5 and 8 bytes with offsets 3 and 0 and count
        /// 3 give false, because only 2 bytes remain after offset 3.
        /// </summary>
        internal static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
        {
            bool flag = first == null || second == null;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                bool flag2 = firstOffset < 0;
                if (flag2)
                {
                    firstOffset = 0;
                }
                bool flag3 = secondOffset < 0;
                if (flag3)
                {
                    secondOffset = 0;
                }
                bool flag4 = first.Length - firstOffset < count || second.Length - secondOffset < count;
                if (flag4)
                {
                    result = false;
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        bool flag5 = first[firstOffset + i] != second[secondOffset + i];
                        if (flag5)
                        {
                            result = false;
                            return result;
                        }
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the index of the first equal candidate, or -1 if none matches; a null data never
        /// matches because ContentEquals treats null as unequal.
        /// </summary>
        internal static int IndexOfMatch(byte[] data, byte[][] candidates)
        {
            for (int i = 0; i < candidates.Length; i++)
            {
                bool flag = ByteBuffer6.ContentEquals(data, candidates[i]);
                if (flag)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Decodes the used bytes with DecodeRangeDefault and does not use the value SetEncoding
        /// placed in state.f, whereas DecodeAll does.
        /// </summary>
        public string ToText()
        {
            string result = PemEncodingHelper.DecodeRangeDefault(this.buffer, 0, this.state.y);
            return result;
        }

        /// <summary>
        /// end is exclusive and is not checked against the used length.
        /// </summary>
        public string GetTextRange(int start, int end)
        {
            return PemEncodingHelper.DecodeRangeWithCharset(this.buffer, start, end - start, this.state.f);
        }

        public string DecodeAll()
        {
            return PemEncodingHelper.DecodeRangeWithCharset(this.buffer, 0, this.state.y, this.state.f);
        }

        /// <summary>
        /// Within this class, y serves as the used length, J as the flag from SetFixedSize and f as
        /// the value passed to the text helpers.
        /// </summary>
        private StreamingCipher.BufferState state = new StreamingCipher.BufferState();

        private byte[] buffer;

        /// <summary>
        /// Stays -1 unless the capacity constructor sets it; only Clear reads it.
        /// </summary>
        private int fixedCapacity;
    }
}
