/*
 * Holds a growable byte sequence in which _length counts the valid bytes at the front of the
 * backing array in _data.Bytes, so only those bytes count as content. The Set*, Assign* and
 * Append* methods end in SetContent, AppendRange or AppendByte, and the append paths grow the
 * array through EnsureCapacity. Search, remove and replace work on that same array and length, and
 * the read methods copy out or decode the live range. Text conversions use the encoding name in
 * _encoding, which each constructor sets and WithEncoding replaces. Most mutators return the same
 * instance, so calls can be chained.
 */
namespace Ciphers
{
    using System.Text;

    internal sealed class ByteBuffer
    {
        /// <summary>
        /// Count of valid bytes from index 0; the backing array may be longer, and bytes past this
        /// point are leftovers that ToArray and the forward searches ignore.
        /// </summary>
        private int _length;

        // No point in converting the same string to bytes repeatedly
        private string _encoding;

        /// <summary>
        /// Carries the backing array (Bytes), the flag EnsureCapacity checks (IsFinal) and Count,
        /// the size Reset restores the array to; Count -1 means Reset keeps whatever array is
        /// current.
        /// </summary>
        private IncludeDirective.ReadChunk _data;

        /// <summary>
        /// Sets the flag that makes EnsureCapacity call CompositeEncoder.CollectGarbage after each
        /// reallocation.
        /// </summary>
        public void SetFixedSize( bool shouldLogMe ) => _data.IsFinal = shouldLogMe;

        /// <summary>
        /// Starts empty with a 256-byte array (1 &lt;&lt; 8) and Count -1, so the array may grow
        /// and Reset never shrinks it back.
        /// </summary>
        internal ByteBuffer()
        {
            _data = new IncludeDirective.ReadChunk();
            _encoding = FeedFetchState2.GetEncodingName<Encoding>(EncodingUtilities.GetDotNetVersionString(), 392, 430);
            _data.IsFinal = false;
            _data.Bytes = new byte[1 << 0x8];
            _data.Count = -1;
        }

        /// <summary>
        /// The string is turned into bytes by EncodingUtilities.EncodeUtf8, not by _encoding, and
        /// those bytes are then stored through SetContent.
        /// </summary>
        internal ByteBuffer(string value) : this(EncodingUtilities.EncodeUtf8(value)) { }
        internal ByteBuffer(byte[] value) : this(value, 0, value.Length) { }
        /// <summary>
        /// Sets up the same state as the parameterless constructor, then stores msglen bytes of
        /// value from srcoffset; a msglen of 256 or more replaces the 256-byte array with the one
        /// CopyRange returns.
        /// </summary>
        internal ByteBuffer(byte[] value, int srcoffset, int msglen)
        {
            _data = new IncludeDirective.ReadChunk();
            _encoding = FeedFetchState2.GetEncodingName<Encoding>(EncodingUtilities.GetDotNetVersionString(), 828, 794);
            _data.IsFinal = false;
            _data.Bytes = new byte[1 << 0x8];
            _data.Count = -1;

            SetContent(value, srcoffset, msglen);
        }

        /// <summary>
        /// Preallocates exactly size bytes but leaves _length at 0; recording size in Count makes
        /// Reset reallocate back to it, so a ByteBuffer(64) grown to a 125-byte array gets a fresh
        /// 64-byte array on Reset.
        /// </summary>
        internal ByteBuffer(int size)
        {
            _data = new IncludeDirective.ReadChunk();
            _encoding = FeedFetchState2.GetEncodingName<Encoding>(EncodingUtilities.GetDotNetVersionString(), 870, 832);
            _data.IsFinal = false;
            _data.Bytes = new byte[size];
            _data.Count = size;
        }

        /// <summary>
        /// Affects only later SetText, AppendText, ToText and ToTextRange calls; bytes already
        /// stored are not re-encoded.
        /// </summary>
        internal ByteBuffer WithEncoding(string encoding)
        {
            _encoding = encoding;

            return this as ByteBuffer;
        }


