/*
 * Wraps an XmlParser held in Cache and turns XPath-like paths into rows of key/value tables for a
 * MIRORELContext. ExpandPath, ExpandStep and ResolveNodes rewrite a path into explicit indexed
 * paths such as "/rss/channel[1]/item[2]". LoadNodes, SelectNodesFiltered, GetNodesByPath and
 * GetChildNodes then visit each of those paths with SetPath and read names, values and attributes.
 * The parser keeps one current position, so almost every method moves it, and callers must call
 * SetPath again before reading. clientRequestedAttrs and the output-all flag in outputFormatter
 * are shared state that several public methods overwrite, and they decide what a row holds.
 */
using System;
using System.Collections;
using System.Text;
using MelmeTro;

namespace Asn1Codec{
  /// <summary>
  /// Every read goes through the virtual accessors near the end of the class, which act on the
  /// parser's current node.
  /// </summary>
  public class RssXmlCache
  {
    /// <summary>
    /// Supplies inputs such as document, item, attr#, rawxml#, map:* and attrname, and receives
    /// outputs from SetOutputFromResponse. ResolveInputValue returns names unchanged when it is
    /// null.
    /// </summary>
    protected internal MIRORELContext Context;
    /// <summary>
    /// Declared as Object, but every access casts it to XmlParser. The parameterless constructor
    /// leaves it null, which SetOutputFromResponse checks for.
    /// </summary>
    protected internal Object Cache;
    /// <summary>
    /// Attribute paths to read for each row. Null or empty makes LoadNodes collect child element
    /// values instead, and is also required for IsRawMode. LoadWithAttributes, ResolveValue,
    /// SetOutputFromResponse and SetAttributeNames replace it, and the change persists for later
    /// calls.
    /// </summary>
    private String[] clientRequestedAttrs;
    /// <summary>
    /// HasValue holds the output-all flag read by IsRawMode and set by ApplyConfig. Text holds the
    /// base namespace string that ExpandStep and ResolveNodes join with a node prefix.
    /// </summary>
    private MelmeTro.Formatters.CosFormatter.CosState outputFormatter;

		/// <summary>
		/// Reads the connection string's bytes through StringHelper.ReadInputBytes, decodes them to
		/// text and loads that text as XML. It then turns DefaultOutputAll on, so rows list every
		/// attribute unless attributes were requested.
		/// </summary>
		public static RssXmlCache Create(MIRORELContext context, String connectionString)
		{
			byte[] connectionStringContent = StringHelper.ReadInputBytes(context, connectionString);
			// The encoding is chosen by CryptoHelper2.SelectEncoding, and the decoded text is
			// passed unchanged to the constructor as XML.
			String cstr = CronMoment.DecodeText<Encoding>(CryptoHelper2.SelectEncoding('ȟ', 'ɥ'), connectionStringContent, 968, 913);
			RssXmlCache obj = new RssXmlCache(context, cstr);
			// ApplyConfig handles this key itself and does not forward it to the parser, so the
			// only effect is setting outputFormatter.HasValue.
			obj.ApplyConfig("DefaultOutputAll=true");
			return obj;
		}

		/// <summary>
		/// Parses document as JSON or XML and tests the conditions against it. It also gathers
		/// location and message values into one text. If a condition matched, it throws a
		/// FilterCondition3 carrying the location and that text, with the matching condition
		/// attached. Otherwise it returns the text, or defaultMessage when nothing was gathered.
		/// Any exception during parsing is swallowed, which leaves defaultMessage as the result.
		/// </summary>
		public static String ValidateRequest(String document, String docType, String defaultLocation, String defaultMessage, TypedStack<String> messagePaths, TypedStack<String> locationPaths, TypedStack<FilterCondition3> conditions) {
			// Ends as the last non-empty value read from locationPaths, or stays defaultLocation
			// when none is found.
			String location = defaultLocation;
			TextBuilder errors = new TextBuilder();
			FilterCondition3 ret = null;
			// Remembers which messages were already appended, so a text found under two message
			// paths appears only once.
			TypedStack<String> addedMessages = new TypedStack<String>();
			try {
				// An empty document or a null docType skips all parsing, so the method returns
				// defaultMessage and never throws a FilterCondition3.
				if (!StringHelper.IsNullOrEmpty(document) && docType != null) {
					// docType is normalised with GetPathPart before the substring tests. "json" is
					// tested first, so a type containing both words takes the JSON branch.
					docType = MelmeTro.includes.infoModal_rst.GetPathPart<string>(docType, 84, 99);
					if (TextSearch.IndexOfText<string, string>(docType, "json", 819, 835) > -1) {
						JsonDocumentWriter filter = new JsonDocumentWriter();
						filter.WriteDocument(document);
						if (conditions != null) {
							// Conditions are tried in stack order, and the first one whose path
							// exists and whose test passes is kept. Later conditions are not
							// examined.
							for (int i = 0; i < conditions.GetCount(); i++) {
								FilterCondition3 column = conditions.ReadAt(i);
								if (filter.HasKey(column.GetPath())) {
									// SetRootName moves the writer to the path, so that
									// GetQualifiedName returns the value stored there.
									filter.SetRootName(column.GetPath());
									String value = StringHelper.CleanText(filter.GetQualifiedName(), true);
									// The operator name is compared case-insensitively. "CONTAINS"
									// means a substring test, and any other operator falls through
									// to an equality test.
									if (StringHelper.EqualsIgnoreCase(column.GetOperator(), "CONTAINS")) {
										if (DsaSubjectKey.ContainsText<string, string>(value, column.GetValue(), 459, 428)) {
											ret = column;
											break;
										}
									} else {
										if (MelmeTro.unauth_rst.StringsEqual<string, string>(value, column.GetValue(), 50, 79)) {
											ret = column;
											break;
										}
									}
								}
							}
						}
						if (locationPaths != null) {
							// Each location path present in the document appends a bracketed form
							// of its value and updates location. With paths a and b holding "X"
							// and "Y", location ends as "Y".
							IEnumerator locations = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(locationPaths, 'ĺ', 317);
							try {
								while (locations.MoveNext()) {
									String path = (String)locations.Current;
									if (filter.HasKey(path)) {
										filter.SetRootName(path);
										String value = StringHelper.CleanText(filter.GetQualifiedName(), true);
										if (!StringHelper.IsNullOrEmpty(value)) {
											errors.Append(StringFormatter.FormatMessage<string, string, string>("[", value, "] ", ',', 0));
											location = value;
										}
									}
								}
							} finally {
								// Runs even when the loop throws, disposing the enumerator only if
								// it implements IDisposable.
								IDisposable disposable = locations as IDisposable;
								if (disposable != null) {
									disposable.Dispose();
								}
							}
						}
						if (messagePaths != null) {
							IEnumerator messages = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(messagePaths, 'ŋ', 332);
							try {
								while (messages.MoveNext()) {
									String path = (String)messages.Current;
									if (filter.HasKey(path)) {
										filter.SetRootName(path);
										String value = StringHelper.CleanText(filter.GetQualifiedName(), true);
										// Empty values and values already in addedMessages are
										// skipped.
										if (!(StringHelper.IsNullOrEmpty(value) || ResultSetAdapter.ProbeState<ArrayList, object>(addedMessages, value, 386, 423))) {
											// A space is appended if the value already ends with
											// "." and ". " otherwise. "Bad input" becomes "Bad
											// input. " and "Done." becomes "Done. ".
											errors.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(value, AuthenticatedAesStream.CheckSuffix<string, string>(value, ".", 227, 220) ? " " : ". ", 657, 'ʨ'));
											EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(addedMessages, value, 943, 'ι');
										}
									}
								}
							} finally {
								IDisposable disposable = messages as IDisposable;
								if (disposable != null) {
									disposable.Dispose();
								}
							}
						}
					} else if (TextSearch.IndexOfText<string, string>(docType, "xml", 891, 779) > -1) {
						// Follows the same steps as the JSON branch with XmlParser paths. Location
						// and message paths may also end in "@attribute".
						XmlParser filter = new XmlParser();
						filter.LoadXml(document);
						if (conditions != null) {
							for (int i = 0; i < conditions.GetCount(); i++) {
								FilterCondition3 column = conditions.ReadAt(i);
								if (filter.HasPath(column.GetPath())) {
									filter.SetPath(column.GetPath());
									String value = StringHelper.CleanText(filter.GetCurrentValue(), true);
									if (StringHelper.EqualsIgnoreCase(column.GetOperator(), "CONTAINS")) {
										if (DsaSubjectKey.ContainsText<string, string>(value, column.GetValue(), 553, 590)) {
											ret = column;
											break;
										}
									} else {
										if (MelmeTro.unauth_rst.StringsEqual<string, string>(value, column.GetValue(), 614, 539)) {
											ret = column;
											break;
										}
									}
								}
							}
						}
						if (locationPaths != null) {
							IEnumerator locations = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(locationPaths, 'ź', 381);
							try {
								while (locations.MoveNext()) {
									String path = (String)locations.Current;
									String nodePath = path;
									String attribute = null;
									// The path is split only when '@' is present and is not the
									// last character. "a/b@id" gives node "a/b" and attribute
									// "id", while "a/b@" is kept whole with no attribute.
									if (!(ResponseState.FindCharIndex<string>(path, '@', 'ƪ', 'Ɩ') <= -1 || !(ResponseState.FindCharIndex<string>(path, '@', 'Ɣ', 'ƨ') < ValueHelper.MeasureStringLength<string>(path, 100, 113) - 1))) {
										nodePath = ByteConverter.Substring(path, 0, ResponseState.FindCharIndex<string>(path, '@', 'ο', '\u0383'));
										attribute = ByteConverter.SubstringFrom(path, ResponseState.FindCharIndex<string>(path, '@', 'ą', 'Ĺ') + 1);
									}
									if (filter.HasPath(nodePath)) {
										filter.SetPath(nodePath);
										// XML values are trimmed with TrimText, while JSON values
										// go through CleanText.
										String value = "";
										if (attribute != null) {
											// Reads the named attribute of the node at nodePath
											// rather than its text.
											value = StringHelper.TrimText(filter.GetAttribute(attribute));
										} else {
											value = StringHelper.TrimText(filter.GetCurrentValue());
										}
										if (!StringHelper.IsNullOrEmpty(value)) {
											errors.Append(StringFormatter.FormatMessage<string, string, string>("[", value, "] ", 'Ȓ', 574));
											location = value;
										}
									}
								}
							} finally {
								IDisposable disposable = locations as IDisposable;
								if (disposable != null) {
									disposable.Dispose();
								}
							}
						}
						if (messagePaths != null) {
							IEnumerator messages = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(messagePaths, '̮', 809);
							try {
								while (messages.MoveNext()) {
									String path = (String)messages.Current;
									// Both the full path and, after splitting, its node part must
									// pass HasPath before a value is read.
									if (filter.HasPath(path)) {
										String nodePath = path;
										String attribute = null;
										if (!(ResponseState.FindCharIndex<string>(path, '@', 'ș', 'ȥ') <= -1 || !(ResponseState.FindCharIndex<string>(path, '@', 'Ƴ', 'Ə') < ValueHelper.MeasureStringLength<string>(path, 797, 776) - 1))) {
											nodePath = ByteConverter.Substring(path, 0, ResponseState.FindCharIndex<string>(path, '@', 'ƣ', 'Ɵ'));
											attribute = ByteConverter.SubstringFrom(path, ResponseState.FindCharIndex<string>(path, '@', '˂', '˾') + 1);
										}
										if (filter.HasPath(nodePath)) {
											filter.SetPath(nodePath);
											String value = "";
											if (attribute != null) {
												value = StringHelper.TrimText(filter.GetAttribute(attribute));
											} else {
												value = StringHelper.TrimText(filter.GetCurrentValue());
											}
											if (!(StringHelper.IsNullOrEmpty(value) || ResultSetAdapter.ProbeState<ArrayList, object>(addedMessages, value, 769, 804))) {
												// Same period rule as the JSON branch: "ok." gets "
												// " and "ok" gets ". ".
												errors.Append(String.Concat(value, value.EndsWith(".") ? " " : ". "));
												addedMessages.Add(value);
											}
										}
									}
								}
							} finally {
								IDisposable disposable = messages as IDisposable;
								if (disposable != null) {
									disposable.Dispose();
								}
							}
						}
					}
				}
			} catch (Exception) {
			}
			// defaultMessage is used only when no location or message text was appended.
			String output = defaultMessage;
			if (errors.Length > 0) {
				output = errors.ToString();
			}
			// A matched condition turns the result into an exception. The gathered text still
			// travels inside it as the message.
			if (ret != null) {
				FilterCondition3 err = new FilterCondition3(location, output);
				err.Attach(ret);
				throw err;
			}
			return output;
		}

