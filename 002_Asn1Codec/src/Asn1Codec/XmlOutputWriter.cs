/*
 * Reads XML input from one of several sources and feeds it in character chunks to the parser. It
 * can also record the raw input to a file, and it writes the text of each parser event to a chosen
 * destination. Flush2 picks the source in fixed priority: a non-empty source stream, progress
 * events, a file path, then literal text. WriteChars strips a leading byte-order mark, counts
 * characters in the shared ParserState, and calls CloseOutput on the final chunk. Each parser
 * callback maps its node type to an event code and goes through WriteEvent and DispatchEvent to
 * GetAttributeString. That method sends the text to the target stream, or else to progress events
 * plus an output file or the in-memory content, and then to an optional listener.
 */
namespace Asn1Codec
{
	using System;
	using System.IO;
	internal class XmlOutputWriter : XmlAlgorithmMapper
	{
		private ByteBuffer3 inputFile;

		private ByteBuffer3 inputText;

		private ByteBuffer3 outputText;

		private bool outputEnabled;

		protected internal StreamAdapter SourceStream;

		protected internal StreamAdapter TargetStream;

		private StreamAdapter recordFile;

		private RequestAdapter.ParserState state;

		/// <summary>
		/// Event filter mode read by NamespaceXmlWriter, which sets it to 0 on reset.
		/// </summary>
		internal int Mode;

