/*
 * Turns a parenthesised search-filter text into a BER tree built with BerCodec. Parse reads the
 * outer '(' and then either a composite operator or a single item. For a composite, NextFilter
 * cuts out each balanced inner filter and gives it to a new FilterParser over the same buffer,
 * whose BuildResult recurses. ParseItem encodes one comparison, using WriteExtensibleMatch for the
 * ':=' form. Each parser parses at most once and caches its tree.
 */
using System;
using nsoftware.core;

namespace Asn1Codec
{
  /// <summary>
  /// Parses a search filter into its encoded form.
  /// </summary>
  internal sealed class FilterParser
  {
    byte[] filter;                    // the buffer with the filter text
    int position;                     // the current position
    /// <summary>
    /// Stays null until Parse runs, which is how BuildResult knows whether parsing is still due.
    /// </summary>
    Rc4RandomGenerator.Session state; // holds the encoded filter once it has been built

    internal FilterParser(byte[] text, int start)
    {
      state = new Rc4RandomGenerator.Session();
      state.session = null;

      filter = text;
      position = start;
    }

    /// <summary>
    /// Skips whitespace; if the next byte is '(', it moves position past the matching ')' and
    /// returns a parser that starts at that '('; any other byte, such as the closing ')' of the
    /// enclosing composite, returns null and ends the caller's loop.
    /// </summary>
    private FilterParser NextFilter()
    {
      // jump to the next non space character
      while (filter[position] == ' ' || (filter[position] >= '\t' && filter[position] <= '\r')) position++;

      int depth = 0;
      int start = position;

      // if it starts with '(' try to load an inner filter
      if (filter[position] == '(')
      {
        while (position < filter.Length)
        {
          byte current = filter[position++];
          switch (current)
          {
            // Skipping the escaped byte keeps an escaped parenthesis from changing the depth.
            case (byte)'\\': position++; break;     // escape char, jump over one char
            case (byte)'(': depth++; break;         // open count
            case (byte)')': depth--; break;         // close count
          }

          if (depth == 0) return new FilterParser(filter, start);
        }

        throw new PgpException(335, "Error in filter.");
      }

      return null;
    }

    private void WriteExtensibleMatch(BerCodec codec, string attribute, string value)
    {
      string matchingRule = "", attributeType;
      int index = CHTTPContextWrapper.IndexOfString(attribute, ":dn", 238, 'Å');
      bool dnAttributes = index >= 0;

      if (dnAttributes)
      { // with dn attributes
        attributeType = TextCodec3.SubstringRange(attribute, 0, index);
        if (index + 4 <= attribute.Length) matchingRule = TextCodec3.SubstringFrom(attribute, index + 4);
      }
      else
      {
        index = CHTTPContextWrapper.IndexOfString(attribute, ":", 657, 'ʺ');

        if (index > -1)
        { // with a matching rule
          attributeType = TextCodec3.SubstringRange(attribute, 0, index);
          matchingRule = TextCodec3.SubstringFrom(attribute, index + 1);
        }
        else
        {
          attributeType = attribute;
        }
      }

      // Fields go out in the order rule, type, value, dnAttributes, and tag 169 is set last on the
      // whole item.
      if (StringLengthHelper.J(matchingRule, 430, 397) > 0)
      { // has a matching rule?
        codec.WriteContent(TextCodec3.EncodeAsciiOrLatin1Bytes(matchingRule), /*MatchingRule*/129);
      }

      if (StringLengthHelper.J(attributeType, 423, 388) > 0)
      { // has an attribute type?
        codec.WriteContent(TextCodec3.EncodeAsciiOrLatin1Bytes(attributeType), /*Type*/130);
      }

      codec.WriteContent(TextCodec3.EncodeAsciiOrLatin1Bytes(value), /*MatchValue*/131);

      codec.WriteBoolWithTag(dnAttributes, /*DnAttributes*/132);

      codec.SetTag(/*ExtensibleMatch*/169);
    }

