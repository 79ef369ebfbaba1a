/*
 * Writes an AtomPub service document in XML. The first WriteEntry or EndResponse call goes through
 * ResolveBaseUri, which marks the writer committed, sets BaseUri from the context's top item and
 * writes the header with the service and workspace elements. Each entry of kind "entityset"
 * becomes a collection link, and "singleton" becomes a metadata:singleton link only from
 * VersionFour on. EndResponse writes the footer, and output is flushed after every step. The
 * header, entry, footer and collection methods are virtual, so JsonServiceWriter reuses this flow
 * with JSON output. GetContentType chooses between the XML and atomsvc types from the item's
 * format or the Accept header.
 */
using System.Web;
using MelmeTro;

namespace Ciphers
{
    internal class ServiceDocumentWriter : ResponseWriterBase
    {
        public override void EndResponse(FeedContext context)
        {
            // Checking IsCommitted means the header is written once, even when there are no
            // entries before the footer.
            if (!IsCommitted)
            {
                ResolveBaseUri(context);
            }
            WriteServiceFooter();
            FlushResponse(context);
        }

        public override void WriteEntry(FeedContext context, AnnotationSource entry)
        {
            if (!IsCommitted)
            {
                ResolveBaseUri(context);
            }
            // An entry counts as an entity set only when it is non-null, both ld checks on kind
            // and name fail, and the transformed kind matches "entityset".
            bool isEntitySet = !(entry == null || ExpressionEvaluator.ld(entry.H("odata:kind")) || ExpressionEvaluator.ld(entry.H("odata:name")) || !ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(entry.H("odata:kind"), 596, 590), "entityset", 982, 936));
            if (isEntitySet)
            {
                WriteCollection(entry.H("odata:name"));
            }
            else
            {
                // These are the same checks for "singleton", plus ServiceVersion at least
                // VersionFour. Any other kind writes nothing, but the output is still flushed.
                bool isSingleton = !(entry == null || ExpressionEvaluator.ld(entry.H("odata:kind")) || ExpressionEvaluator.ld(entry.H("odata:name")) || !ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(entry.H("odata:kind"), 359, 381), "singleton", 422, 472) || !(ServiceVersion >= ResponseWriterBase.VersionFour));
                if (isSingleton)
                {
                    WriteResourceLink("metadata:singleton", entry.H("odata:name"));
                }
            }
            FlushResponse(context);
        }

        protected internal virtual void WriteServiceHeader(string title)
        {
            OutputWriter.AppendString("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            // Build xml:base url.
            OutputWriter.AppendString("<service xml:base=\"");
            // The title defaults here but is only written in the workspace title at the end.
            if (title == null)
            {
                title = "Default";
            }
            // BaseUri is XML-escaped because it sits inside a quoted attribute.
            OutputWriter.AppendString(StringUtil.EscapeXml(BaseUri));
            OutputWriter.AppendString("\" ");
            // Add XML namespace info.
            OutputWriter.AppendString("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            OutputWriter.AppendString("xmlns:app=\"http://www.w3.org/2007/app\" ");
            // The metadata namespace and the metadata:context attribute appear only from
            // VersionFour on, matching the singleton links that use that prefix.
            if (ServiceVersion >= ResponseWriterBase.VersionFour)
            {
                OutputWriter.AppendString("xmlns:metadata=\"").AppendString(OasisMetadataNamespace).AppendString("\" ");
                OutputWriter.AppendString("metadata:context=\"$metadata\" ");
            }
            OutputWriter.AppendString("xmlns=\"http://www.w3.org/2007/app\">\r\n");
            OutputWriter.AppendString(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(ResponseWriterBase.Indent, "<workspace>\r\n", 875, 784));
            OutputWriter.AppendString(IdleFilter.ConcatStrings<string, string, string, string>(ResponseWriterBase.DoubleIndent, "<atom:title>", title, "</atom:title>\r\n", 4, 39));
        }

        protected internal virtual void WriteCollection(string name)
        {
            WriteResourceLink("collection", name);
        }

        /// <summary>
        /// Writes an element with an href, plus a nested atom:title holding the same escaped text.
        /// For example, element "collection" and href "Orders" give a collection element with href
        /// "Orders" and title Orders.
        /// </summary>
        protected internal virtual void WriteResourceLink(string element, string href)
        {
            OutputWriter.AppendString(IdleFilter.ConcatStrings<string, string, string, string>(ResponseWriterBase.DoubleIndent, "<", element, " href=\"", 367, 332));
            OutputWriter.AppendString(StringUtil.EscapeXml(href));
            OutputWriter.AppendString("\">\r\n");
            OutputWriter.AppendString(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(ResponseWriterBase.TripleIndent, "<atom:title>", 505, 386));
            OutputWriter.AppendString(StringUtil.EscapeXml(href));
            OutputWriter.AppendString("</atom:title>\r\n");
            OutputWriter.AppendString(ResponseWriterBase.DoubleIndent + "</" + element + ">\r\n");
        }

        protected internal virtual void WriteServiceFooter()
        {
            // Closes the workspace and service elements that WriteServiceHeader opened.
            OutputWriter.AppendString(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(ResponseWriterBase.Indent, "</workspace>\r\n</service>\r\n", 292, 351));
        }

        protected internal void ResolveBaseUri(FeedContext context)
        {
            // IsCommitted is set before the header is written, so later WriteEntry and EndResponse
            // calls skip this method.
            IsCommitted = true;
            object item = context.PeekItem();
            // BaseUri starts from "rss:link" and is replaced below when the item has an
            // "odata:link".
            BaseUri = ((AnnotationSource)item).H("rss:link");
            if (item is AnnotationSource && ((AnnotationSource)item).H("odata:link") != null)
            {
                BaseUri = ((AnnotationSource)item).H("odata:link");
                if (BaseUri == null)
                {
                    BaseUri = "";
                }
                // A non-negative result is the position of ".rsc". The cut keeps those four
                // characters and adds "/", so "a/svc.rsc/Orders" becomes "a/svc.rsc/".
                int index = CatchKeyword.CompareText<string, string>(BaseUri, ".rsc", 466, 486);
                if (index > -1)
                {
                    BaseUri = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(ByteConverter.Substring(BaseUri, 0, index + 4), "/", 625, 522);
                }
                // When user info is found in the configuration, it is appended as "@user/". For
                // example, "a/svc.rsc/" with user "u" gives "a/svc.rsc/@u/".
                string user = RestrictRule.ExtractUserInfo(ConfigurationStore.E());
                if (!ExpressionEvaluator.ld(user))
                {
                    BaseUri = IdleFilter.ConcatStrings<string, string, string, string>(BaseUri, "@", user, "/", 350, 381);
                }
            }
            // The header title is ElementName. WriteServiceHeader replaces null with "Default".
            WriteServiceHeader(ElementName);
            FlushResponse(context);
        }

        protected internal override string GetContentType(FeedContext context)
        {
            object item = context.PeekItem();
            string format = (item as AnnotationSource).H("odata:format");
            string contentType;
            if (StringUtil.IsNullOrEmpty(format))
            {
                // With no explicit format, the Accept value from the context item named "" decides
                // the type. A missing Accept gives atomsvc.
                string accept = context.GetItemByName("").H("Accept");
                if (!StringUtil.IsNullOrEmpty(accept))
                {
                    // Accept values containing "application/xml" or "application/atom+xml" get
                    // plain XML. Anything else gets the atomsvc type.
                    if (CatchKeyword.CompareText<string, string>(accept, "application/xml", 334, 378) > -1 || CatchKeyword.CompareText<string, string>(accept, "application/atom+xml", 90, 110) > -1)
                    {
                        contentType = "application/xml;charset=utf-8";
                    }
                    else
                    {
                        contentType = "application/atomsvc+xml;charset=utf-8";
                    }
                }
                else
                {
                    contentType = "application/atomsvc+xml;charset=utf-8";
                }
            }
            else
            {
                // An explicit format of "xml" or "application/atom+xml", in any case, gives plain
                // XML. Any other format, such as "json", falls back to atomsvc here;
                // JsonServiceWriter overrides this method.
                if (ByteConverter.EqualsIgnoreCase(format, "xml") || ByteConverter.EqualsIgnoreCase(format, "application/atom+xml"))
                {
                    contentType = "application/xml;charset=utf-8";
                }
                else
                {
                    contentType = "application/atomsvc+xml;charset=utf-8";
                }
            }
            return contentType;
        }

        /// <summary>
        /// BaseUri stays empty until ResolveBaseUri sets it.
        /// </summary>
        protected internal string BaseUri = "";
    }
}
