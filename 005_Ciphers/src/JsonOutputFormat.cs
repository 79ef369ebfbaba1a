/*
 * Moves item attributes to and from JSON. ReadFrom loads the whole stream into one string and
 * hands it to a JsonTextReader built with this object as its sink. The reader's callbacks arrive
 * through the Asn1Codec.IItemWriter members and fill the context's output item: OnStartTag resets
 * primaryBuffer, AppendText collects value text, and EndValue stores it or pushes the item. Errors
 * raised inside callbacks are parked in lastError and rethrown once parsing returns. WriteTo goes
 * the other way, writing the input item's attributes, or those matching a prefix, as one flat
 * object whose values are all JSON strings.
 */
using System;
using System.Globalization;
using System.IO;

using MelmeTro;

namespace Ciphers
{
    internal sealed class JsonOutputFormat : FeedFormatHandler, IJsonEventSink, Asn1Codec.IItemWriter
    {
        /// <summary>
        /// The explicit interface members only forward: WriteStart to AppendText, WriteEnd to
        /// EndValue, WriteIndexed to SetError, WriteText to OnEndTag and WriteComment to
        /// OnStartTag.
        /// </summary>
        void Asn1Codec.IItemWriter.WriteStart(string c) { this.AppendText(c); }
        void Asn1Codec.IItemWriter.WriteEnd(string c) { this.EndValue(c); }
        void Asn1Codec.IItemWriter.WriteIndexed(int c, string d) { this.SetError(c, d); }
        void Asn1Codec.IItemWriter.WriteText(string c) { this.OnEndTag(c); }
        void Asn1Codec.IItemWriter.WriteComment(string c) { this.OnStartTag(c); }
        /// <summary>
        /// Must run before reading, because AppendText and EndValue use primaryBuffer, and ReadFrom
        /// treats any error still stored in lastError as a failure.
        /// </summary>
        public override void Initialize()
        {
            lastError = null;
            primaryBuffer = new TextBuilder();
        }

        public override void ReadFrom(StreamReader reader)
        {
            RequireContext();

            Asn1Codec.JsonTextReader navigator = new Asn1Codec.JsonTextReader(this, new object());
            navigator.SetUseCustomAwtEventQueue(false);
            navigator.SetCommentFlag(false);

            char[] buffer = new char[1024];
            TextBuilder text = new TextBuilder();

            int count = 0;
            try
            {
                // Reads blocks of up to 1024 characters until a read returns 0, so the parser is
                // given the complete document at once.
                while ((count = PatternFilter2.ReadBlock<TextReader>(reader, buffer, 0, 1024, '\u0327', 849)) > 0)
                {
                    text.AppendCharRange(buffer, 0, count);
                }
            }
            catch (Exception)
            {
                // Any read failure becomes one generic mirorel:read error, and the original exception
                // is dropped.
                throw new MIRORELException("mirorel:read", "Unable to read from the file.");
            }

            // Parsing happens in this one call, and callbacks record failures instead of throwing,
            // so the check below is what surfaces them, keeping only the message.
            navigator.AppendText(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(text, 631, 616));

            if (lastError != null) { throw new MIRORELException("mirorel:read", lastError.Message); }
        }

