/*
 * Turns an LDAP string filter held as ASCII bytes, such as (&(cn=a*)(!(sn=b))), into a BER-encoded
 * LDAP Filter in a BerCodec. Build parses once and caches the result in the ResultHolder. Parse
 * either hands a simple comparison to ParseItem or, for &, | and !, takes each parenthesised child
 * from NextSubFilter and appends that child parser's Build output. Parent and child parsers share
 * one byte array and differ only in start position. Failures surface as OpmlException code 335.
 */
using System;

namespace Asn1Codec
{
    internal sealed class FilterParser
    {
        private const byte AndChar = 38;
        private const byte OrChar = 124;
        private const byte NotChar = 33;
        private const byte WildcardChar = 42;
        private const byte ApproxChar = 126;
        private const byte EqualsChar = 61;
        private const byte GreaterChar = 62;
        private const byte LessChar = 60;
        private const byte OpenParen = 40;
        private const byte CloseParen = 41;
        private const byte EscapeChar = 92;
        private const byte ColonChar = 58;
        /// <summary>
        /// Identifiers of the LDAP Filter choice: constructed context tags 0 to 6, 8 and 9 for and,
        /// or, not, equality, substrings, greaterOrEqual, lessOrEqual, approxMatch and
        /// extensibleMatch, and primitive tag 7 for present.
        /// </summary>
        private const int AndTag = 160;
        private const int OrTag = 161;
        private const int NotTag = 162;
        private const int EqualityTag = 163;
        private const int SubstringsTag = 164;
        private const int GreaterOrEqualTag = 165;
        private const int LessOrEqualTag = 166;
        private const int PresentTag = 135;
        private const int ApproxMatchTag = 168;
        private const int ExtensibleMatchTag = 169;
        /// <summary>
        /// Primitive context tags 0 to 2 mark the initial, any and final substring parts; tags 1
        /// and 2 also mark the matching rule and the type in an extensible match.
        /// </summary>
        private const int ContextTag0 = 128;
        private const int ContextTag1 = 129;
        private const int ContextTag2 = 130;
        private byte[] filter;
        private int position;
        private ResultHolder result;

        /// <summary>
        /// The stream the parser builds an item into.
        /// </summary>
        internal sealed class ResultHolder
        {
            internal BerCodec Reference;
        }

        /// <summary>
        /// position must point at the '(' that opens this parser's filter; nothing is parsed until
        /// Build runs.
        /// </summary>
        internal FilterParser(byte[] filter, int position)
        {
            result = new ResultHolder();
            result.Reference = null;
            this.filter = filter;
            this.position = position;
        }

        /// <summary>
        /// Skips spaces and bytes 9 to 13, then returns null unless a '(' follows, which is how a
        /// composite stops at its own closing ')'. Otherwise it walks to the matching ')', counting
        /// depth and skipping the byte after each backslash, leaves position just past it and
        /// returns a parser at the '('. For (&amp;(a=1)(b=2)), successive calls give parsers at
        /// offsets 2 and 7, then null at 12. Running out of bytes first throws code 335.
        /// </summary>
        private FilterParser NextSubFilter()
        {
            while (filter[position] == 32 || (filter[position] >= 9 && filter[position] <= 13))
            {
                position++;
            }
            if (filter[position] != OpenParen)
            {
                return null;
            }
            int depth = 0;
            int start = position;
            while (position < filter.Length)
            {
                switch (filter[position++])
                {
                    case EscapeChar:
                        position++;
                        break;
                    case OpenParen:
                        depth++;
                        break;
                    case CloseParen:
                        depth--;
                        break;
                }
                if (depth == 0)
                {
                    return new FilterParser(filter, start);
                }
            }
            throw new OpmlException(335, "Error in filter.");
        }

