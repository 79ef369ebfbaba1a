/*
 * Parses XML or HTML one character at a time. Every input path ends in ProcessChar, which records
 * the raw character and hands it to the state machine in HandleChar. The state machine keeps its
 * position in the state field and in parseState. Text collects in textBuffer and leaves as
 * character or ignorable-whitespace events. Tag and attribute names and values collect in
 * parseState.Start, and entity names collect in entityBuffer. Finished tags raise events on the
 * ConnectionHandler and, when DOM building is on, link FeedNode objects into a tree that SetXPath
 * and SelectNode can walk. Strict mode (parseState.IsQuoted) adds tag-balance checks and prefix
 * resolution through namespaceStack and the prefixTable cache. Callers reset with ResetDocument or
 * WriteAll, feed characters, then call ValidateEndState so leftover text is flushed and the final
 * state is checked.
 */
using System;
using System.Collections;
using System.IO;
using MelmeTro.FeedOps;
using MelmeTro.BeldeVio;

namespace Ciphers
{
	#region SgmlParser

	/// <summary>
	/// Character driven XML/HTML parser that raises events on its handler and can build a node tree.
	/// </summary>
	internal sealed class SgmlParser : ComponentBase
	{
		/// <summary>
		/// ReadFromString reads its input in chunks of this many characters and checks for pending
		/// errors once per chunk.
		/// </summary>
		public const int ReadBufferSize = 10000;
		/// <summary>
		/// Error codes carried by CodecException from the checks below. For example, CloseElement
		/// raises ErrorUnbalancedElement when a closing name does not match the innermost open tag.
		/// </summary>
		public const int ErrorUnbalancedElement = 201;
		public const int ErrorInvalidIndex = 202;
		public const int ErrorUnknownAttributePrefix = 203;
		public const int ErrorInvalidMarkup = 204;
		public const int ErrorInvalidEndState = 205;
		public const int ErrorUnbalancedDocument = 206;
		public const int ErrorInvalidXPath = 207;
		public const int ErrorInvalidNamespace = 208;
		public const int ErrorInvalidName = 209;
		public const int ErrorDomUnavailable = 210;
		public const int ErrorAttributeMissing = 107;
		public const int ErrorBaseCode = 10201;

		// Text flush modes
		private const int FlushAll = 0;
		/// <summary>
		/// Modes for FlushText. FlushAll, just above, sends the whole buffer as characters.
		/// FlushWhitespace sends it all as ignorable whitespace. FlushTrimmed sends the text up to
		/// its trailing whitespace as characters and the tail as ignorable whitespace. FlushLines
		/// sends the text up to its trailing whitespace and keeps the tail buffered.
		/// </summary>
		private const int FlushWhitespace = 1;
		private const int FlushTrimmed = 2;
		private const int FlushLines = 3;

		// Parser states
		private const int StateText = 0;
		/// <summary>
		/// State values are not contiguous; HandleChar only compares them for equality, so a new
		/// state needs nothing more than a value no other state uses.
		/// </summary>
		private const int StateTagName = 1;
		private const int StateTagOpen = 2;
		private const int StateInTag = 3;
		private const int StateAttributeName = 4;
		private const int StateAfterAttributeName = 5;
		private const int StateBeforeAttributeValue = 6;
		private const int StateUnquotedValue = 7;
		private const int StateAfterTag = 8;
		private const int StateSingleQuotedValue = 11;
		private const int StateDoubleQuotedValue = 12;
		private const int StateEndTagName = 13;
		private const int StateEndTagEnd = 29;
		private const int StateTextEntity = 14;
		private const int StateUnquotedEntity = 15;
		private const int StateSingleQuotedEntity = 16;
		private const int StateDoubleQuotedEntity = 17;
		private const int StateAfterEndTag = 18;
		private const int StateCommentStart = 19;
		private const int StateComment = 20;
		private const int StateCommentDash = 30;
		private const int StateCommentEnd = 31;
		private const int StateProcessingInstruction = 21;
		private const int StateDeclarationStart = 22;
		private const int StateDeclaration = 23;
		private const int StateCData = 24;
		private const int StateSection = 25;
		private const int StateDeclarationSingleQuote = 26;
		private const int StateDeclarationDoubleQuote = 27;
		private const int StateDeclarationSubset = 28;

		// Parser flags
		private const int FlagIgnoreBadAttributePrefixes = 1;
		/// <summary>
		/// Bits in flags. The constructor sets flags to 3, which turns on both bits, so by default
		/// an unknown prefix is reported through ReportError rather than thrown.
		/// </summary>
		private const int FlagIgnoreBadElementPrefixes = 2;

		/// <summary>
		/// Declaration with empty prefix and URI that ResetState installs as parseState.Owner at
		/// the start of every document.
		/// </summary>
		private NamespaceDeclaration defaultNamespace;
		/// <summary>
		/// Current HandleChar state. ResetState returns it to StateText, and ValidateEndState
		/// accepts only StateText or StateAfterTag once input ends.
		/// </summary>
		private int state;
		/// <summary>
		/// Character data that has not yet been emitted. Between the opening '[' and
		/// EmitSpecialSection it also holds the body of a CDATA section.
		/// </summary>
		private TextBuilder textBuffer;
		/// <summary>
		/// Entity name read after '&amp;' up to its terminator, for example "amp" or "#x41". Each
		/// entity state clears it once the entity is used.
		/// </summary>
		private TextBuilder entityBuffer;
		/// <summary>
		/// Non-null while text recording is on; it then receives every raw character. While it
		/// exists, GetText returns true, which makes text and single-quoted entities stay literal
		/// and delays comment events until '&gt;'.
		/// </summary>
		private TextBuilder recordBuffer;
		/// <summary>
		/// Raw copy of all input while capture is on. GetSubstring reads the FeedNode offsets out
		/// of it, so turning capture on partway through parsing shifts those offsets against this
		/// buffer.
		/// </summary>
		protected internal TextBuilder captureBuffer;
		private bool buildDom;
		/// <summary>
		/// Names of open elements, pushed in BeginElement and checked in CloseElement. Only used in
		/// strict mode.
		/// </summary>
		protected internal ObjectList tagStack;
		/// <summary>
		/// One entry per open element. The entry stays null until that element declares a
		/// namespace, at which point it becomes a list of NamespaceDeclaration.
		/// </summary>
		protected internal ObjectList namespaceStack;
		/// <summary>
		/// Namespace declarations collected while parseState.IsOpen is set. Each new FeedNode
		/// receives the list, and TrySetPath swaps it for the selected node's list.
		/// </summary>
		protected internal ObjectList namespaceNodes;
		/// <summary>
		/// Cache of resolved ResourcePath names. Keys are the qualified name alone, or
		/// "qualified:uri" when a namespace URI is known.
		/// </summary>
		protected internal ArgumentTable prefixTable;
		private string currentPath;
		private bool resolveXPathOnSet;
		/// <summary>
		/// During parsing, the attributes of the tag being read; OpenElement hands it to the
		/// FeedNode and starts a fresh list. After TrySetPath it is the selected node's entries,
		/// which the attribute getters then read.
		/// </summary>
		protected internal ObjectList nodeList;
		/// <summary>
		/// While parsing, the innermost open element rather than the root. Each close attaches it
		/// to its parent and steps up a level, so after a balanced document it holds the outermost
		/// element.
		/// </summary>
		protected internal FeedNode documentRoot;
		/// <summary>
		/// Node selected for queries. Only TrySetPath sets it; ResetState clears it.
		/// </summary>
		protected internal FeedNode currentNode;
		/// <summary>
		/// Extra characters that IsNameChar accepts. AppendName extends it, and nothing in this
		/// class shortens it.
		/// </summary>
		private string extraNameChars;
		private int flags;
		/// <summary>
		/// When true, every newline in text flushes the buffer in FlushLines mode, so character
		/// events arrive roughly line by line.
		/// </summary>
		private bool splitLines;
		/// <summary>
		/// Characters processed since the last ResetState. Mode and the FeedNode offsets are
		/// positions counted by it.
		/// </summary>
		internal int charCount;
		/// <summary>
		/// When true, ThrowPendingError runs after every character and every read chunk, so errors
		/// that ReportError recorded surface close to where they happened.
		/// </summary>
		private bool checkPendingException;
		/// <summary>
		/// One-based line counter advanced on each '\n'. ResetState does not reset it.
		/// </summary>
		internal int lineNumber;
		internal int linePosition;
		internal int columnOffset;
		internal string sourceLabel;
		internal string lastText;
		/// <summary>
		/// When set, MatchesSchemaTag turns any tag name that fails the check against this value
		/// back into plain text.
		/// </summary>
		private string schemaNamespace;
		/// <summary>
		/// Scanner state shared by all states. Start collects names and values, and End holds
		/// resolved entity text. Delimiter and Escape are the previous two characters. The flags
		/// are IsQuoted for strict mode, IsValid for being inside SCRIPT, IsComplete for preserving
		/// whitespace, IsEmpty for lenient comment ends and IsOpen for listing namespace
		/// declarations. Text holds extra whitespace characters.
		/// </summary>
		private SecureRandom.ParseState parseState;

		/// <summary>
		/// Values for the isEmpty argument of OpenElement and CloseElement, which is passed on to
		/// the start and end element events.
		/// </summary>
		private static bool EmptyElementFlag = true;
		private static bool NormalElementFlag = false;
		/// <summary>
		/// Reads key=value pairs from a processing instruction. Group 1 is the key, group 2 an
		/// optional quote, and group 3 the value up to the matching quote, or word characters when
		/// unquoted. For example, encoding="utf-8" gives key encoding and value utf-8.
		/// </summary>
		private static DisposalHelper attributePattern = new DisposalHelper("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");

