/*
 * Models one OData entry that is backed either by a parsed JSON tree (a PathNode root) or by Atom
 * XML handled by AtomEntry. The flag state.f is set only by the JSON constructor, and each public
 * accessor uses it to choose its branch. Properties and links are built on first request and
 * cached in fields; LoadFromXml and SetPath clear those caches. Scanning links also captures the
 * edit link and the etag (kept in Fragment), so GetEditLink and GetNode start a link scan when
 * these are unset. WriteEntry turns the entry into Atom XML bytes, sorting properties by name and
 * nesting elements along slash-separated property paths, while SerializeProperties passes the same
 * property list to JsonWriter2.
 */
using System;
using System.Text;

namespace Asn1Codec {
	internal sealed class ODataEntry : AtomEntry {
		/// <summary>
		/// Cached property list; null means it is not built yet, and SetPath and LoadFromXml set it
		/// back to null so the next GetProperties call rebuilds it.
		/// </summary>
		private EntryList properties;
		/// <summary>
		/// Cached link list, filled by GetAuthorUri or GetContributorUri; only LoadFromXml resets
		/// it.
		/// </summary>
		private EntryList links;
		/// <summary>
		/// Edit link captured as a side effect of a link scan; null means no scan has happened yet
		/// for GetNode.
		/// </summary>
		private string editLink;
		/// <summary>
		/// Number that BuildIdFromContext places between parentheses in the identity it builds.
		/// </summary>
		private int entityId;
		/// <summary>
		/// Holds one of MetadataMinimal, MetadataFull or MetadataNone; GetIdentity only checks for
		/// MetadataFull.
		/// </summary>
		private int metadataLevel;
		/// <summary>
		/// Shared per-entry state: P is the base path prefix for facet values, Q the JSON root, N
		/// the raw text, J the context URL and f the JSON-mode flag.
		/// </summary>
		private AlertBuilder.EntryState state;

		/// <summary>
		/// JSON-mode constructor: setting state.f to true sends every dual-mode accessor to the
		/// PathNode tree instead of the XML node.
		/// </summary>
		internal ODataEntry(PathNode root, int entityId, string text, string basePath, int metadataLevel, string context, string editLink) {
			state = new AlertBuilder.EntryState();
			properties = null;
			links = null;
			Fragment = null;

			state.P = basePath;
			state.Q = root;
			this.entityId = entityId;
			state.N = text;
			this.metadataLevel = metadataLevel;
			state.J = context;
			this.editLink = editLink;
			state.f = true;
		}

		/// <summary>
		/// Empty XML-mode entry with no node, no JSON root and minimal metadata.
		/// </summary>
		internal ODataEntry() {
			state = new AlertBuilder.EntryState();
			properties = null;
			links = null;
			editLink = null;
			Fragment = null;

			state.P = null;
			state.f = false;
			state.Q = null;
			entityId = 0;
			state.N = "";
			metadataLevel = MetadataMinimal;
			state.J = null;
		}

		/// <summary>
		/// XML-mode constructor; the node goes to the base class, and basePath is kept in state.P
		/// so property facet paths can be prefixed.
		/// </summary>
		internal ODataEntry(XPathNode node, XPathNode parent, int position, string source, string basePath) :
			base(node, parent, position, source) {
			state = new AlertBuilder.EntryState();
			properties = null;
			links = null;
			editLink = null;
			Fragment = null;

			state.f = false;
			state.Q = null;
			entityId = 0;
			state.N = "";
			metadataLevel = MetadataMinimal;
			state.J = null;
			state.P = basePath;
		}

		/// <summary>
		/// The full marker is tested first, so text containing both markers gives MetadataFull; for
		/// example "application/json;odata.metadata=none" gives MetadataNone, and text with neither
		/// gives MetadataMinimal.
		/// </summary>
		public static int ParseMetadataLevel(string d) {
			if (StringIndexer.N<string, string>(d, "odata.metadata=full", 201, 185) >= 0) {
				return MetadataFull;
			} else if (StringIndexer.N<string, string>(d, "odata.metadata=none", 465, 417) >= 0) {
				return MetadataNone;
			} else {
				return MetadataMinimal;
			}
		}

		public bool GetCategoryScheme() {
			return state.f;
		}

		/// <summary>
		/// Looks up path c in the JSON tree, where a missing node yields "", or through the base
		/// GetValue in XML mode.
		/// </summary>
		public string SetAuthorUri(string c) {
			if (state.f) {
				return GetJsonValue(c);
			} else {
				return GetValue(c);
			}
		}

