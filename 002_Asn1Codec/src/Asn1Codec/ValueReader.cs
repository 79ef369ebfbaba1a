/*
 * Splits a string into successive items, each of which is one of four kinds: a counted literal
 * written as {n} then CRLF then n characters, a quoted string with backslash escapes, a
 * parenthesised group, or a bare word ending at a space. The text, an effective end index and a
 * shared position holder are set once by the constructor, and each ReadItem call advances the
 * position past one item and its single trailing space. HasMore tells callers when the input is
 * used up. Static helpers unescape and escape quoted text.
 */
namespace Asn1Codec
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    #endregion

    internal sealed class ValueReader
    {
        public const string NewLine = "\r\n";
        private const char OpenParen = '(';
        private const char CloseParen = ')';
        private const char Space = ' ';
        private const char OpenBrace = '{';
        private const char CloseBrace = '}';
        private const char Quote = '"';
        private const char Backslash = '\\';
        string text;
        /// <summary>
        /// Effective end of the input, which can be one less than text.Length when a closing
        /// parenthesis is trimmed.
        /// </summary>
        int length;
        ProviderLimits.ValueHolder position;

        /// <summary>
        /// Removes at most one leading '(' and one trailing ')'; for example "(a b)" gives "a b",
        /// and "(" gives "".
        /// </summary>
        static string StripParentheses(string value)
        {
            int start = 0;
            int end;
            if (start < value.Length && value[start] == '(') start++;
            end = value.Length;
            if (end > start && value[end - 1] == ')') end--;
            return value.Substring(start, end - start);
        }

        internal ValueReader(string value)
            : this(value, false)
        {
        }

        /// <summary>
        /// With stripParentheses, an outer '(' is skipped by starting at index 1 and a final ')' is
        /// hidden by shortening length, so the text is not copied.
        /// </summary>
        internal ValueReader(string value, bool stripParentheses)
        {
            position = new ProviderLimits.ValueHolder();
            position.Value = 0;
            text = value;
            length = value.Length;
            if (stripParentheses && length > 0)
            {
                if (value[0] == '(') position.Value++;
                if (value[length - 1] == ')') length--;
            }
        }

        internal string ReadValue()
        {
            return ReadItem(true);
        }

        /// <summary>
        /// Reading starts at the current position and skips any spaces before the item. The option
        /// argument is not read here.
        /// </summary>
        internal string ReadItem(bool option)
        {
            if (!HasMore()) return "";
            int end, start; char current; IEquatable<string> item; int close, count; object builder; int depth; IEnumerable<char> result;
            try
            {
                start = position.Value;
                do
                {
                    current = text[position.Value++];
                } while (current == ' ');
                if (current == '{')
                {
                    close = text.IndexOf('}', position.Value);
                    // The count comes from the text between the brace and '}'. For "{3}\r\nabc
                    // def": close=2 and count=3, so the position becomes 2+1+2+3=8, the item is
                    // "abc", and the space at 8 is skipped.
                    count = MailboxSession.ParseInt(text.Substring((start + 1), close - start - 1));
                    position.Value = close + 1 + NewLine.Length + count;
                    end = position.Value;
                    if (position.Value < length && text[position.Value] == ' ') position.Value++;
                    item = text.Substring(close + 1 + (NewLine.Length), end - close - 1 - NewLine.Length);
                }
                else if (current == '"')
                {
                    builder = new TextBuilder2();
                    // The helper stops on the closing quote, and adding 2 moves past that quote
                    // and one separator. The returned item has its escapes removed.
                    position.Value = CopyQuotedChars(text, position.Value, builder as TextBuilder2) + 2;
                    item = ((TextBuilder2)builder).ToText();
                }
                else if (current == '(')
                {
                    depth = 1;
                    while (depth != 0 && position.Value < length)
                    {
                        switch (text[position.Value++])
                        {
                            case '"':
                                // A quote inside a group is skipped up to the next quote that has
                                // no backslash before it, so a ')' inside a string does not close
                                // the group.
                                position.Value = text.IndexOf('"', position.Value);
                                while (text[position.Value - 1] == '\\') position.Value = text.IndexOf('"', position.Value + 1);
                                position.Value++;
                                break;
                            case '{':
                                close = text.IndexOf('}', position.Value);
                                // A literal inside a group is jumped over by its count, so any
                                // parentheses it contains are not counted.
                                count = MailboxSession.ParseInt(text.Substring(position.Value, close - position.Value)); position.Value = close + 1 + NewLine.Length + count;
                                break;
                            case '(':
                                depth++;
                                break;
                            case ')':
                                depth--;
                                break;
                        }
                    }
                    end = position.Value;
                    if (position.Value < length && text[position.Value] == ' ') position.Value++;
                    // The group is returned as raw text, including its outer parentheses.
                    item = text.Substring(start, end - start);
                }
                else
                {
                    position.Value = text.IndexOf(' ', position.Value) + 1;
                    // With no further space, IndexOf gives -1, so the position becomes 0 and is
                    // then moved to length+1. The item then runs to the end, and the position ends
                    // up past length.
                    if (position.Value == 0) position.Value = 1 + length;
                    item = text.Substring(start, position.Value - 1 - start);
                }
                result = item as string;
            }
            catch (Exception)
            {
                // Any failure, such as a bad count or a missing delimiter, uses up the rest of the
                // input and yields "".
                position.Value = length;
                result = "";
            }
            return (string)result;
        }

        /// <summary>
        /// The current position is ignored. The method returns the raw text between the last quote
        /// and the closest earlier quote that is not escaped, with escapes left in place. It
        /// returns "" on failure.
        /// </summary>
        internal string ReadQuoted()
        {
            int last, first; if (!HasMore()) return ("");
            try
            {
                last = text.LastIndexOf('"');
                first = text.LastIndexOf('"', last - 1);
                while (first > 0 && text[first - 1] == '\\') first = text.LastIndexOf('"', first - 1);
                return (text.Substring(first + 1, last - first - 1));
            }
            catch (Exception) { return (""); }
        }

        /// <summary>
        /// A backslash before '"' or '\' is dropped and only the escaped character is kept, while a
        /// backslash before any other character is kept along with that character. The return value
        /// is the index of the stopping quote, or value.Length.
        /// </summary>
        internal static int CopyQuotedChars(string value, int index, TextBuilder2 builder) { while (index < value.Length) { char current = value[index]; if (current == '"') break; if (current == '\\' && index < value.Length - 1) { index++; char next = value[index]; if (next != '"' && next != '\\') builder.Append(current); current = next; } builder.Append(current); index++; } return index; }

        /// <summary>
        /// When dropOuter is true, a quote or backslash at the first or last index is dropped
        /// rather than escaped. For example, "x" with its quotes becomes "\"x\"" when dropOuter is
        /// false, but plain "x" in quotes when it is true.
        /// </summary>
        internal static string EscapeAndQuote(string value, bool dropOuter) { TextBuilder2 builder = new TextBuilder2(); for (int index = 0; index < value.Length; index++) { char current = value[index]; if (current == '\\' || current == '"') { if (!dropOuter || (index != 0 && index + 1 != value.Length)) { builder.Append('\\'); } else { continue; } } builder.Append(current); } return ('"' + builder.ToText() + '"'); }

        internal bool HasMore() { return (position.Value < length); }
    }
}