        public override void WriteTo(StreamWriter writer)
        {
            RequireContext();

            object item = GetContext().GetInputItem();

            try
            {
                TeaBlockCipher.WriteText<string, TextWriter>(writer, "{", '\u0017', '@');
                object prefix = ((MIRORELItem)item).GetAttr("prefix");

                string[] names = new string[0];
                if (prefix is string && !ObjectStack.AreStringsEqual<string, string>((string)prefix, "", 567, 585))
                {
                    // A prefix without a colon gets ":*" appended, so "dc" becomes "dc:*"; a
                    // prefix that already has a colon is passed through as given.
                    if (((string)prefix).IndexOf(':') == -1) { prefix = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>((string)prefix, ":*", 235, 144); }
                    names = ((MIRORELItem)item).ListAttrs((string)prefix); // prefix matching
                }
                else { names = ((MIRORELItem)item).ListAttrs(); } // return all attributes

                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i], value = "";

                    if (i > 0) { writer.Write(','); }

                    int count = ((MIRORELItem)item).GetAttrCount(name);
                    if (count > 1)
                    {
                        // write all attribute instances
                        for (int n = 0; n < count; n++)
                        {
                            if (n > 0) { writer.Write(','); }

                            // Repeated attributes are stored under 1-based suffixed names, so an
                            // attribute "tag" with count 2 is written as two properties, "tag#1"
                            // and "tag#2", not as an array.
                            object indexedName = FeedSource.ConcatParts<object, object, object>(name, "#", n + 1, '\u03D4', 902);
                            value = ((MIRORELItem)item).GetAttr((string)indexedName);
                            WriteProperty(writer, (string)indexedName, value);
                        }
                    }
                    else
                    {
                        // write only attribute
                        value = ((MIRORELItem)item).GetAttr(name);
                        WriteProperty(writer, name, value);
                    }
                }

