/*
 * Exposes a list-type operation with get and delete methods. The constructor registers its
 * metadata. Exec first turns away requests whose referer is empty or does not match the host,
 * answering with 403. It then builds one sub-keyword per method; each runs a backing operation and
 * pushes the out item on every callback run. The callback delegates are static, created on first
 * use and shared by all instances.
 */
#pragma warning disable 1591

namespace MelmeTro.src
{
    #region RSScript
    
    /// <summary>
    /// Code Behind.
    /// </summary>
    internal sealed partial class tables_rsd : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        /// <summary>
        /// Callbacks for the get and delete bodies, created lazily inside the lambdas in Exec.
        /// </summary>
        private static Asn1Codec.ContextAction getResultAction;
        private static Asn1Codec.ContextAction deleteResultAction;
        
        public tables_rsd()
            : 
                base(null, null, null, "*")
        {
            // Metadata is built once per instance, before Exec runs. SetDefaultRequired(true)
            // comes before the XML load, and the attr elements in the XML then set
            // required="False" explicitly on Table and Schema.
            Asn1Codec.OperationInfo newattribute = new Asn1Codec.OperationInfo("tables.rsd");
            newattribute.SetDefaultRequired(true);
            newattribute.LoadFromString(
            "<mirorel:info title=\"Tables\" "
            + "description=\"Retrieves a list of tables exposed by the application.\" "
            + "treatas=\"list\" >\n"
            + "<attr name=\"Table\" description=\"The name of the table.\" key=\"true\" required=\"False\" />\n"
            + "<attr name=\"Schema\" description=\"The schema file.\" required=\"False\" />\n"
            + "</mirorel:info>"
            );
            // Advertises only get and delete, the two method keywords that Exec builds.
            newattribute.SetMethods("get, delete");
            SetInfo(newattribute);
        }
        
        /// <summary>
        /// The referer check runs before any header or output is written. A rejected request
        /// returns right after the 403, so neither the get body nor the delete body ever runs for
        /// it.
        /// </summary>
        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext httpConnectionO = Asn1Codec.ContextHolder.J();
            Asn1Codec.HttpRequestWrapper httpRequestO;
            string referer;
            string hostname;
            Asn1Codec.ResponseWriter httpResponseO;
            Asn1Codec.KeywordBase rsd1;
            Asn1Codec.KeywordBase rsd2;
            // The check is skipped entirely, and the request goes on, when there is no web
            // context, when ctx.output.V.E() returns more than 1, or when the request object is
            // null.
            bool tokenz1 = httpConnectionO == null || ctx.output.V.E() > 1;
            if (!tokenz1)
            {
                httpRequestO = httpConnectionO.GetRequest();
                tokenz1 = httpRequestO == null;
                if (!tokenz1)
                {
                    referer = httpRequestO.GetHeader("referer");
                    hostname = httpRequestO.GetHeader("host");
                    // A request whose referer is nonempty and has this host as its authority
                    // continues. Any other referer gets a 403 and nothing is written.
                    tokenz1 = !Asn1Codec.Utilities2.IsEmpty(referer) && Asn1Codec.Utilities2.RefererMatchesHost(referer, null == hostname ? (""):(hostname));
                    // Reaching this point means the check failed. A null host header was compared
                    // as an empty string.
                    if (!tokenz1)
                    {
                        httpResponseO = httpConnectionO.GetResponse();
                        // The status code is set only if a response object exists; the method
                        // returns either way.
                        if (null != httpResponseO)
                        {
                            httpResponseO.SetStatusCode(403);
                        }
                        return;
                    }
                }
            }
            // The context is fetched again and tested with the same rule as above before the
            // SAMEORIGIN header is added.
            Asn1Codec.WebContext httpConnectionO15 = Asn1Codec.ContextHolder.J();
            tokenz1 = httpConnectionO15 == null || ctx.output.V.E() > 1;
            if (!tokenz1)
            {
                httpResponseO = httpConnectionO15.GetResponse();
                httpResponseO.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Each sub-keyword gets its method name as the first argument and its body as a
            // ContextAction. Both are passed to KeywordBase.B in turn, and this method itself
            // tests no request method.
            rsd1 = new Asn1Codec.KeywordBase("get", (string)null, (string)null, "*", new Asn1Codec.ContextAction((Asn1Codec.RequestContext ctx1) => {
                string requestAction9 = "odataGetTables";
                string requestAction10 = "out";
                string requestAction11 = "_meta";
                string name12 = GetScriptPath();
                string description13 = GetScriptName();
                bool debug14 = false;
                if (getResultAction == null)
                {
                    getResultAction = new Asn1Codec.ContextAction(WriteGetResult);
                }
                    // Runs odataGetTables with out as the result item, and WriteGetResult pushes
                    // out on each callback run.
                    Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(requestAction9, (string)null, requestAction10, requestAction11, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, name12, description13, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, debug14, (Asn1Codec.ContextAction)null, getResultAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx1);
                return;
            }
             ), (Asn1Codec.ErrorHandler)null, (Asn1Codec.ContextAction)null);
            // Gives the nested keyword this script's name and directory.
            rsd1.SetPath(GetScriptName());
            rsd1.SetDirectory(GetScriptPath());
            Asn1Codec.KeywordBase.B(rsd1, ctx);
            // Same shape as the get body, except that it calls odataDeleteTable and uses
            // WriteDeleteResult as its callback.
            rsd2 = new Asn1Codec.KeywordBase("delete", (string)null, (string)null, "*", new Asn1Codec.ContextAction((Asn1Codec.RequestContext ctx1) => {
                string requestAction21 = "odataDeleteTable";
                string requestAction22 = "out";
                string requestAction23 = "_meta";
                string name24 = GetScriptPath();
                string description25 = GetScriptName();
                bool debug26 = false;
                if (deleteResultAction == null)
                {
                    deleteResultAction = new Asn1Codec.ContextAction(WriteDeleteResult);
                }
                    Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(requestAction21, (string)null, requestAction22, requestAction23, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, name24, description25, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, debug26, (Asn1Codec.ContextAction)null, deleteResultAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx1);
                return;
            }
             ), (Asn1Codec.ErrorHandler)null, (Asn1Codec.ContextAction)null);
            rsd2.SetPath(GetScriptName());
            rsd2.SetDirectory(GetScriptPath());
            Asn1Codec.KeywordBase.B(rsd2, ctx);
        }
        
        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            return this;
        }
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
        /// <summary>
        /// Both writers push the out item unchanged, so the get and delete paths differ only in
        /// which operation they call.
        /// </summary>
        private static void WriteGetResult(Asn1Codec.RequestContext ctx2)
        {
            Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("out", (string)null, (string)null, (string)null, (string)null, (Asn1Codec.ContextAction)null), ctx2);
        }
        private static void WriteDeleteResult(Asn1Codec.RequestContext ctx2)
        {
            Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("out", (string)null, (string)null, (string)null, (string)null, (Asn1Codec.ContextAction)null), ctx2);
        }
    }
    
    #endregion /* RSScript */
}
