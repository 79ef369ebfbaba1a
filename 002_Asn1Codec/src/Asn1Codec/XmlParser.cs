/*
 * Parses XML or HTML-like text one character at a time: AddCharacter counts positions and lines,
 * then ProcessChar runs a state machine keyed by the int state constants. Text builds up in
 * charPool and leaves through Flush. Tag names, attribute values, comments and declarations build
 * up in tagBuffer, and entity names build up in entityBuffer. Each finished piece goes to a
 * virtual Handle method that forwards to the IItemSink handler. With buildDom set, OpenElement and
 * CloseElement build a PathNode2 tree that FindNode and SelectNode walk by slash-separated paths.
 * With IsClosed set, open element names and namespace scopes are tracked, so an end tag that does
 * not match throws; the constructor must run Initialize before any input is fed.
 */
using System;
using System.Collections;
using System.IO;

namespace Asn1Codec
{
	/// <summary>
	///  Lightweight XML parser that runs its input through a character state machine, reports markup to a handler
	///  and can build a node tree that supports simple path queries.
	/// </summary>
	internal partial class XmlParser : TextProcessorBase
	{
		/// <summary>
		/// Size of the char array ParseNumber reads the file into on each pass.
		/// </summary>
		public const int BufferSize4 = 10000;

		/// <summary>
		/// Error codes given to MimeCodecException. 210 is used both when a DOM call needs BuildDOM
		/// and when parsing ended without markup.
		/// </summary>
		public const int ErrorUnbalancedElement = 201;

		public const int ErrorInvalidIndex = 202;

		public const int ErrorUnknownAttributePrefix = 203;

		public const int ErrorInvalidMarkup = 204;

		public const int ErrorInvalidEndState = 205;

		public const int ErrorUnbalancedDocument = 206;

		public const int ErrorInvalidXPath = 207;

		public const int ErrorReserved208 = 208;

		public const int ErrorReserved209 = 209;

		public const int ErrorBuildDomRequired = 210;

		/// <summary>
		/// Thrown by FindAttribute for a missing attribute, but only while IsEnabled is set.
		/// </summary>
		public const int ErrorTextContent = 107;

		public const int ErrorDomUnavailable = 10201;

		/// <summary>
		/// Modes for Flush. The mode decides whether pending text reaches HandleRawText, HandleText
		/// or both, and whether trailing whitespace stays behind in the pool.
		/// </summary>
		private const int FlushText = 0;

		private const int FlushData = 1;

		private const int FlushTrimmed = 2;

		private const int FlushLine = 3;

		/// <summary>
		/// Values of the state field, used only as case labels in ProcessChar. They need only be
		/// distinct, which is why the numbering has gaps and out-of-order values such as 29 to 31.
		/// </summary>
		private const int StateText = 0;

		private const int StateTagName = 1;

		private const int StateTagOpen = 2;

		private const int StateInTag = 3;

		private const int StateAttributeName = 4;

		private const int StateAfterAttributeName = 5;

		private const int StateBeforeValue = 6;

		private const int StateUnquotedValue = 7;

		private const int StateTagClosed = 8;

		private const int StateReserved1 = 9;

		private const int StateReserved2 = 10;

		private const int StateSingleQuotedValue = 11;

		private const int StateDoubleQuotedValue = 12;

		private const int StateEndTagStart = 13;

		private const int StateEndTagName = 29;

		private const int StateTextEntity = 14;

		private const int StateUnquotedEntity = 15;

		private const int StateSingleQuotedEntity = 16;

		private const int StateDoubleQuotedEntity = 17;

		private const int StateAfterEndTag = 18;

		private const int StateCommentOpen = 19;

		private const int StateComment = 20;

		private const int StateCommentDash = 30;

		private const int StateCommentClose = 31;

		private const int StateProcessingInstruction = 21;

		private const int StateDeclaration = 22;

		private const int StateDoctype = 23;

		private const int StateEvdeFen = 24;

		private const int StateSection = 25;

		private const int StateDoctypeSingleQuote = 26;

		private const int StateDoctypeDoubleQuote = 27;

		private const int StateDoctypeSubset = 28;

		/// <summary>
		/// Bits kept in Priority. The constructor sets Priority to 3, which is 1 | 2, so unknown
		/// attribute and element prefixes are both reported rather than thrown by default.
		/// </summary>
		private const int IgnoreAttributePrefixFlag = 1;

		private const int IgnoreElementPrefixFlag = 2;

		/// <summary>
		/// The last character ProcessChar finished with. Together with charBeforePrevious it
		/// detects two- and three-character endings such as "?&gt;", "/&gt;", "--" and "]]&gt;".
		/// </summary>
		private char previousChar;

		/// <summary>
		/// Updated only at the end of ProcessChar. ResetState sets both history fields to ' ', so
		/// the first characters of a new document can never complete a closing pair.
		/// </summary>
		private char charBeforePrevious;

		/// <summary>
		/// Holds the characters between '&amp;' and the character that ends the entity;
		/// ResolveEntity reads it and clears it.
		/// </summary>
		private TextBuilder entityBuffer;

		/// <summary>
		/// One buffer shared, in turn, by the tag name, an attribute name, then its value, comment
		/// text, processing instruction text and declaration text. Each End method clears it so the
		/// next piece starts empty.
		/// </summary>
		private TextBuilder tagBuffer;

		/// <summary>
		/// The replacement text ResolveEntity produces. The calling state appends it to the text
		/// pool or to the attribute value.
		/// </summary>
		private TextBuilder entityValueBuffer;

		/// <summary>
		/// Copy of every input character while recording is on. While it is non-null, entities in
		/// text and single-quoted values are kept as written and the comment event waits for the
		/// final '&gt;'.
		/// </summary>
		private TextBuilder rawCapture;

		/// <summary>
		///  Holds all input text while content capture is enabled.</summary>
		protected internal TextBuilder contentBuffer;

		/// <summary>
		/// Name of the attribute whose value is being gathered in tagBuffer; EndAttribute consumes
		/// and clears it.
		/// </summary>
		private string attributeName;

		/// <summary>
		/// When true, OpenElement creates PathNode2 nodes and flushed text is also appended to the
		/// current node.
		/// </summary>
		private bool buildDom;

		/// <summary>
		///  Names of the elements that are currently open, used to catch unbalanced tags.</summary>
		protected internal ObjectStack2 openElements;

		/// <summary>
		///  One entry per open element, holding the namespaces declared on it.</summary>
		protected internal ObjectStack2 namespaceStack;

		/// <summary>
		///  All namespace declarations encountered.</summary>
		protected internal ObjectStack2 namespaceList;

		/// <summary>
		///  Cache of resolved element and attribute names.</summary>
		protected internal ObjectHashtable nameTable;

		/// <summary>
		/// When true, each namespace declaration is also appended to namespaceList;
		/// SetIgnoreEntities sets it.
		/// </summary>
		private bool trackNamespaces;

		/// <summary>
		/// The path recorded by the last successful SelectNode. When resolveXPathOnSet is on, it
		/// holds the node's own GetPath result rather than the text that was passed in.
		/// </summary>
		private string currentXPath;

		/// <summary>
		///  Attributes of the current element.</summary>
		protected internal ObjectStack2 attributeList;

		/// <summary>
		///  Node that is being built while parsing with the DOM enabled.</summary>
		protected internal PathNode2 rootNode;

		/// <summary>
		///  Node selected by the last XPath.</summary>
		protected internal PathNode2 currentNode;

		/// <summary>
		/// Innermost namespace with an empty prefix. CloseElement recomputes it after each element,
		/// and it becomes null when no such namespace is in scope.
		/// </summary>
		private NameValueAttribute defaultNamespace;

		/// <summary>
		/// When set, every newline in text triggers FlushLine, so handlers receive text line by
		/// line instead of waiting for the next tag.
		/// </summary>
		private bool flushOnNewLine;

		/// <summary>
		///  Number of characters parsed so far.</summary>
		internal int position;

		/// <summary>
		///  Offset in the input where the current tag starts.</summary>
		private int tagStart;

		/// <summary>
		///  Current line number.</summary>
		internal int lineNumber;

		internal int lastCharCount;

		internal int lastColumn;

		/// <summary>The file the parsed script comes from; "string-data" for text given as a string.</summary>
		internal string xmlDeclaration;

		/// <summary>The folder of the parsed script, against which its relative paths resolve.</summary>
		internal string emptyText;

		/// <summary>The line count and position before a script's own text, after the lines put ahead of it; error lines are counted from there.</summary>
		internal int uX;

		internal int uG;

		/// <summary>
		///  When set, only tags starting with this text are parsed as markup.</summary>
		private string allowedXPath;

		/// <summary>
		/// Namespace object with empty prefix and URI that ResetState puts into defaultNamespace;
		/// it must exist before Initialize runs.
		/// </summary>
		private NameValueAttribute emptyNamespace;

		/// <summary>
		/// Current ProcessChar state; ValidateEndState accepts only StateText or StateTagClosed at
		/// the end of input.
		/// </summary>
		private int state;

		/// <summary>
		/// Pending text content not yet flushed. Inside a "&lt;![...[" section it holds the section
		/// body instead.
		/// </summary>
		private TextBuilder charPool;

		/// <summary>
		/// Name of the element whose start tag is being read. StartTag sets it, and OpenElement
		/// clears it after reporting.
		/// </summary>
		private string tagName;

		/// <summary>
		/// When set, extra '-' characters, and characters EcCurve.IsValidCharacter accepts, may
		/// come between "--" and '&gt;' without an error.
		/// </summary>
		private bool htmlComments;

		private bool resolveXPathOnSet;

		/// <summary>
		/// Set by a start tag named SCRIPT, in any case. While set, any further start tag is handed
		/// back as text; end tags are still parsed, and the SCRIPT end tag clears it.
		/// </summary>
		private bool inScript;

		/// <summary>
		/// Keeps all trailing whitespace as raw text in FlushTrimmed, and keeps whitespace after a
		/// tag inside the following text.
		/// </summary>
		private bool preserveWhitespace;

		/// <summary>
		/// Receives the events; while it is null, every Handle method does nothing.
		/// </summary>
		private IItemSink handler;

		/// <summary>
		/// When true, base.ThrowPendingErrors runs after every character and after every buffer
		/// ParseNumber reads.
		/// </summary>
		private bool checkPendingException;

