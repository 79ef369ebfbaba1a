using System;
using System.IO;
using System.Text;

namespace Asn1Codec
{
    #region JsonStreamWriter

    /// <summary>
    /// Writes JSON text one token at a time. Every public Write method goes through Emit, which
    /// checks the action against the state of the innermost open container in scopes. Output goes
    /// to an owned file, to a caller stream, or to outputText. The class also wraps a
    /// JsonTextReader (navigator) that loads input, and it forwards messages to an optional log
    /// sink.
    /// </summary>
    internal sealed class JsonStreamWriter : ScriptSession, IMessageSink
    {
        public const int FormatNone = 0;
        public const int FormatIndented = 1;
        public const int FormatCompact = 2;

        /// <summary>
        /// These action numbers have the same values as the private token codes TokenBeginObject
        /// through TokenProperty below.
        /// </summary>
        public const int StartObjectAction = 0;
        public const int EndObjectAction = 1;
        public const int StartArrayAction = 2;

        public const int EndArrayAction = 3;
        public const int PropertyAction = 4;

        // Private members.
        private JsonTextReader navigator;
        /// <summary>
        /// Receives the output only when no output stream or output path is set. OpenOutput empties
        /// it at the start of each new document, so GetLevel returns just the latest document.
        /// </summary>
        private StringBuilder outputText;
        /// <summary>
        /// When not empty, LoadInputFile opens this file and uses it in place of inputStream.
        /// </summary>
        private string inputPath;
        private StreamAdapter inputStream;
        /// <summary>
        /// Decides whether a caller-supplied input stream is closed after LoadInputFile reads it.
        /// It is exposed as the CloseInputStreamAfterProcess setting.
        /// </summary>
        private bool closeInputStream;
        /// <summary>
        /// Copied by OpenOutput into the ownership flag for a caller-supplied output stream, so
        /// CloseOutputIfDone closes that stream after a complete document only when this is true.
        /// </summary>
        private bool closeOutputStream;
        private bool autoFlush;
        /// <summary>
        /// Holds the nesting, the per-container write state and the item counts that Emit uses to
        /// validate actions and to place commas.
        /// </summary>
        private ScopeStack scopes;

        // Tokens
        private const int TokenBeginObject = 0;
        private const int TokenEndObject = 1;
        private const int TokenBeginArray = 2;
        private const int TokenEndArray = 3;
        private const int TokenProperty = 4;
        private const int TokenString = 5;
        private const int TokenNumber = 6;
        private const int TokenBool = 7;
        private const int TokenNull = 8;
        private const int TokenRaw = 9;

        /// <summary>
        /// Holds the text input, the output path, the overwrite and ownership flags, the
        /// error-check path and the log sink, as the methods below use them.
        /// </summary>
        private SignatureCryptoHelper.y settings;

        /// <summary>
        /// Sets the defaults: empty paths and text, auto-flush on, and both close-stream options
        /// on.
        /// </summary>
        public JsonStreamWriter(object owner, object context) : base(context)
        {
            settings = new SignatureCryptoHelper.y();

            settings.s = "";
            outputText = new StringBuilder();
            inputPath = "";
            settings.W = "";
            base.s = false;
            settings.R = false;
            inputStream = null;
            arf = null;
            closeInputStream = true;
            closeOutputStream = true;
            settings.N = "";
            autoFlush = true;
            // scopes and navigator must exist before Reset is called below, because Reset uses
            // both.
            scopes = new ScopeStack();
            // If owner does not implement ILogSink, the sink stays null and every forwarded
            // message is dropped.
            if (owner is ILogSink)
            {
                settings.C = (ILogSink)owner;
            }
            navigator = new JsonTextReader(this, aqf);
            ((SessionBase)this).M.H("UTF-8");
            // A OpmlException from the first Reset is ignored, so construction still succeeds.
            try
            {
                Reset();
            }
            catch (OpmlException)
            {
            }
        }

        public bool GetHeaders()
        {
            return navigator.IsFlagSet();
        }

        public void SetEnabled(bool value)
        {
            navigator.SetTreeMode(value);
        }

