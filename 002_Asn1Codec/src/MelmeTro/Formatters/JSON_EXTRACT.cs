/*
 * Runs a JSONPath-style query over a JSON string and returns the selected value as text. Format
 * rewrites the user path once into a slash path and caches it. It then feeds the JSON to a
 * JsonDocumentWriter with this object as its event sink, so FireStartElement, FireCharacters and
 * FireEndElement build a JsonItem tree under rootNode through the shared currNode, jsonValue and
 * valueType fields. GetXPathValue walks that tree segment by segment, using GetIndexedNode for
 * bracket indexes and GetNodeValue to turn the node it reaches into text. The tree lives in
 * instance fields that each Format call resets, while the path cache is static and shared.
 */
using System;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.Formatters
{
  public class json_extract : function, MIRORELFormatter, IParserEventSink
  {
    /// <summary>
    /// Text of the most recent scalar from FireCharacters; FireEndElement copies it into the node
    /// being closed.
    /// </summary>
    internal string jsonValue = null;
    /// <summary>
    /// Whether that scalar was quoted (ValueText) or bare (ValueNone); it is set together with
    /// jsonValue.
    /// </summary>
    internal int valueType = JsonNodeBase<JsonItem>.ValueNone;
    /// <summary>
    /// Cursor into the tree during parsing: start events move it down to a new child, and end
    /// events move it back up through the attached node.
    /// </summary>
    internal JsonItem currNode = null;

    /// <summary>
    /// Maps each user path to its rewritten slash form. Being static, the rewrite runs once per
    /// distinct path across all instances, and entries are only added here.
    /// </summary>
    private static TypedHashtable<string, string> userXPathToNsoftware = new TypedHashtable<string, string>();
    /// <summary>
    /// Object locked while a new cache entry is built.
    /// </summary>
    private const string synchronizeKey = "";
    internal JsonDocumentWriter jsonp = null;
    internal String jsonPath = null;
    /// <summary>
    /// Top of the tree, created by the first start event; it stays null if the parse raises no
    /// start event.
    /// </summary>
    internal JsonItem rootNode = null;

    /// <summary>
    /// Returns fixed metadata markup that describes the function, its two inputs and its string
    /// output.
    /// </summary>
    public String Info()
    {
      return "<mirorel:info title='JSON_EXTRACT(json, jsonpath)' " +
        "desc='Selects a value in json according to the JSONPath expression. The JSONPath must be a string constant. Returns the value in JSON string format.'>" +
        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
        "<input name='json' desc='The JSON document to extract.' required='true'/>" +
        "<input name='jsonpath' desc='The JSONPath used to select the nodes. The value of the " +
        "nodes selected will be returned in a token-separated list.' required='true'/>" +
        "<output desc='Selects a value in JSON according to the JSONPath expression. The " +
        "jsonpath parameter must be a string constant. Returns the value in JSON string format.' " +
        "xsi:type='string'/>" +
        "</mirorel:info>";
    }

    public override string Format(string[] param)
    {
      // Both the JSON text and the path are required, so fewer parameters is a usage error, while
      // a null JSON only yields null.
      if (param.Length < 2)
      {
        throw MessageFactory.CreateException("JSON_EXTRACT", "You must set at least two parameters.", new object[0]);
      }

      if (param[0] == null)
      {
        return null;
      }

      String json = param[0];
      String userXPath = param[1];

      if (json == null)
      {
        return json;
      }

      // Double-checked lookup: the outer test skips locking on cache hits, and the inner test
      // stops a thread that waited on the lock from rebuilding an entry another thread just added.
      if (!userXPathToNsoftware.ContainsKey(userXPath))
      {
        lock (synchronizeKey)
        {
          if (!userXPathToNsoftware.ContainsKey(userXPath))
          {
            // Leading markers are cut by length: one character for "$" and for "x.", five for
            // "/json", then one more for a leading slash. For "x.a" this leaves ".a", whose dot
            // adds nothing because it follows the starting slash.
            String path = userXPath;
            if (path.StartsWith("$"))
            {
              path = ByteConverter.SubstringFrom(userXPath, 1);
            }
            else if (path.StartsWith("x."))
            {
              path = ByteConverter.SubstringFrom(userXPath, 1);
            }
            else if (path.StartsWith("/json"))
            {
              path = ByteConverter.SubstringFrom(userXPath, 5);
            }

            if (path.StartsWith("/"))
            {
              path = ByteConverter.SubstringFrom(path, 1);
            }
            TextBuilder nxp = new TextBuilder("/");
            // hasPredicate is true while inside brackets, predicate collects the bracket text, and
            // prev remembers the last character so a closing bracket can tell whether the text was
            // quoted.
            bool hasPredicate = false;
            TextBuilder predicate = new TextBuilder();
            char prev = '/';
            // Rewrites dots as slashes and sorts bracket contents. Example: "a.b[0].c" becomes
            // "/a/b[0]/c", and "a['k']" becomes "/a/k": a bracket name is a path segment of its own.
            for (int i = 0; i < path.Length; i++)
            {
              if (path[i] == '.')
              {
                // A dot inside brackets stays part of the bracket text. Outside, it becomes a
                // slash unless one was just written, so "a..b" still gives "/a/b".
                if (hasPredicate)
                {
                  predicate.Append(".");
                }
                else if (nxp[nxp.Length - 1] != '/')
                {
                  nxp.Append("/");
                }
              }
              else if (path[i] == '[')
              {
                // Opening a bracket clears any earlier bracket text, so each bracket is read on
                // its own.
                hasPredicate = true;
                predicate.SetLength(0);
              }
              else if (hasPredicate && path[i] == '\'')
              {
              }
              else if (path[i] == ']')
              {
                hasPredicate = false;
                String ps = predicate.ToString();
                // A quoted name always becomes its own path segment, even when it looks numeric:
                // "a['0']" gives "/a/0", not an index.
                if (prev == '\'')
                {
                  nxp.Append(nxp[nxp.Length - 1] != '/' ? "/" : "").Append(ps);
                }
                else
                {
                  // Unquoted text stays a bracket predicate only when it is a number, starts with
                  // last() or @, or is *. Anything else, as in "a[k]", becomes the segment "/a/k".
                  if (StringUtil.IsNumeric(ps) || ps.StartsWith("last()") || ps.StartsWith("@") || ps.Equals("*"))
                  {
                    nxp.Append("[").Append(predicate).Append("]");
                  }
                  else
                  {
                    nxp.Append(nxp[nxp.Length - 1] != '/' ? "/" : "").Append(ps);
                  }
                }
              }
              else
              {
                if (hasPredicate)
                {
                  predicate.Append(path[i]);
                }
                else
                {
                  nxp.Append(path[i]);
                }
              }
              prev = path[i];
            }

            if (nxp.ToString().Equals("/"))
            {
              nxp.SetLength(0);
              nxp.Append("/*");
            }
            userXPathToNsoftware.Put(userXPath, nxp.ToString());
          }
        }
      }

      // The parse callbacks fill rootNode and move currNode, so both are cleared before each
      // parse. A null rootNode afterwards means no start event arrived.
      currNode = null;
      rootNode = null;

      // This object is passed to the writer as the sink for the Fire* callbacks below; Format
      // reads rootNode right after WriteDocument.
      jsonp = new JsonDocumentWriter(this);
      jsonp.SetAutoClose(false);
      jsonp.LookupNamespace("CacheContent=False");
      jsonp.LookupNamespace("FireEventsOnBrackets=True");

      jsonp.WriteDocument(json);

      if (rootNode == null)
      {
        return null;
      }

      // The cached path is lowercased and passed to StringUtil.x with '/'. The resulting array is
      // the segment list walked from index 0.
      String[] items = StringUtil.x(userXPathToNsoftware.Get2(userXPath).ToLower(), true, '/', true);
      String value = null;
      try
      {
        // A malformed or out-of-range index surfaces as MIRORELException and is reported as a null
        // result rather than an error.
        value = GetXPathValue(rootNode, items, 0);
      }
      catch (MIRORELException)
      {
        return null;
      }
      if (value == null)
      {
        return null;
      }
      else
      {
        return value;
      }
    }

    /// <summary>
    /// Handles segment xpathElementIndex and recurses for the next one. Its currNode parameter
    /// hides the field of the same name, so moving it here leaves the parse cursor alone.
    /// </summary>
    private String GetXPathValue(JsonItem currNode, string[] xpathElements, int xpathElementIndex)
    {
      if (xpathElements == null || xpathElements.Length == 0 || xpathElementIndex > xpathElements.Length)
      {
        return null;
      }

      String returnString = null;
      String nodeName = xpathElements[xpathElementIndex];

      String indexStr = "";
      // A segment like "b[last()-1]" is split into the name "b" and the lowercased index text
      // "last()-1". For last() forms, spaces are removed and only a minus may follow, so
      // "last()+1" is refused.
      if (nodeName.IndexOf('[') >= 0)
      {
        int idx = nodeName.IndexOf('[');
        try
        {
          indexStr = ByteConverter.Substring(nodeName, idx + 1, nodeName.IndexOf(']')).Trim().ToLower();
          if (indexStr.StartsWith("last()"))
          {
            indexStr = StringUtil.Replace(indexStr, " ", "");
            if (indexStr.Length > 6 && indexStr[6] != '-')
            {
              throw new MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
            }
          }
          nodeName = ByteConverter.Substring(nodeName, 0, nodeName.IndexOf('['));
        }
        catch (Exception e)
        {
          // Any failure while splitting, such as a missing closing bracket, is reported as the
          // same invalid-index error.
          throw new MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
        }
      }

      // Only the first segment can index the root itself, either through a bare bracket such as
      // "[1]" (empty name) or through "*" on an array root. For "[1]" on a root array, child 1 is
      // chosen, and its value is returned if no segment follows.
      if (xpathElementIndex == 0 && ((nodeName.Equals("*") && currNode.GetNodeType() == JsonNodeBase<JsonItem>.NodeArray) || (nodeName.Length == 0 && indexStr.Length > 0)))
      {
        currNode = GetIndexedNode(currNode, indexStr);
        if (xpathElements.Length == 1)
        {
          return GetNodeValue(currNode);
        }
        else
        {
          string childValue = GetXPathValue(currNode, xpathElements, xpathElementIndex + 1);
          if (childValue != null)
          {
            if (returnString != null)
            {
              returnString = String.Concat(returnString, childValue);
            }
            else
            {
              returnString = childValue;
            }
          }
        }
      }
      else
      {
        bool matched = false;
        // The loop stops at the first child whose name matches, or at the first child for "*".
        // Object items of an array are the exception: each is searched with the same segment, and
        // their results are joined with commas. For a root of [{"a":1},{"a":2}] and segment "a",
        // the result is "1,2".
        for (int i = 0; !matched && i < currNode.GetChildren().GetCount(); i++)
        {
          if (currNode.GetNodeType() == JsonNodeBase<JsonItem>.NodeArray && currNode.GetChildren().GetAt(i).GetNodeType() == JsonNodeBase<JsonItem>.NodeObject)
          {
            if (returnString != null && returnString.Length > 0)
            {
              returnString = String.Concat(returnString, ",");
            }
            String nodeVal = GetXPathValue(currNode.GetChildren().GetAt(i), xpathElements, xpathElementIndex);
            if (nodeVal != null)
            {
              if (returnString != null)
              {
                returnString = String.Concat(returnString, nodeVal);
              }
              else
              {
                returnString = nodeVal;
              }
            }
            continue;
          }

          if (nodeName.Equals(currNode.GetChildren().GetAt(i).GetNodeName()) || nodeName.Equals("*"))
          {
            matched = true;
            currNode = currNode.GetChildren().GetAt(i);

            currNode = GetIndexedNode(currNode, indexStr);
            // On the last segment the value is returned at once; otherwise the child's result for
            // the next segment becomes this call's result.
            if (xpathElementIndex == xpathElements.Length - 1)
            {
              return GetNodeValue(currNode);
            }
            String childValue = GetXPathValue(currNode, xpathElements, xpathElementIndex + 1);
            if (childValue != null)
            {
              if (returnString != null)
              {
                returnString += childValue;
              }
              else
              {
                returnString = childValue;
              }
            }
          }
        }
      }

      return returnString;
    }

    /// <summary>
    /// Applies index text to parentNode. Empty text or "*" returns the node unchanged, and "last()"
    /// picks the last child. "last()-n" counts back n, so "last()-1" on three children gives 2 - 1
    /// = child 1. Any other text must be an integer child number counted from 0.
    /// </summary>
    private JsonItem GetIndexedNode(JsonItem parentNode, String indexStr)
    {
      if (!StringUtil.IsNullOrEmpty(indexStr) && !indexStr.Equals("*"))
      {
        int index = -1;
        if (indexStr.StartsWith("last()"))
        {
          index = parentNode.GetChildren().GetCount() - 1;
          if (indexStr.Length > 6)
          {
            try
            {
              index -= StringUtil.ToInt(ByteConverter.SubstringFrom(indexStr, 7));
            }
            catch (Exception e)
            {
              throw new MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
            }
          }
        }
        else
        {
          try
          {
            index = StringUtil.ToInt(indexStr);
          }
          catch (Exception e)
          {
            throw new MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
          }
        }

        // An index past the end or a negative one, such as from "last()-9" on three children, is
        // refused.
        if (index < 0 || index >= parentNode.GetChildren().GetCount())
        {
          throw new MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
        }
        return parentNode.GetChild(index);
      }
      return parentNode;
    }

    /// <summary>
    /// Turns the node into text. A scalar gives its raw text, and an object gives its WriteTo form.
    /// An array of scalars gives its raw values joined by commas, so [1,2,3] becomes "1,2,3". Any
    /// other array gives its WriteTo form. An empty array gives an empty string, and other node
    /// types give null.
    /// </summary>
    private String GetNodeValue(JsonItem node)
    {
      String value = null;

      if (node.GetNodeType() == JsonNodeBase<JsonItem>.NodeNone)
      {
        if (value == null)
        {
          value = "";
        }
        value = String.Concat(value, node.GetRawValueText());
        return value;
      }
      else if (node.GetNodeType() == JsonNodeBase<JsonItem>.NodeObject)
      {
        if (value == null)
        {
          value = "";
        }

        TextBuilder keyValues = new TextBuilder();
        node.WriteTo("", keyValues, false);
        value = String.Concat(value, keyValues.ToString());
        return value;
      }
      else if (node.GetNodeType() == JsonNodeBase<JsonItem>.NodeArray)
      {
        if (value == null)
        {
          value = "";
        }
        if (node.GetChildren().GetCount() > 0)
        {
          // Whether the array holds scalars is decided by its first child alone.
          if (node.GetChild(0).GetNodeType() == JsonNodeBase<JsonItem>.NodeNone)
          {
            foreach (JsonItem child in node.GetChildren())
            {
              if (value.Length > 0)
              {
                value = String.Concat(value, ",");
              }
              value = String.Concat(value, child.GetRawValueText());
            }
          }
          else
          {
            TextBuilder keyValues = new TextBuilder();
            node.WriteTo("", keyValues, false);
            value += keyValues.ToString();
          }
        }
        return value;
      }

      return null;
    }

    /// <summary>
    /// Passes StringUtil.cH of the bytes to the string overload.
    /// </summary>
    public void FireCharacters(byte[] value)
    {
      FireCharacters(StringUtil.cH(value));
    }

    /// <summary>
    /// Records the scalar for the next end event. A value wrapped in double quotes is marked as
    /// text and loses its quotes, while anything else, such as a number, is marked ValueNone.
    /// </summary>
    public void FireCharacters(String value)
    {
      if ((value[0] == '\"') && (value[value.Length - 1] == '\"'))
      {
        valueType = JsonNodeBase<JsonItem>.ValueText;
        value = ByteConverter.Substring(value, 1, value.Length - 1);
      }
      else
      {
        valueType = JsonNodeBase<JsonItem>.ValueNone;
      }
      jsonValue = StringUtil.aQ(value);
    }

    /// <summary>
    /// Closes the node opened by the matching start event. An empty name marks a keyless array
    /// item: a scalar child built from the last characters is added, and the cursor stays on the
    /// array. "}" on an array item moves back to the array. A named end stores jsonValue and
    /// valueType on the node and climbs to its parent. Other "}" and "]" ends leave the cursor in
    /// place. A MIRORELException is swallowed, so the callback returns normally.
    /// </summary>
    public void FireEndElement(string element)
    {
      try
      {
        if (StringUtil.IsNullOrEmpty(element))
        {
          currNode.AddChild(new JsonItem(JsonNodeBase<JsonItem>.NodeNone, "", jsonValue, valueType));
          return;
        }
        if (element.Equals("}"))
        {
          if (currNode.GetAttachedNode() != null && currNode.GetAttachedNode().GetNodeType() == JsonNodeBase<JsonItem>.NodeArray)
          {
            currNode = currNode.GetAttachedNode();
          }
        }
        else if (!(element.Equals("}") || element.Equals("]")))
        {
          currNode.SetValueKind(valueType);
          currNode.SetRawValue(jsonValue);
          currNode = currNode.GetAttachedNode();
        }
      }
      catch (MIRORELException e)
      {
      }
    }

    /// <summary>
    /// Opens a node. The first event creates the root object named "json", whatever the element is.
    /// "[" retypes the current node as an array, and "{" retypes it as an object, except that "{"
    /// inside an array adds a new unnamed object item linked back to the array. Any other element
    /// is a key: it is added as a scalar child under its trimmed name and made current.
    /// </summary>
    public void FireStartElement(String element)
    {
      try
      {
        if (currNode == null)
        {
          rootNode = new JsonItem(JsonNodeBase<JsonItem>.NodeObject, "json", "");
          currNode = rootNode;
          return;
        }
        if (element.Equals("["))
        {
          currNode.SetNodeType(JsonNodeBase<JsonItem>.NodeArray);
        }
        else if (element.Equals("{"))
        {
          if (currNode.GetNodeType() == JsonNodeBase<JsonItem>.NodeArray)
          {
            JsonItem child = new JsonItem(JsonNodeBase<JsonItem>.NodeObject);
            child.SetAttachedNode(currNode);
            currNode.AddChild(child);
            currNode = child;
          }
          else
          {
            currNode.SetNodeType(JsonNodeBase<JsonItem>.NodeObject);
          }
        }
        else
        {
          JsonItem child = new JsonItem(JsonNodeBase<JsonItem>.NodeNone, element.Trim());
          child.SetAttachedNode(currNode);
          currNode.AddChild(child);
          currNode = child;
        }
      }
      catch (MIRORELException e)
      {
      }
    }

    /// <summary>
    /// The remaining sink events carry nothing the tree uses and are left empty.
    /// </summary>
    public void FireError(int errorCode, string description) { }
    public void FireIgnorableWhitespace(string s) { }
    public void FireJSON(string s) { }
    public void FireConnected(int statusCode, string description) { }
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) { }
    public void FireDisconnected(int statusCode, string description) { }
    public void FireHeader(string field, string value)
    { }
    public void FireRedirect(string location, bool[] accept)
    { }
    public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
    { }
    public void FireStatus(string httpVersion, int statusCode, string description)
    { }
    public void FireSSLStatus(string s) { }
    public void FireSSLServerAuthentication(byte[] c, string s1, string s2, string s3, bool[] a) { }
  }
}