		/// <summary>
		/// Accepts an IItemSink as is, or wraps an IPathSink in PathSinkItems. Any other sink
		/// leaves handler null, so parsing runs but reports nothing.
		/// </summary>
		public XmlParser(object sink, object options)
			: base(options)
		{
			emptyNamespace = new NameValueAttribute("", "");
			state = StateText;
			previousChar = '\0';
			charBeforePrevious = '\0';
			charPool = null;
			entityBuffer = null;
			tagBuffer = null;
			entityValueBuffer = null;
			rawCapture = null;
			contentBuffer = null;
			tagName = null;
			attributeName = null;
			IsClosed = false;
			buildDom = false;
			htmlComments = false;
			openElements = null;
			namespaceStack = null;
			namespaceList = null;
			nameTable = new ObjectHashtable();
			trackNamespaces = true;
			currentXPath = "";
			resolveXPathOnSet = true;
			attributeList = null;
			rootNode = null;
			currentNode = null;
			defaultNamespace = null;
			Label = "";
			Description = "";
			// 3 sets both ignore-prefix bits, IgnoreAttributePrefixFlag and
			// IgnoreElementPrefixFlag.
			Priority = 3;
			flushOnNewLine = true;
			inScript = false;
			preserveWhitespace = false;
			IsEnabled = false;
			position = 0;
			tagStart = 0;
			handler = null;
			checkPendingException = true;
			lineNumber = 1;
			lastCharCount = 0;
			lastColumn = 0;
			xmlDeclaration = "string-data";
			emptyText = "";
			allowedXPath = null;
			if (sink is IItemSink)
			{
				handler = (IItemSink)sink;
			}
			else if (sink is IPathSink)
			{
				handler = new PathSinkItems((IPathSink)sink);
			}
			// Allocates the buffers and stacks and runs ResetState; every other method assumes
			// these objects exist.
			Initialize();
		}

		public void SetHandler(object sink)
		{
			// Unlike the constructor, a sink of neither type leaves the previous handler in place
			// instead of clearing it.
			if (sink is IItemSink)
			{
				handler = (IItemSink)sink;
			}
			else if (sink is IPathSink)
			{
				handler = new PathSinkItems((IPathSink)sink);
			}
		}

		protected internal override string ReadConfigValue(ConnectionOptions7 option)
		{
			// A bare option, meaning one given without a value, returns the current setting as
			// text; an option with a value applies it and returns "". Names not matched here go to
			// the base class.
			if (option.MatchesName("IgnoreBadAttributePrefixes"))
			{
				if (option.IsBare())
				{
					return ColumnVisitor.ConcatToString<object, object>("", GetCharset(), 902, 970);
				}
				SetIgnoreAttributePrefixes(option.ParseBool());
			}
			else if (option.MatchesName("IgnoreBadElementPrefixes"))
			{
				if (option.IsBare())
				{
					return ColumnVisitor.ConcatToString<object, object>("", GetBufferSize(), 1018, 950);
				}
				// IgnoreBadElementPrefixes is stored through SetKeepText, which sets the
				// element-prefix bit in Priority.
				SetKeepText(option.ParseBool());
			}
			else if (option.MatchesName("CacheContent"))
			{
				if (option.IsBare())
				{
					return ColumnVisitor.ConcatToString<object, object>("", HasContentCapture(), 854, 794);
				}
				SetContentCapture(option.ParseBool());
			}
			else if (option.MatchesName("HTMLComments"))
			{
				if (option.IsBare())
				{
					return ColumnVisitor.ConcatToString<object, object>("", htmlComments, 264, 324);
				}
				htmlComments = option.ParseBool();
			}
			else if (option.MatchesName("ResolveXPathOnSet"))
			{
				if (option.IsBare())
				{
					return ColumnVisitor.ConcatToString<object, object>("", resolveXPathOnSet, 589, 513);
				}
				resolveXPathOnSet = option.ParseBool();
			}
			else if (option.MatchesName("CustomNamespace"))
			{
				if (option.IsBare())
				{
					return "";
				}
				AddCustomNamespaces(option.GetValue());
			}
			else if (option.MatchesName("PreserveWhitespace"))
			{
				if (option.IsBare())
				{
					return ColumnVisitor.ConcatToString<object, object>("", preserveWhitespace, 112, 60);
				}
				preserveWhitespace = option.ParseBool();
			}
			else if (option.MatchesName("ErrorOnEmptyAttr"))
			{
				if (option.IsBare())
				{
					// ErrorOnEmptyAttr is stored in IsEnabled, which makes FindAttribute throw
					// ErrorTextContent for a missing attribute instead of returning "".
					return ColumnVisitor.ConcatToString<object, object>("", IsEnabled, 887, 827);
				}
				IsEnabled = option.ParseBool();
			}
			else if (option.MatchesName("HasXPath") && !option.IsBare())
			{
				return ColumnVisitor.ConcatToString<object, object>("", IsValidXPath(option.GetValue()), 613, 553);
			}
			else if (option.MatchesName("CheckPendingException"))
			{
				if (option.IsBare())
				{
					return string.Concat("", checkPendingException);
				}
				checkPendingException = option.ParseBool();
			}
			else
			{
				return base.ReadConfigValue(option);
			}
			return "";
		}

		/// <returns>
		///  True if all input text is being captured.</returns>
		public bool IsHtmlCaching()
		{
			return contentBuffer != null;
		}

		/// <summary>
		///  Enables or disables capturing of all input text.</summary>
		public void SetHtmlCaching(bool enable)
		{
			if (enable && contentBuffer == null)
			{
				contentBuffer = new TextBuilder();
			}
			else if (!enable)
			{
				contentBuffer = null;
			}
		}

		/// <summary>
		///  True if whitespace around text is kept.</summary>
		protected internal bool IsShiftJis()
		{
			return preserveWhitespace;
		}

		protected internal void SetPreserveWhitespace(bool preserve)
		{
			preserveWhitespace = preserve;
		}

		/// <summary>
		///  Adds a namespace given as "prefix:uri".</summary>
		public void AddCustomNamespaces(string value)
		{
			// colon holds the split point in value; a negative result makes the call do nothing.
			// The text before it becomes the prefix and the text after it the URI.
			int colon = StringIndexer.N<string, string>(value, ":", 163, 211);
			if (colon <= -1)
			{
				return;
			}
			string prefix = ByteConverter.Substring(value, 0, colon);
			string uri = ByteConverter.SubstringFrom(value, colon + 1);
			// The constructor takes the URI first and the prefix second; FindNamespace matches the
			// prefix through GetProductLabel, and GetValue yields the URI.
			NameValueAttribute ns = new NameValueAttribute(uri, prefix);
			if (trackNamespaces)
			{
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(namespaceList, ns, 1020, 'Ϫ');
			}
			// Once names have been cached, the namespace is not put into a scope. It is written
			// into every cached name that has this prefix and still has an empty URI.
			if (nameTable.GetCount() > 0)
			{
				IEnumerator keys = ArrayCopyHelper.GetKeys(nameTable);
				while (keys.MoveNext())
				{
					XmlName name = (XmlName)ArrayCopyHelper.GetValue(nameTable, (string)keys.Current);
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(name.Prefix, prefix, 297, 340) && MelmeTro.unauth_rst.StringsEqual<string, string>(name.NamespaceUri, "", 163, 222))
					{
						name.NamespaceUri = uri;
					}
				}
			}
			else
			{
				// Before any element is open the stack may be empty, so a bottom placeholder scope
				// is pushed to hold custom namespaces; the last entry is then filled in lazily.
				if (namespaceStack.GetCount() == 0)
				{
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(namespaceStack, null, 966, 'ϐ');
				}
				int last = namespaceStack.GetCount() - 1;
				ObjectStack2 scope = (ObjectStack2)namespaceStack.ReadAt(last);
				if (scope == null)
				{
					scope = new ObjectStack2();
					namespaceStack.PlaceItem(scope, last);
				}
				scope.Add(ns);
			}
		}

		/// <returns>
		///  True if a selected XPath is replaced by the resolved path of the node.</returns>
		public bool GetResolveXPathOnSet()
		{
			return resolveXPathOnSet;
		}

		public void SetResolveXPathOnSet(bool resolve)
		{
			resolveXPathOnSet = resolve;
		}

		public void SetDefaultNamespaceValue(string value)
		{
			// Changes the object defaultNamespace currently refers to; right after ResetState that
			// object is emptyNamespace itself.
			defaultNamespace.SetValue(value);
		}

		/// <summary>
		///  When set, an unknown attribute prefix is reported instead of thrown.</summary>
		public void SetIgnoreAttributePrefixes(bool ignore)
		{
			// Sets or clears only bit 1. For example, Priority 3 with ignore false gives 3 & ~1 =
			// 2, and with ignore true it stays 3.
			Priority = ignore ? Priority | IgnoreAttributePrefixFlag : Priority & ~IgnoreAttributePrefixFlag;
		}

		/// <returns>
		///  True if an unknown attribute prefix is reported instead of thrown.</returns>
		public bool GetCharset()
		{
			// Whatever the name says, this reads only the attribute-prefix bit, which
			// GetAttributeNamespace checks.
			return (Priority & IgnoreAttributePrefixFlag) != 0;
		}

		/// <summary>
		///  When set, an unknown element prefix is reported instead of thrown.</summary>
		public void SetKeepText(bool ignore)
		{
			// Sets or clears only bit 2, the bit GetElementNamespace checks through GetBufferSize.
			Priority = ignore ? Priority | IgnoreElementPrefixFlag : Priority & ~IgnoreElementPrefixFlag;
		}

		/// <returns>
		///  True if an unknown element prefix is reported instead of thrown.</returns>
		public bool GetBufferSize()
		{
			return (Priority & IgnoreElementPrefixFlag) != 0;
		}

		/// <returns>
		///  True if raw input is being recorded.</returns>
		public bool HasRecordBuffer()
		{
			return rawCapture != null;
		}

		public void SetRecordBuffer(bool record)
		{
			// Turning recording on always starts with an empty buffer, which drops anything
			// recorded before.
			rawCapture = record ? new TextBuilder() : null;
		}

		/// <summary>
		///  Returns the raw input recorded since the last call. A trailing '&lt;' that may start a tag is kept back
		///  for the next call.</summary>
		public string ThrowPendingErrors()
		{
			// Recording must be on, since rawCapture is used without a null check; the buffer is
			// emptied before the check below.
			string text = ValueHelper2.ConvertToString<object>(rawCapture, 'Ʀ', 389);
			int length = CountChars(text);
			rawCapture.SetLength(0);
			// The held-back '<' is considered only in the two text states and only for non-empty
			// text. It goes back into rawCapture, so the next call returns it together with the
			// rest of the tag.
			if ((state == StateTagClosed || state == StateText) && length >= 1)
			{
				if (ColumnVisitor.ReadCharAt<string>(text, length - 1, 'ƹ', 'ǖ') == '<')
				{
					text = ByteConverter.Substring(text, 0, length - 1);
					rawCapture.Append('<');
				}
			}
			return text;
		}

		public void SetIgnoreEntities(bool track)
		{
			// Controls only whether declarations are appended to namespaceList; scoping and
			// resolution go on either way.
			trackNamespaces = track;
		}

