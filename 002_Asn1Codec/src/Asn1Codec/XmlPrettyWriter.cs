/*
 * Turns XML parse events into formatted output text: it normalizes line breaks, decodes character
 * references, escapes attribute values, sorts namespace declarations and attributes, and tidies
 * processing instructions. DispatchEvent is the entry point, and every piece of output goes
 * through WriteRaw. When ElementCount is 2 or 3 and Depth2 is 0, events only record in PrefixStack
 * which namespace declarations each element needs, keyed by the counter state.index. CloseOutput
 * then sets Depth2 to 1, restarts the counter and calls ResetState and Flush2. After that, start
 * tags take their declarations from those records through ResolveNamespaces, and a second
 * CloseOutput clears PrefixStack and closes the base writer.
 */
using System;
namespace Asn1Codec
{
    internal sealed partial class XmlPrettyWriter : NamespaceXmlWriter
    {
        protected internal const int ModeNone8 = 0;
        protected internal const int ModeIndented = 1;
        /// <summary>
        /// When true, FormatText and FormatProcessingInstruction write every kind of line break as
        /// '\n'. It is read through GetIndentLevel and set through SetNormalizeNewlines.
        /// </summary>
        private bool normalizeNewlines;
        /// <summary>
        /// Holds two things. The first is index, the element counter raised on each start event.
        /// The second is errorSink, a name list that QueryProperty fills from a space-separated
        /// string and IsWindowsPlatform joins back, and that the namespace code checks element
        /// names against.
        /// </summary>
        private PgpKeyRing.ParseState state;

        /// <summary>
        /// The parse state and PrefixStack are created before ResetWriter runs, because ResetWriter
        /// writes state.index and clears PrefixStack.
        /// </summary>
        public XmlPrettyWriter(object output, object options) : base(output, options)
        {
            this.state = new PgpKeyRing.ParseState();
            this.state.errorSink = new StringList();
            PrefixStack = new EntryList();
            ResetWriter();
        }

        /// <summary>
        /// Returns the mode kept in ElementCount. The values 2 and 3 switch on the two-pass
        /// namespace handling.
        /// </summary>
        public int GetNameSegment()
        {
            return base.ElementCount;
        }

        /// <summary>
        /// Stores the mode and passes the base a buffering flag that is true exactly for modes 2
        /// and 3, the modes whose output is held back for a second pass.
        /// </summary>
        public void SetState(int value)
        {
            base.ElementCount = value;
            base.SetBuffered(this.IsDocumentStarted());
        }

        public string GetValueSegment()
        {
            return JoinNames();
        }

        public void WriteText3(string value)
        {
            PushNamespaces(value);
        }

        /// <summary>
        /// Joins the errorSink names with single spaces in OutputBuffer and returns the result, so
        /// it mirrors QueryProperty.
        /// </summary>
        public string IsWindowsPlatform()
        {
            JoinNodeValues(this.state.errorSink, " ", OutputBuffer);
            return OutputBuffer.o();
        }

        /// <summary>
        /// errorSink.B() runs before the check, so a null or zero-length value does nothing more.
        /// Any other value is passed to ReadNodesFromXml with a space as separator.
        /// </summary>
        public void QueryProperty(string value)
        {
            this.state.errorSink.B();
            if (value != null && CountChars(value) != 0)
            {
                ReadNodesFromXml(value, " ", this.state.errorSink);
            }
        }

        /// <summary>
        /// IsEmpty also gates output: DispatchEvent writes the text of event 4 only while it is
        /// true.
        /// </summary>
        public bool GetTimeout2()
        {
            return base.IsEmpty;
        }

        public void SetClosed(bool value)
        {
            base.IsEmpty = value;
        }

        public bool GetIndentLevel()
        {
            return normalizeNewlines;
        }

        public void SetNormalizeNewlines(bool value)
        {
            normalizeNewlines = value;
        }

        /// <summary>
        /// Restores the starting state. Mode is 0, there is no pending line break (IsClosed3) and
        /// nothing has been written (HasContent2). Depth2 is 0, which selects the collecting pass
        /// in modes 2 and 3, and the element counter starts again from 0.
        /// </summary>
        private void ResetWriter()
        {
            base.ElementCount = 0;
            IsClosed3 = false;
            HasContent2 = false;
            Depth2 = 0;
            this.state.index = 0;
            TableInfoCollection.ClearList<System.Collections.ArrayList>(PrefixStack, 474, 509);
            base.IsEmpty = false;

            // New lines are written as '\n' instead of '\r\n' unless this is turned off.
            normalizeNewlines = true;
        }

