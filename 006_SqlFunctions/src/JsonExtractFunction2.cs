/*
 * Implements JSON_EXTRACT. It rewrites a JSONPath string into a slash-separated selector, builds a
 * tree with lowercased member names from the document through parser callbacks, and walks that
 * tree to return the selected value as text. Evaluate normalizes each distinct path once and keeps
 * the result in a static cache shared by all instances. It then creates a parser with this object
 * as handler. OnStartToken, OnPrimitive and OnToken build the tree in rootNode; currentNode tracks
 * the open node, while pendingName and valueType carry the last primitive between callbacks.
 * ExtractPath walks the split selector, SelectIndex resolves bracketed indexes and FormatNode
 * renders the match.
 */
using System;

namespace SqlFunctions {


///<summary>This will return the value selected in a JSON document by a JSONPath expression.</summary>
internal class JsonExtractFunction2 : FunctionBase, RssFormatterBase, CollectionHandler, FlattenerBase {

 /// <summary>
 /// Parser created anew in each Evaluate call, with this object as its event handler.
 /// </summary>
 internal DefaultHeaderCollection parser;

 /// <summary>
 /// Root of the tree built by the current parse. It stays null if no start event was raised, which
 /// Evaluate reports as a null result.
 /// </summary>
 internal JsonNodeTree rootNode;

 /// <summary>
 /// Returns fixed metadata markup describing the function, its two inputs and its string output.
 /// </summary>
 public string Info() {
  string metadata = "<mirorel:info title='JSON_EXTRACT(json, jsonpath)' desc='Selects a value in json according to the JSONPath expression. The JSONPath must be a string constant. Returns the value in JSON string format.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to extract.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. The value of the nodes selected will be returned in a token-separated list.' required='true'/><output desc='Selects a value in JSON according to the JSONPath expression. The jsonpath parameter must be a string constant. Returns the value in JSON string format.' xsi:type='string'/></mirorel:info>";
  return metadata;
 }

 public override string Evaluate( string[] array) {
  // Both the document and the path are required; any further arguments are ignored.
  if (array.Length < 2) {
   throw ErrorMessages2.CreateException( "JSON_EXTRACT", "You must set at least two parameters.", new object[0]);
  }
  // A null document yields SQL null rather than an error.
  if (array[0] == null) {
   return null;
  }
  string text2 = array[0];
  string text3 = array[1];
  if (text2 == null) {
   return null;
  }
  // The rewrite runs only for paths not yet cached. The check is repeated inside the lock, so a
  // path another thread added meanwhile is not rewritten again.
  if (!pathCache.ContainsKey( text3)) {
   string lockObject = "";
   System.Threading.Monitor.Enter( lockObject);
   try {
    if (!pathCache.Contains( text3)) {
     string text4 = text3;
     // Strips the root marker: one character for '$' or 'x.' (leaving '.rest' for 'x.'), or five
     // characters for '/json'. A leading slash that remains is dropped next.
     if (text4.StartsWith( "$")) {
      text4 = StringUtil.Substring( text3, 1);
     } else if (text4.StartsWith( "x.")) {
      text4 = StringUtil.Substring( text3, 1);
     } else if (text4.StartsWith( "/json")) {
      text4 = StringUtil.Substring( text4, 5);
     }
     if (text4.StartsWith( "/")) {
      text4 = StringUtil.Substring( text4, 1);
     }
     // Rebuilds the path character by character. builder collects the output starting with '/',
     // flag marks being inside brackets, index gathers bracket text and c remembers the previous
     // character. Example: '$.store.book[0].title' becomes '/store/book[0]/title'.
     TextBuilder builder = new TextBuilder( "/");
     bool flag = false;
     TextBuilder index = new TextBuilder();
     char c = '/';
     for (int i = 0; i < text4.Length; i++) {
      // Outside brackets, a dot becomes one separator and is never doubled. Inside brackets, it
      // stays part of the index text.
      if (text4[i] == '.') {
       if (flag) {
        index.Append( ".");
       } else if (builder.CharAt( builder.GetLength() - 1) != '/') {
        builder.Append( "/");
       }
      } else if (text4[i] == '[') {
       flag = true;
       index = new TextBuilder();
      } else if (!flag || text4[i] != '\'') {
       if (text4[i] == ']') {
        flag = false;
        string text5 = index.ToString();
        index.SetLength( 0);
        // A quoted bracket such as ['first name'] becomes its own segment, '/first name', so dots
        // inside the quotes do not split it.
        if (c == '\'') {
         builder.Append( builder.CharAt( builder.GetLength() - 1) != '/' ? "/" : "").Append( text5);
        } else if (!Utilities.IsAllDigits( text5) && !text5.StartsWith( "last()") && !text5.StartsWith( "@") && !text5.Equals( "*")) {
         builder.Append( builder.CharAt( builder.GetLength() - 1) != '/' ? "/" : "").Append( text5);
        } else {
         builder.Append( "[").Append( text5).Append( "]");
        }
       } else if (flag) {
        index.Append( text4[i]);
       } else {
        builder.Append( text4[i]);
       }
      }
      c = text4[i];
     }
     if (builder.ToString().Equals( "/")) {
      builder.SetLength( 0);
      builder.Append( "/*");
     }
     // Stored under the raw path text, so later calls with the same text skip the rewrite.
     pathCache.Replace( text3, builder.ToString());
    }
   } finally {
    System.Threading.Monitor.Exit( lockObject);
   }
  }
  // Tree state from the previous call is discarded before the new parse fills it through the
  // callbacks below.
  rootNode = null;
  currentNode = null;
  parser = new DefaultHeaderCollection( this);
  parser.SetEnabled( false);
  parser.Find( "CacheContent=False");
  parser.Find( "FireEventsOnBrackets=True");
  parser.Reload( text2);
  if (rootNode == null) {
   return null;
  }
  // The selector is lowercased to match the lowercased member names that OnStartToken stores, then
  // split on slashes into segments.
  string[] array2 = Utilities.SplitString( pathCache.Get( text3).ToLower(), true, "/");
  string result = null;
  try {
   result = ExtractPath( rootNode, array2, 0);
  } catch (NamedException) {
   return null;
  }
  return result;
 }

