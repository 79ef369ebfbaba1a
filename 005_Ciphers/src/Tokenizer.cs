/*
 * Splits an expression string into tokens, one token per call, keeping all progress in a single
 * ParserState value that holds the text, a read index, the type of the last token and behavior
 * flags. Each Tokenize call starts at the saved index and skips whitespace. It then gathers a run
 * of letters, digits, '.' and '@', a one- or two-character symbol, or, when flag bit 1 is set, the
 * contents of a quoted string. The keywords "true" and "false" come back as "1" and "0". Parse
 * calls Tokenize in a loop until it returns an empty string, writing each token and turning an
 * ExpressionException into an error message.
 */
namespace Ciphers
{
    using System;

    /// <summary>
    /// Splits an expression into tokens.
    /// </summary>
    internal sealed class Tokenizer
    {

        #region Constants

        // Token types
        public const int StateUnset = -1;

        /// <summary>
        /// Type given to a token that starts with any character other than a letter, digit, '.',
        /// '@' or whitespace; such a token is one or two characters long.
        /// </summary>
        public const int StateOperand = 1;

        /// <summary>
        /// Type given to a token that starts with a letter, digit, '.' or '@'; letters and digits
        /// may mix within it, so "ab12" is one token.
        /// </summary>
        public const int StateOperator = 2;

        /// <summary>
        /// Type given when a closing quote ends a token that had no type yet.
        /// </summary>
        public const int StateDone = 3;

        // Quote states
        private const int QuoteNone = 0;
        private const int QuoteSingle = 1;
        private const int QuoteDouble = 2;
        /// <summary>
        /// The escape states follow a backslash inside quotes: the next character is appended as is
        /// and the state falls back to its quote.
        /// </summary>
        private const int EscapeSingle = 3;
        private const int EscapeDouble = 4;

        #endregion

        #region Fields

        /// <summary>
        /// A mutable struct field, so writes such as state.Position++ change this tokenizer's own
        /// copy in place.
        /// </summary>
        private ParserState state;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new tokenizer.
        /// </summary>
        /// <param name="text">The text to tokenize.</param>
        public Tokenizer(string text)
            : this(text, 0)
        {
        }

        /// <summary>
        /// Creates a new tokenizer with behavior flags.
        /// </summary>
        /// <param name="text">The text to tokenize.</param>
        /// <param name="flags">Flags that modify tokenizer behavior.</param>
        public Tokenizer(string text, int flags)
        {
            state.Flags = 0;
            state.Text = text;
            state.Position = 0;
            // Starts unset, so CurrentState reports StateUnset before the first Tokenize call.
            state.TokenType = StateUnset;
            state.Flags = flags;
        }

        #endregion

        #region Core Methods

        /// <summary>
        /// Retrieves the next token and returns its contents.
        /// </summary>
        /// <returns>The contents of the next token.</returns>
        public string Tokenize()
        {
            // Null or empty text is returned as is, with the position and type left untouched.
            if (string.IsNullOrEmpty(state.Text))
            {
                return state.Text;
            }

            // Cleared on each call so that the first significant character decides the new token's
            // type.
            state.TokenType = StateUnset;
            TextBuilder builder = new TextBuilder();
            int quote = QuoteNone;

            while (state.Position < state.Text.Length)
            {
                char c = state.Text[state.Position];
                bool handled = false;

                // Bit 1 of the flags turns on quoted-string handling; the one-argument constructor
                // leaves it off.
                if ((state.Flags & 1) != 0)
                {
                    if (quote == QuoteNone)
                    {
                        if (c == '\'')
                        {
                            quote = QuoteSingle;
                        }
                        else if (c == '"')
                        {
                            quote = QuoteDouble;
                        }
                        handled = quote != QuoteNone;
                    }
                    else
                    {
                        handled = true;
                        // The backslash itself is not appended; it only switches to the escape
                        // state, so an escaped quote lands in the token instead of closing it.
                        if (c == '\\' && quote != EscapeSingle && quote != EscapeDouble)
                        {
                            quote = quote == QuoteSingle ? EscapeSingle : EscapeDouble;
                        }
                        else
                        {
                            if ((quote == QuoteSingle && c == '\'') || (quote == QuoteDouble && c == '"'))
                            {
                                // Moves past the closing quote here, because this return skips the
                                // increment at the bottom of the loop.
                                state.Position++;
                                if (state.TokenType == StateUnset)
                                {
                                    state.TokenType = StateDone;
                                }
                                quote = QuoteNone;
                                return builder.ToString();
                            }
                            if (quote == EscapeSingle)
                            {
                                quote = QuoteSingle;
                            }
                            if (quote == EscapeDouble)
                            {
                                quote = QuoteDouble;
                            }
                            builder.AppendChar(c);
                        }
                    }
                }

                // Whitespace is skipped but does not end a token, so "12 34" comes back as "1234".
                if (!handled && !Char.IsWhiteSpace(c))
                {
                    if (Char.IsDigit(c) || c == '.' || c == '@')
                    {
                        if (state.TokenType == StateUnset)
                        {
                            state.TokenType = StateOperator;
                        }
                        if (state.TokenType == StateOperator)
                        {
                            // A leading '.' gets a zero in front, so ".5" becomes "0.5".
                            if (c == '.' && builder.Length == 0)
                            {
                                builder.AppendChar('0');
                            }
                            builder.AppendChar(c);
                        }
                        else if (state.TokenType == StateOperand)
                        {
                            return builder.ToString();
                        }
                    }
                    else if (Char.IsLetter(c))
                    {
                        if (state.TokenType == StateUnset)
                        {
                            state.TokenType = StateOperator;
                        }
                        // Keywords are checked only at the start of a token, so "xtrue" stays
                        // literal text.
                        if (builder.Length <= 0)
                        {
                            if (MatchKeyword("true"))
                            {
                                // Returns without the bottom increment, because MatchKeyword has
                                // already moved Position past the keyword.
                                return "1";
                            }
                            if (MatchKeyword("false"))
                            {
                                return "0";
                            }
                        }
                        builder.AppendChar(c);
                    }
                    else
                    {
                        if (state.TokenType == StateUnset)
                        {
                            state.TokenType = StateOperand;
                        }
                        if (state.TokenType == StateOperand)
                        {
                            builder.AppendChar(c);
                            // Extends the symbol to two characters when the next character
                            // completes a known pair, such as "**", "<=", "!=", "&&" or "||".
                            switch (c)
                            {
                                case '*':
                                    TryAppend(builder, '*');
                                    break;
                                case '<':
                                    TryAppend(builder, '=');
                                    break;
                                case '>':
                                    TryAppend(builder, '=');
                                    break;
                                case '=':
                                    // A lone '=' is not accepted: it must be followed by '=', '~'
                                    // or '#', otherwise the error carries Position + 1, one more
                                    // than the index of the '='.
                                    if (!(TryAppend(builder, '=') || TryAppend(builder, '~') || TryAppend(builder, '#')))
                                        throw new ExpressionException(state.Position + 1, "Unknown operator.");
                                    break;
                                case '!':
                                    TryAppend(builder, '=');
                                    break;
                                case '&':
                                    TryAppend(builder, '&');
                                    break;
                                case '|':
                                    TryAppend(builder, '|');
                                    break;
                            }
                            // Moves past the last character consumed, which TryAppend may already
                            // have moved onto.
                            state.Position++;
                            return builder.ToString();
                        }
                        // A symbol ends a word or number without being consumed, so "ab+c" yields
                        // "ab", then "+", then "c".
                        if (state.TokenType == StateOperator)
                        {
                            return builder.ToString();
                        }
                    }
                }

                state.Position++;
            }

            // At the end of the text, returns whatever was gathered; once the text is used up this
            // is "" with the type still unset.
            return builder.ToString();
        }

