/*
 * Turns JSON structures into text and turns a stream of JSON parser events into flattened rows.
 * JsonElement and JsonNodeTree are two tree models. Each writes itself into a TextBuilder
 * recursively, with optional CRLF line breaks and two-space indentation per level. JsonPathHelper
 * rewrites dotted or '$'-prefixed bracket paths into slash paths rooted at "/json". JsonStreamBase
 * and its two subclasses receive WriteStart, WriteValue and WriteEnd events and track the current
 * path in a buffer with a stack of earlier lengths. They open and close nodes in a
 * JsonTableBuilder, route values to columns or flat-map mappings, and flush finished rows into
 * bindings. Configure creates the HeaderCollection that every handler queries, and the first
 * exception is parked in LastError, after which every event is ignored.
 */
using System;

namespace SqlFunctions {

	/// <summary>
	/// Node type codes 0 to 2 and value type codes 0 to 4; TypeLimit and ValueLimit are the
	/// exclusive upper bounds that JsonNode's setters check against.
	/// </summary>
	internal class JsonConstants {

		public JsonConstants() {
		}

		public static int TypeNull = 0;
		public static int TypeObject = 1;
		public static int TypeArray = 2;
		public static int TypeLimit = 3;

		public static int ValueNone = 0;
		public static int ValueString = 1;
		public static int ValueNumber = 2;
		public static int ValueBoolean = 3;
		public static int ValueNull = 4;
		public static int ValueLimit = 5;
	}

	/// <summary>
	/// Element with a name, a raw value and a kind code from the constants at the end of the class.
	/// Its children list is either the list passed to the constructor or a new one.
	/// </summary>
	internal class JsonElement {

		private string name;
		private string value;
		private int kind;
		private ObjectList children;


		/// <summary>
		/// Builds an unnamed element of kind Empty with a fresh children list.
		/// </summary>
		public JsonElement() : this(null, null, Empty, null) {
		}


		/// <summary>
		/// SetName runs while children is still null, so a null or empty name becomes "" here
		/// instead of throwing. The check against the parent list below is the only name rule
		/// during construction.
		/// </summary>
		public JsonElement(string name, string value, int kind, ObjectList parent) {
			SetName(name);
			SetValue(value);
			SetKind(kind);

			// An unnamed element is accepted only when the given list is still empty; once the
			// list has entries, a name is required.
			if (parent != null) {
				if (Utilities.IsNullOrEmpty(name) && parent.GetCount() > 0) {
					throw new NamedException("JsonElement Error", "You must specify an element name.");
				}
				children = parent;
			} else {
				children = new ObjectList();
			}
		}


		public string GetName() {
			string ret = name;
			return ret;
		}

		/// <summary>
		/// After construction children is never null, so any later call with a null or empty name
		/// throws. Only the constructor path can store "".
		/// </summary>
		public void SetName(string name) {
			if ((children != null) && (Utilities.IsNullOrEmpty(name))) {
				throw new NamedException("JsonElement Error", "You must specify an element name.");
			}
			else if (Utilities.IsNullOrEmpty(name)) {
				this.name = "";
			} else {
				this.name = name;
			}
		}

		public string GetValue() {
			string ret = value;
			return ret;
		}

		/// <summary>
		/// For kind Null, a non-empty value is escaped with EscapeJson, and an empty string becomes
		/// a pair of quote characters (also for kind Empty). Every other case returns the raw
		/// value, which may be null.
		/// </summary>
		public string GetFormattedValue() {
			string ret = null;

			if ((kind == Null) && (!Utilities.IsNullOrEmpty(value))) {
				ret = Utilities.EscapeJson(value);
			}
			else if (((kind == Null) || (kind == Empty)) && "".Equals(value)) {
				ret = "\"\"";
			} else {
				ret = value;
			}
			return ret;
		}

		public void SetValue(string value) {
			this.value = value;
		}

		public int GetKind() {
			int ret = kind;
			return ret;
		}

		/// <summary>
		/// Accepts 0 to 5, the range of Null through Array declared below; anything else throws.
		/// </summary>
		public void SetKind(int type) {
			if ((type < 0) || (type > 5)) {
				throw new NamedException("JsonElement Error", "Invalid JsonElement type.");
			}
			this.kind = type;
		}

		public ObjectList GetChildren() {
			ObjectList ret = children;
			return ret;
		}

		public JsonElement GetChild(int index) {
			JsonElement ret = (JsonElement) children.PeekAt(index);
			return ret;
		}