        /// <summary>
        /// Returns the text that LoadInputFile parses when neither an input path nor an input
        /// stream is set.
        /// </summary>
        public string GetPasswordString()
        {
            return settings.s as string;
        }

        public void SetIndentString(string value)
        {
            settings.s = value;
        }

        /// <summary>
        /// Returns the text written so far when output goes to the in-memory buffer rather than to
        /// a stream.
        /// </summary>
        public string GetLevel()
        {
            return outputText.ToString();
        }

        public void ResetOutputText(string value)
        {
            // Replaces the buffer instead of appending to it, so earlier output is discarded.
            outputText = new StringBuilder();
            outputText.Append(value);
        }

        public string IsIndenting()
        {
            return inputPath;
        }

        public void SetInputPath(string value)
        {
            inputPath = value;
        }

        /// <summary>
        /// Returns the output file path. OpenOutput checks it at the start of the next document.
        /// </summary>
        public string ReadOutputBytes()
        {
            return settings.W;
        }

        /// <summary>
        /// Sets the output file path. A non-empty path wins over any output stream when the next
        /// document starts.
        /// </summary>
        public void WriteString(string value)
        {
            settings.W = value;
        }

        /// <summary>
        /// Returns the overwrite flag. When it is false, OpenOutput refuses to write to a file that
        /// already exists.
        /// </summary>
        public bool GetPrettyPrint()
        {
            return settings.l;
        }

        public void SetPrettyPrint(bool value)
        {
            settings.l = value;
        }

        public bool GetAutoFlush()
        {
            return autoFlush;
        }

        public void SetAutoFlush(bool value)
        {
            autoFlush = value;
        }

        public EntryList GetQuoteChar()
        {
            return (EntryList)navigator.GetChildren();
        }

        public EntryList IsFlagSet()
        {
            return new EntryList();
        }

        public string GetSignerCertificate()
        {
            return (string)(object)navigator.GetNodeText();
        }

        public void SetStoreName(string value)
        {
            if (!PemEncodingHelper.IsNullOrShort(value))
            {
                throw new OpmlException(SessionBase.r, "Not yet implemented.");
            }
        }

        public int GetDepth()
        {
            return navigator.GetPosition();
        }

        public string GetAlgorithm()
        {
            return settings.N as string;
        }

        /// <summary>
        /// Sets a path that LoadInputFile checks after parsing. If the parsed input contains that
        /// node, loading ends with an exception carrying the node's trailing text.
        /// </summary>
        public void SetNewLine(string value)
        {
            settings.N = value;
        }

        public string GetStringValue()
        {
            return (string)navigator.GetNodeValue();
        }

        public string EndAllElements()
        {
            return navigator.GetRawValue() as string;
        }

        public void SetValue(string value)
        {
            navigator.RequireNode(value);
        }

        public string GetKeyName()
        {
            return navigator.GetCurrentText() as string;
        }

        public string GetLastName()
        {
            return navigator.GetTrailingText() as string;
        }

        public void EnsureSupportedKey(string value)
        {
            if (!PemEncodingHelper.IsNullOrShort(value))
            {
                throw new OpmlException(SessionBase.r, "Not yet implemented.");
            }
        }

        public int GetNestingLevel()
        {
            return navigator.GetCompressionId();
        }

        public void SetNestingLevel(int value)
        {
            navigator.SetMode4(value);
        }

        /// <summary>
        /// Makes the same navigator call as the ShowXTextForComplexElement setting.
        /// </summary>
        public void SetFlagRaw(bool value)
        {
            navigator.SetSkipRoot(value);
        }

        /// <summary>
        /// Clears paths, text, options and the write state. An output stream the writer owns (a
        /// file it opened, or a given stream while closeOutputStream is set) is closed and dropped;
        /// a stream it does not own stays assigned.
        /// </summary>
        public void Reset()
        {
            settings.N = "";
            settings.s = "";
            outputText = new StringBuilder();
            inputPath = "";
            settings.W = "";
            settings.l = false;
            autoFlush = true;
            base.s = false;
            // A stream is closed here only when the writer owns it. Close errors are ignored, and
            // the field is dropped so it is not written again.
            if (settings.R && arf != null)
            {
                try
                {
                    arf.Close();
                }
                catch (IOException)
                {
                }
                arf = null;
            }
            settings.R = false;
            // The same navigator call runs at the start of LoadInputFile before new text is
            // appended.
            navigator.GetCompressionLevel();
            // Returns the root state to 0, so the next Write call opens output again and a
            // finished document no longer blocks writing.
            scopes.ResetScopes();
        }

