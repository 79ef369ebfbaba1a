/*
 * Implements the call keyword of a template language, either by running it against a
 * RequestContext or by emitting equivalent source code. The constructor reads the element's
 * attributes into FormatTemplate expressions and checks which combinations are allowed. Run then
 * drives one execution. InitializeOperation resolves the operation, fills connection settings,
 * paging state and feed cache keys, and pushes scope items onto the context. The operation runs,
 * or a cached source is read. ApplySchema filters the items by page and passes them to WriteItem,
 * which runs the first, child, formatted-output and finally steps for each item. HandleException
 * sends errors to catch elements and stores any unhandled one in PendingException. Run's finally
 * block undoes each push recorded in the Uses flags and rethrows the pending error.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Summary description for MIRORELCallKeyWord
    /// </summary>
    internal sealed class CallKeyword : KeywordBase, CallHandler, ISchemaApplier
    {
        /// <summary>
        /// Catch elements collected by RegisterChild. HandleException tries them in registration
        /// order, and GenerateDefaultCode compiles them in the same order.
        /// </summary>
        protected internal ObjectList exceptionHandlers;
        protected internal FormatTemplate ReturnExpression;
        protected internal FormatTemplate PageExpression;
        protected internal FormatTemplate PageSizeExpression;
        /// <summary>
        /// InitializeOperation resets this to false at the start of each run, and ApplySchema sets
        /// it to true when the first item arrives. Run reads it after the operation to choose
        /// between ExecuteLast and ExecuteElse, so an operation that yields zero items runs the
        /// else branch.
        /// </summary>
        protected internal bool IsCompleted;
        protected internal AttributeItem InputReference;
        protected internal FormatTemplate InputExpression;
        protected internal AttributeItem OutputReference;
        protected internal FormatTemplate MetaExpression;
        protected internal FormatTemplate HttpMethodExpression;
        /// <summary>
        /// The element this keyword was built from. It supplies the depth, the document values, the
        /// child list walked by ExecuteChildren and GenerateDefaultCode, and the location attached
        /// to every LocatedMirorelException thrown here.
        /// </summary>
        protected internal XmlElementNode Owner;
        protected internal AttributeItem OutputMeta;
        protected internal AttributeItem OutputRefName;
        protected internal AttributeItem ItemBag;
        protected internal FormatTemplate OutExpression;
        public FormatTemplate OperationExpression;
        protected internal FormatTemplate HttpHeadersExpression;
        protected internal FormatTemplate PasswordExpression;
        /// <summary>
        /// Each Uses flag records that InitializeOperation made the matching push: handler, output,
        /// meta or input. Run's finally block pops only the scopes whose flag is set.
        /// InitializeOperation clears all four flags before doing anything that can throw, so a
        /// failed run never pops a scope it did not push.
        /// </summary>
        protected internal bool UsesScope;
        protected internal bool UsesInputReference;
        protected internal bool UsesOutputReference;
        protected internal bool UsesItemScope;

        /// <summary>
        /// Contains username.
        /// </summary>
        protected internal FormatTemplate UserExpression;

        /// <summary>
        /// Contains authentication token.
        /// </summary>
        protected internal FormatTemplate AuthTokenExpression;

        /// <summary>
        /// Raw comma-separated text from the ignoreprefix attribute. InitializeOperation splits it
        /// on commas and stores the parts as ItemBag's values only when at least one token results.
        /// </summary>
        private string ignorePrefix;
        /// <summary>
        /// OutputPath and OutputName hold the unique item names generated in InitializeOperation
        /// from MetaKey and OutputKey. Run's finally block hands each non-null one to GetItems().g.
        /// </summary>
        protected internal string OutputPath = null;
        protected internal string OutputName = null;
        protected internal FormatTemplate AuthTypeExpression = null;
        protected internal FinallyElement FinallyNode = null;
        /// <summary>
        /// Set only through SetEmitFlag. ExecuteChildren reads it to decide whether to call
        /// ProcessWithBaseHandler after the children run, and the three code generators write its
        /// value into the emitted call.
        /// </summary>
        private bool emitFlag = false;
        /// <summary>
        /// When non-null, ApplySchema routes items to SaveFeed instead of WriteItem, and
        /// InitializeOperation defaults FeedName to "feed". At the end of Run, the computed
        /// FeedCacheKey is stored under this name in MagicAttributes and ItemBag is replayed once
        /// through ApplySchema.
        /// </summary>
        public string CacheKey = null;
        /// <summary>
        /// True after Run has replayed ItemBag for a CacheKey. While set, SaveFeed does nothing and
        /// ApplySchema writes items instead of saving them. InitializeOperation resets it at the
        /// start of each run.
        /// </summary>
        protected internal bool CacheHit = false;
        protected internal KeywordBase ElseNode = null;
        /// <summary>
        /// False until WriteItem has handled its first item. WriteItem uses it to run the first
        /// block exactly once and to give that item an empty separator.
        /// </summary>
        protected internal bool SeparatorWritten = false;
        protected internal string FeedName = null;
        protected internal FirstElement FirstNode = null;
        protected internal ContentProvider Formatter = null;
        protected internal FormatTemplate FormatExpression = null;
        /// <summary>
        /// Read in Run and SaveFeed. When true, Run does not call Hj on the operation, and the
        /// feed-saving conditions treat the call as not paged.
        /// </summary>
        protected internal bool IsItemMode = false;
        /// <summary>
        /// Counts the items seen by ApplySchema in the current run, starting from 0. Because
        /// ApplySchema increments before testing, the first item has index 1; that index is written
        /// to the _index magic attribute.
        /// </summary>
        protected internal int ItemIndex = 0;
        protected internal LastKeyword LastNode = null;
        /// <summary>
        /// Copied from Owner.Depth in the constructor and passed to SetStatusCode by Execute before
        /// each run.
        /// </summary>
        protected internal int IndentLevel = 1;
        /// <summary>
        /// Attribute bag holding the keyword's own values: _op (set per run), _index and _separator
        /// (set per item), and the feed cache key under CacheKey. InitializeOperation adds it as
        /// the first parent of ItemBag.
        /// </summary>
        protected internal AttributeItem MagicAttributes = new AttributeItem("mirorel:call magicattrs");
        /// <summary>
        /// MetaKey and OutputKey are the base names passed to GenerateUniqueName when
        /// InitializeOperation creates OutputPath and OutputName.
        /// </summary>
        public string MetaKey = "_meta";
        public FeedCallBase CurrentOperation = null;
        protected internal string LastItemPath = null;
        public string OutputKey = "_out";
        /// <summary>
        /// PageNumber and PageSize define the window ApplySchema lets through. PageSize stays -1
        /// until paging sets it, and InitializeOperation does not reset either field, so a run that
        /// skips the page-size assignments keeps the values left by the previous run.
        /// </summary>
        protected internal int PageNumber = 1;
        protected internal int PageSize = -1;
        protected internal bool IsPaged = false;
        /// <summary>
        /// Error waiting to be rethrown, set by HandleException. WriteItem rethrows and clears it
        /// at the end of each item, and Run's finally block rethrows it after all cleanup. While it
        /// is set, Run skips the last/else blocks and the feed cache save.
        /// </summary>
        protected internal NamedException PendingException = null;
        protected internal StreamWrapper Writer = null;
        /// <summary>
        /// Created in InitializeOperation whenever FeedName is set or paging is on. These are the
        /// same cases in which SaveFeed can proceed, so SaveFeed never meets a null list when its
        /// guard passes.
        /// </summary>
        protected internal ObjectList FeedItems = null;
        /// <summary>
        /// Key under which SaveFeedCache stores FeedItems in the globals and _feeds items. It is
        /// built in InitializeOperation from FeedName, the evaluated operation and a query string.
        /// </summary>
        protected internal string FeedCacheKey = null;
        /// <summary>
        /// Value of context.response.p captured before the auth token may replace it. Run's finally
        /// block writes it back, so the token applies only for the duration of this call.
        /// </summary>
        private string savedAuthToken = null;
        /// <summary>
        /// Reused for every run. InitializeOperation fills in the fields whose expressions are
        /// present and passes the object to context.q. Run's finally block passes it to context.o
        /// when its Password has been set.
        /// </summary>
        private ConnectionSettings2 connectionSettings = new ConnectionSettings2();
        private FormatTemplate separatorExpression = null;
        private string documentBase = null;
        private string documentSource = null;
        private FormatTemplate proxyHostExpression = null;
        private FormatTemplate proxyPortExpression = null;
        private FormatTemplate proxyUserExpression = null;
        private FormatTemplate proxyPasswordExpression = null;
        private FormatTemplate proxyAuthTypeExpression = null;
        private FormatTemplate proxySslTypeExpression = null;

        /// <summary>
        /// When set, each of these delegates takes precedence over the node-based behaviour in
        /// ExecuteFirst, ExecuteLast, ExecuteElse, ExecuteChildren and HandleException
        /// respectively.
        /// </summary>
        private ChildAction firstAction = null;
        private ChildAction lastAction = null;
        private ChildAction elseAction = null;
        private ChildAction childrenAction = null;
        private ExceptionDelegate exceptionAction = null;

        /// <summary>
        /// Reads every attribute of the element into an expression or setting, then enforces the
        /// cross-attribute rules. Any violation throws a LocatedMirorelException at the element's
        /// location, so a bad element fails when the keyword is built rather than when it runs.
        /// </summary>
        public CallKeyword(XmlElementNode element)
        {
            IsCompleted = false;
            Owner = element;
            IndentLevel = Owner.Depth;
            documentBase = Owner.Document.bnl;
            documentSource = Owner.Document.x;
            exceptionHandlers = new ObjectList();

            // The meta output defaults to the name "_meta". MetaExpression is therefore non-null
            // even without a meta attribute, and InitializeOperation and Run always publish an
            // output meta item.
            this.MetaExpression = new FormatTemplate("_meta", Owner);

            ListEnumerator attributes = element.Attributes.CreateReader();
            bool flag;
            while (attributes.HasMore())
            {
                XmlAttributeNode attribute = (XmlAttributeNode)attributes.NextItem();
                string name = attribute.GetLocalName();

                string value = attribute.GetValue();

                ParseState target;

                // An attribute with an empty value is skipped entirely, so even an unknown name
                // does not raise the unknown-parameter error when its value is empty.
                flag = !StringHelpers2.IsNullOrEmpty(value);
                if (flag)
                {
                    // Any name that starts with "op" after lowercasing selects the operation. For
                    // example, "op", "OP" and "operation" all set OperationExpression.
                    flag = !name.ToLower().StartsWith("op");
                    if (!flag)
                    {
                        OperationExpression = new FormatTemplate(value, Owner);
                    }
                    else
                    {
                        // The remaining names are each tested with StringUtil.n against one or two
                        // spellings in a fixed order, and the first branch that reports a match
                        // takes the value.
                        flag = !StringUtil.n(name, "in") && !StringUtil.n(name, "input");
                        if (!flag)
                        {
                            this.InputExpression = new FormatTemplate(value, Owner);
                        }
                        else
                        {
                            flag = !StringUtil.n(name, "out") && !StringUtil.n(name, "output");
                            if (!flag)
                            {
                                OutExpression = new FormatTemplate(value, Owner);
                            }
                            else
                            {
                                flag = !StringUtil.n(name, "meta");
                                if (!flag)
                                {
                                    this.MetaExpression = new FormatTemplate(value, Owner);
                                }
                                else
                                {
                                    flag = !StringUtil.n(name, "return") && !StringUtil.n(name, "diff");
                                    if (!flag)
                                    {
                                        ReturnExpression = new FormatTemplate(value, Owner);
                                    }
                                    else
                                    {
                                        flag = !StringUtil.n(name, "format");
                                        if (!flag)
                                        {
                                            this.FormatExpression = new FormatTemplate(value, Owner);
                                        }
                                        else
                                        {
                                            flag = !StringUtil.n(name, "cache") && !StringUtil.n(name, "save");
                                            if (!flag)
                                            {
                                                // The cache/save value must parse to a ParseState
                                                // that is neither nested nor complete. Otherwise the
                                                // element is rejected, and only the parsed
                                                // ElementValue is kept as FeedName.
                                                target = StringHelpers2.ParseUri(value);
                                                flag = target != null && !target.IsNested && !target.IsComplete;
                                                if (!flag)
                                                {
                                                    throw new LocatedMirorelException("mirorel:call", "Invalid attribute name in feed parameter of mirorel:call. Name used :" + value, Owner);
                                                }
                                                FeedName = target.ElementValue;
                                            }
                                            else
                                            {
                                                flag = !StringUtil.n(name, "page");
                                                if (!flag)
                                                {
                                                    PageExpression = new FormatTemplate(value, Owner);
                                                }
                                                else
                                                {
                                                    flag = !StringUtil.n(name, "ignoreprefix");
                                                    if (!flag)
                                                    {
                                                        ignorePrefix = value;
                                                    }
                                                    else
                                                    {
                                                        flag = !StringUtil.n(name, "user");
                                                        if (!flag)
                                                        {
                                                            UserExpression = new FormatTemplate(value, Owner);
                                                        }
                                                        else
                                                        {
                                                            flag = !StringUtil.n(name, "authtoken");
                                                            if (!flag)
                                                            {
                                                                AuthTokenExpression = new FormatTemplate(value, Owner);
                                                            }
                                                            else
                                                            {
                                                                flag = !StringUtil.n(name, "httpMethod");
                                                                if (!flag)
                                                                {
                                                                    HttpMethodExpression = new FormatTemplate(value, Owner);
                                                                }
                                                                else
                                                                {
                                                                    flag = !StringUtil.n(name, "password");
                                                                    if (!flag)
                                                                    {
                                                                        PasswordExpression = new FormatTemplate(value, Owner);
                                                                    }
                                                                    else
                                                                    {
                                                                        // Unlike the "op" test, this prefix test is applied
                                                                        // to the name as written, without lowercasing, so
                                                                        // for example "separator" matches but "Separator"
                                                                        // does not.
                                                                        flag = !name.StartsWith("sep");
                                                                        if (!flag)
                                                                        {
                                                                            separatorExpression = new FormatTemplate(value, Owner);
                                                                        }
                                                                        else
                                                                        {
                                                                            flag = !StringUtil.n(name, "http_headers");
                                                                            if (!flag)
                                                                            {
                                                                                HttpHeadersExpression = new FormatTemplate(value, Owner);
                                                                            }
                                                                            else
                                                                            {
                                                                                flag = !StringUtil.n(name, "authtype");
                                                                                if (!flag)
                                                                                {
                                                                                    AuthTypeExpression = new FormatTemplate(value, Owner);
                                                                                    // A literal auth type must be basic or digest. A
                                                                                    // deferred expression cannot be checked yet, so it
                                                                                    // is accepted here and checked again after
                                                                                    // evaluation in InitializeOperation.
                                                                                    flag = AuthTypeExpression.IsDeferred() || StringUtil.n(value, "basic") || StringUtil.n(value, "digest");

                                                                                    if (!flag)
                                                                                    {

                                                                                        throw new LocatedMirorelException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Owner);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    flag = !StringUtil.n(name, "pagesize");
                                                                                    if (!flag)
                                                                                    {
                                                                                        this.PageSizeExpression = new FormatTemplate(value, Owner);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        flag = !StringUtil.n(name, "item");
                                                                                        if (!flag)
                                                                                        {
                                                                                            // The item attribute sets both input and output to
                                                                                            // the same value, and it is refused when in or out
                                                                                            // appeared earlier in the list. The check depends on
                                                                                            // order: with item first and in second, the later in
                                                                                            // attribute replaces InputExpression without an
                                                                                            // error.
                                                                                            flag = this.InputExpression == null && OutExpression == null;
                                                                                            if (!flag)
                                                                                            {
                                                                                                throw new LocatedMirorelException("mirorel:call", "Either parameters in & out or parameter item can be specified, not both.", Owner);
                                                                                            }
                                                                                            this.InputExpression = new FormatTemplate(value, Owner);
                                                                                            OutExpression = new FormatTemplate(value, Owner);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            flag = !StringUtil.n(name, "proxyHost");
                                                                                            if (!flag)
                                                                                            {
                                                                                                proxyHostExpression = new FormatTemplate(value, Owner);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                flag = !StringUtil.n(name, "proxyPort");
                                                                                                if (!flag)
                                                                                                {
                                                                                                    proxyPortExpression = new FormatTemplate(value, Owner);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    flag = !StringUtil.n(name, "proxyuser");
                                                                                                    if (!flag)
                                                                                                    {
                                                                                                        proxyUserExpression = new FormatTemplate(value, Owner);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        flag = !StringUtil.n(name, "proxyPassword");
                                                                                                        if (!flag)
                                                                                                        {
                                                                                                            proxyPasswordExpression = new FormatTemplate(value, Owner);
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            flag = !StringUtil.n(name, "proxyAuthType");
                                                                                                            if (!flag)
                                                                                                            {
                                                                                                                proxyAuthTypeExpression = new FormatTemplate(value, Owner);
                                                                                                                // Same rule as for authtype: literal proxy auth
                                                                                                                // types must be basic or digest, and deferred ones
                                                                                                                // are checked again when InitializeOperation
                                                                                                                // evaluates them.
                                                                                                                flag = proxyAuthTypeExpression.IsDeferred() || StringUtil.n(value, "basic") || StringUtil.n(value, "digest");

                                                                                                                if (!flag)
                                                                                                                {

                                                                                                                    throw new LocatedMirorelException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Owner);
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                flag = !StringUtil.n(name, "proxySSLType");
                                                                                                                if (!flag)
                                                                                                                {
                                                                                                                    proxySslTypeExpression = new FormatTemplate(value, Owner);
                                                                                                                    // The value is lowercased and tested by prefix. For
                                                                                                                    // example, "Automatic" passes because it starts with
                                                                                                                    // "auto", and "TunnelMode" passes because it starts
                                                                                                                    // with "tunnel".
                                                                                                                    value = value.ToLower();
                                                                                                                    flag = proxySslTypeExpression.IsDeferred() || value.StartsWith("auto") || value.StartsWith("always") || value.StartsWith("never") || value.StartsWith("tunnel");
                                                                                                                    if (!flag)
                                                                                                                    {

                                                                                                                        throw new LocatedMirorelException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Owner);
                                                                                                                    }
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    // Any non-empty attribute whose name matched none of
                                                                                                                    // the branches above ends here.
                                                                                                                    throw new LocatedMirorelException("mirorel:call", "Unknown keyword parameter " + name + ".", Owner);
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

            // CurrentOperation is still null at this point because of its field initializer, so in
            // effect an op attribute with a non-empty value is required.
            flag = CurrentOperation != null || OperationExpression != null;
            if (!flag)
            {
                throw new LocatedMirorelException("mirorel:call", "The parameter op must be specified.", Owner);
            }
            // An httpMethod attribute is accepted only together with an input attribute (in, input
            // or item).
            flag = HttpMethodExpression == null || this.InputExpression != null;
            if (!flag)
            {
                throw new LocatedMirorelException("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", Owner);
            }
            // The user, password and authtype attributes must be supplied all together or not at
            // all. For example, user plus password without authtype is rejected.
            flag = UserExpression == null && PasswordExpression == null && AuthTypeExpression == null || UserExpression != null && PasswordExpression != null && AuthTypeExpression != null;
            if (!flag)
            {
                throw new LocatedMirorelException("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", Owner);
            }
            // The same all-or-none rule applies to proxyuser, proxyPassword and proxyAuthType.
            flag = proxyUserExpression == null && proxyPasswordExpression == null && proxyAuthTypeExpression == null || proxyUserExpression != null && proxyPasswordExpression != null && proxyAuthTypeExpression != null;
            if (!flag)
            {
                throw new LocatedMirorelException("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", Owner);
            }
        }

        /// <summary>
        /// Appends the current meta item to FeedItems when the run is building a feed or a page and
        /// no cache replay is in progress.
        /// </summary>
        protected internal void SaveFeed(RequestContext context)
        {
            AttributeItem item;
            // The save is skipped when there is no feed name and paging is either off or in item
            // mode, or when CacheHit is set. Otherwise it proceeds whenever FeedName is set, or
            // paging is on outside item mode.
            bool flag = FeedName == null && (!IsPaged || IsItemMode) || CacheHit;

            if (!flag)
            {
                // On the first save, when the list is still empty, a copy of context.m() is
                // inserted at position 0, so that entry always comes before the per-item copies.
                flag = !(FeedItems.GetCount() == 0);
                if (!flag)
                {
                    item = new AttributeItem("mirorel:call saved feed - meta");
                    item.CopyFrom(context.m(), false);
                    FeedItems.InsertAt(0, item);
                }

                // Copies PeekMeta into a fresh AttributeItem and appends it. Any exception from
                // this step is discarded, so a failure to record one item does not interrupt the
                // run.
                try
                {
                    item = new AttributeItem("mirorel:call saved_feed");
                    item.CopyFrom(context.PeekMeta(), false);
                    FeedItems.Add(item);

                }
                catch (System.Exception)
                {
                }
            }
        }

        public void SetEmitFlag(bool value)
        {
            this.emitFlag = value;
        }

        /// <summary>
        /// Writes the formatter's header-style output for the current meta item. It runs only when
        /// both a formatter and a writer exist, and Run calls it right after InitializeOperation,
        /// before any item is produced.
        /// </summary>
        protected internal void WriteOutput(RequestContext context)
        {
            AttributeItem meta;
            string text;

            bool flag = Formatter == null || Writer == null;

            if (!flag)
            {
                meta = context.m();
                // The operation name is exposed to the formatter as the "operation" attribute,
                // taken from _op. The finally block clears it again, whether or not formatting
                // succeeds.
                meta.ReplaceAttr("operation", MagicAttributes.FindFirstValue("_op", true));
                try
                {
                    // The text produced by Formatter.cb is converted with ByteConverter.y and
                    // written only when it is non-empty. An IOException is rethrown as a
                    // NamedException carrying the formatted cause.
                    text = Formatter.cb(new RssItem(context.m()), null);
                    flag = StringHelpers2.IsNullOrEmpty(text);
                    if (!flag)
                    {
                        Writer.Write(ByteConverter.y(text));
                    }
                }
                catch (System.IO.IOException ex)
                {
                    throw new NamedException("mirorel:call", "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ErrorFormatter.k(ex));
                }
                finally
                {
                    meta.ReplaceAttrValues("operation", (ObjectList)null);
                }
            }
        }

        /// <summary>
        /// Writes the text produced by Formatter.pj once all items have been processed. It is
        /// skipped without a formatter or writer, and an empty result writes nothing.
        /// </summary>
        protected internal void WriteFeed()
        {
            string text;
            bool flag = Formatter == null || Writer == null;

            if (!flag)
            {
                try
                {
                    text = Formatter.pj();
                    flag = StringHelpers2.IsNullOrEmpty(text);
                    if (!flag)
                    {
                        Writer.Write(ByteConverter.y(text));
                    }
                }
                catch (System.IO.IOException)
                {
                    throw new NamedException("mirorel:call", "Unable to write feed formatter output to template stream.");
                }
            }
        }

        /// <summary>
        /// Entry point for running the keyword. It flushes the context's settings and passes
        /// IndentLevel to SetStatusCode before handing the keyword and context to Run.
        /// </summary>
        public void Execute(RequestContext context)
        {
            context.FlushSettings();
            context.SetStatusCode(IndentLevel);
            Run(this, context);
        }

        /// <summary>
        /// Runs one complete call: initialize, produce items, write the feed, choose last or else,
        /// save the feed cache, replay for a cache key, and finally undo every context change. A
        /// PendingException is rethrown only at the very end, after the cleanup.
        /// </summary>
        public static void Run(CallKeyword keyword, RequestContext context)
        {
            NamedException error;
            string operation, itemName;
            bool flag;
            try
            {
                // InitializeOperation runs inside the outer try, so even when it throws partway,
                // the finally block still pops whatever scopes it had already pushed.
                keyword.InitializeOperation(context);
                keyword.WriteOutput(context);
                try
                {
                    // With a return/diff attribute, items come from a cached source through
                    // LoadInputItems and the operation itself is not run. Otherwise the
                    // operation's Hj is called unless item mode is on.
                    flag = keyword.ReturnExpression == null;
                    if (!flag)
                    {
                        keyword.LoadInputItems(context);
                    }
                    else
                    {
                        flag = !keyword.IsPaged;
                        if (!flag)
                        {
                            keyword.BeforeRun(context);
                        }
                        flag = keyword.IsItemMode;
                        if (!flag)
                        {
                            keyword.CurrentOperation.Hj(context, false);
                        }
                    }
                }
                catch (BreakOutsideLoopException)
                {
                }
                catch (NamedException ex)
                {
                    // Errors raised while producing items go to HandleException, which either lets
                    // a catch element handle them or records them in PendingException. Execution
                    // then continues to the feed and cleanup steps.
                    error = ex;
                    flag = error is BreakOutsideLoopException;
                    if (!flag)
                    {

                        keyword.HandleException(error, context);
                    }

                }
                catch (System.Exception ex)
                {
                    // Any other exception is wrapped with the operation name from _op. For
                    // example, with _op "list" the message begins "Operation list failed". Without
                    // _op, no name and no extra space are added.
                    operation = keyword.MagicAttributes.FindFirstValue("_op", true);
                    flag = !(operation == null);
                    if (!flag)
                    {
                        operation = "";
                    }
                    else
                    {
                        operation += " ";
                    }

                    throw new LocatedMirorelException("mirorel:call", "Operation " + operation + "failed with the error: " + ErrorFormatter.k(ex), keyword.Owner);
                }

                // The feed footer is written even when an item error was recorded, because
                // HandleException stores such errors instead of throwing them.
                keyword.WriteFeed();

                try
                {
                    // With a pending error, neither last nor else runs. Otherwise last runs if any
                    // item arrived, and else runs if none did, so exactly one of them is
                    // attempted.
                    flag = !(keyword.PendingException == null);
                    if (!flag)
                    {
                        flag = !keyword.IsCompleted;
                        if (!flag)
                        {
                            keyword.ExecuteLast(context);
                        }
                        flag = keyword.IsCompleted;
                        if (!flag)
                        {
                            keyword.ExecuteElse(context);
                        }
                    }
                }
                catch (NamedException ex)
                {
                    error = ex;
                    keyword.HandleException(error, context);
                }
                // The feed cache is saved under the same feed-or-paged condition that SaveFeed
                // uses, but only when no error is pending, so a failed run leaves no cache entry.
                flag = keyword.FeedName == null && (!keyword.IsPaged || keyword.IsItemMode) || keyword.PendingException != null;

                if (!flag)
                {
                    keyword.SaveFeedCache(context);
                }
                // After a cache-key run, the feed key is published under CacheKey. CacheHit is set
                // before the replay so that ApplySchema takes the WriteItem path for ItemBag
                // instead of saving it again.
                flag = keyword.CacheKey == null;
                if (!flag)
                {
                    keyword.MagicAttributes.SetAttr(keyword.CacheKey, keyword.FeedCacheKey);

                    keyword.CacheHit = true;
                    keyword.ApplySchema(context, keyword.ItemBag);
                }
            }
            finally
            {
                // Scopes are popped according to the flags recorded in InitializeOperation, and
                // the output names are handed to GetItems().g. The pops are not in strict reverse
                // order of the pushes.
                flag = !keyword.UsesScope;
                if (!flag)
                {
                    context.PopHandler();
                }
                flag = !keyword.UsesInputReference;
                if (!flag)
                {
                    context.PopOutput();

                }
                flag = !keyword.UsesItemScope;
                if (!flag)
                {
                    context.PopMeta();
                }
                flag = keyword.OutputName == null;
                if (!flag)
                {
                    context.GetItems().g(keyword.OutputName);
                }
                flag = keyword.OutputPath == null;
                if (!flag)
                {
                    context.GetItems().g(keyword.OutputPath);
                }
                flag = !keyword.UsesOutputReference;
                if (!flag)
                {
                    context.PopInput();
                }
                // Restores the response value captured in InitializeOperation, undoing any auth
                // token this call installed.
                context.response.p = keyword.savedAuthToken;
                // Password is filled from the operation expression during InitializeOperation, so
                // context.o receives the settings whenever initialization got that far.
                flag = keyword.connectionSettings.Password == null;
                if (!flag)
                {
                    context.o(keyword.connectionSettings);
                }
                // When both an out expression and its resolved item exist, the evaluated name is
                // bound back to OutputRefName, replacing the binding to ItemBag made during
                // InitializeOperation.
                flag = keyword.OutExpression == null || keyword.OutputRefName == null;
                if (!flag)
                {
                    itemName = StringHelpers2.NormalizeItemName(keyword.OutExpression.Evaluate(context));
                    context.GetItems().a(itemName, keyword.OutputRefName);
                }

                // The meta name is bound back to OutputMeta in the same way, replacing the binding
                // to OutputReference made during InitializeOperation.
                flag = keyword.MetaExpression == null || keyword.OutputMeta == null;
                if (!flag)
                {
                    itemName = StringHelpers2.NormalizeItemName(keyword.MetaExpression.Evaluate(context));
                    context.GetItems().a(itemName, keyword.OutputMeta);
                }
                // Rethrown last, so the error reaches the caller only after every pop and restore
                // above has run.
                flag = keyword.PendingException == null;
                if (!flag)
                {
                    throw keyword.PendingException;
                }
            }
        }

        /// <summary>
        /// Runs the first block: the delegate when one is set, otherwise FirstNode's children. It
        /// does nothing when neither exists.
        /// </summary>
        protected internal void ExecuteFirst(RequestContext context)
        {
            bool flag = firstAction == null;
            if (!flag)
            {
                firstAction.Invoke(context);
            }
            else
            {

                flag = FirstNode == null;
                if (!flag)
                {
                    FirstNode.RunFirstChildren(context);
                }
            }
        }

        /// <summary>
        /// Runs the last block: the delegate when one is set, otherwise LastNode. Run calls this
        /// only when items arrived and no error is pending.
        /// </summary>
        protected internal void ExecuteLast(RequestContext context)
        {
            bool flag = lastAction == null;
            if (!flag)
            {
                lastAction.Invoke(context);
            }
            else
            {
                flag = this.LastNode == null;
                if (!flag)
                {
                    this.LastNode.Execute(context);
                }
            }
        }
        /// <summary>
        /// Runs the else block: the delegate when one is set, otherwise ElseNode. Run calls this
        /// only when no item arrived and no error is pending.
        /// </summary>
        protected internal void ExecuteElse(RequestContext context)
        {
            bool flag = elseAction == null;
            if (!flag)
            {
                elseAction.Invoke(context);
            }
            else
            {
                flag = this.ElseNode == null;

                if (!flag)
                {
                    this.ElseNode.Execute(context);
                }
            }
        }

        /// <summary>
        /// Runs the body of the keyword for the current item, using the delegate when set.
        /// Otherwise it executes each remaining child element that carries a KeywordBase in
        /// UserData. Children that RegisterChild removed (catch, else, first, last, finally) are no
        /// longer in this list.
        /// </summary>
        protected internal void ExecuteChildren(RequestContext context)
        {
            ObjectList children;
            ListEnumerator reader;
            XmlElementNode child;
            KeywordBase keyword;
            bool flag = childrenAction == null;
            if (!flag)
            {
                childrenAction.Invoke(context);
            }
            else
            {
                flag = Owner == null;

                if (!flag)
                {
                    children = Owner.GetChildren();
                    reader = children.CreateReader();
                    while (reader.HasMore())
                    {
                        child = (XmlElementNode)reader.NextItem();
                        keyword = (KeywordBase)child.UserData;
                        flag = keyword == null;
                        if (!flag)
                        {

                            keyword.Execute(context);
                        }
                    }
                }
                // With the emit flag set, the current meta item is also passed to
                // ProcessWithBaseHandler after the children run. This happens only on the
                // node-walking path, not when the delegate is used.
                flag = !this.emitFlag;

                if (!flag)
                {
                    context.ProcessWithBaseHandler(context.PeekMeta());
                }
            }
        }

        /// <summary>
        /// Receives one item. It counts the item, marks the run as completed, and applies the page
        /// window before deciding how to handle the item. Items outside the page, and null items,
        /// still raise the count and set IsCompleted.
        /// </summary>
        public void ApplySchema(RequestContext context, AttributeItem item)
        {
            ItemIndex++;
            IsCompleted = true;
            // Unpaged calls accept every item. When paged, only indexes greater than
            // (PageNumber-1)*PageSize and at most PageNumber*PageSize pass. For example, with page
            // 2 and size 10, (2-1)*10 = 10 and 2*10 = 20, so items 11 to 20 are kept.
            bool flag = !IsPaged || ItemIndex > (this.PageNumber - 1) * PageSize && !(ItemIndex > this.PageNumber * PageSize);
            if (!flag)
            {
                return;
            }

            flag = !(item == null);
            if (!flag)
            {
                return;
            }
            // While a cache key is being built (CacheKey set, CacheHit false), items are only
            // saved into the feed. Otherwise they are written through WriteItem, which also calls
            // SaveFeed.
            flag = CacheKey == null || CacheHit;
            if (!flag)
            {
                SaveFeed(context);
            }
            else
            {
                WriteItem(context, item);
            }
        }

        /// <summary>
        /// Processes one accepted item. It sets _index, picks the separator, pushes the item as
        /// both output and meta, runs first (for the first item only) and the children, writes
        /// formatted output and saves the feed. It then always runs finally, clears the item and
        /// pops both scopes.
        /// </summary>
        protected internal void WriteItem(RequestContext context, AttributeItem item)
        {
            MagicAttributes.SetAttr("_index", ItemIndex.ToString());
            string separator;
            NamedException pending;
            bool flag;

            try
            {
                try
                {
                    // The separator defaults to a comma, or comes from the sep attribute. For the
                    // first item it is then replaced by an empty string, so for example three
                    // items see "", ",", "," in _separator.
                    separator = ",";
                    flag = separatorExpression == null;
                    if (!flag)
                    {
                        separator = separatorExpression.Evaluate(context);
                    }
                    // The item is pushed before first and the children run, so both see it as the
                    // current output and meta. The inner finally pops both again in every case.
                    context.PushOutput(item);
                    context.PushMeta(item);
                    flag = SeparatorWritten;

                    if (!flag)
                    {
                        ExecuteFirst(context);
                        separator = "";
                    }
                    SeparatorWritten = true;
                    MagicAttributes.ReplaceAttr("_separator", separator);
                    ExecuteChildren(context);
                    flag = Formatter == null || Writer == null;

                    if (!flag)
                    {

                        // Formatted output is written per item only when both a formatter and a
                        // writer exist.
                        this.WriteFormatted(item);
                    }
                    // An item error reaches HandleException, while a BreakException simply ends
                    // this item's processing. In both cases the finally steps below still run.
                    SaveFeed(context);
                }
                catch (BreakException)
                {
                }
                catch (NamedException ex)
                {
                    HandleException(ex, context);
                }
            }
            finally
            {
                try
                {
                    // The finally block runs for every item, even after an error or a break. Its
                    // own failure does not skip the cleanup, which sits in a nested finally.
                    flag = FinallyNode == null;
                    if (!flag)
                    {
                        FinallyNode.RunChildren(context);

                    }
                }
                finally
                {
                    // All attributes of the passed item are cleared. Callers that reuse one bag,
                    // such as LoadInputItems and Run's cache replay, hand over ItemBag itself.
                    item.ClearAttr("*");
                    context.PopOutput();
                    context.PopMeta();

                    // A pending error is cleared before being thrown, so Run does not throw the
                    // same error a second time from its own finally block.
                    flag = PendingException == null;
                    if (!flag)
                    {

                        pending = PendingException;
                        PendingException = null;
                        throw pending;
                    }
                }
            }
        }
        /// <summary>
        /// Writes one item through Formatter.Nd, passing DeepClone(item, false) instead of the item
        /// itself. WriteItem clears the item right afterwards. IOExceptions are rethrown as a
        /// NamedException, and an empty result writes nothing.
        /// </summary>
        protected internal void WriteFormatted(AttributeItem item)
        {
            string text;
            bool flag = Formatter == null || Writer == null;
            if (!flag)
            {
                try
                {
                    text = Formatter.Nd(new RssItem(AttributeItem.DeepClone(item, false)));
                    flag = StringHelpers2.IsNullOrEmpty(text);
                    if (!flag)
                    {
                        Writer.Write(ByteConverter.y(text));
                    }
                }
                catch (System.IO.IOException ex)
                {
                    throw new NamedException("mirorel:call", "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + ErrorFormatter.k(ex));
                }
            }
        }
        /// <summary>
        /// Routes an error either to the delegate, whose result is returned, or to the catch
        /// elements in order, stopping at the first one that reports the error caught. The element
        /// path always returns true and leaves unhandled errors in PendingException instead of
        /// throwing them.
        /// </summary>
        protected internal bool HandleException(NamedException exception, RequestContext context)
        {
            bool caught;
            CatchElement handler;
            bool handled;
            bool flag = exceptionAction == null;

            if (!flag)
            {
                handled = exceptionAction.Invoke(exception, context);
            }
            else
            {

                caught = false;
                try
                {
                    // Each handler is given the error and rendered, then asked whether it caught
                    // it. Handlers after the first one that catches are not tried.
                    for (int index = 0; index < exceptionHandlers.GetCount(); index++)
                    {
                        handler = (CatchElement)exceptionHandlers.GetAt(index);
                        handler.SetError(exception);
                        handler.Render(context);

                        caught = handler.IsErrorCaught();
                        if (caught)
                        {
                            break;
                        }
                    }
                }
                catch (NamedException ex)
                {
                    // A NamedException raised by a handler is stored as pending. In that case
                    // caught remains false, so the next step replaces it with the original
                    // exception.
                    PendingException = ex;
                }
                // When no handler caught the error, the original exception becomes the pending
                // error. For example, with two handlers that both decline, PendingException ends
                // up as the exception passed in.
                flag = caught;
                if (!flag)
                {
                    PendingException = exception;
                }

                handled = true;
            }

            return handled;
        }

        /// <summary>
        /// Prepares one run. It resets per-run state, resolves the operation, fills
        /// connectionSettings, works out paging and the formatter, creates the output and meta
        /// items, and pushes the handler, output, meta and input scopes. It records each push in a
        /// Uses flag for Run's cleanup.
        /// </summary>
        protected internal void InitializeOperation(RequestContext context)
        {

            // These resets come first so that a repeated run starts with no separator written, no
            // items counted, no cache hit, no pending error and no recorded pushes.
            SeparatorWritten = false;
            IsCompleted = false;
            CacheHit = false;
            PendingException = null;
            ItemIndex = 0;
            UsesItemScope = false;
            UsesInputReference = false;
            this.UsesOutputReference = false;
            UsesScope = false;
            // The operation is evaluated once, stored as _op and resolved against the document
            // base. A NamedException from the lookup is rethrown as a located error that names the
            // operation.
            string operation = OperationExpression.Evaluate(context);
            try
            {
                MagicAttributes.ReplaceAttr("_op", operation);

                CurrentOperation = StringHelpers2.CreateResourceFromUrl(context, documentBase, operation);
            }
            catch (NamedException ex)
            {

                throw new LocatedMirorelException("mirorel:call", "Unable to load the operation " + operation + "." + ex.GetMessage(), Owner);
            }
            string authType, sslType, pageText, pageSizeText;
            int size;
            ObjectList prefixes, inputNames;
            int index;
            AttributeItem input;
            ObjectList attributeNames;
            int attributeIndex;
            string attributeName;
            ObjectList values;
            string itemName, query;
            int questionMark;


            // A cache key without a feed attribute still needs a feed name for FeedCacheKey and
            // SaveFeedCache, so "feed" is used.
            bool flag = CacheKey == null || FeedName != null;
            if (!flag)
            {
                FeedName = "feed";
            }

            // The evaluated expressions are copied into connectionSettings fields under the names
            // they have here: operation to Password, user to Driver, password to Database, auth
            // token to Charset, HTTP method to User.
            connectionSettings.Password = OperationExpression.Evaluate(context);
            savedAuthToken = context.response.p;

            flag = UserExpression == null;
            if (!flag)
            {
                connectionSettings.Driver = UserExpression.Evaluate(context);
            }
            flag = PasswordExpression == null;
            if (!flag)
            {
                connectionSettings.Database = PasswordExpression.Evaluate(context);
            }
            flag = AuthTokenExpression == null;
            if (!flag)
            {
                connectionSettings.Charset = AuthTokenExpression.Evaluate(context);
                // The auth token also replaces context.response.p for this call. The previous
                // value, saved one step earlier, is restored in Run's finally block.
                context.response.p = connectionSettings.Charset;
            }

            flag = HttpMethodExpression == null;
            if (!flag)
            {
                connectionSettings.User = HttpMethodExpression.Evaluate(context);
            }
            flag = AuthTypeExpression == null;
            if (!flag)
            {
                // The evaluated auth type is stored as a number, basic as 0 and digest as 1. Any
                // other value throws here, which covers deferred values that the constructor could
                // not check.
                authType = AuthTypeExpression.Evaluate(context);
                flag = !StringUtil.n(authType, "basic");
                if (!flag)
                {

                    connectionSettings.MaxRows = 0;
                }
                else
                {
                    flag = !StringUtil.n(authType, "digest");
                    if (!flag)
                    {
                        connectionSettings.MaxRows = 1;
                    }
                    else
                    {
                        throw new LocatedMirorelException("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Owner);
                    }
                }
            }

            flag = HttpHeadersExpression == null;
            if (!flag)
            {
                connectionSettings.Server = HttpHeadersExpression.Evaluate(context);
            }

            flag = proxyHostExpression == null;
            if (!flag)
            {
                connectionSettings.Path = proxyHostExpression.Evaluate(context);
            }
            flag = proxyPortExpression == null;
            if (!flag)
            {
                // The proxy port is parsed with ParseIntOrZero, so non-numeric text yields 0
                // instead of an error.
                connectionSettings.Retries = StringHelpers2.ParseIntOrZero(proxyPortExpression.Evaluate(context));
            }
            flag = proxyUserExpression == null;
            if (!flag)
            {
                connectionSettings.Label = proxyUserExpression.Evaluate(context);
            }
            flag = proxyPasswordExpression == null;
            if (!flag)
            {
                connectionSettings.Target = proxyPasswordExpression.Evaluate(context);
            }
            flag = proxyAuthTypeExpression == null;
            if (!flag)
            {
                // The proxy auth type is mapped the same way as the HTTP one, basic to 0 and
                // digest to 1, into PageSize of the settings object.
                authType = proxyAuthTypeExpression.Evaluate(context);
                flag = !StringUtil.n(authType, "basic");
                if (!flag)
                {
                    connectionSettings.PageSize = 0;
                }
                else
                {
                    flag = !StringUtil.n(authType, "digest");
                    if (!flag)
                    {
                        connectionSettings.PageSize = 1;
                    }
                    else
                    {
                        throw new LocatedMirorelException("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", Owner);
                    }
                }
            }

            flag = proxySslTypeExpression == null;
            if (!flag)
            {
                // The SSL mode is matched by lowercase prefix and stored in the settings'
                // PageNumber: auto as 0, always as 1, never as 2, tunnel as 3. Anything else
                // throws.
                sslType = proxySslTypeExpression.Evaluate(context);
                sslType = sslType.ToLower();
                if (sslType.StartsWith("auto"))
                {
                    connectionSettings.PageNumber = 0;
                }
                else if (sslType.StartsWith("always"))
                {
                    connectionSettings.PageNumber = 1;
                }
                else if (sslType.StartsWith("never"))
                {
                    connectionSettings.PageNumber = 2;
                }
                else if (sslType.StartsWith("tunnel"))
                {
                    connectionSettings.PageNumber = 3;
                }
                else
                {

                    throw new LocatedMirorelException("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", Owner);
                }
            }

            // The settings object is handed to context.q only after every field above has been
            // filled in.
            context.q(connectionSettings);

            // A numeric page value turns paging on. PageSize starts at 10 and is replaced by a
            // positive pagesize. For example, page "3" with pagesize "x" gives page 3, size 10. A
            // page of 0 or less keeps the previous PageSize but still sets IsPaged.
            flag = PageExpression == null;
            if (!flag)
            {
                pageText = PageExpression.Evaluate(context);
                flag = !StringHelpers2.IsInteger(pageText);
                if (!flag)
                {
                    this.PageNumber = StringHelpers2.ParseIntOrZero(pageText);
                    flag = this.PageNumber <= 0;

                    if (!flag)
                    {
                        PageSize = 10;
                        flag = this.PageSizeExpression == null;

                        if (!flag)
                        {
                            pageSizeText = this.PageSizeExpression.Evaluate(context);
                            size = StringHelpers2.ParseIntOrZero(pageSizeText);
                            flag = size <= 0;

                            if (!flag)
                            {
                                PageSize = size;
                            }
                        }
                    }
                    IsPaged = true;
                }
            }

            // A pagesize attribute turns paging on by itself. The page falls back to 1 when it is
            // absent or not an integer, and the size falls back to 10 when it is not positive. For
            // example, pagesize "25" alone gives page 1, size 25, so items 1 to 25 pass.
            flag = this.PageSizeExpression == null;

            if (!flag)
            {
                pageText = PageExpression != null ? PageExpression.Evaluate(context) : "1";
                flag = !StringHelpers2.IsInteger(pageText);
                if (!flag)
                {
                    this.PageNumber = StringHelpers2.ParseIntOrZero(pageText);
                }
                else
                {
                    this.PageNumber = 1;
                }
                pageSizeText = this.PageSizeExpression.Evaluate(context);
                size = StringHelpers2.ParseIntOrZero(pageSizeText);
                flag = size <= 0;
                if (!flag)
                {
                    PageSize = size;
                }
                else
                {
                    PageSize = 10;
                }

                IsPaged = true;
            }

            flag = this.FormatExpression == null;

            if (!flag)
            {
                // The formatter is looked up by the evaluated format name. WriteOutput, WriteItem
                // and WriteFeed only write when this lookup and GetInputStream both return an
                // object.
                Formatter = context.GetWriter(this.FormatExpression.Evaluate(context));
            }

            // The keyword pushes itself as the handler. The Uses flag is set right after each push
            // so the finally block in Run can match it.
            context.PushHandler(this);
            UsesScope = true;

            // A fresh unique name is generated for ItemBag on each run, keeping nested or repeated
            // calls from sharing the same bag.
            Writer = context.GetInputStream();
            OutputName = context.GenerateUniqueName(OutputKey);
            ItemBag = context.GetOrAddItem(OutputName);

            flag = ignorePrefix == null;

            if (!flag)
            {
                // ignoreprefix is split on commas. For example, "a,b" yields two tokens that
                // become ItemBag's values, while text yielding no tokens leaves the values
                // untouched.
                prefixes = StringHelpers2.SplitTokens(ignorePrefix, ",");
                flag = prefixes.GetCount() <= 0;

                if (!flag)
                {
                    ItemBag.SetValues(prefixes);
                }
            }

            // ItemBag's parents are rebuilt on each run. MagicAttributes comes first, the out item
            // is added if present, and the current output is added at the end of this method.
            ItemBag.ClearParents();
            ItemBag.AddParent(MagicAttributes);

            OutputPath = context.GenerateUniqueName(MetaKey);
            OutputReference = context.GetOrAddItem(OutputPath);

            flag = this.InputExpression == null;

            if (!flag)
            {
                // The input names are lowercased and split by SplitTokens with a null separator.
                // They are merged from last to first, so an attribute present in several items
                // keeps the value from the earliest-listed one. For example, with "a b", b is
                // copied first and a then replaces any shared names.
                inputNames = StringHelpers2.SplitTokens(this.InputExpression.Evaluate(context).ToLower(), null);
                InputReference = new AttributeItem("mirorel:call input_reference");
                for (index = inputNames.GetCount() - 1; index >= 0; index--)
                {
                    input = context.m((string)inputNames.GetAt(index));
                    flag = !(input == null);

                    if (!flag)
                    {
                        // Any listed input name whose lookup returns null aborts the run. The
                        // message repeats the whole evaluated input expression, not just the
                        // missing name.
                        throw new LocatedMirorelException("mirorel:call", "Item " + this.InputExpression.Evaluate(context) + " used as an input item does not exist.", Owner);
                    }
                    attributeNames = input.ResolveAttrValues("*", true);
                    for (attributeIndex = 0; attributeIndex < attributeNames.GetCount(); attributeIndex++)
                    {
                        attributeName = (string)attributeNames.GetAt(attributeIndex);

                        values = input.FindValues(attributeName, true);

                        InputReference.ReplaceAttrValues(attributeName, values);
                    }
                }
            }

            flag = OutExpression == null;

            if (!flag)
            {
                // The out name is normalized, its item fetched or created and added as a parent of
                // ItemBag. The name is then bound to ItemBag for the rest of the run, until Run's
                // finally block binds it back.
                itemName = StringHelpers2.NormalizeItemName(OutExpression.Evaluate(context));
                OutputRefName = context.GetOrAddItem(itemName);
                ItemBag.AddParent(OutputRefName);
                context.GetItems().a(itemName, ItemBag);
            }

            flag = this.MetaExpression == null;

            if (!flag)
            {
                // The meta name is handled the same way. OutputMeta becomes a parent of
                // OutputReference, which is bound under that name until Run restores the binding.
                itemName = StringHelpers2.NormalizeItemName(this.MetaExpression.Evaluate(context));
                OutputMeta = context.GetOrAddItem(itemName);
                OutputReference.AddParent(OutputMeta);
                context.GetItems().a(itemName, OutputReference);
            }

            // A feed name or paging creates a new FeedItems list and a cache key. For example,
            // FeedName "feed", operation "x.rsb" and query "y=2" give "feed/x.rsb?y=2". With
            // operation "x.rsb?a=1" the result is "feed/x.rsb?a=1&y=2". The result is then encoded
            // and given a fixed cache prefix.
            flag = FeedName == null && !IsPaged;

            if (!flag)
            {
                FeedItems = new ObjectList();
                FeedCacheKey = FeedName + "/" + OperationExpression.Evaluate(context);
                query = StringHelpers2.BuildQueryString(context.PeekOutput());
                flag = query.Equals("");

                if (!flag)
                {
                    questionMark = FeedCacheKey.IndexOf('?');
                    FeedCacheKey = FeedCacheKey + (questionMark == -1 ? "?" : "&") + query;
                }
                FeedCacheKey = "rsbcache://local/mem/" + StringHelpers2.EncodeValue(FeedCacheKey);
            }

            // The input reference is pushed as output here, after the query string above was built
            // from the previous output. This order keeps the caller's output, not the merged
            // inputs, in the cache key.
            flag = InputReference == null;

            if (!flag)
            {
                context.PushOutput(InputReference);
                UsesInputReference = true;

            }

            flag = ItemBag == null;
            if (!flag)
            {
                context.PushMeta(ItemBag);
                UsesItemScope = true;

            }

            flag = OutputReference == null;
            if (!flag)
            {
                context.PushInput(OutputReference);
                this.UsesOutputReference = true;
            }
            // The current output is added as the last parent of ItemBag. When an input reference
            // was pushed just above, that is the merged input item.
            ItemBag.AddParent(context.PeekOutput());

        }

        /// <summary>
        /// Called by Run only when paging is on and no return attribute is set. Its body is empty.
        /// </summary>
        protected internal void BeforeRun(RequestContext context)
        {

        }

        /// <summary>
        /// Builds a FeedCacheSource from the document source content and the evaluated operation.
        /// It sets merge and cache modes with a cache file resolved from the return expression, and
        /// processes the source. Each resulting item from index 1 onwards is then copied into
        /// ItemBag, sent to the current handler and cleared. The item at index 0 is never copied.
        /// </summary>
        protected internal void LoadInputItems(RequestContext context)
        {
            FeedCacheSource source = new FeedCacheSource(StringHelpers2.ReadUrlContent(documentSource), OperationExpression.Evaluate(context));
            source.UpdateMode = FeedCacheSource.ModeMerge;
            source.CacheMode = FeedCacheSource.ModeCache;
            source.CacheFileName = StringHelpers2.ResolvePath(context, ReturnExpression.Evaluate(context));
            source.IsCached = true;
            source.Process(context);
            for (int index = 1; index < source.GetItemCount(); index++)
            {
                ItemBag.CopyFrom(source.GetItem(index), false);
                context.ProcessWithCurrentHandler(ItemBag);
                ItemBag.ClearAttr("*");
            }
        }

        // called by the builder to add a child keyword, such as Else or Finally
        public void RegisterChild(XmlElementNode child)
        {
            // Catch, else, first, last and finally children are taken out of Owner's child list so
            // ExecuteChildren and GenerateDefaultCode do not run them as ordinary children. Any
            // other child stays in place.
            bool flag = !(child.UserData is CatchElement);
            if (!flag)
            {
                Owner.RemoveChild(child);
                exceptionHandlers.AddItem(child.UserData);
            }
            else
            {

                flag = !(child.UserData is ElseTag);
                if (!flag)
                {
                    Owner.RemoveChild(child);
                    // A repeated else, first or last child replaces the earlier one without error,
                    // so only the last of each kind is kept.
                    this.ElseNode = (ElseTag)child.UserData;
                }
                else
                {

                    flag = !(child.UserData is FirstElement);
                    if (!flag)
                    {
                        Owner.RemoveChild(child);

                        FirstNode = (FirstElement)child.UserData;

                    }
                    else
                    {

                        flag = !(child.UserData is LastKeyword);
                        if (!flag)
                        {
                            Owner.RemoveChild(child);
                            this.LastNode = (LastKeyword)child.UserData;
                        }
                        else
                        {

                            flag = !(child.UserData is FinallyElement);
                            if (!flag)
                            {

                                // A second finally child is refused with an error, and the
                                // duplicate stays in the child list because the error is thrown
                                // before the removal.
                                flag = !(FinallyNode == null);
                                if (!flag)
                                {

                                    FinallyNode = (FinallyElement)child.UserData;
                                }
                                else
                                {

                                    throw new LocatedMirorelException("mirorel:script", "mirorel:finally can not be repeated within a mirorel:script section.", Owner);
                                }

                                Owner.RemoveChild(child);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Publishes the collected feed. It stores FeedCacheKey in the _feeds item under the parent
        /// name parsed from FeedName, and passes FeedItems under that key to context.globals.a.
        /// Without a feed name it does nothing.
        /// </summary>
        protected internal void SaveFeedCache(RequestContext context)
        {
            ParseState feed;
            AttributeItem feeds;
            bool flag = FeedName == null;
            if (!flag)
            {
                feed = StringHelpers2.ParseUri(FeedName);
                feeds = context.GetOrAddItem("_feeds");
                feeds.TrySetAttr(feed.ParentName, FeedCacheKey);
                context.globals.a(FeedCacheKey, FeedItems);
            }
        }

        /// <summary>
        /// Dispatches on the builder type, checking default, ASPX and JSP in that order. Any other
        /// builder gets ThrowNotSupported for this keyword.
        /// </summary>
        public void GenerateCode(CodeBuilderBase builder)
        {
            bool flag = !(builder is DefaultCodeBuilder);

            if (!flag)
            {
                this.GenerateDefaultCode((DefaultCodeBuilder)builder);
            }
            else
            {

                flag = !(builder is AspxCodeBuilder);
                if (!flag)
                {
                    GenerateAspxCode((AspxCodeBuilder)builder);

                }
                else
                {
                    flag = !(builder is JspCodeBuilder);
                    if (!flag)
                    {
                        GenerateJspCode((JspCodeBuilder)builder);
                    }
                    else
                    {
                        builder.ThrowNotSupported("mirorel:call");
                    }
                }
            }
        }

        /// <summary>
        /// Writes a constructor call that carries every attribute expression. When the element has
        /// blocks, it continues the call with an inline body that defines overridable methods. It
        /// ends by passing the current context variable.
        /// </summary>
        private void GenerateDefaultCode(DefaultCodeBuilder builder)
        {
            ObjectList children;
            ListEnumerator reader;
            XmlElementNode child;
            KeywordBase keyword;
            CatchElement handler;
            bool flag = Owner == null;

            if (!flag)
            {
                builder.WriteDescription(Owner).NewLine();
            }
            builder.Write("MIRORELCallKeyWord.Exec(");
            // The 26 arguments follow a fixed positional order: the attribute expressions and
            // settings, two literal names of calls for the working directory and parsed file, the
            // six proxy expressions and the emit flag.
            object[] arguments = new object[26];
            arguments[0] = OperationExpression;
            arguments[1] = this.InputExpression;
            arguments[2] = OutExpression;
            arguments[3] = this.MetaExpression;
            arguments[4] = ReturnExpression;
            arguments[5] = this.FormatExpression;
            arguments[6] = FeedName;
            arguments[7] = PageExpression;
            arguments[8] = ignorePrefix;
            arguments[9] = UserExpression;
            arguments[10] = AuthTokenExpression;
            arguments[11] = HttpMethodExpression;
            arguments[12] = PasswordExpression;
            arguments[13] = separatorExpression;
            arguments[14] = HttpHeadersExpression;
            arguments[15] = AuthTypeExpression;
            arguments[16] = this.PageSizeExpression;
            arguments[17] = "getWorkingDirectory()";
            arguments[18] = "getFileBeingParsed()";
            arguments[19] = proxyHostExpression;
            arguments[20] = proxyPortExpression;
            arguments[21] = proxyUserExpression;
            arguments[22] = proxyPasswordExpression;
            arguments[23] = proxyAuthTypeExpression;
            arguments[24] = proxySslTypeExpression;
            arguments[25] = this.emitFlag;
            builder.WriteConstructorCall("MIRORELCallKeyWord", arguments);

            children = Owner.GetChildren();


            // The method body is generated only when there is a first, last or else node, a
            // remaining child, or a catch handler. Otherwise the call is closed with null
            // placeholders.
            flag = FirstNode == null && children.GetCount() <= 0 && this.LastNode == null && this.ElseNode == null && !(exceptionHandlers.GetCount() > 0);
            if (!flag)
            {
                // After trimming one trailing character, the call is reopened with an inline body.
                // The blocks below are always emitted in the order first, children, last, else,
                // exception handler, and each absent block writes a null placeholder in its slot.
                builder.RemoveChars(1).Write("/*@*/) {/*@*/").NewLine().Indent();

                flag = FirstNode == null;
                if (!flag)
                {
                    // Each block gets a fresh context variable for its parameter. PopContext is
                    // called after the block's closing brace so later code goes back to the
                    // enclosing context variable.
                    builder.Write("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    FirstNode.EmitFirst(builder);
                    builder.Outdent().Write("}").NewLine();
                    builder.PopContext();
                }
                else
                {
                    builder.Write("/*#, null#*/");
                }

                flag = children.GetCount() <= 0;
                if (!flag)
                {
                    builder.Write("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    reader = children.CreateReader();
                    while (reader.HasMore())
                    {
                        child = (XmlElementNode)reader.NextItem();
                        keyword = (KeywordBase)child.UserData;
                        flag = keyword == null;
                        if (!flag)
                        {

                            keyword.GenerateCode(builder);
                        }
                    }
                    builder.Outdent().Write("}").NewLine();
                    builder.PopContext();
                }
                else
                {
                    builder.Write("/*#, null#*/");
                }
                flag = this.LastNode == null;
                if (!flag)
                {

                    builder.Write("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    this.LastNode.WriteTo(builder);
                    builder.Outdent().Write("}").NewLine();
                    builder.PopContext();
                }
                else
                {
                    builder.Write("/*#, null#*/");
                }

                flag = this.ElseNode == null;
                if (!flag)
                {

                    builder.Write("/*@*/protected void execElse/*@*//*#, delegate#*/(MIRORELIntContext ").Write(builder.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    this.ElseNode.GenerateCode(builder);
                    builder.Outdent().Write("}").NewLine();
                    builder.PopContext();
                }
                else
                {
                    builder.Write("/*#, null#*/");
                }

                flag = exceptionHandlers.GetCount() <= 0;
                if (!flag)
                {

                    // The generated exception method follows HandleException's element path. It
                    // starts with caughtEx false, lets each compiled catch element run, throws the
                    // exception again when none caught it, and otherwise returns true.
                    builder.Write("/*@*/protected boolean processException/*@*//*#, delegate#*/(MIRORELException " + builder.CreateVariable("exr") + ", MIRORELIntContext ").Write(builder.NewContextVariable()).Write(") throws MIRORELException {").NewLine().Indent();
                    builder.Write("boolean ").Write(builder.CreateVariable("caughtEx")).Write(" = false").EndStatement();
                    builder.Write("/*##if !OFFICE365#*/").NewLine();
                    for (int index = 0; index < exceptionHandlers.GetCount(); index++)
                    {
                        handler = (CatchElement)exceptionHandlers.GetAt(index);
                        handler.Compile(builder);
                    }
                    builder.Write("/*##endif#*/").NewLine();
                    builder.Write("if(!").Write(builder.GetVariableName("caughtEx")).Write(") throw ").Write(builder.GetVariableName("exr")).EndStatement();
                    builder.Write("return true").EndStatement();
                    builder.Outdent().Write("}").NewLine().NewLine();
                    // Both helper variable names are released after the method is closed, so later
                    // generated code can reuse them.
                    builder.ReleaseVariable("caughtEx");
                    builder.ReleaseVariable("exr");
                    builder.PopContext();
                }
                else
                {
                    builder.Write("/*#, null#*/");
                }
                builder.Outdent().Write("/*@*/}/*@*//*#)#*/");
            }
            else
            {
                // Without any block, five null placeholders fill the first, children, last, else
                // and exception slots, matching the five slots written on the other path.
                builder.RemoveChars(1).Write("/*#, null, null, null, null, null#*/)");
            }

            // Both paths end by adding the current context variable as the final argument and
            // closing the statement.
            builder.Write(", ").Write(builder.CurrentContextVariable()).Write(")").EndStatement();
        }

        /// <summary>
        /// Emits a Call on the context variable. A non-deferred operation is evaluated without a
        /// context and written as a quoted literal, while a deferred one is written through an Eval
        /// of its template text.
        /// </summary>
        private void GenerateAspxCode(AspxCodeBuilder builder)
        {
            bool flag = OperationExpression.IsDeferred();

            if (!flag)
            {
                // The emit flag is appended through string concatenation and lowercased. For
                // example, operation "x.rsb" with the flag set produces Call("x.rsb", true) on the
                // context variable.
                builder.Write(builder.CurrentContextVariable()).Write(".Call(\"").Write(OperationExpression.Evaluate(null)).Write(("\", " + this.emitFlag).ToLower()).Write(")").EndStatement();
            }
            else
            {
                builder.Write(builder.CurrentContextVariable()).Write(".Call(").Write(builder.CurrentContextVariable()).Write("Eval(").Write(OperationExpression.ToString()).Write(("), " + this.emitFlag).ToLower()).Write(")").EndStatement();
            }
        }

        /// <summary>
        /// Same shape as the ASPX output but with lowercase call and eval. For example, a literal
        /// operation "x.rsb" with the flag clear produces call("x.rsb", false).
        /// </summary>
        private void GenerateJspCode(JspCodeBuilder builder)
        {
            bool flag = OperationExpression.IsDeferred();

            if (!flag)
            {
                builder.Write(builder.CurrentContextVariable()).Write(".call(\"").Write(OperationExpression.Evaluate(null)).Write(("\", " + this.emitFlag).ToLower()).Write(")").EndStatement();
            }
            else
            {
                builder.Write(builder.CurrentContextVariable()).Write(".call(").Write(builder.CurrentContextVariable()).Write("eval(").Write(OperationExpression.ToString()).Write(("), " + this.emitFlag).ToLower()).Write(")").EndStatement();
            }
        }
    }
}
