/*
 * Evaluates a path against JSON text. Each distinct path argument is rewritten once into a
 * slash-separated form and cached in a static table. A JsonDocumentWriter parses the JSON and
 * calls back into this object as its event sink, and those callbacks build a JsonItem tree under
 * root. NodeValue then walks the tree one path part at a time, GetMatchingNode applies bracketed
 * indexes, and GetNodeValue renders the match as text. The tree-building fields belong to the
 * instance and are reset by each Evaluate call, while the path table is shared by all instances.
 */
using MelmeTro;
using System;
using System.Data.Common;
using System.Web;
using System.Xml.XPath;
using System.Xml.Xsl;
using Asn1Codec;

// \internal
namespace EvdeFen.Functions
{
	/// \internal
	public class JSON_EXTRACT : DbFunction, IParserEventSink
	{
		/// <summary>
		/// Used as the lock object that guards inserts into the shared path table.
		/// </summary>
		const string EMPTY = "";

		/// <summary>
		/// Maps each path argument, exactly as given, to its rewritten slash form.
		/// </summary>
		static TypedHashtable<string, string> sharedCompiledPaths = new TypedHashtable<string, string>();
		/// <summary>
		/// Created by the first start event; remains null if the parser raised no start event.
		/// </summary>
		private JsonItem root;
		/// <summary>
		/// Holds the last character data and its kind until the next end event stores them in a
		/// node.
		/// </summary>
		private string scalar;
		private int currentValueKind;
		private JsonItem currentNode;
		private JsonDocumentWriter Registry;
		private string ErrorText;
		
		/// \internal
		public JSON_EXTRACT() : base("JSON_EXTRACT", 16, 2, 2)
		{
			scalar = null;
			currentValueKind = JsonItem.ValueNone;
			currentNode = null;
		}

		/// \internal
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);
			
			string[] parms = new string[parameters.Length];
			for (int i = 0; i < parameters.Length; ++i)
			{
				object o = parameters[i];
				parms[i] = Converter.GetValueAsString(o, null);
			}

			if (parms.Length < 2)
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must set at least two parameters."));

			string json = parms[0];
			ErrorText = parms[1];

			// json is declared as a string, so this test is true only when json is null, and the
			// null is returned as it is.
			if (json is string == false)  
				return json;

			// The key is checked again inside the lock, so concurrent callers do not both rewrite
			// the same path and each insert happens under the lock.
			if (!sharedCompiledPaths.ContainsKey(ErrorText))
			{
				lock (EMPTY)
				{
					if (!sharedCompiledPaths.ContainsKey(ErrorText))
					{
						string path = ErrorText;
						// Strips the leading "$" or "/json". A leading "x." keeps its dot.
						// Example: "$.a.b" becomes ".a.b".
						if (path.StartsWith("$"))
							path = path.Substring(1);
						else if (path.StartsWith("x."))
							path = path.Substring(1);
						else if (path.StartsWith("/json"))
							path = path.Substring(5);

						if (path.StartsWith("/"))
							path = path.Substring(1);

						// tagPath starts as "/". idx is true while inside brackets, and idxval
						// collects the bracket text.
						TextBuilder tagPath = new TextBuilder("/");
						bool idx = false;
						TextBuilder idxval = new TextBuilder();

						// Remembers the previous character, so a closing bracket can tell whether
						// it followed a quote.
						char lastchar = '/';
						
						for (int i = 0; i < path.Length; ++i)
						{
							// A dot inside brackets is kept. Outside brackets it becomes a
							// separator unless one already ends tagPath. Trace for ".a.b": "/" →
							// "/a" → "/a/" → "/a/b".
							if (path[i] == '.') 
							{
								if (idx)
								{
									idxval.Append(".");
								}
								else
								{
									if (tagPath[tagPath.Length-1] != '/')
										tagPath.Append("/");
								}
							}
							else if (path[i] == '[')
							{
								idx = true;
								idxval.SetLength(0);
							}
							else if (idx && (path[i] == '\''))
							{
							}
							else if (path[i] == ']')
							{
								idx = false;

								string val = idxval.ToString();
								// Quoted content becomes a path segment, so "['b c']" yields "/b
								// c". Content passing StringUtil.Fc, "last()" forms, "@" forms and
								// "*" stay as a bracketed index, so "a[last()]" yields
								// "/a[last()]".
								if (lastchar == '\'')
									tagPath.Append((tagPath[tagPath.Length-1] != '/' ? "/" : "") + val);
								else if (StringUtil.Fc(val) || val.StartsWith("last()") || val.StartsWith("@") || val == "*")
									tagPath.Append("[" + idxval + "]");
								else
									tagPath.Append((tagPath[tagPath.Length-1] != '/' ? "/" : "") + val);
							}
							else
							{
								if (idx)
									idxval.Append(path[i]);
								else
									tagPath.Append(path[i]);
							}

							lastchar = path[i];
						}

						if (tagPath.ToString() == "/")
						{
							tagPath.SetLength(0);
							tagPath.Append("/*");
						}

						sharedCompiledPaths.Put(ErrorText, tagPath.ToString());
					}
				}
			}

