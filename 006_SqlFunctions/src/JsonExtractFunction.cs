/*
 * Extracts part of a JSON document by a path. The path in the second argument is rewritten once
 * into slash-separated form and cached under its original text. The document in the first argument
 * is fed to a DefaultHeaderCollection, which calls back into StartToken, ReadValue and ReadToken
 * here to build a JsonNodeTree under root. ExtractValue then walks that tree along the lower-cased
 * path segments. root, current, currentValue and currentValueType are instance state shared by
 * Evaluate and the callbacks.
 */
namespace SqlFunctions
{
	using System;

	internal class JsonExtractFunction : ValidatedFunctionBase, CollectionHandler, FlattenerBase
	{
	  /// <summary>
	  /// Re-created on each Evaluate, with this object as its handler.
	  /// </summary>
	  private DefaultHeaderCollection parser;

	private string xpath;
	private JsonNodeTree root;
	/// <summary>
	/// Static, so a rewritten path is reused by every instance and every later call with the same
	/// path text.
	/// </summary>
	private static TypedHashtable<string, string> PathCache = new TypedHashtable<string, string>();

	public JsonExtractFunction() : base("JSON_EXTRACT", 16, 2, 2)
	{
	}


	  public override object Evaluate(object[] parms)
	  {
		ValidateArguments(parms);

		/*
		 * 1st Parameter: json document.
		 * 2nd Parameter: /json xpath like expression.
		 */
		string[] arr = new string[parms.Length];
		int i = 0;
		while (i < parms.Length)
		{
		  object o = parms[i];
		  arr[i] = converter.W(o, null);
		  i++;
		}

		if (arr.Length < 2)
		{
		  throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set at least two parameters.", new object[0]), new object[0]);
		}

		string content = arr[0];
		this.xpath = arr[1];
		// A null document returns null before the path is rewritten or cached.
		if (content == null)
		{
		  return content;
		}

		if (!PathCache.ContainsKey(xpath))
		{
		  lock ("")
		  {
		  // Checked again under the lock so that callers racing on a new path do not each rewrite
		  // it.
		  if (!PathCache.Contains(xpath))
		  {
			/// xpath 式을 변환 작업.
			/// 1. 맨 앞의 '$' 또는 '/json' 문자열 제거
			/// 2. 맨 앞의 '/' 이 존재하지 않을 경우 추가함.
			/// 3. '[', ']'로 감싸져 있는 문자열과 연속된 '.' 을 '/'로 변환.
			string data = xpath;
			if (data.StartsWith("$"))
			{
			  data = StringUtil.u(xpath, 1);
			}
			else if (data.StartsWith("x."))
			{
			  // Only the 'x' is cut, and the loop then skips the leading '.' because sb already
			  // ends in '/'. So "x.a.b" becomes "/a/b".
			  data = StringUtil.u(xpath, 1);
			}
			else if (data.StartsWith("/json"))
			{
			  data = StringUtil.u(xpath, 5);
			}
			if (data.StartsWith("/"))
			{
			  data = StringUtil.u(data, 1);
			}

			TextBuilder sb = new TextBuilder("/");
			bool pathMode = false;
			TextBuilder pBuild = new TextBuilder();
			char last = '/';

			i = 0;
			while (i < data.Length)
			{
			  // Traced example: "$.store.book[0].title" becomes "/store/book[0]/title", because a
			  // dot adds '/' only when sb does not already end with one.
			  if (data[i] == '.')
			  {
				if (pathMode)
				{
				  pBuild.TO(".");
				}
				else
				{
				  if (sb.S(sb.W() - 1) != '/')
				  {
					sb.TO("/");
				  }
				}
			  }
			  else if (data[i] == '[')
			  {
				pathMode = true;
				pBuild = new TextBuilder();
			  }
			  else if (pathMode && data[i] == '\'')
			  {
				//NOTIHING TO DO.
			  }
			  else if (data[i] == ']')
			  {
				pathMode = false;
				string a = pBuild.ToString();
				// A quoted key is copied as one segment with its dots kept, so "$['a.b']" becomes
				// "/a.b" and later splits into the single key "a.b".
				if (last == '\'')
				{
				  sb.TO(sb.S(sb.W() - 1) != '/' ? "/" : "").TO(a);
				}
				else if (Utilities.IsAllDigits(a) || a.StartsWith("last()") || a.StartsWith("@") || a.Equals("*"))
				{
				  sb.TO("[").TO(pBuild).TO("]");
				}
				else
				{
				  sb.TO(sb.S(sb.W() - 1) != '/' ? "/" : "").TO(a);
				}
			  }
			  else
			  {
				if (pathMode)
				{
				  pBuild.TO(data[i]);
				}
				else
				{
				  sb.TO(data[i]);
				}
			  }
			  last = data[i];
			  i++;
			}

			if (sb.ToString().Equals("/"))
			{
			  sb.h(0);
			  sb.TO("/*");
			}

			PathCache.Replace(xpath, sb.ToString());
		  }
		  }
		}

		// Clearing root and current makes the first StartToken callback during Reload create a
		// fresh root.
		this.root = null;
		this.current = null;
		this.parser = new DefaultHeaderCollection(this);
		this.parser.SetEnabled(false);
		this.parser.Find("CacheContent=False");
		this.parser.Find("FireEventsOnBrackets=True");
		this.parser.Reload(content);
		// root is set only by the first StartToken callback, so null here means the parser made no
		// such call.
		if (this.root == null)
		{
		  return null;
		}
		else
		{
		  // The path is lower-cased to match StartToken, which lower-cases member names.
		  string[] idxArr = Utilities.SplitString(PathCache.Get(xpath).ToLower(), true, "/");
		  string resultStr = null;
		  try
		  {
			resultStr = this.ExtractValue(this.root, idxArr, 0);
		  }
		  catch (NamedException)
		  {
			// Index errors from ExtractValue and SelectIndex arrive as NamedException and make the
			// whole result null.
			return null;
		  }

		  if (resultStr == null)
		  {
			return null;
		  }
		  else
		  {
			return resultStr;
		  }
		}
	  }

