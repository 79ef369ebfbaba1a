/*
 * Holds an RSS feed as an editable model: a channel element, a list of items and a list of
 * namespace declarations, all kept together with the raw document bytes in one shared parse state.
 * Loading text, a file or fetched data fills the byte buffer, and ParseBuffer turns it into
 * elements through ReadNodes. Reading or saving goes through GetXml, which rebuilds the text with
 * BuildXml only when IsModified reports a change. Property paths such as "item[2]/enclosure@url"
 * are split by SplitPropertyPath and resolved by FindNode. Parser and transport callbacks are
 * forwarded to the owner when it accepts reports.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Xml.XPath;
using Asn1Codec;
using MelmeTro.Formatters;

namespace Asn1Codec {
	/// <summary>
	/// Serves as both the feed model and the callback sink for its own XML parser and OPML reader,
	/// which is why the many report methods sit on this class.
	/// </summary>
	internal sealed class RssFeed : ClientBase, IPairSink, IPathSink {
		public const int ErrorInvalidArgument = 230;
		public const int ErrorInvalidState = 231;
		public const int ErrorInvalidIndex = 232;
		public const int ErrorInvalidProperty = 233;
		private const int ErrorInvalidData = 230;
		/// <summary>
		/// Text that begins with this prefix loses its first three characters before parsing.
		/// </summary>
		private const string BomPrefix = "ȹƇƑ";
		/// <summary>
		/// These mode values are not read anywhere in this class.
		/// </summary>
		private const int ModeNone = 0;
		private const int ModeChannel = 1;
		private const int ModeItem = 2;
		public const int ValueKindNone = 0;
		public const int ValueKindText = 1;
		public const int ValueKindList = 2;
		public const int ValueKindNumber = 4;
		/// <summary>
		/// Version codes index versionNames, so 0 writes no version attribute and 3 writes "2.0".
		/// </summary>
		private const int VersionAuto = 0;
		private const int Version091 = 1;
		private const int Version092 = 2;
		private const int Version20 = 3;
		/// <summary>
		/// Accepted values for ValueFormat; any other value is rejected by SetValueFormat.
		/// </summary>
		public const int FormatCompact = 0;
		public const int FormatIndented = 1;
		private static string[] versionNames = { "", "0.91", "0.92", "2.0" };
		private static int[] versionCodes = { 0, 1, 2, 4 };
		/// <summary>
		/// Element tables filled once by the static constructor, keyed by element name or by
		/// "parent/child" paths.
		/// </summary>
		private static Hashtable channelElements = new Hashtable();
		private static Hashtable imageElements = new Hashtable();
		private static Hashtable textInputElements = new Hashtable();
		private static Hashtable itemElements = new Hashtable();


		private RssChannel channel;
		/// <summary>
		/// -1 means no limit; any other value caps how many parsed items ReadNodes keeps.
		/// </summary>
		private int maxItems;
		/// <summary>
		/// Written before the rss tag in place of the default declaration when non-empty; parsed
		/// processing instructions are appended here.
		/// </summary>
		private string xmlProlog;
		private XmlParser xmlParser;
		private OpmlReader opmlReader;
		public int ValueFormat;


		/// <summary>
		/// Shared state: Reader holds namespace declarations, Writer holds items, Position holds
		/// the version code, Buffer holds the raw document, IsReady marks unsaved edits, and IsDone
		/// is the CheckContentType flag.
		/// </summary>
		private MelmeTro.help.odata.CalviLia_p_ProxyPassword_rst.ParseState state;



		static RssFeed() {
			channelElements.Add("title", new RangeChecker(1, 1));
			channelElements.Add("link", new RangeChecker(1, 1));
			channelElements.Add("description", new RangeChecker(1, 1));
			channelElements.Add("language", new RangeChecker(1, 1));
			channelElements.Add("copyright", new RangeChecker(1, 0));
			channelElements.Add("managingEditor", new RangeChecker(1, 0));
			channelElements.Add("webMaster", new RangeChecker(1, 0));
			channelElements.Add("pubDate", new RangeChecker(1, 0));
			channelElements.Add("lastBuildDate", new RangeChecker(1, 0));
			channelElements.Add("docs", new RangeChecker(1, 0));
			channelElements.Add("ttl", new RangeChecker(4, 0));
			channelElements.Add("generator", new RangeChecker(4, 0));
			channelElements.Add("rating", new RangeChecker(1, 0));
			channelElements.Add("skipHours", new RangeChecker(1, 0));
			channelElements.Add("skipDays", new RangeChecker(1, 0));
			channelElements.Add("category", new RangeChecker(4, 0));
			channelElements.Add("cloud", new RangeChecker(2, 0));
			channelElements.Add("image/description", new RangeChecker(1, 1));
			channelElements.Add("image/url", new RangeChecker(1, 1));
			channelElements.Add("image/title", new RangeChecker(1, 1));
			channelElements.Add("image/link", new RangeChecker(1, 1));
			channelElements.Add("image/width", new RangeChecker(1, 0));
			channelElements.Add("image/height", new RangeChecker(1, 0));
			channelElements.Add("textInput/title", new RangeChecker(1, 1));
			channelElements.Add("textInput/description", new RangeChecker(1, 1));
			channelElements.Add("textInput/name", new RangeChecker(1, 1));
			channelElements.Add("textInput/link", new RangeChecker(1, 1));
			itemElements.Add("title", new RangeChecker(1, 1));
			itemElements.Add("description", new RangeChecker(1, 1));
			itemElements.Add("link", new RangeChecker(1, 0));
			itemElements.Add("author", new RangeChecker(4, 0));
			itemElements.Add("comments", new RangeChecker(4, 0));
			itemElements.Add("pubDate", new RangeChecker(4, 0));
			itemElements.Add("source", new RangeChecker(2, 0));
			itemElements.Add("category", new RangeChecker(2, 0));
			itemElements.Add("guid", new RangeChecker(4, 0));
			itemElements.Add("enclosure", new RangeChecker(2, 0));
		}

		/// <summary>
		/// Fields start empty, then the parser and OPML reader are created, and ResetState gives
		/// the final defaults, including version 2.0 in place of the 0 set here.
		/// </summary>
		public RssFeed(object owner, object manager) : base(owner, manager) {
			state = new MelmeTro.help.odata.CalviLia_p_ProxyPassword_rst.ParseState();

			channel = new RssChannel();
			state.Reader = new EntryList();
			state.Writer = new EntryList();
			maxItems = -1;
			state.Position = 0;
			xmlProlog = "";
			state.Buffer = SessionBase.EmptyBytes;
			state.IsReady = false;
			xmlParser = null;
			opmlReader = null;
			state.IsDone = true;
			state.Owner = null;
			ValueFormat = 0;

			// Only an owner that implements IReportSink receives callbacks; otherwise every
			// forwarding method does nothing.
			if (owner is IReportSink) {
				state.Owner = (IReportSink)owner;
			}

			base.iT(0);
			xmlParser = new XmlParser(this, manager);
			Settings.P("UTF-8");
			opmlReader = new OpmlReader(this, manager);

			// An OpmlException from the first reset is ignored so that construction still
			// succeeds.
			try {
				ResetState();
			} catch (OpmlException) {
			}
		}

		/// <summary>
		/// Disposes the parser and OPML reader before the base class releases its own resources.
		/// </summary>
		public override void ReleaseResources(System.Boolean b) {
			if (xmlParser != null) {
				xmlParser.Dispose();
			};
			if (opmlReader != null) {
				opmlReader.Dispose();
			};
			base.ReleaseResources(b);
		}
		/// <summary>
		/// Replaces the buffer with the given text and parses it at once, discarding the current
		/// model.
		/// </summary>
		public void LoadText(string str) {
			state.Buffer = BufferHelper.Ux(str);
			ParseBuffer();
		}

		/// <summary>
		/// Returns the stored buffer unchanged when nothing was edited since the last parse or
		/// build.
		/// </summary>
		public String GetXml() {
			if (IsModified()) {
				try {
					BuildXml();
				} catch (OpmlException cVF) {
					// When the build fails, the buffer holds the formatted error message, so the
					// caller gets that text in place of XML.
					state.Buffer = BufferHelper.Ux(cVF.FormatMessage());
				}
			}

			return Settings.x(state.Buffer);
		}

		/// <summary>
		/// Any pending edit counts, as does an item whose isDirty flag is set.
		/// </summary>
		private bool IsModified() {
			if (state.IsReady) {
				return true;
			}

			for (int i = 0; i < state.Writer.GetCount(); i++) {
				if (GetItemAt(i).isDirty) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only codes 0 through 3 are accepted; the change marks the feed as modified so the next
		/// GetXml rebuilds it.
		/// </summary>
		public void SetVersion(int ver) {
			if (ver < VersionAuto || ver > Version20) {
				throw (new OpmlException(ErrorInvalidData, "Invalid RSS version."));
			}

			state.Position = ver;
			state.IsReady = true;
		}

		public int GetVersion() {
			return state.Position;
		}

		/// <summary>
		/// Index must be in range; a null slot is filled with a new declaration before it is
		/// returned.
		/// </summary>
		public NamespaceDeclaration GetAttribute(int idx) {
			EnsureAttribute(idx);
			return (NamespaceDeclaration)state.Reader.GetItem(idx);
		}

		internal void EnsureAttribute(int idx) {
			if (idx < 0 || idx >= state.Reader.GetCount()) {
				throw (new OpmlException(ErrorInvalidIndex, "Invalid array index."));
			}

			if (state.Reader.GetItem(idx) == null) {
				state.Reader.InsertAtIndex(new NamespaceDeclaration(), idx);
			}
		}


		public EntryList GetAttributes() {
			return state.Reader;
		}


		public RssChannel GetChannel() {
			return channel;
		}


		public void SetChannel(RssChannel channel) {
			this.channel = channel;
		}


		public EntryList GetItems() {
			return state.Writer;
		}


		public int GetItemCount() {
			return state.Writer.GetCount();
		}


		private void CheckItemIndex(int idx) {
			if (idx < 0 || idx >= state.Writer.GetCount()) {
				throw (new OpmlException(ErrorInvalidIndex, "Invalid array index."));
			}
		}


		/// <summary>
		/// Reads by position without changing the list, after the same range check RemoveItem uses.
		/// </summary>
		private RssItem GetItemAt(int idx) {
			CheckItemIndex(idx);
			return (RssItem)state.Writer.PeekItem(idx);
		}



		public void SetValueFormat(System.Int32 formatKind) {
			if (formatKind == FormatCompact || formatKind == FormatIndented) {
				ValueFormat = formatKind;
			} else {
				throw (new OpmlException(202, "Invalid value for ValueFormat."));
			}
		}

		public int GetValueFormat() {
			return ValueFormat;
		}



		/// <summary>
		/// Each named branch either returns the current value as text or stores a new one, and then
		/// returns an empty string; unknown names go to the base class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader tokenReader) {
			if (tokenReader.r("ValueFormat")) {
				if (tokenReader.i()) {
					return "" + GetValueFormat().ToString();
				}
				SetValueFormat(tokenReader.c());
			} else if (tokenReader.r("GetPropertyCount")) {
				return CountProperty(tokenReader.B());
			} else if (tokenReader.r("MaxItems")) {
				if (tokenReader.i()) {
					return "" + maxItems.ToString();
				}
				maxItems = tokenReader.c();
			} else if (tokenReader.r("XMLProlog")) {
				if (tokenReader.i()) {
					return xmlProlog;
				}
				xmlProlog = tokenReader.K();
				state.IsReady = true;
			} else if (tokenReader.r("ItemAdditionalData") && !tokenReader.i()) {
				// For ItemAdditionalData an out-of-range item index is silently ignored.
				int idx = tokenReader.Q();

				if (idx >= 0 && idx < state.Writer.GetCount()) {
					((RssItem)state.Writer.GetItem(idx)).SetBody(tokenReader.K());
				}
			} else if (tokenReader.r("CheckContentType")) {
				if (tokenReader.i()) {
					return "" + state.IsDone.ToString();
				}
				// This flag decides whether LoadAtom checks the content type.
				state.IsDone = tokenReader.a();
			} else {
				return base.ApplyConfigProperty(tokenReader);
			}

			return "";
		}

		/// <summary>
		/// Counts children with the given name under the node named by the path, for example
		/// "item[1]/category".
		/// </summary>
		private string CountProperty(string property) {
			string[] tokens = SplitPropertyPath(property);
			EntryList node = FindNode(tokens[0]);
			return (node as RssElement).CountByName(tokens[1]);
		}

		/// <summary>
		/// Returns three parts, node, child and attribute: "item[2]/enclosure@url" gives "item[2]",
		/// "enclosure" and "url", and "title" gives "channel", "title" and "".
		/// </summary>
		private string[] SplitPropertyPath(string property) {
			string[] tokens = new string[3];

			int slashIdx = property.IndexOf('/');

			// A missing or leading slash means the channel; a leading slash stays in the child
			// name, so "/title" looks up "/title".
			if (slashIdx <= 0) {
				tokens[0] = "channel";
				slashIdx = 0;
			} else if (slashIdx > 0) {
				tokens[0] = property.Substring(0, slashIdx);
				property = property.Substring(slashIdx + 1);
			}

			// Only the first slash splits the path, so "channel/image/url" keeps "image/url" as
			// one child name, matching the keys in channelElements.
			int atIdx = property.IndexOf('@');

			if (atIdx < 0) {
				tokens[1] = property;
				tokens[2] = "";
			} else {
				tokens[1] = property.Substring(0, atIdx);
				tokens[2] = property.Substring(atIdx + 1);
			}

			return tokens;
		}


		public string GetProperty(string property) {
			// Image and textInput fields live in the channel, so "image/url" becomes
			// "channel/image/url".
			if (property.ToLower().StartsWith("image") || property.ToLower().StartsWith("textinput")) {
				property = "channel/" + property;
			}

			string[] tokens = SplitPropertyPath(property);
			EntryList node = FindNode(tokens[0]);
			EntryList snode = (node as RssElement).FindChild(tokens[1]);

			if (snode == null) {
				throw (new OpmlException(ErrorInvalidProperty, "Invalid property name (" + property + ")."));
			}

			string value;

			if (tokens[2].Length > 0) {
				value = (snode as RssElement).GetAttributeValue(tokens[2]);

				if (value == null) {
					throw (new OpmlException(ErrorInvalidProperty, "Invalid attribute name (" + property + ")."));
				}
			} else {
				value = (snode as RssElement).GetContent();
			}

			return value;
		}

		/// <summary>
		/// Resolves the path the same way GetProperty does, then writes the attribute when one is
		/// named or the element text otherwise.
		/// </summary>
		public void SetProperty(String property, String value) {
			if (property.ToLower().StartsWith("image") || property.ToLower().StartsWith("textinput")) {
				property = "channel/" + property;
			}

			string[] tokens = SplitPropertyPath(property);
			EntryList node = FindNode(tokens[0]);
			EntryList snode = (node as RssElement).FindChild(tokens[1]);

			if (snode == null) {
				throw (new OpmlException(ErrorInvalidProperty, "Invalid property name (" + property + ")."));
			}

			if (tokens[2].Length > 0) {
				(snode as RssElement).SetAttribute(tokens[2], value);
			} else {
				(snode as RssElement).SetContent(value);
			}

			state.IsReady = true;
		}

		public void LoadXml(System.String feedData) {
			Ok(feedData);
			state.Buffer = BufferHelper.e(Qo());
		}


		public void AppendXml(System.String fileName) {
			hd(Settings.h(GetXml()));
			base.Ot(fileName);
			state.Buffer = BufferHelper.e(Qo());
		}


		/// <summary>
		/// After loading, Atom data is rejected only while CheckContentType is on; otherwise the
		/// buffer is parsed as RSS.
		/// </summary>
		public void LoadAtom(System.String feedData) {
			LoadXml(feedData);

			if (state.IsDone && BufferHelper.EqualsOrdinal(fa(), "application/atom+xml")) {
				throw (new OpmlException(ErrorInvalidData, "Cannot parse Atom data."));
			}

			ParseBuffer();
		}


		/// <summary>
		/// The single argument becomes the item title, with empty link and description, at the
		/// front.
		/// </summary>
		public void PrependItem(System.String itemData) {
			InsertItem(0, itemData, "", "");
		}


		/// <summary>
		/// Also inserts at position 0, so the newest call ends up first.
		/// </summary>
		public void AddItem(System.String itemTitle, System.String itemLink, System.String itemDescription) {
			InsertItem(0, itemTitle, itemLink, itemDescription);
		}


		public void InsertItem(System.Int32 position, System.String itemTitle, System.String itemLink, System.String itemDescription) {
			// With items present, the position must be below ItemCount; with none, only negative
			// positions are rejected.
			if (position < 0 || (GetItemCount() > 0 && position >= GetItemCount())) {
				throw (new OpmlException(202, "Index must be between 0 and ItemCount."));
			}

			state.Writer.InsertItemAt(new RssItem(itemTitle, itemLink, itemDescription), position);
			state.IsReady = true;
		}

		public void RemoveItem(System.Int32 position) {
			CheckItemIndex(position);
			state.Writer.RemoveAtIndex(position);
		}


		public void AddAttribute(System.String name, System.String value) {
			state.Reader.Add(new NamespaceDeclaration(value, name));
			state.IsReady = true;
		}


		/// <summary>
		/// Compares prefix names exactly and case-sensitively, returning -1 when none matches.
		/// </summary>
		internal int FindAttribute(System.String name) {
			for (int i = 0; i < state.Reader.GetCount(); i++) {
				if (string.Equals(GetAttribute(i).GetPrefixName(), name)) {
					return i;
				}
			}

			return -1;
		}


		public void SetAttribute(System.String name, System.String value) {
			int idx;

			// An empty name updates the declaration at index 0, which throws an invalid index
			// error when no declarations exist.
			if (name.Length == 0) {
				GetAttribute(0).SetNamespaceUri(value);
			} else if ((idx = FindAttribute(name)) >= 0) {
				GetAttribute(idx).SetNamespaceUri(value);
			} else {
				AddAttribute(name, value);
			}

			state.IsReady = true;
		}


		/// <summary>
		/// Clears the channel, items, namespaces and buffer and sets version 2.0, compact format
		/// and an empty prolog; the parser is set to build a tree and capture content for the next
		/// parse.
		/// </summary>
		public override void ResetState() {
			channel.Reset();
			state.Writer.Clear();
			state.Buffer = SessionBase.EmptyBytes;
			state.Position = Version20;
			state.Reader.Clear();
			xmlParser.ResetDocument();
			xmlParser.SetBuildDomFlag(true);
			xmlParser.SetContentCapture(true);
			xmlProlog = "";
			state.IsReady = false;
			SetValueFormat(FormatCompact);
			opmlReader.Reset();
		}

		public String GetRawText(String resourceName) {
			return opmlReader.GetAttribute(resourceName);
		}
		public void SetRawText(String resourceName) {
			opmlReader.ParseOpml(resourceName);
		}
		/// <summary>
		/// Reads the whole file in 16 KB blocks into memory, then parses it like LoadText.
		/// </summary>
		public void LoadFromFile(String fileName) {
			ByteBuilder mem = new ByteBuilder();
			StreamAdapter fs = null;

			try {
				fs = new ChunkedStream(new FileStreamReader(fileName));
				byte[] buf = new byte[16 * 1024];
				int i;

				while ((i = fs.ReadBlock(buf, 0, buf.Length)) > 0) {
					mem.AppendSegment(buf, 0, i);
				}
			} catch (System.IO.IOException) {
				// Read errors become an OpmlException with the file name; errors while closing are
				// ignored.
				throw (new OpmlException(305, "Can't read file \"" + fileName + "\"."));
			}
			finally {
				if (fs != null) {
					try {
						fs.Close();
					} catch (System.IO.IOException) {
					}
				}
			}

			state.Buffer = mem.ToArray();
			ParseBuffer();
		}
		/// <summary>
		/// Writes the text from GetXml, so pending edits are built first.
		/// </summary>
		public void SaveToFile(String fileName) {
			StreamAdapter fs = null;

			try {
				fs = new ByteTable(new FileOutputStream(fileName));
				fs.WriteBytes(Settings.h(GetXml()));
			} catch (System.IO.IOException) {
				throw (new OpmlException(SessionBase.RecordWriteErrorCode, "Can't write to file \"" + fileName + "\"."));
			}
			finally {
				if (fs != null) {
					try {
						fs.Close();
					} catch (System.IO.IOException) {
					}
				}
			}
		}

		/// <summary>
		/// "channel" must match exactly; item names are one-based, so "item[3]" has ']' at index 6,
		/// parses "3" and returns the item at index 2.
		/// </summary>
		private RssElement FindNode(System.String nodeName) {
			if (BufferHelper.EqualsOrdinal(nodeName, "channel")) {
				return channel;
			} else if (!nodeName.ToLower().StartsWith("item")) {
				throw (new OpmlException(ErrorInvalidProperty, "Invalid property name (" + nodeName + ")."));
			}

			int idx = -1;

			// A bare "item" keeps idx at -1 and fails as an invalid index.
			if (nodeName.Length > 4) {
				if (nodeName[4] != '[') {
					throw (new OpmlException(ErrorInvalidProperty, "Invalid property name (" + nodeName + ")."));
				}

				idx = nodeName.IndexOf(']', 4);
			}

			if (idx > -1) {
				idx = int.Parse(nodeName.Substring(5, idx - 5)) - 1;
			} else {
				throw (new OpmlException(ErrorInvalidIndex, "Invalid array index."));
			}

			return (RssElement)state.Writer.GetItem(idx);
		}

		private void BuildXml() {
			// Version code 0 leaves the attribute out; for example code 3 gives version="2.0".
			object version = state.Position != VersionAuto ? "version=\"" + versionNames[state.Position] + "\"" : "";

			// A generator value is set only when the channel name is empty.
			if (string.Equals(channel.GetName(), "")) {
				channel.SetGenerator("IP*Works! Version 7.0 RSS Component");
			}

			TextBuilder2 content = new TextBuilder2();

			// A custom prolog is used as given, with CRLF added when it lacks one; otherwise a
			// UTF-8 declaration is written.
			if (xmlProlog != null && xmlProlog.Length > 0) {
				content.Append(xmlProlog);
				if (!xmlProlog.EndsWith("\r\n")) {
					content.Append("\r\n");
				}
			} else {
				content.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n");
			}

			content.Append("<rss " + version);

			for (int i = 0; i < state.Reader.GetCount(); i++) {

				NamespaceDeclaration extension = GetAttribute(i);
				content.Append("");
				if (extension.GetPrefixName().Length > 0) {
					content.Append(":");
					content.Append(extension.GetPrefixName());
				}
				content.Append("=\"");
				content.Append(extension.GetNamespaceUri());
				content.Append("\"");
			}

			content.Append(">\r\n");

			channel.WriteStart(content);

			channel.WriteContent(content);

			channel.WriteImage(content);
			channel.WriteTextInput(content);

			// Edited items are serialized again at the current ValueFormat level; unchanged items
			// reuse their stored XML text.
			for (int i = 0; i < state.Writer.GetCount(); i++) {
				if (GetItemAt(i).isDirty) {
					((RssElement)state.Writer.GetItem(i)).SetLevel(GetValueFormat());
					((RssElement)state.Writer.GetItem(i)).WriteTo(content);
				} else {
					content.Append(GetItemAt(i).GetItemXml());
				}
			}
			channel.WriteClosingTag(content);

			content.Append("");

			state.Buffer = BufferHelper.Ux(content.ToText());
			// Clearing the flag lets later GetXml calls return this buffer until another edit.
			state.IsReady = false;
		}

		/// <summary>
		/// The text is decoded twice when the declaration names an encoding: once to find the name,
		/// then again after it is applied.
		/// </summary>
		private void ParseBuffer() {

			String strResponse = Settings.x(state.Buffer);

			int xmlStart = strResponse.IndexOf("<?xml", StringComparison.Ordinal);
			int encodingStart = strResponse.IndexOf("encoding=\"", StringComparison.Ordinal);

			// Adding 10 skips past `encoding="` to the first character of the name.
			encodingStart = encodingStart > 0 ? encodingStart + 10 : 0;

			// The encoding is used only when it appears inside the XML declaration, before that
			// declaration's closing '>'.
			if (xmlStart >= 0 && encodingStart > 0 && encodingStart < strResponse.IndexOf(">", xmlStart, StringComparison.Ordinal)) {

				String encName = strResponse.Substring(encodingStart, strResponse.IndexOf("\"", encodingStart, StringComparison.Ordinal) - encodingStart);
				Settings.P(encName);
				strResponse = Settings.x(state.Buffer);
			}


			// ResetState empties the buffer, so a copy is taken first and restored afterwards.
			byte[] originalResponse = BufferHelper.e(state.Buffer);
			ResetState();
			state.Buffer = originalResponse;


			if (strResponse != null && strResponse.Length > 0) {
				if (strResponse.StartsWith(BomPrefix, StringComparison.Ordinal)) {
					strResponse = strResponse.Substring(3);
				}

				xmlParser.ParseElement(strResponse, true);

				// Version 2.0 is assumed unless the version attribute matches one of versionNames.
				state.Position = Version20;

				xmlParser.CheckXPath("/");

				state.Reader = XPathNode.ToNamespaces(xmlParser.GetNamespaceList());
				string version = xmlParser.GetAttributeText("version");
				for (int i = 0; i < versionNames.Length; i++) {
					if (string.Equals(versionNames[i], version)) {
						state.Position = i;
					}
				}
				ReadNodes(null, xmlParser.rootNode);
			}
			state.IsReady = false;
		}
		/// <summary>
		/// Walks the children of nextEvent and attaches each element to the parent node; image and
		/// textInput children go straight into the channel.
		/// </summary>
		private void ReadNodes(RssElement node, PathNode2 nextEvent) {


			object eventNode = nextEvent.GetFirstChild();

			while (eventNode != null) {
				string eventName = (eventNode as PathNode2).GetDotNetVersionLabel();
				object snode = null;

				if (BufferHelper.EqualsOrdinal(eventName, "channel")) {
					channel.ReadFrom(xmlParser, (PathNode2)eventNode, false);
					ReadNodes(channel, (PathNode2)eventNode);
				} else if (BufferHelper.EqualsOrdinal(eventName, "image")) {

					ReadNodes(channel, (PathNode2)eventNode);
				} else if (BufferHelper.EqualsOrdinal(eventName, "textInput")) {

					ReadNodes(channel, (PathNode2)eventNode);
				} else if (BufferHelper.EqualsOrdinal(eventName, "item")) {
					snode = new RssItem(xmlParser, (PathNode2)eventNode, false);

					// Items beyond maxItems are still built and walked but never added to the
					// list.
					if (maxItems == -1 || state.Writer.GetCount() < maxItems) {
						state.Writer.Add((RssElement)snode);
					}
					ReadNodes((RssElement)snode, (PathNode2)eventNode);
				} else {
					// Other elements are not walked further, and at the top level (node null) they
					// are dropped.
					snode = new RssElement(xmlParser, (PathNode2)eventNode, true);

					if (node != null) {
						node.Add((RssElement)snode);
					}
				}
				eventNode = ((PathNode2)eventNode).GetNextSibling();
			}
		}

		/// <summary>
		/// These overrides pass each event to the owner when one was recorded, and drop it
		/// otherwise.
		/// </summary>
		public override void RaiseConnectionError(System.Int32 statusCode, System.String description) {
			if (state.Owner != null) {
				state.Owner.WriteReportTag(statusCode, description);
			}
		}
		public override void RaiseStatus(System.String rnOfData, System.Int32 value, System.String valueType, System.String param) {
			if (state.Owner != null) {
				state.Owner.WriteReportNamed(rnOfData, value, valueType);
			}
		}
		public override void RaiseClosed(System.Int32 status, System.String description) {
			if (state.Owner != null) {
				state.Owner.WriteReportKey(status, description);
			}
		}
		public override void OnProgress(System.Int32 isImmediate) {
			if (state.Owner != null) {
				state.Owner.WriteReportCount(isImmediate);
			}
		}
		public override void OnDataWritten(System.Int32 direction, System.Int64 byteOperation, System.Byte[] bytes) {
			if (state.Owner != null) {
				state.Owner.WriteReportBlock(direction, byteOperation, Segments[direction].S(byteOperation), bytes);
			}
		}
		public override void OnFinished(System.Int32 abort) {
			if (state.Owner != null) {
				state.Owner.WriteReportNumber(abort);
			}
		}
		public override void OnErrorReported(System.Int32 statusCode, System.String description) {
			if (state.Owner != null) {
				state.Owner.WriteReportSlot(statusCode, description);
			}
		}

		public override void ReportPair(System.String httpVersion, System.String statusLine) {
			if (state.Owner != null) {
				state.Owner.WriteReportPair(httpVersion, statusLine);
			}
		}
		public override void ReportFlags(System.String field, System.Boolean[] status) {
			if (state.Owner != null) {
				state.Owner.WriteReportFlags(field, status);
			}
		}
		public override void ReportRecord(System.String encoding, System.String version, System.String standalone, System.String DTD, System.String DTDPublicID, System.Boolean inExternalSubset) {
			if (state.Owner != null) {
				state.Owner.WriteReportRecord(encoding, version, standalone, DTD, DTDPublicID, inExternalSubset);
			}
		}
		public override void ReportStatus(System.String name, System.Int32 status, System.String message) {
			if (state.Owner != null) {
				state.Owner.WriteReportEntry(name, status, message);
			}
		}
		public override void ReportTriple(System.Int32 reason, System.String name, System.String message) {
			if (state.Owner != null) {
				state.Owner.WriteReportRange(reason, name, message);
			}
		}
		public void WritePairText(System.String field, System.String status) {
			if (state.Owner != null) {
				state.Owner.WriteReportText(field, status);
			}
		}
		public void WritePairRecord(System.Int32 auth, System.String realm, System.String scheme, System.String nextNonce, System.String opaque, System.String domain, System.String algorithm, System.String stale, System.String qop, System.String prefetch) {
			if (state.Owner != null) {
				state.Owner.WriteReportFull(auth, realm, scheme, nextNonce, opaque, domain, algorithm, stale, qop, prefetch);
			}
		}
		/// <summary>
		/// Most path callbacks are ignored; only processing instructions are kept.
		/// </summary>
		public void WriteText(System.String url) {
		}
		public void WritePathPart(System.String location) {
		}
		public void WritePathFlagged(System.String name, System.String version, System.String publicID, System.Boolean isEVDEFEN) {

		}
		public void WritePathRoot(System.String systemID) {
		}
		public void WritePathList(System.String field, System.String[] value) {
		}
		public void WriteRaw(System.String content) {
		}
		public void WritePathQuoted(System.String content) {
		}
		/// <summary>
		/// Each processing instruction is added to the prolog, so BuildXml writes it back before
		/// the rss tag.
		/// </summary>
		public void WritePathMarked(System.String content) {
			xmlProlog = xmlProlog + "<?" + content + "?>\r\n";
		}
		public void WritePathPair(System.String field, System.String value) {
		}
		public void WritePathTriple(System.String name, System.String ename, System.String notation, System.Boolean inExternalSubset) {

		}
		public void WritePathText(System.String field, System.String value) {
		}
	}
}
