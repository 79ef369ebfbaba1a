/*
 * Writes a JSON document one token at a time, either into an in-memory string buffer or into a
 * file or a caller-supplied stream, and hands input reading to the JsonTreeReader held in
 * EventDispatcher. Every public Write method goes through WriteSegment. WriteSegment asks the
 * JsonStateTracker for the current state, rejects tokens that cannot appear there, inserts commas,
 * updates scopes and counts, and then writes the text. Output opens lazily with the first token of
 * a document and closes as soon as the outermost value is complete. After that, every further
 * write throws until ResetState clears the tracker.
 */
using System;
using System.IO;
using System.Text;

namespace Asn1Codec {
	/// <summary>
	/// JSON writer used to serialize objects to JSON, either into a string buffer or into a file.
	/// </summary>
	internal sealed partial class JsonStreamWriter : ScriptSession, ITextSink {
		
		#region Fields

		/// <summary>
		/// Segment codes passed to WriteSegment. String (5) through Raw (9) must stay contiguous
		/// and last, because WriteSegment treats that whole range as values that drive commas,
		/// counts and state changes.
		/// </summary>
		private const int SegmentStartObject = 0;
		private const int SegmentEndObject = 1;
		private const int SegmentStartArray = 2;
		private const int SegmentEndArray = 3;
		private const int SegmentProperty = 4;
		private const int SegmentString = 5;
		private const int SegmentNumber = 6;
		private const int SegmentBool = 7;
		private const int SegmentNull = 8;
		private const int SegmentRaw = 9;

		public const int ModeNone4 = 0;
		public const int ModeFile = 1;
		public const int ModeStream = 2;

		/// <summary>
		/// Object and Array equal the kinds that JsonStateTracker.PushScope accepts; WriteSegment
		/// passes the literals 0 and 1 instead of these names.
		/// </summary>
		public const int ScopeObject = 0;
		public const int ScopeArray = 1;
		public const int ScopeProperty = 2;
		public const int ScopeValue = 3;
		public const int ScopeRaw = 4;

		/// <summary>
		/// When OpenOutput uses a stream given to SetOutputStream, this flag decides whether
		/// CloseOutput closes that stream at the end of the document. It is set through the
		/// CloseOutputStreamAfterProcess config name.
		/// </summary>
		private bool closeOutputStream;

		/// <summary>
		/// Holds the scope stack and the expected-token state that WriteSegment and ValidateState
		/// consult. ResetState must clear it before a second document can be written, because a
		/// completed document leaves state 4 and state 4 rejects every write.
		/// </summary>
		private JsonStateTracker stateTracker;

		private StringList.WriterSettings settings;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new JsonWriter
		/// </summary>
		public JsonStreamWriter(object owner, object tracer) : base(tracer) {
			this.settings.J = "";
			this.settings.d = new StringBuilder();
			base.DisplayName = "";
			this.settings.w = "";
			this.settings.k = false;
			this.settings.b = false;
			this.settings.Q = null;
			this.settings.o = null;
			// By default, a stream from SetInputStream is closed after LoadSourceFile reads it,
			// and a stream from SetOutputStream is closed when a document completes.
			this.IsAsyncPending = true;
			this.closeOutputStream = true;
			this.settings.I = "";
			this.settings.S = true;

			this.stateTracker = new JsonStateTracker();
			// Error events and every written fragment are forwarded to the owner only when it
			// implements IFooterSink; otherwise they are dropped.
			if (owner is IFooterSink) {
				this.settings.c = (IFooterSink) owner;
			}

			// The reader is created before ResetState runs, because ResetState calls into
			// EventDispatcher.
			this.EventDispatcher = new JsonTreeReader(this, this.SyncRoot);

			// LoadSourceFile and WriteOutput both pass this charset to the helpers that read input
			// and convert output.
			this.Settings.SetCharset("UTF-8");

			// An OpmlException from the initial reset is swallowed, so it cannot make construction
			// fail.
			try {
				this.ResetState();
			} catch (OpmlException e) {
				;
			}
		}

		#endregion

		#region IJsonWriter Interface

		public bool IsWriting() {
			return this.EventDispatcher.IsRunningOnMono();
		}

		public void SetWriting(bool value) {
			this.EventDispatcher.SetBuildTree(value);
		}