        /// <summary>
        /// Zeroes _length without clearing any bytes; only when Count was fixed by the size
        /// constructor and the array has since changed size is a new zeroed array of Count bytes
        /// put in its place.
        /// </summary>
        internal void Reset()
        {
            _length = 0;

            if( _data.Count != -1 && _data.Bytes.Length != _data.Count)
                _data.Bytes = new byte[_data.Count];
        }

        /// <summary>
        /// Overwrites from index 0, whatever the current content: when the array is strictly longer
        /// than msglen it is kept, otherwise it is replaced by CopyRange's result. With a 256-byte
        /// array, msglen 255 keeps the array while msglen 256 replaces it.
        /// </summary>
        internal ByteBuffer SetContent(byte[] value_data, int srcoffset, int msglen)
        {
            if (_data.Bytes.Length > msglen)
            {
                ArrayUtil.m(value_data, srcoffset, _data.Bytes, 0, msglen);
            }
            else
            {
                _data.Bytes = Asn1Codec.PemEncodingHelper.CopyRange(value_data, srcoffset, msglen) as byte[];
            }

            _length = msglen;
            var parent = this;
            return parent as ByteBuffer;
        }

        internal ByteBuffer SetPrefix(byte[] value_data, int msglen)
        {
            var parent = SetContent(value_data, 0, msglen);
            return (parent as ByteBuffer);
        }

        internal ByteBuffer SetBytes(byte[] value_data)
        {
            var parent = SetPrefix(value_data, value_data.Length);
            return (parent as ByteBuffer);
        }

        internal ByteBuffer SetText(string value_string)
        {
            var parent = SetBytes(Asn1Codec.PemEncodingHelper.EncodeWithCharset(value_string, _encoding));
            return (parent as ByteBuffer);
        }

        /// <summary>
        /// An empty buffer is overwritten through SetBytes, which can replace the array outright; a
        /// non-empty one is extended.
        /// </summary>
        internal ByteBuffer AssignOrAppend(byte[] value_data)
        {
            var parent = _length == 0 ? SetBytes(value_data) : AppendBytes(value_data);
            return parent as ByteBuffer;
        }

        /// <summary>
        /// AppendRange takes an end index rather than a count, so srcoffset + msglen is passed;
        /// srcoffset 4 and msglen 10 give end 14 and ten appended bytes.
        /// </summary>
        internal ByteBuffer AssignOrAppendRange(byte[] value_data, int srcoffset, int msglen)
        {
            var parent = _length == 0 ? SetContent(value_data, srcoffset, msglen) : AppendRange(value_data, srcoffset, srcoffset + msglen);
            return parent as ByteBuffer;
        }

        /// <summary>
        /// The other buffer's live bytes are taken out with ToArray first, so appending a buffer to
        /// itself works from a snapshot taken before growth.
        /// </summary>
        internal ByteBuffer AppendBuilder(ByteBuffer value_buffer)
        {
            AppendBytes(value_buffer.ToArray());

            ByteBuffer parent = this;
            return parent;
        }

        internal ByteBuffer AppendText(string value_string)
        {
            var parent = AppendBytes(Asn1Codec.PemEncodingHelper.EncodeWithCharset(value_string, _encoding));
            return parent as ByteBuffer;
        }

        internal ByteBuffer AppendBytes(byte[] value_data)
        {
            var parent = AppendRange(value_data, 0, value_data.Length);
            return parent as ByteBuffer;
        }

        /// <summary>
        /// The third parameter works as an exclusive end index: size = msglen - srcoffset, so
        /// (data, 2, 5) appends the three bytes at indexes 2, 3 and 4. A null array appends
        /// nothing, and capacity is checked before writing so that position _length lies inside the
        /// array.
        /// </summary>
        internal ByteBuffer AppendRange(byte[] value_data, int srcoffset, int msglen)
        {
            if (value_data != null)
            {
                var size = msglen - srcoffset;

                EnsureCapacity(size);
                ArrayUtil.m(value_data, srcoffset, _data.Bytes, _length, size);

                _length += size;
            }

            var parent = this;
            return parent as ByteBuffer;
        }

