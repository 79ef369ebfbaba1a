/*
 * Implements SQL-callable JSON and string functions that take their arguments as an array of
 * strings and return a string. JSON_EXTRACT rewrites a dotted or bracketed JSONPath into a
 * slash-separated form and caches it per path text. It then builds its own node tree from the
 * parser's streaming callbacks and walks that tree one path segment at a time. JSON_MAX and
 * JSON_MIN reuse JSON_SUM's static Execute, which selects matching values through a path-query
 * document, and fold the returned strings into one number. LEFT and LEN check their argument
 * counts before doing simple string work.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;


using WelviVel;

namespace WelviVel.Functions {
  /// <summary>
  /// Acts as its own parser event sink: Invoke creates a JsonParser bound to this instance, and
  /// StartArray, Value and EndElement build the tree in Json through CurrentNode, ParsedValue and
  /// NodeType. Invoke then reads that tree, and the fields are reset at the start of each call.
  /// </summary>
  public class JSON_EXTRACTFunc : TableFunction, IFunctionInfo, IJsonEvents, IJsonValueEvents {
    public string GetDescription() {
      return @"<mirorel:info title='JSON_EXTRACT(json, jsonpath)' desc='Selects a value in json according to the JSONPath expression. The JSONPath must be a string constant. Returns the value in JSON string format.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='json' desc='The JSON document to extract.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. The value of the nodes selected will be returned in a token-separated list.' required='true'/><output desc='Selects a value in JSON according to the JSONPath expression. The jsonpath parameter must be a string constant. Returns the value in JSON string format.' xsi:type='string'/></mirorel:info>";
    }

    internal JsonParser Parser;
    internal JsonNode Json;
    /// <summary>
    /// Static cache shared by all instances, mapping the raw path text to its converted slash form;
    /// nothing in this class removes entries.
    /// </summary>
    private static Hashtable paths = new Hashtable();

    public override string Invoke(string[] args) {
      if (args.Length < 2)
        throw SqlException.Create("JSON_EXTRACT", "You must set at least two parameters.");

      if(args[0] == null)
        return null;

      var json = args[0];
      var _path = args[1];

      // The first Contains skips the lock once a path is cached. The second check inside the lock
      // stops two threads from converting the same path twice; Hashtable allows many readers
      // alongside one writer.
      if (!paths.Contains(_path))
      {
        lock (paths.SyncRoot)
        {
          if (!paths.Contains(_path))
          {
            string jsonPath = _path;
            // "$" drops the dollar, "x." drops only the "x" and leaves a leading dot that the loop
            // ignores, and "/json" removes that root prefix.
            if (jsonPath.StartsWith("$"))
              jsonPath = _path.Substring(1);
            else if (jsonPath.StartsWith("x."))
              jsonPath = _path.Substring(1);
            else if (jsonPath.StartsWith("/json"))
              jsonPath = _path.Substring(5);
            if (jsonPath.StartsWith("/"))
              jsonPath = jsonPath.Substring(1);

            // Starting with "/" lets the dot handling see a trailing slash, so a leading dot never
            // produces "//".
            var jsonpath = new SqlString("/");

            bool inBracket = false;
            SqlString inBr = new SqlString();
            // Holds the previous raw character; at ']' it tells whether the bracket content was
            // quoted.
            char precedChar = '/';

            for (int i = 0; i < jsonPath.Length; i++) {
              // A dot outside brackets becomes a single segment separator, and repeated dots
              // collapse because a slash is never appended twice in a row.
              if (jsonPath.Substring(i, 1) == ".")
              {
                if (inBracket)
                  inBr.Append(".");
                else if (jsonpath[jsonpath.Length - 1] != '/')
                  jsonpath.Append("/");
              }

              else if (jsonPath.Substring(i, 1) == "[")
              {
                // Bracket content is collected separately in inBr until the closing ']'.
                inBracket = true;
                inBr = new SqlString();
              }

              else if (inBracket && jsonPath.Substring(i, 1) == "'")
              {
                // quotes around bracketed names are dropped
              }
              else if (jsonPath.Substring(i, 1) == "]")
              {
                inBracket = false;
                var br = inBr.ToString();
                // For "$['a.b']" the dropped quote still sets precedChar to '\'', so the content
                // is appended as a plain name segment, giving "/a.b".
                if (precedChar == '\'')
                  jsonpath.Append((jsonpath[jsonpath.Length - 1] != '/' ? "/" : "") + br);
                else
                {
                  // Unquoted content that is an integer, last(), an @ filter or * stays attached
                  // as an index, so "$.book[0].title" becomes "/book[0]/title". Any other content
                  // becomes a name segment, so "$.a[b]" becomes "/a/b".
                  if (br.IsIntegerValue() || br.StartsWith("last()") || br.StartsWith("@") || br.Equals("*"))
                    jsonpath.Append("[" + inBr + "]");
                  else
                    jsonpath.Append((jsonpath[jsonpath.Length - 1] != '/' ? "/" : "") + br);
                }
              }
              else
              {
                if (inBracket)
                  inBr.Append(jsonPath.Substring(i, 1));
                else
                  jsonpath.Append(jsonPath.Substring(i, 1));
              }

              // Updated for every character, including dropped quotes, which the ']' branch relies
              // on.
              precedChar = jsonPath.Substring(i, 1)[0];
            }

            if (jsonpath.ToString() == "/")
            {
              jsonpath.Remove(0, 1);
              jsonpath.Append("/*");
            }

            // Keyed by the original text, so "$.a" and "a" get separate entries even though both
            // convert to "/a".
            paths[_path] = jsonpath.ToString();
          }
        }
      }

      // The tree fields are cleared before parsing so the callbacks start from an empty root.
      Json = null;
      CurrentNode = null;
      Parser = new JsonParser(this);
      // No DOM is requested, because the tree is built by this class's callbacks instead.
      Parser.SetBuildDom(false);
      Parser.Config("CacheContent=False");
      // The callbacks below branch on the bracket names "[", "{", "}" and "]", which this option
      // makes the parser report.
      Parser.Config("FireEventsOnBrackets=True");
      Parser.Parse(json);

      // Json stays null when no StartArray event created a root.
      if (Json == null)
        return null;

      // Lower-cased to match the lower-cased property names created in StartArray, which makes
      // matching case-insensitive; empty entries are dropped, so "/book[0]/title" gives
      // ["book[0]", "title"].
      var path = ((string)paths[_path]).ToLower().Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      try
      {
        // A bad or out-of-range index raises IteratorException, which turns into a null result
        // rather than an error.
        return GetJsonValue(Json, path, 0);
      }
      catch (IteratorException)
      {
        return null;
      }
    }

    /// <summary>
    /// Matches path[level] against the children of json and recurses with level + 1 until the last
    /// segment, which is serialised by GetJsonString. For {"a":[{"b":1},{"b":2}]} and path "a/b",
    /// "a" matches the array, each object is searched for "b" at the same level, and the result is
    /// "1,2".
    /// </summary>
    private string GetJsonValue(JsonNode json, string[] path, int level)
    {
      if (path != null && path.Length > 0 && level <= path.Length)
      {
        string jsonvalue = null;
        string indexString = "";
        var token = path[level];

        if (token.IndexOf('[') >= 0)
        {
          try
          {
            // Takes the text between the brackets, so "book[ Last() - 1 ]" yields "last() - 1",
            // and the next step strips the spaces to "last()-1".
            indexString = token.Substring(token.IndexOf('[') + 1, token.IndexOf(']') - token.IndexOf('[') - 1).ToLower().Trim();
            if (indexString.StartsWith("last()"))
            {
              indexString = indexString.Replace(" ", "");
              // Anything after last() must begin with '-', so "last()-2" passes and "last()+1" is
              // rejected.
              if (indexString.Length > "last()".Length && indexString[6] != '-')
                throw new IteratorException("JSON_EXTRACT", "Invalid index value specified.");
            }

            // Leaves only the name before the bracket: "book[0]" becomes "book", and "[0]" becomes
            // "".
            token = token.Substring(0, token.IndexOf('['));
          }
          catch (Exception)
          {
            // A '[' without a matching ']' gives Substring a negative length; that and any other
            // failure here is reported as an invalid index.
            throw new IteratorException("JSON_EXTRACT", "Invalid index value specified.");
          }
        }

        // At the root, "[1]" or "*" on an array root applies the index to the root node itself
        // rather than to a named child.
        if (level == 0 && ((token == "*" && json.Type == JsonNode.Array) || (token.Length == 0 && indexString.Length > 0)))
        {
          json = GetIndexedNode(json, indexString);

          if (path.Length == 1)
            return GetJsonString(json);

          var subValue = GetJsonValue(json, path, level + 1);

          if (subValue != null)
          {
            if (jsonvalue != null)
              jsonvalue = jsonvalue + subValue;
            else
              jsonvalue = subValue;
          }
        }
        else
        {
          bool isLast = false;
          // isLast ends the loop after the first child whose name matches, so only the first child
          // with a given name is followed.
          for (int i = 0; !isLast && i < json.Nodes.Count; i++)
          {
            // Each object in an array is searched at the same level, and their results are joined
            // with commas.
            if (json.Type == JsonNode.Array && json.Nodes[i].Type == JsonNode.Object)
            {
              if (jsonvalue != null && jsonvalue.Length > 0)
                jsonvalue = jsonvalue + ",";

              var subValue = GetJsonValue(json.Nodes[i], path, level);

              if (subValue != null)
              {
                if (jsonvalue != null)
                  jsonvalue = jsonvalue + subValue;
                else
                  jsonvalue = subValue;
              }
            }
            else if (token == json.Nodes[i].Name || token == "*")
            {
              isLast = true;

              json = json.Nodes[i];
              // Applies the segment's index to the matched child, so "book[1]" selects the second
              // element of book; an out-of-range index throws.
              json = GetIndexedNode(json, indexString);

              // On the final segment the matched node is serialised and returned without looking
              // at later siblings.
              if (level == path.Length - 1)
                return GetJsonString(json);

              var subValue = GetJsonValue(json, path, level + 1);

              if (subValue != null)
              {
                if (jsonvalue != null)
                  jsonvalue = jsonvalue + subValue;
                else
                  jsonvalue = subValue;
              }
            }
          }
        }

        // Null when no child matched the segment.
        return jsonvalue;
      }

      return null;
    }

    /// <summary>
    /// Resolves an index string to a child of json. An empty index or "*" returns json itself,
    /// while "n" and "last()-n" pick a child by position.
    /// </summary>
    private JsonNode GetIndexedNode(JsonNode json, string index)
    {
      if (string.IsNullOrEmpty(index) || index == "*")
        return json;

      int position = -1;
      if (index.StartsWith("last()"))
      {
        // With 5 children, last() is position 4, and "last()-2" parses Substring(7) = "2" to give
        // position 2.
        position = json.Nodes.Count - 1;
        if (index.Length > 6)
        {
          try
          {
            position -= int.Parse(index.Substring(7));
          }
          catch (Exception)
          {
            throw new IteratorException("JSON_EXTRACT", "Invalid index value specified.");
          }
        }
      }
      else
      {
        try
        {
          position = int.Parse(index);
        }
        catch (Exception)
        {
          throw new IteratorException("JSON_EXTRACT", "Invalid index value specified.");
        }
      }

      // Also rejects last() on an empty array, where the position is -1.
      if (position < 0 || position >= json.Nodes.Count)
        throw new IteratorException("JSON_EXTRACT", "Invalid index value specified.");

      return json.GetNodeAt(position);
    }

    string GetJsonString(JsonNode json)
    {
      // A scalar's value is concatenated onto "", so a null value yields an empty string.
      if (json.Type == JsonNode.Property)
        return "" + json.GetValue();
      else if (json.Type == JsonNode.Object)
      {
        var ret = new SqlString();
        json.Write("", ret, false);
        return ret.ToString();
      }
      else if (json.Type == JsonNode.Array)
      {
        string jsonvalue = "";
        if (json.Nodes.Count > 0)
        {
          // An array of scalars becomes a bare comma list, so [1,"x"] gives "1,x", because Value
          // already removed string quotes. Other arrays are written out as JSON, and an empty
          // array gives "".
          if (json.Nodes[0].Type == JsonNode.Property)
          {
            foreach (JsonNode value in json.Nodes)
            {
              if (jsonvalue.Length > 0)
                jsonvalue = jsonvalue + ",";

              jsonvalue = jsonvalue + value.GetValue();
            }
          }
          else
          {
            var ret = new SqlString();
            json.Write("", ret, false);
            jsonvalue = jsonvalue + ret.ToString();
          }
        }

        return jsonvalue;
      }

      return null;
    }

    /// <summary>
    /// Bytes are decoded as UTF-8 and handled like a string value.
    /// </summary>
    public void Value(byte[] val) { Value(System.Text.Encoding.UTF8.GetString(val)); }
    /// <summary>
    /// Records the scalar just read for the following EndElement. A quoted "\"x\"" is stored as x
    /// with the String type, while 42 or true keep their text and the Unknown type.
    /// </summary>
    public void Value(string val) {
      if (val.StartsWith("\"") && val.EndsWith("\""))
      {
        NodeType = JsonNode.String;
        val = val.Substring(1, val.Length - 2);
      }
      else
        NodeType = JsonNode.Unknown;
      ParsedValue = val.ParseKeyword();
    }
    /// <summary>
    /// Closes the node opened by StartArray or stores a scalar. Exceptions from the node calls are
    /// swallowed so parsing continues.
    /// </summary>
    public void EndElement(string arg0) {
      try
      {
        if (string.IsNullOrEmpty(arg0))
        {
          // An empty name means an array element value, which is added as an unnamed property
          // child of the current array.
          CurrentNode.CreateChild(new JsonNode(JsonNode.Property, "", ParsedValue, NodeType));
        }
        else if (arg0 == "}")
        {
          // Closing an object that sits inside an array returns to that array. An object that is a
          // property's value keeps CurrentNode on the property until the property's own end event.
          if (CurrentNode.Parent != null
            && CurrentNode.Parent.Type == JsonNode.Array)
            CurrentNode = CurrentNode.Parent;
        }
        else if (arg0 != "}" && arg0 != "]")
        {
          // The end of a named property stores the last parsed value and its type on it, then
          // moves up to the parent.
          CurrentNode.SetValueType(NodeType);
          CurrentNode.SetValue(ParsedValue);
          CurrentNode = CurrentNode.Parent;
        }
      }
      catch (IteratorException e)
      {
      }
    }
    /// <summary>
    /// Opens a node for a bracket or property name. The first event only creates the root named
    /// "json" and is consumed by that.
    /// </summary>
    public void StartArray(string name) {
      try
      {
        if (CurrentNode == null)
        {
          Json = new JsonNode(JsonNode.Object, "json", "");
          CurrentNode = Json;
          return;
        }

        // "[" turns the current node into an array, and "{" inside an array adds a new object
        // child to hold that element.
        if (name == "[")
          CurrentNode.SetType(JsonNode.Array);
        else if (name == "{")
        {
          if (CurrentNode.Type == JsonNode.Array)
          {
            var newNode = new JsonNode(JsonNode.Object);
            newNode.Parent = CurrentNode;
            CurrentNode.CreateChild(newNode);
            CurrentNode = newNode;
          }
          else
            CurrentNode.SetType(JsonNode.Object);
        }
        else
        {
          // Any other name opens a property child, lower-cased so that it matches the lower-cased
          // path segments.
          var newNode = new JsonNode(JsonNode.Property, name.ToLower());
          newNode.Parent = CurrentNode;
          CurrentNode.CreateChild(newNode);
          CurrentNode = newNode;
        }
      }
      catch (IteratorException e)
      {
      }
    }

    /// <summary>
    /// These callbacks are required by the event interfaces, but the tree needs nothing from them.
    /// </summary>
    public void ArrayEnter(int idx, string s) { }
    public void ElementName(string name) { }
    public void Namespace(string name) { }
    public void ElementData(int type, string val) { }
    public void ElementAttribute(string name, int decl, string val) { }
    public void Instruction(int type, string text) { }
    public void ProcessingInstruction(string target, string data) { }
    public void EmptyElement(string name, bool[] flags) { }
    public void EntityRef(string name, string publicId, string systemId, string notation, string baseUri, bool external) { }
    public void ElementValue(string name, int type, string value) { }
    public void Characters(string text) { }
    public void InnerElement(byte[] data, string name, string ns, string prefix, bool[] flags) { }

    /// <summary>
    /// ParsedValue and NodeType carry the last scalar from Value to EndElement, and CurrentNode is
    /// where StartArray attaches new nodes.
    /// </summary>
    internal string ParsedValue = null;
    internal int NodeType = JsonNode.Unknown;
    internal JsonNode CurrentNode = null;
  }

  public class JSON_MAXFunc : TableFunction, IFunctionInfo {
    public string GetDescription() {
      return @"<mirorel:info title='JSON_MAX(json, jsonpath)' desc='Get the maximum value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Get the maximum value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
    }

    public override string Invoke(string[] args) {
      if (args.Length < 1)
        throw SqlException.Create("JSON_MAX", "You must set at least one parameter.");

      if(args[0] == null)
        return null;

      // Gets the selected values as strings, one entry per matched element.
      var ret = JSON_SUMFunc.Execute(args);

      // This starting value is what gets formatted and returned when no non-empty value is found.
      var val = double.MinValue;

      foreach (var value in ret)
      {
        string parsedValue = (string)value;
        // Null entries, which mark missing or non-string nodes, are skipped and do not affect the
        // maximum.
        if (!string.IsNullOrEmpty(parsedValue))
        {
          try
          {
            var numValue = parsedValue.FromDouble(0d);
            if (numValue > val)
              val = numValue;
          }
          catch (Exception ex)
          {
            // A value that cannot be parsed as a number aborts the whole call with a message
            // naming that value.
            throw new FunctionException("The value " + value + " is not a numeric.");
          }
        }
      }

      return val.TostringSafe();
    }
  }

  public class JSON_MINFunc : TableFunction, IFunctionInfo {
    public string GetDescription() {
      return @"<mirorel:info title='JSON_MIN(json, jsonpath)' desc='Get the minimum value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Get the minimum value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
    }

    public override string Invoke(string[] args) {
      if (args.Length < 1)
        throw SqlException.Create("JSON_MIN", "You must set at least one parameter.");

      if(args[0] == null)
        return null;

      var ret = JSON_SUMFunc.Execute(args);

      // Returned as-is when no non-empty value is found.
      var val = Double.MaxValue;

      foreach (var value in ret)
      {
        string parsedValue = (string)value;
        // Null and empty entries are skipped, as in JSON_MAX.
        if (!string.IsNullOrEmpty(parsedValue))
        {
          try
          {
            var numValue = parsedValue.FromDouble(0d);
            if (numValue < val)
              val = numValue;
          }
          catch (Exception ex)
          {
            throw new FunctionException("The value " + value + " is not a numeric.");
          }
        }
      }

      return val.TostringSafe();
    }
  }

  public class JSON_SUMFunc : TableFunction, IFunctionInfo {
    public string GetDescription() {
      return @"<mirorel:info title='JSON_SUM(json, jsonpath)' desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Compute the summary value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
    }

    public override string Invoke(string[] args) {
      if (args.Length < 1)
        throw SqlException.Create("JSON_SUM", "You must set at least one parameter.");

      if(args[0] == null)
        return null;

      var ret = Execute(args);

      var val = (double)0;
      // Unlike MAX and MIN, every entry from Execute is passed to FromDouble, including null ones.
      foreach (var value in ret)
      {
        string parsedValue = (string)value;

        try
        {
          val += parsedValue.FromDouble(0d);
        }
        catch (Exception ex)
        {
          throw new FunctionException("The value " + value + " is not a numeric.");
        }
      }

      return val.TostringSafe();
    }

    /// <summary>
    /// Splits the path into a base, one bracketed range and a suffix. It selects the base nodes,
    /// then for each position that matches the range it selects base[position]+suffix and collects
    /// that node's value as a string.
    /// </summary>
    public static ArrayList Execute(string[] args)
    {
      try
      {
        string json = args[0];
        string path = "";
        if (args.Length >= 2)
          path = args[1];

        bool fromRoot = false;
        // A path not starting with "/" uses zero-based positions, and one starting with "/" uses
        // one-based positions.
        if (!path.StartsWith("/"))
          fromRoot = true;

        if (path.StartsWith("$"))
          path = path.Substring(1);

        var jsonpath = new SqlString();
        var rest = new SqlString();
        string range = "";
        jsonpath.Append("/json/");

        // Only the first bracket pair is read. For "items[2..5].price" the base is "/json/items/",
        // the suffix is "/price" and the range is "2..5".
        var pos1 = path.IndexOf('[');
        var pos2 = path.IndexOf(']');
        if (pos1 != -1 && pos2 != -1)
        {
          var xx = path.Substring(0, pos1).Replace('.', '/');
          jsonpath.Append(xx);
          if (!xx.EndsWith("/") && xx.Length > 0)
            jsonpath.Append("/");

          var xx2 = path.Substring(pos2 + 1).Replace('.', '/');
          if (!xx2.StartsWith("/") && xx2.Length > 0)
            rest.Append("/");

          rest.Append(xx2);
          range = path.Substring(pos1 + 1, pos2 - pos1 - 1);
        }
        else
        {
          var xx = path.Replace('.', '/');
          jsonpath.Append(xx);
          if (!xx.EndsWith("/") && xx.Length > 0)
            jsonpath.Append("/");
        }

        var matchAll = false;
        var isRange = false;
        var indexFrom = -1;
        var indexTo = -1;
        try
        {
          if (range.Length > 0)
          {
            // "a..b" gives an inclusive range, "x" or no brackets match every element, and any
            // other text is one position. An indexTo of -1 means no upper bound in the loop below.
            var pos = range.IndexOf("..");
            if (pos > -1)
            {
              isRange = true;
              indexFrom = range.Substring(0, pos).FromInt(-1);
              indexTo = range.Substring(pos + 2).FromInt(-1);
            }
            else if (range.StartsWith("x"))
              matchAll = true;
            else
              indexFrom = range.FromInt(-1);
          }
          else
            matchAll = true;
        }
        catch (IteratorException ex)
        {
          throw new FunctionException("Invalid path : " + path + ", " + ex.Message);
        }

        var document = new JsonPathDocument(null, new object());
        document.SetLenient(true);
        document.Load(json);
        // Zero-based only when fromRoot, which keeps the document's indexing consistent with
        // index_i below.
        document.SetZeroBased(fromRoot);
        var constructionList = new ArrayList();

        var nodes = document.Select(jsonpath.ToString());

        if (nodes != null)
        {
          int nodelen = nodes.GetCount();
          for (int i = 0; i < nodelen; i++)
          {
            // Positions are shifted to match the document's indexing, so for "/items[1]" with 3
            // base nodes the candidates are 1, 2 and 3, and only the first element is picked.
            var index_i = fromRoot ? i : i + 1;
            var matchedColumns = false;

            if (isRange)
            {
              if (index_i >= indexFrom && (index_i <= indexTo || indexTo == -1))
                matchedColumns = true;
            }
            else if (matchAll)
              matchedColumns = true;
            else if (index_i == indexFrom)
              matchedColumns = true;

            if (matchedColumns)
            {
              string columnClause = null;
              // Each element is selected on its own by position so that the suffix path applies
              // within that element.
              var node = document.Select(jsonpath.ToString() + "[" + index_i + "]" + rest.ToString());

              if (node != null)
                columnClause = node.GetValue() as string;

              // A null is added when the node is missing or its value is not a string, so callers
              // see one entry per matched position.
              constructionList.Add(columnClause);
            }
          }
        }

        return constructionList;
      }
      catch (Exception e)
      {
        // Any failure, including the invalid-range error above, is rethrown as a FunctionException
        // that keeps only the message.
        throw new FunctionException(e.Message);
      }
    }
  }

  public class LEFTFunc : TableFunction, IFunctionInfo {
    public string GetDescription() {
      return @"<mirorel:info title='LEFT ( character_expression , integer_expression )' desc='Returns the specified number of characters counting from the left of the specified string.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters will be returned counting from the left of character_expression.' required='true' /><output desc='The substring.'/></mirorel:info>";
    }

    public override string Invoke(string[] args) {
      if (args.Length != 2)
        throw SqlException.Create("left", "Two parameters are required.");

      if(args[0] == null)
        return null;

      var str = args[0];
      var count = -1;
      // A count that does not parse leaves -1, which the next check reports as an error.
      try { count = args[1].FromInt(); }
      catch (Exception e) { }
      if (count < 0)
        throw SqlException.Create("left", "The count value requires a positive number.");

      // The count is capped at the string length, so LEFT('abc', 5) returns "abc" and a count of 0
      // returns "".
      return str.Substring(0, Math.Min(str.Length, count));
    }
  }

  public class LENFunc : TableFunction, IFunctionInfo {
    public string GetDescription() {
      return @"<mirorel:info title='LEN(string_expression)' desc='Returns the number of characters of the specified string expression.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='string_expression' desc='The string expression.' req='true'/><output desc='The number of characters of the specified string expression.' xs:type='int'/></mirorel:info>";
    }

    /// <summary>
    /// One static instance is shared by every LEN call.
    /// </summary>
    static SFuncMan StringFuncs = new SFuncMan();
    public override string Invoke(string[] args) {
      if (args.Length != 1)
        throw SqlException.Create(GetName(), "You must set one parameter.");

      // The string is passed on with an empty argument array, and the call returns whatever
      // StringFuncs returns for it.
      return StringFuncs.Invoke(args[0], new string[0]);
    }
  }
}