	/// <summary>
	/// Scratch state for the parser callbacks: ReadValue stores the latest value and its type, and
	/// ReadToken copies them into current, the node being built.
	/// </summary>
	private string currentValue = null;
	private int currentValueType = JsonNode<JsonNodeTree>.ValueNone;
	private JsonNodeTree current = null;

	/// <summary>
	/// Matches segment idx against the children of parent and recurses on the next segment,
	/// formatting the node reached at the last segment. When parent is an array of objects, each
	/// object is searched with the same segment and the results are joined with commas. Otherwise
	/// the first child whose name equals the segment, or any child for "*", is followed. A segment
	/// may carry a bracket index, as in "book[2]" or "book[last()-1]", which SelectIndex applies.
	/// </summary>
	private string ExtractValue(JsonNodeTree parent, string[] idxArr, int idx)
	{
		if (idxArr == null || idxArr.Length == 0 || idx > idxArr.Length)
		{
		  return null;
		}

		string result = null;
		string idxV = idxArr[idx];
		string idx2 = "";
		if (idxV.IndexOf('[') >= 0)
		{
		  try
		  {
			// For last() forms the character after "last()" must be '-', so "last()-1" passes and
			// "last()+1" raises an error.
			idx2 = StringUtil.h(idxV, idxV.IndexOf('[') + 1, idxV.IndexOf(']')).ToLower().Trim();
			if (idx2.StartsWith("last()"))
			{
			  idx2 = Utilities.ReplaceIfNotEmpty(idx2, " ", "");
			  if (idx2.Length > 6 && idx2[6] != '-')
			  {
				throw new NamedException("JSON_EXTRACT", "Invalid index value specified.");
			  }
			}

			// idxV keeps only the name before the bracket. Any exception while splitting the
			// segment becomes the same NamedException.
			idxV = StringUtil.h(idxV, 0, idxV.IndexOf('['));
		  }
		  catch (Exception)
		  {
			throw new NamedException("JSON_EXTRACT", "Invalid index value specified.");
		  }
		}

		// At the first segment, a bare bracket or a "*" over an array root indexes parent itself
		// rather than searching its children.
		if (idx == 0 && (idxV.Equals("*") && parent.GetNodeType() == JsonNode<JsonNodeTree>.TypeArray || idxV.Length == 0 && idx2.Length > 0))
		{
		  /* $.products[*].category || $.products[0].category
		   * $[0].category || 
		   */
		  parent = SelectIndex(parent, idx2);

		  if (idxArr.Length == 1)
		  {
			return FormatValue(parent);
		  }

		  string childResult = this.ExtractValue(parent, idxArr, idx + 1);
		  if (childResult != null)
		  {
			if (result != null)
			{
			  result = result + childResult;
			}
			else
			{
			  result = childResult;
			}
		  }
		}
		else
		{
		  bool bExecuted = false;
		  // bExecuted stops the loop at the first named match, so duplicate member names resolve
		  // to the first one.
		  for (int i = 0; !bExecuted && i < parent.GetChildNodes().E(); i++)
		  {
			// A path that reaches an array of objects and then names a member collects that member
			// from every element, separated by commas.
			if (parent.GetNodeType() == JsonNode<JsonNodeTree>.TypeArray && parent.GetChildNodes().m(i).GetNodeType() == JsonNode<JsonNodeTree>.TypeObject)
			{
			  if (result != null && result.Length > 0)
			  {
				result += ",";
			  }
			  string childResult = this.ExtractValue(parent.GetChildNodes().m(i), idxArr, idx);
			  if (childResult != null)
			  {
				if (result != null)
				{
				  result = result + childResult;
				}
				else
				{
				  result = childResult;
				}
			  }
			}
			else if (idxV.Equals(parent.GetChildNodes().m(i).GetName()) || idxV.Equals("*"))
			{
			  bExecuted = true;
			  parent = parent.GetChildNodes().m(i);
			  parent = SelectIndex(parent, idx2);

			  if (idx == idxArr.Length - 1)
			  {
				return FormatValue(parent);
			  }

			  string childResult = this.ExtractValue(parent, idxArr, idx + 1);
			  if (childResult != null)
			  {
				if (result != null)
				{
				  result = result + childResult;
				}
				else
				{
				  result = childResult;
				}
			  }
			}
		  }
		}

		return result;
	}

