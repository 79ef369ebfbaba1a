/*
 * Keeps RSS data as a tree of RssElement nodes. Each node is an ObjectVector of child elements and
 * also holds a name, a text and an attribute list, filled either from a parsed document through
 * Load or through path-based setters. A path is either "name" or "name@attribute": GetValue and
 * SetValue resolve the name part among direct children with FindChild, then read or write that
 * child's text or attribute. Output runs WriteTo → WriteStartTag, WriteContent, WriteEndTag,
 * recursing through children, and clears dirty. RssItem caches its markup in cachedXml and
 * rebuilds it in GetXml only while dirty is set.
 */
using System;
using System.Collections;

namespace kwo170n {
	internal class RssElement : ObjectVector {
		#region Constants and Types

		public const int NameIndex = 0;

		public const int AttributeIndex = 1;

		private string text = "";

		/// <summary>
		/// Set by SetValue and SetTail and cleared by WriteTo and Reset; RssItem.GetXml uses it to
		/// decide whether cachedXml must be rebuilt.
		/// </summary>
		internal bool dirty;

		internal ObjectVector attributes = new ObjectVector();

		internal ObjectVector extraNodes = new ObjectVector();

		/// <summary>
		/// Copied down to every child in WriteContent; 0 makes text go through Escape, any other
		/// value writes text unescaped.
		/// </summary>
		public int indent;

		private EdY.SharedText nameHolder = new EdY.SharedText();

		/// <summary>
		/// Only RssItem fills this; it holds either the raw item markup from loading or the last
		/// output of WriteTo.
		/// </summary>
		internal string cachedXml;

		#endregion

		#region Protected Internal Methods

		protected internal void Load(RYQ rssIn, RaF reader, bool loadChildren) {
			// When the parent's name passes the check against "image" or "textinput", the prefixes
			// below build names like "image/title" or "textInput/link", the same form as the
			// RssChannel path constants.
			nameHolder.F = reader.J() as string;
			RaF parent = (RaF)reader.Z();
			if(parent != null && StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(parent.J(), 503, 'ǐ'), "image", 603, 609)) {
				nameHolder.F = TwoPartConcatProxy.B<string, string>("image/", nameHolder.F, 'Ǹ', 488) as string;
			} else if(parent != null && StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(parent.J(), 503, 'ǐ'), "textinput", 282, 288)) {
				nameHolder.F = TwoPartConcatProxy.B<string, string>("textInput/", nameHolder.F, '͍', 861) as string;
			}
			attributes = reader.p;

			Riw builder = new Riw(loadChildren ? (reader.l - reader.elementStartOffset) : 16);

