/*
 * Parses JSON incrementally and answers path queries over the result. AppendText adds each chunk
 * to the buffer lastOutput and drives ParseNextChar, a per-character state machine. Its state is
 * held in pollInterval and in the shared cursor state: Index is the next character, Length the
 * start of the pending token, Count the escape characters still to skip, and Separator the last
 * character handled. With buildDom set the parser grows a TreeNode tree under a root named json;
 * otherwise it keeps a tag stack in outputWriter, and in both modes events go to the optional
 * IJsonEventSink. Option flags are read while characters are parsed, so they affect only text
 * appended after they are set, and TrySelect, FindNode and the result getters then read the
 * finished tree.
 */
using ScriptSession = Asn1Codec.ExpectSession;
namespace Ciphers
{
	using System.Globalization;

	internal sealed class JsonXPathNavigator : ScriptSession
	{
		public const int ErrorBase = 10000;

		public const int ErrorNotFound = 10231;

		public const int ErrorInvalidJson = 10232;

		public const int ErrorInvalidXPath = 10233;

		public const int ErrorDomUnavailable = 10234;

		public const int TokenKindCount = 16;

		public const int KindText = 0;

		public const int KindNumber = 1;

		public const int KindBoolean = 2;

		public const int KindNull = 3;

		public const int KindObject = 4;

		public const int KindArray = 5;

		private const int PathModeAuto = 0;

		private const int PathModeXPath = 1;

		private const int PathModeJsonPath = 2;

		/// <summary>
		/// Class of each ASCII character, indexed by its code; ParseNextChar gives every character
		/// at or above 128 class 8. The classes are single bits matching the Char constants below,
		/// so a test such as (charClass &amp; 5) &gt; 0 accepts class 1 or class 4.
		/// </summary>
		private static readonly int[] CharClasses = new int[]
			{ 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8 };

		/// <summary>
		/// Values of pollInterval, the parser's current state. The codes 2 and 3 pushed on
		/// containerStack for objects and arrays share their values with StateObject and StateArray
		/// but are written as plain numbers.
		/// </summary>
		private const int StateStart = 0;

		private const int StateValue = 1;

		private const int StateObject = 2;

		private const int StateArray = 3;

		private const int StateObjectStart = 4;

		private const int StateArrayValue = 5;

		private const int StateName = 6;

		private const int StateString = 7;

		private const int StateNumber = 8;

		private const int StateLiteral = 9;

		private const int StateColon = 10;

		private const int StateNext = 11;

		private const int StateEnd = 13;

		private const int CharWhitespace = 1;

		private const int CharNumber = 2;

		private const int CharDelimiter = 4;

		private const int CharOther = 8;

		protected internal const int ModeFull = 0;

		protected internal const int ModeElementsOnly = 1;

		protected internal const int ModeAttributesOnly = 2;

		protected internal const int ModeNone = 3;

		private const int TokenValue = 0;

		private const int TokenPunctuation = 1;

		private const int TokenName = 2;

		private const string ObjectOpen = "{";

		private const string ObjectClose = "}";

		private const string ArrayOpen = "[";

		private const string ArrayClose = "]";

		private const string RootName = "json";

		/// <summary>
		/// One entry per open container: OpenContainer pushes 2 for an object and 3 for an array,
		/// and a closing brace or bracket pops and must find its own code or the input is rejected.
		/// </summary>
		private IntStack containerStack;

		/// <summary>
		/// In DOM mode, the node being filled. A container has no node of its own: the node current
		/// when its bracket arrives becomes the container, and a child slot is started for its
		/// first entry. The root has no parent, so once the document closes this is the json root,
		/// where absolute paths start.
		/// </summary>
		protected internal TreeNode currentNode;

		/// <summary>
		/// Node chosen by the last successful TrySelect; relative paths start here and the result
		/// getters read it.
		/// </summary>
		protected internal TreeNode resultNode;

		/// <summary>
		/// Path of the last selection, rebuilt from the node when isRecording is set, otherwise the
		/// text that was passed in.
		/// </summary>
		private string currentPath;

		private int pathMode;

		private bool buildDom;

		/// <summary>
		/// Set when the input opens with '('; StateEnd then accepts one ')' and clears it.
		/// </summary>
		private bool inParenthesis;

		/// <summary>
		/// When set, StateEnd accepts characters of any class after the top-level value instead of
		/// throwing ErrorInvalidJson.
		/// </summary>
		private bool allowTrailingData;

		/// <summary>
		/// When set, braces and brackets are reported and, outside DOM mode, pushed as tags of
		/// their own; when clear, only member names and array element slots become tags.
		/// </summary>
		private bool emitStructure;

		private bool compactArrays;

		/// <summary>
		/// Left null when the handler does not implement IJsonEventSink, and then every On method
		/// does nothing.
		/// </summary>
		private IJsonEventSink jsonSink;

		private KeyDerivation.DecodeState state;