 /// <summary>
 /// Resolves segment array[level] against node and recurses for the later segments, concatenating
 /// what the branches return. Null means nothing matched.
 /// </summary>
 private string ExtractPath( JsonNodeTree node, string[] array, int level) {
  if (array == null || array.Length == 0 || level > array.Length) {
   return null;
  }
  string text = null;
  string text2 = array[level];
  string text3 = "";
  // Splits 'name[index]' into the name and the trimmed, lowercased index text. After spaces are
  // removed, any last() form other than 'last()' or 'last()-n' is rejected.
  if (text2.IndexOf( '[') >= 0) {
   try {
    text3 = StringUtil.Substring( text2, text2.IndexOf( '[') + 1, text2.IndexOf( ']')).ToLower().Trim();
    if (text3.StartsWith( "last()")) {
     text3 = Utilities.ReplaceIfNotEmpty( text3, " ", "");
     if (text3.Length > 6 && text3[6] != '-') {
      throw new NamedException( "JSON_EXTRACT", "Invalid index value specified.");
     }
    }
    text2 = StringUtil.Substring( text2, 0, text2.IndexOf( '['));
   } catch (Exception) {
    throw new NamedException( "JSON_EXTRACT", "Invalid index value specified.");
   }
  }
  // At the root, a '*' segment on an array, or a bare '[n]' segment, indexes the root directly
  // instead of matching a child name.
  if (level == 0 && ((text2.Equals( "*") && node.GetNodeType() == JsonNode<JsonNodeTree>.TypeArray) || (text2.Length == 0 && text3.Length > 0))) {
   node = SelectIndex( node, text3);
   if (array.Length == 1) {
    return FormatNode( node);
   }
   string text4 = ExtractPath( node, array, level + 1);
   if (text4 != null) {
    if (text != null) {
     text += text4;
    } else {
     text = text4;
    }
   }
  } else {
   bool flag = false;
   // The scan stops at the first child whose name matches, or at the first child for '*', because
   // a match sets flag.
   for (int i = 0; !flag && i < node.GetChildNodes().GetCount(); i++) {
    // An array of objects is searched element by element at the same level, and the results are
    // joined with commas. If two object children hold leaves a with values 1 and 2, segment 'a'
    // gives '1,2'.
    if (node.GetNodeType() == JsonNode<JsonNodeTree>.TypeArray && node.GetChildNodes().GetItem( i).GetNodeType() == JsonNode<JsonNodeTree>.TypeObject) {
     if ((text != null) && (text.Length > 0)) {
      text += ",";
     }
     string text4 = ExtractPath( node.GetChildNodes().GetItem( i), array, level);
     if (text4 != null) {
      if (text != null) {
       text += text4;
      } else {
       text = text4;
      }
     }
    } else if (text2.Equals( node.GetChildNodes().GetItem( i).GetName()) || text2.Equals( "*")) {
     flag = true;
     node = node.GetChildNodes().GetItem( i);
     node = SelectIndex( node, text3);
     // On the last segment, the matched node is rendered instead of descended into.
     if (level == array.Length - 1) {
      return FormatNode( node);
     }
     string text4 = ExtractPath( node, array, level + 1);
     if (text4 != null) {
      if (text != null) {
       text += text4;
      } else {
       text = text4;
      }
     }
    }
   }
  }
  return text;
 }

