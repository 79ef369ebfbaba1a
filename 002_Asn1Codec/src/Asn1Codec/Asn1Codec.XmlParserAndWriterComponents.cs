using System;
using System.Collections;
#pragma warning disable 1591

namespace Asn1Codec {
  /// <summary>
  /// Wraps an XmlParser held in state.F and exposes its settings, namespaces and nodes as
  /// get/set calls. Parser events go to the RecordSourceBase sink.
  /// </summary>
  public partial class ConnectionOptions6 : IPathSink, System.IDisposable {
    /// <summary>
    /// Receiver for every relayed callback. Null is allowed and makes each relay method below a
    /// no-op. SetSink can replace it at any time.
    /// </summary>
    private RecordSourceBase sink;
    /// <summary>
    /// Holds the wrapped parser in its F field. Every accessor reads state.F directly, so it must
    /// be set before use, and it is null again after Dispose.
    /// </summary>
    private MelmeTro.core.CloseHttpConnection.CloseConnectionState state;
    /// <summary>
    /// Builds a wrapper with no sink. The parser is still created and configured, but relayed
    /// callbacks are dropped until SetSink supplies a receiver.
    /// </summary>
    public ConnectionOptions6() : this(null) {}

    /// <summary>
    /// Creates the parser and passes this instance for both of its constructor arguments, which
    /// gives the parser a reference to the wrapper and its relay methods.
    /// </summary>
    public ConnectionOptions6(RecordSourceBase cb) {
      this.state = new MelmeTro.core.CloseHttpConnection.CloseConnectionState();
      this.state.F = null;
      this.sink = null;
      this.sink = cb;
      // Any OpmlException here is swallowed. The steps run in order, so a failure skips every
      // later setting. For example, if SetPreserveFlag throws, BuildDom stays true but
      // SetDocumentFlag and CheckXPath are never called. If the XmlParser constructor itself
      // throws, state.F stays null.
      try {
        XmlParser methodDelegate = new XmlParser(this, this);
        // The parser is stored before it is configured, so a failed setting still leaves it in
        // state.F, where Dispose and the accessors can reach it.
        state.F = methodDelegate;
        // Initial parser settings: BuildDom, FlushOnEOL and Validate are all on.
        state.F.SetBuildDom(true);
        state.F.SetPreserveFlag(true);
        state.F.SetDocumentFlag(true);
        // CheckXPath is the same call SetSummary makes, so the constructor seeds that setting
        // here.
        state.F.CheckXPath("");
      } catch (OpmlException) {}
    }

    /// <summary>
    /// Disposes the parser once and then clears state.F, so a second Dispose does nothing. Any
    /// other member called afterwards dereferences a null state.F.
    /// </summary>
    public void Dispose() {
      if(state.F != null) {
        state.F.Dispose();
        state.F = null;
      }
    }

    /// <summary>
    /// Swaps the callback receiver without touching the parser. Passing null silences all relayed
    /// callbacks.
    /// </summary>
    public void SetSink(RecordSourceBase newSink) {
      sink = newSink;
    }

    /// <summary>
    /// Reads the BuildDom flag that SetStrict writes. Plain getters like this one have no try
    /// block, so any exception from the parser reaches the caller unchanged.
    /// </summary>
    public bool IsLocked() {
      bool retval = state.F.GetBuildDomFlag();
      return retval;
    }

