using System;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// Wraps a StringBuilder and offers helpers to append text, characters
    /// and bytes decoded with the default encoding.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class TextBuilder
    {
        private StringBuilder buffer;

        [System.Runtime.CompilerServices.SpecialName]
        public int GetLength()
        {
            return buffer.Length;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetLength(int value)
        {
            // A shorter value truncates. A longer value pads with '\0' characters, as
            // StringBuilder.Length does.
            buffer.Length = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public char GetItem(int index)
        {
            // Throws IndexOutOfRangeException outside 0..Length-1.
            return buffer[index];
        }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="ovrrde">The initial text of this instance.</param>
        public TextBuilder(string ovrrde) : this()
            => this.Append(ovrrde);

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public TextBuilder() => this.buffer = new StringBuilder();

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public TextBuilder(int capacity) => this.buffer = new StringBuilder(capacity);

        /// <summary>
        /// Sets this instance's length.
        /// </summary>
        /// <param name="length">The length to set this instance to.</param>
        public void Truncate(int length) => this.SetLength(length);

        /// <summary>
        /// Appends a byte to this instance.
        /// </summary>
        /// <param name="value">The byte to append to this instance.</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder AppendByte(byte value)
        {
            // StringBuilder.Append(byte) appends the decimal text, so 65 adds "65", not "A". Use
            // AppendBytes to decode bytes as characters.
            this.buffer.Append(value);

            return this;
        }

        /// <summary>
        /// Appends an object to this instance.
        /// </summary>
        /// <param name="ovrrde">The object to append to this instance.</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder AppendObject(object ovrrde)
        {
            // A null argument throws NullReferenceException from the ToString call.
            return Append(ovrrde.ToString());
        }

        /// <summary>
        /// Appends a TextBuilder to this instance.
        /// </summary>
        /// <param name="ovrrde">The TextBuilder to append to this instance.</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder AppendBuilder(TextBuilder ovrrde)
        {
            return Append(ovrrde.ToString());
        }

        /// <summary>
        /// Appends an array of bytes to this instance.
        /// </summary>
        /// <param name="bytes">The array of bytes to append to this instance.</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder AppendBytes(byte[] bytes)
        {
            return AppendByteRange(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Appends an array of bytes to this instance.
        /// </summary>
        /// <param name="bytes">The array of bytes to append to this instance.</param>
        /// <param name="offset">The offset into the array of bytes to start appending from.</param>
        /// <param name="count">The number of bytes to append.</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder AppendByteRange(byte[] bytes, int offset, int count)
        {
            // Each call decodes on its own with the default ANSI code page. No decoder state is
            // kept, so a multi-byte character must not be split across calls.
            this.buffer.Append(StringUtil.DefaultEncoding().GetChars(bytes, offset, count));

            return this;
        }

        /// <summary>
        /// Appends a string to this instance.
        /// </summary>
        /// <param name="ovrrde">The string to append to this instance.</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder Append(string ovrrde)
        {
            // A null string appends nothing.
            this.buffer.Append(ovrrde);

            return this;
        }

        // TO is the name the callers use for the appends.
        public TextBuilder TO(string value) => Append(value);
        public TextBuilder TO(char value) => AppendChar(value);
        public TextBuilder TO(TextBuilder value) => AppendBuilder(value);
        public TextBuilder TO(object value) => AppendObject(value);
        public int W() => GetLength();
        public void h(int length) => SetLength(length);
        public TextBuilder Append(char value) => AppendChar(value);
        public TextBuilder Append(object value) => AppendObject(value);

        /// <summary>
        /// Appends a character to this instance.
        /// </summary>
        /// <param name="value">The character to append to this instance.</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder AppendChar(char value)
        {
            this.buffer.Append(value);

            return this;
        }

        /// <summary>
        /// Inserts a string into this instance at a specified position.
        /// </summary>
        /// <param name="ovrrde">The string to insert into this instance.</param>
        /// <param name="position">The character position in this instance where <paramref name="ovrrde" /> should be inserted.</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder Insert(int position, string ovrrde)
        {
            this.buffer.Insert(position, ovrrde);

            return this;
        }

        /// <summary>
        /// Removes a section from this instance.
        /// </summary>
        /// <param name="start">The start position in this instance from where to begin removing</param>
        /// <param name="end">The end position in this instance from where to stop removing</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder RemoveRange(int start, int end)
        {
            // end is exclusive. For example, RemoveRange(2, 5) removes the three characters at
            // positions 2, 3 and 4.
            this.buffer.Remove(start, end - start);

            return this;
        }

        /// <summary>
        /// Appends an array of characters to this instance.
        /// </summary>
        /// <param name="chars">The array of characters to append to this instance.</param>
        /// <returns>This instance.</returns>
        public virtual TextBuilder AppendCharRange(char[] chars, int offset, int count)
        {
            this.buffer.Append(chars, offset, count);

            return this;
        }

        /// <summary>
        /// Gets the character at a specified position.
        /// </summary>
        /// <param name="index">The position in this instance to get the character from.</param>
        /// <returns>A character represeting the character at the <paramref name="index" /> position.</returns>
        public char CharAt(int index)
        {
            return this.buffer[index];
        }

        /// <summary>
        /// Returns a copy of this instance as a byte array.
        /// </summary>
        /// <returns>A byte array representation of this instance.</returns>
        public virtual byte[] ToBytes()
        {
            // Encodes with the default ANSI code page, so characters it cannot represent are
            // replaced.
            return StringUtil.GetDefaultBytes(this.ToString());
        }

        /// <summary>
        /// Returns the value of this instance.
        /// </summary>
        /// <returns>The value of this instance.</returns>
        public override string ToString()
        {
            return this.buffer.ToString();
        }

        /// <summary>
        /// Returns a new builder and leaves this one unchanged. It reverses UTF-16 code units one
        /// by one.
        /// </summary>
        public TextBuilder Reverse()
        {
            char[] chars = this.buffer.ToString().ToCharArray();
            Array.Reverse(chars);

            return new TextBuilder(new string(chars));
        }

        public string Substring(int startIndex, int length)
        {
            // length is a character count, unlike SubstringRange, which takes an end index.
            return this.buffer.ToString(startIndex, length);
        }

        public int LastIndexOf2(string value)
        {
            // Uses the current culture's comparison, as string.LastIndexOf(string) does. Returns
            // -1 when the value is not found.
            return this.buffer.ToString().LastIndexOf(value);
        }
    }
}
