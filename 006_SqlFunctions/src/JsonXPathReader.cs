/*
 * Parses JSON text incrementally as AppendSource feeds it, handling one character per ParseNext
 * call and keeping its place in state, position and tokenStart, so a token cut off at the end of
 * one append resumes on the next. When buildDom is set it builds a tree of PathNode objects under
 * a root "json" node; otherwise it tracks names on a StringStack2. In both modes containerStack
 * records which object (2) and array (3) levels are open. Tokens, the text between them and
 * structure changes go to the optional IEventLog through the Emit methods. After a DOM parse,
 * SelectPath and ResolvePath walk the tree with segment-style or slash-style paths, and
 * GetSelectedValue reads the chosen node.
 */
using System;
using SqlFunctions;
namespace SqlFunctions
{
	internal sealed class JsonXPathReader : ExpectSession
	{
		/// <summary>
		/// Buffer index where the pending token or the text between tokens begins; CurrentToken
		/// spans tokenStart up to position - 1, and FlushToken moves it to position.
		/// </summary>
		private int tokenStart;
		/// <summary>
		/// Holds 2 for each open object and 3 for each open array; state 11 pops it to check that a
		/// closing bracket matches.
		/// </summary>
		private IntStack2 containerStack = new IntStack2();
		/// <summary>
		/// Used only in stream mode and created by the first OpenContainer, so it stays null when
		/// the root value is a scalar.
		/// </summary>
		private StringStack2 nameStack = null;
		/// <summary>
		/// The node being filled during a DOM parse; CloseValue climbs to the parent after each
		/// value, so once a document is complete it is the root "json" node.
		/// </summary>
		protected internal PathNode currentNode = null;
		protected internal PathNode selectedNode = null;
		/// <summary>
		/// Index of the next character ParseNext reads from buffer.
		/// </summary>
		private int position = 0;
		/// <summary>
		/// 0 before any input, 1 awaiting the root value, 4 awaiting a key or '}', 5 awaiting a
		/// value or ']', 6 inside a key, 7 inside a string value, 8 in a number, 9 in a
		/// true/false/null literal, 10 awaiting ':', 11 after a value, 13 after the document.
		/// </summary>
		private int state = 0;
		private string buffer = null;
		private string selectedPath = "";
		private int escapeCount = 0;
		/// <summary>
		/// Bit 1 strips quotes and bit 2 unescapes in DecodeString; any nonzero value sends tokens
		/// through DecodeString instead of taking them raw.
		/// </summary>
		private int options = 0;
		private bool stripQuotes = false;
		private bool unescape = false;
		private int xpathMode = 0;
		private bool buildDom = false;
		private bool normalizePath = true;
		/// <summary>
		/// Last character of a ParseNext call that ran to its end; early returns leave it
		/// unchanged.
		/// </summary>
		private char lastChar = '\u0000';
		/// <summary>
		/// Set by a leading '(' and cleared by the matching ')' in state 13.
		/// </summary>
		private bool inPadding = false;
		private bool scalarRoot = false;
		private bool allowTrailing = false;
		private bool outputEnabled = false;
		private bool navigationOption = false;
		/// <summary>
		/// Chooses AppendSource's branch: concatenate onto buffer, or rebuild buffer from
		/// tokenStart - 1 and restart the indexes.
		/// </summary>
		private bool cacheContent = true;
		private bool trackNames = false;
		private bool suppressed = false;
		private bool rawSelection = false;
		private IEventLog eventLog = null;

		/// <summary>
		/// The as cast leaves eventLog null when the sink is not an IEventLog, and every Emit
		/// method then does nothing.
		/// </summary>
		public JsonXPathReader(object eventSink, object owner) : base(owner)
		{
			eventLog = eventSink as IEventLog;
			ResetState();
		}