		/// <summary>
		/// Appends this element and, recursively, its children. A CRLF is prepended only when
		/// output already has text, so the first element written starts with no line break and no
		/// key. Children are comma-separated and get the indent plus two spaces when formatted, or
		/// no indent otherwise. The name "Row" is special: a Row whose first child is also a Row
		/// opens "[", an Object Row opens "{", and any other Row opens nothing.
		/// </summary>
		public void Write(string indent, TextBuilder output, bool formatted) {
			int i;
			bool hasChildren = (GetChildren().GetCount() > 0 ? true : false);
			string crlf = formatted ? "\r\n" : "";
			if (output.Length() > 0) {
				output.Append(crlf);
			}
			// A value of kind Null is wrapped in quotes here from the raw GetValue, without the
			// escaping GetFormattedValue applies.
			if ((!hasChildren) && (Utilities.IsNullOrEmpty(GetName()))) {	// This is an element in an array. No key name
				output.Append(indent);
				if (GetKind() == JsonElement.Null) {
					output.Append("\"");
				}
				output.Append(GetValue());
				if (GetKind() == JsonElement.Null) {
					output.Append("\"");
				}
			} else {
				if (GetName().Equals("Row")) {
					if ((hasChildren) && (GetChild(0).GetName().Equals("Row"))) {
						output.Append(indent).Append("[");
					}
					else if (GetKind() == JsonElement.Object) {
						output.Append(indent).Append("{");
					}
					else if (formatted) {
						// Shortens the indent with StringUtil.Substring(indent, 2) and trims two
						// characters off the output, which are the CRLF appended above when output
						// was not empty.
						indent = StringUtil.Substring(indent, 2);
						output.SetLength(output.Length() - 2);
					}
				} else {
					// The key prefix is written only when output already has text, so a root
					// element is written without a "name": part. "~empty~" produces an empty key
					// "".
					if (output.Length() > 0) {
						output.Append(indent).Append("\"");
						if (!GetName().Equals("~empty~")) {
							output.Append(GetName());
						}
						output.Append("\":");
						if (formatted) {
							output.Append(" ");
						}
					}
					// Opens "[" for an Array with an empty value, or for a non-Object element
					// whose first child is named Row. Otherwise it opens "{" for an Object whose
					// value is empty or does not start with '{', or for any element with children.
					if (((GetKind() == JsonElement.Array) && (Utilities.IsNullOrEmpty(value)))
					    || ((GetKind() != JsonElement.Object) && (hasChildren) && (GetChild(0).GetName().Equals("Row")))) {
						output.Append("[");
					}
					else if (((GetKind() == JsonElement.Object) && (Utilities.IsNullOrEmpty(GetValue()) || (GetValue().IndexOf('{') != 0)))
					         || (hasChildren)) {
						output.Append("{");
					}
				}

				// For a leaf, the closing bracket mirrors the opening rules. An Object value
				// ending in '}' gets no closing brace. Example: Object value "x" gives {x}, an
				// empty Array gives [], and an Object value starting with '{' and ending with '}'
				// is written as-is.
				if (!hasChildren) {
					if (value != null) {
						output.Append(GetFormattedValue());
					}
					if ((GetKind() == JsonElement.Array) && (Utilities.IsNullOrEmpty(value))) {
						output.Append("]");
					}
					else if ((GetKind() == JsonElement.Object) && (Utilities.IsNullOrEmpty(GetValue()) || (GetValue().LastIndexOf('}') != GetValue().Length-1))) {
						output.Append("}");
					}
				} else {
					for (i=0; i < GetChildren().GetCount(); i++) {
						if (i > 0)
							output.Append(",");
						if (!formatted)
							GetChild(i).Write("", output, formatted);
						else
							GetChild(i).Write(indent + "  ", output, formatted);
					}
					// Closers go on their own line at this element's indent and follow the same
					// choice that opened the element, so the brackets stay balanced.
					if (GetName().Equals("Row")) {
						if ((hasChildren) && (GetChild(0).GetName().Equals("Row"))) {
							output.Append(crlf).Append(indent).Append("]");
						}
						else if (GetKind() == JsonElement.Object) {
							output.Append(crlf).Append(indent).Append("}");
						}
					}
					else if (((GetKind() == JsonElement.Array) && (Utilities.IsNullOrEmpty(value)))
					         || ((GetKind() != JsonElement.Object) && (hasChildren) && (GetChild(0).GetName().Equals("Row")))) {
						output.Append(crlf).Append(indent).Append("]");
					}
					else if ((GetKind() == JsonElement.Object) || hasChildren) {
						output.Append(crlf).Append(indent).Append("}");
					}
				}
			}
		}

		/// <summary>
		/// Kind codes accepted by SetKind. Write and GetFormattedValue treat Null (0) values as
		/// strings to quote.
		/// </summary>
		public static int Null = 0;
		public static int Text = 1;
		public static int Number = 2;
		public static int Empty = 3;
		public static int Object = 4;
		public static int Array = 5;
	}

	/// <summary>
	/// Generic tree node whose children and parent have the concrete subclass type T. The node type
	/// must be below TypeLimit and the value type below ValueLimit. Children passed to the
	/// constructor are deep-copied through Clone.
	/// </summary>
	internal abstract class JsonNode<T> {

		private int nodeType;
		private string name;
		private string value;
		private int valueType;
		private TypedList<T> elements;
		private T parent;


		/// <summary>
		/// Called from the base constructor before the subclass constructor body runs, so an
		/// override must not depend on subclass instance state.
		/// </summary>
		public abstract T Clone(T element);


		public JsonNode() : this(TypeNull, null, null, ValueNone) {
		}


		public JsonNode(int type, string name, string value, int display)
			: this(type, name, value, display, null) {
		}


		public JsonNode(int type, string name, string value, int display, TypedList<T> children) {
			SetNodeType(type);
			SetName(name);
			SetValue(value);
			SetValueType(display);

			// The list is created after the setters, so an invalid type code throws before any
			// child is cloned.
			elements = new TypedList<T>();

			if (children != null) {
				int i;
				T element;

				for (i=0; i < children.GetCount(); i++) {
					element = Clone(children.PeekAt(i));
					elements.Add(element);
				}
			}
		}


		public TypedList<T> GetChildNodes() {
			TypedList<T> ret = elements;
			return ret;
		}

		public T GetChild(int index) {
			T ret = elements.PeekAt(index);
			return ret;
		}

