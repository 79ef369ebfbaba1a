/*
 * Parses JSON text incrementally with a character-driven state machine: AppendText buffers each
 * chunk and calls Scan until the buffered text is consumed, and a state left unfinished at the end
 * of a chunk resumes with the next one. Depending on buildDom, Scan either builds a tree of
 * PathNode3 nodes under a root named "json" or keeps a stack of key, bracket and placeholder
 * tokens, and in both modes it reports whitespace, values, keys and closings to an optional
 * IItemWriter. OpenContainer, CloseValue, FlushToken, PushToken and PopToken share the cursor
 * struct, where Size marks the current token start and Position the next character. After parsing,
 * the path methods move lastNode through the tree and the GetCurrent accessors read from it, while
 * Clear resets all scan state but keeps the option flags.
 */
using System;
using System.Text;

using System.Web;


using MelmeTro.help.odata;

using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Members such as GenerationNumber, HasPendingOutput, ReadBufferSize, IsClosed, IsConnected
	/// and IsEchoEnabled come from ExpectSession and hold this reader's parse flags, path mode and
	/// switches.
	/// </summary>
	internal sealed class JsonTextReader : ExpectSession
	{
		public const int ErrorCodeBase = 10000;

		public const int ErrorCodeUnexpectedEnd = 10231;

		/// <summary>
		/// The service could not parse the specified JSON data.
		/// </summary>
		public const int ErrorCodeInvalidXPath = 10232;

		/// <summary>
		/// The service failed to load the specified XPath.
		/// </summary>
		public const int ErrorCodeInvalidMarkup = 10233;

		/// <summary>
		/// The service attempted a DOM-related operation while BuildDOM was set to False.
		/// </summary>
		public const int ErrorCodeDomUnavailable = 10234;

		public const int ExpectedStateCount = 16;

		public const int TypeNone = 0;

		public const int TypeObject = 1;

		public const int TypeArray = 2;

		public const int TypeString = 3;

		public const int TypeNumber = 4;

		public const int TypeLiteral = 5;

		/// <summary>
		/// Bits of the value given to SetParseFlags; any nonzero value routes token text through
		/// DecodeValue.
		/// </summary>
		private const int FlagNone = 0;
		private const int FlagStripQuotes = 1;
		private const int FlagUnescape = 2;
		/// <summary>
		/// Scanner states, held in cursor.Length; Scan switches on them once per call.
		/// </summary>
		private const int StateInit = 0;
		private const int StateStart = 1;
		private const int StateObject = 2;
		private const int StateArray = 3;
		private const int StateObjectStart = 4;
		private const int StateValueStart = 5;
		private const int StateKey = 6;
		private const int StateString = 7;
		private const int StateNumber = 8;
		private const int StateLiteral = 9;
		private const int StateAfterKey = 10;
		private const int StateAfterValue = 11;
		private const int StateEnd = 13;
		/// <summary>
		/// Character class bits; CharClasses maps each ASCII code to one of them, and Scan treats
		/// every code from 128 up as CharOther.
		/// </summary>
		private const int CharWhitespace = 0x001;
		private const int CharNumber = 0x002;
		private const int CharDelimiter = 0x004;
		private const int CharOther = 0x008;
		/// <summary>
		/// Container kinds pushed on cursor.Context when an object or array opens and popped when
		/// it closes.
		/// </summary>
		protected internal const int ContainerNone = 0;
		protected internal const int ContainerValue = 1;
		protected internal const int ContainerObject = 2;
		protected internal const int ContainerArray = 3;
		/// <summary>
		/// FlushToken modes: emit a value, emit skipped whitespace, or push a key.
		/// </summary>
		private const int TokenValue = 0;
		private const int TokenSpace = 1;
		private const int TokenKey = 2;
		/// <summary>
		/// Tokens pushed on and matched against the token stack when emitStructure is set.
		/// </summary>
		private const string ObjectOpen = "{";
		private const string ObjectClose = "}";
		private const string ArrayOpen = "[";
		private const string ArrayClose = "]";
		private const string RootName = "json";

		/// <summary>
		/// Token mode only: stack of keys, brackets and array placeholders, created by the first
		/// OpenContainer and null until then.
		/// </summary>
		private StringStack2 tokenStack;
		/// <summary>
		/// DOM mode: the node being filled while scanning; after an object or array root has
		/// closed, it is the root node again.
		/// </summary>
		protected internal PathNode3 currentNode;
		/// <summary>
		/// Node chosen by the last successful path resolution; the GetCurrent accessors read it and
		/// relative paths start from it.
		/// </summary>
		protected internal PathNode3 lastNode;
		private string currentPath;
		private bool stripQuotes;
		private bool buildDom;
		private bool emitStructure;
		private bool cacheContent;
		private bool unwrapArrays;
		/// <summary>
		/// Null when the constructor's data argument is not an IItemWriter, in which case every
		/// Emit method does nothing.
		/// </summary>
		private IItemWriter writer;
		private ParserCursor cursor;

		/// <summary>
		/// Scan state kept in one struct field; its members are updated in place through
		/// this.cursor.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ParserCursor {
			/// <summary>
			/// Kinds of the containers still open; when it is empty again the root value has ended.
			/// </summary>
			internal IntStack2 Context;
			internal int Position;
			/// <summary>
			/// Current scanner state, one of the State constants.
			/// </summary>
			internal int Length;
			internal string Text;
			/// <summary>
			/// Escape characters still to skip inside a key or string: 1 after a backslash, then 4
			/// after a 'u'.
			/// </summary>
			internal int Offset;
			/// <summary>
			/// Start of the current token; CurrentToken reads from here up to the character just
			/// scanned.
			/// </summary>
			internal int Size;
			/// <summary>
			/// Last character handled by the previous Scan call; used at '}' and ']' to detect an
			/// empty container or a string element.
			/// </summary>
			internal char Delimiter;
			/// <summary>
			/// Set when the input starts with '(' so that one ')' is allowed after the root value.
			/// </summary>
			internal bool IsQuoted;
			/// <summary>
			/// When set, StateEnd accepts any characters after the root value.
			/// </summary>
			internal bool IsEscaped;
			/// <summary>
			/// When set, AppendText never trims buffered text and GetUnescapedText may slice raw
			/// text by node offsets.
			/// </summary>
			internal bool IsNull;
			/// <summary>
			/// Passed as the third argument to PathNode3.ResolvePath for slash paths.
			/// </summary>
			internal bool IsDone;
		}

		/// <summary>
		/// Starts with cacheContent and IsClosed set, so TryResolvePath records a node's own path;
		/// ResetState then sets the scan fields a second time.
		/// </summary>
		public JsonTextReader(object data, object callback) : base(callback)
		{
			this.cursor.Context = new IntStack2();

			this.tokenStack = null;

			this.currentNode = null;
			this.lastNode = null;

			this.cursor.Position = 0;
			this.cursor.Length = 0;

			this.cursor.Text = null;

			this.currentPath = "";

			this.cursor.Offset = 0;

			this.GenerationNumber = 0;

			this.stripQuotes = false;

			this.HasPendingOutput = false;

			this.ReadBufferSize = 0;

			this.buildDom = false;

			this.IsClosed = true;

			this.cursor.Delimiter = '\0';


			this.cursor.IsQuoted = false;

			this.IsConnected = false;

			this.cursor.IsEscaped = false;

			this.emitStructure = false;

			this.cursor.IsDone = false;

			this.cacheContent = true;

			this.unwrapArrays = false;

			this.IsEchoEnabled = false;

			this.cursor.IsNull = false;

			this.writer = null;

			if (data is IItemWriter)
			{
				this.writer = (IItemWriter)data;
			}
			
			ResetState();
		}

		/// <summary>
		/// Returns the scanner to StateInit with no text, no open containers and no tree or token
		/// stack; option flags, parse flags and currentPath stay as they are.
		/// </summary>
		private void ResetState()
		{
			this.cursor.Delimiter = '\0';

			this.cursor.Offset = 0;

			this.cursor.Position = 0;
			this.cursor.Length = 0;

			this.cursor.IsQuoted = false;

			this.IsConnected = false;


			this.cursor.Context.Reset();

			this.tokenStack = null;

			this.cursor.Size = 1;

			this.cursor.Text = null;

			this.currentNode = null;
			this.lastNode = null;

			this.SetCharset("utf-8");
		}

		/// <summary>
		/// ValidatePath(null) fails its input check and returns without resolving anything.
		/// </summary>
		public void Clear()
		{
			this.ResetState();

			this.currentPath = "";
			

			ValidatePath(null);
		}

		public void PopThread()
		{
			Clear();
		}

		/// <summary>
		/// When option.M accepts "CacheContent", option.a chooses between reading the flag,
		/// returned as "True" or "False" by bool-to-string concatenation, and setting it from
		/// option.U with an empty result; other options go to the base class.
		/// </summary>
		protected internal override string ApplyOption(ConnectionOptions7 option)
		{
			string result;

			if (option.M("CacheContent"))
			{
				if (option.a())
				{
					result = "" + ShouldBuildDom();
				}
				else 
				{
					SetCommentFlag(option.U());

					result = "";
				}
			}
			else 
			{
				result = base.ApplyOption(option);
			}

			return result;
		}

		public bool GetBuildDom()
		{
			return buildDom;
		}

		/// <summary>
		/// Chooses between building the PathNode3 tree and keeping the token stack; Scan and its
		/// helpers read it on every step, so set it before the first AppendText.
		/// </summary>
		public void SetUseCustomAwtEventQueue(bool value)
		{
			buildDom = value;
		}

		/// <summary>
		/// Sets cacheContent, which keeps all appended text and enables GetDisplayText.
		/// </summary>
		public void SetCommentFlag(bool value)
		{
			cacheContent = value;
		}

		/// <summary>
		/// True only when the parse flags equal 3, both FlagStripQuotes and FlagUnescape.
		/// </summary>
		public bool GetAbsoluteTimeout()
		{
			return this.GenerationNumber == TypeString;
		}

		/// <summary>
		/// Turns quote stripping and unescaping on together (3) or off together (0).
		/// </summary>
		public void SetArrayContext(bool value)
		{
			SetParseFlags(value ? TypeString : TypeNone);
		}

		public int GetParseFlags()
		{
			return this.GenerationNumber;
		}

		/// <summary>
		/// Derives the two switches DecodeValue reads: bit 2 enables unescaping through
		/// HasPendingOutput and bit 1 enables quote stripping. Example: 1 strips outer quotes but
		/// leaves escapes as written.
		/// </summary>
		public void SetParseFlags(int flags)
		{
			this.GenerationNumber = flags;
			HasPendingOutput = ((this.GenerationNumber & FlagUnescape) == FlagUnescape);
			this.stripQuotes = ((this.GenerationNumber & FlagStripQuotes) == FlagStripQuotes);
		}

		public int GetPathMode()
		{
			return this.ReadBufferSize;
		}

		/// <summary>
		/// A value of 2 makes IsAttributePath treat every path as attribute form.
		/// </summary>
		public void SetDepth(int value)
		{
			this.ReadBufferSize = value;
		}

		public bool AttachCurrentThread()
		{
			return this.cursor.IsEscaped;
		}

		public void SetQuoted(bool value)
		{
			this.cursor.IsEscaped = value;
		}

		public bool IsPending()
		{
			return emitStructure;
		}

		/// <summary>
		/// When set, brackets and braces are pushed and popped as "{", "[", "}" and "]" tokens and
		/// reported to the writer.
		/// </summary>
		public void SetPendingFlag(bool value)
		{
			emitStructure = value;
		}

		public bool GetUnwrapArrays()
		{
			return unwrapArrays;
		}

		/// <summary>
		/// In token mode, each pushed token then gets a top value of -1 for "[" and 0 otherwise,
		/// and IncrementTop runs for elements met inside an array.
		/// </summary>
		public void SetFinalFlag(bool value)
		{
			unwrapArrays = value;
		}

		public bool GetUseCustomAwtEventQueue()
		{
			return this.cursor.IsDone;
		}

		public void SetEscaped(bool value)
		{
			this.cursor.IsDone = value;
		}

		public bool GetAttempts()
		{
			return this.IsEchoEnabled;
		}

		/// <summary>
		/// Chooses when PopToken reports a token: when set, before popping and only if a pop is
		/// attempted in token mode; otherwise after the stack work in every case.
		/// </summary>
		public void SetClosedFlag(bool value)
		{
			this.IsEchoEnabled = value;
		}

		/// <summary>
		/// Returns the IsNull flag and changes nothing.
		/// </summary>
		public bool Reset()
		{
			return this.cursor.IsNull;
		}

		public void SetSkipFlag(bool value)
		{
			this.cursor.IsNull = value;
		}

		public bool ShouldBuildDom()
		{
			return cacheContent;
		}

		/// <summary>
		/// Returns the kind stored by CloseValue: 0 object, 1 array, 2 string, 3 number, 4 true or
		/// false, 5 null. DOM mode reads lastNode, falling back to currentNode; token mode reads
		/// the stack mark.
		/// </summary>
		public int GetCurrentKind()
		{
			int kind;

			if (buildDom)
			{
				if (lastNode != null)
				{
					kind = lastNode.GetCounter();
				}
				else if (currentNode != null)
				{
					kind = currentNode.GetCounter();
				}
				else 
				{
					throw new MimeCodecException(ErrorCodeInvalidMarkup, "Invalid XPath.");
				}
			}
			else 
			{
				kind = tokenStack.GetMark();
			}

			return kind;
		}

		public ObjectStack2 GetChildren()
		{
			return lastNode != null ? lastNode.GetDotNetVersionLabel() : new ObjectStack2();
		}

		public string GetCurrentName()
		{
			return lastNode != null ? lastNode.GetName() : "";
		}

		/// <summary>
		/// Name of the node that CloseValue attached lastNode to, as lastNode.GetFrameworkName
		/// returns it; empty without one.
		/// </summary>
		public string GetCurrentValue()
		{
			return (lastNode != null) && (lastNode.GetFrameworkName() != null) ? lastNode.GetFrameworkName().GetName() : "";
		}

		public int GetCurrentIndex()
		{
			return lastNode != null ? lastNode.ChildCount() : 0;
		}

		/// <summary>
		/// Checks whether a path resolves without moving lastNode; null, empty, a bare "@" or ".",
		/// and a missing tree all give false rather than an exception.
		/// </summary>
		public bool IsValidPath(string path)
		{
			bool result;
			bool isAttribute;
			bool valid;

			isAttribute = IsAttributePath(path);

			valid = (path != null) && (!path.Equals(""))
				&& (!path.Equals(isAttribute ? "@" : "."));
			if (!valid)
			{
				result = false;
			}
			else
			{
				valid = (currentNode != null);
				if (!valid)
				{
					result = false;
				}
				else
				{
					result = (ResolveNode(path, isAttribute) != null);
				}
			}

			return result;
		}

		public string GetRawText()
		{
			return this.currentPath;
		}

		/// <summary>
		/// Input failing the basic check returns quietly; a path that does not resolve throws
		/// ErrorCodeInvalidMarkup, and a missing tree throws ErrorCodeDomUnavailable from
		/// TryResolvePath.
		/// </summary>
		public void ValidatePath(string path)
		{
			bool isAttribute = IsAttributePath(path);

			bool valid = (path != null) && (!path.Equals(""))
				&& (!path.Equals(isAttribute ? "@" : "."));
			if (!valid)
			{
				return;
			}

			valid = TryResolvePath(path, isAttribute);
			
			if (!valid)
			{
				throw new MimeCodecException(ErrorCodeInvalidMarkup, "Invalid XPath.");
			}
		}

		/// <summary>
		/// Like TryResolvePath, but returns false rather than throwing when no tree exists.
		/// </summary>
		public bool TryValidatePath(string path)
		{
			bool isAttribute = IsAttributePath(path);

			bool valid = (path != null) && (!path.Equals(""))
				&& (!path.Equals(isAttribute ? "@" : "."));
			if (!valid)
			{
				return false;
			}
			
			valid = (currentNode != null);
			if (!valid)
			{
				return false;
			}

			return TryResolvePath(path, isAttribute);
		}

		/// <summary>
		/// Always uses slash form, whatever IsAttributePath would say.
		/// </summary>
		public bool IsPathMatch(string path)
		{
			return TryResolvePath(path, false);
		}

		/// <summary>
		/// On success lastNode becomes the resolved node and currentPath becomes the node's own
		/// path when IsClosed is set, else the path as given; on failure both stay unchanged.
		/// </summary>
		public bool TryResolvePath(string path, bool isAttribute)
		{
			bool valid;
			bool result;
			ProtocolBase node;

			valid = (path != null) && (!path.Equals(""))
				&& (!path.Equals(isAttribute ? "@" : "."));
			if (!valid)
			{
				result = false;
			}
			else 
			{
				valid = (currentNode != null);
				if (!valid)
				{
					throw new MimeCodecException(ErrorCodeDomUnavailable, "DOM tree unavailable (set BuildDOM to true and reparse).");
				}

				node = ResolveNode(path, isAttribute);
				if (!(node == null))
				{
					lastNode = (node as PathNode3);

					if (IsClosed)
					{
						currentPath = (node as PathNode3).GetPath(isAttribute);
					}
					else 
					{
						currentPath = path;
					}
				}

				result = !(node == null);
			}

			return result;
		}

		/// <summary>
		/// Returns a JSON container node or null.
		/// </summary>
		public PathNode3 FindNode(string path)
		{
			return ResolveNode(path, false);
		}

		/// <param name="isAttribute">True if the XPath refers to attribute data.</param>
		public PathNode3 ResolveNode(string path, bool isAttribute)
		{
			// Attribute paths start at currentNode when they begin with "$" or nothing is
			// selected, otherwise at lastNode; slash paths do the same with a leading "/", which
			// also tells ResolvePath it works from the root. A result that is not a PathNode3
			// comes back as null.
			ProtocolBase node;
			bool fromRoot;

			ProtocolBase result;

			if (isAttribute)
			{
				PathEnumerator parts = new PathEnumerator();
				parts.Load(path);

				fromRoot = path.StartsWith("$")
					|| (lastNode == null);
				if (!fromRoot)
				{
					node = lastNode;
				}
				else
				{
					node = currentNode;
				}

				if ((parts.HasNext()) && (node is PathNode3))
				{
					node = (node as PathNode3).Assign(parts);
				}
			}
			else
			{
				fromRoot = path.StartsWith("/")
					|| (lastNode == null);

				Tokenizer parts = new Tokenizer(path, "/");

				if (!fromRoot)
				{
					node = lastNode;
				}
				else
				{
					node = currentNode;
				}

				if ((parts.HasMoreTokens()) && (node is PathNode3))
				{
					node = (node as PathNode3).ResolvePath(parts, fromRoot, this.cursor.IsDone);
				}
			}

			result = node;
			return result as PathNode3;
		}

		/// <summary>
		/// Slices raw text from lastNode's Depth to its Tag2, which CloseValue sets to the scan
		/// position where the value closed; needs cacheContent so those offsets still match
		/// untrimmed text.
		/// </summary>
		public string GetDisplayText()
		{
			return ((lastNode != null) && cacheContent) ? SliceText(lastNode.Depth, lastNode.Tag2) : "";
		}

		public string SliceText(int start, int end)
		{
			return PemEncodingHelper.SubstringRange(this.cursor.Text, start, end);
		}

		/// <summary>
		/// Normally returns the text FlushToken appended to lastNode. With IsNull set, a node with
		/// no collected text whose position lies past its Depth is read from the raw text, from
		/// position, set in StateValueStart, to Tag2.
		/// </summary>
		public string GetUnescapedText()
		{
			string text;

			if (lastNode == null)
			{
				text = "";
			}
			else if (this.cursor.IsNull && (lastNode.Text.Length <= 0)
				&& (lastNode.position > lastNode.Depth))
			{
				text = PemEncodingHelper.SubstringRange(this.cursor.Text, lastNode.position, lastNode.Tag2);
			}
			else 
			{
				text = lastNode.Text.ToString();
			}

			return text;
		}

		public StringStack2 GetStack()
		{
			return tokenStack;
		}

		/// <summary>
		/// Appends the specified value to the input text and scans it.
		/// </summary>
		public void AppendText(string text)
		{
			if (this.cursor.Text == null)
			{
				this.cursor.Text = text;
			}
			else if (cacheContent || this.cursor.IsNull)
			{
				this.cursor.Text = this.cursor.Text + text;
			}
			else
			{
				StringBuilder buffer = new StringBuilder();
				// Without cached content or raw text, the text consumed before the current token start is
				// discarded; A becomes 1, and U is moved to the length of the kept tail so
				// scanning resumes there.
				buffer.Append(PemEncodingHelper.SubstringFrom(this.cursor.Text, this.cursor.Size - 1));
				// Example: 10 buffered characters with Size 7 keep Text[6..9], four characters;
				// Size becomes 1 and Position 4, where the new chunk begins.
				this.cursor.Size = 1;
				this.cursor.Position = buffer.Length;
				buffer.Append(text);
				this.cursor.Text = buffer.ToString();
			}

			// Scan either consumes characters or changes state before stepping back one, so
			// looping until Position reaches the new length processes exactly the appended chunk;
			// an unfinished token keeps its state for the next chunk.
			int end = this.cursor.Position + (text == null ? 0 : text.Length);

			while (this.cursor.Position < end)
				Scan();
		}

		/// <summary>
		/// Lexical analyzer
		/// </summary>
		private void Scan()
		{
			char ch = this.cursor.Text[this.cursor.Position];
			int charClass = CharOther;

			if (ch < 128)
			{
				charClass = CharClasses[ch];
			}

			this.cursor.Position++;

			int kind;
			string top;
			string token;

			switch (this.cursor.Length)
			{
				case StateInit:
					// A byte order mark before any content is skipped and the state stays
					// StateInit.
					if (ch == 0xFEFF)
					{
						break;
					}

					this.cursor.Length = StateStart;

					// Any first character other than '(' is handled again as StateStart without
					// re-reading; '(' is consumed, recorded in IsQuoted, and the token start moves
					// past it.
					if (ch != '(')
					{
						goto case StateStart;
					}

					this.cursor.IsQuoted = true;
					this.cursor.Size = this.cursor.Position;
					break;

				case StateStart:
					// Skip whitespace within this call; if the text runs out the state is kept and
					// the next chunk resumes here, as in the other states' loops.
					while (charClass == CharWhitespace)
					{
						if (this.cursor.Position >= this.cursor.Text.Length)
						{
							return;
						}

						ch = this.cursor.Text[this.cursor.Position++];
						charClass = (ch < 128) ? CharClasses[ch] : CharOther;
					}

					// Reports the skipped whitespace and moves the token start past the current
					// character.
					FlushToken(TokenSpace);

					switch (ch)
					{
						case '{':
							// Open container.
							OpenContainer(true, ContainerObject);
							break;

						case '[':
							// Open container.
							OpenContainer(true, ContainerArray);
							break;

						default:
							// IsConnected marks a primitive root, which StateString stops after;
							// the token start steps back so the current character belongs to the
							// token.
							this.IsConnected = true;
							this.cursor.Size = this.cursor.Position - 1;

							// This may signify the presence of a primitive as root value.
							if (ch == '"')
							{
								this.cursor.Length = StateString;
								break;
							}

							if (charClass == CharNumber)
							{
								// The number ends at the first non-number character, which is
								// consumed. When the text runs out, Position goes one past the end
								// so the token still includes the last digit, then it is clamped.
								// Example: "42" gives Size 0 and Position 3, token "42", then
								// Position and Size 2.
								while (charClass == CharNumber)
								{
									if (this.cursor.Position >= this.cursor.Text.Length)
									{
										this.cursor.Position++;
										break;
									}

									ch = this.cursor.Text[this.cursor.Position++];
									charClass = (ch < 128) ? CharClasses[ch] : CharOther;
								}

								FlushToken(TokenValue);
								if (this.cursor.Position > this.cursor.Text.Length)
								{
									this.cursor.Position = this.cursor.Text.Length;
									this.cursor.Size = this.cursor.Position;
								}
								// A root number counts as complete when the buffered text ends;
								// only StateEnd rules apply to what follows.
								this.cursor.Length = StateEnd;
								return;
							}

							// Other root primitives run to the next whitespace or the end of the
							// text and must be exactly true, false or null; case matters here,
							// unlike nested literals.
							while (charClass != CharWhitespace)
							{
								if (this.cursor.Position >= this.cursor.Text.Length)
								{
									this.cursor.Position++;
									break;
								}

								ch = this.cursor.Text[this.cursor.Position++];
								charClass = (ch < 128) ? CharClasses[ch] : CharOther;
							}

							token = CurrentToken();

							if (!(String.Equals(token, "true") || String.Equals(token, "false") || String.Equals(token, "null")))
							{
								throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
							}

							FlushToken(TokenValue);
							if (this.cursor.Position > this.cursor.Text.Length)
							{
								this.cursor.Position = this.cursor.Text.Length;
								this.cursor.Size = this.cursor.Position;
							}
							this.cursor.Length = StateEnd;
							break;
					}

					break;

				case StateObjectStart:
					while (charClass == CharWhitespace)
					{
						if (this.cursor.Position >= this.cursor.Text.Length)
						{
							return;
						}

						ch = this.cursor.Text[this.cursor.Position++];
						charClass = (ch < 128) ? CharClasses[ch] : CharOther;
					}

					this.cursor.Offset = 0;
					FlushToken(TokenSpace);

					switch (ch)
					{
						// '}' right after '{' or ',' switches to StateAfterValue and steps back so
						// the recursive Scan handles the same '}' there; Delimiter still holds the
						// previous character, which marks the container as empty.
						case '}':
							this.cursor.Length = StateAfterValue;
							this.cursor.Position--;
							Scan();
							break;

						case '"':
							// The opening quote is consumed and the token start already lies past
							// it, so the key text excludes both quotes.
							this.cursor.Length = StateKey;
							break;

						default:
							throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
					}

					break;

				case StateValueStart:
					while (charClass == CharWhitespace)
					{
						if (this.cursor.Position >= this.cursor.Text.Length)
						{
							return;
						}

						ch = this.cursor.Text[this.cursor.Position++];
						charClass = (ch < 128) ? CharClasses[ch] : CharOther;
					}

					this.cursor.Offset = 0;
					FlushToken(TokenSpace);

					// FlushToken moved the token start past the current character; stepping back
					// puts it on the value's first character, so string tokens keep their opening
					// quote.
					this.cursor.Size--;

					if (buildDom)
					{
						currentNode.position = this.cursor.Size;
					}

					// Per CharClasses, '-', '+', '.', 'e' and 'E' also start StateNumber; the
					// first character is already consumed.
					if (charClass == CharNumber)
					{
						this.cursor.Length = StateNumber;
						break;
					}

					switch (ch)
					{
						case '"':
							this.cursor.Length = StateString;
							break;

						case '{':
							// Open container.
							OpenContainer(true, ContainerObject);
							break;

						case '[':
							// Open container.
							OpenContainer(true, ContainerArray);
							break;

						// ']' right after '[' or ',' is rescanned in StateAfterValue, like '}' in
						// StateObjectStart.
						case ']':
							this.cursor.Length = StateAfterValue;
							this.cursor.Position--;
							Scan();
							break;

						default:
							// Anything else starts a literal, checked once a delimiter ends it.
							this.cursor.Length = StateLiteral;
							break;
					}

					break;

				case StateAfterKey:
					while (charClass == CharWhitespace)
					{
						if (this.cursor.Position >= this.cursor.Text.Length)
						{
							return;
						}

						ch = this.cursor.Text[this.cursor.Position++];
						charClass = (ch < 128) ? CharClasses[ch] : CharOther;
					}

					FlushToken(TokenSpace);

					// Check if whitespace has punctuated the name separator (colon, ':').
					if (ch == ':')
					{
						this.cursor.Length = StateValueStart;
					}
					else
					{
						throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
					}

					break;

				case StateAfterValue:
					while (charClass == CharWhitespace)
					{
						if (this.cursor.Position >= this.cursor.Text.Length)
						{
							return;
						}

						ch = this.cursor.Text[this.cursor.Position++];
						charClass = (ch < 128) ? CharClasses[ch] : CharOther;
					}

					FlushToken(TokenSpace);

					switch (ch)
					{

						// Comma
						case ',':

							// A comma starts the next member or element of the innermost open
							// container without pushing a new context; in DOM mode this creates
							// the sibling node.
							this.OpenContainer(false, this.cursor.Context.Peek());

							break;

						// Close container
						case '}':

							kind = this.cursor.Context.Pop();

							if (kind != ContainerObject)
							{
								throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
							}

							// Delimiter '{' or ',' means no member followed, so the placeholder
							// node from OpenContainer is dropped by moving to its parent without
							// attaching it.
							if (buildDom && (this.cursor.Delimiter == '{' || this.cursor.Delimiter == ','))
							{
								// Empty property value container
								currentNode = currentNode.GetFrameworkName();
							}

							if (emitStructure)
							{
								PopToken(ObjectClose);

								if (buildDom)
								{
									CloseValue(0);
								}
								else
								{
									// Token mode pops the key that named this object unless the
									// object is an array element; SetMark(0) records the object
									// kind for GetCurrentKind.
									top = tokenStack.Peek();

									if (!string.Equals(top, ArrayOpen))
									{
										tokenStack.SetMark(0);

										PopToken(top);
									}
								}
							}
							else
							{
								CloseValue(0);
							}

							// Once the root container closes, only StateEnd rules apply to the
							// rest.
							if (this.cursor.Context.Size() == 0)
							{
								this.cursor.Length = StateEnd;
							}

							break;

						// Close array
						case ']':

							kind = this.cursor.Context.Pop();

							if (kind != ContainerArray)
							{
								throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
							}

							// An empty array removes the "" placeholder pushed by OpenContainer
							// and, in DOM mode, drops the placeholder element node.
							if (this.cursor.Delimiter == '[')
							{
								// Empty array
								if (!emitStructure)
								{
									PopToken("");
								}

								if (buildDom)
								{
									currentNode = currentNode.GetFrameworkName();
								}
							}

							if (emitStructure)
							{
								PopToken(ArrayClose);

								if (buildDom)
								{
									CloseValue(1);
								}
								else
								{
									top = tokenStack.Peek();

									if (!string.Equals(top, ArrayOpen))
									{
										// A previous character of '"' means the last element was a
										// string, so IncrementTop runs for it here.
										if (unwrapArrays && (this.cursor.Delimiter == '"'))
										{
											tokenStack.IncrementTop();
										}

										tokenStack.SetMark(1);

										PopToken(top);
									}
								}
							}
							else
							{
								CloseValue(1);
							}

							if (this.cursor.Context.Size() == 0)
							{
								this.cursor.Length = StateEnd;
							}

							break;

						default:
							throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
					}

					break;

				case StateKey:
					while (true)
					{
						// An escaped quote does not end the key: a backslash sets Offset to 1 and
						// a following 'u' raises it to 4 for the hex digits. Offset survives
						// between chunks.
						if (this.cursor.Offset == 0)
						{
							if (ch == '\\')
							{
								this.cursor.Offset = 1;
							}
							else if (ch == '"')
							{
								// In DOM mode the key names the member node opened by
								// OpenContainer; FlushToken then pushes it in token mode and
								// reports it.
								if (currentNode != null)
								{
									currentNode.SetName(this.GenerationNumber == 0 ? CurrentToken() : DecodeValue(this.cursor.Text, this.cursor.Size, this.cursor.Position - 1));
								}

								FlushToken(TokenKey);
								this.cursor.Length = StateAfterKey;
								break;
							}
						}
						else
						{
							this.cursor.Offset--;

							// Escapes.
							if (ch == 'u')
							{
								this.cursor.Offset = 4;
							}
						}

						if (this.cursor.Position >= this.cursor.Text.Length)
						{
							return;
						}

						ch = this.cursor.Text[this.cursor.Position++];
					}

					break;

				case StateString:
					while (true)
					{
						if (this.cursor.Offset == 0)
						{
							if (ch == '\\')
							{
								this.cursor.Offset = 1;
							}
							else if (ch == '"')
							{
								// One more step so the token, which stops before Position - 1,
								// includes the closing quote. Example: a string at indexes 5 to 8
								// gives Size 5 and Position 10, so the token is all four
								// characters, quotes included.
								this.cursor.Position++;
								FlushToken(TokenValue);

								// Primitive string as root value.
								if (this.IsConnected)
								{
									// A root string undoes the extra step and ends parsing.
									this.cursor.Position--;
									this.cursor.Length = StateEnd;
									return;
								}

								// In token mode with emitStructure, an array element has no key:
								// the "" is reported, and the pop leaves the "[" on top.
								if (emitStructure && !buildDom && string.Equals(tokenStack.Peek(), ArrayOpen))
								{
									if (unwrapArrays)
									{
										tokenStack.IncrementTop();
									}

									PopToken("");
								}
								else 
								{
									CloseValue(2);
								}

								this.cursor.Length = StateAfterValue;
								// Undo the extra step so the next call reads the character after
								// the quote, where the next token starts.
								this.cursor.Position--;

								this.cursor.Size = this.cursor.Position;
								break;
							}
						}
						else
						{
							this.cursor.Offset--;

							// Escapes.
							if (ch == 'u') 
							{
								this.cursor.Offset = 4;
							}
						}

						if (this.cursor.Position >= this.cursor.Text.Length)
						{
							return;
						}

						ch = this.cursor.Text[this.cursor.Position++];
					}

					break;

				case StateNumber:

					// Whitespace, ',', ']' or '}' ends the number; Position steps back so
					// StateAfterValue handles that character.
					if ((charClass & (CharWhitespace | CharDelimiter)) > 0)
					{
						FlushToken(TokenValue);

						if (emitStructure && !buildDom && string.Equals(tokenStack.Peek(), ArrayOpen))
						{
							if (unwrapArrays)
							{
								tokenStack.IncrementTop();
							}

							PopToken("");
						}
						else 
						{
							CloseValue(3);
						}

						this.cursor.Length = StateAfterValue;
						this.cursor.Position--;

						this.cursor.Size = this.cursor.Position;
					}
					else if (charClass == CharNumber)
					{
						// Advance cursor
						do
						{
							if (this.cursor.Position >= this.cursor.Text.Length)
							{
								return;
							}

							ch = this.cursor.Text[this.cursor.Position++];
							charClass = (ch < 128) ? CharClasses[ch] : CharOther;
						}
						while (charClass == CharNumber);

						// Step back to the non-number character so the next call ends or rejects
						// the number in this state.
						this.cursor.Position--;
					}
					else 
					{
						throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
					}

					break;

				case StateLiteral:
					if ((charClass & (CharWhitespace | CharDelimiter)) > 0)
					{
						token = CurrentToken();

						kind = 0;

						// Nested literals match case-insensitively; kind 4 marks a boolean and 5
						// null for CloseValue.
						if (string.Equals(token, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(token, "false", StringComparison.OrdinalIgnoreCase))
						{
							kind = 4;
						}
						else if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase))
						{
							kind = 5;
						}
						else 
						{
							throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
						}

						FlushToken(TokenValue);

						if (emitStructure && !buildDom && string.Equals(tokenStack.Peek(), ArrayOpen))
						{
							if (unwrapArrays)
							{
								tokenStack.IncrementTop();
							}

							PopToken("");
						}
						else 
						{
							CloseValue(kind);
						}

						this.cursor.Length = StateAfterValue;
						this.cursor.Position--;

						this.cursor.Size = this.cursor.Position;
					}
					else if (this.cursor.Position - this.cursor.Size - 1 >= 5)
					{
						throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
					}

					break;

				case StateEnd:
					// Apply a closing ')' for a preceding JSONP padding function name
					if (this.cursor.IsQuoted && (ch == ')'))
					{
						this.cursor.IsQuoted = false;
					}
					// Or invalidate as JSON text
					else if (!(this.cursor.IsEscaped || (charClass == CharWhitespace)))
					{
						throw new MimeCodecException(ErrorCodeInvalidXPath, "Invalid JSON markup.");
					}

					break;
			}

			// Track current character
			this.cursor.Delimiter = ch;
		}

		/// <summary>
		/// Index of the first occurrence of value in text from start up to, not including, end, or
		/// -1.
		/// </summary>
		private int IndexOfChar(char value, string text, int start, int end)
		{
			int index = start;

			while (index < end)
			{
				if (value == text[index])
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Strips one pair of outer quotes when stripQuotes is set, then replaces JSON escapes only
		/// when HasPendingOutput is set; otherwise the range is returned unchanged.
		/// </summary>
		private string DecodeValue(string text, int start, int end)
		{
			int index;
			StringBuilder builder;
			char escaped;

			// Strip the outmost quotation marks
			if (stripQuotes)
			{
				// opening
				if (start < end
					&& text[start] == '"')
				{
					start++;
				}

				// closing
				if (start < end
					&& text[end - 1] == '"')
				{
					end--;
				}
			}

			// An empty range, or one holding only the quotes, gives an empty string.
			if (end - start < 1)
			{
				return "";
			}

			if (!HasPendingOutput)
			{
				return text.Substring(start, end - start);
			}

			// Search for the first escape instance.
			index = IndexOfChar('\\', text, start, end);
			if (index < 0)
				return text.Substring(start, end - start);

			// Copy everything preceding it and continue down the data without including it in output.
			builder = new StringBuilder();

			// Each pass copies the text before a backslash, decodes the escape after it and
			// continues from the character that follows.
			while (index >= 0)
			{
				if (start < index)
					builder.Append(text.Substring(start, index - start));

				index++;

				start = index + 1;

				// Trailing escape.
				if (index >= end)
				{
					builder.Append('\\');
					break;
				}

				// Unescape
				escaped = text[index];

				switch (escaped)
				{
					case '"':
					case '/':
					case '\\':
						builder.Append(escaped);
						break;

					case 'b':
						builder.Append('\b');
						break;

					case 'f':
						builder.Append('\f');
						break;

					case 'n':
						builder.Append('\n');
						break;

					case 'r':
						builder.Append('\r');
						break;

					case 't':
						builder.Append('\t');
						break;

					case 'u':
						// Hex escape in the expected range
						if (index + 4 < end)
						{
							byte[] hexBytes =
							{
								(byte)(Convert.ToInt16(text.Substring(index + 1, index + 3 - (index + 1)), 16) &
								0xFF),
								(byte)(Convert.ToInt16(text.Substring(index + 3, index + 5 - (index + 3)), 16) &
								0xFF)
							};

							builder.Append((char)((hexBytes[0] & 0xFF) << 8 | (hexBytes[1] & 0xFF)));

							start += 4;
						}
						else
						{
							goto default;
						}
						break;

					default:
						builder.Append('\\');
						builder.Append(escaped);
						break;
				}
				index = IndexOfChar('\\', text, start, end);
			}
			if (start < end)
				builder.Append(text.Substring(start, end - start));

			return builder.ToString();
		}

		/// <summary>
		/// Called with push set for '{' and '[', and with push false for ',' using the innermost
		/// container's kind. The first call creates the root: a "json" node in DOM mode or a token
		/// stack with "json" pushed. In DOM mode each member or element gets its own node here.
		/// </summary>
		private void OpenContainer(bool push, int kind)
		{
			if (push)
			{
				this.cursor.Context.Push(kind);
			}

			// Capture the node.
			if (buildDom)
			{
				// Create new child.
				if (currentNode == null)
				{
					currentNode = new PathNode3(currentNode, RootName, this.cursor.Position - 1);
					PushToken(RootName);
				}
			}
			else
			{
				// Create new child.
				if (tokenStack == null)
				{
					tokenStack = new StringStack2();
					PushToken(RootName);
				}
			}

			if (kind == ContainerObject)
			{
				// Capture the object.
				if (buildDom)
				{
					currentNode = new PathNode3(currentNode, this.cursor.Position);
				}

				if (emitStructure && push)
				{
					// A new object that is an array element increments the array's counter before
					// "{" is pushed.
					if (!buildDom && unwrapArrays && string.Equals(tokenStack.Peek(), ArrayOpen))
					{
						tokenStack.IncrementTop();
					}
					PushToken(ObjectOpen); // Adding an object
				}

				this.cursor.Length = StateObjectStart;
			}
			else 
			{
				// Capture the array.
				if (buildDom)
				{
					currentNode = new PathNode3(currentNode, "", this.cursor.Position);
				}

				if (emitStructure)
				{
					if (push)
					{
						if (!buildDom && unwrapArrays && string.Equals(tokenStack.Peek(), ArrayOpen))
						{
							tokenStack.IncrementTop();
						}
						PushToken(ArrayOpen); // Adding an array
					}
				}
				else
				{
					// Without emitStructure each array element gets a "" placeholder, popped when
					// the element closes.
					PushToken("");
				}

				this.cursor.Length = StateValueStart;
			}
			// The next token starts after the bracket or comma.
			this.cursor.Size = this.cursor.Position;
		}

		/// <summary>
		/// In DOM mode records the end offset and kind, reports the node name, attaches the node to
		/// its parent and climbs to it; the root has no parent and stays current. In token mode
		/// stores the kind as the stack mark and pops the top key or placeholder.
		/// </summary>
		private void CloseValue(int kind)
		{
			if (buildDom)
			{
				currentNode.Tag2 = this.cursor.Position;

				currentNode.SetCounter(kind);

				EmitDelimiter(currentNode.GetName());

				if (!(currentNode.GetFrameworkName() == null))
				{
					currentNode.GetFrameworkName().Append(currentNode);
					currentNode = currentNode.GetFrameworkName();
				}
			}
			else 
			{
				tokenStack.SetMark(kind);

				PopToken(tokenStack.Peek());
			}
		}

		/// <summary>
		/// Text from the token start up to, not including, the character just scanned at Position -
		/// 1.
		/// </summary>
		private string CurrentToken()
		{
			return PemEncodingHelper.SubstringRange(this.cursor.Text, this.cursor.Size, this.cursor.Position - 1);
		}

		private void FlushToken(int mode)
		{
			string value;

			switch (mode)
			{
				case TokenValue:
					// Emits only when a character lies before the current one; in DOM mode the
					// value is also appended to the node's text. Example: "12," with Size on '1'
					// and Position past ',' gives 3 > 1 and token "12".
					if ((this.cursor.Position - this.cursor.Size > 0x0001))
					{
						value = this.GenerationNumber == 0 ? CurrentToken() : DecodeValue(this.cursor.Text, this.cursor.Size, this.cursor.Position - 1);
						EmitStringValue(value);

						if (!(currentNode == null))
						{
							currentNode.Text.Append(value);
						}
					}
					break;

				case TokenSpace:
					if ((this.cursor.Position - this.cursor.Size > 0x0001))
					{
						EmitNumber(CurrentToken());
					}
					break;

				case TokenKey:
					PushToken(CurrentToken());
					break;
			}

			// Every mode moves the token start past the current character.
			this.cursor.Size = this.cursor.Position;
		}

		private void PushToken(string token)
		{	
			// The token stack exists only in token mode, but every token is reported to the
			// writer.
			if (!buildDom)
			{
				tokenStack.Push(token);

				if (unwrapArrays)
				{
					tokenStack.SetTopValue(string.Equals(token, ArrayOpen) ? -1 : 0);
				}
			}

			EmitLiteral(token);
		}

		private void PopToken(string token)
		{
			string top;

			// With emitStructure the top is removed only when it equals the token, when "]" meets
			// "[", or when "}" meets anything but "["; without it the top is always popped.
			if ((!buildDom)
				&& (tokenStack.Depth() > 0))
			{
				if (emitStructure)
				{
					if (IsEchoEnabled)
					{
						EmitDelimiter(token);
					}

					top = tokenStack.Peek();

					if ((string.Equals(top, token))
						|| ((string.Equals(token, ArrayClose)) && (string.Equals(top, ArrayOpen)))
						|| ((string.Equals(token, ObjectClose)) && (!string.Equals(top, ArrayOpen))))
					{
						tokenStack.Pop();
					}
					
				}
				else
				{
					if (IsEchoEnabled)
					{
						EmitDelimiter(token);
					}

					tokenStack.Pop();
				}
			}

			if (!IsEchoEnabled)
			{
				EmitDelimiter(token);
			}
		}

		/// <summary>
		/// Mode 2 forces attribute form; otherwise PathEnumerator.IsSimplePath decides.
		/// </summary>
		private bool IsAttributePath(string path)
		{
			if (ReadBufferSize == 2)
			{
				return true;
			}
			return PathEnumerator.IsSimplePath(path);
		}

		/// <summary>
		/// Each Emit method forwards to the writer's matching method only when a writer is present.
		/// </summary>
		public void EmitStringValue(string value)
		{
			if (writer != null)
			{
				writer.WriteStart(value);
			}
		}

		public void EmitDelimiter(string value)
		{
			if (writer != null)
			{
				writer.WriteEnd(value);
			}
		}

		public override void EmitTokenRaw(int kind, string text)
		{
			if (writer != null)
			{
				writer.WriteIndexed(kind, text);
			}
		}

		public void EmitNumber(string value)
		{
			if (writer != null)
			{
				writer.WriteText(value);
			}
		}

		public void EmitLiteral(string value)
		{
			if (writer != null)
			{
				writer.WriteComment(value);
			}
		}

		/// <summary>
		/// FSM character classes
		/// </summary>
		private static readonly int[] CharClasses = new int[]{

			/* 0x00 - 0x0F: TAB, LF, FF and CR are whitespace */
			8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8,

			/* 0x10 - 0x1F */
			8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8,

			/* 0x20 - 0x2F: SPACE is whitespace, + - . are numeric, comma is a delimiter */
			1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8,

			/* 0x30 - 0x3F: 0 - 9 are numeric */
			2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8,

			/* 0x40 - 0x4F: E is numeric */
			8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8,

			/* 0x50 - 0x5F: ] is a delimiter */
			8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8,

			/* 0x60 - 0x6F: e is numeric */
			8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8,

			/* 0x70 - 0x7F: } is a delimiter */
			8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8
		};
	}
}