        /// <summary>
        /// Builds text content in up to three steps: optional line-break normalization, decoding of
        /// character references through DecodeEntities, and, when GetPosition() is 0, removal of
        /// leading whitespace. For "a\r\nb\rc" with normalizing on, the first loop passes 'a',
        /// '\n', 'b', '\n', 'c' to normalized.
        /// </summary>
        private string FormatText(string text)
        {
            ByteBuffer3 normalized = new ByteBuffer3();

            // Turn '\r\n' and single '\r' into '\n' when normalizing new lines.
            if (normalizeNewlines)
            {
                int length = CountChars(text);
                for (int i = 0; i < length; i++)
                {
                    char ch = ColumnVisitor.ReadCharAt<string>(text, i, 'ǘ', 'Ʒ');
                    if (ch == '\r')
                    {
                        // Skipping the '\r' here lets the following '\n' pass on its own turn, so
                        // a pair yields exactly one '\n'.
                        if (i + 1 < length && ColumnVisitor.ReadCharAt<string>(text, i + 1, 'Ȍ', 'ɣ') == '\n')
                        {
                            continue;
                        }
                        ch = '\n';
                    }
                    normalized.Y(ch);
                }
                text = normalized.o();
            }

            // Decoding runs after normalization, so a '\r' that comes from a reference such as
            // &#13; is not seen by the first loop and only reaches the last one.
            ByteBuffer3 decoded = new ByteBuffer3();
            DecodeEntities(text, decoded);
            text = decoded.o();

            // Outside the root element leading blanks are dropped.
            if (this.GetPosition() == 0)
            {
                int count = CountChars(text);
                int start = 0;
                while (start < count && IsWhitespace(ColumnVisitor.ReadCharAt<string>(text, start, 'Ŝ', 'ĳ')))
                {
                    start++;
                }
                // Text outside the root that is made only of whitespace returns at once, and
                // OutputBuffer is not touched.
                if (start >= count)
                {
                    return "";
                }
                text = BufferHelper.Substring2(text, start);
            }

            ByteBuffer3 result = new ByteBuffer3();
            int textLength = CountChars(text);
            for (int i = 0; i < textLength; i++)
            {
                char ch = ColumnVisitor.ReadCharAt<string>(text, i, 'y', '\u0016');
                if (ch == '\r')
                {
                    result.l("");
                }
                else
                {
                    result.Y(ch);
                }
            }

            // OutputBuffer is shared with FormatProcessingInstruction, FormatSection and
            // IsWindowsPlatform, and each of them returns the buffer's result right after filling
            // it.
            OutputBuffer.x(result.o());
            return OutputBuffer.o();
        }

        /// <summary>
        /// Tidies a processing instruction with a state machine on phase. Characters before "&lt;?"
        /// are dropped, and so is whitespace right after it. Inside, a run of whitespace becomes
        /// one space, or nothing when it comes right before '?', and everything after the closing
        /// '&gt;' is ignored. For "  &lt;?  pi   a  b ?&gt;x", the characters passed to result
        /// spell "&lt;?pi a b?&gt;".
        /// </summary>
        private string FormatProcessingInstruction(string text)
        {
            ByteBuffer3 result = new ByteBuffer3();
            int phase = 0;
            int length = CountChars(text);
            for (int i = 0; i < length; i++)
            {
                char ch = ColumnVisitor.ReadCharAt<string>(text, i, '̇', 'ͨ');
                switch (phase)
                {
                    case 0:
                        if (ch == '<')
                        {
                            result.Y(ch);
                            phase = 1;
                        }
                        break;

                    case 1:
                        if (ch == '?')
                        {
                            result.Y(ch);
                            phase = 2;
                        }
                        break;

                    // Phase 2 skips the blanks after "<?". The first other character starts the
                    // target, or goes straight to phase 6 when it is the '?' of an empty
                    // instruction.
                    case 2:
                        if (IsWhitespace(ch))
                        {
                            break;
                        }
                        result.Y(ch);
                        if (ch == '?')
                        {
                            phase = 6;
                        }
                        else
                        {
                            phase = 3;
                        }
                        break;

                    // Phase 3 copies the body. A line break moves to phase 4, and other whitespace
                    // moves to phase 5, where the run is collapsed.
                    case 3:
                        if (ch == '\r')
                        {
                            if (i + 1 < length && ColumnVisitor.ReadCharAt<string>(text, i + 1, '̰', '͟') == '\n')
                            {
                                // Line breaks become '\n' when normalizing, else '\r\n'.
                                if (normalizeNewlines)
                                {
                                    result.Y('\n');
                                }
                                else
                                {
                                    result.l("\r\n");
                                }
                                // Steps over the '\n' of the pair, so it is not handled a second
                                // time as a line break.
                                i++;
                            }
                            else
                            {
                                result.Y(normalizeNewlines ? '\n' : ch);
                            }
                            phase = 4;
                        }
                        else if (ch == '\n')
                        {
                            result.Y(ch);
                            phase = 4;
                        }
                        else if (IsWhitespace(ch))
                        {
                            phase = 5;
                        }
                        else
                        {
                            result.Y(ch);
                        }
                        break;

                    // After a line break, every character is passed on unchanged, blanks included,
                    // until a '?' is seen.
                    case 4:
                        result.Y(ch);
                        if (ch == '?')
                        {
                            phase = 6;
                        }
                        break;

                    // A '?' that is not followed by '>' returns to the body, so "a?b" goes on as
                    // ordinary text.
                    case 6:
                        result.Y(ch);
                        if (ch == '>')
                        {
                            phase = 7;
                        }
                        else
                        {
                            phase = 3;
                        }
                        break;

                    case 7:
                        break;

                    // The first non-blank after a run decides. A '?' drops the run entirely, and
                    // anything else gets one separating space before it.
                    case 5:
                        if (IsWhitespace(ch))
                        {
                            break;
                        }
                        if (ch == '?')
                        {
                            result.Y(ch);
                            phase = 6;
                        }
                        else
                        {
                            result.Y(' ');
                            result.Y(ch);
                            phase = 3;
                        }
                        break;
                }
            }

            OutputBuffer.x(result.o());
            return OutputBuffer.o();
        }