        /// <summary>
        /// Reads the whole input into navigator. An input path is used first, then an input stream,
        /// then the stored text.
        /// </summary>
        public void LoadInputFile()
        {
            if (inputStream != null || !string.IsNullOrEmpty(inputPath))
            {
                try
                {
                    navigator.GetCompressionLevel();
                    if (!string.IsNullOrEmpty(inputPath))
                    {
                        // A stream opened from the input path always belongs to this writer, so it
                        // is closed in the finally block.
                        inputStream = new FileStreamReader(inputPath);
                        base.s = true;
                    }
                    else
                        base.s = closeInputStream;

                    TextReader reader = (TextReader)HashtableUtil.u(inputStream, ((SessionBase)this).M.i());
                    // Reads 131072 chars at a time, and each chunk is appended to navigator as its
                    // own string.
                    char[] buffer = new char[131072];
                    int count;
                    while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        navigator.AppendText(new string(buffer, 0, count));
                    }
                }
                catch (IOException e)
                {
                    // Only IOException is wrapped, as code 305. The message names inputPath, which
                    // is empty when the input came from a stream.
                    throw new OpmlException(305, "Can't read file \"" + inputPath + "\": " + OpmlException.GetErrorText(e));
                }
                finally
                {
                    // Runs on failure too. Setting inputStream to null stops a later call from
                    // reusing a closed stream, so that call falls back to the path or to the text.
                    if (base.s && inputStream != null)
                    {
                        try
                        {
                            inputStream.Close();
                        }
                        catch (IOException)
                        {
                        }
                        inputStream = null;
                    }
                }
            }
            else
            {
                navigator.AppendText(settings.s);
            }
            // Runs after the input is fully parsed, and after the stored text is appended when no
            // file or stream was used.
            if (!string.IsNullOrEmpty(settings.N) && navigator.HasNode(settings.N))
            {
                navigator.RequireNode(settings.N);
                throw new OpmlException(0, navigator.GetTrailingText());
            }
        }

        public void FlushOutput()
        {
            // A state of 4 occurs only at top level once a complete value has been written. By
            // then CloseOutputIfDone has already flushed, and arf is still set only for a stream
            // the writer did not own.
            if (scopes.GetState() != 4)
                throw new OpmlException(10232, "Invalid Action: Flush operation is not permitted in the current state.");

            if (arf != null)
            {
                try
                {
                    arf.Flush();
                }
                catch (IOException e)
                {
                    throw new OpmlException(304, OpmlException.GetErrorText(e));
                }
            }
        }

        public void FinishNotImplemented()
        {
            throw new OpmlException(SessionBase.r, "Not yet implemented.");
        }

        public void WriteBeginObject()
        {
            Emit("{", TokenBeginObject);
        }

        public void WriteEndObject()
        {
            Emit("}", TokenEndObject);
        }

        public void WriteBeginArray()
        {
            Emit("[", TokenBeginArray);
        }

        public void WriteEndArray()
        {
            Emit("]", TokenEndArray);
        }

        public void WritePropertyName(string name)
        {
            Emit(name, TokenProperty);
        }

        /// <summary>
        /// Maps the value type to a token. 2 becomes a quoted, escaped string; 3 a normalized
        /// number; 4 a bool; 5 null; and 0, 1, 6 or any other value a raw token written as given.
        /// </summary>
        public void WriteToken(string value, int valueType)
        {
            int token = TokenRaw;
            switch (valueType)
            {
                case 0:
                    token = TokenRaw;
                    break;
                case 1:
                    token = TokenRaw;
                    break;
                case 2:
                    token = TokenString;
                    break;
                case 3:
                    token = TokenNumber;
                    break;
                case 4:
                    token = TokenBool;
                    value = nsoftware.core.CHTTPContextWrapper.TrimString<string>(LocalFileTransfer.ToLowerText<string>(value, 719, '˃'), 'F', 111);
                    break;
                case 5:
                    // The value passed in is ignored, because Emit writes the literal null for
                    // this token.
                    token = TokenNull;
                    break;
                case 6:
                    token = TokenRaw;
                    break;
            }
            Emit(value, token);
        }

