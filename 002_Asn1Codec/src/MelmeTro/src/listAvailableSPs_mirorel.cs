/*
 * Lists the stored procedures of the connection named by the required connectionName input, one sp
 * value per item, by delegating to apiGetProviderSPs. Exec first refuses requests whose Referer
 * fails the host check, then sets the framing header, then makes the call. A refused request gets
 * none of the later steps.
 */
using Asn1Codec;
using MelmeTro.Formatters;
namespace MelmeTro.src
{
    internal sealed partial class listAvailableSPs_mirorel : KeywordBase, IMirorelPage
    {
        
        public listAvailableSPs_mirorel() : 
                base(null, null, null, "*")
        {
            // Declares connectionName as the single input, required, and sp as the field each
            // output item carries.
            OperationInfo rsbinfo = new OperationInfo("listAvailableSPs.mirorel");
            rsbinfo.SetDefaultRequired(true);
            rsbinfo.LoadFromString("<mirorel:info title=\"listAvailableSPs\" description=\"List all the available stor" +
                    "edProcedures.\" treatas=\"list\" >\n<input name=\"connectionName\" description=\"The" +
                    " name of the table.\" required=\"True\" />\n<output name=\"sp\" description=\"The name" +
                    " of the StoredProcedure.\"/>\n</mirorel:info>");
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
            // When there is no web context, or ctx.output.V.E() is above 1, the Referer check is
            // skipped and the request goes on to the call.
            _g0 = _curpage0 == null || ctx.output.V.E() > 1;
            if (!_g0)
            {
                hreq = _curpage0.GetRequest();
                _g0 = hreq == null;
                if (!_g0)
                {
                    referer = hreq.GetHeader("referer");
                    host = hreq.GetHeader("host");
                    // The Referer must be nonempty and have the current Host header as its
                    // authority, otherwise the request is refused with 403.
                    _g0 = !Utilities2.IsEmpty(referer) && Asn1Codec.Utilities2.RefererMatchesHost(referer, host == null ? "" : host);
                    if (!_g0)
                    {
                        hres = _curpage0.GetResponse();
                        _g0 = hres == null;
                        if (!_g0)
                        {
                            hres.SetStatusCode(403);
                        }
                        // Ends Exec even when no response object exists to carry the 403, so a
                        // refused request gets neither the header nor the listing.
                        return;
                    }
                }
            }
            // The web context is fetched again, and the same condition decides whether the
            // SAMEORIGIN header is added.
            _curpage1 = ContextHolder.J();
            _g0 = _curpage1 == null || ctx.output.V.E() > 1;
            if (!_g0)
            {
                hres = _curpage1.GetResponse();
                hres.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // No input name is passed here, unlike the license page. The "_meta" argument and the
            // script path and name match the other calls in this document.
            MirorelCallKeyword.Run(new MirorelCallKeyword("apiGetProviderSPs", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, this.GetScriptPath(), this.GetScriptName(), null, null, null, null, null, null, true, null, null, null, null, null), ctx);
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
