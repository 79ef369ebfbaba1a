/*
 * Rebuilds a text by swapping each regex match for an expanded replacement pattern while keeping
 * the text between matches. The enumerator walks a MatchCollection over the stored text and
 * records three offsets per match: the end of the previous match, the start of the current one,
 * and its end. WriteTo uses these offsets to emit the gap before each match, then the expanded
 * match, then the tail after the last match. Reset must run before walking, and the constructor
 * and WriteTo both call it, so the enumerator is left on the first match again.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using MelmeTro.FeedOps;

namespace Ciphers
{
    internal sealed class MatchEnumerator
    {
        [StructLayout(LayoutKind.Auto)]
        internal struct MatchState
        {
            internal FileAccessor context;
        }

        private MatchCollection matches;
        private int index;
        private Match currentMatch;
        private int matchStart;
        private bool hasMatch;
        private ArgumentList.ParseInfo parseInfo;

        /// <summary>
        /// Stores the text and matches, then lets Reset position on the first match, so hasMatch
        /// says at once whether there is any match.
        /// </summary>
        public MatchEnumerator(string text, MatchCollection matches)
        {
            this.matches = null;
            this.index = 0;
            this.currentMatch = null;
            this.matchStart = 0;
            this.parseInfo.Start = 0;
            this.parseInfo.End = 0;
            this.hasMatch = false;
            this.parseInfo.Value = "";
            this.parseInfo.Value = text;
            this.matches = matches;
            this.Reset();
        }

        public bool HasCurrent()
        {
            return this.hasMatch;
        }

        public bool MoveNext()
        {
            bool flag = false;
            if (this.matches != null)
            {
                flag = this.index < this.matches.Count;
                if (flag)
                {
                    MatchCollection collection = this.matches;
                    int position = this.index;
                    this.index = position + 1;
                    this.currentMatch = collection[position];
                    // End takes the previous match's end before Start moves on, so the gap lies
                    // between them. For "a1b2c" with digit matches, the first call gives End 0,
                    // matchStart 1, Start 2, and the second gives End 2, matchStart 3, Start 4.
                    this.parseInfo.End = this.parseInfo.Start;
                    this.matchStart = this.currentMatch.Index;
                    this.parseInfo.Start = this.matchStart + this.currentMatch.Length;
                }
                else
                    this.currentMatch = null;
            }
            return flag;
        }

        public bool HasPendingMatch()
        {
            return this.hasMatch;
        }

        public bool IsGroupEmpty(int group)
        {
            object obj = this.GroupValue(group);
            return !(obj is string) || ((string) obj).Length == 0;
        }

        /// <summary>
        /// Needs a current match, so call it only after MoveNext has returned true.
        /// </summary>
        public string GroupValue(int group)
        {
            return this.currentMatch.Groups[group].Value;
        }

        public void Reset()
        {
            this.index = 0;
            this.currentMatch = null;
            this.matchStart = 0;
            this.parseInfo.Start = 0;
            this.parseInfo.End = 0;
            this.hasMatch = this.MoveNext();
        }

        /// <summary>
        /// Passes the previous match's end and the current match's start, the bounds of the
        /// unmatched gap.
        /// </summary>
        public string SliceText()
        {
            return ByteConverter.Substring(this.parseInfo.Value, this.parseInfo.End, this.matchStart) as string;
        }

        public void AppendGroup(TextBuilder builder, string replacement)
        {
            builder.AppendString(this.currentMatch.Result(replacement));
        }

        public string RenderGroup(string replacement)
        {
            TextBuilder b = new TextBuilder();
            this.AppendGroup(b, replacement);
            return MIRORELItemSorter.ConvertToString<object>(b, 884, 875);
        }

        /// <summary>
        /// With no matches Start stays 0, so this takes the whole text; in the "a1b2c" case it
        /// takes from offset 4.
        /// </summary>
        public string TailText()
        {
            return ByteConverter.SubstringFromIndex(this.parseInfo.Value, this.parseInfo.Start);
        }

        public void WriteTo(TextBuilder builder, string replacement)
        {
            // Resets first so output always starts at the first match, whatever state earlier
            // calls left behind.
            this.Reset();
            bool more = this.hasMatch;
            while (more)
            {
                builder.AppendString(this.SliceText());
                this.AppendGroup(builder, replacement);
                more = this.MoveNext();
            }
            builder.AppendString(this.TailText());
            this.Reset();
        }

        public string RenderAll(string replacement)
        {
            TextBuilder instance = new TextBuilder();
            this.WriteTo(instance, replacement);
            return MIRORELItemSorter.ConvertToString<object>(instance, 27, 4);
        }

        /// <summary>
        /// Returns capture.Index only when check XOR key equals 12, for example key 5 and check 9;
        /// otherwise it returns check itself.
        /// </summary>
        internal static int GetCaptureIndex<T0>(T0 capture, short key, int check) where T0 : Capture
        {
            if ((check ^ key) == 12)
                return capture.Index;
            return check;
        }

        /// <summary>
        /// Returns the request's headers only when check XOR key equals 35, otherwise null.
        /// </summary>
        internal static WebHeaderCollection GetHeaders<T0>(T0 request, int key, int check) where T0 : WebRequest
        {
            if ((check ^ key) == 35)
                return request.Headers;
            return null;
        }

        internal static bool IsFileUri<T0>(T0 uri, short key, int check) where T0 : Uri
        {
            if ((check ^ key) == 12)
                return uri.IsFile;
            return false;
        }
    }
}
