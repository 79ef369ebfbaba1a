/*
 * Steps through the matches of a regular expression over one input string and keeps the positions
 * needed to rebuild that string with each match replaced. All methods share one state struct: the
 * next index into the match collection, the current Match, its start and end, and the end of the
 * previous match. Reset, which the constructor calls, loads the first match, and Advance moves to
 * each later one. GetCurrentText, the group accessors and AppendMatchTo read whichever match was
 * loaded last, and ReplaceInto drives the loop from start to finish.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class MatchEnumerator
    {
        private MatchCollection matches;
        private EncryptedDataWriter.MatchState state;
        /// <summary>
        /// Every state field is cleared first; matches must be assigned before Reset because Reset
        /// calls Advance, which reads the collection.
        /// </summary>
        public MatchEnumerator(string input, MatchCollection matchCollection)
        {
            matches = null;
            state.Index = 0;
            state.Current = null;
            state.MatchIndex = 0;
            state.MatchEnd = 0;
            state.LastEnd = 0;
            state.HasMatch = false;
            state.Input = "";
            state.Input = input;
            matches = matchCollection;
            Reset();
        }
        /// <summary>
        /// HasMatch is written only by Reset, so this reports whether a first match existed at the
        /// last reset, not whether Advance has run out; IsFinished returns the same value.
        /// </summary>
        public bool IsDone()
        {
            bool hasMatch = state.HasMatch;
            return hasMatch;
        }
        /// <summary>
        /// For input "a1b22c" with matches "1" at 1 and "22" at 3, the first call sets LastEnd 0,
        /// MatchIndex 1, MatchEnd 2, and the second sets LastEnd 2, MatchIndex 3, MatchEnd 5. A
        /// null collection returns false and leaves the state untouched.
        /// </summary>
        public bool Advance()
        {
            bool hasNext = false;
            bool noMatches = matches == null;
            if (!noMatches)
            {
                hasNext = state.Index < PlatformInterop.CountMatches<MatchCollection>(matches, 'ɉ', 624);
                if (hasNext)
                {
                    int index = state.Index;
                    state.Index = index + 1;
                    object match = MatchAt.GetMatch<MatchCollection>(matches, index, 105, 'V');
                    state.Current = match as Match;
                    state.LastEnd = state.MatchEnd;
                    state.MatchIndex = StreamAdapter.GetCaptureIndex<Capture>(state.Current, 'Ö', 232);
                    state.MatchEnd = state.MatchIndex + CaptureLength.GetLength<Capture>(state.Current, 889, 'ͷ');
                }
                else
                {
                    // Past the last match only Current is cleared, so MatchEnd keeps the end of
                    // the final match and GetRemainder can take the tail from there.
                    state.Current = null;
                }
            }
            return hasNext;
        }
        public bool IsFinished()
        {
            bool hasMatch = state.HasMatch;
            return hasMatch;
        }
        /// <summary>
        /// True when the group's value is null or has length zero.
        /// </summary>
        public bool IsGroupEmpty(int groupIndex)
        {
            string value = GetGroupValue(groupIndex);
            bool empty = value == null || StringLengthHelper.LengthOf<string>(value, 515, 544) == 0;
            return empty;
        }
        /// <summary>
        /// Reads from the current match, so this needs a prior Advance or Reset that found one.
        /// </summary>
        public string GetGroupValue(int groupIndex)
        {
            string value = Md5Hasher.SelectGroup<GroupCollection>(HttpRequestHandler.GetGroups<Match>(state.Current, 49, 'h'), groupIndex, 985, 955).Value;
            return value;
        }
        public void Reset()
        {
            state.Index = 0;
            state.Current = null;
            state.MatchIndex = 0;
            state.MatchEnd = 0;
            state.LastEnd = 0;
            state.HasMatch = Advance();
        }
        /// <summary>
        /// Covers the gap from the end of the previous match, or 0 for the first, up to the start
        /// of the current one: in the example above, "a" for the first match and "b" for the
        /// second.
        /// </summary>
        public string GetCurrentText()
        {
            object text = PemEncodingHelper.SubstringRange(state.Input, state.LastEnd, state.MatchIndex);
            return (string)text;
        }
        public void AppendMatchTo(TextBuilder2 builder, string replacement)
        {
            builder.Append(RecordDefinition.ResolveResult<Match, string>(state.Current, replacement, 1017, 'ϰ'));
        }
        /// <summary>
        /// Gives only the current match's replacement, without the text around it.
        /// </summary>
        public string ReplaceWith(string replacement)
        {
            TextBuilder2 builder = new TextBuilder2();
            AppendMatchTo(builder, replacement);
            object text = builder.ToText();
            return (string)text;
        }
        /// <summary>
        /// When nothing matched, MatchEnd is still 0 and the whole input is returned.
        /// </summary>
        public string GetRemainder()
        {
            object text = PemEncodingHelper.SubstringFrom(state.Input, state.MatchEnd);
            return text as string;
        }
        /// <summary>
        /// Output is built as the text before each match followed by the match's replacement, in
        /// order, then the text after the last match (the whole input when nothing matches).
        /// </summary>
        public void ReplaceInto(TextBuilder2 builder, string replacement)
        {
            // Starting from a reset makes the output independent of where an earlier caller left
            // the enumerator.
            Reset();
            bool more = state.HasMatch;
            while (more)
            {
                builder.Append(GetCurrentText());
                AppendMatchTo(builder, replacement);
                more = Advance();
            }
            builder.Append(GetRemainder());
            // The loop leaves the enumerator past the last match; resetting puts it back on the
            // first one for later calls.
            Reset();
        }
        public string Replace(string replacement)
        {
            TextBuilder2 builder = new TextBuilder2();
            ReplaceInto(builder, replacement);
            object text = builder.ToText();
            return (string)text;
        }
        /// <summary>
        /// A bare field container with an empty constructor.
        /// </summary>
        internal sealed class DigestState
        {
            internal uint[] Words;
            internal uint[] Schedule;
            internal int ByteCount;
            internal byte[] Block;
            internal DigestState()
            {
            }
        }
    }
}
