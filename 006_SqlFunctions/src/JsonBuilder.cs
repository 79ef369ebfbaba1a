#pragma warning disable 1591
namespace SqlFunctions
{
    using System;

	/// <summary>
	/// Writes a list of JSON elements.
	/// </summary>
	internal class JsonBuilder
	{
		private ObjectList elements;
		protected internal bool Compact = false;
		protected internal bool SortKeys = false;
		protected internal bool Pretty = true;

		/// <summary>
		/// Creates the list holding the elements.
		/// </summary>
		public JsonBuilder()
		{
			elements = new ObjectList();
		}

		/// <summary>
		/// Writes all elements; an empty array or object gives an empty string.
		/// </summary>
		public override string ToString()
		{
			TextBuilder sb = new TextBuilder();
			int i = 0;
			while(i < elements.GetCount())
			{
				((JsonElement)elements.PeekAt(i)).Write("", sb, Pretty);
				i++;
			}
			string jsonString;
			// A document that is only an empty array or object comes out as an empty string, not
			// "[]" or "{}".
			if(sb.ToString().Equals("[]") || sb.ToString().Equals("{}"))
			{
				jsonString = "";
			}
			else
			{
				jsonString = sb.ToString();
			}
			return jsonString;
		}
	}

	/// <summary>
	/// This class implements a JSON writer that supports indexes in arrays to hold duplicate keys.
	/// </summary>
	internal class XPathJsonBuilder
	{
		private const int TokenObject = 0;
		private const int TokenArray = 1;
		private const int TokenString = 2;
		private const int TokenNumber = 3;
		private const int TokenBoolean = 4;
		private const int TokenNull = 5;

		private ObjectList roots;
		private string text = "";
		private JsonNodeTree current;
		protected internal bool RowMode = false;
		protected internal bool PrettyPrint = true;
		protected internal bool AllowRawJson = false;
		protected internal bool ArrayMode = false;
		private TextBuilder buffer = new TextBuilder();
		protected internal TextBuilder ScratchBuffer = new TextBuilder(1024);
		protected internal TypedList<int> IndexList = new TypedList<int>();

		/// <summary>
		/// Creates the list of root nodes.
		/// </summary>
		public XPathJsonBuilder()
		{
			roots = new ObjectList();
		}

		/// <summary>
		/// Sets the formatting flag used when writing the JSON.
		/// </summary>
		public void SetPrettyPrint(bool b)
		{
			PrettyPrint = b;
		}

		/// <summary>
		/// Sets whether "/Row" segments of a path are read as array indexes.
		/// </summary>
		public void SetRowMode(bool b)
		{
			RowMode = b;
		}

		/// <summary>
		/// Add a new element.  The XPath formats node "/A/B/C"
		/// </summary>
		public void AddValue(string path, string value)
		{
			AddParsedValue(path, value, JsonNode<JsonNodeTree>.ValueNone);
		}

