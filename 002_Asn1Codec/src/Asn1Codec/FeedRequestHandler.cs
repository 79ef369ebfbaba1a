/*
 * Routes the feed items of one request either to a caller-supplied callback or to a response
 * writer chosen from the requested output format. WriteEntry, CompleteRequest and ReportError each
 * run the same setup first: when there is no callback, doFormatting picks a writer, and the first
 * call that finds a writer sets the response headers and marks the handler started. Items can also
 * be collected into a sink list once CreateSink(true) has been called. An unknown format is
 * recorded in the shared callback state and written as an error during CompleteRequest.
 */
using System;
using System.Collections;
using System.Web;
using System.Security.Cryptography;

namespace Asn1Codec {
	internal sealed partial class FeedRequestHandler: DateBound {
		/* Instance members */
		System.Boolean started;
		FeedStage writer;
		ObjectStack2 sink;
		OperationInfo operation;
		ByteStream.CallbackState state;

		/// <summary>
		/// The callback is kept in the shared state. When it is non-null, none of the entry methods
		/// calls doFormatting, so no writer is ever created for this handler.
		/// </summary>
		public FeedRequestHandler(MelmeTro.MIRORELCallback callback) : base(){
			this.state = new ByteStream.CallbackState();
			this.state.Callback = null;
			this.started = false;
			this.state.Error = null;
			this.sink = null;
			this.operation = null;

			this.state.Callback = callback;
			this.writer = null;
		}

		/// <summary>
		/// Passing false leaves any existing sink in place rather than clearing it. GetSink returns
		/// null until CreateSink(true) has run.
		/// </summary>
		public void CreateSink(System.Boolean create) {
			if (create) this.sink = new ObjectStack2();
		}
		public ObjectStack2 GetSink() {
			return this.sink;
		}

		public void WriteEntry(RequestContext context, FeedElement item) {
			if (!this.started) {
				if (this.state.Callback == null) doFormatting(context);
				// The item on top of the context is treated as a FeedElement. A string "_opname"
				// value on it selects an OperationInfo, whose info attributes are then written
				// back onto that element.
				System.Object current = context.PeekItem();
				System.Object opname = (System.Object) ((FeedElement)current).ResolveValue("_opname", false);
				if (opname is System.String) this.operation = (OperationInfo) context.output.Operations.Get((System.String)opname);
				if (this.operation != null) this.operation.WriteInfoAttributes((FeedElement) current);
				// Headers are set only when a writer exists, so in callback mode started stays
				// false and this block runs again for every entry.
				if (this.writer != null) {
					this.started = true;
					this.writer.SetResponseHeaders(context);
				}
			}
			// projected stays null unless the flag is set, and null fails the "is FeedElement"
			// tests below, so the original item is used in that case.
			System.Object projected = null;
			// When this flag is set, the item is projected into a new element and then RemoveAttribute("*") is
			// called on the original item.
			if (context.output.t) {
				projected = FeedElement.CloneItem(item, false);
				item.RemoveAttribute("*");
			}
			if (this.sink != null) {
				// Without a projection, a new FeedElement takes the item's children via
				// MergeChildren and is wrapped in an AttributeItem; it switches to vector mode
				// when the item is hash-based. A projected clone is added to the sink as it is,
				// without a wrapper.
				if (projected is FeedElement == false) {
					FeedElement newp = new FeedElement();
					if (item.IsHashBased()) {
						newp.SetVectorMode(true);
					}
					newp.MergeChildren(item, false);
					AttributeItem inputRow = new AttributeItem(newp);
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList,System.Object>(this.sink, inputRow, 779, '̝');
				}
				else {
					EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList,System.Object>(this.sink, (FeedElement) projected, 907, 'Ν');
				}
			}
			// The callback takes precedence. When it is set, the row goes only to FireItem and the
			// writer is skipped.
			if (this.state.Callback != null) {
				MelmeTro.MIRORELItem row = null;
				if (projected is FeedElement == false) {
					row = new AttributeItem(item);
				}
				else {
					row = new AttributeItem((FeedElement) projected);
				}
				this.state.Callback.FireItem(row);
			}
			else {
				// The writer receives the original item, which has already had
				// RemoveAttribute("*") applied when a projection was made, not the projected copy.
				if (this.writer != null) this.writer.WriteEntry(context, item);
			}
		}

		/// <summary>
		/// Running the lazy setup here means a request that produced no entries still gets a writer
		/// and headers. A stored format error is written before CompleteWriting so that it appears
		/// inside the response. In callback mode there is no writer, so nothing happens here.
		/// </summary>
		public void CompleteRequest(RequestContext context) {
			if (!this.started) {
				if (this.state.Callback == null) doFormatting(context);
				if (this.writer != null) {
					this.started = true;
					this.writer.SetResponseHeaders(context);
				}
			}
			if ((this.state.Error != null) && (this.writer != null)) {
				ReportError(context, this.state.Error);
			}
			if (this.writer != null) {
				writer.CompleteWriting(context);
			}
		}

