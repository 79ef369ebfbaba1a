/*
 * Renders an admin status page as HTML. statusSummary_rst fills a set of page.* counters by
 * running six operations whose callbacks overwrite preset zeros, then prints a login heading, a
 * license notice and a table of those counters. status_rst writes the page frame, mixing fixed
 * HTML and client script with includes of other scripts by relative path, all on the same
 * RequestContext. Both classes add the SAMEORIGIN frame header only when a web context exists.
 * Both also rely on state kept in ctx: page.* values, _meta.odata:* inputs that are set before a
 * call and unset in finally blocks, and the out item that a call's callback reads.
 */
#pragma warning disable 1591

namespace MelmeTro.includes
{
    #region RSScript
    
    /// <summary>
    /// Summary block. Its counters live in ctx under page.* so that the final print can expand them
    /// as [page.xxx] tokens.
    /// </summary>
    internal sealed class statusSummary_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        /// <summary>
        /// Callback delegates, created on first use inside Exec and then cached in static fields
        /// for every later instance and request. Their targets are static methods, so any instance
        /// would build the same delegate.
        /// </summary>
        private static Asn1Codec.ContextAction databasesCountAction;
        private static Asn1Codec.ContextAction tablesCountAction;
        private static Asn1Codec.ContextAction actionsCountAction;
        private static Asn1Codec.ContextAction usersCountAction;
        private static Asn1Codec.ContextAction successRequestsCountAction;
        private static Asn1Codec.ContextAction errorsCountAction;
        private static Asn1Codec.ContextAction licenseAction;
        /// <summary>
        /// Passed only to the license call; every other call in Exec passes a null error handler.
        /// </summary>
        private static Asn1Codec.ErrorHandler licenseErrorHandler;
        
        public statusSummary_rst()
            : 
                base(null, null, null, "*")
        {
        }
        
