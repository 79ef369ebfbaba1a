using System;

namespace SqlFunctions {
    /// <summary>
    /// Growable byte buffer: only the first count bytes are valid, and the array may be longer.
    /// </summary>
    internal sealed class ByteBuilder {
        private byte[] buffer;
        private int count;
        private int resetSize;
        private string encodingName = ByteUtils.GetDefaultEncoding().WebName;
        private bool collectGarbage = false;

        /// <summary>
        /// resetSize -1 means Reset keeps the current array instead of reallocating.
        /// </summary>
        internal ByteBuilder() {
            buffer = new byte[256];
            resetSize = -1;
        }

        internal ByteBuilder(byte[] data) : this(data, 0, data.Length) {
        }

        internal ByteBuilder(byte[] data, int offset, int size) {
            buffer = new byte[256];
            resetSize = -1;
            Replace(data, offset, size);
        }

        internal ByteBuilder SetEncoding(string name) {
            encodingName = name;
            return this;
        }

        internal void Reset() {
            count = 0;
            // With a resetSize set, an array of another length is replaced so a large buffer is
            // not kept after Reset.
            if (resetSize != -1 && buffer.Length != resetSize) {
                buffer = new byte[resetSize];
            }
        }

        /// <summary>
        /// Reuses the array only when it is longer than size; otherwise the array becomes an exact
        /// copy, so its length equals size.
        /// </summary>
        internal ByteBuilder Replace(byte[] data, int offset, int size) {
            if (buffer.Length > size) {
                ArrayUtils.Copy(data, offset, buffer, 0, size);
            } else {
                buffer = ByteUtils.CopyRange(data, offset, size);
            }
            count = size;
            return this;
        }

        internal ByteBuilder ReplaceWithLength(byte[] data, int size) {
            return Replace(data, 0, size);
        }

        internal ByteBuilder SetContent(byte[] data) {
            return ReplaceWithLength(data, data.Length);
        }

        internal ByteBuilder SetText(string text) {
            return SetContent(ByteUtils.GetBytes(text, encodingName));
        }

        internal ByteBuilder AppendOrSet(byte[] data) {
            return count == 0 ? SetContent(data) : AppendBytes(data);
        }

        internal ByteBuilder AppendRange(byte[] data, int offset, int size) {
            return count == 0 ? Replace(data, offset, size) : AppendSegment(data, offset, offset + size);
        }

        internal ByteBuilder AppendText(string text) {
            return AppendBytes(ByteUtils.GetBytes(text, encodingName));
        }

        internal ByteBuilder AppendBytes(byte[] data) {
            return AppendSegment(data, 0, data.Length);
        }

        /// <summary>
        /// The third argument is an end index, not a length: size is end - start. A null array is
        /// ignored.
        /// </summary>
        internal ByteBuilder AppendSegment(byte[] data, int start, int end) {
            if (data != null) {
                int size = end - start;
                EnsureCapacity(size);
                ArrayUtils.Copy(data, start, buffer, count, size);
                count += size;
            }
            return this;
        }

        internal ByteBuilder AppendInt32(int value) {
            return AppendBytes(ByteUtils.Int32ToBytes(value));
        }

        internal ByteBuilder AppendByte(byte value) {
            EnsureCapacity(1);
            buffer[count++] = value;
            return this;
        }

        /// <summary>
        /// end is exclusive; an invalid range is ignored. With count 10, RemoveRange(2, 5) shifts
        /// bytes 5..9 down and leaves count 7.
        /// </summary>
        internal ByteBuilder RemoveRange(int start, int end) {
            if (!(0 > start || start >= end || end > count)) {
                ArrayUtils.Copy(buffer, end, buffer, start, count - end);
                count -= end - start;
            }
            return this;
        }

        /// <summary>
        /// Grows to required plus a quarter: needing 300 bytes gives a 375-byte array, so repeated
        /// appends copy less often.
        /// </summary>
        private void EnsureCapacity(int extra) {
            int required = count + extra;
            if (buffer.Length < required) {
                byte[] grown = new byte[required + required / 4];
                ArrayUtils.Copy(buffer, 0, grown, 0, count);
                buffer = grown;
                if (collectGarbage) {
                    GC.Collect();
                }
            }
        }

