/*
 * Turns RSS or Atom XML into flat name/value records: nested elements get underscore-joined names
 * and attributes get name@attribute keys. For streaming, ParseBytes or ParseText append text to an
 * XmlParser that calls back through IItemSink. OnStartElement fixes the feed kind from the first
 * channel, feed or entry element. OnElement flattens each entry element into the RequestContext's
 * source record and passes it to NotifyOperation. ParseFeed instead builds a tree with a separate
 * parser and flattens it into one record. Shared state (entry count, limit, error code and stop
 * flag) decides whether further input is parsed at all.
 */
using System;
using System.Collections;
using MelmeTro;

namespace Asn1Codec
{
	#region SAX FEED PARSER

	internal sealed class FeedParser : IItemSink
	{
		/// <summary>
		/// The explicit interface members forward each parser callback to a public method whose
		/// name does not always match it; for example the start-attribute callback reaches
		/// OnStartElement's feed-kind detection, and the namespace-declaration callback reaches
		/// OnEvdeFen.
		/// </summary>
		void IItemSink.OnStartElement(string text) { this.OnStartDocument(text); }
		void IItemSink.OnEndElement(string text) { this.OnEndDocument(text); }
		void IItemSink.ReadInfoElement(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.OnElement(namespaceUri, name, qualifiedName, isEmpty); }
		void IItemSink.OnText(string text) { this.OnProcessingInstruction(text); }
		void IItemSink.OnIndexedValue(int code, string message) { this.OnError(code, message); }
		void IItemSink.OnArrayValue(string name, string[] values) { this.OnEntityReference(name, values); }
		void IItemSink.OnComment(string text) { this.OnWhitespace(text); }
		void IItemSink.OnProcessingInstruction(string text) { this.OnSignificantWhitespace(text); }
		void IItemSink.OnDocType(string text) { this.OnEndEntity(text); }
		void IItemSink.OnNamespaceDeclaration(string name, string value) { this.OnEvdeFen(name, value); }
		void IItemSink.OnStartAttribute(string namespaceUri, string name, string qualifiedName, bool isEmpty) { this.OnStartElement(namespaceUri, name, qualifiedName, isEmpty); }
		void IItemSink.OnEndAttribute(string name, string value) { this.OnAttribute(name, value); }
		/// <summary>
		/// Values for _type, where -1 means no feed kind has been seen yet; DumpNode's Atom-only
		/// rules apply only when _type equals TYPE_ATOM.
		/// </summary>
		const int TYPE_ATOM = 2;
		const int TYPE_RSS = 1;
		/// <summary>
		/// Values collected by OnEvdeFen, keyed by the current node's GetNamespaceValue result;
		/// OnElement empties this table after each entry.
		/// </summary>
		ObjectHashtable htMySqlFields;
		/// <summary>
		/// Error code; once it is non-null, ParseBytes, ParseText and entry handling in OnElement
		/// stop doing work.
		/// </summary>
		string strError;
		/// <summary>
		/// Prepended to top-level names that have no colon; it becomes atom: when an Atom feed or
		/// entry is detected.
		/// </summary>
		public string NamespacePrefix = "rss:";
		int _type = -1;
		/// <summary>
		/// Entries handled so far, compared against _parms.Timestamp, which holds the entry limit
		/// (-1 for none).
		/// </summary>
		long _cnt = 0;
		public bool IsActive = true;
		XmlParser hndHelper;
		/// <summary>
		/// Shared parse state: Key names the element that marks one entry, Label names the parent
		/// whose other children are feed-level data, IsCached is set once the consumer asks to
		/// stop, Message holds the error text and Context supplies the records.
		/// </summary>
		RetryingOperation.RetryState _parms;

		// CONSTRUCTOR