		private void Initialize()
		{
			charPool = new TextBuilder();
			entityBuffer = new TextBuilder(16);
			tagBuffer = new TextBuilder(16);
			entityValueBuffer = new TextBuilder(16);
			openElements = new ObjectStack2();
			namespaceStack = new ObjectStack2();
			attributeList = new ObjectStack2();
			namespaceList = new ObjectStack2();
			// Runs after the allocations above because it clears those objects in place.
			ResetState();
		}

		private void ResetState()
		{
			// Clears all parse, DOM, attribute and namespace state and sets the charset back to
			// utf-8. lineNumber is not reset here, so line counting continues across documents.
			state = StateText;
			previousChar = ' ';
			charBeforePrevious = ' ';
			inScript = false;
			charPool.SetLength(0);
			entityBuffer.SetLength(0);
			tagBuffer.SetLength(0);
			entityValueBuffer.SetLength(0);
			tagName = "";
			attributeName = "";
			position = 0;
			tagStart = 0;
			TableInfoCollection.ClearList<ArrayList>(openElements, 162, 133);
			TableInfoCollection.ClearList<ArrayList>(namespaceStack, 850, 885);
			rootNode = null;
			currentNode = null;
			TableInfoCollection.ClearList<ArrayList>(attributeList, 795, 828);
			TableInfoCollection.ClearList<ArrayList>(namespaceList, 993, 966);
			// Recomputed from the scopes as elements close; before any declaration it is the
			// shared empty namespace.
			defaultNamespace = emptyNamespace;
			if (contentBuffer != null)
			{
				contentBuffer.SetLength(0);
			}
			if (rawCapture != null)
			{
				rawCapture.SetLength(0);
			}
			SetCharset("utf-8");
		}

		/// <returns>
		///  Number of attributes of the current element.</returns>
		internal int GetAttributeCount()
		{
			return attributeList.GetCount();
		}

		/// <returns>
		///  Name of the attribute at the index (starting at 0).</returns>
		internal string GetAttributeValue(int index)
		{
			SettingEntry entry = (SettingEntry)attributeList.GetAt(index);
			return entry.GetKey();
		}

		/// <returns>
		///  Value of the attribute at the index (starting at 0).</returns>
		internal string GetAttributeName(int index)
		{
			SettingEntry entry = (SettingEntry)attributeList.GetAt(index);
			return entry.GetValue();
		}