		/// <summary>
		/// Add a new element, with a type hint.  The XPath formats node "/A/B/C"
		/// </summary>
		public void AddParsedValue(string oPath, string val, int type)
		{
			try
			{
				HeaderCollection xParser;
				string[] parts;
				int i;
				string part;
				bool last;
				string nodeName;
				int[] keys;
				int addNodeType;
				string addValue;
				object dnode;
				bool alAdded;
				int ii, iii;
				JsonNodeTree alRNode;
				// Values starting with '[' or '{' are parsed and merged as JSON when AllowRawJson
				// is set and no type hint is given; in ArrayMode the target's old children are
				// cleared first so the new value replaces them.
				if(AllowRawJson && type == JsonNode<JsonNodeTree>.ValueNone && !Utilities.IsNullOrEmpty(val) && val.Trim().Length > 0 && (val.Trim()[0] == '[' || val.Trim()[0] == '{'))
				{
					if(ArrayMode)
					{
						ClearPath(oPath);
					}
					xParser = new HeaderCollection();
					xParser.Find("StringProcessingOptions=1");
					xParser.SetName(val);
					xParser.Flush();
					AddParsed(xParser, "$", oPath);
					return;
				}
				// In row mode "/Row[n]" becomes "[n]" and a bare "/Row" becomes "[0]", so rows map
				// onto array indexes.
				oPath = JsonFlattener.NormalizePath(oPath);
				if(RowMode)
				{
					oPath = Utilities.ReplaceIfNotEmpty(oPath, "/Row[", "[");
					oPath = Utilities.ReplaceIfNotEmpty(oPath, "/Row", "[0]");
				}
				parts = Utilities.SplitChar(oPath, false, '/', true);
				i = 0;
				while(i < parts.Length)
				{
					part = parts[i];
					if(part.Equals(""))
					{
						i++;
						continue;
					}
					if(part.IndexOf('/') >= 0)
					{
						// A slash left inside a segment is escaped so it stays part of the name
						// and is not read as a separator.
						part = part.Replace("/", "\\/");
					}
					last = i == parts.Length - 1;
					nodeName = StripPredicates(part);
					keys = new int[]{-1};
					// A '[' at position 0 is not read as an index; only "name[n]" segments are
					// treated as arrays.
					if(part.IndexOf('[') > 0)
					{
						keys = ParseIndexes(part);
					}
					addNodeType = JsonNode<JsonNodeTree>.TypeObject;
					if(keys[0] >= 0)
					{
						addNodeType = JsonNode<JsonNodeTree>.TypeArray;
					}
					else if(last)
					{
						addNodeType = JsonNode<JsonNodeTree>.TypeNull;
					}
					addValue = "";
					if(last)
					{
						if(!Utilities.IsNullOrEmpty(val) && val.Trim().Length > 0 && (val.Trim()[0] == '[' || val.Trim()[0] == '{'))
						{
							addValue = val.Trim();
						}
						else
						{
							addValue = val;
						}
					}
					// current is null at the start of each path, so the first segment is looked up
					// among the roots and a missing root is created.
					if(current == null)
					{
						foreach(var dnoded in roots)
						{
							dnode = dnoded;
							if(((JsonNodeTree)dnode).GetName().Equals(nodeName))
							{
								current = (JsonNodeTree)dnode;
								break;
							}
						}
						if(current == null)
						{
							current = new JsonNodeTree(addNodeType, nodeName, "");
							roots.Add((object)current);
						}
						if(keys[0] >= 0)
						{
							current.SetNodeType(JsonNode<JsonNodeTree>.TypeArray);
							AddIndexed(keys, last, addNodeType, addValue, type);
						}
						else if(last)
						{
							// A value never overwrites a node that already has children, so an
							// earlier nested structure takes priority; ArrayMode is the exception
							// below.
							if(current.GetChildNodes().GetCount() == 0)
							{
								current.SetNodeType(addNodeType);
								current.SetValue(addValue);
							}
						}
						else
						{
							current.SetNodeType(JsonNode<JsonNodeTree>.TypeObject);
						}
					}
					else
					{
						alAdded = false;
						ii = -1;
						iii = 0;
						while(!alAdded && iii < current.GetChildNodes().GetCount())
						{
							if(current.GetChild(iii).GetName().Equals(nodeName))
							{
								alAdded = true;
								ii = iii;
							}
							iii++;
						}
						if(!alAdded)
						{
							if(addNodeType == JsonNode<JsonNodeTree>.TypeArray)
							{
								alRNode = new JsonNodeTree(JsonNode<JsonNodeTree>.TypeArray, nodeName, "");
								current.AddChild(alRNode);
								current = alRNode;
								AddIndexed(keys, last, addNodeType, addValue, type);
							}
							else
							{
								alRNode = new JsonNodeTree(addNodeType, nodeName, last ? addValue : "", last ? type : JsonNode<JsonNodeTree>.ValueNone);
								current.AddChild(alRNode);
								current = alRNode;
							}
						}
						else
						{
							if(keys[0] >= 0)
							{
								current = current.GetChild(ii);
								AddIndexed(keys, last, addNodeType, addValue, type);
							}
							else
							{
								current = current.GetChild(ii);
								if(last)
								{
									if(current.GetChildNodes().GetCount() == 0)
									{
										current.SetNodeType(addNodeType);
										current.SetValue(addValue);
									}
									else if(ArrayMode)
									{
										current.ClearChildren();
										current.SetNodeType(addNodeType);
										current.SetValue(addValue);
									}
								}
							}
						}
					}
					i++;
				}
				// current is reset so the next path starts again from the roots.
				current = null;
			}
			catch (NamedException e)
			{
				// Parse errors come back as a failure that includes the full message.
				current = null;
				throw new LocalizedFailure("Error adding XPath: " + e.GetFullMessage());
			}
		}

		/// <summary>
		/// Nulls the "iterators" and clears the js object model.
		/// </summary>
		public void Reset()
		{
			int i = 0;
			while(i < roots.GetCount())
			{
				JsonNodeTree rt = (JsonNodeTree)roots.PeekAt(i);
				rt.ClearChildren();
				i++;
			}
			roots.Clear();
			current = null;
			text = null;
			buffer.h(0);
		}