			builder.Fz(nXk.Y<object>(reader.j, 333, 'Ā'));
			// Nested children are not turned into child RssElements here; the slice rssIn.w gives
			// for each child's content offsets is appended to this element's text instead.
			if(loadChildren) {
				RdE child = reader.m();
				while(child as RaF != null) {
					builder.Fz(rssIn.w(((RaF)child).contentStartOffset, ((RaF)child).contentEndOffset));
					child = ((RaF)child).S();
				}
			}
			// The text becomes the reader.j value followed by the child content slices, in
			// document order.
			text = builder.B();
		}

		#endregion

		#region Public Methods

		public RssElement(string name, string value) {
			nameHolder.F = name;
			text = value;
		}

		/// <summary>
		/// Load replaces this empty name with the reader's name.
		/// </summary>
		public RssElement(RYQ rssIn, RaF reader, bool loadChildren) {
			nameHolder.F = "";
			Load(rssIn, reader, loadChildren);
		}

		/// <summary>
		/// Only direct children are counted, and the count is returned as a string rather than an
		/// int.
		/// </summary>
		public string CountOf(string path) {
			int count = 0;
			for(int n = 0; n < v(); n++) {
				RssElement child = GetChild(n);
				if(StringEqualsProxy.Q<string, string>(child.GetName(), path, 477, 487)) count++;
			}
			return (string)(object)ConcatProxy.K<object, object>("", count, 'h', '\u0017');
		}

		/// <summary>
		/// A missing child gives "", but an existing child without the named attribute gives null
		/// from GetAttribute, so callers may see either value.
		/// </summary>
		public string GetValue(string path) {
			string[] parts = TextByteUtil.Bv(path, "@") as string[];
			RssElement element = FindChild(parts[NameIndex]);
			if(element == null) {
				return "";
			}
			if(parts.Length > AttributeIndex) {
				return element.GetAttribute(parts[AttributeIndex]);
			}
			return element.GetText();
		}

		public void SetValue(string path, string value) {
			string[] parts = TextByteUtil.Bv(path, "@") as string[];

			RssElement element = FindChild(parts[NameIndex]);
			if(element == null) {
				// A child created only to carry an attribute gets empty text, so it is written
				// self-closed unless text is set later.
				element = new RssElement(parts[NameIndex], "");

				ListAddProxy.R<object, ArrayList>(this, element, 121, 26);
			}
			
			// add attribute
			if(parts.Length > AttributeIndex) element.SetAttribute(parts[AttributeIndex], value);
			else element.SetText(value);

			// Only this element is marked dirty; the child that was changed or created keeps its
			// own flag.
			dirty = true;
		}

		public string GetName() {
			return nameHolder.F;
		}

		public string GetText() {
			return text;
		}

		public void SetText(string value) {
			text = value;
		}

		/// <summary>
		/// Returns null rather than "" when no attribute passes the name check.
		/// </summary>
		public string GetAttribute(string name) {
			Rak attr = FindAttribute(name);
			return (attr == null) ? null : attr.A;
		}

		private Rak FindAttribute(string name) {
			for(int n = 0; n < attributes.v(); n++) {
				if(StringEqualsProxy.Q<string, string>(((Rak)attributes.i(n)).y(), name, 739, 729)) {
					return (Rak)attributes.i(n);
				}
			}
			return null;
		}

		public void SetAttribute(string name, string value) {
			Rak attr = FindAttribute(name);
			if(attr == null) {
				attr = new Rak();
				// The attribute is appended after the existing ones, so WriteAttributes writes it
				// last.
				ListAddProxy.R<object, ArrayList>(attributes, attr, 23, 116);
				
				attr.R = name;
			}
			
			attr.A = value;
		}

		public RssElement GetChild(int index) {
			return (RssElement)this.i(index);
		}

		/// <summary>
		/// An exact name match is returned first; otherwise a path ending in "]" that passes the
		/// Fwa.K test against a child's name selects the child at n plus a number taken from the
		/// text between "[" and the closing bracket.
		/// </summary>
		public RssElement FindChild(string path) {
			for(int n = 0; n < v(); n++) {
				RssElement child = GetChild(n);
				if(StringEqualsProxy.Q<string, string>(child.GetName(), path, 427, 401)) {
					return child;
				}
				if(Fwa.K<string, string>(path, child.GetName(), 'û', 184) && FRC.F<string, string>(path, "]", 845, 887)) {
					return GetChild(n + aR.h<string>(TextByteUtil.Sk(path, MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "[", 330, 256) + 1,
						aR.h<string>(path, '˳', 'ʖ') - 1), 'ʎ', '˨'));
				}
			}
			return null;
		}

		public void WriteStartTag(Riw builder) {
			// Elements whose names pass these "image/" and "textinput/" tests write no tags or
			// content; RssChannel builds those blocks from its values in WriteImage and
			// WriteTextInput.
			if(Fwa.K<string, string>(nameHolder.F, "image/", 'Ɠ', 464) || Fwa.K<string, string>(Http2ConnectionState.T<string>(nameHolder.F, 495, 'ǈ'), "textinput/", '˞', 669)) {
				return;
			}

			builder.Fz(TwoPartConcatProxy.B<string, string>("<", nameHolder.F, '\u038D', 925));
			WriteAttributes(builder);
			if(HasContent()) {
				// When the test on text fails, HasContent held through children alone, so the tag
				// ends with a line break before the first child.
				builder.Fz((aR.h<string>(text, 'ι', 'Ϝ') > 0) ? (">") : (">\r\n"));
			} else {
				// An element with neither text nor children is self-closed, and WriteEndTag then
				// writes nothing, so the two methods must agree on HasContent.
				builder.Fz("/>\r\n");
			}
		}

		public bool HasContent() {
			return (aR.h<string>(text, 'ϼ', 'Ι') > 0 || v() > 0);
		}

		/// <summary>
		/// Each attribute becomes a space, the optional prefix and ":", then name="value", with the
		/// value escaped in quote mode.
		/// </summary>
		public void WriteAttributes(Riw builder) {
			for(int n = 0; n < attributes.v(); n++) {
				Rak attr = (Rak)attributes.i(n);
				builder.Fz(" ");
				if(aR.h<string>(attr.attributePrefix, '\u00A0', 'Å') > 0) {
					builder.Fz(TwoPartConcatProxy.B<string, string>(attr.attributePrefix, ":", 'ȸ', 552));
				}
				builder.Fz(FL.t<string, string, string, string>(attr.R, "=\"", Escape(attr.A, true), "\"", 319, 'ū'));
			}
		}

		public void WriteEndTag(Riw builder) {
			if(Fwa.K<string, string>(nameHolder.F, "image/", '\u0001', 66) || Fwa.K<string, string>(Http2ConnectionState.T<string>(nameHolder.F, 834, 'ͥ'), "textinput/", 'Ϋ', 1000)) {
				return;
			}
			if(HasContent()) builder.Fz("</" + nameHolder.F + ">\r\n");
		}

		/// <summary>
		/// Only the content is returned, without this element's own tags; EscapeValue in RssChannel
		/// relies on this.
		/// </summary>
		public string GetInnerXml() {
			Riw builder = new Riw();
			WriteContent(builder);
			return builder.B();
		}

		public virtual void WriteContent(Riw builder) {
			if(Fwa.K<string, string>(nameHolder.F, "image/", '\u0383', 960) || Fwa.K<string, string>(Http2ConnectionState.T<string>(nameHolder.F, 1018, 'ϝ'), "textinput/", '?', 124)) {
				return;
			}
			if(HasContent()) {
				// Text is written before all children, so text and child elements cannot
				// interleave on output.
				builder.Fz((indent == 0) ? (Escape(text, false)) : (text));
				for(int n = 0; n < v(); n++) {
					// Every child takes the parent's indent before writing, so one escaping mode
					// holds for the whole subtree.
					GetChild(n).SetIndent(indent);
					GetChild(n).WriteTo(builder);
				}
			}
		}

		public int GetIndent() {
			return indent;
		}

		public void SetIndent(int value) {
			indent = value;
		}

		/// <summary>
		/// Tab, line feed, carriage return, space and all other characters pass through unchanged;
		/// '&lt;', '&gt;' and '&amp;' become entities, and a double quote becomes "&amp;quot;" only
		/// when useQuotes is set, as it is for attribute values.
		/// </summary>
		private static string Escape(string str, bool useQuotes) {
			Riw builder = new Riw();
			for(int n = 0; n < aR.h<string>(str, 'Ϝ', 'ι'); n++) {
				char c = RBg.m<string>(str, n, '\u0002', '\u000E');
				
				switch(c) {
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					builder.Fz(c);
					break;
				case '"':
					if(useQuotes) builder.Fz("&quot;");
					else builder.Fz(c);
					break;
				
				case '<':
					builder.Fz("&lt;");
					break;
					
				case '>':
					builder.Fz("&gt;");
					break;
					
				case '&':
					builder.Fz("&amp;");
					break;
				
				default:
					builder.Fz(c);
					break;
				}
			}
			return builder.B();
		}

		public void WriteTo(Riw builder) {
			WriteStartTag(builder);
			WriteContent(builder);
			WriteEndTag(builder);
			// Clearing dirty after the three write steps lets RssItem.GetXml keep the output it
			// just built.
			dirty = false;
		}

		public virtual void Reset() {
			RXH.a<ArrayList>(this, 650, 758);
			RXH.a<ArrayList>(attributes, 725, 681);
			RXH.a<ArrayList>(extraNodes, 707, 703);
			// Only a name that passes the check against "item" is blanked, so other elements keep
			// their names across a Reset.
			if(StringEqualsProxy.Q<string, string>(nameHolder.F, "item", 434, 392)) {
				nameHolder.F = "";
			}
			text = "";
			dirty = false;
		}

		public override object Clone() {
			return base.Clone();
		}
		#endregion
	}
	internal sealed class RssChannel : RssElement {
		#region Constants and Types

		/// <summary>
		/// Names before "@" select a child and the part after it selects an attribute of that
		/// child; the "image/" and "textInput/" names match the form Load builds for nested
		/// elements.
		/// </summary>
		private const string
			Category = "category",
			CategoryDomain = "category@domain",
			Copyright = "copyright",
			Description = "description",
			Docs = "docs",
			Generator = "generator",
			ImageDescription = "image/description", 
			ImageHeight = "image/height",
			ImageLink = "image/link",
			ImageTitle = "image/title",
			ImageUrl = "image/url",
			ImageWidth = "image/width",
			Language = "language",
			LastBuildDate = "lastBuildDate",
			Link = "link",
			ManagingEditor = "managingEditor",
			PubDate = "pubDate",
			SkipDays = "skipDays",
			SkipHours = "skipHours", 
			TextInputDescription = "textInput/description", 
			TextInputLink = "textInput/link", 
			TextInputName = "textInput/name", 
			TextInputTitle = "textInput/title", 
			Title = "title", 
			Ttl = "ttl",
			WebMaster = "webMaster"
		;
		#endregion

		#region Public Methods

		public RssChannel() : this("", "") {}

		/// <summary>
		/// The overridden Reset runs first and seeds generator and docs, and title and description
		/// are added after them through SetValue.
		/// </summary>
		public RssChannel(string title, string description)
		  : base("channel", "") {

			Reset();
			dirty = true;
			SetTitle(title);
			SetDescription(description);
		}

		public override void Reset() {
			base.Reset();
			// After the base clear, the generator and docs values are set again, so a reset
			// channel still has these two children.
			SetGenerator("IP*Works! Version 8.0 RSS Component");
			SetDocs("http://backend.userland.com/rss2");
		}

		/// <summary>
		/// Each getter passes its constant to GetValue: text paths return "" for a missing child,
		/// while "@" paths such as CategoryDomain can return null.
		/// </summary>
		public string GetCategory() {
			return GetValue(Category);
		}

		public string GetCategoryDomain() {
			return GetValue(CategoryDomain);
		}

		public string GetCopyright() {
			return GetValue(Copyright);
		}

		public string GetDescription() {
			return GetValue(Description);
		}

		public string GetDocs() {
			return GetValue(Docs);
		}

		public string GetGenerator() {
			return GetValue(Generator);
		}

		public string GetImageDescription() {
			return GetValue(ImageDescription);
		}

		public string GetImageHeight() {
			return GetValue(ImageHeight);
		}

		public string GetImageLink() {
			return GetValue(ImageLink);
		}

		public string GetImageTitle() {
			return GetValue(ImageTitle);
		}

		public string GetImageUrl() {
			return GetValue(ImageUrl);
		}

		public string GetImageWidth() {
			return GetValue(ImageWidth);
		}

		public string GetLanguage() {
			return GetValue(Language);
		}

		public string GetLastBuildDate() {
			return GetValue(LastBuildDate);
		}

		public string GetLink() {
			return GetValue(Link);
		}

		public string GetManagingEditor() {
			return GetValue(ManagingEditor);
		}

		public string GetPubDate() {
			return GetValue(PubDate);
		}

		public string GetSkipDays() {
			return GetValue(SkipDays);
		}

		public string GetSkipHours() {
			return GetValue(SkipHours);
		}

		public string GetTextInputDescription() {
			return GetValue(TextInputDescription);
		}

		public string GetTextInputLink() {
			return GetValue(TextInputLink);
		}

		public string GetTextInputName() {
			return GetValue(TextInputName);
		}

		public string GetTextInputTitle() {
			return GetValue(TextInputTitle);
		}

		public string GetTitle() {
			return GetValue(Title);
		}

		public string GetTtl() {
			return GetValue(Ttl);
		}

		public string GetWebMaster() {
			return GetValue(WebMaster);
		}

		/// <summary>
		/// Each setter creates the child on first use; setting CategoryDomain before Category
		/// yields an empty category element carrying only the domain attribute.
		/// </summary>
		public void SetCategory(string value) {
			SetValue(Category, value);
		}

		public void SetCategoryDomain(string value) {
			SetValue(CategoryDomain, value);
		}

		public void SetCopyright(string value) {
			SetValue(Copyright, value);
		}

		public void SetDescription(string value) {
			SetValue(Description, value);
		}

		public void SetDocs(string value) {
			SetValue(Docs, value);
		}

		public void SetGenerator(string value) {
			SetValue(Generator, value);
		}

		public void SetImageDescription(string value) {
			SetValue(ImageDescription, value);
		}

		public void SetImageHeight(string value) {
			SetValue(ImageHeight, value);
		}

		public void SetImageLink(string value) {
			SetValue(ImageLink, value);
		}

		public void SetImageTitle(string value) {
			SetValue(ImageTitle, value);
		}

		public void SetImageUrl(string value) {
			SetValue(ImageUrl, value);
		}

		public void SetImageWidth(string value) {
			SetValue(ImageWidth, value);
		}

		public void SetLanguage(string value) {
			SetValue(Language, value);
		}

		public void SetLastBuildDate(string value) {
			SetValue(LastBuildDate, value);
		}

		public void SetLink(string value) {
			SetValue(Link, value);
		}

		public void SetManagingEditor(string value) {
			SetValue(ManagingEditor, value);
		}

		public void SetPubDate(string value) {
			SetValue(PubDate, value);
		}

		public void SetSkipDays(string value) {
			SetValue(SkipDays, value);
		}

		public void SetSkipHours(string value) {
			SetValue(SkipHours, value);
		}

		public void SetTextInputDescription(string value) {
			SetValue(TextInputDescription, value);
		}

		public void SetTextInputLink(string value) {
			SetValue(TextInputLink, value);
		}

		public void SetTextInputName(string value) {
			SetValue(TextInputName, value);
		}

		public void SetTextInputTitle(string value) {
			SetValue(TextInputTitle, value);
		}

		public void SetTitle(string value) {
			SetValue(Title, value);
		}

		public void SetTtl(string value) {
			SetValue(Ttl, value);
		}

		public void SetWebMaster(string value) {
			SetValue(WebMaster, value);
		}

		public void WriteImage(Riw builder) {
			// The image block is written only when title, url and link are all non-empty. The
			// optional fields are written only when present. Height and width are not escaped.
			if(aR.h<string>(GetImageTitle(), 'ŷ', 'Ē') != 0 &&
				aR.h<string>(GetImageUrl(), 'È', '\u00AD') != 0 &&
				aR.h<string>(GetImageLink(), 'Ƅ', 'ǡ') != 0) {
				// Title, url, link and description go through EscapeValue, so an "&" in the title
				// is written as "&amp;".
				builder.Fz(RvB.J<string, string, string>("<image>\r\n<title>", EscapeValue(GetImageTitle()), "</title>\r\n", 'Ə', 441));
				builder.Fz(RvB.J<string, string, string>("<url>", EscapeValue(GetImageUrl()), "</url>\r\n", 'γ', 901));
				builder.Fz(RvB.J<string, string, string>("<link>", EscapeValue(GetImageLink()), "</link>\r\n", 'Ȧ', 528));
				if(aR.h<string>(GetImageDescription(), 'Ƃ', 'ǧ') > 0) { 
					builder.Fz(RvB.J<string, string, string>("<description>", EscapeValue(GetImageDescription()), "</description>\r\n", 'Ɔ', 432));
				}
				if(aR.h<string>(GetImageHeight(), 'æ', '\u0083') > 0) { 
					builder.Fz("<height>" + GetImageHeight() + "</height>\r\n");
				}
				if(GetImageWidth().Length > 0) { 
					builder.Fz("<width>" + GetImageWidth() + "</width>\r\n");
				} 
				builder.Fz("</image>\r\n");
			}
		}

		/// <summary>
		/// All four text-input values must pass the test or nothing is written; the element is
		/// written as "textinput" while its paths use "textInput/".
		/// </summary>
		public void WriteTextInput(Riw builder) {
			if(aR.h<string>(GetTextInputDescription(), '\u009B', 'þ') != 0 &&
				aR.h<string>(GetTextInputLink(), 'å', '\u0080') != 0 &&
				aR.h<string>(GetTextInputName(), '¼', 'Ù') != 0 &&
				aR.h<string>(GetTextInputTitle(), 'Ǧ', 'ƃ') != 0) { 
				builder.Fz(RvB.J<string, string, string>("<textinput>\r\n<description>", EscapeValue(GetTextInputDescription()), "</description>\r\n", 'ʖ', 672));
				builder.Fz(RvB.J<string, string, string>("<link>", EscapeValue(GetTextInputLink()), "</link>\r\n", 'ǣ', 469));
				builder.Fz("<name>" + EscapeValue(GetTextInputName()) + "</name>\r\n");
				builder.Fz("<title>" + EscapeValue(GetTextInputTitle()) + "</title>\r\n</textinput>\r\n");
			}
		}

		/// <summary>
		/// A nameless element with no children and indent 0 makes GetInnerXml run the value through
		/// Escape in non-quote mode.
		/// </summary>
		private static string EscapeValue(string value) {
			return new RssElement("", value).GetInnerXml();
		}

		public override object Clone() {
			// The constructor defaults of the copy are cleared, and the cloned children are
			// appended to it. Attributes and text are not copied.
			RssElement copy = new RssChannel();
			RXH.a<ArrayList>(copy, 650, 758);
			for(int n = 0; n < v(); n++) {
				// Cloneable children are copied through gM.u; any other child is added as the same
				// object, so it is shared by both channels.
				if(this.i(n) is ICloneable) {
					ListAddProxy.R<object, ArrayList>((RssChannel)copy, gM.u<ArrayList>((RssElement)this.i(n), 227, 208), 806, 837);
				} else {
					ListAddProxy.R<object, ArrayList>((RssChannel)copy, this.i(n), 369, 274);
				}
			}
			return copy;
		}
		#endregion
	}
}