		private void doFormatting(RequestContext context) {
			// Does nothing once a writer exists or when the context has no source, so repeated
			// calls from WriteEntry, CompleteRequest and ReportError pick a writer at most
			// once.
			if ((this.writer == null) && (context.source != null)) {
				// A format that is not a string, or is empty, matches no branch and leaves the
				// writer null, which leads to the rss fallback below.
				System.Object format = context.output.o;
				if (!(format is System.String) || MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "", 294, 347)) {
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "html", 687, 722)) {
					this.writer = new HtmlResponseWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "json", 643, 766)) {
					this.writer = new JsonResponseWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "jsonp", 45, 80)) {
					this.writer = new JsonpResponseWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "atom", 172, 209)) {
					this.writer = new AtomFeedWriter3();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "rss", 137, 244)) {
					this.writer = new RssWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "iqy", 320, 317)) {
					this.writer = new ResponseWriter2();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "infoxml", 545, 604)) {
					this.writer = new ResponseWriter2();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "info-j", 814, 851)) {
					this.writer = new ResponseWriter2();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "raw_response_bytes", 37, 88)) {
					this.writer = new ResponseWriter2();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "console", 1, 124)) {
					this.writer = new ConsoleFeedWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "dsmetadata", 818, 847)) {
					this.writer = new MetadataWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "wsdl", 612, 537)) {
					this.writer = new ResponseWriter2();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "googlegadgetinfo", 587, 566)) {
					this.writer = new ResponseWriter2();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "csv", 455, 442) || MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "tsv", 539, 614)) {
					this.writer = new CsvResponseWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "soap", 990, 931)) {
					this.writer = new SoapResponseWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "odata", 167, 218)) {
					this.writer = new ODataFeedWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "odata_json", 1021, 896)) {
					this.writer = new ODataEntryWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "dsdefault", 560, 589)) {
					this.writer = new ODataServiceDocumentWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "dsdefault_json", 93, 32)) {
					this.writer = new ODataEntitySetListWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "odata_action", 871, 794)) {
					this.writer = new AtomFeedWriter4();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "odata_action_json", 572, 577)) {
					this.writer = new ODataStatusCodeWriter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "phone", 714, 695)) {
					this.writer = new MobileHtmlFormatter();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "phoneinfo", 64, 61) || MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "null", 432, 461)) {
					this.writer = new ResponseWriter2();
				} else if (MelmeTro.unauth_rst.StringsEqual<System.String, System.String>((System.String)format, "sharepoint", 165, 216)) {
					this.writer = new BdcModelWriter();
				} else if (((System.String)format).Equals("swagger")) {
					this.writer = new SwaggerWriter();
				} else {
					// Any other name is looked up as a custom feed formatter. An exception from
					// that lookup is swallowed and treated the same as not found.
					System.Object formatter = null;
					try {
						formatter = context.GetFeedFormatter((System.String)format);
					} catch (System.Exception) {
					}
					if (formatter is MelmeTro.MIRORELFeedFormatter) {
						this.writer = new XmlFeedFormatter((MelmeTro.MIRORELFeedFormatter)formatter);
					} else {
						// Only the error is recorded here; CompleteRequest writes it later through
						// the fallback writer.
						System.Exception notFound = new MelmeTro.MIRORELException("format", "Feed formatter " + (System.String)format + " could not be found. Using rss to report error.");
						this.state.Error = (MelmeTro.MIRORELException) notFound;
					}					
				}
				// Example: with format "xyz" and no matching formatter, the error is stored,
				// RssWriter is used and output.o is rewritten to "rss", so code that runs later
				// sees the format actually in use. The content type is set only after the writer
				// is settled.
				if (this.writer == null) {
					this.writer = new RssWriter();
					context.output.o = "rss";
				}
				Utilities2.SetContentType(context);
			}			
		}

		/// <summary>
		/// Follows the same setup as the other entry methods. When no writer results, which happens
		/// in callback mode or when the context has no source, the error is thrown to the caller
		/// instead of being written.
		/// </summary>
		public void ReportError(RequestContext context, MelmeTro.MIRORELException error) {
			if (!this.started) {
				if (this.state.Callback == null) doFormatting(context);
				if (this.writer != null) {
					this.started = true;
					this.writer.SetResponseHeaders(context);
				}
			}
			if (this.writer != null) {
				this.writer.WriteError(context, error);
			}
			else {
				throw error;
			}
		}
	}
}