			// FireStartElement creates the root when currentNode is null, so this reset makes the
			// first event of the new parse build a fresh tree.
			root = null;
			currentNode = null;

			Registry = new JsonDocumentWriter((IParserEventSink)this);
			Registry.SetAutoClose(false);
			Registry.LookupNamespace("CacheContent=False");
			Registry.LookupNamespace("FireEventsOnBrackets=True");

			Registry.WriteDocument(json);
			
			if (root == null)
				return null;

			// The cached path is lower-cased before StringUtil.x turns it into the parts walked by
			// NodeValue.
			var parts = StringUtil.x(sharedCompiledPaths.Get2(ErrorText).ToLower(), true, '/', true);

			object returnValue = null;
			try
			{
				returnValue = NodeValue(root, parts, 0);
			}
			catch (MIRORELException rsbe)
			{
				return null;
			}

			return returnValue;
		}

		/// <summary>
		/// Walks the tree recursively for parts[index]. An array of objects is searched element by
		/// element, and the results are joined with commas. Otherwise the search descends into the
		/// first child whose name matches the part, or the first child for "*".
		/// </summary>
		private string NodeValue(JsonItem node, string[] parts, int index)
		{
			if (parts == null || parts.Length == 0 || index > parts.Length)
				return null;

			string value = null;
			string part = parts[index];

			string val = "";
			// The text between the first '[' and the first ']' becomes val after the helper calls,
			// and part keeps only the name before the bracket.
			if (part.IndexOf('[') >= 0)
			{
				try
				{
					val = MelmeTro.help.odata.IfHelpPage.NormalizeValue(MelmeTro.includes.infoModal_rst.GetPathPart(part.Substring(part.IndexOf('[') + 1, part.IndexOf(']') - (part.IndexOf('[') + 1)), 645, 690), 418, '\u01C0');
					// Spaces are removed, so "last() - 1" becomes "last()-1". Anything after
					// "last()" has to start with '-', so "last()+1" is rejected.
					if (val.StartsWith("last()"))
					{
						val = val.Replace(" ", "");
						if (val.Length > 6 && val[6] != '-')
							throw new MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
					}
					part = part.Substring(0, part.IndexOf('['));
				}
				catch (Exception ex)
				{
					throw new MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
				}
			}

			// At the top level, "*" on an array, or an index with an empty name, applies the index
			// to the current node itself instead of to a named child.
			if (index == 0 && ((part == "*" && node.GetNodeType() == JsonItem.NodeArray) || (part.Length == 0 && val.Length > 0)))
			{
				node = GetMatchingNode(node, val);

				if (parts.Length == 1)
				{
					value = GetNodeValue(node);
				}
				else
				{
					string newValue = NodeValue(node, parts, index + 1);
					if (newValue != null)
					{
						if (value != null)
							value += newValue;
						else
							value = newValue;
					}
				}
			}
			else
			{
				bool isList = false;
				// The loop stops once a named child matches; elements of an array of objects do
				// not stop it.
				for (int i = 0; !isList && i < node.GetChildren().GetCount(); i++)
				{
					if (node.GetNodeType() == JsonItem.NodeArray && node.GetChildren().GetAt(i).GetNodeType() == JsonItem.NodeObject)
					{
						if (value != null && value.Length > 0)
							value = value + ",";
						string nextValue = NodeValue(node.GetChildren().GetAt(i), parts, index);
						if (nextValue != null)
						{
							if (value != null)
                                value += nextValue;
							else
								value = nextValue;
						}
					}
					else if (part == node.GetChildren().GetAt(i).GetNodeName() || part == "*")
					{
						isList = true;
						node = node.GetChildren().GetAt(i);
						node = GetMatchingNode(node, val);
						// The last part renders the matched node; earlier parts recurse one level
						// deeper.
						if (index == parts.Length - 1)
						{
							value = GetNodeValue(node);
						}
						else
						{
							string newValue = NodeValue(node, parts, index + 1);
							if (newValue != null)
							{
								if (value != null)
                                    value += newValue;
								else
									value = newValue;
							}
						}
					}
				}
			}

			return value;
		}

		/// <summary>
		/// Picks one child by index, or returns the node itself when StringUtil.aR accepts indexStr
		/// or indexStr is "*".
		/// </summary>
		private JsonItem GetMatchingNode(JsonItem node, string indexStr)
		{
			const String INDEX_LAST = "last()";
			JsonItem value = node;

			if (!StringUtil.aR(indexStr) && indexStr != "*")
			{
				int index = -1;
				if (indexStr.StartsWith(INDEX_LAST))
				{
					// With five children, "last()" gives 4, and "last()-k" subtracts what
					// StringUtil.Re returns for the text after the seven characters of "last()-".
					index = node.GetChildren().GetCount() - 1;
					if (indexStr.Length > 6)
					{
						try
						{
							index = index - StringUtil.Re(indexStr.Substring(7));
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
						index = StringUtil.Re(indexStr);
					}
					catch (Exception e)
					{
						throw new MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
					}
				}

				// Indexes past the end and negative ones are rejected here.
				if (index < 0 || index >= node.GetChildren().GetCount())
				{
					throw new MIRORELException("JSON_EXTRACT", "Invalid index value specified.");
				}

				value = node.GetChild(index);

			}
			return value;
		}

		/// <summary>
		/// Renders a node as text. A scalar gives its raw value text. An object or an array of
		/// non-scalars is written out through WriteTo. An array whose first child is a scalar gives
		/// its children's raw texts joined by commas, without brackets. An empty array gives "",
		/// and any other node type gives null.
		/// </summary>
		private string GetNodeValue(JsonItem node)
		{
			string nodeValue = null;
			if (node.GetNodeType() == JsonItem.NodeNone)
			{
				if (nodeValue == null)
					nodeValue = "";
				nodeValue = nodeValue + node.GetRawValueText();
			}
			else if (node.GetNodeType() == JsonItem.NodeObject)
			{
				if (nodeValue == null)
					nodeValue = "";
				TextBuilder nlelem = new TextBuilder();
				node.WriteTo("", nlelem, false);
				nodeValue = nodeValue + nlelem.ToString();
			}
			else if (node.GetNodeType() == JsonItem.NodeArray)
			{
				if (nodeValue == null)
					nodeValue = "";
				if (node.GetChildren().GetCount() > 0)
				{
					if (node.GetChild(0).GetNodeType() == JsonItem.NodeNone)
					{
						foreach (JsonItem jn in node.GetChildren())
						{
							if (nodeValue.Length > 0)
								nodeValue = nodeValue + ",";
							nodeValue = nodeValue + jn.GetRawValueText();
						}
					}
					else
					{
						TextBuilder nlelem = new TextBuilder();
						node.WriteTo("", nlelem, false);
						nodeValue = nodeValue + nlelem.ToString();
					}
				}
			}
			return nodeValue;
		}

		public void FireCharacters(byte[] value)
		{
            FireCharacters(StringUtil.cH(value));
		}

		/// <summary>
		/// Quoted data is recorded as text with its quotes removed; unquoted data is recorded with
		/// no value kind.
		/// </summary>
		public void FireCharacters(string value)
		{
			if (value[0] == '\u0022' && value[value.Length - 1] == '\u0022')
			{
				currentValueKind = JsonItem.ValueText;
				value = value.Substring(1, value.Length - 2);
			}
			else
			{
				currentValueKind = JsonItem.ValueNone;
			}
			scalar = StringUtil.aQ(value);
		}

		/// <summary>
		/// Handles end events. When StringUtil.aR accepts the element name, the pending scalar is
		/// added as an unnamed child. "}" returns from an object that sits inside an array to that
		/// array. A named end stores the scalar in the current node and moves up to its parent. "]"
		/// changes nothing. Exceptions of type MIRORELException are swallowed.
		/// </summary>
		public void FireEndElement(string element)
		{
			try
			{
				if (StringUtil.aR(element))
				{
					currentNode.AddChild(new JsonItem(JsonItem.NodeNone, "", scalar, currentValueKind));
				}
				else if (element.Equals("}"))
				{
					if (currentNode.GetAttachedNode() != null && currentNode.GetAttachedNode().GetNodeType() == JsonItem.NodeArray)
						currentNode = currentNode.GetAttachedNode();
				}
				else if (!element.Equals("}") && !element.Equals("]"))
				{
					currentNode.SetValueKind(currentValueKind);
					currentNode.SetRawValue(scalar);
					currentNode = currentNode.GetAttachedNode();
				}
			}
            catch (MIRORELException jdex)
			{
			}
		}

		/// <summary>
		/// The first event only creates the "json" root. After that, "[" marks the current node as
		/// an array. "{" adds a new object child inside an array, or otherwise marks the current
		/// node as an object. Any other name adds a child and makes it current.
		/// </summary>
		public void FireStartElement(string element)
		{
			JsonItem el;
			try
			{
				if (currentNode == null)
				{
					root = new JsonItem(JsonItem.NodeObject, "json", "");
					currentNode = root;
					return;
				}
				if (element.Equals("["))
				{
					currentNode.SetNodeType(JsonItem.NodeArray);
				}
				else if (element.Equals("{"))
				{
					if (currentNode.GetNodeType() == JsonItem.NodeArray)
					{
						el = new JsonItem(JsonItem.NodeObject);
						el.SetAttachedNode(currentNode);
						currentNode.AddChild(el);
						currentNode = el;
					}
					else
						currentNode.SetNodeType(JsonItem.NodeObject);
				}
				else
				{
					el = new JsonItem(JsonItem.NodeNone, MelmeTro.includes.infoModal_rst.GetPathPart(element, 426, 413));
					el.SetAttachedNode(currentNode);
					currentNode.AddChild(el);
					currentNode = el;
				}
			}
            catch (MIRORELException jdex)
			{
			}
		}

		/// <summary>
		/// The remaining sink callbacks do nothing; only start, end and character events build the
		/// tree.
		/// </summary>
		public void FireError(int errorCode, string description)
		{
		}

		public void FireIgnorableWhitespace(string s)
		{
		}

		public void FireJSON(string s)
		{
		}

		public void FireConnected(int statusCode, string description)
		{
		}

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
		}

		public void FireDisconnected(int statusCode, string description)
		{
		}

		public void FireHeader(string field, string value)
		{
		}

		public void FireRedirect(string location, bool[] accept)
		{
		}

		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
		}

		public void FireStatus(string httpVersion, int statusCode, string description)
		{
		}

		public void FireSSLStatus(string s)
		{
		}

		public void FireSSLServerAuthentication(byte[] c, string s1, string s2, string s3, bool[] a)
		{
		}
	}
}