namespace kwo170n {
	internal sealed class RssItem : RssElement {
		#region Constants and Types

		public const string 
			Title = "title",
			Description = "description", 
			Link = "link", 
			Author = "author",
			Comments = "comments",
			PubDate = "pubDate",
			Source = "source",
			SourceUrl = "source@url",
			Category = "category",
			CategoryDomain = "category@domain", 
			Guid = "guid", 
			GuidIsPermaLink = "guid@isPermaLink", 
			EnclosureLength = "enclosure@length",
			EnclosureType = "enclosure@type",
			EnclosureUrl = "enclosure@url";

		/// <summary>
		/// Raw text that WriteContent writes after the children, unescaped and followed by a line
		/// break.
		/// </summary>
		private string tail;
		
		#endregion

		// used to set/read whether the guid is a permalink
		private CH.w permaLinkFlag;

		#region Public Methods

		public RssItem() : this("", "", "") {}

		public RssItem(string title, string description)
		  : this(title, description, "") {}

		public RssItem(string title, string description, string link)
		  : base("item", "") {

			permaLinkFlag = new CH.w();
			cachedXml = "";
			tail = "";
			
			// The flag starts true, so a later SetGuid writes "true" unless SetGuidIsPermaLink
			// changed it first.
			permaLinkFlag.o = true;
			dirty = true;
			SetTitle(title);
			SetDescription(description);
			SetLink(link);
		}

