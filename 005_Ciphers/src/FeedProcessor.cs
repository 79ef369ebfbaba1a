/*
 * Routes feed items to a writer chosen from the request's output format, to a callback, or into an
 * in-memory list. WriteItem, Flush and HandleError each begin with the same one-time setup.
 * Without a callback, processInit picks the writer from OutputOptions.OutputFormat, then response
 * headers are sent once and _state.isSet records that. Items go to the collected list when
 * InitializeItems(true) was called, and then to either the callback, which takes precedence, or
 * the writer. Flush writes any stored format-lookup error before CompleteWriting, and HandleError
 * throws when no writer exists.
 */
using System;
using System.Collections;
using MelmeTro;

namespace Ciphers {

internal sealed partial class FeedProcessor : IMetadataHandler {
    /// <summary>
    /// When set, each item goes to its FireItem, and processInit is never run, so no writer is ever
    /// chosen.
    /// </summary>
    private MIRORELCallback _mirorelCallback;
    /// <summary>
    /// Set only by processInit when a custom formatter name can't be resolved; Flush reports it
    /// through HandleError.
    /// </summary>
    private MIRORELException _exception;
    /// <summary>
    /// Null until processInit picks one. While it is null, header setup reruns on later calls and
    /// HandleError rethrows.
    /// </summary>
    private IFeedHandler _feedFormatter;
    /// <summary>
    /// Stays null unless InitializeItems(true) runs; WriteItem collects only while it is non-null.
    /// </summary>
    private ObjectList _items;
    /// <summary>
    /// isSet becomes true once response headers were sent. Value holds the OperationInfo looked up
    /// from the current item's _opname.
    /// </summary>
    private ServerOptions.OptionSlot _state;
    /// <summary>
    /// Clears every field before storing the callback, so passing null puts the processor in writer
    /// mode.
    /// </summary>
    public FeedProcessor(MIRORELCallback rb) {
        _mirorelCallback = null;
        _state.isSet = false;
        _exception = null;
        _feedFormatter = null;
        _items = null;
        _state.Value = null;
        _mirorelCallback = rb;
    }
    /// <summary>
    /// Passing false leaves any existing list in place rather than dropping it.
    /// </summary>
    public void InitializeItems(bool p) {
        if (p) {
            _items = new ObjectList();
        }
    }
    /// <summary>
    /// Returns null when collection was never switched on.
    /// </summary>
    public ObjectList GetItems() {
        return _items;
    }
    /// <summary>
    /// Runs the one-time setup, then stores the item in the list, then hands it to the callback or
    /// the writer. The callback path returns early, so the writer gets nothing in that mode.
    /// </summary>
    public void WriteItem(FeedContext context, AnnotationSource item) {
        {
            // This block repeats on every call until a writer exists, since only the writer branch
            // sets isSet.
            if (!this._state.isSet) {
                if (this._mirorelCallback == null) {
                    this.processInit(context);
                }
                // The operation name is read from the context's current item, not from the item
                // parameter.
                object current = context.GetCurrentItem();
                object opName = (current as AnnotationSource).fd("_opname", false);
                // A string name is looked up in the output parameters; a non-string or missing
                // name leaves Value as it was.
                if (opName is string) {
                    this._state.Value = (OperationInfo)context.OutputOptions.Parameters.x((string)opName);
                }
                if (this._state.Value != null) {
                    this._state.Value.WriteInfo(current as AnnotationSource);
                }
                // Headers are sent before the first entry is written, and isSet keeps this to a
                // single time.
                if (this._feedFormatter != null) {
                    this._state.isSet = true;
                    this._feedFormatter.SetResponseHeaders(context);
                }
            }
            // In compressed mode the item is converted by AnnotationSource.x and its own
            // attributes are cleared; otherwise dictionary stays null.
            object dictionary = null;
            if (context.OutputOptions.Compressed) {
                dictionary = AnnotationSource.x(item, false);
                item.ClearAttr("*");
            }
            if (this._items != null) {
                // Without a converted item, a fresh AnnotationSource gets the item's contents
                // through CopyFrom, with the R flag carried to sM first, and is wrapped in an
                // ItemAccessor.
                if (dictionary as AnnotationSource == null) {
                    AnnotationSource copy = new AnnotationSource();
                    if (item.R()) {
                        copy.sM(true);
                    }
                    copy.CopyFrom(item, false);
                    ItemAccessor accessor = new ItemAccessor(copy);
                    FinallyElement.AppendItem<object, ArrayList>(this._items, accessor, 261, 'ŀ');
                } else {
                    FinallyElement.AppendItem<object, ArrayList>(this._items, dictionary as AnnotationSource, 196, '\u0081');
                }
            }
            {
                // The callback gets the converted item when there is one, otherwise the original,
                // each wrapped in an ItemAccessor.
                if (this._mirorelCallback != null) {
                    MIRORELItem miroRelItem = null;
                    if (dictionary as AnnotationSource == null) {
                        miroRelItem = new ItemAccessor(item);
                    } else {
                        miroRelItem = new ItemAccessor((AnnotationSource)dictionary);
                    }
                    this._mirorelCallback.FireItem(miroRelItem);
                    return;
                }
                // Reached only without a callback; the writer gets the item parameter itself.
                if (this._feedFormatter != null) {
                    this._feedFormatter.WriteEntry(context, item);
                }
            }
        }
    }
    /// <summary>
    /// Ends output. The same setup runs in case no item was ever written, then a pending format
    /// error is written, then the writer completes. With no writer, nothing is written.
    /// </summary>
    public void Flush(FeedContext context) {
        {
            if (!this._state.isSet) {
                if (this._mirorelCallback == null) {
                    this.processInit(context);
                }
                if (this._feedFormatter != null) {
                    this._state.isSet = true;
                    this._feedFormatter.SetResponseHeaders(context);
                }
            }
            // HandleError is called here only with a writer present, so its throw path is not
            // reached from Flush.
            if (this._exception != null && this._feedFormatter != null) {
                this.HandleError(context, this._exception);
            }
            if (this._feedFormatter != null) {
                this._feedFormatter.CompleteWriting(context);
            }
        }
    }
    /// <summary>
    /// Chooses the writer at most once per processor. It does nothing if a writer exists, if there
    /// is no content, or if the format is null or empty. In that last case the RSS fallback below
    /// is skipped too.
    /// </summary>
    private void processInit(FeedContext context) {
        if (this._feedFormatter == null && context.Content != null) {
            object obj = context.OutputOptions.OutputFormat;
            // Names are tried in order. Several map to the same ResponseWriter, and the csv/tsv
            // and phoneinfo/null pairs each share one writer.
            if (obj != null && !ObjectStack.AreStringsEqual<string, string>(obj as string, "", 959, 961)) {
                if (ObjectStack.AreStringsEqual<string, string>(obj as string, "html", 719, 689)) {
                    this._feedFormatter = new HtmlResponseWriter();
                } else {
                    if (ObjectStack.AreStringsEqual<string, string>(obj as string, "json", 431, 465)) {
                        this._feedFormatter = new ResultWriterBase();
                    } else {
                        if (ObjectStack.AreStringsEqual<string, string>(obj as string, "jsonp", 811, 853)) {
                            this._feedFormatter = new JsonResponseWriter();
                        } else {
                            if (ObjectStack.AreStringsEqual<string, string>((string)obj, "atom", 1008, 910)) {
                                this._feedFormatter = new AtomFeedWriter();
                            } else {
                                if (ObjectStack.AreStringsEqual<string, string>((string)obj, "rss", 858, 804)) {
                                    this._feedFormatter = new RssResponseWriter();
                                } else {
                                    if (ObjectStack.AreStringsEqual<string, string>((string)obj, "iqy", 700, 706)) {
                                        this._feedFormatter = new ResponseWriter();
                                    } else {
                                        if (ObjectStack.AreStringsEqual<string, string>(obj as string, "infoxml", 627, 525)) {
                                            this._feedFormatter = new ResponseWriter();
                                        } else {
                                            if (ObjectStack.AreStringsEqual<string, string>((string)obj, "info-j", 800, 862)) {
                                                this._feedFormatter = new ResponseWriter();
                                            } else {
                                                if (ObjectStack.AreStringsEqual<string, string>((string)obj, "raw_response_bytes", 568, 582)) {
                                                    this._feedFormatter = new ResponseWriter();
                                                } else {
                                                    if (ObjectStack.AreStringsEqual<string, string>(obj as string, "console", 794, 868)) {
                                                        this._feedFormatter = new FeedListWriter();
                                                    } else {
                                                        if (ObjectStack.AreStringsEqual<string, string>((string)obj, "dsmetadata", 182, 200)) {
                                                            this._feedFormatter = new EdmxWriter();
                                                        } else {
                                                            if (ObjectStack.AreStringsEqual<string, string>(obj as string, "wsdl", 219, 165)) {
                                                                this._feedFormatter = new ResponseWriter();
                                                            } else {
                                                                if (ObjectStack.AreStringsEqual<string, string>(obj as string, "googlegadgetinfo", 772, 890)) {
                                                                    this._feedFormatter = new ResponseWriter();
                                                                } else {
                                                                    if (ObjectStack.AreStringsEqual<string, string>(obj as string, "csv", 9, 119) || ObjectStack.AreStringsEqual<string, string>(obj as string, "tsv", 732, 674)) {
                                                                        this._feedFormatter = new CsvWriter();
                                                                    } else {
                                                                        if (ObjectStack.AreStringsEqual<string, string>(obj as string, "soap", 732, 674)) {
                                                                            this._feedFormatter = new SoapResponseWriter();
                                                                        } else {
                                                                            if (ObjectStack.AreStringsEqual<string, string>((string)obj, "odata", 20, 106)) {
                                                                                this._feedFormatter = new FeedWriter();
                                                                            } else {
                                                                                if (ObjectStack.AreStringsEqual<string, string>((string)obj, "odata_json", 553, 599)) {
                                                                                    this._feedFormatter = new JsonFeedWriter();
                                                                                } else {
                                                                                    if (ObjectStack.AreStringsEqual<string, string>(obj as string, "dsdefault", 372, 266)) {
                                                                                        this._feedFormatter = new ServiceDocumentWriter();
                                                                                    } else {
                                                                                        if (ObjectStack.AreStringsEqual<string, string>(obj as string, "dsdefault_json", 962, 956)) {
                                                                                            this._feedFormatter = new JsonServiceWriter();
                                                                                        } else {
                                                                                            if (ObjectStack.AreStringsEqual<string, string>(obj as string, "odata_action", 86, 40)) {
                                                                                                this._feedFormatter = new AtomFeedWriter3();
                                                                                            } else {
                                                                                                if (ObjectStack.AreStringsEqual<string, string>(obj as string, "odata_action_json", 329, 311)) {
                                                                                                    this._feedFormatter = new CollectionResponseWriter();
                                                                                                } else {
                                                                                                    if (ObjectStack.AreStringsEqual<string, string>((string)obj, "phone", 958, 960)) {
                                                                                                        this._feedFormatter = new PageFeedWriter();
                                                                                                    } else {
                                                                                                        if (ObjectStack.AreStringsEqual<string, string>(obj as string, "phoneinfo", 946, 972) || ObjectStack.AreStringsEqual<string, string>((string)obj, "null", 416, 478)) {
                                                                                                            this._feedFormatter = new ResponseWriter();
                                                                                                        } else {
                                                                                                            if (ObjectStack.AreStringsEqual<string, string>((string)obj, "sharepoint", 48, 78)) {
                                                                                                                this._feedFormatter = new BdcModelBuilder();
                                                                                                            } else {
                                                                                                                // A name matching none of the built-in ones is
                                                                                                                // requested from the context as a custom formatter.
                                                                                                                if ((obj as string).Equals("swagger")) {
                                                                                                                    this._feedFormatter = new SwaggerDefinitionWriter();
                                                                                                                } else {
                                                                                                                    MIRORELFeedFormatter miroRelFeedFormatter = null;
                                                                                                                    // Any exception from the lookup or the cast is
                                                                                                                    // swallowed, so a failing or wrong-typed formatter
                                                                                                                    // is treated as missing.
                                                                                                                    try {
                                                                                                                        miroRelFeedFormatter = (MIRORELFeedFormatter)context.GetFeedFormatter((string)obj);
                                                                                                                    } catch (Exception) {
                                                                                                                    }
                                                                                                                    if (miroRelFeedFormatter != null) {
                                                                                                                        this._feedFormatter = new FormattedFeedWriter(miroRelFeedFormatter);
                                                                                                                    } else {
                                                                                                                        // The error is stored rather than thrown; Flush
                                                                                                                        // later reports it through the RSS writer chosen
                                                                                                                        // below.
                                                                                                                        this._exception = new MIRORELException("format", "Feed formatter " + (string)obj + " could not be found. Using rss to report error.");
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached only after a failed custom lookup. OutputFormat is rewritten to rss,
                // e.g. format "xyz" ends as rss with a stored error.
                if (this._feedFormatter == null) {
                    this._feedFormatter = new RssResponseWriter();
                    context.OutputOptions.OutputFormat = "rss";
                }
                // Runs after the fallback rewrite, so any read of OutputFormat sees rss rather
                // than the missing name.
                StringUtil.SetContentType(context);
            }
        }
    }
    /// <summary>
    /// Writes the error through the writer when one can be set up. Otherwise the exception is
    /// thrown to the caller, as in callback mode or with an empty format.
    /// </summary>
    public void HandleError(FeedContext context, MIRORELException e) {
        {
            if (!this._state.isSet) {
                if (this._mirorelCallback == null) {
                    this.processInit(context);
                }
                if (this._feedFormatter != null) {
                    this._state.isSet = true;
                    this._feedFormatter.SetResponseHeaders(context);
                }
            }
            if (this._feedFormatter != null) {
                this._feedFormatter.WriteError(context, e);
                return;
            }
            throw e;
        }
    }
    /// <summary>
    /// Forwards to WriteItem, so metadata entries follow the same list, callback and writer
    /// routing.
    /// </summary>
    void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
    {
        WriteItem(context, item);
    }
}
}