		#region Constructor
		public SgmlParser(object handler, object owner)
			: base(owner)
		{
			// The constructor sets parseState's fields one by one, and Initialize later allocates
			// its buffers. Anything that reads parseState must therefore run after this point.
			parseState = new SecureRandom.ParseState();
			defaultNamespace = new NamespaceDeclaration("", "");
			state = StateText;
			parseState.Delimiter = '\0';
			parseState.Escape = '\0';
			parseState.IsQuoted = false;
			buildDom = false;
			parseState.IsEmpty = false;
			prefixTable = new ArgumentTable();
			parseState.IsOpen = true;
			currentPath = "";
			resolveXPathOnSet = true;
			extraNameChars = "";
			parseState.Text = "";
			flags = 3;
			splitLines = true;
			parseState.IsValid = false;
			parseState.IsComplete = false;
			IsOpen = false;
			charCount = 0;
			Mode = 0;
			Handler = null;
			checkPendingException = true;
			lineNumber = 1;
			linePosition = 0;
			columnOffset = 0;
			sourceLabel = "string-data";
			lastText = "";
			schemaNamespace = null;

			// Only a ConnectionHandler is kept. Any other object leaves Handler null, and every
			// On* method then does nothing.
			if (handler is ConnectionHandler)
			{
				Handler = (ConnectionHandler)handler;
			}

			// Initialize allocates the buffers and calls ResetState, which replaces the '\0'
			// Delimiter and Escape set above with ' '.
			Initialize();
		}
		#endregion

		public void SetHandler(object handler)
		{
			// Passing anything other than a ConnectionHandler leaves the previous handler in place
			// instead of clearing it.
			if (handler is ConnectionHandler)
			{
				Handler = (ConnectionHandler)handler;
			}
		}

		#region Configuration
		protected internal override string ResolveConfigSetting(ConfigEntry setting)
		{
			// Each recognised setting name maps to one field. HTMLComments maps to
			// parseState.IsEmpty, PreserveWhitespace to parseState.IsComplete, ErrorOnEmptyAttr to
			// IsOpen and CacheContent to captureBuffer.
			if (setting.x("IgnoreBadAttributePrefixes"))
			{
				if (setting.n())
					return Sha256Hash.ConcatPair<object, object>("", GetIgnoreBadAttributePrefixes(), 'ɰ', 'ȇ');
				SetIgnoreBadAttributePrefixes(setting.b());
			}
			else if (setting.x("IgnoreBadElementPrefixes"))
			{
				if (setting.n())
					return Sha256Hash.ConcatPair<object, object>("", GetIgnoreBadElementPrefixes(), 'ĝ', 'Ū');
				SetIgnoreBadElementPrefixes(setting.b());
			}
			else if (setting.x("CacheContent"))
			{
				if (setting.n())
					return Sha256Hash.ConcatPair<object, object>("", IsCaptureEnabled(), 'Ί', 'Ͻ');
				SetCaptureEnabled(setting.b());
			}
			else if (setting.x("HTMLComments"))
			{
				if (setting.n())
					return Sha256Hash.ConcatPair<object, object>("", parseState.IsEmpty, 'ï', '\u0098');
				parseState.IsEmpty = setting.b();
			}
			else if (setting.x("ResolveXPathOnSet"))
			{
				if (setting.n())
					return Sha256Hash.ConcatPair<object, object>("", resolveXPathOnSet, '̵', '͂');
				resolveXPathOnSet = setting.b();
			}
			else if (setting.x("CustomNamespace"))
			{
				if (setting.n())
					return "";
				// CustomNamespace takes a "prefix:uri" string and declares it through
				// ParseInteger.
				ParseInteger(setting.x());
			}
			else if (setting.x("PreserveWhitespace"))
			{
				if (setting.n())
					return Sha256Hash.ConcatPair<object, object>("", parseState.IsComplete, 'ĕ', 'Ţ');
				parseState.IsComplete = setting.b();
			}
			else if (setting.x("ErrorOnEmptyAttr"))
			{
				if (setting.n())
					return Sha256Hash.ConcatPair<object, object>("", IsOpen, 'û', '\u008C');
				IsOpen = setting.b();
			}
			else if (setting.x("HasXPath") && !setting.n())
			{
				// HasXPath only answers whether the given path selects a node; it stores nothing.
				return Sha256Hash.ConcatPair<object, object>("", IsValidXPath(setting.x()), 'ī', 'Ŝ');
			}
			else if (setting.x("CheckPendingException"))
			{
				if (setting.n())
					return string.Concat("", checkPendingException);
				checkPendingException = setting.b();
			}
			else
			{
				// Setting names not handled here are passed to the base class, which also supplies
				// the return value.
				return base.ResolveConfigSetting(setting);
			}
			return "";
		}
		#endregion

		#region Properties
		public bool IsCapturing()
		{
			return captureBuffer != null;
		}

		public void SetCapturing(bool value)
		{
			// Turning capture on keeps an existing buffer and its contents. SetCaptureEnabled, by
			// contrast, always starts a new buffer.
			if (value && captureBuffer == null)
				captureBuffer = new TextBuilder();
			else if (!value)
				captureBuffer = null;
		}

		protected internal bool IsPreserveWhitespace()
		{
			return parseState.IsComplete;
		}

		protected internal void SetPreserveWhitespace(bool value)
		{
			parseState.IsComplete = value;
		}

		/// <summary>
		/// Declares a custom namespace given as "prefix:namespace".
		/// </summary>
		public new void ParseInteger(string value)
		{
			// Splits the value at the ':' found by CompareText; for "p:urn", the prefix is "p" and
			// the URI is "urn". A value with no ':' is ignored.
			int index = CatchKeyword.CompareText<string, string>(value, ":", 32, 20);
			if (index <= -1)
				return;

			string prefix = ByteConverter.Substring(value, 0, index);
			string uri = ByteConverter.SubstringFromIndex(value, index + 1);
			NamespaceDeclaration declaration = new NamespaceDeclaration(uri, prefix);
			// The declaration is listed in namespaceNodes only while parseState.IsOpen is set,
			// which is the same rule EndAttribute follows.
			if (parseState.IsOpen)
				FinallyElement.AppendItem<object, ArrayList>(namespaceNodes, declaration, 435, 'Ƕ');

			// If names are already cached, each cached name whose prefix equals this one and whose
			// namespace is still empty is bound to the URI. In this branch the declaration is not
			// added to any scope.
			if (NetworkHelpers.GetDictionaryCount(prefixTable) > 0)
			{
				IEnumerator keys = NetworkHelpers.GetKeyEnumerator(prefixTable);
				while (keys.MoveNext())
				{
					ResourcePath name = (ResourcePath)NetworkHelpers.GetDictionaryValue(prefixTable, (string)keys.Current);
					if (ObjectStack.AreStringsEqual<string, string>(name.Source, prefix, 193, 191)
						&& ObjectStack.AreStringsEqual<string, string>(name.Prefix, "", 878, 784))
					{
						name.Prefix = uri;
					}
				}
			}
			else
			{
				// With an empty cache, the declaration goes into the top scope. If the stack is
				// empty, a bottom entry is added first so the declaration sits at document level,
				// outside any element's scope.
				if (namespaceStack.GetCount() == 0)
					FinallyElement.AppendItem<object, ArrayList>(namespaceStack, null, 838, '̃');
				int last = namespaceStack.GetCount() - 1;
				ObjectList scope = (ObjectList)namespaceStack.Get(last);
				if (scope == null)
				{
					scope = new ObjectList();
					namespaceStack.InsertChecked(scope, last);
				}
				scope.Add(declaration);
			}
		}

		public bool GetResolveXPathOnSet()
		{
			return resolveXPathOnSet;
		}

		public void SetResolveXPathOnSet(bool value)
		{
			resolveXPathOnSet = value;
		}

		public void SetCurrentNamespace(string value)
		{
			parseState.Owner.SetValue(value);
		}

		public void SetIgnoreBadAttributePrefixes(bool value)
		{
			flags = value ? flags | FlagIgnoreBadAttributePrefixes : flags & ~FlagIgnoreBadAttributePrefixes;
		}

		public bool GetIgnoreBadAttributePrefixes()
		{
			return (flags & FlagIgnoreBadAttributePrefixes) != 0;
		}

		public void SetIgnoreBadElementPrefixes(bool value)
		{
			flags = value ? flags | FlagIgnoreBadElementPrefixes : flags & ~FlagIgnoreBadElementPrefixes;
		}

		public bool GetIgnoreBadElementPrefixes()
		{
			return (flags & FlagIgnoreBadElementPrefixes) != 0;
		}

		public new bool GetText()
		{
			// True while text recording is on; the entity and comment states check this to decide
			// between the literal and the resolved path.
			return recordBuffer != null;
		}

		public void SetRecordingText(bool value)
		{
			// Turning recording on always starts a new buffer, so anything already recorded is
			// discarded.
			recordBuffer = value ? new TextBuilder() : null;
		}

		/// <summary>
		/// Returns the recorded text; a trailing '<' is kept back for the next call.
		/// </summary>
		public string GetTextWithoutTrailingTag()
		{
			// Takes the recorded text and empties the buffer. For example, "abc<" returns "abc"
			// and leaves "<" in the buffer, so the next call starts with the tag that was just
			// opened.
			string text = MIRORELItemSorter.ConvertToString<object>(recordBuffer, 306, 301);
			int length = GetLength(text);
			recordBuffer.SetLength(0);
			// The trailing '<' is held back only in the text states, where the '<' has just begun
			// a tag whose remaining characters will be recorded after it.
			if ((state == StateAfterTag || state == StateText) && length >= 1)
			{
				if (KeyParser.GetCharAt<string>(text, length - 1, 491, 'ǭ') == '<')
				{
					text = ByteConverter.Substring(text, 0, length - 1);
					recordBuffer.AppendChar('<');
				}
			}
			return text;
		}

		public new void BoolToString(bool value)
		{
			// Sets parseState.IsOpen, which controls whether namespace declarations are listed in
			// namespaceNodes.
			parseState.IsOpen = value;
		}
		#endregion

		#region Initialization
		private void Initialize()
		{
			textBuffer = new TextBuilder();
			entityBuffer = new TextBuilder(16);
			parseState.Start = new TextBuilder(16);
			parseState.End = new TextBuilder(16);
			tagStack = new ObjectList();
			namespaceStack = new ObjectList();
			nodeList = new ObjectList();
			namespaceNodes = new ObjectList();
			// Called after every buffer exists, because ResetState truncates each of them.
			ResetState();
		}