        /// <summary>
        /// DispatchEvent calls this for event 6, with the event's name as escapedText and its text
        /// as rawText. The comparison of kind with "EVDEFEN" chooses between the three pi calls
        /// with the &amp;, &lt; and &gt; entity pairs and passing rawText to x.
        /// </summary>
        private string FormatSection(string kind, string escapedText, string rawText)
        {
            ByteBuffer3 result = new ByteBuffer3();
            result.x(escapedText);

            if (this.ContainsText(kind, "EVDEFEN"))
            {
                result.pi("&", "&amp;");
                result.pi("<", "&lt;");
                result.pi(">", "&gt;");
            }
            else
            {
                result.x(rawText);
            }
            OutputBuffer.x(result.o());
            return OutputBuffer.o();
        }

        /// <summary>
        /// Fills four parallel lists for WriteStartTag, where the value at each index belongs to
        /// the name at the same index. Namespace names come from the writer's primary list, are
        /// filtered by ResolveNamespaces and sorted with SortNames. Attribute names come from the
        /// secondary list and are ordered by SortNamespaceNames.
        /// </summary>
        private void CollectAttributes(StringList namespaceNames, StringList attributeNames, StringList namespaceValues, StringList attributeValues)
        {
            ByteBuffer3 escaped = new ByteBuffer3();
            NameMatchSet names = GetWriter();

            names.CopyPrimaryTo(namespaceNames);
            names.CopySecondaryTo(attributeNames);
            ResolveNamespaces(namespaceNames);
            SortNames(namespaceNames);
            SortNamespaceNames(attributeNames);

            for (int i = 0; i < namespaceNames.v(); i++)
            {
                if (this.ContainsText(namespaceNames.J(i), ""))
                {
                    namespaceValues.P("");
                }
                else
                {
                    // The namespace value is FindPrefix(name, true), escaped by
                    // EscapeAttributeValue into the buffer escaped, which is reused for every
                    // entry.
                    EscapeAttributeValue(FindPrefix(namespaceNames.J(i), true), escaped);
                    namespaceValues.P(escaped.o());
                }
            }

            for (int i = 0; i < attributeNames.v(); i++)
            {
                // Attribute values come from IsKeyWrapUri and are escaped the same way as
                // namespace values.
                EscapeAttributeValue(this.IsKeyWrapUri(attributeNames.J(i)), escaped);
                attributeValues.P(escaped.o());
            }
        }

        private void WriteEndTag(string name, ByteBuffer3 output)
        {
            output.l("</");
            output.l(name);
            output.l(">");
        }

        /// <summary>
        /// Orders namespace names in place. Nested passes compare neighbours i and i + 1 with
        /// ByteBuffer3.pQ and call B with the pair reversed when the result is positive, the inner
        /// bound shrinking by one each pass as in a bubble sort.
        /// </summary>
        private void SortNames(StringList names)
        {
            ByteBuffer3 first = new ByteBuffer3();
            ByteBuffer3 second = new ByteBuffer3();
            for (int pass = 0; pass < names.v() - 1; pass++)
            {
                for (int i = 0; i < names.v() - pass - 1; i++)
                {
                    first.x(names.J(i));
                    second.x(names.J(i + 1));
                    if (ByteBuffer3.pQ(first.o(), second.o()) > 0)
                    {
                        names.B(i, second.o());
                        names.B(i + 1, first.o());
                    }
                }
            }
        }

