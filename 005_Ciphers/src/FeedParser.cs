using System;

namespace Ciphers {
  /// <summary>
  /// generic feed parser
  /// </summary>
  internal sealed class FeedParser : ConnectionHandler {

    public string NamePrefix;
    public bool isActive;
    private int _maxLevel;
    private long _itemCount;
    private long _maxItems;
    private SgmlParser _parser;
    // Source: namespace and EVDEFEN table, IsSecure: done, UserName: error code,
    // Password: error message, Tag: connection, Path: item name, Host: channel name
    private StringTokens.ParseState _state;

    internal FeedParser() : this(null) {
    }

    internal FeedParser(FeedContext connection) {
      _state = new StringTokens.ParseState();
      _state.Source = new ArgumentTable();
      _state.IsSecure = false;
      _state.UserName = null;
      _state.Password = null;
      NamePrefix = "rss:";
      _maxLevel = -1;
      _itemCount = 0L;
      _maxItems = -1L;
      isActive = true;
      _state.Tag = connection;
      _parser = new SgmlParser(this, this);
      _parser.SetStandalone(true);
    }

    /// <summary>Does the parse.</summary>
    /// <param name="xml">The xml to parse.</param>
    public void ParseBytes(byte[] xml) {

      try {
        // Text is fed only while under the item limit (-1 means no limit), with no error code
        // recorded and no stop flagged; once any of these fails, later chunks are dropped
        // silently.
        if ((_maxItems == -1 || _itemCount < _maxItems) && _state.UserName == null && !_state.IsSecure) {
          string data = Asn1Codec.PemEncodingHelper.DecodeDefault(xml);
          _parser.WriteTextChars(data);
        }
      }
      catch (CodecException ex) {
        // A parse failure is not thrown: it is stored as the error code and message, which also
        // blocks every later chunk from being parsed.
        _state.UserName = "mirorel:parse";
        _state.Password = "Could not parse the incoming feed, error on line :" + _parser.lineNumber + " Error: " + CodecException.GetMessage(ex);
      }

    }

    /// <summary>Does the parse.</summary>
    /// <param name="xml">The xml to parse.</param>
    public void ParseString(string xml) {

      try {
        // Same gate as ParseBytes, so string and byte input share one item count and one error
        // state.
        if ((_maxItems == -1 || _itemCount < _maxItems) && _state.UserName == null && !_state.IsSecure) {
          _parser.WriteTextChars(xml);
        }
      }
      catch (CodecException ex) {
        _state.UserName = "mirorel:parse";
        _state.Password = "Could not parse the incoming feed, error on line :" + _parser.lineNumber + " Error: " + CodecException.GetMessage(ex);
      }

    }

    /// <summary>
    /// Handles every child of the given node
    /// </summary>
    /// <param name="mirorelOut"></param>
    /// <param name="qEle"></param>
    public void ProcessEntries(AnnotationSource mirorelOut, FeedNode qEle) {
      ObjectList xmlChildren = (ObjectList)qEle.GetChildren();
      for (int i = 0; i < xmlChildren.GetCount(); i++) {
        FeedNode qRMS = (FeedNode)xmlChildren.ItemAt(i);
        handleElement("", mirorelOut, qRMS);
      }
    }

    /// <summary>
    /// Handles an atom feed
    /// </summary>
    /// <param name="mirorelOut"></param>
    /// <param name="xml"></param>
    public void ParseEntryText(AnnotationSource mirorelOut, string xml) {
      try {
        SgmlParser xParser = new SgmlParser(null, new object());
        xParser.SetStandalone(true);
        xParser.WriteTextChars(xml);
        FeedNode qRSSDoc = (FeedNode)xParser.SelectNode("/");
        // A lone Atom entry as root switches to Atom mode here, because this separate parser never
        // reaches FireStartElement.
        if ("entry".Equals(qRSSDoc.Name())) {
          _maxLevel = 2;
          _state.Path = "entry";
          _state.Host = "";
          NamePrefix = "atom:";
        }
        ProcessEntries(mirorelOut, qRSSDoc);
      }
      catch (Exception) {
        throw new MelmeTro.MIRORELException("mirorel:feed_parser", "MelmeTro feed parser could not parse an item in the feed.");
      }
    }

