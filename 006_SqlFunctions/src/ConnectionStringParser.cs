/*
 * Reads a connection string one pair per ReadNextPair call, using a character state machine. The
 * position persists between calls, and a null return means the text is used up. Keys end at '=',
 * with '==' standing for a literal '='. Values are either bare up to the pair separator, or quoted
 * in ' or " with the quote doubled inside. Null characters followed only by nulls or whitespace
 * are tolerated at the end. SetStrictMode and SetPairSeparator affect only pairs read after the
 * call.
 */
using System;

namespace SqlFunctions {
    internal class ConnectionStringParser {
        /// <summary>
        /// States of ReadNextPair's machine. The switch consumes the current character, and the
        /// block after it handles the value and end states for that same character.
        /// </summary>
        private const int StateStart = 1;
        private const int StateKey = 2;
        private const int StateEquals = 3;
        private const int StateValueStart = 4;
        private const int StateUnquotedValue = 5;
        private const int StateDoubleQuoted = 6;
        private const int StateDoubleQuoteEnd = 7;
        private const int StateSingleQuoted = 8;
        private const int StateSingleQuoteEnd = 9;
        private const int StateValueEnd = 10;
        private const int StateTrailingNull = 11;
        private const int StateKeyOnly = 12;

        private string text;
        private int position;
        private TextBuilder buffer;
        private bool strictMode = false;
        private char pairSeparator = ';';
        public ConnectionStringParser(string connectionString) {
            if (connectionString == null) {
                throw ErrorFactory.W("ConnectionStringException", "The connection string is invalid.", new object[0]);
            }
            this.text = connectionString;
            position = 0;
            buffer = new TextBuilder();
        }
        public void SetStrictMode(bool value) {
            strictMode = value;
        }
        public void SetPairSeparator(char separator) {
            pairSeparator = separator;
        }
        public ConnectionStringToken ReadNextPair() {
            // Returns null once position has reached the end of the text.
            if (position >= this.text.Length) {
                return null;
            }
            ConnectionStringToken token = new ConnectionStringToken();
            // The shared buffer is cleared for each pair; it carries the key text first, then the
            // value text.
            buffer.SetLength(0);
            int state = StateStart;
            int length = this.text.Length;
            char ch = '\0';
            while (position < length) {
                ch = this.text[position];
                switch (state) {
                case StateStart:
                    // Separators and whitespace before a key are skipped. A leading '=' moves to
                    // StateEquals with an empty buffer, so unless a second '=' follows, the empty
                    // key raises a syntax error.
                    if (pairSeparator != ch && !char.IsWhiteSpace(ch)) {
                        if (ch == '\0') {
                            state = StateTrailingNull;
                        } else if (ch == '=') {
                            state = StateEquals;
                        } else {
                            state = StateKey;
                            buffer.TO(ch);
                        }
                    }
                    break;
                case StateKey:
                    if (ch == '=') {
                        state = StateEquals;
                    } else if (strictMode && pairSeparator == ch) {
                        state = StateKeyOnly;
                        token.RawKey = TrimTrailing(buffer);
                        token.Key = Utilities.ToLowerInvariant2(token.RawKey);
                    } else {
                        buffer.TO(ch);
                    }
                    break;
                case StateEquals:
                    // A second '=' right after '=' is an escaped '=', so a==b=1 goes back to
                    // StateKey after a=. Any other character ends the key; it is not consumed here
                    // but handled as the value's first character by the StateValueStart block
                    // below.
                    if (ch == '=') {
                        state = StateKey;
                        buffer.TO('=');
                    } else {
                        // Trailing whitespace is trimmed from the raw key; leading whitespace was
                        // already skipped in StateStart.
                        token.RawKey = TrimTrailing(buffer);
                        token.Key = Utilities.ToLowerInvariant2(token.RawKey);
                        if (token.Key == null || token.Key.Length == 0) {
                            throw SyntaxError();
                        }
                        if (!IsValidKey(token.Key, pairSeparator)) {
                            throw ErrorFactory.W("ConnectionStringException", "Invalid connection string key name [{0}]", new object[] { token.Key });
                        }
                        buffer.SetLength(0);
                        state = StateValueStart;
                    }
                    break;
                // These states are handled after the switch, so a character can move into them and
                // still be processed in the same pass.
                case StateValueStart:
                case StateUnquotedValue:
                case StateValueEnd:
                    break;
                case StateDoubleQuoted:
                    if (ch == '"') {
                        state = StateDoubleQuoteEnd;
                    } else {
                        if (ch == '\0') {
                            throw SyntaxError();
                        }
                        buffer.TO(ch);
                    }
                    break;
                case StateDoubleQuoteEnd:
                    // A doubled quote stands for a literal quote and moves back to
                    // StateDoubleQuoted. Any other character closes the value and is then checked
                    // as StateValueEnd in the block below.
                    if (ch == '"') {
                        state = StateDoubleQuoted;
                        buffer.TO(ch);
                    } else {
                        token.Value = ExtractValue(buffer, false);
                        state = StateValueEnd;
                    }
                    break;
                case StateSingleQuoted:
                    if (ch == '\'') {
                        state = StateSingleQuoteEnd;
                    } else {
                        if (ch == '\0') {
                            throw SyntaxError();
                        }
                        buffer.TO(ch);
                    }
                    break;
                case StateSingleQuoteEnd:
                    if (ch == '\'') {
                        state = StateSingleQuoted;
                        buffer.TO(ch);
                    } else {
                        token.Value = ExtractValue(buffer, false);
                        state = StateValueEnd;
                    }
                    break;
                case StateTrailingNull:
                    // After a null character, only more nulls or whitespace may follow.
                    if (!(ch == 0 || char.IsWhiteSpace(ch))) {
                        throw SyntaxError();
                    }
                    break;
                default:
                    throw SyntaxError();
                }
                // An unquoted value runs up to the separator, which is left at position. A
                // separator or null right after '=' leaves Value null.
                if (state == StateUnquotedValue) {
                    if (pairSeparator == ch) {
                        break;
                    }
                    buffer.TO(ch);
                } else if (state == StateValueStart) {
                    if (ch == '\'') {
                        state = StateSingleQuoted;
                    } else if (ch == '"') {
                        state = StateDoubleQuoted;
                    } else {
                        if (pairSeparator == ch || ch == 0) {
                            break;
                        }
                        state = StateUnquotedValue;
                        buffer.TO(ch);
                    }
                } else if (state == StateValueEnd || state == StateKeyOnly) {
                    if (!char.IsWhiteSpace(ch)) {
                        if (pairSeparator == ch) {
                            break;
                        }
                        if (ch == '\0') {
                            state = StateTrailingNull;
                        } else {
                            throw SyntaxError();
                        }
                    }
                }
                position++;
            }
            // End-of-pair handling. Text holding only separators or whitespace gives a token with
            // null Key and Value. Ending inside a key is an error outside strict mode, and an open
            // quote is always an error. A trailing k= gives a null Value.
            switch (state) {
            case StateStart:
            case StateValueStart:
            case StateTrailingNull:
                break;
            case StateKey:
                if (!strictMode) {
                    throw SyntaxError();
                }
                token.RawKey = TrimTrailing(buffer);
                token.Key = Utilities.ToLowerInvariant2(token.RawKey);
                token.Value = null;
                break;
            case StateDoubleQuoted:
            case StateSingleQuoted:
                throw SyntaxError();
            case StateEquals:
                token.RawKey = TrimTrailing(buffer);
                token.Key = Utilities.ToLowerInvariant2(token.RawKey);
                if (token.Key == null || token.Key.Length <= 0) {
                    throw SyntaxError();
                }
                break;
            case StateUnquotedValue:
                // Unquoted values are trimmed at both ends, so ' a b ' becomes 'a b'. A value
                // whose last character is ' or " is rejected, though quotes earlier in the value
                // are kept.
                token.Value = ExtractValue(buffer, true);
                if (token.Value.Length > 0) {
                    char last = token.Value[token.Value.Length - 1];
                    if (last == '\'' || last == '"') {
                        throw SyntaxError();
                    }
                }
                break;
            case StateDoubleQuoteEnd:
            case StateSingleQuoteEnd:
            case StateValueEnd:
                token.Value = ExtractValue(buffer, false);
                break;
            case StateKeyOnly:
                token.Value = null;
                break;
            default:
                throw SyntaxError();
            }
            // Steps over the separator the loop stopped on, so the next call starts at the
            // following pair. When the loop ran to the end, position already equals the length.
            if (pairSeparator == ch && position < this.text.Length) {
                position++;
            }
            return token;
        }
        private Exception SyntaxError() {
            // The reported index is the position where parsing stopped.
            return ErrorFactory.W("ConnectionStringException", "Invalid connection string syntax at index [{0}]", new object[] { position });
        }
        private static string TrimTrailing(TextBuilder builder) {
            int end = builder.GetLength();
            while (0 < end && char.IsWhiteSpace(builder.CharAt(end - 1))) {
                end--;
            }
            return builder.Substring(0, end);
        }
        private static string ExtractValue(TextBuilder builder, bool trim) {
            int end = builder.GetLength();
            int start = 0;
            if (trim) {
                while (start < end && char.IsWhiteSpace(builder.CharAt(start))) {
                    start++;
                }
                while (start < end && char.IsWhiteSpace(builder.CharAt(end - 1))) {
                    end--;
                }
            }
            return builder.Substring(start, end - start);
        }
        private static bool IsValidKey(string key, char separator) {
            // A key may not be empty, start with the separator or whitespace, or contain a null
            // character.
            return key != null && 0 < key.Length && separator != key[0] && !char.IsWhiteSpace(key[0]) && -1 == key.IndexOf('\0');
        }
    }
}