		/// <summary>
		/// Clears the children of the node found at the given XPath, if any.
		/// </summary>
		private void ClearPath(string oPath)
		{
			oPath = JsonFlattener.NormalizePath(oPath);
			if(RowMode)
			{
				oPath = Utilities.ReplaceIfNotEmpty(oPath, "/Row[", "[");
				oPath = Utilities.ReplaceIfNotEmpty(oPath, "/Row", "[0]");
			}
			string[] parts = Utilities.SplitChar(oPath, false, '/', true);
			JsonNodeTree nRt = null;
			int i = 0;
			while(i < parts.Length)
			{
				string part = parts[i];
				if(part.Equals(""))
				{
					i++;
					continue;
				}
				if(part.IndexOf('/') >= 0)
				{
					part = part.Replace("/", "\\/");
				}
				bool last = i == parts.Length - 1;
				string nodeName = StripPredicates(part);
				int[] keys = new int[]{-1};
				if(part.IndexOf('[') > 0)
				{
					keys = ParseIndexes(part);
				}
				if(nRt == null)
				{
					foreach(var rt in roots)
					{
						if(((JsonNodeTree)rt).GetName().Equals(nodeName))
						{
							nRt = (JsonNodeTree)rt;
							break;
						}
					}
					if(nRt == null)
					{
						// A path that does not exist yet leaves the tree unchanged.
						return;
					}
				}
				else
				{
					bool alAdded = false;
					int ii = -1;
					int iii = 0;
					while(!alAdded && iii < nRt.GetChildNodes().GetCount())
					{
						if(nRt.GetChild(iii).GetName().Equals(nodeName))
						{
							alAdded = true;
							ii = iii;
						}
						iii++;
					}
					if(!alAdded)
					{
						return;
					}
					nRt = nRt.GetChild(ii);
					if(keys[0] >= 0)
					{
						for(int k = 0; k < keys.Length; k++)
						{
							// An index past the end of the array means nothing exists to clear.
							if(keys[k] < nRt.GetChildNodes().GetCount())
							{
								nRt = nRt.GetChild(keys[k]);
							}
							else
							{
								return;
							}
						}
					}
				}
				if(last)
				{
					nRt.ClearChildren();
				}
				i++;
			}
		}

		/// <summary>
		/// Adds every value of a parsed JSON document below the given path.
		/// </summary>
		private void AddParsed(HeaderCollection xParser, string inPath, string outPath)
		{
			string curPath = inPath;
			// Moving to the container at inPath; GetCount then gives its number of members.
			xParser.Remove(curPath);
			int xEnd = xParser.GetCount();
			int xItr = 0;
			while(!(xItr >= xEnd))
			{
				if(xParser.GetSize() == TokenArray)
				{
					// Array members are reached as ".[n]" and written to the output path as "[n]",
					// so "a" with item 2 becomes "a[2]".
					curPath = inPath + ".[" + xItr + "]";
					xParser.Remove(curPath);
					if(xParser.GetSize() == TokenArray || xParser.GetSize() == TokenObject)
					{
						AddParsed(xParser, curPath, outPath + "[" + xItr + "]");
					}
					else
					{
						AddParsedValue(outPath + "[" + xItr + "]", xParser.GetLast(), this.ToValueType(xParser.GetSize()));
					}
				}
				else if(xParser.GetSize() == TokenObject)
				{
					// Object members are also reached by position, then added under "/key".
					xParser.Remove(inPath + ".[" + xItr + "]");
					curPath = curPath + "." + xParser.GetKey();
					if(xParser.GetSize() == TokenArray || xParser.GetSize() == TokenObject)
					{
						AddParsed(xParser, curPath, outPath + "/" + xParser.GetKey());
					}
					else
					{
						AddParsedValue(outPath + "/" + xParser.GetKey(), xParser.GetLast(), this.ToValueType(xParser.GetSize()));
					}
				}
				// The parser is moved back to the container before the next member is read.
				curPath = inPath;
				xParser.Remove(curPath);
				xItr++;
			}
		}

		/// <summary>
		/// Maps a parser token type to a JSON value type.
		/// </summary>
		private int ToValueType(int tokenType)
		{
			int jsonType;
			switch(tokenType)
			{
			case TokenNumber:
				jsonType = JsonNode<JsonNodeTree>.ValueNumber;
				break;
			case TokenBoolean:
				jsonType = JsonNode<JsonNodeTree>.ValueBoolean;
				break;
			case TokenNull:
				jsonType = JsonNode<JsonNodeTree>.ValueNull;
				break;
			case TokenString:
				jsonType = JsonNode<JsonNodeTree>.ValueString;
				break;
			default:
				jsonType = JsonNode<JsonNodeTree>.ValueNone;
				break;
			}
			return jsonType;
		}

