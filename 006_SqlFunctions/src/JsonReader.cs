/*
 * Scans JSON text incrementally with a character-level state machine and reports what it finds to
 * a JsonHandler. AppendInput adds a chunk to parserSource and calls ScanChar until the chunk is
 * used up. A state stopped by the end of input resumes with the next chunk. Brackets push and pop
 * container kinds on an IntStack, and tokens are reported as spans between beginMarkup and the
 * cursor. In streaming mode a JsonNode2 tree is built for Select to query; otherwise keys and
 * bracket markers are kept on a StringStack and reported as they are popped.
 */
namespace SqlFunctions {
    using System;


	#region Helper classes

	/// <summary>
	/// A growable stack of ints. Push stores the value first and then doubles the array once it is
	/// full, so one free slot always remains. Pop and Peek on an empty stack index -1 and throw
	/// IndexOutOfRangeException.
	/// </summary>
	internal sealed class IntStack
	{
		private int[] pairsStack = new int[16];
		private int stackSize = 16;
		private int stackTop = 0;

		// Empty the stack bag
		public void Reset()
		{
			// Only the top index is reset; old values stay in the array until later pushes
			// overwrite them.
			this.stackTop = 0;
		}
		
		// Push a value onto the stack
		public void Push(int value)
		{
			this.pairsStack[this.stackTop++] = value;
			
			// Example: the 16th push fills slot 15, stackTop becomes 16 and the array grows to 32
			// before the next call.
			if(this.stackTop == this.stackSize)
			{
				this.stackSize *= 2;
				int[] tmpStack = new int[this.stackSize];
				SystemHelper.CopyArray(this.pairsStack, 0, tmpStack, 0, this.stackTop);
				this.pairsStack = tmpStack;
			}
		}

		// Pop a value from the stack
		public int Pop()
		{
			int value = this.pairsStack[--this.stackTop];
			return value;
		}

		// Read current stack top
		public int Peek()
		{
			int value = this.pairsStack[this.stackTop-1];
			return value;
		}

		public int Count()
		{
			int size = this.stackTop;
			return size;
		}
	}

	/// <summary>
	/// A stack of marker strings with a parallel int flag for each entry. Unlike IntStack it grows
	/// before storing, and both arrays are doubled together so their indexes stay aligned.
	/// </summary>
	internal sealed class StringStack
	{
		private string[] tokenStack = new string[16];
		private int[] tokenFlag = new int[16];
		private int stackSize = 16;
		private int stackTop = 0;

		// Push a value onto the stack
		public void Push(string value)
		{
			if(this.stackTop == this.stackSize)
			{
				this.stackSize *= 2;
				string[] tmpTokenStack = new string[this.stackSize];
				SystemHelper.CopyArray(this.tokenStack, 0, tmpTokenStack, 0, this.stackTop);
				this.tokenStack = tmpTokenStack;

				int[] tmpTokenFlag = new int[this.stackSize];
				SystemHelper.CopyArray(this.tokenFlag, 0, tmpTokenFlag, 0, this.stackTop);
				this.tokenFlag = tmpTokenFlag;
			}
			this.tokenStack[this.stackTop] = value;
			// A new entry's flag starts at 0; InitObject may overwrite it immediately afterwards.
			this.tokenFlag[this.stackTop] = 0;
			this.stackTop++;
		}

		// Pop a value from the stack
		public void Pop()
		{
            // Nothing is returned, so callers read the entry with Peek before popping it.
            this.stackTop--;
		}

		public void SetKind(int i)
		{
			this.kind = i;
		}

		// Read current stack top
		public string Peek()
		{
			string value = this.tokenStack[this.stackTop-1];
			return value;
		}

		public void SetTopFlag(int i)
		{
			// This and IncrementTopFlag change the entry currently on top, so the stack must not
			// be empty.
			this.tokenFlag[this.stackTop-1]=i;
		}

		public void IncrementTopFlag()
		{
			this.tokenFlag[this.stackTop-1]++;
		}

		public int Count()
		{
			int size = this.stackTop;
			return size;
		}

        int kind = 0;
	}

	#endregion Helper classes

    ///<summary>jsonDOM</summary>
    internal sealed class JsonReader : JsonReaderBase {

        /// <summary>
        /// Start of the pending span in parserSource. CopyContent moves it to the cursor after each
        /// token, and ReadContent reads from here.
        /// </summary>
        private int beginMarkup;

        /// <summary>
        /// Holds 2 for each open object and 3 for each open array. A closing bracket must pop the
        /// matching kind, and an empty stack after a close means the top-level value is complete.
        /// </summary>
        private IntStack markupStack = new IntStack();