		/// <summary>
		/// Does not set the child's parent. Write reads GetParent to decide whether to print a key,
		/// so callers link it with SetParent.
		/// </summary>
		public void AddChild(T element) {
			GetChildNodes().Add(element);
		}

		public void ClearChildren() {
			GetChildNodes().Clear();
		}

		public void SetParent(T parent) {
			this.parent = parent;
		}

		public T GetParent() {
			T ret = parent;
			return ret;
		}


		public int GetNodeType() {
			int ret = nodeType;
			return ret;
		}

		public void SetNodeType(int type) {
			if ((type < 0) || (type >= TypeLimit)) {
				throw new NamedException("JsonElement Error", "Invalid JsonElement node type.");
			}
			nodeType = type;
		}

		public string GetName() {
			string ret = name;
			return ret;
		}

		public void SetName(string name) {
			if (Utilities.IsNullOrEmpty(name)) {
				this.name = "";
			} else {
				this.name = name;
			}
		}

		public string GetValue() {
			string ret = value;
			return ret;
		}

		/// <summary>
		/// ValueNull or a null value gives "null". A non-empty ValueString is escaped. An empty
		/// string gives a pair of quotes when the value type is ValueString or the node type is
		/// TypeNull. Anything else, such as numbers or booleans, is returned raw. Example:
		/// ValueNumber "42" gives 42, and ValueString "" gives "".
		/// </summary>
		public string GetFormattedValue() {
			string ret = null;

			if ((valueType == ValueNull) || (value == null)) {
				ret = "null";
			}
			else if ((valueType == ValueString) && (!Utilities.IsNullOrEmpty(value))) {
				ret = Utilities.EscapeJson(value);
			}
			else if (((valueType == ValueString) || (nodeType == TypeNull)) && "".Equals(value)) {
				ret = "\"\"";
			} else {
				ret = value;
			}
			return ret;
		}

		public void SetValue(string value) {
			this.value = value;
		}

		public int GetValueType() {
			int ret = valueType;
			return ret;
		}

		public void SetValueType(int type) {
			if ((type < 0) || (type >= ValueLimit)) {
				throw new NamedException("JsonElement Error", "Invalid JsonElement value type.");
			}
			valueType = type;
		}

		/// <summary>
		/// Copies of the JsonConstants codes so subclasses can use the short names.
		/// </summary>
		public static int TypeNull = JsonConstants.TypeNull;
		public static int TypeObject = JsonConstants.TypeObject;
		public static int TypeArray = JsonConstants.TypeArray;
		public static int TypeLimit = JsonConstants.TypeLimit;

		public static int ValueNone = JsonConstants.ValueNone;
		public static int ValueString = JsonConstants.ValueString;
		public static int ValueNumber = JsonConstants.ValueNumber;
		public static int ValueBoolean = JsonConstants.ValueBoolean;
		public static int ValueNull = JsonConstants.ValueNull;
		public static int ValueLimit = JsonConstants.ValueLimit;
	}

	/// <summary>
	/// Concrete node type that fills in T with itself and adds cloning and JSON writing.
	/// </summary>
	internal class JsonNodeTree : JsonNode<JsonNodeTree> {

		public JsonNodeTree() : this(JsonNode<JsonNodeTree>.TypeNull, null, null, JsonNode<JsonNodeTree>.ValueNone) {
		}

		public JsonNodeTree(int type) : this(type, null, null, JsonNode<JsonNodeTree>.ValueNone) {
		}

		public JsonNodeTree(int type, string name) : this(type, name, null, JsonNode<JsonNodeTree>.ValueNone) {
		}

		public JsonNodeTree(int type, string name, string value) : this(type, name, value, JsonNode<JsonNodeTree>.ValueNone) {
		}

		public JsonNodeTree(int type, string name, string value, int display) : this(type, name, value, display, null) {
		}

		public JsonNodeTree(int type, string name, string value, int display, TypedList<JsonNodeTree> children) : base(type, name, value, display, children) {
		}


		/// <summary>
		/// Deep copy: builds the node without children, then appends a recursive clone of each
		/// child. Parent links are not copied.
		/// </summary>
		public override JsonNodeTree Clone(JsonNodeTree element) {
			JsonNodeTree ret = new JsonNodeTree(element.GetNodeType(), element.GetName(), element.GetValue(), element.GetValueType());

			int i;
			for (i=0; i < element.GetChildNodes().GetCount(); i++) {
				ret.AddChild(Clone(element.GetChild(i)));
			}
			return ret;
		}