        /// <summary>
        /// Orders attribute names for the start tag. Each neighbour pair is split by
        /// SplitPrefixedName into prefix and local part. Prefixed names are compared by the
        /// namespace that FindPrefix finds for "xmlns:" plus the prefix, not by the prefix text.
        /// </summary>
        private void SortNamespaceNames(StringList names)
        {
            ByteBuffer3 firstPrefix = new ByteBuffer3();
            ByteBuffer3 firstLocal = new ByteBuffer3();
            ByteBuffer3 secondPrefix = new ByteBuffer3();
            ByteBuffer3 secondLocal = new ByteBuffer3();
            ByteBuffer3 first = new ByteBuffer3();
            ByteBuffer3 second = new ByteBuffer3();
            for (int pass = 0; pass < names.v() - 1; pass++)
            {
                for (int i = 0; i < names.v() - pass - 1; i++)
                {
                    first.x(names.J(i));
                    second.x(names.J(i + 1));
                    SplitPrefixedName(first.o(), firstPrefix, firstLocal);
                    SplitPrefixedName(second.o(), secondPrefix, secondLocal);

                    // Names without a prefix come first, sorted by local name.
                    if ((!firstPrefix.c("") && secondPrefix.c(""))
                        || (firstPrefix.c("") && secondPrefix.c("") && ByteBuffer3.pQ(firstLocal.o(), secondLocal.o()) > 0))
                    {
                        names.B(i, second.o());
                        names.B(i + 1, first.o());
                    }

                    // Prefixed names are sorted by namespace, then by local name.
                    if (!firstPrefix.c("") && !secondPrefix.c(""))
                    {
                        firstPrefix.x(FindPrefix(FormatWithSingleArg("xmlns:", firstPrefix.o()), true));
                        secondPrefix.x(FindPrefix(FormatWithSingleArg("xmlns:", secondPrefix.o()), true));
                        if (ByteBuffer3.pQ(firstPrefix.o(), secondPrefix.o()) > 0
                            || (ByteBuffer3.pQ(firstPrefix.o(), secondPrefix.o()) == 0 && ByteBuffer3.pQ(firstLocal.o(), secondLocal.o()) > 0))
                        {
                            names.B(i, second.o());
                            names.B(i + 1, first.o());
                        }
                    }
                }
            }
        }

        private void EscapeAttributeValue(string value, ByteBuffer3 output)
        {
            // Writes an attribute value, escaping quotes and control characters.
            ByteBuffer3 source = new ByteBuffer3();
            ByteBuffer3 decoded = new ByteBuffer3();

            output.l();
            source.x(value);
            // Character references are decoded first, so a value that already holds &quot; is not
            // escaped twice. The decoded '"' is then written as &quot; once.
            DecodeEntities(source.o(), decoded);
            value = decoded.o();
            int length = CountChars(value);
            for (int i = 0; i < length; i++)
            {
                char ch = ColumnVisitor.ReadCharAt<string>(value, i, '\u008D', 'â');
                if (ch == '"')
                {
                    output.l("&quot;");
                }
                else if (IsControlChar(ch))
                {
                    AppendHexReference(output, ch);
                }
                else
                {
                    output.Y(ch);
                }
            }
        }

        /// <summary>
        /// Decides which namespace declarations the current start tag carries. In modes 2 and 3 the
        /// list is replaced by the declarations recorded for this element (found by state.index).
        /// Each errorSink name that has a value on the element, or among declared namespaces, is
        /// then added once, passed to ReleaseNamespace and taken out of errorSink. In other modes,
        /// a name is cleared when the element does not bind it or IsPrefixDeclared finds the
        /// binding already in scope.
        /// </summary>
        private void ResolveNamespaces(StringList namespaceNames)
        {
            NameMatchSet names = GetWriter();
            if (this.IsDocumentStarted())
            {
                NamespaceUsage usage = FindNamespaceUsage(this.state.index);
                if (usage == null)
                {
                    namespaceNames.B();
                }
                else
                {
                    usage.CopyNamespacesTo(namespaceNames);
                }

                if (this.state.errorSink.v() > 0)
                {
                    ByteBuffer3 value = new ByteBuffer3();
                    ByteBuffer3 name = new ByteBuffer3();
                    StringList declared = new StringList();
                    base.ApplyNamespaces(declared);
                    StringList handled = new StringList();

                    for (int i = 0; i < this.state.errorSink.v(); i++)
                    {
                        name.x("");
                        name.l(this.state.errorSink.J(i));
                        value.l();
                        names.TryMatchPrimary(name.o(), value);
                        if (value.Q() <= 0)
                        {
                            if (declared.M(name.o()) != -1)
                            {
                                value.x(FindPrefix(name.o(), false));
                            }
                        }
                        if (value.Q() > 0)
                        {
                            if (namespaceNames.M(name.o()) < 0)
                            {
                                namespaceNames.P(name.o());
                            }
                            handled.Q(i);
                            if (this.IsDocumentStarted())
                            {
                                if (usage != null)
                                {
                                    usage.AddNamespace(name.o());
                                }
                                ReleaseNamespace(name.o(), value.o());
                            }
                        }
                    }

                    // errorSink is rebuilt from remaining, which keeps the unhandled names in
                    // their original order and leaves out every index stored in handled.
                    if (handled.v() > 0)
                    {
                        StringList remaining = new StringList();
                        for (int i = 0; i < this.state.errorSink.v(); i++)
                        {
                            bool found = false;
                            for (int j = 0; j < handled.v(); j++)
                            {
                                if (handled.w(j) == i)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                remaining.P(this.state.errorSink.J(i));
                            }
                        }
                        this.state.errorSink.B();
                        for (int i = 0; i < remaining.v(); i++)
                        {
                            this.state.errorSink.P(remaining.J(i));
                        }
                    }
                }
            }
            else
            {
                // When the element's GetIgnoreCase is true, inherited declarations that it lacks
                // are added to it with their current prefix value, so that it repeats them itself.
                if (names.GetIgnoreCase())
                {
                    StringList declared = new StringList();
                    base.ApplyNamespaces(declared);
                    for (int i = 0; i < declared.v(); i++)
                    {
                        string name = declared.J(i);
                        ByteBuffer3 value = new ByteBuffer3();
                        if (!names.TryMatchPrimary(name, value))
                        {
                            names.AddPrimary(name, FindPrefix(name, false));
                            namespaceNames.P(name);
                        }
                    }
                }

                ByteBuffer3 uri = new ByteBuffer3();
                for (int i = 0; i < namespaceNames.v(); i++)
                {
                    string name = namespaceNames.J(i);
                    if (!(names.TryMatchPrimary(name, uri) && !this.IsPrefixDeclared(name, uri.o())))
                    {
                        namespaceNames.B(i, "");
                    }
                }
            }
        }