        /// <summary>
        /// Created by the first container when not streaming. It holds "json", keys, and "", "{" or
        /// "[" markers, and their pops drive OnName.
        /// </summary>
        private StringStack tokenStack = null;

        /// <summary>
        /// In streaming mode this is the node being filled. CloseObject moves it to the parent of
        /// the node it closes and leaves a parentless node in place, which is why Select falls back
        /// to it.
        /// </summary>
        protected internal JsonNode2 CurrentNode = null;

        protected internal JsonNode2 RootNode = null;

        /// <summary>
        /// Index of the next character ScanChar will read.
        /// </summary>
        private int tempPosition = 0;

        /// <summary>
        /// States: 0 start, 1 expecting the top-level value, 4 expecting a key or '}', 5 expecting
        /// a value, 6 inside a key, 7 inside a quoted value, 8 inside a class-2 run, 9 inside a
        /// bare word, 10 expecting ':', 11 after a value, 13 after the top-level value.
        /// </summary>
        private int parserState = 0;

        private string parserSource = null;

        private int jsonEscapeCombining = 0;

        private int contentHasUnicodeEscapes = 0;

        private bool trimContent = false;

        private bool contentHasEscapes = false;

        private bool streaming = false;

        /// <summary>
        /// The character that ended the previous ScanChar call; the closing branches use it to spot
        /// an empty container or a trailing comma.
        /// </summary>
        private char lastChar = '\0';

        /// <summary>
        /// Set by a leading '(' and cleared by the matching ')' in state 13.
        /// </summary>
        private bool insideParentheses = false;

        /// <summary>
        /// Set when the top-level value is a scalar rather than a container.
        /// </summary>
        private bool topLevelValue = false;

        private bool allowComments = false;

		private bool bareOpenMarkers = false;

        private bool oneBased = false;

		/// <summary>
		/// When true each chunk is added to the existing source; when false AppendInput rebuilds
		/// the source.
		/// </summary>
		private bool buffering = true;

		private bool asArrayIfMultipleOpenMarkers = false;

        /// <summary>
        /// Decides whether EndMarkup reports OnName before or after it pops the marker.
        /// </summary>
        private bool reportBeforePop = false;

        /// <summary>
        /// Stays null unless the constructor receives a JsonHandler, and while it is null every On*
        /// callback does nothing.
        /// </summary>
        private JsonHandler handler = null;

        public JsonReader(object handler, object options) : base(options) {
            if (handler is JsonHandler) {
                this.handler = (JsonHandler)handler;
            }
            this.InitData();
        }

        /// <summary>
        /// Returns the scanner to its starting state: state 0, cursor 0, beginMarkup 1, an empty
        /// IntStack, and no token stack, source or nodes. The mode flags keep their values.
        /// </summary>
        private void InitData() {
            this.lastChar = '\0';
            this.jsonEscapeCombining = 0;
            this.tempPosition = 0;
            this.parserState = 0;
            this.insideParentheses = false;
            this.topLevelValue = false;
            this.markupStack.Reset();
            this.tokenStack = null;
            this.beginMarkup = 1;
            this.parserSource = null;
            this.CurrentNode = null;
            this.RootNode = null;
            this.V("utf-8");
        }

        protected internal override string ReadCacheContent(ConfigRequest spec) {
            string tmp;
            // When spec.J accepts "CacheContent", spec.V() chooses between returning the buffering
            // flag as text and setting it from spec.q(), which returns an empty string; other
            // requests go to the base class.
            if (spec.J("CacheContent")) {
				if( spec.V() ) {
					return this.IsBuffering().ToString();
				}
				this.SetBuffering(spec.q());
				tmp = "";
			} else {
				tmp = base.ReadCacheContent(spec);
			}
            return tmp;
        }
		
		public void SetStreaming(bool value) {
			this.streaming = value;
		}

        public void SetBuffering(bool value) {
			this.buffering = value;
		}

        public void SetOneBased(bool value) {
			this.oneBased = value;
		}

        public bool IsBuffering() {
            return this.buffering;
        }

        public JsonNode2 SelectNode(string path) {
            JsonNode2 obj = this.Select(path, false);
            return obj;
        }