		/// <summary>
		/// A TypeNull node without a name is written as a bare value, as an array item. Other nodes
		/// get a key unless they are an unnamed object or array, or their parent is an array. No
		/// key is written while output is still empty. Children are comma-separated and indented
		/// two more spaces when formatted.
		/// </summary>
		public void Write(string indent, TextBuilder output, bool formatted) {
			bool hasChildren = (GetChildNodes().GetCount() > 0 ? true : false);
			string crlf = formatted ? "\r\n" : "";
			if (output.Length() > 0) {
				output.Append(crlf);
			}
			if ((GetNodeType() == TypeNull) && (Utilities.IsNullOrEmpty(GetName()))) {
				output.Append(indent);
				output.Append(GetFormattedValue());
			} else {
				if (output.Length() > 0) {
					if (((GetNodeType() == TypeObject) || (GetNodeType() == TypeArray))
					    && ((GetName().Length == 0) || ((GetParent() != null) && (GetParent().GetNodeType() == TypeArray)))) {
						output.Append(indent);
					} else {
						output.Append(indent).Append("\"");
						if (!GetName().Equals("~empty~")) {
							output.Append(GetName());
						}
						output.Append("\":");
						if (formatted) {
							output.Append(" ");
						}
					}
				}

				if (GetNodeType() == TypeArray) {
					output.Append("[");
				} else if (GetNodeType() == TypeObject) {
					output.Append("{");
				}

				// For a leaf, TypeNull always writes its formatted value, so a null value prints
				// null. Other types write only a non-null value. An empty array closes as [], and
				// an object closes as {} unless its value already ends with '}'.
				if (!hasChildren) {
					if ((GetNodeType() == TypeNull) || (GetValue() != null)) {
						output.Append(GetFormattedValue());
					}
					if (GetNodeType() == TypeArray && (Utilities.IsNullOrEmpty(GetValue()))) {
						output.Append("]");
					} else if (GetNodeType() == TypeObject && (Utilities.IsNullOrEmpty(GetValue()) || GetValue().LastIndexOf('}') != GetValue().Length-1)) {
						output.Append("}");
					}
				} else {
					int i;
					for (i=0; i<GetChildNodes().GetCount(); i++) {
						if (i > 0)
							output.Append(",");
						if (!formatted)
							GetChild(i).Write("", output, formatted);
						else
							GetChild(i).Write(indent + "  ", output, formatted);
					}
					// A TypeNull node with children is closed with "}" here even though nothing
					// opened one above.
					if (GetNodeType() == TypeArray) {
						output.Append(crlf).Append(indent).Append("]");
					} else if (GetNodeType() == TypeObject || hasChildren) {
						output.Append(crlf).Append(indent).Append("}");
					}
				}
			}
		}
	}

	/// <summary>
	/// Path conversion helpers and flat-map building shared by the stream classes.
	/// </summary>
	internal class JsonPathHelper {

		public Exception LastError;


		public static string ToPath(string s) {
			string ret = ConvertPath(s, false);
			return ret;
		}


		/// <summary>
		/// Normalizes '$' paths first, and keeps the input if that throws. Bracketed numbers and
		/// "i" keep their brackets, while quoted or other bracket contents are appended bare. '.'
		/// and '\' become '/', and "//" collapses. The result gets a leading "/", a "/json" prefix
		/// unless it already starts with that (case-insensitively), and no trailing "/". Example:
		/// "a.b[0]" gives "/json/a/b[0]", and "$.a[0].b" gives "/a[0]/b" and then "/json/a[0]/b".
		/// </summary>
		public static string ConvertPath(string s, bool isInList) {
			TextBuilder path = new TextBuilder(1024);
			TextBuilder idx = new TextBuilder(1024);

			if (s.Length > 0) {
				try {
					s = NormalizePath(s, true);
				} catch (Exception) { }

				bool inBracket = false;
				int i;
				for (i=0; i < s.Length; i++) {
					if (s[i] == '[') {
						inBracket = true;
						idx.SetLength(0);
					} else if (s[i] == ']') {
						inBracket = false;
						if (s[i-1] == '\'') {
							path.Append(idx.ToString());
						} else if (Utilities.IsDouble(idx.ToString()) || idx.ToString().ToLower().Equals("i")) {
							path.Append("[").Append(idx.ToString()).Append("]");
						} else {
							path.Append(idx.ToString());
						}
						idx.SetLength(0);
					} else if (inBracket) {
						if ((s[i] == '\'') && ((s[i-1] == '[') || (s[i+1] == ']')))
							continue;
						idx.Append(s[i]);
					} else if ((s[i] == '\\') || (s[i] == '.')) {
						path.Append("/");
					}
					else if ((i > 0) && (s[i] == '/') && (s[i-1] == '/'))
						continue;
					else path.Append(s[i]);
				}

				s = path.ToString();

				if (!s.StartsWith("/"))
					s = "/" + s;

				if (!s.ToLower().StartsWith("/json")) // Return the path starting with "/json"
					s = "/json" + s;

				if (s.EndsWith("/"))
					s = StringUtil.Substring(s, 0, s.Length-1);

				path.SetLength(0);
				idx.SetLength(0);
			}
			return s;
		}


		/// <summary>
		/// Capacity is the first step above twice the entry count, or twice the count when no step
		/// is larger. Example: 10 entries gives 20, then 23; 300 entries stays 600. Keys go through
		/// ConvertPath. lowerCaseKeys lowercases the mapped values, not the path keys. A null json
		/// gives an empty map of capacity 1.
		/// </summary>
		public ExtraInfoMap BuildFlatMap(ExtraInfoMap json, bool isPath, ExtraInfoMap select, bool lowerCaseKeys) {
			ExtraInfoMap retMap;

			if (json == null) {
				retMap = new ExtraInfoMap(1);
			} else {
				int k = json.Size() * 2;
				int j;
				for (j=0; j < CapacitySteps.Length; j++) {
					if (CapacitySteps[j] > k) {
						k = CapacitySteps[j];
						break;
					}
				}
				retMap = new ExtraInfoMap(k);

				ListEnumerator jsonIt = json.GetKeys();
				string element;
				string name;
				string path;
				while (jsonIt.HasMore()) {
					element = (string) jsonIt.NextItem();
					name = (string) json.Get(element);

					path = ConvertPath(element, isPath);

					retMap.Put(path, (lowerCaseKeys ? name.ToLower() : name));
					// When select is given, it records converted path to original key for keys
					// that contain "[0]" after their first character.
					if ((select != null) && (element.IndexOf("[0]") > 0))
						select.Put(path, element);
				}
			}
			return retMap;
		}