    /// <summary>
    /// Parses one comparison from the attribute up to its ')'. The byte before '=' picks the
    /// operator; for a plain '=' the value bytes decide: '*' alone gives Present, plain text gives
    /// EqualityMatch, and text mixed with '*' gives Substrings.
    /// </summary>
    private BerCodec ParseItem()
    {
      int start = position;
      int type = 0;
      BerCodec item = new BerCodec();
      BerCodec nested = null;

      try
      {
        while (filter[position] != '=') position++; // move to the '=' char

        switch (filter[position - 1])
        {
          case (byte)'~': type = /*ApproxMatch*/168; goto default;
          case (byte)'>': type = /*GreaterOrEqual*/165; goto default;
          case (byte)'<': type = /*LessOrEqual*/166; goto default;

          case (byte)':':    // extensible match
            string attribute = TextCodec3.DecodeAsciiOrLatin1Range(filter, start, position - 1 - start);  // the attribute description
            // The value runs to the end of the buffer and is then cut at the first ')' found after
            // its first byte.
            string value = TextCodec3.DecodeAsciiOrLatin1Range(filter, position + 1, filter.Length - (position + 1)); // the value

            if (CHTTPContextWrapper.IndexOfString(value, ")", 627, 'ɘ') > 0)
            {
              // cut the value at the closing parenthesis
              value = TextCodec3.SubstringRange(value, 0, CHTTPContextWrapper.IndexOfString(value, ")", 22, '='));
            }

            WriteExtensibleMatch(item, attribute, value);
            nested = new BerCodec();
            nested.WriteDecoderContent(item);
            return nested;
          default:
            // For '~=', '>=' and '<=' the operator byte before '=' is left out of the attribute
            // name.
            int end = type == 0 ? position : position - 1;
            byte[] attributeName = new byte[end - start];
            Buffer.BlockCopy(filter, start, attributeName, 0, end - start);
            item.WriteOctetString(attributeName);
            position++;

            StreamHelper buffer = new StreamHelper();

            while (true)
            {
              byte current = filter[position++];
              // For 'cn=ab*cd*ef)': 'ab' gives EqualityMatch, the first '*' turns it into
              // Substrings with Initial ab, the second '*' adds Any cd, and ')' adds Final ef;
              // each '*' then starts a fresh buffer.
              if (current == '*')
              {
                switch (type)
                {
                  case 0:
                    type = /*Present*/135; break;
                  case /*Present*/135:
                    type = /*Substrings*/164; break;
                  case /*EqualityMatch*/163:
                    type = /*Substrings*/164; nested = new BerCodec(); nested.WriteContent(buffer.ToByteArray(), /*Initial*/128); break;
                  case /*Substrings*/164:
                    byte[] part = buffer.ToByteArray();
                    // Empty parts between stars are skipped, so 'cn=a**b)' yields only Initial a
                    // and Final b.
                    if (part.Length > 0) nested.WriteContent(part, /*Any*/129);
                    break;
                  default:
                    throw new PgpException(335, "Error in filter.");    // wild cards cannot appear in any other place
                }

                buffer = new StreamHelper();
              }
              else if (current == ')')
              {
                switch (type)
                {
                  case /*Present*/135:
                    // For Present the attribute name alone becomes the content under tag 135,
                    // replacing the item that already held it as an octet string.
                    item = new BerCodec();
                    item.WriteContent(attributeName, type);
                    return item;
                  case /*Substrings*/164:
                    byte[] part = buffer.ToByteArray();
                    if (part.Length > 0) nested.WriteContent(part, /*Final*/130);

                    nested.BeginSequence();
                    item.WriteDecoderContent(nested);

                    break;
                  case /*EqualityMatch*/163:
                  case /*GreaterOrEqual*/165:
                  case /*LessOrEqual*/166:
                  case /*ApproxMatch*/168:
                    item.WriteOctetString(buffer.ToByteArray());  // the value
                    break;
                  case 167:
                    break;
                }

                item.SetTag(type);  // the type
                return item;
              }
              else
              {
                switch (type)
                {
                  case 0:
                    type = /*EqualityMatch*/163;
                    break;
                  case /*Present*/135:
                    type = /*Substrings*/164;
                    nested = new BerCodec();
                    break;
                }

                // A backslash followed by a hex digit is read as a two-digit hex byte, so '\2a'
                // adds byte 0x2A as plain data instead of a wildcard; any other escaped byte is
                // taken as it is.
                if (current == '\\')
                {
                  if ((filter[position] >= '0' && filter[position] <= '9') ||
                  (filter[position] >= 'A' && filter[position] <= 'F') ||
                  (filter[position] >= 'a' && filter[position] <= 'f'))
                  { // they should be hex
                    current = StreamCodec.GetHexByteAt(filter, position);
                    position += 2;
                  }
                  else
                  {
                    current = filter[position++];
                  }
                }

                buffer.Write((int)current);
              }
            }
        }
      }
      catch (Exception e)
      {
        throw new PgpException(335, "Error in filter: " + PgpException.Y(e));
      }
    }

    /// <summary>
    /// Needs '(' at the current position. '&amp;', '|' or '!' after it makes a composite, whose
    /// inner filters are appended in order and then tagged 160, 161 or 162; anything else is parsed
    /// as a single item.
    /// </summary>
    private void Parse()
    {
      int type;

      try
      {
        if (filter[position++] != '(') throw new PgpException(335, "Error in filter.");

        state.session = new BerCodec();

        switch (filter[position])
        {
          case (byte)'&':
            type = /*And*/160; break;
          case (byte)'|':
            type = /*Or*/161; break;
          case (byte)'!':
            type = /*Not*/162; break;
          default:
            state.session.WriteDecoderContent(ParseItem());
            return;
        }

        position++;

        FilterParser inner; // the inner filter

        while ((inner = NextFilter()) != null)
        {
          // Each inner parser recurses through its own BuildResult, so the nesting of the tree
          // follows the parentheses.
          state.session.WriteDecoderContent(inner.BuildResult());
        }

        state.session.SetTag(type);
      }
      catch (Exception e)
      {
        throw new PgpException(335, "Error in filter: " + PgpException.Y(e));
      }
    }

    /// <summary>
    /// Parses on the first call only; later calls return the same cached tree.
    /// </summary>
    internal BerCodec BuildResult()
    {
      if (state.session == null) Parse();

      return (BerCodec)state.session;
    }
  }
}