		public string GetIdentity() {
			if (state.f) {
				return !(metadataLevel == MetadataFull) ? BuildIdFromContext() : GetJsonValue(IdAnnotation);
			} else {
				return GetId();
			}
		}

		public string GetTitleText() {
			if (state.f) {
				return GetJsonValue(TitleProperty);
			} else {
				return GetTitle();
			}
		}

		/// <summary>
		/// JSON mode returns the raw text given to the constructor instead of serialized XML.
		/// </summary>
		public string GetRoot() {
			if (state.f) {
				return state.N;
			} else {
				return GetXmlText();
			}
		}

		public string ContributorUri() {
			if (state.f) {
				return GetJsonValue(TypeAnnotation);
			} else {
				return base.GetPassword();
			}
		}

		public EntryList GetLinks() {
			if (state.f) {
				return GetAuthorUri();
			} else {
				return GetContributorUri();
			}
		}

		public EntryList GetProperties() {
			if (state.f) {
				return EnsureProperties();
			} else {
				return GetPassword();
			}
		}

		/// <summary>
		/// Builds the list only when a JSON root exists; with no root, properties stays null and
		/// null is returned.
		/// </summary>
		public EntryList EnsureProperties() {
			if (properties == null && state.Q != null) {
				properties = new EntryList();
				if (state.Q != null) {
					CollectJsonProperties(state.Q, "");
				}
			}
			return properties;
		}