		/// <summary>
		/// Only paths starting with '$' change; they come back rooted at "/". Text inside quotes
		/// keeps its dots. A quoted bracket name stays bracketed when useIndex is true and
		/// otherwise becomes its own segment. Example: "$['x']" with useIndex false gives "/x", and
		/// "$.a[0].b" gives "/a[0]/b".
		/// </summary>
		public static string NormalizePath(string path, bool useIndex) {
			if (path.IndexOf('$') == 0) {
				path = StringUtil.Substring(path, 1);
				TextBuilder xpath = new TextBuilder("/");

				bool afterQuote = false;
				char previous = '/';

				int i;
				for (i=0; i < path.Length; i++) {
					if (path[i] == '.') {
						if (afterQuote) {
							xpath.Append(".");
						}
						else if (xpath.CharAt(xpath.Length()-1) != '/') {
							xpath.Append("/");
						}
					}
					else if (path[i] == '[') {
						if (path[i+1] != '\'') {
							xpath.Append("[");
						} else if (useIndex) {
							if ((i > 1) && (path[i-1] == ']')) {
								xpath.Append("/");
							}
							xpath.Append("[");
						} else {
							if (xpath.CharAt(xpath.Length()-1) != '/') {
								xpath.Append("/");
							}
						}
					}
					else if (path[i] == '\'') {
						if (afterQuote) {
							afterQuote = false;
						} else {
							afterQuote = true;
						}
					}
					else if (path[i] == ']') {
						if ((previous != '\'') || useIndex) {
							xpath.Append(']');
						}
					}
					else {
						xpath.Append(path[i]);
					}

					previous = path[i];
				}
				path = xpath.ToString();
			}
			return path;
		}

		/// <summary>
		/// Drops one surrounding pair of double quotes when the string both starts and ends with
		/// one; any other string is returned unchanged.
		/// </summary>
		public static string StripQuotes(string s) {
			if (!Utilities.IsNullOrEmpty(s) && (s[0] == '\"')) {
				int end = s.Length-1;
				if (s[end] == '\"') {
					return StringUtil.Substring(s, 1, end);
				}
			}
			return s;
		}


		/// <summary>
		/// Passed to the parser settings in Configure.
		/// </summary>
		protected internal string Charset = "utf-8";

		/// <summary>
		/// Passed to BuildFlatMap by SetFlatMap.
		/// </summary>
		protected internal bool LowerCaseKeys = true;

		public JsonPathHelper() {
		}

