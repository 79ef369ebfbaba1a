/*
 * Inserts line breaks into the attribute value so that no line exceeds a width. It splits at
 * matches of a regular expression (a space by default), or at fixed chunks when no expression is
 * given. The parameters are positional: width, break string, cut flag and expression, and each
 * keeps its default when absent. Text is consumed from the front of value while pieces are
 * appended to a builder, and the break string is written only between pieces.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
using System.Text.RegularExpressions;
    using System.Transactions;

    internal class WordWrapFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | wordwrap([integer_width][, break][, cut][, wrapexp])]' desc='Wraps a string to a given number of characters.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width' desc='The optional number of characters at which the string will be wrapped.' default='75'/><input name='break' desc='The optional break parameter to be used to break the line.' default='\\n' /><input name='cut' desc='The optional boolean value that specifies whether to wrap the string at or before the specified width. Default is false.' default='false' values='true,false' /><input name='wrapexp' desc='The optional regex expression to be used as a breakable characters.  Default is space.' default=' '/><output desc='Wraps a string to a given number of characters using a string break character.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            int width = 75;
            string lineBreak = Utilities.NewLine;
            bool cut = false;
            string wrapExpression = " ";
            if (parameters != null) {
                if (parameters.Length > 0) {
                    width = Utilities.ParseInt(parameters[0], width);
                }
                if (parameters.Length > 1) {
                    lineBreak = parameters[1];
                }
                if (parameters.Length > 2) {
                    cut = Utilities.ParseBool(parameters[2], cut);
                }
                if (parameters.Length > 3) {
                    wrapExpression = parameters[3];
                }
            }
            // Widths below 1 are clamped to 1, so each fixed-chunk pass consumes at least one
            // character.
            if (width < 1) {
                width = 1;
            }
            // A value that already fits, or an empty break string, is returned unchanged.
            if (width >= value.Length) {
                return value;
            } else {
                if (Utilities.IsNullOrEmpty(lineBreak)) {
                    return value;
                }
                TextBuilder builder = new TextBuilder();
                if (Utilities.IsNullOrEmpty(wrapExpression)) {
                    // Without an expression the text is cut every width characters regardless of
                    // content. Example: width 3 turns "abcdefg" into "abc", "def", "g".
                    while (value.Length > width) {
                        if (builder.GetLength() > 0) {
                            builder.Append(lineBreak);
                        }
                        builder.Append(StringUtil.Substring(value, 0, width));
                        value = StringUtil.Substring(value, width);
                    }
                } else {
                    Regex wrapRegex = new Regex(wrapExpression, RegexOptions.Compiled);
                    while (value.Length > width) {
                        int breakIndex = -1;
                        // Only the first width characters are searched, and the last match wins,
                        // so the line ends at the rightmost break point that fits.
                        Match match = wrapRegex.Match(StringUtil.Substring(value, 0, width));
                        while (match.Success) {
                            breakIndex = match.Index;
                            match = match.NextMatch();
                        }
                        // A match at the very start is a leading separator. One character is
                        // dropped and the loop retries.
                        if (breakIndex == 0) {
                            value = StringUtil.Substring(value, 1);
                            continue;
                        }
                        if (breakIndex > 0) {
                            if (builder.GetLength() > 0) {
                                builder.Append(lineBreak);
                            }
                            builder.Append(StringUtil.Substring(value, 0, breakIndex));
                            // The character at breakIndex is skipped, so a one-character separator
                            // disappears. Example: width 8 wraps "hello world foo" into "hello",
                            // "world", "foo".
                            value = StringUtil.Substring(value, breakIndex + 1);
                            continue;
                        }
                        // No break point fits in this line. With cut set, the line is split hard
                        // at width. Otherwise the first match anywhere in the remaining text is
                        // used, even though that line then runs past width.
                        if (cut) {
                            if (builder.GetLength() > 0) {
                                builder.Append(lineBreak);
                            }
                            builder.Append(StringUtil.Substring(value, 0, width));
                            value = StringUtil.Substring(value, width);
                        } else {
                            match = wrapRegex.Match(value);
                            breakIndex = (match.Success) ? match.Index : -1;
                            if (breakIndex > 0) {
                                if (builder.GetLength() > 0) {
                                    builder.Append(lineBreak);
                                }
                                builder.Append(StringUtil.Substring(value, 0, breakIndex));
                                value = StringUtil.Substring(value, breakIndex + 1);
                                continue;
                            }
                            // With no later break point the loop stops, and the remaining text is
                            // appended whole below.
                            break;
                        }
                    }
                }
                // Appends whatever is left after the loop, preceded by a break if earlier pieces
                // were written.
                if (value.Length > 0) {
                    if (builder.GetLength() > 0) {
                        builder.Append(lineBreak);
                    }
                    builder.Append(value);
                }
                return builder.ToString();
            }
        }
    }
}
