/*
 * Renders a feed as a jQuery Mobile HTML document. `WriteFeedStart` writes the document head and
 * opens a filterable list page. Each `WriteItem` adds a list entry, which is flushed at once, and
 * builds a detail page in `scope.Primary`. `WriteError` collects error blocks in `scope.Secondary`
 * without flushing. `WriteFeedEnd` closes the list, adds the error blocks, then all detail pages
 * and the footer, and flushes. The output buffer is replaced after every flush. The static
 * builders produce the page header, footer and form fields.
 */
namespace Ciphers
{
	using System;
	using System.Collections;

	using MelmeTro;
	using MelmeTro.FeedOps;
	using MelmeTro.BeldeVio;

	internal sealed class PageFeedWriter : IFeedHandler, IMetadataHandler
	{
		/// <summary>
		/// These script and stylesheet addresses are written into every page header built by
		/// `BuildPageHeader`.
		/// </summary>
		private const string JQueryScript = "http://code.jquery.com/jquery-1.4.4.min.js";
		private const string JQueryMobileScript = "http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js";
		private const string JQueryMobileCss = "http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css";

		private TextBuilder output;
		private AnnotationSource feedItem;
		/// <summary>
		/// Starts at 1 and is post-incremented per item, so the first item's anchor id is built
		/// from "item" and 1, the next from "item" and 2.
		/// </summary>
		private int itemIndex;
		/// <summary>
		/// Set once the "ex_non_rss" output option is seen and never cleared for this instance; it
		/// controls which child entries `WriteItem` skips.
		/// </summary>
		private bool excludeNonRss;

		/// <summary>
		/// `Formatter` holds the operation that names the page, `Primary` collects detail pages and
		/// `Secondary` collects error blocks until `WriteFeedEnd`.
		/// </summary>
		private RestrictRule.RestrictScope scope;

		public void WriteFeedStart(FeedContext context)
		{
			if (StringUtil.HasEntry("ex_non_rss", context.OutputOptions))
				excludeNonRss = true;
			// Captured from the first peeked item only; later calls reuse it.
			if (feedItem == null)
				feedItem = context.PeekItem();
			string title = "";

			// When the node stack has entries, one session is popped and its operation is used, so
			// each call consumes an entry. Otherwise the operation is looked up by the item's
			// "_opname" value. In the pop branch the title stays "" unless the operation has one.
			// In the lookup branch an "_opname" of "list" gives the title "list" until a non-empty
			// operation title replaces it.
			if (context.OutputOptions.NodeStack.Size() > 0)
			{
				// The cast throws if the popped entry is another type, and the `as` leaves the
				// formatter null when the operation is not an `OperationInfo`.
				var session = (ODataSessionInfo)context.OutputOptions.NodeStack.Pop();
				if (session != null)
					scope.Formatter = session.GetOperation() as OperationInfo;
			}
			else
			{
				title = feedItem.GetValue("_opname", false);
				if (title != null)
					scope.Formatter = (OperationInfo)context.OutputOptions.Parameters.Get(title);
			}

			if ((scope.Formatter != null) && (!StringUtil.IsNullOrEmpty(scope.Formatter.Title)))
				title = scope.Formatter.Title;

			output.AppendString(BuildPageHeader(title));
			output.AppendString("<div data-role=\"page\" id=\"items\">\n" + "  <div data-role=\"header\">\n");
			output.AppendString("    <h1>").AppendString(StringUtil.EscapeXml(title)).AppendString("</h1>\n");
			output.AppendString("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");

			SendToResponse(context);
		}