		/// <summary>
		/// Ascending primes used by BuildFlatMap to size the map.
		/// </summary>
		internal static int[] CapacitySteps = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };
	}

	/// <summary>
	/// Event receiver that keeps the current path in pathBuffer. pathStack holds the buffer length
	/// before each pushed segment, and depth is the top index. Included paths open nodes in output,
	/// and values become columns or flat-map mappings.
	/// </summary>
	internal class JsonStreamBase : JsonPathHelper, FlattenerBase {

		/// <summary>
		/// Converted path to target name, built by SetFlatMap.
		/// </summary>
		protected internal ExtraInfoMap flatMap;

		protected internal bool flattenEnabled;

		/// <summary>
		/// Paths at which a container start pushes a node into output.
		/// </summary>
		protected internal NameSet includeNames;

		protected internal NameSet wildcardNames;

		protected internal JsonTableBuilder output;

		/// <summary>
		/// Unescaped, quote-stripped text of the current value, cleared after each value end.
		/// </summary>
		protected internal TextBuilder valueBuffer;

		protected internal bool valueIsNull;

		protected internal TextBuilder pathBuffer;

		private int[] pathStack;

		private int depth;

		protected internal bool hasFlatMap;

		protected internal bool hasWildcards;

		protected internal ElementFactory recordSink;

		/// <summary>
		/// Parser settings holder whose item stack (CountItems, GetItem, GetIndex, GetSize) the
		/// handlers use to learn their nesting.
		/// </summary>
		protected internal HeaderCollection writer;

		protected internal JsonRecordReceiver receiver;

		/// <summary>
		/// inObject and inArray describe only the most recent WriteStart token and are reset on
		/// every call.
		/// </summary>
		protected internal bool inObject;

		protected internal bool inArray;


		public virtual void Configure(ExpressionList<string> paths) {
			writer = new HeaderCollection(this);
			writer.SetEnabled(false);
			writer.Find("CacheContent=False");
			writer.Find("TrackNameStackIndexes=True");
			writer.Find("FireEndElementBeforeStackUpdate=True");
			writer.Find("Charset=" + Charset);

			if (paths.GetCount() == 0) {
				includeNames.Add("/json");
			} else {
				using (ItemEnumerator<string> it = paths.GetCursor()) {
					while (it.MoveNext()) {
						string path = it.Current;
						string p = JsonPathHelper.ToPath(path);
						if (p.EndsWith("/*"))
							wildcardNames.Add(StringUtil.Substring(p, 0, p.Length-2));
						else includeNames.Add(p);
					}
				}
			}
			output.Reset();

			writer.Find("FireEventsOnBrackets=True");

			hasFlatMap = (flatMap != null) && (flatMap.Size() > 0);
			hasWildcards = (wildcardNames != null) && (wildcardNames.GetCount() > 0);
		}

		public virtual TypedHashtable<string, string> ReadFlatMap() {
			throw new NamedException("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}


		/// <summary>
		/// hasFlatMap is taken from the input map size, while the stored map holds the converted
		/// keys.
		/// </summary>
		public virtual void SetFlatMap(ExtraInfoMap map) {
			this.flatMap = BuildFlatMap(map, false, null, LowerCaseKeys);
			hasFlatMap = (map != null) && (map.Size() > 0);
		}

		/// <summary>
		/// The literal null marks the value as null without appending anything. Other text
		/// accumulates in valueBuffer until WriteEnd clears it.
		/// </summary>
		public virtual void WriteValue(string value) {
			if (LastError != null) return;  // Exit on exception

			try {
				if (!value.Equals("null")) {
					valueBuffer.Append(JsonPathHelper.StripQuotes(Utilities.UnescapeJson(value)));
					valueIsNull = false;
				} else {
					valueIsNull = true;
				}
			} catch (Exception e) {
				LastError = e;
			}
		}

		public virtual void WriteStart(string json) {
			if (LastError != null) return;  // Exit on exception

			try {
				// Grows the stack while depth is on the last slot, because ToPath increments depth
				// before writing into the stack.
				if (depth == (pathStack.Length-1))
					GrowPathStack();
				inObject = false;
				inArray = false;
				if (json.Equals("{")) {
					inObject = true;
				} else if (json.Equals("[")) {
					inArray = true;
				} else {
					if ((hasWildcards) && wildcardNames.Contains(pathBuffer.ToString())) {
						output.PushNode(pathBuffer.ToString() + "/*");
						json = "*";
					}
					ToPath("/" + json);
				}
				if (inObject || inArray) {
					if (!output.HasCurrent())
						FlushRows();
					string path = pathBuffer.ToString();
					if (includeNames.Contains(path))
						output.PushNode(path);
				}
				valueIsNull = true;
			} catch (Exception e) {
				LastError = e;
			}
		}


		/// <summary>
		/// A closing bracket, or an end with one writer item left, closes the open node when its
		/// name equals the current path. A top-level end also flushes rows and pops. An empty token
		/// is a value end: the value is written and buffers are reset. The path is popped unless
		/// the value's top writer item is "[". A non-value end with zero or one writer items only
		/// pops.
		/// </summary>
		public virtual void WriteEnd(string json) {
			if (LastError != null) return;  // Exit on exception

			bool isValue = false;
			int end = writer.CountItems() - 1;

			if (json.Equals("]") || json.Equals("}") || end == 0) {
				if (output.HasCurrent() && pathBuffer.ToString().Equals(output.GetCurrentName())) {
					try {
						output.CloseCurrentNode();
					} catch (Exception e) {
						LastError = e;
					}
				}

				if (end == 0) {
					try {
						FlushRows();
						PopPath();
					} catch (Exception e) {
						LastError = e;
					}
				}
			} else {
				if (Utilities.IsNullOrEmpty(json)) {
					// A value is only generated on a push and not arrayStart / arrayEnd
					isValue = true;
				}
				if (!isValue && (writer.GetSize() == 1 || writer.GetSize() == 0)) {
					PopPath();
				} else {
					try {
						WriteCurrentValue(json);
					} catch (Exception e) {
						LastError = e;
					}
					valueBuffer.SetLength(0);
					valueIsNull = true;

					if (!isValue || !writer.GetItem(end).Equals("["))
						PopPath();
				}
			}
		}


		/// <summary>
		/// These events are accepted and ignored.
		/// </summary>
		public void WriteIndexed(int type, string value) { }
		public void WriteComment(string value) { }
		public void WriteDirective(string value) { }


		/// <summary>
		/// A flat-map hit on the plain path becomes a mapping to the mapped name. Otherwise, with
		/// flattening enabled and a node open, the path becomes a column name. In any other case
		/// the value is dropped.
		/// </summary>
		protected internal virtual void WriteCurrentValue(string value) {
			string path = pathBuffer.ToString();
			if (hasFlatMap && flatMap.ContainsKey(path)) {
				output.AddMapping(path, (string) flatMap.Get(path), valueIsNull ? null : valueBuffer.ToString());
			} else if (flattenEnabled && output.HasCurrent()) {
				output.AddColumn(path, valueIsNull ? null : valueBuffer.ToString());
			}
		}


		/// <summary>
		/// Hides the static JsonPathHelper.ToPath. Example: buffer "/json" (length 5) with
		/// ToPath("/a") stores 5 and gives "/json/a", and PopPath truncates back to "/json".
		/// </summary>
		protected internal new void ToPath(string json) {
			depth++;
			pathStack[depth] = pathBuffer.Length();
			pathBuffer.Append(json);
		}

		protected internal void PopPath() {
			pathBuffer.SetLength(pathStack[depth]);
			depth--;
		}

		/// <summary>
		/// Drains output: each batch of rows becomes a flattened binding with the element map. It
		/// is committed directly, or handed to the receiver when one is set.
		/// </summary>
		private void FlushRows() {
			while (output.HasRows()) {
				Binding elem = recordSink.NewBinding();
				elem.SetFlattened(true);
				elem.SetRows(output.TakeRows());
				elem.SetElementMap(output.GetElementMap());
				if (receiver == null) {
					recordSink.CommitBinding();
				} else receiver.Receive(recordSink);
			}
		}

		/// <summary>
		/// Doubles the capacity and copies the recorded lengths.
		/// </summary>
		private void GrowPathStack() {
			int size = (pathStack.Length * 2);
			int[] newBuffer = new int[size];
			int i;
			for (i=0; i < pathStack.Length; i++) {
				newBuffer[i] = pathStack[i];
			}
			pathStack = newBuffer;
		}

		public static int DefaultOutputMode = JsonTableBuilder.OmitNulls;
		public static int NoOutputMode = JsonTableBuilder.IncludeNulls;
	}

	/// <summary>
	/// Adds a second path, flatPathBuffer, that tracks array positions as "[n]" segments, so
	/// flat-map keys with indexes can match. flatDepth of -1 means empty.
	/// </summary>
	internal class JsonStreamFlatten : JsonStreamBase {

		protected internal bool hasIndexedPaths;

		protected internal bool hasArrayEnd;

		protected internal TextBuilder flatPathBuffer;

		private int[] flatPathStack;

		private int flatDepth;


		/// <summary>
		/// Scans the converted keys once, so the extra lookups in WriteCurrentValue only run when a
		/// key ends in "]" or has a '[' after its first character.
		/// </summary>
		public override void SetFlatMap(ExtraInfoMap map) {
			base.SetFlatMap(map);

			ListEnumerator e;
			string key;
			if (hasFlatMap) {
				e = flatMap.GetKeys();
				while (e.HasMore()) {
					key = (string) e.NextItem();

					if (!hasArrayEnd && key.EndsWith("]")) {
						hasArrayEnd = true;
					}
					if (!hasIndexedPaths && (key.IndexOf('[') > 0)) {
						hasIndexedPaths = true;
					}
				}
			}
		}


		/// <summary>
		/// Acts only while a node is open. Inside the node (flat path longer than the node name), a
		/// container start pushes "[index]" when the enclosing writer item is "[", and an empty
		/// segment otherwise. Name tokens push "/name". Otherwise the flat path restarts as a copy
		/// of the plain path. The empty pushes keep the flat stack in step with the pops in
		/// WriteEnd.
		/// </summary>
		public override void WriteStart(string json) {
			if (LastError != null) return;  // Exit on exception

			base.WriteStart(json);
			if (!output.HasCurrent()) return;

			try {
				if (flatPathBuffer.Length() > output.GetCurrentName().Length) {
					if (inArray || inObject) {
						int i = writer.CountItems() - 2;
						if (writer.GetItem(i).Equals("[")) {
							PushFlatPath("[" + writer.GetIndex(i) + "]");
						} else {
							PushFlatPath("");
						}
					} else {
						PushFlatPath("/" + json);
					}
				} else {
					flatDepth = -1;
					flatPathBuffer.SetLength(0);
					PushFlatPath(pathBuffer.ToString());
				}
			} catch (Exception e) {
				LastError = e;
			}
		}


		/// <summary>
		/// Only non-empty tokens pop the flat path; value ends push nothing in WriteStart, so they
		/// pop nothing.
		/// </summary>
		public override void WriteEnd(string json) {
			if (LastError != null) return;  // Exit on exception

			try {
				base.WriteEnd(json);
				if (!Utilities.IsNullOrEmpty(json)) {
					PopFlatPath();
				}
			} catch (Exception e) {
				LastError = e;
			}
		}


		/// <summary>
		/// First tries flat path plus the top writer index, e.g. "/json/tags" at index 1 gives
		/// "/json/tags[1]", and continues either way. An exact indexed flat-path hit maps and
		/// returns without adding a column. Otherwise the flat path names a column when flattening,
		/// or the base looks up the plain path.
		/// </summary>
		protected internal override void WriteCurrentValue(string value) {
			if (hasArrayEnd) {
				int i = writer.CountItems() - 1;
				string key = flatPathBuffer.ToString() + "[" + writer.GetIndex(i) + "]";
				if (flatMap.ContainsKey(key)) {
					output.AddMapping(key, (string) flatMap.Get(key), valueIsNull ? null : valueBuffer.ToString());
				}
			}

			if (hasIndexedPaths) {
				string key = flatPathBuffer.ToString();
				if (flatMap.ContainsKey(key)) {
					output.AddMapping(key, (string) flatMap.Get(key), valueIsNull ? null : valueBuffer.ToString());
					return;
				}
			}

			if (flattenEnabled && output.HasCurrent()) {
				output.AddColumn(flatPathBuffer.ToString(), valueIsNull ? null : valueBuffer.ToString());
			} else if (hasFlatMap) {
				base.WriteCurrentValue(value);
			}
		}


		private void PushFlatPath(string buffer) {
			flatDepth++;
			flatPathStack[flatDepth] = flatPathBuffer.Length();
			flatPathBuffer.Append(buffer);
		}

		/// <summary>
		/// Ignores pops on an empty flat stack.
		/// </summary>
		private void PopFlatPath() {
			if (flatDepth >= 0) {
				flatPathBuffer.SetLength(flatPathStack[flatDepth]);
				flatDepth--;
			}
		}
	}

	/// <summary>
	/// Captures the raw JSON of any subtree whose path is a flat-map key through jsonWriter, and
	/// emits it as one mapping when that scope closes at its root. pendingKeys lists keys not yet
	/// seen as values.
	/// </summary>
	internal class JsonStreamFlattenBuffered : JsonStreamFlatten {

		private bool trackPending;

		private ExtraInfoMap pendingKeys;

		private JsonWriter jsonWriter;

		private TextBuilder rawValue;

		internal bool rowWritten;

		internal static char[] EscapeChars;


		/// <summary>
		/// Seeds pendingKeys with every converted key and enables tracking only when there is a
		/// map.
		/// </summary>
		public override void SetFlatMap(ExtraInfoMap map) {
			base.SetFlatMap(map);

			if (hasFlatMap) {
				pendingKeys = new ExtraInfoMap(flatMap.Size());
				ListEnumerator e = flatMap.GetKeys();
				while (e.HasMore()) {
					pendingKeys.Put((string) e.NextItem(), "");
				}
				trackPending = true;
			} else {
				trackPending = false;
			}
		}

		/// <summary>
		/// While a capture scope is open, the raw value text, still escaped and quoted, is kept in
		/// rawValue for the next WriteEnd, which always clears it.
		/// </summary>
		public override void WriteValue(string value) {
			if (LastError != null) return;  // Exit on exception

			base.WriteValue(value);
			try {
				if (!jsonWriter.IsEmpty()) {
					rawValue.Append(value);
				}
			} catch (Exception e) {
				LastError = e;
			}
		}


		/// <summary>
		/// Opening a capture scope drops pendingKeys, but trackPending stays set, so later
		/// container starts still check for scopes. While any scope is open, each container start
		/// forwards the enclosing writer item to jsonWriter.
		/// </summary>
		public override void WriteStart(string json) {
			if (LastError != null) return;  // Exit on exception

			base.WriteStart(json);
			if (!output.HasCurrent()) return;

			try {
				if (trackPending) {
					if (inArray || inObject) {
						string path = pathBuffer.ToString();
						if (flatMap.ContainsKey(path)) {
							if (jsonWriter.IsEmpty() || !jsonWriter.GetCurrentName().Equals(path)) {
								jsonWriter.PushScope(path);
								pendingKeys = null;
							}
						}

						if (hasIndexedPaths) {
							string flatPath = flatPathBuffer.ToString();
							if (flatMap.ContainsKey(flatPath)) {
								if (jsonWriter.IsEmpty() || !jsonWriter.GetCurrentName().Equals(flatPath)) {
									jsonWriter.PushScope(flatPath);
									pendingKeys = null;
								}
							}
						}
					}

					if (!jsonWriter.IsEmpty()) {
						if (inArray) {
							jsonWriter.WriteStringToAll(writer.GetItem(writer.CountItems() - 2));
						} else if (inObject) {
							jsonWriter.AddArrayItemToAll(writer.GetItem(writer.CountItems() - 2));
						}
					}
				}
			} catch (Exception e) {
				LastError = e;
			}
		}


		/// <summary>
		/// "]" ends open objects and "}" ends open arrays in the capture. When that returns the
		/// writer to its root, the whole captured JSON is mapped under the scope name and the scope
		/// is popped. Value ends, or names ending deeper in the parser stack, add a pair to every
		/// open scope below the root and set rowWritten. The base handling always follows.
		/// </summary>
		public override void WriteEnd(string json) {
			if (LastError != null) return;  // Exit on exception

			try {
				if (!jsonWriter.IsEmpty()) {
					if (json.Equals("]")) {
						jsonWriter.EndAllObjects();
						if (jsonWriter.IsRoot()) {
							output.AddMapping(jsonWriter.GetCurrentName(), (string) flatMap.Get(jsonWriter.GetCurrentName()), jsonWriter.ToJson());
							jsonWriter.PopScope();
						}
					} else if (json.Equals("}")) {
						jsonWriter.EndAllArrays();
						if (jsonWriter.IsRoot()) {
							output.AddMapping(jsonWriter.GetCurrentName(), (string) flatMap.Get(jsonWriter.GetCurrentName()), jsonWriter.ToJson());
							jsonWriter.PopScope();
						}
					} else if (Utilities.IsNullOrEmpty(json) || (writer.GetSize() != 0 && writer.GetSize() != 1)) {
						if (!jsonWriter.IsRoot()) {
							jsonWriter.AddPairToAll(json, rawValue.ToString());
							rowWritten = true;
						}
					}
				}
				base.WriteEnd(json);
			} catch (Exception e) {
				LastError = e;
			} finally {
				rawValue.SetLength(0);
			}
		}


		/// <summary>
		/// Once rowWritten is set, an empty value takes only the "[index]" mapping and skips the
		/// base. Otherwise each seen path or flat path is struck from pendingKeys, and tracking
		/// ends when none remain.
		/// </summary>
		protected internal override void WriteCurrentValue(string value) {
			if (rowWritten && Utilities.IsNullOrEmpty(value)) {
				if (hasArrayEnd) {
					int i = writer.CountItems() - 1;
					string key = flatPathBuffer.ToString() + "[" + writer.GetIndex(i) + "]";
					if (flatMap.ContainsKey(key)) {
						output.AddMapping(key, (string) flatMap.Get(key), valueIsNull ? null : valueBuffer.ToString());
					}
				}
			} else {
				if (trackPending && pendingKeys != null) {
					string path = pathBuffer.ToString();
					if (pendingKeys.ContainsKey(path)) {
						pendingKeys.Remove(path);
					}
					if (hasIndexedPaths) {
						string flatPath = flatPathBuffer.ToString();
						if (pendingKeys.ContainsKey(flatPath)) {
							pendingKeys.Remove(flatPath);
						}
					}
					if (pendingKeys.Size() == 0) {
						pendingKeys = null;
						trackPending = false;
					}
				}
				base.WriteCurrentValue(value);
			}
		}
	}
}
