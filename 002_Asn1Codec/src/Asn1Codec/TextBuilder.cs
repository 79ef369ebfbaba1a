using System;
using System.Text;

namespace Asn1Codec
{
    /// <summary>
    /// String buffer class replacement for Java StringBuilder Type: (<see cref="System.Text.StringBuilder" /> ).
    /// </summary>
    public class TextBuilder
    {
        /// <summary>
        /// Setting a larger Length pads with '\0' characters. Setting a smaller one cuts the text.
        /// </summary>
        public int Length { get => builder.Length; set => builder.Length = value; }
        [System.Runtime.CompilerServices.IndexerName("s")]
        public char this[int index] => builder[index];
        public TextBuilder(byte[] value) : this() { Append(value); }
        public TextBuilder(string value) : this() { Append(value); }
        /// <summary>
        /// Every constructor replaces this initial instance. The int constructor does so to apply
        /// the capacity.
        /// </summary>
        private System.Text.StringBuilder builder = new System.Text.StringBuilder();

        public TextBuilder() { builder = new System.Text.StringBuilder(); }
        public TextBuilder(int capacity) { builder = new System.Text.StringBuilder(capacity); }
        public void SetLength(int value)
        {
            Length = value;
        }

        /// <summary>
        /// Appends the decimal text of the specified byte to this sequence.
        /// </summary>
        /// <param name="value">value a <code>byte</code>.</param>
        /// <returns><see cref="TextBuilder" /> this sequence</returns>
        public virtual TextBuilder Append(byte value)
        {
            builder.Append(value);
            return this;
        }

        /// <summary>
        /// Appends the string representation of the Object argument.
        /// </summary>
        /// <param name="value"></param>
        /// <returns><see cref="TextBuilder" /> this sequence</returns>
        public virtual TextBuilder Append(object value)
        {
            return Append(ValueHelper2.ConvertToString<object>(value, '!', 2));
        }

        /// <summary>
        /// Appends the contents of the specified buffer to this sequence.
        /// </summary>
        /// <param name="value">The <see cref="TextBuilder" /> to append.</param>
        /// <returns><see cref="TextBuilder" /> this sequence</returns>
        public virtual TextBuilder Append(TextBuilder value)
        {
            return Append(ValueHelper2.ConvertToString<object>(value, 'ƿ', 412));
        }

        /// <summary>
        /// Appends the specified byte array to this character sequence,
        /// decoded with the system default encoding.
        /// </summary>
        /// <param name="value">An array of raw binary bytes.</param>
        /// <returns><see cref="TextBuilder" /> this sequence.</returns>
        public virtual TextBuilder Append(byte[] value)
        {
            return AppendBytesRange(value, 0, value.Length);
        }

        /// <summary>
        /// Appends the specified byte subarray to this character sequence,
        /// decoded with the system default encoding.
        /// </summary>
        /// <param name="value">The bytes to be appended.</param>
        /// <param name="offset">The index of the first byte.</param>
        /// <param name="length">The number of bytes appended.</param>
        /// <returns><see cref="TextBuilder" /> this sequence.</returns>
        public virtual TextBuilder AppendBytesRange(byte[] value, int offset, int length)
        {
            // Decodes with the system default code page, so non-ASCII bytes depend on the machine.
            builder.Append(ByteConverter.ReadSchemaColumns().GetString(value, offset, length));
            return this;
        }

        /// <summary>
        /// Appends the specified string to this character sequence.
        /// </summary>
        /// <param name="value">string</param>
        /// <returns><see cref="TextBuilder" /> this sequence</returns>
        public virtual TextBuilder Append(string value)
        {
            builder.Append(value);
            return this;
        }
        /// <summary>
        /// Appends the <see cref="System.Char"/> argument to this sequence.
        /// The length of this sequence increases by <code>1</code>.
        /// </summary>
        /// <param name="value">A <see cref="System.Char" />.</param>
        /// <returns><see cref="TextBuilder" /> this sequence</returns>
        public virtual TextBuilder Append(char value)
        {
            builder.Append(value);
            return this;
        }

        /// <summary>
        /// Converts to a string representing the data in this sequence.
        /// </summary>
        /// <returns> a string representation of this sequence of characters.</returns>
        public override string ToString()
        {
            return builder.ToString();
        }

        /// <summary>
        /// Inserts the value at the specified index.
        /// </summary>
        /// <param name="start">The index to insert at.</param>
        /// <param name="value">The value to insert.</param>
        /// <returns><see cref="TextBuilder" /> this sequence</returns>
        public virtual TextBuilder InsertString(int start, string value)
        {
            builder.Insert(start, value);
            return this;
        }