		/// <returns>
		///  Value of the named attribute of the current element.</returns>
		internal string FindAttribute(string name)
		{
			// Linear scan in insertion order, so with duplicate names the first entry wins.
			for (int i = 0; i < attributeList.GetCount(); i++)
			{
				SettingEntry entry = (SettingEntry)attributeList.GetAt(i);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(entry.GetKey(), name, 627, 526))
				{
					return entry.GetValue();
				}
			}
			// A missing name returns "" unless IsEnabled is set, in which case it throws.
			if (IsEnabled)
			{
				throw new MimeCodecException(ErrorTextContent, "Attribute does not exist.");
			}
			return "";
		}

		public string GetAttributeText(string name)
		{
			return FindAttribute(name);
		}

		/// <summary>
		///  Signals the end of input, so that pending text is written out and the end state is checked.</summary>
		public void EndElementNow()
		{
			// Passing eof true lets ValidateEndState also fail with ErrorBuildDomRequired when DOM
			// building was on but no element was ever opened.
			ValidateEndState(true);
		}

		public void WriteName(string text)
		{
			AppendName(text);
		}

		public string GetXPathText(string name)
		{
			// Prefers the selected node. Without one, rootNode is used; while parsing it is the
			// innermost open element, and after a complete parse it is the top element.
			if (currentNode != null)
			{
				return currentNode.FindAttributeValue(name);
			}
			if (rootNode != null)
			{
				return rootNode.FindAttributeValue(name);
			}
			return "";
		}

		/// <summary>
		///  Parses the XML text read from a stream.</summary>
		public void ParseStream(OutputStream stream)
		{
			try
			{
				// The cast calls the base class GetCharset, which gives the encoding name; this
				// class's own GetCharset returns the attribute-prefix flag instead. The charset
				// can change later when a processing instruction sets an encoding, but the reader
				// keeps the encoding it started with.
				TextReader reader = new StreamReader((Stream)stream, KeyStoreWrapper.GetEncoding<string>(((TextProcessorBase)this).GetCharset()));
				char[] buffer = new char[4096];
				int count;
				// Reads 4096 characters at a time and feeds them through WriteChars. Neither the
				// end-state check nor node selection happens here, so callers follow up with
				// EndElementNow or ValidateEndState.
				while ((count = EvdeFen.Functions.RIGHT.ReadChars<TextReader>(reader, buffer, 0, buffer.Length, 181, 168)) > 0)
				{
					WriteChars(buffer, 0, count);
				}
			}
			catch (IOException ex)
			{
				// Only IOException is wrapped, with code 305; MimeCodecException thrown by the
				// parser passes through unchanged.
				throw new MimeCodecException(ex, 305, MimeCodecException.GetExceptionText(ex));
			}
		}

		/// <summary>
		///  Parses the XML text in a file.</summary>
		public void ParseNumber(string path)
		{
			TextReader reader = null;
			try
			{
				try
				{
					reader = ArrayCopyHelper.z(new LockHandle(path));
					char[] buffer = new char[BufferSize4];
					int count;
					// Feeds characters one by one and checks pending base errors once more per
					// buffer, on top of the check ProcessChar makes after each character.
					while ((count = EvdeFen.Functions.RIGHT.ReadChars<TextReader>(reader, buffer, 0, buffer.Length, 7, 26)) > 0)
					{
						for (int i = 0; i < count; i++)
						{
							AddCharacter(buffer[i]);
						}
						if (checkPendingException)
						{
							base.ThrowPendingErrors();
						}
					}
					// After a file that built a DOM, the root is selected, so attributeList and
					// namespaceList describe the top node.
					if (rootNode != null)
					{
						CheckXPath("/");
					}
				}
				catch (IOException ex)
				{
					// Only read errors are caught here; closing errors in the finally block are
					// swallowed, so they never replace an exception already being thrown.
					throw new MimeCodecException(ex, ErrorSeek, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Could not parse XML file: ", MimeCodecException.GetExceptionText(ex), 794, '̣'));
				}
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						SymmetricCipherBase2.CloseReader<TextReader>(reader, '̴', 841);
					}
					catch (IOException)
					{
					}
				}
			}
		}

		public void FinishParsing()
		{
			ResetDocument();
		}

		public void BuildDomFromString(string value)
		{
			SettingsReader reader = new SettingsReader();
			reader.Load(this, value);
		}

		public bool HasXPathNode(string xpath)
		{
			return IsValidXPath(xpath);
		}

		public void BuildDomNode(string path)
		{
			// Needs both the flag and a tree; a parse that produced no element fails here even
			// with BuildDOM on.
			if (!(buildDom && rootNode != null))
			{
				throw new MimeCodecException(ErrorBuildDomRequired, "BuildDOM must have been enabled when parsing the file");
			}
			SettingsWriter writer = new SettingsWriter();
			writer.Save(this, path);
		}

		/// <summary>
		///  Enables capturing of all input text, so that the text of an element can be returned later.</summary>
		public void SetContentCapture(bool use)
		{
			// Unlike SetHtmlCaching, true always installs a fresh buffer, so text captured earlier
			// is lost and only offsets from later input can be read back.
			contentBuffer = use ? new TextBuilder(TextProcessorBase.BufferSize) : null;
		}

		public bool HasContentCapture()
		{
			return contentBuffer != null;
		}

		/// <returns>
		///  Attributes of the selected node, or of the current element.</returns>
		public ObjectStack2 GetCurrentNodes()
		{
			// When no node is selected, this returns the live list of the element being parsed,
			// not a copy.
			return currentNode != null ? currentNode.conditions : attributeList;
		}

		public string GetNodeName(int index)
		{
			return ((SettingEntry)GetCurrentNodes().ReadAt(index)).GetKey();
		}

		public string GetNodeValue(int index)
		{
			return ((SettingEntry)GetCurrentNodes().ReadAt(index)).GetValue();
		}

		internal void AddAttribute(string localName, string namespaceUri, string prefix, string value)
		{
			// The argument order, local name, URI, prefix, value, is the order EndAttribute passes
			// the resolved XmlName parts in.
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(attributeList, new SettingEntry(localName, namespaceUri, prefix, value), 38, '0');
		}

		public PathNode2 GetElementNode(int index)
		{
			// The index is checked against the child count before reading; a node must be selected
			// first.
			CheckElementIndex(index);
			return currentNode.GetChildAt(index);
		}

		internal void CheckElementIndex(int index)
		{
			if (!(index >= 0 && index < currentNode.GetFrameworkName()))
			{
				throw new MimeCodecException(ErrorInvalidIndex, "Invalid ElementIndex.");
			}
		}

		/// <returns>
		///  Descendants of the selected node.</returns>
		public ObjectStack2 GetChildNodes()
		{
			// Returns a new empty stack rather than null when nothing is selected, so callers can
			// iterate without checks.
			if (currentNode == null)
			{
				return new ObjectStack2();
			}
			return currentNode.GetDescendants();
		}

		/// <returns>
		///  Number of children of the selected node.</returns>
		public int GetNodeCount()
		{
			if (currentNode == null)
			{
				return 0;
			}
			return currentNode.GetFrameworkName();
		}

		/// <returns>
		///  Namespace declaration at the index.</returns>
		public NameValueAttribute GetNamespaceNode(int index)
		{
			CheckNamespaceIndex(index);
			return (NameValueAttribute)namespaceList.GetAt(index);
		}

		internal void CheckNamespaceIndex(int index)
		{
			// Indexes count from 0 and must be below the count of namespaceList, which SelectNode
			// replaces with the selected node's list.
			if (!(index >= 0 && index < namespaceList.GetCount()))
			{
				throw new MimeCodecException(ErrorInvalidIndex, "Invalid NamespaceIndex.");
			}
		}

		/// <returns>
		///  All namespace declarations encountered.</returns>
		public ObjectStack2 GetNamespaceList()
		{
			return namespaceList;
		}

		/// <returns>
		///  Count of namespace declarations encountered.</returns>
		public int GetNamespaceCount()
		{
			return namespaceList.GetCount();
		}

		public string GetDefaultNamespaceText()
		{
			// Label is also read by IsNameChar, so text appended through AppendDefaultNamespace
			// adds extra characters allowed in names.
			return Label;
		}

		public void AppendDefaultNamespace(string value)
		{
			// A null value is ignored; anything else is appended to what is there, never replacing
			// it.
			if (value != null)
			{
				Label = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Label, value, 500, 'Ǎ');
			}
		}

		public string GetEmptyText()
		{
			// Description is also read by IsWhitespace, so characters appended through
			// AppendEmptyText count as whitespace.
			return Description;
		}

		public void AppendEmptyText(string value)
		{
			if (value != null)
			{
				Description = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Description, value, 538, 'ȣ');
			}
		}

		public int GetFlags()
		{
			// Bit 1 is the attribute-prefix flag and bit 2 the element-prefix flag; SetFlags
			// replaces both at once.
			return Priority;
		}

		public void SetFlags(int flags)
		{
			Priority = flags;
		}

		public bool GetPreserveFlag()
		{
			return flushOnNewLine;
		}

		public void SetPreserveFlag(bool flush)
		{
			flushOnNewLine = flush;
		}

		public bool GetBuildDomFlag()
		{
			return buildDom;
		}

		public void SetBuildDomFlag(bool build)
		{
			// Turning DOM building on also turns on strict tracking in IsClosed. Turning it off
			// leaves IsClosed as it was, so strict checking stays on until SetDocumentFlag(false).
			buildDom = build;
			if (build)
			{
				IsClosed = true;
			}
		}

		public bool GetDocumentFlag()
		{
			return IsClosed;
		}

		public void SetDocumentFlag(bool strict)
		{
			IsClosed = strict;
		}

		/// <returns>
		///  Number of characters parsed so far.</returns>
		public int GetPosition()
		{
			return position;
		}

		public void ParseElement(string text, bool eof)
		{
			WriteElement(text, eof, true);
		}

		public void WriteElement(string text, bool eof, bool firstPass)
		{
			// Only the first call resets; later calls with firstPass false continue the same
			// document.
			if (firstPass)
			{
				ResetDocument();
			}
			SetBuildDomFlag(true);
			AppendName(text);
			// Every call checks the end state, so a chunk that stops inside a tag throws
			// ErrorInvalidEndState even when eof is false.
			ValidateEndState(eof);
			// Selects the top node, which throws ErrorBuildDomRequired if no element has been
			// opened yet.
			CheckXPath("/");
		}

		public void AppendName(string text)
		{
			// Parser state lives in fields, so a document can be fed through several calls in any
			// split, even in the middle of a tag.
			int length = ValueHelper.MeasureStringLength<string>(text, 717, 728);
			for (int i = 0; i < length; i++)
			{
				AddCharacter(ColumnVisitor.ReadCharAt<string>(text, i, '\u0015', 'z'));
			}
		}

		public void WriteChars(char[] buffer, int offset, int count)
		{
			// A null buffer or a negative offset is ignored silently.
			if (buffer == null || offset < 0)
			{
				return;
			}
			// Clips count to the end of the buffer: length 10, offset 8 and count 5 give count 2,
			// so only indexes 8 and 9 are read. A negative count reads nothing.
			if (offset + count > buffer.Length)
			{
				count = buffer.Length - offset;
			}
			for (int i = offset; i < count + offset; i++)
			{
				AddCharacter(buffer[i]);
			}
		}

		public void CloseIfNeeded(bool flush)
		{
			if (flush)
			{
				Flush(FlushText);
			}
		}

		public void ResetIfClosed(bool flush)
		{
			if (flush)
			{
				// Pending text reaches the handler before ResetState clears the pool; unlike
				// ResetDocument, the selected path and error are kept.
				Flush(FlushText);
			}
			ResetState();
		}

		public virtual void ResetDocument()
		{
			// Flushes before resetting so text still in the pool is delivered and not dropped;
			// then the selected path and error are cleared as well.
			Flush(FlushText);
			ResetState();
			currentXPath = "";
			SetError(null);
		}

		internal void ValidateEndState(bool eof)
		{
			// Flushes first, so trailing whitespace at the end of input reaches HandleText before
			// the checks. The checks then run in order: balance, when IsClosed is set; a missing
			// DOM at eof; then the state.
			Flush(FlushTrimmed);
			if (IsClosed && openElements.GetCount() > 0)
			{
				throw new MimeCodecException(ErrorUnbalancedDocument, "Document contains unbalanced elements.");
			}
			if (buildDom && eof && rootNode == null)
			{
				throw new MimeCodecException(ErrorBuildDomRequired, "DOM tree unavailable: no XML markup was found in input text.");
			}
			// For example, with BuildDOM off, input "<a" ends in StateTagName because StartTag has
			// not run yet, so this check throws 205.
			if (!(state == StateText || state == StateTagClosed))
			{
				throw new MimeCodecException(ErrorInvalidEndState, "Invalid end state for parser.");
			}
		}

		public string GetNodeQName()
		{
			// Both node texts come from contentBuffer using offsets the node recorded while
			// parsing; without content capture they are "".
			if (currentNode != null && contentBuffer != null)
			{
				return GetNodeSubstring(currentNode.depth, currentNode.index);
			}
			return "";
		}

		public string GetNodeBaseName()
		{
			if (currentNode != null && contentBuffer != null)
			{
				return GetNodeSubstring(currentNode.ordinal, currentNode.cachedValue);
			}
			return "";
		}

		/// <returns>
		///  Part of the captured input text.</returns>
		public string GetNodeSubstring(int offset, int length)
		{
			// Reads contentBuffer directly; it requires content capture to be on.
			return PemEncodingHelper.SubstringBuilder(contentBuffer, offset, length);
		}

		public string GetNodeText()
		{
			if (currentNode == null)
			{
				return "";
			}
			return currentNode.GetPrefix();
		}

		public string GetNodeValueText()
		{
			if (currentNode == null)
			{
				return "";
			}
			return currentNode.GetDotNetVersionLabel();
		}

		public string GetNodeKey()
		{
			if (currentNode == null)
			{
				return "";
			}
			return currentNode.GetNamespaceValue();
		}

		public string GetNodeData()
		{
			if (currentNode == null)
			{
				return "";
			}
			return currentNode.GetText();
		}

		public string GetNodeLabel()
		{
			if (currentNode != null && currentNode.GetParent() != null)
			{
				return currentNode.GetParent().GetDotNetVersionLabel();
			}
			return "";
		}

		public int GetNodeDepth()
		{
			if (currentNode == null)
			{
				return 0;
			}
			return currentNode.GetChildTotal();
		}

		public string GetNodeInfo()
		{
			if (currentNode == null)
			{
				return "";
			}
			return currentNode.GetNamespaceUri();
		}

		public string GetNodeContent()
		{
			if (currentNode == null)
			{
				return "";
			}
			// The node's textBuffer collects the text that Flush and EndEvdeFen appended while
			// this node was the innermost open element.
			return ValueHelper2.ConvertToString<object>(currentNode.textBuffer, 'ˁ', 738);
		}

		public string GetXPathValue()
		{
			return currentXPath;
		}

		public bool IsValidXPath(string xpath)
		{
			// Unlike SelectNode, this never throws without a DOM and never changes the selection;
			// null, "" and "." always give false.
			if (xpath == null || MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, "", 744, 661) || MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, ".", 518, 635))
			{
				return false;
			}
			if (rootNode == null)
			{
				return false;
			}
			return FindNode(xpath) != null;
		}

		public PathNode2 FindNode(string xpath)
		{
			// A leading '/' makes the path absolute: it is removed, and the search starts at
			// rootNode. Otherwise the search starts at the selected node, or at rootNode if none
			// is selected.
			bool absolute = false;
			if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(xpath, "/", 968, 992))
			{
				absolute = true;
				xpath = ByteConverter.SubstringFrom(xpath, 1);
			}
			PathNode2 node = absolute || currentNode == null ? rootNode : currentNode;
			Tokenizer tokens = new Tokenizer(xpath, "/");
			// If the tokenizer yields no segments, as for a path made only of the removed '/', the
			// start node itself is returned.
			if (tokens.HasMoreTokens() && node != null)
			{
				node = node.ResolvePath(tokens, absolute);
			}
			return node;
		}

		/// <summary>
		///  Selects the node at the XPath; throws if it does not exist.</summary>
		public void CheckXPath(string xpath)
		{
			// Null, "" and "." are accepted silently without changing the selection. Any other
			// path that selects nothing throws ErrorInvalidXPath, and a missing tree throws
			// ErrorBuildDomRequired from SelectNode.
			if (xpath != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, "", 476, 417) && !MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, ".", 794, 871))
			{
				if (!SelectNode(xpath))
				{
					throw new MimeCodecException(ErrorInvalidXPath, "Invalid XPath.");
				}
			}
		}

		public bool SelectNode(string xpath)
		{
			if (xpath == null || MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, "", 969, 948) || MelmeTro.unauth_rst.StringsEqual<string, string>(xpath, ".", 627, 526))
			{
				return false;
			}
			if (rootNode == null)
			{
				throw new MimeCodecException(ErrorBuildDomRequired, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			PathNode2 node = FindNode(xpath);
			if (node != null)
			{
				// The parser's attribute and namespace lists switch to the node's own lists, so
				// FindAttribute, GetNamespaceNode and related methods now describe the selected
				// node.
				currentNode = node;
				attributeList = currentNode.conditions;
				namespaceList = currentNode.attributes;
				if (resolveXPathOnSet)
				{
					xpath = node.GetPath();
				}
				currentXPath = xpath;
			}
			return node != null;
		}

		public void SetDefaultPrefix(string prefix)
		{
			// With a prefix set, IsAllowedTag hands any start or end tag whose name does not begin
			// with it back as plain text.
			allowedXPath = prefix;
		}

		public string SelectText(string xpath, string name)
		{
			try
			{
				// Selection moves as a side effect, and any exception, including a missing
				// attribute under IsEnabled, is swallowed into "".
				if (IsValidXPath(xpath))
				{
					CheckXPath(xpath);
					return FindAttribute(name);
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		public string SelectContent(string xpath)
		{
			try
			{
				// Same pattern as SelectText: on success the selection moves, and any failure
				// gives "".
				if (IsValidXPath(xpath))
				{
					CheckXPath(xpath);
					return GetNodeContent();
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		protected internal bool IsWhitespace(char c)
		{
			// ASCII space, tab, newline, carriage return and form feed count, plus any character
			// appended to Description.
			return c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f' || ResponseState.FindCharIndex<string>(Description, c, 'ʒ', 'ʮ') != -1;
		}

		protected internal bool IsNameChar(char c)
		{
			// The ranges follow the XML 1.0 NameChar production, such as middle dot 183 and
			// combining marks 768 to 879, plus any character appended to Label.
			return IsNameStartChar(c) || c == '-' || c == '.' || c >= '0' && c <= '9' || c == 183 || c >= 768 && c <= 879 || c >= 8255 && c <= 8256 || ResponseState.FindCharIndex<string>(Label, c, 'ɐ', 'ɬ') != -1;
		}

		protected internal bool IsNameStartChar(char c)
		{
			// The ranges follow the XML 1.0 NameStartChar production within 16-bit chars; digits
			// are accepted only when the base flag allowLeadingDigit is set.
			return c == ':'
				|| allowLeadingDigit && c >= '0' && c <= '9'
				|| c >= 'A' && c <= 'Z'
				|| c == '_'
				|| c >= 'a' && c <= 'z'
				|| c >= 192 && c <= 214
				|| c >= 216 && c <= 246
				|| c >= 248 && c <= 767
				|| c >= 880 && c <= 893
				|| c >= 895 && c <= 8191
				|| c >= 8204 && c <= 8205
				|| c >= 8304 && c <= 8591
				|| c >= 11264 && c <= 12271
				|| c >= 12289 && c <= 55295
				|| c >= 63744 && c <= 64975
				|| c >= 65008 && c <= 65533;
		}

		private bool IsAllowedTag(TextBuilder buffer)
		{
			// Converts the whole buffer to text on each call and compares its start with
			// allowedXPath; a null prefix allows every tag.
			return allowedXPath == null || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(ValueHelper2.ConvertToString<object>(buffer, 'Æ', 229), allowedXPath, 833, 873);
		}

		private void AppendChar(char c)
		{
			charPool.Append(c);
		}

		private void AppendText(string text)
		{
			charPool.Append(text);
		}

		/// <summary>
		///  Writes out the text collected in the char pool:
		///  0) as character data
		///  1) as text
		///  2) as character data, with trailing whitespace written as text
		///  3) as character data up to trailing whitespace, which is kept in the pool</summary>
		private void Flush(int mode)
		{
			// An empty pool returns at once, so no empty text events are produced.
			if (charPool.Length == 0)
			{
				return;
			}
			string text;
			int end;
			switch (mode)
			{
				case FlushText:
					// Mode 0 sends the whole pool as raw text and also appends it to the innermost
					// DOM node.
					text = ValueHelper2.ConvertToString<object>(charPool, '\n', 41);
					HandleRawText(text);
					if (buildDom && rootNode != null)
					{
						rootNode.textBuffer.Append(text);
					}
					break;
				case FlushData:
					HandleText(ValueHelper2.ConvertToString<object>(charPool, '̫', 776));
					break;
				case FlushTrimmed:
					end = charPool.Length;
					// Walks back over trailing whitespace. For "abc  \n", end stops at 3, so "abc"
					// goes as raw text and "  \n" goes through HandleText.
					while (end > 0 && IsWhitespace(PemEncodingHelper.CharAt(charPool, end - 1)))
					{
						end--;
					}
					// With preserveWhitespace the trim is undone, so the whole pool counts as raw
					// text and HandleText gets nothing.
					if (preserveWhitespace)
					{
						end = charPool.Length;
					}
					if (end > 0)
					{
						text = PemEncodingHelper.SubstringBuilder(charPool, 0, end);
						HandleRawText(text);
						if (buildDom && rootNode != null)
						{
							rootNode.textBuffer.Append(text);
						}
					}
					if (end < charPool.Length)
					{
						HandleText(PemEncodingHelper.SubstringToEnd(charPool, end));
					}
					break;
				case FlushLine:
					// Mode 3 trims the same way but keeps the trailing whitespace. For "abc\n",
					// "abc" goes out and the pool becomes "\n", which is prefixed to the next
					// text.
					end = charPool.Length;
					while (end > 0 && IsWhitespace(PemEncodingHelper.CharAt(charPool, end - 1)))
					{
						end--;
					}
					if (end > 0)
					{
						text = PemEncodingHelper.SubstringBuilder(charPool, 0, end);
						HandleRawText(text);
						if (buildDom && rootNode != null)
						{
							rootNode.textBuffer.Append(text);
						}
					}
					// The return skips the clearing below, so the leftover whitespace survives in
					// a new builder.
					charPool = new TextBuilder(PemEncodingHelper.SubstringToEnd(charPool, end));
					return;
			}
			charPool.SetLength(0);
		}

		/// <summary>
		///  Resolves the entity collected in the entity buffer into the entity value buffer.</summary>
		/// <param name="terminator">
		///  The character that ended the entity name.</param>
		private void ResolveEntity(char terminator)
		{
			// Flushes first so text before the entity is reported ahead of the entity event.
			Flush(FlushText);
			entityValueBuffer.SetLength(0);
			string name = ValueHelper2.ConvertToString<object>(entityBuffer, 'Ɂ', 610);
			// The predefined and numeric entities are resolved only when building a DOM or when
			// the base option stringProcessingOptions is 1; otherwise the buffer stays empty and
			// the entity is rebuilt as written below.
			if (buildDom || stringProcessingOptions == 1)
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "lt", 646, 763))
				{
					entityValueBuffer.Append("<");
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "gt", 616, 533))
				{
					entityValueBuffer.Append(">");
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "amp", 492, 401))
				{
					entityValueBuffer.Append("&");
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "apos", 115, 14))
				{
					entityValueBuffer.Append("'");
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "quot", 839, 826))
				{
					entityValueBuffer.Append("\"");
				}
				else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "#", 811, 771))
				{
					try
					{
						long value;
						// "#x41" is read as hex and "#65" as decimal; both give 'A'. Code points
						// above 0xFFFF become a surrogate pair.
						if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "#x", 464, 504))
						{
							value = PemEncodingHelper.ParseHexLong(PemEncodingHelper.SubstringFrom(name, 2));
						}
						else
						{
							value = IntParser.A<string>(PemEncodingHelper.SubstringFrom(name, 1), '°', 143);
						}
						entityValueBuffer.Append(value > 0xFFFF ? char.ConvertFromUtf32((int)value) : ((char)value).ToString());
					}
					catch (Exception)
					{
					}
				}
			}
			// Unresolved entities come back as written: '&' and the name, with ';' only if that
			// ended the name. For "&foo " the result is "&foo", and the caller reprocesses the
			// space.
			if (entityValueBuffer.Length == 0)
			{
				entityValueBuffer.Append('&');
				entityValueBuffer.Append(name);
				if (terminator == ';')
				{
					entityValueBuffer.Append(terminator);
				}
			}
			if (!disableEntityEvent)
			{
				// The handler may replace the value; base.disableEntityEvent skips that step.
				HandleEntity(name, entityValueBuffer);
			}
			entityBuffer.SetLength(0);
		}

		/// <summary>
		///  Starts an element once its name has been read.</summary>
		private void StartTag()
		{
			// Text before the tag is flushed before the name is taken from tagBuffer, so events
			// stay in document order.
			Flush(FlushText);
			tagName = ValueHelper2.ConvertToString<object>(tagBuffer, 'Ȋ', 553);
			tagBuffer.SetLength(0);
			attributeName = "";
			// Every start tag pushes a scope, including empty elements; CloseElement pops it,
			// which keeps namespaceStack and the element depth in step.
			PushNamespaceScope();
			if (IsClosed)
			{
				openElements.Push(tagName);
			}
		}

		/// <summary>
		///  Ends an attribute name.</summary>
		private void EndAttributeName()
		{
			// Moves the name out of tagBuffer so the same buffer can collect the value.
			attributeName = ValueHelper2.ConvertToString<object>(tagBuffer, 'e', 70);
			tagBuffer.SetLength(0);
		}

		/// <summary>
		///  Ends an attribute name/value pair, or a namespace declaration.</summary>
		private void EndAttribute()
		{
			// Only in strict mode does an attribute starting with "xmlns" become a namespace
			// declaration: "xmlns:a" gives prefix "a", and a plain "xmlns" gives prefix "". It is
			// then scoped and reported, not stored as an attribute.
			if (IsClosed && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(attributeName, "xmlns", 1019, 979))
			{
				string prefix = "";
				int colon = ResponseState.FindCharIndex<string>(attributeName, ':', 'ά', 'ΐ');
				if (colon > 0)
				{
					prefix = ByteConverter.SubstringFrom(attributeName, colon + 1);
				}
				string uri = ValueHelper2.ConvertToString<object>(tagBuffer, 'Ɉ', 619);
				NameValueAttribute ns = new NameValueAttribute(uri, prefix);
				// defaultNamespace is replaced here only when the prefix text equals "xmlns";
				// CloseElement later recomputes it from the scopes.
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(prefix, "xmlns", 673, 732))
				{
					defaultNamespace = ns;
				}
				if (trackNamespaces)
				{
					EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(namespaceList, ns, 94, 'H');
				}
				AddScopedNamespace(ns);
				HandleNamespace(prefix, uri);
			}
			else
			{
				XmlName name;
				// Catching here means an unknown attribute prefix never stops parsing. With the
				// ignore flag set it is reported through ReportError first; otherwise the name
				// just stays unresolved.
				try
				{
					name = ResolveAttributeName(attributeName);
				}
				catch (MimeCodecException)
				{
					name = new XmlName(attributeName);
				}
				// With the base flag fireAttributeEvent set, attributes are not stored in
				// attributeList at all.
				if (!fireAttributeEvent)
				{
					AddAttribute(name.LocalName, name.NamespaceUri, name.Prefix, tagBuffer.ToString());
				}
			}
			attributeName = "";
			tagBuffer.SetLength(0);
		}

		/// <summary>
		///  End of an empty element: "&lt;tag/&gt;"</summary>
		/// <remarks>
		///  Reports a start and an end of the element.</remarks>
		private void EndEmptyElement()
		{
			// CloseElement reads the tag from tagBuffer, while OpenElement clears tagName, so the
			// name is copied here first. The handler then sees a start event and an end event,
			// both with isEmpty true.
			tagBuffer.SetLength(0);
			tagBuffer.Append(tagName);
			OpenElement(EmptyElement);
			CloseElement(EmptyElement);
		}

		private void OpenElement(bool isEmpty)
		{
			XmlName name;
			// Strict mode resolves the prefix to a namespace. Otherwise the prefix is stripped
			// unless the base flag keepPrefixes is set, and no namespace is looked up.
			if (IsClosed)
			{
				name = ResolveElementName(tagName);
			}
			else
			{
				name = new XmlName(keepPrefixes ? tagName : StripPrefix(tagName));
			}
			// Checking the length first avoids the case-insensitive compare for names that cannot
			// be SCRIPT.
			if (ValueHelper.MeasureStringLength<string>(tagName, 384, 405) == 6 && ByteConverter.EqualsOrdinalIgnoreCase(tagName, "SCRIPT"))
			{
				inScript = true;
			}
			HandleStartElement(name.NamespaceUri, name.LocalName, tagName, isEmpty);
			if (buildDom)
			{
				// The new node takes the current rootNode as its parent, the current attribute
				// list, namespaceList, the start offset of '<' and the current position, and it
				// becomes the new rootNode.
				rootNode = new PathNode2(rootNode, name, attributeList, namespaceList, tagStart, position, this, lineNumber);
			}
			// A fresh attribute list is installed so the node just created keeps its own list;
			// namespaceList is passed on as it is.
			attributeList = new ObjectStack2();
			tagName = "";
		}

		private void CloseElement(bool isEmpty)
		{
			// Text inside the element is flushed, and added to its node, before the end event.
			Flush(FlushText);
			string tag = ValueHelper2.ConvertToString<object>(tagBuffer, 'ā', 290);
			XmlName name;
			if (IsClosed)
			{
				name = ResolveElementName(tag);
			}
			else
			{
				name = new XmlName(keepPrefixes ? tag : StripPrefix(tag));
			}
			if (inScript && ByteConverter.EqualsOrdinalIgnoreCase(tag, "SCRIPT"))
			{
				inScript = false;
			}
			HandleEndElement(name.NamespaceUri, name.LocalName, tag, isEmpty);
			if (buildDom && rootNode != null)
			{
				// index records the position at the end of the end tag. cachedValue is set to
				// tagStart, where "</" began, or to ordinal for an empty element.
				rootNode.index = position;
				if (isEmpty)
				{
					rootNode.cachedValue = rootNode.ordinal;
				}
				else
				{
					rootNode.cachedValue = tagStart;
				}
				// The finished node is attached to its parent, which becomes rootNode again. The
				// top node has no parent, so it stays in rootNode after the last end tag.
				if (rootNode.GetParent() != null)
				{
					rootNode.GetParent().AppendChild(rootNode);
					rootNode = rootNode.GetParent();
				}
			}
			if (IsClosed)
			{
				// In strict mode the end tag must equal the innermost open name; an empty stack or
				// a mismatch throws ErrorUnbalancedElement.
				if (openElements.IsEmpty() || !MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(tag, openElements.Pop(), 135, 248))
				{
					throw new MimeCodecException(ErrorUnbalancedElement, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Unbalanced element tag: ", tag, 505, 'ǀ'));
				}
				openElements.Resize(openElements.GetCount() - 1);
				// Reports the URI of each namespace declared on the closing element, because its
				// scope is popped right after.
				ObjectStack2 scope = (ObjectStack2)namespaceStack.ReadAt(namespaceStack.GetCount() - 1);
				if (scope != null)
				{
					for (int i = 0; i < scope.GetCount(); i++)
					{
						NameValueAttribute ns = (NameValueAttribute)scope.ReadAt(i);
						HandleNamespaceText(ns.GetValue());
					}
				}
			}
			PopNamespaceScope();
			// The default namespace falls back to whatever empty-prefix namespace an outer scope
			// still holds, or to null.
			defaultNamespace = FindNamespace("");
			tagBuffer.SetLength(0);
		}

		/// <summary>
		///  Ends a comment.</summary>
		private void EndComment()
		{
			// Without recording this runs as soon as "--" is seen; with recording it waits until
			// the closing '>' has been checked.
			Flush(FlushText);
			HandleCommentText(ValueHelper2.ConvertToString<object>(tagBuffer, 'ɠ', 579));
			tagBuffer.SetLength(0);
		}

		/// <summary>
		///  Ends a processing instruction '&lt;? ?&gt;'. Its attributes are collected, and an encoding
		///  attribute sets the charset.</summary>
		private void EndProcessingInstruction()
		{
			Flush(FlushText);
			string text = ValueHelper2.ConvertToString<object>(tagBuffer, 'Ș', 571);
			// Only the text after the first space is searched for pairs, so the target name before
			// it is never read as an attribute.
			int space = ResponseState.FindCharIndex<string>(text, ' ', 'ͬ', '͐');
			if (space > -1)
			{
				string attributes = ByteConverter.SubstringFrom(text, space + 1);
				// In AttributePattern, group 1 is the name, group 2 the optional opening quote and
				// group 3 the value. For `<?pi a="1" encoding="utf-8"?>` the pairs are a=1 and
				// encoding=utf-8, and the second one calls SetCharset.
				AsnNode match = AttributePattern.Match(attributes);
				if (match.h())
				{
					do
					{
						string name = match.B(1);
						string value = match.B(3);
						if (ByteConverter.EqualsOrdinalIgnoreCase(name, "encoding"))
						{
							SetCharset(value);
						}
						EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(attributeList, new SettingEntry(name, "", "", value), 293, 'ĳ');
					}
					while (match.r());
				}
			}
			// The pairs stay in attributeList only for the duration of this handler call and are
			// cleared right after.
			HandleDocumentType(text);
			attributeList.Clear();
			tagBuffer.SetLength(0);
		}

		/// <summary>
		///  Ends a '&lt;!' declaration.</summary>
		private void EndDeclaration()
		{
			Flush(FlushText);
			// tagBuffer holds everything after "<!" up to the closing '>', including quoted parts
			// and any bracketed subset.
			HandleEvdeFenText(ValueHelper2.ConvertToString<object>(tagBuffer, 'Ĝ', 319));
			tagBuffer.SetLength(0);
		}

		/// <summary>
		///  Ends a '&lt;![' section such as EVDEFEN.</summary>
		private void EndEvdeFen()
		{
			// tagBuffer holds the keyword between "<![" and the second '[', and charPool holds the
			// body. Text before the section was flushed when '!' was read, so the pool contains
			// only the body.
			HandleDeclarationText(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(ValueHelper2.ConvertToString<object>(tagBuffer, 'ʜ', 703), 316, 'Ş'), ValueHelper2.ConvertToString<object>(charPool, 'ǻ', 472));
			// The comparison uses the raw keyword, not the normalized one, so only an exact
			// "EVDEFEN" adds the body to the current node's text.
			if (buildDom && MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(tagBuffer, 'Ȣ', 513), "EVDEFEN", 418, 479) && rootNode != null)
			{
				rootNode.textBuffer.Append(charPool);
			}
			tagBuffer.SetLength(0);
			charPool.SetLength(0);
		}

		private void EmitEmptyText()
		{
			HandleText("");
		}

		/// <summary>
		///  Resolves an element name with its prefix into a name with its namespace.</summary>
		private XmlName ResolveElementName(string tag)
		{
			// A cached name's prefix is looked up again each time, because the same prefix can map
			// to another URI in the current scope; if it does, a name for that URI is registered.
			XmlName name = LookupName(tag);
			if (name != null)
			{
				string uri = GetElementNamespace(name.Prefix);
				if (ColumnOrdinalComparer.IsDifferentText<string, string>(uri, name.NamespaceUri, 128, 237))
				{
					name = RegisterElement(tag, name.Prefix, name.LocalName, uri);
				}
			}
			else
			{
				// Splits at the first colon: "x:item" gives prefix "x" and local name "item". With
				// no colon the whole tag is the local name. A leading colon, as in ":a", gives
				// local name "a" and an empty prefix.
				int colon = ResponseState.FindCharIndex<string>(tag, ':', 'ơ', 'Ɲ');
				string localName = ByteConverter.SubstringFrom(tag, colon + 1);
				string prefix = "";
				if (colon > 0)
				{
					prefix = ByteConverter.Substring(tag, 0, colon);
				}
				// An unprefixed element resolves the "" prefix, so without a default namespace in
				// scope it takes the unknown-prefix path below.
				string uri = GetElementNamespace(prefix);
				name = RegisterElement(tag, prefix, localName, uri);
			}
			return name;
		}

		private string GetElementNamespace(string prefix)
		{
			NameValueAttribute ns = FindNamespace(prefix);
			if (ns == null)
			{
				MimeCodecException error = new MimeCodecException(ErrorInvalidIndex, "Unknown element prefix (can't find namespace).");
				// Throws unless the element-prefix bit is set, and it is set by default. Otherwise
				// the error is reported and the element gets an empty URI.
				if (!GetBufferSize())
				{
					throw error;
				}
				ReportError(error);
				return "";
			}
			return ns.GetValue();
		}

		private string GetAttributeNamespace(string prefix)
		{
			// Unprefixed attributes have no namespace at all, unlike unprefixed elements, which
			// take the default namespace.
			if (prefix == null || ValueHelper.MeasureStringLength<string>(prefix, 126, 107) == 0)
			{
				return "";
			}
			NameValueAttribute ns = FindNamespace(prefix);
			if (ns == null)
			{
				MimeCodecException error = new MimeCodecException(ErrorUnknownAttributePrefix, "Unknown attribute prefix (can't find namespace).");
				// Throws unless the attribute-prefix bit is set; EndAttribute catches the throw
				// either way.
				if (!GetCharset())
				{
					throw error;
				}
				ReportError(error);
				return "";
			}
			return ns.GetValue();
		}

		private XmlName LookupName(string tag)
		{
			return (XmlName)ArrayCopyHelper.GetValue(nameTable, tag);
		}

		/// <summary>
		///  Returns the cached name for the tag and namespace, adding it if needed.</summary>
		internal XmlName RegisterElement(string tag, string prefix, string localName, string namespaceUri)
		{
			// With a non-empty URI the name is stored under key and also under the bare tag. A
			// later LookupName(tag) then finds it, and the callers check its URI against the
			// current scope.
			string key = tag;
			if (namespaceUri != null && ValueHelper.MeasureStringLength<string>(namespaceUri, 273, 260) > 0)
			{
				key = MessageFormatter.y<string, string, string>(key, ":", namespaceUri, '·', 155);
			}
			XmlName name = (XmlName)ArrayCopyHelper.GetValue(nameTable, key);
			if (name == null)
			{
				name = new XmlName(prefix, localName, namespaceUri, tag);
				nameTable.Put(key, name);
				if (namespaceUri != null && ValueHelper.MeasureStringLength<string>(namespaceUri, 173, 184) > 0)
				{
					nameTable.Put(tag, name);
				}
			}
			return name;
		}

		private void PopNamespaceScope()
		{
			// Popping an empty stack does nothing, so a stray end tag in non-strict mode does not
			// throw here.
			if (namespaceStack.GetCount() > 0)
			{
				namespaceStack.Resize(namespaceStack.GetCount() - 1);
			}
		}

		private void PushNamespaceScope()
		{
			// The placeholder stays null until AddScopedNamespace needs a list, which saves
			// allocating one for each element without declarations.
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(namespaceStack, null, 446, 'ƨ');
		}

		private void AddScopedNamespace(NameValueAttribute ns)
		{
			// Adds to the innermost scope, that of the element whose start tag is being read, and
			// replaces a null placeholder with a real list.
			int last = namespaceStack.GetCount() - 1;
			ObjectStack2 scope = (ObjectStack2)namespaceStack.ReadAt(last);
			if (scope == null)
			{
				scope = new ObjectStack2();
				namespaceStack.PlaceItem(scope, last);
			}
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(scope, ns, 8, '\u001E');
		}

		/// <returns>
		///  The innermost namespace in scope with the prefix, or null.</returns>
		private NameValueAttribute FindNamespace(string prefix)
		{
			// Searches from the innermost scope outward and, within a scope, in declaration order,
			// so the nearest declaration of a prefix wins. A null prefix is treated as "".
			prefix = prefix == null ? "" : prefix;
			for (int i = namespaceStack.GetCount() - 1; i >= 0; i--)
			{
				ObjectStack2 scope = (ObjectStack2)namespaceStack.ReadAt(i);
				if (scope == null)
				{
					continue;
				}
				for (int j = 0; j < scope.GetCount(); j++)
				{
					NameValueAttribute ns = (NameValueAttribute)scope.ReadAt(j);
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(prefix, ns.GetProductLabel(), 423, 474))
					{
						return ns;
					}
				}
			}
			return null;
		}

		private XmlName ResolveAttributeName(string tag)
		{
			XmlName name = LookupName(tag);
			if (name != null)
			{
				string uri = GetAttributeNamespace(name.Prefix);
				if (ColumnOrdinalComparer.IsDifferentText<string, string>(uri, name.NamespaceUri, 1003, 902))
				{
					name = RegisterElement(tag, name.Prefix, name.LocalName, uri);
				}
			}
			else
			{
				string localName = tag;
				string uri = "";
				string prefix = "";
				int colon = ResponseState.FindCharIndex<string>(tag, ':', 'ŏ', 'ų');
				if (colon > 0)
				{
					prefix = ByteConverter.Substring(tag, 0, colon);
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(prefix, "xml", 273, 364))
					{
						// The xml prefix is bound to the fixed XML namespace URI without any
						// lookup, so attributes such as xml:lang never need a declaration.
						uri = "http://www.w3.org/XML/1998/namespace";
					}
					localName = ByteConverter.SubstringFrom(tag, colon + 1);
				}
				if (uri.Length == 0)
				{
					uri = GetAttributeNamespace(prefix);
				}
				name = RegisterElement(tag, prefix, localName, uri);
			}
			return name;
		}

		/// <summary>
		///  Feeds one character to the parser.</summary>
		protected internal void AddCharacter(char c)
		{
			// Both capture buffers receive the character before it is parsed, so offsets in
			// contentBuffer match the position values nodes record.
			if (contentBuffer != null)
			{
				contentBuffer.Append(c);
			}
			if (rawCapture != null)
			{
				rawCapture.Append(c);
			}
			if (c == '\n')
			{
				lineNumber++;
			}
			// position is incremented before parsing: a '<' at zero-based offset 5 is processed
			// with position 6, and ProcessTextChar stores tagStart 5.
			position++;
			ProcessChar(c);
		}

		private void ProcessChar(char c)
		{
			// Branches that hand a character back call ProcessChar again and then return. The
			// return keeps the history update at the end from running a second time for the same
			// character.
			switch (state)
			{
				case StateTagClosed:
					// Right after a tag, whitespace is held back. The first other character
					// flushes it as HandleText when that character is '<' or whitespace is not
					// preserved; otherwise the whitespace stays at the start of the text.
					if (IsWhitespace(c))
					{
						AppendChar(c);
						break;
					}
					if (c == '<' || !preserveWhitespace)
					{
						Flush(FlushData);
					}
					state = StateText;
					ProcessTextChar(c);
					break;
				case StateText:
					ProcessTextChar(c);
					break;
				case StateTextEntity:
					// Name characters and '#' extend the entity. Any other character ends it, and
					// a terminating ';' is consumed while any other terminator is parsed again as
					// text.
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.Append(c);
					}
					else
					{
						// Without recording, the resolved value is appended: "&lt;b" adds '<',
						// then 'b' is processed. With recording, the entity is kept as written.
						if (!HasRecordBuffer())
						{
							ResolveEntity(c);
							AppendText(ValueHelper2.ConvertToString<object>(entityValueBuffer, 'ț', 568));
						}
						else
						{
							AppendChar('&');
							AppendText(ValueHelper2.ConvertToString<object>(entityBuffer, 'Ͽ', 988));
							AppendChar(c);
							entityBuffer.SetLength(0);
						}
						state = StateText;
						if (c != ';')
						{
							ProcessChar(c);
							return;
						}
					}
					break;
				case StateUnquotedEntity:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.Append(c);
					}
					else
					{
						// Unquoted values always resolve the entity, even while recording.
						ResolveEntity(c);
						tagBuffer.Append(ValueHelper2.ConvertToString<object>(entityValueBuffer, 'Ρ', 898));
						state = StateUnquotedValue;
						if (c != ';')
						{
							ProcessChar(c);
							return;
						}
					}
					break;
				case StateSingleQuotedEntity:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.Append(c);
					}
					else
					{
						if (!HasRecordBuffer())
						{
							ResolveEntity(c);
							tagBuffer.Append(ValueHelper2.ConvertToString<object>(entityValueBuffer, 'ǃ', 480));
						}
						else
						{
							tagBuffer.Append("&");
							tagBuffer.Append(ValueHelper2.ConvertToString<object>(entityBuffer, '͍', 878));
							tagBuffer.Append(c);
							entityBuffer.SetLength(0);
						}
						state = StateSingleQuotedValue;
						if (c != ';')
						{
							ProcessChar(c);
							return;
						}
					}
					break;
				case StateDoubleQuotedEntity:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.Append(c);
					}
					else
					{
						ResolveEntity(c);
						tagBuffer.Append(ValueHelper2.ConvertToString<object>(entityValueBuffer, 'Ž', 350));
						state = StateDoubleQuotedValue;
						if (c != ';')
						{
							ProcessChar(c);
							return;
						}
					}
					break;
				case StateProcessingInstruction:
					// The '?' was already appended on the previous character, so it is removed
					// before the text is passed on.
					if (c == '>' && previousChar == '?')
					{
						if (tagBuffer.Length > 0)
						{
							tagBuffer.SetLength(tagBuffer.Length - 1);
						}
						EndProcessingInstruction();
						state = StateTagClosed;
						break;
					}
					tagBuffer.Append(c);
					break;
				case StateCommentOpen:
					// Reached after "<!-": a second '-' starts a comment. Otherwise the text so
					// far, which holds one '-', continues as a declaration.
					if (c == '-')
					{
						tagBuffer.SetLength(0);
						state = StateComment;
						break;
					}
					state = StateDoctype;
					tagBuffer.Append(c);
					break;
				case StateComment:
					if (c == '-')
					{
						state = StateCommentDash;
						break;
					}
					tagBuffer.Append(c);
					break;
				// A single '-' followed by another character puts both back into the comment text:
				// "a-b" is stored as "a-b".
				case StateCommentDash:
					if (c == '-')
					{
						if (!HasRecordBuffer())
						{
							EndComment();
						}
						state = StateCommentClose;
						break;
					}
					tagBuffer.Append(previousChar);
					tagBuffer.Append(c);
					state = StateComment;
					break;
				case StateCommentClose:
					if (htmlComments)
					{
						if (c == '-')
						{
							break;
						}
						if (EcCurve.IsValidCharacter(c, 978, '\u0380'))
						{
							break;
						}
					}
					// After "--" only '>' may follow, apart from the HTML tolerance above;
					// anything else throws ErrorInvalidMarkup.
					if (c != '>')
					{
						throw new MimeCodecException(ErrorInvalidMarkup, "Invalid XML: extra characters in comment declaration.");
					}
					if (HasRecordBuffer())
					{
						EndComment();
					}
					state = StateTagClosed;
					break;
				case StateSection:
					// After "<![" the keyword collects until '['. A "]>" before that ends the
					// section early, and the ']' already appended is removed from the keyword.
					if (c == '[')
					{
						state = StateEvdeFen;
						break;
					}
					if (c == '>' && previousChar == ']')
					{
						tagBuffer.SetLength(tagBuffer.Length - 1);
						EndEvdeFen();
						state = StateText;
					}
					else
					{
						tagBuffer.Append(c);
					}
					break;
				case StateEvdeFen:
					// The body ends at "]]>". Both ']' were already appended to the pool and are
					// removed: "<![X[a]]>" gives keyword "X" and body "a".
					if (c == '>' && previousChar == ']' && charBeforePrevious == ']')
					{
						charPool.SetLength(charPool.Length - 2);
						EndEvdeFen();
						state = StateText;
						break;
					}
					charPool.Append(c);
					break;
				case StateDeclaration:
					// The first character after "<!" decides: '[' opens a section, '-' may open a
					// comment, and '>' ends "<!>" with no event. Anything else starts a
					// declaration.
					if (c == '[')
					{
						state = StateSection;
						break;
					}
					if (c == '-')
					{
						tagBuffer.Append(c);
						state = StateCommentOpen;
						break;
					}
					if (c == '>')
					{
						state = StateTagClosed;
						break;
					}
					state = StateDoctype;
					tagBuffer.Append(c);
					break;
				case StateDoctype:
					if (c == '>')
					{
						state = StateTagClosed;
						EndDeclaration();
						break;
					}
					// Quotes and a bracketed subset are tracked so that a '>' inside them does not
					// end the declaration.
					if (c == '[')
					{
						state = StateDoctypeSubset;
					}
					else if (c == '"')
					{
						state = StateDoctypeDoubleQuote;
					}
					else if (c == '\'')
					{
						state = StateDoctypeSingleQuote;
					}
					tagBuffer.Append(c);
					break;
				case StateDoctypeSubset:
					if (c == ']')
					{
						state = StateDoctype;
					}
					tagBuffer.Append(c);
					break;
				case StateDoctypeSingleQuote:
					if (c == '\'')
					{
						state = StateDoctype;
					}
					tagBuffer.Append(c);
					break;
				case StateDoctypeDoubleQuote:
					if (c == '"')
					{
						state = StateDoctype;
					}
					tagBuffer.Append(c);
					break;
				case StateTagOpen:
					// position now counts the character after '<', so subtracting 2 gives the
					// offset of '<' itself.
					tagStart = position - 2;
					// A '<' not followed by a name start, '/', '?' or '!' is plain text: for "<
					// b", the '<' goes to the pool and the space is parsed again.
					if (!(IsNameStartChar(c) || c == '/' || c == '?' || c == '!'))
					{
						AppendChar('<');
						state = StateText;
						ProcessChar(c);
						return;
					}
					state = StateTagName;
					if (!ProcessTagNameChar(c))
					{
						return;
					}
					break;
				case StateTagName:
					if (!ProcessTagNameChar(c))
					{
						return;
					}
					break;
				case StateInTag:
					// Whitespace and '/' between attributes are skipped. A '>' right after '/'
					// makes the element empty: "<a/>" opens and closes a.
					if (IsWhitespace(c) || c == '/')
					{
						break;
					}
					if (c == '>')
					{
						if (previousChar == '/')
						{
							EndEmptyElement();
						}
						else
						{
							OpenElement(NonEmptyElement);
						}
						state = StateTagClosed;
						break;
					}
					tagBuffer.Append(c);
					state = StateAttributeName;
					break;
				case StateAttributeName:
					// A name ended by '>' or '/' becomes an attribute with an empty value: "<a b>"
					// stores b as "". '=' moves on to the value.
					if (IsWhitespace(c) || c == '>' || c == '=' || c == '/')
					{
						EndAttributeName();
						if (IsWhitespace(c))
						{
							state = StateAfterAttributeName;
							break;
						}
						if (c != '=')
						{
							EndAttribute();
						}
						if (c == '>')
						{
							if (previousChar == '/')
							{
								EndEmptyElement();
							}
							else
							{
								OpenElement(NonEmptyElement);
							}
							state = StateTagClosed;
							break;
						}
						state = c == '=' ? StateBeforeValue : StateInTag;
					}
					else
					{
						tagBuffer.Append(c);
					}
					break;
				case StateAfterAttributeName:
					if (IsWhitespace(c))
					{
						break;
					}
					// Whitespace may come between a name and '='. Any other character first stores
					// the previous name with an empty value and then starts a new attribute name.
					switch (c)
					{
						case '>':
							EndAttribute();
							if (previousChar == '/')
							{
								EndEmptyElement();
							}
							else
							{
								OpenElement(NonEmptyElement);
							}
							state = StateTagClosed;
							break;
						case '=':
							state = StateBeforeValue;
							break;
						default:
							EndAttribute();
							tagBuffer.Append(c);
							state = StateAttributeName;
							break;
					}
					break;
				case StateBeforeValue:
					if (IsWhitespace(c))
					{
						break;
					}
					switch (c)
					{
						case '>':
							// A '>' right after '=' throws in strict mode; otherwise the attribute
							// gets an empty value and the tag closes.
							if (IsClosed)
							{
								throw new MimeCodecException(ErrorInvalidMarkup, "Invalid XML markup.");
							}
							EndAttribute();
							if (previousChar == '/')
							{
								EndEmptyElement();
							}
							else
							{
								OpenElement(NonEmptyElement);
							}
							state = StateTagClosed;
							break;
						case '\'':
							state = StateSingleQuotedValue;
							break;
						case '"':
							state = StateDoubleQuotedValue;
							break;
						case '&':
							entityBuffer.SetLength(0);
							state = StateUnquotedEntity;
							break;
						default:
							tagBuffer.Append(c);
							state = StateUnquotedValue;
							break;
					}
					break;
				case StateUnquotedValue:
					if (c == '&')
					{
						entityBuffer.SetLength(0);
						state = StateUnquotedEntity;
					}
					else if (IsWhitespace(c) || c == '>')
					{
						// In "<a b=c/>" the '/' was appended to the value, so it is removed and
						// the element closes as empty with b="c".
						if (c == '>' && previousChar == '/')
						{
							tagBuffer.SetLength(tagBuffer.Length - 1);
						}
						EndAttribute();
						if (c == '>')
						{
							if (previousChar == '/')
							{
								EndEmptyElement();
							}
							else
							{
								OpenElement(NonEmptyElement);
							}
							state = StateTagClosed;
							break;
						}
						state = StateInTag;
					}
					else
					{
						tagBuffer.Append(c);
					}
					break;
				case StateSingleQuotedValue:
					// Only the matching quote ends a quoted value, so '<', '>' and the other quote
					// character are stored as text.
					switch (c)
					{
						case '&':
							entityBuffer.SetLength(0);
							state = StateSingleQuotedEntity;
							break;
						case '\'':
							EndAttribute();
							state = StateInTag;
							break;
						default:
							tagBuffer.Append(c);
							break;
					}
					break;
				case StateDoubleQuotedValue:
					// Unlike the single-quoted branch, entities here are always resolved, even
					// while recording.
					switch (c)
					{
						case '&':
							entityBuffer.SetLength(0);
							state = StateDoubleQuotedEntity;
							break;
						case '"':
							EndAttribute();
							state = StateInTag;
							break;
						default:
							tagBuffer.Append(c);
							break;
					}
					break;
				case StateEndTagStart:
					// Only for the first character after "</": if it cannot start a name, "</" and
					// this character are treated as text.
					if (previousChar == '/' && !IsNameStartChar(c))
					{
						AppendText("</");
						state = StateText;
						ProcessChar(c);
					}
					else if (IsNameChar(c))
					{
						tagBuffer.Append(c);
					}
					else
					{
						state = StateEndTagName;
						ProcessChar(c);
					}
					break;
				case StateEndTagName:
					// Whitespace after an end tag name is skipped. The first other character
					// closes the element; if it is not '>', StateAfterEndTag waits for one, and in
					// strict mode that state throws on any character.
					if (!IsWhitespace(c))
					{
						// A name outside allowedXPath goes back into the text as "</" and the
						// name, and the current character is parsed again.
						if (!IsAllowedTag(tagBuffer))
						{
							AppendText("</");
							AppendText(ValueHelper2.ConvertToString<object>(tagBuffer, 'Ϡ', 963));
							state = StateText;
							ProcessChar(c);
							return;
						}
						CloseElement(NonEmptyElement);
						state = c != '>' ? StateAfterEndTag : StateTagClosed;
					}
					break;
				case StateAfterEndTag:
					if (IsClosed)
					{
						throw new MimeCodecException(ErrorInvalidMarkup, "Invalid XML markup.");
					}
					if (c == '>')
					{
						state = StateText;
					}
					break;
			}
			// This history lets later characters recognise "/>", "?>", "--" and "]]>".
			charBeforePrevious = previousChar;
			previousChar = c;
			if (checkPendingException)
			{
				base.ThrowPendingErrors();
			}
		}

		/// <summary>
		///  Handles a character of text content.</summary>
		private void ProcessTextChar(char c)
		{
			switch (c)
			{
				case '&':
					// Clears any leftover entity name before collecting a new one.
					entityBuffer.SetLength(0);
					state = StateTextEntity;
					break;
				case '<':
					// Records where '<' is and flushes with trimming, so whitespace just before a
					// tag is sent as HandleText rather than as raw text.
					tagStart = position - 1;
					Flush(FlushTrimmed);
					tagBuffer.SetLength(0);
					state = StateTagOpen;
					break;
				case '\n':
					AppendChar(c);
					// With line flushing on, each line is delivered without its trailing newline,
					// and the newline stays in the pool for the next flush.
					if (flushOnNewLine)
					{
						Flush(FlushLine);
					}
					break;
				default:
					AppendChar(c);
					break;
			}
		}

		/// <summary>
		///  Handles a character of a tag name.</summary>
		/// <returns>
		///  False if the character was handed back to the parser as text.</returns>
		private bool ProcessTagNameChar(char c)
		{
			if (IsNameChar(c))
			{
				tagBuffer.Append(c);
				return true;
			}
			// Both '!' and '?' flush pending text before the declaration or processing instruction
			// starts, so their events keep document order.
			if (c == '!')
			{
				tagBuffer.SetLength(0);
				Flush(FlushText);
				state = StateDeclaration;
				return true;
			}
			if (c == '?')
			{
				tagBuffer.SetLength(0);
				Flush(FlushText);
				state = StateProcessingInstruction;
				return true;
			}
			// A '/' counts as an end tag only right after '<'. Elsewhere it ends the name, as in
			// "<a/>".
			if (c == '/' && previousChar == '<')
			{
				state = StateEndTagStart;
				return true;
			}
			// Inside SCRIPT, a start tag goes back into the text with its '<' and name once the
			// name ends; end tags were already caught above.
			if (inScript)
			{
				AppendChar('<');
				AppendText(ValueHelper2.ConvertToString<object>(tagBuffer, 'Ȑ', 563));
				state = StateText;
				ProcessChar(c);
				return false;
			}
			if (!IsAllowedTag(tagBuffer))
			{
				AppendChar('<');
				AppendText(ValueHelper2.ConvertToString<object>(tagBuffer, 'ì', 207));
				state = StateText;
				ProcessChar(c);
				return false;
			}
			// The name is complete. A '>' opens the element at once, after checking for "/>"; any
			// other character moves on to attributes.
			StartTag();
			if (c == '>')
			{
				if (previousChar == '/')
				{
					EndEmptyElement();
				}
				else
				{
					OpenElement(NonEmptyElement);
				}
				state = StateTagClosed;
			}
			else
			{
				state = StateInTag;
			}
			return true;
		}

		public virtual void HandleRawText(string text)
		{
			// Each Handle method forwards to the handler when one is set and does nothing
			// otherwise; subclasses can override them to receive the events directly.
			if (handler != null)
			{
				handler.OnStartElement(text);
			}
		}

		public virtual void HandleNamespace(string prefix, string uri)
		{
			if (handler != null)
			{
				handler.OnNamespaceDeclaration(prefix, uri);
			}
		}

		public virtual void HandleNamespaceText(string uri)
		{
			if (handler != null)
			{
				handler.OnEndElement(uri);
			}
		}

		public virtual void HandleText(string text)
		{
			if (handler != null)
			{
				handler.OnText(text);
			}
		}

		/// <summary>
		///  Lets the handler replace the value of an entity.</summary>
		public virtual void HandleEntity(string name, TextBuilder value)
		{
			if (handler != null)
			{
				// The handler gets the value in a one-element array. Whatever it leaves in that
				// array replaces the buffer contents, which the caller then appends to the text or
				// to the attribute value.
				string[] result = new string[1];
				result[0] = ValueHelper2.ConvertToString<object>(value, 'ɫ', 584);
				handler.OnArrayValue(name, result);
				value.SetLength(0);
				value.Append(result[0]);
			}
		}

		public virtual void HandleStartElement(string namespaceUri, string localName, string tag, bool isEmpty)
		{
			if (handler != null)
			{
				handler.OnStartAttribute(namespaceUri, localName, tag, isEmpty);
			}
		}

		public virtual void HandleEndElement(string namespaceUri, string localName, string tag, bool isEmpty)
		{
			if (handler != null)
			{
				handler.ReadInfoElement(namespaceUri, localName, tag, isEmpty);
			}
		}

		public virtual void HandleDocumentType(string text)
		{
			if (handler != null)
			{
				handler.OnDocType(text);
			}
		}

		public virtual void HandleCommentText(string comment)
		{
			if (handler != null)
			{
				handler.OnComment(comment);
			}
		}

		public virtual void HandleDeclarationText(string target, string data)
		{
			if (handler != null)
			{
				handler.OnEndAttribute(target, data);
			}
		}

		public virtual void HandleEvdeFenText(string text)
		{
			if (handler != null)
			{
				handler.OnProcessingInstruction(text);
			}
		}

		public override void OnError(int code, string message)
		{
			// Parser errors raised through the base class reach the handler with their code and
			// message; without a handler they are dropped here.
			if (handler != null)
			{
				handler.OnIndexedValue(code, message);
			}
		}

		public void NoOp()
		{
		}

		private static bool EmptyElement = true;

		private static bool NonEmptyElement = false;

		/// <summary>
		///  Matches name="value" or name='value' pairs in a processing instruction.</summary>
		private static AlgorithmNameRegex AttributePattern = new AlgorithmNameRegex("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
	}
}