        /// <summary>
        /// Runs in three phases: preset the time window and zero every counter, run the counting
        /// operations, then write output. The counter table is printed last so each [page.*] token
        /// expands only after all counting calls have finished.
        /// </summary>
        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext httpConnectionO = Asn1Codec.ContextHolder.J();
            Asn1Codec.ResponseWriter httpResponseO;
            System.Exception ex;
            MIRORELException mirorelException;
            bool tokenz34;
            // The header is skipped when there is no web context or when ctx.output.V.E() returns
            // more than 1. In that case the response is not touched at all.
            bool tokenz35 = httpConnectionO == null || ctx.output.V.E() > 1;
            if (!tokenz35)
            {
                httpResponseO = httpConnectionO.GetResponse();
                httpResponseO.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // page.maxdate must be set first, because page.mindate on the next line is derived
            // from it with dateadd.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.maxdate", "[null | now('s')]", (string)null, (string)null), ctx);
            // One day before page.maxdate, so page.filter bounds log entries to the one-day window
            // that ends at page.maxdate.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.mindate", "[page.maxdate | dateadd('Day', '-1', 's')]", (string)null, (string)null), ctx);
            // Both bounds use strict comparisons (lt and gt), so an entry stamped exactly at
            // either bound is excluded.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.filter", "timestamp lt \'[page.maxdate]\' and timestamp gt \'[page.mindate]\'", (string)null, (string)null), ctx);
            // Every counter starts at "0". If a callback never runs, the table then shows 0
            // instead of an empty badge.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.databasesCount", "0", (string)null, (string)null), ctx);
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.tablesCount", "0", (string)null, (string)null), ctx);
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.actionsCount", "0", (string)null, (string)null), ctx);
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.usersCount", "0", (string)null, (string)null), ctx);
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.successRequestsCount", "0", (string)null, (string)null), ctx);
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.errorsCount", "0", (string)null, (string)null), ctx);
            // This call names an .rsd script path rather than an operation name. Its rows are
            // counted through [_index] in SetDatabasesCount.
            string table10 = "~/src/connectionInfo.rsd";
            string requestAction11 = "_meta";
            string name12 = GetScriptPath();
            string description13 = GetScriptName();
            bool debug14 = false;
            if (databasesCountAction == null)
            {
                databasesCountAction = new Asn1Codec.ContextAction(SetDatabasesCount);
            }
            // The callback sits in the slot after debug. Each run overwrites page.databasesCount,
            // so the value left is the one written by the last run.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(table10, (string)null, (string)null, requestAction11, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, name12, description13, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, debug14, (Asn1Codec.ContextAction)null, databasesCountAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
            string table15 = "odataGetTables";
            string requestAction16 = "_meta";
            string name17 = GetScriptPath();
            string description18 = GetScriptName();
            bool debug19 = false;
            if (tablesCountAction == null)
            {
                tablesCountAction = new Asn1Codec.ContextAction(SetTablesCount);
            }
            // Same pattern as above for odataGetTables: page.tablesCount is left holding [_index]
            // from the last callback run.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(table15, (string)null, (string)null, requestAction16, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, name17, description18, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, debug19, (Asn1Codec.ContextAction)null, tablesCountAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
            string table20 = "odataGetSPs";
            string requestAction21 = "_meta";
            string name22 = GetScriptPath();
            string description23 = GetScriptName();
            bool debug24 = false;
            if (actionsCountAction == null)
            {
                actionsCountAction = new Asn1Codec.ContextAction(SetActionsCount);
            }
            // Same pattern again for odataGetSPs, which fills page.actionsCount.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(table20, (string)null, (string)null, requestAction21, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, name22, description23, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, debug24, (Asn1Codec.ContextAction)null, actionsCountAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
            // From here on, the calls return a count in out.count instead of being counted by
            // [_index]. The outer finally removes _meta.odata:countonly even if a call throws, so
            // nothing on ctx after this block still sees it.
            try
            {
                // Set once here and left in place for appGetUsers and both log queries below.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "_meta.odata:countonly", "true", (string)null, (string)null), ctx);
                string table25 = "appGetUsers";
                // These calls pass "out" in the third argument, which the earlier calls left null.
                // Their callbacks read out.count from it.
                string requestAction26 = "out";
                string requestAction27 = "_meta";
                string name28 = GetScriptPath();
                string description29 = GetScriptName();
                bool debug30 = false;
                if (usersCountAction == null)
                {
                    usersCountAction = new Asn1Codec.ContextAction(SetUsersCount);
                }
                Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(table25, (string)null, requestAction26, requestAction27, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, name28, description29, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, debug30, (Asn1Codec.ContextAction)null, usersCountAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
                try
                {
                    // Only the time window is applied here; the status term is added just for the
                    // errors query below.
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "_meta.odata:filter", "[page.filter]", (string)null, (string)null), ctx);
                    string table31 = "appGetAPIRequestLogs";
                    string requestAction32 = "out";
                    string requestAction33 = "_meta";
                    string name34 = GetScriptPath();
                    string description35 = GetScriptName();
                    bool debug36 = false;
                    if (successRequestsCountAction == null)
                    {
                        successRequestsCountAction = new Asn1Codec.ContextAction(SetSuccessRequestsCount);
                    }
                    Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(table31, (string)null, requestAction32, requestAction33, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, name34, description35, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, debug36, (Asn1Codec.ContextAction)null, successRequestsCountAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
                }
                catch (System.Exception ex1)
                {
                    ex = ex1;
                    mirorelException = null;
                    // Non-MIROREL exceptions are wrapped as a "system" MIRORELException so callers always
                    // receive a single exception type. Because the intercepted flag is always
                    // false, every error is rethrown.
                    tokenz34 = !(ex is MIRORELException);
                    if (!tokenz34)
                    {
                        mirorelException = (MIRORELException)ex;
                    }
                    else
                    {
                        mirorelException = new MIRORELException("system", Asn1Codec.MimeCodecException.GetExceptionText(ex));
                    }
                    bool intercepted = false;
                    tokenz34 = intercepted;
                    if (!tokenz34)
                    {
                        throw mirorelException;
                    }
                }
                finally
                {
                    // Runs whether or not the query threw. This way the errors query starts with
                    // no filter left over from this one and sets its own.
                    Asn1Codec.UnsetElement.ApplyUnset(new Asn1Codec.UnsetElement((string)null, "_meta.odata:filter", (string)null), ctx);
                }
                try
                {
                    // Adds status eq 'FAILED' to the same time window, so this query narrows the
                    // previous one to failed entries.
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "_meta.odata:filter", "[page.filter] and status eq \'FAILED\'", (string)null, (string)null), ctx);
                    string table37 = "appGetAPIRequestLogs";
                    string requestAction38 = "out";
                    string requestAction39 = "_meta";
                    string name40 = GetScriptPath();
                    string description41 = GetScriptName();
                    bool debug42 = false;
                    if (errorsCountAction == null)
                    {
                        errorsCountAction = new Asn1Codec.ContextAction(SetErrorsCount);
                    }
                    Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(table37, (string)null, requestAction38, requestAction39, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, name40, description41, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, debug42, (Asn1Codec.ContextAction)null, errorsCountAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
                }
                catch (System.Exception ex2)
                {
                    ex = ex2;
                    mirorelException = null;
                    tokenz34 = !(ex is MIRORELException);
                    if (!tokenz34)
                    {
                        mirorelException = (MIRORELException)ex;
                    }
                    else
                    {
                        mirorelException = new MIRORELException("system", Asn1Codec.MimeCodecException.GetExceptionText(ex));
                    }
                    bool intercepted1 = false;
                    tokenz34 = intercepted1;
                    if (!tokenz34)
                    {
                        throw mirorelException;
                    }
                }
                finally
                {
                    // Cleared again so no _meta.odata:filter survives past the counting section.
                    Asn1Codec.UnsetElement.ApplyUnset(new Asn1Codec.UnsetElement((string)null, "_meta.odata:filter", (string)null), ctx);
                }
            }
            catch (System.Exception ex3)
            {
                // An exception rethrown by an inner catch is already a MIRORELException, so it
                // passes through here unchanged and is not wrapped a second time. Other exceptions
                // thrown in the try block, such as one from appGetUsers, are wrapped here as
                // "system".
                ex = ex3;
                mirorelException = null;
                tokenz34 = !(ex is MIRORELException);
                if (!tokenz34)
                {
                    mirorelException = (MIRORELException)ex;
                }
                else
                {
                    mirorelException = new MIRORELException("system", Asn1Codec.MimeCodecException.GetExceptionText(ex));
                }
                bool intercepted2 = false;
                tokenz34 = intercepted2;
                if (!tokenz34)
                {
                    throw mirorelException;
                }
            }
            finally
            {
                Asn1Codec.UnsetElement.ApplyUnset(new Asn1Codec.UnsetElement((string)null, "_meta.odata:countonly", (string)null), ctx);
            }
            // Writes a heading with the AUTH_USER server variable, capitalized. Because this is
            // the method's first output, an exception during counting leaves this method with
            // nothing written.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<h3>[_request.server:AUTH_USER | capitalize] でログインしています。</h3>", false, false), ctx);
            string table43 = "odataCheckLicense";
            string requestAction44 = "out";
            string requestAction45 = "_meta";
            string name46 = GetScriptPath();
            string description47 = GetScriptName();
            bool debug48 = false;
            if (licenseAction == null)
            {
                licenseAction = new Asn1Codec.ContextAction(WriteLicenseStatus);
            }
            // Unlike the earlier calls, this one also passes licenseErrorHandler. A failure that
            // HandleLicenseError accepts becomes an alert in the page; one it does not accept
            // still propagates.
            Asn1Codec.ContextAction localScript49 = licenseAction;
            if (licenseErrorHandler == null)
            {
                licenseErrorHandler = new Asn1Codec.ErrorHandler(HandleLicenseError);
            }
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(table43, (string)null, requestAction44, requestAction45, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, name46, description47, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, debug48, (Asn1Codec.ContextAction)null, localScript49, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, licenseErrorHandler), ctx);
            // Six rows, one per counter, each expanding a page.* value set above. The first four
            // rows link to tabs on settings.rst, and the last two have no link.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<table class=\"table\">\r\n  <tbody>\r\n    <tr>\r\n      <td><span class=\"badge\">[page.databasesCount]</span></td>\r\n      <td><a href=\"settings.rst#connectionFormTab\">接続</a></td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"badge\">[page.tablesCount]</span></td>\r\n      <td><a href=\"settings.rst#resourcesFormTab\">リソース</a></td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"badge\">[page.actionsCount]</span></td>\r\n      <td><a href=\"settings.rst#actionsFormTab\">アクション</a></td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"badge\">[page.usersCount]</span></td>\r\n      <td><a href=\"settings.rst#userFormTab\">ユーザー</a></td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"badge\">[page.successRequestsCount]</span></td>\r\n      <td>リクエスト</td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"badge\">[page.errorsCount]</span></td>\r\n      <td>失敗</td>\r\n    </tr>\r\n  </tbody>\r\n</table>\r\n", false, false), ctx);
        }
        
        /// <summary>
        /// Returns the page itself as the root keyword. ExecMIROREL below runs that same object
        /// through KeywordBase.B.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            return this;
        }
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
        /// <summary>
        /// Each callback run replaces the counter with the current [_index]. Only the value from
        /// the last run remains for the table.
        /// </summary>
        private static void SetDatabasesCount(Asn1Codec.RequestContext ctx1)
        {
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.databasesCount", "[_index]", (string)null, (string)null), ctx1);
        }
        private static void SetTablesCount(Asn1Codec.RequestContext ctx1)
        {
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.tablesCount", "[_index]", (string)null, (string)null), ctx1);
        }
        private static void SetActionsCount(Asn1Codec.RequestContext ctx1)
        {
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.actionsCount", "[_index]", (string)null, (string)null), ctx1);
        }
        /// <summary>
        /// Uses out.count, which the count-only calls supply, instead of [_index].
        /// </summary>
        private static void SetUsersCount(Asn1Codec.RequestContext ctx1)
        {
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.usersCount", "[out.count]", (string)null, (string)null), ctx1);
        }
        private static void SetSuccessRequestsCount(Asn1Codec.RequestContext ctx1)
        {
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.successRequestsCount", "[out.count]", (string)null, (string)null), ctx1);
        }
        private static void SetErrorsCount(Asn1Codec.RequestContext ctx1)
        {
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.errorsCount", "[out.count]", (string)null, (string)null), ctx1);
        }
        /// <summary>
        /// Maps out into lic using "* = license:*", so the conditions below can read lic.isbeta and
        /// lic.trialday. It then writes exactly one of three messages. The beta notice wins
        /// whenever isbeta equals "true" ignoring case, even if trialday also has a value.
        /// Otherwise the trial-expiry notice appears when trialday has a value, and the licensed
        /// notice appears in all remaining cases.
        /// </summary>
        private static void WriteLicenseStatus(Asn1Codec.RequestContext ctx1)
        {
            Asn1Codec.MapDirective.ApplyMapping(new Asn1Codec.MapDirective("out", "lic", "* = license:*"), ctx1);
            // l85 holds the negated condition, which is why the first branch is the one taken when
            // isbeta matches.
            bool l85 = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "lic.isbeta", "equalsignorecase", "true", (string)null, (string)null), ctx1);
            if (!l85)
            {
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    <p>現在ご利用の製品はベータ版です。 <br><a href=\"http://www.vendor.example/\">ニューリリースをご確認ください。</a></p>", false, false), ctx1);
            }
            else
            {
                l85 = !Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "lic.trialday", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx1);
                if (!l85)
                {
                    // Expands [app.name] and [lic.trialday] inside the expiry sentence.
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n      <p>この[app.name] のライセンスはあと[lic.trialday] 日で期限が切れます。</p>", false, false), ctx1);
                }
                else
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n        <p>ご利用のアプリケーションはライセンス版です。</p>", false, false), ctx1);
                }
            }
        }
        /// <summary>
        /// Either returns true after writing an alert with [_description], or rethrows exr when
        /// CatchStatement.HandleException does not accept it for the pattern "*". It therefore
        /// never returns false.
        /// </summary>
        private static bool HandleLicenseError(MIRORELException exr, Asn1Codec.RequestContext ctx1)
        {
            bool l86 = false;
            Asn1Codec.CatchStatement Except87 = new Asn1Codec.CatchStatement("*");
            bool result88;
            // l86 starts false, so after this line it simply equals the HandleException result.
            l86 = (l86 || Asn1Codec.CatchStatement.HandleException(Except87, exr, ctx1));
            if (l86)
            {
                l86 = true;
                try
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    <div class=\"alert alert-danger\">[_description]</div>", false, false), ctx1);
                }
                finally
                {
                    // FinishCatch runs even if writing the alert throws.
                    Asn1Codec.CatchStatement.FinishCatch(Except87, ctx1);
                }
            }
            if (!l86)
            {
                throw exr;
            }
            result88 = true;
            return result88;
        }
        
        internal sealed class PageState
        {
            internal Asn1Codec.ExecutionState Pending;
            
            internal PageState()
            {
            }
        }
    }
    
    #endregion /* RSScript */
}
#pragma warning disable 1591