        /// <summary>
        /// Tries to decode one reference at start, where text holds '&amp;'. &amp;apos; and
        /// &amp;quot; give their characters, and &amp;#x with hex digits or &amp;# with decimal
        /// digits up to ';' give the character when its value is at most 255. Any other form, a
        /// missing ';' or a bad digit returns -1; success returns the index just past the
        /// reference. In "a&amp;#x41;b" with start 1, end is 6, the value is 4*16+1 = 65, 'A' goes
        /// to output, and 7 is returned.
        /// </summary>
        private int DecodeEntity(string text, int start, ByteBuffer3 output)
        {
            int length = CountChars(text);
            if (start + 5 < length && XmlAlgorithmMapper.StartsWithText(SubstringRange(text, start, start + 6), "&apos;"))
            {
                output.x("'");
                return start + 6;
            }
            if (start + 5 < length && XmlAlgorithmMapper.StartsWithText(SubstringRange(text, start, start + 6), "&quot;"))
            {
                output.x("\"");
                return start + 6;
            }
            // Fewer than four characters from start cannot hold a numeric reference with a digit
            // and ';', so this returns -1.
            if (start + 3 >= length)
            {
                return -1;
            }

            if (XmlAlgorithmMapper.StartsWithText(SubstringRange(text, start, start + 3), "&#x"))
            {
                int end = this.IndexOfText(text, ";", start + 3);
                if (end < 0)
                {
                    return -1;
                }
                int value = 0;
                for (int i = start + 3; i < end; i++)
                {
                    char ch = ColumnVisitor.ReadCharAt<string>(text, i, 'ͦ', '̉');
                    if (ch >= '0' && ch <= '9')
                    {
                        value = value * 16 + (ch - '0');
                    }
                    else if (ch >= 'a' && ch <= 'f')
                    {
                        value = value * 16 + (ch - 'a' + 10);
                    }
                    else if (ch >= 'A' && ch <= 'F')
                    {
                        value = value * 16 + (ch - 'A' + 10);
                    }
                    else
                    {
                        return -1;
                    }
                }
                if (value > 255)
                {
                    return -1;
                }
                output.l();
                output.Y((char)value);
                return end + 1;
            }

            // This test comes after the &#x test, because every hexadecimal reference also begins
            // with &#.
            if (XmlAlgorithmMapper.StartsWithText(SubstringRange(text, start, start + 2), "&#"))
            {
                int end = this.IndexOfText(text, ";", start + 2);
                if (end < 0)
                {
                    return -1;
                }
                int value = 0;
                for (int i = start + 2; i < end; i++)
                {
                    char ch = ColumnVisitor.ReadCharAt<string>(text, i, 'ɥ', 'Ȋ');
                    if (ch >= '0' && ch <= '9')
                    {
                        value = value * 10 + (ch - '0');
                    }
                    else
                    {
                        return -1;
                    }
                }
                if (value > 255)
                {
                    return -1;
                }
                output.l();
                output.Y((char)value);
                return end + 1;
            }

            return -1;
        }

        private void DecodeEntities(string text, ByteBuffer3 output)
        {
            // Replaces character references by their characters; other '&' sequences are kept.
            ByteBuffer3 entity = new ByteBuffer3();
            while (true)
            {
                // Each round searches the remaining text from its start, and that text shrinks
                // every round, so the loop ends once no '&' is left.
                int index = this.IndexOfText(text, "&", 0);
                if (index < 0)
                {
                    output.l(text);
                    return;
                }
                output.l(SubstringRange(text, 0, index));
                // When DecodeEntity fails, only the '&' is passed on and scanning resumes right
                // after it. So "&amp;" is kept as it is, while "&&#65;" gives output "&" and then
                // "A".
                int next = this.DecodeEntity(text, index, entity);
                if (next < 0)
                {
                    output.l("&");
                    text = this.SubstringAt(text, index + 1);
                }
                else
                {
                    output.l(entity.o());
                    text = this.SubstringAt(text, next);
                }
            }
        }