		/// <summary>
		/// The handler is kept only if it implements IJsonEventSink, and owner goes to the base
		/// session. Fields get defaults first, and Initialize then resets the parse cursor again.
		/// </summary>
		public JsonXPathNavigator(object handler, object owner) : base(owner)
		{
			state = new KeyDerivation.DecodeState();
			containerStack = new IntStack();
			outputWriter = null;
			currentNode = null;
			resultNode = null;
			state.Index = 0;
			pollInterval = 0;
			lastOutput = null;
			currentPath = "";
			state.Count = 0;
			lineCount = 0;
			state.IsFinal = false;
			state.IsPadded = false;
			pathMode = 0;
			buildDom = false;
			base.isRecording = true;
			state.Separator = '\0';
			inParenthesis = false;
			base.isPaused = false;
			allowTrailingData = false;
			emitStructure = false;
			state.IsOpen = false;
			state.IsReady = true;
			compactArrays = false;
			base.isFlushed = false;
			state.HasData = false;
			jsonSink = null;
			if (handler is IJsonEventSink)
			{
				jsonSink = (IJsonEventSink)handler;
			}
			Initialize();
		}

		/// <summary>
		/// Clears the parse position, container stack, tree pointers and buffered text but leaves
		/// the option flags and currentPath alone, so a new document is parsed with the same
		/// settings.
		/// </summary>
		private void Initialize()
		{
			state.Separator = '\0';
			state.Count = 0;
			state.Index = 0;
			pollInterval = 0;
			inParenthesis = false;
			base.isPaused = false;
			containerStack.Reset();
			outputWriter = null;
			state.Length = 1;
			lastOutput = null;
			currentNode = null;
			resultNode = null;
			K("utf-8");
		}

		public void Reset()
		{
			Initialize();
			currentPath = "";
			t(null);
		}

		/// <summary>
		/// Returns nothing; it discards all parse and selection state through Reset.
		/// </summary>
		public void GetLastError()
		{
			this.Reset();
		}

		/// <summary>
		/// For the CacheContent option, one branch returns the current ShouldSkipPlatformApi value
		/// as text and the other stores the entry's boolean through SetStringEscapes. Every other
		/// option goes to the base resolver.
		/// </summary>
		protected internal override string ApplyOption(Asn1Codec.ConnectionOptions7 entry)
		{
			if (entry.x("CacheContent"))
			{
				if (entry.n())
				{
					return Sha256Hash.ConcatPair<object, object>("", ShouldSkipPlatformApi(), 'Ǡ', 'Ɨ') as string;
				}
				SetStringEscapes(entry.b());
				return "";
			}
			return base.ResolveConfigValue(entry);
		}

		public bool GetWorkerThread()
		{
			return buildDom;
		}

		public void SetBuildDom(bool value)
		{
			buildDom = value;
		}

		public void SetStringEscapes(bool value)
		{
			state.IsReady = value;
		}

		/// <summary>
		/// True only for parse mode 3, the value that SetDecodeValues(true) stores.
		/// </summary>
		public bool GetDecodeValues()
		{
			return lineCount == 3;
		}

		public void SetDecodeValues(bool value)
		{
			this.SetParseMode(value ? 3 : 0);
		}

		public int GetParseMode()
		{
			return lineCount;
		}

		/// <summary>
		/// Bit 0 of the mode sets IsFinal, which makes DecodeValue drop one surrounding quote at
		/// each end. Bit 1 sets IsPadded, which resolves backslash escapes. Mode 2, for example,
		/// unescapes but keeps the quotes, and mode 0 hands names and values on as raw slices.
		/// </summary>
		public void SetParseMode(int mode)
		{
			lineCount = mode;
			state.IsFinal = (lineCount & 1) == 1;
			state.IsPadded = (lineCount & 2) == 2;
		}

		public int GetPathMode()
		{
			return pathMode;
		}

		public void SetPathMode(int mode)
		{
			pathMode = mode;
		}

		public bool UpdateEndTicks()
		{
			return allowTrailingData;
		}

		public void SetAllowTrailingData(bool value)
		{
			allowTrailingData = value;
		}

		public bool IsWindowsPlatform()
		{
			return emitStructure;
		}

		public void SetEmitStructure(bool value)
		{
			emitStructure = value;
		}

		public bool GetIntProperty()
		{
			return compactArrays;
		}

		public void SetCompactArrays(bool value)
		{
			compactArrays = value;
		}

		public bool UpdateStartTicks()
		{
			return state.IsOpen;
		}

		/// <summary>
		/// Stored in IsOpen, which FindNode passes to FindByPath for XPath lookups.
		/// </summary>
		public void SetSynchronizeEvents(bool value)
		{
			state.IsOpen = value;
		}

		public bool GetAbsoluteTimeout()
		{
			return base.isFlushed;
		}

		public void SetDisposeRequested(bool value)
		{
			base.isFlushed = value;
		}

		public bool IsMonoRuntime()
		{
			return state.HasData;
		}

		public void SetUseRawText(bool value)
		{
			state.HasData = value;
		}

		public bool ShouldSkipPlatformApi()
		{
			return state.IsReady;
		}

		/// <summary>
		/// Returns the kind code that CloseNode stored: 0 object, 1 array, 2 string, 3 number, 4
		/// true or false, 5 null. In DOM mode it reads the selected node, else the node being
		/// built, and throws ErrorInvalidXPath when neither exists; otherwise it reads the tag
		/// stack top.
		/// </summary>
		public int GetPosition()
		{
			if (buildDom)
			{
				if (resultNode != null)
				{
					return resultNode.GetIndex();
				}
				if (currentNode != null)
				{
					return currentNode.GetIndex();
				}
				throw new CodecException(JsonXPathNavigator.ErrorInvalidXPath, "Invalid XPath.");
			}
			return outputWriter.GetTag();
		}

