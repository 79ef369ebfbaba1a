namespace Asn1Codec
{
	/// <summary>
	/// Routes XML payloads through Store and JSON payloads through the tree reader in parts;
	/// UseCache records which of the two the accessors read from.
	/// </summary>
	internal sealed class MessageSession : ClientBase, IPathSink, ITextSink
	{
		protected internal const int ModeRead = 0;
		protected internal const int ModeWrite = 1;
		protected internal const int ModeAppend = 2;
		protected internal const int ModeDelete = 3;
		protected internal XmlParser Store;
		protected internal bool UseCache;
		private ObjectIdentifiers.SignatureParameters parts;
		private int processingOptions;
		private string lastText = "";

		public MessageSession(object owner, object syncRoot) : base(owner, syncRoot)
		{
			parts = new ObjectIdentifiers.SignatureParameters();
			UseCache = true;
			processingOptions = 0;
			// Events are forwarded only when the owner implements IStepSink; otherwise every event
			// method below does nothing.
			if (owner is IStepSink)
				parts.PublicKeyInfo = (IStepSink)owner;
			Store = new XmlParser(this, SyncRoot);
			parts.PrivateKeyInfo = new JsonTreeReader(this, SyncRoot);
			// The constructor discards an OpmlException from ResetState, so construction still
			// completes when that first reset fails.
			try
			{
				ResetState();
			}
			catch (OpmlException) { }
		}

		public override void ReleaseResources(bool disposing)
		{
			if (Store != null)
				Store.Dispose();
			if (parts.PrivateKeyInfo != null)
				parts.PrivateKeyInfo.Dispose();
			base.ReleaseResources(disposing);
		}

		protected internal override string ApplyConfigProperty(IConfigReader reader)
		{
			object result;
			if (reader.IsNamed("From"))
			{
				if (reader.i())
				{
					result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", fl(), 929, 'Θ');
					return (string)result;
				}
				iK(reader.K());
			}
			else if (reader.IsNamed("CacheContent"))
			{
				if (reader.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", Store.HasContentCapture(), 204, 128);
					return (string)result;
				}
				Store.SetContentCapture(reader.a());
			}
			else if (reader.IsNamed("ParseJSON"))
			{
				if (!reader.i())
					ParseJson();
			}
			else if (reader.IsNamed("AttachedFile"))
			{
				if (reader.i())
				{
					result = base.GetSyncRoot();
					return (string)result;
				}
				SetTls12SignatureAlgorithms(reader.K());
			}
			else if (reader.IsNamed("StringProcessingOptions"))
			{
				if (reader.i())
				{
					result = ColumnVisitor.ConcatToString<object, object>("", GetProcessingOptions(), 189, 241);
					return (string)result;
				}
				SetProcessingOptions(reader.c());
			}
			else return base.ApplyConfigProperty(reader);
			return "";
		}

		public override void ResetState()
		{
			iT(-1L);
			lastText = "";
			processingOptions = 0;
			hd(SessionBase.EmptyBytes);
			hU(4);
			hs("text/xml");
			Store.ResetDocument();
			parts.PrivateKeyInfo.IsAbsoluteTimeout();
		}

		public override void Ok(string source)
		{
			Load(source, 1);
		}

		public override void OE(string source)
		{
			Load(source, 2);
		}

		public override void Ot(string source)
		{
			Load(source, 5);
		}

		/// <summary>
		/// A failure from SetFormat is held back so the content is still parsed. If both steps
		/// fail, the SetFormat error is the one thrown.
		/// </summary>
		private void Load(string source, int format)
		{
			OpmlException pending = null;
			hR(source);
			try
			{
				hU(format);
			}
			catch (OpmlException ex) { pending = ex; }
			try
			{
				// The format text is matched by substring: anything containing "xml" goes to the
				// DOM parser, "json" to the tree reader, and anything else is decoded and
				// forwarded as plain text.
				if (StringIndexer.Find<string, string>(fa(), "xml", 132, 244) >= 0)
					FlushCache();
				else if (StringIndexer.Find<string, string>(fa(), "json", 369, 257) >= 0)
					ParseJson();
				else
					WriteText(BufferHelper.DecodeText(Qo(), GetCharset()));
			}
			catch (OpmlException ex)
			{
				// A parse error is rethrown only when SetFormat succeeded; otherwise the pending
				// SetFormat error replaces it.
				if (pending == null) throw ex;
			}
			if (pending != null) throw pending;
		}

		/// <summary>
		/// Flatten the DOM structures and make them available to the other methods.
		/// </summary>
		protected internal void FlushCache()
		{
			UseCache = true;
			Store.ResetDocument();
			Store.ParseElement(BufferHelper.ToText(Qo()), true);
			// When lastText is a path that exists in the parsed document, parsing stops with an
			// OpmlException whose message is that node's namespace text.
			if (ValueHelper.MeasureStringLength<string>(lastText, 924, 905) > 0 && Store.HasXPathNode(lastText))
			{
				Store.CheckXPath(lastText);
				throw new OpmlException(0, Store.GetNodeNamespace());
			}
		}

		private void ParseJson()
		{
			// Cleared before parsing, so the accessors read from the JSON reader even if parsing
			// then throws.
			UseCache = false;
			parts.PrivateKeyInfo.IsAbsoluteTimeout();
			parts.PrivateKeyInfo.SetMode(processingOptions);
			parts.PrivateKeyInfo.AppendText(BufferHelper.ToText(Qo()));
			// This is the JSON counterpart of the lastText check in FlushCache; here the thrown
			// message is the node value text.
			if (ValueHelper.MeasureStringLength<string>(lastText, 395, 414) > 0 && parts.PrivateKeyInfo.CheckPathExists(lastText))
			{
				parts.PrivateKeyInfo.ValidatePath(lastText);
				throw new OpmlException(0, parts.PrivateKeyInfo.GetNodeValueText());
			}
		}

		public string GetValue(string name)
		{
			// In JSON mode there are no attributes, so this returns an empty string.
			object value = UseCache ? (object)Store.GetAttributeText(name) : "";
			return value as string;
		}

		public bool ContainsKey(string path)
		{
			return UseCache ? Store.HasXPathNode(path) : parts.PrivateKeyInfo.CheckPathExists(path);
		}

		public bool GetFlag()
		{
			return Store.GetDocumentFlag();
		}

		public void SetFlag(bool value)
		{
			Store.SetDocumentFlag(value);
		}

		public bool IsEndOfData()
		{
			return UseCache ? Store.GetBuildDomFlag() : parts.PrivateKeyInfo.IsRunningOnMono();
		}

		public void SetBuffering(bool value)
		{
			Store.SetBuildDomFlag(value);
			parts.PrivateKeyInfo.SetBuildTree(value);
		}

		public int GetProcessingOptions()
		{
			return processingOptions;
		}

		public void SetProcessingOptions(int value)
		{
			// Only the range 0 to 3 is accepted, and the stored value is left unchanged on
			// rejection.
			if (value < 0 || value > 3)
				throw new OpmlException(202, "StringProcessingOptions may be set to 0, 1, 2, or 3.");
			processingOptions = value;
		}

		public EntryList GetAttachedFiles()
		{
			return UseCache ? XPathNode.ToNamespaces(Store.GetNamespaceList()) : new EntryList();
		}

		public EntryList GetAttachments()
		{
			EntryList attachments;
			if (UseCache)
				attachments = XPathNode.FromParsed(Store.GetChildNodes());
			else
			{
				// JSON nodes are rebuilt as XPathNode entries so that callers get the same list
				// type in either mode. The node key becomes the element name and the node name
				// becomes its text.
				EntryList nodes = (EntryList)parts.PrivateKeyInfo.GetCurrentNodeValue();
				EntryList list = new EntryList();
				for (int i = 0; i < nodes.GetCount(); i++)
				{
					PathNode node = (PathNode)nodes.PeekItem(i);
					XPathNode element = new XPathNode((XPathNode)null, "", node.GetKey(), "", "", new EntryList(), new EntryList(), 0, 0);
					element.SetText(node.GetName());
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(list, element, 448, 'ǖ');
				}
				attachments = list;
			}
			return attachments;
		}

		public string GetContentText()
		{
			object text = UseCache ? (object)Store.GetNodeValueText() : parts.PrivateKeyInfo.GetCurrentNodeText();
			return (string)text;
		}

		public string GetRawContent()
		{
			object text = UseCache ? (object)Store.GetNodeData() : "";
			return (string)text;
		}

		public string GetResultText()
		{
			object text = UseCache ? (object)Store.GetNodeLabel() : parts.PrivateKeyInfo.GetCurrentNodeTextValue();
			return text as string;
		}

		public string GetCacheKey()
		{
			object text = UseCache ? (object)Store.GetCurrentName() : parts.PrivateKeyInfo.GetStoredText();
			return (string)text;
		}

		public void SetContent(string path)
		{
			if (UseCache)
				Store.CheckXPath(path);
			else
				parts.PrivateKeyInfo.ValidatePath(path);
		}

		public string GetSelectedText()
		{
			object text = UseCache ? (object)Store.GetNodeInfo() : "";
			return text as string;
		}

		public string GetAttachmentText()
		{
			object text = UseCache ? (object)Store.GetNodeQName() : parts.PrivateKeyInfo.GetCurrentNodeRaw();
			return (string)text;
		}

		public string GetErrorText()
		{
			object text = UseCache ? (object)Store.GetNodeNamespace() : parts.PrivateKeyInfo.GetNodeValueText();
			return (string)text;
		}

		public EntryList GetColumns()
		{
			object columns = UseCache ? (object)XPathNode.ToAttributes(Store.GetCurrentNodes()) : new EntryList();
			return (EntryList)columns;
		}

		public string GetLastText()
		{
			return lastText;
		}

		public void SetLastText(string text)
		{
			lastText = text;
		}

		public override void RaiseConnectionError(int code, string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepTag(code, text);
		}

		public override void OnProgress(int percent)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepNumber(percent);
		}

		public override void ReportTransfer(int direction, long offset, int length, byte[] data)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepBlock(direction, offset, length, data);
		}

		public override void OnFinished(int code)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepCount(code);
		}

		public override void RaiseStatus(string name, int code, string text, string extra)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepNamed(name, code, text);
		}

		public override void ReportFlags(string name, bool[] flags)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepFlags(name, flags);
		}

		public override void RaiseClosed(int code, string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepKey(code, text);
		}

		public override void ReportPair(string name, string value)
		{
			// Attribute and record events are suppressed while PendingError is set.
			if (parts.PublicKeyInfo != null && PendingError == null)
				parts.PublicKeyInfo.WriteStepPair(name, value);
		}

		public override void ReportRecord(string tag, string uri, string prefix, string value, string attributes, bool flag)
		{
			if (parts.PublicKeyInfo != null && PendingError == null)
				parts.PublicKeyInfo.WriteStepRecord(tag, uri, prefix, value, attributes, flag);
		}

		public override void OnErrorReported(int code, string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepValue(code, text);
		}

		public override void ReportStatus(string name, int code, string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepEntry(name, code, text);
		}

		public override void ReportTriple(int code, string first, string second)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepRange(code, first, second);
		}

		public void WriteText(string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepText(text);
		}

		public void WritePathPart(string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepRaw(text);
		}

		public void WritePathFlagged(string first, string second, string third, bool flag)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepFlagged(first, second, third, flag);
		}

		public void WriteLine(string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepFlagged("", text, "", false);
		}

		public void WritePathRoot(string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepQuoted(text);
		}

		public void WritePathList(string name, string[] values)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepList(name, values);
		}

		public void WriteRaw(string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepMarked(text);
		}

		public void WritePathQuoted(string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepSlot(text);
		}

		public void WritePathMarked(string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepLabel(text);
		}

		public void WritePathPair(string name, string value)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepTextPair(name, value);
		}

		public void WritePathTriple(string first, string second, string third, bool flag)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepTriple(first, second, third, flag);
		}

		public void WriteQuoted(string text)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepTriple("", text, "", false);
		}

		public void WritePathText(string name, string value)
		{
			if (parts.PublicKeyInfo != null)
				parts.PublicKeyInfo.WriteStepTextValue(name, value);
		}
	}
}
