/*
 * Wraps a StringBuilder and adds chaining append methods, each returning this. It also adds range
 * operations that take an exclusive end index instead of a length. Byte input is read in two ways:
 * AppendByte casts a single byte to a char, while AppendBytes decodes UTF-8. ToByteArray encodes
 * through Asn1Codec.ByteConverter.EncodeDefault, so bytes that go in need not come out unchanged.
 * The search methods build the full string on every call.
 */
using System;
using System.Text;

namespace Ciphers
{
    internal class TextBuilder
    {
        private StringBuilder builder;

        /// <summary>
        /// Lowering Length cuts the text; raising it pads with '\0' characters, as StringBuilder
        /// does.
        /// </summary>
        public int Length
        {
            get
            {
                return builder.Length;
            }
            set
            {
                builder.Length = value;
            }
        }

        public char this[int index]
        {
            get
            {
                return builder[index];
            }
        }

        public TextBuilder(byte[] bytes)
            : this()
        {
            AppendBytes(bytes);
        }

        public TextBuilder(String text)
            : this()
        {
            AppendString(text);
        }

        public TextBuilder()
        {
            builder = new StringBuilder();
        }

        public TextBuilder(int capacity)
        {
            builder = new StringBuilder(capacity);
        }

        public void SetLength(int length)
        {
            Length = (length);
        }

        /// <summary>
        /// Byte 0xE9 becomes U+00E9 here, while AppendBytes would decode a lone 0xE9 as invalid
        /// UTF-8 and append U+FFFD.
        /// </summary>
        public virtual TextBuilder AppendByte(byte value)
        {
            builder.Append((char)value);
            return this;
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string, so null appends nothing here or in
        /// AppendBuilder.
        /// </summary>
        public virtual TextBuilder AppendObject(Object value)
        {
            return AppendString(Convert.ToString(value));
        }

        public virtual TextBuilder AppendBuilder(TextBuilder other)
        {
            return AppendString(Convert.ToString(other));
        }

        public virtual TextBuilder AppendBytes(byte[] bytes)
        {
            return AppendByteRange(bytes, 0, bytes.Length);
        }
        public virtual TextBuilder AppendByteRange(byte[] bytes, int offset, int count)
        {
            builder.Append(Encoding.UTF8.GetChars(bytes, offset, count));
            return this;
        }
        public virtual TextBuilder AppendString(String text)
        {
            builder.Append(text);
            return this;
        }
        public virtual TextBuilder AppendChar(char value)
        {
            builder.Append(value);
            return this;
        }
        public virtual TextBuilder InsertString(int index, String text)
        {
            builder.Insert(index, text);
            return this;
        }
        /// <summary>
        /// end is exclusive: on "abcdef", RemoveRange(1, 3) leaves "adef".
        /// </summary>
        public virtual TextBuilder RemoveRange(int start, int end)
        {
            builder.Remove(start, end - start);
            return this;
        }
        public virtual TextBuilder AppendCharRange(char[] chars, int offset, int count)
        {
            builder.Append(chars, offset, count);
            return this;
        }
        public char GetCharAt(int index)
        {
            return builder[index];
        }
        public void SetCharAt(int index, char value)
        {
            builder[index] = value;
        }
        public virtual byte[] ToByteArray()
        {
            return Asn1Codec.ByteConverter.EncodeDefault(ToString());
        }
        public override String ToString()
        {
            return builder.ToString();
        }
        /// <summary>
        /// Returns a new reversed builder and leaves this one unchanged.
        /// </summary>
        public TextBuilder Reverse()
        {
            char[] array = builder.ToString().ToCharArray();

            Array.Reverse(array);

            return new TextBuilder(new string(array));
        }
        public String Substring(int start, int length)
        {
            return builder.ToString(start, length);
        }
        public int IndexOf(String text)
        {
            return builder.ToString().IndexOf(text);
        }
        public int LastIndexOf(String text)
        {
            return builder.ToString().LastIndexOf(text);
        }
        public int IndexOfFrom(String text, int start)
        {
            return builder.ToString().IndexOf(text, start);
        }
        /// <summary>
        /// Acts only when 0 &lt;= start &lt; end &lt;= Length: "abcdef" with (1, 3, "X") becomes
        /// "aXdef". An empty or out-of-range span leaves the text as it is and does not insert
        /// text.
        /// </summary>
        public TextBuilder ReplaceRange(int start, int end, String text)
        {
            if (start >= 0 && start < end && end <= builder.Length)
            {
                builder.Remove(start, end - start);
                builder.Insert(start, text);
            }
            return this;
        }
    }
}