        /// <summary>
        /// Makes two Emit calls. The name moves the object to state 2, and the value moves it back
        /// to state 1.
        /// </summary>
        public void WritePropertyWithValue(string name, string value, int valueType)
        {
            WritePropertyName(name);
            WriteToken(value, valueType);
        }

        public void WriteRawValue(string value)
        {
            // The text is written unchanged, with no quoting or checking, and still counts as one
            // value.
            WriteToken(value, 6);
        }

        public void WriteBase64Value(string value)
        {
            throw new OpmlException(SessionBase.r, "Not yet implemented.");
        }

        public void WriteDateValue()
        {
            throw new OpmlException(SessionBase.r, "Not yet implemented.");
        }

        public void WriteGuidValue(string value)
        {
            throw new OpmlException(SessionBase.r, "Not yet implemented.");
        }

        public void SetInputStream(StreamAdapter stream)
        {
            inputStream = stream;
        }

        public void SetOutputStream(StreamAdapter stream)
        {
            // Used when the next document starts, unless an output path is set, in which case
            // OpenOutput replaces it with a new file stream.
            arf = stream;
        }

        public bool HasScope(string path)
        {
            return navigator.HasNode(path);
        }

        public bool IsNameValid(string path)
        {
            return navigator.TryMoveTo(path);
        }

        public int GetSymbolIndex(int index)
        {
            return navigator.GetJsonPath().V(index);
        }

        public string GetSymbolName(int index)
        {
            return navigator.GetJsonPath().Y(index) as string;
        }

        public int GetSymbolCount()
        {
            return navigator.GetJsonPath().Y();
        }