		/// <summary>
		/// The base constructor loads the name and text, and the cache is then built from the
		/// source markup; dirty stays unset, so GetXml returns this markup until an edit marks the
		/// item dirty.
		/// </summary>
		internal RssItem(RYQ rssIn, RaF reader, bool loadChildren)
			: base(rssIn, reader, loadChildren) {
					
			permaLinkFlag = new CH.w();
			cachedXml = "";
			tail = "";
			
			permaLinkFlag.o = true;

			Riw inner = new Riw("<item");
			ObjectVector itemAttributes = reader.i as ObjectVector;
			for(int n = 0; n < itemAttributes.v(); n++) {
				Rag att = (Rag)itemAttributes.i(n);
				// An attribute whose K() passes the test is written as a prefixed xmlns
				// declaration; any other is written as the default xmlns.
				if(aR.h<string>(att.K(), 'Ǎ', 'ƨ') > 0) {
					inner.Fz(EkR.f(new string[] { " xmlns:", att.K(), "=\"", att.f(), "\"" }, '&', 0));
				} else {
					inner.Fz(RvB.J<string, string, string>(" xmlns=\"", att.f(), "\"", 'm', 91));
				}
			}

			// The item's raw inner content is copied between the content offsets, so the cache
			// reproduces the source rather than the parsed values.
			inner.Fz(">" + rssIn.w(reader.contentStartOffset, reader.contentEndOffset) + "</item>");

			cachedXml = inner.B();
		}
		