        #endregion

        #region Regular Methods

        /// <summary>
        /// Resets the tokenizer to the start of the text.
        /// </summary>
        public void Reset()
        {
            // Only the index is rewound; the type of the last token stays until the next Tokenize
            // call.
            state.Position = 0;
        }

        // CurrentPosition under the name the expression parser calls it by
        public int Position()
        {
            return CurrentPosition();
        }

        /// <summary>
        /// Gets the current zero-based index of the tokenizer within the text.
        /// </summary>
        /// <returns>The current zero-based index of the tokenizer within the text.</returns>
        public int CurrentPosition()
        {
            int position = state.Position;
            return position;
        }

        /// <summary>
        /// Returns the type of the last token returned by the tokenizer.
        /// </summary>
        /// <returns>The type of the last token returned by the tokenizer.</returns>
        public int CurrentState()
        {
            int tokenType = state.TokenType;
            return tokenType;
        }

        private bool MatchKeyword(string keyword)
        {
            int length = keyword.Length;
            // Too few characters remain to hold the keyword, so no comparison is made.
            if (state.Text.Length < state.Position + length)
            {
                return false;
            }
            // The slice starting at Position and the keyword each go through
            // CsvWriter.TransformValue and are compared with ObjectStack.AreStringsEqual; Position
            // moves only when they match.
            if (!ObjectStack.AreStringsEqual(
                    CsvWriter.TransformValue(ByteConverter.Substring(state.Text, state.Position, state.Position + length), 649, 659),
                    CsvWriter.TransformValue(keyword, 579, 601), 523, 629))
            {
                return false;
            }
            state.Position += length;
            return true;
        }

        private bool TryAppend(TextBuilder builder, char expected)
        {
            // Looks one character ahead; at the last character there is nothing to pair with, so
            // it returns false.
            if (state.Position + 1 >= state.Text.Length || state.Text[state.Position + 1] != expected)
            {
                return false;
            }
            builder.AppendChar(expected);
            // Moves onto the appended character only; the caller's own increment then moves past
            // it, so for "<=" Position ends just after the '='.
            state.Position++;
            return true;
        }

        /// <summary>
        /// Writes all tokens of the text to the output.
        /// </summary>
        /// <param name="text">The text to tokenize and write.</param>
        public static void Parse(string text)
        {
            // Uses flags 0, so quote characters are treated here like any other symbol.
            Tokenizer tokenizer = new Tokenizer(text);
            try
            {
                string token = tokenizer.Tokenize();
                // Stops at the first empty token, which also covers null or empty text.
                while (!string.IsNullOrEmpty(token))
                {
                    PatternFilter.WriteOrDeletePath(token, 636, 523);
                    token = tokenizer.Tokenize();
                }
            }
            catch (ExpressionException ex)
            {
                // Tokens written before the error stay written; only the error message follows
                // them.
                PatternFilter.WriteOrDeletePath(ExpressionEvaluator.GetErrorMessage(ex), 441, 462);
            }
        }

        #endregion
        /// <summary>
        /// Returns the smaller of first and second; key1 and key2 do not affect the result.
        /// </summary>
        internal static long O(long first, long second, int key1, int key2)
        {
            return System.Math.Min(first, second);
        }
    
        /// <summary>The text being split, the read position, the current token's type and the flags.</summary>
        private struct ParserState
        {
            internal string Text;
            internal int Position;
            internal int TokenType;
            /// <summary>
            /// Only bit 1 is read, by Tokenize, where it turns on quote handling.
            /// </summary>
            internal int Flags;
        }
    }
}