		/// <summary>
		/// Copy of the selected subtree, or an empty list when nothing is selected.
		/// </summary>
		public ObjectList GetDelay()
		{
			if (resultNode == null)
			{
				return new ObjectList();
			}
			return (ObjectList)resultNode.CloneTree();
		}

		public string ThrowPendingErrors()
		{
			if (resultNode == null)
			{
				return "";
			}
			return resultNode.GetName();
		}

		/// <summary>
		/// Empty when nothing is selected or the selection is the root, which has no parent.
		/// </summary>
		public string GetParentName()
		{
			if (resultNode != null && resultNode.GetParent() != null)
			{
				return resultNode.GetParent().GetName();
			}
			return "";
		}

		public int GetNodeCount()
		{
			if (resultNode == null)
			{
				return 0;
			}
			return resultNode.GetSize();
		}

		/// <summary>
		/// Checks a path without changing the selection, unlike HasNodes. Null, empty and the self
		/// path ('.' for XPath, '@' for JSONPath) give false, and so does a missing tree.
		/// </summary>
		public bool NodeExists(string path)
		{
			bool jsonPath = IsJsonPath(path);
			if (path == null || ObjectStack.AreStringsEqual<string, string>(path, "", 252, 130) || ObjectStack.AreStringsEqual<string, string>(path, jsonPath ? "@" : ".", 549, 603))
			{
				return false;
			}
			if (currentNode == null)
			{
				return false;
			}
			return this.FindNode(path, jsonPath) != null;
		}

		public string GetLastValue()
		{
			return currentPath;
		}

		/// <summary>
		/// Selects the path or throws ErrorInvalidXPath. Null, empty and the self path leave the
		/// selection as it is, and a missing tree makes TrySelect throw ErrorDomUnavailable.
		/// </summary>
		public void RequireNode(string path)
		{
			bool jsonPath = IsJsonPath(path);
			if (path != null && !ObjectStack.AreStringsEqual<string, string>(path, "", 254, 128) && !ObjectStack.AreStringsEqual<string, string>(path, jsonPath ? "@" : ".", 907, 1013))
			{
				if (!TrySelect(path, jsonPath))
				{
					throw new CodecException(JsonXPathNavigator.ErrorInvalidXPath, "Invalid XPath.");
				}
			}
		}

		/// <summary>
		/// Like NodeExists, but it moves the selection on success; it returns false rather than
		/// throwing when no tree exists.
		/// </summary>
		public bool HasNodes(string path)
		{
			bool jsonPath = IsJsonPath(path);
			if (path == null || ObjectStack.AreStringsEqual<string, string>(path, "", 311, 329) || ObjectStack.AreStringsEqual<string, string>(path, jsonPath ? "@" : ".", 665, 743))
			{
				return false;
			}
			if (currentNode == null)
			{
				return false;
			}
			return TrySelect(path, jsonPath);
		}

		/// <summary>
		/// Always uses XPath syntax, whatever pathMode says, and throws when the tree is missing.
		/// </summary>
		public bool HasPath(string path)
		{
			return TrySelect(path, false);
		}