		internal FeedParser()
		{
			// Leaves Context null. ParseFeed does not use it, but OnElement reads it, so streamed
			// parsing needs the RequestContext constructor.
			_parms = new RetryingOperation.RetryState();
			htMySqlFields = new ObjectHashtable();
			_parms.IsCached = false;
			strError = null;
			_parms.Message = null;
			_parms.Timestamp = -1L;
			_parms.Policy = new XmlNamespaceDeclaration();
			_parms.Context = null;
			// The DOM flag is set because OnElement reads child nodes from hndHelper.rootNode
			// rather than from the callback arguments.
			hndHelper = new XmlParser(this, this);
			hndHelper.SetBuildDomFlag(true);
		}

		// CONSTRUCTOR

		internal FeedParser(RequestContext dc)
		{
			_parms = new RetryingOperation.RetryState();
			htMySqlFields = new ObjectHashtable();
			_parms.IsCached = false;
			strError = null;
			_parms.Message = null;
			_parms.Timestamp = -1L;
			_parms.Policy = new XmlNamespaceDeclaration();
			// Same setup as the parameterless constructor, except that this context supplies the
			// source record, the current item and the NotifyOperation target used by OnElement.
			_parms.Context = dc;
			hndHelper = new XmlParser(this, this);
			hndHelper.SetBuildDomFlag(true);
		}

		#region Parsers

		public void ParseBytes(byte [] b)
		{
			// Parse only if we are within the max rows and there isn't an error already available
			bool bParse = ((_parms.Timestamp == -1L || this._cnt < _parms.Timestamp) && strError == null && !_parms.IsCached);
			// Example: with a limit of 5 and five entries already handled, 5 < 5 fails and the
			// chunk is dropped unparsed. The same happens after an error or a stop request.
			if(bParse)
			{
                try {
				    string s = PemEncodingHelper.DecodeDefault(b);
				    hndHelper.AppendName(s);
                } catch(MimeCodecException rex) {
                    // Only MimeCodecException becomes the mirorel:parse code, with the parser's
                    // current line in the message; other exception types reach the caller.
                    this.strError = "mirorel:parse";
                    this._parms.Message = "Could not parse the incoming feed, error on line :" + hndHelper.lineNumber + " Error: " + MimeCodecException.GetExceptionText(rex);
                }
			}
		}

	
		/// <summary>
		/// Same gate and error handling as ParseBytes, for input that is already text.
		/// </summary>
		public void ParseText(string b)
		{
			// Parse only if we are within the max rows and there isn't an error already available
			bool bParse = ((_parms.Timestamp == -1L || this._cnt < _parms.Timestamp) && strError == null && !_parms.IsCached);
			if(bParse)
			{
                try
                {
				    hndHelper.AppendName(b);
                }
                catch(MimeCodecException rex)
                {
                    this.strError = "mirorel:parse";
                    this._parms.Message = "Could not parse the incoming feed, error on line :" + hndHelper.lineNumber + " Error: " + MimeCodecException.GetExceptionText(rex);
                }
			}
		}

		#endregion

		#region Other parsers

		/// <summary>
		/// Flattens each node returned by GetDescendants into tbl with an empty prefix, so each one
		/// starts a new top-level name.
		/// </summary>
		public void ProcessEntries(FeedElement tbl, PathNode2 nd)
		{
			ObjectStack2 nodes = nd.GetDescendants();
			int iX = 0;
			while(iX < nodes.GetCount())
			{
				PathNode2 nData = (PathNode2)nodes.GetAt(iX);
				
				DumpNode("", tbl, nData);

				iX++;
			}
		}