		/// <summary>
		/// The JSON text used as input when no file or stream is given.
		/// </summary>
		public string AcquireMasterThread() {
			return this.settings.J;
		}
		/// <summary>
		/// The JSON text used as input when no file or stream is given.
		/// </summary>
		public void SetContent(string value) {
			this.settings.J = value;
		}

		/// <summary>
		/// The contents of the Json string that has been written.
		/// </summary>
		public string AreEventsSynchronized() {
			// Holds text only in string mode: WriteOutput appends here only when no output stream
			// is set, and OpenOutput empties it when a new document starts.
			return this.settings.d.ToString();
		}
		/// <summary>
		/// The contents of the Json string that has been written.
		/// </summary>
		public void AppendOutput(string value) {
			// Replaces the buffer instead of appending to it. Later writes in string mode continue
			// after this text, unless a new document starts, because OpenOutput then empties the
			// buffer.
			this.settings.d = new StringBuilder();
			this.settings.d.Append(value);
		}

		/// <summary>
		/// The Json file to read.
		/// </summary>
		public string GetFilePath() {
			return base.DisplayName;
		}
		/// <summary>
		/// The Json file to read.
		/// </summary>
		public void SetFilePath(string value) {
			base.DisplayName = value;
		}

		/// <summary>
		/// The Json file to write.
		/// </summary>
		public string IsMasterThreadEnabled() {
			return this.settings.w;
		}
		/// <summary>
		/// The Json file to write.
		/// </summary>
		public void QueryProperty(string value) {
			this.settings.w = value;
		}

		public bool UpdateDeadline() {
			return this.settings.L;
		}

		/// <summary>
		/// When true, OpenOutput overwrites an existing output file. When false, an existing file
		/// makes OpenOutput fail with error 305.
		/// </summary>
		public void SetBuffered(bool value) {
			this.settings.L = value;
		}

		public bool IsAbsoluteTimeout() {
			return this.settings.S;
		}

		public void SetAbsoluteTimeout(bool value) {
			this.settings.S = value;
		}

		public EntryList GetThreadUICulture() {
			return this.EventDispatcher.GetCurrentNodeValue();
		}

		/// <summary>
		/// Returns a new, empty list on each call.
		/// </summary>
		public EntryList ThrowPendingErrors() {
			return new EntryList();
		}

		public string GetError() {
			return this.EventDispatcher.GetCurrentNodeText();
		}