        /// <summary>
        /// With :dn present, the type is the text before it and the rule is the text after ':dn:',
        /// so cn:dn:rule gives type cn, rule "rule" and dnAttributes true, while cn:dn alone gives
        /// an empty rule because index+4 passes the end. Otherwise the first ':' splits type from
        /// rule, and with no ':' the whole text is the type. An empty rule or type is omitted; the
        /// value and dnAttributes are always written.
        /// </summary>
        private void WriteExtensibleMatch(BerCodec codec, string attribute, string value)
        {
            int index = StringIndexer.IndexOf<string, string>(attribute, ":dn", 934, 982);
            string matchingRule = "";
            string type = "";
            bool dnAttributes = index >= 0;
            if (dnAttributes)
            {
                type = BufferHelper.Substring(attribute, 0, index);
                matchingRule = index + 4 <= attribute.Length ? BufferHelper.Substring2(attribute, index + 4) : "";
            }
            else
            {
                index = StringIndexer.IndexOf<string, string>(attribute, ":", 255, 143);
                if (index > -1)
                {
                    type = BufferHelper.Substring(attribute, 0, index);
                    matchingRule = BufferHelper.Substring2(attribute, index + 1);
                }
                else
                {
                    type = attribute;
                }
            }
            if (ValueHelper.MeasureStringLength<string>(matchingRule, 218, 207) > 0)
            {
                codec.WriteTaggedRaw(BufferHelper.ToAsciiBytes(matchingRule), ContextTag1);
            }
            if (ValueHelper.MeasureStringLength<string>(type, 530, 519) > 0)
            {
                codec.WriteTaggedRaw(BufferHelper.ToAsciiBytes(type), ContextTag2);
            }
            codec.WriteTaggedRaw(BufferHelper.ToAsciiBytes(value), 131);
            codec.WriteBoolean(dnAttributes, 132);
            codec.SetIdentifier(ExtensibleMatchTag);
        }