		public JsonNode2 Select(string path, bool jsonPath) {
            // Selection starts at RootNode and falls back to CurrentNode when RootNode is null or
            // the path is anchored: a leading "$" for JSONPath, a leading "/" otherwise.
            JsonNode2 v2 = this.RootNode;

			if( jsonPath ) {
                PathEnumerator enumerator = new PathEnumerator();
                enumerator.SetPath(path);
				if( path.StartsWith("$") || this.RootNode == null ) {
					v2 = this.CurrentNode;
				}
				if( enumerator.HasNext() && v2 != null ) {
					v2 = v2.SelectPath(enumerator);
				}
			} else {
                // fromRoot makes the first step test the starting node's own name instead of its
                // children.
                bool fromRoot = path.StartsWith("/") || this.RootNode == null;
                StringTokenizer tokenizer = new StringTokenizer(path, "/");
				if( fromRoot ) {
					v2 = this.CurrentNode;
				}
                if (tokenizer.HasMoreTokens() && v2 != null) {
                    v2 = v2.SelectSteps(tokenizer, fromRoot, this.oneBased);
                }
			}
			
            return v2;
        }
		
		public void AppendInput(string value) {
			// The first chunk becomes the source unchanged.
			if (this.parserSource == null) {
				this.parserSource = value;
			} else if( this.buffering ) {
				this.parserSource += value;
			} else {
				// Without buffering, a new source is built from ByteConverter.V applied to the old
				// one with beginMarkup - 1, followed by the new chunk. beginMarkup is reset to 1,
				// and the cursor is set to the builder's W() value before the chunk is added.
				TextBuilder sb1 = new TextBuilder();
                
				sb1.TO(ByteConverter.V(this.parserSource, this.beginMarkup-1));
				this.beginMarkup = 1;
				this.tempPosition = sb1.W();
				sb1.TO(value);
				this.parserSource = sb1.ToString();
			}

			// endPos1 marks where scanning of this chunk stops. Each ScanChar call either advances
			// the cursor or switches to state 11, where the same character is read again. Loops
			// that hit the end of the source return with the cursor at the end, which ends this
			// loop.
			int endPos1 = this.tempPosition + value.Length;
			while (endPos1 > this.tempPosition) {
				this.ScanChar();
			}
		}