		public string GetXml() {
			// Only SetValue and SetTail on this item set dirty; SetText or SetAttribute called on
			// a child through GetChild leaves the cached markup unchanged.
			if(dirty) {
				Riw builder = new Riw();
				WriteTo(builder);
				cachedXml = builder.B();
			}
			return cachedXml;
		}

		/// <summary>
		/// Reset runs first and blanks the "item" name; Load then takes the root's name and text
		/// without its children. Each child node becomes an RssElement with its own nested content
		/// folded into its text. Keeping the input as cachedXml with dirty false makes GetXml
		/// return the given string as it was.
		/// </summary>
		public void LoadXml(string xml) {
			Reset();
			RYQ rssIn = new RYQ(this, new object());
			rssIn.J(xml, true);
			object root = rssIn.currentDomNode;
			Load(rssIn, (RaF)root, false);
			RdE reader = ((RaF)root).m();
			while(reader as RaF != null) {
				RssElement newEl = new RssElement(rssIn, (RaF)reader, true);
				ListAddProxy.R<object, ArrayList>(this, newEl, 795, 888);
				reader = ((RaF)reader).S();
			}
			cachedXml = xml;
			dirty = false;
		}

		public string GetAuthor() {
			return GetValue(Author);
		}

		public string GetCategory() {
			return GetValue(Category);
		}