		public void WriteItem(FeedContext context, AnnotationSource entry)
		{
			string prefix = "item";
			// The id serves both as the list link target "#id" and as the detail page's id
			// attribute, so the two must stay built from the same value.
			var id = Sha256Hash.ConcatPair<object, object>(prefix, itemIndex++, 'ɀ', 'ȷ') as string;
			// With no "rss:title", the title falls back to "Untitled " plus the id.
			var title = StrVal(entry.GetList("rss:title", true), ListFeeds.ConcatStrings<string, string>("Untitled ", id, 121, 2), true);

			output.AppendString("      <li>\n");
			// Items with an info URL link out of the app with rel="external"; others link to their
			// in-page detail page.
			var infoUrl = GetFmtValue(entry.GetList("mirorel:infourl", true));
			if (!StringUtil.IsNullOrEmpty(infoUrl))
			{
				output.AppendString("        <h3 class=\"ui-li-heading\"><a href=\"").AppendString(infoUrl).AppendString("\" rel=\"external\">").AppendString(title).AppendString("");
			}
			else
			{
				output.AppendString("        <h3 class=\"ui-li-heading\"><a href=\"#").AppendString(id).AppendString("\">").AppendString(title).AppendString("");
			}
			var shortDesc = GetFmtValue(entry.GetList("phone:shortdesc", true));
			if (!StringUtil.IsNullOrEmpty(shortDesc))
			{
				output.AppendString("        <p class=\"ui-li-desc\">").AppendString(shortDesc).AppendString("</p>\n");
			}
			output.AppendString("      </li>\n");

			// Only the list entry is sent now; the detail page stays in `scope.Primary` until
			// `WriteFeedEnd`.
			SendToResponse(context);

			scope.Primary.AppendString("<div data-role=\"page\" id=\"").AppendString(id).AppendString("\">\n");
			scope.Primary.AppendString("  <div data-role=\"header\">\n");
			scope.Primary.AppendString("    <h1>").AppendString(title).AppendString("</h1>\n");
			scope.Primary.AppendString("  </div>\n  <div data-role=\"content\">\n");

			// Child names are sorted before rendering when any are present.
			ObjectList names = entry.GetChildren(null, false);
			if (names.GetCount() > 0)
				UnsetElement.SortList<ArrayList>(names, 'Ϛ', 962);

			var details = new TextBuilder();

			for (var i = 0; i < names.GetCount(); i++)
			{
				var name = (string)names.ItemAt(i);

				var route = StringUtil.ParseRoute(name);
				// Names that do not parse to a `ParseState` are skipped. When the exclude flag is
				// set, names whose source equals "rss" are also skipped.
				if (!(route is ParseState) || (((ParseState)route).Source != null && ObjectStack.AreStringsEqual<string, string>(((ParseState)route).Source, "rss", 203, 181) && excludeNonRss))
					continue;

				var parsed = (ParseState)route;

				var target = details;
				// "rss:title" and "rss:description" go straight into the page, while all other
				// fields go to `details`, which is appended afterwards. These two therefore come
				// first regardless of the sort order.
				if (ObjectStack.AreStringsEqual<string, string>(parsed.Text, "rss:title", 413, 483) || ObjectStack.AreStringsEqual<string, string>(parsed.Text, "rss:description", 740, 666))
					target = scope.Primary;

				target.AppendString("<h4>").AppendString(parsed.Text).AppendString("</h4>\n");

				// The value is escaped, and several values are joined with "<br/>".
				var value = GetFmtValue(entry.GetList(name, true), true);

				if (ZipEntryMetadata.EvaluateStringCondition<string, string>(CsvWriter.TransformValue<string>(value, 1007, 1013), "http://", 139, 250) || ZipEntryMetadata.EvaluateStringCondition<string, string>(CsvWriter.TransformValue<string>(value, 1002, 1008), "https://", 302, 351))
					target.AppendString("<a href=\"").AppendString(value).AppendString("\" rel=\"external\">").AppendString(value).AppendString("</a>");
				else
					target.AppendString(value).AppendString("\n");
			}

			scope.Primary.AppendBuilder(details);

			scope.Primary.AppendString("  </div>\n</div>\n");
		}

		public void WriteFeedEnd(FeedContext context)
		{
			// The list is closed first so that collected error blocks appear inside the list page,
			// below the list.
			output.AppendString("    </ul>\n  </div>\n");

			if (this.scope.Secondary.Length > 0)
				this.output.AppendBuilder(this.scope.Secondary);

			output.AppendString("</div>\n");

			// Detail pages are placed after the list page's closing div, so each is a separate
			// jQuery Mobile page reachable by its "#id" link.
			this.output.AppendBuilder(this.scope.Primary);

			this.output.AppendString(BuildPageFooter());

			SendToResponse(context);
		}