		/// <summary>
		/// Reads one character, classifies it through CharJMap (class 8 for anything at or above
		/// U+0080), and advances the cursor before dispatching on parserState. Several states
		/// consume further characters in inner loops and return early when the source runs out,
		/// leaving parserState unchanged so the next chunk continues the same token.
		/// </summary>
		private void ScanChar() {
			char c = this.parserSource[this.tempPosition];
			int jsonRow = 8;
            if (c < '\u0080') {
                jsonRow = CharJMap[c];
            }
            this.tempPosition++;
			switch (this.parserState) {
                case 0:
				case 1:
                    if (this.parserState == 0) {
                        // to handle UTF8's BOM - FEFF.
                        if (c == '\ufeff') {
                            break;
                        }

                        this.parserState = 1;
                        // A '(' is accepted only as the first character, and state 13 later
                        // requires the matching ')'.
                        if (c == '(') {
                            this.insideParentheses = true;
                            this.beginMarkup = this.tempPosition;
                            break;
                        }
                    }

					// Class-1 characters before the value are skipped; if the chunk ends here the
					// state stays 1.
					while (jsonRow == 1) {
                        if (this.tempPosition >= this.parserSource.Length) {
                            return;
                        }
                        c = this.parserSource[this.tempPosition++];
						jsonRow = c < '\u0080' ? CharJMap[c] : 8;
					}
                    this.CopyContent(1);

					switch (c) {
                        case '{':
                            this.OpenObject(true, 2);
                            break;
						case '[':
                            this.OpenObject(true, 3);
                            break;
                    default:
						this.topLevelValue = true;
                        // beginMarkup is set on the first character of the scalar, which has
                        // already been consumed.
                        this.beginMarkup = this.tempPosition - 1;

                        if (c == '\"') {
                            this.parserState = 7;
                        } else if (jsonRow == 2) {
                            while (jsonRow == 2) {
                                if (this.tempPosition >= this.parserSource.Length) {
                                    // Stepping one past the end puts the last character inside the
                                    // span, whose end bound is tempPosition - 1; the cursor is
                                    // clamped back afterwards. Example: a two-character run at
                                    // offsets 0 and 1 of a two-character source ends with
                                    // tempPosition 3, so the bound is 2.
                                    this.tempPosition++;
                                    break;
                                }
                                c = this.parserSource[this.tempPosition++];
                                jsonRow = c < '\u0080' ? CharJMap[c] : 8;
                            }

                            this.CopyContent(0);
                            if (this.tempPosition > this.parserSource.Length) {
                                this.tempPosition = this.parserSource.Length;
                                this.beginMarkup = this.tempPosition;
                            }
                            this.parserState = 13;
                            return;
                        }
                        else {
                            // Reads up to the next class-1 character or the end of the source,
                            // stepping past the end in the same way.
                            while (jsonRow != 1) {
                                if (this.tempPosition >= this.parserSource.Length) {
                                    this.tempPosition++;
                                    break;
                                }
                                c = this.parserSource[this.tempPosition++];
                                jsonRow = c < '\u0080' ? CharJMap[c] : 8;
                            }

                            /** it better be 'true', 'false', or 'null' */
                            string temp = this.ReadContent();
                            if( temp.Equals("true") || temp.Equals("false") || temp.Equals("null") ){
                                this.CopyContent(0);
                                if (this.tempPosition > this.parserSource.Length) {
                                    this.tempPosition = this.parserSource.Length;
                                    this.beginMarkup = this.tempPosition;
                                }
                                this.parserState = 13;
                            } else {
                                throw new ErrorFormatter(10232, "Invalid JSON markup.");
                            }
                        }
                        break;
					}
                    break;

                case 4:
                    /** '}' is allowed here */
                    while (jsonRow == 1) {
                        if (this.tempPosition >= this.parserSource.Length) {
                            return;
                        }
                        c = this.parserSource[this.tempPosition++];
                        jsonRow = c < '\u0080' ? CharJMap[c] : 8;
                    }

                    // Escape counting restarts for the key that may follow.
                    this.jsonEscapeCombining = 0;
                    this.CopyContent(1);

                    switch (c) {
                        case '}':
                            // An empty object: the '}' is pushed back and read again in state 11.
                            // At that point lastChar still holds '{' or ',', which the close
                            // branch checks.
                            this.parserState = 11;
                            this.tempPosition--;
                            this.ScanChar();
                            break;
                        case '\"':
                            this.parserState = 6;
                            break;
                        default:
                            throw new ErrorFormatter(10232, "Invalid JSON markup.");
                    }
                    break;

                case 5:
                    /** ']' is allowed here */
                    while (jsonRow == 1) {
                        if (this.tempPosition >= this.parserSource.Length) {
                            return;
                        }
                        c = this.parserSource[this.tempPosition++];
                        jsonRow = c < '\u0080' ? CharJMap[c] : 8;
                    }

					this.jsonEscapeCombining = 0;
                    this.CopyContent(1);

                    // CopyContent has just moved beginMarkup past c; stepping back one starts the
                    // value span at c, so quoted values include their opening quote.
                    this.beginMarkup--;

                    // In streaming mode EndOffset records where the node's value starts.
                    if (this.streaming) {
						this.CurrentNode.EndOffset = this.beginMarkup;
                    }
                    // A class-2 character starts a run for state 8. Anything not listed below,
                    // including a backslash, starts a bare word for state 9.
                    if (jsonRow == 2) {
                        this.parserState = 8;
                    } else {
                        switch (c) {
                            case '\"':
                                this.parserState = 7;
                                break;
                            case '{':
                                this.OpenObject(true, 2);
                                break;
                            case '[':
                                this.OpenObject(true, 3);
                                break;
                            case ']':
                                this.parserState = 11;
                                this.tempPosition--;
                                this.ScanChar();
                                break;
                            case '\\':
                            default:
                                this.parserState = 9;
                                break;
                        }
                    }
                    break;

                case 10:
                    /** ':' */
                    while (jsonRow == 1) {
                        if (this.tempPosition >= this.parserSource.Length) {
                            return;
                        }
						c = this.parserSource[this.tempPosition++];
						jsonRow = c < '\u0080' ? CharJMap[c] : 8;
					}
					
                    this.CopyContent(1);

                    // After a key only ':' is accepted, and it leads to state 5 for the value.
                    if (c == ':') {
                        this.parserState = 5;
                    } else {
                        throw new ErrorFormatter(10232, "Invalid JSON markup.");
                    }
                    break;

                case 11:
                    while (jsonRow == 1) {
                        if (this.tempPosition >= this.parserSource.Length) {
                            return;
                        }
						c = this.parserSource[this.tempPosition++];
						jsonRow = c < '\u0080' ? CharJMap[c] : 8;
					}
					
                    this.CopyContent(1);

                    switch (c) {
                        case ',':
                            // A comma reopens the container kind on top without pushing: objects
                            // return to state 4 for a key and arrays to state 5 for an element. In
                            // streaming mode a fresh sibling node is started.
                            this.OpenObject(false, markupStack.Peek());
                            break;
                        case '}':
                            int tag1 = markupStack.Pop();

                            // A popped kind other than object throws.
                            if (tag1 != 2) {
                                throw new ErrorFormatter(10232, "Invalid JSON markup.");
                            }
                            // After '{' or ',' no member was completed, so the node opened for it
                            // is abandoned by moving to its parent.
                            if (this.streaming && (this.lastChar == '{' || this.lastChar == ',')) {
                                this.CurrentNode = this.CurrentNode.GetParent();
                            }
                            // With bare markers "}" is reported and its marker popped. Outside
                            // streaming, the key still on top (anything but "[") is then closed as
                            // well.
                            if (this.bareOpenMarkers) {
                                this.EndMarkup("}");
                                if (this.streaming) {
                                    this.CloseObject(0);
                                }
                                else {
                                    string markup1 = tokenStack.Peek();
                                    if( !markup1.Equals("[") ) {
                                        tokenStack.SetKind(0);
                                        this.EndMarkup(markup1);
                                    }
                                }
                            }
                            else {
                                this.CloseObject(0);
                            }

                            // Closing the outermost container leads to state 13, which accepts
                            // only class-1 characters or ')'.
                            if (markupStack.Count() == 0) {
                                this.parserState = 13;
                            }
                            break;

                        case ']':
                            int tag = markupStack.Pop();
                            if (tag != 3) {
                                throw new ErrorFormatter(10232, "Invalid JSON markup.");
                            }
                            // An empty array: outside bare mode the "" marker pushed by OpenObject
                            // is popped, and in streaming mode the placeholder node is abandoned
                            // as for objects.
                            if (this.lastChar == '[') {
                                if (!this.bareOpenMarkers) {
                                    this.EndMarkup("");
                                }
                                if (this.streaming) {
                                    this.CurrentNode = this.CurrentNode.GetParent();
                                }
                            }
                            if (this.bareOpenMarkers) {
                                this.EndMarkup("]");
                                if (this.streaming) {
                                    this.CloseObject(1);
                                }
                                else {
                                    string markup = tokenStack.Peek();
                                    if( !markup.Equals("[") ){
                                        if( this.asArrayIfMultipleOpenMarkers && this.lastChar == '\"' ) {
                                            tokenStack.IncrementTopFlag();
                                        }
                                        tokenStack.SetKind(1);
                                        this.EndMarkup(markup);
                                    }
                                }
                            }
                            else {
                                this.CloseObject(1);
                            }

                            if (markupStack.Count() == 0) {
                                this.parserState = 13;
                            }
                            break;
                        default:
                            throw new ErrorFormatter(10232, "Invalid JSON markup.");
                    }
                    break;

                case 6:
                    while (true) {
                        if (this.jsonEscapeCombining == 0) {
                            if (c == '\\') {
                                this.jsonEscapeCombining = 1;
                            }
                            else if (c == '\"') {
                                if (this.CurrentNode != null) {
                                    // beginMarkup sits just after the opening quote and
                                    // tempPosition - 1 is the closing quote, so neither quote is
                                    // inside the span.
                                    this.CurrentNode.SetName(this.contentHasUnicodeEscapes == 0 ? this.ReadContent() : this.DecodeContent(this.parserSource, this.beginMarkup, this.tempPosition - 1));
                                }
                                // CopyContent(2) pushes the key text as a marker and reports it
                                // through OnStartContainer.
                                this.CopyContent(2);
                                this.parserState = 10;
                                break;
                            }
                        }
                        else {
                            this.jsonEscapeCombining--;
                            if (c == 'u') {
                                this.jsonEscapeCombining = 4;
                            }
                        }
                        // If the input ends inside a string, the call returns and the state and
                        // counter carry over to the next chunk.
                        if (this.tempPosition >= this.parserSource.Length) {
                            return;
                        }
                        c = this.parserSource[this.tempPosition++];
                    }
                    break;

                case 7:
                    while (true) {
                        if (this.jsonEscapeCombining == 0) {
                            if (c == '\\') {
                                this.jsonEscapeCombining = 1;
                            }
                            else if (c == '\"') {
                                // The cursor is bumped so the span handed to CopyContent(0) runs
                                // through the closing quote. For a top-level string the bump is
                                // undone and state 13 follows.
                                this.tempPosition++;
                                this.CopyContent(0);
                                if (this.topLevelValue) {
                                    this.tempPosition--;
                                    this.parserState = 13;
                                    return;
                                }

                                // Inside a bare "[" marker the element is reported with an empty
                                // name instead of being closed as a node or key.
                                if (this.bareOpenMarkers && !this.streaming && tokenStack.Peek().Equals("[")) {
                                    if( this.asArrayIfMultipleOpenMarkers ) {
                                        tokenStack.IncrementTopFlag();
                                    }
                                    this.EndMarkup("");
                                } else {
                                    this.CloseObject(2);
                                }

                                this.parserState = 11;
                                // The cursor is left just after the closing quote, and state 11
                                // reads the next character.
                                this.tempPosition--;
                                this.beginMarkup = this.tempPosition;
                                break;
                            }
                        }
                        else {
                            this.jsonEscapeCombining--;
                            if (c == 'u') {
                                /** is this the beginning of a hex value */
                                this.jsonEscapeCombining = 4;
                            }
                        }
                        if (this.tempPosition >= this.parserSource.Length) {
                            return;
                        }
                        c = this.parserSource[this.tempPosition++];
                    }
                    break;

                case 8:
                    // Class 1 or 4 (the only table values with bit 0 or bit 2 set) ends the run,
                    // and the terminator is pushed back for state 11; any class other than 2
                    // throws.
                    if ((jsonRow & 5) > 0) {
                        this.CopyContent(0);

                        if (this.bareOpenMarkers && !this.streaming && tokenStack.Peek().Equals("[")) {
                            if( this.asArrayIfMultipleOpenMarkers ) {
                                tokenStack.IncrementTopFlag();
                            }
                            this.EndMarkup("");
                        } else {
                            this.CloseObject(3);
                        }

                        this.parserState = 11;
                        this.tempPosition--;
                        this.beginMarkup = this.tempPosition;
                    } else {
                        if (jsonRow != 2) {
                            throw new ErrorFormatter(10232, "Invalid JSON markup.");
                        }
                        do {
                            if (this.tempPosition >= this.parserSource.Length) {
                                return;
                            }
							c = this.parserSource[this.tempPosition++];
							jsonRow = c < '\u0080' ? CharJMap[c] : 8;
                        } while (jsonRow == 2);
						// The character that stopped the run is pushed back so state 8 reads it
						// again as a possible terminator.
						this.tempPosition--;
                    }
                    break;

                    case 9:
                        // A terminator closes the bare word, which must be true, false or null as
                        // judged by StringUtil.n. The CloseObject mode is 4 for true or false and
                        // 5 for null.
                        if ((jsonRow & 5) > 0) {
                            string x = this.ReadContent();
                            int mode = 0;
                            if (StringUtil.n(x, "true") || StringUtil.n(x, "false")) {
                                mode = 4;
                            }
                            else if (StringUtil.n(x, "null")) {
                                mode = 5;
                            }
                            else {
                                throw new ErrorFormatter(10232, "Invalid JSON markup.");
                            }
						
                            this.CopyContent(0);

                            if (this.bareOpenMarkers && !this.streaming && tokenStack.Peek().Equals("[")) {
                                if( this.asArrayIfMultipleOpenMarkers ) {
                                    tokenStack.IncrementTopFlag();
                                }
                                this.EndMarkup("");
                            } else {
                                this.CloseObject(mode);
                            }

                            this.parserState = 11;
                            this.tempPosition--;
                            this.beginMarkup = this.tempPosition;
                        } else if (this.tempPosition - this.beginMarkup - 1 >= 5) {
                            throw new ErrorFormatter(10232, "Invalid JSON markup.");
                        }
                        break;

                    case 13:
                        // After the top-level value one ')' may match a leading '('. Any other
                        // character must be class 1 unless allowComments is set.
                        if (this.insideParentheses && c == ')' ) {
                            this.insideParentheses = false;
                        } else if( !this.allowComments && jsonRow != 1 ) {
                            throw new ErrorFormatter(10232, "Invalid JSON markup.");
                        }
                        break;
				}

			// Recorded after the state's work, so the nested ScanChar calls above still saw the
			// previous character.
			this.lastChar = c;
		}
			
