/*
 * Handles the requests posted by the license dialog. It first checks the Referer, then sets the
 * same-origin framing header, then loads ../includes/config.rst and hands the request's _input to
 * the odataInstallLicense call. The constructor registers the operation's inputs and its
 * productkey output, and Exec does the per-request work. A failed Referer check ends the request
 * before any of the later steps run.
 */
using Asn1Codec;
using MelmeTro.Formatters;
namespace MelmeTro.src
{
    internal sealed class installLicense_mirorel : KeywordBase, IMirorelPage
    {
        
        public installLicense_mirorel() : 
                base(null, null, null, "*")
        {
            // Declares the operation: name and email are required; key, trial and urlonly are
            // optional. trial and urlonly are limited to True or False and default to False.
            OperationInfo rsbinfo = new OperationInfo("installLicense.mirorel");
            rsbinfo.SetDefaultRequired(true);
            rsbinfo.LoadFromString("<mirorel:info title=\"InstallLicense\" description=\"Installs the specified licen" +
                    "se.\" treatas=\"list\" >\n<input name=\"trial\" description=\"The user product key.\" def" +
                    "ault=\"False\" values=\"True,False\" required=\"False\" />\n<input name=\"key\" descri" +
                    "ption=\"The user product key.\" required=\"False\" />\n<input name=\"name\" descript" +
                    "ion=\"The user name.\" required=\"True\" />\n<input name=\"email\" description=\"The u" +
                    "ser email address.\" required=\"True\" />\n<input name=\"urlonly\" description=\"\" defa" +
                    "ult=\"False\" values=\"True,False\" required=\"False\" />\n<output name=\"productkey\" " +
                    "description=\"The product key\"/>\n</mirorel:info>");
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
            // The Referer check runs only when a web context exists and ctx.output.V.E() is at
            // most 1; otherwise control goes straight to the header step.
            _g0 = _curpage0 == null || ctx.output.V.E() > 1;
            if (!_g0)
            {
                hreq = _curpage0.GetRequest();
                _g0 = hreq == null;
                if (!_g0)
                {
                    referer = hreq.GetHeader("referer");
                    host = hreq.GetHeader("host");
                    // _g0 is true only for a nonempty Referer that passes the ContainsText test
                    // against "://" paired with the Host header, where a missing Host counts as
                    // empty. Any other Referer is refused.
                    _g0 = !Utilities2.IsEmpty(referer) && DsaSubjectKey.ContainsText(referer, smalldatetimefromparts.ConcatPair<string, string>("://", host == null ? "" : host, 675, 'ʚ'), 429, 458);
                    if (!_g0)
                    {
                        hres = _curpage0.GetResponse();
                        _g0 = hres == null;
                        if (!_g0)
                        {
                            hres.SetStatusCode(403);
                        }
                        // Returns whether or not a response object was there to take the 403, so a
                        // refused request gets no header and never reaches odataInstallLicense.
                        return;
                    }
                }
            }
            _curpage1 = ContextHolder.J();
            _g0 = _curpage1 == null || ctx.output.V.E() > 1;
            if (!_g0)
            {
                hres = _curpage1.GetResponse();
                hres.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The path climbs one level because this page sits in src while config.rst sits in
            // includes.
            IncludeTag.ExecuteScript(new IncludeTag("../includes/config.rst", null, this.GetScriptPath()), ctx);
            // Unlike the listing pages, this call passes "_input", so the posted form fields reach
            // odataInstallLicense.
            MirorelCallKeyword.Run(new MirorelCallKeyword("odataInstallLicense", "_input", null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, this.GetScriptPath(), this.GetScriptName(), null, null, null, null, null, null, true, null, null, null, null, null), ctx);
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
