/*
 * Holds a growable byte buffer: the bytes live in state.e, and only the first state.K of them
 * count as contents. Appends go through EnsureCapacity, which reallocates with a quarter of extra
 * room, while the a overloads replace the contents outright. Text goes to and from bytes using the
 * encoding name held in encoding, which T can change. Static helpers compare arrays and search
 * forward or backward for a byte pattern. The instance searches, removals and replace-all apply
 * those helpers to the used bytes.
 */
namespace kwo170n {
    using System;
    using System.Security;
    sealed class ByteArrayBuilder {
        /// <summary>
        /// Encoding name passed to TextByteUtil by the text methods; each constructor sets it from
        /// a helper call, and T can override it.
        /// </summary>
        private string encoding;
        /// <summary>
        /// Stays -1 for growable builders; the size constructor records its size so that y can
        /// restore a buffer of that length after growth replaced it.
        /// </summary>
        int fixedSize;
        /// <summary>
        /// When set through Q, EnsureCapacity calls EkE.x after each reallocation.
        /// </summary>
        bool notifyOnGrow = false;
        /// <summary>
        /// state.e is the backing array and state.K is the count of used bytes; the array may be
        /// longer than K.
        /// </summary>
        private MelmeTro.TimerOps.Get.j state = new MelmeTro.TimerOps.Get.j();
        public void Q(bool b) {
            this.notifyOnGrow = b;
        }
        internal ByteArrayBuilder() {
            this.encoding = EncodingWebNameProxy.h<System.Text.Encoding>(TextByteUtil.u(), 564, 537);
            state.e = new Byte[256];
            this.fixedSize = -1;
        }
        internal ByteArrayBuilder(String text): this(TextByteUtil.HP(text)) {
        }
        internal ByteArrayBuilder(Byte[] data): this(data, 0, data.Length) {
        }
        /// <summary>
        /// Starts with a 256-byte buffer, which a keeps only if count is below 256; otherwise a
        /// takes the array from TextByteUtil.S.
        /// </summary>
        internal ByteArrayBuilder(Byte[] data, int offset, int count) {
            this.encoding = EncodingWebNameProxy.h<System.Text.Encoding>(TextByteUtil.u(), 586, 615);
            state.e = new Byte[256];
            this.fixedSize = -1;
            this.a(data, offset, count);
        }
        internal ByteArrayBuilder(int size) {
            this.encoding = EncodingWebNameProxy.h<System.Text.Encoding>(TextByteUtil.u(), 112, 93);
            state.e = new Byte[size];
            this.fixedSize = size;
        }
        internal ByteArrayBuilder T(String encodingName) {
            this.encoding = encodingName;
            return this;
        }
        /// <summary>
        /// Empties the builder by zeroing the length without clearing bytes; a fixed-size builder
        /// whose array has since grown or been swapped gets a fresh array of its original size.
        /// </summary>
        internal void y() {
            this.state.K = 0;
            if (this.fixedSize != -1 && state.e.Length != this.fixedSize)
                state.e = new Byte[this.fixedSize];
        }
        /// <summary>
        /// Replaces the contents rather than appending. The backing array is reused only when it is
        /// strictly longer than count. Otherwise it is swapped for the array from TextByteUtil.S.
        /// </summary>
        internal ByteArrayBuilder a(Byte[] data, int offset, int count) {
            if (state.e.Length > count)
                RMO.y(data, offset, state.e, 0, count);
            else state.e = TextByteUtil.S(data, offset, count);
            this.state.K = count;
            return this;
        }
        /// <summary>
        /// Both N and J replace the contents rather than append, starting at index 0 of data.
        /// </summary>
        internal ByteArrayBuilder N(Byte[] data, int count) {
            return this.a(data, 0, count);
        }
        internal ByteArrayBuilder J(Byte[] data) {
            return this.N(data, data.Length);
        }
        /// <summary>
        /// Encodes text with the current encoding name and replaces the contents with the result.
        /// </summary>
        internal ByteArrayBuilder w(String text) {
            return this.J(TextByteUtil.BK(text, encoding));
        }
        /// <summary>
        /// On an empty builder this replaces, so it may adopt the array from TextByteUtil.S;
        /// otherwise it appends.
        /// </summary>
        internal ByteArrayBuilder N(Byte[] data) {
            return state.K==0?this.J(data):this.m(data);
        }
        internal ByteArrayBuilder m(Byte[] data, int offset, int count) {
            // B takes an end index rather than a count, hence offset + count; for example, offset
            // 4 and count 3 copy data[4..6].
            return state.K==0?this.a(data, offset, count):this.B(data, offset, offset + count);
        }
        /// <summary>
        /// Appends a copy of other's used bytes only, not its spare capacity.
        /// </summary>
        internal ByteArrayBuilder P(ByteArrayBuilder other) {
            this.m(other.D());
            return this;
        }
        internal ByteArrayBuilder g(String text) {
            return this.m(TextByteUtil.BK(text, encoding));
        }
        /// <summary>
        /// Unlike N(Byte[]), this always appends into the existing buffer, even when it is empty.
        /// </summary>
        internal ByteArrayBuilder m(Byte[] data) {
            return this.B(data, 0, data.Length);
        }
        /// <summary>
        /// Copies data[start..end) after the used bytes; null data leaves the builder unchanged.
        /// Capacity is ensured before the copy so that the write stays inside the array.
        /// </summary>
        internal ByteArrayBuilder B(Byte[] data, int start, int end) {
            if (data != null) {
                int length = end - start;
                this.EnsureCapacity(length);
                RMO.y(data, start, state.e, state.K, length);
                this.state.K = this.state.K + length;
            }
            return this;
        }
        internal ByteArrayBuilder a(int value) {
            return this.m(TextByteUtil.HH(value));
        }
        internal ByteArrayBuilder u(int value, int length) {
            return this.m(TextByteUtil.g(value, length));
        }
        internal ByteArrayBuilder X(long value) {
            return this.m(TextByteUtil.BF(value, 8));
        }
        /// <summary>
        /// Reinterprets the bits as an int, so the bytes appended are the same as those from
        /// a(int).
        /// </summary>
        ByteArrayBuilder AppendUInt32(uint value) {
            return this.m(TextByteUtil.HH((int)value));
        }
        /// <summary>
        /// Growing by one first keeps the post-increment write inside the array.
        /// </summary>
        internal ByteArrayBuilder r(Byte value) {
            this.EnsureCapacity(1);
            state.e[this.state.K++] = value;
            return this;
        }
        /// <summary>
        /// Deletes bytes [start, end) by shifting the tail left. For example, K = 10 and w(2, 5)
        /// move bytes 5..9 to 2..6 and leave K = 7; an invalid or empty range does nothing.
        /// </summary>
        internal ByteArrayBuilder w(int start, int end) {
            if (0 <= start && start < end && end <= state.K) {
                RMO.y(state.e, end, state.e, start, state.K - end);
                this.state.K = this.state.K - (end - start);
            }
            return this;
        }
        /// <summary>
        /// Truncates the contents to start bytes.
        /// </summary>
        internal ByteArrayBuilder i(int start) {
            return this.w(start, state.K);
        }
        /// <summary>
        /// Replaces every match from start onward. The tail is moved first, so copying the
        /// replacement cannot overwrite bytes still needed. Scanning resumes after the inserted
        /// bytes, so a replacement containing the pattern is not matched again. Example: "aXb" with
        /// X replaced by YY gives found 1, tail moved from 2 to 3, growth 1, K 4.
        /// </summary>
        internal ByteArrayBuilder X(Byte[] pattern, Byte[] replacement, int start) {
            if (0 <= start && start < state.K) {
                for (;;) {
                    int found = this.O(pattern, start);
                    if (found == -1)
                        break;
                    int tailFrom = found + pattern.Length;
                    int tailTo = found + replacement.Length;
                    int growth = tailTo - tailFrom;
                    // growth is negative when the replacement is shorter; EnsureCapacity then
                    // allocates nothing.
                    EnsureCapacity(growth);
                    RMO.y(state.e, tailFrom, state.e, tailTo, state.K - tailFrom);
                    RMO.y(replacement, 0, state.e, found, replacement.Length);
                    start = found + replacement.Length;
                    this.state.K = this.state.K + growth;
                }
            }
            return this;
        }
        internal ByteArrayBuilder J(Byte[] pattern, Byte[] replacement) {
            return this.X(pattern, replacement, 0);
        }
        /// <summary>
        /// Example: K = 250 and extra = 10 give required 260, so the new array has 260 + 65 = 325
        /// bytes; only the used bytes are copied over.
        /// </summary>
        void EnsureCapacity(int extra) {
            int required = state.K + extra;
            if (state.e.Length < required) {
                Byte[] grown = new Byte[required + required / 4];
                RMO.y(state.e, 0, grown, 0, state.K);
                this.state.e = grown;
                if (this.notifyOnGrow) {
                    EkE.x(980, 'ά');
                }
            }
        }
        internal static bool D(Byte[] data, Byte[] prefix) {
            if (data.Length < prefix.Length)
                return false;
            
            for (int index = 0; index < prefix.Length; index++)
            {
                if (data[index] != prefix[index])
                    return false;
            }
            
            return true;
        }
        /// <summary>
        /// Compares from the last byte backward; index runs from 1 so that data.Length - index
        /// addresses the final element first.
        /// </summary>
        internal static bool S(Byte[] data, Byte[] suffix) {
            if (data.Length < suffix.Length)
                return false;
            
            for (int index = 1; index <= suffix.Length; index++)
            {
                if (data[data.Length-index] != suffix[suffix.Length-index])
                    return false;
            }
            
            return true;
        }
        internal static int D(Byte[] data, Byte[] pattern, int start) {
            return ByteArrayBuilder.C(data, pattern, start, data.Length);
        }
        /// <summary>
        /// Searches data[start..end) for the first full match. limit is one past the last position
        /// where a match still fits: for end 10 and a 3-byte pattern it is 8, so the last candidate
        /// is 7, covering 7..9. An empty pattern or a too-short range returns -1.
        /// </summary>
        internal static int C(Byte[] data, Byte[] pattern, int start, int end) {
            int limit = end - pattern.Length + 1;
            if (pattern.Length == 0 || limit < 0)
                return -1;
            
            Byte first = pattern[0];
            
            for (int position = start; position < limit; position++)
            {
                if (data[position] == first) {
                    int matched;
                    for (matched = 1; matched < pattern.Length; matched++)
                    {
                        if (data[position + matched] != pattern[matched])
                            break;
                    }
                    
                    if (matched == pattern.Length)
                        return position;
                }
            }
            
            return -1;
        }
        internal static int P(Byte[] data, Byte[] pattern) {
            return ByteArrayBuilder.C(data, pattern, 0, data.Length);
        }
        internal int O(Byte[] pattern, int start) {
            return ByteArrayBuilder.C(state.e, pattern, start, state.K);
        }
        /// <summary>
        /// The end index is supplied by the caller and is applied to the backing array as given.
        /// </summary>
        internal int C(Byte[] pattern, int start, int end) {
            return ByteArrayBuilder.C(state.e, pattern, start, end);
        }
        internal int Z(Byte[] pattern) {
            return ByteArrayBuilder.C(state.e, pattern, 0, state.K);
        }
        /// <summary>
        /// Backward search where start is the last byte a match may cover, so it is moved back by
        /// pattern.Length - 1 to the last possible match start; stop is exclusive. For a 10-byte
        /// array and a 3-byte pattern, i starts at 9, which becomes 7, and scans down to 0.
        /// </summary>
        internal static int Q(Byte[] data, Byte[] pattern, int start, int stop) {
            start -= pattern.Length - 1;
            if (start < 0)
                return -1;
            
            Byte first = pattern[0];
            
            for (int position = start; position > stop; position--)
            {
                if (data[position] == first) {
                    int matched;
                    for (matched = 1; matched < pattern.Length; matched++)
                    {
                        if (data[position + matched] != pattern[matched])
                            break;
                    }
                    
                    if (matched == pattern.Length)
                        return position;
                }
            }
            
            return -1;
        }
        internal static int i(Byte[] data, Byte[] pattern) {
            return ByteArrayBuilder.Q(data, pattern, data.Length - 1, -1);
        }
        internal int a(Byte[] pattern, int start) {
            return ByteArrayBuilder.Q(state.e, pattern, start, -1);
        }
        internal int TQ(Byte[] pattern) {
            // Scans backward from the last used byte, so spare capacity is ignored.
            return ByteArrayBuilder.Q(state.e, pattern, state.K - 1, -1);
        }
        internal Byte TT(int index) {
            return state.e[index];
        }
        /// <summary>
        /// Returns a new array trimmed to the used length, so later edits do not affect it.
        /// </summary>
        internal Byte[] D() {
            Byte[] copy = new Byte[state.K];
            RMO.y(state.e, 0, copy, 0, state.K);
            return copy;
        }
        internal Byte[] f(int start, int end) {
            Byte[] part = new Byte[end - start];
            RMO.y(state.e, start, part, 0, end - start);
            return part;
        }
        internal Byte[] Tc(int start) {
            return this.f(start, state.K);
        }
        internal int X() {
            return state.K;
        }
        /// <summary>
        /// Returns the backing array itself; only its first X() bytes are contents, and it may be
        /// replaced on the next growth.
        /// </summary>
        internal Byte[] C() {
            return state.e;
        }
        /// <summary>
        /// Null on either side gives false, as does any difference in length.
        /// </summary>
        internal static bool r(Byte[] first, Byte[] second) {
            if (first == null || second == null || first.Length != second.Length)
                return false;
            
            for (int index = 0; index < first.Length; index++)
            {
                if (first[index] != second[index])
                    return false;
            }
            
            return true;
        }
        /// <summary>
        /// Negative offsets are clamped to 0; the result is false when either array has fewer than
        /// length bytes left after its offset.
        /// </summary>
        internal static bool r(Byte[] first, int firstOffset, Byte[] second, int secondOffset, int length) {
            if (first == null || second == null)
                return false;
            if (firstOffset < 0)
                firstOffset = 0;
            if (secondOffset < 0)
                secondOffset = 0;
            if (first.Length - firstOffset < length || second.Length - secondOffset < length)
                return false;
            
            for (int index = 0; index < length; index++)
            {
                if (first[firstOffset + index] != second[secondOffset + index])
                    return false;
            }
            
            return true;
        }
        /// <summary>
        /// Returns the index of the first candidate exactly equal to data, or -1 when none matches.
        /// </summary>
        internal static int g(Byte[] data, Byte[][] candidates) {
            for (int index = 0; index < candidates.Length; index++)
            {
                if (r(data, candidates[index]))
                    return index;
            }
            
            return -1;
        }
        public string f() {
            return TextByteUtil.Sc(state.e, 0, state.K);
        }
        /// <summary>
        /// Decodes the bytes from index b up to c, exclusive, using the current encoding name.
        /// </summary>
        public string L(int b, int c) {
            return TextByteUtil.S(state.e, b, c-b, encoding);
        }
        public String H() {
            return TextByteUtil.S(state.e, 0, state.K, encoding);
        }
    }
}