        private int IndexOf(char ch, string text, int from, int to) {
            // Linear search from from up to but not including to, returning -1 when ch is absent.
            int pos = from;
            for (; pos < to; pos++) {
				if ( ch == text[pos] )
					return pos;
            }
            return -1;
        }

        private string DecodeContent(string x, int pos1, int pos2) {
            string result;

            // With trimContent, a quote at either end of the range is dropped. Escapes are
            // expanded only when contentHasEscapes is set; otherwise, or when no backslash is
            // found, the range goes to ByteConverter.o unchanged.
            if (this.trimContent) {
                if (pos1 < pos2 && x[pos1] == '\"') {
                    pos1++;
                }
                if (pos1 < pos2 && x[pos2 - 1] == '\"') {
                    pos2--;
                }
            }
			
            if (pos2 - pos1 >= 1) {
                if (this.contentHasEscapes) {
					/** Unescape JSON escaped characters */
					int pos = this.IndexOf('\\', x, pos1, pos2);
					if (pos < 0) {
						result = ByteConverter.o(x, pos1, pos2);
					} else {
						TextBuilder sb1 = new TextBuilder();
                        while (pos >= 0) {
							/** copy characters preceding escape-indicator */
							if (pos1 < pos) {
								sb1.TO(ByteConverter.o(x, pos1, pos));
							}
						
							/** skip to the character after the escape-indicator */
							pos = pos + 1;
							// pos now points at the escaped character and pos1 just after it,
							// where the next plain run starts.
							pos1 = pos + 1;
						
							// A backslash at the very end of the range is kept as a literal
							// backslash.
							if (pos >= pos2) {
								sb1.TO('\\');
								break;
							}

							char c = x[pos];
                            switch (c) {
                                case '\"':
								case '/':
								case '\\':
                                    sb1.TO(c);
                                    break;
                                case 'b':
                                    sb1.TO('\b');
                                    break;
                                case 'f':
                                    sb1.TO('\f');
                                    break;
                                case 'n':
                                    sb1.TO('\n');
                                    break;
                                case 'r':
                                    sb1.TO('\r');
                                    break;
                                case 't':
                                    sb1.TO('\t');
                                    break;
                                /** unicode escaped char */
                                case 'u':
                                    if (pos + 4 < pos2) {
                                        byte[] bin = {
                                                         (byte) (int.Parse(ByteConverter.o(x, pos + 1, pos + 3),
                                                                           System.Globalization.NumberStyles.HexNumber) & 0xFF),
                                                         (byte) (int.Parse(ByteConverter.o(x, pos + 3, pos + 5),
                                                                           System.Globalization.NumberStyles.HexNumber) & 0xFF)
                                                     };
                                        sb1.TO((char) (((bin[0] & 0xFF) << 8) | (bin[1] & 0xFF)));
                                        pos1 += 4;
                                    } else {
                                        sb1.TO('\\');
                                        sb1.TO(c);
                                    }
                                    break;
                                default:
                                    /** treat this as a valid character */
                                    sb1.TO('\\');
                                    sb1.TO(c);
                                    break;
                            }
							
                            pos = this.IndexOf('\\', x, pos1, pos2);
                        }
						
						// Copies the text after the last escape.
						if (pos1 < pos2) {
							sb1.TO(ByteConverter.o(x, pos1, pos2));
						}
						
						result = sb1.ToString();
					}
				}
				else {
					result = ByteConverter.o(x, pos1, pos2);
				}
			}
			else {
				result = "";
			}
			
			return result;
		}