		/// <summary>
		/// Sets the same defaults as the other constructors but leaves Context and Cache unset.
		/// Every parser accessor casts Cache, so a subclass must assign it or override those
		/// virtual accessors.
		/// </summary>
		protected internal RssXmlCache()
		{
		  outputFormatter = new MelmeTro.Formatters.CosFormatter.CosState();
		  clientRequestedAttrs = null;
		  bool tempOutputAll = false;
		  outputFormatter.HasValue = tempOutputAll;
		  // Becomes outputFormatter.Text. ExpandStep and ResolveNodes append a node prefix to it
		  // when they register a custom namespace for that prefix.
		  String tempBaseRawNamespace = "http://www.w3.org/XML/melmetro/namespace/";
		  outputFormatter.Text = tempBaseRawNamespace;
		}

		/// <summary>
		/// Loads cs as XML text into a memory-only parser with content caching, then positions it
		/// with SetPath("//"). The default requested attributes come from the context when there is
		/// one.
		/// </summary>
		public RssXmlCache(MIRORELContext context, String cs)
		{
		  outputFormatter = new MelmeTro.Formatters.CosFormatter.CosState();
		  clientRequestedAttrs = null;
		  bool tempOutputAll = false;
		  outputFormatter.HasValue = tempOutputAll;

		  String tempBaseRawNamespace = "http://www.w3.org/XML/melmetro/namespace/";
		  outputFormatter.Text = tempBaseRawNamespace;
			this.Context = context;

			Cache = new XmlParser();
			((XmlParser) Cache).SetMemoryOnly(true);
			((XmlParser) Cache).Config("CacheContent=true");
			((XmlParser) Cache).LoadXml(cs);
			// Positions the parser before any other call reads from it. This constructor tolerates
			// a null context, as the check below shows.
			SetPath("//");
			if (this.Context != null)
			{
				// The input item's attribute names listed under the attr# pattern become the
				// default clientRequestedAttrs, which turns raw mode off when any are present.
				clientRequestedAttrs = this.Context.GetInputItem().ListAttrs("attr#");
			}
		}

		/// <summary>
		/// Loads the file named by the "document" input without validation. Context is used before
		/// the null check below, so this constructor needs a non-null context.
		/// </summary>
		public RssXmlCache(MIRORELContext context)
		{
		  outputFormatter = new MelmeTro.Formatters.CosFormatter.CosState();
		  clientRequestedAttrs = null;
		  bool tempOutputAll = false;
		  outputFormatter.HasValue = tempOutputAll;

		  String tempBaseRawNamespace = "http://www.w3.org/XML/melmetro/namespace/";
		  outputFormatter.Text = tempBaseRawNamespace;
			this.Context = context;
			String document = this.Context.GetInput("document");

			Cache = new XmlParser();
			((XmlParser) Cache).SetMemoryOnly(true);
			((XmlParser) Cache).SetValidate(false);
			((XmlParser) Cache).Config("CacheContent=true");
			((XmlParser) Cache).LoadFile(document);
			if (this.Context != null)
			{
				clientRequestedAttrs = this.Context.GetInputItem().ListAttrs("attr#");
			}
		}

		/// <summary>
		/// Returns the text after the first ':'. "ns:title" gives "title", "a:b:c" gives "b:c", and
		/// a name without a colon comes back unchanged.
		/// </summary>
		public String StripPrefix(String rawnode)
		{
			int i = ResponseState.FindCharIndex<string>(rawnode, ':', 'ʽ', 'ʁ');
			String nstr;
			// Assuming the attribute has 'ns:' prefix
			if (i > -1) {
				nstr = ByteConverter.SubstringFrom(rawnode, i + 1);
			} else {
				nstr = rawnode;
			}
			return nstr;
		}

		/// <summary>
		/// Returns the attribute name with namespace resolved
		/// </summary>
		internal String BuildNamespacedPath(String attrName, String xpath)
		{
			// Joins xpath with the local name, inserting "/" only when xpath is non-empty and does
			// not already end with "/". ("/rss/channel", "dc:date") gives "/rss/channel/date",
			// ("/rss/", "dc:date") gives "/rss/date", and ("", "x:y") gives "y".
			String namespaceStr = StripPrefix(attrName);
			if (!(ValueHelper.MeasureStringLength<string>(xpath, 1022, 1003) <= 0 || AuthenticatedAesStream.CheckSuffix<string, string>(xpath, "/", 506, 453))) {
				namespaceStr = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", namespaceStr, 843, 'Ͳ');
			}
			attrName = xpath + namespaceStr;
			return attrName;
		}

		/// <summary>
		/// An empty filter or "*" admits every name. Otherwise the filter must equal, ignoring
		/// case, the full name, the name without its prefix, or the namespaced path. For example,
		/// filter "channel/title" admits "dc:title" under xpath "channel".
		/// </summary>
		internal bool IsNamespaceAllowed(String filtername, String attrName, String xpath)
		{
			if (ValueHelper.MeasureStringLength<string>(filtername, 621, 632) == 0 || MelmeTro.unauth_rst.StringsEqual<string, string>(filtername, "*", 577, 572)) {
				return true;
			}
			String shortAttrName = StripPrefix(attrName);
			return ByteConverter.EqualsOrdinalIgnoreCase(attrName, filtername) || ByteConverter.EqualsOrdinalIgnoreCase(shortAttrName, filtername) || ByteConverter.EqualsOrdinalIgnoreCase(filtername, BuildNamespacedPath(attrName, xpath));
		}