        /// <summary>
        /// Only the low eight bits of ch are used. Digits are produced least significant first and
        /// then emitted in reverse: 31 gives "F" and then "1", so the result is &amp;#x1F;.
        /// </summary>
        private void AppendHexReference(ByteBuffer3 output, char ch)
        {
            // Writes the character as a hexadecimal character reference.
            output.l("&#x");
            StringList digits = new StringList();
            string[] hexDigits = new string[]
            {
                "0", "1", "2", "3", "4", "5", "6", "7",
                "8", "9", "A", "B", "C", "D", "E", "F"
            };

            int value = ch & 255;
            while (value > 0)
            {
                int digit = value % 16;
                value /= 16;
                digits.P(hexDigits[digit]);
            }
            for (int i = digits.v() - 1; i >= 0; i--)
            {
                output.l(digits.J(i));
            }
            output.l(";");
        }

        /// <summary>
        /// Namespace declarations are written before ordinary attributes, each as name="value".
        /// Values are written exactly as given, so they must already be escaped, as
        /// CollectAttributes does.
        /// </summary>
        private void WriteStartTag(string name, StringList namespaceNames, StringList attributeNames, StringList namespaceValues, StringList attributeValues, ByteBuffer3 output)
        {
            output.l("<");
            output.l(name);
            for (int i = 0; i < namespaceNames.v(); i++)
            {
                // Namespace attributes that were cleared are not written.
                if (!XmlAlgorithmMapper.StartsWithText(namespaceNames.J(i), ""))
                {
                    output.l(" ");
                    output.l(namespaceNames.J(i));
                    output.l("=\"");
                    output.l(namespaceValues.J(i));
                    output.l("\"");
                }
            }
            for (int i = 0; i < attributeNames.v(); i++)
            {
                output.l(" ");
                output.l(attributeNames.J(i));
                output.l("=\"");
                output.l(attributeValues.J(i));
                output.l("\"");
            }
            output.l(">");
        }

        /// <summary>
        /// True for codes 0 to 31 and 127. Characters above 127 pass through unchanged.
        /// </summary>
        private bool IsControlChar(char ch)
        {
            int code = ch;
            return code == 127 || code <= 31;
        }

        private bool IsPrefixDeclared(string name, string uri)
        {
            // Checks whether the prefix is already bound to the uri at a higher level.
            NameMatchSet current = GetWriter();
            // A current element with GetIgnoreCase true returns false here, so ResolveNamespaces
            // keeps every declaration it has.
            if (current.GetIgnoreCase())
            {
                return false;
            }

            ByteBuffer3 value = new ByteBuffer3();
            bool stop = false;
            // Enclosing elements are walked from GetPosition() - 2 downward, and the first one
            // that binds name decides by comparing its value with uri. An element with
            // GetIgnoreCase true is still checked, but it ends the walk. With no binding found,
            // the name counts as declared only when uri has no characters.
            for (int i = this.GetPosition() - 2; i >= 0; i--)
            {
                if (stop)
                {
                    break;
                }
                NameMatchSet element = base.PeekElement(i);
                if (element.GetIgnoreCase())
                {
                    stop = true;
                }
                if (element.TryMatchPrimary(name, value))
                {
                    return value.c(uri);
                }
            }
            return CountChars(uri) == 0;
        }

        private bool IsDocumentStarted()
        {
            // True exactly when ElementCount is 2 or 3, the modes that use the two passes driven
            // by Depth2.
            return base.ElementCount == 3 || base.ElementCount == 2;
        }

        private NamespaceUsage FindNamespaceUsage(int elementId)
        {
            // Searches from the newest entry backwards and returns null when no usage has this id,
            // for instance after an empty usage was popped at the element's end.
            for (int i = PrefixStack.GetCount() - 1; i >= 0; i--)
            {
                NamespaceUsage usage = (NamespaceUsage)PrefixStack.PeekItem(i);
                if (usage.GetElementId() == elementId)
                {
                    return usage;
                }
            }
            return null;
        }