        /// <summary>
        /// Starts just after the item's '(' and scans to the first '='. The byte before it selects
        /// ~=, &gt;=, &lt;= or an extensible match; otherwise the value bytes decide the type.
        /// </summary>
        private BerCodec ParseItem()
        {
            int start = position;
            int filterType = 0;
            BerCodec item = new BerCodec();
            BerCodec substrings = null;
            try
            {
                while (filter[position] != EqualsChar)
                {
                    position++;
                }
                switch (filter[position - 1])
                {
                    case ApproxChar:
                        filterType = ApproxMatchTag;
                        break;
                    case GreaterChar:
                        filterType = GreaterOrEqualTag;
                        break;
                    case LessChar:
                        filterType = LessOrEqualTag;
                        break;
                    case ColonChar:
                        {
                            // The value runs from after '=' to the end of the whole filter and is
                            // cut at the first ')' if that lies past its first byte; escapes are
                            // not decoded on this path.
                            string attribute = BufferHelper.GetString(filter, start, position - 1 - start);
                            string value = BufferHelper.GetString(filter, position + 1, filter.Length - (position + 1));
                            if (StringIndexer.IndexOf<string, string>(value, ")", 745, 665) > 0)
                            {
                                value = BufferHelper.Substring(value, 0, StringIndexer.IndexOf<string, string>(value, ")", 278, 358));
                            }
                            WriteExtensibleMatch(item, attribute, value);
                            BerCodec wrapper = new BerCodec();
                            wrapper.AppendReader(item);
                            return wrapper;
                        }
                }
                // For ~=, >= and <= the operator byte is left out of the attribute, so cn>=5 gives
                // attribute cn.
                int attributeEnd = filterType == 0 ? position : position - 1;
                byte[] attributeBytes = new byte[attributeEnd - start];
                ArrayCopier2.CopyArray(filter, start, attributeBytes, 0, attributeEnd - start);
                item.WriteTaggedOctetsDefault(attributeBytes);
                position++;
                StreamBuffer buffer = new StreamBuffer();
                // filterType works as the state: 0 before any value byte, present after a leading
                // '*', equality after a plain byte, and substrings once text and '*' mix. cn=a*b*c
                // yields initial a, any b and final c; cn=*b* yields only any b; cn=* stays
                // present.
                while (true)
                {
                    byte current = filter[position++];
                    if (current == WildcardChar)
                    {
                        switch (filterType)
                        {
                            case 0:
                                filterType = PresentTag;
                                break;
                            case PresentTag:
                                filterType = SubstringsTag;
                                break;
                            case EqualityTag:
                                filterType = SubstringsTag;
                                substrings = new BerCodec();
                                substrings.WriteTaggedRaw(buffer.ToBytes(), ContextTag0);
                                break;
                            case SubstringsTag:
                                byte[] part = buffer.ToBytes();
                                if (part.Length > 0)
                                {
                                    substrings.WriteTaggedRaw(part, ContextTag1);
                                }
                                break;
                            default:
                                throw new OpmlException(335, "Error in filter.");
                        }
                        buffer = new StreamBuffer();
                    }
                    else if (current == CloseParen)
                    {
                        switch (filterType)
                        {
                            case PresentTag:
                                // present is a primitive element holding only the attribute name,
                                // so the item built so far is dropped.
                                item = new BerCodec();
                                item.WriteTaggedRaw(attributeBytes, filterType);
                                return item;
                            case SubstringsTag:
                                byte[] last = buffer.ToBytes();
                                if (last.Length > 0)
                                {
                                    substrings.WriteTaggedRaw(last, ContextTag2);
                                }
                                // Trailing text after the last '*' becomes the final part, and
                                // then the parts codec is appended after the attribute.
                                substrings.BeginSequence();
                                item.AppendReader(substrings);
                                break;
                            case EqualityTag:
                            case GreaterOrEqualTag:
                            case LessOrEqualTag:
                            case ApproxMatchTag:
                                item.WriteTaggedOctetsDefault(buffer.ToBytes());
                                break;
                        }
                        item.SetIdentifier(filterType);
                        return item;
                    }
                    else
                    {
                        switch (filterType)
                        {
                            case 0:
                                filterType = EqualityTag;
                                break;
                            case PresentTag:
                                filterType = SubstringsTag;
                                substrings = new BerCodec();
                                break;
                        }
                        // A backslash followed by a hex digit takes two hex digits as one byte, so
                        // \2a becomes the byte 0x2a; any other escaped byte is kept as it is.
                        // Either way the byte goes into the buffer, so an escaped '*' or ')' is
                        // treated as data.
                        if (current == EscapeChar)
                        {
                            byte next = filter[position];
                            bool isHex = (next >= 48 && next <= 57) || (next >= 65 && next <= 70) || (next >= 97 && next <= 102);
                            if (isHex)
                            {
                                current = TextCodec2.ParseHexByte(filter, position);
                                position += 2;
                            }
                            else
                            {
                                current = filter[position++];
                            }
                        }
                        buffer.WriteByte((int)current);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure here, including the 335 errors above and index errors when the
                // filter ends early, is rethrown as code 335 with the inner text after "Error in
                // filter: ".
                string message = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Error in filter: ", OpmlException.GetErrorText(ex), 758, 'ˏ');
                throw new OpmlException(335, message);
            }
        }

        /// <summary>
        /// Needs '(' at position and builds into a new codec held in result.Reference. For '&amp;',
        /// '|' or '!' the children are appended in order, and only then does SetIdentifier apply
        /// the composite tag; any other byte makes a single ParseItem result the codec's content.
        /// </summary>
        private void Parse()
        {
            try
            {
                if (filter[position++] != OpenParen)
                {
                    throw new OpmlException(335, "Error in filter.");
                }
                result.Reference = new BerCodec();
                int operation;
                switch (filter[position])
                {
                    case AndChar:
                        operation = AndTag;
                        break;
                    case OrChar:
                        operation = OrTag;
                        break;
                    case NotChar:
                        operation = NotTag;
                        break;
                    default:
                        result.Reference.AppendReader(ParseItem());
                        return;
                }
                position++;
                FilterParser child;
                while ((child = NextSubFilter()) != null)
                {
                    result.Reference.AppendReader(child.Build());
                }
                result.Reference.SetIdentifier(operation);
            }
            catch (Exception ex)
            {
                string message = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Error in filter: ", OpmlException.GetErrorText(ex), 971, 'ϲ');
                throw new OpmlException(335, message);
            }
        }

        /// <summary>
        /// Parses on the first call only. Children are built through their parent's Parse, so one
        /// Build on the root encodes the whole tree.
        /// </summary>
        internal BerCodec Build()
        {
            if (result.Reference == null)
            {
                Parse();
            }
            return result.Reference;
        }
    }
}