    /// <summary>
    /// Setters wrap the parser call, so a parser rejection reaches callers as an
    /// AgentWrapperException built from the OpmlException. No other exception type is caught.
    /// </summary>
    public void SetStrict(bool value) {
      try {
        state.F.SetBuildDom(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    /// <summary>
    /// The parser returns an IEquatable&lt;string&gt;. The explicit cast yields the string, passes
    /// null through, and throws InvalidCastException for any other implementing type.
    /// </summary>
    public string GetTag() {
      System.IEquatable<string> retval = state.F.GetDefaultNamespaceText();
      return (string)retval;
    }

    /// <summary>
    /// GetTag and SetTag are the parser's ExtraNameChars, GetKey and SetKey its ExtraSpaceChars.
    /// </summary>
    public void SetTag(string value) {
      try {
        state.F.AppendDefaultNamespace(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetKey() {
      return state.F.GetEmptyText();
    }

    public void SetKey(string value) {
      try {
        state.F.AppendEmptyText(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    /// <summary>
    /// IsBusy and SetReadOnly both map to the parser's FlushOnEOL setting.
    /// </summary>
    public bool IsBusy() {
      return state.F.GetPreserveFlag();
    }

    public void SetReadOnly(bool value) {
      try {
        state.F.SetPreserveFlag(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    /// <summary>
    /// Items in the namespace list are cast to NameValueAttribute by the accessors below.
    /// </summary>
    public int GetListCount() {
      // Each list accessor asks the parser for the namespace list again on every call instead of
      // caching it. A count and a later item read therefore each see the list as it is at that
      // moment.
      return ColumnVisitor.CountItems<System.Collections.ArrayList>(state.F.GetNamespaceList(), 'Ƣ', 'Ǎ');
    }

    public string GetListItem(int index) {
      // The looked-up item is cast to NameValueAttribute before GetProductLabel is read. This
      // getter has no try block, so even an OpmlException from the lookup is not translated.
      return ((NameValueAttribute)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetNamespaceList(), index, 'ä', 129)).GetProductLabel();
    }

    /// <summary>
    /// Only OpmlException is translated here. A failed cast, or anything else the lookup throws,
    /// passes through as it is.
    /// </summary>
    public void SetListItem(int index, string value) {
      try {
        ((NameValueAttribute)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetNamespaceList(), index, 'ŀ', 293)).SetPrefixValue(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetListKey(int index) {
      return ((NameValueAttribute)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetNamespaceList(), index, 'ʑ', 756)).GetValue();
    }

    public void SetListValue(int index, string value) {
      try {
        ((NameValueAttribute)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetNamespaceList(), index, '\u008C', 233)).SetValue(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public int GetSize() {
      return state.F.GetPosition();
    }

    /// <summary>
    /// IsDirty and SetCompact both map to the parser's Validate setting.
    /// </summary>
    public bool IsDirty() {
      return state.F.GetDocumentFlag();
    }

    public void SetCompact(bool value) {
      try {
        state.F.SetDocumentFlag(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    /// <summary>
    /// Items in the attribute list are read as SettingEntry. The four accessors return its name,
    /// namespace, prefix and value.
    /// </summary>
    public int GetAltCount() {
      // The attribute list comes from GetCurrentNodes. Like the namespace list, it is fetched
      // again by each accessor.
      return ColumnVisitor.CountItems<System.Collections.ArrayList>(state.F.GetCurrentNodes(), 'Ø', '·');
    }

    public string GetAltItem(int index) {
      return ((SettingEntry)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetCurrentNodes(), index, '`', 5)).GetKey();
    }

    public string GetAltKey(int index) {
      return ((SettingEntry)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetCurrentNodes(), index, 'έ', 968)).GetCategory();
    }

    public string GetAltValue(int index) {
      return ((SettingEntry)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetCurrentNodes(), index, 'Ǩ', 397)).GetOperatingSystemMajor();
    }

    public string GetAltText(int index) {
      return ((SettingEntry)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetCurrentNodes(), index, 'μ', 985)).GetValue();
    }

    /// <summary>
    /// Child nodes are read as PathNode2. The four accessors return qualified name, local name,
    /// prefix and text.
    /// </summary>
    public int GetFrameCount() {
      // Frame accessors read the parser's GetChildNodes list in the same way. The item lookups and
      // casts sit outside any try block.
      return ColumnVisitor.CountItems<System.Collections.ArrayList>(state.F.GetChildNodes(), 'ǹ', 'Ɩ');
    }

    public string GetFrameName(int index) {
      return ((PathNode2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetChildNodes(), index, 'Ǿ', 411)).GetDotNetVersionLabel();
    }

    public string GetFrameLabel(int index) {
      return ((PathNode2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetChildNodes(), index, '\u0098', 253)).GetNamespaceValue();
    }

    public string GetFrameData(int index) {
      return ((PathNode2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetChildNodes(), index, 'į', 330)).GetNamespaceUri();
    }

    public string GetFrameToken(int index) {
      // Reads the entry's public textBuffer field directly and converts it with ToString instead
      // of calling a getter.
      return ((PathNode2)FileAttachment.GetListItem<System.Collections.ArrayList>(state.F.GetChildNodes(), index, 'ț', 638)).textBuffer.ToString();
    }

    /// <summary>
    /// These node getters return the parser's strings as they are. No exception from the parser is
    /// translated.
    /// </summary>
    public string GetRoot() {
      return state.F.GetNodeValueText();
    }

    public string GetParent() {
      return state.F.GetNodeData();
    }

    public string GetTitleText() {
      return state.F.GetNodeLabel();
    }

    public string GetSummaryText() {
      return state.F.GetCurrentName();
    }
    
    /// <summary>
    /// Writes the same setting the constructor seeds through CheckXPath, and translates
    /// OpmlException.
    /// </summary>
    public void SetSummary(string value) {
      try {
        state.F.CheckXPath(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public string GetDetail() {
      return state.F.GetNodeInfo();
    }

    public string GetAnnotation() {
      return state.F.GetNodeQName();
    }

    public string GetMarker() {
      return state.F.GetNodeNamespace();
    }

    public string LookupTag(string name) {
      // The parser returns an IComparable<string>. The cast runs after the try block, so it yields
      // the string or null, and a non-string result throws InvalidCastException outside the
      // translated path.
      System.IComparable<string> retval;
      try {
        retval = state.F.GetAttributeText(name);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
      return (string)retval;
    }

    public string LookupKey(string name) {
      // Same pattern with ICloneable. Only the parser call is inside the try, and the string cast
      // after it is not covered.
      System.ICloneable retval;
      try {
        retval = state.F.ReadProperty(name);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
      return (string)retval;
    }

    /// <summary>
    /// Each action method from here on forwards one parser call. OpmlException becomes
    /// AgentWrapperException, and nothing else is caught.
    /// </summary>
    public void SyncState() {
      try {
        state.F.EndElementNow();
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    /// <summary>
    /// Returns the parser's answer from inside the try, so an OpmlException is translated instead
    /// of producing true or false.
    /// </summary>
    public bool HasTag(string path) {
      try {
        return state.F.HasXPathNode(path);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void RemoveTag(string text) {
      try {
        state.F.WriteText(text);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void RemoveKey(string text) {
      try {
        state.F.BuildDomFromString(text);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void RemoveSubtree(string text) {
      try {
        state.F.ParseNumber(text);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void FinishSession() {
      try {
        state.F.FinishParsing();
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void RemoveFrame(string name) {
      try {
        state.F.BuildDomNode(name);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public bool HasKey(string path) {
      try {
        return state.F.IsValidXPath(path);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    /// <summary>
    /// Relay methods are virtual, so a subclass can intercept a callback before the sink sees it,
    /// or instead of it. Each one checks sink for null on every call, because SetSink can clear it
    /// between callbacks.
    /// </summary>
    public virtual void WriteText(string c) {
      if(sink != null) {
        sink.AppendText(c);
      }
    }

    public virtual void WritePathPart(string str) {
      if(sink != null) {
        sink.OnInfoMessage(str);
      }
    }

    /// <summary>
    /// WritePathFlagged goes to the sink's CommitRow, and WritePathTriple further down goes to
    /// SeekRow. Both pass the four values through in the same order.
    /// </summary>
    public virtual void WritePathFlagged(string msgid, string name, string value, bool flag) {
      if(sink != null) {
        sink.CommitRow(msgid, name, value, flag);
      }
    }

    public virtual void WritePathRoot(string str) {
      if(sink != null) {
        sink.OnWarning(str);
      }
    }

    /// <summary>
    /// Errors reach the sink's OnError with the code unchanged. With no sink, an error is dropped
    /// rather than thrown.
    /// </summary>
    public virtual void OnErrorReported(int code, string data) {
      if(sink != null) {
        sink.OnError(code, data);
      }
    }

    /// <summary>
    /// The same array reference the caller supplied is passed on to the sink's OnParameters.
    /// </summary>
    public virtual void WritePathList(string str, string[] cmatches) {
      if(sink != null) {
        sink.OnParameters(str, cmatches);
      }
    }

    public virtual void WriteRaw(string c) {
      if(sink != null) {
        sink.OnStart(c);
      }
    }

    public virtual void WritePathQuoted(string c) {
      if(sink != null) {
        sink.OnFinish(c);
      }
    }

    public virtual void WritePathMarked(string value) {
      if(sink != null) {
        sink.OnCancel(value);
      }
    }

    public virtual void WritePathPair(string data, string value) {
      if(sink != null) {
        sink.AppendValue(data, value);
      }
    }
    
    public virtual void WritePathTriple(string msgid, string name, string value, bool flag) {
      if(sink != null) {
        sink.SeekRow(msgid, name, value, flag);
      }
    }

    public virtual void WritePathText(string str, string value) {
      if(sink != null) {
        sink.OnKeyValue(str, value);
      }
    }

  }
  
  /// <summary>
  /// Wraps an OutputWriter kept in refs.fieldCache and listens to it. The constructor hands the
  /// writer this instance, and each IXmlListener event is routed to a virtual Notify* method that
  /// forwards to the FieldLookup in refs.schema.
  /// </summary>
  public class DataClient : IXmlListener, System.IDisposable {
    /// <summary>
    /// The interface is implemented explicitly, so these handlers are reachable only through an
    /// IXmlListener reference, and subclasses change behaviour by overriding the Notify* targets.
    /// For example, OnStartElement("urn:a", "b", "p:b", false) calls NotifyDetail, which passes the
    /// same four values to schema.StartElement.
    /// </summary>
    void IXmlListener.OnCharacters(string text) { this.NotifyStart(text); }
    void IXmlListener.OnComment(string text) { this.NotifyStop(text); }
    void IXmlListener.OnEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty) { this.NotifyProgress(namespaceUri, element, qualifiedName, isEmpty); }
    void IXmlListener.OnEndPrefixMapping(string prefix) { this.NotifyWarning(prefix); }
    void IXmlListener.OnError(int code, string description) { this.NotifyCode(code, description); }
    void IXmlListener.OnEntity(string name, string[] values) { this.NotifyBatch(name, values); }
    void IXmlListener.OnIgnorableWhitespace(string text) { this.NotifyRead(text); }
    void IXmlListener.OnJson(string text) { this.NotifyFlush(text); }
    void IXmlListener.OnMeta(string text) { this.NotifyWrite(text); }
    void IXmlListener.OnProcessingInstruction(string target, string data) { this.NotifyPair(target, data); }
    void IXmlListener.OnStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty) { this.NotifyDetail(namespaceUri, element, qualifiedName, isEmpty); }
    void IXmlListener.OnStartPrefixMapping(string prefix, string uri) { this.NotifyNamed(prefix, uri); }
    void IXmlListener.OnXPath(string path) { this.NotifyEnd(path); }
    
    /// <summary>
    /// Holds both the writer (fieldCache) and the listener (schema). fieldCache is null after
    /// Dispose, and also if the OutputWriter constructor threw.
    /// </summary>
    private FieldCollection.FieldSetRefs refs;
    public DataClient() : this(null) {}
  
    /// <summary>
    /// Accepts a null listener. Events are then dropped until SetListener supplies one.
    /// </summary>
    public DataClient(FieldLookup listener) {
      refs = new FieldCollection.FieldSetRefs();
      refs.fieldCache = null;
      refs.schema = null;
      refs.schema = listener;
      // An OpmlException is swallowed and the remaining calls are skipped, so the writer keeps
      // only the settings made before the failure. For example, if SetContent throws,
      // SetFlag(true) has taken effect, but SetInputFile and everything after it have not.
      try {
        refs.fieldCache = new OutputWriter(this, this);
        // Each call below is the one a public setter makes later (SetActive, SetName, SetTitle,
        // SetSource, SetOwner, SetEnabled, SetVisible, SetLabel, SetHeader, SetCaption, SetNote,
        // SetComment, in that order), so these calls set the writer's starting values.
        refs.fieldCache.SetFlag(true);
        refs.fieldCache.SetContent("");
        refs.fieldCache.SetInputFile("");
        refs.fieldCache.AppendContent("");
        refs.fieldCache.SetOutputFile("");
        refs.fieldCache.SetOverwrite(false);
        refs.fieldCache.SetTrimming(true);
        refs.fieldCache.ValidateUnsupported("");
        refs.fieldCache.ValidateMode("");
        refs.fieldCache.SetDelimiter("");
        refs.fieldCache.ValidateOption("");
        refs.fieldCache.ValidateEncoding("");
      } catch (OpmlException) {}
    }
  
    /// <summary>
    /// Disposes the writer once and clears fieldCache, so a repeated Dispose does nothing. Any
    /// other member used afterwards dereferences null.
    /// </summary>
    public void Dispose() {
      if(refs.fieldCache != null) {
        refs.fieldCache.Dispose();
        refs.fieldCache = null;
      }
    }
  
    /// <summary>
    /// Replaces or clears the event receiver. The writer and its settings are left untouched.
    /// </summary>
    public void SetListener(FieldLookup listener) {
      refs.schema = listener;
    }
  
    /// <summary>
    /// Getters call the writer outside any try block, so an OpmlException from them is not
    /// translated into AgentWrapperException.
    /// </summary>
    public bool IsReady() {
      return refs.fieldCache.HasFlag();
    }
  
    public void SetActive(bool value) {
      try {
        refs.fieldCache.SetFlag(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
  
    public string GetLabel() {
      return refs.fieldCache.GetContent();
    }
  
    public void SetName(string value) {
      try {
        refs.fieldCache.SetContent(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
  
    public string GetTitle() {
      return refs.fieldCache.GetInputFile();
    }
  
    public void SetTitle(string value) {
      try {
        refs.fieldCache.SetInputFile(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    /// <summary>
    /// The writer holds four lists, and each is read with one element type that the getters cast
    /// to. GetAttributes holds NameValueAttribute, GetChildren holds SettingEntry, GetTimeout2
    /// holds PathNode2 and CreateEntries holds TextValue2. The Add methods insert only those
    /// types. Any other type in a list makes its getters throw InvalidCastException.
    /// </summary>
    public void RemoveItemAt(int idx) {
      // The remove, clear, add and count helpers for all four lists have no try block, so
      // exceptions from them reach the caller unchanged.
      MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(refs.fieldCache.GetAttributes(), idx, 'ʲ', 669);
    }
    
    public void ClearItems() {
      TableInfoCollection.ClearList<System.Collections.ArrayList>(refs.fieldCache.GetAttributes(), 341, 370);
    }
    
    public void AddItem() {
      // Adds a NameValueAttribute built with its parameterless constructor. AddItemPair is the
      // variant that passes values in.
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(refs.fieldCache.GetAttributes(), new NameValueAttribute(), 649, 'ʟ');
    }
    
    public void AddItemPair(string prefix, string uri) {
      // The NameValueAttribute constructor receives uri first and prefix second, the reverse of
      // this method's parameter order.
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(refs.fieldCache.GetAttributes(), new NameValueAttribute(uri, prefix), 482, 'Ǵ');
    }
    
    public int GetCount() {
      return ColumnVisitor.CountItems<System.Collections.ArrayList>(refs.fieldCache.GetAttributes(), '˳', 'ʜ');
    }

    public string GetItem(int index) {
      return ((NameValueAttribute)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetAttributes(), index, 'ʯ', 714)).GetProductLabel();
    }

    public void SetItem(int index, string value) {
      try {
        ((NameValueAttribute)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetAttributes(), index, 'ȕ', 624)).SetPrefixValue(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetItemKey(int index) {
      return ((NameValueAttribute)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetAttributes(), index, 'Ͻ', 920)).GetValue();
    }

    public void SetItemValue(int index, string value) {
      try {
        ((NameValueAttribute)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetAttributes(), index, 'ī', 334)).SetValue(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetSource() {
      // Returns the string the writer gives from IsWindowsPlatform. GetOwner below likewise
      // returns IsRunningOnMono's string.
      return refs.fieldCache.IsWindowsPlatform();
    }

    public void SetSource(string value) {
      try {
        refs.fieldCache.AppendContent(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public string GetOwner() {
      return refs.fieldCache.IsRunningOnMono();
    }
    
    public void SetOwner(string value) {
      try {
        refs.fieldCache.SetOutputFile(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public bool IsEnabled() {
      return refs.fieldCache.IsOverwrite();
    }
    
    public void SetEnabled(bool value) {
      try {
        refs.fieldCache.SetOverwrite(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public bool IsVisible() {
      return refs.fieldCache.GetError();
    }
    
    public void SetVisible(bool value) {
      try {
        refs.fieldCache.SetTrimming(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void RemoveSecondaryAt(int idx) {
      // The secondary group works on the writer's GetChildren list and adds only SettingEntry
      // objects, which matches the casts in its getters.
      MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(refs.fieldCache.GetChildren(), idx, 'ɔ', 635);
    }
    
    public void ClearSecondary() {
      TableInfoCollection.ClearList<System.Collections.ArrayList>(refs.fieldCache.GetChildren(), 907, 940);
    }
    
    public void AddSecondary() {
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(refs.fieldCache.GetChildren(), new SettingEntry(), 180, '¢');
    }

    public int GetSecondaryCount() {
      return ColumnVisitor.CountItems<System.Collections.ArrayList>(refs.fieldCache.GetChildren(), 'ö', '\u0099');
    }

    public string GetSecondary(int index) {
      return ((SettingEntry)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetChildren(), index, 'ˊ', 687)).GetKey();
    }

    public string GetSecondaryLabel(int index) {
      return ((SettingEntry)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetChildren(), index, 'Á', 164)).GetCategory();
    }

    public string GetSecondaryValue(int index) {
      return ((SettingEntry)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetChildren(), index, 'ȡ', 580)).GetOperatingSystemMajor();
    }

    public string GetSecondaryChars(int index) {
      return ((SettingEntry)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetChildren(), index, 'ǔ', 433)).GetValue();
    }
    
    public void RemoveTertiaryAt(int idx) {
      // The tertiary group works on GetTimeout2 and adds PathNode2 objects, which its getters read
      // back through the same cast.
      MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(refs.fieldCache.GetTimeout2(), idx, 'İ', 287);
    }
    
    public void ClearTertiary() {
      TableInfoCollection.ClearList<System.Collections.ArrayList>(refs.fieldCache.GetTimeout2(), 950, 913);
    }
    
    public void AddTertiary() {
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(refs.fieldCache.GetTimeout2(), new PathNode2(), 504, 'Ǯ');
    }

    public int GetTertiaryCount() {
      return ColumnVisitor.CountItems<System.Collections.ArrayList>(refs.fieldCache.GetTimeout2(), 'ȭ', 'ɂ');
    }

    public string GetTertiary(int index) {
      return ((PathNode2)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetTimeout2(), index, 'e', 0)).GetDotNetVersionLabel();
    }

    public string GetTertiaryCode(int index) {
      return ((PathNode2)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetTimeout2(), index, 'ê', 143)).GetNamespaceValue();
    }

    public string GetTertiaryName(int index) {
      return ((PathNode2)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetTimeout2(), index, 'ͼ', 793)).GetNamespaceUri();
    }

    public string GetTertiaryText(int index) {
      // Like GetFrameToken, this reads the textBuffer field directly and converts it with
      // ToString.
      return ((PathNode2)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.GetTimeout2(), index, 't', 17)).textBuffer.ToString();
    }
    
    public void RemoveQuaternaryAt(int idx) {
      // Every quaternary method fetches its list through the writer's CreateEntries on each call,
      // and the entries it adds are TextValue2.
      MelmeTro.includes.signup_rst.RemoveEntryAt<System.Collections.ArrayList>(refs.fieldCache.CreateEntries(), idx, '?', 16);
    }
    
    public void ClearQuaternary() {
      TableInfoCollection.ClearList<System.Collections.ArrayList>(refs.fieldCache.CreateEntries(), 578, 613);
    }
    
    /// <summary>
    /// The new TextValue2 is built with the parameterless constructor. AddQuaternaryNamed passes
    /// value to its constructor instead.
    /// </summary>
    public void AddQuaternary() {
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(refs.fieldCache.CreateEntries(), new TextValue2(), 588, 'ɚ');
    }
    
    public void AddQuaternaryNamed(string value) {
      EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(refs.fieldCache.CreateEntries(), new TextValue2(value), 964, 'ϒ');
    }

    public int GetQuaternaryCount() {
      return ColumnVisitor.CountItems<System.Collections.ArrayList>(refs.fieldCache.CreateEntries(), 'þ', '\u0091');
    }

    /// <summary>
    /// Entries are read through GetText5 and updated through SetText.
    /// </summary>
    public string GetQuaternary(int index) {
      return ((TextValue2)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.CreateEntries(), index, 'Ƶ', 464)).GetText5();
    }

    public void SetQuaternaryValue(int index, string value) {
      // Only the SetText call path is translated. A bad index or a failed cast surfaces with its
      // own exception type.
      try {
        ((TextValue2)FileAttachment.GetListItem<System.Collections.ArrayList>(refs.fieldCache.CreateEntries(), index, 'Ɏ', 555)).SetText(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetFirstLabel() {
      return refs.fieldCache.GetLineEnding();
    }

    public void SetLabel(string value) {
      try {
        refs.fieldCache.ValidateUnsupported(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    /// <summary>
    /// Passes null to SetPolicy. The filter accessors below call methods on whatever GetPolicy
    /// returns, with no null check of their own.
    /// </summary>
    public void ResetFilter() {
      try {
        refs.fieldCache.SetPolicy(null);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void ApplyDefaultFilter() {
      try {
        // Hands the writer a declaration built with XmlDeclaration's parameterless constructor.
        refs.fieldCache.SetPolicy(new XmlDeclaration());
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void ApplyFilter(string version, string encoding, bool standalone) {
      try {
        // Builds a declaration from all three arguments and hands it to the writer in a single
        // call.
        refs.fieldCache.SetPolicy(new XmlDeclaration(version, encoding, standalone));
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetFilterKey() {
      // The filter getters and setters dereference GetPolicy() directly. A null policy gives
      // NullReferenceException, which is not translated, because only OpmlException is caught.
      return refs.fieldCache.GetPolicy().GetPassword();
    }

    public void SetFilterKey(string value) {
      try {
        refs.fieldCache.GetPolicy().SetEncoding(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public bool IsFilterActive() {
      return refs.fieldCache.GetPolicy().GetStandalone();
    }

    public void SetFilterActive(bool value) {
      try {
        refs.fieldCache.GetPolicy().SetStandalone(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetFilterValue() {
      return refs.fieldCache.GetPolicy().ContributorUri();
    }

    public void SetFilterValue(string value) {
      try {
        refs.fieldCache.GetPolicy().SetVersion(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetHeader() {
      return refs.fieldCache.GetComment();
    }

    public void SetHeader(string value) {
      try {
        refs.fieldCache.ValidateMode(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetFooter() {
      return refs.fieldCache.GetPrefix();
    }

    public string GetCaption() {
      return refs.fieldCache.GetDelimiter();
    }

    public void SetCaption(string value) {
      try {
        refs.fieldCache.SetDelimiter(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetNote() {
      return refs.fieldCache.GetHeader();
    }

    public void SetNote(string value) {
      try {
        refs.fieldCache.ValidateOption(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string GetDescription() {
      return refs.fieldCache.GetSeparator();
    }

    public string GetComment() {
      return refs.fieldCache.GetEncoding();
    }

    public void SetComment(string value) {
      try {
        refs.fieldCache.ValidateEncoding(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string LookupEntry(string name) {
      System.Collections.IEnumerable retval;
      try {
        retval = refs.fieldCache.QueryProperty(name);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
      // The writer returns IEnumerable. The cast to string after the try yields the string or null
      // and throws InvalidCastException for any non-string result.
      return (string)retval;
    }

    public void Flush() {
      try {
        refs.fieldCache.WriteStartDocument();
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void ResetStore() {
      try {
        refs.fieldCache.Clear();
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public string LoadEntry(string name) {
      System.ICloneable retval;
      try {
        retval = refs.fieldCache.GetLocalName(name);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
      // Same pattern with ICloneable. Only GetLocalName is inside the try, so the cast is not
      // covered.
      return (string)retval;
    }

    /// <summary>
    /// Returns the writer's answer from inside the try, so an OpmlException becomes
    /// AgentWrapperException instead of a result. TryOpen below follows the same rule.
    /// </summary>
    public bool HasEntry(string name) {
      try {
        return refs.fieldCache.HasAttribute(name);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void RemoveEntry(string name) {
      try {
        refs.fieldCache.Configure(name);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void DeleteEntry(string value) {
      try {
        refs.fieldCache.WriteEntity(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void Commit() {
      try {
        refs.fieldCache.LoadInput();
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void AddEntry(string prefix, string localName, string namespaceUri) {
      try {
        refs.fieldCache.WriteQualifiedElement(prefix, localName, namespaceUri);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void RemoveRecord(string value) {
      try {
        refs.fieldCache.WriteText2(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void RemoveBlock(string val) {
      try {
        refs.fieldCache.WriteComment(val);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void SetEntry(string name, string value, string namespaceUri) {
      try {
        refs.fieldCache.WriteAttributeNs(name, value, namespaceUri);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void RemoveNode(string value) {
      try {
        refs.fieldCache.WriteDocType(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void RemoveGroup(string split) {
      try {
        refs.fieldCache.WriteEntityRef(split);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void RemoveLink(string value) {
      try {
        refs.fieldCache.WriteEvdeFen(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void Rollback() {
      try {
        refs.fieldCache.WriteEndAttribute();
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void CompactStore() {
      try {
        refs.fieldCache.Reset();
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    public void Refresh() {
      try {
        refs.fieldCache.Finish();
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void RemoveKeyed(string value) {
      try {
        refs.fieldCache.Flush(value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    /// <summary>
    /// The Stream is cast to StreamAdapter inside the try, but only OpmlException is translated, so
    /// anything the cast throws passes through unchanged.
    /// </summary>
    public void LoadStream(System.IO.Stream input) {
      try {
        refs.fieldCache.SetReader((StreamAdapter)input);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    /// <summary>
    /// Same rule as LoadStream, applied to the output side through SetWriter.
    /// </summary>
    public void SaveStream(System.IO.Stream output) {
      try {
        refs.fieldCache.SetWriter((StreamAdapter)output);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public void SetPair(string name, string value) {
      try {
        refs.fieldCache.WriteAttribute(name, value);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }

    public bool TryOpen(string name) {
      try {
        return refs.fieldCache.IsAllowed(name);
      } catch(OpmlException exc) {
        throw new AgentWrapperException(exc);
      }
    }
    
    /// <summary>
    /// Each Notify* method is virtual and checks refs.schema on every call, because SetListener can
    /// replace or clear it between events. With no listener, the event is dropped.
    /// </summary>
    public virtual void NotifyStart(string str) {
      if(refs.schema != null) {
        refs.schema.WriteText(str);
      }
    }

    public virtual void NotifyStop(string str) {
      if(refs.schema != null) {
        refs.schema.OnComment(str);
      }
    }

    public virtual void NotifyProgress(string msgid, string name, string value, bool valueWritten) {
      if(refs.schema != null) {
        refs.schema.EndElement(msgid, name, value, valueWritten);
      }
    }

    public virtual void NotifyWarning(string str) {
      if(refs.schema != null) {
        refs.schema.OnDocumentStart(str);
      }
    }

    /// <summary>
    /// The code and description from OnError arrive here as opType and data and are handed
    /// unchanged to the listener's OnProcessingInstruction.
    /// </summary>
    public virtual void NotifyCode(int opType, string data) {
      if(refs.schema != null) {
        refs.schema.OnProcessingInstruction(opType, data);
      }
    }

    public virtual void NotifyBatch(string str, string[] matches) {
      if(refs.schema != null) {
        refs.schema.OnDocumentType(str, matches);
      }
    }

    public virtual void NotifyRead(string str) {
      if(refs.schema != null) {
        refs.schema.OnEvdefenStart(str);
      }
    }

    public virtual void NotifyWrite(string str) {
      if(refs.schema != null) {
        refs.schema.OnEvdefenEnd(str);
      }
    }

    public virtual void NotifyFlush(string str) {
      if(refs.schema != null) {
        refs.schema.OnEntityReference(str);
      }
    }

    /// <summary>
    /// A processing instruction's target and data are forwarded as the two arguments of the
    /// listener's WriteAttribute.
    /// </summary>
    public virtual void NotifyPair(string str, string str2) {
      if(refs.schema != null) {
        refs.schema.WriteAttribute(str, str2);
      }
    }
    
    public virtual void NotifyDetail(string msgid, string name, string value, bool valueWritten) {
      if(refs.schema != null) {
        refs.schema.StartElement(msgid, name, value, valueWritten);
      }
    }

    /// <summary>
    /// A prefix mapping's prefix and uri are forwarded in that order to the listener's
    /// OnWhitespace.
    /// </summary>
    public virtual void NotifyNamed(string str, string str2) {
      if(refs.schema != null) {
        refs.schema.OnWhitespace(str, str2);
      }
    }

    public virtual void NotifyEnd(string str) {
      if(refs.schema != null) {
        refs.schema.OnDocumentEnd(str);
      }
    }
    
  }
  
  /// <summary>
  /// Implements every RecordSourceBase callback as an empty virtual method. A subclass can
  /// therefore act as the sink of ConnectionOptions6 and override only the events it handles, and
  /// any callback it does not override is ignored.
  /// </summary>
  public abstract class ContextSinkBase : RecordSourceBase {
    public virtual void AppendText(string text) {}
    
    public virtual void OnInfoMessage(string text) {}
    
    public virtual void CommitRow(string msgid, string name, string value, bool flag) {}

    public virtual void OnWarning(string text) {}

    public virtual void OnError(int code, string data) {}

    public virtual void OnParameters(string text, string[] values) {}

    public virtual void OnStart(string text) {}

    public virtual void OnFinish(string text) {}

    public virtual void OnCancel(string text) {}

    public virtual void AppendValue(string name, string value) {}
    
    public virtual void SeekRow(string msgid, string name, string value, bool flag) {}

    public virtual void OnKeyValue(string name, string value) {}

    internal sealed class ContextState {
      internal FormatParser Owner;
      internal string Label;
      internal string Tag;
    }
  }
  
  /// <summary>
  /// Routes the explicitly implemented IScriptHandler.HandleMessage to the virtual HandleProgress,
  /// which does nothing unless a subclass overrides it. For example, HandleMessage(3, "x") arrives
  /// as HandleProgress(3, "x").
  /// </summary>
  public abstract class ProtocolHandlerBase : IScriptHandler {
    void IScriptHandler.HandleMessage(int opType, string data) { this.HandleProgress(opType, data); }
    public virtual void HandleProgress(int opType, string data) {}
  }
}
