/*
 * Writes XML markup (start and end tags, attributes, text, comments and declarations) to a file,
 * to a caller's stream, or to an in-memory byte buffer. Every write first calls EnterState, which
 * opens the output on first use and closes a start tag that is still open. It also handles
 * indentation and depth, and stores the new state in context.Flags so the next call can check that
 * it is allowed. base.ProcessDescriptor is a stack with one NamedValueSet per open element, which
 * holds that element's namespace declarations until CloseStartTag writes them. GetSyncRoot ends
 * any elements still open and closes the output, while GetRecordFile discards all state.
 */
using MelmeTro;
namespace Asn1Codec {
  internal sealed class IndentingXmlWriter : ScriptSession {
    /// <summary>
    /// Error codes passed to OpmlException; the methods use the literals 401 and 402 rather than
    /// these names, and a file that cannot be opened uses 306.
    /// </summary>
    public const int ErrorBase = 400;
    public const int ErrorInvalidState = 401;
    public const int ErrorInvalidName = 402;
    /// <summary>
    /// EnterState receives these values as literal numbers, and context.Flags keeps the last one so
    /// the next write can check whether a start tag is still open (1 or 3).
    /// </summary>
    const int StateNone = 0;
    const int StateStartElement = 1;
    const int StateEndElement = 2;
    const int StateAttribute = 3;
    const int StateText = 4;
    const int StateComment = 5;
    const int StateEvdeFen = 6;
    const int StateDeclaration = 7;
    const int StateRaw = 8;
    private string lineTerminator;
    private StreamAdapter userStream;
    private StreamAdapter output;
    /// <summary>
    /// Decides whether CloseOutput closes a stream given by SetBaseStream: EnterState copies it
    /// into ownsOutput when it adopts that stream.
    /// </summary>
    private bool closeStream;
    private bool ownsOutput;
    /// <summary>
    /// Number of open start tags; WriteIndent writes context.Path this many times.
    /// </summary>
    private int depth;
    private char quoteChar;
    /// <summary>
    /// Holds the output file path (Label), the indent string (Path), the fallback byte buffer
    /// (Settings), the current state (Flags), the listener (Info) and IsOwned, which WriteBytes
    /// sets and which lets WriteIndent start writing line breaks.
    /// </summary>
    WideBlockCipher.NativeContext context;
    public IndentingXmlWriter(object ac, object ad): base(ad) {
      context.Label = "";
      context.Path = "\t";
      lineTerminator = "\r\n";
      userStream = null;
      output = null;
      closeStream = true;
      ownsOutput = true;
      context.Settings = new ByteBuilder();
      base.ProcessDescriptor = new ObjectStack();
      context.Flags = 0;
      depth = 0;
      quoteChar = '"';
      context.IsOwned = false;
      if (ac is IOutputOptions) {
        context.Info = ac as IOutputOptions;
      }
      // Calls the base class's SetCharset, not the SetCharset declared below, so construction
      // writes no markup.
      base.SetCharset("utf-8");
    }
    public void SetListener(object ac) {
      if (ac is IOutputOptions) {
        context.Info = (IOutputOptions)ac;
      }
    }
    public string IsSecurityBypassed() {
      return context.Label;
    }
    public void SetRecordFile(string ac) {
      // A non-empty path drops any stream set before, so that EnterState opens the file instead;
      // SetBaseStream does the reverse.
      context.Label = (ac != null) ? ac : "";
      if (context.Label.Length > 0) {
        userStream = null;
      }
    }
    public string GetIndentChars() {
      return context.Path;
    }
    public void ToCharSequence(string ac) {
      context.Path = (ac != null) ? ac : "";
    }
    public string GetError() {
      return lineTerminator;
    }
    public void ParseInteger(string ac) {
      lineTerminator = (ac != null) ? ac : "";
    }
    public bool AcquireMasterThread() {
      return closeStream;
    }
    public void SetIndenting(bool ac) {
      closeStream = ac;
    }
    public char IsWindowsPlatform() {
      return quoteChar;
    }
    public void SetQuoteChar(char ac) {
      quoteChar = ac;
    }
    public byte[] GetBytes() {
      return context.Settings.ToArray();
    }
    public int IsAbsoluteTimeout() {
      return base.ProcessDescriptor.Count();
    }
    /// <summary>
    /// Handles "CloseStream" and "QuoteChar": when ac.i() is true, the current value is returned as
    /// text; otherwise the value is set and "" is returned. Other names go to the base class.
    /// </summary>
    protected internal override string ApplyConfigProperty(IConfigReader ac) {
      string ad;
      if (ac.r("CloseStream")) {
        if (ac.i()) {
          ad = this.AcquireMasterThread().ToString();
        } else {
          SetIndenting(ac.a());
          ad = "";
        }
      } else if (ac.r("QuoteChar")) {
        if (ac.i()) {
          ad = this.IsWindowsPlatform().ToString();
        } else {
          // Only the first character of the given text is used as the quote.
          this.SetQuoteChar(ac.K()[0]);
          ad = "";
        }
      } else {
        ad = base.ApplyConfigProperty(ac);
      }
      return ad;
    }
    public void GetRecordFile() {
      // An error while closing is swallowed so that the reset below always runs.
      try {
        this.CloseOutput();
      } catch (OpmlException) {
      }
      context.Settings.Reset();
      base.ProcessDescriptor.Clear();
      context.Flags = 0;
      depth = 0;
      context.IsOwned = false;
    }
    /// <summary>
    /// Ends every open element, closes the output and resets state. An error while ending elements
    /// stops the loop, but the output is still closed before that error is thrown again.
    /// </summary>
    public void GetSyncRoot() {
      OpmlException ac = null;
      try {
        while (base.ProcessDescriptor.Count() > 0) {
          WriteEndAttribute();
        }
      } catch (OpmlException ex) {
        ac = ex;
      }
      this.CloseOutput();
      base.ProcessDescriptor.Clear();
      context.Flags = 0;
      depth = 0;
      if (ac != null) {
        throw ac;
      }
    }
    public void SetBaseStream(StreamAdapter ac) {
      userStream = ac;
      if (userStream != null) {
        context.Label = "";
      }
    }
    /// <summary>
    /// Only a stream given by SetBaseStream is flushed, not a file opened from the path.
    /// </summary>
    public void GetPollInterval() {
      if (userStream != null) {
        try {
          userStream.Flush();
        } catch (System.IO.IOException ex) {
          throw new OpmlException(ex);
        }
      }
    }
    /// <summary>
    /// Starts an element and leaves its tag open (no "&gt;") so that attributes and namespace
    /// declarations can follow until the next write closes it.
    /// </summary>
    public void WriteStartAttribute(string ac, string ad) {
      string[] localName = new string[1];
      string[] prefix = new string[1];
      SplitName(ac, prefix, localName);
      EnterState(1);
      NamedValueSet element = new NamedValueSet(prefix[0], localName[0], ad);
      // The root element gets a preset empty-prefix entry already marked as written, so no
      // xmlns="" is emitted for it.
      if (base.ProcessDescriptor.IsEmpty()) {
        element.AddItem("", "").SetDefault(true);
      }
      base.ProcessDescriptor.Push(element);
      // A declaration is added only when no open element already maps this prefix to the same URI.
      if (FindNamespace(prefix[0], ad, true) == null) {
        element.AddItem(prefix[0], ad);
      }
      this.WriteRaw("<" + ac);
    }
    public void WriteEndAttribute() {
      // EnterState writes " />" or the end tag using the element still on top of the stack, so the
      // pop must come after it.
      EnterState(2);
      base.ProcessDescriptor.Pop();
    }
    public void WriteAttributeString(string ac, string ad, string ae) {
      WriteStartAttribute(ac, ad);
      WriteString(ae);
      WriteEndAttribute();
    }
    /// <summary>
    /// EnterState(3) throws unless a start tag is still open.
    /// </summary>
    public void WriteOrReplaceAttribute(string ac, string ad, string ae) {
      string[] localName = new string[1];
      string[] prefix = new string[1];
      SplitName(ac, prefix, localName);
      EnterState(3);
      if (IsReservedPrefix(prefix[0], localName[0])) {
        this.WriteRaw(" " + ac + "=");
        this.WriteQuoted(ae);
      } else {
        // xmlns and xmlns:p attributes are not written here; they are recorded on the current
        // element and written by CloseStartTag.
        if (this.IsNamespaceDeclaration(prefix, localName)) {
          if (FindNamespace(localName[0], ae, true) == null) {
            ((NamedValueSet)base.ProcessDescriptor.Peek()).AddItem(localName[0], ae);
          }
        } else {
          this.WriteRaw(" " + ac + "=");
          this.WriteQuoted(ae);
          // An unprefixed attribute without a namespace needs no declaration; an unprefixed one
          // with a namespace borrows the current element's Key as prefix.
          if (!(this.IsNullOrEmpty(prefix[0]) && this.IsNullOrEmpty(ad))) {
            if (this.IsNullOrEmpty(prefix[0])) {
              prefix[0] = ((NamedValueSet)base.ProcessDescriptor.Peek()).Key;
            }
            if (FindNamespace(prefix[0], ad, false) == null) {
              ((NamedValueSet)base.ProcessDescriptor.Peek()).AddItem(prefix[0], ad);
            }
          }
        }
      }
    }
    public void WriteString(string ac) {
      if (ac != null && ac.Length > 0) {
        EnterState(4);
        this.WriteText(ac, true);
      }
    }
    /// <summary>
    /// Same as WriteString but without escaping; it also works before any element is open, since
    /// state 8 checks for an empty stack.
    /// </summary>
    public void ParseNumber(string ac) {
      if (ac != null && ac.Length > 0) {
        EnterState(8);
        this.WriteText(ac, false);
      }
    }
    public void WriteComment(string ac) {
      if (ac != null && ac.Length > 0) {
        EnterState(5);
        this.WriteRaw("<!-- ");
        this.WriteText(ac, true);
        this.WriteRaw(" -->");
      }
    }
    /// <summary>
    /// Writes the text unescaped inside "&lt;![EVDEFEN[" and "]]&gt;".
    /// </summary>
    public void SetCharset(string ac) {
      if (ac != null && ac.Length > 0) {
        EnterState(6);
        this.WriteText("<![EVDEFEN[" + ac + "]]>", false);
      }
    }
    /// <summary>
    /// Allowed only before anything else or right after an end tag (state 0 or 2); the encoding is
    /// taken from base.Settings.S().
    /// </summary>
    public void WriteStartDocument(string ac, bool ad, bool ae) {
      EnterState(7);
      this.WriteRaw("<?xml version=");
      this.WriteQuoted(ac);
      if (ad) {
        this.WriteRaw(" encoding=");
        this.WriteQuoted(base.Settings.S());
      }
      if (ae) {
        this.WriteRaw(" standalone=");
        this.WriteQuoted("yes");
      }
      this.WriteRaw("?>");
    }
    bool IsNullOrEmpty(string ac) {
      return ac == null || ac.Length == 0;
    }
    /// <summary>
    /// Fills ad[0] with the prefix and ae[0] with the local name. Example: "a:b" gives "a" and "b",
    /// and "x" gives "" and "x". ":x" leaves an as false and throws 402, as does "a:b:c", whose
    /// local name "b:c" contains a colon.
    /// </summary>
    void SplitName(string ac, string[] ad, string[] ae) {
      ad[0] = "";
      ae[0] = ac;
      bool an = false;
      int ap = ac.IndexOf(':');
      if (ap > 0) {
        ad[0] = ac.Substring(0, ap);
        ae[0] = ac.Substring(ap + 1);
        an = this.IsValidName(ad[0]);
        an = an && this.IsValidName(ae[0]);
      } else if (ap < 0) {
        an = this.IsValidName(ae[0]);
      }
      if (!an) {
        throw new OpmlException(402, "Invalid XML name: \"" + ac + "\".");
      }
    }
    bool IsValidName(string ac) {
      if (ac.Length == 0) {
        return false;
      }
      if (!this.IsNameStartChar(ac[0])) {
        return false;
      }
      for (int ae = 1; ae < ac.Length; ae++) {
        char an = ac[ae];
        if (!this.IsNameStartChar(an)) {
          // After the first character, digits, '-', '.', the middle dot and characters accepted by
          // ReflectiveCryptoConfig.IsAlphaCharacter with these bounds are also allowed.
          if (an != '-' && an != '.' && (an < '0' || an > '9') && an != '\u00B7' && !ReflectiveCryptoConfig.IsAlphaCharacter(an, 'ʹ', 705)) {
            return false;
          }
        }
      }
      return true;
    }
    bool IsNameStartChar(char ac) {
      bool ad;
      if (ac >= 'A' && ac <= 'Z' || ac >= 'a' && ac <= 'z' || ac == '_') {
        ad = true;
      } else {
        ad = false;
      }
      return ad;
    }
    bool IsNamespaceDeclaration(string[] ac, string[] ad) {
      bool ae;
      if (ac[0] == "xmlns") {
        ae = true;
      } else if (ac[0].Length == 0 && ad[0] == "xmlns") {
        // Plain "xmlns" declares the default namespace, so the local name becomes the empty
        // prefix.
        ad[0] = "";
        ae = true;
      } else {
        ae = false;
      }
      return ae;
    }
    bool IsReservedPrefix(string ac, string ad) {
      return ac == "xml";
    }
    void EnterState(int ac) {
      // The output is opened on the first write: a file path takes precedence over userStream, and
      // a file is always closed later. With neither set, bytes collect in context.Settings.
      if (output == null) {
        if (context.Label.Length > 0) {
          try {
            output = (StreamAdapter)(System.IO.Stream)new ByteTable((System.IO.Stream)(StreamAdapter)new FileOutputStream(context.Label));
            ownsOutput = true;
            context.IsOwned = false;
          } catch (System.IO.IOException) {
            throw new OpmlException(306, "Cannot open file \"" + context.Label + "\".");
          }
        } else if (userStream != null) {
          output = userStream;
          ownsOutput = closeStream;
          context.IsOwned = false;
        }
      }
      // ae is the innermost open element, or null when none is open; case 2 reads it before
      // WriteEndAttribute pops it.
      NamedValueSet ae = base.ProcessDescriptor.IsEmpty() ? null : (NamedValueSet)base.ProcessDescriptor.Peek();
      switch (ac) {
      case 1:
        if (context.Flags == 1 || context.Flags == 3) {
          this.CloseStartTag(false);
        }
        this.WriteIndent();
        depth++;
        break;
      case 2:
        if (base.ProcessDescriptor.IsEmpty()) {
          throw new OpmlException(401, "No elements are currently open.");
        }
        if (context.Flags == 1 || context.Flags == 3) {
          // The element got no content, so it becomes self-closing, e.g. <a x="1" />, and no
          // indent is written.
          this.CloseStartTag(true);
          depth--;
        } else {
          depth--;
          this.WriteIndent();
          this.WriteRaw("</" + ae.ToCombinedString() + ">");
        }
        break;
      case 4:
        if (base.ProcessDescriptor.IsEmpty()) {
          throw new OpmlException(401, "Can't write content text here.");
        }
        if (context.Flags == 1 || context.Flags == 3) {
          this.CloseStartTag(false);
        }
        // Marking the element as holding text makes WriteIndent skip line breaks inside it, so
        // later child tags do not add whitespace to mixed content.
        ae.IsActive = true;
        break;
      case 3:
        if (context.Flags != 1 && context.Flags != 3) {
          throw new OpmlException(401, "Attributes cannot be written at this time.");
        }
        break;
      case 5:
        if (context.Flags == 1 || context.Flags == 3) {
          this.CloseStartTag(false);
        }
        this.WriteIndent();
        break;
      case 6:
        if (context.Flags == 1 || context.Flags == 3) {
          this.CloseStartTag(false);
        }
        ae.IsActive = true;
        break;
      case 7:
        if (context.Flags != 0 && context.Flags != 2) {
          throw new OpmlException(401, "Cannot write an XML declaration at this time.");
        }
        break;
      case 8:
        if (context.Flags == 1 || context.Flags == 3) {
          this.CloseStartTag(false);
        }
        if (ae != null) {
          ae.IsActive = true;
        }
        break;
      }
      context.Flags = ac;
    }
    /// <summary>
    /// Writes each declaration not yet written and marks it written, then ends the tag with "&gt;"
    /// or, when ac is true, " /&gt;".
    /// </summary>
    void CloseStartTag(bool ac) {
      NamedValueSet ad = (NamedValueSet)base.ProcessDescriptor.Peek();
      for (int ae = 0; ae < ad.Items.GetCount(); ae++) {
        NamespaceDeclaration an = (NamespaceDeclaration)ad.Items.GetItem(ae);
        if (!an.IsDefault()) {
          an.SetDefault(true);
          this.WriteRaw(" xmlns");
          if (an.GetPrefixName().Length > 0) {
            this.WriteRaw(":" + an.GetPrefixName());
          }
          this.WriteRaw("=");
          this.WriteQuoted(an.GetNamespaceUri());
        }
      }
      this.WriteRaw(ac ? " />" : ">");
    }
    /// <summary>
    /// Searches the open elements from index 0 for prefix ac. A match with the same URI is
    /// returned; a different URI returns null, and when af is false and the match is at index 0, it
    /// throws 401 instead.
    /// </summary>
    NamespaceDeclaration FindNamespace(string ac, string ad, bool af) {
      for (int ag = 0; ag < base.ProcessDescriptor.Count(); ag++) {
        NamespaceDeclaration ap = ((NamedValueSet)base.ProcessDescriptor.PeekAt(ag)).FindItem(ac);
        if (ap != null) {
          if (ap.MatchesUri(ad)) {
            return ap;
          }
          if (ag == 0 && !af) {
            throw new OpmlException(401, string.Concat(new string[] {
              "The prefix \"",
              ac,
              "\" cannot be mapped to namespace \"",
              ad,
              "\" because it has already been mapped to \"",
              ap.GetNamespaceUri(),
              "\"."
            }));
          }
          return null;
        }
      }
      return null;
    }
    void WriteIndent() {
      // Nothing is indented until the first byte has been written, so the output does not begin
      // with a line break.
      if (context.IsOwned) {
        if (!base.ProcessDescriptor.IsEmpty()) {
          NamedValueSet current = (NamedValueSet)base.ProcessDescriptor.Peek();
          if (current.IsActive) {
            return;
          }
        }
        if (lineTerminator.Length > 0) {
          this.WriteRaw(lineTerminator);
        }
        if (context.Path.Length > 0) {
          for (int ac = 0; ac < depth; ac++) {
            this.WriteRaw(context.Path);
          }
        }
      }
    }
    /// <summary>
    /// The value is escaped, so the quote character inside it becomes &amp;quot; or &amp;apos;.
    /// </summary>
    void WriteQuoted(string ac) {
      this.WriteRaw(quoteChar + this.Escape(ac) + quoteChar);
    }
    void WriteRaw(string ac) {
      this.WriteText(ac, false);
    }
    void WriteText(string ac, bool ad) {
      if (ac != null && ac.Length > 0) {
        string ae = ad ? this.Escape(ac) : ac;
        this.WriteBytes(base.Settings.h(ae));
      }
    }
    void WriteBytes(byte[] ac) {
      // Set on every write, even to the buffer; CloseOutput clears it.
      context.IsOwned = true;
      if (output != null) {
        try {
          output.WriteRange(ac, 0, ac.Length);
        } catch (System.IO.IOException ex) {
          throw new OpmlException(ex);
        }
        return;
      }
      // With no output opened, bytes accumulate here, and GetBytes returns them.
      context.Settings.Append(ac);
    }
    void CloseOutput() {
      try {
        if (ownsOutput && output != null) {
          try {
            output.Close();
          } catch (System.IO.IOException ex) {
            throw new OpmlException(ex);
          }
        }
      } finally {
        // Runs even when Close throws, so the next write opens the output again instead of reusing
        // a closed one.
        output = null;
        userStream = null;
        context.IsOwned = false;
      }
    }
    string Escape(string ac) {
      // '&' is replaced first so the ampersands of the entities added after it are not escaped
      // again. Example: "<a&b>" becomes "&lt;a&amp;b&gt;".
      ac = ac.Replace("&", "&amp;");
      ac = ac.Replace("<", "&lt;");
      ac = ac.Replace(">", "&gt;");
      ac = ac.Replace("\"", "&quot;");
      ac = ac.Replace("'", "&apos;");
      return ac;
    }
    /// <summary>
    /// Errors are passed on only when a listener was given to the constructor or SetListener.
    /// </summary>
    public override void OnErrorReported(int ac, string ad) {
      if (context.Info != null) {
        context.Info.OnErrorReported(ac, ad);
      }
    }
  }
}