        internal static bool StartsWith(byte[] data, byte[] prefix) {
            if (data.Length < prefix.Length) {
                return false;
            }
            for (int index = 0; index < prefix.Length; index++) {
                if (data[index] != prefix[index]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares from the end: index 1 is the last byte of each array.
        /// </summary>
        internal static bool EndsWith(byte[] data, byte[] suffix) {
            if (data.Length < suffix.Length) {
                return false;
            }
            for (int index = 1; index <= suffix.Length; index++) {
                if (data[data.Length - index] != suffix[suffix.Length - index]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// end is exclusive. last is the first position where the pattern no longer fits: end 10
        /// and a 3-byte pattern give last 8, so positions up to 7 are tried. An empty pattern gives
        /// -1.
        /// </summary>
        internal static int SearchForward(byte[] data, byte[] pattern, int start, int end) {
            int last = end - pattern.Length + 1;
            if (pattern.Length == 0 || last < 0) {
                return -1;
            }
            byte first = pattern[0];
            for (int position = start; position < last; position++) {
                if (data[position] == first) {
                    int matched = 1;
                    while (matched < pattern.Length && data[position + matched] == pattern[matched]) {
                        matched++;
                    }
                    if (matched == pattern.Length) {
                        return position;
                    }
                }
            }
            return -1;
        }

        internal static int IndexOf(byte[] data, byte[] pattern) {
            return SearchForward(data, pattern, 0, data.Length);
        }

        internal int FindFrom(byte[] pattern, int start) {
            return SearchForward(buffer, pattern, start, count);
        }

        internal int Find(byte[] pattern) {
            return SearchForward(buffer, pattern, 0, count);
        }

        /// <summary>
        /// start is moved back so a match starting there still fits; stop is exclusive, so
        /// LastIndexOf passes -1 to include position 0.
        /// </summary>
        internal static int SearchBackward(byte[] data, byte[] pattern, int start, int stop) {
            start -= pattern.Length - 1;
            if (start < 0) {
                return -1;
            }
            byte first = pattern[0];
            for (int position = start; position > stop; position--) {
                if (data[position] == first) {
                    int matched = 1;
                    while (matched < pattern.Length && data[position + matched] == pattern[matched]) {
                        matched++;
                    }
                    if (matched == pattern.Length) {
                        return position;
                    }
                }
            }
            return -1;
        }

        internal static int LastIndexOf(byte[] data, byte[] pattern) {
            return SearchBackward(data, pattern, data.Length - 1, -1);
        }

        internal byte ByteAt(int index) {
            return buffer[index];
        }

        internal byte[] ToArray() {
            byte[] result = new byte[count];
            ArrayUtils.Copy(buffer, 0, result, 0, count);
            return result;
        }

        /// <summary>
        /// end is exclusive; the result has end - start bytes.
        /// </summary>
        internal byte[] Slice(int start, int end) {
            byte[] result = new byte[end - start];
            ArrayUtils.Copy(buffer, start, result, 0, end - start);
            return result;
        }

        internal int Length() {
            return count;
        }

        /// <summary>
        /// Returns the internal array itself; only the first Length() bytes are valid.
        /// </summary>
        internal byte[] GetBuffer() {
            return buffer;
        }

        /// <summary>
        /// Two nulls compare as not equal.
        /// </summary>
        internal static bool ContentEquals(byte[] first, byte[] second) {
            if (first == null || second == null || first.Length != second.Length) {
                return false;
            }
            for (int index = 0; index < first.Length; index++) {
                if (first[index] != second[index]) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Negative offsets are treated as 0; a range running past either array gives false instead
        /// of an exception.
        /// </summary>
        internal static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int size) {
            if (first == null || second == null) {
                return false;
            }
            if (firstOffset < 0) {
                firstOffset = 0;
            }
            if (secondOffset < 0) {
                secondOffset = 0;
            }
            if (first.Length - firstOffset < size || second.Length - secondOffset < size) {
                return false;
            }
            for (int index = 0; index < size; index++) {
                if (first[firstOffset + index] != second[secondOffset + index]) {
                    return false;
                }
            }
            return true;
        }

        public string ToText() {
            return ByteUtils.GetString(buffer, 0, count);
        }

        public string ToTextWithEncoding() {
            return ByteUtils.GetString(buffer, 0, count, encodingName);
        }
    }
}