		/// <summary>
		/// Handles bucketing for indexed arrays.
		/// </summary>
		private void PadArray(JsonNodeTree rt, int buckets, int addNodeType)
		{
			// Fills the gaps with null-valued nodes up to the index; for example index 3 on an
			// empty array adds nodes 0 to 2, and the caller then adds node 3.
			int i = rt.GetChildNodes().GetCount();
			while(i < buckets)
			{
				JsonNodeTree nrt = new JsonNodeTree(addNodeType, "", (string)null, JsonNode<JsonNodeTree>.ValueNull);
				rt.AddChild(nrt);
				i++;
			}
		}

		/// <summary>
		/// Handles indexed arrays.
		/// </summary>
		private void AddIndexed(int[] keys, bool last, int addNodeType, string addValue, int addValueType)
		{
			JsonNodeTree cRT = null;
			// A node that was not an array becomes one, and its old content moves into element 0,
			// so a duplicate key keeps both values.
			if(!(current.GetNodeType() == JsonNode<JsonNodeTree>.TypeArray))
			{
				if(current.GetNodeType() == JsonNode<JsonNodeTree>.TypeNull)
				{
					cRT = new JsonNodeTree(JsonNode<JsonNodeTree>.TypeNull, "", current.GetValue(), current.GetValueType());
				}
				else
				{
					cRT = new JsonNodeTree(JsonNode<JsonNodeTree>.TypeObject, "", "", JsonNode<JsonNodeTree>.ValueNone, current.GetChildNodes());
				}
				current.SetNodeType(JsonNode<JsonNodeTree>.TypeArray);
				current.ClearChildren();
				current.AddChild(cRT);
				cRT = null;
			}
			int ii = 0;
			while(ii < keys.Length)
			{
				if(last)
				{
					// Padding nodes are null at the last index and objects when more of the path
					// follows.
					PadArray(current, keys[ii], ii == keys.Length - 1 ? JsonNode<JsonNodeTree>.TypeNull : addNodeType);
				}
				else
				{
					PadArray(current, keys[ii], ii == keys.Length - 1 ? JsonNode<JsonNodeTree>.TypeObject : addNodeType);
				}
				// An index equal to the current count appends a new node; lower indexes reuse the
				// node already there.
				if(keys[ii] == current.GetChildNodes().GetCount())
				{
					if(ii == keys.Length - 1)
					{
						if(last)
						{
							// A null value with no null type hint adds no node; with the hint, an
							// explicit JSON null is stored.
							if(!(addValue == null && addValueType != JsonNode<JsonNodeTree>.ValueNull))
							{
								cRT = new JsonNodeTree(JsonNode<JsonNodeTree>.TypeNull, "", addValue, addValueType);
							}
						}
						else
						{
							cRT = new JsonNodeTree(JsonNode<JsonNodeTree>.TypeObject, "", "");
						}
					}
					else
					{
						cRT = new JsonNodeTree(addNodeType, "", "");
					}
					if(!(cRT == null))
					{
						current.AddChild(cRT);
						current = cRT;
					}
				}
				else
				{
					current = current.GetChild(keys[ii]);
					if(ii == keys.Length - 1)
					{
						if(last)
						{
							if(current.GetChildNodes().GetCount() == 0)
							{
								current.SetNodeType(JsonNode<JsonNodeTree>.TypeNull);
								current.SetValue(addValue);
								current.SetValueType(addValueType);
							}
						}
						else
						{
							current.SetNodeType(JsonNode<JsonNodeTree>.TypeObject);
						}
					}
					else
					{
						current.SetNodeType(JsonNode<JsonNodeTree>.TypeArray);
					}
				}
				ii++;
			}
		}

