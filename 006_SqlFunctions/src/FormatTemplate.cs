using System;

namespace SqlFunctions
{
	/// <summary>
	/// Given a formatter string this class will evaluate the formatter string and return
	/// the formatted output.
	/// </summary>
	internal sealed class FormatTemplate
	{
	  /// <summary>
	  /// Identifies if the format string contains formatters
	  /// </summary>
	  bool m_isFunction;

	  /// <summary>
	  /// The list of formatters that we need to iterate through and evaluate.
	  /// </summary>
	  ObjectList m_formatters;

	  /// <summary>
	  /// The script node the format string belongs to.
	  /// </summary>
	  XmlElementNode m_env;

	  /// <summary>
	  /// Creates a template from a format string and parses it completely.
	  /// </summary>
	  /// <param name="f"> format string
	  ///  </param>
	  ///  <exception cref="LocatedMirorelException"> If the format string is malformed </exception>
	  public FormatTemplate(string f, XmlElementNode env) : this(f, env, false)
	  {
	  }

	  /// <summary>
	  /// The format string parsed so far
	  /// </summary>
	  string m_format = "";

	  /// <summary>
	  /// Current formatter that we are processing.
	  /// </summary>
	  private FormatSegment m_currFormatter = null;

	  /// <summary>
	  /// Name of the formatter function currently being parsed.
	  /// </summary>
	  string m_currClass = "";

	  // maintains the parameters separated with ","
	  ObjectList m_currParams = new ObjectList();

	  /// <summary>
	  /// The verbatim text, used when the string contains no formatters.
	  /// </summary>
	  string m_verbatim = "";

	  /// <summary>
	  /// Parser state, kept between calls to Parse so one template can be fed in pieces. 1 is
	  /// verbatim text, 2 is after a backslash in text, 8 is the first part inside brackets, 3 is
	  /// the attribute after an item's '.', 7 is the formatter chain after '|', 5 is inside a
	  /// parameter list, 6 and 9 are inside a single- or double-quoted parameter, 4 is after a
	  /// closing quote, and 10 is after a backslash inside quotes.
	  /// </summary>
	  int m_currDepthCnt = 0;
	  /// <summary>
	  /// State to return to once an escape sequence ends; set only on entry to state 2 or 10.
	  /// </summary>
	  int m_prevState = 1;
	  int m_state = 1;

	  /// <summary>
	  /// Holds the token being built; nulled by CompleteParse, so Parse must not be called after
	  /// parsing is complete.
	  /// </summary>
	  TextBuilder m_tmpString = null;

	  /// <summary>
	  /// Creates a template from a format string. Unless the string is part of an
	  /// attribute value that is still being read, parsing is completed at once.
	  /// </summary>
	  /// <param name="f"> format string
	  ///  </param>
	  ///  <exception cref="LocatedMirorelException"> If the format string is malformed </exception>
	  public FormatTemplate(string f, XmlElementNode env, bool inAttrVal)
	  {
		m_formatters = new ObjectList();
		m_isFunction = false;
		m_env = env;
		m_verbatim = "";
		// The buffer gets 32 characters of slack over the input, since escapes can only grow the
		// text by the kept backslash of unknown sequences.
		m_tmpString = new TextBuilder(f.Length + 32);
		Parse(f);
		// When reading an attribute value in pieces, the caller must call CompleteParse itself;
		// without that call no final verbatim text is stored and no check for an unclosed bracket
		// is made.
		if (!inAttrVal)
		{
		  CompleteParse();
		}
	  }