 /// <summary>
 /// Turns index text into a child position. Empty or '*' keeps the node, digits are parsed
 /// strictly, 'last()' is the last position and 'last()-n' counts back n from it. With 5 children,
 /// 'last()-1' gives 4 - 1 = 3. Positions outside 0 to count-1 throw NamedException.
 /// </summary>
 private JsonNodeTree SelectIndex( JsonNodeTree node, string text) {
  if (Utilities.IsNullOrEmpty( text) || text.Equals( "*")) {
   return node;
  }
  int num = -1;
  if (text.StartsWith( "last()")) {
   num = node.GetChildNodes().GetCount() - 1;
   if (text.Length > 6) {
    try {
     // Text from position 7 skips 'last()-' and leaves only the number.
     num -= Utilities.ParseIntStrict( StringUtil.Substring( text, 7));
    } catch (Exception) {
     throw new NamedException( "JSON_EXTRACT", "Invalid index value specified.");
    }
   }
  } else {
   try {
    num = Utilities.ParseIntStrict( text);
   } catch (Exception) {
    throw new NamedException( "JSON_EXTRACT", "Invalid index value specified.");
   }
  }
  if (num < 0 || num >= node.GetChildNodes().GetCount()) {
   throw new NamedException( "JSON_EXTRACT", "Invalid index value specified.");
  }
  return node.GetChild( num);
 }

 /// <summary>
 /// Renders a node as text. Leaves give their value and objects give their serialized JSON. Arrays
 /// give a comma list of values when the first child is a leaf, and serialized JSON otherwise. An
 /// empty array gives an empty string, and any other node type gives null.
 /// </summary>
 private string FormatNode( JsonNodeTree node) {
  string text = null;
  if (node.GetNodeType() == JsonNode<JsonNodeTree>.TypeNull) {
   if (text == null) {
    text = "";
   }
   text += node.GetValue();
   return text;
  }
  if (node.GetNodeType() == JsonNode<JsonNodeTree>.TypeObject) {
   if (text == null) {
    text = "";
   }
   TextBuilder builder = new TextBuilder();
   node.Write( "", builder, false);
   text += builder.ToString();
   return text;
  }
  if (node.GetNodeType() == JsonNode<JsonNodeTree>.TypeArray) {
   if (text == null) {
    text = "";
   }
   if (node.GetChildNodes().GetCount() > 0) {
    if (node.GetChild( 0).GetNodeType() == JsonNode<JsonNodeTree>.TypeNull) {
     foreach (JsonNodeTree child in node.GetChildNodes()) {
      if (text.Length > 0) {
       text += ",";
      }
      text += child.GetValue();
     }
    } else {
     TextBuilder builder = new TextBuilder();
     node.Write( "", builder, false);
     text += builder.ToString();
    }
   }
   return text;
  }
  return null;
 }