		/// <summary>
		/// Replaces each concrete path with the child paths that match one step. An empty step
		/// returns the list unchanged, which is how empty pieces from leading, doubled or trailing
		/// "/" disappear. An indexed step such as "item[2]" is appended without checking that the
		/// node exists. A plain step produces one "parent/step[n]" per matching child, with n
		/// counting from 1 within each parent.
		/// </summary>
		private ObjectStack2 ExpandStep(ObjectStack2 paths, String step)
		{
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(step, "", 257, 380)) {
				return paths;
			}
			bool nameFound = false;
			for (int i = 0; i < paths.GetCount(); i++) {
				String path = (String)paths.GetAt(i);
				SetPath(path);
				int childCount = CountItems();
				for (int child = 0; child < childCount; child++) {
					String prefix = GetNodeValue(child);
					String ns = GetNodeNamespace(child);
					String name = GetNodeName(child);
					// A child whose GetNodeValue text is non-empty and whose namespace is empty is
					// treated as prefixed. It gets a CustomNamespace setting built from that
					// prefix and outputFormatter.Text plus the prefix.
					if (!(StringHelper.IsNullOrEmpty(prefix) || !StringHelper.IsNullOrEmpty(ns))) {
						ApplyConfig(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new String[] { "CustomNamespace=", prefix, ":", outputFormatter.Text, prefix }, 569, 548));
					}
					// Records whether any child's name equals the step exactly. When one does,
					// prefixed names are not shortened in the second pass below.
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, step, 443, 454)) {
						nameFound = true;
					}
				}
			}
			ObjectStack2 result = new ObjectStack2();
			// Indexed step: each path gets the step appended, adding "/" only when needed. "/"
			// with "item[2]" gives "/item[2]".
			if (IsIndexedName(step)) {
				for (int i = 0; i < paths.GetCount(); i++) {
					String path = (String)paths.GetAt(i);
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(result, StringFormatter.FormatMessage<string, string, string>(path, AuthenticatedAesStream.CheckSuffix<string, string>(path, "/", 758, 713) ? "" : "/", step, '̩', 773), 991, 'ω');
				}
			} else {
				for (int i = 0; i < paths.GetCount(); i++) {
					String path = (String)paths.GetAt(i);
					// At the root, the result is the path, the step and "/", returned at once
					// without counting or checking. Because ExpandPath starts from ["/"] alone,
					// "rss" becomes "/rss/".
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(path, "/", 270, 371)) {
						path = StringFormatter.FormatMessage<string, string, string>(path, step, "/", '˫', 711);
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(result, path, 614, 'ɰ');
						return result;
					}
					SetPath(path);
					int childCount = CountItems();
					int index = 0;
					for (int child = 0; child < childCount; child++) {
						String name = GetNodeName(child);
						String prefix = GetNodeValue(child);
						String ns = GetNodeNamespace(child);
						// Only when no child matched exactly: a prefixed child whose namespace
						// equals outputFormatter.Text plus its prefix loses its prefix. That lets
						// "dc:creator" match the step "creator".
						if (!(nameFound || StringHelper.IsNullOrEmpty(prefix) || !MelmeTro.unauth_rst.StringsEqual<string, string>(ns, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(outputFormatter.Text, prefix, 436, 'ƍ'), 577, 572))) {
							name = ByteConverter.SubstringFrom(name, ResponseState.FindCharIndex<string>(name, ':', '˭', 'ˑ') + 1);
						}
						if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, step, 339, 302)) {
							// Only matching children advance the index. Children a, b, a with step
							// a give "a[1]" and "a[2]".
							index++;
							result.Add(String.Concat(path, AuthenticatedAesStream.CheckSuffix<string, string>(path, "/", 1013, 970) ? "" : "/", step, "[", index, "]"));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Splits xpath on "/" and expands from the single root path one step at a time. For
		/// "rss/channel/item" with two items, the result is "/rss/channel[1]/item[1]" and
		/// "/rss/channel[1]/item[2]". An empty intermediate list stays empty.
		/// </summary>
		private ObjectStack2 ExpandPath(String xpath)
		{
			String[] steps = ByteConverter.SplitOnSeparator(xpath, "/");
			ObjectStack2 paths = new ObjectStack2();
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(paths, "/", 838, '͐');
			for (int i = 0; i < steps.Length; i++) {
				paths = ExpandStep(paths, steps[i]);
			}
			return paths;
		}

		/// <summary>
		/// Lists the indexed child paths under every expansion of xpath. An empty childName takes
		/// all children, and otherwise names are compared ignoring case. For "/" it returns the
		/// parser's own current path after moving there.
		/// </summary>
		public ObjectStack2 ResolveNodes(String xpath, String childName)
		{
			ObjectHashtable counts = new ObjectHashtable();
			ObjectStack2 result = new ObjectStack2();
			String path = xpath;
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, "/", 78, 51)) {
				SetPath(xpath);
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(result, GetCurrentPath(), 282, 'Č');
				return result;
			}
			if (path == null) {
				path = "";
			}
			ObjectStack2 parents = ExpandPath(path);
			for (int i = 0; i < parents.GetCount(); i++) {
				// Counts restart for each parent, so children a, b, a under every parent give
				// "a[1]", "b[1]" and "a[2]".
				ConnectionObserver.ResetTable<Hashtable>(counts, 276, 328);
				path = (String)parents.GetAt(i);
				SetPath(path);
				// An indexed childName is appended to each parent without checking that the child
				// exists.
				if (IsIndexedName(childName)) {
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(result, StringFormatter.FormatMessage<string, string, string>(path, "/", childName, 'ȃ', 559), 281, 'ď');
				} else {
					bool endsWithSlash = AuthenticatedAesStream.CheckSuffix<string, string>(path, "/", 382, 321);
					int childCount = CountItems();
					for (int child = 0; child < childCount; child++) {
						String prefix = GetNodeValue(child);
						String ns = GetNodeNamespace(child);
						if (!(StringHelper.IsNullOrEmpty(prefix) || !StringHelper.IsNullOrEmpty(ns))) {
							// Same namespace registration as in ExpandStep, so later steps can
							// match prefixed names.
							ApplyConfig(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new String[] { "CustomNamespace=", prefix, ":", outputFormatter.Text, prefix }, 293, 312));
						}
						String name = GetNodeName(child);
						if (StringHelper.IsNullOrEmpty(childName) || ByteConverter.EqualsOrdinalIgnoreCase(childName, name)) {
							int count;
							if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(counts, name, 294, 281)) {
								// Counts are kept as strings in the table and parsed back with
								// IntParser. The first occurrence stores the text built from ""
								// and 1.
								counts.Put(name, ColumnVisitor.ConcatToString<object, object>("", 1, 1017, 949));
							} else {
								count = IntParser.Parse<string>((String)counts.Get(name), 'Ĕ', 299);
								count++;
								counts.Put(name, ColumnVisitor.ConcatToString<object, object>("", count, 919, 987));
							}
							count = IntParser.Parse<string>((String)counts.Get(name), 'ũ', 342);
							String basePath = path;
							// "/" is inserted only when the parent path does not already end with
							// one.
							if (!endsWithSlash) {
								basePath = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(basePath, "/", 551, 'Ȟ');
							}
							result.Add(String.Concat(basePath, name, "[", count, "]"));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true only when the last step ends in "[n]" and n parses as an integer.
		/// "/a/item[3]" gives true, while "item[x]", "item" and "[]" give false. Only a leading "/"
		/// longer than one character causes the last step to be split off.
		/// </summary>
		public bool IsIndexedName(String xpath)
		{
			bool isIndexed = false;
			String name = xpath;
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(xpath, "/", 746, 706) && ValueHelper.MeasureStringLength<string>(xpath, 229, 240) > 1) {
				name = ByteConverter.SubstringFrom(xpath, MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(xpath, '/', 171, 151) + 1);
			}
			int bracket = ResponseState.FindCharIndex<string>(name, '[', 'd', 'X');
			// The length check rejects a name of two characters or fewer, so at least one
			// character must sit between the brackets.
			if (!(bracket <= -1 || !AuthenticatedAesStream.CheckSuffix<string, string>(name, "]", 269, 306) || !(ValueHelper.MeasureStringLength<string>(name, 13, 24) > 2))) {
				// The text between '[' and the closing ']' is only test-parsed. A FormatException
				// marks the name as not indexed.
				String index = ByteConverter.Substring(name, bracket + 1, ValueHelper.MeasureStringLength<string>(name, 357, 368) - 1);
				bool isNumber = true;
				try {
					IntParser.Parse<string>(index, '̀', 895);
				} catch (FormatException) {
					isNumber = false;
				}
				if (isNumber) {
					isIndexed = true;
				}
			}
			return isIndexed;
		}

		/// <summary>
		/// Cuts xpath at its last '/'. "/a/b" gives "/a", while "/a" and "a" come back unchanged
		/// because the cut happens only when the slash index is above 0.
		/// </summary>
		private String ParentPath(String xpath)
		{
			String parent = xpath;
			int slash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(xpath, '/', 978, 1006);
			if (slash > 0) {
				parent = ByteConverter.Substring(xpath, 0, slash);
			}
			return parent;
		}

		/// <summary>
		/// Counts the children of whichever node the parser is currently on, so the result depends
		/// on the last SetPath.
		/// </summary>
		public int GetItemCount()
		{
			return CountItems();
		}

		public ObjectStack2 GetItemNodes()
		{
			// The "item" input is used as the xpath for LoadNodes, so clientRequestedAttrs and raw
			// mode shape the rows.
			return LoadNodes(Context.GetInput("item"));
		}

		/// <summary>
		/// Keeps, in their original order, the LoadNodes rows that have filterAttr and whose value
		/// ValuesEqual reports equal to filterValue.
		/// </summary>
		public ObjectStack2 FilterByAttribute(String xpath, String filterAttr, String filterValue)
		{
			ObjectStack2 results = new ObjectStack2();
			ObjectStack2 unfiltered = LoadNodes(xpath);
			for (int i = 0; i < unfiltered.GetCount(); i++) {
				ObjectHashtable current = (ObjectHashtable)unfiltered.ReadAt(i);
				if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(current, filterAttr, 674, 669) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(current.Get(filterAttr), filterValue, 325, 314)) {
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(results, current, 991, 'ω');
				}
			}
			return results;
		}

		/// <summary>
		/// A non-null filter replaces clientRequestedAttrs for this call and every later one, and
		/// it also turns raw mode off. A null filter keeps the current list.
		/// </summary>
		public ObjectStack2 LoadWithAttributes(String xpath, String[] attrFilter)
		{
			if (attrFilter != null) {
				clientRequestedAttrs = attrFilter;
			}
			return LoadNodes(xpath);
		}

		/// <summary>
		/// Builds one row per expanded path. Requested attributes come first, then all attributes
		/// when in raw mode, then each rawxml# input as name="value" text. Only when no attributes
		/// are requested does it add child element values, flattened with underscore-joined keys.
		/// An exception stops the loop and returns the rows completed before it.
		/// </summary>
		public ObjectStack2 LoadNodes(String xpath)
		{
			ObjectStack2 rowSet = new ObjectStack2();
			try {
				ObjectStack2 selectedRows = ExpandPath(xpath);
				for (int rowSetIndex = 0; rowSetIndex < selectedRows.GetCount(); rowSetIndex++) {
					String rowPath = (String)selectedRows.GetAt(rowSetIndex);
					ObjectHashtable row = new ObjectHashtable();
					if (clientRequestedAttrs != null) {
						for (int attribute = 0; attribute < clientRequestedAttrs.Length; attribute++) {
							// AddNodeValue moves the parser, so the row node is selected again
							// before each requested attribute.
							SetPath(rowPath);
							AddNodeValue(rowPath, clientRequestedAttrs[attribute], false, attribute, row);
						}
					}
					if (IsRawMode()) {
						SetPath((String)selectedRows.GetAt(rowSetIndex));
						// In raw mode, "@" makes every attribute of the row node match, each
						// stored under its own name.
						AddNodeValue(rowPath, "@", false, 0, row);
					}
					// Context is dereferenced here, so LoadNodes needs a context. Each input named
					// by rawxml# supplies an attribute path, read with raw set to true.
					String[] rawNames = Context.GetInputItem().ListAttrs("rawxml#");
					for (int attribute = 0; attribute < rawNames.Length; attribute++) {
						AddNodeValue((String)selectedRows.GetAt(rowSetIndex), Context.GetInput(rawNames[attribute]), true, attribute, row);
					}
					// Child values are gathered only when no attributes were requested. With
					// requested attributes a row holds just those, plus rss:title.
					if (!(clientRequestedAttrs != null && clientRequestedAttrs.Length != 0)) {
						SetPath((String)selectedRows.GetAt(rowSetIndex));
						ObjectStack2 children = ResolveNodes((String)selectedRows.GetAt(rowSetIndex), "");
						if (children.GetCount() > 0) {
							for (int i = 0; i < children.GetCount(); i++) {
								SetPath((String)children.GetAt(i));
								if (CountItems() > 0) {
									// A child that has children of its own is flattened
									// recursively, with its name as the key prefix.
									CollectChildValues(ResolveNodes((String)children.GetAt(i), ""), GetCurrentName(), clientRequestedAttrs, row);
								} else {
									if (IsRawMode()) {
										// In raw mode, a leaf child's attributes are stored with
										// its name and "_" in front. For example, <title
										// lang="en"> gives the key "title_lang".
										AddNodeValue((String)children.GetAt(i), StringFormatter.FormatMessage<string, string, string>("@", GetCurrentName(), "_", '϶', 986), false, 0, row);
									}
									// ResolveInputValue drops namespace prefixes and applies map:*
									// overrides to the key.
									String key = ResolveInputValue(Context, GetCurrentName());
									String value = GetCurrentValue();
									if (value != null) {
										// A repeated key turns into a list. "a" then "b" becomes
										// ObjectStack2 ["a","b"], and a third value is appended to
										// that list.
										if (row.Get(key) != null) {
											if (row.Get(key) is String) {
												ObjectStack2 values = new ObjectStack2();
												EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, row.Get(key), 807, '̱');
												EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, value, 200, 'Þ');
												row.Put(key, values);
											} else if (row.Get(key) is ObjectStack2) {
												EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((ObjectStack2)row.Get(key), value, 100, 'r');
											}
										} else {
											row.Put(key, value);
										}
									}
								}
							}
						} else {
							// A row node without children stores its own non-empty value under its
							// own name.
							if (!StringHelper.IsNullOrEmpty(GetCurrentValue())) {
								row.Put(GetCurrentName(), GetCurrentValue());
							}
						}
					}
					// Merge the row into our rowset
					if (row.GetCount() > 0) {
						// Only rows that already hold an entry are kept, and their rss:title is
						// set to the row path, replacing any value under that key.
						row.Put("rss:title", (String)selectedRows.GetAt(rowSetIndex));
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(rowSet, row, 881, 'ͧ');
					}
				}
			} catch (Exception) {
			}
			return rowSet;
		}

		/// <summary>
		/// Returns the node's outer markup with xmlns declarations inserted before the first
		/// '&gt;'. A key from GetRootValues gives " xmlns:key='value'", and a null or empty key
		/// gives a default " xmlns='value'". Head "&lt;feed" and key dc produce "&lt;feed
		/// xmlns:dc='…'&gt;…".
		/// </summary>
		public String BuildNamespaceDeclarations(String xpath)
		{
			SetPath(xpath);
			String outer = GetOuterText();
			int end = ResponseState.FindCharIndex<string>(outer, '>', '0', '\u000C');
			String head = ByteConverter.Substring(outer, 0, end);
			String tail = ByteConverter.SubstringFrom(outer, end);
			ObjectHashtable namespaces = GetRootValues();
			ArrayListEnumerator keys = namespaces.GetKeyList();
			String declarations = "";
			while (keys.HasNext()) {
				String key = (String)keys.Next();
				if (key != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(key, "", 79, 50)) {
					declarations = StringJoiner.Concat(new object[] { declarations, " xmlns:", key, "='", namespaces.Get(key), "'" }, 'ϔ', 989);
				} else {
					declarations = StringJoiner.Concat(new object[] { declarations, " xmlns='", namespaces.Get(key), "'" }, '˄', 717);
				}
			}
			return head + declarations + tail;
		}

		/// <summary>
		/// Attributes of the node at xpath, keyed by name. A later attribute with the same name
		/// overwrites an earlier one.
		/// </summary>
		public ObjectHashtable ReadAttributes(String xpath)
		{
			ObjectHashtable attributes = new ObjectHashtable();
			SetPath(xpath);
			int noOfAttributes = GetAttributeCount();
			for (int attributeIndex = 0; attributeIndex < noOfAttributes; attributeIndex++) {
				attributes.Put(GetAttributeName(attributeIndex), GetAttributeValue(attributeIndex));
			}
			return attributes;
		}

		/// <summary>
		/// Maps the name to the value at each index below GetTotalNodes, plus one entry keyed by
		/// GetRawText holding GetInnerXml. Same-named entries overwrite earlier ones.
		/// </summary>
		public ObjectHashtable GetRootValues()
		{
			ObjectHashtable values = new ObjectHashtable();
			int total = GetTotalNodes();
			for (int i = 0; i < total; i++) {
				values.Put(GetNameAt(i), GetValueAt(i));
			}
			values.Put(GetRawText(), GetInnerXml());
			return values;
		}

		/// <summary>
		/// Flattens a subtree into row. Each leaf's key is the chain of ancestor names joined by
		/// "_", passed through ResolveInputValue. With parentName "author",
		/// &lt;name&gt;X&lt;/name&gt; is stored as "author_name" = "X", and a deeper
		/// &lt;contact&gt;&lt;mail/&gt; gives "author_contact_mail".
		/// </summary>
		private void CollectChildValues(ObjectStack2 nodes, String parentName, String[] attrNames, ObjectHashtable row)
		{
			String prefix = "";
			if (!StringHelper.IsNullOrEmpty(parentName)) {
				prefix = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(parentName, "_", 623, 'ɖ');
			}
			for (int i = 0; i < nodes.GetCount(); i++) {
				SetPath((String)nodes.GetAt(i));
				if (IsRawMode()) {
					AddNodeValue((String)nodes.GetAt(i), ParameterHandlerBase.ConcatStrings<string, string, string, string>("@", prefix, GetCurrentName(), "_", 'ˣ', 714), false, 0, row);
				}
				// Recursing passes prefix plus the current name, so the chain keeps growing one
				// level at a time.
				if (CountItems() > 0) {
					CollectChildValues(ResolveNodes((String)nodes.GetAt(i), ""), MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, GetCurrentName(), 177, '\u0088'), attrNames, row);
				} else {
					String key = ResolveInputValue(Context, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, GetCurrentName(), 328, 'ű'));
					String value = GetCurrentValue();
					if (value != null) {
						if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(row, key, 364, 339)) {
							if (row.Get(key) is String) {
								ObjectStack2 values = new ObjectStack2();
								EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, row.Get(key), 194, 'Ô');
								EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, value, 987, 'ύ');
								row.Put(key, values);
							} else {
								ObjectStack2 values = (ObjectStack2)row.Get(key);
								EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, value, 287, 'ĉ');
							}
						} else {
							row.Put(key, value);
						}
					}
				}
			}
		}

		private bool AddNodeValue(String rowPath, String attrPath, bool raw, int attrIndex, ObjectHashtable row)
		{
			ObjectStack2 nodes = null;
			String path = attrPath;
			String value = null;
			bool found = false;
			String prefix = "";
			String name = "";
			// A path without '@' gets a leading "/", so "title" becomes "/title" and goes to the
			// second branch.
			if (ResponseState.FindCharIndex<string>(attrPath, '@', 'ǂ', 'Ǿ') == -1) {
				attrPath = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(attrPath, "/", 481, 457) ? attrPath : MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", attrPath, 914, 'Ϋ');
			}
			SetPath(rowPath);
			if (ResponseState.FindCharIndex<string>(attrPath, '/', 'ɵ', 'ɉ') == -1) {
				int at = ResponseState.FindCharIndex<string>(attrPath, '@', '˦', '˚');
				attrPath = ByteConverter.SubstringFrom(attrPath, at + 1);
				// "@dc:date" gives prefix "dc" and name "date", while "@id" gives prefix "" and
				// name "id".
				String[] parts = StringHelper.Split(attrPath, ':');
				if (parts.Length > 1) {
					prefix = parts[0];
					name = parts[1];
				} else {
					prefix = "";
					name = parts[0];
				}
				// In raw mode every attribute matches and prefix takes the name part. Keys are
				// therefore that text followed by the attribute name, which with "@" alone is the
				// bare attribute name.
				if (IsRawMode()) {
					prefix = name;
				}
				for (int attributeIndex = 0; attributeIndex < GetAttributeCount(); attributeIndex++) {
					String attrName = GetAttributeName(attributeIndex);
					if ((MelmeTro.unauth_rst.StringsEqual<string, string>(GetAttributeNamespace(attributeIndex), prefix, 1, 124) && MelmeTro.unauth_rst.StringsEqual<string, string>(GetAttributeName(attributeIndex), name, 384, 509)) || IsRawMode()) {
						value = GetAttributeValue(attributeIndex);
						name = attrName;
						found = true;
						// With a context and raw off, the key goes through ResolveInputValue. A
						// non-empty attrname input at attrIndex then overrides it.
						if (!(raw || Context == null)) {
							name = ResolveInputValue(Context, name);
							if (!StringHelper.IsNullOrEmpty(Context.GetInput("attrname", attrIndex))) {
								name = Context.GetInput("attrname", attrIndex);
							}
						}
						if (IsRawMode()) {
							name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, name, 284, 'ĥ');
						}
						// In raw mode the key passes through ToKeyName and the value becomes the
						// text name="value".
						if (raw) {
							name = StringHelper.ToKeyName(name);
							value = ParameterHandlerBase.ConcatStrings<string, string, string, string>(name, "=\"", value, "\"", 'ǝ', 500);
						}
						// A key seen before becomes a list of values, as in LoadNodes.
						if (row.Get(name) != null) {
							if (row.Get(name) is String) {
								ObjectStack2 values = new ObjectStack2();
								EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, row.Get(name), 480, 'Ƕ');
								EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, value, 326, 'Ő');
								row.Put(name, values);
							} else if (row.Get(name) is ObjectStack2) {
								EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((ObjectStack2)row.Get(name), value, 656, 'ʆ');
							}
						} else {
							row.Put(name, value);
						}
						// Outside raw mode only the first matching attribute is taken.
						if (!IsRawMode()) {
							break;
						}
					}
				}
			} else {
				// For "link/@href", lastStep is "@href", name is "href" and path is cut to "link".
				// A last step without '@' reads element values instead.
				String lastStep = ByteConverter.SubstringFrom(attrPath, MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(attrPath, '/', 57, 5) + 1);
				bool isAttribute = true;
				int at = ResponseState.FindCharIndex<string>(lastStep, '@', '`', '\\');
				if (at > -1) {
					name = ByteConverter.SubstringFrom(lastStep, at + 1);
					path = ByteConverter.Substring(path, 0, MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '/', 576, 636));
					String[] parts = StringHelper.Split(name, ':');
					if (parts.Length > 1) {
						prefix = parts[0];
						name = parts[1];
					} else {
						prefix = "";
						name = parts[0];
					}
				} else {
					isAttribute = false;
				}
				// Trimming a trailing "/" from rowPath and a leading "/" from path means the join
				// below uses exactly one slash.
				if (AuthenticatedAesStream.CheckSuffix<string, string>(rowPath, "/", 547, 540)) {
					rowPath = ByteConverter.Substring(rowPath, 0, ValueHelper.MeasureStringLength<string>(rowPath, 291, 310) - 1);
				}
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(path, "/", 599, 639)) {
					path = ByteConverter.SubstringFrom(path, 1);
				}
				// "/rss/channel[1]/item[2]" joined with "link" expands to every
				// "…/item[2]/link[n]".
				String fullPath = StringFormatter.FormatMessage<string, string, string>(rowPath, "/", path, ']', 113);
				nodes = ExpandPath(fullPath);
				bool renamed = false;
				String newName = "";
				// The rename is decided once for all matched nodes. It applies when
				// ResolveInputValue changes the name or an attrname input exists at attrIndex.
				if (!(raw || Context == null)) {
					String resolved = ResolveInputValue(Context, name);
					if (!MelmeTro.unauth_rst.StringsEqual<string, string>(resolved, name, 181, 200)) {
						newName = resolved;
						renamed = true;
					}
					String inputName = Context.GetInput("attrname", attrIndex);
					if (!StringHelper.IsNullOrEmpty(inputName)) {
						newName = inputName;
						renamed = true;
					}
				}
				for (int i = 0; i < nodes.GetCount(); i++) {
					SetPath((String)nodes.GetAt(i));
					if (isAttribute) {
						for (int attributeIndex = 0; attributeIndex < GetAttributeCount(); attributeIndex++) {
							if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetAttributeNamespace(attributeIndex), prefix, 136, 245) && MelmeTro.unauth_rst.StringsEqual<string, string>(GetAttributeName(attributeIndex), name, 228, 153)) {
								value = GetAttributeValue(attributeIndex);
								found = true;
								if (raw) {
									name = StringHelper.ToKeyName(name);
									value = ParameterHandlerBase.ConcatStrings<string, string, string, string>(name, "=\"", value, "\"", '͇', 878);
								}
								break;
							}
						}
					} else {
						// An element gives its value, or its outer markup in raw mode.
						value = GetCurrentValue();
						if (raw) {
							value = GetOuterText();
						}
					}
					// The default key is the original attribute path without one leading "@" or
					// "/", passed through ToKeyName. "/title" becomes ToKeyName("title").
					String key = StringHelper.ToKeyName(StripLeadingMarker(attrPath));
					if (renamed) {
						key = newName;
					}
					// Values from several matched nodes collect into one list under the same key.
					if (row.Get(key) != null) {
						if (row.Get(key) is String) {
							ObjectStack2 values = new ObjectStack2();
							values.Add(row.Get(key));
							values.Add(value);
							row.Put(key, values);
						} else if (row.Get(key) is ObjectStack2) {
							((ObjectStack2)row.Get(key)).Add(value);
						}
					} else {
						row.Put(key, value);
					}
				}
			}
			return found;
		}

		public int CountNodes(String xpath)
		{
			// Counts the indexed paths that ExpandPath produces.
			return ExpandPath(xpath).GetCount();
		}

		public String GetText(String xpath)
		{
			// Moves the parser to xpath and returns that node's outer markup.
			SetPath(xpath);
			return GetOuterText();
		}

		/// <summary>
		/// Accepts exactly one "key=value". "a" and "a=b=c" throw ArgumentException. A key that
		/// normalises to "defaultoutputall" sets the output-all flag, and a MIRORELException from
		/// parsing the value turns the flag off. Any other setting is passed unchanged to the
		/// parser's Config.
		/// </summary>
		public void ApplyConfig(String config)
		{
			String[] parts = StringHelper.Split(config, '=');
			if (parts.Length != 2) {
				throw new ArgumentException("The config must be a key-value pair.");
			}
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(parts[0], 668, 683), "defaultoutputall", 585, 564)) {
				try {
					bool tempOutputAll = execmodel.SelectStatement.ParseBoolFlag<string>(parts[1], 'N', 122);
					outputFormatter.HasValue = tempOutputAll;
				} catch (MIRORELException) {
					bool tempOutputAll2 = false;
					outputFormatter.HasValue = tempOutputAll2;
				}
			} else {
				((XmlParser) Cache).Config(config);
			}
		}

		public bool IsRawMode()
		{
			// True only when output-all is on and no attributes are requested. After Create, attr#
			// inputs on the context are enough to make it false.
			return outputFormatter.HasValue && (clientRequestedAttrs == null || clientRequestedAttrs.Length == 0);
		}

		public String GetValue(String xpath, String attrName)
		{
			// Same as ResolveValue with an empty third argument, which ResolveValue does not read.
			return ResolveValue(xpath, attrName, "");
		}

		public String ResolveValue(String xpath, String attrName, String reserved)
		{
			String result = "";
			String prefix = null;
			String name = null;
			ObjectStack2 matches = new ObjectStack2();
			// A non-null attrName replaces clientRequestedAttrs with one "@"-prefixed entry, and
			// this lasts beyond the call.
			if (attrName != null) {
				clientRequestedAttrs = new String[1];
				if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(attrName, "@", 514, 554)) {
					attrName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("@", attrName, 997, 'Ϝ');
				}
				clientRequestedAttrs[0] = attrName;
			}
			if (TextSearch.IndexOfText<string, string>(xpath, "[@", 795, 875) > -1) {
				String basePath = ByteConverter.Substring(xpath, 0, TextSearch.IndexOfText<string, string>(xpath, "[@", 953, 969));
				name = ByteConverter.SubstringFrom(xpath, TextSearch.IndexOfText<string, string>(xpath, "[@", 843, 827) + 2);
				// "/feed/entry[@id='7']" gives basePath "/feed/entry" and valueReq "7". The slice
				// starts two characters after '=', skipping the quote, and stops before the quote
				// ahead of ']'. name then becomes "id".
				String valueReq = ByteConverter.Substring(name, ResponseState.FindCharIndex<string>(name, '=', 'Ɖ', 'Ƶ') + 2, ResponseState.FindCharIndex<string>(name, ']', 'Ƞ', 'Ȝ') - 1);
				name = ByteConverter.Substring(name, 0, ResponseState.FindCharIndex<string>(name, '=', 'ȫ', 'ȗ'));
				String[] temp = clientRequestedAttrs;
				// The filter attribute is put first and any requested attributes follow, so
				// LoadNodes reads it for every row.
				clientRequestedAttrs = new String[temp.Length + 1];
				clientRequestedAttrs[0] = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("@", name, 187, '\u0082');
				for (int i = 1; i < clientRequestedAttrs.Length; i++) {
					clientRequestedAttrs[i] = temp[i - 1];
				}
				ObjectStack2 xmlRows = LoadNodes(basePath);
				for (int rowsIndex = 0; rowsIndex < xmlRows.GetCount(); rowsIndex++) {
					ObjectHashtable hashtable = (ObjectHashtable)xmlRows.ReadAt(rowsIndex);
					if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(hashtable, name, 407, 424) && MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(hashtable.Get(name), valueReq, 277, 362)) {
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(matches, hashtable, 271, 'ę');
					}
				}
			} else {
				if (!StringHelper.IsNullOrEmpty(attrName)) {
					String[] parts = StringHelper.Split(attrName, ':');
					if (parts.Length > 1) {
						prefix = parts[0];
						if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(prefix, "@", 805, 781)) {
							prefix = ByteConverter.SubstringFrom(prefix, 1);
						}
						name = parts[1];
					} else {
						prefix = "";
						name = parts[0];
					}
				}
				// HasXPath is checked before SetPath, so a missing node gives "" and the parser
				// does not move.
				if (!HasXPath(xpath)) {
					return "";
				}
				SetPath(xpath);
				if (StringHelper.IsNullOrEmpty(attrName)) {
					result = GetCurrentValue();
				} else {
					int noOfAttributes = GetAttributeCount();
					for (int attributeIndex = 0; attributeIndex < noOfAttributes; attributeIndex++) {
						// The attribute's namespace must equal the prefix, "" when unprefixed. Its
						// name may match with or without a leading "@".
						if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetAttributeNamespace(attributeIndex), prefix, 840, 821) && (MelmeTro.unauth_rst.StringsEqual<string, string>(GetAttributeName(attributeIndex), name, 840, 821) || MelmeTro.unauth_rst.StringsEqual<string, string>(GetAttributeName(attributeIndex), StripLeadingMarker(name), 403, 494))) {
							return GetAttributeValue(attributeIndex);
						}
					}
				}
			}
			int matchCount = matches.GetCount();
			// Every matching row that has the key overwrites result, so the last row wins. When no
			// row matches, result stays "".
			for (int i = 0; i < matchCount; i++) {
				ObjectHashtable row = (ObjectHashtable)matches.ReadAt(i);
				ArrayListEnumerator keys = row.GetKeyList();
				while (keys.HasNext()) {
					String key = (String)keys.Next();
					if (!StringHelper.IsNullOrEmpty(attrName) && (key.Equals(attrName) || key.Equals(StripLeadingMarker(attrName)))) {
						result = (String)row.Get(key);
						break;
					}
				}
			}
			return result ?? "";
		}

		private String StripLeadingMarker(String name)
		{
			// Removes one leading "@" or "/": "@id" gives "id", "/a" gives "a", and "//a" gives
			// "/a".
			return MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "@", 592, 632) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "/", 777, 801) ? ByteConverter.SubstringFrom(name, 1) : name;
		}

		/// <summary>
		/// With no Context on the instance, returns name unchanged. Otherwise the namespace prefix
		/// is dropped from each "_"-separated part, so "dc:creator_foaf:name" becomes
		/// "creator_name". A map:* input whose key, after its first four characters, matches the
		/// original name under GetPathPart then replaces the result with that input's value. Inputs
		/// are read from the context argument.
		/// </summary>
		public String ResolveInputValue(MIRORELContext context, String name)
		{
			if (this.Context == null) {
				return name;
			}
			String result = "";
			String[] parts = StringHelper.Split(name, '_');
			for (int i = 0; i < parts.Length; i++) {
				String[] segments = StringHelper.Split(parts[i], ':');
				if (i > 0) {
					result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "_", 61, '\u0004');
				}
				result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, segments[segments.Length - 1], 984, 'ϡ');
			}
			ObjectHashtable mappings = CollectInputs(context, new String[] { "map:*" });
			ArrayListEnumerator keys = mappings.GetKeyList();
			while (keys.HasNext()) {
				String key = (String)keys.Next();
				// The first four characters are the length of "map:", the pattern the keys were
				// listed under. Comparison uses the original name, prefixes included.
				if (!(name == null || key == null || !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 527, 568), MelmeTro.includes.infoModal_rst.GetPathPart<string>(ByteConverter.SubstringFrom(key, 4), 102, 81), 163, 222))) {
					result = (String)mappings.Get(key);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// For each pattern, reads every input name that ListAttrs returns together with its value.
		/// A name listed by a later pattern overwrites the earlier entry.
		/// </summary>
		public static ObjectHashtable CollectInputs(MIRORELContext context, String[] attrPatterns)
		{
			ObjectHashtable inputs = new ObjectHashtable();
			for (int i = 0; i < attrPatterns.Length; i++) {
				String[] names = context.GetInputItem().ListAttrs(attrPatterns[i]);
				for (int j = 0; j < names.Length; j++) {
					String name = names[j];
					String value = context.GetInput(name);
					inputs.Put(name, value);
				}
			}
			return inputs;
		}

		public void SetAttributeNames(String[] attrNames)
		{
			// Replaces the requested attributes, which controls IsRawMode and what LoadNodes puts
			// in each row.
			clientRequestedAttrs = attrNames;
		}

		public void SetOutputFromResponse(String outputName, String xmlPath, String attrname)
		{
			if (Cache == null) {
				throw new LocalizedException("Internal error. xmlDoc must be initialized before calling GetValueFromResponse.");
			}
			// The whole body is skipped when the output item carries an "attrName" attribute.
			if (Context == null || Context.GetOutputItem().GetAttr("attrName") == null) {
				if (!StringHelper.IsNullOrEmpty(attrname)) {
					clientRequestedAttrs = new String[1];
					if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(attrname, "@", 804, 780)) {
						attrname = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("@", attrname, 48, '\t');
					}
					clientRequestedAttrs[0] = attrname;
				}
				// Parses the "[@name='v']" predicate the same way as ResolveValue and puts the
				// filter attribute first in clientRequestedAttrs.
				if (TextSearch.IndexOfText<string, string>(xmlPath, "[@", 618, 538) > -1) {
					try {
						String basePath = ByteConverter.Substring(xmlPath, 0, TextSearch.IndexOfText<string, string>(xmlPath, "[@", 894, 782));
						String filterAttrName = ByteConverter.SubstringFrom(xmlPath, TextSearch.IndexOfText<string, string>(xmlPath, "[@", 106, 26) + 2);
						String valueReq = ByteConverter.Substring(filterAttrName, ResponseState.FindCharIndex<string>(filterAttrName, '=', 'ĺ', 'Ć') + 2, ResponseState.FindCharIndex<string>(filterAttrName, ']', 'ý', 'Á') - 1);
						filterAttrName = ByteConverter.Substring(filterAttrName, 0, ResponseState.FindCharIndex<string>(filterAttrName, '=', 'J', 'v'));
						String[] temp = clientRequestedAttrs;
						clientRequestedAttrs = new String[temp.Length + 1];
						clientRequestedAttrs[0] = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("@", filterAttrName, 984, 'ϡ');
						for (int i = 1; i < clientRequestedAttrs.Length; i++) {
							clientRequestedAttrs[i] = temp[i - 1];
						}
						ObjectStack2 xmlRows = LoadNodes(basePath);
						for (int rowsIndex = 0; rowsIndex < xmlRows.GetCount(); rowsIndex++) {
							ObjectHashtable hashtable = (ObjectHashtable)xmlRows.ReadAt(rowsIndex);
							if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(hashtable, filterAttrName, 162, 157)) {
								bool matches = false;
								// A value that became a list is compared through its first element
								// only.
								if (hashtable.Get(filterAttrName) is String) {
									matches = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(hashtable.Get(filterAttrName), valueReq, 1017, 902);
								} else if (hashtable.Get(filterAttrName) is ObjectStack2) {
									matches = MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(((ObjectStack2)hashtable.Get(filterAttrName)).ReadAt(0), valueReq, 770, 893);
								}
								if (matches) {
									if (StringHelper.IsNullOrEmpty(attrname)) {
										// With no attrname, the row at position n is assumed to be
										// basePath[n], counting from 1, and that node's value is
										// output.
										SetPath(StringJoiner.Concat(new object[] { basePath, "[", rowsIndex + 1, "]" }, 'ľ', 311));
										Context.SetOutput(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(outputName, "#", 705, '˸'), GetCurrentValue());
									} else if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(hashtable, StripLeadingMarker(attrname), 537, 550)) {
										String value = (String)hashtable.Get(StripLeadingMarker(attrname));
										Context.SetOutput(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(outputName, "#", 506, 'ǃ'), value);
									}
								}
							}
						}
					} catch (Exception) {
					}
				} else {
					try {
						// "/rss/channel/title" splits into parent "/rss/channel" and child
						// "title". ResolveNodes then lists every title[n] under every channel.
						int slash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(xmlPath, '/', 314, 262);
						String parentPath = ByteConverter.Substring(xmlPath, 0, slash);
						String childName = ByteConverter.SubstringFrom(xmlPath, slash + 1);
						SetPath(parentPath);
						ObjectStack2 xmlRows = ResolveNodes(parentPath, childName);
						for (int rowsIndex = 0; rowsIndex < xmlRows.GetCount(); rowsIndex++) {
							SetPath((String)xmlRows.GetAt(rowsIndex));
							if (StringHelper.IsNullOrEmpty(attrname)) {
								Context.SetOutput(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(outputName, "#", 485, 'ǜ'), GetCurrentValue());
							} else {
								int noOfAttributes = GetAttributeCount();
								for (int attributeIndex = 0; attributeIndex < noOfAttributes; attributeIndex++) {
									if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetAttributeName(attributeIndex), attrname, 564, 585) || GetAttributeName(attributeIndex).Equals(StripLeadingMarker(attrname))) {
										// Every matching node or attribute calls SetOutput with
										// the same key. What happens to the earlier value depends
										// on Context.
										Context.SetOutput(String.Concat(outputName, "#"), GetAttributeValue(attributeIndex));
									}
								}
							}
						}
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Makes one row per expanded node. Each row maps a child name to a list of GetInnerText
		/// results, and a key holds a list even for a single child. Nodes without children produce
		/// no row.
		/// </summary>
		public ObjectStack2 GetNodesByPath(String xpath)
		{
			ObjectStack2 rowSet = new ObjectStack2();
			ObjectStack2 rowPath = ExpandPath(xpath);
			for (int rowIndex = 0; rowIndex < rowPath.GetCount(); rowIndex++) {
				ObjectHashtable row = new ObjectHashtable();
				ObjectStack2 colPath = ResolveNodes((String)rowPath.GetAt(rowIndex), "");
				for (int colIndex = 0; colIndex < colPath.GetCount(); colIndex++) {
					SetPath((String)colPath.GetAt(colIndex));
					if (row.Get(GetCurrentName()) == null) {
						row.Put(GetCurrentName(), new ObjectStack2());
					}
					// C# evaluates arguments left to right, so the target list is fetched by the
					// current name before GetInnerText moves the parser.
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((ObjectStack2)row.Get(GetCurrentName()), GetInnerText((String)colPath.GetAt(colIndex)), 449, 'Ǘ');
				}
				if (row.GetCount() > 0) {
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(rowSet, row, 613, 'ɳ');
				}
			}
			return rowSet;
		}

		public ObjectStack2 GetChildNodes(String xpath)
		{
			ObjectStack2 results = new ObjectStack2();
			ObjectHashtable row;
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, "/", 185, 196)) {
				SetPath("/");
				row = new ObjectHashtable();
				String rootInner = GetInnerText("/");
				row.Put("innerxml", rootInner);
				row.Put("name", "");
				row.Put("nodetype", "Root");
				row.Put("outerxml", GetOuterText());
				String rootValue = GetValueText("/");
				row.Put("value", rootValue);
				row.Put("rss:description", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Root:  = ", rootValue, 19, '*'));
				row.Put("rss:title", "Root:");
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(results, row, 818, '̤');
				return results;
			}
			String path = xpath;
			String attribute = null;
			bool isAttribute = false;
			// The last '@' splits the path, so "/a/b/@id" gives "/a/b/" and "id". The trailing
			// slash is then trimmed to "/a/b".
			int at = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(xpath, '@', 296, 276);
			if (at > -1) {
				path = ByteConverter.Substring(xpath, 0, at);
				attribute = ByteConverter.Substring(xpath, at + 1, ValueHelper.MeasureStringLength<string>(xpath, 364, 377));
				isAttribute = true;
			}
			if (AuthenticatedAesStream.CheckSuffix<string, string>(path, "/", 756, 715) && ValueHelper.MeasureStringLength<string>(path, 660, 641) > 1) {
				path = ByteConverter.Substring(path, 0, ValueHelper.MeasureStringLength<string>(path, 62, 43) - 1);
			}
			int index = -1;
			int open = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '[', 611, 607);
			String indexedName = "";
			// "/a/item[2]" gives index 2 and indexedName "item". A non-numeric index leaves index
			// at -1, so every node is listed.
			if (!(open <= -1 || !AuthenticatedAesStream.CheckSuffix<string, string>(path, "]", 625, 590))) {
				int close = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, ']', 599, 619);
				if (close > open) {
					String indexText = ByteConverter.Substring(path, open + 1, close);
					indexedName = ByteConverter.Substring(path, MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '/', 423, 411) + 1, open);
					try {
						index = IntParser.Parse<string>(indexText, '́', 894);
					} catch (FormatException) {
					}
				}
			}
			SetPath(path);
			if (attribute == null) {
				// When the only '/' is the leading one, the child name is empty and all children
				// are resolved. Otherwise the current node's name selects siblings with that name.
				if (MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(path, '/', 971, 1015) == 0) {
					attribute = "";
				} else {
					attribute = GetCurrentName();
				}
			}
			// currentParent comes from the parser's resolved path and parent from the requested
			// text. ReplaceText rewrites the resolved node paths back to the requested form,
			// except when the parent is "/".
			String currentParent = ParentPath(GetCurrentPath());
			String parent = ParentPath(path);
			ObjectStack2 nodes = ResolveNodes(parent, isAttribute ? "" : attribute);
			if (!isAttribute) {
				SetPath(path);
				attribute = GetCurrentName();
			}
			int count = nodes.GetCount();
			int matched = 0;
			for (int i = 0; i < count; i++) {
				String node = (String)nodes.ReadAt(i);
				if (!MelmeTro.unauth_rst.StringsEqual<string, string>(parent, "/", 905, 1012)) {
					node = ItemCollector2.ReplaceText<string, string, string>(node, currentParent, parent, 224, 168);
				}
				SetPath(node);
				// matched counts nodes named indexedName in order. With index n only the nth such
				// node produces rows; with no index every node does.
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(GetCurrentName(), indexedName, 523, 630)) {
					matched++;
				}
				if (index <= -1 || matched == index) {
					String nodeType;
					if (isAttribute) {
						int noOfAttributes = GetAttributeCount();
						for (int attributeIndex = 0; attributeIndex < noOfAttributes; attributeIndex++) {
							String name = GetAttributeName(attributeIndex);
							if (ByteConverter.EqualsOrdinalIgnoreCase(name, attribute)) {
								row = new ObjectHashtable();
								String attrValue = GetAttributeValue(attributeIndex);
								row.Put("innerxml", attrValue);
								row.Put("name", name);
								nodeType = "Attribute";
								row.Put("nodetype", nodeType);
								row.Put("outerxml", ParameterHandlerBase.ConcatStrings<string, string, string, string>(name, "=\"", attrValue, "\"", 'Ƶ', 412));
								row.Put("value", attrValue);
								row.Put("rss:description", MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new String[] { nodeType, ": ", name, " = ", attrValue }, 241, 236));
								row.Put("rss:title", StringFormatter.FormatMessage<string, string, string>(nodeType, ": ", name, 'ξ', 914));
								EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(results, row, 350, 'ň');
							}
						}
					} else {
						// GetValueText and GetInnerText move the parser, so the node is selected
						// again before GetOuterText.
						String value = GetValueText(node);
						String inner = GetInnerText(node);
						SetPath(node);
						row = new ObjectHashtable();
						row.Put("innerxml", inner);
						row.Put("name", attribute);
						// nodetype is "Attribute" only when the name starts with "@", and
						// "Element" otherwise.
						if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(attribute, "@", 401, 441)) {
							nodeType = "Attribute";
						} else {
							nodeType = "Element";
						}
						row.Put("nodetype", nodeType);
						row.Put("outerxml", GetOuterText());
						row.Put("value", value);
						row.Put("rss:description", String.Concat(nodeType, ": ", attribute, " = ", value));
						row.Put("rss:title", nodeType + ": " + attribute);
						results.Add(row);
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Joins the outer markup of each child, each preceded by a space. With no children it
		/// returns the current value. ResolveNodes leaves the parser on the last expansion of
		/// xpath, so that node's value is the one read.
		/// </summary>
		public String GetInnerText(String xpath)
		{
			String text = "";
			ObjectStack2 children = ResolveNodes(xpath, "");
			if (children.GetCount() == 0) {
				text = GetCurrentValue();
			}
			for (int i = 0; i < children.GetCount(); i++) {
				String child = (String)children.ReadAt(i);
				SetPath(child);
				String outer = GetOuterText();
				text = StringFormatter.FormatMessage<string, string, string>(text, " ", outer, 'r', 94);
			}
			return text;
		}

		public String GetValueText(String xpath)
		{
			return CollectText(xpath, true);
		}

		/// <summary>
		/// Joins the values of all descendants depth-first. includeSelf is true only at the top, so
		/// a leaf at the top returns its own value and nested leaves are not counted twice.
		/// &lt;p&gt;&lt;a&gt;x&lt;/a&gt;&lt;b&gt;y&lt;/b&gt;&lt;/p&gt; gives "xy".
		/// </summary>
		private String CollectText(String xpath, bool includeSelf)
		{
			SetPath(xpath);
			String text = "";
			ObjectStack2 children = ResolveNodes(xpath, "");
			if (children.GetCount() == 0 && includeSelf) {
				text = GetCurrentValue();
			}
			for (int i = 0; i < children.GetCount(); i++) {
				String child = (String)children.ReadAt(i);
				SetPath(child);
				String value = GetCurrentValue();
				if (!(value == null || MelmeTro.unauth_rst.StringsEqual<string, string>(value, "", 926, 995))) {
					text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, value, 970, 'ϳ');
				}
				text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, CollectText(child, false), 528, 'ȩ');
			}
			return text;
		}

		public ObjectStack2 SelectNodes(String xpath)
		{
			// A null filter keeps every attribute.
			return SelectNodesFiltered(xpath, null);
		}

		/// <summary>
		/// "/" and "" return an empty set. Every other expanded node contributes its attributes,
		/// filtered by attrNames ignoring case. Nodes left with no attributes are skipped.
		/// </summary>
		public ObjectStack2 SelectNodesFiltered(String xpath, String[] attrNames)
		{
			ObjectStack2 rowSet = new ObjectStack2();
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, "/", 721, 684) || MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, "", 41, 84)) {
				return rowSet;
			}
			ObjectStack2 nodes = ExpandPath(xpath);
			int count = nodes.GetCount();
			for (int i = 0; i < count; i++) {
				ObjectHashtable attributes = ReadAttributes((String)nodes.ReadAt(i));
				ArrayListEnumerator keys = attributes.GetKeyList();
				ObjectHashtable row = new ObjectHashtable();
				while (keys.HasNext()) {
					String key = (String)keys.Next();
					bool include = false;
					if (attrNames == null) {
						include = true;
					} else {
						for (int j = 0; j < attrNames.Length; j++) {
							if (ByteConverter.EqualsOrdinalIgnoreCase(key, attrNames[j])) {
								include = true;
								break;
							}
						}
					}
					if (include) {
						row.Put(key, attributes.Get(key));
					}
				}
				if (row.GetCount() > 0) {
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(rowSet, row, 270, 'Ę');
				}
			}
			return rowSet;
		}

		/// <summary>
		/// The accessors below pass straight through to the parser and act on its current position.
		/// They are virtual, so a subclass can serve another source.
		/// </summary>
		public virtual int GetAttributeCount()
		{
			return ((XmlParser) Cache).GetAttributeCount();
		}

		public virtual String GetAttributeName(int index)
		{
			return ((XmlParser) Cache).GetAttributeName(index);
		}

		public virtual String GetAttributeKey(int index)
		{
			return ((XmlParser) Cache).GetAttributeKey(index);
		}

		public virtual String GetAttributeNamespace(int index)
		{
			return ((XmlParser) Cache).GetAttributeNamespace(index);
		}

		public virtual String GetAttributeValue(int index)
		{
			return ((XmlParser) Cache).GetAttributeValue(index);
		}

		public virtual int CountItems()
		{
			// The child count is the value ExpandStep, ResolveNodes and LoadNodes loop over.
			return ((XmlParser) Cache).GetChildCount();
		}

		public virtual String GetNodeName(int index)
		{
			return ((XmlParser) Cache).GetNodeName(index);
		}

		public virtual String GetNodeNamespace(int index)
		{
			return ((XmlParser) Cache).GetNodeNamespace(index);
		}

		public virtual String GetNodeValue(int index)
		{
			// ExpandStep and ResolveNodes use this value as the child's namespace prefix.
			return ((XmlParser) Cache).GetNodeValue(index);
		}

		public virtual String GetNodeText(int index)
		{
			return ((XmlParser) Cache).GetNodeText(index);
		}

		public virtual String GetCurrentName()
		{
			return ((XmlParser) Cache).GetCurrentName();
		}

		public virtual String GetInnerXml()
		{
			return ((XmlParser) Cache).GetInnerXml();
		}

		public virtual String GetDocumentText()
		{
			return ((XmlParser) Cache).GetDocumentText();
		}

		public virtual String GetCurrentPath()
		{
			return ((XmlParser) Cache).GetCurrentPath();
		}

		public virtual void SetPath(String xpath)
		{
			((XmlParser) Cache).SetPath(xpath);
		}

		public virtual bool HasXPath(String xpath)
		{
			// Asks the parser's Config with "HasXPath=" followed by the path, and parses the reply
			// with StringHelper.ParseBool, passing false as the second argument.
			return StringHelper.ParseBool(((XmlParser) Cache).Config(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("HasXPath=", xpath, 822, '̏')), false);
		}

		public virtual String GetRawText()
		{
			return ((XmlParser) Cache).GetRawText();
		}

		public virtual String GetOuterText()
		{
			return ((XmlParser) Cache).GetOuterText();
		}

		public virtual String GetCurrentValue()
		{
			return ((XmlParser) Cache).GetCurrentValue();
		}

		public virtual String GetNameAt(int index)
		{
			return ((XmlParser) Cache).GetNameAt(index);
		}

		public virtual int GetTotalNodes()
		{
			return ((XmlParser) Cache).GetTotalNodes();
		}

		public virtual String GetValueAt(int index)
		{
			return ((XmlParser) Cache).GetValueAt(index);
		}

		public static String PathSeparator = "/";
	}
}