		/// <summary>
		/// Parses a complete document in one pass into a single record, with no entry limit. Any
		/// failure, including a null root node, is turned into an mirorel:feed_parser exception.
		/// </summary>
		public void ParseFeed(FeedElement tbl, string s)
		{
			try
			{
				// A separate parser with a null sink builds the tree, leaving hndHelper and the
				// streaming counters untouched.
				XmlParser tos = new XmlParser(null, new object());
				tos.SetBuildDomFlag(true);
				tos.AppendName(s);
				PathNode2 hn = tos.FindNode("/");

				// A root named entry switches to Atom naming with an empty Label; any other root
				// keeps the current mode and prefix, which is rss: by default.
				if(MelmeTro.unauth_rst.StringsEqual<string, string>(hn.GetDotNetVersionLabel(), "entry", 454, 443))
				{
					_type = TYPE_ATOM;
					_parms.Key = "entry";
					_parms.Label = "";
					NamespacePrefix = "atom:";
				}

				ProcessEntries(tbl, hn);
			}
			catch(Exception)
			{
                // The caught exception is discarded, so callers see only this code and message.
                throw new MIRORELException("mirorel:feed_parser", "MelmeTro feed parser could not parse an item in the feed.");
			}
		}


		#region Manual Heirarchy builder

		/// <summary>
		/// Recursively flattens nd into dr. pch is the parent's prefix: empty at top level,
		/// otherwise the parent name plus an underscore. So a child whose GetNamespaceValue is
		/// name, under atom:author, is stored as atom:author_name. A MIRORELException inside one
		/// call is swallowed, so the rest of that node's work is skipped while the caller goes on
		/// to the next sibling.
		/// </summary>
		void DumpNode(string pch, FeedElement dr, PathNode2 nd)
		{
			try
			{
				bool bByTag = true;
				string sChildPrefix = "";
				bool bIterateAttribs = true;
				bool bWalkChildren = true;
				string sn = "";

                // Index of the first colon in the node's label, or -1 if there is none; it is only
                // used for top-level nodes.
                int iColon = ResponseState.FindCharIndex<string>(nd.GetDotNetVersionLabel(), ':', 'ǌ', 'ǰ');

                if(MelmeTro.unauth_rst.StringsEqual<string, string>(pch, "", 966, 955))
                {
                    // A top-level name without a colon gets the feed prefix, e.g. rss: plus title
                    // gives rss:title. With a colon, the label is used as-is and its prefix is
                    // registered on dr with the node's text.
                    if(iColon == -1)
                    {
                        sn = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(NamespacePrefix, nd.GetNamespaceValue(), 353, 'Ř');
                    } else {
                        sn = nd.GetDotNetVersionLabel();
                        string sPrefix = ByteConverter.Substring(sn, 0, iColon);
                        dr.AddAttributeEntry(sPrefix, nd.GetText());
                    }
                }
                else
                {
                    sn = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(pch, nd.GetNamespaceValue(), 614, 'ɟ');
                }

				// The node's text, stored under sn after the children unless an earlier rule
				// suppresses it.
				string ns = ValueHelper2.ConvertToString<object>(nd.textBuffer, 'ǋ', 488);

				sChildPrefix = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(sn, "_", 743, '˞');

				// Children of atom:content_properties get empty prefixes, so they land as
				// top-level names, while the container itself stores neither text nor attributes.
				if(_type == TYPE_ATOM && MelmeTro.unauth_rst.StringsEqual<string, string>(sn, "atom:content_properties", 155, 230))
				{
					bByTag = false;
					bIterateAttribs = false;
					sChildPrefix = "";
				}

				int i = 0;
				// This first pass only decides suppression. Any matching attribute turns off the
				// node's text and attributes, but its children are still walked.
				while(i < nd.conditions.GetCount())
				{
					SettingEntry att = (SettingEntry)nd.conditions.ReadAt(i);
					string nName = att.Name3;
					string nValue = att.Value;

					// Atom content of type application/xml, or a null value, is not stored by tag
					if(_type == TYPE_ATOM && MelmeTro.unauth_rst.StringsEqual<string, string>(sn, "atom:content", 551, 602) && MelmeTro.unauth_rst.StringsEqual<string, string>(nName, "type", 267, 374) && MelmeTro.unauth_rst.StringsEqual<string, string>(nValue, "application/xml", 961, 956))
					{
						bByTag = false;
						bIterateAttribs = false;
					}
					else if(_type == TYPE_ATOM && ByteConverter.EqualsOrdinalIgnoreCase(nName, "null") && ByteConverter.EqualsOrdinalIgnoreCase(nValue, "true"))
					{
						bByTag = false;
						bIterateAttribs = false;
					}
					i++;
				}

				i = 0;
				// Each attribute with both a name and a value becomes sn@name, e.g.
				// atom:link@href; a null name or value is skipped.
				while(bIterateAttribs && i < nd.conditions.GetCount())
				{
					SettingEntry att = (SettingEntry)nd.conditions.ReadAt(i);
					string nName = att.Name3;
					string nValue = att.Value;

					if (nName != null && nValue != null)
					{
						dr.SetAttribute(MessageFormatter.y<string, string, string>(sn, "@", nName, 'Ȯ', 514), nValue);
					}
					i++;
				}

				ObjectStack2 nodes = nd.GetDescendants();
				if(nodes.GetCount() > 0 && bWalkChildren)
				{
					int iX = 0;
					while(iX < nodes.GetCount())
					{
						PathNode2 nData = (PathNode2)nodes.GetAt(iX);
				
						DumpNode(sChildPrefix, dr, nData);

						iX++;
					}
				}

                // The node's own text goes under the bare name sn, e.g. rss:title, unless an
                // earlier rule turned bByTag off.
                if (bByTag)
                {
                    dr.SetAttribute(sn, ns);
                }
			}
			catch (MIRORELException)
			{
			}
		}
		#endregion
	