		public void WriteError(FeedContext context, MIRORELException error)
		{
			// Errors accumulate in call order and only reach the response when `WriteFeedEnd`
			// runs. Both the code and the description are escaped, and a null description is
			// written as empty.
			this.scope.Secondary.AppendString("<div data-role=\"content\" data-theme=\"e\">\n");
			this.scope.Secondary.AppendString("<h3>Error Code</h3>\n");
			this.scope.Secondary.AppendString("<p>").AppendString(StringUtil.EscapeXml(LibraryResolver.ImportEntry.GetErrorText<MIRORELException>(error, 'Ĝ', 367))).AppendString("</p>\n");
			this.scope.Secondary.AppendString("<h3>Error Description</h3>\n");
			var description = UshortKeyEncryptor.ReadErrorMessage<MIRORELException>(error, 685, 700) as string;
			if (description == null)
				description = "";
			this.scope.Secondary.AppendString("<p>").AppendString(StringUtil.EscapeXml(description)).AppendString("</p>\n");
			this.scope.Secondary.AppendString("</div>\n");
		}

		public static string BuildPageHeader(string pageTitle)
		{
			var header = new TextBuilder();

			header.AppendString("<!DOCTYPE html>\n" + "<html>\n  <head>\n");
			header.AppendString("    <title>").AppendString(StringUtil.EscapeXml(pageTitle)).AppendString("</title>\n");
			header.AppendString(@"    <meta http-equiv=""Content-Type"" content=""text/html; charset=utf8"" />
    <link rel=""stylesheet"" href=""" + JQueryMobileCss + @""" />
    <script src=""" + JQueryScript + @"""></script>
");
			// The "mobileinit" handler must be bound before the jQuery Mobile script loads,
			// because that event fires during loading. The handler turns off AJAX form submission.
			header.AppendString(@"    <script language=javascript>
      $(document).bind(""mobileinit"",function(){$.mobile.ajaxFormsEnabled=false;});
    </script>
");
			header.AppendString(@"    <script src=""" + JQueryMobileScript + @"""></script>
  </head>
<body>
");
			var text = MIRORELItemSorter.ConvertToString<object>(header, 580, 603);

			return text;
		}

		public static string BuildPageFooter()
		{
			var footer = "</body>\n</html>";
			return footer;
		}

		/// <summary>
		/// Builds one labelled field. Null type, current value and help text are treated as "". A
		/// non-empty enum list gives a select with one option per entry, marked selected when it
		/// equals the current value. Otherwise the field is an input, or a 40×8 textarea when the
		/// type is "multiline" or "multi-line". For example, ("Name", "f1", null, null, null, null)
		/// yields an input with type "" and value "".
		/// </summary>
		public static string BuildFormField(string desc, string id, string type, string currentvalue, string helpstring, ObjectList enumlist)
		{
			if (type == null)
				type = "";

			if (currentvalue == null)
				currentvalue = "";

			if (helpstring == null)
				helpstring = "";

			var field = new TextBuilder();
			field.AppendString("    <div data-role=\"fieldcontain\">\n");
			field.AppendString("      <label for=\"" + id + "\">").AppendString(StringUtil.EscapeXml(desc)).AppendString(":</label>\n");

			if (enumlist != null && enumlist.GetCount() > 0)
			{
				field.AppendString("    <select name=\"" + desc + "\" id=\"" + id + "\">\n");

				for (var i = 0; i < enumlist.GetCount(); i++)
				{
					field.AppendString("      <option value=\"")
						.AppendObject(enumlist.Get(i)).AppendString("\"");
					if (AesKeyDeriver.ObjectsEqual<object, object>(currentvalue, enumlist.Get(i), 'ɷ', 627))
						field.AppendString(" selected=\"true\"");
					// Each entry is cast to string here, so a non-string entry throws.
					field.AppendString(">").AppendString(StringUtil.EscapeXml((string)enumlist.Get(i))).AppendString("</option>\n");
				}

				field.AppendString("    </select>\n");
			}
			else
			{
				// When comparing the description with "password" gives zero or more, the type is
				// forced to "password", overriding the type passed in.
				if (CatchKeyword.CompareText<string, string>(CsvWriter.TransformValue<string>(desc, 179, 169), "password", 664, 684) >= 0)
				{
					type = "password";
				}

				if (ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(type, 105, 115), "multiline", 958, 960) || ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(type, 796, 774), "multi-line", 657, 751))
				{
					field.AppendString("      <textarea cols=\"40\" rows=\"8\" name=\"" + desc);
					field.AppendString("\" id=\"" + id + "\">");
					field.AppendString(StringUtil.EscapeXml(currentvalue));
					field.AppendString("</textarea>\n");
				}
				else
				{
					field.AppendString("<input type=\"" + type);
					field.AppendString("\" name=\"" + desc);
					field.AppendString("\" id=\"" + id);
					field.AppendString("\" value=\"" + StringUtil.EscapeXml(currentvalue) + "\" />\n");
				}
			}

			field.AppendString("<p>").AppendString(StringUtil.EscapeXml(helpstring)).AppendString("</p>\n");

			field.AppendString("    </div>\n");

			return field.ToString();
		}

		/// <summary>
		/// Same flush as elsewhere in this writer: encode, write and finish the stream when
		/// present, then start a fresh buffer. Failures are rethrown with code
		/// "mirorel:iphone_repsonse".
		/// </summary>
		private void SendToResponse(FeedContext context)
		{
			byte[] data;

			try
			{
				data = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(MIRORELItemSorter.ConvertToString<object>(output, 965, 986));

				if (context.Content != null)
				{
					context.Content.Write(data);
					context.Content.Finish();
				}

				output = new TextBuilder();
			}
			catch (Exception err)
			{
				throw new MIRORELException("mirorel:iphone_repsonse",
					ListFeeds.ConcatStrings<string, string>("Unable to write Phone HTML to the response.The write failed because of the following error.", CodecException.GetMessage(err), 534, 621));
			}
		}

		private static string GetFmtValue(ObjectList values)
		{
			var text = StrVal(values, "", true);
			return text;
		}

		private static string GetFmtValue(ObjectList values, bool escape)
		{
			return StrVal(values, "", escape);
		}

		/// <summary>
		/// With null values the default is returned. One value is returned alone, escaped when
		/// asked. With zero values the loop adds nothing, so the default comes back. With several
		/// values each is appended to the result, starting from the default, with "&lt;br/&gt;"
		/// between them. With default "" and values ["a","b"] the result is "a&lt;br/&gt;b".
		/// </summary>
		private static string StrVal(ObjectList values, string defaultValue, bool escape)
		{
			string result = defaultValue;

			if( values != null ) {
				if( values.GetCount() == 1 ) {
					result = escape ? StringUtil.EscapeXml((string)values.ItemAt(0)) : (string)values.ItemAt(0);
				} else {
					for ( int i=0; i<values.GetCount(); i++ ) {
						if( i != 0 )
							result = ListFeeds.ConcatStrings<string, string>(result, "<br/>", 850, 809);
						result = ListFeeds.ConcatStrings<string, string>(result, escape ? StringUtil.EscapeXml((string)values.ItemAt(i)) : (string)values.ItemAt(i), 279, 364);
					}
				}
			}

			return result;
		}

		public PageFeedWriter()
		{
			// `scope` must be created before its buffers are assigned, since they are set through
			// it.
			this.scope = new RestrictRule.RestrictScope();

			output = new TextBuilder();
			this.scope.Primary = new TextBuilder();
			this.scope.Secondary = new TextBuilder();
			this.feedItem = null;
			this.scope.Formatter = null;
			this.itemIndex = 1;
			this.excludeNonRss = false;
		}

		internal sealed class TemplateHost
		{
			internal System.Web.UI.ITemplate HeaderTemplate;
			internal System.Web.UI.ITemplate ItemTemplate;
			internal MIRORELEngine Engine;
			internal MIRORELTemplatePanel.Arg[] TemplateArgs;
			internal ArrayList Items;
			internal EventHandler<MIRORELItemEventArgs> ItemEvent;

			internal TemplateHost()
			{
			}
		}
		/// <summary>
		/// The explicit interface members map metadata and feed callbacks onto the public start,
		/// item and end methods.
		/// </summary>
		void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
		{
			WriteItem(context, item);
		}

		void IFeedHandler.SetResponseHeaders(FeedContext context)
		{
			WriteFeedStart(context);
		}

		void IFeedHandler.CompleteWriting(FeedContext context)
		{
			WriteFeedEnd(context);
		}
	}
}