		public string GetCategoryDomain() {
			return GetValue(CategoryDomain);
		}

		public string GetComments() {
			return GetValue(Comments);
		}

		public string GetDescription() {
			return GetValue(Description);
		}

		public string GetEnclosureLength() {
			return GetValue(EnclosureLength);
		}

		public string GetEnclosureType() {
			return GetValue(EnclosureType);
		}

		public string GetEnclosureUrl() {
			return GetValue(EnclosureUrl);
		}

		public string GetGuid() {
			return GetValue(Guid);
		}

		public bool GetGuidIsPermaLink() {
			// When the attribute is present, any value other than "true" (as compared by StringEqualsProxy.Q)
			// reads as false. When it is absent or empty, the last flag value is returned.
			if(GetValue(GuidIsPermaLink) != null && aR.h<string>(GetValue(GuidIsPermaLink), 'ȅ', 'ɠ') > 0) {
				permaLinkFlag.o = StringEqualsProxy.Q<string, string>(GetValue(GuidIsPermaLink), "true", 940, 918);
			}

			return permaLinkFlag.o;
		}

		public string GetLink() {
			return GetValue(Link);
		}

		public string GetPubDate() {
			return GetValue(PubDate);
		}

		public string GetSource() {
			return GetValue(Source);
		}

		public string GetSourceUrl() {
			return GetValue(SourceUrl);
		}