        /// <summary>
        /// Dispatches on the setting name. Each name either returns its current value as text or
        /// applies a new value, and applying returns the empty string. Names that are not listed go
        /// to the base class.
        /// </summary>
        protected internal override string ApplySetting(IConfigReader setting)
        {
            if (setting.X("CacheContent"))
            {
                if (setting.t())
                {
                    return NumberBlock.ToStringValue<object, object>("", navigator.GetIncludeValues(), 145, 212) as string;
                }
                else
                {
                    navigator.SetIncludeValues(setting.u());
                }
            }
            else
                if (setting.X("ReturnRawString"))
            {
                if (setting.t())
                {
                    // ReturnRawString is stored inverted: it is reported as the negation of
                    // IsArrayMode and applied as SetArrayMode of the negated value.
                    return NumberBlock.ToStringValue<object, object>("", !navigator.IsArrayMode(), 102, 35) as string;
                }
                else
                {
                    navigator.SetArrayMode(!setting.u());
                }
            }
            else
                if (setting.X("IgnoreExtraChars"))
            {
                if (setting.t())
                {
                    return NumberBlock.ToStringValue<object, object>("", navigator.GetOutputPath(), 926, 987) as string;
                }
                else
                {
                    navigator.SetPathMatched(setting.u());
                }
            }
            else
                if (setting.X("FireEventsOnBrackets"))
            {
                if (setting.t())
                {
                    return NumberBlock.ToStringValue<object, object>("", navigator.GetLevel(), 519, 578) as string;
                }
                else
                {
                    navigator.SetTrimValues(setting.u());
                }
            }
            else
                if (setting.X("XPathZeroBased"))
            {
                if (setting.t())
                {
                    return NumberBlock.ToStringValue<object, object>("", navigator.GetQuoteChar(), 61, 120) as string;
                }
                else
                {
                    navigator.SetAllowNulls(setting.u());
                }
            }
            else
                if (setting.X("TrackNameStackIndexes"))
            {
                if (setting.t())
                {
                    return NumberBlock.ToStringValue<object, object>("", navigator.GetBuffer(), 983, 914) as string;
                }
                else
                {
                    navigator.SetOverwrite(setting.u());
                }
            }
            else
                if (setting.X("FireEndElementBeforeStackUpdate"))
            {
                if (setting.t())
                {
                    return NumberBlock.ToStringValue<object, object>("", navigator.GetAlgorithm(), 353, 292) as string;
                }
                else
                {
                    navigator.SetActive(setting.u());
                }
            }
            else
                if (setting.X("StringProcessingOptions"))
            {
                if (setting.t())
                {
                    // Goes through GetNestingLevel and SetNestingLevel, the same calls the public
                    // accessors use.
                    return NumberBlock.ToStringValue<object, object>("", GetNestingLevel(), 115, 54) as string;
                }
                else
                {
                    SetNestingLevel(setting.C());
                }
            }
            else
                if (setting.X("XpathNotation"))
            {
                if (setting.t())
                {
                    return NumberBlock.ToStringValue<object, object>("", navigator.IsIndenting(), 205, 136) as string;
                }
                else
                {
                    navigator.SetDepth(setting.C());
                }
            }
            else
                if (setting.X("CloseInputStreamAfterProcess"))
            {
                if (setting.t())
                {
                    // Read by LoadInputFile when it decides whether to close a caller-supplied
                    // input stream.
                    return NumberBlock.ToStringValue<object, object>("", closeInputStream, 595, 534) as string;
                }
                else
                {
                    closeInputStream = setting.u();
                }
            }
            else
                if (setting.X("CloseOutputStreamAfterProcess"))
            {
                if (setting.t())
                {
                    // Read by OpenOutput only when output goes to a caller-supplied stream. An
                    // output file opened from a path is always closed.
                    return NumberBlock.ToStringValue<object, object>("", closeOutputStream, 1000, 941) as string;
                }
                else
                {
                    closeOutputStream = setting.u();
                }
            }
            else
                if (setting.X("ShowXTextForComplexElement"))
            {
                if (setting.t())
                {
                    // Concatenating a bool gives "True" or "False".
                    return string.Concat((object)"", (object)navigator.GetHeaders());
                }
                else
                {
                    navigator.SetSkipRoot(setting.u());
                }
            }
            else
            {
                return base.ApplySetting(setting);
            }

            return "";
        }

        public override void OnOpenChanged(bool value)
        {
            // The navigator is disposed before the base class handles the change.
            if (navigator != null)
            {
                navigator.Dispose();
            }

            base.OnOpenChanged(value);
        }

        /// <summary>
        /// This method and the Forward methods below do nothing when no log sink was supplied to
        /// the constructor.
        /// </summary>
        public override void ReportMessage(int code, string message)
        {
            if (settings.C != null)
            {
                settings.C.k(code, message);
            }
        }

        public void ForwardEntity(string text)
        {
            if (settings.C != null)
            {
                settings.C.r(text);
            }
        }

        public void ForwardDoctype(string text)
        {
            if (settings.C != null)
            {
                settings.C.S(text);
            }
        }

        public void ForwardComment(string text)
        {
            if (settings.C != null)
            {
                settings.C.V(text);
            }
        }

        public void ForwardEvdeFen(string text)
        {
            if (settings.C != null)
            {
                settings.C.U(text);
            }
        }

        /// <summary>
        /// WriteOutput calls this for every fragment before the fragment reaches the stream or the
        /// buffer.
        /// </summary>
        public void NotifyRaw(string text)
        {
            if (settings.C != null)
            {
                settings.C.D(text);
            }
        }