                writer.Write("}");
            }
            catch (Exception)
            {
                // Any failure while writing is reported as mirorel:write, and the original
                // exception is dropped.
                throw new MIRORELException("mirorel:write", "Unable to write to file.");
            }
        }

        private static void WriteProperty(StreamWriter writer, string name, string value)
        {
            // Every value is written as a JSON string, even a number, and a null value comes out
            // as an empty string through Escape.
            writer.Write('"');
            TeaBlockCipher.WriteText<string, TextWriter>(writer, Escape(name), '\u0388', '\u03DF');
            writer.Write('"');
            TeaBlockCipher.WriteText<string, TextWriter>(writer, ":", '\u0175', '\u0122');
            writer.Write('"');
            writer.Write(Escape(value));
            writer.Write('"');
        }

        private static string Escape(string text)
        {
            TextBuilder builder = null;

            // Null and empty input both give EmptyValue.
            if (text == null || ObjectStack.AreStringsEqual<string, string>(text, "", 17, 111)) { return EmptyValue; }

            // start marks the first character of the current run of plain characters and run
            // counts them. The run is copied in one piece when a special character or the end is
            // reached: for a"b, "a" is flushed, the escaped quote is appended, and "b" is copied
            // after the loop.
            int start = 0;
            int run = 0;

            for (int index = 0; index < AtomFeedWriter3.GetStringLength<string>(text, '\u00DF', 163); ++index)
            {
                char ch = KeyParser.GetCharAt<string>(text, index, 959, '\u03B9');

                if (ch == '\r' || ch == '\t' || ch == '"' || ch == '\'' || ch == '<' || ch == '>' || ch == '\\' || ch == '\n' || ch == '\f' || ch == '\b' || ch < ' ')
                {
                    // The builder is created only on the first character that needs escaping, and
                    // every character the switch or the control-character branch handles passes
                    // this check first.
                    if (builder == null) { builder = new TextBuilder(); }
                    if (run > 0) { builder.AppendCharRange(FirstElement.ConvertToChars<string>(text, 795, '\u0327'), start, run); }
                    start = index + 1;
                    run = 0;
                }

                switch (ch)
                {
                    case '\b': builder.AppendString("\\b"); continue;
                    case '\t': builder.AppendString("\\t"); continue;
                    case '\n': builder.AppendString("\\n"); continue;
                    case '\f': builder.AppendString("\\f"); continue;
                    case '\r': builder.AppendString("\\r"); continue;
                    case '"': builder.AppendString("\\"); builder.AppendChar('"'); continue;
                    case '\'':
                    case '<':
                    case '>': AppendUnicodeEscape(builder, ch); continue;
                    case '\\': builder.AppendString("\\\\"); continue;
                }

                if (ch < ' ') { AppendUnicodeEscape(builder, ch); }
                else { run++; }
            }

            if (builder == null) { return text; }

            if (run > 0) { builder.AppendCharRange(text.ToCharArray(), start, run); }

            return builder.ToString();
        }

        private static string Unescape(string text)
        {
            TextBuilder builder = new TextBuilder();

            // Only string values come quoted; numbers, true, false and null come as they stand.
            if (text.Length > 1 && text[0] == '"') text = ByteConverter.Substring(text, 1, AtomFeedWriter3.GetStringLength<string>(text, '\u00A6', 218) - 1);

            // One backslash sets escaped and the next character clears it, so a doubled backslash
            // gives one backslash, while a lone trailing backslash adds nothing.
            bool escaped = false;
            for (int i = 0; i < text.Length; ++i)
            {
                char ch = KeyParser.GetCharAt<string>(text, i, 701, '\u02BB');

                if (ch == '\\')
                {
                    if (escaped)
                    {
                        builder.AppendString("\\");
                        escaped = false;
                    }
                    else
                    {
                        escaped = true;
                    }

                    continue;
                }

                if (escaped)
                {
                    switch (ch)
                    {
                        case '"':
                        case '\'':
                        case '/': builder.AppendChar(ch); break;
                        case 'b': builder.AppendChar('\b'); break;
                        case 'f': builder.AppendChar('\f'); break;
                        case 'n': builder.AppendChar('\n'); break;
                        case 'r': builder.AppendChar('\r'); break;
                        case 't': builder.AppendChar('\t'); break;

                        default:
                            if (ch != 'u' || i + 4 >= AtomFeedWriter3.GetStringLength<string>(text, '\u0377', 779)) { throw new MIRORELException("mirorel:read", "Bad escape character."); }
                            string hex = ByteConverter.Substring(text, i + 1, i + 5);
                            builder.AppendChar((char)SmallBlockCipher.ParseInt<string, IFormatProvider>(hex, NumberStyles.HexNumber, SequenceEncoder2.GetInvariantCulture(44, 97), 191, 157));
                            i += 4;
                            break;
                    }

                    escaped = false;
                    continue;
                }

                builder.AppendChar(ch);
            }

            return builder.ToString();
        }

        private static void AppendUnicodeEscape(TextBuilder builder, char ch)
        {
            builder.AppendString("\\u");
            builder.AppendString(FeedNode.FormatText<string>("{0:x4}", new object[] { (int)ch }, 400, 400));
        }

        public void AppendText(string text)
        {
            try
            {
                // Failures are stored rather than thrown, so they surface from ReadFrom after
                // parsing.
                primaryBuffer.AppendString(text);
            }
            catch (Exception e)
            {
                lastError = e;
            }
        }

        private static string jsonTagName = "json";

        public void EndValue(string name)
        {
            object context = GetContext();
            try
            {
                // A name matching "json" after TransformValue closes the current item with
                // PushItem. Any other name becomes an output attribute whose value is the
                // unescaped text collected since the last OnStartTag.
                if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(name, 525, 535), jsonTagName, 6, 120)) { ((MIRORELContext)context).PushItem(); }
                else { ((MIRORELContext)context).SetOutput(name, Unescape(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(primaryBuffer, 808, 823))); }
            }
            catch (Exception e)
            {
                lastError = e;
            }
        }

        public void SetError(int code, string message)
        {
            // Builds a message of the form code:message, replacing any earlier stored error.
            lastError = new MIRORELException("mirorel:read", FeedSource.ConcatParts<object, object, object>(code, ":", message, '\u0363', 817));
        }

        public void OnEndTag(string name)
        {

        }

        public void OnStartTag(string name)
        {
            object context = GetContext();
            // Each start tag begins a fresh value buffer, and a name matching "StartTag" clears
            // every attribute of the output item; failures there are ignored.
            primaryBuffer = new TextBuilder();

            try
            {
                if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(name, 880, 874), "StartTag", 592, 558)) { ((MIRORELContext)context).GetOutputItem().ClearAttrs("*"); }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Holds the latest failure from a callback; ReadFrom never clears it, only Initialize
        /// does.
        /// </summary>
        private Exception lastError = null;
        private static string EmptyValue = "";
    }
}
