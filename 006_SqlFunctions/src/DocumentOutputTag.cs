/*
 * Streams a document through a content provider: BeginPage writes the header rendered for the
 * context's current item, ApplySchema writes each item's rendering with hidden content excluded,
 * and EndPage writes the footer. Each non-empty piece is appended to the buffer and written and
 * flushed at once, so output reaches the response as it is produced.
 */
namespace SqlFunctions {
    using System;

    internal sealed class DocumentOutputTag : FeedWriterBase, ISchemaApplier {
        private ContentProvider provider = null;

        private TextBuilder buffer = new TextBuilder();

        public DocumentOutputTag(ContentProvider provider) {
            this.provider = provider;
        }

        public void ApplySchema(RequestContext
                       context,
                       AttributeItem item) {
            RssItem rssItem = new RssItem(item);
            rssItem.SetIncludeHidden(false);
            string content = this.provider.RenderItem(rssItem);
            if (content != null && !content.Equals("")) {
                buffer.Append(content);
                WriteBuffer(context);
            }
        }

        public void EndPage(RequestContext context) {
            string content = this.provider.RenderFooter();
            if (content != null && !content.Equals("")) {
                buffer.Append(content);
                WriteBuffer(context);
            }
        }

        /// <summary>
        /// The buffer is reset only after a successful write, so text that failed to go out stays
        /// buffered and is sent ahead of the next piece; with no output stream the text is simply
        /// dropped.
        /// </summary>
        private void WriteBuffer(RequestContext context) {
            try {
                byte[] bytes = ByteConverter.ToBytes(buffer.ToString());
                if (context.outputStream != null) {
                    context.outputStream.Write(bytes);
                    context.outputStream.Flush();
                }
                buffer = new TextBuilder();
            } catch (System.Exception ex) {
                throw new NamedException(
                      "mirorel:repsonse",
                      "Unable to write to the response." +
                      "The write failed because of the following error." +
                      ErrorFormatter.Format(ex));
            }
        }

        /// <summary>
        /// Errors are not rendered into the document; rethrowing aborts the page.
        /// </summary>
        public void AddError(RequestContext context, NamedException error) {
            throw error;
        }

        public void BeginPage(RequestContext context) {
            string content = this.provider.RenderHeader(new RssItem(context.GetCurrentItem()), null);
            if (content != null && !content.Equals("")) {
                buffer.Append(content);
                WriteBuffer(context);
            }
        }
    }
}