		/// <summary>
		/// Any value that BufferHelper.IsNullOrEmpty does not accept throws error 702.
		/// </summary>
		public void ValidateEncoding(string value) {
			if (!BufferHelper.IsNullOrEmpty(value)) {
				throw new OpmlException(702, "Not yet implemented.");
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Provider-specific method allowing the user to retrieve certain properties not otherwise available on the component.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader args) {
			// Every branch assigns a string, because both "" + value and the base result are
			// strings, so the final as-cast returns that text.
			IComparable result = "";
			if (args.r("CacheContent")) {
				if (args.i()) {
					result = ""+ this.EventDispatcher.IsNormalizing();
				} else {
					this.EventDispatcher.SetNormalizeText(args.a());
				}
			} else if (args.r("ReturnRawString")) {
				if (args.i()) {
					// ReturnRawString is stored inverted: reading reports the negation of
					// IsArrayMode, and writing passes the negated flag to SetSynchronizeEvents.
					result = ""+ !this.EventDispatcher.IsArrayMode();
				} else {
					this.EventDispatcher.SetSynchronizeEvents(!args.a());
				}
			} else if (args.r("IgnoreExtraChars")) {
				if (args.i()) {
					result = ""+ this.EventDispatcher.GetThreadCulture();
				} else {
					this.EventDispatcher.SetStrictMode(args.a());
				}
			} else if (args.r("FireEventsOnBrackets")) {
				if (args.i()) {
					result = ""+ this.EventDispatcher.IsSkipMode();
				} else {
					this.EventDispatcher.SetSkipMode(args.a());
				}
			} else if (args.r("XPathZeroBased")) {
				if (args.i()) {
					result = ""+ this.EventDispatcher.IsCommentAllowed();
				} else {
					this.EventDispatcher.SetCommentAllowed(args.a());
				}
			} else if (args.r("TrackNameStackIndexes")) {
				if (args.i()) {
					result = ""+ this.EventDispatcher.UpdateDeadline();
				} else {
					this.EventDispatcher.SetEscaped(args.a());
				}
			} else if (args.r("FireEndElementBeforeStackUpdate")) {
				if (args.i()) {
					result = ""+ this.EventDispatcher.IsEmitting();
				} else {
					this.EventDispatcher.SetEmitting(args.a());
				}
			} else if (args.r("StringProcessingOptions")) {
				// Reads and writes go through GetIndentation and SetIndentation, the same pair
				// this class exposes publicly.
				if (args.i()) {
					result = ""+ this.GetIndentation();
				} else {
					this.SetIndentation(args.c());
				}
			} else if (args.r("XpathNotation")) {
				if (args.i()) {
					result = ""+ this.EventDispatcher.GetPollInterval();
				} else {
					this.EventDispatcher.SetDepth(args.c());
				}
			} else if (args.r("CloseInputStreamAfterProcess")) {
				// LoadSourceFile copies this flag to decide whether a stream from SetInputStream
				// is closed after reading.
				if (args.i()) {
					result = ""+ this.IsAsyncPending;
				} else {
					this.IsAsyncPending = args.a();
				}
			} else if (args.r("CloseOutputStreamAfterProcess")) {
				if (args.i()) {
					result = ""+ this.closeOutputStream;
				} else {
					this.closeOutputStream = args.a();
				}
			} else if (args.r("ShowXTextForComplexElement")) {
				if (args.i()) {
					result = ""+ this.EventDispatcher.IsFinished();
				} else {
					this.EventDispatcher.SetFinished(args.a());
				}
			} else {
				// Names not matched above are handled by the base class.
				result = base.ApplyConfigProperty(args);
			}

			return result as string;
		}

		/// <summary>
		/// The reader is disposed before the base class releases its own resources.
		/// </summary>
		public override void ReleaseResources(bool value) {
			if (this.EventDispatcher != null) {
				this.EventDispatcher.Dispose();
			}

			base.ReleaseResources(value);
		}

		#endregion

		#region Events

		/// <summary>
		/// Each of these event methods does nothing unless the owner passed to the constructor
		/// implements IFooterSink.
		/// </summary>
		public override void OnErrorReported(int errorCode, string description) {
			if (this.settings.c != null) {
				this.settings.c.WriteFooterTag(errorCode, description);
			}
		}

		public void WriteText(string value) {
			if (this.settings.c != null) {
				this.settings.c.WriteFooterText(value);
			}
		}

		public void WriteLine(string value) {
			if (this.settings.c != null) {
				this.settings.c.WriteFooterRaw(value);
			}
		}

		public void WriteRaw(string value) {
			if (this.settings.c != null) {
				this.settings.c.WriteFooterQuoted(value);
			}
		}

		public void WriteQuoted(string value) {
			if (this.settings.c != null) {
				this.settings.c.WriteFooterMarked(value);
			}
		}

		/// <summary>
		/// WriteOutput calls this for every fragment before writing it, so the sink receives
		/// punctuation such as commas and braces as separate pieces.
		/// </summary>
		public void NotifyValue(string value) {
			if (this.settings.c != null) {
				this.settings.c.WriteFooterLabel(value);
			}
		}

		#endregion

		#region Methods

		public int GetNestingLevel() {
			return this.EventDispatcher.GetNodeIndex();
		}

		public string GetInputPath() {
			return this.settings.I;
		}

		public void SetInputPath(string value) {
			this.settings.I = value;
		}

		public string GetTextValue() {
			return this.EventDispatcher.GetCurrentNodeTextValue();
		}

		public string GetCurrentName() {
			return this.EventDispatcher.GetStoredText();
		}

		public void AppendText(string value) {
			this.EventDispatcher.ValidatePath(value);
		}

		public string GetLastText() {
			return this.EventDispatcher.GetCurrentNodeRaw();
		}

		public string GetLastError() {
			return this.EventDispatcher.GetNodeValueText();
		}

		public void ValidateStyle(string value) {
			if (!BufferHelper.IsNullOrEmpty(value)) {
				throw new OpmlException(702, "Not yet implemented.");
			}
		}

		public int GetIndentation() {
			return this.EventDispatcher.GetThreadUICulture();
		}

		public void SetIndentation(int value) {
			this.EventDispatcher.SetMode(value);
		}

		/// <summary>
		/// Uses the same reader setter as the ShowXTextForComplexElement config name.
		/// </summary>
		public void SetAutoFlush(bool value) {
			this.EventDispatcher.SetFinished(value);
		}

		/// <summary>
		/// Resets the writer and the reader to their initial state
		/// </summary>
		public void ResetState() {
			this.settings.I = "";
			this.settings.J = "";
			this.settings.d = new StringBuilder();
			base.DisplayName = "";
			this.settings.w = "";
			this.settings.L = false;
			this.settings.S = true;
			this.settings.k = false;
			// An owned output file still open is closed, so later output does not go into it.
			if (this.settings.b && this.settings.o != null) {
				try {
					this.settings.o.Close();
				} catch (System.IO.IOException) {
				}
				this.settings.o = null;
			}
			this.settings.b = false;
			this.EventDispatcher.IsAbsoluteTimeout();
			// Returns the tracker to state 0 with no scopes, so the next write opens output again.
			this.stateTracker.Reset();
		}

		/// <summary>
		/// Prepares input from a file, a stream or a string
		/// </summary>
		public void LoadSourceFile() {
			// A non-empty input file path takes precedence over a stream from SetInputStream. With
			// neither, the text from SetContent is used. A file opened here is closed in the
			// finally block; a caller stream is closed there only when IsAsyncPending was true.
			if (this.settings.Q != null || this.GetLength(base.DisplayName) > 0) {
				try {
					this.EventDispatcher.IsAbsoluteTimeout();
					if (this.GetLength(base.DisplayName) > 0) {
						this.settings.Q = new FileStreamReader(base.DisplayName);
						this.settings.k = true;
					} else {
						this.settings.k = this.IsAsyncPending;
					}

					TextReader reader = SocketHelper.a(this.settings.Q, this.Settings.GetCharset());
					// Input is read in chunks of 131072 characters, and each chunk is appended to
					// the reader as it arrives, so a longer document reaches the reader in several
					// pieces.
					char[] tempChars = new char[131072];
					int count;
					while ((count = reader.Read(tempChars, 0, tempChars.Length)) > 0) {
						String sRet = new String(tempChars, 0, count);
						this.EventDispatcher.AppendText(sRet);
					}
				} catch (System.IO.IOException e) {
					// Read failures surface as error 305 naming the input file; the finally block
					// still runs and closes the stream when required.
					throw new OpmlException(305, "Can't read file \"" + base.DisplayName + "\": " + OpmlException.GetErrorText(e));
				} finally {
					if (this.settings.k && (this.settings.Q != null)) {
						try {
							this.settings.Q.Close();
						} catch (System.IO.IOException) {
							// do nothing.
						}
						// Cleared so that a later call does not read from the closed stream.
						this.settings.Q = null;
					}
				}
			} else {
				this.EventDispatcher.AppendText(this.settings.J);
			}

			// When an input path is set and found, the node text reaches the caller as the message
			// of an OpmlException with code 0, not as a return value.
			if (this.settings.I.Length > 0) {
				if (this.EventDispatcher.CheckPathExists(this.settings.I)) {
					this.EventDispatcher.ValidatePath(this.settings.I);
					throw new OpmlException(0, this.EventDispatcher.GetNodeValueText());
				}
			}
		}
		
		/// <summary>
		/// Flushes the output stream once the document is complete.
		/// </summary>
		public void Flush() {
			// Flush is allowed only once the document is complete (state 4). After a normal
			// completion, CloseOutput has already closed and cleared any stream opened as a file.
			// The flush below then reaches a stream only if a caller stream was left open.
			if (this.stateTracker.GetState() != 4) {
				throw new OpmlException(10232, "Invalid Action: Flush operation is not permitted in the current state.");
			}

			if (this.settings.o != null) {
				try {
					this.settings.o.Flush();
				} catch (System.IO.IOException e) {
					throw new OpmlException(SessionBase.RecordWriteErrorCode, OpmlException.GetErrorText(e));
				}
			}
        }

		public void ThrowUnsupported() {
			throw new OpmlException(702, "Not yet implemented.");
		}

		/// <summary>
		/// Starts a new object in the json document
		/// </summary>
		public void WriteStartObject() {
			this.WriteSegment("{", SegmentStartObject);
		}

		/// <summary>
		/// Adds an end object to the document
		/// </summary>
		public void WriteEndObject() {
			this.WriteSegment("}", SegmentEndObject);
		}

		/// <summary>
		/// Starts a new array in the json document
		/// </summary>
		public void WriteStartArray() {
			this.WriteSegment("[", SegmentStartArray);
		}

		/// <summary>
		/// Adds an end array to the document
		/// </summary>
		public void WriteEndArray() {
			this.WriteSegment("]", SegmentEndArray);
		}

		/// <summary>
		/// Writes a property to the Json
		/// </summary>
		public void WriteProperty(string name) {
			// Property names go through the same escaping as string values; WriteSegment adds the
			// quotes and the colon.
			this.WriteSegment(name, SegmentProperty);
		}

		/// <summary>
		/// Writes the specified value in the proper JSON datatype (string, null, number, boolean)
		/// </summary>
		public void WriteToken(string value, int valueType) {
			// Codes 0, 1 and 6, and any code not listed, produce a raw segment written unchanged.
			// Code 5 writes null whatever the value is.
			int segmentType = SegmentRaw;
			switch (valueType) {
				case 0:
					segmentType = SegmentRaw;
					break;
				case 1:
					segmentType = SegmentRaw;
					break;
				case 2:
					segmentType = SegmentString;
					break;
				case 3:
					segmentType = SegmentNumber;
					break;
				case 4:
					segmentType = SegmentBool;
					value = MelmeTro.help.odata.IfHelpPage.NormalizeValue(MelmeTro.includes.infoModal_rst.GetPathPart(value, 59, 12), 232, '\u008A');
					break;
				case 5:
					segmentType = SegmentNull;
					break;
				case 6:
					segmentType = SegmentRaw;
					break;
			}
			this.WriteSegment(value, segmentType);
		}

		/// <summary>
		/// Writes the specified name and value as the value type specifed
		/// </summary>
		public void CompareLimited(string name, string value, int valueType) {
			this.WriteProperty(name);
			// Valid only where a name may appear (state 1), because the name is written first;
			// inside an array this throws.
			this.WriteToken(value, valueType);
		}

		/// <summary>
		/// Writes a raw value to the document
		/// </summary>
		public void WriteRawValue(string value) {
 			// Raw values skip escaping and checks but still count as values for commas, item
 			// counts and state.
 			this.WriteToken(value, 6);
		}

		public void ThrowUnsupportedWrite(string value) {
			throw new OpmlException(702, "Not yet implemented.");
		}

		public void ThrowUnsupportedComment() {
			throw new OpmlException(702, "Not yet implemented.");
		}

		public void ThrowUnsupportedValue(string data) {
			throw new OpmlException(702, "Not yet implemented.");
		}

		public void SetInputStream(StreamAdapter inputStream) {
			// An input file path, when set, takes precedence over this stream in LoadSourceFile.
			this.settings.Q = inputStream;
		}

		public void SetOutputStream(StreamAdapter outputStream) {
			// OpenOutput replaces this stream with a new file stream when an output file path is
			// set.
			this.settings.o = outputStream;
		}

		public bool IsValidName(string value) {
			return this.EventDispatcher.CheckPathExists(value);
		}

		public bool IsKnownName(string value) {
			return this.EventDispatcher.TryMoveTo(value);
		}

		public int GetTokenOffset(int x) {
			return this.EventDispatcher.GetCurrentFrame().GetValueAt(x);
		}

		public string GetTokenAt(int x) {
			return this.EventDispatcher.GetCurrentFrame().GetAt(x);
		}

		public int GetTokenCount() {
			return this.EventDispatcher.GetCurrentFrame().Count();
		}

		#endregion

		#region private methods

		/// <summary>
		/// Writes the actual output to the destination
		///	value = data to write
		///	segmenttype to determine where punctuation is needed
		/// </summary>
		private void WriteSegment(string value, int segmentType) {
			// True for String, Number, Bool, Null and Raw.
			bool isValue = segmentType >= SegmentString && segmentType <= SegmentRaw;
			// States: 0 before any token, 1 inside an object expecting a name or its end, 2 after
			// a name expecting its value, 3 inside an array expecting a value or its end, 4 once
			// the outermost value is complete.
			int action = this.stateTracker.GetState();

			this.ValidateState(action, segmentType);

			// Start the stream
			if (action == 0) {
				// Output opens only with the first token, so settings changed before that first
				// write still apply.
				this.OpenOutput();
			}

			// A comma goes before a name when the object already holds a value, and before any
			// value or nested container when the array already holds an item. A value right after
			// a name (state 2) never gets a comma. Example: in an array holding one item,
			// WriteToken("2", 3) writes ",2".
			if ((action == 1 && segmentType == SegmentProperty && this.stateTracker.GetCount() > 0)
					|| (action == 3 && (isValue || segmentType == SegmentStartObject
								|| segmentType == SegmentStartArray) && this.stateTracker.GetCount() > 0)) {
				this.WriteOutput(",");
			}

			// Construct the output string from the value and segment type
			switch (segmentType) {
			case SegmentStartObject:
				// A nested container counts as one item of its parent, so the parent's next
				// sibling gets a comma. At top level there is no parent to count.
				if (this.stateTracker.HasScope()) {
					this.stateTracker.IncrementCount();
				}
				this.stateTracker.PushScope(0);
				// A new object must start with a name or its end.
				this.stateTracker.SetState(1);
				break;
			case SegmentEndObject:
				// After popping, the parent scope's saved state resumes. Popping the last scope
				// makes the tracker report state 4.
				this.stateTracker.PopScope();
				break;
			case SegmentStartArray:
				if (this.stateTracker.HasScope()) {
					this.stateTracker.IncrementCount();
				}
				// WriterScope starts an array scope in state 3, so its first token may be a value,
				// a container or the closing bracket.
				this.stateTracker.PushScope(1);
				break;
			case SegmentEndArray:
				this.stateTracker.PopScope();
				break;
			case SegmentProperty:
				// Example: the name a"b becomes "a\"b": with the colon attached, so the value
				// follows directly.
				value = String.Concat("\"", this.stateTracker.EscapeString(value), "\":");
				break;
			case SegmentString:
				value = String.Concat("\"", this.stateTracker.EscapeString(value), "\"");
				break;
			case SegmentNumber:
				value =  this.stateTracker.FormatNumber(value);
				break;
			case SegmentBool:
				// The match is exact and case-sensitive, so "True" is rejected.
				if (!(value == "true" || value == "false")) {
					throw new OpmlException(10232, "Bool values must be either 'true' or 'false'.");
				}
				break;
			case SegmentNull:
				value = "null";
				break;
			case SegmentRaw:
				break;
			}

			this.WriteOutput(value);

			// Finishing a value or a container either completes the document (no scope left, so
			// state 4) or returns an object waiting on a name's value to state 1. Example: after
			// {"a": the token 1 moves state 2 to 1. A nested } closing inside a property does the
			// same for its parent object.
			if (isValue || segmentType == SegmentEndObject || segmentType == SegmentEndArray) {
				if (!this.stateTracker.HasScope()) {
					this.stateTracker.SetState(4);
				} else if (this.stateTracker.GetState() == 2) {
					this.stateTracker.SetState(1);
				}
			}
			
			// Set after the value handling above, so a name never counts as finishing a value.
			if (segmentType == SegmentProperty) {
				this.stateTracker.SetState(2);
			}
			
			// Only values are counted here; containers were counted when opened, and names are
			// never counted. An object's count is therefore the number of its values.
			if (this.stateTracker.HasScope() && isValue) {
				this.stateTracker.IncrementCount();
			}
			
			// Reaching state 4 closes output at once. A top-level scalar such as WriteToken("5",
			// 3) at state 0 opens output, writes 5 and closes it in one call.
			if (this.stateTracker.GetState() == 4) {
				this.CloseOutput();
			}
        }

		/// <summary>
		/// Checks whether the proper writer state exists for the data action to be performed
		/// </summary>
		private void ValidateState(int currState, int sgType) {
			// Example: EndArray inside an object (state 1) and EndObject inside an array (state 3)
			// both throw, so containers must close in the order they were opened. In state 0, a
			// scalar or an opening bracket may start the document.
			switch (currState) {
				case 0:
					if (sgType == SegmentEndObject || sgType == SegmentEndArray || sgType == SegmentProperty) {
						throw new OpmlException(10232, "Invalid Action: EndObject, EndArray and Property operations are not permitted in the current state.");
					}
					break;
				case 1:
					if (!(sgType == SegmentProperty || sgType == SegmentEndObject)) {
						throw new OpmlException(10232, "Invalid Action: Only properties may be written in the current state.");
					}
					break;
				case 2:
					if (sgType == SegmentEndObject || sgType == SegmentEndArray || sgType == SegmentProperty) {
						throw new OpmlException(10232, "Invalid Action: EndObject, EndArray and Property operations are not allowed in the current state.");
					}
					break;
				case 3:
					if (sgType == SegmentEndObject || sgType == SegmentProperty) {
						throw new OpmlException(10232, "Invalid Action: EndObject and Property operations are not allowed in the current state.");
					}
					break;
				case 4:
					throw new OpmlException(10232, "Invalid Action: Data cannot be written in the current state.");
			}
		}

		/// <summary>
		/// Opens the output stream for the file, or clears the string buffer
		/// </summary>
		private void OpenOutput() {
			// A non-empty output file path opens a new file even if SetOutputStream was used.
			// Otherwise a supplied stream is used. With neither, the string buffer is emptied for
			// the new document.
			if (this.settings.o != null || this.GetLength(this.settings.w) > 0) {
				try {
					if (this.GetLength(this.settings.w) > 0) {
						// Unless SetBuffered(true) was called, an existing file is refused and
						// reported as error 305.
						if (!this.settings.L && System.IO.File.Exists(this.settings.w)) {
							throw new System.IO.IOException("File already exists.");
						}
						this.settings.o = new FileOutputStream(this.settings.w);
						this.settings.b = true;
					}
					else {
						// A caller stream is closed at the end of the document only if
						// CloseOutputStreamAfterProcess is true; a file opened above is closed
						// there.
						this.settings.b = this.closeOutputStream;
					}
				} catch (System.IO.IOException e) {
					throw new OpmlException(305, "Cannot write file \"" + this.settings.w + "\": " + OpmlException.GetErrorText(e));
				}
			}
			else {
				this.settings.d.Length = 0;
			}
		}

		private void WriteOutput(string data) {
			this.NotifyValue(data);
			// With a stream set, the text goes to the stream and nothing is added to the string
			// buffer.
			if (this.settings.o != null) {
				try {
					this.settings.o.WriteBytes(BufferHelper.hs(data, this.Settings.GetCharset()));
				} catch (System.IO.IOException e)
				{
					throw new OpmlException(305, "Cannot write file \"" + this.settings.w + "\": " + OpmlException.GetErrorText(e));
				}
			} else {
				this.settings.d.Append(data);
			}
		}

		/// <summary>
		/// Flush and close errors are reported after the stream has been released, because this
		/// runs right after the last value has been written.
		/// </summary>
		private void CloseOutput() {
			// A flush error is kept in preference to a later close error. A stream that gets
			// closed is cleared before either error is thrown, so ResetState does not close it
			// again.
			System.IO.IOException error = null;
			if (this.settings.o != null) {
				try {
					this.settings.o.Flush();
				} catch (System.IO.IOException e) {
					error = e;
				}
			}

			if (this.settings.b && this.settings.o != null) {
				try {
					this.settings.o.Close();
				} catch (System.IO.IOException e) {
					if (error == null) {
						error = e;
					}
				}
				this.settings.o = null;
			}

			if (error != null) {
				throw new OpmlException(305, "Cannot write file \"" + this.settings.w + "\": " + OpmlException.GetErrorText(error));
			}
		}

		#endregion

		/// <summary>
		/// Plain holder whose constructor sets nothing; creators assign the map and the index
		/// directly.
		/// </summary>
		internal sealed class SourceEntry {
			internal DefaultSortedMap<string, execmodel.ISourceList> SourceMap;
			internal int Index;

			internal SourceEntry() {
			}
		}
	}
}