		/// <summary>
		/// On success the found node becomes resultNode and currentPath is updated; on failure the
		/// previous selection stays. The self path returns false rather than reselecting.
		/// </summary>
		public bool TrySelect(string path, bool jsonPath)
		{
			if (path == null || ObjectStack.AreStringsEqual<string, string>(path, "", 530, 620) || ObjectStack.AreStringsEqual<string, string>(path, jsonPath ? "@" : ".", 250, 132))
			{
				return false;
			}
			if (currentNode == null)
			{
				throw new CodecException(ErrorDomUnavailable, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			TreeNode node = this.FindNode(path, jsonPath);
			if (node != null)
			{
				resultNode = node;
				if (base.isRecording)
				{
					currentPath = node.GetPath(jsonPath);
				}
				else
				{
					currentPath = path;
				}
			}
			return node != null;
		}

		/// <summary>
		/// Lookup in XPath syntax that leaves resultNode and currentPath unchanged.
		/// </summary>
		public TreeNode SelectSingleNode(string path)
		{
			return this.FindNode(path, false);
		}

		/// <summary>
		/// Starts at the root when the path tests positive against '$' (JSONPath) or '/' (XPath),
		/// or when nothing is selected yet; otherwise it starts at resultNode. A path with no steps
		/// returns the start node itself, and a start that is not a TreeNode gives null.
		/// </summary>
		public TreeNode FindNode(string path, bool jsonPath)
		{
			CommandBase node = resultNode;
			bool absolute;
			if (jsonPath)
			{
				PathCursor cursor = new PathCursor();
				cursor.SetPath(path);
				absolute = ZipEntryMetadata.EvaluateStringCondition<string, string>(path, "$", 42, 91) || resultNode == null;
				if (absolute)
				{
					node = currentNode;
				}
				if (cursor.HasNext() && node as TreeNode != null)
				{
					node = ((TreeNode)node).FindByQuery(cursor);
				}
			}
			else
			{
				absolute = ZipEntryMetadata.EvaluateStringCondition<string, string>(path, "/", 61, 76) || resultNode == null;
				PathSegments segments = new PathSegments(path, "/");
				if (absolute)
				{
					node = currentNode;
				}
				if (segments.D() && node as TreeNode != null)
				{
					node = ((TreeNode)node).FindByPath(segments, absolute, state.IsOpen);
				}
			}
			return node as TreeNode;
		}

		/// <summary>
		/// Source text of the selected value, from its Depth offset to the Position recorded when
		/// it closed. Empty unless IsReady is set; with IsReady and HasData both clear, AppendText
		/// drops consumed text and the offsets would no longer fit the buffer.
		/// </summary>
		public string GetResultText()
		{
			if (resultNode != null && state.IsReady)
			{
				return GetTextRange(resultNode.Depth, resultNode.Position);
			}
			return "";
		}

		public string GetTextRange(int start, int end)
		{
			return Asn1Codec.PemEncodingHelper.SubstringRange(lastOutput, start, end);
		}

		/// <summary>
		/// Prefers the raw slice from Ordinal to Position when raw and full text are both kept, the
		/// node gathered no decoded text and Ordinal lies past Depth. Otherwise it returns the text
		/// that EmitToken collected in TextBuffer.
		/// </summary>
		public string GetSortedText()
		{
			if (resultNode == null)
			{
				return "";
			}
			if (state.HasData && state.IsReady && resultNode.TextBuffer.Length <= 0 && resultNode.Ordinal > resultNode.Depth)
			{
				return Asn1Codec.PemEncodingHelper.SubstringRange(lastOutput, resultNode.Ordinal, resultNode.Position);
			}
			return MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(resultNode.TextBuffer, 138, 149);
		}

		public StringStack GetTextBuilder()
		{
			return outputWriter as StringStack;
		}

		/// <summary>
		/// Appends a chunk and parses it at once. The buffer is kept whole when IsReady or HasData
		/// is set; otherwise the old text is trimmed first.
		/// </summary>
		public void AppendText(string text)
		{
			if (lastOutput == null)
			{
				lastOutput = text;
			}
			else if (state.IsReady || state.HasData)
			{
				lastOutput = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(lastOutput, text, 706, 697);
			}
			else
			{
				// When string escapes and raw text are off, consumed text is not kept. Only the text from one
				// character before the token start onward is retained, and the index is rebased.
				// Example: with 100 buffered characters and Length 90, characters 89 to 99 are
				// kept, Length becomes 1 and Index becomes 11.
				TextBuilder builder = new TextBuilder();
				builder.AppendString(Asn1Codec.PemEncodingHelper.SubstringFrom(lastOutput, state.Length - 1));
				state.Length = 1;
				state.Index = builder.Length;
				builder.AppendString(text);
				lastOutput = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(builder, 384, 415);
			}
			// end is the buffer length after the append, because Index sat at the old end or was
			// rebased to the kept prefix. A number or literal that ends a chunk inside a container
			// is closed only when the character after it arrives.
			int end = state.Index + AtomFeedWriter3.GetStringLength<string>(text, '̻', 839);
			while (end > state.Index)
			{
				this.ParseNextChar();
			}
		}

		/// <summary>
		/// Handles the character at Index and advances. Some branches step Index back so that the
		/// next call, or a direct recursive call, handles the same character in a new state; this
		/// keeps all closing of '}' and ']' in StateNext.
		/// </summary>
		private void ParseNextChar()
		{
			char ch = KeyParser.GetCharAt<string>(lastOutput, state.Index, 427, 'ƭ');
			int charClass = ch < 128 ? CharClasses[ch] : 8;
			state.Index++;
			// Only the first character is tested here. A byte order mark is skipped, and '(' is
			// skipped and marks parenthesised input, with the token start moved past it. Anything
			// else switches to StateValue and is handled in this same call.
			if (pollInterval == StateStart)
			{
				if (ch == '\uFEFF' || ch == '(')
				{
					if (ch == '(')
					{
						pollInterval = StateValue;
						inParenthesis = true;
						state.Length = state.Index;
					}
					state.Separator = ch;
					return;
				}
				pollInterval = StateValue;
			}
			string token;
			string tag;
			switch (pollInterval)
			{
				// Top-level value. After class-1 characters are skipped, a brace or bracket opens
				// a container. Any other start sets isPaused, meaning the document is a single
				// scalar, and makes that character the token start.
				case StateValue:
					while (charClass == 1)
					{
						if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, '͕', 809))
						{
							return;
						}
						ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 951, 'α');
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					EmitToken(1);
					switch (ch)
					{
						case '{':
							this.OpenContainer(true, 2);
							break;
						case '[':
							this.OpenContainer(true, 3);
							break;
						default:
							base.isPaused = true;
							state.Length = state.Index - 1;
							if (ch == '"')
							{
								pollInterval = StateString;
							}
							else if (charClass == 2)
							{
								// Top-level number. If the buffer ends inside it, Index goes one
								// past the end so GetToken still includes the last digit, then it
								// is clamped. For 42 alone: after the 2 Index is 2, becomes 3,
								// GetToken takes [0,2) and Index is set back to 2.
								while (charClass == 2)
								{
									if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, '×', 171))
									{
										state.Index++;
										break;
									}
									ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 357, 'ţ');
									charClass = ch < 128 ? CharClasses[ch] : 8;
								}
								EmitToken(0);
								if (state.Index > lastOutput.Length)
								{
									state.Index = lastOutput.Length;
								}
								pollInterval = StateEnd;
								return;
							}
							else
							{
								// Top-level literal: read up to the next class-1 character or the
								// end, then compared exactly with true, false and null.
								while (charClass != 1)
								{
									if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, 'î', 146))
									{
										state.Index++;
										break;
									}
									ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 656, 'ʖ');
									charClass = ch < 128 ? CharClasses[ch] : 8;
								}
								token = GetToken();
								if (ObjectStack.AreStringsEqual<string, string>(token, "true", 572, 578) || ObjectStack.AreStringsEqual<string, string>(token, "false", 1021, 899) || ObjectStack.AreStringsEqual<string, string>(token, "null", 244, 138))
								{
									EmitToken(0);
									if (state.Index > lastOutput.Length)
									{
										state.Index = lastOutput.Length;
									}
									pollInterval = StateEnd;
								}
								else
								{
									throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
								}
							}
							break;
					}
					break;
				// Just inside '{' or after ',' in an object. Count is cleared for the name scan. A
				// '}' is handed to StateNext by stepping Index back and recursing, and a quote
				// starts a member name.
				case StateObjectStart:
					while (charClass == 1)
					{
						if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, 'C', 63))
						{
							return;
						}
						ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 265, 'ď');
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					state.Count = 0;
					EmitToken(1);
					switch (ch)
					{
						case '}':
							pollInterval = StateNext;
							state.Index--;
							this.ParseNextChar();
							break;
						case '"':
							pollInterval = StateName;
							break;
						default:
							throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
					}
					break;
				case StateArrayValue:
					while (charClass == 1)
					{
						if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, 'ƹ', 453))
						{
							return;
						}
						ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 512, 'Ȇ');
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					// Length-- makes the token start at the current character, so number and
					// literal text include their first character and a string token includes its
					// opening quote. In DOM mode that offset is kept as Ordinal for GetSortedText.
					state.Count = 0;
					EmitToken(1);
					state.Length--;
					if (buildDom)
					{
						currentNode.Ordinal = state.Length;
					}
					if (charClass == 2)
					{
						pollInterval = StateNumber;
					}
					else
					{
						switch (ch)
						{
							case '"':
								pollInterval = StateString;
								break;
							case '{':
								this.OpenContainer(true, 2);
								break;
							case '[':
								this.OpenContainer(true, 3);
								break;
							case ']':
								pollInterval = StateNext;
								state.Index--;
								this.ParseNextChar();
								break;
							// Any other character, a backslash included, begins a literal that
							// StateLiteral later checks against true, false and null.
							case '\\':
							default:
								pollInterval = StateLiteral;
								break;
						}
					}
					break;
				// After a member name only ':' is accepted; the value then follows in
				// StateArrayValue, the state also used for array elements.
				case StateColon:
					while (charClass == 1)
					{
						if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, '̩', 853))
						{
							return;
						}
						ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 36, '"');
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					EmitToken(1);
					if (ch == ':')
					{
						pollInterval = StateArrayValue;
					}
					else
					{
						throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
					}
					break;
				// After a complete value. A ',' starts the next slot in the top container without
				// pushing, and '}' or ']' must pop its own container code. When the stack empties,
				// parsing moves to StateEnd.
				case StateNext:
					while (charClass == 1)
					{
						if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, 'ǵ', 393))
						{
							return;
						}
						ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 898, '΄');
						charClass = ch < 128 ? CharClasses[ch] : 8;
					}
					EmitToken(1);
					switch (ch)
					{
						case ',':
							this.OpenContainer(false, containerStack.Peek());
							break;
						case '}':
							if (containerStack.Pop() != 2)
							{
								throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
							}
							// If '}' follows '{' or ',' with only whitespace between, the slot
							// opened for the next member never got a value. It is dropped by
							// stepping back to its parent before the object closes.
							if (buildDom && (state.Separator == '{' || state.Separator == ','))
							{
								currentNode = currentNode.GetParent();
							}
							if (emitStructure)
							{
								PopTag("}");
								if (buildDom)
								{
									CloseNode(0);
								}
								else
								{
									// With structure tags, '}' pops the '{' tag and then, unless
									// an array holds the object, also closes the member name tag
									// beneath it as kind 0.
									tag = outputWriter.Peek();
									if (!ObjectStack.AreStringsEqual<string, string>(tag, "[", 50, 76))
									{
										outputWriter.SetTag(0);
										PopTag(tag);
									}
								}
							}
							else
							{
								CloseNode(0);
							}
							if (containerStack.Depth() == 0)
							{
								pollInterval = StateEnd;
							}
							break;
						case ']':
							if (containerStack.Pop() != 3)
							{
								throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
							}
							// An array closed right after '[' has an empty element slot. Its ''
							// tag is popped when structure tags are off, and its node is dropped
							// in DOM mode.
							if (state.Separator == '[')
							{
								if (!emitStructure)
								{
									PopTag("");
								}
								if (buildDom)
								{
									currentNode = currentNode.GetParent();
								}
							}
							if (emitStructure)
							{
								PopTag("]");
								if (buildDom)
								{
									CloseNode(1);
								}
								else
								{
									tag = outputWriter.Peek();
									if (!ObjectStack.AreStringsEqual<string, string>(tag, "[", 742, 664))
									{
										if (compactArrays && state.Separator == '"')
										{
											outputWriter.IncrementMarker();
										}
										outputWriter.SetTag(1);
										PopTag(tag);
									}
								}
							}
							else
							{
								CloseNode(1);
							}
							if (containerStack.Depth() == 0)
							{
								pollInterval = StateEnd;
							}
							break;
						default:
							throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
					}
					break;
				case StateName:
					while (true)
					{
						if (state.Count == 0)
						{
							if (ch == '\\')
							{
								state.Count = 1;
							}
							else if (ch == '"')
							{
								if (currentNode != null)
								{
									// Length is just past the opening quote, so the token is the
									// bare name. For {"ab", the quote at 1 sets Length to 2, the
									// closing quote at 4 leaves Index at 5, and GetToken takes
									// [2,4), giving ab.
									currentNode.SetName(lineCount == 0 ? GetToken() : this.DecodeValue(lastOutput, state.Length, state.Index - 1));
								}
								EmitToken(2);
								pollInterval = StateColon;
								break;
							}
						}
						else
						{
							state.Count--;
							if (ch == 'u')
							{
								state.Count = 4;
							}
						}
						if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, 'ˬ', 656))
						{
							return;
						}
						ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 535, 'ȑ');
					}
					break;
				case StateString:
					while (true)
					{
						if (state.Count == 0)
						{
							if (ch == '\\')
							{
								state.Count = 1;
							}
							else if (ch == '"')
							{
								// Index is raised past the closing quote so that GetToken includes
								// it. A value with its opening quote at 5, content ab and closing
								// quote at 8 yields [5,9), the quoted text. Index is stepped back
								// after the node closes.
								state.Index++;
								EmitToken(0);
								// A top-level string ends the document.
								if (base.isPaused)
								{
									state.Index--;
									pollInterval = StateEnd;
									return;
								}
								// An array element under structure tags has no tag of its own, so
								// PopTag("") only raises the event and leaves '[' on the stack.
								if (emitStructure && !buildDom && ObjectStack.AreStringsEqual<string, string>(outputWriter.Peek(), "[", 396, 498))
								{
									if (compactArrays)
									{
										outputWriter.IncrementMarker();
									}
									PopTag("");
								}
								else
								{
									CloseNode(2);
								}
								pollInterval = StateNext;
								state.Index--;
								state.Length = state.Index;
								break;
							}
						}
						else
						{
							state.Count--;
							if (ch == 'u')
							{
								state.Count = 4;
							}
						}
						if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, 'Ǔ', 431))
						{
							return;
						}
						ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 726, 'ː');
					}
					break;
				// Reads digits until a class 1 or 4 character ends the number. That terminator is
				// then handled again in StateNext because Index is stepped back. Any other
				// character is invalid, and if the buffer ends first the call returns with the
				// number still open.
				case StateNumber:
					if ((charClass & 5) > 0)
					{
						EmitToken(0);
						if (emitStructure && !buildDom && ObjectStack.AreStringsEqual<string, string>(outputWriter.Peek(), "[", 630, 520))
						{
							if (compactArrays)
							{
								outputWriter.IncrementMarker();
							}
							PopTag("");
						}
						else
						{
							CloseNode(3);
						}
						pollInterval = StateNext;
						state.Index--;
						state.Length = state.Index;
					}
					else
					{
						if (charClass != 2)
						{
							throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
						}
						do
						{
							if (state.Index >= AtomFeedWriter3.GetStringLength<string>(lastOutput, 'Ʈ', 466))
							{
								return;
							}
							ch = KeyParser.GetCharAt<string>(lastOutput, state.Index++, 796, '̚');
							charClass = ch < 128 ? CharClasses[ch] : 8;
						} while (charClass == 2);
						// Backs up to the first non-digit so that the next call tests it as a
						// terminator.
						state.Index--;
					}
					break;
				// A literal ends at a class 1 or 4 character and is compared ignoring case; true
				// and false close as kind 4, null as kind 5. Without a terminator, five characters
				// is the limit: in falsey, the y raises Index - Length - 1 to 5 and throws.
				case StateLiteral:
					if ((charClass & 5) > 0)
					{
						token = GetToken();
						int kind = 0;
						if (ByteConverter.EqualsIgnoreCase(token, "true") || ByteConverter.EqualsIgnoreCase(token, "false"))
						{
							kind = 4;
						}
						else if (ByteConverter.EqualsIgnoreCase(token, "null"))
						{
							kind = 5;
						}
						else
						{
							throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
						}
						EmitToken(0);
						if (emitStructure && !buildDom && ObjectStack.AreStringsEqual<string, string>(outputWriter.Peek(), "[", 830, 832))
						{
							if (compactArrays)
							{
								outputWriter.IncrementMarker();
							}
							PopTag("");
						}
						else
						{
							CloseNode(kind);
						}
						pollInterval = StateNext;
						state.Index--;
						state.Length = state.Index;
					}
					else if (state.Index - state.Length - 1 >= 5)
					{
						throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
					}
					break;
				// After the top-level value only class-1 characters are accepted, plus one ')'
				// when the input opened with '('. allowTrailingData lifts this rule for anything
				// else.
				case StateEnd:
					if (inParenthesis && ch == ')')
					{
						inParenthesis = false;
					}
					else if (!allowTrailingData && charClass != 1)
					{
						throw new CodecException(ErrorInvalidJson, "Invalid JSON markup.");
					}
					break;
			}
			// Separator records the last character handled; the '}' and ']' branches use it to
			// spot a slot that never got a value.
			state.Separator = ch;
		}

		private int IndexOfChar(char value, string text, int start, int end)
		{
			for (int index = start; index < end; index++)
			{
				if (value == KeyParser.GetCharAt<string>(text, index, 328, 'Ŏ'))
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Turns the token range [start, end) into text. With IsFinal, one quote is dropped from
		/// each end; without IsPadded, the rest is returned as it is. Otherwise backslash escapes
		/// are resolved piece by piece between the backslashes found.
		/// </summary>
		private string DecodeValue(string text, int start, int end)
		{
			if (state.IsFinal)
			{
				if (start < end && KeyParser.GetCharAt<string>(text, start, 432, 'ƶ') == '"')
				{
					start++;
				}
				if (start < end && KeyParser.GetCharAt<string>(text, end - 1, 996, 'Ϣ') == '"')
				{
					end--;
				}
			}
			if (end - start < 1)
			{
				return "";
			}
			if (!state.IsPadded)
			{
				return Asn1Codec.PemEncodingHelper.SubstringRange(text, start, end);
			}
			int escape = IndexOfChar('\\', text, start, end);
			if (escape < 0)
			{
				return Asn1Codec.PemEncodingHelper.SubstringRange(text, start, end);
			}
			TextBuilder builder = new TextBuilder();
			while (escape >= 0)
			{
				if (start < escape)
				{
					builder.AppendString(Asn1Codec.PemEncodingHelper.SubstringRange(text, start, escape));
				}
				// escape now points at the escaped letter, and start at the character after it. A
				// backslash that is the last character is kept as it is.
				escape++;
				start = escape + 1;
				if (escape >= end)
				{
					builder.AppendChar('\\');
					break;
				}
				char escaped = KeyParser.GetCharAt<string>(text, escape, 440, 'ƾ');
				switch (escaped)
				{
					case '"':
					case '/':
					case '\\':
						builder.AppendChar(escaped);
						break;
					case 'b':
						builder.AppendChar('\b');
						break;
					case 'f':
						builder.AppendChar('\f');
						break;
					case 'n':
						builder.AppendChar('\n');
						break;
					case 'r':
						builder.AppendChar('\r');
						break;
					case 't':
						builder.AppendChar('\t');
						break;
					case 'u':
						if (escape + 4 < end)
						{
							byte[] bytes = new byte[2];
							bytes[0] = (byte)(ExpandedKeyModeTransform.ParseInt<string>(Asn1Codec.PemEncodingHelper.SubstringRange(text, escape + 1, escape + 3), NumberStyles.HexNumber, 390, 416) & 255);
							bytes[1] = (byte)(ExpandedKeyModeTransform.ParseInt<string>(Asn1Codec.PemEncodingHelper.SubstringRange(text, escape + 3, escape + 5), NumberStyles.HexNumber, 585, 623) & 255);
							builder.AppendChar((char)((bytes[0] & 255) << 8 | bytes[1] & 255));
							start += 4;
						}
						else
						{
							builder.AppendChar('\\');
							builder.AppendChar(escaped);
						}
						break;
					// Unknown escapes keep both the backslash and the character.
					default:
						builder.AppendChar('\\');
						builder.AppendChar(escaped);
						break;
				}
				escape = IndexOfChar('\\', text, start, end);
			}
			if (start < end)
			{
				builder.AppendString(Asn1Codec.PemEncodingHelper.SubstringRange(text, start, end));
			}
			return builder.ToString();
		}

		/// <summary>
		/// Opens a slot for an object or array entry; push is true when a bracket starts a
		/// container and false for ',' after a value. The root, named json, is created on the first
		/// call: a TreeNode in DOM mode, else a new tag stack with a json tag.
		/// </summary>
		private void OpenContainer(bool push, int type)
		{
			if (push)
			{
				containerStack.Push(type);
			}
			if (buildDom)
			{
				if (currentNode == null)
				{
					currentNode = new TreeNode(currentNode, "json", state.Index - 1);
					PushTag("json");
				}
			}
			else
			{
				if (outputWriter == null)
				{
					outputWriter = new StringStack();
					PushTag("json");
				}
			}
			// Objects start a member slot and wait for a name in StateObjectStart; arrays start an
			// element slot named '' and read values in StateArrayValue. Length then moves past the
			// bracket or comma.
			if (type == 2)
			{
				if (buildDom)
				{
					currentNode = new TreeNode(currentNode, state.Index);
				}
				if (emitStructure && push)
				{
					if (!buildDom && compactArrays && ObjectStack.AreStringsEqual<string, string>(outputWriter.Peek(), "[", 241, 143))
					{
						outputWriter.IncrementMarker();
					}
					PushTag("{");
				}
				pollInterval = StateObjectStart;
			}
			else
			{
				if (buildDom)
				{
					currentNode = new TreeNode(currentNode, "", state.Index);
				}
				if (emitStructure)
				{
					if (push)
					{
						if (!buildDom && compactArrays && ObjectStack.AreStringsEqual<string, string>(outputWriter.Peek(), "[", 194, 188))
						{
							outputWriter.IncrementMarker();
						}
						PushTag("[");
					}
				}
				else
				{
					PushTag("");
				}
				pollInterval = StateArrayValue;
			}
			state.Length = state.Index;
		}

		/// <summary>
		/// Completes the current entry with the given kind code. In DOM mode the node gets its end
		/// offset and kind, is reported by name and is attached to its parent, which becomes
		/// current; the root has no parent and stays current. Otherwise the kind goes on the stack
		/// top before it is popped.
		/// </summary>
		private void CloseNode(int kind)
		{
			if (buildDom)
			{
				currentNode.Position = state.Index;
				currentNode.SetIndex(kind);
				OnText(currentNode.GetName());
				if (currentNode.GetParent() != null)
				{
					currentNode.GetParent().AppendChild(currentNode);
					currentNode = currentNode.GetParent();
				}
			}
			else
			{
				outputWriter.SetTag(kind);
				PopTag(outputWriter.Peek());
			}
		}

		/// <summary>
		/// The pending token: from Length up to, but not including, the character just read at
		/// Index - 1.
		/// </summary>
		private string GetToken()
		{
			return Asn1Codec.PemEncodingHelper.SubstringRange(lastOutput, state.Length, state.Index - 1);
		}

		/// <summary>
		/// Kind 0 is a value: it is reported through OnStartNode and added to the current node's
		/// TextBuffer, decoded unless the parse mode is 0. Kind 1 reports text gathered before the
		/// current character through OnNumber, and kind 2 pushes a member name as a tag. Kinds 0
		/// and 1 report only when Index - Length &gt; 1. Length then moves to Index.
		/// </summary>
		private void EmitToken(int kind)
		{
			switch (kind)
			{
				case 0:
					if (state.Index - state.Length > 1)
					{
						string value = lineCount == 0 ? GetToken() : this.DecodeValue(lastOutput, state.Length, state.Index - 1);
						OnStartNode(value);
						if (currentNode != null)
						{
							currentNode.TextBuffer.AppendString(value);
						}
					}
					break;
				case 1:
					if (state.Index - state.Length > 1)
					{
						OnNumber(GetToken());
					}
					break;
				case 2:
					PushTag(GetToken());
					break;
			}
			state.Length = state.Index;
		}

		/// <summary>
		/// Outside DOM mode the tag goes on the stack; with compactArrays its marker starts at -1
		/// for '[' and at 0 for other tags. The sink is told in both modes.
		/// </summary>
		private void PushTag(string tag)
		{
			if (!buildDom)
			{
				outputWriter.Push(tag);
				if (compactArrays)
				{
					outputWriter.SetMarker(ObjectStack.AreStringsEqual<string, string>(tag, "[", 333, 307) ? -1 : 0);
				}
			}
			OnLiteral(tag);
		}

		/// <summary>
		/// Outside DOM mode with structure tags, the top is popped when it equals tag, when ']'
		/// meets '[', or when '}' meets anything but '['. Otherwise it stays, as element tags under
		/// '[' do. isFlushed decides whether OnText fires before the pop, and only when the stack
		/// has entries, or afterwards on every call.
		/// </summary>
		private void PopTag(string tag)
		{
			if (!buildDom && outputWriter.Size() > 0)
			{
				if (emitStructure)
				{
					if (base.isFlushed)
					{
						OnText(tag);
					}
					string top = outputWriter.Peek();
					bool keep;
					if (!ObjectStack.AreStringsEqual<string, string>(top, tag, 868, 794) && (!ObjectStack.AreStringsEqual<string, string>(tag, "]", 490, 404) || !ObjectStack.AreStringsEqual<string, string>(top, "[", 820, 842)))
					{
						keep = !ObjectStack.AreStringsEqual<string, string>(tag, "}", 574, 576) || !ObjectStack.AreStringsEqual<string, string>(top, "{", 681, 727) && ObjectStack.AreStringsEqual<string, string>(top, "[", 907, 1013);
					}
					else
					{
						keep = false;
					}
					if (!keep)
					{
						outputWriter.Pop();
					}
				}
				else
				{
					if (base.isFlushed)
					{
						OnText(tag);
					}
					outputWriter.Pop();
				}
			}
			if (!base.isFlushed)
			{
				OnText(tag);
			}
		}

		/// <summary>
		/// pathMode 2 forces JSONPath; every other mode, PathModeXPath included, leaves the choice
		/// to PathCursor.IsValidPath.
		/// </summary>
		private bool IsJsonPath(string path)
		{
			if (pathMode == PathModeJsonPath)
			{
				return true;
			}
			return PathCursor.IsValidPath(path);
		}

		/// <summary>
		/// Each On method passes its argument to one IJsonEventSink call when a sink exists; values
		/// from EmitToken go to AppendText.
		/// </summary>
		public void OnStartNode(string value)
		{
			if (jsonSink != null)
			{
				jsonSink.AppendText(value);
			}
		}

		/// <summary>
		/// Names of closed nodes and popped tags go to EndValue.
		/// </summary>
		public void OnText(string value)
		{
			if (jsonSink != null)
			{
				jsonSink.EndValue(value);
			}
		}

		/// <summary>
		/// Errors go to SetError.
		/// </summary>
		public override void OnError(int code, string message)
		{
			if (jsonSink != null)
			{
				jsonSink.SetError(code, message);
			}
		}

		/// <summary>
		/// Text gathered before punctuation goes to OnEndTag.
		/// </summary>
		public void OnNumber(string value)
		{
			if (jsonSink != null)
			{
				jsonSink.OnEndTag(value);
			}
		}

		/// <summary>
		/// Pushed tags go to OnStartTag.
		/// </summary>
		public void OnLiteral(string value)
		{
			if (jsonSink != null)
			{
				jsonSink.OnStartTag(value);
			}
		}
	}
}