 public void OnPrimitive( string text) {
  // A quoted primitive has its quotes stripped and is marked as a string; anything else has no
  // value type. The unescaped text waits in pendingName until OnToken stores it.
  if (text[0] == '"' && text[text.Length - 1] == '"') {
   valueType = JsonNode<JsonNodeTree>.ValueString;
   text = StringUtil.Substring( text, 1, text.Length - 1);
  } else {
   valueType = JsonNode<JsonNodeTree>.ValueNone;
  }
  pendingName = Utilities.UnescapeJson( text);
 }

 /// <summary>
 /// Completes nodes. An empty token adds a leaf child carrying the pending value, '}' climbs back
 /// to a containing array, and ']' changes nothing. Any other token stores the pending value on the
 /// current node and moves to its parent. NamedException is swallowed so one bad event does not
 /// abort the parse.
 /// </summary>
 public void OnToken( string text) {
  try {
   if (Utilities.IsNullOrEmpty( text)) {
    currentNode.AddChild( new JsonNodeTree( JsonNode<JsonNodeTree>.TypeNull, "", pendingName, valueType));
   } else if (text.Equals( "}")) {
    if (currentNode.GetParent() != null && currentNode.GetParent().GetNodeType() == JsonNode<JsonNodeTree>.TypeArray) {
     currentNode = currentNode.GetParent();
    }
   } else if (!text.Equals( "}") && !text.Equals( "]")) {
    currentNode.SetValueType( valueType);
    currentNode.SetValue( pendingName);
    currentNode = currentNode.GetParent();
   }
  } catch (NamedException) {
  }
 }

 /// <summary>
 /// Opens nodes. The first event creates the root object named json, and '[' turns the current node
 /// into an array. '{' adds a new object element under an array, or otherwise makes the current
 /// node an object. Any other text is a member name, added as a lowercased child that becomes
 /// current.
 /// </summary>
 public void OnStartToken( string text) {
  try {
   if (currentNode == null) {
    rootNode = new JsonNodeTree( JsonNode<JsonNodeTree>.TypeObject, "json", "");
    currentNode = rootNode;
   } else if (text.Equals( "[")) {
    currentNode.SetNodeType( JsonNode<JsonNodeTree>.TypeArray);
   } else if (text.Equals( "{")) {
    if (currentNode.GetNodeType() == JsonNode<JsonNodeTree>.TypeArray) {
     JsonNodeTree node = new JsonNodeTree( JsonNode<JsonNodeTree>.TypeObject);
     node.SetParent( currentNode);
     currentNode.AddChild( node);
     currentNode = node;
    } else {
     currentNode.SetNodeType( JsonNode<JsonNodeTree>.TypeObject);
    }
   } else {
    JsonNodeTree node = new JsonNodeTree( JsonNode<JsonNodeTree>.TypeNull, text.ToLower());
    node.SetParent( currentNode);
    currentNode.AddChild( node);
    currentNode = node;
   }
  } catch (NamedException) {
  }
 }

 /// <summary>
 /// This handler and the next two are empty; the tree is built from the start, primitive and token
 /// events alone.
 /// </summary>
 public void OnIndexedToken( int n, string text) {
 }

 public void SetOption( string text) {
 }

 public void OnEndToken( string text) {
 }

 /// <summary>
 /// Last primitive value seen by OnPrimitive, held until OnToken assigns it.
 /// </summary>
 internal string pendingName = null;

 /// <summary>
 /// Value type of that pending primitive; it is a string type when the primitive was quoted.
 /// </summary>
 internal int valueType = JsonNode<JsonNodeTree>.ValueNone;

 /// <summary>
 /// Node being filled; it moves down on start events and up on token events.
 /// </summary>
 internal JsonNodeTree currentNode = null;

 /// <summary>
 /// Maps raw path text to its normalized selector. It is static, so it is shared by every instance
 /// and written only inside the lock in Evaluate.
 /// </summary>
 private static TypedHashtable<string, string> pathCache = new TypedHashtable<string, string>();

}
}
