/*
 * Splits a line of comma- or semicolon-separated entries into name/value pairs and keeps them in
 * an EntryList under a numeric group. MoveNext is a three-state machine whose state and read
 * position live in the cursor between calls. It skips separators and collects one entry. If an
 * unquoted '<' follows some text, that text becomes the name, with surrounding double quotes
 * removed, and the rest up to the next separator becomes the value. A value loses one leading '<'
 * and one trailing '>'. ReplaceEntries drives the parser to rebuild a group, and JoinValues reads
 * the group back.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Asn1Codec
{
    internal sealed partial class HeaderParser
    {
        /// <summary>
        /// Parse states: between entries, inside an entry before any '&lt;' part, and inside the
        /// '&lt;' part, which ends at the next comma or semicolon whatever the quoting.
        /// </summary>
        private const int WAITING_SOURCE = 0;
        private const int WAITING_TARGET = 1;
        private const int REJECTING_UNTIL_COMMA = 2;
        private int length;
        private string value;
        private string name;
        private Bzip2InputStream.HeaderLineCursor cursor;

        public static void ReplaceEntries(EntryList entries, string text, int group)
        {
            // Walks backwards so a removal never shifts the index of an item not yet visited; the
            // whole group is removed before the parsed entries are appended, so the group is
            // replaced rather than merged.
            int index = entries.GetCount() - 1;
            while (index >= 0)
            {
                if (((FilterCondition2)entries.PeekItem(index)).GetPassword() == group) entries.RemoveAtIndex(index);
                index--;
            }
            for (HeaderParser parser = new HeaderParser(text); parser.MoveNext(); )
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(entries, new FilterCondition2(parser.GetName(), parser.GetValue(), "", group), 688, 'ʦ');
        }

        public static string JoinValues(EntryList entries, int group)
        {
            TextBuilder2 builder = new TextBuilder2();
            for (int index = 0; index < entries.GetCount(); index++)
            {
                FilterCondition2 entry = (FilterCondition2)entries.GetItem(index);
                if (entry.GetPassword() == group)
                {
                    // The ", " goes only between matches, so one match yields its display text
                    // alone and no match yields an empty string.
                    if (builder.Length != 0) builder.Append(", ");
                    builder.Append(entry.ToDisplayString());
                }
            }
            return builder.ToText();
        }

        internal HeaderParser(string line)
        {
            cursor = new Bzip2InputStream.HeaderLineCursor();
            cursor.M = 0; cursor.x = 0; length = 0; cursor.u = null;
            value = ""; name = "";
            cursor.u = CharArrays.i<string>(line, 'Ġ', 'ō'); length = cursor.u.Length;
        }

        public bool MoveNext()
        {
            // Once the end is reached every later call returns false and leaves name and value as
            // they were.
            if (cursor.x == length) return false;

            value = "";
            name = "";
            int start = cursor.x;
            int end = cursor.x;
            bool quoted = false;

            while (cursor.x < length)
            {
                char c = cursor.u[cursor.x++];
                // Characters this check accepts are passed over without moving end, so they never
                // extend a name or value at its end.
                if (EcCurve.IsValidCharacter(c, 520, 'ɚ'))
                    continue;

                if (cursor.M == WAITING_SOURCE)
                {
                    if (c == ',' || c == ';')
                        continue;
                    start = cursor.x - 1;
                    cursor.M = WAITING_TARGET;
                }

                if (cursor.M == WAITING_TARGET)
                {
                    // If no character is caught by the EcCurve checks, the input "Bob"<x>,y yields
                    // name Bob (quotes stripped at start and end-1) with value x, then an entry
                    // with empty name and value y; end > start stops a leading '<' from producing
                    // an empty name.
                    if (c == '<' && end > start && !quoted)
                    {
                        if (cursor.u[start] == '"') ++start;
                        if (cursor.u[end - 1] == '"') --end;
                        name = new string(cursor.u, start, end - start);
                        start = cursor.x - 1;
                        cursor.M = REJECTING_UNTIL_COMMA;
                    }
                    else if (!EcCurve.IsValidCharacter(c, 786, '̀'))
                    {
                        if (c == '"')
                            quoted = !quoted;
                        if (!((quoted || c != ',') && c != ';'))
                        {
                            if (cursor.u[start] == '<') ++start;
                            if (cursor.u[end - 1] == '>') --end;
                            value = new string(cursor.u, start, end - start);
                            cursor.M = WAITING_SOURCE;
                            return true;
                        }
                        // A backslash inside quotes skips the next character, so an escaped quote
                        // or comma neither toggles quoting nor ends the entry.
                        if (c == '\\' && quoted && cursor.x < length)
                            ++cursor.x;
                    }
                    end = cursor.x;
                }
                else if (cursor.M == REJECTING_UNTIL_COMMA)
                {
                    if (!EcCurve.IsValidCharacter(c, 868, '̶') && (c == ',' || c == ';'))
                    {
                        if (cursor.u[start] == '<') ++start;
                        if (cursor.u[end - 1] == '>') --end;
                        value = new string(cursor.u, start, end - start);
                        cursor.M = WAITING_SOURCE;
                        return true;
                    }
                    end = cursor.x;
                }
            }

            // An entry that ends without a separator is still returned, while a trailing separator
            // leaves start equal to end and gives false.
            if (start != end)
            {
                if (cursor.u[start] == '<') ++start;
                if (cursor.u[end - 1] == '>') --end;
                value = new string(cursor.u, start, end - start);
            }
            return start != end;
        }

        public string GetValue()
        {
            return value;
        }

        public string GetName()
        {
            return name;
        }
    }
}