	  /// <summary>
	  /// Parses a format string and builds an internal representation that is
	  /// easier to evaluate repeatedly.
	  /// <p/>
	  /// Text outside square brackets is copied verbatim. A formatter is written
	  /// as [item.attr | name(params) | ...]: the first part names an attribute,
	  /// optionally preceded by an item, or a function when it is followed by
	  /// parentheses; the further parts, separated by '|', name formatters that
	  /// are applied in turn to the result. Parameters are separated by ',' and
	  /// may be quoted with ' or ".
	  /// <p/>
	  /// Outside brackets a backslash escapes '[', ']' and '\', and \n, \r and \t
	  /// produce the matching control characters. Inside quoted parameters a
	  /// backslash escapes the quote.
	  /// </summary>
	  /// <param name="f"> The format string that needs to be parsed. This can be appended
	  ///            to many times </param>
	  ///  <exception cref="LocatedMirorelException"> If the format string is malformed. </exception>
	  public void Parse(string f)
	  {
		// The full text is kept for error messages and ToString, including earlier pieces.
		m_format += f;
		if (f.Length == 0)
		{
		  return;
		}


		int length = f.Length;
		for (int i = 0; i < length; ++i)
		{
		  char c = f[i];
		  string c3;
		  switch (c)
		  {
			  case '[' :
			  {
				  if (m_state == 1)
				  {
					m_isFunction = true;
					// Text before the bracket becomes its own string segment so that Evaluate can
					// emit it in order.
					if (m_tmpString.W() > 0)
					{
					  m_formatters.AddItem(m_tmpString.ToString());
					}
					m_currFormatter = new FormatSegment();
					m_tmpString.h(0);
					m_state = 8;
				  }
				  else if (m_state == 2 && m_prevState == 1)
				  {
						m_tmpString.TO('[');
					m_state = m_prevState;
				  }
				  else if (m_state == 3 || m_state == 8)
				  {
						m_tmpString.TO('[');
					m_currDepthCnt++;
				  }
				  else if (m_state == 7)
				  {
					ThrowMIRORELException("Malformed formatter, formatter name must be specified. Evaluating " + m_format);
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }

			  case ']':
			  {
				  // Closes a chain: the last formatter name is added only if it is not blank, so a
				  // trailing '|' before ']' adds nothing.
				  if (m_state == 7)
				  {
					c3 = m_tmpString.ToString().Trim();
					if (c3.Length > 0)
					{
					  // A formatter written without parentheses receives whatever parameters are
					  // pending, which is an empty list unless an earlier call left some.
					  m_currFormatter.arguments.AddItem((object)new Formatter(c3, m_currParams, f, m_env));
					}
					m_formatters.AddItem(m_currFormatter);

					m_currFormatter = new FormatSegment();
					m_currParams = new ObjectList();

					m_tmpString.h(0);
					m_state = 1;
				  }
				  else if (m_state == 3 || m_state == 8)
				  {
					// Only the outermost ']' ends the formatter; for "[a[b]]" the depth is 1 at
					// the first ']', which is kept as text.
					if (m_currDepthCnt == 0)
					{
					  if (m_tmpString.W() == 0)
					  {
						ThrowMIRORELException("Invalid formatter, attribute name must be specified.");
					  }
					  // The attribute text is itself a template, so it may hold nested formatters
					  // that are resolved at evaluation time.
					  m_currFormatter.attribute = new FormatTemplate(m_tmpString.ToString().Trim(), m_env, false);
					  // Every segment needs a first formatter; Render uses entry 0 to read the
					  // attribute, and with no chain this default formatter is the only one.
					  m_currFormatter.arguments.AddItem((object)new Formatter(m_env, f));
					  m_formatters.AddItem(m_currFormatter);

					  m_currFormatter = new FormatSegment();
					  m_tmpString.h(0);

					  m_state = 1;
					}
					else
					{
					  --m_currDepthCnt;
						m_tmpString.TO(']');
					}
				  }
				  // We could have possibly received an escape char at
				  // the end, we need append that as well.
				  else if (m_state == 2 && m_prevState == 1)
				  {
						m_tmpString.TO(']');
					m_state = m_prevState;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }

			  case '|':
			  {
				  if (m_state == 3 || m_state == 8)
				  {

					// A '|' inside a nested bracket belongs to the inner template and is kept as
					// text.
					if (m_currDepthCnt == 0)
					{
					  if (m_tmpString.W() == 0)
					  {
						ThrowMIRORELException("Invalid formatter, attribute name must be specified.");
					  }
					  c3 = m_tmpString.ToString().Trim();
					  m_currFormatter.attribute = new FormatTemplate(c3, m_env, false);
					  m_tmpString.h(0);

					  m_state = 7;
					}
					else
					{
					  AppendChar(c);
					}
				  }
				  else if (m_state == 7)
				  {
					c3 = m_tmpString.ToString().Trim();
					if (c3.Length > 0)
					{
					  m_currFormatter.arguments.AddItem((object)new Formatter(c3, m_currParams, f, m_env));
					}
					m_currParams = new ObjectList();

					m_tmpString.h(0);
					// The state stays at 7 so that further '|' characters chain more formatters.
					m_state = 7;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }

			  case 'n':
			  {
				  // Outside an escape, 'n', 'r' and 't' are ordinary characters; only after a
				  // backslash do they become control characters.
				  if (m_state == 2)
				  {
					m_tmpString.TO('\n');
					m_state = m_prevState;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }

			  case 'r':
			  {
				  if (m_state == 2)
				  {
					m_tmpString.TO('\r');
					m_state = m_prevState;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }

			  case 't':
			  {
				  if (m_state == 2)
				  {
					m_tmpString.TO('\t');
					m_state = m_prevState;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }

			  case '(':
			  {
				  // In the chain, "name(" starts a named formatter with parameters.
				  if (m_state == 7)
				  {
					m_currClass = m_tmpString.ToString().Trim();
					m_tmpString.h(0);
					m_state = 5;
				  }
				  else if ((m_state == 3 || m_state == 8) && m_currDepthCnt == 0)
				  {
					if (m_tmpString.W() == 0)
					{
					  ThrowMIRORELException("Invalid formatter, class and function name must be specified.");
					}
					c3 = m_tmpString.ToString().Trim();
					m_currFormatter.kind = 1;
					m_currFormatter.attribute = new FormatTemplate(c3, m_env, false);
					m_tmpString.h(0);

					// This fixed name marks the formatter as the function call itself rather than
					// a chained formatter.
					m_currClass = "FUNC";

					m_state = 5;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }

			  case '.':
			  {
				  // Only the first '.' at the outer level splits item from attribute; in "a.b.c"
				  // the item is "a" and the attribute is "b.c", because in state 3 a '.' is
				  // appended as text.
				  if (m_state == 8 && m_currDepthCnt == 0)
				  {
					if (m_tmpString.W() == 0)
					{
					  ThrowMIRORELException("Invalid formatter, the item name is empty.");
					}
					// This guard cannot fire on the normal path, since state 8 is left as soon as
					// the item is set.
					if (m_currFormatter.item != null)
					{
					  ThrowMIRORELException("Invalid formatter");
					}
					m_currFormatter.item = new FormatTemplate(m_tmpString.ToString().Trim(), m_env, false);
					m_tmpString.h(0);

					m_state = 3;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }

			  case ',':
			  {
				  if (m_state == 5)
				  {
					// An empty unquoted parameter before a ',' is still added, so "f(,x)" passes
					// two parameters, the first empty.
					m_currParams.AddItem((object)new FormatTemplate(m_tmpString.ToString().Trim(), m_env, false));
					m_tmpString.h(0);
					m_state = 5;
				  }
				  else if (m_state == 4)
				  {
					c3 = m_tmpString.ToString().Trim();
					if (c3.Length > 0)
					{
					  ThrowMIRORELException("Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + m_format);
					}
					m_tmpString.h(0);
					m_state = 5;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;

			  }
			  case ')':
			  {
				  if (m_state == 5)
				  {
					c3 = m_tmpString.ToString().Trim();
					// A blank final parameter is dropped, so "f()" passes no parameters but
					// "f(a,)" passes one.
					if (c3.Trim().Length > 0)
					{
					  m_currParams.AddItem((object)new FormatTemplate(c3, m_env, false));
					}
					m_currFormatter.arguments.AddItem((object)new Formatter(m_currClass, m_currParams, f, m_env));

					m_currClass = "";

					m_currParams = new ObjectList();

					m_tmpString.h(0);

					m_state = 7;
				  }
				  else if (m_state == 4)
				  {
					// The formatter is created before the check for stray text, so an error here
					// leaves it added to the segment.
					m_currFormatter.arguments.AddItem((object)new Formatter(m_currClass, m_currParams, f, m_env));
					m_currClass = "";

					m_currParams = new ObjectList();
					string temp = m_tmpString.ToString().Trim();
					if (temp.Length > 0)
					{
					  ThrowMIRORELException("Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + m_format);
					}
					m_tmpString.h(0);
					m_state = 7;
				  }
				  else
				  {
					AppendChar(c);
				  }

				  break;
			  }

			  case '\'':
			  {
				  // A quote opens a quoted parameter only at the start of a parameter; elsewhere
				  // it is kept as text.
				  if (m_state == 5)
				  {
					m_tmpString.h(0);
					m_state = 6;
				  }
				  else if (m_state == 10)
				  {
						m_tmpString.TO('\'');
					m_state = m_prevState;
				  }
				  else if (m_state == 6)
				  {
					// The text of a quoted parameter is not trimmed, so leading and trailing
					// spaces inside the quotes stay.
					m_currParams.AddItem((object)new FormatTemplate(m_tmpString.ToString(), m_env, false));

					m_tmpString.h(0);

					m_state = 4;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }
			  case '"':
			  {
				  if (m_state == 5)
				  {
					m_tmpString.h(0);
					m_state = 9;
				  }
				  else if (m_state == 10)
				  {
						m_tmpString.TO('"');
					m_state = m_prevState;
				  }
				  else if (m_state == 9)
				  {
					m_currParams.AddItem((object)new FormatTemplate(m_tmpString.ToString(), m_env, false));
					m_tmpString.h(0);
					m_state = 4;
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }
			  case '\\':
			  {
				  // A backslash escapes only in text or inside quotes; inside brackets outside
				  // quotes it is an ordinary character.
				  if (m_state == 1)
				  {
					m_prevState = m_state;
					m_state = 2;
				  }
				  else if (m_state == 6 || m_state == 9)
				  {
					m_prevState = m_state;
					m_state = 10;
				  }
				  else if (m_state == 2)
				  {
					m_state = m_prevState;
						m_tmpString.TO('\\');
				  }
				  else
				  {
					AppendChar(c);
				  }
				  break;
			  }
			  default:
			  {
				  AppendChar(c);
				  break;
			  }
		  }
		}
	  }

	  /// <summary>
	  /// Appends a character that has no special meaning in the current state,
	  /// keeping the backslash of an unknown escape sequence.
	  /// </summary>
	  private void AppendChar(char c)
	  {
		// An unknown escape keeps its backslash: "\q" stays "\q".
		if (m_state == 2 || m_state == 10)
		{
			m_tmpString.TO("\\" + c);
		  m_state = m_prevState;
		}
		else
		{
			m_tmpString.TO(c);
		}
	  }

	  /// <summary>
	  /// This method is responsible to take the parsed record of tokens and then
	  /// actually perform the substitution.
	  /// </summary>
	  /// <returns> Formatted output
	  /// </returns>
	  /// <exception cref="LocatedMirorelException"> </exception>
	  public string Evaluate(RequestContext NodePass)
	  {
		string ret = "";
		// Templates with formatters need a request context; plain text can be evaluated with none.
		if (NodePass == null && m_isFunction)
		{
		  ThrowMIRORELException("Strings with formatters can only be evaluated at runtime.");
		}
		if (!m_isFunction)
		{
		  return m_verbatim;
		}
		for (int i = 0; i < m_formatters.GetCount(); i++)
		{
		  object o = m_formatters.GetAt(i);
		  if (o is string)
		  {
			ret += (string)o;
		  }
		  else
		  {
			string v = ((FormatSegment)o).Render(NodePass, m_env);

			// With a single formatter segment the result may be null; with several, a null segment
			// is skipped, so null is returned only for a template that is exactly one formatter.
			if (m_formatters.GetCount() == 1)
			{
			  ret = v;
			}
			else
			{
			  if (v != null)
			  {
				ret += v;
			  }
			}
		  }
		}
		return ret;
	  }

	  /// <summary>
	  /// Completes parsing; fails if a formatter was left open.
	  /// </summary>
	  void CompleteParse()
	  {
		// Any state other than plain text means an unclosed bracket, quote or parameter list; a
		// trailing lone backslash also ends in state 2 and fails here.
		if (m_state != 1)
		{
		  ThrowMIRORELException("Malformed formatter. Evaluating " + m_format);
		}
		// m_verbatim is set only when there are no formatters; otherwise the trailing text becomes
		// the last string segment.
		if (!m_isFunction)
		{
		  m_verbatim = m_tmpString.ToString();
		}
		if (m_tmpString.W() > 0)
		{
		  m_formatters.AddItem((object)m_tmpString.ToString());
		}
		m_tmpString = null;
		return;
	  }

	  /// <summary>
	  /// True when the template has formatters and so can only be evaluated against a request
	  /// context.
	  /// </summary>
	  public bool IsDeferred()
	  {
		return m_isFunction;
	  }

	  private void ThrowMIRORELException(string msg)
	  {
		throw new LocatedMirorelException("mirorel:format", msg, m_env);
	  }

	  /// <summary>
	  /// Returns the format string we are parsing. </summary>
	  /// <returns> Format string. </returns>
	  public override string ToString()
	  {
		return m_format;
	  }
	}


	internal sealed class FormatSegment
	{
	  internal FormatTemplate attribute;
	  internal FormatTemplate item;

	  /* This member denotes what type of element we're parsing,
	   * defaults to 0 which is a regular formatter, otherwise it's an
	   * function formatter
	   */
	  internal int kind = 0;

	  internal ObjectList arguments = new ObjectList();

	  public string Render(RequestContext c, XmlElementNode e)
	  {
		string ret = "";

		for (int i = 0; i < this.arguments.GetCount(); i++)
		{
		  Formatter elem = (Formatter)this.arguments.GetAt(i);
		  if (0 == i)
		  {
			// The attribute name is evaluated for every render, since it may itself hold
			// formatters.
			string attr = (attribute == null) ? null : attribute.Evaluate(c);
			if (kind == 0)
			{
			  AttributeItem nrs = null;
			  int feed_parse = 2;
			  bool isItemRef = false;
			  if (this.item == null)
			  {
				// Assume that the user wanted to print one of the
				// local variables
				isItemRef = true;
				nrs = c.PeekOutput();
				// An attribute starting with '@' with no item is looked up in the "_feeds" item,
				// and the '@' is stripped before the lookup.
				if (attr != null && attr.Length > 0 && attr[0] == '@')
				{
				  feed_parse = 4;
				  // Parameterized feeds are stored in the _feeds item
				  nrs = c.GetOrAddItem("_feeds");
				}
			  }
			  else
			  {
				string itemName = this.item.Evaluate(c);

				// if we're attempting to access a local/global variable, e.g
				// _value and it is not set, then don't send an error back
				// this variable.
				if (itemName.StartsWith("_"))
				{
				  isItemRef = true;
				}
				// The item template is evaluated up to three times here, once more for the error
				// message.
				nrs = c.m(this.item.Evaluate(c));
				if (nrs == null)
				{
				  throw new LocatedMirorelException("mirorel:format", "Item " + this.item.Evaluate(c) + " specified in the formatter, does not exist.", e);
				}
			  }
			  // This is a parameterized feed name, so parse it as such
			  if (feed_parse == 4)
			  {
				// This is the bit after the '@'
				ret = elem.Evaluate(c, nrs, isItemRef, StringUtil.u(attr, 1), feed_parse);
			  }
			  else
			  {
				ret = elem.Evaluate(c, nrs, isItemRef, attr, feed_parse);
			  }
			}
			else if (1 == kind)
			{

			  string args = null;
			  if (this.item != null)
			  {
				args = this.item.Evaluate(c);
			  }
			  // For a function segment the item text, when one is given, is passed as an argument
			  // together with the function name.
			  ret = elem.CallStatic(c, args, attr);
			}
		  }
		  else
		  {
			// Each later formatter receives the output of the one before it.
			ret = elem.FormatValue(c, ret);
		  }
		}
		string r = ret;
		return r;
	  }
	}


	/// <summary>
	/// Loop tag that runs its children once for each attribute of an item, each entry of a list, or
	/// each value of a range. Values are exposed through a unique "_enum" item holding _value,
	/// _index, _attr, _count and _separator.
	/// </summary>
	internal sealed class EnumerateTag : KeywordBase, CallHandler
	{
	  FormatTemplate m_attr;
	  FormatTemplate m_item;
	  FormatTemplate m_ns;
	  XmlElementNode m_node;
	  FormatTemplate m_listSeparator = null;
	  FormatTemplate m_recurse = null;
	  FormatTemplate m_list = null;
	  FormatTemplate m_range = null;
	  FormatTemplate m_separator = null;
	  bool m_expand = false;
	  FirstElement m_first = null;
	  LastKeyword m_last = null;

	  AttributeItem m_enumItem = null;
	  bool m_started = false;

	  ChildAction m_childrenAction = null;

	  ChildAction m_firstAction = null;

	  ChildAction m_lastAction = null;

	  public EnumerateTag(XmlElementNode curNode)
	  {
		m_node = curNode;
		ListEnumerator it = m_node.Attributes.CreateReader();
		while (it.HasMore())
		{
		  XmlAttributeNode ele = (XmlAttributeNode)it.NextItem();
		  string name = ele.GetLocalName();
		  string value = ele.GetValue();

		  // Attribute names are compared through StringUtil.n, but "sep" and "listseparator" are
		  // matched by prefix, so any name starting with "sep" sets the separator.
		  if (StringUtil.n(name, "item"))
		  {
			m_item = new FormatTemplate(value, m_node);
		  }
		  else if (StringUtil.n(name, "attr") || StringUtil.n(name, "prefix"))
		  {
			m_attr = new FormatTemplate(value, m_node);
		  }
		  else if (StringUtil.n(name, "ns"))
		  {
			m_ns = new FormatTemplate(value, m_node);
		  }
		  else if (name.StartsWith("sep"))
		  {
			this.m_separator = new FormatTemplate(value, m_node);
		  }
		  else if (name.StartsWith("listseparator"))
		  {
			m_listSeparator = new FormatTemplate(value, m_node);
		  }
		  else if (StringUtil.n(name, "range"))
		  {
			this.m_range = new FormatTemplate(value, m_node);
		  }
		  else if (StringUtil.n(name, "list"))
		  {
			m_list = new FormatTemplate(value, m_node);
		  }
		  else if (StringUtil.n(name, "recurse"))
		  {
			this.m_recurse = new FormatTemplate(value, m_node);
		  }
		  else if (StringUtil.n(name, "expand"))
		  {
			m_expand = StringUtil.n(value, "true");
		  }
		  else
		  {
			throw new LocatedMirorelException("mirorel:enum", "Unknown attribute " + name + ".", m_node);
		  }
		}

		// These checks leave sep and listseparator allowed with every mode.
		if (m_ns != null && m_attr != null)
		{
		  throw new LocatedMirorelException("mirorel:enum", "An item can be enumerated based on a prefix OR a namespace, not both.", m_node);
		}
		if (m_list != null && (m_item != null || m_attr != null || m_ns != null || this.m_range != null))
		{
		  throw new LocatedMirorelException("mirorel:enum", "Only list and separator may be specified when enumerating through a list.", m_node);
		}
		if (this.m_range != null && (m_item != null || m_attr != null || m_ns != null))
		{
		  throw new LocatedMirorelException("mirorel:enum", "Item, prefix or separator should not be specified while enumerating through a range", m_node);
		}
	  }

	  /// <summary>
	  /// Runs the children once. The first pass runs the first-element children and gets an empty
	  /// _separator; later passes get the separator, with listseparator taking precedence over sep
	  /// and "," used when neither is set.
	  /// </summary>
	  private static void EnumerateOnce(EnumerateTag c, RequestContext e)
	  {
		try
		{
		  string sep = ",";
		  if (c.m_separator != null)
		  {
			sep = c.m_separator.Evaluate(e);
		  }
		  if (c.m_listSeparator != null)
		  {
			sep = c.m_listSeparator.Evaluate(e);
		  }

		  if (!c.m_started)
		  {
			c.ExecuteBefore(e);
			sep = "";
		  }

		  // Now, store the separator if it's our first time till the end, or if a separator is set
		  c.m_started = true;
		  c.m_enumItem.ReplaceAttr("_separator", sep);

		  c.ExecuteChildren(e);

		}
		catch (BreakException)
		{

		}
	  }

	  private static void EnumerateList(EnumerateTag c, RequestContext e)
	  {
		string val = c.m_list.Evaluate(e);
		string sep = "\n";
		if (c.m_separator != null)
		{
		  sep = c.m_separator.Evaluate(e);
		}
		// Each character of the separator splits on its own, so a separator of ",;" splits on
		// either ',' or ';'.
		string[] arr = val.Split(sep.ToCharArray());
		// _count includes blank entries that are skipped below, and _index keeps the original
		// position, so "a,,b" gives a count of 3 and indexes 1 and 3.
		c.m_enumItem.ReplaceAttr("_count", "" + arr.Length);
		for (int i = 0; i < arr.Length; ++i)
		{
		  string t = arr[i].Trim();
		  if (t.Equals(""))
		  {
			continue;
		  }

		  c.m_enumItem.ReplaceAttr("_index", "" + (i + 1));
		  c.m_enumItem.ReplaceAttr("_value", t);
		  EnumerateOnce(c, e);
		}
	  }

	  private static void EnumerateRange(EnumerateTag c, RequestContext e)
	  {
		string param = c.m_range.Evaluate(e);
		int r;
		string min = null;
		string max = null;

		r = param.IndexOf("..");
		if (r != -1)
		{
		  min = StringUtil.h(param, 0, r);
		  max = StringUtil.u(param, r + 2);
		}
		else
		{
		  // A single bound makes a range starting from 1 or 'a': "5" runs 1..5 and "e" runs a..e.
		  max = param;
		  // a single bound is a range starting at 1 or 'a'
		  if (StringHelpers2.IsInteger(max))
		  {
			min = "1";
		  }
		  else
		  {
			min = "a";
		  }
		}
		// Could be a numerical range, e.g 1..20
		if (StringHelpers2.IsInteger(max))
		{
		  int inc = 1, maxIter=0, min1 = 0, len;
		  // Despite the names, min1 holds the end bound and maxIter the start; the loop runs from
		  // the start to the end inclusive.
		  min1 = StringHelpers2.ParseIntOrZero(max);
		  if (StringHelpers2.IsInteger(min))
		  {
			maxIter = StringHelpers2.ParseIntOrZero(min);
		  }
		  else
		  {
			throw new LocatedMirorelException("mirorel:enum", "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", c.m_node);
		  }
		  // A descending range steps by -1: "5..2" yields 5, 4, 3, 2.
		  if (min1 < maxIter)
		  {
			inc = -1;
		  }

		  // The stop test compares against one step past the end, so both bounds are included and
		  // equal bounds run once.
		  for (len = maxIter; len != min1 + inc; len += inc)
		  {
			c.m_enumItem.ReplaceAttr("_value", "" + len);
			EnumerateOnce(c, e);
		  }
		  // Else we treat it like an alpha range, e.g a..z, z..a, A..Z etc
		}
		else if (max.Length == 1 && min.Length == 1)
		{
		  int inc = 1;
		  char minc, maxc;
		  minc = min[0];
		  maxc = max[0];
		  if (maxc < minc)
		  {
			inc = -1;
		  }

		  for (int i = minc; i != maxc + inc; i += inc)
		  {
			c.m_enumItem.ReplaceAttr("_value", "" + (char)i);
			EnumerateOnce(c, e);
		  }
		}
		else
		{
		  throw new LocatedMirorelException("mirorel:enum", "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", c.m_node);
		}
	  }

	  /// <summary>
	  /// The wildcard implies "*", which is the meaning of evaluating the expression
	  /// i.e fetch all items in the node recursively.
	  /// </summary>
	  public void Enumerate(RequestContext c)
	  {
		c.FlushSettings();
		// The node depth is passed as the status code before the items are enumerated.
		c.SetStatusCode(m_node.Depth);
		EnumerateItems(this, c);

	  }

	  public static void EnumerateItems(EnumerateTag c, RequestContext e)
	  {
		// We use this to keep track of whether we have executed the expression evaluation before or not.
		c.m_started = false;

		string attr = "*";
		string nsattr = null;
		string enumParam = null;
		AttributeItem nrs = null;
		// The enum item is created once per tag and reused on later runs, with its attributes and
		// parents cleared in the finally block below.
		if (c.m_enumItem == null)
		{
		  enumParam = e.GenerateUniqueName("_enum");
		  c.m_enumItem = e.GetOrAddItem(enumParam);
		}
		// resolve the nrs first..
		if (c.m_attr != null)
		{
		  attr = c.m_attr.Evaluate(e);
		  int r = attr.IndexOf('.');
		  if (c.m_item != null && r != -1)
		  {
			throw new LocatedMirorelException("mirorel:enum", "You can either specify an item name using the item parameter or as part of the attr parameter but not both. Item parameter specified is " + c.m_item.Evaluate(e) + " and attr parameter specified is " + attr + ".", c.m_node);
		  }
		  // "item.attr" in the attr parameter names the item and the attribute at once; the
		  // attribute part is lowercased.
		  if (r != -1)
		  {
			// The length of the second part is 0
			if (r == attr.Length - 1)
			{
			  throw new LocatedMirorelException("mirorel:enum", "The attr parameter should not end in '.'", c.m_node);
			}
			nrs = e.m(StringUtil.h(attr, 0, r));
			attr = StringUtil.u(attr, r + 1).ToLower();
		  }
		}

		if (c.m_item != null)
		{
		  string item = c.m_item.Evaluate(e);
		  // The item name "_" selects the current output item.
		  if (item.Equals("_"))
		  {
			nrs = e.PeekOutput();
		  }
		  else
		  {
		   nrs = e.m(item);
		  }
		  if (nrs == null)
		  {
			throw new LocatedMirorelException("mirorel:enum", "The item " + c.m_item.Evaluate(e) + " does not exist.", c.m_node);
		  }
		}
		else if (nrs == null)
		{
		  nrs = e.PeekOutput();
		}

		// Interpret to resolve the $[ns='xyz'] part of an expression.
		if (c.m_ns != null)
		{
		  nsattr = c.m_ns.Evaluate(e);
		}
		c.m_enumItem.ClearParents();
		// The current item becomes the parent of the enum item, so that during the loop the
		// children can still read attributes of the enumerated item.
		c.m_enumItem.AddParent(nrs);


		try
		{

		  ObjectList vAllMatchingAttrs = null;
		  bool bEndTag = true;

		  // The enum item is pushed as output and meta, so that children see _value and the others
		  // as local attributes; the finally block pops both.
		  e.PushOutput(c.m_enumItem);
		  e.PushMeta(c.m_enumItem);

		  if (c.m_range != null)
		  {
			EnumerateRange(c, e);
		  }
		  else if (c.m_list != null)
		  {
			EnumerateList(c, e);
		  }
		  else
		  {
			// Only "false", in any case, turns off recursive matching.
			if (c.m_recurse != null && c.m_recurse.Evaluate(e).ToLower().Equals("false"))
			{
			  bEndTag = false;
			}

			// A specific attribute, or one ending in '#': enumerate each of its
			// values in turn.
			if (attr.EndsWith("#") || !attr.EndsWith("*"))
			{
			  if (attr.EndsWith("#"))
			  {
				attr = StringUtil.h(attr, 0, attr.Length - 1);
			  }

			  ParseState pa = StringHelpers2.ParseUriWithCase(attr, nrs.IsFlagSet());
			  if (pa != null)
			  {
				ObjectList temp = nrs.FindValues(pa.ElementValue, true);
				if (temp != null)
				{
				  for (int i = 0; i < temp.GetCount(); i++)
				  {
					c.m_enumItem.ReplaceAttr("_attr", attr + "#" + (i+1));
					c.m_enumItem.ReplaceAttr("_value", (string)temp.GetAt(i));
					c.m_enumItem.ReplaceAttr("_index", "" + (i + 1));
					EnumerateOnce(c, e);
				  }
				}
			  }
			}
			else
			{

			  if (nsattr != null)
			  {
				vAllMatchingAttrs = nrs.ResolveAttrValues("@" + nsattr, bEndTag);
			  }
			  else
			  {
				vAllMatchingAttrs = nrs.ResolveAttrValues(attr, bEndTag);
			  }

			  // The matching names are sorted so that expanded indexes come out in ascending
			  // order.
			  vAllMatchingAttrs.Sort();

			  // If we've been asked to expand the attribute, we need to sort the
			  // elements,
			  // so that we print out like the following:
			  /* sc6#dialects#1 sc6 sc6#dialects#3 sc6#dialects#4 sc6#dialects#5 */
			  /*
			   * otherwise, we're printing out the sort order provided to us: sc6#dialects#1
			   * sc6#dialects#3 sc6#dialects#4 sc6#dialects#5 sc6#dialects#6 sc6#dialects#7
			   * sc6#dialects#8 sc6#dialects#9 sc6#dialects#12 sc6#dialects#13 sc6#dialects#14
			   */
			  /*
			   * As you can see, the index # sequence is no longer ascending and may be confusing. By sorting the original list,
			   * we'll print out the indexes expected.
			   */

			  string sep = "\n";
			  if (c.m_separator != null)
			  {
				sep = c.m_separator.Evaluate(e);
			  }

			  int j = 0;

			  for (int i = 0; i < vAllMatchingAttrs.GetCount(); i++)
			  {
				string sKey = (string)vAllMatchingAttrs.GetAt(i);
				string s = "";
				// ignore metadata attributes
				if (sKey.StartsWith("_"))
				{
				  continue;
				}
				j++;

				ParseState pa = StringHelpers2.ParseUriWithCase(sKey, nrs.IsFlagSet());

				if (pa != null)
				{
				  ObjectList temp = nrs.FindValues(pa.ElementValue, true);
				  if (temp != null)
				  {

					// Only split the attribute value if we've been asked to expand, otherwise
					// use the full value as is.
					if (c.m_expand && temp.GetCount() > 1)
					{
					  for (int k = 0; k < temp.GetCount(); k++)
					  {
						  // Expanded passes use ReplaceAttr while joined passes use SetAttr; the
						  // two may act differently on attributes left from earlier passes.
						  c.m_enumItem.SetAttr("_count", ""+temp.GetCount());
						  c.m_enumItem.ReplaceAttr("_attr", sKey + "#" + (k+1));
						c.m_enumItem.ReplaceAttr("_value", (string)temp.GetAt(k));
						c.m_enumItem.ReplaceAttr("_index", "" + j);
						EnumerateOnce(c, e);

					  }
					}
					else
					{
					  for (int k = 0; k < temp.GetCount(); k++)
					  {
						if (k != 0)
						{
						  s += sep;
						}
						s += (string)temp.GetAt(k);
					  }
						c.m_enumItem.SetAttr("_count", "" + temp.GetCount());
					  c.m_enumItem.SetAttr("_attr", sKey);
					  c.m_enumItem.SetAttr("_value", s);
					  c.m_enumItem.SetAttr("_index", "" + j);
					  EnumerateOnce(c, e);
					}
				  }
				}
			  }
			}
		  }

		}
		catch (BreakOutsideLoopException)
		{
		  // Don't want to throw this here, since the formatter $[] shouldn't fail
		  // if there is no child...
		}
		finally
		{
		  // Clearing and popping always happen so that a failing child does not leave the enum
		  // item on the output stack.
		  c.m_enumItem.ClearAttr(null);
		  c.m_enumItem.ClearParents();
		  e.PopMeta();
		  e.PopOutput();
		}
		// The last-element children run only when at least one pass ran, and outside the finally
		// block, so they do not run after an exception.
		if (c.m_started)
		{
		  c.ExecuteAfter(e);
		}
	  }

	  protected internal void ExecuteChildren(RequestContext c)
	  {
		// A delegate set for the children is used in place of walking the child nodes.
		if (m_childrenAction != null)
		{
		  m_childrenAction(c);
		}
		else
		{
		  if (m_node == null)
		  {
			return;
		  }
		  ObjectList vElements = m_node.GetChildren();

		  for (ListEnumerator it = vElements.CreateReader(); it.HasMore();)
		  {
			XmlElementNode evt = (XmlElementNode)it.NextItem();

			KeywordBase dyn = (KeywordBase)evt.UserData;
			if (dyn != null)
			{
			  dyn.Ni(c);
			}
		  }
		}
	  }

	  protected internal void ExecuteBefore(RequestContext c)
	  {
		if (m_firstAction != null)
		{
		  m_firstAction(c);
		}
		else
		{
		  if (m_first != null)
		  {
			m_first.RunFirstChildren(c);
		  }
		}
	  }

	  protected internal void ExecuteAfter(RequestContext c)
	  {
		if (m_lastAction != null)
		{
		  m_lastAction(c);
		}
		else
		{
		  if (m_last != null)
		  {
			m_last.Execute(c);
		  }
		}
	  }

	  /// <summary>
	  /// Registers a first-element or last-element child, which is removed from
	  /// the regular children.
	  /// </summary>
	  /// <param name="c"> </param>
	  public void SetStep(XmlElementNode c)
	  {
		if (c.UserData is FirstElement)
		{
		  m_node.RemoveChild(c);
		  m_first = (FirstElement)c.UserData;
		}
		else if (c.UserData is LastKeyword)
		{
		  m_node.RemoveChild(c);
		  m_last = (LastKeyword)c.UserData;
		}
	  }

	  public void GenerateCode(CodeBuilderBase c)
	  {
		if (c is DefaultCodeBuilder)
		{
		  this.GenerateDefaultCode((DefaultCodeBuilder)c);
		}
		else
		{
		  c.ThrowNotSupported("mirorel:enum");
		}
	  }

	  /// <summary>
	  /// Emits the call to MIRORELEnumKeyWord.Exec with the tag's settings, then the bodies for the
	  /// first, children and last delegates, or null for each one that is missing. The marker
	  /// comments must stay paired, since they hold the text for each target form.
	  /// </summary>
	  private void GenerateDefaultCode(DefaultCodeBuilder c)
	  {
		if (m_node != null)
		{
		  (c.WriteDescription(m_node)).NewLine();
		}
		c.Write("MIRORELEnumKeyWord.Exec(");
		c.WriteConstructorCall("MIRORELEnumKeyWord", new object[] { m_item, m_attr, m_ns, this.m_separator, m_listSeparator, this.m_range, m_list, this.m_recurse, m_expand });
		ObjectList vElements = m_node.GetChildren();
		if (m_first != null || vElements.GetCount() > 0 || m_last != null)
		{
		  // RemoveChars(1) drops the last character written by WriteConstructorCall so the
		  // delegate bodies can follow.
		  c.RemoveChars(1).Write("/*@*/) {/*@*/").NewLine().Indent();

		  if (m_first != null)
		  {
			c.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(c.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
			m_first.EmitFirst(c);
			c.Outdent().Write("}").NewLine();
			c.PopContext();
		  }
		  else
		  {
			c.Write("/*#, null#*/");
		  }

		  if (vElements.GetCount() > 0)
		  {
			c.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(c.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
			for (ListEnumerator it = vElements.CreateReader(); it.HasMore();)
			{
			  XmlElementNode evt = (XmlElementNode)it.NextItem();

			  KeywordBase dyn = (KeywordBase)evt.UserData;
			  if (dyn != null)
			  {
				dyn.NF(c);
			  }
			}
			c.Outdent().Write("}").NewLine();
			c.PopContext();
		  }
		  else
		  {
			c.Write("/*#, null#*/");
		  }

		  if (m_last != null)
		  {
			c.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(c.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
			m_last.WriteTo(c);
			c.Outdent().Write("}").NewLine();
			c.PopContext();
		  }
		  else
		  {
			c.Write("/*#, null#*/");
		  }

		  c.Outdent().Write("/*@*/}/*@*//*#)#*/");

		}
		else
		{
		  c.RemoveChars(1).Write("/*#, null, null, null#*/)");

		}
		c.Write(", ");
		c.WriteContext().Write(")").EndStatement();
	  }
	}

	/// <summary>
	/// Item whose attributes come from a string source; each attribute holds at most one value, at
	/// index 1.
	/// </summary>
	internal sealed class DynamicItem : AttributeItem
	{

	  internal IStringSource source = null;
	  public string displayName = "_dyntemp";

	  public DynamicItem(IStringSource e)
	  {
		source = e;
		displayName = e.GetText();
	  }

	  public override void CopyFrom(AttributeItem n, bool recurse)
	  {
		throw new NamedException("mirorel:item", "CopyFrom operation is not supported by " + displayName);
	  }
	  public override string GetIndexedAttr(string name, bool escape, int index)
	  {
		string t;
		if (index == 1)
		{
		  t = source.GetAlias(name);
		}
		else
		{
		  throw new NamedException("mirorel:item", "Invalid index, there is only a single value for the attribute " + name + " in item " + displayName);
		}
		return t;
	  }

	  public override int CountAttrValues(string attr, bool escape)
	  {
		int ret = 0;
		if (source.GetAlias(attr) != null)
		{
		  ret = 1;
		}
		return ret;
	  }

	  public override string GetAttr(string attr, bool escape)
	  {
		string ret = null;
		ret = source.GetAlias(attr);
		return ret;
	  }

	  public override ObjectList FindValues(string attr, bool escape)
	  {
		ObjectList v = new ObjectList();
		string attrV = null;
		try
		{
		  // A failed lookup is turned into an empty list instead of an error.
		  attrV = source.GetAlias(attr);
		}
		catch (NamedException)
		{

		}
		if (attrV != null)
		{
		  v.Add(attrV);
		}
		return v;
	  }

	  public override void ReplaceAttrValues(string attr, ObjectList v)
	  {
		if (v != null && v.GetCount() > 0)
		{
		  try
		  {
			source.Substitute(attr, (string)v.GetAt(0));
		  }
		  catch (NamedException)
		  {

		  }
		}
	  }

	  public override void ReplaceAttr(string attr, string s)
	  {
		try
		{
		  source.Substitute(attr, s);
		}
		catch (NamedException)
		{

		}

		return;
	  }

	  public override ObjectList ResolveAttrValues(string like, bool inclOp)
	  {
		if (like == null)
		{
		  like = "*";
		}
		string[] attrs = source.GetNames();

		ObjectList v = new ObjectList();
		for (int i = 0; i < attrs.Length; ++i)
		{
		  string attr = attrs[i];
		  // The name is matched against the pattern as a wildcard, ignoring case, so the default
		  // "*" matches every name.
		  if (WildcardMatcher.Match(attr, like, true))
		  {
			v.Add(attr);
		  }
		}

		return v;
	  }

	  public override void AddMapping(string element, string dir)
	  {
	  }
	  public override void RemoveMapping(string relpath, string prefixorns)
	  {
	  }

	  /// <summary>
	  /// Reports a failed set through the return value; SetAttr lets the same exception through.
	  /// </summary>
	  public override bool TrySetAttr(string attr, string val)
	  {
		try
		{
		  source.Substitute(attr, val);
		  return true;
		}
		catch (NamedException)
		{
		  return false;
		}
	  }


	  public override void SetAttr(string attr, string val)
	  {
		source.Substitute(attr, val);
		return;
	  }

	  public override void AppendAttr(string attr, string val)
	  {
		throw new NamedException("mirorel:item", "appendAttr operation is not supported by " + displayName);
	  }

	  public override string GetMappedAttr(string attrs)
	  {
		string parent = null;

		return parent;
	  }

	  /// <summary>
	  /// Clearing substitutes null for the given name; EnumerateTag calls this with null to clear
	  /// all attributes, and its effect depends on the source.
	  /// </summary>
	  public override void ClearAttr(string attrs)
	  {
		source.Substitute(attrs, null);
	  }

	  public override ExtraInfoMap GetAttributeMap()
	  {
		ExtraInfoMap v = new ExtraInfoMap();
		return v;
	  }

	}

}
