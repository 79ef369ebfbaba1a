/*
 * Renders a feed as one jQuery Mobile HTML document and streams it to the response in pieces.
 * SetResponseHeaders opens the document and a list page titled from the chosen operation.
 * WriteEntry adds one list row per item and builds a matching detail page. CompleteWriting closes
 * the list, adds any collected errors, and appends every detail page and the footer. The list
 * markup in page is flushed after the header and after each row, while detail pages and errors
 * stay in memory until CompleteWriting, so the calls must come in that order.
 */
using EvdeFen.Sql;
using MelmeTro;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Asn1Codec {
	internal sealed class MobileHtmlFormatter: FeedStage, 
		DateBound {
		private const string JQueryScriptUrl = "http://code.jquery.com/jquery-1.4.4.min.js";
		private const string JQueryMobileScriptUrl = "http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js";
		private const string JQueryMobileStyleUrl = "http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css";
		/// <summary>
		/// Markup not yet written to the response; Flush encodes it and then starts a fresh
		/// builder.
		/// </summary>
		private TextBuilder page;
		/// <summary>
		/// Error blocks from WriteError, held until CompleteWriting places them inside the list
		/// page.
		/// </summary>
		private TextBuilder errors;
		private OperationInfo operation;
		/// <summary>
		/// Numbers the detail page ids; the constructor starts it at 1, so the first entry gets the
		/// id item1.
		/// </summary>
		private int itemIndex;
		/// <summary>
		/// Set when the output holds an ex_non_rss line; WriteEntry then leaves fields whose target
		/// is rss off the detail pages.
		/// </summary>
		private bool nonRss;
		private SqlExpressionList.J details;

		public void SetResponseHeaders(RequestContext c) {
			if (Utilities2.ContainsLine("ex_non_rss", c.output)) {
				this.nonRss = true;
			}

			// Only the first call fills the item, because the constructor leaves it null.
			if (this.details.I == null) {
				this.details.I = c.GetCurrentItem();
			}

			// d starts empty, so when the first branch runs and the operation has no title, the
			// page title stays empty.
			IEnumerable<char> d = "";
			// A positive E() on c.output.V takes the operation from the KeywordBase it yields;
			// otherwise the item's _opname text is looked up in c.output.Operations.
			if (c.output.V.E() > 0) {
				KeywordBase e = (KeywordBase) c.output.V.o();
				if (e != null) {
					this.operation = e.x();
				}
			} else {
				d = this.details.I.GetChildText("_opname", false);
				if (d != null) {
					this.operation = (OperationInfo) c.output.Operations.Get((string) d);
				}
			}

			// A non-empty operation title replaces the _opname text as the page title.
			if (this.operation != null && !Utilities2.IsEmpty(this.operation.title)) {
				d = this.operation.title;
			}

			this.page.Append(RenderPageHeader((string) d));

			this.page.Append(
				"<div data-role=\"page\" id=\"items\">\n" +
				"  <div data-role=\"header\">\n");

			this.page.Append("    <h1>")
				.Append(Utilities2.XmlEscape(d as string)).Append("</h1>\n");

			this.page.Append(
				"  </div>\n"
				+ "  <div data-role=\"content\">\n"
				+ "    <ul data-role=\"listview\" data-filter=\"true\">\n");

			// Sends the document head and the opening of the list before any entry arrives.
			Flush(c);
		}

		public void WriteEntry(RequestContext ot, FeedElement @in) {
			string s = "item";
			// Post-increment: with itemIndex 1 this gives i = item1 and leaves 2 for the next
			// entry, and i serves both as the detail page id and in the fallback title Untitled
			// item1.
			IComparable i = s + this.itemIndex++;
			IEnumerable<char> t = JoinValues(@in.SelectNodes("rss:title", true),
				"Untitled " + (string) i, true);

			this.page.Append("      <li>\n");

			// An info URL makes the row an external link, which rel=external keeps jQuery Mobile
			// from loading through Ajax; without one, the row links to #itemN, the detail page
			// built below.
			IEnumerable<char> u = (IEnumerable<char>) EscapedText(@in.SelectNodes("mirorel:infourl", true));

			if (!Utilities2.IsEmpty((string) u)) {
				this.page.Append(
					"        <h3 class=\"ui-li-heading\"><a href=\"").Append(
					(string) u).Append("\" rel=\"external\">").Append(t as string).Append("");
			} else {
				this.page.Append("        <h3 class=\"ui-li-heading\"><a href=\"#").Append(
					(string) i).Append("\">").Append((string) t).Append("");
			}

			IConvertible j = (IConvertible) EscapedText(@in.SelectNodes("phone:shortdesc", true));

			if (!Utilities2.IsEmpty((string) j)) {
				this.page.Append("        <p class=\"ui-li-desc\">").Append(
					(j as string)).Append("</p>\n");
			}

			this.page.Append("      </li>\n");

			// Writes the finished row right away, while the detail page goes to details.R and
			// waits for CompleteWriting.
			this.Flush(ot);

			this.details.R.Append("<div data-role=\"page\" id=\"")
				.Append((string) i).Append("\">\n");

			this.details.R.Append("  <div data-role=\"header\">\n");

			this.details.R.Append("    <h1>").Append((t as string)).Append(
				"</h1>\n");

			this.details.R.Append("  </div>\n  <div data-role=\"content\">\n");

			ArrayList o = @in.SelectNodeList(null, false);
			if (((ObjectStack2) o).GetCount() > 0) {
				MelmeTro.Formatters.sysdatetime.M<ArrayList>((ObjectStack2) o, 'Ή', 908);
			}

			TextBuilder cs = new TextBuilder();
			for (int p = 0; p < (((ObjectStack2) o).GetCount()); p++) {
				IConvertible q = (IConvertible) ((ObjectStack2) o).GetAt(p);
				object v = Utilities2.ParseEndpoint((string)q);
				// Skips values that ParseEndpoint returns null for and, when nonRss is set, those
				// whose target is rss; the nested negations reduce to target equals rss and
				// nonRss.
				if ((v) == null || (v != null && !((((ParseState) v).Target == null || !((ParseState) v).Target.Equals("rss")) || !nonRss))) {
					continue;
				}

				// Title and description go straight into the detail page, and other fields go into
				// cs, which is appended after the loop, so title and description come first
				// whatever their order in the list.
				object g = cs;

				if (((ParseState) v).Label.Equals("rss:title") || ((ParseState) v).Label.Equals(
					"rss:description")) {
					g = this.details.R;
				}

				((TextBuilder) g).Append("<h4>").Append(((ParseState) v).Label).Append("</h4>\n");

				IEnumerable<char> m;

				m = ValuesText(@in.SelectNodes((string) q, true), true);

				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(
					MelmeTro.includes.infoModal_rst.GetPathPart<string>((string) (m), 541, 554), "http://", 506, 466) ||
					MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(
					MelmeTro.includes.infoModal_rst.GetPathPart<string>((m as string), 863, 872), "https://", 609, 585)) {
					(g as TextBuilder).Append("<a href=\"").Append((m as string)).Append(
						"\" rel=\"external\">").Append((m as string)).Append(
						"</a>");
				} else {
					(g as TextBuilder).Append((string) m).Append("\n");
				}
			}

			this.details.R.Append(cs);

			this.details.R.Append("  </div>\n</div>\n");
		}

		public void CompleteWriting(RequestContext c) {
			this.page.Append("    </ul>\n  </div>\n");

			// Errors sit after the list but before the list page's closing div, so they show on
			// the list page.
			if (this.errors.Length > 0) {
				this.page.Append(errors);
			}

			this.page.Append("</div>\n");
			// Detail pages follow the list page as sibling page divs, which jQuery Mobile shows
			// when a #itemN link is followed.
			this.page.Append(this.details.R);
			this.page.Append(RenderPageFooter());

			this.Flush(c);
		}

		/// <summary>
		/// Builds one themed block with the error code and message; nothing is written until
		/// CompleteWriting, so errors raised after the last entry still appear.
		/// </summary>
		public void WriteError(RequestContext ot, MIRORELException s) {
			this.errors.Append(
				"<div data-role=\"content\" data-theme=\"e\">\n");

			this.errors.Append(
				"<h3>Error Code</h3>\n");

			this.errors.Append("<p>").Append(Utilities2.XmlEscape(QuotedPrintableDecoder.e<MIRORELException>(s, 'ʧ', 752))).Append(
				"</p>\n");

			this.errors.Append(
				"<h3>Error Description</h3>\n");

			object i = IdentifierFormatter.GetExceptionMessage<MIRORELException>(s, 'ω', 975);
			// A missing message becomes an empty paragraph instead of reaching XmlEscape as null.
			if (i == null) {
				i = "";
			}

			this.errors.Append("<p>").Append(Utilities2.XmlEscape((string) i)).Append(
				"</p>\n");

			this.errors.Append(
				"</div>\n");
		}

		/// <summary>
		/// Builds the document head with the escaped title, the jQuery Mobile stylesheet and the
		/// scripts. The mobileinit handler, which sets ajaxFormsEnabled to false, sits between the
		/// jQuery and jQuery Mobile scripts because jQuery Mobile raises that event while it loads.
		/// </summary>
		public static string RenderPageHeader(string c) {
			object s = new TextBuilder();
			
			(s as TextBuilder).Append(
				"<!DOCTYPE html>\n" +
				"<html>\n" +
				"  <head>\n");

			(s as TextBuilder).Append("    <title>").Append(Utilities2.XmlEscape(c)).Append("</title>\n");
			
			((TextBuilder) s).Append("    <meta http-equiv=\"Content-Type\" content=\"text" +
				"/html; charset=utf8\" />\n" +
				"    <link rel=\"stylesheet\" href=\"" +
				"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min" +
				".css\" />\n" +
				"    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
			
			((TextBuilder) s).Append(
				"    <script language=javascript>\n" +
				"      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n" +
				"    </script>\n");
			
			((TextBuilder) s).Append("    <script src=\"http://code.jquery.com/mobile/1.0a2/" +
				"jquery.mobile-1.0a2.min.js\"></script>\n" +
				"  </head>\n" +
				"<body>\n");
			
			return (((TextBuilder) s).ToString());
		}

		public static string RenderPageFooter() {
			// Closes the body and html elements opened by RenderPageHeader.
			return ("</body>\n</html>");
		}

		/// <summary>
		/// Builds one fieldcontain block: a label, then a select when opts has entries and
		/// otherwise a textarea or input, and finally bd as a paragraph below.
		/// </summary>
		public static string RenderFormField(string label, string id, string type, string
			v, string bd, ObjectStack2 opts) {
			// Null type, value and bd become empty strings, so every branch below can escape and
			// compare them.
			if (type == null) {
				type = "";
			}

			if (v == null) {
				v = "";
			}

			if (bd == null) {
				bd = "";
			}

			object s = new TextBuilder();
			((TextBuilder) s).Append("    <div data-role=\"fieldcontain\">\n");
			(s as TextBuilder).Append("      <label for=\"").Append(
				Utilities2.XmlEscape(id)).Append("\">").Append(Utilities2.XmlEscape(label)).Append(":</label>\n");

			if (opts != null && opts.GetCount() > 0) {
				(s as TextBuilder).Append(
					"    <select name=\"").Append(Utilities2.XmlEscape(label)).Append("\" id=\"").Append(Utilities2.XmlEscape(id)).Append(
					"\">\n");

				for (int i = 0; i < opts.GetCount(); i++) {
					((TextBuilder) s).Append("      <option value=\"").Append(Utilities2.XmlEscape((string)opts.ReadAt(i)))
						.Append("\"");

					// Marks the option selected when ValuesEqual matches it with v.
					if (MIRORELDataCollection.ValuesEqual<object, object>(v, opts.ReadAt(i), 275, 364)) {
						(s as TextBuilder).Append(" selected=\"true\"");
					}

					(s as TextBuilder).Append(">").Append(Utilities2.XmlEscape((string)opts.ReadAt(i)))
						.Append("</option>\n");
				}

				((TextBuilder) s).Append("    </select>\n");
			} else {
				// A label that gives a non-negative result against password forces a password
				// input, replacing the given type, so a multiline type is lost in that case.
				if (StringIndexer.N<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(label, 54, 1),
					"password", 291, 339) >= 0) {
					type = "password";
				}

				// multiline and multi-line both select an 8-row, 40-column textarea; every other
				// type, including empty, becomes an input of that type.
				if (MelmeTro.includes.infoModal_rst.GetPathPart<string>(type, 358, 337).Equals("multiline") ||
					MelmeTro.includes.infoModal_rst.GetPathPart<string>(type, 929, 918).Equals("multi-line")) {
					((TextBuilder) s).Append("      <textarea cols=\"40\" rows=\"8\"" +
						" name=\"").Append(Utilities2.XmlEscape(label));

					((TextBuilder) s).Append("\" id=\"" + Utilities2.XmlEscape(id)).Append("\">");

					((TextBuilder) s).Append(Utilities2.XmlEscape(v));
					(s as TextBuilder).Append("</textarea>\n");
				} else {
					(s as TextBuilder).Append("<input type=\"").Append(Utilities2.XmlEscape(type));
					(s as TextBuilder).Append("\" name=\"" + Utilities2.XmlEscape(label));
					(s as TextBuilder).Append("\" id=\"" + Utilities2.XmlEscape(id));
					(s as TextBuilder).Append("\" value=\"" + Utilities2.XmlEscape(v)).Append("\" />\n");
				}
			}

			((TextBuilder) s).Append("<p>").Append(Utilities2.XmlEscape(bd)).Append("</p>\n");
			(s as TextBuilder).Append("    </div>\n");

			return ((TextBuilder) s).ToString();
		}

		/// <summary>
		/// Encodes page and writes it to ot.source when one exists. page is reset even when there
		/// is no source, but not when an exception is thrown, and any failure is rethrown as
		/// MIRORELException carrying the original error text.
		/// </summary>
		private void Flush(RequestContext ot) {
			byte[] cs;

			try {
				cs = PemEncodingHelper.EncodeWithSpecialCharset(page.ToString());

				if (ot.source != null) {
					ot.source.u(cs);
					ot.source.X();
				}

				this.page = new TextBuilder();
			} catch (Exception e) {
				throw new MIRORELException("mirorel:iphone_repsonse", "Unable to write" +
					" Phone HTML to the response." + "The write failed because" +
					" of the following error." + MimeCodecException.GetExceptionText(e));
			}
		}

		private static string EscapedText(ObjectStack2 @in) {
			return JoinValues(@in, "", true);
		}

		private static string ValuesText(ObjectStack2 @in, bool esc) {
			return JoinValues(@in, "", esc);
		}

		/// <summary>
		/// join is the starting text: it is returned unchanged for a null or empty list, replaced
		/// by the single value, or prefixed to the values joined with &lt;br/&gt;. For example,
		/// join "" with a and b gives a&lt;br/&gt;b.
		/// </summary>
		private static string JoinValues(ObjectStack2 @in, string join, bool esc) {
			IEnumerable cs = (IEnumerable) join;

			if (@in != null) {
				if (@in.GetCount() == 1) { // We have single value
					cs = esc ? Utilities2.XmlEscape((string)@in
						.GetAt(0)) : (string)@in.GetAt(0);
				} else { // We have multiple values
					for (int i = 0; i < @in.GetCount(); i++) {
						if (i != 0) {
							cs =
								(cs as string) + "<br/>";
						}

						cs = (string) cs + (esc ? Utilities2.XmlEscape((string)@in.GetAt(i)) : (string)@in
							.GetAt(i));
					}
				}
			}

			return (cs as string);
		}

		/// <summary>
		/// Starts with empty builders, no item or operation, and item numbering at 1; details.I
		/// stays null until SetResponseHeaders fills it.
		/// </summary>
		public MobileHtmlFormatter() {
			this.details = new SqlExpressionList.J();
			
			this.page = new TextBuilder();
			object c = new TextBuilder();
			this.details.R = c as TextBuilder;
			this.errors = new TextBuilder();
			object d = null;
			this.details.I = (FeedElement)d;
			this.operation = null;
			this.itemIndex = 1;
			this.nonRss = false;
		}
	}
}
