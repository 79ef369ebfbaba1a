/*
 * Picks a response writer from the response's format name and passes each processed item to it, or
 * hands the items to an event sender instead. ApplySchema, Finish and HandleError share one lazy
 * start step: when no handler was given, the writer is created on first use, and the started flag
 * makes writer.NL run once before any row, error or closing call. Items can also be collected into
 * a list when StartCollecting(true) is called first. Finish reports a format lookup error that was
 * held back during writer creation and then calls writer.NQ, so it belongs last in the sequence.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Prepares generic iqy, xml, atom, 
    /// rss, html documents.
    /// </summary>
    internal sealed class OutputKeyword : ISchemaApplier
    {
        /// <summary>
        /// When set, rows go to this sender and none of ApplySchema, Finish or HandleError creates
        /// a writer.
        /// </summary>
        private EventSender handler = null;
        /// <summary>
        /// Set once writer.NL has run; it guards the opening step so that step happens at most once
        /// per instance.
        /// </summary>
        private bool started = false;
        /// <summary>
        /// Holds the error recorded when a custom format cannot be resolved; Finish reports it
        /// through the fallback writer.
        /// </summary>
        private NamedException pendingError = null;
        private FeedWriterBase writer = null;
        /// <summary>
        /// Null unless StartCollecting(true) was called; ApplySchema then appends one record per
        /// item.
        /// </summary>
        private ObjectList toAdd = null;
        public OutputKeyword(EventSender hr)
        {
            this.handler = hr;
        }
        /// <summary>
        /// Passing false leaves any list created earlier in place rather than clearing it.
        /// </summary>
        public void StartCollecting(bool collect)
        {
            if (collect)
            {
                toAdd = new ObjectList();
            }
        }
        /// <summary>
        /// Returns null when collecting was never switched on.
        /// </summary>
        public ObjectList GetCollected()
        {
            return toAdd;
        }
        //##  compiling
        public void ApplySchema(RequestContext context, AttributeItem item)
        {
            // The opening step runs until the writer has started: create the writer, bind the
            // operation named by "_opname", then open the output.
            if (!started)
            {
                if (handler == null)
                {
                    this.CreateWriter(context);
                }
                AttributeItem input = context.m();
                string opName = input.FindFirstValue("_opname", false);
                if (opName != null)
                {
                    // A direct cast, so a lookup result of another type throws
                    // InvalidCastException.
                    this.operation = (ServiceOperation)context.response.Lookup.l(opName);
                }
                if (this.operation != null)
                {
                    this.operation.FillInfoNode(input);
                }
                // With a handler the writer stays null and started is never set, so this whole
                // block, including the operation lookup, repeats on every call.
                if (writer != null)
                {
                    started = true;
                    writer.NL(context);
                }
            }
            AttributeItem copy = null;
            // For featured responses a detached copy is taken before item.ClearAttr("*") is
            // applied to the original. The copy is what gets collected and sent to the handler,
            // while the writer receives the cleared item.
            if (context.response.IsFeatured)
            {
                copy = AttributeItem.CreateCopy(item, false);
                item.ClearAttr("*");
            }

            if (toAdd != null)
            {
                // Without a copy, a new item is filled from item so that the collected record is a
                // separate item rather than item itself. Its storage is converted first when the
                // source is vector based.
                if (copy == null)
                {
                    AttributeItem entry = new AttributeItem();
                    if (item.IsVectorBased())
                    {
                        entry.ConvertStorage(true);
                    }
                    entry.CopyFrom(item, false);
                    RssItem entryRecord = new RssItem(entry);
                    toAdd.Add(entryRecord);
                }
                else toAdd.Add(copy);
            }

            // The handler takes precedence: when one is set, the writer branch is never reached.
            if (handler != null)
            {
                RssItem record = null;
                if (copy == null)
                {
                    record = new RssItem(item);
                }
                else
                {
                    record = new RssItem(copy);
                }
                handler.AddRow(record);
            }
            else if (writer != null)
            {
                writer.ApplySchema(context, item);
            }
        }

        private ServiceOperation operation = null;

        public void Finish(RequestContext context)
        {
            // If no item was ever applied, the writer is still created and opened here, so an
            // empty document is produced and closed.
            if (!started)
            {
                if (handler == null)
                {
                    this.CreateWriter(context);
                }
                if (writer != null)
                {
                    started = true;
                    writer.NL(context);
                }
            }

            // The held-back format error is reported through HandleError, which finds started
            // already true and writes the error straight away.
            if (pendingError != null && writer != null)
            {
                this.HandleError(context, pendingError);
            }
            if (writer != null)
            {
                writer.NQ(context);
            }
        }
        private void CreateWriter(RequestContext context)
        {
            // A writer is built at most once and only when there is an output stream; otherwise
            // writer stays null and HandleError rethrows errors.
            if (writer == null && context.outputStream != null)
            {
                string format = context.response.Link;
                // Format names are compared case-sensitively; a null or empty name skips the table
                // and falls through to the rss default below.
                if (format != null && !format.Equals(""))
                {
                    if (format.Equals("html"))
                    {
                        writer = new HtmlResponseWriter();
                    }
                    else if (format.Equals("json"))
                    {
                        writer = new JsonResponseWriter();
                    }
                    else if (format.Equals("jsonp"))
                    {
                        writer = new TableJsonWriter();
                    }
                    else if (format.Equals("atom"))
                    {
                        writer = new AtomFeedWriter2();
                    }
                    else if (format.Equals("rss"))
                    {
                        writer = new CacheWriter();
                    }
                    else if (format.Equals("iqy"))
                    {
                        writer = new ResponseWriter();
                    }
                    else if (format.Equals("infoxml"))
                    {
                        writer = new ResponseWriter();
                    }
                    else if (format.Equals("info-j"))
                    {
                        writer = new ResponseWriter();
                    }
                    else if (format.Equals("raw_response_bytes"))
                    {
                        writer = new ResponseWriter();
                    }
                    else if (format.Equals("console"))
                    {
                        writer = new ConsoleResponse();
                    }
                    else if (format.Equals("dsmetadata"))
                    {
                        writer = new ODataMetadataWriter();
                    }
                    else if (format.Equals("wsdl"))
                    {
                        writer = new ResponseWriter();
                    }
                    else if (format.Equals("googlegadgetinfo"))
                    {
                        writer = new ResponseWriter();
                    }
                    else if (format.Equals("csv") || format.Equals("tsv"))
                    {
                        writer = new CsvResponseWriter();
                    }
                    else if (format.Equals("soap"))
                    {
                        writer = new SoapResponseWriter();
                    }
                    else if (format.Equals("odata"))
                    {
                        writer = new AtomFeedWriter();
                    }
                    else if (format.Equals("odata_json"))
                    {
                        writer = new JsonFeedWriter();
                    }
                    else if (format.Equals("dsdefault"))
                    {
                        writer = new ServiceDocumentWriter();
                    }
                    else if (format.Equals("dsdefault_json"))
                    {
                        writer = new ServiceDocumentJsonWriter();
                    }
                    else if (format.Equals("odata_action"))
                    {
                        writer = new AtomResponseWriter();
                    }
                    else if (format.Equals("odata_action_json"))
                    {
                        writer = new JsonCollectionWriter();
                    }
                    else if (format.Equals("phone"))
                    {
                        writer = new MobilePageRenderer();
                    }
                    else if (format.Equals("phoneinfo") || format.Equals("null"))
                    {
                        writer = new ResponseWriter();
                    }
                    else if (format.Equals("sharepoint"))
                    {
                        writer = new ODataSchemaGenerator();
                    }
                    else if (format.Equals("swagger"))
                    {
                        writer = new SwaggerWriter();
                    }
                    else
                    {
                        // Any other name is looked up as a content provider, and any exception
                        // from that lookup is treated like not found.
                        ContentProvider cls = null;
                        try
                        {
                            cls = context.GetWriter(format);
                        }
                        catch (Exception) { }
                        if (cls != null)
                        {
                            writer = new DocumentOutputTag(cls);
                        }
                        else
                        {
                            // The error is recorded rather than thrown, so a document can still be
                            // produced to report it.
                            this.pendingError = new NamedException("format", "Feed formatter " + format + " could not be found. Using rss to report error.");
                        }
                    }
                }
                // Fallback: for example, format "xyz" with no provider ends here with a
                // CacheWriter, and Link is rewritten to "rss" before the content type is set.
                if(writer == null)
                {
                    writer = new CacheWriter();
                    context.response.Link = "rss";
                }
                StringHelpers2.SetContentType(context);
            }
        }

        /// <summary>
        /// When there is no writer (a handler was given, or there is no output stream), the error
        /// is rethrown to the caller instead of being written.
        /// </summary>
        public void HandleError(RequestContext context, NamedException error)
        {
            if (!started)
            {
                if (handler == null)
                {
                    CreateWriter(context);
                }
                if (writer != null)
                {
                    started = true;
                    writer.NL(context);
                }
            }

            if (writer != null)
            {
                writer.cF(context, error);
            }
            else throw error;
        }
    } // end of class

} // end of namespace
