/*
 * Keeps an RSS feed both as a raw byte buffer and as an object model (a channel, extra root
 * attributes and an item list), and converts between the two. Text or file input lands in data and
 * is parsed by ParseDocument, which resets the model, walks the parsed tree through LoadChildren
 * and records the version. Property reads and writes by path, such as "channel/title" or
 * "item[2]/enclosure@url", go through SplitPath and ResolveElement, and writes set isDirty.
 * GetContent and SaveToFile rebuild the bytes through BuildDocument only when the component or an
 * item is dirty. Notifications from the base class are forwarded to the container when it
 * implements IDocumentHandler.
 */
using System;
using System.IO;
namespace Asn1Codec {

    /// <summary>
    ///  RSS feed component.
    /// </summary>
    internal sealed class RssComponent : AtomFeedBase, IFieldWriter, IPathHandler {
        /// <summary>
        /// Error codes carried by OpmlException for a bad version, a bad list index or an unknown
        /// property path; other failures in this class use 202, 304 and 305.
        /// </summary>
        public const int InvalidVersionError = 230;
        public const int ExtraErrorCode = 231;
        public const int InvalidIndexError = 232;
        public const int InvalidPropertyError = 233;

        const int DefaultErrorCode = 230;

        const String PrefixMarker = "ȹƇƑ";
        /// <summary>
        /// Slots of the three-part array returned by SplitPath: element, name and attribute.
        /// </summary>
        const int PartElement = 0;
        const int PartName = 1;
        const int PartAttribute = 2;
        /// <summary>
        /// SetValueFormat accepts only TextKind and NumberKind; FlagKind is also used below as an
        /// upper level in the rule tables.
        /// </summary>
        public const int TextKind = 0;
        public const int NumberKind = 1;
        public const int ListKind = 2;
        public const int FlagKind = 4;
        /// <summary>
        /// Level values passed to ElementRule as upper and lower bounds.
        /// </summary>
        const int LevelZero = 0;
        const int LevelOne = 1;
        const int LevelTwo = 2;
        const int LevelThree = 3;
        public const int ZeroState = 0;
        public const int OneState = 1;
    /// <summary>
    /// Indexed by the version number kept in o.O: 1 to 3 give "0.91", "0.92" and "2.0", and for 0
    /// BuildDocument writes no version attribute at all.
    /// </summary>
    static string[] versionNames;
    static int[] versionBits;

    /// <summary>
    /// Static rule tables keyed by element path; each value is an ElementRule built as (upper,
    /// lower), so (LevelOne, LevelZero) allows levels 0 to 1.
    /// </summary>
    static System.Collections.Hashtable channelRules;
    static System.Collections.Hashtable channelExtraRules;

    static System.Collections.Hashtable itemExtraRules;
    static System.Collections.Hashtable itemRules;

    /// <summary>
    /// Channel element whose properties are reached through the "channel" path part.
    /// </summary>
    FeedChannel channel;
    /// <summary>
    /// Extra attributes written onto the rss element; slots may be null until EnsureAttribute fills
    /// them.
    /// </summary>
    EntryList attributes;
    /// <summary>
    /// Text emitted before the rss element; when empty, BuildDocument writes a default UTF-8
    /// declaration instead.
    /// </summary>
    string xmlProlog;
    /// <summary>
    /// Raw document bytes: input waiting for ParseDocument and the output of BuildDocument both
    /// live here, so GetContent reads it after any rebuild.
    /// </summary>
    byte[] data;

    /// <summary>
    /// Set by changes to the version, properties, attributes or prolog; item edits are tracked by
    /// each item's own IsDirty instead.
    /// </summary>
    bool isDirty;

    jz valueStore;

    /// <summary>
    /// Escape mode handed to dirty items in BuildDocument; only 0 or 1 pass SetValueFormat.
    /// </summary>
    public int valueFormat;


