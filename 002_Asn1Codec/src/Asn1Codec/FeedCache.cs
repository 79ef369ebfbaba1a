/*
 * Keeps a list of feed records in which element 0 is the channel element and the later elements
 * are items. It fills the list by running a store against a request context, can merge it with a
 * feed file written earlier, and writes the result back as an RSS file. Each constructor picks the
 * store: one created from a name and file, an opened resource, or an invoker wrapped around an
 * operation. Merge pushes the cache itself as the context's operation before running the store,
 * and WriteEntry appends clones of nodes to the list. LoadCache reads the file named by FileName
 * through FileFeedReader, again with this object as the operation. WriteFeedFile then serializes a
 * list whose element 0 is the channel.
 */
namespace Asn1Codec {
    using System;
    using System.Collections;
    using System.IO;
    using MelmeTro;

    internal sealed class FeedCache : DateBound {
        /// <summary>
        /// Set by LoadCache to the cache file's last-write time, formatted with the "r" (RFC 1123)
        /// pattern; it is left unchanged when the file cannot be accessed.
        /// </summary>
        public string CachedDate;
        public string FileName = null;
        /// <summary>
        /// Only ModeFile (1) makes LoadCache read the cache file; ModeDefault (0) skips the file
        /// entirely.
        /// </summary>
        public int CacheMode = ModeDefault;
        /// <summary>
        /// Passed to IsSameItem as keyExists, so links are compared only when this is true; during
        /// the idle merge it also decides whether a link is copied into the remembered stub.
        /// </summary>
        public bool MatchByLink = false;

        /// <summary>
        /// Index 0 holds the channel element and indexes 1 and up hold the items; the idle merge
        /// replaces this list more than once.
        /// </summary>
        private ObjectStack2 records = new ObjectStack2();

        /// <summary>
        /// Selects Merge's path: StateIdle (0) merges with the cache file, StateDefault (1) and
        /// StateReplace (3) run the store, and StateAppend (2) only loads the cache.
        /// </summary>
        public int State = StateDefault;
        public FeedElement lastItem = null;
        public int itemIndex = 0;

        private string location = "";
        /// <summary>
        /// When true, LoadCache adds a query string built from the context's result item to the
        /// location, and Merge neither pushes nor pops an empty input element.
        /// </summary>
        public bool isKeyed = false;

        /// <summary>
        /// During the idle merge this holds the freshly fetched records while the cache file is
        /// loaded into records.
        /// </summary>
        private ObjectStack2 cachedRecords = new ObjectStack2();
        private StoreBase source = null;

        public FeedCache(string name, string file) {
            object o;

            this.location = file;

            o = Utilities2.CreateStore(name, file);
            this.source = (StoreBase)o;
        }

        public  FeedCache(RequestContext c, string name, string file) {
            object o;

            this.location = file;

            o = Utilities2.OpenResource(c, name, file);
            this.source = (StoreBase)o;
        }

        /// <summary>
        /// Wraps the operation in an OperationInvoker and uses that as the store; location keeps
        /// its initial value.
        /// </summary>
        public FeedCache(RequestContext c, string name, MelmeTro.MIRORELOperation op) {
            object o;

            o = new OperationInvoker(op);
            this.source = (StoreBase)o;
        }
        /// <summary>
        /// Guids decide the result when both items have one. Otherwise links are compared, but only
        /// when both are strings and keyExists is true; every other case is false. Example: guids
        /// "a" and null with equal links give true when keyExists is true and false when it is
        /// false.
        /// </summary>
        private bool IsSameItem(FeedElement first, FeedElement second, bool keyExists) {
            object guid1, guid2, link1, link2;

            guid1 = first.ResolveValue("rss:guid", false);
            guid2 = second.ResolveValue("rss:guid", false);

            link1 = first.ResolveValue("rss:link", false);
            link2 = second.ResolveValue("rss:link", false);

            if ((string)guid1 != null && (string)guid2 != null)
                return string.Equals((string)guid1, (string)guid2);
            else if ((string)link1 != null && link2 is string && keyExists)
                return string.Equals((string)link1, (string)link2);

            return false;
        }

        /// <summary>
        /// The context argument is not used.
        /// </summary>
        public void WriteEntry(RequestContext c, FeedElement node) {
            object o;

            // The item is pushed as the result of FeedElement.CloneItem, not as the node that was passed
            // in.
            o = FeedElement.CloneItem(node, false);
            this.records.Push((FeedElement)o);
        }

        /// <summary>
        /// Returns the live list, so any change the caller makes affects this cache.
        /// </summary>
        public ObjectStack2 GetItems() {
            return records;
        }

        /// <summary>
        /// Uses a new, empty FeedElement as the related record.
        /// </summary>
        public void Merge(RequestContext c) {
            Merge(c, new FeedElement());
        }