        /// <summary>
        /// The number of bytes added depends on IntToMinimalBytes, unlike AppendSpan, which passes
        /// an explicit size, and AppendLong, which always asks for 8.
        /// </summary>
        internal ByteBuffer AppendInt(int value_int)
        {
            var parent = AppendBytes(Asn1Codec.PemEncodingHelper.IntToMinimalBytes(value_int));
            return parent as ByteBuffer;
        }

        internal ByteBuffer AppendSpan(int value_int, int size)
        {
            var parent = AppendBytes(Asn1Codec.PemEncodingHelper.IntToBytesBigEndian(value_int, size));
            return parent as ByteBuffer;
        }

        internal ByteBuffer AppendLong(long value_long)
        {
            var parent = AppendBytes(Asn1Codec.PemEncodingHelper.ToBytesOfSize(value_long, 8));
            return parent as ByteBuffer;
        }

        /// <summary>
        /// EnsureCapacity(1) must run before the indexed store, because _length equals the array
        /// length when the array is full.
        /// </summary>
        internal ByteBuffer AppendByte(byte datum)
        {
            EnsureCapacity(1);

            _data.Bytes[_length++] = datum;

            var parent = this;
            return parent as ByteBuffer;
        }

        /// <summary>
        /// Moves the bytes after end down to begin and shortens the content by end - begin;
        /// RemoveRange(2, 5) on length 10 leaves length 7. A range that is empty, reversed or past
        /// _length leaves the buffer unchanged.
        /// </summary>
        internal ByteBuffer RemoveRange(int begin, int end)
        {
            if (begin >= 0 && begin < end && end <= _length)
            {
                ArrayUtil.m(_data.Bytes, end, _data.Bytes, begin, _length - end);
                _length -= end - begin;
            }

            var parent = this;
            return parent;
        }

        internal ByteBuffer RemoveFrom(int begin)
        {
            var parent = RemoveRange(begin, _length);
            return (parent as ByteBuffer);
        }

        /// <summary>
        /// Replaces every occurrence of oldvalue found at or after offset, searching only within
        /// the live length; an offset outside 0 to _length - 1 does nothing, and an empty oldvalue
        /// is never found, so the loop ends at once.
        /// </summary>
        internal ByteBuffer ReplaceAll(byte[] oldvalue, byte[] newvalue, int offset)
        {
            if (offset >= 0 && offset < _length)
            {
                while( true )
                {
                    var index = FindFrom(oldvalue, offset);
                    if (index == -1)
                        break;

                    var oldmemend = index + oldvalue.Length;
                    var newmemend = index + newvalue.Length;
                    var addbyte = newmemend - oldmemend;

                    // Growth is needed only when newvalue is longer than oldvalue; a zero or
                    // negative difference leaves the capacity alone.
                    EnsureCapacity(addbyte);

                    // The tail from oldmemend to _length is placed at newmemend before newvalue is
                    // written at index, so the tail keeps its bytes; replacing X at index 2 of
                    // abXcd with YZ puts cd at 4, then YZ at 2, and the length goes from 5 to 6.
                    ArrayUtil.m(_data.Bytes, oldmemend, _data.Bytes, newmemend, _length - oldmemend);
                    ArrayUtil.m(newvalue, 0, _data.Bytes, index, newvalue.Length);

                    // The search resumes after the inserted bytes, so a newvalue that contains
                    // oldvalue is not matched again and the loop cannot run forever.
                    offset = index + newvalue.Length;
                    _length += addbyte;
                }
            }

            var parent = this;
            return parent;
        }

        internal ByteBuffer Replace(byte[] oldvalue, byte[] newvalue)
        {
            var parent = ReplaceAll(oldvalue, newvalue, 0);
            return (parent as ByteBuffer);
        }