		private void ResetState()
		{
			// Restores per-document parse state. lineNumber, Handler, the option fields,
			// extraNameChars and prefixTable are left as they are.
			state = StateText;
			parseState.Delimiter = ' ';
			parseState.Escape = ' ';
			parseState.IsValid = false;
			textBuffer.SetLength(0);
			entityBuffer.SetLength(0);
			parseState.Start.SetLength(0);
			parseState.End.SetLength(0);
			parseState.Name = "";
			parseState.Value = "";
			charCount = 0;
			Mode = 0;
			ArrayListHelper.f<ArrayList>(tagStack, 499, 504);
			ArrayListHelper.f<ArrayList>(namespaceStack, 516, 527);
			documentRoot = null;
			currentNode = null;
			ArrayListHelper.f<ArrayList>(nodeList, 341, 350);
			ArrayListHelper.f<ArrayList>(namespaceNodes, 606, 597);
			parseState.Owner = defaultNamespace;
			if (captureBuffer != null)
				captureBuffer.SetLength(0);
			if (recordBuffer != null)
				recordBuffer.SetLength(0);
			// The encoding returns to "utf-8" until a processing instruction names another.
			SetNewLine("utf-8");
		}
		#endregion

		#region Attributes
		internal int GetAttributeCount()
		{
			// Attribute indexes refer to nodeList, which holds the tag being parsed or, after
			// TrySetPath, the selected node.
			return nodeList.GetCount();
		}

		internal string GetAttributeName(int index)
		{
			NamedValue attribute = (NamedValue)nodeList.ItemAt(index);
			return attribute.GetLocalName();
		}

		internal string GetAttributeLocalName(int index)
		{
			NamedValue attribute = (NamedValue)nodeList.ItemAt(index);
			// Despite its name, this returns the attribute's value (its content), while
			// GetAttributeName returns the local name.
			return attribute.GetContent();
		}

		internal string GetAttributeValue(string name)
		{
			// Linear search by local name only, so the first attribute whose local name matches
			// wins, whatever its namespace.
			for (int i = 0; i < nodeList.GetCount(); i++)
			{
				NamedValue attribute = (NamedValue)nodeList.ItemAt(i);
				if (ObjectStack.AreStringsEqual<string, string>(attribute.GetLocalName(), name, 27, 101))
					return attribute.GetContent();
			}
			// With IsOpen (the ErrorOnEmptyAttr setting) on, a missing attribute throws
			// ErrorAttributeMissing; otherwise the result is an empty string.
			if (IsOpen)
				throw new CodecException(ErrorAttributeMissing, "Attribute does not exist.");
			return "";
		}

		public string GetAttributeText(string name)
		{
			return GetAttributeValue(name);
		}

		internal void AddAttribute(string localName, string namespaceUri, string prefix, string value)
		{
			FinallyElement.AppendItem<object, ArrayList>(nodeList, new NamedValue(localName, namespaceUri, prefix, value), 779, '͎');
		}
		#endregion

		#region Input
		public void CompleteDocument()
		{
			// Same as ValidateEndState(true), so when DOM building is on, input without any markup
			// throws ErrorDomUnavailable.
			ValidateEndState(true);
		}

		public void WriteTextString(string text)
		{
			WriteTextChars(text);
		}

		public string ResolveElementName(string name)
		{
			// Searches the selected node first, then the tree's top node, and returns "" when no
			// tree exists.
			if (currentNode != null)
				return currentNode.FindAttribute(name);
			if (documentRoot != null)
				return documentRoot.FindAttribute(name);
			return "";
		}

		public void ReadFromStream(StreamWrapper stream)
		{
			try
			{
				// The encoding comes from the base class's current text setting. Blocks of 4096
				// characters go through WriteChars, and an IOException is wrapped with code 305.
				StreamReader reader = new StreamReader(stream, SecureRandom.GetEncodingByName<string>(base.GetText(), 'ǈ', 431));
				char[] buffer = new char[4096];
				int count;
				while ((count = PatternFilter2.ReadBlock<TextReader>(reader, buffer, 0, buffer.Length, 'Ǟ', 424)) > 0)
				{
					WriteChars(buffer, 0, count);
				}
			}
			catch (IOException ex)
			{
				throw new CodecException(ex, 305, CodecException.GetMessage(ex));
			}
		}

