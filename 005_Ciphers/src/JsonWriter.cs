using MelmeTro;
using System.Data.Common;

namespace Ciphers
{
    /// <summary>
    /// Builds JSON text by appending to one buffer; needsSeparator records whether the last token
    /// was a complete value, so the next value, property or container gets a leading comma.
    /// </summary>
    internal sealed class JsonWriter
    {
        public JsonWriter StartObject()
        {
            if (this.needsSeparator)
            {
                this.buffer.AppendChar(',');
            }
            this.buffer.AppendChar('{');
            // An opened object has no member yet, so its first property must not be preceded by a
            // comma.
            this.needsSeparator = false;
            return this;
        }

        public JsonWriter EndObject()
        {
            this.buffer.AppendChar('}');
            // A closed object counts as a finished value, so a following sibling gets a comma.
            this.needsSeparator = true;
            return this;
        }

        public JsonWriter StartArray()
        {
            if (this.needsSeparator)
            {
                this.buffer.AppendChar(',');
            }
            this.buffer.AppendChar('[');
            this.needsSeparator = false;
            return this;
        }

        public JsonWriter EndArray()
        {
            this.buffer.AppendChar(']');
            this.needsSeparator = true;
            return this;
        }

        public JsonWriter WriteString(string value)
        {
            return this.WriteString(value, true);
        }

        public JsonWriter WriteString(string value, bool quote)
        {
            if (this.needsSeparator)
            {
                this.buffer.AppendChar(',');
            }
            // With quote false the text is appended exactly as given, so the caller must supply
            // valid JSON.
            this.buffer.AppendString(quote ? ExpressionEvaluator.lt(value) : value);
            this.needsSeparator = true;
            return this;
        }

        public JsonWriter WriteProperty(string name, string value)
        {
            return this.WritePropertyValue(name, value, true);
        }

        public JsonWriter WritePropertyValue(string name, string value, bool quote)
        {
            return this.WritePropertyName(name).WriteValue(value, quote);
        }

        public JsonWriter WritePropertyName(string name)
        {
            if (this.needsSeparator)
            {
                this.buffer.AppendChar(',');
            }
            // Cleared after the comma so the value written right after the colon does not get a
            // comma of its own.
            this.needsSeparator = false;
            this.buffer.AppendString(ExpressionEvaluator.lt(name));
            this.buffer.AppendChar(':');
            return this;
        }

        public JsonWriter WriteValue(string value, bool quote)
        {
            // A null value becomes the JSON literal null whether or not quoting was requested.
            if (value == null)
            {
                this.buffer.AppendString("null");
            }
            else
            {
                this.buffer.AppendString(quote ? JsonWriter.FormatValue(value) : value);
            }
            this.needsSeparator = true;
            return this;
        }

        public JsonWriter WriteRaw(string json)
        {
            if (this.needsSeparator)
            {
                this.buffer.AppendChar(',');
            }
            // WriteRaw treats the whole fragment as one complete value, so the flag ends up set.
            this.needsSeparator = false;
            this.buffer.AppendString(json);
            this.needsSeparator = true;
            return this;
        }

        public JsonWriter Reset()
        {
            this.needsSeparator = false;
            this.buffer.SetLength(0);
            return this;
        }

        public override string ToString()
        {
            return this.buffer.ToString();
        }

        private static string FormatValue(string value)
        {
            if (value == null)
            {
                return "null";
            }
            // An empty string is written as two quote characters rather than passed to the quoting
            // helper.
            if (value.Length <= 0)
            {
                return "\"\"";
            }
            return ExpressionEvaluator.lt(value);
        }

        private bool needsSeparator = false;

        private TextBuilder buffer = new TextBuilder();
        internal static bool IsDefaultPortValue(System.Uri uri, int key1, int key2)
        {
            return uri.IsDefaultPort;
        }
    }


}