		/// <summary>
		/// Walks only the direct children of the JSON root whose keys start with '@'. Nothing is
		/// added to the returned list here; the scan exists to set editLink and Fragment. Fragment
		/// is filled only while it is null or empty, so the first etag met wins.
		/// </summary>
		public EntryList GetAuthorUri() {
			if (links == null) {
				links = new EntryList();
				if (state.Q != null) {
					PathNode er = state.Q.GetFirstChild();
					while (er != null) {
						string key = er.GetKey();
						string value = er.GetName();
						// metadata entries only
						if (BufferHelper.IsNullOrEmpty(key) == false && key[0] == '@') {
							if (MelmeTro.unauth_rst.StringsEqual<string, string>(key, EditLinkAnnotation, 60, 65)) {
								editLink = value;

								// The etag is searched for among the siblings reached from the
								// edit-link node, not across the whole tree.
								string m = FindAnnotationValue(er, ETagAnnotation);
								if (ODataRequestClient.IsNullOrEmpty(m) == false && ODataRequestClient.IsNullOrEmpty(Fragment) == true)
									Fragment = m;
							} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(key, MediaEditLinkAnnotation, 339, 302)) {
								string m = FindAnnotationValue(er, MediaETagAnnotation);
								if (ODataRequestClient.IsNullOrEmpty(m) == false && ODataRequestClient.IsNullOrEmpty(Fragment) == true)
									Fragment = m;
							} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(key, ETagAnnotation, 762, 647)) {
								if (ODataRequestClient.IsNullOrEmpty(value) == false && ODataRequestClient.IsNullOrEmpty(Fragment) == true)
									Fragment = value;
							}
						}
						er = er.GetPreviousSibling();
					}
				}
			}
			return links;
		}

		/// <summary>
		/// Walks from er through GetPreviousSibling and returns the value of the first node whose
		/// key equals uz, or null when none matches.
		/// </summary>
		private string FindAnnotationValue(PathNode er, string uz) {
			while (er != null) {
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(er.GetKey(), uz, 762, 647))
					return er.GetName();

				er = er.GetPreviousSibling();
			}

			return null;
		}

		/// <summary>
		/// Example: context "Svc/$metadata#Customers" with entityId 5 has no slash after the
		/// marker, so j becomes the length and the result is "Svc/Customers(5)";
		/// "Svc/$metadata#Customers/Orders" gives "Svc/Customers(5)/Orders". An empty context, or
		/// one without the marker, yields "".
		/// </summary>
		private string BuildIdFromContext() {
			int i = 0;
			int j = 0;
			if (BufferHelper.IsNullOrEmpty(state.J) == true) {
				return "";
			}

			i = StringIndexer.N<string, string>(state.J, MetadataMarker, 402, 482);

			if (i >= 0) {
				j = OperationDispatcher.FindCharIndex<string>(state.J, '/', i, '\u033E', 785);
				if (j < 0) // no slash after metadata#
					j = state.J.Length;

				StringBuilder sb = new StringBuilder();
				sb.Append(BufferHelper.o(state.J, 0, i)); /* 'YourService.svc' */
				sb.Append(BufferHelper.o(state.J, i + MetadataMarker.Length, j)); /* 'Customers' */
				sb.Append('(');
				sb.Append(entityId); /* entity id */
				sb.Append(')');
				sb.Append(BufferHelper.Substring2(state.J, j)); // section after id: 'Order_Details'
				return sb.ToString();
			} else {
				return "";
			}
		}

		/// <summary>
		/// Resolves a slash path from the JSON root; a missing node yields "" instead of null.
		/// </summary>
		private string GetJsonValue(string tN) {
			PathNode cell = state.Q.SelectByPath(tN);
			if (cell == null)
				return "";

			return cell.GetName();
		}

		private void CollectJsonProperties(PathNode Uw, string pxf) {
			if (Uw == null)
				return;

			int n = 0;
			string prefix = pxf;

			if (ODataRequestClient.IsNullOrEmpty(prefix) == false) {
				// A node with mark 1 gets an indexed segment, so prefix "Items" becomes
				// "Items/[1]"; any other non-empty prefix only gets a trailing slash.
				if (Uw.GetMark() == 1) {
					prefix = string.Concat(new object[] { prefix, "/[", ++n, "]" });
				} else if (AuthenticatedAesStream.CheckSuffix<string, string>(pxf, "/", 425, 406) == false) {
					prefix = prefix + "/";
				}
			}

			PathNode child = Uw.GetFirstChild();
			string annotatedName = null;
			string annotatedType = null;

			while (child != null) {
				if (child.CountChildren() > 0) {
					CollectJsonProperties(child, prefix + child.GetKey());
				} else {
					string name = child.GetKey();
					if (BufferHelper.IsNullOrEmpty(name) == false && name[0] == '@') {
						child = child.GetPreviousSibling();
						continue;
					}

					int marker = ResponseState.FindCharIndex<string>(name, '@', '$', '\u0018');
					if (marker > 0) {
						// property annotation, e.g. Price@odata.type
						if (MelmeTro.unauth_rst.StringsEqual<string, string>(BufferHelper.Substring2(name, marker), "@odata.type", 306, 335)) {
							annotatedName = BufferHelper.o(name, 0, marker);
							annotatedType = child.GetName();
						}
						child = child.GetPreviousSibling();
						continue;
					}

					string HA;
					if (annotatedName != null && MelmeTro.unauth_rst.StringsEqual<string, string>(name, annotatedName, 554, 599)) {
						HA = annotatedType;
						if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(HA, "#", 260, 300))
							HA = BufferHelper.Substring2(HA, 1);
						annotatedName = null;
						annotatedType = null;
					} else {
						// Without an annotation the type comes from the node mark: 3 maps to
						// Int32, 4 to Boolean and any other mark leaves the type null.
						switch (child.GetMark()) {
						case 3:
							HA = "Int32";
							break;
						case 4:
							HA = "Boolean";
							break;
						default:
							HA = null;
							break;
						}
					}

					string value = child.GetName();
					EdmTypeInfo property = new EdmTypeInfo();
					property.SetAlias(prefix + name);
					property.SetDefault(value);
					// The flag is set when the value text equals "null" in any case; WriteEntry
					// reads this flag to write m:null="true" instead of the text.
					property.SetHasValue(ODataRequestClient.EqualsIgnoreCase(value, "null"));
					property.SetTypeText(HA);
					// Facet value is base path plus prefix plus name, so P "/Customers", prefix
					// "Address/" and name "City" give "/CustomersAddress/City".
					property.SetFacetValue(state.P + prefix + name);
					property.SetEdmName(null);
					properties.Add(property);
				}

				// Once indexing has started, each following child gets the next index built from
				// the original pxf, so the second child is written under "pxf/[2]".
				if (n > 0) {
					prefix = string.Concat(new object[] { pxf, "/[", ++n, "]" });
				}
				child = child.GetPreviousSibling();
			}
		}

		/// <summary>
		/// Setting Fragment to "" before the scan makes the scan run once, and an entry without an
		/// etag then returns "" on later calls.
		/// </summary>
		public string GetEditLink() {
			if (Fragment == null) {
				Fragment = "";
				GetLinks();
			}
			return Fragment;
		}

		/// <summary>
		/// Stores an etag directly; link scans only fill Fragment when it is empty, so a value set
		/// here is kept.
		/// </summary>
		public void GetTypeCode(string rp /* etag */) {
			Fragment = rp;
		}

		/// <summary>
		/// Same pattern as GetEditLink: editLink is set to "" first so a missing edit link does not
		/// cause repeated scans.
		/// </summary>
		public string GetNode() {
			if (editLink == null) {
				editLink = "";
				GetLinks();
			}

			return editLink;
		}

		/// <summary>
		/// Link-derived fields are cleared before the base loads the new XML, and both caches are
		/// dropped afterwards so they are rebuilt from the new content.
		/// </summary>
		public override void LoadFromXml(string an) {
			editLink = null;
			Fragment = null;
			base.LoadFromXml(an);
			properties = null;
			links = null;
		}

		/// <summary>
		/// Kind 0 joins name and email: name "Sales" with email "s@x" gives "Sales &lt;s@x&gt;",
		/// and with no name it gives " &lt;s@x&gt;". Kind 1 is the name, kind 2 the email, and any
		/// other kind returns "".
		/// </summary>
		public string GetRelatedValue(int twp) {
			string mEM;

			if (twp == 0) // title
			{
				mEM = "";
				string qL = GetDivFlag();
				string fI = GetAuthorEmail();

				if (ODataRequestClient.IsNullOrEmpty(qL) == false)
					mEM = mEM + qL;

				if (ODataRequestClient.IsNullOrEmpty(fI) == false) {
					mEM = mEM + " <";
					mEM = mEM + fI;
					mEM = mEM + ">";
				}

				return mEM;
			} else if (twp == 1) // author name
			{
				return GetDivFlag();
			} else if (twp == 2) // author email
			{
				return GetAuthorEmail();
			} else
				return "";

		}

		/// <summary>
		/// Inverse of GetRelatedValue for kind 0: in "Sales &lt;s@x&gt;", lp is 5 and mh is 10, so
		/// the name is "Sales" and the email is "s@x". If either marker is missing, the whole text
		/// becomes the name and the email is cleared.
		/// </summary>
		public void SetValueByKind(int h /* field */, string hg /* value */) {
			int lp = 0;
			int mh = 0;
			if (h == 0) // title
			{
				lp = StringIndexer.N<string, string>(hg, " <", 352, 272);
				mh = StringIndexer.N<string, string>(hg, ">", 154, 234);
				if ((lp == -1) || (mh == -1)) {
					SetAuthorName(hg);
					SetAuthorEmail("");
				} else {
					SetAuthorName(BufferHelper.o(hg, 0, lp));
					SetAuthorEmail(BufferHelper.o(hg, lp + 2, mh));
				}
			} else if (h == 1)
				SetAuthorName(hg);
			else if (h == 2)
				SetAuthorEmail(hg);

		}

		/// <summary>
		/// XML counterpart of GetAuthorUri: scans direct children whose GetNamespace value is
		/// "link" in any case. Rels with the fixed schemas prefix become Annotation(title, href,
		/// rel) entries, "edit" sets editLink and possibly the etag, and "edit-media" can only
		/// supply the etag.
		/// </summary>
		public EntryList GetContributorUri() {
			if (links == null) {
				links = new EntryList();
				if (Node != null) {
					XPathNode qU = Node.GetFirstChild();
					while (qU != null) {
						if (ODataRequestClient.EqualsIgnoreCase("link", qU.GetNamespace())) {
							string Ud = GetAttribute(qU, "rel");
							string fJ = GetAttribute(qU, "href");
							if (Ud != null) {
								if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(Ud, "http://schemas.microsoft.com", 728, 752)) {
									links.Add(new Annotation(GetAttribute(qU, TitlePath), fJ, Ud));
								} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(Ud, "edit", 954, 967)) {
									editLink = fJ;
									if (ODataRequestClient.IsNullOrEmpty(GetAttribute(qU, "etag")) == false && ODataRequestClient.IsNullOrEmpty(Fragment) == true)
										Fragment = GetAttribute(qU, "etag");
								} else if (MelmeTro.unauth_rst.StringsEqual<string, string>(Ud, "edit-media", 490, 407) &&
										ODataRequestClient.IsNullOrEmpty(GetAttribute(qU, "etag")) == false && ODataRequestClient.IsNullOrEmpty(Fragment) == true)
									Fragment = GetAttribute(qU, "etag");
							}
						}
						qU = qU.GetNextSibling();
					}
				}
			}
			return links;
		}

		/// <summary>
		/// Forces the property list to be built, from the JSON tree or from the Atom XML.
		/// </summary>
		public byte[] SerializeProperties() {
			// GetProperties leaves properties null when there is neither a JSON root nor an XML
			// node, so this method needs one of them. Each row becomes a JsonEntry from its name,
			// value and EDM kind, in list order.
			JsonWriter2 u = new JsonWriter2();
			GetProperties();
			EntryList Rk = new EntryList();
			int SP = 0;

			while (SP < properties.GetCount()) {
				EdmTypeInfo zx = (EdmTypeInfo)properties.PeekItem(SP);
				JsonEntry vk = new JsonEntry(zx.ContributorUri(), zx.GetPassword(), zx.GetEdmKind());
				Rk.Add(vk);
				SP++;
			}

			return u.Serialize(Rk);
		}

		/// <summary>
		/// Writes entry, id, title, optional summary, author, optional links and category, then
		/// content/properties. Each start call must be matched by the end calls at the bottom for
		/// the output to be well formed.
		/// </summary>
		public byte[] WriteEntry(EntryList cs /* namespaces */, bool zf /* include navlink info */, int it /* format */) {
			IndentingXmlWriter writer = new IndentingXmlWriter(null, new object());
			writer.ToCharSequence(" ");

			string ed = GetMetadataNamespace(it);
			string TK = GetDataNamespace(it);

			// add required namespaces
			if (cs == null || cs.GetCount() <= 0) {
				if (cs == null)
					cs = new EntryList();
				cs.Add(new NamespaceDeclaration("http://www.w3.org/2005/Atom", "")); // default atom namespace
				cs.Add(new NamespaceDeclaration(TK, "d")); // ODATA data namespace
				cs.Add(new NamespaceDeclaration(ed, "m")); // ODATA m namespace
			}

			string aH = "";
			string fo = "";
			string Mt = "";

			writer.WriteStartDocument("1.0", true, true);
			// A node with an empty local name gets the Atom namespace before the root element is
			// written.
			if (ODataRequestClient.IsNullOrEmpty(Node.GetLocalName()) == true) {
				Node.SetLocalName("http://www.w3.org/2005/Atom");
			}
			writer.WriteStartAttribute(Node.GetFullName(), Node.GetLocalName());

			int uj = 0;

			while (uj < cs.GetCount()) {
				NamespaceDeclaration uQ = (NamespaceDeclaration)cs.PeekItem(uj);
				string LB = "xmlns";
				if (ODataRequestClient.IsNullOrEmpty(uQ.GetPrefixName()) == false) {
					LB = LB + ":" + uQ.GetPrefixName();
				}
				writer.WriteOrReplaceAttribute(LB, "", uQ.GetNamespaceUri());

				// Prefixes are taken from whichever declarations match the Atom, data and metadata
				// URIs, so a caller can rename them.
				if (ODataRequestClient.EqualsIgnoreCase(uQ.GetNamespaceUri(), "http://www.w3.org/2005/Atom")) {
					aH = uQ.GetPrefixName();
				} else if (ODataRequestClient.EqualsIgnoreCase(uQ.GetNamespaceUri(), TK)) {
					fo = uQ.GetPrefixName();
				} else if (ODataRequestClient.EqualsIgnoreCase(uQ.GetNamespaceUri(), ed)) {
					Mt = uQ.GetPrefixName();
				}

				uj++;
			}

			// A colon is added only to non-empty prefixes, so default-namespace declarations
			// produce unprefixed element names.
			if (ODataRequestClient.IsNullOrEmpty(aH) == false)
				aH = aH + ":";

			if (ODataRequestClient.IsNullOrEmpty(fo) == false)
				fo = fo + ":";

			if (ODataRequestClient.IsNullOrEmpty(Mt) == false)
				Mt = Mt + ":";

			// entry id
			string nB = GetIdentity();
			if (ODataRequestClient.IsNullOrEmpty(nB) == false)
				writer.WriteAttributeString(aH + IdPath,
					"http://www.w3.org/2005/Atom",
					nB);

			writer.WriteStartAttribute(aH + TitlePath,
											"http://www.w3.org/2005/Atom");
			writer.WriteOrReplaceAttribute("type",
											"http://www.w3.org/2005/Atom",
											"text");
			writer.WriteString(GetTitleText());
			writer.WriteEndAttribute();

			// summary - optional
			nB = GetSummary();
			if (ODataRequestClient.IsNullOrEmpty(nB) == false) {
				writer.WriteStartAttribute(aH + SummaryPath,
											 "http://www.w3.org/2005/Atom");
				writer.WriteOrReplaceAttribute("type",
											  "http://www.w3.org/2005/Atom",
											  "text");
				writer.WriteString(nB);
				writer.WriteEndAttribute();
			}

			// Required author element
			nB = GetAuthorEmail();
			// The author element is always written with a name; the email child is only written
			// when present.
			writer.WriteStartAttribute(aH + "author",
											"http://www.w3.org/2005/Atom");
			writer.WriteAttributeString(aH + "name",
											"http://www.w3.org/2005/Atom",
											GetDivFlag());
			if (ODataRequestClient.IsNullOrEmpty(nB) == false) {
				writer.WriteAttributeString(aH + "email",
											"http://www.w3.org/2005/Atom",
											nB);
			}
			writer.WriteEndAttribute();

			// In JSON mode the link list from GetAuthorUri has no entries, so this block writes
			// nothing there.
			if (zf == true) {
				// Navlinks
				GetLinks();

				int dz = 0;
				while (dz < links.GetCount()) {
					Annotation qO = (Annotation)links.PeekItem(dz);

					writer.WriteStartAttribute(aH + "link",
												"http://www.w3.org/2005/Atom");
					writer.WriteOrReplaceAttribute("rel",
												"http://www.w3.org/2005/Atom",
												qO.GetSecondValue());
					writer.WriteOrReplaceAttribute(TitlePath,
												"http://www.w3.org/2005/Atom",
												qO.GetFirstValue());
					writer.WriteOrReplaceAttribute("href",
												"http://www.w3.org/2005/Atom",
												qO.GetLabel());
					writer.WriteOrReplaceAttribute("type",
												"http://www.w3.org/2005/Atom",
												"application/atom+xml;type=entry");
					writer.WriteEndAttribute();
					dz++;
				}
			}

			// category
			nB = ContributorUri();
			// A leading '#' is stripped from the type, so "#NS.Customer" becomes the term
			// "NS.Customer"; an empty type writes no category.
			if (ODataRequestClient.IsNullOrEmpty(nB) == false && nB[0] == '#')
				nB = BufferHelper.Substring2(nB, 1);

			if (ODataRequestClient.IsNullOrEmpty(nB) == false) {
				writer.WriteStartAttribute(aH + "category",
											"http://www.w3.org/2005/Atom");
				writer.WriteOrReplaceAttribute("term",
											"http://www.w3.org/2005/Atom",
											nB);
				writer.WriteOrReplaceAttribute("scheme",
											"http://www.w3.org/2005/Atom",
											GetSchemeNamespace(it));
				writer.WriteEndAttribute();
			}

			writer.WriteStartAttribute(aH + ContentPath,
										"http://www.w3.org/2005/Atom");
			writer.WriteOrReplaceAttribute("type",
										"http://www.w3.org/2005/Atom",
										"application/xml");
			writer.WriteStartAttribute(Mt + "properties", ed);

			// now for ODATA defn for this row(s).
			GetProperties();
			if (properties.GetCount() > 0) {
				// Sorting reorders the cached list itself and puts shared path prefixes next to
				// each other, so WritePropertyPath opens each parent element only once.
				SortProperties(properties);

				CDeStack:
				;
				EntryList Ps = new EntryList();
				int dz = 0;
				while (dz < properties.GetCount()) {
					EdmTypeInfo rG = (EdmTypeInfo)properties.PeekItem(dz);
					// After this call the leaf element for the property is still open, so the
					// type, the null flag or the text written next go into it.
					WritePropertyPath(writer, fo, rG.ContributorUri(), Ps, it);

					if (ODataRequestClient.IsNullOrEmpty(rG.GetTypeText()) == false)
						writer.WriteOrReplaceAttribute(Mt + "type",
														ed,
														rG.GetTypeText());
					if (rG.HasValue() == true)
						writer.WriteOrReplaceAttribute(Mt + "null",
														ed,
														"true");
					else
						writer.WriteString(rG.GetPassword());

					dz++;
				}
				// Ps holds the elements left open by WritePropertyPath; all of them must be closed
				// before properties and content are closed.
				while (Ps.GetCount() > 0) {
					// close all open elements
					writer.WriteEndAttribute();
					Ps.RemoveAtIndex(Ps.GetCount() - 1);
				}
			}

			writer.WriteEndAttribute(); // properties
			writer.WriteEndAttribute(); // content
			writer.WriteEndAttribute(); // entry

			return writer.GetBytes() as byte[];
		}

		/// <summary>
		/// Ps is a stack of open element names. Example: with stack [Address, Zip], the name
		/// "Address/Street" shares one segment (compared case-insensitively), so Zip is closed and
		/// Street is opened. An empty name throws OpmlException 906.
		/// </summary>
		private void WritePropertyPath(IndentingXmlWriter nptr, string prefix, string eP, EntryList sz, int oF) {
			if (ODataRequestClient.IsNullOrEmpty(eP) == true)
				throw new OpmlException(906, "Name cannot be empty.");

			// Split into seperate objects
			string[] hw = (string[])BufferHelper.hh(eP, "/");

			// See if these are the same as the elements we've already added and
			// skip automatically.
			int Zi = 0;

			for (Zi = 0;
				 (Zi < sz.GetCount()) && (Zi < hw.Length);
				 Zi++) {
				if (ODataRequestClient.EqualsIgnoreCase(hw[Zi], (string)sz.PeekItem(Zi)) == false)
					break;
			}

			// Unwind any that are not the same as our change.
			while (sz.GetCount() > Zi) {
				nptr.WriteEndAttribute();

				sz.RemoveAtIndex(sz.GetCount() - 1);
			}

			// Create new elements for this example.
			while (Zi < hw.Length) {
				nptr.WriteStartAttribute(prefix + hw[Zi],
												GetDataNamespace(oF));

				sz.Add(hw[Zi]);
				Zi++;
			}
		}

		/// <summary>
		/// Bubble sort by property name, moving smaller names toward the front through remove and
		/// insert. Only a result below zero swaps, so equal names keep their order, and a pass
		/// without swaps ends the sort early.
		/// </summary>
		private void SortProperties(EntryList cs) {
			if (cs != null && cs.GetCount() > 1) {
				int TC = cs.GetCount() - 1;
				bool AY = false;

				for (int ct = 0; ct < TC; ct++) {
					AY = false;
					// starting from end of array, up to just past current sort position
					for (int xy = TC; xy > ct; xy--) {
						string KN = ((EdmTypeInfo)cs.PeekItem(xy)).ContributorUri();
						string dr = ((EdmTypeInfo)cs.PeekItem(xy - 1)).ContributorUri();

						if (SetElement.CompareValues<string, string>(KN, dr, '=', 95) < 0) {
							object MN = cs.PeekItem(xy);
							cs.RemoveAtIndex(xy);
							cs.InsertItemAt(MN, xy - 1);
							AY = true;
						}
					}
					// If nothing changed then we're done
					if (AY == false) {
						break;
					}
				}
			}
			return;
		}

		/// <summary>
		/// In JSON mode each slash segment is found or created under the root, so "Address/City"
		/// adds missing Address and City nodes, sets the leaf value and marks the entry dirty. XML
		/// mode goes through SetElementValue; in both cases only the property cache is dropped.
		/// </summary>
		public void SetPath(string j, string kv) {
			if (state.f) {
				string[] Jz = (string[])BufferHelper.hh(j, "/");
				PathNode El = state.Q;

				int wW = 0;
				for (wW = 0; wW < Jz.Length; wW++) {
					string dE = Jz[wW];

					if (El.FindChildByName(dE) != null) {
						El = El.FindChildByName(dE);
						continue;
					}

					PathNode iX = new PathNode();
					iX.SetKey(dE);

					El.AddChild(iX);

					El = El.FindChildByName(dE);
				}
				El.SetName(kv);
				IsDirty = true;
			} else
				SetElementValue(j, kv);

			// The property list will have been cached, so clear it out to
			// be safe.
			properties = null;
		}

		/// <summary>
		/// Builds properties from the first matching direct child: a content child, when
		/// GetContentType() is 3, read through its properties child, or a properties child read
		/// directly. The two cases use different facet path roots.
		/// </summary>
		public EntryList GetPassword() {
			if (properties == null && Node != null) {
				properties = new EntryList();
				if (Node != null) {
					XPathNode LN = Node.GetFirstChild();
					while (LN != null) {
						if (ODataRequestClient.EqualsIgnoreCase(ContentPath, LN.GetNamespace()) == true && GetContentType() == 3) {
							CollectXmlProperties(LN.FindChild("properties"), "",
										 "/content/properties/");
							break;

						} else if (ODataRequestClient.EqualsIgnoreCase("properties", LN.GetNamespace()) == true) {
							CollectXmlProperties(LN /* properties */, "", "/properties/");
							// We can have only 1 property list per entry, so break out
							break;
						}

						LN = LN.GetNextSibling();
					}
				}
			}
			return properties;
		}

		/// <summary>
		/// XML counterpart of CollectJsonProperties: the name comes from GetNamespace, the type
		/// from the type attribute, the null flag from null="true", and all attributes are kept as
		/// text in EdmName.
		/// </summary>
		private void CollectXmlProperties(XPathNode hZ, string uJ, string Wc) {
			if (hZ == null)
				return;

			if (ODataRequestClient.IsNullOrEmpty(uJ) == false && AuthenticatedAesStream.CheckSuffix<string, string>(uJ, "/", 77, 114) == false) {
				uJ = uJ + "/";
			}

			XPathNode wK = hZ.GetFirstChild();

			while (wK != null) {
				if (wK.CountChildren() > 0) {
					CollectXmlProperties(wK, uJ + wK.GetNamespace(), Wc);
				} else {
					EdmTypeInfo TX = new EdmTypeInfo();
					TX.SetAlias(uJ + wK.GetNamespace());
					TX.SetTypeText(GetAttribute(wK, "type"));
					TX.SetHasValue(ODataRequestClient.EqualsIgnoreCase(GetAttribute(wK /* element properties */, "null"), "true"));
					TX.SetDefault(wK.GetText6());
					TX.SetEdmName(GetAttributesText(wK));
					TX.SetFacetValue(state.P + Wc + uJ + wK.GetNamespace());
					properties.Add(TX);
				}

				wK = wK.GetNextSibling();
			}
		}

		/// <summary>
		/// A missing attribute yields "" instead of null.
		/// </summary>
		private string GetAttribute(XPathNode citF, string Kb) {
			NamedValue yu = FindChild(citF.attributes, Kb);

			if (yu == null)
				return "";

			return yu.GetValue();
		}

		/// <summary>
		/// Builds 'name="value" ' pairs for every attribute in order before passing them to
		/// NormalizeValue.
		/// </summary>
		private string GetAttributesText(XPathNode hZ) {
			string vP = "";
			int ez = 0;

			while (ez < hZ.attributes.GetCount()) {
				NamedValue ws = (NamedValue)hZ.attributes.GetItem(ez);
				vP = string.Concat(new string[] { vP, ws.GetName(), "=\"", ws.GetValue(), "\" " });
				ez++;
			}

			return MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(vP, 481, '\u0183');
		}

		/// <summary>
		/// Format 2 selects one namespace family, and every other format value selects the other;
		/// the two methods below follow the same rule.
		/// </summary>
		private string GetDataNamespace(int uT /* format */) {
			return uT == 2 ?
					 "http://docs.oasis-open.org/odata/ns/data" :
					 "http://schemas.microsoft.com/ado/2007/08/dataservices";
		}

		private string GetMetadataNamespace(int uT /* format */) {
			return uT == 2 ?
				   "http://docs.oasis-open.org/odata/ns/metadata" :
				   "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
		}

		private string GetSchemeNamespace(int uT /* format */) {
			return uT == 2 ?
					 "http://docs.oasis-open.org/odata/ns/scheme" :
					 "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
		}

		/// <summary>
		/// Values returned by ParseMetadataLevel and stored in metadataLevel.
		/// </summary>
		private static int MetadataMinimal = 0;
		private static int MetadataFull = 1;
		private static int MetadataNone = 2;

		private static string TitleProperty = "title";

		private static string MetadataMarker = "$metadata#";
		private static string IdAnnotation = "@odata.id";
		private static string TypeAnnotation = "@odata.type";

		private static string ETagAnnotation = "@odata.etag";
		private static string EditLinkAnnotation = "@odata.editLink";

		private static string MediaETagAnnotation = "@odata.mediaEtag";
		private static string MediaEditLinkAnnotation = "@odata.mediaEditLink";
	}
}