        private void ReleaseNamespace(string name, string uri)
        {
            // Drops later declarations of the same name, then empty usages.
            bool found = false;
            // The first usage that contains name keeps it. In each later usage the name is removed
            // unless it holds a value different from uri there, so only redefinitions survive.
            for (int i = 0; i < PrefixStack.GetCount(); i++)
            {
                NamespaceUsage usage = (NamespaceUsage)PrefixStack.PeekItem(i);
                if (!found)
                {
                    if (usage.ContainsNamespace(name))
                    {
                        found = true;
                    }
                }
                else
                {
                    ByteBuffer3 value = new ByteBuffer3();
                    usage.TryMatchNamespace(name, value);
                    if (!(value.Q() > 0 && !value.c(uri)))
                    {
                        usage.RemoveNamespace(name);
                    }
                }
            }

            // Usages left with no namespaces are removed. The loop walks backwards so that each
            // removal does not shift entries that are still to be checked.
            for (int i = PrefixStack.GetCount() - 1; i >= 0; i--)
            {
                NamespaceUsage usage = (NamespaceUsage)PrefixStack.PeekItem(i);
                if (usage.GetNamespaceCount() == 0)
                {
                    PrefixStack.RemoveAtIndex(i);
                }
            }
        }

        /// <summary>
        /// Removes only the newest entry that is this exact object, compared by reference, and
        /// leaves all other entries alone.
        /// </summary>
        private void PopNamespaceUsage(NamespaceUsage usage)
        {
            for (int i = PrefixStack.GetCount() - 1; i >= 0; i--)
            {
                NamespaceUsage current = (NamespaceUsage)PrefixStack.PeekItem(i);
                if (object.ReferenceEquals(current, usage))
                {
                    PrefixStack.RemoveAtIndex(i);
                    return;
                }
            }
        }

        private void HandleNamespaceEvent(int eventType)
        {
            // Records the namespaces used by each element while the document is collected.
            if (eventType == 1)
            {
                // On a start event a new usage is pushed and tagged with state.index, on both the
                // usage and the writer's names, so the end event and the writing pass can find it.
                // It gets each prefix declaration that the element and its attributes need and
                // that no ancestor already binds, plus primary names whose prefix is listed in
                // errorSink. The usage is then copied into names.
                StringList prefixes = new StringList();
                NamespaceUsage added = new NamespaceUsage();
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(PrefixStack, added, 130, '\u0094');
                NamespaceUsage usage = (NamespaceUsage)PrefixStack.GetLastItem();
                NameMatchSet names = GetWriter();
                names.SetIndex(this.state.index);
                usage.SetElementId(this.state.index);
                CollectNamespacePrefixes(names, prefixes);
                for (int i = 0; i < prefixes.v(); i++)
                {
                    if (!IsNamespaceBound(prefixes.J(i)))
                    {
                        usage.AddNamespace(prefixes.J(i));
                    }
                }

                if (this.state.errorSink.v() > 0)
                {
                    StringList primary = new StringList();
                    names.CopyPrimaryTo(primary);
                    for (int i = 0; i < primary.v(); i++)
                    {
                        ByteBuffer3 prefix = new ByteBuffer3();
                        prefix.x(primary.J(i));
                        if (prefix.hl(""))
                        {
                            // For a name such as "xmlns:p", dropping five characters and then the
                            // ':' leaves "p", which is looked up in errorSink.
                            prefix.x(this.SubstringAt(prefix.o(), 5));
                            if (prefix.hl(":"))
                            {
                                prefix.x(this.SubstringAt(prefix.o(), 1));
                            }
                        }
                        if (this.state.errorSink.M(prefix.o()) != -1)
                        {
                            usage.AddNamespace(primary.J(i));
                        }
                    }
                }
                usage.CopyTo(names);
            }
            else if (eventType == 2)
            {
                // On an end event the element's usage is popped only when it recorded no
                // namespaces, so usages that declare something stay for the writing pass.
                NameMatchSet names = GetWriter();
                NamespaceUsage usage = FindNamespaceUsage(names.GetIndex());
                if (usage.GetNamespaceCount() == 0)
                {
                    PopNamespaceUsage(usage);
                }
            }
        }

        private void CollectNamespacePrefixes(NameMatchSet names, StringList prefixes)
        {
            // Collects the namespace attribute names needed by the element and its attributes.
            ByteBuffer3 name = new ByteBuffer3();
            ByteBuffer3 prefix = new ByteBuffer3();
            StringList secondary = new StringList();
            int colon;
            prefixes.B();

            // Attribute names are handled first and the element's own name last, and each prefix
            // is added only when it is not listed yet. Only a colon after the first character
            // counts, so a name that starts with ':' is treated as unprefixed.
            names.CopySecondaryTo(secondary);
            for (int i = 0; i < secondary.v(); i++)
            {
                prefix.x("");
                name.x(secondary.J(i));
                colon = name.hi(":");
                if (colon > 0)
                {
                    name.e(0, colon);
                    prefix.l(":");
                    prefix.l(name.o());
                    if (prefixes.M(prefix.o()) < 0)
                    {
                        prefixes.P(prefix.o());
                    }
                }
            }

            prefix.x("");
            name.x(names.GetText());
            colon = name.hi(":");
            if (colon > 0)
            {
                name.e(0, colon);
                prefix.l(":");
                prefix.l(name.o());
            }
            if (prefixes.M(prefix.o()) < 0)
            {
                prefixes.P(prefix.o());
            }
        }