        /// <summary>
        /// Example, writing {"a":[1,2]}. BeginObject pushes an object in state 1. Property "a"
        /// writes "a": and sets state 2. BeginArray counts 1 in the object and pushes an array in
        /// state 3. 1 is written with a count of 0, so no comma. 2 sees a count of 1 and gets a
        /// comma first. EndArray pops, and the object goes from state 2 to 1. EndObject pops the
        /// last scope, so the root state becomes 4 and output closes.
        /// </summary>
        private void Emit(string value, int token)
        {
            bool isData = token >= TokenString && token <= TokenRaw;
            int state = scopes.GetState();
            ValidateAction(state, token);
            // The output target is chosen only when the first token of a document is written.
            if (state == 0)
            {
                OpenOutput();
            }
            // Adds a comma before a property when the object already holds a value, and before any
            // value or container in an array that already has items.
            if ((state == 1 && token == TokenProperty && scopes.GetCount() > 0) || (state == 3 && (isData || token == TokenBeginObject || token == TokenBeginArray) && scopes.GetCount() > 0))
            {
                WriteOutput(",");
            }
            switch (token)
            {
                case TokenBeginObject:
                    // A nested container counts as one item of its parent, so the parent's next
                    // member gets a comma.
                    if (scopes.HasScope())
                    {
                        scopes.IncrementCount();
                    }
                    scopes.PushScope(0);
                    scopes.SetState(1);
                    break;
                case TokenEndObject:
                    // Popping the last container sets the root state to 4.
                    scopes.PopScope();
                    break;
                case TokenBeginArray:
                    if (scopes.HasScope())
                    {
                        scopes.IncrementCount();
                    }
                    scopes.PushScope(1);
                    break;
                case TokenEndArray:
                    scopes.PopScope();
                    break;
                case TokenProperty:
                    // Property names are escaped and quoted, and the colon follows with no space.
                    value = "\"" + scopes.EscapeString(value) + "\":";
                    break;
                case TokenString:
                    value = "\"" + scopes.EscapeString(value) + "\"";
                    break;
                case TokenNumber:
                    value = scopes.FormatNumber(value);
                    break;
                case TokenBool:
                    // Any value other than true or false is rejected with code 10232 before it is
                    // written.
                    if (!XmlName.AreEqual<string, string>(value, "true", 353, 278) && !XmlName.AreEqual<string, string>(value, "false", 910, 1017))
                    {
                        throw new OpmlException(10232, "Bool values must be either 'true' or 'false'.");
                    }
                    break;
                case TokenNull:
                    value = "null";
                    break;
                case TokenRaw:
                    break;
            }
            WriteOutput(value);
            // After a value or a closing bracket, an empty stack means the document is complete
            // (state 4). Inside an object that was waiting for a value (state 2), the object
            // returns to state 1. Arrays stay in state 3.
            if (isData || token == TokenEndObject || token == TokenEndArray)
            {
                if (!scopes.HasScope())
                {
                    scopes.SetState(4);
                }
                else
                    if (scopes.GetState() == 2)
                {
                    scopes.SetState(1);
                }
            }
            if (token == TokenProperty)
            {
                scopes.SetState(2);
            }
            // Values are counted here. Containers were counted when they began.
            if (scopes.HasScope() && isData)
            {
                scopes.IncrementCount();
            }
            // A complete document is flushed, and the output is closed if the writer owns it.
            if (scopes.GetState() == 4)
            {
                CloseOutputIfDone();
            }
        }

        /// <summary>
        /// State 0 means nothing has been written at top level. State 1 is an object expecting a
        /// property or its end. State 2 is an object after a name, expecting a value. State 3 is an
        /// array expecting a value or its end. State 4 is a finished document, which accepts
        /// nothing until Reset.
        /// </summary>
        private void ValidateAction(int state, int token)
        {
            switch (state)
            {
                case 0:
                    if (token == TokenEndObject || token == TokenEndArray || token == TokenProperty)
                    {
                        throw new OpmlException(10232, "Invalid Action: EndObject, EndArray and Property operations are not permitted in the current state.");
                    }
                    break;
                case 1:
                    if (!(token == TokenProperty || token == TokenEndObject))
                    {
                        throw new OpmlException(10232, "Invalid Action: Only properties may be written in the current state.");
                    }
                    break;
                case 2:
                    if (token == TokenEndObject || token == TokenEndArray || token == TokenProperty)
                    {
                        throw new OpmlException(10232, "Invalid Action: EndObject, EndArray and Property operations are not allowed in the current state.");
                    }
                    break;
                case 3:
                    if (token == TokenEndObject || token == TokenProperty)
                    {
                        throw new OpmlException(10232, "Invalid Action: EndObject and Property operations are not allowed in the current state.");
                    }
                    break;
                case 4:
                    throw new OpmlException(10232, "Invalid Action: Data cannot be written in the current state.");
            }
        }