namespace MelmeTro
{
    #region RSScript
    
    /// <summary>
    /// Code Behind.
    /// </summary>
    internal sealed partial class status_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        public status_rst()
            : 
                base(null, null, null, "*")
        {
        }
        
        /// <summary>
        /// Builds the page by alternating fixed HTML with includes. Each HTML string opens or
        /// closes the divs around the neighbouring include, so moving an include also means moving
        /// the strings on either side of it.
        /// </summary>
        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext httpConnectionO = Asn1Codec.ContextHolder.J();
            Asn1Codec.ResponseWriter httpResponseO;
            bool tokenz89;
            bool tokenz90 = httpConnectionO == null || ctx.output.V.E() > 1;
            if (!tokenz90)
            {
                httpResponseO = httpConnectionO.GetResponse();
                httpResponseO.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // config.rst runs first, before this method writes anything. The later includes and
            // the _settings.recordsperpage check run afterwards on the same ctx.
            Asn1Codec.IncludeTag include = new Asn1Codec.IncludeTag("includes/config.rst", null, GetScriptPath());
            Asn1Codec.IncludeTag.ExecuteScript(include, ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<div class=\"row\">\r\n  <div class=\"col-sm-4\">", false, false), ctx);
            // The summary goes in the width-4 left column and the chart in the width-8 right
            // column.
            Asn1Codec.IncludeTag include91 = new Asn1Codec.IncludeTag("includes/statusSummary.rst", null, GetScriptPath());
            Asn1Codec.IncludeTag.ExecuteScript(include91, ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n\r\n  <div class=\"col-sm-8\">", false, false), ctx);
            Asn1Codec.IncludeTag include92 = new Asn1Codec.IncludeTag("includes/statusChart.rst", null, GetScriptPath());
            Asn1Codec.IncludeTag.ExecuteScript(include92, ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n</div>\r\n\r\n<h3>リクエスト</h3>\r\n<hr/>", false, false), ctx);
            Asn1Codec.IncludeTag include93 = new Asn1Codec.IncludeTag("includes/statusAPIActivity.rst", null, GetScriptPath());
            Asn1Codec.IncludeTag.ExecuteScript(include93, ctx);
            // Opens a script block that stays open across the next two prints. On load, it binds
            // tab changes to changeDownloadLinks and calls it once with the location hash minus
            // its leading '#', or with applicationlogTab when there is no hash.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<script type=\"text/javascript\">\r\n    $(function() {\r\n        $(\"#status-table\").on(\'shown.bs.tab\', function(e) {\r\n            mirorel.connectStatus.changeDownloadLinks(e.target.id);\r\n        });\r\n        var tabId = (window.location.hash) ? window.location.hash.substr(1) : \"applicationlogTab\";\r\n        mirorel.connectStatus.changeDownloadLinks(tabId);\r\n    });", false, false), ctx);
            // The pageRecordsCount assignment is emitted only when _settings.recordsperpage has a
            // value. Otherwise this page does not set mirorel.pageRecordsCount.
            tokenz89 = !Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "_settings.recordsperpage", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx);
            if (!tokenz89)
            {
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    mirorel.pageRecordsCount = [_settings.recordsperpage];", false, false), ctx);
            }
            // Defines changeDownloadLinks and closes the script block. For id accesslogTab, each
            // link becomes src/apirequest.rsd?@TSV&$filter=timestamp gt '<today minus N days>'
            // followed by &@fmtoptions=filename:Access-<today>.log, with N set to 1, 2 or 5. Any
            // other id leaves url as "#" but still appends the filter text. The bracketed date
            // expressions are part of the printed template, like the [page.*] tokens elsewhere.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    mirorel.connectStatus = mirorel.connectStatus || {};\r\n    mirorel.connectStatus.changeDownloadLinks = function(id) {\r\n        var url = \"#\";\r\n        var queryStr = \"?@TSV&$filter=\";\r\n        var fmtStr = \"&@fmtoptions=filename:\";\r\n        if (id == \"applicationlogTab\") {\r\n            url = \"src/logs.rsd\" + queryStr;\r\n            fmtStr = fmtStr + \"Application\";\r\n        } else if (id == \"accesslogTab\") {\r\n            url = \"src/apirequest.rsd\" + queryStr;\r\n            fmtStr = fmtStr + \"Access\";\r\n        }\r\n        fmtStr = fmtStr + \"-[_|now(\'yyyy-MM-dd\')].log\";\r\n\r\n        $(\"#download1day\").attr(\"href\", url + \"timestamp gt \'[_|now(\'yyyy-MM-dd\')|dateadd(\'DAY\',-1,\'s\')]\'\" + fmtStr);\r\n        $(\"#download2days\").attr(\"href\", url + \"timestamp gt \'[_|now(\'yyyy-MM-dd\')|dateadd(\'DAY\',-2,\'s\')]\'\" + fmtStr);\r\n        $(\"#download5days\").attr(\"href\", url + \"timestamp gt \'[_|now(\'yyyy-MM-dd\')|dateadd(\'DAY\',-5,\'s\')]\'\" + fmtStr);\r\n    }\r\n</script>\r\n\r\n<h3>ログ</h3>\r\n<hr/>\r\n<div class=\"dropdown pull-right\">\r\n  <button class=\"btn btn-default dropdown-toggle\" type=\"button\" id=\"downloadMenu\" data-toggle=\"dropdown\" aria-expanded=\"true\">\r\n    <i class=\"fa fa-download\"></i> ログファイルのダウンロード\r\n    <span class=\"caret\"></span>\r\n  </button>\r\n  <ul class=\"dropdown-menu\" role=\"menu\" aria-labelledby=\"downloadMenu\">\r\n    <li role=\"presentation\"><a id=\"download1day\"  role=\"menuitem\" href=\"#\">過去1日</a></li>\r\n    <li role=\"presentation\"><a id=\"download2days\" role=\"menuitem\" href=\"#\">過去2日</a></li>\r\n    <li role=\"presentation\"><a id=\"download5days\" role=\"menuitem\" href=\"#\">過去5日</a></li>\r\n  </ul>\r\n</div>\r\n\r\n<ul id=\"status-table\" class=\"nav nav-tabs\">\r\n  <li class=\"active\"><a id=\"applicationlogTab\" data-target=\"#applicationlog\">アプリケーションログ</a></li>\r\n  <li><a id=\"accesslogTab\" data-target=\"#accesslog\">アクセスログ</a></li>\r\n</ul>\r\n\r\n<div class=\"tab-content\">\r\n  <div class=\"tab-pane active\" id=\"applicationlog\">", false, false), ctx);
            // The application log table goes in the pane marked active, which matches the default
            // tabId used by the script above.
            Asn1Codec.IncludeTag include94 = new Asn1Codec.IncludeTag("includes/statusApplicationLogTable.rst", null, GetScriptPath());
            Asn1Codec.IncludeTag.ExecuteScript(include94, ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n\r\n  <div class=\"tab-pane\" id=\"accesslog\">", false, false), ctx);
            // The access log table goes in the second, inactive pane.
            Asn1Codec.IncludeTag include95 = new Asn1Codec.IncludeTag("includes/statusAccessLogTable.rst", null, GetScriptPath());
            Asn1Codec.IncludeTag.ExecuteScript(include95, ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n</div>\r\n", false, false), ctx);
        }
        
        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            return this;
        }
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
    
    #endregion /* RSScript */
}