	/// <summary>
	/// Returns parent itself for an empty index or "*", and otherwise the child GetChild(p). For
	/// last(), p starts at GetChildNodes().E() - 1 and drops by the number after "last()-", so
	/// "last()-2" gives two less. A plain index is used as p directly.
	/// </summary>
	private JsonNodeTree SelectIndex(JsonNodeTree parent, string idx)
	{
		if (!Utilities.IsNullOrEmpty(idx) && !idx.Equals("*"))
		{
		  int p = -1;
		  if (idx.StartsWith("last()"))
		  {
			p = parent.GetChildNodes().E() - 1;
			if (idx.Length > 6)
			{
			  try
			  {
				// Offset 7 is the length of "last()-".
				p -= Utilities.ParseIntStrict(StringUtil.u(idx, 7));
			  }
			  catch (Exception e)
			  {
				throw new NamedException("JSON_EXTRACT", "Invalid index value specified.");
			  }
			}
		  }
		  else
		  {
			try
			{
			  // Any exception from Utilities.ParseIntStrict, for example on "abc", becomes a
			  // NamedException.
			  p = Utilities.ParseIntStrict(idx);
			}
			catch (Exception e)
			{
			  throw new NamedException("JSON_EXTRACT", "Invalid index value specified.");
			}
		  }

		  // Indexes past the end and negative ones are refused here.
		  if (p < 0 || p >= parent.GetChildNodes().E())
		  {
			throw new NamedException("JSON_EXTRACT", "Invalid index value specified.");
		  }

		  parent = parent.GetChild(p);
		}
		return parent;
	}


	/// <summary>
	/// Records the pending value. A value wrapped in double quotes is stored with the quotes
	/// stripped and typed ValueString; anything else keeps ValueNone. The stored text passes
	/// through Utilities.UnescapeJson.
	/// </summary>
	public void ReadValue(string str)
	{
		if (str[0] == '"' && str[str.Length - 1] == '"')
		{
		  currentValueType = JsonNode<JsonNodeTree>.ValueString;
		  str = StringUtil.h(str, 1, str.Length - 1);
		}
		else
		{
		  currentValueType = JsonNode<JsonNodeTree>.ValueNone;
		}
		currentValue = Utilities.UnescapeJson(str);
	}