		/// <summary>
		/// Returns the parser to state 0 for a new document and keeps the option flags; tokenStart
		/// restarts at 1, so AppendSource's tokenStart - 1 is 0.
		/// </summary>
		private void ResetState()
		{
			lastChar = '\u0000';
			escapeCount = 0;
			position = 0;
			state = 0;
			inPadding = false;
			scalarRoot = false;
			containerStack.Clear();
			nameStack = null;
			tokenStart = 1;
			buffer = null;
			currentNode = null;
			selectedNode = null;
			SetEncoding("utf-8");
		}

		public void ResetAll()
		{
			ResetState();
			selectedPath = "";
			SetError(null);
		}

		/// <summary>
		/// Only CacheContent is handled here: a bare key returns cacheContent as text through
		/// UpdateTimeoutStart, and a valued key sets it and returns an empty string. Other names go
		/// to the base class.
		/// </summary>
		protected internal override string ApplyConfig(AttributeParser attribute)
		{
			if (!attribute.NameEquals("CacheContent"))
			{
				return base.ApplyConfig(attribute);
			}
			if (attribute.IsBareKey())
			{
				return UpdateTimeoutStart().ToString();
			}
			SetAppendable(attribute.AsBool());
			return "";
		}

		public void SetStreamOnly(bool value)
		{
			buildDom = value;
		}

		public void SetAppendable(bool value)
		{
			cacheContent = value;
		}

		/// <summary>
		/// True only when both option bits are set, as SetBothOptions(true) does.
		/// </summary>
		public bool GetDoubleByteFlag()
		{
			return options == 3;
		}

		public void SetBothOptions(bool value)
		{
			SetOptions(value ? 3 : 0);
		}

		public int GetOptions()
		{
			return options;
		}

		/// <summary>
		/// For example, 3 enables quote stripping and unescaping and 1 only stripping; 0 leaves
		/// each token as it appears in buffer, and for string values that includes the quotes.
		/// </summary>
		public void SetOptions(int value)
		{
			options = value;
			stripQuotes = (options & 1) == 1;
			unescape = (options & 2) == 2;
		}

		public int GetEncoding()
		{
			return xpathMode;
		}

		public void SetXPathMode(int value)
		{
			xpathMode = value;
		}

		public bool IsTrailingAllowed()
		{
			return allowTrailing;
		}

		public void SetTrailingAllowed(bool value)
		{
			allowTrailing = value;
		}

		public bool GetThreadCulture()
		{
			return outputEnabled;
		}

		public void SetOutputEnabled(bool value)
		{
			outputEnabled = value;
		}

		public bool GetCharsetMode()
		{
			return trackNames;
		}

		public void SetNameTracking(bool value)
		{
			trackNames = value;
		}

		public bool IsSecurityBypassed()
		{
			return navigationOption;
		}

		public void SetUseCustomAwtEventQueue(bool value)
		{
			navigationOption = value;
		}

		public bool IsSinkEventsSkipped()
		{
			return suppressed;
		}

		public void SetSuppressed(bool value)
		{
			suppressed = value;
		}

		public bool ReleaseMasterThread()
		{
			return rawSelection;
		}

		public void SetRawSelection(bool value)
		{
			rawSelection = value;
		}

		public bool UpdateTimeoutStart()
		{
			return cacheContent;
		}

		/// <summary>
		/// Kinds are 0 object, 1 array, 2 string, 3 number, 4 true/false and 5 null. In stream mode
		/// this is the mode stored by the last close; in DOM mode it is the selected node's level,
		/// or the root's when nothing is selected. With neither node present it throws 10233.
		/// </summary>
		public int GetSynchronizeEvents()
		{
			if (!buildDom)
			{
				return nameStack.GetMode();
			}
			if (selectedNode != null)
			{
				return selectedNode.GetLevel();
			}
			if (currentNode != null)
			{
				return currentNode.GetLevel();
			}
			throw new AuthException(10233, "Invalid XPath.");
		}

		public NodeList GetUseMasterThread()
		{
			if (selectedNode == null)
			{
				return new NodeList();
			}
			return selectedNode.GetChildren();
		}

		public string IsMonoRuntime()
		{
			if (selectedNode == null)
			{
				return "";
			}
			return selectedNode.GetName();
		}