        /// <summary>
        /// The store runs only for the idle, default and replace states; append only loads the
        /// cache. After the store runs, the idle state merges the fresh records with the cache
        /// file. When FileName is set, the default, replace and idle states end by writing a file.
        /// </summary>
        public void Merge(RequestContext c, FeedElement relatedRecord) {
            if (this.State == StateIdle || this.State == StateDefault || this.State == StateReplace) {
                object statusObj;
                statusObj = new FeedElement();

                // The pushes made here are undone in the finally block below; the empty input
                // pushed for unkeyed caches is matched by PopResultItem.
                c.PushSource((FeedElement)statusObj);
                c.PushItem(relatedRecord);

                try {
                    if (!this.isKeyed)
                        c.PushInput(new FeedElement());
                    c.PushOperation(this);

                    // The store runs while this cache is the context's current operation.
                    this.source.Execute(c, false);

                    // In the replace state, an empty fetch falls back to the cache file. In all
                    // other cases relatedRecord becomes element 0, so the fresh list always has a
                    // channel entry, which the idle merge below reads.
                    if (this.State == StateReplace && this.records.GetCount() <= 0) {
                        this.LoadCache(c);
                    } else {
                        records.InsertItem(relatedRecord, 0);
                    }
                } finally {
                    c.PopOperationSafe();
                    c.PopSource();
                    c.PopItem();

                    if (!this.isKeyed)
                        c.PopResultItem();
                }
            } else if (this.State == StateAppend) {
                // The append state never runs the store; it only adds what the cache file holds.
                this.LoadCache(c);
            }

            ObjectStack2 oldFeed = null;
            // Idle merge: the fresh list moves to cachedRecords and the file's contents move to
            // oldFeed. records then restarts with only the fresh channel and collects fresh items
            // that the file does not yet hold.
            if (this.State == StateIdle) {
                this.cachedRecords = this.records;

                this.records = new ObjectStack2();
                this.LoadCache(c);

                oldFeed = this.records;
                this.records = new ObjectStack2();

                this.records.InsertItem(this.cachedRecords.GetAt(0), 0);

                // oldFeed's first element, its channel, is replaced by a new element whose
                // rss:treatas attribute is set.
                object statusObj = new FeedElement();
                ((FeedElement)statusObj).SetAttribute("rss:treatas", "");
                if (oldFeed.GetCount() > 0)
                    oldFeed.RemoveAt(0);
                oldFeed.InsertItem((FeedElement)statusObj, 0);

                // Each fresh item i is searched for in oldFeed forward from index i, then backward
                // from i-1 down to 1.
                for (int i = 1; i < this.cachedRecords.GetCount(); i++) {
                    FeedElement theNode;
                    bool found;
                    int k;

                    theNode = (FeedElement)this.cachedRecords.GetAt(i);
                    found = false;

                    for (k = i; k < oldFeed.GetCount(); k++) {
                        if (this.IsSameItem(theNode, (FeedElement)oldFeed.GetAt(k), this.MatchByLink)) {
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        // The bound check also limits the backward search. Example: with i = 5 and
                        // an oldFeed of 2 elements, k starts at 4, fails k < 2, and the backward
                        // search is skipped.
                        for (k = i - 1; k >= 1 && k < oldFeed.GetCount(); k--) {
                            if (this.IsSameItem(theNode, (FeedElement)oldFeed.GetAt(k), this.MatchByLink)) {
                                found = true;
                                break;
                            }
                        }
                    }
                    // An unmatched item counts as new. It is added to records, and a stub holding
                    // its guid, plus its link when MatchByLink is set, is appended to oldFeed. A
                    // stub is added only if it got at least one value.
                    if (!found) {
                        this.records.Add(theNode);

                        object feed;

                        feed = new FeedElement();
                        bool valid = false;
                        if (theNode.GetValue("rss:guid") != null) {
                            ((FeedElement)feed).SetAttributeValue("rss:guid", theNode.GetValue("rss:guid"));
                            valid = true;
                        }
                        if (theNode.GetValue("rss:link") != null && this.MatchByLink) {
                            ((FeedElement)feed).SetAttributeValue("rss:link", theNode.GetValue("rss:link"));
                            valid = true;
                        }
                        if (valid) {
                            oldFeed.Add((FeedElement)feed);
                        }
                    }
                }
            }

            // The default and replace states write the full record list. The idle state writes
            // oldFeed, the file's list plus stubs for the new items, not the new-only records. The
            // append state writes nothing.
            if (this.FileName != null) {
                if (this.State == StateDefault || this.State == StateReplace) {
                    WriteFeedFile(c, this.records, this.FileName);
                } else if (this.State == StateIdle) {
                    WriteFeedFile(c, oldFeed, this.FileName);
                }
            }
        }

        /// <summary>
        /// An empty query string returns the URL unchanged; otherwise the query is joined to it
        /// with "?".
        /// </summary>
        private string BuildUrl(string url, FeedElement item) {
            IComparable v1, v2;
            
            v1 = url;
            v2 = Utilities2.BuildQueryString(item);

            if (string.Equals((string)v2, ""))
                return (string)v1;
            else
                return (string)v1 + "?" + v2;
        }
        /// <summary>
        /// Any exception thrown by GetAt produces null instead of being passed on.
        /// </summary>
        public FeedElement GetItem(int i) {
            try {
                return (FeedElement)this.records.GetAt(i);
            } catch (Exception ex) {
                return null;
            }
        }

        public int GetCount() {
            return records.GetCount();
        }

        /// <summary>
        /// Has an effect only in ModeFile. In that mode a null FileName throws, and an inaccessible
        /// file leaves records and CachedDate unchanged.
        /// </summary>
        private void LoadCache(RequestContext c) {
            if (this.isKeyed) {
                Utilities2.ToPlainString(this.BuildUrl(this.location, c.PeekResultItem()));
            } else {
                Utilities2.ToPlainString(this.location);
            }

            if (this.CacheMode == ModeFile) {
                object stateObj, o, tagObj;

                if (this.FileName == null) {
                    throw new MIRORELException("mirorel:cache", "A file name should be specified to use feed caching.");
                }

                stateObj = new FileItem(this.FileName);
                if (((FileItem)stateObj).IsAccessible()) {
                    // Builds a DateTime from the file's last-write ticks and formats it with "r".
                    this.CachedDate = new DateTime(((FileItem)stateObj).GetLastWriteTicks()).ToString("r");

                    try {
                        o = c.CreateItem();
                        tagObj = new FeedElement();

                        c.PushItem((FeedElement)tagObj);
                        c.PushSource((FeedElement)o);
                        c.PushOperation(this);

                        string file = FileName;
                        if (StringIndexer.N<string, string>(file, "://", 512, 624) == -1)
                            file = "file://" + file;
                        StoreBase thbFile = new FileFeedReader(file, true);
                        ((FileFeedReader)thbFile).ReadAndSend(c, false);
                        // The item element pushed for the read is inserted at index 0 afterwards,
                        // ahead of everything the reader added.
                        this.records.InsertAt(0, (FeedElement)tagObj);
                    } finally {
                        c.PopItem();
                        c.PopSource();
                        c.PopOperationSafe();
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty list returns before the file name is checked. Element 0 is written as
        /// the channel, with its mirorel:cached_date attribute set, and elements 1 and up are
        /// written as entries. An IOException is wrapped as mirorel:cache. The writer is always
        /// completed and the stream closed, and any error from closing is ignored.
        /// </summary>
        public static void WriteFeedFile(RequestContext c, ObjectStack2 records, String file) {
            string currentDate;
            OutputStream stream = null;
            RssWriter cache = null;

            if (records == null || records.GetCount() <= 0) {
                return;
            }

            if (file == null) {
                throw new MIRORELException("mirorel:cache", "A file name should be specified to use feed caching.");
            }

            FeedElement channel = (FeedElement)records.GetAt(0);
            currentDate = DistinguishedNameWrapper.GetCurrentTime(651, '\u02C3').ToString("r");
            object rfServ = c.GetService("file.service");

            try {
                channel.SetAttribute("mirorel:cached_date", "" + currentDate);

                // The file is opened through the context's "file.service" with mode "wf".
                stream = (OutputStream)((MIRORELFileService)rfServ).Open(file, "wf", true);
                cache = new RssWriter();
                cache.feedElement = channel;
                cache.responseStream = stream;
                for (int i = 1; i < records.GetCount(); i++) {
                    cache.WriteEntry(null, (FeedElement)records.GetAt(i));
                }
            } catch (IOException e) {
                throw new MIRORELException("mirorel:cache", "Failed to cache the feed due to the following error. " + MimeCodecException.GetExceptionText(e));
            } catch (MIRORELException e) {
                // An MIRORELException raised while writing goes into the output as an error element
                // and is not thrown again; the channel is still ended below.
                if (cache != null)
                    cache.WriteError(null, e);
            } finally {
                if (cache != null)
                    cache.CompleteWriting(null);
                if (stream != null) {
                    try {
                        stream.Close();
                    } catch (Exception ex) {
                    }
                }
            }
        }

        public static int ModeFile = 1;
        public static int StateDefault = 1;
        public static int StateAppend = 2;
        public static int StateReplace = 3;
        /// <summary>
        /// StateIdle is 0, the state that merges the fresh records with the cache file.
        /// </summary>
        public static int StateIdle = 0;
        public static int ModeDefault = 0;
    }
}
