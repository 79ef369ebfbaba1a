/*
 * Splits a header text holding a list of entries into display names and addresses with a character
 * state machine, and stores or joins those entries in an EntryList. ReplaceEntries removes the
 * list's entries of one kind, then creates a LineParser and calls ReadNextField until it returns
 * false, reading GetExtractedText and GetCurrentToken after each success. All parser state lives
 * in the scratch struct: Offset is the current state, Count is the read position, Buffer holds the
 * characters and Name holds the last address. JoinValues is the reverse path, turning entries of
 * one kind back into a single comma-separated string.
 */
using System;
using System.Collections;
namespace Asn1Codec
{
    // splits an address list header into display names and addresses
    internal sealed class LineParser
    {
        /// <summary>
        /// Values stored in scratch.Offset; the state survives between ReadNextField calls and is
        /// reset to StateStart after each entry ends at a separator.
        /// </summary>
        private const int StateStart = 0;
        private const int StateDisplayName = 1;
        private const int StateAddress = 2;
        /// <summary>
        /// Number of characters in scratch.Buffer; once scratch.Count reaches it, ReadNextField
        /// returns false.
        /// </summary>
        private int length;
        /// <summary>
        /// Display name of the current entry, or empty when the entry had no text before a '&lt;'.
        /// </summary>
        private string cut;
        private UnusedAsn1Type.ScratchBuffer scratch;
        // drops the entries of the given kind and adds the ones parsed from the text
        public static void ReplaceEntries(EntryList list, string text, int count)
        {
            // Walks backwards so that removing an item does not shift the indices still to be
            // visited.
            for (int i = list.ItemCount() - 1; i >= 0; i--)
            {
                if (((FilterCondition2)list.GetItemAt(i)).GetCount() == count)
                {
                    list.RemoveAtIndex(i);
                }
            }
            LineParser parser = new LineParser(text);
            while (parser.ReadNextField())
            {
                // Each parsed entry is added with the same count that was used for removal, so a
                // later call with that count replaces these entries again.
                DavLockEntry.AddAndGetIndex<ArrayList, object>(list, new FilterCondition2(parser.GetExtractedText(), parser.GetCurrentToken(), "", count), '\u0311', 769);
            }
        }
        // joins the entries of the given kind with ", "
        public static string JoinValues(EntryList list, int count)
        {
            TextBuilder2 builder = new TextBuilder2();
            for (int i = 0; i < list.ItemCount(); i++)
            {
                FilterCondition2 entry = (FilterCondition2)list.GetItem(i);
                if (entry.GetCount() == count)
                {
                    // A separator goes only between matched entries, never before the first one.
                    if (builder.Length != 0)
                    {
                        builder.Append(", ");
                    }
                    builder.Append(entry.BuildDisplayValue());
                }
            }
            return builder.ToText();
        }
        internal LineParser(string text)
        {
            scratch.Offset = StateStart;
            scratch.Count = 0;
            length = 0;
            scratch.Buffer = null;
            scratch.Name = "";
            cut = "";
            // The whole text is copied into the buffer once, and every later read indexes into
            // this array.
            scratch.Buffer = (char[])ReadWriteBuffer.ToCharBuffer<string>(text, 135, '\u009F');
            length = scratch.Buffer.Length;
        }
        // reads the next entry of the list
        // returns true if an entry was found
        public bool ReadNextField()
        {
            // After the last entry has been read the position equals the length, so further calls
            // return false without changing Name or cut.
            if (scratch.Count == length)
            {
                return false;
            }
            scratch.Name = "";
            cut = "";
            int start = scratch.Count;
            int end = scratch.Count;
            bool inQuotes = false;
            // end is set only after characters that are not skipped, so skipped characters at the
            // end of a span are left out of it, and the separator that ends an entry is never
            // included.
            while (scratch.Count < length)
            {
                char c = scratch.Buffer[scratch.Count++];
                if (CharClassifier.Check(c, '@', 56))
                {
                    continue;
                }
                if (scratch.Offset == StateStart)
                {
                    // Leading commas and semicolons are separators; a text that holds only these
                    // leaves start equal to end and returns false.
                    if (c == ',' || c == ';')
                    {
                        continue;
                    }
                    start = scratch.Count - 1;
                    scratch.Offset = StateDisplayName;
                }
                if (scratch.Offset == StateDisplayName)
                {
                    // A '<' outside quotes, after some name text, closes the display name. One
                    // quote is trimmed from each end, so a span like "Ann" yields Ann, and start
                    // moves to the '<'.
                    if (c == '<' && end > start && !inQuotes)
                    {
                        if (scratch.Buffer[start] == '"')
                        {
                            start++;
                        }
                        if (scratch.Buffer[end - 1] == '"')
                        {
                            end--;
                        }
                        cut = new string(scratch.Buffer, start, end - start);
                        start = scratch.Count - 1;
                        scratch.Offset = StateAddress;
                    }
                    else if (!CharClassifier.Check(c, 'Ϥ', 924))
                    {
                        if (c == '"')
                        {
                            inQuotes = !inQuotes;
                        }
                        // Because of operator precedence, a semicolon ends the entry even inside
                        // quotes, while a comma does so only outside them. Text with no '<' is
                        // taken as the address itself.
                        if ((!inQuotes && c == ',') || c == ';')
                        {
                            if (scratch.Buffer[start] == '<')
                            {
                                start++;
                            }
                            if (scratch.Buffer[end - 1] == '>')
                            {
                                end--;
                            }
                            scratch.Name = new string(scratch.Buffer, start, end - start);
                            scratch.Offset = StateStart;
                            return true;
                        }
                        // Inside quotes a backslash makes the loop skip the next character, so an
                        // escaped quote does not toggle inQuotes.
                        if (c == '\\' && inQuotes && scratch.Count < length)
                        {
                            scratch.Count++;
                        }
                    }
                    end = scratch.Count;
                }
                else if (scratch.Offset == StateAddress)
                {
                    if (!CharClassifier.Check(c, '!', 89) && (c == ',' || c == ';'))
                    {
                        if (scratch.Buffer[start] == '<')
                        {
                            start++;
                        }
                        if (scratch.Buffer[end - 1] == '>')
                        {
                            end--;
                        }
                        scratch.Name = new string(scratch.Buffer, start, end - start);
                        scratch.Offset = StateStart;
                        return true;
                    }
                    end = scratch.Count;
                }
            }
            // Input that ends without a separator still yields its last entry, with one '<' and
            // one '>' trimmed as in the other branches.
            if (start != end)
            {
                if (scratch.Buffer[start] == '<')
                {
                    start++;
                }
                if (scratch.Buffer[end - 1] == '>')
                {
                    end--;
                }
                scratch.Name = new string(scratch.Buffer, start, end - start);
            }
            return start != end;
        }
        // the address of the current entry
        public string GetCurrentToken()
        {
            return scratch.Name;
        }
        // the display name of the current entry
        public string GetExtractedText()
        {
            return cut;
        }
    }
}