		/// <summary>
		/// Converts a string to integer array by stripping the indexes from the tag name.
		/// </summary>
		private int[] ParseIndexes(string part)
		{
			int[] ks;
			if(part.IndexOf(']') > 0)
			{
				// "a[1][2]" splits at ']' into one key per bracket, giving {1, 2} for nested
				// arrays.
				string[] skeys = Utilities.SplitChar(part, true, ']');
				ks = new int[skeys.Length];
				int ii = 0;
				while(ii < skeys.Length)
				{
					try
					{
						int fi = skeys[ii].IndexOf('[');
						ks[ii] = Utilities.ParseIntStrict(skeys[ii].Substring(fi + 1));
					}
					catch (System.Exception)
					{
						// Only numeric indexes are allowed in brackets; any other predicate makes
						// the path invalid.
						throw new NamedException("JsonWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + part);
					}
					ii++;
				}
			}
			else
			{
				ks = new int[]{-1};
			}
			return ks;
		}

		/// <summary>
		/// Truncates the predicates '[..]' from the tag name.
		/// </summary>
		private string StripPredicates(string fpart)
		{
			int fi = fpart.IndexOf('[');
			string tName;
			if(fi >= 0)
			{
				tName = StringUtil.h(fpart, 0, fi);
			}
			else
			{
				tName = fpart;
			}
			return tName;
		}

		/// <summary>
		/// Creates the aggregate object document.  An empty array or object gives an empty string.
		/// </summary>
		public override string ToString()
		{
			// The buffer is reused, so it is emptied before each write.
			buffer.h(0);
			int i = 0;
			while(i < roots.GetCount())
			{
				JsonNodeTree rt = (JsonNodeTree)roots.PeekAt(i);
				rt.Write("", buffer, PrettyPrint);
				i++;
			}
			string jsonString;
			if(buffer.ToString().Equals("[]") || buffer.ToString().Equals("{}"))
			{
				jsonString = "";
			}
			else
			{
				jsonString = buffer.ToString();
			}
			return jsonString;
		}
	}

	/// <summary>
	/// Creates rows from XPaths.  It has memory - therefore it is a class not a bunch of static functions.
	/// When you give it a new XPath the class takes into account what you previously added.  Duplicate
	/// keys are grouped into the same cell.
	/// </summary>
	internal class JsonTableBuilder
	{

		protected internal static int OmitNulls = 0;

		protected internal static int IncludeNulls = 1;

		/// <summary>
		/// Column names mapped to their index.
		/// </summary>
		private ExtraInfoMap columns;

		/// <summary>
		/// Storage of the XPath in a tree structure.
		/// </summary>
		private PathTreeNode current;

		/// <summary>
		/// Finished rows.
		/// </summary>
		private TypedList<ObjectList> rows;

		/// <summary>
		/// Column index for each XPath.
		/// </summary>
		private TypedHashtable<string, int> columnIndexes;

		/// <summary>
		/// Column indexes for each node name.
		/// </summary>
		private TypedHashtable<string, TypedList<int>> nodeColumns;

		/// <summary>
		/// Column indexes of the current node.
		/// </summary>
		private TypedList<int> currentColumns;

		/// <summary>
		/// Changes how grouped values are stored.
		/// </summary>
		private int mode = OmitNulls;

		/// <summary>
		/// Separator in elements.
		/// </summary>
		private char separator = '.';

		/// <summary>
		/// Separator between grouped values.
		/// </summary>
		private string valueSeparator = ",";

		/// <summary>
		/// Column indexes holding a pending null value.
		/// </summary>
		internal TypedList<int> NullIndexes = new TypedList<int>();

		/// <summary>
		/// True while null column indexes are pending.
		/// </summary>
		internal bool PendingNull = false;

		/// <summary>
		/// Forces lower case for map tag keys.
		/// </summary>
		private bool lowerCaseKeys = true;

		/// <summary>
		/// Enables map generation from key -> XPath.
		/// </summary>
		private bool mapAliases = false;

		/// <summary>
		/// Column names mapped back to their XPath.
		/// </summary>
		private TypedHashtable<string, string> aliases;

		/// <summary>
		/// Sets up the internal data structures for indexing.
		/// </summary>
		public JsonTableBuilder()
		{
			columns = new ExtraInfoMap();
			current = new PathTreeNode();
			rows = new TypedList<ObjectList>();
			columnIndexes = new TypedHashtable<string, int>();
			nodeColumns = new TypedHashtable<string, TypedList<int>>();
			currentColumns = new TypedList<int>();
			this.aliases = new TypedHashtable<string, string>();
		}

		/// <summary>
		/// Name of the current node.
		/// </summary>
		public string GetCurrentName()
		{
			string s = current.GetName();
			return s;
		}

		/// <summary>
		/// Column names mapped to their index.
		/// </summary>
		public ExtraInfoMap GetElementMap()
		{
			ExtraInfoMap n = columns;
			return n;
		}

		/// <summary>
		/// Column names mapped back to their XPath.
		/// </summary>
		public TypedHashtable<string, string> GetAliases()
		{
			TypedHashtable<string, string> n = this.aliases;
			return n;
		}

		/// <summary>
		/// Has results?
		/// </summary>
		public bool HasRows()
		{
			bool b = rows.GetCount() > 0;
			return b;
		}