    static RssComponent () {
        versionNames = new String[] {"", "0.91", "0.92", "2.0"};

        versionBits = new int[]{LevelZero, LevelOne, LevelTwo, FlagKind};

        // Keys with a slash name children of image and textInput, the same form ReadProperty
        // produces after prefixing "channel/".
        channelRules = new System.Collections.Hashtable();
          HashtableUtil.Y(channelRules, "title", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "link", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "description", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "language", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "copyright", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "managingEditor", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "webMaster", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "pubDate", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "lastBuildDate", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "docs", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "ttl", new ElementRule(FlagKind, LevelZero));
          HashtableUtil.Y(channelRules, "generator", new ElementRule(FlagKind, LevelZero));
          HashtableUtil.Y(channelRules, "rating", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "skipHours", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "skipDays", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "category", new ElementRule(FlagKind, LevelZero));
          HashtableUtil.Y(channelRules, "cloud", new ElementRule(LevelTwo, LevelZero));
          HashtableUtil.Y(channelRules, "image/description", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "image/url", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "image/title", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "image/link", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "image/width", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "image/height", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(channelRules, "textInput/title", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "textInput/description", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "textInput/name", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(channelRules, "textInput/link", new ElementRule(LevelOne, LevelOne));

        channelExtraRules = new System.Collections.Hashtable();


        itemExtraRules = new System.Collections.Hashtable();
        itemRules = new System.Collections.Hashtable();
          HashtableUtil.Y(itemRules, "title", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(itemRules, "description", new ElementRule(LevelOne, LevelOne));
          HashtableUtil.Y(itemRules, "link", new ElementRule(LevelOne, LevelZero));
          HashtableUtil.Y(itemRules, "author", new ElementRule(FlagKind, LevelZero));
          HashtableUtil.Y(itemRules, "comments", new ElementRule(FlagKind, LevelZero));
          HashtableUtil.Y(itemRules, "pubDate", new ElementRule(FlagKind, LevelZero));
          HashtableUtil.Y(itemRules, "source", new ElementRule(LevelTwo, LevelZero));
          HashtableUtil.Y(itemRules, "category", new ElementRule(LevelTwo, LevelZero));
          HashtableUtil.Y(itemRules, "guid", new ElementRule(FlagKind, LevelZero));
          HashtableUtil.Y(itemRules, "enclosure", new ElementRule(LevelTwo, LevelZero));
    }

    /// <summary>
    ///  Create a new RSS instance.
    /// </summary>
    public RssComponent(object container, object syncer) : base(container, syncer) {
      // o must exist before anything else, because the item list, item limit, version and parser
      // below all live on it.
      o = new Block16CipherTransform.PlaceholderP();

      this.channel = new FeedChannel();
      this.attributes = new EntryList();

      o.N = new EntryList();
      // -1 means no limit on how many parsed items LoadChildren keeps; see the MaxItems setting.
      o.Y = -1;
      o.O = 0;
      this.xmlProlog = "";
      this.data = SessionBase.v;

      this.isDirty = false;

      this.o.b = null;
      this.valueStore = null;
      // Content-type checking starts on, so LoadAtom rejects Atom data unless CheckContentType is
      // turned off.
      this.o.D = true;
      this.o.M = null;
      this.valueFormat = 0;

      // Events are forwarded only when the container implements IDocumentHandler; otherwise o.M
      // stays null and every forwarder below does nothing.
      if (container is IDocumentHandler) {
        this.o.M = container as IDocumentHandler;
      }
      this.ie(0);
      // The parser and value store are created before Reset runs, since Reset calls FinishNode and
      // SetBuildDom on the parser and also uses valueStore.
      this.o.b = new MarkupParser(this, syncer);
      this.M.H("UTF-8");
      this.valueStore = new jz(this, syncer);

      // Any OpmlException from the initial reset is swallowed, so construction itself does not
      // fail on it.
      try {
        this.Reset();
      } catch (OpmlException e) { }
    }

    public override void OnOpenChanged(bool disposing) {
      // Disposes the parser and value store before the base class handles the change.
      if (this.o.b != null) {
        this.o.b.Dispose();
      }
      if (this.valueStore != null) {
        this.valueStore.Dispose();
      }
      base.OnOpenChanged(disposing);
    }

    /// <summary>
    ///  Set the RSS data as a string/text.
    /// </summary>
    /// <param name="MessageText">The RSS document text.</param>
    public void SetContent(string MessageText) {
      // Replaces the raw bytes and parses them at once, discarding the current channel, items and
      // attributes.
      this.data = PemEncodingHelper.EncodeDefault(MessageText);
      this.ParseDocument();
    }

    /// <summary>
    ///  Return a string representation of the RSS document.
    /// </summary>
    public string GetContent() {
      object ex1 = null;

      // Bytes are rebuilt only when something changed; otherwise the parsed or last built bytes
      // are returned as they are.
      if (this.NeedsRebuild()) {
        try {
          this.BuildDocument();
        }
        catch (OpmlException ex2) {
          // A build failure does not throw: the error message becomes the document text, so
          // callers get it back as the content.
          ex1 = ex2;
          this.data = PemEncodingHelper.EncodeDefault(((OpmlException) ex1).FormatMessage());
        }
      }

      return (string) this.M.V(this.data);
    }

    /// <summary>
    /// True when the component itself changed or any item reports IsDirty, checked in list order
    /// and stopping at the first hit.
    /// </summary>
    bool NeedsRebuild() {
      if (this.isDirty) {
        return true;
      }

      for (int num1 = 0; num1 < this.o.N.ItemCount(); num1++) {
        if (this.GetItemAt(num1).IsDirty) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    ///  Sets the RSS version to generate.
    /// </summary>
    public void SetVersion(int value) {
      // Only 0 to 3 are valid, matching the four entries of versionNames.
      if ((value < 0) || (value > 3)) {
        throw new OpmlException(InvalidVersionError, "Invalid RSS version.");
      }

      this.o.O = value;
      this.isDirty = true;
    }

    /// <summary>
    ///  This indicates the RSS version we have been able to assume/determine.
    /// </summary>
    public int GetVersion() {
      return this.o.O;
    }

    /// <summary>
    ///  Access the additional attributes of the channel element.
    /// </summary>
    public XmlAttribute GetAttribute(int Index) {
      // Throws InvalidIndexError for an out-of-range index and creates the attribute on first
      // access if its slot is null.
      this.EnsureAttribute(Index);
      return (XmlAttribute) this.attributes.GetItem(Index);
    }

    internal void EnsureAttribute(int index) {
      if ((index < 0) || (index >= this.attributes.ItemCount())) {
        throw new OpmlException(InvalidIndexError, "Invalid array index.");
      }

      // Fills an empty slot on demand, so callers never receive null for a valid index.
      if (this.attributes.GetItem(index) == null) {
        this.attributes.SetItem(new XmlAttribute(), index);
      }
    }

    /// <summary>
    ///  Access all of the additional channel attributes at once.
    /// </summary>
    public EntryList GetAttributes() {
      return this.attributes;
    }

    /// <summary>
    ///  Access the RSS channel element.
    /// </summary>
    public FeedChannel GetChannel() {
      return this.channel;
    }

    public void SetChannel(FeedChannel value) {
      this.channel = value;
    }

    /// <summary>
    ///  Access the internal ArrayList of RSS item elements.
    /// </summary>
    public EntryList GetItems() {
      // Returns the live list, so changes made through it skip the index checks here and do not
      // set isDirty.
      return this.o.N;
    }

    /// <summary>
    ///  The number of RSS item elements in the underlying list.
    /// </summary>
    public int GetItemCount() {
      return this.o.N.ItemCount();
    }

    void CheckItemIndex(int index) {
      if ((index < 0) || (index >= this.o.N.ItemCount())) {
        throw new OpmlException(InvalidIndexError, "Invalid array index.");
      }
    }

    /// <summary>
    /// Index-checked lookup; throws InvalidIndexError rather than returning null.
    /// </summary>
    FeedItem GetItemAt(int Index) {
      this.CheckItemIndex(Index);
      return (FeedItem) this.o.N.GetItemAt(Index);
    }

    /// <summary>
    ///  This affects Item's get/set methods.
    /// </summary>
    public void SetValueFormat(int value) {
      // Only TextKind (0) and NumberKind (1) are accepted; ListKind and FlagKind raise error 202.
      if ((value == TextKind) || (value == NumberKind)) {
        this.valueFormat = value;
      } else {
        throw new OpmlException(202, "Invalid value for ValueFormat.");
      }
    }

    /// <summary>
    ///  This affects Item's get/set methods.
    /// </summary>
    public int GetValueFormat() {
      return this.valueFormat;
    }

    /// <summary>
    /// Handles named configuration entries: when e.t() is true, the current value is returned as
    /// text; otherwise a new value is read from e and stored, and "" is returned. Names not handled
    /// here go to the base class.
    /// </summary>
    protected internal override string ApplySetting(IConfigReader e) {
      if (e.X("ValueFormat")) {
        if (e.t()) {
          return NumberBlock.JoinPair<object, object>("", this.GetValueFormat(), 819, 886) as string;
        }
        this.SetValueFormat(e.C());
      } else if (e.X("GetPropertyCount")) {
        return this.GetPropertyCount(e.b());
      } else if (e.X("MaxItems")) {
        if (e.t()) {
          return NumberBlock.JoinPair<object, object>("", this.o.Y, 906, 975) as string;
        }
        // Limits how many items a later parse keeps; it does not trim items already loaded and
        // does not mark the component dirty.
        this.o.Y = e.C();
      } else if (e.X("XMLProlog")) {
        if (e.t()) {
          return this.xmlProlog;
        }
        // Replacing the prolog changes the output, so the document is marked for rebuild.
        this.xmlProlog = e.W();
        this.isDirty = true;
      } else if (e.X("ItemAdditionalData") && !e.t()) {
        int num1 = e.r();
        if ((num1 >= 0) && (num1 < this.o.N.ItemCount())) {
          ((FeedItem) this.o.N.GetItem(num1)).SetTrailingText(e.W());
        }
      } else if (e.X("CheckContentType")) {
        if (e.t()) {
          return NumberBlock.JoinPair<object, object>("", this.o.D, 600, 541) as string;
        }
        // Controls whether LoadAtom refuses data whose content type is Atom.
        this.o.D = e.u();
      } else {
        return base.ApplySetting(e);
      }

      return "";
    }

    /// <summary>
    /// Splits the path and passes the name part to CountMatches on the element that the element
    /// part resolves to; "item[1]/category" asks the first item about "category".
    /// </summary>
    string GetPropertyCount(string path) {
      string[] textArray1 = this.SplitPath(path);

      return this.ResolveElement(textArray1[PartElement]).CountMatches(textArray1[PartName]);
    }

    /// <summary>
    /// Splits a property path into element, name and attribute: "item[2]/enclosure@url" gives
    /// "item[2]", "enclosure" and "url", and "title" gives "channel", "title" and "". Only the
    /// first slash splits, so "channel/image/url" keeps "image/url" as the name. A slash at
    /// position 0 also falls back to "channel" and leaves the whole path, slash included, as the
    /// name.
    /// </summary>
    string[] SplitPath(string path) {
      string[] textArray1 = new string[3];

      int num1 = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(path, "/", 578, 'ɩ');
      if (num1 <= 0) {
        textArray1[PartElement] = "channel";
        num1 = 0;
      }
      else {
        textArray1[PartElement] = PemEncodingHelper.SubstringRange(path, 0, num1);
        path = PemEncodingHelper.SubstringFrom(path, num1 + 1);
      }

      // Only the first @ splits; without one the attribute part is empty, which later selects the
      // element's own value.
      num1 = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(path, "@", 658, 'ʹ');
      if (num1 < 0) {
        textArray1[PartName] = path;
        textArray1[PartAttribute] = "";
      }
      else {
        textArray1[PartName] = PemEncodingHelper.SubstringRange(path, 0, num1);
        textArray1[PartAttribute] = PemEncodingHelper.SubstringFrom(path, num1 + 1);
      }

      return textArray1;
    }

    /// <summary>
    ///  Get channel/item properties.
    /// </summary>
    public string ReadProperty(string path) {
      // Paths starting with image or textinput in any case are prefixed, so "image/url" becomes
      // "channel/image/url" and resolves to the channel with the name "image/url".
      if (TripleDesHelper.MatchStrings<string, string>(FileServer.ToLowerText<string>(path, 307, 'Ŀ'), "image", 763, 712) || TripleDesHelper.MatchStrings<string, string>(FileServer.ToLowerText<string>(path, 113, '}'), "textinput", 564, 519)) {
        path = AtomFeed.ConcatValues<string, string>("channel/", path, 692, 653);
      }

      string[] textArray1 = this.SplitPath(path);
      FeedElement pw1 = this.ResolveElement(textArray1[PartElement]);
      FeedElement element1 = (FeedElement) pw1.FindElement(textArray1[PartName]);

      // A name the resolved element does not know raises InvalidPropertyError with the full path.
      if (element1 == null) {
        throw new OpmlException(InvalidPropertyError, MessageBuilder.Format<string, string, string>("Invalid property name (", path, ").", 966, 'Χ'));
      }

      // With an attribute part, that attribute's text is returned, and a missing attribute is an
      // error rather than an empty result.
      if (StringLengthHelper.LengthOf<string>(textArray1[PartAttribute], 721, 754) > 0) {
        string text1 = element1.GetChildValue(textArray1[PartAttribute]) as string;

        if (text1 == null) {
          throw new OpmlException(InvalidPropertyError, "Invalid attribute name (" + path + ").");
        }
        return text1;
      }
      else {
        return element1.GetValue();
      }
    }

    /// <summary>
    ///  Set channel/item properties.
    /// </summary>
    public void WriteProperty(string path, string value) {
      // Uses the same path handling as ReadProperty, so both accept the same paths.
      if (TripleDesHelper.MatchStrings<string, string>(FileServer.ToLowerText<string>(path, 568, 'ȴ'), "image", 567, 516) || TripleDesHelper.MatchStrings<string, string>(FileServer.ToLowerText<string>(path, 626, 'ɾ'), "textinput", 678, 661)) {
        path = AtomFeed.ConcatValues<string, string>("channel/", path, 171, 146);
      }

      string[] textArray1 = this.SplitPath(path);
      FeedElement pw1 = this.ResolveElement(textArray1[PartElement]);
      FeedElement element1 = (FeedElement) pw1.FindElement(textArray1[PartName]);

      if (element1 == null) {
        throw new OpmlException(InvalidPropertyError, MessageBuilder.Format<string, string, string>("Invalid property name (", path, ").", 294, 'Ň'));
      }

      if (StringLengthHelper.LengthOf<string>(textArray1[PartAttribute], 718, 749) > 0) {
        element1.SetChildValue(textArray1[PartAttribute], value);
      }
      else {
        element1.SetValue(value);
      }

      // Every successful write marks the document for rebuild.
      this.isDirty = true;
    }

    /// <summary>
    ///  Set the underlying datasource.
    /// </summary>
    public void LoadBytes(string s) {
      // data is replaced with a copy, made by CopyBytesOrEmpty, of what yH returns; nothing is
      // parsed here.
      this.Dk(s);
      this.data = PemEncodingHelper.CopyBytesOrEmpty(this.yH());
    }

    /// <summary>
    ///  Set the underlying datasource.
    /// </summary>
    public void LoadText(string s) {
      // The current content is serialized first, rebuilding it if dirty, then base.pD runs and
      // data is replaced from yH.
      this.WK(this.M.i(this.GetContent()));

      base.pD(s);

      this.data = PemEncodingHelper.CopyBytesOrEmpty(this.yH());
    }

    /// <summary>
    ///  Load the feed from the specified source and parse it.
    /// </summary>
    public void LoadAtom(string atomMessage) {
      // Loads the bytes, refuses them when content-type checking is on and xA reports
      // application/atom+xml in any case, and only then parses.
      this.LoadBytes(atomMessage);

      if (this.o.D && PemEncodingHelper.EqualsIgnoreCase(this.xA(), "application/atom+xml")) {
        throw new OpmlException(InvalidVersionError, "Cannot parse Atom data.");
      }

      this.ParseDocument();
    }

    /// <summary>
    ///  Add an item element based on a simple title.
    /// </summary>
    public void AddItem(string title) {
      // Inserts at position 0, so each new item goes to the front of the list.
      this.InsertItem(LevelZero, title, "", "");
    }

    /// <summary>
    ///  Add an item element with a title, link, and description.
    /// </summary>
    public void AddItemFields(string title, string link, string description) {
      this.InsertItem(LevelZero, title, link, description);
    }

    /// <summary>
    ///  Add an item element.
    /// </summary>
    public void InsertItem(int index, string title, string link, string description) {
      // An empty list lets any non-negative index pass this check; a non-empty list accepts only 0
      // to ItemCount - 1, so inserting after the last item is refused: with 3 items, index 3
      // throws 202.
      if ((index < 0) || ((this.GetItemCount() > 0) && (index >= this.GetItemCount()))) {
        throw new OpmlException(202, "Index must be between 0 and ItemCount.");
      }

      this.o.N.InsertItem(new FeedItem(title, link, description), index);
      this.isDirty = true;
    }

    /// <summary>
    ///  Remove an item element.
    /// </summary>
    public void RemoveItem(int index) {
      this.CheckItemIndex(index);
      this.o.N.RemoveAtIndex(index);
    }

    /// <summary>
    ///  Add an additional attribute to the channel element.
    /// </summary>
    public void AddAttribute(string name, string value) {
      // Appends at the end; a repeated name is added again rather than merged, which is why
      // SetAttribute searches first.
      DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(this.attributes, new XmlAttribute(value, name), 'ƈ', 408);
      this.isDirty = true;
    }

    /// <summary>
    /// Returns the first index whose tag equals name, or -1; GetAttribute fills any null slot along
    /// the way.
    /// </summary>
    internal int FindAttribute(string name) {
      for (int num1 = 0; num1 < this.attributes.ItemCount(); num1++) {
        if (XmlName.AreEqual<string, string>(this.GetAttribute(num1).GetTag(), name, 483, 404)) {
          return num1;
        }
      }

      return -1;
    }

    /// <summary>
    ///  Set an additional attribute on the channel element to the specified value, adding it if needed.
    /// </summary>
    public void SetAttribute(string name, string value) {
      int num1;

      // An empty name targets the first attribute, which throws InvalidIndexError when there are
      // none.
      if (StringLengthHelper.LengthOf<string>(name, 316, 287) == 0) {
        this.GetAttribute(0).SetValue(value);
      }
      else if ((num1 = this.FindAttribute(name)) >= 0) {
        this.GetAttribute(num1).SetValue(value);
      }
      else {
        this.AddAttribute(name, value);
      }

      this.isDirty = true;
    }

    /// <summary>
    ///  Clear the state of the control.
    /// </summary>
    public override void Reset() {
      // Returns the model to defaults: version 3, text value format, and no items, attributes,
      // prolog or bytes, with isDirty cleared.
      this.channel.Reset();

      TableInfoCollection.ClearArrayList<System.Collections.ArrayList>(this.o.N, 747, 648);
      this.data = SessionBase.v;

      this.o.O = 3;
      TableInfoCollection.ClearArrayList<System.Collections.ArrayList>(this.attributes, 746, 649);

      // The parser is cleared and set to build a DOM again before the next parse.
      this.o.b.FinishNode();
      this.o.b.SetBuildDom(true);

      this.xmlProlog = "";
      this.isDirty = false;

      this.SetValueFormat(TextKind);

      this.valueStore.l();
    }

    /// <summary>
    ///  Get a stored value.
    /// </summary>
    public string GetStoredValue(string key) {
      return (string) this.valueStore.a(key);
    }

    /// <summary>
    ///  Set a stored value.
    /// </summary>
    public void SetStoredValue(string text) {
      this.valueStore.O(text);
    }

    /// <summary>
    ///  Load the contents of the document from a local file.
    /// </summary>
    public void LoadFromFile(string path) {
      // The file is read in chunks of SessionBase.B bytes and gathered in nA1 until ReadRange
      // returns 0 or less.
      ByteBuffer3 nA1 = new ByteBuffer3();
      StreamAdapter stream1 = null;

      try {
        stream1 = (StreamAdapter) (Stream) new InputStreamAdapter(new FileStreamReader(path));
        byte[] buffer1 = new byte[SessionBase.B];

        int num1 = 0;

        while ((num1 = stream1.ReadRange(buffer1, 0, buffer1.Length)) > 0) {
          nA1.j(buffer1, 0, num1);
        }
      } catch (IOException) {
        // Any read error is reported as error 305 with the path; errors while closing are ignored.
        throw new OpmlException(305, MessageBuilder.Format<string, string, string>("Can't read file \"", path, "\".", 380, 'ĝ'));
      } finally {
        if (stream1 != null) {
          try {
            stream1.Close();
          } catch (IOException ex) { }
        }
      }

      // The gathered bytes replace data only after a full read, so a failed read leaves the
      // current document untouched.
      this.data = nA1.r();
      this.ParseDocument();
    }

    /// <summary>
    ///  Save the contents of the document to a local file.
    /// </summary>
    public void SaveToFile(string path) {
      StreamAdapter stream1 = null;

      try {
        // GetContent rebuilds first if needed, so the file holds current edits; write failures
        // become error 304.
        stream1 = (StreamAdapter) (Stream) new OutputStreamAdapter(new FileOutputStream(path));
        stream1.Write(this.M.i(this.GetContent()));
      } catch (IOException) {
        throw new OpmlException(304, MessageBuilder.Format<string, string, string>("Can't write to file \"", path, "\".", 137, 'è'));
      } finally {
        if (stream1 != null) {
          try {
            stream1.Close();
          } catch (IOException ex) { }
        }
      }
    }

    /// <summary>
    /// Maps the element part of a path to a model object: "channel" in any case is the channel, and
    /// "item[n]" is the item at n - 1, so numbering starts at 1. For "item[2]", the digits between
    /// position 5 and the ']' at 6 are read, giving index 1.
    /// </summary>
    FeedElement ResolveElement(string path) {
      if (PemEncodingHelper.EqualsIgnoreCase(path, "channel")) {
        return this.channel;
      }

      if (!TripleDesHelper.MatchStrings<string, string>(FileServer.ToLowerText<string>(path, 849, '͝'), "item", 916, 935)) {
        throw new OpmlException(InvalidPropertyError, MessageBuilder.Format<string, string, string>("Invalid property name (", path, ").", 25, 'x'));
      }

      int num1 = -1;

      // Anything longer than "item" must have '[' at position 4; plain "item" leaves num1 at -1
      // and fails with InvalidIndexError below.
      if (StringLengthHelper.LengthOf<string>(path, 799, 828) > 4) {
        if (CryptoHelpers.GetCharAt<string>(path, 4, 576, 619) != '[') {
          throw new OpmlException(InvalidPropertyError, MessageBuilder.Format<string, string, string>("Invalid property name (", path, ").", 423, 'ǆ'));
        }

        num1 = ArticleInfo.FindIndex<string, string>(path, "]", 4, 'ˁ', 'ʱ');
      }

      if (num1 > -1) {
        num1 = KeyStoreEntry.LookupTableIndex<string>(PemEncodingHelper.SubstringRange(path, 5, num1), '¹', 204) - 1;
      }
      else {
        throw new OpmlException(InvalidIndexError, "Invalid array index.");
      }

      return (FeedElement) this.o.N.GetItem(num1);
    }


    /// <summary>
    ///  Create a string representation of the RSS document.
    /// </summary>
    void BuildDocument() {
      // Version 0 writes a bare rss start tag; other versions add version="..." from versionNames,
      // so 3 gives version="2.0".
      object obj1 = (this.o.O != 0) ? MessageBuilder.Format<string, string, string>("version=\"", versionNames[this.o.O], "\"", 799, ';') : "";
      TextBuilder2 builder1 = new TextBuilder2();
      int num2;
      XmlAttribute attribute1;
      if (XmlName.AreEqual<string, string>(this.channel.ItemCount(), "", 547, 596)) {
        this.channel.CountMatches("IP*Works! Version 7.0 RSS Component");
      }

      // A prolog set by a caller or built from processing instructions replaces the default
      // declaration and gets a trailing CRLF if it lacks one.
      if ((this.xmlProlog != null) && (StringLengthHelper.LengthOf<string>(this.xmlProlog, 916, 951) > 0)) {
        builder1.Append(this.xmlProlog);

        if (!Poly1305Mac.EndsWithText<string, string>(this.xmlProlog, "\r\n", 'ʵ', 'ʝ')) {
          builder1.Append("\r\n");
        }
      } else {
        builder1.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
      }

      builder1.Append(AtomFeed.ConcatValues<string, string>("<rss ", obj1 as string, 765, 708));

      for (num2 = 0; num2 < this.attributes.ItemCount(); num2++) {
        attribute1 = this.GetAttribute(num2);

        builder1.Append("");
        if (StringLengthHelper.LengthOf<string>(attribute1.GetTag(), 644, 679) > 0) {
          builder1.Append(":");
          builder1.Append(attribute1.GetTag());
        }

        builder1.Append("=\"");
        builder1.Append(attribute1.GetOsMajor());
        builder1.Append("\"");
      }

      builder1.Append(">\r\n");

      // Channel parts are written in a fixed order (start tag, content, image, textInput), then
      // the items, then WriteEnd closes the document.
      this.channel.WriteStart(builder1);
      this.channel.WriteContent(builder1);
      this.channel.WriteImage(builder1);
      this.channel.WriteTextInput(builder1);

      for (num2 = 0; num2 < this.o.N.ItemCount(); num2++) {
        // Changed items are serialized with the current value format; unchanged ones reuse the XML
        // kept from parsing, so their original markup is preserved.
        if (this.GetItemAt(num2).IsDirty) {
          ((FeedElement) this.o.N.GetItem(num2)).SetEscapeMode(this.GetValueFormat());
          ((FeedElement) this.o.N.GetItem(num2)).WriteTo(builder1);
        } else {
          builder1.Append(this.GetItemAt(num2).GetXml());
        }
      }

      this.channel.WriteEnd(builder1);
      builder1.Append("");

      // The built text replaces data, and only the component's own flag is cleared.
      this.data = PemEncodingHelper.EncodeDefault(builder1.ToText());
      this.isDirty = false;
    }

    /// <summary>
    ///  Parse the RSS document.
    /// </summary>
    void ParseDocument() {
      string text1;
      int num1, num2;
      object obj1, obj2;

      // Decodes data once to look for an encoding in the XML declaration, then decodes again after
      // passing that encoding to M.H.
      text1 = (string) this.M.V(this.data);

      num1 = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(text1, "<?xml", 137, '¢');
      num2 = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(text1, "encoding=\"", 507, 'ǐ');
      num2 = (num2 > 0) ? (num2 + 10) : num2;

      // The encoding is used only if it appears before the first '>' after <?xml, so an encoding
      // attribute later in the document is ignored.
      if ((num1 >= 0) && (num2 > 0) && (num2 < ArticleInfo.FindIndex<string, string>(text1, ">", num1, '´', 'Ä'))) {
        this.M.H(PemEncodingHelper.SubstringRange(text1, num2, ArticleInfo.FindIndex<string, string>(text1, "\"", num2, 'ɲ', 'Ȃ')));
        text1 = (string) this.M.V(this.data);
      }

      // Reset clears data, so a copy is taken first and restored after it.
      obj2 = PemEncodingHelper.CopyBytesOrEmpty(this.data);

      this.Reset();

      this.data = (byte[]) obj2;

      if ((text1 != null) && (StringLengthHelper.LengthOf<string>(text1, 103, 68) > 0)) {
        if (TripleDesHelper.MatchStrings<string, string>(text1, "ȹƇƑ", 409, 426)) {
          text1 = PemEncodingHelper.SubstringFrom(text1, StringLengthHelper.LengthOf<string>("", 5, 38));
        }

        this.o.b.WriteName(text1);

        // Defaults to 3; the loop below changes it only on an exact match with a versionNames
        // entry, so an unknown version reads as 2.0.
        this.o.O = 3;

        this.o.b.ValidateXPath("/");

        // The root's namespace list replaces the attribute list, so BuildDocument writes those
        // attributes back on the rss element.
        this.attributes = this.o.b.GetNamespaceList();
        obj1 = this.o.b.GetAttributeOrEmpty("version");

        for (num2 = 0; num2 < versionNames.Length; num2++) {
          if (XmlName.AreEqual<string, string>(versionNames[num2], obj1 as string, 100, 19)) {
            this.o.O = num2;
          }
        }

        // Walks the root's children with no enclosing element, so only channel and item subtrees
        // are kept at the top level.
        this.LoadChildren(null, this.o.b.currentNode);
      }

      this.isDirty = false;
    }

    /// <summary>
    /// Walks child elements recursively. channel fills this.channel and recurses with it; children
    /// of image and textInput are added straight to the channel; item becomes a FeedItem. Any other
    /// element becomes a FeedElement added to enclosure, or dropped when enclosure is null, and its
    /// children are not walked.
    /// </summary>
    void LoadChildren(FeedElement enclosure, XmlElement x) {
      XmlElement node1 = (XmlElement) x.GetFirstChild();

      while (node1 != null) {
        string text1 = (string) node1.GetLocation();
        FeedElement pw1 = null;

        if (PemEncodingHelper.EqualsIgnoreCase(text1, "channel")) {
          this.channel.ParseNode(this.o.b, node1, false);
          this.LoadChildren(this.channel, node1);
        } else if (PemEncodingHelper.EqualsIgnoreCase(text1, "image")) {
          this.LoadChildren(this.channel, node1);
        } else if (PemEncodingHelper.EqualsIgnoreCase(text1, "textInput")) {
          this.LoadChildren(this.channel, node1);
        } else if (PemEncodingHelper.EqualsIgnoreCase(text1, "item")) {
          pw1 = new FeedItem(this.o.b, node1, false);

          // Items past the MaxItems limit are still built and walked but not stored; with MaxItems
          // 2 the third item is discarded.
          if ((this.o.Y == -1) || (this.o.N.ItemCount() < this.o.Y)) {
            DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(this.o.N, pw1, 'Ͽ', 1007);
          }

          this.LoadChildren(pw1, node1);
        } else {
          pw1 = new FeedElement(this.o.b, node1, true);

          if (enclosure != null) {
            DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(enclosure, pw1, 'Ƀ', 595);
          }
        }

        node1 = (XmlElement) node1.GetNextSibling();
      }
    }

    /// <summary>
    /// Each handler below passes its arguments to the container only when o.M was set in the
    /// constructor, and does nothing otherwise.
    /// </summary>
    public override void OnConnected(int code, string text) {
      if (this.o.M != null) {
        this.o.M.r(code, text);
      }
    }

    public override void OnMessageEvent(string text, int code, string host, string extra) {
      if (this.o.M != null) {
        this.o.M.S(text, code, host);
      }
    }

    public override void OnDisconnected(int code, string text) {
      if (this.o.M != null) {
        this.o.M.w(code, text);
      }
    }

    public override void OpenMime(int index) {
      if (this.o.M != null) {
        this.o.M.S(index);
      }
    }

    public override void NotifyBytes(int index, long count, byte[] bytes) {
      if (this.o.M != null) {
        // Besides the raw bytes, this also passes Buffers[index].Q(count), so index must be a
        // valid Buffers position.
        this.o.M.I(index, count, Buffers[index].Q(count), bytes);
      }
    }

    public override void CloseMime(int index) {
      if (this.o.M != null) {
        this.o.M.K(index);
      }
    }

    public override void ReportMessage(int code, string message) {
      if (this.o.M != null) {
        this.o.M.j(code, message);
      }
    }

    public override void F(string name, string value) {
      if (this.o.M != null) {
        this.o.M.C(name, value);
      }
    }

    public override void c(string name, bool[] result) {
      if (this.o.M != null) {
        this.o.M.a(name, result);
      }
    }

    public override void D(string name, string value, string reason, string version, string location, bool flag) {
      if (this.o.M != null) {
        this.o.M.u(name, value, reason, version, location, flag);
      }
    }

    public override void R(string host, int port, string text) {
      if (this.o.M != null) {
        this.o.M.Q(host, port, text);
      }
    }

    public override void U(int code, string name, string value) {
      if (this.o.M != null) {
        this.o.M.m(code, name, value);
      }
    }

    public void Dp(string name, string value) {
      if (this.o.M != null) {
        this.o.M.e(name, value);
      }
    }

    public void v(int code, string name, string value, string kind, string source, string target, string host, string path, string user, string extra) {
      if (this.o.M != null) {
        this.o.M.r(code, name, value, kind, source, target, host, path, user, extra);
      }
    }

    public void ForwardEntity(string text) {
    }

    public void WriteAttribute(string text) {
    }

    public void WriteStartElement(string prefix, string localName, string ns, bool isEmpty) {
    }

    public void WriteEvdeFen(string text) {
    }

    public void WriteArray(string name, string[] values) {
    }

    public void ForwardComment(string text) {
    }

    public void WriteComment(string text) {
    }

    public void AddProcessingInstruction(string text) {
      // Each call appends one <?text?> line plus CRLF to the prolog, which BuildDocument then
      // writes in place of the default declaration.
      this.xmlProlog = this.xmlProlog + "<?" + text + "?>\r\n";
    }

    public void WriteDeclaration(string name, string value) {
      return;
    }

    public void WriteEntity(string prefix, string localName, string ns, bool isEmpty) {
    }

    public void WriteAttributeValue(string name, string value) {
    }
    }
}