		#endregion

		#region Parser Interface

		public void OnStartDocument(string s)
		{
		}

		public void OnEndDocument(string s)
		{
		}

		/// <summary>
		/// Runs for each element event, reading the node from hndHelper.rootNode. An element named
		/// like Key is flattened into the context's source record and sent to NotifyOperation.
		/// Elements named ecode and emessage in the service namespace set the error. Children of
		/// the Label element go into the current item.
		/// </summary>
		public void OnElement(string strS, string strName, string strValue, bool value)
		{
			PathNode2 c = hndHelper.rootNode;
			FeedElement op = _parms.Context.PeekSource();
			string tn = c.GetNamespaceValue();
			string cx = c.GetText();
			// Adds the Atom namespace entry to the source record on every element event, not only
			// for entries.
			op.AddAttributeEntry("atom", "http://www.w3.org/2005/Atom/");

			if(MelmeTro.unauth_rst.StringsEqual<string, string>(tn, _parms.Key, 974, 947))
			{
				// Example: with a limit of 2, a third entry inside the same appended chunk fails
				// this check, so it is neither counted nor notified.
				if((_parms.Timestamp == -1L || this._cnt < _parms.Timestamp) && strError == null && !_parms.IsCached)
				{
	                _cnt++;

					ObjectStack2 nodes = c.GetDescendants();

					int iX = 0;
					while(iX < nodes.GetCount())
					{
						PathNode2 nData = (PathNode2)nodes.GetAt(iX);
				
						DumpNode("", op, nData);

						iX++;
					}

					// Clears the EVDEFEN values gathered for this entry so they do not carry over
					// into the next one.
					ConnectionObserver.ResetTable<System.Collections.Hashtable>(htMySqlFields, 17, 77);

					try {
						// A BreakOutsideLoopException from the consumer sets IsCached, which makes
						// every later gate fail and stops parsing. A MIRORELException is recorded
						// as the error code and message, which has the same effect through
						// strError.
						_parms.Context.NotifyOperation(op);
					} catch(BreakOutsideLoopException) {
						_parms.IsCached = true;
					} catch(MIRORELException rex) {
						strError = QuotedPrintableDecoder.e<MIRORELException>(rex, '̿', 872);
						_parms.Message = IdentifierFormatter.GetExceptionMessage<MIRORELException>(rex, 'ª', 172);
					}

	                try {
	                    // Runs whether or not the notification succeeded; a MIRORELException here
	                    // is ignored.
	                    op.RemoveAttribute("*");
	                } catch(MIRORELException) { }
				}
			} // Not top level, we'll let the DumpNode routine take care of things per row
            else if(ByteConverter.EqualsOrdinalIgnoreCase(tn, "ecode") && ByteConverter.EqualsOrdinalIgnoreCase(cx, "http://www.feedops.example/ns?BeldeVio/v2/"))
            {
				// A non-null code here blocks any further entries, just as a parse failure does.
				strError = ValueHelper2.ConvertToString<object>(c.textBuffer, '˷', 724);
            }
            else if(ByteConverter.EqualsOrdinalIgnoreCase(tn, "emessage") && ByteConverter.EqualsOrdinalIgnoreCase(cx, "http://www.feedops.example/ns?BeldeVio/v2/"))
            {
                _parms.Message = ValueHelper2.ConvertToString<object>(c.textBuffer, 'ʴ', 663);
            }
            else if(c.GetParent() != null && MelmeTro.unauth_rst.StringsEqual<string, string>(c.GetParent().GetNamespaceValue(), _parms.Label, 125, 0)) 
            {
                // Feed-level children go into the context's current item rather than the entry
                // record; an info element gets the operation-specific flattening.
                FeedElement item = _parms.Context.PeekItem();

                if(c.GetDotNetVersionLabel().Equals("info")) {
                    Namespace_Atom_Operation_Info(item, c);
                } else {
                    DumpNode("", item, c);
                }
            }
			
		}

