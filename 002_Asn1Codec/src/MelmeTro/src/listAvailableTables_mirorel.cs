/*
 * Lists the tables of the connection named by the required connectionName input, one Tablename
 * value per item, through apiGetProviderTables. Exec runs three steps in order: a Referer check
 * against the Host header, the SAMEORIGIN framing header, and the call. When the check fails, Exec
 * stops at the first step.
 */
using Asn1Codec;
using MelmeTro.Formatters;
namespace MelmeTro.src
{
    internal sealed partial class listAvailableTables_mirorel : KeywordBase, IMirorelPage
    {
        
        public listAvailableTables_mirorel() : 
                base(null, null, null, "*")
        {
            // connectionName is the only input and is required; each output item carries
            // Tablename.
            OperationInfo rsbinfo = new OperationInfo("listAvailableTables.mirorel");
            rsbinfo.SetDefaultRequired(true);
            rsbinfo.LoadFromString("<mirorel:info title=\"ListAvailableTables\" description=\"List all the available " +
                    "tables.\" treatas=\"list\" >\n<input name=\"connectionName\" description=\"The nam" +
                    "e of the table.\" required=\"True\" />\n<output name=\"Tablename\" description=\"The" +
                    " name of the table.\"/>\n</mirorel:info>");
            rsbinfo.SetMethods("");
            this.SetInfo(rsbinfo);
        }
        
        protected internal override void Exec(RequestContext ctx)
        {
            WebContext _curpage0;
            HttpRequestWrapper hreq;
            string referer, host;
            ResponseWriter hres;
            WebContext _curpage1;
            bool _g0 = false;
            _curpage0 = ContextHolder.J();
            // The Referer guard is skipped when ContextHolder.J() gives no web context or
            // ctx.output.V.E() is above 1; the call below still runs in that case.
            _g0 = _curpage0 == null || ctx.output.V.E() > 1;
            if (!_g0)
            {
                hreq = _curpage0.GetRequest();
                _g0 = hreq == null;
                if (!_g0)
                {
                    referer = hreq.GetHeader("referer");
                    host = hreq.GetHeader("host");
                    // The Referer has to be nonempty and have the Host header as its authority,
                    // otherwise the response is 403.
                    _g0 = !Utilities2.IsEmpty(referer) && Asn1Codec.Utilities2.RefererMatchesHost(referer, host == null ? "" : host);
                    if (!_g0)
                    {
                        hres = _curpage0.GetResponse();
                        _g0 = hres == null;
                        if (!_g0)
                        {
                            hres.SetStatusCode(403);
                        }
                        // Stops at this point whether or not a response object took the 403, so a
                        // rejected request never reaches the table call.
                        return;
                    }
                }
            }
            // A fresh web-context lookup, gated by the same condition as the guard, decides
            // whether the framing header is set.
            _curpage1 = ContextHolder.J();
            _g0 = _curpage1 == null || ctx.output.V.E() > 1;
            if (!_g0)
            {
                hres = _curpage1.GetResponse();
                hres.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Apart from the operation name, the arguments match those of the stored-procedure
            // listing page.
            MirorelCallKeyword.Run(new MirorelCallKeyword("apiGetProviderTables", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, this.GetScriptPath(), this.GetScriptName(), null, null, null, null, null, null, true, null, null, null, null, null), ctx);
        }
        
        public KeywordBase GetRootKeyWord()
        {
            return this;
        }
        
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