    /// <summary>
    /// The feed parser hub
    /// </summary>
    /// <param name="basePath">the base path to the XML feed</param>
    /// <param name="mirorelOut">output parameters for the feed parser</param>
    /// <param name="qEle">The element</param>
    private void handleElement(string basePath, AnnotationSource mirorelOut, FeedNode qEle) {
      try {
        bool returnMirorelFields = true;
        string childPath = "";
        bool addAttributes = true;
        string xpathStr = String.Empty;
        // A prefixed top-level name such as "dc:title" is kept as written and its prefix is
        // registered; an unprefixed one gets NamePrefix, so "title" becomes "rss:title" or
        // "atom:title".
        int xpos = qEle.Name().IndexOf(':');
        if (String.Empty.Equals(basePath)) {
          if (xpos == -1) {
            xpathStr = NamePrefix + qEle.GetId();
          } else {
            xpathStr = qEle.Name();
            mirorelOut.kk(ByteConverter.Substring(xpathStr, 0, xpos), qEle.GetContent());
          }
        } else {
          xpathStr = basePath + qEle.GetId();
        }

        string tagValue = Convert.ToString(qEle.nameIndex);
        // Children are named from the parent path plus "_", so "title" under "atom:author" gives
        // "atom:author_title".
        childPath = xpathStr + "_";

        // In Atom mode, content properties are flattened: children get an empty base path, so they
        // are named as top-level fields and the wrapper itself is not output.
        if (_maxLevel == 2 && "atom:content_properties".Equals(xpathStr)) {
          returnMirorelFields = false;
          addAttributes = false;
          childPath = "";
        }

        // check to see if element has a nil value
        ObjectList attributes = qEle.entries;
        for (int i = 0; i < attributes.GetCount(); i++) {
          NamedValue attrib = (NamedValue)attributes.Get(i);
          string key = attrib.Key;
          string value = attrib.Content;
          // In Atom mode, XML content or a null="true" attribute suppresses both this element's
          // value and its attributes, but its children are still walked.
          if (_maxLevel == 2 && "atom:content".Equals(xpathStr) && "type".Equals(key) && "application/xml".Equals(value)) {
            returnMirorelFields = false;
            addAttributes = false;
          } else if (_maxLevel == 2 && ByteConverter.EqualsIgnoreCase(key, "null") && ByteConverter.EqualsIgnoreCase(value, "true")) {
            returnMirorelFields = false;
            addAttributes = false;
          }
        }

        for (int i = 0; addAttributes && i < attributes.GetCount(); i++) {
          NamedValue attrib = (NamedValue)attributes.Get(i);
          string key = attrib.Key;
          string value = attrib.Content;
          if (key != null && value != null) {
            // Attributes are output as "path@key"; any attribute with a null key or value is
            // skipped.
            mirorelOut.fm(xpathStr + "@" + key, value);
          }
        }

        ObjectList xmlChildren = (ObjectList)qEle.GetChildren();
        if (xmlChildren.GetCount() > 0) {
          for (int i = 0; i < xmlChildren.GetCount(); i++) {
            FeedNode qRMS = (FeedNode)xmlChildren.ItemAt(i);
            handleElement(childPath, mirorelOut, qRMS);
          }
        }
        // The value is written after the children, so child fields come before their parent in the
        // output.
        if (returnMirorelFields) {
          mirorelOut.fm(xpathStr, tagValue);
        }
      }
      catch (MelmeTro.MIRORELException) {
      }
    }

    public void FireCharacters(string chars) {
    }

    public void FireComment(string str) {
    }

    public void FireEndElement(string uri, string localName, string name, bool nsAware) {
      FeedNode tag = _parser.documentRoot;
      AnnotationSource doc = (AnnotationSource)_state.Tag.GetPendingRow();
      string key = tag.GetId();
      string xmlns = tag.GetContent();
      doc.kk("atom", "http://www.w3.org/2005/Atom/");
      // An item element (item or entry) ends here: it is counted against the limit, flattened into
      // the pending row, and passed to the current function.
      if (string.Equals(key, _state.Path)) {
        if ((_maxItems == -1 || _itemCount < _maxItems) && _state.UserName == null && !_state.IsSecure) {
          _itemCount++;
          ObjectList elements = (ObjectList)tag.GetChildren();
          for (int i = 0; i < elements.GetCount(); i++) {
            FeedNode child = (FeedNode)elements.ItemAt(i);
            handleElement("", doc, child);
          }
          // Special sections gathered for this item are cleared before the function runs, so they
          // do not carry over into the next item.
          _state.Source.Clear();
          try {
            _state.Tag.RunCurrentFunction(doc);
          }
          catch (BreakException2) {
            // A break from the function stops all further items without recording an error.
            _state.IsSecure = true;
          }
          catch (MelmeTro.MIRORELException re) {
            _state.UserName = LibraryResolver.ImportEntry.GetErrorText(re, '\u02C3', 688) as string;
            _state.Password = UshortKeyEncryptor.ReadErrorMessage(re, 823, 806) as string;
          }
          try {
            // The pending row is reset after each item whether or not the function failed.
            doc.vm("*");
          } catch (MelmeTro.MIRORELException) {
          }
        }
      } else if (ByteConverter.EqualsIgnoreCase(key, "ecode") && ByteConverter.EqualsIgnoreCase(xmlns, "http://www.melmetro.com/ns?BeldeVio/v2/")) {
        _state.UserName = Convert.ToString(tag.nameIndex);
      } else if (ByteConverter.EqualsIgnoreCase(key, "emessage") && ByteConverter.EqualsIgnoreCase(xmlns, "http://www.melmetro.com/ns?BeldeVio/v2/")) {
        _state.Password = Convert.ToString(tag.nameIndex);
      } else if (tag.GetParent() != null && string.Equals(tag.GetParent().GetId(), _state.Host)) {
        AnnotationSource feedItem = (AnnotationSource)_state.Tag.GetCurrentItem();

        if (tag.Name().Equals("info")) {
          doInfoElement(feedItem, tag);
        } else {
          handleElement("", feedItem, tag);
        }
      }
    }