        /// <summary>
        /// Flattens an info element. Its own attributes become info:operation@name, and each input,
        /// output or attr child contributes five keys with defaults. Other children are ignored.
        /// </summary>
        void Namespace_Atom_Operation_Info(FeedElement tbl, PathNode2 nd)
        {
            int iX = 0;
            while(iX < nd.conditions.GetCount())
            {
                SettingEntry att = (SettingEntry)nd.conditions.ReadAt(iX);
						
                string nName = att.Name3;
                string nValue = att.Value;
	
                tbl.AssignAttribute(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("info:operation@", nName, 187, '\u0082'), nValue);
                                
                iX++;
            }

			ObjectStack2 nodes = nd.GetDescendants();

			int iX2 = 0;
			while(iX2 < nodes.GetCount())
			{
				PathNode2 nData = (PathNode2)nodes.GetAt(iX2);

                if(MelmeTro.unauth_rst.StringsEqual<string, string>(nData.GetNamespaceValue(), "input", 104, 21) || MelmeTro.unauth_rst.StringsEqual<string, string>(nData.GetNamespaceValue(), "output", 17, 108) || MelmeTro.unauth_rst.StringsEqual<string, string>(nData.GetNamespaceValue(), "attr", 602, 551))
                {
                    // A fresh table is made for each child. Since the keys come from the child's
                    // name, a second input child produces the same keys as the first.
                    ObjectHashtable nh = new ObjectHashtable();
                    
                    string thekey = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("info:", nData.GetNamespaceValue(), 302, 'ė');

                    this.Namespace_Atom_Operation_Info_Attribs("name", nData.conditions, "", nh, thekey);
                    this.Namespace_Atom_Operation_Info_Attribs("description", nData.conditions, "", nh, thekey);
                    this.Namespace_Atom_Operation_Info_Attribs("default", nData.conditions, "", nh, thekey);
                    // Defaults for attributes the child lacks: xs:type falls back to string, key
                    // to false, and the rest to an empty string.
                    this.Namespace_Atom_Operation_Info_Attribs("xs:type", nData.conditions, "string", nh, thekey);
                    this.Namespace_Atom_Operation_Info_Attribs("key", nData.conditions, "false", nh, thekey);

                    ArrayListEnumerator hashIT = nh.GetKeyList();
                    while(hashIT.HasNext())
                    {
                        string key = (string)hashIT.Next();
                        string value = (string) nh.Get(key);

                        tbl.SetAttributeValue(key, value); 
                    }
                }
				iX2++;
			}
        }

