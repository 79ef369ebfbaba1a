/*
 * Parses JSON text incrementally: AppendText adds each chunk to content and calls ProcessChar
 * until the new characters are consumed. ProcessChar is a character state machine over state, with
 * containerStack tracking open objects and arrays, and it reports raw gaps, value text, names and
 * end markers to an optional ITextSink through the Notify methods. When buildTree is off, names
 * and end markers go through the nameStack. When it is on, a PathNode tree is built instead, and
 * FindNode, SelectNode and the GetCurrentNode accessors query it with slash-separated or
 * JSONPath-style paths. Options are plain fields read during parsing, so they need to be set
 * before the first AppendText.
 */
namespace Asn1Codec
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.Versioning;
    using System.Text;
    using MelmeTro;
    using MelmeTro.Formatters;

    /// <summary>
    /// IsAbsoluteTimeout and IsWindowsPlatform reset parse progress, the stored path and the error,
    /// but keep every option flag, so one configured reader can parse several documents in turn.
    /// </summary>
    internal sealed class JsonTreeReader : ScriptSession
    {
        public const int ErrorCodeBase = 10000;

        public const int ErrorCodeLimit = 10231;

        public const int InvalidJsonError = 10232;

        public const int InvalidXPathError = 10233;

        public const int DomUnavailableError = 10234;

        public const int DefaultBufferSize = 16;

        public const int ModeNone5 = 0;

        public const int ModeFlagA = 1;

        public const int ModeFlagB = 2;

        public const int ModeFlagAB = 3;

        public const int ModeFlagC = 4;

        public const int ModeFlagAC = 5;

        private const int PathModeAuto = 0;

        private const int PathModeXPath = 1;

        private const int PathModeJsonPath = 2;

        /// <summary>
        /// Values of the state field. StateObject and StateArray are also the values pushed on
        /// containerStack, so a closing bracket can be checked against the container it closes.
        /// </summary>
        private const int StateStart = 0;

        private const int StateRoot = 1;

        private const int StateObject = 2;

        private const int StateArray = 3;

        private const int StateObjectStart = 4;

        private const int StateValueStart = 5;

        private const int StateKey = 6;

        private const int StateString = 7;

        private const int StateNumber = 8;

        private const int StateLiteral = 9;

        private const int StateColon = 10;

        private const int StateAfterValue = 11;

        private const int StateDone = 13;

        /// <summary>
        /// Bit flags stored in CharClasses, so StateNumber and StateLiteral can test "whitespace or
        /// delimiter" with one mask.
        /// </summary>
        private const int CharWhitespace = 1;

        private const int CharNumber = 2;

        private const int CharDelimiter = 4;

        private const int CharOther = 8;

        protected internal const int KindObject = 0;

        protected internal const int KindArray = 1;

        protected internal const int KindValue = 2;

        protected internal const int KindProperty = 3;

        /// <summary>
        /// Kinds for FlushToken: TokenText sends decoded value text to the sink and to the node
        /// buffer, TokenValue sends the raw text skipped between tokens, and TokenName pushes an
        /// object key.
        /// </summary>
        private const int TokenText = 0;

        private const int TokenValue = 1;

        private const int TokenName = 2;

        private const string ObjectOpen = "{";

        private const string ObjectClose = "}";

        private const string ArrayOpen = "[";

        private const string ArrayClose = "]";

        private const string RootName = "json";

        /// <summary>
        /// In tree mode, the node being filled. It is a member or element node while its value is
        /// parsed, and its parent again after EndNode. After a complete document it is the root
        /// node named by RootName.
        /// </summary>
        protected internal PathNode ContainerNode;

        /// <summary>
        /// Node picked by SelectNode. Relative paths in FindNode start here, and the GetCurrentNode
        /// accessors read it.
        /// </summary>
        protected internal PathNode CurrentNode;

        /// <summary>
        /// Index in content of the next character to read, so position - 1 is the character
        /// ProcessChar has just taken.
        /// </summary>
        private int position;

        /// <summary>
        /// Derived from bit 1 of mode in SetMode; DecodeText then strips one surrounding quote at
        /// each end.
        /// </summary>
        private bool trimQuotes;

        /// <summary>
        /// Only PathModeJsonPath changes behaviour, in IsJsonPath; any other value lets the path
        /// text decide.
        /// </summary>
        private int pathMode;

        private bool buildTree;

        /// <summary>
        /// Last character handled by ProcessChar. The '}' and ']' cases use it to spot an empty
        /// container or a trailing comma, where a member or element node was opened but never
        /// ended.
        /// </summary>
        private char lastChar;

        private bool emitting;

        private ITextSink sink;

        /// <summary>
        /// One StateObject or StateArray entry per open container. An empty stack after a close
        /// moves the parser to StateDone.
        /// </summary>
        private IntStack containerStack;

        /// <summary>
        /// Created by the first BeginContainer when not in tree mode, and null before that and
        /// after ResetState.
        /// </summary>
        private StringStack nameStack;

        private int state;

        private string content;

        /// <summary>
        /// Path of the node last selected by SelectNode, returned by GetStoredText.
        /// </summary>
        private string storedText;

        private int mode;

        private bool unescape;

        /// <summary>
        /// Set when the document opens with '('. StateDone then accepts exactly one ')'.
        /// </summary>
        private bool inPadding;

        /// <summary>
        /// Set when the top-level value is not an object or array, so a closing quote ends the
        /// whole parse.
        /// </summary>
        private bool rootIsValue;

        /// <summary>
        /// When true, StateDone ignores trailing non-whitespace instead of throwing
        /// InvalidJsonError.
        /// </summary>
        private bool allowTrailing;

        private bool reportStructure;

        private bool pathOption;

        /// <summary>
        /// When true, content keeps the whole input, so stored node offsets stay valid. When false,
        /// AppendText drops consumed text and those offsets no longer index content.
        /// </summary>
        private bool cacheContent;

        private bool trackArrayIndex;

        /// <summary>
        /// Looked up only for character codes below 128; every other character is treated as
        /// CharOther.
        /// </summary>
        private static readonly int[] CharClasses = new int[]{8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1, 8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8};

        /// <summary>
        /// A sink that does not implement ITextSink leaves this.sink null, which turns every Notify
        /// method and OnErrorReported into a no-op. Defaults keep content whole (cacheContent) and
        /// make SelectNode store canonical node paths (HasMatched).
        /// </summary>
        public JsonTreeReader(object sink, object owner) : base(owner)
        {
            this.containerStack = new IntStack();
            this.nameStack = null;
            this.ContainerNode = null;
            this.CurrentNode = null;
            this.position = 0;
            this.state = StateStart;
            this.content = null;
            this.storedText = "";
            this.MatchEnd = 0;
            this.mode = 0;
            this.trimQuotes = false;
            this.unescape = false;
            this.pathMode = PathModeAuto;
            this.buildTree = false;
            this.HasMatched = true;
            this.lastChar = '\0';
            this.inPadding = false;
            this.rootIsValue = false;
            this.allowTrailing = false;
            this.reportStructure = false;
            this.pathOption = false;
            this.cacheContent = true;
            this.trackArrayIndex = false;
            this.emitting = false;
            this.IsPaused = false;
            this.sink = null;
            if (sink is ITextSink)
            {
                this.sink = (ITextSink) sink;
            }

            this.ResetState();
        }

        /// <summary>
        /// Clears parse progress only: options and storedText are untouched. nameStack and
        /// ContainerNode go back to null, so the next BeginContainer creates a fresh root.
        /// </summary>
        private void ResetState()
        {
            this.lastChar = '\0';
            this.MatchEnd = 0;
            this.position = 0;
            this.state = StateStart;
            this.inPadding = false;
            this.rootIsValue = false;
            this.containerStack.Reset();
            this.nameStack = null;
            this.MatchIndex = 1;
            this.content = null;
            this.ContainerNode = null;
            this.CurrentNode = null;
            this.SetCharset("utf-8");
        }

        /// <summary>
        /// Full reset before reusing the reader: parse state through ResetState, plus the stored
        /// path and the error.
        /// </summary>
        public void IsAbsoluteTimeout()
        {
            this.ResetState();
            this.storedText = "";
            this.SetError(null);
        }

        /// <summary>
        /// Same effect as IsAbsoluteTimeout.
        /// </summary>
        public void IsWindowsPlatform()
        {
            this.IsAbsoluteTimeout();
        }

        /// <summary>
        /// Handles the CacheContent property here. One branch reports the current cacheContent
        /// value as text through IsNormalizing; the other stores a new value through
        /// SetNormalizeText and returns an empty string. Any other property is passed to the base
        /// class.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader config)
        {
            if (config.r("CacheContent"))
            {
                if (config.i())
                {
                    return ColumnVisitor.ConcatToString<object, object>("", this.IsNormalizing(), 394, 454);
                }

                this.SetNormalizeText(config.a());
                return "";
            }

            return base.ApplyConfigProperty(config);
        }

        /// <summary>
        /// Reports buildTree, the tree-building switch set by SetBuildTree.
        /// </summary>
        public bool IsRunningOnMono()
        {
            return this.buildTree;
        }

        public void SetBuildTree(bool value)
        {
            this.buildTree = value;
        }

        /// <summary>
        /// Sets cacheContent, which decides in AppendText whether consumed input is kept.
        /// </summary>
        public void SetNormalizeText(bool value)
        {
            this.cacheContent = value;
        }

        /// <summary>
        /// True only when mode is exactly ModeFlagAB (3); a mode of 7 also sets both decoding flags
        /// but returns false here.
        /// </summary>
        public bool IsArrayMode()
        {
            return this.mode == ModeFlagAB;
        }

        /// <summary>
        /// true selects mode 3 (trim quotes and unescape); false selects 0 (raw tokens).
        /// </summary>
        public void SetSynchronizeEvents(bool value)
        {
            this.SetMode(value ? ModeFlagAB : ModeNone5);
        }

        public int GetThreadUICulture()
        {
            return this.mode;
        }

        /// <summary>
        /// Bit 1 sets trimQuotes and bit 2 sets unescape. Any non-zero mode also routes tokens
        /// through DecodeText: for example ModeFlagC (4) sets neither flag, so DecodeText returns
        /// text unchanged, while ModeFlagAC (5) only strips quotes.
        /// </summary>
        public void SetMode(int value)
        {
            this.mode = value;
            this.trimQuotes = (this.mode & 1) == 1;
            this.unescape = (this.mode & 2) == 2;
        }

        public int GetPollInterval()
        {
            return this.pathMode;
        }

        /// <summary>
        /// Sets pathMode, which IsJsonPath reads.
        /// </summary>
        public void SetDepth(int value)
        {
            this.pathMode = value;
        }

        public bool GetThreadCulture()
        {
            return this.allowTrailing;
        }

        /// <summary>
        /// Sets allowTrailing: true lets StateDone accept trailing non-whitespace after the
        /// document.
        /// </summary>
        public void SetStrictMode(bool value)
        {
            this.allowTrailing = value;
        }

        public bool IsSkipMode()
        {
            return this.reportStructure;
        }

        /// <summary>
        /// Sets reportStructure. When true, the nameStack receives "{" and "[" markers for
        /// containers; when false, it gets one "" entry per array element.
        /// </summary>
        public void SetSkipMode(bool value)
        {
            this.reportStructure = value;
        }

        public bool UpdateDeadline()
        {
            return this.trackArrayIndex;
        }

        /// <summary>
        /// Sets trackArrayIndex. PushName then gives each pushed name a counter, -1 for "[" and 0
        /// otherwise, and array elements increment the "[" counter, so the first element sees 0.
        /// </summary>
        public void SetEscaped(bool value)
        {
            this.trackArrayIndex = value;
        }

        public bool IsCommentAllowed()
        {
            return this.pathOption;
        }

        /// <summary>
        /// Sets pathOption, which is passed to ResolvePath for slash-separated paths.
        /// </summary>
        public void SetCommentAllowed(bool value)
        {
            this.pathOption = value;
        }

        public bool IsEmitting()
        {
            return this.emitting;
        }

        /// <summary>
        /// Sets emitting, which decides whether PopName calls NotifyKey before popping (and only
        /// when the stack is used) or once after.
        /// </summary>
        public void SetEmitting(bool value)
        {
            this.emitting = value;
        }

        public bool IsFinished()
        {
            return this.IsPaused;
        }

        /// <summary>
        /// Sets IsPaused, which GetNodeValueText checks before reading a value straight from
        /// content.
        /// </summary>
        public void SetFinished(bool value)
        {
            this.IsPaused = value;
        }

        public bool IsNormalizing()
        {
            return this.cacheContent;
        }

        /// <summary>
        /// Without a tree, this reads the nameStack marker, so a container must already have been
        /// parsed. With a tree, it reads the mark of the selected node, else of ContainerNode, and
        /// throws InvalidXPathError when neither exists.
        /// </summary>
        public int GetNodeIndex()
        {
            if (!this.buildTree)
            {
                return this.nameStack.GetMarker();
            }

            if (this.CurrentNode != null)
            {
                return this.CurrentNode.GetMark();
            }

            if (this.ContainerNode != null)
            {
                return this.ContainerNode.GetMark();
            }

            throw new OpmlException(InvalidXPathError, "Invalid XPath.");
        }

        /// <summary>
        /// Empty list, not null, when nothing is selected.
        /// </summary>
        public EntryList GetCurrentNodeValue()
        {
            if (this.CurrentNode == null)
            {
                return new EntryList();
            }

            return this.CurrentNode.CloneSiblings();
        }

        public string GetCurrentNodeText()
        {
            if (this.CurrentNode == null)
            {
                return "";
            }

            return this.CurrentNode.GetKey();
        }

        /// <summary>
        /// Key of the selected node's parent, or "" at the root or with no selection.
        /// </summary>
        public string GetCurrentNodeTextValue()
        {
            if (this.CurrentNode != null && this.CurrentNode.GetParent() != null)
            {
                return this.CurrentNode.GetParent().GetKey();
            }

            return "";
        }

        public int GetCurrentNodeCount()
        {
            if (this.CurrentNode == null)
            {
                return 0;
            }

            return this.CurrentNode.CountChildren();
        }

        /// <summary>
        /// Only tests the path and leaves CurrentNode alone. Null, empty and the self path ("@" for
        /// JSONPath, "." otherwise) give false, as does a missing tree, instead of the exception
        /// SelectNode would throw.
        /// </summary>
        public bool CheckPathExists(string path)
        {
            bool jsonPath = this.IsJsonPath(path);
            if (path == null || MelmeTro.unauth_rst.StringsEqual<string, string>(path, "", 891, 774) || MelmeTro.unauth_rst.StringsEqual<string, string>(path, jsonPath ? "@" : ".", 36, 89))
            {
                return false;
            }

            if (this.ContainerNode == null)
            {
                return false;
            }

            return this.FindNode(path, jsonPath) != null;
        }

        public string GetStoredText()
        {
            return this.storedText;
        }

        /// <summary>
        /// Self and empty paths are accepted without lookup. Any other path must resolve, or
        /// InvalidXPathError is thrown. A missing tree surfaces as SelectNode's
        /// DomUnavailableError.
        /// </summary>
        public void ValidatePath(string path)
        {
            bool jsonPath = this.IsJsonPath(path);
            if (path != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(path, "", 334, 307) && !MelmeTro.unauth_rst.StringsEqual<string, string>(path, jsonPath ? "@" : ".", 340, 297))
            {
                if (!this.SelectNode(path, jsonPath))
                {
                    throw new OpmlException(InvalidXPathError, "Invalid XPath.");
                }
            }
        }

        /// <summary>
        /// Like SelectNode, except a missing tree gives false instead of throwing.
        /// </summary>
        public bool TryMoveTo(string path)
        {
            bool jsonPath = this.IsJsonPath(path);
            if (path == null || MelmeTro.unauth_rst.StringsEqual<string, string>(path, "", 1003, 918) || MelmeTro.unauth_rst.StringsEqual<string, string>(path, jsonPath ? "@" : ".", 1023, 898))
            {
                return false;
            }

            if (this.ContainerNode == null)
            {
                return false;
            }

            return this.SelectNode(path, jsonPath);
        }

        /// <summary>
        /// Always treats the path as slash-separated, and throws DomUnavailableError if no tree was
        /// built.
        /// </summary>
        public bool TrySelect(string path)
        {
            return this.SelectNode(path, false);
        }

        /// <summary>
        /// On success, moves CurrentNode and records storedText. On failure, leaves both unchanged
        /// and returns false. Self and empty paths are rejected before the tree is checked.
        /// </summary>
        public bool SelectNode(string path, bool jsonPath)
        {
            if (path == null || MelmeTro.unauth_rst.StringsEqual<string, string>(path, "", 444, 449) || MelmeTro.unauth_rst.StringsEqual<string, string>(path, jsonPath ? "@" : ".", 1018, 903))
            {
                return false;
            }

            if (this.ContainerNode == null)
            {
                throw new OpmlException(DomUnavailableError, "DOM tree unavailable (set BuildDOM to true and reparse).");
            }

            PathNode node = this.FindNode(path, jsonPath);
            if (node != null)
            {
                this.CurrentNode = node;
                // With HasMatched set, the node's own path (GetPath) is stored, so relative input
                // is saved in a canonical form; otherwise the caller's text is stored unchanged.
                if (this.HasMatched)
                {
                    this.storedText = node.GetPath(jsonPath);
                }
                else
                {
                    this.storedText = path;
                }
            }

            return node != null;
        }

        public PathNode SelectSingleNode(string path)
        {
            return this.FindNode(path, false);
        }

        /// <summary>
        /// Resolves without moving the selection. A path starting with "$" (JSONPath) or "/" (slash
        /// style), or any path when nothing is selected yet, starts at the root in ContainerNode;
        /// other paths are relative to CurrentNode. A path with no tokens returns the starting node
        /// itself, and a missing start node gives null.
        /// </summary>
        public PathNode FindNode(string path, bool jsonPath)
        {
            bool fromRoot;
            PathNode node = this.CurrentNode;
            if (jsonPath)
            {
                PathParser parser = new PathParser();
                parser.SetPath(path);
                fromRoot = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(path, "$", 332, 356) || this.CurrentNode == null;
                if (fromRoot)
                {
                    node = this.ContainerNode;
                }

                if (parser.HasNext() && node != null)
                {
                    node = node.ResolveQuery(parser);
                }
            }
            else
            {
                fromRoot = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(path, "/", 230, 206) || this.CurrentNode == null;
                // Splits on "/", so "/a/b" and "a/b" yield the same tokens; fromRoot tells
                // ResolvePath which form was used.
                StringTokenizer tokenizer = new StringTokenizer(path, "/");
                if (fromRoot)
                {
                    node = this.ContainerNode;
                }

                if (tokenizer.HasMoreTokens() && node != null)
                {
                    node = node.ResolvePath(tokenizer, fromRoot, this.pathOption);
                }
            }

            return node;
        }

        /// <summary>
        /// Returns the node's text between its ArrayIndex and Revision offsets. This is only
        /// meaningful when cacheContent kept those offsets valid, so "" is returned otherwise.
        /// </summary>
        public string GetCurrentNodeRaw()
        {
            if (this.CurrentNode != null && this.cacheContent)
            {
                return this.GetSubstring(this.CurrentNode.ArrayIndex, this.CurrentNode.Revision);
            }

            return "";
        }

        public string GetSubstring(int start, int end)
        {
            return BufferHelper.o(this.content, start, end);
        }

        /// <summary>
        /// Normally returns the text that FlushToken collected in the node's Buffer.
        /// </summary>
        public string GetNodeValueText()
        {
            if (this.CurrentNode == null)
            {
                return "";
            }

            // For a node whose buffer is empty but whose value start (SiblingIndex) lies past its
            // ArrayIndex, and only when IsPaused and cacheContent are both set, the value is read
            // from content between SiblingIndex and Revision.
            if (this.IsPaused && this.cacheContent && this.CurrentNode.Buffer.Length <= 0 && this.CurrentNode.SiblingIndex > this.CurrentNode.ArrayIndex)
            {
                return BufferHelper.o(this.content, this.CurrentNode.SiblingIndex, this.CurrentNode.Revision);
            }

            return this.CurrentNode.Buffer.ToText();
        }

        /// <summary>
        /// Gives the live nameStack, not a copy; it is null until a container has been parsed
        /// without a tree.
        /// </summary>
        public StringStack GetCurrentFrame()
        {
            return this.nameStack;
        }

        /// <summary>
        /// Feeds the next chunk. A chunk may end inside any token: the states return at the end of
        /// content and keep state, MatchIndex and the escape counter, so the following AppendText
        /// resumes where parsing stopped.
        /// </summary>
        public void AppendText(string text)
        {
            if (this.content == null)
            {
                this.content = text;
            }
            else if (this.cacheContent)
            {
                // With cacheContent, the chunk is appended to everything read so far, so all
                // stored offsets remain valid.
                this.content = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.content, text, 848, 'ͩ');
            }
            else
            {
                // Without cacheContent, content is rebuilt from the unconsumed tail starting at
                // MatchIndex - 1 plus the new chunk. MatchIndex and position are rebased onto this
                // shorter string, which is why node offsets cannot be trusted in this mode.
                StringBuilder builder = new StringBuilder();
                MelmeTro.Formatters.json_count.l<string, StringBuilder>(builder, BufferHelper.Substring2(this.content, this.MatchIndex - 1), 1, 77);
                this.MatchIndex = 1;
                this.position = ItemForwarder.s<StringBuilder>(builder, 'ô', 216);
                MelmeTro.Formatters.json_count.l<string, StringBuilder>(builder, text, 730, 662);
                this.content = ValueHelper2.ConvertToString<object>(builder, 'ƅ', 422);
            }

            // Stop offset is the current position plus the chunk length. Each ProcessChar call
            // advances position at least once, so the loop ends even when a state returns early.
            int end = this.position + ValueHelper.MeasureStringLength<string>(text, 791, 770);
            while (end > this.position)
            {
                this.ProcessChar();
            }
        }

        /// <summary>
        /// Handles one step. It reads the character at position and advances past it; the switch
        /// may read further characters, or step back with position-- so the current character is
        /// handled again by the next state. The early returns at end of input skip the final
        /// lastChar update.
        /// </summary>
        private void ProcessChar()
        {
            char c = ColumnVisitor.ReadCharAt<string>(this.content, this.position, 'Þ', '±');
            int charClass = CharOther;
            // Non-ASCII characters keep CharOther and never index the table.
            if (c < 128)
            {
                charClass = CharClasses[c];
            }

            this.position++;
            switch (this.state)
            {
            case StateStart:
            case StateRoot:
                // A byte-order mark is skipped while still in StateStart. A leading '(' opens
                // padding that StateDone later closes.
                if (this.state == StateStart)
                {
                    if (c == '\uFEFF')
                    {
                        break;
                    }

                    this.state = StateRoot;
                    if (c == '(')
                    {
                        this.inPadding = true;
                        this.MatchIndex = this.position;
                        break;
                    }
                }

                // Hitting the end of content here returns without changing state, so whitespace
                // split across chunks is resumed in StateRoot.
                while (charClass == CharWhitespace)
                {
                    if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 628, 609))
                    {
                        return;
                    }

                    c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, 'Ȓ', 'ɽ');
                    charClass = c < 128 ? CharClasses[c] : CharOther;
                }

                // Reports the text skipped before the first significant character, if there is
                // any, as a raw value.
                this.FlushToken(TokenValue);
                switch (c)
                {
                case '{':
                    this.BeginContainer(true, StateObject);
                    break;
                case '[':
                    this.BeginContainer(true, StateArray);
                    break;
                // Scalar top-level value: MatchIndex is moved back onto its first character, and
                // rootIsValue makes the end of that value end the document.
                default:
                    this.rootIsValue = true;
                    this.MatchIndex = this.position - 1;
                    if (c == '"')
                    {
                        this.state = StateString;
                    }
                    else if (charClass == CharNumber)
                    {
                        // At the end of content, position is pushed one past the length so
                        // CurrentToken, which stops at position - 1, includes the last digit. For
                        // example, with a two-character number at the end of a two-character
                        // content: after both are read, position 2 >= 2 becomes 3, the token is
                        // [0, 2), and position is clamped back to 2.
                        while (charClass == CharNumber)
                        {
                            if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 226, 247))
                            {
                                this.position++;
                                break;
                            }

                            c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, 'ρ', 'ή');
                            charClass = c < 128 ? CharClasses[c] : CharOther;
                        }

                        this.FlushToken(TokenText);
                        if (this.position > this.content.Length)
                        {
                            this.position = this.content.Length;
                        }
                        this.state = StateDone;
                        return;
                    }
                    else
                    {
                        // The bare word is collected up to the first whitespace or the end of
                        // content. Only true, false and null are accepted.
                        while (charClass != CharWhitespace)
                        {
                            if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 857, 844))
                            {
                                this.position++;
                                break;
                            }

                            c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, 'ʿ', 'ː');
                            charClass = c < 128 ? CharClasses[c] : CharOther;
                        }

                        string token = this.CurrentToken();
                        if (MelmeTro.unauth_rst.StringsEqual<string, string>(token, "true", 669, 736) || MelmeTro.unauth_rst.StringsEqual<string, string>(token, "false", 448, 445) || MelmeTro.unauth_rst.StringsEqual<string, string>(token, "null", 852, 809))
                        {
                            this.FlushToken(TokenText);
                            if (this.position > this.content.Length)
                            {
                                this.position = this.content.Length;
                            }
                            this.state = StateDone;
                        }
                        else
                        {
                            throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                        }
                    }

                    break;
                }

                break;
            // Just after '{' or ',' inside an object: a key must follow, or '}' for an empty
            // object.
            case StateObjectStart:
                while (charClass == CharWhitespace)
                {
                    if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 688, 677))
                    {
                        return;
                    }

                    c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, '˶', 'ʙ');
                    charClass = c < 128 ? CharClasses[c] : CharOther;
                }

                // MatchEnd is the escape skip counter used by StateKey and StateString, so it is
                // cleared before a new key or string starts.
                this.MatchEnd = 0;
                this.FlushToken(TokenValue);
                switch (c)
                {
                case '}':
                    this.state = StateAfterValue;
                    // Steps back so StateAfterValue handles this same '}' and closes the object.
                    this.position--;
                    this.ProcessChar();
                    break;
                case '"':
                    this.state = StateKey;
                    break;
                default:
                    throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                }

                break;
            // Just after ':', '[' or an array ','. The first character picks the value state.
            case StateValueStart:
                while (charClass == CharWhitespace)
                {
                    if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 332, 345))
                    {
                        return;
                    }

                    c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, 'ȃ', 'ɬ');
                    charClass = c < 128 ? CharClasses[c] : CharOther;
                }

                this.MatchEnd = 0;
                this.FlushToken(TokenValue);
                // FlushToken left MatchIndex after the current character; moving it back one makes
                // the value token include that character, such as a string's opening quote or a
                // number's first digit.
                this.MatchIndex--;
                if (this.buildTree)
                {
                    // Records in the node where the value text starts, for GetNodeValueText.
                    this.ContainerNode.SiblingIndex = this.MatchIndex;
                }

                if (charClass == CharNumber)
                {
                    this.state = StateNumber;
                }
                else
                {
                    switch (c)
                    {
                    case '"':
                        this.state = StateString;
                        break;
                    case '{':
                        this.BeginContainer(true, StateObject);
                        break;
                    case '[':
                        this.BeginContainer(true, StateArray);
                        break;
                    // A ']' here means an empty array or a trailing comma; it is handed back to
                    // StateAfterValue, where lastChar '[' or ',' triggers the cleanup.
                    case ']':
                        this.state = StateAfterValue;
                        this.position--;
                        this.ProcessChar();
                        break;
                    // Anything else is read as a bare word, which StateLiteral checks once it
                    // ends.
                    default:
                        this.state = StateLiteral;
                        break;
                    }
                }

                break;
            case StateColon:
                while (charClass == CharWhitespace)
                {
                    if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 809, 828))
                    {
                        return;
                    }

                    c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, 'Ƀ', 'Ȭ');
                    charClass = c < 128 ? CharClasses[c] : CharOther;
                }

                this.FlushToken(TokenValue);
                if (c == ':')
                {
                    this.state = StateValueStart;
                }
                else
                {
                    throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                }

                break;
            // After a complete value: ',' opens the next member or element of the container on top
            // of containerStack, without pushing a new one; '}' or ']' must match the popped
            // container, or InvalidJsonError is thrown.
            case StateAfterValue:
                while (charClass == CharWhitespace)
                {
                    if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 205, 216))
                    {
                        return;
                    }

                    c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, 'ų', 'Ĝ');
                    charClass = c < 128 ? CharClasses[c] : CharOther;
                }

                this.FlushToken(TokenValue);
                switch (c)
                {
                case ',':
                    this.BeginContainer(false, this.containerStack.Peek());
                    break;
                case '}':
                    if (this.containerStack.Pop() != StateObject)
                    {
                        throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                    }

                    // An empty object or a trailing comma leaves a member node that BeginContainer
                    // created but no value ever ended, so that node is dropped by moving back to
                    // its parent.
                    if (this.buildTree && (this.lastChar == '{' || this.lastChar == ','))
                    {
                        this.ContainerNode = this.ContainerNode.GetParent();
                    }

                    // With structural reporting, "}" is reported. Without a tree, the name under
                    // the object (its property key) is also popped with marker 0, unless the
                    // object sits directly in an array, where the "[" entry must remain.
                    if (this.reportStructure)
                    {
                        this.PopName(ObjectClose);
                        if (this.buildTree)
                        {
                            this.EndNode(0);
                        }
                        else
                        {
                            string top = this.nameStack.Peek();
                            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(top, ArrayOpen, 427, 470))
                            {
                                this.nameStack.SetMarker(0);
                                this.PopName(top);
                            }
                        }
                    }
                    else
                    {
                        this.EndNode(0);
                    }

                    if (this.containerStack.Count() == 0)
                    {
                        this.state = StateDone;
                    }

                    break;
                case ']':
                    if (this.containerStack.Pop() != StateArray)
                    {
                        throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                    }

                    // An empty array, or an empty element after a trailing comma, never records an
                    // element, so the name pushed by BeginContainer is popped here.
                    if (this.lastChar == '[' || this.lastChar == ',')
                    {
                        if (!this.reportStructure)
                        {
                            this.PopName("");
                        }

                        if (this.buildTree)
                        {
                            this.ContainerNode = this.ContainerNode.GetParent();
                        }
                    }

                    if (this.reportStructure)
                    {
                        this.PopName(ArrayClose);
                        if (this.buildTree)
                        {
                            this.EndNode(1);
                        }
                        else
                        {
                            string top = this.nameStack.Peek();
                            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(top, ArrayOpen, 311, 330))
                            {
                                // A string as the last array element leaves lastChar '"'; with
                                // index tracking, the counter on top is advanced once more before
                                // the array's marker is set.
                                if (this.trackArrayIndex && this.lastChar == '"')
                                {
                                    this.nameStack.IncrementTopValue();
                                }

                                this.nameStack.SetMarker(1);
                                this.PopName(top);
                            }
                        }
                    }
                    else
                    {
                        this.EndNode(1);
                    }

                    if (this.containerStack.Count() == 0)
                    {
                        this.state = StateDone;
                    }

                    break;
                default:
                    throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                }

                break;
            // Scans the key up to its unescaped closing quote. A backslash sets MatchEnd to 1 so
            // the next character is skipped, and a 'u' in that skipped position sets 4 so the hex
            // digits are skipped too. Running out of input returns with MatchEnd kept.
            case StateKey:
                while (true)
                {
                    if (this.MatchEnd == 0)
                    {
                        if (c == '\\')
                        {
                            this.MatchEnd = 1;
                        }
                        else if (c == '"')
                        {
                            if (this.ContainerNode != null)
                            {
                                // Here the token runs from after the opening quote to before the
                                // closing quote, so keys never include quotes, whatever the mode.
                                this.ContainerNode.SetKey(this.mode == 0 ? this.CurrentToken() : this.DecodeText(this.content, this.MatchIndex, this.position - 1));
                            }

                            this.FlushToken(TokenName);
                            this.state = StateColon;
                            break;
                        }
                    }
                    else
                    {
                        this.MatchEnd--;
                        if (c == 'u')
                        {
                            this.MatchEnd = 4;
                        }
                    }

                    if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 878, 891))
                    {
                        return;
                    }

                    c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, 'ʰ', '˟');
                }

                break;
            // Same escape scan as StateKey, but the token started at the opening quote.
            case StateString:
                while (true)
                {
                    if (this.MatchEnd == 0)
                    {
                        if (c == '\\')
                        {
                            this.MatchEnd = 1;
                        }
                        else if (c == '"')
                        {
                            // Position is moved past the closing quote only so that CurrentToken
                            // includes it, then moved back below. For example, with "ab" at
                            // indices 5 to 8, the token is [5, 9), quotes included; trimQuotes
                            // then reduces it to ab.
                            this.position++;
                            this.FlushToken(TokenText);
                            if (this.rootIsValue)
                            {
                                this.position--;
                                this.state = StateDone;
                                return;
                            }

                            // Without a tree, a string directly inside an array only counts the
                            // element and leaves the "[" entry alone; elsewhere EndNode records
                            // mark 2 and pops the key.
                            if (this.reportStructure && !this.buildTree && MelmeTro.unauth_rst.StringsEqual<string, string>(this.nameStack.Peek(), ArrayOpen, 1006, 915))
                            {
                                if (this.trackArrayIndex)
                                {
                                    this.nameStack.IncrementTopValue();
                                }

                                this.PopName("");
                            }
                            else
                            {
                                this.EndNode(2);
                            }

                            this.state = StateAfterValue;
                            this.position--;
                            this.MatchIndex = this.position;
                            break;
                        }
                    }
                    else
                    {
                        this.MatchEnd--;
                        if (c == 'u')
                        {
                            this.MatchEnd = 4;
                        }
                    }

                    if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 76, 89))
                    {
                        return;
                    }

                    c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, 'ū', 'Ą');
                }

                break;
            case StateNumber:
                // A whitespace or delimiter character ends the number. Position steps back so
                // StateAfterValue sees that character, and the node gets mark 3.
                if ((charClass & (CharWhitespace | CharDelimiter)) > 0)
                {
                    this.FlushToken(TokenText);
                    if (this.reportStructure && !this.buildTree && MelmeTro.unauth_rst.StringsEqual<string, string>(this.nameStack.Peek(), ArrayOpen, 863, 802))
                    {
                        if (this.trackArrayIndex)
                        {
                            this.nameStack.IncrementTopValue();
                        }

                        this.PopName("");
                    }
                    else
                    {
                        this.EndNode(3);
                    }

                    this.state = StateAfterValue;
                    this.position--;
                    this.MatchIndex = this.position;
                }
                else if (charClass == CharNumber)
                {
                    // Consumes a run of number characters. Afterwards, position steps back so the
                    // character that broke the run is checked again by this state, which then ends
                    // the number or throws.
                    do
                    {
                        if (this.position >= ValueHelper.MeasureStringLength<string>(this.content, 433, 420))
                        {
                            return;
                        }

                        c = ColumnVisitor.ReadCharAt<string>(this.content, this.position++, 'µ', 'Ú');
                        charClass = c < 128 ? CharClasses[c] : CharOther;
                    }
                    while (charClass == CharNumber);

                    this.position--;
                }
                else
                {
                    throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                }

                break;
            case StateLiteral:
                // Once a delimiter arrives, the word must be exactly true, false or null; the node
                // gets mark 4 for true/false and 5 for null.
                if ((charClass & (CharWhitespace | CharDelimiter)) > 0)
                {
                    string token = this.CurrentToken();
                    int kind = 0;
                    if (BufferHelper.EqualsOrdinal(token, "true") || BufferHelper.EqualsOrdinal(token, "false"))
                    {
                        kind = 4;
                    }
                    else if (BufferHelper.EqualsOrdinal(token, "null"))
                    {
                        kind = 5;
                    }
                    else
                    {
                        throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                    }

                    this.FlushToken(TokenText);
                    if (this.reportStructure && !this.buildTree && MelmeTro.unauth_rst.StringsEqual<string, string>(this.nameStack.Peek(), ArrayOpen, 254, 131))
                    {
                        if (this.trackArrayIndex)
                        {
                            this.nameStack.IncrementTopValue();
                        }

                        this.PopName("");
                    }
                    else
                    {
                        this.EndNode(kind);
                    }

                    this.state = StateAfterValue;
                    this.position--;
                    this.MatchIndex = this.position;
                }
                else if (this.position - this.MatchIndex - 1 >= 5)
                {
                    throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                }

                break;
            // Once the document is complete, only whitespace may follow, apart from one ')'
            // closing the leading padding or anything when allowTrailing is set.
            case StateDone:
                if (this.inPadding && c == ')')
                {
                    this.inPadding = false;
                }
                else if (!this.allowTrailing && charClass != CharWhitespace)
                {
                    throw new OpmlException(InvalidJsonError, "Invalid JSON markup.");
                }

                break;
            }

            this.lastChar = c;
        }

        /// <summary>
        /// Linear search in [start, end); returns -1 when absent.
        /// </summary>
        private int IndexOfChar(char c, string text, int start, int end)
        {
            for (int index = start; index < end; index++)
            {
                if (c == ColumnVisitor.ReadCharAt<string>(text, index, 'ě', 'Ŵ'))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Turns a token range into text as set by mode: trims one quote at each end when
        /// trimQuotes is on, and when unescape is on, replaces JSON escapes. Text without a
        /// backslash is returned as a plain range.
        /// </summary>
        private string DecodeText(string text, int start, int end)
        {
            if (this.trimQuotes)
            {
                if (start < end && ColumnVisitor.ReadCharAt<string>(text, start, 'Ź', 'Ė') == '"')
                {
                    start++;
                }

                if (start < end && ColumnVisitor.ReadCharAt<string>(text, end - 1, '˨', 'ʇ') == '"')
                {
                    end--;
                }
            }

            if (end - start < 1)
            {
                return "";
            }

            if (!this.unescape)
            {
                return BufferHelper.o(text, start, end);
            }

            int escape = this.IndexOfChar('\\', text, start, end);
            if (escape < 0)
            {
                return BufferHelper.o(text, start, end);
            }

            TextBuilder2 builder = new TextBuilder2();
            while (escape >= 0)
            {
                if (start < escape)
                {
                    builder.Append(BufferHelper.o(text, start, escape));
                }

                // After this step, escape points at the character after the backslash and start
                // just past it. A backslash that is the last character is kept as-is.
                escape++;
                start = escape + 1;
                if (escape >= end)
                {
                    builder.Append('\\');
                    break;
                }

                char next = ColumnVisitor.ReadCharAt<string>(text, escape, '̾', '͑');
                switch (next)
                {
                case '"':
                case '/':
                case '\\':
                    builder.Append(next);
                    break;
                case 'b':
                    builder.Append('\u0008');
                    break;
                case 'f':
                    builder.Append('\u000C');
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
                    if (escape + 4 < end)
                    {
                        byte[] bytes = new byte[2];
                        bytes[0] = (byte) (CacheChecker.CacheRecord.ParseInteger<string>(BufferHelper.o(text, escape + 1, escape + 3), NumberStyles.HexNumber, 'ǁ', 435) & 255);
                        bytes[1] = (byte) (CacheChecker.CacheRecord.ParseInteger<string>(BufferHelper.o(text, escape + 3, escape + 5), NumberStyles.HexNumber, 'ǐ', 418) & 255);
                        builder.Append((char) (((bytes[0] & 255) << 8) | (bytes[1] & 255)));
                        start += 4;
                    }
                    else
                    {
                        builder.Append('\\');
                        builder.Append(next);
                    }

                    break;
                default:
                    builder.Append('\\');
                    builder.Append(next);
                    break;
                }

                escape = this.IndexOfChar('\\', text, start, end);
            }

            if (start < end)
            {
                builder.Append(BufferHelper.o(text, start, end));
            }

            return builder.ToText();
        }

        /// <summary>
        /// Opens the next member (object) or element (array). opening is true for '{' or '[', which
        /// pushes the container, and false for ',', which reuses the container on top. The first
        /// call creates the root: a PathNode named RootName at the bracket in tree mode, or the
        /// nameStack with RootName otherwise.
        /// </summary>
        private void BeginContainer(bool opening, int container)
        {
            if (opening)
            {
                this.containerStack.Push(container);
            }

            if (this.buildTree)
            {
                if (this.ContainerNode == null)
                {
                    this.ContainerNode = new PathNode(this.ContainerNode, RootName, this.position - 1);
                    this.PushName(RootName);
                }
            }
            else if (this.nameStack == null)
            {
                this.nameStack = new StringStack();
                this.PushName(RootName);
            }

            if (container == StateObject)
            {
                if (this.buildTree)
                {
                    // In tree mode, each object member and each array element gets its own child
                    // node starting after the bracket or comma; array elements get an empty key.
                    this.ContainerNode = new PathNode(this.ContainerNode, this.position);
                }

                if (this.reportStructure && opening)
                {
                    // An object or array that is itself an array element advances that array's
                    // index counter before its own marker is pushed.
                    if (!this.buildTree && this.trackArrayIndex && MelmeTro.unauth_rst.StringsEqual<string, string>(this.nameStack.Peek(), ArrayOpen, 961, 956))
                    {
                        this.nameStack.IncrementTopValue();
                    }

                    this.PushName(ObjectOpen);
                }

                this.state = StateObjectStart;
            }
            else
            {
                if (this.buildTree)
                {
                    this.ContainerNode = new PathNode(this.ContainerNode, "", this.position);
                }

                if (this.reportStructure)
                {
                    if (opening)
                    {
                        if (!this.buildTree && this.trackArrayIndex && MelmeTro.unauth_rst.StringsEqual<string, string>(this.nameStack.Peek(), ArrayOpen, 95, 34))
                        {
                            this.nameStack.IncrementTopValue();
                        }

                        this.PushName(ArrayOpen);
                    }
                }
                else
                {
                    // Without structural reporting, each array element pushes an empty name, which
                    // EndNode pops when the element ends.
                    this.PushName("");
                }

                this.state = StateValueStart;
            }

            // The next token starts right after the bracket or comma.
            this.MatchIndex = this.position;
        }

        /// <summary>
        /// Closes the current member or element. In tree mode, it sets Revision to the current
        /// position, stores kind as the mark (0 '}', 1 ']', 2 string, 3 number, 4 true/false, 5
        /// null), reports the key, attaches the node to its parent and climbs to the parent; the
        /// root, which has no parent, stays current. Otherwise it sets the stack marker and pops
        /// the top name.
        /// </summary>
        private void EndNode(int kind)
        {
            if (this.buildTree)
            {
                this.ContainerNode.Revision = this.position;
                this.ContainerNode.SetMark(kind);
                this.NotifyKey(this.ContainerNode.GetKey());
                if (this.ContainerNode.GetParent() != null)
                {
                    this.ContainerNode.GetParent().AddChild(this.ContainerNode);
                    this.ContainerNode = this.ContainerNode.GetParent();
                }
            }
            else
            {
                this.nameStack.SetMarker(kind);
                this.PopName(this.nameStack.Peek());
            }
        }

        /// <summary>
        /// Text from MatchIndex up to, but not including, the character just read.
        /// </summary>
        private string CurrentToken()
        {
            return BufferHelper.o(this.content, this.MatchIndex, this.position - 1);
        }

        /// <summary>
        /// Reports the pending token, if any, according to kind, then restarts MatchIndex after the
        /// current character. The length check position - MatchIndex &gt; 1 skips empty spans.
        /// TokenText also appends the text to the current node's buffer.
        /// </summary>
        private void FlushToken(int kind)
        {
            switch (kind)
            {
            case TokenText:
                if (this.position - this.MatchIndex > 1)
                {
                    string text = this.mode == 0 ? this.CurrentToken() : this.DecodeText(this.content, this.MatchIndex, this.position - 1);
                    this.NotifyText(text);
                    if (this.ContainerNode != null)
                    {
                        this.ContainerNode.Buffer.Append(text);
                    }
                }

                break;
            case TokenValue:
                if (this.position - this.MatchIndex > 1)
                {
                    this.NotifyValue(this.CurrentToken());
                }

                break;
            case TokenName:
                this.PushName(this.CurrentToken());
                break;
            }

            this.MatchIndex = this.position;
        }

        /// <summary>
        /// In tree mode, only the notification happens; nameStack is used only without a tree.
        /// </summary>
        private void PushName(string name)
        {
            if (!this.buildTree)
            {
                this.nameStack.Push(name);
                if (this.trackArrayIndex)
                {
                    this.nameStack.SetTopValue(MelmeTro.unauth_rst.StringsEqual<string, string>(name, ArrayOpen, 924, 993) ? -1 : 0);
                }
            }

            this.NotifyName(name);
        }

        /// <summary>
        /// Without structural reporting, the top is always popped. With it, the top is popped when
        /// it equals name, when "]" meets "[", or when "}" meets anything but "[". For example,
        /// PopName("") with "[" on top keeps the array entry, so its counter survives across
        /// elements.
        /// </summary>
        private void PopName(string name)
        {
            if (!this.buildTree && this.nameStack.Count() > 0)
            {
                if (this.reportStructure)
                {
                    if (this.emitting)
                    {
                        this.NotifyKey(name);
                    }

                    string top = this.nameStack.Peek();
                    bool keep;
                    if (!MelmeTro.unauth_rst.StringsEqual<string, string>(top, name, 476, 417) && (!MelmeTro.unauth_rst.StringsEqual<string, string>(name, ArrayClose, 34, 95) || !MelmeTro.unauth_rst.StringsEqual<string, string>(top, ArrayOpen, 339, 302)))
                    {
                        keep = !MelmeTro.unauth_rst.StringsEqual<string, string>(name, ObjectClose, 689, 716) || !MelmeTro.unauth_rst.StringsEqual<string, string>(top, ObjectOpen, 915, 1006) && MelmeTro.unauth_rst.StringsEqual<string, string>(top, ArrayOpen, 151, 234);
                    }
                    else
                    {
                        keep = false;
                    }

                    if (!keep)
                    {
                        this.nameStack.Pop();
                    }
                }
                else
                {
                    if (this.emitting)
                    {
                        this.NotifyKey(name);
                    }

                    this.nameStack.Pop();
                }
            }

            // When emitting is off, the key is reported after any pop, even in tree mode or with
            // an empty stack.
            if (!this.emitting)
            {
                this.NotifyKey(name);
            }
        }

        /// <summary>
        /// Only PathModeJsonPath forces JSONPath; otherwise PathParser.IsValidPath decides from the
        /// text.
        /// </summary>
        private bool IsJsonPath(string path)
        {
            if (this.pathMode == PathModeJsonPath)
            {
                return true;
            }

            return PathParser.IsValidPath(path);
        }

        /// <summary>
        /// Each Notify method forwards to one sink call (text to WriteText, keys to WriteLine, raw
        /// values to WriteRaw, names to WriteQuoted) and does nothing without a sink.
        /// </summary>
        public void NotifyText(string text)
        {
            if (this.sink != null)
            {
                this.sink.WriteText(text);
            }
        }

        public void NotifyKey(string text)
        {
            if (this.sink != null)
            {
                this.sink.WriteLine(text);
            }
        }

        public override void OnErrorReported(int code, string message)
        {
            if (this.sink != null)
            {
                this.sink.OnErrorReported(code, message);
            }
        }

        public void NotifyValue(string text)
        {
            if (this.sink != null)
            {
                this.sink.WriteRaw(text);
            }
        }

        public void NotifyName(string text)
        {
            if (this.sink != null)
            {
                this.sink.WriteQuoted(text);
            }
        }
    }
}