		public void ReadFromString(string text)
		{
			TextReader reader = null;
			try
			{
				try
				{
					reader = NetworkHelpers.CreateStreamReader(new ByteStreamReader(text));
					// Unlike ReadFromStream, this path feeds ProcessChar directly and checks for
					// pending errors after each chunk.
					char[] buffer = new char[ReadBufferSize];
					int count;
					while ((count = PatternFilter2.ReadBlock<TextReader>(reader, buffer, 0, buffer.Length, 'Ǚ', 431)) > 0)
					{
						for (int i = 0; i < count; i++)
						{
							ProcessChar(buffer[i]);
						}
						if (checkPendingException)
							ThrowPendingError();
					}
					// When a tree was built, the root becomes the selected node so that the
					// getters work immediately.
					if (documentRoot != null)
						SetXPath("/");
				}
				catch (IOException ex)
				{
					throw new CodecException(ex, ErrorBusy, ListFeeds.ConcatStrings<string, string>("Could not parse XML file: ", CodecException.GetMessage(ex), 753, 650));
				}
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						// Errors while closing the reader are ignored, so a failure there cannot
						// hide the result or an earlier exception.
						DsaRawKey.CloseReader<TextReader>(reader, 468, 449);
					}
					catch (IOException)
					{
					}
				}
			}
		}

		public void Reset()
		{
			ResetDocument();
		}

		public void ApplyStylesheet(string path)
		{
			FeedReader reader = new FeedReader();
			// Hands this parser and the path to a new FeedReader.
			reader.Load(this, path);
		}

		public bool HasPath(string path)
		{
			return IsValidXPath(path);
		}

		public void ExecuteDomQuery(string path)
		{
			// Requires a tree built with DOM mode on. StackWriter then receives this parser and
			// the target path.
			if (!buildDom || documentRoot == null)
				throw new CodecException(ErrorDomUnavailable, "BuildDOM must have been enabled when parsing the file");
			StackWriter writer = new StackWriter();
			writer.SaveToFile(this, path);
		}

		public void SetCaptureEnabled(bool value)
		{
			// Always replaces the buffer, sized by the base ChunkSize, so capture offsets only
			// line up with input given after this call.
			captureBuffer = value ? new TextBuilder(ChunkSize) : null;
		}

		public bool IsCaptureEnabled()
		{
			return captureBuffer != null;
		}
		#endregion

		#region Nodes
		public ObjectList GetCurrentChildren()
		{
			// Children of the selected node, or the attribute list being built when no node is
			// selected.
			return currentNode != null ? currentNode.entries : nodeList;
		}

		public string GetLocalNameAt(int index)
		{
			return ((NamedValue)GetCurrentChildren().Get(index)).GetLocalName();
		}

		public string GetNodeText(int index)
		{
			return ((NamedValue)GetCurrentChildren().Get(index)).GetContent();
		}

		public FeedNode GetNodeItem(int index)
		{
			// Checks the index against currentNode before reading from it, so an out-of-range
			// index throws ErrorInvalidIndex.
			CheckElementIndex(index);
			return (FeedNode)currentNode.GetChildAt(index);
		}

		internal void CheckElementIndex(int index)
		{
			// Valid indexes run from 0 up to, but not including, the child count; a count of 0
			// rejects every index.
			if (index < 0 || index >= currentNode.GetChildCount())
				throw new CodecException(ErrorInvalidIndex, "Invalid ElementIndex.");
		}

		public new ObjectList GetMode()
		{
			// With no node selected this returns a new empty list, so callers never get null.
			if (currentNode == null)
				return new ObjectList();
			return currentNode.GetChildren();
		}

		public int GetNodeCount()
		{
			if (currentNode == null)
				return 0;
			return currentNode.GetChildCount();
		}

		public NamespaceDeclaration GetNamespaceAt(int index)
		{
			CheckNamespaceIndex(index);
			return (NamespaceDeclaration)namespaceNodes.ItemAt(index);
		}

		internal void CheckNamespaceIndex(int index)
		{
			// Valid indexes run from 0 up to, but not including, the number of listed namespace
			// declarations.
			if (index < 0 || index >= namespaceNodes.GetCount())
				throw new CodecException(ErrorInvalidIndex, "Invalid NamespaceIndex.");
		}

		public new ObjectList ResolveMode()
		{
			return namespaceNodes;
		}

		public int GetNamespaceCount()
		{
			return namespaceNodes.GetCount();
		}
		#endregion

		#region Options
		public string GetPendingName()
		{
			return extraNameChars;
		}

		public void AppendName(string value)
		{
			// Null is ignored; otherwise the characters join the set IsNameChar accepts for all
			// later input.
			if (value != null)
				extraNameChars = ListFeeds.ConcatStrings<string, string>(extraNameChars, value, 238, 149);
		}

		public string GetPendingValue()
		{
			return parseState.Text;
		}

		public void AppendValue(string value)
		{
			// Characters added here count as whitespace in IsWhitespace, which affects trimming
			// and the attribute and tag states.
			if (value != null)
				parseState.Text = ListFeeds.ConcatStrings<string, string>(parseState.Text, value, 715, 688);
		}

		public int GetFlags()
		{
			return flags;
		}

		public void SetFlags(int value)
		{
			// Overwrites both prefix bits at once; bit 1 covers attributes and bit 2 covers
			// elements.
			flags = value;
		}

		public bool GetAllowTrailing()
		{
			return splitLines;
		}

		public void SetAllowTrailing(bool value)
		{
			// Controls splitLines, meaning whether each newline in text flushes the buffer line by
			// line.
			splitLines = value;
		}

		public bool GetStandalone()
		{
			return buildDom;
		}

		public void SetStandalone(bool value)
		{
			// Turning this on enables both DOM building and strict mode. Turning it off disables
			// DOM building but leaves strict mode as it was.
			buildDom = value;
			if (value)
				parseState.IsQuoted = true;
		}

		public bool IsInElement()
		{
			return parseState.IsQuoted;
		}

		public void SetInElement(bool value)
		{
			// Switches strict mode (tag balance and namespace resolution) on its own, without
			// touching DOM building.
			parseState.IsQuoted = value;
		}

		public int GetCharCount()
		{
			return charCount;
		}
		#endregion

		#region Writing
		public void WriteDocument(string text, bool requireDom)
		{
			// Parses a complete string from a clean state.
			WriteAll(text, requireDom, true);
		}

		/// <summary>
		/// Order matters: optional reset, DOM and strict mode on, feed characters, validate the
		/// end, then select the root. The final SetXPath("/") throws ErrorDomUnavailable whenever
		/// no element was found, even when requireDom is false.
		/// </summary>
		public void WriteAll(string text, bool requireDom, bool reset)
		{
			if (reset)
				ResetDocument();
			SetStandalone(true);
			WriteTextChars(text);
			ValidateEndState(requireDom);
			SetXPath("/");
		}

		public void WriteTextChars(string text)
		{
			// Every character goes through ProcessChar, so capture, recording, counting and state
			// changes match those of the other input paths.
			int length = AtomFeedWriter3.GetStringLength<string>(text, 'ʈ', 756);
			for (int i = 0; i < length; i++)
			{
				ProcessChar(KeyParser.GetCharAt<string>(text, i, 29, '\u001B'));
			}
		}

		public void WriteChars(char[] chars, int offset, int count)
		{
			// A null array or a negative offset is ignored. A count that runs past the end is cut
			// short; for example, length 10, offset 8 and count 5 process only 2 characters.
			if (chars == null || offset < 0)
				return;
			if (offset + count > chars.Length)
				count = chars.Length - offset;
			for (int i = offset; i < count + offset; i++)
			{
				ProcessChar(chars[i]);
			}
		}

		public void FinishIfNeeded(bool flush)
		{
			// Flushes pending text as characters without changing any state.
			if (flush)
				FlushText(FlushAll);
		}

		public void FinishAndReset(bool flush)
		{
			// Unlike ResetDocument, this can skip the flush and keeps currentPath and any stored
			// error.
			if (flush)
				FlushText(FlushAll);
			ResetState();
		}

		public void ResetDocument()
		{
			// Pending text is flushed before the reset, so the handler still receives it.
			FlushText(FlushAll);
			ResetState();
			currentPath = "";
			// Also clears the stored error, so a new document does not inherit a pending
			// exception.
			SetError(null);
		}

		internal void ValidateEndState(bool requireDom)
		{
			// The trimmed flush runs first, so trailing whitespace is reported as ignorable before
			// the checks below can throw.
			FlushText(FlushTrimmed);
			if (parseState.IsQuoted && tagStack.GetCount() > 0)
				throw new CodecException(ErrorUnbalancedDocument, "Document contains unbalanced elements.");
			if (buildDom && requireDom && documentRoot == null)
				throw new CodecException(ErrorDomUnavailable, "DOM tree unavailable: no XML markup was found in input text.");
			// Ending inside a tag, comment, entity or declaration throws ErrorInvalidEndState.
			if (state != StateText && state != StateAfterTag)
				throw new CodecException(ErrorInvalidEndState, "Invalid end state for parser.");
		}
		#endregion

		#region Current node
		public string GetNodeValueText()
		{
			// Returns "" unless a node is selected and capture was on, because the node only
			// stores offsets into captureBuffer.
			if (currentNode == null || captureBuffer == null)
				return "";
			return GetSubstring(currentNode.ordinal, currentNode.depth);
		}

		public string GetNodeRawText()
		{
			if (currentNode == null || captureBuffer == null)
				return "";
			return GetSubstring(currentNode.size, currentNode.Flags);
		}

		public string GetSubstring(int start, int end)
		{
			// Reads a range of captureBuffer; the start and end are the character offsets the
			// FeedNode recorded during parsing.
			return Asn1Codec.PemEncodingHelper.SubstringBuilder(captureBuffer, start, end);
		}

		public string GetNodeLocalName()
		{
			if (currentNode == null)
				return "";
			return currentNode.GetKey();
		}

		public string GetNodeValue()
		{
			if (currentNode == null)
				return "";
			return currentNode.Name();
		}

		public string GetNodeStringValue()
		{
			if (currentNode == null)
				return "";
			return currentNode.GetId();
		}

		public string GetNodeConvertedValue()
		{
			if (currentNode == null)
				return "";
			return currentNode.GetContent();
		}

		public string GetChildText()
		{
			if (currentNode == null || currentNode.GetParent() == null)
				return "";
			return currentNode.GetParent().Name();
		}

		public int GetChildCount()
		{
			if (currentNode == null)
				return 0;
			return currentNode.ChildCount();
		}

		public string GetNodeAsString()
		{
			if (currentNode == null)
				return "";
			return currentNode.GetOsMajorVersion();
		}

		public string GetNodeSortedValue()
		{
			if (currentNode == null)
				return "";
			// nameIndex collects the text that FlushText and CDATA sections appended while this
			// node was the innermost open element.
			return MIRORELItemSorter.ConvertToString<object>(currentNode.nameIndex, 546, 573);
		}

		public string GetCurrentPath()
		{
			return currentPath;
		}
		#endregion

		#region XPath
		public bool IsValidXPath(string path)
		{
			// Null, "" and "." are not paths. Without a tree every path is invalid, and this
			// method never throws for that.
			if (path == null || ObjectStack.AreStringsEqual<string, string>(path, "", 934, 984)
				|| ObjectStack.AreStringsEqual<string, string>(path, ".", 622, 528))
				return false;
			if (documentRoot == null)
				return false;
			return SelectNode(path) != null;
		}

		public FeedNode SelectNode(string path)
		{
			bool absolute = false;
			// A leading '/' makes the path absolute and is removed before the path is split into
			// segments.
			if (ZipEntryMetadata.EvaluateStringCondition<string, string>(path, "/", 195, 178))
			{
				absolute = true;
				path = ByteConverter.SubstringFromIndex(path, 1);
			}
			FeedNode node;
			// A relative path starts at the selected node, or at the tree's top node if none is
			// selected.
			if (!absolute && currentNode != null)
				node = currentNode;
			else
				node = documentRoot;
			PathSegments segments = new PathSegments(path, "/");
			// ResolvePath walks the segments only when a start node exists; otherwise the start
			// node itself, possibly null, is returned.
			if (segments.D() && node != null)
				node = node.ResolvePath(segments, absolute);
			return node;
		}

		public void SetXPath(string path)
		{
			// Null, "" and "." are silently ignored, but any other path that selects nothing
			// throws ErrorInvalidXPath.
			if (path == null || ObjectStack.AreStringsEqual<string, string>(path, "", 361, 279)
				|| ObjectStack.AreStringsEqual<string, string>(path, ".", 231, 153))
				return;
			if (!TrySetPath(path))
				throw new CodecException(ErrorInvalidXPath, "Invalid XPath.");
		}

		public bool TrySetPath(string path)
		{
			if (path == null || ObjectStack.AreStringsEqual<string, string>(path, "", 880, 782)
				|| ObjectStack.AreStringsEqual<string, string>(path, ".", 713, 695))
				return false;

			// Unlike IsValidXPath, a missing tree throws here instead of returning false.
			if (documentRoot == null)
				throw new CodecException(ErrorDomUnavailable, "DOM tree unavailable (set BuildDOM to true and reparse).");

			FeedNode node = SelectNode(path);
			if (node != null)
			{
				currentNode = node;
				// The attribute and namespace lists now point at the selected node, so the getters
				// above read that node rather than the last parsed tag.
				nodeList = currentNode.entries;
				namespaceNodes = currentNode.attributes;
				// With resolveXPathOnSet on, the stored path is the node's own path rather than
				// the string the caller passed.
				if (resolveXPathOnSet)
					path = node.GetPath();
				currentPath = path;
			}
			return node != null;
		}

		public void SetSchemaNamespace(string value)
		{
			schemaNamespace = value;
		}

		public string TryReadAttribute(string path, string name)
		{
			try
			{
				// As a side effect, a successful lookup leaves the path selected. Any exception,
				// including a missing attribute, yields "".
				if (IsValidXPath(path))
				{
					SetXPath(path);
					return GetAttributeValue(name);
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		public string TryReadValue(string path)
		{
			try
			{
				// Returns the node's accumulated text, or "" when the path is invalid or anything
				// throws.
				if (IsValidXPath(path))
				{
					SetXPath(path);
					return GetNodeSortedValue();
				}
			}
			catch (Exception)
			{
			}
			return "";
		}
		#endregion

		#region Character classes
		protected internal bool IsWhitespace(char c)
		{
			// Characters added through AppendValue also count as whitespace.
			return c == ' ' || c == '\t' || c == '\n' || c == '\r' || c == '\f'
				|| DotIndexFinder.f<string>(parseState.Text, c, 978, 948) != -1;
		}

		protected internal bool IsNameChar(char c)
		{
			// A name character is any name-start character, '-', '.', a digit, '·', a combining
			// mark or an extra character from AppendName.
			return IsNameStartChar(c) || c == '-' || c == '.' || (c >= '0' && c <= '9') || c == '\u00B7'
				|| (c >= '\u0300' && c <= '\u036F') || (c >= '\u203F' && c <= '\u2040')
				|| DotIndexFinder.f<string>(extraNameChars, c, 943, 969) != -1;
		}

		protected internal bool IsNameStartChar(char c)
		{
			// The ranges stop at U+FFFD and leave out the surrogate block, so a character above
			// U+FFFF can never start a name.
			return c == ':' || (c >= 'A' && c <= 'Z') || c == '_' || (c >= 'a' && c <= 'z')
				|| (c >= '\u00C0' && c <= '\u00D6') || (c >= '\u00D8' && c <= '\u00F6')
				|| (c >= '\u00F8' && c <= '\u02FF') || (c >= '\u0370' && c <= '\u037D')
				|| (c >= '\u037F' && c <= '\u1FFF') || (c >= '\u200C' && c <= '\u200D')
				|| (c >= '\u2070' && c <= '\u218F') || (c >= '\u2C00' && c <= '\u2FEF')
				|| (c >= '\u3001' && c <= '\uD7FF') || (c >= '\uF900' && c <= '\uFDCF')
				|| (c >= '\uFDF0' && c <= '\uFFFD');
		}

		private bool MatchesSchemaTag(TextBuilder name)
		{
			// With no schemaNamespace every tag name passes; otherwise the collected name must
			// pass the test against it.
			return schemaNamespace == null
				|| ZipEntryMetadata.EvaluateStringCondition<string, string>(MIRORELItemSorter.ConvertToString<object>(name, 804, 827), schemaNamespace, 90, 43);
		}
		#endregion

		#region Text handling
		private void AppendTextChar(char c)
		{
			textBuffer.AppendChar(c);
		}

		private void AppendTextString(string text)
		{
			textBuffer.AppendString(text);
		}

		private void FlushText(int mode)
		{
			// Nothing happens when the buffer is empty, so repeated flushes raise no empty events.
			if (textBuffer.Length == 0)
				return;

			string text;
			int end;
			switch (mode)
			{
				case FlushAll:
					text = MIRORELItemSorter.ConvertToString<object>(textBuffer, 119, 104);
					OnCharacters(text);
					// In DOM mode, emitted text is also appended to the innermost open node's
					// text.
					if (buildDom && documentRoot != null)
						documentRoot.nameIndex.AppendString(text);
					break;
				case FlushWhitespace:
					OnIgnorableWhitespace(MIRORELItemSorter.ConvertToString<object>(textBuffer, 809, 822));
					break;
				case FlushTrimmed:
					// Finds where trailing whitespace begins. For example, "ab \n" sends "ab" as
					// characters and " \n" as ignorable whitespace.
					end = textBuffer.Length;
					while (end > 0)
					{
						if (!IsWhitespace(Asn1Codec.PemEncodingHelper.CharAt(textBuffer, end - 1)))
							break;
						end--;
					}
					// With whitespace preserved, the whole buffer, trailing whitespace included,
					// goes out as characters.
					if (parseState.IsComplete)
						end = textBuffer.Length;
					if (end > 0)
					{
						text = Asn1Codec.PemEncodingHelper.SubstringBuilder(textBuffer, 0, end);
						OnCharacters(text);
						if (buildDom && documentRoot != null)
							documentRoot.nameIndex.AppendString(text);
					}
					if (end < textBuffer.Length)
						OnIgnorableWhitespace(Asn1Codec.PemEncodingHelper.SubstringToEnd(textBuffer, end));
					break;
				case FlushLines:
					end = textBuffer.Length;
					while (end > 0)
					{
						if (!IsWhitespace(Asn1Codec.PemEncodingHelper.CharAt(textBuffer, end - 1)))
							break;
						end--;
					}
					if (end > 0)
					{
						text = Asn1Codec.PemEncodingHelper.SubstringBuilder(textBuffer, 0, end);
						OnCharacters(text);
						if (buildDom && documentRoot != null)
							documentRoot.nameIndex.AppendString(text);
					}
					// The trailing whitespace stays in a fresh buffer and the method returns
					// before the truncation below. For example, "ab  \n" sends "ab" and keeps "
					// \n" to join the next text.
					textBuffer = new TextBuilder(Asn1Codec.PemEncodingHelper.SubstringToEnd(textBuffer, end));
					return;
			}
			textBuffer.SetLength(0);
		}

		private void ResolveEntity(char terminator)
		{
			// Text read before the '&' is flushed first, so the events keep the order of the
			// input.
			FlushText(FlushAll);
			parseState.End.SetLength(0);
			string entity = MIRORELItemSorter.ConvertToString<object>(entityBuffer, 455, 472);
			// Entities are decoded only in DOM mode: the five predefined names and numeric
			// references.
			if (buildDom)
			{
				if (ObjectStack.AreStringsEqual<string, string>(entity, "lt", 96, 30))
					parseState.End.AppendString("<");
				else if (ObjectStack.AreStringsEqual<string, string>(entity, "gt", 45, 83))
					parseState.End.AppendString(">");
				else if (ObjectStack.AreStringsEqual<string, string>(entity, "amp", 281, 359))
					parseState.End.AppendString("&");
				else if (ObjectStack.AreStringsEqual<string, string>(entity, "apos", 301, 339))
					parseState.End.AppendString("'");
				else if (ObjectStack.AreStringsEqual<string, string>(entity, "quot", 581, 571))
					parseState.End.AppendString("\"");
				else if (ZipEntryMetadata.EvaluateStringCondition<string, string>(entity, "#", 264, 377))
				{
					try
					{
						long value;
						if (ZipEntryMetadata.EvaluateStringCondition<string, string>(entity, "#x", 255, 142))
							value = Asn1Codec.PemEncodingHelper.ParseHexLong(Asn1Codec.PemEncodingHelper.SubstringFrom(entity, 2));
						else
							value = GcmState.w<string>(Asn1Codec.PemEncodingHelper.SubstringFrom(entity, 1), 343, 379);
						// "#x41" gives 0x41, which is 'A'. A value above 0xFFFF becomes a
						// surrogate pair. Any parse or conversion failure is swallowed, which
						// leaves End empty.
						parseState.End.AppendString(value > 0xFFFF ? char.ConvertFromUtf32((int)value) : ((char)value).ToString());
					}
					catch (Exception)
					{
					}
				}
			}
			// An unresolved entity is rebuilt literally. For example, "&foo;" stays "&foo;", and
			// "&foo " gives "&foo" because only ';' belongs to the entity.
			if (parseState.End.Length == 0)
			{
				parseState.End.AppendChar('&');
				parseState.End.AppendString(entity);
				if (terminator == ';')
					parseState.End.AppendChar(terminator);
			}
			// The handler may replace the resolved text before the caller copies End into the text
			// or value buffer.
			OnEvalEntity(entity, parseState.End);
			entityBuffer.SetLength(0);
		}
		#endregion

		#region Element handling
		private void BeginElement()
		{
			// The name has ended, so pending text is flushed before this element's start event.
			FlushText(FlushAll);
			parseState.Name = MIRORELItemSorter.ConvertToString<object>(parseState.Start, 704, 735);
			parseState.Start.SetLength(0);
			parseState.Value = "";
			// A scope entry is pushed for every element, matching the pop in CloseElement.
			PushNamespaceScope();
			if (parseState.IsQuoted)
				tagStack.AddItem(parseState.Name);
		}

		private void EndAttributeName()
		{
			// The attribute name moves to parseState.Value so that Start can collect the value
			// next.
			parseState.Value = MIRORELItemSorter.ConvertToString<object>(parseState.Start, 1012, 1003);
			parseState.Start.SetLength(0);
		}

		private void EndAttribute()
		{
			// In strict mode, an attribute whose name passes the "xmlns" test is a namespace
			// declaration rather than an ordinary attribute.
			if (parseState.IsQuoted && ZipEntryMetadata.EvaluateStringCondition<string, string>(parseState.Value, "xmlns", 952, 969))
			{
				string prefix = "";
				// The prefix is whatever follows the ':'. "xmlns:a" declares prefix "a", and a
				// plain "xmlns" declares the empty prefix.
				int index = DotIndexFinder.f<string>(parseState.Value, ':', 469, 435);
				if (index > 0)
					prefix = ByteConverter.SubstringFromIndex(parseState.Value, index + 1);
				string uri = MIRORELItemSorter.ConvertToString<object>(parseState.Start, 77, 82);
				NamespaceDeclaration declaration = new NamespaceDeclaration(uri, prefix);
				if (ObjectStack.AreStringsEqual<string, string>(prefix, "xmlns", 221, 163))
					parseState.Owner = declaration;
				if (parseState.IsOpen)
					FinallyElement.AppendItem<object, ArrayList>(namespaceNodes, declaration, 44, 'i');
				AddNamespaceToScope(declaration);
				OnStartPrefixMapping(prefix, uri);
			}
			else
			{
				ResourcePath name = null;
				// If the prefix is unknown and not ignored, the exception is caught and the
				// attribute is kept under its name as written.
				try
				{
					name = ResolveAttributeName(parseState.Value);
				}
				catch (CodecException)
				{
					name = new ResourcePath(parseState.Value);
				}
				// A bare attribute such as "disabled" arrives here with an empty Start, so its
				// value is "".
				AddAttribute(name.Host, name.Prefix, name.Source, MIRORELItemSorter.ConvertToString<object>(parseState.Start, 78, 81));
			}
			parseState.Value = "";
			parseState.Start.SetLength(0);
		}

		private void EmptyElement()
		{
			// CloseElement reads the element name from Start, so the name is copied back there
			// before the open and close events run in sequence.
			parseState.Start.SetLength(0);
			parseState.Start.AppendString(parseState.Name);
			OpenElement(EmptyElementFlag);
			CloseElement(EmptyElementFlag);
		}

		private void OpenElement(bool isEmpty)
		{
			ResourcePath name;
			// Only strict mode resolves prefixes; otherwise the name is taken as written.
			if (parseState.IsQuoted)
				name = ResolveElementPrefix(parseState.Name);
			else
				name = new ResourcePath(parseState.Name);

			// Opening SCRIPT, in any case, sets parseState.IsValid, and inside it new start tags
			// are treated as text until CloseElement sees SCRIPT.
			if (AtomFeedWriter3.GetStringLength<string>(parseState.Name, 'Į', 338) == 6 && ByteConverter.EqualsIgnoreCase(parseState.Name, "SCRIPT"))
				parseState.IsValid = true;

			OnStartElement(name.Prefix, name.Host, parseState.Name, isEmpty);
			// In DOM mode, the new node's parent is the previous innermost element. It also
			// receives the collected attributes, the namespace list, Mode (the offset of '<'),
			// charCount and the line number.
			if (buildDom)
				documentRoot = new FeedNode(documentRoot, name, nodeList, namespaceNodes, Mode, charCount, this, lineNumber);
			// A fresh list keeps the next tag's attributes out of this node's list.
			nodeList = new ObjectList();
			parseState.Name = "";
		}

		private void CloseElement(bool isEmpty)
		{
			// Text inside the element is flushed before the end event.
			FlushText(FlushAll);
			string elementName = MIRORELItemSorter.ConvertToString<object>(parseState.Start, 557, 562);
			ResourcePath name;
			if (parseState.IsQuoted)
				name = ResolveElementPrefix(elementName);
			else
				name = new ResourcePath(elementName);

			if (parseState.IsValid && ByteConverter.EqualsIgnoreCase(elementName, "SCRIPT"))
				parseState.IsValid = false;

			OnEndElement(name.Prefix, name.Host, elementName, isEmpty);
			if (buildDom && documentRoot != null)
			{
				// Records the end offset. For an empty element Flags copies size; for a normal
				// close it takes Mode, the offset of this end tag's '<'.
				documentRoot.depth = charCount;
				if (isEmpty)
					documentRoot.Flags = documentRoot.size;
				else
					documentRoot.Flags = Mode;
				// A node joins its parent only when it closes, so children are appended in closing
				// order and the outermost node stays in documentRoot.
				if (documentRoot.GetParent() != null)
				{
					documentRoot.GetParent().AppendChild(documentRoot);
					documentRoot = documentRoot.GetParent();
				}
			}

			if (parseState.IsQuoted)
			{
				// Strict mode throws ErrorUnbalancedElement when no tag is open or the top name
				// differs. For example, "<a></b>" fails here.
				if (tagStack.IsEmpty() || !AesKeyDeriver.ObjectsEqual<object, object>(elementName, tagStack.Pop(), 'v', 114))
					throw new CodecException(ErrorUnbalancedElement, ListFeeds.ConcatStrings<string, string>("Unbalanced element tag: ", elementName, 951, 972));
				tagStack.RemoveRange(tagStack.GetCount() - 1);
				ObjectList scope = (ObjectList)namespaceStack.Get(namespaceStack.GetCount() - 1);
				if (scope != null)
				{
					for (int i = 0; i < scope.GetCount(); i++)
					{
						NamespaceDeclaration declaration = (NamespaceDeclaration)scope.Get(i);
						// Each declaration made in the closing element's scope gets an
						// end-prefix-mapping event before the scope is removed.
						OnEndPrefixMapping(declaration.GetValue());
					}
				}
			}
			// The scope is popped in both modes, matching the unconditional push in BeginElement.
			PopNamespaceScope();
			// The default namespace goes back to the empty-prefix declaration that is still in
			// scope.
			parseState.Owner = FindNamespace("");
			parseState.Start.SetLength(0);
		}

		private void EmitComment()
		{
			FlushText(FlushAll);
			// The comment text is whatever StateComment collected; the dashes that delimit the
			// comment are not included.
			OnComment(MIRORELItemSorter.ConvertToString<object>(parseState.Start, 637, 610));
			parseState.Start.SetLength(0);
		}

		private void EmitProcessingInstruction()
		{
			FlushText(FlushAll);
			string instruction = MIRORELItemSorter.ConvertToString<object>(parseState.Start, 984, 967);
			// Everything after the first space is scanned for pairs. For example, "xml
			// version=\"1.0\" encoding=\"utf-8\"" gives version/1.0 and encoding/utf-8, and the
			// encoding pair also changes the encoding.
			int index = DotIndexFinder.f<string>(instruction, ' ', 936, 974);
			if (index > -1)
			{
				string attributes = ByteConverter.SubstringFromIndex(instruction, index + 1);
				MatchEnumerator match = attributePattern.D(attributes);
				if (match.HasCurrent())
				{
					do
					{
						string key = match.GroupValue(1);
						string value = match.GroupValue(3);
						if (ByteConverter.EqualsIgnoreCase(key, "encoding"))
							SetNewLine(value);
						FinallyElement.AppendItem<object, ArrayList>(nodeList, new NamedValue(key, "", "", value), 212, '\u0091');
					} while (match.MoveNext());
				}
			}
			// While this event fires, the pairs are in nodeList, so the handler can read them
			// through the attribute getters.
			OnProcessingInstruction(instruction);
			ArrayListHelper.f<ArrayList>(nodeList, 278, ErrorCertificate);
			parseState.Start.SetLength(0);
		}

		private void EmitDeclaration()
		{
			FlushText(FlushAll);
			OnMeta(MIRORELItemSorter.ConvertToString<object>(parseState.Start, 1021, 994));
			parseState.Start.SetLength(0);
		}

		private void EmitSpecialSection()
		{
			// The section keyword comes from Start, trimmed, and the body from textBuffer.
			OnSpecialSection(ValidateTag.TrimText<string>(MIRORELItemSorter.ConvertToString<object>(parseState.Start, 561, 558), 289, 'ł'),
				MIRORELItemSorter.ConvertToString<object>(textBuffer, 227, 252));
			// Only CDATA bodies are added to the node text, and only in DOM mode.
			if (buildDom && ObjectStack.AreStringsEqual<string, string>(MIRORELItemSorter.ConvertToString<object>(parseState.Start, 806, 825), "CDATA", 614, 536)
				&& documentRoot != null)
			{
				documentRoot.nameIndex.AppendBuilder(textBuffer);
			}
			parseState.Start.SetLength(0);
			textBuffer.SetLength(0);
		}
		#endregion

		#region Namespaces
		private ResourcePath ResolveElementPrefix(string qualifiedName)
		{
			ResourcePath name = FindQualifiedName(qualifiedName);
			if (name != null)
			{
				// A cached name is checked against the namespace currently in scope; if the
				// binding has changed, an entry keyed by the new URI is used instead.
				string uri = LookupElementNamespace(name.Source);
				if (EcKeySpec.IsNotEqual<string, string>(uri, name.Prefix, 88, 68))
					name = GetOrAddNamespace(qualifiedName, name.Source, name.Host, uri);
			}
			else
			{
				// With no ':', the whole name is the local name and the prefix is "", so even
				// unprefixed elements look up an empty-prefix declaration.
				int index = DotIndexFinder.f<string>(qualifiedName, ':', 188, 218);
				string localName = ByteConverter.SubstringFromIndex(qualifiedName, index + 1);
				string prefix = "";
				if (index > 0)
					prefix = ByteConverter.Substring(qualifiedName, 0, index);
				string uri = LookupElementNamespace(prefix);
				name = GetOrAddNamespace(qualifiedName, prefix, localName, uri);
			}
			return name;
		}

		private string LookupElementNamespace(string prefix)
		{
			NamespaceDeclaration declaration = FindNamespace(prefix);
			// With no declaration in scope, the error is thrown unless bad element prefixes are
			// ignored; if ignored, it is reported and the namespace is "".
			if (declaration == null)
			{
				CodecException error = new CodecException(ErrorInvalidIndex, "Unknown element prefix (can't find namespace).");
				if (!GetIgnoreBadElementPrefixes())
					throw error;
				ReportError(error);
				return "";
			}
			return declaration.GetValue();
		}

		private string LookupAttributeNamespace(string prefix)
		{
			// An empty or null prefix needs no lookup and has no namespace; "xml" always maps to
			// the fixed XML namespace URI.
			if (prefix == null || AtomFeedWriter3.GetStringLength<string>(prefix, 'Ķ', 330) == 0)
				return "";
			if (prefix == "xml")
				return "http://www.w3.org/XML/1998/namespace";
			NamespaceDeclaration declaration = FindNamespace(prefix);
			if (declaration == null)
			{
				// Unknown attribute prefixes follow the same throw-or-report rule as elements,
				// controlled by the attribute bit.
				CodecException error = new CodecException(ErrorUnknownAttributePrefix, "Unknown attribute prefix (can't find namespace).");
				if (!GetIgnoreBadAttributePrefixes())
					throw error;
				ReportError(error);
				return "";
			}
			return declaration.GetValue();
		}

		private ResourcePath FindQualifiedName(string qualifiedName)
		{
			return (ResourcePath)NetworkHelpers.GetDictionaryValue(prefixTable, qualifiedName);
		}

		internal ResourcePath GetOrAddNamespace(string qualifiedName, string prefix, string localName, string namespaceUri)
		{
			string key = qualifiedName;
			// Keying by "qualified:uri" keeps separate entries for one prefixed name bound to
			// different namespaces.
			if (namespaceUri != null && AtomFeedWriter3.GetStringLength<string>(namespaceUri, 'ƣ', 479) > 0)
				key = Pbkdf2.JoinStrings<string, string, string>(key, ":", namespaceUri, '˲', '˺');

			ResourcePath name = (ResourcePath)NetworkHelpers.GetDictionaryValue(prefixTable, key);
			if (name == null)
			{
				name = new ResourcePath(prefix, localName, namespaceUri, qualifiedName);
				NetworkHelpers.SetDictionaryValue(prefixTable, key, name);
				// When a URI is known, the new entry is also stored under the bare qualified name,
				// so FindQualifiedName finds it on the next lookup.
				if (namespaceUri != null && AtomFeedWriter3.GetStringLength<string>(namespaceUri, 'Ά', 1018) > 0)
					NetworkHelpers.SetDictionaryValue(prefixTable, qualifiedName, name);
			}
			return name;
		}

		private void PopNamespaceScope()
		{
			// An empty stack is left as it is rather than raising an error.
			if (namespaceStack.GetCount() > 0)
				namespaceStack.RemoveRange(namespaceStack.GetCount() - 1);
		}

		private void PushNamespaceScope()
		{
			// The scope starts as null; AddNamespaceToScope creates its list only when a
			// declaration arrives.
			FinallyElement.AppendItem<object, ArrayList>(namespaceStack, null, 306, 'ŷ');
		}

		private void AddNamespaceToScope(NamespaceDeclaration declaration)
		{
			// Needs at least one scope. EndAttribute runs after BeginElement has pushed the
			// element's entry, so the top entry belongs to the current tag.
			int last = namespaceStack.GetCount() - 1;
			ObjectList scope = (ObjectList)namespaceStack.Get(last);
			if (scope == null)
			{
				scope = new ObjectList();
				namespaceStack.InsertChecked(scope, last);
			}
			FinallyElement.AppendItem<object, ArrayList>(scope, declaration, 9, 'L');
		}

		private NamespaceDeclaration FindNamespace(string prefix)
		{
			prefix = prefix == null ? "" : prefix;
			// Scopes are searched from innermost to outermost, so a redeclared prefix shadows the
			// outer one.
			for (int i = namespaceStack.GetCount() - 1; i >= 0; i--)
			{
				ObjectList scope = (ObjectList)namespaceStack.Get(i);
				if (scope == null)
					continue;
				for (int j = 0; j < scope.GetCount(); j++)
				{
					NamespaceDeclaration declaration = (NamespaceDeclaration)scope.Get(j);
					if (ObjectStack.AreStringsEqual<string, string>(prefix, declaration.GetPrefix(), 877, 787))
						return declaration;
				}
			}
			return null;
		}

		private ResourcePath ResolveAttributeName(string qualifiedName)
		{
			// Works like ResolveElementPrefix, but an unprefixed attribute gets no namespace
			// instead of the default one.
			ResourcePath name = FindQualifiedName(qualifiedName);
			if (name != null)
			{
				string uri = LookupAttributeNamespace(name.Source);
				if (EcKeySpec.IsNotEqual<string, string>(uri, name.Prefix, 290, 318))
					name = GetOrAddNamespace(qualifiedName, name.Source, name.Host, uri);
			}
			else
			{
				string localName = qualifiedName;
				string uri = "";
				string prefix = "";
				int index = DotIndexFinder.f<string>(qualifiedName, ':', 640, 742);
				if (index > 0)
				{
					prefix = ByteConverter.Substring(qualifiedName, 0, index);
					if (ObjectStack.AreStringsEqual<string, string>(prefix, "xml", 846, 816))
						uri = "http://www.w3.org/XML/1998/namespace";
					localName = ByteConverter.SubstringFromIndex(qualifiedName, index + 1);
				}
				uri = LookupAttributeNamespace(prefix);
				name = GetOrAddNamespace(qualifiedName, prefix, localName, uri);
			}
			return name;
		}
		#endregion

		#region State machine
		protected internal void ProcessChar(char c)
		{
			// The raw character is captured and recorded before handling, so those buffers hold
			// the input exactly, markup included.
			if (captureBuffer != null)
				captureBuffer.AppendChar(c);
			if (recordBuffer != null)
				recordBuffer.AppendChar(c);
			if (c == '\n')
				lineNumber++;
			// Counted before handling, so inside HandleChar charCount is the 1-based position of
			// c.
			charCount++;
			HandleChar(c);
		}

		private void HandleChar(char c)
		{
			switch (state)
			{
				case StateAfterTag:
					// Whitespace right after a tag is held back until the next character shows
					// whether it is ignorable.
					if (IsWhitespace(c))
					{
						AppendTextChar(c);
						break;
					}
					// For example, in "<a>  x", "  " goes out as ignorable whitespace, unless
					// whitespace is preserved and the next character is not '<', in which case it
					// becomes part of the text.
					if (c == '<' || !parseState.IsComplete)
						FlushText(FlushWhitespace);
					state = StateText;
					HandleTextChar(c);
					break;

				case StateText:
					HandleTextChar(c);
					break;

				case StateTextEntity:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.AppendChar(c);
						break;
					}
					// When text recording is on, the entity is kept literally (ampersand, name and
					// terminator) instead of being resolved.
					if (!GetText())
					{
						ResolveEntity(c);
						AppendTextString(MIRORELItemSorter.ConvertToString<object>(parseState.End, 200, 215));
					}
					else
					{
						AppendTextChar('&');
						AppendTextString(MIRORELItemSorter.ConvertToString<object>(entityBuffer, 320, 351));
						AppendTextChar(c);
						entityBuffer.SetLength(0);
					}
					state = StateText;
					if (c != ';')
					{
						// The terminator was not ';', so it is also real input and is re-run in
						// the new state. For example, "&amp<" resolves "amp" and then sees '<' as
						// a tag start. A ';' is consumed as part of the entity.
						HandleChar(c);
						return;
					}
					break;

				case StateUnquotedEntity:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.AppendChar(c);
						break;
					}
					ResolveEntity(c);
					parseState.Start.AppendString(MIRORELItemSorter.ConvertToString<object>(parseState.End, 732, 707));
					state = StateUnquotedValue;
					// Unquoted and double-quoted values always resolve entities, whatever the
					// recording setting.
					if (c != ';')
					{
						HandleChar(c);
						return;
					}
					break;

				case StateSingleQuotedEntity:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.AppendChar(c);
						break;
					}
					if (!GetText())
					{
						ResolveEntity(c);
						parseState.Start.AppendString(MIRORELItemSorter.ConvertToString<object>(parseState.End, 676, 699));
					}
					else
					{
						parseState.Start.AppendString("&");
						parseState.Start.AppendString(MIRORELItemSorter.ConvertToString<object>(entityBuffer, 524, 531));
						parseState.Start.AppendChar(c);
						entityBuffer.SetLength(0);
					}
					state = StateSingleQuotedValue;
					if (c != ';')
					{
						HandleChar(c);
						return;
					}
					break;

				case StateDoubleQuotedEntity:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.AppendChar(c);
						break;
					}
					ResolveEntity(c);
					parseState.Start.AppendString(MIRORELItemSorter.ConvertToString<object>(parseState.End, 886, 873));
					state = StateDoubleQuotedValue;
					if (c != ';')
					{
						HandleChar(c);
						return;
					}
					break;

				case StateProcessingInstruction:
					// A processing instruction ends at "?>". The '?' was already appended and is
					// removed before the event.
					if (c == '>' && parseState.Delimiter == '?')
					{
						if (parseState.Start.Length > 0)
							parseState.Start.SetLength(parseState.Start.Length - 1);
						EmitProcessingInstruction();
						state = StateAfterTag;
						break;
					}
					parseState.Start.AppendChar(c);
					break;

				case StateCommentStart:
					// "<!-" followed by '-' opens a comment. Any other character turns the input
					// into a declaration whose Start already holds the first '-'.
					if (c == '-')
					{
						parseState.Start.SetLength(0);
						state = StateComment;
						break;
					}
					state = StateDeclaration;
					parseState.Start.AppendChar(c);
					break;

				case StateComment:
					if (c == '-')
					{
						state = StateCommentDash;
						break;
					}
					parseState.Start.AppendChar(c);
					break;

				case StateCommentDash:
					if (c == '-')
					{
						// Without recording, the comment is emitted as soon as "--" is seen; with
						// recording, it waits for the closing '>'.
						if (!GetText())
							EmitComment();
						state = StateCommentEnd;
						break;
					}
					// Delimiter is the '-' that was held back. For example, "a-b" inside a comment
					// is stored as "a-b".
					parseState.Start.AppendChar(parseState.Delimiter);
					parseState.Start.AppendChar(c);
					state = StateComment;
					break;

				case StateCommentEnd:
					// In lenient mode, extra dashes and whitespace between "--" and '>' are
					// skipped.
					if (parseState.IsEmpty)
					{
						if (c == '-')
						{
							break;
						}
						if (ResponseWriter.IsWhiteSpaceChar(c, 888, 861))
							break;
					}
					// Any other character after "--" besides '>' is invalid markup.
					if (c != '>')
						throw new CodecException(ErrorInvalidMarkup, "Invalid XML: extra characters in comment declaration.");
					if (GetText())
						EmitComment();
					state = StateAfterTag;
					break;

				case StateSection:
					// The second '[' of "<![CDATA[" switches to the section body; the keyword
					// stays in Start.
					if (c == '[')
					{
						state = StateCData;
						break;
					}
					if (c == '>' && parseState.Delimiter == ']')
					{
						// A section closed by "]>" without an inner '[' drops the ']' it had
						// stored.
						parseState.Start.SetLength(parseState.Start.Length - 1);
						EmitSpecialSection();
						state = StateText;
					}
					else
					{
						parseState.Start.AppendChar(c);
					}
					break;

				case StateCData:
					if (c == '>' && parseState.Delimiter == ']' && parseState.Escape == ']')
					{
						// "]]>" ends CDATA. The two ']' were already buffered and are removed; for
						// example, "<![CDATA[x]]>" emits "x".
						textBuffer.SetLength(textBuffer.Length - 2);
						EmitSpecialSection();
						state = StateText;
						break;
					}
					textBuffer.AppendChar(c);
					break;

				case StateDeclarationStart:
					if (c == '[')
					{
						state = StateSection;
						break;
					}
					if (c == '-')
					{
						parseState.Start.AppendChar(c);
						state = StateCommentStart;
						break;
					}
					// "<!>" is skipped without raising an event.
					if (c == '>')
					{
						state = StateAfterTag;
						break;
					}
					state = StateDeclaration;
					parseState.Start.AppendChar(c);
					break;

				case StateDeclaration:
					if (c == '>')
					{
						state = StateAfterTag;
						EmitDeclaration();
						break;
					}
					// Quotes and an internal subset are tracked so that a '>' inside them does not
					// end the declaration; for example, "<!DOCTYPE x [<!ENTITY a 'b'>]>" ends only
					// at the last '>'.
					if (c == '[')
						state = StateDeclarationSubset;
					else if (c == '"')
						state = StateDeclarationDoubleQuote;
					else if (c == '\'')
						state = StateDeclarationSingleQuote;
					parseState.Start.AppendChar(c);
					break;

				case StateDeclarationSubset:
					if (c == ']')
						state = StateDeclaration;
					parseState.Start.AppendChar(c);
					break;

				case StateDeclarationSingleQuote:
					if (c == '\'')
						state = StateDeclaration;
					parseState.Start.AppendChar(c);
					break;

				case StateDeclarationDoubleQuote:
					if (c == '"')
						state = StateDeclaration;
					parseState.Start.AppendChar(c);
					break;

				case StateTagOpen:
					// charCount has moved one past the '<', so this is the same offset of '<' that
					// HandleTextChar stored.
					Mode = charCount - 2;
					// A '<' not followed by a name-start character, '/', '?' or '!' is plain text.
					// For example, "a < b" keeps "<", and the current character is handled again
					// as text.
					if (!IsNameStartChar(c) && c != '/' && c != '?' && c != '!')
					{
						AppendTextChar('<');
						state = StateText;
						HandleChar(c);
						return;
					}
					state = StateTagName;
					if (!HandleTagNameChar(c))
						return;
					break;

				case StateTagName:
					if (!HandleTagNameChar(c))
						return;
					break;

				case StateInTag:
					// Whitespace and '/' between attributes are skipped. The '/' is still
					// remembered through Delimiter, so "<br/>" becomes an empty element.
					if (IsWhitespace(c) || c == '/')
						break;
					if (c == '>')
					{
						if (parseState.Delimiter == '/')
							EmptyElement();
						else
							OpenElement(NormalElementFlag);
						state = StateAfterTag;
						break;
					}
					parseState.Start.AppendChar(c);
					state = StateAttributeName;
					break;

				case StateAttributeName:
					if (IsWhitespace(c) || c == '>' || c == '=' || c == '/')
					{
						EndAttributeName();
						if (IsWhitespace(c))
						{
							state = StateAfterAttributeName;
							break;
						}
						// A name ended by '>' or '/' is a bare attribute and is stored at once
						// with an empty value.
						if (c != '=')
							EndAttribute();
						if (c == '>')
						{
							if (parseState.Delimiter == '/')
								EmptyElement();
							else
								OpenElement(NormalElementFlag);
							state = StateAfterTag;
							break;
						}
						state = c == '=' ? StateBeforeAttributeValue : StateInTag;
					}
					else
					{
						parseState.Start.AppendChar(c);
					}
					break;

				case StateAfterAttributeName:
					if (IsWhitespace(c))
						break;
					switch (c)
					{
						case '>':
							EndAttribute();
							if (parseState.Delimiter == '/')
								EmptyElement();
							else
								OpenElement(NormalElementFlag);
							state = StateAfterTag;
							break;
						case '=':
							state = StateBeforeAttributeValue;
							break;
						default:
							// Another name without '=' closes the previous bare attribute and
							// starts the new one with c.
							EndAttribute();
							parseState.Start.AppendChar(c);
							state = StateAttributeName;
							break;
					}
					break;

				case StateBeforeAttributeValue:
					if (IsWhitespace(c))
						break;
					switch (c)
					{
						case '>':
							// Strict mode rejects "a=>". Lenient mode stores a with an empty
							// value.
							if (parseState.IsQuoted)
								throw new CodecException(ErrorInvalidMarkup, "Invalid XML markup.");
							EndAttribute();
							if (parseState.Delimiter == '/')
								EmptyElement();
							else
								OpenElement(NormalElementFlag);
							state = StateAfterTag;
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
							parseState.Start.AppendChar(c);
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
						// In "<a b=c/>", the '/' was appended to the value and is removed here
						// before the attribute is stored.
						if (c == '>' && parseState.Delimiter == '/')
							parseState.Start.SetLength(parseState.Start.Length - 1);
						EndAttribute();
						if (c == '>')
						{
							if (parseState.Delimiter == '/')
								EmptyElement();
							else
								OpenElement(NormalElementFlag);
							state = StateAfterTag;
							break;
						}
						state = StateInTag;
					}
					else
					{
						parseState.Start.AppendChar(c);
					}
					break;

				case StateSingleQuotedValue:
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
							parseState.Start.AppendChar(c);
							break;
					}
					break;

				case StateDoubleQuotedValue:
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
							parseState.Start.AppendChar(c);
							break;
					}
					break;

				case StateEndTagName:
					// "</" followed by a character that cannot start a name is text. For example,
					// "</ x" keeps "</" and handles ' ' again as text.
					if (parseState.Delimiter == '/' && !IsNameStartChar(c))
					{
						AppendTextString("</");
						state = StateText;
						HandleChar(c);
					}
					else if (IsNameChar(c))
					{
						parseState.Start.AppendChar(c);
					}
					else
					{
						// The first non-name character ends the name and is handled again in
						// StateEndTagEnd.
						state = StateEndTagEnd;
						HandleChar(c);
					}
					break;

				case StateEndTagEnd:
					if (!IsWhitespace(c))
					{
						// End tags that fail the schema check become text, so unmatched tags pass
						// through unchanged.
						if (!MatchesSchemaTag(parseState.Start))
						{
							AppendTextString("</");
							AppendTextString(MIRORELItemSorter.ConvertToString<object>(parseState.Start, 1005, 1010));
							state = StateText;
							HandleChar(c);
							return;
						}
						CloseElement(NormalElementFlag);
						// Anything other than '>' after the name leads to StateAfterEndTag, which
						// throws in strict mode and otherwise waits for '>'.
						state = c != '>' ? StateAfterEndTag : StateAfterTag;
					}
					break;

				case StateAfterEndTag:
					if (parseState.IsQuoted)
						throw new CodecException(ErrorInvalidMarkup, "Invalid XML markup.");
					if (c == '>')
						state = StateText;
					break;

				default:
					break;
			}

			// Delimiter and Escape keep the last two characters; the comment, CDATA, PI and
			// empty-tag checks rely on them. Branches that hand c back to HandleChar return early,
			// because the inner call has already recorded it.
			parseState.Escape = parseState.Delimiter;
			parseState.Delimiter = c;
			if (checkPendingException)
				ThrowPendingError();
		}

		private void HandleTextChar(char c)
		{
			switch (c)
			{
				case '&':
					// Starts a new entity name; StateTextEntity collects it until a non-name
					// character.
					entityBuffer.SetLength(0);
					state = StateTextEntity;
					break;
				case '<':
					Mode = charCount - 1;
					// Text before a tag is flushed in trimmed mode, so whitespace just before '<'
					// is reported as ignorable.
					FlushText(FlushTrimmed);
					parseState.Start.SetLength(0);
					state = StateTagOpen;
					break;
				case '\n':
					AppendTextChar(c);
					// With splitLines on, each newline flushes the text up to its trailing
					// whitespace.
					if (splitLines)
						FlushText(FlushLines);
					break;
				default:
					AppendTextChar(c);
					break;
			}
		}

		// Returns false when the character was handed on and the caller must stop.
		private bool HandleTagNameChar(char c)
		{
			if (IsNameChar(c))
			{
				parseState.Start.AppendChar(c);
				return true;
			}
			if (c == '!')
			{
				parseState.Start.SetLength(0);
				FlushText(FlushAll);
				state = StateDeclarationStart;
				return true;
			}
			if (c == '?')
			{
				parseState.Start.SetLength(0);
				FlushText(FlushAll);
				state = StateProcessingInstruction;
				return true;
			}
			// Only a '/' immediately after '<' starts an end tag; a '/' after a name, as in
			// "<br/", is handled below.
			if (c == '/' && parseState.Delimiter == '<')
			{
				state = StateEndTagName;
				return true;
			}
			// Inside SCRIPT, a start tag is emitted as text and its terminating character is
			// handled again.
			if (parseState.IsValid)
			{
				AppendTextChar('<');
				AppendTextString(MIRORELItemSorter.ConvertToString<object>(parseState.Start, 530, 525));
				state = StateText;
				HandleChar(c);
				return false;
			}
			if (!MatchesSchemaTag(parseState.Start))
			{
				AppendTextChar('<');
				AppendTextString(MIRORELItemSorter.ConvertToString<object>(parseState.Start, 568, 551));
				state = StateText;
				HandleChar(c);
				return false;
			}
			// The name is complete; the element either finishes now on '>' or continues with
			// attributes in StateInTag.
			BeginElement();
			if (c == '>')
			{
				if (parseState.Delimiter == '/')
					EmptyElement();
				else
					OpenElement(NormalElementFlag);
				state = StateAfterTag;
			}
			else
			{
				state = StateInTag;
			}
			return true;
		}
		#endregion

		#region Events
		/// <summary>
		/// Each On* method passes its arguments on to the handler and does nothing when no handler
		/// is set.
		/// </summary>
		public void OnCharacters(string text)
		{
			if (Handler != null)
				Handler.FireCharacters(text);
		}

		public void OnStartPrefixMapping(string prefix, string uri)
		{
			if (Handler != null)
				Handler.FireStartPrefixMapping(prefix, uri);
		}

		public void OnEndPrefixMapping(string prefix)
		{
			if (Handler != null)
				Handler.FireEndPrefixMapping(prefix);
		}

		public void OnIgnorableWhitespace(string text)
		{
			if (Handler != null)
				Handler.FireIgnorableWhitespace(text);
		}

		public void OnEvalEntity(string entity, TextBuilder value)
		{
			if (Handler != null)
			{
				// The handler receives a one-element array it may overwrite, and its result
				// replaces the entity text in value.
				string[] result = new string[1];
				result[0] = MIRORELItemSorter.ConvertToString<object>(value, 864, 895);
				Handler.FireEvalEntity(entity, result);
				value.SetLength(0);
				value.AppendString(result[0]);
			}
		}

		public void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (Handler != null)
				Handler.FireStartElement(namespaceUri, localName, qualifiedName, isEmpty);
		}

		public void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (Handler != null)
				Handler.FireEndElement(namespaceUri, localName, qualifiedName, isEmpty);
		}

		public void OnProcessingInstruction(string text)
		{
			if (Handler != null)
				Handler.FirePI(text);
		}

		public void OnComment(string text)
		{
			if (Handler != null)
				Handler.FireComment(text);
		}

		public void OnSpecialSection(string sectionId, string text)
		{
			if (Handler != null)
				Handler.FireSpecialSection(sectionId, text);
		}

		public void OnMeta(string text)
		{
			if (Handler != null)
				Handler.FireMeta(text);
		}

		public override void OnError(int code, string message)
		{
			// Errors go only to the handler; with no handler they are dropped here.
			if (Handler != null)
				Handler.FireError(code, message);
		}

		public void OnDocumentEnd()
		{
		}
		#endregion
	}
	#endregion
}