        /// <summary>
        /// Removes the characters in a substring of this sequence.
        /// </summary>
        /// <param name="start">The beginning index, inclusive.</param>
        /// <param name="end">The ending index, exclusive.</param>
        /// <returns><see cref="TextBuilder" /> this sequence</returns>
        public virtual TextBuilder RemoveBetween(int start, int end)
        {
            // Takes an end index, not a count, and converts it to the count StringBuilder.Remove
            // expects.
            builder.Remove(start, end - start);
            return this;
        }

        /// <summary>
        /// Appends a range of characters from the specified array.
        /// </summary>
        /// <param name="value">The characters to append.</param>
        /// <param name="start">The index of the first character.</param>
        /// <param name="count">The number of characters to append.</param>
        /// <returns><see cref="TextBuilder" /> this sequence</returns>
        public virtual TextBuilder AppendCharsRange(char[] value, int start, int count)
        {
            builder.Append(value, start, count);
            return this;
        }

        /// <summary>
        /// Returns the character at the specified index in this character sequence.
        /// </summary>
        /// <param name="index">The index to be returned</param>
        /// <returns>The character at the index specified.</returns>
        public char GetCharAt(int index)
        {
            return builder[index];
        }

        /// <summary>
        /// Set's the character at the specified index to the char value.
        /// </summary>
        /// <param name="index">The index of the character to be set.</param>
        /// <param name="value">
        /// The value of the new character at the index specified.
        /// </param>
        public void SetCharAt(int index, char value)
        {
            builder[index] = value;
        }

        /// <summary>
        /// Get's the value of the current buffer encoded with the system default encoding.
        /// </summary>
        /// <returns>byte[]</returns>
        public virtual byte[] ToBytes()
        {
            // Encodes with the system default code page, the same one AppendBytesRange decodes
            // with.
            return ByteConverter.EncodeDefault(ValueHelper2.ConvertToString<object>(this, '͌', 879));
        }

        /// <summary>
        /// Returns a new buffer holding the characters of this one in reverse order.
        /// </summary>
        public TextBuilder Reverse()
        {
            // Reverses UTF-16 code units one by one, so a surrogate pair comes out in swapped
            // order. This buffer is left unchanged.
            var b = builder.ToString().ToCharArray();
            Array.Reverse(b);
            return new TextBuilder(new string(b));
        }

        /// <summary>
        /// Returns a new String that contains a subsequence of characters
        /// currently contained in this sequence.
        /// </summary>
        /// <param name="start">The beginning index, inclusive.</param>
        /// <param name="length">The number of characters.</param>
        /// <returns>The new string.</returns>
        public String SubstringBetween(int start, int length)
        {
            return builder.ToString(start, length);
        }

        /// <summary>
        /// Returns the index within this string of the first occurrence of the specified string.
        /// </summary>
        /// <param name="value">The <see cref="System.String"/> value to find.</param>
        /// <returns>The index of the first occurrence of the specified string.</returns>
        public int IndexOf(string value)
        {
            return builder.ToString().IndexOf(value);
        }

        /// <summary>
        /// Returns the index within this string of the last occurrence of the specified string.
        /// </summary>
        /// <param name="value">The <see cref="System.String"/> value to find.</param>
        /// <returns>The index of the last occurrence of the specified string.</returns>
        public int LastIndexOf(string value)
        {
            return builder.ToString().LastIndexOf(value);
        }

        /// <summary>
        /// Returns the index within this string of the first occurrence of the
        /// specified substring, starting at the specified index.
        /// If no such value of k exists, then -1 is returned.
        /// </summary>
        /// <param name="value">The <see cref="System.String"/> value to find.</param>
        /// <param name="index">The index to start searching from.</param>
        /// <returns>The index of the first occurrence of the specified substring,
        /// starting at the specified index.</returns>
        public int IndexOfFrom(string value, int index)
        {
            return builder.ToString().IndexOf(value, index);
        }

        /// <summary>
        /// Destructive method that removes the range of values specified and 
        /// inserts in the buffer the specified value.
        /// </summary>
        /// <param name="start">The starting index in the range to remove.</param>
        /// <param name="end">The terminating index in the range to remove.</param>
        /// <param name="value">The value to insert.</param>
        /// <returns><see cref="TextBuilder" /> this sequence</returns>
        public TextBuilder ReplaceRange(int start, int end, string value)
        {
            TextBuilder sb = this;

            // An invalid or empty range, with start below 0, start not below end, or end past
            // Length, leaves the buffer unchanged rather than throwing, and value is not inserted.
            if (!(start < 0 || start >= end || end > sb.Length))
            {
                sb.RemoveBetween(start, end);
                sb.InsertString(start, value);
            }
            return this;
        }
    }
}