		public string GetTitle() {
			return GetValue(Title);
		}

		public void SetAuthor(string value) {
			SetValue(Author, value);
		}
		
		public void SetCategory(string value) {
			SetValue(Category, value);
		}

		public void SetCategoryDomain(string value) {
			SetValue(CategoryDomain, value);
		}

		public void SetComments(string value) {
			SetValue(Comments, value);
		}

		public void SetDescription(string value) {
			SetValue(Description, value);
		}

		public void SetEnclosureLength(string value) {
			SetValue(EnclosureLength, value);
		}

		public void SetEnclosureType(string value) {
			SetValue(EnclosureType, value);
		}

		public void SetEnclosureUrl(string value) {
			SetValue(EnclosureUrl, value);
		}

		/// <summary>
		/// The guid child is created or updated first, then the permalink attribute follows it: ""
		/// when the value fails the test, otherwise the stored flag, so SetGuidIsPermaLink(false)
		/// then SetGuid("x") writes "false".
		/// </summary>
		public void SetGuid(string value) {
			SetValue(Guid, value);
			if(aR.h<string>(value, '\u0091', 'ô') == 0) {
				SetValue(GuidIsPermaLink, "");
			} else {
				SetValue(GuidIsPermaLink, (permaLinkFlag.o) ? ("true") : ("false"));
			}
		}