        /// <summary>
        /// Chooses the target in this order: a new file from the output path (always owned), then
        /// the given stream (owned only if closeOutputStream is set), then the in-memory buffer.
        /// </summary>
        private void OpenOutput()
        {
            if (arf != null || !string.IsNullOrEmpty(settings.W))
            {
                try
                {
                    if (!string.IsNullOrEmpty(settings.W))
                    {
                        // With overwrite off, an existing file raises an IOException, which is
                        // reported as code 305.
                        if (!settings.l && File.Exists(settings.W))
                        {
                            throw new IOException("File already exists.");
                        }
                        arf = new FileOutputStream(settings.W);
                        settings.R = true;
                    }
                    else
                    {
                        settings.R = closeOutputStream;
                    }
                }
                catch (IOException e)
                {
                    throw new OpmlException(305, "Cannot write file \"" + settings.W + "\": " + OpmlException.GetErrorText(e));
                }
            }
            else
            {
                // Only the buffer path clears earlier text. Stream output is never truncated here.
                outputText.Length = 0;
            }
        }

        private void WriteOutput(string text)
        {
            NotifyRaw(text);
            if (arf != null)
            {
                try
                {
                    // The text is encoded to bytes before it is written. On failure the message
                    // names settings.W, which is empty for a caller-supplied stream.
                    arf.Write(PemEncodingHelper.EncodeWithCharset(text, ((SessionBase)this).M.V()));
                }
                catch (IOException e)
                {
                    throw new OpmlException(305, "Cannot write file \"" + settings.W + "\": " + OpmlException.GetErrorText(e));
                }
            }
            else
            {
                outputText.Append(text);
            }
        }

        /// <summary>
        /// Flushes even a stream the writer does not own, ignoring errors, but closes and drops
        /// only an owned one. A stream that is not owned stays assigned, so after Reset the next
        /// document goes to it again.
        /// </summary>
        private void CloseOutputIfDone()
        {
            if (arf != null)
            {
                try
                {
                    arf.Flush();
                }
                catch (IOException)
                {
                }
            }
            if (settings.R && arf != null)
            {
                try
                {
                    arf.Close();
                }
                catch (IOException)
                {
                }
                arf = null;
            }
        }