        private void OpenObject(bool k, int mode) {
            // k is true for a new '{' or '[', which pushes its kind; after a comma it is false and
            // the current kind is reused. The first container also creates the "json" root: a node
            // in streaming mode, a marker otherwise.
            if (k) {
                markupStack.Push(mode);
            }

            if (this.streaming) {
                if (this.CurrentNode == null) {
                    this.CurrentNode = new JsonNode2(this.CurrentNode, "json", this.tempPosition - 1);
                    this.InitObject("json");
                }
            } else if (tokenStack == null) {
                tokenStack = new StringStack();
                this.InitObject("json");
            }

            if (mode == 2) {
                // Each object member gets a fresh unnamed node in streaming mode, which state 6
                // names from its key.
                if (this.streaming) {
                    this.CurrentNode = new JsonNode2(this.CurrentNode, this.tempPosition);
                }
                if (this.bareOpenMarkers && k) {
                    if (!this.streaming && this.asArrayIfMultipleOpenMarkers && tokenStack.Peek().Equals("[")) {
                        tokenStack.IncrementTopFlag();
                    }
                    this.InitObject("{");
                }
                
				this.parserState = 4;
			}
			else {
                // Outside bare mode every array element gets an "" marker, including elements
                // after a comma; bare mode pushes "[" only for the opening bracket.
                if (this.streaming) {
                    this.CurrentNode = new JsonNode2(this.CurrentNode, "", this.tempPosition);
                }
                if (this.bareOpenMarkers) {
                    if (k) {
                        if (!this.streaming && this.asArrayIfMultipleOpenMarkers && tokenStack.Peek().Equals("[")) {
                            tokenStack.IncrementTopFlag();
                        }
                        this.InitObject("[");
                    }
				} else {
                    this.InitObject("");
				}
				this.parserState = 5;
			}

            this.beginMarkup = this.tempPosition;
		}
		