		/// <summary>
		/// Without a guid only the flag is stored; a later SetGuid writes it out as the attribute.
		/// </summary>
		public void SetGuidIsPermaLink(bool value) {
			permaLinkFlag.o = value;
			if(aR.h<string>(GetGuid(), 'ɇ', 'Ȣ') > 0) SetValue(GuidIsPermaLink, (value) ? ("true") : ("false"));
		}

		public void SetLink(string value) {
			SetValue(Link, value);
		}

		public void SetPubDate(string value) {
			SetValue(PubDate, value);
		}

		public void SetSource(string value) {
			SetValue(Source, value);
		}
		
		public void SetSourceUrl(string value) {
			SetValue(SourceUrl, value);
		}
		
		public void SetTitle(string value) {
			SetValue(Title, value);
		}

		/// <summary>
		/// Sets dirty so the next GetXml rebuilds the markup with the new tail included.
		/// </summary>
		public void SetTail(string value) {
			tail = value;
			dirty = true;
		}
		
		public override object Clone() {
			RssItem copy = new RssItem();
			RXH.a<ArrayList>(copy, 650, 758);
			for(int n = 0; n < v(); n++) {
				if(this.i(n) is ICloneable) {
					ListAddProxy.R<object, ArrayList>(copy, gM.u<ArrayList>((RssElement)this.i(n), 933, 918), 452, 423);
				} else {
					ListAddProxy.R<object, ArrayList>(copy, this.i(n), 769, 866);
				}
			}
			// SetTail leaves the copy marked dirty, so its XML is rebuilt and does not reuse this
			// item's cache. As with the channel, only the children are copied, and the title,
			// description and link elements that the constructor creates are cleared first.
			copy.SetTail(tail);
			return copy;
		}

		public override void WriteContent(Riw builder) {
			base.WriteContent(builder);
			// The tail is appended even when base.WriteContent returned early, and it is not
			// escaped.
			if(aR.h<string>(tail, 'į', 'Ŋ') > 0) {
				builder.Fz(TwoPartConcatProxy.B<string, string>(tail, "\r\n", '\u0013', 3));
			}
		}

		#endregion
	}
}
