/*
 * Holds an Atom feed, or a lone Atom entry, in memory and moves it between raw bytes, a parsed
 * document and sends to a server. Input goes through ParseContent or LoadFeed: Initialize resets
 * all state, PropertyWriter parses the text, and the feed element's "entry" children become
 * AtomEntry items in an EntryList bound to that element, up to the MaxEntries cap. Output goes the
 * other way: GetContent rebuilds the bytes with BuildFeed only when the feed or an entry is
 * flagged modified, and SaveToFile writes them out. The send commands assemble request headers,
 * call base-class methods, and several parse the reply back into the same state. Parser callbacks
 * are forwarded to the owner object when it implements IRecordEmitter.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Asn1Codec
{
  /// <summary>
  /// A class for managing ATOM feed documents.
  /// 
  /// <para> This type of document is a formally structured XML document.  It contains header and author
  /// information, and possibly a number of entry sections.</para>
  /// </summary>
  internal sealed class AtomFeedDocument : AtomFeedBase
  {
    /// <summary>
    /// Same code as the literal 501 that ReadProperty and SetFeedField throw for a bad property
    /// path.
    /// </summary>
    public const int ErrorCode = 501;

    private const String EntryElementName = "entry";
    /// <summary>
    /// Initialize declares this to both parsers; EnsureAtomNamespace and BuildFeed rely on the same
    /// namespace text.
    /// </summary>
    private const String AtomNamespace = "http://www.w3.org/2005/Atom";

    /// <summary>
    /// UTF-8 byte order mark. ParseContent skips these three bytes before decoding the text but
    /// keeps them in content.
    /// </summary>
    private static byte[] Utf8Bom = new byte[] { (byte)0xEF, (byte)0xBB, (byte)0xBF };
    /// <summary>
    /// A namespace entry whose tag equals this is the default declaration: BuildFeed writes no ":"
    /// prefix part for it, and EnsureAtomNamespace accepts its presence as enough.
    /// </summary>
    private static string XmlnsPrefix = "xmlns";

    /// <summary>
    /// Per-document values behind the accessors below: namespace list (h), feed info (Y), current
    /// entry (S), file path (N), title (U), content type (V) and the MaxEntries cap (t), where -1
    /// means no cap.
    /// </summary>
    private zz.FeedState state;
    /// <summary>
    /// Bound to the feed root by Initialize and rebound by each load; adding or removing through it
    /// also changes that element's children.
    /// </summary>
    private EntryList entries;
    /// <summary>
    /// Last bytes set, received or built; GetContent returns it unchanged unless something is
    /// flagged modified.
    /// </summary>
    private byte[] content;
    /// <summary>
    /// Parses loaded documents and is moved around by ReadProperty, which returns it to the root
    /// after a successful query.
    /// </summary>
    protected internal MarkupParser PropertyWriter;
    /// <summary>
    /// Parses only the replies read by SaveAsFeed and SaveAsEntry, so those replies leave
    /// PropertyWriter's document alone.
    /// </summary>
    protected internal MarkupParser ContentWriter;
    /// <summary>
    /// Raw header text set by SetSlug; ApplyRequestHeaders starts from it.
    /// </summary>
    private string otherHeaders;
    /// <summary>
    /// Non-null only when the owner passed to the constructor implements IRecordEmitter; every
    /// handler checks it before forwarding.
    /// </summary>
    private IRecordEmitter emitter;

    override public void Dispose(Boolean disposing)
    {
      if (PropertyWriter != null)
        PropertyWriter.Dispose();
      if (PropertyWriter != null)
        ContentWriter.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// Every field gets a default before the two parsers exist, and Initialize runs last because it
    /// calls into both parsers. A PgpException from Initialize is swallowed so construction still
    /// finishes.
    /// </summary>
    public AtomFeedDocument(Object o, Object wrapper)
      : base(o, wrapper)
    {
      this.state = new zz.FeedState();
      this.state.h = new NamespaceList();
      this.state.Y = new AtomFeed();
      entries = null;
      this.state.S = new AtomEntry();
      content = BufferDefaults.v;
      PropertyWriter = null;
      ContentWriter = null;
      this.state.N = "";
      this.state.U = "";
      otherHeaders = "";
      this.state.V = "";
      this.state.t = -1;
      emitter = null;

      if (o is IRecordEmitter)
        emitter = (IRecordEmitter)o;

      this.ie(0);

      PropertyWriter = new MarkupParser(this, wrapper);
      ContentWriter = new MarkupParser(this, wrapper);

      this.M.H("UTF-8");

      try
      {
        Initialize();
      }
      catch (PgpException)
      {
      }
    }

    /// <summary>
    /// Resets the document to an empty feed; every parse calls it first so nothing from an earlier
    /// document survives. The entry list is created after the new AtomFeed so it binds to that
    /// feed's root.
    /// </summary>
    public override void Initialize()
    {
      this.state.Y = new AtomFeed();
      entries = new EntryList(this.state.Y.Root());
      this.state.S = new AtomEntry();
      content = BufferDefaults.v;

      // Cleared in place, so a list obtained earlier from GetNamespaces empties too.
      this.state.h.Clear();
      PropertyWriter.FinishNode();
      PropertyWriter.SetBuildDom(true);
      ContentWriter.FinishNode();
      ContentWriter.SetBuildDom(true);

      PropertyWriter.OnXmlDeclaration(AtomNamespace);
      ContentWriter.OnXmlDeclaration(AtomNamespace);
    }

    /// <summary>
    /// Parsing resets all state first, so unsaved edits to the previous document are dropped.
    /// </summary>
    public void SetContent(byte[] bytes)
    {
      ParseContent(TextCodec3.CopyBytesOrEmpty(bytes));
    }

    /// <summary>
    /// Rebuilds lazily. Right after SetContent nothing is flagged, so the exact input bytes come
    /// back, BOM included; after SetFeedInfo or an entry change, BuildFeed replaces them.
    /// </summary>
    public byte[] GetContent()
    {
      if (IsModified())
      {
        try
        {
          BuildFeed();
        }
        catch (PgpException ex)
        {
          // A build failure is not rethrown; content is replaced from the exception instead, so
          // the caller still receives bytes.
          content = this.M.i(ex.C());
        }
      }

      return content;
    }

    #region Private methods

    /// <summary>
    /// True when the feed flag or any entry's needsRefresh is set; with no entries only the feed
    /// flag counts.
    /// </summary>
    private bool IsModified()
    {
      if (this.state.Y.Modified)
        return true;
      for (int index = 0; index < entries.Count; ++index)
      {
        if (((AtomEntry)entries.GetItem(index)).needsRefresh)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Loads call this with false so a freshly parsed document does not count as modified.
    /// </summary>
    private void SetModified(Boolean a)
    {
      this.state.Y.Modified = a;
      for (int index = 0; index < entries.Count; ++index)
        ((AtomEntry)entries.GetItem(index)).needsRefresh = a;
    }
    #endregion

    #region Feed-level properties

    /// <summary>
    /// Namespace declarations of the current feed or entry.
    /// </summary>
    public NamespaceList GetNamespaces()
    {
      return (NamespaceList)this.state.h;
    }

    public int NamespaceCount()
    {
      return this.state.h.Count;
    }

    /// <summary>
    /// Feed-level information of the current feed.
    /// </summary>
    public AtomFeed GetFeedInfo()
    {
      return this.state.Y;
    }

    public void SetFeedInfo(AtomFeed value)
    {
      this.state.Y = value;
      // Flagging the new feed makes the next GetContent rebuild from it.
      this.state.Y.Modified = true;
    }

    /// <summary>
    /// Content type of the current feed or entry.
    /// </summary>
    public void SetContentType(string value)
    {
      // Only stored here; PublishEntry, PublishEntries, UpdateContent and ResolveContentType read
      // it.
      this.state.V = value;
    }
    
    public String GetContentType()
    {
      return (String)this.state.V;
    }

    protected internal void SetMimeType(string value)
    {
      base.Wy(value);
    }

    protected internal String GetBaseText()
    {
      return (String)base.xj();
    }
		
    #endregion

    #region Entry-specific properties

    /// <summary>
    /// The entries contained in the current feed.
    /// </summary>
    public NamespaceList GetEntries()
    {
      // The live list: edits through its Add, insert or remove methods are mirrored into the feed
      // element.
      return entries;
    }

    public int EntryCount()
    {
      return entries.Count;
    }
		
    public void SetSlug(string value)
    {
      // Despite the name, this sets the raw header text that ApplyRequestHeaders begins with, last
      // line break trimmed; the Slug header itself comes from SetTitle.
      otherHeaders = TextCodec3.TrimLastLineBreak(value);
    }

    public String GetSlug()
    {
      return otherHeaders;
    }

    protected internal void WriteText(string value) 
    {
      iD(value);
    }

    protected internal String ReadText() 
    {
      return (String)this.yg();
    }
		
    #region Feed and Entry Properties

    /// <summary>
    /// The value sent in the "Slug" request header.
    /// </summary>
    public String GetTitle()
    {
      // A non-empty value makes ApplyRequestHeaders append a Slug header line.
      return this.state.U;
    }

    public void SetTitle(String value)
    {
      this.state.U = value;
    }

    public AtomEntry GetCurrentEntry()
    {
      return this.state.S;
    }

    public void SetCurrentEntry(AtomEntry value)
    {
      this.state.S = value;
    }

    public String GetFilePath()
    {
      return (String)this.state.N;
    }

    public void SetFilePath(String value)
    {
      // A non-empty path makes SaveAsFeed and SaveAsEntry send the file instead of the current
      // entry, and makes ResolveContentType derive a type from its extension.
      this.state.N = value;
    }

    protected internal override String ReadOption(ConfigEntry2 a)
    {
      // Handles only MaxEntries: when a.t() holds, the current cap comes back as text, otherwise
      // a.C() becomes the new cap. Other options go to the base class. A new cap takes effect at
      // the next load.
      if (a.X("MaxEntries"))
      {
        if (a.t())
          return (string)NumberBlock.ToStringValue<object, object>("", (object)this.state.t, 539, 606);

        this.state.t = a.C();
      }
      else
        return base.ReadOption(a);
      return "";
    }

    #endregion

    #region Namespaces

    /// <summary>
    /// Adds a namespace declaration to the root element of the feed.
    /// </summary>
    public void AddNamespace(String prefix, String namespaceUri)
    {
      // The URI is the first constructor argument and the prefix the second; BuildFeed writes
      // GetTag as the prefix and GetOsMajor as the URI.
      this.state.h.Add((Object)new XmlAttribute(namespaceUri, prefix));
    }
		
    #endregion

    #region Commands

    /// <summary>
    /// Sends the specified entry.
    /// </summary>
    public void PublishEntry(String input)
    {
      // Unlike SaveAsFeed, the stored content type is used without ResolveContentType, and no
      // reply is read into content.
      ApplyRequestHeaders();

      base.Wy(this.state.V);
      WK(BufferDefaults.v);
      Dw(input);
    }

    /// <summary>
    /// The header text is otherHeaders followed, when the title is non-empty, by "Slug: ", the
    /// title and CRLF joined by MessageBuilder.Format; the result goes to iD.
    /// </summary>
    private void ApplyRequestHeaders()
    {
      StringBuilder stringBuilder = new StringBuilder(this.otherHeaders);

      if (StringLengthHelper.LengthOf<String>(this.state.U, 681, 650) > 0)
        stringBuilder.Append(MessageBuilder.Format<String, String, String>("Slug: ", this.state.U, "\r\n", 426, 'ǋ'));
      
      iD(stringBuilder.ToString());
    }

    /// <summary>
    /// Returns a value or attribute from the Feed or Entry.
    /// 
    /// <para>An attribute is selected by specifying <c>@</c> before the attribute name, for example
    /// "/feed/entry/@href".</para>
    /// </summary>
    public String ReadProperty(string xPath)
    {
      // An unpositioned parser starts from the feed root.
      if (PropertyWriter.currentNode == null)
        PropertyWriter.currentNode = this.state.Y.Root();

      // Paths containing "/" must include "/feed/" or "/entry/" somewhere; bare names skip this
      // check and go straight to ValidateXPath.
      if (xPath.Contains("/"))
      {
        if (!xPath.Contains("/feed/") && !xPath.Contains("/entry/"))
          throw new PgpException(501, "Invalid property name");
      }

      string str1 = "";
      // Splits off an attribute name at "@", which must not be the first character. For
      // "/feed/entry/@href", "@" sits at index 12, giving element path "/feed/entry/" and
      // attribute "href".
      if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(xPath, "@", 865, '͊') > 0)
      {
        int num = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(xPath, "@", 831, '̔');
        // When the text just before the first "@" contains "[", that "@" belongs to a predicate
        // and a later "@" is searched for; if none is found, the whole path stays an element path.
        if (TextCodec3.SubstringRange(xPath, num - 1, num).Contains("["))
        {
          if (RequestOptions.FindIndex<string, string>(xPath, "@", num + 1, 'ƚ', 'Ǫ') > num)
          {
            int index = RequestOptions.FindIndex<string, string>(xPath, "@", num + 1, '̰', '̀');
            str1 = xPath.Substring(index + 1);
            xPath = xPath.Substring(0, index);
          }
        }
        else
        {
          str1 = xPath.Substring(num + 1);
          xPath = xPath.Substring(0, num);
        }
      }
      // Any navigation failure is reported as the same 501 invalid-name error.
      try
      {
        this.PropertyWriter.ValidateXPath(xPath);
      }
      catch (Exception)
      {
        throw new PgpException(501, "Invalid property name");
      }
      string str2 = "";
      // With an attribute name, the first attribute of the found node whose local name matches is
      // used, and no match is an error. Without one, the node's text from GetNodeAttributes is
      // returned.
      if (StringLengthHelper.LengthOf<String>(str1, 202, 233) > 0)
      {
        QualifiedName ns = this.FindAttribute(this.PropertyWriter.attributeList, str1);
        if (ns == null)
          throw new PgpException(501, "Invalid property name");

        str2 = ns.GetValue();
      }
      else
        str2 = this.PropertyWriter.GetNodeAttributes();

      // Puts the parser back at the document root for the next query; the error paths leave it
      // where navigation stopped.
      this.PropertyWriter.ValidateXPath("/");
      return str2;
    }

    /// <summary>
    /// Linear scan; with duplicate local names the first wins, and no match gives null.
    /// </summary>
    private QualifiedName FindAttribute(NamespaceList nodeStateList, String match)
    {
      for (int index = 0; index < nodeStateList.Count; ++index)
      {
        if (XmlName.AreEqual<string, string>(((QualifiedName)nodeStateList.GetItem(index)).GetLocalName(), match, 755, 644))
          return (QualifiedName)nodeStateList.GetItem(index);
      }
      return null;
    }

    /// <summary>
    /// Sends the specified input and loads the response if it is an ATOM document.
    /// </summary>
    public void PublishEntries(String input)
    {
      // content takes the reply even when the reply is not parsed below.
      ApplyRequestHeaders();

      base.Wy(this.state.V);
      Dk(input);
      content = this.yH();
      // The reply is parsed only when a header named content-type, in any case, equals
      // application/atom+xml exactly; a value carrying parameters does not match. Parsing resets
      // all state through Initialize.
      for (int i = 0; i < this.axn.ItemCount(); ++i)
      {
        TokenBuilder header = (TokenBuilder)this.axn.GetItem(i);
        if (header != null && TextCodec3.EqualsIgnoreCase(header.GetOsMajor(), "content-type") && TextCodec3.EqualsIgnoreCase(header.GetValue(), "application/atom+xml"))
          ParseContent(this.yH());
      }
    }

    /// <summary>
    /// Precedence: an explicit content type; else a type from the extension of a file passing the
    /// existence check; else application/atom+xml when no path is set.
    /// </summary>
    private void ResolveContentType()
    {
      if (StringLengthHelper.LengthOf<string>(this.state.V, 621, 590) > 0)
      {
        Wy(this.state.V);
      }
      else
      {
        if (StringLengthHelper.LengthOf<string>(this.state.N, 928, 899) > 0 && new ByteEncoder(this.state.N).b())
        {
          // The extension is the lowercased text after the last ".", so "photo.PNG" gives "png"
          // and maps to image/png; an extension not listed sets no type here.
          string str = (string)FileServer.ToLowerText<string>(TextCodec3.SubstringFrom(this.state.N, CharFinder.LastIndexOfChar<String>(this.state.N, '.', 437, 'Ǯ') + 1), 1014, 'Ϻ');
          if (XmlName.AreEqual<string, string>(str, "htm", 749, 666))
            this.Wy("text/html");
          else if (XmlName.AreEqual<string, string>(str, "txt", 569, 590))
            this.Wy("text/plain");
          else if (XmlName.AreEqual<string, string>(str, "jpg", 799, 872))
            this.Wy("image/jpg");
          else if (XmlName.AreEqual<string, string>(str, "gif", 246, 129))
            this.Wy("image/gif");
          else if (XmlName.AreEqual<string, string>(str, "bmp", 765, 650))
            this.Wy("image/bmp");
          else if (XmlName.AreEqual<string, string>(str, "png", 933, 978))
            this.Wy("image/png");
          else if (XmlName.AreEqual<string, string>(str, "exe", 771, 884))
            this.Wy("application/stream");
        }
        else if (this.state.N.Length > 0)
        {
          this.Wy(this.state.V);
        }
        else
        {
          this.Wy("application/atom+xml");
        }
      }
    }

    /// <summary>
    /// Sends the file named by the file path, or else the current entry, and takes the returned entry as the current one.
    /// </summary>
    public void SaveAsFeed(string input)
    {
      // The file path picks the mode. With a path, the file must pass the check ResolveContentType
      // also uses, or a "Cannot find file" error is thrown. Without one, the current entry is
      // serialized and sent, and the reply replaces both the current entry and the entry list.
      this.ApplyRequestHeaders();
      this.ResolveContentType();
      if (StringLengthHelper.LengthOf<string>(this.state.N, 1023, 988) > 0)
      {
        bool flag = new ByteEncoder(this.state.N).b();
        if (!flag)
          throw new PgpException(BufferDefaults.t, MessageBuilder.Format<string, string, string>("Cannot find file \"", this.state.N, "\".", 664, '˹'));
        this.r(this.state.N);
        this.WK(BufferDefaults.v);
        this.pv(input);
        this.r("");
      }
      else
      {
        // Runs first so the list handed to the entry includes an Atom declaration.
        this.EnsureAtomNamespace();
        this.state.S.SetChildren((NamespaceList)ArrayListCloner.CloneArrayList<ArrayList>(this.state.h, 706, 682));
        ByteBuffer3 entryData = new ByteBuffer3();
        this.state.S.WriteEntry(entryData);
        this.WK(entryData.r());
        this.pv(input);
        // ContentWriter parses the reply; both AtomEntry objects below wrap its current node and
        // that node's parent, with index -1.
        this.ContentWriter.WriteName(this.M.V(this.yH()));
        this.state.S = new AtomEntry(this.ContentWriter.currentNode, this.ContentWriter.currentNode.GetParent(), -1, this.ContentWriter.GetNodeValue());
        // Clearing removes the entry elements from the feed element, and Add appends the reply's
        // element, leaving one item. That item and the current entry are separate objects over the
        // same node.
        HashWriter.ClearArrayList<ArrayList>(this.entries, 861, 830);
        this.entries.Add((Object)new AtomEntry(this.ContentWriter.currentNode, this.ContentWriter.currentNode.GetParent(), -1, this.ContentWriter.GetNodeValue()));
      }
      // Runs in both modes, so content always holds the reply afterwards.
      this.content = this.yH();
    }

    /// <summary>
    /// Sends the file named by the file path, or else the current entry, as an update and takes the returned entry as the current one.
    /// </summary>
    public void SaveAsEntry(string input)
    {
      // Same flow as SaveAsFeed, with pD in place of pv in both modes.
      this.ApplyRequestHeaders();
      this.ResolveContentType();
      if (StringLengthHelper.LengthOf<string>(this.state.N, 966, 997) > 0)
      {
        bool flag = new ByteEncoder(this.state.N).b();
        if (!flag)
          throw new PgpException(BufferDefaults.t, MessageBuilder.Format<string, string, string>("Cannot find file \"", this.state.N, "\".", 856, '̹'));
        this.r(this.state.N);
        this.WK(BufferDefaults.v);
        this.pD(input);
        this.r("");
      }
      else
      {
        this.EnsureAtomNamespace();
        this.state.S.SetChildren((NamespaceList)ArrayListCloner.CloneArrayList<ArrayList>(this.state.h, 115, 27));
        ByteBuffer3 entryData = new ByteBuffer3();
        this.state.S.WriteEntry(entryData);
        this.WK(entryData.r());
        this.pD(input);
        this.ContentWriter.WriteName(this.M.V(this.yH()));
        this.state.S = new AtomEntry(this.ContentWriter.currentNode, this.ContentWriter.currentNode.GetParent(), -1, this.ContentWriter.GetNodeValue());
        HashWriter.ClearArrayList<ArrayList>(this.entries, 890, 793);
        this.entries.Add((Object)new AtomEntry(this.ContentWriter.currentNode, this.ContentWriter.currentNode.GetParent(), -1, this.ContentWriter.GetNodeValue()));
      }
      this.content = this.yH();
    }

    /// <summary>
    /// Sets a value of the feed element.  A path must start with "/feed/".
    /// </summary>
    public void SetFeedField(string xPath, string manipulation)
    {
      // Paths with "/" must contain "/feed/" and lose their first six characters, so "/feed/title"
      // becomes "title"; a bare "title" passes unchanged.
      if (xPath.Contains("/"))
      {
        if (xPath.Contains("/feed/"))
          xPath = xPath.Substring(StringLengthHelper.LengthOf<string>("/feed/", 47, 12));
        else
          throw new PgpException(501, "Invalid property name");
      }
      this.state.Y.SetValue(xPath, manipulation);
    }
		
    /// <summary>
    /// Writes the ATOM feed to a local file.
    /// </summary>
    public void SaveToFile(string outputFileName)
    {
      // BuildFeed clears the modified flags, so the GetContent call below returns the fresh bytes
      // without building twice. An IOException becomes error 304.
      this.BuildFeed();
      try
      {
        BufferedStreamBase stream = (BufferedStreamBase)(Stream)new OutputStreamAdapter((Stream)new FileDataSink(outputFileName));
        stream.Write(this.GetContent());
        stream.Close();
      }
      catch (IOException)
      {
        throw new PgpException(304, MessageBuilder.Format<string, string, string>("Can't write to file \"", outputFileName, "\".", 27, 'z'));
      }
    }

    /// <summary>
    /// Reads an ATOM feed file.
    /// </summary>
    public void LoadFeed(string input)
    {
      // Unlike LoadDocument, this requires a feed root and lets navigation errors through
      // unwrapped.
      this.Initialize();
      this.SetModified(false);

      PropertyWriter.ParseFile(input);
      PropertyWriter.ValidateXPath("/");
      this.state.h = PropertyWriter.GetNamespaceList() as NamespaceList;

      PropertyWriter.ValidateXPath("/feed");
      this.state.Y.Root(PropertyWriter.currentNode);
      entries = new EntryList(PropertyWriter.currentNode);
      int index = 0;
      // The index counts every child, not just entries, so each AtomEntry records its position
      // among all children: children title, entry, entry give indices 1 and 2. With a cap of 2, a
      // third entry is skipped; -1 keeps all. AddEntry leaves the document alone because these
      // elements are already in it.
      for (XmlElement w = (XmlElement)PropertyWriter.currentNode.GetFirstChild(); w != null; w = (XmlElement)w.GetNextSibling())
      {
        if (TextCodec3.EqualsIgnoreCase("entry", w.GetLocation()) && (this.state.t == -1 || entries.Count < this.state.t))
          entries.AddEntry(new AtomEntry(w, PropertyWriter.currentNode, index, ""));
        ++index;
      }

      // Repeated because the earlier call ran on the empty list; this one clears the new entries'
      // flags.
      this.SetModified(false);
    }

    /// <summary>
    /// Sends the input and loads the response.
    /// </summary>
    public void UpdateContent(string input)
    {
      this.ApplyRequestHeaders();

      base.Wy(this.state.V);
      Dk(input);
      // Only a non-empty reply is parsed; an empty one leaves the previous document in place, but
      // content still becomes that reply.
      this.content = this.yH();
      if (this.content != null && this.content.Length > 0)
        this.ParseContent(this.content);
    }

    /// <summary>
    /// Reads the input data into the current data buffer.
    /// </summary>
    protected internal void ParseContent(byte[] input) 
    {
      // content keeps the raw input, BOM included, while the decoded text skips it: for 10 input
      // bytes starting with the BOM, M.r gets offset 3 and length 7.
      Initialize();

      content = input;

      if (ByteBuffer3.Q(input, Utf8Bom))
      {
        LoadDocument(M.r(input, Utf8Bom.Length, input.Length - Utf8Bom.Length));
      }
      else
      {
        LoadDocument(M.V(input));
      }
    }

    /// <summary>
    /// A root element named "entry" makes a single-entry document: the list binds to that element
    /// and holds one AtomEntry whose element and parent are both the root, index 0, while feed info
    /// stays the blank AtomFeed from Initialize. Otherwise a feed root is required and its entry
    /// children are collected as in LoadFeed.
    /// </summary>
    private void LoadDocument(String input)
    {
      this.SetModified(false);

      PropertyWriter.WriteName(input);
      PropertyWriter.ValidateXPath("/");
      this.state.h = PropertyWriter.GetNamespaceList() as NamespaceList;

      if (XmlName.AreEqual<string, string>(PropertyWriter.GetNodePrefix(), "entry", 540, 619))
      {
        PropertyWriter.ValidateXPath("/entry");
        entries = new EntryList(PropertyWriter.currentNode);
        entries.AddEntry(new AtomEntry(PropertyWriter.currentNode, PropertyWriter.currentNode, 0, ""));
      }
      else 
      {
        try
        {
          PropertyWriter.ValidateXPath("/feed");
        }
        catch (Exception)
        {
          // Wrapped so that a document with neither root gives a readable message.
          throw new PgpException("Invalid feed: feed element not found.");
        }

        this.state.Y.Root(PropertyWriter.currentNode);
        entries = new EntryList(PropertyWriter.currentNode);

        int index = 0;
        for (XmlElement feed = (XmlElement)PropertyWriter.currentNode.GetFirstChild(); feed != null; feed = (XmlElement)feed.GetNextSibling())
        {
          if (TextCodec3.EqualsIgnoreCase("entry", feed.GetLocation()) && (this.state.t == -1 || entries.Count < this.state.t))
            entries.AddEntry(new AtomEntry(feed, PropertyWriter.currentNode, index, ""));
          ++index;
        }
      }

      SetModified(false);
    }

    /// <summary>
    /// Adds a default Atom declaration only when no entry already has the Atom URI or the "xmlns"
    /// tag. A default declaration for another URI also stops it, which avoids a second default
    /// attribute. An empty list gains one entry.
    /// </summary>
    private void EnsureAtomNamespace()
    {
      for (int i = 0; i < this.state.h.Count; ++i)
      {
        XmlAttribute f = (XmlAttribute)this.state.h.GetItemAt(i);
        if (XmlName.AreEqual<string, string>("http://www.w3.org/2005/Atom", f.GetOsMajor(), 994, 917) || XmlName.AreEqual<string, string>(XmlnsPrefix, f.GetTag(), 264, 383))
          return;
      }
      this.state.h.Add((Object)new XmlAttribute("http://www.w3.org/2005/Atom", XmlnsPrefix));
    }

    /// <summary>
    /// Writes the XML declaration, the feed start tag with one attribute per namespace entry, the
    /// body from the feed's WriteTo and the closing tag; content is replaced and every modified
    /// flag cleared.
    /// </summary>
    private void BuildFeed()
    {
      ByteBuffer3 feedData = new ByteBuffer3();
      feedData.G("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");

      EnsureAtomNamespace();
      for (int i = 0; i < this.state.h.Count; ++i)
      {
        XmlAttribute o = (XmlAttribute)this.state.h.GetItemAt(i);
        feedData.O("");

        // The default declaration gets no ":tag" part.
        if (!XmlName.AreEqual<string, string>(o.GetTag(), XmlnsPrefix, 215, 160))
        {
          feedData.O(":");
          feedData.O(o.GetTag());
        }

        feedData.O("=\"");
        feedData.O(o.GetOsMajor());
        feedData.O("\"");
      }

      feedData.O(">");
      this.state.Y.WriteTo(feedData);
      feedData.O("\r\n</feed>");

      content = feedData.r();
      SetModified(false);
    }

    #endregion
    #endregion

    #region NotificationHandlers

    /// <summary>
    /// Each handler below forwards its event to the emitter when one exists and drops it otherwise.
    /// </summary>
    public override void OnComment(int statusCode, string description)
    {
      if (emitter != null)
        emitter.s(statusCode, description);
    }

    public override void OnStartElement(string name, int index, string value, string extra)
    {
      // The extra argument is not forwarded.
      if (emitter != null)
        emitter.W(name, index, value);
    }

    public override void OnEndElement(int offset, string text)
    {
      // The only handler that also calls the base implementation, and it does so before
      // forwarding.
      base.OnEndElement(offset, text);

      if (emitter != null)
        emitter.W(offset, text);
    }

    public override void OnCharacterCode(int bytesThisPortion)
    {
      if (emitter != null)
        emitter.W(bytesThisPortion);
    }

    public override void OnBinaryData(int index, long position, byte[] data)
    {
      if (emitter != null)
        emitter.T(index, position, this.aud[index].Q(position), data);
    }

    public override void OnMarker(int bytesThisPortion)
    {
      if (emitter != null)
        emitter.s(bytesThisPortion);
    }

    public override void OnText(int code, string text)
    {
      if (emitter != null)
        emitter.l(code, text);
    }

    public override void OnAttribute(string name, string value)
    {
      if (emitter != null)
        emitter.N(name, value);
    }

    public override void OnBooleanArray(string name, Boolean[] values)
    {
      if (emitter != null)
        emitter.C(name, values);
    }

    public override void OnDeclaration(string name, string value, string version, string encoding, string standalone, Boolean flag)
    {
      if (emitter != null)
        emitter.v(name, value, version, encoding, standalone, flag);
    }

    public override void OnQualifiedName(string name, int index, string value)
    {
      if (emitter != null)
        emitter.N(name, index, value);
    }

    public override void OnNamespaceDeclaration(int code, string text, string name)
    {
      if (emitter != null)
        emitter.l(code, text, name);
    }

    #endregion
  }
}