        /// <summary>
        /// Grows to the needed size plus a quarter, keeping the first _length bytes: length 250
        /// needing 10 more gives a minimum of 260 and a 325-byte array. A zero or negative request
        /// never reallocates.
        /// </summary>
        private void EnsureCapacity(int currentMemBytes)
        {
            var minimumMemory = _length + currentMemBytes;

            if (_data.Bytes.Length < minimumMemory)
            {
                var newBuffer = new byte[minimumMemory + (minimumMemory / 4)];

                ArrayUtil.m(_data.Bytes, 0, newBuffer, 0, _length);
                _data.Bytes = newBuffer;

                if( _data.IsFinal )
                    CompositeEncoder.CollectGarbage( 334, 287 );
            }
        }

        /// <summary>
        /// A match longer than the given array returns false; an empty match returns true.
        /// </summary>
        internal static bool StartsWith(byte[] givenDataBuffer, byte[] matchDataBuffer)
        {
            if (givenDataBuffer.Length < matchDataBuffer.Length)
                return false;

            for (var i = 0; i < matchDataBuffer.Length; i++)
            {
                if (givenDataBuffer[i] != matchDataBuffer[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Walks both arrays backward from their last byte: for {1,2,3,4} and {3,4}, i = 1 compares
        /// 4 with 4 and i = 2 compares 3 with 3.
        /// </summary>
        internal static bool EndsWith(byte[] givenDataBuffer, byte[] matchDataBuffer)
        {
            if (givenDataBuffer.Length < matchDataBuffer.Length)
                return false;

            for (var i = 1; i <= matchDataBuffer.Length; i++)
            {
                if (givenDataBuffer[(givenDataBuffer.Length - i)] != matchDataBuffer[(matchDataBuffer.Length - i)])
                    return false;
            }

            return true;
        }

        internal static int IndexOfFrom(byte[] buffer, byte[] match, int offset)
        {
            return FindSequence(buffer, match, offset, buffer.Length);
        }

        /// <summary>
        /// maxOffset is an exclusive end and scanmax is the first start at which match no longer
        /// fits: with maxOffset 10 and a 3-byte match, scanmax is 8 and starts 0 to 7 are tried. An
        /// empty match, or one longer than the range, returns -1. Each candidate is tested on its
        /// first byte before the inner loop compares the rest.
        /// </summary>
        internal static int FindSequence(byte[] buffer, byte[] match, int offset, int maxOffset)
        {
            var scanmax = maxOffset - match.Length + 1;

            if (match.Length == 0 || scanmax < 0)
                return -1;

            var matchb = match[0];
            for (var i = offset; i < scanmax; i++)
            {
                if (buffer[i] == matchb)
                {
                    var j = 1;
                    for (; j < match.Length && buffer[i + j] == match[j]; j++) ;

                    if (j == match.Length)
                        return i;
                }
            }

            return -1;
        }

        internal static int IndexOf(byte[] buffer, byte[] match)
        {
            return FindSequence(buffer, match, 0, buffer.Length);
        }

        /// <summary>
        /// Bounded by _length, so stale bytes past the content are never matched.
        /// </summary>
        internal int FindFrom(byte[] match, int offset)
        {
            return FindSequence(_data.Bytes, match, offset, _length);
        }

        /// <summary>
        /// The length argument becomes maxOffset, the exclusive end of the search in the backing
        /// array, not a count from offset.
        /// </summary>
        internal int FindInRange(byte[] buffer, int offset, int length)
        {
            return FindSequence(_data.Bytes, buffer, offset, length);
        }

        internal int FindFirst(byte[] match)
        {
            return FindSequence(_data.Bytes, match, 0, _length);
        }

        /// <summary>
        /// Searches backward: offset is the last index a match may cover, so it is moved back by
        /// match.Length - 1 to the last start that fits, and starts down to maxOffset + 1 are
        /// tried. Offset 9 with a 3-byte match starts at 7, and maxOffset -1 lets index 0 be tried.
        /// </summary>
        internal static int FindLast(byte[] buffer, byte[] match, int offset, int maxOffset)
        {
            offset -= (match.Length - 1);

            if (offset < 0)
                return -1;

            var matchb = match[0];
            for (var i = (offset); i > maxOffset; i--)
            {
                if (buffer[i] == matchb)
                {
                    var j = 1;
                    for (; j < match.Length && buffer[i + j] == match[j]; j++) ;

                    if (j == match.Length)
                        return i;
                }
            }

            return -1;
        }

        internal static int LastIndexOf(byte[] buffer, byte[] match)
        {
            return FindLast(buffer, match, (buffer.Length - 1), -1);
        }

        internal int LastIndexFrom(byte[] match, int offset)
        {
            return FindLast(_data.Bytes, match, offset, -1);
        }

        /// <summary>
        /// Starts from the last live byte, so only the content is searched.
        /// </summary>
        internal int LastIndex(byte[] match)
        {
            return FindLast(_data.Bytes, match, _length - 1, -1);
        }

        internal byte ByteAt(int offset)
        {
            var theByte = _data.Bytes[offset];
            return theByte;
        }

        // The names the writers and codecs call these members by.
        internal ByteBuffer I(byte[] value_data) { return AppendBytes(value_data); }

        internal ByteBuffer I(string value_string) { return AppendText(value_string); }

        /// <summary>
        /// Forwards to AppendRange, so the third argument is read there as an end index.
        /// </summary>
        internal ByteBuffer n(byte[] value_data, int srcoffset, int msglen) { return AppendRange(value_data, srcoffset, msglen); }

        internal byte[] B() { return ToArray(); }

        internal int U() { return GetLength(); }

        internal byte[] U(int begin, int end) { return Slice(begin, end); }

        internal ByteBuffer Append(byte[] value_data) { return AppendBytes(value_data); }

        internal ByteBuffer Append(byte[] value_data, int srcoffset, int msglen) { return AppendRange(value_data, srcoffset, msglen); }

        internal ByteBuffer Q(string value_string) { return AppendText(value_string); }

        internal ByteBuffer ar(byte datum) { return AppendByte(datum); }

        // one byte, as a stream's Write(int) gives it
        internal ByteBuffer D(int value) { return AppendByte((byte)value); }

        internal ByteBuffer g(byte[] value_data) { return SetBytes(value_data); }

        internal void O() { Reset(); }

        internal ByteBuffer i(int begin, int end) { return RemoveRange(begin, end); }

        internal ByteBuffer aa(int begin) { return RemoveFrom(begin); }

        internal byte[] ag(int begin) { return TailFrom(begin); }

        internal byte[] t() { return ToArray(); }

        internal byte[] GetRange(int begin, int end) { return Slice(begin, end); }

        internal byte aH(int offset) { return ByteAt(offset); }

        internal int aN(byte[] match) { return FindFirst(match); }

        internal int j(byte[] match, int offset) { return FindFrom(match, offset); }

        internal int @as(byte[] match) { return LastIndex(match); }

        internal string S() { return ToText(); }

        internal static bool A(byte[] array, int arrayoffset, byte[] otherArray, int otheroffset, int count) { return RegionEquals(array, arrayoffset, otherArray, otheroffset, count); }

        internal static bool F(byte[] givenDataBuffer, byte[] matchDataBuffer) { return EndsWith(givenDataBuffer, matchDataBuffer); }

        internal static bool m(byte[] givenDataBuffer, byte[] matchDataBuffer) { return StartsWith(givenDataBuffer, matchDataBuffer); }

        internal static bool r(byte[] array, byte[] otherArray) { return ContentEquals(array, otherArray); }

        internal static int Y(byte[] buffer, byte[] match) { return IndexOf(buffer, match); }

        // Call proxy: the hash of a stream's content
        internal static byte[] N<T0, T1>(T1 hash, T0 stream, int key1, int key2) where T0 : System.IO.Stream where T1 : System.Security.Cryptography.HashAlgorithm
        {
            // ComputeHash reads the stream from its current position to its end; the result
            // depends only on hash and stream.
            return hash.ComputeHash(stream);
        }

        /// <summary>
        /// The returned array holds exactly _length bytes and is separate from the backing array,
        /// so later writes to the buffer do not show in it.
        /// </summary>
        internal byte[] ToArray()
        {
            var result = new byte[_length];

            ArrayUtil.m(_data.Bytes, 0, result, 0, _length);

            return result;
        }

        /// <summary>
        /// begin is inclusive and end exclusive; an end below begin makes the array size negative,
        /// which throws.
        /// </summary>
        internal byte[] Slice(int begin, int end)
        {
            var result = new byte[end - begin];

            ArrayUtil.m(_data.Bytes, begin, result, 0, end - begin);

            return result;
        }

        internal byte[] TailFrom(int begin)
        {
            var result = Slice(begin, _length);
            return result;
        }

        internal int GetLength()
        {
            var result = _length;
            return result;
        }

        /// <summary>
        /// Returns the backing array itself, usually longer than the content, so pair it with
        /// GetLength; a later reallocation by EnsureCapacity, SetContent or Reset leaves this
        /// reference on the old array.
        /// </summary>
        internal byte[] GetBuffer()
        {
            return _data.Bytes;
        }

        /// <summary>
        /// A null on either side returns false, even when both are null.
        /// </summary>
        internal static bool ContentEquals(byte[] array, byte[] otherArray)
        {
            if (array == null || otherArray == null || array.Length != otherArray.Length)
                return false;

            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] != otherArray[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Negative offsets are raised to 0 rather than rejected, a count that runs past either
        /// array returns false, and a count of zero or less returns true without comparing.
        /// </summary>
        internal static bool RegionEquals(byte[] array, int arrayoffset, byte[] otherArray, int otheroffset, int count)
        {
            if (array == null || otherArray == null)
                return false;

            if(arrayoffset < 0)
                arrayoffset = 0;

            if (otheroffset < 0)
                otheroffset = 0;

            // Source array size vs destination array size
            if (array.Length - arrayoffset < count || otherArray.Length - otheroffset < count)
                return false;

            for (int n = 0; n < count; n++)
            {
                if (array[arrayoffset + n] != otherArray[otheroffset + n])
                    return false;
            }

            return true;
        }

        internal static int IndexOfAnyPattern(byte[] theArray, byte[][] arrayOfArrays)
        {
            for (int i = 0; i < arrayOfArrays.Length; i++)
            {
                // Entries are tested in order with ContentEquals, so the first equal one wins and
                // null entries never match.
                if (ContentEquals(theArray, arrayOfArrays[i]))
                    return i;
            }

            // Not found
            return -1;
        }

        /// <summary>
        /// Decodes the buffer's content as UTF-8 text
        /// </summary>
        public string ToRawText()
        {
            // Only the first _length bytes are decoded, by DecodeRangeDefault, which is not given
            // _encoding.
            object returnValue = Asn1Codec.PemEncodingHelper.DecodeRangeDefault(_data.Bytes, 0, _length);
            return returnValue as string;
        }

        /// <summary>
        /// Decodes a part of the buffer as text, using the buffer's encoding
        /// </summary>
        public string ToTextRange(int begin, int end)
        {
            // begin and end are indexes into the backing array; the end - begin bytes passed are
            // not checked against _length.
            object returnValue = Asn1Codec.PemEncodingHelper.DecodeRangeWithCharset(_data.Bytes, begin, end - begin, 
                _encoding);
            return (string)returnValue;
        }

        /// <summary>
        /// Decodes the buffer's content as text, using the buffer's encoding
        /// </summary>
        public string ToText()
        {
            object returnValue = Asn1Codec.PemEncodingHelper.DecodeRangeWithCharset(_data.Bytes, 0, _length, _encoding);
            return returnValue as string;
        }
    }
}
