/*
 * Wraps one OData entry read either from an Atom XML element or from a JSON node tree, and gives
 * one set of accessors over both, chosen by pendingFlag, which only the JSON constructor sets
 * true. Properties are flattened into a cached list of records holding a slash path, value, EDM
 * type and null flag; links, edit link and ETag come from a lazy scan that fills several fields at
 * once. WriteAtomFeed turns the entry back into an Atom XML entry with nested property elements.
 * Setting a value or loading new XML clears the caches so the next read rebuilds them.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text;

namespace Asn1Codec {
	internal sealed class ODataEntry : AtomEntry {
		/// <summary>
		/// Metadata levels as returned by ParseMetadataLevel and stored in spareIndex; only
		/// MetadataFull changes behaviour here, by making GetContributorUri read the id from the
		/// JSON instead of building it.
		/// </summary>
		private static int MetadataMinimal = 0;
		private static int MetadataFull = 1;
		private static int MetadataNone = 2;

		private static string TitleKey = "title";
		private static string MetadataMarker = "$metadata#";
		private static string IdKey = "@odata.id";
		private static string TypeKey = "@odata.type";
		private static string EtagKey = "@odata.etag";
		private static string EditLinkKey = "@odata.editLink";
		private static string MediaEtagKey = "@odata.mediaEtag";
		private static string MediaEditLinkKey = "@odata.mediaEditLink";

		/// <summary>
		/// Lazily built link list; null means "not scanned yet", and the scan also fills editLink
		/// and state.ServiceName as side effects.
		/// </summary>
		private NamespaceList links;
		/// <summary>
		/// Edit link; preset from the id argument in JSON mode, otherwise filled by the link scan.
		/// Null means not yet looked up.
		/// </summary>
		private string editLink;
		private string entitySet;
		private string contextUrl;

		/// <summary>
		/// Record caches the flattened property list (null forces a rebuild), ServiceName holds the
		/// ETag, and Details is the JSON root node.
		/// </summary>
		private Asn1DateTimeReader.ServiceRecord state = new Asn1DateTimeReader.ServiceRecord();

		/// <summary>
		/// JSON constructor: stores the node tree, the entry's sequence number in spareCount (used
		/// to build an id), the metadata level in spareIndex and the id as the edit link, then sets
		/// pendingFlag so every accessor takes its JSON branch.
		/// </summary>
		internal ODataEntry(PathNode xml, int xmlSequenceNumber, string entitySet, string urlBase, int jsonVersion, string contextUrl, string id)
		{
			state.Record = null;
			links = null;
			editLink = null;
			state.ServiceName = null;
			scratchText = null;
			pendingFlag = false;
			state.Details = null;
			spareCount = 0;
			this.entitySet = "";
			spareIndex = MetadataMinimal;
			this.contextUrl = null;

			scratchText = urlBase;
			state.Details = xml;
			spareCount = xmlSequenceNumber;
			this.entitySet = entitySet;
			spareIndex = jsonVersion;
			this.contextUrl = contextUrl;
			editLink = id;

			pendingFlag = true;
		}

		/// <summary>
		/// The full check runs first, so a string containing both markers yields MetadataFull; e.g.
		/// "application/json;odata.metadata=none" gives 2, and a string with neither gives 0.
		/// </summary>
		public static int ParseMetadataLevel(string s)
		{
			int version;

			if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(s, "odata.metadata=full", 867, '͈') >= 0) {
				version = MetadataFull;
			} else if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(s, "odata.metadata=none", 807, '̌') >= 0) {
				version = MetadataNone;
			} else {
				version = MetadataMinimal;
			}

			return version;
		}

		public bool GetCategoryScheme()
		{
			return pendingFlag;
		}

		/// <summary>
		/// Atom entries read the value through the base class; JSON entries look the name up as a
		/// path under the root node, giving "" when nothing matches.
		/// </summary>
		public string GetAttributeTypeIndex(string propertyName)
		{
			if (!pendingFlag) { return GetValue(propertyName); } else { return GetJsonProperty(propertyName); }
		}

		public string GetContributorUri()
		{
			if (!pendingFlag) { return GetId(); } else {
				if (spareIndex == MetadataFull) {
					return GetJsonProperty(IdKey);
				} else {
					return BuildIdFromContext();
				}
			}
		}

		public string GetElement()
		{
			if (!pendingFlag) { return GetTitle(); } else { return GetJsonProperty(TitleKey); }
		}

		/// <summary>
		/// JSON entries return the entity set passed to the constructor instead of the XML text.
		/// </summary>
		public string GetEntryId()
		{
			return !pendingFlag ? GetXml() : entitySet;
		}

		public string ReadTypeName()
		{
			if (!pendingFlag) { return GetCategoryTerm(); } else { return GetJsonProperty(TypeKey); }
		}

		public NamespaceList GetLinks()
		{
			if (!pendingFlag) { return GetAuthorEmail(); } else { return GetOsMajor(); }
		}

		public NamespaceList GetParent()
		{
			if (!pendingFlag) { return ParseProperties(); } else { return EnsureProperties(); }
		}

		/// <summary>
		/// Returns the cached list when present; with no JSON root it returns null, which callers
		/// such as GetAuthorUri and WriteAtomFeed then read through.
		/// </summary>
		public NamespaceList EnsureProperties()
		{
			if (state.Record != null || state.Details == null) { return state.Record; }

			state.Record = new NamespaceList();

			if (state.Details != null) {
				ParseJsonProperties(state.Details, "");
			}

			return state.Record;
		}

		/// <summary>
		/// JSON counterpart of the Atom link scan. It never adds entries to links, so the list
		/// stays empty; its purpose is to pick up the edit link and the first non-empty ETag. Only
		/// top-level members whose names start with '@' are examined.
		/// </summary>
		public NamespaceList GetOsMajor()
		{
			if (links == null) {
				links = new NamespaceList();

				if (state.Details != null) {
					for (PathNode node = state.Details.GetFirstChild(); node != null; node = node.GetNextSibling())
					{
						string node_name = node.GetName();
						string value = node.GetText();

						if (!TextCodec3.IsNullOrShort(node_name) && CryptoHelpers.GetCharAt<string>(node_name, 0, 706, 745) == '@')
						{
							// An existing ETag is never overwritten, so whichever tag the scan
							// reaches first wins, as does one set earlier through SetContent2.
							if (XmlName.AreEqual<string, string>(node_name, EditLinkKey, 48, 71)) {
								editLink = value;

								// The tag is looked for from the link key forward; an
								// "@odata.etag" placed elsewhere is read by its own branch below.
								string mediaOrTagVal = FindSiblingValue(node, EtagKey);
								if (!ODataClient.IsNullOrEmpty(mediaOrTagVal) && ODataClient.IsNullOrEmpty(state.ServiceName)) state.ServiceName = mediaOrTagVal;

							} else if (XmlName.AreEqual<string, string>(node_name, MediaEditLinkKey, 808, 863)) {
								string mediaOrTagVal = FindSiblingValue(node, MediaEtagKey);
								if (!ODataClient.IsNullOrEmpty(mediaOrTagVal) && ODataClient.IsNullOrEmpty(state.ServiceName)) state.ServiceName = mediaOrTagVal;

							} else if (XmlName.AreEqual<string, string>(node_name, EtagKey, 48, 71)) {
								if (!ODataClient.IsNullOrEmpty(value) && ODataClient.IsNullOrEmpty(state.ServiceName)) state.ServiceName = value;

							}
						}
					}
				}
			}

			return links;
		}

		/// <summary>
		/// Starts at the given node itself and walks forward only, returning the text of the first
		/// node whose name matches, or null if none follows.
		/// </summary>
		private string FindSiblingValue(PathNode nodeScan, string innerNode) {
			for (PathNode entityNode = nodeScan; entityNode != null; entityNode = entityNode.GetNextSibling())
			{
				if (XmlName.AreEqual<string, string>(entityNode.GetName(), innerNode, 961, 950)) { return entityNode.GetText(); }
			}

			return null;
		}

		private string BuildIdFromContext()
		{
			int atPos, slashPos;

			// No context URL, or one without the marker, gives "" rather than an id, so
			// WriteAtomFeed then writes no id element.
			if (TextCodec3.IsNullOrShort(contextUrl)) { return ""; }

			atPos = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(contextUrl, MetadataMarker, 131, '¨');

			if (atPos < 0) { return ""; }

			// The slash is searched from the marker onward; if none follows, slashPos becomes the
			// string length, so the entity set name runs to the end and the trailing part is
			// empty.
			slashPos = BlockCipherTransform.IndexOfChar<string>(contextUrl, '/', atPos, 1007, 'ψ'); if (slashPos < 0) slashPos = StringLengthHelper.LengthOf<string>(contextUrl, 417, 386);

			StringBuilder groupElements = new StringBuilder();
			GcmCipher.AppendText<string, StringBuilder>(groupElements, TextCodec3.SubstringRange(contextUrl, 0, atPos), 'ő', 321);
			GcmCipher.AppendText<string, StringBuilder>(groupElements, TextCodec3.SubstringRange(contextUrl, StringLengthHelper.LengthOf<string>(MetadataMarker, 390, 421) + atPos, slashPos), '˞', 718);
			CharAppender.AppendChars<StringBuilder>(groupElements, '(', '\'', 71);

			KeywordTables.AppendNumber<StringBuilder>(groupElements, spareCount, 68, 93);
			groupElements.Append(')');
			groupElements.Append(TextCodec3.SubstringFrom(contextUrl, slashPos));

			return groupElements.ToString();
		}

		/// <summary>
		/// SelectPath may return something other than a PathNode, or nothing; both give "".
		/// </summary>
		private string GetJsonProperty(string name)
		{
			object n = state.Details.SelectPath(name);
			return n as PathNode == null ? "" : (n as PathNode).GetText();
		}

		/// <summary>
		/// Recursively flattens the JSON tree into property records whose paths are built from
		/// member names joined with '/'. Nodes at level 1 get indexed segments instead: the first
		/// child uses "xPath/[1]", and the check near the loop's end advances the index for each
		/// later child.
		/// </summary>
		private void ParseJsonProperties(PathNode nodeScan, string xPath)
		{
			// A null node adds nothing, and an empty xPath adds no separator, so top-level
			// properties get bare names as paths.
			if (nodeScan == null) return;

			int seq = 0;
			string newPath = xPath;
			if (!ODataClient.IsNullOrEmpty(newPath))
			{
				if (nodeScan.GetLevel() == 1)
				{
					object[] pathParts = new object[4] { newPath, "/[", seq = seq + 1, "]" };

					newPath = TextValue2.JoinStrings(pathParts, 852, 'ͅ');
				} else if (!Poly1305Mac.EndsWithText<string, string>(xPath, "/", 'n', 'F'))
					newPath = AtomFeed.ConcatValues<string, string>(newPath, "/", 989, 996);
			}

			PathNode child = nodeScan.GetFirstChild();

			string propType = null;
			string typeReference = null;
			string typeName = null;

			while (child != null)
			{
				// Children that have their own children become a deeper path; only leaves produce
				// records.
				if (child.ReadChildCount() > 0)
					ParseJsonProperties(child, AtomFeed.ConcatValues<string, string>(newPath, child.GetName(), 1001, 976));
				else
				{
					string nodeName = child.GetName();
					// Members starting with '@' are entry annotations, not properties, and are
					// skipped.
					if (!TextCodec3.IsNullOrShort(nodeName) && CryptoHelpers.GetCharAt<string>(nodeName, 0, 146, 185) == '@')
					{
						child = child.GetNextSibling();
						continue;
					}

					int typeInfoPos = EntryAttributes.IndexOfChar<string>(nodeName, '@', 106, 's');
					if (typeInfoPos > 0)
					{
						if (XmlName.AreEqual<string, string>(TextCodec3.SubstringFrom(nodeName, typeInfoPos), "@odata.type", 971, 956)) {
							propType = TextCodec3.SubstringRange(nodeName, 0, typeInfoPos);
							typeReference = child.GetText();
						}

						child = child.GetNextSibling();
						continue;
					}

					if (propType != null && XmlName.AreEqual<string, string>(nodeName, propType, 590, 569)) {

						typeName = typeReference;
						// A leading "#" in the type reference is dropped, e.g. "#Edm.Decimal"
						// becomes "Edm.Decimal".
						if (TripleDesHelper.MatchStrings<string, string>(typeName, "#", 644, 695)) {
							typeName = TextCodec3.SubstringFrom(typeName, 1);
						}
						propType = null;
						typeReference = null;
					}
					else
					{
						// Without an annotation the type comes from the node level: 3 maps to
						// Int32, 4 to Boolean, and every other level leaves it unset.
						switch (child.GetLevel())
						{
							case 3: { typeName = "Int32"; } break;
							case 4: { typeName = "Boolean"; } break;
							default: typeName = null; break;
						}
					}

					string entityNodeValue = child.GetText();
					DialupConnection nextProp = new DialupConnection();
					nextProp.SetPhoneNumber(AtomFeed.ConcatValues<string, string>(newPath, nodeName, 1015, 974));
					nextProp.SetDescription(entityNodeValue);
					// The null flag is set when the text equals "null" in any case; the text is
					// still stored as the value.
					nextProp.SetValid(ODataClient.IsSameIgnoreCase(entityNodeValue, "null"));
					nextProp.SetEdmType(typeName);
					// The label combines the URL base kept in scratchText with the path and member
					// name.
					nextProp.SetLabel(MessageBuilder.Format<string, string, string>(scratchText, newPath, nodeName, 591, 'Ȯ'));
					nextProp.SetName(null);

					DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(state.Record, nextProp, '\u0014', 4);
				}

				// seq is only above zero for level-1 nodes, so this advances the indexed segment,
				// e.g. from "Items/[1]" to "Items/[2]", before the next child.
				if (seq > 0) {
					object[] pathParts = new object[4] { xPath, "/[", seq = seq + 1, "]" };
					newPath = string.Concat(pathParts);
				}

				child = child.GetNextSibling();
			}
		}
		#region Write

		/// <summary>
		/// Empty entry with every cache cleared and Atom mode selected.
		/// </summary>
		internal ODataEntry()
		{
			state.Record = null;
			links = null;
			editLink = null;
			state.ServiceName = null;
			scratchText = null;
			pendingFlag = false;
			state.Details = null;
			spareCount = 0;
			entitySet = "";
			spareIndex = MetadataMinimal;
			contextUrl = null;
		}

		/// <summary>
		/// Atom constructor: the base class holds the XML, pendingFlag stays false, and the URL
		/// base is kept for property labels.
		/// </summary>
		internal ODataEntry(XmlElement atomFeed, XmlElement atomEntry, int atomEntrySequenceNumber, string entitySet, string urlBase)
			: base(atomFeed, atomEntry, atomEntrySequenceNumber, entitySet)
		{
			state.Record = null;
			links = null;
			editLink = null;
			state.ServiceName = null;
			pendingFlag = false;
			state.Details = null;
			spareCount = 0;
			this.entitySet = "";
			spareIndex = MetadataMinimal;
			contextUrl = null;

			scratchText = urlBase;
		}

		/// <summary>
		/// The ETag is set to "" before the scan so a missing tag ends as "" instead of null, and
		/// later calls return it without calling GetLinks again.
		/// </summary>
		public string GetContentType()
		{
			if (state.ServiceName == null) {
				state.ServiceName = "";
				GetLinks();
			}
			return state.ServiceName;
		}

		/// <summary>
		/// A value set here survives later scans, since they only fill an empty ETag.
		/// </summary>
		public void SetContent2(string value)
		{
			state.ServiceName = value;
		}

		/// <summary>
		/// Same pattern as GetContentType: "" before the scan marks it as looked up, and a found
		/// edit link replaces it.
		/// </summary>
		public string GetContent()
		{
			if (editLink == null) {
				editLink = "";
				GetLinks();
			}
			return editLink;
		}

		/// <summary>
		/// After new XML is loaded, every cache derived from the old document is dropped so the
		/// next access rescans.
		/// </summary>
		public override void LoadXml(string name)
		{
			base.LoadXml(name);
			state.Record = null;
			links = null;
			editLink = null;
			state.ServiceName = null;
		}

		/// <summary>
		/// Position 0 joins name and email as "N &lt;E&gt;", leaving out the bracket part when the
		/// email is empty and giving "" when both are; 1 and 2 return the single parts, and any
		/// other position returns "".
		/// </summary>
		public string FormatName(int position)
		{
			if (position == 0) {
				string res = "";
				string str = this.GetAuthorName();
				string str2 = base.GetAuthorEmail();

				if (!ODataClient.IsNullOrEmpty(str))
					res = AtomFeed.ConcatValues<string, string>(res, str, 1012, 973);
				if (!ODataClient.IsNullOrEmpty(str2))
				{
					res = AtomFeed.ConcatValues<string, string>(res, " <", 121, 64);
					res = AtomFeed.ConcatValues<string, string>(res, str2, 1009, 968);
					res = AtomFeed.ConcatValues<string, string>(res, ">", 301, 276);
				}
				return res;
			} else if (position == 1) {
				return this.GetAuthorName();
			} else if (position == 2) {
				return base.GetAuthorEmail();
			}

			return "";
		}

		/// <summary>
		/// Reverse of FormatName. For "N &lt;E&gt;", posOpen is 1 and posClose is 4, so the name is
		/// "N" and the email is the text between, "E". A value missing either " &lt;" or "&gt;"
		/// becomes the whole name and clears the email.
		/// </summary>
		public void SetFormattedName(int position, string value)
		{
			if (position == 0) {
				int posOpen  = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(value, " <", 946, 'Ι');
				int posClose	= nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(value, ">", 818, '̙');
				if (posOpen == -1 || posClose == -1) {
					this.SetAuthorName(value);
					base.SetAuthorEmail("");
				} else {
					this.SetAuthorName(TextCodec3.SubstringRange(value, 0, posOpen));
					base.SetAuthorEmail(TextCodec3.SubstringRange(value, posOpen + 2, posClose));
				}
			} else if (position == 1) {
				this.SetAuthorName(value);
			} else if (position == 2) {
				base.SetAuthorEmail(value);
			}
		}

		/// <summary>
		/// Atom link scan: of the &lt;link&gt; children, only those whose rel starts with the
		/// Microsoft schema prefix are collected; "edit" and "edit-media" links instead supply the
		/// edit link and the first non-empty ETag. Runs once, until LoadXml clears links.
		/// </summary>
		public NamespaceList GetAuthorEmail()
		{
			if (links == null)
			{
				links = new NamespaceList();

				if (entryElement != null)
				{
					for (XmlElement node = entryElement.GetFirstChild(); node != null; node = node.GetNextSibling())
					{
						if (ODataClient.IsSameIgnoreCase("link", node.GetLocalName()))
						{
							string rel = GetAttribute(node, "rel");
							string href = GetAttribute(node, "href");

							if (rel != null)
							{
								if (TripleDesHelper.MatchStrings<string, string>(rel, "http://schemas.microsoft.com", 536, 555)) {
									DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(links, new RequestBody(GetAttribute(node, TitlePath), href, rel), 'ϓ', 963);
								} else if (XmlName.AreEqual<string, string>(rel, "edit", 811, 860)) {
									editLink = href;

									if (!ODataClient.IsNullOrEmpty(GetAttribute(node, "etag")) && ODataClient.IsNullOrEmpty(state.ServiceName)) {
										state.ServiceName = GetAttribute(node, "etag");
									}
								} else if (XmlName.AreEqual<string, string>(rel, "edit-media", 867, 788) && !ODataClient.IsNullOrEmpty(GetAttribute(node, "etag")) && ODataClient.IsNullOrEmpty(state.ServiceName)) {
									state.ServiceName = GetAttribute(node, "etag");
								}
							}
						}
					}
				}
			}

			return links;
		}

		/// <summary>
		/// Serializes the property list as JSON from name, value and type triples, reading the
		/// properties through GetParent first so the cache is filled.
		/// </summary>
		public byte[] GetAuthorUri()
		{
			JsonWriter values = new JsonWriter();
			GetParent();

			NamespaceList list = new NamespaceList();

			for (int i = 0; i < state.Record.ItemCount(); i++) {
				DialupConnection prop = (DialupConnection)state.Record.GetItemAt(i);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(list, new NameValuePair(prop.GetOsMajor(), prop.GetDescription(), prop.GetNetVersion()), '̰', 800);
			}

			object obj = values.Serialize(list);

			return (byte[])obj;
		}

		/// <summary>
		/// Writes the entry as an Atom XML document: id, title, summary, author, optional links,
		/// category, then a content element holding the properties as nested elements.
		/// </summary>
		public byte[] WriteAtomFeed(NamespaceList extraMetadata, bool includeLinks, int jsonVersion)
		{
			TextXmlWriter writer = new TextXmlWriter(null, new object());
			writer.SetIndentChars(" ");

			string metadata = GetMetadataNamespace(jsonVersion);
			string data = GetDataNamespace(jsonVersion);

			// When no namespaces are supplied, Atom becomes the default namespace and the data and
			// metadata namespaces get the prefixes "d" and "m"; a caller's empty list has these
			// three added to it.
			if (extraMetadata == null || extraMetadata.ItemCount() == 0) {
				if (extraMetadata == null) {
					extraMetadata = new NamespaceList();
				}
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(extraMetadata, new XmlAttribute("http://www.w3.org/2005/Atom", ""), 'ʺ', 682);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(extraMetadata, new XmlAttribute(data, "d"), 'Ť', 372);
				DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(extraMetadata, new XmlAttribute(metadata, "m"), 'ɨ', 632);
			}

			string atomPrefix = "";
			string dPrefix = "";
			string mPrefix = "";

			writer.WriteXmlDeclaration("1.0", true, true);

			if (ODataClient.IsNullOrEmpty(entryElement.GetOsMajor())) {
				entryElement.SetDirectory("http://www.w3.org/2005/Atom");
			}

			writer.WriteStartElement(entryElement.GetLocation(), entryElement.GetOsMajor());

			// Each declaration is written as xmlns or xmlns:prefix, and the prefix bound to each
			// known namespace URI is remembered so the element names below use it.
			for (int i = 0; i < extraMetadata.ItemCount(); i++) {
				XmlAttribute atomNS = (XmlAttribute)extraMetadata.GetItemAt(i);

				string prefixString = "xmlns";
				if (!ODataClient.IsNullOrEmpty(atomNS.GetTag())) {
					prefixString = MessageBuilder.Format<string, string, string>(prefixString, ":", atomNS.GetTag(), 948, 'ϕ');
				}
				writer.WriteAttributeString(prefixString, "", atomNS.GetOsMajor());

				if (ODataClient.IsSameIgnoreCase(atomNS.GetOsMajor(), "http://www.w3.org/2005/Atom")) {
					atomPrefix = atomNS.GetTag();
				} else if (ODataClient.IsSameIgnoreCase(atomNS.GetOsMajor(), data)) {
					dPrefix = atomNS.GetTag();
				} else if (ODataClient.IsSameIgnoreCase(atomNS.GetOsMajor(), metadata)) {
					mPrefix = atomNS.GetTag();
				}
			}

			if (!ODataClient.IsNullOrEmpty(atomPrefix)) { atomPrefix = AtomFeed.ConcatValues<string, string>(atomPrefix, ":", 205, 244); }
			if (!ODataClient.IsNullOrEmpty(dPrefix)) { dPrefix = AtomFeed.ConcatValues<string, string>(dPrefix, ":", 258, 315); }
			if (!ODataClient.IsNullOrEmpty(mPrefix)) { mPrefix = AtomFeed.ConcatValues<string, string>(mPrefix, ":", 229, 220); }

			string uri = GetContributorUri();

			if (!ODataClient.IsNullOrEmpty(uri)) {
				writer.WriteElementString(AtomFeed.ConcatValues<string, string>(atomPrefix, IdPath, 864, 857), "http://www.w3.org/2005/Atom", uri);
			}

			writer.WriteStartElement(AtomFeed.ConcatValues<string, string>(atomPrefix, TitlePath, 433, 392), "http://www.w3.org/2005/Atom");

			writer.WriteAttributeString("type", "http://www.w3.org/2005/Atom", "text");
			writer.WriteString(this.GetElement());
			writer.WriteEndElement();

			string str = GetSummary();
			if (!ODataClient.IsNullOrEmpty(str)) {
				writer.WriteStartElement(AtomFeed.ConcatValues<string, string>(atomPrefix, SummaryPath, 7, 62), "http://www.w3.org/2005/Atom");
				writer.WriteAttributeString("type", "http://www.w3.org/2005/Atom", "text");
				writer.WriteString(str);
				writer.WriteEndElement();
			}

			string str2 = base.GetAuthorEmail();
			writer.WriteStartElement(AtomFeed.ConcatValues<string, string>(atomPrefix, "author", 831, 774), "http://www.w3.org/2005/Atom");
			writer.WriteElementString(AtomFeed.ConcatValues<string, string>(atomPrefix, "name", 987, 994), "http://www.w3.org/2005/Atom", this.GetAuthorName());
			if (!ODataClient.IsNullOrEmpty(str2)) {
				writer.WriteElementString(AtomFeed.ConcatValues<string, string>(atomPrefix, "email", 618, 595), "http://www.w3.org/2005/Atom", str2);
			}
			writer.WriteEndElement();

			if (includeLinks) {
				this.GetLinks();

				for (int i = 0; i < links.ItemCount(); i++) {
					RequestBody it = (RequestBody)links.GetItemAt(i);

					writer.WriteStartElement(AtomFeed.ConcatValues<string, string>(atomPrefix, "link", 117, 76), "http://www.w3.org/2005/Atom");
					writer.WriteAttributeString("rel", "http://www.w3.org/2005/Atom", it.GetCategory());
					writer.WriteAttributeString(TitlePath, "http://www.w3.org/2005/Atom", it.GetTitle());
					writer.WriteAttributeString("href", "http://www.w3.org/2005/Atom", it.GetIdentifier());
					writer.WriteAttributeString("type", "http://www.w3.org/2005/Atom", "application/atom+xml;type=entry");
					writer.WriteEndElement();
				}
			}

			// A leading '#' on the type name is dropped before it is written as the category term.
			str2 = ReadTypeName();
			if (!ODataClient.IsNullOrEmpty(str2) && CryptoHelpers.GetCharAt<string>(str2, 0, 856, 883) == '#') {
				str2 = TextCodec3.SubstringFrom(str2, 1);
			}

			if (!ODataClient.IsNullOrEmpty(str2)) {
				writer.WriteStartElement(AtomFeed.ConcatValues<string, string>(atomPrefix, "category", 791, 814), "http://www.w3.org/2005/Atom");
				writer.WriteAttributeString("term", "http://www.w3.org/2005/Atom", str2);
				writer.WriteAttributeString("scheme", "http://www.w3.org/2005/Atom", GetSchemeNamespace(jsonVersion));
				writer.WriteEndElement();
			}

			writer.WriteStartElement(AtomFeed.ConcatValues<string, string>(atomPrefix, ContentText, 32, 25), "http://www.w3.org/2005/Atom");
			writer.WriteAttributeString("type", "http://www.w3.org/2005/Atom", "application/xml");
			writer.WriteStartElement(AtomFeed.ConcatValues<string, string>(mPrefix, "properties", 26, 35), metadata);

			// Properties are sorted by path so that those sharing parent segments sit together,
			// letting OpenPropertyElements reuse the already open parent elements.
			this.GetParent();

			if (state.Record.ItemCount() > 0) {
				SortProperties(state.Record);

				NamespaceList propList = new NamespaceList();
				for (int i = 0; i < state.Record.ItemCount(); i++) {
					DialupConnection prop = (DialupConnection)state.Record.GetItemAt(i);

					// Leaves the property's own element open so the type and null attributes or
					// the text can be written onto it; it is closed on the next call or by the
					// loop after the list.
					OpenPropertyElements(writer, dPrefix, prop.GetOsMajor(), propList, jsonVersion);

					if (!ODataClient.IsNullOrEmpty(prop.GetEdmType())) {
						writer.WriteAttributeString(AtomFeed.ConcatValues<string, string>(mPrefix, "type", 874, 851), metadata, prop.GetEdmType());
					}

					if (prop.IsValid4()) {
						writer.WriteAttributeString(AtomFeed.ConcatValues<string, string>(mPrefix, "null", 675, 666), metadata, "true");
					} else {
						writer.WriteString(prop.GetDescription());
					}
				}

				// Closes whatever property elements remain open from the last path.
				while (propList.ItemCount() > 0) {
					writer.WriteEndElement();
					propList.RemoveAtIndex(propList.ItemCount() - 1);
				}
			}

			// These three closes end the properties, content and entry elements, in that order.
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();

			return (byte[])writer.GetCompressionId();
		}

		/// <summary>
		/// Keeps an open-element stack that mirrors the path segments. For an open stack [Address,
		/// City] and the path "Address/Zip", the shared prefix is 1, so City is closed and Zip is
		/// opened. Segments are compared without regard to case.
		/// </summary>
		private void OpenPropertyElements(TextXmlWriter writer, string name, string nodePath, NamespaceList openProperties, int jsonVersion)
		{
			if (ODataClient.IsNullOrEmpty(nodePath)) {
				// An empty path cannot form an element name, so it is rejected with an exception.
				throw new PgpException(906, "Name cannot be empty.");
			} else {
				string[] ary = TextCodec3.SplitString(nodePath, "/") as string[];

				int rvl = 0;

				for (rvl = 0; rvl < openProperties.ItemCount() && rvl < ary.Length && ODataClient.IsSameIgnoreCase(ary[rvl], (string)openProperties.GetItemAt(rvl)); rvl++) {}

				while (openProperties.ItemCount() > rvl) {
					writer.WriteEndElement();
					openProperties.RemoveAtIndex(openProperties.ItemCount() - 1);
				}

				while (rvl < ary.Length)
				{
					writer.WriteStartElement(AtomFeed.ConcatValues<string, string>(name, ary[rvl], 385, 440), this.GetDataNamespace(jsonVersion));
					DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(openProperties, ary[rvl], '\u009F', 143);
					rvl++;
				}
			}
		}

		/// <summary>
		/// Bubble sort by path that moves smaller items toward the front through remove and insert;
		/// it stops after a pass with no swaps, and equal paths keep their order.
		/// </summary>
		private void SortProperties(NamespaceList props)
		{
			if (props == null || props.ItemCount() <= 1)
				return;

			int last = props.ItemCount() - 1;
			bool hasSwap = false;

			for (int start = 0; start < last; start++)
			{
				hasSwap = false;

				for (int j = last; j > start; j--)
				{
					string prev = ((DialupConnection)props.GetItemAt(j)).GetOsMajor();
					string current = ((DialupConnection)props.GetItemAt(j - 1)).GetOsMajor();

					if (ServerEventBase.CompareText<string, string>(prev, current, 'e', 34) < 0) {
						object temp = props.GetItemAt(j);
						props.RemoveAtIndex(j);
						props.InsertItem(temp, j - 1);
						hasSwap = true;
					}
				}

				if (!hasSwap) { break; }
			}
		}

		/// <summary>
		/// In JSON mode, walks the slash path from the root, creating missing child nodes, then
		/// sets the leaf text; e.g. "Address/City" creates Address and City if absent. Either way
		/// the property cache is dropped so the next read reflects the change.
		/// </summary>
		public void SetPathValue(string name, string value)
		{
			if (pendingFlag) {
				string[] propLst = TextCodec3.SplitString(name, "/") as string[];
				PathNode pS = state.Details;

				int prvl = 0;
				while (prvl < propLst.Length) {
					if (pS.FindChildByName(propLst[prvl]) != null) {
						pS = pS.FindChildByName(propLst[prvl]);
					} else {
						PathNode propEntry = new PathNode();
						propEntry.SetName(propLst[prvl]);
						pS.AppendChild(propEntry);
						pS = pS.FindChildByName(propLst[prvl]);
					}
					prvl++;
				}

				pS.SetText(value);
				needsRefresh = true;
			} else {
				SetValue(name, value);
			}

			state.Record = null;
		}
		#endregion

		/// <summary>
		/// Only the first matching child is parsed: a content element (when the base content type
		/// is 3) whose properties element is read with the root path "/content/properties/", or a
		/// direct properties element. Parsing stops after that match.
		/// </summary>
		public NamespaceList ParseProperties()
		{
			if (state.Record == null && entryElement != null)
			{
				state.Record = new NamespaceList();

				if (entryElement != null)
				{
					for (XmlElement nd = entryElement.GetFirstChild(); nd != null; nd = nd.GetNextSibling())
					{
						if (ODataClient.IsSameIgnoreCase(ContentText, nd.GetLocalName()) && base.GetContentType() == 3)
						{
							ParseAtomProperties(nd.FindFirstChild("properties"), "", "/content/properties/");
							break;

						} else if (ODataClient.IsSameIgnoreCase("properties", nd.GetLocalName()))
						{
							ParseAtomProperties(nd, "", "/properties/");
							break;
						}
					}
				}
			}

			return state.Record;
		}

		/// <summary>
		/// Atom counterpart of ParseJsonProperties: leaves become records with the type and null
		/// attributes, the text, all attributes as a string, and a label of URL base, root path,
		/// property path and name.
		/// </summary>
		private void ParseAtomProperties(XmlElement propNode, string propPath, string rootPath)
		{
			if (propNode == null)
				return;

			// A trailing '/' is added only when missing, so "Address" and "Address/" both give
			// "Address/City" for a City child.
			if (!ODataClient.IsNullOrEmpty(propPath) && !Poly1305Mac.EndsWithText<string, string>(propPath, "/", '\u008D', '¥'))
			{
				propPath = AtomFeed.ConcatValues<string, string>(propPath, "/", 903, 958);
			}

			XmlElement child = propNode.GetFirstChild();

			while (child != null)
			{
				if (child.GetChildCount() > 0)
				{
					ParseAtomProperties(child, AtomFeed.ConcatValues<string, string>(propPath, child.GetLocalName(), 317, 260), rootPath);
				}
				else
				{
					DialupConnection nextPropTmp = new DialupConnection();
					nextPropTmp.SetPhoneNumber(AtomFeed.ConcatValues<string, string>(propPath, child.GetLocalName(), 449, 504));
					nextPropTmp.SetEdmType(GetAttribute(child, "type"));
					nextPropTmp.SetValid(ODataClient.IsSameIgnoreCase(GetAttribute(child, "null"), "true"));
					nextPropTmp.SetDescription(child.GetText());
					nextPropTmp.SetName(GetRemainingAttributes(child));
					nextPropTmp.SetLabel(ErrorCodes3.JoinStrings<string, string, string, string>(scratchText, rootPath, propPath, child.GetLocalName(), 466, 439));
					DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(state.Record, nextPropTmp, 'Ž', 365);
				}

				child = child.GetNextSibling();
			}
		}

		/// <summary>
		/// A missing attribute gives "" rather than null.
		/// </summary>
		private string GetAttribute(XmlElement nd, string name)
		{
			QualifiedName pNode = (QualifiedName)FindChild(nd.NamespaceDeclarations, name);
			return (pNode == null ? "" : pNode.GetValue());
		}

		/// <summary>
		/// Every attribute is rendered as name="value" followed by a space, then the trailing space
		/// is trimmed; the type and null attributes are included as well.
		/// </summary>
		private string GetRemainingAttributes(XmlElement nd)
		{
			string remainStr = "";

			for (int i = 0; i < nd.NamespaceDeclarations.ItemCount(); i++)
			{
				QualifiedName attr = (QualifiedName)nd.NamespaceDeclarations.GetItem(i);
				remainStr = NamespaceXmlWriter.JoinStrings(new string[5] { remainStr, attr.GetLocalName(), "=\"", attr.GetValue(), "\" " }, 169, 'û');
			}

			return nsoftware.core.CHTTPContextWrapper.TrimString<string>(remainStr, 'Ʃ', 384);
		}

		#region Get Stuff
		/// <summary>
		/// Version 2 selects the OASIS data namespace; every other value selects the older
		/// Microsoft dataservices namespace. The two methods below follow the same rule for the
		/// metadata and scheme namespaces.
		/// </summary>
		private string GetDataNamespace(int jsonVersion)
		{
			return jsonVersion == 2 ? "http://docs.oasis-open.org/odata/ns/data" : "http://schemas.microsoft.com/ado/2007/08/dataservices";
		}

		private string GetMetadataNamespace(int jsonVersion)
		{
			return jsonVersion == 2 ? "http://docs.oasis-open.org/odata/ns/metadata" : "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
		}

		private string GetSchemeNamespace(int jsonVersion)
		{
			return jsonVersion == 2 ? "http://docs.oasis-open.org/odata/ns/scheme" : "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
		}
		#endregion

	}
}