		/// <summary>
		/// Takes the first finished row.
		/// </summary>
		public ObjectList TakeRows()
		{
			ObjectList v = rows.PeekAt(0);
			rows.RemoveIndex(0);
			ObjectList y = v;
			return y;
		}

		/// <summary>
		/// True if you have context (new XPath) to add a child element or attribute to.
		/// </summary>
		public bool HasCurrent()
		{
			bool b = !(current.GetParent() == null);
			return b;
		}

		/// <summary>
		/// Call this method before you add the XPath 'X' to create a new context to add to.
		/// </summary>
		public void PushNode(string s)
		{
			// A repeated name reuses its column list; pushing the name already current adds no new
			// level.
			if(nodeColumns.ContainsKey(s))
			{
				currentColumns = nodeColumns.Get(s);
				if(current.GetName().Equals(s))
				{
					return;
				}
			}
			else
			{
				currentColumns = new TypedList<int>();
				nodeColumns.Replace(s, currentColumns);
			}
			PathTreeNode node = new PathTreeNode();
			node.SetName(s);
			// A new node starts from its parent's row, so values from the parent repeat on every
			// child row.
			node.SetRow(current.GetRow());
			node.SetParent(current);
			current.AddChild(node);
			current = node;
		}

		/// <summary>
		/// Resets XPath context to the low level object you were just working on.
		/// </summary>
		public void CloseCurrentNode()
		{
			CloseNode(current.GetName());
		}

		/// <summary>
		/// Resets the XPath context to the low level object you were just working on.
		/// </summary>
		public void CloseNode(string name)
		{
			if(!HasCurrent())
			{
				return;
			}
			ObjectList row = new ObjectList();
			row.AddItems(current.GetRow());
			// The closed node's own columns are cleared in the copy given to the parent, so
			// siblings do not inherit them.
			TypedList<int> dup = nodeColumns.Get(name);
			if(!(dup == null))
			{
				foreach(var iid in dup)
				{
					int ii = (int)iid;
					if(ii >= row.GetCount())
					{
						break;
					}
					row.Overwrite(null, ii);
				}
			}
			current = current.GetParent();
			current.SetRow(row);
			// Closing back to the top node completes the record and moves the rows out of the
			// tree.
			if(!HasCurrent())
			{
				CollectRows(current);
				currentColumns = new TypedList<int>();
			}
			else
			{
				currentColumns = nodeColumns.Get(current.GetName());
			}
		}

		/// <summary>
		/// Add a new XPath.
		/// </summary>
		public void AddColumn(string path, string value)
		{
			AddMapping(path, null, value);
		}

		/// <summary>
		/// Add a new XPath value where you already know the tag key.
		/// </summary>
		public void AddMapping(string path, string name, string val)
		{
			int xMap = -1;
			if(!columnIndexes.ContainsKey(path))
			{
				if(Utilities.IsNullOrEmpty(name))
				{
					name = BuildColumnName(path);
				}
				if(lowerCaseKeys)
				{
					name = name.ToLower();
				}
				// A column name already in use gets the current node's last segment as a prefix,
				// then separators are added until it is unique; for example "id" under "/a/b"
				// becomes "b.id".
				if(columns.ContainsKey(name))
				{
					name = ToPathKey(GetCurrentName().Substring(GetCurrentName().LastIndexOf('/') + 1), separator) + separator + name;
					if(lowerCaseKeys)
					{
						name = name.ToLower();
					}
					while(columns.ContainsKey(name))
					{
						name = name + separator;
					}
				}
				// Column indexes follow the order in which paths are first seen.
				xMap = columns.W();
				columnIndexes.Replace(path, xMap);
				columns.a(lowerCaseKeys?name.ToLower():name, (object)xMap);
				currentColumns.Add((object)xMap);
				if(mapAliases)
				{
					this.aliases.Replace(lowerCaseKeys?name.ToLower():name, path);
				}
			}
			else
			{
				xMap = columnIndexes.Get(path);
			}
			WriteToLeaves(current, xMap, val);
		}

