/*
 * Turns XPath-like paths over a navigable XML document into rows of name/value maps (RSSMap)
 * gathered in RSSMapList, and also pulls error codes and messages out of JSON or XML response
 * bodies. Nearly every method moves one shared cursor with setXPath and then reads the name,
 * value, attributes or children at that spot. Call order therefore matters: each reader sees
 * whatever the last setXPath chose, and helpers such as SeparatePath and getChildPaths move the
 * cursor themselves. SeparatePath expands a slash path into concrete indexed paths like
 * /r/item[2], which the search, describe and attribute-row methods then walk. Column names go
 * through getColumnName, which applies driver inputs named "map:*".
 */
using System;
using System.Text;
namespace MelmeTro 
{
	class XPathSchema {
		
		/// <summary>
		/// Source of inputs and outputs. It may be null when built from text, and most uses are
		/// guarded by a null check.
		/// </summary>
		protected internal IRSSDriver rssDriver;
		/// <summary>
		/// Held as object, so every accessor casts it to NavigableDoc. Its current XPath is the
		/// cursor that all methods share.
		/// </summary>
		protected internal object xPathDoc;
		private String[] _outputAttrs;
		/// <summary>
		/// Only takes effect through isDefaultOutputAll, which also requires _outputAttrs to be
		/// null or empty.
		/// </summary>
		private bool _isDefaultOutputAll;
		/// <summary>
		/// Its Uri is a base string: a prefix is appended to it to make a namespace URI for child
		/// prefixes that have no declared namespace.
		/// </summary>
		private NamespaceInfo namespaceInfo;

		public static String PathSeparator = "/";

		/// <summary>
		/// Fetches the resource bytes through the driver, decodes them as UTF-8, parses the text,
		/// and turns on DefaultOutputAll so rows carry every attribute.
		/// </summary>
		public static XPathSchema fromFile(IRSSDriver rssDriver, String resUri) {
			XPathSchema schema;
			String xmlDocString = (new UTF8Encoding()).GetString(Utils.getItem(rssDriver, resUri) as byte[]);

			schema =  new XPathSchema(rssDriver, xmlDocString);
			schema.config("DefaultOutputAll=true");
			return schema;
		}