        /// <summary>
        /// Finds the first attribute whose key equals k and stores its value under path@k. When the
        /// loop ends without a match, iX equals the count and the default v is stored instead.
        /// Example: path info:input, k xs:type and no such attribute give info:input@xs:type =
        /// string.
        /// </summary>
        void Namespace_Atom_Operation_Info_Attribs(string k, ObjectStack2 atts, string v, ObjectHashtable attrib_strings, string path)
        {
            int iX = 0;

            while(iX < atts.GetCount())
            {
                SettingEntry nam = (SettingEntry)atts.GetAt(iX);
                if(MelmeTro.unauth_rst.StringsEqual<string, string>(nam.GetKey(), k, 1005, 912))
                {
                    attrib_strings.Put(MessageFormatter.y<string, string, string>(path, "@", k, '͖', 890), nam.GetValue());
                    break;
                }

                iX++;
            }

            if(iX >= atts.GetCount())
            {
                attrib_strings.Put(path + "@" + k, v);
            }
        }
        
		/// <summary>
		/// These handlers are empty, so the matching IItemSink callbacks have no effect.
		/// </summary>
		public void OnProcessingInstruction(string strName)
		{
		}

		public void OnError(int sLine, string strValue)
		{
		}

		public void OnEntityReference(string strName, string[] strAttributes)
		{
		}

		public void OnWhitespace(string strName)
		{
		}

		public void OnSignificantWhitespace(string strData)
		{
		}

		public void OnEndEntity(string strData)
		{
		}

		/// <summary>
		/// Stores EVDEFEN data under the name of the current element. OnElement clears these
		/// values after every entry.
		/// </summary>
		public void OnEvdeFen(string strType, string strData)
		{

			if(MelmeTro.unauth_rst.StringsEqual<string, string>(strType, "EVDEFEN", 36, 89))
			{
                htMySqlFields.Put(hndHelper.rootNode.GetNamespaceValue(), strData);
			}
		}
		#endregion 

		#region Namespace Handler

		/// <summary>
		/// Decides the feed kind once. The first channel, feed or entry element seen while _type is
		/// -1 sets Key, Label and, for Atom, the prefix; later elements leave them unchanged.
		/// </summary>
		public void OnStartElement(string strS, string strName, string strValue, bool value)
		{
			if (_type == -1)
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(strName, "channel", 704, 701))
				{
					_type = TYPE_RSS;
					_parms.Key = "item";
					_parms.Label = "channel";
				}
				else if (MelmeTro.unauth_rst.StringsEqual<string, string>(strName, "feed", 989, 928))
				{
					_type = TYPE_ATOM;
					_parms.Key = "entry";
					_parms.Label = "feed";
					NamespacePrefix = "atom:";
				}
                else if (MelmeTro.unauth_rst.StringsEqual<string, string>(strName, "entry", 376, 261))
				{
					_type = TYPE_ATOM;
					_parms.Key = "entry";
					_parms.Label = "";
					NamespacePrefix = "atom:";
				}
			}
		}

		public void OnAttribute(string strName, string strValue)
		{
		}

		#endregion

		/// <summary>
		/// Null while no error has been recorded. It is mirorel:parse after a text-parse failure,
		/// and otherwise whatever code OnElement stored.
		/// </summary>
		public string GetErrorCode()
		{
            return strError;
		}

		public string GetErrorMessage()
		{
            return _parms.Message;
		}

	    /// <summary>
	    /// Stored in _parms.Timestamp, where -1 removes the limit. A limit of 0 rejects all input,
	    /// since 0 &lt; 0 fails before any entry is counted.
	    /// </summary>
	    public void SetEntryLimit(long nMax)
		{
			_parms.Timestamp = nMax;
		}
	}

	#endregion
}