		private void CloseObject(int mode) {
            // In streaming mode the node gets ValueEnd and the mode as its flags, its name is
            // reported, and it is appended to its parent before moving up; a parentless node stays
            // current. Otherwise the marker on top is reported and popped through EndMarkup.
            if (this.streaming) {
                this.CurrentNode.ValueEnd = this.tempPosition;
                this.CurrentNode.SetFlags(mode);
                this.OnName(this.CurrentNode.GetName());
                if (this.CurrentNode.GetParent() != null) {
                    this.CurrentNode.GetParent().AppendChild(this.CurrentNode);
                    this.CurrentNode = this.CurrentNode.GetParent();
                }
                return;
            }
			
			tokenStack.SetKind(mode);
			this.EndMarkup( tokenStack.Peek() );
		}
		
		private string ReadContent() {
			// The end bound is tempPosition - 1 because the cursor has already passed the
			// character that ended the token.
			string result = ByteConverter.o(this.parserSource, this.beginMarkup, this.tempPosition-1);
			return result;
		}

		private void CopyContent(int mode) {
			// Mode 0 reports a value's text and appends it to the current node, mode 1 reports
			// text skipped before a token, and mode 2 pushes a key. Modes 0 and 1 do nothing for
			// an empty span, and every mode moves beginMarkup to the cursor.
			switch (mode) {
				case 0:
                    if (this.tempPosition - this.beginMarkup > 1) {
						string content = this.contentHasUnicodeEscapes == 0 ? this.ReadContent() : this.DecodeContent(this.parserSource, this.beginMarkup, this.tempPosition-1);
						this.OnText(content);
						if (this.CurrentNode != null) {
							this.CurrentNode.Text.TO(content);
						}
					}
					break;

                case 1:
                    if (this.tempPosition - this.beginMarkup > 1) {
                        this.OnStringValue(this.ReadContent());
                    }
                    break;

				case 2:
					this.InitObject( this.ReadContent() );
					break;
			}

			this.beginMarkup = this.tempPosition;
		}