        internal static void FlushResponseBuffer<T0>(T0 request, bool finalFlush, int key, char check) where T0 : System.Web.HttpWorkerRequest
        {
            request.FlushResponse(finalFlush);
        }
    }

    #endregion

    #region ContainerState

    /// <summary>
    /// Kind 0 is an object and kind 1 is an array, as Emit pushes them. An object starts in state 1
    /// and an array in state 3. ItemCount counts the members written so far.
    /// </summary>
    internal sealed class ContainerState
    {
        public int Kind = 0;
        public int ItemCount = 0;
        public int State = 1;

        public ContainerState(int kind)
        {
            Kind = kind;
            if (kind == 1)
            {
                State = 3;
            }
        }

        internal static bool IsSurrogatePair(char high, char low, short key, char check)
        {
            return char.IsSurrogatePair(high, low);
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct StateSlot { internal RandomAccessStream Stream; }
    }
    #endregion

    #region ScopeStack

    /// <summary>
    /// A stack of ContainerState in frames, with current caching the top entry. When the stack is
    /// empty, the root state takes the place of a container's state: 0 before any output and 4
    /// after a complete value.
    /// </summary>
    internal sealed class ScopeStack
    {
        private EntryList frames;
        private StringBuilder builder;
        private ContainerState current;
        private Support.ParseState rootState;

        public void PushScope(int kind)
        {
            // Any other kind is ignored, and nothing is pushed.
            if (kind == 0 || kind == 1)
            {
                frames.Add(new ContainerState(kind));
                current = (ContainerState)frames.GetItemAt(frames.ItemCount() - 1);
            }
        }

        /// <summary>
        /// Does nothing on an empty stack. Removing the last entry marks the document complete.
        /// </summary>
        public void PopScope()
        {
            if (frames.ItemCount() > 0)
            {
                frames.RemoveAtIndex(frames.ItemCount() - 1);
                current = (frames.ItemCount() > 0) ? (ContainerState)frames.GetItemAt(frames.ItemCount() - 1) : null;
                if (current == null)
                {
                    rootState.k = 4;
                }
            }
        }

        /// <summary>
        /// Requires an open container. Emit calls this only after HasScope, and it calls GetCount
        /// only after confirming state 1 or 3, which only containers hold.
        /// </summary>
        public void IncrementCount()
        {
            current.ItemCount++;
        }

        public int GetCount()
        {
            return current.ItemCount;
        }

        public bool HasScope()
        {
            return current != null;
        }

        /// <summary>
        /// Returns to the initial root state 0 with no containers.
        /// </summary>
        public void ResetScopes()
        {
            frames.Clear();
            current = null;
            rootState.k = 0;
        }

        public int GetState()
        {
            if (current == null)
            {
                return rootState.k;
            }
            else
            {
                return current.State;
            }
        }

        /// <summary>
        /// Writes to the innermost container or, when the stack is empty, to the root state.
        /// </summary>
        public void SetState(int state)
        {
            if (current != null)
            {
                current.State = state;
            }
            else
            {
                rootState.k = state;
            }
        }

        /// <summary>
        /// Normalizes a number's leading zeros. An empty parse is returned as is. Example "-007": a
        /// '-' sets the sign, the zeros are skipped, and the scan stops at the '7'. Example "-0.5":
        /// the scan reaches '.', then steps back one so the zero before the point is kept. Example
        /// "000" or "-0": only '-' and '0' are found, so the result is "0" without a sign.
        /// </summary>
        public string FormatNumber(string value)
        {
            builder.Length = 0;
            ByteBuffer2 number = new ByteBuffer2();
            number.i(value);
            number.f();
            if (number.S() == 0)
            {
                return (string)(object)number.Q();
            }
            bool negative = false;
            bool allZero = true;
            int index = 0;
            while (allZero && index < number.S())
            {
                char c = number.jL(index);
                if (c == '-')
                {
                    negative = true;
                }
                else if (c != '0')
                {
                    allZero = false;
                    if (c == '.' || c == 'e' || c == 'E')
                    {
                        index--;
                    }
                    if (index < 0)
                    {
                        index = 0;
                    }
                    break;
                }
                index++;
            }
            if (allZero)
            {
                builder.Append("0");
                return builder.ToString();
            }
            else
            {
                if (negative)
                {
                    builder.Append('-');
                }
                builder.Append(number.jd(index));
                return builder.ToString();
            }
        }

        /// <summary>
        /// Shares builder with FormatNumber. Both clear it first and return a new string, so their
        /// results do not interfere.
        /// </summary>
        public string EscapeString(string value)
        {
            builder.Length = 0;
            string hex = "0123456789ABCDEF";
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // A quote, backslash or forward slash gets a backslash before it and is then
                // appended unchanged by the last branch.
                if (c == '"' || c == '\\' || c == '/')
                {
                    builder.Append('\\');
                }
                if (c == '\b')
                {
                    builder.Append("\\b");
                }
                else if (c == '\f')
                {
                    builder.Append("\\f");
                }
                else if (c == '\n')
                {
                    builder.Append("\\n");
                }
                else if (c == '\r')
                {
                    builder.Append("\\r");
                }
                else if (c == '\t')
                {
                    builder.Append("\\t");
                }
                else if ((c & 0xFFFF) < 32 || ((c & 0xFFFF) > 126 && (c & 0xFFFF) < 255))
                {
                    builder.Append("\\u00");
                    builder.Append(hex[(c & 0xFF) >> 4]);
                    builder.Append(hex[c & 0x0F]);
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        public ScopeStack()
        {
            // A new stack starts at root state 0, so the first token opens the output.
            rootState = new Support.ParseState();
            frames = new EntryList();
            builder = new StringBuilder();
            current = null;
            rootState.k = 0;
        }
    }

    #endregion
}
