/*
 * Lists the parameters of one stored procedure on a connection, after first checking that the
 * procedure exists. Exec resets exist.sp to false, then fetches the procedure list through
 * apiGetProviderSPs with CheckSpExists as its handler, which sets the flag on a name match. Only
 * when exist.sp is true does it fetch apiGetProviderSPsParameters, with PushOutput writing each
 * item. When nothing matched, it writes a single out item whose mirorel:emessage names the
 * requested procedure. Both handler delegates are static and shared by every instance.
 */
using Asn1Codec;
using MelmeTro.Formatters;
namespace MelmeTro.src
{
    internal sealed class listProceduresParameters_mirorel : KeywordBase, IMirorelPage
    {
        
        /// <summary>
        /// Created on the first Exec and reused afterwards; wraps CheckSpExists for the
        /// procedure-list call.
        /// </summary>
        private static ContextAction checkSpAction;
        
        /// <summary>
        /// Created the first time a procedure matches, then reused; wraps PushOutput for the
        /// parameter call.
        /// </summary>
        private static ContextAction pushOutputAction;
        
        internal static char[] CharBuffer;
        
        public listProceduresParameters_mirorel() : 
                base(null, null, null, "*")
        {
            OperationInfo rsbinfo = new OperationInfo("listProceduresParameters.mirorel");
            rsbinfo.SetDefaultRequired(true);
            // connectionName is required and sp is declared optional, but the existence check
            // compares against [_input.sp] in every case.
            rsbinfo.LoadFromString("<mirorel:info title=\"listProcedureParameters\" description=\"List store procedur" +
                    "e parameters.\" treatas=\"list\" >\n<input name=\"connectionName\" description=\"" +
                    "The name of the table.\" required=\"True\" />\n<input name=\"sp\" description=\"The S" +
                    "toredProcedure name to retrieve.\" required=\"False\" />\n</mirorel:info>");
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
            // The Referer/Host guard applies only at top level with a web context. An empty
            // Referer, or one whose authority is not the Host, ends with 403.
            _g0 = _curpage0 == null || ctx.output.V.E() > 1;
            if (!_g0)
            {
                hreq = _curpage0.GetRequest();
                _g0 = hreq == null;
                if (!_g0)
                {
                    referer = hreq.GetHeader("referer");
                    host = hreq.GetHeader("host");
                    _g0 = !Utilities2.IsEmpty(referer) && Asn1Codec.Utilities2.RefererMatchesHost(referer, host == null ? "" : host);
                    if (!_g0)
                    {
                        hres = _curpage0.GetResponse();
                        _g0 = hres == null;
                        if (!_g0)
                        {
                            hres.SetStatusCode(403);
                        }
                        return;
                    }
                }
            }
            // A second web-context lookup; the SAMEORIGIN header is added under the same condition
            // as the guard.
            _curpage1 = ContextHolder.J();
            _g0 = _curpage1 == null || ctx.output.V.E() > 1;
            if (!_g0)
            {
                hres = _curpage1.GetResponse();
                hres.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The reset is needed because CheckSpExists only ever sets the flag to true. With it
            // in place, a request for an unknown procedure ends with exist.sp still "false".
            SetElement.ApplyTo(new SetElement(null, "exist.sp", "false", null, null), ctx);
            if (checkSpAction == null)
            {
                checkSpAction = new ContextAction(CheckSpExists);
            }
            // Items of this call are named sps, which CheckSpExists reads as sps.sp. For example,
            // if procedures A and B are listed and _input.sp is B, exist.sp becomes "true"; if
            // _input.sp is C, it stays "false".
            MirorelCallKeyword.Run(new MirorelCallKeyword("apiGetProviderSPs", null, "sps", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, this.GetScriptPath(), this.GetScriptName(), null, null, null, null, null, null, false, null, checkSpAction, null, null, null), ctx);
            // The stored flag, not the call's result, chooses the branch: "true" fetches
            // parameters, and anything else builds the error item.
            _g0 = !IfStatement.EvaluateCondition(new IfStatement(null, "exist.sp", "equals", "true", null, null), ctx);
            if (!_g0)
            {
                if (pushOutputAction == null)
                {
                    pushOutputAction = new ContextAction(PushOutput);
                }
                // Parameter items are named out, and PushOutput writes each of them as a result
                // item.
                MirorelCallKeyword.Run(new MirorelCallKeyword("apiGetProviderSPsParameters", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, this.GetScriptPath(), this.GetScriptName(), null, null, null, null, null, null, false, null, pushOutputAction, null, null, null), ctx);
            }
            else
            {
                ContextState xw2;
                OutputStream redirscope0 = null;
                string err3;
                try
                {
                    // Output is redirected into a fresh ContextState, so the message below is
                    // captured as text instead of being written to the response.
                    xw2 = new ContextState();
                    // The current buffer is saved before it is replaced, so the finally block can
                    // put it back.
                    redirscope0 = ctx.GetBuffer();
                    ctx.SetBuffer(xw2);
                    // The [_input.sp] placeholder puts the requested procedure name into the
                    // message.
                    PrintTagHandler.WriteOutput(new PrintTagHandler(
"The specified stored procedure \"[_input.sp]\" does not exist.", false, false), ctx);
                    // The captured text, passed through StringUtil.cH, is copied into the
                    // mirorel:emessage field of out.
                    err3 = StringUtil.cH(xw2.O());
                    SetElement.ApplyTo(new SetCopyElement(null, "out.mirorel:emessage", err3, null, null), ctx);
                }
                finally
                {
                    // Restores the saved buffer even when rendering or copying throws, so later
                    // output goes to the original target again.
                    ctx.SetBuffer(redirscope0);
                }
                // Outputs the item with mirorel:emessage set, so the caller gets the error as data.
                PushElement.WriteItem(new PushElement("out", null, null, null, null, null), ctx);
            }
        }
        
        /// <summary>
        /// Sets exist.sp to "true" when the current sps.sp equals the requested sp. It never sets
        /// the flag back to false, so one match anywhere in the list is enough.
        /// </summary>
        private static void CheckSpExists(RequestContext ctx1)
        {
            bool _g2 = false;
            _g2 = !IfStatement.EvaluateCondition(new IfStatement(null, "sps.sp", "equals", "[_input.sp]", null, null), ctx1);
            if (!_g2)
            {
                SetElement.ApplyTo(new SetElement(null, "exist.sp", "true", null, null), ctx1);
            }
        }
        
        /// <summary>
        /// Writes the current out item as one result.
        /// </summary>
        private static void PushOutput(RequestContext ctx1)
        {
            PushElement.WriteItem(new PushElement("out", null, null, null, null, null), ctx1);
        }

        
        /// <summary>
        /// Returns the page itself as its root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord()
        {
            return this;
        }
        
        /// <summary>
        /// The IMirorelPage entry point passes this page and the context to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