		/// <summary>
		/// Resolves like TrySelectPath but leaves the selection alone and returns false instead of
		/// throwing when no tree exists; an empty path or the bare self path ("@" in segment style,
		/// "." in slash style) counts as absent.
		/// </summary>
		public bool ContainsPath(string path)
		{
			bool jsonPath = IsJsonPath(path);
			if (path == null || path.Equals("") || path.Equals(jsonPath ? "@" : "."))
			{
				return false;
			}
			if (currentNode == null)
			{
				return false;
			}
			return ResolvePath(path, jsonPath) != null;
		}

		public string GetError()
		{
			return selectedPath;
		}

		/// <summary>
		/// An empty or self path leaves the selection unchanged; a path that resolves to nothing
		/// throws 10233.
		/// </summary>
		public void SelectPath(string path)
		{
			bool jsonPath = IsJsonPath(path);
			if (path != null && !path.Equals("") && !path.Equals(jsonPath ? "@" : "."))
			{
				if (!TrySelectPath(path, jsonPath))
				{
					throw new AuthException(10233, "Invalid XPath.");
				}
			}
		}

		/// <summary>
		/// Throws 10234 rather than returning false when no DOM was built. On success it stores the
		/// node's own GetPath form while normalizePath is set, otherwise the path as given.
		/// </summary>
		public bool TrySelectPath(string path, bool jsonPath)
		{
			if (path == null || path.Equals("") || path.Equals(jsonPath ? "@" : "."))
			{
				return false;
			}
			if (currentNode == null)
			{
				throw new AuthException(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			PathNode node = ResolvePath(path, jsonPath);
			if (node != null)
			{
				selectedNode = node;
				if (normalizePath)
				{
					selectedPath = node.GetPath(jsonPath);
				}
				else
				{
					selectedPath = path;
				}
			}
			return node != null;
		}

		/// <summary>
		/// Starts from selectedNode, so relative paths continue from the last selection. A leading
		/// "$" in segment style or "/" in slash style, or no selection at all, restarts at the root
		/// currentNode. With no steps the start node itself is returned.
		/// </summary>
		public PathNode ResolvePath(string path, bool jsonPath)
		{
			PathNode node = selectedNode;
			if (jsonPath)
			{
				XPathSegments segments = new XPathSegments();
				segments.LoadPath(path);
				bool fromRoot = path.StartsWith("$") || selectedNode == null;
				if (fromRoot)
				{
					node = currentNode;
				}
				if (segments.HasMore() && node != null)
				{
					node = node.Select(segments);
				}
			}
			else
			{
				bool fromRoot = path.StartsWith("/") || selectedNode == null;
				PathStep steps = new PathStep(path, "/");
				if (fromRoot)
				{
					node = currentNode;
				}
				if (steps.S() && node != null)
				{
					node = node.Navigate(steps, fromRoot, navigationOption);
				}
			}
			return node;
		}

		/// <summary>
		/// Normally returns the text that FlushToken added to the node's builder. With
		/// rawSelection, a node whose builder.J() is not positive and whose originalPosition lies
		/// past its position takes its text from buffer between originalPosition (set in state 5)
		/// and cursor (set in CloseValue).
		/// </summary>
		public string GetSelectedValue()
		{
			if (selectedNode == null)
			{
				return "";
			}
			if (rawSelection && selectedNode.builder.J() <= 0 && selectedNode.originalPosition > selectedNode.position)
			{
				return ByteUtils.B(buffer, selectedNode.originalPosition, selectedNode.cursor);
			}
			return selectedNode.builder.P();
		}

		public StringStack2 GetNameStack()
		{
			return nameStack;
		}

		/// <summary>
		/// ParseNext runs until position reaches the end computed below; the state and tokenStart
		/// survive between calls, so a token split across appends is finished on the next call.
		/// </summary>
		public void AppendSource(string text)
		{
			if (buffer == null)
			{
				buffer = text;
			}
			else if (cacheContent)
			{
				buffer += text;
			}
			else
			{
				// Keeps the text from just before the pending token and rebases the indexes:
				// tokenStart becomes 1 and position the kept length, so the new text starts
				// exactly at position.
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				builder.Append(ByteUtils.V(buffer, tokenStart - 1));
				tokenStart = 1;
				position = builder.Length;
				builder.Append(text);
				buffer = builder.ToString();
			}
			int end = position + text.Length;
			while (end > position)
			{
				ParseNext();
			}
		}

		/// <summary>
		/// Every character from 128 up is class 8. SkipWhitespace passes over class 1, a run of
		/// class 2 is read as a number, and states 8 and 9 end a token on class 1 or 4, which (cls
		/// &amp; 5) &gt; 0 selects.
		/// </summary>
		private static int ClassOf(char ch)
		{
			return ch < 128 ? CharClasses[ch] : 8;
		}

		/// <summary>
		/// Returns false if the buffer runs out while skipping; the caller then returns with the
		/// state unchanged. The skipped characters stay after tokenStart and are later reported by
		/// FlushToken(1).
		/// </summary>
		private bool SkipWhitespace(ref char ch, ref int cls)
		{
			while (cls == 1)
			{
				if (position >= buffer.Length)
				{
					return false;
				}
				ch = buffer[position++];
				cls = ClassOf(ch);
			}
			return true;
		}

		/// <summary>
		/// Returns false when ParseNext must stop without recording lastChar: either input ran out,
		/// or a numeric root was read and the parser moved straight to state 13.
		/// </summary>
		private bool ParseRootValue(ref char ch, int cls)
		{
			if (!SkipWhitespace(ref ch, ref cls))
			{
				return false;
			}
			FlushToken(1);
			switch (ch)
			{
				case '{':
					OpenContainer(true, 2);
					break;
				case '[':
					OpenContainer(true, 3);
					break;
				default:
					scalarRoot = true;
					// The scalar token starts at the character just read, so a string root keeps
					// its opening quote.
					tokenStart = position - 1;
					if (ch == '"')
					{
						state = 7;
					}
					else if (cls == 2)
					{
						while (cls == 2)
						{
							// At the end of input position goes one past the buffer, so the token
							// range ending at position - 1 still covers the last character; it is
							// clamped back afterwards.
							if (position >= buffer.Length)
							{
								position++;
								break;
							}
							ch = buffer[position++];
							cls = ClassOf(ch);
						}
						FlushToken(0);
						if (position > buffer.Length)
						{
							position = buffer.Length;
						}
						state = 13;
						return false;
					}
					else
					{
						// Any other root is read up to the next class 1 character or the end of
						// input, and must be true, false or null.
						while (cls != 1)
						{
							if (position >= buffer.Length)
							{
								position++;
								break;
							}
							ch = buffer[position++];
							cls = ClassOf(ch);
						}
						string token = CurrentToken();
						if (token.Equals("true") || token.Equals("false") || token.Equals("null"))
						{
							FlushToken(0);
							if (position > buffer.Length)
							{
								position = buffer.Length;
							}
							state = 13;
						}
						else
						{
							throw new AuthException(10232, "Invalid JSON markup.");
						}
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Finishes a value of kind 2 string, 3 number, or 4/5 literal. It then steps position back
		/// one so state 11 rereads the character that ended the token. In output stream mode a
		/// scalar directly inside an array leaves the "[" entry in place and only advances its
		/// counter when trackNames is set.
		/// </summary>
		private void CloseScalar(int kind)
		{
			if (outputEnabled && !buildDom && nameStack.Peek().Equals("["))
			{
				if (trackNames)
				{
					nameStack.IncrementTopFlag();
				}
				PopName("");
			}
			else
			{
				CloseValue(kind);
			}
			state = 11;
			position--;
			tokenStart = position;
		}

		/// <summary>
		/// Handles one character, though whitespace skipping and states 6 to 8 may read more from
		/// buffer in the same call; early returns skip the lastChar update at the end.
		/// </summary>
		private void ParseNext()
		{
			char ch = buffer[position];
			int cls = ClassOf(ch);
			position++;
			switch (state)
			{
				case 0:
					// A leading U+FEFF byte order mark is skipped and the state stays 0.
					if (ch == '\uFEFF')
					{
						break;
					}
					state = 1;
					if (ch == '(')
					{
						inPadding = true;
						tokenStart = position;
						break;
					}
					if (!ParseRootValue(ref ch, cls))
					{
						return;
					}
					break;
				case 1:
					if (!ParseRootValue(ref ch, cls))
					{
						return;
					}
					break;
				case 4:
					if (!SkipWhitespace(ref ch, ref cls))
					{
						return;
					}
					escapeCount = 0;
					FlushToken(1);
					switch (ch)
					{
						case '}':
							// An empty object: step back so state 11 handles this same '}'.
							state = 11;
							position--;
							ParseNext();
							break;
						case '"':
							state = 6;
							break;
						default:
							throw new AuthException(10232, "Invalid JSON markup.");
					}
					break;
				case 5:
					if (!SkipWhitespace(ref ch, ref cls))
					{
						return;
					}
					escapeCount = 0;
					FlushToken(1);
					// FlushToken left tokenStart after the value's first character; moving it back
					// one makes the value token and originalPosition start at that character,
					// including an opening quote.
					tokenStart--;
					if (buildDom)
					{
						currentNode.originalPosition = tokenStart;
					}
					if (cls == 2)
					{
						state = 8;
					}
					else
					{
						switch (ch)
						{
							case '"':
								state = 7;
								break;
							case '{':
								OpenContainer(true, 2);
								break;
							case '[':
								OpenContainer(true, 3);
								break;
							// An empty array, or one that closes right after a comma, reruns the
							// ']' in state 11.
							case ']':
								state = 11;
								position--;
								ParseNext();
								break;
							default:
								state = 9;
								break;
						}
					}
					break;
				case 10:
					if (!SkipWhitespace(ref ch, ref cls))
					{
						return;
					}
					FlushToken(1);
					if (ch != ':')
					{
						throw new AuthException(10232, "Invalid JSON markup.");
					}
					state = 5;
					break;
				case 11:
					if (!SkipWhitespace(ref ch, ref cls))
					{
						return;
					}
					FlushToken(1);
					switch (ch)
					{
						case ',':
							// A comma opens the next slot of the same container without pushing:
							// state 4 for the next key, state 5 for the next element.
							OpenContainer(false, containerStack.Peek());
							break;
						case '}':
							if (containerStack.Pop() != 2)
							{
								throw new AuthException(10232, "Invalid JSON markup.");
							}
							// A '{' or ',' just before '}' means OpenContainer made a member node
							// that got no value; moving to its parent drops that node without
							// adding it to the tree.
							if (buildDom && (lastChar == '{' || lastChar == ','))
							{
								currentNode = currentNode.GetParent();
							}
							if (outputEnabled)
							{
								PopName("}");
								if (buildDom)
								{
									CloseValue(0);
								}
								else
								{
									string top = nameStack.Peek();
									if (!top.Equals("["))
									{
										nameStack.SetMode(0);
										PopName(top);
									}
								}
							}
							else
							{
								CloseValue(0);
							}
							// The outermost container is closed; from here only trailing text is
							// checked.
							if (containerStack.Count() == 0)
							{
								state = 13;
							}
							break;
						case ']':
							if (containerStack.Pop() != 3)
							{
								throw new AuthException(10232, "Invalid JSON markup.");
							}
							// A '[' just before ']' discards the element slot OpenContainer
							// opened: the "" name in plain stream mode, the node in DOM mode.
							if (lastChar == '[')
							{
								if (!outputEnabled)
								{
									PopName("");
								}
								if (buildDom)
								{
									currentNode = currentNode.GetParent();
								}
							}
							if (outputEnabled)
							{
								PopName("]");
								if (buildDom)
								{
									CloseValue(1);
								}
								else
								{
									string top = nameStack.Peek();
									if (!top.Equals("["))
									{
										if (trackNames && lastChar == '"')
										{
											nameStack.IncrementTopFlag();
										}
										nameStack.SetMode(1);
										PopName(top);
									}
								}
							}
							else
							{
								CloseValue(1);
							}
							if (containerStack.Count() == 0)
							{
								state = 13;
							}
							break;
						default:
							throw new AuthException(10232, "Invalid JSON markup.");
					}
					break;
				case 6:
					while (true)
					{
						if (escapeCount == 0)
						{
							if (ch == '\\')
							{
								escapeCount = 1;
							}
							else if (ch == '"')
							{
								if (currentNode != null)
								{
									// The name leaves out both quotes: state 4 put tokenStart
									// after the opening quote, and the range ends before the
									// closing one.
									currentNode.SetName(options == 0 ? CurrentToken() : DecodeString(buffer, tokenStart, position - 1));
								}
								FlushToken(2);
								state = 10;
								break;
							}
						}
						else
						{
							escapeCount--;
							if (ch == 'u')
							{
								escapeCount = 4;
							}
						}
						// Out of input inside the string: return, and continue in this state on
						// the next append.
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
					}
					break;
				case 7:
					while (true)
					{
						if (escapeCount == 0)
						{
							if (ch == '\\')
							{
								escapeCount = 1;
							}
							else if (ch == '"')
							{
								// Moves one past the closing quote so the flushed value includes
								// it; CloseScalar's step back cancels this, and the scalar-root
								// branch undoes it directly.
								position++;
								FlushToken(0);
								if (scalarRoot)
								{
									position--;
									state = 13;
									return;
								}
								CloseScalar(2);
								break;
							}
						}
						else
						{
							escapeCount--;
							if (ch == 'u')
							{
								escapeCount = 4;
							}
						}
						if (position >= buffer.Length)
						{
							return;
						}
						ch = buffer[position++];
					}
					break;
				case 8:
					// A class 1 or 4 character ends the number. A class 2 run is consumed in a
					// loop, and position steps back so the character that stopped the run is
					// examined by the next ParseNext.
					if ((cls & 5) > 0)
					{
						FlushToken(0);
						CloseScalar(3);
					}
					else if (cls == 2)
					{
						do
						{
							if (position >= buffer.Length)
							{
								return;
							}
							ch = buffer[position++];
							cls = ClassOf(ch);
						}
						while (cls == 2);
						position--;
					}
					else
					{
						throw new AuthException(10232, "Invalid JSON markup.");
					}
					break;
				case 9:
					if ((cls & 5) > 0)
					{
						string token = CurrentToken();
						int kind;
						if (ByteUtils.S(token, "true") || ByteUtils.S(token, "false"))
						{
							kind = 4;
						}
						else if (ByteUtils.S(token, "null"))
						{
							kind = 5;
						}
						else
						{
							throw new AuthException(10232, "Invalid JSON markup.");
						}
						FlushToken(0);
						CloseScalar(kind);
					}
					else if (position - tokenStart - 1 >= 5)
					{
						throw new AuthException(10232, "Invalid JSON markup.");
					}
					break;
				case 13:
					// After the document only class 1 characters are accepted, plus one ')'
					// closing a leading '(', unless allowTrailing is set.
					if (inPadding && ch == ')')
					{
						inPadding = false;
					}
					else if (!allowTrailing && cls != 1)
					{
						throw new AuthException(10232, "Invalid JSON markup.");
					}
					break;
			}
			lastChar = ch;
		}

		private int IndexOfChar(char ch, string text, int start, int end)
		{
			for (int index = start; index < end; index++)
			{
				if (text[index] == ch)
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Converts the span start to end according to the option bits: stripQuotes removes one
		/// quote from each end, and unescape replaces JSON escapes. Without unescape, or when the
		/// span has no backslash, the span is returned unchanged.
		/// </summary>
		private string DecodeString(string text, int start, int end)
		{
			if (stripQuotes)
			{
				if (start < end && text[start] == '"')
				{
					start++;
				}
				if (start < end && text[end - 1] == '"')
				{
					end--;
				}
			}
			if (end - start < 1)
			{
				return "";
			}
			if (!unescape)
			{
				return ByteUtils.B(text, start, end);
			}
			int slash = IndexOfChar('\\', text, start, end);
			if (slash < 0)
			{
				return ByteUtils.B(text, start, end);
			}
			SpecWriter result = new SpecWriter();
			while (slash >= 0)
			{
				if (start < slash)
				{
					result.wb(ByteUtils.B(text, start, slash));
				}
				// slash now indexes the escape letter and start the character after it; a
				// backslash at the very end of the span is kept as written.
				slash++;
				start = slash + 1;
				if (slash >= end)
				{
					result.wb('\\');
					break;
				}
				char escaped = text[slash];
				switch (escaped)
				{
					case '"':
					case '/':
					case '\\':
						result.wb(escaped);
						break;
					case 'b':
						result.wb('\b');
						break;
					case 'f':
						result.wb('\f');
						break;
					case 'n':
						result.wb('\n');
						break;
					case 'r':
						result.wb('\r');
						break;
					case 't':
						result.wb('\t');
						break;
					case 'u':
						if (slash + 4 < end)
						{
							int high = int.Parse(ByteUtils.B(text, slash + 1, slash + 3), System.Globalization.NumberStyles.HexNumber) & 255;
							int low = int.Parse(ByteUtils.B(text, slash + 3, slash + 5), System.Globalization.NumberStyles.HexNumber) & 255;
							result.wb((char)(high << 8 | low));
							start += 4;
						}
						else
						{
							result.wb('\\');
							result.wb(escaped);
						}
						break;
					// Unrecognized escapes keep their backslash.
					default:
						result.wb('\\');
						result.wb(escaped);
						break;
				}
				slash = IndexOfChar('\\', text, start, end);
			}
			if (start < end)
			{
				result.wb(ByteUtils.B(text, start, end));
			}
			return result.P();
		}

		/// <summary>
		/// Called with push true for '{' or '[' and with push false on a comma, where kind is the
		/// enclosing container's. The first call of a document creates the root: a "json" PathNode
		/// in DOM mode or the name stack with "json" in stream mode. Each call then opens the first
		/// or next member or element slot and sets state 4 for objects or 5 for arrays.
		/// </summary>
		private void OpenContainer(bool push, int kind)
		{
			if (push)
			{
				containerStack.Push(kind);
			}
			if (buildDom)
			{
				if (currentNode == null)
				{
					currentNode = new PathNode(currentNode, "json", position - 1);
					PushName("json");
				}
			}
			else if (nameStack == null)
			{
				nameStack = new StringStack2();
				PushName("json");
			}
			if (kind == 2)
			{
				if (buildDom)
				{
					currentNode = new PathNode(currentNode, position);
				}
				if (outputEnabled && push)
				{
					if (!buildDom && trackNames && nameStack.Peek().Equals("["))
					{
						nameStack.IncrementTopFlag();
					}
					PushName("{");
				}
				state = 4;
			}
			else
			{
				if (buildDom)
				{
					currentNode = new PathNode(currentNode, "", position);
				}
				if (outputEnabled)
				{
					if (push)
					{
						if (!buildDom && trackNames && nameStack.Peek().Equals("["))
						{
							nameStack.IncrementTopFlag();
						}
						PushName("[");
					}
				}
				else
				{
					// Without output markers each array element gets an empty name, which
					// CloseValue pops when the element ends.
					PushName("");
				}
				state = 5;
			}
			tokenStart = position;
		}

		/// <summary>
		/// In DOM mode the node records cursor and level, is attached to its parent, and the parent
		/// becomes current; the root has no parent and stays current. In stream mode the kind
		/// becomes the stack mode and the top name is popped.
		/// </summary>
		private void CloseValue(int kind)
		{
			if (buildDom)
			{
				currentNode.cursor = position;
				currentNode.SetLevel(kind);
				EmitStructure(currentNode.GetName());
				if (currentNode.GetParent() != null)
				{
					currentNode.GetParent().AddChild(currentNode);
					currentNode = currentNode.GetParent();
				}
			}
			else
			{
				nameStack.SetMode(kind);
				PopName(nameStack.Peek());
			}
		}

		private string CurrentToken()
		{
			return ByteUtils.B(buffer, tokenStart, position - 1);
		}

		/// <summary>
		/// Reports the text from tokenStart up to position - 1 and moves tokenStart to position.
		/// Kind 0 reports it as a value and adds it to the current node's builder, kind 1 as text
		/// between tokens, and kind 2 pushes it as a name. Kinds 0 and 1 report nothing when the
		/// range is empty.
		/// </summary>
		private void FlushToken(int kind)
		{
			switch (kind)
			{
				case 0:
					if (position - tokenStart > 1)
					{
						string value = options == 0 ? CurrentToken() : DecodeString(buffer, tokenStart, position - 1);
						EmitValue(value);
						if (currentNode != null)
						{
							currentNode.builder.wb(value);
						}
					}
					break;
				case 1:
					if (position - tokenStart > 1)
					{
						EmitLiteral(CurrentToken());
					}
					break;
				case 2:
					PushName(CurrentToken());
					break;
			}
			tokenStart = position;
		}

		/// <summary>
		/// With trackNames a pushed entry's flag starts at 0, except "[", which starts at -1; each
		/// element then increments it, so the flag follows the zero-based index of the current
		/// element.
		/// </summary>
		private void PushName(string name)
		{
			if (!buildDom)
			{
				nameStack.Push(name);
				if (trackNames)
				{
					nameStack.SetTopFlag(name.Equals("[") ? -1 : 0);
				}
			}
			EmitOpen(name);
		}

		/// <summary>
		/// In output mode the top entry is popped only when it fits name: equal text, "]" on "[",
		/// or "}" on "{" or on any entry other than "[". With suppressed set, the structure event
		/// goes out only when the stream-mode stack is non-empty; otherwise it goes out on every
		/// call.
		/// </summary>
		private void PopName(string name)
		{
			if (!buildDom && nameStack.GetDepth() > 0)
			{
				if (suppressed)
				{
					EmitStructure(name);
				}
				if (outputEnabled)
				{
					string top = nameStack.Peek();
					bool matches = top.Equals(name)
						|| name.Equals("]") && top.Equals("[")
						|| name.Equals("}") && (top.Equals("{") || !top.Equals("["));
					if (matches)
					{
						nameStack.Pop();
					}
				}
				else
				{
					nameStack.Pop();
				}
			}
			if (!suppressed)
			{
				EmitStructure(name);
			}
		}

		/// <summary>
		/// xpathMode 2 forces segment style; otherwise XPathSegments.IsComplexPath decides from the
		/// path text.
		/// </summary>
		private bool IsJsonPath(string path)
		{
			return xpathMode == 2 || XPathSegments.IsComplexPath(path);
		}

		/// <summary>
		/// Each event kind goes to one IEventLog method: values to Info, structure ends to Warn,
		/// text between tokens to Error2 and opened names to Debug.
		/// </summary>
		public void EmitValue(string text)
		{
			if (eventLog != null)
			{
				eventLog.Info(text);
			}
		}

		public void EmitStructure(string text)
		{
			if (eventLog != null)
			{
				eventLog.Warn(text);
			}
		}

		public override void OnResult(int code, string message)
		{
			if (eventLog != null)
			{
				eventLog.OnResult(code, message);
			}
		}

		public void EmitLiteral(string text)
		{
			if (eventLog != null)
			{
				eventLog.Error2(text);
			}
		}

		public void EmitOpen(string text)
		{
			if (eventLog != null)
			{
				eventLog.Debug(text);
			}
		}

		/// <summary>
		/// Read only through ClassOf, which keeps indexes below 128.
		/// </summary>
		private static readonly int[] CharClasses = new int[]{8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8};
	}
}