    private void doInfoElement(AnnotationSource feedItem, FeedNode tag) {
      // Every attribute of the info element is written as "info:operation@name".
      ObjectList attributes = tag.entries;
      for (int i = 0; i < attributes.GetCount(); i++) {
        NamedValue attrib = (NamedValue)attributes.Get(i);
        feedItem.kf("info:operation@" + attrib.Key, attrib.Content);
      }

      ObjectList elements = (ObjectList)tag.GetChildren();
      for (int i = 0; i < elements.GetCount(); i++) {
        FeedNode child = (FeedNode)elements.ItemAt(i);
        if ("input".Equals(child.GetId()) || "output".Equals(child.GetId()) || "attr".Equals(child.GetId())) {
          ArgumentTable info = new ArgumentTable();
          string prefix = "info:" + child.GetId();
          // Each input, output or attr child always yields all five fields, using the given
          // default when an attribute is absent, so type defaults to "string" and key to "false".
          setInfoAttribute("name", child.entries, "", info, prefix);
          setInfoAttribute("description", child.entries, "", info, prefix);
          setInfoAttribute("default", child.entries, "", info, prefix);
          setInfoAttribute("xs:type", child.entries, "string", info, prefix);
          setInfoAttribute("key", child.entries, "false", info, prefix);
          ListEnumerator keys = (ListEnumerator)info.F();
          while (keys.HasNext()) {
            string key = (string)keys.Next();
            feedItem.O(key, (string)info.x(key));
          }
        }
      }
    }

    private void setInfoAttribute(string name, ObjectList attributes, string defaultValue, ArgumentTable info, string prefix) {
      int i;
      for (i = 0; i < attributes.GetCount(); i++) {
        NamedValue attrib = (NamedValue)attributes.ItemAt(i);
        if (name.Equals(attrib.GetLocalName())) {
          info.K(prefix + "@" + name, attrib.GetContent());
          break;
        }
      }
      // Reaching the end of the loop without a break means no attribute matched, so the default is
      // used.
      if (i >= attributes.GetCount()) {
        info.K(prefix + "@" + name, defaultValue);
      }
    }

    public void FireEndPrefixMapping(string tag) {
    }

    public void FireError(int code, string message) {
    }

    public void FireEvalEntity(string name, string[] args) {
    }

    public void FireIgnorableWhitespace(string space) {
    }

    public void FireMeta(string str) {
    }

    public void FirePI(string str) {
    }

    public void FireSpecialSection(string name, string section) {
      if ("EVDEFEN".Equals(name)) {
        _state.Source.K(_parser.documentRoot.GetId(), section);
      }
    }

    public void FireStartElement(string uri, string localName, string tag, bool nsAware) {
      // The feed format is fixed by the first channel, feed or entry start tag and is never
      // changed afterwards.
      if (_maxLevel == -1) {
        if ("channel".Equals(localName)) {
          _maxLevel = 1;
          // RSS items are "item" elements under "channel"; for a lone Atom entry the host is
          // empty, so no element counts as a feed-level field.
          _state.Path = "item";
          _state.Host = "channel";
        } else if ("feed".Equals(localName)) {
          _maxLevel = 2;
          _state.Path = "entry";
          _state.Host = "feed";
          NamePrefix = "atom:";
        } else if ("entry".Equals(localName)) {
          _maxLevel = 2;
          _state.Path = "entry";
          _state.Host = "";
          NamePrefix = "atom:";
        }
      }
    }

    public void FireStartPrefixMapping(string prefix, string uri) {
    }

    /// <summary>
    /// Gets the error code.
    /// </summary>
    /// <returns></returns>
    public string GetErrorCode() {
      return _state.UserName;
    }

    /// <summary>
    /// Gets the error message.
    /// </summary>
    /// <returns></returns>
    public string GetErrorMessage() {
      return _state.Password;
    }
    /// <summary>
    /// sets the max item count
    /// </summary>
    /// <param name="maxItems"></param>
    public void SetEntryLimit(long maxItems) {
      _maxItems = maxItems;
    }
  }

}