        private bool IsNamespaceBound(string name)
        {
            // Checks whether an enclosing element already binds the name to the same namespace.
            for (int i = this.GetPosition() - 2; i >= 0; i--)
            {
                NameMatchSet element = base.PeekElement(i);
                NamespaceUsage usage = FindNamespaceUsage(element.GetIndex());
                if (usage != null && usage.ContainsNamespace(name))
                {
                    ByteBuffer3 value = new ByteBuffer3();
                    value.x(this.FindNamespaceAt(name, i));
                    return value.c(FindPrefix(name, true));
                }
            }
            return this.ContainsText("", FindPrefix(name, true));
        }

        /// <summary>
        /// Routes one parse event by eventType. state.index rises on every start event in both
        /// passes, and CloseOutput resets it between them, so element ids match in both passes.
        /// While collecting, events only feed HandleNamespaceEvent. Otherwise 1 writes a start tag
        /// and 2 an end tag named closingName. 5 writes a tidied instruction, 3 raw text in modes
        /// 1, 3 and 5, 0 formatted text, 6 a section, and 4 formatted text while IsEmpty is set.
        /// </summary>
        protected internal override void DispatchEvent(int eventType, string text, string kind, string name, string closingName)
        {
            if (eventType == 1)
            {
                this.state.index++;
            }

            if (this.IsDocumentStarted() && Depth2 == 0)
            {
                HandleNamespaceEvent(eventType);
            }
            else if (eventType == 1)
            {
                StringList namespaceNames = new StringList();
                StringList attributeNames = new StringList();
                StringList namespaceValues = new StringList();
                StringList attributeValues = new StringList();
                ByteBuffer3 tag = new ByteBuffer3();
                // The four lists are filled together and stay aligned by index, which
                // WriteStartTag relies on when it pairs names with values.
                this.CollectAttributes(namespaceNames, attributeNames, namespaceValues, attributeValues);
                WriteStartTag(name, namespaceNames, attributeNames, namespaceValues, attributeValues, tag);
                this.WriteRaw(eventType, tag.o());
            }
            else if (eventType == 2)
            {
                ByteBuffer3 tag = new ByteBuffer3();
                WriteEndTag(closingName, tag);
                this.WriteRaw(eventType, tag.o());
            }
            else if (eventType == 5)
            {
                ByteBuffer3 instruction = new ByteBuffer3();
                instruction.x(FormatProcessingInstruction(text));
                if (!instruction.hr("xml version") && instruction.Q() != 0)
                {
                    this.WriteRaw(eventType, instruction.o());
                }
            }
            else if (eventType == 3)
            {
                if (base.ElementCount == 1 || base.ElementCount == 3 || base.ElementCount == 5)
                {
                    this.WriteRaw(eventType, text);
                }
            }
            else if (eventType == 0)
            {
                this.WriteRaw(eventType, this.FormatText(text));
            }
            else if (eventType == 6)
            {
                this.WriteRaw(eventType, FormatSection(kind, name, text));
            }
            else if (eventType == 4)
            {
                if (base.IsEmpty)
                {
                    this.WriteRaw(eventType, this.FormatText(text));
                }
            }
        }

        protected internal override void CloseOutput()
        {
            // The first close ends the collecting pass and replays the document for writing.
            if (this.IsDocumentStarted())
            {
                // Depth2 tells the two calls apart. The first call switches it to 1 and resets
                // state.index, so ids restart at 1 on the first start event. The next call sets it
                // back to 0, clears PrefixStack and closes the base writer.
                if (Depth2 == 0)
                {
                    Depth2 = 1;
                    this.state.index = 0;
                    this.ResetState();
                    ((XmlOutputWriter)this).Flush2();
                }
                else
                {
                    Depth2 = 0;
                    this.state.index = 0;
                    TableInfoCollection.ClearList<System.Collections.ArrayList>(PrefixStack, 155, 188);
                    base.CloseOutput();
                }
            }
            else
            {
                base.CloseOutput();
            }
        }

        protected internal override void WriteRaw(int eventType, string text)
        {
            // Declarations and comments outside the root element go on lines of their own.
            if ((eventType == 5 || eventType == 3) && this.GetPosition() == 0)
            {
                // A '\n' is written before such an item only when something was written already,
                // so the output does not begin with an empty line. IsClosed3 then puts the next
                // non-empty output on a new line as well.
                if (HasContent2)
                {
                    GetAttributeString("\n");
                }
                GetAttributeString(text);
                IsClosed3 = true;
            }
            else
            {
                if (IsClosed3 && CountChars(text) > 0)
                {
                    GetAttributeString("\n");
                    IsClosed3 = false;
                }
                GetAttributeString(text);
            }

            // HasContent2 is set by the first non-empty text and is never cleared here; only
            // ResetWriter clears it.
            if (!HasContent2 && CountChars(text) > 0)
            {
                HasContent2 = true;
            }
        }
    }
}