		/// <summary>
		/// Writes the value and XPath to the correct location in the in memory object tree structure.
		/// Writes leaf node, or one level above.
		/// </summary>
		private void WriteToLeaves(PathTreeNode crr, int index, string val)
		{
			// A value goes to every leaf, so each row open under the current node gets it.
			int kids = crr.GetChildren().GetCount();
			if(kids > 0)
			{
				int i = 0;
				while(i < kids)
				{
					WriteToLeaves(crr.GetChildren().PeekAt(i), index, val);
					i++;
				}
			}
			else
			{
				SetCell(crr.GetRow(), index, val);
				// At top level, rows already finished also get the value.
				if(!HasCurrent())
				{
					int i = 0;
					while(i < rows.GetCount())
					{
						SetCell(rows.PeekAt(i), index, val);
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Writes the value into a cell of a row.  Does some processing on empty cells and null values, and
		/// groups a second value for the same cell.
		/// </summary>
		private void SetCell(ObjectList x, int index, string val)
		{
			if(index >= x.GetCount())
			{
				x.SetSize(index + 1);
			}
			object v = x.PeekAt(index);
			if(v == null)
			{
				// A cell that first got null is remembered; a later value for it becomes a group
				// with the null kept, not a plain overwrite.
				int xi = this.PendingNull?NullIndexes.IndexOf((object)index):-1;
				if(xi >= 0)
				{
					if(mode == IncludeNulls)
					{
						x.Overwrite("[null]" + valueSeparator + val, index);
					}
					else
					{
						ObjectList vDot = new ObjectList();
						vDot.Add((object)null);
						vDot.Add((object)val);
						x.Overwrite(vDot, index);
					}
					NullIndexes.TakeAt(xi);
					if(NullIndexes.GetCount() == 0)
					{
						this.PendingNull = false;
					}
				}
				else
				{
					x.Overwrite(val, index);
					if(val == null)
					{
						NullIndexes.Add((object)index);
						this.PendingNull = true;
					}
				}
			}
			else if(v is ObjectList)
			{
				((ObjectList)v).Add((object)val);
			}
			else
			{
				// A second value for a cell becomes a group: IncludeNulls joins text like
				// "x,[null]", other modes make a list of the values.
				if(mode == IncludeNulls)
				{
					if(val == null)
					{
						val = "[null]";
					}
					x.Overwrite((string)v + valueSeparator + val, index);
				}
				else
				{
					ObjectList vDot = new ObjectList();
					vDot.Add((object)(string)v);
					vDot.Add((object)val);
					x.Overwrite(vDot, index);
				}
			}
		}

		/// <summary>
		/// Walks the 'tree' stored in this class to pick out the leaf nodes as finished rows.
		/// </summary>
		private void CollectRows(PathTreeNode fNode)
		{
			CollectRows(fNode, rows, null);
		}

		/// <summary>
		/// Pull with a normal pull rather than the recursive pull so duplicate groupings can be found.  For example
		/// duplicates keys in JSON data sources should all be wrapped by their parent.
		/// </summary>
		private void CollectRows(PathTreeNode s, TypedList<ObjectList> param, TypedList<ObjectList> origQ)
		{
			int kids = s.GetChildren().GetCount();
			TypedList<ObjectList> q;
			if(kids > 0)
			{
				// A marked node has children with different names; each run of names is
				// cross-joined with the rows from the run before it.
				if(s.IsMarked())
				{
					q = new TypedList<ObjectList>();
					string jk = s.GetChildren().PeekAt(0).GetName();
					int i = 0;
					while(i < kids)
					{
						PathTreeNode n = s.GetChildren().PeekAt(i);
						if(!jk.Equals(n.GetName()))
						{
							origQ = q;
							q = new TypedList<ObjectList>();
							jk = n.GetName();
						}
						CollectRows(n, q, origQ);
						i++;
					}
					int qc = q.GetCount();
					i = 0;
					while(i < qc)
					{
						param.Add((object)q.PeekAt(i));
						i++;
					}
					q.Clear();
				}
				else
				{
					int i = 0;
					while(i < kids)
					{
						CollectRows(s.GetChildren().PeekAt(i), param, origQ);
						i++;
					}
				}
			}
			else
			{
				if(origQ != null)
				{
					int qSize = origQ.GetCount();
					int i = 0;
					while(i < qSize)
					{
						// Each earlier row is copied and gets this leaf's columns, making one row
						// per pairing.
						param.Add((object)this.MergeRows(origQ.PeekAt(i), s.GetRow(), s.GetName()));
						i++;
					}
				}
				else
				{
					param.Add((object)s.GetRow());
				}
			}
			// Nodes are detached once collected so the tree does not grow between records.
			s.Detach();
		}

		/// <summary>
		/// Copies the columns of a node from one row over a copy of another row.
		/// </summary>
		private ObjectList MergeRows(ObjectList x, ObjectList y, string s)
		{
			ObjectList merged = new ObjectList();
			merged.AddItems(x);
			TypedList<int> dup = nodeColumns.Get(s);
			foreach(var kd in dup)
			{
				int k = (int)kd;
				if (k >= merged.GetCount())
					merged.SetSize(k + 1);
				merged.Overwrite(y.PeekAt(k), k);
			}
			ObjectList c = merged;
			return c;
		}

		/// <summary>
		/// Clears all state.
		/// </summary>
		public void Reset()
		{
			columns = new ExtraInfoMap();
			rows.Clear();
			columnIndexes.Clear();
			nodeColumns.Clear();
			currentColumns.Clear();
			NullIndexes = new TypedList<int>();
			PendingNull = false;
			current.Detach();
			current = new PathTreeNode();
		}

		/// <summary>
		/// Builds a column name from the XPath relative to the current node.
		/// </summary>
		private string BuildColumnName(string path)
		{
			string P = "/";
			if(HasCurrent())
			{
				int kids = current.GetName().LastIndexOf('/');
				int FI = path.LastIndexOf('/');
				if(FI > kids && FI != path.Length - 1)
				{
					// The column name is the path below the current node, with the first remaining
					// segment dropped.
					P = StringUtil.u(path, kids + 1);
					P = StringUtil.u(P, P.IndexOf('/') + 1);
				}
			}
			string key = ToPathKey(P, separator);
			return key;
		}

		/// <summary>
		/// Converts an XPath into a key using the given separator.
		/// </summary>
		public static string ToPathKey(string path, char sep)
		{
			char[] chars = new char[path.Length];
			int i = 0;
			int ii = 0;
			while(ii < path.Length)
			{
				char c = path[ii];
				if(c == '/' || c == '\\')
				{
					// A backslash before a slash makes a literal slash instead of a separator.
					if(i != 0 && chars[i - 1] == '\\')
					{
						i--;
						chars[i] = c;
						i++;
					}
					else
					{
						chars[i] = c == '\\' ? '\\' : sep;
						i++;
					}
				}
				else if(c == '[')
				{
					// Index brackets become separators and ']' is dropped, so "a/b[2]" gives
					// "a.b.2" with '.'.
					chars[i] = sep;
					i++;
				}
				else if(c != ']')
				{
					chars[i] = c;
					i++;
				}
				ii++;
			}
			string rs = new string(chars, 0, i);
			return rs;
		}
	}

	/// <summary>
	/// Memory structure for holding XPaths.
	/// </summary>
	internal sealed class PathTreeNode
	{
		private string name = "";
		private ObjectList row = new ObjectList();
		private PathTreeNode parent = null;
		private TypedList<PathTreeNode> children = new TypedList<PathTreeNode>();
		private bool marked = false;

		/// <summary>
		/// Tag key.
		/// </summary>
		public string GetName()
		{
			string key = name;
			return key;
		}

		/// <summary>
		/// Tag key.
		/// </summary>
		public void SetName(string key)
		{
			name = key;
		}

		/// <summary>
		/// Parent node.
		/// </summary>
		public PathTreeNode GetParent()
		{
			PathTreeNode p = parent;
			return p;
		}

		/// <summary>
		/// Parent node.
		/// </summary>
		public void SetParent(PathTreeNode f)
		{
			parent = f;
		}

		/// <summary>
		/// Child nodes.
		/// </summary>
		public TypedList<PathTreeNode> GetChildren()
		{
			TypedList<PathTreeNode> kids = children;
			return kids;
		}

		/// <summary>
		/// Adds a child node.  A child with a name other than the last child's marks this node.
		/// </summary>
		public void AddChild(PathTreeNode k)
		{
			// The root is never marked, and a marked node stays marked; only a change of name from
			// the last child sets the mark.
			if(!(parent == null || marked))
			{
				int TE = this.GetChildren().GetCount();
				if(TE > 0 && !this.GetChildren().PeekAt(TE - 1).GetName().Equals(k.GetName()))
				{
					SetMarked(true);
				}
			}
			children.Add((object)k);
		}

		/// <summary>
		/// Data value leaf node.
		/// </summary>
		public ObjectList GetRow()
		{
			ObjectList f = row;
			return f;
		}

		/// <summary>
		/// Data value leaf node.
		/// </summary>
		public void SetRow(ObjectList w)
		{
			row = w;
		}

		/// <summary>
		/// Marks the node as holding differently named children.
		/// </summary>
		public void SetMarked(bool val)
		{
			marked = val;
		}

		/// <summary>
		/// True if the node holds differently named children.
		/// </summary>
		public bool IsMarked()
		{
			bool val = marked;
			return val;
		}

		/// <summary>
		/// Nulls the XPath tree data structure.
		/// </summary>
		public void Detach()
		{
			parent = null;
			children.Clear();
		}
	}
}

#pragma warning restore 1591