		public XmlOutputWriter(object owner, object context) : base(owner, context)
		{
			state = new RequestAdapter.ParserState();
			inputFile = new ByteBuffer3();
			Buffer = new ByteBuffer3();
			state.Source = new ByteBuffer3();
			inputText = new ByteBuffer3();
			outputText = new ByteBuffer3();
			SourceStream = null;
			TargetStream = null;
			state.buffer = null;
			recordFile = null;
			try
			{
				this.ResetDocument();
			}
			catch (OpmlException)
			{
			}
		}
		public void SetSourceStream(StreamAdapter stream)
		{
			SourceStream = stream;
		}
		public void SetTargetStream(StreamAdapter stream)
		{
			TargetStream = stream;
		}
		/// <summary>
		/// Each 4096-character chunk is both recorded by SaveToFile and parsed, and a final empty
		/// call with isLast closes the record file and the output. IOException is rethrown as
		/// OpmlException code 305.
		/// </summary>
		private void ReadStream(StreamAdapter stream)
		{
			int count = 0;
			try
			{
				StreamReader reader = new StreamReader(stream, KeyStoreWrapper.GetEncoding<string>(((TextProcessorBase)this).GetCharset(), 413, 388));
				char[] chars = new char[4096];
				while ((count = EvdeFen.Functions.RIGHT.ReadChars<TextReader>(reader, chars, 0, chars.Length, 142, 147)) > 0)
				{
					SaveToFile(new string(chars, 0, count), false);
					WriteChars(chars, count, false);
				}
				SaveToFile("", true);
				WriteChars(chars, 0, true);
			}
			catch (IOException e)
			{
				throw new OpmlException(e, 305, OpmlException.GetErrorText(e));
			}
		}
		/// <summary>
		/// Accessors pair by field rather than by name: GetNamespaceUri/SetNamespaceUri use Buffer,
		/// ThrowPendingErrors/SetOutputFile use the output file path, IsRunningOnMono/GetLength use
		/// inputText, and IsSecurityBypassed/SetPrefix use inputFile.
		/// </summary>
		public string GetNamespaceUri()
		{
			return Buffer.o();
		}
		public string ThrowPendingErrors()
		{
			return state.Source.o();
		}
		public string IsRunningOnMono()
		{
			return inputText.o();
		}
		public string GetContent()
		{
			return this.outputText.o();
		}
		public string IsSecurityBypassed()
		{
			return inputFile.o();
		}
		public int GetIndentLevel()
		{
			return Depth;
		}
		/// <summary>
		/// Flags pair the same way: IsReady/SetReady control outputEnabled,
		/// IsFullDocument/SetFullDocument control IsActive, IsPreserveWhitespace/SetBuffered
		/// control IsDirty, and CanOverwrite/SetOverwrite control IsPending; GetError returns the
		/// count of characters parsed.
		/// </summary>
		public bool IsReady()
		{
			return outputEnabled;
		}
		public bool IsFullDocument()
		{
			return this.IsActive;
		}
		public bool IsPreserveWhitespace()
		{
			return state.IsDirty;
		}
		public bool CanOverwrite()
		{
			return state.IsPending;
		}
		public long GetError()
		{
			return state.Revision;
		}
		public void SetNamespaceUri(string value)
		{
			Buffer.x(value);
		}
		public void SetOutputFile(string value)
		{
			state.Source.x(value);
		}
		public void GetLength(string value)
		{
			inputText.x(value);
		}
		public void SetContent(string value)
		{
			this.outputText.x(value);
		}
		public void SetPrefix(string value)
		{
			inputFile.x(value);
		}
		public void SetIndentLevel(int value)
		{
			Depth = value;
		}
		public void SetReady(bool value)
		{
			outputEnabled = value;
		}
		public void SetFullDocument(bool value)
		{
			this.IsActive = value;
		}
		public void SetBuffered(bool value)
		{
			state.IsDirty = value;
		}
		public void SetOverwrite(bool value)
		{
			state.IsPending = value;
		}
		public void SetListener(IWriteListener listener)
		{
			state.Cursor = listener;
		}
		/// <summary>
		/// Literal text is recorded and parsed as a single chunk.
		/// </summary>
		public void WriteText(string text, bool isLast)
		{
			SaveToFile(text, isLast);
			this.WriteTextChunk(text, CountChars(text), isLast);
		}
		/// <summary>
		/// A source stream is used only if it reports a positive length; an IOException from
		/// ReadLength leaves -1 and falls through to the other sources.
		/// </summary>
		public void Flush2()
		{
			if (SourceStream != null)
			{
				int length = -1;
				try
				{
					length = SourceStream.ReadLength();
				}
				catch (IOException)
				{
				}
				if (length > 0)
				{
					ReadStream(SourceStream);
					return;
				}
			}
			ITransformOptions options = GetWriter();
			// Progress input is chosen only while enable-validation is off, and
			// ReadFromProgressEvents switches it on when it finishes.
			if (options != null && options.IsReadFromProgressEvent() && !options.IsEnabledValidation())
			{
				this.ReadFromProgressEvents();
			}
			else if (inputFile.Q() > 0)
			{
				ReadFile(inputFile.o());
			}
			else if (Buffer.Q() > 0)
			{
				ReadFile(Buffer.o());
			}
			else if (inputText.Q() > 0)
			{
				// Literal input text is parsed directly and, unlike the other sources, is not
				// passed through SaveToFile.
				this.WriteTextChunk(inputText.o(), inputText.Q(), true);
			}
		}
		/// <summary>
		/// Copies only input settings (source stream, input file, Buffer, input text), not the
		/// target or output file settings.
		/// </summary>
		public void CopyFrom(XmlOutputWriter other)
		{
			SetSourceStream(other.SourceStream);
			SetPrefix(other.IsSecurityBypassed());
			this.SetNamespaceUri(other.GetNamespaceUri());
			this.GetLength(other.IsRunningOnMono());
		}
		/// <summary>
		/// Restores defaults before each document: Depth -1, output enabled, full-document copying
		/// off, character count 0, no listener.
		/// </summary>
		public override void ResetDocument()
		{
			base.ResetDocument();
			SetRecordBuffer(true);
			SetPreserveFlag(true);
			Depth = -1;
			outputEnabled = true;
			this.IsActive = false;
			state.Revision = 0L;
			state.Cursor = null;
			Writer = null;
		}
		private void WriteTextChunk(string text, int count, bool isLast)
		{
			WriteChars(CharArrays.i<string>(text, '\u03CF', '\u03A2'), count, isLast);
		}
		/// <summary>
		/// Reads the file in 10000-character chunks and calls ThrowPendingErrors after each one, so
		/// parsing can stop mid-file. The reader is closed in finally, with close errors ignored.
		/// </summary>
		private void ReadFile(string path)
		{
			int count = 0;
			object reader = null;
			try
			{
				reader = SocketHelper.a((StreamAdapter)new ChunkedStream(new FileStreamReader(path)), ((TextProcessorBase)this).GetCharset());
				char[] chars = new char[10000];
				while ((count = EvdeFen.Functions.RIGHT.ReadChars<TextReader>((TextReader)reader, chars, 0, chars.Length, 901, 920)) > 0)
				{
					WriteChars(chars, count, false);
					((TextProcessorBase)this).ThrowPendingErrors();
				}
				WriteChars(chars, 0, true);
			}
			catch (IOException e)
			{
				throw new OpmlException(e, 303, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Could not parse XML file: ", OpmlException.GetErrorText(e), 588, '\u0275'));
			}
			finally
			{
				TextReader textReader = reader as TextReader;
				if (textReader != null)
				{
					try
					{
						SymmetricCipherBase2.CloseReader<TextReader>(textReader, '\u0305', 888);
					}
					catch (IOException)
					{
					}
				}
			}
		}
		/// <summary>
		/// Each pass asks the options for more input, and the loop ends when UpdateProgress sets
		/// flags[0]; the final empty chunk is recorded and parsed with isLast so that output is
		/// closed.
		/// </summary>
		private void ReadFromProgressEvents()
		{
			ITransformOptions options = GetWriter();
			if (options != null)
			{
				bool[] flags = new bool[2];
				flags[0] = false;
				while (!flags[0])
				{
					options.ProcessInputText("");
					options.UpdateProgress(-1, 1, flags);
					string text = options.GetInputString();
					SaveToFile(text, false);
					this.WriteTextChunk(text, CountChars(text), false);
				}
				options.SetEnableValidation(true);
				SaveToFile("", true);
				this.WriteTextChunk("", 0, true);
			}
		}
		/// <summary>
		/// Recording runs when buffering is set or an input file is named. It writes to inputFile,
		/// or else to Buffer, and with no path at all it appends the text to inputText instead. The
		/// record stream opens lazily and is closed and cleared on the last chunk, so the next
		/// document reopens it. Any write error closes the stream before the error is thrown.
		/// </summary>
		private void SaveToFile(string text, bool isLast)
		{
			if (state.IsDirty || inputFile.Q() > 0)
			{
				string path = inputFile.Q() > 0 ? inputFile.o() : Buffer.o();
				if (CountChars(path) > 0)
				{
					try
					{
						if (recordFile == null)
						{
							recordFile = new FileOutputStream(path);
						}
						recordFile.WriteBytes(BufferHelper.UL(text));
						recordFile.Flush();
						if (isLast && recordFile != null)
						{
							try
							{
								recordFile.Close();
							}
							catch (Exception)
							{
							}
							recordFile = null;
						}
					}
					catch (Exception e)
					{
						try
						{
							recordFile.Close();
						}
						catch (Exception)
						{
						}
						recordFile = null;
						throw new OpmlException(ResultCode607, FormatWithTwo("Failed to write XML to file \"{0}\": {1}.", path, OpmlException.GetErrorText(e)));
					}
				}
				else
				{
					inputText.l(text);
				}
			}
		}
		/// <summary>
		/// Event codes: 0 raw text, 1 start element, 2 end element, 3 comment, 4 text, 5 document
		/// type, 6 declaration, 7 other text. Each one carries the parser's IsSecurityBypassed
		/// string as position.
		/// </summary>
		public override void HandleRawText(string text)
		{
			WriteEvent(0, ((XmlParser)this).IsSecurityBypassed(), text, null, null);
		}
		public override void HandleNamespace(string name, string value)
		{
		}
		public override void HandleNamespaceText(string name)
		{
		}
		public override void HandleText(string text)
		{
			WriteEvent(4, ((XmlParser)this).IsSecurityBypassed(), text, null, null);
		}
		public override void HandleEntity(string name, TextBuilder value)
		{
		}
		public override void HandleStartElement(string name, string text, string value, bool isEmpty)
		{
			WriteEvent(1, ((XmlParser)this).IsSecurityBypassed(), name, text, value);
		}
		public override void HandleEndElement(string name, string text, string value, bool isEmpty)
		{
			WriteEvent(2, ((XmlParser)this).IsSecurityBypassed(), name, text, value);
		}
		public override void HandleDocumentType(string text)
		{
			WriteEvent(5, ((XmlParser)this).IsSecurityBypassed(), text, null, null);
		}
		public override void HandleCommentText(string text)
		{
			WriteEvent(3, ((XmlParser)this).IsSecurityBypassed(), text, null, null);
		}
		public override void HandleDeclarationText(string target, string data)
		{
			WriteEvent(6, ((XmlParser)this).IsSecurityBypassed(), target, data, null);
		}
		public override void HandleEvdeFenText(string text)
		{
			WriteEvent(7, ((XmlParser)this).IsSecurityBypassed(), text, null, null);
		}
		public override void OnError(int code, string message)
		{
		}
		protected internal virtual void WriteEvent(int kind, string position, string name, string text, string value)
		{
			DispatchEvent(kind, position, name, text, value);
		}
		/// <summary>
		/// Only position is written; kind and the other arguments are ignored by the base WriteRaw.
		/// </summary>
		protected internal virtual void DispatchEvent(int kind, string position, string name, string text, string value)
		{
			this.WriteRaw(kind, position);
		}
		protected internal virtual void WriteChars(char[] chars, int count, bool isLast)
		{
			int start = 0;
			if (state.Revision == 0L && count > 0)
			{
				if (chars[0] == 65279)
				{
					start++;
					count--;
				}
			}
			state.Revision = state.Revision + count;
			WriteChars(chars, start, count);
			if (isLast)
			{
				CloseOutput();
			}
		}
		protected internal virtual void WriteRaw(int kind, string text)
		{
			GetAttributeString(text);
		}
		/// <summary>
		/// ResetState closes the output file and zeroes the character count, so the next document
		/// starts a new file and its BOM check applies again. A final empty progress event is sent,
		/// and strict mode is then switched off, which stops the progress writes in
		/// GetAttributeString.
		/// </summary>
		protected internal virtual void CloseOutput()
		{
			EndElementNow();
			this.ResetState();
			ITransformOptions options = GetWriter();
			if (options != null && options.IsWriteToProgressEvent() && options.IsStrictMode())
			{
				bool[] flags = new bool[2];
				flags[0] = true;
				options.SetInputString("");
				options.UpdateProgress(-1, 2, flags);
				options.SetStrictMode(false);
			}
			if (state.Cursor != null)
			{
				state.Cursor.PassEmptyToNext(Depth);
			}
		}
		protected internal void ResetState()
		{
			if (state.buffer != null)
			{
				try
				{
					state.buffer.Close();
				}
				catch (Exception)
				{
				}
				state.buffer = null;
			}
			state.Revision = 0L;
		}
		/// <summary>
		/// With outputEnabled false nothing is written, but the listener is still notified.
		/// </summary>
		protected internal void GetAttributeString(string text)
		{
			if (outputEnabled)
			{
				// The target stream takes priority over every other destination, and the early
				// return also skips the listener call below.
				if (TargetStream != null)
				{
					try
					{
						TargetStream.WriteBytes(BufferHelper.UL(text));
						TargetStream.Flush();
					}
					catch (Exception e)
					{
						throw new OpmlException(ResultCode607, this.FormatWithOne("Failed to write XML to output stream \"{0}\".", OpmlException.GetErrorText(e)));
					}
					if (this.IsActive)
					{
						this.outputText.l(text);
					}
					return;
				}
				ITransformOptions options = GetWriter();
				if (options != null && options.IsWriteToProgressEvent() && options.IsStrictMode())
				{
					bool[] flags = new bool[2];
					flags[0] = false;
					options.SetInputString(text);
					options.UpdateProgress(-1, 2, flags);
				}
				if (state.Source.Q() > 0)
				{
					// The existence check runs only before the first write of a document (no
					// stream open yet), so an existing file is refused unless overwrite is set,
					// with code 111.
					if (state.buffer == null && !this.CanOverwrite() && new FileNode(state.Source.o()).IsAccessible())
					{
						throw new OpmlException(111, "OutputFile already exists and Overwrite is False.");
					}
					try
					{
						if (state.buffer == null)
						{
							state.buffer = new FileOutputStream(state.Source.o());
						}
						state.buffer.WriteBytes(BufferHelper.UL(text));
						state.buffer.Flush();
					}
					catch (Exception e)
					{
						// Closes the half-written output so the next write reopens the file.
						this.ResetState();
						throw new OpmlException(ResultCode607, FormatWithTwo("Failed to write XML to file \"{0}\": {1}.", state.Source.o(), OpmlException.GetErrorText(e)));
					}
					// With a target stream or output file, outputText collects a copy only when
					// full-document mode is on; without either, it always collects the text.
					if (this.IsActive)
					{
						this.outputText.l(text);
					}
				}
				else
				{
					this.outputText.l(text);
				}
			}
			if (state.Cursor != null)
			{
				state.Cursor.PassToNext(Depth, text);
			}
		}
	}

	internal sealed partial class RequestAdapter
	{
		/// <summary>
		/// Holds per-document output state shared by XmlOutputWriter: the output file path, the
		/// lazily opened output stream, the running count of characters parsed, the listener, and
		/// two flags that the accessors expose under other names.
		/// </summary>
		internal sealed class ParserState {
			internal ByteBuffer3 Source;
			internal bool IsDirty;
			internal bool IsPending;
			internal long Revision;
			internal IWriteListener Cursor;
			internal StreamAdapter buffer;
		}
	}
}