		/// <summary>
		/// Picks a parser from the lower-cased content type: "json" anywhere in it wins over "xml".
		/// Mappings are tested first, in list order, and the first hit is kept. Every code path
		/// found adds "[code] " and overwrites the code. Message paths add each distinct value
		/// followed by ". ". Example: code "E42" and message "Bad input" give "[E42] Bad input. ".
		/// Any parse error is swallowed, so the text built so far is kept. With no text,
		/// defaultMessage is used. A matched mapping makes the method throw instead of returning.
		/// </summary>
		public static string parseErrorMessage(string body, string contentType, string defaultCode, string defaultMessage, TypedList<string> messagePaths, TypedList<string> codePaths, TypedList<MappedException> mappings)
		{
			string code = defaultCode;
			StringBuilder messages = new StringBuilder();
			MappedException matched = null;
			TypedList<string> added = new TypedList<string>();
			try
			{
				// An empty body or a null content type skips parsing entirely, and the default
				// message and code are used.
				if (!(Utils.IsEmpty(body) || contentType == null))
				{
					contentType = contentType.ToLower();
					if (contentType.IndexOf("json") > -1)
					{
						JsonDoc doc = new JsonDoc();
						doc.load(body);
						if (mappings != null)
						{
							// The loop breaks on the first match, so earlier mappings take
							// priority over later ones.
							for (int i = 0; i < mappings.size(); i++)
							{
								MappedException mapping = mappings.get(i);
								if (doc.hasXPath(mapping.getPath()))
								{
									doc.setXPath(mapping.getPath());
									string value = Utils.Clean(doc.getValue(), true);
									// An operator of "CONTAINS", compared via SameText, means a
									// substring test; any other operator requires exact equality
									// with the cleaned value.
									if (Utils.SameText(mapping.getOperator(), "CONTAINS"))
									{
										if (value.Contains(mapping.getValue()))
										{
											matched = mapping;
											break;
										}
									}
									else if (value == mapping.getValue())
									{
										matched = mapping;
										break;
									}
								}
							}
						}
						if (codePaths != null)
						{
							// Every code path with a value is appended, but code keeps only the
							// last one found.
							foreach (string path in codePaths)
							{
								if (doc.hasXPath(path))
								{
									doc.setXPath(path);
									string value = Utils.Clean(doc.getValue(), true);
									if (!Utils.IsEmpty(value))
									{
										messages.Append("[" + value + "] ");
										code = value;
									}
								}
							}
						}
						if (messagePaths != null)
						{
							foreach (string path in messagePaths)
							{
								if (doc.hasXPath(path))
								{
									doc.setXPath(path);
									string value = Utils.Clean(doc.getValue(), true);
									// The added list keeps the same message text from appearing
									// twice when several paths resolve to it.
									if (!(Utils.IsEmpty(value) || added.Contains(value)))
									{
										// Values that already end in "." get only a space, so
										// "Failed." becomes "Failed. " and not "Failed.. ".
										messages.Append(value + (value.EndsWith(".") ? " " : ". "));
										added.Add(value);
									}
								}
							}
						}
					}
					else if (contentType.IndexOf("xml") > -1)
					{
						NavigableDoc doc = new NavigableDoc();
						doc.SetXPathDocument(body);
						// In the XML branch, mappings and code paths are evaluated only when
						// codePaths is non-null. The JSON branch checks mappings on their own.
						if (codePaths != null)
						{
							if (mappings != null)
							{
								for (int i = 0; i < mappings.size(); i++)
								{
									MappedException mapping = mappings.get(i);
									if (doc.hasXPath(mapping.getPath()))
									{
										doc.setXPath(mapping.getPath());
										string value = Utils.Clean(doc.getValue(), true);
										if (Utils.SameText(mapping.getOperator(), "CONTAINS"))
										{
											if (value.Contains(mapping.getValue()))
											{
												matched = mapping;
												break;
											}
										}
										else if (value == mapping.getValue())
										{
											matched = mapping;
											break;
										}
									}
								}
							}
							if (codePaths != null)
							{
								foreach (string path in codePaths)
								{
									string elementPath = path;
									string attribute = null;
									// Splits "err/detail@code" into element path "err/detail" and
									// attribute "code". A trailing '@' with nothing after it
									// leaves the path whole.
									if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1)
									{
										elementPath = path.Substring(0, path.IndexOf('@'));
										attribute = path.Substring(path.IndexOf('@') + 1);
									}
									if (doc.hasXPath(elementPath))
									{
										doc.setXPath(elementPath);
										string value = "";
										if (attribute != null)
											value = Utils.ToText(doc.getAttribute(attribute));
										else
											value = Utils.ToText(doc.getValue());
										if (!Utils.IsEmpty(value))
										{
											messages.Append("[" + value + "] ");
											code = value;
										}
									}
								}
							}
						}
						if (messagePaths != null)
						{
							foreach (string path in messagePaths)
							{
								// A path with '@' is tried even when the full path is not found,
								// because only its element part must exist.
								if (doc.hasXPath(path) || path.IndexOf('@') > -1)
								{
									string elementPath = path;
									string attribute = null;
									if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1)
									{
										elementPath = path.Substring(0, path.IndexOf('@'));
										attribute = path.Substring(path.IndexOf('@') + 1);
									}
									if (doc.hasXPath(elementPath))
									{
										doc.setXPath(elementPath);
										string value = "";
										if (attribute != null)
											value = Utils.ToText(doc.getAttribute(attribute));
										else
											value = Utils.ToText(doc.getValue());
										if (!(Utils.IsEmpty(value) || added.Contains(value)))
										{
											messages.Append(value + (value.EndsWith(".") ? " " : ". "));
											added.Add(value);
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			string message = defaultMessage;
			if (messages.Length > 0)
				message = messages.ToString();
			// The message is built before the throw, so the thrown MappedException carries both
			// the collected code and text. copyFrom then adds the mapping's own settings.
			if (matched != null)
			{
				MappedException error = new MappedException(code, message);
				error.copyFrom(matched);
				throw error;
			}
			return message;
		}

		/// <summary>
		/// Leaves both rssDriver and xPathDoc null, so every cursor accessor fails until xPathDoc
		/// is assigned.
		/// </summary>
		protected internal XPathSchema() 
		{
			namespaceInfo = new NamespaceInfo();
			_outputAttrs = null;
			_isDefaultOutputAll = false;
			string nameUrl = "http://www.w3.org/XML/melmetro/namespace/";
			namespaceInfo.Uri = nameUrl;
		}

        /// <summary>
        /// Parses xmlText as a namespace-aware document with content caching. When a driver is
        /// given, it preloads the output attribute names.
        /// </summary>
        public XPathSchema(IRSSDriver rssDriver, String xmlText)
        {
			namespaceInfo = new NamespaceInfo();
			_outputAttrs = null;
			_isDefaultOutputAll = false;

			string nameUrl = "http://www.w3.org/XML/melmetro/namespace/";
			namespaceInfo.Uri = nameUrl;
			this.rssDriver = rssDriver;

			xPathDoc = new NavigableDoc();
			((NavigableDoc) xPathDoc).setNamespaceAware(true);
			((NavigableDoc) xPathDoc).config("CacheContent=true");
			((NavigableDoc) xPathDoc).SetXPathDocument(xmlText);
			
			// Places the cursor at "//" before any query runs.
			setXPath("//");

			// The driver input names matching "attr#" become the default attribute selectors for
			// row building.
			if (this.rssDriver != null)
				_outputAttrs = this.rssDriver.getInputs().getNames("attr#");
        }

        /// <summary>
        /// Requires a non-null rssDriver, because the "document" input is read from it before
        /// anything else. The document is loaded from that resource URI, not from text.
        /// </summary>
        public XPathSchema(IRSSDriver rssDriver)
        {
			namespaceInfo = new NamespaceInfo();
			_outputAttrs = null;
			_isDefaultOutputAll = false;
			string nameUrl = "http://www.w3.org/XML/melmetro/namespace/";
			namespaceInfo.Uri = nameUrl;
			this.rssDriver = rssDriver;
			string resUri;
			resUri = this.rssDriver.getInput("document");
			xPathDoc = new NavigableDoc();
			((NavigableDoc)xPathDoc).setNamespaceAware(true);
			((NavigableDoc)xPathDoc).setCacheContent(false);
			((NavigableDoc)xPathDoc).config("CacheContent=true");
			((NavigableDoc)xPathDoc).LoadXPathDocument(resUri);
			
			if (this.rssDriver != null)
				_outputAttrs = this.rssDriver.getInputs().getNames("attr#");
        }

		/// <summary>
		/// Drops everything up to and including the first ':'. For example, "soap:Body" becomes
		/// "Body", and a name without a colon is returned as is.
		/// </summary>
		public string formatCustomNamespace(string path)
		{
			int namespacePos = path.IndexOf(':');
			string pathBeginning = path;
			
			if (namespacePos > -1) pathBeginning = path.Substring(namespacePos + 1);

			return pathBeginning;
		}

		/// <summary>
		/// Joins a local name onto a parent and adds '/' only when the parent is non-empty and
		/// lacks one. Example: "x:item" with "/root" gives "/root/item"; with "" it gives "item".
		/// </summary>
		internal String appendPath(String name, String parentPath)
		{
			String ret = this.formatCustomNamespace(name);
			if (!(parentPath.Length <= 0 || parentPath.EndsWith("/")))
				ret = "/" + ret;
			ret = parentPath + ret;
			return ret;
		}

		/// <summary>
		/// An empty path or "*" matches any node. Otherwise the path is compared case-insensitively
		/// with the qualified name, the local name, or parent plus local name. Example: path
		/// "/root/item", name "x:item", parent "/root" gives true.
		/// </summary>
		internal bool matchesPath(String path, String name, String parentPath)
		{
			bool ret;
			if (!(path.Length != 0 && path != "*"))
			{
				ret = true;
			}
			else
			{
				String localName = this.formatCustomNamespace(name);
				ret = StringUtil.EqualsIgnoreCase(name, path) || StringUtil.EqualsIgnoreCase(localName, path) || StringUtil.EqualsIgnoreCase(path, appendPath(name, parentPath));
			}
			return ret;
		}

		/// <summary>
		/// Extends every path in the list by one step. The first pass registers synthesized
		/// namespaces for prefixed children that have no namespace, and it notes whether any child
		/// name equals the step exactly. The second pass adds one indexed path for each matching
		/// child. Example: ["/a/"] with step "b" and children b, c, b gives "/a/b[1]" and
		/// "/a/b[2]". When no child matches, the list comes back empty, and every later step stays
		/// empty.
		/// </summary>
		private RSSMapList expandPaths(RSSMapList paths, String step)
		{
			// An empty step leaves the list unchanged.
			if (step == "")
				return paths;

			bool exactMatch = false;
			for (int h = 0; h < paths.size(); h++)
			{
				String current = paths.getString(h);
				setXPath(current);
				int count = xPathChildCount();
				for (int n = 0; n < count; n++)
				{
					String prefix = xPathChildPrefix(n);
					String ns = xPathChildNamespace(n);
					String name = xPathChildName(n);
					// Only a child with a prefix and no namespace URI gets a namespace registered,
					// using the base Uri plus that prefix.
					if (!(Utils.IsEmpty(prefix) || !Utils.IsEmpty(ns)))
						config("CustomNamespace=" + prefix + ":" + namespaceInfo.Uri + prefix);
					if (name == step)
						exactMatch = true;
				}
			}

			RSSMapList modRes = new RSSMapList();
			// A step that already carries a numeric index is appended literally, without checking
			// that the node exists.
			if (hasIndex(step))
			{
				for (int h = 0; h < paths.size(); h++)
				{
					String current = paths.getString(h);
					modRes.Add(current + (current.EndsWith("/") ? "" : "/") + step);
				}
			}
			else
			{
				for (int h = 0; h < paths.size(); h++)
				{
					String current = paths.getString(h);
					// From the root, the first step becomes "/step/" with no index, and the method
					// returns at once. The next step then indexes the children of that single top
					// element.
					if (current == "/")
					{
						current = current + step + "/";
						modRes.Add(current);
						return modRes;
					}
					setXPath(current);
					int count = xPathChildCount();
					int index = 0;
					for (int n = 0; n < count; n++)
					{
						String name = xPathChildName(n);
						String prefix = xPathChildPrefix(n);
						String ns = xPathChildNamespace(n);
						// The prefix is stripped before the name compare only when no child
						// matched exactly and the child's namespace is one synthesized from the
						// base Uri. This lets step "item" match "x:item".
						if (!(exactMatch || Utils.IsEmpty(prefix) || ns != namespaceInfo.Uri + prefix))
							name = name.Substring(name.IndexOf(':') + 1);
						if (name == step)
						{
							// The index counts matches under this parent only, so it restarts at 1
							// for every current path.
							index++;
							modRes.Add(current + (current.EndsWith("/") ? "" : "/") + step + "[" + index + "]");
						}
					}
				}
			}
			return modRes;
		}

		/// <summary>
		/// Starts from the root and expands one slash-separated segment at a time. Example:
		/// "/root/item" with two item children gives "/root/item[1]" and "/root/item[2]". As a side
		/// effect, the cursor moves and namespaces may be registered.
		/// </summary>
		private RSSMapList SeparatePath(String fixedPath)
		{
			RSSMapList paths = new RSSMapList();
			String[] subPathArray = StringUtil.Split(fixedPath, "/");
			
			paths.Add("/");

			for (int i = 0; i < subPathArray.Length; i++)
			{
				paths = expandPaths(paths, subPathArray[i]);
			}
			return paths;
		}

		/// <summary>
		/// Lists the concrete child paths of every node that path expands to. When name is empty,
		/// all children are listed; otherwise only children whose names match case-insensitively.
		/// Each child name is numbered separately: children a, b, a under "/p[1]" give
		/// "/p[1]/a[1]", "/p[1]/b[1]" and "/p[1]/a[2]". For "/", only the cursor's reported path is
		/// returned.
		/// </summary>
		public RSSMapList getChildPaths(String path, String name)
		{
			RSSMap counts = new RSSMap();
			RSSMapList result = new RSSMapList();
			String current = path;
			if (path == "/")
			{
				setXPath(path);
				result.Add(getXPath());
				return result;
			}
			if (current == null)
				current = "";
			RSSMapList paths = SeparatePath(current);
			for (int o = 0; o < paths.size(); o++)
			{
				// Sibling counters restart for each parent, so indexes are relative to that
				// parent.
				counts.Clear();
				current = paths.getString(o);
				setXPath(current);
				// A name with an index is joined on directly, giving one path per parent whether
				// or not the child exists.
				if (hasIndex(name))
				{
					result.Add(current + "/" + name);
				}
				else
				{
					bool endsWithSlash = current.EndsWith("/");
					int count = xPathChildCount();
					for (int x = 0; x < count; x++)
					{
						String prefix = xPathChildPrefix(x);
						String ns = xPathChildNamespace(x);
						if (!(Utils.IsEmpty(prefix) || !Utils.IsEmpty(ns)))
							config("CustomNamespace=" + prefix + ":" + namespaceInfo.Uri + prefix);
						String childName = xPathChildName(x);
						if (Utils.IsEmpty(name) || StringUtil.EqualsIgnoreCase(name, childName))
						{
							if (!counts.ContainsKey(childName))
							{
								// Counts are stored as strings in the map and parsed back to be
								// incremented.
								counts.put(childName, "" + 1);
							}
							else
							{
								int number = int.Parse((string)counts.get(childName));
								number++;
								counts.put(childName, "" + number);
							}
							int index = int.Parse((string)counts.get(childName));
							String parentPath = current;
							if (!endsWithSlash)
								parentPath = parentPath + "/";
							result.Add(parentPath + childName + "[" + index + "]");
						}
					}
				}
			}
			return result;
		}

		public bool hasIndex(String path)
		{
			bool ret = false;
			String step = path;
			if (path.StartsWith("/") && path.Length > 1)
				step = path.Substring(path.LastIndexOf('/') + 1);
			int squareBracketPos = step.IndexOf('[');
			if (squareBracketPos > -1 && step.EndsWith("]") && step.Length > 2)
			{
				String strIndex = step.Substring(squareBracketPos + 1, step.Length - 1 - (squareBracketPos + 1));
				bool valid = true;
				try
				{
					int.Parse(strIndex);
				}
				catch (FormatException)
				{
					valid = false;
				}
				if (valid)
					ret = true;
			}
			return ret;
		}

		/// <summary>
		/// Cuts at the last '/' only when that slash is past position 0. So "/a/b" gives "/a",
		/// while "/a" and names without a slash come back unchanged.
		/// </summary>
		private string getParentPath(string path)
		{
			string parent = path;
			int pos = path.LastIndexOf('/');
			if (pos > 0)
				parent = path.Substring(0, pos);
			return parent;
		}

		/// <summary>
		/// Counts the children of whatever node the last setXPath selected.
		/// </summary>
		public int getCount()
		{
			int count = xPathChildCount();
			return count;
		}

		public RSSMapList getItems()
		{
			RSSMapList items = xPathSearchData(this.rssDriver.getInput("item"));
			return items;
		}

		/// <summary>
		/// Keeps rows whose column equals the value exactly. A column that holds a list, because of
		/// repeated values, never equals a string.
		/// </summary>
		public RSSMapList xPathSearchData(String path, String attrName, String value)
		{
			RSSMapList res = new RSSMapList();
			RSSMapList rows = xPathSearchData(path);
			for (int i = 0; i < rows.size(); i++)
			{
				RSSMap row = (RSSMap)rows.get(i);
				if (row.ContainsKey(attrName) && object.Equals(row.get(attrName), value))
					res.Add(row);
			}
			return res;
		}

		/// <summary>
		/// A non-null attrs replaces the stored selectors for this call and for all later calls.
		/// </summary>
		public RSSMapList xPathSearchData(String path, String[] attrs)
		{
			if (attrs != null)
				_outputAttrs = attrs;
			RSSMapList res = xPathSearchData(path);
			return res;
		}

		/// <summary>
		/// Builds one row per concrete path, taken in this order: explicit attribute selectors,
		/// then all attributes in DefaultOutputAll mode, then driver "rawxml#" selectors. When no
		/// selectors are set, child elements are added too. Leaf children become columns, and
		/// nested children are flattened through addChildData. A row that received anything is
		/// tagged with its path under "rss:title". Any exception ends the search and returns the
		/// rows built so far.
		/// </summary>
		public RSSMapList xPathSearchData(String path)
		{
			RSSMapList map = new RSSMapList();
			try
			{
				RSSMapList paths = SeparatePath(path);
				for (int i = 0; i < paths.size(); i++) 
				{
					String rowPath = paths.getString(i);
					RSSMap temp = new RSSMap();
					if (_outputAttrs != null)
					{
						for (int j = 0; j < _outputAttrs.Length; j++)
						{
							setXPath(rowPath);
							addXPathData(rowPath, _outputAttrs[j], false, j, temp);
						}
					}
					if (isDefaultOutputAll())
					{
						setXPath(paths.getString(i));
						// The bare selector "@" has no name, so in DefaultOutputAll mode it copies
						// every attribute of the row element.
						addXPathData(rowPath, "@", false, 0, temp);
					}
					// The values of driver inputs named "rawxml#" are used as output paths in raw
					// mode, which stores outer XML or name="value" text.
					String[] _outputPaths = this.rssDriver != null ? this.rssDriver.getInputs().getNames("rawxml#") : new String[0]; 
					for (int j = 0; j < _outputPaths.Length; j++)
						addXPathData(paths.getString(i), this.rssDriver.getInput(_outputPaths[j]), true, j, temp);
					if (_outputAttrs == null || _outputAttrs.Length == 0)
					{
						setXPath(paths.getString(i));
						RSSMapList children = getChildPaths(paths.getString(i), "");
						if (children.size() > 0)
						{
							for (int k = 0; k < children.size(); k++)
							{
								setXPath(children.getString(k));
								// A child that has children of its own is flattened with its
								// element name as the column prefix.
								if (xPathChildCount() > 0)
								{
									addChildData(getChildPaths(children.getString(k), ""), xPathName(), _outputAttrs, temp);
								}
								else
								{
									if (isDefaultOutputAll())
										addXPathData(children.getString(k), "@" + xPathName() + "_", false, 0, temp);
									String columnName = getColumnName(this.rssDriver, xPathName());
									String value = xPathValue();
									if (value != null)
									{
										// A repeated column turns from a string into a list that
										// holds both values, and any further repeats are appended
										// to it.
										if (temp.get(columnName) != null)
										{
											if (temp.get(columnName) is string)
											{
												RSSMapList values = new RSSMapList();
												values.Add(temp.get(columnName));
												values.Add(value);
												temp.put(columnName, values);
											}
											else if (temp.get(columnName) is RSSMapList)
											{
												((RSSMapList)temp.get(columnName)).Add(value);
											}
										}
										else
										{
											temp.put(columnName, value);
										}
									}
								}
							}
						}
						else
						{
							// An element with no children yields a single column: its own name and
							// its value.
							if (!Utils.IsEmpty(xPathValue()))
								temp.put(xPathName(), xPathValue());
						}
					}

					if (temp.size() > 0)
					{
						temp.put("rss:title", paths.getString(i));
						map.Add(temp);
					}
				}
			}
			catch (Exception)
			{
			}
			return map;
		}

		/// <summary>
		/// Adds the cursor's namespace declarations to the start tag, before '&gt;' or before
		/// "/&gt;" when the element is self-closing. Example: "&lt;a x='1'/&gt;" becomes "&lt;a
		/// x='1' xmlns:p='u'/&gt;". The empty prefix is written as a default xmlns declaration.
		/// </summary>
		public string getOuterXmlWithNamespaces(String path)
		{
			setXPath(path);
			String xml = xPathOuterXml();
			int pos = xml.IndexOf('>');
			if (pos > 0 && xml[pos - 1] == '/')
				pos--;
			String start = xml.Substring(0, pos);
			String end = xml.Substring(pos);
			RSSMap namespaces = this.getNamespaces();
			RSSMapIterator keys = namespaces.keys();
			String declarations = "";
			while (keys.MoveNext())
			{
				String prefix = (String)keys.Key();
				if (prefix != null && prefix != "")
					declarations = declarations + " xmlns:" + prefix + "='" + namespaces.get(prefix) + "'";
				else
					declarations = declarations + " xmlns='" + namespaces.get(prefix) + "'";
			}
			xml = start + declarations + end;
			return xml;
		}

		/// <summary>
		/// Attributes are keyed by name, so a later attribute with the same name overwrites an
		/// earlier one.
		/// </summary>
		public RSSMap getAttributes(String path)
		{
			RSSMap res = new RSSMap();
			setXPath(path);
			int limit = xPathAttributeCount();
			for (int i = 0; i < limit; i++)
			{
				res.put(xPathAttributeName(i), xPathAttributeValue(i));
			}
			return res;
		}

		/// <summary>
		/// Gathers the namespaces declared at the cursor, then adds the element's own prefix and
		/// namespace. That last pair overwrites any entry with the same prefix.
		/// </summary>
		public RSSMap getNamespaces()
		{
			RSSMap res = new RSSMap();
			int qty = xPathNamespaceCount();
			for (int i = 0; i < qty; i++)
			{
				res.put(xPathNamespacePrefixAt(i), xPathNamespaceUriAt(i));
			}
			res.put(xPathNamespacePrefix(), xPathNamespace());
			return res;
		}

		/// <summary>
		/// Walks descendants recursively and joins ancestor names with "_" to make column names.
		/// For a row on &lt;order&gt; with &lt;item&gt;&lt;sku&gt;5&lt;/sku&gt;&lt;/item&gt;, the
		/// value 5 lands in column "item_sku" (after getColumnName). Repeated columns become lists.
		/// </summary>
		private void addChildData(RSSMapList paths, String prefix, String[] outputAttrs, RSSMap row)
		{
			String columnPrefix = "";
			if (!Utils.IsEmpty(prefix))
				columnPrefix = prefix + "_";
			for (int i = 0; i < paths.size(); i++)
			{
				setXPath(paths.getString(i));
				if (isDefaultOutputAll())
					addXPathData(paths.getString(i), "@" + columnPrefix + xPathName() + "_", false, 0, row);
				if (xPathChildCount() > 0)
				{
					this.addChildData(getChildPaths(paths.getString(i), ""), columnPrefix + xPathName(), outputAttrs, row);
				}
				else
				{
					String columnName = getColumnName(this.rssDriver, columnPrefix + xPathName());
					String value = xPathValue();
					if (value != null)
					{
						if (row.ContainsKey(columnName))
						{
							if (row.get(columnName) is string)
							{
								RSSMapList values = new RSSMapList();
								values.Add(row.get(columnName));
								values.Add(value);
								row.put(columnName, values);
							}
							else
							{
								// A value that is not a string is taken to be a list already.
								RSSMapList values = (RSSMapList)row.get(columnName);
								values.Add(value);
							}
						}
						else
						{
							row.put(columnName, value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds one selector's data to row. A selector with no '/' reads attributes of the element
		/// at path directly. A selector with '/' is resolved relative to path through SeparatePath,
		/// and each match adds a value. The return value reports only whether an attribute matched.
		/// </summary>
		private bool addXPathData(String path, String outputPath, bool raw, int index, RSSMap row)
		{
			String selector = outputPath;
			String value = null;
			bool found = false;
			String prefix = "";
			String name = "";
			// Non-attribute selectors get a leading '/', so "title" becomes "/title" and takes the
			// path branch.
			if (outputPath.IndexOf('@') == -1)
				outputPath = outputPath.StartsWith("/") ? outputPath : "/" + outputPath;
			setXPath(path);
			if (outputPath.IndexOf('/') == -1)
			{
				int attrPos = outputPath.IndexOf('@');
				outputPath = outputPath.Substring(attrPos + 1);
				String[] parts = Utils.Split(outputPath, ':');
				if (parts.Length > 1)
				{
					prefix = parts[0];
					name = parts[1];
				}
				else
				{
					prefix = "";
					name = parts[0];
				}
				// In DefaultOutputAll mode every attribute matches, and the selector name becomes
				// a prefix on each column. For example, "price_" with attribute currency gives
				// "price_currency".
				if (isDefaultOutputAll())
					prefix = name;
				for (int i = 0; i < xPathAttributeCount(); i++)
				{
					String attrName = xPathAttributeName(i);
					if ((xPathAttributePrefix(i) == prefix && xPathAttributeName(i) == name) || isDefaultOutputAll())
					{
						value = xPathAttributeValue(i);
						name = attrName;
						found = true;
						// Without raw mode and with a driver, the column is renamed through
						// getColumnName. A non-empty "attrname" input at this index then overrides
						// that name.
						if (!(raw || this.rssDriver == null))
						{
							name = getColumnName(this.rssDriver, name);
							if (!Utils.IsEmpty(this.rssDriver.getInput("attrname", index)))
								name = this.rssDriver.getInput("attrname", index);
						}
						if (isDefaultOutputAll())
							name = prefix + name;
						// Raw mode stores name="value" text instead of the bare value.
						if (raw)
						{
							name = Utils.ToColumnName(name);
							value = name + "=\"" + value + "\"";
						}
						if (row.get(name) != null)
						{
							if (row.get(name) is string)
							{
								RSSMapList values = new RSSMapList();
								values.Add(row.get(name));
								values.Add(value);
								row.put(name, values);
							}
							else if (row.get(name) is RSSMapList)
							{
								((RSSMapList)row.get(name)).Add(value);
							}
						}
						else
						{
							row.put(name, value);
						}
						// Outside DefaultOutputAll only the first matching attribute is taken.
						if (!isDefaultOutputAll())
							break;
					}
				}
			}
			else
			{
				// For "/price/@cur" relative to "/r/item[1]", the attribute is cur and the
				// selector shrinks to "price", giving "/r/item[1]/price".
				String step = outputPath.Substring(outputPath.LastIndexOf('/') + 1);
				bool isAttribute = true;
				int attrPos = step.IndexOf('@');
				if (attrPos > -1)
				{
					name = step.Substring(attrPos + 1);
					selector = selector.Substring(0, selector.LastIndexOf('/'));
					String[] parts = Utils.Split(name, ':');
					if (parts.Length > 1)
					{
						prefix = parts[0];
						name = parts[1];
					}
					else
					{
						prefix = "";
						name = parts[0];
					}
				}
				else
				{
					isAttribute = false;
				}
				if (path.EndsWith("/"))
					path = path.Substring(0, path.Length - 1);
				if (selector.StartsWith("/"))
					selector = selector.Substring(1);
				String fullPath = path + "/" + selector;
				RSSMapList matches = SeparatePath(fullPath);
				bool hasColumnName = false;
				String columnName = "";
				// The column name is resolved once, before the loop, so every match lands in the
				// same column.
				if (!(raw || this.rssDriver == null))
				{
					String mappedName = getColumnName(this.rssDriver, name);
					if (mappedName != name)
					{
						columnName = mappedName;
						hasColumnName = true;
					}
					String inputName = this.rssDriver.getInput("attrname", index);
					if (!Utils.IsEmpty(inputName))
					{
						columnName = inputName;
						hasColumnName = true;
					}
				}
				for (int i = 0; i < matches.size(); i++)
				{
					setXPath(matches.getString(i));
					if (isAttribute)
					{
						for (int j = 0; j < xPathAttributeCount(); j++)
						{
							if (xPathAttributePrefix(j) == prefix && xPathAttributeName(j) == name)
							{
								value = xPathAttributeValue(j);
								found = true;
								if (raw)
								{
									name = Utils.ToColumnName(name);
									value = name + "=\"" + value + "\"";
								}
								break;
							}
						}
					}
					else
					{
						// An element selector takes the node's text, or in raw mode its full outer
						// XML.
						value = xPathValue();
						if (raw)
							value = xPathOuterXml();
					}
					// Without a mapped name, the key is the selector with one leading '@' or '/'
					// removed, passed through Utils.ToColumnName.
					String key = Utils.ToColumnName(stripPrefix(outputPath));
					if (hasColumnName)
						key = columnName;
					if (row.get(key) != null)
					{
						if (row.get(key) is string)
						{
							RSSMapList values = new RSSMapList();
							values.Add(row.get(key));
							values.Add(value);
							row.put(key, values);
						}
						else if (row.get(key) is RSSMapList)
						{
							((RSSMapList)row.get(key)).Add(value);
						}
					}
					else
					{
						row.put(key, value);
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Counts the concrete nodes the path expands to, and moves the cursor while doing so.
		/// </summary>
		public int xPathSearchCount(String path)
		{
			int qty = SeparatePath(path).size();
			return qty;
		}

		public string getOuterXml(String path)
		{
			setXPath(path);
			String ret = xPathOuterXml();
			return ret;
		}

		/// <summary>
		/// Requires a single key=value pair, so a value containing '=' is rejected.
		/// DefaultOutputAll is handled here, case-insensitively, with an unparseable value turning
		/// it off. Every other key is passed on to the document.
		/// </summary>
		public void config(String config)
		{
			String[] outputArrayConfig = Utils.Split(config, '=');
			if (outputArrayConfig.Length != 2)
				throw new System.ArgumentException("The config must be a key-value pair.");
			if (outputArrayConfig[0].ToLower() == "defaultoutputall")
			{
				try
				{
					_isDefaultOutputAll = ValueConverter.toBoolean(outputArrayConfig[1]);
				}
				catch (AppException)
				{
					_isDefaultOutputAll = false;
				}
			}
			else
			{
				((NavigableDoc)xPathDoc).config(config);
			}
		}

		public bool isDefaultOutputAll()
		{
			// Explicit attribute selectors always take precedence over the all-attributes mode.
			bool ret = (_isDefaultOutputAll && (_outputAttrs == null || _outputAttrs.Length == 0));
			return ret;
		}

		public String getXPathData(String path, String attrName)
		{
			String s = getXPathData(path, attrName, "");
			return s;
		}

		public String getXPathData(String path, String attrName, String reserved)
		{
			String ret = "";
			if (attrName != null)
			{
				_outputAttrs = new String[1];
				if (!attrName.StartsWith("@"))
					attrName = "@" + attrName;
				_outputAttrs[0] = attrName;
			}
			String prefix = null;
			String name = null;
			RSSMapList res = new RSSMapList();

			if (path.IndexOf("[@") > -1)
			{
				String search_xpath = path.Substring(0, path.IndexOf("[@"));
				name = path.Substring(path.IndexOf("[@") + 2);
				// The value is taken from inside the one-character quotes. Example: "id='7']"
				// gives "7", because it starts two characters after '=' and ends one character
				// before ']'.
				String value = name.Substring(name.IndexOf('=') + 2, name.IndexOf(']') - 1 - (name.IndexOf('=') + 2));
				name = name.Substring(0, name.IndexOf('='));
				// The filter attribute goes first so every row carries it, followed by any earlier
				// selectors.
				String[] previousAttrs = _outputAttrs != null ? _outputAttrs : new String[0];
				_outputAttrs = new String[previousAttrs.Length + 1];
				_outputAttrs[0] = "@" + name;
				for (int i = 1; i < _outputAttrs.Length; i++)
				{
					_outputAttrs[i] = previousAttrs[i - 1];
				}

				RSSMapList al = xPathSearchData(search_xpath);

				for (int i = 0; i < al.size(); i++)
				{
					RSSMap current = (RSSMap)al.get(i);

					if (current.ContainsKey(name) && object.Equals(current.get(name), value))
						res.Add(current);
				}
			}
			else
			{
				if (!Utils.IsEmpty(attrName))
				{
					string[] searchTerms = Utils.Split(attrName, ':');
					if (searchTerms.Length > 1)
					{
						prefix = searchTerms[0];
						if (prefix.StartsWith("@"))
						{
							prefix = prefix.Substring(1);
						}
						name = searchTerms[1];
					}
					else
					{
						prefix = "";
						name = searchTerms[0];
					}
				}

				if (!hasXPath(path))
					return "";
				setXPath(path);
				if (Utils.IsEmpty(attrName))
				{
					ret = xPathValue();
				}
				else
				{
					int limit = xPathAttributeCount();
					for (int i = 0; i < limit; i++)
					{
						// The prefix must match exactly. The name may match as given or with one
						// leading '@' or '/' removed.
						if (xPathAttributePrefix(i) == prefix && (xPathAttributeName(i) == name || xPathAttributeName(i) == stripPrefix(name)))
						{
							ret = xPathAttributeValue(i);
							return ret;
						}
					}
				}
			}

			int rowCount = res.size();
			// The break leaves only the key loop, so a later matching row overrides an earlier
			// one.
			for (int i = 0; i < rowCount; i++)
			{
				RSSMap row = (RSSMap)res.get(i);
				RSSMapIterator keys = row.keys();
				while (keys.MoveNext())
				{
					String key = (String)keys.Key();
					if (!Utils.IsEmpty(attrName))
					{
						if (key.Equals(attrName) || key.Equals(stripPrefix(attrName)))
						{
							ret = (String)row.get(key);
							break;
						}
					}
				}
			}
			// Concatenating with "" turns a null result into an empty string.
			return "" + ret;
		}

		private string stripPrefix(string name)
		{
			string ret = name.StartsWith("@") || name.StartsWith("/") ? name.Substring(1) : name;
			return ret;
		}

		/// <summary>
		/// The field rssDriver decides whether any mapping happens; the driver argument is used
		/// only to read the "map:*" inputs. Each '_' part loses its namespace prefix, so
		/// "ns:item_x:sku" becomes "item_sku". If an input key minus its first four characters
		/// equals the original name case-insensitively, that input's value is used instead.
		/// </summary>
		public string getColumnName(IRSSDriver driver, string name)
		{
			string ret;
			if (this.rssDriver == null)
			{
				ret = name;
			}
			else
			{
				string column = "";
				string[] parts = Utils.Split(name, '_');
				for (int j = 0; j < parts.Length; j++)
				{
					string[] pieces = Utils.Split(parts[j], ':');
					if (j > 0)
						column = column + "_";
					column = column + pieces[pieces.Length - 1];
				}
				string[] prefixes = new string[1];
				prefixes[0] = "map:*";
				RSSMap inputs = getDriverInputs(driver, prefixes);
				RSSMapIterator keys = inputs.keys();
				while (keys.MoveNext())
				{
					string key = (string)keys.Key();
					if (!(name == null || key == null || name.ToLower() != key.Substring(4).ToLower()))
					{
						column = (string)inputs.get(key);
						break;
					}
				}
				ret = column;
			}
			return ret;
		}

		/// <summary>
		/// Collects name/value pairs for each prefix pattern. A later name that repeats an earlier
		/// one overwrites it.
		/// </summary>
		public static RSSMap getDriverInputs(IRSSDriver driver, string[] prefixes)
		{
			RSSMap res = new RSSMap();
			for (int h = 0; h < prefixes.Length; h++)
			{
				string[] names = driver.getInputs().getNames(prefixes[h]);
				for (int l = 0; l < names.Length; l++)
				{
					string name = names[l];
					string value = driver.getInput(name);
					res.put(name, value);
				}
			}
			return res;
		}

		public void setOutputAttributes(string[] attrs)
		{
			_outputAttrs = attrs;
		}

		public void setOutputValue(string name, string path, string attrName)
		{
			if (xPathDoc == null)
				throw new InternalException("Internal error. xmlDoc must be initialized before calling GetValueFromResponse.");
			if (this.rssDriver == null || this.rssDriver.getOutputItem().getValue("attrName") == null)
			{
				if (!Utils.IsEmpty(attrName))
				{
					_outputAttrs = new String[1];
					if (!attrName.StartsWith("@"))
						attrName = "@" + attrName;
					_outputAttrs[0] = attrName;
				}
				if (path.IndexOf("[@") > -1)
				{
					try
					{
						String search_xpath = path.Substring(0, path.IndexOf("[@"));
						String key = path.Substring(path.IndexOf("[@") + 2);
						String value = key.Substring(key.IndexOf('=') + 2, key.IndexOf(']') - 1 - (key.IndexOf('=') + 2));
						key = key.Substring(0, key.IndexOf('='));
						String[] previousAttrs = _outputAttrs;
						_outputAttrs = new String[previousAttrs.Length + 1];
						_outputAttrs[0] = "@" + key;
						for (int i = 1; i < _outputAttrs.Length; i++)
						{
							_outputAttrs[i] = previousAttrs[i - 1];
						}
						RSSMapList al = xPathSearchData(search_xpath);
						for (int i = 0; i < al.size(); i++)
						{
							RSSMap current = (RSSMap)al.get(i);
							if (current.ContainsKey(key))
							{
								bool matches = false;
								// A list-valued column is compared using its first entry.
								if (current.get(key) is string)
									matches = object.Equals(current.get(key), value);
								else if (current.get(key) is RSSMapList)
									matches = object.Equals(((RSSMapList)current.get(key)).get(0), value);
								if (matches)
								{
									if (Utils.IsEmpty(attrName))
									{
										// The row position i + 1 is used as the XPath index to
										// re-point the cursor at the matching element and read its
										// text.
										this.setXPath(search_xpath + "[" + (i + 1) + "]");
										this.rssDriver.setOutput(name + "#", xPathValue());
									}
									else if (current.ContainsKey(stripPrefix(attrName)))
									{
										string attrValue = (string)current.get(stripPrefix(attrName));
										this.rssDriver.setOutput(name + "#", attrValue);
									}
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
				else
				{
					try
					{
						// A path with no '/' makes Substring throw here, and the catch below
						// swallows it, so no output is written.
						int pos = path.LastIndexOf('/');
						String parentPath = path.Substring(0, pos);
						String childName = path.Substring(pos + 1);
						setXPath(parentPath);
						RSSMapList children = getChildPaths(parentPath, childName);
						for (int i = 0; i < children.size(); i++)
						{
							setXPath(children.getString(i));
							if (Utils.IsEmpty(attrName))
							{
								this.rssDriver.setOutput(name + "#", xPathValue());
							}
							else
							{
								int count = xPathAttributeCount();
								for (int j = 0; j < count; j++)
								{
									// Each attribute that matches by name, with or without the
									// leading '@', writes an output.
									if (xPathAttributeName(j) == attrName || xPathAttributeName(j).Equals(stripPrefix(attrName)))
										this.rssDriver.setOutput(name + "#", xPathAttributeValue(j));
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// For each concrete node, maps each child element name to a list of the inner XML of those
		/// children. Nodes without children add no row.
		/// </summary>
		public RSSMapList xPathSearchChildren(String path)
		{
			RSSMapList map = new RSSMapList();
			RSSMapList paths = SeparatePath(path);
			for (int h = 0; h < paths.size(); h++)
			{
				RSSMap temp = new RSSMap();
				RSSMapList children = getChildPaths(paths.getString(h), "");
				for (int n = 0; n < children.size(); n++)
				{
					setXPath(children.getString(n));
					if (temp.get(xPathName()) == null)
						temp.put(xPathName(), new RSSMapList());
					((RSSMapList)temp.get(xPathName())).Add(getInnerXml(children.getString(n)));
				}
				if (temp.size() > 0)
					map.Add(temp);
			}
			return map;
		}

		public RSSMapList xPathDescribe(String path)
		{
			RSSMapList res = new RSSMapList();

			if (path == "/")
			{
				setXPath("/");
				RSSMap temp = new RSSMap();
				String innerXml = getInnerXml("/");
				temp.put("innerxml", innerXml);
				temp.put("name", "");
				temp.put("nodetype", "Root");
				temp.put("outerxml", xPathOuterXml());
                string value = getXPathValue("/");
				temp.put("value", value);
				temp.put("rss:description", "Root:  = " + value);
				temp.put("rss:title", "Root:");
				res.Add(temp);
				return res;
			}
			else
			{
				String elementPath = path;
				String attrName = null;
				bool attrKnown = false;
				int attrPos = path.LastIndexOf('@');
				if (attrPos > -1)
				{
					elementPath = path.Substring(0, attrPos);
					attrName = path.Substring(attrPos + 1);
					attrKnown = true;
				}
				// A trailing slash is dropped so that the name and index parsing sees the last
				// real step.
				if (elementPath.EndsWith("/") && elementPath.Length > 1)
					elementPath = elementPath.Substring(0, elementPath.Length - 1);

				int fictivePos = -1;
				int squareBracketPos = elementPath.LastIndexOf('[');
				String fictiveName = "";
				if (squareBracketPos > -1 && elementPath.EndsWith("]"))
				{
					int squareBracketPos2 = elementPath.LastIndexOf(']');
					if (squareBracketPos2 > squareBracketPos)
					{
						String strFictivePos = elementPath.Substring(squareBracketPos + 1,
								squareBracketPos2 - squareBracketPos - 1);
						fictiveName = elementPath.Substring(elementPath.LastIndexOf('/') + 1,
								squareBracketPos - elementPath.LastIndexOf('/') - 1);
						try
						{
							fictivePos = int.Parse(strFictivePos);
						}
						catch (System.FormatException)
						{
						}
					}
				}

				setXPath(elementPath);

				if (attrName == null)
				{
					// A top-level path such as "/a" uses an empty child filter.
					if (elementPath.LastIndexOf('/') == 0)
						attrName = "";
					else
						attrName = xPathName();
				}

				String currentParent = getParentPath(getXPath());
				String parentPath = getParentPath(elementPath);
				RSSMapList paths = getChildPaths(parentPath, attrKnown ? "" : attrName);

				if (!attrKnown)
				{
					setXPath(elementPath);
					attrName = xPathName();
				}

				int pathsCount = paths.size();
				int fictiveElementCount = 0;

				for (int i = 0; i < pathsCount; i++)
				{
					string cPath = (string)paths.get(i);
					// Replaces the cursor's reported parent path with the requested parent path
					// before the cursor is moved to the child.
					if (parentPath != "/")
						cPath = cPath.Replace(currentParent, parentPath);
					setXPath(cPath);
					if (xPathName() == fictiveName)
						fictiveElementCount++;
					// A position of -1 means no index was given, so every listed child is
					// described.
					if (fictivePos <= -1 || fictiveElementCount == fictivePos)
					{
						if (attrKnown)
						{
							int count = xPathAttributeCount();
							for (int j = 0; j < count; j++)
							{
								String name = xPathAttributeName(j);
								if (StringUtil.EqualsIgnoreCase(name, attrName))
								{
									RSSMap temp = new RSSMap();
									String value = xPathAttributeValue(j);
									temp.put("innerxml", value);
									temp.put("name", name);
									String nodeType = "Attribute";
									temp.put("nodetype", nodeType);
									temp.put("outerxml", name + "=\"" + value + "\"");
									temp.put("value", value);
									temp.put("rss:description", nodeType + ": " + name + " = " + value);
									temp.put("rss:title", nodeType + ": " + name);
									res.Add(temp);
								}
							}
						}
						else
						{
							String value = getXPathValue(cPath);
							String innerXml = getInnerXml(cPath);
							setXPath(cPath);
							RSSMap temp = new RSSMap();
							temp.put("innerxml", innerXml);
							temp.put("name", attrName);
							String nodeType;
							if (attrName.StartsWith("@"))
								nodeType = "Attribute";
							else
								nodeType = "Element";
							temp.put("nodetype", nodeType);
							temp.put("outerxml", xPathOuterXml());
							temp.put("value", value);
							temp.put("rss:description", nodeType + ": " + attrName + " = " + value);
							temp.put("rss:title", nodeType + ": " + attrName);
							res.Add(temp);
						}
					}
				}
                return res;
			}
		}

		/// <summary>
		/// Returns the outer XML of each child, each preceded by a space, as in " &lt;a/&gt;
		/// &lt;b/&gt;". A node without children gives its own value, read at the cursor that
		/// getChildPaths left on path.
		/// </summary>
		public string getInnerXml(String path)
		{
			String ret = "";
			RSSMapList children = getChildPaths(path, "");
			if (children.size() == 0)
				ret = xPathValue();
			for (int i = 0; i < children.size(); i++)
			{
				String child = (String)children.get(i);
				setXPath(child);
				String outerXml = xPathOuterXml();
				ret = ret + " " + outerXml;
			}
			return ret;
		}

		public string getXPathValue(String path)
		{
			String ret = getTextValue(path, true);
			return ret;
		}

		/// <summary>
		/// Concatenates text depth-first. Example:
		/// &lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;c&gt;y&lt;/c&gt;&lt;/a&gt; gives "xy". Only the top
		/// call reads a leaf's own value; nested nodes add their text through the parent's loop, so
		/// no text is counted twice.
		/// </summary>
		private string getTextValue(String path, bool isTop)
		{
			setXPath(path);
			String ret = "";
			RSSMapList children = getChildPaths(path, "");
			if (children.size() == 0 && isTop)
				ret = xPathValue();
			for (int i = 0; i < children.size(); i++)
			{
				String child = (String)children.get(i);
				setXPath(child);
				String value = xPathValue();
				if (!(value == null || value == ""))
					ret = ret + value;
				ret = ret + getTextValue(child, false);
			}
			return ret;
		}

		public RSSMapList getAttributeRows(String path)
		{
			RSSMapList res = getAttributeRows(path, (String[])null);
			return res;
		}

		/// <summary>
		/// The root or an empty path yields no rows. When names is given, it keeps only attributes
		/// whose names match case-insensitively, and nodes left with no attributes are omitted.
		/// </summary>
		public RSSMapList getAttributeRows(String path, String[] names)
		{
			RSSMapList res = new RSSMapList();
			if (path == "/" || path == "")
				return res;

			RSSMapList paths = SeparatePath(path);
			int count = paths.size();
			for (int i = 0; i < count; i++)
			{
				RSSMap attrs = getAttributes((String)paths.get(i));
				RSSMapIterator keys = attrs.keys();
				RSSMap temp = new RSSMap();
				while (keys.MoveNext())
				{
					String key = (String)keys.Key();
					bool include = false;
					if (names == null)
					{
						include = true;
					}
					else
					{
						for (int j = 0; j < names.Length; j++)
						{
							if (StringUtil.EqualsIgnoreCase(key, names[j]))
							{
								include = true;
								break;
							}
						}
					}
					if (include)
						temp.put(key, attrs.get(key));
				}
				if (temp.size() > 0)
					res.Add(temp);
			}
			return res;
		}

		/// <summary>
		/// This accessor and the ones below read from the node last chosen with setXPath.
		/// </summary>
		public virtual int xPathAttributeCount()
		{
			int ret = ((NavigableDoc) xPathDoc).getAttributeCount();
			return ret;
		}

		public virtual string xPathAttributeName(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getAttributeName(index);
			return ret;
		}

		public virtual string xPathAttributeQName(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getAttributeQName(index);
			return ret;
		}

		public virtual string xPathAttributePrefix(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getAttributePrefix(index);
			return ret;
		}

		public virtual string xPathAttributeValue(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getAttributeValue(index);
			return ret;
		}

		public virtual int xPathChildCount()
		{
			int ret = ((NavigableDoc) xPathDoc).getChildCount();
			return ret;
		}

		public virtual string xPathChildName(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getChildName(index);
			return ret;
		}

		public virtual string xPathChildNamespace(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getChildNamespace(index);
			return ret;
		}

		public virtual string xPathChildPrefix(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getChildPrefix(index);
			return ret;
		}

		public virtual string xPathChildQName(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getChildQName(index);
			return ret;
		}

		public virtual string xPathName()
		{
			string ret = ((NavigableDoc) xPathDoc).getName();
			return ret;
		}

		public virtual string xPathNamespace()
		{
			string ret = ((NavigableDoc) xPathDoc).getNamespace();
			return ret;
		}

		public virtual string xPathPrefix()
		{
			string ret = ((NavigableDoc) xPathDoc).getPrefix();
			return ret;
		}

		public virtual string getXPath()
		{
			string ret = ((NavigableDoc) xPathDoc).getXPath();
			return ret;
		}

		public virtual void setXPath(string path)
		{
			((NavigableDoc) xPathDoc).setXPath(path);
		}

		public virtual bool hasXPath(string path)
		{
			// Asks the document through its "HasXPath=" config key and converts the reply to a
			// bool, with false as the fallback.
			bool ret = Utils.ToBoolean(((NavigableDoc) xPathDoc).config("HasXPath=" + path), false);
			return ret;
		}

		public virtual string xPathNamespacePrefix()
		{
			string ret = ((NavigableDoc) xPathDoc).getNamespacePrefix();
			return ret;
		}

		public virtual String xPathOuterXml()
		{
			string ret = ((NavigableDoc) xPathDoc).xpathOuterXml();
			return ret;
		}

		public virtual string xPathValue()
		{
			string ret = ((NavigableDoc) xPathDoc).getValue();
			return ret;
		}

		public virtual string xPathNamespacePrefixAt(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getNamespacePrefixAt(index);
			return ret;
		}

		public virtual int xPathNamespaceCount()
		{
			int ret = ((NavigableDoc) xPathDoc).getNamespaceCount();
			return ret;
		}

		public virtual string xPathNamespaceUriAt(int index)
		{
			string ret = ((NavigableDoc) xPathDoc).getNamespaceUriAt(index);
			return ret;
		}

	}
}