	/// <summary>
	/// Closes what StartToken opened. An empty token adds an unnamed TypeNull child holding the
	/// pending value. "}" steps back to an enclosing array when the object was an array element,
	/// and "]" does nothing. Any other token stores the pending value on current and returns to its
	/// parent. A NamedException is swallowed, leaving the tree as far as it was built.
	/// </summary>
	public void ReadToken(string tok)
	{
		try
		{
		  if (Utilities.IsNullOrEmpty(tok))
		  {
			current.AddChild(new JsonNodeTree(JsonNode<JsonNodeTree>.TypeNull, "", currentValue, currentValueType));
		  }
		  else if (tok.Equals("}"))
		  {
			if (current.GetParent() != null && current.GetParent().GetNodeType() == JsonNode<JsonNodeTree>.TypeArray)
			{
			  current = current.GetParent();
			}
		  }
		  else if (!(tok.Equals("}") || tok.Equals("]")))
		  {
			current.SetValueType(currentValueType);
			current.SetValue(currentValue);
			current = current.GetParent();
		  }
		}
		catch (NamedException)
		{
		}
	}

	/// <summary>
	/// The first call creates the root object named "json". "[" and "{" retype the current node,
	/// except that "{" inside an array opens a new unnamed object element. Any other format is a
	/// member name and opens a lower-cased TypeNull child that later callbacks fill in.
	/// </summary>
	public void StartToken(string format)
	{
		try
		{
		  if (current == null)
		  {
			root = new JsonNodeTree(JsonNode<JsonNodeTree>.TypeObject, "json", "");
			current = root;
			return;
		  }
		  else if (format.Equals("["))
		  {
			this.current.SetNodeType(JsonNode<JsonNodeTree>.TypeArray);
		  }
		  else if (format.Equals("{"))
		  {
			if (this.current.GetNodeType() == JsonNode<JsonNodeTree>.TypeArray)
			{
			  JsonNodeTree n = new JsonNodeTree(JsonNode<JsonNodeTree>.TypeObject);
			  n.SetParent(current);
			  current.AddChild(n);
			  current = n;
			}
			else
			{
			  this.current.SetNodeType(JsonNode<JsonNodeTree>.TypeObject);
			}
		  }
		  else
		  {
			JsonNodeTree n = new JsonNodeTree(JsonNode<JsonNodeTree>.TypeNull, format.ToLower());
			n.SetParent(current);
			current.AddChild(n);
			current = n;
		  }
		}
		catch (NamedException)
		{
		}
	}

	public void StartTokenAt(int dataType, string dataSubType)
	{
	}

	public void SetOption(string parsingOption)
	{
	}

	public void ClearOption(string tok)
	{
	}

	/// <summary>
	/// Leaves give their value text and objects are serialized through Write. An array whose first
	/// element is a leaf gives its values joined by commas, so [1,2,3] yields "1,2,3". Any other
	/// array is written whole, and an empty array gives "". Other node types give null.
	/// </summary>
	private string FormatValue(JsonNodeTree parent)
	{
		string val = null;
		if (parent.GetNodeType() == JsonNode<JsonNodeTree>.TypeNull)
		{
		  if (val == null)
		  {
			val = "";
		  }
		  val += parent.GetValue();
		  return val;
		}
		else if (parent.GetNodeType() == JsonNode<JsonNodeTree>.TypeObject)
		{
		  if (val == null)
		  {
			val = "";
		  }
		  TextBuilder sb = new TextBuilder();
		  parent.Write("", sb, false);
		  val += sb.ToString();
		  return val;
		}
		else if (parent.GetNodeType() == JsonNode<JsonNodeTree>.TypeArray)
		{
		  if (val == null)
		  {
			val = "";
		  }
		  if (parent.GetChildNodes().E() > 0)
		  {
			if (parent.GetChild(0).GetNodeType() == JsonNode<JsonNodeTree>.TypeNull)
			{
			  foreach (JsonNodeTree jObj in parent.GetChildNodes())
			  {
				if (val.Length > 0)
				{
				  val += ",";
				}
				val += jObj.GetValue();
			  }
			}
			else
			{
			  TextBuilder sb = new TextBuilder();
			  parent.Write("", sb, false);
			  val += sb.ToString();
			}
		  }
		  return val;
		}
		return null;
	}
	}

}