        private void InitObject(string markup) {
            // Outside streaming the marker is pushed. With asArrayIfMultipleOpenMarkers a "[" flag
            // starts at -1, so it is 1 after two elements. OnStartContainer is called in both
            // modes.
            if (!this.streaming) {
                tokenStack.Push(markup);
                if (this.asArrayIfMultipleOpenMarkers) {
                    tokenStack.SetTopFlag(markup.Equals("[") ? -1 : 0);
                }
            }
            this.OnStartContainer(markup);
        }
		
		private void EndMarkup(string markup) {
			// In bare mode a marker is popped only when it equals the top, when "]" meets "[", or
			// when "}" meets anything but "["; otherwise every call pops. With reportBeforePop
			// set, nothing is reported in streaming mode or on an empty stack.
			if (!this.streaming && tokenStack.Count() > 0) {
				if (this.bareOpenMarkers) {
					if (this.reportBeforePop) {
						this.OnName(markup);
					}
					string top = tokenStack.Peek();
					if (top.Equals(markup) || (markup.Equals("]") && top.Equals("[")) || (markup.Equals("}") && !top.Equals("["))) {
						tokenStack.Pop();
					}
				} else {
					if (this.reportBeforePop) {
						this.OnName(markup);
					}
					tokenStack.Pop();
				}
			}
			if (!this.reportBeforePop) {
				this.OnName(markup);
			}
		}

        public void OnText(string value) {
            // Each On* callback forwards to the handler and drops the event when there is none.
            if (this.handler != null) {
                this.handler.r(value);
            }
        }

        public void OnName(string value) {
            if (this.handler != null) {
                this.handler.h(value);
            }
        }

        public override void OnLiteral(int kind, string value) {
            if (this.handler != null) {
                this.handler.F(kind, value);
            }
        }

        public void OnStringValue(string value) {
            if (this.handler != null) {
                this.handler.c(value);
            }
        }

        public void OnStartContainer(string value) {
            if (this.handler != null) {
                this.handler.I(value);
            }
        }

        /// <summary>
        /// Character class for each code below 128, indexed by the character itself. The scanner
        /// tests classes 1, 2, 4 and 8 and uses 8 for every character outside the table.
        /// </summary>
        private static readonly int[] CharJMap = {8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8};
    }
}
