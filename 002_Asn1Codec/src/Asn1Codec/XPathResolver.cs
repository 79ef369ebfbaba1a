/*
 * Resolves simple slash-separated paths against an IXPathHandler, which the code both queries for
 * nodes and moves with SetXPath. ParsePath splits the text into XPathNode2 steps, each an element
 * or an attribute and each with optional bracket predicates. FindNodes walks those steps, building
 * a cumulative path and moving the handler to each node that exists. ResolvePredicate turns a
 * bracketed step into an indexed step such as item[2] by probing candidates in order, and calls
 * ResolveValue back for relative operands. Because the handler's position is shared state, each
 * probe sets it again before reading and restores it afterwards.
 */
using System;
using System.Collections;
using MelmeTro;

namespace Asn1Codec
{
  /// <summary>
  /// Simple xpath selector, only support simple xpath expresion .
  /// For query RESTFul XML dataset
  /// </summary>
  sealed internal class XPathResolver
  {
    /// <summary>
    /// Gets the specified node value.
    /// </summary>
    /// <param name="handler">The handler</param>
    /// <param name="xpath">The xpath.</param>
    /// <returns></returns>
    public static String ResolveValue(IXPathHandler handler, string xpath)
    {
      // All four entry points check the handler first, because every later step calls into it.
      if (handler == null)
      {
        throw new MIRORELException("XPathHelper", "XPath handler must be set");
      }

      if (!StringUtil.aR(xpath))
      {
        object nodes;
        nodes = ParsePath(xpath);

        //bad xpath
        if ((nodes as TypedStack<XPathNode2>) == null)
        {
          // ParsePath returns null for input that StringUtil.aR accepts, and this check guards the
          // casts below.
          return null;
        }

        if (FindNodes(handler, nodes as TypedStack<XPathNode2>))
        {
          //get value
          object last;
          // FindNodes leaves the handler on the last element step, so the final node decides what
          // is read. For "a/b/@id" the last node is attribute id, and its value is read with the
          // handler still at "a/b/". For "a/b" the name of the node at "a/b/" is returned.
          last = ((TypedStack<XPathNode2>)nodes).ReadAt((nodes as TypedStack<XPathNode2>).GetCount() - 1);
          if ((last as XPathNode2).Kind == 1)
          {
            return handler.GetNodeValue((last as XPathNode2).Name);
          }
          else
          {
            return handler.GetNodeName();
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Determines whether the specified xpath exists.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="xpath">The xpath.</param>
    /// <returns></returns>
    public static bool HasValidPath(IXPathHandler handler, string xpath)
    {
      if (handler == null)
      {
        throw new MIRORELException("XPathHelper", "XPath handler must be set");
      }

      if (!StringUtil.aR(xpath))
      {
        // FindNodes accepts an attribute in final position without calling HasNode, so for "a/@id"
        // only "a/" has to exist for this to return true.
        return FindNodes(handler, ParsePath(xpath));
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Finds the specified nodes in xml
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="path">The path.</param>
    /// <returns></returns>
    private static bool FindNodes(IXPathHandler handler, TypedStack<XPathNode2> path)
    {
      if (handler == null)
      {
        throw new MIRORELException("XPathHelper", "XPath handler must be set");
      }

      //if nodes are empty 
      if ((path == null) || (path.GetCount() == 0))
      {
        return false;
      }

      //Process for xpath like /note/day[attribute='1']
      object visited;
      // Holds one entry per element segment walked so far. It lets ".." rebuild the parent path
      // without parsing the current text.
      visited = new TypedStack<String>();

      object current;
      // Holds the cumulative path, always with a trailing slash, e.g. "a/b/" after steps a and b.
      current = new TextBuilder();

      int i;
      for (i = 0; i < path.GetCount(); i++)
      {
        object node;
        node = path.ReadAt(i);
        //if the last node and the node type is attribute
        if ((node as XPathNode2).Kind == 1)
        {
          // The attribute is not looked up here. The caller reads it from the element the handler
          // is already on.
          if (i == path.GetCount() - 1)
          {
            return true;
          }
          else
          {
            throw new MIRORELException("XPathHelper", "@Attribute should at end of xpath");
          }
        }

        object name;
        name = (node as XPathNode2).Name;

        // "." leaves current unchanged, but the HasNode and SetXPath calls below still run on that
        // unchanged path.
        if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)name, ".", 393, 500))
        {
          //do not anything  

        }
        else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name as string, "..", 948, 969))
        {
          // Rebuilds current from every visited segment except the last. With visited [a, b, c]
          // this gives "a/b/" and resizes visited to 2. With nothing visited, j stays 0 and
          // current becomes empty.
          int j;
          current = new TextBuilder();
          for (j = 0; j < (visited as TypedStack<String>).GetCount() - 1; j++)
          {
            (current as TextBuilder).Append((visited as TypedStack<String>).ReadAt(j)).Append("/");
          }
          // the segment left is dropped too, so a later ".." goes up from here
          (visited as TypedStack<String>).Resize(j);
        }
        else
        {
          //process [] xpath e.g. [1], [last]
          if (((XPathNode2)node).Predicates != null && ((XPathNode2)node).Predicates.GetCount() > 0)
          {

            // The resolved indexed step, such as "item[2]", replaces the plain name, so both
            // current and visited carry the index.
            name = ResolvePredicate(handler, ValueHelper2.ConvertToString<object>(current as TextBuilder, 'ɨ', 587), (XPathNode2)node);

            // A predicate that matches no candidate ends the walk as not found.
            if (StringUtil.aR((string)name))
            {
              return false;
            }
          }
          // Records the segment so that a later ".." can drop it.
          EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(visited as TypedStack<String>, (string)name, 516, 'Ȓ');
          (current as TextBuilder).Append(name as string).Append("/");
        }

        //if exist, next node
        if (!handler.HasNode(ValueHelper2.ConvertToString<object>((TextBuilder)current, 'ƞ', 445)))
        {
          return false;
        }
        handler.SetXPath(ValueHelper2.ConvertToString<object>((TextBuilder)current, 'ύ', 1006));
      }

      return true;
    }

    /// <summary>
    /// Handles the [] condition
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="basePath">The path.</param>
    /// <param name="node">The node.</param>
    private static string ResolvePredicate(IXPathHandler handler, string basePath, XPathNode2 node)
    {
      if (handler == null)
      {
        throw new MIRORELException("XPathHelper", "XPath handler must be set");
      }

      if (node == null || node.Kind != 0)
      {
        throw new MIRORELException("XPathHelper", "Node must be element type");
      }

      //no [] condition process
      if (node.Predicates == null || node.Predicates.GetCount() <= 0)
      {
        // With no predicates, the bare name is the step.
        return node.Name;
      }

      // If no node with this name exists under basePath, no indexed candidate can match.
      if (!handler.HasNode(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(basePath, node.Name, 657, 'ʨ')))
      {
        return null;
      }

      int i;
      for (i = 0; i < node.Predicates.GetCount(); i++)
      {
        //parse pos
        object predicate;
        // Each predicate is tested on its own. The first one that finds a matching candidate
        // decides the returned step.
        predicate = node.Predicates.ReadAt(i);

        bool quoted;
        // Only a leading quote is tracked. The character at index 0 becomes the closing quote to
        // wait for, so an '=' inside that quoted prefix is skipped.
        quoted = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(predicate as string, "\"", 392, 416) ||
          MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)predicate, "'", 968, 992);

        char quote;
        quote = ColumnVisitor.ReadCharAt<string>((string)predicate, 0, 'ž', 'đ');

        int pos;
        // The scan stops at the first '=' outside the leading quote. For "@id='3'" it stops at
        // index 3. Without an '=', pos ends at the string length.
        for (pos = (quoted ? 1 : 0); pos < ValueHelper.MeasureStringLength<string>((string)predicate, 492, 505); pos++)
        {
          char ch;
          ch = ColumnVisitor.ReadCharAt<string>((string)predicate, pos, 'Ν', 'ϲ');

          if (quoted)
          {
            if (ch == quote)
            {
              quoted = false;
            }
          }
          else
          {
            if (ch == '=')
            {
              break;
            }
          }
        }

        object left;
        left = ByteConverter.Substring(predicate as string, 0, pos);

        object right;
        right = null;
        //get the value
        if (pos < ValueHelper.MeasureStringLength<string>((string)predicate, 959, 938))
        {
          // Only a predicate that contains an '=' gets a right side. "@id='3'" splits into left
          // "@id" and right "'3'", while "@id" alone leaves right null.
          right = ByteConverter.SubstringFrom(predicate as string, pos + 1);
        }

        //xpath=/node[value]
        if (MelmeTro.unauth_rst.StringsEqual<string, string>(left as string, right as string, 52, 73))
        {
          return (node.Name);
        }

        //xpath[@attr='3']
        try
        {
          int position;
          // Candidates are tried as name[1], name[2], and so on. The loop ends only by returning a
          // match or by hitting the first index that HasNode rejects.
          for (position = 1; true; position++)
          {
            object step;
            step = ColumnLookup.a(new object[] {(object) node.Name , "[" ,(object) position ,"]"}, 'ƺ', 435);

            {
              if (handler.HasNode(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(basePath, step as string, 242, 'Ë')))
              {
                // The handler moves onto the candidate so that "@" and "." operands read from it.
                handler.SetXPath(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(basePath, step as string, 439, 'Ǝ'));
                object leftValue;
                leftValue = null;
                // The left operand is read in one of four ways: a quoted operand is taken as
                // literal text from index 1, "@x" is the candidate's attribute x, "." is the
                // candidate's node name, and anything else is resolved as a path relative to the
                // candidate.
                if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(left as string, "'", 888, 848) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)left, "\"", 398, 422))
                {
                  leftValue = ByteConverter.Substring((string)left, 1, ValueHelper.MeasureStringLength<string>(left as string, 924, 905) - 1);
                }
                else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)left, "@", 124, 84))
                {
                  leftValue = handler.GetNodeValue(ByteConverter.SubstringFrom((string)left, 1));
                }
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(left as string, ".", 871, 794))
                {
                  leftValue = handler.GetNodeName();
                }
                else
                {
                  // For left "price" and basePath "a/", this resolves "a/item[1]/price". The
                  // recursive walk moves the handler away from the candidate.
                  leftValue = ResolveValue(handler, ParameterHandlerBase.ConcatStrings<string, string, string, string>(basePath, step as string, "/", left as string, 'Ǵ', 477));
                }

                //no value
                if (right as string == null)
                {
                  // Without a right side, the first candidate whose left value is not rejected by
                  // StringUtil.aR matches.
                  if (!StringUtil.aR(leftValue as string))
                  { //1 position found
                    return step as string;
                  }
                }
                else
                {
                  // Puts the handler back on the candidate, since the recursive ResolveValue above
                  // may have moved it.
                  handler.SetXPath(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(basePath, step as string, 46, '\u0017'));
                  object rightValue;
                  rightValue = null;
                  if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>((string)right, "'", 330, 354) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(right as string, "\"", 747, 707))
                  {
                    // The right operand is read the same way as the left: quoted text is taken
                    // from index 1, "@x" is read from the candidate, and a path is resolved
                    // relative to the candidate.
                    rightValue = ByteConverter.Substring((string)right, 1, ValueHelper.MeasureStringLength<string>(right as string, 189, 168) - 1);
                  }
                  else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(right as string, "@", 492, 452))
                  {
                    rightValue = handler.GetNodeValue(ByteConverter.SubstringFrom((string)right, 1));
                  }
                  else if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)left, ".", 403, 494))
                  {
                    leftValue = handler.GetNodeName();
                  }
                  else
                  {
                    rightValue = ResolveValue(handler, basePath + (string)step + "/" + (right as string));
                  }

                  // With [@id='3'], candidate item[2] matches when its id attribute equals "3",
                  // and "item[2]" is returned.
                  if (!StringUtil.aR((string)leftValue) && (leftValue as string).Equals(rightValue as string))
                  { //1 position found
                    return step as string;
                  }
                }
              }
              else
              {
                break;
              }
            }
          }
        }
        finally
        {
          //restore
          handler.SetXPath(basePath);
        }
      }

      // Reached when no predicate matched any candidate. The finally blocks have already restored
      // the handler to basePath.
      return null;
    }

    /// <summary>
    /// Parses the xpath s into xpath-list
    /// </summary>
    /// <param name="xpath">The path.</param>
    /// <returns></returns>
    private static TypedStack<XPathNode2> ParsePath(string xpath)
    {
      // The string is read one character at a time. Text between slashes accumulates in name, and
      // the state of the current node is set as markers are met.
      if (!StringUtil.aR(xpath))
      {
        int i;
        object nodes;
        nodes = new TypedStack<XPathNode2>();

        object name;
        name = new TextBuilder();

        object node;
        node = new XPathNode2();

        for (i = 0; i < ValueHelper.MeasureStringLength<string>(xpath, 436, 417); i++)
        {
          char ch;
          ch = ColumnVisitor.ReadCharAt<string>(xpath, i, 'Ǖ', 'ƺ');
          char token = ch;
          switch (token)
          {
            //Emit current element when seeing slash
            case '/':
              ((XPathNode2)node).Name = ValueHelper2.ConvertToString<object>(name as TextBuilder, 'ˆ', 741);
              // Each slash closes the segment collected so far, even an empty one. So "/a/b"
              // yields an empty-named node, then a, and then b is added after the loop.
              EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>((TypedStack<XPathNode2>)nodes, (XPathNode2)node, 267, 'ĝ');
              node = new XPathNode2();
              ((TextBuilder)name).SetLength(0);
              break;
            //[condition]
            case '[':
              object condition;
              condition = new TextBuilder();

              // Consume conditon inside square brackets [cond]
              bool inQuote;
              inQuote = false;
              char quote;
              quote = '"';
              // Consumes the bracket body up to the first ']' outside quotes and drops the ']'.
              // The outer loop's increment then steps past it. Without a closing bracket, the rest
              // of the string is taken.
              for (i++; i < ValueHelper.MeasureStringLength<string>(xpath, 764, 745); i++)
              {
                char c;
                c = ColumnVisitor.ReadCharAt<string>(xpath, i, 'Ξ', 'ϱ');

                if (inQuote)
                {
                  if (c == quote)
                  {
                    inQuote = false;
                  }
                }
                else
                {
                  if (c == ']')
                  {
                    break;
                  }
                  else if (c == '\'' || c == '"')
                  {
                    inQuote = true;
                    quote = c;
                  }
                }

                ((TextBuilder)condition).Append(c);
              }

              //not value
              if (StringUtil.Rw(ValueHelper2.ConvertToString<object>(condition as TextBuilder, 'Ȃ', 545)))
              {
                (name as TextBuilder).Append('[').Append(ValueHelper2.ConvertToString<object>((TextBuilder)condition, '\u001E', 61)).Append(']');
              }
              else
              {
                // Depending on StringUtil.Rw, the bracket text either stays in the name verbatim
                // with its brackets or becomes a predicate. The list is created when the first
                // predicate arrives.
                if (((XPathNode2)node).Predicates == null)
                {
                  (node as XPathNode2).Predicates = new TypedStack<String>();
                }

                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>((node as XPathNode2).Predicates, ValueHelper2.ConvertToString<object>((TextBuilder)condition, '\u0081', 162), 927, 'Ή');
              }
              break;
            //handles @attribute
            case '@':
              ((XPathNode2)node).Kind = 1;
              // The '@' itself is not stored. The characters after it form the attribute name, so
              // "a/@id" ends with an attribute node named id.
              break;
            default:
              (name as TextBuilder).Append(ch);
              break;
          }

        }

        // Only a non-empty trailing segment is added, so "a/" yields just the node a.
        if (((TextBuilder)name).Length > 0)
        {
          (node as XPathNode2).Name = ((TextBuilder)name).ToString();
          ((TypedStack<XPathNode2>)nodes).Add((object)(node as XPathNode2));
        }
        return nodes as TypedStack<XPathNode2>;
      }
      else
      {
        return null;
      }
    }
  }

  /// <summary>
  /// Define the node type
  /// </summary>
  sealed internal class XPathNode2
  {
    /// <summary>
    /// Kind is compared against the literals 0 and 1 elsewhere, and they match these constants.
    /// </summary>
    public const int KindElement = 0;

    public const int KindAttribute = 1;

    /// <summary>
    /// Starts as an element. Only an '@' in the step's text changes it to attribute.
    /// </summary>
    public int Kind = 0;

    public string Name = null;

    /// <summary>
    /// Stays null until the parser meets the first predicate, so readers check for null before
    /// counting.
    /// </summary>
    public TypedStack<string> Predicates = null;
  }
}
